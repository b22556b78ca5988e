using System.Collections.Generic;
using System.Linq;
using System.Collections.Concurrent;
using System.Net;
using Seldevel.Model;

namespace App.Remoting
{
    /// <summary>
    /// A host the engine traces: its ID within the collector, address, resolved name, alias and
    /// custom values.
    /// </summary>
    public class HostRecord : IHost
    {
        private readonly ConcurrentDictionary<string, string> customValues = new ConcurrentDictionary<string, string>();

        /// <summary>The custom values by name, as the session store keeps them.</summary>
        internal ConcurrentDictionary<string, string> CustomValues => customValues;

        public HostRecord(int hostId, string hostName, IPAddress address, string alias)
        {
            HostID = hostId;
            HostName = hostName;
            IPAddress = address;
            AliasName = alias;
        }

        public int HostID { get; set; }
        public string HostKey => HostID.ToString();
        public IPAddress IPAddress { get; set; }
        public string HostName { get; set; }
        public string AliasName { get; set; }

        /// <summary>Sets the address; false when it changed.</summary>
        public bool SetIPAddress(IPAddress address)
        {
            var same = Equals(IPAddress, address);
            IPAddress = address;
            return same;
        }

        /// <summary>The host's number at the hub, and its number in the Magneto's model.</summary>
        public long ObjectID { get; set; }
        public long ModelID { get; set; }

        /// <summary>The resolved name when there is one, else the address.</summary>
        public string FullDisplayName => IPAddress == null || PreferredName == IPAddress.ToString() ? PreferredName : PreferredName + " (" + IPAddress + ")";
        public string PreferredName => string.IsNullOrEmpty(HostName) ? IPAddress?.ToString() : HostName;

        public string GetProperty(string name)
        {
            customValues.TryGetValue(name, out var value);
            return value;
        }

        public void SetProperty(string name, string value)
        {
            if (value == null)
                customValues.TryRemove(name, out _);
            else
                customValues[name] = value;
        }
    }
}

namespace App.Remoting
{
    /// <summary>A route of a session: its hosts from the first hop to the target, as the hub numbers it.</summary>
    public class RouteRecord
    {
        public RouteRecord(HostRecord[] hosts)
        {
            Hosts = hosts;
        }

        public HostRecord[] Hosts { get; }

        /// <summary>The hosts by their place on the route.</summary>
        public IEnumerable<KeyValuePair<int, HostRecord>> AllHosts => Hosts.Select((host, index) => new KeyValuePair<int, HostRecord>(index, host));

        public long ObjectID { get; set; }

        public long RouteID { get; set; }

        /// <summary>Set when the route came from the hub rather than from a trace.</summary>
        public bool Assign { get; set; }
    }
}
