/*
 * Writes text to a pasteboard by declaring the one type in _types and then setting the string
 * under it; CopyToClipboard ignores null and uses the general pasteboard.
 */
using AppKit;

using App.Text;

namespace Desktop
{
	public static class ClipboardHelper
	{
		private static string[] _types = new string[] { StringTable.aB() };

		public static void CopyToClipboard(string text)
		{
			if (text != null)
			{
				SetClipboardString(NSPasteboard.GeneralPasteboard, text);
			}
		}

		public static void SetClipboardString(this NSPasteboard copyTo, string text)
		{
			copyTo.DeclareTypes(_types, null);
			copyTo.SetStringForType(text, _types[0]);
		}
	}
}
