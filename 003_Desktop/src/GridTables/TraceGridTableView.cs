using System;
using System.Collections.Generic;
using System.Linq;
using GridCells;
using App.Windows;
using AppKit;
using Charts;
using GridMenus;
using GridRows;
using Seldevel.Model;

namespace GridTables
{
    /// <summary>
    /// The trace grid: a row per host of the route in hop order, then the round-trip row. Rows are
    /// made the first time their host appears and updated in place after that.
    /// </summary>
    public class TraceGridTableView : NSTableView
    {
        public delegate bool IsTargetHostDelegate(IHost host);

        private readonly ChartController controller;
        private readonly List<int> selectedRows = new List<int>();
        private readonly Dictionary<string, bool> columnDisplayStates = new Dictionary<string, bool>();
        private GridRow roundTripRow;

        public TraceGridTableView(ChartController controller)
        {
            this.controller = controller;
        }

        public IsTargetHostDelegate IsTargetHost { get; set; }
        public Func<IHost> GetTargetHost { get; set; }
        public RowContextMenuHandler RowContextMenu { get; private set; }
        public List<DataRow> Rows { get; } = new List<DataRow>();
        public float Progress { get; private set; }

        public void SetRowContextMenu(RowContextMenuHandler menu) => RowContextMenu = menu;

        public IEnumerable<DataRow> GetSelectedTableRows() => selectedRows.Where(i => i < Rows.Count).Select(i => Rows[i]).ToList();

        public void SelectRow(int index, bool extendSelection)
        {
            if (!extendSelection)
                selectedRows.Clear();
            selectedRows.Add(index);
        }

        public IEnumerable<TraceGraphRow> GetTraceGraphRows() => Rows.Select(r => r.TraceRow).Where(r => r != null).ToList();

        public void Reset()
        {
            Rows.Clear();
            selectedRows.Clear();
            roundTripRow?.UpdateCells(null);
            Progress = 0;
        }

        private GridContext Context => new GridContext(host => IsTargetHost?.Invoke(host) == true);

        public void UpdateRows(int id, Dictionary<int, TraceGraphRow> rows, float progress)
        {
            Progress = progress;
            foreach (TraceGraphRow traceRow in rows.Values)
            {
                DataRow row = Rows.FirstOrDefault(r => r.TraceRow?.Host.HostID == traceRow.Host.HostID);
                if (row == null)
                {
                    row = new GridRow(controller.GridType, controller.DisplaySettings, controller.Model.GetColumns(), DataRow.GridLayout.Row, Context);
                    Rows.Add(row);
                }
                row.UpdateCells(traceRow);
            }
            // Hosts that left the route leave the grid; the rest stay in hop order.
            Rows.RemoveAll(r => r.TraceRow == null || !rows.ContainsKey(r.TraceRow.Host.HostID));
            List<int> order = rows.Keys.ToList();
            Rows.Sort((x, y) => order.IndexOf(x.TraceRow.Host.HostID).CompareTo(order.IndexOf(y.TraceRow.Host.HostID)));

            GridRow footer = GetRoundTripRow();
            TraceGraphRow target = rows.Values.FirstOrDefault(r => IsTargetHost?.Invoke(r.Host) == true);
            if (footer != null && target != null)
                footer.UpdateCells(target);
        }

        public DataRow GetTargetHostRow() => Rows.FirstOrDefault(r => r.TraceRow != null && IsTargetHost?.Invoke(r.TraceRow.Host) == true);

        /// <summary>The footer row of the target's round trip; made with the grid's first data.</summary>
        public GridRow GetRoundTripRow()
        {
            if (roundTripRow == null && controller.Model != null)
            {
                roundTripRow = new GridRow(controller.GridType, controller.DisplaySettings, controller.Model.GetColumns(), DataRow.GridLayout.Footer, Context);
                roundTripRow.ShowTopBorder = true;
            }
            return roundTripRow;
        }

        /// <summary>Each column's title and whether it is shown.</summary>
        public Dictionary<string, bool> GetColumnDisplayStates()
        {
            var states = controller.Model == null ? new Dictionary<string, bool>() : controller.Model.GetColumns().Columns.ToDictionary(c => c.Name, c => true);
            foreach (var state in columnDisplayStates)
                states[state.Key] = state.Value;
            return states;
        }

        public void ApplyColumnDisplayStates(Dictionary<string, bool> states)
        {
            if (states == null)
                return;
            foreach (var state in states)
                columnDisplayStates[state.Key] = state.Value;
        }
    }
}
