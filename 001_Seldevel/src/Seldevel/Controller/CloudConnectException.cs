using System;

namespace Seldevel.Controller
{
    /// <summary>A request that the cloud link refuses.</summary>
    public class CloudConnectException : Exception
    {
        public CloudConnectException(string message) : base(message)
        {
        }
    }
}
