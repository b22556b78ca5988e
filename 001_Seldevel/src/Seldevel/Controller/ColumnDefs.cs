using Seldevel.Licensing;
using Seldevel.Model;

namespace Seldevel.Controller
{
    /// <summary>What a trace view's grid and graphs show: its kind, the licence mode and the statistic columns.</summary>
    public class ColumnDefs
    {
        public GridType GridType { get; set; }
        public LicenseStatusMode Mode { get; set; }
        public bool MagnetoEnabled { get; set; }
        public HostStatDefList AllStatDefs { get; set; }
    }

    public static class ColumnDefsFactory
    {
        /// <summary>Runs an action on the program's UI thread; the program that has one sets the runner.</summary>
        public static System.Action<System.Action> UiThreadRunner = action => action();

        public static void RunOnUiThread(System.Action action) => UiThreadRunner(action);

        public static ColumnDefs Build(GridType gridType, LicenseStatusMode mode, bool magnetoIsEnabled, object targetListPreferences)
        {
            return new ColumnDefs { GridType = gridType, Mode = mode, MagnetoEnabled = magnetoIsEnabled, AllStatDefs = new HostStatDefList(null) };
        }
    }
}
