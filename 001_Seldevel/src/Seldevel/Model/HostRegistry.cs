using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using App.Remoting;
using Core;

namespace Seldevel.Model
{
    /// <summary>The hosts a collector knows, by ID (from 1, in the order they were found).</summary>
    public class HostRegistry
    {
        private readonly ConcurrentDictionary<int, HostRecord> hosts = new ConcurrentDictionary<int, HostRecord>();
        private int lastHostId;

        /// <summary>Raised after a host's name, alias or custom value changed.</summary>
        public event Action<HostRecord> HostChanged;

        private long lastUpdateNumber;

        public int Count => hosts.Count;

        /// <summary>The route's target.</summary>
        public HostRecord TargetHost { get; private set; }

        public void SetTargetHost(HostRecord host) => TargetHost = host;

        /// <summary>A host that comes with its number, as the hub has it.</summary>
        public void AddHostWithKnownID(HostRecord host)
        {
            hosts[host.HostID] = host;
            lock (hosts)
                lastHostId = Math.Max(lastHostId, host.HostID);
        }

        /// <summary>Host changes are numbered in order, so the hub can ask for those after a number.</summary>
        public long LastUpdateNumber => Interlocked.Read(ref lastUpdateNumber);

        public long GetNextUpdateNumber() => Interlocked.Increment(ref lastUpdateNumber);

        public HostRecord GetHostByHostID(int hostId)
        {
            hosts.TryGetValue(hostId, out var host);
            return host;
        }

        /// <summary>The hosts numbered after this one.</summary>
        public HostRecord[] GetHostsCopyAfterUpdateNumber(long updateNumber) => GetHosts().Where(h => h.HostID > updateNumber).ToArray();

        public IEnumerable<HostRecord> GetHosts() => hosts.Values.OrderBy(h => h.HostID).ToList();

        /// <summary>The host with this address, added when it is new.</summary>
        public HostRecord GetOrAdd(IPAddress address, string hostName)
        {
            lock (hosts)
            {
                var host = hosts.Values.FirstOrDefault(h => Equals(h.IPAddress, address));
                if (host != null)
                    return host;
                host = new HostRecord(Interlocked.Increment(ref lastHostId), hostName, address, null);
                hosts[host.HostID] = host;
                return host;
            }
        }

        /// <summary>Looks up the host's name in the background; the name is set when one is found.</summary>
        public void BeginResolveDnsName(DnsResolver resolver, HostRecord host)
        {
            if (resolver == null || host?.IPAddress == null)
                return;
            Task.Run(async () =>
            {
                var name = await HostNameResolver.ResolveHostNameAsync(resolver.Client, host.IPAddress);
                if (!string.IsNullOrEmpty(name) && name != host.IPAddress.ToString())
                    SetHostName(host, name);
            });
        }

        public void SetHostName(HostRecord host, string name)
        {
            host.HostName = name;
            HostChanged?.Invoke(host);
        }

        public Task SetAliasNameAsync(HostRecord host, string alias)
        {
            host.AliasName = alias;
            HostChanged?.Invoke(host);
            return Task.CompletedTask;
        }

        public Task SetCustomValueAsync(HostRecord host, string name, string value)
        {
            host.SetProperty(name, value);
            HostChanged?.Invoke(host);
            return Task.CompletedTask;
        }
    }
}
