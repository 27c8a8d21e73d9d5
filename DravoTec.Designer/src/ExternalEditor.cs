/*
 * Property-grid editor that opens a list drop-down chosen by the name of the edited property. Each
 * drop-down implements IExternalEditor. EditValue calls Init, shows the control until a selection
 * closes it, then asks GetCurrentValue for the result. For borders and backgrounds that result is
 * a type name, which is rewritten for the host application, resolved and constructed into a new
 * object. DropDownHost supplies the shared list, the close-on-select behaviour and the remembered
 * initial index.
 */
namespace DravoTec.Designer
{
	using System;
	using System.Reflection;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;
	using System.Design;
	using System.Drawing.Design;
	using System.Drawing;
	using Microsoft.Win32;

	public sealed class ExternalEditor : UITypeEditor
	{
		public ExternalEditor()
			: base()
		{
		}

		private IExternalEditor GetExternalEditor(object value)
		{
			return value as IExternalEditor;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value)
		{
			System.ComponentModel.PropertyDescriptor propDesc = null;

			// Editing only takes place with an instance and an editor service; otherwise the value
			// comes back unchanged.
			if (context != null && context.Instance != null && provider != null)
			{
				IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

				if (edSvc != null)
				{
					propDesc = context.PropertyDescriptor;

					Control control = null;
					IExternalEditor editor = null;

					object eo = null;

					string propName = propDesc.Name;

					// Property names not listed here fall through to the base editor, which
					// returns the value untouched.
					switch (propName)
					{
						case "Border":
							control = new BorderDropDown();
							break;
						case "Background":
							control = new BackgroundDropDown();
							break;
						case "Gallery":
						case "GalleryAttributes":
							control = new GalleryDropDown();
							break;
						case "Palette":
							control = new PaletteDropDown();
							break;
						case "RenderFormat":
							control = new OutputWriterDropDown();
							break;
					}

					if (control == null || (editor = GetExternalEditor(control)) == null)
					{
						return base.EditValue(context, provider, value);
					}

					editor.Init(context, edSvc, value);
					control.Visible = true;
					// This call blocks until CloseDropDown runs, which DropDownHost triggers on
					// the first selection change.
					edSvc.DropDownControl(control);

					eo = editor.GetCurrentValue(context, provider, value);

					// For these two properties the drop-down returns a type name string or null,
					// never an object.
					if (propName == "Border" || propName == "Background")
					{
						if (eo != null)
						{
							string typeName = (string)eo;
							string assemblyName = null;
							string applicationName = null;
							IComponent component = context.Instance is DesignerActionList ? ((DesignerActionList)context.Instance).Component : context.Instance as IComponent;
							ICustomTypeDescriptor custom = context.Instance as ICustomTypeDescriptor;

							if (custom != null)
							{
								applicationName = PreviewController.ExtractSegment("DravoTec", custom.GetClassName());
							}
							else
							{
								applicationName = PreviewController.FindComponentName("DravoTec", context.Instance.GetType());
							}

							// When no application segment can be derived from the instance, type
							// names are rewritten for "ReportingServices".
							if (applicationName == null)
							{
								applicationName = "ReportingServices";
							}

							if (applicationName != "WinForms")
							{
								// For example, with an application name of WebForms,
								// "DravoTec.WinForms.Adornments.ImageBorder" becomes
								// "DravoTec.WebForms.Adornments.ImageBorder".
								typeName = typeName.Replace("WinForms", applicationName);
							}

							ITypeResolutionService trs = (ITypeResolutionService)component.Site.GetService(typeof(ITypeResolutionService));

							if (trs != null)
							{
								Type resolvedType = trs.GetType(typeName);
								// If the type cannot be resolved, the namespace part is used as
								// the assembly name, for example "DravoTec.WebForms.Adornments".
								assemblyName = resolvedType != null ? resolvedType.Assembly.FullName : typeName.Substring(0, typeName.LastIndexOf('.'));
							}
							else
							{
								assemblyName = typeName.Substring(0, typeName.LastIndexOf('.'));
							}

							Type type = DateConverter.ResolveType(typeName, assemblyName, trs, component.GetType().Assembly);
							ConstructorInfo ctor = type.GetConstructor(Type.EmptyTypes);
							// The chosen type must have a public parameterless constructor.
							eo = ctor.Invoke(null);

							// Refreshing makes the property grid rebuild the nested properties for
							// the new object's type.
							TypeDescriptor.Refresh(component);
						}
						else
						{
							// A null result means the selection did not change, so the original
							// object is kept.
							eo = value;
						}
					}

					return eo;
				}
			}

			return value;
		}

		public override bool IsDropDownResizable
		{
			get
			{
				return true;
			}
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			if (context != null)
			{
				if (context.Instance != null)
				{
					// DropDown style is offered under the same condition that EditValue needs to
					// do any editing.
					return UITypeEditorEditStyle.DropDown;
				}
			}

			return base.GetEditStyle(context);
		}
	}

	/// <summary>
	/// Base control for the drop-downs: a borderless list box fills the control, and a selection
	/// change closes the drop-down.
	/// </summary>
	[ToolboxItem(false)]
	internal class DropDownHost : Control
	{
		protected ListBox listBox;

		protected IWindowsFormsEditorService editorService;

		/// <summary>
		/// This is the index selected during Init; subclasses compare it with the current selection
		/// to detect a change.
		/// </summary>
		protected int selectedIndex = 0;

		public DropDownHost(bool sorted)
		{
			listBox = new ListBox();
			listBox.Parent = this;
			listBox.Visible = true;
			listBox.Dock = DockStyle.Fill;
			listBox.IntegralHeight = false;
			listBox.BorderStyle = BorderStyle.None;
			listBox.Sorted = sorted;
		}

		internal void OnListSelectionChanged(object sender, EventArgs e)
		{
			if (editorService != null)
			{
				editorService.CloseDropDown(); // force resulting dialog to close
			}
		}

		protected bool BeginDropDown(ITypeDescriptorContext context, IWindowsFormsEditorService edSvc, object value)
		{
			editorService = edSvc;

			// The handler is attached only after Init has set the initial selection, so that
			// preselection does not close the drop-down.
			listBox.SelectedIndexChanged += new EventHandler(this.OnListSelectionChanged);

			// For example, three items with an ItemHeight of 13 give a height of 49.
			Height = 10 + listBox.ItemHeight * listBox.Items.Count;

			return true;
		}
	}

	/// <summary>
	/// Drop-down listing three built-in writers plus one entry for each subkey found under the
	/// registry's OutputWriters key.
	/// </summary>
	internal sealed class OutputWriterDropDown : DropDownHost, IExternalEditor
	{
		private string currentSetting;

		/// <summary>
		/// This holds the number of built-in entries; any index at or above it is a writer read
		/// from the registry.
		/// </summary>
		private int standardWriterCount = int.MaxValue;

		public OutputWriterDropDown()
			: base(false)
		{
		}

		#region IExternalEditor Members

		bool IExternalEditor.Init(ITypeDescriptorContext context, IWindowsFormsEditorService ed, object value)
		{
			selectedIndex = listBox.Items.Add("Auto");
			listBox.Items.Add(".NET");
			listBox.Items.Add("Image");
			standardWriterCount = listBox.Items.Count;

			RegistryKey rk = Registry.LocalMachine.OpenSubKey(String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}\\OutputWriters", ProductInfo.RegistryPath));

			if (rk != null)
			{
				int subKeyCount = rk.SubKeyCount;
				string[] subKeys = rk.GetSubKeyNames();
				for (int i = 0; i < subKeyCount; ++i)
				{
					listBox.Items.Add(subKeys[i]);
				}

				rk.Close();
			}

			selectedIndex = -1;
			currentSetting = (string)value;

			int j = 0;

			foreach (string cb in listBox.Items)
			{
				// The current setting is matched case-insensitively. If nothing matches, the index
				// stays at -1 and nothing is selected.
				if (String.Compare(cb, currentSetting, true) == 0)
				{
					selectedIndex = j;

					break;
				}

				++j;
			}

			listBox.SelectedIndex = selectedIndex;
			Height = 70;

			return BeginDropDown(context, ed, value);
		}

		object IExternalEditor.GetCurrentValue(ITypeDescriptorContext context, IServiceProvider provider, object previousValue)
		{
			string selected = null;
			IComponent comp = null;
			int index = listBox.SelectedIndex;

			if (index == -1)
			{
				// With no selection, the setting found at Init is returned unchanged.
				return currentSetting;
			}

			selected = (string)listBox.SelectedItem;

			if (index >= standardWriterCount && provider != null)
			{
				if (context.Instance is DesignerActionList)
				{
					comp = ((DesignerActionList)context.Instance).Component;
				}
				else
				{
					comp = context.Instance as IComponent;
				}

				if (comp != null)
				{
					ITypeResolutionService trs = (ITypeResolutionService)comp.Site.GetService(typeof(ITypeResolutionService));
					// A writer read from the registry makes the project reference the assembly
					// "DravoTec.WebForms.Writer." followed by the entry name.
					trs.ReferenceAssembly(new AssemblyName("DravoTec.WebForms.Writer." + selected));
				}
			}

			return selected;
		}

		#endregion
	}		
}
