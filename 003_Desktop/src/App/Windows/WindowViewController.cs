using AppKit;

namespace App.Windows
{
	public class WindowViewController : NSViewController
	{
	}
}
