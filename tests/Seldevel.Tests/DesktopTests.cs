using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using App.Text;
using App.Windows;
using AppKit;
using Core;
using Desktop;
using Foundation;
using GridTables;
using IxdaRex.Mac;
using Xunit;

namespace Seldevel.Tests
{
	using Alerts = Desktop.Alerts;

	public class DesktopTests
	{
		static readonly TimeSpan Patience = TimeSpan.FromSeconds(30);

		public DesktopTests()
		{
			NSApplication.PresetAnswers.Clear();
			if (CloudConnectAppDelegate.Instance == null)
			{
				new CloudConnectAppDelegate();
			}
		}

		static void Answer(params nint?[] answers)
		{
			foreach (var answer in answers)
			{
				NSApplication.PresetAnswers.Enqueue(answer);
			}
		}

		[Fact]
		public void ModalAlertsReturnWhatTheChosenButtonMeans()
		{
			Assert.True(Alerts.ConfirmMessage("m", "d"));
			Answer(0);
			Assert.False(Alerts.ConfirmMessage("m", "d"));
			Answer(1);
			Assert.True(Alerts.ConfirmWithSuppression("m", "d", out bool suppress));
			Assert.False(suppress);
			Answer(0);
			Assert.False(Alerts.ConfirmLocalized("m", "d"));

			Answer(1001);
			Assert.Equal(20, Alerts.ShowChoiceAlert("t", null, NSAlertStyle.Warning, AlertButton<int>.Create("a", 10), AlertButton<int>.Create("b", 20)));

			string clicked = null;
			Answer(1001);
			Alerts.ShowButtonsAlert("t", "m", NSAlertStyle.Informational, new ActionAlertButton("a", () => clicked = "a"), new ActionAlertButton("b", () => clicked = "b"));
			Assert.Equal("b", clicked);
		}

		[Fact]
		public async Task SheetChoicesAnswerTheChosenButton()
		{
			var window = new NSWindow();
			// The default (first) button of a sheet is the last one given.
			Assert.Equal(2, await Alerts.ShowSheetChoiceAsync(window, new CancellationTokenSource(), NSAlertStyle.Warning, "m", "d", AlertButton<int>.Create("a", 1), AlertButton<int>.Create("b", 2)));
			Answer(1001);
			Assert.Equal(1, await Alerts.ShowTimedChoiceAsync(TimeSpan.FromMilliseconds(1), window, new CancellationTokenSource(), NSAlertStyle.Warning, "m", "d", AlertButton<int>.Create("a", 1), AlertButton<int>.Create("b", 2)));
			await Alerts.ShowSheetMessageAsync(window, "m", "d", NSAlertStyle.Warning);
		}

		[Fact]
		public async Task CancelledSheetChoiceEndsWithTheDefaultButton()
		{
			var cancellation = new CancellationTokenSource();
			Answer(new nint?[] { null });
			var choice = Alerts.ShowSheetChoiceAsync(new NSWindow(), cancellation, NSAlertStyle.Warning, "m", "d", AlertButton<int>.Create("a", 1), AlertButton<int>.Create("b", 2));
			Assert.False(choice.IsCompleted);
			cancellation.Cancel();
			Assert.Same(choice, await Task.WhenAny(choice, Task.Delay(Patience)));
			Assert.Equal(2, choice.Result);

			var cancelled = new CancellationTokenSource();
			cancelled.Cancel();
			Assert.Equal(0, await Alerts.ShowTimedChoiceAsync(TimeSpan.FromMilliseconds(1), new NSWindow(), cancelled, NSAlertStyle.Warning, "m", "d", AlertButton<int>.Create("a", 1)));
		}

		[Fact]
		public void TextPromptOpensWithItsDefaultAndAnEmptyEntryGivesEmpty()
		{
			Assert.Equal("x", Alerts.PromptText("m", "d", "x"));
			Assert.Equal(string.Empty, Alerts.PromptText("m", "d"));
			Answer(0);
			Assert.Equal(string.Empty, Alerts.PromptText("m", "d", "x"));
		}

		[Fact]
		public async Task SavePanelGivesThePathOrCancels()
		{
			var dialog = new SaveFileDialog("t", "trace", "txt");
			Assert.Equal(Path.Combine(Environment.CurrentDirectory, "trace.txt"), await dialog.GetFilePathAsync());
			Answer(0);
			await Assert.ThrowsAsync<OperationCanceledException>(() => new SaveFileDialog("t", "trace", "txt").GetFilePathAsync());
		}

		[Fact]
		public async Task FilePickerGivesTheChosenFiles()
		{
			string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			string[] files = { Path.Combine(dir, "a.txt"), Path.Combine(dir, "b.txt") };
			NSOpenPanel.PresetFiles = files;
			Assert.Equal(files, await new FilePicker(new[] { "txt" }, "t").PickFilesAsync());
			NSOpenPanel.PresetFiles = files;
			Assert.Equal(files[0], await new FilePicker(new[] { "txt" }, "t", directory: dir).PickFileAsync());
			await Assert.ThrowsAsync<OperationCanceledException>(() => new FilePicker(new[] { "txt" }, "t").PickFileAsync());
		}

		[Fact]
		public void ClipboardKeepsTheCopiedText()
		{
			ClipboardHelper.CopyToClipboard("127.0.0.1");
			ClipboardHelper.CopyToClipboard(null);
			Assert.Equal("127.0.0.1", NSPasteboard.GeneralPasteboard.GetStringForType(StringTable.aB()));
		}

		class Dialog : BetterModalController
		{
			static BetterModalController current;
			public Dialog() : base(new NSWindow()) { }
			protected override BetterModalController CurrentInstance { get => current; set => current = value; }
		}

		[Fact]
		public void WindowRefusesKeyWhileADialogIsOpen()
		{
			var window = new ModalAwareWindow();
			var dialog = new Dialog();
			dialog.Show();
			Assert.False(window.CanBecomeKeyWindow);
			Assert.False(window.CanBecomeMainWindow);

			window.BecomeKeyWindow();
			Assert.True(dialog.IsClosed);
			Assert.True(window.CanBecomeKeyWindow);
		}

		[Fact]
		public void GridTableSourceHandsEachCallbackToItsHandler()
		{
			var table = new NSTableView();
			var view = new NSView();
			var rowView = new NSTableRowView();
			int changed = 0, changing = 0, sorted = 0;
			var source = new GridTableSource(
				(t, c, r) => r == 3 ? view : null,
				t => t == table ? 7 : 0,
				(t, r) => (NFloat)(r * 2),
				(t, r) => r != 0,
				(t, r) => rowView,
				(t, old) => sorted++,
				() => changed++,
				() => changing++);

			Assert.Equal(7, source.GetRowCount(table));
			Assert.Same(view, source.GetViewForItem(table, new NSTableColumn(), 3));
			Assert.Same(rowView, source.GetRowView(table, 1));
			Assert.Equal((NFloat)10, source.GetRowHeight(table, 5));
			Assert.False(source.ShouldSelectRow(table, 0));
			source.SortDescriptorsChanged(table, new NSSortDescriptor[0]);
			source.SelectionIsChanging(new NSNotification());
			source.SelectionDidChange(new NSNotification());
			Assert.Equal((1, 1, 1), (sorted, changing, changed));
		}

		[Fact]
		public void MainRunsTheLaunchUntilTerminated()
		{
			var output = new StringWriter();
			var console = Console.Out;
			Console.SetOut(TextWriter.Synchronized(output));
			var before = Services.GetAppInfo();
			// The launch opens the engine's settings and session store: a temporary folder here.
			string settings = Path.Combine(Path.GetTempPath(), "seldevel-main-" + Guid.NewGuid().ToString("N"));
			Environment.SetEnvironmentVariable(Seldevel.Settings.SettingStorage.SettingsFolderVariable, settings);
			try
			{
				var main = new Thread(() => typeof(CloudConnectAppDelegate).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] }));
				main.Start();
				var clock = Stopwatch.StartNew();
				while (!output.ToString().Contains(nameof(CloudConnectAppDelegate.DidFinishLaunching)) && clock.Elapsed < Patience)
				{
					Thread.Sleep(10);
				}
				Assert.Contains(nameof(CloudConnectAppDelegate.DidFinishLaunching), output.ToString());
				Assert.Same(NSApplication.SharedApplication.Delegate, CloudConnectAppDelegate.Instance);
				Assert.NotSame(before, Services.GetAppInfo());
				Assert.True(main.IsAlive);

				NSApplication.SharedApplication.Terminate(null);
				Assert.True(main.Join(Patience));
			}
			finally
			{
				Console.SetOut(console);
				CloudConnectAppDelegate.PingServer?.Dispose();
				Environment.SetEnvironmentVariable(Seldevel.Settings.SettingStorage.SettingsFolderVariable, null);
				if (Directory.Exists(settings))
				{
					Directory.Delete(settings, true);
				}
			}
		}
	}
}
