/*
 * Code-behind for a WPF user control whose only work is building its XAML-defined content.
 */
using System.Windows.Controls;

namespace FENROBEX.CommonUI.ExportWizard.Views.Pages
{
    /// <summary>
    /// Interaction logic for SingleConfigurationView.xaml
    /// </summary>
    public partial class SingleConfigurationView : UserControl
    {
        public SingleConfigurationView()
        {
            InitializeComponent();
        }
    }
}
