/*
 * Mouse down, up and move handlers that return bool; IMouseXMethod lists them in the same order.
 */
namespace DravoTec.WebForms.Internal {
	using System.Windows.Forms;

	public enum IMouseXMethod {
		MouseDown,
		MouseUp,
		MouseMove,
	};

	public interface IMouseX {
		bool MouseDown(MouseEventArgs e );
		bool MouseUp(MouseEventArgs e );
		bool MouseMove(MouseEventArgs e );
	}

}
