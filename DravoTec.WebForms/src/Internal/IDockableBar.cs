/*
 * A hit-testable bar placed in an IFrame. It handles BarEvent codes, recomputes layout from
 * BarLayoutEventArgs, and has PaintTest alongside Paint, which takes PaintInfo by reference. Dock
 * area, size, border, visibility and z-order are settable.
 */
using System.Windows.Forms;

using DravoTec.WebForms;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms.Internal {
	public interface IDockableBar : IHitTest {
		int BarEvent(BarEvent eventId, object eventParam);
		void RecalcLayout(BarLayoutEventArgs layoutArgs);
		bool PaintTest(PaintBar paintBar);
		bool Paint(PaintBar paintBar, ref PaintInfo paintInfo);
		void AddToFrame(IFrame frame);
		object Control { get; }
		DockArea Dock { get; set; }
		bool Visible { get; set; }
		int Width { get; set; }
		int Height { get; set; }
		DockBorder Border { get; set; }
		int ExternalGap { get; }
		int ZOrder { get; set; }
		IFrame Frame { get; }
	}
}
