/*
 * Contract for the highlight coordinator. Mouse move, hover, enter and leave calls each receive
 * the IHighlightSource involved. HighlightItem and ClearHighlight take a sender, and subscribers
 * get HighlightEventHandler callbacks through Highlighted. GetState and CanHighlight repeat the
 * signatures of IHighlightResolver, which Resolver exposes. Lock takes a signed increment and
 * returns an int.
 */
using System.Windows.Forms;

using DravoTec.WebForms;
using DravoTec.WebForms.Internal;
using DravoTec.WebForms.Internal.Highlight;

namespace DravoTec.WebForms.Internal.Highlight {
	public interface IHighlightManager {
		bool Enabled { get; }
		void OnMouseMove(int x, int y, IHighlightSource source);
		void OnMouseHover(object ctrl, IHighlightSource source);
		void OnMouseLeave(IHighlightSource source);
		void OnMouseEnter(IHighlightSource source);
		void HighlightItem(object sender, HighlightEventArgs args);
		void Ignore(IHighlightSource source);
		void ClearHighlight(object sender);
		int Lock(int increment);
		void ApplyHighlight(AttributesBase result);
		IUIObject GetUIObject(HighlightEventArgs args);
		void GenerateEvent(HighlightEvent highlightEvent, IUIObject uiObject);
		HighlightModes Mode { get; }
		event HighlightEventHandler Highlighted;
		HighlightState GetState(HighlightType itemType, object item);
		Highlightable CanHighlight(HighlightType itemType, object item);
		IHighlightResolver Resolver { get; }
		void ShowHighlightedObject(IHitTestElement context, MouseButtons button);
	};
}
