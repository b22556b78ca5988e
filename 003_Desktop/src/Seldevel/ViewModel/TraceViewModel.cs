using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using App.Events;
using App.Remoting;
using Charts;
using Core;
using Desktop;
using Seldevel.Controller;
using Seldevel.Model;
using Seldevel.Persistence;
using Seldevel.Settings;

namespace Seldevel.ViewModel
{
    /// <summary>
    /// A trace window's model over the ping server and the collector it shows: while a collector
    /// is loaded its route and statistics over the focused range are read each refresh interval
    /// and published to the grid, and its events are passed on to the window.
    /// </summary>
    public class TraceViewModel : ChartViewModel
    {
        private readonly MagHubRemoteService pingServer;
        private readonly EditionProvider editionProvider;
        private readonly DisplaySettings displaySettings;
        private readonly DnsResolver resolver;
        private readonly SettingStorage storage;
        private CancellationTokenSource refreshing;
        private string configurationId;
        private SessionPersistenceMode? persistenceMode;
        private int updateId;

        public TraceViewModel(MagHubRemoteService pingServer, EditionProvider editionProvider, DisplaySettings displaySettings, DnsResolver resolver, SettingStorage storage, Action<long> onTimeChanged)
            : base(GridType.Trace)
        {
            this.pingServer = pingServer;
            this.editionProvider = editionProvider;
            this.displaySettings = displaySettings;
            this.resolver = resolver;
            this.storage = storage;
            TimeGraph.TimeChanged += time => onTimeChanged?.Invoke(time);
        }

        public event TraceIntervalChangedHandler TraceIntervalChanged;
        public event ConfigurationChangedHandler ConfigurationChanged;
        public event CollectorStatusHandler CollectorStatusChanged;
        public event Action<SessionPersistenceMode> PersistenceModeChanged;
        public event Action<string> NoticeRequested;
        public event Action<ITargetHostChangedArgs> TargetHostChanged;

        public HostCollector Collector { get; private set; }
        public TimeSpan RefreshInterval { get; private set; } = TimeSpan.FromMilliseconds(2500);
        /// <summary>The focused end time the user chose, in Unix time; 0 follows the live end.</summary>
        public long FocusTime { get; private set; }

        public bool HasTarget => Collector != null;
        public bool HasSession => Collector != null && !Collector.IsClosed;
        public bool IsTargetAlive => HasSession && Collector.TargetHost != null;
        public IHost TargetHost => Collector?.TargetHost;
        public string TargetName => Collector?.CollectorName;
        public string TargetDescription => Collector?.GetOriginalTargetWithAlias();
        public TimeSpan? TargetPeriod => Collector?.TraceInterval;
        public string SessionId => Collector?.Session?.SessionID ?? Collector?.CollectorID;
        public TimeSpan TraceDuration => TimeGraph.DataStart == DateTime.MinValue ? TimeSpan.Zero : TimeGraph.DataEnd - TimeGraph.DataStart;
        public string ConfigurationId => Collector?.ConfigurationID ?? configurationId;
        public string ConfigurationName => storage.GetServerConfiguration(ConfigurationId).Name;
        public ClientConfiguration Configuration => new ClientConfiguration(storage.GetServerConfiguration(ConfigurationId), displaySettings);

        public bool IsTargetHost(IHost host) => host != null && TargetHost != null && host.HostID == TargetHost.HostID;

        public IHost GetHostByHostID(int hostId) => Collector?.GetHost(hostId);

        public CollectorStatus GetCollectorStatus() => Collector?.Status ?? CollectorStatus.Uninitialized;

        public SessionPersistenceMode? GetProfileMode() => persistenceMode;

        public async Task<SessionPersistenceMode?> GetPersistenceModeAsync()
        {
            if (Collector == null)
                return null;
            return persistenceMode = await Collector.GetPersistenceModeAsync();
        }

        public async Task SetPersistenceModeAsync(SessionPersistenceMode mode)
        {
            if (Collector == null)
                return;
            await Collector.SetPersistenceModeAsync(mode);
            persistenceMode = mode;
            PersistenceModeChanged?.Invoke(mode);
        }

        /// <summary>The window's interval for the trace it starts; a collector it shows keeps its own.</summary>
        public Task SetTraceIntervalAsync(TimeSpan interval)
        {
            if (interval > TimeSpan.Zero && Collector == null)
                RefreshInterval = interval;
            return Task.CompletedTask;
        }

        public async Task ApplyConfigurationAsync(string id)
        {
            configurationId = id;
            if (Collector != null)
                await Collector.ApplySettingsAsync(id);
        }

        public void SetFocusTime(long time)
        {
            FocusTime = time;
            _ = RefreshAsync();
        }

        /// <summary>Shows the collector in this model, in place of the one shown before.</summary>
        public async Task LoadCollectorAsync(ICollector collector)
        {
            Detach();
            Collector = (HostCollector)collector;
            if (Collector == null)
                return;
            Collector.StatusChanged += OnStatusChanged;
            Collector.TraceIntervalChanged += OnTraceIntervalChanged;
            Collector.ConfigurationChanged += OnConfigurationChanged;
            Collector.CollectorException += OnCollectorException;
            RefreshInterval = await Collector.GetTraceIntervalAsync();
            await GetPersistenceModeAsync();
            if (Collector.Status == CollectorStatus.Running)
                StartRefreshing();
            else
                await RefreshAsync();
        }

        /// <summary>The target joins the time graph, and the window hears of it.</summary>
        public Task ConfigureTargetAsync()
        {
            if (TargetHost != null)
            {
                Chart.AddRow(TargetHost);
                TargetHostChanged?.Invoke(new TargetHostChangedArgs { TargetHost = TargetHost });
            }
            return Task.CompletedTask;
        }

        public async Task ResumeAsync()
        {
            if (Collector == null)
                return;
            await Collector.StartAsync();
            StartRefreshing();
        }

        /// <summary>Stops collecting: paused (the session stays, to resume) or closed.</summary>
        public async Task StopAsync(bool pause)
        {
            HostCollector collector = Collector;
            refreshing?.Cancel();
            if (collector == null || collector.IsClosed)
                return;
            if (pause)
            {
                if (collector.Status == CollectorStatus.Running)
                    await collector.PauseAsync();
                return;
            }
            Detach();
            Collector = collector;
            await collector.CloseAsync(false);
        }

        public IDateTimeRange GetTimeRange() => new DateTimeRange { Start = TimeGraph.DataStart, End = TimeGraph.DataEnd };

        public override Task<IDateTimeRange> GetTimeRangeAsync() => Task.FromResult(GetTimeRange());

        public ChartRenderState CreateRenderState() => new ChartRenderState(this, GetColumns(), Grid.Rows.Values, GetTimeRange());

        /// <summary>Writes the session file: at most maxSampleSets sample sets (-1 all) of the range (all when start is default).</summary>
        public async Task SaveStreamAsync(Stream stream, int maxSampleSets, DateTime start, DateTime end)
        {
            byte[] data = await pingServer.SavePP2Async(Collector.CollectorID, start, end, maxSampleSets, editionProvider.GetCurrent().GetLicense().EffectiveMode);
            await stream.WriteAsync(data, 0, data.Length);
        }

        /// <summary>Writes the session file with its settings and route but no sample sets.</summary>
        public Task SaveStreamAsync(Stream stream) => SaveStreamAsync(stream, 0, default, default);

        public async Task ExportAsync(Stream stream, ExportDialog.ExportMode mode, ExportDialog.ExportFormat format, long startTicks, long endTicks)
        {
            var range = new DateRange();
            range.SetStartTicks(startTicks);
            range.SetEndTicks(endTicks);
            string timeFormat = format == ExportDialog.ExportFormat.Universal ? "u" : "G";
            try
            {
                await pingServer.SaveCsvAsync(Collector.CollectorID, stream, mode == ExportDialog.ExportMode.WithHeader, timeFormat, range);
            }
            finally
            {
                await stream.DisposeAsync();
            }
        }

        public override void Dispose()
        {
            refreshing?.Cancel();
            Detach();
        }

        private void Detach()
        {
            if (Collector == null)
                return;
            Collector.StatusChanged -= OnStatusChanged;
            Collector.TraceIntervalChanged -= OnTraceIntervalChanged;
            Collector.ConfigurationChanged -= OnConfigurationChanged;
            Collector.CollectorException -= OnCollectorException;
            Collector = null;
            Grid.Clear();
            Chart.Clear();
        }

        private async Task OnStatusChanged(ICollectorStatusEventArgs e)
        {
            if (e.NewStatus == CollectorStatus.Running)
                StartRefreshing();
            else
                refreshing?.Cancel();
            if (CollectorStatusChanged != null)
                await CollectorStatusChanged(e);
        }

        private async Task OnTraceIntervalChanged(ITraceIntervalChangedArgs e)
        {
            RefreshInterval = e.Interval;
            if (TraceIntervalChanged != null)
                await TraceIntervalChanged(e);
        }

        private async Task OnConfigurationChanged(IConfigurationChangedArgs e)
        {
            configurationId = e.ConfigurationID;
            if (ConfigurationChanged != null)
                await ConfigurationChanged(e);
        }

        private void OnCollectorException(Exception ex) => NoticeRequested?.Invoke(ex.Message);

        private void StartRefreshing()
        {
            refreshing?.Cancel();
            var cancel = refreshing = new CancellationTokenSource();
            _ = Task.Run(async () =>
            {
                while (!cancel.IsCancellationRequested)
                {
                    try
                    {
                        await RefreshAsync();
                        await Task.Delay(RefreshInterval, cancel.Token);
                    }
                    catch (OperationCanceledException)
                    {
                    }
                    catch (Exception ex)
                    {
                        NoticeRequested?.Invoke(ex.Message);
                        await Task.Delay(RefreshInterval);
                    }
                }
            });
        }

        /// <summary>
        /// Reads the route and each host's statistics over the focus period ending at the focused
        /// time (now while following the live end) and publishes them as the grid's rows.
        /// </summary>
        private async Task RefreshAsync()
        {
            HostCollector collector = Collector;
            if (collector == null)
                return;
            DateTimeRange data = await collector.GetDataTemporalsAsync();
            IHost[] hosts = collector.GetRouteHosts();
            if (hosts.Length == 0 && collector.TargetHost != null)
                hosts = new[] { collector.TargetHost };
            DateTime end = TimeGraph.FocusMode == TimeGraphModel.TimeGraphFocusMode.SpecificDuration && FocusTime > 0
                ? DateTimeOffset.FromUnixTimeSeconds(FocusTime).UtcDateTime
                : DateTime.UtcNow;
            TimeSpan period = TimeGraph.FocusPeriod > TimeSpan.Zero ? TimeGraph.FocusPeriod : displaySettings.FocusPeriod;
            IRouteHostStats stats = await collector.GetTraceStatsByHostIDsAsync(hosts.Select(h => h.HostID).ToArray(), end - period, end, null);
            var rows = new Dictionary<int, TraceGraphRow>();
            for (int i = 0; i < hosts.Length; i++)
                rows[hosts[i].HostID] = new TraceGraphRow(hosts[i], stats.Stats[i]);
            if (collector != Collector)
                return;
            Grid.Publish(Interlocked.Increment(ref updateId), rows, 1f, false);
            if (data != null && data.Start != default)
            {
                TimeGraph.SetDataRange(data.Start, data.End);
                if (!Chart.HasData)
                    Chart.SetHasData(true);
            }
        }
    }
}
