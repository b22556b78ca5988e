using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DataAccess;
using Microsoft.Data.Sqlite;

namespace Seldevel.Persistence
{
    /// <summary>
    /// The local session store: one SQLite file in the settings folder holding stored sessions with
    /// their hosts and sample sets, squads and their summaries. The schema is laid when the runner is made.
    /// </summary>
    public class MigrationRunner : IDisposable
    {
        private const string Schema =
            "CREATE TABLE IF NOT EXISTS Sessions (SessionID TEXT PRIMARY KEY, HostName TEXT, Name TEXT, MagnetoUniqueID TEXT, ConfigID TEXT, " +
            "SentinelID INTEGER, CloudSessionID INTEGER, Mode INTEGER, AllHops INTEGER, Persist INTEGER, RequestID INTEGER, " +
            "PersistenceMode INTEGER, DnsMode INTEGER, TraceTag TEXT, Created INTEGER);" +
            "CREATE TABLE IF NOT EXISTS SessionHosts (SessionID TEXT, HostID INTEGER, IPAddress TEXT, HostName TEXT, AliasName TEXT, CustomValues TEXT, PRIMARY KEY (SessionID, HostID));" +
            "CREATE TABLE IF NOT EXISTS SessionSampleSets (SessionID TEXT, Ticks INTEGER, ReplyTimes TEXT, PRIMARY KEY (SessionID, Ticks));" +
            "CREATE TABLE IF NOT EXISTS Squads (DbID INTEGER PRIMARY KEY AUTOINCREMENT, Guid TEXT, Description TEXT, Saved INTEGER);" +
            "CREATE TABLE IF NOT EXISTS SquadSessions (SquadDbID INTEGER, SessionID TEXT, ConfigID TEXT, TraceInterval INTEGER, RunningState INTEGER, PRIMARY KEY (SquadDbID, SessionID));" +
            "CREATE TABLE IF NOT EXISTS SquadSummaries (DbID INTEGER PRIMARY KEY AUTOINCREMENT, SquadDbID INTEGER, Guid TEXT, Description TEXT, IsAllTargets INTEGER);" +
            "CREATE TABLE IF NOT EXISTS SummaryEntries (DbID INTEGER PRIMARY KEY AUTOINCREMENT, SummaryDbID INTEGER, SessionID TEXT, HostID INTEGER);";

        private readonly SqliteConnection connection;
        private readonly SquadPersistence squads;

        public MigrationRunner(string settingsFolder)
        {
            Directory.CreateDirectory(settingsFolder);
            connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = Path.Combine(settingsFolder, "Sessions.db") }.ToString());
            connection.Open();
            Execute(Schema);
            squads = new SquadPersistence(this);
        }

        /// <summary>
        /// Brings the store's schema up to date. The flex migration setting changes nothing here:
        /// this store has a single schema.
        /// </summary>
        public void Start(bool isMigrationStart)
        {
            Execute(Schema);
        }

        public SquadPersistence GetSquadPersistence() => squads;

        public Task<SessionData> CreateSessionAsync(string sessionId, string hostName, string magnetoUniqueId, string configId,
            long sentinelId, long cloudSessionId, Seldevel.Controller.CollectorMode mode, bool allHops, bool persist, long requestId)
        {
            var session = new SessionData(this)
            {
                SessionID = sessionId,
                HostName = hostName,
                Name = hostName,
                MagnetoUniqueID = magnetoUniqueId,
                ConfigID = configId,
                SentinelID = sentinelId,
                CloudSessionID = cloudSessionId,
                Mode = mode,
                AllHops = allHops,
                Persist = persist,
                RequestID = requestId,
                Created = DateTime.UtcNow.Ticks
            };
            Execute("INSERT OR REPLACE INTO Sessions (SessionID, HostName, Name, MagnetoUniqueID, ConfigID, SentinelID, CloudSessionID, Mode, AllHops, Persist, RequestID, PersistenceMode, DnsMode, Created) " +
                "VALUES ($id, $host, $name, $magneto, $config, $sentinel, $cloud, $mode, $allHops, $persist, $request, $pm, $dns, $created)",
                ("$id", sessionId), ("$host", hostName), ("$name", hostName), ("$magneto", magnetoUniqueId), ("$config", configId),
                ("$sentinel", sentinelId), ("$cloud", cloudSessionId), ("$mode", (int)mode), ("$allHops", allHops), ("$persist", persist),
                ("$request", requestId), ("$pm", (int)session.PersistenceMode), ("$dns", (int)session.DnsMode), ("$created", session.Created));
            return Task.FromResult(session);
        }

        /// <summary>Loads a stored session; null when there is none and throwIfMissing is false.</summary>
        public Task<SessionData> LoadSessionAsync(string sessionId, bool throwIfMissing)
        {
            var found = Query("SELECT SessionID, HostName, Name, MagnetoUniqueID, ConfigID, SentinelID, CloudSessionID, Mode, AllHops, Persist, RequestID, PersistenceMode, DnsMode, TraceTag, Created FROM Sessions WHERE SessionID = $id",
                ReadSession, ("$id", sessionId));
            if (found.Count == 0 && throwIfMissing)
                throw new LookupException(sessionId);
            return Task.FromResult(found.Count == 0 ? null : found[0]);
        }

        /// <summary>All stored sessions, oldest first.</summary>
        public Task<SessionData[]> ListSessionsAsync()
        {
            return Task.FromResult(Query("SELECT SessionID, HostName, Name, MagnetoUniqueID, ConfigID, SentinelID, CloudSessionID, Mode, AllHops, Persist, RequestID, PersistenceMode, DnsMode, TraceTag, Created FROM Sessions ORDER BY Created",
                ReadSession).ToArray());
        }

        /// <summary>The stored sessions made for this Magneto.</summary>
        public async Task<ISessionSnapshot[]> ListSessionSnapshotsAsync(string magnetoUniqueId)
        {
            return (await ListSessionsAsync()).Where(s => s.MagnetoUniqueID == magnetoUniqueId).ToArray<ISessionSnapshot>();
        }

        /// <summary>The time span of a stored session's kept samples; both ends default when none are kept.</summary>
        public async Task<Seldevel.Model.DateTimeRange> GetSessionRangeAsync(string sessionId)
        {
            var samples = (await LoadSessionAsync(sessionId, false))?.LoadSamples();
            var range = new Seldevel.Model.DateTimeRange();
            if (samples != null && samples.Count > 0)
            {
                range.Start = samples.Min(s => s.SampleTime);
                range.End = samples.Max(s => s.SampleTime);
            }
            return range;
        }

        /// <summary>The host a stored session traced, or null when the session is unknown.</summary>
        public async Task<string> GetSessionHostAsync(string sessionId)
        {
            return (await LoadSessionAsync(sessionId, false))?.HostName;
        }

        public Task DeleteSessionAsync(string sessionId)
        {
            Execute("DELETE FROM Sessions WHERE SessionID = $id; DELETE FROM SessionHosts WHERE SessionID = $id; DELETE FROM SessionSampleSets WHERE SessionID = $id; " +
                "DELETE FROM SquadSessions WHERE SessionID = $id; DELETE FROM SummaryEntries WHERE SessionID = $id", ("$id", sessionId));
            return Task.CompletedTask;
        }

        /// <summary>Keeps the sync markers of a hub session.</summary>
        public Task SaveSyncStateAsync(Seldevel.Controller.SessionSyncMarkers state)
        {
            Execute("CREATE TABLE IF NOT EXISTS SyncStates (SessionID TEXT PRIMARY KEY, LastRouteID INTEGER, LastCommentUpdateID INTEGER, " +
                "LastExceptionBundleID INTEGER, LastHostUpdateID INTEGER, LastSampleSetID INTEGER);" +
                "INSERT OR REPLACE INTO SyncStates VALUES ($id, $route, $comment, $bundle, $host, $set)",
                ("$id", state.SessionID), ("$route", state.LastRouteID), ("$comment", state.LastCommentUpdateID),
                ("$bundle", state.LastExceptionBundleID), ("$host", state.LastHostUpdateID), ("$set", state.LastSampleSetID));
            return Task.CompletedTask;
        }

        internal void UpdateSession(string sessionId, string column, object value)
        {
            // The column name comes from SessionData's own setters, never from outside.
            Execute("UPDATE Sessions SET " + column + " = $value WHERE SessionID = $id", ("$value", value), ("$id", sessionId));
        }

        /// <summary>Runs the writes as one transaction.</summary>
        internal void ExecuteAll(Action writes)
        {
            lock (connection)
                using (var transaction = connection.BeginTransaction())
                {
                    writes();
                    transaction.Commit();
                }
        }

        private SessionData ReadSession(SqliteDataReader r)
        {
            return new SessionData(this)
            {
                SessionID = r.GetString(0),
                HostName = r.IsDBNull(1) ? null : r.GetString(1),
                Name = r.IsDBNull(2) ? null : r.GetString(2),
                MagnetoUniqueID = r.IsDBNull(3) ? null : r.GetString(3),
                ConfigID = r.IsDBNull(4) ? null : r.GetString(4),
                SentinelID = r.GetInt64(5),
                CloudSessionID = r.GetInt64(6),
                Mode = (Seldevel.Controller.CollectorMode)r.GetInt32(7),
                AllHops = r.GetBoolean(8),
                Persist = r.GetBoolean(9),
                RequestID = r.GetInt64(10),
                PersistenceMode = (SessionPersistenceMode)r.GetInt32(11),
                DnsMode = (DynamicDnsMode)r.GetInt32(12),
                TraceTag = r.IsDBNull(13) ? null : r.GetString(13),
                Created = r.GetInt64(14)
            };
        }

        internal long Execute(string sql, params (string, object)[] parameters)
        {
            lock (connection)
            {
                try
                {
                    using (var command = Command(sql, parameters))
                    {
                        command.ExecuteNonQuery();
                    }
                    return connection.GetLastRowIdInt64();
                }
                catch (SqliteException ex)
                {
                    throw new RepositoryException(ex.Message, ex);
                }
            }
        }

        internal List<T> Query<T>(string sql, Func<SqliteDataReader, T> read, params (string, object)[] parameters)
        {
            var result = new List<T>();
            lock (connection)
            {
                try
                {
                    using (var command = Command(sql, parameters))
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                            result.Add(read(reader));
                    }
                }
                catch (SqliteException ex)
                {
                    throw new RepositoryException(ex.Message, ex);
                }
            }
            return result;
        }

        private SqliteCommand Command(string sql, (string, object)[] parameters)
        {
            var command = connection.CreateCommand();
            command.CommandText = sql;
            foreach (var (name, value) in parameters)
                command.Parameters.AddWithValue(name, value ?? DBNull.Value);
            return command;
        }

        public void Dispose()
        {
            lock (connection)
                connection.Dispose();
        }
    }
}
