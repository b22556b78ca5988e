namespace Core
{
    /// <summary>
    /// Which kind of program is running.
    /// </summary>
    public enum AppKind
    {
        Desktop
    }
}
