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
using TraceTargets;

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
        private string appliedConfigId;
        private TimeSpan appliedTraceInterval;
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
        private CloudConnectDeactivatedHandler cloudConnectDeactivated;
        private PingReceivedHandler pingReceived;
        private CollectorStatusHandler serverStarted;
        private CollectorErrorHandler serverStopped;
        private PingFailedHandler pingFailed;
        private ResponseReceivedHandler responseReceived;
        private CollectorClosedHandler nextTraceStarted;
        private NonSentinelCollectorStatusHandler collectorStatusChanged;
        private SettingsAppliedHandler settingsApplied;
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
        private MagnetoSentinelOnlineStatusChangedHandler sentinelOnlineChanged;
        private ClientConnectionHandler authFailed;
        private SentinelClientConnectionChangedHandler keepAliveTick;
        private OfflineSentinelNotificationHandler keepAliveFailed;
        private CollectorStartedHandler collectorStarted;
        private CollectorStoppedHandler collectorStopped;
        private PingSentHandler pingSent;
        private AgentEnablementChangedHandler agentEnablementChanged;
        private SessionRefusedHandler sessionRefused;
        private CloudConnectConfigChangedHandler cloudConnectConfigChanged;
        private SupportTicketHandler onSupportTicketSent;
        private CommandSentHandler commandSent;
        private CommandFailedHandler commandFailed;
        private CommandReceivedHandler commandReceived;
        /// <summary>
        /// Because this field is static, one value is shared by every instance of the service,
        /// unlike the readonly per-instance localSettings.
        /// </summary>
        private static SettingStorage currentSettings;
        private DnsResolver dnsResolver;
        private ExceptionBundler bundleHandler;
        private Task pendingTask;
        private readonly SettingStorage localSettings;
        private readonly OpenSessionRegistry sessionManager;
        private Func<CloudLinkSettings> configProvider;
        private Func<NetworkDeviceLookup> deviceLookupFactory;
        private NetworkDeviceLookup deviceLookup;
        private Action<string> logMessage;
        private ProgressRequestHandler importHandler;
        private AggregationProcessHandler aggregationProcessChanged;
        public TimestampProvider Statistics;
        public RemoteTransportChannel TransportChannel;

        /// <summary>
        /// appliedConfigId and appliedTraceInterval change only through the private setters, which are plain writes with
        /// no locking. Only the handler fields use compare-and-swap.
        /// </summary>
        public string GetAppliedConfigID() => appliedConfigId;
        private void SetAppliedConfigID(string configId) => appliedConfigId = configId;

        public TimeSpan GetAppliedTraceInterval() => appliedTraceInterval;
        private void SetAppliedTraceInterval(TimeSpan interval) => appliedTraceInterval = interval;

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
        public void AddStatusChanged(StatusChangedHandler handler)
        {
            // Take a snapshot of the current list. Delegates are immutable, so this copy stays
            // valid even while other threads subscribe.
            StatusChangedHandler current = statusChanged;
            StatusChangedHandler snapshot;
            do
            {
                snapshot = current;
                // Combine builds a new list. A null current list gives just the new handler, and a
                // null handler gives back the current list unchanged.
                StatusChangedHandler updated = (StatusChangedHandler)Delegate.Combine(snapshot, handler);
                // Store the new list only if the field still holds the snapshot. The returned
                // value is what the field held, so a mismatch starts the next try from the latest
                // list.
                current = Interlocked.CompareExchange(ref statusChanged, updated, snapshot);
            }
            while (current != snapshot);
        }
        /// <summary>
        /// Removes a handler with the same compare-and-swap retry, so a removal racing an add is
        /// never lost.
        /// </summary>
        public void RemoveStatusChanged(StatusChangedHandler handler)
        {
            StatusChangedHandler current = statusChanged;
            StatusChangedHandler snapshot;
            do
            {
                snapshot = current;
                // Remove takes out only the last matching occurrence. A handler that is not in the
                // list, or null, leaves the list as it was. Removing the only handler makes the
                // field null, so code that raises it must check for null first.
                StatusChangedHandler updated = (StatusChangedHandler)Delegate.Remove(snapshot, handler);
                current = Interlocked.CompareExchange(ref statusChanged, updated, snapshot);
            }
            while (current != snapshot);
        }

        /// <summary>
        /// Same lock-free add as AddStatusChanged, applied to cloudConnectDeactivated.
        /// </summary>
        public void AddCloudConnectDeactivated(CloudConnectDeactivatedHandler handler)
        {
            CloudConnectDeactivatedHandler current = cloudConnectDeactivated;
            CloudConnectDeactivatedHandler snapshot;
            do
            {
                snapshot = current;
                CloudConnectDeactivatedHandler updated = (CloudConnectDeactivatedHandler)Delegate.Combine(snapshot, handler);
                current = Interlocked.CompareExchange(ref cloudConnectDeactivated, updated, snapshot);
            }
            while (current != snapshot);
        }

        /// <summary>
        /// Same lock-free remove as RemoveStatusChanged. If the handler is not subscribed, nothing
        /// changes.
        /// </summary>
        public void RemoveCloudConnectDeactivated(CloudConnectDeactivatedHandler handler)
        {
            CloudConnectDeactivatedHandler current = cloudConnectDeactivated;
            CloudConnectDeactivatedHandler snapshot;
            do
            {
                snapshot = current;
                CloudConnectDeactivatedHandler updated = (CloudConnectDeactivatedHandler)Delegate.Remove(snapshot, handler);
                current = Interlocked.CompareExchange(ref cloudConnectDeactivated, updated, snapshot);
            }
            while (current != snapshot);
        }

        /// <summary>
        /// Same compare-and-swap add, applied to pingReceived.
        /// </summary>
        public void AddPingReceived(PingReceivedHandler handler)
        {
            PingReceivedHandler current = pingReceived;
            PingReceivedHandler snapshot;
            do
            {
                snapshot = current;
                PingReceivedHandler updated = (PingReceivedHandler)Delegate.Combine(snapshot, handler);
                current = Interlocked.CompareExchange(ref pingReceived, updated, snapshot);
            }
            while (current != snapshot);
        }
        public void RemovePingReceived(PingReceivedHandler handler)
        {
            PingReceivedHandler current = pingReceived;
            PingReceivedHandler snapshot;
            do
            {
                snapshot = current;
                PingReceivedHandler updated = (PingReceivedHandler)Delegate.Remove(snapshot, handler);
                current = Interlocked.CompareExchange(ref pingReceived, updated, snapshot);
            }
            while (current != snapshot);
        }

        /// <summary>
        /// Same compare-and-swap add, applied to serverStarted.
        /// </summary>
        public void AddServerStarted(CollectorStatusHandler handler)
        {
            CollectorStatusHandler current = serverStarted;
            CollectorStatusHandler snapshot;
            do
            {
                snapshot = current;
                CollectorStatusHandler updated = (CollectorStatusHandler)Delegate.Combine(snapshot, handler);
                current = Interlocked.CompareExchange(ref serverStarted, updated, snapshot);
            }
            while (current != snapshot);
        }
        public void RemoveServerStarted(CollectorStatusHandler handler)
        {
            CollectorStatusHandler current = serverStarted;
            CollectorStatusHandler snapshot;
            do
            {
                snapshot = current;
                CollectorStatusHandler updated = (CollectorStatusHandler)Delegate.Remove(snapshot, handler);
                current = Interlocked.CompareExchange(ref serverStarted, updated, snapshot);
            }
            while (current != snapshot);
        }

        /// <summary>
        /// Same compare-and-swap add, applied to serverStopped.
        /// </summary>
        public void AddServerStopped(CollectorErrorHandler handler)
        {
            CollectorErrorHandler current = serverStopped;
            CollectorErrorHandler snapshot;
            do
            {
                snapshot = current;
                CollectorErrorHandler updated = (CollectorErrorHandler)Delegate.Combine(snapshot, handler);
                current = Interlocked.CompareExchange(ref serverStopped, updated, snapshot);
            }
            while (current != snapshot);
        }
        public void RemoveServerStopped(CollectorErrorHandler handler)
        {
            CollectorErrorHandler current = serverStopped;
            CollectorErrorHandler snapshot;
            do
            {
                snapshot = current;
                CollectorErrorHandler updated = (CollectorErrorHandler)Delegate.Remove(snapshot, handler);
                current = Interlocked.CompareExchange(ref serverStopped, updated, snapshot);
            }
            while (current != snapshot);
        }

        /// <summary>
        /// Same compare-and-swap add, applied to pingFailed.
        /// </summary>
        public void AddPingFailed(PingFailedHandler handler)
        {
            PingFailedHandler current = pingFailed;
            PingFailedHandler snapshot;
            do
            {
                snapshot = current;
                PingFailedHandler updated = (PingFailedHandler)Delegate.Combine(snapshot, handler);
                current = Interlocked.CompareExchange(ref pingFailed, updated, snapshot);
            }
            while (current != snapshot);
        }
        public void RemovePingFailed(PingFailedHandler handler)
        {
            PingFailedHandler current = pingFailed;
            PingFailedHandler snapshot;
            do
            {
                snapshot = current;
                PingFailedHandler updated = (PingFailedHandler)Delegate.Remove(snapshot, handler);
                current = Interlocked.CompareExchange(ref pingFailed, updated, snapshot);
            }
            while (current != snapshot);
        }

        /// <summary>
        /// Same compare-and-swap add, applied to responseReceived.
        /// </summary>
        public void AddResponseReceived(ResponseReceivedHandler handler)
        {
            ResponseReceivedHandler current = responseReceived;
            ResponseReceivedHandler snapshot;
            do
            {
                snapshot = current;
                ResponseReceivedHandler updated = (ResponseReceivedHandler)Delegate.Combine(snapshot, handler);
                current = Interlocked.CompareExchange(ref responseReceived, updated, snapshot);
            }
            while (current != snapshot);
        }
        public void RemoveResponseReceived(ResponseReceivedHandler handler)
        {
            ResponseReceivedHandler current = responseReceived;
            ResponseReceivedHandler snapshot;
            do
            {
                snapshot = current;
                ResponseReceivedHandler updated = (ResponseReceivedHandler)Delegate.Remove(snapshot, handler);
                current = Interlocked.CompareExchange(ref responseReceived, updated, snapshot);
            }
            while (current != snapshot);
        }

        /// <summary>
        /// This subscribes to nextTraceStarted, not a field named after timeouts. Handlers added
        /// here run only when nextTraceStarted is raised.
        /// </summary>
        public void AddTimeoutOccurred(CollectorClosedHandler handler)
        {
            CollectorClosedHandler current = nextTraceStarted;
            CollectorClosedHandler snapshot;
            do
            {
                snapshot = current;
                CollectorClosedHandler updated = (CollectorClosedHandler)Delegate.Combine(snapshot, handler);
                current = Interlocked.CompareExchange(ref nextTraceStarted, updated, snapshot);
            }
            while (current != snapshot);
        }
        /// <summary>
        /// Removes from nextTraceStarted, the same field AddTimeoutOccurred writes.
        /// </summary>
        public void RemoveTimeoutOccurred(CollectorClosedHandler handler)
        {
            CollectorClosedHandler current = nextTraceStarted;
            CollectorClosedHandler snapshot;
            do
            {
                snapshot = current;
                CollectorClosedHandler updated = (CollectorClosedHandler)Delegate.Remove(snapshot, handler);
                current = Interlocked.CompareExchange(ref nextTraceStarted, updated, snapshot);
            }
            while (current != snapshot);
        }

        /// <summary>
        /// Same compare-and-swap add, applied to collectorStatusChanged.
        /// </summary>
        public void AddCollectorStatusChanged(NonSentinelCollectorStatusHandler handler)
        {
            NonSentinelCollectorStatusHandler current = collectorStatusChanged;
            NonSentinelCollectorStatusHandler snapshot;
            do
            {
                snapshot = current;
                NonSentinelCollectorStatusHandler updated = (NonSentinelCollectorStatusHandler)Delegate.Combine(snapshot, handler);
                current = Interlocked.CompareExchange(ref collectorStatusChanged, updated, snapshot);
            }
            while (current != snapshot);
        }
        public void RemoveCollectorStatusChanged(NonSentinelCollectorStatusHandler handler)
        {
            NonSentinelCollectorStatusHandler current = collectorStatusChanged;
            NonSentinelCollectorStatusHandler snapshot;
            do
            {
                snapshot = current;
                NonSentinelCollectorStatusHandler updated = (NonSentinelCollectorStatusHandler)Delegate.Remove(snapshot, handler);
                current = Interlocked.CompareExchange(ref collectorStatusChanged, updated, snapshot);
            }
            while (current != snapshot);
        }

        /// <summary>
        /// Same compare-and-swap add, applied to settingsApplied.
        /// </summary>
        public void AddSettingsApplied(SettingsAppliedHandler handler)
        {
            SettingsAppliedHandler current = settingsApplied;
            SettingsAppliedHandler snapshot;
            do
            {
                snapshot = current;
                SettingsAppliedHandler updated = (SettingsAppliedHandler)Delegate.Combine(snapshot, handler);
                current = Interlocked.CompareExchange(ref settingsApplied, updated, snapshot);
            }
            while (current != snapshot);
        }
        public void RemoveSettingsApplied(SettingsAppliedHandler handler)
        {
            SettingsAppliedHandler current = settingsApplied;
            SettingsAppliedHandler snapshot;
            do
            {
                snapshot = current;
                SettingsAppliedHandler updated = (SettingsAppliedHandler)Delegate.Remove(snapshot, handler);
                current = Interlocked.CompareExchange(ref settingsApplied, updated, snapshot);
            }
            while (current != snapshot);
        }

        /// <summary>
        /// This subscribes to fatalErrorHandler. Handlers added here run only when that field is
        /// raised.
        /// </summary>
        public void AddFaulted(CollectorDataHandler handler)
        {
            CollectorDataHandler current = fatalErrorHandler;
            CollectorDataHandler snapshot;
            do
            {
                snapshot = current;
                CollectorDataHandler updated = (CollectorDataHandler)Delegate.Combine(snapshot, handler);
                current = Interlocked.CompareExchange(ref fatalErrorHandler, updated, snapshot);
            }
            while (current != snapshot);
        }
        public void RemoveFaulted(CollectorDataHandler handler)
        {
            CollectorDataHandler current = fatalErrorHandler;
            CollectorDataHandler snapshot;
            do
            {
                snapshot = current;
                CollectorDataHandler updated = (CollectorDataHandler)Delegate.Remove(snapshot, handler);
                current = Interlocked.CompareExchange(ref fatalErrorHandler, updated, snapshot);
            }
            while (current != snapshot);
        }

        /// <summary>
        /// When the combined list is invoked, handlers run in the order they were added. An
        /// exception thrown by one stops the rest unless each entry from GetInvocationList is
        /// called on its own.
        /// </summary>
        public void AddErrorHandler(Action<Exception> handler)
        {
            Action<Exception> current = errorRaised;
            Action<Exception> snapshot;
            do
            {
                snapshot = current;
                Action<Exception> updated = (Action<Exception>)Delegate.Combine(snapshot, handler);
                current = Interlocked.CompareExchange(ref errorRaised, updated, snapshot);
            }
            while (current != snapshot);
        }
        public void RemoveErrorHandler(Action<Exception> handler)
        {
            Action<Exception> current = errorRaised;
            Action<Exception> snapshot;
            do
            {
                snapshot = current;
                Action<Exception> updated = (Action<Exception>)Delegate.Remove(snapshot, handler);
                current = Interlocked.CompareExchange(ref errorRaised, updated, snapshot);
            }
            while (current != snapshot);
        }

        /// <summary>
        /// The same delegate instance added twice sits in the list twice, runs twice, and needs two
        /// removals.
        /// </summary>
        public void AddDetailsReported(Action<(string, string, string)> value)
        {
            Action<(string, string, string)> current = collectorEventHandler;
            Action<(string, string, string)> snapshot;
            do
            {
                snapshot = current;
                Action<(string, string, string)> updated = (Action<(string, string, string)>)Delegate.Combine(snapshot, value);
                current = Interlocked.CompareExchange(ref collectorEventHandler, updated, snapshot);
            }
            while (current != snapshot);
        }
        public void RemoveDetailsReported(Action<(string, string, string)> value)
        {
            Action<(string, string, string)> current = collectorEventHandler;
            Action<(string, string, string)> snapshot;
            do
            {
                snapshot = current;
                Action<(string, string, string)> updated = (Action<(string, string, string)>)Delegate.Remove(snapshot, value);
                current = Interlocked.CompareExchange(ref collectorEventHandler, updated, snapshot);
            }
            while (current != snapshot);
        }

        /// <summary>
        /// Invoking a combined Func returns only the last handler's Task. Awaiting that single
        /// result does not wait for the others, so each entry must be invoked to await them all.
        /// </summary>
        public void AddRequestHandled(Func<HostCollector, Task> handler)
        {
            Func<HostCollector, Task> current = requestHandled;
            Func<HostCollector, Task> snapshot;
            do
            {
                snapshot = current;
                Func<HostCollector, Task> updated = (Func<HostCollector, Task>)Delegate.Combine(snapshot, handler);
                current = Interlocked.CompareExchange(ref requestHandled, updated, snapshot);
            }
            while (current != snapshot);
        }
        public void RemoveRequestHandled(Func<HostCollector, Task> handler)
        {
            Func<HostCollector, Task> current = requestHandled;
            Func<HostCollector, Task> snapshot;
            do
            {
                snapshot = current;
                Func<HostCollector, Task> updated = (Func<HostCollector, Task>)Delegate.Remove(snapshot, handler);
                current = Interlocked.CompareExchange(ref requestHandled, updated, snapshot);
            }
            while (current != snapshot);
        }

        /// <summary>
        /// Same compare-and-swap add, applied to sessionOpened.
        /// </summary>
        public void AddSessionOpened(SessionOpenedHandler handler)
        {
            SessionOpenedHandler current = sessionOpened;
            SessionOpenedHandler snapshot;
            do
            {
                snapshot = current;
                SessionOpenedHandler updated = (SessionOpenedHandler)Delegate.Combine(snapshot, handler);
                current = Interlocked.CompareExchange(ref sessionOpened, updated, snapshot);
            }
            while (current != snapshot);
        }
        public void RemoveSessionOpened(SessionOpenedHandler handler)
        {
            SessionOpenedHandler current = sessionOpened;
            SessionOpenedHandler snapshot;
            do
            {
                snapshot = current;
                SessionOpenedHandler updated = (SessionOpenedHandler)Delegate.Remove(snapshot, handler);
                current = Interlocked.CompareExchange(ref sessionOpened, updated, snapshot);
            }
            while (current != snapshot);
        }

        /// <summary>
        /// Same compare-and-swap add, applied to sessionClosed.
        /// </summary>
        public void AddSessionClosed(SessionClosedHandler handler)
        {
            SessionClosedHandler current = sessionClosed;
            SessionClosedHandler snapshot;
            do
            {
                snapshot = current;
                SessionClosedHandler updated = (SessionClosedHandler)Delegate.Combine(snapshot, handler);
                current = Interlocked.CompareExchange(ref sessionClosed, updated, snapshot);
            }
            while (current != snapshot);
        }
        public void RemoveSessionClosed(SessionClosedHandler handler)
        {
            SessionClosedHandler current = sessionClosed;
            SessionClosedHandler snapshot;
            do
            {
                snapshot = current;
                SessionClosedHandler updated = (SessionClosedHandler)Delegate.Remove(snapshot, handler);
                current = Interlocked.CompareExchange(ref sessionClosed, updated, snapshot);
            }
            while (current != snapshot);
        }

        /// <summary>
        /// Same compare-and-swap add, applied to heartbeatSent.
        /// </summary>
        public void AddHeartbeatSent(HeartbeatSentHandler handler)
        {
            HeartbeatSentHandler current = heartbeatSent;
            HeartbeatSentHandler snapshot;
            do
            {
                snapshot = current;
                HeartbeatSentHandler updated = (HeartbeatSentHandler)Delegate.Combine(snapshot, handler);
                current = Interlocked.CompareExchange(ref heartbeatSent, updated, snapshot);
            }
            while (current != snapshot);
        }
        public void RemoveHeartbeatSent(HeartbeatSentHandler handler)
        {
            HeartbeatSentHandler current = heartbeatSent;
            HeartbeatSentHandler snapshot;
            do
            {
                snapshot = current;
                HeartbeatSentHandler updated = (HeartbeatSentHandler)Delegate.Remove(snapshot, handler);
                current = Interlocked.CompareExchange(ref heartbeatSent, updated, snapshot);
            }
            while (current != snapshot);
        }

        /// <summary>
        /// Same compare-and-swap add, applied to heartbeatReceived.
        /// </summary>
        public void AddHeartbeatReceived(HeartbeatReceivedHandler handler)
        {
            HeartbeatReceivedHandler current = heartbeatReceived;
            HeartbeatReceivedHandler snapshot;
            do
            {
                snapshot = current;
                HeartbeatReceivedHandler updated = (HeartbeatReceivedHandler)Delegate.Combine(snapshot, handler);
                current = Interlocked.CompareExchange(ref heartbeatReceived, updated, snapshot);
            }
            while (current != snapshot);
        }
        public void RemoveHeartbeatReceived(HeartbeatReceivedHandler handler)
        {
            HeartbeatReceivedHandler current = heartbeatReceived;
            HeartbeatReceivedHandler snapshot;
            do
            {
                snapshot = current;
                HeartbeatReceivedHandler updated = (HeartbeatReceivedHandler)Delegate.Remove(snapshot, handler);
                current = Interlocked.CompareExchange(ref heartbeatReceived, updated, snapshot);
            }
            while (current != snapshot);
        }

        /// <summary>
        /// Same compare-and-swap add, applied to licenseChanged.
        /// </summary>
        public void AddLicenseChanged(MagnetoClientChangedHandler handler)
        {
            MagnetoClientChangedHandler current = licenseChanged;
            MagnetoClientChangedHandler snapshot;
            do
            {
                snapshot = current;
                MagnetoClientChangedHandler updated = (MagnetoClientChangedHandler)Delegate.Combine(snapshot, handler);
                current = Interlocked.CompareExchange(ref licenseChanged, updated, snapshot);
            }
            while (current != snapshot);
        }
        public void RemoveLicenseChanged(MagnetoClientChangedHandler handler)
        {
            MagnetoClientChangedHandler current = licenseChanged;
            MagnetoClientChangedHandler snapshot;
            do
            {
                snapshot = current;
                MagnetoClientChangedHandler updated = (MagnetoClientChangedHandler)Delegate.Remove(snapshot, handler);
                current = Interlocked.CompareExchange(ref licenseChanged, updated, snapshot);
            }
            while (current != snapshot);
        }

        /// <summary>
        /// This subscribes to onConnectionChanged, which is separate from cloudConnectDeactivated, the
        /// field used by AddCloudConnectDeactivated.
        /// </summary>
        public void AddStateChanged(ConnectionChangedHandler handler)
        {
            ConnectionChangedHandler current = onConnectionChanged;
            ConnectionChangedHandler snapshot;
            do
            {
                snapshot = current;
                ConnectionChangedHandler updated = (ConnectionChangedHandler)Delegate.Combine(snapshot, handler);
                current = Interlocked.CompareExchange(ref onConnectionChanged, updated, snapshot);
            }
            while (current != snapshot);
        }
        public void RemoveStateChanged(ConnectionChangedHandler handler)
        {
            ConnectionChangedHandler current = onConnectionChanged;
            ConnectionChangedHandler snapshot;
            do
            {
                snapshot = current;
                ConnectionChangedHandler updated = (ConnectionChangedHandler)Delegate.Remove(snapshot, handler);
                current = Interlocked.CompareExchange(ref onConnectionChanged, updated, snapshot);
            }
            while (current != snapshot);
        }

        /// <summary>
        /// Same compare-and-swap add, applied to messageReceived.
        /// </summary>
        public void AddMessageReceived(MessageReceivedHandler handler)
        {
            MessageReceivedHandler current = messageReceived;
            MessageReceivedHandler snapshot;
            do
            {
                snapshot = current;
                MessageReceivedHandler updated = (MessageReceivedHandler)Delegate.Combine(snapshot, handler);
                current = Interlocked.CompareExchange(ref messageReceived, updated, snapshot);
            }
            while (current != snapshot);
        }
        public void RemoveMessageReceived(MessageReceivedHandler handler)
        {
            MessageReceivedHandler current = messageReceived;
            MessageReceivedHandler snapshot;
            do
            {
                snapshot = current;
                MessageReceivedHandler updated = (MessageReceivedHandler)Delegate.Remove(snapshot, handler);
                current = Interlocked.CompareExchange(ref messageReceived, updated, snapshot);
            }
            while (current != snapshot);
        }

        /// <summary>
        /// Same compare-and-swap add, applied to sentinelOnlineChanged.
        /// </summary>
        public void AddSentinelOnlineChanged(MagnetoSentinelOnlineStatusChangedHandler handler)
        {
            MagnetoSentinelOnlineStatusChangedHandler current = sentinelOnlineChanged;
            MagnetoSentinelOnlineStatusChangedHandler snapshot;
            do
            {
                snapshot = current;
                MagnetoSentinelOnlineStatusChangedHandler updated = (MagnetoSentinelOnlineStatusChangedHandler)Delegate.Combine(snapshot, handler);
                current = Interlocked.CompareExchange(ref sentinelOnlineChanged, updated, snapshot);
            }
            while (current != snapshot);
        }
        public void RemoveSentinelOnlineChanged(MagnetoSentinelOnlineStatusChangedHandler handler)
        {
            MagnetoSentinelOnlineStatusChangedHandler current = sentinelOnlineChanged;
            MagnetoSentinelOnlineStatusChangedHandler snapshot;
            do
            {
                snapshot = current;
                MagnetoSentinelOnlineStatusChangedHandler updated = (MagnetoSentinelOnlineStatusChangedHandler)Delegate.Remove(snapshot, handler);
                current = Interlocked.CompareExchange(ref sentinelOnlineChanged, updated, snapshot);
            }
            while (current != snapshot);
        }

        /// <summary>
        /// Same compare-and-swap add, applied to authFailed.
        /// </summary>
        public void AddAuthFailed(ClientConnectionHandler handler)
        {
            ClientConnectionHandler current = authFailed;
            ClientConnectionHandler snapshot;
            do
            {
                snapshot = current;
                ClientConnectionHandler updated = (ClientConnectionHandler)Delegate.Combine(snapshot, handler);
                current = Interlocked.CompareExchange(ref authFailed, updated, snapshot);
            }
            while (current != snapshot);
        }
    }
}
