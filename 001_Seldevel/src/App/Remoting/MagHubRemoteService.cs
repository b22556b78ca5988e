using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Remoting;
using Seldevel.Controller;
using Seldevel.Persistence;
using Seldevel.Licensing;
using Seldevel.Settings;
using App.Extensions;
using App.Events;
using Core;
using Progress;
using D;

namespace App.Remoting
{
    public partial class MagHubRemoteService : RemotableService, IPingServer, IPingServerSettings, IDisposable
    {
        /// <summary>
        /// Public constants are copied into calling code when it is compiled. A changed value
        /// reaches other assemblies only after they are rebuilt.
        /// </summary>
        public const int PingIntervalMs = 1000;
        public const int PingTimeoutMs = 1000;
        public const int MaxBufferSize = 500000;
        /// <summary>
        /// 30000 ms is 30 seconds.
        /// </summary>
        public const int RequestTimeoutMs = 30000;
        private string address;
        private TimeSpan timeout;
        private readonly MigrationRunner migrationRunner;
        private MagHubService hubService;
        /// <summary>
        /// This is a public field, not a guarded list. Any caller can replace or clear it with a
        /// plain assignment, without the compare-and-swap used for the handler fields below.
        /// </summary>
        public Func<IEnumerable<string>, Task> AdoptionHandler;
        private readonly CollectorPool collectorPool;
        private SessionEntry sessionState;
        private ISquad currentSquad;
        /// <summary>The squad opened last, kept after it closes: Sentinel sessions, which the hub runs, are kept under it.</summary>
        private ISquad squadCache;
        public HubLink primaryLink;
        public HubLink backupLink;
        public readonly ServerHostInfo Host;
        private Func<ILicense> licenseProvider;
        private StatusChangedHandler statusChanged;
        private CloudConnectDeactivatedHandler connectionChanged;
        private PingReceivedHandler pingReceived;
        private CollectorStatusHandler serverStarted;
        private CollectorErrorHandler serverStopped;
        private PingFailedHandler pingFailed;
        private ResponseReceivedHandler responseReceived;
        private CollectorClosedHandler nextTraceStarted;
        private NonSentinelCollectorStatusHandler reconnected;
        private SettingsAppliedHandler disconnected;
        private CollectorDataHandler fatalErrorHandler;
        private Action<Exception> errorRaised;
        private Action<(string, string, string)> collectorEventHandler;
        private Func<HostCollector, Task> requestHandled;
        private SessionOpenedHandler sessionOpened;
        private SessionClosedHandler sessionClosed;
        private HeartbeatSentHandler heartbeatSent;
        private HeartbeatReceivedHandler heartbeatReceived;
        private MagnetoClientChangedHandler licenseChanged;
        private ConnectionChangedHandler onConnectionChanged;
        private MessageReceivedHandler messageReceived;
        private MagnetoSentinelOnlineStatusChangedHandler messageSent;
        private ClientConnectionHandler authFailed;
        private SentinelClientConnectionChangedHandler keepAliveTick;
        private OfflineSentinelNotificationHandler keepAliveFailed;
        private CollectorStartedHandler collectorStarted;
        private CollectorStoppedHandler collectorStopped;
        private PingSentHandler pingSent;
        private AgentEnablementChangedHandler configChanged;
        private SessionRefusedHandler pongReceived;
        private CloudConnectConfigChangedHandler batchReady;
        private SupportTicketHandler onSupportTicketSent;
        private CommandSentHandler commandSent;
        private CommandFailedHandler commandFailed;
        private CommandReceivedHandler commandReceived;
        /// <summary>
        /// Because this field is static, one value is shared by every instance of the service,
        /// unlike the readonly per-instance localSettings.
        /// </summary>
        private static SettingStorage currentSettings;
        private DnsResolver configurationSource;
        private ExceptionBundler bundleHandler;
        private Task pendingTask;
        private readonly SettingStorage localSettings;
        private readonly OpenSessionRegistry sessionManager;
        private Func<CloudLinkSettings> configProvider;
        private Func<NetworkDeviceLookup> connectionFactory;
        private NetworkDeviceLookup connection;
        private Action<string> logMessage;
        private ProgressRequestHandler stateMachine;
        private AggregationProcessHandler aggregationProcessChanged;
        public TimestampProvider Statistics;
        public RemoteTransportChannel TransportChannel;

        /// <summary>
        /// address and timeout change only through the private setters, which are plain writes with
        /// no locking. Only the handler fields use compare-and-swap.
        /// </summary>
        public string GetAddress() => address;
        private void SetAddress(string ba) => address = ba;

        public TimeSpan GetTimeout() => timeout;
        private void SetTimeout(TimeSpan ba) => timeout = ba;

        public MagHubService GetHubService() => hubService;

        /// <summary>
        /// hubService is not readonly, so this answer can change during the service's life. Read
        /// GetHubService once and test that copy rather than calling this and then the getter.
        /// </summary>
        public bool HasHubService() => hubService != null;

        /// <summary>
        /// migrationRunner is readonly, so this result is fixed once construction ends.
        /// </summary>
        public bool IsPersistenceInitialized() => migrationRunner != null;

        public CollectorPool GetSettingsStore() => collectorPool;

        public Func<LicenseStatusMode> GetLicenseStatusProvider() => licenseModeProvider;
        public void SetLicenseStatusProvider(Func<LicenseStatusMode> ba) => licenseModeProvider = ba;

        public Func<ILicense> GetLicenseProvider() => licenseProvider;
        public void SetLicenseProvider(Func<ILicense> ba) => licenseProvider = ba;

        /// <summary>
        /// Adds a handler without a lock. The loop retries until this thread's new invocation list
        /// is the one stored, so two callers subscribing at the same moment cannot overwrite each
        /// other.
        /// </summary>
        public void AddStatusChanged(StatusChangedHandler ba)
        {
            // Take a snapshot of the current list. Delegates are immutable, so this copy stays
            // valid even while other threads subscribe.
            StatusChangedHandler bb = statusChanged;
            StatusChangedHandler bc;
            do
            {
                bc = bb;
                // Combine builds a new list. A null current list gives just the new handler, and a
                // null handler gives back the current list unchanged.
                StatusChangedHandler bd = (StatusChangedHandler)Delegate.Combine(bc, ba);
                // Store the new list only if the field still holds the snapshot. The returned
                // value is what the field held, so a mismatch starts the next try from the latest
                // list.
                bb = Interlocked.CompareExchange(ref statusChanged, bd, bc);
            }
            while (bb != bc);
        }
        /// <summary>
        /// Removes a handler with the same compare-and-swap retry, so a removal racing an add is
        /// never lost.
        /// </summary>
        public void RemoveStatusChanged(StatusChangedHandler ba)
        {
            StatusChangedHandler bb = statusChanged;
            StatusChangedHandler bc;
            do
            {
                bc = bb;
                // Remove takes out only the last matching occurrence. A handler that is not in the
                // list, or null, leaves the list as it was. Removing the only handler makes the
                // field null, so code that raises it must check for null first.
                StatusChangedHandler bd = (StatusChangedHandler)Delegate.Remove(bc, ba);
                bb = Interlocked.CompareExchange(ref statusChanged, bd, bc);
            }
            while (bb != bc);
        }

        /// <summary>
        /// Same lock-free add as AddStatusChanged, applied to connectionChanged.
        /// </summary>
        public void AddConnectionChanged(CloudConnectDeactivatedHandler ba)
        {
            CloudConnectDeactivatedHandler bb = connectionChanged;
            CloudConnectDeactivatedHandler bc;
            do
            {
                bc = bb;
                CloudConnectDeactivatedHandler bd = (CloudConnectDeactivatedHandler)Delegate.Combine(bc, ba);
                bb = Interlocked.CompareExchange(ref connectionChanged, bd, bc);
            }
            while (bb != bc);
        }

        /// <summary>
        /// Same lock-free remove as RemoveStatusChanged. If the handler is not subscribed, nothing
        /// changes.
        /// </summary>
        public void RemoveConnectionChanged(CloudConnectDeactivatedHandler ba)
        {
            CloudConnectDeactivatedHandler bb = connectionChanged;
            CloudConnectDeactivatedHandler bc;
            do
            {
                bc = bb;
                CloudConnectDeactivatedHandler bd = (CloudConnectDeactivatedHandler)Delegate.Remove(bc, ba);
                bb = Interlocked.CompareExchange(ref connectionChanged, bd, bc);
            }
            while (bb != bc);
        }

        /// <summary>
        /// Same compare-and-swap add, applied to pingReceived.
        /// </summary>
        public void AddPingReceived(PingReceivedHandler ba)
        {
            PingReceivedHandler bb = pingReceived;
            PingReceivedHandler bc;
            do
            {
                bc = bb;
                PingReceivedHandler bd = (PingReceivedHandler)Delegate.Combine(bc, ba);
                bb = Interlocked.CompareExchange(ref pingReceived, bd, bc);
            }
            while (bb != bc);
        }
        public void RemovePingReceived(PingReceivedHandler ba)
        {
            PingReceivedHandler bb = pingReceived;
            PingReceivedHandler bc;
            do
            {
                bc = bb;
                PingReceivedHandler bd = (PingReceivedHandler)Delegate.Remove(bc, ba);
                bb = Interlocked.CompareExchange(ref pingReceived, bd, bc);
            }
            while (bb != bc);
        }

        /// <summary>
        /// Same compare-and-swap add, applied to serverStarted.
        /// </summary>
        public void AddServerStarted(CollectorStatusHandler ba)
        {
            CollectorStatusHandler bb = serverStarted;
            CollectorStatusHandler bc;
            do
            {
                bc = bb;
                CollectorStatusHandler bd = (CollectorStatusHandler)Delegate.Combine(bc, ba);
                bb = Interlocked.CompareExchange(ref serverStarted, bd, bc);
            }
            while (bb != bc);
        }
        public void RemoveServerStarted(CollectorStatusHandler ba)
        {
            CollectorStatusHandler bb = serverStarted;
            CollectorStatusHandler bc;
            do
            {
                bc = bb;
                CollectorStatusHandler bd = (CollectorStatusHandler)Delegate.Remove(bc, ba);
                bb = Interlocked.CompareExchange(ref serverStarted, bd, bc);
            }
            while (bb != bc);
        }

        /// <summary>
        /// Same compare-and-swap add, applied to serverStopped.
        /// </summary>
        public void AddServerStopped(CollectorErrorHandler ba)
        {
            CollectorErrorHandler bb = serverStopped;
            CollectorErrorHandler bc;
            do
            {
                bc = bb;
                CollectorErrorHandler bd = (CollectorErrorHandler)Delegate.Combine(bc, ba);
                bb = Interlocked.CompareExchange(ref serverStopped, bd, bc);
            }
            while (bb != bc);
        }
        public void RemoveServerStopped(CollectorErrorHandler ba)
        {
            CollectorErrorHandler bb = serverStopped;
            CollectorErrorHandler bc;
            do
            {
                bc = bb;
                CollectorErrorHandler bd = (CollectorErrorHandler)Delegate.Remove(bc, ba);
                bb = Interlocked.CompareExchange(ref serverStopped, bd, bc);
            }
            while (bb != bc);
        }

        /// <summary>
        /// Same compare-and-swap add, applied to pingFailed.
        /// </summary>
        public void AddPingFailed(PingFailedHandler ba)
        {
            PingFailedHandler bb = pingFailed;
            PingFailedHandler bc;
            do
            {
                bc = bb;
                PingFailedHandler bd = (PingFailedHandler)Delegate.Combine(bc, ba);
                bb = Interlocked.CompareExchange(ref pingFailed, bd, bc);
            }
            while (bb != bc);
        }
        public void RemovePingFailed(PingFailedHandler ba)
        {
            PingFailedHandler bb = pingFailed;
            PingFailedHandler bc;
            do
            {
                bc = bb;
                PingFailedHandler bd = (PingFailedHandler)Delegate.Remove(bc, ba);
                bb = Interlocked.CompareExchange(ref pingFailed, bd, bc);
            }
            while (bb != bc);
        }

        /// <summary>
        /// Same compare-and-swap add, applied to responseReceived.
        /// </summary>
        public void AddResponseReceived(ResponseReceivedHandler ba)
        {
            ResponseReceivedHandler bb = responseReceived;
            ResponseReceivedHandler bc;
            do
            {
                bc = bb;
                ResponseReceivedHandler bd = (ResponseReceivedHandler)Delegate.Combine(bc, ba);
                bb = Interlocked.CompareExchange(ref responseReceived, bd, bc);
            }
            while (bb != bc);
        }
        public void RemoveResponseReceived(ResponseReceivedHandler ba)
        {
            ResponseReceivedHandler bb = responseReceived;
            ResponseReceivedHandler bc;
            do
            {
                bc = bb;
                ResponseReceivedHandler bd = (ResponseReceivedHandler)Delegate.Remove(bc, ba);
                bb = Interlocked.CompareExchange(ref responseReceived, bd, bc);
            }
            while (bb != bc);
        }

        /// <summary>
        /// This subscribes to nextTraceStarted, not a field named after timeouts. Handlers added
        /// here run only when nextTraceStarted is raised.
        /// </summary>
        public void AddTimeoutOccurred(CollectorClosedHandler ba)
        {
            CollectorClosedHandler bb = nextTraceStarted;
            CollectorClosedHandler bc;
            do
            {
                bc = bb;
                CollectorClosedHandler bd = (CollectorClosedHandler)Delegate.Combine(bc, ba);
                bb = Interlocked.CompareExchange(ref nextTraceStarted, bd, bc);
            }
            while (bb != bc);
        }
        /// <summary>
        /// Removes from nextTraceStarted, the same field AddTimeoutOccurred writes.
        /// </summary>
        public void RemoveTimeoutOccurred(CollectorClosedHandler ba)
        {
            CollectorClosedHandler bb = nextTraceStarted;
            CollectorClosedHandler bc;
            do
            {
                bc = bb;
                CollectorClosedHandler bd = (CollectorClosedHandler)Delegate.Remove(bc, ba);
                bb = Interlocked.CompareExchange(ref nextTraceStarted, bd, bc);
            }
            while (bb != bc);
        }

        /// <summary>
        /// Same compare-and-swap add, applied to reconnected.
        /// </summary>
        public void AddReconnected(NonSentinelCollectorStatusHandler ba)
        {
            NonSentinelCollectorStatusHandler bb = reconnected;
            NonSentinelCollectorStatusHandler bc;
            do
            {
                bc = bb;
                NonSentinelCollectorStatusHandler bd = (NonSentinelCollectorStatusHandler)Delegate.Combine(bc, ba);
                bb = Interlocked.CompareExchange(ref reconnected, bd, bc);
            }
            while (bb != bc);
        }
        public void RemoveReconnected(NonSentinelCollectorStatusHandler ba)
        {
            NonSentinelCollectorStatusHandler bb = reconnected;
            NonSentinelCollectorStatusHandler bc;
            do
            {
                bc = bb;
                NonSentinelCollectorStatusHandler bd = (NonSentinelCollectorStatusHandler)Delegate.Remove(bc, ba);
                bb = Interlocked.CompareExchange(ref reconnected, bd, bc);
            }
            while (bb != bc);
        }

        /// <summary>
        /// Same compare-and-swap add, applied to disconnected.
        /// </summary>
        public void AddDisconnected(SettingsAppliedHandler ba)
        {
            SettingsAppliedHandler bb = disconnected;
            SettingsAppliedHandler bc;
            do
            {
                bc = bb;
                SettingsAppliedHandler bd = (SettingsAppliedHandler)Delegate.Combine(bc, ba);
                bb = Interlocked.CompareExchange(ref disconnected, bd, bc);
            }
            while (bb != bc);
        }
        public void RemoveDisconnected(SettingsAppliedHandler ba)
        {
            SettingsAppliedHandler bb = disconnected;
            SettingsAppliedHandler bc;
            do
            {
                bc = bb;
                SettingsAppliedHandler bd = (SettingsAppliedHandler)Delegate.Remove(bc, ba);
                bb = Interlocked.CompareExchange(ref disconnected, bd, bc);
            }
            while (bb != bc);
        }

        /// <summary>
        /// This subscribes to fatalErrorHandler. Handlers added here run only when that field is
        /// raised.
        /// </summary>
        public void AddFaulted(CollectorDataHandler ba)
        {
            CollectorDataHandler bb = fatalErrorHandler;
            CollectorDataHandler bc;
            do
            {
                bc = bb;
                CollectorDataHandler bd = (CollectorDataHandler)Delegate.Combine(bc, ba);
                bb = Interlocked.CompareExchange(ref fatalErrorHandler, bd, bc);
            }
            while (bb != bc);
        }
        public void RemoveFaulted(CollectorDataHandler ba)
        {
            CollectorDataHandler bb = fatalErrorHandler;
            CollectorDataHandler bc;
            do
            {
                bc = bb;
                CollectorDataHandler bd = (CollectorDataHandler)Delegate.Remove(bc, ba);
                bb = Interlocked.CompareExchange(ref fatalErrorHandler, bd, bc);
            }
            while (bb != bc);
        }

        /// <summary>
        /// When the combined list is invoked, handlers run in the order they were added. An
        /// exception thrown by one stops the rest unless each entry from GetInvocationList is
        /// called on its own.
        /// </summary>
        public void AddErrorHandler(Action<Exception> ba)
        {
            Action<Exception> bb = errorRaised;
            Action<Exception> bc;
            do
            {
                bc = bb;
                Action<Exception> bd = (Action<Exception>)Delegate.Combine(bc, ba);
                bb = Interlocked.CompareExchange(ref errorRaised, bd, bc);
            }
            while (bb != bc);
        }
        public void RemoveErrorHandler(Action<Exception> ba)
        {
            Action<Exception> bb = errorRaised;
            Action<Exception> bc;
            do
            {
                bc = bb;
                Action<Exception> bd = (Action<Exception>)Delegate.Remove(bc, ba);
                bb = Interlocked.CompareExchange(ref errorRaised, bd, bc);
            }
            while (bb != bc);
        }

        /// <summary>
        /// The same delegate instance added twice sits in the list twice, runs twice, and needs two
        /// removals.
        /// </summary>
        public void AddDetailsReported(Action<(string, string, string)> value)
        {
            Action<(string, string, string)> bb = collectorEventHandler;
            Action<(string, string, string)> bc;
            do
            {
                bc = bb;
                Action<(string, string, string)> bd = (Action<(string, string, string)>)Delegate.Combine(bc, value);
                bb = Interlocked.CompareExchange(ref collectorEventHandler, bd, bc);
            }
            while (bb != bc);
        }
        public void RemoveDetailsReported(Action<(string, string, string)> value)
        {
            Action<(string, string, string)> bb = collectorEventHandler;
            Action<(string, string, string)> bc;
            do
            {
                bc = bb;
                Action<(string, string, string)> bd = (Action<(string, string, string)>)Delegate.Remove(bc, value);
                bb = Interlocked.CompareExchange(ref collectorEventHandler, bd, bc);
            }
            while (bb != bc);
        }

        /// <summary>
        /// Invoking a combined Func returns only the last handler's Task. Awaiting that single
        /// result does not wait for the others, so each entry must be invoked to await them all.
        /// </summary>
        public void AddRequestHandled(Func<HostCollector, Task> ba)
        {
            Func<HostCollector, Task> bb = requestHandled;
            Func<HostCollector, Task> bc;
            do
            {
                bc = bb;
                Func<HostCollector, Task> bd = (Func<HostCollector, Task>)Delegate.Combine(bc, ba);
                bb = Interlocked.CompareExchange(ref requestHandled, bd, bc);
            }
            while (bb != bc);
        }
        public void RemoveRequestHandled(Func<HostCollector, Task> ba)
        {
            Func<HostCollector, Task> bb = requestHandled;
            Func<HostCollector, Task> bc;
            do
            {
                bc = bb;
                Func<HostCollector, Task> bd = (Func<HostCollector, Task>)Delegate.Remove(bc, ba);
                bb = Interlocked.CompareExchange(ref requestHandled, bd, bc);
            }
            while (bb != bc);
        }

        /// <summary>
        /// Same compare-and-swap add, applied to sessionOpened.
        /// </summary>
        public void AddSessionOpened(SessionOpenedHandler ba)
        {
            SessionOpenedHandler bb = sessionOpened;
            SessionOpenedHandler bc;
            do
            {
                bc = bb;
                SessionOpenedHandler bd = (SessionOpenedHandler)Delegate.Combine(bc, ba);
                bb = Interlocked.CompareExchange(ref sessionOpened, bd, bc);
            }
            while (bb != bc);
        }
        public void RemoveSessionOpened(SessionOpenedHandler ba)
        {
            SessionOpenedHandler bb = sessionOpened;
            SessionOpenedHandler bc;
            do
            {
                bc = bb;
                SessionOpenedHandler bd = (SessionOpenedHandler)Delegate.Remove(bc, ba);
                bb = Interlocked.CompareExchange(ref sessionOpened, bd, bc);
            }
            while (bb != bc);
        }

        /// <summary>
        /// Same compare-and-swap add, applied to sessionClosed.
        /// </summary>
        public void AddSessionClosed(SessionClosedHandler ba)
        {
            SessionClosedHandler bb = sessionClosed;
            SessionClosedHandler bc;
            do
            {
                bc = bb;
                SessionClosedHandler bd = (SessionClosedHandler)Delegate.Combine(bc, ba);
                bb = Interlocked.CompareExchange(ref sessionClosed, bd, bc);
            }
            while (bb != bc);
        }
        public void RemoveSessionClosed(SessionClosedHandler ba)
        {
            SessionClosedHandler bb = sessionClosed;
            SessionClosedHandler bc;
            do
            {
                bc = bb;
                SessionClosedHandler bd = (SessionClosedHandler)Delegate.Remove(bc, ba);
                bb = Interlocked.CompareExchange(ref sessionClosed, bd, bc);
            }
            while (bb != bc);
        }

        /// <summary>
        /// Same compare-and-swap add, applied to heartbeatSent.
        /// </summary>
        public void AddHeartbeatSent(HeartbeatSentHandler ba)
        {
            HeartbeatSentHandler bb = heartbeatSent;
            HeartbeatSentHandler bc;
            do
            {
                bc = bb;
                HeartbeatSentHandler bd = (HeartbeatSentHandler)Delegate.Combine(bc, ba);
                bb = Interlocked.CompareExchange(ref heartbeatSent, bd, bc);
            }
            while (bb != bc);
        }
        public void RemoveHeartbeatSent(HeartbeatSentHandler ba)
        {
            HeartbeatSentHandler bb = heartbeatSent;
            HeartbeatSentHandler bc;
            do
            {
                bc = bb;
                HeartbeatSentHandler bd = (HeartbeatSentHandler)Delegate.Remove(bc, ba);
                bb = Interlocked.CompareExchange(ref heartbeatSent, bd, bc);
            }
            while (bb != bc);
        }

        /// <summary>
        /// Same compare-and-swap add, applied to heartbeatReceived.
        /// </summary>
        public void AddHeartbeatReceived(HeartbeatReceivedHandler ba)
        {
            HeartbeatReceivedHandler bb = heartbeatReceived;
            HeartbeatReceivedHandler bc;
            do
            {
                bc = bb;
                HeartbeatReceivedHandler bd = (HeartbeatReceivedHandler)Delegate.Combine(bc, ba);
                bb = Interlocked.CompareExchange(ref heartbeatReceived, bd, bc);
            }
            while (bb != bc);
        }
        public void RemoveHeartbeatReceived(HeartbeatReceivedHandler ba)
        {
            HeartbeatReceivedHandler bb = heartbeatReceived;
            HeartbeatReceivedHandler bc;
            do
            {
                bc = bb;
                HeartbeatReceivedHandler bd = (HeartbeatReceivedHandler)Delegate.Remove(bc, ba);
                bb = Interlocked.CompareExchange(ref heartbeatReceived, bd, bc);
            }
            while (bb != bc);
        }

        /// <summary>
        /// Same compare-and-swap add, applied to licenseChanged.
        /// </summary>
        public void AddLicenseChanged(MagnetoClientChangedHandler ba)
        {
            MagnetoClientChangedHandler bb = licenseChanged;
            MagnetoClientChangedHandler bc;
            do
            {
                bc = bb;
                MagnetoClientChangedHandler bd = (MagnetoClientChangedHandler)Delegate.Combine(bc, ba);
                bb = Interlocked.CompareExchange(ref licenseChanged, bd, bc);
            }
            while (bb != bc);
        }
        public void RemoveLicenseChanged(MagnetoClientChangedHandler ba)
        {
            MagnetoClientChangedHandler bb = licenseChanged;
            MagnetoClientChangedHandler bc;
            do
            {
                bc = bb;
                MagnetoClientChangedHandler bd = (MagnetoClientChangedHandler)Delegate.Remove(bc, ba);
                bb = Interlocked.CompareExchange(ref licenseChanged, bd, bc);
            }
            while (bb != bc);
        }

        /// <summary>
        /// This subscribes to onConnectionChanged, which is separate from connectionChanged, the
        /// field used by AddConnectionChanged.
        /// </summary>
        public void AddStateChanged(ConnectionChangedHandler ba)
        {
            ConnectionChangedHandler bb = onConnectionChanged;
            ConnectionChangedHandler bc;
            do
            {
                bc = bb;
                ConnectionChangedHandler bd = (ConnectionChangedHandler)Delegate.Combine(bc, ba);
                bb = Interlocked.CompareExchange(ref onConnectionChanged, bd, bc);
            }
            while (bb != bc);
        }
        public void RemoveStateChanged(ConnectionChangedHandler ba)
        {
            ConnectionChangedHandler bb = onConnectionChanged;
            ConnectionChangedHandler bc;
            do
            {
                bc = bb;
                ConnectionChangedHandler bd = (ConnectionChangedHandler)Delegate.Remove(bc, ba);
                bb = Interlocked.CompareExchange(ref onConnectionChanged, bd, bc);
            }
            while (bb != bc);
        }

        /// <summary>
        /// Same compare-and-swap add, applied to messageReceived.
        /// </summary>
        public void AddMessageReceived(MessageReceivedHandler ba)
        {
            MessageReceivedHandler bb = messageReceived;
            MessageReceivedHandler bc;
            do
            {
                bc = bb;
                MessageReceivedHandler bd = (MessageReceivedHandler)Delegate.Combine(bc, ba);
                bb = Interlocked.CompareExchange(ref messageReceived, bd, bc);
            }
            while (bb != bc);
        }
        public void RemoveMessageReceived(MessageReceivedHandler ba)
        {
            MessageReceivedHandler bb = messageReceived;
            MessageReceivedHandler bc;
            do
            {
                bc = bb;
                MessageReceivedHandler bd = (MessageReceivedHandler)Delegate.Remove(bc, ba);
                bb = Interlocked.CompareExchange(ref messageReceived, bd, bc);
            }
            while (bb != bc);
        }

        /// <summary>
        /// Same compare-and-swap add, applied to messageSent.
        /// </summary>
        public void AddMessageSent(MagnetoSentinelOnlineStatusChangedHandler ba)
        {
            MagnetoSentinelOnlineStatusChangedHandler bb = messageSent;
            MagnetoSentinelOnlineStatusChangedHandler bc;
            do
            {
                bc = bb;
                MagnetoSentinelOnlineStatusChangedHandler bd = (MagnetoSentinelOnlineStatusChangedHandler)Delegate.Combine(bc, ba);
                bb = Interlocked.CompareExchange(ref messageSent, bd, bc);
            }
            while (bb != bc);
        }
        public void RemoveMessageSent(MagnetoSentinelOnlineStatusChangedHandler ba)
        {
            MagnetoSentinelOnlineStatusChangedHandler bb = messageSent;
            MagnetoSentinelOnlineStatusChangedHandler bc;
            do
            {
                bc = bb;
                MagnetoSentinelOnlineStatusChangedHandler bd = (MagnetoSentinelOnlineStatusChangedHandler)Delegate.Remove(bc, ba);
                bb = Interlocked.CompareExchange(ref messageSent, bd, bc);
            }
            while (bb != bc);
        }

        /// <summary>
        /// Same compare-and-swap add, applied to authFailed.
        /// </summary>
        public void AddAuthFailed(ClientConnectionHandler ba)
        {
            ClientConnectionHandler bb = authFailed;
            ClientConnectionHandler bc;
            do
            {
                bc = bb;
                ClientConnectionHandler bd = (ClientConnectionHandler)Delegate.Combine(bc, ba);
                bb = Interlocked.CompareExchange(ref authFailed, bd, bc);
            }
            while (bb != bc);
        }
    }
}
