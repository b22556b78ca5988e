using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using MagHubShared.Messaging.Messages.MagnetoMessages;
using MagHubShared.SessionSyncState;
using Seldevel.ExceptionManagement;

namespace App.Remoting
{
    /// <summary>The collector's side of the cloud link: its commands, new data, sync state and close handlers.</summary>
    public partial class HostCollector
    {
        private readonly List<Func<HostCollector, bool, Task>> closedHandlers = new List<Func<HostCollector, bool, Task>>();
        private readonly List<ExceptionBundle> exceptionBundles = new List<ExceptionBundle>();

        /// <summary>Signals each new sample set.</summary>
        public BroadcastBlock<bool> NewDataAvailable { get; } = new BroadcastBlock<bool>(b => b);

        /// <summary>The commands this Magneto collector gives its remote sentinel.</summary>
        public IObservable<IMagnetoMessageForSession> GetMagnetoCommands() => _MagnetoMessages.AsObservable();

        public void AddClosed(Func<HostCollector, bool, Task> handler)
        {
            lock (closedHandlers)
                closedHandlers.Add(handler);
        }

        public void RemoveClosed(Func<HostCollector, bool, Task> handler)
        {
            lock (closedHandlers)
                closedHandlers.Remove(handler);
        }

        private async Task OnClosedAsync()
        {
            Func<HostCollector, bool, Task>[] handlers;
            lock (closedHandlers)
                handlers = closedHandlers.ToArray();
            foreach (var handler in handlers)
                await handler(this, false);
        }

        /// <summary>An exception of this collector that came from elsewhere, such as the hub.</summary>
        public void ReportException(Exception ex) => CollectorException?.Invoke(ex);

        /// <summary>Keeps an exception bundle until it can go to the hub.</summary>
        public void StoreExceptionBundle(ExceptionBundle bundle)
        {
            lock (exceptionBundles)
                exceptionBundles.Add(bundle);
        }

        private SentinelSessionSyncState syncFloor = new SentinelSessionSyncState();

        /// <summary>
        /// How far this collector's data goes: a sample set counts by its time's ticks, a host by
        /// its number, the route as number 1; never below what the hub is known to hold.
        /// </summary>
        public Task<SentinelSessionSyncState> GetSyncStateAsync()
        {
            var samples = DataRegistry.CachedSamples;
            long lastBundle;
            lock (exceptionBundles)
                lastBundle = exceptionBundles.Count == 0 ? 0 : exceptionBundles.Max(b => b.CloudID);
            long lastComment;
            lock (comments)
                lastComment = comments.Count == 0 ? 0 : comments.Max(c => c.CommentID);
            var floor = syncFloor;
            return Task.FromResult(new SentinelSessionSyncState
            {
                LastSampleSetID = Math.Max(floor.LastSampleSetID, samples.Count == 0 ? 0 : samples.Last().SampleTime.Ticks),
                LastHostUpdateID = Math.Max(floor.LastHostUpdateID, HostRegistry.GetHosts().Select(h => (long)h.HostID).DefaultIfEmpty(0).Max()),
                LastRouteID = Math.Max(floor.LastRouteID, _Route.Count == 0 ? 0 : 1),
                LastCommentUpdateID = Math.Max(floor.LastCommentUpdateID, lastComment),
                LastExceptionBundleID = Math.Max(floor.LastExceptionBundleID, lastBundle)
            });
        }

        /// <summary>
        /// Takes a host's result: a route that comes with it becomes the collector's route, and the
        /// result joins the collector's sample set of its time, at its place on the route.
        /// </summary>
        internal async Task ApplyHostResultAsync(Seldevel.Controller.HostTraceResult hostEvent)
        {
            if (hostEvent.RouteHostIDs != null)
                SetImportedRoute(hostEvent.RouteHostIDs.Select(HostRegistry.GetHostByHostID).Where(host => host != null));
            using (await DataRegistry.AcquireDisposableLockAsync(nameof(Seldevel.Controller.HostTraceResult), hostEvent.HostID))
            {
                if (DataRegistry.CachedSamples.TryGetValue(hostEvent.SampleTime, out var sampleSet))
                {
                    sampleSet.ReplyTimes[hostEvent.HostID] = hostEvent.ReplyTime;
                    sampleSet.Hops.Add(hostEvent.HostID, (ushort)(hostEvent.RouteIndex + 1));
                }
            }
        }

        /// <summary>The hub holds this much of the session: the collector's counters go on from there.</summary>
        public Task ApplySyncStateAsync(SentinelSessionSyncState hubState)
        {
            syncFloor = hubState;
            return Task.CompletedTask;
        }

        public Task<IEnumerable<ExceptionBundle>> GetExceptionBundlesAsync()
        {
            lock (exceptionBundles)
                return Task.FromResult<IEnumerable<ExceptionBundle>>(exceptionBundles.ToArray());
        }

        /// <summary>The route, numbered 1, when its number is after "after" and up to "upTo".</summary>
        public Task<RouteRecord[]> GetRoutesAsync(long after, long upTo, int batchSize)
        {
            var routes = new List<RouteRecord>();
            if (_Route.Count > 0 && after < 1 && upTo >= 1)
                routes.Add(new RouteRecord(_Route.Select(hop => hop.Host).ToArray()) { ObjectID = 1 });
            return Task.FromResult(routes.Take(batchSize).ToArray());
        }

        /// <summary>The sample sets whose time's ticks are after "after" and up to "upTo", oldest first.</summary>
        public Task<Seldevel.Model.SampleSetRecord[]> GetSampleSetsAsync(long after, long upTo, int batchSize)
        {
            var from = new DateTime(Math.Min(after + 1, DateTime.MaxValue.Ticks));
            var to = new DateTime(Math.Min(upTo, DateTime.MaxValue.Ticks));
            return Task.FromResult(DataRegistry.CachedSamples.GetRange(from, to).Take(batchSize).ToArray());
        }

        public Task<Seldevel.Model.CollectorComment[]> GetCommentsAfterAsync(long commentId)
        {
            lock (comments)
                return Task.FromResult(comments.Where(c => c.CommentID > commentId).ToArray());
        }
    }
}

namespace App.Remoting
{
    public partial class HostCollector
    {
        private readonly List<Seldevel.Model.CollectorComment> comments = new List<Seldevel.Model.CollectorComment>();
        private long lastCommentID;

        public Seldevel.Model.CollectorComment[] GetComments()
        {
            lock (comments)
                return comments.ToArray();
        }

        /// <summary>A new comment takes the next number; an update or delete finds the comment by its number.</summary>
        public Task UpdateCommentAsync(Seldevel.Model.CollectorComment comment, Seldevel.Model.CommentAction action)
        {
            lock (comments)
            {
                if (action == Seldevel.Model.CommentAction.Create || (action == Seldevel.Model.CommentAction.Add && comment.CommentID == 0))
                    comment.CommentID = ++lastCommentID;
                comments.RemoveAll(c => c.CommentID == comment.CommentID);
                if (action != Seldevel.Model.CommentAction.Delete)
                    comments.Add(comment);
            }
            return Task.CompletedTask;
        }
    }
}
