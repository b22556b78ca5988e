using System;
using System.Threading.Tasks;

namespace App.Extensions
{
    public static class TaskExtensions
    {
        /// <summary>A task that completes when this one does; a fault goes to the handler instead of the awaiter.</summary>
        public static async Task SilenceOnError(this Task task, Action<Exception> onError)
        {
            try
            {
                await task;
            }
            catch (Exception ex)
            {
                onError?.Invoke(ex);
            }
        }
    }
}
