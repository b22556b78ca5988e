using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using App.Events;
using App.Remoting;
using TraceTargets;
using Seldevel.Controller;
using Seldevel.Licensing;
using Seldevel.Model;
using Seldevel.Settings;
using Xunit;

namespace Seldevel.Tests
{
    public class EngineTests : PingServerTest
    {
        private async Task<HostCollector> TraceAsync(string target, IPAddress address)
        {
            var id = await server.CreateNewTraceAsync(target, address, "", null, TimeSpan.FromSeconds(1), null, true);
            return await server.GetCollectorByIDAsync(id);
        }

        private static async Task<IRouteHostStat> TargetStatAsync(ICollector collector, DateTime from)
        {
            var stats = await collector.GetTraceStatsByHostIDsAsync(new[] { collector.TargetHost.HostID }, from, DateTime.UtcNow, null);
            return stats.Stats[0];
        }

        private static int SampleCount(HostCollector collector) => collector.DataRegistry.CachedSamples.Count;

        [Theory]
        [InlineData("127.0.0.1")]
        [InlineData("localhost")]
        public async Task TraceGivesReplyStatisticsForTheTarget(string target)
        {
            var started = DateTime.UtcNow;
            var collector = await TraceAsync(target, null);

            Assert.Equal(CollectorStatus.Running, collector.Status);
            await WaitUntilAsync(async () => (await TargetStatAsync(collector, started)).GetValue(HostStatDefList.TotalCountDef, 0) >= 3);

            var stat = await TargetStatAsync(collector, started);
            Assert.True(IPAddress.IsLoopback(collector.TargetHost.IPAddress));
            Assert.Equal(0, stat.GetValue(HostStatDefList.TotalNotDoneDef, 0));
            Assert.False(float.IsNaN(stat.GetValue(HostStatDefList.AverageDef, 0f)));
            Assert.Equal(stat.GetValue(HostStatDefList.AverageDef, 0f), stat.GetValue(HostStatDefList.All.First(d => d.Name == "Avg"), float.NaN));
            Assert.Equal(0, stat.GetValue<int>(HostStatDefList.All.First(d => d.Name == "PL"), -1));
            Assert.Equal(1, stat.GetValue<int>(HostStatDefList.TtlDef, 0));
            Assert.Single(collector.GetRouteHosts());
        }

        [Fact]
        public async Task IntervalChangeIsAppliedAndAnnounced()
        {
            var collector = await TraceAsync("127.0.0.1", IPAddress.Loopback);
            ITraceIntervalChangedArgs announced = null;
            collector.TraceIntervalChanged += args => { announced = args; return Task.CompletedTask; };

            await collector.SetTraceIntervalAsync(TimeSpan.FromSeconds(2));

            Assert.Equal(TimeSpan.FromSeconds(2), await collector.GetTraceIntervalAsync());
            Assert.Equal(collector.CollectorID, announced.CollectorID);
            announced = null;
            await collector.SetTraceIntervalAsync(TimeSpan.Zero);
            Assert.Null(announced);
            Assert.Equal(TimeSpan.FromSeconds(2), await collector.GetTraceIntervalAsync());
        }

        [Fact]
        public async Task PauseStopsSamplesAndResumeRestartsThem()
        {
            var collector = await TraceAsync("127.0.0.1", IPAddress.Loopback);
            await WaitUntilAsync(() => Task.FromResult(SampleCount(collector) >= 2));

            await server.PauseAllRunningCollectorsAsync();
            Assert.Equal(CollectorStatus.Paused, collector.Status);
            Assert.Empty(server.GetRunningCollectorsIDs());
            var pausedAt = DateTime.UtcNow;
            int countAtPause = SampleCount(collector);
            await WaitUntilAsync(() => Task.FromResult(DateTime.UtcNow - pausedAt > TimeSpan.FromSeconds(3)));
            Assert.Equal(countAtPause, SampleCount(collector));

            await collector.StartAsync();
            await WaitUntilAsync(() => Task.FromResult(SampleCount(collector) > countAtPause));
            Assert.Contains(collector.CollectorID, server.GetRunningCollectorsIDs());
        }

        [Fact]
        public async Task CloseRemovesTheCollector()
        {
            var collector = await TraceAsync("127.0.0.1", IPAddress.Loopback);
            Assert.Contains(collector, server.ListActiveCollectors());

            await collector.CloseAsync(false);

            Assert.True(collector.IsClosed);
            Assert.DoesNotContain(collector, server.ListActiveCollectors());
            Assert.Null(server.FindCollector(collector.CollectorID));
            await Assert.ThrowsAsync<InvalidOperationException>(() => collector.StartAsync());
        }

        [Fact]
        public async Task TargetThatDoesNotParseFails()
        {
            await Assert.ThrowsAsync<TraceTargetException>(() => TraceAsync("bad!host", null));
            await Assert.ThrowsAsync<TraceTargetException>(() => TraceAsync("   ", null));
        }

        [Fact]
        public async Task ConfigurationChangeRaisesItsEvent()
        {
            var collector = await TraceAsync("127.0.0.1", IPAddress.Loopback);
            IConfigurationChangedArgs changed = null;
            collector.ConfigurationChanged += args => { changed = args; return Task.CompletedTask; };
            var other = server.GetConfigurations().First(c => c.ID != collector.ConfigurationID);

            await collector.ApplySettingsAsync(other.ID);

            Assert.Equal(other.ID, changed.ConfigurationID);
            Assert.Equal(other.Name, changed.ConfigurationName);
            changed = null;
            await collector.ApplySettingsAsync(other.ID);
            Assert.Null(changed);
        }

        [Fact]
        public async Task HostAliasAndCustomValueAreKept()
        {
            var collector = await TraceAsync("127.0.0.1 lab rack", IPAddress.Loopback);
            int hostId = collector.TargetHost.HostID;
            Assert.Equal("lab rack", collector.GetHost(hostId).AliasName);

            var host = (HostRecord)collector.GetHost(hostId);
            await collector.HostRegistry.SetAliasNameAsync(host, "gateway");
            await collector.HostRegistry.SetCustomValueAsync(host, "site", "north");

            Assert.Equal("gateway", collector.GetHost(hostId).AliasName);
            Assert.Equal("north", collector.GetHost(hostId).GetProperty("site"));
        }

        [Fact]
        public async Task WebStatisticsAnswerEachRequestInOrder()
        {
            var started = DateTime.UtcNow;
            var collector = await TraceAsync("127.0.0.1", IPAddress.Loopback);
            await WaitUntilAsync(() => Task.FromResult(SampleCount(collector) >= 2));

            var results = await ((IPingServer)server).GetUidTraceStats(new IPingserverWebStatRequest[]
            {
                new WebStatRequest(collector.CollectorID + "/" + collector.TargetHost.HostID, started, DateTime.UtcNow),
                new WebStatRequest("missing", started, DateTime.UtcNow)
            }, null);

            Assert.Equal(2, results.Length);
            Assert.Equal("127.0.0.1", results[0].Address);
            Assert.NotEmpty(results[0].StatValues);
            Assert.Empty(results[1].StatValues);
        }

        private class WebStatRequest : IPingserverWebStatRequest
        {
            public WebStatRequest(string id, DateTime start, DateTime end)
            {
                ID = id;
                Start = start;
                End = end;
            }

            public string ID { get; }
            public DateTime Start { get; }
            public DateTime End { get; }
        }
    }
}
