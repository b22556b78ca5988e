using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using App.Events;
using Core;
using TraceTargets;
using Nito.AsyncEx;
using Progress;
using Remoting;
using Seldevel.Controller;
using Seldevel.Licensing;
using Seldevel.Model;
using Seldevel.Persistence;
using Seldevel.Settings;
using System.Threading;

namespace App.Remoting
{
    public partial class MagHubRemoteService : RemotableService, IPingServer, IPingServerSettings, IDisposable
    {
        /// <summary>Collectors by ID: local and Magneto ones here, Sentinel ones in sentinelCollectors.</summary>
        private readonly ConcurrentDictionary<string, HostCollector> collectors = new ConcurrentDictionary<string, HostCollector>();
        private readonly ConcurrentDictionary<string, HostCollector> sentinelCollectors = new ConcurrentDictionary<string, HostCollector>();
        /// <summary>Collectors opened from a stored session but not running.</summary>
        private readonly ConcurrentDictionary<string, HostCollector> stoppedCollectors = new ConcurrentDictionary<string, HostCollector>();
        private readonly ConcurrentDictionary<string, AsyncLock> sessionLocks = new ConcurrentDictionary<string, AsyncLock>();
        private readonly Dictionary<string, ProgressInfo> progressByCollector = new Dictionary<string, ProgressInfo>();
        private Func<LicenseStatusMode> licenseModeProvider;
        private bool autoStartWorkers;
        /// <summary>The agent configuration this program was given, when it runs as an agent.</summary>
        private CloudConnectAgentConfig _cloudConnectAgentConfig;

        /// <summary>
        /// The program's ping server: its settings come from the storage, and the licence service
        /// answers every licence question (free mode while no licence is activated). The session
        /// store opens in the settings folder.
        /// </summary>
        public MagHubRemoteService(SettingStorage settings, ILicenseService licenseService)
        {
            localSettings = settings;
            currentSettings = settings;
            migrationRunner = new MigrationRunner(settings.Folder);
            sessionState = new SessionEntry(() => allTargetSummary);
            sessionManager = new OpenSessionRegistry();
            Host = new ServerHostInfo();
            dnsResolver = new DnsResolver();
            deviceLookup = new NetworkDeviceLookup();
            deviceLookupFactory = () => deviceLookup;
            collectorPool = new CollectorPool(settings);
            licenseProvider = licenseService.GetCurrent;
            licenseModeProvider = () => licenseService.GetCurrent().EffectiveMode;
            var configuration = settings.GetServerConfiguration(null);
            SetAppliedConfigID(configuration.ID);
            SetAppliedTraceInterval(configuration.Engine.TraceInterval);
        }

        public SettingStorage GetSettingStorage() => localSettings;

        public DnsResolver GetDnsResolver() => dnsResolver;

        public string GetDefaultConfigID() => GetSettingStorage().GetServerConfiguration(null).ID;

        public TimeSpan GetDefaultTraceInterval() => GetSettingStorage().GetServerConfiguration(null).Engine.TraceInterval;

        public IHostStatDef[] GetAllHostStatDefs() => HostStatDefList.All;

        /// <summary>The running or stopped collector with this ID; a stored one is opened when the store is there.</summary>
        public async Task<HostCollector> GetCollectorByIDAsync(string collectorId)
        {
            var collector = FindCollector(collectorId);
            if (collector == null && IsPersistenceInitialized())
                collector = await OpenCollectorAsync(collectorId, true, HubSettings.HubConstants.F());
            return collector;
        }

        /// <summary>
        /// Creates a collector and registers it: Sentinel collectors in sentinelCollectors, the
        /// others in collectors. It takes the default configuration and interval and is not
        /// started.
        /// </summary>
        private async Task<HostCollector> StartCollectorAsync(CollectorMode mode, string sessionUniqueId, long sessionId, string magnetoUniqueId,
            string sentinelUniqueId, long sentinelId, Func<HostCollector, HostRegistry, Task> initializationHandler)
        {
            var collectorId = string.IsNullOrEmpty(sessionUniqueId) ? Guid.NewGuid().ToString("N") : sessionUniqueId;
            var collector = new HostCollector(GetSettingStorage(), GetDnsResolver(), mode, collectorId, sessionId, magnetoUniqueId, sentinelUniqueId, sentinelId);
            collector.InitializationHandler = initializationHandler;
            collector.SetTraceInterval(GetAppliedTraceInterval());
            await collector.ApplySettingsAsync(GetAppliedConfigID());
            collector.ConfigurationChanged += OnConfigurationChangedAsync;
            collector.TraceIntervalChanged += OnTraceIntervalChangedAsync;
            collector.StatusChanged += e => OnCollectorStatusChangedAsync(e, collector);
            collector.CollectorException += OnNonFatalError;
            if (mode == CollectorMode.Sentinel)
                sentinelCollectors[collectorId] = collector;
            else
                collectors[collectorId] = collector;
            return collector;
        }

        public async Task PauseCollectorAsync(string collectorId)
        {
            var collector = FindCollector(collectorId);
            if (collector != null)
                await collector.PauseAsync();
        }

        /// <summary>Closes the collector; closing takes it out of the lists.</summary>
        public void StopCollector(string collectorId)
        {
            FindCollector(collectorId)?.CloseAsync(false).Wait();
        }

        private void OnFatalError(Exception ex)
        {
            fatalErrorHandler?.Invoke(ex);
        }

        private void OnNonFatalError(Exception ex)
        {
            errorRaised?.Invoke(ex);
        }

        /// <summary>Closes every collector; the settings stay as they are.</summary>
        public void Dispose()
        {
            foreach (var collector in collectors.Values.Concat(sentinelCollectors.Values).ToList())
                collector.CloseAsync(false).Wait();
            migrationRunner?.Dispose();
            base.Dispose();
        }

        public async Task<string> CreateNewTraceAsync(string hostName, IPAddress address,
                string targetName, string configuration, TimeSpan traceInterval, string sessionUniqueId,
                bool start)
        {
            // The collector is created in diagnostic mode with no cloud session, Magneto or
            // Sentinel ids.
            var ret = await CreateCollectorAsync(hostName, address, targetName, configuration, traceInterval,
                sessionUniqueId, 0L, CollectorMode.Diagnostic, "", "", 0, start, 0);

            return ret.CollectorID;
        }


        /// <summary>
        /// The collectors map is searched first and sentinelCollectors second. The result is null
        /// when the id is in neither.
        /// </summary>
        public HostCollector FindCollector(string collectorId)
        {
            HostCollector collector;
            collectors.TryGetValue(collectorId, out collector);
            if (collector == null)
            {
                sentinelCollectors.TryGetValue(collectorId, out collector);
            }
            return collector;
        }

        /// <summary>
        /// Only the collectors map is checked, not sentinelCollectors.
        /// </summary>
        public bool ContainsCollectorKey(string collectorId)
        {
            return collectors.ContainsKey(collectorId);
        }


        public void ResetCollectorPool()
        {
            collectorPool.Clear();
        }

        /// <summary>
        /// Any state other than Stopped counts here, which is broader than the Running-only filters
        /// below.
        /// </summary>
        public IEnumerable<ICollector> ListActiveCollectors()
        {
            var returnArray = new List<ICollector>();

            foreach (var keyValue in collectors)
            {
                var collector = keyValue.Value;
                if (collector.GetState() != CollectorState.Stopped)
                {
                    returnArray.Add(collector);
                }
            }

            return returnArray;
        }

        public async Task PauseAllRunningCollectorsAsync()
        {
            foreach (var collector in collectors)
            {
                if (collector.Value.GetState() == CollectorState.Running)
                {
                    await PauseCollectorAsync(collector.Key);
                }
            }
        }

        public string[] GetRunningCollectorsIDs()
        {
            return collectors.Values
                .Where(c => c.GetState() == CollectorState.Running)
                .Select(cc => cc.CollectorID).ToArray();
        }
        
        public ICollector[] ToCollectorArray()
        {
            return collectors.Values
                .Where(c => c.GetState() == CollectorState.Running)
                .Select<HostCollector, ICollector>(c => c).ToArray();
        }


        public IBaseConfiguration[] GetConfigurations()
        {
            return GetSettingStorage().GetServerConfigurations();
        }

        /// <summary>Restores a stored session into a collector: its target, under the session's name.</summary>
        private sealed class LoaderContext
        {
            public SessionData session;

            public async Task RunAsync(HostCollector collector, HostRegistry hosts)
            {
                if (collector.GetTargetHost() == null && !string.IsNullOrEmpty(session.HostName))
                    await collector.SetTargetAsync(session.HostName, null, session.Name);
            }
        }

        /// <summary>Builds the aggregation buckets of a collector's samples.</summary>
        private Task StartAggregationProcess(HostCollector collector, ProgressInfo progress, Action completed)
        {
            return collector.ProcessSampleSetAggregationAsync(progress).ContinueWith(t => completed?.Invoke());
        }

        /// <summary>
        /// Makes this program a Sentinel of the hub the config link names: the link is kept in
        /// the server settings and the cloud link's clients follow it. Other links are refused.
        /// </summary>
        public async Task UseMagHubConfigUrlAsync(string configUrl, bool fromAgentConfig)
        {
            if (!MagHubShared.MagHubConfigUrl.TryParse(configUrl, out var url) || url.Mode != MagHubShared.MagHubConfigMode.Sentinel)
                throw new CloudConnectException(HubSettings.HubConstants.QE());
            var settings = GetSettingStorage().GetServerSettings();
            settings.CloudServerSettings.IsSentinelClient = true;
            settings.CloudServerSettings.SentinelConfigUrl = configUrl;
            GetSettingStorage().SaveServerSettings(settings);
            if (hubService == null)
                hubService = CreateHubService();
            hubService.UpdateMagHubClients(true);
            cloudConnectConfigChanged?.Invoke(new CloudConnectConfigChangedArgs { MagnetoEnabled = IsMagnetoEnabled(), SentinelEnabled = true });
        }

        public Task<bool> IsMagnetoEnabledAsync()
        {
            return Task.FromResult(IsMagnetoEnabled());
        }

        public bool IsMagnetoEnabled()
        {
            return hubService?.MagnetoClient != null;
        }

        public Task<bool> IsSentinelEnabledAsync()
        {
            return Task.FromResult(IsSentinelClientEnabled());
        }

        public bool IsSentinelClientEnabled()
        {
            return GetSettingStorage().GetServerSettings().CloudServerSettings.IsSentinelClient;
        }

        /// <summary>
        /// Returns null when neither the saved session nor the stored address yields a collector.
        /// Throws if persistence is not initialized.
        /// </summary>
        private async Task<HostCollector> OpenCollectorAsync(string collectorId, bool persistPings, string traceTag)
        {
            if (!IsPersistenceInitialized())
                throw new Exception(HubSettings.HubConstants.px());

            // Opens for the same collector ID wait on one per-ID lock, so two callers cannot both
            // pass the stopped-collector check and start it twice.
            using (await sessionLocks.GetOrAdd(collectorId, (x) => new AsyncLock()).LockAsync())
            {
                var context = new LoaderContext();

                // A collector of the session that is still open, stopped or running, is the one
                // given: a session never has two.
                HostCollector collector;
                if (stoppedCollectors.TryGetValue(collectorId, out collector) || (collector = FindCollector(collectorId)) != null)
                    return collector;

                // Repository and lookup failures are reported and treated as "no saved session",
                // which sends the call to the address fallback below. Other exceptions propagate
                // to the caller.
                try
                {
                    context.session = await migrationRunner.LoadSessionAsync(collectorId, false);
                }
                catch (RepositoryException ex)
                {
                    OnFatalError(ex);
                    context.session = null;
                }
                catch (LookupException ex)
                {
                    OnFatalError(ex);
                    context.session = null;
                }

                if (context.session != null)
                {
                    if (!string.IsNullOrEmpty(traceTag))
                        context.session.SetTraceTag(traceTag);

                    if (context.session.Mode == CollectorMode.Sentinel)
                    {
                        if (context.session.ConfigID != hubService?.SentinelClient?.SentinelUniqueID)
                            OnNonFatalError(new Exception(string.Concat(new string[] { HubSettings.HubConstants.Nn(), collectorId, HubSettings.HubConstants.pY(), context.session.ConfigID, HubSettings.HubConstants.py(), hubService?.SentinelClient?.SentinelUniqueID, HubSettings.HubConstants.Bg() })));
                    }

                    collector = await StartCollectorAsync(context.session.Mode, context.session.SessionID, context.session.CloudSessionID, context.session.MagnetoUniqueID, context.session.ConfigID, context.session.SentinelID, context.RunAsync);
                    collector.SetSessionKey(context.session.GetKey());
                    await collector.AttachSessionAsync(context.session);
                    stoppedCollectors[collectorId] = collector;

                    if (persistPings)
                        await SaveSquadSessionAsync(collector);

                    // Stored samples are loaded only when the session has a GetKey() value. Worker
                    // startup happens only when no samples come back.
                    context.session.LoadHosts(collector.HostRegistry);
                    List<SampleSetRecord> samples = context.session.GetKey() == null ? null : context.session.LoadSamples();
                    if (samples != null)
                        collector.AddSamples(samples);
                    else if (autoStartWorkers)
                        await StartAggregationProcess(collector, null, null);

                    // Sentinel collectors never update the session state.
                    if (context.session.Mode != CollectorMode.Sentinel && sessionState != null)
                        await sessionState.UpdateAsync(collector, collector.GetTargetHost(), 0);

                    // The flag is false only when the license is Professional and the session's
                    // IsFinalHopOnly() is true.
                    await collector.AdjustRouteAsync(GetLicenseStatusProvider().Invoke() != LicenseStatusMode.Professional || !context.session.IsFinalHopOnly(), null);

                    return collector;
                }

                // With Magneto or Sentinel enabled there is no address fallback. The ID is handed
                // to the runner and null is returned.
                if (await IsMagnetoEnabledAsync() || await IsSentinelEnabledAsync())
                {
                    await migrationRunner.DeleteSessionAsync(collectorId);
                    return null;
                }

                var storedHost = await migrationRunner.GetSessionHostAsync(collectorId);

                if (string.IsNullOrEmpty(storedHost))
                {
                    await migrationRunner.DeleteSessionAsync(collectorId);
                    return null;
                }

                var newCollectorId = string.Empty;

                var remoteHost = TargetDescriptor.Parse(storedHost, false);
                IPAddress fromAddress;
                // A stored value that parses as an IP address becomes the source address.
                // Otherwise a fixed address from the hub constants is used.
                if (IPAddress.TryParse(storedHost, out fromAddress))
                {
                    newCollectorId = await CreateNewTraceAsync(remoteHost.GetHost(), fromAddress, remoteHost.GetAlias(), string.Empty, TimeSpan.FromMilliseconds(2500), collectorId, false);
                }
                else
                {
                    newCollectorId = await CreateNewTraceAsync(remoteHost.GetHost(), IPAddress.Parse(HubSettings.HubConstants.pZ()), remoteHost.GetAlias(), string.Empty, TimeSpan.FromMilliseconds(2500), collectorId, false);
                }

                // An empty result means no trace was created, so the caller gets null rather than
                // a lookup.
                if (string.IsNullOrEmpty(newCollectorId))
                {
                    return null;
                }

                return collectors[newCollectorId];
            }
        }

        /// <summary>Handles a status change of a collector.</summary>
        /// <param name="e">The <see cref="ICollectorStatusEventArgs"/> instance containing the event data.</param>
        /// <param name="collector">The collector whose status changed.</param>
        private async Task OnCollectorStatusChangedAsync(ICollectorStatusEventArgs e, HostCollector collector)
        {
            HostCollector removed;
            // A closed collector leaves the map for its mode and then the stopped set. Any other
            // status goes to SaveSquadSessionAsync instead.
            if (e.NewStatus == CollectorStatus.Closed)
            {
                if (collector.Mode == CollectorMode.Sentinel)
                {
                    sentinelCollectors.TryRemove(e.CollectorID, out removed);
                    await migrationRunner.GetSquadPersistence().RemoveSquadSessionAsync(collector.CollectorID, squadCache.DbID);
                }
                else
                {
                    // The runner is told only when this call actually removed the entry and a
                    // squad is present.
                    if (collectors.TryRemove(e.CollectorID, out removed) && currentSquad != null)
                    {
                        await migrationRunner.GetSquadPersistence().RemoveSquadSessionAsync(collector.CollectorID, currentSquad.DbID);
                    }
                }
                stoppedCollectors.TryRemove(collector.CollectorID, out removed);
            }
            else
            {
                // A collector that runs again is no longer a stopped one.
                if (e.NewStatus == CollectorStatus.Running)
                    stoppedCollectors.TryRemove(collector.CollectorID, out removed);
                await SaveSquadSessionAsync(collector);
            }

            // Sentinel collectors never raise the collector status handler.
            if (collector.Mode == CollectorMode.Sentinel || collectorStatusChanged == null)
                return;

            await collectorStatusChanged(e);
        }

    }
}
