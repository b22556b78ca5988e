namespace Seldevel.Settings
{
    /// <summary>The program's general preferences for a trace view; a view without a window takes the defaults.</summary>
    public class GeneralSettings
    {
    }
}
