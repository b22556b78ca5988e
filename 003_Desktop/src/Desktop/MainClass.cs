using AppKit;

namespace Desktop
{
	static class MainClass
	{
		static void Main(string[] args)
		{
			NSApplication.Init();
			NSApplication.SharedApplication.Delegate = new CloudConnectAppDelegate();
			NSApplication.Main(args);
		}
	}
}
