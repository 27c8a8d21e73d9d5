/*
 * Groups timed samples into aggregation windows (3 s, 10 s, 10 min or 2 h) and returns each
 * finished window as a SyncValue, with its reported start and end times in two parallel lists.
 * AggregateData is called again and again. The window still open is carried between calls in the
 * PartialAggregation passed by ref, along with a second open window that reached a 10-minute sync
 * point. A call with an empty data list flushes both. The private helpers work out each window's
 * closing boundary, decide when a window closes, and adjust the start and end times reported with
 * it.
 */
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Synchronize;
using FENROBEX.Server.Managers.DataComposer.ParametersComposer;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Server.Managers.DataComposer.Aggregate
{
    public static class AggregationUtils
    {
        /// <summary>
        /// Equals 3000; only GetNumOfGroupsInAggregation reads it, for TenMin.
        /// </summary>
        private const int NUM_OF_GROUPS_FOR_10MIN_AGGREGATION = 10 * 5 * 60;
        /// <summary>
        /// Equals 15; a ThreeSec window closes once its sample count reaches this.
        /// </summary>
        private const int NUM_OF_GROUPS_FOR_3SEC_AGGREGATION = 5 * 3;
        /// <summary>
        /// A TowHours window closes once its sample count reaches 12.
        /// </summary>
        private const int NUM_OF_GROUPS_FOR_2HOURS_AGGREGATION = 12;

        /// <summary>
        /// The tick constants count nanoseconds: one second is 1,000,000,000 ticks, so 10 minutes
        /// is 600,000,000,000.
        /// </summary>
        private const long TICKS_10_MIN = 10L * 60 * 1000000000;
        private const long TICKS_3_SEC = 3L * 1000000000;
        private const long TICKS_10_SEC = 10L * 1000000000;

        /// <summary>
        /// dataList[i] spans startTimeList[i] to endTimeList[i], and the lists are read in index
        /// order. The outputs hold only windows closed during this call, and each output index
        /// pairs a SyncValue with its reported start and end. Windows still open are written back
        /// into partialAggregation before the method returns.
        /// </summary>
        public static void AggregateData(List<BaseDataValue<double>> dataList, List<long> startTimeList, List<long> endTimeList, AggregationTypeEnum aggregationType,
            bool isExistsGapInData, ref PartialAggregation partialAggregation, out List<SyncValue> validAggregatedData, out List<long> validAggregatedStartTimeList, out List<long> validAggregatedEndTimeList)
        {
            validAggregatedData = new List<SyncValue>();
            validAggregatedStartTimeList = new List<long>();
            validAggregatedEndTimeList = new List<long>();

            // TenSec windows use the Min action and every other type uses AggregateAll. Each new
            // SyncValue below reuses this list and the window length in seconds.
            List<SyncAction> syncActions = new List<SyncAction>();
            if (aggregationType == AggregationTypeEnum.TenSec)
                syncActions.Add(SyncAction.Min);
            else
                syncActions.Add(SyncAction.AggregateAll);
            double neededAggregationDuration = GetNeededAggregationDurationInSec(aggregationType);

            SyncValue partialAggregatedData = new SyncValue(syncActions, neededAggregationDuration);
            long partialAggregationStartTime = 0;
            long partialAggregationEndTime = 0;
            long currentAggregationTime;
            int partialAggregatedNumInGroup = 0;
            // A saved StartTime of long.MinValue marks an empty slot (see
            // PartialAggregationPoint.Clear). A saved window is resumed with its sample count;
            // otherwise the new window starts with the first sample's times.
            if (partialAggregation.PartialData.StartTime != long.MinValue)
            {
                partialAggregatedData = partialAggregation.PartialData.Value;
                partialAggregationStartTime = partialAggregation.PartialData.StartTime;
                partialAggregationEndTime = partialAggregation.PartialData.EndTime;
                partialAggregatedNumInGroup = partialAggregation.PartialData.Value.NumOfValues;
            }
            else if (startTimeList.Count > 0)
            {
                partialAggregationStartTime = startTimeList[0];
                partialAggregationEndTime = endTimeList[0];                
            }
            // This is the boundary that closes the window: the next 10-minute mark for ThreeSec
            // and TenMin, the next 10-second mark for TenSec, and 0 for TowHours, which closes by
            // count instead.
            currentAggregationTime = BuildSecSyncTime(aggregationType, partialAggregationStartTime);
            // The straddling window: a window that met a 10-minute sync point keeps collecting
            // here while a new window starts in the main slot. The MinValue/MaxValue sentinels and
            // a zero count mean it is empty.
            long partialAggregationStartTimeFromPrevSyncTime = long.MinValue;
            long partialAggregationEndTimeFromPrevSyncTime = long.MaxValue;
            long partialAggregationSyncTimeFromPrevSyncTime = long.MaxValue;
            SyncValue partialAggregatedDataFromPrevSyncTime = null;
            int partialAggregatedNumInGroupFromPrevSyncTime = 0;
            bool isPartialAggregatedDataFromPrevSyncTimeExists = false;

            // Restore the straddling window and rebuild its boundary from its start time.
            if (partialAggregation.PartialDataFromPrevSyncTime.StartTime != long.MinValue)
            {
                partialAggregatedDataFromPrevSyncTime = partialAggregation.PartialDataFromPrevSyncTime.Value;
                partialAggregationStartTimeFromPrevSyncTime = partialAggregation.PartialDataFromPrevSyncTime.StartTime;
                partialAggregationEndTimeFromPrevSyncTime = partialAggregation.PartialDataFromPrevSyncTime.EndTime;
                partialAggregatedNumInGroupFromPrevSyncTime = partialAggregation.PartialDataFromPrevSyncTime.Value.NumOfValues;
                partialAggregationSyncTimeFromPrevSyncTime = BuildSecSyncTime(aggregationType, partialAggregationStartTimeFromPrevSyncTime);
                isPartialAggregatedDataFromPrevSyncTimeExists = true;
            }

            // When there is a gap before the new data, open windows whose full length has already
            // passed by the first new sample are emitted now, so they take no data from after the
            // gap. Both checks read startTimeList[0], so that list needs an entry whenever a saved
            // window has samples.
            if (isExistsGapInData)
            {
                if (partialAggregatedNumInGroupFromPrevSyncTime != 0)
                {
                    long adjustedTempStartTime;
                    long adjustedTempEndTime;
                    GetStartAndEndAggregationTime(aggregationType, partialAggregationStartTimeFromPrevSyncTime, partialAggregationSyncTimeFromPrevSyncTime
                            , partialAggregationEndTimeFromPrevSyncTime, true, partialAggregation.IsFirstAggregatedData, out adjustedTempStartTime, out adjustedTempEndTime);
                    if (CheckIfNeedToClosePrevAggregationsBecouseOfGapInData(aggregationType, partialAggregationStartTimeFromPrevSyncTime, startTimeList[0]))
                    {
                        validAggregatedData.Add(partialAggregatedDataFromPrevSyncTime);
                        validAggregatedStartTimeList.Add(adjustedTempStartTime);
                        validAggregatedEndTimeList.Add(adjustedTempEndTime);
                        partialAggregatedDataFromPrevSyncTime = null;
                        partialAggregationStartTimeFromPrevSyncTime = long.MinValue;
                        partialAggregationEndTimeFromPrevSyncTime = long.MaxValue;
                        partialAggregatedNumInGroupFromPrevSyncTime = 0;
                        isPartialAggregatedDataFromPrevSyncTimeExists = false;
                        // Setting IsFirstAggregatedData to true makes the next TenMin window
                        // report a full 10-minute start (boundary minus 10 min) instead of its
                        // first sample's start.
                        partialAggregation.IsFirstAggregatedData = true;
                        partialAggregation.PartialDataFromPrevSyncTime.Clear();
                    }
                }

                if (partialAggregatedNumInGroup != 0)
                {
                    long adjustedStartTime;
                    long adjustedEndTime;
                    GetStartAndEndAggregationTime(aggregationType, partialAggregationStartTime, currentAggregationTime, partialAggregationEndTime, false, partialAggregation.IsFirstAggregatedData, out adjustedStartTime, out adjustedEndTime);
                    // The main window is tested by its reported start; for a first TenMin window,
                    // that is its boundary minus 10 minutes.
                    if (CheckIfNeedToClosePrevAggregationsBecouseOfGapInData(aggregationType, adjustedStartTime, startTimeList[0]))
                    {
                        
                        validAggregatedData.Add(partialAggregatedData);
                        validAggregatedStartTimeList.Add(adjustedStartTime);
                        validAggregatedEndTimeList.Add(adjustedEndTime);
                        // Restart the main window at the first new sample, with a boundary of its
                        // own.
                        partialAggregatedData = new SyncValue(syncActions, neededAggregationDuration);
                        partialAggregationStartTime = startTimeList[0];
                        partialAggregationEndTime = endTimeList[0];                        
                        partialAggregation.IsFirstAggregatedData = true;
                        currentAggregationTime = BuildSecSyncTime(aggregationType, partialAggregationStartTime);
                        partialAggregatedNumInGroup = 0;
                    }

                }
            }

            // An empty call is a flush: every open window is emitted as it stands, even if it is
            // short, and the carried state is then reset.
            if (dataList.Count == 0)
            {
                if(isPartialAggregatedDataFromPrevSyncTimeExists)
                {                    
                    validAggregatedData.Add(partialAggregatedDataFromPrevSyncTime);
                    long adjustedTempStartTime;
                    long adjustedTempEndTime;
                    GetStartAndEndAggregationTime(aggregationType, partialAggregationStartTimeFromPrevSyncTime, partialAggregationSyncTimeFromPrevSyncTime
                        , partialAggregationEndTimeFromPrevSyncTime, true, partialAggregation.IsFirstAggregatedData, out adjustedTempStartTime, out adjustedTempEndTime);
                    validAggregatedStartTimeList.Add(adjustedTempStartTime);
                    validAggregatedEndTimeList.Add(adjustedTempEndTime);

                    partialAggregatedDataFromPrevSyncTime = null;
                    partialAggregationStartTimeFromPrevSyncTime = long.MinValue;
                    partialAggregationEndTimeFromPrevSyncTime = long.MaxValue;
                    isPartialAggregatedDataFromPrevSyncTimeExists = false;
                    partialAggregation.IsFirstAggregatedData = false;
                }

                // The main window is emitted only if its SyncValue holds values; a window newly
                // created above holds none.
                if (partialAggregatedData.NumOfValues > 0)
                {                    
                    validAggregatedData.Add(partialAggregatedData);
                    long adjustedStartTime;
                    long adjustedEndTime;
                    GetStartAndEndAggregationTime(aggregationType, partialAggregationStartTime, currentAggregationTime, partialAggregationEndTime, false, partialAggregation.IsFirstAggregatedData, out adjustedStartTime, out adjustedEndTime);
                    validAggregatedStartTimeList.Add(adjustedStartTime);
                    validAggregatedEndTimeList.Add(adjustedEndTime);
                }


                partialAggregation.Clear();
                
                return;
            }
            for (int i = 0; i < dataList.Count; i++)
            {
                // Each sample goes first to the straddling window until that window's close test
                // passes. For ThreeSec the test counts samples; for TenMin, this sample's start
                // must reach the boundary. The window is then emitted with isDataBeforeSyncPoint
                // true, so a ThreeSec window ends at its boundary.
                if (isPartialAggregatedDataFromPrevSyncTimeExists)
                {
                    if (!CheckIfNeedToCloseAggregation(aggregationType, partialAggregatedNumInGroupFromPrevSyncTime, partialAggregationSyncTimeFromPrevSyncTime, startTimeList[i]))
                    {
                        double durationInSec = new PQZTimeSpan(endTimeList[i] - startTimeList[i]).TotalSeconds;
                        partialAggregatedDataFromPrevSyncTime.UpdateValue((BaseValue)dataList[i], durationInSec, startTimeList[i], endTimeList[i]);
                        partialAggregationEndTimeFromPrevSyncTime = endTimeList[i];
                        partialAggregatedNumInGroupFromPrevSyncTime++;
                    }
                    else
                    {
                        validAggregatedData.Add(partialAggregatedDataFromPrevSyncTime);
                        long adjustedStartTime;
                        long adjustedEndTime;
                        GetStartAndEndAggregationTime(aggregationType, partialAggregationStartTimeFromPrevSyncTime, partialAggregationSyncTimeFromPrevSyncTime
                            , partialAggregationEndTimeFromPrevSyncTime, true, partialAggregation.IsFirstAggregatedData, out adjustedStartTime, out adjustedEndTime);
                        validAggregatedStartTimeList.Add(adjustedStartTime);
                        validAggregatedEndTimeList.Add(adjustedEndTime);

                        partialAggregatedDataFromPrevSyncTime = null;
                        partialAggregationStartTimeFromPrevSyncTime = long.MinValue;
                        partialAggregationEndTimeFromPrevSyncTime = long.MaxValue;
                        isPartialAggregatedDataFromPrevSyncTimeExists = false;
                        partialAggregatedNumInGroupFromPrevSyncTime = 0;
                        partialAggregation.IsFirstAggregatedData = false;
                        partialAggregation.PartialDataFromPrevSyncTime.Clear();
                    }
                }

                // Here the close test gets the sample's start time. TenSec and TenMin compare it
                // with the boundary, while ThreeSec and TowHours only count samples.
                if (!CheckIfNeedToCloseAggregation(aggregationType, partialAggregatedNumInGroup, currentAggregationTime, startTimeList[i]))
                {
                    // Only ThreeSec and TenMin split at 10-minute marks. When a non-empty window
                    // meets a sample that starts exactly on one, the window moves to the
                    // straddling slot, takes this sample, and a new main window starts at the
                    // sample. The sample is then added to the new window as well, so it lands in
                    // both, and currentAggregationTime keeps its old value.
                    if (aggregationType != AggregationTypeEnum.TowHours && aggregationType != AggregationTypeEnum.TenSec &&
                        partialAggregatedNumInGroup > 0 && CheckIfTimeIs10MinSyncPoint(startTimeList[i]))
                    {
                        isPartialAggregatedDataFromPrevSyncTimeExists = true;
                        partialAggregatedDataFromPrevSyncTime = partialAggregatedData;
                        partialAggregationStartTimeFromPrevSyncTime = partialAggregationStartTime;
                        partialAggregationEndTimeFromPrevSyncTime = partialAggregationEndTime;
                        partialAggregationSyncTimeFromPrevSyncTime = currentAggregationTime;
                        partialAggregatedNumInGroupFromPrevSyncTime = partialAggregatedNumInGroup;
                        double durationInSec = new PQZTimeSpan(endTimeList[i] - startTimeList[i]).TotalSeconds;
                        partialAggregatedDataFromPrevSyncTime.UpdateValue((BaseValue)dataList[i], durationInSec, startTimeList[i], endTimeList[i]);
                        partialAggregationEndTimeFromPrevSyncTime = endTimeList[i];
                        partialAggregatedNumInGroupFromPrevSyncTime++;

                        partialAggregatedData = new SyncValue(syncActions, neededAggregationDuration);
                        partialAggregationStartTime = startTimeList[i];
                        partialAggregationEndTime = endTimeList[i];
                        partialAggregatedNumInGroup = 0;
                    }
                    // TenSec adds a sample only if it lies wholly inside the window's last 10
                    // seconds. The count still goes up, though for TenSec it only has to be
                    // non-zero.
                    double durationInSecOnNewData = new PQZTimeSpan(endTimeList[i] - startTimeList[i]).TotalSeconds;
                    if (aggregationType != AggregationTypeEnum.TenSec || (aggregationType == AggregationTypeEnum.TenSec && IsUpdateValueInAgregation10sec(startTimeList, endTimeList, currentAggregationTime, i)))
                    {
                        partialAggregatedData.UpdateValue((BaseValue)dataList[i], durationInSecOnNewData, startTimeList[i], endTimeList[i]);
                        partialAggregationEndTime = endTimeList[i];
                    }

                    partialAggregatedNumInGroup++;
                }
                else
                {
                    // Closing branch: the current window is emitted before this sample is placed.
                    validAggregatedData.Add(partialAggregatedData);

                    long adjustedStartTime;
                    long adjustedEndTime;
                    // When the sample starts exactly on a 10-minute mark, a closing ThreeSec
                    // window reports its boundary as its end instead of its last sample's end.
                    bool isDataBeforeSyncPoint = false;
                    if (CheckIfTimeIs10MinSyncPoint(startTimeList[i]))
                        isDataBeforeSyncPoint = true;
                    GetStartAndEndAggregationTime(aggregationType, partialAggregationStartTime, currentAggregationTime, partialAggregationEndTime, isDataBeforeSyncPoint, partialAggregation.IsFirstAggregatedData, out adjustedStartTime, out adjustedEndTime);
                    validAggregatedStartTimeList.Add(adjustedStartTime);
                    validAggregatedEndTimeList.Add(adjustedEndTime);

                    partialAggregatedData = new SyncValue(syncActions, neededAggregationDuration);
                    // The next window starts at the reported end of the closed one, not at this
                    // sample, and its boundary is rebuilt from that start. For example, a TenSec
                    // window closed at 12:00:20 gives a new start of 12:00:20 and a new boundary
                    // of 12:00:30.
                    partialAggregationStartTime = adjustedEndTime;
                    currentAggregationTime = BuildSecSyncTime(aggregationType, partialAggregationStartTime);
                    partialAggregation.IsFirstAggregatedData = false;

                    double durationInSec = new PQZTimeSpan(endTimeList[i] - startTimeList[i]).TotalSeconds;
                    if (aggregationType != AggregationTypeEnum.TenSec || (aggregationType == AggregationTypeEnum.TenSec && IsUpdateValueInAgregation10sec(startTimeList, endTimeList, currentAggregationTime, i)))
                    {
                        partialAggregatedData.UpdateValue((BaseValue)dataList[i], durationInSec, startTimeList[i], endTimeList[i]);
                        partialAggregationEndTime = endTimeList[i];
                    }
                    // The sample that triggered the close is the first one counted in the new
                    // window.
                    partialAggregatedNumInGroup = 1;
                }
            }

            // After the loop, each window is tested against its own last end time: its boundary
            // must be reached for TenSec and TenMin, or its count for ThreeSec and TowHours. A
            // zero count, as when no straddling window exists, never closes.
            if(CheckIfNeedToCloseAggregation(aggregationType, partialAggregatedNumInGroupFromPrevSyncTime, partialAggregationSyncTimeFromPrevSyncTime, partialAggregationEndTimeFromPrevSyncTime))
            {
                validAggregatedData.Add(partialAggregatedDataFromPrevSyncTime);
                long adjustedStartTime;
                long adjustedEndTime;
                GetStartAndEndAggregationTime(aggregationType, partialAggregationStartTimeFromPrevSyncTime, partialAggregationSyncTimeFromPrevSyncTime
                    , partialAggregationEndTimeFromPrevSyncTime, true, partialAggregation.IsFirstAggregatedData, out adjustedStartTime, out adjustedEndTime);
                validAggregatedStartTimeList.Add(adjustedStartTime);
                validAggregatedEndTimeList.Add(adjustedEndTime);

                partialAggregatedDataFromPrevSyncTime = null;
                partialAggregationStartTimeFromPrevSyncTime = long.MinValue;
                partialAggregationEndTimeFromPrevSyncTime = long.MaxValue;
                isPartialAggregatedDataFromPrevSyncTimeExists = false;
                partialAggregation.IsFirstAggregatedData = false;
                partialAggregatedNumInGroupFromPrevSyncTime = 0;
                partialAggregation.PartialDataFromPrevSyncTime.Clear();
            }

            if (CheckIfNeedToCloseAggregation(aggregationType, partialAggregatedNumInGroup, currentAggregationTime, partialAggregationEndTime))
            {
                validAggregatedData.Add(partialAggregatedData);
                long adjustedStartTime;
                long adjustedEndTime;
                GetStartAndEndAggregationTime(aggregationType, partialAggregationStartTime, currentAggregationTime, partialAggregationEndTime, false, partialAggregation.IsFirstAggregatedData, out adjustedStartTime, out adjustedEndTime);
                validAggregatedStartTimeList.Add(adjustedStartTime);
                validAggregatedEndTimeList.Add(adjustedEndTime);

                // A new PartialAggregationPoint has StartTime long.MinValue, so the next call
                // starts its window at that call's first sample.
                partialAggregation.PartialData = new PartialAggregationPoint(neededAggregationDuration);
                partialAggregation.IsFirstAggregatedData = false;
                partialAggregatedNumInGroup = 0;
            }
            else
            {
                // Keep the open window, its start and its last included end for the next call.
                partialAggregation.PartialData = new PartialAggregationPoint(partialAggregatedData, partialAggregationStartTime, partialAggregationEndTime);
            }
            // The straddling window is saved only if it holds samples. Otherwise the saved slot
            // stays as it is; every path above that emptied it also cleared it.
            if (partialAggregatedNumInGroupFromPrevSyncTime != 0)
            {
                partialAggregation.PartialDataFromPrevSyncTime = new PartialAggregationPoint(partialAggregatedDataFromPrevSyncTime, partialAggregationStartTimeFromPrevSyncTime, partialAggregationEndTimeFromPrevSyncTime);
            }
        }

        /// <summary>
        /// Returns true when the sample lies within [boundary − 10 s, boundary]. For example, with
        /// a boundary of 12:00:20, a sample from 12:00:12 to 12:00:13 is kept, while one from
        /// 12:00:19 to 12:00:21 is not, because it ends past the boundary.
        /// </summary>
        private static bool IsUpdateValueInAgregation10sec(List<long> startTimeList, List<long> endTimeList, long syncAggregationEndTime, int index)
        {
            return !((syncAggregationEndTime - PQZTimeSpan.FromSeconds(10).TicksTelroLor) > startTimeList[index] || endTimeList[index] > syncAggregationEndTime);
        }

        /// <summary>
        /// Passes the samples to SynchronizeUtils.SyncData with durationInTicks as the slot length
        /// and the given slot start times; the results come back through aggregatedDataList. The
        /// end-of-sync flag it returns is discarded.
        /// </summary>
        public static void AggregatedDataFor2Hour(List<BaseValue> dataList, List<long> startTimeList, List<long> endTimeList, long durationInTicks, List<long> startTimeListForAggregation, ref List<SyncValue> aggregatedDataList)
        {
            bool endOfSync;

            SynchronizeUtils.SyncData(dataList, startTimeList, endTimeList, new TelroLor.PQZTimeSpan(durationInTicks), startTimeListForAggregation, ref aggregatedDataList, out endOfSync);
        }

        /// <summary>
        /// Gives the window length in seconds that each SyncValue is built with; any other type
        /// throws NotSupportedException.
        /// </summary>
        private static double GetNeededAggregationDurationInSec(AggregationTypeEnum aggregationType)
        {
            switch(aggregationType)
            {
                case AggregationTypeEnum.ThreeSec:
                    return 3;
                case AggregationTypeEnum.TenSec:
                    return 10;
                case AggregationTypeEnum.TenMin:
                    return 600;
                case AggregationTypeEnum.TowHours:
                    return 7200;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Turns a closed window's raw start, boundary and last end into the times reported with
        /// it. For TenMin with a 12:40 boundary, a first window reports 12:30–12:40 and a later one
        /// reports its own start to 12:40. TenSec always reports the 10 s before its boundary, and
        /// TowHours reports the raw times.
        /// </summary>
        private static void GetStartAndEndAggregationTime(AggregationTypeEnum aggregationType, long dataStartTime, long syncEndTime, long dataEndTime, bool isDataBeforeSyncPoint, bool isFirstAggregationData, out long adjustedStartTime, out long adjustedEndTime)
        {
            switch (aggregationType)
            {
                case AggregationTypeEnum.ThreeSec:
                    // A ThreeSec window ends at its boundary only when the caller says the close
                    // came at a 10-minute point.
                    if (isDataBeforeSyncPoint)
                        adjustedEndTime = syncEndTime;
                    else
                        adjustedEndTime = dataEndTime;
                    adjustedStartTime = dataStartTime;
                    break;
                case AggregationTypeEnum.TenSec:
                    adjustedEndTime = syncEndTime;
                    adjustedStartTime = adjustedEndTime - TICKS_10_SEC;
                    break;
                case AggregationTypeEnum.TenMin:
                    adjustedEndTime = syncEndTime;
                    if (isFirstAggregationData)
                        adjustedStartTime = adjustedEndTime - TICKS_10_MIN;
                    else
                        adjustedStartTime = dataStartTime;
                    break;
                case AggregationTypeEnum.TowHours:
                    adjustedEndTime = dataEndTime;
                    adjustedStartTime = dataStartTime;
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Decides whether a window holding groupCounter samples closes at the given time; a count
        /// of zero never closes. ThreeSec and TowHours close by count (15 and 12) and ignore both
        /// times, while TenSec and TenMin close once the boundary is at or before the time.
        /// </summary>
        private static bool CheckIfNeedToCloseAggregation(AggregationTypeEnum aggregationType, int groupCounter, long syncAggregationEndTime, long newDataEndTime)
        {
            if (groupCounter == 0)
                return false;
            switch (aggregationType)
            {
                case AggregationTypeEnum.ThreeSec:
                    if (groupCounter >= NUM_OF_GROUPS_FOR_3SEC_AGGREGATION)
                        return true;
                    return false;
                case AggregationTypeEnum.TowHours:
                    if (groupCounter >= NUM_OF_GROUPS_FOR_2HOURS_AGGREGATION)
                        return true;
                    return false;
                case AggregationTypeEnum.TenSec:
                    if (syncAggregationEndTime <= newDataEndTime)
                        return true;
                    return false;
                case AggregationTypeEnum.TenMin:
                    if (syncAggregationEndTime <= newDataEndTime)
                        return true;
                    return false;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Returns the boundary that closes a window containing the given time. TowHours gets 0,
        /// because its close test and its reported times never read this value.
        /// </summary>
        private static long BuildSecSyncTime(AggregationTypeEnum syncAgrregation, long time)
        {
            switch (syncAgrregation)
            {
                case AggregationTypeEnum.ThreeSec:
                    return BuildTenMinSyncTime(time);
                case AggregationTypeEnum.TenSec:
                    return BuildTenSecSyncTime(time);
                case AggregationTypeEnum.TenMin:
                    return BuildTenMinSyncTime(time);
                case AggregationTypeEnum.TowHours:
                    return 0;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Floors the second to a multiple of 10, drops the sub-second parts and adds 10 s. For
        /// example, 12:03:47.5 gives 12:03:50, and an exact 12:03:40 also gives 12:03:50, never the
        /// time itself. The branch for values under 10 yields the same 0 as the division.
        /// </summary>
        private static long BuildTenSecSyncTime(long time)
        {
            PQZDateTime timeObj = new PQZDateTime(time);
            int firstSecond = timeObj.Second;
            if (firstSecond < 10)
                firstSecond = 0;
            else
            {
                firstSecond = (firstSecond / 10) * 10; //round secund to 10 sec
            }
            PQZDateTime startTenSec = new PQZDateTime(timeObj.Year, timeObj.Month, timeObj.Day, timeObj.Hour, timeObj.Minute, firstSecond);
            startTenSec = startTenSec.AddSeconds(10);
            return startTenSec.TicksTelroLor;
        }

        /// <summary>
        /// Works the same way on minutes: 12:37:15 gives 12:40:00, and an exact 12:40:00 gives
        /// 12:50:00.
        /// </summary>
        private static long BuildTenMinSyncTime(long time)
        {
            PQZDateTime timeObj = new PQZDateTime(time);
            int firstMinute = timeObj.Minute;
            if (firstMinute < 10)
                firstMinute = 0;
            else
            {
                firstMinute = (firstMinute / 10) * 10; //round minute to 10 min
            }
            PQZDateTime startTenMin = new PQZDateTime(timeObj.Year, timeObj.Month, timeObj.Day, timeObj.Hour, firstMinute, 0);
            startTenMin = startTenMin.AddMinutes(10);
            return startTenMin.TicksTelroLor;
        }

        /// <summary>
        /// Returns true once a full window length has passed between aggregationStartTime and
        /// newDataStartTime. For TenMin with a start of 12:30:00, new data at 12:40:00 gives true
        /// and data at 12:39:59 gives false.
        /// </summary>
        private static bool CheckIfNeedToClosePrevAggregationsBecouseOfGapInData(AggregationTypeEnum aggregationType, long aggregationStartTime, long newDataStartTime)
        {
            long timeFromAggregationStartNumOfTicks;
            switch (aggregationType)
            {
                case AggregationTypeEnum.TowHours:
                    timeFromAggregationStartNumOfTicks = 2L * 60 * 60 * 1000000000;
                    break;
                case AggregationTypeEnum.ThreeSec:
                    timeFromAggregationStartNumOfTicks = TICKS_3_SEC;
                    break;
                case AggregationTypeEnum.TenMin:
                    timeFromAggregationStartNumOfTicks = TICKS_10_MIN;
                    break;
                case AggregationTypeEnum.TenSec:
                    timeFromAggregationStartNumOfTicks = TICKS_10_SEC;
                    break;
                default:
                    throw new NotImplementedException();
            }
            if ((aggregationStartTime + timeFromAggregationStartNumOfTicks) <= newDataStartTime)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true only for an exact 10-minute mark, down to the nanosecond, such as
        /// 12:40:00.000000000.
        /// </summary>
        private static bool CheckIfTimeIs10MinSyncPoint(long timeStamp)
        {
            PQZDateTime timeObj = new PQZDateTime(timeStamp);
            if (timeObj.Minute % 10 == 0 && timeObj.Second == 0 && timeObj.Millisecond == 0 && timeObj.Microsecond == 0 && timeObj.Nanosecond == 0)
                return true;

            return false;
        }

        /// <summary>
        /// Maps each type to a group count: 12 for TowHours, 15 for ThreeSec, 3000 for TenMin and
        /// 500 for TenSec.
        /// </summary>
        private static int GetNumOfGroupsInAggregation(AggregationTypeEnum aggregationType)
        {
            int numOfGroups;
            switch (aggregationType)
            {
                case AggregationTypeEnum.TowHours:
                    numOfGroups = NUM_OF_GROUPS_FOR_2HOURS_AGGREGATION;
                    break;
                case AggregationTypeEnum.ThreeSec:
                    numOfGroups = NUM_OF_GROUPS_FOR_3SEC_AGGREGATION;
                    break;
                case AggregationTypeEnum.TenMin:
                    numOfGroups = NUM_OF_GROUPS_FOR_10MIN_AGGREGATION;
                    break;
                case AggregationTypeEnum.TenSec:
                    numOfGroups = 5 * 1000 / 10; //no more then 5 sec data gap
                    break;
                default:
                    throw new NotImplementedException();
            }
            return numOfGroups;
        }

    }
}
