using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Seldevel.Persistence
{
    /// <summary>The squads part of the session store.</summary>
    public class SquadPersistence
    {
        private readonly MigrationRunner store;

        public SquadPersistence(MigrationRunner store)
        {
            this.store = store;
        }

        public Task<ISquad> CreateSquadAsync(string description)
        {
            var squad = new Squad { Guid = Guid.NewGuid(), Description = description };
            squad.DbID = (int)store.Execute("INSERT INTO Squads (Guid, Description, Saved) VALUES ($guid, $description, 0)",
                ("$guid", squad.Guid.ToString()), ("$description", description));
            return Task.FromResult<ISquad>(squad);
        }

        public Task<ISquad> GetSquadAsync(string squadGuid)
        {
            var found = store.Query("SELECT DbID, Guid, Description FROM Squads WHERE Guid = $guid",
                r => (ISquad)new Squad { DbID = r.GetInt32(0), Guid = Guid.Parse(r.GetString(1)), Description = r.IsDBNull(2) ? null : r.GetString(2) },
                ("$guid", squadGuid));
            return Task.FromResult(found.FirstOrDefault());
        }

        /// <summary>Marks the squad as saved by the user.</summary>
        public Task SaveSquadAsync(int squadDbId)
        {
            store.Execute("UPDATE Squads SET Saved = 1 WHERE DbID = $id", ("$id", squadDbId));
            return Task.CompletedTask;
        }

        public Task SaveSquadSessionAsync(SquadSession session)
        {
            store.Execute("INSERT OR REPLACE INTO SquadSessions (SquadDbID, SessionID, ConfigID, TraceInterval, RunningState) VALUES ($squad, $session, $config, $interval, $state)",
                ("$squad", session.SquadDbID), ("$session", session.SessionID), ("$config", session.ConfigID),
                ("$interval", session.TraceInterval), ("$state", (int)session.RunningState));
            return Task.CompletedTask;
        }

        public Task RemoveSquadSessionAsync(string sessionId, int squadDbId)
        {
            store.Execute("DELETE FROM SquadSessions WHERE SquadDbID = $squad AND SessionID = $session", ("$squad", squadDbId), ("$session", sessionId));
            return Task.CompletedTask;
        }

        public Task<IEnumerable<ISquadSession>> ListSquadSessionsAsync(int squadDbId)
        {
            var found = store.Query("SELECT SquadDbID, SessionID, ConfigID, TraceInterval, RunningState FROM SquadSessions WHERE SquadDbID = $squad ORDER BY rowid",
                r => new SquadSession { SquadDbID = r.GetInt32(0), SessionID = r.GetString(1), ConfigID = r.IsDBNull(2) ? null : r.GetString(2), TraceInterval = r.GetInt32(3), RunningState = (byte)r.GetInt32(4) },
                ("$squad", squadDbId));
            return Task.FromResult<IEnumerable<ISquadSession>>(found);
        }

        public Task<SquadSummary> CreateSquadSummaryAsync(int squadDbId, string description, bool isAllTargets)
        {
            var summary = new SquadSummary { Guid = Guid.NewGuid(), Description = description, IsAllTargets = isAllTargets };
            summary.DbID = (int)store.Execute("INSERT INTO SquadSummaries (SquadDbID, Guid, Description, IsAllTargets) VALUES ($squad, $guid, $description, $all)",
                ("$squad", squadDbId), ("$guid", summary.Guid.ToString()), ("$description", description), ("$all", isAllTargets));
            return Task.FromResult(summary);
        }

        public Task<int> AddSummaryEntryAsync(int summaryDbId, string sessionId, int hostId)
        {
            return Task.FromResult((int)store.Execute("INSERT INTO SummaryEntries (SummaryDbID, SessionID, HostID) VALUES ($summary, $session, $host)",
                ("$summary", summaryDbId), ("$session", sessionId), ("$host", hostId)));
        }

        public Task<IEnumerable<SquadSummary>> ListSquadSummariesAsync(int squadDbId)
        {
            var summaries = store.Query("SELECT DbID, Guid, Description, IsAllTargets FROM SquadSummaries WHERE SquadDbID = $squad ORDER BY DbID",
                r => new SquadSummary { DbID = r.GetInt32(0), Guid = Guid.Parse(r.GetString(1)), Description = r.IsDBNull(2) ? null : r.GetString(2), IsAllTargets = r.GetBoolean(3) },
                ("$squad", squadDbId));
            foreach (var summary in summaries)
                summary.Entries.AddRange(store.Query("SELECT DbID, SessionID, HostID FROM SummaryEntries WHERE SummaryDbID = $summary ORDER BY DbID",
                    r => new SquadSummaryEntry { DbID = r.GetInt32(0), SessionID = r.GetString(1), HostID = r.GetInt32(2) },
                    ("$summary", summary.DbID)));
            return Task.FromResult<IEnumerable<SquadSummary>>(summaries);
        }
    }
}
