using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections;


namespace DravoTec.WebForms.Internal
{
	/// <summary>
	/// Lets a separate designer supply verbs and action lists for a component.
	/// </summary>
	public interface IExternalDesigner
	{
		DesignerVerbCollection Verbs { get; }
		IComponent Component { get; set; } 
		ComponentDesigner Designer {get; set;}
		DesignerActionListCollection GetActionLists(IList baseList);		
		/// <summary>
		/// Rebuilds the action list after the component changes.
		/// </summary>
		void RefreshActionList();
	}
}
