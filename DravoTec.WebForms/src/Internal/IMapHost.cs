/*
 * Read-only access to image settings, command sets, and interactivity, context-menu and callback
 * flags.
 */
using System.Collections;

namespace DravoTec.WebForms.Internal {
	public interface IMapHost {
		ImageSettings ImageSettings { get; }
		CommandCollection Commands { get; }
		IEnumerable InvisibleCommands { get; }
		IEnumerable ContextMenuCommands { get; }
		bool Interactive { get; }
		bool ContextMenus { get; }
		bool IsCallback { get; }
	}
}
