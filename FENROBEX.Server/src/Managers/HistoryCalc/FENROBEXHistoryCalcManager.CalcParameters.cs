/*
 * Recalculates a component's historical measurement parameters over a list of time ranges and
 * hands each range's results to a background database-insert task. The ranges are grouped by
 * GetTimeGroups. For each group the code builds 1-minute slot boundaries, fetches data objects,
 * runs each object through a MathProcessor and sorts the computed values by kind. PST, 10-minute
 * and sampled QAVG values go into per-parameter lists padded with NaN so they stay aligned with
 * growing slot lists. Waveform statistics and all other parameters are synchronized into the
 * 1-minute slots, with zero fill for harmonic time that was not covered. The group's state is then
 * copied for the insert task and cleared before the next group.
 */
#region using

using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.MathProcessor;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Server.MathProcessor;
using FENROBEX.Server.MathProcessor.ComputedSignals;
using FENROBEX.Server.MathProcessor.Utils;
using FENROBEX.Service;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Server.DataBase;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Scheduler;
using TelroLor;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.Synchronize;
using FENROBEX.CommonTask;
using System.Threading.Tasks;
using System.Diagnostics;
#endregion

namespace FENROBEX.Server.Managers.HistoryCalc
{
    public partial class FENROBEXHistoryCalcManager : FENROBEXService
    {
        /// <summary>
        /// Data flows through three stages: the parameters are sorted into cycle and non-cycle
        /// entries, each time group's data objects are calculated into group-level collections, and
        /// copies of those collections go to Task1MinCalc_ExecMain on the InsertHistoricalData
        /// scheduler. Returns early, with no further inserts started, when the component stops or
        /// historical processing cannot continue.
        /// </summary>
        private async Task CalcParameters(FENROBEXLocalComponent comp, ConfigSelectedForRecalc<string> configSelectedForRecalcPrms, List<MeasurementParameterBase> parameters, bool isCalcDigitalIO, List<long> startTimeList, List<long> endTimeList)
        {
            // Measures the whole call; it is stopped at the end, but its value is not read in this
            // method.
            Stopwatch calculateStopwatch = new Stopwatch();
            calculateStopwatch.Start();

            TaskScheduler taskScheduler = PQTaskScheduler.HistoricalDataMathProcessorCalculateInstance;

            // One MathProcessor instance serves every data object of every group in this call. Its
            // log output is routed to the component's math processor event writer.
            MathProcessor.MathProcessor mm = new MathProcessor.MathProcessor(taskScheduler, false, true);
            mm.Log += new MathProcessor.MathProcessor.LogHandler(comp.WriteMathProcessorEvents);

            {

                // Maps each parameter to true when it is calculated on a Cycle10Cycles base,
                // otherwise false. GetDataObjectList receives this map to decide which parameters
                // need cycle data. Duplicate parameters overwrite the same key.
                Dictionary<StandardMeasurementParameter, bool> parametersNeedCalcCycleList = new Dictionary<StandardMeasurementParameter, bool>();
                // The next four maps hold per-parameter value lists that are not synchronized to
                // 1-minute slots. They are filled during one group, copied for the insert task and
                // then cleared.
                Dictionary<StandardMeasurementParameter, List<BaseDataValue<double>>> tenMinParamData = new Dictionary<StandardMeasurementParameter, List<BaseDataValue<double>>>();
                Dictionary<StandardMeasurementParameter, List<BaseDataValue<double>>> pstParamData = new Dictionary<StandardMeasurementParameter, List<BaseDataValue<double>>>();
                Dictionary<StandardMeasurementParameter, List<BaseDataValue<double>>> sec3SampleParamData = new Dictionary<StandardMeasurementParameter, List<BaseDataValue<double>>>();
                Dictionary<StandardMeasurementParameter, List<BaseDataValue<double>>> sec10SampleParamData = new Dictionary<StandardMeasurementParameter, List<BaseDataValue<double>>>();
                List<MeasurementParameterBase> waveformParameters = new List<MeasurementParameterBase>();

                for (int i = 0; i < parameters.Count; i++)
                {
                    var param = parameters[i];
                    // ConvertParamBeforeCalc works on the local copy of the reference, so the
                    // parameters list entry itself is not replaced. Only the returned object is
                    // classified here.
                    ConvertParamBeforeCalc(ref param);

                    if (param.CalcultionBase == CalculationBase.Cycle10Cycles)
                    {
                        parametersNeedCalcCycleList[param as StandardMeasurementParameter] = true;

                    }
                    else
                    {
                        parametersNeedCalcCycleList[param as StandardMeasurementParameter] = false;
                    }
                }
                // Start time of the last data object of the previous group, used to drop the first
                // object of the next group when it was already calculated. It starts at 0, so the
                // first group drops nothing unless its first object starts at or before 0.
                long lastEndTimeOfPreviousGroup = 0;

                // Per-parameter 1-minute synchronized values for ordinary parameters, including
                // zero fill and IO summaries; waveform cycle statistics use the second map.
                Dictionary<StandardMeasurementParameter, List<SyncValue>> dicHistoricalSynchDataForInsert = new Dictionary<StandardMeasurementParameter, List<SyncValue>>();
                Dictionary<StandardMeasurementParameter, List<SyncValue>> dicHistoricalSynchDataForInsert_WaveCycStat = new Dictionary<StandardMeasurementParameter, List<SyncValue>>();
                // For harmonic, non-angle parameters, the sum of the durations of the data objects
                // in which the parameter appeared. It is filled only when a group has more than
                // one data object and is compared against the group total further down.
                Dictionary<StandardMeasurementParameter, long> parameterMsTotal = new Dictionary<StandardMeasurementParameter, long>();


                var groupsList = GetTimeGroups(startTimeList, endTimeList, parameters);

                // Splits the progress budget evenly over the groups and, further down, evenly over
                // each group's data objects. For example, a budget of 60 with 3 groups gives 20
                // per group, and 4 objects in a group add 5 each.
                double progressIncrement = PROGRESS_FOR_CALCULATE_RESULTION_1 / groupsList.Count;

                Stopwatch groupStopwatch = new Stopwatch();

                // Holds the insert task of the most recent group only; tasks of earlier groups are
                // not kept.
                Task insertDataToDBTask = null;
                for (int index = 0; index < groupsList.Count; index++)
                {

                    // Stopping the component ends the whole calculation between groups.
                    if (comp.CompStatus != FENROBEX.Server.Components.ComponentStatus.Started)
                    {
                        return;
                    }

                    StartEndTimeData currTimeRange = groupsList[index];
                    
                    // One minute in PQZ ticks. It is the slot width for the 1-minute
                    // synchronization and the zero fill below.
                    PQZTimeSpan minuteTimeSpan = new PQZTimeSpan(TelroLor.PQZTimeSpan.PQZTicksPerMinute);
                    long totalStartEndTimeDuration;

                    
                    // Builds consecutive 1-minute start and end lists covering the group's range.
                    // Their count sizes every synchronized value list of this group, and their
                    // first and last entries bound the record removal when no data is available.
                    List<long> orlginalGroup1MinFinalStartTimeList = SynchronizeUtils.BuildFinalTimeList(currTimeRange.StartTime, currTimeRange.EndTime, minuteTimeSpan, new SyncInterval(minuteTimeSpan.TotalSeconds), 0, false, out List<long> orlginalGroup1MinFinalEndTimeList, out totalStartEndTimeDuration, null);
                    // The next eight lists start empty and grow as values arrive. A slot is
                    // appended the first time a parameter of that kind is seen in a computed
                    // signal set.
                    List<long> group10MinFinalStartTimeList = new List<long>();
                    List<long> group10MinFinalEndTimeList = new List<long>();
                    List<long> pstGroupFinalStartTimeList = new List<long>();
                    List<long> pstGroupFinalEndTimeList = new List<long>();
                    List<long> group3SecSampleFinalStartTimeList = new List<long>();
                    List<long> group3SecSampleFinalEndTimeList = new List<long>();
                    List<long> group10SecSampleFinalStartTimeList = new List<long>();
                    List<long> group10SecSampleFinalEndTimeList = new List<long>();

                    // These IO lookup tables stay null for non-physical components and are passed
                    // on to CalculateSummariesIO.
                    Dictionary<uint, List<StandardMeasurementParameter>> statuses = null;
                    Dictionary<uint, List<StandardMeasurementParameter>> triggerTimes = null;
                    Dictionary<uint, List<StandardMeasurementParameter>> analogTriggerTimes = null;
                    Dictionary<uint, List<StandardMeasurementParameter>> analogTimes = null;
                    Dictionary<uint, List<StandardMeasurementParameter>> analogDataUnitIds = null;

                    Dictionary<uint, List<StandardMeasurementParameter>> analogParamDividesAndSummesIds = null;



                    if (comp is FENROBEXPhysicalComponent pqp)
                    {
                        // Builds the digital, relay and analog lookup tables for this group's
                        // range on a 1-minute interval. The relay status list it returns is not
                        // used here.
                        pqp.BuildDigitalRelayAndAnalogParameters(currTimeRange.StartTime, currTimeRange.EndTime, new SyncInterval(IntervalSynchronized.IS1MIN),
                            out triggerTimes, out analogTriggerTimes, out analogTimes, out analogDataUnitIds, out analogParamDividesAndSummesIds, out statuses, out List<uint> relayStatuses);
                    }

                    // Without frequency data in the range nothing is calculated. A
                    // build-cycles-only group is simply skipped, while a normal group has its
                    // calculation records for the range removed before the loop moves on.
                    if (!comp.CheckIfFrequencyExists(currTimeRange.StartTime, currTimeRange.EndTime))
                    {
                        if (currTimeRange.BuildCyclesOnly)
                            continue;
                        comp.RemoveMultipleRecordsForCalculation(currTimeRange.StartTime, currTimeRange.EndTime, 1, configSelectedForRecalcPrms.RecalcGroupNum, CalcEnum.InCalc);
                        continue;
                    }

                    List<StandardMeasurementParameter> standardMeasurementParametersForSync = new List<StandardMeasurementParameter>();

                    List<MathProcessorDataObject> dataObjectList = null;
                    try
                    {
                        // Fetches the math processor input objects for the group's range. Passing
                        // BuildCyclesOnly lets the data layer restrict the fetch to cycle
                        // building.
                        dataObjectList = this.GetDataObjectList(comp, currTimeRange.StartTime, currTimeRange.EndTime, parametersNeedCalcCycleList, parameters, true, currTimeRange.BuildCyclesOnly);

                        if (dataObjectList.Count > 0)
                        {
                            // Group ranges can share a boundary object. An object starting at or
                            // before the previous group's last object start was already
                            // calculated, so it is dropped here to avoid counting it twice.
                            if (dataObjectList[0].StartTime <= lastEndTimeOfPreviousGroup)
                            {
                                dataObjectList.RemoveAt(0);
                            }
                        }
                    }
                    catch
                    {
                        // A failure to fetch data raises a system event with code 120 and leaves
                        // dataObjectList null. The null check below then treats the group like one
                        // without data.
                        var messageFormat = "Fail to calculate historical data for the time period : start time : {0} end time : {1}";
                        var s1 = new PQZDateTime(currTimeRange.StartTime);
                        var s2 = new PQZDateTime(currTimeRange.EndTime);


                        var message = string.Format(messageFormat, s1.ToString(), s2.ToString());
                        FENROBEXEventManager.Instance.RaiseAndStoreEvent(new SystemEvent(comp.CompGuid, EventClass.HistoricalCalculation, PQZDateTime.UtcNowTelroLor, 120, message, "", "", "", EventStatusEnum.New));
                    }

                    // if error accured

                    if (dataObjectList == null || dataObjectList.Count == 0)
                    {
                        // Groups with no data objects, including ones whose fetch failed, follow
                        // the same rule as missing frequency: build-cycles-only groups are
                        // skipped, and others have their records removed across the full 1-minute
                        // span.
                        if (currTimeRange.BuildCyclesOnly)
                            continue;
                        comp.RemoveMultipleRecordsForCalculation(orlginalGroup1MinFinalStartTimeList.First(), orlginalGroup1MinFinalEndTimeList.Last(), 1, configSelectedForRecalcPrms.RecalcGroupNum, CalcEnum.InCalc);
                        continue;
                    }


                    // DoFlash is set only on the last data object of the last group in this call.
                    if (index == groupsList.Count - 1)
                    {
                        dataObjectList.Last().DoFlash = true;
                    }

                    // These two totals sum the durations of the data objects that contained no
                    // CycleSinglePhase, respectively no Cycle10Cycles, parameter. The zero fill
                    // adds them to the covered time of parameters on those bases.
                    long calculatedTotalForDeactivatedAsUnAvailableParameters = 0;
                    long calculatedTotalForCrashedParameters = 0;
                    // Sum of the durations, in seconds, of the objects calculated without error.
                    // It is passed to the insert task.
                    double totalGroupDurationInSec = 0;

                    var increment = progressIncrement / dataObjectList.Count;


                    // Times only the calculation part of the group. It is stopped before waiting
                    // for the database and reset after the insert task is started.
                    groupStopwatch.Start();
                    

                    // Each data object is calculated on its own. A failure skips only that object,
                    // so its duration and progress share are not counted.
                    for (int iDataObjectIndex = 0; iDataObjectIndex < dataObjectList.Count; iDataObjectIndex++)
                    {
                        if (comp.CompStatus != FENROBEX.Server.Components.ComponentStatus.Started)
                        {
                            return;
                        }
                        // Disabling historical processing or losing the database connection also
                        // ends the whole call, not just this group, and the final wait on the
                        // insert task is then skipped.
                        if (comp.IsComponentHistoricalProcessEnable == false)
                        {
                            return;
                        }
                        if (comp.DAL.ConnectionStatus != FENROBEX.Data.Common.Statuses.DataBaseStatus.Connected)
                        {
                            return;
                        }

                        // These two flags are set when any computed parameter of this object has a
                        // CycleSinglePhase or a Cycle10Cycles base. They decide whether the
                        // object's duration counts toward the two totals above.
                        bool isCrashedParameter = false;
                        
                        bool isdeactivedAsNotAvailableParameter = false;


                        var mathProcessorDataObj = dataObjectList[iDataObjectIndex];

                        try
                        {
                            // Item2 is a list of computed signal sets, each a dictionary keyed by
                            // parameter.
                            var computedSignalsList = (await mm.CalculateParametersAsync(mathProcessorDataObj)).Item2;



                            // The index i selects a computed signal set. In the PST branch the
                            // same index also selects that set's entry in the parameter's value
                            // list.
                            for (int i = 0; i < computedSignalsList.Count; i++)
                            {
                                // These flags are reset for each signal set. As a result only the
                                // first matching parameter in a set appends a new time slot, and
                                // the other parameters of the same set share it.
                                bool rmsValueEntered10Min = false;
                                bool pstValueEntered = false;
                                bool rmsValueEntered3SecSample = false;
                                bool rmsValueEntered10SecSample = false;

                                List<StandardMeasurementParameter> measurements = computedSignalsList[i].Keys.ToList();

                                foreach (var parameter in measurements.ToList())
                                {
                                    List<long> listTimes = null;
                                    List<long> listDurations = null;
                                    List<BaseValue> listValuesBase = null;

                                    List<long> waveformTimes = new List<long>();
                                    List<long> waveformDurations = new List<long>();
                                    List<WaveformCycleStatisticsMatrix> waveformValues = new List<WaveformCycleStatisticsMatrix>();

                                    // Phasor, symmetrical component and DC bias groups are read
                                    // with the phasor extractor, WAVE with the waveform statistics
                                    // extractor and everything else with the generic one. Each
                                    // extractor scans the whole computed signal list for this
                                    // parameter.
                                    if (parameter.Group == Group.Phasor
                                            || parameter.Group == Group.Phasor50
                                            || parameter.Group == Group.SymmetricalComponents
                                            || parameter.Group == Group.SymmetricalComponents50
                                            || parameter.Group == Group.M_DC_Bias)
                                    {
                                        GetDataAndTimeFromComputedSignalUtility.GetPhasorDataAndTimeList(computedSignalsList, parameter, out listTimes, out listDurations, out listValuesBase);

                                    }
                                    else if (parameter.Group == Group.WAVE)
                                    {
                                        GetDataAndTimeFromComputedSignalUtility.GetWaveCycleStatisticsData(computedSignalsList, parameter, out waveformTimes, out waveformDurations, out waveformValues);
                                    }
                                    else
                                    {
                                        GetDataAndTimeFromComputedSignalUtility.GetDataAndTimeList(computedSignalsList, parameter, out listTimes, out listDurations, out listValuesBase);
                                    }

                                    // Marks the whole data object, not just this parameter, so the
                                    // object's duration is excluded from the matching total.
                                    if (parameter.CalcultionBase == CalculationBase.CycleSinglePhase)
                                    {
                                        isdeactivedAsNotAvailableParameter = true;
                                    }
                                    else if (parameter.CalcultionBase == CalculationBase.Cycle10Cycles)
                                    {
                                        isCrashedParameter = true;
                                    }

                                    if (parameter.CalcultionBase == CalculationBase.PSTCalculation)
                                    {
                                        // The i < Count guard keeps listValuesBase[i] and
                                        // listTimes[i] in range when the parameter has fewer
                                        // values than there are signal sets.
                                        if (listValuesBase.Count > 0 && i < listValuesBase.Count)
                                        {
                                            // T_PST values go to the PST slots. Every other
                                            // PST-based parameter goes to the 10-minute slots, and
                                            // both kinds use a slot end of start plus ten minutes.
                                            if (parameter.Group == Group.T_PST)
                                            {
                                                if (!pstValueEntered)
                                                {
                                                    pstValueEntered = true;

                                                    pstGroupFinalStartTimeList.Add(listTimes[i]);
                                                    pstGroupFinalEndTimeList.Add(listTimes[i] + PQZTimeSpan.PQZTicksPerMinute * 10);                                             
                                                }
                                                // A parameter seen for the first time is padded with
                                                // invalid NaN values for the slots added before it.
                                                // Its list length then matches the slot list once
                                                // its own value is added.
                                                if (!pstParamData.TryGetValue(parameter, out var rmsList))
                                                {
                                                    rmsList = new List<BaseDataValue<double>>();

                                                    // Pads with one fewer than the slot count because
                                                    // the current value fills the last slot. For
                                                    // example, with 3 PST slots, 2 NaN entries are added
                                                    // and then the value.
                                                    for (int j = pstGroupFinalStartTimeList.Count - 1, j2 = 0; j2 < j; j2++)
                                                    {
                                                        rmsList.Add(new BaseDataValue<double>(double.NaN, FENROBEXType.REAL8, FENROBEX.Data.Common.Values.DataValueStatus.Invalid));
                                                    }

                                                    pstParamData.Add(parameter, rmsList);
                                                }

                                                rmsList.Add(listValuesBase[i] as BaseDataValue<double>);
                                            }
                                            else
                                            {

                                                // Same slot and padding scheme as the PST branch,
                                                // applied to the 10-minute lists.
                                                if (!rmsValueEntered10Min)
                                                {
                                                    rmsValueEntered10Min = true;

                                                    group10MinFinalStartTimeList.Add(listTimes[i]);
                                                    group10MinFinalEndTimeList.Add(listTimes[i] + PQZTimeSpan.PQZTicksPerMinute * 10);
                                                }
                                                if (!tenMinParamData.TryGetValue(parameter, out var rmsList))
                                                {
                                                    rmsList = new List<BaseDataValue<double>>();

                                                    for (int j = group10MinFinalStartTimeList.Count - 1, j2 = 0; j2 < j; j2++)
                                                    {
                                                        rmsList.Add(new BaseDataValue<double>(double.NaN, FENROBEXType.REAL8, FENROBEX.Data.Common.Values.DataValueStatus.Invalid));
                                                    }

                                                    tenMinParamData.Add(parameter, rmsList);
                                                }

                                                rmsList.Add(listValuesBase[i] as BaseDataValue<double>);
                                            }
                                        }
                                    }
                                    else if (parameter.Group == Group.WAVE)
                                    {

                                        // Gets or creates this parameter's list in the waveform
                                        // statistics map, sized to the number of 1-minute slots in
                                        // the group.
                                        var listValues = this.CreateOrGetHistoricalSyncData(ref dicHistoricalSynchDataForInsert_WaveCycStat, parameter, orlginalGroup1MinFinalStartTimeList.Count);

                                        listValuesBase = new List<BaseValue>();


                                        // Each waveform statistics matrix becomes a float list
                                        // value. A matrix that converts to null is stored as an
                                        // empty list with Invalid status, so each waveform time
                                        // keeps a matching value.
                                        for (int j = 0; j < waveformTimes.Count; j++)
                                        {
                                            var listContainer = waveformValues[j].ConvertToListFormat();
                                            if (listContainer == null)
                                                listValuesBase.Add(new BaseDataValue<ListValuesContainer<float>>(new ListValuesContainer<float>(new List<float>()), FENROBEXType.VREAL4, FENROBEX.Data.Common.Values.DataValueStatus.Invalid));
                                            else
                                                listValuesBase.Add(new BaseDataValue<ListValuesContainer<float>>(new ListValuesContainer<float>(listContainer), FENROBEXType.VREAL4, FENROBEX.Data.Common.Values.DataValueStatus.NotFlagged));
                                        }
                                        bool syncResult = false;
                                        // Places the waveform values into the 1-minute slots. The
                                        // sync result flag is not checked.
                                        SynchronizeUtils.SyncData(listValuesBase, waveformTimes, waveformDurations, new PQZTimeSpan(PQZTimeSpan.PQZTicksPerMinute), orlginalGroup1MinFinalStartTimeList, ref listValues, out syncResult);

                                    }
                                    else if (parameter.Quantity == QuantityEnum.QAVG)
                                    {
                                        // QAVG parameters keep their sampled resolution instead of
                                        // being synchronized to minutes. SyncIntervalSec values go
                                        // to the group3SecSample lists, and every other interval
                                        // goes to the group10SecSample lists.
                                        if (listValuesBase.Count > 0)
                                        {
                                            if ((parameter as StandardMeasurementParameter).SyncInterval.SyncIntervalEnum == IntervalSynchronized.SyncIntervalSec)
                                            {
                                                if (!rmsValueEntered3SecSample)
                                                {
                                                    rmsValueEntered3SecSample = true;
                                                    // The first QAVG parameter in a signal set appends
                                                    // all of that set's times and durations as new
                                                    // slots. Later parameters in the same set reuse
                                                    // them.
                                                    group3SecSampleFinalStartTimeList.AddRange(listTimes);
                                                    group3SecSampleFinalEndTimeList.AddRange(listDurations);
                                                }
                                                if (!sec3SampleParamData.TryGetValue(parameter, out var rmsList))
                                                {
                                                    rmsList = new List<BaseDataValue<double>>();

                                                    // Pads with the number of slots added before this
                                                    // set. For example, 6 earlier slots plus 3 new ones
                                                    // give 9 in total, so 6 NaN entries are added, then
                                                    // the 3 values.
                                                    for (int j = group3SecSampleFinalStartTimeList.Count - listTimes.Count, j2 = 0; j2 < j; j2++)
                                                    {
                                                        rmsList.Add(new BaseDataValue<double>(double.NaN, FENROBEXType.REAL8, FENROBEX.Data.Common.Values.DataValueStatus.Invalid));
                                                    }

                                                    sec3SampleParamData.Add(parameter, rmsList);
                                                }

                                                // The Cast throws if a value is not a BaseDataValue
                                                // of double. The exception is then handled by the
                                                // per-object catch, which skips the object.
                                                rmsList.AddRange(listValuesBase.Cast<BaseDataValue<double>>());
                                            }
                                            else
                                            {
                                                if (!rmsValueEntered10SecSample)
                                                {
                                                    rmsValueEntered10SecSample = true;
                                                    group10SecSampleFinalStartTimeList.AddRange(listTimes);
                                                    group10SecSampleFinalEndTimeList.AddRange(listDurations);
                                                }

                                                if (!sec10SampleParamData.TryGetValue(parameter, out var rmsList))
                                                {
                                                    rmsList = new List<BaseDataValue<double>>();

                                                    // Same padding rule as the group3SecSample lists,
                                                    // applied to the group10SecSample slot lists.
                                                    for (int j = group10SecSampleFinalStartTimeList.Count - listTimes.Count, j2 = 0; j2 < j; j2++)
                                                    {
                                                        rmsList.Add(new BaseDataValue<double>(double.NaN, FENROBEXType.REAL8, FENROBEX.Data.Common.Values.DataValueStatus.Invalid));
                                                    }

                                                    sec10SampleParamData.Add(parameter, rmsList);
                                                }

                                                rmsList.AddRange(listValuesBase.Cast<BaseDataValue<double>>());
                                            }
                                        }
                                    }

                                    else                                
                                    {
                                        // Every remaining parameter is synchronized into the
                                        // group's 1-minute slots, using both start and end slot
                                        // bounds so values overlapping a slot boundary are
                                        // handled.
                                        var listValues = this.CreateOrGetHistoricalSyncData(ref dicHistoricalSynchDataForInsert, parameter, orlginalGroup1MinFinalStartTimeList.Count);

                                        bool syncResult = false;
                                        SynchronizeUtils.SyncDataOverlapCase(listValuesBase, listTimes, listDurations, new PQZTimeSpan(PQZTimeSpan.PQZTicksPerMinute), orlginalGroup1MinFinalStartTimeList, orlginalGroup1MinFinalEndTimeList, ref listValues, out syncResult);
                                        // For harmonic, non-angle parameters in groups with more
                                        // than one object, the object's duration is added each
                                        // time the parameter appears as a key. The total is later
                                        // compared with the group total to find uncovered time.
                                        if (dataObjectList.Count > 1 && (parameter as StandardMeasurementParameter).IsHarmonicParameter && !IsGroupTypeUtil.IsAngleParameter(parameter.Group))
                                        {
                                            if (parameterMsTotal.ContainsKey(parameter))
                                            {
                                                parameterMsTotal[parameter] += mathProcessorDataObj.Duration.TicksTelroLor;
                                            }
                                            else
                                            {
                                                parameterMsTotal[parameter] = mathProcessorDataObj.Duration.TicksTelroLor;
                                            }
                                        }
                                    }
                                }
                            }

                            // IO summaries for physical components are computed once per data
                            // object and written into the same 1-minute map as the ordinary
                            // parameters.
                            if (comp is FENROBEXPhysicalComponent physicalComponent)
                                CalculateSummariesIO(physicalComponent, ref dicHistoricalSynchDataForInsert, orlginalGroup1MinFinalStartTimeList, orlginalGroup1MinFinalEndTimeList, triggerTimes, analogTriggerTimes, analogTimes, analogDataUnitIds, analogParamDividesAndSummesIds, statuses, dataObjectList, iDataObjectIndex, mathProcessorDataObj, isCalcDigitalIO);
                        }
                        catch (Exception ex)
                        {
                            WriteMessageLog(ex.ToString(), EventLogEntryType.Error);
                            var messageFormat = "Fail to calculate historical data for the time period : start time : {0} end time : {1}";
                            var message = string.Format(messageFormat, new PQZDateTime(currTimeRange.StartTime).ToString(), new PQZDateTime(currTimeRange.EndTime).ToString());
                            FENROBEXEventManager.Instance.RaiseAndStoreEvent(new SystemEvent(comp.CompGuid, EventClass.HistoricalCalculation, PQZDateTime.UtcNowTelroLor, 120, message, "", "", "", EventStatusEnum.New));
                            // The failed object adds nothing to the duration totals or progress,
                            // and the loop moves on to the next object.
                            continue;
                        }


                        // This point is reached only by objects calculated without an exception.
                        totalGroupDurationInSec += mathProcessorDataObj.Duration.TotalSeconds;


                        comp.CalculateHistoricalDataProgress += (float)increment;
                        // The object's duration counts toward a total only when no parameter of
                        // the matching base was computed in it.
                        if (isdeactivedAsNotAvailableParameter == false)
                        {
                            calculatedTotalForDeactivatedAsUnAvailableParameters += mathProcessorDataObj.Duration.TicksTelroLor;
                        }
                        if (isCrashedParameter == false)
                        {
                            calculatedTotalForCrashedParameters += mathProcessorDataObj.Duration.TicksTelroLor;
                        }
                    }

                    // Stores the last object's start, not its end. The next group compares its
                    // first object's start against this value.
                    lastEndTimeOfPreviousGroup = dataObjectList.Last().StartTime;


                    // Zero fill is applied only to groups with more than one data object, matching
                    // the condition under which parameterMsTotal is filled.
                    if (dataObjectList.Count > 1)
                    {
                        // The full time covered by the group's data objects, including objects
                        // whose calculation failed.
                        var totalMS = dataObjectList.Sum(objData => objData.Duration.TicksTelroLor);

                        List<BaseValue> valuesBase = new List<BaseValue>();
                        valuesBase.Add(new BaseDataValue<double>(0.0, FENROBEXType.REAL8, FENROBEX.Data.Common.Values.DataValueStatus.NotFlagged));
                        List<long> timesList = new List<long>();
                        timesList.Add(orlginalGroup1MinFinalStartTimeList.First());
                        // add zeros for longOp
                        foreach (var param in parameterMsTotal)
                        {
                            var ms = param.Value;

                            // Cycle10Cycles and CycleSinglePhase parameters are also credited with
                            // the duration of objects that contained no parameter of their base.
                            // That time is therefore not zero-filled.
                            if (param.Key.CalcultionBase == CalculationBase.Cycle10Cycles)
                            {
                                ms += calculatedTotalForCrashedParameters;
                            }
                            else if (param.Key.CalcultionBase == CalculationBase.CycleSinglePhase)
                            {
                                ms += calculatedTotalForDeactivatedAsUnAvailableParameters;
                            }

                            // The uncovered time. For example, 3 objects of 200 ticks give a total
                            // of 600; a parameter present in 2 of them has 400, so 200 ticks
                            // remain, and one 0.0 value spanning from the first minute's start to
                            // start plus 200 is synchronized into its slots.
                            var totalcalc = totalMS - ms;

                            // Parameters covered for the whole group, or counted beyond it, get no
                            // fill.
                            if (totalcalc > 0)
                            {
                                List<long> totalMSList = new List<long>();
                                totalMSList.Add(timesList.First() + totalcalc);
                                var syncData = CreateOrGetHistoricalSyncData(ref dicHistoricalSynchDataForInsert, param.Key, orlginalGroup1MinFinalStartTimeList.Count);
                                bool syncResult = false;
                                SynchronizeUtils.SyncDataOverlapCase(valuesBase, timesList, totalMSList, minuteTimeSpan, orlginalGroup1MinFinalStartTimeList, orlginalGroup1MinFinalEndTimeList, ref syncData, out syncResult);
                            }
                        }

                    }
     
                    // Group and calculation-base remapping happens after all syncing and zero fill
                    // for this group. The lookups above therefore saw the original values, and the
                    // changes are made on the key objects themselves.
                    foreach (var data in dicHistoricalSynchDataForInsert)
                    {
                        if (data.Key is StandardMeasurementParameter param)
                        {
                            if (param.Group == Group.Open_Inverter) 
                            {
                                param.Group = Group.Open_WRMS_Fundamental;
                            }
                            else if (param.Group == Group.Open_Angle) 
                            {
                                param.Group = Group.Open_THD_Fundamental; 
                            }
                            else if (param.Group == Group.Flux_Angle)
                            {
                                param.Group = Group.Flux_THD_Fundamental;
                            }
                            else if (param.Group == Group.Voltage_Negative_Flicker_Inverter && param.CalcultionBase == CalculationBase.Sec1_10Cycl)
                            {
                                param.CalcultionBase = CalculationBase.Cycle10Cycles;
                            }
                            else if (param.Group == Group.VoltageControlled)
                            {
                                param.CalcultionBase = CalculationBase.Sec1_10Cycl;
                            }
                        }

                    }
                    // Ten-minute and flicker parameters are marked as QAVG before they are
                    // inserted. This changes the shared parameter objects too.
                    foreach (var param in tenMinParamData)
                    {
                        param.Key.Quantity = QuantityEnum.QAVG;
                    }
                    foreach (var param in pstParamData)
                    {
                        param.Key.Quantity = QuantityEnum.QAVG;
                    }

                    // Stopped before waiting for the database so the reported calculation time
                    // excludes that wait.
                    groupStopwatch.Stop();

                    // Waits, polling the component's reset event every 2 seconds at most, until no
                    // insert is flagged for the component. The flag is then set before starting
                    // this group's task, and this method does not clear it.
                    while (comp.IsInsertingDataToDB)
                    {
                        comp.InsertDBResetEvent.Wait(2000);
                    }


                    comp.IsInsertingDataToDB = true;

                    // The insert task gets its own dictionaries and lists because the group-level
                    // collections are cleared right after the task is started and refilled by the
                    // next group while the task may still be running.
                    var taskTenMinParamData = new Dictionary<StandardMeasurementParameter, List<BaseDataValue<double>>>();
                    CopyNotSyncParametersDataForUpdateDataTask(tenMinParamData, ref taskTenMinParamData);
                    var taskPstParamData = new Dictionary<StandardMeasurementParameter, List<BaseDataValue<double>>>();
                    CopyNotSyncParametersDataForUpdateDataTask(pstParamData, ref taskPstParamData);
                    var task3SecSampleParamData = new Dictionary<StandardMeasurementParameter, List<BaseDataValue<double>>>();
                    CopyNotSyncParametersDataForUpdateDataTask(sec3SampleParamData, ref task3SecSampleParamData);
                    var task10SecSampleParamData = new Dictionary<StandardMeasurementParameter, List<BaseDataValue<double>>>();
                    CopyNotSyncParametersDataForUpdateDataTask(sec10SampleParamData, ref task10SecSampleParamData);


                    Dictionary<StandardMeasurementParameter, List<SyncValue>> taskHistoricalSyncData = new Dictionary<StandardMeasurementParameter, List<SyncValue>>();
                    CopySyncParametersDataForUpdateDataTask(dicHistoricalSynchDataForInsert, ref taskHistoricalSyncData);
                    Dictionary<StandardMeasurementParameter, List<SyncValue>> taskHistoricalSyncData_WaveCycStat = new Dictionary<StandardMeasurementParameter, List<SyncValue>>();
                    CopySyncParametersDataForUpdateDataTask(dicHistoricalSynchDataForInsert_WaveCycStat, ref taskHistoricalSyncData_WaveCycStat);
                    StartEndTimeData taskCurrGroupStartEndTime = new StartEndTimeData(currTimeRange.StartTime, currTimeRange.EndTime, currTimeRange.BuildCyclesOnly);
                    // The time lists are copied into new lists for the same reason.
                    List<long> taskGroup1MinFinalStartTimeList = new List<long>(orlginalGroup1MinFinalStartTimeList);
                    List<long> taskGroup1MinFinalEndTimeList = new List<long>(orlginalGroup1MinFinalEndTimeList);
                    List<long> taskGroup10MinFinalStartTimeList = new List<long>(group10MinFinalStartTimeList);
                    List<long> taskGroup10MinFinalEndTimeList = new List<long>(group10MinFinalEndTimeList);
                    List<long> taskPstGroupFinalStartTimeList = new List<long>(pstGroupFinalStartTimeList);
                    List<long> taskPstGroupFinalEndTimeList = new List<long>(pstGroupFinalEndTimeList);
                    List<long> taskGroup3SecSampleFinalStartTimeList = new List<long>(group3SecSampleFinalStartTimeList);
                    List<long> taskGroup3SecSampleFinalEndTimeList = new List<long>(group3SecSampleFinalEndTimeList);
                    List<long> taskGroup10SecSampleFinalStartTimeList = new List<long>(group10SecSampleFinalStartTimeList);
                    List<long> taskGroup10SecSampleFinalEndTimeList = new List<long>(group10SecSampleFinalEndTimeList);

                    // Captured before the stopwatch is reset so the task logs this group's
                    // calculation time.
                    var totalCalulationsDurationSec = groupStopwatch.Elapsed.TotalSeconds;
                    // The insert runs on the InsertHistoricalData scheduler while the loop
                    // continues with the next group's calculation. Errors are logged and rethrown
                    // inside the task.
                    insertDataToDBTask = new TaskFactory(PQTaskScheduler.InsertHistoricalData).StartNew(async () =>
                    {
                        try
                        {
                            Stopwatch insertTaskStopwatch = new Stopwatch();
                            insertTaskStopwatch.Start();
                            await Task1MinCalc_ExecMain(comp,
                                taskCurrGroupStartEndTime,
                                taskHistoricalSyncData,
                                taskGroup1MinFinalStartTimeList,
                                taskGroup1MinFinalEndTimeList,
                                taskTenMinParamData,
                                taskGroup10MinFinalStartTimeList,
                                taskGroup10MinFinalEndTimeList,
                                taskPstParamData,
                                taskPstGroupFinalStartTimeList,
                                taskPstGroupFinalEndTimeList,
                                taskHistoricalSyncData_WaveCycStat,
                                task3SecSampleParamData,
                                taskGroup3SecSampleFinalStartTimeList,
                                taskGroup3SecSampleFinalEndTimeList,
                                task10SecSampleParamData,
                                taskGroup10SecSampleFinalStartTimeList,
                                taskGroup10SecSampleFinalEndTimeList,
                                totalCalulationsDurationSec,
                                totalGroupDurationInSec,
                                configSelectedForRecalcPrms);

                            // After the insert completes, the calculation time and the insert
                            // task's own duration are written to the message log.
                            WriteMessageLog("DAL", EventLogEntryType.Information);
                            var totalCalulationsDurationSpan = TimeSpan.FromSeconds(totalCalulationsDurationSec);
                            WriteMessageLog("Total Calulations Duration = " + totalCalulationsDurationSpan.ToString(), EventLogEntryType.Information);
                            insertTaskStopwatch.Stop();
                            var totalInsertTaskDurationSpan = insertTaskStopwatch.Elapsed;
                            WriteMessageLog("Total insert task Duration = " + totalInsertTaskDurationSpan.ToString(), EventLogEntryType.Information);
                        }
                        catch (Exception ex)
                        {
                            WriteMessageLog(ex.ToString(), EventLogEntryType.Error);
                            throw ex;
                        }

                    });

                    // Resets all per-group accumulators so the next group starts empty. Entries
                    // are cleared, not reallocated, which is why the task needed its own copies.
                    groupStopwatch.Reset();
                    dicHistoricalSynchDataForInsert.Clear();
                    dicHistoricalSynchDataForInsert_WaveCycStat.Clear();

                    tenMinParamData.Clear();
                    pstParamData.Clear();
                    sec3SampleParamData.Clear();
                    sec10SampleParamData.Clear();
                    parameterMsTotal.Clear();

                }
                // Only the last group's insert task is waited for here, before the method
                // finishes.
                if (insertDataToDBTask != null && insertDataToDBTask.IsCompleted == false)
                {
                    insertDataToDBTask.Wait();
                }

                calculateStopwatch.Stop();
            }       
        }
    }
}
