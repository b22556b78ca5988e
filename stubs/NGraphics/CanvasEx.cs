// Part of the NGraphics stand-in (see Canvas.cs): the canvas extension the alert mail calls.
namespace NGraphics
{
	public static class CanvasEx
	{
		public static void Scale (this IImageCanvas canvas, double factor)
		{
			canvas.Scale (factor);
		}
	}
}
