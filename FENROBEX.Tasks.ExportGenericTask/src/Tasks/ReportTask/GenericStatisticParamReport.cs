/*
 * Provides the statistic section report for the generic export as a StatisticParamReportBase that
 * hands its styles and side margin straight to the base constructor. ExportGenericTask creates it
 * with a margin of 40.
 */
using System.Collections.Generic;
using System.ComponentModel;
using FENROBEX.CommonReport;
using FENROBEX.PowerQuality;
using TelroLor;
using DevExpress.XtraCharts;
using static FENROBEX.CommonReport.CustomStyles;
using FENROBEX.PowerQuality.Results;
using DevExpress.XtraReports.UI;

namespace FENROBEX.Tasks.ReportTask
{
    public class GenericStatisticParamReport : StatisticParamReportBase
    {
        private IContainer components = null;
        public GenericStatisticParamReport(IEnumerable<XRControlStyle> styleContainer, int sideMargin)
            : base(styleContainer, sideMargin)
        { }
        private const int DESCRIPTION_TO_TABLE_MARGIN = 10;
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the container only when called with disposing true and the container
            // exists; the base dispose runs in both cases.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }

}
