using System;
using System.Threading.Tasks;
using App.Events;

namespace Seldevel.Controller
{
    public delegate Task ConfigurationChangedHandler(IConfigurationChangedArgs args);
    public delegate Task TraceIntervalChangedHandler(ITraceIntervalChangedArgs args);
    /// <summary>A collector's status changed.</summary>
    public delegate Task CollectorStatusHandler(ICollectorStatusEventArgs args);
    /// <summary>A fault the server reports to its listeners.</summary>
    public delegate void CollectorDataHandler(Exception exception);
    public delegate void CollectorErrorHandler(Exception exception);
    public delegate Task CollectorClosedHandler(ICollectorStatusEventArgs args);
    /// <summary>The server's settings were applied.</summary>
    public delegate Task SettingsAppliedHandler(SettingsChangedEventArgs args);
    /// <summary>A collector other than a Sentinel one changed status.</summary>
    public delegate Task NonSentinelCollectorStatusHandler(ICollectorStatusEventArgs args);
    public delegate Task StatusChangedHandler(ICollectorStatusEventArgs args);
    public delegate Task PingReceivedHandler(ICollectorStatusEventArgs args);
    public delegate Task PingFailedHandler(ICollectorStatusEventArgs args);
    public delegate Task ResponseReceivedHandler(ICollectorStatusEventArgs args);
    public delegate Task SessionOpenedHandler(ICollectorStatusEventArgs args);
    public delegate Task SessionClosedHandler(ICollectorStatusEventArgs args);
    public delegate Task HeartbeatSentHandler(ICollectorStatusEventArgs args);
    public delegate Task HeartbeatReceivedHandler(ICollectorStatusEventArgs args);
    public delegate Task MessageReceivedHandler(ICollectorStatusEventArgs args);
    public delegate Task CollectorStartedHandler(ICollectorStatusEventArgs args);
    public delegate Task CollectorStoppedHandler(ICollectorStatusEventArgs args);
    public delegate Task PingSentHandler(ICollectorStatusEventArgs args);
    public delegate void AgentEnablementChangedHandler(object args);
    public delegate void SessionRefusedHandler(object args);
    public delegate void CloudConnectConfigChangedHandler(object args);
    public delegate Task CommandSentHandler(ICollectorStatusEventArgs args);
    public delegate Task CommandFailedHandler(ICollectorStatusEventArgs args);
    public delegate Task CommandReceivedHandler(ICollectorStatusEventArgs args);
    public delegate void CloudConnectDeactivatedHandler(CloudConnectDeactivatedArgs args);
    public delegate void MagnetoClientChangedHandler();
    public delegate void ConnectionChangedHandler(bool connected);
    public delegate void MagnetoSentinelOnlineStatusChangedHandler(string sentinelId, bool online);
    public delegate void ClientConnectionHandler(MagnetoClientConnectionChangedArgs args);
    public delegate void SentinelClientConnectionChangedHandler(bool connected);
    public delegate void OfflineSentinelNotificationHandler(string sentinelId);
    public delegate void SupportTicketHandler(string ticket);
    public delegate Task AggregationProcessHandler(ICollector collector, bool running);
}
