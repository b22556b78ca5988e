using System.Threading.Tasks;

namespace Seldevel.Persistence
{
    /// <summary>
    /// A stored session's record. Its setters write through to the session store.
    /// </summary>
    public class SessionData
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
        public int Mode { get; internal set; }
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

        /// <summary>The session file bytes kept with the record, or null.</summary>
        public byte[] LoadData() => store.ReadSessionData(SessionID);
    }
}
