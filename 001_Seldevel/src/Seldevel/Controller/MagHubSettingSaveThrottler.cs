namespace Seldevel.Controller
{
    /// <summary>Saves the cloud link's settings at most once in a while.</summary>
    public class MagHubSettingSaveThrottler
    {
    }
}
