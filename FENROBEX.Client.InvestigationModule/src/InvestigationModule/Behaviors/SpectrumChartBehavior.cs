/*
 * Drives a harmonic-spectrum chart on top of the shared parameters chart behavior. After each data
 * update it resets the X range to automatic and builds integer X labels at a step that follows the
 * visible span. It rebuilds those labels on zoom, scroll and series visibility changes. It formats
 * crosshair text per series unit. Two tools-menu toggles blank or restore one chosen point per
 * series and include or exclude flagged data. Y axis ranges are recomputed per units code from the
 * chart points, so any change to point values must come before that recalculation. A small
 * value-bin struct is also declared here.
 */
using DevExpress.Xpf.Charts;
using DevExpress.Xpf.Grid;
using Microsoft.Practices.Prism.Commands;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Translator;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Timers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.Enums;
using MeasurementGroup = FENROBEX.Data.Measurements.Enums.Group;

namespace FENROBEX.Client.InvestigationModule.Behaviors
{
    /// <summary>
    /// Holds one bin spanning StartValue to EndValue and accumulates a point count and a Y sum for
    /// each of two series. Being a struct, a bin read out of a list or array is a copy, so counters
    /// changed on it do not reach the stored element until it is written back.
    /// </summary>
    public struct ScatterParameterBin
    {
        public double StartValue { get; set; }
        public double EndValue { get; set; }
        public int CountPointsSeries1 { get; set; }
        public int CountPointsSeries2 { get; set; }
        public double SumY1 { get; set; }
        public double SumY2 { get; set; }

        /// <summary>
        /// Sets the bounds and zeroes both counts and sums, so a new bin starts empty.
        /// </summary>
        public ScatterParameterBin(double startVal, double endVal)
        {
            StartValue = startVal;
            EndValue = endVal;
            CountPointsSeries1 = 0;
            CountPointsSeries2 = 0;
            SumY1 = 0;
            SumY2 = 0;
        }
    }

    public class SpectrumChartBehavior : ParametersChartBehavior
    {
        /// <summary>
        /// Compared with a series Nominal in EbableDisableFundamental to choose which point is
        /// blanked for spectrum groups: below 55 gives index 10, otherwise index 12.
        /// </summary>
        private readonly float FUNDAMENTAL_HARMONIC_NOMINAL_THRESHOLD = 55f;

        public SpectrumChartBehavior()
            : base()
        {
        }

        /// <summary>
        /// Runs the base update first, so series and axes exist before they are adjusted here.
        /// Nothing more is done while the view model or the associated chart is missing.
        /// </summary>
        protected override void ChartDataUpdatedEventHandlerAsync()
        {
            base.ChartDataUpdatedEventHandlerAsync();

            if (this._chartViewModel == null || this.AssociatedObject == null)
            {
                return;
            }

            //add custom labels for harmonic axis X
            XYDiagram2D diagram = this._chart.Diagram as XYDiagram2D;
            if (diagram.AxisX != null)
            {
                if (diagram.AxisX.WholeRange != null)
                {
                    // Both X ranges go back to automatic with side margins of 0.4, so limits left
                    // over from an earlier zoom are dropped when new data arrives.
                    diagram.AxisX.WholeRange.SetAuto();
                    diagram.AxisX.WholeRange.SideMarginsValue = 0.4;
                }
                if (diagram.AxisX.VisualRange != null)
                {
                    diagram.AxisX.VisualRange.SetAuto();
                    diagram.AxisX.VisualRange.SideMarginsValue = 0.4;
                    // Labels are built after the visual range is reset, because they are derived
                    // from its actual min and max.
                    CreateAxisXCustomLabels(diagram);
                }
            }

            // While the fundamental is switched off, the updated points are blanked again. Then
            // the Y range of every units axis is recalculated without them, followed by the Y
            // labels.
            if (!this._chartViewModel.ChartDisplaySettings.IsFundamentalEnabled)
            {
                EbableDisableFundamental(false);
                foreach (string unitsCode in this._unitsToYAxisMap.Keys)
                {
                    RecalculateAxisYMinMax(unitsCode);
                }
                CalculateAxisYCustomLabels();
            }
        }

        /// <summary>
        /// Replaces all X labels with integer labels. The step comes from a tenth of the visible
        /// span, rounded up to 1, 2, 3, 5, 10, 20 or 50. Example: a visible range of 0 to 64 gives
        /// 6.4, hence a step of 5 and labels 0, 5, … 60.
        /// </summary>
        private void CreateAxisXCustomLabels(XYDiagram2D diagram)
        {
            diagram.AxisX.CustomLabels.Clear();
            double dmaxVal = 0, dminVal = 0;
            // The range values are read through their string form. If either fails to parse, it
            // stays 0, which can shrink or empty the label set.
            double.TryParse(diagram.AxisX.VisualRange.ActualMaxValue.ToString(), out dmaxVal);
            double.TryParse(diagram.AxisX.VisualRange.ActualMinValue.ToString(), out dminVal);
            double sizeRange = (dmaxVal - dminVal) / 10;
            int sizeResize = 1;
            if (sizeRange < 1.5)
                sizeResize = 1;
            else if (sizeRange < 2.5)
                sizeResize = 2;
            else if (sizeRange < 3.5)
                sizeResize = 3;
            else if (sizeRange < 7.5)
                sizeResize = 5;
            else if (sizeRange < 15)
                sizeResize = 10;
            else if (sizeRange < 40)
                sizeResize = 20;
            else
                sizeResize = 50;
            // Labels start at 0 whatever the visible minimum, and stop below the maximum, so the
            // maximum itself is never labelled. A maximum of 0 or less adds no labels.
            for (int i = 0; i < dmaxVal; i += sizeResize)
                diagram.AxisX.CustomLabels.Add(new CustomAxisLabel(i, i.ToString()));
        }

        /// <summary>
        /// Always returns an empty list, whatever the range. The X labels shown here come from
        /// CreateAxisXCustomLabels instead.
        /// </summary>
        protected override List<CustomAxisLabel> CalculateAxisLabels(double minValue, double maxValue)
        {
            return new List<CustomAxisLabel>();
        }

        /// <summary>
        /// Rewrites crosshair text. With two or more elements in the first group, the first
        /// element's header shows the harmonic number, the group header is hidden, and each line
        /// reads "name : value". With a single element, the harmonic number goes into the line
        /// itself. Any exception is logged instead of being thrown into the chart.
        /// </summary>
        protected override void chart_CustomDrawCrosshair(object sender, CustomDrawCrosshairEventArgs e)
        {
            try
            {
                if(e.CrosshairElementGroups != null && e.CrosshairElementGroups.Count > 0 
                    && e.CrosshairElementGroups[0].CrosshairElements != null && e.CrosshairElementGroups[0].CrosshairElements.Count > 1)
                {
                    CrosshairElementGroup CEGroup = e.CrosshairElementGroups[0];
                    CrosshairElement CEFirstElement = CEGroup.CrosshairElements[0];

                    // The translated caption falls back to "Harmonic" when no translation exists.
                    string lable = TranslationManager.Instance.TranslateOrSetDefault("Common_HarmonicCaption", "Harmonic");
                    CEFirstElement.LabelElement.HeaderText = lable + " " + CEFirstElement.SeriesPoint.NumericalArgument.ToString();

                    if(CEGroup.HeaderElement != null)
                    {
                        CEGroup.HeaderElement.Visible = false;
                    }

                    foreach (CrosshairElement CE in CEGroup.CrosshairElements)
                    {
                        // The series Tag is read as the units code. NormalizeToCapIndIfNeeded may
                        // rewrite both the code and the value by reference according to the power
                        // factor display mode.
                        string seriesUnitsCode = CE.Series.Tag.ToString();
                        double value = CE.SeriesPoint.Value;
                        CommonChartUtils.NormalizeToCapIndIfNeeded(ref seriesUnitsCode, ref value, FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode);

                        // Decimal places are chosen after normalization, so a code changed to
                        // percentage gets the percentage precision.
                        ushort numberOfDecimalPlaces = (seriesUnitsCode == EnumHelper.Description(UnitsEnum.Percentage)
                        ? LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces
                        : LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces);

                        string stringValue = NumericFormatUtils.Format(
                            value,
                            seriesUnitsCode,
                            LocalizationSettings.Instance.NumberFormatSettings.GetCulture(),
                            numberOfDecimalPlaces);

                        CE.LabelElement.Text = CE.Series.DisplayName + " : " + stringValue;
                        // The range-bar second value is appended only when it is a number other
                        // than zero. This keeps series whose Value2 is 0 or NaN down to a single
                        // value.
                        double dimensionsDashes = RangeBarSeries2D.GetValue2(CE.SeriesPoint);
                        if (!double.IsNaN(dimensionsDashes) && dimensionsDashes != 0)
                        {
                            CommonChartUtils.NormalizeToCapIndIfNeeded(ref seriesUnitsCode, ref dimensionsDashes, FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode);

                            stringValue = NumericFormatUtils.Format(
                            dimensionsDashes,
                            seriesUnitsCode,
                            LocalizationSettings.Instance.NumberFormatSettings.GetCulture(),
                            numberOfDecimalPlaces);
                            CE.LabelElement.Text += " " + stringValue;
                        }
                    }
                }
                else if (e.CrosshairElementGroups != null && e.CrosshairElementGroups.Count > 0
                    && e.CrosshairElementGroups[0].CrosshairElements != null && e.CrosshairElementGroups[0].CrosshairElements.Count > 0)
                {
                    // With a single element, its argument (the harmonic number) goes into the line
                    // itself, since no group header is rewritten here.
                    CrosshairElement CE = e.CrosshairElementGroups[0].CrosshairElements[0];

                    string key = CE.SeriesPoint.NumericalArgument.ToString();
                    string seriesUnitsCode = CE.Series.Tag.ToString();
                    double value = CE.SeriesPoint.Value;
                    CommonChartUtils.NormalizeToCapIndIfNeeded(ref seriesUnitsCode, ref value, FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode);

                    ushort numberOfDecimalPlaces = (seriesUnitsCode == EnumHelper.Description(UnitsEnum.Percentage)
                    ? LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces
                    : LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces);

                    string stringValue = NumericFormatUtils.Format(
                        value,
                        seriesUnitsCode,
                        LocalizationSettings.Instance.NumberFormatSettings.GetCulture(),
                        numberOfDecimalPlaces
                    );

                    CE.LabelElement.Text = CE.Series.DisplayName + " " + key + " : " + stringValue;

                    // Same rule as above: the second value is shown only when it is neither NaN
                    // nor zero.
                    double dimensionsDashes = RangeBarSeries2D.GetValue2(CE.SeriesPoint);
                    if (!double.IsNaN(dimensionsDashes) && dimensionsDashes != 0)
                    {
                        CommonChartUtils.NormalizeToCapIndIfNeeded(ref seriesUnitsCode, ref dimensionsDashes, FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode);
                        stringValue = NumericFormatUtils.Format(
                            dimensionsDashes,
                            seriesUnitsCode,
                            LocalizationSettings.Instance.NumberFormatSettings.GetCulture(),
                            numberOfDecimalPlaces);

                        CE.LabelElement.Text += " " + stringValue;
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }


        protected override void SetChartDiagram()
        {
            base.SetChartDiagram();
        }

        /// <summary>
        /// Does nothing without a menu collection. Otherwise the base items are built first, and
        /// the two toggles are added under the first top-level item. The toggle handlers call this
        /// again so their headers match the new state.
        /// </summary>
        protected override void SetToolsMenu()
        {
            if (this.ToolsPanelMenuItems == null)
            {
                return;
            }
            base.SetToolsMenu();
            var mainMenuItem = this.ToolsPanelMenuItems.First();
            CreateEnableDisableMinMaxMenuItem(mainMenuItem);
            CreateIncludeExcludeFlaggedDataMenuItem(mainMenuItem);
        }

        /// <summary>
        /// Sets the point count to the highest harmonic among all parameters plus one, counting
        /// harmonic 0. MaximumHarmonicNum is preferred over HarmonicNum. Example: parameters with
        /// maximum 50 and harmonic 25 give 51. Without data the count is 0; with data but neither
        /// number set it is 1.
        /// </summary>
        protected override void UpdateNumberOfPointsInChart()
        {
            if (IsDataExist())
            {
                int maxHarmonic = 0;
                foreach (MeasurementParameterDataSource item in ParametersChartVM.Workspace)
                {
                    if (item.Parameter.MaximumHarmonicNum != null)
                        maxHarmonic = item.Parameter.MaximumHarmonicNum.Value > maxHarmonic ? item.Parameter.MaximumHarmonicNum.Value : maxHarmonic;
                    else if (item.Parameter.HarmonicNum != null)
                        maxHarmonic = item.Parameter.HarmonicNum.Value > maxHarmonic ? item.Parameter.HarmonicNum.Value : maxHarmonic;
                }

                _chartNumberOfPoints = maxHarmonic + 1;
            }
            else
            {
                _chartNumberOfPoints = 0;
            }
        }

        /// <summary>
        /// Returns true as soon as any workspace source holds SeriesData with at least one point. A
        /// null or empty workspace gives false.
        /// </summary>
        protected bool IsDataExist()
        {
            bool result = false;

            if (this.ParametersChartVM.Workspace == null ||
                this.ParametersChartVM.Workspace.Count == 0)
            {
                return result;
            }

            foreach (var vmDataSource in this.ParametersChartVM.Workspace)
            {
                SeriesData series = vmDataSource.Data as SeriesData;
                if (series != null && series.Points.Count > 0)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        protected override void diagram_Zoom(object sender, XYDiagram2DZoomEventArgs e)
        {
            // A change of the X range rebuilds the X labels for the new visible span.
            if (e.NewXRange.Min != e.OldXRange.Min || e.NewXRange.Max != e.OldXRange.Max)
            {
                //for custom axis lebels for X
                XYDiagram2D diagram2D = this._chart.Diagram as XYDiagram2D;
                CreateAxisXCustomLabels(diagram2D);

            }

            // A Y range change restarts a 200 ms timer each time, so the shared elapsed handler
            // runs only after zooming pauses. The old timer is stopped and unsubscribed before
            // disposal, so it cannot fire into the handler afterwards. System.Timers.Timer raises
            // Elapsed on a thread-pool thread.
            if (e.OldYRange.Min != e.NewYRange.Min || e.OldYRange.Max != e.NewYRange.Max)
            {
                //for min max axis Y
                if (_zoomingTimer != null)
                {
                    _zoomingTimer.Stop();
                    _zoomingTimer.Elapsed -= _zoomingTimer_Elapsed;
                    _zoomingTimer.Dispose();
                }
                _zoomingTimer = new System.Timers.Timer(200);
                _zoomingTimer.Elapsed += _zoomingTimer_Elapsed;
                _zoomingTimer.Start();
            }
        }

        /// <summary>
        /// Scroll handler. It returns early when the X range did not move; otherwise it rebuilds
        /// the X labels for the new span. The range bounds are cast straight to double.
        /// </summary>
        protected override void ScrollOnAxisX(object sender, XYDiagram2DScrollEventArgs e)
        {
            double oldMinXValue = (double)e.OldXRange.MinValue;
            double oldMaxXValue = (double)e.OldXRange.MaxValue;
            double newMinXValue = (double)e.NewXRange.MinValue;
            double newMaxXValue = (double)e.NewXRange.MaxValue;

            if (oldMinXValue == newMinXValue &&
                oldMaxXValue == newMaxXValue)
            {
                return;
            }

            //custom axis labels for X
            XYDiagram2D diagram2 = this._chart.Diagram as XYDiagram2D;
            CreateAxisXCustomLabels(diagram2);
        }

        #region Events Handlers

        /// <summary>
        /// Events raised by WajeaSelection are ignored entirely, as are sources that are not
        /// measurement parameters. For mapped series whose visibility changed, the X labels are
        /// rebuilt after the base handling, so they follow the current visual range.
        /// </summary>
        protected override void seriesDataSource_VisualStateUpdatedEvent(IDataSourceBase source, ChartDataVisualStateUpdatedEventArgs args)
        {
            if(args.Source == DataVisualStateUpdatedEventSender.WajeaSelection)
            {
                return;
            }

            MeasurementParameterDataSource paramDataSource = source as MeasurementParameterDataSource;
            if (paramDataSource == null)
            {
                return;
            }

            base.seriesDataSource_VisualStateUpdatedEvent(source, args);

            XYSeries2D series = null;
            if (this._paramSourceToSeries.TryGetValue(paramDataSource, out series) && args.IsVisibilityUpdated)
            {
                if (this._chart == null)
                {
                    return;
                }

                XYDiagram2D diagram = this._chart.Diagram as XYDiagram2D;
                if (diagram == null)
                {
                    return;
                }

                //for custom labels axis X
                CreateAxisXCustomLabels(diagram);
            }
        }


        #endregion

        /// <summary>
        /// The header names the action that the click will perform. While flagged data is included
        /// it offers "Exclude", otherwise "Include".
        /// </summary>
        private void CreateIncludeExcludeFlaggedDataMenuItem(BaseMenuItemViewModel toolsMainItem)
        {
            string header = string.Empty;
            if (this._chartViewModel.ChartDisplaySettings.IncludeFlaggedData)
            {
                header = TranslationManager.Instance.TranslateOrSetDefault(
                    "Investigation_Chart_ToolsPanel_ExcludeFlaggedDataMenuItemTitle",
                    "Exclude flagged data");
            }
            else
            {
                header = TranslationManager.Instance.TranslateOrSetDefault(
                    "Investigation_Chart_ToolsPanel_IncludeFlaggedDataMenuItemTitle",
                    "Include flagged data");
            }

            BaseMenuItemViewModel includeExcludeFlaggedDataMenuItem = new BaseMenuItemViewModel(
                header,
                new DelegateCommand(IncludeExcludeFlaggedDataCommandHandler));

            toolsMainItem.Children.Add(includeExcludeFlaggedDataMenuItem);
        }
        
        /// <summary>
        /// Flips the setting, requests the chart data again so the change takes effect, then
        /// rebuilds the tools menu to update the header.
        /// </summary>
        private void IncludeExcludeFlaggedDataCommandHandler()
        {
            this._chartViewModel.ChartDisplaySettings.IncludeFlaggedData = !this._chartViewModel.ChartDisplaySettings.IncludeFlaggedData;
            this._chartViewModel.GetInvestigationViewChartData(true, true);
            SetToolsMenu();
        }

        /// <summary>
        /// The header shows the opposite of the current fundamental state, e.g. "Enable
        /// fundamental" while it is disabled.
        /// </summary>
        private void CreateEnableDisableMinMaxMenuItem(BaseMenuItemViewModel toolsMainItem)
        {
            string header = String.Empty;
            if (!this._chartViewModel.ChartDisplaySettings.IsFundamentalEnabled)
            {
                header = TranslationManager.Instance.TranslateOrSetDefault(
                    "Investigation_Chart_ToolsPanel_EnableFundamentalMenuItemTitle",
                    "Enable fundamental");
            }
            else
            {
                header = TranslationManager.Instance.TranslateOrSetDefault(
                    "Investigation_Chart_ToolsPanel_DisableFundamentalMenuItemTitle",
                    "Disable fundamental");
            }

            BaseMenuItemViewModel enableDisableFundamentalMenuItem = new BaseMenuItemViewModel(
                header,
                new DelegateCommand(EnableDisableFundamentalCommandHandler));

            toolsMainItem.Children.Add(enableDisableFundamentalMenuItem);
        }

        /// <summary>
        /// Updates the stored setting before the points. That lets later data updates in
        /// ChartDataUpdatedEventHandlerAsync reapply it. Point values are changed before
        /// RecalculateAxisYMinMax, because that method reads the chart points. NaN points are then
        /// left out of the Y range.
        /// </summary>
        private void EnableDisableFundamentalCommandHandler()
        {
            if (this._chartViewModel.ChartDisplaySettings.IsFundamentalEnabled)
            {
                this._chartViewModel.ChartDisplaySettings.IsFundamentalEnabled = false;
                EbableDisableFundamental(false);
            }
            else
            {
                this._chartViewModel.ChartDisplaySettings.IsFundamentalEnabled = true;
                EbableDisableFundamental(true);
            }

            foreach (string unitsCode in this._unitsToYAxisMap.Keys)
            {
                RecalculateAxisYMinMax(unitsCode);
            }
            CalculateAxisYCustomLabels();
            SetToolsMenu();
        }

        /// <summary>
        /// For every mapped parameter with data points, picks one point index and either restores
        /// it from the data or sets it to NaN. Example: a HarmonicsSpectrumVoltage series with
        /// Nominal 50 uses index 10; a group not listed below uses index 1. Nothing changes when
        /// the chart series has no point at that index.
        /// </summary>
        private void EbableDisableFundamental(bool isEnabled)
        {
            // The keys are copied to a list first, so the loop does not walk the live dictionary
            // key collection.
            IList<MeasurementParameterDataSource> parametersList = this._paramSourceToSeries.Keys.ToList();

            foreach (MeasurementParameterDataSource paramDataSource in parametersList)
            {
                DevExpress.Xpf.Charts.SeriesPoint point = null;

                float valueDashes = float.NaN;
                float value2 = float.NaN;

                SeriesData series = paramDataSource.Data as SeriesData;

                if(series != null &&
                    series.Points != null &&
                    series.Points.Count > 0)
                {
                    XYSeries2D XYSerie2D = this._paramSourceToSeries[paramDataSource];
                    if (XYSerie2D.Points.Count > 0)
                    {
                        int index = -1; 

                        switch (paramDataSource.Parameter.GetGroupName())
                        {
                            case nameof(MeasurementGroup.HighFrequencyVoltage):
                            case nameof(MeasurementGroup.HighFrequencyCurrent):
                            case nameof(MeasurementGroup.HighFrequencyPower):
                                // High-frequency groups skip to the next parameter with no point
                                // changed.
                                continue;
                            case nameof(MeasurementGroup.HarmonicsSpectrumCurrent):
                            case nameof(MeasurementGroup.HarmonicsSpectrumVoltage):
                            case nameof(MeasurementGroup.HarmonicsSpectrumPower):
                                index = series.Nominal < FUNDAMENTAL_HARMONIC_NOMINAL_THRESHOLD ? 10 : 12;
                                break;
                            default:
                                index = 1;
                                break;
                        }

                        if(XYSerie2D.Points.Count > index)
                        {
                            point = XYSerie2D.Points.ElementAt(index) as DevExpress.Xpf.Charts.SeriesPoint;
                            // The same index is used in the chart points, the data points and, for
                            // voltage, the MaxPoints, so these lists are expected to line up by
                            // index.
                            valueDashes = series.Points.ElementAt(index).Y;

                            if (paramDataSource.Quantity == QuantityType.Voltage)
                            {
                                // Voltage restores its second value from MaxPoints. Every other
                                // quantity restores it as 0, which the crosshair then leaves out.
                                value2 = series.MaxPoints.ElementAt(index).Y;
                            }
                            else
                            {
                                value2 = 0;
                            }
                        }

                        if (point != null)
                        {
                            if (isEnabled)
                            {
                                point.Value = valueDashes;
                                DevExpress.Xpf.Charts.RangeBarSeries2D.SetValue2(point, value2);
                            }
                            else
                            {
                                // Setting both values to NaN hides the bar. It also keeps the
                                // point out of the Y range calculation, which skips NaN values.
                                point.Value = double.NaN;
                                DevExpress.Xpf.Charts.RangeBarSeries2D.SetValue2(point, double.NaN);
                            }
                        }                       
                    }
                }
            }
        }

        /// <summary>
        /// Sets both the whole and the visual Y range of one units axis. For visible current
        /// series, the maximum comes from Value and the minimum from Value2. Voltage series count
        /// whether visible or not, with the minimum from Value and the maximum from Value2.
        /// Example: currents with Value 3 and 7 and Value2 0 give the range 0 to 7.
        /// </summary>
        protected override void RecalculateAxisYMinMax(string unitsCode)
        {
            double minYValue = double.MaxValue;
            double maxYValue = double.MinValue;

            try
            {
                // This filter is lazy and runs again for each quantity loop below. An unknown
                // units code then yields no sources and leaves the axis untouched.
                var paramsSource = this._paramSourceToSeries.Keys.Where(x => x.GetUnitsCode() == unitsCode);
                foreach (var paramSource in paramsSource.Where(x => x.Quantity == QuantityType.Current))
                {
                    if (paramSource.IsVisible)
                    {
                        foreach (DevExpress.Xpf.Charts.SeriesPoint point in this._paramSourceToSeries[paramSource].Points)
                        {
                            if (!double.IsNaN(point.Value) && point.Value > maxYValue)
                            {
                                maxYValue = point.Value;
                            }
                            var value2 = RangeBarSeries2D.GetValue2(point);
                            if (!double.IsNaN(value2) && value2 < minYValue)
                            {
                                minYValue = value2;
                            }
                        }
                    }
                }

                foreach (var paramSource in paramsSource.Where(x => x.Quantity == QuantityType.Voltage))
                {
                    foreach (DevExpress.Xpf.Charts.SeriesPoint point in this._paramSourceToSeries[paramSource].Points)
                    {
                        if (!double.IsNaN(point.Value) && point.Value < minYValue)
                        {
                            minYValue = point.Value;
                        }
                        var value2 = RangeBarSeries2D.GetValue2(point);
                        if (!double.IsNaN(value2) && value2 > maxYValue)
                        {
                            maxYValue = value2;
                        }
                    }
                }

                // The range is applied only when both limits left their starting values. Otherwise
                // the axis keeps its previous range.
                if (minYValue != double.MaxValue && !double.IsNaN(minYValue) &&
                    maxYValue != double.MinValue && !double.IsNaN(maxYValue))
                {
                    this._unitsToYAxisMap[unitsCode].WholeRange.SetMinMaxValues(minYValue, maxYValue);
                    this._unitsToYAxisMap[unitsCode].VisualRange.SetMinMaxValues(minYValue, maxYValue);
                }
            }
            catch
            {
                // no logs, because ArgumentOutOfRangeException is thrown a lot at app startup
            }
        }

        /// <summary>
        /// Ignores the requested mode and always passes Combined to the base.
        /// </summary>
        protected override void SetChartNavigationMode(NavigationModeEnum navigationMode)
        {
            base.SetChartNavigationMode(NavigationModeEnum.Combined);
        }

    }
}
