/*
 * Drop-down that lists the member names of the enum type of the instance's Gallery property and
 * preselects the current one. The instance's Gallery property is read through reflection,
 * including when the drop-down opens for GalleryAttributes. A changed choice is parsed back into
 * that enum.
 */
namespace DravoTec.Designer
{
	using System;
	using System.Reflection;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;
	using System.Design;
	using System.Drawing.Design;

	internal sealed class GalleryDropDown : DropDownHost, IExternalEditor
	{
		public GalleryDropDown()
			: base(false)
		{
		}

		#region IExternalEditor Members

		bool IExternalEditor.Init(ITypeDescriptorContext context, IWindowsFormsEditorService edSvc, object value)
		{
			object pObj = context.Instance;
			Type pType = pObj.GetType();
			PropertyInfo pInfo = pType.GetProperty("Gallery");
			Type enumType = pInfo.PropertyType;
			string[] enumMembers = Enum.GetNames(enumType);
			string current = pInfo.GetValue(pObj, null).ToString();
			// If the current value matches no member name, no entry is selected.
			selectedIndex = -1;

			foreach (string member in enumMembers)
			{
				int index = listBox.Items.Add(member);

				if (current == member)
				{
					selectedIndex = index;
				}
			}

			listBox.SelectedIndex = selectedIndex;

			return BeginDropDown(context, edSvc, value);
		}

		object IExternalEditor.GetCurrentValue(ITypeDescriptorContext context, IServiceProvider provider, object previousValue)
		{
			if (selectedIndex == listBox.SelectedIndex)
			{
				// This returns null when the selection is the same as at Init.
				return null;
			}

			object pObj = context.Instance;
			Type pType = pObj.GetType();
			PropertyInfo pInfo = pType.GetProperty("Gallery");
			Type enumType = pInfo.PropertyType;

			// The selected name is converted back into a member of the enum type of the Gallery
			// property.
			return Enum.Parse(enumType, listBox.SelectedItem.ToString());
		}

		#endregion
	}
}
