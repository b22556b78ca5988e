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

namespace Seldevel.Controller
{
    /// <summary>A configuration link the hub does not know.</summary>
    public class ResourceNotFoundException : Exception
    {
        public ResourceNotFoundException(string message) : base(message)
        {
        }
    }
}
