using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using App.Remoting;
using Seldevel.Model;
using Seldevel.Persistence;
using Seldevel.Settings;
using Xunit;
using Xunit.Abstractions;

namespace Seldevel.Tests
{
    /// <summary>Stored sessions through the ping server as the launch creates it.</summary>
    public class StoredSessionTests : PingServerTest
    {
        private readonly ITestOutputHelper output;

        public StoredSessionTests(ITestOutputHelper output)
        {
            this.output = output;
        }

        protected override void Configure(SettingStorage storage)
        {
            storage.SaveServerConfiguration(new ServerConfiguration { ID = "fine", Name = "Fine", Engine = new EngineSettings { ConfigurationID = "fine", AggregationBucketSize = TimeSpan.FromSeconds(1) } });
        }

        private async Task<HostCollector> TraceAsync(int samples, string configuration = null, int intervalMs = 1000)
        {
            var id = await server.CreateNewTraceAsync("127.0.0.1", IPAddress.Loopback, "", configuration, TimeSpan.FromMilliseconds(intervalMs), null, true);
            var collector = server.FindCollector(id);
            await WaitUntilAsync(() => Task.FromResult(collector.DataRegistry.CachedSamples.Count >= samples));
            return collector;
        }

        [Fact]
        public async Task ClosedTraceReopensWithItsSamplesAndHostAlias()
        {
            var collector = await TraceAsync(3);
            var host = collector.GetTargetHost();
            await collector.HostRegistry.SetAliasNameAsync(host, "lab");
            await collector.HostRegistry.SetCustomValueAsync(host, "site", "north");
            await collector.CloseAsync(false);
            var before = collector.DataRegistry.CachedSamples.Count;

            Assert.Equal(collector.CollectorID, await server.LoadSessionAsync(collector.CollectorID));
            var reopened = server.FindCollector(collector.CollectorID);
            output.WriteLine($"samples before close: {before}, after reopen: {reopened.DataRegistry.CachedSamples.Count}");
            Assert.True(before >= 3);
            Assert.Equal(before, reopened.DataRegistry.CachedSamples.Count);
            Assert.Equal(collector.DataRegistry.CachedSamples.Last().ReplyTimes, reopened.DataRegistry.CachedSamples.Last().ReplyTimes);
            Assert.Equal("lab", reopened.HostRegistry.GetHostByHostID(host.HostID).AliasName);
            Assert.Equal("north", reopened.HostRegistry.GetHostByHostID(host.HostID).GetProperty("site"));
        }

        [Fact]
        public async Task RunningSessionReopensAsItsOwnCollector()
        {
            var collector = await TraceAsync(1);

            Assert.Equal(collector.CollectorID, await server.LoadSessionAsync(collector.CollectorID));
            await server.ReconfigureAsync(new SquadSession { SessionID = collector.CollectorID, ConfigID = collector.ConfigurationID, TraceInterval = 1000, RunningState = 1 });

            Assert.Same(collector, server.FindCollector(collector.CollectorID));
            Assert.Equal(new[] { collector.CollectorID }, server.GetRunningCollectorsIDs());
        }

        [Fact]
        public async Task AdHocSessionIsDroppedOnCloseAndAKeptOneStays()
        {
            var traces = await Task.WhenAll(TraceAsync(1), TraceAsync(1));
            var (adHoc, kept) = (traces[0], traces[1]);
            await adHoc.SetPersistenceModeAsync(SessionPersistenceMode.AdHoc);
            await kept.SetPersistenceModeAsync(SessionPersistenceMode.PersistLocally);

            await adHoc.CloseAsync(false);
            await kept.CloseAsync(false);

            var stored = (await server.GetAllStoredSessionsAsync()).Select(s => s.SessionID).ToArray();
            Assert.DoesNotContain(adHoc.CollectorID, stored);
            Assert.Contains(kept.CollectorID, stored);
        }

        [Fact]
        public async Task NewSquadOpensWithItsSessionsBeforeItsListenersAreTold()
        {
            var squad = await server.StartNewSquad("lab");
            var collector = await TraceAsync(1);
            await server.CloseDownSquadAsync();
            ISquad told = null;
            server.OnSquadNew += () => told = server.GetCurrentSquad();

            await server.OpenNewSquadAsync(squad.Guid.ToString());

            Assert.Equal(squad.Guid, told?.Guid);
            Assert.True(told.IsNewlyCreated);
            Assert.NotNull(server.FindCollector(collector.CollectorID));
        }

        [Fact]
        public async Task StatisticsServedByTheAggregationCacheEqualThoseOfTheSamples()
        {
            var collector = await TraceAsync(1, "fine", 250);
            await WaitUntilAsync(() => Task.FromResult(collector.DataRegistry.CachedSamples.Last().SampleTime - collector.DataRegistry.CachedSamples.First().SampleTime > TimeSpan.FromSeconds(4)));
            await collector.PauseAsync();
            var samples = collector.DataRegistry.CachedSamples.GetRange(DateTime.MinValue, DateTime.MaxValue);
            var (start, end, host) = (samples.First().SampleTime, samples.Last().SampleTime, collector.GetTargetHost());

            var stat = (await collector.GetTraceStatsByHostIDsAsync(new[] { host.HostID }, start, end, null)).Stats[0];

            Assert.Contains(collector.Aggregator.Cache.GetRange(start, end), bucket => bucket.IsValid == true);
            var replies = samples.Select(s => s.ReplyTimes[host.HostID]).Where(ms => ms >= 0).ToList();
            Assert.Equal(samples.Count, stat.GetValue(HostStatDefList.TotalCountDef, 0));
            Assert.Equal(samples.Count - replies.Count, stat.GetValue(HostStatDefList.TotalNotDoneDef, 0));
            Assert.Equal(replies.Average(), stat.GetValue(HostStatDefList.AverageDef, 0f), 3);
            Assert.Equal(replies.Max(), stat.GetValue(HostStatDefList.MaximumDef, 0f));
        }
    }
}
