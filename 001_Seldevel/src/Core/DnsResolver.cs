using System.Linq;
using System.Net;
using System.Threading.Tasks;


namespace Core
{
    /// <summary>Looks up names of traced hosts through the system resolver.</summary>
    public class DnsResolver
    {
        private readonly DnsClient client = new DnsClient();

        /// <summary>The host name of the address; null when the lookup finds none.</summary>
        public async Task<string> ResolveNameAsync(IPAddress address)
        {
            var names = await client.A(address, false);
            var name = names.FirstOrDefault();
            return name == address.ToString() ? null : name;
        }

        /// <summary>The first address of a host name, IPv4 first.</summary>
        public async Task<IPAddress> ResolveAddressAsync(string hostName)
        {
            var addresses = await Dns.GetHostAddressesAsync(hostName);
            return addresses.OrderBy(a => a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork ? 0 : 1).FirstOrDefault();
        }
    }
}
