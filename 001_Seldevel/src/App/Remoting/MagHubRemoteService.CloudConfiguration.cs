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
using Seldevel.Model;
using Seldevel.Persistence;
using Seldevel.Settings;
using MagHubClientConnectionState = MagHubClient.MagHubClientConnectionState;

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
                    outputArray[index] = (await GetUidTraceStatsAsync(new[] { webSS }, bucketArray))[0];
                }

                // The index advances for null entries too, which keeps results aligned with their
                // requests.
                index++;
            }

            return outputArray;
        }

        /// <summary>
        /// The trace is made on the Sentinel whose slot ID (hex, as GetSentinels lists it) is
        /// collectorId: RunTrace asks the hub for it with the default configuration and the sample
        /// period as its interval. The returned id is the one RunTrace gives.
        /// </summary>
        public async Task<string> CreateNewTraceOnSentinel(string host, string collectorId, string sessionId, TimeSpan duration,
            long samplePeriodMs, string startingPingDestination, bool isFlex,
            string localPingDestination = "", long localPingPeriodMs = 0)
        {
            var ret = await RunTrace(sessionId, null, host, TimeSpan.FromMilliseconds(samplePeriodMs), null, 0, Convert.ToInt64(collectorId, 16), null);

            // The adoption handler is optional here and is skipped when absent.
            // LoadSessionsForAdoption throws instead.
            AdoptionHandler?.Invoke(new[] { sessionId });

            return ret;
        }

        /// <summary>
        /// This throws when no adoption handler is installed.
        /// </summary>
        public Task LoadSessionsForAdoption(IEnumerable<string> sessionIds)
        {
            if (AdoptionHandler == null) throw new InvalidOperationException("Callback was not installed to respond to adopt request!");
            return AdoptionHandler(sessionIds);
        }

        private bool CanAcceptSession(uint sessionCount, bool isSentinel)
        {
            return true;
        }

        #endregion

        #region MAHUB

        /// <summary>
        /// Local sessions come first, followed by the Magneto's. When the Magneto is disabled,
        /// only the local array is returned.
        /// </summary>
        public async Task<ISessionSnapshot[]> GetAllStoredSessionsAsync()
        {
            ISessionSnapshot[] ret = await migrationRunner.ListSessionsAsync();
            var magnetoSessions = await LoadStoredSessionsAsync();

            if (magnetoSessions != null)
            {
                // A Magneto session the store already lists is not listed twice.
                magnetoSessions = magnetoSessions.Where(m => ret.All(r => r.SessionID != m.SessionID)).ToArray();
                int count = ret.Length + magnetoSessions.Length;
                var all = new ISessionSnapshot[count];
                ret.CopyTo(all, 0);
                magnetoSessions.CopyTo(all, ret.Length);
                return all;
            }

            return ret;
        }

        /// <summary>
        /// The sessions the hub holds of this Magneto: each the store lacks is stored, with the
        /// samples of its collector here when one runs; those with a collector are returned.
        /// </summary>
        private async Task<ISessionSnapshot[]> LoadStoredSessionsAsync()
        {
            if (IsMagnetoEnabled() == false)
                return null;

            var remoteCollectorsState = await hubService.MagnetoClient.GetRemoteCollectorStatesAsync().ConfigureAwait(false);

            // The states are walked in reverse and dropped ones are set to null in place. Entries
            // with a blank session id are skipped.
            for (int i = remoteCollectorsState.Length - 1; i >= 0; --i)
            {
                var s = remoteCollectorsState[i];
                if (string.IsNullOrWhiteSpace(s.SessionUniqueId))
                    continue;
                var collector = FindCollector(s.SessionUniqueId);
                var doesSessionSnapshotExist = await migrationRunner.LoadSessionAsync(s.SessionUniqueId, false) != null;
                // A session is stored only when the store has none under its id. Existing stored
                // sessions are never overwritten here.
                if (doesSessionSnapshotExist == false)
                {
                    var getSessionSnapshot = await migrationRunner.CreateSessionAsync(s.SessionUniqueId, s.TargetDescription, s.MagnetoUniqueID, s.ConfigID,
                        s.SentinelID, s.SessionID, CollectorMode.PersistAndStream, false, false, 0);
                    if (collector != null)
                    {
                        // The samples give the session's start and end times.
                        await getSessionSnapshot.SaveAsync(collector.DataRegistry, collector.HostRegistry, true);
                    }
                }

                // A state with no collector here is dropped from the result only after its
                // session has been stored.
                if (collector == null)
                    remoteCollectorsState[i] = null;
            }
            var list = new List<ISessionSnapshot>();
            foreach (var remoteState in remoteCollectorsState)
            {
                var snapshot = remoteState == null ? null : await migrationRunner.LoadSessionAsync(remoteState.SessionUniqueId, false);
                if (snapshot != null)
                {
                    list.Add(snapshot);
                }
            }

            return list.ToArray();

        }

        public async Task<bool> HasStoredSessionsAsync()
        {
            // The Magneto's sessions are consulted only when nothing was found locally.
            var ret = (await migrationRunner.ListSessionsAsync()).Length > 0;

            if (ret == false && IsMagnetoEnabled())
            {
                var magnetoSessions = await LoadStoredSessionsAsync();
                if (magnetoSessions != null)
                    ret = magnetoSessions.Length > 0;
            }

            return ret;
        }

        #endregion

        #region Collector Stuff

        /// <summary>The settings a form shows for an id: the configuration of that id (the default one for an unknown id).</summary>
        public IBaseConfiguration GetSettingMetaUI(string id)
        {
            if (GetSettingStorage() != null)
            {
                return GetSettingStorage().GetServerConfiguration(id);
            }

            return null;
        }

        /// <summary>Keeps a configuration as a form saved it; the running collectors are paused after.</summary>
        public async Task SaveMetaSettingsAsync(ServerConfiguration newSettings)
        {
            // first, remove all settings loaded from file...
            GetSettingStorage().Reload();
            GetSettingStorage().SaveServerConfiguration(newSettings);

            await RefreshSettingsAsync();
        }

        private async Task RefreshSettingsAsync()
        {
            await Task.Run(() => { });
            
            await PauseAllRunningCollectorsAsync().ConfigureAwait(false);
        }

        #endregion

        #region Configuration
        
        #endregion

        #region Cloud Configuration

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
                OpenSentinelSessions = sentinelCollectors.Count
            };

            return Task.FromResult((ISentinelConnectionInfo) ret);
        }

        public Task<IMagnetoConnectionInfo> GetMagnetoConnectionInfo()
        {
            var ret = new MagnetoConnectionInfo()
            {
                ConnectionState = hubService?.MagnetoClient?.ConnectionState ?? default(MagHubClientConnectionState),
                LastConnectionErrorMessage = hubService?.MagnetoClient?.LastConnectionErrorMessage,
                OpenMagnetoSessions = collectors.Where(cc => cc.Value.Mode == CollectorMode.Magneto).Count(),
                MagnetoUniqueId = hubService?.MagnetoClient?.MagnetoUniqueID
            };

            return Task.FromResult((IMagnetoConnectionInfo) ret);
        }

        public async Task UpdateAgentFromConfig(CloudConnectAgentConfig newConfig)
        {
            // if a pseudo-Sentinel, update things immediately...
            _cloudConnectAgentConfig = newConfig;

            await EnableAgentAsync(_cloudConnectAgentConfig);
        }

        #endregion

        #region Sentinel Configuration

        public async Task DeleteSentinelWithLocalSettingsAsync(string sentinelUUID, bool confirmed = false)
        {
            // remove from memory, if there...
            if (GetSettingStorage().GetServerSettings().CloudServerSettings.SentinelID == sentinelUUID)
            {
                // Deleting the Sentinel this instance uses is refused while collectors are active.
                // Its local settings are cleared and saved before the server call. Any other
                // Sentinel id goes straight to the server.
                if (sentinelCollectors.Count > 0)
                    throw new CloudConnectException("Sentinel is running, can't delete");

                GetSettingStorage().GetServerSettings().CloudServerSettings.SentinelID = null;
                // now delete it from the settings so we don't reconnect to it on restart...
                GetSettingStorage().GetServerSettings().CloudServerSettings.SentinelInfo = null;
                GetSettingStorage().SaveServerSettings(GetSettingStorage().GetServerSettings());
            }
            
            // now delete it from the server...
            await DeleteSentinel(sentinelUUID);
        }

        /// <summary>
        /// Starts network discovery on the Sentinel for the session, through an LND request the
        /// Sentinel accepts: lndOn asks for ARP, autoPilot for the subnet ping, zeroconf for
        /// Zeroconf and interfaceImpervious for SSDP.
        /// </summary>
        public async Task<bool> StartLndOnSentinel(long sentinelId, string sessionId,
            bool lndOn, bool autoPilot, bool zeroconf, bool interfaceImpervious)
        {
            return await SendLndRequestAsync(sentinelId, sessionId,
                lndOn, interfaceImpervious, autoPilot, zeroconf);
        }

        public async Task<bool> StopLndOnSentinel(long sentinelId, string sessionId)
        {
            return await SendLndStopAsync(sentinelId, sessionId);
        }

        public bool GetDisplayCloudConnectPage()
        {
            return GetSettingStorage().GetServerSettings().WebServerSettings.DisplayCloudConnectPage;
        }

        public async Task<string> SendSentinelMagicLink(string sentinelUUID, string email)
        {
            return await hubService.SentinelClient.SendMagicLink(email, sentinelUUID).ConfigureAwait(false);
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
                return await hubService.GetSentinelConfigForDownload(_cloudConnectAgentConfig).ConfigureAwait(false);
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

        private bool IsAgentConfigured => _cloudConnectAgentConfig != null;

        /// <summary>The last licence notice raised for a new trace.</summary>
        private string aLicensingServerError;

        /// <summary>A Cloud ID is a GUID in Base32.</summary>
        private static bool IsValidCidFormat(string cloudId)
        {
            try
            {
                return IsValidGuid(App.Core.GuidEncoder.ToGuidString(cloudId));
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static bool IsValidGuid(string value) => Guid.TryParse(value, out _);
    }
}
