/*
 * Extends StatisticParamReportBase with IEEE 519 content: a full-width text label and a line chart
 * of cumulative percent-of-time curves. Both controls are placed at DetailBandPostionY inside the
 * Detail band. Only the label moves that position forward, so a chart added after a label starts
 * below it, while anything added after a chart starts at the chart's top. The chart expects a
 * table laid out as Argument/Value column pairs with one series name per pair, the layout
 * BuildDataTableForStatistic produces.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using DevExpress.XtraReports.UI;
using FENROBEX.CommonReport;
using DevExpress.XtraCharts;
using System;
using System.Drawing;
using XtraSeries = DevExpress.XtraCharts.Series;

namespace FENROBEX.Tasks.ExportIEEE519
{
    public class StatisticParamReportIEEE519 : StatisticParamReportBase
    {
        private IContainer components;

        #region Constructor

        public StatisticParamReportIEEE519(IEnumerable<XRControlStyle> styleContainer, int sideMargin)
            : base(styleContainer, sideMargin)
        {
        }

        #endregion

        #region Methods

        //Local
        public void AddTransformerHeatingLabel(string transformerHeatingDesc)
        {
            XRLabel lblTransformerHeating = new XRLabel();
            lblTransformerHeating.Text = transformerHeatingDesc;
            lblTransformerHeating.WidthF = (float)this._pageWidth;
			lblTransformerHeating.LocationF = new PointF(0, this.DetailBandPostionY);
			// The label is placed at the current DetailBandPostionY, and the position is then
			// advanced past it.
			this.DetailBandPostionY += lblTransformerHeating.HeightF;
            
            Detail.Band.Controls.Add(lblTransformerHeating);
        }

        /// <summary>
        /// Adds the statistic chart of the table.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="msrPrmGroupNameList">The series names.</param>
        /// <param name="unitType">The unit type.</param>
        /// <param name="minDataValue">The Minimum Range Value.</param>
        /// <param name="maxDataValue">The Maximum Range Value.</param>
        public void AddStatisticChart(DataTable table, List<string> msrPrmGroupNameList, string unitType, float minDataValue, float maxDataValue)
        {
			float maxRangeValue = maxDataValue;
			float minRangeValue = minDataValue;

            XRChart harmonicChart = new XRChart();

			// An empty table returns before anything is placed, so the new chart is simply
			// discarded and the band is unchanged.
			if (table.Rows.Count == 0)
				return;

			// The chart starts 4 units below the current position and is 460 high by the full page
			// width.
			harmonicChart.LocationF = new PointF(0, this.DetailBandPostionY + 4f);
			harmonicChart.HeightF = 460f;
			harmonicChart.WidthF = (float)this._pageWidth;

			harmonicChart.DataSource = table;

            int columnCount = table.Columns.Count;
            // Even columns bind as numeric arguments and the following odd column as values. The
            // table therefore needs an even column count and at least Columns.Count / 2 names in
            // msrPrmGroupNameList.
            for (int i = 0; i < columnCount; i += 2)
            {
                XtraSeries series = new XtraSeries(msrPrmGroupNameList[i / 2], ViewType.Line);

                series.LabelsVisibility = DevExpress.Utils.DefaultBoolean.False;
                ((LineSeriesView)series.View).LineMarkerOptions.Visible = false;

                harmonicChart.Series.Add(series);
                series.DataSource = table;
                series.ArgumentScaleType = DevExpress.XtraCharts.ScaleType.Numerical;
                series.ArgumentDataMember = table.Columns[i].ColumnName;
                series.ValueScaleType = DevExpress.XtraCharts.ScaleType.Numerical;
                series.ValueDataMembers.AddRange(new string[] { table.Columns[i + 1].ColumnName });
            }

            XYDiagram diagram = (XYDiagram)harmonicChart.Diagram;

            Legend legend = harmonicChart.Legend;

			this.LegendStyle(legend);
			
			diagram.AxisX.Title.Text = "Percent of time";
			diagram.AxisX.Title.Visible = true;
			// unitType is appended to the label text of both axes.
			diagram.AxisX.Label.TextPattern = "{A}" + unitType;
            
            diagram.AxisY.Title.Text = "Percent of fundamental";
            diagram.AxisY.Title.Visible = true;
			diagram.AxisY.Label.TextPattern = "{V}" + unitType;
			
			// The Y range is fixed to the caller's minimum and maximum, such as those from
			// FindMinMaxDataValue, while X is fixed to 0 to 100 to match the percent-of-time
			// arguments.
			diagram.AxisY.VisualRange.SetMinMaxValues(minRangeValue, maxRangeValue);
			diagram.AxisY.WholeRange.SetMinMaxValues(minRangeValue, maxRangeValue);
			diagram.AxisY.VisualRange.SideMarginsValue = 1;
			
			diagram.AxisX.VisualRange.SetMinMaxValues(0, 100);
			diagram.AxisX.WholeRange.SetMinMaxValues(0, 100);
			diagram.AxisX.VisualRange.SideMarginsValue = 0;
			
            Detail.Band.Controls.Add(harmonicChart);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
