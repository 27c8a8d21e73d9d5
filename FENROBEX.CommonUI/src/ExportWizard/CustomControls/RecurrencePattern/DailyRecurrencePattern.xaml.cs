using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.CommonUI.ExportWizard.CustomControls.RecurrencePattern
{
    /// <summary>
    /// Interaction logic for DailyReccurencePattern.xaml
    /// View of an reccurence pattern for selecting Every X Days reccurence
    /// </summary>
    public partial class DailyRecurrencePattern : UserControl
    {
        /// <summary>
        /// Builds the every-X-days view; InitializeComponent must run first so the named text box
        /// exists before anything binds to it.
        /// </summary>
        public DailyRecurrencePattern()
        {
            InitializeComponent();
        }
    }
}
