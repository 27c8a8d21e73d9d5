using System.Windows.Forms;

namespace DravoTec.WebForms.Internal {
	/// <summary>
	/// An extension attaches to a container, and Attach returns false to refuse.
	/// </summary>
	public interface IExtensionX {
		bool Attach(IContainerX container);
		ExtensionInfo ExtensionInfo { get; }
		bool InitializeCommands(CommandCollection commands);
		/// <summary>
		/// Resolves a UI object from parsed string arguments.
		/// </summary>
		IUIObject GetUIObjectFromString(string[] argList);
	};
}
