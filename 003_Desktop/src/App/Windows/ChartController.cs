using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AppKit;
using Charts;
using CoreGraphics;
using Desktop;
using GridTables;
using WindowState;
using Seldevel.ImportExport;
using Seldevel.Model;
using Seldevel.Persistence;
using Seldevel.Settings;

namespace App.Windows
{
	/// <summary>
	/// A window of a chart: the title bar with its target input and menus, the grid, the time
	/// graph and its panel. The window's own commands are the virtuals a chart window overrides.
	/// </summary>
	public abstract class ChartController : NSWindowController
	{
		private static readonly List<TraceFileRef> recentTraceFiles = new List<TraceFileRef>();
		private bool closed;

		protected ChartController()
		{
			var content = new BaseTraceWindowContentView(new CGRect(0, 0, 900, 600));
			Window = new ModalAwareWindow();
			Window.SetFrame(content.Frame, false);
			Window.ContentView = content;
			Window.ContentViewController = new WindowViewController(content);
			Window.Delegate = new WindowDelegate();
			// Closing the window asks the controller first; it closes the window itself once done.
			Window.WindowShouldClose = sender =>
			{
				if (!closed)
					OnWindowClosing(sender, EventArgs.Empty);
				return closed;
			};

			TraceGridTable = new TraceGridTableView(this);
			TimeGraphView = new TimeGraphView(this);
			content.TraceGrid.AddSubview(TraceGridTable);

			TitleBar.TargetInput.Entered += OnTraceTargetEntered;
			TitleBar.StartItem.Activated += (sender, e) => StartTraceFromInput();
			TitleBar.RefreshItem.Activated += OnRefreshRequested;
			TitleBar.ActionsButton.Menu.CopyItem.Activated += (sender, e) => CopyTraceToClipboard();
			TitleBar.ActionsButton.Menu.OpenItem.Activated += (sender, e) => FireAndForget.Run(OpenFileFromPanelAsync(), ErrorLogger.Instance.LogException);
			TitleBar.ConfigurationChosen += ApplyConfigurationSelection;
		}

		public new ModalAwareWindow Window
		{
			get { return (ModalAwareWindow)base.Window; }
			set { base.Window = value; }
		}

		public ChartViewModel Model { get; set; }
		public GridType GridType { get; set; }
		public DisplaySettings DisplaySettings { get; } = DisplaySettings.GetDefaults();
		public TitleBar TitleBar { get; } = new TitleBar();
		public TraceGridTableView TraceGridTable { get; }
		public TraceGridView TraceGridView => Window.ContentView.TraceGrid;
		public TimeGraphView TimeGraphView { get; }
		public GraphPanel GraphPanel { get; } = new GraphPanel();
		public TimeGraphModel TimeGraph => Model.TimeGraph;
		public bool IsClosed => closed;

		/// <summary>The trace files this program traced, most recent first.</summary>
		public static IReadOnlyList<TraceFileRef> RecentTraceFiles
		{
			get { lock (recentTraceFiles) return recentTraceFiles.ToList(); }
		}

		public void Show()
		{
			Windowing.WindowRegistry.Register(Window);
			ShowWindow(this);
		}

		/// <summary>Detaches the view model and closes the window, once.</summary>
		public new void Close()
		{
			if (closed)
				return;
			closed = true;
			DetachViewModelHandlers();
			base.Close();
		}

		/// <summary>Opens the session file the user chooses in the open panel; a cancelled panel opens nothing.</summary>
		public async Task OpenFileFromPanelAsync()
		{
			string path;
			try
			{
				path = await new FilePicker(new[] { App.Text.StringTable.SessionFileExtension() }, LocalizationResources.Strings.PP2FileDialogOpenTitle).PickFileAsync();
			}
			catch (OperationCanceledException)
			{
				return;
			}
			await ConfirmAndOpenFileAsync(path);
		}

		public virtual Task LoadConfigurationAsync() => Task.CompletedTask;

		protected virtual Task ConfirmAndOpenFileAsync(string path) => Task.CompletedTask;

		protected virtual void OnRefreshRequested(object sender, EventArgs e)
		{
		}

		protected virtual void OnWindowClosing(object sender, EventArgs e)
		{
			Close();
		}

		protected virtual void DetachViewModelHandlers()
		{
		}

		protected virtual void ApplyConfigurationSelection(ConfigurationSelection selection)
		{
			RefreshToolbar();
		}

		protected virtual bool CanTargetHost(IHost host) => host != null;

		protected virtual void StartTraceFromInput()
		{
		}

		protected virtual void OnTraceTargetEntered(string target)
		{
		}

		public virtual void CopyTraceToClipboard()
		{
		}

		public virtual string GetTargetName() => null;

		/// <summary>The actions that need data are offered once the chart has some.</summary>
		protected void RefreshToolbar()
		{
			TitleBar.ActionsButton.Menu.CopyItem.Enabled = Model?.Chart.HasData == true;
		}

		protected void RegisterTraceFile(TraceFileRef traceFile)
		{
			lock (recentTraceFiles)
			{
				recentTraceFiles.RemoveAll(f => f.TargetName == traceFile.TargetName);
				recentTraceFiles.Insert(0, traceFile);
				if (recentTraceFiles.Count > 10)
					recentTraceFiles.RemoveAt(10);
			}
		}

		protected void ApplyDisplaySettings()
		{
			TimeGraph.FocusPeriod = DisplaySettings.FocusPeriod;
			TimeGraph.GraphPeriod = DisplaySettings.GraphPeriod;
		}

		protected void RefreshFocus()
		{
			TimeGraph.RefreshFocus();
		}
	}

	/// <summary>A window of time graphs alone.</summary>
	public class TimeGraphHost : ChartController
	{
		public ChartViewModel ViewModel => Model;
	}

	/// <summary>The window's title bar: target input, start and refresh, the session and actions menus.</summary>
	public class TitleBar
	{
		public TargetInput TargetInput { get; } = new TargetInput();
		public NSMenuItem StartItem { get; } = new NSMenuItem(string.Empty);
		public NSMenuItem RefreshItem { get; } = new NSMenuItem(string.Empty);
		public SessionButton SessionButton { get; } = new SessionButton();
		public ActionsButton ActionsButton { get; } = new ActionsButton();

		public string Description { get; private set; }
		public string PeriodText { get; private set; }
		public bool IsCollecting { get; private set; }
		public TimeSpan Interval { get; private set; }
		public SessionPersistenceMode? PersistenceMode { get; private set; }

		public event Action<ConfigurationSelection> ConfigurationChosen;

		public void SetData(string description, string period)
		{
			Description = description;
			PeriodText = period;
		}

		public void SetCollecting(bool collecting) => IsCollecting = collecting;

		public void SetInterval(TimeSpan interval) => Interval = interval;

		public void SetPersistenceMode(SessionPersistenceMode mode) => PersistenceMode = mode;

		/// <summary>The user picks a configuration from the title bar's menu.</summary>
		public void ChooseConfiguration(ConfigurationSelection selection) => ConfigurationChosen?.Invoke(selection);
	}

	public class TargetInput : NSTextField
	{
		public TargetInput() : base(CGRect.Empty)
		{
		}

		public string Value
		{
			get { return StringValue; }
			set { StringValue = value ?? string.Empty; }
		}

		public event Action<string> Entered;

		/// <summary>The user presses Return in the field.</summary>
		public void Enter() => Entered?.Invoke(Value);
	}

	public class SessionButton
	{
		public SessionMenu Menu { get; } = new SessionMenu();
		public SessionModeView View { get; } = new SessionModeView();
	}

	public class SessionMenu : NSMenu
	{
		public NSMenuItem FileModeItem { get; } = new NSMenuItem(string.Empty);
		public NSMenuItem DatabaseModeItem { get; } = new NSMenuItem(string.Empty);
		public NSMenuItem ClosePanelItem { get; } = new NSMenuItem(string.Empty);
		public NSMenuItem CloseWindowItem { get; } = new NSMenuItem(string.Empty);
	}

	/// <summary>The session mode badge: a click toggles between file and database.</summary>
	public class SessionModeView : NSView
	{
		public event Action ModeToggleRequested;

		public void Click() => ModeToggleRequested?.Invoke();
	}

	public class ActionsButton
	{
		public ActionsMenu Menu { get; } = new ActionsMenu();
	}

	public class ActionsMenu : NSMenu
	{
		public NSMenuItem SaveItem { get; } = new NSMenuItem(string.Empty) { Enabled = false };
		public NSMenuItem ExportItem { get; } = new NSMenuItem(string.Empty) { Enabled = false };
		public NSMenuItem EmailItem { get; } = new NSMenuItem(string.Empty) { Enabled = false };
		public NSMenuItem ImageItem { get; } = new NSMenuItem(string.Empty) { Enabled = false };
		public NSMenuItem CopyItem { get; } = new NSMenuItem(string.Empty) { Enabled = false };
		public NSMenuItem OpenItem { get; } = new NSMenuItem(string.Empty);
	}

	/// <summary>The time graph: the hosts it draws and the time it focuses on.</summary>
	public class TimeGraphView : NSView
	{
		private readonly ChartController controller;

		public TimeGraphView(ChartController controller)
		{
			this.controller = controller;
		}

		/// <summary>Asked before the graph's target changes; false keeps the current one.</summary>
		public event Func<IHost, string, bool> PreTargetHostChanged;

		public IEnumerable<ITimeGraphHost> GetRows() => controller.Model.Chart.Rows;

		public Task AddHostAsync(IHost host, string targetName)
		{
			if (PreTargetHostChanged != null && !PreTargetHostChanged(host, targetName))
				return Task.CompletedTask;
			controller.Model.Chart.AddRow(host);
			return Task.CompletedTask;
		}

		/// <summary>Focuses the graph on the period ending at the given time.</summary>
		public void UpdateFocusPeriod(IHost host, DateTime endUtc, TimeSpan period)
		{
			controller.TimeGraph.GraphPeriod = period;
			controller.TimeGraph.SetFocus(endUtc);
		}
	}

	/// <summary>The panel beside the graph: the user picks a host in it.</summary>
	public class GraphPanel : NSView
	{
		public event Action<string, int> HostSelected;

		/// <summary>The user picks a host in the panel.</summary>
		public void SelectHost(string name, int hostId) => HostSelected?.Invoke(name, hostId);
	}
}
