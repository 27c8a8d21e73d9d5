using FENROBEX.CommonUI.CustomControls;

namespace FENROBEX.CommonUI.ExportWizard.CustomControls.RecurrencePattern
{
    /// <summary>
    /// Interaction logic for HoursInDayReccurencePattern.xaml
    /// View of an reccurence pattern for selecting export for each day, in specific exact time
    /// Including waiting time for the data
    /// </summary>
    public partial class HoursInDayRecurrencePattern
    {
        /// <summary>
        /// Builds the daily view with a time picker and a wait-for-data box; the named controls
        /// exist only after InitializeComponent runs.
        /// </summary>
        public HoursInDayRecurrencePattern()
        {
            InitializeComponent();
        }
    }
}
