using System;
using System.Threading.Tasks;

namespace Helpers
{
    public static class AsyncTaskRunner
    {
        /// <summary>Lets a task run unawaited; a fault is handed to the error handler.</summary>
        public static void Observe(Task task, Action<Exception> onError)
        {
            task.ContinueWith(t => onError?.Invoke(t.Exception?.GetBaseException()), TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
