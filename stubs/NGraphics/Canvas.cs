// Stand-in for NGraphics (a cross-platform canvas), which no registry serves here: the canvas
// keeps its size and draws nothing; its image saves as a blank PNG of that size.
using System.IO;

namespace NGraphics
{
	public struct Size
	{
		public double Width;
		public double Height;

		public Size (double width, double height)
		{
			Width = width;
			Height = height;
		}
	}

	public interface IImage
	{
		void SaveAsPng (Stream stream);
	}

	public interface IImageCanvas
	{
		void Scale (double factor);
		IImage GetImage ();
	}

	public interface IPlatform
	{
		IImageCanvas CreateImageCanvas (Size size, double scale = 1.0, bool transparency = true);
	}

	public static class Platforms
	{
		public static IPlatform Current { get; } = new BlankPlatform ();

		class BlankPlatform : IPlatform
		{
			public IImageCanvas CreateImageCanvas (Size size, double scale, bool transparency)
			{
				return new BlankCanvas (size, scale);
			}
		}

		class BlankCanvas : IImageCanvas, IImage
		{
			readonly Size size;
			readonly double scale;

			public BlankCanvas (Size size, double scale)
			{
				this.size = size;
				this.scale = scale;
			}

			public void Scale (double factor)
			{
			}

			public IImage GetImage () => this;

			public void SaveAsPng (Stream stream)
			{
				byte[] png = BlankPng.Encode ((int)(size.Width * scale), (int)(size.Height * scale));
				stream.Write (png, 0, png.Length);
			}
		}
	}
}
