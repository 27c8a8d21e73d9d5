using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace DravoTec.Designer
{
	/// <summary>
	/// What the chart designer offers the preview wizard: the designed component and its
	/// designer, its data in and out, its data binding and the host's services.
	/// </summary>
	internal interface IChartDesignerService
	{
		/// <summary>The form the wizard renders into; null lets it make its own.</summary>
		Form HostForm { get; }
		/// <summary>The product prefix of the chart and wizard namespaces, e.g. "DravoTec".</summary>
		string ProductName { get; }
		/// <summary>Tells the extensions that the component changed.</summary>
		void ExtensionApplyTheme();
		string[] GetExtensionList();
		void RefreshActionList();
		/// <summary>Reads the data source for the wizard; isDataProvider tells of a crosstab provider.</summary>
		object DesignerData(bool getData, ref bool isDataProvider);
		/// <summary>Binds the component to the data source chosen in the wizard.</summary>
		void DesignerData(IComponent c, bool isWinForms, string platformName, object dataSource, bool useCrosstab);
		void ReportFile(IComponent c, string fileName);
		string ReportFile(IComponent c, Type type);
		/// <summary>Creates the objects the wizard's data asks for while it is imported.</summary>
		void AddExtensionsClick(object sender, EventArgs e);
		MemoryStream Export(IComponent c, Type type);
		void Import(IComponent c, Type type, MemoryStream memoryStream);
		ISFXDesignerHostService ELDEVEXDesignerHost { get; }
		ComponentDesigner Designer { get; }
		IComponent Component { get; }
		/// <summary>The component the wizard shows.</summary>
		IComponent SonarChartDispatch { get; }
		/// <summary>Where the wizard is placed; empty leaves it to the component's bounds.</summary>
		Rectangle SampleCenterRectangle { get; }
		bool OnComponentChanging(PropertyDescriptor propertyDescriptor, out IComponentChangeService service);
		void ShowError(Exception e);
	}

	/// <summary>
	/// A design host may offer this service on the component's site to supply paths, data,
	/// licence details and placement for the designer; ELDEVEXDesignerHostEmpty is the default.
	/// </summary>
	public interface ISFXDesignerHostService
	{
		string BasePath { get; }
		DataTable BuildDesignHostDataTable(object component);
		TypeConverter GetDataSourceTypeConverter(out bool SupportBookMark, out bool SupportOleDb);
		LicenseInfo ReadLicense();
		string AssemblyFolder { get; }
		DesignerHostStyles Style { get; }
		/// <summary>Lets the host move the wizard; toOutside asks for a place outside the host window.</summary>
		Point ModifyLocation(Point point, bool toOutside);
		void OnCreatedPreviewControl(Control control);
		string ProjectPath { get; }
	}

	/// <summary>How a design host wants the designer to behave.</summary>
	[Flags]
	public enum DesignerHostStyles
	{
		None = 0,
		/// <summary>A data source that is not a crosstab provider clears the crosstab choice.</summary>
		ResetCrosstab = 0x1,
		/// <summary>The preview closes after every wizard session.</summary>
		CloseWindowAfterChange = 0x2,
	}

	/// <summary>
	/// A drop-down control that ExternalEditor shows for a property: it is filled from the
	/// value, and gives the chosen value back when the drop-down closes.
	/// </summary>
	internal interface IExternalEditor
	{
		bool Init(ITypeDescriptorContext context, IWindowsFormsEditorService edSvc, object value);
		object GetCurrentValue(ITypeDescriptorContext context, IServiceProvider provider, object previousValue);
	}

	/// <summary>How DesignHelpers.RegisterPropertyWithAttributes rebuilds a property descriptor.</summary>
	[Flags]
	internal enum PropertyFilterFlags
	{
		None = 0,
		/// <summary>A renamed property leaves its old name.</summary>
		a = 0x1,
		/// <summary>The property is made browsable.</summary>
		b = 0x2,
		/// <summary>The descriptor's own attributes are kept and the given ones added.</summary>
		c = 0x4,
	}
}
