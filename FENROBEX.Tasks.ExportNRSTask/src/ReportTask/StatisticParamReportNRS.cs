/*
 * NRS subclass of StatisticParamReportBase with no members of its own. The constructor only
 * forwards the style container and side margin to the base, and the base supplies all behaviour.
 */
using System.Collections.Generic;
using System.Collections;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.PowerQuality.Results;
using DevExpress.XtraReports.UI;
using FENROBEX.CommonReport;
using DevExpress.XtraPrinting;
using FENROBEX.Translator;
using TelroLor;
using FENROBEX.Data.Tasks;


namespace FENROBEX.Tasks.ReportTask
{
    public partial class StatisticParamReportNRS : StatisticParamReportBase
    {
        public StatisticParamReportNRS(IEnumerable<XRControlStyle> styleContainer, int sideMargin) : base(styleContainer,sideMargin)
        {
        }
    }
}
