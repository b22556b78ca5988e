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
    public delegate Task da(SettingsChangedEventArgs args);
    /// <summary>A collector other than a Sentinel one changed status.</summary>
    public delegate Task Dy(ICollectorStatusEventArgs args);
    public delegate Task dO(ICollectorStatusEventArgs args);
    public delegate Task dp(ICollectorStatusEventArgs args);
    public delegate Task Dw(ICollectorStatusEventArgs args);
    public delegate Task DX(ICollectorStatusEventArgs args);
    public delegate Task de(ICollectorStatusEventArgs args);
    public delegate Task dF(ICollectorStatusEventArgs args);
    public delegate Task df(ICollectorStatusEventArgs args);
    public delegate Task dG(ICollectorStatusEventArgs args);
    public delegate Task dI(ICollectorStatusEventArgs args);
    public delegate Task dk(ICollectorStatusEventArgs args);
    public delegate Task dL(ICollectorStatusEventArgs args);
    public delegate Task dl(ICollectorStatusEventArgs args);
    public delegate void dM(object args);
    public delegate void dm(object args);
    public delegate void dN(object args);
    public delegate Task dQ(ICollectorStatusEventArgs args);
    public delegate Task dW(ICollectorStatusEventArgs args);
    public delegate Task dw(ICollectorStatusEventArgs args);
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
