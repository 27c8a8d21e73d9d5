/*
 * Serializes investigation chart data sources into XML through an XmlTextWriter: event charts,
 * scatter event charts and statistics charts. Each Write method adds child elements to whatever
 * element the caller has open. Helpers write the fields of each event or parameter source, and a
 * parameter's measurement data is branched by its runtime type into series, statistics, cyclic
 * histogram or summary form. Most measured values are formatted with the invariant culture. Lists
 * are flattened into delimited strings, and parameter and event identities are handed to
 * PQZxmlWriter. Many optional values are written only when present, so a missing element stands
 * for null, empty or false.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements.Statistics;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.PQZxml;
#endregion

namespace FENROBEX.Client.Investigation.Utils
{
	/// <summary>
	/// Contains utilities for PQZ Investigation.
	/// </summary>
	public static partial class InvestigationXMLUtility
    {
		#region Methods

		/// <summary>
		/// Writes the event chart data source.
		/// </summary>
		/// <param name="writer">The writer.</param>
		/// <param name="eventsChartDataSource">The events chart data source.</param>
		private static void WriteEventChartDataSource(XmlTextWriter writer, EventsChartDataSource eventsChartDataSource)
        {
            // The EventChartSettings block is written only for time-based multiple-event charts.
            // The EventDataSource loop below runs for every chart type, so other charts get their
            // sources without any settings element.
            if (eventsChartDataSource.ChartType == ChartDisplayType.MultipleEventChartTimeBased)
            {
                writer.WriteStartElement(InvestigationXMLAttributes.EventChartSettings.ToString());

                // Only flags that are true produce an element, and its text is "True". A false
                // flag leaves no element at all, so false is expressed by absence. The outer test
                // only skips the four checks when all of them are false.
                if (eventsChartDataSource.GetSystemEvents || eventsChartDataSource.GetPQEvents || eventsChartDataSource.GetIOEvents || eventsChartDataSource.GetCustomEvents)
                {
                    if (eventsChartDataSource.GetSystemEvents)
                        writer.WriteElementString(InvestigationXMLAttributes.GetSystemEvents.ToString(), eventsChartDataSource.GetSystemEvents.ToString());
                    if (eventsChartDataSource.GetPQEvents)
                        writer.WriteElementString(InvestigationXMLAttributes.GetPQEvents.ToString(), eventsChartDataSource.GetPQEvents.ToString());
                    if (eventsChartDataSource.GetIOEvents)
                        writer.WriteElementString(InvestigationXMLAttributes.GetIOEvents.ToString(), eventsChartDataSource.GetIOEvents.ToString());
                    if (eventsChartDataSource.GetCustomEvents)
                        writer.WriteElementString(InvestigationXMLAttributes.GetCustomEvents.ToString(), eventsChartDataSource.GetCustomEvents.ToString());
                }

                if (eventsChartDataSource.ColumnsToDisplay != null && eventsChartDataSource.ColumnsToDisplay.Count > 0)
                {
                    // Each column name is followed by a "$", including the last one, so columns
                    // "A" and "B" become "A$B$". A null or empty list writes no VisibleColumns
                    // element.
                    string value = string.Empty;
                    foreach (string colName in eventsChartDataSource.ColumnsToDisplay)
                    {
                        value += colName + "$";
                    }

                    try
                    {
                        writer.WriteElementString(InvestigationXMLAttributes.VisibleColumns.ToString(), value);
                    }
                    catch (Exception)
                    {
                        //if the attribute is not satisfying the required format, we don't save it
                    }
                }

                // Closes EventChartSettings inside the same branch that opened it, which keeps the
                // start and end calls paired for every chart type.
                writer.WriteEndElement();
            }

            // Each source is wrapped in its own EventDataSource element. These are written as
            // siblings after EventChartSettings, inside the element the caller has open.
            foreach (var eventsDataSource in eventsChartDataSource.GetAllEventsDataSourceList())
            {
                writer.WriteStartElement(InvestigationXMLAttributes.EventDataSource.ToString());
                WriteEventDataSource(eventsDataSource, writer);
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes the scatter event chart data source.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="scatterEventsChartDataSource">The scatter events chart data source.</param>
        private static void WriteScatterEventChartDataSource(XmlTextWriter writer, ScatterEventsChartDataSource scatterEventsChartDataSource)
        {
            // Settings come first. A null settings object writes nothing, because
            // WriteScatterEventsChartSettings returns at once.
            WriteScatterEventsChartSettings(scatterEventsChartDataSource.ScatterEventsChartSettings, writer);

            // A null or empty custom name is left out rather than written as an empty element.
            if(!string.IsNullOrEmpty(scatterEventsChartDataSource.CustomName))
            {
                writer.WriteElementString(InvestigationXMLAttributes.CustomName.ToString(), scatterEventsChartDataSource.CustomName);
            }

            // Fetched once, and the feeder series are written only after the first top-level
            // series. They have no EventDataSource children.
            IEnumerable<EventsSeriesDataSource> relatedFeedersEventsSeries = scatterEventsChartDataSource.GetEventsSeriesValuesByFeeders();

            // Each top-level series becomes an EventsSeriesDataSource element. It holds the
            // identity and display flags, followed by one EventDataSource child per event source.
            foreach (var eventsSeriesDataSource in scatterEventsChartDataSource.GetEventsSeriesValues())
            {

                writer.WriteStartElement(InvestigationXMLAttributes.EventsSeriesDataSource.ToString());
                writer.WriteElementString(InvestigationXMLAttributes.ServerURL.ToString(), eventsSeriesDataSource.ServerURL);
                writer.WriteElementString(InvestigationXMLAttributes.CompID.ToString(), eventsSeriesDataSource.ComponentID.ToString());

                // Color is nullable and is written through its own ToString here.
                // WriteEventDataSource and WriteParameterDataSource convert it with ToHexColor
                // instead.
                if (eventsSeriesDataSource.Color != null)
                    writer.WriteElementString(InvestigationXMLAttributes.Color.ToString(), eventsSeriesDataSource.Color.Value.ToString());

                writer.WriteElementString(InvestigationXMLAttributes.IsVisible.ToString(), eventsSeriesDataSource.IsVisible.ToString());
                // Top-level and feeder series share one element name, so IsFeederSeries and Feeder
                // are written for both and are what tells them apart.
                writer.WriteElementString(InvestigationXMLAttributes.IsFeederSeries.ToString(), eventsSeriesDataSource.IsFeederSeries.ToString());
                writer.WriteElementString(InvestigationXMLAttributes.Feeder.ToString(), eventsSeriesDataSource.Feeder.ToString());
                
                foreach (var eventsDataSource in eventsSeriesDataSource.GetEventsDataSourceList())
                {
                    writer.WriteStartElement(InvestigationXMLAttributes.EventDataSource.ToString());
                    WriteEventDataSource(eventsDataSource, writer);
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();

                // Example: top-level series S1 and S2 with feeders F1 and F2 come out in the order
                // S1, F1, F2, S2. If GetEventsSeriesValues yields nothing, no feeder series are
                // written at all. Count() walks the sequence once, and the foreach walks it again.
                if (relatedFeedersEventsSeries.Count() > 0)
                {
                    foreach (var relatedEventsSeriesDataSource in relatedFeedersEventsSeries)
                    {
                        writer.WriteStartElement(InvestigationXMLAttributes.EventsSeriesDataSource.ToString());
                        writer.WriteElementString(InvestigationXMLAttributes.ServerURL.ToString(), relatedEventsSeriesDataSource.ServerURL);
                        writer.WriteElementString(InvestigationXMLAttributes.CompID.ToString(), relatedEventsSeriesDataSource.ComponentID.ToString());

                        if (relatedEventsSeriesDataSource.Color != null)
                            writer.WriteElementString(InvestigationXMLAttributes.Color.ToString(), relatedEventsSeriesDataSource.Color.Value.ToString());

                        writer.WriteElementString(InvestigationXMLAttributes.IsVisible.ToString(), relatedEventsSeriesDataSource.IsVisible.ToString());
                        writer.WriteElementString(InvestigationXMLAttributes.IsFeederSeries.ToString(), relatedEventsSeriesDataSource.IsFeederSeries.ToString());
                        writer.WriteElementString(InvestigationXMLAttributes.Feeder.ToString(), relatedEventsSeriesDataSource.Feeder.ToString());
                        writer.WriteEndElement();
                   }
                    // Replacing the sequence with an empty one makes the Count() test fail for
                    // every later top-level series, so the feeders appear only once.
                    relatedFeedersEventsSeries = Enumerable.Empty<EventsSeriesDataSource>();
                }
            }
        }

        /// <summary>
        /// Writes the scatter events chart settings.
        /// </summary>
        /// <param name="scatterEventsChartSettings">The scatter events chart settings.</param>
        /// <param name="writer">The writer.</param>
        private static void WriteScatterEventsChartSettings(ScatterEventsChartSettings scatterEventsChartSettings, XmlTextWriter writer)
        {
            // No settings means no ScatterEventsChartSettings element at all.
            if (scatterEventsChartSettings == null)
                return;

            writer.WriteStartElement(Utils.InvestigationXMLUtility.InvestigationXMLAttributes.ScatterEventsChartSettings.ToString());
            writer.WriteElementString(Utils.InvestigationXMLUtility.InvestigationXMLAttributes.ScatterEventChartType.ToString(), scatterEventsChartSettings.ScatterEventChartType.ToString());
            
            // For CustomScatter the area type is always written, but the event classes only when
            // there is at least one. Each class is followed by a comma, so classes X and Y become
            // "X,Y,".
            if (scatterEventsChartSettings.ScatterEventChartType == ScatterEventChartTypeEnum.CustomScatter)
            {
                writer.WriteElementString(Utils.InvestigationXMLUtility.InvestigationXMLAttributes.CustomScatterEventAreaType.ToString(), scatterEventsChartSettings.CustomScatterEventAreaType.ToString());

                if (scatterEventsChartSettings.CustomScatterEventsClasses != null && scatterEventsChartSettings.CustomScatterEventsClasses.Count() > 0)
                {
                    string customClasses = string.Empty;

                    foreach (EventClass eventClass in scatterEventsChartSettings.CustomScatterEventsClasses)
                    {
                        customClasses += eventClass.ToString() + ",";
                    }

                    writer.WriteElementString(Utils.InvestigationXMLUtility.InvestigationXMLAttributes.CustomScatterEventsClasses.ToString(), customClasses);
                }
            }

            // For IEEE1668 the subtype is added. Any other chart type writes only
            // ScatterEventChartType inside the settings element.
            if (scatterEventsChartSettings.ScatterEventChartType == ScatterEventChartTypeEnum.IEEE1668)
            {
                writer.WriteElementString(Utils.InvestigationXMLUtility.InvestigationXMLAttributes.IEEE1668Type.ToString(), scatterEventsChartSettings.IEEE1668Type.ToString());
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the statistics chart data source.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="statisticsChartDataSource">The statistics chart data source.</param>
        private static void WriteStatisticsChartDataSource(XmlTextWriter writer, StatisticsChartDataSource statisticsChartDataSource)
		{
			// The seven settings values below and then the ParameterDataSource elements from the
			// loop are all nested inside this element.
			writer.WriteStartElement(InvestigationXMLAttributes.StatisticsChartDataSource.ToString());

			writer.WriteElementString(InvestigationXMLAttributes.CalculationType.ToString(), statisticsChartDataSource.CalculationType.ToString());
			writer.WriteElementString(InvestigationXMLAttributes.Mode.ToString(), statisticsChartDataSource.Mode.ToString());
			writer.WriteElementString(InvestigationXMLAttributes.AutoRange.ToString(), statisticsChartDataSource.AutoDetectRange.ToString());
			writer.WriteElementString(InvestigationXMLAttributes.AutoRound.ToString(), statisticsChartDataSource.AutoRoundRange.ToString());
			writer.WriteElementString(InvestigationXMLAttributes.NumOfRanges.ToString(), statisticsChartDataSource.NumOfRanges.ToString());
			// The percentages use the invariant culture, so the decimal separator does not depend
			// on the user's locale.
			writer.WriteElementString(InvestigationXMLAttributes.PercentageLow.ToString(), statisticsChartDataSource.PercentageLow.ToString(CultureInfo.InvariantCulture));
			writer.WriteElementString(InvestigationXMLAttributes.PercentageHigh.ToString(), statisticsChartDataSource.PercentageHigh.ToString(CultureInfo.InvariantCulture));

			foreach (var parameterDataSource in statisticsChartDataSource.GetAllParameterSeriesDataSourceList())
			{
				writer.WriteStartElement(InvestigationXMLAttributes.ParameterDataSource.ToString());
				// The chart's own type is passed so WriteParameterDataSource can decide whether
				// series data is saved. saveRealTimeAsTimeBased keeps its default of false here.
				WriteParameterDataSource(statisticsChartDataSource.ChartType, parameterDataSource, writer);
				writer.WriteEndElement();
			}
		}

		/// <summary>
		/// Writes the parameter data source.
		/// </summary>
		/// <param name="paramDataSource">The parameter data source.</param>
		/// <param name="writer">The writer.</param>
		private static void WriteParameterDataSource(ChartDisplayType chartDisplayType, MeasurementParameterDataSource paramDataSource, XmlTextWriter writer, bool saveRealTimeAsTimeBased = false)
		{
			// Fields are written in a fixed order. First come identity and display, then the
			// Parameter wrapper and Quantity, then optional channel, unit and feeder fields, then
			// the custom names, and last at most one data element.
			writer.WriteElementString(InvestigationXMLAttributes.ServerURL.ToString(), paramDataSource.ServerURL);
			writer.WriteElementString(InvestigationXMLAttributes.CompID.ToString(), paramDataSource.ComponentID.ToString());
			writer.WriteElementString(InvestigationXMLAttributes.Status.ToString(), paramDataSource.Status.ToString());
            if (paramDataSource.Color.HasValue)
            {
                // Unlike the scatter event series, colours here are converted with ToHexColor
                // before they are written.
                string hexColor = ToHexColor(paramDataSource.Color.Value, true);
                writer.WriteElementString(InvestigationXMLAttributes.Color.ToString(), hexColor);
			}
			writer.WriteElementString(InvestigationXMLAttributes.IsVisible.ToString(), paramDataSource.IsVisible.ToString());

			writer.WriteStartElement(InvestigationXMLAttributes.Parameter.ToString());
			// The parameter identity is written by PQZxmlWriter inside a Parameter wrapper, which
			// is opened and closed around the call.
			PQZxmlWriter.WriteMeasurementParameterID(writer, paramDataSource.Parameter);
			writer.WriteEndElement();

			writer.WriteElementString(InvestigationXMLAttributes.Quantity.ToString(), paramDataSource.Quantity.ToString());

			// Channel, ChannelType, ChannelName, CustomUnits and FeederName are each written only
			// when they are not null. Feeder is always written.
			if (paramDataSource.Channel != null)
				writer.WriteElementString(InvestigationXMLAttributes.Channel.ToString(), paramDataSource.Channel.ToString());

            if (paramDataSource.ChannelType != null)
                writer.WriteElementString(InvestigationXMLAttributes.ChannelType.ToString(), paramDataSource.ChannelType.ToString());

            if (paramDataSource.ChannelName != null)
                writer.WriteElementString(InvestigationXMLAttributes.ChannelName.ToString(), paramDataSource.ChannelName);
			
            if (paramDataSource.CustomUnits != null)
                writer.WriteElementString(InvestigationXMLAttributes.Units.ToString(), paramDataSource.CustomUnits.Name);

			writer.WriteElementString(InvestigationXMLAttributes.Feeder.ToString(), paramDataSource.Feeder.ToString());

			if (paramDataSource.FeederName != null)
				writer.WriteElementString(InvestigationXMLAttributes.FeederName.ToString(), paramDataSource.FeederName);

			// The three custom names are written only when non-empty, so an empty string and null
			// both leave no element.
			if (!string.IsNullOrEmpty(paramDataSource.CustomName))
			{
				writer.WriteElementString(InvestigationXMLAttributes.CustomName.ToString(), paramDataSource.CustomName);
			}
			if (!string.IsNullOrEmpty(paramDataSource.RelativeSeriesCustomLegendName))
			{
				writer.WriteElementString(InvestigationXMLAttributes.RelativeSeriesCustomLegendName.ToString(), paramDataSource.RelativeSeriesCustomLegendName);
			}

			if (!string.IsNullOrEmpty(paramDataSource.CumulativeSeriesCustomLegendName))
			{
				writer.WriteElementString(InvestigationXMLAttributes.CumulativeSeriesCustomLegendName.ToString(), paramDataSource.CumulativeSeriesCustomLegendName);
			}

			//Treatment for different cases
			if (paramDataSource.Data is SeriesData)
			{
				// The type tests run in order and only the first match is written. If Data is null
				// or of another type, no data element is produced.
				var seriesData = paramDataSource.Data as SeriesData;

				// This flag is true only for DistributionOfMeasurementsTimeBased. It becomes
				// writePointsStatus in WriteSeriesData, so point status is saved only for that
				// chart type.
				bool isIEEEStyle = chartDisplayType == ChartDisplayType.DistributionOfMeasurementsTimeBased;
				//Treatment for realtime data (simple with series data)
				if (chartDisplayType != ChartDisplayType.RealTime0 &&
					chartDisplayType != ChartDisplayType.RealTime1 &&
					chartDisplayType != ChartDisplayType.RealTime2 || saveRealTimeAsTimeBased)
				{
					// Because && binds tighter than ||, this element is written for any chart type
					// other than the three RealTime ones. It is also written for them when
					// saveRealTimeAsTimeBased is true. A RealTime chart without the flag keeps
					// only the fields above and no points.
					writer.WriteStartElement(InvestigationXMLAttributes.SeriesData.ToString());
					WriteSeriesData(seriesData, isIEEEStyle, writer);
					writer.WriteEndElement();
				}
			}
			else if (paramDataSource.Data is StatisticsData)
			{
				var statisticsData = paramDataSource.Data as StatisticsData;

				// Statistics, cyclic histogram and summary data are written whatever the chart
				// type, each inside its own wrapper element.
				writer.WriteStartElement(InvestigationXMLAttributes.StatisticsData.ToString());
				WriteStatisticsData(statisticsData, writer);
				writer.WriteEndElement();
			}
			else if (paramDataSource.Data is CyclicHistogramData)
			{
				var cyclicHistogramData = paramDataSource.Data as CyclicHistogramData;

				writer.WriteStartElement(InvestigationXMLAttributes.CyclicHistogramData.ToString());
				WriteCyclicHistogramData(cyclicHistogramData, writer);
				writer.WriteEndElement();
			}
			else if (paramDataSource.Data is SummaryData)
			{
				var summaryData = paramDataSource.Data as SummaryData;

				writer.WriteStartElement(InvestigationXMLAttributes.SummaryData.ToString());
				WriteSummaryData(summaryData, writer);
				writer.WriteEndElement();
			}
		}

		/// <summary>
		/// Writes the statistics data.
		/// </summary>
		/// <param name="statisticsData">The statistics data.</param>
		/// <param name="writer">The writer.</param>
		private static void WriteStatisticsData(StatisticsData statisticsData, XmlTextWriter writer)
		{
			// Global and per-range statistics each get an element named by the attribute passed
			// in. Either one is skipped when it is null.
			WriteStaticsticInfo(statisticsData.GlobalStatistics, writer, InvestigationXMLAttributes.GlobalStatisticsInfo);
			WriteStaticsticInfo(statisticsData.RangeStatistics, writer, InvestigationXMLAttributes.RangeStatisticsInfo);

			writer.WriteElementString(InvestigationXMLAttributes.LowRange.ToString(), statisticsData.LowRange.ToString(CultureInfo.InvariantCulture));
			writer.WriteElementString(InvestigationXMLAttributes.HighRange.ToString(), statisticsData.HighRange.ToString(CultureInfo.InvariantCulture));
			writer.WriteElementString(InvestigationXMLAttributes.Nominal.ToString(), statisticsData.Nominal.ToString(CultureInfo.InvariantCulture));

			//Build string for values
			string values = string.Empty;
			// Values are joined with ", " and there is no separator after the last one, so values
			// 3, 5 and 7 give "3, 5, 7". When Values is null or empty, the string stays empty and
			// CountSubRanges is still written as an empty element.
			if (statisticsData.Values != null)
			{
				if (statisticsData.Values.Count > 0)
				{
					//not the last element
					int i = 0;
					// The loop stops one short so that i is left on the last index. For a single
					// value the loop does not run and i stays 0.
					for (; i < statisticsData.Values.Count - 1; i++)
					{
						var value = (float)statisticsData.Values[i];
						values = values + value.ToString(CultureInfo.InvariantCulture) + ", ";
					}
					//the last element
					values = values + statisticsData.Values[i];
				}
			}

			writer.WriteElementString(InvestigationXMLAttributes.CountSubRanges.ToString(), values);
		}

		/// <summary>
		/// Writes the statitics info for the two categories (Global and By Range).
		/// </summary>
		/// <param name="statisticInfo"></param>
		/// <param name="writer"></param>
		/// <param name="attribute"></param>
		private static void WriteStaticsticInfo(StatisticsMeasurementInfo statisticInfo, XmlWriter writer, InvestigationXMLAttributes attribute)
		{
			// A null info writes nothing. Otherwise the element takes the name of the given
			// attribute, which lets one method serve both the global and the range statistics.
			if (statisticInfo != null)
			{
				writer.WriteStartElement(attribute.ToString());
				writer.WriteElementString(InvestigationXMLAttributes.Count.ToString(), statisticInfo.Count.ToString());
				writer.WriteElementString(InvestigationXMLAttributes.FlaggedCount.ToString(), statisticInfo.CountFlagged.ToString());
				writer.WriteElementString(InvestigationXMLAttributes.AvgValue.ToString(), statisticInfo.AvgValue.ToString(CultureInfo.InvariantCulture));
				writer.WriteElementString(InvestigationXMLAttributes.MinValue.ToString(), statisticInfo.MinValue.ToString(CultureInfo.InvariantCulture));
				writer.WriteElementString(InvestigationXMLAttributes.MaxValue.ToString(), statisticInfo.MaxValue.ToString(CultureInfo.InvariantCulture));
				writer.WriteElementString(InvestigationXMLAttributes.StandardDeviation.ToString(), statisticInfo.StdDeviation.ToString(CultureInfo.InvariantCulture));
				writer.WriteElementString(InvestigationXMLAttributes.PercentageLowValue.ToString(), statisticInfo.PercentageLowValue.ToString(CultureInfo.InvariantCulture));
				writer.WriteElementString(InvestigationXMLAttributes.PercentageHighValue.ToString(), statisticInfo.PercentageHighValue.ToString(CultureInfo.InvariantCulture));
				writer.WriteElementString(InvestigationXMLAttributes.CountPreviousValues.ToString(), statisticInfo.CountPreviousValues.ToString(CultureInfo.InvariantCulture));
				writer.WriteEndElement();
			}
		}

		/// <summary>
		/// Writes the statistics data.
		/// </summary>
		/// <param name="cyclicHistogramData">The cyclic histogram data.</param>
		/// <param name="writer">The writer.</param>
		private static void WriteCyclicHistogramData(CyclicHistogramData cyclicHistogramData, XmlTextWriter writer)
		{
			// Info is written before the data. A null Info or a null Data array each just leaves
			// out its own element.
			WriteWaveCycStatParamInfo(cyclicHistogramData.Info, writer);

			//Write Data.
			if (cyclicHistogramData.Data != null)
			{
				writer.WriteStartElement(InvestigationXMLAttributes.Data.ToString());
				// One Sample element is written per array entry, in array order. An entry whose
				// SampleData holds no pairs yields an empty Sample.
				for (int i = 0; i < cyclicHistogramData.Data.Length; i++)
				{
					writer.WriteStartElement(InvestigationXMLAttributes.Sample.ToString());
					// Each key/value pair becomes two sibling elements, BucketIndex then Counter,
					// with no wrapper. The pairing therefore rests only on their order within the
					// Sample.
					foreach (var element in cyclicHistogramData.Data[i].SampleData)
					{
						writer.WriteElementString(InvestigationXMLAttributes.BucketIndex.ToString(), element.Key.ToString());
						writer.WriteElementString(InvestigationXMLAttributes.Counter.ToString(), element.Value.ToString());
					}

					writer.WriteEndElement(); //Sample
				}
				writer.WriteEndElement(); //Data
			}
		}

		/// <summary>
		/// Writes the wave-cycle statistic header, or nothing when the info is null. The wrapper
		/// element takes its name from PQZXMLAttributes, while its children use
		/// InvestigationXMLAttributes names.
		/// </summary>
		private static void WriteWaveCycStatParamInfo(WaveCycleStatisticMeasurmentInfo waveCycleStatisticMeasurmentInfo, XmlWriter writer)
		{
			if (waveCycleStatisticMeasurmentInfo != null)
			{
				writer.WriteStartElement(PQZXMLAttributes.WaveCycleStatisticInfo.ToString());

				writer.WriteElementString(InvestigationXMLAttributes.Format.ToString(), waveCycleStatisticMeasurmentInfo.Format.ToString());
				writer.WriteElementString(InvestigationXMLAttributes.Nominal.ToString(), waveCycleStatisticMeasurmentInfo.Nominal.ToString(CultureInfo.InvariantCulture));
				writer.WriteElementString(InvestigationXMLAttributes.MaxPossibleBucketIndex.ToString(), waveCycleStatisticMeasurmentInfo.MaxPossibleBucketIndex.ToString());
				writer.WriteElementString(InvestigationXMLAttributes.MaxRange.ToString(), waveCycleStatisticMeasurmentInfo.MaxRange.ToString(CultureInfo.InvariantCulture));
				writer.WriteElementString(InvestigationXMLAttributes.MinRange.ToString(), waveCycleStatisticMeasurmentInfo.MinRange.ToString(CultureInfo.InvariantCulture));
				writer.WriteElementString(InvestigationXMLAttributes.NumOfWaveSamples.ToString(), waveCycleStatisticMeasurmentInfo.NumOfWaveSamples.ToString());

				writer.WriteEndElement(); //WaveCycleStatisticInfo
			}
		}

		/// <summary>
		/// Writes the SummaryData for the parameter data source. 
		/// </summary>
		/// <param name="summaryData">The summary data.</param>
		/// <param name="writer">The writer.</param>
		private static void WriteSummaryData(SummaryData summaryData, XmlTextWriter writer)
		{
			// The four values go straight into the SummaryData element the caller opened,
			// formatted with the invariant culture.
			if (summaryData != null)
			{
				writer.WriteElementString(InvestigationXMLAttributes.MinValue.ToString(), summaryData.Min.ToString(CultureInfo.InvariantCulture));
				writer.WriteElementString(InvestigationXMLAttributes.MaxValue.ToString(), summaryData.Max.ToString(CultureInfo.InvariantCulture));
				writer.WriteElementString(InvestigationXMLAttributes.AvgValue.ToString(), summaryData.Avg.ToString(CultureInfo.InvariantCulture));
				writer.WriteElementString(InvestigationXMLAttributes.Nominal.ToString(), summaryData.Nominal.ToString(CultureInfo.InvariantCulture));
			}
		}

		/// <summary>
		/// Writes the SeriesData for the parameter data source.
		/// </summary>
		/// <param name="seriesData">The series data.</param>
		/// <param name="writePointsStatus">if set to <c>true</c>, the status of each point is written too.</param>
		/// <param name="writer">The writer.</param>
		private static void WriteSeriesData(SeriesData seriesData, bool writePointsStatus, XmlTextWriter writer)
		{
			// Gallery is written first and Nominal last, both unconditionally. Points and
			// MaxPoints are written only when they hold at least one point.
			writer.WriteElementString(InvestigationXMLAttributes.GalleryType.ToString(), seriesData.Gallery.ToString());

			#region Serialize Points
			if (seriesData.Points != null)
			{
				if (seriesData.Points.Count > 0)
				{
					//Write the point status too when requested
					StringBuilder pointsValues = new StringBuilder();
					// Every entry, including the last, ends with a semicolon. Without status, Y
					// values 1.5 and 2 give "1.5;2;". With status, each Y is followed by that
					// point's Status text, so the entries come in Y/status pairs.
					if (writePointsStatus)
					{
						foreach (var point in seriesData.Points)
						{
							pointsValues.Append(point.Y.ToString(CultureInfo.InvariantCulture));
							pointsValues.Append(";");
							pointsValues.Append(point.Status.ToString());
							pointsValues.Append(";");
						}
					}
					else
					{
						foreach (var point in seriesData.Points)
						{
							pointsValues.Append(point.Y.ToString(CultureInfo.InvariantCulture));
							pointsValues.Append(";");
						}
					}

					writer.WriteElementString(InvestigationXMLAttributes.Points.ToString(), pointsValues.ToString());
				}
			}
			#endregion

			#region Serialize MaxPoints
			// MaxPoints use the same format and the same status rule as Points, in a separate
			// element.
			if (seriesData.MaxPoints != null)
			{
				if (seriesData.MaxPoints.Count > 0)
				{
					StringBuilder maxPointsValues = new StringBuilder();

					//Write the point status too when requested
					if (writePointsStatus)
					{
						foreach (var point in seriesData.MaxPoints)
						{
							maxPointsValues.Append(point.Y.ToString(CultureInfo.InvariantCulture));
							maxPointsValues.Append(";");
							maxPointsValues.Append(point.Status.ToString());
							maxPointsValues.Append(";");
						}
					}
					else
					{
						foreach (var point in seriesData.MaxPoints)
						{
							maxPointsValues.Append(point.Y.ToString(CultureInfo.InvariantCulture));
							maxPointsValues.Append(";");
						}
					}

					writer.WriteElementString(InvestigationXMLAttributes.MaxPoints.ToString(), maxPointsValues.ToString());
				}
			}
			#endregion

			writer.WriteElementString(InvestigationXMLAttributes.Nominal.ToString(), seriesData.Nominal.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Writes the event data source.
		/// </summary>
		/// <param name="eventDataSource">The event data source.</param>
		/// <param name="writer">The writer.</param>
		private static void WriteEventDataSource(EventDataSource eventDataSource, XmlTextWriter writer)
		{
			// Writes the same identity and display fields as a parameter source, with the colour
			// converted by ToHexColor.
			writer.WriteElementString(InvestigationXMLAttributes.ServerURL.ToString(), eventDataSource.ServerURL);
			writer.WriteElementString(InvestigationXMLAttributes.CompID.ToString(), eventDataSource.ComponentID.ToString());
			writer.WriteElementString(InvestigationXMLAttributes.Status.ToString(), eventDataSource.Status.ToString());
            if (eventDataSource.Color.HasValue)
            {
                string hexColor = ToHexColor(eventDataSource.Color.Value, true);
                writer.WriteElementString(InvestigationXMLAttributes.Color.ToString(), hexColor);
			}
			writer.WriteElementString(InvestigationXMLAttributes.IsVisible.ToString(), eventDataSource.IsVisible.ToString());

			writer.WriteStartElement(InvestigationXMLAttributes.Event.ToString());
			// The event itself is serialized by PQZxmlWriter with EventRequestTypeEnum.ALL, inside
			// an Event wrapper element.
			PQZxmlWriter.WriteEventToXML(eventDataSource.Event, EventRequestTypeEnum.ALL, writer);
			writer.WriteEndElement();
		}

		#endregion
	}
}
