using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using App.Remoting;
using SessionFiles;
using Import;
using Seldevel.Controller;
using Seldevel.Licensing;
using Seldevel.Persistence;
using Seldevel.Settings;
using Seldevel.ViewModel;
using Xunit;

namespace Seldevel.Tests
{
    public class SessionTests : PingServerTest
    {
        private async Task<HostCollector> TraceAsync(int samples)
        {
            var id = await server.CreateNewTraceAsync("127.0.0.1", IPAddress.Loopback, "", null, TimeSpan.FromSeconds(1), null, true);
            var collector = await server.GetCollectorByIDAsync(id);
            await WaitUntilAsync(() => Task.FromResult(collector.DataRegistry.CachedSamples.Count >= samples));
            return collector;
        }

        [Fact]
        public async Task TraceIsStoredAndReopenedByNameAfterItsCollectorCloses()
        {
            Assert.True(server.IsPersistenceInitialized());
            var collector = await TraceAsync(1);
            var id = collector.CollectorID;
            Assert.Contains(await server.GetAllStoredSessionsAsync(), s => s.SessionID == id && s.HostName == "127.0.0.1");

            await collector.CloseAsync(false);
            Assert.Null(server.FindCollector(id));

            Assert.Equal(id, await server.LoadSessionAsync(id));
            var reopened = server.FindCollector(id);
            Assert.NotSame(collector, reopened);
            await reopened.StartAsync();
            Assert.Equal("127.0.0.1", reopened.CollectorName);
            await WaitUntilAsync(() => Task.FromResult(reopened.DataRegistry.CachedSamples.Count > 0));
            Assert.Null(await server.LoadSessionAsync("no-such-session"));
        }

        [Fact]
        public async Task PersistenceModeChangeIsStored()
        {
            var collector = await TraceAsync(0);
            await collector.SetPersistenceModeAsync(SessionPersistenceMode.AdHoc);
            Assert.Equal(SessionPersistenceMode.AdHoc, (await server.GetStoredSessionSnapshotAsync(collector.CollectorID)).PersistenceMode);

            await collector.SetPersistenceModeAsync(SessionPersistenceMode.PersistLocally);
            Assert.Equal(SessionPersistenceMode.PersistLocally, await collector.GetPersistenceModeAsync());
            Assert.Equal(SessionPersistenceMode.PersistLocally, (await server.GetStoredSessionSnapshotAsync(collector.CollectorID)).PersistenceMode);
        }

        [Fact]
        public async Task DeleteRefusesARunningSessionAndRemovesAStoppedOne()
        {
            var collector = await TraceAsync(0);
            var id = collector.CollectorID;
            Assert.Equal("restart", await server.DeleteSessionAsync(id));

            await collector.PauseAsync();
            Assert.Equal("deleted", await server.DeleteSessionAsync(id));
            Assert.True(collector.IsClosed);
            Assert.DoesNotContain(await server.GetAllStoredSessionsAsync(), s => s.SessionID == id);
            Assert.Equal("not found", await server.DeleteSessionAsync(id));
        }

        [Fact]
        public async Task SquadKeepsItsSessionsWhenClosedDownAndRestartsThemOnOpen()
        {
            var squad = await server.StartNewSquad("lab");
            Assert.Equal("lab", squad.Description);
            var collector = await TraceAsync(0);
            var id = collector.CollectorID;
            using (var other = new MagHubRemoteService(new SettingStorage(), new LicenseService()))
                await Assert.ThrowsAsync<SessionAlreadyInUseException>(() => other.OpenSquadAsync(squad.Guid.ToString()));

            await server.CloseDownSquadAsync();
            Assert.True(collector.IsClosed);
            Assert.Null(server.GetCurrentSquad());

            Assert.Equal(OpenSquadResultStatus.Success, (await server.OpenSquadAsync(squad.Guid.ToString())).Status);
            var reopened = server.FindCollector(id);
            Assert.NotNull(reopened);
            await WaitUntilAsync(() => Task.FromResult(reopened.Status == CollectorStatus.Running));
            Assert.Equal(OpenSquadResultStatus.AlreadyOpen, (await server.OpenSquadAsync(squad.Guid.ToString())).Status);
            Assert.Equal(OpenSquadResultStatus.SquadNotFound, (await server.OpenSquadAsync(Guid.NewGuid().ToString())).Status);
            Assert.Null(server.GetCurrentSquad());
        }

        [Fact]
        public async Task ExportWritesTheSessionFileOfATimeRange()
        {
            var collector = await TraceAsync(3);
            var samples = collector.DataRegistry.CachedSamples.GetRange(DateTime.MinValue, DateTime.MaxValue);

            var all = SessionFile.Read(new MemoryStream(await server.SavePP2Async(collector.CollectorID, default, default, -1, LicenseStatusMode.Free)));
            Assert.Equal(string.Empty, all.Owner);
            Assert.Equal("127.0.0.1", all.TargetAddress);
            Assert.Contains(all.Hosts, h => h.IPAddress == "127.0.0.1");
            Assert.True(all.SampleSets.Count >= 3);

            var second = samples[1].SampleTime;
            var part = SessionFile.Read(new MemoryStream(await server.SavePP2Async(collector.CollectorID, second, second, -1, LicenseStatusMode.Free)));
            Assert.Equal(second.Ticks, Assert.Single(part.SampleSets).Ticks);
        }

        [Fact]
        public async Task CsvTextHasOneLinePerSampleSetAndTheHeaderOnlyWhenAsked()
        {
            var collector = await TraceAsync(2);
            await collector.PauseAsync();
            var count = collector.DataRegistry.CachedSamples.Count;

            string[] Lines(MemoryStream ms) => Encoding.UTF8.GetString(ms.ToArray()).Split('\n', StringSplitOptions.RemoveEmptyEntries);
            var withHeader = new MemoryStream();
            await server.SaveCsvAsync(collector.CollectorID, withHeader, true);
            var without = new MemoryStream();
            await server.SaveCsvAsync(collector.CollectorID, without, false);

            Assert.Matches("^Time,[^,]+$", Lines(withHeader)[0].TrimEnd('\r'));
            Assert.Equal(count + 1, Lines(withHeader).Length);
            Assert.Equal(Lines(withHeader).Skip(1), Lines(without));
            Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\dZ,\d", Lines(without)[0]);
        }

        [Fact]
        public async Task SessionFileLoadIsRefusedInFreeMode()
        {
            var collector = await TraceAsync(1);
            var bytes = await server.SavePP2Async(collector.CollectorID, default, default, -1, LicenseStatusMode.Free);
            var progress = server.CreateProgressInfo();
            Assert.Same(progress, server.GetProgressInfo(progress.LoaderID));

            var refused = await Assert.ThrowsAsync<CrcValidationFailedException>(() => server.LoadPP2Async(bytes, progress.LoaderID, 1000, false, null, null, false, 0L));
            Assert.False(refused.IsCrcError);
            Assert.Single(await server.GetAllStoredSessionsAsync());
        }

        [Fact]
        public void SessionFileReadsBackWhatWasWrittenAndRefusesDamage()
        {
            var file = new SessionFile { Name = "lab", Target = "127.0.0.1" };
            file.Hosts.Add(new SessionFileHost { HostID = 1, IPAddress = "127.0.0.1", HostName = "localhost" });
            file.SampleSets.Add(new SessionFileSampleSet { Ticks = 42, HostIDs = new[] { 1 }, Latencies = new[] { 0.5f } });
            var bytes = file.ToBytes();

            var read = SessionFile.Read(new MemoryStream(bytes));
            Assert.Equal("lab", read.Name);
            Assert.Equal("localhost", read.Hosts[0].HostName);
            Assert.Equal(0.5f, read.SampleSets[0].Latencies[0]);

            var damaged = (byte[])bytes.Clone();
            damaged[damaged.Length - 10] ^= 0x20;
            Assert.True(Assert.Throws<CrcValidationFailedException>(() => SessionFile.Read(new MemoryStream(damaged))).IsCrcError);
            Assert.Throws<CrcValidationFailedException>(() => SessionFile.Read(new MemoryStream(bytes, 0, bytes.Length - 3)));
        }

        private const string Pws =
            "<Workspace xmlns=\"http://tempuri.org/XMLSchema.xsd\"><Targets>" +
            "<Target TargetName=\"router\" UniqueID=\"T1\"/><Target TargetName=\"\" UniqueID=\"T2\"/><Target TargetName=\"server\" UniqueID=\"T3\"/>" +
            "</Targets><Summaries><Summary SummaryCaption=\"All\" UniqueID=\"S1\" AllTargets=\"1\">" +
            "<Targets><Target UniqueID=\"T1\" IsVisible=\"true\"/><Target UniqueID=\"T3\" IsVisible=\"false\"/><Target UniqueID=\"S1\" IsVisible=\"true\"/></Targets>" +
            "</Summary></Summaries></Workspace>";

        [Fact]
        public void LegacyWorkspaceKeepsNamedTargetsAndTheirVisibility()
        {
            var workspace = LegacyWorkspace.FromPwsFile(Pws);
            Assert.Equal(new[] { "router", "server" }, workspace.Targets.Select(t => t.TargetName));
            Assert.Equal(new[] { true, false }, workspace.Targets.Select(t => t.IsVisible));
            Assert.True(Assert.Single(workspace.Summaries).IsVisible);
            Assert.Throws<WorkspaceImportException>(() => LegacyWorkspace.FromPwsFile("<Workspace><Targets/></Workspace>"));
        }

        [Fact]
        public async Task WorkspaceImportStartsASquadAndIsRefusedSessionsInFreeMode()
        {
            var collector = await TraceAsync(1);
            var bytes = await server.SavePP2Async(collector.CollectorID, default, default, -1, LicenseStatusMode.Free);
            var path = Path.Combine(folder, "office.pws2");
            File.WriteAllText(path, Pws);
            Directory.CreateDirectory(Path.Combine(folder, "office"));
            File.WriteAllBytes(Path.Combine(folder, "office", "T1"), bytes);
            Exception reported = null;

            var result = await WorkspaceImport.LoadWorkspaceAsync(server, path, false, e => reported = e);
            Assert.Equal("office", server.GetCurrentSquad().Description);
            Assert.Null(await result.Import.Value);
            Assert.False(Assert.IsType<CrcValidationFailedException>(reported).IsCrcError);
        }
    }
}
