using DevExpress.Xpf.Charts;
using FENROBEX.Client.EnergyModule.Data;
using FENROBEX.Client.EnergyModule.Data.Enums;
using FENROBEX.Client.EnergyModule.Utils;
using FENROBEX.Client.EnergyModule.ViewModel;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Data.Energy.DataSource;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.EnergyModule;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Translator;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using EnergyChartUtils = FENROBEX.Client.EnergyModule.Utils.EnergyChartUtils;

namespace FENROBEX.Client.EnergyModule.Behaviors
{
    /// <summary>
    /// Base for creating the chart and the data table in the energy module 
    /// </summary>
    public class BaseChartBahavior : Behavior<ChartControl>, IWidgetLayoutProvider, IChartLayoutProvider, IImageProvider, IWidgetCommonLayoutProvider
    {
        
        /// <summary>
        /// One Y axis per units string: series with the same units share an axis, and each new unit
        /// after the first gets a secondary axis. The map is never cleared here, so it must be
        /// reset if the diagram's axes are rebuilt.
        /// </summary>
        protected Dictionary<string, AxisY2D> _unitsToYAxisMap = new Dictionary<string, AxisY2D>();

        /// <summary>
        /// The CustomWidgetBaseViewModel that contains all the datamembers of the creating chart
        /// </summary>
        protected CustomWidgetBaseViewModel iw;

        protected bool isSubscribed = false;
        protected bool isLoaded = false;
      
        /// <summary>
        /// DEFAULT_DPI_RATIO is DEFAULT_DPI / 96 (300 / 96 = 3.125); change both together.
        /// </summary>
        public static readonly float DEFAULT_DPI = 300;
        public static readonly float DEFAULT_DPI_RATIO = 3.125f;
        /// <summary>
        /// Height margin in export pixels: (int)(15 * 3.125) = 46, subtracted from the scaled
        /// export height.
        /// </summary>
        public static readonly int EXPORT_GRID_HEIGHT_MARGIN = (int)(15 * DEFAULT_DPI_RATIO);

        protected EnergySeries _chartSeries;

        private bool toolsMenuCreated = false;
        private ObservableCollection<BaseMenuItemViewModel> _toolsPanelMenuItems = new ObservableCollection<BaseMenuItemViewModel>();

        protected CustomWidgetChartDataSourceBase _chartDataSource;

        /// <summary>
        /// Sets or gets the chart display name.
        /// </summary>
        public string ChartDisplayName { get; set; } = String.Empty;

        /// <summary>
        /// Class constructor.
        /// </summary>
        public BaseChartBahavior()
            : base()
        {
            _unitsToYAxisMap = new Dictionary<string, AxisY2D>();
        }

        /// <summary>
        /// This function is called whenever the Loaded RaotedEvent is raisedwith this object as the source.
        /// </summary>
        /// <param name="sender">AssociatedObject</param>
        /// <param name="e">e</param>
        protected virtual void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            // The tools panel is built once per behavior, even if Loaded fires again after the
            // chart is re-added to the visual tree.
            if (!toolsMenuCreated)
            {
                toolsMenuCreated = true;
                CreateChartPanel();
            }
        }

        /// <summary>
        /// Called after the behavior is attached to an AssociatedObject.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            // The flag keeps a second attach from subscribing the handlers twice, which would
            // build duplicate labels.
            if (!isSubscribed)
            {             
                AssociatedObject.CustomDrawCrosshair += AssociatedObject_CustomDrawCrosshair;
                AssociatedObject.Loaded += AssociatedObject_Loaded;
                isSubscribed = true;
            }
        }

        /// <summary>
        /// This function is called whenever the CustomDrawCrosshair EventHandler is called with this object as source.
        /// </summary>
        /// <param name="sender">AssociatedObject</param>
        /// <param name="e">e</param>
        protected virtual void AssociatedObject_CustomDrawCrosshair(object sender, CustomDrawCrosshairEventArgs e)
        {
            try
            {
                // With more than one crosshair element in the first group, each element gets its
                // own "name : value" label and zero-valued points are hidden. With exactly one,
                // the label is always shown, even for zero, and a range area series also shows its
                // second value.
                if (e.CrosshairElementGroups!=null && e.CrosshairElementGroups.Count>0 && e.CrosshairElementGroups[0].CrosshairElements != null && e.CrosshairElementGroups[0].CrosshairElements.Count > 1)
                {
                    var group = e.CrosshairElementGroups[0];
                    var firstCrossHairElement = group.CrosshairElements[0];
                    foreach (var crossHairElement in group.CrosshairElements)
                    {
                        // Comparison with 0 is exact, so only points that are exactly zero are
                        // hidden; small non-zero values still show.
                        if (crossHairElement.SeriesPoint.Value == 0)
                        {
                            crossHairElement.Visible = false;
                            continue;
                        }                     
                        var value = FormatValue(crossHairElement, crossHairElement.SeriesPoint.Value);
                        crossHairElement.LabelElement.Text = crossHairElement.Series.DisplayName + " : " + value;
                    }
                }
                else if (e.CrosshairElementGroups != null && e.CrosshairElementGroups.Count > 0 && e.CrosshairElementGroups[0].CrosshairElements != null && e.CrosshairElementGroups[0].CrosshairElements.Count > 0)
                {
                    var firstCrossHairElement = e.CrosshairElementGroups[0].CrosshairElements[0];                   
                    var formatedValue = FormatValue(firstCrossHairElement, firstCrossHairElement.SeriesPoint.Value);
                    firstCrossHairElement.LabelElement.Text = firstCrossHairElement.Series.DisplayName + " : " + formatedValue;
                    if ((firstCrossHairElement.Series is RangeAreaSeries2D))
                    {
                        double value2 = RangeAreaSeries2D.GetValue2(firstCrossHairElement.SeriesPoint);
                        var formatedValue2 = FormatValue(firstCrossHairElement, value2);
                        firstCrossHairElement.LabelElement.Text += " " + formatedValue2;
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }
        /// <summary>
        /// Function that converts a value from Double to String while taking into account the Energy Units.
        /// </summary>
        /// <param name="crossHairElement"></param>
        /// <param name="value2"></param>
        /// <returns>The formatted value</returns>
        protected static string FormatValue(CrosshairElement crossHairElement, double value2)
        {
            EnergySeries s = null;
            // Series whose Tag is not an EnergySeries are formatted with a null series.
            if (crossHairElement.Series.Tag is EnergySeries)
            {
                s = crossHairElement.Series.Tag as EnergySeries;
            }
            return EnergyChartUtils.FormatValue(value2, s);
        }
        /// <summary>
        /// Function that converts a value from Double to String while taking into account the Energy Units.
        /// In addition, this function takes the units from the SeriesBase of the series.
        /// </summary>
        /// <param name="crossHairElement"></param>
        /// <param name="value">The input value to be converted to the output string.</param>
        /// <returns>The formatted value</returns>
        protected static string FormatEnergyValue(CrosshairElement crossHairElement, double value)
        {
            SeriesBase s = null;
            if (crossHairElement.Series.Tag is SeriesBase)
            {
                s = crossHairElement.Series.Tag as SeriesBase;
            }
            // The units are read from s without a null check, so a series whose Tag is not a
            // SeriesBase throws here.
            return EnergyChartUtils.FormatEnergyValue(value, s.Units);
        }

        /// <summary>
        /// Function that adds a line graph (of type trend graph) to the existing diagram in the energy module
        /// </summary>
        /// <param name="trendSeries">A source containing the line graph data</param>
        /// <param name="diagram">The existing diagram the trendSeries is to be added to</param>
        /// <param name="trendMin">Min value used in optional setAxisY2DMinMax(), to customize the Y chart axis </param>
        protected void AddTrendSeries(EnergySeries trendSeries, XYDiagram2D diagram, double trendMin = Double.MaxValue)
        {
            // The chart series is created before the null check; on null input it is dropped and
            // nothing is added to the diagram.
            var trendPointSeries = new LineSeries2D();
            if (trendSeries == null || trendSeries.Values == null)
            {
                return;
            }
            if (diagram.AxisX == null)
            {
                diagram.AxisX = new AxisX2D();
            }
            trendPointSeries.AxisX = diagram.AxisX;
            trendPointSeries.DisplayName = trendSeries.Name;
            // ChartDisplayName always ends up as the name of the last series added.
            ChartDisplayName = trendSeries.Name;
            
            double max = 0;
            for (int i = 0; i < trendSeries.Values.Count; i++)
            {
                if (max < trendSeries.Values[i].Item1)
                {
                    max = trendSeries.Values[i].Item1;
                }
                if (trendMin > trendSeries.Values[i].Item1)
                {
                    trendMin = trendSeries.Values[i].Item1;
                }
                var p = new SeriesPoint(i, trendSeries.Values[i].Item1);
                // Each point's Tag holds the item's second value, and the X argument is the point
                // index, not a time.
                p.Tag = trendSeries.Values[i].Item2;
                trendPointSeries.Points.Add(p);
            }
            trendPointSeries.Tag = trendSeries;
            diagram.Series.Add(trendPointSeries);

            // The series must be in the diagram before the axis lookup, because a secondary axis
            // is bound to the chart series through XYDiagram2D.SetSeriesAxisY.
            var axis = FindOrCreateSeries(diagram, trendSeries, trendPointSeries);
            SetAxisY2DMinMax(axis, max, trendMin);

            axis.CustomLabels.Clear();
            // Labels run from the series max down toward 0, even when trendMin is negative,
            // because the minimum passed in is fixed at 0.
            var customLables = CalculateYXAxisLabels(trendSeries.SeriesUnits.Description(), trendSeries.SeriesUnits.Description(), 0, (float)max);

            axis.CustomLabels.AddRange(customLables);
        }

        /// <summary>
        ///  Function that adds a line graph (of type trend graph) to the existing diagram in the waveform module module
        /// </summary>
        /// <param name="trendSeries">A source containing the line graph data</param>
        /// <param name="diagram">The existing diagram the trendSeries is to be added to</param>
        /// <param name="trendMin">Min value used in optional setAxisY2DMinMax(), to customize the Y chart axis </param>
        protected void AddTrendSeries(SeriesBase trendSeries, XYDiagram2D diagram, double trendMin = Double.MaxValue)
        {
            var trendPointSeries = new LineSeries2D();
            if (trendSeries == null || trendSeries.Values == null)
            {
                return;
            }
            if (diagram.AxisX == null)
            {
                diagram.AxisX = new AxisX2D();
            }
            trendPointSeries.AxisX = diagram.AxisX;
            trendPointSeries.DisplayName = trendSeries.Name;
            ChartDisplayName = trendSeries.Name;
            

            double max = 0;
            // The time stamps are read for every point, so this overload expects a SeriesDateTime
            // with one time stamp per value; any other SeriesBase fails at the first point.
            SeriesDateTime s = trendSeries as SeriesDateTime;
            for (int i = 0; i < trendSeries.Values.Count; i++)
            {
                if (max < trendSeries.Values[i])
                {
                    max = trendSeries.Values[i];
                }
                if (trendMin > trendSeries.Values[i])
                {
                    trendMin = trendSeries.Values[i];
                }
                var p = new SeriesPoint(i, trendSeries.Values[i]);
                // Point tags hold the UTC time stamp converted to the configured local offset, for
                // display.
                p.Tag = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(s.TimeStamps[i]);
                trendPointSeries.Points.Add(p);
            }
            trendPointSeries.Tag = trendSeries;
            diagram.Series.Add(trendPointSeries);

            var axis = FindOrCreateSeries(diagram, trendSeries, trendPointSeries);
            SetAxisY2DMinMax(axis, max, trendMin);

            axis.CustomLabels.Clear();
            var customLables = CalculateYXAxisLabels(trendSeries.Units, trendSeries.Units, 0, (float)max);

            axis.CustomLabels.AddRange(customLables);
        }

        /// <summary>
        /// This function is called adds a line graph to a diagram comparing 2 different data sources,
        /// </summary>
        /// <param name="compareToTrendSeries">The compared chart</param>
        /// <param name="trendSeries">The regular chart</param>
        /// <param name="diagram"></param>
        /// <param name="trendMin"></param>
        protected void AddCompareToTrendSeries(SeriesBase compareToTrendSeries, SeriesBase trendSeries, XYDiagram2D diagram, double trendMin = Double.MaxValue)
        {
            var trendPointSeries = new LineSeries2D();
            // The compare-to series is skipped unless both series exist and have the same number
            // of values, because points are paired by index.
            if (compareToTrendSeries == null || compareToTrendSeries.Values == null
                || trendSeries == null || trendSeries.Values == null || compareToTrendSeries.Values.Count != trendSeries.Values.Count)
            {
                return;
            }
            trendPointSeries.DisplayName = compareToTrendSeries.Name;

            double max = 0;
            for (int i = 0; i < trendSeries.Values.Count; i++)
            {
                double valueCompareTo = compareToTrendSeries.Values[i];
                double value = trendSeries.Values[i];

                // The max and min cover both series so the shared axis fits the original line and
                // the compare-to line; e.g. values 4 and 7 at one index give max 7 and min 4 if no
                // other pair exceeds them.
                if (max < valueCompareTo || max < value)
                {
                    max = Math.Max(valueCompareTo, value);
                }
                if (trendMin > valueCompareTo || trendMin > value)
                {
                    trendMin = Math.Min(valueCompareTo, value);
                }
                var p = new SeriesPoint(i, valueCompareTo);
                // A Tag of true marks compare-to points; trend points instead carry time stamps or
                // item values in their Tag.
                p.Tag = true; // The point is part of the cmopared to line
                trendPointSeries.Points.Add(p);
            }
            trendPointSeries.Tag = compareToTrendSeries;

            // A dashed line of width 2 (dash 5, gap 3) marks the compare-to line.
            LineStyle lineStyle = new LineStyle(2)
            {
                DashStyle = new DashStyle(new List<double> { 5, 3 }, 0)
            };
            trendPointSeries.LineStyle = lineStyle;

            diagram.Series.Add(trendPointSeries);

            SolidColorBrush brush = null;

            // The compare-to line takes the palette color of the original series at its index in
            // the diagram. That series must already be in the diagram; if it is not found, IndexOf
            // returns -1 and the palette lookup does not get a valid index. The cast also throws
            // if any series Tag is not a SeriesBase.
            var originSeries = diagram.Series.FirstOrDefault(x => ReferenceEquals((SeriesBase)x.Tag, trendSeries));
            brush = new SolidColorBrush(AssociatedObject.Palette[diagram.Series.IndexOf(originSeries)]);
            

            trendPointSeries.Brush = brush;

            // The compare-to series uses the same units key as the original, so it normally goes
            // on the same Y axis.
            var axis = FindOrCreateSeries(diagram, compareToTrendSeries, trendPointSeries);
            SetAxisY2DMinMax(axis, max, trendMin);

            axis.CustomLabels.Clear();
            var customLables = CalculateYXAxisLabels(compareToTrendSeries.Units, compareToTrendSeries.Units, 0, (float)max);

            axis.CustomLabels.AddRange(customLables);
        }

        /// <summary>
        /// This function is called when comparing the compared chart and the regular chart. It works the same as AddCompareToTrendSeries.
        /// </summary>
        /// <param name="compareToTrendSeries"></param>
        /// <param name="trendSeries"></param>
        /// <param name="diagram"></param>
        /// <param name="trendMin"></param>
        protected void AddEnergyCompareToTrendSeries(SeriesBase compareToTrendSeries, SeriesBase trendSeries, XYDiagram2D diagram, double trendMin = Double.MaxValue)
        {
            var trendPointSeries = new LineSeries2D();
            if (compareToTrendSeries == null || compareToTrendSeries.Values == null
                || trendSeries == null || trendSeries.Values == null || compareToTrendSeries.Values.Count != trendSeries.Values.Count)
            {
                return;
            }
            trendPointSeries.DisplayName = compareToTrendSeries.Name;

            double max = 0;
            for (int i = 0; i < trendSeries.Values.Count; i++)
            {
                double valueCompareTo = compareToTrendSeries.Values[i];
                double value = trendSeries.Values[i];

                if (max < valueCompareTo || max < value)
                {
                    max = Math.Max(valueCompareTo, value);
                }
                if (trendMin > valueCompareTo || trendMin > value)
                {
                    trendMin = Math.Min(valueCompareTo, value);
                }
                var p = new SeriesPoint(i, valueCompareTo);
                p.Tag = true; // The point is part of the cmopared to line
                trendPointSeries.Points.Add(p);
            }
            trendPointSeries.Tag = compareToTrendSeries;
            LineStyle lineStyle = new LineStyle(2)
            {
                DashStyle = new DashStyle(new List<double> { 5, 3 }, 0)
            };
            trendPointSeries.LineStyle = lineStyle;

            diagram.Series.Add(trendPointSeries);

            SolidColorBrush brush = null;

            // The palette index follows series order, so the original must be added before its
            // compare-to line and must stay at the same position.
            var originSeries = diagram.Series.FirstOrDefault(x => ReferenceEquals((SeriesBase)x.Tag, trendSeries));
            brush = new SolidColorBrush(AssociatedObject.Palette[diagram.Series.IndexOf(originSeries)]);

            trendPointSeries.Brush = brush;

            var axis = FindOrCreateSeries(diagram, compareToTrendSeries, trendPointSeries);
            SetAxisY2DMinMax(axis, max, trendMin);

            axis.CustomLabels.Clear();
            var customLables = CalculateYXAxisLabels(compareToTrendSeries.Units, compareToTrendSeries.Units, 0, (float)max);

            axis.CustomLabels.AddRange(customLables);
        }

        /// <summary>
        /// Function that returns a XYDiagram2D axis. The input contains a XYDiagram2D and an energy series.
        /// The functions searches for an axis that corresponds with the units of the energy series. 
        /// If such axis was not found then a new axis is created and is returned as a result.
        /// If the axis was found but it is not visible then the function changes the axis state to visible.
        /// </summary>
        /// <param name="diagram">A XYDiagram2D containing a set of series</param>
        /// <param name="s">An energy series that contains values and units</param>
        /// <param name="barSeries">A line series that is to be colleted with its units and series</param>
        /// <returns>A XYDiagram2D axis</returns>
        protected AxisY2D FindOrCreateSeries(XYDiagram2D diagram, EnergySeries s, XYSeries2D barSeries)
        {
            AxisY2D seriesAxis = null;
            // Axes are keyed by units caption, so two series with different units but the same
            // caption share one axis.
            if (!_unitsToYAxisMap.TryGetValue(s.UnitsCaption, out seriesAxis))
            {
                // The first unit goes on the primary Y axis; the primary axis needs no
                // SetSeriesAxisY binding because unbound series use it by default.
                if (diagram.AxisY == null)
                {
                    seriesAxis = new AxisY2D();
                    seriesAxis.Label = new DevExpress.Xpf.Charts.AxisLabel();
                    seriesAxis.Label.TextPattern = "{V} " + s.UnitsCaption;
                    diagram.AxisY = seriesAxis;
                }
                else
                {
                    var newAxis = new SecondaryAxisY2D();
                    newAxis.Alignment = AxisAlignment.Near;
                    newAxis.Label = new DevExpress.Xpf.Charts.AxisLabel();
                    newAxis.Label.TextPattern = "{V} " + s.UnitsCaption;
                    diagram.SecondaryAxesY.Add(newAxis);

                    XYDiagram2D.SetSeriesAxisY(barSeries, newAxis);

                    seriesAxis = newAxis;
                }
                _unitsToYAxisMap[s.UnitsCaption] = seriesAxis;
            }
            else
            {
                // On reuse, only secondary axes need the explicit binding; a series on the primary
                // axis is left unbound.
                if (seriesAxis is SecondaryAxisY2D)
                {
                    var newAxis = seriesAxis as SecondaryAxisY2D;
                    XYDiagram2D.SetSeriesAxisY(barSeries, newAxis);
                }

                // An axis found in the map may have been hidden, so it is made visible again
                // whenever a series uses it.
                if (seriesAxis.Visible == false)
                {
                    seriesAxis.Visible = true;
                }
            }
            return seriesAxis;
        }

        /// <summary>
        /// Function that returns a XYDiagram2D axis. The input contains a XYDiagram2D and a series base.
        /// The functions searches for an axis that corresponds with the units of the series base. 
        /// If such axis was not found then a new axis is created and is returned as a result.
        /// If the axis was found but it is not visible then the function changes the axis state to visible.
        /// </summary>
        /// <param name="diagram">A XYDiagram2D containing a set of series</param>
        /// <param name="s">A series base that contains the series values and units</param>
        /// <param name="barSeries">A line series that is to be colleted with its units and series</param>
        /// <returns>A XYDiagram2D axis</returns>
        protected AxisY2D FindOrCreateSeries(XYDiagram2D diagram, SeriesBase s, XYSeries2D barSeries)
        {
            AxisY2D seriesAxis = null;
            // Same rule as the EnergySeries overload, keyed by the raw Units string.
            if (!_unitsToYAxisMap.TryGetValue(s.Units, out seriesAxis))
            {
                if (diagram.AxisY == null)
                {
                    seriesAxis = new AxisY2D();
                    seriesAxis.Label = new DevExpress.Xpf.Charts.AxisLabel();
                    seriesAxis.Label.TextPattern = "{V} " + s.Units;
                    diagram.AxisY = seriesAxis;
                }
                else
                {
                    var newAxis = new SecondaryAxisY2D();
                    newAxis.Alignment = AxisAlignment.Near;
                    newAxis.Label = new DevExpress.Xpf.Charts.AxisLabel();
                    newAxis.Label.TextPattern = "{V} " + s.Units;
                    diagram.SecondaryAxesY.Add(newAxis);

                    XYDiagram2D.SetSeriesAxisY(barSeries, newAxis);

                    seriesAxis = newAxis;
                }

                _unitsToYAxisMap[s.Units] = seriesAxis;
            }
            else
            {
                if (seriesAxis is SecondaryAxisY2D)
                {
                    var newAxis = seriesAxis as SecondaryAxisY2D;
                    XYDiagram2D.SetSeriesAxisY(barSeries, newAxis);
                }

                if (seriesAxis.Visible == false)
                {
                    seriesAxis.Visible = true;
                }
            }
            return seriesAxis;
        }

        /// <summary>
        /// Function that updates the min and max of the y axis in the chart, so its suitable to display the values of the focused waveform
        /// </summary>
        /// <param name="axisY2D">The axis to be customized </param>
        /// <param name="maxP">The max value that will be displayed in the axis </param>
        /// <param name="min">The min value that will be displayed in the axis </param>
        protected void SetAxisY2DMinMax(AxisY2D axisY2D, double maxP, double min = Double.MaxValue)
        {
            if (axisY2D.WholeRange == null)
            {
                axisY2D.WholeRange = new Range();
            }
            if (axisY2D.VisualRange == null)
            {
                axisY2D.VisualRange = new Range();
            }

            bool isScaleChanged = false;
            // The range is left alone when both bounds are unset sentinels or NaN, or when min is
            // still the callers' default of Double.MaxValue.
            if ((maxP != Double.MaxValue && !Double.IsNaN(maxP) || min != Double.MinValue && !Double.IsNaN(min)) && min != Double.MaxValue)
            {
                double max;
                // The axis range only grows: it is reset when the new max is above the current max
                // or the new min is below the current min. It is then set to the union of the
                // current range and (min, maxP).
                if (axisY2D.WholeRange.MaxValue != null)
                {
                    max = (double)axisY2D.WholeRange.MaxValue;
                    if (maxP > max)
                    {
                        max = maxP;
                        isScaleChanged = true;
                    }
                    if (min < (double)axisY2D.WholeRange.MinValue)
                    {
                        isScaleChanged = true;
                    }
                    min = Math.Min(min, (double)axisY2D.WholeRange.MinValue);
                }
                else
                {
                    max = maxP;
                    isScaleChanged = true;
                }
                if (isScaleChanged)
                {
                    axisY2D.WholeRange.SetMinMaxValues(min, max);
                    axisY2D.VisualRange.SetMinMaxValues(min, max);
                }

                // Fixed side margin of 1% of the largest magnitude seen, e.g. max 250 gives 2.5. A
                // max of 0 gives no margin.
                var sideMaring = Math.Abs(max) * 0.01;
                axisY2D.WholeRange.AutoSideMargins = false;
                axisY2D.WholeRange.SideMarginsValue = sideMaring;

                axisY2D.VisualRange.AutoSideMargins = false;
                axisY2D.VisualRange.SideMarginsValue = sideMaring;
            }
        }

        /// <summary>
        /// Calculates the list of custom labels to be shown on an axis
        /// </summary>
        /// <param name="units">Units of the values, used to choose the decimal places</param>
        /// <param name="unitCaption">Units caption used as the label text pattern</param>
        /// <param name="min">Minimal step value</param>
        /// <param name="max">Maximal step value</param>
        /// <param name="manualStep">Step value to be used by UI</param>
        protected List<CustomAxisLabel> CalculateYXAxisLabels(string units, string unitCaption, float min, float max, float? manualStep = null)
        {                   
            var textPattern = unitCaption;
            var customLables = new List<CustomAxisLabel>();
            float step;
            if (manualStep != null)
            {
                step = manualStep.Value;
            }
            else
            {
                // Aim for about 8 labels between min and max when no step is given.
                step = CommonChartUtils.CalculateStep(min, max, 8);
            }
            // Labels start at the rounded step point at or above max, then count down by step
            // while above min, so min itself is never labelled. For example, if the step is 25 and
            // max is 90, the first label should be 100, followed by 75, 50 and 25.
            var firstPoint = CommonChartUtils.FindFirstRoundedPoint(max, step);
            if (firstPoint < max)
            {
                firstPoint = firstPoint + step;
            }
            float current = firstPoint;
            // Percent units use the percentage decimal-places setting, and all other units use the
            // general numbers setting.
            var decimalPlaces = units == UnitsEnum.STD_PERCENT.Description() ? LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces : LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;
            // If max equals min the step would be zero and the loop would not end, so a single
            // label is placed at max.
            if (Math.Abs((double)max - min) > 0)
            {
                for (double k = current; k > min; k -= step)
                {
                    var caption = NumericFormatUtils.Format(k, textPattern, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), decimalPlaces, default(double?), true);
                    var label = new CustomAxisLabel(k, caption);
                    customLables.Add(label);
                }
            }
            else
            {
                var caption = NumericFormatUtils.Format(max, textPattern, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), decimalPlaces, default(double?), true);
                var label = new CustomAxisLabel((double)max, caption);
                customLables.Add(label);
            }
            return customLables;
        }

        /// <summary>
        /// Sets the chart measurement units depending on the resolution
        /// </summary>
        /// <param name="resolution">resolution</param>
        /// <returns></returns>
        protected DateTimeMeasureUnit SetMeasurementUnits(Resolution resolution)
        {
            // Day-type ranges use hours, week and month ranges use days, and year ranges use
            // months; anything else falls back to days. Keep this in step with SetGridAlignmant.
            switch (resolution)
            {
                case Resolution.Day:
                case Resolution.Today:
                case Resolution.Yesterday:
                case Resolution.PreviousDay:
                case Resolution.SameDayLastWeek:
                case Resolution.SameDayLastYear:
                case Resolution.SameDayOfWeekLastYear:
                    return DateTimeMeasureUnit.Hour;

                case Resolution.Week: //Days
                case Resolution.Last7Days:
                case Resolution.ThisWeek:
                case Resolution.LastWeek:
                    return DateTimeMeasureUnit.Day;

                case Resolution.Month: //Days
                case Resolution.Last30Days:
                case Resolution.ThisMonth:
                case Resolution.LastMonth:
                    return DateTimeMeasureUnit.Day;

                case Resolution.Year: //Months
                case Resolution.Last12Month:
                case Resolution.ThisYear:
                case Resolution.LastYear:
                    return DateTimeMeasureUnit.Month;
                default:
                    return DateTimeMeasureUnit.Day;

            }
        }

        /// <summary>
        /// Sets the chart gridAlignmant depending on the resolution
        /// </summary>
        /// <param name="resolution">resolution</param>
        /// <returns></returns>
        protected DateTimeGridAlignment SetGridAlignmant(Resolution resolution)
        {
            // Must use the same grouping as SetMeasurementUnits, so that grid lines line up with
            // the measure unit.
            switch (resolution)
            {
                case Resolution.Day:
                case Resolution.Today:
                case Resolution.Yesterday:
                case Resolution.PreviousDay:
                case Resolution.SameDayLastWeek:
                case Resolution.SameDayLastYear:
                case Resolution.SameDayOfWeekLastYear:
                    return  DateTimeGridAlignment.Hour;

                case Resolution.Week: //Days
                case Resolution.Last7Days:
                case Resolution.ThisWeek:
                case Resolution.LastWeek:
                    return   DateTimeGridAlignment.Day;

                case Resolution.Month: //Days
                case Resolution.Last30Days:
                case Resolution.ThisMonth:
                case Resolution.LastMonth:
                    return DateTimeGridAlignment.Day;

                case Resolution.Year: //Months
                case Resolution.Last12Month:
                case Resolution.ThisYear:
                case Resolution.LastYear:
                    return DateTimeGridAlignment.Month;
                default:
                    return DateTimeGridAlignment.Day;
            }
        }
       
        #region IWidgetLayoutProvider + IChartLayoutProvider + IImageProvider

        /// <summary>
        /// The energy charts give no additional data to the export.
        /// </summary>
        public System.Threading.Tasks.Task<object> GetAdditionalData(ExportAdditionalDataType additionalDataType)
        {
            return System.Threading.Tasks.Task.FromResult<object>(null);
        }

        /// <summary>
        /// This function creates a stream representation of the widget
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="imageNumber"></param>
        public void GetImage(Stream stream, int? width = null, int? height = null, int? imageNumber = null)
        {
            // Rendering touches WPF elements, so it is marshalled onto the behavior's dispatcher
            // thread; Invoke blocks until the PNG has been written to the stream. The imageNumber
            // argument is not passed on.
            Dispatcher.Invoke(new Action<Stream, int?, int?>(RenderChartToImage), DispatcherPriority.Background, stream, width, height);
        }

        /// <summary>
        /// This function converts the chart to an image, with a resolution that matches a high DPI screen.
        /// </summary>
        /// <param name="stream">The stream to whjch the conversion is saved</param>
        /// <param name="width">The chart's width</param>
        /// <param name="height">The chart's height</param>
        protected void RenderChartToImage(Stream stream, int? width = null, int? height = null)
        {
            // A null, zero or negative width or height falls back to the export size from the
            // investigation settings.
            var w = width.HasValue && width.Value > 0 ? width.Value : FENROBEXClientWorkspace.Instance.InvestigationSettings.ExportImageWidthInPx;
            var h = height.HasValue && height.Value > 0 ? height.Value : FENROBEXClientWorkspace.Instance.InvestigationSettings.ExportImageHeightInPx;

            // These defaults are only overwritten when the chart sits directly in a Grid; the
            // finally block restores only that Grid, so without a Grid parent nothing is resized
            // or restored.
            double originalWidth = w;
            double originalHeight = h;

            Grid grid = null;
            try
            {
                ChartControl chartControl = AssociatedObject;
                grid = chartControl.Parent as Grid;
                if (grid != null)
                {
                    originalWidth = grid.Width;
                    originalHeight = grid.Height;

                    // The parent Grid is resized to the export size and laid out before rendering
                    // so the chart draws at that size; the finally block puts back the saved size
                    // even if rendering or encoding throws.
                    grid.Width = w;
                    grid.Height = h;
                    grid.UpdateLayout();
                }
                // Export size is scaled by DEFAULT_DPI_RATIO so the bitmap has 300 DPI density;
                // e.g. an 800x600 request becomes 2500 pixels wide and 1875 - 46 + 50 = 1879
                // pixels high (EXPORT_GRID_HEIGHT_MARGIN is (int)(15 * 3.125) = 46).
                w = (int)(w * DEFAULT_DPI_RATIO);
                h = (int)(h * DEFAULT_DPI_RATIO) - EXPORT_GRID_HEIGHT_MARGIN;

                h = h + 50;

                // The bitmap is 300 DPI rather than the 96 DPI of WPF device-independent units, so
                // the same layout is drawn at 3.125 times the pixel density.
                RenderTargetBitmap bmp = new RenderTargetBitmap(w, h, DEFAULT_DPI, DEFAULT_DPI, PixelFormats.Pbgra32);
                bmp.Render(chartControl);
                PngBitmapEncoder enc = new PngBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(bmp));
                // Errors are logged, not rethrown, so a failed export can leave the stream empty
                // or partly written without the caller being told.
                enc.Save(stream);
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
            finally
            {

                if (grid != null)
                {
                    grid.Width = originalWidth;
                    grid.Height = originalHeight;
                    grid.UpdateLayout();
                }
            }
        }

        /// <summary>
        /// This function collect the context menu items that are appears in the chart's panel
        /// </summary>
        public ObservableCollection<BaseMenuItemViewModel> ToolsPanelMenuItems
        {
            get { return _toolsPanelMenuItems; }
        }

        /// <summary>
        /// This function returns the chart data source of the chart
        /// </summary>
        public ChartDataSourceBase ChartDataSource
        {
            get
            {
                // This returns the stored data source, which is null until a derived behavior sets
                // _chartDataSource.
                return CreateChartDataSource();
            }
        }

        /// <summary>
        /// This function returns the chart data source for the chart
        /// </summary>
        /// <returns>ChartDataSourceBase - chart data source</returns>
        private ChartDataSourceBase CreateChartDataSource()
        {
            return _chartDataSource;
        }
        /// <summary>
        /// This function collect the Resolution of the widget
        /// </summary>
        /// <returns></returns>
        public virtual string GetResolution()
        {
            // iw is set outside this class; these getters throw if it is still null.
            if (iw.WidgetData.Item2 != null && iw.WidgetData.Item2.ResolutionObject != null)
            {
                return iw.WidgetData.Item2.ResolutionObject.Resolution.Description();
            }
            return string.Empty;
        }
        /// <summary>
        /// This function collect the SubResolution of the widget
        /// </summary>
        /// <returns></returns>
        public virtual string GetSubResolution()
        {
            // In compare mode the sub-resolution slot reports the compare-to resolution, and
            // GetCompareResolution reports the sub-resolution, so the two trade places.
            if (iw.WidgetData.Item2 != null && iw.WidgetData.Item2.ResolutionObject != null && iw.WidgetData.Item2.ResolutionObject.CompareTo)
            {
                return iw.WidgetData.Item2.ResolutionObject.CompareToResolution.Description();
            }
            else if (iw.WidgetData.Item2 != null && iw.WidgetData.Item2.ResolutionObject != null)
            {
                return iw.WidgetData.Item2.ResolutionObject.SubResolution.Description();
            }
            return string.Empty;
        }
        /// <summary>
        /// This function collect the CompareResolution of the widget
        /// </summary>
        /// <returns></returns>
        public virtual string GetCompareResolution()
        {
            if (iw.WidgetData.Item2 != null && iw.WidgetData.Item2.ResolutionObject != null && iw.WidgetData.Item2.ResolutionObject.CompareTo)
            {
                return iw.WidgetData.Item2.ResolutionObject.SubResolution.Description();
            }
            return string.Empty;
        }
        /// <summary>
        /// This function collect the CompareOffset of the widget
        /// </summary>
        /// <returns></returns>
        public virtual PQZTimeSpan GetCompareOffset()
        {
            if (iw.WidgetData.Item2 != null && iw.WidgetData.Item2.ResolutionObject != null && iw.WidgetData.Item2.ResolutionObject.CompareTo)
            {
                return iw.WidgetData.Item2.CompareOffset;
            }
            // When compare mode is off, the offset is zero.
            return PQZTimeSpan.Zero;
        }
        /// <summary>
        /// This function determines the ChartDisplayMode (which is view mode)
        /// </summary>
        public ChartDisplayMode ChartDisplayMode
        {
            get { return ChartDisplayMode.View; }
        }
        /// <summary>
        /// The function defines and builds the chart panel for the selection of the Energy Widget
        /// </summary>
        private void CreateChartPanel()
        {
            // The panel is built from the view model in the chart's Tag. This local shadows the iw
            // field and does not assign it.
            var iw = AssociatedObject.Tag as CustomWidgetBaseViewModel;
            ToolsMenuUtils.CreateChartToolsPanel(AssociatedObject, ref _toolsPanelMenuItems, iw, this);
        }
        #endregion
    }
}
