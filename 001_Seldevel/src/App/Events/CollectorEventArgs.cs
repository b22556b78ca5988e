using System;
using Seldevel.Controller;

namespace App.Events
{
    public interface IConfigurationChangedArgs
    {
        string CollectorID { get; }
        string ConfigurationID { get; }
        string ConfigurationName { get; }
    }

    public class ConfigurationChangedArgs : IConfigurationChangedArgs
    {
        public string CollectorID { get; set; }
        public string ConfigurationID { get; set; }
        public string ConfigurationName { get; set; }
    }

    public interface ITraceIntervalChangedArgs
    {
        string CollectorID { get; }
        TimeSpan Interval { get; }
    }

    public class TraceIntervalChangedArgs : ITraceIntervalChangedArgs
    {
        public string CollectorID { get; set; }
        public TimeSpan Interval { get; set; }
    }

    public interface IFinalHopOnlyChangedArgs
    {
        string CollectorID { get; }
    }

    public interface ICollectorStatusEventArgs
    {
        string CollectorID { get; }
        CollectorStatus OldStatus { get; }
        CollectorStatus NewStatus { get; }
    }

    public class CollectorStatusEventArgs : ICollectorStatusEventArgs
    {
        public string CollectorID { get; set; }
        public CollectorStatus OldStatus { get; set; }
        public CollectorStatus NewStatus { get; set; }
    }

    /// <summary>A licence notice about a collector, raised as a status event; its status stays as it was.</summary>
    public class LicenseStatusEventArgs : CollectorStatusEventArgs
    {
        public LicenseStatusEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }

    public class SettingsChangedEventArgs
    {
    }
}

namespace App.Events
{
    /// <summary>Agent mode was switched on or off.</summary>
    public class AgentEnablementChangedArgs
    {
        public bool Enabled { get; set; }
        public string ErrorMessage { get; set; }
    }

    /// <summary>Magneto and Sentinel mode after a Cloud Connect configuration change.</summary>
    public class CloudConnectConfigChangedArgs
    {
        public bool MagnetoEnabled { get; set; }
        public bool SentinelEnabled { get; set; }
    }

    /// <summary>A sentinel refused a new session.</summary>
    public class SessionRefusedArgs
    {
        public long SentinelID { get; set; }
        public long SessionID { get; set; }
        public MagHubShared.Messaging.Messages.SentinelMessages.SessionRefusedReason Reason { get; set; }
        public string Message { get; set; }
        public int SessionLimit { get; set; }
    }
}
