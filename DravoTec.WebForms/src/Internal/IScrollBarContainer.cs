/*
 * Returns a scroll bar by orientation, takes position updates and supplies an owner id.
 */
using System.Windows.Forms;

namespace DravoTec.WebForms.Internal {
	public interface IScrollBarContainer {
		void UpdateScrollPosition(EmbeddedScrollBar scrollBar);
		EmbeddedScrollBar GetScrollBar(bool horizontal);
		string GetOwnerId();
	}
}
