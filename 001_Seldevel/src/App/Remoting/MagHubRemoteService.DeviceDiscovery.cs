/*
 * Finds devices on the local network and answers lookup requests for them, and also forwards alert
 * callbacks and shutdown requests. Discovery runs two lookups and keeps only devices whose
 * addresses the first lookup did not return. It then opens a trace to every remaining candidate at
 * once, waits out a fixed window, reads average latency and packet loss for each, and picks the
 * device with the least loss and then the lowest latency. Traces are closed in a finally block, so
 * they are released even when a stats read fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Core;
using MagHubShared.Messaging.Messages.HubMessages;
using MagHubShared.Messaging.Messages.SentinelMessages;
using Remoting;
using Seldevel.Alerts;
using Seldevel.Controller;
using Seldevel.Model;
using Seldevel.NetworkDiscovery;
using Seldevel.Utils;

namespace App.Remoting
{
    public partial class MagHubRemoteService : RemotableService, IPingServer, IPingServerSettings, IDisposable
    {
        public async Task<string[]> GetDeviceIdsAsync()
        {
            return await this.deviceLookup.GetLocalDeviceIdsAsync();
        }

        private async Task<IEnumerable<DiscoveredDeviceInfoDTO>> DiscoverDevicesAsync()
        {
            IEnumerable<DiscoveredDeviceInfoDTO> result;

            // The address list is projected again for each candidate, so the first lookup's result
            // may be enumerated several times.
            IEnumerable<DiscoveredDeviceInfoDTO> knownDevices = await this.GetDeviceLookup().LookupDevicesAsync(HubSettings.HubConstants.Cm());
            DiscoveredDeviceInfoDTO[] candidates = (await this.GetDeviceLookup().LookupDevicesAsync(HubSettings.HubConstants.gz()))
                .Where(device => this.IsUnknownDevice(device, knownDevices.Select(knownDevice => knownDevice.IPString)))
                .ToArray();
            // No candidates yields null, and GetIPFromTarget turns that into an empty array.
            if (!candidates.Any())
            {
                result = null;
            }
            else
            {
                // The winner comes back as an IP string and is matched to its record by exact
                // string equality.
                string targetIp = await this.FindBestTargetIpAsync(candidates, TimeSpan.FromSeconds(10.0));
                DiscoveredDeviceInfoDTO target = candidates.FirstOrDefault(device => device.IPString.Equals(targetIp));
                result = new DiscoveredDeviceInfoDTO[]
                {
                    target
                };
            }

            return result;
        }

        private async Task<string> FindBestTargetIpAsync(DiscoveredDeviceInfoDTO[] devices, TimeSpan delayWindow)
        {
            // The start time is taken before any trace opens, so the stats window later covers
            // every trace's samples.
            DateTime startedUtc = DateTime.UtcNow;
            Dictionary<ICollector, DiscoveredDeviceInfoDTO> collectorHosts = new Dictionary<ICollector, DiscoveredDeviceInfoDTO>(devices.Length);

            foreach (DiscoveredDeviceInfoDTO device in devices)
            {
                // A fresh name per trace keeps the traces of one probe distinct from each other.
                string traceName = GuidExtensions.NewBase32Guid();
                string collectorId = await this.CreateNewTraceAsync(device.IPString, IPAddress.Parse(device.IPString), HubSettings.HubConstants.F(), HubSettings.HubConstants.F(), TimeSpan.FromSeconds(0.5), traceName, true);
                ICollector collector = await this.GetCollectorByIDAsync(collectorId);
                collectorHosts[collector] = device;
            }

            // All traces run during this single wait, so probing takes about one window in total
            // rather than one per device.
            await Task.Delay(delayWindow);

            // Only the latency and loss definitions are fetched, which keeps the stats query
            // small.
            IHostStatDef[] hostStatDefs = this.GetAllHostStatDefs()
                .Where(statDef => IsLatencyStat(statDef) || IsLossStat(statDef))
                .ToArray();
            (ICollector Collector, float Latency, int Loss)[] samples = new (ICollector, float, int)[collectorHosts.Count];

            try
            {
                for (int index = 0; index < collectorHosts.Count; index++)
                {
                    // Index order follows the dictionary's key enumeration, so each sample slot
                    // lines up with one collector.
                    ICollector collector = collectorHosts.Keys.ElementAt(index);
                    // Only the trace's own target host is queried, so Stats[0] below is that
                    // host's row.
                    IRouteHostStats stats = await collector.GetTraceStatsByHostIDsAsync(
                        new int[] { collector.TargetHost.HostID },
                        startedUtc,
                        DateTime.UtcNow,
                        hostStatDefs.Select(statDef => statDef.ID).ToArray(),
                        default(CancellationToken));
                    // Attaching the definitions lets GetValue resolve each stat; a missing value
                    // falls back to 0.
                    stats.SetStatDefs(new HostStatDefList(hostStatDefs));
                    float latency = stats.Stats[0].GetValue<float>(hostStatDefs.First(IsLatencyStat), 0f);
                    int loss = stats.Stats[0].GetValue<int>(hostStatDefs.First(IsLossStat), 0);
                    samples[index] = (collector, latency, loss);
                }
            }
            finally
            {
                // Collectors are closed only after all stats have been read, since reading needs an
                // open trace, and also when a read fails.
                foreach (KeyValuePair<ICollector, DiscoveredDeviceInfoDTO> collectorHost in collectorHosts)
                {
                    await collectorHost.Key.CloseAsync(false);
                }
            }

            // Example: A (loss 0, 40 ms), B (loss 0, 12 ms) and C (loss 2, 5 ms) give B, because
            // loss is compared first and latency only breaks ties.
            return samples
                .OrderBy(sample => sample.Loss)
                .ThenBy(sample => sample.Latency)
                .First()
                .Collector.TargetHost.IPAddress.ToString();
        }

        private static bool IsLatencyStat(IHostStatDef statDef)
        {
            return statDef.Name == "Avg";
        }

        private static bool IsLossStat(IHostStatDef statDef)
        {
            return statDef.Name == "PL";
        }

        public async Task<SidekickTargetLookupResultMessage> GetIPFromTarget(SidekickTargetLookupMessage request)
        {
            DiscoveredDeviceInfoDTO[] devices = new DiscoveredDeviceInfoDTO[0];
            // A request carrying the same name as the known-device lookup triggers discovery; any
            // other name is passed straight to the device lookup.
            if (request.SpecialName.Equals(HubSettings.HubConstants.Cm()))
            {
                devices = (await this.DiscoverDevicesAsync())?.ToArray() ?? new DiscoveredDeviceInfoDTO[0];
            }
            else
            {
                devices = (await this.GetDeviceLookup().LookupDevicesAsync(request.SpecialName)).ToArray();
            }

            // The request's name is echoed back so the caller can pair the reply with its request.
            return new SidekickTargetLookupResultMessage
            {
                LndDevices = this.ToLndDevices(devices),
                SpecialName = request.SpecialName
            };
        }

        public async Task HandleAlertActionAsync(IClientAlertActionEventArgs args)
        {
            // When no handler is set, the call completes without doing anything.
            if (this.alertActionHandler != null)
            {
                await this.alertActionHandler(args);
            }
        }

        public async Task HandleAlertEventAsync(IClientAlertActionEventArgs args)
        {
            if (this.alertEventHandler != null)
            {
                await this.alertEventHandler(args);
            }
        }

        public async Task CloseDownSquadRequestedAsync()
        {
            await this.CloseDownSquadAsync();
        }
    }
}
