// Stand-in for AppKit's save and open panels (Xamarin.Mac), which these machines lack. The save
// panel answers OK with the suggested name in the working folder unless a test preset an answer
// in NSApplication.PresetAnswers; the open panel cancels unless a test preset its files.
using System;
using System.IO;
using System.Linq;
using Foundation;

namespace AppKit
{
	public class NSSavePanel : NSPanel
	{
		public string[] AllowedFileTypes { get; set; }
		public bool AllowsOtherFileTypes { get; set; }
		public string NameFieldStringValue { get; set; } = "";
		public string Directory { get; set; }
		public NSUrl Url { get; protected set; }

		public nint RunModal ()
		{
			nint response = NSApplication.Answer ((nint)(long)NSModalResponse.OK) ?? (nint)(long)NSModalResponse.OK;
			if (response == (nint)(long)NSModalResponse.OK) {
				string name = NameFieldStringValue;
				// As the real panel does, a name without an allowed extension gets the first one.
				if (AllowedFileTypes?.Length > 0 && !AllowedFileTypes.Any (t => name.EndsWith ("." + t, StringComparison.OrdinalIgnoreCase))) {
					name += "." + AllowedFileTypes [0];
				}
				Url = NSUrl.FromFilename (Path.Combine (Directory ?? Environment.CurrentDirectory, name));
			}
			return response;
		}
	}

	public class NSOpenPanel : NSSavePanel
	{
		/// <summary>Files a test presets for the next open panel to choose.</summary>
		public static string[] PresetFiles;

		public bool CanChooseDirectories { get; set; }
		public bool CanChooseFiles { get; set; }
		public bool AllowsMultipleSelection { get; set; }
		public NSUrl[] Urls { get; private set; } = new NSUrl[0];

		public nint RunModal (string[] types)
		{
			string[] files = PresetFiles;
			PresetFiles = null;
			if (files == null || files.Length == 0) {
				return (nint)(long)NSModalResponse.Cancel;
			}
			Urls = files.Take (AllowsMultipleSelection ? files.Length : 1).Select (NSUrl.FromFilename).ToArray ();
			Url = Urls [0];
			return (nint)(long)NSModalResponse.OK;
		}
	}
}
