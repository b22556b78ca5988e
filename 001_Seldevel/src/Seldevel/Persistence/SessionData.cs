using System.Threading.Tasks;
using Newtonsoft.Json;
using Seldevel.Model;

namespace Seldevel.Persistence
{
    /// <summary>What a list of stored sessions shows of each.</summary>
    public interface ISessionSnapshot
    {
        string SessionID { get; }
        string Name { get; }
        string HostName { get; }
        SessionPersistenceMode PersistenceMode { get; }
    }

    /// <summary>
    /// A stored session's record. Its setters write through to the session store.
    /// </summary>
    public class SessionData : ISessionSnapshot
    {
        private readonly MigrationRunner store;

        internal SessionData(MigrationRunner store)
        {
            this.store = store;
        }

        public string SessionID { get; internal set; }
        public string HostName { get; internal set; }
        public string Name { get; internal set; }
        public string MagnetoUniqueID { get; internal set; }
        public string ConfigID { get; internal set; }
        public long SentinelID { get; internal set; }
        public long CloudSessionID { get; internal set; }
        public Seldevel.Controller.CollectorMode Mode { get; internal set; }
        public bool AllHops { get; internal set; }
        public bool Persist { get; internal set; }
        public long RequestID { get; internal set; }
        public SessionPersistenceMode PersistenceMode { get; internal set; }
        public DynamicDnsMode DnsMode { get; internal set; }
        public string TraceTag { get; internal set; }
        public long Created { get; internal set; }

        /// <summary>The session was made with its all-hops flag off.</summary>
        public bool IsFinalHopOnly() => !AllHops;

        public void SetName(string name)
        {
            Name = name;
            store.UpdateSession(SessionID, "Name", name);
        }

        public void SetTraceTag(string tag)
        {
            TraceTag = tag;
            store.UpdateSession(SessionID, "TraceTag", tag);
        }

        /// <summary>Takes the settings of the collector's history: the configuration it traced with.</summary>
        public void ApplySettings(string configId)
        {
            ConfigID = configId;
            store.UpdateSession(SessionID, "ConfigID", configId);
        }

        /// <summary>Drops the stored record: the session is not kept.</summary>
        public void Discard() => store.DeleteSessionAsync(SessionID);

        public Task SetPersistenceModeAsync(SessionPersistenceMode mode)
        {
            PersistenceMode = mode;
            store.UpdateSession(SessionID, "PersistenceMode", (int)mode);
            return Task.CompletedTask;
        }

        public Task SetDynamicDnsModeAsync(DynamicDnsMode mode)
        {
            DnsMode = mode;
            store.UpdateSession(SessionID, "DnsMode", (int)mode);
            return Task.CompletedTask;
        }

        /// <summary>The key the collector writes this session under.</summary>
        public string GetKey() => SessionID;

        /// <summary>The time of the newest sample set written so far; a save that is not full writes from there.</summary>
        private System.DateTime savedUpTo = System.DateTime.MinValue;

        /// <summary>
        /// Keeps the collector's hosts (address, names, alias, custom values) and its sample sets
        /// (the reply times by host and time) with the record: all sets when full, else those from
        /// the newest one written before. Nothing is kept once the record is gone.
        /// </summary>
        public Task SaveAsync(DataRegistry samples, HostRegistry hosts, bool full)
        {
            var sets = samples.CachedSamples.GetRange(full ? System.DateTime.MinValue : savedUpTo, System.DateTime.MaxValue);
            store.ExecuteAll(() =>
            {
                if (store.Query("SELECT 1 FROM Sessions WHERE SessionID = $id", r => true, ("$id", SessionID)).Count == 0)
                    return;
                foreach (var host in hosts.GetHosts())
                    store.Execute("INSERT OR REPLACE INTO SessionHosts VALUES ($id, $host, $address, $name, $alias, $values)",
                        ("$id", SessionID), ("$host", host.HostID), ("$address", host.IPAddress?.ToString()), ("$name", host.HostName), ("$alias", host.AliasName),
                        ("$values", JsonConvert.SerializeObject(host.CustomValues)));
                foreach (var set in sets)
                    store.Execute("INSERT OR REPLACE INTO SessionSampleSets VALUES ($id, $ticks, $times)",
                        ("$id", SessionID), ("$ticks", set.SampleTime.Ticks), ("$times", JsonConvert.SerializeObject(set.ReplyTimes)));
            });
            if (sets.Count > 0)
                savedUpTo = sets[sets.Count - 1].SampleTime;
            return Task.CompletedTask;
        }

        /// <summary>The sample sets kept by SaveAsync, oldest first; null when none were kept.</summary>
        public System.Collections.Generic.List<SampleSetRecord> LoadSamples()
        {
            var sets = store.Query("SELECT Ticks, ReplyTimes FROM SessionSampleSets WHERE SessionID = $id ORDER BY Ticks", r =>
            {
                var set = new SampleSetRecord(new System.DateTime(r.GetInt64(0), System.DateTimeKind.Utc));
                JsonConvert.PopulateObject(r.GetString(1), set.ReplyTimes);
                return set;
            }, ("$id", SessionID));
            return sets.Count == 0 ? null : sets;
        }

        /// <summary>Adds the hosts kept by SaveAsync to the registry, under their IDs.</summary>
        public void LoadHosts(HostRegistry hosts)
        {
            store.Query("SELECT HostID, IPAddress, HostName, AliasName, CustomValues FROM SessionHosts WHERE SessionID = $id", r =>
            {
                var host = new App.Remoting.HostRecord(r.GetInt32(0), r.IsDBNull(2) ? null : r.GetString(2), r.IsDBNull(1) ? null : System.Net.IPAddress.Parse(r.GetString(1)), r.IsDBNull(3) ? null : r.GetString(3));
                JsonConvert.PopulateObject(r.GetString(4), host.CustomValues);
                hosts.AddHostWithKnownID(host);
                return host;
            }, ("$id", SessionID));
        }
    }
}
