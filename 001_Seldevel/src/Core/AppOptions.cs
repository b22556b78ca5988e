namespace Core
{
    /// <summary>
    /// Process-wide options, held by Core.Services.
    /// </summary>
    public class AppOptions
    {
    }
}
