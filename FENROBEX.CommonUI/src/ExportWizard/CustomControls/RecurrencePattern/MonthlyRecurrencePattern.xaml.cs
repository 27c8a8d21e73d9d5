using System.Windows;
using System.Windows.Controls;
using FENROBEX.CommonUI.CustomControls;

namespace FENROBEX.CommonUI.ExportWizard.CustomControls.RecurrencePattern
{
    /// <summary>
    /// Interaction logic for MonthlyReccurencePattern.xaml
    /// View of an reccurence pattern for selecting Specific month or specific weekday reccurence
    /// </summary>
    public partial class MonthlyRecurrencePattern : UserControl
    {
        /// <summary>
        /// Builds the monthly view with its two radio buttons and the month text box;
        /// InitializeComponent must run before any of them is touched.
        /// </summary>
        public MonthlyRecurrencePattern()
        {
            InitializeComponent();
        }
    }
}
