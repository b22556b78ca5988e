using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Core;
using Progress;
using Remoting;
using Seldevel.Controller;
using Seldevel.Licensing;
using Seldevel.Persistence;

namespace App.Remoting
{
    /// <summary>The ping server's stored sessions, session files and squads.</summary>
    public partial class MagHubRemoteService : RemotableService, IPingServer, IPingServerSettings, IDisposable
    {
        private NamedSemaphore currentMutex;
        private readonly ConcurrentDictionary<string, SummaryCollection> summariesByGuid = new ConcurrentDictionary<string, SummaryCollection>();
        private SummaryCollection allTargetSummary;
        private int adHocLoadCycles;

        public event Action<ISquad> OnSquadOpenComplete;
        public event Action OnSquadOpen;
        public event Action OnSquadNew;

        public void StartFlexMigration(bool isMigrationStart)
        {
            migrationRunner.Start(isMigrationStart);
        }

        #region Progress Stuff
        public IProgressInfo CreateProgressInfo()
        {
            var p = new ProgressInfo(Transport);
            lock (progressByCollector)
            {
                progressByCollector.Add(p.LoaderID, p);
            }

            // An entry leaves the map on whichever comes first, completion or cancellation. Both
            // removals take the same lock as the insert.
            p.CurrentOperationsCompleted += () => {
                lock (progressByCollector)
                {
                    progressByCollector.Remove(p.LoaderID);
                }
            };
            // If the token is already cancelled, Register runs the callback at once. Because the
            // entry is added first, that callback removes the entry that was just added.
            p.CancelTokenSource.Token.Register(() => {
                lock (progressByCollector)
                {
                    progressByCollector.Remove(p.LoaderID);
                }
            });

            return p;
        }

        public ProgressInfo GetProgressInfo(string loaderId)
        {
            ProgressInfo p;
            lock (progressByCollector)
                progressByCollector.TryGetValue(loaderId, out p);
            return p;
        }

        public ProgressRequestHandler ImportHandler
        {
            get { return importHandler; }
            set { importHandler = value; }
        }
        #endregion

        #region Stored sessions
        public async Task<ISessionSnapshot> GetStoredSessionSnapshotAsync(string sessionId)
        {
            return await migrationRunner.LoadSessionAsync(sessionId, false);
        }

        public async Task IncrementAdHocLoadCyclesAsync(int sucessfullyLoadedCount, bool success = true)
        {
            // A failed cycle subtracts the count. For example, a count of 3 with success false
            // changes the total by -3.
            int increment = success ? 1 : -1;
            adHocLoadCycles += increment * sucessfullyLoadedCount;
        }

        /// <summary>Reopens a stored session by its ID; null when there is none.</summary>
        public async Task<string> LoadSessionAsync(string sessionId)
        {
            return (await OpenCollectorAsync(sessionId, true, HubSettings.HubConstants.F()))?.CollectorID;
        }

        /// <summary>
        /// This returns "restart" while a running collector uses the session, else "deleted" or
        /// "not found". A stopped collector of the session is closed first.
        /// </summary>
        public async Task<string> DeleteSessionAsync(string sessionId)
        {
            var collector = FindCollector(sessionId);
            if (collector != null && collector.Status == CollectorStatus.Running)
                return "restart";
            if (collector != null)
                await collector.CloseAsync(false);
            stoppedCollectors.TryRemove(sessionId, out _);
            var found = await migrationRunner.LoadSessionAsync(sessionId, false) != null;
            await migrationRunner.DeleteSessionAsync(sessionId);
            return found ? "deleted" : "not found";
        }
        #endregion

        #region Session files
        public async Task<byte[]> SavePP2Async(string collectorId, DateTime start, DateTime end, int maxScatter,
            LicenseStatusMode licensingLevel, CancellationToken token = default)
        {
            return await ExportAsync(licensingLevel, start, end, collectorId, maxScatter);
        }

        public async Task SaveCsvAsync(string collectorId, Stream writableStream, bool includeHeader = true,
            string locale = "u", DateRange range = null, CancellationToken token = default)
        {
            await WriteCsvAsync(collectorId, writableStream, includeHeader, locale, range, token);
        }

        public async Task<string> LoadPPSampleAsync(byte[] compressedSamples, string describingName, CancellationToken token = default)
        {
            return await ImportSampleSetAsync(compressedSamples, -1, null, false, null, describingName, true, 0L, token);
        }

        /// <summary>Loads a session file: progress under progressKey, at most limit sample sets when positive.</summary>
        public async Task<string> LoadPP2Async(byte[] samples, string progressKey, int limit, bool isTransient, string preferredId,
            string hostName, bool persistSession, long timeoutTicks, CancellationToken token = default)
        {
            return await ImportSampleSetAsync(samples, limit, preferredId, isTransient, progressKey, hostName, persistSession, timeoutTicks, token);
        }
        #endregion

        #region Squads
        /// <summary>Makes a squad with this description and its all-targets summary, and opens it.</summary>
        public async Task<ISquad> StartNewSquad(string description)
        {
            var squad = await migrationRunner.GetSquadPersistence().CreateSquadAsync(description);
            await migrationRunner.GetSquadPersistence().CreateSquadSummaryAsync(squad.DbID, description, true);
            await OpenStoredSquadAsync(squad.Guid.ToString(), true);
            return currentSquad;
        }

        public ISquad GetCurrentSquad() => currentSquad;

        /// <summary>
        /// Closes the open squad: its collectors close, its summaries are dropped and its lock is
        /// released. The squad's stored sessions stay, so it opens again as it was.
        /// </summary>
        public async Task CloseDownSquadAsync()
        {
            var squad = currentSquad;
            // The squad is forgotten first, so closing its collectors does not take them out of it.
            currentSquad = null;
            foreach (var collector in collectors.Values.Concat(stoppedCollectors.Values).Distinct().ToList())
                await collector.CloseAsync(false);
            summariesByGuid.Clear();
            allTargetSummary = null;
            if (squad != null)
                squad.IsCurrentlyRunning = false;
            currentMutex?.Release();
            currentMutex = null;
        }

        private SummaryCollection FindSummaryByUniqueID(string summaryId)
        {
            if (allTargetSummary?.GetSummaryGuid() == summaryId)
                return allTargetSummary;
            summariesByGuid.TryGetValue(summaryId, out var summary);
            return summary;
        }

        internal HostCollector FindCollectorOfHost(string hostAddress, int hostId)
        {
            return collectors.Values.FirstOrDefault(c => c.GetHost(hostId)?.IPAddress?.ToString() == hostAddress);
        }

        internal Task<int> StoreSummaryEntryAsync(int summaryDbId, string sessionId, int hostId)
        {
            return migrationRunner.GetSquadPersistence().AddSummaryEntryAsync(summaryDbId, sessionId, hostId);
        }

        async Task<ICollector> IPingServer.GetCollectorByIDAsync(string collectorId) => await GetCollectorByIDAsync(collectorId);

        private Task<HostCollector> GetSessionById(string sessionId) => GetCollectorByIDAsync(sessionId);

        /// <summary>A summary took a host: its sessions stay in the store.</summary>
        private void OnSummaryChanged(SummaryCollection summary) => OnSessionsToReconfigureChanged(summary);

        /// <summary>
        /// The summary's sessions are kept locally, as a squad's imported sessions are, so the
        /// squad still reconfigures them and the summary's stored entries still find them when it
        /// opens again.
        /// </summary>
        private void OnSessionsToReconfigureChanged(SummaryCollection summary)
        {
            foreach (var collector in summary.GetEntries().Select(entry => entry.Collector).Distinct())
                global::Helpers.AsyncTaskRunner.Observe(collector.SetPersistenceModeAsync(SessionPersistenceMode.PersistLocally), OnNonFatalError);
        }
        #endregion
    }
}
