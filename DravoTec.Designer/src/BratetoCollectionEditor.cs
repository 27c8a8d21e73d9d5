/*
 * Collection editor that writes edited items back into a collection of the type given to its
 * constructor. It calls that type's Clear, Add and indexer through reflection, then signals the
 * end of editing and tells the designer the owning component changed.
 */
namespace DravoTec.Designer
{
	using System;
	using System.Reflection;
	using System.ComponentModel;
	using System.ComponentModel.Design;

	public sealed class BratetoCollectionEditor : CollectionEditor
	{
		private Type m_type;
		
		public BratetoCollectionEditor(Type type)
			: base(typeof(System.Collections.CollectionBase))
		{
			m_type = type;
		}

		protected override object SetItems(object editValue, object[] value)
		{
			// The collection is rebuilt from scratch: it is cleared, then each edited item is
			// added in the order the editor returns it.
			MethodInfo clearMethod = m_type.GetMethod("Clear");
			clearMethod.Invoke(editValue, new object[0]);

			MethodInfo setMethod = m_type.GetMethod("Add");
			object[] param = new object[1];

			for (int i = 0; i < value.Length; i++)
			{
				param[0] = value[i];
				setMethod.Invoke(editValue, param);
			}

			// Call EndEdit
			int index = m_type.FullName.LastIndexOf('.');
			// The interface name is built from the namespace of m_type; for example, A.B.Items
			// gives A.B.Internal.ICollectionEditable.
			string editableType = String.Format("{0}.Internal.ICollectionEditable", m_type.FullName.Substring(0, index));
			DesignHelpers.InvokeInterfaceMethod(editValue, editableType, "EndEdit", new object[0]);

			if (Context != null)
			{
				IComponent comp = Context.Instance as IComponent;
				
				if (comp != null)
				{
					// The change notification goes through the component's site, so the component
					// must be sited here.
					IComponentChangeService changeService = (IComponentChangeService)comp.Site.GetService(typeof(IComponentChangeService));

					if (changeService != null)
					{
						changeService.OnComponentChanged(comp, Context.PropertyDescriptor, null, null);
					}
				}
			}

			return editValue;
		}

		protected override Type CreateCollectionItemType() 
		{			
			// The item type offered by the editor is the return type of the collection's indexer
			// getter.
			MethodInfo itemMethod = m_type.GetMethod("get_Item");

			return itemMethod.ReturnType;
		}
	}
}
