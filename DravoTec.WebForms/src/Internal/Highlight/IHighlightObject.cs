/*
 * A single test of whether an object, given a chart and context data, is highlighted for the
 * supplied HighlightEventArgs.
 */
using DravoTec.WebForms.Internal;
using DravoTec.WebForms.Internal.Highlight;

namespace DravoTec.WebForms.Internal.Highlight {
	public interface IHighlightObject {
		bool IsHighlight(Chart chart, object contextData, HighlightEventArgs args);
	}
}
