/*
 * Report-specific subclass of MasterReportBase that adds nothing; its constructor forwards the
 * styles and side margin to the base.
 */
using FENROBEX.CommonReport;
using System.Collections.Generic;
using DevExpress.XtraReports.UI;

namespace FENROBEX.Tasks.ExportNRSTask
{
    public class MasterReportNRS : MasterReportBase
    {
        public MasterReportNRS(IEnumerable<XRControlStyle> styleContainer, int sideMargin) : base(styleContainer, sideMargin)
        {        
        }
    }
}
