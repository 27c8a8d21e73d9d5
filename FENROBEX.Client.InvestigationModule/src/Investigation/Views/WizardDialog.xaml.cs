/*
 * DevExpress window for a wizard whose write-only ViewModel property just becomes its DataContext.
 */
using System.Windows;
using DevExpress.Xpf.Core;
using FENROBEX.CommonUI.ViewModels.Wizard;

namespace FENROBEX.Client.Investigation.Views
{
	public partial class WizardDialog : DXWindow
	{
		/// <summary>
		/// Write-only; read DataContext to get the value back.
		/// </summary>
		public WizardViewModel ViewModel
		{
			set
			{
				DataContext = value;
			}
		}

		public WizardDialog()
		{
			InitializeComponent();
		}
	}
}
