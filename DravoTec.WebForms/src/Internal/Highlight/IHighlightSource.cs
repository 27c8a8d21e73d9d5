/*
 * A hit test for highlighting at a mouse point on a chart, plus ResetMouse.
 */
using System.Drawing;
using DravoTec.WebForms.Internal;
using DravoTec.WebForms.Internal.Highlight;


namespace DravoTec.WebForms.Internal.Highlight {
	public interface IHighlightSource {
		bool IsHighlight(Chart chart, Point ptMouse, HighlightEventArgs args);
		void ResetMouse();
	}
}
