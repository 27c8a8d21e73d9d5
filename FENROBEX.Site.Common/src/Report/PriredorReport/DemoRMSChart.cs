using System;
using System.Collections.Generic;
using DevExpress.XtraCharts;

namespace FENROBEX.Site.Common.Report.PriredorReport
{
    /// <summary>
    /// One Priredor event chart: each added area spans a graph's minimum to maximum over time,
    /// with the chart's description printed under it.
    /// </summary>
    public class DemoRMSChart : DevExpress.XtraReports.UI.XtraReport
    {
        public DemoRMSChart(string ChartName, string ChartDescription)
        {
            InitializeComponent();
            ChartTitle.Text = ChartName;
            DescriptionLabel.Text = ChartDescription;
        }

        /// <summary>
        /// The three lists are read together by index, so they must have the same length.
        /// </summary>
        public void AddAreaToChart(List<DateTime> TimeList, List<float> MinValues, List<float> MaxValues, string Phase)
        {
            Series areaSeries = new Series(Phase, ViewType.RangeArea);
            areaSeries.ShowInLegend = !string.IsNullOrEmpty(Phase);
            for (int i = 0; i < TimeList.Count; i++)
            {
                areaSeries.Points.Add(new SeriesPoint(TimeList[i], MinValues[i], MaxValues[i]));
            }
            RMSChart.Series.Add(areaSeries);
        }

        #region Designer

        private void InitializeComponent()
        {
            this.ChartTitle = new DevExpress.XtraCharts.ChartTitle();
            this.Detail = new DevExpress.XtraReports.UI.DetailBand();
            this.RMSChart = new DevExpress.XtraReports.UI.XRChart();
            this.DescriptionLabel = new DevExpress.XtraReports.UI.XRLabel();
            this.TopMargin = new DevExpress.XtraReports.UI.TopMarginBand();
            this.BottomMargin = new DevExpress.XtraReports.UI.BottomMarginBand();
            // 
            // Detail
            // 
            this.Detail.Controls.AddRange(new DevExpress.XtraReports.UI.XRControl[] {
            this.RMSChart,
            this.DescriptionLabel});
            this.Detail.HeightF = 420F;
            this.Detail.Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0, 100F);
            // 
            // RMSChart
            // 
            this.RMSChart.Borders = DevExpress.XtraPrinting.BorderSide.None;
            this.RMSChart.LocationFloat = new DevExpress.Utils.PointFloat(0F, 12.5F);
            this.RMSChart.SizeF = new System.Drawing.SizeF(706F, 340F);
            this.ChartTitle.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.RMSChart.Titles.Add(this.ChartTitle);
            // 
            // DescriptionLabel
            // 
            this.DescriptionLabel.LocationFloat = new DevExpress.Utils.PointFloat(0F, 360F);
            this.DescriptionLabel.Multiline = true;
            this.DescriptionLabel.SizeF = new System.Drawing.SizeF(706F, 46F);
            this.BottomMargin.HeightF = 77F;
            this.Bands.AddRange(new DevExpress.XtraReports.UI.Band[] {
            this.Detail,
            this.TopMargin,
            this.BottomMargin});
            this.Margins = new System.Drawing.Printing.Margins(68, 76, 100, 77);
        }

        #endregion

        #region Report Controls

        private DevExpress.XtraReports.UI.DetailBand Detail;
        private DevExpress.XtraReports.UI.TopMarginBand TopMargin;
        private DevExpress.XtraReports.UI.BottomMarginBand BottomMargin;
        private DevExpress.XtraReports.UI.XRChart RMSChart;
        private DevExpress.XtraReports.UI.XRLabel DescriptionLabel;
        private DevExpress.XtraCharts.ChartTitle ChartTitle;

        #endregion
    }
}
