using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using App.Remoting;
using MagHubClient;
using MagHubShared;
using MagHubShared.Messaging.Messages.HubMessages;
using MagHubShared.Messaging.Messages.MagnetoMessages;
using MagHubShared.Messaging.Messages.SentinelMessages;
using Seldevel.Controller;
using Seldevel.Licensing;
using Seldevel.Settings;
using Xunit;

namespace Seldevel.Tests
{
    /// <summary>Cloud Connect through the ping server and its hub link, as the program creates them.</summary>
    public class CloudConnectTests : PingServerTest
    {
        private readonly string hubServer = "http://127.0.0.1:" + new Random().Next(10000, 60000) + "/";

        private async Task<LocalHub> JoinAsSentinelAsync(long sentinelId)
        {
            await server.UseMagHubConfigUrlAsync(hubServer + "sentinel/" + sentinelId, false);
            MagHubConfigUrl.TryParse(hubServer + "sentinel/" + sentinelId, out var url);
            return LocalHub.For(url);
        }

        [Fact]
        public async Task TargetLookupFindsTheLoopbackDeviceAndDiscoveryListsLocalDevices()
        {
            var hub = await JoinAsSentinelAsync(4);

            hub.SendToSentinel(4, new SidekickTargetLookupMessage { SpecialName = "127.0.0.1" });

            var result = await WaitForAsync<SidekickTargetLookupResultMessage>(hub, r => r.SpecialName == "127.0.0.1");
            Assert.Equal("127.0.0.1", Assert.Single(result.LndDevices).IPAddress);
            Assert.All(await server.GetDeviceIdsAsync(), id => Assert.False(string.IsNullOrEmpty(id)));
        }

        [Fact]
        public async Task HubSessionRequestMakesASentinelTraceThatSyncsItsDataToTheHubOnceStarted()
        {
            var hub = await JoinAsSentinelAsync(7);
            await server.StartNewSquad("agent");
            var config = settings.GetServerConfiguration(null);

            hub.SendToSentinel(7, new CreateNewSessionRequestMessage
            {
                SessionID = 5, SessionUniqueID = "s1", SentinelID = 7, SentinelUniqueID = "7", RequestUniqueID = "r1", MagnetoUniqueID = "m1",
                ConfigID = config.ID, ConfigJson = config.Serialize(), GenericPacketType = "0", TargetDescription = "127.0.0.1", TraceInterval = 1000
            });

            var created = await WaitForAsync<CreateNewSessionResultMessage>(hub, r => r.RequestUniqueID == "r1");
            Assert.True(created.Successful, created.ErrorMessage);
            Assert.Equal("127.0.0.1", created.TargetIPAddress);
            Assert.Equal(CollectorMode.Sentinel, server.FindCollector("s1").Mode);

            hub.SendToSentinel(7, new SentinelRequestSessionListMessage { RequestId = "list-1" });

            var list = await WaitForAsync<SentinelSyncStateResultsMessage>(hub, r => r.RequestId == "list-1");
            var state = Assert.Single(list.SyncStates);
            Assert.Equal(5, state.SessionID);
            Assert.Equal("127.0.0.1", state.OriginalTarget);
            Assert.Equal(1000, state.TraceInterval);

            hub.SendToSentinel(7, new StartMessage { SentinelID = 7, SessionID = 5 });

            var batch = await WaitForAsync<BatchUpdateMessage>(hub, b => b.SessionID == 5 && b.NewSampleSets?.Length > 0);
            Assert.Contains(batch.NewSampleSets, s => s.RouteID == 1 && s.TraceInterval == 1000 && s.Latencies.Length == 4);
            Assert.Equal(CollectorStatus.Running, server.FindCollector("s1").Status);
            Assert.Contains(hub.Messages.OfType<BatchUpdateMessage>(), b => b.SessionID == 5 && b.HostUpdates?.Any(h => h.IPAddress == "127.0.0.1") == true);
        }

        [Fact]
        public async Task SentinelRecoversALostSessionFromTheHubsCopyAndRunsIt()
        {
            var hub = await JoinAsSentinelAsync(8);
            await server.StartNewSquad("agent");
            var config = settings.GetServerConfiguration(null);
            hub.Post(new BatchUpdateMessage { SessionID = 11, HostUpdates = new[] { new HostMessageData { HostID = 1, ObjectID = 1, IPAddress = "127.0.0.1", Hostname = "localhost" } } });

            hub.SendToSentinel(8, new SentinelRecoverSessionsMessage
            {
                RequestId = "rec-1", SessionID = 11, SessionUniqueID = "r11", SentinelID = 8, SentinelUniqueID = "8", OriginalTarget = "127.0.0.1",
                ConfigID = config.ID, ConfigJson = config.Serialize(), GenericPacketType = "0", TraceInterval = 1000, LastHostUpdateID = 3
            });

            var result = await WaitForAsync<CommandResultsMessage>(hub, r => r.RequestId == "rec-1");
            Assert.True(result.Success, result.MessageResultJson);
            var collector = server.FindCollector("r11");
            Assert.Equal(11, collector.SessionID);
            Assert.True(collector.HostRegistry.LastUpdateNumber >= 3);
            await WaitForAsync<BatchUpdateMessage>(hub, b => b.SessionID == 11 && b.NewSampleSets?.Length > 0);
            Assert.Single(collector.GetComments());
        }

        [Fact]
        public async Task MagnetoPostsSupportTicketsAndAdoptionsAndDeclinesAnUpdateTheServerDoesNotOffer()
        {
            await JoinAsSentinelAsync(9);
            var hubService = server.GetHubService();
            var errors = new List<Exception>();
            var updates = 0;
            hubService.ContextException += errors.Add;
            hubService.UpdateClientVersionEvent += (version, bytes) => updates++;
            MagHubConfigUrl.TryParse(hubServer + "magneto/m-9", out var magnetoUrl);
            await hubService.SetupMagnetoClient(magnetoUrl, null, true);
            var hub = LocalHub.For(magnetoUrl);

            hubService.SendSentinelSupportTicketMessage(9);
            await hubService.AdoptSessions(new List<string> { "s-1", "s-2" });

            var ticket = await WaitForAsync<SentinelSupportTicketMessage>(hub, t => t.SentinelID == 9);
            Assert.Equal("m-9", ticket.MagnetoUniqueID);
            Assert.Equal(new[] { "s-1", "s-2" }, (await WaitForAsync<SessionAdoption>(hub, a => a.MagnetoUniqueID == "m-9")).SessionIds);

            hub.SendToMagneto(new VersionUpdateMessage { MagnetoVersion = "999.0" });
            var start = DateTime.UtcNow;
            while (errors.Count == 0 && DateTime.UtcNow - start < Patience)
                await Task.Delay(50);
            Assert.NotEmpty(errors);
            Assert.Equal(0, updates);
        }
    }
}
