namespace ScreenService
{
    /// <summary>The screen service a server connection hands to its client.</summary>
    public interface IScreenService
    {
    }
}
