namespace App.Remoting
{
    /// <summary>
    /// A host the engine traces.
    /// </summary>
    public class HostRecord
    {
    }
}
