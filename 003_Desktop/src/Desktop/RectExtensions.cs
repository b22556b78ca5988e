/*
 * Converts rectangles between CGRect and SeldevelRect; toward SeldevelRect each component is
 * narrowed to float.
 */
using CoreGraphics;

using Seldevel.Common;

namespace Desktop
{
	public static class RectExtensions
	{

		public static SeldevelRect ToSeldevelRect(this CGRect rect)
		{
			return new SeldevelRect((float) rect.X, (float)rect.Y, (float) rect.Width, (float) rect.Height);
		}

		public static CGRect ToCgRect(this SeldevelRect rect)
		{
			return new CGRect(rect.X, rect.Y, rect.Width, rect.Height);
		}

	}
}
