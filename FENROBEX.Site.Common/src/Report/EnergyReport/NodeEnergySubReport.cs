using System;
using System.Collections.Generic;
using DevExpress.XtraCharts;
using FENROBEX.Site.Common.TOU_Data;

namespace FENROBEX.Site.Common.Report.EnergyReport
{
    /// <summary>
    /// A node's total energy per tariff for the period: a pie chart over the totals table.
    /// </summary>
    public class NodeEnergySubReport : DevExpress.XtraReports.UI.XtraReport
    {
        private const int DIGITIS_AFTER_POINT = 4;
        private NodeTotalEnergyTableSubReport _TotalTable;

        public NodeEnergySubReport(string NodeName, DateTime StartTime, DateTime EndTime, TimeSpan GMT)
        {
            InitializeComponent();
            _TotalTable = new NodeTotalEnergyTableSubReport(NodeName, StartTime, EndTime, GMT);
        }

        public void BuildTotalSubReport(Dictionary<Tariff, float> EnergyPerTariffValues)
        {
            Series tariffChartSeries = new Series("Total Energy", ViewType.Pie);
            tariffChartSeries.Label.Visible = true;
            tariffChartSeries.ShowInLegend = true;
            foreach (KeyValuePair<Tariff, float> energyToTariff in new SortedDictionary<Tariff, float>(EnergyPerTariffValues))
            {
                float EnergyValueAfterRound = (float)Math.Round((double)energyToTariff.Value, DIGITIS_AFTER_POINT);
                tariffChartSeries.Points.Add(new SeriesPoint(energyToTariff.Key.Name + " (" + energyToTariff.Key.ID + ")", EnergyValueAfterRound));
            }
            PieChart.Legend.TextVisible = true;
            PieChart.Series.Add(tariffChartSeries);

            _TotalTable.BuildReport(EnergyPerTariffValues);
            TotalTableSubReport.ReportSource = _TotalTable;
        }

        #region Designer

        private void InitializeComponent()
        {
            DevExpress.XtraCharts.ChartTitle chartTitle1 = new DevExpress.XtraCharts.ChartTitle();
            this.Detail = new DevExpress.XtraReports.UI.DetailBand();
            this.TotalTableSubReport = new DevExpress.XtraReports.UI.XRSubreport();
            this.PieChart = new DevExpress.XtraReports.UI.XRChart();
            this.TopMargin = new DevExpress.XtraReports.UI.TopMarginBand();
            this.BottomMargin = new DevExpress.XtraReports.UI.BottomMarginBand();
            // 
            // Detail
            // 
            this.Detail.Controls.AddRange(new DevExpress.XtraReports.UI.XRControl[] {
            this.TotalTableSubReport,
            this.PieChart});
            this.Detail.HeightF = 531F;
            this.Detail.Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0, 100F);
            // 
            // TotalTableSubReport
            // 
            this.TotalTableSubReport.LocationFloat = new DevExpress.Utils.PointFloat(0F, 349.9583F);
            this.TotalTableSubReport.SizeF = new System.Drawing.SizeF(706F, 71.95831F);
            // 
            // PieChart
            // 
            this.PieChart.BorderColor = System.Drawing.SystemColors.ControlText;
            this.PieChart.Borders = DevExpress.XtraPrinting.BorderSide.None;
            this.PieChart.LocationFloat = new DevExpress.Utils.PointFloat(0F, 12.5F);
            this.PieChart.PaletteName = "Pastel Kit";
            this.PieChart.SizeF = new System.Drawing.SizeF(706F, 311.4167F);
            chartTitle1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            chartTitle1.Text = "Total Energy Meter Per Tariff Chart";
            this.PieChart.Titles.AddRange(new DevExpress.XtraCharts.ChartTitle[] {
            chartTitle1});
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
        private DevExpress.XtraReports.UI.XRChart PieChart;
        private DevExpress.XtraReports.UI.XRSubreport TotalTableSubReport;

        #endregion
    }
}
