using System.Windows.Controls;

namespace FENROBEX.Client.SystemModule.Views.TOU.Overview
{
	/// <summary>
	/// Interaction logic for DayPreviewLegendInfoView.xaml
	/// </summary>
	public partial class DayPreviewLegendInfoView : UserControl
	{
		/// <summary>
		/// Shows one legend entry in the day preview.
		/// </summary>
		public DayPreviewLegendInfoView()
		{
			InitializeComponent();
		}
	}
}
