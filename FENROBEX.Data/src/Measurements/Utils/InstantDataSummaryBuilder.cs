/*
 * Turns a stream of per-parameter float samples into summaries for several synchronized intervals
 * at once. Init registers the parameters: SummaryData files each one under its interval in a
 * ParametersSummaryData, which holds one SyncValue per parameter key along with the sync actions
 * to compute, and the builder records a last interval start for each interval. On each AddSample
 * call the builder first checks, for every interval, whether the timestamp has moved into a new
 * interval. If it has, the finished summaries are drained and returned with their start and end
 * times, and only then are the new samples fed in, so each sample lands in the interval of its own
 * timestamp. Init must precede sampling, and Clear empties everything until Init is called again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Synchronize;
using TelroLor;

namespace FENROBEX.Data.Measurements.Utils
{
   public  class InstantDataSummaryBuilder
    {
        private SummaryData _summaryData;
        
        /// <summary>
        /// Last interval start seen for each interval, in the tick unit of
        /// PQZTimeSpan.TicksTelroLor; long.MinValue means no sample has arrived yet, so the first
        /// sample only records its start and emits nothing.
        /// </summary>
        private Dictionary<SyncInterval, long> _syncIntervalToSyncStartTime;

        private object _lock;

        /// <summary>
        /// Gap cap: a jump spanning more than this many intervals, or a jump backwards, is reported
        /// as a single entry for the previous interval instead of one entry per skipped interval.
        /// </summary>
        private int MAX_POINTS_TO_RETURN = 200;

        public InstantDataSummaryBuilder()
        {
            _summaryData = new SummaryData();
   
            _syncIntervalToSyncStartTime = new Dictionary<SyncInterval, long>();
            _lock = new object();
           
        }

       /// <summary>
       /// Clears interval tracking and all summary state; nothing is produced until Init runs
       /// again, because AddSample iterates only the tracked intervals.
       /// </summary>
       public void Clear()
       {
           _syncIntervalToSyncStartTime.Clear();
           _summaryData.Clear();
        }

        /// <summary>
        /// Can be called again with a new full parameter set: new intervals start with the
        /// long.MinValue marker, intervals already tracked keep their last start, and intervals
        /// absent from the new set are dropped.
        /// </summary>
        public void Init(HashSet<MeasurementParameterBase> parameters, bool isAvgAngleSupported = true, bool isInputQunatityAlwaysSample = true)
        {
            var syncIntervals = _summaryData.Init(parameters, isAvgAngleSupported, isInputQunatityAlwaysSample);
            foreach (var syncInterval in syncIntervals)
            {
                if (!_syncIntervalToSyncStartTime.ContainsKey(syncInterval))
                {
                    _syncIntervalToSyncStartTime[syncInterval] = long.MinValue;
                }
            }

            // Removals are collected first because a Dictionary cannot be modified while its keys
            // are being enumerated.
            var removeSyncIntervalList = new List<SyncInterval>();
            foreach (var syncInterval in _syncIntervalToSyncStartTime.Keys)
            {
                if (!syncIntervals.Contains(syncInterval))
                {
                    removeSyncIntervalList.Add(syncInterval);
                }
            }

            foreach (var syncInterval in removeSyncIntervalList)
            {
                _syncIntervalToSyncStartTime.Remove(syncInterval);
            }
        }

        /// <summary>
        /// Works like AddSample, except that when several intervals have elapsed it returns only
        /// the first and the last of them, so a long gap costs at most two entries.
        /// </summary>
        public void AddSampleZip(Dictionary<MeasurementParameterBase, float> paramToSampleCollection, long timestamp, out List<Dictionary<MeasurementParameterBase, BaseValue>> paramToValueList, out List<Tuple<long, long>> startEndTimeList)
        {
            paramToValueList = new List<Dictionary<MeasurementParameterBase, BaseValue>>();
            startEndTimeList = new List<Tuple<long, long>>();
            // The keys are copied with ToList because the loop writes each interval's new start
            // back into the same dictionary.
            foreach (SyncInterval syncInterval in _syncIntervalToSyncStartTime.Keys.ToList())
            {
                long startTime;
                SynchronizeUtils.FindSyncTimeRange(timestamp, TelroLor.PQZTimeSpan.FromSeconds(syncInterval.TimeIntervalInSec), out startTime);

                long prevSyncStartTime;
                _syncIntervalToSyncStartTime.TryGetValue(syncInterval, out prevSyncStartTime);
                // A summary is emitted only when an earlier start exists and the timestamp has
                // moved to a different interval; otherwise the start is just stored and
                // accumulation continues.
                if (prevSyncStartTime != long.MinValue && prevSyncStartTime != startTime)
                {
                    long syncIntervalTicks = TelroLor.PQZTimeSpan.FromSeconds(syncInterval.TimeIntervalInSec)
                        .TicksTelroLor;
                    // Reading the summary also resets the accumulated values, so this drains the
                    // finished interval; every entry added below refers to this one dictionary
                    // object.
                    var valueDictionary = _summaryData.GetSummaryData(syncInterval);
                    int numOfPoints;
                    // A zero-length interval would divide by zero, so it counts as a single point.
                    if (syncIntervalTicks == 0)
                    {
                        numOfPoints = 1;
                    }
                    else
                    {
                        // Number of whole intervals from the previous start to the new one.
                        // Example: with interval ticks T, a previous start of 0 and a new start of
                        // 3T this gives 3, and AddSample emits [0,T), [T,2T) and [2T,3T), while
                        // AddSampleZip keeps only [0,T) and [2T,3T).
                        numOfPoints = (int) Math.Ceiling((double) ((startTime - prevSyncStartTime)/syncIntervalTicks));
                    }

                    // A backwards jump, or more than MAX_POINTS_TO_RETURN intervals, yields one
                    // entry that spans just the previous interval.
                    if (startTime < prevSyncStartTime || numOfPoints > MAX_POINTS_TO_RETURN)
                    {
                        long groupEndTime = prevSyncStartTime + syncIntervalTicks;
                        startEndTimeList.Add(new Tuple<long, long>(prevSyncStartTime, groupEndTime));
                        paramToValueList.Add(valueDictionary);
                    }
                    else
                    {
                        long start = prevSyncStartTime;
                        for (int i = 0; i < numOfPoints; i++)
                        {
                            long end = start + syncIntervalTicks;
                            // When numOfPoints is 1, the single pass meets both conditions but
                            // adds only one entry.
                            if (i == 0 || i == numOfPoints - 1)
                            {
                                startEndTimeList.Add(new Tuple<long, long>(start, end));
                                paramToValueList.Add(valueDictionary);
                            }
                            start = end;
                        }
                    }

                    _syncIntervalToSyncStartTime[syncInterval] = startTime;
                }
                else
                {
                    _syncIntervalToSyncStartTime[syncInterval] = startTime;
                }
            }

            // Samples are fed only after the interval check, so a sample that opens a new interval
            // is counted in that new interval and not in the drained one.
            foreach (var kpv in paramToSampleCollection)
            {
                // An exception from one sample is swallowed, so the remaining samples are still
                // applied.
                try
                {
                    _summaryData.UpdateSample(kpv.Key, kpv.Value);
                }
                catch (Exception ex)
                {
                    // ignored
                }
            }
        }

        /// <summary>
        /// Emits one entry for each elapsed interval, all sharing the same summary values, so gaps
        /// of up to MAX_POINTS_TO_RETURN intervals are filled point by point.
        /// </summary>
        public void AddSample(Dictionary<MeasurementParameterBase, float> paramToSampleCollection, long timestamp, out List<Dictionary<MeasurementParameterBase, BaseValue>> paramToValueList, out List<Tuple<long, long>> startEndTimeList)
        {
            paramToValueList = new List<Dictionary<MeasurementParameterBase, BaseValue>>();
            startEndTimeList = new List<Tuple<long, long>>();
            
            foreach (SyncInterval syncInterval in _syncIntervalToSyncStartTime.Keys.ToList())
            {
                long startTime;
                SynchronizeUtils.FindSyncTimeRange(timestamp, TelroLor.PQZTimeSpan.FromSeconds(syncInterval.TimeIntervalInSec), out startTime);

                long prevSyncStartTime;
                _syncIntervalToSyncStartTime.TryGetValue(syncInterval, out prevSyncStartTime);
                if (prevSyncStartTime != long.MinValue && prevSyncStartTime != startTime)
                {
                    long syncIntervalTicks =
                        TelroLor.PQZTimeSpan.FromSeconds(syncInterval.TimeIntervalInSec)
                            .TicksTelroLor;
                    var valueDictionary = _summaryData.GetSummaryData(syncInterval);
                    int numOfPoints;
                    if (syncIntervalTicks == 0)
                    {
                        numOfPoints = 1;
                    }
                    else
                    {
                        numOfPoints =
                            (int) Math.Ceiling((double) ((startTime - prevSyncStartTime)/syncIntervalTicks));
                    }

                    if (startTime < prevSyncStartTime || numOfPoints > MAX_POINTS_TO_RETURN)
                    {
                        long groupEndTime = prevSyncStartTime + syncIntervalTicks;
                        startEndTimeList.Add(new Tuple<long, long>(prevSyncStartTime, groupEndTime));
                        paramToValueList.Add(valueDictionary);
                    }
                    else
                    {
                        long start = prevSyncStartTime;
                        for (int i = 0; i < numOfPoints; i++)
                        {
                            long end = start + syncIntervalTicks;

                            startEndTimeList.Add(new Tuple<long, long>(start, end));
                            paramToValueList.Add(valueDictionary);

                            start = end;
                        }
                    }

                    _syncIntervalToSyncStartTime[syncInterval] = startTime;
                }
                else
                {
                    _syncIntervalToSyncStartTime[syncInterval] = startTime;
                }
            }

            foreach (var kpv in paramToSampleCollection)
            {
                try
                {
                    _summaryData.UpdateSample(kpv.Key, kpv.Value);
                }
                catch (Exception ex)
                {
                    // ignored
                }
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException when no parameter is registered for the interval, because
        /// the interval map is indexed directly.
        /// </summary>
        public List<MeasurementParameterBase> GetGeneralParameters(SyncInterval syncInterval)
        {
            return _summaryData.GetGeneralParameters(syncInterval);
        }

        #region private class


        /// <summary>
        /// Keeps the two indexes behind the builder: which summary holder serves each interval, and
        /// which intervals each base sample key feeds.
        /// </summary>
        internal class SummaryData
        {
            /// <summary>
            /// The exact parameters from the last Init call, used to find the ones the next Init
            /// drops.
            /// </summary>
            private HashSet<MeasurementParameterBase> _parametersInCollection;

            /// <summary>
            /// One ParametersSummaryData per interval, keyed by the original parameter's interval.
            /// </summary>
            private Dictionary<SyncInterval, ParametersSummaryData> _syncToParamsAndSyncVal;

            /// <summary>
            /// base parameters to its sync list
            /// </summary>
            private Dictionary<MeasurementParameterBase, HashSet<SyncInterval>> _paramToSyncList;

            internal SummaryData()
            {
                _syncToParamsAndSyncVal = new Dictionary<SyncInterval, ParametersSummaryData>();
                _paramToSyncList = new Dictionary<MeasurementParameterBase, HashSet<SyncInterval>>();
                _parametersInCollection = new HashSet<MeasurementParameterBase>();
            }

            internal void Clear()
            {
                _parametersInCollection.Clear();
                _paramToSyncList.Clear();
                _syncToParamsAndSyncVal.Clear();
            }

            /// <summary>
            /// Returns the intervals used by paramList, not the ones still held after removal; the
            /// builder uses this set to align its own interval tracking.
            /// </summary>
            internal HashSet<SyncInterval> Init(HashSet<MeasurementParameterBase> paramList, bool isAvgAngleSupported, bool isInputQunatityInAddSampleFuncAlwaysSample)
            {
                HashSet<SyncInterval> syncIntervalSet = new HashSet<SyncInterval>();
                foreach (var param in paramList)
                {
                    // The base key is a clone with the interval fixed at 3 seconds and, when the
                    // flag is set, quantity QSAMPLE, so it no longer carries the parameter's own
                    // interval.
                    MeasurementParameterBase param2 = param.Clone() as MeasurementParameterBase;
                    if (isInputQunatityInAddSampleFuncAlwaysSample)
                    {
                        param2.Quantity = QuantityEnum.QSAMPLE;
                    }

                    param2.SyncInterval = new SyncInterval(IntervalSynchronized.IS3SEC);
                    HashSet<SyncInterval> syncSet;
                    if (!_paramToSyncList.TryGetValue(param2, out syncSet))
                    {
                        syncSet = new HashSet<SyncInterval>();
                        _paramToSyncList.Add(param2, syncSet);
                    }
                    syncSet.Add(param.SyncInterval);
                    syncIntervalSet.Add(param.SyncInterval);

                    ParametersSummaryData localParamsSummaryData;
                    if (!_syncToParamsAndSyncVal.TryGetValue(param.SyncInterval, out localParamsSummaryData))
                    {
                        localParamsSummaryData = new ParametersSummaryData(isAvgAngleSupported, isInputQunatityInAddSampleFuncAlwaysSample);
                        _syncToParamsAndSyncVal[param.SyncInterval] = localParamsSummaryData;
                    }
                    // AddParameter forces QSAMPLE on its key in the same way, and each parameter
                    // adds its own sync action to that key's SyncValue.
                    localParamsSummaryData.AddParameter(param);

                    _parametersInCollection.Add(param);
                }

                List<MeasurementParameterBase> removeParamList = new List<MeasurementParameterBase>();
                foreach (var param in _parametersInCollection)
                {
                    if (!paramList.Contains(param))
                    {
                        removeParamList.Add(param);
                    }
                }

                // For each dropped parameter, the 3-second QSAMPLE key is rebuilt to find its
                // interval set, its action is removed from its interval's holder, and any holder
                // or set left empty is deleted.
                foreach (var param in removeParamList)
                {
                    MeasurementParameterBase param2 = param.Clone() as MeasurementParameterBase;
                    param2.SyncInterval = new SyncInterval(IntervalSynchronized.IS3SEC);
                    param2.Quantity = QuantityEnum.QSAMPLE;
                    HashSet<SyncInterval> remainingSyncSet;
                    if (_paramToSyncList.TryGetValue(param2, out remainingSyncSet) && remainingSyncSet.Count == 0)
                    {
                        _paramToSyncList.Remove(param2);
                    }

                    if (_syncToParamsAndSyncVal.ContainsKey(param.SyncInterval))
                    {
                        bool isExistsOtherActionsToThisParam;
                        _syncToParamsAndSyncVal[param.SyncInterval].RemoveParameter(param, out isExistsOtherActionsToThisParam);
                        if (_syncToParamsAndSyncVal[param.SyncInterval].CollectionCount() == 0)
                        {
                            _syncToParamsAndSyncVal.Remove(param.SyncInterval);
                        }
                        // The interval is removed from the key's set only when no other action is
                        // left for this parameter in that interval, because the remaining
                        // quantities still need samples.
                        if (!isExistsOtherActionsToThisParam)
                        {
                            MeasurementParameterBase sampleParam = param.Clone() as MeasurementParameterBase;
                            sampleParam.Quantity = QuantityEnum.QSAMPLE;
                            sampleParam.SyncInterval = new SyncInterval(IntervalSynchronized.IS3SEC);
                            HashSet<SyncInterval> syncSet;
                            if (_paramToSyncList.TryGetValue(sampleParam, out syncSet))
                            {
                                syncSet.Remove(param.SyncInterval);
                                if (syncSet.Count == 0)
                                {
                                    _paramToSyncList.Remove(sampleParam);
                                }
                            }
                        }
                    }
                    _parametersInCollection.Remove(param);
                }

                return syncIntervalSet;
            }

            /// <summary>
            /// Throws when no parameter is registered for the interval; reading here also resets
            /// that interval's accumulators.
            /// </summary>
            internal Dictionary<MeasurementParameterBase, BaseValue> GetSummaryData(SyncInterval syncInterval)
            {
                var dict = this._syncToParamsAndSyncVal[syncInterval].GetSummaryData();
                return dict;
            }

            /// <summary>
            /// Routes one sample to every interval its base key was registered for, and ignores
            /// samples for keys that are not found. The incoming quantity is not changed, so it
            /// must match the key's quantity, which is QSAMPLE when forced.
            /// </summary>
            internal void UpdateSample(MeasurementParameterBase parameter, float sampleVal)
            {
                MeasurementParameterBase param2 = parameter.Clone() as MeasurementParameterBase;
                param2.SyncInterval = new SyncInterval(IntervalSynchronized.IS3SEC);

                HashSet<SyncInterval> syncSet;
                if (_paramToSyncList.TryGetValue(param2, out syncSet))
                {
                    foreach (SyncInterval sync in syncSet)
                    {
                        ParametersSummaryData paramsSummaryData = _syncToParamsAndSyncVal[sync];
                        // paramWithInterval is the same object as param2, so each pass rewrites
                        // the interval on that one clone before using it as the key into that
                        // interval's holder.
                        MeasurementParameterBase paramWithInterval = param2;
                        paramWithInterval.SyncInterval = sync;
                        paramsSummaryData.UpdateSampleVal(paramWithInterval, sampleVal);
                    }
                }
            }

            internal List<MeasurementParameterBase> GetGeneralParameters(SyncInterval syncInterval)
            {
                return _syncToParamsAndSyncVal[syncInterval].GetGeneralParams();
            }
        }

        /// <summary>
        /// Summary holder for one interval: maps each parameter key to a SyncValue carrying one
        /// sync action per requested quantity, and turns them back into values per quantity on
        /// read.
        /// </summary>
        internal class ParametersSummaryData
        {
            /// <summary>
            /// list of params ant its summary values
            /// </summary>
            private Dictionary<MeasurementParameterBase, SyncValue> _parameterToSyncVal;

            /// <summary>
            /// Guards reads, sample updates and key listing; AddParameter and RemoveParameter run
            /// without it.
            /// </summary>
            private object _lock;

            private bool _isAvgAngleSupported;

            private bool _isInputQunatityAlwaysSample;

            internal ParametersSummaryData(bool isAvgAngleSupported, bool isInputQunatityAlwaysSample)
            {
                _parameterToSyncVal = new Dictionary<MeasurementParameterBase, SyncValue>();

                _lock = new object();
                _isAvgAngleSupported = isAvgAngleSupported;
                _isInputQunatityAlwaysSample = isInputQunatityAlwaysSample;
            }

            internal int CollectionCount()
            {
                return this._parameterToSyncVal.Count;
            }

            internal void RemoveParameter(MeasurementParameterBase parameter, out bool isExistsOtherActionsToThisParam)
            {
                // Stays true when the parameter's key is not held here, so the caller then keeps
                // its interval-set entry.
                isExistsOtherActionsToThisParam = true;
                var newParam = parameter.Clone() as MeasurementParameterBase;
                // Always looks up the QSAMPLE key, which matches AddParameter when the
                // always-sample flag is on.
                newParam.Quantity = QuantityEnum.QSAMPLE;

                SyncValue syncVal;
                if (_parameterToSyncVal.TryGetValue(newParam, out syncVal))
                {
                    var action = SynchronizeUtils.InitSyncActionParameter(parameter, true, _isAvgAngleSupported);
                    syncVal.RemoveAction(action);
                    if (syncVal.Actions.Count == 0)
                    {
                        _parameterToSyncVal.Remove(newParam);
                        isExistsOtherActionsToThisParam = false;
                    }
                    else
                    {
                        isExistsOtherActionsToThisParam = true;
                    }
                }
            }

            internal void AddParameter(MeasurementParameterBase parameter)
            {
                MeasurementParameterBase param = parameter.Clone() as MeasurementParameterBase;
                if (_isInputQunatityAlwaysSample)
                {
                    param.Quantity = QuantityEnum.QSAMPLE;
                }
                SyncValue syncVal;
                if (!_parameterToSyncVal.TryGetValue(param, out syncVal))
                {
                    // The new SyncValue is created with the parameter's interval length in
                    // seconds.
                    double time = parameter.SyncInterval.TimeIntervalInSec;
                    syncVal = new SyncValue(new List<SyncAction>(), time);
                    this._parameterToSyncVal[param] = syncVal;
                }

                var action = SynchronizeUtils.InitSyncActionParameter(parameter, true, _isAvgAngleSupported);
                // Checked first so that registering the same parameter twice does not add a
                // duplicate action.
                if (!syncVal.Actions.Contains(action))
                {
                    syncVal.addAction(action);
                }
            }


            /// <summary>
            /// Produces one value for each key and action: the key is cloned and given the action's
            /// quantity, so a key with two actions yields two entries that differ only in quantity.
            /// </summary>
            internal Dictionary<MeasurementParameterBase, BaseValue> GetSummaryData()
            {
                Dictionary<MeasurementParameterBase, BaseValue> calcVal = new Dictionary<MeasurementParameterBase, BaseValue>();
                lock (_lock)
                {
                    foreach (KeyValuePair<MeasurementParameterBase, SyncValue> kpv in _parameterToSyncVal)
                    {
                        foreach (var action in kpv.Value.Actions)
                        {
                            var quantity = SynchronizeUtils.ConvertSyncActionToQuantity(action);
                            MeasurementParameterBase param = kpv.Key.Clone() as MeasurementParameterBase;
                            param.Quantity = quantity;

                            // FinalValue is read as a double and narrowed to float; standard
                            // parameters whose group type is INT1 are narrowed again to byte,
                            // which drops any fraction, so 3.7 becomes 3.
                            var value = kpv.Value.FinalValue(action) as BaseDataValue<double>;
                            var value1 = (float)value.Value;
                            var standardParam = param as StandardParameter.StandardMeasurementParameter;
                            BaseValue baseVal;
                            if (standardParam != null)
                            {
                                if (MeasurementParameterFactory.GetTypeFromGroup(standardParam.Group) == Configurations.Enums.FENROBEXType.INT1)
                                {
                                    baseVal = new BaseDataValue<byte>((byte)value1, Configurations.Enums.FENROBEXType.INT1, value.Status);
                                }
                                else
                                {
                                    baseVal = new BaseDataValue<float>(value1, Configurations.Enums.FENROBEXType.REAL4, value.Status);
                                }
                                calcVal[standardParam] = baseVal;
                            }
                            else
                            {
                                baseVal = new BaseDataValue<float>(value1, Configurations.Enums.FENROBEXType.REAL4, value.Status);
                                calcVal[param] = baseVal;
                            }
                        }
                        // Each SyncValue is reset after all of its actions are read, so the next
                        // interval starts from empty.
                        this._parameterToSyncVal[kpv.Key].Reset();
                    }



                }
                return calcVal;
            }

            internal void UpdateSampleVal(MeasurementParameterBase paramWithInterval, float sampleVal)
            {
                lock (_lock)
                {
                    // Every sample is stored as a REAL8 double with status OK, whatever status the
                    // caller had.
                    BaseValue baseVal = new BaseDataValue<double>(sampleVal, Configurations.Enums.FENROBEXType.REAL8, DataValueStatus.OK);

                    // Indexing the dictionary directly throws when the key is absent; both
                    // AddSample variants swallow that exception.
                    this._parameterToSyncVal[paramWithInterval].UpdateValue(baseVal, 1, 1, 1);


                }
            }

            /// <summary>
            /// Returns a clone of each key, taken under the lock; these are the sample keys, one
            /// per base parameter rather than one per quantity.
            /// </summary>
            internal List<MeasurementParameterBase> GetGeneralParams()
            {
                lock (_lock)
                {
                    List<MeasurementParameterBase> parameterList = new List<MeasurementParameterBase>();
                    foreach (var parameter in this._parameterToSyncVal.Keys)
                    {
                        parameterList.Add(parameter.Clone() as MeasurementParameterBase);
                    }
                    return parameterList;
                }
            }
        }
        #endregion
    }
}
