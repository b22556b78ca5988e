// Stand-in for AppKit's NSPasteboard and NSBitmapImageRep (Xamarin.Mac), which these machines
// lack: the pasteboard keeps strings in this process.
using System;
using System.Collections.Generic;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public class NSPasteboard : NSObject
	{
		readonly Dictionary<string, string> strings = new Dictionary<string, string> ();
		nint changeCount;

		public static NSPasteboard GeneralPasteboard { get; } = new NSPasteboard ();

		/// <summary>Clears the pasteboard for the given types.</summary>
		public nint DeclareTypes (string[] newTypes, NSObject newOwner)
		{
			lock (strings) {
				strings.Clear ();
				foreach (string type in newTypes) {
					strings [type] = null;
				}
				return ++changeCount;
			}
		}

		public bool SetStringForType (string str, string type)
		{
			lock (strings) {
				if (!strings.ContainsKey (type)) {
					return false;
				}
				strings [type] = str;
				return true;
			}
		}

		public string GetStringForType (string type)
		{
			lock (strings) {
				return strings.TryGetValue (type, out string str) ? str : null;
			}
		}
	}

	public enum NSBitmapImageFileType : ulong
	{
		Png = 4,
	}

	public enum NSBitmapFormat : ulong
	{
		AlphaFirst = 1,
	}

	public static class NSColorSpace
	{
		public const string DeviceRGB = "NSDeviceRGBColorSpace";
	}

	/// <summary>A bitmap of a given size; nothing is drawn into it, so it encodes blank.</summary>
	public class NSBitmapImageRep : NSObject
	{
		readonly int width, height;
		readonly bool hasSize;

		public NSBitmapImageRep (CGImage cgImage)
		{
		}

		public NSBitmapImageRep (IntPtr planes, nint width, nint height, nint bps, nint spp, bool alpha, bool isPlanar, string colorSpaceName, NSBitmapFormat bitmapFormat, nint rBytes, nint pBits)
		{
			this.width = (int)width;
			this.height = (int)height;
			hasSize = true;
		}

		/// <summary>CGImage.ScreenImage never makes an image here, so only a sized bitmap encodes.</summary>
		public NSData RepresentationUsingTypeProperties (NSBitmapImageFileType storageType, NSDictionary properties)
		{
			if (!hasSize) {
				throw new NotSupportedException ();
			}
			return new NSData (NGraphics.BlankPng.Encode (width, height));
		}
	}
}
