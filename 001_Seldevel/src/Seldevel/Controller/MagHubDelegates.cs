using System.Threading.Tasks;
using App.Remoting;

namespace Seldevel.Controller
{
    /// <summary>Starts a trace the hub asked for; gives the collector ID.</summary>
    public delegate Task<string> NewTraceCreator(string targetDescription, string sessionUniqueId);
    /// <summary>Recovers a session the hub still holds.</summary>
    public delegate Task<HostCollector> SessionRecoveryDelegate(string sessionUniqueId);
    /// <summary>Readies a collector the Sentinel runs for the hub.</summary>
    public delegate Task SentinelCollectorInitializer(HostCollector collector);

    public interface IClientInfo
    {
        string MachineName { get; }
    }
}
