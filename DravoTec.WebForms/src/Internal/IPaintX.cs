/*
 * Four paint hooks that each return bool, with IPaintXMethod naming them in the same order. The
 * first three take printing, logX and logY, while PaintRecalc takes only the printing flag and no
 * logX or logY.
 */
using System.Windows.Forms;
using System.Drawing;

namespace DravoTec.WebForms.Internal {
	public enum IPaintXMethod {
		PaintBackground,
		PaintBefore,
		PaintAfter,
		PaintRecalc
	};

	public interface IPaintX {
		bool PaintBackground( IGraphicsEx gx, Rectangle r, bool printing, int logX, int logY );
		bool PaintBefore( IGraphicsEx gx, Rectangle r, bool printing, int logX, int logY );
		bool PaintAfter( IGraphicsEx gx, Rectangle r, bool printing, int logX, int logY );
		bool PaintRecalc( IGraphicsEx gx, Rectangle r, bool printing );
	}
}
