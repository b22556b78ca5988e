/*
 * Runs one trace window. It builds a TraceViewModel and wires the title bar menus, time slider,
 * grid table and graph to it, then turns view-model events into UI updates queued onto the main
 * thread. Starting a trace, opening a file and reloading a collector each stop and reset the
 * current collection through RestartCollectionAsync. They then load a collector, its configuration
 * and its current status. The time slider holds Unix seconds and follows the time graph's data
 * range, while moving it refocuses the graph. Layout and focus mode are saved to and restored from
 * TraceWindowDetails, and DetachViewModelHandlers removes the event wiring.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using GridCells;
using App.Events;
using App.Remoting;
using Helpers;
using App.Text;
using App.Windows;
using AppKit;
using Charts;
using CoreGraphics;
using TraceTargets;
using Desktop;
using GridMenus;
using Foundation;
using GridTables;
using Windowing;
using WindowState;
using ObjCRuntime;
using IxdaRex.Mac;
using Seldevel.Common;
using Seldevel.Controller;
using Seldevel.ImportExport;
using Seldevel.Model;
using Seldevel.Persistence;
using Seldevel.Settings;
using Seldevel.Utils;
using Seldevel.ViewModel;

namespace GridRows
{
   public partial class TraceWindowController : ChartController
   {
      /// <summary>
      /// Context menu for grid rows. It reads the table's current selection through a
      /// RowSelectionProvider and is given TimeGraphView, so menu actions can act on the graph.
      /// </summary>
      private RowContextMenuHandler _menu;
      private bool isSessionVisibleByDefault;

      /// <summary>
      /// AppleScript template that opens a new outgoing mail message with two attachments. {0} is
      /// the target description, {1} the collected-data path and {2} the screenshot path. Doubled
      /// braces are literal braces under string.Format. The image ({2}) is attached before the data
      /// file ({1}), and an attachment error is logged inside the script rather than aborting it.
      /// </summary>
      private const string MailScript = @"
         set theSubject to ""IxdaRex Sample Set and Image, {0}""
         set theBody to ""I've included a screenshot and IxdaRex collected data to {0}.""
         set theDataName to ""Collected Data.pp2""

         tell application ""Mail""
            set theNewMessage to make new outgoing message with properties {{subject:theSubject, content:theBody & return & return, visible:true}}
            tell theNewMessage
               set visible to true
               try
                  make new attachment with properties {{ file name:""{2}"" }} at after the last word of the last paragraph
                  make new attachment with properties {{ file name:""{1}"" }} at after the last word of the last paragraph
                  set message_attachment to 1
               on error errmess -- oops
                  log errmess -- log the error
                  set message_attachment to 1
               end try
               activate
            end tell
         end tell
      ";

      /// <summary>
      /// Typed view of the base controller's Model. The getter casts, so Model must hold a
      /// TraceViewModel whenever this property is read.
      /// </summary>
      [Obfuscation(Exclude = true)]
      public TraceViewModel ViewModel
      {
         get { return (TraceViewModel)Model; }
         set { Model = value; }
      }

      public TraceWindowController()
      {
         // Runs first because every later line of the constructor reads ViewModel or subscribes to
         // its events.
         InitializeViewModel();
         GridType = GridType.Trace;

         // The selector matches the [Action("valueChanged:")] export on OnTimeSliderValueChanged,
         // so slider moves are sent to that method.
         Window.ContentView.TimeSliderView.Slider.Target = this;
         Window.ContentView.TimeSliderView.Slider.Action = new Selector("valueChanged:");

         // The grid table asks this controller for the target host through these delegates instead
         // of holding the view model itself.
         TraceGridTable.IsTargetHost = ViewModel.IsTargetHost;
         TraceGridTable.GetTargetHost = GetTargetHost;

         _menu = new RowContextMenuHandler(new RowSelectionProvider(TraceGridTable.GetSelectedTableRows), TimeGraphView);
         TraceGridTable.SetRowContextMenu(_menu);

         TitleBar.SessionButton.Menu.FileModeItem.Activated += OnFileModeSelected;
         TitleBar.SessionButton.Menu.DatabaseModeItem.Activated += OnDatabaseModeSelected;
         TitleBar.SessionButton.Menu.ClosePanelItem.Activated += OnClosePanelSelected;
         TitleBar.SessionButton.Menu.CloseWindowItem.Activated += OnCloseWindowSelected;
         TitleBar.SessionButton.View.ModeToggleRequested += ToggleSessionMode;
         // These lambdas start async work without awaiting it; FireAndForget routes any failure to
         // the error logger.
         TitleBar.ActionsButton.Menu.SaveItem.Activated += (sender, e) => FireAndForget.Run(SaveSessionFileAsync(true), ErrorLogger.Instance.LogException);
         TitleBar.ActionsButton.Menu.ExportItem.Activated += (sender, e) => ExportTextFile();
         TitleBar.ActionsButton.Menu.EmailItem.Activated += (sender, e) => EmailCollectedData();
         TitleBar.ActionsButton.Menu.ImageItem.Activated += (sender, e) => FireAndForget.Run(ImageExportHelper.ExportWindowImageAsync(this), ErrorLogger.Instance.LogException);

         UpdateWindowTitle();

         // The handlers added here are removed again in DetachViewModelHandlers.
         ViewModel.NoticeRequested += ShowNotice;
         ViewModel.TargetHostChanged += TraceListPostTargetHostChanged;
         TimeGraphView.PreTargetHostChanged += TraceListPreTargetHostChanged;
         GraphPanel.HostSelected += OnGraphHostSelected;
         // Subscribes to an application-wide event, so the handler filters by this window's own
         // sentinel ID.
         CloudConnectAppDelegate.PingServer.SentinelStatusChanged += SentinelOnlineStatusChanged;
      }

      private void OnFileModeSelected(object sender, EventArgs e)
      {
         // Menu choice for ad hoc, file-based sessions; the mode change runs in the background and
         // failures are only logged.
         FireAndForget.Run(ViewModel.SetPersistenceModeAsync(SessionPersistenceMode.AdHoc), ErrorLogger.Instance.LogException);
      }

      private void OnDatabaseModeSelected(object sender, EventArgs e)
      {
         // Menu choice that keeps the session stored locally.
         FireAndForget.Run(ViewModel.SetPersistenceModeAsync(SessionPersistenceMode.PersistLocally), ErrorLogger.Instance.LogException);
      }

      #region Event Handlers

      [Action("valueChanged:")]
      public void OnTimeSliderValueChanged(NSObject sender)
      {
         // The slider value is Unix time in seconds; casting to long drops any fractional second
         // before conversion.
         var slider = sender as FormattedSlider;

         DateTime dateTimeUtc;
         try
         {
            dateTimeUtc = ((long)slider.DoubleValue).FromUnixTime().ToUniversalTime();
         }
         catch (ArgumentOutOfRangeException)
         {
            // A slider value outside the range DateTime can represent falls back to the current
            // time, so the graph still receives a valid focus.
            dateTimeUtc = DateTime.UtcNow.ToUniversalTime();
         }

         // UpdateView is cleared around programmatic slider moves (see InitializeTimeSlider and
         // UpdateTimeSliderRange), so only user moves refocus the graph here.
         if (slider.UpdateView)
         {
            TimeGraphView.UpdateFocusPeriod(null, dateTimeUtc, TimeGraph.GraphPeriod);

            // Staying within two refresh intervals of the maximum counts as pinned to the live
            // end, so the graph keeps following new data; both sides are in seconds, as the
            // slider holds Unix time. Example: a 2.5 s interval gives a 5 s threshold.
            TimeGraph.ResetFocusToLastDisplayed = Math.Abs(slider.MaxValue - slider.DoubleValue) < ViewModel.RefreshInterval.TotalSeconds * 2;
         }
      }

      private void SentinelOnlineStatusChanged(IMagnetoSentinelOnlineStatusChangedArgs e)
      {
         // Status events for other sentinels are ignored. If the view model or its collector is
         // null, the right side is null and every event is ignored.
         if (e.SentinelUniqueID != ViewModel?.Collector?.SentinelUniqueID)
         {
            return;
         }

         BeginInvokeOnMainThread(delegate
         {
            if (!e.IsOnline)
            {
               // The machine name is looked up for the message; when the sentinel is not in the
               // list, the raw unique ID is shown instead.
               var sentinel = CloudConnectAppDelegate.Sentinels.FirstOrDefault(p => p.UniqueID == e.SentinelUniqueID);

               TraceGridView.ShowNoticeBar(string.Concat(StringTable.SentinelOfflinePrefix(), sentinel?.MachineName ?? e.SentinelUniqueID, StringTable.SentinelOfflineSuffix()));

               return;
            }

            // Any status other than offline clears the notice bar.
            TraceGridView.HideNoticeBar();
         });
      }

      /// <summary>
      /// Veto hook for TimeGraphView.PreTargetHostChanged: returning false blocks the change. When
      /// the host is refused, the dialog explains why before false is returned.
      /// </summary>
      private bool TraceListPreTargetHostChanged(IHost targetHost, string name)
      {
         if (CanTargetHost(targetHost))
         {
            return true;
         }

         ShowTargetChangeDuringTraceDialog();

         return false;
      }

      #endregion

      private async void OnCloseWindowSelected(object sender, EventArgs e)
      {
         try
         {
            // Stops the session, then disposes the view model before closing. No later code may
            // use ViewModel after this point.
            await ViewModel.StopAsync(false);

            ViewModel.Dispose();
            Close();
         }
         catch (Exception ex)
         {
            ErrorLogger.Instance.LogException(ex);
         }
      }

      private async void OnClosePanelSelected(object sender, EventArgs e)
      {
         try
         {
            // Closing the panel stops collection and resets the time graph but, unlike closing the
            // window, does not dispose the view model here.
            await RestartCollectionAsync();

            Close();
         }
         catch (Exception ex)
         {
            ErrorLogger.Instance.LogException(ex);
         }
      }

      private void ShowNotice(string message)
      {
         // Empty or null messages are dropped. Others get a local date and time prefix, built on
         // the main thread when the bar is shown.
         if (!string.IsNullOrEmpty(message))
         {
            BeginInvokeOnMainThread(() =>
            {
               string text = string.Concat(DateTime.Now.ToShortDateString(), StringTable.NoticeSeparator(), DateTime.Now.ToShortTimeString(), StringTable.NoticeSeparator(), message);

               TraceGridView.ShowNoticeBar(text);
            });
         }
      }

      private void OnGraphHostSelected(string name, int hostId)
      {
         // Maps each graph row to its table row so the selected host can be turned into a table
         // index. ToDictionary throws if two table rows share the same TraceRow.
         Dictionary<TraceGraphRow, DataRow> rows = TraceGridTable.Rows.ToDictionary(p => p.TraceRow, p => p);

         // Only the first graph row with a matching HostID is used; an unknown ID selects nothing.
         TraceGraphRow traceRow = TraceGridTable.GetTraceGraphRows().FirstOrDefault(p => p.Host.HostID == hostId);
         if (traceRow != null)
         {
            DataRow tableRow = rows[traceRow];
            int rowIndex = TraceGridTable.Rows.IndexOf(tableRow);
            TraceGridTable.SelectRow(rowIndex, false);
         }
      }

      /// <summary>
      /// Callback handed to the TraceViewModel constructor; the view model reports focus times
      /// through it.
      /// </summary>
      private void OnTimeChanged(long time)
      {
         ViewModel.SetFocusTime(time);
      }

      /// <summary>
      /// Resolves the display configuration in two steps. The session's stored ID is tried first
      /// (or the server default when none is set). If that ID is unknown, the default is tried and
      /// also applied to the view model. Display settings are copied and applied only when one of
      /// the two lookups succeeds.
      /// </summary>
      public override async Task LoadConfigurationAsync()
      {
         string configurationId = ViewModel.ConfigurationId;
         if (string.IsNullOrEmpty(configurationId))
         {
            configurationId = CloudConnectAppDelegate.PingServer.GetDefaultConfigID();
         }

         ClientConfiguration configuration = CloudConnectAppDelegate.ConfigurationStore.GetClientConfiguration(configurationId);

         if (configuration == null)
         {
            configurationId = CloudConnectAppDelegate.PingServer.GetDefaultConfigID();
            configuration = CloudConnectAppDelegate.ConfigurationStore.GetClientConfiguration(configurationId);

            await ViewModel.ApplyConfigurationAsync(configurationId);
         }

         if (configuration != null)
         {
            DisplaySettings.CopyFrom(configuration.DisplaySettings);
            ApplyDisplaySettings();
            UpdateWindowTitle();
         }
         else
         {
            // No configuration was found. The missing ID is logged through a thrown-and-caught
            // exception and nothing reaches the caller, so the current display settings stay in
            // place.
            try
            {
               throw new Exception(string.Concat(StringTable.MissingConfigurationMessage(), configurationId));
            }
            catch (Exception ex)
            {
               ErrorLogger.Instance.LogException(ex);
            }
         }
      }

      private async void ToggleSessionMode()
      {
         try
         {
            // The mode is nullable. Any result other than AdHoc, including null, switches to
            // AdHoc, so the toggle has a defined outcome even when the mode is unknown.
            SessionPersistenceMode? mode = await ViewModel.GetPersistenceModeAsync();

            if (mode == SessionPersistenceMode.AdHoc)
            {
               await ViewModel.SetPersistenceModeAsync(SessionPersistenceMode.PersistLocally);
            }
            else
            {
               await ViewModel.SetPersistenceModeAsync(SessionPersistenceMode.AdHoc);
            }
         }
         catch (Exception ex)
         {
            ErrorLogger.Instance.LogException(ex);
         }
      }

      private void InitializeViewModel()
      {
         // OnTimeChanged is passed in so the view model can push focus times back into this
         // controller.
         ViewModel = new TraceViewModel(CloudConnectAppDelegate.PingServer, CloudConnectAppDelegate.EditionProvider, DisplaySettings, CloudConnectAppDelegate.Resolver, CloudConnectAppDelegate.Storage, OnTimeChanged);
         // Grid row updates are throttled to at most one every 50 ms.
         ViewModel.Grid.UpdateThrottle = TimeSpan.FromMilliseconds(50);

         ViewModel.TimeGraph.FocusMode = TimeGraphModel.TimeGraphFocusMode.AutomaticRealTime;
         ViewModel.TimeGraph.FocusPeriod = DisplaySettings.FocusPeriod;
         ViewModel.TimeGraph.GraphPeriod = DisplaySettings.GraphPeriod;
         ViewModel.TimeGraph.DurationChanged += OnDurationChanged;
         ViewModel.TimeGraph.RangeChanged += OnRangeChanged;

         ViewModel.TraceIntervalChanged += OnTraceIntervalChanged;
         ViewModel.Grid.RowsUpdated += OnGridRowsUpdated;
         // Removing before adding keeps the handler from being attached twice if this method runs
         // again on the same view model.
         ViewModel.PersistenceModeChanged -= OnPersistenceModeChanged;
         ViewModel.PersistenceModeChanged += OnPersistenceModeChanged;
         ViewModel.ConfigurationChanged += OnConfigurationChanged;
         ViewModel.CollectorStatusChanged += OnCollectorStatusChanged;
         ViewModel.TimeGraph.FocusChanged += OnFocusChanged;
         ViewModel.Chart.ModelChanged += OnModelChanged;

         // The default trace interval is applied on the thread pool without being awaited, so
         // construction continues before the interval is set.
         Task.Run(() => ApplyDefaultIntervalAsync());
         // Slider setup is queued to the main thread and runs after the constructor has finished
         // its own wiring.
         BeginInvokeOnMainThread(InitializeTimeSlider);
      }

      /// <summary>
      /// Any chart model change may add or remove data, so slider visibility is re-evaluated.
      /// </summary>
      private void OnModelChanged(ModelChangedArgs e)
      {
         QueueTimeSliderVisibilityUpdate();
      }

      private void QueueTimeSliderVisibilityUpdate()
      {
         BeginInvokeOnMainThread(UpdateTimeSliderVisibility);
      }

      /// <summary>
      /// These event handlers can fire off the main thread, so each one queues its UI work with
      /// BeginInvokeOnMainThread.
      /// </summary>
      private void OnRangeChanged()
      {
         BeginInvokeOnMainThread(UpdateTimeSliderRange);
      }

      private void TraceListPostTargetHostChanged(ITargetHostChangedArgs e)
      {
         BeginInvokeOnMainThread(UpdateTargetRow);
      }

      private void UpdateWindowTitle()
      {
         // The title is chosen in three cases. With a target, the configuration name is included
         // only when the configuration asks for it and the edition is in pro mode; otherwise the
         // target's preferred name alone is used. Without a target, the default title is shown.
         if (ViewModel.HasTarget)
         {
            if (ViewModel.Configuration.IncludeSettingsNameInTargetDesc && CloudConnectAppDelegate.Edition.IsProMode())
            {
               Window.Title = string.Format(StringTable.TitleWithConfigurationFormat(), ViewModel.TargetHost.PreferredName, ViewModel.ConfigurationName);
               return;
            }

            Window.Title = ViewModel.TargetHost.PreferredName;
            return;
         }

         Window.Title = StringTable.DefaultWindowTitle();
      }

      protected override async Task ConfirmAndOpenFileAsync(string path)
      {
         // The user is asked only when this window already has a target and a session; otherwise
         // the file opens straight into this window.
         if (ViewModel.HasTarget && ViewModel.HasSession)
         {
            var cts = new CancellationTokenSource();

            string message = string.Concat(StringTable.OpenFileQuestion(), path);

            // Button values: 0 cancels, 1 opens the file in a new window and leaves this session
            // alone, and 2 replaces the session.
            int result = await Alerts.ShowSheetChoiceAsync(Window, cts, NSAlertStyle.Informational, CloudConnectAppDelegate.ApplicationName, message, new AlertButton<int>[] { AlertButton<int>.Create(StringTable.CancelLabel(), 0), AlertButton<int>.Create(StringTable.OpenInNewWindowLabel(), 1), AlertButton<int>.Create(StringTable.ReplaceSessionLabel(), 2) });
            switch (result)
            {
               case 0:
                  return;
               case 1:
                  CloudConnectAppDelegate.Instance.OpenFile(null, path);

                  return;
               // Choice 2, or any other value, stops the current collection and then falls through
               // to open the file in this window.
               default:
                  await RestartCollectionAsync();
                  break;
            }
         }

         await OpenCollectorFileAsync(path);
      }

      protected override async void OnRefreshRequested(object sender, EventArgs e)
      {
         try
         {
            // The table is cleared before the new trace is created, so an early return below
            // leaves the grid empty.
            TraceGridTable.Reset();

            // The current persistence mode is read before the trace is recreated and applied again
            // afterwards, so a refresh keeps the session's mode.
            SessionPersistenceMode? mode = await ViewModel.GetPersistenceModeAsync();

            if (ViewModel.TargetDescription == null)
            {
               return;
            }

            // showErrors is false, which skips CreateTraceAsync's shortcut that waits on an
            // already open trace to the same target, so a new session is always created.
            await CreateTraceAsync(ViewModel.Collector.GetOriginalTargetWithAlias(), false);

            if (mode.HasValue && ViewModel.HasTarget)
            {
               await ViewModel.SetPersistenceModeAsync(mode.Value);
            }
         }
         catch (Exception ex)
         {
            ErrorLogger.Instance.LogException(ex, false, Window, null, null);
         }
      }

      protected override async void OnWindowClosing(object sender, EventArgs e)
      {
         try
         {
            await RestartCollectionAsync();
         }
         catch (Exception ex)
         {
            ErrorLogger.Instance.LogException(ex);
         }

         // Close runs even when stopping the collection fails, because the failure is caught and
         // logged above.
         Close();
      }

      public TraceWindowDetails CaptureWindowDetails()
      {
         try
         {
            // Layout is saved before the checks, so it is stored even when no details are
            // returned.
            Window.ContentViewController.SaveLayout();

            // Windows without a target, or whose target is no longer alive, produce null and are
            // not restored later.
            if (!ViewModel.HasTarget)
            {
               return null;
            }

            if (!ViewModel.IsTargetAlive)
            {
               return null;
            }

            var details = new TraceWindowDetails();
            details.SplitterBarLocation = Window.ContentView.TimeGraphSplitterSize;
            details.WindowPosition = RectExtensions.ToSeldevelRect(Window.Frame);
            CloudConnectAppDelegate.ConstrainToScreen(details.WindowPosition);
            details.SessionID = ViewModel.SessionId;
            details.ColumnDisplayStates = TraceGridTable.GetColumnDisplayStates();
            details.TimeGraphHostIDs = TimeGraphView.GetRows().Select(p => p.Host.HostID).ToList();
            details.TimeGraphViewPeriod = TimeGraph.GraphPeriod;

            // FocusPeriod stores the focus mode as a number. -1 means automatic real time, -2
            // means hide until the trace is complete, and any other mode stores the focus period
            // in milliseconds. RestoreWindowDetailsAsync reads it back the same way, for example
            // 300000 becomes a 5 minute SpecificDuration.
            if (TimeGraph.FocusMode == TimeGraphModel.TimeGraphFocusMode.AutomaticRealTime)
            {
               details.FocusPeriod = -1;
            }
            else if (TimeGraph.FocusMode == TimeGraphModel.TimeGraphFocusMode.AutomaticHideUntilTraceIsComplete)
            {
               details.FocusPeriod = -2;
            }
            else
            {
               details.FocusPeriod = TimeGraph.FocusPeriod.TotalMilliseconds;
            }

            return details;
         }
         catch (Exception ex) when (ExceptionFilter.IsHandled(ex))
         {
            return null;
         }
         catch (Exception ex)
         {
            ErrorLogger.Instance.LogException(ex);
            return null;
         }
      }

      protected override void DetachViewModelHandlers()
      {
         // These removals match the += subscriptions in the constructor and InitializeViewModel.
         TitleBar.SessionButton.Menu.FileModeItem.Activated -= OnFileModeSelected;
         TitleBar.SessionButton.Menu.DatabaseModeItem.Activated -= OnDatabaseModeSelected;
         TitleBar.SessionButton.Menu.ClosePanelItem.Activated -= OnClosePanelSelected;
         TitleBar.SessionButton.Menu.CloseWindowItem.Activated -= OnCloseWindowSelected;
         TitleBar.SessionButton.View.ModeToggleRequested -= ToggleSessionMode;

         ViewModel.NoticeRequested -= ShowNotice;
         ViewModel.TargetHostChanged -= TraceListPostTargetHostChanged;
         GraphPanel.HostSelected -= OnGraphHostSelected;
         CloudConnectAppDelegate.PingServer.SentinelStatusChanged -= SentinelOnlineStatusChanged;

         ViewModel.TimeGraph.DurationChanged -= OnDurationChanged;
         ViewModel.TimeGraph.RangeChanged -= OnRangeChanged;
         ViewModel.TraceIntervalChanged -= OnTraceIntervalChanged;
         ViewModel.Grid.RowsUpdated -= OnGridRowsUpdated;
         ViewModel.PersistenceModeChanged -= OnPersistenceModeChanged;
         ViewModel.ConfigurationChanged -= OnConfigurationChanged;
         ViewModel.CollectorStatusChanged -= OnCollectorStatusChanged;
         ViewModel.TimeGraph.FocusChanged -= OnFocusChanged;
         ViewModel.Chart.ModelChanged -= OnModelChanged;

         // A running or paused ad hoc session is stopped when the window detaches, except when
         // both the program and the edition are free. The stop is started and not awaited.
         try
         {
            CollectorStatus status = ViewModel.GetCollectorStatus();
            if (status == CollectorStatus.Paused || status == CollectorStatus.Running)
            {
               if (ViewModel.GetProfileMode() == SessionPersistenceMode.AdHoc)
               {
                  if (!CloudConnectAppDelegate.IsFreeProgram || !CloudConnectAppDelegate.Edition.IsFreeMode())
                  {
                     _ = RestartCollectionAsync();
                  }
               }
            }
         }
         catch (Exception ex)
         {
            ErrorLogger.Instance.LogException(ex);
         }

         // Clearing the target stops the slider from sending valueChanged: to this controller
         // after detach.
         Window.ContentView.TimeSliderView.Slider.Target = null;

         base.DetachViewModelHandlers();
      }

      protected override async void ApplyConfigurationSelection(ConfigurationSelection selection)
      {
         // The base selection is applied first. An ID not found among the server's configurations
         // is then ignored and changes nothing in the view model.
         base.ApplyConfigurationSelection(selection);

         try
         {
            IBaseConfiguration configuration = CloudConnectAppDelegate.PingServer.GetConfigurations().FirstOrDefault(p => p.ID == selection.ConfigurationId);
            if (configuration == null)
            {
               return;
            }

            await ViewModel.ApplyConfigurationAsync(configuration.ID);
         }
         catch (Exception ex)
         {
            ErrorLogger.Instance.LogException(ex);
         }
      }

      /// <summary>
      /// A host must pass the base check. In free mode it must also already be the view model's
      /// target host, so free users cannot switch targets.
      /// </summary>
      protected override bool CanTargetHost(IHost host)
      {
         if (!base.CanTargetHost(host))
         {
            return false;
         }

         if (CloudConnectAppDelegate.Edition.IsFreeMode() && !ViewModel.IsTargetHost(host))
         {
            return false;
         }

         return true;
      }

      protected override async void StartTraceFromInput()
      {
         try
         {
            // With an existing session the start button resumes it; otherwise a new trace is
            // created from the trimmed input text.
            if (ViewModel.HasSession)
            {
               await ViewModel.ResumeAsync();
            }
            else
            {
               string target = TitleBar.TargetInput.Value.Trim();

               await CreateTraceAsync(target, true);
            }
         }
         catch (Exception ex)
         {
            ErrorLogger.Instance.LogException(ex);
         }
      }

      protected override void OnTraceTargetEntered(string target)
      {
         // Blank or whitespace-only input is ignored rather than reported.
         if (string.IsNullOrWhiteSpace(target))
         {
            return;
         }

         FireAndForget.Run(CreateTraceAsync(target, true), ErrorLogger.Instance.LogException);
      }

      public async Task TraceIPAddressAsync(IPAddress address, long? port = null)
      {
         string target = address.ToString();
         // An address that formats to an empty string is rejected. The window is logged and closed
         // only when a port was supplied; without a port the method just returns.
         if (string.IsNullOrEmpty(target))
         {
            if (port.HasValue)
            {
               ErrorLogger.Instance.LogException(new Exception(StringTable.InvalidAddressMessage()));
               Close();
            }

            return;
         }

         try
         {
            await CreateTraceAsync(address.ToString(), true);
         }
         catch (Exception ex)
         {
            ErrorLogger.Instance.LogException(ex);
         }
      }

      public async Task CreateTraceAsync(string target, bool showErrors = true)
      {
         // The edition decides whether a trace may start at all. When it says no, the method
         // returns silently.
         if (!CloudConnectAppDelegate.Edition.CanStartTrace())
         {
            return;
         }

         TraceFileRef traceFile;
         try
         {
            // Parsing the target text can throw TraceFileException, which is shown as an
            // invalid-target sheet.
            traceFile = TraceFileRef.Create(target, false);

            // When errors are shown and the parsed target equals the current, still open session's
            // target, no new session is made. The method waits for the existing probe on the
            // thread pool instead.
            if (showErrors && ViewModel.HasTarget && ViewModel.TargetDescription == traceFile.TargetName && !ViewModel.Collector.IsClosed)
            {
               await Task.Run(() => WaitForProbe(traceFile, target));

               return;
            }
         }
         catch (TraceFileException ex)
         {
            await Alerts.ShowSheetMessageAsync(Window, LocalizationResources.Strings.InvalidTraceTarget, ex.Message, NSAlertStyle.Warning);

            return;
         }

         try
         {
            // The address is resolved before anything is stopped, so a failed resolution leaves
            // the current session running.
            IPAddress address = await ResolveAddressAsync(traceFile);

            await RestartCollectionAsync();

            // The server creates the session using the current configuration ID and refresh
            // interval, and returns the session ID used to fetch its collector.
            string sessionId = await CloudConnectAppDelegate.PingServer.CreateNewTraceAsync(target, address, traceFile.Mode, ViewModel.ConfigurationId, ViewModel.RefreshInterval, null, true);

            ICollector collector = await CloudConnectAppDelegate.PingServer.GetCollectorByIDAsync(sessionId);

            if (ViewModel.HasTarget)
            {
               await ViewModel.StopAsync(true);
            }

            await LoadCollectorAsync(collector);
            await ViewModel.ConfigureTargetAsync();
         }
         catch (TraceTargetException ex)
         {
            // Only TraceTargetException is reported here; other exceptions propagate to the
            // caller.
            await Alerts.ShowSheetMessageAsync(Window, LocalizationResources.Strings.InvalidTraceTarget, ex.Message, NSAlertStyle.Warning);
         }
      }

      /// <summary>
      /// Shared reset step used before loading any new collector: it stops the current collection
      /// and clears the time graph.
      /// </summary>
      public async Task RestartCollectionAsync()
      {
         await ViewModel.StopAsync(true);

         ViewModel.TimeGraph.Reset();
      }

      private async Task LoadCollectorAsync(ICollector collector)
      {
         // The configuration is loaded after the collector, because LoadConfigurationAsync reads
         // the configuration ID held by the view model.
         await ViewModel.LoadCollectorAsync(collector);
         await LoadConfigurationAsync();

         if (ViewModel.Collector == null)
         {
            return;
         }

         CollectorStatus status = await ViewModel.Collector.GetStatusAsync();

         // The current status is fed through the same handler that status events use, so the title
         // bar and menus update even when no status change is raised.
         await OnCollectorStatusChanged(new CollectorStatusEventArgs { NewStatus = status, CollectorID = ViewModel.Collector.CollectorID });
      }

      public async Task RestoreWindowDetailsAsync(TraceWindowDetails details)
      {
         // The saved frame is constrained to the screen first, so a window saved on a display that
         // has since gone stays visible.
         CGRect frame = RectExtensions.ToCgRect(CloudConnectAppDelegate.ConstrainToScreen(details.WindowPosition));
         Window.SetFrame(frame, true);

         Window.ContentView.HiddenTimeGraphSplitterSize = details.SplitterBarLocation;
         TraceGridTable.ApplyColumnDisplayStates(details.ColumnDisplayStates);

         // Reverses the encoding in CaptureWindowDetails. A positive value is a duration in
         // milliseconds, and -1 or -2 select the automatic modes. Zero or other negative values
         // leave the current focus mode unchanged.
         if (details.FocusPeriod > 0)
         {
            TimeSpan focusPeriod = TimeSpan.FromMilliseconds(details.FocusPeriod);

            TimeGraph.FocusMode = TimeGraphModel.TimeGraphFocusMode.SpecificDuration;
            TimeGraph.PreferredPeriod = focusPeriod;
         }
         else if (details.FocusPeriod == -1)
         {
            TimeGraph.FocusMode = TimeGraphModel.TimeGraphFocusMode.AutomaticRealTime;
         }
         else if (details.FocusPeriod == -2)
         {
            TimeGraph.FocusMode = TimeGraphModel.TimeGraphFocusMode.AutomaticHideUntilTraceIsComplete;
         }

         // A default (zero) view period is skipped, and free mode keeps its own graph period.
         if (details.TimeGraphViewPeriod != default(TimeSpan) && !CloudConnectAppDelegate.Edition.IsFreeMode())
         {
            TimeGraph.GraphPeriod = details.TimeGraphViewPeriod;
         }

         // Hosts are added one at a time in saved order. IDs that no longer map to a host in the
         // view model are skipped.
         foreach (int hostid in details.TimeGraphHostIDs)
         {
            IHost host = ViewModel.GetHostByHostID(hostid);

            if (host == null)
            {
               continue;
            }

            await TimeGraphView.AddHostAsync(host, ViewModel.TargetName);
         }
      }

      public async Task ReloadCollectorAsync(ICollector collector)
      {
         await RestartCollectionAsync();
         await LoadCollectorAsync(collector);
      }

      /// <summary>
      /// Unlike OpenTraceFileAsync, other failures are logged and then rethrown as a message naming
      /// the file type, for example "trace.pp2" gives "PP2". CRC failures show the import error
      /// dialog, and cancellation is ignored silently.
      /// </summary>
      public async Task OpenCollectorFileAsync(string path)
      {
         try
         {
            try
            {
               await RestartCollectionAsync();

               ICollector collector = await FileLoadingHelper.LoadCollectorAsync(Window, path);

               await LoadCollectorAsync(collector).ConfigureAwait(false);
               await ViewModel.ConfigureTargetAsync();
            }
            catch (CrcValidationFailedException)
            {
               new ImportErrorDialog().Show();
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
               ErrorLogger.Instance.LogException(ex);

               throw new Exception(string.Concat(StringTable.CannotOpenFilePrefix(), Path.GetExtension(path).ToUpper().Remove(0, 1), StringTable.CannotOpenFileSuffix()));
            }
         }
         catch (AggregateException ex)
         {
            ErrorLogger.Instance.LogException(ex);
         }
      }

      /// <summary>
      /// Same loading sequence as OpenCollectorFileAsync, but every failure except CRC and
      /// cancellation is logged against this window instead of being rethrown.
      /// </summary>
      public async Task OpenTraceFileAsync(string path)
      {
         try
         {
            await RestartCollectionAsync();

            ICollector collector = await FileLoadingHelper.LoadCollectorAsync(Window, path);

            await LoadCollectorAsync(collector).ConfigureAwait(false);
            await ViewModel.ConfigureTargetAsync();
         }
         catch (CrcValidationFailedException)
         {
            new ImportErrorDialog().Show();
         }
         catch (OperationCanceledException)
         {
         }
         catch (Exception ex)
         {
            ErrorLogger.Instance.LogException(ex, false, Window, null, null);
         }
      }

      public async void EmailCollectedData()
      {
         // Each call uses its own temporary folder named by a new GUID, so concurrent emails do
         // not overwrite each other's files.
         string tempFolder = Path.GetTempPath() + Guid.NewGuid().ToString() + Path.DirectorySeparatorChar;

         Directory.CreateDirectory(tempFolder);

         string dataPath = tempFolder + StringTable.CollectedDataFileName();
         string imagePath = tempFolder + StringTable.SnapshotFileName();
         FileStream file = null;

         try
         {
            file = new FileStream(dataPath, FileMode.Create);

            // Uses the same arguments as SaveSessionFileAsync with includeData set to true.
            await ViewModel.SaveStreamAsync(file, -1, default, default);

            file.Flush();
            await file.DisposeAsync();

            file = new FileStream(imagePath, FileMode.Create);

            await ImageExportHelper.ExportChartPngAsync(this, file);

            file.Flush();
            await file.DisposeAsync();

            // Each value inserted into the script is escaped, so quotes or backslashes in the
            // target name or paths cannot end the AppleScript string early.
            string script = string.Format(MailScript, EscapeAppleScript(ViewModel.TargetDescription), EscapeAppleScript(dataPath), EscapeAppleScript(imagePath));

            // The script runs synchronously, and any error it returns is discarded.
            new NSAppleScript(script).ExecuteAndReturnError(out _);
         }
         finally
         {
            // A stream left open by a failed save is closed before its file is deleted.
            file?.Dispose();
            // Both files are deleted before the folder because Directory.Delete without the
            // recursive flag requires an empty directory.
            File.Delete(dataPath);
            File.Delete(imagePath);

            Directory.Delete(tempFolder);
         }
      }

      /// <summary>
      /// Backslashes are doubled before quotes are escaped. In the other order, the backslashes
      /// added for quotes would be doubled too. Example: a"b\c becomes a\"b\\c. Null stays null.
      /// </summary>
      private static string EscapeAppleScript(string value)
      {
         return value?.Replace("\\", "\\\\").Replace("\"", "\\\"");
      }

      public async Task SaveSessionFileAsync(bool includeData)
      {
         try
         {
            var dialog = new SaveFileDialog(LocalizationResources.Strings.PP2FileDialogSaveTitle, ViewModel.TargetHost.PreferredName, new[] { StringTable.SessionFileExtension() });

            // Cancelling the save dialog ends in the empty OperationCanceledException catch below.
            string path = await dialog.GetFilePathAsync();

            var file = new FileStream(path, FileMode.Create);

            // The loading sheet is shown once the file exists and is dismissed in the finally
            // block by cancelling its token, even if saving throws.
            var sheet = LoadingSheet.Show(true, StringTable.SavingLabel(), Window);

            try
            {
               // includeData chooses between the full-data save overload and the plain one.
               if (includeData)
               {
                  await ViewModel.SaveStreamAsync(file, -1, default, default);
               }
               else
               {
                  await ViewModel.SaveStreamAsync(file);
               }
            }
            finally
            {
               await file.DisposeAsync();

               sheet.CancelToken.Cancel();
            }
         }
         catch (OperationCanceledException)
         {
         }
         catch (Exception ex)
         {
            ErrorLogger.Instance.LogException(ex, false, Window, null, null);
         }
      }

      public async void ExportTextFile()
      {
         try
         {
            var options = new ExportOptions();
            // The visible graph range pre-fills the export dialog's options.
            options.StartTicks = ViewModel.TimeGraph.VisibleStart.Ticks;
            options.EndTicks = ViewModel.TimeGraph.VisibleEnd.Ticks;

            ExportDialog.ExportSettings settings = await ExportDialog.ShowAsync(Window, options);

            var dialog = new SaveFileDialog(LocalizationResources.Strings.TextFileExportSaveDialogTitle, ViewModel.TargetHost.PreferredName, new[] { StringTable.TextFileExtension() });

            string path = await dialog.GetFilePathAsync();

            // An existing file is truncated, so a shorter export leaves no leftover bytes from the
            // previous one.
            using var file = new FileStream(path, File.Exists(path) ? FileMode.Truncate : FileMode.Create);

            // Unless the user limits the export to the visible range, the ticks are widened to the
            // session's full time range.
            if (!settings.IsVisibleRangeOnly)
            {
               IDateTimeRange range = ViewModel.GetTimeRange();

               options.StartTicks = range.Start.Ticks;
               options.EndTicks = range.End.Ticks;
            }

            await ViewModel.ExportAsync(file, settings.Mode, settings.Format, options.StartTicks, options.EndTicks);
         }
         catch (OperationCanceledException)
         {
         }
         catch (Exception ex)
         {
            ErrorLogger.Instance.LogException(ex, false, Window, null, null);
         }
      }

      public override void CopyTraceToClipboard()
      {
         string text = ViewModel.Grid.ExportAsString(null);

         ClipboardHelper.SetClipboardString(NSPasteboard.GeneralPasteboard, text);
      }

      /// <summary>
      /// Status events can arrive on any thread. All UI work is queued to the main thread and the
      /// returned task completes at once, without waiting for it.
      /// </summary>
      private Task OnCollectorStatusChanged(ICollectorStatusEventArgs e)
      {
         BeginInvokeOnMainThread(() =>
         {
            // A closed collector closes the whole window, and none of the title bar updates below
            // run.
            if (e.NewStatus == CollectorStatus.Closed)
            {
               Close();
               return;
            }

            UpdateWindowTitle();

            string period = ViewModel.TargetPeriod == null ? string.Empty : ViewModel.TargetPeriod.ToString();

            TitleBar.SetData(ViewModel.TargetDescription ?? string.Empty, period);
            TitleBar.SetCollecting(e.NewStatus == CollectorStatus.Running);
            // The action items are enabled on any status other than Closed, since a collector now
            // exists to save, export, email or image.
            TitleBar.ActionsButton.Menu.SaveItem.Enabled = true;
            TitleBar.ActionsButton.Menu.ExportItem.Enabled = true;
            TitleBar.ActionsButton.Menu.EmailItem.Enabled = true;
            TitleBar.ActionsButton.Menu.ImageItem.Enabled = true;
            TitleBar.SetInterval(ViewModel.RefreshInterval);

            RefreshToolbar();

            // Only the Running status registers the target as a trace file.
            if (e.NewStatus == CollectorStatus.Running)
            {
               RegisterTraceFile(TraceFileRef.Create(ViewModel.TargetDescription, false));
            }
         });

         return Task.CompletedTask;
      }

      private void OnPersistenceModeChanged(SessionPersistenceMode mode)
      {
         BeginInvokeOnMainThread(() => TitleBar.SetPersistenceMode(mode));
      }

      private void OnFocusChanged()
      {
         BeginInvokeOnMainThread(ApplyFocusChange);
      }

      private async Task OnConfigurationChanged(IConfigurationChangedArgs e)
      {
         // The toolbar is refreshed on the main thread while the new configuration loads on the
         // current thread.
         BeginInvokeOnMainThread(() => base.RefreshToolbar());

         await LoadConfigurationAsync();
      }

      private Task OnTraceIntervalChanged(ITraceIntervalChangedArgs e)
      {
         BeginInvokeOnMainThread(() => TitleBar.SetInterval(e.Interval));

         return Task.CompletedTask;
      }

      private void OnDurationChanged()
      {
         BeginInvokeOnMainThread(UpdateRoundTripDuration);
      }

      /// <summary>
      /// Grid rows are updated on the main thread. Each row's display state is copied to its chart
      /// row only when it differs, so unchanged rows do not cause a redundant set.
      /// </summary>
      private void OnGridRowsUpdated(int id, Dictionary<int, TraceGraphRow> rows, float progress, bool force)
      {
         BeginInvokeOnMainThread(() =>
         {
            TraceGridTable.UpdateRows(id, rows, progress);

            foreach (KeyValuePair<int, TraceGraphRow> pair in rows)
            {
               ITimeGraphHost graphHost = ViewModel.Chart.FindRow(pair.Value.Host);
               if (graphHost != null && graphHost.DisplayState != pair.Value.DisplayState)
               {
                  graphHost.DisplayState = pair.Value.DisplayState;
               }
            }
         });
      }

      public override string GetTargetName()
      {
         return ViewModel.TargetHost.PreferredName;
      }

      /// <summary>
      /// Delegate handed to TraceGridTable.GetTargetHost in the constructor.
      /// </summary>
      private IHost GetTargetHost()
      {
         return ViewModel.TargetHost;
      }

      private void InvokeOnMainThreadAfter(Action action, TimeSpan delay)
      {
         BeginInvokeOnMainThread(action);
      }

      /// <summary>
      /// Started from InitializeViewModel on the thread pool with the client's default trace
      /// interval.
      /// </summary>
      private async Task ApplyDefaultIntervalAsync()
      {
         await ViewModel.SetTraceIntervalAsync(CloudConnectAppDelegate.ClientSettings.DefaultTraceInterval);
      }

      private void InitializeTimeSlider()
      {
         // Does nothing when the slider view is not present yet.
         if (Window.ContentView?.TimeSliderView != null)
         {
            FormattedSlider slider = Window.ContentView.TimeSliderView.Slider;

            if (ViewModel.HasSession)
            {
               // With a session, the slider spans the session's range, but its minimum is moved
               // one graph period past the start so the earliest position still fills a full
               // period. Example: start at 1000 s with a 600 s period gives a minimum of 1600 s.
               IDateTimeRange range = ViewModel.GetTimeRange();

               slider.MaxValue = range.End.ToUnixTime();
               // UpdateView is cleared while the value is set, so OnTimeSliderValueChanged does
               // not refocus the graph for this programmatic move.
               slider.UpdateView = false;
               slider.DoubleValue = range.End.ToUnixTime();
               slider.UpdateView = true;
               slider.MinValue = range.Start.AddMilliseconds(TimeGraph.GraphPeriod.TotalMilliseconds).ToUnixTime();
               return;
            }

            // Without a session the slider starts pinned at the current time, with a minimum of 0.
            slider.MaxValue = DateTime.UtcNow.ToUnixTime();
            slider.UpdateView = false;
            slider.DoubleValue = slider.MaxValue;
            slider.UpdateView = true;
            slider.MinValue = 0;
         }
      }

      private void UpdateTimeSliderVisibility()
      {
         if (ViewModel.Chart.HasData)
         {
            bool restricted = FeatureGate.IsRestricted(CloudConnectAppDelegate.Edition.GetLicense());
            bool wasHidden = Window.ContentView.TimeSliderView.Hidden;

            DateTime start = TimeGraph.DataStart != DateTime.MinValue ? TimeGraph.DataStart : DateTime.UtcNow;
            // The data start is pulled back by 21% of the graph period. Example: a 600 s period
            // gives 126 s, so the slider is shown only once the focused end is at least 474 s
            // after the data start.
            long margin = (long)(TimeGraph.GraphPeriod.Ticks * 0.21f);

            if (TimeGraph.FocusedEndTime == DateTime.MinValue || TimeGraph.DataStart == DateTime.MinValue)
            {
               Window.ContentView.TimeSliderView.Hidden = true;
            }
            else
            {
               try
               {
                  // The slider is hidden when the data span is shorter than that threshold, or
                  // when the license is restricted. Date arithmetic that goes out of range also
                  // hides it.
                  Window.ContentView.TimeSliderView.Hidden = TimeGraph.FocusedEndTime.Subtract(start.AddTicks(-margin)) < TimeGraph.GraphPeriod | restricted;
               }
               catch (ArgumentOutOfRangeException)
               {
                  Window.ContentView.TimeSliderView.Hidden = true;
               }
            }

            // The split view is relaid out only when visibility actually flips.
            if (wasHidden != Window.ContentView.TimeSliderView.Hidden)
            {
               Window.ContentViewController.SplitView.RefreshLayout();
            }
         }
         else
         {
            Window.ContentView.TimeSliderView.Hidden = true;
         }
      }

      private void UpdateTimeSliderRange()
      {
         // Missing data bounds fall back to the current time, so the range is always defined.
         DateTime start = TimeGraph.DataStart != DateTime.MinValue ? TimeGraph.DataStart : DateTime.UtcNow;
         DateTime end = TimeGraph.DataEnd != DateTime.MinValue ? TimeGraph.DataEnd : DateTime.UtcNow;

         FormattedSlider slider = Window.ContentView.TimeSliderView.Slider;

         slider.MaxValue = end.ToUnixTime();

         // The minimum is the start less 20% of the period plus one full period, that is start
         // plus 0.8 periods. Example: a 600 s period gives a minimum 480 s after the data start.
         long margin = (long)(TimeGraph.GraphPeriod.Ticks * 0.2f);

         try
         {
            slider.MinValue = start.AddTicks(-margin).AddMilliseconds(TimeGraph.GraphPeriod.TotalMilliseconds).ToUnixTime();
         }
         catch (ArgumentOutOfRangeException)
         {
            slider.MinValue = start.ToUnixTime();
         }

         // While ResetPending is set, the thumb is left where it is for this update. The flag is
         // then cleared at the end of the method.
         if (!slider.ResetPending)
         {
            slider.UpdateView = false;
            slider.DoubleValue = TimeGraph.FocusedEndTime.ToUnixTime();
            slider.UpdateView = true;
         }

         QueueTimeSliderVisibilityUpdate();

         slider.ResetPending = false;
      }

      private void UpdateTargetRow()
      {
         // A null target period is shown as an empty string.
         string period = ViewModel.TargetPeriod == null ? string.Empty : ViewModel.TargetPeriod.ToString();

         TitleBar.SetData(ViewModel.TargetDescription ?? string.Empty, period);

         DataRow row = TraceGridTable.GetTargetHostRow();

         // The target host row and the round-trip row both take the new target period; each is
         // skipped when it or its trace row is missing.
         if (row != null && row.TraceRow != null)
         {
            row.TraceRow.UpdateTargetIntervalDuration(ViewModel.TargetPeriod);

            row.HostDescriptionCell?.Update(row.TraceRow);
         }

         GridRow roundTripRow = TraceGridTable.GetRoundTripRow();

         if (roundTripRow != null && roundTripRow.TraceRow != null)
         {
            roundTripRow.TraceRow.UpdateTargetIntervalDuration(ViewModel.TargetPeriod);
            roundTripRow.UpdateCells(roundTripRow.TraceRow);
         }
      }

      private void ApplyFocusChange()
      {
         // Uses the same veto as a target host change. If the current target may not be targeted,
         // the dialog is shown and the focus change is not applied.
         if (!TraceListPreTargetHostChanged(ViewModel.TargetHost, ViewModel.TargetName))
         {
            return;
         }

         // Free mode forces the focus back to automatic real time and refreshes it.
         if (CloudConnectAppDelegate.EditionProvider.GetCurrent().IsFreeMode())
         {
            ViewModel.TimeGraph.FocusMode = TimeGraphModel.TimeGraphFocusMode.AutomaticRealTime;
            RefreshFocus();
         }

         // With a fixed duration the slider thumb jumps to its maximum, the newest data.
         if (TimeGraph.FocusMode == TimeGraphModel.TimeGraphFocusMode.SpecificDuration)
         {
            Window.ContentView.TimeSliderView.Slider.DoubleValue = Window.ContentView.TimeSliderView.Slider.MaxValue;
         }
      }

      private void UpdateRoundTripDuration()
      {
         // Assumes a round-trip row exists; its detail cell shows the formatted trace duration.
         TraceGridTable.GetRoundTripRow().SetDetail(TimeGraph.FormatDuration(ViewModel.TraceDuration));
      }

      private enum ViewLoadState
      {
         Default = 0,
         Loading = 1,
         Complete = 2,
      }
   }
}
