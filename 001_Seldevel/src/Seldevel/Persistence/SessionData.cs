using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Seldevel.Model;

namespace Seldevel.Persistence
{
    /// <summary>
    /// A stored session's record. Its setters write through to the session store.
    /// </summary>
    /// <summary>What a list of stored sessions shows of each.</summary>
    public interface ISessionSnapshot
    {
        string SessionID { get; }
        string Name { get; }
        string HostName { get; }
        SessionPersistenceMode PersistenceMode { get; }
    }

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

        /// <summary>Keeps the session's samples, as session file bytes, with its record.</summary>
        public Task SaveDataAsync(byte[] sessionFile)
        {
            store.UpdateSession(SessionID, "Data", sessionFile);
            return Task.CompletedTask;
        }

        /// <summary>The key the collector writes this session under.</summary>
        public string GetKey() => SessionID;

        /// <summary>Keeps the collector's sample sets with the record (the reply times by host and time).</summary>
        public Task SaveAsync(DataRegistry samples, HostRegistry hosts, bool full)
        {
            var sets = samples.CachedSamples.GetRange(System.DateTime.MinValue, System.DateTime.MaxValue)
                .Select(s => new { s.SampleTime, s.ReplyTimes });
            return SaveDataAsync(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(sets)));
        }

        /// <summary>The sample sets kept by SaveAsync; null when none were kept.</summary>
        public System.Collections.Generic.List<SampleSetRecord> LoadSamples()
        {
            var data = LoadData();
            if (data == null)
                return null;
            var sets = JsonConvert.DeserializeObject<System.Collections.Generic.List<SampleSetRecord>>(Encoding.UTF8.GetString(data));
            return sets;
        }

        /// <summary>The session file bytes kept with the record, or null.</summary>
        public byte[] LoadData() => store.ReadSessionData(SessionID);
    }
}
