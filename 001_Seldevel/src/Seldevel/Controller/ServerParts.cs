using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using App.Remoting;
using Progress;
using Seldevel.NetworkDiscovery;

namespace Seldevel.Controller
{
    /// <summary>A link of the ping server to a hub server.</summary>
    public class HubLink : IDisposable
    {
        public void Dispose()
        {
        }
    }

    /// <summary>The program that hosts the ping server: who runs it and which build.</summary>
    public class ServerHostInfo
    {
        private readonly DefaultAppInfo app = new DefaultAppInfo();

        /// <summary>The user the program runs for; exported files carry it.</summary>
        public string GetUserName() => Environment.UserName;

        public string GetDisplayName() => app.GetDisplayName();

        public Seldevel.Common.BuildInfo GetBuildInfo() => app.GetInfo();

        /// <summary>The user and machine that imported sessions are stamped with.</summary>
        public string GetIdentity() => Environment.UserName + "@" + Environment.MachineName;
    }

    /// <summary>Packs exceptions for the hub's report.</summary>
    public class ExceptionBundler
    {
    }

    /// <summary>The connection settings the cloud link is built from.</summary>
    public class CloudLinkSettings
    {
    }

    /// <summary>The transport channel of remote callers.</summary>
    public class RemoteTransportChannel
    {
    }

    /// <summary>Time stamps of the server's statistics.</summary>
    public class TimestampProvider
    {
    }

    /// <summary>Looks up devices of the local network by a special target name.</summary>
    public class NetworkDeviceLookup
    {
        /// <summary>The devices the name stands for: the addresses of the bracketed name.</summary>
        public async Task<IEnumerable<DiscoveredDeviceInfoDTO>> LookupDevicesAsync(string specialName)
        {
            var name = specialName.Trim('[', ']');
            try
            {
                var addresses = await Dns.GetHostAddressesAsync(name);
                return addresses.Select(a => new DiscoveredDeviceInfoDTO { IPString = a.ToString(), Name = name }).ToList();
            }
            catch (System.Net.Sockets.SocketException)
            {
                return Enumerable.Empty<DiscoveredDeviceInfoDTO>();
            }
        }

        /// <summary>The IDs of this machine's network devices: the hardware addresses of the interfaces that are up.</summary>
        public Task<string[]> GetLocalDeviceIdsAsync()
        {
            return Task.FromResult(System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up)
                .Select(n => n.GetPhysicalAddress().ToString()).Where(id => id.Length > 0).Distinct().ToArray());
        }
    }

    /// <summary>Imports a file into a collector, reporting progress; gives the session name.</summary>
    public delegate Task<string> ProgressRequestHandler(string path, HostCollector collector, ProgressInfo progress, CancellationToken cancelToken);
}

namespace Seldevel.Controller
{
    /// <summary>The sessions the server keeps open for saving.</summary>
    public class OpenSessionRegistry
    {
        private readonly System.Collections.Concurrent.ConcurrentDictionary<string, App.Remoting.HostCollector> sessions =
            new System.Collections.Concurrent.ConcurrentDictionary<string, App.Remoting.HostCollector>();

        public System.Threading.Tasks.Task AddAsync(App.Remoting.HostCollector collector)
        {
            sessions[collector.CollectorID] = collector;
            return System.Threading.Tasks.Task.CompletedTask;
        }

        /// <summary>The collector is saved and leaves the list.</summary>
        public System.Threading.Tasks.Task RemoveAsync(App.Remoting.HostCollector collector)
        {
            sessions.TryRemove(collector.CollectorID, out _);
            return System.Threading.Tasks.Task.CompletedTask;
        }
    }
}
