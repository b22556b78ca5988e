using AppKit;
using CoreGraphics;

namespace App.Windows
{
	/// <summary>A trace window's content: the grid above the time graph, and the time slider.</summary>
	public class BaseTraceWindowContentView : NSView
	{
		public BaseTraceWindowContentView(CGRect frame) : base(frame)
		{
			TraceGrid = new TraceGridView { Frame = new CGRect(0, 0, frame.Width, frame.Height / 2) };
			TimeGraphHolder = new NSView(new CGRect(0, frame.Height / 2, frame.Width, frame.Height / 2 - 24));
			TimeSliderView = new TimeSliderView { Frame = new CGRect(0, frame.Height - 24, frame.Width, 24), Hidden = true };
			AddSubview(TraceGrid);
			AddSubview(TimeGraphHolder);
			AddSubview(TimeSliderView);
			TimeGraphSplitterSize = (float)TraceGrid.Frame.Height;
		}

		public TraceGridView TraceGrid { get; }
		public NSView TimeGraphHolder { get; }
		public TimeSliderView TimeSliderView { get; }

		/// <summary>Where the splitter between grid and time graph stands.</summary>
		public float TimeGraphSplitterSize { get; set; }

		/// <summary>Where the splitter goes back to when the time graph is shown again.</summary>
		public float HiddenTimeGraphSplitterSize { get; set; }
	}

	/// <summary>The trace grid's view, with a bar for notices above the rows.</summary>
	public class TraceGridView : NSView
	{
		public string NoticeText { get; private set; }
		public bool IsNoticeBarVisible { get; private set; }

		public void ShowNoticeBar(string text)
		{
			NoticeText = text;
			IsNoticeBarVisible = true;
		}

		public void HideNoticeBar()
		{
			IsNoticeBarVisible = false;
		}
	}

	public class FormattedSlider : NSSlider
	{
		/// <summary>False while the program moves the slider, so its action leaves the graph alone.</summary>
		public bool UpdateView { get; set; } = true;

		/// <summary>Set while the slider waits for a reset to the live end.</summary>
		public bool ResetPending { get; set; }
	}

	public class TimeSliderView : NSView
	{
		public TimeSliderView()
		{
			AddSubview(Slider);
		}

		public FormattedSlider Slider { get; } = new FormattedSlider();
	}
}
