using System.IO;
using AppKit;

namespace App.Windows
{
	/// <summary>
	/// The view controller of a page host: the page's resources (style sheets, images) are files
	/// in its resource folder.
	/// </summary>
	public class HtmlViewController : NSViewController
	{
		private readonly string resourceFolder;

		public HtmlViewController (string resourceFolder)
		{
			this.resourceFolder = resourceFolder;
		}

		public string GetResourceCoordinate (string uri)
		{
			return Path.GetFullPath (Path.Combine (resourceFolder, uri));
		}

		public Stream GetData (string urn)
		{
			return File.OpenRead (GetResourceCoordinate (urn));
		}
	}
}
