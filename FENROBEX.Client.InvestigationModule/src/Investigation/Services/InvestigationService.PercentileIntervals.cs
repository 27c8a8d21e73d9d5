/*
 * Builds percentile chart requests for several servers and turns their responses into
 * per-parameter value series, and also fetches chart statistics from all servers at once. The
 * static mappers choose a grouping interval from the calculation base. AdjustStatisticInterval
 * instead starts from the base's own sample period and widens it when a view would exceed 100000
 * points. CreatePercentileRequest splits the view into time ranges and builds one request per
 * server, with one GetStatisticsRecord per component and range. It also fills the caller's
 * timestamp list with the range starts when that list is empty. ParseChartPercentileDataResponse
 * then appends one value per parameter per record into the shared container, using a NaN
 * placeholder where no usable value came back.
 */
using System;
using Microsoft.Practices.Prism.Logging;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Investigation.Data;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.Statistics;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using TelroLor;

namespace FENROBEX.Client.Investigation.Services
{
    public partial class InvestigationService : IInvestigationService
    {
        #region Higher Level Import Methods

        /// <summary>
        /// Returns a fixed SyncInterval for each calculation base: the 3-second and finer bases get
        /// 10 minutes, B10SEC gets 1 minute, and B10MIN, B2HOUR and every other base get 1 second.
        /// </summary>
        private static SyncInterval SetStatisticPrmIntervalFor10Minutes(FENROBEX.Data.Measurements.Enums.CalculationBase prmBase)
        {
            switch (prmBase)
            {
                // The BHCYC, BCYC and B200MS cases share one result and fall through
                // together.
                case CalculationBase.BHCYC:
                case CalculationBase.BCYC:
                case CalculationBase.B200MS:
                    return new SyncInterval(IntervalSynchronized.SyncTo10Min);
                case CalculationBase.B3SEC:
                    return new SyncInterval(IntervalSynchronized.SyncTo10Min);
                case CalculationBase.B10SEC:
                    return new SyncInterval(IntervalSynchronized.SyncTo1Min);
                case CalculationBase.B10MIN:
                    return new SyncInterval(IntervalSynchronized.SyncTo1Sec);
                case CalculationBase.B2HOUR:
                    return new SyncInterval(IntervalSynchronized.SyncTo1Sec);
                // Any base not named above, such as B1MIN or B1DAY, lands here and gets the same
                // 1-second result as B10MIN and B2HOUR.
                default:
                    return new SyncInterval(IntervalSynchronized.SyncTo1Sec);
            }
        }

        /// <summary>
        /// Same shape of mapping with other results: half-cycle, cycle and 200 ms bases give 30
        /// seconds, B3SEC gives 10 minutes, and B10SEC and every other base give 1 minute.
        /// </summary>
        private static SyncInterval SetStatisticPrmIntervalForMinutes(FENROBEX.Data.Measurements.Enums.CalculationBase prmBase)
        {
            switch (prmBase)
            {
                case CalculationBase.BHCYC:
                case CalculationBase.BCYC:
                case CalculationBase.B200MS:
                    return new SyncInterval(IntervalSynchronized.SyncTo30Sec);
                case CalculationBase.B3SEC:
                    return new SyncInterval(IntervalSynchronized.SyncTo10Min);
                case CalculationBase.B10SEC:
                    return new SyncInterval(IntervalSynchronized.SyncTo1Min);
                case CalculationBase.B10MIN:
                    return new SyncInterval(IntervalSynchronized.SyncTo1Min);
                case CalculationBase.B2HOUR:
                    return new SyncInterval(IntervalSynchronized.SyncTo1Min);
                default:
                    return new SyncInterval(IntervalSynchronized.SyncTo1Min);
            }
        }

        /// <summary>
        /// Half-cycle through 3-second bases give 10 minutes, B10SEC gives 1 minute, and B10MIN,
        /// B2HOUR and all unlisted bases give 1 hour.
        /// </summary>
        private static SyncInterval SetStatisticPrmIntervalForHrs(FENROBEX.Data.Measurements.Enums.CalculationBase prmBase)
        {
            switch (prmBase)
            {
                case CalculationBase.BHCYC:
                case CalculationBase.BCYC:
                case CalculationBase.B200MS:
                    return new SyncInterval(IntervalSynchronized.SyncTo10Min);
                case CalculationBase.B3SEC:
                    return new SyncInterval(IntervalSynchronized.SyncTo10Min);
                case CalculationBase.B10SEC:
                    return new SyncInterval(IntervalSynchronized.SyncTo1Min);
                case CalculationBase.B10MIN:
                    return new SyncInterval(IntervalSynchronized.SyncToHour);
                case CalculationBase.B2HOUR:
                    return new SyncInterval(IntervalSynchronized.SyncToHour);
                default:
                    return new SyncInterval(IntervalSynchronized.SyncToHour);
            }
        }

        /// <summary>
        /// B2HOUR data is grouped by day over a week; all other bases are grouped by hour.
        /// </summary>
        private static SyncInterval SetStatisticPrmIntervalForWeekPeriod(FENROBEX.Data.Measurements.Enums.CalculationBase prmBase)
        {
            switch (prmBase)
            {
                case CalculationBase.BHCYC:
                case CalculationBase.BCYC:
                case CalculationBase.B200MS:
                case CalculationBase.B3SEC:
                case CalculationBase.B10SEC:
                    return new SyncInterval(IntervalSynchronized.SyncToHour);
                case CalculationBase.B10MIN:
                    return new SyncInterval(IntervalSynchronized.SyncToHour);
                case CalculationBase.B2HOUR:
                    return new SyncInterval(IntervalSynchronized.SyncToDay);
                // Unlisted bases, such as B1MIN or B1DAY, also group by hour.
                default:
                    return new SyncInterval(IntervalSynchronized.SyncToHour);
            }
        }
        #endregion
        #region Private Methods

        /// <summary>
        /// Duration is in PQZ ticks. With a zero or negative duration the given interval comes back
        /// unchanged. With a positive duration the given interval is ignored and the result is
        /// derived from cOldBase and the duration alone.
        /// </summary>
        private SyncInterval AdjustStatisticInterval(SyncInterval interval, CalculationBase cOldBase, long duration)
        {
            var adjustedInterval = interval;

            if (duration > 0)
            {
                var longDurationSpan = PQZTimeSpan.FromPQZTicks(duration);
                // Starts from the base's own sample period, for example 600 s for B10MIN, and
                // keeps it whenever the point count stays at or under the limit.
                adjustedInterval = ConvertBaseToTimeSync(cOldBase);

                // Keeps a series to at most 100000 points. Example: a 30-day view (2592000 s) on a
                // B200MS base (0.2 s) would give 12960000 points, so the interval becomes
                // 2592000 / 100000 = 25.92 s.
                if (longDurationSpan.TotalSeconds / adjustedInterval.TimeIntervalInSec > 100000)
                {
                    // The new interval is a plain number of seconds and need not be a whole or
                    // round value.
                    adjustedInterval = new SyncInterval(longDurationSpan.TotalSeconds / 100000);
                }
            }

            return adjustedInterval;
        }

        /// <summary>
        /// Gives the sample period in seconds for each calculation base, from 0.01 for BHCYC up to
        /// 86400 for B1DAY. Any unlisted base falls to the default of 600 s, the same as B10MIN.
        /// </summary>
        private SyncInterval ConvertBaseToTimeSync(FENROBEX.Data.Measurements.Enums.CalculationBase cOldBase)
        {
            switch (cOldBase)
            {
                case CalculationBase.BHCYC:
                    return new SyncInterval(0.01);
                case CalculationBase.BCYC:
                    return new SyncInterval(0.02);
                case CalculationBase.B200MS:
                    return new SyncInterval(0.2);
                case CalculationBase.B3SEC:
                    return new SyncInterval(3);
                case CalculationBase.B10SEC:
                    return new SyncInterval(10);
                case CalculationBase.B10MIN:
                    return new SyncInterval(600);
                case CalculationBase.B2HOUR:
                    return new SyncInterval(7200);
                case CalculationBase.B1MIN:
                    return new SyncInterval(60);
                case FENROBEX.Data.Measurements.Enums.CalculationBase.B5MIN:
                    return new SyncInterval(300);
                case FENROBEX.Data.Measurements.Enums.CalculationBase.B15MIN:
                    return new SyncInterval(900);
                case FENROBEX.Data.Measurements.Enums.CalculationBase.B30MIN:
                    return new SyncInterval(1800);
                case CalculationBase.B1HOUR:
                    return new SyncInterval(3600);
                case FENROBEX.Data.Measurements.Enums.CalculationBase.B1DAY:
                    return new SyncInterval(86400);
                case FENROBEX.Data.Measurements.Enums.CalculationBase.B1SEC:
                    return new SyncInterval(1);
                default:
                    return new SyncInterval(600);
            }
        }

        /// <summary>
        /// Counts how many whole intervals fit between the two tick values. For example, one hour
        /// at 600 s gives 6, and 25 minutes at 600 s gives 2, because the fraction is dropped. An
        /// end before the start gives a negative count.
        /// </summary>
        private int NumberOfPointsToCalculate(FENROBEX.Data.Measurements.SyncInterval interval, long startTimePQZTicks, long endTimePQZTicks)
        {
            PQZTimeSpan diffTime = PQZTimeSpan.FromPQZTicks(endTimePQZTicks - startTimePQZTicks);
            // Returns 0 instead of dividing by a zero interval.
            if (interval.TimeIntervalInSec == 0)
            {
                return 0;
            }
            // The cast to int truncates toward zero rather than rounding.
            int retVal = (int)(diffTime.TotalSeconds / interval.TimeIntervalInSec);
            return retVal;
        }

        /// <summary>
        /// Fills the shared component container from one server's percentile response. Each
        /// successfully parsed record adds exactly one value to each of its parameters' series,
        /// either the percentile or a NaN placeholder. The timeStamps argument is not read here.
        /// </summary>
        private static void ParseChartPercentileDataResponse(
            SyncronizedMultiServerComponentDataContainer componentDataContainer,
            string serverKey,
            FENROBEXRequest request,
            FENROBEXResultStatusPair<FENROBEXResponse> responseWithStatus,
            List<PQZDateTime> timeStamps,
            SyncInterval interval,
            CalculationBase cBase)
        {
            var status = responseWithStatus.ResponseStatus;
            var response = responseWithStatus.Response;
            var errorsList = new List<ObjectConfigurationContainer<Guid, IComponentData>>();
            // Built from the request up front. It is consulted only when a record parses to an
            // empty result, so that the requested parameters still receive a placeholder value.
            var recordParametersMapping = CreateParamsMapping(request);
            if (status == PQZStatus.OK)
            {
                foreach (FENROBEXRecordBase record in response.GetRecords())
                {
                    var recordParsingResult = InvestigationUtils.ParseStatisticsRecordResponse(record);
                    // A record whose parsing fails is skipped and adds no values to any series.
                    if (recordParsingResult.ResponseStatus == PQZStatus.OK)
                    {
                        ObjectConfigurationContainer<Guid, IComponentData> componentData;

                        // Records for object IDs the container does not hold for this server are
                        // skipped.
                        if (componentDataContainer.TryGetCompData(serverKey, record.ObjectID.Value, out componentData))
                        {
                            // Assumes the component's configuration is
                            // ComponentMeasurementParametersData. The statistics container is
                            // created lazily on the first record that reaches it.
                            var statisticsData = componentData.Configuration as ComponentMeasurementParametersData;
                            if (statisticsData.StatisticsMeasurementContainer == null)
                            {
                                statisticsData.StatisticsMeasurementContainer = new MeasurementParameterAndValuesContainer();
                            }

                            if (recordParsingResult.Response.Count > 0)
                            {
                                foreach (var statisticsParameterValue in recordParsingResult.Response)
                                {
                                    // The clone is given the requested interval and base before it
                                    // is used as the lookup key. The first record for a parameter
                                    // creates its series, and later records with an equal key
                                    // append to it in the order the response returns them.
                                    var chartParam = statisticsParameterValue.Parameter.Clone() as MeasurementParameterBase;
                                    chartParam.SyncInterval = interval;
                                    chartParam.CalcultionBase = cBase;

                                    MeasurementParameterAndValues parameterValueContainer;
                                    if (
                                        !statisticsData.StatisticsMeasurementContainer.TryGetValue(chartParam, out parameterValueContainer))
                                    {
                                        parameterValueContainer = new MeasurementParameterAndValues(chartParam,
                                            new List<BaseValue>(), PQZStatus.OK);
                                        statisticsData.StatisticsMeasurementContainer.Add(parameterValueContainer);
                                    }

                                    var regularParamValue = statisticsParameterValue as RegularStatisticParameterValue;
                                    // A value that is not a RegularStatisticParameterValue, or
                                    // whose status is not OK, still takes a slot as NaN with
                                    // InvalidValueError. The series status is overwritten with
                                    // that item's status, and a later OK value does not set it
                                    // back.
                                    if (regularParamValue == null || statisticsParameterValue.Status != PQZStatus.OK)
                                    {
                                        parameterValueContainer.Status = statisticsParameterValue.Status;
                                        parameterValueContainer.MeasurementValues.Add(new BaseDataValue<float>(float.NaN, FENROBEXType.REAL4, DataValueStatus.InvalidValueError));
                                    }
                                    else
                                    {
                                        // The series point is the PercentageHighValue of the
                                        // record's global statistics.
                                        parameterValueContainer.MeasurementValues.Add(new BaseDataValue<float>(regularParamValue
                                            .GlobalStatistics.PercentageHighValue, FENROBEXType.REAL4, DataValueStatus.Valid));
                                    }
                                }
                            }
                            else
                            {
                                // The server returned no values for this record, so each parameter
                                // the request asked for on this object gets one NaN point instead.
                                HashSet<MeasurementParameterBase> parameters;
                                if (recordParametersMapping.TryGetValue(record.ObjectID.Value, out parameters))
                                {
                                    foreach (var param in parameters)
                                    {
                                        var chartParam = param.Clone() as MeasurementParameterBase;
                                        chartParam.SyncInterval = interval;
                                        chartParam.CalcultionBase = cBase;

                                        MeasurementParameterAndValues parameterValueContainer;
                                        if (!statisticsData.StatisticsMeasurementContainer.TryGetValue(chartParam, out parameterValueContainer))
                                        {
                                            parameterValueContainer = new MeasurementParameterAndValues(chartParam, new List<BaseValue>(), PQZStatus.OK);
                                            statisticsData.StatisticsMeasurementContainer.Add(parameterValueContainer);
                                        }

                                        parameterValueContainer.MeasurementValues.Add(new BaseDataValue<float>(float.NaN, FENROBEXType.REAL4, DataValueStatus.InvalidValueError));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // When the whole response failed, no values are added for this server; a cancelled
                // operation is also flagged on the container.
                if (status == PQZStatus.OperationIsCancled)
                {
                    componentDataContainer.SetOperationCancelStatus();
                }

                foreach (var record in request.GetRecords())
                {
                    errorsList.Add(new ObjectConfigurationContainer<Guid, IComponentData>(record.ObjectID.Value, status, null));
                }
            }
        }

        /// <summary>
        /// map between record gui to paramerter list
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static Dictionary<Guid, HashSet<MeasurementParameterBase>> CreateParamsMapping(FENROBEXRequest request)
        {
            // Parameters from every record with the same object ID are merged into one set.
            // Repeats across that object's per-time-range records are therefore kept once,
            // according to the parameter type's equality.
            Dictionary<Guid, HashSet<MeasurementParameterBase>> retVal =
                new Dictionary<Guid, HashSet<MeasurementParameterBase>>();

            foreach (FENROBEXRecordBase record in request.GetRecords())
            {
                HashSet<MeasurementParameterBase> parametersList;
                if (!retVal.TryGetValue(record.ObjectID.Value, out parametersList))
                {
                    parametersList = new HashSet<MeasurementParameterBase>();
                    retVal[record.ObjectID.Value] = parametersList;
                }

                foreach (MeasurementParameterBase prm in GetPrmsFromStatisticRecords(record))
                {
                    parametersList.Add(prm);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Lazy iterator that expects a GetStatisticsRecord. It yields the inner Parameter of each
        /// StatisticsMeasurementParameter, not the wrapper.
        /// </summary>
        private static IEnumerable<MeasurementParameterBase> GetPrmsFromStatisticRecords(FENROBEXRecordBase record)
        {
            GetStatisticsRecord statisticsRecord = record as GetStatisticsRecord;
            foreach (StatisticsMeasurementParameter param in statisticsRecord.Parameters)
            {
                yield return param.Parameter;
            }
        }

        /// <summary>
        /// Builds one request per reachable server for the view's time span. The values list is
        /// passed by ref so the caller receives the range start times used for the records.
        /// </summary>
        private IEnumerable<Tuple<String, FENROBEXRequest>> CreatePercentileRequest(
            MeasurementParametersChartDataSource chartDataSource,
            IEnumerable<string> servers,
            SyncInterval commonSync,
            SyncInterval interval,
            CalculationBase cBase,
            double percentile,
            ref List<PQZDateTime> values)
        {
            var startTime = chartDataSource.ParentViewDataSource.StartTime;
            var endTime = chartDataSource.ParentViewDataSource.EndTime;
            var retVal = new List<Tuple<String, FENROBEXRequest>>();
            List<Tuple<PQZDateTime, PQZDateTime>> timeRanges = new List<Tuple<PQZDateTime, PQZDateTime>>();
            // With no timestamps given, ranges are generated from the view's start and end at the
            // given interval, and their starts are written back through values.
            if (values == null || values.Count == 0)
            {
                values = new List<PQZDateTime>();
                timeRanges = GetTimeRanges(startTime, endTime, interval).ToList();
                foreach (Tuple<PQZDateTime, PQZDateTime> t in timeRanges)
                {
                    values.Add(t.Item1);
                }
            }
            else
            {
                // With timestamps given, each one starts a range that is commonSync seconds long,
                // and interval is not used for range lengths. For example, a timestamp of 10:00
                // with a 600 s commonSync gives the range 10:00–10:10.
                for (int i = 0; i < values.Count; i++)
                {
                    timeRanges.Add(new Tuple<PQZDateTime, PQZDateTime>(values[i], values[i].Add(PQZTimeSpan.FromSeconds(commonSync.TimeIntervalInSec))));
                }
            }
            HashSet<Guid> measurmentObjectIDs = null;
            foreach (var serverURL in servers)
            {
                // A URL with no matching root server gets no request in the result.
                var server = _dataService.GetRootServerByURL(serverURL);
                if (server != null)
                {
                    // Each server's request gets a new Guid and carries that root server's session
                    // ID.
                    var request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);

                    // A request is added whenever the data source lists components for the server.
                    // It is added even if none of them has a parameter container, in which case it
                    // holds no records.
                    if (chartDataSource.TryGetServerComponents(serverURL, out measurmentObjectIDs))
                    {
                        foreach (Guid measurmentObjectID in measurmentObjectIDs)
                        {
                            ComponentParametersContainer parameters;
                            if (chartDataSource.TryGetParameterContainer(measurmentObjectID, out parameters))
                            {
                                var chartParams = new List<StatisticsMeasurementParameter>();
                                HashSet<MeasurementParameterBase> paramsSet = new HashSet<MeasurementParameterBase>();

                                foreach (MeasurementParameterBase param in parameters.GetAllParameters())
                                {
                                    var newParam = param.Clone() as MeasurementParameterBase;
                                    // Every requested parameter is switched to the QMIN quantity
                                    // and given the chosen interval and base.
                                    newParam.Quantity = QuantityEnum.QMIN;
                                    newParam.SyncInterval = interval;
                                    newParam.CalcultionBase = cBase;

                                    // Duplicates are detected before any power-factor
                                    // substitution, so the set holds the pre-substitution
                                    // parameters.
                                    if (paramsSet.Add(newParam))
                                    {
                                        if (
                                            FENROBEXClientWorkspace.Instance.InvestigationSettings.
                                                PowerFactorDisplayMode == PowerFactorDisplayModeEnum.Calculated)
                                        {
                                            // In Calculated power-factor display mode, the
                                            // parameter may be swapped for the one
                                            // ChangePowerFactorParameterGroupIfNeeded returns.
                                            newParam = PowerFactorParametersUtils.ChangePowerFactorParameterGroupIfNeeded(newParam);
                                        }

                                        // float.MinValue and float.MaxValue are passed as the two
                                        // bounds.
                                        var chartParam = new StatisticsMeasurementParameter(newParam, float.MinValue,
                                            float.MaxValue);
                                        chartParams.Add(chartParam);
                                    }
                                }

                                // Adds one record per time range for this object, all sharing the
                                // same chartParams list, with the percentile narrowed to float.
                                // For example, 6 ranges and 3 objects give 18 records in the
                                // server's request.
                                foreach (var Range in timeRanges)
                                {
                                    GetStatisticsRecord record = new GetStatisticsRecord(measurmentObjectID, Range.Item1,
                                        Range.Item2, chartParams, 1, 0, (float)percentile, CalculationTypeEnum.SnapShot,
                                        GetStatisticModeEnum.NoMoreThanRange_Max, true, false, true);

                                    request.AddRecord(record);
                                }
                            }
                        }

                        retVal.Add(new Tuple<string, FENROBEXRequest>(serverURL, request));
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Cuts the span into back-to-back ranges of the interval length. For example, start 00:00,
        /// end 00:25 and 600 s give 00:00–00:10, 00:10–00:20 and 00:20–00:30, so the last range can
        /// run past endTime. A start at or after the end gives an empty list.
        /// </summary>
        private IEnumerable<Tuple<PQZDateTime, PQZDateTime>> GetTimeRanges(PQZDateTime startTime, PQZDateTime endTime, SyncInterval interval)
        {
            var retVal = new List<Tuple<PQZDateTime, PQZDateTime>>();
            var offset = PQZTimeSpan.FromSeconds(interval.TimeIntervalInSec);
            // The interval must be positive for startTime to move forward and the loop to finish.
            while (startTime < endTime)
            {
                var endRange = startTime.Add(offset);
                retVal.Add(new Tuple<PQZDateTime, PQZDateTime>(startTime, endRange));
                startTime = endRange;
            }
            return retVal;
        }


        /// <summary>
        /// get stat chart data
        /// </summary>
        /// <param name="chartDataSource"></param>
        /// <param name="ct"></param>
        /// <returns></returns>
        public async Task<FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>> GetInvestigationViewChartStatisticsDataAsync(StatisticsChartDataSource chartDataSource, System.Threading.CancellationToken ct)
        {
            // Declared outside the try block so the final return can read it.
            SyncronizedMultiServerComponentDataContainer paramSeriesContainer = null;

            try
            {
                var servers = chartDataSource.GetServersURLs();
                // A null or empty server list returns BadParameters before any request is built.
                if (servers == null || (servers.Count() == 0))
                {
                    return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>(null, PQZStatus.BadParameters);
                }

                paramSeriesContainer = new SyncronizedMultiServerComponentDataContainer();

                // One task per server request, all running at once and all writing into the same
                // container instance. WhenAll waits for every task before the method continues.
                await Task.WhenAll(CreateGetChartStatisticsDataRequestList(chartDataSource, servers).Select(async serverKeyAndRequest =>
                {
                    var serverURL = serverKeyAndRequest.Item1;
                    var request = serverKeyAndRequest.Item2;

                    FENROBEXResultStatusPair<FENROBEXResponse> responseWithStatus = await _communicationService.RequestAsync(request, serverURL, ct, null, true, INVESTIGATION_MODULE_STATISTIC_QUERY_PREFIX);

                    // Each response is parsed as soon as its own request completes, so servers add
                    // their data in completion order.
                    ParseChartStatisticsDataResponse(paramSeriesContainer, serverURL, request, responseWithStatus);


                }));
            }
            catch
            {
                // Any exception thrown while building, sending or parsing the requests ends here
                // and returns GENERAL_ERROR with no data.
                return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>(null, PQZStatus.GENERAL_ERROR);
            }


            // The status comes from the container rather than always being OK, so a status the
            // parsing step sets, such as a cancellation, reaches the caller.
            return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>(paramSeriesContainer.GetItems(), paramSeriesContainer.Status);
        }

        #endregion
    }
}
