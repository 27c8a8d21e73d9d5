/*
 * Builds and sends the data requests behind a report's charts for one component, and returns the
 * decoded responses. First it checks whether every harmonic chart shares one min/max type. Then it
 * turns each measurement set into a GetBaseDataRecord for regular, harmonic, statistics and
 * scatter data. After a progress and state update, it makes each group into a FENROBEXRequest and
 * encodes it with PQZBinaryWriter. It sends the bytes through _binaryRequest and decodes the reply
 * with PQZBinaryReader. How the harmonic records are grouped decides both how many round trips
 * happen and which keys the results are stored under in resComplianceData.
 */
using FENROBEX.AddOn.Views.Tasks;
using FENROBEX.CommonReport.Enums;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Tasks;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Results;
using FENROBEX.PQZBinary;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.CommonReport
{
    public abstract partial class BaseReportTask : BaseTask
    {
        #region Public Methods

        /// <summary>
        /// Callers must read the out dictionaries by key. The regular result is stored under the
        /// AllRegular key. The harmonic result goes under AllHarmonic when all harmonic charts
        /// share one min/max type; otherwise there is one entry per rebuilt chart key.
        /// resComplianceScatterData stays null when the scatter map is empty.
        /// </summary>
        protected void GetDataForReportCharts(Guid componentPhysicalName, long clientUTCOffsetInTicks, double singleCompProgressOutOfTotal, Dictionary<TimeRangeInTicks, HashSet<MeasurementParameterBase>> timeIntervalToRegularMeasureSetMap, Dictionary<ComplianceChapterAndChartCode, Dictionary<TimeRangeInTicks, HashSet<MeasurementParameterBase>>> timeIntervalToHarmonicMeasureSetMap, Dictionary<ComplianceChapterAndChartCode, Dictionary<TimeRangeInTicks, ComplianceStatisticsPrmData>> timeIntervalToStatisticsMeasureSetMap, Dictionary<TimeRangeInTicks, HashSet<MeasurementParameterBase>> timeIntervalToScatterMeasureSetMap, out Dictionary<ComplianceChapterAndChartCode, FENROBEXResponse> resComplianceData, out Dictionary<ComplianceChapterAndChartCode, FENROBEXResponse> resStatisticsComplianceData, out FENROBEXResponse resComplianceScatterData, ComplianceSummary complianceSummaryAllTimeRangeMain)
        {
            HashSet<MeasurementParameterBase> measSet = null;
            List<FENROBEXRecordBase> reqsAllRegularList = new List<FENROBEXRecordBase>();
            List<FENROBEXRecordBase> reqsAllHarmonicList = null;
            List<FENROBEXRecordBase> reqsScatter = null;
            resComplianceScatterData = null;
            // These flagged event IDs feed every EventConfIDFilter call below. Only regular and
            // Max-type harmonic requests use them; Min harmonic and scatter requests are built
            // without a filter.
            List<uint> flaggedEventsIDs = complianceSummaryAllTimeRangeMain.FlaggedEventsIDs;

            Dictionary<ComplianceChapterAndChartCode, List<FENROBEXRecordBase>> dicHarmonic = new Dictionary<ComplianceChapterAndChartCode, List<FENROBEXRecordBase>>();
            Dictionary<ComplianceChapterAndChartCode, List<FENROBEXRecordBase>> dicStatistics = new Dictionary<ComplianceChapterAndChartCode, List<FENROBEXRecordBase>>();
            // These defaults stand when the harmonic map is null or empty: the common path is then
            // taken with no harmonic records. The Min value here is only a starting point and is
            // overwritten from the first chart.
            bool isCommonHarmonicMinMaxType = true;
            HarmonicChartMinMaxEnum harmonicMinMaxTypeOfMainChart = HarmonicChartMinMaxEnum.Min;

            //Check if all of the harmonic charts (by chart code) have the same min/max type
            if (timeIntervalToHarmonicMeasureSetMap != null && 0 < timeIntervalToHarmonicMeasureSetMap.Count)
            {
                // The first entry is the reference, and the scan stops at the first chart whose
                // type differs. For example, types Max, Max, Min give false at the third entry.
                KeyValuePair<ComplianceChapterAndChartCode, Dictionary<TimeRangeInTicks, HashSet<MeasurementParameterBase>>> mainChart = timeIntervalToHarmonicMeasureSetMap.First();
                harmonicMinMaxTypeOfMainChart = mainChart.Key.HarmonicChartMinMaxType;
                foreach (KeyValuePair<ComplianceChapterAndChartCode, Dictionary<TimeRangeInTicks, HashSet<MeasurementParameterBase>>> item in timeIntervalToHarmonicMeasureSetMap)
                {
                    ComplianceChapterAndChartCode key = item.Key;
                    if (harmonicMinMaxTypeOfMainChart != key.HarmonicChartMinMaxType)
                    {
                        isCommonHarmonicMinMaxType = false;
                        break;
                    }
                }
            }

            // Each time range yields one record, and all of them travel together in a single
            // request.
            foreach (KeyValuePair<TimeRangeInTicks, HashSet<MeasurementParameterBase>> item in timeIntervalToRegularMeasureSetMap)
            {
                TimeRangeInTicks timeSpan = item.Key;
                measSet = item.Value;
                // Empty sets are dropped from the regular requests, so no record is sent for that
                // time range.
                if (measSet.Count == 0)
                    continue;

                // A new filter group is built for each record rather than shared across records.
                FiltersGroup filterGroup = EventConfIDFilter(flaggedEventsIDs);

                GetBaseDataRecord req = new GetBaseDataRecord(
                    componentPhysicalName,
                    timeSpan.StartTime,
                    timeSpan.EndTime,
                    measSet.ToList(),
                    CalculationTypeEnum.FORCE_RAW_DATA,
                    0,
                    clientUTCOffsetInTicks,
                    filterGroup);
                reqsAllRegularList.Add(req);
            }

            // With one shared min/max type, all harmonic records go into one flat list and one
            // request. For example, two Max charts become one request holding two records.
            if (isCommonHarmonicMinMaxType)
            {
                reqsAllHarmonicList = new List<FENROBEXRecordBase>();

                foreach (KeyValuePair<ComplianceChapterAndChartCode, Dictionary<TimeRangeInTicks, HashSet<MeasurementParameterBase>>> item in timeIntervalToHarmonicMeasureSetMap)
                {
                    ComplianceChapterAndChartCode harmonicStoredProcKey = item.Key;

                    // Each chart's inner dictionary must hold at least one time range, because
                    // First() throws on an empty sequence. Only the first range and its set are
                    // used; any further ranges for that chart are ignored.
                    var val = item.Value.First();
                    TimeRangeInTicks timeSpan = val.Key;
                    val = item.Value.First();
                    measSet = val.Value;

                    if (measSet.Count == 0)
                        continue;

                    GetBaseDataRecord req = null;
                    // Min charts pass 1 as the sixth argument and no filter. Max charts pass 0
                    // plus the flagged-event filter. Any other enum value leaves req null, and the
                    // chart is skipped.
                    switch (harmonicStoredProcKey.HarmonicChartMinMaxType)
                    {
                        case HarmonicChartMinMaxEnum.Min:
                            req = new GetBaseDataRecord(componentPhysicalName, timeSpan.StartTime, timeSpan.EndTime, measSet.ToList(), CalculationTypeEnum.FORCE_RAW_DATA, 1, clientUTCOffsetInTicks);
                            break;
                        case HarmonicChartMinMaxEnum.Max:

                            FiltersGroup filterGroup = EventConfIDFilter(flaggedEventsIDs);

                            req = new GetBaseDataRecord(
                                componentPhysicalName,
                                timeSpan.StartTime,
                                timeSpan.EndTime,
                                measSet.ToList(),
                                CalculationTypeEnum.FORCE_RAW_DATA,
                                0,
                                clientUTCOffsetInTicks,
                                filterGroup);
                            break;
                    }

                    if (null != req)
                    {
                        reqsAllHarmonicList.Add(req);
                    }
                }
            }
            else
            {
                // With mixed types, the records are grouped per chart so that each group becomes
                // its own request. The switch is the same as in the common branch.
                foreach (KeyValuePair<ComplianceChapterAndChartCode, Dictionary<TimeRangeInTicks, HashSet<MeasurementParameterBase>>> item in timeIntervalToHarmonicMeasureSetMap)
                {
                    ComplianceChapterAndChartCode harmonicStoredProcKey = item.Key;

                    var val = item.Value.First();
                    TimeRangeInTicks timeSpan = val.Key;
                    val = item.Value.First();
                    measSet = val.Value;

                    if (measSet.Count == 0)
                        continue;

                    GetBaseDataRecord req = null;
                    switch (harmonicStoredProcKey.HarmonicChartMinMaxType)
                    {
                        case HarmonicChartMinMaxEnum.Min:
                            req = new GetBaseDataRecord(componentPhysicalName, timeSpan.StartTime, timeSpan.EndTime, measSet.ToList(), CalculationTypeEnum.FORCE_RAW_DATA, 1, clientUTCOffsetInTicks);
                            break;
                        case HarmonicChartMinMaxEnum.Max:

                            FiltersGroup filterGroup = EventConfIDFilter(flaggedEventsIDs);

                            req = new GetBaseDataRecord(
                                componentPhysicalName,
                                timeSpan.StartTime,
                                timeSpan.EndTime,
                                measSet.ToList(),
                                CalculationTypeEnum.FORCE_RAW_DATA,
                                0,
                                clientUTCOffsetInTicks,
                                filterGroup);
                            break;
                    }

                    if (null != req)
                    {
                        // The dictionary key is rebuilt from PrmCode and ChartCode alone, dropping
                        // the min/max type of the source key. TryGetValue reuses
                        // reqsAllHarmonicList as its out target, so after this branch the variable
                        // points at whichever list was touched last. It is read again only on the
                        // common path.
                        if (!dicHarmonic.TryGetValue(new ComplianceChapterAndChartCode(harmonicStoredProcKey.PrmCode, harmonicStoredProcKey.ChartCode), out reqsAllHarmonicList))
                        {
                            reqsAllHarmonicList = new List<FENROBEXRecordBase>();
                            dicHarmonic.Add(new ComplianceChapterAndChartCode(harmonicStoredProcKey.PrmCode, harmonicStoredProcKey.ChartCode), reqsAllHarmonicList);
                        }
                        reqsAllHarmonicList.Add(req);
                    }
                }
            }
            // The statistics output starts empty, so when no statistics requests are built,
            // callers get an empty dictionary rather than null.
            resStatisticsComplianceData = new Dictionary<ComplianceChapterAndChartCode, FENROBEXResponse>();
            // Whatever BuildStatisticsRequests places in dicStatistics is sent below, one round
            // trip per key.
            BuildStatisticsRequests(componentPhysicalName, timeIntervalToStatisticsMeasureSetMap, dicStatistics);

            // Unlike the regular and harmonic loops, scatter sets are not skipped when empty and
            // carry no event filter. An empty scatter map means no scatter request at all.
            if (0 < timeIntervalToScatterMeasureSetMap.Count)
            {
                reqsScatter = new List<FENROBEXRecordBase>();

                foreach (KeyValuePair<TimeRangeInTicks, HashSet<MeasurementParameterBase>> item in timeIntervalToScatterMeasureSetMap)
                {
                    TimeRangeInTicks timeSpan = item.Key;
                    measSet = item.Value;

                    GetBaseDataRecord req = new GetBaseDataRecord(
                    componentPhysicalName,
                    timeSpan.StartTime,
                    timeSpan.EndTime,
                    measSet.ToList(),
                    CalculationTypeEnum.FORCE_RAW_DATA,
                    0,
                    clientUTCOffsetInTicks);
                    reqsScatter.Add(req);
                }
            }

            // Progress is reported before any request is sent, so this update covers only the
            // preparation phase.
            HanldeEngineProgressChange(new double[] { singleCompProgressOutOfTotal, 10 });

            HandleEngineStateChange(TaskStateCode.RequestingData, $"Requesting measurements paramters data (for reports graph)");

            resComplianceData = new Dictionary<ComplianceChapterAndChartCode, FENROBEXResponse>();

            // Each round trip follows the same steps: a request with a new Guid and Guid.Empty,
            // encoded with PQZBinaryWriter, sent synchronously through _binaryRequest, and decoded
            // with the reply cast to FENROBEXResponse. The regular request is sent even when
            // reqsAllRegularList is empty.
            FENROBEXRequest reqAllRegularMeasurements = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
            reqAllRegularMeasurements.AddRecords(reqsAllRegularList);
            byte[] body = PQZBinaryWriter.WriteMessage(reqAllRegularMeasurements);
            byte[] resData = _binaryRequest(body);
            FENROBEXResponse resRegularMeasurement = (FENROBEXResponse)PQZBinaryReader.ReadMessage(resData);
            // The key is built from the enum name as a string, and readers must build the same key
            // to find this response.
            resComplianceData.Add(new ComplianceChapterAndChartCode(PrmsOfChartResEnum.AllRegular.ToString()), resRegularMeasurement);
            if (isCommonHarmonicMinMaxType)
            {
                FENROBEXResponse resHarmonicMeasurement = null;
                // No round trip is made when there are no harmonic records. In that case the
                // AllHarmonic key is still added, but its value is null.
                if (reqsAllHarmonicList != null && 0 < reqsAllHarmonicList.Count)
                {
                    FENROBEXRequest reqAllHarmonicMeasurements = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
                    reqAllHarmonicMeasurements.AddRecords(reqsAllHarmonicList);
                    body = PQZBinaryWriter.WriteMessage(reqAllHarmonicMeasurements);
                    resData = _binaryRequest(body);
                    resHarmonicMeasurement = (FENROBEXResponse)PQZBinaryReader.ReadMessage(resData);
                }
                resComplianceData.Add(new ComplianceChapterAndChartCode(PrmsOfChartResEnum.AllHarmonic.ToString()), resHarmonicMeasurement);
            }
            else
            {
                // There is one round trip per grouped chart key. The responses are stored under
                // those rebuilt keys, so no AllHarmonic entry exists on this path.
                foreach (KeyValuePair<ComplianceChapterAndChartCode, List<FENROBEXRecordBase>> item in dicHarmonic)
                {
                    ComplianceChapterAndChartCode key = item.Key;

                    FENROBEXRequest reqHarmonicMeasurement = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
                    reqHarmonicMeasurement.AddRecords(item.Value);
                    body = PQZBinaryWriter.WriteMessage(reqHarmonicMeasurement);
                    resData = _binaryRequest(body);
                    FENROBEXResponse resHarmonicMeasurement = (FENROBEXResponse)PQZBinaryReader.ReadMessage(resData);
                    resComplianceData.Add(key, resHarmonicMeasurement);
                }
            }
            // Statistics are sent per chart key, and each response goes to
            // resStatisticsComplianceData rather than resComplianceData.
            foreach (KeyValuePair<ComplianceChapterAndChartCode, List<FENROBEXRecordBase>> item in dicStatistics)
            {
                ComplianceChapterAndChartCode charciCode = item.Key;

                FENROBEXRequest reqHarmonicMeasurement = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
                reqHarmonicMeasurement.AddRecords(item.Value);
                body = PQZBinaryWriter.WriteMessage(reqHarmonicMeasurement);
                resData = _binaryRequest(body);
                FENROBEXResponse resStatMeasurement = (FENROBEXResponse)PQZBinaryReader.ReadMessage(resData);
                resStatisticsComplianceData.Add(charciCode, resStatMeasurement);
            }

            // reqsScatter is non-null only when the scatter map had entries, so this request is
            // skipped otherwise.
            if (reqsScatter != null)
            {
                FENROBEXRequest reqScatterMeasurement = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
                reqScatterMeasurement.AddRecords(reqsScatter);
                body = PQZBinaryWriter.WriteMessage(reqScatterMeasurement);
                resData = _binaryRequest(body);
                resComplianceScatterData = (FENROBEXResponse)PQZBinaryReader.ReadMessage(resData);
            }
        }
        #endregion
    }
}
