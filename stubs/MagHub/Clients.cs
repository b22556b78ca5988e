// Stand-in for the maker's MagHubClient library: the hub clients the cloud link holds. They talk
// to the in-process hub stand-in (LocalHub) instead of a hub server: it keeps the account's
// sentinels, the sessions made on them and the messages posted to it, and hands each message on
// to the client it is for.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using MagHubShared;
using MagHubShared.Data_Transfer_Objects;

namespace MagHubClient
{
    public enum StreamConnectionResult
    {
        Accepted = 0,
        Rejected
    }

    public enum MagHubClientConnectionState
    {
        Disconnected = 0,
        Connecting,
        Connected,
        AUTHORIZED
    }

    public static class MagHubClientConnectionStateExtensions
    {
        public static bool IsConnected(this MagHubClientConnectionState state)
        {
            return state == MagHubClientConnectionState.Connected || state == MagHubClientConnectionState.AUTHORIZED;
        }
    }

    /// <summary>
    /// Stand-in for the hub server, in this process: the sentinels of the account, the sessions
    /// made on them, and every message posted, which it hands to the clients that wait for it.
    /// </summary>
    public class LocalHub
    {
        private static readonly Dictionary<Uri, LocalHub> hubs = new Dictionary<Uri, LocalHub>();

        /// <summary>The hub at the link's first server: clients with the same server share it.</summary>
        public static LocalHub For(MagHubConfigUrl url)
        {
            lock (hubs)
            {
                var server = url.MagHubServers[0];
                if (!hubs.TryGetValue(server, out var hub))
                    hubs[server] = hub = new LocalHub();
                return hub;
            }
        }

        private readonly object sync = new object();
        private readonly List<SentinelInfo> sentinels = new List<SentinelInfo>();
        private readonly List<object> messages = new List<object>();
        private event Action<object> posted;
        private long lastSentinelID;

        public SentinelInfo[] Sentinels { get { lock (sync) return sentinels.ToArray(); } }

        public object[] Messages { get { lock (sync) return messages.ToArray(); } }

        public SentinelInfo AddSentinel(string name)
        {
            lock (sync)
            {
                var info = new SentinelInfo { SentinelID = (++lastSentinelID).ToString(), SentinelName = name, CloudEnabled = true };
                sentinels.Add(info);
                return info;
            }
        }

        public SentinelInfo FindSentinel(string sentinelID)
        {
            lock (sync)
                return sentinels.FirstOrDefault(s => s.SentinelID == sentinelID);
        }

        public bool RemoveSentinel(string sentinelID)
        {
            lock (sync)
                return sentinels.RemoveAll(s => s.SentinelID == sentinelID) > 0;
        }

        private readonly List<SentinelClient> sentinelClients = new List<SentinelClient>();

        /// <summary>
        /// A sentinel connects: it joins the account's sentinels under its link's ID when that is
        /// the hub's number for it, and the Magnetos hear that it is online.
        /// </summary>
        public void Register(SentinelClient client)
        {
            lock (sync)
            {
                if (sentinelClients.Contains(client))
                    return;
                sentinelClients.Add(client);
                if (long.TryParse(client.SentinelUniqueID, out var id) && FindSentinel(client.SentinelUniqueID) == null)
                {
                    sentinels.Add(new SentinelInfo { SentinelID = client.SentinelUniqueID, SentinelName = Environment.MachineName, CloudEnabled = true });
                    lastSentinelID = Math.Max(lastSentinelID, id);
                }
            }
            SendOnlineStatus(client, true);
        }

        /// <summary>A sentinel disconnects: the Magnetos hear that it is offline.</summary>
        public void Unregister(SentinelClient client)
        {
            bool removed;
            lock (sync)
                removed = sentinelClients.Remove(client);
            if (removed)
                SendOnlineStatus(client, false);
        }

        private void SendOnlineStatus(SentinelClient client, bool online)
        {
            if (long.TryParse(client.SentinelUniqueID, out var id))
                SendToMagneto(new MagHubShared.Messaging.Messages.HubMessages.ClientOnlineStatusChangeMessage { SentinelID = id, IsOnline = online });
        }

        private readonly List<MagnetoClient> magnetoClients = new List<MagnetoClient>();

        public void Register(MagnetoClient client)
        {
            lock (sync)
                magnetoClients.Add(client);
        }

        /// <summary>Keeps the message and hands it to everyone waiting for messages.</summary>
        public void Post(object message)
        {
            lock (sync)
                messages.Add(message);
            posted?.Invoke(message);
        }

        /// <summary>
        /// A Magneto's message: kept like any other; a request for a new session goes to the
        /// sentinel it names as a session request, its session commands, LND requests and stops
        /// and support tickets go to that sentinel as they are, and a request to adopt sessions
        /// goes to the sentinel that accepted each session as that session's appropriation.
        /// </summary>
        public void PostFromMagneto(object message)
        {
            Post(message);
            if (message is MagHubShared.Messaging.Messages.MagnetoMessages.CreateNewSessionMessage create)
                SendToSentinel(create.SentinelID, new MagHubShared.Messaging.Messages.HubMessages.CreateNewSessionRequestMessage
                {
                    SessionID = create.SessionID, SessionUniqueID = create.SessionUniqueId, SentinelID = create.SentinelID,
                    SentinelUniqueID = create.SentinelID.ToString(), RequestUniqueID = create.RequestUniqueID,
                    MagnetoUniqueID = create.MagnetoUniqueID, ConfigID = create.ConfigID, ConfigJson = create.ConfigJson,
                    GenericPacketType = create.GenericPacketType.ToString(), TargetDescription = create.TargetDescription,
                    TraceInterval = create.TraceInterval
                });
            else if (message is MagHubShared.Messaging.Messages.MagnetoMessages.IMagnetoMessageForSession command)
                SendToSentinel(command.SentinelID, command);
            else if (message is MagHubShared.Messaging.Messages.SentinelMessages.LndRequestMessage lndRequest)
                SendToSentinel(lndRequest.SentinelID, lndRequest);
            else if (message is MagHubShared.Messaging.Messages.SentinelMessages.LndStopMessage lndStop)
                SendToSentinel(lndStop.SentinelID, lndStop);
            else if (message is MagHubShared.Messaging.Messages.MagnetoMessages.SentinelSupportTicketMessage ticket)
                SendToSentinel(ticket.SentinelID, ticket);
            else if (message is SessionAdoption adoption)
                foreach (var accepted in Messages.OfType<MagHubShared.Messaging.Messages.SentinelMessages.CreateNewSessionResultMessage>().Where(r => r.Successful && adoption.SessionIds.Contains(r.SessionUniqueID)))
                    SendToSentinel(accepted.SentinelID, new MagHubShared.Messaging.Messages.SentinelMessages.AdminSessionAppropriationMessage { SentinelID = accepted.SentinelID, SessionID = accepted.SessionID });
        }

        /// <summary>The Magneto that asked for what a sentinel sends: a session's, an LND request's or the one the message names.</summary>
        private string AskingMagneto(object message)
        {
            switch (message)
            {
                case MagHubShared.Messaging.Messages.SentinelMessages.BatchUpdateMessage batch:
                    return Messages.OfType<MagHubShared.Messaging.Messages.MagnetoMessages.CreateNewSessionMessage>().LastOrDefault(m => m.SessionID == batch.SessionID)?.MagnetoUniqueID;
                case MagHubShared.Messaging.Messages.SentinelMessages.LndDataMessage data:
                    return Messages.OfType<MagHubShared.Messaging.Messages.SentinelMessages.LndRequestMessage>().LastOrDefault(m => m.RequestGuid == data.RequestGuid)?.MagnetoUniqueID;
                case MagHubShared.Messaging.Messages.SentinelMessages.CreateNewSessionResultMessage result:
                    return result.MagnetoUniqueID;
                case MagHubShared.Messaging.Messages.SentinelMessages.LndRequestAcceptedMessage accepted:
                    return accepted.MagnetoUniqueID;
                default:
                    return null;
            }
        }

        /// <summary>The session's hosts and routes the hub holds, each in its last form, after these numbers.</summary>
        private MagHubShared.Messaging.Messages.SentinelMessages.BatchUpdateMessage HeldData(long sessionID, long afterHostID, long afterRouteID)
        {
            var held = Messages.OfType<MagHubShared.Messaging.Messages.SentinelMessages.BatchUpdateMessage>().Where(b => b.SessionID == sessionID).ToArray();
            return new MagHubShared.Messaging.Messages.SentinelMessages.BatchUpdateMessage
            {
                SessionID = sessionID,
                HostUpdates = held.SelectMany(b => b.HostUpdates ?? new MagHubShared.Messaging.Messages.SentinelMessages.HostMessageData[0])
                    .Where(h => h.HostID > afterHostID).GroupBy(h => h.HostID).Select(g => g.Last()).ToArray(),
                NewRoutes = held.SelectMany(b => b.NewRoutes ?? new MagHubShared.Messaging.Messages.SentinelMessages.RouteMessageData[0])
                    .Where(r => r.ObjectID > afterRouteID).GroupBy(r => r.ObjectID).Select(g => g.Last()).ToArray()
            };
        }

        /// <summary>
        /// A sentinel's message: kept like any other; its results go to the Magneto that asked for
        /// them, and its batches too, with the session's hosts and routes the hub holds, so that
        /// a Magneto whose session was not ready for an earlier batch still finds them. A session
        /// it accepted for a Magneto is started on it. A request for a session's missing data is
        /// answered with the hosts and routes the hub holds of that session, then the sync's end.
        /// </summary>
        public void PostFromSentinel(SentinelClient client, object message)
        {
            Post(message);
            var magneto = AskingMagneto(message);
            if (magneto != null && message is MagHubShared.Messaging.Messages.SentinelMessages.BatchUpdateMessage batch)
            {
                var relayed = HeldData(batch.SessionID, 0, 0);
                relayed.NewSampleSets = batch.NewSampleSets;
                relayed.CommentUpdates = batch.CommentUpdates;
                relayed.ExceptionBundles = batch.ExceptionBundles;
                SendToMagneto(relayed, magneto);
            }
            else if (magneto != null)
                SendToMagneto(message, magneto);
            if (message is MagHubShared.Messaging.Messages.SentinelMessages.CreateNewSessionResultMessage result && result.Successful
                && Messages.OfType<MagHubShared.Messaging.Messages.MagnetoMessages.CreateNewSessionMessage>().Any(m => m.RequestUniqueID == result.RequestUniqueID))
                SendToSentinel(result.SentinelID, new MagHubShared.Messaging.Messages.MagnetoMessages.StartMessage { SentinelID = result.SentinelID, SessionID = result.SessionID });
            if (message is MagHubShared.Messaging.Messages.SentinelMessages.GetMissingSessionDataMessage request)
            {
                var data = HeldData(request.SessionID, request.StartingHostUpdateId, request.StartingRouteUpdateId);
                Task.Run(async () =>
                {
                    // A handler's failure is the sentinel's own; the sync still ends.
                    await client.Receive(data).ContinueWith(t => t.Exception);
                    await client.Receive(new MagHubShared.Messaging.Messages.SentinelMessages.SessionSyncCompletedMessage { SyncRequestID = request.RequestId, Successful = true }).ContinueWith(t => t.Exception);
                });
            }
        }

        /// <summary>Hands a message from the hub to the connected Magneto with this ID, or to every connected one for none.</summary>
        public void SendToMagneto(object message, string magnetoUniqueID = null)
        {
            MagnetoClient[] targets;
            lock (sync)
                targets = magnetoClients.Where(c => c.IsConnected && (magnetoUniqueID == null || c.MagnetoUniqueID == magnetoUniqueID)).ToArray();
            foreach (var client in targets)
                client.Receive(message);
        }

        /// <summary>Hands a message from the hub to the connected sentinel with this ID.</summary>
        public void SendToSentinel(long sentinelID, object message)
        {
            SentinelClient[] targets;
            lock (sync)
                targets = sentinelClients.Where(c => c.IsConnected && c.SentinelUniqueID == sentinelID.ToString()).ToArray();
            foreach (var client in targets)
                _ = client.Receive(message);
        }

        /// <summary>The first message of type T that matches, posted after this call, or cancellation.</summary>
        public async Task<T> WaitForAsync<T>(Func<T, bool> match, CancellationToken token)
        {
            var answer = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Action<object> handler = m => { if (m is T t && match(t)) answer.TrySetResult(t); };
            posted += handler;
            try
            {
                using (token.Register(() => answer.TrySetCanceled(token)))
                    return await answer.Task;
            }
            finally
            {
                posted -= handler;
            }
        }
    }

    public abstract class LocalHubClient
    {
        protected LocalHubClient(LocalHub hub, MagHubConfigUrl configUrl)
        {
            Hub = hub;
            MagHubConfigUrl = configUrl;
        }

        public LocalHub Hub { get; protected set; }

        public MagHubConfigUrl MagHubConfigUrl { get; protected set; }

        public MagHubClientConnectionState ConnectionState { get; private set; }

        public bool IsConnected => ConnectionState.IsConnected();

        public string LastConnectionErrorMessage { get; protected set; }

        /// <summary>The hub is in this process, so it is reached at once.</summary>
        public virtual void StartConnectionMaintainer() => ConnectionState = MagHubClientConnectionState.AUTHORIZED;

        public void Close() => ConnectionState = MagHubClientConnectionState.Disconnected;

        protected string ConfigLink(string id) => (MagHubConfigUrl?.MagHubServers.FirstOrDefault()?.ToString() ?? "") + id;
    }

    public class SentinelClient : LocalHubClient
    {
        private readonly List<MagHubShared.SessionSyncState.SentinelSessionSyncState> syncStates = new List<MagHubShared.SessionSyncState.SentinelSessionSyncState>();
        private event Action<object> received;
        private CancellationTokenSource connection = new CancellationTokenSource();

        public SentinelClient(LocalHub hub, MagHubConfigUrl configUrl) : base(hub, configUrl)
        {
            nextConfigUrl = configUrl;
        }

        /// <summary>Connects to the hub of the link kept for the next connect: that hub hears this sentinel is online.</summary>
        public override void StartConnectionMaintainer()
        {
            if (nextConfigUrl != MagHubConfigUrl)
            {
                Hub.Unregister(this);
                Hub = LocalHub.For(nextConfigUrl);
                MagHubConfigUrl = nextConfigUrl;
            }
            base.StartConnectionMaintainer();
            if (connection.IsCancellationRequested)
                connection = new CancellationTokenSource();
            Hub.Register(this);
        }

        public string SentinelUniqueID { get; set; }

        /// <summary>Messages from the hub to this sentinel.</summary>
        public event AsyncMessageReceivedHandler MessageReceivedAsync;

        public MagHubShared.SessionSyncState.SentinelSessionSyncState[] SyncStates { get { lock (syncStates) return syncStates.ToArray(); } }

        private readonly List<object> backlog = new List<object>();

        /// <summary>Hands a message from the hub to this sentinel's handlers; done when they are.</summary>
        internal Task Receive(object message)
        {
            lock (backlog)
                backlog.Add(message);
            received?.Invoke(message);
            var handlers = MessageReceivedAsync;
            if (handlers == null)
                return Task.CompletedTask;
            return Task.WhenAll(handlers.GetInvocationList().Cast<AsyncMessageReceivedHandler>().Select(handler => handler(message)));
        }

        public void PostOutboundMessage(object message) => Hub.PostFromSentinel(this, message);

        public Task SendOutboundMessage(object message)
        {
            Hub.PostFromSentinel(this, message);
            return Task.CompletedTask;
        }

        public Task PostOutboundMessageAndHandleResponseAsync(object message) => SendOutboundMessage(message);

        public void SendClientDetails() => Hub.Post(new ClientDetails { ClientID = SentinelUniqueID, MachineName = Environment.MachineName });

        /// <summary>The names and addresses of this machine's network interfaces, for the hub.</summary>
        public void SendSentinelNetworkInterfaceData(string requestId)
        {
            Hub.Post(new NetworkInterfaceData
            {
                RequestId = requestId,
                Interfaces = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces().Select(n => n.Name).ToArray()
            });
        }

        public void SendSidekickTargetLookupResult(MagHubShared.Messaging.Messages.HubMessages.SidekickTargetLookupResultMessage result) => Hub.Post(result);

        /// <summary>Raised when the hub's list of the sessions to sync has been taken.</summary>
        public event Func<MagHubShared.SessionSyncState.SentinelSessionSyncState[], Task> SyncStatesUpdatedAsync;

        public Task UpdateSyncStateListAsync(IEnumerable<MagHubShared.SessionSyncState.SentinelSessionSyncState> states)
        {
            var updated = states.ToArray();
            foreach (var state in updated)
                AddSessionSyncState(state);
            return SyncStatesUpdatedAsync?.Invoke(updated) ?? Task.CompletedTask;
        }

        /// <summary>Tells the hub which session sync states this sentinel holds.</summary>
        public Task PingSyncStatesAsync(IEnumerable<MagHubShared.SessionSyncState.SentinelSessionSyncState> states) => SendOutboundMessage(states.ToArray());

        /// <summary>The report of a closed session, for the hub to keep.</summary>
        public Task SendNewSessionReportAsync(MagHubShared.Messaging.Messages.MagnetoMessages.CloseMessage closeMsg) =>
            SendOutboundMessage(new SessionReport { SessionID = closeMsg.SessionID, SentinelUniqueID = SentinelUniqueID });

        /// <summary>This client's account settings.</summary>
        public SentinelClientSettings Settings { get; } = new SentinelClientSettings();

        /// <summary>Runs a call on the hub's session service for sentinels.</summary>
        public Func<Func<SentinelHubSessionService, Task>, Task> BuildSentinelHubSessionServiceProxy() => call => call(new SentinelHubSessionService(this));

        public void AddSessionSyncState(MagHubShared.SessionSyncState.SentinelSessionSyncState state)
        {
            lock (syncStates)
            {
                syncStates.RemoveAll(s => s.SessionID == state.SessionID);
                syncStates.Add(state);
            }
        }

        /// <summary>What the hub holds of the session; a new session starts with nothing held.</summary>
        public MagHubShared.SessionSyncState.SentinelSessionSyncState GetSyncStateForSession(long sessionId)
        {
            lock (syncStates)
            {
                var state = syncStates.FirstOrDefault(s => s.SessionID == sessionId);
                if (state == null)
                    syncStates.Add(state = new MagHubShared.SessionSyncState.SentinelSessionSyncState { SessionID = sessionId });
                return state;
            }
        }

        private MagHubConfigUrl nextConfigUrl;

        /// <summary>Keeps the link for the next connect; the connection goes on as it is.</summary>
        public void UpdateConfigUrlForNextConnect(MagHubConfigUrl url) => nextConfigUrl = url;

        /// <summary>Cancelled when this connection closes.</summary>
        public CancellationToken GetConnectionCancellationTokenSource() => connection.Token;

        /// <summary>The first message from the hub of type T that matches, already received or to come, or cancellation.</summary>
        public async Task<T> WaitForResponse<T>(Func<T, bool> match, bool throwOnTimeout, CancellationToken token)
        {
            var answer = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Action<object> handler = m => { if (m is T t && match(t)) answer.TrySetResult(t); };
            received += handler;
            lock (backlog)
                foreach (var earlier in backlog)
                    handler(earlier);
            try
            {
                using (token.Register(() => answer.TrySetCanceled(token)))
                    return await answer.Task;
            }
            finally
            {
                received -= handler;
            }
        }

        public new void Close()
        {
            base.Close();
            connection.Cancel();
            Hub.Unregister(this);
        }

        /// <summary>The hub keeps the mail with the sentinel's link; it answers with the link.</summary>
        public Task<string> SendMagicLink(string recipient, string sentinelID)
        {
            var mail = new SentMail { Recipient = recipient, Link = ConfigLink(sentinelID) };
            Hub.Post(mail);
            return Task.FromResult(mail.Link);
        }

        /// <summary>Asks the hub for a mail with a link that joins this sentinel to an account.</summary>
        public Task<string> SendEmptySentinelEmail() => SendMagicLink(null, SentinelUniqueID);
    }

    public class MagnetoClient : LocalHubClient
    {
        public MagnetoClient(LocalHub hub, MagHubConfigUrl configUrl) : base(hub, configUrl)
        {
            MagnetoMessageOutboxQueue = new ActionBlock<object>(m => hub.PostFromMagneto(m));
            hub.Register(this);
        }

        internal void Receive(object message)
        {
            var handlers = MagHubMessageReceivedEventAsync;
            if (handlers != null)
                foreach (Func<MagHubMessageHandlerEventArgs, Task> handler in handlers.GetInvocationList())
                    _ = handler(new MagHubMessageHandlerEventArgs { Message = message });
        }

        /// <summary>A Magneto client for the link's hub, as the program makes it.</summary>
        public MagnetoClient(MagHubConfigUrl configUrl, string appName, string machineID, object getRegisteredSessionSyncStates,
            int? messageServicerThreadCount, Func<object> clientDetailsGetter, System.Net.Http.HttpClient httpClient)
            : this(LocalHub.For(configUrl), configUrl)
        {
            MagnetoUniqueID = configUrl.UniqueID;
        }

        public event Action<Exception> ContextException;
        public event Func<MagHubMessageHandlerEventArgs, Task> MagHubMessageReceivedEventAsync;
        public event Action ConnectionEstablished;
        public event Action<StreamConnectionResult> ConnectionRejected;
        public event Action<MagHubClientConnectionState> ConnectionChanged;
        public event Func<string, Task> LoadUptoDateEntitiesForSessionAsync;

        public void PostOutboundMessage(object message) => Hub.PostFromMagneto(message);

        public void SendClientDetails() => Hub.Post(new ClientDetails { ClientID = MagnetoUniqueID, MachineName = Environment.MachineName });

        /// <summary>Asks the hub to give these sessions to this Magneto.</summary>
        public Task AdoptSessions(List<string> sessionIds)
        {
            Hub.PostFromMagneto(new SessionAdoption { MagnetoUniqueID = MagnetoUniqueID, SessionIds = sessionIds.ToArray() });
            return Task.CompletedTask;
        }

        public string MagnetoUniqueID { get; set; }

        /// <summary>Messages sent here go to the hub in order.</summary>
        public ITargetBlock<object> MagnetoMessageOutboxQueue { get; }

        public Task<SentinelInfo[]> GetClusterSentinels() => Task.FromResult(Hub.Sentinels);

        /// <summary>The sessions this Magneto asked the hub for, as it asked for them.</summary>
        public Task<MagHubShared.Messaging.Messages.MagnetoMessages.CreateNewSessionMessage[]> GetRemoteCollectorStatesAsync() =>
            Task.FromResult(Hub.Messages.OfType<MagHubShared.Messaging.Messages.MagnetoMessages.CreateNewSessionMessage>().Where(m => m.MagnetoUniqueID == MagnetoUniqueID).ToArray());

        public Task<SentinelInfo> CreateSentinel(string name) => Task.FromResult(Hub.AddSentinel(name));

        public Task DeleteSentinel(string sentinelID, bool confirmed)
        {
            if (!Hub.RemoveSentinel(sentinelID))
                throw new InvalidOperationException("Unknown sentinel " + sentinelID);
            return Task.CompletedTask;
        }

        public Task ForceReconnect(string sentinelID)
        {
            FindSentinel(sentinelID);
            return Task.CompletedTask;
        }

        public Task UpdateSentinelName(string sentinelID, string newName)
        {
            FindSentinel(sentinelID).SentinelName = newName;
            return Task.CompletedTask;
        }

        /// <summary>The sessions the hub holds: all of this account's and those of this sentinel.</summary>
        public Task<(int, int, SentinelInfo)> GetSentinelInfo(long sentinelID)
        {
            var sessions = Hub.Messages.OfType<MagHubShared.Messaging.Messages.MagnetoMessages.CreateNewSessionMessage>().ToList();
            return Task.FromResult((sessions.Count, sessions.Count(s => s.SentinelID == sentinelID), FindSentinel(sentinelID.ToString())));
        }

        /// <summary>The sentinel's configuration link: the hub's address and the sentinel's ID.</summary>
        public Task<(bool, string)> GetSentinelConfigLink(string sentinelID)
        {
            var sentinel = Hub.FindSentinel(sentinelID);
            return Task.FromResult(sentinel == null ? (false, "Unknown sentinel " + sentinelID) : (true, ConfigLink(sentinelID)));
        }

        /// <summary>The account's link for new sentinels.</summary>
        public Task<(bool, string)> GetAutoSentinelConfigLink() => Task.FromResult((true, ConfigLink(MagnetoUniqueID)));

        /// <summary>The hub keeps the mail it is asked to send; it answers with the link it sent.</summary>
        public Task<(bool, string)> SendSentinelAutoConfigLink(string recipient) => SendMagicLink(recipient, MagnetoUniqueID);

        public Task<(bool, string)> SendMagicLink(string recipient, string linkTarget)
        {
            var mail = new SentMail { Recipient = recipient, Link = ConfigLink(linkTarget) };
            Hub.Post(mail);
            return Task.FromResult((true, mail.Link));
        }

        /// <summary>Posts the message and waits for the first answer of type T that matches.</summary>
        public async Task<T> SendMessageWithExpectedResponse<T>(CancellationToken token, object message, Func<T, bool> match, bool throwOnTimeout)
        {
            var answer = Hub.WaitForAsync(match, token);
            Hub.PostFromMagneto(message);
            return await answer;
        }

        private SentinelInfo FindSentinel(string sentinelID)
        {
            return Hub.FindSentinel(sentinelID) ?? throw new InvalidOperationException("Unknown sentinel " + sentinelID);
        }
    }

    public class SentinelClientSettings
    {
        /// <summary>The Magneto account this sentinel reports to; none while the hub has named none.</summary>
        public string MagnetoUniqueID { get; set; }
    }

    /// <summary>The hub's session service for sentinels: the hub keeps what it is asked.</summary>
    public class SentinelHubSessionService
    {
        private readonly SentinelClient client;

        internal SentinelHubSessionService(SentinelClient client) => this.client = client;

        /// <summary>Asks the hub to start the recovery of a Magneto's session again.</summary>
        public Task RebootSessionRecovery(string magnetoUniqueID, long magnetoSessionDisplayID) =>
            client.SendOutboundMessage(new SessionRecoveryReboot { MagnetoUniqueID = magnetoUniqueID, MagnetoSessionDisplayID = magnetoSessionDisplayID });
    }

    /// <summary>A sentinel's report of a session the hub closed.</summary>
    public class SessionReport
    {
        public long SessionID { get; set; }
        public string SentinelUniqueID { get; set; }
    }

    /// <summary>A sentinel's request that the recovery of a Magneto's session start again.</summary>
    public class SessionRecoveryReboot
    {
        public string MagnetoUniqueID { get; set; }
        public long MagnetoSessionDisplayID { get; set; }
    }

    /// <summary>A client's details, as the hub asked for them.</summary>
    public class ClientDetails
    {
        public string ClientID { get; set; }
        public string MachineName { get; set; }
    }

    public class NetworkInterfaceData
    {
        public string RequestId { get; set; }
        public string[] Interfaces { get; set; }
    }

    /// <summary>A Magneto's request to take over sessions.</summary>
    public class SessionAdoption
    {
        public string MagnetoUniqueID { get; set; }
        public string[] SessionIds { get; set; }
    }

    /// <summary>The build the hub client reports and the hub host it talks to; the host is a setting.</summary>
    public static class BuildInfo
    {
        public const string HostVariable = "SELDEVEL_MAGHUB_HOST";
        public static string AssemblyVersion => typeof(BuildInfo).Assembly.GetName().Version.ToString();
        public static int PlatformID => (int)Environment.OSVersion.Platform;
        public static string MagHubAccessToken() => string.Empty;
        public static string MagHubHost() => Environment.GetEnvironmentVariable(HostVariable) ?? "http://localhost/";
    }

    /// <summary>A mail the hub was asked to send.</summary>
    public class SentMail
    {
        public string Recipient { get; set; }
        public string Link { get; set; }
    }
}

namespace MagHubShared
{
    public static class SidekickSpecialNameLookupOptions
    {
        /// <summary>Special target names ask the hub's network discovery for a device; they are bracketed, as "[router]".</summary>
        public static bool IsSidekickTarget(string targetName)
        {
            return !string.IsNullOrEmpty(targetName) && targetName.StartsWith("[") && targetName.EndsWith("]");
        }
    }

    public static class ClientDisplayStringHelpers
    {
        /// <summary>The hub's refusal of a trace, as the agent shows it.</summary>
        public static string AgentStartTraceError(string error) => "Cloud Connect agent can't start the trace: " + error;
    }

    public enum MagHubConfigMode
    {
        Magneto = 0,
        Sentinel,
        Server
    }

    /// <summary>
    /// A hub configuration link, as "http://hub-server/sentinel/UNIQUE-ID?key=SECURITY-KEY": the
    /// hub server, the mode of the client it configures, its unique ID and key.
    /// </summary>
    public class MagHubConfigUrl
    {
        public Uri[] MagHubServers { get; set; } = new Uri[0];
        public MagHubConfigMode Mode { get; set; }
        public string UniqueID { get; set; }
        public string SecurityKey { get; set; }

        public static bool TryParse(string configUrl, out MagHubConfigUrl url)
        {
            url = null;
            if (!Uri.TryCreate(configUrl, UriKind.Absolute, out var uri))
                return false;
            var segments = uri.AbsolutePath.Trim('/').Split('/');
            if (segments.Length != 2 || !Enum.TryParse(segments[0], true, out MagHubConfigMode mode) || segments[1].Length == 0)
                return false;
            var key = uri.Query.TrimStart('?').Split('&').FirstOrDefault(p => p.StartsWith("key="));
            url = new MagHubConfigUrl
            {
                MagHubServers = new[] { new Uri(uri.GetLeftPart(UriPartial.Authority) + "/") },
                Mode = mode,
                UniqueID = Uri.UnescapeDataString(segments[1]),
                SecurityKey = key == null ? null : Uri.UnescapeDataString(key.Substring(4))
            };
            return true;
        }

        public static bool IsMagnetoConfigOrActivationUrl(string configUrl)
        {
            return TryParse(configUrl, out var url) && url.Mode == MagHubConfigMode.Magneto;
        }
    }
}

namespace MagHubShared.Data_Transfer_Objects
{
    /// <summary>A device of a sentinel's local network.</summary>
    public class LndDeviceInfo
    {
        public string IPAddress { get; set; }
        public string Name { get; set; }
    }

    public class SentinelInfo
    {
        public string SentinelID { get; set; }
        public string SentinelName { get; set; }
        public string SentinelHostname { get; set; }
        public string SentinelIPEndpoint { get; set; }
        public int NumberOfEngines { get; set; }
        public bool CloudEnabled { get; set; }
        public bool LndEnabled { get; set; }
    }
}

namespace MagHubClient
{
    /// <summary>A message from the hub, handed to a client's subscribers.</summary>
    public delegate Task AsyncMessageReceivedHandler(object message);

    public class MagHubMessageHandlerEventArgs : EventArgs
    {
        public object Message { get; set; }
    }
}

namespace MagHubShared
{
    public static class UriBuilderExtensions
    {
        /// <summary>Sets the query to the escaped pairs, in their order.</summary>
        public static void SetQuery(this UriBuilder builder, IDictionary<string, string> values)
        {
            builder.Query = string.Join("&", values.Select(p => Uri.EscapeDataString(p.Key ?? "") + "=" + Uri.EscapeDataString(p.Value ?? "")));
        }
    }

    /// <summary>The hub's API addresses for a client.</summary>
    public static class ApiUriBuilder
    {
        public static Uri CreateMagnetoApiUri(Uri server, string uniqueID, string securityKey, string machineID, string action) => Create(server, "magneto", uniqueID, securityKey, machineID, action);

        public static Uri CreateSentinelApiUri(Uri server, string uniqueID, string securityKey, string machineID, string action) => Create(server, "sentinel", uniqueID, securityKey, machineID, action);

        private static Uri Create(Uri server, string mode, string uniqueID, string securityKey, string machineID, string action)
        {
            var builder = new UriBuilder(server) { Path = "api/" + mode + "/" + action };
            builder.SetQuery(new Dictionary<string, string> { { "id", uniqueID }, { "key", securityKey }, { "machine", machineID } });
            return builder.Uri;
        }
    }
}
