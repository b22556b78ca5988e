using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Desktop;
using Seldevel.Settings;
using Xunit;
using static Seldevel.Tests.PingServerTest;

namespace Seldevel.Tests
{
	/// <summary>The trace window's commands, started as the user starts them: menu items, the graph panel, the configuration menu.</summary>
	public partial class TraceWindowTests
	{
		string SavedFile() => Directory.GetFiles(folder).SingleOrDefault();

		static int PngWidth(byte[] png) => png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19];

		[Fact]
		public async Task SaveItemWritesTheSessionFile()
		{
			await TraceLoopbackAsync();

			window.TitleBar.ActionsButton.Menu.SaveItem.PerformClick();

			SessionFiles.SessionFile Saved()
			{
				try
				{
					using (var file = File.OpenRead(SavedFile()))
						return SessionFiles.SessionFile.Read(file);
				}
				catch (Exception)
				{
					return null; // not written yet, or not whole yet
				}
			}

			await WaitUntilAsync(() => Saved() != null);
			output.WriteLine(SavedFile() + ": " + new FileInfo(SavedFile()).Length + " bytes");
		}

		[Fact]
		public async Task ExportItemWritesTheTraceAsText()
		{
			await TraceLoopbackAsync();

			window.TitleBar.ActionsButton.Menu.ExportItem.PerformClick();

			await WaitUntilAsync(() => SavedFile() != null && File.ReadAllLines(SavedFile()).Length >= 2);
			output.WriteLine(SavedFile() + ":" + Environment.NewLine + File.ReadAllText(SavedFile()));
		}

		[Fact]
		public async Task ImageItemWritesTheWindowAsAPngImage()
		{
			await TraceLoopbackAsync();

			window.TitleBar.ActionsButton.Menu.ImageItem.PerformClick();

			await WaitUntilAsync(() => SavedFile() != null && new FileInfo(SavedFile()).Length > 24);
			byte[] png = File.ReadAllBytes(SavedFile());
			Assert.Equal(new byte[] { 137, 80, 78, 71 }, png.Take(4));
			Assert.Equal((int)window.Window.ContentView.Bounds.Width, PngWidth(png));
			output.WriteLine(SavedFile() + ": " + png.Length + " bytes");

			// The chart image (the one mailed) is drawn at twice the window's width.
			var chart = new MemoryStream();
			await ImageExportHelper.ExportChartPngAsync(window, chart);
			Assert.Equal(2 * (int)window.Window.ContentView.Frame.Width, PngWidth(chart.ToArray()));
		}

		[Fact]
		public async Task ConfigurationWithAnotherIntervalChangesTheTraceInterval()
		{
			await TraceLoopbackAsync();
			Assert.Equal(TimeSpan.FromSeconds(2.5), window.ViewModel.Collector.TraceInterval);
			CloudConnectAppDelegate.Storage.SaveServerConfiguration(new ServerConfiguration { ID = "one-second", Name = "One second", Engine = new EngineSettings { ConfigurationID = "one-second", TraceInterval = TimeSpan.FromSeconds(1) } });

			window.TitleBar.ChooseConfiguration(new WindowState.ConfigurationSelection { ConfigurationId = "one-second" });

			await WaitUntilAsync(() => window.TitleBar.Interval == TimeSpan.FromSeconds(1));
			Assert.Equal(TimeSpan.FromSeconds(1), window.ViewModel.Collector.TraceInterval);
			Assert.Equal("one-second", window.ViewModel.ConfigurationId);
		}

		[Fact]
		public async Task HostSelectedInTheGraphPanelSelectsItsGridRow()
		{
			await TraceLoopbackAsync();
			var target = window.ViewModel.TargetHost;
			Assert.Empty(window.TraceGridTable.GetSelectedTableRows());

			window.GraphPanel.SelectHost(target.PreferredName, target.HostID);

			Assert.Equal(target.HostID, window.TraceGridTable.GetSelectedTableRows().Single().TraceRow.Host.HostID);
		}
	}
}
