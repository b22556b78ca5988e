using System.Net;

namespace Helpers
{
    public static class AddressValidator
    {
        /// <summary>True for a target that has no usable address yet, so its name must be resolved.</summary>
        public static bool NeedsResolving(IPAddress address) => address == null || IPAddress.Any.Equals(address) || IPAddress.IPv6Any.Equals(address);
    }
}
