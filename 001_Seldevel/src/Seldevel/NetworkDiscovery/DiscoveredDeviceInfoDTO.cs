using System.Collections.Generic;
using System.Threading.Tasks;

namespace Seldevel.NetworkDiscovery
{
    /// <summary>A device found on the local network.</summary>
    public class DiscoveredDeviceInfoDTO
    {
        public string IPString { get; set; }
        public string Name { get; set; }
    }
}
