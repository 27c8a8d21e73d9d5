/*
 * Builds DevExpress report line charts of measured parameter values over time, and picks the
 * time-axis settings from the length of the shown period. CreateChart first requires every
 * parameter to have OK status. It then flattens the time vector and the values into one DataTable,
 * which holds a TimeStamp column and one Value_i column per parameter, and binds one line series
 * to each column. It then sets the legend, the Y range and custom Y labels, and the X scale. The
 * four duration methods branch on the same bands up to 24 hours, so unit, alignment, spacing and
 * label format stay consistent; the distance chart reuses them.
 */
using DevExpress.XtraCharts;
using DevExpress.XtraReports.UI;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using FENROBEX.Tasks.ExportFaultLocationCommon.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Events;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Common.Units;
using FENROBEX.CommonReport;
using TelroLor;

namespace FENROBEX.Tasks.FaultLocationTasks.Output
{
    public static partial class ChartUtils
    {
        /// <summary>
        /// Column names shared by every chart table built here; value columns are named by
        /// appending "_" and the series index, e.g. Value_0, Value_1.
        /// </summary>
        internal const string ARGUMENT_COLUMN_NAME = "TimeStamp";
        internal const string VALUE_COLUMN_NAME = "Value";

        /// <summary>
        /// Maps end minus start to an axis unit. The 3 s bound is inclusive and the others are
        /// exclusive, so exactly 3 s gives Millisecond and 45 s gives Second. A negative span,
        /// where end is before start, also gives Millisecond.
        /// </summary>
        public static DateTimeMeasureUnit SetMeasurmentUnits(DateTime start, DateTime end)
        {
            TimeSpan duration = end - start;

            if (duration <= TimeSpan.FromSeconds(3))
            {
                return DateTimeMeasureUnit.Millisecond;
            }
            else if (duration < TimeSpan.FromMinutes(1))
            {
                return DateTimeMeasureUnit.Second;
            }
            else if (duration < TimeSpan.FromMinutes(60))
            {
                return DateTimeMeasureUnit.Minute;
            }
            else if (duration < TimeSpan.FromHours(24))
            {
                return DateTimeMeasureUnit.Hour;
            }
            else if (duration < TimeSpan.FromDays(60))
            {
                return DateTimeMeasureUnit.Day;
            }
            else if (duration < TimeSpan.FromDays(100))
            {
                return DateTimeMeasureUnit.Week;
            }
            else
            {
                return DateTimeMeasureUnit.Quarter;
            }
        }

        /// <summary>
        /// Uses the same bands as SetMeasurmentUnits, so grid lines snap to the same unit the axis
        /// measures in; e.g. 2 hours gives Hour for both.
        /// </summary>
        public static DateTimeGridAlignment SetAlinghment(DateTime start, DateTime end)
        {
            TimeSpan duration = end - start;

            if (duration <= TimeSpan.FromSeconds(3))
            {
                return DateTimeGridAlignment.Millisecond;
            }
            else if (duration < TimeSpan.FromMinutes(1))
            {
                return DateTimeGridAlignment.Second;
            }
            else if (duration < TimeSpan.FromMinutes(60))
            {
                return DateTimeGridAlignment.Minute;
            }
            else if (duration < TimeSpan.FromHours(24))
            {
                return DateTimeGridAlignment.Hour;
            }
            else if (duration < TimeSpan.FromDays(60))
            {
                return DateTimeGridAlignment.Day;
            }
            else if (duration < TimeSpan.FromDays(100))
            {
                return DateTimeGridAlignment.Week;
            }
            else
            {
                return DateTimeGridAlignment.Quarter;
            }
        }

        /// <summary>
        /// The {A:...} pattern formats the argument value. At 3 s or less only the milliseconds are
        /// shown, so 12:00:01.250 reads "250ms". From 1 hour up to 7 days the label is hours and
        /// minutes, and from 7 days on it is hours only.
        /// </summary>
        public static string SetDateTimeFormat(DateTime start, DateTime end)
        {
            TimeSpan duration = end - start;

            if (duration <= TimeSpan.FromSeconds(3))
            {
                return "{A:fff}ms";
            }
            else if (duration < TimeSpan.FromMinutes(1))
            {
                return "{A:ss.fff}";
            }
            else if (duration < TimeSpan.FromHours(1))
            {
                return "{A:mm.ss}";
            }
            else if (duration < TimeSpan.FromHours(24))
            {
                return "{A:HH.mm}";
            }
            else if (duration < TimeSpan.FromDays(7))
            {
                return "{A:HH.mm}";
            }
            else
            {
                return "{A:HH}";
            }

        }

        /// <summary>
        /// Returns grid spacing counted in the unit chosen by SetMeasurmentUnits for the same span.
        /// Up to 3 s that unit is milliseconds, so 120 ms gives a line every 20 ms and 2 s gives
        /// one every 100 ms. Above that, 30 s gives every 5 seconds, 5 minutes gives every minute,
        /// 20 minutes every 5 minutes, 45 minutes every 10 minutes and 12 hours every hour.
        /// </summary>
        public static double SetInterval(DateTime start, DateTime end)
        {
            TimeSpan duration = end - start;

            if (duration < TimeSpan.FromMilliseconds(10))
            {
                return 1;
            }
            else if (duration < TimeSpan.FromMilliseconds(20))
            {
                return 2;
            }
            else if (duration < TimeSpan.FromMilliseconds(50))
            {
                return 5;
            }
            else if (duration < TimeSpan.FromMilliseconds(100))
            {
                return 10;
            }
            else if (duration < TimeSpan.FromMilliseconds(200))
            {
                return 20;
            }
            else if (duration < TimeSpan.FromMilliseconds(1500))
            {
                return 50;
            }
            else if (duration <= TimeSpan.FromSeconds(3))
            {
                return 100;
            }
            else if (duration < TimeSpan.FromMinutes(1))
            {
                return 5;
            }
            else if (duration < TimeSpan.FromMinutes(10))
            {
                return 1;
            }
            else if (duration < TimeSpan.FromMinutes(30))
            {
                return 5;
            }
            else if (duration < TimeSpan.FromHours(1))
            {
                return 10;
            }
            else if (duration < TimeSpan.FromHours(24))
            {
                return 1;
            }
            else if (duration < TimeSpan.FromDays(5))
            {
                return 12;
            }
            else if (duration < TimeSpan.FromDays(7))
            {
                return 1;
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// Returns null when the shared color manager has no color for the parameter; the caller
        /// then keeps the chart's default series color. A found WPF color is copied channel by
        /// channel, alpha included.
        /// </summary>
        private static System.Drawing.Color? SetSeriesColor(MeasurementParameterBase msrPrm)
        {
            System.Drawing.Color? color = null;

            System.Windows.Media.Color? colorParameter = FENROBEX.CommonUI.ParameterColorManager.ParameterColorManager.Instance.GetColor(msrPrm);
            if (colorParameter != null)
            {
                color = System.Drawing.Color.FromArgb(colorParameter.Value.A, colorParameter.Value.R, colorParameter.Value.G, colorParameter.Value.B);
            }

            return color;
        }

        /// <summary>
        /// Only float-valued values are plotted. The DataExist and UnknownDestorted statuses give
        /// the number, and any other status or value type gives NaN.
        /// </summary>
        private static double GetValue(BaseValue baseValue)
        {
            BaseDataValue<float> baseDataValue = baseValue as BaseDataValue<float>;
            if (baseDataValue == null)
            {
                return double.NaN;
            }
            if (baseDataValue.Status == DataValueStatus.DataExist ||
                baseDataValue.Status == DataValueStatus.UnknownDestorted)
            {
                return baseDataValue.Value;
            }
            return double.NaN;
        }

        /// <summary>
        /// Builds one row per time vector entry and fills the value columns by index, so the j-th
        /// value of each parameter lands on the j-th timestamp. The min and max of all non-NaN
        /// values come back through the out parameters.
        /// </summary>
        private static System.Data.DataTable ConvertParametersToDatatable(FaultDataContainer datacontainer, List<TelroLor.PQZDateTime> timeVector, List<MeasurementParameterAndValues> prms, out double minValue, out double maxValue)
        {
            var table = new System.Data.DataTable();
            // Starting at the extreme opposites means min stays above max when no numeric value is
            // found; CreateChart tests min <= max to detect that case.
            minValue = double.MaxValue;
            maxValue = double.MinValue;
            try
            {
                table.Columns.Add(ARGUMENT_COLUMN_NAME, typeof(DateTime));
                for (int i = 0; i < prms.Count; i++)
                {
                    table.Columns.Add($"{VALUE_COLUMN_NAME}_{ i }", typeof(double));
                }

                // add time vector
                for (int i = 0; i < timeVector.Count; i++)
                {
                    DataRow row = table.NewRow();
                    // Timestamps are shifted by the client offset, so the axis shows the client's
                    // local time.
                    row[0] = timeVector[i].DateTime.Add(datacontainer.ClientOffset.TimeSpanDateTimeFormat);
                    table.Rows.Add(row);
                }

                //add series
                for (int i = 0; i < prms.Count; i++)
                {
                    string seriesName = VALUE_COLUMN_NAME + "_" + i;
                    // A parameter without OK status leaves its column empty (DBNull) in every row.
                    if (prms[i].Status == PQZStatus.OK)
                    {
                        for (int j = 0; j < prms[i].MeasurementValues.Count; j++)
                        {
                            // Rows exist only for the time vector, so the values list is expected
                            // to be no longer than it.
                            var row = table.Rows[j];

                            double val = GetValue(prms[i].MeasurementValues[j]);
                            row[seriesName] = val;
                            // NaN values are written to the table but excluded from the min/max
                            // tracking.
                            if (!double.IsNaN(val))
                            {
                                if (val < minValue)
                                {
                                    minValue = val;
                                }
                                if (maxValue < val)
                                {
                                    maxValue = val;
                                }
                            }

                        }
                    }
                }



            }
            catch (Exception)
            {
            }

            // Any exception while filling ends the loops, and the table and min/max collected so
            // far are returned.
            return table;
        }

        /// <summary>
        /// Adds one line series per parameter to the given chart, all bound to one shared table. It
        /// then configures the legend and the Y axis from the data's min and max, and the X axis
        /// from the report start and end times.
        /// </summary>
        public static void CreateChart(FaultDataContainer datacontainer, List<TelroLor.PQZDateTime> timesVector, List<MeasurementParameterAndValues> prms, XRChart chart, string units)
        {
            // If any parameter is not OK the chart is left untouched, with no series and no axis
            // settings.
            if (IsDataValid(prms) == false)
            {
                return;
            }

            double min;
            double max;

            DataTable tableDS = ConvertParametersToDatatable(datacontainer: datacontainer, timeVector: timesVector, prms: prms, minValue: out min, maxValue: out max);

            List<CustomAxisLabel> yAxisCustomLabels = null;

            // series
            for (int i = 0; i < prms.Count; i++)
            {
                // The legend text comes from the parameter's translated name, not from the column
                // name.
                string seriesName = MsrPrmTranslator.GetMsrPrmNameForGraphLegend(prms[i].MeasurementParameter, false);
                string valueColumn = VALUE_COLUMN_NAME + "_" + (i);

                Series s = new Series(seriesName, ViewType.Line);
                s.DataSource = tableDS;
                chart.Series.Add(s);
                s.LabelsVisibility = DevExpress.Utils.DefaultBoolean.False;
                s.ArgumentScaleType = ScaleType.DateTime;
                // Column 0 is always the TimeStamp column created first by
                // ConvertParametersToDatatable.
                s.ArgumentDataMember = tableDS.Columns[0].ColumnName;
                s.ValueDataMembers.AddRange(new[] { valueColumn });
                LineSeriesView view = s.View as LineSeriesView;
                var color = SetSeriesColor(prms[i].MeasurementParameter);
                if (color != null)
                {
                    view.Color = color.Value;
                }

                view.MarkerVisibility = DevExpress.Utils.DefaultBoolean.False;

            }

            // diagram config
            XYDiagram diagram = chart.Diagram as XYDiagram;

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

            chart.Legend.FillStyle.FillMode = FillMode.Gradient;
            diagram.AxisY.VisualRange.SideMarginsValue = 5;

            // set axis y scale
            if (min <= max)
            {
                diagram.AxisY.WholeRange.SetMinMaxValues(min, max);
                diagram.AxisY.VisualRange.SetMinMaxValues(min, max);

                yAxisCustomLabels = CalculateYXAxisLabels(units, (float)min, (float)max);
                diagram.AxisY.CustomLabels.AddRange(yAxisCustomLabels.ToArray());
            }

            // set axis x scale
            diagram.AxisX.DateTimeScaleOptions.MeasureUnit = SetMeasurmentUnits(datacontainer.ReportStartTime.DateTime, datacontainer.ReportEndTime.DateTime);
            diagram.AxisX.DateTimeScaleOptions.GridAlignment = SetAlinghment(datacontainer.ReportStartTime.DateTime, datacontainer.ReportEndTime.DateTime);
            diagram.AxisX.DateTimeScaleOptions.GridSpacing = SetInterval(datacontainer.ReportStartTime.DateTime, datacontainer.ReportEndTime.DateTime);
            diagram.AxisX.Label.TextPattern = SetDateTimeFormat(datacontainer.ReportStartTime.DateTime, datacontainer.ReportEndTime.DateTime);

        }

        /// <summary>
        /// Returns true for an empty list, and false as soon as one parameter is not OK.
        /// </summary>
        private static bool IsDataValid(List<MeasurementParameterAndValues> prms)
        {
            foreach (var prm in prms)
            {
                if (prm.Status != PQZStatus.OK)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Builds Y labels that descend from a rounded point at or near max by a fixed step. The
        /// step is either the given manualStep or one computed by CalculateStep with 8 passed. Each
        /// label text holds the number formatted with the culture's decimal places and the unit
        /// text.
        /// </summary>
        public static List<CustomAxisLabel> CalculateYXAxisLabels(string units, float min, float max, float? manualStep = null)
        {
            string measurmentsUnitText;
            var unit = measurmentsUnitText = units;

            // if paramater is unite then translate is to text
            if (System.Enum.TryParse(units, out UnitsEnum unitsEnum))
            {
                measurmentsUnitText = FENROBEX.Translator.EnumHelper.Description(unitsEnum);
            }

            List<CustomAxisLabel> labels = new List<CustomAxisLabel>();

            float step;
            if (manualStep != null)
            {
                step = manualStep.Value;
            }
            else
            {
                step = FENROBEX.CommonUI.Utils.CommonChartUtils.CalculateStep(min, max, 8);
            }

            float firstPoint = FENROBEX.CommonUI.Utils.CommonChartUtils.FindFirstRoundedPoint(max, step);

            ushort numberOfDecimal;
            // special case
            // row of 0
            // row of 1
            if (unitsEnum == UnitsEnum.RATE)
            {
                if ((min == 0 && max == 0) ||
                    (min == 0 && max == 1) ||
                    (min == 1 && max == 1))
                {
                    CustomAxisLabel lowLabel = new CustomAxisLabel("0", 0);
                    labels.Add(lowLabel);
                    CustomAxisLabel highLabel = new CustomAxisLabel("1", 1);
                    labels.Add(highLabel);
                    return labels;
                }
            }

            // Percentage units use the percentage decimal setting; every other unit uses the
            // general number setting.
            numberOfDecimal = unitsEnum == UnitsEnum.Percentage ? FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces : FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;

            // For a span of at least 1e-6 labels are stepped. A flat span gives one label at min
            // for STD_NONE only, and an empty list for any other unit.
            if (Math.Abs((double)max - min) >= 1e-6)
            {
                // After each label the step is subtracted and the result rounded to 7 decimals,
                // which keeps float drift from piling up. The loop stops once a value is not above
                // min, so with first point 10, step 2.5 and min 0 the labels are 10, 7.5, 5 and
                // 2.5, and 0 is left out.
                for (double lab = firstPoint; lab > min; lab = Math.Round(lab, 7))
                {
                    string text = Data.Common.NumericFormatUtils.Format(lab, measurmentsUnitText, FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), numberOfDecimal);

                    CustomAxisLabel label = new CustomAxisLabel(text, lab);
                    labels.Add(label);

                    lab -= step;
                }
            }
            else if (unitsEnum == UnitsEnum.STD_NONE)
            {
                string text = Data.Common.NumericFormatUtils.Format(min, measurmentsUnitText, FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), numberOfDecimal);

                CustomAxisLabel label = new CustomAxisLabel(text, (double)min);
                labels.Add(label);
            }
            return labels;
        }
    }
}
