using System.Drawing;

namespace DravoTec.WebForms.Internal
{
	/// <summary>
	/// Used by child objects when they want to return to their ambient environment
	/// to check for something like AmbientFont and AmbientColor.
	/// </summary>
	public interface IAmbientDisplay
	{
		/// <summary>
		/// Looks up the colour for one ElementColor entry from the ambient environment, so child
		/// objects need not hold their own.
		/// </summary>
		Color GetElementColor(ElementColor element);
		Font AmbientFont{get;}
		void Repaint();
		/// <summary>
		/// Converts a logical size to physical units; a child measuring in logical units should
		/// pass its value through here before painting.
		/// </summary>
		int LogicalToPhysical(int n);
		/// <summary>
		/// screenCoordinates tells whether location is in screen coordinates or in coordinates
		/// local to the control.
		/// </summary>
		void ShowContextMenu(Point location, IUIObject uiObject, bool screenCoordinates);
		void RecalcLayout();
	}
}
