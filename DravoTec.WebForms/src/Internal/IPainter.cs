/*
 * A single Paint call into a rectangle through IGraphicsEx.
 */
using System.Windows.Forms;
using System.Drawing;

namespace DravoTec.WebForms.Internal {
	public interface IPainter {
		void Paint( IGraphicsEx gx, Rectangle r );
	}
}
