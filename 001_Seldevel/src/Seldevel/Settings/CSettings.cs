using Seldevel.Licensing;
using Seldevel.Model;

namespace Seldevel.Settings
{
    /// <summary>The program's general preferences for a trace view; a view without a window takes the defaults.</summary>
    public class GeneralSettings
    {
    }

    /// <summary>What a trace view's grid and graphs show: its kind, the licence mode and the statistic columns.</summary>
    public class CSettings
    {
        public GridType GridType { get; private set; }
        public LicenseStatusMode Mode { get; private set; }
        public bool MagnetoEnabled { get; private set; }
        public HostStatDefList CsM { get; set; }

        /// <summary>Runs an action on the program's UI thread; the program that has one sets the runner.</summary>
        public static System.Action<System.Action> UiThreadRunner = action => action();

        public static void RunOnUiThread(System.Action action) => UiThreadRunner(action);

        public static CSettings A(GridType gridType, LicenseStatusMode mode, bool magnetoEnabled, object targetListPreferences)
        {
            return new CSettings { GridType = gridType, Mode = mode, MagnetoEnabled = magnetoEnabled, CsM = new HostStatDefList(null) };
        }
    }
}
