/*
 * Draws a border in pieces: corners at a point and edges over a rectangle, each sized per
 * alignment.
 */
using System.Drawing;

namespace DravoTec.WebForms.Internal
{
	public interface IBorderPainter
	{
		void DrawCorner(Graphics g, Point location, ContentAlignment alignment);
		void DrawMiddle(Graphics g, Rectangle target, ContentAlignment alignment);
		Size GetSize(ContentAlignment alignment);
	}
}
