/*
 * Builds DevExpress report charts with X and Y axes for the template export. The abstract base
 * creates an XRChart, styles it, lets subclasses count points and add series, then configures the
 * axes and hides the legend and Y axes when the data status is Fail. Y-axis labels are custom
 * labels that step down from a rounded maximum, with special cases for power-factor CAP/IND
 * values, 0–1 fractions, angles and percentages. X-axis labels map point indices to local times
 * through TimeSyncObj. Subclasses share state through the unit-to-axis dictionaries and
 * _chartNumberOfPoints, so UpdateNumberOfPointsInChart must run before any range or label code
 * reads the count.
 */
using DevExpress.XtraPrinting;
using FENROBEX.Tasks.ExportBasedOnTemplateTask.Data;
using FENROBEX.Tasks.ExportBasedOnTemplateTask.Layout;
using FENROBEX.Tasks.ExportBasedOnTemplateTask.Layout.Enums;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

namespace FENROBEX.Tasks.ExportBasedOnTemplateTask.Layout
{
    /// <summary>
    /// Subclasses must implement AddSeries and UpdateNumberOfPointsInChart. Every other step is a
    /// protected or virtual hook with a default here, and BuildChart calls them in a fixed order.
    /// </summary>
    public abstract class CommonAxesChart : BaseChart
    {
        /// <summary>
        /// Target number of labels passed to CalculateStep when no manual step is supplied.
        /// </summary>
        protected const int DEFAULT_NUMBER_OF_LABELS = 8;

        protected const double MAX_X_RANGE_CHART_HAS_NO_POINTS = 10.0;

        protected const float ONE_HUNDRED_PERCENTAGE = 100f;

        /// <summary>
        /// Resolved once per instance when it is created, using the shown key with "Nominal" as the
        /// default text.
        /// </summary>
        protected readonly string NOMINAL_CAPTION = FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_Caption_Nominal", "Nominal");

        /// <summary>
        /// Maps a units code to the Y axis that shows values in those units.
        /// CalculateAxisYCustomLabels reads it with the indexer, so a code without an entry throws
        /// KeyNotFoundException. A Fail status hides every axis stored here.
        /// </summary>
        protected System.Collections.Generic.Dictionary<string, DevExpress.XtraCharts.AxisYBase> _unitsToYAxisMap;

        /// <summary>
        /// X-axis counterpart of _unitsToYAxisMap, keyed by units code; no method in this class
        /// reads it.
        /// </summary>
        protected System.Collections.Generic.Dictionary<string, DevExpress.XtraCharts.AxisXBase> _unitsToXAxisMap;

        /// <summary>
        /// Point count set by the subclass in UpdateNumberOfPointsInChart. Zero means no points:
        /// GetAxisXRangeMaxValue and CalculateAxisLabels each substitute their own default for it.
        /// </summary>
        protected double _chartNumberOfPoints;

        /// <summary>
        /// Pixel size of the chart, recorded by SetChartStyle once width and height are assigned.
        /// </summary>
        protected System.Drawing.Size _chartSize;

        /// <summary>
        /// The maps are created before SetChartStatus runs, so an override can read them.
        /// SetChartStatus is a virtual call made from a constructor, so a subclass override runs
        /// before that subclass's own constructor body and cannot rely on fields that body assigns.
        /// </summary>
        public CommonAxesChart(FENROBEX.CommonUI.Data.ChartDataSourceBase chartData, FENROBEX.Tasks.ExportBasedOnTemplateTask.Data.TaskConfigurationData taskConfigurations) : base(chartData, taskConfigurations)
        {
            _unitsToYAxisMap = new System.Collections.Generic.Dictionary<string, DevExpress.XtraCharts.AxisYBase>();
            _unitsToXAxisMap = new System.Collections.Generic.Dictionary<string, DevExpress.XtraCharts.AxisXBase>();
            // The base constructor has already run with the null value, so only code after this
            // point sees the default configuration.
            if (_taskConfigurations == null)
            {
                _taskConfigurations = new FENROBEX.Tasks.ExportBasedOnTemplateTask.Data.TaskConfigurationData();
            }
            Status = SetChartStatus();
        }

        /// <summary>
        /// Styling comes first because it sets _chartSize, the title and the legend. Points are
        /// counted before series are added, and series are added before CreateAxes, which does
        /// nothing while chart.Diagram is null. The visibility step runs last so a Fail status
        /// overrides the legend visibility set earlier.
        /// </summary>
        protected override DevExpress.XtraReports.UI.XRChart BuildChart()
        {
            DevExpress.XtraReports.UI.XRChart chart = new DevExpress.XtraReports.UI.XRChart();
            SetCommonChartSetting(chart);
            UpdateNumberOfPointsInChart();
            AddSeries(chart);
            CreateAxes(chart);
            SetChartElementsVisibilityAccordingToChartStatus(chart);
            return chart;
        }

        /// <summary>
        /// Adds the data series to the chart. It runs after UpdateNumberOfPointsInChart, so
        /// _chartNumberOfPoints is already current.
        /// </summary>
        protected abstract void AddSeries(DevExpress.XtraReports.UI.XRChart chart);

        /// <summary>
        /// Must set _chartNumberOfPoints. It runs before series and axes are built.
        /// </summary>
        protected abstract void UpdateNumberOfPointsInChart();

        /// <summary>
        /// Returns the visual range when both ends are finite, and otherwise the whole range. The
        /// whole range is also used when the visual range is exactly 0..1 or when
        /// forceTakeWholeRange is true. For example, a visual range of 0..1 over a whole range of
        /// 10..50 yields 10 and 50. Null whole-range bounds go straight to Convert.ToSingle.
        /// </summary>
        protected static void GetAxisMinMax(DevExpress.XtraCharts.Axis2D axis, bool forceTakeWholeRange, out float minRange, out float maxRange)
        {
            minRange = axis.VisualRange.MinValue != null ? System.Convert.ToSingle(axis.VisualRange.MinValue) : float.NaN;
            maxRange = axis.VisualRange.MaxValue != null ? System.Convert.ToSingle(axis.VisualRange.MaxValue) : float.NaN;
            if (float.IsNaN(minRange) || float.IsInfinity(minRange) || float.IsNaN(maxRange) || float.IsInfinity(maxRange) || (minRange == 0 && maxRange == 1) || forceTakeWholeRange)
            {
                minRange = System.Convert.ToSingle(axis.WholeRange.MinValue);
                maxRange = System.Convert.ToSingle(axis.WholeRange.MaxValue);
            }
        }

        /// <summary>
        /// Builds Y-axis labels from the top down. The step is either the manual one or
        /// CalculateStep for about eight labels, and labels start at FindFirstRoundedPoint(max,
        /// step). For example, if the step is 20 and the rounded top is 100 with min 0, the labels
        /// sit at 100, 80, 60, 40, 20 and 0. The step must be positive, or the descending loop
        /// never passes min.
        /// </summary>
        protected System.Collections.Generic.List<DevExpress.XtraCharts.CustomAxisLabel> CalculateYXAxisLabels(string units, float min, float max, float? manualStep = null)
        {
            string unitsSymbol = units;
            FENROBEX.Data.Common.Units.UnitsEnum unitType;
            // When units is not a UnitsEnum name, the raw string stays as the displayed symbol.
            if (System.Enum.TryParse<FENROBEX.Data.Common.Units.UnitsEnum>(units, out unitType))
            {
                unitsSymbol = FENROBEX.Translator.EnumHelper.Description(unitType);
            }
            System.Collections.Generic.List<DevExpress.XtraCharts.CustomAxisLabel> monitorToPointNumber = new System.Collections.Generic.List<DevExpress.XtraCharts.CustomAxisLabel>();
            float step;
            if (manualStep.HasValue)
            {
                step = manualStep.Value;
            }
            else
            {
                step = FENROBEX.CommonUI.Utils.CommonChartUtils.CalculateStep(min, max, DEFAULT_NUMBER_OF_LABELS);
            }
            float maxPoint = FENROBEX.CommonUI.Utils.CommonChartUtils.FindFirstRoundedPoint(max, step);
            float actualMaxPoint = maxPoint;
            // Power-factor axes get CAP/IND labels from CreateCapIndLabels and skip the numeric
            // formatting below.
            if (unitType == FENROBEX.Data.Common.Units.UnitsEnum.STD_CAP_IND)
            {
                CreateCapIndLabels(min, step, maxPoint, monitorToPointNumber);
            }
            else
            {
                // A fraction axis whose range is 0..0, 0..1 or 1..1 gets exactly two labels, "0"
                // and "1", regardless of the step.
                if (unitType == FENROBEX.Data.Common.Units.UnitsEnum.Fraction && ((min == 0 && max == 0) || (min == 0 && max == 1) || (min == 1 && max == 1)))
                {
                    monitorToPointNumber.Add(new DevExpress.XtraCharts.CustomAxisLabel("0", 0));
                    monitorToPointNumber.Add(new DevExpress.XtraCharts.CustomAxisLabel("1", 1));
                }
                else
                {
                    // For angles, AngleMode decides the symbol, replacing the enum description
                    // found above.
                    if (unitType == FENROBEX.Data.Common.Units.UnitsEnum.UNITS_ANGLE)
                    {
                        unitsSymbol = FENROBEX.CommonUI.Utils.CommonChartUtils.GetAngleDescription(AngleMode);
                    }
                    ushort numberDecimalPlaces;
                    // Percent values use the percentage decimal-place setting; every other unit
                    // uses the general number setting.
                    if (unitType == FENROBEX.Data.Common.Units.UnitsEnum.STD_PERCENT)
                    {
                        numberDecimalPlaces = FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces;
                    }
                    else
                    {
                        numberDecimalPlaces = FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;
                    }
                    double labelUnitsDescription = step;
                    double endValue = max;
                    double startValue = min;
                    double point2 = actualMaxPoint;
                    // With a nonzero span, labels descend while they stay at or above min, so min
                    // can itself be a label. With zero span, one label is placed at min instead of
                    // looping.
                    if (System.Math.Abs(endValue - startValue) > 0)
                    {
                        while (point2 >= startValue)
                        {
                            // The label text is formatted with the current culture, decimal places
                            // and units symbol, while its position is the raw numeric value
                            // point2.
                            DevExpress.XtraCharts.CustomAxisLabel temp = new DevExpress.XtraCharts.CustomAxisLabel(FENROBEX.Data.Common.NumericFormatUtils.Format(point2, unitsSymbol, FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), numberDecimalPlaces, null, true), point2);
                            monitorToPointNumber.Add(temp);
                            point2 -= labelUnitsDescription;
                        }
                    }
                    else
                    {
                        DevExpress.XtraCharts.CustomAxisLabel temp = new DevExpress.XtraCharts.CustomAxisLabel(FENROBEX.Data.Common.NumericFormatUtils.Format(startValue, unitsSymbol, FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), numberDecimalPlaces, null, true), startValue);
                        monitorToPointNumber.Add(temp);
                    }
                }
            }
            return monitorToPointNumber;
        }

        /// <summary>
        /// Walks from maxPoint down by step while the value stays strictly above min, so min itself
        /// never gets a label. In CapInd mode an axis value v shows 1-|v|. It is marked CAP when v
        /// &lt;= -1 or 0 &lt; v &lt; 1, and IND otherwise. For example, v=0.2 gives "0.8 CAP" and
        /// v=-0.2 gives "0.8 IND".
        /// </summary>
        protected virtual void CreateCapIndLabels(float min, float step, float maxPoint, System.Collections.Generic.List<DevExpress.XtraCharts.CustomAxisLabel> labels)
        {
            string label = string.Empty;
            float point = maxPoint;
            double currMin = (double)point;
            float currVal = (float)point;
            int numberOfDecimalPlaces = FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;
            System.Globalization.CultureInfo culture = FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings.GetCulture();
            FENROBEX.CommonUI.Enums.PowerFactorDisplayModeEnum powerFactorDisplayMode = base.PowerFactorDisplayMode;
            // Display modes other than the two cases below add no labels, which leaves the list
            // empty.
            switch (powerFactorDisplayMode)
            {
                case FENROBEX.CommonUI.Enums.PowerFactorDisplayModeEnum.CapInd:
                    while (currMin > min)
                    {
                        float currentMinimum = (float)currMin;
                        currVal = 1f - System.Math.Abs(currentMinimum);
                        // Rounding to six places removes float drift from the repeated subtraction
                        // before the value is formatted.
                        currVal = (float)System.Math.Round((double)currVal, 6);
                        if (currentMinimum <= -1f || (currentMinimum < 1f && currentMinimum > 0f))
                        {
                            label = FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_UnitsEnum_Cap", "CAP");
                        }
                        else
                        {
                            label = FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_UnitsEnum_Ind", "IND");
                        }
                        // The label position is also rounded to six places, so accumulated drift
                        // does not shift it off the tick.
                        point = (float)System.Math.Round(currMin, 6);
                        DevExpress.XtraCharts.CustomAxisLabel monitor = new DevExpress.XtraCharts.CustomAxisLabel(System.Math.Round((double)currVal, numberOfDecimalPlaces).ToString(culture) + " " + label, (double)point);
                        labels.Add(monitor);
                        currMin -= (double)step;
                    }
                    break;
                // Here the axis value is first shifted by 2 toward zero. For example, currMin=-0.5
                // shifts to 1.5 and shows 1-1.5 = -0.5 IND. currMin=0.5 shifts to -1.5 and shows
                // -0.5 CAP. currMin=0 shifts to -2 and shows -1 CAP.
                case FENROBEX.CommonUI.Enums.PowerFactorDisplayModeEnum.CAPACITIVE_POSITIVE_INDUCTIVE_NEGATIVE:
                    while (currMin > min)
                    {
                        float currentMinimum2;
                        if (currMin < 0.0)
                        {
                            currentMinimum2 = (float)currMin + 2f;
                        }
                        else
                        {
                            currentMinimum2 = (float)currMin - 2f;
                        }
                        if (currMin < 0.0)
                        {
                            currVal = 1f - currentMinimum2;
                        }
                        else
                        {
                            currVal = currentMinimum2 + 1f;
                        }
                        currVal = (float)System.Math.Round((double)currVal, 6);
                        if (currentMinimum2 <= -1f || (currentMinimum2 < 1f && currentMinimum2 > 0f))
                        {
                            label = FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_UnitsEnum_Cap", "CAP");
                        }
                        else
                        {
                            label = FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_UnitsEnum_Ind", "IND");
                        }
                        point = (float)System.Math.Round(currMin, 6);
                        DevExpress.XtraCharts.CustomAxisLabel monitor2 = new DevExpress.XtraCharts.CustomAxisLabel(System.Math.Round((double)currVal, numberOfDecimalPlaces).ToString(culture) + " " + label, (double)point);
                        labels.Add(monitor2);
                        currMin -= (double)step;
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns the minimum and maximum Y, ignoring NaN Y values. For example, Y values {3, NaN,
        /// -1} give (-1, 3). A null or empty input, or one where every Y is NaN, gives (NaN, NaN).
        /// The filtered sequence is enumerated separately for Count, Min and Max.
        /// </summary>
        protected virtual System.Tuple<float, float> CalculateMinMaxAxisValues(System.Collections.Generic.IEnumerable<FENROBEX.CommonUI.Data.Point> points)
        {
            if (points == null || points.Count<FENROBEX.CommonUI.Data.Point>() == 0)
            {
                return new System.Tuple<float, float>(float.NaN, float.NaN);
            }
            System.Collections.Generic.IEnumerable<FENROBEX.CommonUI.Data.Point> takenPoints = points.Where((FENROBEX.CommonUI.Data.Point p) => !float.IsNaN(p.Y));
            if (takenPoints == null || takenPoints.Count<FENROBEX.CommonUI.Data.Point>() == 0)
            {
                return new System.Tuple<float, float>(float.NaN, float.NaN);
            }
            float minValue = takenPoints.Min((FENROBEX.CommonUI.Data.Point p) => p.Y);
            float maxValue = takenPoints.Max((FENROBEX.CommonUI.Data.Point p) => p.Y);
            return new System.Tuple<float, float>(minValue, maxValue);
        }

        /// <summary>
        /// Size, border, title and legend are applied first. The SetAdditionalStructures hook then
        /// runs last, so an override sees the styled chart.
        /// </summary>
        protected void SetCommonChartSetting(DevExpress.XtraReports.UI.XRChart chart)
        {
            SetChartStyle(chart);
            SetChartTitle(chart, _chartDataSource.DisplayName);
            SetChartLegend(chart.Legend);
            SetAdditionalStructures();
        }

        /// <summary>
        /// Only a Fail status changes anything: it hides the legend and every Y axis in
        /// _unitsToYAxisMap. X axes are not touched.
        /// </summary>
        protected virtual void SetChartElementsVisibilityAccordingToChartStatus(DevExpress.XtraReports.UI.XRChart chart)
        {
            if (Status == FENROBEX.Tasks.ExportBasedOnTemplateTask.Layout.Enums.ChartDataStatus.Fail)
            {
                chart.Legend.Visibility = DevExpress.Utils.DefaultBoolean.False;
                if (_unitsToYAxisMap != null && _unitsToYAxisMap.Values != null)
                {
                    foreach (DevExpress.XtraCharts.AxisYBase axisY in _unitsToYAxisMap.Values)
                    {
                        axisY.Visibility = DevExpress.Utils.DefaultBoolean.False;
                    }
                }
            }
        }

        /// <summary>
        /// Default status is OK. It is evaluated once, from the constructor.
        /// </summary>
        protected virtual FENROBEX.Tasks.ExportBasedOnTemplateTask.Layout.Enums.ChartDataStatus SetChartStatus()
        {
            return FENROBEX.Tasks.ExportBasedOnTemplateTask.Layout.Enums.ChartDataStatus.OK;
        }

        protected override string CreateDisplayName()
        {
            return _chartDataSource.DisplayName;
        }

        /// <summary>
        /// Clears the existing titles so the chart ends up with exactly one centred bold title
        /// docked at the top.
        /// </summary>
        protected void SetChartTitle(DevExpress.XtraReports.UI.XRChart chart, string titleName)
        {
            chart.Titles.Clear();
            DevExpress.XtraCharts.ChartTitle title = new DevExpress.XtraCharts.ChartTitle();
            title.Text = titleName;
            title.Alignment = System.Drawing.StringAlignment.Center;
            title.Dock = DevExpress.XtraCharts.ChartTitleDockStyle.Top;
            title.Font = new System.Drawing.Font("Ariel", 10f, System.Drawing.FontStyle.Bold);
            title.TextColor = System.Drawing.Color.Black;
            chart.Titles.Add(title);
        }

        /// <summary>
        /// Places a bordered, horizontal legend below the plot area, aligned left with a 30-pixel
        /// left margin.
        /// </summary>
        protected void SetChartLegend(DevExpress.XtraCharts.Legend legend)
        {
            legend.Visibility = DevExpress.Utils.DefaultBoolean.True;
            legend.Margins.Left = 30;
            legend.AlignmentHorizontal = DevExpress.XtraCharts.LegendAlignmentHorizontal.Left;
            legend.AlignmentVertical = DevExpress.XtraCharts.LegendAlignmentVertical.BottomOutside;
            legend.Padding.All = 0;
            legend.Direction = DevExpress.XtraCharts.LegendDirection.LeftToRight;
            legend.EnableAntialiasing = DevExpress.Utils.DefaultBoolean.False;
            legend.Font = new System.Drawing.Font("Arial", 8f, System.Drawing.FontStyle.Bold);
            legend.TextColor = System.Drawing.Color.Black;
            legend.Border.Visibility = DevExpress.Utils.DefaultBoolean.True;
        }

        /// <summary>
        /// Width, height and SizeF all come from the Globals image size. _chartSize stores the
        /// integer width and height for later layout code.
        /// </summary>
        protected virtual void SetChartStyle(DevExpress.XtraReports.UI.XRChart chart)
        {
            chart.Width = Globals.ImageWidthInPx;
            chart.Height = Globals.ImageHeightInPx;
            chart.SizeF = new System.Drawing.SizeF((float)Globals.ImageWidthInPx, (float)Globals.ImageHeightInPx);
            _chartSize = new System.Drawing.Size(chart.Width, chart.Height);
            chart.Borders = BorderSide.All;
            chart.BorderColor = System.Drawing.Color.DarkBlue;
            chart.Padding = new DevExpress.XtraPrinting.PaddingInfo(5);
        }

        /// <summary>
        /// Skipped when the chart has no diagram yet. The X axis is configured before the Y axis.
        /// </summary>
        protected void CreateAxes(DevExpress.XtraReports.UI.XRChart chart)
        {
            if (chart.Diagram != null)
            {
                CreateAxisX(chart.Diagram);
                CreateAxisY(chart.Diagram);
            }
        }

        /// <summary>
        /// Non-XY diagrams are left alone. For XY diagrams, grid lines follow the display settings
        /// and minor tickmarks are hidden.
        /// </summary>
        protected virtual void CreateAxisX(DevExpress.XtraCharts.Diagram diagram)
        {
            DevExpress.XtraCharts.XYDiagram xyDiagram = diagram as DevExpress.XtraCharts.XYDiagram;
            if (xyDiagram == null)
            {
                return;
            }
            DevExpress.XtraCharts.AxisX axisX = xyDiagram.AxisX;
            axisX.GridLines.Visible = _chartDataSource.ChartDisplaySettings.IsGridLinesVisible;
            axisX.Tickmarks.MinorVisible = false;
        }

        /// <summary>
        /// The last X index is taken from the point count. Zero points give 9, a range 0..9 of ten
        /// positions. One point gives 1, so the range keeps a width. Otherwise it is count-1, so
        /// 300 points give 299.
        /// </summary>
        protected virtual double GetAxisXRangeMaxValue()
        {
            double axisXRangeMaxValue = 0.0;
            if (_chartNumberOfPoints == 0.0)
            {
                axisXRangeMaxValue = 9.0;
            }
            else
            {
                if (_chartNumberOfPoints == 1.0)
                {
                    axisXRangeMaxValue = 1.0;
                }
                else
                {
                    axisXRangeMaxValue = _chartNumberOfPoints - 1.0;
                }
            }
            return axisXRangeMaxValue;
        }

        /// <summary>
        /// Applies the same grid and tickmark settings as the X axis, then sets interlacing from
        /// the background colour.
        /// </summary>
        protected virtual void CreateAxisY(DevExpress.XtraCharts.Diagram diagram)
        {
            DevExpress.XtraCharts.XYDiagram xyDiagram = diagram as DevExpress.XtraCharts.XYDiagram;
            if (xyDiagram == null)
            {
                return;
            }
            DevExpress.XtraCharts.AxisY axisY = xyDiagram.AxisY;
            axisY.GridLines.Visible = _chartDataSource.ChartDisplaySettings.IsGridLinesVisible;
            axisY.Tickmarks.MinorVisible = false;
            SetAxisYInterlaced(xyDiagram);
        }

        /// <summary>
        /// When normalization is allowed, the code is replaced by the STD_PERCENT name, so the
        /// Y-axis map must hold an axis under that key. Hidden axes are skipped. Stored axis
        /// settings supply the min, max and step; otherwise the range is read from the axis itself.
        /// The computed labels replace all existing custom labels.
        /// </summary>
        protected virtual void CalculateAxisYCustomLabels(string unitsCode, bool forceTakeWholeRange = false)
        {
            string code = unitsCode;
            if (FENROBEX.CommonUI.Utils.CommonChartUtils.IsNorminalizationAllowed(_chartDataSource.ChartDisplaySettings.DisplayMode, _chartDataSource.ChartType, code))
            {
                code = FENROBEX.Data.Common.Units.UnitsEnum.STD_PERCENT.ToString();
            }
            DevExpress.XtraCharts.AxisYBase axisY = _unitsToYAxisMap[code];
            if (axisY.Visibility != DevExpress.Utils.DefaultBoolean.True)
            {
                return;
            }
            float min;
            float max;
            float? manualStep = null;
            FENROBEX.CommonUI.Data.AxisSettings axisSettings;
            // Stored settings fix both the whole and visual ranges to their min and max. The
            // stored step overrides CalculateStep.
            if (_chartDataSource.ChartDisplaySettings.UnitsToAxisSettingsMap.TryGetValue(code, out axisSettings))
            {
                min = axisSettings.Min;
                max = axisSettings.Max;
                manualStep = new float?(axisSettings.Step);
                if (axisY.WholeRange != null)
                {
                    axisY.WholeRange.SetMinMaxValues(min, max);
                }
                if (axisY.VisualRange != null)
                {
                    axisY.VisualRange.SetMinMaxValues(min, max);
                }
                // For manual settings, side margins are turned off so the axis ends exactly at the
                // configured min and max.
                if (!axisSettings.IsAutoSettings)
                {
                    axisY.WholeRange.AutoSideMargins = false;
                    axisY.WholeRange.SideMarginsValue = 0.0;
                    axisY.VisualRange.AutoSideMargins = false;
                    axisY.VisualRange.SideMarginsValue = 0.0;
                }
            }
            else
            {
                // forceTakeWholeRange makes the labels cover the whole range even when a narrower
                // visual range is set.
                CommonAxesChart.GetAxisMinMax(axisY, forceTakeWholeRange, out min, out max);
            }
            System.Collections.Generic.List<DevExpress.XtraCharts.CustomAxisLabel> customLabels = CalculateYXAxisLabels(code, min, max, manualStep);
            axisY.CustomLabels.Clear();
            axisY.CustomLabels.AddRange(customLabels.ToArray());
        }

        protected void SetAxisYInterlaced(DevExpress.XtraCharts.XYDiagram diagram)
        {
            if (diagram == null)
            {
                return;
            }
            // Interlacing is enabled only on a pure white background and disabled for every other
            // colour.
            if (_chartDataSource.ChartDisplaySettings.BackgroundColor == System.Windows.Media.Colors.White && diagram.AxisY != null)
            {
                diagram.AxisY.Interlaced = true;
            }
            else
            {
                diagram.AxisY.Interlaced = false;
            }
        }

        /// <summary>
        /// Only ever widens the axis. float.MaxValue for minP, float.MinValue for maxP, or NaN in
        /// either means no data, and nothing changes. The whole range grows to include minP and
        /// maxP, and when it grows, both ranges are set. A zero-width result is padded: 0..0
        /// becomes -0.5..0.5, and 200..200 becomes 199..201 (±0.5%).
        /// </summary>
        protected void SetAxisMinMax(DevExpress.XtraCharts.Axis axis, float minP, float maxP)
        {
            bool changed = false;
            if (minP != float.MaxValue && !float.IsNaN(minP) && maxP != float.MinValue && !float.IsNaN(maxP))
            {
                float minVal;
                if (axis.WholeRange.MinValue != null)
                {
                    minVal = System.Convert.ToSingle(axis.WholeRange.MinValue);
                    if (minP < minVal)
                    {
                        minVal = minP;
                        changed = true;
                    }
                }
                else
                {
                    minVal = minP;
                    changed = true;
                }
                float maxVal = 0;
                if (axis.WholeRange.MaxValue != null)
                {
                    maxVal = System.Convert.ToSingle(axis.WholeRange.MaxValue);
                    if (maxP > maxVal)
                    {
                        maxVal = maxP;
                        changed = true;
                    }
                }
                else
                {
                    maxVal = maxP;
                    changed = true;
                }
                if (changed)
                {
                    if (minVal == maxVal)
                    {
                        if (minVal == 0)
                        {
                            minVal = -0.5f;
                            maxVal = 0.5f;
                        }
                        else
                        {
                            maxVal += System.Math.Abs(maxVal) * 0.005f;
                            minVal -= System.Math.Abs(minVal) * 0.005f;
                        }
                    }
                    axis.WholeRange.SetMinMaxValues(minVal, maxVal);
                    axis.VisualRange.SetMinMaxValues(minVal, maxVal);
                }
            }
        }

        /// <summary>
        /// Converts X point indices to local times through TimeSyncObj. The time span is spread
        /// over _chartNumberOfPoints, or over 300 when there are no points. IsSyncWithData is set
        /// to false before both mappings. Each label shows the formatted time at its index value.
        /// </summary>
        protected virtual System.Collections.Generic.List<DevExpress.XtraCharts.CustomAxisLabel> CalculateAxisLabels(double minValue, double maxValue)
        {
            System.Collections.Generic.List<DevExpress.XtraCharts.CustomAxisLabel> labelsGeneratedForAxisX = new System.Collections.Generic.List<DevExpress.XtraCharts.CustomAxisLabel>();
            double totalNumberOfPoints = _chartNumberOfPoints != 0.0 ? _chartNumberOfPoints : 300.0;
            TimeSyncObj.IsSyncWithData = false;
            TelroLor.PQZDateTime start = TimeSyncObj.MapPointIndexToLocalPQZDateTime(LocalStartTime, LocalEndTime, totalNumberOfPoints, minValue);
            TelroLor.PQZDateTime end = TimeSyncObj.MapPointIndexToLocalPQZDateTime(LocalStartTime, LocalEndTime, totalNumberOfPoints, maxValue);
            System.Collections.Generic.List<FENROBEX.CommonUI.Utils.AxisLabelPoint> axisLabels = FENROBEX.CommonUI.Utils.DateTimeUtils.CalculateAxisLabels(start, minValue, end, maxValue);
            foreach (FENROBEX.CommonUI.Utils.AxisLabelPoint alp in axisLabels)
            {
                DevExpress.XtraCharts.CustomAxisLabel customAxisLabelX = new DevExpress.XtraCharts.CustomAxisLabel(alp.FormattedTime, alp.Value);
                labelsGeneratedForAxisX.Add(customAxisLabelX);
            }
            return labelsGeneratedForAxisX;
        }

        /// <summary>
        /// Looks up the component name for compID against this chart's data source through the
        /// shared export utilities.
        /// </summary>
        protected string GetComponentName(System.Guid compID)
        {
            return FENROBEX.Tasks.ExportBasedOnTemplateTask.Utils.BasedOnTemplateTaskUtils.GetComponentName(compID, _chartDataSource);
        }

        /// <summary>
        /// Empty hook called last in SetCommonChartSetting, after the title and legend are set.
        /// </summary>
        protected virtual void SetAdditionalStructures()
        {
        }

    }
}
