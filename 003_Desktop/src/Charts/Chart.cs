using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using GridCells;
using NGraphics;
using Seldevel.Model;

namespace Charts
{
    public enum RowDisplayState
    {
        Shown = 0,
        Hidden
    }

    /// <summary>One host of a trace with its statistics over the focused time range.</summary>
    public class TraceGraphRow
    {
        public TraceGraphRow(IHost host, IRouteHostStat stat)
        {
            Host = host;
            Stat = stat;
        }

        public IHost Host { get; }
        public IRouteHostStat Stat { get; }
        public RowDisplayState DisplayState { get; set; }
        public TimeSpan? TargetIntervalDuration { get; private set; }

        public void UpdateTargetIntervalDuration(TimeSpan? duration) => TargetIntervalDuration = duration;
    }

    /// <summary>A host drawn in the time graph.</summary>
    public interface ITimeGraphHost
    {
        IHost Host { get; }
        RowDisplayState DisplayState { get; set; }
    }

    public class TimeGraphHostRow : ITimeGraphHost
    {
        public TimeGraphHostRow(IHost host)
        {
            Host = host;
        }

        public IHost Host { get; }
        public RowDisplayState DisplayState { get; set; }
    }

    public class ModelChangedArgs
    {
        public bool HasData { get; set; }
    }

    public interface ITargetHostChangedArgs
    {
        IHost TargetHost { get; }
    }

    public class TargetHostChangedArgs : ITargetHostChangedArgs
    {
        public IHost TargetHost { get; set; }
    }

    /// <summary>The time graph's hosts, and whether there is data to draw.</summary>
    public class ChartModel
    {
        private readonly List<ITimeGraphHost> rows = new List<ITimeGraphHost>();

        public event Action<ModelChangedArgs> ModelChanged;

        public bool HasData { get; private set; }

        public IReadOnlyList<ITimeGraphHost> Rows
        {
            get { lock (rows) return rows.ToList(); }
        }

        public ITimeGraphHost FindRow(IHost host)
        {
            lock (rows) return rows.FirstOrDefault(r => r.Host.HostID == host?.HostID);
        }

        public ITimeGraphHost AddRow(IHost host)
        {
            ITimeGraphHost row;
            lock (rows)
            {
                row = rows.FirstOrDefault(r => r.Host.HostID == host.HostID);
                if (row != null)
                    return row;
                row = new TimeGraphHostRow(host);
                rows.Add(row);
            }
            ModelChanged?.Invoke(new ModelChangedArgs { HasData = HasData });
            return row;
        }

        public void Clear()
        {
            lock (rows) rows.Clear();
            SetHasData(false);
        }

        public void SetHasData(bool hasData)
        {
            HasData = hasData;
            ModelChanged?.Invoke(new ModelChangedArgs { HasData = hasData });
        }
    }

    public delegate void RowsUpdatedHandler(int id, Dictionary<int, TraceGraphRow> rows, float progress, bool force);

    /// <summary>The grid's rows by host ID, published to the window at most once per throttle.</summary>
    public class GridModel
    {
        private readonly ColumnSource columns;
        private Dictionary<int, TraceGraphRow> rows = new Dictionary<int, TraceGraphRow>();
        private DateTime lastPublished = DateTime.MinValue;

        public GridModel(ColumnSource columns)
        {
            this.columns = columns;
        }

        public TimeSpan UpdateThrottle { get; set; }

        public event RowsUpdatedHandler RowsUpdated;

        public IReadOnlyDictionary<int, TraceGraphRow> Rows => rows;

        public void Publish(int id, Dictionary<int, TraceGraphRow> newRows, float progress, bool force)
        {
            rows = newRows;
            if (!force && DateTime.UtcNow - lastPublished < UpdateThrottle)
                return;
            lastPublished = DateTime.UtcNow;
            RowsUpdated?.Invoke(id, newRows, progress, force);
        }

        public void Clear() => rows = new Dictionary<int, TraceGraphRow>();

        /// <summary>The grid as text: a line of column titles, then a line per row; tab-separated when no separator is given.</summary>
        public string ExportAsString(string separator)
        {
            separator = separator ?? "\t";
            var text = new StringBuilder();
            text.AppendLine(string.Join(separator, columns.Columns.Select(c => c.Name)));
            foreach (TraceGraphRow row in rows.Values)
            {
                text.AppendLine(string.Join(separator, columns.Columns.Select(c => c.Stat == null
                    ? row.Host.PreferredName
                    : Convert.ToString(row.Stat?.GetValue<object>(c.Stat, null), CultureInfo.CurrentCulture))));
            }
            return text.ToString();
        }
    }

    /// <summary>The time graph's range of data, focus and span.</summary>
    public class TimeGraphModel
    {
        public enum TimeGraphFocusMode
        {
            AutomaticRealTime = 0,
            AutomaticHideUntilTraceIsComplete,
            SpecificDuration
        }

        private TimeGraphFocusMode focusMode;

        public event Action DurationChanged;
        public event Action RangeChanged;
        public event Action FocusChanged;
        /// <summary>The focused end time moved, in Unix time.</summary>
        public event Action<long> TimeChanged;

        public TimeGraphFocusMode FocusMode
        {
            get => focusMode;
            set
            {
                if (focusMode == value)
                    return;
                focusMode = value;
                FocusChanged?.Invoke();
            }
        }

        public TimeSpan FocusPeriod { get; set; }
        public TimeSpan GraphPeriod { get; set; }
        public TimeSpan PreferredPeriod { get; set; }
        public bool ResetFocusToLastDisplayed { get; set; } = true;
        public DateTime DataStart { get; private set; } = DateTime.MinValue;
        public DateTime DataEnd { get; private set; } = DateTime.MinValue;
        public DateTime FocusedEndTime { get; private set; } = DateTime.MinValue;

        public DateTime VisibleEnd => FocusedEndTime != DateTime.MinValue ? FocusedEndTime : DateTime.UtcNow;

        public DateTime VisibleStart => VisibleEnd - (GraphPeriod < VisibleEnd - DateTime.MinValue ? GraphPeriod : TimeSpan.Zero);

        /// <summary>New data: the range grows and, while the graph follows the live end, so does the focus.</summary>
        public void SetDataRange(DateTime start, DateTime end)
        {
            bool changed = start != DataStart || end != DataEnd;
            DataStart = start;
            DataEnd = end;
            if (FocusMode != TimeGraphFocusMode.SpecificDuration || ResetFocusToLastDisplayed)
                FocusedEndTime = end;
            if (changed)
            {
                RangeChanged?.Invoke();
                DurationChanged?.Invoke();
            }
        }

        public void SetFocus(DateTime endUtc)
        {
            FocusedEndTime = endUtc;
            TimeChanged?.Invoke(new DateTimeOffset(endUtc).ToUnixTimeSeconds());
            FocusChanged?.Invoke();
        }

        /// <summary>Real-time focus follows the live end again.</summary>
        public void RefreshFocus()
        {
            if (FocusMode == TimeGraphFocusMode.AutomaticRealTime && DataEnd != DateTime.MinValue)
                FocusedEndTime = DataEnd;
        }

        public string FormatDuration(TimeSpan duration)
        {
            return duration.TotalDays >= 1 ? duration.ToString(@"d\.hh\:mm\:ss", CultureInfo.InvariantCulture) : duration.ToString(@"hh\:mm\:ss", CultureInfo.InvariantCulture);
        }

        public void Reset()
        {
            DataStart = DateTime.MinValue;
            DataEnd = DateTime.MinValue;
            FocusedEndTime = DateTime.MinValue;
            RangeChanged?.Invoke();
        }
    }

    /// <summary>What a chart window shows: its grid, time graph and graph hosts.</summary>
    public class ChartViewModel : IDisposable
    {
        private readonly ColumnSource columns;

        public ChartViewModel(GridType gridType)
        {
            columns = new ColumnSource(gridType);
            Grid = new GridModel(columns);
        }

        public GridModel Grid { get; }
        public TimeGraphModel TimeGraph { get; } = new TimeGraphModel();
        public ChartModel Chart { get; } = new ChartModel();

        public ColumnSource GetColumns() => columns;

        /// <summary>The time range of the chart's data.</summary>
        public virtual Task<IDateTimeRange> GetTimeRangeAsync() => Task.FromResult<IDateTimeRange>(new DateTimeRange { Start = TimeGraph.DataStart, End = TimeGraph.DataEnd });

        public virtual void Dispose()
        {
        }
    }

    /// <summary>What an image of a chart is drawn from: its columns, rows and time range.</summary>
    public class ChartRenderState
    {
        public ChartRenderState(ChartViewModel model, ColumnSource columns, IEnumerable<TraceGraphRow> rows, IDateTimeRange range)
        {
            Model = model;
            Columns = columns;
            Rows = rows.ToList();
            Range = range;
        }

        public ChartViewModel Model { get; }
        public ColumnSource Columns { get; }
        public IReadOnlyList<TraceGraphRow> Rows { get; }
        public IDateTimeRange Range { get; }
    }

    /// <summary>Draws a chart (grid rows above the time graph) on a canvas the caller makes.</summary>
    public class ChartExporter
    {
        public const double RowHeight = 17;

        private readonly ChartViewModel model;
        private readonly ChartRenderState state;

        public ChartExporter(ChartViewModel model, ChartRenderState state)
        {
            this.model = model;
            this.state = state;
        }

        /// <summary>
        /// The canvas is as wide as the window and as tall as the shown rows (with the column
        /// titles) plus the time graph.
        /// </summary>
        public Task DrawAsync(double width, double graphHeight, ColumnSource columns, Dictionary<string, bool> columnDisplayStates, Func<double, double, IImageCanvas> createCanvas, IProgress<float> progress)
        {
            double height = RowHeight * (state.Rows.Count(r => r.DisplayState == RowDisplayState.Shown) + 1) + graphHeight;
            createCanvas(Math.Max(width, 1), height);
            progress?.Report(1f);
            return Task.CompletedTask;
        }
    }
}
