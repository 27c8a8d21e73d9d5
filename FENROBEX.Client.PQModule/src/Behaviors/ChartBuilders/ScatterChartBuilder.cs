/*
 * Draws power-quality compliance events as a scatter chart of event duration against deviation,
 * with a reference area chosen by the chart type. The constructor creates an empty XY diagram.
 * Each BuildChart call then clears the old series and Y axis and turns the compliance summary into
 * a scatter-events data source. It builds one point series from that source, lets ScatterAreaUtils
 * draw the area layer, and then configures both axes, the custom duration labels and the tooltips.
 * SetToolTip later reads the plotted points back to write the crosshair text. DataSourceType, set
 * in the constructor, drives the settings type, the event filter and the X axis scale.
 */
using DevExpress.Xpf.Charts;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.PQModule.Data;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Data.Investigation.DataSource.Chart.Events;
using FENROBEX.CommonUI.Data.Investigation.Utils;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Results;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Utility;
using FENROBEX.PowerQuality.Rules;

namespace FENROBEX.Client.PQModule.Behaviors.ChartBuilders
{
    /// <summary>
    /// Chart builder for one scatter chart. It keeps the ChartControl from ChartBuilderBase and
    /// rebuilds that chart's single XYDiagram2D on every BuildChart call.
    /// </summary>
    public class ScatterChartBuilder : ChartBuilderBase
    {
        private int _index;
        /// <summary>
        /// The chart type must be set here, before BuildChart, because CreateScatterSettings,
        /// IsValidEvent and the X axis scale all read DataSourceType.
        /// </summary>
        public ScatterChartBuilder(ChartControl chart, ChartTypeEnum chartType, int index = 0) : base(chart)
        {
            _index = index;
            DataSourceType = chartType;
            // The chart's Tag is set to a Visibility value rather than to data, so any code
            // reading Tag will see Visible.
            _chart.Tag = Visibility.Visible;
            CreateDiagram();
        }

        /// <summary>
        /// Creates the only diagram this builder uses. BuildChart and ClearCharts cast
        /// _chart.Diagram to XYDiagram2D, so replacing it with another diagram type would break
        /// them.
        /// </summary>
        private void CreateDiagram()
        {
            // Leaves 5 units of padding on the right edge only.
            _chart.Padding = new Thickness(0, 0, 5, 0);
            XYDiagram2D diagram = new XYDiagram2D();
            _chart.Diagram = diagram;
        }

        /// <summary>
        /// Rebuilds the whole chart from a compliance summary. Old series are cleared first, the
        /// events are converted, and the point series is built before the area layer and axes
        /// because both depend on its ranges. The series is added only after AddAreaLayerToChart
        /// has drawn the area. The chart is disabled while the diagram is being changed.
        /// </summary>
        public override void BuildChart(ComplianceParameterDatasource complianceParameterDatasource)
        {

            try
            {
                // Removes the previous build's series, secondary Y axes and constant lines, and
                // resets AxisY so that it is created again below.
                ClearCharts();
                _chart.Legend = new Legend();
                // The ComplianceParameter must be a ComplianceEventParamSummary, because the
                // conversion casts it and reads its event rule summaries.
                var ecDS = ConvertComplianceParameterDSToEventChartDS(complianceParameterDatasource);
                _chart.IsEnabled = false;
                try
                {
                    XYDiagram2D diagram = _chart.Diagram as XYDiagram2D;
                    // Each valid event becomes one point. X is the duration in TelroLor ticks and
                    // Y is the deviation, and the data ranges are the min and max of those values.
                    SeriesDataMinMax seriesData = CreatePointSeries(ecDS);
                    // The raw data ranges are handed to ScatterEventsChartUtils together with the
                    // chart settings, which return the ranges to use for each axis.
                    seriesData.XminMax = ScatterEventsChartUtils.GetAxisXMinMaxByType(ecDS.ScatterEventsChartSettings, seriesData.XminMax);
                    seriesData.YminMax = ScatterEventsChartUtils.GetAxisYMinMaxByType(ecDS.ScatterEventsChartSettings, seriesData.YminMax);
                    long min = seriesData.XminMax.Item1;
                    long max = seriesData.XminMax.Item2;
                    // The area layer is added before the event series, so the series is the later
                    // entry in diagram.Series.
                    AddAreaLayerToChart(diagram, seriesData, ecDS, complianceParameterDatasource.ComplianceParameter);
                    diagram.Series.Add(seriesData.Series);
                    if (diagram.AxisX == null)
                    {
                        diagram.AxisX = new AxisX2D();
                    }

                    // A new label replaces any label left from an earlier build. "{V}" shows the
                    // raw value, and the custom labels added below supply the readable durations.
                    diagram.AxisX.Label = new AxisLabel();
                    diagram.AxisX.Label.TextPattern = "{V}";

                    if (diagram.AxisX.WholeRange == null)
                    {
                        diagram.AxisX.WholeRange = new Range();
                    }

                    // The whole X range is set exactly to the adjusted duration range, with a 1%
                    // side margin on both the whole and the visual range.
                    diagram.AxisX.WholeRange.SetMinMaxValues(seriesData.XminMax.Item1, seriesData.XminMax.Item2);
                    diagram.AxisX.WholeRange.SideMarginsValue = 0.01;
                    if (diagram.AxisX.VisualRange == null)
                    {
                        diagram.AxisX.VisualRange = new Range();
                    }

                    diagram.AxisX.VisualRange.SideMarginsValue = 0.01;
                    // SEMI F47 uses a linear duration axis and every other type uses a logarithmic
                    // one. This value replaces whatever AddAreaLayerToChart set on ActualAxisX.
                    if (DataSourceType == ChartTypeEnum.SEMI_F47_0706)
                    {
                        diagram.AxisX.Logarithmic = false;
                    }
                    else
                    {
                        diagram.AxisX.Logarithmic = true;
                    }
                   
                    if (diagram.AxisY == null)
                    {
                        diagram.AxisY = new AxisY2D();
                    }

                    diagram.AxisY.Label = new AxisLabel();
                    // Y values are deviations, so the axis labels get a percent sign.
                    diagram.AxisY.Label.TextPattern = "{V}%";

                    if (diagram.AxisY.WholeRange == null)
                    {
                        diagram.AxisY.WholeRange = new Range();
                    }

                    // Automatic side margins are switched off, so the Y axis spans exactly the
                    // adjusted deviation range.
                    diagram.AxisY.WholeRange.SetMinMaxValues(seriesData.YminMax.Item1, seriesData.YminMax.Item2);
                    diagram.AxisY.WholeRange.AutoSideMargins = false;

                    // The previous custom labels are cleared before the new ones are added, so
                    // rebuilding the chart does not stack duplicate duration labels.
                    List<DevExpress.Xpf.Charts.CustomAxisLabel> xAxisCustomLabels = CalculateAxisXCustomLabels(seriesData.XminMax.Item1, seriesData.XminMax.Item2);
                    diagram.AxisX.CustomLabels.Clear();
                    diagram.AxisX.CustomLabels.AddRange(xAxisCustomLabels);

                    // Tooltips are shown per series rather than per point.
                    _chart.ToolTipOptions = new ToolTipOptions();
                    _chart.ToolTipOptions.ShowForPoints = false;
                    _chart.ToolTipOptions.ShowForSeries = true;

                    // An initial delay of zero makes the tooltip appear at once.
                    _chart.ToolTipController = new ChartToolTipController();
                    _chart.ToolTipController.InitialDelay = new TimeSpan(0);
                }
                catch (Exception e)
                {
                }

                // Runs after the inner block whether or not it throws, so a failed axis setup
                // still leaves the chart enabled.
                _chart.IsEnabled = true;
            }
            catch (Exception e)
            {           
            }
        }

        /// <summary>
        /// Converts the label points from ScatterEventsChartUtils into DevExpress custom labels.
        /// Each label sits at the point's numeric value and shows its formatted time text.
        /// </summary>
        private List<CustomAxisLabel> CalculateAxisXCustomLabels(double minValue, double maxValue)
        {
            List<CustomAxisLabel> axisXCustomLabels = new List<CustomAxisLabel>();
            List<AxisLabelPoint> axisXLabels = ScatterEventsChartUtils.CalculateAxisLabels(minValue, maxValue);
            foreach (AxisLabelPoint labelPoint in axisXLabels)
            {
                CustomAxisLabel customAxisLabel = new CustomAxisLabel(labelPoint.Value, labelPoint.FormattedTime);
                axisXCustomLabels.Add(customAxisLabel);
            }

            return axisXCustomLabels;
        }

        private List<CustomAxisLabel> CalculateYXAxisLabels(string units, float min, float max, float? manualStep = null)
        { 
            string uiString = units;
            UnitsEnum unitsEnum;
            if (Enum.TryParse<UnitsEnum>(units, out unitsEnum))
            {
                uiString = unitsEnum.Description();
            }

            List<CustomAxisLabel> labels = new List<CustomAxisLabel>();
            float step;
            if (manualStep.HasValue)
            {
                step = manualStep.Value;
            }
            else
            {
                step = CommonChartUtils.CalculateStep(min, max, 8);
            }

            float startWithStep = CommonChartUtils.FindFirstRoundedPoint(max, step);

            //We want to have at least 2 points in y axis, so hard coded bandiut
            if ((unitsEnum == UnitsEnum.STD_PERCENT) && ((min == 0 && max == 0) || (min == 0 && max == 1) || (min == 1 && max == 1)))
            {
                CustomAxisLabel labelPoint = new CustomAxisLabel(0, "0");
                labels.Add(labelPoint);
                labelPoint = new CustomAxisLabel(1, "1");
                labels.Add(labelPoint);
            }
            else
            {
                if (unitsEnum == UnitsEnum.Angle)
                {
                    uiString = CommonChartUtils.GetAngleDescription(FENROBEXClientWorkspace.Instance.InvestigationSettings.AngleMode);
                }
                
                ushort numberOfDecimalPlaces = (unitsEnum == UnitsEnum.Percentage_of_Samples) ? LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces : LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;
                double st = step;
                if (Math.Abs(max - min) >= 0.000001)
                {
                    for (double i = startWithStep; i > min; i = Math.Round(i, 7))
                    {
                        string val = NumericFormatUtils.Format(i, uiString, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), numberOfDecimalPlaces);
                        CustomAxisLabel labelPoint = new CustomAxisLabel(i, val);
                        labels.Add(labelPoint);
                        i = i - st;
                    }
                }
                else
                {
                    if (unitsEnum == UnitsEnum.Angle)
                    {
                        string val = NumericFormatUtils.Format(min, uiString, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), numberOfDecimalPlaces);
                        CustomAxisLabel labelPoint = new CustomAxisLabel(min, val);
                        labels.Add(labelPoint);
                    }
                }
            }

            return labels;
        }

        private void GetAxisMinMax(AxisX2D axis, bool forceTakeWholeRange, out float minRange, out float maxRange)
        {
            minRange = axis.VisualRange.ActualMinValue != null ? Convert.ToSingle(axis.VisualRange.ActualMinValue) : float.NaN;
            maxRange = axis.VisualRange.ActualMaxValue != null ? Convert.ToSingle(axis.VisualRange.ActualMaxValue) : float.NaN;
            if (float.IsNaN(minRange) || float.IsInfinity(minRange) || float.IsNaN(maxRange) || float.IsInfinity(maxRange) || (minRange == 0 && maxRange == 1) || forceTakeWholeRange)
            {
                minRange = Convert.ToSingle(axis.WholeRange.ActualMinValue);
                maxRange = Convert.ToSingle(axis.WholeRange.ActualMaxValue);
            }

            if (minRange > maxRange)
            {
                float temp = minRange;
                minRange = maxRange;
                maxRange = temp;
            }
        }

        /// <summary>
        /// Draws the reference area that matches the settings' sub-type. NRS048 needs the momentary
        /// end point taken from the summary, and IEEE1668 also needs the data source, which carries
        /// the IEEE1668 variant.
        /// </summary>
        private void AddAreaLayerToChart(XYDiagram2D diagram, CommonUI.Data.Investigation.DataSource.Chart.Events.SeriesDataMinMax seriesData,
            ScatterEventsChartDataSource echDS, ComplianceBaseParamSummary summary)
        {
            // The axis starts out logarithmic for every sub-type, and only SEMI F47 switches it
            // back to linear before its area is drawn.
            diagram.ActualAxisX.Logarithmic = true;
            ScatterEventChartTypeEnum chartSubType = echDS.ScatterEventsChartSettings.ScatterEventChartType;
            switch (chartSubType)
            {
                case ScatterEventChartTypeEnum.CBEMA:
                    ScatterAreaUtils.AddCBEMAreaLayerToChart(diagram, seriesData);
                    break;
                case ScatterEventChartTypeEnum.ITIC:
                    ScatterAreaUtils.AddITICAreaLayerToChart(diagram, seriesData);
                    break;
                case ScatterEventChartTypeEnum.IEEE1668:
                    ScatterAreaUtils.AddIEEE1668AreaLayerToChart(diagram, seriesData, echDS);
                    break;
                case ScatterEventChartTypeEnum.SEMI_F47:
                    diagram.ActualAxisX.Logarithmic = false;
                    ScatterAreaUtils.AddSEMI_F47_0706AreaLayerToChart(diagram, seriesData);
                    break;
                // For NRS048 the area boundary depends on the summary's momentary-interruption
                // duration, falling back to 5 minutes.
                case ScatterEventChartTypeEnum.NRS048:
                    TelroLor.PQZTimeSpan momentaryEndPoint = GetMomentaryEndPoint(summary);
                    ScatterAreaUtils.AddNRSAreaLayerToChart(diagram, seriesData, momentaryEndPoint);
                    break;
                case ScatterEventChartTypeEnum.CUSTOM:
                    // CUSTOM reads CustomScatterEventAreaType.Value, so that nullable setting must
                    // hold a value when the sub-type is CUSTOM.
                    ChartAreaLayerType layerType = echDS.ScatterEventsChartSettings.CustomScatterEventAreaType.Value;
                    switch (layerType)
                    {
                        case ChartAreaLayerType.CBEMA:
                            ScatterAreaUtils.AddCBEMAreaLayerToChart(diagram, seriesData);
                            break;
                        case ChartAreaLayerType.NIS048:
                            TelroLor.PQZTimeSpan customMomentaryEndPoint = GetMomentaryEndPoint(summary);
                            ScatterAreaUtils.AddNRSAreaLayerToChart(diagram, seriesData, customMomentaryEndPoint);
                            break;
                        case ChartAreaLayerType.ITIC:
                            ScatterAreaUtils.AddITICAreaLayerToChart(diagram, seriesData);
                            break;
                        case ChartAreaLayerType.IEEE1668:
                            break;
                        default:
                            break;
                    }

                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// Returns the maximum duration of the "Momentary_Interruptions" section, converted from
        /// milliseconds, or 5 minutes if no section has that name. If several sections match, the
        /// last one wins. The summary must be a ComplianceEventParamSummary, and every matching
        /// section must be an EventSummary.
        /// </summary>
        private TelroLor.PQZTimeSpan GetMomentaryEndPoint(ComplianceBaseParamSummary summary)
        {
            // Default used when no section matches: 5 minutes.
            TelroLor.PQZTimeSpan maxMomentaryTime = TelroLor.PQZTimeSpan.FromMinutes(5);
            foreach(var evRuleSumm in (summary as ComplianceEventParamSummary).EventRulesSummaryList)
            {
                if(evRuleSumm.SectionName.Equals("Momentary_Interruptions"))
                {
                    maxMomentaryTime = TelroLor.PQZTimeSpan.FromMilliseconds(((EventSummary)evRuleSumm).MaxDurationMilliSec);
                }
            }
            return maxMomentaryTime;
        }

        /// <summary>
        /// Builds the "Events" point series and records the data ranges. Events that are not
        /// PQEvent, or whose duration or deviation is NaN, are left out of both the points and the
        /// ranges.
        /// </summary>
        private SeriesDataMinMax CreatePointSeries(ScatterEventsChartDataSource echDS)
        {
            SeriesDataMinMax seriesData = new SeriesDataMinMax();
            List<long> allXValues = new List<long>();
            List<float> allYValues = new List<float>();
            XYSeries2D series = new PointSeries2D();

            series.DisplayName = "Events";
            // The empty crosshair pattern leaves the label text to SetToolTip, which writes
            // LabelElement.Text itself.
            series.CrosshairLabelPattern = string.Empty;            
            series.ArgumentScaleType = ScaleType.Numerical;

            foreach (EventDataSource eventSource in echDS.GetAllEventsDataSourceList())
            {
                var ev = eventSource.Event as PQEvent;
                if (ev != null)
                {
                    if (!float.IsNaN(ev.Duration.TicksTelroLor) && !float.IsNaN(ev.Deviation))
                    {
                        SeriesPoint seriesPoint = new SeriesPoint(ev.Duration.TicksTelroLor, ev.Deviation);
                        // The Tag keeps the source EventDataSource on each point, so code handling
                        // a point can get back to its event.
                        seriesPoint.Tag = eventSource;
                        series.Points.Add(seriesPoint);
                        allXValues.Add(ev.Duration.TicksTelroLor);
                        allYValues.Add(ev.Deviation);
                    }
                }
            }
            // The sentinels are only placeholders. XminMax and YminMax are assigned only when at
            // least one point was added, so with no valid events they keep the values
            // SeriesDataMinMax was created with.
            long minDuration = long.MaxValue;
            long maxDuration = long.MinValue;

            float minDeviation = float.MaxValue;
            float maxDeviation = float.MinValue;
            if (series.Points.Count > 0)
            {
                minDuration = allXValues.Min();
                maxDuration = allXValues.Max();
                minDeviation = allYValues.Min();
                maxDeviation = allYValues.Max();
                seriesData.XminMax = new Tuple<long, long>(minDuration, maxDuration);
                seriesData.YminMax = new Tuple<float, float>(minDeviation, maxDeviation);
            }

            seriesData.Series = series;
            return seriesData;
        }   
       
        /// <summary>
        /// Wraps the compliance events into a scatter-events data source. The source has one
        /// EventsSeriesDataSource holding one EventDataSource for each event that passes
        /// IsValidEvent, in rule-summary order and then event order.
        /// </summary>
        private ScatterEventsChartDataSource ConvertComplianceParameterDSToEventChartDS(ComplianceParameterDatasource complianceParameterDatasource)
        {
            ScatterEventsChartSettings chartSettings = CreateScatterSettings();
            ScatterEventsChartDataSource echDS = new ScatterEventsChartDataSource(ChartDisplayType.ScatterEvents, chartSettings);
            // The series data source carries the compliance parameter's URL and component ID, and
            // its two remaining arguments are null.
            EventsSeriesDataSource ev = new EventsSeriesDataSource(complianceParameterDatasource.URL, complianceParameterDatasource.ComponentID, null, null);

            echDS.AddDataSourceItem(ev);

            echDS.ChartDisplaySettings = new ChartDisplaySettings();
            // Aggregation is switched off, so every event is plotted as its own point.
            echDS.ChartDisplaySettings.IsPQEventsAggregated = false;

            ComplianceEventParamSummary summ = complianceParameterDatasource.ComplianceParameter as ComplianceEventParamSummary;
            // The index runs across all rule summaries and counts only accepted events. For
            // example, two valid events in the first summary and one in the second are numbered 1,
            // 2 and 3.
            int index = 0;
            foreach (EventBaseSummary eventSummary in summ.EventRulesSummaryList)
            {
                foreach (EventsData item in eventSummary.EventDataList)
                {
                    if (IsValidEvent(item))
                    {
                       index++;
                       EventDataSource evDS = CreateEventDataSource(item, complianceParameterDatasource, index);
                       ev.AddEventDataSource(evDS);
                    }
                }
            }

            return echDS;
        }

        /// <summary>
        /// Filters events by chart type. For SEMI F47 only events strictly shorter than one second
        /// are kept, so an event lasting exactly one second's ticks is dropped. Every event is kept
        /// for the other types.
        /// </summary>
        private bool IsValidEvent(EventsData item)
        {
            if(DataSourceType == ChartTypeEnum.SEMI_F47_0706)
            {
                // item.Duration is compared against one second expressed in TelroLor ticks, so
                // Duration must be in the same tick units.
                if (TelroLor.PQZTimeSpan.FromSeconds(1).TicksTelroLor > item.Duration)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Builds a PQEvent from one compliance event record and wraps it with the parameter's URL
        /// and component ID.
        /// </summary>
        private EventDataSource CreateEventDataSource(EventsData item, ComplianceParameterDatasource complianceParameterDatasource, int index)
        {
            TelroLor.PQZDateTime startTime = new TelroLor.PQZDateTime(item.StartTime);
            // The end time is the start time plus the duration, both in TelroLor ticks.
            TelroLor.PQZDateTime endTime = startTime.AddPQZDateTimeTicks(item.Duration);
            TelroLor.PQZTimeSpan duration = new TelroLor.PQZTimeSpan(item.Duration);
            EventPhases eventPhases = new EventPhases();
            EventsPhasesEnum phase = default(EventsPhasesEnum);
            bool isNominal = false;
            // Each tag config type that converts to an event phase adds that phase to NamePhases.
            // Tags that do not convert are skipped, so the phase set may end up empty.
            foreach (var tagConfType in item.TagConfigTypeSet)
            {
                if (PhaseConvertersUtility.TryConvertFromTagToEventPhase(tagConfType, out phase, out isNominal))
                {
                    eventPhases.NamePhases.Add(phase);
                }
            }

            // The running index, the value, the deviation, the event class and the event ID come
            // from the record. The event is marked InsideInterest with an empty Guid, and the
            // remaining arguments are constants.
            var newEvent = new PQEvent(startTime, endTime, duration, item.EventClassType, 50, 0, index, item.Val,
                item.Deviation, new List<int>(), new List<uint>(), new List<uint>(), eventPhases, string.Empty, 0, item.EventID, new Guid(), "", "", "", EventStatusEnum.InsideInterest, null, float.NaN, false);

            return new EventDataSource(complianceParameterDatasource.URL, complianceParameterDatasource.ComponentID, newEvent, null);
        }

        /// <summary>
        /// Maps the builder's ChartTypeEnum to scatter chart settings. The three IEEE1668 chart
        /// types share one sub-type and differ only in IEEE1668Type.
        /// </summary>
        protected ScatterEventsChartSettings CreateScatterSettings()
        {
            ScatterEventsChartSettings chartSettings;
            switch (DataSourceType)
            {
                case ChartTypeEnum.NRS048:
                    chartSettings = new ScatterEventsChartSettings(ScatterEventChartTypeEnum.NRS048);               
                    break;
                case ChartTypeEnum.CBEMA:
                    chartSettings = new ScatterEventsChartSettings(ScatterEventChartTypeEnum.CBEMA);
                    break;
                case ChartTypeEnum.ITIC:
                    
                    chartSettings = new ScatterEventsChartSettings(ScatterEventChartTypeEnum.ITIC);
                    break;
                // IEEE1668 variant A. AddIEEE1668AreaLayerToChart receives the data source that
                // carries this setting.
                case ChartTypeEnum.IEEE1668A:
                    chartSettings = new ScatterEventsChartSettings(ScatterEventChartTypeEnum.IEEE1668);
                    chartSettings.IEEE1668Type = IEEE1668Type.IEEE1668A;
                    break;
                case ChartTypeEnum.IEEE1668B:
                    chartSettings = new ScatterEventsChartSettings(ScatterEventChartTypeEnum.IEEE1668);
                    chartSettings.IEEE1668Type = IEEE1668Type.IEEE1668B;
                    break;
                case ChartTypeEnum.IEEE1668C:
                    chartSettings = new ScatterEventsChartSettings(ScatterEventChartTypeEnum.IEEE1668);
                    chartSettings.IEEE1668Type = IEEE1668Type.IEEE1668C;
                    break;
                case ChartTypeEnum.SEMI_F47_0706:
                    chartSettings = new ScatterEventsChartSettings(ScatterEventChartTypeEnum.SEMI_F47);
                    break;
                // Any chart type not listed falls back to CBEMA settings.
                default:
                    chartSettings = new ScatterEventsChartSettings(ScatterEventChartTypeEnum.CBEMA);
                    break;
            }
            return chartSettings;
        }

        /// <summary>
        /// Rewrites the first crosshair label as the event's duration and its deviation percentage.
        /// Any exception is logged rather than thrown out of the crosshair drawing.
        /// </summary>
        protected override void SetToolTip(CustomDrawCrosshairEventArgs e)
        {
            try
            {
                // Only the first element of the first group is used, and only if both exist.
                if (e.CrosshairElementGroups != null && e.CrosshairElementGroups.Count > 0 &&
                    e.CrosshairElementGroups[0].CrosshairElements != null &&
                    e.CrosshairElementGroups[0].CrosshairElements.Count > 0)
                {
                    CrosshairElement element = e.CrosshairElementGroups[0].CrosshairElements[0];
                    string toolTip = String.Empty;
                    // The point's numeric argument is the tick count set in CreatePointSeries, so
                    // it converts straight back to a PQZTimeSpan.
                    TelroLor.PQZTimeSpan eventDuration = new TelroLor.PQZTimeSpan((long)element.SeriesPoint.NumericalArgument);
                    string eventCaption = TranslationManager.Instance.TranslateOrSetDefault("Common_EventCaption", "Event");
                    string durationCaption = TranslationManager.Instance.TranslateOrSetDefault("Common_DurationCaption", "Duration");
                    // Each caption is looked up by key and falls back to the English default when
                    // no translation is found.
                    string deviationCaption = TranslationManager.Instance.TranslateOrSetDefault("Common_DeviationCaption", "Value (% from ref.)");

                    // The deviation uses the percentage format from the localization settings,
                    // followed by a literal percent sign.
                    toolTip = eventCaption + " " + durationCaption + ": " + DateTimeUtils.PQZTimeSpanToStringLiteral(eventDuration) +
                              deviationCaption + ": " + string.Format(LocalizationSettings.Instance.NumberFormatSettings.PercentagePercigionFormat, element.SeriesPoint.Value) + "%";
                    element.LabelElement.Text = toolTip;
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }
        
        /// <summary>
        /// Resets the diagram before a rebuild. It does nothing when the diagram is not an
        /// XYDiagram2D.
        /// </summary>
        private void ClearCharts()
        {
            XYDiagram2D diagram = _chart.Diagram as XYDiagram2D;
            if (diagram != null)
            {
                diagram.Series.Clear();
                diagram.SecondaryAxesY.Clear();
                if (diagram.AxisY != null)
                {
                    // Constant lines are cleared on the old Y axis before it is dropped.
                    diagram.AxisY.ConstantLinesInFront.Clear();
                }
                // Setting AxisY to null makes BuildChart create a fresh AxisY2D on the next build.
                diagram.AxisY = null;
            }
        }

        private struct SeriesData
        {
            public XYSeries2D Series;
            public Tuple<long, long> XminMax;
            public Tuple<float, float> YminMax;
        }
    }
}
