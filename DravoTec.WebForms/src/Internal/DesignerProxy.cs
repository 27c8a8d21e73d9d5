/*
 * Implements IExternalDesigner over an object of any type by forwarding each member by name with
 * InvokeMember against the object's runtime type and casting the result. Lookups happen on every
 * call; a member missing on the wrapped object surfaces as a reflection exception, and a result of
 * another type as an InvalidCastException.
 */
using System.ComponentModel;
using System.Reflection;
using System.Collections;
using System.ComponentModel.Design;

namespace DravoTec.WebForms.Internal
{
    internal sealed class DesignerProxy : IExternalDesigner
    {
        public DesignerProxy(object utilUI)
        {
            _utilUI=utilUI;
        }

	    DesignerVerbCollection IExternalDesigner.Verbs
	    {
	    	get {return (DesignerVerbCollection) _utilUI.GetType().InvokeMember("Verbs", 
		    BindingFlags.GetProperty, null, _utilUI, null);}
	    }

        IComponent IExternalDesigner.Component
	    {
			get {return (IComponent) _utilUI.GetType().InvokeMember("Component", 
		    BindingFlags.GetProperty, null, _utilUI, null);}
            set {_utilUI.GetType().InvokeMember("Component", 
                BindingFlags.SetProperty, null, _utilUI, new object[] {value});}
	    }

        ComponentDesigner IExternalDesigner.Designer
	    {
			get {return (ComponentDesigner) _utilUI.GetType().InvokeMember("Designer", 
		    BindingFlags.GetProperty, null, _utilUI, null);}
            set {_utilUI.GetType().InvokeMember("Designer", 
                BindingFlags.SetProperty, null, _utilUI, new object[] {value});}
	    }
        
	    /// <summary>
	    /// The selection list is passed straight through as the single argument.
	    /// </summary>
	    DesignerActionListCollection IExternalDesigner.GetActionLists(IList selection)
        {
            return (DesignerActionListCollection) _utilUI.GetType().InvokeMember("GetActionLists", 
                BindingFlags.InvokeMethod, null, _utilUI, 
                new object[] {selection});
        }

        void IExternalDesigner.RefreshActionList()
        {
            // An empty argument array matches a parameterless RefreshActionList method.
            _utilUI.GetType().InvokeMember("RefreshActionList", 
                BindingFlags.InvokeMethod, null, _utilUI, new object[] {});
        }

        private object _utilUI;
    }
}
