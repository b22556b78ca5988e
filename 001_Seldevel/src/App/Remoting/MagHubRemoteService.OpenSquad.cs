/*
 * Opens a stored squad and rebuilds its runtime state. OpenStoredSquadAsync closes the running
 * squad, loads the requested one from persistence and makes it current. It records its guid in the
 * server settings and takes a per-squad named semaphore. Then it reconfigures the squad's saved
 * sessions and rebuilds its summary collections with change handlers before raising the open
 * events. Errors during session reconfiguration go to errorRaised without failing the open. Any
 * other failure clears the current squad, closes down and rethrows.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Seldevel.Persistence;
using Seldevel.Controller;
using Remoting;
using MagHubShared;
using TraceTargets;
using Core;
using Utils;
using Seldevel.Model;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.ExceptionServices;
using Nito.AsyncEx;

namespace App.Remoting
{
    public partial class MagHubRemoteService: RemotableService, IPingServer, IPingServerSettings, IDisposable
    {
        /// <summary>
        /// An id with no registered collector is ignored without error.
        /// </summary>
        public async Task ClearMarkersAsync(string collectorId)
        {
            HostCollector collector;
            if (collectors.TryGetValue(collectorId, out collector))
            {
                await collector.ClearMarkersAsync();
            }
        }

        public async Task ReconfigureAsync(IEnumerable<ISquadSession> sessions)
        {
            // Sessions are reconfigured concurrently, and because the single-session overload
            // catches its own exceptions, one failing session does not fault this combined task.
            await Task.WhenAll(sessions.Select(s => ReconfigureAsync(s)));
        }

        public async Task ReconfigureAsync(ISquadSession session)
        {
            try
            {
                var c = await OpenCollectorAsync(session.SessionID, false, HubSettings.HubConstants.F());
                // A null collector is turned into an exception so the outer catch reports it
                // through errorRaised like any other failure.
                if (c == null)
                {
                    throw new Exception(HubSettings.HubConstants.Qk() + session.SessionID);
                }
                // Configuration and trace interval are applied before any restart, so a restarted
                // collector runs with them; TraceInterval is read as milliseconds, so 500 gives a
                // half-second interval.
                await c.ApplySettingsAsync(session.ConfigID);
                await c.SetTraceIntervalAsync(TimeSpan.FromMilliseconds(session.TraceInterval));
                if (session.RunningState == CollectorRunState.restarting)
                {
                    try
                    {
                        // A failed start is reported here, leaving the session configured but not
                        // running.
                        await c.StartAsync();
                    }
                    catch (Exception exc)
                    {
                        errorRaised?.Invoke(exc);
                    }
                }
            }
            catch (Exception exc)
            {
                errorRaised?.Invoke(exc);
            }
        }

        public async Task<OpenSquadResult> OpenSquadAsync(string squadGuid)
        {
            return await OpenStoredSquadAsync(squadGuid, false);
        }

        /// <summary>
        /// Opens the squad the program works in: the one opened last, or a new one with this
        /// description when there is none to open.
        /// </summary>
        public async Task<ISquad> OpenCurrentSquadAsync(string description)
        {
            var lastSquadGuid = GetSettingStorage().GetServerSettings().LastSquadGuid;
            // An already open last squad yields AlreadyOpen, which is not SquadNotFound, so
            // currentSquad is returned as is; only a missing squad falls through to a new one.
            if (lastSquadGuid != null && (await OpenSquadAsync(lastSquadGuid)).Status != OpenSquadResultStatus.SquadNotFound)
                return currentSquad;
            return await StartNewSquad(description);
        }

        private async Task<OpenSquadResult> OpenStoredSquadAsync(string squadGuid, bool isNewlyCreated)
        {
            // Asking for the squad that is already current returns AlreadyOpen without closing or
            // reloading it.
            if (squadGuid == currentSquad?.Guid.ToString())
            {
                return new OpenSquadResult() { Status = OpenSquadResultStatus.AlreadyOpen };
            }
            try
            {
                // The running squad is closed before the lookup, so even a SquadNotFound result
                // comes after that close.
                await CloseDownSquadAsync();

                var squad = await migrationRunner.GetSquadPersistence().GetSquadAsync(squadGuid);

                if (squad == null)
                {
                    return new OpenSquadResult() { Status = OpenSquadResultStatus.SquadNotFound };
                }
                squad.IsCurrentlyRunning = true;
                squad.IsNewlyCreated = isNewlyCreated;

                currentSquad = squad;
                squadCache = squad;

                // The guid is saved before the semaphore is taken, so it is recorded even when the
                // squad turns out to be in use.
                var settings = GetSettingStorage().GetServerSettings();
                settings.LastSquadGuid = currentSquad.Guid.ToString();
                GetSettingStorage().SaveServerSettings(settings);


                // An existing semaphore with this name is reused; otherwise one is created with
                // initial and maximum count 1, so only one wait succeeds until it is released.
                if (!NamedSemaphore.TryOpenExisting(HubSettings.HubConstants.QL() + squadGuid, out currentMutex))
                {
                    currentMutex = new NamedSemaphore(1, 1, HubSettings.HubConstants.QL() + squadGuid);
                }
                // Waits at most 200 ms; on timeout the exception reaches the outer catch, which
                // closes down and rethrows it.
                if (currentMutex.WaitOne(200) == false)
                {
                    currentMutex = null;
                    throw new SessionAlreadyInUseException(HubSettings.HubConstants.Ql() + squad.Description + HubSettings.HubConstants.QM());
                }

                var sessions = await migrationRunner.GetSquadPersistence().ListSquadSessionsAsync(squad.DbID);
                if (sessions.Any())
                {
                    await ReconfigureAsync(sessions);
                }

                var summaries = await migrationRunner.GetSquadPersistence().ListSquadSummariesAsync(squad.DbID);

                // The all-targets summary is only stored in allTargetSummary; other summaries get
                // their stored session entries, skipping any whose session is not found, and the
                // reconfigure handler.
                foreach (var summary in summaries)
                {
                    var summaryCollection = await SummaryCollection.GetSummaryAndAssignPingServerAsync(this, summary.IsAllTargets, Transport, summary.Description, summary.Guid.ToString());
                    summaryCollection.SetDatabaseID(summary.DbID);

                    if (summary.IsAllTargets)
                    {
                        allTargetSummary = summaryCollection;
                    }
                    else
                    {
                        foreach (var entry in summary.Entries)
                        {
                            var session = await GetSessionById(entry.SessionID);
                            if (session != null)
                            {
                                await summaryCollection.AddSessionAsync(session, session.GetHost(entry.HostID), entry.DbID);
                            }
                        }
                        // If a summary with the same guid is already registered, it is kept and
                        // this one is not added.
                        summariesByGuid.TryAdd(summaryCollection.GetSummaryGuid(), summaryCollection);
                        summaryCollection.SessionsToReconfigureChanged(new SessionsToReconfiguredChangedHandler(OnSessionsToReconfigureChanged));
                    }
                    // Every summary, including the all-targets one, gets the change handler.
                    summaryCollection.SummaryChanged(new SummaryChangedHandler(OnSummaryChanged));
                }

                // OnSquadOpenComplete receives the squad before the parameterless OnSquadOpen
                // fires.
                if (OnSquadOpenComplete != null)
                {
                    OnSquadOpenComplete(currentSquad);
                }
                if (OnSquadOpen != null)
                {
                    OnSquadOpen();
                }
                return new OpenSquadResult() { Status = OpenSquadResultStatus.Success };
            }
            catch (Exception exc)
            {
                currentSquad = null;
                await CloseDownSquadAsync();
                // Rethrowing through ExceptionDispatchInfo keeps the original stack trace.
                ExceptionDispatchInfo.Capture(exc).Throw();
            }
            return null;
        }

        public async Task OpenNewSquadAsync(string squadGuid)
        {
            // The squad is saved before it is opened as newly created; an unknown guid means
            // nothing is saved, opened or raised, and OnSquadNew is skipped when the open throws.
            var squad = await migrationRunner.GetSquadPersistence().GetSquadAsync(squadGuid);
            if (squad != null)
            {
                await migrationRunner.GetSquadPersistence().SaveSquadAsync(squad.DbID);
                await OpenStoredSquadAsync(squadGuid, true);
            }
            if (squad != null && OnSquadNew != null)
            {
                OnSquadNew();
            }
        }

        public async Task AddHostToSummaryAsync(string summaryID, string hostAddress, int hostID)
        {
            // A summary id that matches nothing is ignored.
            var summary = FindSummaryByUniqueID(summaryID);
            if (summary != null)
            {
                await summary.AddHostAsync(hostAddress, hostID);
            }
        }
    }
}
