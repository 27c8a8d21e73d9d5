/*
 * Builds a scatter chart of power-quality events for a report. Each event becomes a point whose X
 * and Y come from ScatterEventsChartUtils, and a tolerance area chosen by the chart type is drawn
 * over it. AddSeries drives the work: CreatePointSeries makes one point series per feeder, or one
 * per component when there is no feeder grouping, each through CreateSeriesDataMinMax, which
 * filters the events and records the point ranges. Those ranges set both axes and the area layer.
 * The X range is also kept in _currentMinX and _currentMaxX so BuildChart can place custom X
 * labels. CreateDisplayName builds the title from the chart type and the component names grouped
 * by server.
 */
using DevExpress.XtraCharts;
using DevExpress.XtraReports.UI;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Data.Investigation.Utils;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Events;
using FENROBEX.Tasks.ExportBasedOnTemplateTask.Data;
using FENROBEX.Tasks.ExportBasedOnTemplateTask.Utils;
using FENROBEX.Translator;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace FENROBEX.Tasks.ExportBasedOnTemplateTask.Layout
{
    public class ScatterEventsChart : CommonAxesChart
    {
        private const int MAX_POINTS_COUNT_TO_DISABLED_CURVE = 50;
        private const int MAX_POINTS_COUNT_TO_DISPLAY_MARKERS = 20;

        /// <summary>
        /// X range chosen in AddSeries and read by BuildChart to compute custom labels; both fields
        /// stay 0 until AddSeries has stored a range.
        /// </summary>
        protected double _currentMinX;
        protected double _currentMaxX;

        /// <summary>
        /// Links each events data source to the chart series drawn for it. It is replaced by a new
        /// dictionary on every CreatePointSeries call, and in the feeder case the key is the
        /// per-feeder container, not the component-level source.
        /// </summary>
        protected Dictionary<EventsSeriesDataSource, Series> _componentSeriesToSeriesDataSource;

        /// <summary>
        /// Casts the base data source; it is null when the chart was given another
        /// ChartDataSourceBase type, and the members here dereference it without a check.
        /// </summary>
        protected ScatterEventsChartDataSource ScatterEventsChartDataSource
        {
            get
            {
                return _chartDataSource as ScatterEventsChartDataSource;
            }
        }

        /// <summary>
        /// Title prefix used for CUSTOM chart types, taken from the description of the
        /// DisturbanceEvents display type.
        /// </summary>
        protected readonly string DEAULT_DISPLAY_NAME = EnumHelper.Description(ChartDisplayType.DisturbanceEvents);

        public ScatterEventsChart(ChartDataSourceBase chartData
                                 , TaskConfigurationData taskConfigurations) : base(chartData, taskConfigurations)
        {
        }

        protected override XRChart BuildChart()
        {
            // Returns null instead of a chart when the base builds no chart or no diagram.
            XRChart chart = base.BuildChart();
            if (chart == null || chart.Diagram == null)
                return null;

            XYDiagram diagram = chart.Diagram as XYDiagram;

            // Labels are computed from the X range that AddSeries stored; if no range was stored,
            // minimum and maximum are both 0.
            List<CustomAxisLabel> axisXLabels = CalculateAxisLabels(_currentMinX, _currentMaxX);

            if (diagram != null)
            {
                // Clearing first makes the computed labels replace any existing custom labels
                // rather than add to them.
                diagram.AxisX.CustomLabels.Clear();
                diagram.AxisX.CustomLabels.AddRange(axisXLabels.ToArray());
            }

            return chart;
        }

        protected override void AddSeries(XRChart chart)
        {
            List<SeriesDataMinMax> points = CreatePointSeries(chart);

            for (int i = 0; i < points.Count; i++)
            {
                SeriesDataMinMax seriesData = points[i];
                chart.Series.Add(seriesData.Series);
            }

            // With no series at all, the axes and area layer are left as the base configured them.
            if (chart.Series.Count == 0)
                return;

            XYDiagram diagram = chart.Diagram as XYDiagram;

            // The X range is picked from every series' own range according to the chart type
            // settings, and stored so BuildChart places its custom labels over the same span.
            Tuple<long, long> axisXMinMax = ScatterEventsChartUtils.GetAxisXMinMaxByType(ScatterEventsChartDataSource.ScatterEventsChartSettings
                                                                                        , points.Select(x => x.XminMax).ToList());

            _currentMinX = axisXMinMax.Item1;
            _currentMaxX = axisXMinMax.Item2;

            SetAxisX(diagram.AxisX, axisXMinMax);

            Tuple<float, float> axisYMinMax = ScatterEventsChartUtils.GetAxisYMinMaxByType(ScatterEventsChartDataSource.ScatterEventsChartSettings
                                                                                        , points.Select(y => y.YminMax).ToList());
            SetAxisY(diagram.AxisY, axisYMinMax);

            // A range holder without a series carries the final axis ranges to the area layer, so
            // the tolerance shape spans the whole plotted area rather than a single series.
            SeriesDataMinMax copyCurve = new SeriesDataMinMax
            {
                XminMax = axisXMinMax,
                YminMax = axisYMinMax
            };

            AddAreaLayerToChart(chart, copyCurve);
        }

        /// <summary>
        /// Overrides the base step with an empty body, so this chart does no point count adjustment
        /// here.
        /// </summary>
        protected override void UpdateNumberOfPointsInChart()
        {
        }

        protected override List<CustomAxisLabel> CalculateAxisLabels(double minValue, double maxValue)
        {
            List<CustomAxisLabel> customLabels = new List<CustomAxisLabel>();
            List<AxisLabelPoint> axisLabelsPoints = null;

            // SEMI_F47_0706 charts get a fixed label set that ignores minValue and maxValue; other
            // types derive labels from the range. Each AxisLabelPoint becomes a label showing its
            // formatted time at its numeric position.
            if (ScatterEventsChartDataSource.ScatterEventsChartSettings.ScatterEventChartType != ScatterEventChartTypeEnum.SEMI_F47_0706)
            {
                axisLabelsPoints = ScatterEventsChartUtils.CalculateAxisLabels(minValue, maxValue);
            }
            else
            {
                axisLabelsPoints = ScatterEventsChartUtils.CalculateSEMI_F47_0706AxisXLabels();
            }

            foreach (AxisLabelPoint point in axisLabelsPoints)
            {
                CustomAxisLabel label = new CustomAxisLabel(point.FormattedTime, point.Value);
                customLabels.Add(label);
            }

            return customLabels;
        }

        /// <summary>
        /// Builds every point series, assigns colors and records each series in
        /// _componentSeriesToSeriesDataSource.
        /// </summary>
        private List<SeriesDataMinMax> CreatePointSeries(XRChart chart)
        {
            List<SeriesDataMinMax> result = new List<SeriesDataMinMax>();
            // Rebuilt on each call so series from an earlier build are not kept.
            _componentSeriesToSeriesDataSource = new Dictionary<EventsSeriesDataSource, Series>();

            IEnumerable<EventsSeriesDataSource> eventsSeries = ScatterEventsChartDataSource.GetEventsSeriesValues();
            // One counter runs across all components and feeders, so consecutive series take
            // consecutive palette entries.
            int colorIndex = 0;

            foreach (EventsSeriesDataSource esds in eventsSeries)
            {
                // A non-empty feeder map splits the component's events into one series per feeder;
                // otherwise all its events go into a single series.
                Dictionary<uint, IEnumerable<EventDataSource>> byFeeders = ScatterEventsChartDataSource.GetFeederToEvetsByComponent(esds.ComponentID);

                if (byFeeders.Count > 0)
                {
                    List<SeriesDataMinMax> series = CreatePointsByFeeder(chart, esds, byFeeders, ref colorIndex);
                    result.AddRange(series);
                }
                else
                {
                    List<SeriesDataMinMax> seriesValues = CreatePointsByComponent(chart, esds, ref colorIndex);
                    result.AddRange(seriesValues);
                }
            }

            return result;
        }

        private List<SeriesDataMinMax> CreatePointsByFeeder(XRChart chart, EventsSeriesDataSource eventsSeries, Dictionary<uint, IEnumerable<EventDataSource>> eventsByFeeders, ref int colorIndex)
        {
            List<SeriesDataMinMax> result = new List<SeriesDataMinMax>();
            SystemElectricalMap seMap;
            // When the component has no electrical map, seMap stays null and GetFeedersWithNames
            // receives null.
            _taskConfigurations.ComponentsElectricalMap.TryGetValue(eventsSeries.ComponentID, out seMap);

            Dictionary<uint, string> feedersWithNames = EventsChartUtils.GetFeedersWithNames(eventsSeries, seMap);

            foreach (uint feederId in eventsByFeeders.Keys)
            {
                List<long> xValues = new List<long>();
                List<float> yValues = new List<float>();

                IEnumerable<EventDataSource> events = eventsByFeeders[feederId];

                // The series name is the component name and the feeder name joined by a space.
                // Every feeder key in eventsByFeeders needs an entry in feedersWithNames, or the
                // indexer throws KeyNotFoundException.
                Series seriesXY2D = new Series(GetComponentName(eventsSeries.ComponentID) + " " + feedersWithNames[feederId], ViewType.Point);
                seriesXY2D.LabelsVisibility = DevExpress.Utils.DefaultBoolean.False;
                seriesXY2D.CrosshairLabelPattern = "";
                seriesXY2D.ArgumentScaleType = ScaleType.Numerical;

                // The events variable is replaced by the filtered sequence; the range used later
                // comes from copyCurve.
                SeriesDataMinMax copyCurve = CreateSeriesDataMinMax(ref events, seriesXY2D, out xValues, out yValues);

                EventsSeriesDataSource evSeries = null;
                // A series is kept only when a per-feeder container exists for this component and
                // feeder. Otherwise the built series is not returned, but colorIndex still
                // advances below.
                if (ScatterEventsChartDataSource.TryGetEventsContainer(eventsSeries.ComponentID, feederId, out evSeries))
                {
                    copyCurve.Series = seriesXY2D;
                    result.Add(copyCurve);
                    // The container takes the series name, so code that reads ComponentName sees
                    // the component-plus-feeder label.
                    evSeries.ComponentName = seriesXY2D.Name;
                    _componentSeriesToSeriesDataSource[evSeries] = seriesXY2D;

                    PointSeriesView view = seriesXY2D.View as PointSeriesView;

                    // Ten palette entries are cycled by colorIndex; for example, index 12 selects
                    // entry 2.
                    Color lineColor = chart.GetPaletteEntries(10)[colorIndex % 10].Color;

                    // A color already set on the container wins. Otherwise the palette color is
                    // used and written back, so the source keeps that color.
                    if (!evSeries.Color.HasValue)
                    {
                        view.Color = lineColor;

                        var mediaColor = lineColor.ConvertDrawingColorToMediaColor();
                        evSeries.SetColor(mediaColor);
                    }
                    else
                    {
                        view.Color = evSeries.Color.Value.ConvertMediaColorToDrawingColor();
                    }
                }

                colorIndex++;
            }

            return result;
        }

        private List<SeriesDataMinMax> CreatePointsByComponent(XRChart chart, EventsSeriesDataSource eventsSeries, ref int colorIndex)
        {
            List<SeriesDataMinMax> result = new List<SeriesDataMinMax>();
            List<long> xValues = new List<long>();
            List<float> yValues = new List<float>();

            string seriesText = GetComponentName(eventsSeries.ComponentID);
            Series seriesXY2D = new Series(seriesText, ViewType.Point);
            seriesXY2D.CrosshairLabelPattern = "";
            // The component-level source takes the plain component name as its ComponentName.
            eventsSeries.ComponentName = seriesText;
            seriesXY2D.ArgumentScaleType = ScaleType.Numerical;
            seriesXY2D.LabelsVisibility = DevExpress.Utils.DefaultBoolean.False;

            IEnumerable<EventDataSource> events = eventsSeries.GetEventsDataSourceList();

            SeriesDataMinMax copyCurve = CreateSeriesDataMinMax(ref events, seriesXY2D, out xValues, out yValues);
            PointSeriesView view = seriesXY2D.View as PointSeriesView;
            Color lineColor = chart.GetPaletteEntries(10)[colorIndex % 10].Color;

            _componentSeriesToSeriesDataSource[eventsSeries] = seriesXY2D;
            // A stored color is applied to the view. Without one, the palette color is converted
            // and saved on the source, and the view is not given a color here.
            if (!eventsSeries.Color.HasValue)
            {
                var mediaColor = lineColor.ConvertDrawingColorToMediaColor();
                eventsSeries.SetColor(mediaColor);
            }
            else
            {
                view.Color = eventsSeries.Color.Value.ConvertMediaColorToDrawingColor();
            }

            colorIndex++;

            copyCurve.Series = seriesXY2D;
            result.Add(copyCurve);

            return result;
        }

        /// <summary>
        /// Filters the events, adds one point per entry from GetPointsToEventsDSList and returns
        /// the X and Y range of those points; ref lets the caller see the filtered sequence.
        /// </summary>
        private SeriesDataMinMax CreateSeriesDataMinMax(ref IEnumerable<EventDataSource> events, DevExpress.XtraCharts.Series seriesXY2D, out List<long> xValues, out List<float> yValues)
        {
            SeriesDataMinMax copyCurve = new SeriesDataMinMax();
            xValues = new List<long>();
            yValues = new List<float>();

            // Filters run in this order: aggregation over the configured duration in seconds, then
            // masking, then the SEMI_F47_0706 duration limit, so the later filters see aggregated
            // events.
            if (ScatterEventsChartDataSource.ChartDisplaySettings.IsPQEventsAggregated)
            {
                events = InvestigationUtils.AggregatePQEvents(events, PQZTimeSpan.FromSeconds(ScatterEventsChartDataSource.ChartDisplaySettings.EventAggregatedDuration));
            }

            if (ScatterEventsChartDataSource.ChartDisplaySettings.HideMaskedEvents)
            {
                // This also drops any event that is not a PQEvent, and ToList evaluates the chain
                // at this point.
                events = events.Where(eDS => eDS.Event is PQEvent && !eDS.Event.IsMask).ToList();
            }

            if (ScatterEventsChartDataSource.ScatterEventsChartSettings.ScatterEventChartType == ScatterEventChartTypeEnum.SEMI_F47_0706)
            {
                // SEMI_F47_0706 keeps only PQEvents lasting at most one second; for example, 0.5 s
                // is kept and 1.2 s is dropped.
                events = events.Where(eDS => eDS.Event is PQEvent && ((PQEvent)eDS.Event).Duration.TotalSeconds <= 1);
            }

            // Each entry's key is an X and Y pair; its value is kept in the point's Tag so it
            // travels with the point.
            foreach (var point in ScatterEventsChartUtils.GetPointsToEventsDSList(events))
            {
                SeriesPoint sp = new SeriesPoint(point.Key.Item1, point.Key.Item2);
                sp.Tag = point.Value;
                seriesXY2D.Points.Add(sp);

                xValues.Add(point.Key.Item1);
                yValues.Add(point.Key.Item2);
            }

            // The sentinels only feed the range when points exist. With no points, XminMax and
            // YminMax keep whatever SeriesDataMinMax starts with.
            long min = Int64.MaxValue;
            long max = Int64.MinValue;

            float yMin = Single.MaxValue;
            float yMax = Single.MinValue;

            if (seriesXY2D.Points.Count > 0)
            {
                min = xValues.Min();
                max = xValues.Max();

                yMin = yValues.Min();
                yMax = yValues.Max();

                copyCurve.XminMax = new Tuple<long, long>(min, max);
                copyCurve.YminMax = new Tuple<float, float>(yMin, yMax);
            }

            return copyCurve;
        }

        private void SetAxisX(AxisX axisX, Tuple<long, long> xMinMax)
        {
            // {V} shows the raw argument value.
            axisX.Label.TextPattern = "{V}";
            axisX.WholeRange.SetMinMaxValues(xMinMax.Item1, xMinMax.Item2);
            // 1% side margins on both ranges keep points at the extremes off the plot edge.
            axisX.WholeRange.SideMarginsValue = 0.01;
            axisX.VisualRange.SideMarginsValue = 0.01;

            //Set the axis X to logarithmic but not for the SEMI_F47_0706
            if (ScatterEventsChartDataSource.ScatterEventsChartSettings.ScatterEventChartType != ScatterEventChartTypeEnum.SEMI_F47_0706)
            {
                // AddAreaLayerToChart sets Logarithmic again, true for every type and then false
                // for SEMI_F47_0706, so both places must agree when this changes.
                axisX.Logarithmic = true;
            }
        }

        private void SetAxisY(AxisY axisY, Tuple<float, float> yMinMax)
        {
            // Y values are shown with a percent sign. With AutoSideMargins off, the range stays at
            // exactly the given minimum and maximum.
            axisY.Label.TextPattern = "{V}%";
            axisY.WholeRange.SetMinMaxValues(yMinMax.Item1, yMinMax.Item2);
            axisY.WholeRange.AutoSideMargins = false;
        }

        protected override string CreateDisplayName()
        {
            // An explicit display name on the data source wins over any generated one.
            string displayName = _chartDataSource.DisplayName;
            if (!string.IsNullOrEmpty(displayName))
                return displayName;

            IEnumerable<Guid> componentIDs = _chartDataSource.GetAllComponentsIDs();

            displayName = GetDisplayNamePrefix();

            // With no components, the title is the type prefix alone.
            if (componentIDs == null || componentIDs.Count() == 0)
                return displayName;

            // Names are gathered server by server, so a component listed on two servers appears
            // twice.
            IEnumerable<string> servers = ScatterEventsChartDataSource.GetServersURLs();
            List<string> names = new List<string>();
            foreach (string serverURL in servers)
            {
                HashSet<Guid> componentsOnServer;
                if (!ScatterEventsChartDataSource.TryGetServerComponents(serverURL, out componentsOnServer))
                    continue;

                foreach (Guid cID in componentsOnServer)
                {
                    string name = GetComponentName(cID);
                    if (!string.IsNullOrEmpty(name))
                        names.Add(name);
                }
            }

            if (names.Count > 0)
            {
                displayName += ":";
            }

            // Semicolons are added only with two or more names: a single name A gives "Prefix: A",
            // while names A and B give "Prefix: A; B;".
            bool addSemiColon = names.Count > 1;

            // To avoid names with the same string append a semicolon to each component name.
            foreach (var name in names)
            {
                displayName += " " + name;

                if (addSemiColon)
                    displayName += ";";
            }

            return displayName;
        }

        /// <summary>
        /// Chart types not listed leave the prefix empty. IEEE1668 appends its subtype after " - "
        /// and needs IEEE1668Type to have a value, since .Value on an empty nullable throws
        /// InvalidOperationException.
        /// </summary>
        private string GetDisplayNamePrefix()
        {
            string prefix = string.Empty;

            switch (ScatterEventsChartDataSource.ScatterEventsChartSettings.ScatterEventChartType)
            {
                case ScatterEventChartTypeEnum.CBEM:
                case ScatterEventChartTypeEnum.NRS:
                case ScatterEventChartTypeEnum.ITIC:
                case ScatterEventChartTypeEnum.SEMI_F47_0706:
                case ScatterEventChartTypeEnum.AS61000_3100_B1:
                case ScatterEventChartTypeEnum.AS61000_3100_B2_B3:
                case ScatterEventChartTypeEnum.AS61000_3100_B4:
                case ScatterEventChartTypeEnum.AS61000_3107_B1:
                case ScatterEventChartTypeEnum.AS61000_330_B2:
                    prefix = EnumHelper.Description(ScatterEventsChartDataSource.ScatterEventsChartSettings.ScatterEventChartType);
                    break;
                case ScatterEventChartTypeEnum.IEEE1668:
                    prefix = EnumHelper.Description(ScatterEventsChartDataSource.ScatterEventsChartSettings.ScatterEventChartType);
                    prefix += " - " + ScatterEventsChartDataSource.ScatterEventsChartSettings.IEEE1668Type.Value;
                    break;
                case ScatterEventChartTypeEnum.CUSTOM:
                    prefix = DEAULT_DISPLAY_NAME;
                    break;
            }

            return prefix;
        }

        /// <summary>
        /// Draws the tolerance area for the chart type over the given range. AS61000_3100_B2_B3,
        /// AS61000_3100_B4 and AS61000_3107_B1 share one 1 to 22 kV layer, and NRS uses a fixed
        /// five-minute span. CUSTOM picks CBEM, NRS or ITIC from CustomScatterEventAreaType, draws
        /// nothing for other values and needs that setting to have a value.
        /// </summary>
        private void AddAreaLayerToChart(XRChart chart, SeriesDataMinMax seriesData)
        {
            XYDiagram diagram = chart.Diagram as XYDiagram;
            // X is made logarithmic for every type here and switched back only for SEMI_F47_0706,
            // which plots on a linear axis.
            diagram.AxisX.Logarithmic = true;
            switch (ScatterEventsChartDataSource.ScatterEventsChartSettings.ScatterEventChartType)
            {
                case ScatterEventChartTypeEnum.CBEM:
                    ScatterAreaUtils.AddCBEMAreaLayerToChart(chart, seriesData);
                    break;
                case ScatterEventChartTypeEnum.ITIC:
                    ScatterAreaUtils.AddITICAreaLayerToChart(chart, seriesData);
                    break;
                case ScatterEventChartTypeEnum.AS61000_3100_B1:
                    ScatterAreaUtils.AddAS61000AreaLayerToChartUnder1KV(chart, seriesData);
                    break;
                case ScatterEventChartTypeEnum.AS61000_3100_B2_B3:
                case ScatterEventChartTypeEnum.AS61000_3100_B4:
                case ScatterEventChartTypeEnum.AS61000_3107_B1:
                    ScatterAreaUtils.AddAS61000AreaLayerToChart1To22KV(chart, seriesData);
                    break;
                case ScatterEventChartTypeEnum.AS61000_330_B2:
                    ScatterAreaUtils.AddAS61000AreaLayerToChart66KV(chart, seriesData);
                    break;
                case ScatterEventChartTypeEnum.IEEE1668:
                    ScatterAreaUtils.AddIEEE1668AreaLayerToChart(chart, seriesData, ScatterEventsChartDataSource);
                    break;
                case ScatterEventChartTypeEnum.NRS:
                    ScatterAreaUtils.AddNRSAreaLayerToChart(chart, seriesData, PQZTimeSpan.FromMinutes(5));
                    break;
                case ScatterEventChartTypeEnum.SEMI_F47_0706:
                    diagram.AxisX.Logarithmic = false;
                    ScatterAreaUtils.AddSEMI_F47_0706AreaLayerToChart(chart, seriesData);
                    break;
                case ScatterEventChartTypeEnum.CUSTOM:
                    switch (ScatterEventsChartDataSource.ScatterEventsChartSettings.CustomScatterEventAreaType.Value)
                    {
                        case ChartAreaLayerType.CBEM:
                            ScatterAreaUtils.AddCBEMAreaLayerToChart(chart, seriesData);
                            break;
                        case ChartAreaLayerType.NRS:
                            ScatterAreaUtils.AddNRSAreaLayerToChart(chart, seriesData, PQZTimeSpan.FromMinutes(5));
                            break;
                        case ChartAreaLayerType.ITIC:
                            ScatterAreaUtils.AddITICAreaLayerToChart(chart, seriesData);
                            break;
                    }
                    break;
            }
        }
    }
}
