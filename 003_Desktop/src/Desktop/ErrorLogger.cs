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
	}
}
