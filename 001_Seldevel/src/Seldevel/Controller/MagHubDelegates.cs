using System.Threading.Tasks;
using App.Remoting;

namespace Seldevel.Controller
{
    /// <summary>Starts a trace the hub asked for; gives the collector ID.</summary>
    public delegate Task<HostCollector> NewTraceCreator(string hostName, System.Net.IPAddress address, string targetName, string configuration, System.TimeSpan traceInterval,
        string sessionUniqueId, long sessionId, CollectorMode mode, string magnetoUniqueId, string configId, long sentinelId, bool start, long requestId);
    /// <summary>Recovers a session the hub still holds.</summary>
    public delegate Task<Seldevel.Persistence.SessionData> SessionRecoveryDelegate(string originalTarget, string configId, System.TimeSpan traceInterval, string sessionUniqueId, long sessionId,
        string sentinelUniqueId, long sentinelId, long lastSampleSetId, long lastCommentUpdateId, long lastRouteId, long lastHostUpdateId, long lastExceptionBundleId);
    /// <summary>Readies a collector the Sentinel runs for the hub.</summary>
    public delegate Task<HostCollector> SentinelCollectorInitializer(string sessionUniqueId, MagHubShared.Messaging.Messages.HubMessages.SentinelRecoverSessionsMessage request);

    public interface IClientInfo
    {
        string MachineName { get; }
        int Platform { get; }
    }
}
