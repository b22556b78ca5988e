using System;
using System.Linq;
using System.Threading.Tasks;
using App.Remoting;
using Seldevel.Controller;
using Seldevel.Licensing;
using Seldevel.Model;
using Seldevel.Persistence;
using Seldevel.Settings;

namespace App.Sessions
{
    /// <summary>A view model that reports the exceptions of its background work to a handler.</summary>
    public interface IExceptionReporting
    {
        void SetExceptionHandler(Action<Exception> handler);
    }

    /// <summary>The time window of a trace view: the statistics' focus, the time graph's span and their ends.</summary>
    public class TimeWindow
    {
        public TimeSpan FocusPeriod { get; private set; }
        public TimeSpan GraphPeriod { get; private set; }
        public TimeSpan SliderPeriod { get; private set; }
        public DateTime GraphEnd { get; private set; }
        public DateTime FocusEnd { get; private set; }
        public DateTime DataStart { get; private set; }

        public void SetFocusPeriod(TimeSpan focusPeriod) => FocusPeriod = focusPeriod;
        public void SetGraphPeriod(TimeSpan graphPeriod) => GraphPeriod = graphPeriod;
        public void SetSliderPeriod(TimeSpan sliderPeriod) => SliderPeriod = sliderPeriod;
        public void SetGraphEnd(DateTime graphEnd) => GraphEnd = graphEnd;
        public void SetFocusEnd(DateTime focusEnd) => FocusEnd = focusEnd;
        public void SetDataStart(DateTime dataStart) => DataStart = dataStart;
    }

    /// <summary>
    /// A trace view model without a window: it opens a session of the ping server and makes the
    /// session's time graph (HostTimeGraph) and trace graph (RouteTraceGraph) for an image.
    /// </summary>
    public class TraceImageViewModel : IExceptionReporting
    {
        readonly IPingServer _pingServer;
        readonly Action<Action, string> _dispatch;
        Action<Exception> _exceptionHandler;
        DateTimeRange _dataRange;

        public TraceImageViewModel(IPingServer pingServer, ILicenseService licenseService, DisplaySettings displaySettings, GeneralSettings generalSettings, ColumnDefs config, Action<Action, string> dispatch)
        {
            _pingServer = pingServer;
            LicenseService = licenseService;
            DisplaySettings = displaySettings;
            Config = config;
            _dispatch = dispatch;
            TimeWindow.SetFocusPeriod(displaySettings.FocusPeriod);
            TimeWindow.SetGraphPeriod(displaySettings.GraphPeriod);
        }

        public ILicenseService LicenseService { get; }
        public DisplaySettings DisplaySettings { get; }
        public ColumnDefs Config { get; }
        public ICollector Collector { get; private set; }
        public TimeWindow TimeWindow { get; } = new TimeWindow();

        void IExceptionReporting.SetExceptionHandler(Action<Exception> handler) => _exceptionHandler = handler;

        internal void ReportException(Exception e) => _dispatch(() => _exceptionHandler?.Invoke(e), nameof(ReportException));

        /// <summary>Opens the collector's session and reads the range of its data.</summary>
        public async Task OpenAsync(ICollector collector)
        {
            Collector = collector;
            _dataRange = await collector.GetDataTemporalsAsync();
        }

        /// <summary>The range of the session's data.</summary>
        public DateTimeRange GetDataRange() => _dataRange;

        /// <summary>The stored session shown.</summary>
        public ISessionSnapshot GetSession() => (Collector as HostCollector)?.Session;

        /// <summary>The time graph of one host.</summary>
        public Task<HostTimeGraph> GetTimeGraphAsync(IHost host) => Task.FromResult(new HostTimeGraph(this, host));

        /// <summary>The trace graph of the route.</summary>
        public RouteTraceGraph GetTraceGraph() => new RouteTraceGraph(this);

        internal int[] StatDefIds() => Config.AllStatDefs.Defs.Select(d => d.ID).ToArray();
    }
}
