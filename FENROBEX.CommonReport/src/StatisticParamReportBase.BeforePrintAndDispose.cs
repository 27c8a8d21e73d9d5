/*
 * Print-time handlers for the statistic parameter report. BeforePrintLabel measures each label's
 * text and adds its height to _totalLabelsHeight. BeforePrintChart uses that running total to give
 * the chart a taller or shorter height, so only labels printed before the chart are counted.
 * Dispose releases the designer components before the base report.
 */
using System;
using System.Drawing.Printing;
using DevExpress.XtraReports.UI;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using DevExpress.XtraPrinting;
using FENROBEX.AddOn.Views.Tasks;
using FENROBEX.CommonReport.Output;
using DevExpress.XtraRichEdit;


using Size = System.Drawing.Size;
using Graphics = System.Drawing.Graphics;
using Color = System.Drawing.Color;
using GraphicsUnit = System.Drawing.GraphicsUnit;
using SizeF = System.Drawing.SizeF;


namespace FENROBEX.CommonReport
{
    /// <summary>
    /// Base class for statistic parameter report
    /// </summary>
    public partial class StatisticParamReportBase : XtraReport
    {
        #region methods

        #region override base class methods

        public void BeforePrintLabel(object sender, PrintEventArgs e)
        {
            String text = ((XRLabel)sender).Text;
            // A screen device context from a null window handle, used here only to measure text.
            Graphics g = Graphics.FromHwnd(IntPtr.Zero);

            int scale;
            //only differ by inch or milimeter unit
            if (ReportUnit == DevExpress.XtraReports.UI.ReportUnit.HundredthsOfAnInch)
            {
                g.PageUnit = GraphicsUnit.Inch;
                // Measured inches times 100 gives hundredths of an inch, the report unit; for
                // example, a 0.2 inch line adds 20.
                scale = 100; 
            }
            else
            {
                g.PageUnit = GraphicsUnit.Millimeter;
                scale = DESCRIPTION_TO_TABLE_MARGIN;
            }

            SizeF size = g.MeasureString(text, ((XRLabel)sender).Font);
            _totalLabelsHeight += size.Height * scale;
        }

        //not dynamiclly make space for chart
        public void BeforePrintChart(object sender, PrintEventArgs e)
        {
            XRChart chart = (XRChart)sender;
            // Space left on the page after the header, footer, top and bottom margins, the detail
            // band and the label heights, with the casts truncating fractions. For example, 1100 -
            // 300 - 200 - 300 - 150 = 150, which is not above 500, so the chart gets 460.
            if (this.PageHeight - (PageHeader.Height + PageFooter.Height) - (this.Margins.Top + this.Margins.Bottom) - (int)Detail.HeightF - (int)_totalLabelsHeight > 500)
            {
                chart.HeightF = 510;
            }
            else
            {
                chart.HeightF = 460;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // components may be null when no designer components were created.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion override base class methods

        #endregion methods
    }

}
