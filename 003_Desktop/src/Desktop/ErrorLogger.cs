using System;

namespace Desktop
{
	/// <summary>
	/// The program's one logger of caught exceptions: each goes to the console.
	/// </summary>
	public class ErrorLogger
	{
		public static ErrorLogger Instance { get; } = new ErrorLogger();

		public void LogException(Exception ex)
		{
			ConsoleLogger.WriteLine(ex.ToString());
		}

		/// <summary>Logs the exception and, unless quiet, tells the user in a sheet on the window.</summary>
		public void LogException(Exception ex, bool quiet, AppKit.NSWindow window, string message, string detail)
		{
			LogException(ex);
			if (!quiet && window != null)
			{
				_ = Alerts.ShowSheetMessageAsync(window, message ?? CloudConnectAppDelegate.ApplicationName, detail ?? ex.Message, AppKit.NSAlertStyle.Warning);
			}
		}
	}
}
