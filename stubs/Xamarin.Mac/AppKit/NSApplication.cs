// Stand-in for AppKit's NSApplication and NSApplicationDelegate (Xamarin.Mac), which these
// machines lack: Main launches the delegate, hands it the command-line files and URLs, and runs
// the main-thread queue until Terminate. Alerts and panels ask Answer for the user's choice.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using Foundation;

namespace AppKit
{
	public class NSApplication : NSObject
	{
		static readonly BlockingCollection<Action> queue = new BlockingCollection<Action> ();
		static volatile Thread mainThread;
		static volatile bool terminated;

		/// <summary>
		/// Answers a test presets for the next alerts, sheets and save panels, in order; null
		/// leaves a sheet open until it is ended. Without a preset the user takes the default.
		/// </summary>
		public static readonly ConcurrentQueue<nint?> PresetAnswers = new ConcurrentQueue<nint?> ();

		public static NSApplication SharedApplication { get; private set; } = new NSApplication ();

		public NSApplicationDelegate Delegate { get; set; }

		public static void Init ()
		{
			SharedApplication = new NSApplication ();
		}

		public static void Main (string[] args)
		{
			NSApplication app = SharedApplication;
			terminated = false;
			mainThread = Thread.CurrentThread;

			app.Delegate?.DidFinishLaunching (new NSNotification ());

			// As Finder hands over the documents and URLs a program is opened with.
			foreach (string arg in args) {
				if (Uri.TryCreate (arg, UriKind.Absolute, out Uri uri) && !uri.IsFile) {
					app.Delegate?.OpenUrls (app, new[] { new NSUrl (arg) });
				} else {
					app.Delegate?.OpenFile (app, Path.GetFullPath (arg));
				}
			}

			while (!terminated) {
				queue.Take () ();
			}
			mainThread = null;
			while (queue.TryTake (out Action left)) {
				left ();
			}
		}

		public void Terminate (NSObject sender)
		{
			terminated = true;
			queue.Add (() => { });
		}

		/// <summary>
		/// Before Main runs its queue (or after it ends), the calling thread stands in for the
		/// main thread.
		/// </summary>
		internal static void RunOnMainThread (Action action, bool wait)
		{
			if (mainThread == null || (wait && Thread.CurrentThread == mainThread)) {
				action ();
			} else if (!wait) {
				queue.Add (action);
			} else {
				using (var done = new ManualResetEventSlim ()) {
					queue.Add (() => {
						try {
							action ();
						} finally {
							done.Set ();
						}
					});
					done.Wait ();
				}
			}
		}

		internal static nint? Answer (nint defaultAnswer)
		{
			return PresetAnswers.TryDequeue (out nint? preset) ? preset : defaultAnswer;
		}
	}

	public class NSApplicationDelegate : NSObject
	{
		public virtual void DidFinishLaunching (NSNotification notification)
		{
		}

		public virtual bool OpenFile (NSApplication sender, string filename)
		{
			return false;
		}

		public virtual void OpenUrls (NSApplication application, NSUrl[] urls)
		{
		}
	}
}
