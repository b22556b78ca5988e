using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using App.Events;
using App.Extensions;
using Core;
using Remoting;
using Seldevel.Controller;
using Seldevel.Licensing;
using Seldevel.Lnd.Info.GetInfo;
using Seldevel.Model;
using Seldevel.Persistence;
using Seldevel.Pro.Functions;
using Seldevel.Settings;
using static CoreLib.Native.WithoutLibraryApis;
using MagHubClientConnectionState = MagHubClient.MagHubClientConnectionState;
using MetaSettings = MetaUI.MetaSettings;

namespace App.Remoting
{
    public partial class MagHubRemoteService : RemotableService, IPingServer, IPingServerSettings, IDisposable
    {
        #region Tracing Stuff

        /// <summary>
        /// Results are positional: outputArray[i] answers arrayOfWebStatRequests[i]. A null request
        /// leaves null in its slot. Requests run one after another, and empty input returns an
        /// empty array.
        /// </summary>
        public async Task<WebStatResult[]> GetTraceStatsByWebRequestsAsync(IPingserverWebStatRequest[] arrayOfWebStatRequests, int[] bucketArray)
        {
            var outputArray = new WebStatResult[arrayOfWebStatRequests.Length];
            var index = 0;
            foreach (var webSS in arrayOfWebStatRequests)
            {
                if (webSS != null)
                {
                    var s = await GetTraceStatsByWebRequestAsync(webSS, bucketArray);
                    outputArray[index] = s;
                }

                // The index advances for null entries too, which keeps results aligned with their
                // requests.
                index++;
            }

            return outputArray;
        }

        /// <summary>
        /// No collector is started locally. A create request is queued on the hub and a state
        /// update is pushed. The returned id comes from the built settings rather than the
        /// collectorId argument.
        /// </summary>
        public async Task<string> CreateNewTraceOnSentinel(string host, string collectorId, string sessionId, TimeSpan duration,
            long samplePeriodMs, string startingPingDestination, bool isFlex,
            string localPingDestination = "", long localPingPeriodMs = 0)
        {
            var knownCollectorInfo = GetKnownCollectorInfoBySessionId(sessionId);
            var collectorKey = GetCollectorKeyFrom(collectorId);
            // A zero or negative local period falls back to the sample period. For example,
            // localPingPeriodMs 0 with samplePeriodMs 5000 gives 5000.
            var locPeriod = localPingPeriodMs <= 0 ? samplePeriodMs : localPingPeriodMs;

            if (string.IsNullOrWhiteSpace(localPingDestination))
                localPingDestination = LocalPingOptions.BestLocalPing();

            // Build the create session object...
            var req = new CreateSentinelSessionRequestState()
            {
                requestType = "createSession",
                sessionId = sessionId,                
                settings = new ClientSentinelSessionSettings(knownCollectorInfo, collectorKey, duration, 
                    host, samplePeriodMs, startingPingDestination, 
                    localPingDestination, locPeriod,
                    ContainsCollectorKey(collectorKey) == false)
            };

            // Track that we have a pending create request
            hubService.AddCreateSessionRequest(req);
            
            // The pending request is registered before the state update is sent.
            await SendSentinelStateUpdateAsync();
            
            // The adoption handler is optional here and is skipped when absent.
            // LoadSessionsForAdoption throws instead.
            AdoptionHandler?.Invoke(new[] { sessionId });

            return req.settings.collectorId;
        }

        private async Task<HostCollector> CreateCollectorAsync(string sessionId, IPAddress localBind, string aClientChosenCollectorName,
            string aStartingPingDestination, TimeSpan warmupTime, string warmupPingDestination,
            long samplePeriodMs, CollectorMode aCollectorMode,
            string localPingDestination, string localPing, long localPinPeriod, bool isSentinelEnabled, long userId)
        {
            var aKnownCollectorInfo = GetKnownCollectorInfoBySessionId(sessionId);

            var actualCollectorId = GetCollectorKeyFrom(aClientChosenCollectorName);
            
            // The best local ping destination is filled in only outside cloud agent mode. In that
            // mode an empty destination passes through unchanged.
            if (!Utils.IsCloudAgentMode(IsInAgentMode))
            {
                if (string.IsNullOrWhiteSpace(localPingDestination))
                    localPingDestination = LocalPingOptions.BestLocalPing();
            }
            
            if (localPinPeriod <= 0) 
                localPinPeriod = samplePeriodMs;

            // A collector returned here with the same derived id aborts creation before any
            // known-collector info is recorded or any collector is stopped.
            foreach (var collector in (await GetRunningCollectorsAsync()))
            {
                if (collector.GetCollectorId().Equals(actualCollectorId))
                    throw new Exception("Another trace is already running on this collector.");
            } 

            // A session seen for the first time gets a known-collector record, keyed by the
            // derived collector id and stored immediately.
            if (aKnownCollectorInfo == null)
            {
                aKnownCollectorInfo = new KnownCollectorInfo()
                {
                    CollectorId = actualCollectorId, CollectorFriendlyName = aClientChosenCollectorName,
                    SessionId = sessionId
                };
                await RecordKnownCollectorInfoAsync(aKnownCollectorInfo).ConfigureAwait(false);
            }

            if (aCollectorMode == CollectorMode.Diagnostic)
            {
                // Re-creating a diagnostic collector for the same session is refused when Sentinel
                // is enabled. Otherwise the old collector is stopped so the new one can take its
                // key.
                if (ContainsCollectorKey(collectorId: actualCollectorId) &&
                    GetRunningCollectorByID(actualCollectorId).Session.SessionId == sessionId)
                {
                    if (isSentinelEnabled)
                    {
                        throw new Exception("Sentinel sessions are limited to one at a time on this Sentinel instance.");
                    }
                    
                    StopCollector(actualCollectorId);
                }
            }


            // QueryWaitMs is 850 when the bind address is publicly routable and 0 otherwise.
            CollectorStartupParameters exStartupParameters = new CollectorStartupParameters() {
                Duration = -1,
                CollectorMode = aCollectorMode,
                FlexKey = Guid.Empty,
                SamplePeriodMs = samplePeriodMs,
                LocalSource = localBind,
                Destination = aStartingPingDestination, 
                WarmupDestination = warmupPingDestination, 
                WarmupTime = warmupTime, 
                QueryWaitMs = Utility.IsPubliclyRoutableAddress(localBind) ? 850 : 0,
                ProcessId = Process.GetCurrentProcess().Id,
                LocalPing = localPing, 
                LocalPingDestination = localPingDestination, 
                LocalPingPeriod = localPinPeriod
            };

            if (IsInAgentMode == false)
                SetReceivingFlexEnabled(aStartupParameters: exStartupParameters);

            // These casts throw InvalidCastException if the session is not a MemorySession. The
            // regroup limit is 1 in production server mode and 10 otherwise.
            aKnownCollectorInfo.SessionId = sessionId;
            ((MemorySession) aKnownCollectorInfo.Session).SetSampleAggregateRetentionPolicy(FlexConnectUserSettings.SsSettings.SsLimit, 
                IsProductionServerMode ? 1 : 10);
            ((MemorySession) aKnownCollectorInfo.Session).UserId = userId;

            var createTraceResult = await CreateAndStartCollectorAsync(actualCollectorId, aClientChosenCollectorName, aKnownCollectorInfo.Session, 
                aStartupParameters: exStartupParameters).ConfigureAwait(false);
            if (IsInAgentMode == false)
            {
                LicensingState ls = null;

                // Outside agent mode every create waits a fixed 7 seconds before the licensing
                // refresh, so this method returns no sooner than that.
                await Task.Delay(7000);

                // A failed licensing refresh leaves ls null, and both notification branches below
                // are skipped.
                try {
                    ls = await LicensingManager.GetRefreshedLicensingStateAsync(aWaitForPendingServiceUpdate: true).ConfigureAwait(false);
                }
                catch (Exception) { }

                // The upsell notice takes priority over the trial notice, so at most one is
                // raised. Neither is raised when HasUnviableTip is set.
                if (ls != null && ls.ShouldUpsell && ls.HasUnviableTip == false)
                {
                    HostCollector getRunningCollectorByID = GetRunningCollectorByID(exStartupParameters.CollectorId);
                    aLicensingServerError =
                        Utility.Normalized($"A {ls.ExpirationTitle} " + "(limited to stored session history)");
                    await OnCollectorStatusChangedAsync(new LicenseStatusEventArgs($"\"{LicensingManager.Instance().GetLastErrorMessage()}\""),
                        getRunningCollectorByID).ConfigureAwait(false);
                }
                else if (ls != null && ls.TrialWillExpire && ls.HasUnviableTip == false)
                {
                    HostCollector getRunningCollectorByID = GetRunningCollectorByID(exStartupParameters.CollectorId);
                    aLicensingServerError = Utility.Normalized(ls.ExpirationTitle);
                    await OnCollectorStatusChangedAsync(new LicenseStatusEventArgs($"\"{LicensingManager.Instance().GetLastErrorMessage()}\""),
                        getRunningCollectorByID).ConfigureAwait(false);
                }

                // LND is started only outside agent mode and only when it is not disabled.
                if(!Utils.isLndDisabled)
                    Seldevel.Lnd.LndManager.StartLnd(createTraceResult.GetSession().SessionId);
            }
            // The known-collector info is written again after the collector starts, even when it
            // was first recorded above.
            await RecordKnownCollectorInfoAsync(knownCollectorInfo: aKnownCollectorInfo).ConfigureAwait(false);
            return createTraceResult;
        }

        /// <summary>
        /// This throws when no adoption handler is installed.
        /// </summary>
        public Task LoadSessionsForAdoption(IEnumerable<string> sessionIds)
        {
            if (AdoptionHandler == null) throw new InvalidOperationException("Callback was not installed to respond to adopt request!");
            return AdoptionHandler(sessionIds);
        }

        #endregion

        #region MAHUB

        private async Task<ISessionSnapshot[]> LoadStoredSessionsAsync()
        {
            if (IsMagnetoEnabled() == false)
                return null;

            var remoteCollectorsState = await MagnetoFlexClient().GetRemoteCollectorStatesAsync().ConfigureAwait(false);
            // Only the first 1024 states have their collector info registered and attached. The
            // loop below still walks every entry.
            for (int i = 0; i < Math.Min(remoteCollectorsState.Length, 1024); i++)
            {
                RemoteCollectorState s = remoteCollectorsState[i];
                this.GetOrSetCollectorInfoForSessionWithoutCloudReporting(s.SessionId, null, null);
                s.KnownCollectorInfo = GetKnownCollectorInfoByCollectorId(s.CollectorId);
            }

            // The states are walked in reverse and dropped ones are set to null in place. Entries
            // with a blank session id are skipped before that step, so they are never nulled and
            // still appear in the returned list.
            for (int i = remoteCollectorsState.Length - 1; i >= 0; --i)
            {
                RemoteCollectorState s = remoteCollectorsState[i];
                if (string.IsNullOrWhiteSpace(s.SessionId))
                    continue;
                var collector = GetRunningCollectorByID(s.CollectorId);
                s.IsRunning = collector != null;
                var doesSessionSnapshotExist = await keyValueStore.CheckAnyNodeRecordMatchPrefixKeyAsync(SessionPrefix + s.SessionId);
                // A snapshot is built and written only when no record exists under the session
                // prefix key. Existing stored snapshots are never overwritten here.
                if (doesSessionSnapshotExist == false)
                {
                    if (string.IsNullOrWhiteSpace(s.ConfigJson))
                        s.ConfigJson = null;
                    if (string.IsNullOrWhiteSpace(s.Name))
                        s.Name = null;
                    s.CollectorCount = GetCollectorCount();
                    s.PrepareForJsConsumption();
                    var getSessionSnapshot = s.GetSessionSnapshot();
                    s.KnownCollectorInfo.SessionState = SessionState.Stopped;
                    if (collector != null)
                    {
                        // See if we can find the actual end time...
                        var samples = await collector.Session.LoadMostRecentSamplesAsync(1);
                        if (samples.Length > 0)
                        {
                            // An EndingSampleTime already on the state is kept. The latest
                            // sample's time fills it only when it is missing, and the first sample
                            // is loaded only when the start time is also missing.
                            var last = s.EndingSampleTime ?? samples.Max(ss => ss.SampleTime);
                            s.EndingSampleTime = last;
                            if (s.StartingSampleTime == null)
                            {
                                var first = await collector.Session.LoadFirstSampleAsync();
                                s.StartingSampleTime = first.SampleTime;
                            }
                        }
                        else // empty running session
                        {
                            // A running collector with no samples gets default times for both
                            // start and end.
                            s.EndingSampleTime = s.StartingSampleTime = default;
                        }
                    }
                    getSessionSnapshot = s.GetSessionSnapshot();
                    await keyValueStore.WriteAsync(SessionPrefix + s.SessionId, getSessionSnapshot);
                }

                // A state with no running collector is dropped from the result only after its
                // snapshot has been written. The returned array therefore holds running sessions
                // plus any blank-id entries.
                if (collector == null)
                    remoteCollectorsState[i] = null;
            }
            var list = new List<ISessionSnapshot>();
            foreach (var remoteState in remoteCollectorsState)
            {
                if (remoteState != null)
                {
                    list.Add(remoteState.GetSessionSnapshot());
                }
            }

            return list.ToArray();

        }

        #endregion

        #region Collector Stuff

        public IMetaStuff GetSettingMetaUI(string id)
        {
            if (GetSettingStorage() != null)
            {
                IMetaStuff settingMeta = GetSettingStorage().GetServerMetaStuff(id);
                return settingMeta;
            }

            return null;
        }

        public async Task SaveMetaSettingsAsync(MetaSettings newSettings)
        {
            // first, remove all settings loaded from file...
            var keys = keyValueStore.AllKeys().Where(k => k.ContainsSegment("setting"));
            // Every key with a "setting" segment is deleted one at a time before the refresh.
            foreach (var key in keys)
                await keyValueStore.DeleteAsync(key).ConfigureAwait(false);

            await RefreshSettingsAsync();
        }
        
        private async Task RefreshSettingsAsync()
        {
            await Task.Run(() => { });
            
            PauseAllRunningCollectorsAsync().ConfigureAwait(false);
        }

        #endregion

        #region Configuration
        
        #endregion

        #region Cloud Configuration

        public async Task<ICloudConnectSessionInfo[]> GetCloudConnectSessionInfosAsync()
        {
            if (isCloudConnectClient == false)
                return Array.Empty<ICloudConnectSessionInfo>();
            
            return await CoreApp.GetRemoteMetricsInfoAsync();
        }

        /// <summary>
        /// Without a hub or client, the state falls back to the enum default and the error message
        /// is null.
        /// </summary>
        public Task<ISentinelConnectionInfo> GetSentinelConnectionInfo()
        {
            var ret = new SentinelConnectionInfo()
            {
                ConnectionState = hubService?.SentinelClient?.ConnectionState ?? default(MagHubClientConnectionState),
                LastConnectionErrorMessage = hubService?.SentinelClient?.LastConnectionErrorMessage,
                OpenSentinelSessions = activeCollectors.Count
            };

            return Task.FromResult((ISentinelConnectionInfo) ret);
        }

        public Task<IMagnetoConnectionInfo> GetMagnetoConnectionInfo()
        {
            var ret = new MagnetoConnectionInfo()
            {
                ConnectionState = hubService?.MagnetoClient?.ConnectionState ?? default(MagHubClientConnectionState),
                LastConnectionErrorMessage = hubService?.MagnetoClient?.LastConnectionErrorMessage,
                OpenMagnetoSessions = collectors.Where(cc => KnownCollectorInfoWasPulledFromMagnetoMode(cc.Value)).Count(),
                MagnetoUniqueId = hubService?.MagnetoClient?.MagnetoUniqueID
            };

            return Task.FromResult((IMagnetoConnectionInfo) ret);
        }

        public async Task UpdateAgentFromConfig(CloudConnectAgentConfig newConfig)
        {
            // if a pseudo-Sentinel, update things immediately...
            _cloudConnectAgentConfig = newConfig;

            await UpdateAgentFromConfigAsync();
        }

        #endregion

        #region Sentinel Configuration

        public async Task<IEnumerable<ClientSentinelInfo>> GetSentinels()
        {
            var settings = GetSettingStorage().GetServerSettings().CloudServerSettings;
            var newsest = await CoreApp.GetSentinelInfoLatest(settings.SentinelInfo);
            return newsest;
        }

        public async Task<int> GetSentinelCount()
        {
            var ret = await CoreApp.GetSentinelCountLatest();
            return ret;
        }
            
        public async Task<bool> StartLndOnSentinel(long sentinelId, string sessionId,
            bool lndOn, bool autoPilot, bool zeroconf, bool interfaceImpervious)
        {
            var ret = await CoreApp.StartLndInstanceOnSentinel(sentinelId, sessionId,
                lndOn, autoPilot, zeroconf, interfaceImpervious);
            return ret;
        }

        public async Task<bool> StopLndOnSentinel(long sentinelId, string sessionId)
        {
            var ret = await CoreApp.StopLndInstanceOnSentinel(sentinelId, sessionId);
            return ret;
        }

        public async Task<ClientSentinelInfo> CreateSentinel(string aName)
        {
            var accountSettingsJson = await CoreApp.CreateAccountOrSentinel(aName);
            var installInfo = JsonConvert.DeserializeObject<ClientSentinelInfo>(accountSettingsJson);
            return installInfo;
        }

        public async Task DeleteSentinel(string sentinelUUID, bool confirmed = false)
        {
            // remove from memory, if there...
            if (GetSettingStorage().GetServerSettings().CloudServerSettings.SentinelID == sentinelUUID)
            {
                // Deleting the Sentinel this instance uses is refused while collectors are active.
                // Its local settings are cleared and saved before the server call. Any other
                // Sentinel id goes straight to the server.
                if (activeCollectors.Count > 0)
                    throw new MagHubException("Sentinel is running, can't delete");

                GetSettingStorage().GetServerSettings().CloudServerSettings.SentinelID = null;
                // now delete it from the settings so we don't reconnect to it on restart...
                GetSettingStorage().GetServerSettings().CloudServerSettings.SentinelInfo = null;
                await SaveMetaWebSettingsAsync().ConfigureAwait(false);
            }
            
            // now delete it from the server...
            await CoreApp.DeleteSentinel(sentinelUUID);
        }

        public async Task ForceReconnect(string sentinelId)
        {
            await CoreApp.ForceReconnect(sentinelId);
        }

        public async Task UpdateSentinelName(string sentinelId, string newName)
        {
            await CoreApp.UpdateSentinelName(sentinelId, newName);
        }

        public bool GetDisplayCloudConnectPage()
        {
            return GetSettingStorage().GetServerSettings().WebServerSettings.DisplayCloudConnectPage;
        }

        public async Task<SentinelInfoWithSessionCounts> GetSentinelInfo(long sentinelId)
        {
            return await CoreApp.GetSentinelInfo(sentinelId);
        }
        
        public async Task<string> SendSentinelMagicLink(string sentinelUUID, string email)
        {
            string agentMagicLinkJson = await hubService.SentinelClient.SendMagicLink(email, sentinelUUID).ConfigureAwait(false);
            return agentMagicLinkJson;
        }

        /// <summary>
        /// Used by UI dialog to let user test if their Sentinel was configured / connected successfully...
        /// </summary>
        public async Task<string> TestSentinelConfiguration()
        {
            // An empty string means every check passed. Each failure appends a line that starts
            // with "\r\n". Missing fields return early, before the format or connection checks.
            var failTest = "";
            if (_cloudConnectAgentConfig == null || _cloudConnectAgentConfig.CloudId == null ||
                _cloudConnectAgentConfig.ApiKey == null)
                return
                    "Sentinel Configuration Test: Not a valid Sentinel client configuration.  Entry missing Cloud ID or Api Key.";

            // A Cloud ID is accepted if it starts with "cid/" or passes the format check.
            if (!(_cloudConnectAgentConfig.CloudId.StartsWith("cid/") || IsValidCidFormat(_cloudConnectAgentConfig.CloudId)))
                failTest += "\r\nInvalid format for Cloud ID - double check your Cloud ID";

            if (!IsValidGuid(_cloudConnectAgentConfig.ApiKey))
                failTest += "\r\nInvalid format for Authorization API Key - double check your API key";

            if (hubService?.SentinelClient == null || hubService.SentinelClient.ConnectionState != MagHubClientConnectionState.AUTHORIZED)
            {
                failTest += "\r\nNot authorized (cloud id or API key may be invalid). " +
                            $"Connection state is {(hubService?.SentinelClient == null ? "n/a" : hubService.SentinelClient.ConnectionState.ToString())}, " +
                            $"\r\nLast error is {hubService?.SentinelClient?.LastConnectionErrorMessage}";
            }

            if ("".Equals(failTest))
                return "";

            return failTest;
        }

        /// <summary>
        /// A configured agent gets its link from the remote configuration, and errors there
        /// propagate. Otherwise an email is requested, and any exception becomes a message string.
        /// </summary>
        public async Task<string> GetNewAgentConfigLink()
        {
            // if the user is currently in Sentinel mode...
            if (IsAgentConfigured)
            {
                var cloudConnectAgentConfig = await CoreApp.LoadRemoteAgentConfigurationAsync().ConfigureAwait(false);
                var agentConfigLink = cloudConnectAgentConfig.GetAgentMagicLink();
                return agentConfigLink;
            }

            string reply;
            try
            {
                // Otherwise, create a new account and send an email...
                reply = await hubService.SentinelClient.SendEmptySentinelEmail().ConfigureAwait(false);
                return reply;
            }
            catch (Exception ex)
            {
                reply = $"Error requesting link to connect your Sentinel to your account: {ex.Message}";
                return reply;
            }
        }
        
        #endregion
    }
}
