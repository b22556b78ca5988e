using System.Collections.Generic;
using AppKit;

namespace Windowing
{
	/// <summary>
	/// Holds each shown window until it closes, so nothing collects a window still on screen.
	/// </summary>
	public static class WindowRegistry
	{
		private static readonly List<NSWindow> windows = new List<NSWindow>();

		public static void Register(NSWindow window)
		{
			lock (windows)
			{
				if (windows.Contains(window))
				{
					return;
				}
				windows.Add(window);
			}
			window.WillClose += (sender, e) => { lock (windows) windows.Remove(window); };
		}
	}
}
