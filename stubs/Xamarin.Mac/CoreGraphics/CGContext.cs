// Stand-in for CoreGraphics drawing (Xamarin.Mac), which these machines lack: a context keeps
// its transform stack and draws nothing.
using System.Collections.Generic;

namespace CoreGraphics
{
	public class CGColor
	{
	}

	public struct CGAffineTransform
	{
		public nfloat xx, yx, xy, yy, x0, y0;

		public CGAffineTransform (nfloat xx, nfloat yx, nfloat xy, nfloat yy, nfloat x0, nfloat y0)
		{
			this.xx = xx; this.yx = yx; this.xy = xy; this.yy = yy; this.x0 = x0; this.y0 = y0;
		}
	}

	public class CGContext
	{
		readonly Stack<CGAffineTransform> states = new Stack<CGAffineTransform> ();
		CGAffineTransform transform = new CGAffineTransform (1, 0, 0, 1, 0, 0);

		public void SetFillColor (CGColor color) { }
		public void SetStrokeColor (CGColor color) { }
		public void SetLineWidth (nfloat w) { }
		public void FillRect (CGRect rect) { }
		public void MoveTo (nfloat x, nfloat y) { }
		public void AddLineToPoint (nfloat x, nfloat y) { }
		public void StrokePath () { }
		public void ConcatCTM (CGAffineTransform t) { transform = t; }
		public void TranslateCTM (nfloat tx, nfloat ty) { transform.x0 += tx; transform.y0 += ty; }
		public void SaveState () { states.Push (transform); }
		public void RestoreState () { transform = states.Pop (); }
	}
}
