namespace FENROBEX.Site.Common.Reports.UpgradeAndUpdate
{
    partial class UpgradeAndUpdateReport
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraReports.UI.DetailBand Detail;
        private DevExpress.XtraReports.UI.TopMarginBand TopMargin;
        private DevExpress.XtraReports.UI.BottomMarginBand BottomMargin;
        public DevExpress.XtraReports.UI.XRSubreport StatusSubReport;
        public int DISTANCE_FROM_LAST_PAGE = 150;
        private DevExpress.XtraReports.UI.XRPageBreak xrPageBreak1;
        private DevExpress.XtraReports.UI.XRLabel HeaderReport;
        public DevExpress.XtraReports.UI.XRSubreport FirmwareSubReport;
        private DevExpress.XtraReports.UI.XRPageBreak xrPageBreak2;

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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Detail = new DevExpress.XtraReports.UI.DetailBand();
            this.NumberNodesedit = new DevExpress.XtraReports.UI.XRLabel();
            this.NumberOfNodes = new DevExpress.XtraReports.UI.XRLabel();
            this.SiteNameedit = new DevExpress.XtraReports.UI.XRLabel();
            this.SiteCreatelbl = new DevExpress.XtraReports.UI.XRLabel();
            this.CreateTimeedit = new DevExpress.XtraReports.UI.XRLabel();
            this.Createlbl = new DevExpress.XtraReports.UI.XRLabel();
            this.StatusSubReport = new DevExpress.XtraReports.UI.XRSubreport();
            this.xrPageBreak1 = new DevExpress.XtraReports.UI.XRPageBreak();
            this.FirmwareSubReport = new DevExpress.XtraReports.UI.XRSubreport();
            this.xrPageBreak2 = new DevExpress.XtraReports.UI.XRPageBreak();
            this.HeaderReport = new DevExpress.XtraReports.UI.XRLabel();
            this.TopMargin = new DevExpress.XtraReports.UI.TopMarginBand();
            this.BottomMargin = new DevExpress.XtraReports.UI.BottomMarginBand();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // Detail
            // 
            this.Detail.Controls.AddRange(new DevExpress.XtraReports.UI.XRControl[] {
            this.NumberNodesedit,
            this.NumberOfNodes,
            this.SiteNameedit,
            this.SiteCreatelbl,
            this.CreateTimeedit,
            this.Createlbl,
            this.StatusSubReport,
            this.xrPageBreak1,
            this.FirmwareSubReport,
            this.xrPageBreak2,
            this.HeaderReport});
            this.Detail.HeightF = 570F;
            this.Detail.Name = "Detail";
            this.Detail.Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0, 100F);
            this.Detail.TextAlignment = DevExpress.XtraPrinting.TextAlignment.TopLeft;
            // 
            // NumberNodesedit
            // 
            this.NumberNodesedit.LocationFloat = new DevExpress.Utils.PointFloat(187.5F, 161.4167F);
            this.NumberNodesedit.Name = "NumberNodesedit";
            this.NumberNodesedit.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.NumberNodesedit.SizeF = new System.Drawing.SizeF(100F, 23F);
            this.NumberNodesedit.Text = "NumberNodesedit";
            // 
            // NumberOfNodes
            // 
            this.NumberOfNodes.LocationFloat = new DevExpress.Utils.PointFloat(52.08333F, 161.4167F);
            this.NumberOfNodes.Name = "NumberOfNodes";
            this.NumberOfNodes.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.NumberOfNodes.SizeF = new System.Drawing.SizeF(123.9583F, 23F);
            this.NumberOfNodes.Text = "Number Of Nodes:";
            // 
            // SiteNameedit
            // 
            this.SiteNameedit.LocationFloat = new DevExpress.Utils.PointFloat(187.5F, 122.875F);
            this.SiteNameedit.Name = "SiteNameedit";
            this.SiteNameedit.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.SiteNameedit.SizeF = new System.Drawing.SizeF(100F, 23F);
            this.SiteNameedit.Text = "SiteNameedit";
            // 
            // SiteCreatelbl
            // 
            this.SiteCreatelbl.LocationFloat = new DevExpress.Utils.PointFloat(52.08333F, 122.875F);
            this.SiteCreatelbl.Name = "SiteCreatelbl";
            this.SiteCreatelbl.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.SiteCreatelbl.SizeF = new System.Drawing.SizeF(100F, 23F);
            this.SiteCreatelbl.Text = "Site Name:";
            // 
            // CreateTimeedit
            // 
            this.CreateTimeedit.LocationFloat = new DevExpress.Utils.PointFloat(187.5F, 84.33333F);
            this.CreateTimeedit.Name = "CreateTimeedit";
            this.CreateTimeedit.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.CreateTimeedit.SizeF = new System.Drawing.SizeF(200F, 23F);
            this.CreateTimeedit.Text = "CreateTimeedit";
            // 
            // Createlbl
            // 
            this.Createlbl.LocationFloat = new DevExpress.Utils.PointFloat(52.08333F, 84.33333F);
            this.Createlbl.Name = "Createlbl";
            this.Createlbl.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.Createlbl.SizeF = new System.Drawing.SizeF(109.375F, 23F);
            this.Createlbl.Text = "Creation Time : ";
            // 
            // StatusSubReport
            // 
            this.StatusSubReport.LocationFloat = new DevExpress.Utils.PointFloat(0F, 239.5833F);
            this.StatusSubReport.Name = "StatusSubReport";
            this.StatusSubReport.SizeF = new System.Drawing.SizeF(763F, 78.125F);
            // 
            // xrPageBreak1
            // 
            this.xrPageBreak1.LocationFloat = new DevExpress.Utils.PointFloat(0F, 222.5417F);
            this.xrPageBreak1.Name = "xrPageBreak1";
            // 
            // FirmwareSubReport
            // 
            this.FirmwareSubReport.LocationFloat = new DevExpress.Utils.PointFloat(0F, 466.3333F);
            this.FirmwareSubReport.Name = "FirmwareSubReport";
            this.FirmwareSubReport.SizeF = new System.Drawing.SizeF(763F, 79.16666F);
            // 
            // xrPageBreak2
            // 
            this.xrPageBreak2.LocationFloat = new DevExpress.Utils.PointFloat(0F, 558F);
            this.xrPageBreak2.Name = "xrPageBreak2";
            // 
            // HeaderReport
            // 
            this.HeaderReport.Font = new System.Drawing.Font("Times New Roman", 16F, System.Drawing.FontStyle.Bold);
            this.HeaderReport.LocationFloat = new DevExpress.Utils.PointFloat(52.08333F, 10.00001F);
            this.HeaderReport.Name = "HeaderReport";
            this.HeaderReport.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.HeaderReport.SizeF = new System.Drawing.SizeF(673.0416F, 35.5F);
            this.HeaderReport.StylePriority.UseFont = false;
            this.HeaderReport.StylePriority.UseTextAlignment = false;
            this.HeaderReport.Text = "Firmware Upgrade and Configuration Update Report";
            this.HeaderReport.TextAlignment = DevExpress.XtraPrinting.TextAlignment.TopCenter;
            // 
            // TopMargin
            // 
            this.TopMargin.Name = "TopMargin";
            this.TopMargin.Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0, 100F);
            this.TopMargin.TextAlignment = DevExpress.XtraPrinting.TextAlignment.TopLeft;
            // 
            // BottomMargin
            // 
            this.BottomMargin.HeightF = 245F;
            this.BottomMargin.Name = "BottomMargin";
            this.BottomMargin.Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0, 100F);
            this.BottomMargin.TextAlignment = DevExpress.XtraPrinting.TextAlignment.TopLeft;
            // 
            // UpgradeAndUpdateReport
            // 
            this.Bands.AddRange(new DevExpress.XtraReports.UI.Band[] {
            this.Detail,
            this.TopMargin,
            this.BottomMargin});
            this.Margins = new System.Drawing.Printing.Margins(45, 35, 100, 245);
            this.Version = "10.1";
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

        #endregion
        private DevExpress.XtraReports.UI.XRLabel NumberOfNodes;
        private DevExpress.XtraReports.UI.XRLabel SiteCreatelbl;
        private DevExpress.XtraReports.UI.XRLabel Createlbl;
        public DevExpress.XtraReports.UI.XRLabel NumberNodesedit;
        public DevExpress.XtraReports.UI.XRLabel SiteNameedit;
        public DevExpress.XtraReports.UI.XRLabel CreateTimeedit;
    }
}
