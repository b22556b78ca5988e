using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Core
{
    /// <summary>
    /// Name lookups through the system resolver.
    /// </summary>
    public class DnsClient
    {
        /// <summary>
        /// Reverse lookup: the host name of the address, then its aliases. A failed lookup throws
        /// when throwOnError is set, else gives no names.
        /// </summary>
        public async Task<IEnumerable<string>> GetHostNamesAsync(IPAddress address, bool throwOnError)
        {
            try
            {
                IPHostEntry entry = await Dns.GetHostEntryAsync(address);
                return new[] { entry.HostName }.Concat(entry.Aliases).Where(name => !string.IsNullOrEmpty(name)).ToList();
            }
            catch (SocketException) when (!throwOnError)
            {
                return Enumerable.Empty<string>();
            }
        }
    }
}
