// Stand-in for AppKit's views, controls and table views (Xamarin.Mac), which these machines
// lack: views keep their state and draw nothing; no text is laid out, so it measures empty.
using System.Collections.Generic;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public enum NSCellStateValue : long
	{
		Mixed = -1,
		Off = 0,
		On = 1,
	}

	public class NSView : NSObject
	{
		readonly List<NSView> subviews = new List<NSView> ();

		public NSView ()
		{
		}

		public NSView (CGRect frameRect)
		{
			Frame = frameRect;
		}

		public CGRect Frame { get; set; }
		public CGRect Bounds => new CGRect (0, 0, Frame.Width, Frame.Height);
		public bool Hidden { get; set; }
		public bool WantsLayer { get; set; }
		public CoreAnimation.CALayer Layer { get; } = new CoreAnimation.CALayer ();
		public NSView Superview { get; private set; }
		public NSView[] Subviews => subviews.ToArray ();
		public bool NeedsDisplay { get; set; }
		public string ToolTip { get; set; }
		public nfloat AlphaValue { get; set; } = 1;

		public static readonly NSString BoundsChangedNotification = new NSString ("NSViewBoundsDidChangeNotification");
		public static readonly NSString FrameChangedNotification = new NSString ("NSViewFrameDidChangeNotification");

		/// <summary>The window the view is in: its own as a window's content view, else its superview's.</summary>
		public NSWindow Window => window ?? Superview?.Window;
		internal NSWindow window;

		public virtual bool AcceptsFirstResponder ()
		{
			return false;
		}

		public virtual bool BecomeFirstResponder ()
		{
			return AcceptsFirstResponder ();
		}

		public virtual bool ResignFirstResponder ()
		{
			return true;
		}

		public void RemoveFromSuperview ()
		{
			Superview?.subviews.Remove (this);
			Superview = null;
		}
		public virtual bool IsFlipped => false;

		public void AddSubview (NSView aView)
		{
			subviews.Add (aView);
			aView.Superview = this;
		}

		public void SetFrameSize (CGSize newSize)
		{
			Frame = new CGRect (Frame.X, Frame.Y, newSize.Width, newSize.Height);
			NSNotificationCenter.DefaultCenter.PostNotificationName (FrameChangedNotification, this);
		}

		public CGSize SizeThatFits (CGSize size)
		{
			return Frame.Size;
		}
	}

	public class NSControl : NSView
	{
		public NSControl ()
		{
		}

		public NSControl (CGRect frameRect) : base (frameRect)
		{
		}

		public string StringValue { get; set; } = "";
		public bool Enabled { get; set; } = true;
		public NSFont Font { get; set; }

		/// <summary>The control's action: the user clicked it, or ended an edit in it.</summary>
		public event System.EventHandler Activated;

		public void PerformClick (NSObject sender)
		{
			Activated?.Invoke (this, System.EventArgs.Empty);
		}

		public override bool AcceptsFirstResponder ()
		{
			return Enabled;
		}
	}

	public class NSButton : NSControl
	{
		public string Title { get; set; }
		public nint Tag { get; set; }
		public NSCellStateValue State { get; set; }
	}

	public class NSTextField : NSControl
	{
		public NSTextField ()
		{
		}

		public string PlaceholderString { get; set; }
		public bool DrawsBackground { get; set; }
		public NSColor BackgroundColor { get; set; }
		public NSColor TextColor { get; set; }

		public NSTextField (CGRect frameRect) : base (frameRect)
		{
		}
	}

	public class NSProgressIndicator : NSView
	{
		public bool Indeterminate { get; set; } = true;
		public double MinValue { get; set; }
		public double MaxValue { get; set; } = 100;
		public double DoubleValue { get; set; }
	}

	public class NSTextStorage : NSObject
	{
		public string Value { get; set; } = "";
	}

	public class NSTextContainer : NSObject
	{
	}

	public class NSLayoutManager : NSObject
	{
		public CGRect BoundingRectForGlyphRange (NSRange glyphRange, NSTextContainer container)
		{
			return CGRect.Empty;
		}
	}

	public class NSTextView : NSView
	{
		public NSTextStorage TextStorage { get; } = new NSTextStorage ();
		public NSTextContainer TextContainer { get; } = new NSTextContainer ();
		public NSLayoutManager LayoutManager { get; } = new NSLayoutManager ();
	}

	public class NSTableColumn : NSObject
	{
	}

	public class NSTableRowView : NSView
	{
	}

	public class NSTableView : NSControl
	{
		public NSIndexSet SelectedRows { get; private set; } = new NSIndexSet ();

		public void SelectRows (NSIndexSet indexes, bool byExtendingSelection)
		{
			SelectedRows = indexes;
		}
	}

	/// <summary>The table's callbacks, which a source overrides.</summary>
	public class NSTableViewSource : NSObject
	{
		public virtual nint GetRowCount (NSTableView tableView) => 0;
		public virtual NSView GetViewForItem (NSTableView tableView, NSTableColumn tableColumn, nint row) => null;
		public virtual NSTableRowView GetRowView (NSTableView tableView, nint row) => null;
		public virtual nfloat GetRowHeight (NSTableView tableView, nint row) => 17;
		public virtual bool ShouldSelectRow (NSTableView tableView, nint row) => true;
		public virtual void SortDescriptorsChanged (NSTableView tableView, NSSortDescriptor[] oldDescriptors) { }
		public virtual void SelectionDidChange (NSNotification notification) { }
		public virtual void SelectionIsChanging (NSNotification notification) { }
	}
}
