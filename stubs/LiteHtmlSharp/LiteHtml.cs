// Stand-in for the LiteHtmlSharp HTML renderer (its container and its macOS view), which no
// registry serves here. Plain: a page is kept, not laid out or drawn; its document size is the
// view's size, reported to DocumentSizeKnown once the page is loaded.
using System;
using AppKit;
using CoreGraphics;

namespace LiteHtmlSharp
{
	public struct LiteHtmlSize
	{
		public nfloat Width;
		public nfloat Height;

		public LiteHtmlSize (nfloat width, nfloat height)
		{
			Width = width;
			Height = height;
		}
	}

	public struct WebColor
	{
		public byte Red;
		public byte Green;
		public byte Blue;
		public byte Alpha;
	}

	public class Container
	{
		public Func<string, string, string> ImportCssRequest;

		public event Action<LiteHtmlSize> DocumentSizeKnown;
		public event Action<string> AnchorClicked;
		public event Action<string> RenderHtmlRequested;

		/// <summary>The page last loaded.</summary>
		public string Html { get; private set; }

		public LiteHtmlSize Size { get; private set; }

		/// <summary>Asks the view that shows this container to load the page.</summary>
		public void RenderHtml (string html)
		{
			if (RenderHtmlRequested != null) {
				RenderHtmlRequested (html);
			} else {
				Load (html, Size);
			}
		}

		internal void Load (string html, LiteHtmlSize size)
		{
			Html = html;
			Size = size;
			DocumentSizeKnown?.Invoke (size);
		}
	}
}

namespace LiteHtmlSharp.CoreGraphics
{
	public class ImageHolder
	{
		public CGImage Image;
		public CGSize Size;
	}

	public class CGContainer : Container
	{
		public Func<string, ImageHolder> LoadImageCallback;

		public string DefaultFontName { get; set; } = "Helvetica";
		public nfloat DefaultFontSize { get; set; } = 13;
		public WebColor DefaultFontColor { get; set; } = new WebColor { Alpha = 255 };
	}
}

namespace LiteHtmlSharp.Mac
{
	public class LiteHtmlNSView : NSView
	{
		public LiteHtmlNSView (CGRect frame, string masterCss) : base (frame)
		{
			MasterCss = masterCss;
		}

		public string MasterCss { get; }

		public LiteHtmlSharp.CoreGraphics.CGContainer LiteHtmlContainer { get; } = new LiteHtmlSharp.CoreGraphics.CGContainer ();

		public CGRect Viewport { get; private set; }

		public void LoadHtml (string html)
		{
			LiteHtmlContainer.Load (html, new LiteHtmlSize (Frame.Width, Frame.Height));
		}

		public void SetViewport (CGRect viewport)
		{
			Viewport = viewport;
		}
	}
}
