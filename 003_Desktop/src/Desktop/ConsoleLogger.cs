/*
 * Writes console lines prefixed with the current local time; in WriteLineFormat the whole prefixed
 * string becomes the composite format for objs.
 */
using System;

using App.Text;

namespace Desktop
{
	public class ConsoleLogger
	{
		public static void WriteLine(string message)
		{
			Console.WriteLine(DateTime.Now.ToString(StringTable.r()) + message);
		}

		public static void WriteLineFormat(string message, params object[] objs)
		{
			Console.WriteLine(DateTime.Now.ToString(StringTable.r()) + message, objs);
		}
	}
}
