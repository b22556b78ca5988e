// Stand-in for Foundation (Xamarin.Mac), which these machines lack: plain objects that keep
// their state; nothing reaches an Objective-C runtime.
using System;

namespace Foundation
{
	public class NSObject
	{
		/// <summary>Runs the action on the main thread and waits for it.</summary>
		public void InvokeOnMainThread (Action action)
		{
			AppKit.NSApplication.RunOnMainThread (action, true);
		}

		/// <summary>Queues the action for the main thread and returns at once.</summary>
		public void BeginInvokeOnMainThread (Action action)
		{
			AppKit.NSApplication.RunOnMainThread (action, false);
		}
	}

	/// <summary>Names the Objective-C selector a method answers to.</summary>
	[AttributeUsage (AttributeTargets.Method)]
	public class ActionAttribute : Attribute
	{
		public ActionAttribute (string selector)
		{
		}
	}

	public class NSNotification : NSObject
	{
		public NSString Name { get; internal set; }
		public NSObject Object { get; internal set; }
	}

	public class NSString : NSObject
	{
		readonly string value;

		public NSString (string value)
		{
			this.value = value;
		}

		public override string ToString () => value;
	}

	public class NSDictionary : NSObject
	{
	}

	public class NSSortDescriptor : NSObject
	{
	}

	public class NSIndexSet : NSObject
	{
	}

	public class NSData : NSObject
	{
		readonly byte[] bytes;

		public NSData (byte[] bytes)
		{
			this.bytes = bytes;
		}

		public bool Save (string file, bool auxiliaryFile)
		{
			System.IO.File.WriteAllBytes (file, bytes);
			return true;
		}

		public static NSData FromStream (System.IO.Stream stream)
		{
			var copy = new System.IO.MemoryStream ();
			stream.CopyTo (copy);
			return new NSData (copy.ToArray ());
		}

		public byte[] ToArray ()
		{
			return (byte[])bytes.Clone ();
		}
	}

	public class NSUrl : NSObject
	{
		public NSUrl (string urlString)
		{
			AbsoluteString = urlString;
		}

		public static NSUrl FromFilename (string path)
		{
			return new NSUrl (new Uri (System.IO.Path.GetFullPath (path)).AbsoluteUri);
		}

		public string AbsoluteString { get; }

		public string Path => new Uri (AbsoluteString).LocalPath;
	}

	public struct NSRange
	{
		public nint Location;
		public nint Length;

		public NSRange (nint location, nint length)
		{
			Location = location;
			Length = length;
		}
	}
}
