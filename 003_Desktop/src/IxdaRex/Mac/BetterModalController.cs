/*
 * Base class for controllers that each show one window and track every shown, not yet closed
 * instance in a shared static list, in the order they were shown. Show closes whatever
 * CurrentInstance the subclass holds, then registers the window and brings it to the front.
 * Closing the window by any path runs Window_WillClose, which removes the instance from the list,
 * clears CurrentInstance, marks it closed, and calls Closed then Dispose.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Foundation;

namespace IxdaRex.Mac
{
	[System.Reflection.Obfuscation (ApplyToMembers = true)]
	public abstract class BetterModalController : IDisposable
	{
		static List<BetterModalController> openInstances = new List<BetterModalController> ();

		protected abstract BetterModalController CurrentInstance { get; set; }

		public bool IsClosed { get; private set; }

		protected NSWindow window;
		protected DateTime DateShown { get; private set; }

		public static void CloseAll ()
		{
			// Relies on each ForceClose removing the entry at index 0 through Window_WillClose,
			// which shrinks the list.
			while (openInstances.Count > 0) {
				openInstances [0].ForceClose ();
			}
		}

		protected virtual bool ModalityEnforced { get { return true; } }
		public static bool IsModalityEnforced {
			get {
				for (int i = openInstances.Count - 1; i >= 0; i--) {
					if (openInstances [i].ModalityEnforced) {
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Ensures proper ordering of the open windows.
		/// </summary>
		public static void EnforceOrdering ()
		{
			BetterModalController above = null;

			// Walks from newest to oldest: the newest window is brought to the front, and each
			// older window is placed directly below the one shown after it.
			for (int i = openInstances.Count - 1; i >= 0; i--) {
				if (above == null) {
					openInstances [i].window.OrderFront (Desktop.CloudConnectAppDelegate.Instance);
				} else {
					openInstances [i].window.OrderWindow (NSWindowOrderingMode.Below, openInstances [i + 1].window.WindowNumber);
				}

				above = openInstances [i];
			}
		}

		public BetterModalController (NSWindow window)
		{
			this.window = window;
			window.WindowShouldClose = WindowShouldClose;

			window.WillClose += Window_WillClose;
		}

		protected virtual bool WindowShouldClose (NSObject sender)
		{
			return true;
		}

		public virtual void Show ()
		{
			if (CurrentInstance != null) {
				CurrentInstance.ForceClose ();
			}

			CurrentInstance = this;
			openInstances.Add (this);

			Windowing.WindowRegistry.Register (window);

			window.MakeKeyAndOrderFront (window);

			DateShown = DateTime.UtcNow;
		}

		void Window_WillClose (object sender, EventArgs e)
		{
			openInstances.Remove (this);
			CurrentInstance = null;
			IsClosed = true;

			Closed ();

			Dispose ();
		}

		public virtual void Closed ()
		{
		}

		public void ForceClose ()
		{
			window.Close ();
		}

		public virtual void Dispose ()
		{
		}
	}
}
