using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Seldevel.Model;

namespace App.Remoting
{
    public delegate void SummaryChangedHandler(SummaryCollection summary);
    public delegate void SessionsToReconfiguredChangedHandler(SummaryCollection summary);

    /// <summary>
    /// A summary of a squad: hosts picked from its sessions and shown together. A new host is
    /// kept as an entry of the summary in the session store.
    /// </summary>
    public class SummaryCollection
    {
        private readonly MagHubRemoteService server;
        private readonly List<(HostCollector Collector, IHost Host, int EntryDbID)> entries = new List<(HostCollector, IHost, int)>();
        private SummaryChangedHandler summaryChanged;
        private SessionsToReconfiguredChangedHandler sessionsToReconfigureChanged;
        private int dbId;

        private SummaryCollection(MagHubRemoteService server, bool isAllTargets, string description, string guid)
        {
            this.server = server;
            IsAllTargets = isAllTargets;
            Description = description;
            Guid = guid;
        }

        public bool IsAllTargets { get; }
        public string Description { get; }
        public string Guid { get; }

        public static Task<SummaryCollection> GetSummaryAndAssignPingServerAsync(MagHubRemoteService server, bool isAllTargets, object transport, string description, string guid)
        {
            return Task.FromResult(new SummaryCollection(server, isAllTargets, description, guid));
        }

        public void SetDatabaseID(int id) => dbId = id;

        public string GetSummaryGuid() => Guid;

        public IEnumerable<(HostCollector Collector, IHost Host)> GetEntries() => entries.Select(e => (e.Collector, e.Host)).ToList();

        public void SummaryChanged(SummaryChangedHandler handler) => summaryChanged += handler;

        public void SessionsToReconfigureChanged(SessionsToReconfiguredChangedHandler handler) => sessionsToReconfigureChanged += handler;

        public Task AddSessionAsync(HostCollector collector, IHost host, int entryDbId)
        {
            entries.Add((collector, host, entryDbId));
            sessionsToReconfigureChanged?.Invoke(this);
            return Task.CompletedTask;
        }

        /// <summary>Adds the host with this address and ID from the squad's open sessions; unknown hosts are ignored.</summary>
        public async Task AddHostAsync(string hostAddress, int hostID)
        {
            var collector = server.FindCollectorOfHost(hostAddress, hostID);
            if (collector == null)
                return;
            var entryDbId = await server.StoreSummaryEntryAsync(dbId, collector.CollectorID, hostID);
            await AddSessionAsync(collector, collector.GetHost(hostID), entryDbId);
            summaryChanged?.Invoke(this);
        }
    }
}
