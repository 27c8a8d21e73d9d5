/*
 * Code-behind for a WPF user control that does nothing beyond loading its XAML content.
 */
using System.Windows.Controls;

namespace FENROBEX.CommonUI.ExportWizard.Views.Pages
{
    /// <summary>
    /// Interaction logic for ScheduleConfigurationView.xaml
    /// </summary>
    public partial class ScheduleConfigurationView : UserControl
    {
        public ScheduleConfigurationView()
        {
            InitializeComponent();
        }
    }
}
