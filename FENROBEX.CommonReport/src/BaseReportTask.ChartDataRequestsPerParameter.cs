/*
 * Builds chart data requests for one report component, sends them, and also relocates a finished
 * report file. GetDataForReportCharts reads the first time range of each entry in four maps
 * (regular, harmonic, statistics, scatter). It turns that range into GetBaseDataRecord or
 * GetStatisticsRecord objects and groups them by chart key. It then sends each group as one
 * FENROBEXRequest through _binaryRequest and stores the parsed reply under the same key.
 * FindChapterFlaggedConfFilter and EventConfIDFilter turn a compliance parameter's excluded event
 * classes into a configuration-ID filter for averaged requests. HandleReportMoveFilesToCustomPath
 * separately moves a generated report out of _tempDirectory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FENROBEX.AddOn.Views.Tasks;
using FENROBEX.CommonReport.Output;
using FENROBEX.CommonUI;
using FENROBEX.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Extensions;
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Filters;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Statistics;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Tasks;
using FENROBEX.PowerQuality;
using FENROBEX.PowerQuality.Rules;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Results;
using FENROBEX.PQZBinary;

namespace FENROBEX.CommonReport
{
    public abstract partial class BaseReportTask : BaseTask
    {
        /// <summary>
        /// Fills three out dictionaries keyed like the input maps. Regular and harmonic replies
        /// share resComplianceData because both request kinds go into one grouping map. Any
        /// exception from a lookup, the transport or the reply cast stops the method part way, with
        /// some results already added.
        /// </summary>
        protected void GetDataForReportCharts(
            Guid componentPhysicalName,
            long clientUTCOffsetInTicks,
            double singleCompProgressOutOfTotal,
            Dictionary<string, Dictionary<TimeRangeInTicks, HashSet<MeasurementParameterBase>>> timeIntervalToRegularMeasureSetMap,
            Dictionary<ComplianceChapterAndChartCode, Dictionary<TimeRangeInTicks, HashSet<MeasurementParameterBase>>> timeIntervalToHarmonicMeasureSetMap,
            Dictionary<ComplianceChapterAndChartCode, Dictionary<TimeRangeInTicks, ComplianceStatisticsPrmData>> timeIntervalToStatisticsMeasureSetMap,
            Dictionary<string, Dictionary<TimeRangeInTicks, HashSet<MeasurementParameterBase>>> timeIntervalToScatterMeasureSetMap,
            Dictionary<EventClass, List<uint>> eventClassToConfIDMap,
            ComplianceData complianceData,
            out Dictionary<ComplianceChapterAndChartCode, FENROBEXResponse> resComplianceData,
            out Dictionary<ComplianceChapterAndChartCode, FENROBEXResponse> resStatisticsComplianceData,
            out Dictionary<string, FENROBEXResponse> resComplianceScatterData,
            ComplianceSummary complianceSummaryAllTimeRangeMain)
        {
            // One variable is reused by the regular, harmonic and scatter loops, so it only holds
            // the set of the entry being processed.
            HashSet<MeasurementParameterBase> measurementParameterBases;
            List<FENROBEXRecordBase> regularRecordList, harmonicRecordList;

            resComplianceScatterData = null;
            resComplianceData = new Dictionary<ComplianceChapterAndChartCode, FENROBEXResponse>();
            // Regular and harmonic records are collected together here; a harmonic entry whose key
            // equals a regular key appends to the same list and is sent in the same request.
            var regularPrmCodeToRecListMap = new Dictionary<ComplianceChapterAndChartCode, List<FENROBEXRecordBase>>();

            #region Build Regular Charts Requests

            foreach (var pair in timeIntervalToRegularMeasureSetMap)
            {
                var chapterCode = pair.Key;

                var prmToMeasureMap = pair.Value;
                // Only the entry that enumerates first is used; any further time ranges in the
                // inner dictionary are ignored, and First() throws if the inner dictionary is
                // empty.
                var prmRoundingEvaluationPair = prmToMeasureMap.First();
                var timeInterval = prmRoundingEvaluationPair.Key;
                var pairValue = prmRoundingEvaluationPair.Value;

                measurementParameterBases = pairValue;
                // An empty parameter set produces no request and no reply key for this chapter.
                if (measurementParameterBases.Count == 0)
                    continue;

                // Throws if chapterCode matches no ComplianceParamCode; returns null when the
                // parameter has no exclusion list, in which case the record carries no event
                // filter.
                var flagsFilterGroup = FindChapterFlaggedConfFilter(eventClassToConfIDMap, complianceData, chapterCode);

                // The sixth argument is 0, the value the harmonic Long case labels Average, and
                // the chapter's exclusion filter is applied as for Long harmonics.
                var getBaseDataFromClient =
                    new GetBaseDataRecord(componentPhysicalName,
                        timeInterval.StartTime,
                        timeInterval.EndTime,
                        measurementParameterBases.ToList(),
                        CalculationTypeEnum.AUTOMATIC,
                        0,
                        clientUTCOffsetInTicks,
                        flagsFilterGroup);


                // The key is built from the chapter code alone, so each regular chapter gets one
                // list holding one record unless a harmonic key collides with it.
                if (!regularPrmCodeToRecListMap.TryGetValue(new ComplianceChapterAndChartCode(chapterCode), out regularRecordList))
                {
                    regularRecordList = new List<FENROBEXRecordBase>();
                    regularPrmCodeToRecListMap.Add(new ComplianceChapterAndChartCode(chapterCode), regularRecordList);
                }

                regularRecordList.Add(getBaseDataFromClient);
            }

            #endregion

            #region Build Harmonic Charts Requests

            foreach (var pair in timeIntervalToHarmonicMeasureSetMap)
            {
                var chapterCodeAndChart = pair.Key;

                var prmToMeasureMap = pair.Value;
                var prmRoundingEvaluationPair = prmToMeasureMap.First();
                var timeInterval = prmRoundingEvaluationPair.Key;
                var pairValue = prmRoundingEvaluationPair.Value;

                measurementParameterBases = pairValue;
                if (measurementParameterBases.Count == 0)
                    continue;

                GetBaseDataRecord harmonicGetDataFromClient = null;

                // Short asks for maxima with no event filter, Long asks for averages filtered by
                // excluded events, and Everything, like any value not listed, leaves the record
                // null so nothing is requested.
                switch (chapterCodeAndChart.HarmonicChartMinMaxType)
                {
                    case HarmonicChartMinMaxEnum.Short:
                        harmonicGetDataFromClient =
                            new GetBaseDataRecord(componentPhysicalName,
                                timeInterval.StartTime,
                                timeInterval.EndTime,
                                measurementParameterBases.ToList(),
                                CalculationTypeEnum.AUTOMATIC,
                                1, // Maximum,
                                clientUTCOffsetInTicks);
                        break;
                    case HarmonicChartMinMaxEnum.Long:
                        // The filter is looked up by PrmCode, so a harmonic chart uses the
                        // exclusions of its compliance parameter regardless of ChartCode.
                        var flagsFilterGroup = FindChapterFlaggedConfFilter(eventClassToConfIDMap, complianceData, chapterCodeAndChart.PrmCode);

                        harmonicGetDataFromClient =
                            new GetBaseDataRecord(componentPhysicalName,
                                timeInterval.StartTime,
                                timeInterval.EndTime,
                                measurementParameterBases.ToList(),
                                CalculationTypeEnum.AUTOMATIC,
                                0, // Average,
                                clientUTCOffsetInTicks,
                                flagsFilterGroup);
                        break;
                    case HarmonicChartMinMaxEnum.Everything:
                        break;
                }

                // Null here means the min/max type built no request, so the key never reaches the
                // request map and gets no reply.
                if (harmonicGetDataFromClient != null)
                {
                    // The key is rebuilt from PrmCode and ChartCode rather than reusing the
                    // incoming key, so only those two parts decide which list the record joins.
                    if (!regularPrmCodeToRecListMap.TryGetValue(new ComplianceChapterAndChartCode(chapterCodeAndChart.PrmCode, chapterCodeAndChart.ChartCode), out harmonicRecordList))
                    {
                        harmonicRecordList = new List<FENROBEXRecordBase>();
                        regularPrmCodeToRecListMap.Add(new ComplianceChapterAndChartCode(chapterCodeAndChart.PrmCode, chapterCodeAndChart.ChartCode), harmonicRecordList);
                    }

                    harmonicRecordList.Add(harmonicGetDataFromClient);
                }
            }

            #endregion

            #region Build Statistics Charts Requests

            // Created before any request is built so the out parameter is set even when no
            // statistics entries exist.
            resStatisticsComplianceData = new Dictionary<ComplianceChapterAndChartCode, FENROBEXResponse>();
            var statisticsPrmCodeToRecListMap = new Dictionary<ComplianceChapterAndChartCode, List<FENROBEXRecordBase>>();
            // Fills statisticsPrmCodeToRecListMap in place; the map stays empty if every
            // statistics entry has no parameters.
            BuildStatisticsRequests(componentPhysicalName, timeIntervalToStatisticsMeasureSetMap, statisticsPrmCodeToRecListMap);

            #endregion

            #region Build Scatter Requests

            // Stays null when there are no scatter entries, which the sending code uses to skip
            // the scatter round trips.
            Dictionary<string, List<FENROBEXRecordBase>> complianceScatterPrmCodeToRecListMap = null;
            if (0 < timeIntervalToScatterMeasureSetMap.Count)
            {
                complianceScatterPrmCodeToRecListMap = new Dictionary<string, List<FENROBEXRecordBase>>();

                foreach (var pair in timeIntervalToScatterMeasureSetMap)
                {
                    var prmCode = pair.Key;
                    var prmToMeasureMap = pair.Value;
                    var prmRoundingEvaluationPair = prmToMeasureMap.First();
                    var timeInterval = prmRoundingEvaluationPair.Key;
                    var pairValue = prmRoundingEvaluationPair.Value;

                    // Unlike the other loops, an empty parameter set is not skipped here, so a
                    // scatter request is built even for it.
                    measurementParameterBases = pairValue;

                    // Scatter records use the averaging value 0 but no event exclusion filter.
                    var getStatisticsFromClient =
                        new GetBaseDataRecord(componentPhysicalName,
                            timeInterval.StartTime,
                            timeInterval.EndTime,
                            measurementParameterBases.ToList(),
                            CalculationTypeEnum.AUTOMATIC,
                            0,
                            clientUTCOffsetInTicks);

                    List<FENROBEXRecordBase> scatterRecordList;
                    if (!complianceScatterPrmCodeToRecListMap.TryGetValue(prmCode,
                        out scatterRecordList))
                    {
                        scatterRecordList = new List<FENROBEXRecordBase>();
                        complianceScatterPrmCodeToRecListMap.Add(prmCode, scatterRecordList);
                    }

                    scatterRecordList.Add(getStatisticsFromClient);
                }
            }

            #endregion

            // Request

            HanldeEngineProgressChange(new[]
            {
                singleCompProgressOutOfTotal, 10d
            });

            // Progress is reported once before any request is sent; no further progress updates
            // follow while the replies arrive.
            HandleEngineStateChange(TaskStateCode.RequestingData, "Requesting measurements paramters data (for reports graph)");

            // One blocking round trip per chart key: all records for a key go in a single request
            // and the whole response is stored under that key. A failing transport or a reply that
            // is not an FENROBEXResponse throws and leaves the result dictionaries partly filled.
            foreach (var pair in regularPrmCodeToRecListMap)
            {
                var key = pair.Key;
                var value = pair.Value;

                var requestRecord = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
                requestRecord.AddRecords(value);
                var binReqMessage = PQZBinaryWriter.WriteMessage(requestRecord);
                var unparsedResponse = _binaryRequest(binReqMessage);
                var responseRecord = (FENROBEXResponse)PQZBinaryReader.ReadMessage(unparsedResponse);
                // Add cannot meet a duplicate key because the keys come straight from a
                // dictionary.
                resComplianceData.Add(key, responseRecord);
            }

            // Statistics groups follow the same one-request-per-key pattern and fill
            // resStatisticsComplianceData.
            foreach (var pair in statisticsPrmCodeToRecListMap)
            {
                var key = pair.Key;
                var value = pair.Value;

                var requestRecord = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
                requestRecord.AddRecords(value);
                var binReqMessage = PQZBinaryWriter.WriteMessage(requestRecord);
                var unparsedResponse = _binaryRequest(binReqMessage);
                var responseRecord = (FENROBEXResponse)PQZBinaryReader.ReadMessage(unparsedResponse);
                resStatisticsComplianceData.Add(key, responseRecord);
            }

            // Scatter:  
            if (complianceScatterPrmCodeToRecListMap != null)
            {
                // A fresh dictionary is created in both branches, so resComplianceScatterData is
                // never null on return, only empty when there was nothing to request.
                resComplianceScatterData = new Dictionary<string, FENROBEXResponse>();
                foreach (var pair in complianceScatterPrmCodeToRecListMap)
                {
                    var key = pair.Key;
                    var value = pair.Value;

                    var requestRecord = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
                    requestRecord.AddRecords(value);
                    var binReqMessage = PQZBinaryWriter.WriteMessage(requestRecord);
                    var unparsedResponse = _binaryRequest(binReqMessage);
                    var responseRecord = (FENROBEXResponse)PQZBinaryReader.ReadMessage(unparsedResponse);
                    resComplianceScatterData.Add(key, responseRecord);
                }
            }
            else
            {
                resComplianceScatterData = new Dictionary<string, FENROBEXResponse>();
            }
        }

        /// <summary>
        /// Finds the compliance parameter by code and takes the EventToExcludeList of its first
        /// statistic rule. It gathers the configuration IDs mapped to each listed class and wraps
        /// them in a filter. For example, excluded classes [A, B] with A mapped to [3, 7] and B
        /// unmapped give the IDs [3, 7]. Duplicate IDs are kept.
        /// </summary>
        private static FiltersGroup FindChapterFlaggedConfFilter(Dictionary<EventClass, List<uint>> eventClassToConfIDMap,
            ComplianceData complianceData,
            string prmCode)
        {
            // First() throws InvalidOperationException when no parameter has this code.
            var complianceParam = complianceData.ComplianceParamList.Where(x => prmCode == x.ComplianceParamCode).First();

            FiltersGroup flagsFilterGroup = null;
            var flaggedEventsIDs = new List<uint>();
            var complianceParamListOfStatisticRuleAndParams = complianceParam.ListOfStatisticRuleAndParams;
            // Only the first rule is consulted; a parameter with no rules makes First() throw.
            var eventClasseList = (complianceParamListOfStatisticRuleAndParams.First()).EventToExcludeList;
            // A null exclusion list returns a null filter, while a non-null list always yields a
            // filter group, possibly holding no IDs at all.
            if (eventClasseList != null)
            {
                foreach (var eventClass in eventClasseList)
                {
                    List<uint> tmpFlaggedEventIDs;
                    if (eventClassToConfIDMap.TryGetValue(eventClass, out tmpFlaggedEventIDs))
                    {
                        flaggedEventsIDs.AddRange(tmpFlaggedEventIDs);
                    }
                }

                // flaggedEventsIDs is never null here, so EventConfIDFilter always returns a group
                // in this call.
                flagsFilterGroup = EventConfIDFilter(flaggedEventsIDs);
            }

            return flagsFilterGroup;
        }

        // Build Statistics Request...
        private void BuildStatisticsRequests(
            Guid componentPhysicalName,
            Dictionary<ComplianceChapterAndChartCode, Dictionary<TimeRangeInTicks, ComplianceStatisticsPrmData>> timeIntervalToStatisticsMeasureSetMap,
            Dictionary<ComplianceChapterAndChartCode, List<FENROBEXRecordBase>> prmStatisticsToRecListMap)
        {
            // For each chart key, reads the first time range and its statistics settings and
            // appends one GetStatisticsRecord to the caller's map.
            foreach (var prmTopeStatisticsPair in timeIntervalToStatisticsMeasureSetMap)
            {
                var chapterCode = prmTopeStatisticsPair.Key;
                var prmToStatisticsMap = prmTopeStatisticsPair.Value;

                var statisticsPair = prmToStatisticsMap.First();
                var timeInterval = statisticsPair.Key;
                var complianceStatistics = statisticsPair.Value;

                // Entries without statistics parameters are skipped, so they get no request and no
                // reply.
                if (complianceStatistics.StatisticsMeasurementPrms.Count == 0)
                    continue;

                var statisticsValue = complianceStatistics.StatisticsChartSummaryInfo;
                var autoDetectMinMax = statisticsValue.AutoDetectMinMax;
                var autoRound = statisticsValue.AutoRound;

                // Range count, percentile bounds, auto min/max, rounding and the flagged-data
                // choice all come from the chart's summary info. The tick times are wrapped in
                // PQZDateTime for this record type.
                var getStatisticsFromClient =
                    new GetStatisticsRecord(componentPhysicalName,
                        new TelroLor.PQZDateTime(timeInterval.StartTime),
                        new TelroLor.PQZDateTime(timeInterval.EndTime),
                        complianceStatistics.StatisticsMeasurementPrms.ToList(),
                        statisticsValue.NumberOfRanges,
                        statisticsValue.PercentileLow,
                        statisticsValue.PercentileHigh,
                        CalculationTypeEnum.AUTOMATIC,
                        GetStatisticModeEnum.Statistics,
                        autoDetectMinMax,
                        autoRound,
                        statisticsValue.IncludeFlaggedData);

                // The key is rebuilt from PrmCode and ChartCode so that keys with equal parts
                // share one list.
                var key = new ComplianceChapterAndChartCode(chapterCode.PrmCode, chapterCode.ChartCode);
                List<FENROBEXRecordBase> statisticsRecordList;
                if (!prmStatisticsToRecListMap.TryGetValue(key, out statisticsRecordList))
                {
                    statisticsRecordList = new List<FENROBEXRecordBase>();
                    prmStatisticsToRecListMap.Add(key, statisticsRecordList);
                }

                statisticsRecordList.Add(getStatisticsFromClient);
            }
        }

        /// <summary>
        /// Returns null for a null list; otherwise returns a group with one ConfigIDFilter holding
        /// every ID in list order.
        /// </summary>
        private static FiltersGroup EventConfIDFilter(List<uint> flaggedEventsIDs)
        {
            FiltersGroup flagsFilterGroup = null;
            if (flaggedEventsIDs != null)
            {
                flagsFilterGroup = new FiltersGroup();
                var confIDFilter = new ConfigIDFilter();
                foreach (var flaggedEventsID in flaggedEventsIDs)
                {
                    // The unchecked cast keeps the bit pattern, so IDs above int.MaxValue become
                    // negative; for example 4294967295 becomes -1.
                    confIDFilter.AddSingleValue(unchecked((int)flaggedEventsID));
                }

                flagsFilterGroup.AddFilter(confIDFilter);
            }

            return flagsFilterGroup;
        }

        /// <summary>
        /// Does nothing unless the task configuration holds CustomReportGenerationFullPath. A value
        /// containing PATH_CODE_SEPERATOR_CHARACTER is expanded by BuildSpecialPath using the
        /// component ID and name; any other value is used as a literal directory. In both cases the
        /// file is taken from _tempDirectory by the name in OutputFullName, and OutputFullName is
        /// updated to the new location.
        /// </summary>
        protected void HandleReportMoveFilesToCustomPath(ConfigurationParameterAndValueContainer taskConfiguration,
            PQReportOutput report,
            Guid compPhysicalName,
            string componentVirtualName,
            uint feederID = 0)
        {
            // Move to custom path if needed:
            string generateFullPath = null;
            // A null configuration skips the move and leaves the report where it is.
            if (taskConfiguration != null
                && taskConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.CustomReportGenerationFullPath,
                    out generateFullPath))
            {
                if (generateFullPath.Contains(PATH_CODE_SEPERATOR_CHARACTER))
                {
                    // A null name becomes empty so BuildSpecialPath always receives a string.
                    var strComponentVirtualName = string.IsNullOrEmpty(componentVirtualName) ? string.Empty : componentVirtualName;

                    string reportFile = Path.GetFileName(report.OutputFullName);

                    // With no component passed in, the first related component is used; if there
                    // is none, FirstOrDefault yields Guid.Empty.
                    var compPhysName = compPhysicalName != Guid.Empty ? compPhysicalName : report.RelatedComponents.FirstOrDefault();

                    // In this case the caller's componentVirtualName is replaced by the name
                    // GetReportConfigurations returns for the fallback component and feederID.
                    if (compPhysicalName == Guid.Empty)
                    {
                        GetReportConfigurations(compPhysName, feederID, out strComponentVirtualName, out _, out _);
                    }

                    // Build the logic path, as well as create all the needed directories along the way:
                    var outPath = BuildSpecialPath(generateFullPath, compPhysName.ToString(),
                        strComponentVirtualName, "\\", false);

                    // CreateDirectory also creates any missing parent folders of the expanded
                    // path.
                    if (!Directory.Exists(outPath)) Directory.CreateDirectory(outPath);

                    outPath = Path.Combine(outPath, reportFile);
                    // The candidate target path is passed through GetNextFileFullName before the
                    // move; File.Move throws if the source is missing or the target exists.
                    outPath = GetNextFileFullName(outPath);

                    // Then, move the file from the temp directory:
                    File.Move(Path.Combine(_tempDirectory, reportFile), outPath);
                    // Update the output:
                    report.OutputFullName = outPath;
                }
                else
                {
                    // The literal directory is created, including its parents, if it does not
                    // exist yet.
                    if (!Directory.Exists(generateFullPath))
                        Directory.CreateDirectory(generateFullPath);

                    // Only the file name is taken from OutputFullName; the source is always looked
                    // up in _tempDirectory, not in OutputFullName's own folder.
                    var reportFile = Path.GetFileName(report.OutputFullName);
                    var outputPath = generateFullPath;
                    outputPath = Path.Combine(outputPath, reportFile);
                    outputPath = GetNextFileFullName(outputPath);

                    // Then, move the file from the temp directory:
                    File.Move(Path.Combine(_tempDirectory, reportFile), outputPath);
                    // Update the output:
                    report.OutputFullName = outputPath;
                }
            }
        }
    }
}
