/*
 * Builds a report section that shows energy per tariff for each month, both as a side-by-side bar
 * chart and as a summary table in a nested subreport. BuildMonthlySubReport walks the input months
 * in dictionary order. It creates one bar series per tariff ID the first time that ID appears,
 * adds one rounded point per month to that series, and records a matching table row. After the
 * loop it styles the axes and binds the collected rows to the nested subreport. Series, rows and
 * seen months are kept in instance fields, so a second call on the same instance adds to the
 * earlier data.
 */
using DevExpress.XtraCharts;
using FENROBEX.Site.Common.CommonObjects;
using FENROBEX.Site.Common.TOU_Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;

namespace FENROBEX.Site.Common.Report.EnergyReport
{
    public class NodeMonthlyEnergySubReport : DevExpress.XtraReports.UI.XtraReport
    {
        private const int DIGITIS_AFTER_POINT = 4;
        /// <summary>
        /// Maps tariff ID to its chart series, so each ID gets a single series across all months.
        /// The series name comes from the first tariff seen with that ID.
        /// </summary>
        private Dictionary<int, Series> _BarChartSeriesCollection;
        private List<TariffDataTableObject> _TariffDataTableObject;
        /// <summary>
        /// Months that already have a table row. Later rows for the same month leave the date cell
        /// blank.
        /// </summary>
        private List<string> _MonthsNameList;


        public NodeMonthlyEnergySubReport()
        {
            InitializeComponent();
            _BarChartSeriesCollection = new Dictionary<int, Series>();
            _TariffDataTableObject = new List<TariffDataTableObject>();
            _MonthsNameList = new List<string>();
        }

        public void BuildMonthlySubReport(Dictionary<long, Dictionary<Tariff, float>> MonthlyEnergyPerTariffValues)
        {

            // With no input, one empty unnamed series is added and the legend is shown. The loop
            // below then adds nothing, and the summary table is built with no rows.
            if (MonthlyEnergyPerTariffValues.Count == 0)
            {
                Series tariffChartSeries = new Series();
                tariffChartSeries.Label.Visible = true;
                tariffChartSeries.ShowInLegend = true;
                BarChart.Legend.TextVisible = true;
                BarChart.Series.Add(tariffChartSeries);
            }

            foreach (KeyValuePair<long, Dictionary<Tariff, float>> monthlyEnergyToNode in MonthlyEnergyPerTariffValues)
            {
                // Sorting uses the default comparer for Tariff, which throws if Tariff cannot be
                // compared. The sort order fixes the order of tariff rows within each month.
                SortedDictionary<Tariff, float> sortedMonthlyEnergyToNode = new SortedDictionary<Tariff, float>(monthlyEnergyToNode.Value);

                // The key is read as ticks. The month is not zero-padded, so March gives "3/"
                // followed by the year.
                DateTime calculationTime = new DateTime(monthlyEnergyToNode.Key);
                string monthName = calculationTime.Month + "/" + calculationTime.Year;

                foreach (KeyValuePair<Tariff, float> energyToTariff in sortedMonthlyEnergyToNode)
                {

                    Tariff tariff = energyToTariff.Key;
                    if (!_BarChartSeriesCollection.ContainsKey(tariff.ID))
                    {
                        AddNewSeries(tariff);
                    }

                    Series tariffSeries = _BarChartSeriesCollection[tariff.ID];


                    // For example, 1.234567 rounds to 1.2346. The same rounded value is used for
                    // both the bar and the table row.
                    float EnergyValueAfterRound = (float)Math.Round((double)energyToTariff.Value, DIGITIS_AFTER_POINT);
                    tariffSeries.Points.Add(new SeriesPoint(monthName, EnergyValueAfterRound));

                    AddTariffObjectToSummery(monthName, energyToTariff.Key.Name, EnergyValueAfterRound);

                }
            }
            SetAxis();
            BuildTariffCollectionSummery();
        }

        private void AddTariffObjectToSummery(string MonthName, string TariffName, float EnergyValue)
        {
            TariffDataTableObject tariffDataTableObject = new TariffDataTableObject();
            // Only the first row of a month shows its label. This works because all rows of one
            // month are added one after another by the inner loop.
            if (_MonthsNameList.Contains(MonthName))
            {
                tariffDataTableObject.Date = String.Empty;
            }
            else
            {
                _MonthsNameList.Add(MonthName);
                tariffDataTableObject.Date = MonthName;
            }

            // A nonzero value uses "N4", which adds group separators and four decimals, so 1234.5
            // becomes "1,234.5000" in an en-US culture. Zero is shown as "0".
            if (EnergyValue != 0)
            {
                tariffDataTableObject.EnergyValue = EnergyValue.ToString("N4");
            }
            else
            {
                tariffDataTableObject.EnergyValue = EnergyValue.ToString();
            }

            tariffDataTableObject.TariffName = TariffName;
            _TariffDataTableObject.Add(tariffDataTableObject);
        }
        private void BuildTariffCollectionSummery()
        {
            // Runs once all rows are collected. Each call creates a new subreport that replaces
            // the previous ReportSource.
            TariffDateTableSubReport tariffDateTableSubReport = new TariffDateTableSubReport(_TariffDataTableObject, "Monthly Energy Summery");
            tariffDateTableSubReport.BindData();
            TariffDateTableSubReport.ReportSource = tariffDateTableSubReport;
        }

        private void AddNewSeries(Tariff tariff)
        {
            // The legend text joins the tariff name and ID, such as "Peak (2)". Bar labels are
            // hidden.
            Series tariffChartSeries = new Series(tariff.Name + " (" + tariff.ID + ")", ViewType.Bar);
            tariffChartSeries.Label.Visible = false;
            tariffChartSeries.ShowInLegend = true;
            _BarChartSeriesCollection.Add(tariff.ID, tariffChartSeries);
            BarChart.Legend.TextVisible = true;
            BarChart.Series.Add(tariffChartSeries);
        }

        private void SetAxis()
        {
            // The cast throws InvalidCastException if the chart's diagram is not an XYDiagram.
            XYDiagram diagram = ((XYDiagram)(this.BarChart.Diagram));
            diagram.AxisX.Title.Text = "Date";
            diagram.AxisX.Title.Font = new Font(FontFamily.GenericSansSerif, 8f, FontStyle.Regular);
            diagram.AxisX.Title.Visible = true;
            diagram.AxisX.Label.TextColor = Color.Red;

            diagram.AxisY.Title.Text = "Energy";
            diagram.AxisY.Title.Font = new Font(FontFamily.GenericSansSerif, 8f, FontStyle.Regular);
            diagram.AxisY.Title.Visible = true;
            diagram.AxisY.Label.TextColor = Color.Blue;
        }

        #region Designer

        protected override void Dispose(bool disposing)
        {
            // components is never assigned in InitializeComponent, so the null check is what keeps
            // this from throwing.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            DevExpress.XtraCharts.SideBySideBarSeriesLabel sideBySideBarLabel1 = new DevExpress.XtraCharts.SideBySideBarSeriesLabel();
            DevExpress.XtraCharts.ChartTitle chartTitle1 = new DevExpress.XtraCharts.ChartTitle();
            this.Detail = new DevExpress.XtraReports.UI.DetailBand();
            this.TariffDateTableSubReport = new DevExpress.XtraReports.UI.XRSubreport();
            this.BarChart = new DevExpress.XtraReports.UI.XRChart();
            this.TopMargin = new DevExpress.XtraReports.UI.TopMarginBand();
            this.BottomMargin = new DevExpress.XtraReports.UI.BottomMarginBand();
            ((System.ComponentModel.ISupportInitialize)(this.BarChart)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(sideBySideBarLabel1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // Detail
            // 
            this.Detail.Controls.AddRange(new DevExpress.XtraReports.UI.XRControl[] {
            this.TariffDateTableSubReport,
            this.BarChart});
            this.Detail.HeightF = 531F;
            this.Detail.Name = "Detail";
            this.Detail.Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0, 100F);
            this.Detail.TextAlignment = DevExpress.XtraPrinting.TextAlignment.TopLeft;
            // 
            // TariffDateTableSubReport
            // 
            this.TariffDateTableSubReport.LocationFloat = new DevExpress.Utils.PointFloat(0.0001271566F, 349.9583F);
            this.TariffDateTableSubReport.Name = "TariffDateTableSubReport";
            this.TariffDateTableSubReport.SizeF = new System.Drawing.SizeF(705.9999F, 71.95831F);
            // 
            // BarChart
            // 
            this.BarChart.BorderColor = System.Drawing.SystemColors.ControlText;
            this.BarChart.Borders = DevExpress.XtraPrinting.BorderSide.None;
            this.BarChart.LocationFloat = new DevExpress.Utils.PointFloat(0F, 12.5F);
            this.BarChart.Name = "BarChart";
            this.BarChart.PaletteName = "Pastel Kit";
            this.BarChart.SeriesSerializable = new DevExpress.XtraCharts.Series[0];
            sideBySideBarLabel1.LineVisible = true;
            this.BarChart.SeriesTemplate.Label = sideBySideBarLabel1;
            this.BarChart.SizeF = new System.Drawing.SizeF(706F, 311.4167F);
            chartTitle1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            chartTitle1.Text = "Monthly Energy Meter Per Tariff Chart";
            this.BarChart.Titles.AddRange(new DevExpress.XtraCharts.ChartTitle[] {
            chartTitle1});
            // 
            // TopMargin
            // 
            this.TopMargin.Name = "TopMargin";
            this.TopMargin.Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0, 100F);
            this.TopMargin.TextAlignment = DevExpress.XtraPrinting.TextAlignment.TopLeft;
            // 
            // BottomMargin
            // 
            this.BottomMargin.HeightF = 77F;
            this.BottomMargin.Name = "BottomMargin";
            this.BottomMargin.Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0, 100F);
            this.BottomMargin.TextAlignment = DevExpress.XtraPrinting.TextAlignment.TopLeft;
            // 
            // NodeMonthlyEnergySubReport
            // 
            this.Bands.AddRange(new DevExpress.XtraReports.UI.Band[] {
            this.Detail,
            this.TopMargin,
            this.BottomMargin});
            this.Margins = new System.Drawing.Printing.Margins(68, 76, 100, 77);
            this.Version = "10.1";
            ((System.ComponentModel.ISupportInitialize)(sideBySideBarLabel1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.BarChart)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

        #endregion

        #region Private Fields

        private System.ComponentModel.IContainer components;

        #endregion

        #region Report Controls

        private DevExpress.XtraReports.UI.DetailBand Detail;
        private DevExpress.XtraReports.UI.TopMarginBand TopMargin;
        private DevExpress.XtraReports.UI.BottomMarginBand BottomMargin;
        private DevExpress.XtraReports.UI.XRChart BarChart;
        private DevExpress.XtraReports.UI.XRSubreport TariffDateTableSubReport;

        #endregion
    }
}
