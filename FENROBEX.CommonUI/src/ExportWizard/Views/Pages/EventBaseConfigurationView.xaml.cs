/*
 * Code-behind for a WPF user control that only loads its XAML-defined content, with no logic.
 */
using System.Windows.Controls;

namespace FENROBEX.CommonUI.ExportWizard.Views.Pages
{
    /// <summary>
    /// Interaction logic for EventBaseConfigurationView.xaml
    /// </summary>
    public partial class EventBaseConfigurationView : UserControl
    {
        public EventBaseConfigurationView()
        {
            InitializeComponent();
        }
    }
}
