/*
 * Declares the events and stored state of a service that links this program to a hub through a
 * Magneto client and a Sentinel client. Each public event has explicit add and remove accessors
 * that combine subscribers into a matching private multicast delegate field. The rest of the class
 * raises a notification by invoking that field, not the event. Several of these fields are Func
 * delegates returning Task, so handlers for connection setup, session sync, acknowledgement and
 * deletion can be awaited. The private data region holds the two replaceable client references and
 * the readonly storage, callbacks, resolver and HttpClient that can only be assigned at
 * construction.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using App.Extensions;
using App.Remoting;
using Core;
using MagHubClient;
using MagHubShared;
using MagHubShared.Data_Transfer_Objects;
using MagHubShared.Messaging.Messages.HubMessages;
using MagHubShared.Messaging.Messages.MagnetoMessages;
using MagHubShared.Messaging.Messages.SentinelMessages;
using MagHubShared.SessionSyncState;
using Progress;
using Seldevel.ExceptionManagement;
using Seldevel.PacketGenerator;
using Seldevel.Settings;

namespace Seldevel.Controller {
    [Obfuscation(ApplyToMembers = true)]
    public partial class MagHubService : IDisposable {
        /// <summary>
        /// Being public const, these values are copied into every assembly that uses them at
        /// compile time. Changing one needs those callers rebuilt before they see the new value.
        /// </summary>
        public const string CLOUDCONNECT_URL = "https://connect.vendor.example/";
        public const string MANAGE_CLOUDCONNECT_URL = "https://portal.vendor.example/agents/";
        public const string MAGHUB_REPORT_EXCEPTION_URL = "https://connect.vendor.example/ExceptionReport";

        #region publisher members

        /// <summary>
        /// Every private delegate field in this region starts null and stays null until a
        /// subscriber is added. Removing the last subscriber sets it back to null, so each
        /// invocation must check for null first.
        /// </summary>
        private MagnetoClientChangedHandler magnetoClientChangedHandler;
        /// <summary>
        /// This field backs ContextException, and SilentErrorReporter backs LogSilentException. The
        /// field names differ from their event names, so search for the field when tracing where a
        /// notification is raised.
        /// </summary>
        private Action<Exception> ErrorReporter;
        private Action<Exception> SilentErrorReporter;
        private Action<StreamConnectionResult, MagnetoClient> magnetoConnectionRejectedHandler;
        private Action<StreamConnectionResult, SentinelClient> ConnectionRejectedHandler;
        private Action newMagnetoConfiguredHandler;
        private Action clientConnectedHandler;
        /// <summary>
        /// Invoking a multicast Func that returns Task runs every subscriber but returns only the
        /// last subscriber's Task. Awaiting that result waits for that one handler alone; waiting
        /// for all of them means walking GetInvocationList and awaiting each.
        /// </summary>
        private Func<SentinelClient, Task> sentinelConnectionEstablishedAsyncHandler;
        private Action<SentinelDeletedMessage> SentinelDeletedHandler;
        private Func<SentinelSessionSyncState[], Task> sentinelSessionSyncStatesUpdatedAsyncHandler;
        private Func<SessionDataReceivedAckMessage, Task> sentinelClientSessionsDataAckedAsyncHandler;
        private Func<SessionDeletedMessage, Task> sessionDeletedMessageAsyncHandler;
        private Action<SentinelSupportTicketMessage> SupportTicketHandler;
        private Action<string, byte[]> updateClientVersionHandler;
        private Action<SentinelDeletedMessage> magnetoClientSentinelDeletedHandler;
        private ClientConnectionHandler magnetoClientConnectionChangedHandler;
        private SentinelClientConnectionChangedHandler sentinelClientConnectionChangedHandler;
        private Action<BetaEndedMessage> betaEndedHandler;
        private Action cloudConnectAccountUpdatedHandler;
        private OfflineSentinelNotificationHandler offlineSentinelNotificationHandlers;
        private CloudConnectDeactivatedHandler cloudConnectDeactivatedHandler;
        /// <summary>
        /// This is a multicast Func, so with several subscribers an invocation returns only the
        /// bundle made by the last one added.
        /// </summary>
        private Func<Exception, ExceptionBundle> bundleFactory;

        /// <summary>
        /// A public field rather than an event, so any code can replace or clear it by plain
        /// assignment. Adding a second getter with += would leave both stored, and only the last
        /// one's IClientInfo would come back.
        /// </summary>
        public Func<IClientInfo> ClientDetailsGetter;

        private MagnetoSentinelOnlineStatusChangedHandler sentinelOnlineStatusChangedHandlers;
        private Action<LndRequestMessage> lndRequestHandler;
        private Action<LndStopMessage> lndStopHandler;
        private Action<AdminSessionAppropriationMessage> adminSessionAppropriatedHandler;
        private Action<LndDataMessage> lndDataHandler;
        /// <summary>
        /// Holds subscribers to MagHubConfigUrlRequest, which is separate from
        /// configUrlResponseHandler in the private data region.
        /// </summary>
        private Func<string, Task> magHubConfigUrlRequestHandler;

        public event MagnetoClientChangedHandler MagnetoClientChanged {
            // The += builds a new combined delegate. A handler added twice is kept twice and runs
            // twice, while one -= removes only its last occurrence. Removing a handler that was
            // never added leaves the field unchanged.
            add => magnetoClientChangedHandler += value;
            remove => magnetoClientChangedHandler -= value;
        }

        public event Action<Exception> ContextException {
            add => ErrorReporter += value;
            remove => ErrorReporter -= value;
        }

        public event Action<Exception> LogSilentException {
            add => SilentErrorReporter += value;
            remove => SilentErrorReporter -= value;
        }

        public event Action<StreamConnectionResult, MagnetoClient> MagnetoConnectionRejected {
            add => magnetoConnectionRejectedHandler += value;
            remove => magnetoConnectionRejectedHandler -= value;
        }

        public event Action<StreamConnectionResult, SentinelClient> SentinelConnectionRejected {
            add => ConnectionRejectedHandler += value;
            remove => ConnectionRejectedHandler -= value;
        }

        public event Action NewMagnetoConfigured {
            add => newMagnetoConfiguredHandler += value;
            remove => newMagnetoConfiguredHandler -= value;
        }

        public event Action MagnetoConnectionEstablished {
            add => clientConnectedHandler += value;
            remove => clientConnectedHandler -= value;
        }

        public event Func<SentinelClient, Task> SentinelConnectionEstablishedAsync {
            // Handlers subscribed here share one returned Task per invocation, following the
            // multicast Func rule noted on the backing field.
            add => sentinelConnectionEstablishedAsyncHandler += value;
            remove => sentinelConnectionEstablishedAsyncHandler -= value;
        }

        public event Action<SentinelDeletedMessage> SentinelClientDeleted {
            add => SentinelDeletedHandler += value;
            remove => SentinelDeletedHandler -= value;
        }

        public event Func<SentinelSessionSyncState[], Task> SentinelSessionSyncStatesUpdatedAsync {
            add => sentinelSessionSyncStatesUpdatedAsyncHandler += value;
            remove => sentinelSessionSyncStatesUpdatedAsyncHandler -= value;
        }

        public event Func<SessionDataReceivedAckMessage, Task> SentinelClientSessionsDataAckedAsync {
            add => sentinelClientSessionsDataAckedAsyncHandler += value;
            remove => sentinelClientSessionsDataAckedAsyncHandler -= value;
        }

        public event Func<SessionDeletedMessage, Task> SessionDeletedMessageAsync {
            add => sessionDeletedMessageAsyncHandler += value;
            remove => sessionDeletedMessageAsyncHandler -= value;
        }

        public event Action<SentinelSupportTicketMessage> SentinelSupportTicketMessage {
            add => SupportTicketHandler += value;
            remove => SupportTicketHandler -= value;
        }

        public event Action<string, byte[]> UpdateClientVersionEvent {
            add => updateClientVersionHandler += value;
            remove => updateClientVersionHandler -= value;
        }

        public event Action<SentinelDeletedMessage> MagnetoClientSentinelDeleted {
            add => magnetoClientSentinelDeletedHandler += value;
            remove => magnetoClientSentinelDeletedHandler -= value;
        }

        public event ClientConnectionHandler MagnetoClientConnectionChanged {
            add => magnetoClientConnectionChangedHandler += value;
            remove => magnetoClientConnectionChangedHandler -= value;
        }

        public event SentinelClientConnectionChangedHandler SentinelClientConnectionChanged {
            add => sentinelClientConnectionChangedHandler += value;
            remove => sentinelClientConnectionChangedHandler -= value;
        }

        /// <summary>The hub's notice that a sentinel went offline or came online, by the hub's sentinel ID.</summary>
        public event MagnetoSentinelOnlineStatusChangedHandler SentinelOnlineStatusChanged {
            add => sentinelOnlineStatusChangedHandlers += value;
            remove => sentinelOnlineStatusChangedHandlers -= value;
        }

        public event OfflineSentinelNotificationHandler OfflineSentinelNotification {
            add => offlineSentinelNotificationHandlers += value;
            remove => offlineSentinelNotificationHandlers -= value;
        }

        /// <summary>Raised after the acceptance of the LND request has been posted to the hub.</summary>
        public event Action<LndRequestMessage> LndRequest {
            add => lndRequestHandler += value;
            remove => lndRequestHandler -= value;
        }

        public event Action<LndStopMessage> LndStop {
            add => lndStopHandler += value;
            remove => lndStopHandler -= value;
        }

        public event Action<LndDataMessage> LndData {
            add => lndDataHandler += value;
            remove => lndDataHandler -= value;
        }

        public event Action<AdminSessionAppropriationMessage> AdminSessionAppropriated {
            add => adminSessionAppropriatedHandler += value;
            remove => adminSessionAppropriatedHandler -= value;
        }

        /// <summary>A config link the hub's licence answer gave, for the program to apply.</summary>
        public event Func<string, Task> MagHubConfigUrlRequest {
            add => magHubConfigUrlRequestHandler += value;
            remove => magHubConfigUrlRequestHandler -= value;
        }

        public event Action<BetaEndedMessage> BetaEnded {
            add => betaEndedHandler += value;
            remove => betaEndedHandler -= value;
        }

        public event Action CloudConnectAccountUpdated {
            add => cloudConnectAccountUpdatedHandler += value;
            remove => cloudConnectAccountUpdatedHandler -= value;
        }

        public event CloudConnectDeactivatedHandler CloudConnectDeactivated {
            add => cloudConnectDeactivatedHandler += value;
            remove => cloudConnectDeactivatedHandler -= value;
        }

        /// <summary>A Sentinel session's collector closed; its session ID is passed.</summary>
        public event Func<string, Task> SessionClosedAsync {
            // Subscribers go into sessionClosedAsyncCallback, a Func<string, Task>, so awaiting an
            // invocation covers only the last subscriber's Task.
            add => sessionClosedAsyncCallback += value;
            remove => sessionClosedAsyncCallback -= value;
        }

        /// <summary>Makes the bundles that carry this link's exceptions to the hub.</summary>
        public event Func<Exception, ExceptionBundle> BundleFactory {
            // Added factories combine like any multicast delegate, so subscribing a second factory
            // makes its bundle replace the first one's result.
            add => bundleFactory += value;
            remove => bundleFactory -= value;
        }

        #endregion

        #region private data

        /// <summary>
        /// These references are not readonly and can be replaced while the service lives. Code that
        /// needs the current client should read the field again rather than keep an old copy.
        /// </summary>
        private SentinelClient _sentinelClient;
        private MagnetoClient _magnetoClient;

        /// <summary>
        /// Two distinct references of the same SettingStorage type, each bound once at
        /// construction. Swapping them still compiles, so pick the field whose name matches the
        /// side being configured.
        /// </summary>
        private readonly SettingStorage _settingStorage;
        private readonly SettingStorage _sentinelSettingStorage;

        /// <summary>
        /// Each readonly delegate here is supplied at construction and cannot be reassigned later,
        /// so its behaviour is fixed by whoever builds the service.
        /// </summary>
        private readonly NewTraceCreator _createNewTraceDelegateAsync;
        private readonly SidekickTargetLookupDelegate _sidekickTargetLookupDelegate;
        /// <summary>
        /// Takes a string and a CancellationToken and yields an array of CerebroSessionSyncRequest.
        /// The token lets a caller abandon a lookup that is still pending.
        /// </summary>
        private readonly Func<string, CancellationToken, Task<CerebroSessionSyncRequest[]>> _getRegisteredSessionSyncStates;

        private readonly SessionRecoveryDelegate _sessionRecoveryDelegateAsync;


        private readonly SentinelCollectorInitializer _initializeSentinelCollectorDelegate;

        /// <summary>
        /// Here readonly fixes only the List reference, so items can still be added and removed.
        /// List&lt;T&gt; needs outside locking if it is written from more than one thread.
        /// </summary>
        private readonly List<PacketGenInfo> _packetGenInfos;

        private readonly MagHubSettingSaveThrottler _magHubSettingSaveThrottler;

        private readonly DnsResolver _dnsResolver;

        /// <summary>
        /// One HttpClient reused for the service's lifetime. The library designs HttpClient to be
        /// shared across requests rather than created for each call.
        /// </summary>
        private readonly HttpClient _httpClient;

        /// <summary>
        /// A single callback with no event exposing it here, kept apart from the
        /// MagHubConfigUrlRequest subscribers.
        /// </summary>
        private Func<string, Task> configUrlResponseHandler;

        /// <summary>
        /// A bool field defaults to false until some code sets it.
        /// </summary>
        private bool cerebroPingServerActive;

        /// <summary>
        /// Maps a hub session ID, passed as a long, to its HostCollector. Because it is not
        /// readonly, the lookup can be installed or replaced after construction.
        /// </summary>
        private Func<long, HostCollector> collectorByHubSessionIdLookup;

        #endregion
    }
}
