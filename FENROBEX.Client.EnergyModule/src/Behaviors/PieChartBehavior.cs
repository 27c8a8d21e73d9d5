/*
 * Draws a pie chart on a DevExpress ChartControl from the WidgetPieData held by the widget view
 * model found in the control's Tag. On load the behavior picks up that view model, registers
 * itself on it and listens for DataSourceChanged on the pie data; a soft load with series already
 * present builds the chart at once. Each rebuild clears the diagram, adds one pie for the main
 * energy series and, when the resolution asks for comparison, one for the compare series, then
 * refills _chartDataSource with timestamped points for both sets. Crosshair drawing rewrites each
 * label as series name and formatted value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using DevExpress.Xpf.Charts;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Client.EnergyModule.Utils;
using FENROBEX.Data.EnergyModule;
using FENROBEX.Client.EnergyModule.ViewModel;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Client.EnergyModule.Data.Widgets;
using FENROBEX.Client.Infrastructers;
using FENROBEX.Translator;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Data.Energy.DataSource;
using SeriesData = FENROBEX.CommonUI.Data.SeriesData;
using Units = FENROBEX.Data.Common.Units;

namespace FENROBEX.Client.EnergyModule.Behaviors
{
    public class PieChartBehavior : BaseChartBahavior
    {
        /// <summary>
        /// Re-read from iw on every access, so it is null whenever iw, its WidgetData or Item2 is
        /// missing, or Item2 is not WidgetPieData.
        /// </summary>
        private WidgetPieData PieData => iw?.WidgetData?.Item2 as WidgetPieData;
        /// <summary>
        /// Keeps OnAttached from subscribing the Loaded and crosshair handlers a second time on the
        /// same instance.
        /// </summary>
        private bool _isSubscribed = false;

        protected override void OnAttached()
        {
            base.OnAttached();
            if (!_isSubscribed)
            {
                AssociatedObject.Loaded += AssociatedObject_Loaded;
                AssociatedObject.CustomDrawCrosshair += AssociatedObject_CustomDrawCrosshair;
                _isSubscribed = true;
            }
        }

        protected override void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            base.AssociatedObject_Loaded(sender,e);
            // The view model is taken from Tag on every load, so a Tag changed between loads is
            // picked up the next time the chart loads.
            iw = AssociatedObject.Tag as CustomWidgetBaseViewModel;
            if (iw != null)
            {
                // Subscribed only when iw carries WidgetPieData.
                if (PieData != null)
                {
                    // Removing before adding leaves exactly one subscription when Loaded fires
                    // more than once for the same control.
                    PieData.DataSourceChanged -= DataSourceChanged;
                    PieData.DataSourceChanged += DataSourceChanged;
                }
                iw.Behavior = this;
                // When the view model is soft-loading and series already exist, the chart is built
                // now instead of waiting for DataSourceChanged; clearing IsOnSoftLoad stops a
                // later Loaded from rebuilding it again.
                if (iw.IsOnSoftLoad && PieData != null && PieData.EnergySeries != null)
                {
                    DataSourceChanged(null, null);
                    iw.IsOnSoftLoad = false;
                }

            }
        }

        /// <summary>
        /// Only the first crosshair group is handled; each of its elements gets the text
        /// "DisplayName : value" and its point brush is drawn at half opacity. Any exception is
        /// logged so drawing carries on.
        /// </summary>
        protected override void AssociatedObject_CustomDrawCrosshair(object sender, CustomDrawCrosshairEventArgs e)
        {
            try
            {
                if (e.CrosshairElementGroups != null)
                    if (e.CrosshairElementGroups.Count > 0)
                    {
                        var crossHairElementGroup = e.CrosshairElementGroups[0];
                        var x = crossHairElementGroup.CrosshairElements[0];

                        foreach (var crossHairElement in crossHairElementGroup.CrosshairElements)
                        {

                            var formattedvalue = FormatValue(crossHairElement, crossHairElement.SeriesPoint.Value);
                            crossHairElement.LabelElement.Text = crossHairElement.Series.DisplayName + " : " + formattedvalue;
                            crossHairElement.SeriesPoint.Brush.Opacity = 0.5;

                        }
                    }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        private void DataSourceChanged(object sender, EventArgs e)
        {
            // Runs the whole rebuild synchronously on the behavior's dispatcher thread, where
            // chart elements may be changed; an exception anywhere inside is logged, and the
            // visual state and message at the end are then left as they were.
            Dispatcher.Invoke(() =>
            {
                try
                {
                    SimpleDiagram2D diagram;
                    // The diagram is created with right padding only on the first rebuild; later
                    // rebuilds reuse it and just clear its series.
                    if (AssociatedObject.Diagram == null)
                    {
                        AssociatedObject.Padding = new Thickness(0, 0, 5, 0);
                        diagram = new SimpleDiagram2D();
                        AssociatedObject.Diagram = diagram;
                    }
                    else
                    {
                        diagram = AssociatedObject.Diagram as SimpleDiagram2D;

                    }
                    diagram.Series.Clear();

                    BuildPieSeries(PieData.EnergySeries, diagram);

                    // A fresh data source per rebuild, so series from the previous data set never
                    // linger next to the new ones.
                    _chartDataSource = new PieWidgetChartDataSource();

                    foreach (var series in PieData.EnergySeries)
                    {
                        // Each series is treated as SeriesDateTime, with value i paired to
                        // TimeStamps[i]; the timestamp list must be at least as long as the value
                        // list.
                        var convertedSeries = series as SeriesDateTime;
                        SeriesData serie = new SeriesData();
                        serie.SeriesName = series.Name;
                        serie.Units = series.Units;
                        for (var i = 0; i < series.Values.Count; i++)
                        {
                            var doubleval = series.Values[i];
                            // Every value is stored with status OK and narrowed from its numeric
                            // type to float for Y.
                            var point = new FENROBEX.CommonUI.Data.Point()
                            {
                                Status = DataValueStatus.OK,
                                Y = (float)doubleval,
                                UtcTimeStamp = convertedSeries.TimeStamps[i]
                            };
                            serie.Points.Add(point);
                        }
                        if (_chartDataSource.Series == null)
                        {
                            _chartDataSource.Series = new List<SeriesData>();
                        }
                        _chartDataSource.Series.Add(serie);
                    }


                    // The compare set is drawn and stored only when the widget's resolution object
                    // has CompareTo set.
                    if (iw.WidgetData != null && iw.WidgetData.Item2 != null &&
                        iw.WidgetData.Item2.ResolutionObject != null &&
                        iw.WidgetData.Item2.ResolutionObject.CompareTo)
                    {
                        BuildPieSeries(PieData.EnergyCompareToSeries, diagram);
                        foreach (var series in PieData.EnergyCompareToSeries)
                        {
                            var convertedSeries = series as SeriesDateTime;
                            SeriesData serie = new SeriesData();
                            serie.SeriesName = series.Name;
                            serie.Units = series.Units;
                            for (var i = 0; i < series.Values.Count; i++)
                            {
                                var doubleval = series.Values[i];
                                // Compare timestamps are moved back by CompareOffset: a point
                                // stamped at 1000 ticks with an offset of 200 ticks is stored at
                                // 800 ticks.
                                var point = new FENROBEX.CommonUI.Data.Point()
                                {
                                    Status = DataValueStatus.OK,
                                    Y = (float)doubleval,
                                    UtcTimeStamp = new TelroLor.PQZDateTime(convertedSeries.TimeStamps[i].TicksTelroLor  - PieData.CompareOffset.TicksDateTimeFormat)
                                };
                                serie.Points.Add(point);
                            }
                            if (_chartDataSource.CompareSeries == null)
                            {
                                _chartDataSource.CompareSeries = new List<SeriesData>();
                            }
                            _chartDataSource.CompareSeries.Add(serie);
                        }
                    }

                    // Reached only after a rebuild without exceptions: the widget returns to its
                    // normal state and its notification text is cleared.
                    iw.VisualState = WizardVisualState.Normal;
                    iw.NotificationMessage = "";
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex);
                }
            });

        }

        /// <summary>
        /// Adds one PieSeries2D to the diagram with one slice per input series; a null or empty
        /// list adds nothing and leaves legend and title untouched.
        /// </summary>
        private void BuildPieSeries(List<SeriesBase> tariffSeries, SimpleDiagram2D diagram)
        {
            if (tariffSeries == null || tariffSeries.Count == 0)
                return;

            // One power-of-ten scale is chosen from the largest value across all series, so every
            // slice and the unit label share one prefix.
            var valuePower = NumericFormatUtils.GetValuePower(tariffSeries.Max(x => x.Values.Max()));
            var prefix = NumericFormatUtils.GetPrefixKey(valuePower);

            PieSeries2D series;
            if (tariffSeries.First().Units != EnumHelper.Description(Units.UnitsEnum.EventsCount))
                series = CreatePieSeries(prefix + tariffSeries.First().Units);
            else
                series = CreatePieSeries(prefix + tariffSeries.First().Units);

            foreach (var ts in tariffSeries)
            {
                // Only the first value of each series becomes its slice, rounded to three digits
                // for the shared scale.
                double d = (double)ts.Values.First();
                d = NumericFormatUtils.RoundValue(d, valuePower, 3);
                var seriesPoint = new SeriesPoint(ts.Name, d);
                string colour = ts.Color;
                if (!String.IsNullOrEmpty(colour))
                {
                    // An unparseable colour string makes ColorConverter throw, which ends the
                    // whole rebuild in the caller's catch; an empty colour keeps the chart's
                    // default brush.
                    var col = (Color)ColorConverter.ConvertFromString(colour);
                    seriesPoint.Brush = new SolidColorBrush(col);
                }
                series.Points.Add(seriesPoint);
            }

            diagram.Series.Add(series);

            // Legend and title are rebuilt on every call; titles are cleared first, so drawing
            // both main and compare pies still leaves one title.
            AssociatedObject.Legend = EnergyChartUtils.CreateLegend();
            CreatePieTitle();
        }

        private void CreatePieTitle()
        {
            var title = AssociatedObject.Titles;
            title.Clear();

            // The first selected parameter names the chart; the text is also stored in
            // ChartDisplayName.
            string name = PieData.SelectedParameters.First().ToString();
            if (name == null) name = "";
            ChartDisplayName = name;


            var t = new Title();
            t.Content = name;
            t.HorizontalAlignment = HorizontalAlignment.Left;

            t.FontSize = 12;
            t.FontWeight = FontWeights.Bold;
            t.Margin = new Thickness(30, 0, 0, 10);
            t.VerticalAlignment = VerticalAlignment.Top;

            title.Add(t);
        }

        /// <summary>
        /// HoleRadiusPercent 0 draws a full pie rather than a ring. In the patterns {V:N3} is the
        /// value with three decimals, {VP:P2} its share of the total and {A} the point argument,
        /// which here is the series name; a slice of 12.5 out of 50 with units "kWh" reads "12.500
        /// kWh (25.00%)".
        /// </summary>
        private PieSeries2D CreatePieSeries(object units)
        {
            PieSeries2D series = new PieSeries2D();
            series.HoleRadiusPercent = 0;
            series.ToolTipPointPattern = "{V:N3} " + units + " ({VP:P2})";
            series.LegendTextPattern = "{A}";
            series.LabelsVisibility = true;
            series.Label = new SeriesLabel();
            series.Label.TextPattern = "{V:N3} " + units + " ({VP:P2})";

            return series;
        }
    }
}
