using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using App.Remoting;
using AppKit;
using Desktop;
using Foundation;
using MagHubClient;
using MagHubShared;
using MagHubShared.Messaging.Messages.HubMessages;
using MagHubShared.Messaging.Messages.MagnetoMessages;
using MagHubShared.Messaging.Messages.SentinelMessages;
using Progress;
using Seldevel.Controller;
using Seldevel.Licensing;
using Seldevel.Model;
using Seldevel.Settings;
using Seldevel.Utils;
using Xunit;
using static Seldevel.Tests.PingServerTest;

namespace Seldevel.Tests
{
	/// <summary>The program as a Cloud Connect agent: launched, opened with a Sentinel config link, the hub's part played by the hub stand-in.</summary>
	public class AgentTests : IDisposable
	{
		readonly string folder = Path.Combine(Path.GetTempPath(), "seldevel-agent-" + Guid.NewGuid().ToString("N"));
		readonly string hubServer = "http://127.0.0.1:" + new Random().Next(10000, 60000) + "/";
		readonly Seldevel.Common.AppInfoBase appInfo = Core.Services.GetAppInfo();
		readonly CloudConnectAppDelegate app = CloudConnectAppDelegate.Instance ?? new CloudConnectAppDelegate();

		public AgentTests()
		{
			Environment.SetEnvironmentVariable(SettingStorage.SettingsFolderVariable, folder);
			NSApplication.PresetAnswers.Clear();
			app.DidFinishLaunching(new NSNotification());
		}

		public void Dispose()
		{
			Server.Dispose();
			Core.Services.InstallAppInfo(appInfo);
			Environment.SetEnvironmentVariable(SettingStorage.SettingsFolderVariable, null);
			Directory.Delete(folder, true);
		}

		static MagHubRemoteService Server => CloudConnectAppDelegate.PingServer;

		string AgentLink(long agent) => hubServer + "sentinel/" + agent + "?key=k" + agent;

		/// <summary>The program opened with the agent's config link, as the host hands it over.</summary>
		async Task<LocalHub> JoinAsync(long agent)
		{
			app.OpenUrls(NSApplication.SharedApplication, new[] { new NSUrl(AgentLink(agent)) });
			await WaitUntilAsync(() => Server.GetHubService()?.SentinelClient?.IsConnected == true);
			MagHubConfigUrl.TryParse(AgentLink(agent), out var url);
			return LocalHub.For(url);
		}

		/// <summary>The program is also the account's Magneto on the same hub.</summary>
		async Task<MagHubService> AlsoMagnetoAsync(string magneto)
		{
			MagHubConfigUrl.TryParse(hubServer + "magneto/" + magneto, out var url);
			await Server.GetHubService().SetupMagnetoClient(url, null, true);
			return Server.GetHubService();
		}

		/// <summary>A session the hub asks the agent to run, accepted.</summary>
		async Task<HostCollector> SessionAsync(LocalHub hub, long agent, long sessionId, string sessionUid, string target)
		{
			var config = Server.GetSettingStorage().GetServerConfiguration(null);
			hub.SendToSentinel(agent, new CreateNewSessionRequestMessage
			{
				SessionID = sessionId, SessionUniqueID = sessionUid, SentinelID = agent, SentinelUniqueID = agent.ToString(), RequestUniqueID = sessionUid,
				MagnetoUniqueID = "m" + agent, ConfigID = config.ID, ConfigJson = config.Serialize(), GenericPacketType = "0", TargetDescription = target, TraceInterval = 1000
			});
			var result = await WaitForAsync<CreateNewSessionResultMessage>(hub, r => r.RequestUniqueID == sessionUid);
			Assert.True(result.Successful, result.ErrorMessage);
			return Server.FindCollector(sessionUid.Replace("-", ""));
		}

		[Fact]
		public async Task HubSessionIsAcceptedInTheLaunchSquadAndItsSamplesReachTheHub()
		{
			var hub = await JoinAsync(41);

			var collector = await SessionAsync(hub, 41, 40, "sess-40", "127.0.0.1");
			hub.SendToSentinel(41, new StartMessage { SentinelID = 41, SessionID = 40 });

			await WaitForAsync<BatchUpdateMessage>(hub, b => b.SessionID == 40 && b.NewSampleSets?.Length > 1);
			Assert.Equal("sess40", collector.CollectorID);
			Assert.Equal(CollectorStatus.Running, collector.Status);
			Assert.NotNull(Server.GetCurrentSquad());
		}

		[Fact]
		public async Task RecoveryOnAnAgentWithTwoSessionsLeavesTheOtherSessionsTargetAlone()
		{
			var hub = await JoinAsync(42);
			var other = await SessionAsync(hub, 42, 1, "s-1", "127.0.0.2");
			var config = Server.GetSettingStorage().GetServerConfiguration(null);
			hub.Post(new BatchUpdateMessage { SessionID = 2, HostUpdates = new[] { new HostMessageData { HostID = 1, ObjectID = 1, IPAddress = "127.0.0.1", Hostname = "localhost" } } });

			hub.SendToSentinel(42, new SentinelRecoverSessionsMessage
			{
				RequestId = "rec-2", SessionID = 2, SessionUniqueID = "r2", SentinelID = 42, SentinelUniqueID = "42", OriginalTarget = "127.0.0.1",
				ConfigID = config.ID, ConfigJson = config.Serialize(), GenericPacketType = "0", TraceInterval = 1000
			});

			var result = await WaitForAsync<CommandResultsMessage>(hub, r => r.RequestId == "rec-2");
			Assert.True(result.Success, result.MessageResultJson);
			Assert.Equal("127.0.0.1", Server.FindCollector("r2").GetTargetHost().IPAddress.ToString());
			Assert.Equal("127.0.0.2", other.GetTargetHost().IPAddress.ToString());
		}

		[Fact]
		public async Task SameConfigLinkOpenedAgainLeavesTheAgentConnected()
		{
			await JoinAsync(43);

			// The program asks whether to replace its configuration; the default answer does.
			await app.UseMagnetoConfigUrlAsync(AgentLink(43));

			Assert.True(Server.GetHubService().SentinelClient.IsConnected);
			Assert.Equal("43", Server.GetHubService().SentinelClient.SentinelUniqueID);
		}

		[Fact]
		public async Task TwoSampleSetsOneMillisecondApartBothArrive()
		{
			var hub = await JoinAsync(44);
			var collector = await SessionAsync(hub, 44, 4, "s-4", "127.0.0.1");
			var route = new RouteRecord(new[] { collector.GetTargetHost() }) { ObjectID = 1 };
			var now = DateTime.UtcNow;
			var second = now.AddTicks(-(now.Ticks % TimeSpan.TicksPerSecond));
			var sets = new[] { second, second.AddMilliseconds(1) }.Select(time =>
			{
				var set = new SampleSetRecord(false, time, TimeSpan.FromSeconds(1), route);
				set.Latencies[0] = 2f;
				return set.ToSampleSetMessageData();
			}).ToArray();

			hub.SendToSentinel(44, new BatchUpdateMessage { SessionID = 4, NewSampleSets = sets });

			await WaitUntilAsync(() => collector.DataRegistry.CachedSamples.Count == 2);
			Assert.Equal(TimeSpan.FromMilliseconds(1), collector.DataRegistry.CachedSamples.Last().SampleTime - collector.DataRegistry.CachedSamples.First().SampleTime);
		}

		[Fact]
		public async Task AgentGoingOfflineThenOnlineReachesItsTraceWindowsNotice()
		{
			var hub = await JoinAsync(45);
			await AlsoMagnetoAsync("m-45");
			var window = app.OpenTraceWindow();
			await window.ReloadCollectorAsync(await SessionAsync(hub, 45, 5, "s-5", "127.0.0.1"));

			// The agent's connection drops, then the program's link test brings it back.
			Server.GetHubService().SentinelClient.Close();
			await WaitUntilAsync(() => window.TraceGridView.IsNoticeBarVisible);
			Assert.Contains("45", window.TraceGridView.NoticeText);
			Assert.Equal("Connection OK!", await Server.TestSentinelServerConnection());
			await WaitUntilAsync(() => !window.TraceGridView.IsNoticeBarVisible);
			window.Close();
		}

		[Fact]
		public async Task ErrorKeptWhileTheAgentIsOfflineReachesTheHubWithItsTraceOnceBackOnline()
		{
			var hub = await JoinAsync(49);
			var collector = await SessionAsync(hub, 49, 9, "s-9", "127.0.0.1");
			hub.SendToSentinel(49, new StartMessage { SentinelID = 49, SessionID = 9 });
			await WaitForAsync<BatchUpdateMessage>(hub, b => b.SessionID == 9 && b.NewSampleSets?.Length > 0);
			var failedSyncs = 0;
			Server.GetHubService().LogSilentException += ex => { if (ex is CollectorClosedException) failedSyncs++; };

			// The connection drops: an error of the trace is kept for the hub, and the syncs that follow fail to send it.
			Server.GetHubService().SentinelClient.Close();
			collector.ReportException(new Exception("kept while offline"));
			var failedBefore = failedSyncs;
			await WaitUntilAsync(() => failedSyncs > failedBefore + 1);
			Assert.Equal("Connection OK!", await Server.TestSentinelServerConnection());

			var back = hub.Messages.Length;
			await WaitUntilAsync(() => hub.Messages.Skip(back).OfType<BatchUpdateMessage>().Any(b => b.SessionID == 9 && b.NewSampleSets?.Length > 0));
			Assert.Contains(hub.Messages.OfType<BatchUpdateMessage>(), b => b.SessionID == 9 && b.ExceptionBundles?.Any(e => e.ExceptionBundleJson.Contains("kept while offline")) == true);
		}

		[Fact]
		public async Task ControllersRemoteTraceGetsTheAgentsSampleSetsThroughTheHub()
		{
			var hub = await JoinAsync(48);
			// The controller is another program on the same hub: a Sentinel given the account's Magneto link.
			using (var controller = new MagHubRemoteService(new SettingStorage(Path.Combine(folder, "controller")), new LicenseService()))
			{
				controller.SetLicenseProvider(() => new License(LicenseStatusMode.Professional));
				await controller.UseMagHubConfigUrlAsync(AgentLink(3), false);
				MagHubConfigUrl.TryParse(hubServer + "magneto/m-3", out var url);
				await controller.GetHubService().SetupMagnetoClient(url, null, true);

				var id = await controller.RunTrace("sess-48", "m-3", "127.0.0.1", TimeSpan.FromSeconds(1), null, 48, 48, "request-48");

				// Every sample set the controller holds is one the agent sent through the hub.
				var remote = controller.FindCollector(id);
				await WaitUntilAsync(() => remote.DataRegistry.CachedSamples.Count > 3);
				var held = remote.DataRegistry.CachedSamples.GetRange(DateTime.MinValue, DateTime.MaxValue);
				var sent = hub.Messages.OfType<BatchUpdateMessage>().Where(b => b.SessionID == 48).SelectMany(b => b.NewSampleSets ?? new SampleSetMessageData[0]).Select(m => m.SampleSetDateTime).ToList();
				Assert.All(held, s => Assert.Contains(s.SampleTime.ToUnixTimeMilliseconds(), sent));
				// The agent's session, opened as an adopted session, keeps the interval the controller asked for.
				var agentCollector = Server.FindCollector("sess48");
				await Server.LoadSessionsForAdoption(new[] { agentCollector.CollectorID });
				Assert.Equal(TimeSpan.FromSeconds(1), await agentCollector.GetTraceIntervalAsync());
			}
		}

		[Fact]
		public async Task AdoptionRequestOpensTheSessionInATraceWindow()
		{
			var hub = await JoinAsync(46);
			var magneto = await AlsoMagnetoAsync("m-46");
			await SessionAsync(hub, 46, 6, "s-6", "127.0.0.1");
			await ConsoleOfAsync(async console =>
			{
				await magneto.AdoptSessions(new List<string> { "s-6" });

				await WaitUntilAsync(() => console.ToString().Contains("[AppKit] window shown"));
			});
		}

		[Fact]
		public async Task SupportTicketAndLndRequestReachTheAgent()
		{
			var hub = await JoinAsync(47);
			var hubService = await AlsoMagnetoAsync("m-47");
			SentinelSupportTicketMessage ticket = null;
			LndDataMessage lndData = null;
			hubService.SentinelSupportTicketMessage += t => ticket = t;
			hubService.LndData += data => lndData = data;

			hubService.SendSentinelSupportTicketMessage(47);
			// The agent accepts the request within the Magneto's wait, then sends what its discovery found.
			Assert.True(await Server.StartLndOnSentinel(47, "s-7", true, false, false, false));

			await WaitUntilAsync(() => ticket != null && lndData != null);
			Assert.Equal("m-47", ticket.MagnetoUniqueID);
			Assert.Equal("s-7", lndData.RequestGuid);
		}
	}
}
