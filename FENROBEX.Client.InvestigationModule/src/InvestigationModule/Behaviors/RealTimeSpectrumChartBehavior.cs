/*
 * Draws real-time spectra as bar charts and keeps them in step with incoming data. Each
 * measurement parameter in the view model's workspace gets one range-bar series. Each bar's
 * argument is its index in the spectrum data, its Value is the plotted reading, and its Value2
 * carries a maximum that the crosshair can append. On every data update the points are rebuilt and
 * the fundamental on/off state is applied to the series and the stored data. Y axes, min/max
 * lines, sorting and the tools menu are then refreshed. The local _isFundamentalEnabled flag is
 * shared by the update path, UpdateBarSeries and the tools-menu toggle, which flips the setting
 * and then reruns the update.
 */
using DevExpress.Xpf.Charts;
using Microsoft.Practices.Prism.Commands;
using FENROBEX.Client.Investigation;
using FENROBEX.Client.Investigation.Data;
using FENROBEX.Client.Investigation.Enums;
using FENROBEX.Client.Investigation.Utils;
using FENROBEX.Client.Investigation.ViewModels;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Common;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using FENROBEX.CommonUI.Utils;
using Point = FENROBEX.CommonUI.Data.Point;
using Group = FENROBEX.Data.Measurements.Enums.Group;

namespace FENROBEX.Client.InvestigationModule.Behaviors
{
    /// <summary>
    /// Bar-chart behavior that reuses the parameter-chart plumbing of its base class: the series
    /// map _paramSourceToSeries, the per-unit Y-axis map _unitsToYAxisMap and the min/max cache
    /// _paramSourceWithMinMax. It overrides series creation, crosshair text, legend and the update
    /// cycle.
    /// </summary>
    public class RealTimeSpectrumChartBehavior : ParametersChartBehavior
    {
        #region Constats

        private const double REDUCE_FROM_INDEX = 0.001;

        #endregion

        #region Fields

        //fundamental is enabled setting stored locally
        private bool _isFundamentalEnabled;

        //the fundemental series point when the fundemental harmonic is enabled
        private SeriesPoint _fundamentalPoint;

        //fundemental nominal threshld
        private readonly float FUNDAMENTAL_HARMONIC_NOMINAL_THRESHOLD = 55f;

        #endregion

        #region Ctor

        /// <summary>
        /// The fundamental starts enabled. ChartDisplaySettings.IsFundamentalEnabled is not read
        /// here; the local flag only follows that setting once the tools-menu command calls
        /// EbableDisableFundamental.
        /// </summary>
        public RealTimeSpectrumChartBehavior()
            : base()
        {
            _isFundamentalEnabled = true;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The "as" cast gives null when the chart view model is of another type, so members
        /// reached through this property need a RealTimeSpectrumChartViewModel behind
        /// _chartViewModel.
        /// </summary>
        protected RealTimeSpectrumChartViewModel RealTimeSpectrumChartVM
        {
            get { return _chartViewModel as RealTimeSpectrumChartViewModel; }
        }

        #endregion

        #region Methods

        #region Base Overrides

        #region ToolsPanel Menu

        /// <summary>
        /// Runs after every data update and every fundamental toggle, so the toggle item is
        /// recreated each time and its caption matches the current setting.
        /// </summary>
        protected override void SetToolsMenu()
        {
            if (this.ToolsPanelMenuItems == null)
                return;

            base.SetToolsMenu();
            // The base menu must leave at least one item here, because First throws on an empty
            // sequence.
            var toolsMainItem = this.ToolsPanelMenuItems.First();

            CreateEnableDisableMinMaxMenuItem(toolsMainItem);
        }

        #endregion
        #region Chart event handlers

        /// <summary>
        /// Replaces the built-in crosshair text, since series are created with an empty
        /// CrosshairLabelPattern. With more than one element in the first group, the harmonic
        /// number goes into the first element's header and every element gets a "name : value"
        /// line. With exactly one element, the harmonic number goes into that line instead. Any
        /// exception is logged rather than allowed to break the chart's drawing.
        /// </summary>
        protected override void chart_CustomDrawCrosshair(object sender, CustomDrawCrosshairEventArgs e)
        {
            try
            {
                if (e.CrosshairElementGroups != null && e.CrosshairElementGroups.Count > 0 &&
                   e.CrosshairElementGroups[0].CrosshairElements != null && e.CrosshairElementGroups[0].CrosshairElements.Count > 1)
                {
                    var crosshairElementGroup = e.CrosshairElementGroups[0];
                    var crosshairElement = crosshairElementGroup.CrosshairElements[0];

                    // The header reads the translated caption and the point's argument, e.g.
                    // argument 5 gives "Harmonic 5" with the default text.
                    string harmonicStr = TranslationManager.Instance.TranslateOrSetDefault("Common_HarmonicCaption", "Harmonic");
                    crosshairElement.LabelElement.HeaderText =
                        harmonicStr + " " +
                        crosshairElement.SeriesPoint.NumericalArgument;

                    // The group header is hidden because the harmonic number is already shown in
                    // the first element's header.
                    if (crosshairElementGroup.HeaderElement != null)
                        crosshairElementGroup.HeaderElement.Visible = false;

                    foreach (var ce in crosshairElementGroup.CrosshairElements)
                    {
                        // The series Tag is read as the units text. A null Tag would throw here
                        // and end in the catch below, leaving the rest of the labels as they were.
                        var units = ce.Series.Tag.ToString();
                        var value = ce.SeriesPoint.Value;

                        // Units and value are both passed by reference, so the power-factor
                        // display mode may change either. The decimal count is chosen only
                        // afterwards, from the possibly changed units.
                        CommonChartUtils.NormalizeToCapIndIfNeeded(ref units, ref value, FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode);

                        // Percentage units use the percentage decimal places and every other unit
                        // uses the general number decimal places.
                        ushort decimals = units == EnumHelper.Description(UnitsEnum.STD_PERCENT) ? LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces : LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;
                        var formattedValue = NumericFormatUtils.Format(value, units, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), decimals);

                        ce.LabelElement.Text = ce.Series.DisplayName + " : " + formattedValue;

                        //add min max value if exists
                        var maxValue = RangeBarSeries2D.GetValue2(ce.SeriesPoint);
                        // Value2 is shown only when it is a real, non-zero number, because zero
                        // marks a single point with no range. Series whose name contains the
                        // translated "Average" caption are also left without a second number,
                        // since interharmonic bars store the same figure in Value and Value2.
                        if (!double.IsNaN(maxValue)
                            && maxValue != 0 //check if it is only point - no range 
                            && !ce.Series.DisplayName.Contains(TranslationManager.Instance.TranslateOrSetDefault("Common_QuantityEnum_Avg", "Average")))
                        {
                            CommonChartUtils.NormalizeToCapIndIfNeeded(ref units, ref maxValue, FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode);
                            formattedValue = NumericFormatUtils.Format(maxValue, units, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), decimals);

                            var cle = ce.LabelElement;
                            // The maximum is appended after a space, so a label reads name, " : ",
                            // value, then the max in the same units and decimals.
                            cle.Text += " " + formattedValue;
                         }
                    }
                }
                else if (e.CrosshairElementGroups != null && e.CrosshairElementGroups.Count > 0 &&
                        e.CrosshairElementGroups[0].CrosshairElements != null && e.CrosshairElementGroups[0].CrosshairElements.Count > 0)
                {
                    // Single-element case: only the first element is relabelled and no header text
                    // is set.
                    var crosshairElement = e.CrosshairElementGroups[0].CrosshairElements[0];
                    // The harmonic number is the point's argument, which CreateBarSeries sets to
                    // the index of the value in the series data.
                    string harmonic = crosshairElement.SeriesPoint.NumericalArgument.ToString();

                    var units = crosshairElement.Series.Tag.ToString();
                    var value = crosshairElement.SeriesPoint.Value;

                    CommonChartUtils.NormalizeToCapIndIfNeeded(ref units, ref value, FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode);

                    ushort decimals = units == EnumHelper.Description(UnitsEnum.STD_PERCENT) ? LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces : LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;
                    var formattedValue = NumericFormatUtils.Format(value, units, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), decimals);

                    // E.g. a series named "U1" at harmonic 3 reads "U1 3 : " followed by the
                    // formatted value.
                    crosshairElement.LabelElement.Text = crosshairElement.Series.DisplayName + " " +
                                                         harmonic +
                                                         " : " + formattedValue;

                    //add min max value if exists
                    var maxValue = RangeBarSeries2D.GetValue2(crosshairElement.SeriesPoint);
                    // Unlike the multi-element branch, no "Average" name test is made here, so an
                    // interharmonic bar whose Value2 equals its Value shows that number twice.
                    if (!double.IsNaN(maxValue) && maxValue != 0) //check if it is only point - no range 
                    {
                        CommonChartUtils.NormalizeToCapIndIfNeeded(ref units, ref maxValue, FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode);
                        formattedValue = NumericFormatUtils.Format(maxValue, units, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), decimals);
                        
                        var cle = crosshairElement.LabelElement;
                        cle.Text += " " +  formattedValue;
                     }
                }
                
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        #endregion
        #region Chart series

        /// <summary>
        /// Builds a fresh range-bar series for one parameter. FlickerSpectrum bars are narrow
        /// (0.2), with Value from Points and Value2 from MaxPoints. InterharmonicSpectrum bars are
        /// wide (0.8) and green, with Value and Value2 equal. Any other quantity returns a series
        /// with no points. Inside each quantity, normalized data, Angle units, Power units and
        /// plain data each take their own path. A NaN reading yields a NaN bar so the argument slot
        /// is kept.
        /// </summary>
        protected override XYSeries2D CreateBarSeries(MeasurementParameterDataSource parameterDataSource, bool isNeedNormalize)
        {
            // Later casts to RangeBarOverlappedSeries2D rely on the series being created as this
            // type.
            XYSeries2D barSeriesXY2D = new RangeBarOverlappedSeries2D();                        
            
            if (parameterDataSource.Color != null)
                barSeriesXY2D.Brush = new SolidColorBrush(parameterDataSource.Color.Value);            
            
            // UpdateBarSeries also calls this method and keeps only the points, so the display
            // name and brush set here reach the chart only through the series first built by this
            // call.
            barSeriesXY2D.DisplayName = CommonInvestigationUtils.CreateParameterLegendName(_chartViewModel.ChartDataSource, parameterDataSource, true, true, true, true);
            barSeriesXY2D.CrosshairLabelPattern = ""; //We're using CustomDrawCrosshair for that
            barSeriesXY2D.ArgumentScaleType = ScaleType.Numerical;
            // When Data is not SeriesData the cast gives null and the series is returned with no
            // points.
            var seriesData = parameterDataSource.Data as SeriesData;
                        
            switch (parameterDataSource.Quantity)
            {
                case QuantityType.FlickerSpectrum:
                    ((RangeBarOverlappedSeries2D)barSeriesXY2D).BarWidth = 0.2;

                    if (seriesData != null)
                    {
                        // Normalized values are percentages of the nominal, e.g. Y 2.3 with
                        // nominal 230 gives 1.0, and a max of 4.6 gives 2.0.
                        if (isNeedNormalize)
                        {
                            // MaxPoints is indexed with the same i, so it must be at least as long
                            // as Points.
                            for (int i = 0; i < seriesData.Points.Count; i++)
                            {
                                SeriesPoint seriesPoint;
                                if (Single.IsNaN(seriesData.Points[i].Y))
                                {
                                    seriesPoint = new SeriesPoint(i, Double.NaN);
                                    RangeBarSeries2D.SetValue2(seriesPoint, Double.NaN);
                                }
                                else
                                {
                                    seriesPoint = new SeriesPoint(i, (seriesData.Points[i].Y / seriesData.Nominal) * 100);
                                    RangeBarSeries2D.SetValue2(seriesPoint, (seriesData.MaxPoints[i].Y / seriesData.Nominal) * 100);
                                }
                                barSeriesXY2D.Points.Add(seriesPoint);
                            }
                            // The legend text gains the nominal, e.g. "name [caption: 230]".
                            barSeriesXY2D.DisplayName = barSeriesXY2D.DisplayName + " [" + NOMINAL_CAPTION + ": " + seriesData.Nominal + "]";
                        }
                        else if (parameterDataSource.GetUnitsCode() == UnitsEnum.Angle.ToString())
                        {
                            // GetAnglePoints returns plain numbers, which is why points[i] is used
                            // without .Y. The max list is converted the same way so the indices
                            // stay aligned.
                            var points = CommonInvestigationUtils.GetAnglePoints(seriesData.Points, parameterDataSource.IsAnalogIO);
                            var maxPoints = CommonInvestigationUtils.GetAnglePoints(seriesData.MaxPoints, parameterDataSource.IsAnalogIO);
                            for (int i = 0; i < points.Count; i++)
                            {
                                SeriesPoint seriesPoint;
                                if (Single.IsNaN(points[i]))
                                {
                                    seriesPoint = new SeriesPoint(i, Double.NaN);
                                    RangeBarSeries2D.SetValue2(seriesPoint, Double.NaN);
                                }
                                else
                                {
                                    seriesPoint = new SeriesPoint(i, points[i]);
                                    RangeBarSeries2D.SetValue2(seriesPoint, maxPoints[i]);
                                }
                                barSeriesXY2D.Points.Add(seriesPoint);
                            }
                        }
                        else if (parameterDataSource.GetUnitsCode() == UnitsEnum.Power.ToString())
                        {
                            // Power readings go through the capacitive/inductive normalization
                            // chosen by the power-factor display mode, for both the values and
                            // their maxima.
                            var points = CommonChartUtils.NormalizeCapIndPoints(seriesData.Points, FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode, parameterDataSource.IsAnalogIO);
                            var maxPoints = CommonChartUtils.NormalizeCapIndPoints(seriesData.MaxPoints, FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode, parameterDataSource.IsAnalogIO);

                            for (int i = 0; i < points.Count; i++)
                            {
                                SeriesPoint seriesPoint;
                                if (Single.IsNaN(points[i].Y))
                                {
                                    seriesPoint = new SeriesPoint(i, Double.NaN);
                                    RangeBarSeries2D.SetValue2(seriesPoint, Double.NaN);
                                }
                                else
                                {
                                    seriesPoint = new SeriesPoint(i, points[i].Y);
                                    RangeBarSeries2D.SetValue2(seriesPoint, maxPoints[i].Y);
                                }
                                barSeriesXY2D.Points.Add(seriesPoint);
                            }
                        }
                        else
                        {
                            // Plain path: raw readings and their stored maxima, unchanged.
                            for (int i = 0; i < seriesData.Points.Count; i++)
                            {
                                SeriesPoint seriesPoint;
                                if (Single.IsNaN(seriesData.Points[i].Y))
                                {
                                    seriesPoint = new SeriesPoint(i, Double.NaN);
                                    RangeBarSeries2D.SetValue2(seriesPoint, Double.NaN);
                                }
                                else
                                {
                                    seriesPoint = new SeriesPoint(i, seriesData.Points[i].Y);
                                    RangeBarSeries2D.SetValue2(seriesPoint, seriesData.MaxPoints[i].Y);
                                }
                                barSeriesXY2D.Points.Add(seriesPoint);
                            }
                        }
                    }
                    break;

                case QuantityType.InterharmonicSpectrum:
                    // The green brush overrides any color set from the parameter above.
                    barSeriesXY2D.Brush = new SolidColorBrush(Colors.Green);
                    ((RangeBarOverlappedSeries2D)barSeriesXY2D).BarWidth = 0.8;
                    
                    if (seriesData != null)
                    {
                        if (isNeedNormalize)
                        {
                            // Each normalized interharmonic value is set as both Value and Value2,
                            // so no range is drawn and the crosshair adds no second number for it.
                            for (int i = 0; i < seriesData.RealTimeSpectrumAVG.Count; i++)
                            {
                                SeriesPoint seriesPoint;
                                if (Single.IsNaN(seriesData.RealTimeSpectrumAVG[i].Y))
                                {
                                    seriesPoint = new SeriesPoint(i, Double.NaN);
                                    RangeBarSeries2D.SetValue2(seriesPoint, Double.NaN);
                                }
                                else
                                {
                                    var pointValue = (seriesData.Points[i].Y / seriesData.Nominal) * 100;
                                    seriesPoint = new SeriesPoint(i, pointValue);
                                    RangeBarSeries2D.SetValue2(seriesPoint, pointValue);
                                }
                                barSeriesXY2D.Points.Add(seriesPoint);
                            }
                            barSeriesXY2D.DisplayName = barSeriesXY2D.DisplayName + " [" + NOMINAL_CAPTION + ": " + seriesData.Nominal + "]";
                        }
                        else if (parameterDataSource.GetUnitsCode() == UnitsEnum.Angle.ToString())
                        {
                            // For angles the converted value fills both ends of the bar.
                            var points = CommonInvestigationUtils.GetAnglePoints(seriesData.Points, parameterDataSource.IsAnalogIO);
                            for (int i = 0; i < points.Count; i++)
                            {
                                SeriesPoint seriesPoint;
                                if (Single.IsNaN(points[i]))
                                {
                                    seriesPoint = new SeriesPoint(i, Double.NaN);
                                    RangeBarSeries2D.SetValue2(seriesPoint, Double.NaN);
                                }
                                else
                                {
                                    seriesPoint = new SeriesPoint(i, points[i]);
                                    RangeBarSeries2D.SetValue2(seriesPoint, points[i]);
                                }
                                barSeriesXY2D.Points.Add(seriesPoint);
                            }
                        }
                        else if (parameterDataSource.GetUnitsCode() == UnitsEnum.Power.ToString())
                        {
                            var points = CommonChartUtils.NormalizeCapIndPoints(seriesData.Points, FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode, parameterDataSource.IsAnalogIO);
                            for (int i = 0; i < points.Count; i++)
                            {
                                SeriesPoint seriesPoint;
                                if (Single.IsNaN(points[i].Y))
                                {
                                    seriesPoint = new SeriesPoint(i, Double.NaN);
                                    RangeBarSeries2D.SetValue2(seriesPoint, Double.NaN);
                                }
                                else
                                {
                                    seriesPoint = new SeriesPoint(i, points[i].Y);
                                    RangeBarSeries2D.SetValue2(seriesPoint, points[i].Y);
                                }
                                barSeriesXY2D.Points.Add(seriesPoint);
                            }
                        }
                        else
                        {
                            // The plain interharmonic path plots the RealTimeSpectrumAVG values
                            // rather than the raw points.
                            for (int i = 0; i < seriesData.Points.Count; i++)
                            {
                                SeriesPoint seriesPoint;
                                if (Single.IsNaN(seriesData.Points[i].Y))
                                {
                                    seriesPoint = new SeriesPoint(i, Double.NaN);
                                    RangeBarSeries2D.SetValue2(seriesPoint, Double.NaN);
                                }
                                else
                                {
                                    seriesPoint = new SeriesPoint(i, seriesData.RealTimeSpectrumAVG[i].Y);
                                    RangeBarSeries2D.SetValue2(seriesPoint, seriesData.RealTimeSpectrumAVG[i].Y);
                                }
                                barSeriesXY2D.Points.Add(seriesPoint);
                            }
                        }                        
                    }
                    break;
            }

            return barSeriesXY2D;
        }

        #endregion

        #region Chart legend

        /// <summary>
        /// Builds a horizontal legend at the left, below the diagram, with no indent. Its context
        /// menu offers a single "Hide legend box" item handled by hideLegendMenuItem_Click.
        /// </summary>
        protected override void SetChartLegend()
        {
            Legend legend = new Legend();
            legend.HorizontalPosition = HorizontalPosition.Left;
            legend.VerticalPosition = VerticalPosition.BottomOutside;
            legend.IndentFromDiagram = new Thickness(0);
            legend.Margin = new Thickness(30, 0, 0, 0);
            legend.Orientation = System.Windows.Controls.Orientation.Horizontal;
            legend.Padding = new Thickness(0);
            legend.FontSize = 12;
            legend.FontWeight = FontWeights.Bold;

            var legendContextMenu = new ContextMenu();
            var hideLegendMenuItem = new MenuItem();
            hideLegendMenuItem.Header = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_HideLegendMenuItemTitle","Hide legend box");
            hideLegendMenuItem.Click += new RoutedEventHandler(hideLegendMenuItem_Click);
            legendContextMenu.Items.Add(hideLegendMenuItem);
            legend.ContextMenu = legendContextMenu;

            _chart.Legend = legend;

            // The stored display setting decides the initial visibility, so a legend hidden
            // earlier stays hidden after the legend is rebuilt.
            _chart.Legend.Visibility = _chartViewModel.ChartDisplaySettings.IsLegendBoxVisible ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion

        #region Chart additional properties

        /// <summary>
        /// Creates one series per workspace parameter through AddSeries.
        /// ChartDataUpdatedEventHandlerAsync later looks these series up in _paramSourceToSeries,
        /// so this must run before an update for every workspace item.
        /// </summary>
        protected override void SetAdditionalStructures()
        {
            var diagram = _chart.Diagram as XYDiagram2D;
            foreach (var mpDS in this.ParametersChartVM.Workspace)
            {
                AddSeries(diagram, mpDS);
            }
        }

        /// <summary>
        /// Only the min/max constant lines are removed, so the existing series survive an update
        /// and are refilled in place. A full clear goes through base.ClearChartItems, as in
        /// ChartOptionsUpdatedEventHandlerThredSafe.
        /// </summary>
        protected override void ClearChartItems()
        {
            this.ClearMinMaxConstantLines();
        }

        #endregion

        #region Chart Event Handlers

        /// <summary>
        /// Runs its steps in sequence: clear the min/max lines, refill every series, apply the
        /// fundamental state, then refresh Y axes, labels, X range, min/max lines, sorting and the
        /// tools menu. The finally block re-enables the chart and tells the parent view that
        /// loading finished, even after an exception.
        /// </summary>
        protected override void ChartDataUpdatedEventHandlerAsync()
        {
            // Returns before the chart is disabled, so nothing needs re-enabling and the parent is
            // not notified in this case.
            if (_chartViewModel == null || this.AssociatedObject == null)
                return;

            try
            {
                // The chart is disabled while points and axes are rebuilt, and the finally block
                // turns it back on.
                _chart.IsEnabled = false;

                var diagram = _chart.Diagram as XYDiagram2D;

                ClearChartItems();
                UpdateNumberOfPointsInChart();

                //Find dictionary with all parameters inside component               
                var componentsDictionary = RealTimeSpectrumChartVM.ParametersChartDataSource.GetComponentsWithSelectedParametersContainer().GetComponentsWithParametersName();

                foreach (var item in RealTimeSpectrumChartVM.Workspace)
                {
                    // Normalization depends on the display mode, the chart type and the item's
                    // units, so it can differ between items on the same chart.
                    var isNeedNormalize = CommonChartUtils.IsNorminalizationAllowed(_chartViewModel.ChartDisplaySettings.DisplayMode, _chartViewModel.ChartType, item.GetUnitsCode());
                    // The indexer throws if this item has no series yet. The exception is logged
                    // and the remaining items are not updated.
                    this.UpdateBarSeries(item, _paramSourceToSeries[item], isNeedNormalize);
                    if (_isFundamentalEnabled == false)
                    {
                        // Index 1 is blanked for every item here, and ElementAt(1) requires at
                        // least two points.
                        var pt = _paramSourceToSeries[item].Points.ElementAt(1);
                        pt.Value = double.NaN;
                        RangeBarSeries2D.SetValue2(pt, double.NaN);
                        //set the matching point in the underlying data to invalid, so:
                        //a. the crosshair will be set on another harmonic, and
                        //b. the Y axis will be recalculated without it
                        var data = item.Data as SeriesData;
                        // Overwriting the stored data loses the original fundamental values, which
                        // is why the else branch has to copy them back from the selected-parameter
                        // source.
                        data.Points[1] = new Point(float.NaN, DataValueStatus.UNINITIALIZED);
                        data.MaxPoints[1] = new Point(float.NaN, DataValueStatus.UNINITIALIZED);
                        data.RealTimeSpectrumAVG[1] = new Point(float.NaN, DataValueStatus.UNINITIALIZED);
                    }
                    else //check if we need to turn back on the fundemental data
                    {
                        // When the fundamental is on but index 1 of the stored data was blanked
                        // earlier, the values are copied back before drawing.
                        var pmDS_data = item.Data as SeriesData;
                        MeasurementParameterDataSource pmDS = null;

                        // Single.Equals treats NaN as equal to NaN, unlike ==, so this test does
                        // detect the blanked slot.
                        if (pmDS_data != null && pmDS_data.Points.Count > 1 &&
                            (pmDS_data.Points[1].Y.Equals(Single.NaN) || pmDS_data.MaxPoints[1].Y.Equals(Single.NaN) || pmDS_data.RealTimeSpectrumAVG[1].Y.Equals(Single.NaN)))
                        {
                            // The source is found by component ID and then by the parameter's text
                            // name. If it is missing, the NaN slot stays and the bar remains
                            // blank.
                            if (componentsDictionary.ContainsKey(item.ComponentID) && item.Parameter != null &&
                                        componentsDictionary[item.ComponentID].TryGetValue(item.Parameter.ToString(), out pmDS) && pmDS != null)
                            {
                                var fundamentalData = (pmDS as MeasurementParameterDataSource).Data as SeriesData;
                                if (fundamentalData != null)
                                {
                                    // Only index 1 is copied, into each of the three lists, with
                                    // the status reset to UNINITIALIZED.
                                    pmDS_data.Points[1] = new Point(fundamentalData.Points[1].Y, DataValueStatus.UNINITIALIZED);
                                    pmDS_data.MaxPoints[1] = new Point(fundamentalData.MaxPoints[1].Y, DataValueStatus.UNINITIALIZED);
                                    pmDS_data.RealTimeSpectrumAVG[1] = new Point(fundamentalData.RealTimeSpectrumAVG[1].Y, DataValueStatus.UNINITIALIZED);

                                    // The series is filled a second time so the restored values
                                    // appear in this same update.
                                    this.UpdateBarSeries(item, _paramSourceToSeries[item], isNeedNormalize);
                                }
                            }
                        }
                    }

                    // Each item's Y axis is set first and its min/max cached. Ranges are
                    // recalculated per unit afterwards, once every series holds its new points.
                    this.SetAxisY(diagram, item, _paramSourceToSeries[item], isNeedNormalize);
                    var minMaxVals = CalculateMinMax(item);
                    _paramSourceWithMinMax[item] = minMaxVals;
                }

                // Recalculation is done per unit so an axis shared by several parameters fits all
                // of them.
                foreach (var unit in _unitsToYAxisMap.Keys)
                {
                    RecalculateAxisYMinMax(unit);
                }

                CalculateAxisYCustomLabels();

                // Both X ranges return to automatic with 0.4 argument units of margin on each
                // side, e.g. harmonics 0 to 50 span about -0.4 to 50.4, which leaves room for half
                // of a 0.8-wide bar at either end.
                if (diagram.AxisX != null)
                {
                    if (diagram.AxisX.WholeRange != null)
                    {
                        diagram.AxisX.WholeRange.SetAuto();
                        diagram.AxisX.WholeRange.SideMarginsValue = 0.4;
                    }
                    if (diagram.AxisX.VisualRange != null)
                    {
                        diagram.AxisX.VisualRange.SetAuto();
                        diagram.AxisX.VisualRange.SideMarginsValue = 0.4;
                    }
                }                
                
                if (_chartViewModel.ChartDisplaySettings.IsMinMaxValuesVisible)
                {
                    this.AddMinMaxConstantLines();
                }
                
                // Sorting visibility is applied after all points are in place, because it works on
                // the refreshed series.
                if (this.ParametersChartVM.SelectedMeasurementParameterSortingType != MeasurementParameterSortingType.NoSort)
                {
                    SetSeriesVisibilityByMeasurementParameterSortingType(this.ParametersChartVM.SelectedMeasurementParameterSortingType);
                }

                // The tools menu is rebuilt last so the fundamental caption matches the setting.
                SetToolsMenu();
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
            finally
            {
                // Runs on success and on failure, so the chart is never left disabled and the
                // parent is always told that loading ended.
                _chart.IsEnabled = true;
                _chartViewModel.NotifyParentViewLoadingDataFinished();
            }
        }

        /// <summary>
        /// Stores the new mode, removes every secondary Y axis, hides the primary one and resets
        /// its range. It also empties the unit-to-axis map so SetAxisY builds fresh axes during the
        /// update that follows.
        /// </summary>
        protected override void SetChartDisplayMode(ChartDisplayMode chartDisplayMode)
        {
            _chartViewModel.ChartDisplaySettings.DisplayMode = chartDisplayMode;
            var diagram = _chart.Diagram as XYDiagram2D;
            if (diagram != null)
            {
                diagram.SecondaryAxesY.Clear();
                if (diagram.AxisY != null)
                {
                    diagram.AxisY.Visible = false;
                    diagram.AxisY.WholeRange.SetAuto();
                }
            }
            _unitsToYAxisMap.Clear();
            this.ChartDataUpdatedEventHandlerAsync();
        }

        /// <summary>
        /// Performs the same axis reset as SetChartDisplayMode, but leaves storing the mode and
        /// refreshing to the base handler.
        /// </summary>
        protected override void ChartDisplayModeChangedByParentEventHandler()
        {
            var diagram = _chart.Diagram as XYDiagram2D;
            if (diagram != null)
            {
                diagram.SecondaryAxesY.Clear();
                if (diagram.AxisY != null)
                {
                    diagram.AxisY.Visible = false;
                    diagram.AxisY.WholeRange.SetAuto();
                }
            }
            _unitsToYAxisMap.Clear();
            base.ChartDisplayModeChangedByParentEventHandler();
        }

        /// <summary>
        /// When IsChartParametersUpdated has any value, true or false, the chart is fully cleared
        /// through the base method and the series are recreated for the current workspace. The base
        /// handler runs afterwards even if that step failed and was logged.
        /// </summary>
        protected override void ChartOptionsUpdatedEventHandlerThredSafe(ChartOptionsEventArgs chartOptions)
        {
            try
            {
                if (chartOptions.IsChartParametersUpdated.HasValue)
                {
                    base.ClearChartItems();
                    this.SetAdditionalStructures();
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }

            base.ChartOptionsUpdatedEventHandlerThredSafe(chartOptions);
        }

        #endregion
        #region Misc

        /// <summary>
        /// The wished point count is derived from the primary screen width, not from the chart's
        /// own size.
        /// </summary>
        protected override void UpdateNumberOfPointsInChart()
        {
            _chartNumberOfPoints = Globals.GetWishedNumOfPoints(SystemParameters.PrimaryScreenWidth);
        }

        #endregion

        #endregion

        #region Private Methods

        /// <summary>
        /// The caption offers the opposite of the current setting: "Enable fundamental" while it is
        /// off and "Disable fundamental" while it is on. Its command is the toggle handler below.
        /// </summary>
        private void CreateEnableDisableMinMaxMenuItem(BaseMenuItemViewModel toolsMainItem)
        {
            string str = string.Empty;
            if (!_chartViewModel.ChartDisplaySettings.IsFundamentalEnabled)
            {
                str = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_EnableFundamentalMenuItemTitle", "Enable fundamental");
            }
            else
            {
                str = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_DisableFundamentalMenuItemTitle", "Disable fundamental");
            }

            var menu = new BaseMenuItemViewModel(str, new DelegateCommand(EnableDisableFundamentalCommandHandler));

            toolsMainItem.Children.Add(menu);
        }

        /// <summary>
        /// Flips the stored setting and applies it to the series. It then recalculates every unit's
        /// Y range and the custom labels, and rebuilds the menu so the caption changes. These steps
        /// run even when EbableDisableFundamental returned early.
        /// </summary>
        private void EnableDisableFundamentalCommandHandler()
        {           
            if (_chartViewModel.ChartDisplaySettings.IsFundamentalEnabled)
            {
                _chartViewModel.ChartDisplaySettings.IsFundamentalEnabled = false;
                EbableDisableFundamental(false);
            }
            else
            {
                _chartViewModel.ChartDisplaySettings.IsFundamentalEnabled = true;
                EbableDisableFundamental(true);
            }

            foreach (var unit in _unitsToYAxisMap.Keys)
            {
                RecalculateAxisYMinMax(unit);
            }

            CalculateAxisYCustomLabels();

            SetToolsMenu();
        }

        /// <summary>
        /// Sets or clears the fundamental bar of every series from the selected-parameter data,
        /// then reruns the full update. With no selected components it returns before
        /// _isFundamentalEnabled changes, although the caller has already flipped the display
        /// setting.
        /// </summary>
        private void EbableDisableFundamental(bool isEnabled)
        {
            var componentsDictionary = RealTimeSpectrumChartVM.ParametersChartDataSource.GetComponentsWithSelectedParametersContainer().GetComponentsWithParametersName();

            if (componentsDictionary.Count == 0) return;

            _isFundamentalEnabled = isEnabled;

            // Any other diagram type stops here, after the local flag has already been updated.
            if (!(_chart.Diagram is XYDiagram2D))
                return;

            foreach (var paramDS in _paramSourceToSeries.Keys)
            {
                SeriesPoint fPoint = null;
                double seriesPointY = double.NaN; double yMax = double.NaN;

                MeasurementParameterDataSource pmDS = null;
                SeriesData data = null;

                if (componentsDictionary.ContainsKey(paramDS.ComponentID) && paramDS.Parameter != null &&
                    componentsDictionary[paramDS.ComponentID].TryGetValue(paramDS.Parameter.ToString(), out pmDS) && pmDS != null)
                {
                    data = pmDS.Data as SeriesData;
                }

                // Parameters without matching selected data, or with no points, are left
                // untouched.
                if (data == null || data.Points == null || data.Points.Count == 0)
                    continue;

                var series = _paramSourceToSeries[paramDS];
                if (series.Points.Count == 0)
                    continue;

                // Vk, Ak and Pk parameters have no fundamental bar changed. IH, Uh and Ph use
                // index 12, or 10 when the nominal is below 55, e.g. nominal 50 gives 10 and 60
                // gives 12. Every other group uses index 1.
                var group = paramDS.Parameter.GetGroupName();
                if (group == Group.Vk.ToString() || group == Group.Ak.ToString() ||
                    group == Group.Pk.ToString())
                    continue;

                int index = -1;
                if (group == Group.IH.ToString() || group == Group.Uh.ToString() ||
                    group == Group.Ph.ToString())
                {
                    if (data.Nominal < FUNDAMENTAL_HARMONIC_NOMINAL_THRESHOLD)
                    {
                        index = 10;
                    }
                    else
                    {
                        index = 12;
                    }
                }
                else
                {
                    index = 1;
                }

                // A series shorter than the chosen index leaves fPoint null, so that parameter is
                // skipped.
                if (series.Points.Count > index)
                {
                    fPoint = series.Points.ElementAt(index);
                    // Flicker bars take Value and Value2 from Points and MaxPoints. Every other
                    // quantity takes both ends from RealTimeSpectrumAVG, matching how the series
                    // are built.
                    if (paramDS.Quantity == QuantityType.FlickerSpectrum)
                    {
                        seriesPointY = data.Points.ElementAt(index).Y;
                        yMax = data.MaxPoints.ElementAt(index).Y;
                    }
                    else
                    {
                        seriesPointY = data.RealTimeSpectrumAVG.ElementAt(index).Y;
                        yMax = seriesPointY;
                    }
                }
                // The point is changed in place, but the update called below refills the series
                // from the stored data, which then decides what is drawn.
                if (fPoint != null)
                {
                    if (isEnabled)
                    {
                        fPoint.Value = seriesPointY;
                        RangeBarSeries2D.SetValue2(fPoint, yMax);
                    }
                    else
                    {
                        fPoint.Value = Double.NaN;
                        RangeBarSeries2D.SetValue2(fPoint, Double.NaN);
                    }
                }
            }

            // Runs the full update, which blanks or restores index 1 in the stored data according
            // to the new flag.
            this.ChartDataUpdatedEventHandlerAsync();
        }

        /// <summary>
        /// Returns exactly the wished number of points for the screen width, keeping only each Y
        /// value with status UNINITIALIZED. With 5 wished points, 3 inputs give 2 leading NaN
        /// points and then the 3 values, while 8 inputs keep the last 5, starting at index 3.
        /// </summary>
        private List<Point> GetSeriesDataPoints(List<Point> points)
        {
            var seriesPoints = new List<Point>();

            var numPoints = Globals.GetWishedNumOfPoints(SystemParameters.PrimaryScreenWidth);

            int startIndex = 0;

            if (points.Count > numPoints)
                startIndex = points.Count - numPoints;
            else
            {
                for (int i = 0; i < (numPoints - points.Count); i++)
                {
                    seriesPoints.Add(new Point(Single.NaN, DataValueStatus.UNINITIALIZED));
                }
            }

            for (int i = startIndex; i < points.Count; i++)
            {
                seriesPoints.Add(new Point(points[i].Y, DataValueStatus.UNINITIALIZED));
            }

            return seriesPoints;
        }

        /// <summary>
        /// Refills an existing series, wrapped in BeginInit/EndInit so the chart processes the
        /// changes together. Plain series are filled directly, while Angle, Power and normalized
        /// series take their points from a temporary series built by CreateBarSeries.
        /// </summary>
        private void UpdateBarSeries(MeasurementParameterDataSource parameterDataSource, XYSeries2D seriesesXY2D, bool isNeedNormalize)
        {
            seriesesXY2D.BeginInit();
            seriesesXY2D.Points.BeginInit();

            var seriesData = parameterDataSource.Data as SeriesData;
            if (seriesData != null)
            {
                // The old points are removed only when there is SeriesData. Otherwise the series
                // keeps its previous points.
                seriesesXY2D.Points.Clear();
                if (!isNeedNormalize)
                {
                    if (parameterDataSource.GetUnitsCode() != UnitsEnum.Angle.ToString())
                    {
                        if (parameterDataSource.GetUnitsCode() != UnitsEnum.Power.ToString())
                        {
                            for (int i = 0; i < seriesData.Points.Count; i++)
                            {
                                SeriesPoint seriesPoint;
                                // When the fundamental is disabled, index 1 is always drawn as
                                // NaN, whatever the stored value. Angle, Power and normalized
                                // series are refilled below.
                                if (Single.IsNaN(seriesData.Points[i].Y) || (_isFundamentalEnabled == false && i == 1))
                                {
                                    seriesPoint = new SeriesPoint(i, Double.NaN);
                                    RangeBarSeries2D.SetValue2(seriesPoint, Double.NaN);
                                }
                                else if (parameterDataSource.Quantity == QuantityType.FlickerSpectrum)
                                {
                                    seriesPoint = new SeriesPoint(i, seriesData.Points[i].Y);
                                    // Flicker bars draw the range from the reading to its stored
                                    // maximum.
                                    RangeBarSeries2D.SetValue2(seriesPoint, seriesData.MaxPoints[i].Y);
                                }
                                else
                                {
                                    seriesPoint = new SeriesPoint(i, seriesData.RealTimeSpectrumAVG[i].Y);
                                    // Non-flicker bars use the average for both ends, so they
                                    // carry no range.
                                    RangeBarSeries2D.SetValue2(seriesPoint, seriesData.RealTimeSpectrumAVG[i].Y);
                                }
                                seriesesXY2D.Points.Add(seriesPoint);
                            }
                        }
                    }
                }
                // Angle, Power and normalized series get the points CreateBarSeries builds for them.
                if (isNeedNormalize || parameterDataSource.GetUnitsCode() == UnitsEnum.Angle.ToString() || parameterDataSource.GetUnitsCode() == UnitsEnum.Power.ToString())
                {
                    // Only the rebuilt points are kept, so the temporary series' display name,
                    // with any nominal suffix, and its brush are discarded.
                    var rebuiltPoints = CreateBarSeries(parameterDataSource, isNeedNormalize).Points;
                    var points = rebuiltPoints.ToList();
                    // The points are first copied into a list, then removed from the temporary
                    // series, and only then added to the live one.
                    rebuiltPoints.Clear();
                    points.ForEach(seriesesXY2D.Points.Add);
                }
            }
            
            seriesesXY2D.Points.EndInit();
            seriesesXY2D.EndInit();
        }

        #endregion


		/// <summary>
		/// Returns null for every export data type.
		/// </summary>
		public async override Task<object> GetAdditionalData(ExportAdditionalDataType additionalDataType)
		{
			return null;
		}
        #endregion
    }
}
