using Desktop;

namespace Lifecycle
{
	public static class AppState
	{
		/// <summary>The program is ready once its launch has created the engine.</summary>
		public static bool IsReady ()
		{
			return CloudConnectAppDelegate.PingServer != null;
		}
	}
}
