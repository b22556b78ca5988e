/*
 * Routes messages arriving over the sentinel connection to their handlers, and for most requests
 * sends a reply tagged with the request's RequestId. The sync handlers turn the SendNewData flag
 * on or off for matching entries in _sentinelCollectors and report per-session sync state taken
 * from each collector. A version update message downloads an installer from the first configured
 * MagHub server and passes it on through updateClientVersionHandler. Shared state is
 * _sentinelClient, which carries all outbound replies, and the _sentinelCollectors map keyed by
 * the session unique ID.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Security.Cryptography;
using System.Net.NetworkInformation;
using Seldevel.Utils;
using MagHubShared.Messaging;
using System.Net.Http;
using MagHubShared.Messaging.Messages.HubMessages;
using MagHubShared.Messaging.Messages.SentinelMessages;
using System.Collections.Concurrent;
using MagHubShared.SessionSyncState;
using System.IO.Compression;
using MagHubClient;
using MagHubShared.Messaging.Messages.MagnetoMessages;
using MagHubShared.Messaging.Messages;

#endregion

namespace Seldevel.Controller
{
    public partial class MagHubService : IDisposable
    {
        /// <summary>
        /// Returns true when the message matched one of the cases below and false for any other
        /// type, so the caller can deal with unrecognised messages itself. Only the cases with
        /// await finish before this method returns; the others are plain calls.
        /// </summary>
        private async Task<bool> HandleMessageAsync(object msg)
        {
            switch (msg)
            {
                case SentinelDeletedMessage sentinelDeletedMessage:
                    HandleSentinelClientDeletedMessage(sentinelDeletedMessage);
                    break;
                case CreateNewSessionRequestMessage request:
                    HandleCreateSessionMessageAsync(request);
                    break;
                case LndRequestMessage request:
                    HandleLndRequestMessage(request);
                    break;
                case LndStopMessage request:
                    HandleLndStopMessage(request);
                    break;
                case AdminSessionAppropriationMessage s:
                    HandleAdminSessionMessage(s);
                    break;
                case BetaEndedMessage b:
                    HandleBetaEndedMessage(b);
                    break;
                case SentinelSupportTicketMessage t:
                    HandleSentinelSupportTicketMessage(t);
                    break;
                case VersionUpdateMessage v:
                    HandleSentinelUpdateVersionMessage(v);
                    break;
                case ClientDetailsRequestMessage _:
                    _sentinelClient.SendClientDetails();
                    break;
                case DeactivateClientMessage deactivateMessage:
                    HandleDeactivateClientMessage(deactivateMessage);
                    break;
                case SidekickTargetLookupMessage sidekickTargetLookupMessage:
                    await SendSidekickTargetLookupResultAsync(sidekickTargetLookupMessage);
                    break;
                case SessionDataReceivedAckMessage session:
                    await HandleSentinelDataAckMessage(session);
                    break;

                case SentinelStartSessionsSyncMessage startSync:
                    await HandleSentinelStartSessionsSyncAsync(startSync);
                    break;
                case SentinelStopSessionsSyncMessage stopSync:
                    HandleSentinelStopSessionsSync(stopSync);
                    break;
                case SentinelRequestSessionListMessage request:
                    await HandleSentinelRequestSessionListAsync(request);
                    break;
                // The fully qualified name picks the BatchUpdateMessage type from the
                // SentinelMessages namespace, since several message namespaces are imported here.
                case MagHubShared.Messaging.Messages.SentinelMessages.BatchUpdateMessage request:
                    await HandleRecoverSessionAsync(request);
                    break;
                case SentinelRecoverSessionsMessage request:
                    // Each recover request gets its own RecoverSessionContext, with this service
                    // as its owner.
                    await new RecoverSessionContext { owner = this, recoverRequest = request }.RecoverSessionAsync();
                    break;
                case CloseMessage closeMsg:
                    await OnSentinelSessionClosedAsync(closeMsg);
                    break;
                case SentinelChangeMaghubConfigLink b:
                    await HandleSentinelChangeMaghubConfigLinkAsync(b);
                    break;
                case HeartbeatMessage _:
                    // The pong carries the current UTC time in milliseconds since the Unix epoch.
                    await _sentinelClient.SendOutboundMessage(
                        new MagHubShared.Messaging.Messages.SentinelMessages.HeartbeatPongMessage
                        {
                            UnixTimestampInMS = DateTime.UtcNow.ToUnixTimeMilliseconds()
                        });
                    break;
                case NetworkInterfaceDataRequest req:
                    _sentinelClient.SendSentinelNetworkInterfaceData(req.RequestId);
                    break;
                default:
                    return false;
            }

            return true;
        }



        /// <summary>
        /// Runs the optional acknowledgement handler, then replies with a success result carrying
        /// the same RequestId. If the handler throws, or sending the success reply throws, the
        /// error goes to SilentErrorReporter and a failure result with the serialized exception is
        /// sent instead.
        /// </summary>
        async Task HandleSentinelDataAckMessage(
            SessionDataReceivedAckMessage msg)
        {
            try
            {
                if (sentinelClientSessionsDataAckedAsyncHandler != null) await sentinelClientSessionsDataAckedAsyncHandler(msg).ConfigureAwait(false);

                await _sentinelClient
                    .SendOutboundMessage(new MagHubShared.Messaging.Messages.SentinelMessages.CommandResultsMessage
                    {
                        Success = true,
                        RequestId = msg.RequestId
                    })
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                if (SilentErrorReporter != null) SilentErrorReporter(ex);

                await _sentinelClient
                    .SendOutboundMessage(new MagHubShared.Messaging.Messages.SentinelMessages.CommandResultsMessage
                    {
                        Success = false,
                        MessageResultJson = serializeError(ex),
                        RequestId = msg.RequestId
                    })
                    .ConfigureAwait(false);
            }
        }


        /// <summary>
        /// The sync state list is updated before any collector is flagged. Collectors are matched
        /// by SessionID, and collectors whose session is not listed are left as they are. The reply
        /// is always a success, even when a collector's flag change throws.
        /// </summary>
        async Task HandleSentinelStartSessionsSyncAsync(SentinelStartSessionsSyncMessage msg)
        {
            await _sentinelClient.UpdateSyncStateListAsync(msg.SessionsToStart);
            _sentinelCollectors.ForEach(pair =>
            {
                if (msg.SessionsToStart.Any(s => s.SessionID == pair.Value._collector.SessionID))
                    try
                    {
                        pair.Value.SendNewData = true;
                    }
                    catch (Exception ex)
                    {
                        // The failure is handed to that collector alone, so the ForEach goes on to
                        // the remaining collectors.
                        pair.Value.OnContextException(ex);
                    }
            });
            await _sentinelClient
                .SendOutboundMessage(new MagHubShared.Messaging.Messages.SentinelMessages.CommandResultsMessage
                {
                    Success = true,
                    RequestId = msg.RequestId
                })
                .ConfigureAwait(false);
        }


        /// <summary>
        /// Clears SendNewData for each collector whose SessionID is in SessionsToStop. Unlike the
        /// start handler, it sends no reply.
        /// </summary>
        void HandleSentinelStopSessionsSync(SentinelStopSessionsSyncMessage msg)
        {
            _sentinelCollectors.ForEach(pair =>
            {
                if (msg.SessionsToStop.Contains(pair.Value._collector.SessionID))
                    try
                    {
                        pair.Value.SendNewData = false;
                    }
                    catch (Exception ex)
                    {
                        pair.Value.OnContextException(ex);
                    }
            });
        }


        /// <summary>
        /// Builds one sync state per collector, awaiting them one after another, and sends them all
        /// in a single reply. If the map is empty, the reply holds an empty array.
        /// </summary>
        async Task HandleSentinelRequestSessionListAsync(SentinelRequestSessionListMessage msg)
        {
            List<SentinelSessionSyncState> list = new List<SentinelSessionSyncState>();
            foreach (var pair in _sentinelCollectors)
            {
                var collector = pair.Value._collector;
                var st = await collector.GetSyncStateAsync().ConfigureAwait(false);
                st.OriginalTarget = collector.GetTargetText();
                // The interval is whole milliseconds, so 2.5 seconds becomes 2500, and any
                // fraction of a millisecond is dropped by the cast.
                st.TraceInterval = (long) collector.TraceInterval.TotalMilliseconds;
                // Every status other than Running is reported as Paused.
                st.TraceStatus = collector.Status == CollectorStatus.Running
                    ? TraceStatusEnum.Running
                    : TraceStatusEnum.Paused;
                st.ConfigurationID = collector.ConfigurationID;
                st.SentinelID = collector.SentinelID;
                st.SessionID = collector.SessionID;
                st.SessionUniqueID = pair.Key;
                // When the key contains the session ID prefix, the prefix's length in characters
                // is cut from the start of the key.
                if (st.SessionUniqueID.Contains(HubSettings.HubConstants.SessionIdPrefix()))
                    st.SessionUniqueID = st.SessionUniqueID.Substring(HubSettings.HubConstants.SessionIdPrefix().Length);
                list.Add(st);
            }

            await _sentinelClient
                .SendOutboundMessage(new MagHubShared.Messaging.Messages.SentinelMessages.SentinelSyncStateResultsMessage
                {
                    SyncStates = list.ToArray(),
                    RequestId = msg.RequestId
                })
                .ConfigureAwait(false);
        }



        /// <summary>
        /// Because this is async void, its caller cannot await it or see its errors, so every
        /// exception is caught here and passed to ErrorReporter.
        /// </summary>
        async void HandleSentinelUpdateVersionMessage(VersionUpdateMessage msg)
        {
            try
            {
                var plat = ClientDetailsGetter().Platform;
                //download the new version
                var inst = await GetSentinelVersionInstallerBytes(plat, msg.Version);
                // An empty download ends the update without calling the handler.
                if (inst.Length == 0) return;
                if (updateClientVersionHandler != null) updateClientVersionHandler(msg.Version, inst);
            }
            catch (Exception ex)
            {
                if (ErrorReporter != null) ErrorReporter(ex);
            }
        }

        /// <summary>
        /// Fetches the installer as a byte array using a fresh HttpClient, which is disposed after
        /// the call. The headers send the platform, the version and the sentinel's unique ID, and
        /// the host is the authority of the first entry in MagHubServers. A non-success status
        /// makes GetByteArrayAsync throw, and the exception reaches the caller's catch.
        /// </summary>
        private async Task<byte[]> GetSentinelVersionInstallerBytes(int platform, string version)
        {
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Add("aoeu-up-plat", platform.ToString());
                client.DefaultRequestHeaders.Add("aoeu-up-version", version);
                client.DefaultRequestHeaders.Add("aoeu-up-id", _sentinelClient.SentinelUniqueID);
                return await client
                    .GetByteArrayAsync(
                        $"{HubSettings.HubConstants.UrlScheme()}://{_sentinelClient.MagHubConfigUrl.MagHubServers[0].Authority}/sentinel/updatesentinel")
                    .ConfigureAwait(false);
            }
        }
    }
}
