using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using AppKit;
using Charts;
using CoreGraphics;
using Foundation;
using LocalizationResources;
using Seldevel.Model;
using Seldevel.Settings;

namespace GridCells
{
    /// <summary>What a grid's rows share: the window's display settings and the target test.</summary>
    public class GridContext
    {
        public GridContext(Func<IHost, bool> isTargetHost)
        {
            IsTargetHost = isTargetHost;
        }

        public Func<IHost, bool> IsTargetHost { get; }
    }

    /// <summary>A grid column: its title and, for a statistic column, the statistic it shows.</summary>
    public class ColumnDef
    {
        public ColumnDef(string name, IHostStatDef stat)
        {
            Name = name;
            Stat = stat;
        }

        public string Name { get; }
        public IHostStatDef Stat { get; }
    }

    /// <summary>The columns of a grid: the host, its hop and reply count, then the engine's computed columns (average, loss).</summary>
    public class ColumnSource
    {
        public ColumnSource(GridType gridType)
        {
            var columns = new List<ColumnDef> { new ColumnDef(Strings.HostColumnTitle, null) };
            IHostStatDef[] stats = { HostStatDefList.TtlDef, HostStatDefList.TotalCountDef };
            columns.AddRange(stats.Concat(HostStatDefList.All.Where(d => d.Kind == HostStatKind.Column)).Select(d => new ColumnDef(d.Name, d)));
            Columns = columns;
        }

        public IReadOnlyList<ColumnDef> Columns { get; }
    }

    /// <summary>One cell of a grid row: its column and the text it shows.</summary>
    public abstract class GridCellBase : NSView
    {
        private readonly ColumnDef column;

        protected GridCellBase(DataRow row, ColumnDef column)
        {
            Row = row;
            this.column = column;
            Font = NSFont.SystemFontOfSize(11);
            TextColor = NSColor.Text;
        }

        public DataRow Row { get; }
        public string Value { get; set; } = string.Empty;
        public NSTextAlignment Alignment { get; set; }
        public NSFont Font { get; set; }
        public NSColor TextColor { get; set; }
        public NSParagraphStyle DefaultParagraphStyle { get; set; }

        public ColumnDef GetColumn() => column;

        /// <summary>Shows the row's value for this cell's column: the host's name or the statistic.</summary>
        public virtual void Update(TraceGraphRow row)
        {
            if (column.Stat == null)
            {
                Value = row.Host?.PreferredName ?? string.Empty;
                return;
            }
            object value = row.Stat?.GetValue<object>(column.Stat, null);
            Value = value is float f ? (float.IsNaN(f) || f < 0 ? string.Empty : f.ToString("0.0", CultureInfo.CurrentCulture))
                : Convert.ToString(value, CultureInfo.CurrentCulture) ?? string.Empty;
        }
    }

    public class GridCell : GridCellBase
    {
        public GridCell(DataRow row, ColumnDef column) : base(row, column)
        {
        }

        /// <summary>A title cell keeps the text it is given rather than the row's data.</summary>
        public bool IsTitle { get; private set; }

        /// <summary>A detail cell keeps the text it is given rather than the row's data.</summary>
        public bool IsDetail { get; private set; }

        public NSColor ValueColor { get; private set; }
        public NSRange ValueColorRange { get; private set; }

        public void SetIsTitle(bool isTitle) => IsTitle = isTitle;

        public void SetIsDetail(bool isDetail) => IsDetail = isDetail;

        public void SetTextColor(NSColor color, NSRange range)
        {
            ValueColor = color;
            ValueColorRange = range;
        }
    }

    /// <summary>A grid row: one cell per column, filled from the row's trace data.</summary>
    public class DataRow : NSView
    {
        public enum GridLayout
        {
            Row = 0,
            Footer
        }

        private readonly List<GridCellBase> cells = new List<GridCellBase>();
        protected readonly IReadOnlyList<ColumnDef> columns;
        protected readonly GridType type;

        public DataRow(GridType gridType, DisplaySettings displaySettings, ColumnSource columnSource, GridLayout layout, GridContext context)
        {
            type = gridType;
            columns = columnSource.Columns;
            DisplaySettings = displaySettings;
            Layout = layout;
            Context = context;
            for (int i = 0; i < columns.Count; i++)
            {
                CreateCell(i);
            }
        }

        public DisplaySettings DisplaySettings { get; }
        public GridLayout Layout { get; }
        public GridContext Context { get; }
        public TraceGraphRow TraceRow { get; protected set; }

        public List<GridCellBase> GetCells() => cells;

        /// <summary>The host column's cell.</summary>
        public GridCellBase HostDescriptionCell => cells.FirstOrDefault(cell => cell.GetColumn().Stat == null);

        public virtual GridCellBase CreateCell(int columnIndex)
        {
            GridCellBase cell = cells.ElementAtOrDefault(columnIndex);
            if (cell == null)
            {
                cell = new GridCell(this, columns[columnIndex]);
                cells.Insert(columnIndex, cell);
            }
            return cell;
        }

        public virtual void UpdateCells(TraceGraphRow row)
        {
            TraceRow = row;
            foreach (GridCellBase cell in cells)
            {
                if (row == null)
                {
                    cell.Value = string.Empty;
                    continue;
                }
                cell.Update(row);
            }
        }

        public virtual void DrawBackground(CGRect dirtyRect)
        {
        }
    }
}
