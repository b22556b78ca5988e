using System;
using System.Threading;
using System.Threading.Tasks;
using App.Extensions;
using AppKit;
using LocalizationResources;
using Seldevel.ImportExport;

namespace Desktop
{
    public static class FireAndForget
    {
        /// <summary>Runs the task without waiting; a fault goes to the handler.</summary>
        public static async void Run(Task task, Action<Exception> onError) => await task.SilenceOnError(onError);
    }

    public static class ExceptionFilter
    {
        /// <summary>Faults that come from a closing window or a cancel, not from a defect.</summary>
        public static bool IsHandled(Exception ex) => ex is OperationCanceledException || ex is ObjectDisposedException;
    }

    /// <summary>A sheet that shows a long job; its Cancel button or the job's end closes it.</summary>
    public class LoadingSheet
    {
        private LoadingSheet(NSWindow window, NSAlert alert)
        {
            CancelToken.Token.Register(() => window.EndSheet(alert.Window, NSModalResponse.Cancel));
        }

        public CancellationTokenSource CancelToken { get; } = new CancellationTokenSource();

        public static LoadingSheet Show(bool cancellable, string label, NSWindow window)
        {
            var alert = NSAlert.WithMessage(CloudConnectAppDelegate.ApplicationName, cancellable ? Strings.DialogCancelButton : null, null, null, label);
            alert.AccessoryView = new ProgressView();
            var sheet = new LoadingSheet(window, alert);
            alert.BeginSheetForResponse(window, response => sheet.CancelToken.Cancel());
            return sheet;
        }
    }

    /// <summary>Asks what a text export covers.</summary>
    public static class ExportDialog
    {
        public enum ExportMode
        {
            WithHeader = 0,
            DataOnly
        }

        public enum ExportFormat
        {
            /// <summary>Sortable universal times.</summary>
            Universal = 0,
            /// <summary>Times as this machine writes them.</summary>
            Local
        }

        public class ExportSettings
        {
            public bool IsVisibleRangeOnly { get; set; }
            public ExportMode Mode { get; set; }
            public ExportFormat Format { get; set; }
        }

        /// <summary>The default button exports the visible range, the next the whole session, the last cancels.</summary>
        public static async Task<ExportSettings> ShowAsync(NSWindow window, ExportOptions options)
        {
            // The sheet's buttons come in reverse order: the last one given is the default.
            int choice = await Alerts.ShowSheetChoiceAsync(window, new CancellationTokenSource(), NSAlertStyle.Informational, Strings.TextFileExportSaveDialogTitle, null,
                AlertButton<int>.Create(Strings.DialogCancelButton, 2), AlertButton<int>.Create(Strings.ExportWholeSession, 1), AlertButton<int>.Create(Strings.ExportVisibleRange, 0));
            if (choice == 2)
                throw new OperationCanceledException();
            return new ExportSettings { IsVisibleRangeOnly = choice == 0 };
        }
    }

    /// <summary>Tells the user a session file could not be read.</summary>
    public class ImportErrorDialog
    {
        public void Show()
        {
            ConsoleLogger.WriteLine(Strings.ImportErrorMessage);
            Alerts.ShowTitledMessage(Strings.ImportErrorMessage, Strings.ImportErrorDetail, NSAlertStyle.Warning);
        }
    }
}
