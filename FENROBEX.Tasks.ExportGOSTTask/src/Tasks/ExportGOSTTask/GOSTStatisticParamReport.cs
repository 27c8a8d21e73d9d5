using System.Collections.Generic;
using DevExpress.XtraReports.UI;
using FENROBEX.CommonReport;

namespace FENROBEX.Tasks.ExportGOSTTask
{
    /// <summary>
    /// The GOST report's statistic chapters. No GOST-specific statistic behaviour; it exists so the
    /// task can build a GOST-typed sub-report.
    /// </summary>
    public class GOSTStatisticParamReport : StatisticParamReportBase
    {
        public GOSTStatisticParamReport(IEnumerable<XRControlStyle> styleContainer, int sideMargin) : base(styleContainer, sideMargin)
        {
        }
    }
}
