using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.CommonUI.ExportWizard.CustomControls.RecurrencePattern
{
    /// <summary>
    /// Interaction logic for YearlyReccurencePattern.xaml
    /// View of an reccurence pattern for selecting Specific period or specific period and week day reccurence
    /// </summary>
    public partial class YearlyRecurrencePattern : UserControl
    {
        /// <summary>
        /// Builds the yearly view; its layout is an empty grid, so InitializeComponent is the only
        /// setup.
        /// </summary>
        public YearlyRecurrencePattern()
        {
            InitializeComponent();
        }
    }
}
