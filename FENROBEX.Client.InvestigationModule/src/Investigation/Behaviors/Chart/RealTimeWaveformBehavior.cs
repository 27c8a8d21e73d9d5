/*
 * Drives a DevExpress 2D line chart for real-time waveform data, plotting one series per workspace
 * parameter against sample index rather than time. When new data arrives the chart is disabled,
 * each series is refilled from its SeriesData points, per-parameter min/max values are stored, Y
 * axes are recalculated per unit, optional min/max lines and the tools menu are rebuilt, and the
 * parent view is told loading finished. Display-mode changes drop all Y axes and the unit-to-axis
 * map so the next update rebuilds them. The crosshair mode lives in the chart display settings and
 * is toggled from a tools-menu item that rebuilds itself after each switch.
 */
using DevExpress.Xpf.Charts;
using Microsoft.Practices.Prism.Commands;
using FENROBEX.Client.Investigation.Data;
using FENROBEX.Client.Investigation.Utils;
using FENROBEX.Client.Investigation.ViewModels;
using FENROBEX.Client.Investigation.Views;
using FENROBEX.Client.InvestigationModule.Behaviors;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Point = System.Windows.Point;

namespace FENROBEX.Client.Investigation.Behaviors.Chart
{
    /// <summary>
    /// The X argument of every point is its position in the data list, so crosshair headers and the
    /// X axis show sample indices.
    /// </summary>
    public class RealTimeWaveformBehavior : ParametersChartBehavior
    {
        public RealTimeWaveformBehavior() : base()
        {
        }

        /// <summary>
        /// Null when the view model held by the base is not a RealTimeWaveFormChartViewModel.
        /// </summary>
        protected RealTimeWaveFormChartViewModel RealTimeTrendChartVM
        {
            get { return _chartViewModel as RealTimeWaveFormChartViewModel; }
        }

        private bool IsHorizontalCrosshairEnabled
        {
            // True only for VerticalWithHorizontal; every other mode shows the vertical line
            // alone.
            get { return _chartViewModel.ChartDisplaySettings.TrendHorizontalCrosshairMode == TrendChartHorizontalCrosshairMode.VerticalWithHorizontal; }
        }

        protected override void SetChartLegend()
        {
            // Replaces any existing legend with a horizontal one at the bottom right outside the
            // diagram; its context menu has a single hide item, and initial visibility comes from
            // the saved IsLegendBoxVisible setting.
            Legend legend = new Legend();
            legend.HorizontalPosition = HorizontalPosition.Right;
            legend.VerticalPosition = VerticalPosition.BottomOutside;
            legend.IndentFromDiagram = new Thickness(0);
            legend.Margin = new Thickness(30, 0, 0, 0);
            legend.Orientation = Orientation.Horizontal;
            legend.Padding = new Thickness(0);
            legend.FontSize = 12;
            legend.FontWeight = FontWeights.Bold;

            ContextMenu legendContextMenu = new ContextMenu();
            System.Windows.Controls.MenuItem hideLegendMenuItem = new System.Windows.Controls.MenuItem();
            hideLegendMenuItem.Header = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_HideLegendMenuItemTitle", "Hide legend box");
            hideLegendMenuItem.Click += hideLegendMenuItem_Click;
            legendContextMenu.Items.Add(hideLegendMenuItem);

            legend.ContextMenu = legendContextMenu;
            _chart.Legend = legend;
            _chart.Legend.Visibility = _chartViewModel.ChartDisplaySettings.IsLegendBoxVisible 
                ? Visibility.Visible : Visibility.Collapsed;
        }

        protected override void SetChartNavigationMode(NavigationModeEnum navigationMode)
        {
            base.SetChartNavigationMode(navigationMode);
        }

        protected override void SetAdditionalStructures()
        {
            // AddSeries receives whatever this cast yields, which is null if the diagram is not an
            // XYDiagram2D.
            XYDiagram2D trendXYDiagram = _chart.Diagram as XYDiagram2D;
            foreach (var paramModel in ParametersChartVM.Workspace)
            {
                AddSeries(trendXYDiagram, paramModel);
            }
        }

        protected override void SetLegend(MeasurementParameterDataSource parameterDataSource, LineSeries2D seriesXY2D)
        {
            // Same legend-name call as UpdateLineSeries, so the name set here matches the one
            // refreshed on each data update.
            seriesXY2D.DisplayName = CommonInvestigationUtils.CreateParameterLegendName(_chartViewModel.ChartDataSource, parameterDataSource, true, true, false, true);
        }

        protected override void SetChartCrosshair()
        {
            _chart.CrosshairEnabled = _chartViewModel.ChartDisplaySettings.IsCrosshairVisible;
            // A fresh options object on each call discards any earlier ShowValueLine, so switching
            // back to vertical-only mode needs no explicit reset.
            _chart.CrosshairOptions = new CrosshairOptions();

            if (IsHorizontalCrosshairEnabled)
            {
                _chart.CrosshairOptions.ShowValueLine = true;
            }

            // The shared crosshair label follows the mouse, shifted 60 units downward since WPF Y
            // grows downward.
            _chart.CrosshairOptions.CommonLabelPosition = new CrosshairMousePosition();
            _chart.CrosshairOptions.CommonLabelPosition.Offset = new Point(0, 60);
            _chart.CustomDrawCrosshair += chart_CustomDrawCrosshair;
        }

        protected override string CreateHeader(CrosshairElement firstCroshairElementInGroup)
        {
            // The argument is the sample index set in UpdateLineSeries, so a header reads e.g. 42
            // rather than a timestamp.
            return firstCroshairElementInGroup.SeriesPoint.NumericalArgument.ToString();
        }

        protected override void ClearChartItems()
        {
            // Only the min/max constant lines are removed; the series are refilled in place by
            // UpdateLineSeries.
            ClearMinMaxConstantLines();

        }

        protected override void ChartDataUpdatedEventHandlerAsync()
        {
            // Returns silently before the view model is set or after the behavior is detached.
            if (_chartViewModel == null || base.AssociatedObject == null)
                return;
            try
            {
                // The chart stays disabled for the whole rebuild; the finally block re-enables it
                // and notifies the parent even when a step throws and the exception is only
                // logged.
                base._chart.IsEnabled = false;
                XYDiagram2D trendXYDiagram = _chart.Diagram as XYDiagram2D;

                ClearChartItems();
                // Refreshes the wished point count before any series is refilled.
                UpdateNumberOfPointsInChart();
                foreach (var pair in _paramSourceToSeries)
                {
                    UpdateSeries(pair.Key, pair.Value, false);
                    SetAxisY(trendXYDiagram, pair.Key, pair.Value, false);
                    // Stored per parameter before the axis pass below; a source without SeriesData
                    // stores null.
                    var paramMinMax = CalculateMinMax(pair.Key);
                    _paramSourceWithMinMax[pair.Key] = paramMinMax;
                }
                GetAxisXRangeMaxValue();

                // Custom X labels are cleared inside init brackets so the diagram applies the
                // change as one batch.
                trendXYDiagram.BeginInit();
                trendXYDiagram.AxisX.CustomLabels.BeginInit();
                trendXYDiagram.AxisX.CustomLabels.Clear();
                trendXYDiagram.AxisX.CustomLabels.EndInit();
                trendXYDiagram.EndInit();

                // Each unit maps to one Y axis, recalculated only after every series has been
                // refilled.
                foreach (var unit in _unitsToYAxisMap.Keys)
                {
                    RecalculateAxisYMinMax(unit);
                }
                CalculateAxisYCustomLabels();
                // ClearChartItems removed the min/max lines above, so they come back only while
                // the setting is on.
                if (_chartViewModel.ChartDisplaySettings.IsMinMaxValuesVisible)
                {
                    AddMinMaxConstantLines();
                }
                TestAndSetAxisXMargin(trendXYDiagram);

                if (ParametersChartVM.SelectedMeasurementParameterSortingType != MeasurementParameterSortingType.None)
                {
                    SetSeriesVisibilityByMeasurementParameterSortingType(ParametersChartVM.SelectedMeasurementParameterSortingType);
                }

                // Rebuilt last so the crosshair item matches the current mode.
                SetToolsMenu();
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
            finally
            {
                base._chart.IsEnabled = true;
                _chartViewModel.NotifyParentViewLoadingDataFinished();
            }
        }

        protected override Tuple<float, float> CalculateMinMax(MeasurementParameterDataSource parameterDataSource)
        {
            Tuple<float, float> paramMinMax = null;
            // Points pass through GetSeriesDataPoints first, the same mapping UpdateLineSeries
            // plots, so min/max match the drawn values.
            SeriesData seriesData = parameterDataSource.Data as SeriesData;
            if (seriesData != null)
            {
                paramMinMax = CalculateMinMaxAxisValues(GetSeriesDataPoints(seriesData.Points));
            }
            return paramMinMax;
        }

        protected override void SetChartDisplayMode(ChartDisplayMode chartDisplayMode)
        {
            // Stores the mode, then drops every Y axis and the unit-to-axis map so the full update
            // that follows rebuilds axes; the primary axis is hidden and set to auto range rather
            // than removed.
            _chartViewModel.ChartDisplaySettings.DisplayMode = chartDisplayMode;
            XYDiagram2D trendXYDiagram = _chart.Diagram as DevExpress.Xpf.Charts.XYDiagram2D;
            if (trendXYDiagram != null)
            {
                trendXYDiagram.SecondaryAxesY.Clear();
                if (trendXYDiagram.AxisY != null)
                {
                    trendXYDiagram.AxisY.Visible = false;
                    trendXYDiagram.AxisY.WholeRange.SetAuto();
                }
            }
            _unitsToYAxisMap.Clear();
            ChartDataUpdatedEventHandlerAsync();
        }
        protected override void ChartDisplayModeChangedByParentEventHandler()
        {
            // Same axis reset as SetChartDisplayMode, but the mode is not stored here and the rest
            // is left to the base handler.
            XYDiagram2D trendXYDiagram = _chart.Diagram as DevExpress.Xpf.Charts.XYDiagram2D;
            if (trendXYDiagram != null)
            {
                trendXYDiagram.SecondaryAxesY.Clear();
                if (trendXYDiagram.AxisY != null)
                {
                    trendXYDiagram.AxisY.Visible = false;
                    trendXYDiagram.AxisY.WholeRange.SetAuto();
                }
            }
            _unitsToYAxisMap.Clear();
            base.ChartDisplayModeChangedByParentEventHandler();
        }

        protected override void ChartOptionsUpdatedEventHandlerThredSafe(ChartOptionsEventArgs chartOptions)
        {
            try
            {
                // Any non-null value, true or false, triggers a rebuild: the base ClearChartItems
                // runs, not this class's override that only removes min/max lines, then series are
                // re-added for the current workspace; an exception is logged and the base handler
                // still runs.
                if (chartOptions.IsChartParametersUpdated != null)
                {
                    base.ClearChartItems();
                    SetAdditionalStructures();
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
            base.ChartOptionsUpdatedEventHandlerThredSafe(chartOptions);
        }

        protected override void UpdateNumberOfPointsInChart()
        {
            // Depends only on primary screen width, not on the chart's own size.
            _chartNumberOfPoints = Globals.GetWishedNumOfPoints(SystemParameters.PrimaryScreenWidth);
        }

        protected override void SetToolsMenu()
        {
            // Without menu items nothing is built and the base is not called either.
            if (ToolsPanelMenuItems == null) return;
            base.SetToolsMenu();

            // The first item is taken as the View menu; First throws if the collection is empty.
            BaseMenuItemViewModel viewMenuItem = ToolsPanelMenuItems.First<BaseMenuItemViewModel>();
            TrendChartHorizontalCrosshairMode crosshairMode = _chartViewModel.ChartDisplaySettings.TrendHorizontalCrosshairMode;
            string crosshairMenuItemTitle = string.Empty;
            ICommand crosshairMenuCommand = null;
            // The item always offers the inactive mode: in VerticalWithHorizontal it offers
            // Vertical, otherwise VerticalWithHorizontal; its command saves the choice through
            // ChangeCrosshairMode, which rebuilds this menu so the label flips.
            if (crosshairMode == TrendChartHorizontalCrosshairMode.VerticalWithHorizontal)
            {
                crosshairMenuItemTitle = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_VerticalCrosshairModeMenuItemTitle", "Vertical crosshair");
                crosshairMenuCommand = new DelegateCommand(() => { ChangeCrosshairMode(true, TrendChartHorizontalCrosshairMode.Vertical); });
            }
            else
            {
                crosshairMenuItemTitle = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_VerticalAndHorizontalCrosshairModeMenuItemTitle", "Vertical + Horizontal crosshair");
                crosshairMenuCommand = new DelegateCommand(() => { ChangeCrosshairMode(true, TrendChartHorizontalCrosshairMode.VerticalWithHorizontal); });
            }
            BaseMenuItemViewModel crosshairModeMenuItem = new BaseMenuItemViewModel(crosshairMenuItemTitle, crosshairMenuCommand, null);
            viewMenuItem.Children.Add(crosshairModeMenuItem);
        }

        private List<FENROBEX.CommonUI.Data.Point> GetSeriesDataPoints(List<FENROBEX.CommonUI.Data.Point> points)
        {
            // New points are built from Y, Status and UtcTimeStamp only; an empty list yields an
            // empty list and a null list throws on Count.
            List<FENROBEX.CommonUI.Data.Point> seriesDataPoints = new List<FENROBEX.CommonUI.Data.Point>() ;
            for (int i = 0; i < points.Count; i++)
            {
                seriesDataPoints.Add(new FENROBEX.CommonUI.Data.Point(points[i].Y, points[i].Status, points[i].UtcTimeStamp));
            }

            return seriesDataPoints;
        }

        private void UpdateSeries(MeasurementParameterDataSource parameterDataSource, XYSeries2D seriesXY2D, bool isNeedNormalize)
        {
            UpdateLineSeries(parameterDataSource, seriesXY2D, isNeedNormalize);
        }

        private void UpdateLineSeries(MeasurementParameterDataSource parameterDataSource, XYSeries2D seriesXY2D, bool isNeedNormalize)
        {
            //Points positioning
            seriesXY2D.BeginInit();
            // Series and point collection stay in init mode so the clear and refill below render
            // once.
            seriesXY2D.Points.BeginInit();
            seriesXY2D.DisplayName = CommonInvestigationUtils.CreateParameterLegendName(_chartViewModel.ChartDataSource, parameterDataSource, true, true, false, true);
            SeriesData seriesData = parameterDataSource.Data as SeriesData;
            // Without SeriesData the display name is still refreshed but the old points stay.
            if (seriesData != null)
            {
                var dataSourcePoints = GetSeriesDataPoints(seriesData.Points);
                seriesXY2D.Points.Clear();

                var points = dataSourcePoints;
                for (int i = 0; i < points.Count; i++)
                {
                    // X is the list index, so Y values 1.5, 2.0, 0.7 become points (0, 1.5), (1,
                    // 2.0), (2, 0.7); the index is also kept in Tag.
                    SeriesPoint point = new SeriesPoint(GetXValueFromPoint(points[i], i, points.Count - 1), (double)points[i].Y);
                    point.Tag = i;
                    seriesXY2D.Points.Add(point);
                }
            }
            seriesXY2D.Points.EndInit();
            seriesXY2D.EndInit();
        }

        private double GetXValueFromPoint(FENROBEX.CommonUI.Data.Point point, int pointIndex, double maxVal)
        {
            return pointIndex;
        }

        /// <summary>
        /// Sets the crosshair mode and saves the state (eg. when changed by GUI toggle select)
        /// </summary>
        /// <param name="saveState"></param>
        public void ChangeCrosshairMode(bool saveState, TrendChartHorizontalCrosshairMode crosshairMode)
        {
            // With saveState false only the menu is rebuilt; the stored mode and crosshair options
            // are left unchanged.
            if (saveState)
            {
                _chartViewModel.ChartDisplaySettings.TrendHorizontalCrosshairMode = crosshairMode;
                SetChartCrosshair();
            }

            SetToolsMenu();
        }

        public void EnableDisableChartNavigationZoom(bool enable)
        {
            if (_chart == null)
                return;
            XYDiagram2D diagram = _chart.Diagram as XYDiagram2D;
            if (diagram != null)
            {
                diagram.BeginInit();
                // Enabling restores the default navigation mode on both axes; disabling first
                // resets zoom so the diagram is not left zoomed with navigation off.
                if (enable)
                {
                    _navigationMode = NavigationModeEnum.Default;
                    diagram.EnableAxisXNavigation = true;
                    diagram.EnableAxisYNavigation = true;
                    // Removing before adding keeps exactly one wheel handler attached however
                    // often this is called; both branches do it.
                    diagram.PreviewMouseWheel -= diagram_PreviewMouseWheel;
                    diagram.PreviewMouseWheel += diagram_PreviewMouseWheel;
                }
                else
                {
                    ResetZoom(diagram);
                    diagram.EnableAxisXNavigation = false;
                    diagram.EnableAxisYNavigation = false;

                    diagram.PreviewMouseWheel -= diagram_PreviewMouseWheel;
                    diagram.PreviewMouseWheel += diagram_PreviewMouseWheel;
                }
                diagram.EndInit();
            }
        }

        public override async Task<object> GetAdditionalData(ExportAdditionalDataType additionalDataType)
        {
            // Every export type yields null after a one-millisecond delay.
            await Task.Delay(1);
            return null;
        }
    }
}
