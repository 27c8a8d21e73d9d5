/*
 * Drop-down offering a fixed list of palette names, which are plain strings with "Default" first.
 * Init preselects the entry equal to the current value, and GetCurrentValue hands back either the
 * new name or the previous value.
 */
namespace DravoTec.Designer
{
	using System;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;
	using System.Design;
	using System.Drawing.Design;

	internal sealed class PaletteDropDown : DropDownHost, IExternalEditor
	{
		public PaletteDropDown()
			: base(true)
		{
		}

		#region IExternalEditor Members

		bool IExternalEditor.Init(ITypeDescriptorContext context, IWindowsFormsEditorService edSvc, object value)
		{
			// The list is built unsorted so that items stay in the order added and "Default" stays
			// at index 0.
			listBox.Sorted = false;

			ListBox.ObjectCollection lboc = listBox.Items;
			lboc.Add("Default");
			lboc.Add("DravoTec6.DravoTec6");
			lboc.Add("DravoTec6.EarthTones");
			lboc.Add("DravoTec6.ModernBusiness");
			lboc.Add("DravoTec6.Alternate");
			lboc.Add("Nature.Sky");
			lboc.Add("Mesa.Mesa");
			lboc.Add("Nature.Adventure");
			lboc.Add("HighContrast.HighContrast");
			lboc.Add("DarkPastels.Pastels");
			lboc.Add("DarkPastels.AltPastels");
			lboc.Add("DravoTec5.DravoTec5");
			lboc.Add("Schemes.Colorful");
			lboc.Add("Schemes.Classic");
			lboc.Add("Schemes.Professional");
			lboc.Add("Schemes2.Autumn");
			lboc.Add("Schemes2.Oceanica");
		    lboc.Add("Schemes2.Brown Sugar");
			lboc.Add("Schemes2.Slate");
			lboc.Add("Schemes3.Sand & Sky");
			lboc.Add("Schemes3.Rainy Day");
			lboc.Add("Schemes3.Snowy Pine");
			lboc.Add("Schemes3.Lilacs in Mist");
			lboc.Add("Schemes4.Mocha");
			lboc.Add("Schemes4.Black & Blue 1");

			// If the current value matches no entry, "Default" is preselected. Matching is exact
			// and case-sensitive, and the value must be a string or null.
			selectedIndex = 0;
			int count = lboc.Count;

			for (int i = 0; i < count; i ++)
			{
				if (((string) lboc[i]) == ((string) value))
				{
					selectedIndex = i;

					break;
				}
			}

			listBox.SelectedIndex = selectedIndex;
			Height = 160;

			return BeginDropDown(context, edSvc, value);
		}

		object IExternalEditor.GetCurrentValue(ITypeDescriptorContext context, IServiceProvider provider, object previousValue)
		{
			if (selectedIndex == listBox.SelectedIndex)
			{
				// When the selection is unchanged, the previous value is returned as is, so the
				// property keeps its setting.
				return previousValue;
			}

			return (string) listBox.SelectedItem;
		}
		#endregion
	}
}
