using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using App.Remoting;
using MagHubClient;
using MagHubShared;
using MagHubShared.Messaging.Messages.HubMessages;
using MagHubShared.Messaging.Messages.MagnetoMessages;
using MagHubShared.Messaging.Messages.SentinelMessages;
using Newtonsoft.Json;
using Seldevel.ExceptionManagement;
using Seldevel.PacketGenerator;
using Seldevel.Settings;

namespace Seldevel.Controller
{
    /// <summary>
    /// The cloud link of the ping server: its clients follow the config link kept in the settings.
    /// </summary>
    public partial class MagHubService : IDisposable
    {
        private readonly ConcurrentDictionary<string, SentinelCollectorDataAndSubscriptions> _sentinelCollectors = new ConcurrentDictionary<string, SentinelCollectorDataAndSubscriptions>();
        private readonly Dictionary<long, PendingSession> sessionsPendingRebuild = new Dictionary<long, PendingSession>();
        private readonly ConcurrentDictionary<string, CollectorBatch> collectorBatchData = new ConcurrentDictionary<string, CollectorBatch>();
        private CancellationTokenSource debounceCancel = new CancellationTokenSource();
        private long LastBatchNotifyDone;
        private Func<string, Task> sessionClosedAsyncCallback;
        /// <summary>Set when the last sync start the hub sent failed here.</summary>
        private bool syncStartFailed;

        /// <summary>
        /// The ping server's cloud link: the Sentinel side makes traces, looks up targets and
        /// recovers sessions through the server it is given.
        /// </summary>
        public MagHubService(SettingStorage settingStorage, NewTraceCreator createNewTrace = null, SidekickTargetLookupDelegate sidekickTargetLookup = null,
            SessionRecoveryDelegate sessionRecovery = null, SentinelCollectorInitializer initializeSentinelCollector = null, List<PacketGenInfo> packetGenInfos = null)
        {
            _settingStorage = settingStorage;
            _sentinelSettingStorage = settingStorage;
            _createNewTraceDelegateAsync = createNewTrace;
            _sidekickTargetLookupDelegate = sidekickTargetLookup;
            _sessionRecoveryDelegateAsync = sessionRecovery;
            _initializeSentinelCollectorDelegate = initializeSentinelCollector;
            _packetGenInfos = packetGenInfos ?? new List<PacketGenInfo>();
            _httpClient = App.Core.ClientFactoryHost.CreateClient(nameof(MagHubService));
        }

        public bool IsRunningAsCerebroPingServer
        {
            get => cerebroPingServerActive;
            set => cerebroPingServerActive = value;
        }

        /// <summary>The collector the hub knows under this session ID.</summary>
        public void SetCollectorLookup(Func<long, HostCollector> lookup) => collectorByHubSessionIdLookup = lookup;

        private HostCollector GetCollectorByHubSessionId(long sessionId) => collectorByHubSessionIdLookup?.Invoke(sessionId);

        private void HandleContextException(Exception ex) => ErrorReporter?.Invoke(ex);

        private string serializeError(Exception ex) => JsonConvert.SerializeObject(new { ex.Message, Type = ex.GetType().FullName });

        private ExceptionBundle CreateBundleFromException(Exception ex) => bundleFactory(ex);

        private Task UseMagHubConfigUrlRequest(string configUrl) => magHubConfigUrlRequestHandler?.Invoke(configUrl) ?? Task.CompletedTask;

        private void ProcessSentinelOnlineStatusChangedMessage(ClientOnlineStatusChangeMessage msg) => sentinelOnlineStatusChangedHandlers?.Invoke(msg.SentinelID.ToString(), msg.IsOnline);

        private void NotificationAboutOfflineSentinelMessageHandler(NotificationAboutOfflineSentinelMessage msg) => offlineSentinelNotificationHandlers?.Invoke(msg.SentinelID.ToString());

        private void ProcessLndDataFromSentinel(LndDataMessage msg) => lndDataHandler?.Invoke(msg);

        private void HandleSentinelClientDeletedMessage(SentinelDeletedMessage msg) => SentinelDeletedHandler?.Invoke(msg);

        private void HandleSentinelSupportTicketMessage(SentinelSupportTicketMessage msg) => SupportTicketHandler?.Invoke(msg);

        private sealed partial class RecoverSessionContext
        {
            public MagHubService owner;
            public SentinelRecoverSessionsMessage recoverRequest;
        }

        public SentinelClient SentinelClient => _sentinelClient;

        public MagnetoClient MagnetoClient => _magnetoClient;

        /// <summary>
        /// A Sentinel client for the stored Sentinel config link, connected to the hub it names;
        /// none without one. A client that was closed is replaced. A stored link that does not
        /// parse fails when throwOnFailure.
        /// </summary>
        public void UpdateMagHubClients(bool throwOnFailure)
        {
            var cloud = _settingStorage.GetServerSettings().CloudServerSettings;
            MagHubConfigUrl url = null;
            if (cloud.IsSentinelClient && !MagHubConfigUrl.TryParse(cloud.SentinelConfigUrl, out url) && throwOnFailure)
                throw new CloudConnectException(HubSettings.HubConstants.QE());
            if (_sentinelClient != null && (url == null || !_sentinelClient.IsConnected || _sentinelClient.MagHubConfigUrl.UniqueID != url.UniqueID || _sentinelClient.MagHubConfigUrl.MagHubServers[0] != url.MagHubServers[0]))
            {
                _sentinelClient.Close();
                _sentinelClient = null;
            }
            if (_sentinelClient == null && url != null)
            {
                _sentinelClient = new SentinelClient(LocalHub.For(url), url) { SentinelUniqueID = url.UniqueID };
                _sentinelClient.MessageReceivedAsync += HandleMessageAsync;
                _sentinelClient.SyncStatesUpdatedAsync += SentinelClient_SyncStatesUpdatedAsync;
                _sentinelClient.StartConnectionMaintainer();
            }
        }
    }
}
