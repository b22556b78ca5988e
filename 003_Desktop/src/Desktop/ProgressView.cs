/*
 * A fixed 300 by 20 point view holding a determinate progress bar that runs from 0 to 100.
 * SetProgress can be called from any thread, because it queues the update on the main thread.
 */
using AppKit;
using CoreGraphics;

namespace Desktop
{
	public class ProgressView : NSView
	{
		NSProgressIndicator progressIndicator;

		public override bool IsFlipped {
			get {
				return true;
			}
		}

		public ProgressView ()
		{
			Frame = new CGRect (0, 0, 300, 20);

			progressIndicator = new NSProgressIndicator () {
				Indeterminate = false,
				MinValue = 0,
				MaxValue = 100,
			};
			progressIndicator.Frame = Frame;
			AddSubview (progressIndicator);
		}

		public void SetProgress (float value)
		{
			BeginInvokeOnMainThread (() => {
				progressIndicator.DoubleValue = value;
			});
		}
	}
}
