using System;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Diagnostics;

using MagHubShared.Messaging.Messages.MagnetoMessages;
using MagHubShared.Messaging.Messages.SentinelMessages;
using MagHubClient;
using Seldevel.Model;
using App.Remoting;
using Core;



namespace Seldevel.Controller
{
    public partial class MagHubService : IDisposable
    {
        private async Task MagnetoMessageSessionHandlerAsync(IMagnetoMessageForSession msg, HostCollector cltr)
        {
            // Close is handled before any status check, so it runs in every collector state.
            if( msg is CloseMessage )
            {
                await cltr.CloseAsync(false);
                return;
            }
            if( msg is StartMessage)
            {
                var cs = cltr.Status;
                if ( cs == CollectorStatus.AdminPaused ) // don't let remote start the collector from administrative pause
                    return;
                await cltr.StartAsync();
                return;
            }
            if( msg is PauseMessage) // don't pause if it's already in a "paused" state
            {
                var cs = cltr.Status;
                // Paused and AdminPaused both count as already paused.
                if (cs == CollectorStatus.Paused || cs == CollectorStatus.AdminPaused)
                    return;
                await cltr.PauseAsync();
                return;
            }

            {
                SetSettingsMessage m;
                // We just pass the Configuration straight to the Sentinel.
                if ((m = (msg as SetSettingsMessage)) != null)
                {
                    UpdateSentinelConfiguration(m.ConfigID, m.ConfigJson, m.GenericPacketType.ToString());
                    await cltr.ApplySettingsAsync(m.ConfigID);
                    return;
                }
            }
            {
                TraceIntervalMessage m;
                if ((m = (msg as TraceIntervalMessage)) != null)
                {
                    await cltr.SetTraceIntervalAsync(TimeSpan.FromMilliseconds(m.Interval));
                    return;
                }
            }
            // Message types not matched above throw rather than being dropped.
            throw new ArgumentException("Unsupported message type: " + msg.GetType());
        }

        private async Task MagnetoMessageDataHandlerAsync(HostCollector cltr, BatchUpdateMessage msg)
            => await MagnetoMessageDataHandlerAsync(cltr, msg, true);

        // Keep track of number updates in a given time period and notify as a batch
        private async Task NotifyHasBatchDataAsync(long recordsProcessed)
        {
            // Stopwatch ticks divided by Frequency give seconds; with a Frequency of 10,000,000
            // and a 5,000,000-tick gap this is 0.5.
            double elapsedSinceNotify = Math.Abs((double)(Stopwatch.GetTimestamp() - LastBatchNotifyDone) / Stopwatch.Frequency);
            // Fifty or more records within one second of the last post are delayed by 1000 ms;
            // anything else posts at once.
            if (recordsProcessed > 49 && elapsedSinceNotify < 1d)
            {
                debounceCancel = new CancellationTokenSource();
                var cancelToken = debounceCancel.Token;

                // Queue it for processing after the debounce interval; the post is awaited, and a
                // cancelled wait posts nothing
                await Task.Run(async () => {
                    await Task.Delay(1000, cancelToken);
                }, cancelToken).ContinueWith(postBatchAfterTaskAsync).Unwrap().ConfigureAwait(true);
            }
            else
                await postBatchAsync();
        }

        private async Task postBatchAsync()
        {
            // The timestamp is taken before posting, so the next debounce check measures from the
            // start of this post.
            LastBatchNotifyDone = System.Diagnostics.Stopwatch.GetTimestamp();
            // The batches are copied and the dictionary emptied, so notification runs over a fixed
            // set.
            var data = collectorBatchData.ToArray();
            collectorBatchData.Clear();
            foreach (var bd in data)
            {
                await NotifyBatchAsync(bd.Value);
            }
        }

        private async Task ProcessBatch(CollectorBatch collectorBatch)
        {
            var cltr = collectorBatch.cltr;
            var mostRecentSampleSet = collectorBatch.mostRecentSampleSet;
            // A null sample set gives a null tree here, and the block below is skipped.
            var mostRecentTree = mostRecentSampleSet?.Route;
            if (mostRecentSampleSet != null && mostRecentTree != null)
            {
                // this forces a snapshot of the hostsWithData dictionary
                // because a busy system will continuiously produce more of these
                // which would throw a wrench in this for loop for the given host we're
                // iterating if we didn't break the dependency
                var _hostsWithData = collectorBatch.hostsWithData.ToArray();

                // Start by sending route data to update devices which are not part of the most recent route
                // This needs to be done because these hosts may not have replied to a trace later in the trace sequence
                foreach (var hostData in _hostsWithData)
                {
                    // Hosts that are in our copy of the mRST are handled below
                    if (mostRecentTree.Hosts.FirstOrDefault(h => h.HostID == hostData.Key.HostID) != null)
                        continue;

                    // This ns value represents the NEXT trace that will be sent from it
                    DateTime ns = hostData.Value;

                    SampleSetRecord lastRoute;
                    // The lookup runs inside the scope of the store's lock, which is released before
                    // any event is built.
                    using (await cltr.DataRegistry.AcquireDisposableLockAsync("ProcessBatch.hostsVisited"))
                    {
                        // A host with no record keyed by its next trace time gets no event.
                        if (!cltr.DataRegistry.CachedSamples.TryGetValue(ns, out lastRoute))
                            continue;
                    }

                    // Don't create new values by accident
                    int index;
                    // The index is used only when the prior record's route holds the host.
                    if(lastRoute != null)
                        if ((index = Array.FindIndex(lastRoute.Route.Hosts, h => h.HostID == hostData.Key.HostID)) >= 0)
                        {
                            // No need to worry about host types and local/non-local sprinkling
                            // of the result set here, since that doesn't make sense in a context other than
                            // a commanded trace. We're just solely moving evidence from the prior SampleSet into
                            // the current event to add context, so we use the time and set index of mostRecentSampleSet
                            // and the samples of the prior one
                            HostTraceResult hostEvent =
                                new HostTraceResult(cltr.CollectorID, hostData.Key.HostID, mostRecentSampleSet.SampleTime);
                            // The samples come from the prior record, while the time and set index
                            // come from mostRecentSampleSet.
                            hostEvent.SetReplyTime( lastRoute.Latencies[index] );
                            hostEvent.SetIsRouteEnd(true);
                            hostEvent.SetRouteIndex(index);
                            hostEvent.SetRouteHostIDs(null); // No Route needed because it's not a new route
                            hostEvent.SetTraceInterval(mostRecentSampleSet.TraceInterval);
                            hostEvent.SessionKey = cltr.SessionKey;
                            await cltr.ApplyHostResultAsync(hostEvent);
                        }
                }

                // Create a TraceResults object from the last route
                var lastHostID = mostRecentTree.Hosts.LastOrDefault()?.HostID ?? -1;
                foreach (var kvp in mostRecentTree.AllHosts)
                {
                    // Simulated host data returned to the sentinel for this trace
                    HostTraceResult hostEvent = new HostTraceResult(cltr.CollectorID, kvp.Value.HostID, mostRecentSampleSet.SampleTime);
                    // Samples are indexed by the route place, the same value passed as the set index
                    // two lines down.
                    hostEvent.SetReplyTime(mostRecentSampleSet.Latencies[kvp.Key]);
                    // Only the host matching the route's last host is flagged true.
                    hostEvent.SetIsRouteEnd(kvp.Value.HostID == lastHostID);
                    hostEvent.SetRouteIndex(kvp.Key);
                    // Conditionally provide new route data to the SampleSet
                    hostEvent.SetRouteHostIDs(collectorBatch.hasRouteChange ? mostRecentSampleSet.Route.Hosts.Select(h => h.HostID).ToArray() : null);
                    hostEvent.SetTraceInterval(mostRecentSampleSet.TraceInterval);
                    hostEvent.SessionKey = cltr.SessionKey;
                    await cltr.ApplyHostResultAsync(hostEvent);
                }
            }
        }
    }
}
