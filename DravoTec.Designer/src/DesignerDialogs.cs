using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace DravoTec.Designer
{
	/// <summary>
	/// The About box of the designer verbs: the product, the chart's assembly and file versions,
	/// and the licence holder the design host reports.
	/// </summary>
	internal sealed class AboutDialog : Form
	{
		readonly ISFXDesignerHostService m_host;
		readonly Label m_text;

		public AboutDialog(ISFXDesignerHostService host)
		{
			m_host = host;
			Text = "About " + ChartDesigner.ProductName;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(360, 150);

			m_text = new Label();
			m_text.Location = new Point(12, 12);
			m_text.Size = new Size(336, 90);

			Button ok = new Button();
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			ok.Location = new Point(273, 115);

			Controls.Add(m_text);
			Controls.Add(ok);
			AcceptButton = CancelButton = ok;
		}

		/// <summary>Fills the box for the designed component.</summary>
		public void SetContext(IComponent component)
		{
			Assembly assembly = component == null ? Assembly.GetExecutingAssembly() : component.GetType().Assembly;
			AssemblyName name = assembly.GetName();
			string text = ChartDesigner.ProductName + "\r\n" + name.Name + " " + name.Version + "\r\n";
			string fileVersion = DesignHelpers.GetAssemblyVersionString(name.Name);
			if (fileVersion.Length != 0)
				text += "File version " + fileVersion + "\r\n";
			if (m_host != null)
			{
				LicenseInfo license = m_host.ReadLicense();
				if (license != null && !string.IsNullOrEmpty(license.UserName))
					text += "Licensed to " + license.UserName + "\r\n";
				if (license != null && !string.IsNullOrEmpty(license.Company))
					text += license.Company + "\r\n";
			}
			m_text.Text = text;
		}
	}

	/// <summary>
	/// Shown after extensions were added when the project references a chart or extension
	/// assembly from another folder or version than the one installed.
	/// </summary>
	internal sealed class WarnAboutReferenceProblem : Form
	{
		public WarnAboutReferenceProblem()
		{
			Text = ChartDesigner.ProductName;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(360, 120);

			Label text = new Label();
			text.Location = new Point(12, 12);
			text.Size = new Size(336, 60);
			text.Text = "The project references " + ChartDesigner.ProductName + " assemblies from another folder or of another version than the ones installed. Check the project's references so that all of them come from the same installation.";

			Button ok = new Button();
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			ok.Location = new Point(273, 85);

			Controls.Add(text);
			Controls.Add(ok);
			AcceptButton = CancelButton = ok;
		}
	}
}
