// Stand-in for AppKit's windows (Xamarin.Mac), which these machines lack: windows keep their
// state and draw nothing; there is no screen, so ordering them changes nothing to see.
using System;
using System.Threading;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	[Flags]
	public enum NSWindowStyle : ulong
	{
		Borderless = 0,
		Titled = 1,
		Closable = 2,
		Miniaturizable = 4,
		Resizable = 8,
	}

	public enum NSBackingStore : ulong
	{
		Buffered = 2,
	}

	public enum NSWindowOrderingMode : long
	{
		Below = -1,
		Out = 0,
		Above = 1,
	}

	public enum NSModalResponse : long
	{
		Stop = -1000,
		Cancel = 0,
		OK = 1,
	}

	public class NSScreen : NSObject
	{
		public static NSScreen MainScreen { get; } = new NSScreen ();

		/// <summary>There is no display: one of a common laptop size stands in.</summary>
		public CGRect VisibleFrame { get; } = new CGRect (0, 0, 1440, 875);
	}

	public class NSWindowDelegate : NSObject
	{
	}

	public class NSViewController : NSObject
	{
		public NSView View { get; set; }
	}

	public class NSWindow : NSObject
	{
		static long lastNumber;

		/// <summary>Set while this window is shown as a sheet: it takes the response.</summary>
		internal Action<nint> SheetEnded;

		public NSWindow ()
		{
			WindowNumber = (nint)Interlocked.Increment (ref lastNumber);
		}

		public NSWindow (CGRect contentRect, NSWindowStyle aStyle, NSBackingStore bufferingType, bool deferCreation, NSScreen screen) : this ()
		{
		}

		public string Title { get; set; }
		public CGRect Frame { get; private set; }
		/// <summary>The sheet shown on this window until it ends.</summary>
		public NSWindow AttachedSheet { get; internal set; }
		public nint WindowNumber { get; }
		public bool AutorecalculatesKeyViewLoop { get; set; }
		public NSWindowDelegate Delegate { get; set; }
		public NSViewController ContentViewController { get; set; }
		public NSView ContentView {
			get => contentView;
			set {
				if (contentView != null) {
					contentView.window = null;
				}
				contentView = value;
				if (value != null) {
					value.window = this;
				}
			}
		}
		NSView contentView;

		public NSView FirstResponder { get; private set; }

		public bool MakeFirstResponder (NSView responder)
		{
			if (FirstResponder != null && FirstResponder != responder && !FirstResponder.ResignFirstResponder ()) {
				return false;
			}
			if (responder != null && !responder.BecomeFirstResponder ()) {
				return false;
			}
			FirstResponder = responder;
			return true;
		}
		public Func<NSObject, bool> WindowShouldClose { get; set; }

		public event EventHandler WillClose;

		public virtual bool CanBecomeKeyWindow => true;
		public virtual bool CanBecomeMainWindow => true;

		public virtual void BecomeKeyWindow ()
		{
		}

		public void MakeKeyAndOrderFront (NSObject sender)
		{
			Console.WriteLine ("[AppKit] window shown: " + GetType ().Name + " \"" + Title + "\"");
			if (CanBecomeKeyWindow) {
				BecomeKeyWindow ();
			}
		}

		public void SetFrame (CGRect frameRect, bool display)
		{
			Frame = frameRect;
		}

		public void OrderFront (NSObject sender)
		{
		}

		public void OrderWindow (NSWindowOrderingMode place, nint relativeTo)
		{
		}

		public void PerformClose (NSObject sender)
		{
			if (WindowShouldClose == null || WindowShouldClose (sender)) {
				Close ();
			}
		}

		public void Close ()
		{
			WillClose?.Invoke (this, EventArgs.Empty);
		}

		public void EndSheet (NSWindow sheet)
		{
			EndSheet (sheet, NSModalResponse.Stop);
		}

		public void EndSheet (NSWindow sheet, NSModalResponse returnCode)
		{
			Action<nint> ended = sheet.SheetEnded;
			sheet.SheetEnded = null;
			if (AttachedSheet == sheet) {
				AttachedSheet = null;
			}
			ended?.Invoke ((nint)(long)returnCode);
		}
	}

	public class NSWindowController : NSObject
	{
		public NSWindow Window { get; set; }

		public void ShowWindow (NSObject sender)
		{
			Window?.MakeKeyAndOrderFront (sender);
		}

		public void Close ()
		{
			Window?.Close ();
		}
	}

	public class NSPanel : NSWindow
	{
		public bool FloatingPanel { get; set; }
	}
}
