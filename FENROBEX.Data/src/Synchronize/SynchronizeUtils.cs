/*
 * Places time-stamped samples into a grid of consecutive sync slots, and builds those grids. The
 * grid builders turn a requested time range into parallel lists of slot starts and ends. They
 * align the slots to calendar periods, fixed steps, two-hour boundaries or a wished point count,
 * with optional time-zone and daylight-saving shifts. The Sync* methods walk the parallel sample
 * lists (dataList, startTimeList, endTimeList) together with the slot lists, using two cursors: a
 * sample index and a slot index. Each accepted sample adds its clipped overlap duration to the
 * matching entry of syncDataList, which must be parallel to the slot starts. Private helpers
 * decide at each step whether to update, drop the sample or advance the slot, and step the slot
 * cursor back when samples arrive out of order.
 */
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Data.Synchronize
{
    /// <summary>
    /// Contains methods for Synchronization values.
    /// </summary>
    public static class SynchronizeUtils
    {
        /// <summary>
        /// Curve variant of the slot walk. On advance and in the unsorted-input step, a slot ends
        /// where the next slot starts rather than at start plus syncDuration; the last slot is the
        /// exception. Each update also sets the slot's IsDuplicate flag. isAllNaNData stays true
        /// unless at least one sample was accumulated. startTimeList must be non-empty because
        /// Initiate reads its first element.
        /// </summary>
        public static void SyncDataCurveType(List<BaseValue> dataList, List<long> startTimeList, List<long> endTimeList, PQZTimeSpan syncDuration, List<long> finalStartTimeList, ref List<CurveSyncValue> syncDataList, out bool isAllNaNData)
        {
            isAllNaNData = true;
            int currTimeSyncIndex;
            int index;
            long currsyncEndTime;
            bool movedToNextIndexInCurrentLoop;
            long endTime;
            // Picks the slot holding the first sample's anchored start and sets the overall end to
            // the last slot start plus syncDuration. It also skips leading samples that end before
            // that slot begins.
            Initiate(startTimeList, endTimeList, syncDuration, finalStartTimeList, out currTimeSyncIndex, out currsyncEndTime, out endTime, out index, out movedToNextIndexInCurrentLoop);
            // Stops once all samples are used or the next sample starts at or after the grid's
            // end, so samples beyond the grid are not read.
            while (index < startTimeList.Count && startTimeList[index] < endTime)
            {
                // Set by UpdateFlagsAndIndexesAfterUpdate when the current sample runs past the
                // slot end. It forces a slot advance while keeping the same sample, so the sample
                // can also feed later slots.
                bool isNeedToFTRCU = false;
                long currNewDataStartTime = startTimeList[index];
                long currNewDataEndTime = endTimeList[index];
                // Runs only if the sample index moved in the previous pass. If the new sample
                // starts before the current slot, the slot cursor steps back to a slot starting at
                // or before it, or to slot 0. Example: slots 0, 10, 20 with the cursor at 20 and a
                // next sample starting at 12 return the cursor to slot 10.
                SearchForFirstCurrTimeSyncIndexInOverlapCase(ref syncDuration, finalStartTimeList, ref currTimeSyncIndex, ref currsyncEndTime, movedToNextIndexInCurrentLoop, currNewDataStartTime);
                // Samples whose end is not after their start carry no duration and are skipped
                // without touching any slot. Setting the moved flag lets the next sample trigger
                // the backward search.
                if (currNewDataEndTime <= currNewDataStartTime)
                {
                    index++;
                    movedToNextIndexInCurrentLoop = true;
                    continue;
                }
                movedToNextIndexInCurrentLoop = false;
                // Accumulates when the sample starts inside the slot or reaches the slot end.
                // Traced with 10-tick slots at 0, 10, 20, 30, the cursor at slot 0 and a sample
                // 5..35: slot 0 gets 5 ticks. Slots 10 and 20 get 10 each, as the sample covers
                // them to their ends. At slot 30 the sample starts earlier and ends inside it, so
                // it is dropped there instead.
                if (IsNeedToUpdateData(finalStartTimeList, currTimeSyncIndex, currsyncEndTime, currNewDataStartTime, currNewDataEndTime))
                {
                    isAllNaNData = false;
                    // The clipped overlap, not the full sample length, is passed as the weight,
                    // and the slot's IsDuplicate is overwritten with the result for this sample.
                    UpdateValueForCurveSyncValue(currNewDataStartTime, currNewDataEndTime, dataList[index], finalStartTimeList, currsyncEndTime, ref syncDataList, currTimeSyncIndex);
                    // Moves to the next sample when this one ends by the slot end; otherwise keeps
                    // the sample and flags a slot advance.
                    movedToNextIndexInCurrentLoop = UpdateFlagsAndIndexesAfterUpdate(ref index, currsyncEndTime, ref isNeedToFTRCU, currNewDataEndTime);
                }
                else if (IsNeedToForwordToNextSourceData(finalStartTimeList, currTimeSyncIndex, currsyncEndTime, currNewDataStartTime, currNewDataEndTime))
                {
                    // The sample began before this slot and ends no later than its end, which also
                    // covers samples lying wholly before the slot, so it is dropped without
                    // contributing here.
                    index++;
                    movedToNextIndexInCurrentLoop = true;
                }
                else
                {
                    // Reaching this branch means the sample starts at or after the slot end; the
                    // sample is kept and the advance below moves the slot cursor toward it.
                    movedToNextIndexInCurrentLoop = false;
                }
                // Advances when the remaining sample lies past the slot end or when the update
                // branch flagged a carry-over.
                if (IsNeedToForwordToNextSyncPoint(startTimeList, index, currsyncEndTime, isNeedToFTRCU, currNewDataStartTime))
                {
                    // At the last slot there is nowhere to advance, so the walk ends even if
                    // samples remain.
                    if (currTimeSyncIndex + 1 >= finalStartTimeList.Count)
                    {
                        break;
                    }
                    currTimeSyncIndex++;
                    if (currTimeSyncIndex < finalStartTimeList.Count - 1)
                    {
                        // Curve slots end where the next one starts, which can differ from start
                        // plus syncDuration when the grid is uneven.
                        currsyncEndTime = finalStartTimeList[currTimeSyncIndex + 1];
                    }
                    else
                    {
                        // The last slot has no successor, so its end falls back to start plus
                        // syncDuration.
                        currsyncEndTime = finalStartTimeList[currTimeSyncIndex] + syncDuration.TicksTelroLor;
                    }
                }
                // If more samples remain and the one just handled ended at or before the current
                // slot start, walks the slot cursor back so that out-of-order input can still be
                // placed.
                HandleCaseInputDataIsNotSortedByTime(endTimeList, ref syncDuration, finalStartTimeList, ref currTimeSyncIndex, index, ref currsyncEndTime, currNewDataEndTime);
            }
        }

        /// <summary>
        /// Same slot walk as SyncDataCurveType, but writes to plain SyncValue entries. When
        /// advancing, it derives the slot end as slot start plus syncDuration, so uneven spacing in
        /// finalStartTimeList is not reflected in slot ends.
        /// </summary>
        public static void SyncData(List<BaseValue> dataList, List<long> startTimeList, List<long> endTimeList, PQZTimeSpan syncDuration, List<long> finalStartTimeList, ref List<SyncValue> syncDataList, out bool isAllNaNData)
        {
            isAllNaNData = true;
            int currTimeSyncIndex;
            int index;
            long currsyncEndTime;
            bool movedToNextIndexInCurrentLoop;
            long endTime;
            Initiate(startTimeList, endTimeList, syncDuration, finalStartTimeList, out currTimeSyncIndex, out currsyncEndTime, out endTime, out index, out movedToNextIndexInCurrentLoop);
            while (index < startTimeList.Count && startTimeList[index] < endTime)
            {
                bool isNeedToFTRCU = false;
                long currNewDataStartTime = startTimeList[index];
                long currNewDataEndTime = endTimeList[index];
                SearchForFirstCurrTimeSyncIndexInOverlapCase(ref syncDuration, finalStartTimeList, ref currTimeSyncIndex, ref currsyncEndTime, movedToNextIndexInCurrentLoop, currNewDataStartTime);
                if (currNewDataEndTime <= currNewDataStartTime)
                {
                    index++;
                    movedToNextIndexInCurrentLoop = true;
                    continue;
                }
                movedToNextIndexInCurrentLoop = false;
                if (IsNeedToUpdateData(finalStartTimeList, currTimeSyncIndex, currsyncEndTime, currNewDataStartTime, currNewDataEndTime))
                {
                    isAllNaNData = false;
                    UpdateValueForSyncValue(currNewDataStartTime, currNewDataEndTime, dataList[index], finalStartTimeList, currsyncEndTime, ref syncDataList, currTimeSyncIndex);
                    movedToNextIndexInCurrentLoop = UpdateFlagsAndIndexesAfterUpdate(ref index, currsyncEndTime, ref isNeedToFTRCU, currNewDataEndTime);
                }
                else if (IsNeedToForwordToNextSourceData(finalStartTimeList, currTimeSyncIndex, currsyncEndTime, currNewDataStartTime, currNewDataEndTime))
                {
                    index++;
                    movedToNextIndexInCurrentLoop = true;
                }
                else
                {
                    movedToNextIndexInCurrentLoop = false;
                }
                if (IsNeedToForwordToNextSyncPoint(startTimeList, index, currsyncEndTime, isNeedToFTRCU, currNewDataStartTime))
                {
                    if (currTimeSyncIndex + 1 >= finalStartTimeList.Count)
                    {
                        break;
                    }
                    currTimeSyncIndex++;
                    currsyncEndTime = finalStartTimeList[currTimeSyncIndex] + syncDuration.TicksTelroLor;
                }
                HandleCaseInputDataIsNotSortedByTime(endTimeList, ref syncDuration, finalStartTimeList, ref currTimeSyncIndex, index, ref currsyncEndTime, currNewDataEndTime);
            }
        }

        /// <summary>
        /// Cycle-type variant that uses the explicit slot ends in finalEndTimeList.
        /// currTimeSyncIndex is a caller-supplied starting slot passed by ref, so on return the
        /// caller sees the slot where the walk stopped. reduceDurationFoHCCase lowers both
        /// thresholds of the update test by that many ticks; at zero it behaves like the plain
        /// test. finalEndTimeList must be parallel to finalStartTimeList and non-empty, and
        /// startTimeList must be non-empty.
        /// </summary>
        public static void SyncDataForCycleTypeSync(List<BaseValue> dataList, List<long> startTimeList, List<long> endTimeList, List<long> finalStartTimeList, List<long> finalEndTimeList, ref int currTimeSyncIndex, ref List<SyncValue> syncDataList, out bool isAllNaNData, long reduceDurationFoHCCase = 0)
        {
            isAllNaNData = true;
            int index;
            long currsyncEndTime;
            long endTime;
            bool movedToNextIndexInCurrentLoop = false;

            // Walks the supplied slot index back while the first sample ends before that slot,
            // then skips samples ending before the chosen slot. Unlike Initiate, it does not
            // anchor through GetStartTimeSyncPoint.
            InitiateForCycleType(startTimeList, endTimeList, finalStartTimeList, ref currTimeSyncIndex, out index);
            // The walk covers samples starting before the end of the last slot; Last throws
            // InvalidOperationException on an empty list.
            endTime = finalEndTimeList.Last();
            // The slot end is read from finalEndTimeList here and on every advance, so slots may
            // have different lengths.
            currsyncEndTime = finalEndTimeList[currTimeSyncIndex];
            while (index < startTimeList.Count && startTimeList[index] < endTime)
            {
                bool isNeedToFTRCU = false;
                long currNewDataStartTime = startTimeList[index];
                long currNewDataEndTime = endTimeList[index];

                // Backtracking here and the unsorted-input step below both take slot ends from
                // finalEndTimeList, matching the advance.
                SearchForFirstCurrTimeSyncIndexInOverlapWithEndTimeCase(finalStartTimeList, finalEndTimeList, ref currTimeSyncIndex, ref currsyncEndTime, movedToNextIndexInCurrentLoop, currNewDataStartTime);
                if (currNewDataEndTime <= currNewDataStartTime)
                {
                    index++;
                    movedToNextIndexInCurrentLoop = true;
                    continue;
                }
                movedToNextIndexInCurrentLoop = false;

                // With reduce R, a sample counts if it starts at or after slot start minus R, or
                // ends at or after slot end minus R, while still starting before the slot end.
                // Example: slot 100..200, R 10 and sample 95..150 qualify because 95 >= 90. The
                // weight is clipped to 100..150, that is 50 ticks.
                if (IsNeedToUpdateDataWithReduceTime(finalStartTimeList, currTimeSyncIndex, currsyncEndTime, currNewDataStartTime, currNewDataEndTime, reduceDurationFoHCCase))
                {
                    isAllNaNData = false;
                    UpdateValueForSyncValue(currNewDataStartTime, currNewDataEndTime, dataList[index], finalStartTimeList, currsyncEndTime, ref syncDataList, currTimeSyncIndex);
                    movedToNextIndexInCurrentLoop = UpdateFlagsAndIndexesAfterUpdate(ref index, currsyncEndTime, ref isNeedToFTRCU, currNewDataEndTime);
                }
                else if (IsNeedToForwordToNextSourceData(finalStartTimeList, currTimeSyncIndex, currsyncEndTime, currNewDataStartTime, currNewDataEndTime))
                {
                    index++;
                    movedToNextIndexInCurrentLoop = true;
                }
                else
                {
                    movedToNextIndexInCurrentLoop = false;
                }
                if (IsNeedToForwordToNextSyncPoint(startTimeList, index, currsyncEndTime, isNeedToFTRCU, currNewDataStartTime))
                {
                    if (currTimeSyncIndex + 1 >= finalStartTimeList.Count)
                    {
                        break;
                    }
                    currTimeSyncIndex++;
                    currsyncEndTime = finalEndTimeList[currTimeSyncIndex];
                }
                // The end-time variant steps back only while the handled sample ends strictly
                // before the slot start, and takes the restored slot end from finalEndTimeList.
                HandleCaseInputDataIsNotSortedByTimeWithEndTimeCase(endTimeList, finalStartTimeList, finalEndTimeList, ref currTimeSyncIndex, index, ref currsyncEndTime, currNewDataEndTime);
            }
        }

        /// <summary>
        /// Merge for energy data. Any sample intersecting an interval contributes, even one that
        /// starts before it and ends inside it. The initial and backtracked ends come from
        /// finalEndTimeList. When advancing, the end also comes from finalEndTimeList.
        /// </summary>
        public static void SyncDataOverlapCase(List<BaseValue> dataList, List<long> startTimeList, List<long> endTimeList, PQZTimeSpan syncDuration, List<long> finalStartTimeList, List<long> finalEndTimeList, ref List<SyncValue> syncDataList, out bool isAllNaNData)
        {
            isAllNaNData = true;
            int currTimeSyncIndex;
            int index;
            long currsyncEndTime;
            bool movedToNextIndexInCurrentLoop;
            long endTime;
            // Anchors the starting slot like Initiate but reads the first slot end and the overall
            // end from finalEndTimeList, which must be parallel to finalStartTimeList.
            InitiateForEnergy(startTimeList, endTimeList, syncDuration, finalStartTimeList, finalEndTimeList, out currTimeSyncIndex, out currsyncEndTime, out endTime, out index, out movedToNextIndexInCurrentLoop);
            while (index < startTimeList.Count && startTimeList[index] < endTime)
            {
                bool isNeedToFTRCU = false;
                long currNewDataStartTime = startTimeList[index];
                long currNewDataEndTime = endTimeList[index];
                SearchForFirstCurrTimeSyncIndexInOverlapWithEndTimeCase(finalStartTimeList, finalEndTimeList, ref currTimeSyncIndex, ref currsyncEndTime, movedToNextIndexInCurrentLoop, currNewDataStartTime);
                if (currNewDataEndTime <= currNewDataStartTime)
                {
                    index++;
                    movedToNextIndexInCurrentLoop = true;
                    continue;
                }
                movedToNextIndexInCurrentLoop = false;
                // Example with slots 0..10 and 10..20 and a sample 5..15: slot 0 receives 5 ticks,
                // then the sample is carried to slot 10. There it still intersects, so it receives
                // the remaining 5 ticks and is consumed because 15 <= 20.
                if (IsNeedToUpdateDataOverlapCase(finalStartTimeList, currTimeSyncIndex, currsyncEndTime, currNewDataStartTime, currNewDataEndTime))
                {
                    isAllNaNData = false;
                    UpdateValueForSyncValue(currNewDataStartTime, currNewDataEndTime, dataList[index], finalStartTimeList, currsyncEndTime, ref syncDataList, currTimeSyncIndex);
                    movedToNextIndexInCurrentLoop = UpdateFlagsAndIndexesAfterUpdate(ref index, currsyncEndTime, ref isNeedToFTRCU, currNewDataEndTime);
                }
                else if (IsNeedToForwordToNextSourceData(finalStartTimeList, currTimeSyncIndex, currsyncEndTime, currNewDataStartTime, currNewDataEndTime))
                {
                    index++;
                    movedToNextIndexInCurrentLoop = true;
                }
                else
                {
                    movedToNextIndexInCurrentLoop = false;
                }
                if (IsNeedToForwordToNextSyncPoint(startTimeList, index, currsyncEndTime, isNeedToFTRCU, currNewDataStartTime))
                {
                    if (currTimeSyncIndex + 1 >= finalStartTimeList.Count)
                    {
                        break;
                    }
                    currTimeSyncIndex++;
                    currsyncEndTime = finalEndTimeList[currTimeSyncIndex];
                }
                HandleCaseInputDataIsNotSortedByTimeWithEndTimeCase(endTimeList, finalStartTimeList, finalEndTimeList, ref currTimeSyncIndex, index, ref currsyncEndTime, currNewDataEndTime);
            }
        }
        /// <summary>
        /// Runs the cycle-type walk without accumulating values, only to flag slots. For the B1HOUR
        /// and B15MIN bases, a sample crossing the current slot end marks that slot. For B3SEC and
        /// B200MS it marks the following slot. Each mark also writes a message to the same position
        /// in infoProblem. Both ref lists must be at least as long as finalStartTimeList.
        /// </summary>
        public static void CheckSyncForDebugDataTimesFor1MinSummariesCaluclations(List<long> startTimeList, List<long> endTimeList, PQZTimeSpan syncDuration, List<long> finalStartTimeList, List<long> finalEndTimeList, CalculationBase dataCalcBase, ref List<bool> isSyncPointWithProblem, ref List<string> infoProblem)
        {
            // Constant true, so each |= below sets a flag and none clears one; marks from earlier
            // samples persist.
            bool isSyncpointDirty = true; // debug issue

            int currTimeSyncIndex;
            int index;
            long currsyncEndTime;
            bool movedToNextIndexInCurrentLoop = false;
            long endTime;
            int startCurrTimeSyncIndex = 0;
            // Starts from slot 0, so the backward walk in InitiateForCycleType has nothing to do
            // and only leading samples ending before the first slot are skipped.
            InitiateForCycleType(startTimeList, endTimeList, finalStartTimeList, ref startCurrTimeSyncIndex, out index);
            currTimeSyncIndex = startCurrTimeSyncIndex;
            endTime = finalEndTimeList.Last();
            currsyncEndTime = finalEndTimeList[currTimeSyncIndex];
            while (index < startTimeList.Count && startTimeList[index] < endTime)
            {
                bool forwordToNextFinalTime = false;
                long currNewDataStartTime = startTimeList[index];
                long currNewDataEndTime = endTimeList[index];

                SearchForFirstCurrTimeSyncIndexInOverlapWithEndTimeCase(finalStartTimeList, finalEndTimeList, ref currTimeSyncIndex, ref currsyncEndTime, movedToNextIndexInCurrentLoop, currNewDataStartTime);
                if (currNewDataEndTime <= currNewDataStartTime) // wrong sequence case in data , but 0 length so ignore from syncronization action
                {
                    index++; // go to next indexes in data list , because this is 0 length source data and can't updated as part of synctime point.
                    movedToNextIndexInCurrentLoop = true;
                    continue;
                }
                else
                {
                    movedToNextIndexInCurrentLoop = false;
                }

                if (IsNeedToUpdateData(finalStartTimeList, currTimeSyncIndex, currsyncEndTime, currNewDataStartTime, currNewDataEndTime))
                {
                    // debug issue
                    if ((currNewDataStartTime < currsyncEndTime) && (currNewDataEndTime > currsyncEndTime))
                    {
                        // The calculation base decides which slot receives the mark; bases not
                        // listed record nothing.
                        switch (dataCalcBase)
                        {
                            case CalculationBase.B1HOUR: // case for min60
                            case CalculationBase.B15MIN: // case for min15
                                if (currNewDataStartTime < currsyncEndTime && currNewDataEndTime > currsyncEndTime)
                                {
                                    isSyncPointWithProblem[currTimeSyncIndex] |= isSyncpointDirty;
                                    infoProblem[currTimeSyncIndex] = "missing group data";
                                }
                                // detects the cases where missing time stamps are at 10 min i.e. xx:x0:00 (e.g. 11:40:00)
                                else if (CheckIfTimeIs10MinSyncPoint(currNewDataEndTime))
                                {
                                    isSyncPointWithProblem[currTimeSyncIndex] |= isSyncpointDirty;
                                    infoProblem[currTimeSyncIndex] = "ten min tick - maybe missing group data";
                                }
                                break;
                            case CalculationBase.B3SEC: // case for CNT3
                            case CalculationBase.B200MS: // case for CNT10
                                if (currNewDataStartTime < currsyncEndTime && currNewDataEndTime > currsyncEndTime
                                    && currTimeSyncIndex != isSyncPointWithProblem.Count - 1)
                                {
                                    // The mark goes to the slot after the crossed boundary. When
                                    // the current slot is the last one, the guard above leaves
                                    // both lists untouched.
                                    isSyncPointWithProblem[currTimeSyncIndex + 1] |= isSyncpointDirty;
                                    infoProblem[currTimeSyncIndex + 1] = "missing cycle data";
                                }
                                break;
                            default:
                                break;
                        }
                    }

                    // Same cursor handling as the aggregating walks: a sample crossing the slot
                    // end keeps the index and forces a slot advance.
                    movedToNextIndexInCurrentLoop = UpdateFlagsAndIndexesAfterUpdate(ref index, currsyncEndTime, ref forwordToNextFinalTime, currNewDataEndTime);
                }
                else if (IsNeedToForwordToNextSourceData(finalStartTimeList, currTimeSyncIndex, currsyncEndTime, currNewDataStartTime, currNewDataEndTime))
                {
                    index++;
                    movedToNextIndexInCurrentLoop = true;
                }
                else
                {
                    movedToNextIndexInCurrentLoop = false;
                }
                if (IsNeedToForwordToNextSyncPoint(startTimeList, index, currsyncEndTime, forwordToNextFinalTime, currNewDataStartTime))
                {
                    if (currTimeSyncIndex + 1 >= finalStartTimeList.Count)
                    {
                        break;
                    }
                    currTimeSyncIndex++;
                    currsyncEndTime = finalEndTimeList[currTimeSyncIndex];
                }
                HandleCaseInputDataIsNotSortedByTimeWithEndTimeCase(endTimeList, finalStartTimeList, finalEndTimeList, ref currTimeSyncIndex, index, ref currsyncEndTime, currNewDataEndTime);
            }
        }
        /// <summary>
        /// Chooses the aggregation action from the parameter's Quantity and, for averages, its
        /// AvgType. A null parameter throws ArgumentNullException. An unmapped Quantity or
        /// averaging AvgType throws NotSupportedException.
        /// </summary>
        public static SyncAction InitSyncActionParameter(MeasurementParameterBase parameter, bool isAvgRMSAllowed = true, bool isAvgAngleSupported = true)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException("parmater");
            }
            switch (parameter.Quantity)
            {
                case QuantityEnum.QMIN:
                    // Power-factor groups are checked only for StandardMeasurementParameter; other
                    // parameter types go straight to the angle test.
                    StandardMeasurementParameter standardParameter = parameter as StandardMeasurementParameter;
                    if (standardParameter != null)
                    {
                        // Load-side power-factor groups take the PF load variant; the matching
                        // SOURCE groups in the next test take the source variant.
                        if (standardParameter.Group == Group.PF ||
                            standardParameter.Group == Group.PFF ||
                            standardParameter.Group == Group.PFH ||
                            standardParameter.Group == Group.PWRHRMSPF ||
                            standardParameter.Group == Group.PFTRUE)
                        {
                            return SyncAction.MinPFLoad;
                        }
                        else
                            if (standardParameter.Group == Group.PFSOURCE ||
                                standardParameter.Group == Group.PFFSOURCE ||
                                standardParameter.Group == Group.PFHSOURCE ||
                                standardParameter.Group == Group.PWRHRMSPFSOURCE ||
                                standardParameter.Group == Group.PFTRUESOURCE)
                        {
                            return SyncAction.MinPFSource;
                        }
                    }
                    // Without a power-factor group, an angle-averaged parameter gets the angle
                    // minimum and any other parameter the plain minimum.
                    if (parameter.AvgType == AvgCalculationType.Angle)
                    {
                        return SyncAction.MinAngle;
                    }
                    else
                    {
                        return SyncAction.Min;
                    }
                // Mirrors the QMIN branch and yields the max variants.
                case QuantityEnum.QMAX:
                    StandardMeasurementParameter standardParameter2 = parameter as StandardMeasurementParameter;
                    if (standardParameter2 != null)
                    {
                        if (standardParameter2.Group == Group.PF ||
                            standardParameter2.Group == Group.PFF ||
                            standardParameter2.Group == Group.PFH ||
                            standardParameter2.Group == Group.PWRHRMSPF ||
                            standardParameter2.Group == Group.PFTRUE)
                        {
                            return SyncAction.MaxPFLoad;
                        }
                        else
                            if (standardParameter2.Group == Group.PFSOURCE ||
                                standardParameter2.Group == Group.PFFSOURCE ||
                                standardParameter2.Group == Group.PFHSOURCE ||
                                standardParameter2.Group == Group.PWRHRMSPFSOURCE ||
                                standardParameter2.Group == Group.PFTRUESOURCE)
                        {
                            return SyncAction.MaxPFSource;
                        }
                    }
                    if (parameter.AvgType == AvgCalculationType.Angle)
                    {
                        return SyncAction.MaxAngle;
                    }
                    else
                    {
                        return SyncAction.Max;
                    }
                case QuantityEnum.QAVG:
                    switch (parameter.AvgType)
                    {
                        case AvgCalculationType.Arithmetic:
                            return SyncAction.AvgAritmetic;
                        case AvgCalculationType.RMS:
                            if (isAvgRMSAllowed)
                            {
                                // An HRMSINCYC parameter with harmonic number 0 is averaged
                                // arithmetically even when RMS is allowed; the group is compared
                                // through its name string.
                                if ((parameter.GetGroupName().Equals(Group.HRMSINCYC.ToString())) &&
                                    (parameter.HarmonicNum == 0))
                                {
                                    return SyncAction.AvgAritmetic;
                                }
                                else
                                {
                                    return SyncAction.AvgRMS;
                                }
                            }
                            else
                            {
                                // With RMS disallowed, RMS parameters fall back to arithmetic
                                // averaging; angles do the same below when isAvgAngleSupported is
                                // false.
                                return SyncAction.AvgAritmetic;
                            }
                        case AvgCalculationType.Angle:
                            if (isAvgAngleSupported)
                            {
                                return SyncAction.AvgAngle;
                            }
                            else
                            {
                                return SyncAction.AvgAritmetic;
                            }
                        case AvgCalculationType.AngleAmp:
                            return SyncAction.AvgAngleAndAmp;

                        case AvgCalculationType.AngleAmpVec:
                            return SyncAction.AVGAngleAndAmpVec;

                        case AvgCalculationType.AngleSinSum:
                            return SyncAction.AVGAngleSumSin;

                        case AvgCalculationType.AngleCosSum:
                            return SyncAction.AVGAngleSumCos;
                        // Amp Vec
                        case AvgCalculationType.VecAmp:
                            return SyncAction.AvgVecAmp;
                        default:
                            throw new NotSupportedException(parameter.AvgType.ToString());
                    }
                case QuantityEnum.QSAMPLE:
                    // QSAMPLE maps to Sample and QSUM to Incremental regardless of AvgType.
                    return SyncAction.Sample;

                case QuantityEnum.QSUM:
                    return SyncAction.Incremental;
                default:
                    throw new NotSupportedException(parameter.Quantity.ToString());
            }
        }

        /// <summary>
        /// Maps an aggregation action back to its quantity. Each Min and Max variant maps to QMIN
        /// or QMAX, the listed average actions to QAVG, Sample to QSAMPLE and Incremental to QSUM.
        /// </summary>
        public static QuantityEnum ConvertSyncActionToQuantity(SyncAction action)
        {
            switch (action)
            {
                case (SyncAction.Min):
                case (SyncAction.MinAngle):
                case (SyncAction.MinPFLoad):
                case (SyncAction.MinPFSource):
                    return QuantityEnum.QMIN;
                case (SyncAction.Max):
                case (SyncAction.MaxAngle):
                case (SyncAction.MaxPFLoad):
                case (SyncAction.MaxPFSource):
                    return QuantityEnum.QMAX;
                case (SyncAction.AvgRMS):
                case (SyncAction.AvgAritmetic):
                case (SyncAction.AvgAritmeticWitoutWeights):
                case (SyncAction.AvgAngle):
                case (SyncAction.AvgAngleAndAmp):
                case (SyncAction.AVGAngleAndAmpVec):
                    return QuantityEnum.QAVG;
                case (SyncAction.Sample):
                    return QuantityEnum.QSAMPLE;
                case (SyncAction.Incremental):
                    return QuantityEnum.QSUM;
                // Amp Vec
                case (SyncAction.AvgVecAmp):
                    return QuantityEnum.QAVG;
            }
            // Any action not listed in the switch throws NotSupportedException.
            throw new NotSupportedException(action.ToString());
        }

        /// <summary>
        /// Returns the grid range covering a request. The start is the GetStartTimeSyncPoint
        /// anchor, stepped forward while it is still a full duration or more before the request
        /// start. The end keeps stepping until it reaches or passes the request end. Example:
        /// anchor 0, duration 15, start 37, end 50. The start goes 0, 15, 30 and stops because 30
        /// &gt; 22. The end then goes 45, 60, giving 30 and 60.
        /// </summary>
        public static void FindSyncTimeRange(long requestStartTime, long requestEndTime, PQZTimeSpan syncDuration, out long syncStartTime, out long syncEndTime)
        {
            long tempStartTime = GetStartTimeSyncPoint(requestStartTime, syncDuration);
            // GetStartTimeSyncPoint returns time which is start of the start time's day/month (etc.) so we want to move the time forward 
            // by syncDuration time until we get time which is greater than requestStartTime.
            while (tempStartTime <= requestStartTime - syncDuration.TicksTelroLor)
            {
                tempStartTime += syncDuration.TicksTelroLor;
            }
            syncStartTime = tempStartTime;
            // If requestEndTime is not after syncStartTime, this loop does not run and syncEndTime
            // equals syncStartTime.
            while (tempStartTime < requestEndTime)
            {
                tempStartTime += syncDuration.TicksTelroLor;
            }
            syncEndTime = tempStartTime;
        }

        /// <summary>
        /// Start-only overload using the same forward stepping as the two-bound version.
        /// </summary>
        public static void FindSyncTimeRange(long requestStartTime, PQZTimeSpan syncDuration, out long syncStartTime)
        {
            long tempStartTime = GetStartTimeSyncPoint(requestStartTime, syncDuration);
            // GetStartTimeSyncPoint returns time which is start of the start time's day/month (etc.) so we want to move the time forward 
            // by syncDuration time until we get time which is greater than requestStartTime.
            while (tempStartTime <= requestStartTime - syncDuration.TicksTelroLor)
            {
                tempStartTime += syncDuration.TicksTelroLor;
            }
            syncStartTime = tempStartTime;
        }

        /// <summary>
        /// Fixed grid starting exactly at requestStartTime, with no anchoring. It stops at
        /// requestEndTime or after maxNumOfPoints slots, whichever comes first. Example: start 0,
        /// end 100, duration 30 and max 10 give starts 0, 30, 60, 90 and ends 30, 60, 90, 120. The
        /// last end may pass the request end.
        /// </summary>
        public static void BuildFinalTimeListForEnergyISNParameter(long requestStartTime, long requestEndTime, PQZTimeSpan syncDuration, int maxNumOfPoints, out List<long> finalStartTimeList, out List<long> finalEndTimeList)
        {
            finalStartTimeList = new List<long>();
            finalEndTimeList = new List<long>();
            long finalStartTime = requestStartTime;
            while (finalStartTime < requestEndTime && finalStartTimeList.Count < maxNumOfPoints)
            {
                finalStartTimeList.Add(finalStartTime);
                finalStartTime = finalStartTime + syncDuration.TicksTelroLor;
                finalEndTimeList.Add(finalStartTime);
            }
        }

        /// <summary>
        /// Builds slot start and end lists for energy data. Year, month, week and day intervals use
        /// the local-time builders with the offset and daylight-saving flag from
        /// InitOffsetAndFlagForDayLight. ISX aligns to the request's whole minute. Any other
        /// interval anchors through GetStartTimeSyncPoint in raw ticks and does not apply the
        /// offset.
        /// </summary>
        public static void BuildFinalTimeListForEnergy(long requestStartTime, long requestEndTime, SyncInterval sync, PQZTimeSpan syncDuration, long utcOffset, bool isMondayStartOfWeek, out List<long> finalStartTimeList, out List<long> finalEndTimeList, TimeZoneInfo timeZoneInfo = null)
        {
            finalStartTimeList = new List<long>();
            finalEndTimeList = new List<long>();
            bool isDayLightSavingChangeRelevant;
            long offset;
            InitOffsetAndFlagForDayLight(requestStartTime, requestEndTime, utcOffset, timeZoneInfo, out isDayLightSavingChangeRelevant, out offset);
            switch (sync.SyncIntervalEnum)
            {
                case IntervalSynchronized.IS1YEAR:
                    BuildTimeListsFor1Year(requestStartTime, requestEndTime, ref finalStartTimeList, ref finalEndTimeList, timeZoneInfo, isDayLightSavingChangeRelevant, offset);
                    return;
                case IntervalSynchronized.IS1MONTH:
                    BuildTimeListFor1Month(requestStartTime, requestEndTime, ref finalStartTimeList, ref finalEndTimeList, timeZoneInfo, isDayLightSavingChangeRelevant, offset);
                    return;
                case IntervalSynchronized.IS1WEEK:
                    BuildTimeListFor1Week(requestStartTime, requestEndTime, isMondayStartOfWeek, ref finalStartTimeList, ref finalEndTimeList, timeZoneInfo, isDayLightSavingChangeRelevant, offset);
                    return;
                case IntervalSynchronized.IS1DAY:
                    BuildTimeListFor1Day(requestStartTime, requestEndTime, ref finalStartTimeList, ref finalEndTimeList, timeZoneInfo, isDayLightSavingChangeRelevant, offset);
                    return;
                case IntervalSynchronized.ISX:
                    // The request start is truncated to its whole minute, dropping seconds and
                    // smaller parts, and the grid is built from there.
                    PQZDateTime utcDate = new PQZDateTime(requestStartTime);
                    PQZDateTime startDate = new PQZDateTime(utcDate.Year, utcDate.Month, utcDate.Day, utcDate.Hour, utcDate.Minute, 0);
                    long tempStartTime = startDate.TicksTelroLor;

                    // For this exact duration the grid steps by calendar months with AddMonths, so
                    // slot lengths follow the months. No forward alignment is applied, so the
                    // first start can lie before the request start within the same minute.
                    if (syncDuration == PQZTimeSpan.FromSeconds(2592000))
                    {
                        while (tempStartTime < requestEndTime)
                        {
                            finalStartTimeList.Add(tempStartTime);
                            startDate = startDate.AddMonths(1);
                            tempStartTime = startDate.TicksTelroLor;
                            finalEndTimeList.Add(tempStartTime);
                        }
                        return;
                    }
                    else
                    {
                        // Other ISX durations step from the minute-aligned start to the slot that
                        // contains the request start, then lay fixed-length slots up to the
                        // request end.
                        while (tempStartTime <= requestStartTime - syncDuration.TicksTelroLor)
                        {
                            tempStartTime += syncDuration.TicksTelroLor;
                        }
                        while (tempStartTime < requestEndTime)
                        {
                            finalStartTimeList.Add(tempStartTime);
                            tempStartTime += syncDuration.TicksTelroLor;
                            finalEndTimeList.Add(tempStartTime);
                        }
                        return;
                    }
                default:

                    // Slot starts are anchored in the ticks' own calendar, with no time-zone
                    // offset applied.
                    long tempStartTime2 = GetStartTimeSyncPoint(requestStartTime, syncDuration);
                    // GetStartTimeSyncPoint returns time which is start of the start time's day/month (etc.) so we want to move the time forward 
                    // by syncDuration time until we get time which is greater than requestStartTime.
                    while (tempStartTime2 <= requestStartTime - syncDuration.TicksTelroLor)
                    {
                        tempStartTime2 += syncDuration.TicksTelroLor;
                    }
                    while (tempStartTime2 < requestEndTime)
                    {
                        finalStartTimeList.Add(tempStartTime2);
                        tempStartTime2 += syncDuration.TicksTelroLor;
                        finalEndTimeList.Add(tempStartTime2);
                    }
                    return;
            }
        }

        /// <summary>
        /// General grid builder: returns slot starts, puts the ends in finalEndTimeList and the
        /// last end in lastEndTime. The calendar branches read Last() of the ends. It throws
        /// InvalidOperationException if no slot was added, which happens when requestEndTime is not
        /// after the first period start.
        /// </summary>
        public static List<long> BuildFinalTimeList(long requestStartTime, long requestEndTime, PQZTimeSpan syncDuration, SyncInterval sync, long utcOffset, bool isMondayStartOfWeek, out List<long> finalEndTimeList, out long lastEndTime, TimeZoneInfo timeZoneInfo = null)
        {
            List<long> finalStartTimeList = new List<long>();
            finalEndTimeList = new List<long>();
            bool isDayLightSavingChangeRelevant;
            long offset;
            InitOffsetAndFlagForDayLight(requestStartTime, requestEndTime, utcOffset, timeZoneInfo, out isDayLightSavingChangeRelevant, out offset);
            // long.MinValue as utcOffset can only pass through when timeZoneInfo is null. It is
            // replaced by zero before the calendar builders add the offset to tick values.
            if (offset == long.MinValue)
            {
                offset = 0;
            }
            switch (sync.SyncIntervalEnum)
            {
                case IntervalSynchronized.IS1YEAR:
                    BuildTimeListsFor1Year(requestStartTime, requestEndTime, ref finalStartTimeList, ref finalEndTimeList, timeZoneInfo, isDayLightSavingChangeRelevant, offset);
                    lastEndTime = finalEndTimeList.Last();
                    break;
                case IntervalSynchronized.IS1MONTH:
                    BuildTimeListFor1Month(requestStartTime, requestEndTime, ref finalStartTimeList, ref finalEndTimeList, timeZoneInfo, isDayLightSavingChangeRelevant, offset);
                    lastEndTime = finalEndTimeList.Last();
                    break;
                case IntervalSynchronized.IS1WEEK:
                    BuildTimeListFor1Week(requestStartTime, requestEndTime, isMondayStartOfWeek, ref finalStartTimeList, ref finalEndTimeList, timeZoneInfo, isDayLightSavingChangeRelevant, offset);
                    lastEndTime = finalEndTimeList.Last();
                    break;
                case IntervalSynchronized.IS1DAY:
                    BuildTimeListFor1Day(requestStartTime, requestEndTime, ref finalStartTimeList, ref finalEndTimeList, timeZoneInfo, isDayLightSavingChangeRelevant, offset);
                    lastEndTime = finalEndTimeList.Last();
                    break;
                default:
                    // Stays 0 when syncDuration is zero or no slot fits before requestEndTime; a
                    // zero duration also leaves both lists empty.
                    lastEndTime = 0;
                    if (syncDuration.TicksTelroLor != 0)
                    {
                        long tempStartTime = GetStartTimeSyncPoint(requestStartTime, syncDuration);
                        // GetStartTimeSyncPoint returns time which is start of the start time's day/month (etc.) so we want to move the time forward 
                        // by syncDuration time until we get time which is greater than requestStartTime.
                        while (tempStartTime <= requestStartTime - syncDuration.TicksTelroLor)
                        {
                            tempStartTime += syncDuration.TicksTelroLor;
                        }
                        while (tempStartTime < requestEndTime)
                        {
                            finalStartTimeList.Add(tempStartTime);
                            tempStartTime += syncDuration.TicksTelroLor;
                            finalEndTimeList.Add(tempStartTime);
                            lastEndTime = tempStartTime;
                        }
                    }
                    break;

            }
            return finalStartTimeList;
        }
        /// <summary>
        /// Fixed grid from the exact request start in steps of syncDuration, with no calendar
        /// alignment. A zero duration yields empty lists and lastEndTime 0. Each end is its start
        /// plus the step, so the last end may pass requestEndTime.
        /// </summary>
        public static List<long> BuildFinalTimeListForISX(long requestStartTime, long requestEndTime, PQZTimeSpan syncDuration, out List<long> finalEndTimeList, out long lastEndTime)
        {
            List<long> finalStartTimeList = new List<long>();
            finalEndTimeList = new List<long>();
            lastEndTime = 0;
            if (syncDuration.TicksTelroLor != 0)
            {
                long currentTS = syncDuration.TicksTelroLor;
                long finalStartTime = requestStartTime;
                while (finalStartTime < requestEndTime)
                {
                    finalStartTimeList.Add(finalStartTime);
                    long nextStartTime = finalStartTime + currentTS;
                    // Stop on overflow, for dates > year 2262 (around = 9223371648296844000)
                    if (nextStartTime < 0)
                    {
                        // On overflow the current start is already in the start list but gets no
                        // end. finalEndTimeList is then one shorter, and lastEndTime equals that
                        // start.
                        break;
                    }
                    finalStartTime = nextStartTime;
                    finalEndTimeList.Add(finalStartTime);
                }
                lastEndTime = finalStartTime;
            }
            return finalStartTimeList;
        }
        /// <summary>
        /// This method build final time list and final end times by given numOfPoints
        /// </summary>
        public static List<long> BuildFinalTimeList(long requestStartTime, long requestEndTime, int wishNumOfPoints, out List<long> finalEndTimeList, out long lastEndTime)
        {
            List<long> finalStartTimeList = new List<long>();
            finalEndTimeList = new List<long>();
            if (wishNumOfPoints > 0)
            {
                // The step is the span divided by the wished count, truncated to whole ticks, so
                // the slot count can differ from wishNumOfPoints. Example: span 0..10 with 3
                // points gives step 3 and slots 0..3, 3..6, 6..9. With 4 points the step is 2 and
                // five slots result, ending at 10.
                double duration = ((requestEndTime - requestStartTime) / (double)wishNumOfPoints);
                long finalStartTime = requestStartTime;
                while (finalStartTime + (long)duration <= requestEndTime)
                {
                    finalStartTimeList.Add(finalStartTime);
                    finalStartTime += (long)duration;
                    finalEndTimeList.Add(finalStartTime);
                    // When the span is shorter than the wished count, the truncated step is 0. One
                    // zero-length slot at the request start is added, and the break keeps the loop
                    // from adding the same start forever.
                    if (duration == 0) break;
                }
            }
            // lastEndTime is the request end, not the end of the last slot, which can be earlier,
            // as in the 3-point example.
            lastEndTime = requestEndTime;
            return finalStartTimeList;
        }

        /// <summary>
        /// Aligns the request range with SyncTwoHours, then lays slots of syncDuration from the
        /// aligned start until the aligned end. lastEndTime is the aligned end, which a final slot
        /// may pass if the aligned span is not a multiple of syncDuration.
        /// </summary>
        public static List<long> BuildFinalTimeListForTwoHours(TimeSpan compLocalGMTOffset, bool isCompGMT, long requestStartTime, long requestEndTime, PQZTimeSpan syncDuration, long clientUTCOffset, out List<long> finalEndTimeList, out long lastEndTime)
        {
            long updatedStartTime;
            long updatedEndTime;
            List<long> finalStartTimeList = new List<long>();
            finalEndTimeList = new List<long>();
            SyncTwoHours(compLocalGMTOffset, isCompGMT, requestStartTime, requestEndTime, clientUTCOffset, out updatedStartTime, out updatedEndTime);
            long finalStartTime = updatedStartTime;
            while (finalStartTime < updatedEndTime)
            {
                finalStartTimeList.Add(finalStartTime);
                finalStartTime += syncDuration.TicksTelroLor;
                finalEndTimeList.Add(finalStartTime);
            }
            lastEndTime = updatedEndTime;
            return finalStartTimeList;
        }

        /// <summary>
        /// Moves each request bound onto a whole hour. A bound is shifted by the fixed tick amount
        /// when its hour's parity differs from the offset parity given by
        /// IsGMTOffsetWithDaylightOffsetIsEven: back for the start, forward for the end. It is then
        /// truncated to the whole hour. If the end has any minutes or smaller parts, it is first
        /// pushed forward by the same amount.
        /// </summary>
        public static void SyncTwoHours(TimeSpan compLocalGMTOffset, bool isCompGMT, long requestStartTime, long requestEndTime, long clientUTCOffset, out long updatedStartTime, out long updatedEndTime)
        {
            bool addOneHour;
            bool isGMTOffsetWithDaylightOffsetIsEven = IsGMTOffsetWithDaylightOffsetIsEven(compLocalGMTOffset, isCompGMT, clientUTCOffset);
            PQZDateTime startDateTime = new PQZDateTime(requestStartTime);
            // hour is 1 for an even start hour, so addOneHour is true when the hour is even.
            int hour = startDateTime.Hour % 2 == 0 ? 1 : 0; // for checking if hour is even or uneven
            addOneHour = hour != 0;
            // The shift applies when the two parities disagree: an even offset with an odd hour,
            // or an odd offset with an even hour.
            if ((isGMTOffsetWithDaylightOffsetIsEven && addOneHour == false) || (isGMTOffsetWithDaylightOffsetIsEven == false && addOneHour == true))
            {
                startDateTime = startDateTime.AddPQZDateTimeTicks(-3600000000000);
            }
            // Minutes and smaller parts are dropped here, after any shift.
            updatedStartTime = (new PQZDateTime(startDateTime.Year, startDateTime.Month, startDateTime.Day, startDateTime.Hour, 0, 0)).TicksTelroLor;
            PQZDateTime endDateTime = new PQZDateTime(requestEndTime);
            PQZDateTime endDateTimeSafe = new PQZDateTime(endDateTime.Year, endDateTime.Month, endDateTime.Day, endDateTime.Hour, 0, 0);
            // The equality test detects an end with minutes or smaller parts; only then is the end
            // moved forward before its parity check.
            if (endDateTime != endDateTimeSafe)
            {
                endDateTime = endDateTime.AddPQZDateTimeTicks(3600000000000);
            }
            hour = endDateTime.Hour % 2 == 0 ? 1 : 0; // for checking if hour is even or uneven
            addOneHour = hour != 0;
            if ((isGMTOffsetWithDaylightOffsetIsEven && addOneHour == false) || (isGMTOffsetWithDaylightOffsetIsEven == false && addOneHour == true))
            {
                endDateTime = endDateTime.AddPQZDateTimeTicks(3600000000000);
            }
            updatedEndTime = (new PQZDateTime(endDateTime.Year, endDateTime.Month, endDateTime.Day, endDateTime.Hour, 0, 0)).TicksTelroLor;
        }

        /// <summary>
        /// Daily grid in local days. Adding the offset to UTC ticks gives the local date,
        /// truncating gives local midnight, and subtracting the offset converts back. Example with
        /// offset +2h: a UTC start of 23:30 is 01:30 local on the next day. The first slot
        /// therefore begins at 22:00 UTC on the start's UTC date.
        /// </summary>
        private static void BuildTimeListFor1Day(long requestStartTime, long requestEndTime, ref List<long> finalStartTimeList, ref List<long> finalEndTimeList, TimeZoneInfo timeZoneInfo, bool isDayLightSavingChangeRelevant, long offset)
        {
            PQZDateTime utcDate = new PQZDateTime(requestStartTime + offset);
            PQZDateTime startDate = new PQZDateTime(utcDate.Year, utcDate.Month, utcDate.Day);
            long tempStartTime = startDate.TicksTelroLor - offset;

            // When daylight saving may change inside the range, each next local midnight is
            // converted with the offset the time zone reports for that date. A day crossing a
            // change thus gets a slot length differing by the offset change. timeZoneInfo is
            // non-null here, because InitOffsetAndFlagForDayLight sets the flag only when a time
            // zone is given.
            if (isDayLightSavingChangeRelevant)
            {
                while (tempStartTime < requestEndTime)
                {
                    finalStartTimeList.Add(tempStartTime);
                    PQZDateTime tempStartDate = startDate.AddDays(1);
                    // The offset found for the next midnight is used for this slot's end and stays
                    // in effect for later slots until the zone reports a different one.
                    TimeSpan utcOff = timeZoneInfo.GetUtcOffset(tempStartDate.DateTime);
                    long timeSpanDiff = PQZTimeSpan.FromDateTimeTicks(utcOff.Ticks).TicksTelroLor;
                    if (timeSpanDiff != offset)
                    {
                        offset = timeSpanDiff;
                    }
                    startDate = startDate.AddDays(1);
                    tempStartTime = (startDate.TicksTelroLor - offset);
                    finalEndTimeList.Add(tempStartTime);
                }
            }
            else
            {
                while (tempStartTime < requestEndTime)
                {
                    finalStartTimeList.Add(tempStartTime);
                    startDate = startDate.AddDays(1);
                    tempStartTime = (startDate.TicksTelroLor - offset);
                    finalEndTimeList.Add(tempStartTime);
                }
            }
        }

        /// <summary>
        /// Week grid. The start is moved back to Sunday, or to Monday when isMondayStartOfWeek is
        /// set. It starts at local midnight of that day. Example for
        /// Monday start: Wednesday (3) gives (3 - 1 + 7) % 7 = 2 days back.
        /// </summary>
        private static void BuildTimeListFor1Week(long requestStartTime, long requestEndTime, bool isMondayStartOfWeek, ref List<long> finalStartTimeList, ref List<long> finalEndTimeList, TimeZoneInfo timeZoneInfo, bool isDayLightSavingChangeRelevant, long offset)
        {
            // Weekly grid: the local date of the request start is moved back to the first day of
            // its week at local midnight. Slots then advance by 7 days, with the same
            // daylight-saving handling as the daily grid.
            PQZDateTime utcDate = new PQZDateTime(requestStartTime + offset);
            var period = utcDate.DayOfWeek;
            int lastSunday;
            if (isMondayStartOfWeek)
            {
                lastSunday = (((int)period - 1) + 7) % 7;
            }
            else
            {
                // For a Sunday start, the days back equal the DayOfWeek value because Sunday is 0,
                // so a Wednesday goes back 3 days.
                lastSunday = (int)period - (int)DayOfWeek.Sunday;
            }

            PQZDateTime startDate = new PQZDateTime(utcDate.Year, utcDate.Month, utcDate.Day).AddDays(-lastSunday);
            long tempStartTime = startDate.TicksTelroLor - offset;

            if (isDayLightSavingChangeRelevant)
            {
                while (tempStartTime < requestEndTime)
                {
                    finalStartTimeList.Add(tempStartTime);
                    PQZDateTime tempStartDate = startDate.AddDays(7);
                    TimeSpan utcOff = timeZoneInfo.GetUtcOffset(tempStartDate.DateTime);
                    long timeSpanDiff = PQZTimeSpan.FromDateTimeTicks(utcOff.Ticks).TicksTelroLor;
                    if (timeSpanDiff != offset)
                    {
                        offset = timeSpanDiff;
                    }
                    startDate = startDate.AddDays(7);
                    tempStartTime = (startDate.TicksTelroLor - offset);
                    finalEndTimeList.Add(tempStartTime);
                }
            }
            else
            {
                while (tempStartTime < requestEndTime)
                {
                    finalStartTimeList.Add(tempStartTime);
                    startDate = startDate.AddDays(7);
                    tempStartTime = (startDate.TicksTelroLor - offset);
                    finalEndTimeList.Add(tempStartTime);
                }
            }
        }

        /// <summary>
        /// Monthly grid from the first of the local month of the request start. Stepping uses
        /// AddMonths, so slot lengths follow the months; offsets are handled as in the daily grid.
        /// </summary>
        private static void BuildTimeListFor1Month(long requestStartTime, long requestEndTime, ref List<long> finalStartTimeList, ref List<long> finalEndTimeList, TimeZoneInfo timeZoneInfo, bool isDayLightSavingChangeRelevant, long offset)
        {
            PQZDateTime utcDate = new PQZDateTime(requestStartTime + offset);
            PQZDateTime startDate = new PQZDateTime(utcDate.Year, utcDate.Month, 1);
            long tempStartTime = startDate.TicksTelroLor - offset;

            if (isDayLightSavingChangeRelevant)
            {
                while (tempStartTime < requestEndTime)
                {
                    finalStartTimeList.Add(tempStartTime);
                    PQZDateTime tempStartDate = startDate.AddMonths(1);
                    TimeSpan utcOff = timeZoneInfo.GetUtcOffset(tempStartDate.DateTime);
                    long timeSpanDiff = PQZTimeSpan.FromDateTimeTicks(utcOff.Ticks).TicksTelroLor;
                    if (timeSpanDiff != offset)
                    {
                        offset = timeSpanDiff;
                    }
                    startDate = startDate.AddMonths(1);
                    tempStartTime = startDate.TicksTelroLor - offset;
                    finalEndTimeList.Add(tempStartTime);
                }
            }
            else
            {
                while (tempStartTime < requestEndTime)
                {
                    finalStartTimeList.Add(tempStartTime);
                    startDate = startDate.AddMonths(1);
                    tempStartTime = startDate.TicksTelroLor - offset;
                    finalEndTimeList.Add(tempStartTime);
                }
            }
        }

        /// <summary>
        /// Yearly grid from 1 January of the local year of the request start, stepping with
        /// AddYears; offsets are handled as in the daily grid.
        /// </summary>
        private static void BuildTimeListsFor1Year(long requestStartTime, long requestEndTime, ref List<long> finalStartTimeList, ref List<long> finalEndTimeList, TimeZoneInfo timeZoneInfo, bool isDayLightSavingChangeRelevant, long offset)
        {
            PQZDateTime utcDate = new PQZDateTime(requestStartTime + offset);
            PQZDateTime startDate = new PQZDateTime(utcDate.Year, 1, 1);
            long tempStartTime = startDate.TicksTelroLor - offset;

            if (isDayLightSavingChangeRelevant)
            {
                while (tempStartTime < requestEndTime)
                {
                    finalStartTimeList.Add(tempStartTime);
                    PQZDateTime tempStartDate = startDate.AddYears(1);
                    TimeSpan utcOff = timeZoneInfo.GetUtcOffset(tempStartDate.DateTime);
                    long timeSpanDiff = PQZTimeSpan.FromDateTimeTicks(utcOff.Ticks).TicksTelroLor;
                    if (timeSpanDiff != offset)
                    {
                        offset = timeSpanDiff;
                    }
                    startDate = startDate.AddYears(1);
                    tempStartTime = startDate.TicksTelroLor - offset;
                    finalEndTimeList.Add(tempStartTime);
                }
            }
            else
            {
                while (tempStartTime < requestEndTime)
                {
                    finalStartTimeList.Add(tempStartTime);
                    startDate = startDate.AddYears(1);
                    tempStartTime = startDate.TicksTelroLor - offset;
                    finalEndTimeList.Add(tempStartTime);
                }
            }
        }


        /// <summary>
        /// With a time zone, the offset comes from the zone and the daylight-saving flag from the
        /// range; without one, utcOffset is used as given and daylight-saving handling stays off.
        /// </summary>
        private static void InitOffsetAndFlagForDayLight(long requestStartTime, long requestEndTime, long utcOffset, TimeZoneInfo timeZoneInfo, out bool isDayLightSavingChangeRelevant, out long offset)
        {
            isDayLightSavingChangeRelevant = false;
            if (timeZoneInfo != null)
            {
                bool isStartDayLight = timeZoneInfo.IsDaylightSavingTime(new PQZDateTime(requestStartTime).DateTime);
                bool isEndDayLight = timeZoneInfo.IsDaylightSavingTime(new PQZDateTime(requestEndTime).DateTime);
                // Ranges longer than 180 days enable daylight-saving handling regardless of the
                // endpoints' states, since equal states at both ends can still enclose changes.
                if (PQZTimeSpan.FromPQZTicks(requestEndTime - requestStartTime) > PQZTimeSpan.FromDays(180))
                {
                    isDayLightSavingChangeRelevant = true;
                }
                else
                {
                    isDayLightSavingChangeRelevant = (isEndDayLight == isStartDayLight) ? false : true;
                }
                // The grid starts with the offset in effect at the request start; only the
                // daylight-saving loops in the calendar builders replace it later.
                TimeSpan utcOff = timeZoneInfo.GetUtcOffset(new PQZDateTime(requestStartTime).DateTime);
                offset = PQZTimeSpan.FromDateTimeTicks(utcOff.Ticks).TicksTelroLor;
            }
            else
            {
                isDayLightSavingChangeRelevant = false;
                offset = utcOffset;
            }
        }

        /// <summary>
        /// Anchors a timestamp to a calendar boundary chosen by syncDuration. Spans of at least 365
        /// days give 1 January and spans of at least 30 days the first of the month. Otherwise the
        /// first non-zero component decides: days and hours both give midnight, and finer units
        /// truncate one unit coarser. Example: a 15-minute duration anchors 10:37:12 to 10:00:00.
        /// </summary>
        private static long GetStartTimeSyncPoint(long firstTimeStampTicks, PQZTimeSpan syncDuration)
        {
            long startTimeSyncPoint = firstTimeStampTicks;
            PQZDateTime pqzDateTime = new PQZDateTime(firstTimeStampTicks);
            if (syncDuration.TicksTelroLor >= PQZTimeSpan.FromDays(365).TicksTelroLor)
            {
                PQZDateTime pqzDateTimeFullYear = new PQZDateTime(pqzDateTime.Year, 1, 1);
                return pqzDateTimeFullYear.TicksTelroLor;
            }
            if (syncDuration.TicksTelroLor >= PQZTimeSpan.FromDays(30).TicksTelroLor)
            {
                PQZDateTime pqzDateTimeFullMonth = new PQZDateTime(pqzDateTime.Year, pqzDateTime.Month, 1);
                return pqzDateTimeFullMonth.TicksTelroLor;
            }
            if (syncDuration.Days != 0)
            {
                PQZDateTime pqzDateTimeFullDay = new PQZDateTime(pqzDateTime.Year, pqzDateTime.Month, pqzDateTime.Day);
                return pqzDateTimeFullDay.TicksTelroLor;
            }
            if (syncDuration.Hours != 0)
            {
                PQZDateTime pqzDateTimeFullHour = new PQZDateTime(pqzDateTime.Year, pqzDateTime.Month, pqzDateTime.Day);
                return pqzDateTimeFullHour.TicksTelroLor;
            }
            if (syncDuration.Minutes != 0)
            {
                PQZDateTime pqzDateTimeFullMinute = new PQZDateTime(pqzDateTime.Year, pqzDateTime.Month, pqzDateTime.Day, pqzDateTime.Hour, 0, 0);
                return pqzDateTimeFullMinute.TicksTelroLor;
            }
            if (syncDuration.Seconds != 0)
            {
                PQZDateTime pqzDateTimeFullSecond = new PQZDateTime(pqzDateTime.Year, pqzDateTime.Month, pqzDateTime.Day, pqzDateTime.Hour, pqzDateTime.Minute, 0);
                return pqzDateTimeFullSecond.TicksTelroLor;
            }
            if (syncDuration.Milliseconds != 0)
            {
                PQZDateTime pqzDateTimeFullMillisecond = new PQZDateTime(pqzDateTime.Year, pqzDateTime.Month, pqzDateTime.Day, pqzDateTime.Hour, pqzDateTime.Minute, pqzDateTime.Second);
                return pqzDateTimeFullMillisecond.TicksTelroLor;
            }
            if (syncDuration.Microseconds != 0)
            {
                PQZDateTime pqzDateTimeFullMicrosecond = new PQZDateTime(pqzDateTime.Year, pqzDateTime.Month, pqzDateTime.Day, pqzDateTime.Hour, pqzDateTime.Minute, pqzDateTime.Second, pqzDateTime.Millisecond);
                return pqzDateTimeFullMicrosecond.TicksTelroLor;
            }
            if (syncDuration.Nanoseconds != 0)
            {
                PQZDateTime pqzDateTimeFullNanosecond = new PQZDateTime(pqzDateTime.Year, pqzDateTime.Month, pqzDateTime.Day, pqzDateTime.Hour, pqzDateTime.Minute, pqzDateTime.Second, pqzDateTime.Millisecond, pqzDateTime.Microsecond, 0);
                return pqzDateTimeFullNanosecond.TicksTelroLor;
            }
            // A duration with no non-zero component returns the timestamp unchanged.
            return startTimeSyncPoint;
        }


        /// <summary>
        /// Returns the slot cursor to an earlier slot for out-of-order samples. It steps back until
        /// the slot start is before the handled sample's end, or slot 0 is reached. It then
        /// rebuilds the slot end as in SyncDataCurveType: the next slot's start, or start plus
        /// syncDuration for the last slot. syncDuration is passed by ref but only read.
        /// </summary>
        private static void HandleCaseInputDataIsNotSortedByTime(List<long> endTimeList, ref PQZTimeSpan syncDuration, List<long> finalStartTimeList, ref int currTimeSyncIndex, int index, ref long currsyncEndTime, long currNewDataEndTime)
        {
            if (index < endTimeList.Count) // if we already finish all new data, index will be equal to this list Count
            {
                // check if we need to return to  previous indexes in currTimeSyncIndex
                if (currNewDataEndTime <= finalStartTimeList[currTimeSyncIndex])
                {
                    while ((currNewDataEndTime <= finalStartTimeList[currTimeSyncIndex]) && (currTimeSyncIndex > 0))
                    {
                        currTimeSyncIndex--;
                    }
                    if (currTimeSyncIndex < finalStartTimeList.Count - 1)
                    {
                        currsyncEndTime = finalStartTimeList[currTimeSyncIndex + 1];
                    }
                    else // if currTimeSyncIndex is the last index
                    {
                        currsyncEndTime = finalStartTimeList[currTimeSyncIndex] + syncDuration.TicksTelroLor;
                    }
                }
            }
        }

        /// <summary>
        /// End-time counterpart: steps back only while the sample end is strictly before the slot
        /// start, so a sample ending exactly on a slot start leaves the cursor in place. The
        /// restored slot end comes from finalEndTimeList.
        /// </summary>
        private static void HandleCaseInputDataIsNotSortedByTimeWithEndTimeCase(List<long> endTimeList, List<long> finalStartTimeList, List<long> finalEndTimeList, ref int currTimeSyncIndex, int index, ref long currsyncEndTime, long currNewDataEndTime)
        {
            if (index < endTimeList.Count) // if we already finish all new data, index will be equal to this list Count
            {
                // check if we need to return to  previous indexes in currTimeSyncIndex
                if (currNewDataEndTime < finalStartTimeList[currTimeSyncIndex])
                {
                    while ((currNewDataEndTime < finalStartTimeList[currTimeSyncIndex]) && (currTimeSyncIndex > 0))
                    {
                        currTimeSyncIndex--;
                    }
                    currsyncEndTime = finalEndTimeList[currTimeSyncIndex];
                }
            }
        }

        /// <summary>
        /// True when a sample remains and the handled sample starts at or after the slot end, or
        /// when a carry-over was flagged. The index check keeps a finished walk from advancing on
        /// the last sample's start time.
        /// </summary>
        private static bool IsNeedToForwordToNextSyncPoint(List<long> startTimeList, int index, long currsyncEndTime, bool forwordToNextFinalTime, long currNewDataStartTime)
        {
            return ((index < startTimeList.Count) && (currNewDataStartTime >= currsyncEndTime)) || forwordToNextFinalTime;
        }

        /// <summary>
        /// True when the sample starts before the slot and ends no later than the slot end. Example
        /// with slot 10..20: samples 5..15 and 2..8 qualify, while 5..25 does not.
        /// </summary>
        private static bool IsNeedToForwordToNextSourceData(List<long> finalStartTimeList, int currTimeSyncIndex, long currsyncEndTime, long currNewDataStartTime, long currNewDataEndTime)
        {
            return currsyncEndTime >= currNewDataEndTime &&
                            currNewDataStartTime < finalStartTimeList[currTimeSyncIndex];
        }

        /// <summary>
        /// Returns whether the sample index moved. A sample ending at or before the slot end is
        /// consumed. One reaching past it stays current and sets the carry-over flag, which only
        /// this method sets; each walk resets it at the top of its loop.
        /// </summary>
        private static bool UpdateFlagsAndIndexesAfterUpdate(ref int index, long currsyncEndTime, ref bool forwordToNextFinalTime, long currNewDataEndTime)
        {
            bool movedToNextIndex;
            if (currNewDataEndTime <= currsyncEndTime) // if we finish summery with new list data
            {
                index++;
                movedToNextIndex = true;
            }
            else // we need to forword to next final time
            {
                forwordToNextFinalTime = true;
                movedToNextIndex = false;
            }
            return movedToNextIndex;
        }

        /// <summary>
        /// Accepts samples that start inside the slot, or that run to or past its end, as long as
        /// they start before the slot end. Example with slot 10..20: 12..18 and 5..25 qualify,
        /// while 5..15 and 20..30 do not.
        /// </summary>
        private static bool IsNeedToUpdateData(List<long> finalStartTimeList, int currTimeSyncIndex, long currsyncEndTime, long currNewDataStartTime, long currNewDataEndTime)
        {
            return ((currNewDataStartTime >= finalStartTimeList[currTimeSyncIndex]) || (currNewDataEndTime >= currsyncEndTime)) &&
                                                   (currNewDataStartTime < currsyncEndTime);
        }

        private static bool IsNeedToUpdateDataWithReduceTime(List<long> finalStartTimeList, int currTimeSyncIndex, long currsyncEndTime, long currNewDataStartTime, long currNewDataEndTime, long reduceTime = 0)
        {
            return ((currNewDataStartTime >= finalStartTimeList[currTimeSyncIndex] - reduceTime) || (currNewDataEndTime >= currsyncEndTime - reduceTime)) &&
                                                   (currNewDataStartTime < currsyncEndTime);
        }

        /// <summary>
        /// Plain interval intersection. A sample touching the slot only at a boundary, such as
        /// 0..10 against 10..20, does not count.
        /// </summary>
        private static bool IsNeedToUpdateDataOverlapCase(List<long> finalStartTimeList, int currTimeSyncIndex, long currsyncEndTime, long currNewDataStartTime, long currNewDataEndTime)
        {
            return (currNewDataStartTime < currsyncEndTime) && (currNewDataEndTime > finalStartTimeList[currTimeSyncIndex]);
        }
        /// <summary>
        /// Backtracks the slot cursor after a sample advance when the next sample starts before the
        /// current slot, recomputing each slot end as start plus syncDuration.
        /// </summary>
        private static void SearchForFirstCurrTimeSyncIndexInOverlapCase(ref PQZTimeSpan syncDuration, List<long> finalStartTimeList, ref int currTimeSyncIndex, ref long currsyncEndTime, bool movedToNextIndexInCurrentLoop, long currNewDataStartTime)
        {
            while (movedToNextIndexInCurrentLoop && (finalStartTimeList[currTimeSyncIndex] > currNewDataStartTime) && currTimeSyncIndex > 0)
            {
                currTimeSyncIndex--;
                currsyncEndTime = finalStartTimeList[currTimeSyncIndex] + syncDuration.TicksTelroLor;
            }
        }
        /// <summary>
        /// Same backtracking, with each slot end read from finalEndTimeList.
        /// </summary>
        private static void SearchForFirstCurrTimeSyncIndexInOverlapWithEndTimeCase(List<long> finalStartTimeList, List<long> finalEndTimeList, ref int currTimeSyncIndex, ref long currsyncEndTime, bool movedToNextIndexInCurrentLoop, long currNewDataStartTime)
        {
            while (movedToNextIndexInCurrentLoop && (finalStartTimeList[currTimeSyncIndex] > currNewDataStartTime) && currTimeSyncIndex > 0)
            {
                currTimeSyncIndex--;
                currsyncEndTime = finalEndTimeList[currTimeSyncIndex];
            }
        }

        /// <summary>
        /// Shared setup for the fixed-duration walks; startTimeList and finalStartTimeList must be
        /// non-empty. The skip compares each sample's end with the chosen slot's start, so a sample
        /// ending exactly on that start is kept and then dropped by the walk.
        /// </summary>
        public static void Initiate(List<long> startTimeList, List<long> endTimeList, PQZTimeSpan syncDuration, List<long> finalStartTimeList, out int currTimeSyncIndex, out long currsyncEndTime, out long endTime, out int index, out bool movedToNextIndexInCurrentLoop)
        {
            currTimeSyncIndex = GetStartTimeSyncIndex(startTimeList[0], syncDuration, finalStartTimeList);
            currsyncEndTime = finalStartTimeList[currTimeSyncIndex] + syncDuration.TicksTelroLor;
            endTime = finalStartTimeList.Last() + syncDuration.TicksTelroLor;
            index = 0;
            while (index < startTimeList.Count && endTimeList[index] < finalStartTimeList[currTimeSyncIndex])
            {
                index++;
            }
            movedToNextIndexInCurrentLoop = false;
        }

        /// <summary>
        /// Setup for the cycle-type walks, starting from a caller-chosen slot. The cursor moves
        /// back while the first sample ends before that slot's start, so earlier data can still be
        /// placed. endTimeList must be non-empty.
        /// </summary>
        private static void InitiateForCycleType(List<long> startTimeList, List<long> endTimeList, List<long> finalStartTimeList, ref int currTimeSyncIndex, out int index)
        {

            while (endTimeList[0] < finalStartTimeList[currTimeSyncIndex] && currTimeSyncIndex > 0)
            {
                currTimeSyncIndex--;
            }
            index = 0;
            while (index < startTimeList.Count && endTimeList[index] < finalStartTimeList[currTimeSyncIndex])
            {
                index++;
            }
        }

        /// <summary>
        /// Energy setup: same anchoring as Initiate, with slot ends taken from finalEndTimeList.
        /// </summary>
        private static void InitiateForEnergy(List<long> startTimeList, List<long> endTimeList, PQZTimeSpan syncDuration, List<long> finalStartTimeList, List<long> finalEndTimeList, out int currTimeSyncIndex, out long currsyncEndTime, out long endTime, out int index, out bool movedToNextIndexInCurrentLoop)
        {
            currTimeSyncIndex = GetStartTimeSyncIndex(startTimeList[0], syncDuration, finalStartTimeList);
            currsyncEndTime = finalEndTimeList[currTimeSyncIndex];
            endTime = finalEndTimeList.Last();
            index = 0;
            while (index < startTimeList.Count && endTimeList[index] < finalStartTimeList[currTimeSyncIndex])
            {
                index++;
            }
            movedToNextIndexInCurrentLoop = false;
        }

        /// <summary>
        /// Passes the sample's overlap with the slot, in seconds, together with the sample's own
        /// bounds, to that slot's accumulator.
        /// </summary>
        private static void UpdateValueForSyncValue(long startTimeNewData, long endTimeNewData, BaseValue newData, List<long> finalStartTimeList, long currsyncEndTime, ref List<SyncValue> syncDataList, int currTimeSyncIndex)
        {
            PQZTimeSpan relevantDuration = GetRelevantDurationOfNewDataForSyncValue(startTimeNewData, endTimeNewData, finalStartTimeList[currTimeSyncIndex], currsyncEndTime);
            syncDataList[currTimeSyncIndex].UpdateValue(newData, relevantDuration.TotalSeconds, startTimeNewData, endTimeNewData);
        }

        private static void UpdateValueForCurveSyncValue(long startTimeNewData, long endTimeNewData, BaseValue newData, List<long> finalStartTimeList, long currsyncEndTime, ref List<CurveSyncValue> syncDataList, int currTimeSyncIndex)
        {
            bool isDuplicate;
            PQZTimeSpan relevantDuration = GetRelevantDurationOfNewDataForCurveSyncValue(startTimeNewData, endTimeNewData, finalStartTimeList[currTimeSyncIndex], currsyncEndTime, out isDuplicate);

            // The first slot is never marked as a duplicate.
            isDuplicate &= currTimeSyncIndex != 0;
            syncDataList[currTimeSyncIndex].UpdateValue(newData, relevantDuration.TotalSeconds, startTimeNewData, endTimeNewData);
            // IsDuplicate reflects only the latest sample applied to this slot, since each update
            // overwrites it.
            syncDataList[currTimeSyncIndex].IsDuplicate = isDuplicate;
        }

        /// <summary>
        /// Clips the sample to the slot and reports whether it started before the slot and also
        /// reached the slot end. Example with slot 10..20: sample 5..25 gives 10 ticks and true,
        /// 5..15 gives 5 and false, and 12..25 gives 8 and false.
        /// </summary>
        private static PQZTimeSpan GetRelevantDurationOfNewDataForCurveSyncValue(long startTimeNewData, long endTimeNewData, long finalStartTime, long finalEndTime, out bool isDuplicate)
        {
            long startTime;
            isDuplicate = false;
            if (startTimeNewData < finalStartTime)
            {
                startTime = finalStartTime;
                isDuplicate |= true;
            }
            else
            {
                startTime = startTimeNewData;
            }
            long endTime;
            if (endTimeNewData < finalEndTime)
            {
                endTime = endTimeNewData;
                isDuplicate = false;
            }
            else
            {
                endTime = finalEndTime;
                isDuplicate = isDuplicate;
            }
            return new PQZTimeSpan(endTime - startTime);
        }

        /// <summary>
        /// Length of the intersection of sample and slot: the later start up to the earlier end.
        /// Example: sample 5..15 and slot 10..20 give 5 ticks.
        /// </summary>
        private static PQZTimeSpan GetRelevantDurationOfNewDataForSyncValue(long startTimeNewData, long endTimeNewData, long finalStartTime, long finalEndTime)
        {
            long startTime;
            if (startTimeNewData < finalStartTime)
            {
                startTime = finalStartTime;
            }
            else
            {
                startTime = startTimeNewData;
            }
            long endTime;
            if (endTimeNewData < finalEndTime)
            {
                endTime = endTimeNewData;
            }
            else
            {
                endTime = finalEndTime;
            }
            return new PQZTimeSpan(endTime - startTime);
        }


        /// <summary>
        /// Check if GMT offset with daylight offset is even.
        /// When the comp is in GMT, the isCompGMT should be true, and the compLocalGMTOffset will be offset with daylight offset .
        /// When the comp isn't in GMT the client will send the offset (without daylight offset) and isCompGMT will be false.
        /// </summary>
        /// <param name="isCompGMT">Is the module in GMT</param>
        /// <param name="compLocalGMTOffset">If isCompGMT: The GMT offset with the daylight offset</param>
        /// <param name="clientUTCOffset">If not isCompGMT: The client UTC offset without the daylight offset</param>
        /// <returns>True if GMT offset with daylightOffset is even.</returns>
        public static Boolean IsGMTOffsetWithDaylightOffsetIsEven(TimeSpan compLocalGMTOffset, bool isCompGMT, long clientUTCOffset = long.MinValue)
        {
            TimeSpan compLocalGMTOffsetWithDaylightOffset;
            if (isCompGMT)
            {
                compLocalGMTOffsetWithDaylightOffset = compLocalGMTOffset;
            }
            else
            {
                // A client offset is used only when one was supplied, long.MinValue meaning none;
                // it is converted with PQZTimeSpan.FromPQZTicks.
                if (clientUTCOffset != long.MinValue)
                {
                    compLocalGMTOffsetWithDaylightOffset = PQZTimeSpan.FromPQZTicks(clientUTCOffset).TimeSpanDateTimeFormat;
                }
                else
                {
                    compLocalGMTOffsetWithDaylightOffset = compLocalGMTOffset;
                }
            }
            // Only the Hours component counts, so minutes are ignored, and C# remainder keeps the
            // sign. Thus +5:30 gives 5 and is odd, -2:00 gives -2 and is even, and -3:00 gives -1
            // and is odd.
            return compLocalGMTOffsetWithDaylightOffset.Hours % 2 == 0;
        }


        /// <summary>
        /// Finds the slot with the latest start at or before the anchored first timestamp, using
        /// BinarySearch on the sorted slot starts. An anchor before the first slot gives 0. A miss
        /// returns the complemented insertion point, and one less is the preceding slot. Example:
        /// slots 0, 10, 20 and anchor 15 give ~2, so slot 1; an anchor past the last slot gives the
        /// last index.
        /// </summary>
        private static int GetStartTimeSyncIndex(long firstTimeStampTicks, PQZTimeSpan syncDuration, List<long> finalTimeList)
        {
            long calculatedTimeSyncPoint = GetStartTimeSyncPoint(firstTimeStampTicks, syncDuration);
            if (calculatedTimeSyncPoint < finalTimeList[0])
            {
                return 0;
            }
            int syncIndex = finalTimeList.BinarySearch(calculatedTimeSyncPoint);
            if (syncIndex < 0)
            {
                return ~syncIndex - 1;
            }
            return syncIndex;
        }
        /// <summary>
        /// True when the time falls on a minute divisible by 10 with zero seconds and smaller
        /// parts; 11:30:00 matches, while 11:35:00 and 11:30:01 do not.
        /// </summary>
        private static bool CheckIfTimeIs10MinSyncPoint(long timeStamp)
        {
            PQZDateTime pqzDateTimeFrom = new PQZDateTime(timeStamp);
            if (pqzDateTimeFrom.Minute % 10 == 0 && pqzDateTimeFrom.Second == 0 && pqzDateTimeFrom.Millisecond == 0 && pqzDateTimeFrom.Microsecond == 0 && pqzDateTimeFrom.Nanosecond == 0)
            {
                return true;
            }
            return false;
        }
    } // class
} // namespace
