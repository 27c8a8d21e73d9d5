/*
 * Collects the measured cycles of one data object, calculates them and sums each cycle into
 * per-signal statistic collections keyed by SignalIdentifier. Cycles come in one of two ways. Add
 * fills a list, which Calculate, CalculateAsync or CalculateAsyncAndWait then calculate and
 * SummUpSummaries or SummUpBinaries then sum. AddManyHarmonicsCase instead feeds a two-slot
 * current/next window, which ClaulateCycleAndSummupSummaries or CalculateCycleAndSummupBinaries
 * handle one cycle at a time. The Initiate methods register statistics, and some of them turn on
 * half-cycle or flicker carry-over. Clear or ResetCycles then keep one cycle and save per-signal
 * state, which InitFreqByPhasePrevData and InitFlickerPrevData later restore, while
 * ResetCyclesGapCase drops all of it; a separate SignalAggregation is fed one frequency signal per
 * cycle for the 10-second frequency values.
 */
using FENROBEX.Server.MathProcessor.CalculatedData;
using FENROBEX.Server.MathProcessor.CalculatedData.Collections;
using FENROBEX.Server.MathProcessor.ClassACalculation.Signals;
using FENROBEX.Server.MathProcessor.CycleCalculations.OneCycleSignals.HalfCycleSignals;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.CycleSignals;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.HalfCycleSignals;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces;
using FENROBEX.Server.MathProcessor.Data;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENROBEX.Server.MathProcessor.CycleCollections.Collections
{
    using Data = FENROBEX.Data;

    /// <summary>
    /// Holds the recorded cycles of one data object and the per-signal statistics built from them.
    /// When any half-cycle quantity is configured, the last cycle and some per-signal state are
    /// carried into the next data object.
    /// </summary>
    public class SignalsCyclesCollection
    {
        #region group for async calc
        /// <summary>
        /// A batch of consecutive cycles that one task calculates in order. The ID is only the
        /// batch's position in the split.
        /// </summary>
        private class SignalsCyclesGroup
        {
            /// <summary>
            /// Filled once by GetSignalsCyclesGroups with a slice of the copied cycle list. After
            /// that, only the task that received this group walks it, so no two tasks share one
            /// list.
            /// </summary>
            public List<SignalsCycle> SignalCycles;
            /// <summary>
            /// Taken from the loop counter in GetSignalsCyclesGroups, so batches are numbered 0, 1,
            /// 2 and so on in list order, with the remainder batch numbered last.
            /// </summary>
            public int ID;

            public SignalsCyclesGroup(int mID)
            {
                ID = mID;
                // Every group starts with its own empty list, which the splitter fills with
                // AddRange. When the cycle list is empty, the single remainder group stays empty.
                SignalCycles = new List<SignalsCycle>();
            }
        }

        /// <summary>
        /// Frequency-by-phase state saved from one data object's collection so the next data
        /// object's collection can continue from it.
        /// </summary>
        private class FreqByPhaseData
        {
            /// <summary>
            /// Matches CalculatedBaseSignalCollection._prevValueFreqByPhase. ClearCalulatedSignals
            /// fills it and InitFreqByPhasePrevData writes it back, together with the three fields
            /// below, as one snapshot per signal.
            /// </summary>
            public double _prevValueFreqByPhase;
            public double _nextValueFreqByPhase;
            /// <summary>
            /// ClearCalulatedSignals creates snapshots only with this set to true, and
            /// InitFreqByPhasePrevData passes that value on unchanged.
            /// </summary>
            public bool _isFirstCycleInNewDOAfterPrevDO;
            /// <summary>
            /// Taken over exactly as the collection holds it at clear time; nothing between saving
            /// and restoring changes it.
            /// </summary>
            public bool _isNeedToCalcAvgForFreqByPhase;
        }
        #endregion

        /// <summary>
        /// Largest number of cycles given to one task. For example, 2500 cycles are split into
        /// batches of 1000, 1000 and 500.
        /// </summary>
        private const int DEFAULT_NUMBER_OF_CYCLE_TO_COMPUTE = 1000;

        /// <summary>
        /// The list-mode store, in arrival order. After a summing pass, every entry except the last
        /// is null, and in half-cycle mode ResetCycles trims the list down to that one kept cycle.
        /// The window path touches it only when initBeforeCalculations moves a carried cycle
        /// between the list and the current slot.
        /// </summary>
        private List<SignalsCycle> _collectionData;
        /// <summary>
        /// Always the cycle most recently passed to Add or AddManyHarmonicsCase. Both window paths
        /// fall back on it when the current slot is empty, and AddManyHarmonicsCase shifts it into
        /// the current slot on every call.
        /// </summary>
        private SignalsCycle _cycleToInitFollow;

        /// <summary>
        /// One statistics collection per signal, created on demand by the Initiate methods. Every
        /// summing loop walks this map, so a signal is summed only after some Initiate call has
        /// registered it. ClearCalulatedSignals empties it and InitiateWithoutStatistics replaces
        /// it.
        /// </summary>
        private Dictionary<SignalIdentifier, CalculatedBaseSignalCollection> _calculatedSignals;

        /// <summary>
        /// Frequency-by-phase snapshots saved by ClearCalulatedSignals and waiting to be restored.
        /// InitFreqByPhasePrevData or ResetCyclesGapCase empties it, so a snapshot is used at most
        /// once.
        /// </summary>
        private Dictionary<SignalIdentifier, FreqByPhaseData> _prevCalculatedSignals;

        /// <summary>
        /// Flicker state saved per signal at clear time. It is emptied by InitFlickerPrevData after
        /// restoring, or by ResetCyclesGapCase without restoring.
        /// </summary>
        private Dictionary<SignalIdentifier, FlickerCalculatedData> _prevCalculatedSignalsForFlicker;

        /// <summary>
        /// One entry per cycle, holding that cycle's frequency signal and its start and end time,
        /// sized by InitFrequency10SecSummary. The field stays null until that method runs, and
        /// CalculateAndSummupFrequency10Seconds reads every entry.
        /// </summary>
        private Tuple<ICycleSignal, long, long>[] _frequencySummary;

        /// <summary>
        /// Set by InitiateCalcFlicker and never cleared in this class. It decides whether
        /// ClearCalulatedSignals saves flicker state.
        /// </summary>
        private bool _isFlickerNeeded;
        /// <summary>
        /// Set by every Initiate method with HalfCycle in its name, and also by
        /// InitiateCalcFundamentalComplex and InitiateCalcFrequencyByPhase. Once set, ResetCycles
        /// keeps one cycle instead of dropping them all, and
        /// RemoveSignalsOfHalfCycleThatNotExistsInNewDataObject becomes active.
        /// </summary>
        private bool _isHalfCycleNeeded;
        /// <summary>
        /// Set when the kept cycle from the previous data object is still present and flagged to
        /// feed only half-cycle signals.
        /// </summary>
        private bool _isExistsLastCycleFromPrevDataObject;

        /// <summary>
        /// True from the first InitiateAggregation10SecFrequency call until
        /// ClearFreq10SecAggregation. Every 10-second step in the summing paths checks it before
        /// using _freq10SSecAggregation.
        /// </summary>
        private bool _isExsistParameterFreq10Sec;
        /// <summary>
        /// The signal key and the aggregation for the 10-second frequency. Item1 picks the
        /// frequency signal in SummUpSummaries, while the window path reads the cycle's
        /// FrequencyCycleSignal directly.
        /// </summary>
        private Tuple<SignalIdentifier, SignalAggregation> _freq10SSecAggregation;

        /// <summary>
        /// Current and next cycle of the two-cycle window used by the per-cycle paths. The current
        /// cycle is summed while the next one tells whether it is the last.
        /// </summary>
        private SignalsCycle _currCycleSignals;
        /// <summary>
        /// Non-null only between an AddManyHarmonicsCase that returned true and the calculate call
        /// that follows, which moves this cycle into the current slot and sets this back to null.
        /// </summary>
        private SignalsCycle _nextCycleSignals;

        /// <summary>
        /// True until a cycle is added. ResetCycles with half-cycle processing leaves it false, so
        /// after a carry-over the very first AddManyHarmonicsCase already pairs the new cycle with
        /// the kept one.
        /// </summary>
        private bool _isEmpty;
        /// <summary>
        /// The index handed to the binary summing in the window path. It starts at 0 through
        /// default field initialization and goes back to 0 in ResetCycles.
        /// </summary>
        private int _cycleCounter;

        /// <summary>
        /// Starts with no cycles, no statistics, no saved snapshots and no 10-second aggregation.
        /// _frequencySummary stays null until InitFrequency10SecSummary runs, and _cycleCounter
        /// starts at 0 by default.
        /// </summary>
        public SignalsCyclesCollection()
        {
            _collectionData = new List<SignalsCycle>();
            _cycleToInitFollow = null;
            _calculatedSignals = new Dictionary<SignalIdentifier, CalculatedBaseSignalCollection>();
            _prevCalculatedSignals = new Dictionary<SignalIdentifier, FreqByPhaseData>();
            _prevCalculatedSignalsForFlicker = new Dictionary<SignalIdentifier, FlickerCalculatedData>();
            _isHalfCycleNeeded = false;
            _isExistsLastCycleFromPrevDataObject = false;
            _currCycleSignals = null;
            _nextCycleSignals = null;
            _isEmpty = true;
            _isExsistParameterFreq10Sec = false;
            _freq10SSecAggregation = null;
            _isFlickerNeeded = false;
        }

        public bool IsEmpty
        {
            // It becomes true again only through InitiateWithoutStatistics, ResetCyclesGapCase, or
            // ResetCycles when half-cycle processing is off.
            get { return _isEmpty; }
        }

        public SignalsCycle CycleToInitFollow
        {
            // Null after construction, after ResetCycles without half-cycle processing, and after
            // ResetCyclesGapCase; at any other time it is the newest cycle added in either mode.
            get { return _cycleToInitFollow; }
        }

        public bool IsExistsLastCycleFromPrevDataObject
        {
            // Once set, it stays true across data objects while half-cycle processing is on. Only
            // ResetCycles without half-cycle processing and ResetCyclesGapCase set it back to
            // false.
            get { return _isExistsLastCycleFromPrevDataObject; }
        }

        public void ResetAggregationsTimeVectors()
        {
            // Does nothing until InitiateAggregation10SecFrequency has built the aggregation, and
            // nothing again after ClearFreq10SecAggregation has dropped it.
            if (_freq10SSecAggregation != null)
                _freq10SSecAggregation.Item2.InitializeTimeVectors();
        }

        /// <summary>
        /// Moves the carried-over cycle to the place the coming mode reads it from. The
        /// many-harmonics mode uses the current slot; the list mode uses the list.
        /// </summary>
        public void initBeforeCalculations(bool isManyHarmonics)
        {
            // Without a carried cycle nothing is moved, so a fresh data object starts with both
            // slots and the list as they are.
            if (_isExistsLastCycleFromPrevDataObject)
            {
                if (isManyHarmonics)
                {
                    // The carried cycle is the only list entry after ResetCycles, so index 0 is
                    // that cycle.
                    if (_collectionData.Count > 0)
                    {
                        // Only entry 0 is taken. If the list is empty, the current slot keeps
                        // whatever it already held.
                        _currCycleSignals = _collectionData[0];
                        // Clearing the list stops the carried cycle from also being picked up by a
                        // list-mode pass in this data object.
                        _collectionData.Clear();
                    }

                }
                else
                {
                    // In list mode the carried cycle must go back into the list, otherwise it
                    // would never be summed again.
                    if (_currCycleSignals != null)
                    {
                        // The cycle is appended at the end, so any cycles already in the list come
                        // before it.
                        _collectionData.Add(_currCycleSignals);
                        // The slot is emptied so the carried cycle lives in exactly one place.
                        _currCycleSignals = null;
                    }
                }
            }
        }
        /// <summary>
        /// Starts a new pass with no cycles and no statistics. Saved previous-object snapshots, the
        /// follow cycle and the half-cycle flags are kept.
        /// </summary>
        public void InitiateWithoutStatistics()
        {
            // Creates new instances instead of clearing, and drops any carried cycle in the list
            // together with the old entries.
            _collectionData = new List<SignalsCycle>();
            // Collections returned by earlier Initiate calls are no longer summed after this,
            // because every summing loop reads only the new map.
            _calculatedSignals = new Dictionary<SignalIdentifier, CalculatedBaseSignalCollection>();
            _currCycleSignals = null;
            _nextCycleSignals = null;
            // _cycleToInitFollow is left as it is, so the window paths can still start from the
            // last cycle added before this call.
            _isEmpty = true;
        }

        /// <summary>
        /// Pushes a cycle into the two-cycle window. The first call after the collection was empty
        /// only records the cycle and returns false. Each later call makes the previously added
        /// cycle current and the new one next, then returns true.
        /// </summary>
        public bool AddManyHarmonicsCase(SignalsCycle newCycle)
        {
            // Only the first cycle clears the empty flag; it has no predecessor to pair with, so
            // no next cycle is set.
            if (_isEmpty)
                _isEmpty = false;
            else
                _nextCycleSignals = newCycle;
            // Worked trace after the collection was empty, with cycles A, B and C. Adding A sets
            // current to the old follow cycle and follow to A, and returns false. Adding B sets
            // next to B, current to A and follow to B, and returns true; the calculate call then
            // sums A and moves B to current. Adding C sets next to C and current to B.
            _currCycleSignals = _cycleToInitFollow;
            // The follow slot always ends up holding the newest cycle, which becomes the current
            // cycle on the next call.
            _cycleToInitFollow = newCycle;

            // True means both a current and a next cycle exist, so the current one can be
            // calculated.
            return (_nextCycleSignals != null);
        }
        /// <summary>
        /// List mode: cycles are kept in arrival order. The newest is also remembered as the follow
        /// cycle so the per-cycle paths can start from it.
        /// </summary>
        public void Add(SignalsCycle newCycle)
        {
            // The list accepts the same cycle more than once, and every entry is calculated and
            // summed in its turn.
            _collectionData.Add(newCycle);
            _cycleToInitFollow = newCycle;
            // From here on, the window path's empty-collection branch is skipped as well, because
            // both modes share this flag.
            _isEmpty = false;
        }

        /// <summary>
        /// Drops the 10-second frequency aggregation without flushing it. Any partly filled window
        /// is lost.
        /// </summary>
        public void ClearFreq10SecAggregation()
        {
            // A later InitiateAggregation10SecFrequency builds a new aggregation, keyed by the
            // signal given to that call rather than the old key.
            _freq10SSecAggregation = null;
            // Clearing the flag stops the summing paths from reaching the aggregation that was
            // just set to null.
            _isExsistParameterFreq10Sec = false;
        }

        /// <summary>
        /// Forces the pending 10-second frequency window to be closed and summed, even if it is not
        /// full. Values are not reset first, so the partial window keeps what it has collected.
        /// </summary>
        public void FlushFreq10SecAggregation()
        {
            if (_freq10SSecAggregation != null)
            {
                // This is the same flag the summing paths set from their flush argument, here
                // forced on.
                _freq10SSecAggregation.Item2.DoFlush = true;
                _freq10SSecAggregation.Item2.IsResetValuesNeeded = false;
                // No NextGroup call comes first, so only the values the aggregation already holds
                // take part.
                _freq10SSecAggregation.Item2.CalculateNoNextGroup();
                // SummUp(true) is the same argument the summing paths pass on their final cycle.
                _freq10SSecAggregation.Item2.SummUp(true);
            }
        }

        /// <summary>
        /// Cycles are reset before the statistics. ClearCalulatedSignals only reads the statistics,
        /// so the order matters only for ResetCycles' own state.
        /// </summary>
        public void Clear()
        {

            ResetCycles();
            // The statistics clear runs second, after the cycles are already prepared.
            // ResetCalculations runs only this second step.
            ClearCalulatedSignals();
        }

        /// <summary>
        /// Copies the state that must survive into the next data object before every statistics
        /// collection is dropped.
        /// </summary>
        private void ClearCalulatedSignals()
        {
            // Frequency-by-phase state is saved only when half-cycle processing is on. That is the
            // only case in which a cycle is carried over to continue from.
            if (_isHalfCycleNeeded)
            {
                //copy data to prev calculated data
                foreach (KeyValuePair<SignalIdentifier, CalculatedBaseSignalCollection> calc_kvp in _calculatedSignals)
                {
                    // Only collections that initiated frequency by phase have this data, so other
                    // statistics on the same signal are not saved.
                    if (calc_kvp.Value.CalculatedDataFrequencyPhase != null)
                    {
                        // Each signal gets a new snapshot object, filled from the collection's
                        // public fields.
                        FreqByPhaseData fbpData = new FreqByPhaseData();
                        // Marks that the next data object starts directly after this one, so its
                        // first cycle can use the saved previous and next values.
                        fbpData._isFirstCycleInNewDOAfterPrevDO = true;
                        // The three values are read as the collection holds them at this moment,
                        // after the last cycle was summed.
                        fbpData._isNeedToCalcAvgForFreqByPhase = calc_kvp.Value._isNeedToCalcAvgForFreqByPhase;
                        fbpData._prevValueFreqByPhase = calc_kvp.Value._prevValueFreqByPhase;
                        fbpData._nextValueFreqByPhase = calc_kvp.Value._nextValueFreqByPhase;

                        // The indexer overwrites an older snapshot for the same signal, so only
                        // the latest data object's state is kept.
                        _prevCalculatedSignals[calc_kvp.Key] = fbpData;
                    }
                }
            }
            // Both saving loops run before the map is cleared below, because they read from it.
            if (_isFlickerNeeded)
            {
                //copy data to prev calculated data
                foreach (KeyValuePair<SignalIdentifier, CalculatedBaseSignalCollection> kvp in _calculatedSignals)
                {
                    // Flicker state is carried over independently of the half-cycle flag.
                    if (kvp.Value.FlickerData != null)
                        _prevCalculatedSignalsForFlicker[kvp.Key] = kvp.Value.FlickerData;
                }
            }

            // After this, the next Initiate calls create fresh collections. The saved state is
            // applied later by InitFreqByPhasePrevData and InitFlickerPrevData.
            _calculatedSignals.Clear();
        }

        /// <summary>
        /// Prepares for the next data object. With half-cycle processing, one cycle is kept and
        /// flagged so that it later feeds only half-cycle signals. Without it, everything is
        /// dropped.
        /// </summary>
        public void ResetCycles()
        {
            // In half-cycle mode the kept cycle is taken from the window slots when the current
            // slot is set. Otherwise it is taken from the list.
            if (_isHalfCycleNeeded)
            {
                // The many-harmonics path holds its cycles in the window slots, not in the list.
                if (_currCycleSignals != null)
                {

                    // If a next cycle is pending, it is the latest one recorded, so it becomes the
                    // cycle that is kept.
                    if (_nextCycleSignals != null)
                    {
                        _currCycleSignals = _nextCycleSignals;
                        _nextCycleSignals = null;
                    }

                    // ClaulateCycleAndSummupSummaries, SummUpBinariesBaseSignals and
                    // SummUpSummaries each read this flag before summing a statistic.
                    _currCycleSignals.CalcOnlyHalfCycleSignals = true;
                    _isExistsLastCycleFromPrevDataObject = true;
                    // The kept cycle's follow-signal calculations are reset so they can be linked
                    // to the first cycle of the next data object.
                    ResetCalculationsOfFollowSignal(_currCycleSignals);
                }
                else if (_collectionData.Count > 0)
                {
                    // Keeps only the last list entry. For example, with 5 cycles, entries 0 to 3
                    // are removed and the old entry 4 becomes entry 0. The earlier summing loops
                    // leave that last entry non-null.
                    _collectionData.RemoveRange(0, _collectionData.Count - 1);

                    // The same marking as in the window branch, applied to the one entry that is
                    // left.
                    _collectionData[0].CalcOnlyHalfCycleSignals = true;
                    _isExistsLastCycleFromPrevDataObject = true;

                    // The reset is done on the same object that stays in the list, so the next
                    // data object sees it already unlinked.
                    ResetCalculationsOfFollowSignal(_collectionData[0]);
                }

                // The binary cycle index restarts with each data object.
                _cycleCounter = 0;
            }
            else
            {
                // Without half-cycle processing nothing is carried. The slots, the follow cycle,
                // the list, the empty flag and the counter all go back to their starting values.
                _isExistsLastCycleFromPrevDataObject = false;
                _collectionData.Clear();
                _cycleToInitFollow = null;
                _currCycleSignals = null;
                _nextCycleSignals = null;
                _isEmpty = true;
                _cycleCounter = 0;
            }
        }

        /// <summary>
        /// Resets the follow links of every half-cycle signal kind held by the cycle:
        /// voltage/current, triple, power and power triple.
        /// </summary>
        private void ResetCalculationsOfFollowSignal(SignalsCycle signalsCycle)
        {
            // All four maps are walked. A map with no entries just skips its loop, so a cycle does
            // not need every signal kind.
            foreach (KeyValuePair<SignalIdentifier, SignalHalfCycle> item in signalsCycle.HalfCycleVoltageCurrentSignals)
            {
                item.Value.ResetClaculationsOfFollowSignal();
            }

            foreach (KeyValuePair<SignalIdentifier, SignalHalfCycleTriple> item in signalsCycle.HalfCycleTripleSignals)
            {
                item.Value.ResetClaculationsOfFollowSignal();
            }

            foreach (KeyValuePair<SignalIdentifier, SignalHalfCyclePower> item in signalsCycle.HalfCyclePowerSignals)
            {
                item.Value.ResetClaculationsOfFollowSignal();
            }

            foreach (KeyValuePair<SignalIdentifier, SignalHalfCyclePowerTriple> item in signalsCycle.HalfCyclePowerTripleSignals)
            {
                item.Value.ResetClaculationsOfFollowSignal();
            }
        }

        /// <summary>
        /// Removes, from the kept cycle, the half-cycle signals that the new data object does not
        /// contain. The kept cycle is taken from the same place ResetCycles left it.
        /// </summary>
        public void RemoveSignalsOfHalfCycleThatNotExistsInNewDataObject(IEnumerable<SignalIdentifier> halfCycleSignals)
        {
            // Without half-cycle processing no cycle is kept, so there is nothing to prune.
            if (_isHalfCycleNeeded)
            {
                // The window slot is checked before the list, in the same order ResetCycles used
                // when it kept the cycle.
                if (_currCycleSignals != null)
                    _currCycleSignals.RemoveSignalsOfHalfCycleThatNotExistsInNewDataObject(halfCycleSignals);

                else if (_collectionData.Count > 0)
                    _collectionData[0].RemoveSignalsOfHalfCycleThatNotExistsInNewDataObject(halfCycleSignals);
            }
        }

        /// <summary>
        /// Used when the next data recording does not continue the previous one. Nothing is carried
        /// over: the kept cycle and the saved frequency-by-phase and flicker state are all dropped.
        /// The 10-second frequency window is flushed so the values collected before the gap are
        /// still written.
        /// </summary>
        public void ResetCyclesGapCase()
        {
            // Unlike ResetCycles, this ignores _isHalfCycleNeeded and always drops the kept cycle.
            _isExistsLastCycleFromPrevDataObject = false;
            // Emptied here, so a later InitFreqByPhasePrevData or InitFlickerPrevData finds
            // nothing to restore.
            _prevCalculatedSignals.Clear();
            _prevCalculatedSignalsForFlicker.Clear();
            _collectionData.Clear();
            _cycleToInitFollow = null;
            _currCycleSignals = null;
            _nextCycleSignals = null;
            // The next AddManyHarmonicsCase takes the first-cycle branch again and returns false.
            _isEmpty = true;
            // Flushing touches only the aggregation. It does nothing when no 10-second aggregation
            // exists.
            FlushFreq10SecAggregation();
        }

        /// <summary>
        /// Saves the carry-over state and drops statistics, but leaves the cycles untouched.
        /// </summary>
        public void ResetCalculations()
        {
            // Cycles, window slots and the carry-over flag are left untouched, unlike Clear, which
            // also runs ResetCycles.
            ClearCalulatedSignals();
        }

        /// <summary>
        /// Many-harmonics path: calculates the current cycle, adds it to every statistic, then
        /// advances the window. When no next cycle exists, the current one is treated as the last
        /// of the data object.
        /// </summary>
        public void ClaulateCycleAndSummupSummaries(int index, TaskScheduler scheduler, bool flush)
        {
            // On the first call after a carry-over, the current slot may be empty while the follow
            // cycle holds the cycle to use.
            if (_currCycleSignals == null && _cycleToInitFollow != null)
                _currCycleSignals = _cycleToInitFollow;

            // This stays false while a next cycle exists, so the half-cycle call in that branch
            // always receives false. It becomes true only for the last cycle, where it ends the
            // 10-second group.
            bool isNextCycleLast = false;
            // Holds the caller's flush value only on the last cycle; every earlier cycle passes
            // false to flicker and to the 10-second DoFlush.
            bool isNextCycleForPrevCycle = false;

            // A cycle must be in the current slot by now, either added or taken from the follow
            // cycle. The task receives it as its state argument instead of reading the field that
            // is advanced below.
            List<Task> tasks = new List<Task>();
            TaskFactory tf = new TaskFactory(scheduler);
            // The calculation runs on the given scheduler, and the caller blocks until it is done.
            // Everything below reads the calculated values, so the wait must come first.
            Task t = tf.StartNew((cycleObj) => (cycleObj as SignalsCycle).Calculate(), _currCycleSignals);
            tasks.Add(t);
            // If Calculate throws, WaitAll rethrows the exception inside an AggregateException
            // before anything is summed, and the window is not advanced.
            Task.WaitAll(tasks.ToArray());

            // False for every cycle that has a successor, so the waveform statistic is calculated
            // once, on the cycle that ends the data.
            bool doCalculateWavform = false;

            // No next cycle means this is the last one. The waveform is calculated only for it,
            // and flicker and 10-second frequency are flushed only when the caller asked to flush.
            if (_nextCycleSignals == null)
            {
                isNextCycleForPrevCycle = flush;
                doCalculateWavform = true;
                isNextCycleLast = true;
            }

            // Each registered statistic is visited once per cycle, in the map's enumeration order.
            foreach (KeyValuePair<SignalIdentifier, CalculatedBaseSignalCollection> calc_kvp in _calculatedSignals)
            {
                // An exception from any single statistic is caught below and ignored, so the
                // remaining statistics of this cycle are still summed.
                try
                {
                    // The lookup is inside the try, so any exception it throws lands in the catch
                    // and only this statistic is skipped for this cycle.
                    ICycleSignal cycleSignal = _currCycleSignals.GetSignal(calc_kvp.Key);
                    // A carried-over cycle was already summed for full-cycle values in the
                    // previous data object. Here it only feeds half-cycle signals, so full-cycle
                    // values are not counted twice.
                    if ((_currCycleSignals.CalcOnlyHalfCycleSignals == false) ||
                        ((_currCycleSignals.CalcOnlyHalfCycleSignals && (calc_kvp.Key.IsHalfCycle))))
                    {
                        // This is the three-argument form. The list paths also pass an explicit
                        // index.
                        calc_kvp.Value.SummUpCycleSignal(cycleSignal, _currCycleSignals.DurationInSeconds, doCalculateWavform);

                        // Half-cycle waveform statistics need the next cycle's timing. For the
                        // last cycle, Int64.MaxValue is passed as both times, and the final flag
                        // is set so the pending half-cycle values are closed.
                        if (_nextCycleSignals != null)
                            calc_kvp.Value.WaveformCycleStatisticsHalfCycleSummarySummUp(cycleSignal, _currCycleSignals.StartTime, _currCycleSignals.EndTime, _currCycleSignals.DurationInSeconds, isNextCycleLast);
                        else
                            calc_kvp.Value.WaveformCycleStatisticsHalfCycleSummarySummUp(cycleSignal, Int64.MaxValue, Int64.MaxValue, _currCycleSignals.DurationInSeconds, true);

                        // Flicker is summed whenever the cycle signal asks for it, with the flush
                        // value set only on the last cycle.
                        if (cycleSignal.IsCalcFlicker)
                            calc_kvp.Value.FlickersSummUp(cycleSignal, _currCycleSignals.StartTime, _currCycleSignals.EndTime, isNextCycleForPrevCycle);
                    }
                }
                catch
                {

                }
            }

            // The 10-second frequency aggregate is fed once per cycle. Its times are set before
            // the cycle is handed to the aggregation.
            if (_isExsistParameterFreq10Sec)
            {
                //add calculation of 10 sec avg
                SignalCycleFrequency frequencyCalce = _currCycleSignals.FrequencyCycleSignal;

                frequencyCalce.InitTimes(_currCycleSignals.StartTime, _currCycleSignals.EndTime);
                // False for every cycle except the last; on the last it follows the caller's flush
                // argument.
                _freq10SSecAggregation.Item2.DoFlush = isNextCycleForPrevCycle;
                // The false and 0 arguments are the same in all three NextGroup calls in this
                // class.
                _freq10SSecAggregation.Item2.NextGroup(
                    frequencyCalce,
                    false,
                    0,
                    _currCycleSignals.StartTime,
                    _currCycleSignals.EndTime);

                // Calculate runs after NextGroup, so it sees the group that was just added.
                _freq10SSecAggregation.Item2.Calculate();
                // The window is summed up with the last-cycle flag, so the final cycle closes the
                // group.
                _freq10SSecAggregation.Item2.SummUp(isNextCycleLast);
            }

            // Advances the window. A later AddManyHarmonicsCase fills the next slot again.
            if (_nextCycleSignals != null)
            {
                // The next slot is now empty, so a new AddManyHarmonicsCase must supply a cycle
                // before this runs again. For the last cycle no shift happens, and the current
                // slot keeps it for ResetCycles.
                _currCycleSignals = _nextCycleSignals;
                _nextCycleSignals = null;
            }
        }

        /// <summary>
        /// Allocates one slot per cycle. Every slot must be filled before
        /// CalculateAndSummupFrequency10Seconds runs, because that method reads Item1 to Item3 of
        /// every entry.
        /// </summary>
        public void InitFrequency10SecSummary(uint numberOfCycles)
        {
            // A new array each call, so entries from an earlier call are gone. A count of 0 gives
            // an empty array.
            _frequencySummary = new Tuple<ICycleSignal, long, long>[numberOfCycles];
        }

        /// <summary>
        /// Feeds the stored per-cycle frequencies into the 10-second aggregation in array order.
        /// Only the last entry triggers the final SummUp. For example, with 3 entries,
        /// SummUp(false), SummUp(false), SummUp(true).
        /// </summary>
        public void CalculateAndSummupFrequency10Seconds(bool doFlush)
        {

            // Nothing happens without an active 10-second aggregation, even when the array was
            // allocated.
            if (_isExsistParameterFreq10Sec)
            {
                // InitFrequency10SecSummary must have run first, since the array is read here.
                // With an empty array the loop does not run and SummUp(true) is not called in this
                // pass.
                for (int i = 0; i < _frequencySummary.Length; i++)
                {
                    // Every entry gets the same flush flag, unlike the per-cycle paths, which pass
                    // flush only on the last cycle.
                    _freq10SSecAggregation.Item2.DoFlush = doFlush;
                    // Each entry supplies its own signal and times, so the order of the array is
                    // the order in which the aggregation sees the cycles.
                    _freq10SSecAggregation.Item2.NextGroup(
                        _frequencySummary[i].Item1,
                        false,
                        0,
                        _frequencySummary[i].Item2,
                        _frequencySummary[i].Item3);

                    _freq10SSecAggregation.Item2.Calculate();
                    _freq10SSecAggregation.Item2.SummUp(i == (_frequencySummary.Length - 1));
                }
            }
        }


        /// <summary>
        /// Binary path for one cycle: calculates the current cycle and sums it using the running
        /// cycle counter as its index. The window then advances as in the summary path.
        /// </summary>
        public void CalculateCycleAndSummupBinaries()
        {
            // The same fallback as the summary path: right after a carry-over, the follow cycle
            // becomes the current one.
            if (_currCycleSignals == null && _cycleToInitFollow != null)
                _currCycleSignals = _cycleToInitFollow;

            // Runs directly on the calling thread, unlike ClaulateCycleAndSummupSummaries, which
            // goes through a scheduler. A cycle must have been added first, because the current
            // slot is used without a null check.
            _currCycleSignals.Calculate();
            // Only the last cycle, the one with no next cycle, is flagged, which skips its
            // half-cycle binary waveform statistics.
            bool doCalculateWavform = (_nextCycleSignals == null);

            // The counter is used before it is incremented, so the first cycle of a data object is
            // summed with index 0 and the third with index 2.
            SummUpBinariesBaseSignals(_cycleCounter, _currCycleSignals, doCalculateWavform);

            if (_nextCycleSignals != null)
            {
                _currCycleSignals = _nextCycleSignals;
                _nextCycleSignals = null;
            }

            // The counter gives each cycle its position within the data object. ResetCycles sets
            // it back to 0.
            _cycleCounter++;
        }

        /// <summary>
        /// Calculates all listed cycles in parallel, one task per batch of up to 1000. Cycles
        /// inside a batch run in order. Cycles must not depend on each other's calculation across
        /// batches.
        /// </summary>
        public async Task CalculateAsync(TaskScheduler scheduler)
        {
            // The batches are rebuilt from the current list on every call, so cycles added since
            // the last call are included.
            List<SignalsCyclesGroup> signalsCyclesGroups = GetSignalsCyclesGroups();
            // How many batches actually run at once depends on the scheduler passed in.
            TaskFactory tf = new TaskFactory(scheduler);

            List<Task> tasks = new List<Task>(signalsCyclesGroups.Count);
            for (int i = 0; i < signalsCyclesGroups.Count; i++)
            {
                SignalsCyclesGroup signalsCyclesGroup = signalsCyclesGroups[i];

                // The batch is passed as the state argument, so each task reads its own group and
                // not a captured loop variable.
                Task t = tf.StartNew((SigCollection) =>
                {
                    SignalsCyclesGroup sigGroup = SigCollection as SignalsCyclesGroup;
                    int k = 0;
                    foreach (SignalsCycle signalsCycle in sigGroup.SignalCycles)
                    {
                        signalsCycle.Calculate();
                        k++;
                    }

                }, signalsCyclesGroup);

                // One task per batch, so 2500 cycles give three tasks, and an empty list still
                // gives one task with nothing to do.
                tasks.Add(t);
            }

            // ConfigureAwait(false) lets the continuation resume on any thread, not the caller's
            // context.
            await Task.WhenAll(tasks.ToArray()).ConfigureAwait(false);
        }

        /// <summary>
        /// Same parallel batching as CalculateAsync, but the calling thread blocks until all
        /// batches finish.
        /// </summary>
        public void CalculateAsyncAndWait(TaskScheduler scheduler)
        {
            // The same split as CalculateAsync. With no cycles, one empty task still runs.
            List<SignalsCyclesGroup> signalsCyclesGroups = GetSignalsCyclesGroups();
            TaskFactory tf = new TaskFactory(scheduler);

            List<Task> tasks = new List<Task>(signalsCyclesGroups.Count);
            for (int i = 0; i < signalsCyclesGroups.Count; i++)
            {
                SignalsCyclesGroup signalsCyclesGroup = signalsCyclesGroups[i];

                Task t = tf.StartNew((SigCollection) =>
                {
                    SignalsCyclesGroup sigGroup = SigCollection as SignalsCyclesGroup;

                    foreach (SignalsCycle signalsCycle in sigGroup.SignalCycles)
                    {
                        signalsCycle.Calculate();
                    }

                }, signalsCyclesGroup);

                tasks.Add(t);
            }

            // WaitAll waits for every batch. If any of them throws, it rethrows the exceptions
            // wrapped in an AggregateException.
            Task.WaitAll(tasks.ToArray());
        }
        /// <summary>
        /// Sequential version: every batch is calculated on the calling thread, in list order.
        /// </summary>
        public void Calculate()
        {
            // Batching changes nothing here except grouping: the result is the same as calculating
            // the list from front to back.
            List<SignalsCyclesGroup> signalsCyclesGroups = GetSignalsCyclesGroups();

            int i = 0;
            foreach (var signalsCyclesGroup in signalsCyclesGroups)
            {
                int j = 0;
                foreach (SignalsCycle signalsCycle in signalsCyclesGroup.SignalCycles)
                {
                    signalsCycle.Calculate();
                    j++;
                }
                i++;
            }
        }

        /// <summary>
        /// List-mode binary summing: every cycle is summed with its list index, and the last one is
        /// flagged. All entries except the last are set to null to release them. The last one is
        /// kept because ResetCycles may carry it over.
        /// </summary>
        public void SummUpBinaries(List<CalculatedDataTimeStamp> timeStampList)
        {
            int start = 0;

            CalculatedDataTimeStamp calcTimestamp = timeStampList[start];

            // The list must not have been summed yet, since every earlier entry is set to null
            // below and each entry is read here.
            for (int i = 0; i < _collectionData.Count; i++)
            {
                SignalsCycle cycleSig = _collectionData[i];

                // With 3 cycles, indexes 0 and 1 get half-cycle binary entries and index 2 does
                // not.
                bool doCalculateWaveform = (i == (_collectionData.Count - 1));
                // The list index i is also the cycle index passed on to the statistics.
                SummUpBinariesBaseSignals(i, cycleSig, doCalculateWaveform);

                if (i < _collectionData.Count - 1)
                    _collectionData[i] = null;
            }
        }

        /// <summary>
        /// Sums one cycle into every configured statistic. Half-cycle waveform statistics are added
        /// for every cycle except the last, because the last one has no following cycle to pair
        /// with.
        /// </summary>
        private void SummUpBinariesBaseSignals(int i, SignalsCycle cycleSig, bool isLastCycle)
        {
            // Unlike SummUpSummaries, there is no TryGetSignal or try/catch here, so an exception
            // from any statistic leaves this method.
            foreach (KeyValuePair<SignalIdentifier, CalculatedBaseSignalCollection> item in _calculatedSignals)
            {
                ICycleSignal cycleSignal = cycleSig.GetSignal(item.Key);

                // A carried-over cycle only contributes to half-cycle signals; see the same rule
                // in the summary path.
                if ((cycleSig.CalcOnlyHalfCycleSignals == false) ||
                    ((cycleSig.CalcOnlyHalfCycleSignals == true) && (item.Key.IsHalfCycle)))
                {
                    // The waveform argument is always false on this path, and the cycle index is
                    // passed through.
                    item.Value.SummUpCycleSignal(cycleSignal, cycleSig.DurationInSeconds, false, i);

                    if (isLastCycle == false)
                        item.Value.WaveformCycleStatisticsHalfCycleBinarySummUp(cycleSignal, cycleSig.StartTime, cycleSig.EndTime, cycleSig.DurationInSeconds);
                }
            }
        }

        /// <summary>
        /// List-mode summary summing. The second-to-last cycle closes the half-cycle waveform
        /// statistics. The last cycle gets the waveform and, if flush is set, flushes flicker and
        /// 10-second frequency. For example, with 4 cycles, i = 2 sets the closing flag and i = 3
        /// sets waveform and flush.
        /// </summary>
        public void SummUpSummaries(List<CalculatedDataTimeStamp> calcTimeStampList, bool flush)
        {
            // Once set on the second-to-last cycle it stays true. The last cycle skips the
            // half-cycle call, though, so only one cycle ever passes it.
            bool isNextCycleLast = false;
            // Set only for the last cycle, from the flush argument; all earlier cycles pass false
            // to flicker and the 10-second DoFlush.
            bool isNextCycleForPrevCycle = false;

            for (int i = 0; i < _collectionData.Count; i++)
            {
                SignalsCycle cycleSig = _collectionData[i];
                // Reset on every iteration, so only the last cycle calculates the waveform.
                bool doCalculateWaveform = false;

                // With one cycle, Count - 2 is -1, so the closing flag is never set.
                if (i == (_collectionData.Count - 2))
                {
                    isNextCycleLast = true;
                }
                if (i == (_collectionData.Count - 1))
                {
                    isNextCycleForPrevCycle = flush;
                    doCalculateWaveform = true;
                }

                // Every registered statistic is tried for every cycle, and the catch below lets
                // the loop go on to the next statistic after an exception.
                foreach (KeyValuePair<SignalIdentifier, CalculatedBaseSignalCollection> item in _calculatedSignals)
                {
                    try
                    {
                        ICycleSignal cycleSignal;
                        // A statistic whose signal is missing in this cycle is skipped rather than
                        // failing.
                        if (cycleSig.TryGetSignal(item.Key, out cycleSignal))
                        {
                            if ((cycleSig.CalcOnlyHalfCycleSignals == false) ||
                               ((cycleSig.CalcOnlyHalfCycleSignals == true) && (item.Key.IsHalfCycle)))
                            {
                                // Index 0 is passed for every cycle here, while the binary path
                                // passes the list index.
                                item.Value.SummUpCycleSignal(cycleSignal, cycleSig.DurationInSeconds, doCalculateWaveform, 0);

                                // The last cycle gets no half-cycle waveform entry, since none
                                // follows it.
                                if (i != (_collectionData.Count - 1))
                                    item.Value.WaveformCycleStatisticsHalfCycleSummarySummUp(cycleSignal, cycleSig.StartTime, cycleSig.EndTime, cycleSig.DurationInSeconds, isNextCycleLast);

                                // Flicker is summed for the last cycle as well, and that is the
                                // only cycle that can pass the flush value.
                                if (cycleSignal.IsCalcFlicker)
                                    item.Value.FlickersSummUp(cycleSignal, cycleSig.StartTime, cycleSig.EndTime, isNextCycleForPrevCycle);
                            }
                        }
                    }
                    catch
                    {

                    }
                }

                // With a single cycle, that cycle gets DoFlush from flush and also closes the
                // group with SummUp(true).
                if (_isExsistParameterFreq10Sec)
                {
                    //add calculation of 10 sec avg
                    ICycleSignal signalCycleFrequency = cycleSig.GetSignal(_freq10SSecAggregation.Item1);

                    _freq10SSecAggregation.Item2.DoFlush = isNextCycleForPrevCycle;
                    // Here the times are set after DoFlush and before NextGroup, and NextGroup
                    // receives the same start and end times.
                    signalCycleFrequency.InitTimes(cycleSig.StartTime, cycleSig.EndTime);
                    _freq10SSecAggregation.Item2.NextGroup(
                        signalCycleFrequency,
                        false,
                        0,
                        cycleSig.StartTime,
                        cycleSig.EndTime);

                    _freq10SSecAggregation.Item2.Calculate();
                    // The group is closed only on the last cycle, the same cycle that receives the
                    // flush flag.
                    _freq10SSecAggregation.Item2.SummUp(doCalculateWaveform);
                }

                // Earlier entries are released as soon as they are summed. The last entry is kept
                // for carry-over.
                if (i < _collectionData.Count - 1)
                    _collectionData[i] = null;
            }
        }

        //init methods

        public CalculatedBaseSignalCollection InitiateCalcFlicker(SignalIdentifier config, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity, bool doPST,
                                                                  FENROBEX.Data.Measurements.Enums.BaseFrequencyEnum freqNominal, double voltageNominal)
        {
            // Every Initiate method fetches or creates the single collection for the signal, so
            // several statistics on one signal share it.
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            // doPST, freqNominal and voltageNominal go straight to the collection; this class
            // keeps none of them.
            calcSignal.InitiateFlickerCalculatedData(quantity, doPST, freqNominal, voltageNominal);

            // Once set, this flag stays set for the life of the object, so flicker state is saved
            // on every later clear.
            _isFlickerNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// Restores the saved flicker state into the new data object's collections. Call it after
        /// the flicker Initiate calls. Signals no longer configured are skipped, and all saved
        /// state is discarded afterwards.
        /// </summary>
        public void InitFlickerPrevData()
        {
            // Only snapshots from the most recent clear are here, and the Clear below drops any
            // whose signal was not initiated again.
            foreach (KeyValuePair<SignalIdentifier, FlickerCalculatedData> item in _prevCalculatedSignalsForFlicker)
            {
                CalculatedBaseSignalCollection collection;
                if (_calculatedSignals.TryGetValue(item.Key, out collection))
                {
                    // A collection found here may hold only other statistics, so flicker state is
                    // restored only where flicker was initiated.
                    if (collection.FlickerData != null)
                        collection.FlickerData.InitPrevData(item.Value);
                }
            }
            // Emptied even for keys that did not match, so state is never applied to a data object
            // after the next one.
            _prevCalculatedSignalsForFlicker.Clear();
        }

        /// <summary>
        /// A full-cycle frequency statistic. Unlike InitiateCalcFrequencyByPhase, it does not turn
        /// on half-cycle carry-over.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcFrequency(SignalIdentifier config, int numberOfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity, FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateFrequencyCalculatedData(numberOfCycles, quantity, avgType);

            return calcSignal;
        }

        /// <summary>
        /// The aggregation is created only once, keyed by the first signal passed. Later calls
        /// reinitialize it with new settings but keep that key.
        /// </summary>
        public SignalAggregation InitiateAggregation10SecFrequency(SignalIdentifier config, int numberOfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity, FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            if (_freq10SSecAggregation == null)
                _freq10SSecAggregation = new Tuple<SignalIdentifier, SignalAggregation>(config, new SignalAggregation(config));

            // Every call reinitializes the frequency 10-second data with the given count and
            // average type, even when the aggregation already existed.
            _freq10SSecAggregation.Item2.InitializeCalculatedDataFrequency10SecAvg(quantity, numberOfCycles, avgType);
            // From here on, every summing path runs its 10-second step for each cycle.
            _isExsistParameterFreq10Sec = true;

            // The same aggregation object is returned to every caller until
            // ClearFreq10SecAggregation.
            return _freq10SSecAggregation.Item2;
        }

        /// <summary>
        /// The get-or-create lookup comes first, so RMS joins any statistics already registered for
        /// this signal. numberOfCycles, quantity and avgType configure only the RMS data.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcRMS(SignalIdentifier config, int numberOfCycles,
                                                                           FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                           FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateRMSCalculatedData(numberOfCycles, quantity, avgType);

            return calcSignal;
        }

        /// <summary>
        /// The parameter is named signalID here but serves the same key role as config. The
        /// half-cycle counterpart, InitiateCalcHalfCycleRMSNonFundamental, is the one that sets the
        /// half-cycle flag.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcRMSNonFundamental(SignalIdentifier signalID, int numberOfCycles,
                                                                          FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                          FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiateRMSNonFundamentalCalculatedData(numberOfCycles, quantity, avgType);

            return calcSignal;
        }

        /// <summary>
        /// InitiateCalcHalfCycleRMSFundamental uses a separate initializer and sets the half-cycle
        /// flag. This method leaves carry-over as it is.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcRMSFundamental(SignalIdentifier config, int numberOfCycles,
                                                                         FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                         FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateRMSFundamentalCalculatedData(numberOfCycles, quantity, avgType);

            return calcSignal;
        }
        /// <summary>
        /// Calling this again for the same signal reaches the same collection and runs
        /// InitiateTHDCalculatedData again; what a second call does is left to the collection.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcTHD(SignalIdentifier config, int numberOfCycles,
                                                               FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                               FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateTHDCalculatedData(numberOfCycles, quantity, avgType);

            return calcSignal;
        }

        /// <summary>
        /// THDOdd goes through its own initializer on the shared collection, independent of the
        /// plain THD and THDEven calls.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcTHDOdd(SignalIdentifier config, int numberOfCycles,
                                                                  FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                  FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateTHDOddCalculatedData(numberOfCycles, quantity, avgType);

            return calcSignal;
        }

        /// <summary>
        /// The even-harmonic variant; apart from the initializer it calls, it is the same as
        /// InitiateCalcTHDOdd.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcTHDEven(SignalIdentifier config, int numberOfCycles,
                                                                  FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                  FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateTHDEvenCalculatedData(numberOfCycles, quantity, avgType);

            return calcSignal;
        }

        /// <summary>
        /// numberOfCycles reaches the initializer exactly as given. No range check is made at this
        /// level.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcKFactor(SignalIdentifier config, int numberOfCycles,
                                                                   FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                   FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateKFactorCalculatedData(numberOfCycles, quantity, avgType);

            return calcSignal;
        }

        /// <summary>
        /// The result is the shared per-signal collection, the same object any other Initiate call
        /// for this key returns.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcCrestFactor(SignalIdentifier config, int numberOfCycles,
                                                                   FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                   FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateCrestFactorCalculatedData(numberOfCycles, quantity, avgType);

            return calcSignal;
        }

        /// <summary>
        /// Takes only the signal, with no cycle count or average type. In the summary paths, the
        /// waveform flag reaches SummUpCycleSignal as true only on the last cycle.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcWaveform(SignalIdentifier signalID)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiateWaveformCalculatedData();

            return calcSignal;
        }

        /// <summary>
        /// The fundamental waveform variant. It is fed through the same last-cycle waveform flag as
        /// InitiateCalcWaveform.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcWaveformFundamental(SignalIdentifier signalID)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiateWaveformFundamentalCalculatedData();

            return calcSignal;
        }

        /// <summary>
        /// The harmonics waveform variant, set up on the shared collection with no parameters
        /// beyond the signal.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcWaveformHarmonics(SignalIdentifier signalID)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiateWaveformHarmonicsCalculatedData();

            return calcSignal;
        }

        /// <summary>
        /// nominal goes to the collection unchanged. InitiateCalcHalfCycleWaveformCycleStatistics
        /// is the variant that also turns on half-cycle carry-over.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalceWaveformCycleStatistics(SignalIdentifier signalID, double nominal)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiateWaveformCycleStatisticsCalculatedData(nominal);

            return calcSignal;
        }

        /// <summary>
        /// A full-cycle peak statistic, configured by the same three arguments as RMS.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcPeak(SignalIdentifier config, int numberOfCycles,
                                                                FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiatePeakCalculatedData(numberOfCycles, quantity, avgType);

            return calcSignal;
        }

        /// <summary>
        /// Fundamental peak. It uses its own initializer, so it can be configured with a different
        /// average type than the plain peak on the same signal.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcPeakFundamental(SignalIdentifier config, int numberOfCycles,
                                                                          FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                          FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiatePeakFundamentalCalculatedData(numberOfCycles, quantity, avgType);

            return calcSignal;
        }

        /// <summary>
        /// Harmonics peak. Like the other full-cycle peaks, it does not touch the half-cycle flag.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcPeakHarmonics(SignalIdentifier config, int numberOfCycles,
                                                                   FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                   FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiatePeakHarmonicsCalculatedData(numberOfCycles, quantity, avgType);

            return calcSignal;
        }

        /// <summary>
        /// The full-cycle positive sequence. InitiateCalcPositiveSequenceHalfCycle uses a separate
        /// initializer and sets the half-cycle flag.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcPositiveSequence(SignalIdentifier config, int numberOfCycles,
                                                                   FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                   FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiatePositiveSequenceCalculatedData(numberOfCycles, quantity, avgType);

            return calcSignal;
        }

        /// <summary>
        /// The full-cycle negative sequence; its half-cycle twin is
        /// InitiateCalcNegativeSequenceHalfCycle.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcNegativeSequence(SignalIdentifier config, int numberOfCycles,
                                                                            FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                            FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateNegativeSequenceCalculatedData(numberOfCycles, quantity, avgType);

            return calcSignal;
        }

        /// <summary>
        /// The full-cycle zero sequence; its half-cycle twin is InitiateCalcZeroSequenceHalfCycle.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcZeroSequence(SignalIdentifier config, int numberOfCycles,
                                                                        FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                        FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateZeroSequenceCalculatedData(numberOfCycles, quantity, avgType);

            return calcSignal;
        }

        /// <summary>
        /// The full-cycle unbalance. The SignalIdentifier given is the key it is summed under.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcUnbalance(SignalIdentifier config, int numberOfCycles,
                                                                    FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                    FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateUnbalanceCalculatedData(numberOfCycles, quantity, avgType);

            return calcSignal;
        }

        /// <summary>
        /// The full-cycle zero unbalance; its half-cycle twin is
        /// InitiateCalcZeroUnbalanceHalfCycle.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcZeroUnbalance(SignalIdentifier config, int numberOfCycles,
                                                                        FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                        FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateZeroUnbalanceCalculatedData(numberOfCycles, quantity, avgType);

            return calcSignal;
        }

        /// <summary>
        /// Although it is not named as a half-cycle method, it sets the half-cycle flag below, so a
        /// fundamental complex statistic alone is enough to turn on cycle carry-over.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcFundamentalComplex(SignalIdentifier config, int numberOfCycles,
                                                                             FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                             FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateFundamentalCalculatedDataComplex(numberOfCycles, quantity, avgType);
            // Any half-cycle-based statistic sets the half-cycle flag, and no shown method clears
            // it. That makes ResetCycles keep a cycle and ClearCalulatedSignals save
            // frequency-by-phase state.
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// The impedance angle-and-amplitude statistic on the shared per-signal collection; it
        /// leaves the carry-over flags alone.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcImpedanceAngleAndAmp(SignalIdentifier config, int numberOfCycles,
                                                                               FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                               FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateImpedanceAngleAndAmpCalculatedData(numberOfCycles, quantity, avgType);

            return calcSignal;
        }

        /// <summary>
        /// The real part of impedance, with its own initializer next to the angle-and-amplitude and
        /// imaginary variants.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcImpedanceReal(SignalIdentifier config, int numberOfCycles,
                                                                FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateImpedanceRealCalculatedData(numberOfCycles, quantity, avgType);

            return calcSignal;
        }

        /// <summary>
        /// The imaginary part of impedance, configured the same way as the real part.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcImpedanceImaginary(SignalIdentifier config, int numberOfCycles,
                                                        FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                        FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateImpedanceImaginaryCalculatedData(numberOfCycles, quantity, avgType);

            return calcSignal;
        }

        /// <summary>
        /// The parameter names differ here (signalId, numOfCycles), but they play the same roles as
        /// config and numberOfCycles in the other methods.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcAdmittanceAngleAndAmp(
                                                                       SignalIdentifier signalId, int numOfCycles,
                                                                       FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                       FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalId);
            calcSignal.InitiateAdmittanceAngleAndAmpCalculatedData(numOfCycles, quantity, avgType);

            return calcSignal;
        }

        /// <summary>
        /// The real part of admittance on the shared collection for this signal.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcAdmittanceReal(SignalIdentifier config, int numberOfCycles,
                                                        FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                        FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateAdmittanceRealCalculatedData(numberOfCycles, quantity, avgType);

            return calcSignal;
        }

        /// <summary>
        /// The imaginary part of admittance; apart from the initializer, it is identical to the
        /// real-part method.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcAdmittanceImaginary(SignalIdentifier config, int numberOfCycles,
                                                FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateAdmittanceImaginaryCalculatedData(numberOfCycles, quantity, avgType);

            return calcSignal;
        }

        /// <summary>
        /// Plain resistance. The harmonics and fundamental variants follow as separate initializers
        /// on the same collection.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcResistance(SignalIdentifier config, int numberOfCycles,
                                                                     FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                     FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateResistanceCalculatedData(numberOfCycles, quantity, avgType);

            return calcSignal;
        }

        /// <summary>
        /// Harmonics resistance, registered under the same key rules as every other statistic.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcResistanceHarmonics(SignalIdentifier config, int numberOfCycles,
                                                                              FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                              FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateResistanceHarmonicsCalculatedData(numberOfCycles, quantity, avgType);

            return calcSignal;
        }

        /// <summary>
        /// Fundamental resistance; it leaves carry-over unchanged.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcResistanceFundamental(SignalIdentifier config, int numberOfCycles,
                                                                                FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateResistanceFundamentalCalculatedData(numberOfCycles, quantity, avgType);

            return calcSignal;
        }

        /// <summary>
        /// The full-cycle active power. InitiateCalcHalfCycleActivePower calls this same
        /// initializer but also sets the half-cycle flag.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcActivePower(SignalIdentifier config, int numberOfCycles,
                                                                      FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                      FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateActivePowerCalculatedData(numberOfCycles, quantity, avgType);
            return calcSignal;
        }

        /// <summary>
        /// Full-cycle active power harmonics. The internal half-cycle method
        /// InitiateCalcHalfCycleActivePowerHarmonics reuses this initializer.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcActivePowerHarmonics(SignalIdentifier config, int numberOfCycles,
                                                                               FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                               FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateActivePowerHarmonicsCalculatedData(numberOfCycles, quantity, avgType);
            return calcSignal;
        }

        /// <summary>
        /// Full-cycle fundamental active power; InitiateCalcHalfCycleActivePowerFundamental reuses
        /// this initializer.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcActivePowerFundamental(SignalIdentifier config, int numberOfCycles,
                                                                                 FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                 FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateActivePowerFundamentalCalculatedData(numberOfCycles, quantity, avgType);
            return calcSignal;
        }

        /// <summary>
        /// The full-cycle reactive power; InitiateCalcHalfCycleReactivePower calls the same
        /// initializer and adds the half-cycle flag.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcReactivePower(SignalIdentifier config, int numberOfCycles,
                                                                        FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                        FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateReactivePowerCalculatedData(numberOfCycles, quantity, avgType);
            return calcSignal;
        }

        /// <summary>
        /// Reactive power harmonics, shared with the internal half-cycle variant through the same
        /// initializer.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcReactivePowerHarmonics(SignalIdentifier config, int numberOfCycles,
                                                                                 FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                 FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateReactivePowerHarmonicsCalculatedData(numberOfCycles, quantity, avgType);
            return calcSignal;
        }

        /// <summary>
        /// Fundamental reactive power, whose initializer is reused by
        /// InitiateCalcHalfCycleReactivePowerFundamental.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcReactivePowerFundamental(SignalIdentifier config, int numberOfCycles,
                                                                                   FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                   FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateReactivePowerFundamentalCalculatedData(numberOfCycles, quantity, avgType);
            return calcSignal;
        }

        /// <summary>
        /// The full-cycle apparent power; InitiateCalcHalfCycleApparentPower reuses this
        /// initializer.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcApparentPower(SignalIdentifier config, int numberOfCycles,
                                                                        FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                        FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateApparentPowerCalculatedData(numberOfCycles, quantity, avgType);
            return calcSignal;
        }

        /// <summary>
        /// Apparent power harmonics, whose initializer is also called by
        /// InitiateCalcHalfCycleApparentPowerHarmonics.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcApparentPowerHarmonics(SignalIdentifier config, int numberOfCycles,
                                                                                 FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                 FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateApparentPowerHarmonicsCalculatedData(numberOfCycles, quantity, avgType);
            return calcSignal;
        }

        /// <summary>
        /// Fundamental apparent power, shared with InitiateCalcHalfCycleApparentPowerFundamental.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcApparentPowerFundamental(SignalIdentifier config, int numberOfCycles,
                                                                         FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                         FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateApparentPowerFundamentalCalculatedData(numberOfCycles, quantity, avgType);
            return calcSignal;
        }

        /// <summary>
        /// The plain power factor; InitiateCalcHalfCyclePowerFactor calls the same initializer and
        /// sets the flag.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcPowerFactor(SignalIdentifier config, int numberOfCycles,
                                                                      FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                      FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiatePowerFactorCalculatedData(numberOfCycles, quantity, avgType);
            return calcSignal;
        }

        /// <summary>
        /// The true power factor, a separate initializer from the plain one, reused by
        /// InitiateCalcHalfCyclePowerFactorTrue.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcPowerFactorTrue(SignalIdentifier config, int numberOfCycles,
                                                                          FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                          FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiatePowerFactorTrueCalculatedData(numberOfCycles, quantity, avgType);
            return calcSignal;
        }

        /// <summary>
        /// The harmonics power factor, reused by InitiateCalcHalfCyclePowerFactorHarmonics.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcPowerFactorHarmonics(SignalIdentifier config, int numberOfCycles,
                                                                               FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                               FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiatePowerFactorHarmonicsCalculatedData(numberOfCycles, quantity, avgType);
            return calcSignal;
        }

        /// <summary>
        /// The fundamental power factor, reused by InitiateCalcHalfCyclePowerFactorFundamental.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcPowerFactorFundamental(SignalIdentifier config, int numberOfCycles,
                                                                                 FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                 FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiatePowerFactorFundamentalCalculatedData(numberOfCycles, quantity, avgType);
            return calcSignal;
        }

        /// <summary>
        /// The source power factor, one of four source variants;
        /// InitiateCalcHalfCyclePowerFactorSource reuses this initializer.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcPowerFactorSource(SignalIdentifier config, int numberOfCycles,
                                                                            FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                            FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiatePowerFactorSourceCalculatedData(numberOfCycles, quantity, avgType);
            return calcSignal;
        }

        /// <summary>
        /// The true source power factor; its half-cycle counterpart calls the same initializer.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcPowerFactorTrueSource(SignalIdentifier config, int numberOfCycles,
                                                                                FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiatePowerFactorTrueSourceCalculatedData(numberOfCycles, quantity, avgType);
            return calcSignal;
        }

        /// <summary>
        /// The source harmonics power factor, shared with
        /// InitiateCalcHalfCyclePowerFactorSourceHarmonics.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcPowerFactorSourceHarmonics(SignalIdentifier config, int numberOfCycles,
                                                                                     FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                     FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiatePowerFactorSourceHarmonicsCalculatedData(numberOfCycles, quantity, avgType);
            return calcSignal;
        }

        /// <summary>
        /// The source fundamental power factor, shared with
        /// InitiateCalcHalfCyclePowerFactorSourceFundamental.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcPowerFactorSourceFundamental(SignalIdentifier config, int numberOfCycles,
                                                                                       FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                       FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiatePowerFactorSourceFundamentalCalculatedData(numberOfCycles, quantity, avgType);
            return calcSignal;
        }

        /// <summary>
        /// The Triple variant of active power, with its own initializer.
        /// InitiateCalcHalfCycleActivePowerTriple reuses it.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcActivePowerTriple(SignalIdentifier config, int numberOfCycles,
                                                                            FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                            FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateActivePowerCalculatedDataTriple(numberOfCycles, quantity, avgType);
            return calcSignal;
        }

        /// <summary>
        /// Triple active power harmonics; the internal half-cycle version calls this same
        /// initializer.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcActivePowerHarmonicsTriple(SignalIdentifier config, int numberOfCycles,
                                                                                     FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                     FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateActivePowerHarmonicsCalculatedDataTriple(numberOfCycles, quantity, avgType);
            return calcSignal;
        }

        /// <summary>
        /// Triple fundamental active power, also called from
        /// InitiateCalcHalfCycleActivePowerFundamentalTriple.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcActivePowerFundamentalTriple(SignalIdentifier config, int numberOfCycles,
                                                                                       FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                       FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateActivePowerFundamentalCalculatedDataTriple(numberOfCycles, quantity, avgType);
            return calcSignal;
        }

        /// <summary>
        /// Triple reactive power, reused by InitiateCalcHalfCycleReactivePowerTriple.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcReactivePowerTriple(SignalIdentifier config, int numberOfCycles,
                                                                              FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                              FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateReactivePowerCalculatedDataTriple(numberOfCycles, quantity, avgType);
            return calcSignal;
        }

        /// <summary>
        /// Triple reactive power harmonics, reused by the matching internal half-cycle method.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcReactivePowerHarmonicsTriple(SignalIdentifier config, int numberOfCycles,
                                                                                       FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                       FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateReactivePowerHarmonicsCalculatedDataTriple(numberOfCycles, quantity, avgType);
            return calcSignal;
        }

        /// <summary>
        /// Triple fundamental reactive power, reused by
        /// InitiateCalcHalfCycleReactivePowerFundamentalTriple.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcReactivePowerFundamentalTriple(SignalIdentifier config, int numberOfCycles,
                                                                                              FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                              FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateReactivePowerFundamentalCalculatedDataTriple(numberOfCycles, quantity, avgType);
            return calcSignal;
        }

        /// <summary>
        /// Triple apparent power, reused by InitiateCalcHalfCycleApparentPowerTriple.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcApparentPowerTriple(SignalIdentifier config, int numberOfCycles,
                                                                              FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                              FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateApparentPowerCalculatedDataTriple(numberOfCycles, quantity, avgType);
            return calcSignal;
        }

        /// <summary>
        /// Triple apparent power harmonics, whose initializer the internal half-cycle method
        /// shares.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcApparentPowerHarmonicsTriple(SignalIdentifier config, int numberOfCycles,
                                                                                       FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                       FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateApparentPowerHarmonicsCalculatedDataTriple(numberOfCycles, quantity, avgType);
            return calcSignal;
        }

        /// <summary>
        /// Triple fundamental apparent power, shared with
        /// InitiateCalcHalfCycleApparentPowerFundamentalTriple.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcApparentPowerFundamentalTriple(SignalIdentifier config, int numberOfCycles,
                                                                                               FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                               FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateApparentPowerFundamentalCalculatedDataTriple(numberOfCycles, quantity, avgType);
            return calcSignal;
        }

        /// <summary>
        /// Triple power factor, reused by InitiateCalcHalfCyclePowerFactorTriple.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcPowerFactorTriple(SignalIdentifier config, int numberOfCycles,
                                                                            FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                            FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiatePowerFactorCalculatedDataTriple(numberOfCycles, quantity, avgType);
            return calcSignal;
        }

        /// <summary>
        /// Triple true power factor, reused by InitiateCalcHalfCyclePowerFactorTrueTriple.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcPowerFactorTrueTriple(SignalIdentifier config, int numberOfCycles,
                                                                                FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiatePowerFactorTrueCalculatedDataTriple(numberOfCycles, quantity, avgType);
            return calcSignal;
        }

        /// <summary>
        /// Triple harmonics power factor, reused by the matching internal half-cycle method.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcPowerFactorHarmonicsTriple(SignalIdentifier config, int numberOfCycles,
                                                                                     FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                     FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiatePowerFactorHarmonicsCalculatedDataTriple(numberOfCycles, quantity, avgType);
            return calcSignal;
        }

        /// <summary>
        /// Triple fundamental power factor, reused by
        /// InitiateCalcHalfCyclePowerFactorFundamentalTriple.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcPowerFactorFundamentalTriple(SignalIdentifier config, int numberOfCycles,
                                                                                       FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                       FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiatePowerFactorFundamentalCalculatedDataTriple(numberOfCycles, quantity, avgType);
            return calcSignal;
        }

        /// <summary>
        /// Triple source power factor, reused by InitiateCalcHalfCyclePowerFactorSourceTriple.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcPowerFactorSourceTriple(SignalIdentifier config, int numberOfCycles,
                                                                                  FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                  FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiatePowerFactorSourceCalculatedDataTriple(numberOfCycles, quantity, avgType);
            return calcSignal;
        }

        /// <summary>
        /// Triple true source power factor, reused by
        /// InitiateCalcHalfCyclePowerFactorTrueSourceTriple.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcPowerFactorTrueSourceTriple(SignalIdentifier config, int numberOfCycles,
                                                                                      FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                      FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiatePowerFactorTrueSourceCalculatedDataTriple(numberOfCycles, quantity, avgType);
            return calcSignal;
        }

        /// <summary>
        /// Triple source harmonics power factor, shared with its internal half-cycle counterpart.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcPowerFactorSourceHarmonicsTriple(SignalIdentifier config, int numberOfCycles,
                                                                                           FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                           FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiatePowerFactorSourceHarmonicsCalculatedDataTriple(numberOfCycles, quantity, avgType);
            return calcSignal;
        }

        /// <summary>
        /// Triple source fundamental power factor, shared with
        /// InitiateCalcHalfCyclePowerFactorSourceFundamentalTriple.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcPowerFactorSourceFundamentalTriple(SignalIdentifier config, int numberOfCycles,
                                                                                             FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                             FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiatePowerFactorSourceFundamentalCalculatedDataTriple(numberOfCycles, quantity, avgType);
            return calcSignal;
        }

        /// <summary>
        /// harmonicNumber is passed on without a range check. Which harmonic is tracked is up to
        /// the collection's initializer.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcSingleHRMS(SignalIdentifier config, int numberOfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                     int harmonicNumber, FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateSingleHRMSCalculatedData(numberOfCycles, quantity, harmonicNumber, avgType);

            return calcSignal;
        }

        /// <summary>
        /// The all-harmonics form takes no harmonicNumber. It sits on the same collection as any
        /// single-harmonic entries for this signal.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcAllHRMS(SignalIdentifier config, int numberOfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                         FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateAllHRMSCalculatedData(numberOfCycles, quantity, avgType);

            return calcSignal;
        }

        /// <summary>
        /// The percentage form of the single-harmonic statistic, with harmonicNumber passed through
        /// unchanged.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcSingleHRMSPercentage(SignalIdentifier config, int numberOfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                               int harmonicNumber, FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateSingleHRMSPercentageCalculatedData(numberOfCycles, quantity, harmonicNumber, avgType);

            return calcSignal;
        }

        /// <summary>
        /// The percentage form for all harmonics; it sets no flags here.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcAllHRMSPercentageData(SignalIdentifier config, int numberOfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateAllHRMSPercentageCalculatedData(numberOfCycles, quantity, avgType);

            return calcSignal;
        }

        /// <summary>
        /// Its initializer is separate from the full-cycle percentage one, and it also turns on
        /// half-cycle carry-over for the whole object.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcHalfCycleSingleHRMSPercentage(SignalIdentifier config, int numberOfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                         int harmonicNumber, FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateHalfCycleSingleHRMSPercenatgeCalculatedData(numberOfCycles, quantity, harmonicNumber, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// The half-cycle all-harmonics percentage. Like every HalfCycle method, it makes
        /// ResetCycles keep a cycle from now on.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcHalfCycleAllHRMSPercentage(SignalIdentifier config, int numberOfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                     FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateHalfCycleAllHRMSPercentageCalculatedData(numberOfCycles, quantity, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// A single harmonic of active power. The internal half-cycle method
        /// InitiateCalcHalfCycleSingleHarmonicActivePower calls the same initializer.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcSingleHarmonicsActivePower(SignalIdentifier signalID, int numberOfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                     int harmonicNumber, FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiateSingleHarmonicsActivePowerCalculatedData(numberOfCycles, quantity, harmonicNumber, avgType);

            return calcSignal;
        }

        /// <summary>
        /// All harmonics of active power; InitiateCalcHalfCycleAllHarmonicsActivePowerData reuses
        /// this initializer.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcAllHarmonicsActivePowerData(SignalIdentifier signalID, int numberOfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                      FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiateAllHarmonicsActivePowerCalculatedData(numberOfCycles, quantity, avgType);

            return calcSignal;
        }

        /// <summary>
        /// An internal method that calls the same initializer as InitiateCalcActivePowerTriple. The
        /// only differences visible here are the parameter named numberOfHalfCycles and the
        /// half-cycle flag.
        /// </summary>
        internal CalculatedBaseSignalCollection InitiateCalcHalfCycleActivePowerTriple(SignalIdentifier signalID, int numberOfHalfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                       FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiateActivePowerCalculatedDataTriple(numberOfHalfCycles, quantity, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// Calls InitiateActivePowerCalculatedData, exactly like InitiateCalcActivePower, and adds
        /// the half-cycle flag.
        /// </summary>
        internal CalculatedBaseSignalCollection InitiateCalcHalfCycleActivePower(SignalIdentifier signalID, int numberOfHalfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                 FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiateActivePowerCalculatedData(numberOfHalfCycles, quantity, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// Reuses the full-cycle Triple fundamental initializer and passes numberOfHalfCycles as
        /// its count.
        /// </summary>
        internal CalculatedBaseSignalCollection InitiateCalcHalfCycleActivePowerFundamentalTriple(SignalIdentifier signalID, int numberOfHalfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                                   FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiateActivePowerFundamentalCalculatedDataTriple(numberOfHalfCycles, quantity, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// Reuses the full-cycle fundamental active power initializer; the flag below is the added
        /// effect.
        /// </summary>
        internal CalculatedBaseSignalCollection InitiateCalcHalfCycleActivePowerFundamental(SignalIdentifier signalID, int numberOfHalfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                                               FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiateActivePowerFundamentalCalculatedData(numberOfHalfCycles, quantity, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// Reuses the full-cycle Triple harmonics initializer with the half-cycle count.
        /// </summary>
        internal CalculatedBaseSignalCollection InitiateCalcHalfCycleActivePowerHarmonicsTriple(SignalIdentifier signalID, int numberOfHalfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                                FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiateActivePowerHarmonicsCalculatedDataTriple(numberOfHalfCycles, quantity, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// Reuses the full-cycle active power harmonics initializer and turns on carry-over.
        /// </summary>
        internal CalculatedBaseSignalCollection InitiateCalcHalfCycleActivePowerHarmonics(SignalIdentifier signalID, int numberOfHalfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                          FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiateActivePowerHarmonicsCalculatedData(numberOfHalfCycles, quantity, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// The count parameter here is named numberOfCycles, not numberOfHalfCycles, but it is
        /// passed the same way to the shared all-harmonics initializer.
        /// </summary>
        internal CalculatedBaseSignalCollection InitiateCalcHalfCycleAllHarmonicsActivePowerData(SignalIdentifier signalID, int numberOfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                              FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiateAllHarmonicsActivePowerCalculatedData(numberOfCycles, quantity, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// Reuses the single-harmonic active power initializer, with harmonicNumber and the
        /// half-cycle count passed through.
        /// </summary>
        internal CalculatedBaseSignalCollection InitiateCalcHalfCycleSingleHarmonicActivePower(SignalIdentifier signalID, int numberOfHalfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                               int harmonicNumber, FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiateSingleHarmonicsActivePowerCalculatedData(numberOfHalfCycles, quantity, harmonicNumber, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// A single harmonic of reactive power, whose initializer the internal half-cycle version
        /// also calls.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcSingleHarmonicsReactivePower(SignalIdentifier signalID, int numberOfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                       int harmonicNumber, FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiateSingleHarmonicsReactivePowerCalculatedData(numberOfCycles, quantity, harmonicNumber, avgType);

            return calcSignal;
        }

        /// <summary>
        /// All harmonics of reactive power, shared with
        /// InitiateCalcHalfCycleAllHarmonicsReactivePowerData.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcAllHarmonicsReactivePowerData(SignalIdentifier signalID, int numberOfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                        FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiateAllHarmonicsReactivePowerCalculatedData(numberOfCycles, quantity, avgType);

            return calcSignal;
        }

        /// <summary>
        /// Calls the same initializer as InitiateCalcReactivePowerTriple, with a half-cycle count
        /// and the flag set.
        /// </summary>
        internal CalculatedBaseSignalCollection InitiateCalcHalfCycleReactivePowerTriple(SignalIdentifier signalID, int numberOfHalfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                         FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiateReactivePowerCalculatedDataTriple(numberOfHalfCycles, quantity, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// Calls the reactive power initializer used by InitiateCalcReactivePower and adds
        /// half-cycle carry-over.
        /// </summary>
        internal CalculatedBaseSignalCollection InitiateCalcHalfCycleReactivePower(SignalIdentifier signalID, int numberOfHalfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                   FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiateReactivePowerCalculatedData(numberOfHalfCycles, quantity, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// Reuses the Triple fundamental reactive power initializer, passing numberOfHalfCycles.
        /// </summary>
        internal CalculatedBaseSignalCollection InitiateCalcHalfCycleReactivePowerFundamentalTriple(SignalIdentifier signalID, int numberOfHalfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                                    FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiateReactivePowerFundamentalCalculatedDataTriple(numberOfHalfCycles, quantity, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// Reuses the fundamental reactive power initializer; the flag is the only extra step.
        /// </summary>
        internal CalculatedBaseSignalCollection InitiateCalcHalfCycleReactivePowerFundamental(SignalIdentifier signalID, int numberOfHalfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                              FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiateReactivePowerFundamentalCalculatedData(numberOfHalfCycles, quantity, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// Reuses the Triple reactive power harmonics initializer with the half-cycle count.
        /// </summary>
        internal CalculatedBaseSignalCollection InitiateCalcHalfCycleReactivePowerHarmonicsTriple(SignalIdentifier signalID, int numberOfHalfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                                   FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiateReactivePowerHarmonicsCalculatedDataTriple(numberOfHalfCycles, quantity, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// Reuses the reactive power harmonics initializer and turns on carry-over.
        /// </summary>
        internal CalculatedBaseSignalCollection InitiateCalcHalfCycleReactivePowerHarmonics(SignalIdentifier signalID, int numberOfHalfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                            FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiateReactivePowerHarmonicsCalculatedData(numberOfHalfCycles, quantity, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// Its count parameter is named numberOfCycles, and it goes to the same all-harmonics
        /// reactive initializer as the full-cycle method.
        /// </summary>
        internal CalculatedBaseSignalCollection InitiateCalcHalfCycleAllHarmonicsReactivePowerData(SignalIdentifier signalID, int numberOfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                                   FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiateAllHarmonicsReactivePowerCalculatedData(numberOfCycles, quantity, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// Reuses the single-harmonic reactive power initializer, passing harmonicNumber unchanged.
        /// </summary>
        internal CalculatedBaseSignalCollection InitiateCalcHalfCycleSingleHarmonicReactivePower(SignalIdentifier signalID, int numberOfHalfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                                 int harmonicNumber, FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiateSingleHarmonicsReactivePowerCalculatedData(numberOfHalfCycles, quantity, harmonicNumber, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// A single harmonic of apparent power, whose initializer is shared with
        /// InitiateCalcHalfCycleSingleHarmonicApparentPower.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcSingleHarmonicsApparentPower(SignalIdentifier signalID, int numberOfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                       int harmonicNumber, FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiateSingleHarmonicsApparentPowerCalculatedData(numberOfCycles, quantity, harmonicNumber, avgType);

            return calcSignal;
        }

        /// <summary>
        /// All harmonics of apparent power, shared with
        /// InitiateCalcHalfCycleAllHarmonicsApparentPowerData.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcAllHarmonicsApparentPowerData(SignalIdentifier signalID, int numberOfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                        FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiateAllHarmonicsApparentPowerCalculatedData(numberOfCycles, quantity, avgType);

            return calcSignal;
        }

        /// <summary>
        /// Calls the same initializer as InitiateCalcApparentPowerTriple and sets the half-cycle
        /// flag.
        /// </summary>
        internal CalculatedBaseSignalCollection InitiateCalcHalfCycleApparentPowerTriple(SignalIdentifier signalID, int numberOfHalfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                         FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiateApparentPowerCalculatedDataTriple(numberOfHalfCycles, quantity, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// Calls the apparent power initializer used by InitiateCalcApparentPower, plus the flag.
        /// </summary>
        internal CalculatedBaseSignalCollection InitiateCalcHalfCycleApparentPower(SignalIdentifier signalID, int numberOfHalfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                   FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiateApparentPowerCalculatedData(numberOfHalfCycles, quantity, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// Reuses the Triple fundamental apparent power initializer with the half-cycle count.
        /// </summary>
        internal CalculatedBaseSignalCollection InitiateCalcHalfCycleApparentPowerFundamentalTriple(SignalIdentifier signalID, int numberOfHalfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                                    FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiateApparentPowerFundamentalCalculatedDataTriple(numberOfHalfCycles, quantity, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// Reuses the fundamental apparent power initializer and turns on carry-over.
        /// </summary>
        internal CalculatedBaseSignalCollection InitiateCalcHalfCycleApparentPowerFundamental(SignalIdentifier signalID, int numberOfHalfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                              FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiateApparentPowerFundamentalCalculatedData(numberOfHalfCycles, quantity, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// Reuses the Triple apparent power harmonics initializer with the half-cycle count.
        /// </summary>
        internal CalculatedBaseSignalCollection InitiateCalcHalfCycleApparentPowerHarmonicsTriple(SignalIdentifier signalID, int numberOfHalfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                                   FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiateApparentPowerHarmonicsCalculatedDataTriple(numberOfHalfCycles, quantity, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// Reuses the apparent power harmonics initializer; the flag is the extra step.
        /// </summary>
        internal CalculatedBaseSignalCollection InitiateCalcHalfCycleApparentPowerHarmonics(SignalIdentifier signalID, int numberOfHalfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                            FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiateApparentPowerHarmonicsCalculatedData(numberOfHalfCycles, quantity, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// Its count parameter is named numberOfCycles and goes to the shared all-harmonics
        /// apparent power initializer.
        /// </summary>
        internal CalculatedBaseSignalCollection InitiateCalcHalfCycleAllHarmonicsApparentPowerData(SignalIdentifier signalID, int numberOfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                                   FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiateAllHarmonicsApparentPowerCalculatedData(numberOfCycles, quantity, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// Reuses the single-harmonic apparent power initializer, passing harmonicNumber through.
        /// </summary>
        internal CalculatedBaseSignalCollection InitiateCalcHalfCycleSingleHarmonicApparentPower(SignalIdentifier signalID, int numberOfHalfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                                 int harmonicNumber, FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiateSingleHarmonicsApparentPowerCalculatedData(numberOfHalfCycles, quantity, harmonicNumber, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// A single harmonic of power factor, whose initializer
        /// InitiateCalcHalfCycleSingleHarmonicPowerFactor also calls.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcSingleHarmonicsPowerFactor(SignalIdentifier signalID, int numberOfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                     int harmonicNumber, FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiateSingleHarmonicsPowerFactorCalculatedData(numberOfCycles, quantity, harmonicNumber, avgType);

            return calcSignal;
        }

        /// <summary>
        /// All harmonics of power factor, shared with
        /// InitiateCalcHalfCycleAllHarmonicsPowerFactorData.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcAllHarmonicsPowerFactorData(SignalIdentifier signalID, int numberOfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                       FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiateAllHarmonicsPowerFactorCalculatedData(numberOfCycles, quantity, avgType);

            return calcSignal;
        }

        /// <summary>
        /// Calls the same initializer as InitiateCalcPowerFactorTriple and adds the half-cycle
        /// flag.
        /// </summary>
        internal CalculatedBaseSignalCollection InitiateCalcHalfCyclePowerFactorTriple(SignalIdentifier signalID, int numberOfHalfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                       FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiatePowerFactorCalculatedDataTriple(numberOfHalfCycles, quantity, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// Calls the same initializer as InitiateCalcPowerFactorTrueTriple and adds the flag.
        /// </summary>
        internal CalculatedBaseSignalCollection InitiateCalcHalfCyclePowerFactorTrueTriple(SignalIdentifier signalID, int numberOfHalfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                       FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiatePowerFactorTrueCalculatedDataTriple(numberOfHalfCycles, quantity, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// Calls the plain power factor initializer with the half-cycle count.
        /// </summary>
        internal CalculatedBaseSignalCollection InitiateCalcHalfCyclePowerFactor(SignalIdentifier signalID, int numberOfHalfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                 FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiatePowerFactorCalculatedData(numberOfHalfCycles, quantity, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// Calls the true power factor initializer and turns on carry-over.
        /// </summary>
        internal CalculatedBaseSignalCollection InitiateCalcHalfCyclePowerFactorTrue(SignalIdentifier signalID, int numberOfHalfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                  FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiatePowerFactorTrueCalculatedData(numberOfHalfCycles, quantity, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// Reuses the Triple fundamental power factor initializer with the half-cycle count.
        /// </summary>
        internal CalculatedBaseSignalCollection InitiateCalcHalfCyclePowerFactorFundamentalTriple(SignalIdentifier signalID, int numberOfHalfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                                  FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiatePowerFactorFundamentalCalculatedDataTriple(numberOfHalfCycles, quantity, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// Reuses the fundamental power factor initializer; the flag is the extra step.
        /// </summary>
        internal CalculatedBaseSignalCollection InitiateCalcHalfCyclePowerFactorFundamental(SignalIdentifier signalID, int numberOfHalfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                            FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiatePowerFactorFundamentalCalculatedData(numberOfHalfCycles, quantity, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// Reuses the Triple harmonics power factor initializer with the half-cycle count.
        /// </summary>
        internal CalculatedBaseSignalCollection InitiateCalcHalfCyclePowerFactorHarmonicsTriple(SignalIdentifier signalID, int numberOfHalfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                                  FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiatePowerFactorHarmonicsCalculatedDataTriple(numberOfHalfCycles, quantity, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// Reuses the harmonics power factor initializer and turns on carry-over.
        /// </summary>
        internal CalculatedBaseSignalCollection InitiateCalcHalfCyclePowerFactorHarmonics(SignalIdentifier signalID, int numberOfHalfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                           FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiatePowerFactorHarmonicsCalculatedData(numberOfHalfCycles, quantity, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// Its count parameter is named numberOfCycles and goes to the shared all-harmonics power
        /// factor initializer.
        /// </summary>
        internal CalculatedBaseSignalCollection InitiateCalcHalfCycleAllHarmonicsPowerFactorData(SignalIdentifier signalID, int numberOfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                                   FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiateAllHarmonicsPowerFactorCalculatedData(numberOfCycles, quantity, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// Reuses the single-harmonic power factor initializer, passing harmonicNumber through.
        /// </summary>
        internal CalculatedBaseSignalCollection InitiateCalcHalfCycleSingleHarmonicPowerFactor(SignalIdentifier signalID, int numberOfHalfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                                 int harmonicNumber, FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiateSingleHarmonicsPowerFactorCalculatedData(numberOfHalfCycles, quantity, harmonicNumber, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// A single harmonic of source power factor, shared with the internal half-cycle version.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcSingleHarmonicsPowerFactorSource(SignalIdentifier signalID, int numberOfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                           int harmonicNumber, FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiateSingleHarmonicsPowerFactorSourceCalculatedData(numberOfCycles, quantity, harmonicNumber, avgType);

            return calcSignal;
        }

        /// <summary>
        /// All harmonics of source power factor, shared with
        /// InitiateCalcHalfCycleAllHarmonicsPowerFactorSourceData.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcAllHarmonicsPowerFactorSourceData(SignalIdentifier signalID, int numberOfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                      FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiateAllHarmonicsPowerFactorSourceCalculatedData(numberOfCycles, quantity, avgType);

            return calcSignal;
        }

        /// <summary>
        /// Calls the same initializer as InitiateCalcPowerFactorSourceTriple and adds the
        /// half-cycle flag.
        /// </summary>
        internal CalculatedBaseSignalCollection InitiateCalcHalfCyclePowerFactorSourceTriple(SignalIdentifier signalID, int numberOfHalfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                             FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiatePowerFactorSourceCalculatedDataTriple(numberOfHalfCycles, quantity, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// Calls the same initializer as InitiateCalcPowerFactorTrueSourceTriple and adds the flag.
        /// </summary>
        internal CalculatedBaseSignalCollection InitiateCalcHalfCyclePowerFactorTrueSourceTriple(SignalIdentifier signalID, int numberOfHalfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                                 FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiatePowerFactorTrueSourceCalculatedDataTriple(numberOfHalfCycles, quantity, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// Calls the source power factor initializer with the half-cycle count.
        /// </summary>
        internal CalculatedBaseSignalCollection InitiateCalcHalfCyclePowerFactorSource(SignalIdentifier signalID, int numberOfHalfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                       FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiatePowerFactorSourceCalculatedData(numberOfHalfCycles, quantity, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// Calls the true source power factor initializer and turns on carry-over.
        /// </summary>
        internal CalculatedBaseSignalCollection InitiateCalcHalfCyclePowerFactorTrueSource(SignalIdentifier signalID, int numberOfHalfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                        FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiatePowerFactorTrueSourceCalculatedData(numberOfHalfCycles, quantity, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// Reuses the Triple source fundamental initializer with the half-cycle count.
        /// </summary>
        internal CalculatedBaseSignalCollection InitiateCalcHalfCyclePowerFactorSourceFundamentalTriple(SignalIdentifier signalID, int numberOfHalfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                                        FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiatePowerFactorSourceFundamentalCalculatedDataTriple(numberOfHalfCycles, quantity, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// Reuses the source fundamental power factor initializer; the flag is the extra step.
        /// </summary>
        internal CalculatedBaseSignalCollection InitiateCalcHalfCyclePowerFactorSourceFundamental(SignalIdentifier signalID, int numberOfHalfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                                  FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiatePowerFactorSourceFundamentalCalculatedData(numberOfHalfCycles, quantity, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// Reuses the Triple source harmonics initializer with the half-cycle count.
        /// </summary>
        internal CalculatedBaseSignalCollection InitiateCalcHalfCyclePowerFactorSourceHarmonicsTriple(SignalIdentifier signalID, int numberOfHalfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                                       FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiatePowerFactorSourceHarmonicsCalculatedDataTriple(numberOfHalfCycles, quantity, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// Reuses the source harmonics power factor initializer and turns on carry-over.
        /// </summary>
        internal CalculatedBaseSignalCollection InitiateCalcHalfCyclePowerFactorSourceHarmonics(SignalIdentifier signalID, int numberOfHalfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                                FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiatePowerFactorSourceHarmonicsCalculatedData(numberOfHalfCycles, quantity, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// Its count parameter is named numberOfCycles and goes to the shared all-harmonics source
        /// initializer.
        /// </summary>
        internal CalculatedBaseSignalCollection InitiateCalcHalfCycleAllHarmonicsPowerFactorSourceData(SignalIdentifier signalID, int numberOfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                                   FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiateAllHarmonicsPowerFactorSourceCalculatedData(numberOfCycles, quantity, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// Reuses the single-harmonic source power factor initializer, passing harmonicNumber
        /// through.
        /// </summary>
        internal CalculatedBaseSignalCollection InitiateCalcHalfCycleSingleHarmonicPowerFactorSource(SignalIdentifier signalID, int numberOfHalfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                                 int harmonicNumber, FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiateSingleHarmonicsPowerFactorSourceCalculatedData(numberOfHalfCycles, quantity, harmonicNumber, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        //angle
        public CalculatedBaseSignalCollection InitiateCalcSingleHarmonicsAngle(SignalIdentifier config, int numberOfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                                      int harmonicNumber, FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            // The angle of one harmonic. harmonicNumber goes to the collection without a check.
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateSingleHarmonicsAngleCalculatedData(numberOfCycles, quantity, harmonicNumber, avgType);

            return calcSignal;
        }

        /// <summary>
        /// The all-harmonics angle is the only angle form that also receives the base frequency,
        /// passed on as freqEnum.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcAllHarmonicsAngle(SignalIdentifier config, int numberOfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                    FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType, FENROBEX.Data.Measurements.Enums.BaseFrequencyEnum freqEnum)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateAllHarmonicsAngleCalculatedData(numberOfCycles, quantity, avgType, freqEnum);

            return calcSignal;
        }

        //angle relative to v1
        
        public CalculatedBaseSignalCollection InitiateCalcSingleHarmonicsAngleRelativeToV1(SignalIdentifier config, int numberOfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                                      int harmonicNumber, FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            // The relative-to-V1 form of the single-harmonic angle, with its own initializer.
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateSingleHarmonicsAngleRelativeToV1CalculatedData(numberOfCycles, quantity, harmonicNumber, avgType);

            return calcSignal;
        }

        /// <summary>
        /// The relative-to-V1 form for all harmonics, which also takes freqEnum.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcAllHarmonicsAngleRelativeToV1(SignalIdentifier config, int numberOfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                    FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType, FENROBEX.Data.Measurements.Enums.BaseFrequencyEnum freqEnum)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateAllHarmonicsAngleRelativeToV1CalculatedData(numberOfCycles, quantity, avgType, freqEnum);

            return calcSignal;
        }

        //energy
        public CalculatedBaseSignalCollection InitiateCalcActiveEnergyIn(SignalIdentifier config, int numberOfCycles,
                                                                  FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                   FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            // Incoming active energy on the shared per-signal collection. Energy statistics never
            // set the carry-over flags.
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateActiveEnergyInCalculatedData(numberOfCycles, quantity, avgType);
            return calcSignal;
        }

        /// <summary>
        /// The Triple form of incoming active energy, with its own initializer.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcActiveEnergyInTriple(SignalIdentifier config, int numberOfCycles,
                                                                                FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                 FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateActiveEnergyInCalculatedDataTriple(numberOfCycles, quantity, avgType);
            return calcSignal;
        }

        /// <summary>
        /// Outgoing active energy, configured by the same three arguments as the incoming form.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcActiveEnergyOut(SignalIdentifier config, int numberOfCycles,
                                                                   FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                    FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateActiveEnergyOutCalculatedData(numberOfCycles, quantity, avgType);
            return calcSignal;
        }

        /// <summary>
        /// The Triple form of outgoing active energy.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcActiveEnergyOutTriple(SignalIdentifier config, int numberOfCycles,
                                                                           FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                            FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateActiveEnergyOutCalculatedDataTriple(numberOfCycles, quantity, avgType);
            return calcSignal;
        }

        /// <summary>
        /// Incoming reactive energy on the shared collection.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcReactiveEnergyIn(SignalIdentifier config, int numberOfCycles,
                                                                   FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                    FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateReactiveEnergyInCalculatedData(numberOfCycles, quantity, avgType);
            return calcSignal;
        }

        /// <summary>
        /// The Triple form of incoming reactive energy.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcReactiveEnergyInTriple(SignalIdentifier config, int numberOfCycles,
                                                                           FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                            FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateReactiveEnergyInCalculatedDataTriple(numberOfCycles, quantity, avgType);
            return calcSignal;
        }

        /// <summary>
        /// Outgoing reactive energy, the counterpart of the incoming form.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcReactiveEnergyOut(SignalIdentifier config, int numberOfCycles,
                                                                   FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                    FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateReactiveEnergyOutCalculatedData(numberOfCycles, quantity, avgType);
            return calcSignal;
        }

        /// <summary>
        /// The Triple form of outgoing reactive energy.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcReactiveEnergyOutTriple(SignalIdentifier config, int numberOfCycles,
                                                                   FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                    FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateReactiveEnergyOutCalculatedDataTriple(numberOfCycles, quantity, avgType);
            return calcSignal;
        }

        /// <summary>
        /// Apparent energy; it has no in and out split, unlike active and reactive energy.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcApparentEnergy(SignalIdentifier config, int numberOfCycles,
                                                                  FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                   FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateApparentEnergyCalculatedData(numberOfCycles, quantity, avgType);
            return calcSignal;
        }

        /// <summary>
        /// The Triple form of apparent energy.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcApparentEnergyTriple(SignalIdentifier config, int numberOfCycles,
                                                                         FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                          FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateApparentEnergyCalculatedDataTriple(numberOfCycles, quantity, avgType);
            return calcSignal;
        }

        /// <summary>
        /// The full-cycle phasor. InitiateCalcHalfCyclePhasor uses a separate initializer and sets
        /// the half-cycle flag.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcPhasor(SignalIdentifier signalID, int numberOfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                 FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiatePhasorCalculatedData(numberOfCycles, quantity, avgType);

            return calcSignal;
        }

        /// <summary>
        /// Takes only the signal, like the waveform methods, with no count or average type.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateTimeCalc(SignalIdentifier signalID)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiateTimeCalculatedData();

            return calcSignal;
        }

        public CalculatedBaseSignalCollection InitiateCalcFrequencyByPhase(SignalIdentifier signalID, int numberOfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity, FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            // Registers the frequency-by-phase data, which ClearCalulatedSignals checks for when
            // it decides which signals get a snapshot.
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiateFrequencyPhaseCalculatedData(numberOfCycles, quantity, avgType);
            // Frequency by phase needs the state of the previous cycle, so it turns on half-cycle
            // carry-over.
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// Restores the saved frequency-by-phase state into newly initiated collections. Call it
        /// after InitiateCalcFrequencyByPhase for the new data object. The saved map is emptied so
        /// the state is applied only once.
        /// </summary>
        public void InitFreqByPhasePrevData()
        {
            // Only keys that were initiated again for the new data object receive a snapshot, and
            // their four fields are overwritten as one set.
            foreach (KeyValuePair<SignalIdentifier, FreqByPhaseData> item in _prevCalculatedSignals)
            {
                CalculatedBaseSignalCollection collection;
                // Unlike InitFlickerPrevData, this does not check that the matched collection
                // initiated frequency by phase; the fields are written into any collection with
                // that key.
                if (_calculatedSignals.TryGetValue(item.Key, out collection))
                {
                    collection._isFirstCycleInNewDOAfterPrevDO = item.Value._isFirstCycleInNewDOAfterPrevDO;
                    collection._isNeedToCalcAvgForFreqByPhase = item.Value._isNeedToCalcAvgForFreqByPhase;
                    collection._prevValueFreqByPhase = item.Value._prevValueFreqByPhase;
                    collection._nextValueFreqByPhase = item.Value._nextValueFreqByPhase;
                }
            }
            //init prev collection
            _prevCalculatedSignals.Clear();
        }

        //half cycle methods

        public CalculatedBaseSignalCollection InitiateCalcHalfCycleRMS(SignalIdentifier config, int numberOfCycles,
                                                          FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                          FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            // The half-cycle RMS, with an initializer separate from the full-cycle
            // InitiateCalcRMS.
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateHalfCycleRMSCalculatedData(numberOfCycles, quantity, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// The half-cycle non-fundamental RMS; its initializer is distinct from the full-cycle one.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcHalfCycleRMSNonFundamental(SignalIdentifier config, int numberOfCycles,
                                                                                   FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                   FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateHalfCycleRMSNonFundamentalCalculatedData(numberOfCycles, quantity, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// The half-cycle fundamental RMS, which sets the flag that makes ResetCycles keep one
        /// cycle.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcHalfCycleRMSFundamental(SignalIdentifier config, int numberOfCycles,
                                                                                    FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                    FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateHalfCycleRMSFundamentalCalculatedData(numberOfCycles, quantity, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// The RW form of half-cycle RMS, with its own initializer and the same carry-over effect.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcHalfCycleRMSRW(SignalIdentifier config, int numberOfCycles,
                                                           FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                           FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateHalfCycleRMSRWCalculatedData(numberOfCycles, quantity, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// Half-cycle THD, separate from InitiateCalcTHD.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcHalfCycleTHD(SignalIdentifier config, int numberOfCycles,
                                                                       FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                       FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateHalfCycleTHDCalculatedData(numberOfCycles, quantity, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// Half-cycle odd THD, separate from the full-cycle odd variant.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcHalfCycleTHDOdd(SignalIdentifier config, int numberOfCycles,
                                                                          FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                          FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateHalfCycleTHDOddCalculatedData(numberOfCycles, quantity, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// Half-cycle even THD, separate from the full-cycle even variant.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcHalfCycleTHDEven(SignalIdentifier config, int numberOfCycles,
                                                                           FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                           FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateHalfCycleTHDEvenCalculatedData(numberOfCycles, quantity, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// Half-cycle K factor with its own initializer.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcHalfCycleKFactor(SignalIdentifier config, int numberOfCycles,
                                                                           FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                           FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateHalfCycleKFactorCalculatedData(numberOfCycles, quantity, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// Half-cycle crest factor with its own initializer.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcHalfCycleCrestFactor(SignalIdentifier config, int numberOfCycles,
                                                                           FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                           FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateHalfCycleCrestFactorCalculatedData(numberOfCycles, quantity, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// A half-cycle positive sequence. The name puts HalfCycle at the end, but it sets the flag
        /// just like the HalfCycle-prefixed methods.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcPositiveSequenceHalfCycle(SignalIdentifier config, int numberOfCycles,
                                                                           FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                           FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiatePositiveSequenceCalculatedDataHalfCycle(numberOfCycles, quantity, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// Half-cycle negative sequence with its own initializer.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcNegativeSequenceHalfCycle(SignalIdentifier config, int numberOfCycles,
                                                                                    FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                    FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateNegativeSequenceCalculatedDataHalfCycle(numberOfCycles, quantity, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// Half-cycle zero sequence with its own initializer.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcZeroSequenceHalfCycle(SignalIdentifier config, int numberOfCycles,
                                                                                FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateZeroSequenceCalculatedDataHalfCycle(numberOfCycles, quantity, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// Half-cycle unbalance with its own initializer.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcUnbalanceHalfCycle(SignalIdentifier config, int numberOfCycles,
                                                                             FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                             FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateUnbalanceCalculatedDataHalfCycle(numberOfCycles, quantity, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// Half-cycle zero unbalance with its own initializer.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcZeroUnbalanceHalfCycle(SignalIdentifier config, int numberOfCycles,
                                                                                 FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                                 FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateZeroUnbalanceCalculatedDataHalfCycle(numberOfCycles, quantity, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// The half-cycle phasor, distinct from InitiatePhasorCalculatedData.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcHalfCyclePhasor(SignalIdentifier signalID, int numberOfCycles,
                                                                          FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                          FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiateHalfCyclePhasorCalculatedData(numberOfCycles, quantity, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// Half-cycle single-harmonic RMS; harmonicNumber is passed through unchanged.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcHalfCycleSingleHRMS(SignalIdentifier config, int numberOfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                              int harmonicNumber, FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateHalfCycleSingleHRMSCalculatedData(numberOfCycles, quantity, harmonicNumber, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// Half-cycle all-harmonics RMS; it takes no harmonicNumber.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcHalfCycleAllHRMS(SignalIdentifier config, int numberOfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity,
                                                                      FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(config);
            calcSignal.InitiateHalfCycleAllHRMSCalculatedData(numberOfCycles, quantity, avgType);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// The half-cycle waveform cycle statistics. nominal is passed on, and the half-cycle flag
        /// is set like the other half-cycle methods.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalcHalfCycleWaveformCycleStatistics(SignalIdentifier signalID, double nominal)
        {
            CalculatedBaseSignalCollection calcSignal = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            calcSignal.InitiateHalfCycleWaveformCycleStatisticsCalculatedData(nominal);
            _isHalfCycleNeeded = true;

            return calcSignal;
        }

        /// <summary>
        /// Get-or-create keyed by signal identifier. Repeated calls return the same collection,
        /// never a duplicate entry.
        /// </summary>
        private CalculatedBaseSignalCollection GetCalculatedBaseSignalCollectionBySignalID(SignalIdentifier signalD)
        {
            CalculatedBaseSignalCollection calcCollection;

            // The map's default equality comparer for SignalIdentifier decides what counts as the
            // same signal, so identifiers that compare equal share one collection.
            if (_calculatedSignals.TryGetValue(signalD, out calcCollection) == false)
            {
                calcCollection = new CalculatedBaseSignalCollection();
                // Add follows a failed TryGetValue on the same key, so it does not meet an
                // existing entry here.
                _calculatedSignals.Add(signalD, calcCollection);
            }

            return calcCollection;
        }

        /// <summary>
        /// Splits a copy of the list into batches of at most 1000 cycles. The last batch is always
        /// added, so the result has at least one batch, which is empty when there are no cycles.
        /// Exactly 1000 cycles give one batch of 1000, because the loop runs only while more than
        /// 1000 remain.
        /// </summary>
        private List<SignalsCyclesGroup> GetSignalsCyclesGroups()
        {
            List<SignalsCyclesGroup> signalsCyclesGroups = new List<SignalsCyclesGroup>();
            // Works on a copy, so removing ranges does not change _collectionData.
            List<SignalsCycle> cyclesList = new List<SignalsCycle>(_collectionData);

            // Read once, so every full batch in one split has the same size.
            int countToCompute = GetNumberOfCyclesToCompute();

            int i = 0;

            // Worked example: 2001 cycles give batches of 1000, 1000 and 1, and 0 cycles give one
            // empty batch.
            while (cyclesList.Count > countToCompute)
            {
                // Each round takes the first batch off the front of the copy with GetRange, then
                // removes it with RemoveRange, which keeps the original order.
                List<SignalsCycle> cyclesFoGroup = cyclesList.GetRange(0, countToCompute);
                SignalsCyclesGroup group = new SignalsCyclesGroup(i);
                group.SignalCycles.AddRange(cyclesFoGroup);
                signalsCyclesGroups.Add(group);
                cyclesList.RemoveRange(0, countToCompute);
                i++;
            }

            SignalsCyclesGroup lastGroup = new SignalsCyclesGroup(i);
            // Whatever is left after the full batches stays in order and becomes the last batch.
            lastGroup.SignalCycles.AddRange(cyclesList);
            signalsCyclesGroups.Add(lastGroup);

            return signalsCyclesGroups;
        }

        /// <summary>
        /// Single place that sets the batch size for the parallel calculation.
        /// </summary>
        private int GetNumberOfCyclesToCompute()
        {
            // Returns the constant unchanged. Changing the value here changes the split for
            // Calculate, CalculateAsync and CalculateAsyncAndWait alike.
            return DEFAULT_NUMBER_OF_CYCLE_TO_COMPUTE;
        }
    }
}
