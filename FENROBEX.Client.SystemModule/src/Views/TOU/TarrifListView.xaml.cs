using System.Windows.Controls;

namespace FENROBEX.Client.SystemModule.Views.TOU
{
	/// <summary>
	/// Interaction logic for TarrifListView.xaml
	/// </summary>
	public partial class TarrifListView : UserControl
	{
		/// <summary>
		/// Hosts the tariff list.
		/// </summary>
		public TarrifListView()
		{
			this.InitializeComponent();
		}
	}
}
