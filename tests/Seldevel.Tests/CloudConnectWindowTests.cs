using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AngleSharp.Html.Dom;
using App.Text;
using App.Windows;
using AppKit;
using CoreGraphics;
using Controls;
using Desktop;
using Foundation;
using LiteHtmlSharp.Mac;
using MagHubShared;
using Seldevel.Settings;
using Xunit;

namespace Seldevel.Tests
{
	/// <summary>The Cloud Connect window as ShowCloudConnectWindow opens it, after the program's launch.</summary>
	public class CloudConnectWindowTests : IDisposable
	{
		static readonly TimeSpan Patience = TimeSpan.FromSeconds(30);
		readonly string folder = Path.Combine(Path.GetTempPath(), "seldevel-cloud-" + Guid.NewGuid().ToString("N"));
		readonly Seldevel.Common.AppInfoBase appInfo = Core.Services.GetAppInfo();
		readonly CloudConnectAppDelegate app = new CloudConnectAppDelegate();

		public CloudConnectWindowTests()
		{
			Environment.SetEnvironmentVariable(SettingStorage.SettingsFolderVariable, folder);
			NSApplication.PresetAnswers.Clear();
			app.DidFinishLaunching(new NSNotification());
		}

		public void Dispose()
		{
			CloudConnectAppDelegate.PingServer.Dispose();
			Core.Services.InstallAppInfo(appInfo);
			Environment.SetEnvironmentVariable(SettingStorage.SettingsFolderVariable, null);
			Directory.Delete(folder, true);
		}

		NSView[] OpenWindow()
		{
			app.ShowCloudConnectWindow();
			return ((NSScrollView)app.CloudConnectWindow.ContentView).DocumentView.Subviews;
		}

		PushButtonControl Button(string title) => OpenWindow().OfType<PushButtonControl>().Single(b => b.Title == title);

		string PageHtml => ((LiteHtmlNSView)((NSScrollView)app.CloudConnectWindow.ContentView).DocumentView).LiteHtmlContainer.Html;

		/// <summary>What the program wrote to the console while the action ran.</summary>
		static string ConsoleOf(Action action) => PingServerTest.ConsoleOfAsync(console => { action(); return Task.CompletedTask; }).GetAwaiter().GetResult();

		static string AlertOf(string console)
		{
			const string mark = "[AppKit] alert: ";
			var text = console.Substring(console.LastIndexOf(mark) + mark.Length);
			return text.Substring(0, text.Length - Environment.NewLine.Length);
		}

		string TestControllerAddress(string address)
		{
			var field = OpenWindow().OfType<NSTextField>().Single();
			field.StringValue = address;
			field.PerformClick(null);
			return AlertOf(ConsoleOf(() => Button("Test Controller").PerformClick(null)));
		}

		[Fact]
		public void WindowOpensWithThePageAndNativeControlsOverItsInputs()
		{
			NSView[] controls = null;
			var console = ConsoleOf(() => controls = OpenWindow());

			Assert.Contains("[AppKit] window shown: NSWindow \"Cloud Connect\"", console);
			Assert.Contains("<h1>Cloud Connect</h1>", PageHtml);
			var field = Assert.IsAssignableFrom<NSTextField>(controls[0]);
			Assert.Equal(300, (double)field.Frame.Width);
			Assert.Equal(new[] { "Test Controller", "Test Agent Link", "Get Agent Link", "Settings..." }, controls.Skip(1).Cast<PushButtonControl>().Select(b => b.Title));
		}

		[Fact]
		public async Task AgentLinkRequestShowsTheLinkAndTheAgentTestItsAnswer()
		{
			var hubServer = "http://127.0.0.1:" + new Random().Next(10000, 60000) + "/";
			await CloudConnectAppDelegate.PingServer.UseMagHubConfigUrlAsync(hubServer + "sentinel/21", false);
			MagHubConfigUrl.TryParse(hubServer + "magneto/m-21", out var magnetoUrl);
			await CloudConnectAppDelegate.PingServer.GetHubService().SetupMagnetoClient(magnetoUrl, null, true);
			ClipboardHelper.CopyToClipboard("none");

			// The link alert's default button copies the link.
			Button("Get Agent Link").PerformClick(null);
			var until = DateTime.UtcNow + Patience;
			while (NSPasteboard.GeneralPasteboard.GetStringForType(StringTable.aB()) != hubServer + "m-21")
			{
				Assert.True(DateTime.UtcNow < until, "no link copied");
				await Task.Delay(50);
			}
			Assert.Contains("Asking for the agent link...", PageHtml);

			var answer = ConsoleOf(() => Button("Test Agent Link").PerformClick(null));
			Assert.Equal(await CloudConnectAppDelegate.PingServer.TestSentinelConfiguration(), AlertOf(answer));
		}

		[Fact]
		public async Task TypedControllerAddressIsTested()
		{
			var answer = TestControllerAddress("https://127.0.0.1/");

			Assert.Equal(await CloudConnectAppDelegate.PingServer.TestMagnetoConfiguration("https://127.0.0.1/"), answer);
			Assert.NotEqual(await CloudConnectAppDelegate.PingServer.TestMagnetoConfiguration(""), answer);
			Assert.Contains("Testing the controller address...", PageHtml);
		}

		[Fact]
		public async Task EmptyControllerAddressGivesTheCodesAnswer()
		{
			Assert.Equal(await CloudConnectAppDelegate.PingServer.TestMagnetoConfiguration(""), TestControllerAddress(""));
		}

		[Fact]
		public void SettingsLinkBringsTheWindowToFront()
		{
			var settings = Button("Settings...");
			var window = app.CloudConnectWindow;

			Assert.Contains("[AppKit] window shown: NSWindow \"Cloud Connect\"", ConsoleOf(() => settings.PerformClick(null)));
			Assert.Same(window, app.CloudConnectWindow);
		}

		[Fact]
		public void NativeChoiceReachesThePageSelect()
		{
			var scrollView = new NSScrollView(new CGRect(0, 0, 400, 300));
			using var host = new HtmlHost(scrollView, new HtmlViewController(Path.GetTempPath()), string.Empty);
			host.SetHtml("<html><body><select><option>one</option><option selected>two</option></select></body></html>");

			var popup = Assert.IsType<PopupControl>(Assert.Single(scrollView.DocumentView.Subviews));
			popup.SelectOption(0);
			popup.PerformClick(null);

			Assert.Equal(0, ((IHtmlSelectElement)host.Controller.Document.QuerySelector("select")).SelectedIndex);
			Assert.Equal("one", popup.StringValue);
		}
	}
}
