/*
 * Event sub-report type for the EN50160 export. It adds nothing to EventParamReportBase and only
 * forwards the style set and side margin to the base constructor.
 */
using System.Collections.Generic;
using DevExpress.XtraReports.UI;
using FENROBEX.CommonReport;
using TelroLor;

namespace FENROBEX.Tasks.ExportEN50160Task
{
    public partial class EN50160EventParamReport : EventParamReportBase
    {
        public EN50160EventParamReport(IEnumerable<XRControlStyle> styleContainer, int sideMargin )
                                                                                                                            : base(styleContainer, sideMargin)
        {
           
        }
    }
}
