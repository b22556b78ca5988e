using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AngleSharp.Html.Dom;
using App.Windows;
using AppKit;
using Controls;
using DataAccess;
using CoreGraphics;
using Desktop;
using SystemConfiguration;
using Xunit;

namespace Seldevel.Tests
{
	public class PageHostTests
	{
		static readonly TimeSpan Patience = TimeSpan.FromSeconds(30);

		public PageHostTests()
		{
			NSApplication.PresetAnswers.Clear();
			if (CloudConnectAppDelegate.Instance == null)
			{
				new CloudConnectAppDelegate();
			}
		}

		static HtmlHost OpenPage(string html, out NSScrollView scrollView)
		{
			scrollView = new NSScrollView(new CGRect(0, 0, 400, 300));
			var host = new HtmlHost(scrollView, new HtmlViewController(Path.GetTempPath()), string.Empty);
			host.SetHtml(html);
			return host;
		}

		[Fact]
		public void PageHostLaysANativeControlOverAFormInput()
		{
			using var host = OpenPage("<html><body><form><input type='text' value='first' style='width:120px;height:22px'></form></body></html>", out var scrollView);

			var field = Assert.IsAssignableFrom<NSTextField>(Assert.Single(scrollView.DocumentView.Subviews));
			Assert.Equal(120, (double)field.Frame.Width);
			Assert.Equal(22, (double)field.Frame.Height);
			Assert.Equal("first", field.StringValue);

			// The user's edit reaches the page's input.
			field.StringValue = "second";
			field.PerformClick(null);
			Assert.Equal("second", ((IHtmlInputElement)host.Controller.Document.QuerySelector("input")).Value);
		}

		[Fact]
		public void PageHostControlsFollowTheirInputs()
		{
			using var host = OpenPage("<html><body>" +
				"<input type='radio' name='mode' value='a' checked><input type='radio' name='mode' value='b'>" +
				"<input type='checkbox' value='c'><select><option>one</option><option selected>two</option></select>" +
				"<input type='range' min='1' max='9' value='4'><button>Go</button><input type='text' disabled>" +
				"<input type='hidden' value='x'></body></html>", out var scrollView);

			var views = scrollView.DocumentView.Subviews;
			Assert.Equal(7, views.Length);
			var radios = views.OfType<RadioButtonControl>().ToArray();
			Assert.Equal(2, radios.Length);
			Assert.True(radios[0].IsChecked());
			Assert.IsType<CheckBoxControl>(views[2]);
			Assert.Equal("two", ((PopupControl)views[3]).StringValue);
			Assert.Equal(4, ((SliderControl)views[4]).DoubleValue);
			Assert.Equal("Go", ((PushButtonControl)views[5]).Title);
			Assert.False(((NSControl)views[6]).Enabled);

			// Choosing the second radio unchecks the first, natively and in the page.
			radios[1].PerformClick(null);
			Assert.False(radios[0].IsChecked());
			var pageRadios = host.Controller.Document.QuerySelectorAll("input[type=radio]").Cast<IHtmlInputElement>().ToArray();
			Assert.False(pageRadios[0].IsChecked);
			Assert.True(pageRadios[1].IsChecked);

			// A new page takes the old page's controls away.
			host.SetHtml("<html><body><p>none</p></body></html>");
			Assert.Empty(scrollView.DocumentView.Subviews);
		}

		[Fact]
		public void NetworkMonitorReportsAChangeItIsToldOf()
		{
			using var monitor = new NetworkReachabilityMonitor();
			using var changed = new ManualResetEventSlim();
			EventHandler<EventArgs> handler = (sender, e) => changed.Set();
			monitor.AddChangedHandler(handler);

			DynamicStore.NotifyChange();
			Assert.True(changed.Wait(Patience));

			// A removed handler hears of no later change.
			changed.Reset();
			monitor.RemoveChangedHandler(handler);
			DynamicStore.NotifyChange();
			Assert.False(changed.IsSet);
		}

		[Fact]
		public async Task PageSyncRoundOnATemporarySqliteFile()
		{
			var folder = Directory.CreateTempSubdirectory("pagesync").FullName;
			var database = Path.Combine(folder, "pages.db");
			var started = 0;

			// With no page awaiting sync a round ends before it starts.
			var idle = new PageSynchronizer(folder, database, (page, token) => Task.CompletedTask, false);
			idle.SyncStarted += () => started++;
			await idle.Start();
			Assert.Equal(0, started);
			Assert.False(File.Exists(database));

			// A round opens the page database, reads the pages awaiting sync and waits its minute
			// before taking them through; stopping it ends the wait.
			using var startedOnce = new ManualResetEventSlim();
			var completed = false;
			var sync = new PageSynchronizer(folder, database, (page, token) => Task.CompletedTask, true);
			sync.SyncStarted += () => startedOnce.Set();
			sync.SyncCompleted += () => completed = true;
			var round = sync.Start();
			Assert.True(startedOnce.Wait(Patience));
			sync.Stop();
			await round.WaitAsync(Patience);
			Assert.True(File.Exists(database));
			Assert.False(completed);
		}
	}
}
