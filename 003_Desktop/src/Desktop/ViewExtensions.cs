using System;
using AppKit;
using CoreGraphics;

namespace Desktop
{
	public static class ViewExtensions
	{
		public static void RequestRedraw (this NSView view)
		{
			if (view != null) {
				view.NeedsDisplay = true;
			}
		}

		public static void ResizeToText (this NSTextView textView)
		{
			// Measures the glyphs of the whole text in the container.
			CGRect size = textView.LayoutManager.BoundingRectForGlyphRange (
				new Foundation.NSRange (0, textView.TextStorage.Value.Length), textView.TextContainer
			);

			// Adding the origin to the size keeps the text's offset inside the frame, so nothing
			// at the top or left gets clipped.
			textView.SetFrameSize (new CGSize (size.Width + size.X, size.Height + size.Y));
		}

		/// <summary>
		/// Are we a descendant view of the specified parent view.
		/// </summary>
		public static bool IsWithinAncestors (this NSView view, NSView parent, int maxDepth = 5)
		{
			if (view == null || parent == null) {
				return false;
			}

			NSView super = view;
			for (int i = 0; i < maxDepth; i++) {
				if (super == null) {
					break;
				}
				if (super == parent) {
					return true;
				}
				super = super.Superview;
			}

			return false;
		}

		/// <summary>
		/// Resizes the specified NSButton to fit within its title.
		/// </summary>
		public static void FitButtonWidth (this NSButton button, nfloat height)
		{
			// A width of 10000 leaves the width effectively unbounded so the title is measured on
			// one line.
			CGSize size = button.SizeThatFits (new CGSize (10000, height));
			// Adds 10 points of padding to the measured width; the height is always the given
			// value.
			button.SetFrameSize (new CGSize (size.Width + 10, height));
		}

		/// <summary>
		/// Unselect all rows in the specified table view.
		/// </summary>
		public static void ClearSelection (this NSTableView tableView)
		{
			tableView.SelectRows (new Foundation.NSIndexSet (), false);
		}
	}
}
