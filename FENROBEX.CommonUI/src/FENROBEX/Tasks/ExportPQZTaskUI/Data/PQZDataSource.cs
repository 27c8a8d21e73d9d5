using FENROBEX.CommonUI.ExportWizard.ExportDataWizard.ViewModels;
using FENROBEX.CommonUI.ExportWizard.ViewModels.Pages.SelectedEvents;
using FENROBEX.Data.Events.Enums;

using TelroLor;


namespace FENROBEX.Tasks.ExportPQZTaskUI.Data
{


    /// <summary>
    /// 
    /// Inherit new workflow handling
    /// 
    /// Additionally create the datasource for the configuration
    /// of the export process.
    /// 
    /// This will enable overriding anything from the ExportDataWizardDataSource
    /// base class for the export parameter UI to provide
    /// for this specific export task.
    /// 
    /// </summary>
    public class PQZDataSource : ExportDataWizardDataSource
    {
        /// <summary>
        /// Both event margins default to one second before and after, and binary and historical
        /// data are included by default; historical harmonics data stays false unless set.
        /// </summary>
        public PQZDataSource()
            : base(false)
        {
            // Starts with an empty event class list, so no event class is selected until the
            // wizard fills one in.
            EventRecordsSelectedEvents =
                new SelectedEventsWithMargins(new System.Collections.Generic.List<EventClass>(),
                                              PQZTimeSpan.FromSeconds(1),
                                              PQZTimeSpan.FromSeconds(1));

            IncludeBinary = true;
            IncludeHistoricalData = true;
        }



        /// <summary>
        /// 
        /// Set to true to include binary data in the export.
        /// 
        /// </summary>
        public bool IncludeBinary { get; set; }


        /// <summary>
        /// 
        /// Set to true to include historical harmonics data in the export.
        /// 
        /// </summary>
        public bool IncludeHistoricalHarmonicsData { get; set; }



        /// <summary>
        /// 
        /// Set to true to include historical data in the export.
        /// 
        /// </summary>
        public bool IncludeHistoricalData { get; set; }
    }
}
