/*
 * Answers highlight state and eligibility for an item type and item. It also takes key presses
 * with a down flag through OnKey and builds HighlightingEventArgs.
 */
using System.Windows.Forms;

using DravoTec.WebForms;
using DravoTec.WebForms.Internal;
using DravoTec.WebForms.Internal.Highlight;

namespace DravoTec.WebForms.Internal.Highlight {
	public interface IHighlightResolver {
		HighlightState GetState(HighlightType itemType, object item);
		Highlightable CanHighlight(HighlightType itemType, object item);
		bool OnKey(bool down, KeyEventArgs args);
		HighlightingEventArgs GetHighlightingEventArgs();
	};
}
