/*
 * Draws measurement-parameter series on a DevExpress XY chart and keeps the Y axes, time labels,
 * min/max constant lines, crosshair text and tools menu in step with the parameters view model. A
 * full refresh (ChartDataUpdatedEventHandlerAsync) clears everything, counts points, and then, for
 * each workspace data source, builds a bar, line or range-area series, caches that source's
 * min/max, and attaches the series to a Y axis. The axis is keyed by the source's units code, or
 * by the shared PRC key when values are shown as a percent of nominal. Four dictionaries keyed by
 * the data source hold the series, the cached min/max and the min and max constant lines; with the
 * base class's _unitsToYAxisMap they must be kept in step when parameters are added or removed one
 * at a time. Visual-state events from each source drive series and line visibility and color, and
 * a sorting type shows only one group of parameters.
 */
using DevExpress.Xpf.Charts;
using FENROBEX.Client.Investigation.Data;
using FENROBEX.Client.Investigation.Utils;
using FENROBEX.Client.Investigation.ViewModels;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Translator;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Controls;

namespace FENROBEX.Client.InvestigationModule.Behaviors
{
    /// <summary>
    /// Behavior for measurement parameters chart.
    /// This chart display the measurement parameters data (up to 10 parameters) <br />
    /// </summary>
    public class ParametersChartBehavior : ChartBehaviorBase
    {
        #region Fields

        /// <summary>
        /// Hold the relation between measurement parameter and series.
        /// Enables to find quickly the series that corresponds to newly added/removed ds.
        /// </summary>
        protected Dictionary<MeasurementParameterDataSource, XYSeries2D> _paramSourceToSeries;

        /// <summary>
        /// Hold the parameter data source with its min max, i.e. Tuple.Item1->MinValue, Tuple.Item2->MaxValue.
        /// </summary>
        protected Dictionary<MeasurementParameterDataSource, Tuple<float, float>> _paramSourceWithMinMax;

        /// <summary>
        /// Hold the relation between the param data source and the corresponding min constant line (if any).
        /// </summary>
        protected Dictionary<MeasurementParameterDataSource, ConstantLine> _paramDataSourceToMinLineMap;

        /// <summary>
        /// Hold the relation between the param data source and the corresponding max constant line (if any).
        /// </summary>
        protected Dictionary<MeasurementParameterDataSource, ConstantLine> _paramDataSourceToMaxLineMap;
        #endregion

        #region Ctor

        /// <summary>
        /// Default ctor
        /// </summary>
        public ParametersChartBehavior() : base()
        {
            // The four maps are created once here; this class only clears entries from them later
            // and never reassigns them, so menu command closures and handlers that reach them keep
            // seeing the live instances.
            _paramSourceToSeries = new Dictionary<MeasurementParameterDataSource, XYSeries2D>();
            _paramSourceWithMinMax = new Dictionary<MeasurementParameterDataSource, Tuple<float, float>>();
            _paramDataSourceToMinLineMap = new Dictionary<MeasurementParameterDataSource, ConstantLine>();
            _paramDataSourceToMaxLineMap = new Dictionary<MeasurementParameterDataSource, ConstantLine>();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns the parameters chart view model.
        /// </summary>
        protected ParametersChartViewModel ParametersChartVM { get { return _chartViewModel as ParametersChartViewModel; } }
        #endregion

        #region Methods

        /// <summary>
        /// Clears the chart.
        /// </summary>
        protected override void ClearChartItems()
        {
            // Min/max lines are stripped first, using the axes currently listed in
            // _unitsToYAxisMap, before the base class clears its own chart items.
            ClearMinMaxConstantLines();
            // ToList takes a snapshot of the keys. Each source is unsubscribed so that a later
            // visual-state change on a source that is no longer charted does not reach this
            // behavior. A delegate built from the same method and target matches the one added in
            // AddSeries, so the removal takes effect.
            foreach (MeasurementParameterDataSource ds in _paramSourceToSeries.Keys.ToList())
            {
                ds.VisualStateUpdatedEvent -= new VisualStateUpdated(seriesDataSource_VisualStateUpdatedEvent);
            }
            // The min/max cache is cleared together with the series map because
            // RecalculateAxisYMinMax, GetAxisAutoSettings and AddMinMaxConstantLines index
            // _paramSourceWithMinMax by the keys of the series map, so both maps must hold the
            // same sources.
            _paramSourceToSeries.Clear();
            _paramSourceWithMinMax.Clear();
            base.ClearChartItems();
        }

        /// <summary>
        /// Subscribes to all the events that can occur.
        /// </summary>
        protected override void SubscibeToEvents()
        {
            // Base subscriptions come first, then the add/remove event of the parameters view
            // model. ParametersChartVM is an `as` cast of _chartViewModel, so this requires the
            // view model to be a ParametersChartViewModel.
            base.SubscibeToEvents();
            ParametersChartVM.ChartAddRemoveParameterEvent += ChartAddRemoveParameterEventHandler;
        }

        /// <summary>
        /// Unsubscribes from all the events that can occur.
        /// </summary>
        protected override void UnSubscribeFromEvents()
        {
            base.UnSubscribeFromEvents();
            // With the guard, unsubscribing still runs the base unsubscriptions when the view
            // model is missing or of another type, and then skips only the add/remove event.
            if (ParametersChartVM != null)
            {
                ParametersChartVM.ChartAddRemoveParameterEvent -= ChartAddRemoveParameterEventHandler;
            }
        }

        /// <summary>
        /// Chart data updated event main handler.
        /// </summary>
        protected override void ChartDataUpdatedEventHandlerAsync()
        {
            // Without a view model or an attached chart the refresh is skipped entirely, and
            // IsDataLoading and the parent notification are not touched either.
            if (_chartViewModel == null || AssociatedObject == null)
            {
                return;
            }

            try
            {
                // The chart is disabled for the whole rebuild. The finally block re-enables it,
                // clears IsDataLoading and notifies the parent view even when a step throws, so a
                // failed refresh still ends the loading state. The exception is only logged and
                // not rethrown.
                _chart.IsEnabled = false;
                XYDiagram2D diagram = _chart.Diagram as XYDiagram2D;
                // Clear all old chart items (series + constant lines).
                ClearChartItems();
                // This must run before the series and labels are built: _chartNumberOfPoints feeds
                // GetAxisXRangeMaxValue, CalculateAxisLabels, CreateHeader and
                // TestAndSetAxisXMargin.
                UpdateNumberOfPointsInChart();
                // Add another ds
                foreach (MeasurementParameterDataSource ds in this.ParametersChartVM.Workspace)
                {
                    AddSeries(diagram, ds);
                }

                // The X axis is indexed by point position, not by time. Custom labels map those
                // indices back to local times, so old labels are dropped before new ones are
                // computed for 0..max. For example, 50 points give a range of 0..49.
                diagram.AxisX.CustomLabels.Clear();
                double DiagramAxisXRangeMaxValue = GetAxisXRangeMaxValue();
                // Add axis label for each point in the time range start..end.
                List<CustomAxisLabel> labels = CalculateAxisLabels(0, DiagramAxisXRangeMaxValue);

                // BeginInit/EndInit batch the label insertion so the diagram lays out once for the
                // whole list.
                diagram.BeginInit();
                diagram.AxisX.CustomLabels.AddRange(labels);
                diagram.EndInit();

                // Y-axis custom labels are recomputed only after every series has been attached to
                // its axis in the loop above.
                CalculateAxisYCustomLabels();

                // In horizontal-scrolling mode the whole X range is pinned to the full index span,
                // from 0 to the value computed above.
                if (this._navigationMode == NavigationModeEnum.HorizontalScrolling)
                {
                    diagram.AxisX.WholeRange.SetMinMaxValues(0, DiagramAxisXRangeMaxValue);
                }

                // Min/max lines are drawn from _paramSourceWithMinMax and _unitsToYAxisMap, so
                // they can only be added after all AddSeries calls have filled both maps.
                if (_chartViewModel.ChartDisplaySettings.IsMinMaxValuesVisible)
                {
                    AddMinMaxConstantLines();
                }
                // TestAndSetAxisXMargin
                TestAndSetAxisXMargin(diagram);

                // With the Default sorting type every series already follows its source's
                // IsVisible from AddSeries. Only the other types need a pass that hides parameter
                // groups.
                if (ParametersChartVM.SelectedMeasurementParameterSortingType != MeasurementParameterSortingType.Default)
                {
                    SetSeriesVisibilityByMeasurementParameterSortingType(ParametersChartVM.SelectedMeasurementParameterSortingType);
                }

                SetChartElementsVisibilityAccordingToChartStatus();
                SetToolsMenu();

                _chart.UpdateLayout();
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
            finally
            {
                _chart.IsEnabled = true;
                _chartViewModel.IsDataLoading = false;
                _chartViewModel.NotifyParentViewLoadingDataFinished();
            }
        }

        /// <summary>
        /// Test the positive series in chart if only 1 point test  and set small axis X margin
        /// to make the series point visible.
        /// </summary>
        protected void TestAndSetAxisXMargin(XYDiagram2D diagram)
        {
            // if diagram contain only pie chart the following code won't be executed.
            if (_paramSourceToSeries.Values.Where(s => ((s is RangeAreaSeries2D || s is LineSeries2D)) && s.Points.Where(p => !double.IsNaN(p.Value)).Count() == 1).Count() > 0)
            {
                // The margin is applied only when at least one line or range-area series has
                // exactly one non-NaN point; bar series are not considered. The margin grows with
                // the point count so that the lone point is not drawn on the plot edge. For
                // example, 5 points give 0.1, 150 points give 1, and 500 points give 5.
                if (_chartNumberOfPoints < 10)
                {
                    diagram.AxisX.WholeRange.SideMarginsValue = 0.1d;
                    diagram.AxisX.VisualRange.SideMarginsValue = 0.1d;
                }
                else if (_chartNumberOfPoints < 200)
                {
                    diagram.AxisX.WholeRange.SideMarginsValue = 1d;
                    diagram.AxisX.VisualRange.SideMarginsValue = 1d;
                }
                else
                {
                    diagram.AxisX.WholeRange.SideMarginsValue = 5d;
                    diagram.AxisX.VisualRange.SideMarginsValue = 5d;
                }
            }
            else
            {
                // Otherwise both margins are set back to 0, so a margin set by an earlier refresh
                // does not carry over.
                diagram.AxisX.WholeRange.SideMarginsValue = 0;
                diagram.AxisX.VisualRange.SideMarginsValue = 0;
            }
        }

        /// <summary>
        /// Chart options updated event main handler.
        /// </summary>
        /// <param name="chartOptions"></param>
        protected override void ChartOptionsUpdatedEventHandlerThredSafe(ChartOptionsEventArgs chartOptions)
        {
            // A sorting type carried in the options is applied before the base class handles the
            // rest. A failure in that step is logged, and the base handler still runs afterwards.
            try
            {
                if (chartOptions.ParameterSortingType.HasValue)
                {
                    SetSeriesVisibilityByMeasurementParameterSortingType(chartOptions.ParameterSortingType.Value);
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
            base.ChartOptionsUpdatedEventHandlerThredSafe(chartOptions);
        }

        /// <summary>
        /// Chart add remove parameter event main handler.
        /// </summary>
        protected virtual void ChartAddRemoveParameterEventHandler(AddRemoveParameterArgs addRemoveParameterArgs)
        {
            // Unlike the full refresh, this updates one parameter incrementally, without clearing
            // the chart. All changes sit between BeginInit and EndInit, and there is no try/catch
            // here.
            XYDiagram2D diagram = _chart.Diagram as XYDiagram2D;
            diagram.BeginInit();
            if (addRemoveParameterArgs.Action == FENROBEX.Client.Investigation.Enums.AddRemoveParameterActionType.Add)
            {
                AddSeries(diagram, addRemoveParameterArgs.ParameterDataSource);
                // Only the Y labels for the new source's units code are recomputed; axes for other
                // units are untouched.
                CalculateAxisYCustomLabels(addRemoveParameterArgs.ParameterDataSource.GetUnitsCode());
            }
            else
            {
                // RemoveSeries decides on its own whether the source's Y axis is still needed or
                // can be dropped.
                RemoveSeries(diagram, addRemoveParameterArgs.ParameterDataSource);
            }
            // The title, legend and tools menu are rebuilt because the series count changed. The
            // split item's enabled state and the per-parameter color and bring-to-front items are
            // all built from _paramSourceToSeries.
            SetChartTitle(_chartViewModel.DisplayName);
            UpdateChartLegend();
            SetToolsMenu();

            if (_chartViewModel.ChartDisplaySettings.IsMinMaxValuesVisible)
            {
                // The lines are cleared and then re-added as a whole. AddMinMaxConstantLines uses
                // Dictionary.Add on the line maps, which would throw for a source that still had
                // an entry. The rebuild also drops the lines of a source just removed.
                ClearMinMaxConstantLines();
                AddMinMaxConstantLines();
            }
            diagram.EndInit();
        }

        /// <summary>
        /// An axis is shown when at least one visible charted source maps to it. In percent mode
        /// the shared PRC axis counts every source whose unit allows normalization or is PRC
        /// itself; otherwise only sources with the same units code count. The indexer requires the
        /// key to be present in _unitsToYAxisMap.
        /// </summary>
        protected override void SetAxisVisibility(string unitsCode)
        {
            bool isVisible = false;
            if (CommonChartUtils.IsNorminalizationAllowedForUnitIncludePercentageUnit(_chartViewModel.ChartDisplaySettings.DisplayMode, _chartViewModel.ChartType, unitsCode))
            {
                foreach (MeasurementParameterDataSource s in _paramSourceToSeries.Keys)
                {
                    string dsUnitCode = s.GetUnitsCode();
                    if (!CommonChartUtils.IsUnitNorminalizationAllowed(dsUnitCode) && dsUnitCode != UnitsEnum.PRC.ToString())
                    {
                        continue;
                    }
                    if (s.IsVisible)
                    {
                        isVisible = true;
                        break;
                    }
                }

                _unitsToYAxisMap[UnitsEnum.PRC.ToString()].Visible = isVisible;
                return;
            }
            else
            {
                foreach (MeasurementParameterDataSource s in _paramSourceToSeries.Keys.Where(x => x.GetUnitsCode() == unitsCode))
                {
                    if (s.IsVisible)
                    {
                        isVisible = true;
                        break;
                    }
                }
                _unitsToYAxisMap[unitsCode].Visible = isVisible;
            }
        }

        /// <summary>
        /// Recalculate the min max y values of the y axis.
        /// </summary>
        /// <param name="unitsCode">If unit is null, function will recalaculate for all axies.</param>
        protected override void RecalculateAxisYMinMax(string unitsCode)
        {
            // The min and max start at opposite sentinels and are narrowed by each visible
            // source's cached range. If no visible source contributes, the sentinels survive the
            // check below and the axis range is left as it was. A NaN cached value never replaces
            // the running value, because comparisons with NaN are false.
            float minimum = Single.MaxValue;
            float maximum = Single.MinValue;

            if (CommonChartUtils.IsNorminalizationAllowedForUnitIncludePercentageUnit(_chartViewModel.ChartDisplaySettings.DisplayMode, _chartViewModel.ChartType, unitsCode))
            {
                // In percent mode the cached ranges were already divided by the nominal in
                // CalculateMinMax, so sources with different physical units are compared on one
                // percent scale.
                foreach (MeasurementParameterDataSource s in _paramSourceToSeries.Keys)
                {
                    string dsUnitCode = s.GetUnitsCode();
                    if (!CommonChartUtils.IsUnitNorminalizationAllowed(dsUnitCode) && dsUnitCode != UnitsEnum.PRC.ToString())
                    {
                        continue;
                    }
                    if (s.IsVisible)
                    {
                        float curMin = _paramSourceWithMinMax[s].Item1;
                        float curMax = _paramSourceWithMinMax[s].Item2;
                        if (curMin < minimum)
                        {
                            minimum = curMin;
                        }
                        if (curMax > maximum)
                        {
                            maximum = curMax;
                        }
                    }
                }
                if (minimum != Single.MaxValue && !Single.IsNaN(minimum) && maximum != Single.MinValue && !Single.IsNaN(maximum))
                {
                    _unitsToYAxisMap[UnitsEnum.PRC.ToString()].WholeRange.SetMinMaxValues(minimum, maximum);
                    _unitsToYAxisMap[UnitsEnum.PRC.ToString()].VisualRange.SetMinMaxValues(minimum, maximum);
                }
            }
            else
            {
                foreach (MeasurementParameterDataSource s in _paramSourceToSeries.Keys.Where(x => x.GetUnitsCode() == unitsCode))
                {
                    if (s.IsVisible)
                    {
                        float curMin = _paramSourceWithMinMax[s].Item1;
                        float curMax = _paramSourceWithMinMax[s].Item2;
                        if (curMin < minimum)
                        {
                            minimum = curMin;
                        }
                        if (curMax > maximum)
                        {
                            maximum = curMax;
                        }
                    }
                }
                if (minimum != Single.MaxValue && !Single.IsNaN(minimum) && maximum != Single.MinValue && !Single.IsNaN(maximum))
                {
                    // When all visible sources are flat at one value, the range is widened so the
                    // axis does not collapse to zero height. For example, 200 first becomes a
                    // minimum of 198, and the maximum then becomes 200 + |198| × 0.01 = 201.98. A
                    // value of 0 is not widened, because 0 × 0.01 = 0.
                    if (minimum == maximum)
                    {
                        minimum -= Math.Abs(minimum) * 0.01f;
                        maximum += Math.Abs(minimum) * 0.01f;
                    }
                    _unitsToYAxisMap[unitsCode].WholeRange.SetMinMaxValues(minimum, maximum);
                    _unitsToYAxisMap[unitsCode].VisualRange.SetMinMaxValues(minimum, maximum);
                }
            }
        }

        /// <summary>
        /// Currently, we don't need to recalculate axis x min max for chart behavior type 
        /// </summary> 
        /// <param name="unitsCode"></param>
        protected override void RecalculateAxisXMinMax(string unitsCode)
        {
        }
        /// <summary>
        /// Creates a new (Series, XYSeries or SplineSeries) and set the data source to it.
        /// </summary>
        protected void AddSeries(XYDiagram2D diagram, MeasurementParameterDataSource parameterDataSource)
        {
            // Whether values are rescaled to a percent of nominal is decided once here and passed
            // to both series creation and axis selection, so the drawn values and the chosen axis
            // agree. This uses IsNorminalizationAllowed, while RemoveSeries and SetAxisVisibility
            // use the IncludePercentageUnit variant.
            bool isNormalizeToBaseOrRef = CommonChartUtils.IsNorminalizationAllowed(_chartViewModel.ChartDisplaySettings.DisplayMode, _chartViewModel.ChartType, parameterDataSource.GetUnitsCode());
            XYSeries2D seriesXY2D = CreateXYSeries2D(parameterDataSource, isNormalizeToBaseOrRef);
            // A non-empty custom name replaces the generated legend name that the series factory
            // methods set.
            if (parameterDataSource != null && !String.IsNullOrEmpty(parameterDataSource.CustomName))
            {
                seriesXY2D.DisplayName = parameterDataSource.CustomName;
            }
            // Indexer assignment means that adding a source that is already mapped replaces its
            // series entry instead of throwing.
            _paramSourceToSeries[parameterDataSource] = seriesXY2D;

            // This subscription is what lets later visibility and color changes on the source
            // reach the chart. ClearChartItems and RemoveSeries undo it.
            parameterDataSource.VisualStateUpdatedEvent += new VisualStateUpdated(seriesDataSource_VisualStateUpdatedEvent);

            // Find the min and max values for the axis.
            Tuple<float, float> minMax = CalculateMinMax(parameterDataSource);
            _paramSourceWithMinMax[parameterDataSource] = minMax;

            // Set the series tag: 
            // need later on when creating the chart title, legend for each axis
            // or to determine whether we need to display the value unit K/M/etc, Hz, % or nominal unit
            if (isNormalizeToBaseOrRef)
            {
                // The Tag holds the unit text used in chart_CustomDrawCrosshair. There it selects
                // percent or number decimal places and is passed to NormalizeToCapIndIfNeeded, so
                // it must be the percent description for normalized series and the angle
                // description for DEG sources.
                seriesXY2D.Tag = EnumHelper.Description(UnitsEnum.PRC);
            }
            else if (parameterDataSource.GetUnitsCode() == UnitsEnum.DEG.ToString())
            {
                seriesXY2D.Tag = CommonChartUtils.GetAngleDescription(FENROBEXClientWorkspace.Instance.InvestigationSettings.AngleMode);
            }
            else
            {
                seriesXY2D.Tag = parameterDataSource.Units;
            }

            // The series is added before the palette lookup so that Series.Count - 1 is this
            // series' own index; the third series added takes Palette[2]. The chosen color is
            // written back with sender Behavior, which seriesDataSource_VisualStateUpdatedEvent
            // ignores, so the brush set here is not applied a second time.
            diagram.Series.Add(seriesXY2D);

            if (parameterDataSource.Color == null)
            {
                Color newParamColor = _chart.Palette[_chart.Diagram.Series.Count - 1];
                seriesXY2D.Brush = new SolidColorBrush(newParamColor);
                parameterDataSource.SetColor(newParamColor, DataVisualStateUpdatedEventSender.Behavior);
            }
            // A hidden source still gets its series and cached range; only the series is made
            // invisible.
            if (!parameterDataSource.IsVisible)
            {
                seriesXY2D.Visible = false;
            }

            // The axis is chosen after the series is in the diagram, so SetSeriesAxisY can bind it
            // to a secondary axis.
            AxisY2D axisY = SetAxisY(diagram, parameterDataSource, seriesXY2D, isNormalizeToBaseOrRef);

            // Only visible sources widen the axis range when they are added; a hidden source's
            // range is used later, when it becomes visible.
            if (parameterDataSource.IsVisible)
            {
                SetAxis2DMinMax(axisY, minMax.Item1, minMax.Item2);
            }
        }

        /// <summary>
        /// Routes the source to the shared PRC axis when it is normalized, or to an axis for its
        /// own units code. Both paths register the result in _unitsToYAxisMap.
        /// </summary>
        protected AxisY2D SetAxisY(XYDiagram2D diagram, MeasurementParameterDataSource parameterDataSource, XYSeries2D seriesXY2D, bool isNeedNormalize)
        {
            AxisY2D axisYGoingToBeSet;
            if (isNeedNormalize)
            {
                axisYGoingToBeSet = SetAxisYNormalizedMode(diagram, parameterDataSource, seriesXY2D);
            }
            else
            {
                axisYGoingToBeSet = SetAxisYRegularMode(diagram, parameterDataSource, seriesXY2D);
            }
            return axisYGoingToBeSet;
        }
        /// <summary>
        /// Handles the first percent series as follows. If the diagram has no primary AxisY, one is
        /// created. If no map key owns that primary axis yet, PRC claims it. Otherwise a new
        /// secondary axis is created on the far side and the series is bound to it. A series that
        /// is not bound explicitly stays on the primary axis.
        /// </summary>
        private AxisY2D SetAxisYNormalizedMode(XYDiagram2D diagram, MeasurementParameterDataSource parameterDataSource, XYSeries2D seriesXY2D)
        {
            AxisY2D axis2D;
            // is axis exists.
            if (!_unitsToYAxisMap.TryGetValue(UnitsEnum.PRC.ToString(), out axis2D))
            {
                // Is axisY isn't yet set.
                if (diagram.AxisY == null)
                {
                    // Only the primary axis follows the IsGridLinesVisible setting; the secondary
                    // axes created below never show grid lines. LayoutUpdated is hooked on each
                    // axis that is created.
                    axis2D = new AxisY2D();
                    axis2D.WholeRange = new Range();
                    axis2D.VisualRange = new Range();
                    axis2D.GridLinesVisible = _chartViewModel.ChartDisplaySettings.IsGridLinesVisible;
                    axis2D.TickmarksMinorVisible = false;
                    axis2D.Label = new AxisLabel();
                    axis2D.LayoutUpdated += new EventHandler(axisY2D_LayoutUpdated);
                    axis2D.Label.TextPattern = "{V}" + EnumHelper.Description(UnitsEnum.PRC);
                    diagram.AxisY = axis2D;
                }
                // Because is more convenient to set the AxisY as Secondary Axis, we choose to set the secondary axies 
                // only after the AxisY were taken
                if (!_unitsToYAxisMap.ContainsValue(diagram.AxisY)) // not add twice the secondary axes
                {
                    // The primary axis can already exist, because the check above creates it only
                    // when it is missing. Its label pattern and visibility are therefore set again
                    // for the key that now claims it.
                    axis2D = diagram.AxisY;
                    axis2D.Label.TextPattern = "{V}" + EnumHelper.Description(UnitsEnum.PRC);
                    axis2D.Visible = true;
                }
                else
                {
                    // Far alignment draws this axis on the side opposite the primary one, so that
                    // each units key keeps its own scale.
                    SecondaryAxisY2D scAxis2D = new SecondaryAxisY2D();
                    scAxis2D.WholeRange = new Range();
                    scAxis2D.VisualRange = new Range();
                    scAxis2D.GridLinesVisible = false;
                    scAxis2D.TickmarksMinorVisible = false;
                    scAxis2D.LayoutUpdated += new EventHandler(axisY2D_LayoutUpdated);
                    scAxis2D.Alignment = AxisAlignment.Far;
                    scAxis2D.Label = new AxisLabel();
                    scAxis2D.Label.TextPattern = "{V}" + EnumHelper.Description(UnitsEnum.PRC);
                    diagram.SecondaryAxesY.Add(scAxis2D);
                    XYDiagram2D.SetSeriesAxisY(seriesXY2D, scAxis2D);
                    axis2D = scAxis2D;
                }
                // The axis is registered even for a hidden source and is kept hidden. A later
                // visible source that uses the same key turns it back on in the else branch.
                _unitsToYAxisMap[UnitsEnum.PRC.ToString()] = axis2D;

                if (!parameterDataSource.IsVisible)
                {
                    axis2D.Visible = false;
                }
            }
            else
            {
                SecondaryAxisY2D sec_Axis2D;
                // For an existing key, only a secondary axis needs the series bound to it
                // explicitly; the primary axis is the default for unbound series.
                if (axis2D is SecondaryAxisY2D)
                {
                    sec_Axis2D = axis2D as SecondaryAxisY2D;
                    XYDiagram2D.SetSeriesAxisY(seriesXY2D, sec_Axis2D);
                }

                if (axis2D.Visible == false && parameterDataSource.IsVisible)
                {
                    axis2D.Visible = true;
                }
            }
            return axis2D;
        }

        /// <summary>
        /// Works like the normalized path, but the key is the source's units code and the label
        /// shows its Units text. For example, if volt, amp and volt sources arrive in that order,
        /// the first volt source claims the primary AxisY, the amp source gets a far-side secondary
        /// axis, and the second volt source reuses the primary axis without any binding.
        /// </summary>
        private AxisY2D SetAxisYRegularMode(XYDiagram2D diagram, MeasurementParameterDataSource parameterDataSource, XYSeries2D seriesXY2D)
        {
            AxisY2D axis2D;
            // is axis exists.
            if (!_unitsToYAxisMap.TryGetValue(parameterDataSource.GetUnitsCode(), out axis2D))
            {
                // Is axisY isn't yet set.
                if (diagram.AxisY == null)
                {
                    axis2D = new AxisY2D();
                    axis2D.WholeRange = new Range();
                    axis2D.VisualRange = new Range();
                    axis2D.GridLinesVisible = _chartViewModel.ChartDisplaySettings.IsGridLinesVisible;
                    axis2D.TickmarksMinorVisible = false;
                    axis2D.Label = new AxisLabel();
                    axis2D.LayoutUpdated += new EventHandler(axisY2D_LayoutUpdated);
                    axis2D.Label.TextPattern = "{V}" + parameterDataSource.Units;
                    diagram.AxisY = axis2D;
                }
                // Because is more convenient to set the AxisY as Secondary Axis, we choose to set the secondary axies 
                // only after the AxisY were taken
                if (!_unitsToYAxisMap.ContainsValue(diagram.AxisY)) // not add twice the secondary axes
                {
                    axis2D = diagram.AxisY;
                    axis2D.Label.TextPattern = "{V}" + parameterDataSource.Units;
                    axis2D.Visible = true;
                }
                else
                {
                    SecondaryAxisY2D scAxis2D = new SecondaryAxisY2D();
                    scAxis2D.WholeRange = new Range();
                    scAxis2D.VisualRange = new Range();
                    scAxis2D.GridLinesVisible = false;
                    scAxis2D.TickmarksMinorVisible = false;
                    scAxis2D.LayoutUpdated += new EventHandler(axisY2D_LayoutUpdated);
                    scAxis2D.Alignment = AxisAlignment.Far;
                    scAxis2D.Label = new AxisLabel();
                    scAxis2D.Label.TextPattern = "{V}" + parameterDataSource.Units;
                    diagram.SecondaryAxesY.Add(scAxis2D);
                    XYDiagram2D.SetSeriesAxisY(seriesXY2D, scAxis2D);
                    axis2D = scAxis2D;
                }
                _unitsToYAxisMap[parameterDataSource.GetUnitsCode()] = axis2D;

                if (!parameterDataSource.IsVisible)
                {
                    axis2D.Visible = false;
                }
            }
            else
            {
                SecondaryAxisY2D sec_Axis2D;
                if (axis2D is SecondaryAxisY2D)
                {
                    sec_Axis2D = axis2D as SecondaryAxisY2D;
                    XYDiagram2D.SetSeriesAxisY(seriesXY2D, sec_Axis2D);
                }

                if (axis2D.Visible == false && parameterDataSource.IsVisible)
                {
                    axis2D.Visible = true;
                }
            }
            return axis2D;
        }
        /// <summary>
        /// Provides min max calculation functionallity.
        /// </summary>
        /// <param name="parameterDataSource"></param>
        /// <returns></returns>
        protected virtual Tuple<float, float> CalculateMinMax(MeasurementParameterDataSource parameterDataSource)
        {
            // The result is null when Data is not a SeriesData. Angle and power-factor sources are
            // first converted the way their series display them, so the cached range matches the
            // drawn values. The angle conversion here also passes IsAnalogIO.
            Tuple<float, float> minMax = null;
            SeriesData seriesData = parameterDataSource.Data as SeriesData;
            if (seriesData != null)
            {
                List<Point> points = null;
                List<Point> maxPoints = null;

                if (parameterDataSource.GetUnitsCode() == UnitsEnum.DEG.ToString())
                {
                    points = new List<Point>(CommonInvestigationUtils.GetAnglePoints(seriesData.Points, parameterDataSource.IsAnalogIO).Select(p => new Point(p)));
                    maxPoints = new List<Point>(CommonInvestigationUtils.GetAnglePoints(seriesData.MaxPoints, parameterDataSource.IsAnalogIO).Select(p => new Point(p)));
                }
                else if (parameterDataSource.GetUnitsCode() == UnitsEnum.PRFIND.ToString())
                {
                    points = CommonChartUtils.NormalizeCapIndPoints(seriesData.Points, FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode, parameterDataSource.IsAnalogIO);
                    maxPoints = CommonChartUtils.NormalizeCapIndPoints(seriesData.MaxPoints, FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode, parameterDataSource.IsAnalogIO);
                }
                else
                {
                    points = seriesData.Points;
                    maxPoints = seriesData.MaxPoints;
                }

                // The gallery decides which point lists bound the range. Avg bars and lines use
                // Points only. Max bars take the minimum from Points and the maximum from
                // MaxPoints. Area series use the minimum of Points and the maximum of MaxPoints. A
                // gallery outside these three leaves the result null.
                switch (seriesData.Gallery)
                {
                    case GalleryType.Bar:
                        if (parameterDataSource.Quantity == QuantityType.Avg)
                        {
                            minMax = CalculateMinMaxAxisValues(points);
                        }
                        else
                        {
                            // max points may be lesser than the total points, so the min is taken from the points
                            // and the max from the max points
                            Tuple<float, float> pointsMinMax = CalculateMinMaxAxisValues(points);
                            Tuple<float, float> minMaxMax = CalculateMinMaxAxisValues(maxPoints);
                            minMax = new Tuple<float, float>(pointsMinMax.Item1, minMaxMax.Item2);
                        }
                        break;
                    case GalleryType.Line:
                        minMax = CalculateMinMaxAxisValues(points);
                        break;
                    case GalleryType.Area:
                        {
                            Tuple<float, float> pointsMinMAx = CalculateMinMaxAxisValues(points);
                            Tuple<float, float> maxPointsMinMax = CalculateMinMaxAxisValues(maxPoints);

                            // For power-factor areas, each bound is the extreme across both lists.
                            // For example, Points spanning 0.2..0.9 and MaxPoints spanning
                            // -0.3..0.8 give -0.3..0.9, whereas other units would give 0.2..0.8.
                            if (parameterDataSource.GetUnitsCode() == UnitsEnum.PRFIND.ToString())
                            {
                                float minPoint,maxPoint;
                                minPoint = pointsMinMAx.Item1 < maxPointsMinMax.Item1 ? pointsMinMAx.Item1 : maxPointsMinMax.Item1;
                                maxPoint = pointsMinMAx.Item2 > maxPointsMinMax.Item2 ? pointsMinMAx.Item2 : maxPointsMinMax.Item2;
                                minMax = new Tuple<float, float>(minPoint, maxPoint);
                            }
                            else
                            {
                                minMax = new Tuple<float, float>(pointsMinMAx.Item1, maxPointsMinMax.Item2);
                            }
                        }
                        break;
                }
                //Normalize min max value
                if (CommonChartUtils.IsNorminalizationAllowed(_chartViewModel.ChartDisplaySettings.DisplayMode, _chartViewModel.ChartType, parameterDataSource.GetUnitsCode()))
                {
                    // Converts the range to a percent of nominal. For example, 207..253 with a
                    // nominal of 230 becomes 90..110. Float division by a zero nominal gives
                    // infinity or NaN instead of throwing; AddMinMaxConstantLines skips those
                    // values.
                    float newMinPoint = minMax.Item1 / seriesData.Nominal * 100;
                    float newMaxPoint = minMax.Item2 / seriesData.Nominal * 100;

                    minMax = new Tuple<float, float>( newMinPoint, newMaxPoint);
                }
            }
            return minMax;
        }

        /// <summary>
        /// Handles the series removing.
        /// </summary>
        protected void RemoveSeries(XYDiagram2D diagram, MeasurementParameterDataSource parameterDataSource)
        {
            // Only sources that are currently charted are handled. The series, the cached range
            // and the event subscription are removed here. The source's min/max lines stay in
            // their maps; ChartAddRemoveParameterEventHandler rebuilds all lines afterwards when
            // they are shown.
            if (_paramSourceToSeries.ContainsKey(parameterDataSource))
            {
                diagram.Series.Remove(_paramSourceToSeries[parameterDataSource]);
                _paramSourceToSeries.Remove(parameterDataSource);
                _paramSourceWithMinMax.Remove(parameterDataSource);

                parameterDataSource.VisualStateUpdatedEvent -= new VisualStateUpdated(seriesDataSource_VisualStateUpdatedEvent);

                string unitCode = parameterDataSource.GetUnitsCode();

                // The IncludePercentageUnit variant is used so that a source whose own unit is PRC
                // also resolves to the shared PRC axis key.
                bool isNeedNormalize = CommonChartUtils.IsNorminalizationAllowedForUnitIncludePercentageUnit(_chartViewModel.ChartDisplaySettings.DisplayMode, _chartViewModel.ChartType, unitCode);

                // Despite its name, this flag becomes true when some remaining source still maps
                // to the same axis key. The axis is torn down only when the flag stays false.
                bool needToRemoveAxies = false;

                // if changed to Percentage Mode(in using PRC axis mode)
                if (isNeedNormalize)
                {
                    //find if any parameter with a unit need to be normalized exists
                    foreach (MeasurementParameterDataSource s in _paramSourceToSeries.Keys)
                    {
                        string dsUnitCode = s.GetUnitsCode();
                        if (!CommonChartUtils.IsUnitNorminalizationAllowed(dsUnitCode) && dsUnitCode != UnitsEnum.PRC.ToString())
                        {
                            continue;
                        }
                        needToRemoveAxies = true;
                        break;
                    }
                }
                else
                {
                    foreach (MeasurementParameterDataSource s in _paramSourceToSeries.Keys)
                    {
                        if (s.GetUnitsCode() == unitCode)
                        {
                            needToRemoveAxies = true;
                            break;
                        }
                    }
                }

                // no other series with the unit is found we can remove the axis
                if (!needToRemoveAxies)
                {
                    // The axis key is PRC in percent mode and the units code otherwise, and its
                    // saved axis settings are dropped too. A secondary axis is unregistered,
                    // unhooked and removed from the diagram. The primary axis is only hidden and
                    // keeps its map entry and its place in the diagram.
                    string myAxieKey = isNeedNormalize ? UnitsEnum.PRC.ToString() : unitCode;
                    AxisY2D axis = _unitsToYAxisMap[myAxieKey];
                    _chartViewModel.ChartDisplaySettings.UnitsToAxisSettingsMap.Remove(myAxieKey);
                    if (axis is SecondaryAxisY2D)
                    {
                        SecondaryAxisY2D scAxis = axis as SecondaryAxisY2D;
                        _unitsToYAxisMap.Remove(myAxieKey);
                        scAxis.LayoutUpdated -= new EventHandler(axisY2D_LayoutUpdated);
                        diagram.SecondaryAxesY.Remove(scAxis);
                    }
                    else
                    {
                        diagram.AxisY.Visible = false;
                    }
                }
                else
                {
                    // The axis is still in use, so its visibility, range and labels are recomputed
                    // from the sources that remain.
                    SetAxisVisibility(unitCode);
                    RecalculateAxisYMinMax(unitCode);
                    CalculateAxisYCustomLabels(unitCode);
                }
            }
        }

        /// <summary>
        /// Update the chart legend according to the title/ds alias.
        /// </summary>
        protected override void TryUpdateChartLegend(Client.Infrastructers.Events.DataUpdatedEvent.BaseDataUpdatedEventArgs args)
        {
            // Queued on the dispatcher at Background priority, so the work runs later on the UI
            // thread and does not block the caller. Any exception inside is logged.
            _dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    if (!(args is Client.Infrastructers.Events.DataUpdatedEvent.ComponentsDataUpdatedEventArgs))
                    {
                        return;
                    }
                    if (_chart != null && _chart.Diagram != null && _chart.Diagram.Series != null)
                    {
                        var compArgs =
                            args as Client.Infrastructers.Events.DataUpdatedEvent.ComponentsDataUpdatedEventArgs;
                        if (compArgs != null)
                        {
                            foreach (Series series in _chart.Diagram.Series)
                            {
                                // Reverse lookup from series to source. With no match, the default
                                // KeyValuePair has a null Key and Value, which the check below
                                // treats as not found.
                                var dsToSeries =
                                    _paramSourceToSeries.FirstOrDefault(x => x.Value == series);
                                if (dsToSeries.Key != null && dsToSeries.Value != null)
                                {
                                    // The updated-components list holds tuples whose Item1 is a
                                    // component id and whose Item2 is a list of configuration
                                    // entries. Only the entry for the standard name parameter is
                                    // used.
                                    var tuple =
                                        compArgs.UpdatedComponents.FirstOrDefault(
                                            x => x.Item1 == dsToSeries.Key.ComponentID);

                                    // the relevant component was updated
                                    if (tuple != null && tuple.Item2 != null)
                                    {
                                        var l = tuple.Item2;
                                        ConfigurationParameterBase virtualNameConf =
                                            StandardConfigurationMapping.Instance.GetParameterBase(
                                                StandardConfigurationEnum.STD_NAME);
                                        ConfigurationParameterAndValue confPar =
                                            l.FirstOrDefault(x => x.Item1.ConfigurationParameter.Equals(virtualNameConf))
                                                ?.Item1;
                                        if (confPar != null && _chartViewModel != null &&
                                            _chartViewModel.ParentInvestigationView != null &&
                                            _chartViewModel.ParentInvestigationView.ViewDataSource != null &&
                                            _chartViewModel.ParentInvestigationView.ViewDataSource.ParentInvestigationDataSource != null &&
                                           _chartViewModel.ParentInvestigationView.ViewDataSource.ParentInvestigationDataSource.ComponentsNamesMap != null &&
                                           string.IsNullOrEmpty(dsToSeries.Key.CustomName))
                                        {
                                            // update virtual name if exists
                                            string virtualName =
                                                ((confPar.ConfigurationValue as FENROBEXValue<string>).Value);
                                            // The update runs only when the source has no
                                            // CustomName. The configuration value is cast to a
                                            // string value. The new name is stored in the
                                            // components name map first, and then the series
                                            // display name is rebuilt through
                                            // CreateParameterLegendName.
                                            _chartViewModel.ParentInvestigationView.ViewDataSource.ParentInvestigationDataSource
                                                .ComponentsNamesMap[dsToSeries.Key.ComponentID] = virtualName;
                                            string name = CommonInvestigationUtils.CreateParameterLegendName(
                                                _chartViewModel.ChartDataSource,
                                                        dsToSeries.Key, true, true, true, true);
                                            dsToSeries.Value.DisplayName = name;

                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex);
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Create the correct series according to the units type.
        /// </summary>
        protected XYSeries2D CreateXYSeries2D(MeasurementParameterDataSource seriesDataSource, bool isNeedNormalize)
        {
            // The direct cast requires Data to be a SeriesData or null. Null Data, or a gallery
            // other than Bar, Line or Area, makes this return null.
            XYSeries2D seriesXY2D = null;
            //we think data should be a SeriesData since the investigation service runs query of gallery and creates SeriesDatas
            if ((SeriesData)seriesDataSource.Data != null)
            {
                switch (((SeriesData)seriesDataSource.Data).Gallery)
                {
                    case GalleryType.Bar:
                        seriesXY2D = CreateBarSeries(seriesDataSource, isNeedNormalize);
                        break;
                    case GalleryType.Line:
                        seriesXY2D = CreateLineSeries(seriesDataSource, isNeedNormalize);
                        break;
                    case GalleryType.Area:
                        seriesXY2D = CreateAreaSeries(seriesDataSource, isNeedNormalize);
                        break;
                }
            }
            return seriesXY2D;
        }

        /// <summary>
        /// Series update VisualStateUpdatedEvents event handler.
        /// </summary>
        protected virtual void seriesDataSource_VisualStateUpdatedEvent(IDataSourceBase source, ChartDataVisualStateUpdatedEventArgs args)
        {
            // Events raised with sender Behavior come from this class itself, for example the
            // SetColor call in AddSeries, and are ignored so the state is not applied again.
            if (args.Source == DataVisualStateUpdatedEventSender.Behavior)
            {
                return;
            }
            MeasurementParameterDataSource seriesDataSource = source as MeasurementParameterDataSource;
            if (seriesDataSource == null)
            {
                return;
            }

            ConstantLine constantLine;

            XYSeries2D seriesXY2D;
            if (_paramSourceToSeries.TryGetValue(seriesDataSource, out seriesXY2D))
            {
                // On a visibility change, the series, its units axis (visibility, range and
                // labels) and both of the source's min/max lines follow the source's IsVisible.
                if (args.IsVisibilityUpdated)
                {
                    seriesXY2D.Visible = seriesDataSource.IsVisible;

                    string unitSTR = seriesDataSource.GetUnitsCode();

                    SetAxisVisibility(unitSTR);
                    RecalculateAxisYMinMax(unitSTR);
                    CalculateAxisYCustomLabels(unitSTR);

                    if (_paramDataSourceToMinLineMap.TryGetValue(seriesDataSource, out constantLine))
                    {
                        constantLine.Visible = seriesDataSource.IsVisible;
                    }
                    if (_paramDataSourceToMaxLineMap.TryGetValue(seriesDataSource, out constantLine))
                    {
                        constantLine.Visible = seriesDataSource.IsVisible;
                    }
                }
                if (args.IsColorUpdated)
                {
                    // On a color change, one new brush is shared by the series and by the stroke
                    // and title of both lines. A null color leaves the current brushes as they
                    // are.
                    if (seriesDataSource.Color != null)
                    {
                        SolidColorBrush brush = new SolidColorBrush(seriesDataSource.Color.Value);
                        seriesXY2D.Brush = brush;
                        if (_paramDataSourceToMinLineMap.TryGetValue(seriesDataSource, out constantLine))
                        {
                            constantLine.Brush = brush;
                            constantLine.Title.Foreground = brush;
                        }
                        if (_paramDataSourceToMaxLineMap.TryGetValue(seriesDataSource, out constantLine))
                        {
                            constantLine.Brush = brush;
                            constantLine.Title.Foreground = brush;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates a scaped line series.
        /// </summary>
        protected virtual XYSeries2D CreateLineSeries(MeasurementParameterDataSource parameterDataSource, bool isNeedNormalize)
        {
            // Arguments are point indices on a numerical scale, not times; the time comes from
            // TimeSyncObj in labels and the crosshair. The crosshair label pattern is emptied
            // because chart_CustomDrawCrosshair writes the label text.
            LineSeries2D seriesXY2D = new LineSeries2D();
            if (parameterDataSource.Color != null)
            {
                seriesXY2D.Brush = new SolidColorBrush(parameterDataSource.Color.Value);
            }
            SetLegend(parameterDataSource, seriesXY2D);
            seriesXY2D.CrosshairLabelPattern = "";
            if (FENROBEXClientWorkspace.Instance.UIDebug)
            {
                // The series name is set only in UIDebug mode. It is built from the parameter, the
                // units string and the component id, with '.', ':' and '-' replaced or removed as
                // shown.
                string replace = CommonInvestigationUtils.ReplaceSpecialCharsInUnitsSTR(parameterDataSource.Units);
                seriesXY2D.Name = parameterDataSource.Parameter.ToString().Replace(".", "LLL").Replace(":", "MMM") + "NNN" + replace + "OOO" + parameterDataSource.ComponentID.ToString().Replace("-", "");
            }
            seriesXY2D.ArgumentScaleType = ScaleType.Numerical;
            SeriesData seriesData = parameterDataSource.Data as SeriesData;
            if (seriesData != null)
            {
                if (isNeedNormalize)
                {
                    // Normalized values are percent of nominal. For example, 220 with a nominal of
                    // 230 gives about 95.65.
                    for (int i = 0; i < seriesData.Points.Count; i++)
                    {
                        SeriesPoint point = new SeriesPoint(i, seriesData.Points[i].Y / seriesData.Nominal * 100);
                        seriesXY2D.Points.Add(point);
                    }
                    // Normalized series get " [caption: nominal]" appended to their legend name;
                    // UpdateChartLegend appends the same suffix.
                    seriesXY2D.DisplayName = seriesXY2D.DisplayName + " [" + NOMINAL_CAPTION + ": " + seriesData.Nominal.ToString() + "]";
                }
                else if (parameterDataSource.GetUnitsCode() == UnitsEnum.DEG.ToString())
                {
                    List<float> points = CommonInvestigationUtils.GetAnglePoints(seriesData.Points);
                    for (int i = 0; i < points.Count; i++)
                    {
                        SeriesPoint point = new SeriesPoint(i, points[i]);
                        seriesXY2D.Points.Add(point);
                    }
                }
                else if (parameterDataSource.GetUnitsCode() == UnitsEnum.PRFIND.ToString())
                {
                    var points = CommonChartUtils.NormalizeCapIndPoints(seriesData.Points, FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode, parameterDataSource.IsAnalogIO);
                    for (int i = 0; i < points.Count; i++)
                    {
                        SeriesPoint point = new SeriesPoint(i, points[i].Y);
                        seriesXY2D.Points.Add(point);
                    }
                }
                else
                {
                    for (int i = 0; i < seriesData.Points.Count; i++)
                    {
                        SeriesPoint point = new SeriesPoint(i, seriesData.Points[i].Y);
                        seriesXY2D.Points.Add(point);
                    }
                }
                // The marker is shown only when exactly one point is not NaN, so a lone value is
                // still visible without a connecting line. For example, [NaN, 5, NaN] turns the
                // marker on, while [4, 5] does not.
                seriesXY2D.MarkerVisible = (seriesData.Points.Where(p => !Single.IsNaN(p.Y)).Count() == 1);
            }
            return seriesXY2D;
        }
        /// <summary>
        /// Set the legend depends on the data
        /// called in CreateLineSeries in order to set the legend if there is a specific legend in the method in the 
        /// in the inherited behavior and do not want to copy the whole method ony for that reason
        /// </summary>
        /// <param name="parameterDataSource">ds to create legend for it</param>
        /// <param name="seriesXY2D"></param>
        protected virtual void SetLegend(MeasurementParameterDataSource parameterDataSource, LineSeries2D seriesXY2D)
        {
            // The line series legend name is set through this virtual hook so that derived
            // behaviors can change it alone.
            seriesXY2D.DisplayName = CommonInvestigationUtils.CreateParameterLegendName(_chartViewModel.ChartDataSource,
                        parameterDataSource, true, true, true, true);
        }

        /// <summary>
        /// Creates a scaped area spline series.
        /// </summary>
        protected virtual XYSeries2D CreateAreaSeries(MeasurementParameterDataSource parameterDataSource, bool isNeedNormalize)
        {
            // The range area takes its lower value from Points and its upper value from MaxPoints
            // at the same index, so MaxPoints must be at least as long as the list being iterated.
            // Both markers are off.
            RangeAreaSeries2D seriesXY2D = new RangeAreaSeries2D();
            seriesXY2D.Marker1Visible = false;
            seriesXY2D.Marker2Visible = false;
            if (parameterDataSource.Color != null)
            {
                seriesXY2D.Brush = new SolidColorBrush(parameterDataSource.Color.Value);
            }
            // Waveform border settings are applied before the name and points and do not depend on
            // them.
            AddWaveformParameterSpecialSettings(parameterDataSource, seriesXY2D);
            seriesXY2D.DisplayName = CommonInvestigationUtils.CreateParameterLegendName(_chartViewModel.ChartDataSource,
                        parameterDataSource, true, true, true, true);
            seriesXY2D.CrosshairLabelPattern = "";
            if (FENROBEXClientWorkspace.Instance.UIDebug)
            {
                string replace = CommonInvestigationUtils.ReplaceSpecialCharsInUnitsSTR(parameterDataSource.Units);
                seriesXY2D.Name = parameterDataSource.Parameter.ToString().Replace(".", "LLL").Replace(":", "MMM") + "NNN" + replace + "OOO" + parameterDataSource.ComponentID.ToString().Replace("-", "");
            }
            seriesXY2D.ArgumentScaleType = ScaleType.Numerical;
            SeriesData seriesData = parameterDataSource.Data as SeriesData;
            if (seriesData != null)
            {
                if (isNeedNormalize)
                {
                    for (int i = 0; i < seriesData.Points.Count; i++)
                    {
                        SeriesPoint point = new SeriesPoint(i, seriesData.Points[i].Y / seriesData.Nominal * 100);
                        RangeAreaSeries2D.SetValue2(point, seriesData.MaxPoints[i].Y / seriesData.Nominal * 100);

                        seriesXY2D.Points.Add(point);
                    }
                    seriesXY2D.DisplayName = seriesXY2D.DisplayName + " [" + NOMINAL_CAPTION + ": " + seriesData.Nominal.ToString() + "]";
                }
                else if (parameterDataSource.GetUnitsCode() == UnitsEnum.DEG.ToString())
                {
                    List<float> points = CommonInvestigationUtils.GetAnglePoints(seriesData.Points);
                    List<float> maxPoints = CommonInvestigationUtils.GetAnglePoints(seriesData.MaxPoints);
                    for (int i = 0; i < points.Count; i++)
                    {
                        SeriesPoint point = new SeriesPoint(i, points[i]);
                        RangeAreaSeries2D.SetValue2(point, maxPoints[i]);
                        seriesXY2D.Points.Add(point);
                    }
                }
                else if (parameterDataSource.GetUnitsCode() == UnitsEnum.PRFIND.ToString())
                {
                    List<Point> points = CommonChartUtils.NormalizeCapIndPoints(seriesData.Points, FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode, parameterDataSource.IsAnalogIO);
                    List<Point> maxPoints = CommonChartUtils.NormalizeCapIndPoints(seriesData.MaxPoints, FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode, parameterDataSource.IsAnalogIO);
                    for (int i = 0; i < points.Count; i++)
                    {
                        SeriesPoint point = new SeriesPoint(i, points[i].Y);
                        RangeAreaSeries2D.SetValue2(point, maxPoints[i].Y);
                        seriesXY2D.Points.Add(point);
                    }
                }
                else
                {
                    for (int i = 0; i < seriesData.Points.Count; i++)
                    {
                        SeriesPoint point = new SeriesPoint(i, seriesData.Points[i].Y);
                        RangeAreaSeries2D.SetValue2(point, seriesData.MaxPoints[i].Y);
                        seriesXY2D.Points.Add(point);
                    }
                }
            }
            return seriesXY2D;
        }

        protected void AddWaveformParameterSpecialSettings(MeasurementParameterDataSource parameterDataSource, RangeAreaSeries2D seriesXY2D)
        {
            // AO AI Chart Hotfix
            // Add special settings to waveforms series.
            // The nan values need to get a white fill for the waveform parameters min and avg values.
            PQZTimeSpan interval = _chartViewModel.EndTime - _chartViewModel.StartTime;
            // Applies only to WAC-group parameters when the chart interval is at most 12 seconds.
            // The lower border is then transparent.
            if (parameterDataSource.Parameter.GroupCode == FENROBEX.Data.Measurements.Enums.Group.WAC.ToString() &&
                interval <= PQZTimeSpan.FromSeconds(12)) // Chart limitation is 12 seconds in WF chart
            {
                seriesXY2D.Border1 = new SeriesBorder();
                seriesXY2D.Border1.Brush = new SolidColorBrush(Colors.Transparent);
                // From 1.5 seconds up, the count covers points whose low value is NaN or equals
                // the max value. The upper border is also made transparent only when that count is
                // below half the points, using integer division. For example, with 9 points the
                // limit is 4, so up to 3 such points qualify.
                if (interval >= PQZTimeSpan.FromSeconds(1.5))
                {
                    // Show border only if we have a lot of points:
                    int nanPointCounter = 0;
                    SeriesData seriesData = parameterDataSource.Data as SeriesData;
                    if (seriesData != null)
                    {
                        for (int i = 0; i < seriesData.Points.Count; i++)
                        {
                            if ((Single.IsNaN(seriesData.Points[i].Y) && Single.IsNaN(seriesData.Points[i].Y)) ||
                                seriesData.Points[i].Y == seriesData.MaxPoints[i].Y)
                            {
                                nanPointCounter++;
                            }
                        }
                        if (nanPointCounter < (seriesData.Points.Count  /2))
                        {
                            seriesXY2D.Border2 = new SeriesBorder();
                            seriesXY2D.Border2.Brush = new SolidColorBrush(Colors.Transparent);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Create bar special series.
        /// </summary>
        protected virtual XYSeries2D CreateBarSeries(MeasurementParameterDataSource parameterDataSource, bool isNeedNormalize)
        {
            // We must use the range 2d seires so custom palette could be supported.
            XYSeries2D seriesXY2D = new RangeBarSideBySideSeries2D();

            // A range bar series is used, so each bar spans from its value to a second value set
            // per point.
            if (parameterDataSource.Color != null)
            {
                seriesXY2D.Brush = new SolidColorBrush(parameterDataSource.Color.Value);
            }

            seriesXY2D.DisplayName = CommonInvestigationUtils.CreateParameterLegendName(_chartViewModel.ChartDataSource,
                        parameterDataSource, true, true, true, true);
            seriesXY2D.CrosshairLabelPattern = "";
            if (FENROBEXClientWorkspace.Instance.UIDebug)
            {
                string replace = CommonInvestigationUtils.ReplaceSpecialCharsInUnitsSTR(parameterDataSource.Units);
                seriesXY2D.Name = parameterDataSource.Parameter.ToString().Replace(".", "LLL").Replace(":", "MMM") + "NNN" + replace + "OOO" + parameterDataSource.ComponentID.ToString().Replace("-", "");
            }
            seriesXY2D.ArgumentScaleType = ScaleType.Numerical;
            SeriesData seriesData = parameterDataSource.Data as SeriesData;
            if (seriesData != null)
            {
                if (isNeedNormalize)
                {
                    for (int i = 0; i < seriesData.Points.Count; i++)
                    {
                        SeriesPoint point;
                        // A NaN value sets both ends of the bar to NaN, which leaves a gap at that
                        // index.
                        if (Single.IsNaN(seriesData.Points[i].Y))
                        {
                            point = new SeriesPoint(i, Double.NaN);
                            RangeBarSeries2D.SetValue2(point, Double.NaN);
                        }
                        else
                        {
                            point = new SeriesPoint(i, seriesData.Points[i].Y / seriesData.Nominal * 100);
                            // Avg bars span from 0 to the value. Max bars span from the Points
                            // value to the MaxPoints value. For any other quantity no second value
                            // is set.
                            if (parameterDataSource.Quantity == QuantityType.Avg)
                            {
                                RangeBarSeries2D.SetValue2(point, 0);
                            }
                            else if (parameterDataSource.Quantity == QuantityType.Max)
                            {
                                RangeBarSeries2D.SetValue2(point, seriesData.MaxPoints[i].Y / seriesData.Nominal * 100);
                            }
                        }
                        seriesXY2D.Points.Add(point);
                    }
                    seriesXY2D.DisplayName = seriesXY2D.DisplayName + " [" + NOMINAL_CAPTION + ": " + seriesData.Nominal.ToString() + "]";
                }
                else if (parameterDataSource.GetUnitsCode() == UnitsEnum.DEG.ToString())
                {
                    // Angle bars use the converted angles for both ends; the NaN test uses the
                    // converted value.
                    List<float> points = CommonInvestigationUtils.GetAnglePoints(seriesData.Points);
                    List<float> maxPoints = CommonInvestigationUtils.GetAnglePoints(seriesData.MaxPoints);
                    for (int i = 0; i < points.Count; i++)
                    {
                        SeriesPoint point;
                        if (Single.IsNaN(points[i]))
                        {
                            point = new SeriesPoint(i, Double.NaN);
                            RangeBarSeries2D.SetValue2(point, Double.NaN);
                        }
                        else
                        {
                            point = new SeriesPoint(i, points[i]);
                            if (parameterDataSource.Quantity == QuantityType.Avg)
                            {
                                RangeBarSeries2D.SetValue2(point, 0);
                            }
                            else if (parameterDataSource.Quantity == QuantityType.Max)
                            {
                                RangeBarSeries2D.SetValue2(point, maxPoints[i]);
                            }
                        }
                        seriesXY2D.Points.Add(point);
                    }
                }
                else if (parameterDataSource.GetUnitsCode() == UnitsEnum.PRFIND.ToString())
                {
                    // Power-factor bars use the normalized low and high points from
                    // NormalizeCapIndPoints.
                    var points = CommonChartUtils.NormalizeCapIndPoints(seriesData.Points, FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode, parameterDataSource.IsAnalogIO);
                    var maxPoints = CommonChartUtils.NormalizeCapIndPoints(seriesData.MaxPoints, FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode, parameterDataSource.IsAnalogIO);
                    for (int i = 0; i < points.Count; i++)
                    {
                        SeriesPoint point;
                        if (Single.IsNaN(points[i].Y))
                        {
                            point = new SeriesPoint(i, Double.NaN);
                            RangeBarSeries2D.SetValue2(point, Double.NaN);
                        }
                        else
                        {
                            point = new SeriesPoint(i, points[i].Y);

                            if (parameterDataSource.Quantity == QuantityType.Avg)
                            {
                                RangeBarSeries2D.SetValue2(point, 0);
                            }
                            else if (parameterDataSource.Quantity == QuantityType.Max)
                            {
                                RangeBarSeries2D.SetValue2(point, maxPoints[i].Y);
                            }
                        }
                        seriesXY2D.Points.Add(point);
                    }
                }
                else
                {
                    for (int i = 0; i < seriesData.Points.Count; i++)
                    {
                        SeriesPoint point;
                        if (Single.IsNaN(seriesData.Points[i].Y))
                        {
                            point = new SeriesPoint(i, Double.NaN);
                            RangeBarSeries2D.SetValue2(point, Double.NaN);
                        }
                        else
                        {
                            point = new SeriesPoint(i, seriesData.Points[i].Y);
                            if (parameterDataSource.Quantity == QuantityType.Avg)
                            {
                                RangeBarSeries2D.SetValue2(point, 0);
                            }
                            else if (parameterDataSource.Quantity == QuantityType.Max)
                            {
                                RangeBarSeries2D.SetValue2(point, seriesData.MaxPoints[i].Y);
                            }
                        }
                        seriesXY2D.Points.Add(point);
                    }
                }
            }
            return seriesXY2D;
        }

        /// <summary>
        /// Set the series visibility according to the parameter sorting type.
        /// </summary>
        protected void SetSeriesVisibilityByMeasurementParameterSortingType(MeasurementParameterSortingType parameterSortingType)
        {
            // Nothing happens when the chart has no component ids. A component without a parameter
            // container is skipped.
            IEnumerable<Guid> guids = _chartViewModel.ChartDataSource.GetAllComponentsIDs();
            if (guids == null || guids.Count() == 0)
            {
                return;
            }
            foreach (Guid guid in guids)
            {
                ComponentParametersContainer paramsContainer;
                if (!ParametersChartVM.ParametersChartDataSource.TryGetParameterContainer(guid, out paramsContainer))
                {
                    continue;
                }
                // Each sorting type shows one group of parameters and hides the other two. Default
                // shows all groups. A series is shown only if its source IsVisible; hiding does
                // not change the source's own IsVisible. Axis ranges and visibility are not
                // recomputed here.
                switch (parameterSortingType)
                {
                    case MeasurementParameterSortingType.ChannelOnly:
                        DisplayChannelParameterSeries(paramsContainer);
                        break;
                    case MeasurementParameterSortingType.NetworkAndFeederOnly:
                        DisplayNetworkFeederParameterSeries(paramsContainer);
                        break;
                    case MeasurementParameterSortingType.CustomOnly:
                        DisplayCustomParameterSereis(paramsContainer);
                        break;
                    case MeasurementParameterSortingType.Default:
                        DisplayAllParameterSeriers(paramsContainer);
                        break;
                }
            }
        }

        protected void DisplayAllParameterSeriers(ComponentParametersContainer paramsContainer)
        {
            // Shows the visible sources of all three groups and leaves hidden ones as they are.
            XYSeries2D series = null;
            foreach (MeasurementParameterDataSource paramDataSource in paramsContainer.ChannelsParams.Values)
            {
                if (_paramSourceToSeries.TryGetValue(paramDataSource, out series) && paramDataSource.IsVisible)
                {
                    series.Visible = true;
                    SetParamConstantLineVisibility(paramDataSource, true);
                }
            }
            foreach (MeasurementParameterDataSource paramDataSource in paramsContainer.NetworkFeedersParams.Values)
            {
                if (_paramSourceToSeries.TryGetValue(paramDataSource, out series) && paramDataSource.IsVisible)
                {
                    series.Visible = true;
                    SetParamConstantLineVisibility(paramDataSource, true);
                }
            }
            foreach (MeasurementParameterDataSource paramDataSource in paramsContainer.CustomParams.Values)
            {
                if (_paramSourceToSeries.TryGetValue(paramDataSource, out series) && paramDataSource.IsVisible)
                {
                    series.Visible = true;
                    SetParamConstantLineVisibility(paramDataSource, true);
                }
            }
        }

        protected void DisplayCustomParameterSereis(ComponentParametersContainer paramsContainer)
        {
            // Hides channel and network/feeder series and their lines, and shows visible custom
            // ones.
            XYSeries2D series = null;
            foreach (MeasurementParameterDataSource paramDataSource in paramsContainer.ChannelsParams.Values)
            {
                if (_paramSourceToSeries.TryGetValue(paramDataSource, out series))
                {
                    series.Visible = false;
                    SetParamConstantLineVisibility(paramDataSource, false);
                }
            }
            foreach (MeasurementParameterDataSource paramDataSource in paramsContainer.NetworkFeedersParams.Values)
            {
                if (_paramSourceToSeries.TryGetValue(paramDataSource, out series))
                {
                    series.Visible = false;
                    SetParamConstantLineVisibility(paramDataSource, false);
                }
            }
            foreach (MeasurementParameterDataSource paramDataSource in paramsContainer.CustomParams.Values)
            {
                if (_paramSourceToSeries.TryGetValue(paramDataSource, out series) && paramDataSource.IsVisible)
                {
                    series.Visible = true;
                    SetParamConstantLineVisibility(paramDataSource, true);
                }
            }
        }

        protected void DisplayNetworkFeederParameterSeries(ComponentParametersContainer paramsContainer)
        {
            // Hides channel and custom series and their lines, and shows visible network/feeder
            // ones.
            XYSeries2D series = null;
            foreach (MeasurementParameterDataSource paramDataSource in paramsContainer.ChannelsParams.Values)
            {
                if (_paramSourceToSeries.TryGetValue(paramDataSource, out series))
                {
                    series.Visible = false;
                    SetParamConstantLineVisibility(paramDataSource, false);
                }
            }
            foreach (MeasurementParameterDataSource paramDataSource in paramsContainer.NetworkFeedersParams.Values)
            {
                if (_paramSourceToSeries.TryGetValue(paramDataSource, out series) && paramDataSource.IsVisible)
                {
                    series.Visible = true;
                    SetParamConstantLineVisibility(paramDataSource, true);
                }
            }
            foreach (MeasurementParameterDataSource paramDataSource in paramsContainer.CustomParams.Values)
            {
                if (_paramSourceToSeries.TryGetValue(paramDataSource, out series))
                {
                    series.Visible = false;
                    SetParamConstantLineVisibility(paramDataSource, false);
                }
            }
        }

        protected void DisplayChannelParameterSeries(ComponentParametersContainer paramsContainer)
        {
            // Shows visible channel series and hides network/feeder and custom ones, together with
            // their min/max lines.
            XYSeries2D series = null;
            foreach (MeasurementParameterDataSource paramDataSource in paramsContainer.ChannelsParams.Values)
            {
                if (_paramSourceToSeries.TryGetValue(paramDataSource, out series) && paramDataSource.IsVisible)
                {
                    series.Visible = true;
                    SetParamConstantLineVisibility(paramDataSource, true);
                }
            }
            foreach (MeasurementParameterDataSource paramDataSource in paramsContainer.NetworkFeedersParams.Values)
            {
                if (_paramSourceToSeries.TryGetValue(paramDataSource, out series))
                {
                    series.Visible = false;
                    SetParamConstantLineVisibility(paramDataSource, false);
                }
            }
            foreach (MeasurementParameterDataSource paramDataSource in paramsContainer.CustomParams.Values)
            {
                if (_paramSourceToSeries.TryGetValue(paramDataSource, out series))
                {
                    series.Visible = false;
                    SetParamConstantLineVisibility(paramDataSource, false);
                }
            }
        }

        private void UpdateChartLegend()
        {
            // Rebuilds every legend name from the source, adding the nominal suffix when values
            // are normalized, so names follow a change of display mode or of the parameter set.
            foreach (KeyValuePair<MeasurementParameterDataSource, XYSeries2D> entry in _paramSourceToSeries)
            {
                string name = CommonInvestigationUtils.CreateParameterLegendName(_chartViewModel.ChartDataSource, entry.Key, true, true, true, true);
                if (CommonChartUtils.IsNorminalizationAllowed(_chartViewModel.ChartDisplaySettings.DisplayMode, _chartViewModel.ChartType, entry.Key.GetUnitsCode()))
                {
                    SeriesData seriesData = entry.Key.Data as SeriesData;
                    if (seriesData != null)
                    {
                        name = name + " [" + NOMINAL_CAPTION + ": " + seriesData.Nominal.ToString() + "]";
                    }
                }
                entry.Value.DisplayName = name;
            }
        }

        protected override double GetAxisXRangeMaxValue()
        {
            double retVal = 0;
            // With no points, the time-sync point count is returned. One point gives 1, so the
            // range 0..1 is not empty. Otherwise the last index is returned; for example, 60
            // points give 59.
            if (_chartNumberOfPoints == 0)
            {
                return _chartViewModel.TimeSyncObj.NumberOfPoints;
            }
            if (_chartNumberOfPoints == 1)
            {
                retVal = 1;
            }
            else
            {
                retVal = _chartNumberOfPoints - 1;
            }
            return retVal;
        }

        protected override List<CustomAxisLabel> CalculateAxisLabels(double minValue, double maxValue)
        {
            List<CustomAxisLabel> labels = new List<CustomAxisLabel>();
            // A zero point count is treated as 10 when mapping the range ends to times, so the
            // mapping always has a non-zero count.
            double numberOfPoints = _chartNumberOfPoints != 0 ? _chartNumberOfPoints : 10;
            PQZDateTime token = _chartViewModel.TimeSyncObj.MapPointIndexToLocalPQZDateTime(_chartViewModel.LocalStartTime, _chartViewModel.LocalEndTime, numberOfPoints, minValue);
            PQZDateTime end = _chartViewModel.TimeSyncObj.MapPointIndexToLocalPQZDateTime(_chartViewModel.LocalStartTime, _chartViewModel.LocalEndTime, numberOfPoints, maxValue);
            List<AxisLabelPoint> points;


            // For Realtime number of points on graph show as twice of what returned from query, so we need to take it into account
            bool isRealtimeChart = false;
            // Realtime charts show twice the queried point count, so tracking-parameter charts at
            // realtime resolution use the realtime label calculation.
            if (ChartDataSource != null && ChartDataSource.ParentViewDataSource != null &&
                ChartDataSource.ParentViewDataSource.Resolution != null &&
                ChartDataSource.ParentViewDataSource.Resolution.SyncIntervalEnum == FENROBEX.Data.Measurements.Enums.IntervalSynchronized.RealTime)
            {
                isRealtimeChart = true;
            }
            if (_chartViewModel.ChartType == ChartDisplayType.TrackingParameters && isRealtimeChart)
            {
                points = DateTimeUtils.CalculateAxisLabelsForRealTimeChart(token, minValue, end, maxValue);
            }
            else
            {
                points = DateTimeUtils.CalculateAxisLabels(token, minValue, end, maxValue);
            }

            foreach (AxisLabelPoint p in points)
            {
                CustomAxisLabel label = new CustomAxisLabel(p.Value, p.FormattedTime);
                labels.Add(label);
            }
            return labels;
        }

        /// <summary>
        /// Overridden in order to show the representation according to
        /// the specific chart type.
        /// </summary>
        protected override void chart_CustomDrawCrosshair(object sender, CustomDrawCrosshairEventArgs e)
        {
            try
            {
                // When the first group holds several elements, the time header is set once on the
                // first element, the group header is hidden, and each element's label reads "name
                // : value".
                if (e.CrosshairElementGroups != null && e.CrosshairElementGroups.Count > 0 && e.CrosshairElementGroups[0].CrosshairElements != null && e.CrosshairElementGroups[0].CrosshairElements.Count > 1)
                {
                    CrosshairElementGroup group = e.CrosshairElementGroups[0];
                    CrosshairElement firstCrosshairElementInGroup = group.CrosshairElements[0];
                    string headerText = this.CreateHeader(firstCrosshairElementInGroup);
                    firstCrosshairElementInGroup.LabelElement.HeaderText = headerText;
                    if (group.HeaderElement != null)
                    {
                        group.HeaderElement.Visible = false;
                    }
                    foreach (CrosshairElement el in group.CrosshairElements)
                    {
                        // Values are formatted by the series Tag unit after
                        // NormalizeToCapIndIfNeeded, which may change both the unit text and the
                        // value. Percent units use the percentage decimal places.
                        string unitsSTR = el.Series?.Tag != null ? el.Series.Tag.ToString() : String.Empty;
                        double value = el.SeriesPoint.Value;
                        CommonChartUtils.NormalizeToCapIndIfNeeded(ref unitsSTR, ref value, FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode);
                        ushort decimalPlacesForUnit = unitsSTR == EnumHelper.Description(UnitsEnum.PRC)
                            ? LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces
                            : LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;
                        string seriesText = NumericFormatUtils.Format(value, unitsSTR, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), decimalPlacesForUnit);
                        el.LabelElement.Text = el.Series?.DisplayName + " : " + seriesText;

                        //Range Area series shows min max values. Here we need to add 
                        if (el.Series is RangeAreaSeries2D)
                        {
                            string unitsSTR2 = el.Series?.Tag != null ? el.Series.Tag.ToString() : String.Empty;
                            double value2 = RangeAreaSeries2D.GetValue2(el.SeriesPoint);
                            CommonChartUtils.NormalizeToCapIndIfNeeded(ref unitsSTR2, ref value2, FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode);
                            ushort decimalPlaces = unitsSTR2 == EnumHelper.Description(UnitsEnum.PRC)
                                ? LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces
                                : LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;
                            seriesText = NumericFormatUtils.Format(value2, unitsSTR, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), decimalPlaces);
                            CrosshairLabelElement labelElement = el.LabelElement;
                            labelElement.Text += " " + seriesText;
                        }
                    }
                }
                else if (e.CrosshairElementGroups != null && e.CrosshairElementGroups.Count > 0 && e.CrosshairElementGroups[0].CrosshairElements != null && e.CrosshairElementGroups[0].CrosshairElements.Count > 0)
                {
                    // Otherwise each group shows only its first element, and the time goes inside
                    // each label as "name time : value". A failure in one group is logged without
                    // stopping the others.
                    foreach (CrosshairElementGroup item in e.CrosshairElementGroups)
                    {
                        try
                        {
                            CrosshairElement el = item.CrosshairElements[0];
                            string headerText = CreateHeader(el);
                            // get the unit string if series not null
                            string unitsSTR = String.Empty;
                            if (el.Series != null)
                            {
                                // in case of OPS under the hood the units are conveted to displayed chart display mode
                                unitsSTR = el.Series?.Tag != null ? el.Series.Tag.ToString() : String.Empty;
                            }
                            double value = el.SeriesPoint.Value;
                            CommonChartUtils.NormalizeToCapIndIfNeeded(ref unitsSTR, ref value, FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode);
                            ushort decimalPlacesForUnit = unitsSTR == EnumHelper.Description(UnitsEnum.PRC)
                                ? LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces
                                : LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;
                            string seriesText = NumericFormatUtils.Format(value, unitsSTR, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), decimalPlacesForUnit);
                            // get only the series label text, in case of normalized mode has normalized_value units string with its unit next
                            // in parenteh to the actual value we have
                            string seriesLabel = String.Empty;
                            if (el.Series != null)
                            {
                                seriesLabel = el.Series.DisplayName;
                            }
                            el.LabelElement.Text = seriesLabel + " " + headerText + " : " + seriesText;

                            //Range Area series shows min max values. Here we need to add 
                            if (el.Series is RangeAreaSeries2D)
                            {
                                // first we get the max point of the series
                                string unitsSTR2 = el.Series?.Tag != null ? el.Series.Tag.ToString() : String.Empty;
                                double value2 = RangeAreaSeries2D.GetValue2(el.SeriesPoint);

                                CommonChartUtils.NormalizeToCapIndIfNeeded(ref unitsSTR2, ref value2, FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode);
                                ushort decimalPlaces = unitsSTR == EnumHelper.Description(UnitsEnum.PRC)
                                    ? LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces
                                    : LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;
                                seriesText = NumericFormatUtils.Format(value2, unitsSTR2, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), decimalPlaces);
                                // then we pass it into the new LabelElement text
                                CrosshairLabelElement labelElement = el.LabelElement;
                                labelElement.Text += " " + seriesText;
                            }
                        }
                        catch (Exception ex)
                        {
                            UILoggerUtils.LogException(ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }
        protected virtual string CreateHeader(CrosshairElement firstCroshairElementInGroup)
        {
            // The point's numerical argument is a point index. It is mapped back to local time
            // with the current _chartNumberOfPoints and formatted with CROSSHAIR_DATE_TIME_FORMAT.
            return _chartViewModel.TimeSyncObj.MapPointIndexToLocalPQZDateTime(
                _chartViewModel.LocalStartTime,
                _chartViewModel.LocalEndTime,
                _chartNumberOfPoints,
                firstCroshairElementInGroup.SeriesPoint.NumericalArgument).DateTime.ToString(CROSSHAIR_DATE_TIME_FORMAT);
        }

        protected override void SetToolsMenu()
        {
            // Nothing is built without a menu. New items are appended to the children of the first
            // item that the base class produced.
            if (ToolsPanelMenuItems == null)
            {
                return;
            }
            base.SetToolsMenu();
            BaseMenuItemViewModel mainToolsPanelItemViewModel = ToolsPanelMenuItems.First();
            if (CommonInvestigationUtils.IsCanBeSplitted(_chartViewModel.ChartType))
            {
                string splitChartsMenuItemTitle = TranslationManager.Instance.TranslateOrSetDefault(
                    "Investigation_Chart_ToolsPanel_SplitTOChartsMenuItemTitle",
                    "Split to charts");
                System.Windows.Input.ICommand splitChartsCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(SplitToCharts);
                BaseMenuItemViewModel splitChartsMenuItemViewModel = new BaseMenuItemViewModel(splitChartsMenuItemTitle,
                    splitChartsCommand);
                // Splitting is enabled only when more than one series is charted.
                splitChartsMenuItemViewModel.IsEnabled = _paramSourceToSeries != null && _paramSourceToSeries.Count > 1;
                mainToolsPanelItemViewModel.Children.Add(splitChartsMenuItemViewModel);
            }

            BaseMenuItemViewModel changeDataSourceItemColorMenuItem = CreateChangeDataSourceItemColorMenuItem();
            mainToolsPanelItemViewModel.Children.Add(changeDataSourceItemColorMenuItem);

            // The bring-to-front item is left out for site survey charts. The min/max item depends
            // on the chart type.
            if (_chartViewModel.ChartType != ChartDisplayType.SiteSurvey)
            {
                BaseMenuItemViewModel bringSereisesToFrontMenuItem = CreateBringSereiesToFrontMenuItem();
                mainToolsPanelItemViewModel.Children.Add(bringSereisesToFrontMenuItem);
            }

            if (CommonInvestigationUtils.IsMinMaxLinesFeatureEnabled(_chartViewModel.ChartType))
            {
                CreateShowHideMinMaxMenuItem(mainToolsPanelItemViewModel);
            }
        }

        private BaseMenuItemViewModel CreateBringSereiesToFrontMenuItem()
        {
            BaseMenuItemViewModel mainMenuItem = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault(
                "Investigation_Chart_ToolsPanel_BringParameterToFrontMenuItemTitle",
                "Bring parameter to front"), null);
            // With fewer than two series, reordering has no effect, so the item is disabled and
            // gets no children.
            if (_paramSourceToSeries.Count < 2)
            {
                mainMenuItem.IsEnabled = false;
            }
            else
            {
                foreach (MeasurementParameterDataSource paramDataSource in _paramSourceToSeries.Keys)
                {
                    // Each child command looks up the series in the map when it is run, not when
                    // the menu is built.
                    BaseMenuItemViewModel currentMenuItem = new BaseMenuItemViewModel(
                        CommonInvestigationUtils.CreateParameterLegendName(_chartViewModel.ChartDataSource, paramDataSource, true, true, true, true),
                        new Microsoft.Practices.Prism.Commands.DelegateCommand(() =>
                        BringParameterToFrontCommandHandler(_paramSourceToSeries[paramDataSource])));
                    mainMenuItem.Children.Add(currentMenuItem);
                }
            }
            return mainMenuItem;
        }

        private void BringParameterToFrontCommandHandler(XYSeries2D series)
        {
            XYDiagram2D diagram = _chart.Diagram as XYDiagram2D;
            diagram.BeginInit();
            // Removing the series and adding it again moves it to the end of the series
            // collection, so it is drawn over the others.
            diagram.Series.Remove(series);
            diagram.Series.Add(series);
            diagram.EndInit();
        }
        #region ChangeDataSourceColor

        private BaseMenuItemViewModel CreateChangeDataSourceItemColorMenuItem()
        {
            BaseMenuItemViewModel mainMenuItem = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault(
                "Investigation_Chart_ToolsPanel_ChangeSeriesColorMenuItemTitle",
                "Change color"), null);
            // There is one child per charted source; each closure captures its own loop source.
            foreach (MeasurementParameterDataSource paramDataSource in _paramSourceToSeries.Keys)
            {
                BaseMenuItemViewModel currentMenuItem = new BaseMenuItemViewModel(
                    CommonInvestigationUtils.CreateParameterLegendName(_chartViewModel.ChartDataSource, paramDataSource, true, true, true, true),
                    new Microsoft.Practices.Prism.Commands.DelegateCommand(() => ChangeColor(paramDataSource)));
                mainMenuItem.Children.Add(currentMenuItem);
            }
            return mainMenuItem;
        }

        private void ChangeColor(IDataSourceBase dataSource)
        {
            // A null result from the color dialog leaves the color unchanged. The series and lines
            // are not recolored here: seriesDataSource_VisualStateUpdatedEvent does that when the
            // source reports a color update with a sender other than Behavior.
            Color? selectedColor = _chartViewModel.InvestigationDialogController.GetColorCommand(dataSource.GetColor());
            if (selectedColor != null)
            {
                dataSource.SetColor(selectedColor, default(DataVisualStateUpdatedEventSender));
            }
        }

        #endregion ChangeDataSourceColor

        #region ShowHideMinMaxLines
        private void CreateShowHideMinMaxMenuItem(BaseMenuItemViewModel toolsMainItem)
        {
            string showHideCaption = String.Empty;
            // The caption shows the action that the command will take from the current state.
            if (!_chartViewModel.ChartDisplaySettings.IsMinMaxValuesVisible)
            {
                showHideCaption = TranslationManager.Instance.TranslateOrSetDefault(
                    "Investigation_Chart_ToolsPanel_ShowMinMaxValuesMenuItemTitle",
                    "Show min max values");
            }
            else
            {
                showHideCaption = TranslationManager.Instance.TranslateOrSetDefault(
                    "Investigation_Chart_ToolsPanel_HideMinMaxValuesMenuItemTitle",
                    "Hide min max values");
            }

            BaseMenuItemViewModel mainMenuItem = new BaseMenuItemViewModel
                (showHideCaption, new Microsoft.Practices.Prism.Commands.DelegateCommand(ShowHideMinMaxLinesCommandHandler));

            toolsMainItem.Children.Add(mainMenuItem);
        }

        private void ShowHideMinMaxLinesCommandHandler()
        {
            // Flips the setting and adds or removes the lines to match. The menu is then rebuilt
            // so that its caption flips as well.
            if (_chartViewModel.ChartDisplaySettings.IsMinMaxValuesVisible)
            {
                _chartViewModel.ChartDisplaySettings.IsMinMaxValuesVisible = false;
                ClearMinMaxConstantLines();
            }
            else
            {
                _chartViewModel.ChartDisplaySettings.IsMinMaxValuesVisible = true;
                AddMinMaxConstantLines();
            }
            this.SetToolsMenu();
        }

        protected void AddMinMaxConstantLines()
        {
            // Lines exist only on XY diagrams. Sources whose Status is not Acceptable, or whose
            // axis key has no axis, get no lines.
            if (!(_chart.Diagram is XYDiagram2D))
            {
                return;
            }
            foreach (MeasurementParameterDataSource ds in _paramSourceWithMinMax.Keys)
            {
                if (ds.Status != PQZStatus.Acceptable)
                {
                    continue;
                }
                bool isNormalizeToBaseOrRef = CommonChartUtils.IsNorminalizationAllowed(_chartViewModel.ChartDisplaySettings.DisplayMode, _chartViewModel.ChartType, ds.GetUnitsCode());
                // Normalized sources use the PRC axis and the percent unit text; the others use
                // their own units code and Units.
                string key = isNormalizeToBaseOrRef ? UnitsEnum.PRC.ToString() : ds.GetUnitsCode();
                string unitsSTR = isNormalizeToBaseOrRef ? EnumHelper.Description(UnitsEnum.PRC) : ds.Units;
                AxisY2D axis;
                if (_unitsToYAxisMap.TryGetValue(key, out axis))
                {
                    string title = String.Empty;
                    string legendName = CommonInvestigationUtils.CreateParameterLegendName(_chartViewModel.ChartDataSource, ds, true, true, true, true);
                    string text;
                    Tuple<float, float> minMax = _paramSourceWithMinMax[ds];
                    ushort decimalPlaces = LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;
                    if (key == UnitsEnum.PRC.ToString())
                    {
                        decimalPlaces = LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces;
                    }

                    // NaN or infinite bounds, such as those from a zero nominal, produce no line.
                    // The min title is drawn below its line.
                    if (!float.IsNaN(minMax.Item1) && !Single.IsInfinity(minMax.Item1))
                    {
                        title = TranslationManager.Instance.TranslateOrSetDefault("Investigation_MeasurementParametersChart_MinimumCaption", "Min");
                        string minText = NumericFormatUtils.Format(minMax.Item1, unitsSTR, System.Globalization.CultureInfo.CurrentCulture, decimalPlaces);
                        if (key == UnitsEnum.PRFIND.ToString())
                        {
                            double value = (double)minMax.Item1;
                            // unitsSTR is passed by ref and may be rewritten for the min text. It
                            // is reset to ds.Units before the max conversion at the next PRFIND
                            // branch.
                            CommonChartUtils.NormalizeToCapIndIfNeeded(ref unitsSTR, ref value, FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode);
                            minText = NumericFormatUtils.Format(value, unitsSTR, System.Globalization.CultureInfo.CurrentCulture, decimalPlaces);
                            text = title + " " + legendName + " " + minText;
                        }
                        else
                        {
                            text = title + " " + legendName + " " + minText;
                        }

                        var line = new ConstantLine(minMax.Item1, text);
                        // The brush, the visibility and the below-line title are set only when the
                        // source has a color.
                        if (ds.Color != null)
                        {
                            SolidColorBrush brush = new SolidColorBrush(ds.Color.Value);
                            line.Brush = brush;
                            line.Title.Foreground = brush;
                            line.Visible = ds.IsVisible;
                            line.Title.ShowBelowLine = true;
                        }
                        // Dictionary.Add throws for a source that is already present, so every
                        // caller clears the line maps first or calls this only when the lines are
                        // hidden.
                        _paramDataSourceToMinLineMap.Add(ds, line);
                        axis.ConstantLinesInFront.Add(line);
                    }

                    if (!float.IsNaN(minMax.Item2) && !Single.IsInfinity(minMax.Item2))
                    {
                        title = TranslationManager.Instance.TranslateOrSetDefault("Investigation_MeasurementParametersChart_MaximumCaption", "Max");
                        double maxVal = (double)minMax.Item2;
                        string maxText = NumericFormatUtils.Format(maxVal, unitsSTR, System.Globalization.CultureInfo.CurrentCulture, decimalPlaces);
                        if (key == UnitsEnum.PRFIND.ToString())
                        {
                            unitsSTR = ds.Units;
                            CommonChartUtils.NormalizeToCapIndIfNeeded(ref unitsSTR, ref maxVal, FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode);
                            var maxTextZ = NumericFormatUtils.Format(maxVal, unitsSTR, System.Globalization.CultureInfo.CurrentCulture, decimalPlaces);
                            text = title + " " + legendName + " " + maxTextZ;
                        }
                        else
                        {
                            text = title + " " + legendName + " " + maxText;
                        }

                        var line = new ConstantLine(minMax.Item2, text);
                        if (ds.Color != null)
                        {
                            SolidColorBrush brush = new SolidColorBrush(ds.Color.Value);
                            line.Brush = brush;
                            line.Title.Foreground = brush;
                            line.Visible = ds.IsVisible;
                        }
                        _paramDataSourceToMaxLineMap.Add(ds, line);
                        axis.ConstantLinesInFront.Add(line);
                    }
                }
            }
        }

        protected void ClearMinMaxConstantLines()
        {
            XYDiagram2D xyDia = null;
            if (_chart != null)
            {
                xyDia = _chart.Diagram as XYDiagram2D;
            }
            // Without an XY diagram or an axis map, this returns before the line maps are cleared.
            if (xyDia == null || _unitsToYAxisMap == null)
            {
                return;
            }

            foreach (AxisY2D ax in _unitsToYAxisMap.Values)
            {
                // Every front constant line on every mapped axis is cleared, not only the lines
                // listed in the two maps.
                ax.ConstantLinesInFront.Clear();
            }
            _paramDataSourceToMinLineMap.Clear();
            _paramDataSourceToMaxLineMap.Clear();
        }

        private void SetParamConstantLineVisibility(MeasurementParameterDataSource paramDataSource, bool isVisible)
        {
            // When min/max lines are not shown, no lines exist, so nothing is changed.
            if (_chartViewModel.ChartDisplaySettings.IsMinMaxValuesVisible)
            {
                ConstantLine line;
                if (_paramDataSourceToMinLineMap.TryGetValue(paramDataSource, out line))
                {
                    line.Visible = isVisible;
                }
                if (_paramDataSourceToMaxLineMap.TryGetValue(paramDataSource, out line))
                {
                    line.Visible = isVisible;
                }
            }
        }

        #endregion ShowHideMinMaxLines

        /// <summary>
        /// Replace display mode of chart, and refresh chart.
        /// </summary>
        protected override void SetChartDisplayMode(ChartDisplayMode chartDisplayMode)
        {
            // Display mode decides normalization and axis keys, so the whole chart is rebuilt at
            // once. The call is synchronous despite the method name.
            _chartViewModel.ChartDisplaySettings.DisplayMode = chartDisplayMode;
            this.ChartDataUpdatedEventHandlerAsync();
        }

        protected override void UpdateNumberOfPointsInChart()
        {
            // With no workspace sources, the count is 0; GetAxisXRangeMaxValue then falls back to
            // the time-sync point count.
            if (ParametersChartVM.Workspace == null || ParametersChartVM.Workspace.Count == 0)
            {
                _chartNumberOfPoints = 0;
                return;
            }

            // The chart uses the longest series. For example, sources with 96, 144 and 0 points
            // give 144.
            int maxPointsCount = 0;
            foreach (MeasurementParameterDataSource ds in ParametersChartVM.Workspace)
            {
                SeriesData seriesData = ds.Data as SeriesData;
                if (seriesData != null && seriesData.Points.Count > maxPointsCount)
                {
                    maxPointsCount = seriesData.Points.Count;
                }
            }

            _chartNumberOfPoints = maxPointsCount;
        }

        protected override void SetChartElementsVisibilityAccordingToChartStatus()
        {
            base.SetChartElementsVisibilityAccordingToChartStatus();
            // With more than 10 sources in the workspace, the legend box is hidden.
            if (ParametersChartVM.Workspace !=null && ParametersChartVM.Workspace.Count > 10)
            {
                this.HideLegendBox(true);
            }
        }

        /// <summary>
        /// Get the axis default settings params.
        /// </summary>
        /// <param name="unitsCode"></param>
        /// <returns></returns>
        public override AxisSettings GetAxisAutoSettings(string unitsCode, bool isAxisY = true)
        {
            // Aggregates the visible sources' cached ranges in the same way as
            // RecalculateAxisYMinMax, but without the sentinel check or the flat-range widening.
            // With no visible matching source, Min stays Single.MaxValue and Max stays
            // Single.MinValue.
            float minimum = Single.MaxValue;
            float maximum = Single.MinValue;
            if (CommonChartUtils.IsNorminalizationAllowedForUnitIncludePercentageUnit(_chartViewModel.ChartDisplaySettings.DisplayMode, _chartViewModel.ChartType, unitsCode))
            {
                foreach (MeasurementParameterDataSource s in _paramSourceToSeries.Keys)
                {
                    string dsUnitCode = s.GetUnitsCode();
                    if (!CommonChartUtils.IsUnitNorminalizationAllowed(dsUnitCode) && dsUnitCode != UnitsEnum.PRC.ToString())
                    {
                        continue;
                    }
                    if (s.IsVisible)
                    {
                        float curMin = _paramSourceWithMinMax[s].Item1;
                        float curMax = _paramSourceWithMinMax[s].Item2;
                        if (curMin < minimum)
                        {
                            minimum = curMin;
                        }
                        if (curMax > maximum)
                        {
                            maximum = curMax;
                        }
                    }
                }
            }
            else
            {
                foreach (MeasurementParameterDataSource s in _paramSourceToSeries.Keys.Where(x => x.GetUnitsCode() == unitsCode))
                {
                    if (s.IsVisible)
                    {
                        float curMin = _paramSourceWithMinMax[s].Item1;
                        float curMax = _paramSourceWithMinMax[s].Item2;
                        if (curMin < minimum)
                        {
                            minimum = curMin;
                        }
                        if (curMax > maximum)
                        {
                            maximum = curMax;
                        }
                    }
                }
            }
            // The step comes from CommonChartUtils.CalculateStep with 8 passed as its third
            // argument. The settings are marked as automatic.
            var step = CommonChartUtils.CalculateStep(minimum, maximum, 8);

            var settings = new AxisSettings()
            {
                Min = minimum,
                Max = maximum,
                Step = step,
                IsAutoSettings = true // default are auto settings
            };
            return settings;
        }
    }
    #endregion
}
