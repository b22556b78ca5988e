namespace App.Remoting
{
    using global::Remoting;
    using Seldevel.Persistence;
    using Core;
    using App.Events;
    using System;
    using Exception = global::System.Exception;
    using System.Collections.Generic;
    using Seldevel.Controller;
    using System.Threading.Tasks;

    public partial class MagHubRemoteService : RemotableService, IPingServer, IPingServerSettings, IDisposable
    {
        private async Task OnConfigurationChangedAsync(IConfigurationChangedArgs args)
        {
            var collector = FindCollector(args.CollectorID);
            if (collector != null) await SaveSquadSessionAsync(collector);
        }

        private async Task OnTraceIntervalChangedAsync(ITraceIntervalChangedArgs args)
        {
            var collector = FindCollector(args.CollectorID);
            if (collector != null) await SaveSquadSessionAsync(collector);
        }

        private async Task OnFinalHopOnlyChangedAsync(IFinalHopOnlyChangedArgs args)
        {
            var collector = FindCollector(args.CollectorID);
            // Flips the collector's current flag instead of reading a value from the args.
            if (collector != null) await collector.SetFinalHopOnlyAsync(!collector.FinalHopOnly);
        }

        internal async Task SaveSquadSessionAsync(HostCollector collector)
        {
            // Non-Sentinel collectors need a current squad; without one nothing is stored and no
            // error is raised.
            if (collector.Mode != CollectorMode.Sentinel && currentSquad == null) return;

            int squadDbId;
            if (collector.Mode == CollectorMode.Sentinel)
            {
                // A Sentinel collector takes its squad from the cache, so a missing cache fails
                // loudly instead of storing a record with no squad.
                if (squadCache == null)
                    throw new Exception(HubSettings.HubConstants.pR() + collector.CollectorID + HubSettings.HubConstants.pr());
                squadDbId = squadCache.DbID;
            }
            else
            {
                squadDbId = currentSquad.DbID;
            }

            var session = new Seldevel.Persistence.SquadSession
            {
                ConfigID = collector.ConfigurationID ?? Guid.Empty.ToString(),
                TraceInterval = (int)(await collector.GetTraceIntervalAsync()).TotalMilliseconds,
                SquadDbID = squadDbId,
                SessionID = collector.CollectorID,
                RunningState = collector.Status == CollectorStatus.Running ? (byte)1 : (byte)0
            };
            // RunningState is 1 when running and 0 otherwise, and AdminPaused overrides it with 2.
            if (collector.Status == CollectorStatus.AdminPaused) session.RunningState = 2;

            await migrationRunner.GetSquadPersistence().SaveSquadSessionAsync(session);
        }

        async Task<Seldevel.Controller.ICollector> Seldevel.Controller.IPingServer.RetrieveCollectorAsync(string name)
        {
            var collector = await GetCollectorByIDAsync(name);
            // A missing collector throws here, while RetrieveLastSessionRawData returns null
            // instead.
            if (collector == null) throw new InvalidOperationException(HubSettings.HubConstants.pS() + name + HubSettings.HubConstants.ps());
            return collector;
        }

        async Task<string> Seldevel.Controller.IPingServer.RetrieveLastSessionRawData(string name)
        {
            var collector = await GetCollectorByIDAsync(name);
            return collector == null ? null : collector.CollectorID;
        }

        Task<WebStatResult[]> Seldevel.Controller.IPingServer.GetUidTraceStats(

                                            Seldevel.Controller.IPingserverWebStatRequest[] requests, int[] hostFilter)
        {
            return GetUidTraceStatsAsync(requests, hostFilter);
        }

        private async Task<WebStatResult[]> GetUidTraceStatsAsync(IPingserverWebStatRequest[] requests, int[] hostFilter)
        {
            var results = new List<WebStatResult>();
            // Every request adds exactly one entry, so results line up with requests by position
            // even when some fail.
            foreach (var request in requests)
            {
                try
                {
                    var parsed = global::TraceTargets.WebStatId.Parse(request.ID);
                    var collector = await GetCollectorByIDAsync(parsed.GetCollectorId());

                    Seldevel.Model.IRouteHostStats stats = null;
                    if (collector != null)
                    {
                        stats = await collector.GetTraceStatsByHostIDsAsync(new[] { parsed.GetHostId() ?? 1 },
                            request.Start, request.End, hostFilter);
                    }
                    // A missing collector leaves stats null and falls through to the no-records
                    // entry. Only the first stats entry is returned.
                    if (stats?.Stats?.Length > 0)
                    {
                        var host = collector.GetHost(parsed.GetHostId() ?? 1);
                        var entry = new WebStatEntry();
                        entry.SetAddress(host.IPAddress.ToString());
                        entry.SetName(string.IsNullOrEmpty(host.AliasName) ? host.PreferredName : host.AliasName);
                        entry.SetCollectorName(collector.CollectorName);
                        entry.SetStatValues(stats.Stats[0].StatValues);
                        results.Add(entry);
                    }
                    else // no records
                    {
                        var entry = new WebStatEntry();
                        entry.SetAddress(HubSettings.HubConstants.pT());
                        entry.SetName(HubSettings.HubConstants.pt());
                        entry.SetCollectorName(HubSettings.HubConstants.F());
                        entry.SetStatValues(Array.Empty<byte>());
                        results.Add(entry);
                    }
                }
                catch (Exception ex)
                {
                    var entry = new WebStatEntry();
                    entry.SetAddress(HubSettings.HubConstants.pU());
                    entry.SetName(ex.Message + HubSettings.HubConstants.pu() + request.ID + HubSettings.HubConstants.Bg());
                    entry.SetCollectorName(HubSettings.HubConstants.F());
                    entry.SetStatValues(Array.Empty<byte>());
                    results.Add(entry);
                    fatalErrorHandler?.Invoke(new Exception(ex.Message + HubSettings.HubConstants.pu() + request.ID + HubSettings.HubConstants.Bg(), ex));
                }
            }
            return results.ToArray();
        }

        private async Task<SessionData> SaveAsOfflineSessionAsync(string sessionId, string configId, string origin, long startTime, long endTime)
        {
            var collector = await GetCollectorByIDAsync(sessionId);
            // The live collector is closed before its stored session is deleted and recreated as
            // an Offline session.
            if (collector != null) await collector.CloseAsync(false);
            await DeleteSessionAsync(sessionId);
            var session = await migrationRunner.CreateSessionAsync(sessionId, configId, HubSettings.HubConstants.F(), origin, startTime, endTime, CollectorMode.Offline, false, false, 0L);
            await session.SetPersistenceModeAsync(SessionPersistenceMode.PersistLocally);
            return session;
        }

        internal async Task<HostCollector> LoadCollectorAsync(string sessionId, MagHubShared.SessionSyncState.ISessionSyncState syncState)
        {
            var state = new SessionSyncMarkers();
            state.SetSessionID(sessionId);
            state.SetLastRouteID(syncState.LastRouteID);
            state.SetLastCommentUpdateID(syncState.LastCommentUpdateID);
            state.SetLastExceptionBundleID(syncState.LastExceptionBundleID);
            state.SetLastHostUpdateID(syncState.LastHostUpdateID);
            state.SetLastSampleSetID(syncState.LastSampleSetID);
            // The sync markers are stored before the collector is opened.
            await migrationRunner.SaveSyncStateAsync(state);

            var collector = await OpenCollectorAsync(sessionId, true, HubSettings.HubConstants.F());
            // This stores the newly opened collector's session record.
            await SaveSquadSessionAsync(collector);
            return collector;
        }
    }
}
