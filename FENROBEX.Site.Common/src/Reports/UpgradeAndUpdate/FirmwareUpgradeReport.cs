using System.Collections.Generic;
using System.ComponentModel;
using FENROBEX.Site.Common.CommonObjects;

namespace FENROBEX.Site.Common.Reports.UpgradeAndUpdate
{
    /// <summary>
    /// The firmware table of the upgrade and update report: one row per node with its name, IP and
    /// the firmware version before and after the upgrade ("----" when unknown).
    /// </summary>
    public class FirmwareUpgradeReport : DevExpress.XtraReports.UI.XtraReport
    {
        public FirmwareUpgradeReport(ICollection<UpgradeAndUpdateReportObject> ReportData)
        {
            InitializeComponent();
            this.DataSource = new BindingList<UpgradeAndUpdateReportObject>(new List<UpgradeAndUpdateReportObject>(ReportData));
            this.NameCell.DataBindings.Add(new DevExpress.XtraReports.UI.XRBinding("Text", this.DataSource, "VirtualName"));
            this.IPCell.DataBindings.Add(new DevExpress.XtraReports.UI.XRBinding("Text", this.DataSource, "IP"));
            this.PreviousVersionCell.DataBindings.Add(new DevExpress.XtraReports.UI.XRBinding("Text", this.DataSource, "PreviousVersionString"));
            this.CurrentVersionCell.DataBindings.Add(new DevExpress.XtraReports.UI.XRBinding("Text", this.DataSource, "CurrentVersionString"));
        }

        #region Designer

        private void InitializeComponent()
        {
            this.Detail = new DevExpress.XtraReports.UI.DetailBand();
            this.xrTable1 = new DevExpress.XtraReports.UI.XRTable();
            this.xrTableRow1 = new DevExpress.XtraReports.UI.XRTableRow();
            this.NameCell = NewCell("NameCell");
            this.IPCell = NewCell("IPCell");
            this.PreviousVersionCell = NewCell("PreviousVersionCell");
            this.CurrentVersionCell = NewCell("CurrentVersionCell");
            this.TopMargin = new DevExpress.XtraReports.UI.TopMarginBand();
            this.BottomMargin = new DevExpress.XtraReports.UI.BottomMarginBand();
            this.ReportHeader = new DevExpress.XtraReports.UI.ReportHeaderBand();
            this.Firmwarelbl = new DevExpress.XtraReports.UI.XRLabel();
            this.HeaderTable = new DevExpress.XtraReports.UI.XRTable();
            this.HeaderRow = new DevExpress.XtraReports.UI.XRTableRow();
            // 
            // Detail
            // 
            this.xrTableRow1.Cells.AddRange(new DevExpress.XtraReports.UI.XRTableCell[] {
            this.NameCell,
            this.IPCell,
            this.PreviousVersionCell,
            this.CurrentVersionCell});
            this.xrTable1.Rows.Add(this.xrTableRow1);
            this.xrTable1.LocationFloat = new DevExpress.Utils.PointFloat(48.95833F, 0F);
            this.xrTable1.SizeF = new System.Drawing.SizeF(673.0416F, 25F);
            this.Detail.Controls.Add(this.xrTable1);
            this.Detail.HeightF = 25F;
            this.Detail.KeepTogether = true;
            // 
            // ReportHeader
            // 
            this.Firmwarelbl.Font = new System.Drawing.Font("Times New Roman", 14F, System.Drawing.FontStyle.Bold);
            this.Firmwarelbl.LocationFloat = new DevExpress.Utils.PointFloat(31.25F, 0F);
            this.Firmwarelbl.SizeF = new System.Drawing.SizeF(673.0416F, 32.375F);
            this.Firmwarelbl.Text = "Firmware Table";
            this.Firmwarelbl.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
            this.HeaderRow.Cells.AddRange(new DevExpress.XtraReports.UI.XRTableCell[] {
            NewCell("Node Name"), NewCell("IP"), NewCell("Previous Version"), NewCell("Current Version")});
            foreach (DevExpress.XtraReports.UI.XRTableCell cell in this.HeaderRow.Cells)
                cell.Font = new System.Drawing.Font("Times New Roman", 12F, System.Drawing.FontStyle.Bold);
            this.HeaderTable.Rows.Add(this.HeaderRow);
            this.HeaderTable.LocationFloat = new DevExpress.Utils.PointFloat(48.95833F, 46F);
            this.HeaderTable.SizeF = new System.Drawing.SizeF(673.0416F, 23F);
            this.ReportHeader.Controls.AddRange(new DevExpress.XtraReports.UI.XRControl[] {
            this.Firmwarelbl,
            this.HeaderTable});
            this.ReportHeader.HeightF = 69F;
            this.TopMargin.HeightF = 58F;
            this.BottomMargin.HeightF = 81F;
            this.Bands.AddRange(new DevExpress.XtraReports.UI.Band[] {
            this.Detail,
            this.TopMargin,
            this.BottomMargin,
            this.ReportHeader});
            this.Margins = new System.Drawing.Printing.Margins(51, 74, 58, 81);
        }

        private static DevExpress.XtraReports.UI.XRTableCell NewCell(string Text)
        {
            DevExpress.XtraReports.UI.XRTableCell cell = new DevExpress.XtraReports.UI.XRTableCell();
            cell.Text = Text;
            cell.Borders = DevExpress.XtraPrinting.BorderSide.All;
            cell.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
            return cell;
        }

        #endregion

        private DevExpress.XtraReports.UI.DetailBand Detail;
        private DevExpress.XtraReports.UI.TopMarginBand TopMargin;
        private DevExpress.XtraReports.UI.BottomMarginBand BottomMargin;
        private DevExpress.XtraReports.UI.ReportHeaderBand ReportHeader;
        private DevExpress.XtraReports.UI.XRLabel Firmwarelbl;
        private DevExpress.XtraReports.UI.XRTable HeaderTable;
        private DevExpress.XtraReports.UI.XRTableRow HeaderRow;
        private DevExpress.XtraReports.UI.XRTable xrTable1;
        private DevExpress.XtraReports.UI.XRTableRow xrTableRow1;
        private DevExpress.XtraReports.UI.XRTableCell NameCell;
        private DevExpress.XtraReports.UI.XRTableCell IPCell;
        private DevExpress.XtraReports.UI.XRTableCell PreviousVersionCell;
        private DevExpress.XtraReports.UI.XRTableCell CurrentVersionCell;
    }
}
