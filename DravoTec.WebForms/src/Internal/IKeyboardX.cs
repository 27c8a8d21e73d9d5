/*
 * Key and focus handlers that return bool; IKeyboardXMethod names the same three methods in the
 * same order.
 */
namespace DravoTec.WebForms.Internal
{
	using System.Windows.Forms;

	public enum IKeyboardXMethod {
		KeyDown,
		KeyUp,
		SetFocus,
	};

	public interface IKeyboardX {
		bool KeyDown(KeyEventArgs e );
		bool KeyUp(KeyEventArgs e );
		bool SetFocus(bool focus);
	}

} // DravoTec.WebForms.Internal
