using System;
using Newtonsoft.Json;

namespace Seldevel.Settings
{
    public interface IBaseConfiguration
    {
        string ID { get; }
        string Name { get; }
    }

    /// <summary>How a collector traces: probe type, hops, interval and aggregation.</summary>
    public class EngineSettings
    {
        public string ConfigurationID { get; set; }
        public string PingTypeID { get; set; }
        /// <summary>Pings only the target instead of every hop of the route.</summary>
        public bool FinalHopOnly { get; set; }
        public TimeSpan TraceInterval { get; set; } = TimeSpan.FromMilliseconds(2500);
        public TimeSpan AggregationBucketSize { get; set; } = TimeSpan.FromMinutes(5);
        public int MaxHops { get; set; } = 30;

        public void CopyFrom(EngineSettings other)
        {
            ConfigurationID = other.ConfigurationID;
            PingTypeID = other.PingTypeID;
            FinalHopOnly = other.FinalHopOnly;
            TraceInterval = other.TraceInterval;
            AggregationBucketSize = other.AggregationBucketSize;
            MaxHops = other.MaxHops;
        }
    }

    public class ServerConfiguration : IBaseConfiguration
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public EngineSettings Engine { get; set; } = new EngineSettings();

        public string Serialize() => JsonConvert.SerializeObject(this);
    }

    public class AdHocSettings
    {
        public bool StartNewSessionsAdHocMode { get; set; }
    }

    public class DynamicDnsSettings
    {
        public int UpdateMode { get; set; }
    }

    public class CloudServerSettings
    {
        public bool IsSentinelClient { get; set; }
        public string SentinelID { get; set; }
        public string AgentName { get; set; }
        public string AgentLinkID { get; set; }
        /// <summary>The hub config link this program is a Sentinel of.</summary>
        public string SentinelConfigUrl { get; set; }
        public Seldevel.Controller.ClientSentinelInfo SentinelInfo { get; set; }
    }

    public class WebServerSettings
    {
        public bool DisplayCloudConnectPage { get; set; }
    }

    public class ServerSettings
    {
        public string DefaultConfigurationID { get; set; }
        public AdHocSettings AdHocSettings { get; set; } = new AdHocSettings();
        public DynamicDnsSettings DynamicDnsSettings { get; set; } = new DynamicDnsSettings();
        public CloudServerSettings CloudServerSettings { get; set; } = new CloudServerSettings();
        public WebServerSettings WebServerSettings { get; set; } = new WebServerSettings();
        public bool FlexMigrationEnabled { get; set; }
        public string LastSquadGuid { get; set; }
        public Server.EmailSettings EmailSettings { get; set; } = new Server.EmailSettings();
        /// <summary>Cloud link exceptions that are only informative are reported too.</summary>
        public bool ExceptionLoggingEnabled { get; set; }
        public System.Collections.Generic.Dictionary<MagneticsSettingsKey, bool> CloudSwitches { get; set; } = new System.Collections.Generic.Dictionary<MagneticsSettingsKey, bool>();
    }

    /// <summary>The cloud link's on/off settings.</summary>
    public enum MagneticsSettingsKey
    {
        /// <summary>A closed Sentinel session sends only the hub's session report.</summary>
        MinimizeCollectorsSetting,
        /// <summary>The sync states the hub starts are reported, for debugging.</summary>
        SentinelSyncDebugging
    }

    /// <summary>Where the program keeps its files.</summary>
    public class PathsSettings
    {
        /// <summary>The folder of captured data files (*.svl).</summary>
        public string CapturedDataPath { get; set; }
    }
}
