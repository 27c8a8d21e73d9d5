using System.Windows.Controls;

namespace FENROBEX.Client.SystemModule.Views.TOU.Overview
{
	/// <summary>
	/// Interaction logic for DayPreviewView.xaml
	/// </summary>
	public partial class DayPreviewView : UserControl
	{
		/// <summary>
		/// Shows how one day splits into tariffs.
		/// </summary>
		public DayPreviewView()
		{
			this.InitializeComponent();
		}
	}
}
