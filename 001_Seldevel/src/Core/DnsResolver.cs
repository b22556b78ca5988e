using System.Linq;
using System.Net;
using System.Threading.Tasks;


namespace Core
{
    /// <summary>Looks up names of traced hosts through the system resolver.</summary>
    public class DnsResolver
    {
        /// <summary>The client that reverse lookups (HostNameResolver) go through.</summary>
        public DnsClient Client { get; } = new DnsClient();

        /// <summary>The first address of a host name, IPv4 first.</summary>
        public async Task<IPAddress> ResolveAddressAsync(string hostName)
        {
            var addresses = await Dns.GetHostAddressesAsync(hostName);
            return addresses.OrderBy(a => a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork ? 0 : 1).FirstOrDefault();
        }
    }
}
