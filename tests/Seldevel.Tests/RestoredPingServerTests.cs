using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using App.Events;
using MagHubClient;
using MagHubShared;
using MagHubShared.Messaging.Messages.MagnetoMessages;
using MagHubShared.Messaging.Messages.SentinelMessages;
using Seldevel.Controller;
using Seldevel.Settings;
using Xunit;

namespace Seldevel.Tests
{
    /// <summary>The ping server's brought-back members, through the server as the program creates it.</summary>
    public class RestoredPingServerTests : PingServerTest
    {
        private readonly string hubServer = "http://127.0.0.1:" + new Random().Next(10000, 60000) + "/";

        /// <summary>Joins the hub as Sentinel sentinelId and as Magneto magnetoId; gives the hub.</summary>
        private async Task<LocalHub> JoinAsync(long sentinelId, string magnetoId)
        {
            await server.UseMagHubConfigUrlAsync(hubServer + "sentinel/" + sentinelId, false);
            MagHubConfigUrl.TryParse(hubServer + "magneto/" + magnetoId, out var url);
            await server.GetHubService().SetupMagnetoClient(url, null, true);
            return LocalHub.For(url);
        }

        [Fact]
        public async Task StoredSessionListHoldsTheMagnetosSessionFromTheHub()
        {
            var hub = await JoinAsync(21, "m-21");
            hub.Post(new CreateNewSessionMessage { SessionUniqueId = "m21-s1", SessionID = 3, SentinelID = 5, MagnetoUniqueID = "m-21", ConfigID = "default", TargetDescription = "10.1.2.3" });
            hub.Post(new CreateNewSessionMessage { SessionUniqueId = "other-s1", MagnetoUniqueID = "m-99", TargetDescription = "10.9.9.9" });

            // The listing stores the Magneto's session the store lacked; with no collector here it
            // is listed from the store from then on.
            await server.GetAllStoredSessionsAsync();
            var listed = Assert.Single(await server.GetAllStoredSessionsAsync());
            Assert.Equal(("m21-s1", "10.1.2.3"), (listed.SessionID, listed.HostName));
            Assert.True(await server.HasStoredSessionsAsync());
        }

        [Fact]
        public async Task MetaSettingsAreSavedReadBackAndPauseTheRunningTraces()
        {
            var id = await server.CreateNewTraceAsync("127.0.0.1", IPAddress.Loopback, "", null, TimeSpan.FromSeconds(1), null, true);

            await server.SaveMetaSettingsAsync(new ServerConfiguration { ID = "lab", Name = "Lab", Engine = new EngineSettings { ConfigurationID = "lab", MaxHops = 12 } });

            Assert.Equal("Lab", server.GetSettingMetaUI("lab").Name);
            Assert.Equal(12, new SettingStorage(folder).GetServerConfiguration("lab").Engine.MaxHops);
            await WaitUntilAsync(() => Task.FromResult(server.FindCollector(id).Status == CollectorStatus.Paused));
        }

        [Fact]
        public async Task NewTraceRaisesTheFreeModeNoticeAndASecondUnderARunningTracesIdIsRefused()
        {
            LicenseStatusEventArgs notice = null;
            server.AddCollectorStatusChanged(e => { notice = e as LicenseStatusEventArgs ?? notice; return Task.CompletedTask; });

            var id = await server.CreateNewTraceAsync("127.0.0.1", IPAddress.Loopback, "", null, TimeSpan.FromSeconds(1), "dup-1", true);

            Assert.Equal(id, notice.CollectorID);
            Assert.Equal("\"A Free licence (limited to stored session history)\"", notice.Message);
            var refused = await Assert.ThrowsAsync<Exception>(() => server.CreateNewTraceAsync("127.0.0.1", IPAddress.Loopback, "", null, TimeSpan.FromSeconds(1), "dup-1", true));
            Assert.Equal("Another trace is already running on this collector.", refused.Message);
            Assert.Equal(CollectorStatus.Running, server.FindCollector(id).Status);
        }

        [Fact]
        public async Task TraceOnASentinelIsRefusedInFreeModeBeforeTheHubIsAsked()
        {
            var hub = await JoinAsync(23, "m-23");
            var adopted = false;
            server.AdoptionHandler = ids => { adopted = true; return Task.CompletedTask; };

            await Assert.ThrowsAsync<Exception>(() => server.CreateNewTraceOnSentinel("127.0.0.1", "17", "s-23", TimeSpan.Zero, 1000, null, false));

            Assert.Empty(hub.Messages.OfType<CreateNewSessionMessage>());
            Assert.False(adopted);
        }

        [Fact]
        public async Task LndStartsAndStopsOnTheSentinelThroughTheHub()
        {
            var hub = await JoinAsync(22, "m-22");

            Assert.True(await server.StartLndOnSentinel(22, "lnd-1", true, false, true, false));
            var request = Assert.Single(hub.Messages.OfType<LndRequestMessage>());
            Assert.Equal((22L, "m-22", true, false, true), (request.SentinelID, request.MagnetoUniqueID, request.UseProtocolArp, request.UseProtocolSubnetPing, request.UseProtocolZeroconf));
            Assert.Contains(hub.Messages.OfType<LndRequestAcceptedMessage>(), a => a.RequestGuid == "lnd-1");

            Assert.True(await server.StopLndOnSentinel(22, "lnd-1"));
            await WaitUntilAsync(() => Task.FromResult(hub.Messages.OfType<LndStopMessage>().Any(s => s.SentinelID == 22 && s.RequestGuid == "lnd-1")));
        }
    }
}
