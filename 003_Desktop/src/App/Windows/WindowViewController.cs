using System.Collections.Generic;
using AppKit;

namespace App.Windows
{
	public class WindowViewController : NSViewController
	{
		public WindowViewController(BaseTraceWindowContentView contentView)
		{
			View = contentView;
			SplitView = new TraceSplitView(contentView);
		}

		public TraceSplitView SplitView { get; }

		/// <summary>The splitter position as last laid out, kept for the next window.</summary>
		public float SavedSplitterSize { get; private set; }

		public void SaveLayout()
		{
			SavedSplitterSize = ((BaseTraceWindowContentView)View).TimeGraphSplitterSize;
		}
	}

	/// <summary>Splits the grid from the time graph panes below it.</summary>
	public class TraceSplitView
	{
		private readonly List<NSViewController> timeGraphControllers = new List<NSViewController>();
		private readonly BaseTraceWindowContentView contentView;

		public TraceSplitView(BaseTraceWindowContentView contentView)
		{
			this.contentView = contentView;
			timeGraphControllers.Add(new NSViewController { View = contentView.TimeGraphHolder });
		}

		/// <summary>The time graph panes' controllers.</summary>
		public IEnumerable<NSViewController> GetTimeGraphControllers() => timeGraphControllers;

		/// <summary>Gives the grid the room the time slider leaves.</summary>
		public void RefreshLayout()
		{
			var frame = contentView.TimeGraphHolder.Frame;
			frame.Height = contentView.Frame.Height - frame.Y - (contentView.TimeSliderView.Hidden ? 0 : contentView.TimeSliderView.Frame.Height);
			contentView.TimeGraphHolder.Frame = frame;
		}
	}
}
