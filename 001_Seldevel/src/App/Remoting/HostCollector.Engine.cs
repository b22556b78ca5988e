using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using App.Events;
using TraceTargets;
using Core;
using MagHubShared.Messaging.Messages.MagnetoMessages;
using Progress;
using Remoting;
using Seldevel.Controller;
using Seldevel.Model;
using Seldevel.Persistence;
using Seldevel.Settings;

namespace App.Remoting
{
    /// <summary>
    /// The collector's engine: it finds the route to the target with TTL-limited echo requests,
    /// then pings every hop on the trace interval and keeps each round as a sample set.
    /// </summary>
    public partial class HostCollector : RemotableService, ICollector
    {
        /// <summary>Progress of a sample upload is reported every this many items.</summary>
        private const int ProgressReportStep = 50;
        private const int MaxPingTimeoutMs = 1000;
        private static readonly byte[] PingBuffer = new byte[32];

        private readonly SettingStorage _SettingStorage;
        private readonly CollectorMode _Mode;
        private readonly EngineSettings _EngineSettings = new EngineSettings();
        private readonly StatSettings _StatSettings = new StatSettings();
        private readonly BufferBlock<IMagnetoMessageForSession> _MagnetoMessages = new BufferBlock<IMagnetoMessageForSession>();
        private readonly ConcurrentDictionary<int, bool> _HostsWithAlert = new ConcurrentDictionary<int, bool>();
        private readonly SampleSetUploader _SampleUploader = new SampleSetUploader();
        private readonly SemaphoreSlim _Wake = new SemaphoreSlim(0);
        private readonly object _RunSync = new object();
        private List<(HostRecord Host, ushort Ttl)> _Route = new List<(HostRecord, ushort)>();
        private bool _RouteDirty = true;
        private CancellationTokenSource _RunCancel;
        private Task _RunTask = Task.CompletedTask;
        private TimeSpan _TraceInterval;
        private HostRecord _TargetHost;
        private string _TargetName;
        private bool _NeedsUpload;

        /// <summary>Runs once the collector has its hosts, before the first start.</summary>
        internal Func<HostCollector, HostRegistry, Task> InitializationHandler;

        public HostCollector(SettingStorage settingStorage, DnsResolver dnsResolver, CollectorMode mode, string collectorId,
            long sessionId, string magnetoUniqueId, string sentinelUniqueId, long sentinelId)
        {
            _SettingStorage = settingStorage;
            DnsResolver = dnsResolver;
            _Mode = mode;
            CollectorID = collectorId;
            CollectorName = collectorId;
            SessionID = sessionId;
            MagnetoUniqueID = magnetoUniqueId;
            SentinelUniqueID = sentinelUniqueId;
            SentinelID = sentinelId;
            HostRegistry = new HostRegistry();
            DataRegistry = new DataRegistry(HostRegistry);
            Aggregator = new Aggregator(DataRegistry, () => _EngineSettings.AggregationBucketSize);
            LocalHost = new HostRecord(0, Dns.GetHostName(), IPAddress.Loopback, null);
            DataStartDate = DateTime.UtcNow;
            DataEndDate = DataStartDate;
            _TraceInterval = _EngineSettings.TraceInterval;
        }

        public event ConfigurationChangedHandler ConfigurationChanged;
        public event TraceIntervalChangedHandler TraceIntervalChanged;
        public event CollectorStatusHandler StatusChanged;
        public event Action<Exception> CollectorException;

        public string CollectorID { get; }
        public string CollectorName { get; private set; }
        public long SessionID { get; }
        public long SentinelID { get; }
        public string MagnetoUniqueID { get; }
        public string SentinelUniqueID { get; }
        public string ConfigurationID { get; private set; }
        public CollectorStatus Status { get; private set; }
        public CollectorMode Mode => _Mode;
        public bool IsClosed => Status == CollectorStatus.Closed;
        public bool FinalHopOnly => _EngineSettings.FinalHopOnly;
        public ConnectionType ConnectionType => _Mode == CollectorMode.PersistAndStream ? ConnectionType.Cloud : ConnectionType.Local;
        public DnsResolver DnsResolver { get; }
        public HostRegistry HostRegistry { get; }
        public DataRegistry DataRegistry { get; }
        public Aggregator Aggregator { get; }
        public HostRecord LocalHost { get; }
        public IHost TargetHost => _TargetHost;
        public DateTime DataStartDate { get; private set; }
        public PingType DesignatedPingType => PingType.Find(_EngineSettings.PingTypeID);
        /// <summary>Raw samples are read for this many hours before the newest data.</summary>
        public int ShortAggregationHoursBuffer => 24;
        public TimeSpan TraceInterval => _TraceInterval;

        public CollectorState GetState()
        {
            switch (Status)
            {
                case CollectorStatus.Running:
                    return CollectorState.Running;
                case CollectorStatus.Closed:
                    return CollectorState.Stopped;
                default:
                    return CollectorState.Paused;
            }
        }

        public IHost GetHost(int hostId) => hostId == LocalHost.HostID ? LocalHost : HostRegistry.GetHostByHostID(hostId);

        public IHost[] GetRouteHosts()
        {
            lock (_RunSync)
                return _Route.Select(hop => (IHost)hop.Host).ToArray();
        }

        public void SetDisplayName(string name) => CollectorName = name;

        /// <summary>Adds stored sample sets to the store.</summary>
        public void AddSamples(IEnumerable<SampleSetRecord> samples)
        {
            foreach (var sample in samples)
                DataRegistry.CachedSamples.Add(sample);
            var first = DataRegistry.CachedSamples.First();
            if (first != null && first.SampleTime < DataStartDate)
                DataStartDate = first.SampleTime;
        }

        /// <summary>The target host.</summary>
        public HostRecord GetTargetHost() => _TargetHost;

        /// <summary>The key of the stored session this collector writes to.</summary>
        public string SessionKey { get; private set; }

        public void SetSessionKey(string sessionKey) => SessionKey = sessionKey;

        public SessionData Session { get; private set; }

        /// <summary>Joins the stored session; its configuration applies to the collector, which keeps the interval it was given.</summary>
        public async Task AttachSessionAsync(SessionData session)
        {
            Session = session;
            if (!string.IsNullOrEmpty(session.ConfigID) && session.ConfigID != ConfigurationID)
            {
                var interval = _TraceInterval;
                await ApplySettingsAsync(session.ConfigID);
                await SetTraceIntervalAsync(interval);
            }
        }

        public Task<TimeSpan> GetTraceIntervalAsync() => Task.FromResult(_TraceInterval);

        /// <summary>Sets the interval without telling anyone; the running loop takes it on its next round.</summary>
        public void SetTraceInterval(TimeSpan interval) => _TraceInterval = interval;

        /// <summary>Wakes the ping loop so a changed interval or route applies at once.</summary>
        private void RestartTimer()
        {
            if (_Wake.CurrentCount == 0)
                _Wake.Release();
        }

        public Task SetFinalHopOnlyAsync(bool finalHopOnly)
        {
            _EngineSettings.FinalHopOnly = finalHopOnly;
            return AdjustRouteAsync(!finalHopOnly, null);
        }

        /// <summary>
        /// Sets the target: its address (looked up from the host name when none is given) and
        /// the name it is shown under.
        /// </summary>
        public async Task SetTargetAsync(string hostName, IPAddress address, string targetName)
        {
            var target = TargetDescriptor.Parse(hostName, false);
            if (address == null && !IPAddress.TryParse(target.Host, out address))
                address = await DnsResolver.ResolveAddressAsync(target.Host);
            _TargetHost = HostRegistry.GetOrAdd(address, IPAddress.TryParse(target.Host, out _) ? null : target.Host);
            _TargetName = string.IsNullOrEmpty(targetName) ? hostName : targetName;
            if (!string.IsNullOrEmpty(target.Alias))
                await HostRegistry.SetAliasNameAsync(_TargetHost, target.Alias);
            CollectorName = _TargetName;
            await AdjustRouteAsync(!_EngineSettings.FinalHopOnly, null);
        }

        /// <summary>
        /// Marks the route to be traced again on the next round, to all hops or to the target
        /// only, and to a new target address when one is given.
        /// </summary>
        public Task AdjustRouteAsync(bool allHops, IPAddress newTarget)
        {
            _EngineSettings.FinalHopOnly = !allHops;
            if (newTarget != null)
                _TargetHost = HostRegistry.GetOrAdd(newTarget, null);
            _RouteDirty = true;
            RestartTimer();
            return Task.CompletedTask;
        }

        public Task RenameHostAsync(int hostId, string name)
        {
            if (GetHost(hostId) is HostRecord host)
                HostRegistry.SetHostName(host, name);
            return Task.CompletedTask;
        }

        public bool HostHasAlert(int hostId) => _HostsWithAlert.ContainsKey(hostId);

        public Task<string> GetSentinelNameAsync() => Task.FromResult(SentinelUniqueID);

        public ServerConfiguration GetServerConfiguration() => _SettingStorage.GetServerConfiguration(ConfigurationID);

        public Task<string> GetConfigurationNameAsync() => Task.FromResult(GetServerConfiguration().Name);

        public Task<DateTimeRange> GetDataTemporalsAsync()
        {
            var first = DataRegistry.CachedSamples.First();
            var last = DataRegistry.CachedSamples.Last();
            return Task.FromResult(new DateTimeRange
            {
                Start = first?.SampleTime ?? DataStartDate,
                End = last?.SampleTime ?? DataEndDate
            });
        }

        /// <summary>The samples of this collector stay in memory, so every range is loaded.</summary>
        private Task EnsureSampleRangeLoadedAsync(DateTime from, DateTime to, int firstHost, int lastHost, CancellationToken cancelToken)
        {
            cancelToken.ThrowIfCancellationRequested();
            return Task.CompletedTask;
        }

        private Task<AggregateCache> GetSessionAsync() => Task.FromResult(Aggregator.Cache);

        /// <summary>
        /// The statistics of the given hosts over a time range; statDefIds chooses the statistics
        /// (null for all).
        /// </summary>
        public async Task<IRouteHostStats> GetTraceStatsByHostIDsAsync(int[] hostIds, DateTime start, DateTime end, int[] statDefIds, CancellationToken cancelToken = default)
        {
            _StatSettings.HostStats = statDefIds == null || statDefIds.Length == 0
                ? HostStatDefList.All
                : HostStatDefList.All.Where(d => statDefIds.Contains(d.ID)).ToArray();
            return await GetRouteHostStatsAsync(start, end, cancelToken, hostIds);
        }

        public async Task StartAsync()
        {
            if (Status == CollectorStatus.Closed)
                throw new InvalidOperationException(CollectorID);
            lock (_RunSync)
            {
                if (Status == CollectorStatus.Running)
                    return;
                _RunCancel = new CancellationTokenSource();
                var token = _RunCancel.Token;
                _RunTask = Task.Run(() => RunAsync(token));
            }
            await InvokeInitializationHandlerAsync();
            await SetStatusAsync(CollectorStatus.Running);
        }

        public async Task PauseAsync()
        {
            if (Status != CollectorStatus.Running)
                return;
            await StopLoopAsync();
            await SetStatusAsync(CollectorStatus.Paused);
        }

        public async Task CloseAsync(bool deleteSession)
        {
            if (Status == CollectorStatus.Closed)
                return;
            await StopLoopAsync();
            // An ad-hoc session is not kept once it closes; a kept one takes what the collector holds.
            if (deleteSession || Session?.PersistenceMode == SessionPersistenceMode.AdHoc)
                GetHistory().Discard();
            else if (Session != null)
                await Session.SaveAsync(DataRegistry, HostRegistry, false);
            await SetStatusAsync(CollectorStatus.Closed);
            await OnClosedAsync();
        }

        /// <summary>Sets the status without running the loop (a loaded or imported collector).</summary>
        public void SetStatus(CollectorStatus status) => Status = status;

        /// <summary>This Magneto session's state for the Cloud Connect page: its data ends at lastDataTime.</summary>
        public Task<ICloudConnectSessionInfo> GetCloudConnectSessionInfoAsync(DateTime lastDataTime)
        {
            return Task.FromResult<ICloudConnectSessionInfo>(new CloudConnectSessionInfo { SessionUniqueID = CollectorID, SentinelID = SentinelID, LastDataTime = lastDataTime });
        }

        private async Task StopLoopAsync()
        {
            Task running;
            lock (_RunSync)
            {
                _RunCancel?.Cancel();
                running = _RunTask;
            }
            try
            {
                await running;
            }
            catch (OperationCanceledException)
            {
            }
        }

        private async Task SetStatusAsync(CollectorStatus status)
        {
            var old = Status;
            Status = status;
            if (old != status && StatusChanged != null)
                await StatusChanged(new CollectorStatusEventArgs { CollectorID = CollectorID, OldStatus = old, NewStatus = status });
        }

        private async Task RunAsync(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                var started = DateTime.UtcNow;
                try
                {
                    // A cloud session's samples come from its agent through the hub, not from pings here.
                    if (_TargetHost != null && ConnectionType == ConnectionType.Local)
                    {
                        if (_RouteDirty)
                            await DiscoverRouteAsync(token);
                        await PingRouteAsync(token);
                    }
                }
                catch (OperationCanceledException)
                {
                    return;
                }
                catch (Exception ex)
                {
                    CollectorException?.Invoke(ex);
                }

                var wait = _TraceInterval - (DateTime.UtcNow - started);
                try
                {
                    await _Wake.WaitAsync(wait > TimeSpan.Zero ? wait : TimeSpan.Zero, token);
                }
                catch (OperationCanceledException)
                {
                    return;
                }
            }
        }

        private int PingTimeoutMs => (int)Math.Max(1, Math.Min(MaxPingTimeoutMs, _TraceInterval.TotalMilliseconds));

        /// <summary>
        /// Sends echo requests with TTL 1, 2, ... until the target answers; each hop that reports
        /// the TTL expired joins the route at its TTL. A hop that does not answer is left out.
        /// </summary>
        private async Task DiscoverRouteAsync(CancellationToken token)
        {
            _RouteDirty = false;
            var target = _TargetHost;
            var route = new List<(HostRecord, ushort)>();
            ushort targetTtl = (ushort)_EngineSettings.MaxHops;
            using (var ping = new Ping())
            {
                for (ushort ttl = 1; ttl <= _EngineSettings.MaxHops; ttl++)
                {
                    token.ThrowIfCancellationRequested();
                    var reply = await ping.SendPingAsync(target.IPAddress, PingTimeoutMs, PingBuffer, new PingOptions(ttl, true));
                    if (reply.Status == IPStatus.Success)
                    {
                        targetTtl = ttl;
                        break;
                    }
                    if ((reply.Status == IPStatus.TtlExpired || reply.Status == IPStatus.TimeExceeded) && reply.Address != null
                        && !reply.Address.Equals(target.IPAddress))
                    {
                        var hop = HostRegistry.GetOrAdd(reply.Address, null);
                        route.Add((hop, ttl));
                        HostRegistry.BeginResolveDnsName(DnsResolver, hop);
                    }
                }
            }
            if (_EngineSettings.FinalHopOnly)
                route.Clear();
            route.Add((target, targetTtl));
            lock (_RunSync)
                _Route = route;
        }

        /// <summary>Pings every hop of the route at once and keeps the round as one sample set, with the route (numbered 1) and interval.</summary>
        private async Task PingRouteAsync(CancellationToken token)
        {
            List<(HostRecord Host, ushort Ttl)> route;
            lock (_RunSync)
                route = _Route;
            var sample = new SampleSetRecord(DataRegistry.CachedSamples.Count == 0, DateTime.UtcNow, _TraceInterval, new RouteRecord(route.Select(hop => hop.Host).ToArray()) { ObjectID = 1 });
            var replies = await Task.WhenAll(route.Select(async hop =>
            {
                try
                {
                    using (var ping = new Ping())
                    {
                        var reply = await ping.SendPingAsync(hop.Host.IPAddress, PingTimeoutMs, PingBuffer);
                        return reply.Status == IPStatus.Success ? (float)reply.RoundtripTime : -1f;
                    }
                }
                catch (PingException)
                {
                    return -1f;
                }
            }));
            token.ThrowIfCancellationRequested();
            for (int index = 0; index < route.Count; index++)
            {
                sample.ReplyTimes[route[index].Host.HostID] = replies[index];
                sample.Hops.Add(route[index].Host.HostID, route[index].Ttl);
            }
            using (await DataRegistry.AcquireDisposableLockAsync(nameof(PingRouteAsync), CollectorID))
            {
                DataRegistry.CachedSamples.Add(sample);
            }
            _NeedsUpload = true;
            NewDataAvailable.Post(true);
        }

        private ProgressInfo CreateUploadProgress(string sentinelId) => new ProgressInfo(Transport);

        private void SetNeedsUpload(bool needsUpload) => _NeedsUpload = needsUpload;

        private void OnUploadFaulted(Exception ex) => CollectorException?.Invoke(ex);

        /// <summary>Builds the aggregation buckets of the stored samples, then tells the progress it is done.</summary>
        public async Task ProcessSampleSetAggregationAsync(ProgressInfo progress)
        {
            foreach (var bucket in Aggregator.Cache.GetRange(DataStartDate, DataRegistry.UtcNow))
                await Aggregator.EnsureAggregatedAsync(bucket);
            progress?.UpdateProgress(100f, null);
        }

        /// <summary>The statistics a request asks for.</summary>
        private sealed class StatSettings
        {
            public IHostStatDef[] HostStats = HostStatDefList.All;
        }

        /// <summary>Hands the stored sample sets one by one to its listeners.</summary>
        private sealed class SampleSetUploader
        {
            private Func<SampleSetRecord, Task> itemProcessed;
            private Action<Exception> faulted;
            private List<SampleSetRecord> pending = new List<SampleSetRecord>();

            public void AddItemProcessed(Func<SampleSetRecord, Task> handler) => itemProcessed += handler;
            public void RemoveItemProcessed(Func<SampleSetRecord, Task> handler) => itemProcessed -= handler;
            public void AddFaulted(Action<Exception> handler) => faulted += handler;
            public void RemoveFaulted(Action<Exception> handler) => faulted -= handler;

            /// <summary>Takes the sample sets to hand on: all of them, or those newer than the last upload.</summary>
            public Task PrepareAsync(DataRegistry store, HostRegistry hosts, bool all)
            {
                pending = store.CachedSamples.GetRange(DateTime.MinValue, DateTime.MaxValue);
                return Task.CompletedTask;
            }

            public async Task UploadAsync(DataRegistry store, HostRegistry hosts, ProgressInfo progress)
            {
                foreach (var sample in pending)
                {
                    if (progress.CancelTokenSource.IsCancellationRequested)
                        return;
                    try
                    {
                        if (itemProcessed != null)
                            await itemProcessed(sample);
                    }
                    catch (Exception ex)
                    {
                        faulted?.Invoke(ex);
                    }
                }
            }
        }
    }
}
