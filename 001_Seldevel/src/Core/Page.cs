using System;
using System.Threading.Tasks;

namespace Core
{
    /// <summary>
    /// An open page that ReferenceTracker keeps alive: KeepAliveAsync() runs the page's keep-alive on each tick.
    /// </summary>
    public class Page
    {
        private readonly Func<Task> keepAlive;

        public Page(Func<Task> keepAlive)
        {
            this.keepAlive = keepAlive;
        }

        public Task KeepAliveAsync()
        {
            return keepAlive();
        }
    }
}
