/*
 * Reports the control, and the rectangle within it, where a UI object is painted.
 */
using System.Drawing;

namespace DravoTec.WebForms.Internal
{
	public interface IUIObjPaint
	{
		void GetPaintLocation(out object control,out Rectangle r);
	}
}
