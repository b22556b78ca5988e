using System;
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
using Seldevel.Utils;
using Xunit;

namespace Seldevel.Tests
{
    /// <summary>The cloud link's session close and batch steps, through the ping server's hub link.</summary>
    public class RestoredHubTests : PingServerTest
    {
        private readonly string hubServer = "http://127.0.0.1:" + new Random().Next(10000, 60000) + "/";

        /// <summary>The ping server as a sentinel of the hub stand-in, with a session the hub asked for.</summary>
        private async Task<(LocalHub, HostCollector)> SentinelSessionAsync(long sentinelId, long sessionId, string sessionKey)
        {
            await server.UseMagHubConfigUrlAsync(hubServer + "sentinel/" + sentinelId, false);
            MagHubConfigUrl.TryParse(hubServer + "sentinel/" + sentinelId, out var url);
            var hub = LocalHub.For(url);
            await server.StartNewSquad("agent");
            var config = settings.GetServerConfiguration(null);
            hub.SendToSentinel(sentinelId, new CreateNewSessionRequestMessage
            {
                SessionID = sessionId, SessionUniqueID = sessionKey, SentinelID = sentinelId, SentinelUniqueID = sentinelId.ToString(), RequestUniqueID = sessionKey,
                MagnetoUniqueID = "m1", ConfigID = config.ID, ConfigJson = config.Serialize(), GenericPacketType = "0", TargetDescription = "127.0.0.1", TraceInterval = 1000
            });
            Assert.True((await WaitForAsync<CreateNewSessionResultMessage>(hub, r => r.RequestUniqueID == sessionKey)).Successful);
            return (hub, server.FindCollector(sessionKey));
        }

        [Fact]
        public async Task ClosedSentinelSessionClosesItsTraceReportsItAndCleansUpAfterIt()
        {
            var (hub, collector) = await SentinelSessionAsync(13, 6, "c6");
            var captures = Directory.CreateDirectory(settings.GetPathsSettings().CapturedDataPath).FullName;
            File.WriteAllBytes(Path.Combine(captures, "c6-empty.svl"), new byte[0]);
            File.WriteAllBytes(Path.Combine(captures, "c6-kept.svl"), new byte[] { 1 });

            hub.SendToSentinel(13, new CloseMessage { SentinelID = 13, SessionID = 6, MagnetoSessionID = "c6", MagnetoSessionDisplayID = 60 });

            await WaitForAsync<SessionRecoveryReboot>(hub, r => r.MagnetoSessionDisplayID == 60);
            Assert.Contains(hub.Messages.OfType<SessionReport>(), r => r.SessionID == 6);
            Assert.Equal(CollectorStatus.Closed, collector.Status);
            Assert.Equal(new[] { "c6-kept.svl" }, Directory.GetFiles(captures).Select(Path.GetFileName));
            Assert.Null(await server.GetStoredSessionSnapshotAsync("c6"));
        }

        [Fact]
        public async Task HubBatchIsProcessedIntoTheSessionsTraceAndItsRoutePostedBack()
        {
            var (hub, collector) = await SentinelSessionAsync(12, 5, "b5");
            var latencies = new byte[8];
            Buffer.BlockCopy(new[] { 3f, 4f }, 0, latencies, 0, latencies.Length);
            var time = DateTime.UtcNow.ToUnixTimeMilliseconds();

            hub.SendToSentinel(12, new BatchUpdateMessage
            {
                SessionID = 5,
                HostUpdates = new[] { new HostMessageData { HostID = 2, ObjectID = 2, IPAddress = "127.0.0.2", Hostname = "hop" } },
                NewRoutes = new[] { new RouteMessageData { ObjectID = 2, HostIDs = new[] { 2, 1 } } },
                NewSampleSets = new[] { new SampleSetMessageData { ObjectID = time, SampleSetDateTime = time, RouteID = 2, TraceInterval = 1000, Latencies = latencies } }
            });

            var posted = await WaitForAsync<BatchUpdateMessage>(hub, b => b.SessionID == 5 && b.NewRoutes?.Length > 0);
            Assert.Equal(new[] { 2, 1 }, posted.NewRoutes[0].HostIDs);
            Assert.Equal(new[] { 2, 1 }, collector.GetRouteHosts().Select(h => h.HostID));
            var set = collector.DataRegistry.CachedSamples.Last();
            Assert.True(set.Hops.TryGetTtl(1, out var targetHop));
            Assert.Equal(2, targetHop);
            Assert.Equal(4f, set.ReplyTimes[1]);
        }

        [Fact]
        public async Task HubBatchItemThatFailsIsReportedAndTheRestOfTheBatchStillGoesIn()
        {
            var (hub, collector) = await SentinelSessionAsync(14, 7, "f7");
            var errors = new System.Collections.Concurrent.ConcurrentQueue<Exception>();
            server.GetHubService().ContextException += errors.Enqueue;

            hub.SendToSentinel(14, new BatchUpdateMessage
            {
                SessionID = 7,
                HostUpdates = new[]
                {
                    new HostMessageData { HostID = 2, ObjectID = 2, IPAddress = "not an address", Hostname = "bad" },
                    new HostMessageData { HostID = 3, ObjectID = 3, IPAddress = "127.0.0.3", Hostname = "good" }
                }
            });

            await WaitUntilAsync(() => collector.HostRegistry.GetHostByHostID(3) != null);
            Assert.Contains(errors, e => e is FormatException);
        }

        [Fact]
        public async Task SessionSetUpTwiceAsSentinelHandlesEachHubCommandOnce()
        {
            var (hub, collector) = await SentinelSessionAsync(15, 8, "t8");
            server.GetHubService().SetupCollectorAsSentinel(collector);

            hub.SendToSentinel(15, new TraceIntervalMessage { SentinelID = 15, SessionID = 8, Interval = 2000 });
            await WaitForAsync<TraceIntervalMessage>(hub, m => m.SessionID == 8);
            hub.SendToSentinel(15, new TraceIntervalMessage { SentinelID = 15, SessionID = 8, Interval = 3000 });
            await WaitForAsync<TraceIntervalMessage>(hub, m => m.Interval == 3000);

            Assert.Single(hub.Messages.OfType<TraceIntervalMessage>(), m => m.Interval == 2000);
        }
    }
}
