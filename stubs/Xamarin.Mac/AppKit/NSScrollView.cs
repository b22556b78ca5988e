// Stand-in for AppKit's scroll and clip views, notification centre, timers, workspace and images
// (Xamarin.Mac), which these machines lack: views keep their state, notifications reach their
// observers, timers fire on the main thread, and no other program is opened.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public enum NSTickMarkPosition : ulong
	{
		Below = 0,
		Above = 1,
	}

	public class NSClipView : NSView
	{
		public bool PostsBoundsChangedNotifications { get; set; }
	}

	public class NSScrollView : NSView
	{
		NSView documentView;

		public NSScrollView ()
		{
			AddSubview (ContentView);
		}

		public NSScrollView (CGRect frameRect) : base (frameRect)
		{
			ContentView.Frame = new CGRect (0, 0, frameRect.Width, frameRect.Height);
			AddSubview (ContentView);
		}

		public NSClipView ContentView { get; } = new NSClipView ();
		public CGSize ContentSize => ContentView.Frame.Size;
		public bool AutohidesScrollers { get; set; }
		public bool HasHorizontalScroller { get; set; }
		public bool HasVerticalScroller { get; set; }

		public NSView DocumentView {
			get => documentView;
			set {
				documentView?.RemoveFromSuperview ();
				documentView = value;
				if (value != null) {
					ContentView.AddSubview (value);
				}
			}
		}
	}

	public class NSNotificationCenter : NSObject
	{
		sealed class Observer : NSObject
		{
			public string Name;
			public Action<NSNotification> Handler;
			public NSObject Sender;
		}

		readonly List<Observer> observers = new List<Observer> ();

		public static NSNotificationCenter DefaultCenter { get; } = new NSNotificationCenter ();

		/// <summary>Observes notifications of the name from the object (from any object when null).</summary>
		public NSObject AddObserver (NSString aName, Action<NSNotification> notify, NSObject fromObject)
		{
			var observer = new Observer { Name = aName?.ToString (), Handler = notify, Sender = fromObject };
			lock (observers) {
				observers.Add (observer);
			}
			return observer;
		}

		public void RemoveObserver (NSObject observer)
		{
			lock (observers) {
				observers.Remove (observer as Observer);
			}
		}

		public void PostNotificationName (NSString aName, NSObject anObject)
		{
			var notification = new NSNotification { Name = aName, Object = anObject };
			Observer[] listening;
			lock (observers) {
				listening = observers.FindAll (o => (o.Name == null || o.Name == aName?.ToString ()) && (o.Sender == null || o.Sender == anObject)).ToArray ();
			}
			foreach (var observer in listening) {
				observer.Handler (notification);
			}
		}
	}

	public class NSTimer : NSObject
	{
		public bool IsValid { get; private set; } = true;

		/// <summary>Fires once on the main thread after the delay, unless invalidated first.</summary>
		public static NSTimer CreateScheduledTimer (TimeSpan interval, Action<NSTimer> block)
		{
			var timer = new NSTimer ();
			Task.Delay (interval).ContinueWith (t => NSApplication.RunOnMainThread (() => {
				if (timer.IsValid) {
					timer.IsValid = false;
					block (timer);
				}
			}, false));
			return timer;
		}
	}

	public class NSWorkspace : NSObject
	{
		public static NSWorkspace SharedWorkspace { get; } = new NSWorkspace ();

		/// <summary>There is no browser here: the link is not opened.</summary>
		public bool OpenUrl (NSUrl url)
		{
			return false;
		}
	}

	public class NSImage : NSObject
	{
		/// <summary>Only a PNG's size is read (from its header); other images measure empty.</summary>
		public NSImage (NSData data)
		{
			var bytes = data.ToArray ();
			if (bytes.Length >= 24 && bytes [1] == 'P' && bytes [2] == 'N' && bytes [3] == 'G') {
				Size = new CGSize (ReadBigEndian (bytes, 16), ReadBigEndian (bytes, 20));
			}
		}

		public CGSize Size { get; }

		static int ReadBigEndian (byte[] bytes, int offset)
		{
			return bytes [offset] << 24 | bytes [offset + 1] << 16 | bytes [offset + 2] << 8 | bytes [offset + 3];
		}

		public CGImage AsCGImage (ref CGRect proposedDestRect, NSGraphicsContext referenceContext, NSDictionary hints)
		{
			return new CGImage ();
		}
	}
}
