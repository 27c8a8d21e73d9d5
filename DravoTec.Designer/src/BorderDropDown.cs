/*
 * Drop-down list for choosing between a simple border and an image skin. It follows the same Init
 * and GetCurrentValue pattern as the background list and returns a type name only when the choice
 * changed.
 */
namespace DravoTec.Designer
{
	using System;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;
	using System.Design;
	using System.Drawing.Design;
	using System.Drawing;

	internal sealed class BorderDropDown : DropDownHost, IExternalEditor
	{
		public BorderDropDown()
			: base(false)
		{
		}

		#region IExternalEditor Members

		bool IExternalEditor.Init(ITypeDescriptorContext context, IWindowsFormsEditorService edSvc, object value)
		{
			// Any value whose runtime type is not named ImageBorder shows as "Simple Border".
			selectedIndex = listBox.Items.Add(@"Simple Border");
			int imageIndex = listBox.Items.Add(@"Image Skin");

			if (value.GetType().Name == "ImageBorder")
			{
				selectedIndex = imageIndex;
			}
		
			listBox.SelectedIndex = selectedIndex;

			return BeginDropDown(context, edSvc, value);
		}

		object IExternalEditor.GetCurrentValue(ITypeDescriptorContext context, IServiceProvider provider, object previousValue)
		{
			if (selectedIndex == listBox.SelectedIndex)
			{
				return null;
			}

			string typeName = (string)listBox.SelectedItem;

			// The returned names contain "WinForms", which ExternalEditor replaces with the
			// segment for the host application.
			if (typeName == @"Image Skin")
			{
				return "DravoTec.WinForms.Adornments.ImageBorder";
			}
			else
			{
				return "DravoTec.WinForms.Adornments.SimpleBorder";
			}
		}

		#endregion
	}
}
