// Stand-in for AppKit's sliders, menus, colours, fonts, drawing contexts and AppleScript
// (Xamarin.Mac), which these machines lack: they keep their state and draw nothing.
using System;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace AppKit
{
	public class NSSlider : NSControl
	{
		double value;

		public double AltIncrementValue { get; set; }
		public NSTickMarkPosition TickMarkPosition { get; set; }
		public float FloatValue => (float)DoubleValue;
		public double MinValue { get; set; }
		public double MaxValue { get; set; } = 1;
		public NSObject Target { get; set; }
		public Selector Action { get; set; }

		/// <summary>As the real slider does, the value stays within its bounds.</summary>
		public double DoubleValue {
			get => value;
			set => this.value = Math.Max (MinValue, Math.Min (MaxValue, value));
		}
	}

	public class NSMenuItem : NSObject
	{
		public NSMenuItem (string title)
		{
			Title = title;
		}

		public string Title { get; set; }
		public bool Enabled { get; set; } = true;

		public event EventHandler Activated;

		/// <summary>What the user's choice of the item does.</summary>
		public void PerformClick ()
		{
			Activated?.Invoke (this, EventArgs.Empty);
		}
	}

	public class NSMenu : NSObject
	{
	}

	public enum NSLineBreakMode : ulong
	{
		TruncatingTail = 4,
	}

	public enum NSTextAlignment : ulong
	{
		Left = 0,
		Right = 1,
		Center = 2,
	}

	public class NSParagraphStyle : NSObject
	{
		public NSLineBreakMode LineBreakMode { get; set; }
		public NSTextAlignment Alignment { get; set; }
		public float TighteningFactorForTruncation { get; set; }
	}

	public class NSMutableParagraphStyle : NSParagraphStyle
	{
	}

	public class NSColor : NSObject
	{
		public static NSColor WindowBackground { get; } = FromHsba (0, 0, 0.93f, 1);
		public static NSColor Text { get; } = FromHsba (0, 0, 0, 1);
		public static NSColor TextBackground { get; } = FromHsba (0, 0, 1, 1);

		public nfloat Hue { get; private set; }
		public nfloat Saturation { get; private set; }
		public nfloat Brightness { get; private set; }
		public nfloat Alpha { get; private set; }
		public CGColor CGColor { get; } = new CGColor ();

		public static NSColor FromHsba (nfloat hue, nfloat saturation, nfloat brightness, nfloat alpha)
		{
			return new NSColor { Hue = hue, Saturation = saturation, Brightness = brightness, Alpha = alpha };
		}

		public NSColor ColorWithAlphaComponent (nfloat alpha)
		{
			return FromHsba (Hue, Saturation, Brightness, alpha);
		}
	}

	public class NSFont : NSObject
	{
		public string FontName { get; private set; }
		public nfloat PointSize { get; private set; }
		public bool Bold { get; private set; }

		public static NSFont FromFontName (string fontName, nfloat fontSize) => new NSFont { FontName = fontName, PointSize = fontSize };
		public static NSFont SystemFontOfSize (nfloat size) => new NSFont { PointSize = size };
		public static NSFont BoldSystemFontOfSize (nfloat size) => new NSFont { PointSize = size, Bold = true };
	}

	public class NSGraphicsContext : NSObject
	{
		public static NSGraphicsContext CurrentContext { get; set; } = new NSGraphicsContext ();

		public CGContext GraphicsPort { get; } = new CGContext ();

		public static NSGraphicsContext FromBitmap (NSBitmapImageRep bitmapRep) => new NSGraphicsContext ();

		public static void GlobalSaveGraphicsState ()
		{
		}

		public static void GlobalRestoreGraphicsState ()
		{
		}
	}

	public class NSAppleEventDescriptor : NSObject
	{
	}

	/// <summary>There is no AppleScript here: a script runs nothing and reports success.</summary>
	public class NSAppleScript : NSObject
	{
		public NSAppleScript (string source)
		{
			Source = source;
		}

		public string Source { get; }

		public NSAppleEventDescriptor ExecuteAndReturnError (out NSDictionary errorInfo)
		{
			errorInfo = null;
			return new NSAppleEventDescriptor ();
		}
	}
}
