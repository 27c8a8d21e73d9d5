using System.Drawing;

namespace FENROBEX.Site.Common.Reports.UpgradeAndUpdate
{
    public class StatusReport : DevExpress.XtraReports.UI.XtraReport
    {
        private System.ComponentModel.IContainer components = null;

        private DevExpress.XtraReports.UI.DetailBand Detail;
        private DevExpress.XtraReports.UI.TopMarginBand TopMargin;
        private DevExpress.XtraReports.UI.BottomMarginBand BottomMargin;
        private DevExpress.XtraReports.UI.XRLabel Updatelbl;
        private DevExpress.XtraReports.UI.XRLabel Upgradelbl;
        private DevExpress.XtraReports.UI.XRLabel IPlbl;
        private DevExpress.XtraReports.UI.XRLabel NodeNamelbl;
        private DevExpress.XtraReports.UI.XRTable xrTable1;
        private DevExpress.XtraReports.UI.XRTableRow xrTableRow1;
        private DevExpress.XtraReports.UI.XRTableCell NameCell;
        private DevExpress.XtraReports.UI.XRTableCell IPCell;
        private DevExpress.XtraReports.UI.XRTableCell UpgradeCell;
        private DevExpress.XtraReports.UI.XRTableCell UpdateCell;
        private DevExpress.XtraReports.UI.ReportHeaderBand ReportHeader;
        private DevExpress.XtraReports.UI.XRLabel Statuslbl;
        private DevExpress.XtraReports.UI.XRPageBreak xrPageBreak1;



#region Constructors
        public StatusReport(System.Collections.Generic.ICollection<FENROBEX.Site.Common.CommonObjects.UpgradeAndUpdateReportObject> ReportData)
        {
		    InitializeComponent();
            var source = new System.ComponentModel.BindingList<FENROBEX.Site.Common.CommonObjects.UpgradeAndUpdateReportObject>(
                                             new System.Collections.Generic.List<FENROBEX.Site.Common.CommonObjects.UpgradeAndUpdateReportObject>(ReportData));
            this.DataSource = source;
            this.NameCell.DataBindings.Add(new DevExpress.XtraReports.UI.XRBinding("Text", this.DataSource, "VirtualName"));
            this.IPCell.DataBindings.Add(new DevExpress.XtraReports.UI.XRBinding("Text", this.DataSource, "IP"));
            this.UpgradeCell.DataBindings.Add(new DevExpress.XtraReports.UI.XRBinding("Text", this.DataSource, "UpgradeStatusString"));
            this.UpdateCell.DataBindings.Add(new DevExpress.XtraReports.UI.XRBinding("Text", this.DataSource, "ConfigurationUpdateStatusString"));

            
            
        }
#endregion 

        private void CellUpgrade_TextChanged(object sender, System.EventArgs e)
        {
            DevExpress.XtraReports.UI.XRTableCell cell = (sender as DevExpress.XtraReports.UI.XRTableCell);

            if (cell.Text.Equals("Success"))
                cell.ForeColor = Color.Green;
            else if (cell.Text.Equals("Fail"))
                cell.ForeColor = Color.Red;
            else if (cell.Text.Equals("Skipped"))
                cell.ForeColor = Color.Orange;
            else if (cell.Text.Equals("FailToConnect"))
            {
                cell.Text = "Fail To Connect";
                cell.ForeColor = Color.Red;
            }

        }
        private void CellUpdate_TextChanged(object sender, System.EventArgs e)
        {
            DevExpress.XtraReports.UI.XRTableCell cell = (sender as DevExpress.XtraReports.UI.XRTableCell);

            if (cell.Text.Equals("Success"))
                cell.ForeColor = Color.Green;
            else if (cell.Text.Equals("Fail"))
                cell.ForeColor = Color.Red;
            else if (cell.Text.Equals("Skipped"))
                cell.ForeColor = Color.Orange;
            else if (cell.Text.Equals("FailToConnect"))
            {
                cell.Text = "Fail To Connect";
                cell.ForeColor = Color.Red;
            }

        }

        private void UpgradeCell_TextChanged(object sender, System.EventArgs e)
        {
            DevExpress.XtraReports.UI.XRTableCell cell = (sender as DevExpress.XtraReports.UI.XRTableCell);

            if (cell.Text.Equals("Success"))
                cell.ForeColor = Color.Green;
            else if (cell.Text.Equals("Fail"))
                cell.ForeColor = Color.Red;
            else if (cell.Text.Equals("Skipped"))
                cell.ForeColor = Color.Orange;
            else if (cell.Text.Equals("FailToConnect"))
            {
                cell.Text = "Fail To Connect";
                cell.ForeColor = Color.Red;
            }

        }
        private void UpdateCell_TextChanged(object sender, System.EventArgs e)
        {
            DevExpress.XtraReports.UI.XRTableCell cell = (sender as DevExpress.XtraReports.UI.XRTableCell);

            if (cell.Text.Equals("Success"))
                cell.ForeColor = Color.Green;
            else if (cell.Text.Equals("Fail"))
                cell.ForeColor = Color.Red;
            else if (cell.Text.Equals("Skipped"))
                cell.ForeColor = Color.Orange;
            else if (cell.Text.Equals("FailToConnect"))
            {
                cell.Text = "Fail To Connect";
                cell.ForeColor = Color.Red;
            }

        }


        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Detail = new DevExpress.XtraReports.UI.DetailBand();
            this.xrTable1 = new DevExpress.XtraReports.UI.XRTable();
            this.xrTableRow1 = new DevExpress.XtraReports.UI.XRTableRow();
            this.NameCell = new DevExpress.XtraReports.UI.XRTableCell();
            this.IPCell = new DevExpress.XtraReports.UI.XRTableCell();
            this.UpgradeCell = new DevExpress.XtraReports.UI.XRTableCell();
            this.UpdateCell = new DevExpress.XtraReports.UI.XRTableCell();
            this.TopMargin = new DevExpress.XtraReports.UI.TopMarginBand();
            this.NodeNamelbl = new DevExpress.XtraReports.UI.XRLabel();
            this.IPlbl = new DevExpress.XtraReports.UI.XRLabel();
            this.Upgradelbl = new DevExpress.XtraReports.UI.XRLabel();
            this.Updatelbl = new DevExpress.XtraReports.UI.XRLabel();
            this.BottomMargin = new DevExpress.XtraReports.UI.BottomMarginBand();
            this.xrPageBreak1 = new DevExpress.XtraReports.UI.XRPageBreak();
            this.ReportHeader = new DevExpress.XtraReports.UI.ReportHeaderBand();
            this.Statuslbl = new DevExpress.XtraReports.UI.XRLabel();
            ((System.ComponentModel.ISupportInitialize)(this.xrTable1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // Detail
            // 
            this.Detail.Controls.AddRange(new DevExpress.XtraReports.UI.XRControl[] {
            this.xrTable1});
            this.Detail.HeightF = 25F;
            this.Detail.KeepTogether = true;
            this.Detail.MultiColumn.Mode = DevExpress.XtraReports.UI.MultiColumnMode.UseColumnCount;
            this.Detail.Name = "Detail";
            this.Detail.Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0, 100F);
            this.Detail.SnapLinePadding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0, 100F);
            this.Detail.TextAlignment = DevExpress.XtraPrinting.TextAlignment.TopLeft;
            // 
            // xrTable1
            // 
            this.xrTable1.Borders = DevExpress.XtraPrinting.BorderSide.All;
            this.xrTable1.LocationFloat = new DevExpress.Utils.PointFloat(48.95833F, 0F);
            this.xrTable1.Name = "xrTable1";
            this.xrTable1.Rows.AddRange(new DevExpress.XtraReports.UI.XRTableRow[] {
            this.xrTableRow1});
            this.xrTable1.SizeF = new System.Drawing.SizeF(673.0416F, 25F);
            this.xrTable1.StylePriority.UseBorders = false;
            // 
            // xrTableRow1
            // 
            this.xrTableRow1.Cells.AddRange(new DevExpress.XtraReports.UI.XRTableCell[] {
            this.NameCell,
            this.IPCell,
            this.UpgradeCell,
            this.UpdateCell});
            this.xrTableRow1.Name = "xrTableRow1";
            this.xrTableRow1.Weight = 1D;
            // 
            // NameCell
            // 
            this.NameCell.Borders = DevExpress.XtraPrinting.BorderSide.Left | DevExpress.XtraPrinting.BorderSide.Right | DevExpress.XtraPrinting.BorderSide.Bottom;
            this.NameCell.Name = "NameCell";
            this.NameCell.StylePriority.UseBorders = false;
            this.NameCell.StylePriority.UseTextAlignment = false;
            this.NameCell.Text = "NameCell";
            this.NameCell.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
            this.NameCell.Weight = 0.89172370939486078D;
            // 
            // IPCell
            // 
            this.IPCell.Borders = DevExpress.XtraPrinting.BorderSide.Left | DevExpress.XtraPrinting.BorderSide.Right | DevExpress.XtraPrinting.BorderSide.Bottom;
            this.IPCell.Name = "IPCell";
            this.IPCell.StylePriority.UseBorders = false;
            this.IPCell.StylePriority.UseTextAlignment = false;
            this.IPCell.Text = "IPCell";
            this.IPCell.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
            this.IPCell.Weight = 0.78004063438538861D;
            // 
            // UpgradeCell
            // 
            this.UpgradeCell.Borders = DevExpress.XtraPrinting.BorderSide.Left | DevExpress.XtraPrinting.BorderSide.Right | DevExpress.XtraPrinting.BorderSide.Bottom;
            this.UpgradeCell.Name = "UpgradeCell";
            this.UpgradeCell.StylePriority.UseBorders = false;
            this.UpgradeCell.StylePriority.UseTextAlignment = false;
            this.UpgradeCell.Text = "UpgradeCell";
            this.UpgradeCell.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
            this.UpgradeCell.Weight = 0.97814532433418211D;
            this.UpgradeCell.TextChanged += UpgradeCell_TextChanged;
            // 
            // UpdateCell
            // 
            this.UpdateCell.Borders = DevExpress.XtraPrinting.BorderSide.Left | DevExpress.XtraPrinting.BorderSide.Right | DevExpress.XtraPrinting.BorderSide.Bottom;
            this.UpdateCell.Name = "UpdateCell";
            this.UpdateCell.StylePriority.UseBorders = false;
            this.UpdateCell.StylePriority.UseTextAlignment = false;
            this.UpdateCell.Text = "UpdateCell";
            this.UpdateCell.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
            this.UpdateCell.Weight = 1.3500903318855688D;
            this.UpdateCell.TextChanged += UpdateCell_TextChanged;
            // 
            // TopMargin
            // 
            this.TopMargin.HeightF = 58F;
            this.TopMargin.Name = "TopMargin";
            this.TopMargin.Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0, 100F);
            this.TopMargin.TextAlignment = DevExpress.XtraPrinting.TextAlignment.TopLeft;
            // 
            // NodeNamelbl
            // 
            this.NodeNamelbl.Borders = DevExpress.XtraPrinting.BorderSide.All;
            this.NodeNamelbl.Font = new System.Drawing.Font("Times New Roman", 12F, System.Drawing.FontStyle.Bold);
            this.NodeNamelbl.LocationFloat = new DevExpress.Utils.PointFloat(48.95846F, 46F);
            this.NodeNamelbl.Name = "NodeNamelbl";
            this.NodeNamelbl.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.NodeNamelbl.SizeF = new System.Drawing.SizeF(150.0416F, 23F);
            this.NodeNamelbl.StylePriority.UseBorders = false;
            this.NodeNamelbl.StylePriority.UseFont = false;
            this.NodeNamelbl.StylePriority.UseTextAlignment = false;
            this.NodeNamelbl.Text = "Node Name";
            this.NodeNamelbl.TextAlignment = DevExpress.XtraPrinting.TextAlignment.TopCenter;
            // 
            // IPlbl
            // 
            this.IPlbl.Borders = ((DevExpress.XtraPrinting.BorderSide)(((DevExpress.XtraPrinting.BorderSide.Top | DevExpress.XtraPrinting.BorderSide.Right) 
            | DevExpress.XtraPrinting.BorderSide.Bottom)));
            this.IPlbl.Font = new System.Drawing.Font("Times New Roman", 12F, System.Drawing.FontStyle.Bold);
            this.IPlbl.LocationFloat = new DevExpress.Utils.PointFloat(199F, 46F);
            this.IPlbl.Name = "IPlbl";
            this.IPlbl.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.IPlbl.SizeF = new System.Drawing.SizeF(131.25F, 23F);
            this.IPlbl.StylePriority.UseBorders = false;
            this.IPlbl.StylePriority.UseFont = false;
            this.IPlbl.StylePriority.UseTextAlignment = false;
            this.IPlbl.Text = "IP";
            this.IPlbl.TextAlignment = DevExpress.XtraPrinting.TextAlignment.TopCenter;
            // 
            // Upgradelbl
            // 
            this.Upgradelbl.Borders = ((DevExpress.XtraPrinting.BorderSide)(((DevExpress.XtraPrinting.BorderSide.Top | DevExpress.XtraPrinting.BorderSide.Right) 
            | DevExpress.XtraPrinting.BorderSide.Bottom)));
            this.Upgradelbl.Font = new System.Drawing.Font("Times New Roman", 12F, System.Drawing.FontStyle.Bold);
            this.Upgradelbl.LocationFloat = new DevExpress.Utils.PointFloat(330.2502F, 46F);
            this.Upgradelbl.Name = "Upgradelbl";
            this.Upgradelbl.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.Upgradelbl.SizeF = new System.Drawing.SizeF(164.5832F, 23F);
            this.Upgradelbl.StylePriority.UseBorders = false;
            this.Upgradelbl.StylePriority.UseFont = false;
            this.Upgradelbl.StylePriority.UseTextAlignment = false;
            this.Upgradelbl.Text = "Firmware Upgrade";
            this.Upgradelbl.TextAlignment = DevExpress.XtraPrinting.TextAlignment.TopCenter;
            // 
            // Updatelbl
            // 
            this.Updatelbl.Borders = ((DevExpress.XtraPrinting.BorderSide)(((DevExpress.XtraPrinting.BorderSide.Top | DevExpress.XtraPrinting.BorderSide.Right) 
            | DevExpress.XtraPrinting.BorderSide.Bottom)));
            this.Updatelbl.Font = new System.Drawing.Font("Times New Roman", 12F, System.Drawing.FontStyle.Bold);
            this.Updatelbl.LocationFloat = new DevExpress.Utils.PointFloat(494.8333F, 46F);
            this.Updatelbl.Name = "Updatelbl";
            this.Updatelbl.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.Updatelbl.SizeF = new System.Drawing.SizeF(227.1667F, 23F);
            this.Updatelbl.StylePriority.UseBorders = false;
            this.Updatelbl.StylePriority.UseFont = false;
            this.Updatelbl.StylePriority.UseTextAlignment = false;
            this.Updatelbl.Text = "Configuration Update";
            this.Updatelbl.TextAlignment = DevExpress.XtraPrinting.TextAlignment.TopCenter;
            // 
            // BottomMargin
            // 
            this.BottomMargin.Controls.AddRange(new DevExpress.XtraReports.UI.XRControl[] {
            this.xrPageBreak1});
            this.BottomMargin.HeightF = 81F;
            this.BottomMargin.Name = "BottomMargin";
            this.BottomMargin.Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0, 100F);
            this.BottomMargin.TextAlignment = DevExpress.XtraPrinting.TextAlignment.TopLeft;
            // 
            // xrPageBreak1
            // 
            this.xrPageBreak1.LocationFloat = new DevExpress.Utils.PointFloat(0F, 79F);
            this.xrPageBreak1.Name = "xrPageBreak1";
            // 
            // ReportHeader
            // 
            this.ReportHeader.Controls.AddRange(new DevExpress.XtraReports.UI.XRControl[] {
            this.Statuslbl,
            this.NodeNamelbl,
            this.IPlbl,
            this.Upgradelbl,
            this.Updatelbl});
            this.ReportHeader.HeightF = 69F;
            this.ReportHeader.Name = "ReportHeader";
            // 
            // Statuslbl
            // 
            this.Statuslbl.Font = new Font("Times New Roman", 14F, System.Drawing.FontStyle.Bold);
            this.Statuslbl.LocationFloat = new DevExpress.Utils.PointFloat(31.25F, 0F);
            this.Statuslbl.Name = "Statuslbl";
            this.Statuslbl.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.Statuslbl.SizeF = new System.Drawing.SizeF(673.0416F, 32.375F);
            this.Statuslbl.StylePriority.UseFont = false;
            this.Statuslbl.StylePriority.UseTextAlignment = false;
            this.Statuslbl.Text = "Status Table";
            this.Statuslbl.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
            // 
            // Report
            // 
            this.Bands.AddRange(new DevExpress.XtraReports.UI.Band[] {
            this.Detail,
            this.TopMargin,
            this.BottomMargin,
            this.ReportHeader});
            // 
            // StatusReport
            // 
            this.Margins = new System.Drawing.Printing.Margins(51, 74, 58, 81);
            this.Version = "10.1";
            ((System.ComponentModel.ISupportInitialize)(this.xrTable1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

        #endregion
    } // End of class
} // End of namespace
