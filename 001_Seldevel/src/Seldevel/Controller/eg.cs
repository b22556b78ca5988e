using System;
using System.Linq;
using System.Threading.Tasks;
using App.Remoting;

namespace Seldevel.Controller
{
    /// <summary>One host's result in a sample set of a collector, as a trace round gives it.</summary>
    public class eg
    {
        public eg(string collectorId, int hostId, DateTime sampleTime)
        {
            CollectorID = collectorId;
            HostID = hostId;
            SampleTime = sampleTime;
        }

        public string CollectorID { get; }
        public int HostID { get; }
        public DateTime SampleTime { get; }
        public float ReplyTime { get; private set; }
        /// <summary>The host ends a route: the newest route's target, or where an earlier route ended.</summary>
        public bool IsRouteEnd { get; private set; }
        /// <summary>The host's place on the route, from 0.</summary>
        public int RouteIndex { get; private set; }
        /// <summary>The hosts of the route when it changed with this set; null when it did not.</summary>
        public int[] RouteHostIDs { get; private set; }
        public TimeSpan TraceInterval { get; private set; }
        /// <summary>The key of the stored session the result belongs to.</summary>
        public string aDh;

        public void A(float replyTime) => ReplyTime = replyTime;
        public void A(bool isRouteEnd) => IsRouteEnd = isRouteEnd;
        public void a(int routeIndex) => RouteIndex = routeIndex;
        public void A(int[] routeHostIds) => RouteHostIDs = routeHostIds;
        public void A(TimeSpan traceInterval) => TraceInterval = traceInterval;
    }

    /// <summary>The collector's side of a host result from the hub.</summary>
    internal static class HostEvents
    {
        /// <summary>
        /// The collector takes a host's result: a route that comes with it becomes the collector's
        /// route, and the result joins the collector's sample set of its time, at its place on the route.
        /// </summary>
        internal static async Task A(this HostCollector collector, eg hostEvent)
        {
            if (hostEvent.RouteHostIDs != null)
                collector.SetImportedRoute(hostEvent.RouteHostIDs.Select(collector.HostRegistry.GetHostByHostID).Where(host => host != null));
            using (await collector.DataRegistry.AcquireDisposableLockAsync(nameof(HostEvents), hostEvent.HostID))
            {
                if (collector.DataRegistry.CachedSamples.TryGetValue(hostEvent.SampleTime, out var sampleSet))
                {
                    sampleSet.ReplyTimes[hostEvent.HostID] = hostEvent.ReplyTime;
                    sampleSet.Hops.Add(hostEvent.HostID, (ushort)(hostEvent.RouteIndex + 1));
                }
            }
        }
    }
}
