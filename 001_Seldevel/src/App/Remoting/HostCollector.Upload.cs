/*
 * Host maintenance, sample upload and trace-interval changes for a collector. Host calls look up a
 * record by id and hand it to the host registry. The upload marks that an upload is needed, holds
 * a data-registry lock and runs the uploader with a per-item callback that reports progress. It
 * then aggregates results and clears the needed flag only if nothing was cancelled or failed. The
 * trace-interval setter applies the value according to connection type and mode, then awaits the
 * change event.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using App.Events;
using Core;
using Progress;
using MagHubShared.Messaging.Messages.MagnetoMessages;
using Remoting;
using Seldevel.Controller;
using Seldevel.Model;

namespace App.Remoting
{
    public partial class HostCollector : RemotableService, ICollector
    {
        #region Private, Internal, and Protected
        private async Task RefreshHostNameAsync(int hostId)
        {
            // The cast throws InvalidCastException if GetHost returns something other than a
            // HostRecord.
            HostRecord host = (HostRecord)this.GetHost(hostId);
            // The rename is awaited to completion before DNS resolution is started.
            await this.RenameHostAsync(hostId, string.Empty);
            this.HostRegistry.BeginResolveDnsName(this.DnsResolver, host);
        }

        private async Task SetHostAliasAsync(int hostId,
            string aliasName)
        {
            HostRecord host = (HostRecord)this.GetHost(hostId);
            await this.HostRegistry.SetAliasNameAsync(host, aliasName);
        }

        private async Task SetHostCustomValueAsync(int hostId,
            string name, string value)
        {
            await this.HostRegistry.SetCustomValueAsync((HostRecord)this.GetHost(hostId),
                            name, value);
        }

        private async Task UploadSamplesAsync(string sentinelID)
        {
            // Set first, so an upload that throws or is cancelled leaves the flag set; only the
            // success path clears it.
            this.SetNeedsUpload(true);

            /** 1. Create progInfo. We'll need it. **/
            ProgressInfo progInfo = this.CreateUploadProgress(sentinelID);
            try
            {
                // Everything up to the completion mark runs under this lock, and disposal releases
                // it on success, exception or cancellation.
                using (await this.DataRegistry.AcquireDisposableLockAsync(HubSettings.HubConstants.Nr(), Array.Empty<object>()))
                {
                    await this._SampleUploader.PrepareAsync(this.DataRegistry, this.HostRegistry, true);

                    // Only hosts with an IP address are counted. With zero such hosts, the first
                    // callback already reaches the count.
                    var hostCount =
                        this.DataRegistry.HostRegistry.GetHosts().Count(x => x.IPAddress != null);
                    var iteration = 0;
                    // The wait below ends when the count is reached, when the upload has handed
                    // on every item (no hosts, or fewer items than hosts), or on cancellation.
                    var tcs = new TaskCompletionSource<bool>(
                        TaskCreationOptions.AttachedToParent);

                    // A local function capturing the counter, count, tcs and progInfo; its
                    // parameter is not used.
                    Task OnItemProcessed(SampleSetRecord host)
                    {
                        iteration++;
                        if (iteration >= hostCount)
                        {
                            // A callback arriving after cancellation or past the host count
                            // leaves the task as it is.
                            tcs.TrySetResult(true);
                        }
                        else if (iteration % ProgressReportStep == 0
                        && hostCount > ProgressReportStep)
                        {
                            // Reports only every ProgressReportStep items and only when there are more than
                            // ProgressReportStep hosts. Example: 250 hosts with a step of 50 reports 20, 40, 60 and 80
                            // percent.
                            progInfo.UpdateProgress(
                                 100.0f * iteration / hostCount, HubSettings.HubConstants.NR());
                        }
                        return Task.CompletedTask;
                    }

                    // Both handlers are added before the upload starts so that no item or fault is
                    // missed.
                    this._SampleUploader.AddItemProcessed(OnItemProcessed);
                    this._SampleUploader.AddFaulted(this.OnUploadFaulted);
                    CancellationToken cts;
                    try
                    {
                        #region Actual Code
                        cts = progInfo.CancelTokenSource.Token;
                        // Disposing the registration after the wait stops a later cancellation
                        // from reaching this tcs.
                        using (cts.Register(/** On cancel, close the tcs **/() => tcs.TrySetCanceled()))
                        {
                            await this._SampleUploader.UploadAsync(this.DataRegistry, this.HostRegistry, progInfo);
                            // The upload has returned, so the tcs is completed here. If the token
                            // has already cancelled it, this has no effect.
                            tcs.TrySetResult(true);
                            // When the tcs was cancelled, this await throws TaskCanceledException,
                            // which passes through both finally blocks.
                            await Task.Run(async () =>
                            {
                                return await tcs.Task;
                            });
                        }
                        #endregion
                    }
                    finally
                    {
                        // Removing the handlers in finally keeps a later upload from calling this
                        // run's callback with its stale tcs and progInfo.
                        this._SampleUploader.RemoveItemProcessed(OnItemProcessed);
                        this._SampleUploader.RemoveFaulted(this.OnUploadFaulted);
                    }
                    cts = progInfo.CancelTokenSource.Token;
                    // Stops before aggregation if cancellation was requested after the wait ended.
                    cts.ThrowIfCancellationRequested();

                    /** 3. Perform actions depending on progInfo's state. **/
                    await this.ProcessSampleSetAggregationAsync(progInfo);

                    /** 4. Bail if we've been cancelled. **/
                    cts = progInfo.CancelTokenSource.Token;
                    cts.ThrowIfCancellationRequested();
                    // Reached only when the upload, aggregation and both checks succeed.
                    this.SetNeedsUpload(false);

                    /** 6. Dispose progInfo and mark as completed **/
                    progInfo.SetCurrentOperationCompleted();
                }
            }
            finally { progInfo.Dispose(); }
        }
        #endregion

        #region self
        private async Task InvokeInitializationHandlerAsync()
        {
            // When no handler is set, the call completes at once and does nothing.
            if (this.InitializationHandler != null)
            {
                await this.InitializationHandler(this, this.HostRegistry);
            }
        }
        #endregion

        #region ICollector Implementation
        public async Task SetTraceIntervalAsync(TimeSpan interval)
        {
            // A zero interval (the TimeSpan default) and an unchanged value return early, with no
            // event. Other values, including negative ones, continue.
            if (interval == default(TimeSpan) || interval == this.TraceInterval)
            {
                return;  /** not changed .. or explicitly changing to 0 **/
            }

            if (this.ConnectionType == ConnectionType.Cloud)
            {
                this.SetTraceInterval(interval);
            }
            else
            {
                // In Magneto mode the value is also posted to the sentinel in whole milliseconds,
                // rounded up. For example, 1.0004 s is 1000.4 ms, which becomes 1001.
                if (this._Mode == CollectorMode.Magneto)
                {
                    /** Some Magneto sentinel's don't go that low **/
                    if (interval < TimeSpan.FromSeconds(1.0))
                    {
                        // The throw comes before SetTraceInterval, so a rejected value leaves the
                        // interval unchanged and raises no event.
                        throw new CloudConnectException
                            (HubSettings.HubConstants.Nq());
                    }
                    /** Notify the sentinel of our new interval **/
                    this.SetTraceInterval(interval);

                    /** Need to convert from TimeSpan to uint for 
                         *  Magneto messages **/

                    DataflowBlock.Post<IMagnetoMessageForSession>(this._MagnetoMessages, new TraceIntervalMessage
                    {
                        SentinelID = this.SentinelID,
                        SessionID = this.SessionID,
                        Interval = (UInt32)Math.Ceiling(
                            interval.TotalMilliseconds)
                    });
                }
                else
                {
                    this.SetTraceInterval(interval);
                    // The interval is stored before the timer restarts, so the restart happens
                    // with the new value in place.
                    this.RestartTimer();
                }
            }

            /** If we have something to do after this, then do it. **/
            if (this.TraceIntervalChanged != null)
            {
                // The event is awaited, so this method completes only after the handler does. It
                // runs for every path that did not return early or throw.
                await this.TraceIntervalChanged(new TraceIntervalChangedArgs
                {
                    Interval = interval,
                    CollectorID = this.CollectorID
                });
            }
        }
        #endregion
    }
}
