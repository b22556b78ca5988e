using System;
using System.Threading;
using System.Threading.Tasks;
using Seldevel.Model;

namespace Seldevel.Controller
{
    /// <summary>A running trace of one target: its route, samples and statistics.</summary>
    public interface ICollector
    {
        string CollectorID { get; }
        string CollectorName { get; }
        string ConfigurationID { get; }
        CollectorStatus Status { get; }
        bool IsClosed { get; }
        IHost TargetHost { get; }

        event ConfigurationChangedHandler ConfigurationChanged;
        event TraceIntervalChangedHandler TraceIntervalChanged;
        event CollectorStatusHandler StatusChanged;

        IHost GetHost(int hostId);
        /// <summary>The hosts of the current route, from the first hop to the target.</summary>
        IHost[] GetRouteHosts();
        Task<IRouteHostStats> GetTraceStatsByHostIDsAsync(int[] hostIds, DateTime start, DateTime end, int[] statDefIds, CancellationToken cancelToken = default);
        Task<TimeSpan> GetTraceIntervalAsync();
        /// <summary>The times of the first and the last data of the trace.</summary>
        Task<DateTimeRange> GetDataTemporalsAsync();
        Task SetTraceIntervalAsync(TimeSpan interval);
        Task ApplySettingsAsync(string configurationId);
        Task StartAsync();
        Task PauseAsync();
        Task CloseAsync(bool deleteSession);
        Task SetPersistenceModeAsync(Seldevel.Persistence.SessionPersistenceMode mode);
        Task ProcessSampleSetAggregationAsync(Progress.ProgressInfo progress);
    }

    /// <summary>A request for the statistics of one host of a trace (ID "collector/host").</summary>
    public interface IPingserverWebStatRequest
    {
        string ID { get; }
        DateTime Start { get; }
        DateTime End { get; }
    }

    public class WebStatResult
    {
        public string Address { get; set; }
        public string Name { get; set; }
        public string CollectorName { get; set; }
        public byte[] StatValues { get; set; }
    }

    /// <summary>The ping server: it creates, finds and closes collectors.</summary>
    public interface IPingServer
    {
        Task<string> CreateNewTraceAsync(string hostName, System.Net.IPAddress address, string targetName, string configuration, TimeSpan traceInterval, string sessionUniqueId, bool start);
        Task<ICollector> RetrieveCollectorAsync(string name);
        Task<string> RetrieveLastSessionRawData(string name);
        Task<WebStatResult[]> GetUidTraceStats(IPingserverWebStatRequest[] requests, int[] hostFilter);
        System.Collections.Generic.IEnumerable<ICollector> ListActiveCollectors();
        string[] GetRunningCollectorsIDs();
        Task PauseAllRunningCollectorsAsync();
        IHostStatDef[] GetAllHostStatDefs();
        Task<Seldevel.Persistence.ISquad> StartNewSquad(string description);
        Progress.IProgressInfo CreateProgressInfo();
        Task<string> LoadPP2Async(byte[] samples, string progressKey, int limit, bool isTransient, string preferredId,
            string hostName, bool persistSession, long timeoutTicks, CancellationToken token = default);
        Task<ICollector> GetCollectorByIDAsync(string collectorId);
        Task<string> GetCollectorIDBySessionIDAsync(string sessionId);
        Task<bool> IsMagnetoEnabledAsync();
        bool IsMagnetoEnabled();
        Task<byte[]> SavePP2Async(string collectorId, DateTime start, DateTime end, int maxScatter,
            Seldevel.Licensing.LicenseStatusMode licensingLevel, CancellationToken token = default);
    }

    /// <summary>The ping server's settings side: configurations and their defaults.</summary>
    public interface IPingServerSettings
    {
        Seldevel.Settings.IBaseConfiguration[] GetConfigurations();
        string GetDefaultConfigID();
        Task<string> SendSentinelAutoConfigLink(string payload);
        Task<string> GetSentinelConfigLink(string sentinelId);
        Task<string> SendMagicLink(string recipient, string linkTarget);
    }
}
