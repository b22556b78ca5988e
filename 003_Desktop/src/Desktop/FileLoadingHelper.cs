/*
 * Loads a file into the server-side loader while a sheet alert with a progress view sits over the
 * given window, then fetches the collector for the resulting ID. The sheet's response and the
 * background load are raced: if the sheet is dismissed first, the load's cancellation token is
 * triggered and the method throws; if the load finishes first, the sheet is closed. Progress
 * events from the loader drive the progress view.
 */
using System;
using Seldevel.Controller;
using Seldevel.Model;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using AppKit;
using Foundation;
using LocalizationResources;
using Seldevel;

namespace Desktop
{
    public static class FileLoadingHelper
    {
        public static async Task<Seldevel.Controller.ICollector> LoadCollectorAsync(NSWindow window, string filePath)
        {
            var tcs = new TaskCompletionSource<nint>();
            var progressView = new ProgressView();
            var alert = NSAlert.WithMessage(CloudConnectAppDelegate.ApplicationName, Strings.PP2FileLoadingCancelButton, default, default, Strings.PP2FileLoading);
            alert.AccessoryView = progressView;
            alert.ShowsSuppressionButton = false;
            alert.AlertStyle = NSAlertStyle.Informational;
            alert.BeginSheetForResponse(window, response => tcs.TrySetResult(response));
            var cts = new CancellationTokenSource();
            var data = File.ReadAllBytes(filePath);
            var token = CloudConnectAppDelegate.Edition.IsFreeMode() ? FreeModeInfo.J() : string.Empty;
            var freeIDMaximum = CloudConnectAppDelegate.Edition.IsFreeMode() ? 1000 : -1;
            var progress = CloudConnectAppDelegate.PingServer.CreateProgressInfo();
            // This handler may be raised from the loader's thread, not the main one.
            progress.ProgressChanged += (c) =>
            {
                progressView.SetProgress(c.ProgressPercent);
            };
            // Task.Run unwraps the returned task, so awaiting work yields the loaded ID.
            var work = Task.Run(() =>
            {
                return CloudConnectAppDelegate.PingServer.LoadPP2Async(data, progress.LoaderID, freeIDMaximum, false, default, default, false, default, cts.Token);
            });
            // The sheet's task completes only when the alert gets a response.
            var finished = await Task.WhenAny(tcs.Task, work);
            if (finished == tcs.Task)
            {
                cts.Cancel();
                // The load is cancelled with it; the caller must handle OperationCanceledException.
                throw new OperationCanceledException();
            }

            // The sheet is still open after a completed load and must be ended here. Awaiting work
            // afterwards rethrows any load failure.
            window.EndSheet(alert.Window);
            var id = await work;
            return await CloudConnectAppDelegate.PingServer.GetCollectorByIDAsync(id);
        }
    }
}
