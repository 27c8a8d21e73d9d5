/*
 * Pushes the per-half-cycle value windows of a SignalHalfCycle into running accumulators:
 * fundamental RMS, RMSRW, THD, odd and even THD, K-factor, crest factor, phasor, and harmonic RMS
 * in absolute and percentage form. Each Initiate method creates its accumulator on first use,
 * registers the matching SummUp method once in the shared _summUpParameterList, and then attaches
 * the requested quantity. The registered SummUp methods share one signature and expect the passed
 * cycle to be a SignalHalfCycle. They feed every window entry in order and let the close request
 * act only after the last entry. When IsEqualSignals is set, only the first entry is used and it
 * is fed twice. Harmonic windows are matched by harmonic number, so a configured harmonic that a
 * window lacks is fed as 0.0.
 */
#region using

using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.HalfCycleSignals;
using System.Collections.Generic;
using FENROBEX.Data.Measurements.Enums;

using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces;

#endregion using

namespace FENROBEX.Server.MathProcessor.CalculatedData.Collections
{
   public partial class CalculatedBaseSignalCollection
    {
        #region Half Cycle RMS Fundamental

        /// <summary>
        /// Feeds each value of the fundamental RMS window into _halfCycleRMSFundamentalCalculation
        /// with the same duration; binaryIndex is not forwarded, and 0 is passed in its place.
        /// </summary>
        public void HalfCycleRMSFundamentalSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int binaryIndex)
       {
            // The 'as' cast yields null for any other ICycleSignal type, so the property read on
            // the next line needs a SignalHalfCycle here.
            SignalHalfCycle cycle1 = cycle as SignalHalfCycle;
            double[] rmsValues = cycle1.HalfCycleRMSFundamentalWindow;
            // With equal signals only rmsValues[0] is used, fed twice, so the accumulator still
            // receives two entries for this call.
            if (cycle1.IsEqualSignals)
            {
                // The first of the two pushes never closes, so any closing requested by the caller
                // happens only after both values are in.
                _halfCycleRMSFundamentalCalculation.SummUp(rmsValues[0], duration, doCloseSummary: false, 0);
                _halfCycleRMSFundamentalCalculation.SummUp(rmsValues[0], duration, doCloseSummary, 0);
            }
            else
            {
                // Every entry except the last goes in with closing off; for a window {a, b, c} and
                // doCloseSummary true this gives SummUp(a, false), SummUp(b, false), SummUp(c,
                // true).
                for (int i = 0; i < rmsValues.Length - 1; i++)
                {
                    _halfCycleRMSFundamentalCalculation.SummUp(rmsValues[i], duration, doCloseSummary: false, 0);
                }
                // Only the last entry carries the caller's flag, so a summary closes at most once
                // per call. The window must hold at least one value, because index Length - 1 is
                // read.
                _halfCycleRMSFundamentalCalculation.SummUp(rmsValues[rmsValues.Length - 1], duration, doCloseSummary, 0);
            }
        }

        /// <summary>
        /// Creates the RMSRW accumulator on the first call and registers HalfCycleRMSRWSummUp once.
        /// Every call, including the first, adds one more quantity to the same accumulator.
        /// </summary>
        public void InitiateHalfCycleRMSRWCalculatedData(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
       {
            // The null check makes creation and delegate registration happen once, so
            // numberOfCycles and avgType from later calls are ignored.
            if (_halfCycleRMSRWCalculation == null)
            {
                _halfCycleRMSRWCalculation = new CalculatedDataRMSRW(numberOfCycles, avgType);
                // Adding the delegate to _summUpParameterList is what makes this accumulator
                // receive data. Without the null guard around it, the method would be registered,
                // and so fed, once per added quantity.
                delegate_SummUpParameters p = HalfCycleRMSRWSummUp;
                _summUpParameterList.Add(p);
            }
            _halfCycleRMSRWCalculation.AddQuantity(quantity);
        }

        /// <summary>
        /// Unlike the other half-cycle feeders, this one takes value and duration lists from the
        /// signal and hands them to the accumulator in a single call.
        /// </summary>
        public void HalfCycleRMSRWSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int binaryIndex)
       {
            (cycle as SignalHalfCycle).GetRMSRWValueAndDuration(out List<double> rmsValues, out List<double> durations);
            bool isEqualSignals = (cycle as SignalHalfCycle).IsEqualSignals;
            // The durations come from GetRMSRWValueAndDuration, not from the duration parameter,
            // and the caller's close flag goes with the whole batch.
            _halfCycleRMSRWCalculation.SummUp(rmsValues, durations, doCloseSummary, 0);
        }

        #endregion Half Cycle RMS Fundamental

        #region Half Cycle THD

        /// <summary>
        /// Same lazy pattern as the RMSRW initiator: a BaseCalculatedData is built once from the
        /// first call's arguments, HalfCycleTHDSummUp is registered once, and each call adds a
        /// quantity.
        /// </summary>
        public void InitiateHalfCycleTHDCalculatedData(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            if (_halfCycleTHDCalculation == null)
            {
                _halfCycleTHDCalculation = new BaseCalculatedData(numberOfCycles, avgType);
                delegate_SummUpParameters p = HalfCycleTHDSummUp;
                _summUpParameterList.Add(p);
            }
            _halfCycleTHDCalculation.AddQuantity(quantity);
        }

       /// <summary>
       /// Feeds HalfCycleTHDWindow through the same equal-signals and last-entry-closes scheme as
       /// the fundamental RMS feeder.
       /// </summary>
       public void HalfCycleTHDSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int binaryIndex)
       {
            SignalHalfCycle halfCycle = cycle as SignalHalfCycle;
            double[] THDValues = halfCycle.HalfCycleTHDWindow;
            // Equal signals: the first THD value is pushed twice, and only the second push may
            // close.
            if (halfCycle.IsEqualSignals)
            {
                _halfCycleTHDCalculation.SummUp(THDValues[0], duration, doCloseSummary: false, 0);
                _halfCycleTHDCalculation.SummUp(THDValues[0], duration, doCloseSummary, 0);
            }
            else
            {
                // All but the last THD value go in with closing off, so the close request applies
                // after the full window is summed.
                for (int i = 0; i < THDValues.Length - 1; i++)
                {
                    _halfCycleTHDCalculation.SummUp(THDValues[i], duration, doCloseSummary: false, 0);
                }
                // An empty THD window makes this index -1 and throws.
                _halfCycleTHDCalculation.SummUp(THDValues[THDValues.Length - 1], duration, doCloseSummary, 0);
            }
        }

        /// <summary>
        /// Lazily builds the odd-THD accumulator and registers its feeder once; later calls only
        /// add quantities.
        /// </summary>
        public void InitiateHalfCycleTHDOddCalculatedData(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            if (_halfCycleTHDOddCalculation == null)
            {
                _halfCycleTHDOddCalculation = new BaseCalculatedData(numberOfCycles, avgType);
                delegate_SummUpParameters p = HalfCycleTHDOddSummUp;
                _summUpParameterList.Add(p);
            }
            _halfCycleTHDOddCalculation.AddQuantity(quantity);
        }

       /// <summary>
       /// Same feeding scheme as HalfCycleTHDSummUp, applied to HalfCycleTHDOddWindow and
       /// _halfCycleTHDOddCalculation.
       /// </summary>
       public void HalfCycleTHDOddSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int binaryIndex)
       {
           SignalHalfCycle halfCycle = cycle as SignalHalfCycle;
           double[] THDOddValues = halfCycle.HalfCycleTHDOddWindow;
            if (halfCycle.IsEqualSignals)
            {
                _halfCycleTHDOddCalculation.SummUp(THDOddValues[0], duration, doCloseSummary: false, 0);
                _halfCycleTHDOddCalculation.SummUp(THDOddValues[0], duration, doCloseSummary, 0);
            }
            else
            {
                // For a window of one value this loop does not run, and the single value is fed
                // below with the caller's flag.
                for (int i = 0; i < THDOddValues.Length - 1; i++)
                {
                    _halfCycleTHDOddCalculation.SummUp(THDOddValues[i], duration, doCloseSummary: false, 0);
                }
                _halfCycleTHDOddCalculation.SummUp(THDOddValues[THDOddValues.Length - 1], duration, doCloseSummary, 0);
            }
        }

        /// <summary>
        /// Lazily builds the even-THD accumulator and registers its feeder once; later calls only
        /// add quantities.
        /// </summary>
        public void InitiateHalfCycleTHDEvenCalculatedData(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            if (_halfCycleTHDEvenCalculation == null)
            {
                _halfCycleTHDEvenCalculation = new BaseCalculatedData(numberOfCycles, avgType);
                delegate_SummUpParameters p = HalfCycleTHDEvenSummUp;
                _summUpParameterList.Add(p);
            }
            _halfCycleTHDEvenCalculation.AddQuantity(quantity);
        }

        /// <summary>
        /// Same feeding scheme as HalfCycleTHDSummUp, applied to HalfCycleTHDEvenWindow and
        /// _halfCycleTHDEvenCalculation.
        /// </summary>
        public void HalfCycleTHDEvenSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int binaryIndex)
        {
            SignalHalfCycle halfCycle = cycle as SignalHalfCycle;
            double[] THDEvenValues = halfCycle.HalfCycleTHDEvenWindow;
            if (halfCycle.IsEqualSignals)
            {
                _halfCycleTHDEvenCalculation.SummUp(THDEvenValues[0], duration, doCloseSummary: false, 0);
                _halfCycleTHDEvenCalculation.SummUp(THDEvenValues[0], duration, doCloseSummary, 0);
            }
            else
            {
                for (int i = 0; i < THDEvenValues.Length - 1; i++)
                {
                    _halfCycleTHDEvenCalculation.SummUp(THDEvenValues[i], duration, doCloseSummary: false, 0);
                }
                _halfCycleTHDEvenCalculation.SummUp(THDEvenValues[THDEvenValues.Length - 1], duration, doCloseSummary, 0);
            }
        }

        /// <summary>
        /// Lazily builds the K-factor accumulator and registers HalfCycleKFactorSummUp once;
        /// numberOfCycles and avgType only matter on the first call.
        /// </summary>
        public void InitiateHalfCycleKFactorCalculatedData(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
       {
            if (_halfCycleKFactorCalculation == null)
            {
                _halfCycleKFactorCalculation = new BaseCalculatedData(numberOfCycles, avgType);
                delegate_SummUpParameters p = HalfCycleKFactorSummUp;
                _summUpParameterList.Add(p);
            }
            _halfCycleKFactorCalculation.AddQuantity(quantity);
        }

        /// <summary>
        /// Feeds HalfCycleKFactorWindow: the first value twice under equal signals, otherwise every
        /// value in order with only the last one able to close.
        /// </summary>
        public void HalfCycleKFactorSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int binaryIndex)
        {
            SignalHalfCycle halfCycle = cycle as SignalHalfCycle;
            double[] kFactorValues = halfCycle.HalfCycleKFactorWindow;
            if (halfCycle.IsEqualSignals)
            {
                _halfCycleKFactorCalculation.SummUp(kFactorValues[0], duration, doCloseSummary: false, 0);
                _halfCycleKFactorCalculation.SummUp(kFactorValues[0], duration, doCloseSummary, 0);
            }
            else
            {
                for (int i = 0; i < kFactorValues.Length - 1; i++)
                {
                    _halfCycleKFactorCalculation.SummUp(kFactorValues[i], duration, doCloseSummary: false, 0);
                }
                _halfCycleKFactorCalculation.SummUp(kFactorValues[kFactorValues.Length - 1], duration, doCloseSummary, 0);
            }
        }

        /// <summary>
        /// Lazily builds the crest-factor accumulator and registers its feeder once; later calls
        /// only add quantities.
        /// </summary>
        public void InitiateHalfCycleCrestFactorCalculatedData(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            if (_halfCycleCrestFactorCalculation == null)
            {
                _halfCycleCrestFactorCalculation = new BaseCalculatedData(numberOfCycles, avgType);
                delegate_SummUpParameters p = HalfCycleCrestFactorSummUp;
                _summUpParameterList.Add(p);
            }
            _halfCycleCrestFactorCalculation.AddQuantity(quantity);
        }

        /// <summary>
        /// Feeds HalfCycleCrestFactorWindow with the same first-value-twice or all-values scheme,
        /// closing only on the final push.
        /// </summary>
        public void HalfCycleCrestFactorSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int binaryIndex)
        {
            SignalHalfCycle halfCycle = cycle as SignalHalfCycle;
            double[] crestFactorValues = halfCycle.HalfCycleCrestFactorWindow;
            if (halfCycle.IsEqualSignals)
            {
                _halfCycleCrestFactorCalculation.SummUp(crestFactorValues[0], duration, doCloseSummary: false, 0);
                _halfCycleCrestFactorCalculation.SummUp(crestFactorValues[0], duration, doCloseSummary, 0);
            }
            else
            {
                for (int i = 0; i < crestFactorValues.Length - 1; i++)
                {
                    _halfCycleCrestFactorCalculation.SummUp(crestFactorValues[i], duration, doCloseSummary: false, 0);
                }
                _halfCycleCrestFactorCalculation.SummUp(crestFactorValues[crestFactorValues.Length - 1], duration, doCloseSummary, 0);
            }
        }

        /// <summary>
        /// avgType is accepted but not passed on, because CalculatedDataAngle is constructed from
        /// numberOfCycles alone.
        /// </summary>
        public void InitiateHalfCyclePhasorCalculatedData(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            if (_halfCyclePhasorCalculation == null)
            {
                _halfCyclePhasorCalculation = new CalculatedDataAngle(numberOfCycles);
                delegate_SummUpParameters p = HalfCyclePhasorSummUp;
                _summUpParameterList.Add(p);
            }
            _halfCyclePhasorCalculation.AddQuantity(quantity);
        }

        /// <summary>
        /// Pairs each phasor value with the fundamental RMS value at the same index. The angle
        /// accumulator receives that RMS as its second argument, and duration is not forwarded.
        /// </summary>
        public void HalfCyclePhasorSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int binaryIndex)
        {
            SignalHalfCycle halfCycle = cycle as SignalHalfCycle;
            double[] phasorValues = halfCycle.HalfCyclePhasorWindow;
            // Both windows are read for the same cycle, so index i of one corresponds to index i
            // of the other.
            double[] fundamentalRmsValues = halfCycle.HalfCycleRMSFundamentalWindow;
            if (halfCycle.IsEqualSignals)
            {
                // Equal signals: the first phasor and first fundamental RMS are pushed twice, and
                // only the second push may close.
                _halfCyclePhasorCalculation.SummUp(phasorValues[0], fundamentalRmsValues[0], doCloseSummary: false, 0);
                _halfCyclePhasorCalculation.SummUp(phasorValues[0], fundamentalRmsValues[0], doCloseSummary, 0);
            }
            else
            {
                // The loop count comes from the phasor window, so the fundamental window needs at
                // least Length - 1 entries for these reads.
                for (int i = 0; i < phasorValues.Length - 1; i++)
                {
                    _halfCyclePhasorCalculation.SummUp(phasorValues[i], fundamentalRmsValues[i], doCloseSummary: false, 0);
                }
                // Each array's own last index is used here, so the final pair is the last of each
                // window even if their lengths differ.
                _halfCyclePhasorCalculation.SummUp(phasorValues[phasorValues.Length - 1], fundamentalRmsValues[fundamentalRmsValues.Length - 1], doCloseSummary, 0);
            }
        }

        /// <summary>
        /// Keeps one CalculatedDataHarmonic per harmonic number in a dictionary. A single
        /// HalfCycleSingleHRMSSummUp delegate is registered, when the dictionary is first created,
        /// and it serves every harmonic.
        /// </summary>
        public void InitiateHalfCycleSingleHRMSCalculatedData(int numberOfCycles, QuantityEnum quantity, int harmonicNumber, AvgCalculationType avgType)
       {
            CalculatedDataHarmonic calculatedDataHalfCycleHRMS;
            if (_calculatedDataHalfCycleHRMSSingle == null)
            {
                _calculatedDataHalfCycleHRMSSingle = new Dictionary<int, CalculatedDataHarmonic>();
                delegate_SummUpParameters s = HalfCycleSingleHRMSSummUp;
                _summUpParameterList.Add(s);
            }
            // TryGetValue leaves the out variable null for an unknown harmonic number, which
            // triggers creation of that harmonic's accumulator below.
            _calculatedDataHalfCycleHRMSSingle.TryGetValue(harmonicNumber, out calculatedDataHalfCycleHRMS);
            if (calculatedDataHalfCycleHRMS == null)
            {
                // numberOfCycles and avgType apply only to the first request for this harmonic
                // number; a repeated harmonic number just gains another quantity.
                calculatedDataHalfCycleHRMS = new CalculatedDataHarmonic(numberOfCycles, avgType);
                _calculatedDataHalfCycleHRMSSingle.Add(harmonicNumber, calculatedDataHalfCycleHRMS);
            }
            calculatedDataHalfCycleHRMS.AddQuantity(quantity);
        }

       /// <summary>
       /// For every configured harmonic, looks up its magnitude in each window entry by harmonic
       /// number and feeds it to that harmonic's accumulator. Closing is done with
       /// CloseCalculatedData after the last entry, and SummUp is always called with doCloseSummary
       /// false.
       /// </summary>
       public void HalfCycleSingleHRMSSummUp(ICycleSignal cycle, double duration, bool doCloseSummUP, int binaryIndex)
       {
            (cycle as SignalHalfCycle).GetAllHalfCycleHRMSWindow(out List<int[]> harmonics, out List<double[]> magnitudes);
            if ((cycle as SignalHalfCycle).IsEqualSignals)
            {
                // Maps harmonic number to array position. For harmonics[0] = {1, 3, 5} the map is
                // 1→0, 3→1, 5→2; a repeated number keeps its last position.
                Dictionary<int, int> harmonicIndexs = new Dictionary<int, int>();
                for (int j = 0; j < harmonics[0].Length; j++)
                {
                    harmonicIndexs[harmonics[0][j]] = j;
                }
                // The close and non-close branches feed identical values and differ only in the
                // CloseCalculatedData call after each harmonic.
                if (doCloseSummUP)
                {
                    foreach (KeyValuePair<int, CalculatedDataHarmonic> item in _calculatedDataHalfCycleHRMSSingle)
                    {
                        double magToUse2 = 0.0;
                        // A configured harmonic absent from this entry keeps 0.0. With the map
                        // above and magnitudes[0] = {230, 4, 2}, key 3 gets 4 and key 7 gets 0.0.
                        if (harmonicIndexs.TryGetValue(item.Key, out var arrayIndex2))
                        {
                            magToUse2 = magnitudes[0][arrayIndex2];
                        }
                        // Harmonic number 0 goes through SummUpZeroHarmonic instead of SummUp;
                        // both are pushed twice under equal signals, like the single-value
                        // feeders.
                        if (item.Key == 0)
                        {
                            item.Value.SummUpZeroHarmonic(magToUse2, duration, doCloseSummary: false, binaryIndex);
                            item.Value.SummUpZeroHarmonic(magToUse2, duration, doCloseSummary: false, binaryIndex);
                        }
                        else
                        {
                            item.Value.SummUp(magToUse2, duration, doCloseSummary: false, binaryIndex);
                            item.Value.SummUp(magToUse2, duration, doCloseSummary: false, binaryIndex);
                        }
                        // Closes each harmonic right after its own two pushes, so every configured
                        // harmonic is closed once per closing call.
                        item.Value.CloseCalculatedData();
                    }
                }
                else
                {
                    // Same lookup and double push without closing, so the accumulators keep
                    // summing across calls.
                    foreach (KeyValuePair<int, CalculatedDataHarmonic> item2 in _calculatedDataHalfCycleHRMSSingle)
                    {
                        double magToUse3 = 0.0;
                        if (harmonicIndexs.TryGetValue(item2.Key, out var arrayIndex3))
                        {
                            magToUse3 = magnitudes[0][arrayIndex3];
                        }
                        if (item2.Key == 0)
                        {
                            item2.Value.SummUpZeroHarmonic(magToUse3, duration, doCloseSummary: false, binaryIndex);
                            item2.Value.SummUpZeroHarmonic(magToUse3, duration, doCloseSummary: false, binaryIndex);
                        }
                        else
                        {
                            item2.Value.SummUp(magToUse3, duration, doCloseSummary: false, binaryIndex);
                            item2.Value.SummUp(magToUse3, duration, doCloseSummary: false, binaryIndex);
                        }
                    }
                }
            }
            else
            {
                // Unequal signals: every window entry is fed once. The last entry is handled after
                // the loop so that only it can be followed by closing.
                Dictionary<int, int> harmonicIndexs;
                // Stops before the last entry. Both lists must be non-empty, because index Count -
                // 1 is read after the loop.
                for (int i = 0; i < magnitudes.Count - 1; i++)
                {
                    // A fresh map per entry is needed because each entry can list a different set
                    // or order of harmonic numbers.
                    harmonicIndexs = new Dictionary<int, int>();
                    for (int k = 0; k < harmonics[i].Length; k++)
                    {
                        harmonicIndexs[harmonics[i][k]] = k;
                    }
                    foreach (KeyValuePair<int, CalculatedDataHarmonic> item3 in _calculatedDataHalfCycleHRMSSingle)
                    {
                        // Harmonics missing from entry i are fed as 0.0, so each configured
                        // accumulator receives exactly one value per entry.
                        double magToUse = 0.0;
                        if (harmonicIndexs.TryGetValue(item3.Key, out var arrayIndex))
                        {
                            magToUse = magnitudes[i][arrayIndex];
                        }
                        if (item3.Key == 0)
                        {
                            item3.Value.SummUpZeroHarmonic(magToUse, duration, doCloseSummary: false, binaryIndex);
                        }
                        else
                        {
                            item3.Value.SummUp(magToUse, duration, doCloseSummary: false, binaryIndex);
                        }
                    }
                }
                // Rebuilds the map for the last entry, which the loop above skipped.
                harmonicIndexs = new Dictionary<int, int>();
                for (int l = 0; l < harmonics[magnitudes.Count - 1].Length; l++)
                {
                    harmonicIndexs[harmonics[magnitudes.Count - 1][l]] = l;
                }
                // Feeds the last entry and, when closing, closes each harmonic right after its
                // final value.
                if (doCloseSummUP)
                {
                    foreach (KeyValuePair<int, CalculatedDataHarmonic> item4 in _calculatedDataHalfCycleHRMSSingle)
                    {
                        double magToUse4 = 0.0;
                        if (harmonicIndexs.TryGetValue(item4.Key, out var arrayIndex4))
                        {
                            magToUse4 = magnitudes[magnitudes.Count - 1][arrayIndex4];
                        }
                        if (item4.Key == 0)
                        {
                            item4.Value.SummUpZeroHarmonic(magToUse4, duration, doCloseSummary: false, binaryIndex);
                        }
                        else
                        {
                            item4.Value.SummUp(magToUse4, duration, doCloseSummary: false, binaryIndex);
                        }
                        // CloseCalculatedData runs per harmonic inside the loop, after that
                        // harmonic's last value.
                        item4.Value.CloseCalculatedData();
                    }
                }
                else
                {
                    // Non-closing path for the last entry: same values, no close.
                    foreach (KeyValuePair<int, CalculatedDataHarmonic> item5 in _calculatedDataHalfCycleHRMSSingle)
                    {
                        double magToUse5 = 0.0;
                        if (harmonicIndexs.TryGetValue(item5.Key, out var arrayIndex5))
                        {
                            magToUse5 = magnitudes[magnitudes.Count - 1][arrayIndex5];
                        }
                        if (item5.Key == 0)
                        {
                            item5.Value.SummUpZeroHarmonic(magToUse5, duration, doCloseSummary: false, binaryIndex);
                        }
                        else
                        {
                            item5.Value.SummUp(magToUse5, duration, doCloseSummary: false, binaryIndex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds one CalculatedDataAllHarmonic sized by NUM_OF_DIFUALT_HARMONICS_CYCLE on the
        /// first call and registers HalfCycleAllHRMSSummUp once; later calls only add quantities.
        /// </summary>
        public void InitiateHalfCycleAllHRMSCalculatedData(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            if (_calculatedDataHalfCycleHRMSAll == null)
            {
                _calculatedDataHalfCycleHRMSAll = new CalculatedDataAllHarmonic(NUM_OF_DIFUALT_HARMONICS_CYCLE, numberOfCycles, avgType);
                delegate_SummUpParameters s = HalfCycleAllHRMSSummUp;
                _summUpParameterList.Add(s);
            }
            _calculatedDataHalfCycleHRMSAll.AddQuantity(quantity);
        }

        /// <summary>
        /// Feeds every harmonic of every window entry into the single all-harmonics accumulator and
        /// adds one duration per entry. It closes once at the end if asked.
        /// </summary>
        public void HalfCycleAllHRMSSummUp(ICycleSignal cycle, double duration, bool doCloseSummUP, int binaryIndex)
        {
            (cycle as SignalHalfCycle).GetAllHalfCycleHRMSWindow(out List<int[]> harmonics, out List<double[]> magnitudes);
            if ((cycle as SignalHalfCycle).IsEqualSignals)
            {
                Dictionary<int, int> harmonicIndexs = new Dictionary<int, int>();
                // Maps harmonic number to position in the first entry; under equal signals the
                // other entries are not read.
                for (int j = 0; j < harmonics[0].Length; j++)
                {
                    harmonicIndexs[harmonics[0][j]] = j;
                }
                // Harmonics already known to the accumulator are fed first; any that this entry
                // lacks are fed as 0.0.
                foreach (int item in _calculatedDataHalfCycleHRMSAll.HarmonicsInCollection)
                {
                    double magToUse = 0.0;
                    if (harmonicIndexs.TryGetValue(item, out var arrayIndex))
                    {
                        magToUse = magnitudes[0][arrayIndex];
                        // Removing the matched harmonic leaves in the map only the numbers not in
                        // HarmonicsInCollection, so the second loop cannot feed a harmonic twice.
                        harmonicIndexs.Remove(item);
                    }
                    else
                    {
                        magToUse = 0.0;
                    }
                    // Harmonic 0 uses SummUpZero, which takes no harmonic number; every other
                    // harmonic is passed with its number.
                    if (item == 0)
                    {
                        _calculatedDataHalfCycleHRMSAll.SummUpZero(magToUse, duration);
                        _calculatedDataHalfCycleHRMSAll.SummUpZero(magToUse, duration);
                    }
                    else
                    {
                        _calculatedDataHalfCycleHRMSAll.SummUp(item, magToUse, duration);
                        _calculatedDataHalfCycleHRMSAll.SummUp(item, magToUse, duration);
                    }
                }
                // Feeds the harmonics present in the entry but not in HarmonicsInCollection, so no
                // measured magnitude is dropped.
                foreach (KeyValuePair<int, int> keyValue in harmonicIndexs)
                {
                    double magnitude = magnitudes[0][keyValue.Value];
                    if (keyValue.Key == 0)
                    {
                        _calculatedDataHalfCycleHRMSAll.SummUpZero(magnitude, duration);
                        _calculatedDataHalfCycleHRMSAll.SummUpZero(magnitude, duration);
                    }
                    else
                    {
                        _calculatedDataHalfCycleHRMSAll.SummUp(keyValue.Key, magnitude, duration);
                        _calculatedDataHalfCycleHRMSAll.SummUp(keyValue.Key, magnitude, duration);
                    }
                }
                // Two AddDuration calls match the two pushes of each harmonic in the equal-signals
                // case.
                _calculatedDataHalfCycleHRMSAll.AddDuration(duration);
                _calculatedDataHalfCycleHRMSAll.AddDuration(duration);
            }
            else
            {
                // Unlike the single-harmonic feeder, every entry including the last goes through
                // this loop, because closing is done once after it.
                for (int i = 0; i < magnitudes.Count; i++)
                {
                    // A fresh map per entry, since each entry can carry different harmonic
                    // numbers; the removals below only affect this entry's map.
                    Dictionary<int, int> harmonicIndexs = new Dictionary<int, int>();
                    for (int k = 0; k < harmonics[i].Length; k++)
                    {
                        harmonicIndexs[harmonics[i][k]] = k;
                    }
                    foreach (int item2 in _calculatedDataHalfCycleHRMSAll.HarmonicsInCollection)
                    {
                        double magToUse2 = 0.0;
                        if (harmonicIndexs.TryGetValue(item2, out var arrayIndex2))
                        {
                            magToUse2 = magnitudes[i][arrayIndex2];
                            // Removal keeps the leftover loop limited to this entry's harmonics
                            // that the collection does not yet list.
                            harmonicIndexs.Remove(item2);
                        }
                        else
                        {
                            magToUse2 = 0.0;
                        }
                        if (item2 == 0)
                        {
                            _calculatedDataHalfCycleHRMSAll.SummUpZero(magToUse2, duration);
                        }
                        else
                        {
                            _calculatedDataHalfCycleHRMSAll.SummUp(item2, magToUse2, duration);
                        }
                    }
                    // Leftover harmonics of entry i are fed with their measured magnitudes.
                    foreach (KeyValuePair<int, int> keyValue2 in harmonicIndexs)
                    {
                        double magnitude2 = magnitudes[i][keyValue2.Value];
                        if (keyValue2.Key == 0)
                        {
                            _calculatedDataHalfCycleHRMSAll.SummUpZero(magnitude2, duration);
                        }
                        else
                        {
                            _calculatedDataHalfCycleHRMSAll.SummUp(keyValue2.Key, magnitude2, duration);
                        }
                    }
                    // One AddDuration per entry, so for three entries the accumulator receives 3 ×
                    // duration.
                    _calculatedDataHalfCycleHRMSAll.AddDuration(duration);
                }
            }
            // Closing happens once, after all entries and durations are in, for both the equal and
            // unequal branches.
            if (doCloseSummUP)
            {
                _calculatedDataHalfCycleHRMSAll.CloseCalculatedData();
            }
        }

        /// <summary>
        /// Percentage counterpart of the single-harmonic initiator. It uses its own dictionary and
        /// registers HalfCycleSingleHRMSPercentageSummUp once.
        /// </summary>
        public void InitiateHalfCycleSingleHRMSPercenatgeCalculatedData(int numberOfCycles, QuantityEnum quantity, int harmonicNumber, AvgCalculationType avgType)
        {
            CalculatedDataHarmonic calculatedDataHalfCycleHRMS;
            if (_calculatedDataHalfCycleHRMSPercentageSingle == null)
            {
                _calculatedDataHalfCycleHRMSPercentageSingle = new Dictionary<int, CalculatedDataHarmonic>();
                delegate_SummUpParameters s = HalfCycleSingleHRMSPercentageSummUp;
                _summUpParameterList.Add(s);
            }
            _calculatedDataHalfCycleHRMSPercentageSingle.TryGetValue(harmonicNumber, out calculatedDataHalfCycleHRMS);
            if (calculatedDataHalfCycleHRMS == null)
            {
                calculatedDataHalfCycleHRMS = new CalculatedDataHarmonic(numberOfCycles, avgType);
                _calculatedDataHalfCycleHRMSPercentageSingle.Add(harmonicNumber, calculatedDataHalfCycleHRMS);
            }
            calculatedDataHalfCycleHRMS.AddQuantity(quantity);
        }

        /// <summary>
        /// Same matching and closing scheme as HalfCycleSingleHRMSSummUp, but reads the percentage
        /// window and sends every harmonic, including number 0, through SummUp.
        /// </summary>
        public void HalfCycleSingleHRMSPercentageSummUp(ICycleSignal cycle, double duration, bool doCloseSummUP, int binaryIndex)
        {
            (cycle as SignalHalfCycle).GetAllHalfCycleHRMSPercentageWindow(out List<int[]> harmonics, out List<double[]> magnitudes);
            if ((cycle as SignalHalfCycle).IsEqualSignals)
            {
                Dictionary<int, int> harmonicIndexs = new Dictionary<int, int>();
                for (int j = 0; j < harmonics[0].Length; j++)
                {
                    harmonicIndexs[harmonics[0][j]] = j;
                }
                if (doCloseSummUP)
                {
                    foreach (KeyValuePair<int, CalculatedDataHarmonic> item in _calculatedDataHalfCycleHRMSPercentageSingle)
                    {
                        double magToUse2 = 0.0;
                        // A harmonic missing from the first entry is fed as 0.0.
                        if (harmonicIndexs.TryGetValue(item.Key, out var arrayIndex2))
                        {
                            magToUse2 = magnitudes[0][arrayIndex2];
                        }
                        // Equal signals: the same percentage is pushed twice before any closing.
                        item.Value.SummUp(magToUse2, duration, doCloseSummary: false, binaryIndex);
                        item.Value.SummUp(magToUse2, duration, doCloseSummary: false, binaryIndex);
                        // Each harmonic is closed right after its own two pushes.
                        item.Value.CloseCalculatedData();
                    }
                }
                else
                {
                    // Non-closing path: the same double push, with the accumulators left open.
                    foreach (KeyValuePair<int, CalculatedDataHarmonic> item2 in _calculatedDataHalfCycleHRMSPercentageSingle)
                    {
                        double magToUse3 = 0.0;
                        if (harmonicIndexs.TryGetValue(item2.Key, out var arrayIndex3))
                        {
                            magToUse3 = magnitudes[0][arrayIndex3];
                        }
                        item2.Value.SummUp(magToUse3, duration, doCloseSummary: false, binaryIndex);
                        item2.Value.SummUp(magToUse3, duration, doCloseSummary: false, binaryIndex);
                    }
                }
            }
            else
            {
                Dictionary<int, int> harmonicIndexs;
                // All entries but the last are fed here; the last is fed below so that closing
                // follows it.
                for (int i = 0; i < magnitudes.Count - 1; i++)
                {
                    // The map is rebuilt per entry because harmonic positions can differ between
                    // entries.
                    harmonicIndexs = new Dictionary<int, int>();
                    for (int k = 0; k < harmonics[i].Length; k++)
                    {
                        harmonicIndexs[harmonics[i][k]] = k;
                    }
                    foreach (KeyValuePair<int, CalculatedDataHarmonic> item3 in _calculatedDataHalfCycleHRMSPercentageSingle)
                    {
                        // A harmonic missing from entry i gets 0.0, so every configured harmonic
                        // receives one value per entry.
                        double magToUse = 0.0;
                        if (harmonicIndexs.TryGetValue(item3.Key, out var arrayIndex))
                        {
                            magToUse = magnitudes[i][arrayIndex];
                        }
                        item3.Value.SummUp(magToUse, duration, doCloseSummary: false, binaryIndex);
                    }
                }
                // Map for the last entry; magnitudes must be non-empty for index Count - 1.
                harmonicIndexs = new Dictionary<int, int>();
                for (int l = 0; l < harmonics[magnitudes.Count - 1].Length; l++)
                {
                    harmonicIndexs[harmonics[magnitudes.Count - 1][l]] = l;
                }
                if (doCloseSummUP)
                {
                    // Closing path: feed each harmonic's last value, then close that harmonic.
                    foreach (KeyValuePair<int, CalculatedDataHarmonic> item4 in _calculatedDataHalfCycleHRMSPercentageSingle)
                    {
                        double magToUse4 = 0.0;
                        if (harmonicIndexs.TryGetValue(item4.Key, out var arrayIndex4))
                        {
                            magToUse4 = magnitudes[magnitudes.Count - 1][arrayIndex4];
                        }
                        item4.Value.SummUp(magToUse4, duration, doCloseSummary: false, binaryIndex);
                        // Closing comes after the final SummUp for this harmonic, so no value of
                        // this call arrives after the close.
                        item4.Value.CloseCalculatedData();
                    }
                }
                else
                {
                    // Non-closing path for the last entry.
                    foreach (KeyValuePair<int, CalculatedDataHarmonic> item5 in _calculatedDataHalfCycleHRMSPercentageSingle)
                    {
                        double magToUse5 = 0.0;
                        if (harmonicIndexs.TryGetValue(item5.Key, out var arrayIndex5))
                        {
                            magToUse5 = magnitudes[magnitudes.Count - 1][arrayIndex5];
                        }
                        item5.Value.SummUp(magToUse5, duration, doCloseSummary: false, binaryIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Percentage counterpart of the all-harmonics initiator, with its own accumulator and one
        /// registration of HalfCycleAllHRMSPercentageSummUp.
        /// </summary>
        public void InitiateHalfCycleAllHRMSPercentageCalculatedData(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            if (_calculatedDataHalfCycleHRMSPercentageAll == null)
            {
                _calculatedDataHalfCycleHRMSPercentageAll = new CalculatedDataAllHarmonic(NUM_OF_DIFUALT_HARMONICS_CYCLE, numberOfCycles, avgType);
                delegate_SummUpParameters s = HalfCycleAllHRMSPercentageSummUp;
                _summUpParameterList.Add(s);
            }
            _calculatedDataHalfCycleHRMSPercentageAll.AddQuantity(quantity);
        }

        /// <summary>
        /// Same scheme as HalfCycleAllHRMSSummUp on the percentage window. It has no zero-harmonic
        /// branch, so every harmonic number goes through SummUp with its number.
        /// </summary>
        public void HalfCycleAllHRMSPercentageSummUp(ICycleSignal cycle, double duration, bool doCloseSummUP, int binaryIndex)
        {
            (cycle as SignalHalfCycle).GetAllHalfCycleHRMSPercentageWindow(out List<int[]> harmonics, out List<double[]> magnitudes);
            if ((cycle as SignalHalfCycle).IsEqualSignals)
            {
                Dictionary<int, int> harmonicIndexs = new Dictionary<int, int>();
                for (int j = 0; j < harmonics[0].Length; j++)
                {
                    harmonicIndexs[harmonics[0][j]] = j;
                }
                // Known harmonics first; a harmonic missing from the entry is fed as 0.0.
                foreach (int item in _calculatedDataHalfCycleHRMSPercentageAll.HarmonicsInCollection)
                {
                    double magToUse = 0.0;
                    if (harmonicIndexs.TryGetValue(item, out var arrayIndex))
                    {
                        magToUse = magnitudes[0][arrayIndex];
                        // Removing the match keeps the leftover loop from feeding this harmonic a
                        // second time.
                        harmonicIndexs.Remove(item);
                    }
                    else
                    {
                        magToUse = 0.0;
                    }
                    // Pushed twice under equal signals, matching the two AddDuration calls below.
                    _calculatedDataHalfCycleHRMSPercentageAll.SummUp(item, magToUse, duration);
                    _calculatedDataHalfCycleHRMSPercentageAll.SummUp(item, magToUse, duration);
                }
                // Feeds percentages of harmonics not yet in HarmonicsInCollection.
                foreach (KeyValuePair<int, int> keyValue in harmonicIndexs)
                {
                    double magnitude = magnitudes[0][keyValue.Value];
                    _calculatedDataHalfCycleHRMSPercentageAll.SummUp(keyValue.Key, magnitude, duration);
                    _calculatedDataHalfCycleHRMSPercentageAll.SummUp(keyValue.Key, magnitude, duration);
                }
                _calculatedDataHalfCycleHRMSPercentageAll.AddDuration(duration);
                _calculatedDataHalfCycleHRMSPercentageAll.AddDuration(duration);
            }
            else
            {
                // Every entry including the last, since closing is done once after the loop.
                for (int i = 0; i < magnitudes.Count; i++)
                {
                    Dictionary<int, int> harmonicIndexs = new Dictionary<int, int>();
                    for (int k = 0; k < harmonics[i].Length; k++)
                    {
                        harmonicIndexs[harmonics[i][k]] = k;
                    }
                    foreach (int item2 in _calculatedDataHalfCycleHRMSPercentageAll.HarmonicsInCollection)
                    {
                        double magToUse2 = 0.0;
                        if (harmonicIndexs.TryGetValue(item2, out var arrayIndex2))
                        {
                            magToUse2 = magnitudes[i][arrayIndex2];
                            // Removing the match keeps each harmonic of entry i to one push.
                            harmonicIndexs.Remove(item2);
                        }
                        else
                        {
                            magToUse2 = 0.0;
                        }
                        _calculatedDataHalfCycleHRMSPercentageAll.SummUp(item2, magToUse2, duration);
                    }
                    foreach (KeyValuePair<int, int> keyValue2 in harmonicIndexs)
                    {
                        double magnitude2 = magnitudes[i][keyValue2.Value];
                        _calculatedDataHalfCycleHRMSPercentageAll.SummUp(keyValue2.Key, magnitude2, duration);
                    }
                    // One duration per entry, in step with one push per harmonic.
                    _calculatedDataHalfCycleHRMSPercentageAll.AddDuration(duration);
                }
            }
            // A single close after all entries and durations have been added.
            if (doCloseSummUP)
            {
                _calculatedDataHalfCycleHRMSPercentageAll.CloseCalculatedData();
            }
        }

        #endregion Half Cycle THD
    }
}
