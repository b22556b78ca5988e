namespace Seldevel.Controller
{
    /// <summary>A host whose alert state changed.</summary>
    public interface IHostHasAlertChangedArgs
    {
        int HostID { get; }
        bool HasAlert { get; }
    }
}
