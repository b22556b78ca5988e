// Stand-in for CoreAnimation (Xamarin.Mac), which these machines lack: layers draw nothing.
using CoreGraphics;

namespace CoreAnimation
{
	public class CALayer
	{
		public void RenderInContext (CGContext ctx)
		{
		}
	}
}
