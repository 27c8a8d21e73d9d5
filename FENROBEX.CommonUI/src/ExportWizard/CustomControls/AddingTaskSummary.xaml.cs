/*
 * Code-behind for an export-wizard user control that only loads its XAML-defined content when
 * constructed.
 */
using System.Windows.Controls;

namespace FENROBEX.CommonUI.ExportWizard.CustomControls
{
    /// <summary>
    /// Interaction logic for AddingTaskSummary.xaml
    /// </summary>
    public partial class AddingTaskSummary : UserControl
    {
        public AddingTaskSummary()
        {
            this.InitializeComponent();
        }
    }
}
