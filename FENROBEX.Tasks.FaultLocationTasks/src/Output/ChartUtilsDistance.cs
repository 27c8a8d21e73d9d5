/*
 * Builds the fault-distance chart, with one line series per detected fault showing that fault's
 * result as a percentage over time. The data source takes its timestamps from the first fault's
 * result vector, keeps only samples within 40 ms of that fault's start and end, and fills one
 * Value_j column per fault by the same sample index. CreateDistanceChart binds the series to that
 * table and fixes the Y axis to 0–100 %. It sets the X scale from the table's first and last rows,
 * and falls back to the container's fault times when that fails.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DevExpress.XtraCharts;
using DevExpress.XtraReports.UI;
using FENROBEX.Tasks.ExportFaultLocationCommon.Data;
using FENROBEX.Tasks.ExportFaultLocationCommon.Utils;
using FENROBEX.Translator;
using FENROBEX.CommonUI.Utils;
using TelroLor;

namespace FENROBEX.Tasks.FaultLocationTasks.Output
{
    public static partial class ChartUtils
    {
        /// <summary>
        /// Values of every fault are matched by the sample index i of the first fault, not by time.
        /// A fault with a shorter result vector gets NaN for the missing indexes.
        /// </summary>
        public static DataTable CreateDatasourceForDistanceChartSeries(FaultDataContainer datacontainer)
        {
            System.Data.DataTable table = new DataTable();

            table.Columns.Add(ARGUMENT_COLUMN_NAME, typeof(DateTime));
            for (int i = 0; i < datacontainer.DetectedFaults.Count; i++)
            {
                table.Columns.Add($"{VALUE_COLUMN_NAME}_{ i }", typeof(double));
            }

            // With no detected faults the table has only the TimeStamp column and no rows.
            if (datacontainer.DetectedFaults.Count > 0)
            {
                // add time vector
                var firstFaultEvent = datacontainer.DetectedFaults.First();
                for (var i = 0; i < firstFaultEvent.ResultVector.Count; i++)
                {
                    Tuple<double, PQZDateTime> resultItem = firstFaultEvent.ResultVector[i];

                    // Both bounds are strict. For a fault from 10.000 s to 10.200 s, samples with
                    // 9.960 s < t < 10.240 s are kept.
                    if (new PQZDateTime(resultItem.Item2.DateTime) > new PQZDateTime(firstFaultEvent.StartTime.TicksTelroLor - PQZTimeSpan.FromMilliseconds(40).TicksTelroLor))
                    {
                        if (new PQZDateTime(resultItem.Item2.DateTime) < new PQZDateTime(firstFaultEvent.EndTime.TicksTelroLor + PQZTimeSpan.FromMilliseconds(40).TicksTelroLor))
                        {
                            // eliminate edge cases
                            DataRow row = table.NewRow();
                            row[ARGUMENT_COLUMN_NAME] = resultItem.Item2.DateTime.Add(datacontainer.ClientOffset.TimeSpanDateTimeFormat);

                            for (int j = 0; j < datacontainer.DetectedFaults.Count; j++)
                            {
                                var series = datacontainer.DetectedFaults[j];

                                // Item1 is a ratio turned into a percent, so 0.37 becomes 37.
                                double val = i < series.ResultVector.Count ? series.ResultVector[i].Item1 * 100 : double.NaN;
                                // Values outside 0–100 become NaN, e.g. a ratio of 1.05 gives 105
                                // and is dropped; NaN fails both comparisons and stays NaN.
                                if (val < 0 || 100 < val)
                                {
                                    val = double.NaN;
                                }


                                row[$"{VALUE_COLUMN_NAME}_{j}"] = val;

                            }
                            table.Rows.Add(row);
                        }
                    }
                }
            }

            return table;
        }

        /// <summary>
        /// Adds the distance series and configures legend and axes in place on the given chart;
        /// every series is bound to the same table.
        /// </summary>
        public static void CreateDistanceChart(FaultDataContainer datacontainer, XRChart chart)
        {
            String seriesTransientFaultDistanceDescription = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Charts_SeriesName_Distance", "Fault distance (%)");

            var table = CreateDatasourceForDistanceChartSeries(datacontainer);

            // create series
            for (int i = 0; i < datacontainer.DetectedFaults.Count; i++)
            {
                // The legend text is the translated "Fault distance (%)" label followed by the
                // fault type description.
                string seriesName = seriesTransientFaultDistanceDescription + " " + EnumHelper.Description(datacontainer.DetectedFaults[i].FaultType);

                string valueColumn = $"{VALUE_COLUMN_NAME}_{i}";

                Series s = new Series(seriesName, ViewType.Line)
                {
                    DataSource = table,
                };
                chart.Series.Add(s);
                s.LabelsVisibility = DevExpress.Utils.DefaultBoolean.False;
                s.ArgumentScaleType = ScaleType.DateTime;
                s.ArgumentDataMember = table.Columns[0].ColumnName;
                s.ValueDataMembers.AddRange(new[] { valueColumn });

                // WARN 1.  Only LineChart define markers visibility
                var pointView = s.View as LineSeriesView;
                pointView.MarkerVisibility = DevExpress.Utils.DefaultBoolean.False;
            }

            // diagram config
            chart.Legend.AlignmentHorizontal = LegendAlignmentHorizontal.Center;
            chart.Legend.AlignmentVertical = LegendAlignmentVertical.BottomOutside;
            chart.Legend.Margins.All = 8;
            chart.Legend.Direction = LegendDirection.LeftToRight;
            chart.Legend.EquallySpacedItems = true;
            chart.Legend.HorizontalIndent = 8;
            chart.Legend.VerticalIndent = 8;
            chart.Legend.TextVisible = true;
            chart.Legend.TextOffset = 8;
            chart.Legend.MarkerVisible = true;
            chart.Legend.Padding.All = 4;
            chart.Legend.BackColor = System.Drawing.Color.Beige;

            // Same legend layout as CreateChart, but with a solid fill instead of a gradient.
            chart.Legend.FillStyle.FillMode = FillMode.Solid;

            // resolve Axis Y min, max and step
            double resultObject = datacontainer.GetDistance();
            // Fixed to 0–100, matching the range the data source keeps; anything outside it was
            // already turned into NaN.
            double axisYMaxValue = 100;
            double axisYMinValue = 0;

            XYDiagram diagram = chart.Diagram as XYDiagram;
            diagram.AxisY.WholeRange.SetMinMaxValues(axisYMinValue, axisYMaxValue);
            diagram.AxisY.VisualRange.SetMinMaxValues(axisYMinValue, axisYMaxValue);
            // Appends a percent sign to each Y axis value label.
            diagram.AxisY.Label.TextPattern = "{V}%";
            diagram.AxisY.DateTimeScaleOptions.GridSpacing = 1;

            diagram.AxisY.VisualRange.SideMarginsValue = 5;


            // set axis x scale

            // WARN X axis measure unit is changed to show detail result even if orignal event is under 2s

            var startFrom = datacontainer.SourceData.CommonTimeVector[datacontainer.GetStartIndex()];
            var endTo = datacontainer.SourceData.CommonTimeVector[datacontainer.GetEndIndex()];

            var lowMargin = startFrom.AddMilliseconds(-1 * FaultCalcUtils.START_FAULT_MARGIN_MS);
            if (lowMargin < datacontainer.FaultStartTime)
            {
                lowMargin = datacontainer.SourceData.CommonTimeVector[0];
            }

            try
            {
                // An empty table, meaning no faults or no samples inside the window, makes Rows[0]
                // throw and sends control to the fallback.
                var start = (DateTime)table.Rows[0][ARGUMENT_COLUMN_NAME];
                var end = (DateTime)table.Rows[table.Rows.Count - 1][ARGUMENT_COLUMN_NAME];

                diagram.AxisX.DateTimeScaleOptions.MeasureUnit = ChartUtils.SetMeasurmentUnits(start, end);
                diagram.AxisX.DateTimeScaleOptions.GridAlignment = ChartUtils.SetAlinghment(start, end);
                diagram.AxisX.DateTimeScaleOptions.GridSpacing = ChartUtils.SetInterval(start, end);
                diagram.AxisX.Label.TextPattern = ChartUtils.SetDateTimeFormat(start, end);
            }
            catch(Exception ex)
            {
                FENROBEX.CommonUI.Utils.UILoggerUtils.LogException(ex);

                // The fallback derives the scale settings from FaultStartTimeWithMargins to
                // FaultEndTime. It then pins the X range to the margin-adjusted start and end
                // samples shifted by the client offset, with no side margin.
                diagram.AxisX.DateTimeScaleOptions.MeasureUnit = ChartUtils.SetMeasurmentUnits(datacontainer.FaultStartTimeWithMargins.DateTime, datacontainer.FaultEndTime.DateTime);
                diagram.AxisX.DateTimeScaleOptions.GridAlignment = ChartUtils.SetAlinghment(datacontainer.FaultStartTimeWithMargins.DateTime, datacontainer.FaultEndTime.DateTime);
                diagram.AxisX.DateTimeScaleOptions.GridSpacing = ChartUtils.SetInterval(datacontainer.FaultStartTimeWithMargins.DateTime, datacontainer.FaultEndTime.DateTime);
                diagram.AxisX.Label.TextPattern = ChartUtils.SetDateTimeFormat(datacontainer.FaultStartTimeWithMargins.DateTime, datacontainer.FaultEndTime.DateTime);

                var endtime = lowMargin.DateTime.Add(datacontainer.ClientOffset.TimeSpanDateTimeFormat);
                var endtimestamp = endTo.DateTime.Add(datacontainer.ClientOffset.TimeSpanDateTimeFormat);

                diagram.AxisX.WholeRange.SetMinMaxValues(endtime, endtimestamp);
                diagram.AxisX.VisualRange.SetMinMaxValues(endtime, endtimestamp);

                diagram.AxisX.VisualRange.SideMarginsValue = 0;
            }


        }

    }
}
