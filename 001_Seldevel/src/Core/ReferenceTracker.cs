/*
 * Keeps weak references to Page objects. Every five seconds a timer calls KeepAliveAsync on each
 * page still alive and drops the references whose pages were collected. GetInstance creates a
 * single shared instance on first use. TrackAsync and the cleanup pass share one AsyncLock, so a
 * registration waits while a pass runs. Errors from pages or from the pass go to handlers added
 * with AddErrorHandler, and errors thrown by those handlers are swallowed.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using Nito.AsyncEx;
using System.Linq;
using System.Threading.Tasks;

namespace Core
{
    public class ReferenceTracker
    {

        /// <summary>
        /// Weak references let tracked pages still be garbage-collected; asyncLock guards the list.
        /// </summary>
        private readonly List<WeakReference<Page>> trackedPages = new List<WeakReference<Page>>();

        private event Action<Exception> ErrorOccurred;

        public void AddErrorHandler(Action<Exception> handler)
        {
            this.ErrorOccurred += handler;
        }

        public void RemoveErrorHandler(Action<Exception> handler)
        {
            this.ErrorOccurred -= handler;
        }

        private static object syncRoot = new object();
        private static volatile ReferenceTracker instance;
        /// <summary>
        /// Double-checked locking: the volatile field lets the unlocked first check see a fully
        /// built instance, and the lock lets only one thread construct it.
        /// </summary>
        public static ReferenceTracker GetInstance()
        {
            if (ReferenceTracker.instance == null)
            {
                lock (ReferenceTracker.syncRoot)
                {
                    if (ReferenceTracker.instance == null)
                    {
                        ReferenceTracker.instance = new ReferenceTracker();
                    }
                }
            }
            return ReferenceTracker.instance;
        }

        private readonly AsyncLock asyncLock = new AsyncLock();

        private const int CleanupIntervalSeconds = 5;
        private readonly TimeSpan cleanupInterval = TimeSpan.FromSeconds(CleanupIntervalSeconds);
        private Timer cleanupTimer;

        private ReferenceTracker()
        {
            // The first tick comes one interval after construction, then one every interval. The
            // timer is stored in a field so it is not collected while the instance lives.
            this.cleanupTimer = new Timer(OnTimer, 0, this.cleanupInterval, this.cleanupInterval);
        }

        public async Task TrackAsync(Page page)
        {
            // May wait for a whole cleanup pass, which holds this lock across every KeepAliveAsync
            // call.
            using (await this.asyncLock.LockAsync())
            {
                this.trackedPages.Add(new WeakReference<Page>(page));
            }
        }

        private async Task CleanupAsync()
        {
            try
            {
                // The lock stays held across each awaited KeepAliveAsync, so pages are kept alive
                // one after another.
                using (await this.asyncLock.LockAsync())
                {
                    if (this.trackedPages.Any())
                    {
                        var list = new List<WeakReference<Page>>();
                        foreach (var weakReference in this.trackedPages)
                        {
                            if (weakReference.TryGetTarget(out var page))
                            {
                                try
                                {
                                    await page.KeepAliveAsync();
                                }
                                catch (Exception pageError)
                                {
                                    // A failing page is reported and the pass goes on to the rest.
                                    try
                                    {
                                        this.ErrorOccurred?.Invoke(pageError);
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                            else
                            {
                                // Dead references are gathered here and removed after the loop,
                                // because changing a List while enumerating it throws.
                                list.Add(weakReference);
                            }
                        }

                        foreach (var item in list)
                        {
                            this.trackedPages.Remove(item);
                        }
                    }
                }
            }
            catch (Exception error)
            {
                try
                {
                    // Failures outside the per-page catch, such as one from taking the lock, are
                    // reported the same way.
                    this.ErrorOccurred?.Invoke(error);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// The timer callback cannot await, so CleanupAsync catches its own exceptions. A pass that
        /// outlasts the interval overlaps the next tick, which then waits on the lock.
        /// </summary>
        private async void OnTimer(object state)
        {
            await this.CleanupAsync();
        }
    }
}
