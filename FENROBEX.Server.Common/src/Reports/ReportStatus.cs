/*
 * Holds the progress and state of a report, with PROGRESS and STATE as string names matching the
 * two fields. Progress is a byte, so the type itself does not keep it within 0 to 100.
 */
using System.ServiceModel;
using FENROBEX.Server.Common.Xml;

namespace FENROBEX.Server.Common.Reports
{
    public class ReportStatus
    {
        #region Constants
        public readonly string PROGRESS = "Progress";
        public readonly string STATE = "State";
        #endregion

        #region Public Properties
        /// <summary>
        /// Report process percentage processed
        /// </summary>
        public byte Progress;

        public ReportState State;
        #endregion

        public ReportStatus TranslateReportStatus(object ReportStatus)
        {
            ReportStatus reportState = new ReportStatus();

            return reportState;
        }

    }
}
