using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Nito.AsyncEx;

namespace Seldevel.Model
{
    /// <summary>Routes by their number.</summary>
    public class RouteList
    {
        private readonly Dictionary<long, App.Remoting.RouteRecord> routes = new Dictionary<long, App.Remoting.RouteRecord>();

        public int Count { get { lock (routes) return routes.Count; } }

        public void Add(App.Remoting.RouteRecord route)
        {
            lock (routes)
                routes[route.RouteID] = route;
        }

        public App.Remoting.RouteRecord TryGetValue(long routeId)
        {
            lock (routes)
                return routes.TryGetValue(routeId, out var route) ? route : null;
        }

        /// <summary>A route under this number over the known hosts in their order; null when there are none.</summary>
        public App.Remoting.RouteRecord AddCustom(HostRegistry hosts, long routeId)
        {
            var known = hosts.GetHosts().ToArray();
            if (known.Length == 0)
                return null;
            var route = new App.Remoting.RouteRecord(known) { RouteID = routeId, ObjectID = routeId };
            Add(route);
            return route;
        }
    }

    /// <summary>The sample sets of a collector in time order.</summary>
    public class SampleCache
    {
        private readonly List<SampleSetRecord> samples = new List<SampleSetRecord>();

        public int Count
        {
            get { lock (samples) return samples.Count; }
        }

        public void Add(SampleSetRecord sample)
        {
            lock (samples)
            {
                int index = samples.Count;
                while (index > 0 && samples[index - 1].SampleTime > sample.SampleTime)
                    index--;
                samples.Insert(index, sample);
            }
        }

        /// <summary>Adds the set unless one of the same time is there; false then.</summary>
        public bool TryAdd(SampleSetRecord sample)
        {
            lock (samples)
            {
                if (samples.Any(s => s.SampleTime == sample.SampleTime))
                    return false;
                Add(sample);
                return true;
            }
        }

        /// <summary>The set of this time; false when there is none.</summary>
        public bool TryGetValue(DateTime sampleTime, out SampleSetRecord sample)
        {
            lock (samples)
                sample = samples.FirstOrDefault(s => s.SampleTime == sampleTime);
            return sample != null;
        }

        /// <summary>The sample sets from one time to another, both included.</summary>
        public List<SampleSetRecord> GetRange(DateTime from, DateTime to)
        {
            lock (samples)
                return samples.Where(s => s.SampleTime >= from && s.SampleTime <= to).ToList();
        }

        public SampleSetRecord First()
        {
            lock (samples) return samples.FirstOrDefault();
        }

        public SampleSetRecord Last()
        {
            lock (samples) return samples.LastOrDefault();
        }
    }

    /// <summary>
    /// The sample store of a collector: the sample sets it took, read and written under one
    /// async lock.
    /// </summary>
    public class DataRegistry
    {
        private readonly AsyncLock storeLock = new AsyncLock();

        public DataRegistry(HostRegistry hosts)
        {
            HostRegistry = hosts;
        }

        public HostRegistry HostRegistry { get; }

        /// <summary>The last route number the hub holds of this session.</summary>
        public long LastRouteID { get; set; }

        /// <summary>The routes the hub sent, by number.</summary>
        public RouteList Routes { get; } = new RouteList();

        public SampleCache CachedSamples { get; } = new SampleCache();

        public DateTime UtcNow => DateTime.UtcNow;

        /// <summary>
        /// Takes the store's lock; the name and values only describe the holder. A holder that
        /// takes it again inside its hold (the import's persist step) gets it at once; the lock
        /// is released with the outer hold.
        /// </summary>
        public Task<IDisposable> AcquireDisposableLockAsync(string name, params object[] args)
        {
            var held = currentHold.Value;
            if (held != null && held.Handle != null && !held.Released)
                return Task.FromResult<IDisposable>(new Hold { Released = true });
            var hold = new Hold();
            currentHold.Value = hold;
            return TakeAsync(hold);
        }

        private readonly System.Threading.AsyncLocal<Hold> currentHold = new System.Threading.AsyncLocal<Hold>();

        private async Task<IDisposable> TakeAsync(Hold hold)
        {
            hold.Handle = await storeLock.LockAsync();
            return hold;
        }

        private sealed class Hold : IDisposable
        {
            public IDisposable Handle;
            public bool Released;

            public void Dispose()
            {
                if (Released)
                    return;
                Released = true;
                Handle.Dispose();
            }
        }
    }

    /// <summary>
    /// The aggregation buckets of a store: one for each whole period of the bucket size that holds
    /// sample sets, with each host's figures over it once it is aggregated.
    /// </summary>
    public class AggregateCache
    {
        private readonly DataRegistry registry;
        private readonly Func<TimeSpan> bucketSize;
        private readonly System.Collections.Concurrent.ConcurrentDictionary<(DateTime, TimeSpan), AggregateBucket> buckets = new System.Collections.Concurrent.ConcurrentDictionary<(DateTime, TimeSpan), AggregateBucket>();

        public AggregateCache(DataRegistry registry, Func<TimeSpan> bucketSize)
        {
            this.registry = registry;
            this.bucketSize = bucketSize;
        }

        public bool CachesAggregations => true;

        /// <summary>The buckets whose whole period lies in the range and holds sample sets, oldest first.</summary>
        public IEnumerable<AggregateBucket> GetRange(DateTime from, DateTime to)
        {
            var size = bucketSize();
            return registry.CachedSamples.GetRange(from, to).Select(s => s.SampleTime.FloorToWholePeriod(size)).Distinct()
                .Select(start => buckets.GetOrAdd((start, size), key => new AggregateBucket { Start = start, End = start + size }))
                .Where(bucket => bucket.Start >= from && bucket.End.AddTicks(-1) <= to).ToList();
        }

        /// <summary>The host's figures of each aggregated bucket in the range, oldest first.</summary>
        public Task<List<SessionItem>> GetItemsAsync(string hostKey, DateTime from, DateTime to, System.Threading.CancellationToken cancelToken)
        {
            return Task.FromResult(GetRange(from, to).Select(bucket => bucket.Hosts.TryGetValue(hostKey, out var record) ? record : null)
                .Where(record => record != null).ToList<SessionItem>());
        }
    }

    /// <summary>Sums sample sets into the ping figures of one host, and the store's buckets into the cache.</summary>
    public class Aggregator
    {
        private readonly DataRegistry registry;

        public Aggregator(DataRegistry registry, Func<TimeSpan> bucketSize)
        {
            this.registry = registry;
            Cache = new AggregateCache(registry, bucketSize);
        }

        public AggregateCache Cache { get; }

        /// <summary>Sums the bucket's sample sets for each host; the bucket is final once a later sample set is in the store.</summary>
        public Task EnsureAggregatedAsync(AggregateBucket bucket)
        {
            var samples = registry.CachedSamples.GetRange(bucket.Start, bucket.End.AddTicks(-1));
            foreach (var host in registry.HostRegistry.GetHosts())
                bucket.Hosts[host.HostKey] = Aggregate(samples, host, bucket.Start);
            bucket.IsValid = true;
            bucket.IsFinal = registry.CachedSamples.Last()?.SampleTime >= bucket.End;
            return Task.CompletedTask;
        }

        public PingSampleRecord Aggregate(IEnumerable<SampleSetRecord> samples, App.Remoting.HostRecord host, DateTime start)
        {
            var record = new PingSampleRecord { Start = start, End = start };
            double sum = 0, sumOfSquares = 0;
            foreach (var sample in samples)
            {
                if (sample.SampleTime > record.End)
                    record.End = sample.SampleTime;
                if (!sample.TryGetReplyTime(host, out var replyTime))
                    continue;
                record.TotalCount++;
                if (replyTime < 0)
                {
                    record.TotalNotDone++;
                    continue;
                }
                record.Count++;
                sum += replyTime;
                sumOfSquares += replyTime * replyTime;
                if (record.ReplyTimeMinimum < 0 || replyTime < record.ReplyTimeMinimum)
                    record.ReplyTimeMinimum = replyTime;
                if (replyTime > record.ReplyTimeMaximum)
                    record.ReplyTimeMaximum = replyTime;
            }
            record.ReplyTimeAverage = record.Count > 0 ? (float)(sum / record.Count) : -1;
            record.ReplyTimeAverage2 = record.Count > 0 ? (float)(sumOfSquares / record.Count) : -1;
            return record;
        }
    }

    public interface IDateTimeRange
    {
        DateTime Start { get; }
        DateTime End { get; }
    }

    public class DateTimeRange : IDateTimeRange
    {
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
    }
}
