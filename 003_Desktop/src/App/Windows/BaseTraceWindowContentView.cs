using AppKit;

namespace App.Windows
{
	public class BaseTraceWindowContentView : NSView
	{
	}
}
