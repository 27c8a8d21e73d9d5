/*
 * Code-behind for a XAML-defined user control; its constructor only builds the markup via
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace FENROBEX.Client.Infrastructers.View.Configuration.ConfigurationGroup.Solution
{
    /// <summary>
    /// Interaction logic for SolutionsGroupsConfigurationView.xaml
    /// </summary>
    public partial class SolutionsGroupsConfigurationView : UserControl
    {
        public SolutionsGroupsConfigurationView()
        {
            InitializeComponent();
        }
    }
}
