namespace Seldevel.Alerts
{
    /// <summary>An alert action or event that a client hands to the ping server.</summary>
    public interface IClientAlertActionEventArgs
    {
    }
}
