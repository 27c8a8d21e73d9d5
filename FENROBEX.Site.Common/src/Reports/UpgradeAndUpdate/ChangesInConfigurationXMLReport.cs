namespace FENROBEX.Site.Common.Reports.UpgradeAndUpdate
{
    /// <summary>
    /// One node's configuration changes: a title line naming the node and the changes XML as rich
    /// text. The caller fills both controls.
    /// </summary>
    public class ChangesInConfigurationXMLReport : DevExpress.XtraReports.UI.XtraReport
    {
        public DevExpress.XtraReports.UI.XRLabel NodeNameedit;
        public DevExpress.XtraReports.UI.XRRichText XmlBox;

        public ChangesInConfigurationXMLReport()
        {
            InitializeComponent();
        }

        #region Designer

        private void InitializeComponent()
        {
            this.Detail = new DevExpress.XtraReports.UI.DetailBand();
            this.NodeNameedit = new DevExpress.XtraReports.UI.XRLabel();
            this.XmlBox = new DevExpress.XtraReports.UI.XRRichText();
            this.TopMargin = new DevExpress.XtraReports.UI.TopMarginBand();
            this.BottomMargin = new DevExpress.XtraReports.UI.BottomMarginBand();
            // 
            // NodeNameedit
            // 
            this.NodeNameedit.Font = new System.Drawing.Font("Times New Roman", 12F, System.Drawing.FontStyle.Bold);
            this.NodeNameedit.LocationFloat = new DevExpress.Utils.PointFloat(48.95833F, 0F);
            this.NodeNameedit.SizeF = new System.Drawing.SizeF(673.0416F, 23F);
            // 
            // XmlBox
            // 
            this.XmlBox.CanGrow = true;
            this.XmlBox.LocationFloat = new DevExpress.Utils.PointFloat(48.95833F, 30F);
            this.XmlBox.SizeF = new System.Drawing.SizeF(673.0416F, 40F);
            this.Detail.Controls.AddRange(new DevExpress.XtraReports.UI.XRControl[] {
            this.NodeNameedit,
            this.XmlBox});
            this.Detail.HeightF = 75F;
            this.TopMargin.HeightF = 0F;
            this.BottomMargin.HeightF = 0F;
            this.Bands.AddRange(new DevExpress.XtraReports.UI.Band[] {
            this.Detail,
            this.TopMargin,
            this.BottomMargin});
            this.Margins = new System.Drawing.Printing.Margins(51, 74, 0, 0);
        }

        #endregion

        private DevExpress.XtraReports.UI.DetailBand Detail;
        private DevExpress.XtraReports.UI.TopMarginBand TopMargin;
        private DevExpress.XtraReports.UI.BottomMarginBand BottomMargin;
    }
}
