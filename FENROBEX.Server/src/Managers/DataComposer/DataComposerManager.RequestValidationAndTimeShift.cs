/*
 * Works out the time inputs and checks for a data request before the response is built.
 * ValidateRequest throws on malformed requests. InitShiftTimeOfRequest reads the device time-zone
 * offset and returns both the original and the shifted request bounds.
 * BuildFinalTimeListForSpecialParamsOnlyInRequest takes both sets of bounds and builds the start
 * and end time lists for the response slots, choosing between a cycle-type list and a computed
 * sync list. FindNominalFrequency gives the device's configured nominal frequency, or 50 when none
 * can be read.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;
using System.ServiceModel;

using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Exceptions;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.DataComposer.Exceptions;
using FENROBEX.Server.Managers.DataComposer.ParametersComposer;
using FENROBEX.Service;

using TelroLor;

namespace FENROBEX.Server.Managers.DataComposer
{
    /// <summary>
    /// Manages the connections, requests and response
    /// </summary>
    public partial class DataComposerManager : FENROBEXService
    {
        /// <summary>
        /// This method gets the nominal frequency by order of prority:
        /// First priority:  current configurations
        /// Second priority: first config .. not support yet
        /// Last priority:   const default 50
        /// </summary>
        /// <param name="localComp"></param>
        /// <returns></returns>
        static double FindNominalFrequency(long startTimeRequest, long endTimeRequest, FENROBEXLocalComponent localComp)
        {
            // This fallback of 50 is returned when the config list is null or empty, when its
            // first entry or that entry's value is null, or when the value is not a
            // FENROBEXValue<double>.
            double returnValue = 50d;

            // This is the lookup key for the configuration; its stored value is read back below as
            // a double.
            ConfigurationParameterBase configurationParameter = new StandardConfiguration(StandardConfigurationEnum.Device_General_General_Nominal_Frequency, FENROBEXType.REAL8);

            // This returns the configuration entries that apply within the request window, so
            // there may be more than one.
            List<ConfigurationValueAndTimes<BaseValue>> configFreqValues = localComp.GetConfigurationByTime(configurationParameter, startTimeRequest, endTimeRequest);
            if (configFreqValues != null && configFreqValues.Count > 0)
            {
                // Only the first entry is used; any later change of the frequency inside the
                // window is ignored.
                ConfigurationValueAndTimes<BaseValue> toUseConfValue = configFreqValues.First();
                if (toUseConfValue != null && toUseConfValue.Value != null)
                {
                    // The "as" cast gives null for any other value type instead of throwing, which
                    // leads to the default of 50.
                    FENROBEXValue<double> freqFENROBEXValue = toUseConfValue.Value as FENROBEXValue<double>;
                    if (freqFENROBEXValue != null)
                    {
                        returnValue = freqFENROBEXValue.Value;
                    }
                }
            }
            return returnValue;
        }

        /// <summary>
        /// The method creates:
        /// finalTimeList, finalEndTimeList - the final time list and end time list
        /// lastEndTime          - the end time of the full original response only for example the request was 1 min
        /// </summary>        
        private async System.Threading.Tasks.Task<ResponseToBuildFinalTimeListForSpecialParamsOnlyInRequest> BuildFinalTimeListForSpecialParamsOnlyInRequest(
            long startTimeRequest,
            long endTimeRequest,
            long startTimeAfterShift,
            long endTimeAfterShift,
            GetBaseDataRecord requestRecord,
            FENROBEXLocalComponent localComp,
            StandardMeasurementParameter specialParameter,
            List<long> finalstartTimeListInput,
            List<long> finalEndTimeListInput,
            long lastEndTimeInput,
            bool noSyncNeededInput,
            long utcOffset,
            bool isMondayStartOfWeek,
            bool doUseHistoricalScheduler,
            bool isTimeShiftRelevant,
            long timeShift,
            TimeZoneInfo timeZoneInfo = null)
        {
            // The inputs are copied as defaults. Both branches below overwrite the two lists and
            // lastEndTime. noSyncNeeded keeps its input value unless a zero sync duration sets it,
            // and syncDuration stays zero in the cycle-type branch.
            var finalstartTimeList = finalstartTimeListInput;
            var noSyncNeeded = noSyncNeededInput;
            var lastEndTime = lastEndTimeInput;
            var syncDuration = new PQZTimeSpan(0);
            var finalEndTimeList = finalEndTimeListInput;

            //gets the sync interval from the parameter since it doesn't change for all the param list and each param is the same in this function.

            bool isNeededsyncCycleType;
            // The cycle-type path needs all of these: a cycle-type sync interval on the special
            // parameter, WhishedPoints below 1, and either a range shorter than three hours or
            // per-reporting-interval calculation. For example, a 2-hour request with WhishedPoints
            // 0 takes this path, but a 4-hour request that is not per-reporting-interval falls to
            // the else branch.
            if (BaseParametersComposer.IsParameterOfCycleTypeSync(specialParameter.SyncInterval.SyncIntervalEnum) && requestRecord.WhishedPoints < 1 && (endTimeRequest - startTimeRequest < PQZTimeSpan.FromHours(3).TicksTelroLor || requestRecord.CalculationType == CalculationTypeEnum.PerReportingInterval))
            {
                isNeededsyncCycleType = true;

                // The cycle-type slots are built on the shifted bounds, and the sync interval is
                // taken from the request's first parameter rather than from specialParameter.
                var cycleTypeTimes = await InitCycleTypeTimeList(localComp: localComp,
                                                                 stratTimeRequest: startTimeAfterShift,
                                                                 endTimeRequest: endTimeAfterShift,
                                                                 whishedPoints: requestRecord.WhishedPoints,
                                                                 syncInterval: requestRecord.Parameters.First().SyncInterval,
                                                                 doUseHistoricalScheduler: doUseHistoricalScheduler,
                                                                 isTimeShiftRelevant: isTimeShiftRelevant,
                                                                 timeShift: timeShift
                    );

                finalstartTimeList = cycleTypeTimes.Item1;
                finalEndTimeList = cycleTypeTimes.Item2;
                // The overall end of the response is the end of the last generated slot.
                lastEndTime = finalEndTimeList.Last();
            }
            else
            {
                isNeededsyncCycleType = false;
                // The sync duration is derived from the unshifted request times held on the
                // record.
                syncDuration = BaseParametersComposer.InitSyncDurationNotEnergyCase(specialParameter, requestRecord.StartTime,
                    requestRecord.EndTime, requestRecord.WhishedPoints);

                // This resolves the time zone and UTC offset that apply at the shifted start; the
                // out values are handed to the list builder below.
                var getGMTOffsetAndTimeZoneInfoLocada = BaseParametersComposer.GetGMTOffsetAndTimeZoneInfo(localComp, startTimeAfterShift,
                                                                                                           timeZoneInfo,
                                                                                                           requestRecord.UTCOffset,
                                                                                                            out DateTime startTimeOriginalDateTime,
                                                                                                            out TimeZoneInfo timeZoneUsedInCalc, out var utcOffsetTimeInCalcMinutes,
                                                                                                            out bool isTimeShiftEnableInThisLocadaTimezone);


                //as needed on other calculations (for example that are more than one param) the class will build a list of all the start time for sync and the end time for sync
                BaseParametersComposer.BuildTimeListForNotCycleTypeSyncAndNotEnergy(specialParameter, startTimeRequest, endTimeRequest, startTimeAfterShift, endTimeAfterShift, timeShift,
                    requestRecord.WhishedPoints, requestRecord.UTCOffset, requestRecord.IsMondayStartOfWeek, syncDuration, getGMTOffsetAndTimeZoneInfoLocada,
                    isTimeShiftEnableInThisLocadaTimezone, utcOffsetTimeInCalcMinutes, timeZoneUsedInCalc, out finalstartTimeList, out finalEndTimeList, out lastEndTime);

                // A zero sync duration marks the request as needing no sync. A non-zero duration
                // leaves noSyncNeeded as it came in and never resets it to false.
                if (syncDuration.TicksTelroLor == PQZTimeSpan.Zero.TicksTelroLor)
                {
                    noSyncNeeded = true;
                }

            }


            return new ResponseToBuildFinalTimeListForSpecialParamsOnlyInRequest()
            {
                finalTimeList = finalstartTimeList,
                finalEndTimeList = finalEndTimeList,
                isNeedSyncCycleType = isNeededsyncCycleType,
                lastEndTime = lastEndTime,
                noSyncNeeded = noSyncNeeded,
                syncDuration = syncDuration

            };



        }

        /// <summary>
        /// Validates all parameters in request
        /// </summary>
        private void ValidateRequest(GetBaseDataRecord requestRecord, int maxNumberOfPointsForRequest)
        {
            // A request with no parameters is rejected before any other check reads
            // Parameters.First().
            if (requestRecord.Parameters.Count == 0)
            {
                throw new ErrorException(PQZStatus.InvalidNumberOfParameters, "");
            }

            // CheckRequestParametersSync decides whether the parameters' sync intervals may be
            // combined in one request; if they may not, the request is rejected.
            if (!CheckRequestParametersSync(requestRecord.Parameters))
            {
                throw new ErrorException(PQZStatus.InvalidSyncIntervalsInRequest, "");
            }

            // Only the first parameter's interval is inspected here, which relies on the sync
            // check above having passed. With WhishedPoints 0 and sync IN, differing CalcBase
            // values would give each parameter its own time list.
            if (requestRecord.WhishedPoints == 0 && requestRecord.Parameters.First().SyncInterval.SyncIntervalEnum == IntervalSynchronized.INTERVAL_IN && !CheckCalcBaseInRequestParametersWithSyncIN(requestRecord.Parameters))
            {
                throw new InvalidParametersSyncException("'When WhishedPoints' is 0 and the parameters with sync interval 'IN' all the parameters need to have the same 'CalcBase' (or else each parameter will have diffrent time list).");
            }

            // The point estimate uses the first parameter, the request duration, WhishedPoints and
            // the parameter count. The limit is relaxed by MARGINS_FOR_NUM_OF_POINTS_IN_REQ, and
            // the check is skipped when IsNeedToCheckNumOfPoints returns false.
            if (IsNeedToCheckNumOfPoints(requestRecord) && GetRequestedNumOfPointsInResponseTimeLine(requestRecord.Parameters.First(), requestRecord.EndTime - requestRecord.StartTime, requestRecord.WhishedPoints, requestRecord.Parameters.Count) > maxNumberOfPointsForRequest + MARGINS_FOR_NUM_OF_POINTS_IN_REQ)
            {
                throw new ErrorException(PQZStatus.InvalidNumberOfPoints, "The response can't be more then " + maxNumberOfPointsForRequest + " time points.");
            }

            // Load current (IL) parameters may not be mixed with the other parameters in one
            // request. An IL parameter is one SortSpecialCaseParameters sends to the IL handler.
            if (requestRecord.Parameters.Exists(p => (p as StandardMeasurementParameter)?.Group == Group.CurrentAverageAtEVcharger))
            {
                // A parameter that is not a StandardMeasurementParameter yields a null Group, so
                // it also counts as non-IL and cannot be mixed with IL parameters.
                if (requestRecord.Parameters.Exists(p => (p as StandardMeasurementParameter)?.Group != Group.CurrentAverageAtEVcharger))
                {
                    throw new InvalidParametersSyncException("'When IL param exists in request only other IL parameters can be in the same request.");
                }
            }

            // A zero-length request is accepted only if every parameter uses sync IN; for example,
            // StartTime equal to EndTime with one parameter on any other interval throws
            // MismatchBetweenSyncIntervalToReqestedTime.
            if (requestRecord.EndTime - requestRecord.StartTime == 0)
            {
                if (requestRecord.Parameters.Any(p => p.SyncInterval.SyncIntervalEnum != IntervalSynchronized.INTERVAL_IN))
                {
                    throw new ErrorException(PQZStatus.MismatchBetweenSyncIntervalToReqestedTime, "");
                }
            }
        }

        /// <summary>
        /// If the time range of the request is not equal or greater the this number, we wont allow to run a request with parameters of 'not cycle type' sync interval
        /// </summary>
        bool IsNeedToCheckNumOfPoints(GetBaseDataRecord requestRecord)
        {
            // Only a first parameter with sync IN can skip the point-count check; every other
            // interval is always checked.
            if (requestRecord.Parameters.First().SyncInterval.SyncIntervalEnum == IntervalSynchronized.INTERVAL_IN)
            {
                // The millisecond difference is compared directly with the binary maximum's
                // TicksTelroLor, so both are expected in the same unit.
                var durationInMilliSec = requestRecord.EndTime - requestRecord.StartTime;

                //if it can be be required in binary. 
                if (requestRecord.CalculationType != CalculationTypeEnum.PerReportingInterval && (durationInMilliSec >= GlobalConfigurations.BINARY_MAXIMUM_DURATION.TicksTelroLor || requestRecord.CalculationType == CalculationTypeEnum.BinaryOnly))
                {
                    // The check is skipped when the calculation is not per reporting interval and
                    // either the range reaches the binary maximum or the calculation is
                    // BinaryOnly. A PerReportingInterval request is always checked.
                    return false;
                }
                return true;
            }
            // For any sync interval other than IN, the number of points is always checked.
            return true;
        }

        /// <summary>
        /// Gets the timeShift from config and pass that info to all the methods in the calculation process
        /// </summary>
        /// <param name="localComp"></param>
        /// <param name="timeShiftValue"></param>
        /// <param name="reqeustStartTime"></param>
        /// <param name="requestEndTime"></param>
        /// <param name="startTimeAfterShift"></param>
        /// <param name="endTimeAfterShift"></param>
        /// <param name="startTimeOriginal"></param>
        /// <param name="endTimeOriginal"></param>
        internal static void InitShiftTimeOfRequest(FENROBEXLocalComponent localComp, long reqeustStartTime, long requestEndTime, bool isTimeShiftRelevant,
                                                                      out long timeShiftValue, out long startTimeAfterShift, out long endTimeAfterShift,
                                                                      out long startTimeOriginal, out long endTimeOriginal)
        {
            // These defaults give zero shift and shifted bounds equal to the originals, which is
            // the result when the shift is not relevant or no usable offset is configured.
            timeShiftValue = 0;
            startTimeAfterShift = reqeustStartTime;
            endTimeAfterShift = requestEndTime;
            startTimeOriginal = reqeustStartTime;
            endTimeOriginal = requestEndTime;

            if (isTimeShiftRelevant)
            {
                // This takes the latest configured offset regardless of the request window, unlike
                // FindNominalFrequency, which queries by time.
                ConfigurationParameterAndValue timeShiftconfig = localComp.GetLastConfiguration(StandardConfigurationEnum.Device_General_General_TimeZone_Offset);

                // The offset is applied only when the configuration exists, has status OK and
                // holds a value of type FENROBEXValue<long>.
                if (timeShiftconfig != null && timeShiftconfig.Status == PQZStatus.OK && timeShiftconfig.ConfigurationValue != null)
                {
                    FENROBEXValue<long> timeShiftFENROBEXValue = timeShiftconfig.ConfigurationValue as FENROBEXValue<long>;
                    if (timeShiftFENROBEXValue != null)
                    {
                        timeShiftValue = timeShiftFENROBEXValue.Value;
                        // The same offset is added to both bounds, so the duration is kept; for
                        // example, start 1000 and end 5000 with a shift of 200 give 1200 and 5200,
                        // while the original outputs stay at 1000 and 5000.
                        startTimeAfterShift = startTimeOriginal + timeShiftValue;
                        endTimeAfterShift = endTimeOriginal + timeShiftValue;
                    }
                }

            }
        }
    }
}
