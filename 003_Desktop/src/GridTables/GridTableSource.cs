/*
 * Adapts NSTableView's data-source and delegate callbacks to eight handlers supplied by the owner
 * at construction, so all row, view, sizing, sorting and selection logic lives outside this class.
 * Each override passes its arguments to the matching handler and returns the handler's result
 * unchanged. The selection callbacks drop the notification and call a parameterless Action. Every
 * handler must be non-null, because none is checked before it is invoked.
 */
using AppKit;
using CoreGraphics;
using Foundation;
using System;

namespace GridTables
{
    public class GridTableSource : NSTableViewSource
    {
        /// <summary>
        /// oldDescriptors holds the descriptors in effect before the change; the new ones are read
        /// from tableView.SortDescriptors.
        /// </summary>
        public delegate void SortChangedHandler(NSTableView tableView, NSSortDescriptor[] oldDescriptors);
        /// <summary>
        /// nint and nfloat match AppKit's native integer and float sizes, so handlers can return
        /// values that pass straight through to the table view.
        /// </summary>
        public delegate nint RowCountHandler(NSTableView tableView);
        public delegate NSView ViewForItemHandler(NSTableView tableView, NSTableColumn column, nint row);
        public delegate NSTableRowView RowViewHandler(NSTableView tableView, nint row);
        public delegate nfloat RowHeightHandler(NSTableView tableView, nint row);
        public delegate bool ShouldSelectRowHandler(NSTableView gridView, nint row);


        private ViewForItemHandler _getViewForItem;
        private SortChangedHandler _sortDescriptionChanged;
        private RowCountHandler _getRowCount;
        private RowViewHandler _getRowView;
        private RowHeightHandler _getRowHeight;
        private ShouldSelectRowHandler _shouldSelectRow;
        private Action _selectionDidChange;
        private Action _selectionIsChanging;

        /// <summary>
        /// Parameters come in a different order from the fields they fill, and each is stored as
        /// given with no null check.
        /// </summary>
        public GridTableSource(ViewForItemHandler getViewForItem, RowCountHandler getRowCount, RowHeightHandler getRowHeight, ShouldSelectRowHandler shouldSelectRow, RowViewHandler getRowView, SortChangedHandler sortDescriptionChanged, Action selectionDidChange, Action selectionIsChanging)
        {
            _getViewForItem = getViewForItem;
            _getRowCount = getRowCount;
            _selectionDidChange = selectionDidChange;
            _selectionIsChanging = selectionIsChanging;
            _sortDescriptionChanged = sortDescriptionChanged;
            _getRowView = getRowView;
            _getRowHeight = getRowHeight;
            _shouldSelectRow = shouldSelectRow;
        }
        
        public override void SortDescriptorsChanged (NSTableView tableView, NSSortDescriptor [] oldDescriptors)
        {
            _sortDescriptionChanged(tableView, oldDescriptors);
        }

        public override nint GetRowCount(NSTableView tableView)
        {
            return _getRowCount(tableView); 
        }

        public override NSView GetViewForItem(NSTableView tableView, NSTableColumn column, nint row)
        {
            return _getViewForItem (tableView, column, row);
        }

        public override NSTableRowView GetRowView(NSTableView tableView, nint row)
        {
            return _getRowView(tableView, row);
        }

        public override nfloat GetRowHeight(NSTableView tableView, nint row)
        {
            return _getRowHeight(tableView, row);
        }

        public override bool ShouldSelectRow(NSTableView gridView, nint row)
        {
             return _shouldSelectRow(gridView, row);
        }

        /// <summary>
        /// Called once the selection has settled, whereas SelectionIsChanging below fires while the
        /// user is still dragging across rows.
        /// </summary>
        public override void SelectionDidChange(NSNotification notification)
        {
            _selectionDidChange();
        }

        public override void SelectionIsChanging(NSNotification notification)
        {
            _selectionIsChanging();
        }
    }
}
