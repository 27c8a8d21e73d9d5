using System.Windows.Controls;

namespace FENROBEX.Client.SystemModule.Views.TOU.Overview
{
	/// <summary>
	/// Interaction logic for DayPartView.xaml
	/// </summary>
	public partial class DayPartView : UserControl
	{
		/// <summary>
		/// Shows one tariff period of a day.
		/// </summary>
		public DayPartView()
		{
			this.InitializeComponent();
		}
	}
}
