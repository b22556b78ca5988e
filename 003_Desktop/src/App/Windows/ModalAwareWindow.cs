/*
 * An AppKit window subclass that defers to BetterModalController. While modality is enforced, it
 * refuses to become key or main and asks the controller to reorder windows instead. When it does
 * become key, it calls CloseAll. Typed properties cast the base delegate, content view and content
 * view controller to app types.
 */
using System;
using AppKit;
using CoreGraphics;
using IxdaRex.Mac;

namespace App.Windows
{
	public class ModalAwareWindow : NSWindow
	{
		#region Computed Properties
		[System.Reflection.Obfuscation(Exclude = true)]
		public new WindowDelegate Delegate
		{
			// This explicit cast throws if the base delegate is set to an object of another type;
			// a null delegate stays null.
			get { return (WindowDelegate)base.Delegate; }
			set { base.Delegate = value; }
		}
		private WindowViewController viewController;
		[System.Reflection.Obfuscation(Exclude = true)]
		public new WindowViewController ContentViewController
		{
			get { return (WindowViewController)base.ContentViewController; }
			// The setter stores the controller in the private field before assigning the base
			// property. GetViewController therefore returns only what was set through this
			// property.
			set { SetViewController(value); base.ContentViewController = value; }
		}
		public WindowViewController GetViewController()
		{ return this.viewController; }
		private void SetViewController(WindowViewController controller)
		{ this.viewController = controller; }
		[System.Reflection.Obfuscation(Exclude = true)]
		public new BaseTraceWindowContentView ContentView
		{
			get { return (BaseTraceWindowContentView)base.ContentView; }
			set { base.ContentView = value; }
		}

		#endregion
		/// <summary>
		/// The frame starts empty, so callers must size the window.
		/// </summary>
		public ModalAwareWindow() : base(CGRect.Empty, NSWindowStyle.Titled | NSWindowStyle.Closable | NSWindowStyle.Miniaturizable | NSWindowStyle.Resizable, NSBackingStore.Buffered, false, NSScreen.MainScreen) {
			AutorecalculatesKeyViewLoop = true;
		}

		public override void BecomeKeyWindow() {
			base.BecomeKeyWindow();
			// CloseAll runs only after the base call has made this window key.
			BetterModalController.CloseAll();
		}
		public override bool CanBecomeKeyWindow {
			get {
				// While enforcement is on, this refuses focus and lets the controller restore its
				// window ordering.
				if (BetterModalController.IsModalityEnforced) {
					BetterModalController.EnforceOrdering();
					return false;
				} else return true;
			}
		}

		public override bool CanBecomeMainWindow {
			get {
				if (BetterModalController.IsModalityEnforced) {
					BetterModalController.EnforceOrdering();
					return false;
				} else return true;
			}
		}
	}
}
