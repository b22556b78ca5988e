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

        /// <summary>Keeps an exception bundle until it can go to the hub.</summary>
        public void StoreExceptionBundle(ExceptionBundle bundle)
        {
            lock (exceptionBundles)
                exceptionBundles.Add(bundle);
        }

        /// <summary>How far this collector's data goes: sample sets, hosts and exception bundles held.</summary>
        public Task<SentinelSessionSyncState> GetSyncStateAsync()
        {
            var samples = DataRegistry.CachedSamples;
            long lastBundle;
            lock (exceptionBundles)
                lastBundle = exceptionBundles.Count == 0 ? 0 : exceptionBundles.Max(b => b.CloudID);
            return Task.FromResult(new SentinelSessionSyncState
            {
                LastSampleSetID = samples.Count == 0 ? 0 : samples.Last().SampleTime.Ticks,
                LastHostUpdateID = HostRegistry.GetHosts().Count(),
                LastExceptionBundleID = lastBundle
            });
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
