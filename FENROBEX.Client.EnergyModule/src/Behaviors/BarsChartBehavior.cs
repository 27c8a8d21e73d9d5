/*
 * Draws energy bar charts on a DevExpress chart control for a bars widget and keeps an export copy
 * of the same data. On load it takes the widget view model from the chart's Tag and subscribes to
 * the widget's DataSourceChanged event. That handler rebuilds the diagram on the dispatcher
 * through BuildBarSeries, or through BuildCompareToBarSeries when the resolution has CompareTo
 * set, and then fills _chartDataSource through CreateExportSeries. The builders tag each point (a
 * local timestamp for main time points, true for compare points) and each series (its source
 * SeriesBase). The crosshair handler reads those tags back to format its labels. iw,
 * _unitsToYAxisMap and _chartDataSource are inherited fields shared by all these steps.
 */
using DevExpress.Xpf.Charts;
using FENROBEX.Client.EnergyModule.Data.Widgets;
using FENROBEX.CommonUI.Data.Energy.DataSource;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.EnergyModule;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;
using TelroLor;
using FENROBEX.Client.EnergyModule.Utils;
using FENROBEX.Translator;
using Units = FENROBEX.Data.Common.Units;

namespace FENROBEX.Client.EnergyModule.Behaviors
{
    public class BarsChartBehavior : BaseChartBahavior
    {
        /// <summary>
        /// Widget data of the view model, cast to bars data; the "as" cast gives null when Item2
        /// holds another widget type, and the load handler and the Get* methods check for that
        /// null.
        /// </summary>
        private Data.Widgets.WidgetBarsData WidgetData
        {
            get { return iw.WidgetData.Item2 as Data.Widgets.WidgetBarsData; }
        }

        protected override void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            base.AssociatedObject_Loaded(sender, e);

            // The view model is read from the chart's Tag and kept in iw, which every later step
            // reads through WidgetData; if the Tag holds no CustomWidgetBaseViewModel, nothing is
            // wired up.
            if ((iw = (AssociatedObject.Tag as ViewModel.CustomWidgetBaseViewModel)) != null)
            {
                if (WidgetData != null)
                {
                    // Removing the handler before adding it keeps a single subscription when
                    // Loaded fires more than once, so one data change triggers one rebuild.
                    WidgetData.DataSourceChanged -= DataSourceChanged;
                    WidgetData.DataSourceChanged += DataSourceChanged;
                }

                // Registers this behavior on the view model, which is then able to reach the Get*
                // methods below.
                iw.Behavior = this;

                // On a soft load, data may already be present before any change event arrives, so
                // the chart is built right away; the flag is cleared so later loads rely on the
                // event alone.
                if (iw.IsOnSoftLoad && WidgetData != null && WidgetData.EnergySeries != null && WidgetData.EnergySeries.Count() > 0)
                {
                    DataSourceChanged(null, null);
                    iw.IsOnSoftLoad = false;
                }
            }
        }

        /// <summary>
        /// Rewrites crosshair label text from the tags the builders put on points: a Boolean true
        /// marks a compare point, a PQZDateTime marks a main time point, and no tag gives plain
        /// "name : value". Any exception is logged and swallowed, so a formatting failure leaves
        /// the default crosshair text in place.
        /// </summary>
        protected override void AssociatedObject_CustomDrawCrosshair(object sender, CustomDrawCrosshairEventArgs e)
        {
            try
            {

                if (e.CrosshairElementGroups != null && e.CrosshairElementGroups.Count > 0)
                {
                    var crossHairGroup = e.CrosshairElementGroups[0];
                    var crossHairElement = crossHairGroup.CrosshairElements[0];
                    var currentValue = string.Empty;

                    foreach (var crosshairElement in crossHairGroup.CrosshairElements)
                    {
                        // Points with a value of zero are hidden from the crosshair, but their
                        // label text is still computed below.
                        if (crosshairElement.SeriesPoint.Value == 0)
                            crosshairElement.Visible = false;

                        var valueText = FormatEnergyValue(crosshairElement, crosshairElement.SeriesPoint.Value);

                        // Date-only format is the default; the PQZDateTime branch replaces it with
                        // a resolution-based format.
                        var DateFormat = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.DateOnly, true);
                        if (crosshairElement.SeriesPoint.Tag != null)
                        {
                            if (crosshairElement.SeriesPoint.Tag is Boolean)
                            {
                                if ((Boolean)crosshairElement.SeriesPoint.Tag)
                                {
                                    // The kind of the first main series decides how a compare
                                    // label's date is found: by the point's own timestamp for time
                                    // series, or by the chart's time vector for category series.
                                    if (WidgetData.EnergySeries.Count() > 0 && WidgetData.EnergySeries.First() is SeriesDateTime)
                                    {
                                        if (WidgetData.EnergyCompareToSeries != null && WidgetData.EnergyCompareToSeries.Count() > 0)
                                        {
                                            var series = (crosshairElement.Series as Series).Tag as SeriesDateTime;
                                            // Time-series points were created with their index as
                                            // argument (SeriesPoint(j, ...)), so parsing the
                                            // argument gives back the index into the tagged
                                            // series' TimeStamps; the tag is the compare
                                            // SeriesBase set at the end of the compare builder.
                                            PQZDateTime tempUTCDate = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(series.TimeStamps[Int32.Parse(crosshairElement.SeriesPoint.Argument)]);
                                            DateTime tempDate = tempUTCDate.DateTime;
                                            // Subtracting the compare offset turns the compare
                                            // timestamp into the date shown. Example: a point on
                                            // day 10 with a seven-day offset is labelled with day
                                            // 3.
                                            var displayDate = tempDate.AddTicks(-1 * WidgetData.CompareOffset.TicksDateTimeFormat);
                                            crosshairElement.LabelElement.Text = crosshairElement.Series.DisplayName + " : " + valueText + " - " + displayDate.ToString(DateFormat);
                                        }
                                        // Half-opaque marker fill in the crosshair sets compare
                                        // entries apart from main entries.
                                        crosshairElement.LabelElement.MarkerFill.Opacity = 0.5;
                                    }
                                    else if (WidgetData.EnergySeries.Count() > 0 && WidgetData.EnergySeries.First() is SeriesCategory)
                                    {
                                        if (WidgetData.EnergyCompareToSeries != null && WidgetData.EnergyCompareToSeries.Count() > 0)
                                        {
                                            var series = (crosshairElement.Series as Series).Tag;

                                            if (WidgetData.ChartTimeVector.Count > 0)
                                            {
                                                var utcSettings = LocalizationSettings.Instance.UtcOffset;
                                                // Category points carry no timestamps, so the first
                                                // entry of ChartTimeVector minus the compare offset
                                                // is used, and every compare category label shows
                                                // that same date.
                                                DateTime tempCompareDate = new DateTime(WidgetData.ChartTimeVector.First().TicksDateTimeFormat - WidgetData.CompareOffset.TicksDateTimeFormat);
                                                var displayDate = utcSettings.ConvertFromUTC(tempCompareDate);


                                                crosshairElement.LabelElement.Text = crosshairElement.Series.DisplayName + " : " + valueText + " - " + displayDate.ToString(DateFormat);
                                            }
                                        }

                                        crosshairElement.LabelElement.MarkerFill.Opacity = 0.5;
                                    }
                                }


                            }
                            else if (crosshairElement.SeriesPoint.Tag is PQZDateTime)
                            {
                                // Main time points carry their local timestamp as tag, so both the
                                // label and the crosshair header use the resolution's date format.
                                DateFormat = EnergyChartUtils.GetDateTimeFormat(WidgetData.ResolutionObject);
                                PQZDateTime dateLabel = (PQZDateTime)crosshairElement.SeriesPoint.Tag;
                                crosshairElement.LabelElement.Text = crosshairElement.Series.DisplayName + " " + dateLabel.ToString(DateFormat) + " : " + valueText;
                                // Overwritten by each tagged element, so the header ends up with
                                // the date of the last PQZDateTime element in the group.
                                currentValue = dateLabel.ToString(DateFormat);
                            }
                        }
                        else
                        {
                            crosshairElement.LabelElement.Text = crosshairElement.Series.DisplayName + " : " + valueText;
                        }
                    }

                    // When no element carries a timestamp, the header keeps the text the chart
                    // already gave it.
                    if (!string.IsNullOrEmpty(currentValue))
                    {
                        crossHairGroup.HeaderElement.Text = currentValue;
                    }

                }

            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }

        }

        /// <summary>
        /// fires when selected parameters is changed
        /// binds the new data source
        /// </summary>
        private void DataSourceChanged(object sender, EventArgs e)
        {
            // Invoke runs the rebuild synchronously on the chart's dispatcher thread, whichever
            // thread raised DataSourceChanged, because chart objects may only be changed there.
            Dispatcher.Invoke(() =>
            {
                try
                {
                    // The first build creates the diagram and padding; later builds reuse it and
                    // clear its series, secondary Y axes and primary Y axis so axes from the
                    // previous data do not pile up.
                    if (AssociatedObject.Diagram == null)
                    {
                        AssociatedObject.Padding = new Thickness(0, 0, 5, 0);
                        AssociatedObject.Diagram = new XYDiagram2D();
                    }
                    else
                    {
                        ((XYDiagram2D)AssociatedObject.Diagram).Series.Clear();
                        ((XYDiagram2D)AssociatedObject.Diagram).SecondaryAxesY.Clear();
                        (AssociatedObject.Diagram as XYDiagram2D).AxisY = null;
                    }



                    // The units-to-axis map is emptied before the builders run; each builder reads
                    // it after calling FindOrCreateSeries for its series.
                    _unitsToYAxisMap.Clear();
                    var diagram = AssociatedObject.Diagram as XYDiagram2D;

                    // The X axis is kept across rebuilds and only created when missing, because
                    // its custom labels are cleared and refilled by the builders.
                    if (diagram.AxisX == null)
                    {
                        diagram.AxisX = new AxisX2D();
                    }

                    // The two checks exclude each other: CompareTo picks the paired build with
                    // both export lists, otherwise the single build with the main list. With no
                    // ResolutionObject neither runs and the diagram stays empty.
                    if (WidgetData.ResolutionObject != null && !WidgetData.ResolutionObject.CompareTo)
                    {
                        BuildBarSeries(WidgetData.EnergySeries, WidgetData.Resolution, diagram);
                        CreateExportSeries();
                    }
                    if (WidgetData.ResolutionObject != null && WidgetData.ResolutionObject.CompareTo)
                    {
                        BuildCompareToBarSeries(WidgetData.EnergySeries, WidgetData.EnergyCompareToSeries, WidgetData.Resolution, diagram);
                        CreateExportSeries(false);
                        CreateExportSeries(true);
                    }
                    // Rotation is only ever switched on here, never back off, for the life of the
                    // diagram.
                    if (WidgetData.RotateAxes)
                    {
                        diagram.Rotated = true;
                    }

                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex);
                }
            });
        }


        /// <summary>
        /// Copies the widget's series into _chartDataSource as plain points with UTC timestamps:
        /// Series for main data when isCompareSeries is false, CompareSeries otherwise. The data
        /// source object is created on first use and reused, and its target list is cleared before
        /// refilling, so repeated rebuilds never duplicate series.
        /// </summary>
        private void CreateExportSeries(bool isCompareSeries = false)
        {
            if (!isCompareSeries)
            {
                if (_chartDataSource == null)
                {
                    _chartDataSource = new BarsWidgetChartDataSource();
                }
                else if (_chartDataSource.Series != null && _chartDataSource.Series.Count > 0)
                {
                    // clear series
                    _chartDataSource.Series.Clear();
                }

                foreach (var value in WidgetData.EnergySeries)
                {
                    CommonUI.Data.SeriesData serieData = new CommonUI.Data.SeriesData();
                    serieData.SeriesName = value.Name;
                    serieData.Units = value.Units;


                    // Time series keep one UTC timestamp per value, taken from the matching index
                    // of TimeStamps.
                    if (value is SeriesDateTime)
                    {
                        for (int j = 0; j < value.Values.Count; j++)
                        {
                            CommonUI.Data.Point tmpDataPoint = new CommonUI.Data.Point();
                            tmpDataPoint.Status = DataValueStatus.Normal;
                            tmpDataPoint.Y = (float)value.Values[j];
                            SeriesDateTime serieTimestamps = value as SeriesDateTime;
                            tmpDataPoint.UtcTimeStamp = serieTimestamps.TimeStamps[j];

                            serieData.Points.Add(tmpDataPoint);
                        }

                    }
                    else if (value is SeriesCategory)
                    {
                        // Category values have no own time, so they get the resolution's UTC
                        // range: every point gets the start, except the last point when there is
                        // more than one. Example: three values get start, start, end; a single
                        // value gets only start.
                        var resolutionPeriod = WidgetData.ResolutionObject.GetUTCTimeRange();
                        for (int i = 0; i < value.Values.Count; i++)
                        {
                            var seriePoint = value.Values[i];

                            CommonUI.Data.Point tmpDataPoint = new CommonUI.Data.Point();
                            tmpDataPoint.Status = DataValueStatus.Normal;
                            tmpDataPoint.Y = (float)seriePoint;
                            tmpDataPoint.UtcTimeStamp = resolutionPeriod.Item1;
                            if (value.Values.Count > 1 && i == value.Values.Count - 1)
                                tmpDataPoint.UtcTimeStamp = resolutionPeriod.Item2;

                            serieData.Points.Add(tmpDataPoint);

                        }
                    }

                    // Series list is created lazily, as the data source may come without one.
                    if (_chartDataSource.Series == null)
                    {
                        _chartDataSource.Series = new List<CommonUI.Data.SeriesData>();
                    }

                    _chartDataSource.Series.Add(serieData);

                }

            }
            else
            {
                if (_chartDataSource == null)
                {
                    _chartDataSource = new BarsWidgetChartDataSource();
                }
                else if (_chartDataSource.CompareSeries != null && _chartDataSource.CompareSeries.Count > 0)
                {
                    // clear series
                    _chartDataSource.CompareSeries.Clear();
                }

                // Compare series are copied by index; each item is tested for both types, and an
                // item of neither type is still added, with no points.
                for (int i = 0; i < WidgetData.EnergyCompareToSeries.Count; i++)
                {
                    var TimeSeriesSerie = WidgetData.EnergyCompareToSeries[i] as SeriesDateTime;
                    var CategorySerie = WidgetData.EnergyCompareToSeries[i] as SeriesCategory;

                    CommonUI.Data.SeriesData serieData = new CommonUI.Data.SeriesData();
                    serieData.SeriesName = WidgetData.EnergyCompareToSeries[i].Name;
                    serieData.Units = WidgetData.EnergyCompareToSeries[i].Units;

                    if (TimeSeriesSerie != null)
                    {

                        for (int j = 0; j < TimeSeriesSerie.Values.Count; j++)
                        {
                            CommonUI.Data.Point tmpDataPoint = new CommonUI.Data.Point();
                            tmpDataPoint.Status = DataValueStatus.Normal;
                            tmpDataPoint.Y = (float)TimeSeriesSerie.Values[j];
                            var date = TimeSeriesSerie.TimeStamps[j].DateTime;
                            tmpDataPoint.UtcTimeStamp = TimeSeriesSerie.TimeStamps[j];

                            serieData.Points.Add(tmpDataPoint);
                        }

                    }
                    else if (CategorySerie != null)
                    {
                        // Category compare points all get the start of the range returned by
                        // GetUTCTimeRange(true), with no special case for the last point.
                        var resolutionPeriod = WidgetData.ResolutionObject.GetUTCTimeRange(true);
                        for (int j = 0; j < CategorySerie.Values.Count; j++)
                        {
                            var seriePoint = CategorySerie.Values[j];

                            CommonUI.Data.Point tmpDataPoint = new CommonUI.Data.Point();
                            tmpDataPoint.Status = DataValueStatus.Normal;
                            tmpDataPoint.Y = (float)seriePoint;
                            tmpDataPoint.UtcTimeStamp = resolutionPeriod.Item1;

                            serieData.Points.Add(tmpDataPoint);

                        }
                    }

                    // Same lazy creation as for Series, applied to CompareSeries.
                    if (_chartDataSource.CompareSeries == null)
                    {
                        _chartDataSource.CompareSeries = new List<CommonUI.Data.SeriesData>();
                    }

                    _chartDataSource.CompareSeries.Add(serieData);
                }


            }

        }


        /// <summary>
        /// Adds one bar series per source series, then sets the Y axis range and labels, the X axis
        /// date labels, the legend and the title. Bar tops are tracked per argument position in
        /// BarsArgAxisGeometricAddition so the Y axis upper bound fits the tallest stack or bar.
        /// The resolution argument is not read.
        /// </summary>
        private void BuildBarSeries(IEnumerable<SeriesBase> barSeries, Client.EnergyModule.Data.Enums.Resolution resolution, XYDiagram2D diagram)
        {
            // One slot per argument position, sized from the first series; later series are
            // expected to have no more values than the first, because they index the same slots.
            List<double> BarsArgAxisGeometricAddition = new List<double>();

            double lowestDataValue = 0;

            var converter = new BrushConverter();
            var deferedUnits = new Dictionary<string, string>();


            // Empty or missing input leaves the diagram cleared by the caller, with no axis
            // labels, legend or title.
            if (barSeries == null || barSeries.Count() == 0)
                return;

            // Arrangement comes from the first selected parameter only and applies to every
            // series, except percentage series.
            var paramArrangement = WidgetData.SelectedParameters.First().Display;

            var timeDateSeries = barSeries.First() as SeriesDateTime;
            var categorySerie = barSeries.First() as SeriesCategory;

            if (timeDateSeries != null && timeDateSeries.Values.Count > 0)
            {
                //Based on Time 
                lowestDataValue = barSeries.Min(x => x.Values.Min());


                for (int j = 0; j < barSeries.First().Values.Count; j++)
                {
                    BarsArgAxisGeometricAddition.Add(0);
                }
            }
            else if (categorySerie != null && categorySerie.Values.Count() > 0)
            {
                //Based on BarIndex

                lowestDataValue = barSeries.Min(x => x.Values.Min());

                //Based on Index 
                for (int j = 0; j < categorySerie.Values.Count(); j++)
                {
                    BarsArgAxisGeometricAddition.Add(0);
                }
            }

            foreach (var seriesBase in barSeries)
            {
                // Stacked is the default when the first parameter gives no arrangement or one not
                // handled by the switch.
                XYSeries2D series = new BarStackedSeries2D();

                if (paramArrangement != null)
                {
                    switch (paramArrangement)
                    {
                        case Client.EnergyModule.Data.Enums.WidgetParameterArrangement.Stacked:
                            series = new BarStackedSeries2D();
                            break;
                        case Client.EnergyModule.Data.Enums.WidgetParameterArrangement.SideBySide:
                            series = new BarSideBySideSeries2D();
                            break;
                    }


                }

                // Percentage series are always drawn side by side, whatever the chosen
                // arrangement.
                if (seriesBase.Units == EnumHelper.Description(Units.UnitsEnum.STD_PERCENT))
                {
                    series = new BarSideBySideSeries2D();
                    // deferedUnits maps each unit string to itself; it is read back when labelling
                    // a PerWCase axis.
                    deferedUnits[seriesBase.Units] = seriesBase.Units;
                }
                else if (seriesBase.Units == EnumHelper.Description(Units.UnitsEnum.PerWCase))
                {
                    deferedUnits[seriesBase.Units] = seriesBase.Units;
                }
                else
                {
                    deferedUnits[seriesBase.Units] = seriesBase.Units;
                    seriesBase.Units = seriesBase.Units;
                }

                series.AxisX = diagram.AxisX;

                series.DisplayName = seriesBase.Name;

                var idx = 0;

                var sserie = seriesBase as SeriesDateTime;
                var cserie = seriesBase as SeriesCategory;

                if (sserie != null && sserie.Values.Count > 0)
                {
                    for (int j = 0; j < sserie.Values.Count; j++)
                    {
                        if (lowestDataValue > sserie.Values[j])
                            lowestDataValue = sserie.Values[j];

                        //DOWNSAMPLING MAKE BARORBARSTACKED ALWAYS SHOW THE SAME
                        if ((series is BarStackedSeries2D))
                        {
                            // Stacked bars add up at a position, side-by-side bars keep the
                            // largest. Example: values [2,3] and [4,1] give slots [6,4] when
                            // stacked and [4,3] side by side, so the axis top is 6 or 4.
                            BarsArgAxisGeometricAddition[idx] += sserie.Values[j];
                        }
                        else
                        {
                            if (BarsArgAxisGeometricAddition[idx] < sserie.Values[j])
                                BarsArgAxisGeometricAddition[idx] = sserie.Values[j];
                        }

                        // The argument is the numeric index j, which the X axis custom labels
                        // below and the crosshair's Int32.Parse rely on.
                        SeriesPoint currentSeriePoint = new SeriesPoint(j, seriesBase.Values[j]);

                        // The tag holds the local time of the point, which the crosshair uses for
                        // its label and header.
                        currentSeriePoint.Tag = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(sserie.TimeStamps[j]);

                        series.Points.Add(currentSeriePoint);

                        idx++;
                    }
                }
                else if (cserie != null && cserie.Values.Count > 0)
                {
                    for (int j = 0; j < cserie.Values.Count; j++)
                    {
                        var tmpVal = cserie.Values[j];

                        // Zero category values get no bar, but idx still advances so later values
                        // keep their position slot.
                        if (tmpVal == 0)
                        {
                            idx++;
                            continue;
                        }

                        if (lowestDataValue > tmpVal)
                            lowestDataValue = tmpVal;

                        //DOWNSAMPLING MAKE BARORBARSTACKED ALWAYS SHOW THE SAME
                        if ((series is BarStackedSeries2D))
                        {
                            // idx also advances for skipped zeros, so the heights line up with
                            // the category positions.
                            BarsArgAxisGeometricAddition[idx] += tmpVal;
                        }
                        else
                        {
                            if (BarsArgAxisGeometricAddition[idx] < tmpVal)
                                BarsArgAxisGeometricAddition[idx] = tmpVal;
                        }

                        // Category points use the label as argument, so the X axis shows category
                        // names directly.
                        series.Points.Add(new SeriesPoint(cserie.Labels[j], tmpVal));
                        idx++;
                    }
                }
                else
                    return;

                // Source series stored as Tag so the crosshair can read its timestamps back.
                series.Tag = seriesBase;

                // Without a color string the series keeps the brush the chart assigns.
                if (!string.IsNullOrEmpty(seriesBase.Color))
                {
                    var solidColorBrush = converter.ConvertFromString(seriesBase.Color) as SolidColorBrush;
                    series.Brush = solidColorBrush;
                }

                diagram.Series.Add(series);

                FindOrCreateSeries(diagram, seriesBase, series);
            }

            // Tallest stack or bar over all positions becomes the top of every Y axis, so all axes
            // share one scale.
            float division = (float)BarsArgAxisGeometricAddition.Max();

            foreach (var w in _unitsToYAxisMap)
            {
                // Each axis gets division as upper value and Math.Min(0, lowestDataValue) as lower
                // one, so the lower value stays at zero unless some data is negative. Example:
                // lowest 5 gives 0, lowest -3 gives -3.
                SetAxisY2DMinMax(w.Value, division, Math.Min(0, lowestDataValue));
                w.Value.CustomLabels.Clear();

                var customLabels = new List<CustomAxisLabel>();

                var pLabel = w.Key;
                // For PerWCase the display label is looked up in deferedUnits; other units use the
                // key itself as both label strings.
                var dlabel = w.Key != EnumHelper.Description(Units.UnitsEnum.PerWCase) ? w.Key : deferedUnits[w.Key];

                // Labels are computed from zero to division even when the axis minimum is
                // negative.
                customLabels = CalculateYXAxisLabels(pLabel, dlabel, 0, division);
                w.Value.CustomLabels.AddRange(customLabels);
            }

            if (diagram.AxisX == null)
                diagram.AxisX = new AxisX2D();


            if (barSeries != null && barSeries.Count() > 0)
            {

                diagram.AxisX.CustomLabels.Clear();
                var customLabels = new List<CustomAxisLabel>();

                var tSeries = barSeries.First() as SeriesDateTime;
                // Only time series get custom X labels; category series already use their labels
                // as arguments.
                if (tSeries != null && tSeries.Values != null)
                {
                    var serieBase = barSeries.First().Values;


                    // One label per index of the first series, placed at the same numeric argument
                    // i as its points and formatted as a local date for the resolution.
                    for (int i = 0; i < serieBase.Count; i++)
                    {
                        var DateFormat = EnergyChartUtils.GetDateTimeFormat(WidgetData.ResolutionObject);

                        PQZDateTime tempDate = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(tSeries.TimeStamps[i]);

                        var customLabel = new CustomAxisLabel(i, tempDate.ToString(DateFormat));
                        customLabels.Add(customLabel);
                    }

                    diagram.AxisX.CustomLabels.AddRange(customLabels);

                }
            }

            // Legend is replaced on every build rather than reused.
            AssociatedObject.Legend = EnergyChartUtils.CreateLegend();

            CreateBarsTitle();
        }

        /// <summary>
        /// Replaces all chart titles with one bold, left-aligned title made from the first selected
        /// parameter, and stores that text in ChartDisplayName.
        /// </summary>
        private void CreateBarsTitle()
        {
            AssociatedObject.Titles.Clear();

            Title t = new Title();

            var title = WidgetData.SelectedParameters.First().ToString() ?? "";
            ChartDisplayName = title;

            t.Content = title;
            t.HorizontalAlignment = HorizontalAlignment.Left;
            t.FontSize = 12;

            t.FontWeight = FontWeights.Bold;
            t.Margin = new Thickness(30, 0, 0, 10);
            t.VerticalAlignment = VerticalAlignment.Top;

            AssociatedObject.Titles.Add(t);
        }

        /// <summary>
        /// Returns the description of the main resolution, or an empty string when no bars data or
        /// resolution is set.
        /// </summary>
        public override string GetResolution( )
        {
            if (WidgetData != null && WidgetData.ResolutionObject != null)
            {
                return EnumHelper.Description(WidgetData.ResolutionObject.Resolution);
            }

            return string.Empty;
        }

        /// <summary>
        /// In compare mode this returns the compare-to resolution; otherwise the sub-resolution, or
        /// an empty string when no data is set.
        /// </summary>
        public override string GetSubResolution( )
        {
            if (WidgetData != null && WidgetData.ResolutionObject != null && WidgetData.ResolutionObject.CompareTo)
            {
                return EnumHelper.Description(WidgetData.ResolutionObject.CompareToResolution);
            }

            if (WidgetData != null && WidgetData.ResolutionObject != null)
            {
                return EnumHelper.Description(WidgetData.ResolutionObject.SubResolution);
            }

            return string.Empty;
        }

        /// <summary>
        /// In compare mode the sub-resolution is reported as the compare resolution; outside
        /// compare mode this returns an empty string.
        /// </summary>
        public override string GetCompareResolution( )
        {
            if (WidgetData != null && WidgetData.ResolutionObject != null && WidgetData.ResolutionObject.CompareTo)
            {
                return EnumHelper.Description(WidgetData.ResolutionObject.SubResolution);
            }

            return string.Empty;
        }

        /// <summary>
        /// The compare offset applies only in compare mode; otherwise PQZTimeSpan.Zero is returned,
        /// so callers may subtract it unconditionally.
        /// </summary>
        public override PQZTimeSpan GetCompareOffset( )
        {
            if (WidgetData != null && WidgetData.ResolutionObject != null && WidgetData.ResolutionObject.CompareTo)
            {
                return WidgetData.CompareOffset;
            }

            return PQZTimeSpan.Zero;
        }


        /// <summary>
        /// Creates the bar series for the main data and the compare-to data side by side
        /// </summary>
        private void BuildCompareToBarSeries(IEnumerable<SeriesBase> barSeries, IEnumerable<SeriesBase> compareBarSeries, Client.EnergyModule.Data.Enums.Resolution resolution, XYDiagram2D diagram)
        {
            // Lists are materialized so main and compare series can be paired by index.
            var barSeriesList = barSeries.ToList();
            var compareBarSeriesList = compareBarSeries.ToList();
            _unitsToYAxisMap.Clear();
            List<double> BarsArgAxisGeometricAddition = new List<double>();
            List<double> CompareBarsArgAxisGeometricAddition = new List<double>();

            double lowestDataValue = 0;


            var converter = new BrushConverter();
            var deferedUnits = new Dictionary<string, string>();

            // Both collections must hold at least one series; otherwise nothing is drawn.
            if (barSeries == null || barSeries.Count() == 0 || compareBarSeries == null || compareBarSeries.Count() == 0)
                return;

            var paramArrangement = WidgetData.SelectedParameters.First().Display;

            var timeDateSeries = barSeries.First() as SeriesDateTime;
            var categorySerie = barSeries.First() as SeriesCategory;

            if (timeDateSeries != null && timeDateSeries.Values.Count > 0)
            {
                //BARS BASED ON TIME
                lowestDataValue = barSeries.Min(x => x.Values.Min());

                // Two parallel slot lists, sized from the first main series, hold the running
                // totals of main and compare bars at each position.
                for (int j = 0; j < barSeries.First().Values.Count; j++)
                {
                    CompareBarsArgAxisGeometricAddition.Add(0);
                    BarsArgAxisGeometricAddition.Add(0);

                }
            }
            else if (categorySerie != null && categorySerie.Values.Count() > 0)
            {
                //BARS BASED ON INDEX

                lowestDataValue = barSeries.Min(x => x.Values.Min());

                //Based on Index 
                for (int j = 0; j < categorySerie.Values.Count(); j++)
                {
                    CompareBarsArgAxisGeometricAddition.Add(0);
                    BarsArgAxisGeometricAddition.Add(0);

                }
            }

            for (int i = 0; i < barSeriesList.Count; i++)
            {
                var mainSerie = barSeriesList[i];
                SeriesBase compareSerie = null;

                if (i >= compareBarSeriesList.Count) //there's no compareto series for this one
                {
                    if (mainSerie is SeriesDateTime)
                    {
                        compareSerie = new SeriesDateTime
                        {
                            TimeStamps = new List<PQZDateTime>((mainSerie as SeriesDateTime).TimeStamps)
                        };
                    }
                    else if (mainSerie is SeriesCategory)
                    {
                        compareSerie = new SeriesCategory
                        {
                            Labels = new List<string>((mainSerie as SeriesCategory).Labels)
                        };
                    }

                    if (compareSerie != null)
                    {
                        foreach (var val in mainSerie.Values)
                        {
                            compareSerie.Values.Add(0);
                        }

                        compareSerie.Name = mainSerie.Name;
                        compareSerie.Units = mainSerie.Units;
                    }

                }
                else
                {
                    compareSerie = compareBarSeriesList[i];
                }


                XYSeries2D mainDataItemSeries = null;
                XYSeries2D compareDataItemSeries = null;

                // Percentage pairs are plain side-by-side bars; the compare bar gets the
                // transparent model so it reads as a ghost of the main bar.
                if (mainSerie.Units == EnumHelper.Description(Units.UnitsEnum.STD_PERCENT))
                {
                    mainDataItemSeries = new BarSideBySideSeries2D();
                    compareDataItemSeries = new BarSideBySideSeries2D();
                    (compareDataItemSeries as BarSideBySideSeries2D).Model = new TransparentBar2DModel();
                    deferedUnits[mainSerie.Units] = mainSerie.Units;
                }
                else if (mainSerie.Units == EnumHelper.Description(Units.UnitsEnum.PerWCase))
                {
                    // PerWCase stacks only when every main series shares the first series' units;
                    // with mixed units the pair is drawn side by side.
                    if (barSeries.All(x => x.Units == barSeries.First().Units))
                    {
                        mainDataItemSeries = new BarSideBySideStackedSeries2D() { StackedGroup = 1 };
                        compareDataItemSeries = new BarSideBySideStackedSeries2D() { StackedGroup = 2 };
                        (compareDataItemSeries as BarSideBySideStackedSeries2D).Model = new TransparentBar2DModel();
                    }
                    else
                    {
                        mainDataItemSeries = new BarSideBySideSeries2D();
                        compareDataItemSeries = new BarSideBySideSeries2D();
                        (compareDataItemSeries as BarSideBySideSeries2D).Model = new TransparentBar2DModel();
                    }

                    deferedUnits[mainSerie.Units] = mainSerie.Units;
                }
                else
                {
                    // Main bars stack in group 1 and compare bars in group 2, so all main series
                    // form one stack next to one stack of compare series at each position.
                    mainDataItemSeries = new BarSideBySideStackedSeries2D() { StackedGroup = 1 };
                    compareDataItemSeries = new BarSideBySideStackedSeries2D() { StackedGroup = 2 };
                    (compareDataItemSeries as BarSideBySideStackedSeries2D).Model = new TransparentBar2DModel();

                    deferedUnits[mainSerie.Units] = mainSerie.Units;
                    mainSerie.Units = mainSerie.Units;
                }


                mainDataItemSeries.DisplayName = mainSerie.Name;
                compareDataItemSeries.DisplayName = compareSerie.Name;

                int idx = 0;

                var sserie = mainSerie as SeriesDateTime;
                var cserie = mainSerie as SeriesCategory;

                if (sserie != null && sserie.Values.Count > 0)
                {
                    for (int j = 0; j < sserie.Values.Count; j++)
                    {
                        var value = mainSerie.Values[j];
                        // Values are read at the same index, so a compare series is expected to
                        // have at least as many values as its main series.
                        var compare_value = compareSerie.Values[j];
                        if (lowestDataValue > value || lowestDataValue > compare_value)
                            lowestDataValue = Math.Min(value, compare_value);

                        // Totals are always summed here, because in compare mode both groups are
                        // stacked or paired and the axis top must fit the larger sum.
                        BarsArgAxisGeometricAddition[idx] += value;
                        CompareBarsArgAxisGeometricAddition[idx] += compare_value;

                        SeriesPoint thisValue = new SeriesPoint(j, mainSerie.Values[j]);

                        thisValue.Tag = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(sserie.TimeStamps[j]);

                        mainDataItemSeries.Points.Add(thisValue);

                        SeriesPoint compareValue = new SeriesPoint(j, compareSerie.Values[j]);

                        // true as tag marks a compare point; the crosshair checks for a Boolean
                        // tag to format it with the offset date.
                        compareValue.Tag = true;

                        compareDataItemSeries.Points.Add(compareValue);

                        idx++;
                    }
                }
                else if (cserie != null && cserie.Values.Count > 0)
                {
                    for (int j = 0; j < cserie.Values.Count(); j++)
                    {
                        var value = mainSerie.Values.ElementAt(j);
                        var compare_value = compareSerie.Values.ElementAt(j);

                        //zero filtering interfers in correct compare with bars (resulttable, peak, coincident, cumulative)
                        if (value == 0 && compare_value == 0)
                        {
                            idx++;
                            continue;
                        }

                        if (lowestDataValue > value || lowestDataValue > compare_value)
                            lowestDataValue = Math.Min(value, compare_value);

                        BarsArgAxisGeometricAddition[idx] += value;
                        CompareBarsArgAxisGeometricAddition[idx] += compare_value;

                        mainDataItemSeries.Points.Add(new SeriesPoint(cserie.Labels[j], value));

                        SeriesPoint compareValue = new SeriesPoint(cserie.Labels[j], compare_value);

                        compareValue.Tag = true;

                        compareDataItemSeries.Points.Add(compareValue);
                        idx++;
                    }
                }

                mainDataItemSeries.Tag = mainSerie;
                compareDataItemSeries.Tag = compareSerie;

                // The compare bar reuses the main bar's brush, with the transparent model keeping
                // them apart visually.
                System.Windows.Media.SolidColorBrush solidColorBrush = null;
                if (!string.IsNullOrEmpty(mainSerie.Color))
                {
                    solidColorBrush = converter.ConvertFromString(mainSerie.Color) as SolidColorBrush;
                    mainDataItemSeries.Brush = solidColorBrush;
                }

                diagram.Series.Add(mainDataItemSeries);

                if (solidColorBrush == null)
                {
                    // Without a color string, the palette color is picked by the main series'
                    // index in the diagram. Pairs sit at 0/1, 2/3 and so on, so the second main
                    // series uses Palette[2].
                    solidColorBrush = new SolidColorBrush(AssociatedObject.Palette[diagram.Series.IndexOf(mainDataItemSeries)]);
                }

                compareDataItemSeries.Brush = solidColorBrush;

                diagram.Series.Add(compareDataItemSeries);

                FindOrCreateSeries(diagram, mainSerie, mainDataItemSeries);

                FindOrCreateSeries(diagram, compareSerie, compareDataItemSeries);

                // Axis top is the larger of the two tallest totals. Example: main slots [5,2] and
                // compare slots [3,7] give 7.
                float division = Math.Max((float)BarsArgAxisGeometricAddition.Max(), (float)CompareBarsArgAxisGeometricAddition.Max());

                // This block sits inside the per-series loop, so axis ranges and labels are
                // recomputed after each pair from the running totals, and the last pass decides
                // the final values.
                foreach (var w in _unitsToYAxisMap)
                {
                    SetAxisY2DMinMax(w.Value, division, Math.Min(0, lowestDataValue));
                    w.Value.CustomLabels.Clear();

                    var customLabels = new List<CustomAxisLabel>();

                    var pLabel = w.Key;
                    var dlabel = w.Key != EnumHelper.Description(Units.UnitsEnum.PerWCase) ? w.Key : deferedUnits[w.Key];

                    customLabels = CalculateYXAxisLabels(pLabel, dlabel, 0, division);
                    w.Value.CustomLabels.AddRange(customLabels);

                }

                if (diagram.AxisX == null)
                    diagram.AxisX = new AxisX2D();


                if (barSeries != null && barSeries.Count() > 0)
                {

                    diagram.AxisX.CustomLabels.Clear();
                    var customLabels = new List<CustomAxisLabel>();

                    var tSeries = barSeries.First() as SeriesDateTime;
                    if (tSeries != null && tSeries.Values != null)
                    {
                        var serieBase = barSeries.First().Values;


                        // Same index-based local date labels as the single build, placed at the
                        // numeric arguments of time points.
                        for (int m = 0; m < serieBase.Count; m++)
                        {
                            var DateFormat = EnergyChartUtils.GetDateTimeFormat(WidgetData.ResolutionObject);

                            PQZDateTime tempDate = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(tSeries.TimeStamps[m]);

                            var customLabel = new CustomAxisLabel(m, tempDate.ToString(DateFormat));
                            customLabels.Add(customLabel);
                        }

                        diagram.AxisX.CustomLabels.AddRange(customLabels);

                    }
                }

                AssociatedObject.Legend = EnergyChartUtils.CreateLegend();

                // Adds the feeder title for the selected feeders, then the parameter title is set
                // by CreateBarsTitle.
                EnergyChartUtils.CreateTitile(AssociatedObject.Titles, iw.WidgetData.Item1.SelectedFeeders, WidgetData.FeederParameterMap, true);

                CreateBarsTitle();
            }
        }
    }
}
