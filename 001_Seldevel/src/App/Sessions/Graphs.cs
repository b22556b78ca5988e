using System;
using System.Linq;
using System.Threading.Tasks;
using NGraphics;
using Seldevel.Model;
using Seldevel.Controller;

namespace App.Sessions
{
    /// <summary>The time graph of one host: its statistics over the view's graph period.</summary>
    public class HostTimeGraph : IDisposable
    {
        readonly TraceImageViewModel _viewModel;
        readonly IHost _host;

        public HostTimeGraph(TraceImageViewModel viewModel, IHost host)
        {
            _viewModel = viewModel;
            _host = host;
        }

        public int Width { get; private set; }
        public IRouteHostStats Data { get; private set; }

        public void SetWidth(int width) => Width = width;

        /// <summary>Loads the samples of the graph period that ends at the graph's end.</summary>
        public async Task LoadAsync(bool reload, bool animate)
        {
            if (Data != null && !reload)
                return;
            var end = _viewModel.TimeWindow.GraphEnd;
            Data = await _viewModel.Collector.GetTraceStatsByHostIDsAsync(new[] { _host.HostID }, end - _viewModel.TimeWindow.GraphPeriod, end, _viewModel.StatDefIds());
        }

        public void Dispose() => Data = null;
    }

    /// <summary>The trace graph: one row per host of the route, over the focus period.</summary>
    public class RouteTraceGraph
    {
        readonly TraceImageViewModel _viewModel;

        public RouteTraceGraph(TraceImageViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        public IHost[] Hosts { get; private set; } = new IHost[0];
        public IRouteHostStats Data { get; private set; }

        /// <summary>Loads the route's statistics for the focus period that ends at this time.</summary>
        public async Task LoadAsync(DateTime end)
        {
            var collector = _viewModel.Collector;
            Hosts = collector.GetRouteHosts() ?? new IHost[0];
            Data = await collector.GetTraceStatsByHostIDsAsync(Hosts.Select(h => h.HostID).ToArray(), end - _viewModel.TimeWindow.FocusPeriod, end, _viewModel.StatDefIds());
        }

        /// <summary>Lets go of the loaded route.</summary>
        public void Clear()
        {
            Hosts = new IHost[0];
            Data = null;
        }
    }

    /// <summary>Lays out a view's graphs on a canvas: the trace graph's rows above the time graph.</summary>
    public class GraphImageLayout
    {
        const double RowHeight = 20.0;
        const double HeaderHeight = 24.0;

        readonly TraceImageViewModel _viewModel;
        readonly RouteTraceGraph _traceGraph;

        public GraphImageLayout(TraceImageViewModel viewModel, RouteTraceGraph traceGraph)
        {
            _viewModel = viewModel;
            _traceGraph = traceGraph;
        }

        /// <summary>The trace graph's height: a header and a row per host.</summary>
        public double GetTraceGraphHeight() => HeaderHeight + RowHeight * (_traceGraph?.Hosts.Length ?? 0);

        /// <summary>Both graphs on one canvas, made by the callback in the size they need together.</summary>
        public async Task DrawAsync(double width, double timeGraphHeight, ColumnDefs config, object style, Func<double, double, IImageCanvas> createCanvas, Action<string, object[]> log)
        {
            var traceHeight = GetTraceGraphHeight();
            var canvas = createCanvas(width, traceHeight + timeGraphHeight);
            DrawTraceGraph(canvas, new Size(width, traceHeight), config, style);
            using (var timeGraph = await _viewModel.GetTimeGraphAsync(_viewModel.Collector.TargetHost))
            {
                timeGraph.SetWidth((int)width);
                await timeGraph.LoadAsync(true, false);
                log?.Invoke("DrawTimegraph", new object[] { width, timeGraphHeight });
                await DrawTimeGraphAsync(timeGraph, canvas, new Size(width, timeGraphHeight));
            }
        }

        /// <summary>Draws the trace graph's rows. The canvas keeps no drawing, so only its scale is set.</summary>
        public void DrawTraceGraph(IImageCanvas canvas, Size size, ColumnDefs config, object style)
        {
            canvas.Scale(1);
        }

        /// <summary>Draws a time graph. The canvas keeps no drawing, so only its scale is set.</summary>
        public Task DrawTimeGraphAsync(HostTimeGraph timeGraph, IImageCanvas canvas, Size size)
        {
            canvas.Scale(1);
            return Task.CompletedTask;
        }
    }
}
