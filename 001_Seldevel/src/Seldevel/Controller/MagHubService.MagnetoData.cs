/*
 * Handles data messages that arrive over the magneto link for one collector. Host, route,
 * sample-set, comment and exception-bundle messages become updates to the collector's host and
 * data registries. Streaming-ping and WLAN-scan messages are answered straight back through the
 * magneto client. A batch update message fans out into recursive calls for its parts, and only the
 * outermost call opens and closes batch handling, so one batch reaches endBatchHandlingAsync with
 * a single total count. Route and sample-set changes are recorded on the per-collector object from
 * getBatchForCollector for that final step, and two small members forward start-up and
 * session-closed events to optional handlers.
 */
using App.Remoting;
using Core;
using TraceTargets;
using MagHubShared.Messaging.Messages.SentinelMessages;
using MagHubShared.Messaging.Messages.MagnetoMessages;
using SpeedTest;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Seldevel.Model;
using Seldevel.Utils;

namespace Seldevel.Controller
{
    public partial class MagHubService : IDisposable
    {
        /// <summary>
        /// Returns how many items were applied, -1 when the message was answered directly, or 1
        /// when the collector is closed. topLevel is true only for the outermost call, and nested
        /// calls pass false so they share the caller's batch. Errors inside the dispatch are
        /// reported rather than thrown, so the count reached so far is still returned.
        /// </summary>
        private async Task<long> MagnetoMessageDataHandlerAsync(HostCollector cltr, object msg,
            bool topLevel)
        {
            long count = 0;
            var senderClient = _magnetoClient;

            // Falls back to empty arrays so the Any checks below are false for every other message
            // type; the WLAN check matches only an actual WlanScanGroup array, not another
            // collection type.
            var pingResultGroups = msg as IEnumerable<PingResultGroup> ?? new PingResultGroup[0];
            var wlanScanGroups = msg as WlanScanGroup[] ?? new WlanScanGroup[0];
            
            // Streaming ping results and WLAN scans are answered directly and return -1 before
            // any collector is touched.
            if(pingResultGroups.Any() &&  
                pingResultGroups.SelectMany(prg => prg).SelectMany(pr => pr.PingResults).Any(pr => pr.ID == PacketGenerator.PacketGenInfo.StreamingPingID))
            {
                // Keeps each item with at least one streaming result. The condition above ensures
                // this is not empty, so FirstOrDefault below yields an item whose ReplyGuid ties
                // the answer to the request.
                var streamingPingGroup = pingResultGroups.SelectMany(prg => prg).Where(pr => pr.PingResults.Any(streamingRes => streamingRes.ID == PacketGenerator.PacketGenInfo.StreamingPingID)).ToArray();
                // Takes the last result of the filtered tracking protocol from those items without
                // re-checking its ID; when there is none, the reply says no streaming data was
                // captured instead of giving a classification.
                var mostRecentQualityResponse = streamingPingGroup.SelectMany(stream => stream.PingResults).Where(res => res.TrackingProtocol == TrackingProtocol.NetFlix).LastOrDefault();
                var description = mostRecentQualityResponse != null ? "Your current speed classification is: " + mostRecentQualityResponse.StreamingQuality.GetDescription() : "No streaming data captured in this time window. Please wait and try again";
                var speedResponse = new SpeedTestMessageResponse()
                {
                     Description = description,
                     ReplyGuid = streamingPingGroup.FirstOrDefault().ReplyGuid
                };
                senderClient.PostOutboundMessage(speedResponse);
                return -1;
            }


            if(wlanScanGroups.Any(wlg => wlg.WlanScanResults.Any()))
            {
                // Only the results of the last group in the array are reviewed, even though the
                // condition passes when any group has results.
                var review = new NetworkReview(wlanScanGroups.Select(wlg => wlg.WlanScanResults).Last());
                senderClient.PostOutboundMessage(review);
                return -1;
            }

            // A closed collector gets no changes. The 1 returned here is added to a parent batch's
            // total like an applied item, and because this exits before batch handling begins, no
            // batch is left open.
            if (cltr.Status == CollectorStatus.Closed)
                return 1;

            // Batch handling begins only here, so endBatchHandlingAsync in the finally block pairs
            // with it once per outermost call.
            if (topLevel)
                beginBatchHandling();

            try
            {
                try
                {
                    {
                        if (msg is HostMessageData hostMsgData)
                        {
                            var sw = Stopwatch.StartNew();
                            var possiblyUpdatedHost = cltr.HostRegistry.GetHostByHostID(hostMsgData.HostID);
                            // IPAddress.Parse throws FormatException on a malformed address; the
                            // catch below reports it with the collector ID and the host is left
                            // unchanged.
                            var deserializedHostIPAddress = IPAddress.Parse(hostMsgData.IPAddress);
                            if (possiblyUpdatedHost != null)
                            {
                                // Runs before ObjectID is overwritten further down, so it sees
                                // whether the stored host had no object ID yet.
                                if (possiblyUpdatedHost.ObjectID == 0 &&
                                    cltr.Mode == CollectorMode.Magneto)
                                {
                                    possiblyUpdatedHost.ModelID = hostMsgData.HostID;
                                    if (possiblyUpdatedHost.HostID != 1)
                                        Console.WriteLine(string.Format(HubSettings.HubConstants.Ls(), cltr.CollectorID,
                                            possiblyUpdatedHost.HostID, possiblyUpdatedHost));
                                }

                                // For host ID 1 only, a false result from SetIPAddress leads to a
                                // route adjustment using the new address and the negated
                                // FinalHopOnly flag. The && skips SetIPAddress for every other
                                // host, so their addresses are not updated here.
                                if (hostMsgData.HostID == 1 &&
                                    possiblyUpdatedHost.SetIPAddress(deserializedHostIPAddress) == false)
                                    await cltr.AdjustRouteAsync(!cltr.FinalHopOnly, deserializedHostIPAddress);

                                await cltr.HostRegistry.SetAliasNameAsync(possiblyUpdatedHost, hostMsgData.Alias);
                                cltr.HostRegistry.SetHostName(possiblyUpdatedHost,
                                    hostMsgData.Hostname);

                                possiblyUpdatedHost.ObjectID = hostMsgData.ObjectID;
                                possiblyUpdatedHost.HostID = hostMsgData.HostID;
                                sw.Stop();
                                // Updates slower than 150 ms are logged with the elapsed time and
                                // host ID; the new-host path below does the same.
                                if (sw.Elapsed.TotalMilliseconds > 150)
                                    Console.WriteLine(string.Format(HubSettings.HubConstants.LT(), cltr.CollectorID,
                                        sw.Elapsed.TotalMilliseconds, hostMsgData.HostID));
                            }
                            else
                            {
                                // An unknown host ID creates a record that keeps the ID from the
                                // message, with ModelID set to that same ID.
                                var newHost = new HostRecord(hostMsgData.HostID, hostMsgData.Hostname,
                                    deserializedHostIPAddress, hostMsgData.Alias);
                                newHost.ObjectID = hostMsgData.ObjectID;
                                newHost.ModelID = hostMsgData.HostID;
                                cltr.HostRegistry.AddHostWithKnownID(newHost);
                                sw.Stop();
                                if (sw.Elapsed.TotalMilliseconds > 150)
                                    Console.WriteLine(string.Format(HubSettings.HubConstants.Lt(), cltr.CollectorID,
                                        sw.Elapsed.TotalMilliseconds, hostMsgData.HostID));
                            }

                            count++;
                        }
                        else if (msg is RouteMessageData routeMsgData)
                        {
                            // Each host ID is resolved through the host registry, which the batch
                            // order below fills first. ObjectID and RouteID both take the
                            // message's ObjectID.
                            var newRoute = new RouteRecord(
                                routeMsgData.HostIDs.Select(cltr.HostRegistry.GetHostByHostID).ToArray())
                            {
                                ObjectID = routeMsgData.ObjectID,
                                Assign = true,
                                RouteID = routeMsgData.ObjectID
                            };
                            // The route list is changed only under the data registry lock, and
                            // hasRouteChange then flags the batch so the end of batch handling
                            // sees the change.
                            using (await cltr.DataRegistry.AcquireDisposableLockAsync(HubSettings.HubConstants.LU()))
                                cltr.DataRegistry.Routes.Add(newRoute);

                            var batch = getBatchForCollector(cltr);
                            batch.hasRouteChange = true;

                            count++;
                        }
                        else if (msg is SampleSetMessageData sampleSetMsgData)
                        {
                            RouteRecord rModel;
                            using (await cltr.DataRegistry.AcquireDisposableLockAsync(HubSettings.HubConstants.Lu()))
                            {
                                rModel = cltr.DataRegistry.Routes.TryGetValue(sampleSetMsgData.RouteID);

                                // A route that is not yet known is created by AddCustom from the
                                // host registry. If that also yields null, the exception thrown
                                // goes to the catch below and this sample set is dropped.
                                if (rModel == null)
                                {
                                    rModel = cltr.DataRegistry.Routes.AddCustom(cltr.HostRegistry, sampleSetMsgData.RouteID);
                                    if (rModel == null)
                                        throw new Exception(string.Format(HubSettings.HubConstants.LV(),
                                            sampleSetMsgData.RouteID, cltr.DataRegistry.Routes.Count));
                                }
                            }

                            // Intervals over ten minutes are divided by 10,000, the number of
                            // TimeSpan ticks per millisecond: a raw 50,000,000 gives 5,000 ms,
                            // while 30,000 stays 30 seconds.
                            var traceInterval = TimeSpan.FromMilliseconds(sampleSetMsgData.TraceInterval);
                            if (traceInterval.TotalMinutes > 10)
                                traceInterval =
                                    TimeSpan.FromMilliseconds(sampleSetMsgData.TraceInterval / 10000);

                            // The latency payload is read as bytes, four per float, so 20 bytes
                            // give five values; a mismatch with the route's host count is detected
                            // before copying.
                            var precalculatedLatencies = new float[sampleSetMsgData.Latencies.Length / 4];
                            var recalculatedLatencySize =
                                precalculatedLatencies.Length != rModel.AllHosts.Count();

                            Buffer.BlockCopy(sampleSetMsgData.Latencies, 0, precalculatedLatencies, 0,
                                sampleSetMsgData.Latencies.Length);

                            // On a mismatch only the last value is kept, placed in the last slot,
                            // and every earlier hop is set to FloatComparer.NullPing. A five-host
                            // route with a three-float payload becomes four NullPing entries
                            // followed by the third float.
                            if (recalculatedLatencySize)
                            {
                                var overrideLast = precalculatedLatencies[precalculatedLatencies.Length - 1];
                                var recalculateSize = rModel.AllHosts.Count();
                                precalculatedLatencies = new float[recalculateSize];
                                for (int i = 0; i < recalculateSize; i++)
                                {
                                    if (i == recalculateSize - 1)
                                        precalculatedLatencies[i] = overrideLast;
                                    else
                                        precalculatedLatencies[i] = FloatComparer.NullPing;
                                }
                            }

                            var sampleSet = new SampleSetRecord(sampleSetMsgData.IsStartTrace,
                                sampleSetMsgData.SampleSetDateTime.FromUnixTimeMilliseconds(), traceInterval, rModel);
                            sampleSet.Assign = true;
                            // The set's ObjectID is the raw Unix-millisecond timestamp, the same
                            // value that was converted into SampleTime.
                            sampleSet.ObjectID = sampleSetMsgData.SampleSetDateTime;

                            // Sets more than one second older than the current UTC time are
                            // logged, but only for the listed collector IDs.
                            if (DateTime.UtcNow - sampleSet.SampleTime > TimeSpan.FromSeconds(1))
                            {
                                var uuid = cltr.CollectorID;
                                if (uuid == HubSettings.HubConstants.Lv()
                                    || uuid == HubSettings.HubConstants.LW()
                                    || uuid == HubSettings.HubConstants.Lw()
                                    || uuid == HubSettings.HubConstants.LX()
                                    || uuid == HubSettings.HubConstants.Lx()
                                    || uuid == HubSettings.HubConstants.LY()
                                    || uuid == HubSettings.HubConstants.Ly()
                                )
                                    Console.WriteLine(string.Format(HubSettings.HubConstants.LZ(),
                                        cltr.CollectorID, sampleSet.SampleTime));
                            }

                            // Values are assigned to hosts in the order AllHosts enumerates, which
                            // must match the payload order; after the resize above, both have the
                            // same length.
                            var latencyIndex = 0;
                            foreach (var path in rModel.AllHosts)
                                sampleSet.Latencies[path.Key] = precalculatedLatencies[latencyIndex++];
                            {
                                // If CachedSamples refuses the set, the method returns the current
                                // count without saving the session or touching the batch. The
                                // finally block still ends batch handling for a top-level call.
                                using (await cltr.DataRegistry.AcquireDisposableLockAsync(HubSettings.HubConstants.Lz()))
                                    if (!cltr.DataRegistry.CachedSamples.TryAdd(sampleSet))
                                        return count;
                            }
                            // The collector's stored session keeps the new set.
                            await cltr.Session.SaveAsync(cltr.DataRegistry, cltr.HostRegistry, false);

                            // The batch records this set as the latest and stamps each host on its
                            // route with the sample time, overwriting any earlier time for that
                            // host.
                            var batch = getBatchForCollector(cltr);
                            batch.mostRecentSampleSet = sampleSet;
                            foreach (var host in sampleSet.Route.AllHosts)
                                batch.hostsWithData[host.Value] = sampleSet.SampleTime;

                            count++;
                        }
                        else if (msg is CommentMessageData commentMsgData)
                        {
                            // The comment time is converted with FromUnixTime, unlike the
                            // millisecond conversion used for sample sets; the Deleted flag
                            // chooses between removing and adding the comment.
                            var comment = new CollectorComment
                                {
                                    CommentValue = commentMsgData.CommentValue,
                                    DateTime = commentMsgData.DateTime.FromUnixTime(),
                                    ObjectID = commentMsgData.ObjectID,
                                    CommentID = commentMsgData.CommentID
                                }
                                ;
                            await cltr.UpdateCommentAsync(comment,
                                commentMsgData.Deleted
                                    ? CommentAction.Delete
                                    : CommentAction.Add);
                            count++;
                        }
                        else if (msg is ExceptionBundleMessageData exceptionBundleMsgData)
                        {
                            // The count rises before deserializing, so a bundle that fails to
                            // deserialize still counts as handled while the catch below reports
                            // its error.
                            count++;
                            var exc = SerializedException.DeserializeFromString(exceptionBundleMsgData.ExceptionBundleJson, null);
                            // The bundle's ObjectID is attached to the exception data before the
                            // exception is reported to the collector.
                            exc.Data[HubSettings.HubConstants.lA()] = exceptionBundleMsgData.ObjectID;
                            cltr.ReportException(exc);
                        }
                        else if (msg is BatchUpdateMessage batchUpdateMsg)
                        {
                            // Parts run in a fixed order: hosts, routes, sample sets, comments,
                            // then exception bundles. This lets routes find their hosts in the
                            // registry and sample sets find their routes. Each child returns its
                            // own count, and the batch message itself adds nothing.
                            if (batchUpdateMsg.HostUpdates != null)
                                foreach (var h in batchUpdateMsg.HostUpdates)
                                    count += await MagnetoMessageDataHandlerAsync(cltr, h, false);
                            if (batchUpdateMsg.NewRoutes != null)
                                foreach (var r in batchUpdateMsg.NewRoutes)
                                    count += await MagnetoMessageDataHandlerAsync(cltr, r, false);
                            if (batchUpdateMsg.NewSampleSets != null)
                                foreach (var r in batchUpdateMsg.NewSampleSets)
                                    count += await MagnetoMessageDataHandlerAsync(cltr, r, false);
                            if (batchUpdateMsg.CommentUpdates != null)
                                foreach (var r in batchUpdateMsg.CommentUpdates)
                                    count += await MagnetoMessageDataHandlerAsync(cltr, r, false);
                            if (batchUpdateMsg.ExceptionBundles != null)
                                foreach (var r in batchUpdateMsg.ExceptionBundles)
                                    count += await MagnetoMessageDataHandlerAsync(cltr, r, false);
                        }
                        else
                        {
                            // Any other type ends here, including ping groups without a streaming
                            // result and WLAN arrays with no results. The exception is caught
                            // below and reported, so the method returns 0 instead of throwing.
                            throw new ArgumentException(HubSettings.HubConstants.Lm() + msg.GetType());
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The collector ID is copied into the exception's Data before
                    // HandleContextException receives it.
                    var tag = new Dictionary<string, object>();
                    tag.Add(HubSettings.HubConstants.la(), cltr.CollectorID);
                    // The failed item is reported with its collector; the rest of the batch goes on.
                    foreach (var entry in tag)
                        ex.Data[entry.Key] = entry.Value;
                    HandleContextException(ex);
                }
            }
            finally
            {
                try
                {
                    // Errors from ending the batch are only written to the console, so the caller
                    // still receives the count.
                    if (topLevel)
                        await endBatchHandlingAsync(count);
                }
                catch (Exception e)
                {
                    Console.WriteLine(HubSettings.HubConstants.lB() + e.Message);
                }
            }

            return count;
        }

        /// <summary>
        /// Invokes the sentinel connection handler with the sentinel client when one is set; with
        /// no handler this does nothing.
        /// </summary>
        public async Task MagHubServiceRuntimeStartAsync()
        {
            if (sentinelConnectionEstablishedAsyncHandler != null)
                await sentinelConnectionEstablishedAsyncHandler(_sentinelClient);
        }

        #region callbacks

        /// <summary>
        /// Passes the closed session's ID to the session-closed callback when one is registered.
        /// </summary>
        private async Task MagHubSessionClosedAsync_Helper(string sessionId)
        {
            if (sessionClosedAsyncCallback != null)
                await sessionClosedAsyncCallback(sessionId);
        }

        #endregion callbacks
    }
}
