/*
 * Accumulates per-harmonic apparent power and two power-factor series (one built with a false
 * flag, one with a true flag) from each cycle signal into calculated-data objects, which are
 * averaged when closed. Each Initiate method creates its target on the first call, registers the
 * matching SummUp and UpdateNumOfCycles methods in _summUpParameterList and
 * _updateNumOfCyclesList, and then adds a quantity. Every SummUp method accepts either a
 * SignalCyclePower, which has one value per harmonic, or a SignalHalfCyclePower, which has an
 * array of values per harmonic. It maps harmonic numbers to array positions, pushes values into
 * the targets, and closes them when the caller flags the last summation. Single-harmonic targets
 * are keyed by harmonic number in dictionaries, while the all-harmonics targets are one object
 * each.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Server.MathProcessor.CycleCalculations.OneCycleSignals.HalfCycleSignals;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.CycleSignals;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces;

namespace FENROBEX.Server.MathProcessor.CalculatedData.Collections
{
    public partial class CalculatedBaseSignalCollection
    {
        /// <summary>
        /// Pushes this cycle's apparent power into every object in
        /// _calculatedDataApparentPowerSingleHarmonics. On every path the third SummUp argument is
        /// false, because closing is done by an explicit CloseCalculatedData call instead. If cycle
        /// is neither SignalCyclePower nor SignalHalfCyclePower, nothing is summed or closed, even
        /// when doCloseSummUP is true. binaryIndex is only passed through.
        /// </summary>
        public void SingleHarmonicsApparentPowerSummUp(ICycleSignal cycle, double duration, bool doCloseSummUP, int binaryIndex)
        {
            int[] harmonics;
            // Maps harmonic number to its position in the value arrays, so tracked harmonics are
            // found whatever order the cycle reports them in. For example, harmonics {1, 3, 5}
            // give 1→0, 3→1, 5→2. If a number repeats, the indexer keeps its last position.
            Dictionary<int, int> harmonicsDictionary = new Dictionary<int, int>();

            // The as-cast yields null for any other type, which sends half-cycle signals to the
            // else branch instead of throwing.
            SignalCyclePower cyclePower = cycle as SignalCyclePower;
            if (cyclePower != null)
            {
                double[] signalHarmonicsPowerValue;
                // Harmonic numbers and values come back as parallel arrays: harmonics[i] belongs
                // to signalHarmonicsPowerValue[i].
                cyclePower.GetAllHarmonicsApparentPowerValue(out harmonics, out signalHarmonicsPowerValue);
                for (int i = 0; i < harmonics.Length; i++)
                {
                    harmonicsDictionary[harmonics[i]] = i;
                }

                // Both branches push exactly one sample per tracked harmonic. The close branch
                // additionally closes each object right after its sample, so the last cycle is
                // included before averaging.
                if (doCloseSummUP)
                {
                    //On last summUp we want to close and average out parameters
                    foreach (KeyValuePair<int, CalculatedDataHarmonic> pair in _calculatedDataApparentPowerSingleHarmonics)
                    {
                        // A tracked harmonic the cycle did not report still gets a sample of 0, so
                        // every object receives one sample per cycle. For example, tracked key 7
                        // with cycle harmonics {1, 3, 5} sums 0.
                        double val = 0d;
                        int index;
                        if (harmonicsDictionary.TryGetValue(pair.Key, out index))
                        {
                            val = signalHarmonicsPowerValue[index];
                        }
                        // The false argument keeps SummUp from closing on its own; the close
                        // happens on the next line.
                        pair.Value.SummUp(val,
                                            duration, false, binaryIndex);
                        // CloseCalculatedData must come after SummUp, or the final cycle's value
                        // would be left out of the closed result.
                        pair.Value.CloseCalculatedData();
                    }
                }
                else
                {
                    //Else it's simply a summUp to all parameters
                    foreach (KeyValuePair<int, CalculatedDataHarmonic> pair in _calculatedDataApparentPowerSingleHarmonics)
                    {
                        // Same zero default as the close branch, which keeps per-harmonic sample
                        // counts equal across cycles whether or not a harmonic appeared.
                        double val = 0d;
                        int index;
                        if (harmonicsDictionary.TryGetValue(pair.Key, out index))
                        {
                            val = signalHarmonicsPowerValue[index];
                        }
                        pair.Value.SummUp(val,
                                            duration, false, binaryIndex);
                    }
                }

            }
            else
            {
                // Reached only when cycle is not a SignalCyclePower; a cycle that is neither type
                // falls through with no effect.
                SignalHalfCyclePower halfCyclePower = cycle as SignalHalfCyclePower;
                if (halfCyclePower != null)
                {
                    // The harmonic list comes from HarmonicsStruct and lines up with the outer
                    // index of the jagged value array below.
                    harmonics = halfCyclePower.HarmonicsStruct.HarmonicList;
                    // One inner array per harmonic; how many entries each holds is decided by
                    // SignalHalfCyclePower.
                    double[][] signalHarmonicsPowerValues = halfCyclePower.ApparentPowerPerHarmonicValue;
                    // When IsEqualSignals is true, only entry 0 of each inner array is read.
                    bool equalSignals = halfCyclePower.IsEqualSignals;
                    for (int i = 0; i < harmonics.Length; i++)
                    {
                        harmonicsDictionary[harmonics[i]] = i;
                    }

                    // Unlike the full-cycle path, a tracked harmonic missing from the half-cycle
                    // list gets no sample at all here, yet it is still closed below.
                    if (doCloseSummUP)
                    {
                        //On last summUp we want to close and average out parameters
                        foreach (KeyValuePair<int, CalculatedDataHarmonic> pair in _calculatedDataApparentPowerSingleHarmonics)
                        {
                            int index;
                            if (harmonicsDictionary.TryGetValue(pair.Key, out index))
                            {
                                // The equal-signals case sums entry 0 twice. It therefore adds two
                                // samples, the same count a two-entry array gives in the other
                                // branch.
                                if (equalSignals)
                                {
                                    pair.Value.SummUp(signalHarmonicsPowerValues[index][0],
                                                        duration, false, binaryIndex);
                                    pair.Value.SummUp(signalHarmonicsPowerValues[index][0],
                                                       duration, false, binaryIndex);
                                }
                                else
                                {
                                    // Sums entries up to the second-to-last here and the last one
                                    // below, so each entry is summed once in order. For example,
                                    // {a, b} sums a, then b. An empty inner array makes the last
                                    // index -1 and throws.
                                    for (int j = 0; j < signalHarmonicsPowerValues[index].Length - 1; j++)
                                    {
                                        pair.Value.SummUp(signalHarmonicsPowerValues[index][j],
                                                            duration, false, binaryIndex);
                                    }
                                    pair.Value.SummUp(signalHarmonicsPowerValues[index][signalHarmonicsPowerValues[index].Length - 1],
                                                  duration, false, binaryIndex);
                                }
                            }
                            // Runs for every tracked harmonic, whether or not it was found in this
                            // cycle.
                            pair.Value.CloseCalculatedData();
                        }
                    }
                    else
                    {
                        //Else it's simply a summUp to all parameters
                        foreach (KeyValuePair<int, CalculatedDataHarmonic> pair in _calculatedDataApparentPowerSingleHarmonics)
                        {
                            int index;
                            if (harmonicsDictionary.TryGetValue(pair.Key, out index))
                            {
                                // Same two-sample rule as in the close branch, but the objects are
                                // left open.
                                if (equalSignals)
                                {
                                    pair.Value.SummUp(signalHarmonicsPowerValues[index][0],
                                                        duration, false, binaryIndex);
                                    // doCloseSummUP is always false in this else branch, so this
                                    // passes false like every other call.
                                    pair.Value.SummUp(signalHarmonicsPowerValues[index][0],
                                                        duration, doCloseSummUP, binaryIndex);
                                }
                                else
                                {
                                    // Sums each entry of the harmonic's array once, in order, with
                                    // the last one summed separately below.
                                    for (int j = 0; j < signalHarmonicsPowerValues[index].Length - 1; j++)
                                    {
                                        pair.Value.SummUp(signalHarmonicsPowerValues[index][j],
                                                            duration, false, binaryIndex);
                                    }
                                    pair.Value.SummUp(signalHarmonicsPowerValues[index][signalHarmonicsPowerValues[index].Length - 1],
                                                      duration, false, binaryIndex);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Forwards a new cycle count to every single-harmonic apparent power object. Harmonics
        /// added later are unaffected until this runs again.
        /// </summary>
        public void SingleHarmonicsApparentPowerUpdateNumOfCycles(int numOfCycles)
        {
            foreach (var parameter in _calculatedDataApparentPowerSingleHarmonics.Values)
            {
                parameter.UpdateNumOfCycles(numOfCycles);
            }
        }

        /// <summary>
        /// Creates the shared all-harmonics object only on the first call, using that call's
        /// numberOfCycles and avgType; later calls ignore both and only add their quantity.
        /// Registration sits in the same branch as creation, so each delegate is added once, and
        /// the field is already set whenever the registered delegates run.
        /// </summary>
        public void InitiateAllHarmonicsApparentPowerCalculatedData(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            if (_calculatedDataApparentPowerAllHarmonics == null)
            {
                _calculatedDataApparentPowerAllHarmonics = new CalculatedDataAllHarmonic(NUM_OF_DIFUALT_HARMONICS_CYCLE, numberOfCycles, avgType);
                // Registering inside the null check prevents the same summing method from being
                // added to the list twice.
                delegate_SummUpParameters summUpDelegate = new delegate_SummUpParameters(this.AllHarmonicsApparentPowerSummUp);
                _summUpParameterList.Add(summUpDelegate);
                delegate_UpdateNumOfCycles updateNumOfCyclesDelegate = new delegate_UpdateNumOfCycles(this.AllHarmonicsApparentPowerUpdateNumOfCycles);
                _updateNumOfCyclesList.Add(updateNumOfCyclesDelegate);
            }

            // Runs on every call, so each requested quantity is attached to the one shared object.
            _calculatedDataApparentPowerAllHarmonics.AddQuantity(quantity);
        }
        /// <summary>
        /// Feeds the single object that covers all harmonics. It first sums every harmonic the
        /// object already lists (0 if the cycle lacks it), then every harmonic in the cycle it does
        /// not list yet, then adds the cycle duration once, and closes if asked. Unlike the
        /// single-harmonic methods, duration is recorded through AddDuration rather than per
        /// sample.
        /// </summary>
        public void AllHarmonicsApparentPowerSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int binaryIndex)
        {
            int[] harmonics;
            // This dictionary is emptied of matched harmonics as they are summed, so after the
            // first loop it holds only harmonics new to the object.
            Dictionary<int, int> harmonicsDictionary = new Dictionary<int, int>();

            SignalCyclePower cyclePower = cycle as SignalCyclePower;
            if (cyclePower != null)
            {
                double[] signalHarmonicsPowerValue;
                // Harmonic numbers and values arrive as parallel arrays, indexed the same way.
                cyclePower.GetAllHarmonicsApparentPowerValue(out harmonics, out signalHarmonicsPowerValue);
                for (int i = 0; i < harmonics.Length; i++)
                {
                    harmonicsDictionary[harmonics[i]] = i;
                }
                // Removing each match stops the rest loop from summing it again. For example,
                // listed {1, 3} and cycle {1, 3, 5}: 1 and 3 are summed and removed here, and only
                // 5 is left for the rest loop. Listed {1, 7} would sum 0 for 7.
                foreach (int harm in _calculatedDataApparentPowerAllHarmonics.HarmonicsInCollection)
                {
                    double val;
                    int index;
                    if (harmonicsDictionary.TryGetValue(harm, out index))
                    {
                        val = signalHarmonicsPowerValue[index];
                        harmonicsDictionary.Remove(harm);
                    }
                    else
                    {
                        val = 0d;
                    }
                    // SummUp is called with the harmonic number, so the object itself routes the
                    // value to that harmonic.
                    _calculatedDataApparentPowerAllHarmonics.SummUp(harm, val, duration);
                }
                //Rest of harmonics
                foreach (KeyValuePair<int, int> pair in harmonicsDictionary)
                {
                    // pair.Value is the array position recorded in the dictionary, not a power
                    // value.
                    double val = signalHarmonicsPowerValue[pair.Value];
                    _calculatedDataApparentPowerAllHarmonics.SummUp(pair.Key, val, duration);
                }
                //Add duration
                _calculatedDataApparentPowerAllHarmonics.AddDuration(duration);
                // Closing comes after AddDuration, so the last cycle's duration is part of the
                // closed data.
                if (doCloseSummary)
                {
                    _calculatedDataApparentPowerAllHarmonics.CloseCalculatedData();
                }
            }
            else
            {
                // Half-cycle signals are handled only when the full-cycle cast failed; any other
                // type is ignored.
                SignalHalfCyclePower halfCyclePower = cycle as SignalHalfCyclePower;
                if (halfCyclePower != null)
                {
                    harmonics = halfCyclePower.HarmonicsStruct.HarmonicList;
                    double[][] signalHarmonicsPowerValues = halfCyclePower.ApparentPowerPerHarmonicValue;
                    // This flag decides between one sample from entry 0 and one sample per entry,
                    // both for listed and new harmonics.
                    bool equalSignals = halfCyclePower.IsEqualSignals;
                    for (int i = 0; i < harmonics.Length; i++)
                    {
                        harmonicsDictionary[harmonics[i]] = i;
                    }
                    // Listed harmonics are summed first and removed from the dictionary, the same
                    // as in the full-cycle path.
                    foreach (int harm in _calculatedDataApparentPowerAllHarmonics.HarmonicsInCollection)
                    {
                        // In equal-signals mode each harmonic gets a single sample from entry 0,
                        // whereas SingleHarmonicsApparentPowerSummUp sums entry 0 twice.
                        if (equalSignals)
                        {
                            double val;
                            int index;
                            if (harmonicsDictionary.TryGetValue(harm, out index))
                            {
                                val = signalHarmonicsPowerValues[index][0];
                                harmonicsDictionary.Remove(harm);
                            }
                            else
                            {
                                val = 0d;
                            }
                            _calculatedDataApparentPowerAllHarmonics.SummUp(harm, val, duration);
                        }
                        else
                        {
                            double[] values;
                            int index;
                            if (harmonicsDictionary.TryGetValue(harm, out index))
                            {
                                values = signalHarmonicsPowerValues[index];
                                harmonicsDictionary.Remove(harm);
                            }
                            else
                            {
                                // A listed harmonic that is missing from the cycle gets two zero
                                // samples in this mode, compared with one zero in the
                                // equal-signals mode.
                                values = new double[2];
                            }
                            // Sums every entry but the last here and the last below, giving one
                            // SummUp per entry. An empty array would throw on the last index.
                            for (int j = 0; j < values.Length - 1; j++)
                            {
                                _calculatedDataApparentPowerAllHarmonics.SummUp(harm, values[j], duration);
                            }
                            _calculatedDataApparentPowerAllHarmonics.SummUp(harm, values[values.Length - 1], duration);
                        }
                    }

                    //Rest of harmonics
                    if (equalSignals)
                    {
                        // New harmonics in equal-signals mode contribute only entry 0, once.
                        foreach (KeyValuePair<int, int> pair in harmonicsDictionary)
                        {
                            _calculatedDataApparentPowerAllHarmonics.SummUp(pair.Key, signalHarmonicsPowerValues[pair.Value][0], duration);
                        }
                    }
                    else
                    {
                        // New harmonics in the other mode contribute every entry of their array,
                        // in order.
                        foreach (KeyValuePair<int, int> pair in harmonicsDictionary)
                        {
                            double[] values = signalHarmonicsPowerValues[pair.Value];
                            for (int j = 0; j < values.Length - 1; j++)
                            {
                                _calculatedDataApparentPowerAllHarmonics.SummUp(pair.Key, values[j], duration);
                            }
                            _calculatedDataApparentPowerAllHarmonics.SummUp(pair.Key, values[values.Length - 1], duration);
                        }
                    }
                    //Add duration
                    _calculatedDataApparentPowerAllHarmonics.AddDuration(duration);
                    // Same order as the full-cycle path: all sums, then AddDuration, then the
                    // optional close.
                    if (doCloseSummary)
                    {
                        _calculatedDataApparentPowerAllHarmonics.CloseCalculatedData();
                    }
                }
            }
        }
        /// <summary>
        /// Registered only where the object is created, so reaching it through
        /// _updateNumOfCyclesList finds a non-null field. Calling it directly before
        /// InitiateAllHarmonicsApparentPowerCalculatedData would throw NullReferenceException.
        /// </summary>
        public void AllHarmonicsApparentPowerUpdateNumOfCycles(int numOfCycles)
        {
            _calculatedDataApparentPowerAllHarmonics.UpdateNumOfCycles(numOfCycles);
        }

        #region Single Harmonics PowerFactor
        /// <summary>
        /// Creates the dictionary and registers its two delegates on the first call only. Each
        /// harmonic number gets its own CalculatedDataHarmonicPF, built with a false flag using the
        /// numberOfCycles and avgType of the first request for that harmonic. Later requests for
        /// the same harmonic only add a quantity.
        /// </summary>
        public void InitiateSingleHarmonicsPowerFactorCalculatedData(int numberOfCycles, QuantityEnum quantity, int harmonicNumber, AvgCalculationType avgType)
        {
            if (_calculatedDataPowerFactorSingleHarmonics == null)
            {
                _calculatedDataPowerFactorSingleHarmonics = new Dictionary<int, CalculatedDataHarmonicPF>();
                delegate_SummUpParameters summUpDelegate = new delegate_SummUpParameters(this.SingleHarmonicsPowerFactorSummUp);
                _summUpParameterList.Add(summUpDelegate);
                delegate_UpdateNumOfCycles updateNumOfCyclesDelegate = new delegate_UpdateNumOfCycles(this.SingleHarmonicsPowerFactorUpdateNumOfCycles);
                _updateNumOfCyclesList.Add(updateNumOfCyclesDelegate);
            }
            CalculatedDataHarmonicPF harmParameter;
            // TryGetValue leaves harmParameter null when the key is absent, which the null check
            // below uses to decide whether to create an entry.
            _calculatedDataPowerFactorSingleHarmonics.TryGetValue(harmonicNumber, out harmParameter);
            if (harmParameter == null)
            {
                harmParameter = new CalculatedDataHarmonicPF(numberOfCycles, avgType, false);
                _calculatedDataPowerFactorSingleHarmonics.Add(harmonicNumber, harmParameter);
            }
            // Reached for both new and existing entries, so several quantities can share one
            // harmonic object.
            harmParameter.AddQuantity(quantity);
        }
        /// <summary>
        /// Same flow as SingleHarmonicsApparentPowerSummUp, but it reads power-factor values. In
        /// the full-cycle path, a missing harmonic gets double.NaN instead of 0, so an absent
        /// reading is not summed as a real zero power factor.
        /// </summary>
        public void SingleHarmonicsPowerFactorSummUp(ICycleSignal cycle, double duration, bool doCloseSummUP, int binaryIndex)
        {
            int[] harmonics;
            Dictionary<int, int> harmonicsDictionary = new Dictionary<int, int>();

            SignalCyclePower cyclePower = cycle as SignalCyclePower;
            if (cyclePower != null)
            {
                double[] signalHarmonicsPowerValue;
                // Fetches the power-factor values rather than the apparent power ones, as parallel
                // harmonic and value arrays.
                cyclePower.GetAllHarmonicsPowerFactorValue(out harmonics, out signalHarmonicsPowerValue);
                for (int i = 0; i < harmonics.Length; i++)
                {
                    harmonicsDictionary[harmonics[i]] = i;
                }

                if (doCloseSummUP)
                {
                    //On last summUp we want to close and average out parameters
                    foreach (KeyValuePair<int, CalculatedDataHarmonicPF> pair in _calculatedDataPowerFactorSingleHarmonics)
                    {
                        // NaN is the default for a harmonic this cycle did not report. How NaN is
                        // treated is up to CalculatedDataHarmonicPF.SummUp.
                        double val = double.NaN;
                        int index;
                        if (harmonicsDictionary.TryGetValue(pair.Key, out index))
                        {
                            val = signalHarmonicsPowerValue[index];
                        }
                        pair.Value.SummUp(val,
                                            duration, false, binaryIndex);
                        // Closes after the last sample, and does so for every tracked harmonic,
                        // reported or not.
                        pair.Value.CloseCalculatedData();
                    }
                }
                else
                {
                    //Else it's simply a summUp to all parameters
                    foreach (KeyValuePair<int, CalculatedDataHarmonicPF> pair in _calculatedDataPowerFactorSingleHarmonics)
                    {
                        // Same NaN default as the close branch, so each tracked object receives
                        // one sample per full cycle.
                        double val = double.NaN;
                        int index;
                        if (harmonicsDictionary.TryGetValue(pair.Key, out index))
                        {
                            val = signalHarmonicsPowerValue[index];
                        }
                        pair.Value.SummUp(val,
                                            duration, false, binaryIndex);
                    }
                }

            }
            else
            {
                SignalHalfCyclePower halfCyclePower = cycle as SignalHalfCyclePower;
                if (halfCyclePower != null)
                {
                    harmonics = halfCyclePower.HarmonicsStruct.HarmonicList;
                    // Half-cycle power factor comes as one array per harmonic, aligned with
                    // HarmonicList.
                    double[][] signalHarmonicsPowerValues = halfCyclePower.PowerFactorPerHarmonicValue;
                    bool equalSignals = halfCyclePower.IsEqualSignals;
                    for (int i = 0; i < harmonics.Length; i++)
                    {
                        harmonicsDictionary[harmonics[i]] = i;
                    }

                    // In half-cycle input, a missing harmonic receives neither NaN nor any other
                    // sample, but it is still closed in this branch.
                    if (doCloseSummUP)
                    {
                        //On last summUp we want to close and average out parameters
                        foreach (KeyValuePair<int, CalculatedDataHarmonicPF> pair in _calculatedDataPowerFactorSingleHarmonics)
                        {
                            int index;
                            if (harmonicsDictionary.TryGetValue(pair.Key, out index))
                            {
                                if (equalSignals)
                                {
                                    // Equal signals: entry 0 is summed twice, giving the same
                                    // two-sample count as a two-entry array.
                                    pair.Value.SummUp(signalHarmonicsPowerValues[index][0],
                                                        duration, false, binaryIndex);
                                    pair.Value.SummUp(signalHarmonicsPowerValues[index][0],
                                                        duration, false, binaryIndex);
                                }
                                else
                                {
                                    // Otherwise each entry is summed once in order, with the last
                                    // handled separately below.
                                    for (int j = 0; j < signalHarmonicsPowerValues[index].Length - 1; j++)
                                    {
                                        pair.Value.SummUp(signalHarmonicsPowerValues[index][j],
                                                            duration, false, binaryIndex);
                                    }
                                    pair.Value.SummUp(signalHarmonicsPowerValues[index][signalHarmonicsPowerValues[index].Length - 1],
                                                  duration, false, binaryIndex);
                                }
                            }
                            // Runs for found and missing harmonics alike.
                            pair.Value.CloseCalculatedData();
                        }
                    }
                    else
                    {
                        //Else it's simply a summUp to all parameters
                        foreach (KeyValuePair<int, CalculatedDataHarmonicPF> pair in _calculatedDataPowerFactorSingleHarmonics)
                        {
                            int index;
                            if (harmonicsDictionary.TryGetValue(pair.Key, out index))
                            {
                                if (equalSignals)
                                {
                                    pair.Value.SummUp(signalHarmonicsPowerValues[index][0],
                                                        duration, false, binaryIndex);
                                    // doCloseSummUP is false in this branch, so this call does not
                                    // close either.
                                    pair.Value.SummUp(signalHarmonicsPowerValues[index][0],
                                                        duration, doCloseSummUP, binaryIndex);
                                }
                                else
                                {
                                    for (int j = 0; j < signalHarmonicsPowerValues[index].Length - 1; j++)
                                    {
                                        pair.Value.SummUp(signalHarmonicsPowerValues[index][j],
                                                            duration, false, binaryIndex);
                                    }
                                    pair.Value.SummUp(signalHarmonicsPowerValues[index][signalHarmonicsPowerValues[index].Length - 1],
                                                      duration, false, binaryIndex);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Pushes the new cycle count into every per-harmonic power factor object currently in the
        /// dictionary.
        /// </summary>
        public void SingleHarmonicsPowerFactorUpdateNumOfCycles(int numOfCycles)
        {
            foreach (var parameter in _calculatedDataPowerFactorSingleHarmonics.Values)
            {
                parameter.UpdateNumOfCycles(numOfCycles);
            }
        }

        #endregion

        #region All Harmonics PowerFactor
        /// <summary>
        /// Creates the all-harmonics power factor object with a false flag only on the first call,
        /// and registers its delegates at that time. numberOfCycles and avgType from later calls
        /// are ignored, and only their quantity is added.
        /// </summary>
        public void InitiateAllHarmonicsPowerFactorCalculatedData(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            if (_calculatedDataPowerFactorAllHarmonics == null)
            {
                _calculatedDataPowerFactorAllHarmonics = new CalculatedDataAllHarmonicPF(NUM_OF_DIFUALT_HARMONICS_CYCLE, numberOfCycles, avgType, false);
                delegate_SummUpParameters summUpDelegate = new delegate_SummUpParameters(this.AllHarmonicsPowerFactorSummUp);
                _summUpParameterList.Add(summUpDelegate);
                delegate_UpdateNumOfCycles updateNumOfCyclesDelegate = new delegate_UpdateNumOfCycles(this.AllHarmonicsPowerFactorUpdateNumOfCycles);
                _updateNumOfCyclesList.Add(updateNumOfCyclesDelegate);
            }

            _calculatedDataPowerFactorAllHarmonics.AddQuantity(quantity);
        }
        /// <summary>
        /// Mirrors AllHarmonicsApparentPowerSummUp, using power-factor values. The defaults for a
        /// listed harmonic missing from the cycle differ by path: NaN for full-cycle input, 0 for
        /// equal half-cycle signals, and two zeros otherwise.
        /// </summary>
        public void AllHarmonicsPowerFactorSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int binaryIndex)
        {
            int[] harmonics;
            Dictionary<int, int> harmonicsDictionary = new Dictionary<int, int>();

            SignalCyclePower cyclePower = cycle as SignalCyclePower;
            if (cyclePower != null)
            {
                double[] signalHarmonicsPowerValue;
                cyclePower.GetAllHarmonicsPowerFactorValue(out harmonics, out signalHarmonicsPowerValue);
                for (int i = 0; i < harmonics.Length; i++)
                {
                    harmonicsDictionary[harmonics[i]] = i;
                }
                // Listed harmonics first, removing each match so the rest loop handles only
                // harmonics the object does not list yet.
                foreach (int harm in _calculatedDataPowerFactorAllHarmonics.HarmonicsInCollection)
                {
                    double val;
                    int index;
                    if (harmonicsDictionary.TryGetValue(harm, out index))
                    {
                        val = signalHarmonicsPowerValue[index];
                        harmonicsDictionary.Remove(harm);
                    }
                    else
                    {
                        // Full-cycle default is NaN, matching the single-harmonic power factor
                        // method.
                        val = double.NaN;
                    }
                    _calculatedDataPowerFactorAllHarmonics.SummUp(harm, val, duration);
                }
                //Rest of harmonics
                foreach (KeyValuePair<int, int> pair in harmonicsDictionary)
                {
                    double val = signalHarmonicsPowerValue[pair.Value];
                    _calculatedDataPowerFactorAllHarmonics.SummUp(pair.Key, val, duration);
                }
                //Add duration
                _calculatedDataPowerFactorAllHarmonics.AddDuration(duration);
                if (doCloseSummary)
                {
                    _calculatedDataPowerFactorAllHarmonics.CloseCalculatedData();
                }
            }
            else
            {
                SignalHalfCyclePower halfCyclePower = cycle as SignalHalfCyclePower;
                if (halfCyclePower != null)
                {
                    harmonics = halfCyclePower.HarmonicsStruct.HarmonicList;
                    double[][] signalHarmonicsPowerValues = halfCyclePower.PowerFactorPerHarmonicValue;
                    bool equalSignals = halfCyclePower.IsEqualSignals;
                    for (int i = 0; i < harmonics.Length; i++)
                    {
                        harmonicsDictionary[harmonics[i]] = i;
                    }
                    foreach (int harm in _calculatedDataPowerFactorAllHarmonics.HarmonicsInCollection)
                    {
                        if (equalSignals)
                        {
                            double val;
                            int index;
                            if (harmonicsDictionary.TryGetValue(harm, out index))
                            {
                                val = signalHarmonicsPowerValues[index][0];
                                harmonicsDictionary.Remove(harm);
                            }
                            else
                            {
                                // The half-cycle default here is 0, not NaN as in the full-cycle
                                // path above.
                                val = 0d;
                            }
                            _calculatedDataPowerFactorAllHarmonics.SummUp(harm, val, duration);
                        }
                        else
                        {
                            double[] values;
                            int index;
                            if (harmonicsDictionary.TryGetValue(harm, out index))
                            {
                                values = signalHarmonicsPowerValues[index];
                                harmonicsDictionary.Remove(harm);
                            }
                            else
                            {
                                // A missing harmonic becomes two zero samples through the loop and
                                // final call below.
                                values = new double[2];
                            }
                            for (int j = 0; j < values.Length - 1; j++)
                            {
                                _calculatedDataPowerFactorAllHarmonics.SummUp(harm, values[j], duration);
                            }
                            _calculatedDataPowerFactorAllHarmonics.SummUp(harm, values[values.Length - 1], duration);
                        }
                    }

                    //Rest of harmonics
                    if (equalSignals)
                    {
                        // New harmonics with equal signals contribute entry 0 once each.
                        foreach (KeyValuePair<int, int> pair in harmonicsDictionary)
                        {
                            _calculatedDataPowerFactorAllHarmonics.SummUp(pair.Key, signalHarmonicsPowerValues[pair.Value][0], duration);
                        }
                    }
                    else
                    {
                        // New harmonics otherwise contribute each entry of their array once.
                        foreach (KeyValuePair<int, int> pair in harmonicsDictionary)
                        {
                            double[] values = signalHarmonicsPowerValues[pair.Value];
                            for (int j = 0; j < values.Length - 1; j++)
                            {
                                _calculatedDataPowerFactorAllHarmonics.SummUp(pair.Key, values[j], duration);
                            }
                            _calculatedDataPowerFactorAllHarmonics.SummUp(pair.Key, values[values.Length - 1], duration);
                        }
                    }
                    //Add duration
                    _calculatedDataPowerFactorAllHarmonics.AddDuration(duration);
                    // Closing follows AddDuration, so the final duration is included before the
                    // data is closed.
                    if (doCloseSummary)
                    {
                        _calculatedDataPowerFactorAllHarmonics.CloseCalculatedData();
                    }
                }
            }
        }
        /// <summary>
        /// Through _updateNumOfCyclesList this runs only after creation. Called directly before
        /// initialisation, it would throw NullReferenceException.
        /// </summary>
        public void AllHarmonicsPowerFactorUpdateNumOfCycles(int numOfCycles)
        {
            _calculatedDataPowerFactorAllHarmonics.UpdateNumOfCycles(numOfCycles);
        }

        #endregion

        #region Single Harmonics PowerFactorSource
        /// <summary>
        /// Same as InitiateSingleHarmonicsPowerFactorCalculatedData, but it fills
        /// _calculatedDataPowerFactorSourceSingleHarmonics and builds each object with the flag set
        /// to true. Per harmonic, only the first call's numberOfCycles and avgType are used.
        /// </summary>
        public void InitiateSingleHarmonicsPowerFactorSourceCalculatedData(int numberOfCycles, QuantityEnum quantity, int harmonicNumber, AvgCalculationType avgType)
        {
            if (_calculatedDataPowerFactorSourceSingleHarmonics == null)
            {
                _calculatedDataPowerFactorSourceSingleHarmonics = new Dictionary<int, CalculatedDataHarmonicPF>();
                delegate_SummUpParameters summUpDelegate = new delegate_SummUpParameters(this.SingleHarmonicsPowerFactorSourceSummUp);
                _summUpParameterList.Add(summUpDelegate);
                delegate_UpdateNumOfCycles updateNumOfCyclesDelegate = new delegate_UpdateNumOfCycles(this.SingleHarmonicsPowerFactorSourceUpdateNumOfCycles);
                _updateNumOfCyclesList.Add(updateNumOfCyclesDelegate);
            }
            CalculatedDataHarmonicPF harmParameter;
            _calculatedDataPowerFactorSourceSingleHarmonics.TryGetValue(harmonicNumber, out harmParameter);
            if (harmParameter == null)
            {
                // The true constructor flag is the only difference from the objects built for the
                // other power factor dictionary.
                harmParameter = new CalculatedDataHarmonicPF(numberOfCycles, avgType, true);
                _calculatedDataPowerFactorSourceSingleHarmonics.Add(harmonicNumber, harmParameter);
            }
            harmParameter.AddQuantity(quantity);
        }
        /// <summary>
        /// Reads the same power-factor values as SingleHarmonicsPowerFactorSummUp and follows the
        /// same rules, but writes them into the dictionary whose objects were built with the true
        /// flag. Missing full-cycle harmonics get NaN; missing half-cycle harmonics get no sample.
        /// </summary>
        public void SingleHarmonicsPowerFactorSourceSummUp(ICycleSignal cycle, double duration, bool doCloseSummUP, int binaryIndex)
        {
            int[] harmonics;
            Dictionary<int, int> harmonicsDictionary = new Dictionary<int, int>();

            SignalCyclePower cyclePower = cycle as SignalCyclePower;
            if (cyclePower != null)
            {
                double[] signalHarmonicsPowerValue;
                // Same getter as the other power factor methods, so both dictionaries receive
                // identical input values.
                cyclePower.GetAllHarmonicsPowerFactorValue(out harmonics, out signalHarmonicsPowerValue);
                for (int i = 0; i < harmonics.Length; i++)
                {
                    harmonicsDictionary[harmonics[i]] = i;
                }

                if (doCloseSummUP)
                {
                    //On last summUp we want to close and average out parameters
                    foreach (KeyValuePair<int, CalculatedDataHarmonicPF> pair in _calculatedDataPowerFactorSourceSingleHarmonics)
                    {
                        // NaN marks a harmonic absent from this full cycle; each tracked object
                        // still gets exactly one sample.
                        double val = double.NaN;
                        int index;
                        if (harmonicsDictionary.TryGetValue(pair.Key, out index))
                        {
                            val = signalHarmonicsPowerValue[index];
                        }
                        pair.Value.SummUp(val,
                                            duration, false, binaryIndex);
                        // The close comes after the sample, so the last cycle is included.
                        pair.Value.CloseCalculatedData();
                    }
                }
                else
                {
                    //Else it's simply a summUp to all parameters
                    foreach (KeyValuePair<int, CalculatedDataHarmonicPF> pair in _calculatedDataPowerFactorSourceSingleHarmonics)
                    {
                        // Same NaN default without closing.
                        double val = double.NaN;
                        int index;
                        if (harmonicsDictionary.TryGetValue(pair.Key, out index))
                        {
                            val = signalHarmonicsPowerValue[index];
                        }
                        pair.Value.SummUp(val,
                                            duration, false, binaryIndex);
                    }
                }

            }
            else
            {
                SignalHalfCyclePower halfCyclePower = cycle as SignalHalfCyclePower;
                if (halfCyclePower != null)
                {
                    harmonics = halfCyclePower.HarmonicsStruct.HarmonicList;
                    // Half-cycle values come from PowerFactorPerHarmonicValue, the same source as
                    // the non-source variant.
                    double[][] signalHarmonicsPowerValues = halfCyclePower.PowerFactorPerHarmonicValue;
                    bool equalSignals = halfCyclePower.IsEqualSignals;
                    for (int i = 0; i < harmonics.Length; i++)
                    {
                        harmonicsDictionary[harmonics[i]] = i;
                    }

                    if (doCloseSummUP)
                    {
                        //On last summUp we want to close and average out parameters
                        foreach (KeyValuePair<int, CalculatedDataHarmonicPF> pair in _calculatedDataPowerFactorSourceSingleHarmonics)
                        {
                            int index;
                            if (harmonicsDictionary.TryGetValue(pair.Key, out index))
                            {
                                if (equalSignals)
                                {
                                    // Two samples of entry 0 when the signals are equal.
                                    pair.Value.SummUp(signalHarmonicsPowerValues[index][0],
                                                        duration, false, binaryIndex);
                                    pair.Value.SummUp(signalHarmonicsPowerValues[index][0],
                                                        duration, false, binaryIndex);
                                }
                                else
                                {
                                    // One sample per entry otherwise, the last one handled below.
                                    for (int j = 0; j < signalHarmonicsPowerValues[index].Length - 1; j++)
                                    {
                                        pair.Value.SummUp(signalHarmonicsPowerValues[index][j],
                                                            duration, false, binaryIndex);
                                    }
                                    pair.Value.SummUp(signalHarmonicsPowerValues[index][signalHarmonicsPowerValues[index].Length - 1],
                                                  duration, false, binaryIndex);
                                }
                            }
                            // Closed whether or not the harmonic was present in this half-cycle
                            // signal.
                            pair.Value.CloseCalculatedData();
                        }
                    }
                    else
                    {
                        //Else it's simply a summUp to all parameters
                        foreach (KeyValuePair<int, CalculatedDataHarmonicPF> pair in _calculatedDataPowerFactorSourceSingleHarmonics)
                        {
                            int index;
                            if (harmonicsDictionary.TryGetValue(pair.Key, out index))
                            {
                                if (equalSignals)
                                {
                                    pair.Value.SummUp(signalHarmonicsPowerValues[index][0],
                                                        duration, false, binaryIndex);
                                    // doCloseSummUP is false here, so no close happens through
                                    // SummUp.
                                    pair.Value.SummUp(signalHarmonicsPowerValues[index][0],
                                                        duration, doCloseSummUP, binaryIndex);
                                }
                                else
                                {
                                    for (int j = 0; j < signalHarmonicsPowerValues[index].Length - 1; j++)
                                    {
                                        pair.Value.SummUp(signalHarmonicsPowerValues[index][j],
                                                            duration, false, binaryIndex);
                                    }
                                    pair.Value.SummUp(signalHarmonicsPowerValues[index][signalHarmonicsPowerValues[index].Length - 1],
                                                      duration, false, binaryIndex);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Forwards the cycle count to each object in the dictionary built with the true flag.
        /// </summary>
        public void SingleHarmonicsPowerFactorSourceUpdateNumOfCycles(int numOfCycles)
        {
            foreach (var parameter in _calculatedDataPowerFactorSourceSingleHarmonics.Values)
            {
                parameter.UpdateNumOfCycles(numOfCycles);
            }
        }

        #endregion

        #region All Harmonics PowerFactorSource
        /// <summary>
        /// Creates the all-harmonics object with the true flag on the first call only, registers
        /// its delegates then, and adds the quantity on every call.
        /// </summary>
        public void InitiateAllHarmonicsPowerFactorSourceCalculatedData(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            if (_calculatedDataPowerFactorSourceAllHarmonics == null)
            {
                _calculatedDataPowerFactorSourceAllHarmonics = new CalculatedDataAllHarmonicPF(NUM_OF_DIFUALT_HARMONICS_CYCLE, numberOfCycles, avgType, true);
                delegate_SummUpParameters summUpDelegate = new delegate_SummUpParameters(this.AllHarmonicsPowerFactorSourceSummUp);
                _summUpParameterList.Add(summUpDelegate);
                delegate_UpdateNumOfCycles updateNumOfCyclesDelegate = new delegate_UpdateNumOfCycles(this.AllHarmonicsPowerFactorSourceUpdateNumOfCycles);
                _updateNumOfCyclesList.Add(updateNumOfCyclesDelegate);
            }

            _calculatedDataPowerFactorSourceAllHarmonics.AddQuantity(quantity);
        }
        /// <summary>
        /// Same sequence as AllHarmonicsPowerFactorSummUp, applied to
        /// _calculatedDataPowerFactorSourceAllHarmonics: listed harmonics, then unlisted ones, then
        /// AddDuration once, then the optional close.
        /// </summary>
        public void AllHarmonicsPowerFactorSourceSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int binaryIndex)
        {
            int[] harmonics;
            Dictionary<int, int> harmonicsDictionary = new Dictionary<int, int>();

            SignalCyclePower cyclePower = cycle as SignalCyclePower;
            if (cyclePower != null)
            {
                double[] signalHarmonicsPowerValue;
                cyclePower.GetAllHarmonicsPowerFactorValue(out harmonics, out signalHarmonicsPowerValue);
                for (int i = 0; i < harmonics.Length; i++)
                {
                    harmonicsDictionary[harmonics[i]] = i;
                }
                // Each match is removed so the rest loop below sees only harmonics new to the
                // object.
                foreach (int harm in _calculatedDataPowerFactorSourceAllHarmonics.HarmonicsInCollection)
                {
                    double val;
                    int index;
                    if (harmonicsDictionary.TryGetValue(harm, out index))
                    {
                        val = signalHarmonicsPowerValue[index];
                        harmonicsDictionary.Remove(harm);
                    }
                    else
                    {
                        // A full-cycle signal that lacks a listed harmonic yields NaN for it.
                        val = double.NaN;
                    }
                    _calculatedDataPowerFactorSourceAllHarmonics.SummUp(harm, val, duration);
                }
                //Rest of harmonics
                foreach (KeyValuePair<int, int> pair in harmonicsDictionary)
                {
                    double val = signalHarmonicsPowerValue[pair.Value];
                    _calculatedDataPowerFactorSourceAllHarmonics.SummUp(pair.Key, val, duration);
                }
                //Add duration
                _calculatedDataPowerFactorSourceAllHarmonics.AddDuration(duration);
                if (doCloseSummary)
                {
                    _calculatedDataPowerFactorSourceAllHarmonics.CloseCalculatedData();
                }
            }
            else
            {
                // Half-cycle handling repeats the non-source method, including a 0 default rather
                // than NaN for missing harmonics.
                SignalHalfCyclePower halfCyclePower = cycle as SignalHalfCyclePower;
                if (halfCyclePower != null)
                {
                    harmonics = halfCyclePower.HarmonicsStruct.HarmonicList;
                    double[][] signalHarmonicsPowerValues = halfCyclePower.PowerFactorPerHarmonicValue;
                    bool equalSignals = halfCyclePower.IsEqualSignals;
                    for (int i = 0; i < harmonics.Length; i++)
                    {
                        harmonicsDictionary[harmonics[i]] = i;
                    }
                    foreach (int harm in _calculatedDataPowerFactorSourceAllHarmonics.HarmonicsInCollection)
                    {
                        if (equalSignals)
                        {
                            double val;
                            int index;
                            if (harmonicsDictionary.TryGetValue(harm, out index))
                            {
                                val = signalHarmonicsPowerValues[index][0];
                                harmonicsDictionary.Remove(harm);
                            }
                            else
                            {
                                // Equal-signals default is a single 0 sample.
                                val = 0d;
                            }
                            _calculatedDataPowerFactorSourceAllHarmonics.SummUp(harm, val, duration);
                        }
                        else
                        {
                            double[] values;
                            int index;
                            if (harmonicsDictionary.TryGetValue(harm, out index))
                            {
                                values = signalHarmonicsPowerValues[index];
                                harmonicsDictionary.Remove(harm);
                            }
                            else
                            {
                                // In the other mode, a missing harmonic becomes two zero samples.
                                values = new double[2];
                            }
                            for (int j = 0; j < values.Length - 1; j++)
                            {
                                _calculatedDataPowerFactorSourceAllHarmonics.SummUp(harm, values[j], duration);
                            }
                            _calculatedDataPowerFactorSourceAllHarmonics.SummUp(harm, values[values.Length - 1], duration);
                        }
                    }

                    //Rest of harmonics
                    if (equalSignals)
                    {
                        // Unlisted harmonics with equal signals add entry 0 once.
                        foreach (KeyValuePair<int, int> pair in harmonicsDictionary)
                        {
                            _calculatedDataPowerFactorSourceAllHarmonics.SummUp(pair.Key, signalHarmonicsPowerValues[pair.Value][0], duration);
                        }
                    }
                    else
                    {
                        // Unlisted harmonics otherwise add every entry of their array in order.
                        foreach (KeyValuePair<int, int> pair in harmonicsDictionary)
                        {
                            double[] values = signalHarmonicsPowerValues[pair.Value];
                            for (int j = 0; j < values.Length - 1; j++)
                            {
                                _calculatedDataPowerFactorSourceAllHarmonics.SummUp(pair.Key, values[j], duration);
                            }
                            _calculatedDataPowerFactorSourceAllHarmonics.SummUp(pair.Key, values[values.Length - 1], duration);
                        }
                    }
                    //Add duration
                    _calculatedDataPowerFactorSourceAllHarmonics.AddDuration(duration);
                    // Close only after the duration for this cycle has been added.
                    if (doCloseSummary)
                    {
                        _calculatedDataPowerFactorSourceAllHarmonics.CloseCalculatedData();
                    }
                }
            }
        }
        /// <summary>
        /// Safe to reach through _updateNumOfCyclesList because it is registered only after the
        /// field is set. A direct call before initialisation throws NullReferenceException.
        /// </summary>
        public void AllHarmonicsPowerFactorSourceUpdateNumOfCycles(int numOfCycles)
        {
            _calculatedDataPowerFactorSourceAllHarmonics.UpdateNumOfCycles(numOfCycles);
        }

        #endregion
    }
}
