/*
 * Mouse handling for a bar. Down, up and move return bools, while enter, leave, hover and OnCancel
 * return nothing.
 */
using System.Windows.Forms;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms.Internal {
	public interface IDockableBarMouse {
		bool OnMouseDown(MouseEventArgs mouseArgs);
		bool OnMouseUp(MouseEventArgs mouseArgs);
		bool OnMouseMove(MouseEventArgs mouseArgs);
		void OnMouseEnter();
		void OnMouseLeave();
		void OnMouseHover();

		void OnCancel();
	}
}
