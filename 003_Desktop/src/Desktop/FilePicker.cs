/*
 * Two desktop helpers. An NSWindow extension captures a window's on-screen image as PNG bytes, or
 * returns null if no image is available. A wrapper holds one NSOpenPanel that is configured once
 * in the constructor and then run to pick one path or many. Each pick sets AllowsMultipleSelection
 * on the shared panel, then runs it modally on the main thread through the app delegate.
 */
using System;
using AppKit;
using System.Threading.Tasks;
using CoreGraphics;
using Foundation;
using System.Linq;

namespace Desktop
{
	public static class WindowCapture
	{
		public static byte[] CaptureWindowPng (this NSWindow window)
		{
			CGImage image = CGImage.ScreenImage ((int)window.WindowNumber, CGRect.Empty);
			if (image == null) {
				return null;
			}

			NSBitmapImageRep bitmap = new NSBitmapImageRep (image);
			var imageData = bitmap.RepresentationUsingTypeProperties (NSBitmapImageFileType.Png, null);
			return imageData.ToArray ();
		}
	}

	public class FilePicker
	{
		NSOpenPanel panel;
		string[] fileTypes;

		public FilePicker (string[] fileTypes, string title,
			bool canChooseDirectories = false,
			bool canChooseFiles = true,
			string directory = null
		)
		{
			this.fileTypes = fileTypes;

			panel = new NSOpenPanel ();
			panel.CanChooseDirectories = canChooseDirectories;
			panel.CanChooseFiles = canChooseFiles;
			panel.FloatingPanel = true;
			panel.Title = title;

			if (directory != null) {
				panel.Directory = directory;
			}
		}

		public async Task<string[]> PickFilesAsync ()
		{
			panel.AllowsMultipleSelection = true;
			return await RunPanelAsync ();
		}

		public async Task<string> PickFileAsync ()
		{
			panel.AllowsMultipleSelection = false;
			return (await RunPanelAsync ()) [0];
		}

		async Task<string[]> RunPanelAsync ()
		{
			var runner = new TaskCompletionSource<nint> ();

			CloudConnectAppDelegate.Instance.InvokeOnMainThread (() => {
				runner.TrySetResult (panel.RunModal (fileTypes));
			});

			nint result = await runner.Task;

			// A modal result of 0 is the Cancel response, and it reaches callers as
			// OperationCanceledException.
			if (result == 0)
				throw new System.OperationCanceledException ();

			panel.PerformClose (CloudConnectAppDelegate.Instance);

			return panel.Urls.Select (c => c.Path).ToArray ();
		}
	}
}
