using AppKit;

namespace App.Windows
{
	public class WindowDelegate : NSWindowDelegate
	{
	}
}
