/*
 * Builds and refreshes a DevExpress 2D XY bar chart from the consumption data source stored in the
 * chart's Tag, and rewrites the crosshair labels for its points. On load, the behavior takes that
 * data source and subscribes to its change event. Each change rebuilds the diagram on the
 * dispatcher through one of two BuildBarSeries overloads, picked by whether comparison series are
 * present. The builders turn each data series into bars styled by its unit, size the Y axes from
 * per-index totals or maxima, and add trend series and X-axis date labels. The crosshair handler
 * then reads the timestamps the builders stored in point tags; _dataSource must be set by Loaded
 * before either handler runs.
 */
using TelroLor;
using DevExpress.Xpf.Charts;
using FENROBEX.Client.EnergyModule.Data;
using FENROBEX.Client.EnergyModule.Data.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using FENROBEX.Data.EnergyModule;
using FENROBEX.Data.Common.Units;
using FENROBEX.Translator;

namespace FENROBEX.Client.EnergyModule.Behaviors
{
    /// <summary>
    /// Consumption chart behavior
    /// </summary>
    public class ConsumptionChartBehavior : BaseChartBahavior
    {
        /// <summary>
        /// Control context(view model)
        /// </summary>
        private EnergyModule.Data.ConsumptionDataSource _dataSource;

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public ConsumptionChartBehavior()
        {

        }

        #endregion

        #region Override methods

        /// <summary>
        /// Subscribe to chart context changes
        /// </summary>
        protected override void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            // The base handler runs first, so the base part of the behavior is ready before this
            // class reads the Tag and subscribes.
            base.AssociatedObject_Loaded(sender, e);
            // If the Tag does not hold a ConsumptionDataSource, _dataSource stays null and no
            // subscription is made, so the chart is never built by this behavior.
            _dataSource = AssociatedObject.Tag as EnergyModule.Data.ConsumptionDataSource;
            if (_dataSource != null)
            {
                // Removing the handler before adding it keeps exactly one subscription when Loaded
                // fires more than once, for example when the chart is reloaded into the visual
                // tree.
                _dataSource.DataSourceChanged -= DataSourceChanged;
                _dataSource.DataSourceChanged += DataSourceChanged;
            }
            
        }

        /// <summary>
        /// Rewrites crosshair text in one of two ways: one for a group with more than one element
        /// (several series at one argument) and one for a group with exactly one element. Any
        /// exception is logged and swallowed, so the crosshair is still drawn with whatever text it
        /// already has.
        /// </summary>
        protected override void AssociatedObject_CustomDrawCrosshair(object sender, DevExpress.Xpf.Charts.CustomDrawCrosshairEventArgs e)
        {
            try
            {
                if (e.CrosshairElementGroups != null && e.CrosshairElementGroups.Count > 0
                    && e.CrosshairElementGroups[0].CrosshairElements != null && e.CrosshairElementGroups[0].CrosshairElements.Count > 1)
                {
                    var group = e.CrosshairElementGroups[0];
                    var element = group.CrosshairElements[0];
                    // date stays empty unless some visible point carries a PQZDateTime tag; it is
                    // written into the group header after the loop.
                    string date = string.Empty;
                    foreach (var crosshairElement in group.CrosshairElements)
                    {
                        // Zero-valued stacked bar segments are hidden, so the crosshair lists only
                        // the series that contribute to the bar at this argument.
                        if (crosshairElement.SeriesPoint.Value == 0 && crosshairElement.Series is BarStackedSeries2D)
                        {
                            crosshairElement.Visible = false;
                        }
                        else
                        {
                            var text = FormatEnergyValue(crosshairElement, crosshairElement.SeriesPoint.Value);

                            if (crosshairElement.SeriesPoint.Tag != null)
                            {
                                // A bool tag of true means the point argument is parsed as an
                                // index into the timestamps of the SeriesDateTime held in the
                                // series Tag; a false tag leaves the label text unchanged.
                                if (crosshairElement.SeriesPoint.Tag is bool)
                                {
                                    if ((bool)crosshairElement.SeriesPoint.Tag)
                                    {
                                        string dateFormat = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.CrosshairTimeFormat, true);
                                        var series = crosshairElement.Series.Tag as SeriesDateTime;
                                        var time = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(series.TimeStamps[int.Parse(crosshairElement.SeriesPoint.Argument)]);
                                        // The label reads "name : value - time", with the time
                                        // converted from UTC and formatted in the crosshair time
                                        // format, e.g. "Trend : 12 kWh - 14:00".
                                        crosshairElement.LabelElement.Text = crosshairElement.Series.DisplayName + " : " + text + " - " + time.ToString(dateFormat);
                                        crosshairElement.LabelElement.MarkerFill.Opacity = 0.5;
                                    }
                                    
                                }
                                else if (crosshairElement.SeriesPoint.Tag is PQZDateTime)
                                {
                                    // The date format follows the current resolution, the same
                                    // format used for the X-axis labels.
                                    string dateFormat = Utils.EnergyChartUtils.GetDateTimeFormat(_dataSource.ResolutionObject);
                                    date = ((PQZDateTime)crosshairElement.SeriesPoint.Tag).ToString(dateFormat);
                                    crosshairElement.LabelElement.Text = crosshairElement.Series.DisplayName + " : " + text;
                                }
                            }
                            else
                            {
                                crosshairElement.LabelElement.Text = crosshairElement.Series.DisplayName + " : " + text;
                            }
                        }
                        
                    }
                    // The header is replaced only if it already has text; when no point carried a
                    // PQZDateTime tag, the replacement is the empty string.
                    if (!string.IsNullOrEmpty(group.HeaderElement.Text))
                    {
                        group.HeaderElement.Text = date;
                    }
                    
                }
                else if (e.CrosshairElementGroups != null && e.CrosshairElementGroups.Count > 0
                    && e.CrosshairElementGroups[0].CrosshairElements != null && e.CrosshairElementGroups[0].CrosshairElements.Count > 0)
                {
                    var element = e.CrosshairElementGroups[0].CrosshairElements[0];
                    var text = FormatEnergyValue(element, element.SeriesPoint.Value);
                    element.LabelElement.Text = element.Series.DisplayName + " : " + text;

                    string dateFormat = Utils.EnergyChartUtils.GetDateTimeFormat(_dataSource.ResolutionObject);
                    // The tag is cast directly, so a point without a PQZDateTime tag raises an
                    // exception here. That exception is logged by the catch below, and the header
                    // keeps its previous text.
                    var time = (PQZDateTime)element.SeriesPoint.Tag;
                    e.CrosshairElementGroups[0].HeaderElement.Text = time.ToString(dateFormat);
                    // For a range area the label becomes "name : value1 value2", with both values
                    // formatted the same way.
                    if (element.Series is RangeAreaSeries2D)
                    {
                        var y2 = RangeAreaSeries2D.GetValue2(element.SeriesPoint);
                        var secondValueText = FormatEnergyValue(element, y2);
                        var labelElement = element.LabelElement;
                        labelElement.Text = labelElement.Text + " " + secondValueText;
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }


        #endregion

        #region Methods

        /// <summary>
        /// Context changes to build new diagram
        /// </summary>
        private void DataSourceChanged(object sender, EventArgs e)
        {
            // Invoke is synchronous: the code that raised the change waits until the diagram has
            // been rebuilt on the UI thread.
            Dispatcher.Invoke(() =>
            {
                try
                {
                    XYDiagram2D diagram;
                    // The first build creates the diagram with 5 units of right padding. Later
                    // builds reuse it and clear its series, secondary Y axes and primary Y axis,
                    // so nothing from the previous data remains.
                    if (AssociatedObject.Diagram == null)
                    {
                        AssociatedObject.Padding = new Thickness(0, 0, 5, 0);
                        diagram = new XYDiagram2D();
                        AssociatedObject.Diagram = diagram;
                    }
                    else
                    {
                        // If the existing diagram is not an XYDiagram2D, diagram is null and the
                        // Clear call throws; the exception is logged and the chart is left as it
                        // was.
                        diagram = AssociatedObject.Diagram as XYDiagram2D;
                        diagram.Series.Clear();
                        diagram.SecondaryAxesY.Clear();
                        diagram.AxisY = null;
                    }
                    // Clearing the unit-to-axis map here keeps the axis label loops in the
                    // builders from seeing entries left by the previous build.
                    _unitsToYAxisMap.Clear();
                    // With no series, the diagram stays empty after the reset above.
                    if (_dataSource.Series != null)
                    {
                        // Compare mode uses the comparison overload only when comparison series
                        // exist; otherwise it falls back to the plain build.
                        if (_dataSource.ResolutionObject.CompareTo)
                        {
                            if(_dataSource.CompareToSeries != null)
                            {
                                BuildBarSeries(_dataSource.Series, _dataSource.CompareToSeries, _dataSource.Trend, _dataSource.CompareToTrend, diagram);
                            }
                            else
                            {
                                BuildBarSeries(_dataSource.Series, _dataSource.Trend, diagram);
                            }
                            
                        }
                        else
                        {
                            BuildBarSeries(_dataSource.Series, _dataSource.Trend, diagram);
                        }
                    }
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex);
                }
            });
        }

        /// <summary>
        /// Create new chart diagram series
        /// </summary>
        /// <param name="barSeries"></param>
        /// <param name="trendSeries"></param>
        /// <param name="diagram"></param>
        private void BuildBarSeries(IEnumerable<SeriesBase> barSeries, SeriesBase trendSeries, XYDiagram2D diagram)
        {
            // yValues holds one entry per point index: the sum across series, or the maximum once
            // a Hz series has been seen. Its largest entry becomes the Y-axis maximum; e.g. wh
            // series [1,2] and [3,4] give [4,6], so the maximum is 6.
            List<double> yValues = new List<double>();
            // minValue starts at 0 and only moves down, so the Y axis always includes zero; e.g.
            // values down to -3 give -3, and all-positive values give 0.
            double minValue = 0;
            var isXunit = false;
            var converter = new BrushConverter();

            var yAxisLabelMap = new Dictionary<string, string>();

            // yValues is sized from the first series only, and j walks each series' values, so
            // every series is expected to have no more values than the first.
            if (barSeries != null && barSeries.Count() > 0)
            {
                for (int i = 0; i < barSeries.First().Values.Count(); i++)
                {
                    if (isXunit==true)
                    {
                        yValues.Add(double.MinValue);
                    }
                    else
                    {
                        yValues.Add(0);
                    }
                }
            }

            if (diagram.AxisX == null)
            {
                diagram.AxisX = new AxisX2D() ;
            }


            foreach (var series in barSeries)
            {
                var serDateTime = series as SeriesDateTime;
                XYSeries2D serie = null;

                // A Hz series is drawn side by side, and from this series on isXunit makes the
                // per-index aggregate a maximum instead of a sum.
                if (series.Units == EnumHelper.Description(UnitsEnum.Hz))
                {
                    serie = new BarSideBySideSeries2D();
                    isXunit = true;
                    yAxisLabelMap[series.Units] = series.Units;
                }
                else if (series.Units == EnumHelper.Description(UnitsEnum.wh))
                {
                    // wh series are stacked when every series shares the first series' unit, and
                    // drawn side by side when units are mixed.
                    if (barSeries.All(x => x.Units == barSeries.First().Units))
                    {
                        serie = new BarStackedSeries2D();
                    }
                    else
                    {
                        serie = new BarSideBySideSeries2D();
                    }

                    yAxisLabelMap[series.Units] = series.Units;
                }
                else
                {
                    serie = new BarStackedSeries2D();
                    yAxisLabelMap[series.Units] = series.Units;
                    series.Units = series.Units;
                }

                // All bar series share the diagram's single X axis.
                serie.AxisX = diagram.AxisX;
                serie.DisplayName = series.Name;
                int j = 0;
                for (int i = 0; i < series.Values.Count; i++)
                {
                    if (minValue > series.Values[i])
                    {
                        minValue = series.Values[i];
                    }

                    if (isXunit == true)
                    {
                        if (yValues[j] < series.Values[i])
                        {
                            yValues[j] = series.Values[i];
                        }
                    }
                    else
                    {

                        yValues[j] = yValues[j] + series.Values[i];
                    }
                    
                    // The argument is the index i, not a time. The converted timestamp goes into
                    // the Tag for the crosshair, and the X-axis text comes from the trend series'
                    // labels below.
                    var point = new SeriesPoint(i, series.Values[i]);
                    
                    // A point gets a time tag only if its series has a timestamp at that index;
                    // points without one show no date in the crosshair.
                    if (serDateTime.TimeStamps.Count > i)
                    {
                        point.Tag = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(serDateTime.TimeStamps[i]);
                    }
                    serie.Points.Add(point);
                    j++;
                }

                // The source series is kept in the Tag so that later code can get back to its
                // data.
                serie.Tag = series;
                // The colour string goes through WPF BrushConverter (e.g. "#FF8800" or a named
                // colour). A result that is not a SolidColorBrush leaves a null brush.
                if (!string.IsNullOrEmpty(series.Color))
                {
                    var brush = converter.ConvertFromString(series.Color) as SolidColorBrush;
                    serie.Brush = brush;
                }

                diagram.Series.Add(serie);
                // The base helper runs after the series has been added, so it receives a series
                // that is already part of the diagram.
                FindOrCreateSeries(diagram, series, serie);
            }

            // Every Y axis gets the same range, from minValue to the largest per-index total, e.g.
            // -3 to 6 for the sums shown above.
            foreach (var axisYKeyValuePair in _unitsToYAxisMap)
            {
                SetAxisY2DMinMax(axisYKeyValuePair.Value, yValues.Max(), minValue);
                axisYKeyValuePair.Value.CustomLabels.Clear();
                var customLabels = new List<CustomAxisLabel>();
                if (isXunit == true)
                {
                    // For Hz data the step is computed for 8 divisions over the range and rounded
                    // to 7 decimals; labels then run from minValue in that step up to the maximum.
                    var step = Math.Round(CommonChartUtils.CalculateStep((float)minValue, (float)yValues.Max(), 8), 7);//use cal step for this case
                    EnergyModule.Data.Chart.ChartUtils.CreateCapIndLabels(minValue, step, yValues.Max(), customLabels);
                }
                else
                {
                    // The label text is the unit key itself; for wh it is read through
                    // yAxisLabelMap, which maps each unit to itself.
                    var yAxisLableStr = (axisYKeyValuePair.Key == EnumHelper.Description(UnitsEnum.wh)) ? yAxisLabelMap[axisYKeyValuePair.Key] : axisYKeyValuePair.Key;
                    customLabels = CalculateYXAxisLabels(axisYKeyValuePair.Key,yAxisLableStr, (float)minValue, (float)yValues.Max());
                }


                axisYKeyValuePair.Value.CustomLabels.AddRange(customLabels);
            }

            // The trend series is added after the bar axes and their labels have been set.
            AddTrendSeries(trendSeries, diagram, double.MaxValue);


            if (diagram.AxisX == null)
            {
                diagram.AxisX = new AxisX2D();
            }

            // X labels are placed at each trend point index, matching the bar point arguments.
            // Each timestamp is converted from UTC and formatted for the current resolution, so
            // the trend series needs a timestamp for every value.
            if (trendSeries != null && trendSeries.Values.Count > 0)
            {
                diagram.AxisX.CustomLabels.Clear();
                var customLabels = new List<CustomAxisLabel>();
                var trendSeriesDateTime = (trendSeries as SeriesDateTime);
                for (int i = 0; i < trendSeries.Values.Count; i++)
                {
                    string dateFormat = Utils.EnergyChartUtils.GetDateTimeFormat(_dataSource.ResolutionObject);
                    var time = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(trendSeriesDateTime.TimeStamps[i]);
                    CustomAxisLabel label = new CustomAxisLabel(i, time.ToString(dateFormat));
                    customLabels.Add(label);
                }

                diagram.AxisX.CustomLabels.AddRange(customLabels);
            }
        }

        /// <summary>
        /// Same as the plain build, except that main bars go in stack group 1 and comparison bars
        /// in stack group 2. This puts two stacks side by side at each index, and comparison bars
        /// reuse the matching main series' colour.
        /// </summary>
        private void BuildBarSeries(IEnumerable<SeriesBase> barSeries, IEnumerable<SeriesBase> compareToBarSeries, SeriesBase trendSeries, SeriesBase compareToTrendSeries, XYDiagram2D diagram)
        {
            List<double> yValues = new List<double>();
            // compareYValues holds the per-index sums of the comparison series; the Y maximum is
            // the larger of their peak and the main series' peak.
            List<double> compareYValues = new List<double>();
            double minValue = 0;
            var isXunit = false;
            var converter = new BrushConverter();
            var yAxisLabelMap = new Dictionary<string, string>();

            var barSeriesList = barSeries.ToList();
            var compareToBarseriesList = compareToBarSeries?.ToList();
            if (barSeries != null && barSeries.Count() > 0)
            {
                for (int i = 0; i < barSeries.First().Values.Count(); i++)
                {
                    if (isXunit == true)
                    {
                        yValues.Add(double.MinValue);
                        compareYValues.Add(double.MinValue);

                    }
                    else
                    {
                        yValues.Add(0);
                        compareYValues.Add(0);
                    }
                }
            }

            // Display name to brush, so a comparison series with no colour of its own takes the
            // colour of the main series with the same name.
            var colors = new Dictionary<string, SolidColorBrush>();

            // Unlike the plain build, minValue starts at the smallest main value and can stay
            // above zero, e.g. series [5,8] and [6,9] give 5. Min on a series with no values
            // throws, and the exception is logged by the caller.
            minValue = barSeriesList.Min(x => x.Values.Min());
            for (var s = 0; s < barSeriesList.Count; s++)
            {
                var series = barSeriesList[s];
                XYSeries2D serie = null;
                if (series.Units == EnumHelper.Description(UnitsEnum.Hz))
                {
                    serie = new BarSideBySideSeries2D();
                    isXunit = true;
                    yAxisLabelMap[series.Units] = series.Units;
                }
                else if (series.Units == EnumHelper.Description(UnitsEnum.wh))
                {
                    if (barSeries.All(x => x.Units == barSeries.First().Units))
                    {
                        // Stack group 1 gathers all main series into one stack per index; the
                        // comparison stack in group 2 stands next to it.
                        serie = new BarSideBySideStackedSeries2D();
                        (((serie as BarSideBySideStackedSeries2D))).StackedGroup = 1;
                    }
                    else
                    {
                        serie = new BarSideBySideSeries2D();
                    }

                    yAxisLabelMap[series.Units] = series.Units;
                }
                else
                {
                    serie = new BarSideBySideStackedSeries2D();
                    (((serie as BarSideBySideStackedSeries2D))).StackedGroup = 1;
                    yAxisLabelMap[series.Units] = series.Units;
                }

                serie.DisplayName = series.Name;
                int j = 0;
                for (int i = 0; i < series.Values.Count; i++)
                {
                    var currSerieValue = series.Values[i];

                    minValue = Math.Min(currSerieValue, minValue);

                    if (isXunit == true)
                    {
                        if (yValues[j] < currSerieValue)
                        {
                            yValues[j] = currSerieValue;
                        }
                    }
                    else
                    {
                        yValues[j] = yValues[j] + currSerieValue;
                    }

                    var point = new SeriesPoint(i, currSerieValue);
                    var serDateTime = series as SeriesDateTime;
                    // Only main series points get a time tag; comparison points carry none.
                    if (serDateTime.TimeStamps.Count > i)
                    {
                        point.Tag = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(serDateTime.TimeStamps[i]);
                    }

                    serie.Points.Add(point);
                    j++;
                }

                serie.Tag = series;
                SolidColorBrush brush = null;
                if (!string.IsNullOrEmpty(series.Color))
                {
                    brush = converter.ConvertFromString(series.Color) as SolidColorBrush;
                    serie.Brush = brush;
                }

                diagram.Series.Add(serie);

                // With no explicit colour, the brush is taken from the chart palette at this
                // series' position in the diagram, so that the comparison series can match it by
                // name.
                if (brush == null)
                {
                    brush = new SolidColorBrush(AssociatedObject.Palette[diagram.Series.IndexOf(serie)]);
                }
                colors[serie.DisplayName] = brush;

                FindOrCreateSeries(diagram, series, serie);
            }

            // The loop runs once per main series and takes the comparison series at the same
            // position. The value loop uses the main series' length, so each comparison series
            // needs at least as many values as its main series.
            for (var s = 0; s < barSeriesList.Count(); s++)
            {
                var series = compareToBarseriesList[s];
                XYSeries2D serie = null;
                if (series.Units == EnumHelper.Description(UnitsEnum.Hz))
                {
                    serie = new BarSideBySideSeries2D();
                    (((serie as BarSideBySideSeries2D))).Model = new TransparentBar2DModel();
                    isXunit = true;
                    yAxisLabelMap[series.Units] = series.Units;
                }
                else if (series.Units == EnumHelper.Description(UnitsEnum.wh))
                {
                    if (barSeries.All(x => x.Units == barSeries.First().Units))
                    {
                        serie = new BarSideBySideStackedSeries2D();
                        ((serie as BarSideBySideStackedSeries2D)).StackedGroup = 2;
                        ((serie as BarSideBySideStackedSeries2D)).Model = new TransparentBar2DModel();
                    }
                    else
                    {
                        serie = new BarSideBySideSeries2D();
                        (((serie as BarSideBySideSeries2D))).Model = new TransparentBar2DModel();
                    }

                    yAxisLabelMap[series.Units] = series.Units;
                }
                else
                {
                    serie = new BarSideBySideStackedSeries2D();
                    (((serie as BarSideBySideStackedSeries2D))).StackedGroup = 2;
                    (((serie as BarSideBySideStackedSeries2D))).Model = new TransparentBar2DModel();
                    yAxisLabelMap[series.Units] = series.Units;
                }

                serie.DisplayName = series.Name;
                int j = 0;
                for (int i = 0; i < barSeriesList[s].Values.Count; i++)
                {
                    var currSerieValue = series.Values[i];
                    if (minValue > currSerieValue)
                    {
                        minValue = Math.Min(minValue, currSerieValue);
                    }

                    // Once a Hz series has been seen, comparison values raise the main maxima in
                    // yValues; otherwise they add into compareYValues, with the count check
                    // skipping indexes past its size.
                    if (isXunit == true)
                    {
                        if (yValues[j] < currSerieValue)
                        {
                            yValues[j] = currSerieValue;
                        }
                    }
                    else if(compareYValues.Count>j)
                    {
                        compareYValues[j] += currSerieValue;
                    }

                    var point = new SeriesPoint(i, currSerieValue);
                    serie.Points.Add(point);
                    j++;
                }

                serie.Tag = series;
                SolidColorBrush brush = null;
                if (!string.IsNullOrEmpty(series.Color))
                {
                    brush = converter.ConvertFromString(series.Color) as SolidColorBrush;
                }
                else
                {
                    // If no main series has the same display name, the brush stays null.
                    colors.TryGetValue(serie.DisplayName, out brush);
                }
                serie.Brush = brush;
                diagram.Series.Add(serie);

                FindOrCreateSeries(diagram, series, serie);
            }

            foreach (var axisYKeyValuePair in _unitsToYAxisMap)
            {
                // The axis maximum covers both sets, e.g. main totals [4,6] and comparison totals
                // [5,7] give 7.
                var max = Math.Max(yValues.Max(), compareYValues.Max());
                SetAxisY2DMinMax(axisYKeyValuePair.Value, max, minValue);
                axisYKeyValuePair.Value.CustomLabels.Clear();
                var customLabels = new List<CustomAxisLabel>();
                if (isXunit == true)
                {
                    var step = Math.Round(CommonChartUtils.CalculateStep((float)minValue, (float)max, 8), 7);//use cal step for this case
                    EnergyModule.Data.Chart.ChartUtils.CreateCapIndLabels(minValue, step, max, customLabels);
                }
                else
                {
                    var yAxisLableStr = string.Empty;
                    // The label text is looked up in yAxisLabelMap for units other than wh and the
                    // empty key; wh, the empty key and units missing from the map use the key
                    // itself.
                    if(axisYKeyValuePair.Key != EnumHelper.Description(UnitsEnum.wh) && axisYKeyValuePair.Key != string.Empty && yAxisLabelMap.ContainsKey(axisYKeyValuePair.Key))
                    {
                        yAxisLableStr = yAxisLabelMap[axisYKeyValuePair.Key];
                    }
                    else
                    {
                        yAxisLableStr = axisYKeyValuePair.Key;
                    }
                    customLabels = CalculateYXAxisLabels(axisYKeyValuePair.Key, yAxisLableStr, (float)minValue, (float)max);
                }


                axisYKeyValuePair.Value.CustomLabels.AddRange(customLabels);
            }

            AddTrendSeries(trendSeries, diagram, double.MaxValue);

            // The comparison trend is added only when one exists, and it is given the main trend
            // series as well.
            if (compareToTrendSeries != null)
            {
                AddCompareToTrendSeries(compareToTrendSeries, trendSeries, diagram, double.MaxValue);
            }


            if (diagram.AxisX == null)
            {
                diagram.AxisX = new AxisX2D();
            }

            if (trendSeries != null && trendSeries.Values.Count > 0)
            {
                diagram.AxisX.CustomLabels.Clear();
                var customLabels = new List<CustomAxisLabel>();
                var trendSeriesDateTime = (trendSeries as SeriesDateTime);
                for (int i = 0; i < trendSeries.Values.Count; i++)
                {
                    string dateFormat = Utils.EnergyChartUtils.GetDateTimeFormat(_dataSource.ResolutionObject);
                    var time = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(trendSeriesDateTime.TimeStamps[i]);
                    CustomAxisLabel label = new CustomAxisLabel(i, time.ToString(dateFormat));
                    customLabels.Add(label);
                }

                diagram.AxisX.CustomLabels.AddRange(customLabels);
            }


            // Only this overload sets manual date-time scale options on the X axis, with grid
            // alignment and measure unit derived from the resolution.
            DevExpress.Xpf.Charts.ManualDateTimeScaleOptions manualOpts = new DevExpress.Xpf.Charts.ManualDateTimeScaleOptions();
           
             // A custom resolution is first turned into a concrete resolution by
             // GetCustomRangeResolution, so both base helpers always receive a regular resolution
             // value.
             if (_dataSource.ResolutionObject.Resolution == Data.Enums.Resolution.Custom)
             {
                manualOpts.GridAlignment = SetGridAlignmant(_dataSource.ResolutionObject.GetCustomRangeResolution());
                manualOpts.MeasureUnit = SetMeasurementUnits(_dataSource.ResolutionObject.GetCustomRangeResolution());
            }
            else
            {
                manualOpts.GridAlignment = SetGridAlignmant(_dataSource.ResolutionObject.Resolution);
                manualOpts.MeasureUnit = SetMeasurementUnits(_dataSource.ResolutionObject.Resolution);
            }
            
            diagram.AxisX.DateTimeScaleOptions = manualOpts;

              
           
        }
        
        #endregion
    }
}
