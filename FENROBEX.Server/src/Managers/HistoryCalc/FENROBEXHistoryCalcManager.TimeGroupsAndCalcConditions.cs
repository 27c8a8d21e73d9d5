/*
 * Prepares the inputs and schedule for historical recalculation of a component. It turns
 * per-parameter sample collections into parallel parameter and float-value lists; angle-type
 * groups become sine and cosine columns, plus a count column for negative and zero sequence
 * components. It builds the time groups to calculate, splitting time around 10-minute-aligned
 * starts into one-minute slots when any parameter is ten-minute, one-minute or DIP based, then
 * merging short contiguous pieces. It also decides whether a component may start a historical run
 * and classifies each recalc group as Calc, Recalc, Fetch or Refetch. Finally it seeds refetch
 * event and compliance records, and merges or splits ranges in time-range containers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks.Dataflow;

using Common.Logging;
using Polly;
using MathNet.Numerics.LinearAlgebra.Double;
using Npgsql;

using FENROBEX.Server.Components;

using NpgsqlTypes;
using System.IO.Compression;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.Managers.FileProcess;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Synchronize;
using FENROBEX.Data.Events;
using FENROBEX.Server.MathProcessor;
using FENROBEX.Server.Managers.HistoryCalc.Enums;

namespace FENROBEX.Server.Managers.HistoryCalc
{
    public partial class FENROBEXHistoryCalcManager : FENROBEX.Service.FENROBEXService
    {
        /// <summary>
        /// One minute in TelroLor ticks (60 × 10^9). It is the step of the minute-slot loops in
        /// CreateExpendedTimeLists and the merge limit in BuildTimeGroups.
        /// </summary>
        private const long PQZ_TICKS_PER_MINUTE = 60000000000L;

        /// <summary>
        /// Builds one float list per dictionary entry, casting each double sample to float.
        /// Parameters are not returned, so a caller pairs the result with the dictionary's Keys;
        /// for a dictionary left unmodified, Keys and Values enumerate in the same order.
        /// </summary>
        private List<List<float>> GetParametersValuesFromNotSyncCollections(Dictionary<StandardMeasurementParameter, List<BaseDataValue<double>>> tenMinParamData)
        {
            var values = new List<List<float>>();
            // Each entry becomes exactly one column, so an empty sample list still adds an empty
            // inner list and keeps the column count equal to the key count.
            foreach (var valueBases in tenMinParamData.Values)
            {
                var paramVal = new List<float>();
                for (int i = 0; i < valueBases.Count; i++)
                {
                    paramVal.Add((float)valueBases[i].Value);
                }
                values.Add(paramVal);
            }
            return values;
        }

        /// <summary>
        /// Flattens synchronized samples into a parameter list and a parallel list of columns, one
        /// column per output parameter. Angle-like groups expand into a sine and a cosine parameter
        /// from GetSinCos. Negative and zero sequence groups also add an absolute-value parameter
        /// whose column holds the count of non-NaN samples. Any other group yields one column
        /// reduced with its own sync action. The count check at the end throws when the two lists
        /// disagree in length.
        /// </summary>
        private void GetParametersAndValuesFromSyncCollections(Dictionary<StandardMeasurementParameter, List<SyncValue>> historicalSyncData, out List<StandardMeasurementParameter> parmaters, out List<List<float>> values)
        {
            // Holds the negative and zero sequence keys already emitted, normalized to their
            // phase-angle group. A virtual-results key and its phase-angle twin therefore produce
            // one set of columns between them, using the parameter type's equality.
            HashSet<StandardMeasurementParameter> symmetricalCompenents = new HashSet<StandardMeasurementParameter>();
            // Output parameters are gathered in a set, so adding a parameter that is already
            // present does not grow it, while the value list grows on every Add.
            HashSet<StandardMeasurementParameter> temparemeters = new HashSet<StandardMeasurementParameter>();
            values = new List<List<float>>();

            foreach (var item in historicalSyncData)
            {
                if ((item.Key.Group == FENROBEX.Data.Measurements.Enums.Group.Morsetter_CMV) || (item.Key.Group == (FENROBEX.Data.Measurements.Enums.Group)ANALOG_16_FACTOR) ||
                    (item.Key.Group == FENROBEX.Data.Measurements.Enums.Group.SequenceValues) || (item.Key.Group == FENROBEX.Data.Measurements.Enums.Group.SymmetricalCompenentsAbsoluteValues) ||
                    (item.Key.Group == FENROBEX.Data.Measurements.Enums.Group.SymmetricalCompenentsAngles) || (item.Key.Group == FENROBEX.Data.Measurements.Enums.Group.Negative_Sequence_Symmetrical_Components_Virtual_Results) ||
                    (item.Key.Group == FENROBEX.Data.Measurements.Enums.Group.Zero_Sequence_Symmetrical_Components_Virtual_Results) || (item.Key.Group == FENROBEX.Data.Measurements.Enums.Group.Negative_Sequence_Symmetrical_Component_Phase_Angle) ||
                    (item.Key.Group == FENROBEX.Data.Measurements.Enums.Group.Zero_Sequence_Symmetrical_Component_Phase_Angle))
                {
                    StandardMeasurementParameter sinPrm, cosPrm;
                    StandardMeasurementParameter absoluteSimetCompPrm;
                    // Maps the angle-group key to the parameters that carry its sine and cosine,
                    // and to the absolute-value parameter used for sequence components.
                    FENROBEX.Data.Measurements.Utils.GetSinAndCosParametersForAngleParameter.GetSinCos(item.Key, out sinPrm, out cosPrm, out absoluteSimetCompPrm);

                    temparemeters.Add(sinPrm);
                    temparemeters.Add(cosPrm);
                    var sin = new List<float>();
                    var cos = new List<float>();
                    // Negative and zero sequence groups, whether phase angle or virtual results,
                    // take this path. They emit three columns (sine, cosine, count) the first time
                    // their normalized key is seen, and nothing afterwards.
                    if ((item.Key.Group == FENROBEX.Data.Measurements.Enums.Group.Negative_Sequence_Symmetrical_Component_Phase_Angle) || (item.Key.Group == FENROBEX.Data.Measurements.Enums.Group.Negative_Sequence_Symmetrical_Components_Virtual_Results) || (item.Key.Group == FENROBEX.Data.Measurements.Enums.Group.Zero_Sequence_Symmetrical_Component_Phase_Angle) || (item.Key.Group == FENROBEX.Data.Measurements.Enums.Group.Zero_Sequence_Symmetrical_Components_Virtual_Results))
                    {
                        // The key is cloned before its Group is changed, so the dictionary key
                        // itself is left untouched. Only the copy is rewritten to the phase-angle
                        // group for the duplicate test.
                        var k = item.Key.Clone() as StandardMeasurementParameter;
                        if (item.Key.Group == FENROBEX.Data.Measurements.Enums.Group.Negative_Sequence_Symmetrical_Components_Virtual_Results)
                        {
                            k.Group = FENROBEX.Data.Measurements.Enums.Group.Negative_Sequence_Symmetrical_Component_Phase_Angle;
                        }
                        if (item.Key.Group == FENROBEX.Data.Measurements.Enums.Group.Zero_Sequence_Symmetrical_Components_Virtual_Results)
                        {
                            k.Group = FENROBEX.Data.Measurements.Enums.Group.Zero_Sequence_Symmetrical_Component_Phase_Angle;
                        }

                        if (!symmetricalCompenents.Contains(k))
                        {
                            symmetricalCompenents.Add(k);
                            // The absolute parameter is added only together with its column,
                            // keeping three parameters matched to three columns for each emitted
                            // component.
                            temparemeters.Add(absoluteSimetCompPrm);

                            var absoluteValues = new List<float>();
                            for (int i = 0; i < item.Value.Count; i++)
                            {
                                var syncResultSin = item.Value[i].FinalValue(SyncAction.Sin);
                                var syncResultCos = item.Value[i].FinalValue(SyncAction.Cos);
                                var resSin = syncResultSin as BaseDataValue<double>;
                                // Only the sine result's status is checked; when it is OutOfRange,
                                // both sine and cosine become NaN, so the two columns stay the
                                // same length and aligned by index.
                                if (resSin.Status == DataValueStatus.OutOfRange)
                                {
                                    sin.Add(float.NaN);
                                    cos.Add(float.NaN);
                                }
                                else
                                {
                                    sin.Add((float)(resSin).Value);
                                    var resCos = syncResultCos as BaseDataValue<double>;
                                    cos.Add((float)(resCos).Value);
                                }

                                // The third column is not a sync result: it is the number of
                                // non-NaN values each SyncValue holds, stored as a float.
                                absoluteValues.Add(item.Value[i].NumOfValuesNotNAN);
                            }
                            values.Add(sin);
                            values.Add(cos);
                            values.Add(absoluteValues);
                        }
                    }
                    else
                    {
                        // The remaining angle groups (CMV, the analog factor group, sequence
                        // values and symmetrical component absolutes and angles) give two columns
                        // and two parameters, with no de-duplication across keys.
                        for (int i = 0; i < item.Value.Count; i++)
                        {
                            var syncResultSin = item.Value[i].FinalValue(SyncAction.Sin);
                            var syncResultCos = item.Value[i].FinalValue(SyncAction.Cos);
                            var resSin = syncResultSin as BaseDataValue<double>;
                            if (resSin.Status == DataValueStatus.OutOfRange)
                            {
                                sin.Add(float.NaN);
                                cos.Add(float.NaN);
                            }
                            else
                            {
                                sin.Add((float)(resSin).Value);
                                var resCos = syncResultCos as BaseDataValue<double>;
                                cos.Add((float)(resCos).Value);
                            }
                        }

                        values.Add(sin);
                        values.Add(cos);
                    }
                }
                else
                {
                    temparemeters.Add(item.Key);
                    var sin = new List<float>();
                    for (int i = 0; i < item.Value.Count; i++)
                    {
                        // The sync action comes from the parameter's own definition. Spot is
                        // replaced by Average, the same substitution CreateOrGetHistoricalSyncData
                        // makes when the SyncValues are created.
                        var action = FENROBEX.Data.Synchronize.SynchronizeUtils.InitSyncActionParameter(item.Key, true, true);
                        if (action == SyncAction.Spot)
                        {
                            action = SyncAction.Average;
                        }
                        var syncResult = item.Value[i].FinalValue(action) as BaseDataValue<double>;
                        // An OutOfRange result becomes NaN, so the column keeps one entry per
                        // sample index.
                        if (syncResult.Status == DataValueStatus.OutOfRange)
                        {
                            sin.Add(float.NaN);
                        }
                        else
                        {
                            sin.Add((float)(syncResult).Value);
                        }
                    }
                    values.Add(sin);
                }
            }

            // If two keys resolve to the same sine or cosine parameter, the set grows by fewer
            // than the columns added. The mismatch is caught here before parameters and values
            // could be paired wrongly.
            if (temparemeters.Count != values.Count)
            {
                throw new Exception("Parameters and values must be with the same size");
            }
            // The returned parameter list comes from the set's enumeration and is expected to line
            // up index by index with values.
            parmaters = temparemeters.ToList();
        }

        /// <summary>
        /// Returns the SyncValue list for a parameter, creating and registering it on first use
        /// with numOfPoints empty SyncValues. When the parameter already has a list, that list is
        /// returned as is; numOfPoints and the computed action then have no effect. The dictionary
        /// object is modified in place.
        /// </summary>
        private List<SyncValue> CreateOrGetHistoricalSyncData(ref Dictionary<StandardMeasurementParameter, List<SyncValue>> historicalSyncData, StandardMeasurementParameter parameter, int numOfPoints)
        {
            SyncAction action;
            // OMS_ADVANCED parameters are always reduced with Max; every other parameter takes its
            // configured action, with Spot turned into Average below.
            if (parameter.Group == FENROBEX.Data.Measurements.Enums.Group.OMS_ADVANCED)
            {
                action = FENROBEX.Data.Synchronize.SyncAction.Max;
            }
            else
            {
                action = FENROBEX.Data.Synchronize.SynchronizeUtils.InitSyncActionParameter(parameter, true, true);
            }
            if (action == SyncAction.Spot)
            {
                action = SyncAction.Average;
            }
            List<SyncValue> outPut;
            if (!historicalSyncData.TryGetValue(parameter, out outPut))
            {
                outPut = new List<SyncValue>();
                List<SyncAction> actionList = new List<SyncAction>();
                actionList.Add(action);
                // Each new SyncValue receives the one-element action list and the parameter's sync
                // interval in seconds.
                double interval = parameter.SyncInterval.TimeIntervalInSec;
                for (int i = 0; i < numOfPoints; i++)
                {
                    outPut.Add(new SyncValue(actionList, interval));
                }
                historicalSyncData.Add(parameter, outPut);
            }
            return outPut;
        }

        /// <summary>
        /// Builds math-processor data objects for the component over [startTime, endtime] for the
        /// given parameters. Every parameter must be a StandardMeasurementParameter, because Cast
        /// throws otherwise.
        /// </summary>
        private List<MathProcessorDataObject> GetDataObjectList(FENROBEXLocalComponent comp, long startTime, long endtime, Dictionary<StandardMeasurementParameter, bool> posibleNotToCalculateParameters, List<MeasurementParameterBase> parameters, bool getIOChannels, bool buildCyclesOnly)
        {
            List<MathProcessorDataObject> mathProcessorDataObjectList = null;
            try
            {
                var standardMeasurementParameters = parameters.Cast<StandardMeasurementParameter>().ToList();
                mathProcessorDataObjectList = FENROBEX.Server.MathProcessor.Utils.DataObjectBuilderUtils.BuildMathProcessorDataObjects(startTime, endtime, standardMeasurementParameters, comp, -1, false, getIOChannels, false, posibleNotToCalculateParameters,false,false,false,false);
            }
            catch
            {
                throw new Exception("no relevant data or configuration found in the DB");
            }
            return mathProcessorDataObjectList;
        }

        #region HistoricalCalc Funcs

        /// <summary>
        /// Writes historical values to the component. The loop copies parameters into a base-typed
        /// list because List&lt;T&gt; is invariant, and InsertHistoricalData takes
        /// List&lt;MeasurementParameterBase&gt;. The value lists and the start and end time lists
        /// are passed through unchanged.
        /// </summary>
        private static void InsertSummary1ToDB(FENROBEXLocalComponent comp, List<StandardMeasurementParameter> parameters, List<List<float>> historicalValues, List<long> historyStartTime, List<long> historyEndTime, bool calculateTime)
        {
            List<MeasurementParameterBase> genericParameters = new List<MeasurementParameterBase>();
            for (int i = 0; i < parameters.Count; i++)
            {
                genericParameters.Add(parameters[i]);
            }
            comp.InsertHistoricalData(genericParameters, historyStartTime, historyEndTime, historicalValues, calculateTime, false);
        }

        /// <summary>
        /// Rounds a tick time down to its 10-minute mark, dropping seconds, then moves back by
        /// MARGIN_TICKS_TO_EXTRACT_DATA_FROM_DB and clamps at zero. Example: 14:37:25 gives minute
        /// 37 / 10 * 10 = 30, so 14:30:00 minus the margin.
        /// </summary>
        private static long FindStartTimeRoundTo10(long startTime)
        {
            var startTimeSPandF = new TelroLor.PQZDateTime(startTime);
            int startTimeMinute = startTimeSPandF.Minute;

            int minute = startTimeMinute / 10 * 10;
            long result = new TelroLor.PQZDateTime(startTimeSPandF.Year, startTimeSPandF.Month, startTimeSPandF.Day, startTimeSPandF.Hour, minute, 0).TicksTelroLor;
            result -= MARGIN_TICKS_TO_EXTRACT_DATA_FROM_DB;
            if (result < 0)
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// startTimeList and endTimeList are parallel lists of ranges and must not be empty, since
        /// both paths read index 0. Expansion into minute slots happens only when
        /// CheckIfNeedToExpandTime finds a ten-minute, one-minute or DIP parameter. Otherwise the
        /// ranges are merged as given.
        /// </summary>
        private static List<StartEndTimeData> GetTimeGroups(List<long> startTimeList, List<long> endTimeList, List<MeasurementParameterBase> parameters)
        {
            if (CheckIfNeedToExpandTime(parameters))
            {
                return BuildTimeGroups(CreateExpendedTimeLists(startTimeList, endTimeList));
            }
            StartEndTimeDataList timeData = new StartEndTimeDataList(startTimeList, endTimeList);
            return BuildTimeGroups(timeData.List);
        }

        /// <summary>
        /// Merges consecutive entries into one group while three conditions hold: the next entry
        /// starts exactly where the group ends, the group spans less than one minute so far, and
        /// both share the same BuildCyclesOnly flag. Example with one flag:
        /// [0s,20s],[20s,40s],[40s,60s],[60s,80s]. The span reaches 60s after two merges, which is
        /// not under a minute, so [0s,60s] is emitted and [60s,80s] starts a new group. Entries a
        /// full minute long are never merged.
        /// </summary>
        private static List<StartEndTimeData> BuildTimeGroups(List<StartEndTimeData> startEndTimeDataList)
        {
            List<StartEndTimeData> newStartEndTimeDataList = new List<StartEndTimeData>();
            long start = startEndTimeDataList[0].StartTime;
            long end = startEndTimeDataList[0].EndTime;
            long diff = end - start;
            bool buildCyclesOnly = startEndTimeDataList[0].BuildCyclesOnly;
            for (int i = 1; i < startEndTimeDataList.Count; i++)
            {
                if ((startEndTimeDataList[i].StartTime == end) && (diff < PQZ_TICKS_PER_MINUTE) && (buildCyclesOnly == startEndTimeDataList[i].BuildCyclesOnly))
                {
                    end = startEndTimeDataList[i].EndTime;
                }
                else
                {
                    newStartEndTimeDataList.Add(new StartEndTimeData(start, end, buildCyclesOnly));
                    start = startEndTimeDataList[i].StartTime;
                    end = startEndTimeDataList[i].EndTime;
                    buildCyclesOnly = startEndTimeDataList[i].BuildCyclesOnly;
                }
                // The span is recomputed after every step, so the under-a-minute test always sees
                // the current group's length.
                diff = end - start;
            }
            // The last open group is emitted after the loop, so the result is never empty for a
            // non-empty input.
            newStartEndTimeDataList.Add(new StartEndTimeData(start, end, buildCyclesOnly));
            return newStartEndTimeDataList;
        }

        /// <summary>
        /// Expands the ranges into slots aligned to minute boundaries. The first range gets slots
        /// from its 10-minute mark (less margin) up to the minute containing its start, all flagged
        /// as cycles-only (true). One further minute flagged false follows them. After a gap, a
        /// later range gets the same treatment from its own 10-minute mark. Ranges that touch or
        /// overlap the previous one are copied as they are, flagged false.
        /// </summary>
        private static List<StartEndTimeData> CreateExpendedTimeLists(List<long> startTimeList, List<long> endTimeList)
        {
            StartEndTimeDataList startEndTimeDataList = new StartEndTimeDataList();
            long startGroupTime = FindStartTimeRoundTo10(startTimeList[0]);
            long startCurTime = startTimeList[0];
            long endCurTime = endTimeList[0];
            var startGroupTimeSPandF = new TelroLor.PQZDateTime(startGroupTime);
            var tempDateTimeSPandF = startGroupTimeSPandF.AddMinutes(1);
            // Adding a minute and zeroing the seconds gives the first minute boundary strictly
            // after startGroupTime. The first slot therefore runs from the margin-shifted start to
            // that boundary.
            var curTimeSPandF = new TelroLor.PQZDateTime(tempDateTimeSPandF.Year, tempDateTimeSPandF.Month, tempDateTimeSPandF.Day, tempDateTimeSPandF.Hour, tempDateTimeSPandF.Minute, 0);
            long curTime = curTimeSPandF.TicksTelroLor;
            startEndTimeDataList.Add(new StartEndTimeData(startGroupTime, curTime, true));
            startGroupTime = curTime;
            // Example with a zero margin and a start of 14:37:25: slots [14:30,14:31] through
            // [14:37,14:38] are added as true. The loop stops at 14:38, and the next lines add
            // [14:38,14:39] as false.
            while (curTime < startCurTime)
            {
                curTime += PQZ_TICKS_PER_MINUTE;
                startEndTimeDataList.Add(new StartEndTimeData(startGroupTime, curTime, true));
                startGroupTime = curTime;
            }
            curTime += PQZ_TICKS_PER_MINUTE;
            startEndTimeDataList.Add(new StartEndTimeData(startGroupTime, curTime, false));
            startGroupTime = curTime;
            // Only the first range's end is used by the first block; it is read as endCurTime for
            // the gap test against the next start.
            for (int i = 1; i < startTimeList.Count; i++)
            {
                // A strict test: a range starting exactly at the previous end counts as contiguous
                // and is copied as it is.
                if (startTimeList[i] > endCurTime)
                {
                    startGroupTime = FindStartTimeRoundTo10(startTimeList[i]);
                    startGroupTimeSPandF = new TelroLor.PQZDateTime(startGroupTime);
                    tempDateTimeSPandF = startGroupTimeSPandF.AddMinutes(1);
                    curTimeSPandF = new TelroLor.PQZDateTime(tempDateTimeSPandF.Year, tempDateTimeSPandF.Month, tempDateTimeSPandF.Day, tempDateTimeSPandF.Hour, tempDateTimeSPandF.Minute, 0);
                    curTime = curTimeSPandF.TicksTelroLor;
                    // Here the test is <= and each slot is added before advancing. For a start of
                    // 14:37:25 the true slots end with [14:36,14:37], and [14:37,14:38] is the
                    // slot flagged false.
                    while (curTime <= startTimeList[i])
                    {
                        startEndTimeDataList.Add(new StartEndTimeData(startGroupTime, curTime, true));
                        startGroupTime = curTime;
                        curTime += PQZ_TICKS_PER_MINUTE;
                    }
                    startEndTimeDataList.Add(new StartEndTimeData(startGroupTime, curTime, false));
                    startGroupTime = curTime;
                    curTime += PQZ_TICKS_PER_MINUTE;
                }
                else
                {
                    startEndTimeDataList.Add(new StartEndTimeData(startTimeList[i], endTimeList[i], false));
                }
                // The gap test always compares with the end of the range just read, whether or not
                // it was expanded.
                endCurTime = endTimeList[i];
            }
            return startEndTimeDataList.List;
        }

        /// <summary>
        /// Returns true when any parameter is ten-minute, one-minute or DIP based; the loop does
        /// not stop early. An empty list returns false.
        /// </summary>
        private static bool CheckIfNeedToExpandTime(List<MeasurementParameterBase> parameters)
        {
            bool needToExpandTime = false;
            foreach (var param in parameters)
            {
                if (param.CalcultionBase == FENROBEX.Data.Measurements.Enums.CalculationBase.TenMin)
                {
                    needToExpandTime = true;
                }
                else if ((param.CalcultionBase == FENROBEX.Data.Measurements.Enums.CalculationBase.OneMin) || (param.CalcultionBase == FENROBEX.Data.Measurements.Enums.CalculationBase.DIP))
                {
                    needToExpandTime = true;
                }
            }
            return needToExpandTime;
        }
        #endregion //HistoricalCalc Funcs

        #region configuration file parameters

        /// <summary>
        /// Fixed compliance resolution, used as the resolution key when looking up recalc records
        /// for compliance.
        /// </summary>
        public int GetComplianceResolution()
        {
            return 100;
        }

        /// <summary>
        /// Returns the shared event resolution constant, used as the key for event recalc records.
        /// </summary>
        public int GetEventDetectionResolution()
        {
            return FENROBEXHistoryCalcManager.RESOLUTION_OF_EVENTS;
        }

        /// <summary>
        /// Always group 1, which FindHistoricalCalcType maps to Calc.
        /// </summary>
        public byte GetRecalcRecordsGroupNumFromFile()
        {
            return 1;
        }

        #endregion // configuration file parameters

        /// <summary>
        /// Delegates entirely to the component, which removes all of its pending recalc records.
        /// </summary>
        public void ClearOldRecalculate(FENROBEXLocalComponent comp)
        {
            comp.RemoveAllNeedToRecalcRecords();
        }

        /// <summary>
        /// Decides whether a historical run may start and claims it by setting
        /// IsComponentCalcHistorical, so later calls return false while that flag stays set. The
        /// component must be started, not deleting data, not already calculating, historical
        /// processing enabled, and in the NeedToRecalc state. It must also have pending records, a
        /// Normal DB connection, and the service outside ServiceSync. If historical processing is
        /// disabled, the state is set to RecalcSuccsessfully instead.
        /// </summary>
        private bool IsComponentNeedsToCalcHistoricalData(FENROBEXLocalComponent comp)
        {
            if (comp.CompStatus == FENROBEX.Server.Components.ComponentStatus.Started)
            {
                if (!comp.IsInDeleteDataStatus)
                {
                    if (!comp.IsComponentCalcHistorical)
                    {
                        if (comp.IsComponentHistoricalProcessEnable)
                        {
                            if (comp.CalculationState == FENROBEX.Data.FileProcess.CalculationStateEnum.NeedToRecalc)
                            {
                                // -1 marks that the record count has not been read yet. It is read
                                // once, either in the file-processing checks or after them.
                                int numberOfRecordsInHistoriCalc = -1;
                                // The file-related waits apply only when file processing is
                                // enabled, historical work is not set to run alongside it, and the
                                // fast-push event end time has already passed.
                                if ((!comp.IsCalculateHistoricalWhileProcessinFiles) && (comp.IsComponentFileProcessEnable))
                                {
                                    if (comp.EndTimeForEventCalcFastPushMode < TelroLor.PQZDateTime.UtcNowTelroLor)
                                    {
                                        if (comp.IsComponentProcessingFile)
                                        {
                                            bool isCalcHistoricalWhileFetchExist;
                                            // Only whether this configuration is found picks the
                                            // branch. Without it, the run waits until binary files
                                            // fall far enough behind summaries. With it, the run
                                            // waits for the pending record count to settle.
                                            if (comp.TryGetLastConfiguration(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.CalculateHistoricalsWhileSupportingFilesAreExists, out isCalcHistoricalWhileFetchExist) == false)
                                            {
                                                if (!IsDifferenceBetweenBinaryAndSummaryEndTimeIsBigEnougth(comp))
                                                {
                                                    return false;
                                                }
                                            }
                                            else
                                            {
                                                numberOfRecordsInHistoriCalc = comp.GetNumberOfRecordsInHistoriCalc();

                                                if (!IsNeedToStartHistoricalCalcWhileFetchExist(comp, numberOfRecordsInHistoriCalc))
                                                {
                                                    return false;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // A component that is not physical skips the
                                            // incoming-files check and goes straight to the record
                                            // count.
                                            var physicalComponent = comp as FENROBEXPhysicalComponent;
                                            if (physicalComponent != null)
                                            {
                                                var filesInInIncoming = FENROBEXFileProcessManager.Instance.GetFilesInInIncoming(physicalComponent);
                                                if ((filesInInIncoming != null) && (filesInInIncoming.Length > 0))
                                                {
                                                    bool isCalcHistoricalWhileFetchExist;
                                                    if (comp.TryGetLastConfiguration(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.CalculateHistoricalsWhileSupportingFilesAreExists, out isCalcHistoricalWhileFetchExist) == false)
                                                    {
                                                        if (!IsDifferenceBetweenBinaryAndSummaryEndTimeIsBigEnougth(comp))
                                                        {
                                                            return false;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        numberOfRecordsInHistoriCalc = comp.GetNumberOfRecordsInHistoriCalc();
                                                        if (!IsNeedToStartHistoricalCalcWhileFetchExist(comp, numberOfRecordsInHistoriCalc))
                                                        {
                                                            return false;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                if (numberOfRecordsInHistoriCalc == -1)
                                {
                                    numberOfRecordsInHistoriCalc = comp.GetNumberOfRecordsInHistoriCalc();
                                }
                                // Zero pending records means nothing to calculate, and the claim
                                // flag is left unset.
                                if (numberOfRecordsInHistoriCalc != 0)
                                {
                                    if (comp.DAL.ConnectionStatus ==  FENROBEX.Data.Common.Statuses.DataBaseStatus.Normal)
                                    {
                                        if (_serviceStatus != FENROBEX.Service.FENROBEXServiceStatusEnum.ServiceSync)
                                        {
                                            comp.IsComponentCalcHistorical = true;
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            comp.CalculationState = FENROBEX.Data.FileProcess.CalculationStateEnum.RecalcSuccsessfully;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true only when both the last summary file end time and the last binary data file
        /// end time are configured, and the binary one plus two days is still earlier than the
        /// summary one. Example: binary ends at T, summary at T+49h gives true; at exactly T+48h it
        /// gives false.
        /// </summary>
        private bool IsDifferenceBetweenBinaryAndSummaryEndTimeIsBigEnougth(FENROBEXLocalComponent comp)
        {
            TelroLor.PQZTimeSpan maxTimeToLateFile = TelroLor.PQZTimeSpan.FromDays(2);
            FENROBEX.Data.Configurations.ConfigurationParameterAndValue configurationParameterAndValue;
            var configLastEndTimeSummaryFile = FENROBEX.Data.Configurations.StandardConfigurationMapping.Instance.GetParameterBase(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.LastEndTimeSummaryFile) as FENROBEX.Data.Configurations.StandardConfiguration;
            // The lookup result is not checked; a missing setting is detected by a null
            // ConfigurationValue. The same out variable is reused for the second lookup.
            comp.TryGetSpecialConfiguration(configLastEndTimeSummaryFile, Guid.Empty, out configurationParameterAndValue, 0, 0);
            if (configurationParameterAndValue.ConfigurationValue != null)
            {
                TelroLor.PQZDateTime lastEndTimeSummaryFile = (configurationParameterAndValue.ConfigurationValue as FENROBEX.Data.Common.Values.FENROBEXValue<TelroLor.PQZDateTime>).Value;

                var configLastEndTimeBinaryDataFile = FENROBEX.Data.Configurations.StandardConfigurationMapping.Instance.GetParameterBase(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.LastEndTimeBinaryDataFile) as FENROBEX.Data.Configurations.StandardConfiguration;
                comp.TryGetSpecialConfiguration(configLastEndTimeBinaryDataFile, Guid.Empty, out configurationParameterAndValue, 0, 0);
                if (configurationParameterAndValue.ConfigurationValue != null)
                {
                    TelroLor.PQZDateTime lastEndTimeBinaryDataFile = (configurationParameterAndValue.ConfigurationValue as FENROBEX.Data.Common.Values.FENROBEXValue<TelroLor.PQZDateTime>).Value;
                    if ((lastEndTimeBinaryDataFile + maxTimeToLateFile) < lastEndTimeSummaryFile)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Lets a run start at once when 400 or more records are pending. With fewer, the count
        /// must stay unchanged between calls for at least six minutes. Example: count changes to 50
        /// at t=0, giving false and a saved timestamp. At t=3 it is still 50, giving false. At t=7
        /// it is still 50, giving true and a refreshed timestamp. Any change of count restarts the
        /// wait.
        /// </summary>
        private bool IsNeedToStartHistoricalCalcWhileFetchExist(FENROBEXLocalComponent comp, int numberOfRecordsInHistoriCalc)
        {
            if (numberOfRecordsInHistoriCalc < 400)
            {
                if (comp.NumOfRecalcRecordsInLastCheck != numberOfRecordsInHistoriCalc)
                {
                    comp.LastTimeCheckForNumOfRecalcRecords = TelroLor.PQZDateTime.UtcNowTelroLor;
                    comp.NumOfRecalcRecordsInLastCheck = numberOfRecordsInHistoriCalc;
                    return false;
                }
                else if ((comp.LastTimeCheckForNumOfRecalcRecords + TelroLor.PQZTimeSpan.FromMinutes(6)) > TelroLor.PQZDateTime.UtcNowTelroLor)
                {
                    return false;
                }
                else
                {
                    comp.LastTimeCheckForNumOfRecalcRecords = TelroLor.PQZDateTime.UtcNowTelroLor;
                }
            }
            return true;
        }
        /// <summary>
        /// Seeds event and compliance calculation records for fetched data. Fetch uses the
        /// container's ranges with both record kinds requested. Refetch reads the time range stored
        /// in the pending event and compliance records and queries the overlapping summary ranges.
        /// Records are inserted for those ranges; the stored text is then rewritten without its
        /// time range, or the group's InCalc records are removed when nothing overlaps. Other calc
        /// types do nothing.
        /// </summary>
        private void InsertCalcEventAndComplianceRecordsInFetch(FENROBEXLocalComponent comp, ConfigSelectedForRecalc<string> configSelectedForRecalcPrms, CalcHistoricalSourceTypeEnum calcType, int recalcGroupNum, FENROBEX.Server.DataBase.Data.TimeRangeContainer timeRangeContainer)
        {
            switch (calcType)
            {
                case CalcHistoricalSourceTypeEnum.Fetch:
                    {
                        InsertRes2EventsAndComplianceCalcRecords(comp, configSelectedForRecalcPrms, timeRangeContainer.StartTimeList, timeRangeContainer.EndTimeList, calcType, true, true, false);
                    }
                    break;
                case CalcHistoricalSourceTypeEnum.Refetch:
                    {
                        var res2EventExistInRecalc = comp.IsExistsInRecalc(FENROBEXHistoryCalcManager.RESOLUTION_OF_EVENTS, recalcGroupNum);
                        var res2ComplianceExistInRecalc = comp.IsExistsInRecalc(GetComplianceResolution(), recalcGroupNum);
                        long startInListTicks = 0;
                        long endInListTicks = 0;
                        string confWithoutTimeRangeEvent = null;
                        string confWithoutTimeRangeCompliance = null;
                        if (res2EventExistInRecalc)
                        {
                            long startTimeInTicks;
                            long endTimeInTicks;
                            // A zero start tick means the stored configuration had no time range,
                            // so the range is ignored.
                            GetRefetchTimeRange(comp, recalcGroupNum, FENROBEXHistoryCalcManager.RESOLUTION_OF_EVENTS, out confWithoutTimeRangeEvent, out startTimeInTicks, out endTimeInTicks);
                            if (startTimeInTicks != 0)
                            {
                                startInListTicks = startTimeInTicks;
                                endInListTicks = endTimeInTicks;
                            }
                        }
                        if (res2ComplianceExistInRecalc)
                        {
                            long startTimeInTicks;
                            long endTimeInTicks;
                            // The compliance range is read after the event range, so when both
                            // exist the compliance range is the one used.
                            GetRefetchTimeRange(comp, recalcGroupNum, GetComplianceResolution(), out confWithoutTimeRangeCompliance, out startTimeInTicks, out endTimeInTicks);

                            if (startTimeInTicks != 0)
                            {
                                startInListTicks = startTimeInTicks;
                                endInListTicks = endTimeInTicks;
                            }
                        }
                        List<long> startTimeList = new List<long>();
                        List<long> endTimeList = new List<long>();
                        // An end of zero means neither record held a range. startTimeList then
                        // stays empty and the group's InCalc records are removed below.
                        if (endInListTicks != 0)
                        {
                            comp.GetSummaryOverlapedTimeRanges(startInListTicks, endInListTicks, true, out startTimeList, out endTimeList);
                            if ((startTimeList != null) && (startTimeList.Count > 0))
                            {
                                InsertRes2EventsAndComplianceCalcRecords(comp, configSelectedForRecalcPrms, startTimeList, endTimeList, calcType, res2EventExistInRecalc, res2ComplianceExistInRecalc, true);
                            }
                        }

                        // After the overlapping ranges have been inserted, the stored
                        // configuration is replaced by its text after the separator, so the same
                        // time range is not read a second time.
                        if ((startTimeList != null) && (startTimeList.Count > 0))
                        {
                            if (confWithoutTimeRangeEvent != null)
                            {
                                comp.UpdateRecordConf(recalcGroupNum, FENROBEXHistoryCalcManager.RESOLUTION_OF_EVENTS, confWithoutTimeRangeEvent);
                            }
                            if (confWithoutTimeRangeCompliance != null)
                            {
                                comp.UpdateRecordConf(recalcGroupNum, GetComplianceResolution(), confWithoutTimeRangeCompliance);
                            }
                        }
                        else
                        {
                            comp.RemoveRecalcRecords(-1, recalcGroupNum, FENROBEX.Server.DataBase.Data.CalcEnum.InCalc);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// The stored configuration text has the form start, time separator, end, configuration
        /// separator, then the rest. Only text after the first configuration separator is returned,
        /// and anything past a second one is dropped. Without the separator, all outputs stay zero
        /// or null. Non-numeric start or end text makes Int64.Parse throw.
        /// </summary>
        private static void GetRefetchTimeRange(FENROBEXLocalComponent comp, int recalcGroupNum, int resolution, out string confWithoutTimeRange, out long startTimeInTicks, out long endTimeInTicks)
        {
            startTimeInTicks = 0;
            endTimeInTicks = 0;
            confWithoutTimeRange = null;
            string[] confAndTimeRange = comp.GetConfiguratioForRecalcGroup(recalcGroupNum, resolution, FENROBEX.Server.DataBase.Data.CalcEnum.InCalc).Split(new string[] { comp.SeperatorBetweenTimeRangeAndConfForRefetch }, StringSplitOptions.None);
            if (confAndTimeRange.Length > 1)
            {
                confWithoutTimeRange = confAndTimeRange[1];
                string[] tStartTimr = confAndTimeRange[0].Split(new string[] { comp.TimeRangeSeperatorForRefetch }, StringSplitOptions.None);
                startTimeInTicks = Int64.Parse(tStartTimr[0]);
                endTimeInTicks = Int64.Parse(tStartTimr[1]);
            }
        }
        /// <summary>
        /// Group 1 is always Calc. When fetched data cannot exist, every other group is Recalc.
        /// Otherwise group 250 is Fetch and 251 is Refetch. Any other group is Refetch if it holds
        /// the refetch-ready resolution, or if its pending event configuration contains "-1"
        /// anywhere as a substring; if not, it is Recalc.
        /// </summary>
        private CalcHistoricalSourceTypeEnum FindHistoricalCalcType(FENROBEXLocalComponent comp, bool isHistoricalFetchDataMayExist, int recalcGroupNum)
        {
            if (!isHistoricalFetchDataMayExist)
            {
                if (recalcGroupNum == 1)
                {
                    return CalcHistoricalSourceTypeEnum.Calc;
                }
                else
                {
                    return CalcHistoricalSourceTypeEnum.Recalc;
                }
            }
            switch (recalcGroupNum)
            {
                case 1:
                    return CalcHistoricalSourceTypeEnum.Calc;
                case 250:
                    return CalcHistoricalSourceTypeEnum.Fetch;
                case 251:
                    return CalcHistoricalSourceTypeEnum.Refetch;
                default:
                    CalcHistoricalSourceTypeEnum calcHistoricalSourceTypeEnum;
                    if (!comp.IsResolutionExistsInGroup(RESOLUTION_OF_REFETCH_PRMS_READY_TO_HISTORICAL_CALC, recalcGroupNum))
                    {
                        string calcDependsOnRes2Event = comp.GetConfiguratioForRecalcGroup(recalcGroupNum, FENROBEXHistoryCalcManager.RESOLUTION_OF_EVENTS, FENROBEX.Server.DataBase.Data.CalcEnum.NeedToCalc);
                        if ((calcDependsOnRes2Event != null) && calcDependsOnRes2Event.Contains("-1"))
                        {
                            calcHistoricalSourceTypeEnum = CalcHistoricalSourceTypeEnum.Refetch;
                        }
                        else
                        {
                            calcHistoricalSourceTypeEnum = CalcHistoricalSourceTypeEnum.Recalc;
                        }
                    }
                    else
                    {
                        calcHistoricalSourceTypeEnum = CalcHistoricalSourceTypeEnum.Refetch;
                    }
                    return calcHistoricalSourceTypeEnum;
            }
        }

        /// <summary>
        /// Merges ordered ranges into bulks, bridging any gap of at most maxGapInMinutes. A larger
        /// gap ends the bulk at the previous end and opens a new bulk at the next start, except
        /// that a non-last range opens one only when its start lies before the following range's
        /// end. Example with a 5-minute limit: [0,10],[12,20],[40,50] gives [0,20],[40,50]. A
        /// container with one range or none is returned as the same object.
        /// </summary>
        public FENROBEX.Server.DataBase.Data.TimeRangeContainer SeperateToSequenceTimeRangeBulks(FENROBEX.Server.DataBase.Data.TimeRangeContainer timeRangeWithHolesContainer, int maxGapInMinutes)
        {
            FENROBEX.Server.DataBase.Data.TimeRangeContainer timeRangeContainer;
            if (timeRangeWithHolesContainer.StartTimeList.Count > 1)
            {
                timeRangeContainer = new FENROBEX.Server.DataBase.Data.TimeRangeContainer();
                timeRangeContainer.StartTimeList.Add(timeRangeWithHolesContainer.StartTimeList[0]);
                var maxGapInMinutesTpan = TelroLor.PQZTimeSpan.FromMinutes(maxGapInMinutes);

                for (int i = 1; i < timeRangeWithHolesContainer.StartTimeList.Count; i++)
                {
                    if ((timeRangeWithHolesContainer.EndTimeList[i - 1] + maxGapInMinutesTpan.TicksTelroLor )< timeRangeWithHolesContainer.StartTimeList[i])
                    {
                        if (i + 1 < timeRangeWithHolesContainer.StartTimeList.Count)
                        {
                            if (timeRangeWithHolesContainer.StartTimeList[i] < timeRangeWithHolesContainer.EndTimeList[i + 1])
                            {
                                timeRangeContainer.StartTimeList.Add(timeRangeWithHolesContainer.StartTimeList[i]);
                                timeRangeContainer.EndTimeList.Add(timeRangeWithHolesContainer.EndTimeList[i - 1]);
                            }
                        }
                        else
                        {
                            timeRangeContainer.StartTimeList.Add(timeRangeWithHolesContainer.StartTimeList[i]);
                            timeRangeContainer.EndTimeList.Add(timeRangeWithHolesContainer.EndTimeList[i - 1]);
                        }
                    }
                }
                // The last bulk always ends at the last input range's end, which keeps the start
                // and end lists the same length.
                timeRangeContainer.EndTimeList.Add(timeRangeWithHolesContainer.EndTimeList.Last());
            }
            else
            {
                timeRangeContainer = timeRangeWithHolesContainer;
            }
            return timeRangeContainer;
        }

        /// <summary>
        /// Reads only the first range. If it is longer than chunkTimeSpan, it is cut into
        /// chunk-length pieces from its start, and the remainder becomes a final piece of at most
        /// one chunk. Example: 0–25 min with 10-min chunks gives [0,10],[10,20],[20,25]; 0–20 gives
        /// [0,10],[10,20]. Otherwise the input container is returned unchanged.
        /// </summary>
        internal FENROBEX.Server.DataBase.Data.TimeRangeContainer SplitLargeTimeRange(FENROBEX.Server.DataBase.Data.TimeRangeContainer timeRangeContainer, TelroLor.PQZTimeSpan chunkTimeSpan)
        {
            var durationOfTimeRangeInTicks = timeRangeContainer.EndTimeList[0] - timeRangeContainer.StartTimeList[0];
            var durationOfTimeRangeInPQZtimeSpan = new TelroLor.PQZTimeSpan(durationOfTimeRangeInTicks);
            if (chunkTimeSpan < durationOfTimeRangeInPQZtimeSpan)
            {   // splitting here
                TelroLor.PQZDateTime startTimeSPandF = new TelroLor.PQZDateTime(timeRangeContainer.StartTimeList[0]);
                TelroLor.PQZDateTime endTimeSPandF = new TelroLor.PQZDateTime(timeRangeContainer.EndTimeList[0]);
                TelroLor.PQZDateTime lastPossibleStartTimeSPandF = endTimeSPandF - chunkTimeSpan;
                FENROBEX.Server.DataBase.Data.TimeRangeContainer newTimeRangeContainer = new FENROBEX.Server.DataBase.Data.TimeRangeContainer();
                var count = 0;
                // The loop stops once the start reaches the end minus one chunk, so the piece left
                // over is never longer than a chunk.
                while (startTimeSPandF < lastPossibleStartTimeSPandF)
                {
                    TelroLor.PQZDateTime newEndTimeSPandF = startTimeSPandF.Add(chunkTimeSpan);
                    newTimeRangeContainer.AddTimeRange(startTimeSPandF.TicksTelroLor, newEndTimeSPandF.TicksTelroLor);
                    startTimeSPandF = newEndTimeSPandF;
                    count++;
                }
                // A zero-length remainder is skipped, so a range that divides evenly ends with a
                // full-length piece.
                if ((endTimeSPandF - startTimeSPandF) != TelroLor.PQZTimeSpan.Zero)
                {
                    newTimeRangeContainer.AddTimeRange(startTimeSPandF.TicksTelroLor, endTimeSPandF.TicksTelroLor);
                }
                return newTimeRangeContainer;
            }
            else
            {
                return timeRangeContainer;
            }
        }
    }
}
