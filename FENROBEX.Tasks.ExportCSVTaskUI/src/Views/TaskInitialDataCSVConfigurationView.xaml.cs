/*
 * Code-behind for the CSV initial configuration page view; the constructor only loads its
 * XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.Tasks.ExportCSVTaskUI.Views
{
    /// <summary>
    /// Interaction logic for TaskInitialDataCSVConfigurationView.xaml
    /// </summary>
    public partial class TaskInitialDataCSVConfigurationView : UserControl
    {
        public TaskInitialDataCSVConfigurationView()
        {
            InitializeComponent();
        }
    }
}
