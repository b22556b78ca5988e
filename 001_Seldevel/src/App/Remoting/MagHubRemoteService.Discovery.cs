using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MagHubShared.Data_Transfer_Objects;
using Seldevel.Alerts;
using Seldevel.Controller;
using Seldevel.NetworkDiscovery;

namespace App.Remoting
{
    /// <summary>The network discovery link and the client's alert handlers.</summary>
    public partial class MagHubRemoteService
    {
        private Func<IClientAlertActionEventArgs, Task> akh;
        private Func<IClientAlertActionEventArgs, Task> akI;

        public event Func<IClientAlertActionEventArgs, Task> AlertActionRequested { add => akh += value; remove => akh -= value; }

        public event Func<IClientAlertActionEventArgs, Task> AlertEventRaised { add => akI += value; remove => akI -= value; }

        private BI akP() => connectionFactory();

        /// <summary>A device not among the known addresses.</summary>
        private bool A(DiscoveredDeviceInfoDTO device, IEnumerable<string> knownIPs) => !knownIPs.Contains(device.IPString);

        /// <summary>The devices as the hub's lookup result carries them.</summary>
        private LndDeviceInfo[] A(DiscoveredDeviceInfoDTO[] devices) =>
            devices.Where(d => d != null).Select(d => new LndDeviceInfo { IPAddress = d.IPString, Name = d.Name }).ToArray();
    }
}
