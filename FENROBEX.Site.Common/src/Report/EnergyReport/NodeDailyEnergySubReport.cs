using System;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.XtraCharts;
using FENROBEX.Site.Common.TOU_Data;

namespace FENROBEX.Site.Common.Report.EnergyReport
{
    /// <summary>
    /// A node's energy per tariff for each day: a chart of the given view, one series per tariff,
    /// over the daily table.
    /// </summary>
    public class NodeDailyEnergySubReport : DevExpress.XtraReports.UI.XtraReport
    {
        private const int DIGITIS_AFTER_POINT = 4;
        private ViewType _ChartViewType;
        private Dictionary<int, Series> _ChartSeriesCollection;

        public NodeDailyEnergySubReport(ViewType ChartViewType)
        {
            InitializeComponent();
            _ChartViewType = ChartViewType;
            _ChartSeriesCollection = new Dictionary<int, Series>();
        }

        /// <summary>Keys are the ticks of each day's midnight.</summary>
        public void BuildDailySubReport(Dictionary<long, Dictionary<Tariff, float>> DailyEnergyPerTariffValues)
        {
            foreach (KeyValuePair<long, Dictionary<Tariff, float>> dailyEnergyToNode in new SortedDictionary<long, Dictionary<Tariff, float>>(DailyEnergyPerTariffValues))
            {
                string dayName = new DateTime(dailyEnergyToNode.Key).ToString("MM/dd/yyyy");
                foreach (KeyValuePair<Tariff, float> energyToTariff in new SortedDictionary<Tariff, float>(dailyEnergyToNode.Value))
                {
                    Tariff tariff = energyToTariff.Key;
                    if (!_ChartSeriesCollection.ContainsKey(tariff.ID))
                    {
                        Series tariffChartSeries = new Series(tariff.Name + " (" + tariff.ID + ")", _ChartViewType);
                        tariffChartSeries.Label.Visible = false;
                        tariffChartSeries.ShowInLegend = true;
                        _ChartSeriesCollection.Add(tariff.ID, tariffChartSeries);
                        DailyChart.Series.Add(tariffChartSeries);
                    }
                    float EnergyValueAfterRound = (float)Math.Round((double)energyToTariff.Value, DIGITIS_AFTER_POINT);
                    _ChartSeriesCollection[tariff.ID].Points.Add(new SeriesPoint(dayName, EnergyValueAfterRound));
                }
            }
            DailyChart.Legend.TextVisible = true;

            if (DailyChart.Diagram is XYDiagram diagram)
            {
                diagram.AxisX.Title.Text = "Date";
                diagram.AxisX.Title.Font = new Font(FontFamily.GenericSansSerif, 8f, FontStyle.Regular);
                diagram.AxisX.Title.Visible = true;
                diagram.AxisY.Title.Text = "Energy";
                diagram.AxisY.Title.Font = new Font(FontFamily.GenericSansSerif, 8f, FontStyle.Regular);
                diagram.AxisY.Title.Visible = true;
            }

            NodeDailyEnergyTableSubReport dailyTable = new NodeDailyEnergyTableSubReport();
            dailyTable.BuildReport(DailyEnergyPerTariffValues);
            DailyTableSubReport.ReportSource = dailyTable;
        }

        #region Designer

        private void InitializeComponent()
        {
            DevExpress.XtraCharts.ChartTitle chartTitle1 = new DevExpress.XtraCharts.ChartTitle();
            this.Detail = new DevExpress.XtraReports.UI.DetailBand();
            this.DailyTableSubReport = new DevExpress.XtraReports.UI.XRSubreport();
            this.DailyChart = new DevExpress.XtraReports.UI.XRChart();
            this.TopMargin = new DevExpress.XtraReports.UI.TopMarginBand();
            this.BottomMargin = new DevExpress.XtraReports.UI.BottomMarginBand();
            // 
            // Detail
            // 
            this.Detail.Controls.AddRange(new DevExpress.XtraReports.UI.XRControl[] {
            this.DailyTableSubReport,
            this.DailyChart});
            this.Detail.HeightF = 531F;
            this.Detail.Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0, 100F);
            // 
            // DailyTableSubReport
            // 
            this.DailyTableSubReport.LocationFloat = new DevExpress.Utils.PointFloat(0F, 349.9583F);
            this.DailyTableSubReport.SizeF = new System.Drawing.SizeF(706F, 71.95831F);
            // 
            // DailyChart
            // 
            this.DailyChart.BorderColor = System.Drawing.SystemColors.ControlText;
            this.DailyChart.Borders = DevExpress.XtraPrinting.BorderSide.None;
            this.DailyChart.LocationFloat = new DevExpress.Utils.PointFloat(0F, 12.5F);
            this.DailyChart.PaletteName = "Pastel Kit";
            this.DailyChart.SizeF = new System.Drawing.SizeF(706F, 311.4167F);
            chartTitle1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            chartTitle1.Text = "Daily Energy Meter Per Tariff Chart";
            this.DailyChart.Titles.AddRange(new DevExpress.XtraCharts.ChartTitle[] {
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
        private DevExpress.XtraReports.UI.XRChart DailyChart;
        private DevExpress.XtraReports.UI.XRSubreport DailyTableSubReport;

        #endregion
    }
}
