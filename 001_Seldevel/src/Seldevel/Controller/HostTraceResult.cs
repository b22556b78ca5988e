using System;

namespace Seldevel.Controller
{
    /// <summary>One host's result in a sample set of a collector, as a trace round gives it.</summary>
    public class HostTraceResult
    {
        public HostTraceResult(string collectorId, int hostId, DateTime sampleTime)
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
        public string SessionKey;

        public void SetReplyTime(float replyTime) => ReplyTime = replyTime;
        public void SetIsRouteEnd(bool isRouteEnd) => IsRouteEnd = isRouteEnd;
        public void SetRouteIndex(int routeIndex) => RouteIndex = routeIndex;
        public void SetRouteHostIDs(int[] routeHostIds) => RouteHostIDs = routeHostIds;
        public void SetTraceInterval(TimeSpan traceInterval) => TraceInterval = traceInterval;
    }
}
