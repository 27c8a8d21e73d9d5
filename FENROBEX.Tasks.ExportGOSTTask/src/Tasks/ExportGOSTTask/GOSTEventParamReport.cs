using System.Collections.Generic;
using DevExpress.XtraReports.UI;
using FENROBEX.CommonReport;

namespace FENROBEX.Tasks.ExportGOSTTask
{
    /// <summary>
    /// The GOST report's event chapters. No GOST-specific event behaviour; it exists so the task
    /// can build a GOST-typed sub-report.
    /// </summary>
    public class GOSTEventParamReport : EventParamReportBase
    {
        public GOSTEventParamReport(IEnumerable<XRControlStyle> styleContainer, int sideMargin) : base(styleContainer, sideMargin)
        {
        }
    }
}
