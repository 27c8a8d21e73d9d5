namespace FENROBEX.Tasks.ExportPriredorTaskUI.ViewModel
{
    using CommonUI.ExportWizard.ViewModels.CommonReports;
    using System;

    ///<summary>
    /// Export Priredor report wizard data source class.
    /// </summary>
    public class PriredorExportReportWizardDataSource : ExportReportWizardDataSource
    {
        /// <summary>
        ///  Gets or sets start time.
        /// </summary>
        public DateTime BeforeStartTime { get; set; }

        /// <summary>
        /// Gets or sets end time.
        /// </summary>
        public DateTime BeforeEndTime { get; set; }

        /// <summary>
        ///  Gets or sets start time.
        /// </summary>
        public DateTime AfterStartTime { get; set; }

        /// <summary>
        /// Gets or sets end time.
        /// </summary>
        public DateTime AfterEndTime { get; set; }

        /// <summary>
        /// Gets or sets the Component Id.
        /// </summary>
        public Tuple<Guid, uint> BeforeComponent { get; set; }

            /// <summary>
            /// Gets or sets the Component Id.
            /// </summary>
        public Tuple<Guid, uint> AfterComponent { get; set; }
    }
}
