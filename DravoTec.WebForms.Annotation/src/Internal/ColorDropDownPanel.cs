using System.ComponentModel;
using System.Web.UI;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace DravoTec.WebForms.Internal
{
	/// <summary>
	/// The drop-down list of DropDownEditor: the IDs of the charts on the design surface of the
	/// edited component, one of which the extension is linked to.
	/// </summary>
	internal sealed class ColorDropDownPanel : ListBox
	{
		private readonly IComponent component;
		private IWindowsFormsEditorService service;

		public ColorDropDownPanel(IComponent component)
		{
			this.component = component;
			this.BorderStyle = BorderStyle.None;
			// A click picks the ID and closes the drop-down.
			this.Click += delegate
			{
				if (this.service != null)
					this.service.CloseDropDown();
			};
		}

		/// <summary>
		/// Fills the list and selects the current value; false when there is no chart to choose.
		/// </summary>
		public bool BeginEdit(ITypeDescriptorContext context, IWindowsFormsEditorService svc, object value)
		{
			this.service = svc;
			this.Items.Clear();
			if (this.component.Site == null || this.component.Site.Container == null)
				return false;
			foreach (IComponent item in this.component.Site.Container.Components)
			{
				Chart chart = item as Chart;
				if (chart != null)
					this.Items.Add(string.IsNullOrEmpty(chart.ID) ? item.Site.Name : chart.ID);
			}
			if (this.Items.Count == 0)
				return false;
			this.SelectedItem = value as string;
			return true;
		}

		public object EndEdit(ITypeDescriptorContext context, object value)
		{
			this.service = null;
			return this.SelectedItem != null ? this.SelectedItem : value;
		}
	}
}
