/*
 * Shows a command menu at a point for a bar and a command, with a command handler and a separate
 * setup handler.
 */
using System.Drawing;

namespace DravoTec.WebForms.Internal {
	public interface ICommandUI {
		void ShowMenu(object objSource, Point pt, ICommandCollection cmdBar, ICommand cmd, CommandEventHandler handler, CommandMenuFlags flags, CommandEventHandler handlerSetup, IUIObject uiObject);
		Font MenuFont { get ; }
		Size MenuCheckSize { get; }
		bool IsClient { get; }
	};
}
