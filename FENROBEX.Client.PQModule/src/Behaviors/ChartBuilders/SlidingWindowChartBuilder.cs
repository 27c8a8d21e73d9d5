/*
 * Draws a compliance parameter's cells as coloured horizontal bands on a DevExpress chart whose X
 * axis counts whole hours from the parameter's local start time. BuildChart calls ClearCharts
 * first, then reuses or creates the XYDiagram2D. It asks the ComplianceEventParamSummary for its
 * cells and sorted events and adds one range-area series per cell. It then adds a yellow constant
 * line per event and a legend describing the clustering period. SetToolTip later reads each
 * series' Tag, which BuildChart sets to the cell info, to rewrite the crosshair text. Exceptions
 * inside BuildChart are caught and passed to UILoggerUtils.LogException.
 */
using DevExpress.Xpf.Charts;
using FENROBEX.Client.PQModule.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.PowerQuality;
using FENROBEX.PowerQuality.Results;
using FENROBEX.Translator;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Windows;

namespace FENROBEX.Client.PQModule.Behaviors.ChartBuilders
{
    /// <summary>
    /// Each cell becomes its own RangeAreaSeries2D spanning Y 1 to 1.8 inside a fixed 0–2 Y range,
    /// so all bands share one strip and differ only in X extent and colour.
    /// </summary>
    public class SlidingWindowChartBuilder : ChartBuilderBase
    {
        public SlidingWindowChartBuilder(ChartControl chart)
            : base(chart)
        {

        }

        /// <summary>
        /// ComplianceParameter must be a ComplianceEventParamSummary; otherwise compliance is null,
        /// the first member access throws, and the catch at the end logs it, leaving the chart
        /// empty after ClearCharts.
        /// </summary>
        public override void BuildChart(ComplianceParameterDatasource complianceParameterDatasource)
        {
            ClearCharts();

            try
            {
                var compliance = complianceParameterDatasource.ComplianceParameter as ComplianceEventParamSummary;

                // An existing diagram is kept, which is why ClearCharts must remove the previous
                // build's series and axes first; adding new series without that would stack them
                // on the old ones.
                if (_chart.Diagram == null)
                    _chart.Diagram = new XYDiagram2D();

                var xyDiagram = _chart.Diagram as XYDiagram2D;

                // Reserves 50 units above and below the plot area, leaving room for the
                // constant-line titles, which are drawn above or below the lines.
                xyDiagram.Margin = new System.Windows.Thickness(0, 50, 0, 50);
                var line = compliance.ParamEndTime;
                var line1 = compliance.ParamStartTime;

                List<TimeRangeInTicks> eventsSortedByTime;
                bool clusteringOccured;
                long clusteringTimeRangeInDays;

                // The UTC offset passed in is the one in effect at the parameter's end time, and
                // that single offset is handed to GetTimeRangeBarChartCells for the whole range.
                var line_Edt = new PQZDateTime(compliance.ParamEndTime);
                // eventsSortedByTime feeds the constant lines and clusteringTimeRangeInDays
                // chooses the legend text further down.
                var cellInfoList = compliance.GetTimeRangeBarChartCells(complianceParameterDatasource.Compliance
                    , compliance
                    , LocalizationSettings.Instance.UtcOffset.GetUtcOffset(line_Edt.DateTime)
                    , out eventsSortedByTime
                    , out clusteringOccured
                    , out clusteringTimeRangeInDays);

                // x is the local start time and the origin of the X axis, because every coordinate
                // below is hours elapsed since x. maxValue truncates, so a local span of 77.5
                // hours gives 77.
                var x = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(new PQZDateTime(compliance.ParamStartTime));
                var disscutionTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(new PQZDateTime(compliance.ParamEndTime)) - x;
                var maxValue = (int)disscutionTime.TotalHours;

                for (int n = 0; n < cellInfoList.Count; n++)
                {
                    var cellInfo = cellInfoList[n];

                    var ticks = cellInfo.EndTimeTicks - cellInfo.StartTimeTicks;

                    var areaSeries = new RangeAreaSeries2D();

                    areaSeries.ShowInLegend = false;
                    PQZTimeSpan.FromPQZTicks(ticks);

                    areaSeries.Marker1Visible = false;
                    areaSeries.Marker2Visible = false;

                    areaSeries.Tag = cellInfo;
                    var p1 = new PQZDateTime(cellInfo.StartTimeTicks);
                    var p2 = new PQZDateTime(cellInfo.EndTimeTicks);

                    // Invalid cells are red, VALID cells green, and every other result grey.
                    if (cellInfoList[n].CellResult == ComplianceResultEnum.Invalid)
                    {
                        areaSeries.Brush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Red);
                    }
                    else if (cellInfoList[n].CellResult == ComplianceResultEnum.VALID)
                    {
                        areaSeries.Brush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Green);
                    }
                    else
                    {
                        areaSeries.Brush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Gray);
                    }
                    // A numerical scale is needed because the arguments are plain hour counts, not
                    // DateTime values.
                    areaSeries.ArgumentScaleType = ScaleType.Numerical;

                    // The int casts truncate, so a cell starting 5.9 hours after x is placed at 5.
                    // A cell that lies entirely within one hour gets equal X values and no visible
                    // width.
                    var p1_int = (int)(p1 - x).TotalHours;
                    var p2_int = (int)(p2 - x).TotalHours;

                    // Value 1 is the band's lower edge and Value2 1.8 is its upper edge.
                    var seriesPoint1 = new SeriesPoint(p1_int, 1);
                    RangeAreaSeries2D.SetValue2(seriesPoint1, 1.8);

                    var seriesPoint2 = new SeriesPoint(p2_int, 1);
                    RangeAreaSeries2D.SetValue2(seriesPoint2, 1.8);

                    areaSeries.Points.Add(seriesPoint1);
                    areaSeries.Points.Add(seriesPoint2);

                    xyDiagram.Series.Add(areaSeries);
                }

                // Whole and visual ranges are both set to 0..maxValue, so the full period is shown
                // without zoom. The axis itself is hidden because only the bands and the constant
                // lines carry meaning.
                if (xyDiagram.AxisX == null)
                    xyDiagram.AxisX = new AxisX2D();

                xyDiagram.AxisX.CustomLabels.Clear();

                if (xyDiagram.AxisX.WholeRange == null)
                    xyDiagram.AxisX.WholeRange = new Range();

                xyDiagram.AxisX.WholeRange.MinValue = 0;
                xyDiagram.AxisX.WholeRange.MaxValue = maxValue;

                if (xyDiagram.AxisX.VisualRange == null)
                    xyDiagram.AxisX.VisualRange = new Range();

                xyDiagram.AxisX.VisualRange.MinValue = 0;
                xyDiagram.AxisX.VisualRange.MaxValue = maxValue;

                if (xyDiagram.AxisY == null)
                    xyDiagram.AxisY = new AxisY2D();

                if (xyDiagram.AxisX.Label == null)
                    xyDiagram.AxisX.Label = new AxisLabel();

                xyDiagram.AxisX.Visible = false;

                // X constant lines are cleared here, not in ClearCharts, so lines from an earlier
                // build are dropped before the new ones are added.
                xyDiagram.AxisX.ConstantLinesInFront.Clear();

                // The loop starts at index 1, so the first sorted event gets no line. Only the
                // line for index 1 shows its title below the line; the others show it above.
                for (int i = 1; i < eventsSortedByTime.Count; i++)
                {

                    PQZDateTime dtF = new PQZDateTime(eventsSortedByTime[i].StartTime);
                    // Truncated the same way as the cell points, so a line stays aligned with a
                    // cell that starts at the same time.
                    int constantLineValue = (int)(dtF - x).TotalHours;
                    var ts = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.DateTimeFormat_SlashNetherX1, true);
                    var timeLable = dtF.DateTime.ToString(ts);
                    var constantLine = new ConstantLine(constantLineValue, timeLable);

                    constantLine.Title.Foreground = System.Windows.Media.Brushes.Black;
                    constantLine.Title.FontWeight = System.Windows.FontWeights.Bold;
                    constantLine.Title.FontSize = 14;

                    constantLine.Brush = System.Windows.Media.Brushes.Yellow;
                    constantLine.ToolTip = dtF.ToString();
                    constantLine.Title.ShowBelowLine = i == 1;

                    xyDiagram.AxisX.ConstantLinesInFront.Add(constantLine);
                }

                // The Y range is replaced with 0..2 on every build. ClearCharts set AxisY to null
                // beforehand, so the check above has just created a fresh axis.
                xyDiagram.AxisY.WholeRange = new Range();
                xyDiagram.AxisY.WholeRange.MinValue = 0;
                xyDiagram.AxisY.WholeRange.MaxValue = 2;

                xyDiagram.AxisY.VisualRange = new Range();
                xyDiagram.AxisY.VisualRange.MinValue = 0;
                xyDiagram.AxisY.VisualRange.MaxValue = 2;
                xyDiagram.AxisY.Visible = false;

                // A new Legend is created on each build, so the custom items added below never
                // pile up across calls.
                _chart.Legend = new Legend();
                _chart.Legend.Visibility = System.Windows.Visibility.Visible;
                _chart.Legend.HorizontalPosition = HorizontalPosition.Center;
                _chart.Legend.VerticalPosition = VerticalPosition.BottomOutside;
                _chart.Legend.Items.Clear();

                CustomLegendItem legendItem = new CustomLegendItem();
                var timeLegendMessage = string.Empty;
                // Zero days hides the legend, and 1 selects the single-day text. Any other count
                // is inserted into the multi-day format, so with the default text 7 gives "Every 7
                // days at midnight".
                if (clusteringTimeRangeInDays == 0)
                {
                    _chart.Legend.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    if (clusteringTimeRangeInDays == 1)
                    {
                        timeLegendMessage = TranslationManager.Instance.TranslateOrSetDefault("PQ_Chart_LegendBox_TimePeriodMessageSingle", "Every day at" + " " + "midnight");
                    }
                    else
                    {
                        timeLegendMessage = TranslationManager.Instance.TranslateOrSetDefault("PQ_Chart_LegendBox_TimePeriodMessageMulty",
                                "Every {0} days at midnight");
                        timeLegendMessage = string.Format(timeLegendMessage, clusteringTimeRangeInDays);
                    }

                    // The marker is a 6 by 1.5 yellow TextBlock, so the legend entry looks like a
                    // short piece of the yellow constant lines it explains.
                    DataTemplate template = new DataTemplate();
                    FrameworkElementFactory textElement = new FrameworkElementFactory(typeof(System.Windows.Controls.TextBlock));
                    textElement.SetValue(System.Windows.Controls.TextBlock.WidthProperty, 6.0);
                    textElement.SetValue(System.Windows.Controls.TextBlock.HeightProperty, 1.5);
                    textElement.SetValue(System.Windows.Controls.TextBlock.BackgroundProperty, System.Windows.Media.Brushes.Yellow);
                    template.VisualTree = textElement;

                    legendItem.Text = timeLegendMessage;
                    legendItem.MarkerTemplate = template;
                    legendItem.MarkerBrush = System.Windows.Media.Brushes.Yellow;
                    _chart.Legend.CustomItems.Add(legendItem);
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Drops the time of day and adds 24 hours. A value at 15:30 yields 00:00 of the next day,
        /// and a value at exactly midnight also yields the following midnight.
        /// </summary>
        private DateTime FindFirstRoundedDay(DateTime dateTime)
        {
            DateTime forHour = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day);
            return forHour.AddHours(24);
        }

        /// <summary>
        /// Removes series, secondary Y axes and Y constant lines, then sets AxisY to null so
        /// BuildChart rebuilds it. Nothing happens when the diagram is missing or is not an
        /// XYDiagram2D, and exceptions are logged.
        /// </summary>
        private void ClearCharts()
        {
            var xyDiagram = _chart.Diagram as XYDiagram2D;
            if (xyDiagram != null)
            {
                try
                {
                    xyDiagram.Series.Clear();
                    xyDiagram.SecondaryAxesY.Clear();
                    if (xyDiagram.AxisY != null)
                        xyDiagram.AxisY.ConstantLinesInFront.Clear();
                    xyDiagram.AxisY = null;
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex, false);
                }
            }
        }

        /// <summary>
        /// Only the first crosshair group is rewritten, and its header is blanked. For range-area
        /// series whose Tag holds an Invalid cell, the label reads "Invalid", then the duration in
        /// hours and the from/to times; for example, a 5.5-hour cell gives "Invalid 5.5h From … to
        /// …". Any other result, including the grey cells or a missing Tag, shows the valid-area
        /// text with its marker hidden.
        /// </summary>
        protected override void SetToolTip(CustomDrawCrosshairEventArgs e)
        {

            if (e.CrosshairElementGroups != null && e.CrosshairElementGroups.Count > 0)
            {
                if (e.CrosshairElementGroups[0].CrosshairElements != null &&
                    e.CrosshairElementGroups[0].CrosshairElements.Count >= 1)
                {
                    CrosshairElementGroup crosshairElementGroup = e.CrosshairElementGroups[0];
                    crosshairElementGroup.HeaderElement.Text = "";

                    foreach (var crosshairElement in crosshairElementGroup.CrosshairElements)
                    {
                        crosshairElement.LabelElement.Text = string.Empty;
                        crosshairElement.AxisLabelElement.Text = "";

                        if (crosshairElement.Series is RangeAreaSeries2D)
                        {
                            var hscInfo = crosshairElement.Series.Tag as TimeRangeHorizontalBarChartCellInfo;

                            if (hscInfo != null && hscInfo.CellResult == ComplianceResultEnum.Invalid)
                            {
                                var ts = PQZTimeSpan.FromPQZTicks(hscInfo.EndTimeTicks - hscInfo.StartTimeTicks);
                                PQZDateTime dateTimeFrom = new PQZDateTime(hscInfo.StartTimeTicks);
                                PQZDateTime eateTimeTo = new PQZDateTime(hscInfo.EndTimeTicks);

                                var dateFormat = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.DateTimeFormat_NetherX1, true);
                                var fromToTimes = string.Format(TranslationManager.Instance.TranslateOrSetDefault("PQ_SlidingWindowChart_From_To", "From {0} to {1}"),
                                    dateTimeFrom.DateTime.ToString(dateFormat), eateTimeTo.DateTime.ToString(dateFormat));
                                crosshairElement.LabelElement.Text = hscInfo.CellResult.ToString() + " " + ts.TotalHours + "h " + fromToTimes;
                            }
                            else
                            {
                                crosshairElement.AxisLabelElement.Text = "";
                                crosshairElement.LabelElement.Text = TranslationManager.Instance.TranslateOrSetDefault("PQ_SlidingWindowChart_ValidArea", "Valid area");
                                crosshairElement.LabelElement.MarkerVisible = false;
                            }
                        }
                    }
                }
            }
        }
    }
}
