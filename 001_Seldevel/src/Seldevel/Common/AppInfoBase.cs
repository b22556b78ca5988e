namespace Seldevel.Common
{
    /// <summary>
    /// What the program tells about itself; Core.Services holds the installed one.
    /// </summary>
    public interface AppInfoBase
    {
        BuildInfo GetInfo();

        string GetDisplayName();
    }
}
