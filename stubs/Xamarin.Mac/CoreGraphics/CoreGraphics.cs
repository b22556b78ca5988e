// Stand-in for CoreGraphics (Xamarin.Mac), which these machines lack: geometry values, and no
// screen to take images from.
namespace CoreGraphics
{
	public struct CGSize
	{
		public nfloat Width;
		public nfloat Height;

		public CGSize (nfloat width, nfloat height)
		{
			Width = width;
			Height = height;
		}
	}

	public struct CGPoint
	{
		public nfloat X;
		public nfloat Y;

		public CGPoint (nfloat x, nfloat y)
		{
			X = x;
			Y = y;
		}
	}

	public struct CGRect
	{
		public static readonly CGRect Empty = new CGRect ();

		public nfloat X;
		public nfloat Y;
		public nfloat Width;
		public nfloat Height;

		public CGRect (nfloat x, nfloat y, nfloat width, nfloat height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}

		public CGRect (CGPoint location, CGSize size) : this (location.X, location.Y, size.Width, size.Height)
		{
		}

		public CGSize Size => new CGSize (Width, Height);
		public CGPoint Location => new CGPoint (X, Y);
		public nfloat Bottom => Y + Height;

		public void Inflate (nfloat x, nfloat y)
		{
			X -= x;
			Y -= y;
			Width += 2 * x;
			Height += 2 * y;
		}
	}

	public class CGImage
	{
		/// <summary>
		/// There is no window server to read pixels from, so no image can be made: null, as the
		/// real call answers when it cannot capture.
		/// </summary>
		public static CGImage ScreenImage (int windownumber, CGRect bounds)
		{
			return null;
		}
	}
}
