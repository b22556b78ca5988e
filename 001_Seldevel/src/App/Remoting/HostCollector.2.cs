using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Core;
using MagHubShared.Messaging.Messages.MagnetoMessages;
using Remoting;
using Seldevel.Controller;
using Seldevel.Model;

namespace App.Remoting
{
    public partial class HostCollector : RemotableService, ICollector
    {
        #region Private, Internal, and Protected
        private async Task PowerRenameMagnetoAsync(int op)
        {
            HostRecord host = (HostRecord)this.GetHost(op);
            // The name is cleared before DNS resolution is started, so the host shows no old name
            // while the lookup runs.
            await this.RenameHostAsync(op, string.Empty);
            this.l().BeginResolveDnsName(this.i(), host);
        }

        private async Task SetHostAliasAsync(int op,
            string paramaliasName)
        {
            HostRecord host = (HostRecord)this.GetHost(op);
            await this.l().SetAliasNameAsync(host, paramaliasName);
        }

        private async Task InitializeCustomValueAsync(int op,
            string name, string value)
        {
            await this.l().SetCustomValueAsync((HostRecord)this.GetHost(op),
                            name, value);
        }

        private async Task taskAsync(string sentinelID)
        {
            this.L().A();

            /** 1. Create progInfo. We'll need it. **/
            ProgressInfo progInfo = this.aEh.b(sentinelID);
            try
            {
                using (await this.L().A(HubSettings.HubConstants.Nr(), Array.Empty<object>()))
                {
                    await this.aEI.A(this.L(), this.l(), true);

                    var hostCount =
                        this.L().D().c().Count(x => x.b());
                    var iteration = 0;
                    // If hostCount is zero, no callback ever reaches it, so the wait below ends
                    // only through cancellation.
                    var tcs = new TaskCompletionSource<bool>(
                        TaskCreationOptions.AttachedToParent);

                    Task OnItemProcessed(SampleSetRecord host)
                    {
                        // Runs once per processed sample set; completes the wait when the count of
                        // processed items reaches the host count taken before collection started.
                        iteration++;
                        if (iteration >= hostCount)
                        {
                            // SetResult throws if the task is already cancelled or completed, so a
                            // callback arriving after cancellation or past the host count faults
                            // here.
                            tcs.SetResult(true);
                        }
                        else if (iteration % aEU == 0
                        && hostCount > aEU)
                        {
                            // Reports only every aEU items and only when there are more than aEU
                            // hosts. Example: 250 hosts with aEU of 50 reports 20, 40, 60 and 80
                            // percent.
                            progInfo.UpdateProgress(
                                 100.0f * iteration / hostCount, HubSettings.HubConstants.NR());
                        }
                        return Task.CompletedTask;
                    }

                    this.aEI.A(OnItemProcessed);
                    this.aEI.a(this.A);
                    CancellationToken cts;
                    try
                    {
                        #region Actual Code
                        cts = progInfo.CancelTokenSource.Token;
                        // Cancelling the token cancels the completion source, so the awaited task
                        // throws instead of waiting for the remaining hosts.
                        using (cts.Register(/** On cancel, close the tcs **/() => tcs.TrySetCanceled()))
                        {
                            await this.aEI.A(this.L(), this.l(), progInfo);
                            await Task.Run(async () =>
                            {
                                return await tcs.Task;
                            });
                        }
                        #endregion
                    }
                    finally
                    {
                        // Detaches both handlers even on failure or cancellation, so a later run
                        // does not receive callbacks meant for this one.
                        this.aEI.a(OnItemProcessed);
                        this.aEI.A(this.A);
                    }
                    cts = progInfo.CancelTokenSource.Token;
                    // Stops before aggregation if cancellation came after the last item completed
                    // the wait.
                    cts.ThrowIfCancellationRequested();

                    /** 3. Perform actions depending on progInfo's state. **/
                    await this.ProcessSampleSetAggregationAsync(progInfo);

                    /** 4. Bail if we've been cancelled. **/
                    cts = progInfo.CancelTokenSource.Token;
                    cts.ThrowIfCancellationRequested();
                    this.B(false);

                    /** 6. Dispose progInfo and mark as completed **/
                    progInfo.SetCurrentOperationCompleted();
                }
            }
            finally { ((RemotableBase)progInfo).Dispose(); }
        }
        #endregion

        #region self
        private async Task InvokeInitializationHandlerAsync()
        {
            if (this.aeC != null)
            {
                await this.aeC(this, this.l());
            }
        }
        #endregion

        #region ICollector Implementation
        public async Task SetTraceIntervalAsync(TimeSpan interval)
        {
            if (interval == default(TimeSpan) || interval == this.N())
            {
                // An interval of zero is ignored rather than applied, as is the current interval.
                return;  /** not changed .. or explicitly changing to 0 **/
            }

            if (this.K() == ConnectionType.Cloud)
            {
                this.A(interval);
            }
            else
            {
                if (this.aeg == CollectorMode.Magneto)
                {
                    /** Some Magneto sentinel's don't go that low **/
                    if (interval < TimeSpan.FromSeconds(1.0))
                    {
                        // Sub-second intervals are refused in Magneto mode before anything is
                        // changed or sent.
                        throw new CloudConnectException
                            (HubSettings.HubConstants.Nq());
                    }
                    /** Notify the sentinel of our new interval **/
                    this.A(interval);

                    /** Need to convert from TimeSpan to uint for 
                         *  Magneto messages **/

                    DataflowBlock.Post<IMagnetoMessageForSession>(this.aei, new TraceIntervalMessage
                    {
                        SentinelID = this.D(),
                        SessionID = this.I(),
                        Interval = (UInt32)Math.Ceiling(
                            interval.TotalMilliseconds)
                    });
                }
                else
                {
                    this.A(interval);
                    this.s();
                }
            }

            /** If we have something to do after this, then do it. **/
            if (this.aee != null)
            {
                // Raised only when the interval actually changed and no exception was thrown
                // above.
                await this.aee(new TraceIntervalChangedArgs
                {
                    Interval = interval,
                    CollectorID = this.C()
                });
            }
        }
        #endregion
    }
}
