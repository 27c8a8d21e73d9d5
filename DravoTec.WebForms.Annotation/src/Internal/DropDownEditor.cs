/*
 * Property-grid editor that edits a value through a ColorDropDownPanel in a drop-down. When there
 * is no component instance, it falls back to the base editor's style and behavior.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
namespace DravoTec.WebForms.Internal // required for editors
{
	public sealed class DropDownEditor : UITypeEditor
	{
		/// <summary>
		/// Returns the value unchanged when there is no context, instance, provider or editor
		/// service, or when BeginEdit declines. Otherwise DropDownControl shows the panel, and the
		/// result is taken from EndEdit after the drop-down has closed.
		/// </summary>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			IWindowsFormsEditorService svc = null;
			ColorDropDownPanel dialog;
			if (context == null || context.Instance == null || provider == null)
				return value;
			svc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			if (svc == null)
				return value;
			dialog = new ColorDropDownPanel((IComponent)context.Instance);
			if (!dialog.BeginEdit(context, svc, value))
				return value;
			dialog.Height = 80;
			dialog.Visible = true;
			svc.DropDownControl(dialog);
			value = dialog.EndEdit(context, value);
			return value;
		}
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			// Offers the drop-down only when an instance is being edited.
			if (context != null && context.Instance != null)
				return UITypeEditorEditStyle.DropDown;
			return base.GetEditStyle(context);
		}
	}
}
