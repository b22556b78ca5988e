namespace Seldevel.Controller
{
    /// <summary>The hub deactivated this client; ShouldUninstall asks for the program to go.</summary>
    public class CloudConnectDeactivatedArgs
    {
        public bool ShouldUninstall { get; set; }
    }

    /// <summary>The Magneto client's connection state, as its number.</summary>
    public class MagnetoClientConnectionChangedArgs
    {
        public int State { get; set; }
    }
}

namespace Seldevel.Controller
{
    /// <summary>The collector closed or the hub link is gone, so its data can't be sent.</summary>
    public class CollectorClosedException : System.Exception
    {
        public CollectorClosedException(string message) : base(message)
        {
        }
    }
}
