/*
 * Drop-down list that lets the designer switch a background between solid, gradient and image
 * kinds. Init preselects the entry whose kind matches the runtime type name of the current value.
 * GetCurrentValue turns a changed choice into a full type name, which ExternalEditor then
 * instantiates.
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

	internal sealed class BackgroundDropDown : DropDownHost, IExternalEditor
	{
		public BackgroundDropDown()
			: base(false)
		{
		}

		#region IExternalEditor Members

		bool IExternalEditor.Init(ITypeDescriptorContext context, IWindowsFormsEditorService edSvc, object value)
		{
			// "Solid Color" is the fallback selection. The value must not be null, because its
			// runtime type name is read below.
			selectedIndex = listBox.Items.Add(@"Solid Color");
			int index = listBox.Items.Add(@"Gradient");

			if (value.GetType().Name == "GradientBackground")
			{
				selectedIndex = index;
			}

			index = listBox.Items.Add(@"Image");

			if (value.GetType().Name == "ImageBackground")
			{
				selectedIndex = index;
			}

			listBox.SelectedIndex = selectedIndex;

			return BeginDropDown(context, edSvc, value);
		}

		object IExternalEditor.GetCurrentValue(ITypeDescriptorContext context, IServiceProvider provider, object previousValue)
		{
			// An unchanged selection yields null, which ExternalEditor treats as keeping the
			// existing background object.
			if (selectedIndex == listBox.SelectedIndex)
			{
				return null;
			}

			string selected = (string)listBox.SelectedItem;

			if (selected == @"Image")
			{
				return "DravoTec.WinForms.Adornments.ImageBackground";
			}
			else if (selected == @"Gradient")
			{
				return "DravoTec.WinForms.Adornments.GradientBackground";
			}
			else
			{
				return "DravoTec.WinForms.Adornments.SolidBackground";
			}
		}

		#endregion
	}
}
