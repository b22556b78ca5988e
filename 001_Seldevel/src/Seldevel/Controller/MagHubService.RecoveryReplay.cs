using Helpers;
using App.Remoting;
using Core;
using MagHubShared;
using MagHubShared.Messaging.Messages.HubMessages;
using MagHubShared.Messaging.Messages.SentinelMessages;
using MagHubShared.SessionSyncState;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Seldevel.Controller
{
    public partial class MagHubService : IDisposable
    {
        private async Task<byte[]> DownloadLatestPatchAsync(string version, int platform)
        {
            // Uses the first configured hub server, or the constant fallback when there is no
            // client or no server.
            string url = _sentinelClient?.MagHubConfigUrl.MagHubServers.FirstOrDefault()?.ToString() ?? HubSettings.HubConstants.ku();

            try
            {
                using var httpClient = App.Core.ClientFactoryHost.CreateClient(HubSettings.HubConstants.Lg());
                // Update packages can be large, so this replaces HttpClient's default 100 second
                // timeout.
                httpClient.Timeout = TimeSpan.FromMinutes(30);

                var uriBuilder = new UriBuilder(url);
                // A null or empty version asks for the latest package, and only the platform is
                // sent.
                if (!string.IsNullOrEmpty(version))
                {
                    uriBuilder.Path = "/MagHubData/UpdatePackages/sentinel";
                    uriBuilder.SetQuery(new Dictionary<string, string>()
                    {
                        { "platform", platform.ToString() },
                        { "version", version },
                        { "sentinel", _sentinelClient?.SentinelUniqueID ?? HubSettings.HubConstants.F() }
                    });
                }
                else
                {
                    uriBuilder.Path = "/MagHubData/UpdatePackages/sentinellatest";
                    uriBuilder.SetQuery(new Dictionary<string, string>()
                    {
                        { "platform", platform.ToString() }
                    });
                }

                url = uriBuilder.ToString();
                // Every request attempt is reported here, even one that then succeeds.
                SilentErrorReporter?.Invoke(new Exception($"Triggered Sentinel update request version: {version}, platform: {platform}"));
                return await httpClient.GetByteArrayAsync(url);
            }
            catch (Exception ex)
            {
                SilentErrorReporter?.Invoke(ex);
                // Any failure gives an empty array, so callers must treat zero bytes as a failed
                // download.
                return Array.Empty<byte>();
            }
        }

        private async Task SendBatchStatusSyncCompletedHubMessageAsync(SentinelSessionSyncState[] syncStates)
        {
            // With no listener registered, the sync states are dropped without error.
            if (sentinelSessionSyncStatesUpdatedAsyncHandler == null)
                return;

            await sentinelSessionSyncStatesUpdatedAsyncHandler(syncStates);
        }

        private async Task SendSidekickTargetLookupResultAsync(SidekickTargetLookupMessage args)
        {
            var result = await _sidekickTargetLookupDelegate(args);
            _sentinelClient.SendSidekickTargetLookupResult(result);
        }

        public async Task HandleRecoverSessionAsync(BatchUpdateMessage msg)
        {
            // Only sessions already queued for rebuild can be recovered. Any other ID throws
            // before storage is touched.
            if (!sessionsPendingRebuild.TryGetValue(msg.SessionID, out var recoveryItem))
                throw new Exception("Recovery sesion ID " + msg.SessionID + " is not in the recovery hub.");

            await SentinelSessionRecoveryHostRouteSyncAsync(recoveryItem, msg);
        }

        /// <summary>
        /// Replays one recovered message into session storage and returns how many host and route
        /// records it applied. A batch recurses into this method per item, so any sample set,
        /// comment or exception bundle inside a batch throws and stops the replay.
        /// </summary>
        private async Task<long> SentinelSessionRecoveryHostRouteSyncAsync(PendingSession pendingSession, object msg)
        {
            switch (msg)
            {
                case HostMessageData hostMsg:
                    // A malformed address makes IPAddress.Parse throw FormatException, which
                    // nothing here catches.
                    IPAddress ip = IPAddress.Parse(hostMsg.IPAddress);
                    HostRecord host = new HostRecord(hostMsg.HostID, hostMsg.Hostname, ip, hostMsg.Alias);
                    host.ObjectID = hostMsg.ObjectID;
                    host.ModelID = hostMsg.HostID;

                    pendingSession.hosts.AddHostWithKnownID(host);

                    //A true target host will always have an ID of 1 in the MagHub2 UI.
                    if (host.HostID == 1)
                    {
                        pendingSession.hosts.SetTargetHost(host);

                        //This session is being recovered and lost its host update routes. 
                        //By setting the recovery sessions last host update ID, it will re-send all host changes as part of the normal session sync.
                        host.ObjectID = pendingSession.request.LastHostUpdateID;
                    }

                    await pendingSession.storage.SaveAsync(pendingSession.entities, pendingSession.hosts, false);

                    // Each host or route counts as one applied update toward the batch total.
                    return 1;

                // The route's hosts are looked up by HostID, so their host updates must already
                // have been applied.
                case RouteMessageData routeMsg:
                    RouteRecord route = new RouteRecord(routeMsg.HostIDs.Select(pendingSession.hosts.GetHostByHostID).ToArray());
                    route.ObjectID = routeMsg.ObjectID;
                    route.Assign = true;

                    pendingSession.routes.Add(route);

                    await pendingSession.storage.SaveAsync(pendingSession.entities, pendingSession.hosts, false);

                    return 1;

                case SampleSetMessageData ssmd:
                    throw new Exception($"To update a session with new sample set messages, a proper BatchUpdateMessage must be supplied.");

                case CommentMessageData cmd:
                    throw new Exception($"To update a session with new comment messages, a proper BatchUpdateMessage must be supplied.");

                case ExceptionBundleMessageData ebmd:
                    throw new Exception($"To update a session with new exception bundle messages, a proper BatchUpdateMessage must be supplied.");

                case BatchUpdateMessage bmd:
                    long total = 0;

                    // Hosts must be replayed before routes, because each route resolves its
                    // HostIDs through pendingSession.hosts.
                    if (bmd.HostUpdates != null)
                        foreach (var update in bmd.HostUpdates)
                            total += await SentinelSessionRecoveryHostRouteSyncAsync(pendingSession, update);

                    if (bmd.NewRoutes != null)
                        foreach (var update in bmd.NewRoutes)
                            total += await SentinelSessionRecoveryHostRouteSyncAsync(pendingSession, update);

                    if (bmd.NewSampleSets != null)
                        foreach (var update in bmd.NewSampleSets)
                            total += await SentinelSessionRecoveryHostRouteSyncAsync(pendingSession, update);

                    if (bmd.CommentUpdates != null)
                        foreach (var update in bmd.CommentUpdates)
                            total += await SentinelSessionRecoveryHostRouteSyncAsync(pendingSession, update);

                    if (bmd.ExceptionBundles != null)
                        foreach (var update in bmd.ExceptionBundles)
                            total += await SentinelSessionRecoveryHostRouteSyncAsync(pendingSession, update);

                    return total;
            }

            throw new ArgumentException("SentinelSessionRecoveryHostRouteSyncAsync was passed a message of type " + msg.GetType());
        }
    }
}
