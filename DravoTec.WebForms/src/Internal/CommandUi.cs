using System.Drawing;
using System.Windows.Forms;

namespace DravoTec.WebForms.Internal
{
	/// <summary>
	/// The command UI of the server control. Its menus are drawn in the browser by the page
	/// scripts, so showing a menu on the server does nothing; fonts and check sizes for measuring
	/// come from the system.
	/// </summary>
	internal sealed class CommandUi : ICommandUI
	{
		void ICommandUI.ShowMenu(object objSource, Point pt, ICommandCollection cmdBar, ICommand cmd, CommandEventHandler handler, CommandMenuFlags flags, CommandEventHandler handlerSetup, IUIObject uiObject)
		{
		}

		Font ICommandUI.MenuFont
		{
			get { return SystemFonts.MenuFont; }
		}

		Size ICommandUI.MenuCheckSize
		{
			get { return SystemInformation.MenuCheckSize; }
		}

		bool ICommandUI.IsClient
		{
			get { return false; }
		}
	}
}
