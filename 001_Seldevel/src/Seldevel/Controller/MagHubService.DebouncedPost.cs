/*
 * Posts the pending batch only after checking how an earlier task ended, and sends every failure
 * to ErrorReporter instead of letting it escape.
 */
using System;
using System.Threading.Tasks;
using MagHubShared.Messaging.Messages.HubMessages;
using MagHubShared.Messaging.Messages.SentinelMessages;

namespace Seldevel.Controller
{
    #region MagHubService - public class MagHubService : IDisposable

    public partial class MagHubService : IDisposable
    {
        #region public delegate Task<SidekickTargetLookupResultMessage> SidekickTargetLookupDelegate(SidekickTargetLookupMessage)

        public delegate Task<SidekickTargetLookupResultMessage> SidekickTargetLookupDelegate(SidekickTargetLookupMessage args);

        #endregion

        #region private async Task postBatchAfterTaskAsync(Task) - post batches to Magneto once the pending task has run to completion

        private async Task postBatchAfterTaskAsync(Task pendingTask)
        {
            // A faulted task's AggregateException is reported and the post is skipped; a canceled
            // task is skipped silently.
            if (pendingTask.IsFaulted)
            {
                ErrorReporter?.Invoke(pendingTask.Exception);
                return;
            }

            if (pendingTask.IsCanceled)
                return;

            // Errors from postBatchAsync go to ErrorReporter, or are dropped if it is null, so the
            // task returned here does not fault because of the post.
            try
            {
                await postBatchAsync();
            }
            catch (Exception ex)
            {
                ErrorReporter?.Invoke(ex);
            }
        }

        #endregion

    }

    #endregion
}
