using System;
using System.IO;
using AppKit;
using CoreGraphics;
using App.Windows;
using Sessions;

namespace Desktop
{
	public partial class CloudConnectAppDelegate
	{
		/// <summary>The program's pages and their resources, shipped beside it.</summary>
		private static readonly string PageFolder = Path.Combine (AppContext.BaseDirectory, "Pages");

		/// <summary>The page session the Cloud Connect page host works in; none after a page reset.</summary>
		public static PageSession ActiveContext { get; private set; }

		/// <summary>The window that holds the Cloud Connect page host, once one is opened.</summary>
		public NSWindow CloudConnectWindow { get; set; }

		public static void SetActiveContext (PageSession context)
		{
			ActiveContext = context;
		}

		/// <summary>Opens the Cloud Connect page in its window on first use, then brings the window to front.</summary>
		public void ShowCloudConnectWindow ()
		{
			if (CloudConnectWindow == null) {
				var frame = new CGRect (0, 0, 520, 400);
				var scrollView = new NSScrollView (frame);
				var viewController = new HtmlViewController (PageFolder) { View = scrollView };
				var host = new HtmlHost (scrollView, viewController, string.Empty);
				CloudConnectWindow = new NSWindow (frame, NSWindowStyle.Titled | NSWindowStyle.Closable | NSWindowStyle.Miniaturizable | NSWindowStyle.Resizable, NSBackingStore.Buffered, false, NSScreen.MainScreen) {
					Title = LocalizationResources.Strings.CloudConnectWindowTitle,
					ContentViewController = viewController,
					ContentView = scrollView,
				};
				host.SetHtml (File.ReadAllText (viewController.GetResourceCoordinate ("CloudConnect.html")));
			}
			CloudConnectWindow.MakeKeyAndOrderFront (this);
		}
	}
}
