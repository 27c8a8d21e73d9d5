/*
 * Gathers the drawing attributes of one section, such as the font, grid pen, tick mark and
 * interlace settings. ReadLineInfo fills the grid fields from a line, and Dispose releases the
 * font, text drawer and pen it owns.
 */
using System;
using System.Drawing;
using DravoTec.WebForms;

namespace DravoTec.WebForms.Internal {
	public struct SectionAttributes : IDisposable {
		public Font font;
		public DrawText drawText;
		public Color colorInterlaced;
		public bool showGrid;
		public Pen penGrid;
		public TickMark tickMark;
		public bool major;
		public bool interlaced;
		public bool dashLine;

		public void ReadGridInfo(PaintMarkBase pms, GridLine gridLine, HighlightState highlightState) {
			this.ReadLineInfo(pms, gridLine, gridLine.TickMark, gridLine.Visible, highlightState);
		}

		public void ReadLineInfo(PaintMarkBase pms, Line line, TickMark tick, bool visible, HighlightState highlightState) {
			this.tickMark = tick;
			this.showGrid = visible;
			this.penGrid = pms.CreatePenWithDimming(line, highlightState);
			// Dashes are only flagged in 2D: with Show3D set, dashLine stays false; otherwise it
			// follows whether the pen is non-solid.
			this.dashLine = pms.IsFlag(AttributesFlags.Show3D) ? false : !DrawingHelper.IsSolidPen(this.penGrid);
		}

		/// <summary>
		/// Each field is nulled after disposing, so calling Dispose again on the same value does
		/// nothing.
		/// </summary>
		public void Dispose() {
			if (font != null) {
				font.Dispose();
				font = null;
			}
			if (drawText != null) {
				drawText.Dispose();
				drawText = null;
			}
			if (penGrid != null) {
				penGrid.Dispose();
				penGrid = null;
			}
		}
	}
}
