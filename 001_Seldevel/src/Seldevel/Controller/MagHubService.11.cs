using System;
using System.Threading.Tasks;
using MagHubClient;
using MagHubShared;
using Seldevel.Settings;

namespace Seldevel.Controller
{
    /// <summary>
    /// The cloud link of the ping server: its clients follow the config link kept in the settings.
    /// Posting batches, the fuller shutdown and the config download come with the cloud link's
    /// other pieces; until then there are no batches to post and no agent config is found.
    /// </summary>
    public partial class MagHubService : IDisposable
    {
        public MagHubService(SettingStorage settingStorage)
        {
            _settingStorage = settingStorage;
            _sentinelSettingStorage = settingStorage;
        }

        public SentinelClient SentinelClient => _sentinelClient;

        public MagnetoClient MagnetoClient => _magnetoClient;

        /// <summary>
        /// A Sentinel client for the stored Sentinel config link, connected to the hub it names;
        /// none without one. A stored link that does not parse fails when throwOnFailure.
        /// </summary>
        public void UpdateMagHubClients(bool throwOnFailure)
        {
            var cloud = _settingStorage.GetServerSettings().CloudServerSettings;
            MagHubConfigUrl url = null;
            if (cloud.IsSentinelClient && !MagHubConfigUrl.TryParse(cloud.SentinelConfigUrl, out url) && throwOnFailure)
                throw new CloudConnectException(HubSettings.HubConstants.QE());
            if (_sentinelClient != null && (url == null || _sentinelClient.MagHubConfigUrl.UniqueID != url.UniqueID || _sentinelClient.MagHubConfigUrl.MagHubServers[0] != url.MagHubServers[0]))
            {
                _sentinelClient.Close();
                _sentinelClient = null;
            }
            if (_sentinelClient == null && url != null)
            {
                _sentinelClient = new SentinelClient(LocalHub.For(url), url) { SentinelUniqueID = url.UniqueID };
                _sentinelClient.StartConnectionMaintainer();
            }
        }

        public Task<string> GetSentinelConfigForDownload(CloudConnectAgentConfig config)
        {
            throw new ResourceNotFoundException(HubSettings.HubConstants.QE());
        }

        private Task postBatchAsync() => Task.CompletedTask;

        public void Dispose()
        {
            _sentinelClient?.Close();
            _magnetoClient?.Close();
            _sentinelClient = null;
            _magnetoClient = null;
        }
    }
}
