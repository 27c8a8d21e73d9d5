namespace DravoTec.Designer
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Reflection;

	[AttributeUsage(AttributeTargets.Property)]
	public sealed class NoDocCollectionAttribute : System.Attribute
	{
		public NoDocCollectionAttribute()
		{
		}
	}
}
namespace DravoTec.Designer
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Reflection;
	using DravoTec.WebForms.Internal;

	internal sealed class ReflectiveExternalDesigner : IExternalDesigner
	{
		// FIELDS
		private object target;
		// CONSTRUCTORS
		public ReflectiveExternalDesigner(object designer)
		{
			target = designer;
		}
		// PROPERTIES
		DesignerVerbCollection IExternalDesigner.Verbs
		{
			get
			{
				return (DesignerVerbCollection)target.GetType().InvokeMember("Verbs", BindingFlags.GetProperty, null, target, null);
			}
		}

		// METHODS
		DesignerActionListCollection IExternalDesigner.GetActionLists(IList controlGroups)
		{
			return (DesignerActionListCollection)target.GetType().InvokeMember("GetActionLists", BindingFlags.InvokeMethod, null, target, new object[] { controlGroups });
		}

		void IExternalDesigner.RefreshActionList()
		{
			target.GetType().InvokeMember("RefreshActionList", BindingFlags.InvokeMethod, null, target, new object[] { });
		}

		IComponent IExternalDesigner.Component
		{
			get
			{
				return (IComponent)target.GetType().InvokeMember("Component", BindingFlags.GetProperty, null, target, null);
			}
			set
			{
				target.GetType().InvokeMember("Component", BindingFlags.SetProperty, null, target, new object[] { value });
			}
		}
		ComponentDesigner IExternalDesigner.Designer
		{
			get
			{
				return (ComponentDesigner)target.GetType().InvokeMember("Designer", BindingFlags.GetProperty, null, target, null);
			}
			set
			{
				target.GetType().InvokeMember("Designer", BindingFlags.SetProperty, null, target, new object[] { value });
			}
		}
	}
}
