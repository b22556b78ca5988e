using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GridCells;
using App.Windows;
using AppKit;

namespace GridMenus
{
    /// <summary>The grid rows the user has selected.</summary>
    public class RowSelectionProvider
    {
        private readonly Func<IEnumerable<DataRow>> getSelectedRows;

        public RowSelectionProvider(Func<IEnumerable<DataRow>> getSelectedRows)
        {
            this.getSelectedRows = getSelectedRows;
        }

        public IEnumerable<DataRow> GetSelectedRows() => getSelectedRows();
    }

    /// <summary>A grid row's context menu: the selected hosts can be added to the time graph.</summary>
    public class RowContextMenuHandler
    {
        private readonly RowSelectionProvider selection;
        private readonly TimeGraphView timeGraph;

        public RowContextMenuHandler(RowSelectionProvider selection, TimeGraphView timeGraph)
        {
            this.selection = selection;
            this.timeGraph = timeGraph;
            AddToGraphItem.Activated += async (sender, e) => await AddSelectedToGraphAsync();
        }

        public NSMenuItem AddToGraphItem { get; } = new NSMenuItem(LocalizationResources.Strings.AddToGraphMenuItem);

        public async Task AddSelectedToGraphAsync()
        {
            foreach (DataRow row in selection.GetSelectedRows().Where(r => r.TraceRow != null).ToList())
                await timeGraph.AddHostAsync(row.TraceRow.Host, null);
        }
    }
}
