/*
 * Serializes an investigation view and its charts to XML through an XmlTextWriter.
 * WriteViewFromContainer writes a view's child elements into whatever element the caller has open:
 * identity, type, time ranges, display settings, time span and resolution, then one Chart element
 * per chart. Each chart goes to WriteInvestigationViewChart, which picks a writer by the chart's
 * runtime type. The saveRealTimeAsTimeBased flag is passed down from the view to the chart and
 * parameter writers so a live view can be exported as a time-based one. When it is set, peak chart
 * types become plain trend types, the time span is aligned to the data actually held, and peak
 * series are split into two series.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Enums.Investigation;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Client.Investigation.ViewModels;
using FENROBEX.Client.Infrastructers.Events.InvestigationEvents.TimeRangeMeasure;
using FENROBEX.Client.Infrastructers;
using System.Windows.Interactivity;
using DevExpress.Utils;
using FENROBEX.Client.InvestigationModule.Behaviors;

namespace FENROBEX.Client.Investigation.Utils
{
    public static partial class InvestigationXMLUtility
    {
        #region WriteXML

        /// <summary>
        /// Writes the view's child elements in a fixed order: ID, Name, Type, TimeRanges,
        /// ViewDisplaySettings, IsLastActive, StartTime, EndTime, Resolution, Charts. With
        /// saveRealTimeAsTimeBased set, the Type is forced to TimeBased and, for a real-time view,
        /// the stored span comes from the live data rather than the selected dates.
        /// </summary>
        private static void WriteViewFromContainer(InvestigationViewViewModelBase view, XmlTextWriter writer, string viewName, bool saveRealTimeAsTimeBased = false)
        {
            string type;
            TrendChartBehavior behavior;

            // A view with an empty Guid gets no ID element at all, so the element's absence stands
            // for Guid.Empty.
            if (view.ID != Guid.Empty)
            {
                writer.WriteElementString(InvestigationXMLAttributes.ID.ToString(), view.ID.ToString());
            }

            // DisplayName only decides whether a Name element is written; the text written is the
            // viewName argument.
            if (view.DisplayName != null)
            {
                writer.WriteElementString(InvestigationXMLAttributes.Name.ToString(), viewName);
            }

            type = view.ViewDataSource.ViewType.ToString();
            // The flag replaces the type for any view, not only real-time ones.
            if (saveRealTimeAsTimeBased)
            {
                type = ViewDisplayType.TimeBased.ToString();
            }

            writer.WriteElementString(InvestigationXMLAttributes.Type.ToString(), type);

            // First() throws when ChartsContainer is empty, so the view must hold at least one
            // chart container. Only the first behavior of that container is looked at, and only a
            // TrendChartBehavior leads to a TimeRanges element.
            behavior = view.ChartsContainer.First().AvailableBehaviors.FirstOrDefault() as TrendChartBehavior;
            if (behavior != null)
            {

                writer.WriteStartElement(InvestigationXMLAttributes.TimeRanges.ToString());

                // With no TimeRangeEvents the TimeRanges element is still written, but empty.
                if (behavior.TimeRangeEvents != null)
                {
                    WriteViewTimeRanges(writer, behavior.TimeRangeEvents.StripsDict);
                }

                writer.WriteEndElement();
            }

            writer.WriteStartElement(InvestigationXMLAttributes.ViewDisplaySettings.ToString());
            WriteViewDisplaySettings(writer, view.ViewDisplaySettings);
            writer.WriteEndElement();

            // IsLastActive is written only for the selected view, so its text is always "True"; an
            // unselected view has no such element.
            if (view.IsSelected)
            {
                writer.WriteElementString(InvestigationXMLAttributes.IsLastActive.ToString(), view.IsSelected.ToString());
            }
            // LocalizationSettings.Instance is a shared singleton; its UtcOffset turns the view's
            // selected dates into UTC before they are written.
            FENROBEX.Data.LocalizationSettings.LocalizationSettings localizationSettings = FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance;

            TelroLor.PQZDateTime localStartDate = localizationSettings.UtcOffset.ConvertToUTC(new TelroLor.PQZDateTime(view.SelectedStartDate));
            TelroLor.PQZDateTime localEndDate = localizationSettings.UtcOffset.ConvertToUTC(new TelroLor.PQZDateTime(view.SelectedEndDate));

            // Tick counts are formatted with the invariant culture so the numbers read back the
            // same regardless of the machine's regional settings.
            string startString = localStartDate.TicksTelroLor.ToString(CultureInfo.InvariantCulture);
            string endString = localEndDate.TicksTelroLor.ToString(CultureInfo.InvariantCulture);



            //if exporting a live view as timestamp view they need to align the time to the sweep period
            if (saveRealTimeAsTimeBased && view.ViewDataSource.ViewType == ViewDisplayType.RealTime)
            {

                // A live view is stored with the bounds of the data it actually holds
                // (TimeSyncObj) instead of the selected dates; the end time set here is kept for
                // the rest of the method.
                startString = view.TimeSyncObj.StartTimeOfData.TicksTelroLor.ToString(CultureInfo.InvariantCulture);
                endString = view.TimeSyncObj.EndTimeOfData.TicksTelroLor.ToString(CultureInfo.InvariantCulture);
                // Only TrendPeakPrimary and TrendPeakCombined charts can move the start time, and
                // the break leaves the loop after the first chart whose first series holds
                // SeriesData, so later charts are not consulted.
                foreach (var chart in view.ViewDataSource.ChartsContainer)
                {
                    if (chart.ChartType == ChartDisplayType.TrendPeakPrimary || chart.ChartType == ChartDisplayType.TrendPeakCombined)
                    {
                        var peakChart = chart as MeasurementParametersChartDataSource;
                        if (peakChart != null)
                        {
                            var dataSource = peakChart.GetAllParameterSeriesDataSourceList().FirstOrDefault();
                            if (dataSource != null)
                            {
                                var sData = dataSource.Data as SeriesData;
                                if (sData != null)
                                {
                                    // The start is moved back from the end of data by one
                                    // resolution interval per point. For example, with a 1 s
                                    // interval and 600 points, subSec is 600 and the start becomes
                                    // EndTimeOfData minus 600 s. If no chart matches, the start
                                    // stays at StartTimeOfData.
                                    double subSec = view.ViewDataSource.Resolution.TimeIntervalInSec * sData.Points.Count;
                                    var endTime = view.TimeSyncObj.EndTimeOfData;
                                    endTime = endTime.AddSeconds(subSec * -1);
                                    startString = endTime.TicksTelroLor.ToString(CultureInfo.InvariantCulture);
                                    break;
                                }
                            }
                        }

                    }
                }

            }

            writer.WriteElementString(InvestigationXMLAttributes.StartTime.ToString(), startString);
            writer.WriteElementString(InvestigationXMLAttributes.EndTime.ToString(), endString);

            // A manual resolution is written as its interval in seconds (for example 0.2), and any
            // other resolution as the enum name of its sync interval. WriteGridChartDataSource
            // follows the same rule.
            if (view.ViewDataSource.Resolution.SyncIntervalEnum == IntervalSynchronized.Manual)
            {
                writer.WriteElementString(InvestigationXMLAttributes.Resolution.ToString(), view.ViewDataSource.Resolution.TimeIntervalInSec.ToString(CultureInfo.InvariantCulture));
            }
            else
            {
                writer.WriteElementString(InvestigationXMLAttributes.Resolution.ToString(), view.ViewDataSource.Resolution.SyncIntervalEnum.ToString());
            }

            writer.WriteStartElement(InvestigationXMLAttributes.Charts.ToString());
            // Each chart gets its own Chart element, in container order. The flag is passed on so
            // chart types and peak series are converted too.
            foreach (ChartDataSourceBase chart in view.ViewDataSource.ChartsContainer)
            {
                writer.WriteStartElement(InvestigationXMLAttributes.Chart.ToString());
                WriteInvestigationViewChart(chart, writer, saveRealTimeAsTimeBased);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes one TimeRange element per dictionary entry, in the dictionary's enumeration
        /// order, with the key as its TimeRangeID. An empty dictionary writes nothing.
        /// </summary>
        private static void WriteViewTimeRanges(XmlTextWriter writer, Dictionary<Guid, RangeMeasurement> timeRangesDict)
        {
            foreach (KeyValuePair<Guid, RangeMeasurement> pair in timeRangesDict)
            {
                Guid id = pair.Key;
                RangeMeasurement rm = pair.Value;
                writer.WriteStartElement(InvestigationXMLAttributes.TimeRange.ToString());
                WriteTimeRange(writer, id, rm);
                writer.WriteEndElement();
            }
        }

        private static void WriteTimeRange(XmlTextWriter writer, Guid id, RangeMeasurement tr)
        {
            // Start and end are stored as invariant-culture tick counts, the same form used for
            // the view's StartTime and EndTime.
            string startTimeString = tr.StartTime.TicksTelroLor.ToString(CultureInfo.InvariantCulture);
            string endTimeString = tr.EndTime.TicksTelroLor.ToString(CultureInfo.InvariantCulture);

            writer.WriteElementString(InvestigationXMLAttributes.TimeRangeID.ToString(), id.ToString());
            writer.WriteElementString(InvestigationXMLAttributes.StartTime.ToString(), startTimeString);
            writer.WriteElementString(InvestigationXMLAttributes.EndTime.ToString(), endTimeString);
            // The strip's border color is read and written inside Dispatcher.Invoke, so it runs on
            // the application's dispatcher thread. Invoke waits for the call to finish, so the
            // Color element still comes between EndTime and CustomName.
            Application.Current.Dispatcher.Invoke(new Action(() => writer.WriteElementString(InvestigationXMLAttributes.Color.ToString(), tr.Strip.BorderColor.ToString())));
            writer.WriteElementString(InvestigationXMLAttributes.CustomName.ToString(), tr.CustomName);
        }

        /// <summary>
        /// Booleans are written through bool.ToString, so they appear as "True" or "False". Enum
        /// values are written by name.
        /// </summary>
        private static void WriteViewDisplaySettings(XmlTextWriter writer, ViewDisplaySettings viewDisplaySettings)
        {
            writer.WriteElementString(InvestigationXMLAttributes.IsLegendBoxVisible.ToString(), viewDisplaySettings.IsLegendBoxVisible.ToString());
            writer.WriteElementString(InvestigationXMLAttributes.NavigationMode.ToString(), viewDisplaySettings.NavigationMode.ToString());
            writer.WriteElementString(InvestigationXMLAttributes.DisplayMode.ToString(), viewDisplaySettings.ChartDisplayMode.ToString());
            writer.WriteElementString(InvestigationXMLAttributes.IsHorizontalCrosshair.ToString(), viewDisplaySettings.TrendChartHorizontalCrosshairMode.ToString());
            writer.WriteElementString(InvestigationXMLAttributes.BackgroundColor.ToString(), viewDisplaySettings.ChartsBackgroundColor.ToString());
            writer.WriteElementString(InvestigationXMLAttributes.BestFitMode.ToString(), viewDisplaySettings.BestFitMode.ToString());
            // StartOfRealTimeData is written only when it has a value; a missing element stands
            // for null.
            if (viewDisplaySettings.StartOfRealTimeData.HasValue)
            {
                writer.WriteElementString(InvestigationXMLAttributes.StartOfRealTimeData.ToString(), viewDisplaySettings.StartOfRealTimeData.Value.TicksTelroLor.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Writes the chart's ID, Name, Type and ChartDisplaySettings, then one type-specific
        /// data-source element. A chart matching none of the type tests below gets only those first
        /// four parts.
        /// </summary>
        private static void WriteInvestigationViewChart(ChartDataSourceBase chart, XmlTextWriter writer, bool saveRealTimeAsTimeBased = false)
        {
            // As with views, an empty Guid means no ID element is written.
            if (chart.ID != Guid.Empty)
            {
                writer.WriteElementString(InvestigationXMLAttributes.ID.ToString(), chart.ID.ToString());
            }

            if (chart.DisplayName != null)
            {
                writer.WriteElementString(InvestigationXMLAttributes.Name.ToString(), chart.DisplayName);
            }
            string chartType = chart.ChartType.ToString();
            // When exporting as time-based, each of the three peak chart types maps to the
            // matching plain trend type. Every other chart type keeps its own name.
            if (saveRealTimeAsTimeBased)
            {
                switch (chart.ChartType)
                {
                    case ChartDisplayType.TrendPeakPrimary:
                        chartType = ChartDisplayType.TrendPrimary.ToString();
                        break;
                    case ChartDisplayType.TrendPeakSecondary:
                        chartType = ChartDisplayType.TrendSecondary.ToString();
                        break;
                    case ChartDisplayType.TrendPeakCombined:
                        chartType = ChartDisplayType.TrendCombined.ToString();
                        break;
                }
            }
            writer.WriteElementString(InvestigationXMLAttributes.Type.ToString(), chartType);

            writer.WriteStartElement(InvestigationXMLAttributes.ChartDisplaySettings.ToString());
            WriteChartDisplaySettings(writer, chart.ChartDisplaySettings);
            writer.WriteEndElement();

            // Copy the chart measurements data source
            // Copy the properties:

            if (chart is EnergyParametersChartDataSource)
            {
                var energyParametersChartDataSource = chart as EnergyParametersChartDataSource;
                writer.WriteStartElement(InvestigationXMLAttributes.EnergyParametersChartDataSource.ToString());
                WriteEnergyParametersChartDataSource(writer, energyParametersChartDataSource);
                writer.WriteEndElement();
            }
            else if (chart is GridChartDataSource)
            {
                var gridChartDataSource = chart as GridChartDataSource;
                writer.WriteStartElement(InvestigationXMLAttributes.GridChartDataSource.ToString());
                WriteGridChartDataSource(writer, gridChartDataSource);
                writer.WriteEndElement();
            }
            else if (chart is MeasurementParametersChartDataSource)
            {
                // A StatisticsChartDataSource also passes the MeasurementParametersChartDataSource
                // test, so it is singled out here before the generic parameters writer.
                if (chart is StatisticsChartDataSource)
                {
                    StatisticsChartDataSource statsChart = chart as StatisticsChartDataSource;
                    WriteStatisticsChartDataSource(writer, statsChart);
                    writer.WriteEndElement();
                }
                else
                {
                    var parametersChartDataSource = chart as MeasurementParametersChartDataSource;
                    writer.WriteStartElement(InvestigationXMLAttributes.MeasurementParametersChartDataSource.ToString());
                    // Only this branch receives the flag; the other data-source writers are called
                    // as if the view were not being converted.
                    WriteParametersChartDataSource(writer, parametersChartDataSource, saveRealTimeAsTimeBased);
                    writer.WriteEndElement();
                }

            }
            else if (chart is EventsChartDataSource)
            {
                EventsChartDataSource eventsChartDataSource = chart as EventsChartDataSource;

                writer.WriteStartElement(InvestigationXMLAttributes.EventsChartDataSource.ToString());
                WriteEventChartDataSource(writer, eventsChartDataSource);
                writer.WriteEndElement();
            }
            else if (chart is ScatterEventsChartDataSource)
            {
                ScatterEventsChartDataSource scatterEventsChartDataSource = chart as ScatterEventsChartDataSource;

                writer.WriteStartElement(InvestigationXMLAttributes.ScatterEventsChartDataSource.ToString());
                WriteScatterEventChartDataSource(writer, scatterEventsChartDataSource);
                writer.WriteEndElement();
            }
            else if (chart is ScatterParametersChartDataSource)
            {
                ScatterParametersChartDataSource scatterParametersChartDataSource = chart as ScatterParametersChartDataSource;

                writer.WriteStartElement(InvestigationXMLAttributes.ScatterParametersChartDataSource.ToString());
                WriteScatterParametersChartDataSource(writer, scatterParametersChartDataSource);
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes each setting as its own element. Numbers use the invariant culture, and the two
        /// colors go through ToHexColor. The axis maps, the scatter axis settings and the
        /// percentile settings are written only when present.
        /// </summary>
        private static void WriteChartDisplaySettings(XmlTextWriter writer, ChartDisplaySettings chartDisplaySettings)
        {
            writer.WriteElementString(InvestigationXMLAttributes.IsLegendBoxVisible.ToString(), chartDisplaySettings.IsLegendBoxVisible.ToString());
            writer.WriteElementString(InvestigationXMLAttributes.IsCurveModeEnabled.ToString(), chartDisplaySettings.CurveMode.ToString());
            writer.WriteElementString(InvestigationXMLAttributes.IsCrosshairVisible.ToString(), chartDisplaySettings.IsCrosshairVisible.ToString());
            writer.WriteElementString(InvestigationXMLAttributes.IsGridLinesVisible.ToString(), chartDisplaySettings.IsGridLinesVisible.ToString());
            writer.WriteElementString(InvestigationXMLAttributes.DisplayMode.ToString(), chartDisplaySettings.DisplayMode.ToString());
            writer.WriteElementString(InvestigationXMLAttributes.IsMinMaxValuesVisible.ToString(), chartDisplaySettings.IsMinMaxValuesVisible.ToString());
            writer.WriteElementString(InvestigationXMLAttributes.IsChartVisible.ToString(), chartDisplaySettings.IsChartVisible.ToString());
            writer.WriteElementString(InvestigationXMLAttributes.ParametersSortingType.ToString(), chartDisplaySettings.ParametersSortingType.ToString());
            writer.WriteElementString(InvestigationXMLAttributes.IsDisplayTotal.ToString(), chartDisplaySettings.IsDisplayTotal.ToString());
            writer.WriteElementString(InvestigationXMLAttributes.IsFundamentalEnabled.ToString(), chartDisplaySettings.IsFundamentalEnabled.ToString());
            writer.WriteElementString(InvestigationXMLAttributes.PhasorLimitSeriesRadius.ToString(), chartDisplaySettings.PhasorLimitSeriesRadius.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString(InvestigationXMLAttributes.ZeroOrigin.ToString(), chartDisplaySettings.ZeroOrigin.ToString());
            writer.WriteElementString(InvestigationXMLAttributes.IsStatisticsDataVisible.ToString(), chartDisplaySettings.IsStatisticsDataVisible.ToString());
            writer.WriteElementString(InvestigationXMLAttributes.BackgroundColor.ToString(), ToHexColor(chartDisplaySettings.BackgroundColor, true));
            writer.WriteElementString(InvestigationXMLAttributes.GridLinesColor.ToString(), ToHexColor(chartDisplaySettings.GridLinesColor, true));
            writer.WriteElementString(InvestigationXMLAttributes.GridLinesSpacing.ToString(), chartDisplaySettings.GridLinesSpacing.ToString());
            writer.WriteElementString(InvestigationXMLAttributes.AxisYScalingType.ToString(), chartDisplaySettings.AxisYScalingType.ToString());
            writer.WriteElementString(InvestigationXMLAttributes.EventsOrder.ToString(), chartDisplaySettings.EventsOrder.ToString());
            writer.WriteElementString(InvestigationXMLAttributes.MaximumNumberOfEvents.ToString(), chartDisplaySettings.MaximumNumberOfEvents.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString(InvestigationXMLAttributes.ShowPercentileValues.ToString(), chartDisplaySettings.ShowPercentileValues.ToString());

            // The map is flattened into one string of key;min;max;step; groups, each ending in a
            // semicolon. For example, unit "V" with Min 0, Max 250 and Step 50 gives
            // "V;0;250;50;". A null or empty map writes no element.
            if (chartDisplaySettings.UnitsToAxisSettingsMap != null && chartDisplaySettings.UnitsToAxisSettingsMap.Count > 0)
            {
                var dict = new StringBuilder();
                foreach (KeyValuePair<string, AxisSettings> pair in chartDisplaySettings.UnitsToAxisSettingsMap)
                {
                    dict.Append(pair.Key);
                    dict.Append(';');
                    dict.Append(pair.Value.Min.ToString(CultureInfo.InvariantCulture));
                    dict.Append(';');
                    dict.Append(pair.Value.Max.ToString(CultureInfo.InvariantCulture));
                    dict.Append(';');
                    dict.Append(pair.Value.Step.ToString(CultureInfo.InvariantCulture));
                    dict.Append(';');
                }
                writer.WriteElementString(InvestigationXMLAttributes.UnitsToAxisSettingsMap.ToString(), dict.ToString());
            }

            // The scatter X axis settings use the same min;max;step; layout without a key, for
            // example "0;100;10;".
            if (chartDisplaySettings.ScatterParmAxisXSettings != null)
            {
                var dict = new StringBuilder();
                dict.Append(chartDisplaySettings.ScatterParmAxisXSettings.Value.Min.ToString(CultureInfo.InvariantCulture));
                dict.Append(';');
                dict.Append(chartDisplaySettings.ScatterParmAxisXSettings.Value.Max.ToString(CultureInfo.InvariantCulture));
                dict.Append(';');
                dict.Append(chartDisplaySettings.ScatterParmAxisXSettings.Value.Step.ToString(CultureInfo.InvariantCulture));
                dict.Append(';');
                writer.WriteElementString(InvestigationXMLAttributes.ScatterParametersChartAxisXSettings.ToString(), dict.ToString());
            }

            // The Y axis settings are written in the same form as the X axis settings, under their
            // own element.
            if (chartDisplaySettings.ScatterParmAxisYSettings != null)
            {
                var dict = new StringBuilder();
                dict.Append(chartDisplaySettings.ScatterParmAxisYSettings.Value.Min.ToString(CultureInfo.InvariantCulture));
                dict.Append(';');
                dict.Append(chartDisplaySettings.ScatterParmAxisYSettings.Value.Max.ToString(CultureInfo.InvariantCulture));
                dict.Append(';');
                dict.Append(chartDisplaySettings.ScatterParmAxisYSettings.Value.Step.ToString(CultureInfo.InvariantCulture));
                dict.Append(';');
                writer.WriteElementString(InvestigationXMLAttributes.ScatterParametersChartAxisYSettings.ToString(), dict.ToString());
            }

            // Percentile settings are stored as whatever their ToString returns.
            if (chartDisplaySettings.PercentileSettings != null)
            {
                writer.WriteElementString(InvestigationXMLAttributes.PercentileSettings.ToString(), chartDisplaySettings.PercentileSettings.ToString());
            }
        }

        private static void WriteEnergyParametersChartDataSource(XmlTextWriter writer, EnergyParametersChartDataSource energyParametersChartDataSource)
        {
            // The layout type comes first, then one ParameterDataSource element for each series.
            writer.WriteElementString(InvestigationXMLAttributes.EnergyChartLayoutType.ToString(), energyParametersChartDataSource.EnergyChartLayout.ToString());
            foreach (MeasurementParameterDataSource dataSource in energyParametersChartDataSource.GetAllParameterSeriesDataSourceList())
            {
                writer.WriteStartElement(InvestigationXMLAttributes.ParameterDataSource.ToString());

                // Copy the properties:
                WriteParameterDataSource(energyParametersChartDataSource.ChartType, dataSource, writer, false);
                writer.WriteEndElement();
            }
        }

        private static void WriteGridChartDataSource(XmlTextWriter writer, GridChartDataSource gridChartDataSource)
        {
            // The grid's UseViewResolution flag is written together with its own resolution, which
            // follows the same manual-versus-synchronized rule as the view.
            writer.WriteElementString(InvestigationXMLAttributes.UseViewResolution.ToString(), gridChartDataSource.UseViewResolution.ToString());
            if (gridChartDataSource.Resolution.SyncIntervalEnum == IntervalSynchronized.Manual)
            {
                writer.WriteElementString(InvestigationXMLAttributes.Resolution.ToString(), gridChartDataSource.Resolution.TimeIntervalInSec.ToString(CultureInfo.InvariantCulture));
            }
            else
            {
                writer.WriteElementString(InvestigationXMLAttributes.Resolution.ToString(), gridChartDataSource.Resolution.SyncIntervalEnum.ToString());
            }

            // The time vector is written as tick counts, each followed by a semicolon, for example
            // "100;200;". A null or empty vector writes no element.
            if (gridChartDataSource.TimeVector != null && gridChartDataSource.TimeVector.Count > 0)
            {
                var dict = new StringBuilder();
                foreach (TelroLor.PQZDateTime time in gridChartDataSource.TimeVector)
                {
                    dict.Append(time.TicksTelroLor.ToString(CultureInfo.InvariantCulture));
                    dict.Append(";");
                }
                writer.WriteElementString(InvestigationXMLAttributes.TimeVector.ToString(), dict.ToString());
            }

            // Regular series are written first, with the conversion flag false.
            foreach (MeasurementParameterDataSource dataSource in gridChartDataSource.GetAllParameterSeriesDataSourceList())
            {
                writer.WriteStartElement(InvestigationXMLAttributes.ParameterDataSource.ToString());

                // Copy the properties:
                WriteParameterDataSource(gridChartDataSource.ChartType, dataSource, writer, false);
                writer.WriteEndElement();
            }

            // Percentile series are written after the regular series, under the same
            // ParameterDataSource element name. Exceptions while writing them are passed on to
            // the caller, since an element may be left open.
            var allPercentiles = gridChartDataSource.GetAllPercentileParameterSeriesDataSourceList();
            try
            {

                foreach (MeasurementParameterDataSource dataSource in allPercentiles)
                {
                    writer.WriteStartElement(InvestigationXMLAttributes.ParameterDataSource.ToString());

                    // Copy the properties:
                    WriteParameterDataSource(gridChartDataSource.ChartType, dataSource, writer, false);
                    writer.WriteEndElement();
                }
            }
            catch (Exception)
            {
                throw;
            }

        }

        private static void WriteParametersChartDataSource(XmlTextWriter writer, MeasurementParametersChartDataSource parametersChartDataSource, bool saveRealTimeAsTimeBased)
        {
            // The series list is copied into a List first, so the loop works on a snapshot of the
            // chart's series.
            List<MeasurementParameterDataSource> seriesSourceList = parametersChartDataSource.GetAllParameterSeriesDataSourceList().ToList();
            foreach (MeasurementParameterDataSource dataSource in seriesSourceList)
            {
                // When a live TrendPeakSecondary chart is exported as time-based, each Peak series
                // is written as two ParameterDataSource elements instead of one. The first is a
                // clone with quantity type PeakPos and parameter quantity Pos; the second is a
                // clone with Trough for both.
                if (saveRealTimeAsTimeBased && parametersChartDataSource.ChartType == ChartDisplayType.TrendPeakSecondary && dataSource.Quantity == QuantityType.Peak)
                {
                    // The clones are written in place of the original series, and the ChartType
                    // passed along is still the original TrendPeakSecondary.
                    MeasurementParameterDataSource maxDataSource = dataSource.Clone(QuantityType.PeakPos);
                    maxDataSource.Parameter.Quantity = QuantityEnum.Pos;

                    writer.WriteStartElement(InvestigationXMLAttributes.ParameterDataSource.ToString());
                    // Copy the properties:
                    WriteParameterDataSource(parametersChartDataSource.ChartType, maxDataSource, writer, saveRealTimeAsTimeBased);
                    writer.WriteEndElement();

                    MeasurementParameterDataSource minDataSource = dataSource.Clone(QuantityType.Trough);
                    minDataSource.Parameter.Quantity = QuantityEnum.Trough;

                    writer.WriteStartElement(InvestigationXMLAttributes.ParameterDataSource.ToString());
                    // Copy the properties:
                    WriteParameterDataSource(parametersChartDataSource.ChartType, minDataSource, writer, saveRealTimeAsTimeBased);
                    writer.WriteEndElement();

                }
                else
                {
                    // Any other series, or any series when the flag is off, is written once as it
                    // is.
                    writer.WriteStartElement(InvestigationXMLAttributes.ParameterDataSource.ToString());
                    // Copy the properties:
                    WriteParameterDataSource(parametersChartDataSource.ChartType, dataSource, writer, saveRealTimeAsTimeBased);
                    writer.WriteEndElement();
                }

            }
        }

        #endregion
    }
}
