using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using App.Windows;
using AppKit;
using Charts;
using Desktop;
using Foundation;
using GridRows;
using LocalizationResources;
using Seldevel.Controller;
using Seldevel.Model;
using Seldevel.Persistence;
using Seldevel.Settings;
using Seldevel.Utils;
using Xunit;
using static Seldevel.Tests.PingServerTest;

namespace Seldevel.Tests
{
	/// <summary>The trace window as the launch opens it, over the real ping server, under the AppKit stand-in.</summary>
	public partial class TraceWindowTests : IDisposable
	{
		readonly string folder = Path.Combine(Path.GetTempPath(), "seldevel-window-" + Guid.NewGuid().ToString("N"));
		readonly string workingFolder = Environment.CurrentDirectory;
		readonly Seldevel.Common.AppInfoBase appInfo = Core.Services.GetAppInfo();
		readonly TraceWindowController window;
		readonly Xunit.Abstractions.ITestOutputHelper output;

		public TraceWindowTests(Xunit.Abstractions.ITestOutputHelper output)
		{
			this.output = output;
			Directory.CreateDirectory(folder);
			Environment.CurrentDirectory = folder;
			Environment.SetEnvironmentVariable(SettingStorage.SettingsFolderVariable, Path.Combine(folder, "settings"));
			NSApplication.PresetAnswers.Clear();
			var app = CloudConnectAppDelegate.Instance ?? new CloudConnectAppDelegate();
			app.DidFinishLaunching(new NSNotification());
			window = app.OpenTraceWindow();
		}

		public void Dispose()
		{
			window.Close();
			CloudConnectAppDelegate.PingServer.Dispose();
			NSApplication.PresetAnswers.Clear();
			Environment.CurrentDirectory = workingFolder;
			Core.Services.InstallAppInfo(appInfo);
			Environment.SetEnvironmentVariable(SettingStorage.SettingsFolderVariable, null);
			Directory.Delete(folder, true);
		}

		static int Replies(GridCells.DataRow row) => row?.TraceRow?.Stat?.GetValue(HostStatDefList.TotalCountDef, 0) ?? 0;

		async Task TraceLoopbackAsync()
		{
			window.TitleBar.TargetInput.Value = "127.0.0.1";
			window.TitleBar.TargetInput.Enter();
			await WaitUntilAsync(() => Replies(window.TraceGridTable.GetTargetHostRow()) >= 2);
		}

		[Fact]
		public async Task TypedTargetIsTracedAndItsRowGetsReplies()
		{
			await TraceLoopbackAsync();

			var row = window.TraceGridTable.GetTargetHostRow();
			Assert.Equal("127.0.0.1", window.ViewModel.TargetDescription);
			Assert.Equal(CollectorStatus.Running, window.ViewModel.GetCollectorStatus());
			Assert.Single(window.TraceGridTable.Rows);
			// The host's name shows once the grid refreshes after its reverse lookup.
			await WaitUntilAsync(() => row.HostDescriptionCell.Value == window.ViewModel.TargetHost.PreferredName);
			Assert.Equal("1", row.GetCells().Single(cell => cell.GetColumn().Stat == HostStatDefList.TtlDef).Value);
			var average = HostStatDefList.All.Single(def => def.Kind == HostStatKind.Column && def.Name == "Avg");
			Assert.NotEqual(string.Empty, row.GetCells().Single(cell => cell.GetColumn().Stat == average).Value);
			Assert.Equal(row.TraceRow.Host.HostID, window.TraceGridTable.GetRoundTripRow().TraceRow.Host.HostID);
			Assert.True(window.TitleBar.IsCollecting);
			// The title names the target as it was known when the trace started (before its name resolved).
			Assert.Contains(window.Window.Title, new[] { "127.0.0.1", window.ViewModel.TargetHost.PreferredName });
			output.WriteLine(window.ViewModel.Grid.ExportAsString(null));
		}

		[Theory]
		[InlineData("")]
		[InlineData("bad!host")]
		public async Task TargetThatNamesNoHostShowsTheErrorSheet(string target)
		{
			NSApplication.PresetAnswers.Enqueue(null);
			window.TitleBar.TargetInput.Value = target;
			window.TitleBar.StartItem.PerformClick();

			await WaitUntilAsync(() => window.Window.AttachedSheet != null);
			Assert.False(window.ViewModel.HasTarget);
			Assert.Empty(CloudConnectAppDelegate.PingServer.ListActiveCollectors());
		}

		[Fact]
		public async Task FreeModeKeepsHostsOtherThanTheTargetOutOfTheTimeGraph()
		{
			await TraceLoopbackAsync();
			var other = window.ViewModel.Collector.LocalHost;
			NSApplication.PresetAnswers.Enqueue(null);

			await window.TimeGraphView.AddHostAsync(other, window.ViewModel.TargetName);

			Assert.NotNull(window.Window.AttachedSheet);
			Assert.DoesNotContain(window.TimeGraphView.GetRows(), row => row.Host.HostID == other.HostID);
			Assert.Contains(window.TimeGraphView.GetRows(), row => row.Host.HostID == window.ViewModel.TargetHost.HostID);
		}

		[Fact]
		public async Task StopPausesTheTraceAndStartAndRefreshRestartIt()
		{
			await TraceLoopbackAsync();
			var first = window.ViewModel.Collector;

			await window.RestartCollectionAsync();
			Assert.Equal(CollectorStatus.Paused, first.Status);
			await WaitUntilAsync(() => !window.TitleBar.IsCollecting);

			window.TitleBar.StartItem.PerformClick();
			await WaitUntilAsync(() => first.Status == CollectorStatus.Running && window.TitleBar.IsCollecting);

			window.TitleBar.RefreshItem.PerformClick();
			await WaitUntilAsync(() => window.ViewModel.Collector != null && window.ViewModel.Collector != first && Replies(window.TraceGridTable.GetTargetHostRow()) >= 1);
			Assert.Equal("127.0.0.1", window.ViewModel.TargetDescription);
		}

		[Fact]
		public async Task ClosingTheWindowClosesItsTraceAndClosingThePanelPausesIt()
		{
			await TraceLoopbackAsync();
			var trace = window.ViewModel.Collector;
			window.TitleBar.SessionButton.Menu.ClosePanelItem.PerformClick();
			await WaitUntilAsync(() => window.IsClosed);
			Assert.Equal(CollectorStatus.Paused, trace.Status);

			var other = CloudConnectAppDelegate.Instance.OpenTraceWindow();
			other.TitleBar.TargetInput.Value = "127.0.0.1";
			other.TitleBar.TargetInput.Enter();
			await WaitUntilAsync(() => other.ViewModel.HasSession);
			trace = other.ViewModel.Collector;
			other.TitleBar.SessionButton.Menu.CloseWindowItem.PerformClick();
			await WaitUntilAsync(() => other.IsClosed);
			Assert.True(trace.IsClosed);
			Assert.DoesNotContain(trace, CloudConnectAppDelegate.PingServer.ListActiveCollectors());
		}

		[Fact]
		public async Task SessionMenuSwitchesBetweenDatabaseAndFileMode()
		{
			await TraceLoopbackAsync();

			window.TitleBar.SessionButton.Menu.DatabaseModeItem.PerformClick();
			await WaitUntilAsync(() => window.TitleBar.PersistenceMode == SessionPersistenceMode.PersistLocally);
			Assert.Equal(SessionPersistenceMode.PersistLocally, await window.ViewModel.Collector.GetPersistenceModeAsync());

			window.TitleBar.SessionButton.View.Click();
			await WaitUntilAsync(() => window.TitleBar.PersistenceMode == SessionPersistenceMode.AdHoc);
			Assert.Equal(SessionPersistenceMode.AdHoc, await window.ViewModel.Collector.GetPersistenceModeAsync());
		}

		[Fact]
		public async Task AgentGoingOfflineShowsANoticeAndComingBackClearsIt()
		{
			await TraceLoopbackAsync();
			string agent = window.ViewModel.Collector.SentinelUniqueID;

			CloudConnectAppDelegate.PingServer.OnSentinelOnlineStatusChanged(agent + "-other", false);
			Assert.False(window.TraceGridView.IsNoticeBarVisible);
			CloudConnectAppDelegate.PingServer.OnSentinelOnlineStatusChanged(agent, false);
			await WaitUntilAsync(() => window.TraceGridView.IsNoticeBarVisible);
			Assert.Contains(agent ?? string.Empty, window.TraceGridView.NoticeText);

			CloudConnectAppDelegate.PingServer.OnSentinelOnlineStatusChanged(agent, true);
			await WaitUntilAsync(() => !window.TraceGridView.IsNoticeBarVisible);
		}

		[Fact]
		public async Task TimeSliderMovesTheFocusTime()
		{
			await TraceLoopbackAsync();
			var slider = window.Window.ContentView.TimeSliderView.Slider;
			long now = DateTime.UtcNow.ToUnixTime();
			slider.MinValue = now - 3600;
			slider.MaxValue = now;
			slider.DoubleValue = now - 60;

			window.OnTimeSliderValueChanged(slider);

			Assert.Equal(now - 60, window.ViewModel.FocusTime);
			// A minute back from the slider's end is past two refresh intervals: the graph no longer follows the live end.
			Assert.False(window.ViewModel.TimeGraph.ResetFocusToLastDisplayed);
			// Free mode keeps the graph on real time whatever focus is chosen.
			Assert.Equal(TimeGraphModel.TimeGraphFocusMode.AutomaticRealTime, window.ViewModel.TimeGraph.FocusMode);
		}

		[Fact]
		public async Task WindowDetailsAreCapturedAndRestored()
		{
			Assert.Null(window.CaptureWindowDetails());
			await TraceLoopbackAsync();

			var details = window.CaptureWindowDetails();
			Assert.Equal(window.ViewModel.SessionId, details.SessionID);
			Assert.Equal(-1, details.FocusPeriod);
			Assert.Contains(window.ViewModel.TargetHost.HostID, details.TimeGraphHostIDs);
			Assert.True(details.ColumnDisplayStates[Strings.HostColumnTitle]);

			details.WindowPosition = new Seldevel.Common.SeldevelRect(5000, 5000, 800, 500);
			details.FocusPeriod = 120000;
			details.ColumnDisplayStates[Strings.HostColumnTitle] = false;
			await window.RestoreWindowDetailsAsync(details);

			Assert.Equal(800, (double)window.Window.Frame.Width);
			Assert.True(window.Window.Frame.X + window.Window.Frame.Width <= NSScreen.MainScreen.VisibleFrame.Width);
			// Free mode keeps the graph on real time.
			Assert.Equal(TimeGraphModel.TimeGraphFocusMode.AutomaticRealTime, window.ViewModel.TimeGraph.FocusMode);
			Assert.Equal(TimeSpan.FromMinutes(2), window.ViewModel.TimeGraph.PreferredPeriod);
			Assert.False(window.TraceGridTable.GetColumnDisplayStates()[Strings.HostColumnTitle]);
		}

		[Fact]
		public async Task CopyPutsTheTraceTextOnTheClipboard()
		{
			await TraceLoopbackAsync();

			string Copied()
			{
				window.CopyTraceToClipboard();
				return NSPasteboard.GeneralPasteboard.GetStringForType(App.Text.StringTable.aB());
			}

			Assert.StartsWith(Strings.HostColumnTitle, Copied());
			// The host's name may still change once (its reverse lookup), so the copy is repeated until it holds it.
			await WaitUntilAsync(() => Copied().Contains(window.ViewModel.TargetHost.PreferredName));
		}

		[Fact]
		public async Task ChosenConfigurationIsAppliedToTheTrace()
		{
			await TraceLoopbackAsync();

			window.TitleBar.ChooseConfiguration(new WindowState.ConfigurationSelection { ConfigurationId = "no-such-configuration" });
			window.TitleBar.ChooseConfiguration(new WindowState.ConfigurationSelection { ConfigurationId = "final-hop" });

			await WaitUntilAsync(() => window.ViewModel.ConfigurationId == "final-hop");
			Assert.True(window.ViewModel.Collector.FinalHopOnly);
		}

		async Task<string> SessionFileAsync()
		{
			await TraceLoopbackAsync();
			string path = Path.Combine(folder, "trace.pp2");
			File.WriteAllBytes(path, await CloudConnectAppDelegate.PingServer.SavePP2Async(window.ViewModel.Collector.CollectorID, default, default, -1, Seldevel.Licensing.LicenseStatusMode.Free));
			return path;
		}

		[Fact]
		public async Task SessionFileNamedOnTheCommandLineIsRefusedInFreeMode()
		{
			string path = await SessionFileAsync();

			string console = await ConsoleOfAsync(async output =>
			{
				CloudConnectAppDelegate.Instance.OpenFile(NSApplication.SharedApplication, path);
				await WaitUntilAsync(() => output.ToString().Contains(Strings.ImportErrorMessage));
			});

			Assert.Contains("[AppKit] window shown", console);
		}

		[Fact]
		public async Task SessionFileChosenInTheOpenPanelReplacesTheTraceAndIsRefusedInFreeMode()
		{
			string path = await SessionFileAsync();
			var trace = window.ViewModel.Collector;
			NSOpenPanel.PresetFiles = new[] { path };

			string console = await ConsoleOfAsync(output => window.OpenFileFromPanelAsync());

			Assert.Contains(Strings.ImportErrorMessage, console);
			Assert.Equal(CollectorStatus.Paused, trace.Status);
		}

		[Fact]
		public async Task CancelOnTheLoadingSheetStopsTheLoad()
		{
			string path = await SessionFileAsync();
			var trace = window.ViewModel.Collector;
			NSOpenPanel.PresetFiles = new[] { path };
			// Open in a new window (the choice sheet's second button), then Cancel on its loading sheet.
			NSApplication.PresetAnswers.Enqueue(1001);
			NSApplication.PresetAnswers.Enqueue(1);

			string console = await ConsoleOfAsync(async output =>
			{
				await window.OpenFileFromPanelAsync();
				await WaitUntilAsync(() => NSApplication.PresetAnswers.IsEmpty);
			});

			Assert.Contains("[AppKit] window shown", console);
			Assert.DoesNotContain(Strings.ImportErrorMessage, console);
			Assert.Equal(CollectorStatus.Running, trace.Status);
		}

		[Fact]
		public async Task CancelOnTheLoadingSheetStopsTheEnginesLoad()
		{
			string path = await SessionFileAsync();
			var trace = window.ViewModel.Collector;
			// Outside free mode the engine loads the file; the user cancels on the loading sheet.
			CloudConnectAppDelegate.PingServer.SetLicenseProvider(() => new Seldevel.Licensing.License(Seldevel.Licensing.LicenseStatusMode.Professional));
			NSApplication.PresetAnswers.Enqueue(1);

			await window.OpenTraceFileAsync(path);

			// The load's collector is made and given the file's target at once; cancelled, it takes none of its sample sets.
			App.Remoting.HostCollector loaded = null;
			await WaitUntilAsync(() => (loaded = CloudConnectAppDelegate.PingServer.ListActiveCollectors().OfType<App.Remoting.HostCollector>().FirstOrDefault(c => c != trace))?.TargetHost != null);
			Assert.Equal(0, loaded.DataRegistry.CachedSamples.Count);
		}
	}
}
