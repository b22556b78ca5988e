using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Seldevel.Model
{
    /// <summary>A kind of probe the engine sends; its samples are read from the store.</summary>
    public class PingType
    {
        public static readonly PingType Icmp = new PingType("ICMP", "ICMP echo");

        /// <summary>Every ping type the engine knows; the first is the default.</summary>
        public static readonly PingType[] All = new[] { Icmp };

        public PingType(string id, string name)
        {
            ID = id;
            Name = name;
        }

        public string ID { get; }
        public string Name { get; }

        /// <summary>The type with this ID, else the default.</summary>
        public static PingType Find(string id) => All.FirstOrDefault(t => t.ID == id) ?? All[0];

        /// <summary>The sample sets of the store from one time to another, both included.</summary>
        public async Task<IEnumerable<SampleSetRecord>> GetSamplesAsync(DataRegistry registry, Hosts hosts, DateTime from, DateTime to, CancellationToken cancelToken)
        {
            cancelToken.ThrowIfCancellationRequested();
            using (await registry.AcquireDisposableLockAsync("GetSamples", hosts?.TargetHost?.HostID, from, to))
            {
                return registry.CachedSamples.GetRange(from, to);
            }
        }
    }

    public static class PacketTypes
    {
        /// <summary>The number the hub knows a ping type by: its place in the list.</summary>
        public static int GetGenericPacketType(PingType[] types, string pingTypeId)
        {
            return Math.Max(0, Array.FindIndex(types, t => t.ID == pingTypeId));
        }
    }
}
