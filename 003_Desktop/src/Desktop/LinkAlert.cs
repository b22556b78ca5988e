using System.Threading.Tasks;
using AppKit;
using CoreGraphics;

namespace Desktop
{
	/// <summary>An alert that shows a link in a field the user can select and copy.</summary>
	public static class LinkAlert
	{
		public class Result
		{
			public bool Accepted;
		}

		public static Task<Result> ShowAsync (string title, string message, string acceptButton, string cancelButton, string link)
		{
			var alert = NSAlert.WithMessage (title, acceptButton, cancelButton, null, message);
			alert.AccessoryView = new NSTextField (new CGRect (0, 0, 300, 22)) { StringValue = link ?? string.Empty };
			// WithMessage's default (first) button answers 1.
			return Task.FromResult (new Result { Accepted = alert.RunModal () == 1 });
		}
	}
}
