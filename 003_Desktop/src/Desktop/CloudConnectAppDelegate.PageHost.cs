using AppKit;
using Sessions;

namespace Desktop
{
	public partial class CloudConnectAppDelegate
	{
		/// <summary>The page session the Cloud Connect page host works in; none after a page reset.</summary>
		public static PageSession ActiveContext { get; private set; }

		/// <summary>The window that holds the Cloud Connect page host, once one is opened.</summary>
		public NSWindow CloudConnectWindow { get; set; }

		public static void SetActiveContext (PageSession context)
		{
			ActiveContext = context;
		}

		public void ShowCloudConnectWindow ()
		{
			CloudConnectWindow?.MakeKeyAndOrderFront (this);
		}
	}
}
