/*
 * Code-behind for a WPF user control whose constructor only builds the content defined in its
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.CommonUI.ExportWizard.Views.Pages
{
    /// <summary>
    /// Interaction logic for DataIntervalConfigurationView.xaml
    /// </summary>
    public partial class DataIntervalConfigurationView : UserControl
    {
        public DataIntervalConfigurationView()
        {
            InitializeComponent();
        }
    }
}
