using System;
using System.Collections.Generic;
using System.Linq;
using App.Remoting;

namespace Seldevel.Model
{
    /// <summary>The TTL each host answered at in one sample set.</summary>
    public class HopList
    {
        private readonly Dictionary<int, ushort> ttls = new Dictionary<int, ushort>();

        public void Add(int hostId, ushort ttl) => ttls[hostId] = ttl;

        public bool TryGetTtl(int hostId, out ushort ttl) => ttls.TryGetValue(hostId, out ttl);
    }

    /// <summary>
    /// One round of pings over the route: the reply time of each host in milliseconds, or a
    /// negative value when the host did not answer.
    /// </summary>
    public class SampleSetRecord
    {
        public SampleSetRecord(DateTime sampleTime)
        {
            SampleTime = sampleTime;
        }

        /// <summary>A set received for a route: its latencies are set by the host's place on the route.</summary>
        public SampleSetRecord(bool isStartTrace, DateTime sampleTime, TimeSpan traceInterval, App.Remoting.RouteRecord route) : this(sampleTime)
        {
            IsStartTrace = isStartTrace;
            TraceInterval = traceInterval;
            Route = route;
            Latencies = new RouteLatencies(this);
        }

        public bool IsStartTrace { get; }
        public TimeSpan TraceInterval { get; }
        public App.Remoting.RouteRecord Route { get; }
        public RouteLatencies Latencies { get; }
        public bool Assign { get; set; }
        public long ObjectID { get; set; }

        public DateTime SampleTime { get; }

        public Dictionary<int, float> ReplyTimes { get; } = new Dictionary<int, float>();

        public HopList Hops { get; } = new HopList();

        /// <summary>False when the host was not pinged in this set.</summary>
        public bool TryGetReplyTime(HostRecord host, out float replyTimeMilliseconds)
        {
            return ReplyTimes.TryGetValue(host.HostID, out replyTimeMilliseconds);
        }
    }

    /// <summary>A received set's reply times by the host's place on its route.</summary>
    public class RouteLatencies
    {
        private readonly SampleSetRecord sampleSet;

        public RouteLatencies(SampleSetRecord sampleSet)
        {
            this.sampleSet = sampleSet;
        }

        public float this[int index]
        {
            get => sampleSet.ReplyTimes[sampleSet.Route.Hosts[index].HostID];
            set => sampleSet.ReplyTimes[sampleSet.Route.Hosts[index].HostID] = value;
        }

        /// <summary>The reply times in route order.</summary>
        public IEnumerable<float> Values => sampleSet.Route.Hosts.Select(host => sampleSet.ReplyTimes[host.HostID]);
    }

    /// <summary>A stored statistic item of one host over a period.</summary>
    public class SessionItem
    {
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public TimeSpan Duration => End - Start;
        /// <summary>Average reply time of the answered pings, negative when none answered.</summary>
        public float ReplyTimeAverage { get; set; }
        /// <summary>Number of answered pings.</summary>
        public int Count { get; set; }
    }

    /// <summary>Ping figures of one host over a period.</summary>
    public class PingSampleRecord : SessionItem
    {
        public uint TotalCount { get; set; }
        /// <summary>Pings that got no answer.</summary>
        public uint TotalNotDone { get; set; }
        /// <summary>Average of the squared reply times.</summary>
        public float ReplyTimeAverage2 { get; set; }
        public float ReplyTimeMinimum { get; set; } = -1;
        public float ReplyTimeMaximum { get; set; } = -1;
    }

    /// <summary>An aggregation bucket of the store.</summary>
    public class AggregateBucket : SessionItem
    {
        public bool IsFinal { get; set; }
        public bool? IsValid { get; set; }
        /// <summary>Each host's figures over the bucket, by host key.</summary>
        internal System.Collections.Concurrent.ConcurrentDictionary<string, PingSampleRecord> Hosts { get; } = new System.Collections.Concurrent.ConcurrentDictionary<string, PingSampleRecord>();
    }
}
