using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.CommonUI.ExportWizard.CustomControls.RecurrencePattern
{
    /// <summary>
    /// Interaction logic for RangeofRecurrence.xaml
    /// View of a selection for the range for the rule of the export
    /// </summary>
    public partial class RangeofRecurrence : UserControl
    {
        /// <summary>
        /// Builds the range-of-recurrence view; its layout is an empty grid, so InitializeComponent
        /// is the only setup.
        /// </summary>
        public RangeofRecurrence()
        {
            InitializeComponent();
        }
    }
}
