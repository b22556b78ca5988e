/*
 * Supplies one row view for the grid tables, creating its cells lazily per column and refreshing
 * them from a TraceGraphRow. CreateCell keeps each new cell in the row's cell list and holds
 * references to the title and detail cells, which SetTitle and SetDetail write through. Those
 * setters do nothing until CreateCell has produced the matching cell. UpdateCells pushes trace
 * data into the ordinary cells but leaves the label and detail columns alone, and DrawBackground
 * paints the row, adding a grey rule along y = 0 when ShowTopBorder is set.
 */
using System.Linq;
using GridCells;
using App.Text;
using AppKit;
using Charts;
using CoreGraphics;
using TraceTargets;
using Watermarks;
using Foundation;
using GridTables;
using LocalizationResources;
using Seldevel.Model;
using Seldevel.Settings;

namespace GridRows
{
    public class GridRow : DataRow
    {
        /// <summary>
        /// Changing this through ShowTopBorder marks the row for redraw; assigning the same value
        /// again does not.
        /// </summary>
        private bool _showTopBorder = false;
        private GridCell _detailCell;
        private GridCell _titleCell;

        public bool ShowTopBorder
        {
            get
            {
                return _showTopBorder;
            }
            set
            {
                if (_showTopBorder != value)
                {
                    _showTopBorder = value;
                    NeedsDisplay = true;
                }
            }
        }

        public GridRow(GridType gridType, DisplaySettings displaySettings, ColumnSource columnSource, DataRow.GridLayout layout, GridContext context) : base(gridType, displaySettings, columnSource, layout, context)
        {   

        }

        public override GridCellBase CreateCell(int columnIndex)
        {
            // Returns the cached cell when one exists for this column, so repeated calls build
            // each cell only once; ElementAtOrDefault yields null for an index past the end of the
            // list.
            GridCellBase gridCell = this.GetCells().ElementAtOrDefault(columnIndex);
            if (gridCell == null)
            {
                ColumnDef column = columns[columnIndex];
                gridCell = new GridCell(this, column);

                // A title cell exists only in Summary grids; in other grid types _titleCell stays
                // null and SetTitle has no effect.
                if (column.Name == StringTable.fk() && type == GridType.Summary)
                {
                    _titleCell = (GridCell)gridCell;

                    var paraStyle = new NSMutableParagraphStyle();
                    paraStyle.LineBreakMode = NSLineBreakMode.TruncatingTail;
                    paraStyle.Alignment = NSTextAlignment.Center;
                    // A factor of 0 turns off glyph tightening, so overlong text is cut with a
                    // trailing ellipsis instead of being squeezed.
                    paraStyle.TighteningFactorForTruncation = 0;

                    gridCell.DefaultParagraphStyle = paraStyle;
                    gridCell.Alignment = NSTextAlignment.Center;
                    // The title keeps the cell's own colour at 60% opacity.
                    gridCell.TextColor = gridCell.TextColor.ColorWithAlphaComponent(0.6f);
                    _titleCell.SetIsTitle(true);
                }

                if (column.Name == StringTable.Bg())
                {
                    // This column shows a fixed label chosen by grid type, which UpdateCells does
                    // not overwrite while a trace row is present.
                    gridCell.Value = type == GridType.Trace ? Strings.TraceGraphRoundTrip : StringTable.q();
                    gridCell.Alignment = NSTextAlignment.Right;
                    gridCell.Font = NSFont.BoldSystemFontOfSize(gridCell.Font.PointSize);
                }
                else if (column.Name == StringTable.fL())
                {
                    _detailCell = (GridCell)gridCell;

                    var paraStyle = new NSMutableParagraphStyle();
                    paraStyle.LineBreakMode = NSLineBreakMode.TruncatingTail;
                    paraStyle.Alignment = NSTextAlignment.Right;
                    paraStyle.TighteningFactorForTruncation = 0;

                    gridCell.DefaultParagraphStyle = paraStyle;
                    gridCell.Alignment = NSTextAlignment.Right;
                    _detailCell.SetIsDetail(true);
                    _detailCell.SetTextColor(NSColor.Text, new NSRange(0, _detailCell.Value.Length));
                }
                // The cell is stored at its column index so that the lookup at the top finds it on
                // later calls.
                this.GetCells().Insert(columnIndex, gridCell);
            }

            return gridCell;
        }

        public override void UpdateCells(TraceGraphRow row)
        {
            TraceRow = row;

            // Cells are cleared rather than skipped when there is no trace data, so stale values
            // from the previous row never stay visible; the fixed label from CreateCell stays.
            foreach (GridCellBase cell in this.GetCells())
            {
                if (TraceRow == null && cell.GetColumn().Name != StringTable.Bg())
                {
                    cell.Value = string.Empty;
                    continue;
                }

                string name = cell.GetColumn().Name;

                // These columns are not refreshed from the trace row: the detail cell gets its
                // text from SetDetail and the label column from CreateCell.
                if (name == StringTable.fL() || name == StringTable.fl() || name == StringTable.Bg())
                    continue;
                cell.Update(TraceRow);
            }
        }

        public void SetTitle(string value)
        {
            if (_titleCell == null)
            {
                return;
            }

            _titleCell.Value = value;
        }

        public void SetDetail(string value)
        {
            if (_detailCell == null)
            {
                return;
            }

            _detailCell.Value = value;
            // The colour range is rebuilt from the new value's length, so text longer than the
            // previous value is coloured in full.
            _detailCell.SetTextColor(NSColor.Text, new NSRange(0, value.Length));
        }

        public override void DrawBackground(CGRect dirtyRect)
        {
            var context = NSGraphicsContext.CurrentContext.GraphicsPort;
            context.SetFillColor(NSColor.WindowBackground.CGColor);
            context.FillRect(this.Bounds);

            if (ShowTopBorder)
            {
                context.MoveTo(0,0);
                context.AddLineToPoint(Bounds.Width,0);
                context.SetStrokeColor(WatermarkColor.ToCGColor(ColorPalette.FromHsba(0f, 0f, 0.72f, 1f)));
                // The stroke is centred on y = 0, so a width of 2 puts 1 point inside the bounds
                // and 1 point outside.
                context.SetLineWidth(2);
                context.StrokePath();
            }
        }
    }
}
