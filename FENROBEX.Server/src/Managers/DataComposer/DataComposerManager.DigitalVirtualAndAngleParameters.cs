/*
 * Fills a request's results with values for two kinds of special parameters: digital virtual
 * parameters, which are built from channel events, and angle parameters, which are handed to one
 * of two angle handlers. Both handlers first make sure a shared time grid exists (final start and
 * end time lists plus sync settings), building it with
 * BuildFinalTimeListForSpecialParamsOnlyInRequest when the caller passed none. Every parameter's
 * values are then added to the shared parmatersContainer. The grid and sync settings in use are
 * copied into a ResponseToSpecialParameter, so a caller that passed no grid gets back the one that
 * was built.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Filters;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.Statistics;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Synchronize;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.DataComposer.ParametersComposer;
using FENROBEX.Service;
using TelroLor;
using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Channels;
using System.ServiceModel.Channels;
using System.Threading.Tasks;

namespace FENROBEX.Server.Managers.DataComposer
{
    /// <summary>
    /// this class responsible for getting data and compose it
    /// </summary>
    public partial class DataComposerManager : FENROBEXService
    {

        #region private methods


        #region HandleDigitalVirtualParameters
        /// <summary>
        /// Turns each digital virtual parameter into a step series from its channel's events and
        /// syncs that series onto the request grid. The window with real data is taken from a
        /// voltage RMS query over the original request range. Each event in that window starts a
        /// new segment; a single event before or after the window supplies a constant value when no
        /// event falls inside it.
        /// </summary>
        private async Task<ResponseToSpecialParameter> HandleDigitalVirtualParameters(List<ChannelMeasurementParameter> digitalVirtualParams,
            FENROBEXLocalComponent localComp, long startTimeAfterShift, long endTimeAfterShift, List<long> finalTimeList, long startTimeOriginal, long endTimeOriginal,
            GetBaseDataRecord requestRecord, List<long> finalEndTimeList, long lastEndTime, bool noSyncNeeded, bool isNeededSyncOfCycleType, PQZTimeSpan syncDuration,
            MeasurementParameterAndValuesContainer parmatersContainer, Dictionary<CalculationBase, List<Tuple<DataValueStatus, double>>> dataStatusArray,
            bool doUseHistoricalScheduler, bool isTimeShiftRelevant, long timeShift, TimeZoneInfo timeZoneInfo)
        {
            ResponseToSpecialParameter resposeObject = new ResponseToSpecialParameter();

            // Only used at the end of each loop pass, to turn the synced values into the
            // parameter's output values.
            FromDBParameterComposer dbparameter = new FromDBParameterComposer()
            {
                localComp = localComp,
                RequestStartTime = startTimeAfterShift,
                RequestEndTime = endTimeAfterShift
            };

            // A null grid means no earlier parameter built one for this request, so it is built
            // here from the first digital parameter. The values read back replace the local copies
            // of the arguments, which the response returns at the end.
            if (finalTimeList == null)
            {
                var finalTimeResponse = await BuildFinalTimeListForSpecialParamsOnlyInRequest(startTimeOriginal, endTimeOriginal, startTimeAfterShift, endTimeAfterShift,
                    requestRecord, localComp, digitalVirtualParams.First(), finalTimeList, finalEndTimeList, lastEndTime, noSyncNeeded,
                    requestRecord.UTCOffset, requestRecord.IsMondayStartOfWeek, doUseHistoricalScheduler, isTimeShiftRelevant, timeShift, timeZoneInfo);

                finalTimeList = finalTimeResponse.finalTimeList;
                finalEndTimeList = finalTimeResponse.finalEndTimeList;
                isNeededSyncOfCycleType = finalTimeResponse.isNeedSyncCycleType;
                lastEndTime = finalTimeResponse.lastEndTime;
                noSyncNeeded = finalTimeResponse.noSyncNeeded;
                syncDuration = finalTimeResponse.syncDuration;
            }

            // A single voltage RMS parameter, on all phases, at the first digital parameter's sync
            // interval. It is queried only to learn where real data starts and ends in the
            // requested range.
            var fiels = new List<MeasurementParameterBase>()
                    {
                        new NetworkFeederMeasurementParameter(1, 0, 0, FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.AllPhases,
                        (Group)FENROBEX.Data.Measurements.Enums.Group.Voltage, digitalVirtualParams.First().SyncInterval, FENROBEX.Data.Measurements.Enums.CalculationBase.Left, FENROBEX.Data.Measurements.Enums.QuantityEnum.AC, FENROBEX.Data.Measurements.Enums.AvgCalculationType.RMS)
                    };


            // Uses the original, unshifted start and end times of the request rather than the
            // shifted ones.
            var record = new FENROBEX.Data.RecordsContainer.Records.GetBaseDataRecord(requestRecord.ObjectID,
                    startTimeOriginal, endTimeOriginal, fiels, requestRecord.CalculationType, requestRecord.WhishedPoints,
                    long.MinValue, null, false, null, false, false, FlaggingApproachEnum.None, true);


            // Item1 of the result holds the measurement container and the timestamps used below.
            var rvmsData = await GetDataAsync(record, doUseHistoricalScheduler, isTimeShiftRelevant);



            var vmsData = rvmsData.Item1;
            // The first and last values whose status is not NaNEmpty mark the span with real data.
            // Index i in MeasurementValues matches index i in DataTimeStamps. The scans below
            // expect at least one value that is not NaNEmpty.
            var first = vmsData.MeasurementContainer.GetAllMeasurementsParameterAndValues().First();
            // Every digital parameter is synced at this interval, the one taken from the first
            // parameter, in the overlap branch further down.
            var syncInterval = digitalVirtualParams.First().SyncInterval;
            long endTimeExists;
            long startTimeExists;
            var index = 0;


            while ((first.MeasurementValues[index] as IValueStatus)?.Status == DataValueStatus.NaNEmpty) index++;
            // startTimeExists is the timestamp of the first value that is not NaNEmpty. It becomes
            // the start of the first segment of every digital series.
            startTimeExists = vmsData.DataTimeStamps[index].TicksTelroLor;
            // Scans backwards from the last value to find the end of the real data.
            index = first.MeasurementValues.Count - 1;
            while ((first.MeasurementValues[index] as IValueStatus)?.Status == DataValueStatus.NaNEmpty) index--;
            endTimeExists = vmsData.DataTimeStamps[index].TicksTelroLor;



            // Each parameter gets its own sync action, event query and value segments. All
            // parameters share the grid and the data span.
            foreach (var digitalParameter in digitalVirtualParams)
            {
                // Holds one SyncValue per grid slot. The sync helpers below fill it by ref.
                List<SyncValue> tmpSyncValueList = new List<SyncValue>();

                List<SyncAction> syncActionList = new List<SyncAction>();
                var syncAction = SynchronizeUtils.InitSyncActionParameter(digitalParameter, true, true);
                syncActionList.Add(syncAction);

                // Slot length is the gap between the first two grid times in seconds, so it
                // assumes even spacing. For example, grid ticks that are ten seconds apart give 10
                // for every slot. An empty grid gets one SyncValue with length 0.
                if (finalTimeList.Count > 0)
                {
                    var momentTime = (double)PQZTimeSpan.FromPQZTicks(finalTimeList[1] - finalTimeList[0]).TotalSeconds;
                    for (int i = 0; i < finalTimeList.Count; i++)
                    {
                        tmpSyncValueList.Add(new SyncValue(syncActionList, momentTime));
                    }
                }
                else
                {
                    tmpSyncValueList.Add(new SyncValue(syncActionList, 0));
                }

                /// filter
                var chFilter = new ChannelsFilter();
                // Limits the event queries to this parameter's channel only.
                chFilter.AddChannel((int)digitalParameter.ChannelNumber);
                var filterGroupContainer = new FiltersGroupContainer();
                var fGroup = new FiltersGroup();
                fGroup.AddFilter(chFilter);
                filterGroupContainer.AddFilterGroup(fGroup);
                var isOutOfFrameEvent = false;
                var isFirstEvent = false;
                var isLastEvent = false;
                // Looks first for events inside the request's own start and end times, up to
                // 1000000 of them.
                var ls = localComp.GetPQEvents(requestRecord.StartTime, requestRecord.EndTime, filterGroupContainer, 1000000u, FENROBEX.Data.Events.Enums.LimitTypeEnum.NewestEvents, true, false, false);
                // With no event in the window, the newest event before the window end is used
                // alone. Its new value is assumed to hold across the whole window.
                if (ls.Count == 0)
                {
                    isOutOfFrameEvent = true;
                    isFirstEvent = true;
                    isLastEvent = false;
                    ls = localComp.GetPQEvents(0, requestRecord.EndTime, filterGroupContainer, 1000000u, FENROBEX.Data.Events.Enums.LimitTypeEnum.NewestEvents, true, false, false).OrderByDescending(e => e.StartTime.TicksTelroLor).Take(1).ToList();
                }

                // Still nothing: the oldest event at or after the request start is used alone. The
                // value from before it is assumed to hold across the window.
                if (ls.Count == 0)
                {
                    isOutOfFrameEvent = true;
                    isLastEvent = true;
                    isFirstEvent = false;
                    ls = localComp.GetPQEvents(requestRecord.StartTime, long.MaxValue, filterGroupContainer, 1000000u, FENROBEX.Data.Events.Enums.LimitTypeEnum.OldestEvents, true, false, false).OrderBy(e => e.StartTime.TicksTelroLor).Take(1).ToList();
                }

                // Three parallel lists: the value of segment k runs from tmpFinalTimeList[k] to
                // tmpFinalEndList[k]. The first segment starts at startTimeExists, and each
                // accepted event both ends the previous segment and starts a new one.
                List<long> tmpFinalTimeList = new List<long>();
                List<long> tmpFinalEndList = new List<long>();
                List<BaseValue> valuesList = new List<BaseValue>();
                tmpFinalTimeList.Add(startTimeExists);
                foreach (var item in ls)
                {
                    // For class 31005 the value before the event is 0 and the value from the event
                    // on is 1. Class 31006 is the reverse, and class 31999 uses the event's own
                    // Value for both. Events of any other class are skipped.
                    if ((int)item.Class == 31005)
                    {
                        // The first event also seeds the segment before it with the value from
                        // before that event.
                        if (valuesList.Count == 0)
                            // for first value that not in frame take the previous status.
                            valuesList.Add(new BaseDataValue<double>(0,
                                FENROBEXType.REAL8, DataValueStatus.Valid));

                        // Events after the real data span add no new segment. Only the first such
                        // event, when nothing else was added, closes the seeded segment at
                        // endTimeExists so the lists stay aligned.
                        if (item.StartTime.TicksTelroLor > endTimeExists)
                        {
                            if (valuesList.Count == 1)
                            {
                                // for last synchr value that not in frame take the previous status.
                                valuesList.Add(new BaseDataValue<double>(0,
                                    FENROBEXType.REAL8, DataValueStatus.Valid));


                                tmpFinalEndList.Add(endTimeExists);
                                tmpFinalTimeList.Add(endTimeExists);
                            }
                        }
                        else
                        {
                            // An in-span event adds its new value and cuts the segment boundary at
                            // its start time. For example, one event at t1 gives values [0, 1],
                            // starts [startTimeExists, t1] and ends [t1].
                            valuesList.Add(new BaseDataValue<double>(1,
                                    FENROBEXType.REAL8, DataValueStatus.Valid));

                            tmpFinalEndList.Add(item.StartTime.TicksTelroLor);
                            tmpFinalTimeList.Add(item.StartTime.TicksTelroLor);
                        }
                    }
                    else if ((int)item.Class == 31006)
                    {
                        // Same pattern as class 31005 with 0 and 1 swapped.
                        if (valuesList.Count == 0)
                            // for first value that not in frame take the previous status.
                            valuesList.Add(new BaseDataValue<double>(1,
                                FENROBEXType.REAL8, DataValueStatus.Valid));

                        if (item.StartTime.TicksTelroLor > endTimeExists)
                        {
                            if (valuesList.Count == 1)
                            {
                                // for last synchr value that not in frame take the previous status.
                                valuesList.Add(new BaseDataValue<double>(1,
                                    FENROBEXType.REAL8, DataValueStatus.Valid));


                                tmpFinalEndList.Add(endTimeExists);
                                tmpFinalTimeList.Add(endTimeExists);
                            }
                        }
                        else
                        {
                            valuesList.Add(new BaseDataValue<double>(0,
                                    FENROBEXType.REAL8, DataValueStatus.Valid));

                            tmpFinalEndList.Add(item.StartTime.TicksTelroLor);
                            tmpFinalTimeList.Add(item.StartTime.TicksTelroLor);
                        }
                    }
                    else if ((int)item.Class == 31999)
                    {
                        // The seeded value and the event's value are the same here, so the series
                        // changes only where events carry different values.
                        if (valuesList.Count == 0)
                            // for first value that not in frame take the previous status.
                            valuesList.Add(new BaseDataValue<double>(item.Value,
                                FENROBEXType.REAL8, DataValueStatus.Valid));

                        if (item.StartTime.TicksTelroLor > endTimeExists)
                        {
                            if (valuesList.Count == 1)
                            {
                                // for last synchr value that not in frame take the previous status.
                                valuesList.Add(new BaseDataValue<double>(item.Value,
                                    FENROBEXType.REAL8, DataValueStatus.Valid));


                                tmpFinalEndList.Add(endTimeExists);
                                tmpFinalTimeList.Add(endTimeExists);
                            }
                        }
                        else
                        {
                            valuesList.Add(new BaseDataValue<double>(item.Value,
                                    FENROBEXType.REAL8, DataValueStatus.Valid));

                            tmpFinalEndList.Add(item.StartTime.TicksTelroLor);
                            tmpFinalTimeList.Add(item.StartTime.TicksTelroLor);
                        }
                    }
                }
                // The two removals below reduce a single event from outside the window to one
                // segment that covers the whole span.
                if (valuesList.Count > 0)
                {
                    // An earlier event leaves values [before, after], starts [startTimeExists,
                    // event time] and ends [event time]. Removing items leaves just the after
                    // value starting at startTimeExists, with no end yet.
                    if (isOutOfFrameEvent && isFirstEvent)
                    {
                        valuesList.RemoveAt(0);
                        tmpFinalEndList.RemoveAt(0);
                        tmpFinalTimeList.RemoveAt(1);
                    }
                    // A later event leaves values [before, before], starts [startTimeExists,
                    // endTimeExists] and ends [endTimeExists]. Removing items leaves one before
                    // value starting at startTimeExists.
                    if (isOutOfFrameEvent && isLastEvent)
                    {
                        valuesList.RemoveAt(1);
                        tmpFinalTimeList.RemoveAt(1);
                        tmpFinalEndList.RemoveAt(0);
                    }

                    // The last segment always ends where the real data ends, which brings the end
                    // list to the same length as the value list.
                    tmpFinalEndList.Add(endTimeExists);
                }

                // Cycle-type grids are synced slot by slot starting from grid index 0. Otherwise
                // segments are fitted by overlap against the grid at the sync interval.
                if (isNeededSyncOfCycleType)
                {
                    var indexInOriginalFinalTime = 0;
                    SynchronizeUtils.SyncDataForCycleTypeSync(valuesList, tmpFinalTimeList, tmpFinalEndList,
                        finalTimeList, finalEndTimeList, ref indexInOriginalFinalTime, ref tmpSyncValueList, out _);
                }
                else
                {
                    SynchronizeUtils.SyncDataOverlapCase(valuesList, tmpFinalTimeList, tmpFinalEndList,
                        PQZTimeSpan.FromSeconds(syncInterval.TimeIntervalInSec), finalTimeList, finalEndTimeList,
                        ref tmpSyncValueList, out _);
                }

                // Converts the synced slots into values for this parameter's group, using the same
                // sync action that seeded the slots, and stores them under the parameter.
                var translate = dbparameter.ConvertDataToListOfBaseValues(digitalParameter.Group, tmpSyncValueList, syncAction, digitalParameter, false);
                parmatersContainer.Add(digitalParameter, translate);
            }


            // The grid and flags may have been built in this call, so they are returned to let
            // later handlers reuse them. dataStatusArray goes back exactly as it came in.
            resposeObject.finalTimeList = finalTimeList;
            resposeObject.lastEndTime = lastEndTime;
            resposeObject.parmatersContainer = parmatersContainer;
            resposeObject.isNeedSyncCycleType = isNeededSyncOfCycleType;
            resposeObject.finalEndTimeList = finalEndTimeList;
            resposeObject.noSyncNeeded = noSyncNeeded;
            resposeObject.syncDuration = syncDuration;
            resposeObject.dataStatusArray = dataStatusArray;


            return resposeObject;
        }
        #endregion

        #region HandleAngleParameters
        /// <summary>
        /// Prepares angle parameters and sends each to a sin/cos-based handler or to the handler
        /// without sin/cos. Configuration 894 on the local component decides which path is taken,
        /// and the same grid and sync settings are passed to both.
        /// </summary>
        private async Task<ResponseToSpecialParameter> HandleAngleParameters(List<StandardMeasurementParameter> angleParameters,
            FENROBEXLocalComponent localComp, long startTimeAfterShift, long endTimeAfterShift, List<long> finalTimeList, long startTimeOriginal, long endTimeOriginal,
            GetBaseDataRecord requestRecord, List<long> finalEndTimeList, long lastEndTime, bool noSyncNeeded, bool isNeededSyncOfCycleType, PQZTimeSpan syncDuration,
            MeasurementParameterAndValuesContainer parmatersContainer, Dictionary<CalculationBase, List<Tuple<DataValueStatus, double>>> dataStatusArray,
            bool doUseHistoricalScheduler, bool isTimeShiftRelevant, long timeShift, TimeZoneInfo timeZoneInfo)
        {
            ResponseToSpecialParameter resposeObject = new ResponseToSpecialParameter();

            FromDBParameterComposer dbparameter = new FromDBParameterComposer()
            {
                localComp = localComp,
                RequestStartTime = startTimeAfterShift,
                RequestEndTime = endTimeAfterShift
            };


            // Same grid setup as the digital path, built here from the first angle parameter when
            // none was passed in.
            if (finalTimeList == null)
            {
                var finalTimeResponse = await BuildFinalTimeListForSpecialParamsOnlyInRequest(startTimeOriginal, endTimeOriginal, startTimeAfterShift, endTimeAfterShift,
                    requestRecord, localComp, angleParameters.First(), finalTimeList, finalEndTimeList, lastEndTime, noSyncNeeded,
                    requestRecord.UTCOffset, requestRecord.IsMondayStartOfWeek, doUseHistoricalScheduler, isTimeShiftRelevant, timeShift, timeZoneInfo);

                finalTimeList = finalTimeResponse.finalTimeList;
                finalEndTimeList = finalTimeResponse.finalEndTimeList;
                isNeededSyncOfCycleType = finalTimeResponse.isNeedSyncCycleType;
                lastEndTime = finalTimeResponse.lastEndTime;
                noSyncNeeded = finalTimeResponse.noSyncNeeded;
                syncDuration = finalTimeResponse.syncDuration;
            }

            // Defaults to the sin/cos path. Only a configuration 894 with status OK and a non-null
            // value can switch it off.
            var isSupportSinCos = true;
            var sinCosConfiguration = localComp.GetLastConfiguration((StandardConfigurationEnum)894);
            if (sinCosConfiguration != null && sinCosConfiguration.Status == FENROBEX.Data.Common.PQZStatus.OK)
            {
                if (sinCosConfiguration?.ConfigurationValue != null)
                {
                    // Takes the stored boolean as the flag for the whole request.
                    isSupportSinCos = (sinCosConfiguration.ConfigurationValue as FENROBEXValue<bool>).Value;
                }
            }

            foreach (var angleParameter in angleParameters)
            {
                var currentParameter = angleParameter;
                // The calculation base is captured before UpdateCalcBase, which gets the parameter
                // by ref and may change it, so the handlers receive both the updated parameter and
                // the base it had first.
                var calcBase = currentParameter.CalcultionBase;
                UpdateCalcBase(ref currentParameter);
                // The two handlers take the same inputs in a slightly different argument order;
                // both get the shared container to add values to.
                if (isSupportSinCos)
                {
                    HandleAngleParametersForCompThatSupportSinCOS(currentParameter, dbparameter, calcBase, parmatersContainer, noSyncNeeded,
                        requestRecord, timeShift, isNeededSyncOfCycleType, finalTimeList, finalEndTimeList, localComp, syncDuration,
                        startTimeAfterShift, endTimeAfterShift);
                }
                else
                {
                    HandleAngleParametersWithoutSinCos(currentParameter, dbparameter, calcBase, parmatersContainer, noSyncNeeded,
                        requestRecord, timeShift, isNeededSyncOfCycleType, finalTimeList, finalEndTimeList, syncDuration, localComp,
                        startTimeAfterShift, endTimeAfterShift);
                }
            }

            // Same response fields as the digital path, so either handler's result can feed the
            // next special-parameter call.
            resposeObject.finalTimeList = finalTimeList;
            resposeObject.lastEndTime = lastEndTime;
            resposeObject.parmatersContainer = parmatersContainer;
            resposeObject.isNeedSyncCycleType = isNeededSyncOfCycleType;
            resposeObject.finalEndTimeList = finalEndTimeList;
            resposeObject.noSyncNeeded = noSyncNeeded;
            resposeObject.syncDuration = syncDuration;
            resposeObject.dataStatusArray = dataStatusArray;


            return resposeObject;
        }

        #endregion

        #endregion
    }
}
