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
    public interface ae
    {
        void A(Action<Exception> handler);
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

        public void a(TimeSpan focusPeriod) => FocusPeriod = focusPeriod;
        public void B(TimeSpan graphPeriod) => GraphPeriod = graphPeriod;
        public void A(TimeSpan sliderPeriod) => SliderPeriod = sliderPeriod;
        public void B(DateTime graphEnd) => GraphEnd = graphEnd;
        public void A(DateTime focusEnd) => FocusEnd = focusEnd;
        public void a(DateTime dataStart) => DataStart = dataStart;
    }

    /// <summary>
    /// A trace view model without a window: it opens a session of the ping server and makes the
    /// session's time graph (ar) and trace graph (aU) for an image.
    /// </summary>
    public class EB : ae
    {
        readonly IPingServer _pingServer;
        readonly Action<Action, string> _dispatch;
        Action<Exception> _exceptionHandler;
        DateTimeRange _targetInfo;

        public EB(IPingServer pingServer, ILicenseService licenseService, DisplaySettings displaySettings, GeneralSettings generalSettings, ColumnDefs config, Action<Action, string> dispatch)
        {
            _pingServer = pingServer;
            LicenseService = licenseService;
            DisplaySettings = displaySettings;
            Config = config;
            _dispatch = dispatch;
            CG.a(displaySettings.FocusPeriod);
            CG.B(displaySettings.GraphPeriod);
        }

        public ILicenseService LicenseService { get; }
        public DisplaySettings DisplaySettings { get; }
        public ColumnDefs Config { get; }
        public ICollector Collector { get; private set; }
        public TimeWindow CG { get; } = new TimeWindow();

        void ae.A(Action<Exception> handler) => _exceptionHandler = handler;

        internal void ReportException(Exception e) => _dispatch(() => _exceptionHandler?.Invoke(e), nameof(ReportException));

        /// <summary>Opens the collector's session and reads the range of its data.</summary>
        public async Task A(ICollector collector)
        {
            Collector = collector;
            _targetInfo = await collector.GetDataTemporalsAsync();
        }

        /// <summary>The range of the session's data.</summary>
        public DateTimeRange O() => _targetInfo;

        /// <summary>The stored session shown.</summary>
        public ISessionSnapshot I() => (Collector as HostCollector)?.Session;

        /// <summary>The time graph of one host.</summary>
        public Task<ar> B(IHost host) => Task.FromResult(new ar(this, host));

        /// <summary>The trace graph of the route.</summary>
        public aU j() => new aU(this);

        internal int[] StatDefIds() => Config.AllStatDefs.Defs.Select(d => d.ID).ToArray();
    }
}
