/*
 * Builds the event-parameter sub-report for the Belarus GOST export on top of the shared
 * EventParamReportBase layout. It can add a wrapping title label to the report header and a
 * manual-signature block to the detail band. Each add method places its control at that band's
 * current vertical cursor and then advances the cursor by the control's height, so controls stack
 * downward in call order.
 */
using System.Collections.Generic;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using FENROBEX.CommonReport;
using System.ComponentModel;
using static FENROBEX.CommonReport.CustomStyles;

namespace FENROBEX.Tasks.ExportBelarusGOSTTask
{
    public class BelarusGOSTEventParamReport : EventParamReportBase
    {
        private IContainer components = null;


        public BelarusGOSTEventParamReport(IEnumerable<XRControlStyle> styleContainer, int sideMargin) : base(styleContainer, sideMargin)
        {

        }

        public void AddTitle()
        {
            // Title 
            ControlStyleContainer.TryGetValue(StyleTypeEnum.Title2, out XRControlStyle titleStyle);
            // When no Title2 style is registered, TryGetValue leaves titleStyle null and the label
            // gets no style from the container.
            XRLabel titleLbl = new XRLabel();
            titleLbl.Styles.Style = titleStyle;
            titleLbl.LocationF = new System.Drawing.PointF(0, this.PositionY);
            titleLbl.TextAlignment = TextAlignment.MiddleLeft;
            titleLbl.WidthF = this._pageWidth;
            titleLbl.CanGrow = true;
            titleLbl.WordWrap = true;
            titleLbl.Multiline = true;
            // The heading text is fixed and multi-line, and its underscore runs leave blanks to be
            // filled in by hand.
            titleLbl.Text = "Приложение 1\nк протоколу испытаний электрической энергии №____________от «____» _____________ 20___ г";

            ReportHeader.Controls.Add(titleLbl);
            this.PositionY = this.PositionY + titleLbl.HeightF;

            // The extra 10 units leave a gap below the title before the next header control.
            this.PositionY += 10f;
        }

        internal void AddTemplateForManualSignature()
        {
            // The label builder is shared with the master report, so signature blocks look the
            // same in every part of the export.
            var headerLbl = BelarusGOSTMasterReport.BuildManualSignLabel(0f, this.DetailBandPostionY, _pageWidth);
            Detail.Controls.Add(headerLbl);
            this.DetailBandPostionY += headerLbl.HeightF;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
