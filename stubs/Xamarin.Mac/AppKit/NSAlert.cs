// Stand-in for AppKit's NSAlert (Xamarin.Mac), which these machines lack: the user takes the
// default (first) button unless a test preset an answer in NSApplication.PresetAnswers, and waits
// on a sheet that shows progress. A modal alert's message is written to the console.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Foundation;

namespace AppKit
{
	public enum NSAlertStyle : ulong
	{
		Warning = 0,
		Informational = 1,
		Critical = 2,
	}

	public class NSAlert : NSObject
	{
		readonly List<NSButton> buttons = new List<NSButton> ();

		public string MessageText { get; set; }
		public string InformativeText { get; set; }
		public NSAlertStyle AlertStyle { get; set; }
		public bool ShowsSuppressionButton { get; set; }
		public NSButton SuppressionButton { get; } = new NSButton ();
		public NSView AccessoryView { get; set; }
		public NSWindow Window { get; } = new NSPanel ();
		public NSButton[] Buttons => buttons.ToArray ();

		/// <summary>
		/// The older form: its buttons answer 1 (default), 0 (alternate) and -1 (other); a null
		/// default title still makes an OK button.
		/// </summary>
		public static NSAlert WithMessage (string message, string defaultButton, string alternateButton, string otherButton, string full)
		{
			var alert = new NSAlert { MessageText = message, InformativeText = full };
			alert.Add (defaultButton ?? "OK", 1);
			if (alternateButton != null) {
				alert.Add (alternateButton, 0);
			}
			if (otherButton != null) {
				alert.Add (otherButton, -1);
			}
			return alert;
		}

		/// <summary>Added buttons answer 1000 plus their place.</summary>
		public NSButton AddButton (string title)
		{
			return Add (title, 1000 + buttons.Count);
		}

		NSButton Add (string title, nint response)
		{
			var button = new NSButton { Title = title, Tag = response };
			buttons.Add (button);
			return button;
		}

		public void Layout ()
		{
		}

		bool ShowsProgress => AccessoryView is NSProgressIndicator || (AccessoryView?.Subviews.Any (v => v is NSProgressIndicator) ?? false);

		nint DefaultResponse => buttons.Count > 0 ? buttons [0].Tag : 1000;

		public nint RunModal ()
		{
			System.Console.WriteLine ("[AppKit] alert: " + MessageText);
			return NSApplication.Answer (DefaultResponse) ?? DefaultResponse;
		}

		public void BeginSheetForResponse (NSWindow window, System.Action<nint> onEnded)
		{
			Window.SheetEnded = onEnded;
			window.AttachedSheet = Window;
			// A user who takes the default waits on a sheet that shows progress until it ends.
			nint? answer = ShowsProgress ? (NSApplication.PresetAnswers.TryDequeue (out nint? preset) ? preset : null) : NSApplication.Answer (DefaultResponse);
			if (answer != null) {
				window.EndSheet (Window, (NSModalResponse)(long)answer.Value);
			}
		}

		public Task<nint> BeginSheetAsync (NSWindow window)
		{
			var done = new TaskCompletionSource<nint> ();
			BeginSheetForResponse (window, response => done.TrySetResult (response));
			return done.Task;
		}
	}
}
