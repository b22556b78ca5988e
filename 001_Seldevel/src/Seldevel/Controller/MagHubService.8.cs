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

                // Queue it for processing after the debounce interval
                await Task.Run(async () => {
                    await Task.Delay(1000, cancelToken);
                }, cancelToken).ContinueWith(async a => {
                    await postBatchAsync();
                }).ConfigureAwait(true);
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
                var batch = bd.Value;
                await NotifyBatchAsync(batch);
            }
        }
    }
}
