/*
 * Feeds the values of the current signal (_currentData) into running accumulators for 3-second,
 * 10-second and 10-minute intervals. Each method casts _currentData to the signal type it needs,
 * then adds each value whose flag is set to its matching accumulator. The 3-second methods also
 * keep a parallel "10MinStart" accumulator, which they recreate when the signal starts at a
 * 10-minute sync point and _threeSecondsCounter is above 1, so from that point on it holds only
 * values from that boundary. Harmonic and inter-harmonic values go into dictionaries keyed by
 * order 1 to 50, and an accumulator is created the first time an order is stored. The 10-second
 * frequency average takes only cycles that lie inside the window set by _tenSecSyncTimeStart and
 * _tenSecSyncTimeEnd.
 */
using FENROBEX.Server.MathProcessor.ClassACalculation.Aggregation;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.CycleSignals;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Server.MathProcessor.ClassACalculation.Signals
{
    public partial class SignalAggregation
    {
        #region Fields
        /// <summary>
        /// Threshold passed with every inter-harmonic value to CheckPercentageFromNominal before
        /// the value is aggregated; in the 3-second group and subgroup paths, a result of 0 is not
        /// stored at all.
        /// </summary>
        private double _currentMinimumNominalPercentage;

        /// <summary>
        /// Read by the 3-second methods together with _currentSignalStartAtSync10Min: only when
        /// both hold, with this counter at 2 or more, are the 10MinStart accumulators restarted.
        /// This part of the class reads it but never changes it.
        /// </summary>
        private int _threeSecondsCounter = 0;
        /// <summary>
        /// Incremented once for each frequency sample accepted into _frequency10SecAvg, so it
        /// equals the number of values that the current 10-second average holds.
        /// </summary>
        private int _tenSecCounter = 0;

        /// <summary>
        /// Inclusive start of the current 10-second window. A cycle is accepted only if its
        /// StartTime is at or after this value, compared in the same long units as the cycle times.
        /// </summary>
        private long _tenSecSyncTimeStart;
        /// <summary>
        /// Inclusive end of the 10-second window. A cycle whose EndTime is later than this is
        /// rejected, even if it started inside the window.
        /// </summary>
        private long _tenSecSyncTimeEnd;

        #region RMS/PQF 10 min Aggregation

        /// <summary>
        /// Adds one value from the current signal to each selected 10-minute accumulator. Every
        /// flag is independent: a false flag leaves its accumulator untouched, and only the
        /// accumulators whose flags are true are accessed, so those must already exist when this is
        /// called.
        /// </summary>
        private void Calculate10MinAggregation(bool doRMS,
                                               bool doRMSNonFundamental,
                                               bool doRMSFundamental,
                                               bool doTHD,
                                               bool doTHDOdd,
                                               bool doTHDEven,
                                               bool doKFactor,
                                               bool doCrestFactor,
                                               bool doUnderDeviation,
                                               bool doOverDeviation,
                                               bool doTHDI)
        {
            // An explicit cast, so _currentData must be a SignalClassABase or the cast throws
            // InvalidCastException before any accumulator is changed.
            SignalClassABase data = (SignalClassABase)_currentData;

            // The order of these blocks does not matter, because each one reads one property and
            // writes to its own accumulator, with no shared state between them.
            if (doRMS)
            {
                _RMS10MinAggregation.AddValue(data.RMSValue);
            }
            if (doRMSNonFundamental)
            {
                _RMSNonFundamental10MinAggregation.AddValue(data.RMSNonFundamentalValue);
            }
            if (doRMSFundamental)
            {
                _RMSFundamental10MinAggregation.AddValue(data.RMSFundamentalValue);
            }
            if (doTHD)
            {
                _THD10MinAggregation.AddValue(data.THDValue);
            }
            if (doTHDOdd)
            {
                _THDOdd10MinAggregation.AddValue(data.THDOddValue);
            }
            if (doTHDEven)
            {
                _THDEven10MinAggregation.AddValue(data.THDEvenValue);
            }
            if (doKFactor)
            {
                _kFactor10MinAggregation.AddValue(data.KFactorValue);
            }
            if (doCrestFactor)
            {
                _crestFactor10MinAggregation.AddValue(data.CrestFactorValue);
            }
            if (doUnderDeviation)
            {
                _underDeviation10MinAggregation.AddValue(data.UnderDeviationValue);
            }
            if (doOverDeviation)
            {
                _overDeviation10MinAggregation.AddValue(data.OverDeviationValue);
            }
            if (doTHDI)
            {
                _THDI10MinAggregation.AddValue(data.THDIValue);
            }
        }

        #endregion

        #region Triple - RMS Aggregation (3sec and 10min)

        /// <summary>
        /// Each quantity has two 3-second accumulators. The plain one receives every value. The
        /// 10MinStart one stays null until the first restart at a 10-minute sync and then collects
        /// values only from that boundary onward.
        /// </summary>
        private AggregationData _positiveSequence3SecAggregation;
        private AggregationData _positiveSequence3SecAggregation10MinStart;

        private AggregationData _negativeSequence3SecAggregation;
        private AggregationData _negativeSequence3SecAggregation10MinStart;

        private AggregationData _zeroSequence3SecAggregation;
        private AggregationData _zeroSequence3SecAggregation10MinStart;

        private AggregationData _unbalance3SecAggregation;
        private AggregationData _unbalance3SecAggregation10MinStart;

        private AggregationData _zeroUnbalance3SecAggregation;
        private AggregationData _zeroUnbalance3SecAggregation10MinStart;


        /// <summary>
        /// Adds the symmetrical-component and unbalance values of a three-phase signal to the
        /// 3-second accumulators. Before adding, it may first restart the 10MinStart twins, so the
        /// value that triggers the restart becomes the first sample of the new accumulators.
        /// </summary>
        private void Calculate3SecAggregationTriple(bool doPositiveSequence,
                                                    bool doNegativeSequence,
                                                    bool doZeroSequence,
                                                    bool doUnbalance,
                                                    bool doZeroUnbalance)
        {
            // Needs a SignalClassATriple; any other type in _currentData makes the cast throw.
            SignalClassATriple data = (SignalClassATriple)_currentData;

            // Restart condition. For example, with _threeSecondsCounter at 1 nothing is recreated
            // even at a sync start; at 2 or more, each selected 10MinStart accumulator is replaced
            // by an empty RMSAggregationData, dropping anything it held before.
            if (_currentSignalStartAtSync10Min && _threeSecondsCounter > 1)
            {
                if (doPositiveSequence)
                {
                    _positiveSequence3SecAggregation10MinStart = new RMSAggregationData(false);
                }
                if (doNegativeSequence)
                {
                    _negativeSequence3SecAggregation10MinStart = new RMSAggregationData(false);
                }
                if (doZeroSequence)
                {
                    _zeroSequence3SecAggregation10MinStart = new RMSAggregationData(false);
                }
                if (doUnbalance)
                {
                    _unbalance3SecAggregation10MinStart = new RMSAggregationData(false);
                }
                if (doZeroUnbalance)
                {
                    _zeroUnbalance3SecAggregation10MinStart = new RMSAggregationData(false);
                }
            }
            // The null check is needed because a 10MinStart accumulator stays null until a restart
            // has created it. The plain 3-second accumulator has no check and must already be set.
            if (doPositiveSequence)
            {
                if (_positiveSequence3SecAggregation10MinStart != null)
                {
                    _positiveSequence3SecAggregation10MinStart.AddValue(data.PositiveSequenceValue);
                }
                _positiveSequence3SecAggregation.AddValue(data.PositiveSequenceValue);
            }
            // Same pattern as positive sequence: first the 10MinStart twin if it exists, then the
            // running 3-second accumulator.
            if (doNegativeSequence)
            {
                if (_negativeSequence3SecAggregation10MinStart != null)
                {
                    _negativeSequence3SecAggregation10MinStart.AddValue(data.NegativeSequenceValue);
                }
                _negativeSequence3SecAggregation.AddValue(data.NegativeSequenceValue);
            }
            if (doZeroSequence)
            {
                if (_zeroSequence3SecAggregation10MinStart != null)
                {
                    _zeroSequence3SecAggregation10MinStart.AddValue(data.ZeroSequenceValue);
                }
                _zeroSequence3SecAggregation.AddValue(data.ZeroSequenceValue);
            }
            if (doUnbalance)
            {
                if (_unbalance3SecAggregation10MinStart != null)
                {
                    _unbalance3SecAggregation10MinStart.AddValue(data.UnbalanceValue);
                }
                _unbalance3SecAggregation.AddValue(data.UnbalanceValue);
            }
            if (doZeroUnbalance)
            {
                if (_zeroUnbalance3SecAggregation10MinStart != null)
                {
                    _zeroUnbalance3SecAggregation10MinStart.AddValue(data.ZeroUnbalanceValue);
                }
                _zeroUnbalance3SecAggregation.AddValue(data.ZeroUnbalanceValue);
            }
        }
        #endregion

        #region Aggregation 10min from Triphase Channels
        /// <summary>
        /// 10-minute accumulators for the three-phase quantities. The positive-sequence one used
        /// below is declared elsewhere in the class.
        /// </summary>
        private AggregationData _negativeSequence10MinAggregation;
        private AggregationData _zeroSequence10MinAggregation;
        private AggregationData _unbalance10MinAggregation;
        private AggregationData _zeroUnbalance10MinAggregation;

        /// <summary>
        /// Adds each selected three-phase value straight to its 10-minute accumulator. There is no
        /// restart and no 10MinStart handling here; those apply only to the 3-second path.
        /// </summary>
        private void Calculate10MinAggregationTriple(bool doPositiveSequence,
                                                     bool doNegativeSequence,
                                                     bool doZeroSequence,
                                                     bool doUnbalance,
                                                     bool doZeroUnbalance)
        {
            // A cast to SignalClassATriple, so this is valid only while a three-phase signal is
            // current.
            SignalClassATriple data = (SignalClassATriple)_currentData;

            if (doPositiveSequence)
            {
                _positiveSequence10MinAggregation.AddValue(data.PositiveSequenceValue);
            }
            if (doNegativeSequence)
            {
                _negativeSequence10MinAggregation.AddValue(data.NegativeSequenceValue);
            }
            if (doZeroSequence)
            {
                _zeroSequence10MinAggregation.AddValue(data.ZeroSequenceValue);
            }
            if (doUnbalance)
            {
                _unbalance10MinAggregation.AddValue(data.UnbalanceValue);
            }
            if (doZeroUnbalance)
            {
                _zeroUnbalance10MinAggregation.AddValue(data.ZeroUnbalanceValue);
            }
        }
        #endregion

        #region Harmonic RMS Aggregation 3sec, 10min
        /// <summary>
        /// Dictionaries keyed by harmonic order (1 to 50, or 2 to 50 for the percentage ones), each
        /// holding an RMSAggregationData. Every plain dictionary has a 10MinStart twin that is
        /// reset per order at a 10-minute sync.
        /// </summary>
        protected Dictionary<int, AggregationData> _harmonicGroupRMS3SecAggregation;
        protected Dictionary<int, AggregationData> _harmonicGroupRMS3SecAggregation10MinStart;

        protected Dictionary<int, AggregationData> _subGroupHRMS3SecAggregation;
        protected Dictionary<int, AggregationData> _subGroupHRMS3SecAggregation10MinStart;

        protected Dictionary<int, AggregationData> _harmonicGroupRMSPercentage3SecAggregation;
        protected Dictionary<int, AggregationData> _harmonicGroupRMSPercentage3SecAggregation10MinStart;

        protected Dictionary<int, AggregationData> _harmonicSubGroupRMSPercentage3SecAggregation;
        protected Dictionary<int, AggregationData> _harmonicSubGroupRMSPercentage3SecAggregation10MinStart;

        /// <summary>
        /// Aggregates per-order harmonic RMS and percentage values into the 3-second dictionaries,
        /// and into their 10MinStart twins. All four blocks follow the same three steps: skip zero
        /// values, restart or extend the 10MinStart entry, then add to or create the plain entry.
        /// </summary>
        private void CalculateHarmonic3SecAggregation(bool DoGroupHarmonicRMS,
                                                      bool DoSubGroupHarmonicRMS,
                                                      bool DoHarmonicGroupRMSPercentage,
                                                      bool DoHarmonicSubGroupRMSPercentage)
        {
            // Returns early when no flag is set, so _currentData is not even cast in that case.
            if (!DoGroupHarmonicRMS &&
                !DoSubGroupHarmonicRMS &&
                !DoHarmonicGroupRMSPercentage &&
                !DoHarmonicSubGroupRMSPercentage)
            {
                return;
            }

            if (DoGroupHarmonicRMS)
            {
                // Array element i holds harmonic order i + 1.
                double[] groupHarmonic = ((SignalClassABase)_currentData).HarmonicGroup;
                for (int i = 0; i < groupHarmonic.Length; i++)
                {
                    double value = groupHarmonic[i];
                    // Worked mapping: element 0 becomes key 1 and element 49 becomes key 50;
                    // element 50 and above are ignored by the check below, so a longer array never
                    // creates keys above 50.
                    int index = i + 1;
                    if (index <= 50)
                    {
                        // A zero value is skipped entirely, so an order gets a dictionary entry
                        // only after its first non-zero value, and zeros never lower its
                        // aggregate.
                        if (value != 0)
                        {
                            AggregationData aggregationData;

                            // At a 10-minute sync restart, the order's 10MinStart entry is
                            // replaced by a new accumulator holding only this value, whether or
                            // not an entry already existed. The two branches differ only in
                            // indexer assignment versus Add.
                            if (_currentSignalStartAtSync10Min && _threeSecondsCounter > 1)
                            {
                                if (_harmonicGroupRMS3SecAggregation10MinStart.TryGetValue(index, out aggregationData))
                                {
                                    aggregationData = new RMSAggregationData(true);
                                    aggregationData.AddValue(value);
                                    _harmonicGroupRMS3SecAggregation10MinStart[index] = aggregationData;
                                }
                                else
                                {
                                    AggregationData aggregationData2 = new RMSAggregationData(true);
                                    aggregationData2.AddValue(value);
                                    _harmonicGroupRMS3SecAggregation10MinStart.Add(index, aggregationData2);
                                }
                            }
                            else if (_harmonicGroupRMS3SecAggregation10MinStart.TryGetValue(index, out aggregationData))
                            {
                                // Between restarts, only orders that already have a 10MinStart
                                // entry are extended. An order first seen after the last restart
                                // goes only into the plain dictionary, until the next restart
                                // creates its 10MinStart entry.
                                aggregationData.AddValue(value);
                            }

                            // The plain 3-second dictionary receives every non-zero value, and
                            // creates the entry on the first occurrence of an order.
                            if (_harmonicGroupRMS3SecAggregation.TryGetValue(index, out aggregationData))
                            {
                                aggregationData.AddValue(value);
                            }
                            else
                            {
                                AggregationData aggregationData2 = new RMSAggregationData(true);
                                aggregationData2.AddValue(value);
                                _harmonicGroupRMS3SecAggregation.Add(index, aggregationData2);
                            }
                        }                        
                    }
                }
            }

            if (DoSubGroupHarmonicRMS)
            {
                // Subgroup harmonics use the same index mapping (element i becomes order i + 1, up
                // to 50) and the same restart logic, with separate dictionaries.
                double[] subGroupHarmonic = ((SignalClassABase)_currentData).HarmonicSubGroup;
                for (int i = 0; i < subGroupHarmonic.Length; i++)
                {
                    int index = i + 1;
                    if (index <= 50)
                    {
                        double value = subGroupHarmonic[i];
                        if (value != 0)
                        {
                            AggregationData aggregationData;
                            // Same sync restart as the group block: this value becomes the only
                            // sample in a new 10MinStart accumulator for this order.
                            if (_currentSignalStartAtSync10Min && _threeSecondsCounter > 1)
                            {
                                if (_subGroupHRMS3SecAggregation10MinStart.TryGetValue(index, out aggregationData))
                                {
                                    aggregationData = new RMSAggregationData(true);
                                    aggregationData.AddValue(value);
                                    _subGroupHRMS3SecAggregation10MinStart[index] = aggregationData;
                                }
                                else
                                {
                                    AggregationData aggregationData2 = new RMSAggregationData(true);
                                    aggregationData2.AddValue(value);
                                    _subGroupHRMS3SecAggregation10MinStart.Add(index, aggregationData2);
                                }
                            }
                            else if (_subGroupHRMS3SecAggregation10MinStart.TryGetValue(index, out aggregationData))
                            {
                                aggregationData.AddValue(value);
                            }
                            // Adds to the plain subgroup dictionary whether or not a restart
                            // happened above.
                            if (_subGroupHRMS3SecAggregation.TryGetValue(index, out aggregationData))
                            {
                                aggregationData.AddValue(value);
                            }
                            else
                            {
                                AggregationData aggregationData2 = new RMSAggregationData(true);
                                aggregationData2.AddValue(value);
                                _subGroupHRMS3SecAggregation.Add(index, aggregationData2);
                            }
                        }                        
                    }
                }
            }

            if (DoHarmonicGroupRMSPercentage)
            {
                // Percentage arrays start at element 1, so element 0 is never aggregated. Element
                // 1 becomes key 2 and element 49 becomes key 50, so these dictionaries hold keys 2
                // to 50.
                double[] hGRMSPer = ((SignalClassABase)_currentData).GroupHarmonicRMSPercentageAll;
                for (int i = 1; i < hGRMSPer.Length; i++)
                {
                    double value = hGRMSPer[i];
                    int index = i + 1;
                    if (index <= 50)
                    {
                        if (value != 0)
                        {
                            AggregationData aggregationData;
                            // Same restart or extend rule as the RMS blocks, applied to the
                            // percentage 10MinStart dictionary.
                            if (_currentSignalStartAtSync10Min && _threeSecondsCounter > 1)
                            {
                                if (_harmonicGroupRMSPercentage3SecAggregation10MinStart.TryGetValue(index, out aggregationData))
                                {
                                    aggregationData = new RMSAggregationData(true);
                                    aggregationData.AddValue(value);
                                    _harmonicGroupRMSPercentage3SecAggregation10MinStart[index] = aggregationData;
                                }
                                else
                                {
                                    AggregationData aggregationData2 = new RMSAggregationData(true);
                                    aggregationData2.AddValue(value);
                                    _harmonicGroupRMSPercentage3SecAggregation10MinStart.Add(index, aggregationData2);
                                }
                            }
                            else if (_harmonicGroupRMSPercentage3SecAggregation10MinStart.TryGetValue(index, out aggregationData))
                            {
                                aggregationData.AddValue(value);
                            }
                            if (_harmonicGroupRMSPercentage3SecAggregation.TryGetValue(index, out aggregationData))
                            {
                                aggregationData.AddValue(value);
                            }
                            else
                            {
                                AggregationData aggregationData2 = new RMSAggregationData(true);
                                aggregationData2.AddValue(value);
                                _harmonicGroupRMSPercentage3SecAggregation.Add(index, aggregationData2);
                            }
                        }                        
                    }
                }
            }

            if (DoHarmonicSubGroupRMSPercentage)
            {
                // Same offset as the group percentage: element 0 is skipped and element i goes to
                // key i + 1, capped at 50.
                double[] hSGRMSPer = ((SignalClassABase)_currentData).SubGroupHarmonicRMSPercentageAll;
                for (int i = 1; i < hSGRMSPer.Length; i++)
                {
                    double value = hSGRMSPer[i];
                    int index = i + 1;

                    if (index <= 50)
                    {
                        if (value != 0)
                        {
                            AggregationData aggregationData;
                            // Restart on 10-minute sync, otherwise extend an existing 10MinStart
                            // entry; orders without one are left out until the next restart.
                            if (_currentSignalStartAtSync10Min && _threeSecondsCounter > 1)
                            {
                                if (_harmonicSubGroupRMSPercentage3SecAggregation10MinStart.TryGetValue(index, out aggregationData))
                                {
                                    aggregationData = new RMSAggregationData(true);
                                    aggregationData.AddValue(value);
                                    _harmonicSubGroupRMSPercentage3SecAggregation10MinStart[index] = aggregationData;
                                }
                                else
                                {
                                    AggregationData aggregationData2 = new RMSAggregationData(true);
                                    aggregationData2.AddValue(value);
                                    _harmonicSubGroupRMSPercentage3SecAggregation10MinStart.Add(index, aggregationData2);
                                }
                            }
                            else if (_harmonicSubGroupRMSPercentage3SecAggregation10MinStart.TryGetValue(index, out aggregationData))
                            {
                                aggregationData.AddValue(value);
                            }
                            // The plain subgroup percentage dictionary always gets the non-zero
                            // value.
                            if (_harmonicSubGroupRMSPercentage3SecAggregation.TryGetValue(index, out aggregationData))
                            {
                                aggregationData.AddValue(value);
                            }
                            else
                            {
                                AggregationData aggregationData2 = new RMSAggregationData(true);
                                aggregationData2.AddValue(value);
                                _harmonicSubGroupRMSPercentage3SecAggregation.Add(index, aggregationData2);
                            }
                        }                        
                    }
                }
            }
        }
        /// <summary>
        /// 10-minute per-order dictionaries. The group RMS dictionary used in the method below is
        /// declared elsewhere in the class.
        /// </summary>
        protected Dictionary<int, AggregationData> _HRMSSubGroup10MinAggregation;

        protected Dictionary<int, AggregationData> _harmonicGroupRMSPercentage10MinAggregation;
        protected Dictionary<int, AggregationData> _harmonicSubGroupRMSPercentage10MinAggregation;

        /// <summary>
        /// Adds the current harmonic values to the 10-minute dictionaries, using the same order
        /// mapping and zero skipping as the 3-second method. There is no restart handling, so every
        /// accepted value simply adds to its order's accumulator.
        /// </summary>
        public void CalculateHarmonic10MinAggregation(bool DoGroupHarmonicRMS,
                                                      bool DoSubGroupHarmonicRMS,
                                                      bool DoGroupHarmonicRMSPercentage,
                                                      bool DoSubGroupHarmonicRMSPercentage)
        {
            // With no flag set, nothing is read or changed.
            if (!DoGroupHarmonicRMS &&
                !DoGroupHarmonicRMSPercentage &&
                !DoSubGroupHarmonicRMS &&
                !DoSubGroupHarmonicRMSPercentage)
            {
                return;
            }

            if (DoGroupHarmonicRMS)
            {
                // Element i maps to order i + 1, and only orders 1 to 50 are kept.
                double[] groupHarmonic = ((SignalClassABase)_currentData).HarmonicGroup;
                for (int i = 0; i < groupHarmonic.Length; i++)
                {
                    double value = groupHarmonic[i];
                    int index = i + 1;
                    if (index <= 50)
                    {
                        // Zero values are skipped, so an order's 10-minute entry exists only once
                        // a non-zero value has been seen for it.
                        if (value != 0)
                        {
                            AggregationData aggregationData;
                            if (_harmonicGroupRMS10MinAggregation.TryGetValue(index, out aggregationData))
                            {
                                aggregationData.AddValue(value);
                            }
                            else
                            {
                                AggregationData aggregationData2 = new RMSAggregationData(true);
                                aggregationData2.AddValue(value);
                                _harmonicGroupRMS10MinAggregation.Add(index, aggregationData2);
                            }
                        }
                    }
                }
            }

            if (DoSubGroupHarmonicRMS)
            {
                // Subgroup harmonics use the same mapping as the group block above.
                double[] subGroupHarmonic = ((SignalClassABase)_currentData).HarmonicSubGroup;
                for (int i = 0; i < subGroupHarmonic.Length; i++)
                {
                    double value = subGroupHarmonic[i];
                    int index = i + 1;

                    if (index <= 50)
                    {
                        if (value != 0)
                        {
                            AggregationData aggregationData;
                            if (_HRMSSubGroup10MinAggregation.TryGetValue(index, out aggregationData))
                            {
                                aggregationData.AddValue(value);
                            }
                            else
                            {
                                AggregationData aggregationData2 = new RMSAggregationData(true);
                                aggregationData2.AddValue(value);
                                _HRMSSubGroup10MinAggregation.Add(index, aggregationData2);
                            }

                        }
                    }
                }
            }

            if (DoGroupHarmonicRMSPercentage)
            {
                // Element 0 is skipped here too, so percentage keys run from 2 to 50, matching the
                // 3-second percentage dictionaries.
                double[] hGRMSPer = ((SignalClassABase)_currentData).GroupHarmonicRMSPercentageAll;
                for (int i = 1; i < hGRMSPer.Length; i++)
                {
                    double value = hGRMSPer[i];
                    int index = i + 1;
                    if (index <= 50)
                    {
                        if (value != 0)
                        {
                            AggregationData aggregationData;
                            if (_harmonicGroupRMSPercentage10MinAggregation.TryGetValue(index, out aggregationData))
                            {
                                aggregationData.AddValue(value);
                            }
                            else
                            {
                                AggregationData aggregationData2 = new RMSAggregationData(true);
                                aggregationData2.AddValue(value);
                                _harmonicGroupRMSPercentage10MinAggregation.Add(index, aggregationData2);
                            }
                        }
                    }
                }
            }

            if (DoSubGroupHarmonicRMSPercentage)
            {
                // Same layout as the group percentage array: element 1 becomes key 2, and elements
                // beyond 49 are ignored.
                double[] hSGRMSPer = ((SignalClassABase)_currentData).SubGroupHarmonicRMSPercentageAll;
                for (int i = 1; i < hSGRMSPer.Length; i++)
                {
                    double value = hSGRMSPer[i];
                    int index = i + 1;

                    if (index <= 50)
                    {
                        if (value != 0)
                        {
                            AggregationData aggregationData;
                            if (_harmonicSubGroupRMSPercentage10MinAggregation.TryGetValue(index, out aggregationData))
                            {
                                aggregationData.AddValue(value);
                            }
                            else
                            {
                                AggregationData aggregationData2 = new RMSAggregationData(true);
                                aggregationData2.AddValue(value);
                                _harmonicSubGroupRMSPercentage10MinAggregation.Add(index, aggregationData2);
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region Inter-Harmonic RMS Aggregation 3sec, 10min
        /// <summary>
        /// Per-order inter-harmonic group and subgroup dictionaries for 3 seconds, each with a
        /// 10MinStart twin reset at a 10-minute sync.
        /// </summary>
        protected Dictionary<int, AggregationData> _interHarmonicGroup3SecAggregation;
        protected Dictionary<int, AggregationData> _interHarmonicGroup3SecAggregation10MinStart;

        protected Dictionary<int, AggregationData> _interHarmonicSubGroup3SecAggregation;
        protected Dictionary<int, AggregationData> _interHarmonicSubGroup3SecAggregation10MinStart;
        /// <summary>
        /// Aggregates the whole inter-harmonic key/value set in one object. Unlike the
        /// dictionaries, it is replaced as a whole at each restart, and it stays null until the
        /// first restart.
        /// </summary>
        protected RMSAggregationHarmonics _interHarmonic3SecAggregation10MinStart;

        /// <summary>
        /// Handles the full inter-harmonic set and the per-order group and subgroup arrays. Group
        /// values pass through CheckPercentageFromNominal first, and a result of 0 is dropped.
        /// </summary>
        private void CalculateInterHarmonic3SecAggregation(bool DoInterHarmonic,
                                                           bool DoInterHarmonicGroup,
                                                           bool DoInterHarmonicSubGroup)
        {
            // There is no early return here; each block is guarded by its own flag instead.
            if (DoInterHarmonic)
            {
                Dictionary<int, SignalInterHarmonic> interHarmonicKeyAndvalues = ((SignalClassABase)_currentData).InterHarmonicKeyAndValuesAll;
                // A restart creates a new set accumulator holding only this sample; otherwise the
                // existing one, if any, is extended. The running _interHarmonic3SecAggregation
                // always receives the set.
                if (_currentSignalStartAtSync10Min && _threeSecondsCounter > 1)
                {
                    _interHarmonic3SecAggregation10MinStart = new RMSAggregationHarmonics();
                    _interHarmonic3SecAggregation10MinStart.AddValue(interHarmonicKeyAndvalues);
                }
                else if (_interHarmonic3SecAggregation10MinStart != null)
                {
                    _interHarmonic3SecAggregation10MinStart.AddValue(interHarmonicKeyAndvalues);
                }
                _interHarmonic3SecAggregation.AddValue(interHarmonicKeyAndvalues);
            }

            if (DoInterHarmonicGroup)
            {
                // Here the loop variable is the order itself: i runs from 1 to Length and reads
                // element i - 1.
                double[] interHarmonicGroup = ((SignalClassABase)_currentData).InterHarmonicGroupeAll;
                // Example with Length 60: orders 1 to 50 read elements 0 to 49, and orders 51 to
                // 60 keep value 0, so the zero check below skips them.
                for (int i = 1; i <= interHarmonicGroup.Length; i++)
                {
                    double value = 0;
                    if (i <= 50)
                    {
                        value = interHarmonicGroup[i - 1];
                        // The value that CheckPercentageFromNominal returns is what gets stored.
                        // If it is 0, the order is treated like a zero reading and skipped.
                        value = CheckPercentageFromNominal(value, _currentMinimumNominalPercentage);
                    }
                    if(value != 0)
                    {
                        AggregationData aggregationData;
                        // Same per-order restart at a 10-minute sync as the harmonic blocks: a new
                        // accumulator is started with just this value.
                        if (_currentSignalStartAtSync10Min && _threeSecondsCounter > 1)
                        {
                            if (_interHarmonicGroup3SecAggregation10MinStart.TryGetValue(i, out aggregationData))
                            {
                                aggregationData = new RMSAggregationData(true);
                                aggregationData.AddValue(value);
                                _interHarmonicGroup3SecAggregation10MinStart[i] = aggregationData;
                            }
                            else
                            {
                                AggregationData aggregationData2 = new RMSAggregationData(true);
                                aggregationData2.AddValue(value);
                                _interHarmonicGroup3SecAggregation10MinStart.Add(i, aggregationData2);
                            }
                        }
                        else if (_interHarmonicGroup3SecAggregation10MinStart.TryGetValue(i, out aggregationData))
                        {
                            aggregationData.AddValue(value);
                        }

                        // The plain group dictionary gets every non-zero value, and creates the
                        // order's entry on first sight.
                        if (_interHarmonicGroup3SecAggregation.TryGetValue(i, out aggregationData))
                        {
                            aggregationData.AddValue(value);
                        }
                        else
                        {
                            AggregationData aggregationData2 = new RMSAggregationData(true);
                            aggregationData2.AddValue(value);
                            _interHarmonicGroup3SecAggregation.Add(i, aggregationData2);
                        }
                    }
                }
            }

            if (DoInterHarmonicSubGroup)
            {
                // Subgroup values follow the same 1-based order loop, cap at 50 and nominal check
                // as the group block.
                double[] interHarmonicSubGroup = ((SignalClassABase)_currentData).InterHarmonicSubGroupeAll;
                for (int i = 1; i <= interHarmonicSubGroup.Length; i++)
                {
                    double value = 0;
                    if (i <= 50)
                    {
                        value = interHarmonicSubGroup[i - 1];
                        value = CheckPercentageFromNominal(value, _currentMinimumNominalPercentage);
                    }
                    if (value != 0)
                    {
                        AggregationData aggregationData;
                        // Restart on sync, otherwise extend only an existing 10MinStart entry.
                        if (_currentSignalStartAtSync10Min && _threeSecondsCounter > 1)
                        {
                            if (_interHarmonicSubGroup3SecAggregation10MinStart.TryGetValue(i, out aggregationData))
                            {
                                aggregationData = new RMSAggregationData(true);
                                aggregationData.AddValue(value);
                                _interHarmonicSubGroup3SecAggregation10MinStart[i] = aggregationData;
                            }
                            else
                            {
                                AggregationData aggregationData2 = new RMSAggregationData(true);
                                aggregationData2.AddValue(value);
                                _interHarmonicSubGroup3SecAggregation10MinStart.Add(i, aggregationData2);
                            }
                        }
                        else if (_interHarmonicSubGroup3SecAggregation10MinStart.TryGetValue(i, out aggregationData))
                        {
                            aggregationData.AddValue(value);
                        }

                        if (_interHarmonicSubGroup3SecAggregation.TryGetValue(i, out aggregationData))
                        {
                            aggregationData.AddValue(value);
                        }
                        else
                        {
                            AggregationData aggregationData2 = new RMSAggregationData(true);
                            aggregationData2.AddValue(value);
                            _interHarmonicSubGroup3SecAggregation.Add(i, aggregationData2);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 10-minute inter-harmonic dictionaries. The set version holds RMSAggregationHarmonics per
        /// key; the subgroup version holds RMSAggregationData.
        /// </summary>
        protected Dictionary<int, AggregationData> _interHarmonicSubGroup10MinAggregation;
        protected Dictionary<int, AggregationData> _interHarmonic10MinAggregation;

        /// <summary>
        /// Adds the current inter-harmonic values to the 10-minute dictionaries. Each block chooses
        /// its keys differently: the set uses the signal's own keys, the group uses keys already in
        /// its dictionary, and the subgroup uses array positions.
        /// </summary>
        public void CalculateInterHarmonic10MinAggregation(bool DoInterHarmonic,
                                                           bool DoInterHarmonicGroup,
                                                           bool DoInterHarmonicSubGroup)
        {
            // Returns early when no flag is set.
            if (!DoInterHarmonic &&
                !DoInterHarmonicGroup &&
                !DoInterHarmonicSubGroup)
            {
                return;
            }

            if (DoInterHarmonic)
            {
                Dictionary<int, SignalInterHarmonic> interHarmonicKeyAndvalues = ((SignalClassABase)_currentData).InterHarmonicKeyAndValuesAll;
                // Keys come from the signal itself, so any inter-harmonic key present in this
                // cycle gets or extends an entry, with no cap at 50.
                foreach (int key in interHarmonicKeyAndvalues.Keys)
                {
                    // NaN is the value kept if the lookup finds nothing. Otherwise the amplitude
                    // after the nominal check is used, and unlike the 3-second paths a result of 0
                    // is still added.
                    double value = double.NaN;
                    SignalInterHarmonic interHarmonic;
                    if (interHarmonicKeyAndvalues.TryGetValue(key, out interHarmonic))
                    {
                        value = interHarmonic.Amplitude;
                        value = CheckPercentageFromNominal(value, _currentMinimumNominalPercentage);
                    }
                    AggregationData aggregationData;
                    if (_interHarmonic10MinAggregation.TryGetValue(key, out aggregationData))
                    {
                        aggregationData.AddValue(value);
                    }
                    else
                    {
                        // A new key gets an RMSAggregationHarmonics accumulator, seeded with this
                        // value.
                        AggregationData aggregationData2 = new RMSAggregationHarmonics();
                        aggregationData2.AddValue(value);
                        _interHarmonic10MinAggregation.Add(key, aggregationData2);
                    }
                }
            }

            if (DoInterHarmonicGroup)
            {
                double[] interHarmonicGroup = ((SignalClassABase)_currentData).InterHarmonicGroupeAll;
                // The keys come from _interHarmonicGroup10MinAggregation itself, so only orders
                // already in that dictionary receive a value. Keys of 0 or below are skipped, and
                // a key above 50 receives 0.
                foreach (int key in _interHarmonicGroup10MinAggregation.Keys)
                {
                    double value = 0;
                    if (key > 0)
                    {
                        if (key <= 50)
                        {
                            // Key k reads element k - 1; for example, key 3 reads element 2. The
                            // value is then passed through the nominal check, and a zero result is
                            // still added here.
                            value = interHarmonicGroup[key - 1];
                            value = CheckPercentageFromNominal(value, _currentMinimumNominalPercentage);
                        }
                        AggregationData aggregationData;
                        if (_interHarmonicGroup10MinAggregation.TryGetValue(key, out aggregationData))
                        {
                            aggregationData.AddValue(value);
                        }
                        else
                        {
                            AggregationData aggregationData2 = new RMSAggregationData(true);
                            aggregationData2.AddValue(value);
                            _interHarmonicGroup10MinAggregation.Add(key, aggregationData2);
                        }
                    }
                }
            }

            if (DoInterHarmonicSubGroup)
            {
                // The subgroup uses array positions: element i becomes key i + 1, for keys up to
                // 50.
                double[] interHarmonicSubGroup = ((SignalClassABase)_currentData).InterHarmonicSubGroupeAll;
                for (int i = 0; i < interHarmonicSubGroup.Length; i++)
                {
                    double value = 0;
                    int key = i + 1;
                    // Example with Length 40: keys 1 to 40 are all updated on each call. Zero
                    // values are added too, unlike the 3-second subgroup path, so every order
                    // present gets an entry on its first call.
                    if (key <= 50)
                    {
                        value = interHarmonicSubGroup[key - 1];
                        value = CheckPercentageFromNominal(value, _currentMinimumNominalPercentage);
                        AggregationData aggregationData;
                        if (_interHarmonicSubGroup10MinAggregation.TryGetValue(key, out aggregationData))
                        {
                            aggregationData.AddValue(value);
                        }
                        else
                        {
                            AggregationData aggregationData2 = new RMSAggregationData(true);
                            aggregationData2.AddValue(value);
                            _interHarmonicSubGroup10MinAggregation.Add(key, aggregationData2);
                        }
                    }                    
                }
            }

        }
        #endregion

        #region Frequency 10sec Avg
        /// <summary>
        /// Running average of frequency over the current 10-second window. _tenSecCounter counts
        /// its samples.
        /// </summary>
        protected AggregationData _frequency10SecAvg;

        /// <summary>
        /// Adds the current cycle's frequency only if the whole cycle lies inside the 10-second
        /// sync window. A cycle that overlaps either boundary is left out and is not counted.
        /// </summary>
        private void CalculateFrequency10SecAvg()
        {
            // Uses an as-cast, so _currentData must be a SignalCycleFrequency for the property
            // reads below to succeed.
            SignalCycleFrequency signalCycleFrequency = _currentData as SignalCycleFrequency;
            // Both bounds are inclusive. For example, a cycle whose start equals
            // _tenSecSyncTimeStart and whose end equals _tenSecSyncTimeEnd is accepted.
            if (signalCycleFrequency.StartTime >= _tenSecSyncTimeStart &&
                signalCycleFrequency.EndTime <= _tenSecSyncTimeEnd)
            {
                _frequency10SecAvg.AddValue(signalCycleFrequency.FrequencyValue);
                _tenSecCounter++;
            }
        }
        #endregion


        #endregion

    }
}
