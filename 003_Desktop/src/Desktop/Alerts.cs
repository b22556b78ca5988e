/*
 * Wraps AppKit's NSAlert in static helpers that show messages, ask for confirmation, offer a set
 * of buttons, or read a line of text. Most helpers block in RunModal and turn the returned code
 * into a result. The confirmations built with WithMessage treat 1 as the OK button, while the
 * button-list helpers subtract 1000 to get a button index. The sheet helpers attach the alert to a
 * window instead of blocking, and return a task. ShowSheetChoiceAsync ties a
 * CancellationTokenSource to the sheet, so either a click or a cancel ends it.
 */
using System;
using System.Threading.Tasks;
using LocalizationResources;
using AppKit;
using CoreGraphics;
using System.Threading;
using App.Text;
using App.Windows;

namespace Desktop
{
	public class Alerts
	{
		public Alerts () { }

		public static void ShowMessage (string message)
		{
			NSAlert alert = new NSAlert ();
			alert.MessageText = message;

			alert.RunModal ();
		}

		public static void ShowStyledMessage (string message, NSAlertStyle style)
		{
			NSAlert alert = new NSAlert ();
			alert.MessageText = message;
			alert.AlertStyle = style;

			alert.RunModal ();
		}

		public static void ShowTitledMessage (string message, string detail, NSAlertStyle style)
		{
			ShowCustomMessage (message, detail, Strings.DialogOkayButton, style);	
		}

		public static void ShowCustomMessage (string message, string detail, string buttonTitle, NSAlertStyle style)
		{
			NSAlert alert = NSAlert.WithMessage (message, buttonTitle, null, null, detail);
			alert.AlertStyle = style;

			alert.RunModal ();
		}

		public static bool ConfirmMessage (string message, string detail)
		{
			NSAlert areYouSure = NSAlert.WithMessage (message, Strings.DialogOkayButton, Strings.DialogCancelButton, null, detail);
			areYouSure.AlertStyle = NSAlertStyle.Informational;

			nint response = areYouSure.RunModal ();

			// WithMessage alerts report the default (OK) button as 1 and the alternate (Cancel)
			// button as 0, so only OK confirms.
			return response == 1;
		}

		public static bool ConfirmWithSuppression (string message, string detail, out bool suppress)
		{
			NSAlert areYouSure = NSAlert.WithMessage (
				message,
				Strings.DialogOkayButton,
				Strings.DialogCancelButton,
				null,
				detail
			);
			areYouSure.ShowsSuppressionButton = true;
			areYouSure.AlertStyle = NSAlertStyle.Informational;

			nint response = areYouSure.RunModal ();

			// This is read after RunModal returns, so suppress reports the checkbox state whether
			// the user confirmed or cancelled.
			suppress = areYouSure.SuppressionButton.State == NSCellStateValue.On;

			return response == 1;
		}

		public static bool ConfirmLocalized (string message, string detail)
		{
			NSAlert areYouSure = NSAlert.WithMessage (message, StringTable.aV (), StringTable.av (), null, detail);
			areYouSure.AlertStyle = NSAlertStyle.Informational;

			nint response = areYouSure.RunModal ();

			return response == 1;
		}

		public static void ShowInformativeMessage (string message, string detail)
		{
			NSAlert alert = new NSAlert () {
				MessageText = message,
				InformativeText = detail
			};

			alert.RunModal ();
		}

		/// <summary>
		/// Initialized with a list of buttons to initialize the modal dialog with.
		/// </summary>
		public static void ShowButtonsAlert (string text, string title = null, NSAlertStyle style = NSAlertStyle.Informational, params ActionAlertButton[] buttons)
		{
			NSAlert alert = new NSAlert ();
			alert.AlertStyle = style;

			if (title != null) {
				alert.MessageText = title;
			}

			if (text != null) {
				alert.InformativeText = text;
			}

			foreach (ActionAlertButton button in buttons) {
				alert.AddButton (button.GetTitle ());
			}

			nint response = alert.RunModal ();

			// Buttons return codes from 1000 upward in the order they were added, so the third
			// button gives 1002 and index 2, which matches its place in the buttons array.
			nint index = response - 1000;
			buttons [(int)index].GetAction () ();
		}

		public static T ShowChoiceAlert<T> (string text, string title = null, NSAlertStyle style = NSAlertStyle.Informational, params AlertButton<T>[] buttons)
		{
			NSAlert alert = new NSAlert ();
			alert.AlertStyle = style;

			if (title != null) {
				alert.MessageText = title;
			}

			if (text != null) {
				alert.InformativeText = text;
			}

			foreach (var button in buttons) {
				alert.AddButton (button.GetTitle ());
			}

			nint response = alert.RunModal ();

			// The mapping is the same as in ShowButtonsAlert: the first button gives 1000, which
			// is index 0.
			nint index = response - 1000;
			return buttons [(int)index].GetValue ();
		}

		public static Task ShowSheetAsync (NSWindow window, string detail, NSAlertStyle style)
		{
			return ShowSheetMessageAsync (window, CloudConnectAppDelegate.ApplicationName, detail, style);
		}

		public static async Task ShowSheetMessageAsync (NSWindow window, string message, string detail, NSAlertStyle style)
		{
			NSAlert alert = NSAlert.WithMessage (message, Strings.DialogOkayButton, null, null, detail);
			alert.AlertStyle = style;

			await alert.BeginSheetAsync (window);
		}

		public static async Task<T> ShowTimedChoiceAsync<T> (
			TimeSpan delay,
			NSWindow window,
			CancellationTokenSource cancellation,
			NSAlertStyle style,
			string message,
			string detail,
			params AlertButton<T>[] buttons
		)
		{
			// If the token is already cancelled when the delay ends, no sheet is shown and the
			// result is default(T), such as null or 0.
			await DelayScheduler.DelayAsync (delay);

			if (cancellation.IsCancellationRequested) {
				return default (T);
			}

			return await Alerts.ShowSheetChoiceAsync (window, cancellation, style, message, detail, buttons);
		}

		/// <summary>
		/// Shows an NSAlert as a sheet on the window, with one button for each entry in `buttons'.
		/// The task completes with the value of the chosen button. Cancelling the
		/// CancellationTokenSource closes the sheet after it has been shown.
		/// </summary>
		public static Task<T> ShowSheetChoiceAsync<T> (
			NSWindow window,
			CancellationTokenSource cancellation,
			NSAlertStyle style,
			string message,
			string detail,
			params AlertButton<T>[] buttons
		)
		{
			var tcs = new TaskCompletionSource<T> ();

			var alert = NSAlert.WithMessage (message, null, null, null, detail);
			alert.AlertStyle = style;
			alert.ShowsSuppressionButton = false;

			// Reverses the caller's array in place, so the last button passed becomes the alert's
			// first button and index 0.
			Array.Reverse (buttons); // They would come in the reverse order without this

			for (int i = 0; i < buttons.Length; i++) {
				// WithMessage can create a default button even with a null title, so buttons that
				// already exist are retitled and only the remaining ones are added.
				if (alert.Buttons.Length > i) {
					alert.Buttons [i].Title = buttons [i].GetTitle ();
				} else {
					alert.AddButton (buttons [i].GetTitle ());
				}
			}

			bool closed = false;

			// Runs when the sheet ends, either by a click or by the EndSheet call below. It
			// cancels the token so the waiting background task wakes, then maps the response to an
			// index. A click on the second button gives 1001, which is index 1. The OK (1) from
			// EndSheet is shifted by 999 to 1000, so a cancelled sheet resolves to buttons[0].
			Action<nint> callback = response => {
				closed = true;
				cancellation.Cancel ();
				if (response <= buttons.Length) {
					response += 999;
				}
				nint index = response - 1000;
				tcs.TrySetResult (buttons [(int)index].GetValue ());
			};

			alert.BeginSheetForResponse (window, callback);

			// Blocks a thread-pool thread until the token is cancelled. If no click has closed the
			// sheet by then, it ends the sheet on the main thread, and that in turn runs the
			// callback above.
			Task.Run (() => {
				cancellation.Token.WaitHandle.WaitOne ();
				if (!closed) {
					closed = true;
					window.InvokeOnMainThread (() => {
						window.EndSheet (alert.Window, NSModalResponse.OK);
					});
				}
			});

			return tcs.Task;
		}

		public static string PromptText (string message, string detail, string defaultValue = "")
		{
			// Accessory text field for the answer, filled with the default; 300 by 20 points.
			var nsView = new NSTextField (new CGRect (0, 0, 300, 20));
			nsView.StringValue = defaultValue ?? string.Empty;

			NSAlert askForText = NSAlert.WithMessage (
				message,
				Strings.DialogOkayButton,
				Strings.DialogCancelButton,
				null,
				detail
			);
			askForText.AccessoryView = nsView;
			askForText.Layout ();

			nint response = askForText.RunModal ();

			// Cancel and an empty answer both return string.Empty, so callers cannot tell them
			// apart.
			if (response == 1) {
				return nsView.StringValue;
			} else {
				return string.Empty;
			}
		}
	}
}
