using Helpers;
using App.Events;
using App.Extensions;

using MagHubClient;
using MagHubShared.Messaging.Messages;
using MagHubShared.Messaging.Messages.MagnetoMessages;
using MagHubShared.Messaging.Messages.SentinelMessages;

using Nito.AsyncEx;

using Progress;

using Remoting;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;

using Seldevel.Common;
using Seldevel.Controller;
using Seldevel.Model;
using Seldevel.Persistence;
using Seldevel.Settings;

namespace App.Remoting {
    public partial class MagHubRemoteService : RemotableService, IPingServer, IPingServerSettings, IDisposable {

        public async Task ApplySettingsAsync() {
            Seldevel.Settings.ServerConfiguration configuration = GetSettingStorage().GetServerConfiguration(null);

            this.SetAppliedConfigID(configuration.ID);

            this.SetAppliedTraceInterval(configuration.Engine.TraceInterval);

            // When ad-hoc mode for new sessions is off, each collector is switched to local
            // persistence after its configuration is applied, one collector at a time.
            bool persist = GetSettingStorage().GetServerSettings().AdHocSettings.StartNewSessionsAdHocMode;
            foreach (var entry in this.collectors) {
                await entry.Value.ApplySettingsAsync(entry.Value.ConfigurationID);
                if (!persist)
                    await entry.Value.SetPersistenceModeAsync(SessionPersistenceMode.PersistLocally);
            }

            // Handlers are awaited, so they finish before hub clients are updated and flex
            // migration is started.
            if (this.settingsApplied != null) {

                SettingsChangedEventArgs args = new SettingsChangedEventArgs();
                await this.settingsApplied(args);
            }

            this.hubService?.UpdateMagHubClients(true);

            bool flexEnabled = GetSettingStorage().GetServerSettings().FlexMigrationEnabled;
            this.StartFlexMigration(flexEnabled);
        }

        public async Task<IEnumerable<ClientSentinelInfo>> GetSentinels() {

            MagnetoClient magnetoClient = this.hubService?.MagnetoClient;
            if (magnetoClient == null)
                return null;

            MagHubShared.Data_Transfer_Objects.SentinelInfo[] magnetoSentinels = await magnetoClient.GetClusterSentinels();
            // A null array from the cluster yields null rather than an empty list, so callers can
            // tell "no answer" from "no nodes". "X2" pads to at least two hex digits, e.g. 10
            // gives "0A" and 300 gives "12C".
            List<ClientSentinelInfo> sentinelInfos = magnetoSentinels
                ?.Select(sentinel => new ClientSentinelInfo() {
                    IPEndpoint = sentinel.SentinelIPEndpoint,
                    Hostname = sentinel.SentinelHostname,
                    MachineName = sentinel.SentinelName,
                    HexSlotID = Convert.ToInt64(sentinel.SentinelID).ToString("X2"),
                    NumberOfEngines = sentinel.NumberOfEngines,
                    CloudEnabled = sentinel.CloudEnabled,
                    LndEnabled = sentinel.LndEnabled
                })
                ?.ToList();

            if (sentinelInfos == null)
                return null;

            // The sort is textual, not numeric, so "100" (256) comes before "FF" (255).
            sentinelInfos = sentinelInfos.OrderBy(info => info.HexSlotID).ToList();

            Task addSentinelsToSettingsTask = Task.Run(
                () => {

                    MagHubClientSettings settings = GetSettingStorage().GetMagHubClientSettings();
                    // Clearing, refilling and saving happen under one lock on the settings object,
                    // so code locking the same instance never sees a half-replaced list.
                    lock (settings) {
                        settings.SentinelInfos.Clear();
                        settings.SentinelInfos.AddRange(sentinelInfos);
                        GetSettingStorage().SaveMagHubClientSettings(settings);
                    }
                }
            ).SilenceOnError(
                ex => this.errorRaised?.Invoke(ex)
            );

            // An error is handed to errorRaised by the handler above; the fetched list is still
            // returned.
            await addSentinelsToSettingsTask;

            return sentinelInfos;
        }

        public async Task<int> GetSentinelCount() {
            IEnumerable<ClientSentinelInfo> sentinels = await this.GetSentinels();
            // Each call fetches again and rewrites the stored list; a null result counts as zero.
            return sentinels?.Count() ?? 0;
        }

        public async Task<bool> SendLndRequestAsync(
            long sentinelId,
            string requestGuid,
            bool useProtocolArp,
            bool useProtocolSsdp,
            bool useProtocolSubnetPing,
            bool useProtocolZeroconf
        ) {

            MagnetoClient magnetoClient = this.hubService?.MagnetoClient;
            if (magnetoClient == null)
                throw new Exception(HubSettings.HubConstants.Qd());

            LndRequestMessage lndRequestMsg = new LndRequestMessage() {
                SentinelID = sentinelId,
                MagnetoUniqueID = magnetoClient.MagnetoUniqueID,
                RequestGuid = requestGuid,
                UseProtocolArp = useProtocolArp,
                UseProtocolSsdp = useProtocolSsdp,
                UseProtocolSubnetPing = useProtocolSubnetPing,
                UseProtocolZeroconf = useProtocolZeroconf
            };

            // The wait for acceptance is bounded to ten seconds, and only a reply with the same
            // RequestGuid counts.
            using CancellationTokenSource cts = new CancellationTokenSource(TimeSpan.FromSeconds(10));

            await magnetoClient.SendMessageWithExpectedResponse<LndRequestAcceptedMessage>(
                cts.Token,
                lndRequestMsg,
                reply => reply.RequestGuid == lndRequestMsg.RequestGuid,
                true
            );

            return true;
        }

        public async Task<bool> SendLndStopAsync(long sentinelId, string requestGuid) {
            MagnetoClient magnetoClient = this.hubService?.MagnetoClient;
            if (magnetoClient == null)
                throw new Exception(HubSettings.HubConstants.Qd());

            LndStopMessage lndStopMsg = new LndStopMessage() {
                SentinelID = sentinelId,
                MagnetoUniqueID = magnetoClient.MagnetoUniqueID,
                RequestGuid = requestGuid
            };

            // No reply is awaited; the result only tells whether the outbox queue accepted the
            // message.
            return await DataflowBlock.SendAsync<object>(
                magnetoClient.MagnetoMessageOutboxQueue,
                lndStopMsg
            );
        }

        public async Task<ISessionSnapshot[]> GetSessionSnapshotsAsync() {
            // With no client or no unique ID, an empty array is returned, never null.
            if (this.hubService?.MagnetoClient == null)
                return new ISessionSnapshot[0];

            string magnetoUniqueId = this.hubService?.MagnetoClient?.MagnetoUniqueID;
            if (magnetoUniqueId == null)
                return new ISessionSnapshot[0];

            ISessionSnapshot[] snapshots = await this.migrationRunner.ListSessionSnapshotsAsync(magnetoUniqueId);
            // Only snapshots with no matching running session are returned.
            return snapshots.Where(this.HasNoMatchingSession).ToArray();
        }

        private bool HasNoMatchingSession(ISessionSnapshot snapshot) => FindCollector(snapshot.SessionID) == null;


        public async Task<ICloudConnectSessionInfo[]> GetCloudConnectSessionInfosAsync() {

            List<ICloudConnectSessionInfo> cloudInfos = new List<ICloudConnectSessionInfo>();
            // Only Magneto-mode collectors are queried, one after another, each using the end of
            // its stored range.
            foreach (var collector in this.collectors.Values.Where(c => c.Mode == CollectorMode.Magneto)) {

                DateTimeRange dtRange = await this.migrationRunner.GetSessionRangeAsync(collector.CollectorID);
                ICloudConnectSessionInfo cloudInfo = await collector.GetCloudConnectSessionInfoAsync(dtRange.End);

                cloudInfos.Add(cloudInfo);
            }

            return cloudInfos.ToArray();
        }

        public async Task EnableAgentAsync(CloudConnectAgentConfig config) {
            // If the link ID is already stored, nothing happens and no event is raised.
            if (GetSettingStorage().GetServerSettings().CloudServerSettings.AgentLinkID != config.ConfigLinkID) {

                try {
                    string magHubSentinel = await this.hubService.GetSentinelConfigForDownload(config);
                    if (string.IsNullOrEmpty(magHubSentinel))
                        throw new Exception(HubSettings.HubConstants.QD());

                    await this.UseMagHubConfigUrlAsync(magHubSentinel, true);
                }
                catch (ResourceNotFoundException ex) {
                    this.OnFatalError(ex);
                }

                ServerSettings settings = GetSettingStorage().GetServerSettings();
                CloudServerSettings cfg = settings.CloudServerSettings;
                cfg.AgentName = config.AgentName;
                cfg.AgentLinkID = config.ConfigLinkID;
                GetSettingStorage().SaveServerSettings(settings);

                this.agentEnablementChanged?.Invoke(
                    new AgentEnablementChangedArgs() {
                        Enabled = true,
                        ErrorMessage = null
                    }
                );
            }
        }
    }
}
