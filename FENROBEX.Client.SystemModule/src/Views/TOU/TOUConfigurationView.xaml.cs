using System.Windows.Controls;

namespace FENROBEX.Client.SystemModule.Views.TOU
{
	/// <summary>
	/// Interaction logic for TOUConfigurationView.xaml
	/// </summary>
	public partial class TOUConfigurationView : UserControl
	{
		/// <summary>
		/// Shell holding the configuration list and its workspace.
		/// </summary>
		public TOUConfigurationView()
		{
			this.InitializeComponent();
		}
	}
}
