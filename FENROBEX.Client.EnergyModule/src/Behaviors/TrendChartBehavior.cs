/*
 * Draws an energy trend chart, optionally overlaid with a time-shifted comparison period, and sets
 * the text of its crosshair labels. When the chart loads, the behavior takes the widget view model
 * from the chart's Tag, subscribes to its trend data's DataSourceChanged event, and rebuilds at
 * once if series are already present. Each rebuild runs on the dispatcher: it clears the diagram,
 * copies the series into a chart data source, then one of two BuildTrendSeries overloads adds the
 * series, labels the X axis by point index with local timestamps, and sets each unit's Y axis
 * range and labels. The crosshair handler relies on that index-based X axis to look timestamps up
 * again.
 */
using DevExpress.Xpf.Charts;
using FENROBEX.Client.EnergyModule.Behaviors;
using FENROBEX.Client.EnergyModule.Data;
using FENROBEX.Client.EnergyModule.Data.Widgets;
using FENROBEX.Client.EnergyModule.Utils;
using FENROBEX.Client.EnergyModule.ViewModel;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Data.Energy.DataSource;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.EnergyModule;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Translator;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SeriesData = FENROBEX.CommonUI.Data.SeriesData;

namespace FENROBEX.Client.EnergyModule.Behaviors
{
    public class TrendChartBehavior : BaseChartBahavior
    {
        #region Public methods 

        public TrendChartBehavior()
        {

        }

        #endregion Public methods 

        #region Private properties

        private WidgetTrendsData TrendsData
        {
            // The second item of the widget data tuple, or null when that item is not a
            // WidgetTrendsData; every handler below reads it through iw, so iw must be set first.
            get { return iw.WidgetData.Item2 as WidgetTrendsData; }
        }

        #endregion Private properties

        #region Events handlers
        protected override void AssociatedObject_CustomDrawCrosshair(object sender, CustomDrawCrosshairEventArgs e)
        {
            try
            {
                // With no element groups there is nothing to relabel, so the default crosshair
                // text is left as is.
                if (e.CrosshairElementGroups != null && e.CrosshairElementGroups.Count > 0)
                {
                    var group = e.CrosshairElementGroups[0];
                    var topElement = group.CrosshairElements[0];
                    // Collects the formatted time of the last point tagged with a PQZDateTime; it
                    // becomes the group header after the loop.
                    string pqzDateTime = string.Empty;
                    foreach (CrosshairElement element in group.CrosshairElements)
                    {
                        string value = FormatEnergyValue(element, element.SeriesPoint.Value);
                        string format = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.Format5, true);
                        if (element.SeriesPoint.Tag != null)
                        {
                            // A bool tag of true marks a point drawn faintly: its marker is made
                            // half transparent, and its label is rewritten only when compare
                            // series exist.
                            if (element.SeriesPoint.Tag is bool)
                            {
                                if ((bool)element.SeriesPoint.Tag && TrendsData.EnergySeries.Count() > 0 && TrendsData.EnergySeries.First().Values != null)
                                {
                                    if (TrendsData.EnergyCompareToSeries != null && TrendsData.EnergyCompareToSeries.Count() > 0)
                                    {
                                        SeriesDateTime s = element.Series.Tag as SeriesDateTime;
                                        // Point arguments are indexes into the series timestamps,
                                        // as the X axis labels are placed at positions 0, 1, 2 and
                                        // so on; the index is parsed back and the UTC timestamp is
                                        // converted to local time.
                                        DateTime d = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(s.TimeStamps[int.Parse(element.SeriesPoint.Argument)]).DateTime;
                                        // Shifts the time back by the compare offset, the same
                                        // shift applied to compare points in DataSourceChanged;
                                        // with a seven-day offset a point stamped day 8 is shown
                                        // as day 1.
                                        DateTime endTime = d.AddTicks(-1 * TrendsData.CompareOffset.TicksDateTimeFormat);
                                        element.LabelElement.Text = $"{element.Series.DisplayName} : {value} - {endTime.ToString(format)}";
                                    }

                                    element.LabelElement.MarkerFill.Opacity = 0.5;
                                }
                            }
                            else if (element.SeriesPoint.Tag is PQZDateTime)
                            {
                                // A PQZDateTime tag replaces the full date-time format with the
                                // one for the trend resolution, so the header and label match the
                                // X axis labels.
                                format = EnergyChartUtils.GetDateTimeFormat(TrendsData.ResolutionObject);
                                PQZDateTime d = (PQZDateTime)element.SeriesPoint.Tag;
                                pqzDateTime = d.ToString(format, 0);
                                element.LabelElement.Text = $"{element.Series.DisplayName} {d.ToString(format, 0)} : {value}";
                            }                          
                        }
                        else
                        {
                            // Untagged points show only the series name and formatted value.
                            element.LabelElement.Text = $"{element.Series.DisplayName} : {value}";
                        }                       
                    }
                    if (!string.IsNullOrEmpty(pqzDateTime))
                    {
                        group.HeaderElement.Text = pqzDateTime;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while formatting is logged, so the chart keeps its default crosshair
                // text and no exception leaves the draw event.
                UILoggerUtils.LogException(ex);
            }
        }
       
        protected override void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            base.AssociatedObject_Loaded(sender, e);
            // The widget view model comes from the chart's Tag; if the Tag holds something else,
            // nothing is subscribed or drawn.
            iw = (AssociatedObject.Tag as CustomWidgetBaseViewModel);
            if (iw != null)
            {             
                // Removing before adding keeps one subscription when Loaded fires again, for
                // example after the chart is re-added to the visual tree, so a single data change
                // triggers a single rebuild.
                TrendsData.DataSourceChanged -= DataSourceChanged;
                TrendsData.DataSourceChanged += DataSourceChanged;
                iw.Behavior = this;
                // A rebuild happens here only on a soft load or while isLoaded is false, and only
                // when energy series already exist; otherwise the chart waits for
                // DataSourceChanged.
                if (iw.IsOnSoftLoad || !isLoaded)
                {
                    if (TrendsData.EnergySeries != null && TrendsData.EnergySeries != null && TrendsData.EnergySeries.Count() > 0)
                    {
                        // Called directly with null arguments, since the handler reads neither
                        // sender nor event data.
                        DataSourceChanged(null, null);
                        iw.IsOnSoftLoad = false;
                        isSubscribed = true;
                    }
                }
            }
        }

        private void DataSourceChanged(object sender, EventArgs e)
        {
            // Dispatcher.Invoke runs the rebuild synchronously on the chart's dispatcher thread
            // and blocks the caller until it ends, so the diagram is only touched from that
            // thread.
            Dispatcher.Invoke(() =>
            {
                try
                {
                    // Shows a progress indicator with a translated message while the chart is
                    // rebuilt; both are reset at the end of a successful rebuild.
                    iw.VisualState = WizardVisualState.ProgressBar;
                    iw.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_Msg_GettingChartData", "Getting chart data...");

                    XYDiagram2D diagram;
                    // The first rebuild creates the XY diagram and sets a 5-unit right padding;
                    // later rebuilds reuse the existing diagram.
                    if (AssociatedObject.Diagram == null)
                    {
                        AssociatedObject.Padding = new Thickness(0, 0, 5, 0);
                        diagram = new XYDiagram2D();
                        AssociatedObject.Diagram = diagram;
                    }
                    else
                    {
                        diagram = AssociatedObject.Diagram as XYDiagram2D;
                    }

                    // Reset the diagram first
                    diagram.Series.Clear();
                    // Secondary axes, the primary Y axis and the unit-to-axis map are cleared
                    // together so no axis from the previous data survives into the new layout.
                    diagram.SecondaryAxesY.Clear();
                    diagram.AxisY = null;
                    _unitsToYAxisMap.Clear();

                    // The chart data source is rebuilt from scratch each time; it is filled from
                    // the same series that the diagram is drawn from below.
                    _chartDataSource = new TrendWidgetChartDataSource();
                    foreach (SeriesBase series in TrendsData.EnergySeries)
                    {
                        SeriesData seriesData = new SeriesData()
                        {
                            SeriesName = series.Name,
                            Units = series.Units,
                        };

                        // Each value becomes a point with Good status and the timestamp at the
                        // same index, so Values and TimeStamps are expected to have equal lengths
                        // and every series is expected to be a SeriesDateTime.
                        for (int i = 0; i < series.Values.Count; i++)
                        {
                            double val = series.Values[i];
                            FENROBEX.CommonUI.Data.Point point = new FENROBEX.CommonUI.Data.Point
                            {
                                Status = FENROBEX.Data.Common.Values.DataValueStatus.Good,
                                Y = (float)val,
                                UtcTimeStamp = (series as SeriesDateTime).TimeStamps[i],
                            };

                            seriesData.Points.Add(point);
                        }

                        if (_chartDataSource.Series == null)
                        {
                            _chartDataSource.Series = new List<SeriesData>();
                        }

                        _chartDataSource.Series.Add(seriesData);
                    }

                    // The CompareTo flag on the resolution picks the overload: with it, primary
                    // and compare series are drawn in pairs; without it, only the primary series.
                    if (iw.WidgetData.Item2.ResolutionObject != null && iw.WidgetData.Item2.ResolutionObject.CompareTo)
                    {
                        BuildTrendSeries(diagram, TrendsData.EnergySeries, TrendsData.EnergyCompareToSeries);
                        foreach (SeriesBase series in TrendsData.EnergyCompareToSeries)
                        {
                            SeriesDateTime dateTimeSeries = series as SeriesDateTime;
                            SeriesData seriesData = new SeriesData()
                            {
                                SeriesName = series.Name,
                                Units = series.Units,
                            };

                            for (int i = 0; i < series.Values.Count; i++)
                            {
                                double val = series.Values[i];
                                FENROBEX.CommonUI.Data.Point point = new FENROBEX.CommonUI.Data.Point
                                {
                                    Status = FENROBEX.Data.Common.Values.DataValueStatus.Good,
                                    Y = (float)series.Values[i],
                                    UtcTimeStamp = new PQZDateTime(dateTimeSeries.TimeStamps[i].TicksTelroLor - TrendsData.CompareOffset.TicksDateTimeFormat),
                                };

                                seriesData.Points.Add(point);
                            }

                            if (_chartDataSource.CompareSeries == null)
                            {
                                _chartDataSource.CompareSeries = new List<SeriesData>();
                            }

                            _chartDataSource.CompareSeries.Add(seriesData);
                        }
                    }
                    else
                    {
                        BuildTrendSeries(diagram, TrendsData.EnergySeries);
                    }

                    iw.VisualState = WizardVisualState.Normal;
                    iw.NotificationMessage = string.Empty;
                }
                catch (Exception ex)
                {
                    // On failure the exception is logged and the method returns without resetting
                    // the visual state.
                    UILoggerUtils.LogException(ex);
                }
            });
        }
        #endregion Events handlers

        /// <summary>
        /// Draws primary and compare series as pairs matched by index, labels the X axis from the
        /// first primary series, then ranges and labels each unit's Y axis across both sets.
        /// </summary>
        private void BuildTrendSeries(XYDiagram2D diagram, IEnumerable<SeriesBase> trendSeries, IEnumerable<SeriesBase> compareToTrendSeries)
        {
            Dictionary<string, string> verticalAxisUnitsTitle = new Dictionary<string, string>();
            var list = new List<SeriesBase>(trendSeries);
            var compareList = new List<SeriesBase>(compareToTrendSeries);
            // Both maps hold the smallest value per unit; a series with no values makes
            // Enumerable.Min throw, and the exception reaches the catch in DataSourceChanged.
            Dictionary<string, double> _maxValue = MakeUnitsToMinMap(trendSeries);
            Dictionary<string, double> _compareMaxValue = MakeUnitsToMinMap(compareToTrendSeries);
            // Pairing by index needs equally long lists; on a length mismatch or empty input
            // nothing is drawn and the legend is not created.
            if (list.Count() != compareList.Count() || list.Count() == 0)
            {
                return;
            }

            for (int i = 0; i < compareList.Count(); i++)
            {
                // A pair is skipped when either side has no values, so the other side is not drawn
                // either.
                if (list[i].Values == null || compareList[i].Values == null)
                {
                    continue;
                }

                string enegryCompareUnits = list[i].Units;
                if (enegryCompareUnits == EnumHelper.Description(UnitsEnum.Difference))
                {
                    verticalAxisUnitsTitle[list[i].Units] = list[i].Units;
                }
                else
                {
                    verticalAxisUnitsTitle[list[i].Units] = list[i].Units;
                    list[i].Units = list[i].Units;
                    compareList[i].Units = compareList[i].Units;
                }

                AddTrendSeries(list[i], diagram, _maxValue[list[i].Units]);
                // The value passed for the compare series is looked up in the primary series map,
                // using the compare series' units as the key.
                AddEnergyCompareToTrendSeries(compareList[i], list[i], diagram, _maxValue[compareList[i].Units]);
            }

            if (diagram.AxisX == null)
            {
                diagram.AxisX = new AxisX2D();
            }


            var options = new ManualDateTimeScaleOptions();
            var res = TrendsData.Resolution;

            // One X label per value index, with text formatted for the resolution from the local
            // time of the first primary series; other series share these positions.
            if (list != null && list.First().Values.Count() > 0)
            {
                diagram.AxisX.CustomLabels.Clear();
                //Create CustomAxisLabel collection.
                List<CustomAxisLabel> customLabels = new List<CustomAxisLabel>();
                SeriesDateTime series = list.First() as SeriesDateTime;
                var vals = list.First().Values;
                for (int i = 0; i < vals.Count; i++)
                {
                    string format = EnergyChartUtils.GetDateTimeFormat(TrendsData.ResolutionObject);
                    PQZDateTime d = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(series.TimeStamps[i]);
                    CustomAxisLabel label = new CustomAxisLabel(i, d.ToString(format, 0));
                    customLabels.Add(label);
                }
                diagram.AxisX.CustomLabels.AddRange(customLabels);
            }


            // Seeds the Y minimum from all primary values; each unit's loop below reseeds it from
            // that unit's own series before lowering it.
            double min = TrendsData.EnergySeries.Min(x => x.Values.Min());

            // Each entry pairs a unit string with its Y axis, as registered in _unitsToYAxisMap
            // during the series additions above.
            foreach (var item in _unitsToYAxisMap)
            {
                // The top starts at 0, so an axis whose values are all negative still reaches up
                // to 0: for values all at -10 the range is -10 to 0.
                double tempMax = 0;

                var seriesRange = TrendsData.EnergySeries.ToList().FindAll(x => x.Units == item.Key);
                var seriesToCompareRange = TrendsData.EnergyCompareToSeries.ToList().FindAll(x => x.Units == item.Key);
                // The minimum is taken over the unit's primary and compare series together; for a
                // primary series [2, 5] and compare series [3, 8] the loop gives min 2 and tempMax
                // 8.
                min = seriesRange.Concat(seriesToCompareRange).Min(x => x.Values.Min());
                // Primary and compare series of the same unit are paired by their position within
                // that unit's filtered lists.
                for (int i = 0; i < seriesToCompareRange.Count(); i++)
                {
                    var seriesMax = seriesRange[i].Values.ToList().Max();
                    var seriesMin = seriesRange[i].Values.ToList().Min();
                    var seriesToCompareMax = seriesToCompareRange[i].Values.ToList().Max();
                    var seriesToCompareMin = seriesToCompareRange[i].Values.ToList().Min();

                    if (tempMax < seriesMax || tempMax < seriesToCompareMax)
                    {
                        tempMax = Math.Max(seriesMax, seriesToCompareMax);
                    }

                    if (min > seriesMin || min > seriesToCompareMin)
                    {
                        min = Math.Min(seriesMin, seriesToCompareMin);
                    }
                }

                // A flat range would give the axis no span, so both bounds are moved 10%: max 10
                // and min 10 become 11 and 9; at 0 both stay 0.
                if (tempMax == min)
                {
                    tempMax = tempMax + (tempMax * 0.1);
                    min = min - (min * 0.1);
                }

                SetAxisY2DMinMax(item.Value, tempMax, min);

                item.Value.CustomLabels.Clear();
                List<CustomAxisLabel> yAxisLabelcustomLabels = new List<CustomAxisLabel>();
                // The labels use a range moved by 1% of each bound after the axis range is set: 8
                // and 2 become 8.08 and 1.98.
                tempMax = tempMax + (tempMax * .01);
                min = min - (min * .01);
                // The title is the unit string, read from the title map for the Difference unit
                // and from the key for every other unit.
                string verticalAxisTitle = item.Key == EnumHelper.Description(UnitsEnum.Difference) ? verticalAxisUnitsTitle[item.Key] : item.Key;
                yAxisLabelcustomLabels = CalculateYXAxisLabels(item.Key, verticalAxisTitle, (float)min, (float)tempMax);
                item.Value.CustomLabels.AddRange(yAxisLabelcustomLabels);
            }

            // The legend is recreated after the series are added.
            AssociatedObject.Legend = EnergyChartUtils.CreateLegend();
        }

        /// <summary>
        /// Draws the primary series alone, then ranges and labels each unit's Y axis from those
        /// series.
        /// </summary>
        private void BuildTrendSeries(XYDiagram2D diagram, IEnumerable<SeriesBase> trendSeries)
        {
            Dictionary<string, string> verticalAxisUnitsTitle = new Dictionary<string, string>();
            Dictionary<string, double> _maxValue = MakeUnitsToMinMap(trendSeries);
            foreach (SeriesBase series in trendSeries)
            {
                // Series without values are skipped and add no X labels.
                if (series.Values != null)
                {
                    verticalAxisUnitsTitle[series.Units] = series.Units;
                    AddTrendSeries(series, diagram, _maxValue[series.Units]);

                    if (diagram.AxisX == null)
                    {
                        diagram.AxisX = new AxisX2D();
                    }


                    var options = new ManualDateTimeScaleOptions();
                    var res = TrendsData.Resolution ;

                    if (series.Values.Count > 0)
                    {
                        // Each series with values clears and refills the X labels, so the last
                        // such series decides them; labels sit at index positions with the
                        // resolution's format.
                        diagram.AxisX.CustomLabels.Clear();
                        //Create CustomAxisLabel collection.
                        List<CustomAxisLabel> customLabels = new List<CustomAxisLabel>();
                        SeriesDateTime s = series as SeriesDateTime;
                        for (int i = 0; i < series.Values.Count; i++)
                        {
                            string format = EnergyChartUtils.GetDateTimeFormat(TrendsData.ResolutionObject);
                            PQZDateTime d = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(s.TimeStamps[i]);
                            CustomAxisLabel label = new CustomAxisLabel(i, d.ToString(format, 0));
                            customLabels.Add(label);
                        }
                        diagram.AxisX.CustomLabels.AddRange(customLabels);
                    }
                }
            }


            // Stays 0 when there are no series; the unit loop reseeds it from each unit's own
            // series anyway.
            double min = 0;

            if (trendSeries.Count() > 0)
            {
                min = trendSeries.Min(x => x.Values.Min());
            }

            

            foreach (var item in _unitsToYAxisMap)
            {
                // Starts at 0, so the top of an all-negative axis is 0, as in the compare
                // overload.
                double tempMax = 0;

                var seriesRange = TrendsData.EnergySeries.ToList().FindAll(x => x.Units == item.Key);
                min = seriesRange.Min(x => x.Values.Min());
               foreach(var series in seriesRange)
                {
                    var seriesMax = series.Values.Max();
                    var seriesMin = series.Values.Min();
                    

                    if (tempMax < seriesMax )
                    {
                        tempMax = seriesMax;
                    }

                    if (min > seriesMin )
                    {
                        min = seriesMin;
                    }
                }

                // Same 10% spread for a flat range as in the compare overload; this overload
                // applies no extra 1% to the label range.
                if (tempMax == min)
                {
                    tempMax = tempMax + (tempMax * 0.1);
                    min = min - (min * 0.1);
                }

                SetAxisY2DMinMax(item.Value, tempMax, min);

                item.Value.CustomLabels.Clear();
                List<CustomAxisLabel> yAxisLabelcustomLabels = new List<CustomAxisLabel>();
                string verticalAxisTitle = item.Key == EnumHelper.Description(UnitsEnum.Difference) ? verticalAxisUnitsTitle[item.Key] : item.Key;
                yAxisLabelcustomLabels = CalculateYXAxisLabels(item.Key, verticalAxisTitle, (float)min, (float)tempMax);
                item.Value.CustomLabels.AddRange(yAxisLabelcustomLabels);
            }

            AssociatedObject.Legend = EnergyChartUtils.CreateLegend();
        }
       
        /// <summary>
        /// Maps each SeriesUnits value to the smallest first tuple item across its series: one kWh
        /// series with minimum 3 and another with minimum 1 give kWh mapped to 1.
        /// </summary>
        private static Dictionary<UnitsEnum, double> MakeUnitsToMinMap(IEnumerable<EnergySeries> trendSeries)
        {
            Dictionary<UnitsEnum, double> _maxValue = new Dictionary<UnitsEnum, double>();
            foreach (EnergySeries series in trendSeries)
            {
                double seriesMin = series.Values.Min(x => x.Item1);
                if (_maxValue.ContainsKey(series.SeriesUnits))
                {
                    if (_maxValue[series.SeriesUnits] > seriesMin)
                    {
                        _maxValue[series.SeriesUnits] = seriesMin;
                    }
                }
                else
                {
                    _maxValue[series.SeriesUnits] = seriesMin;
                }
            }
            return _maxValue;
        }
        /// <summary>
        /// Maps each unit string to the smallest value across all series with that unit; the
        /// dictionary keeps the first minimum seen and lowers it for every smaller one.
        /// </summary>
        private static Dictionary<string, double> MakeUnitsToMinMap(IEnumerable<SeriesBase> trendSeries)
        {
            Dictionary<string, double> _maxValue = new Dictionary<string, double>();
            foreach (SeriesBase series in trendSeries)
            {
                double seriesMin = series.Values.Min();
                if (_maxValue.ContainsKey(series.Units))
                {
                    if (_maxValue[series.Units] > seriesMin)
                    {
                        _maxValue[series.Units] = seriesMin;
                    }
                }
                else
                {
                    _maxValue[series.Units] = seriesMin;
                }
            }
            return _maxValue;
        }
    }
}
