/*
 * Statistic sub-report type for the EN50160 export, built by ExportEN50160Task. Its constructor
 * forwards the styles and side margin to StatisticParamReportBase and adds no behaviour of its
 * own.
 */
using System.Collections.Generic;
using DevExpress.XtraReports.UI;
using FENROBEX.CommonReport;

namespace FENROBEX.Tasks.ReportTask
{
    public partial class EN50160StatisticParamReport : StatisticParamReportBase
    {
        private const int DESCRIPTION_TO_TABLE_MARGIN = 10;

        public EN50160StatisticParamReport(IEnumerable<XRControlStyle> styleContainer, int sideMargin)
                                                                                                                            : base(styleContainer, sideMargin)
        {
        }
    }
}
