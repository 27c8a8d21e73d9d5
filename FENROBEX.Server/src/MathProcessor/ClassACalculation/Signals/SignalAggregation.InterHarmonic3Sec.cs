using System;
using System.Collections.Generic;
using System.Linq;

using FENROBEX.Server.MathProcessor.ClassACalculation.Aggregation;
using FENROBEX.Data.Measurements.Enums;

namespace FENROBEX.Server.MathProcessor.ClassACalculation.Signals
{
    public partial class SignalAggregation
    {
        #region Harmonic Data
        #region Harmonic SubGroup10MinAggregation


        /// <summary>
        /// Registers one harmonic number for 10-minute subgroup RMS percentage output. A number
        /// already present keeps its calculated-data object, which is only cleared. A new number
        /// gets a fresh object. The per-harmonic aggregator is shared with
        /// InitializeCalculatedDataSubGroupAllHRMSPercentage10MinAggregation, which may already
        /// have created it.
        /// </summary>
        public void InitializeCalculatedDataSubGroupHRMSPercentage10MinAggregation(int harmonicNumber, QuantityEnum quantity, int numberOfGroups, AvgCalculationType svgType)
        {
            // A null dictionary marks the one-time creation. Without this check, each call would replace the
            // dictionaries and drop the harmonics registered earlier.
            if (_calculatedDataSubGroupHRMSPercentage10MinAggregation == null)
            {
                // Both flags are raised only on first creation; later calls leave them as they
                // are.
                _isHarmonicSubGroupRMSPercentage10MinAggregationNeeded = true;
                _isSummUpHarmonicSubGroupRMSPercentage10MinAggregation = true;

                // The aggregator dictionary is created only when missing, because the All setup
                // may already have built and filled it; recreating it here would drop those
                // entries.
                if (_harmonicSubGroupRMSPercentage10MinAggregation == null)
                {
                    _harmonicSubGroupRMSPercentage10MinAggregation = new Dictionary<int, AggregationData>();
                }
                _calculatedDataSubGroupHRMSPercentage10MinAggregation = new Dictionary<int, CalculatedDataAggregationHarmonic>();
            }

            // Re-initializing an existing harmonic keeps the same calculated-data object and only
            // clears its content.
            if (_calculatedDataSubGroupHRMSPercentage10MinAggregation.ContainsKey(harmonicNumber))
            {
                _calculatedDataSubGroupHRMSPercentage10MinAggregation[harmonicNumber].Clear();
            }
            else
            {
                // new AggegationData for Harmonic Calulator
                AggregationData aggegationData = new RMSAggregationData(true);
                CalculatedDataAggregationHarmonic calculatedDataAggregationHarmonic = new CalculatedDataAggregationHarmonic(
                    numberOfGroups, svgType);


                // The aggregator may already exist for this key, for example for keys 2 to 50
                // after the All setup, so it is added only when missing; an unconditional
                // Dictionary.Add would throw on the duplicate key.
                if (_harmonicSubGroupRMSPercentage10MinAggregation.ContainsKey(harmonicNumber) == false)
                {
                    _harmonicSubGroupRMSPercentage10MinAggregation.Add(harmonicNumber, aggegationData);
                }
                _calculatedDataSubGroupHRMSPercentage10MinAggregation.Add(harmonicNumber, calculatedDataAggregationHarmonic);
            }

            // Both the new and the cleared entry get the quantity and the 10-minute window bounds
            // that are current at setup time.
            _calculatedDataSubGroupHRMSPercentage10MinAggregation[harmonicNumber].AddQuantity(quantity);
            _calculatedDataSubGroupHRMSPercentage10MinAggregation[harmonicNumber].StartTimeInterval = _tenMinStartTimeInterval;
            _calculatedDataSubGroupHRMSPercentage10MinAggregation[harmonicNumber].EndTimeInterval = _tenMinEndTimeInterval;
            _calculatedDataSubGroupHRMSPercentage10MinAggregation[harmonicNumber].StartTimeList = _tenMinStartTimeList;
            _calculatedDataSubGroupHRMSPercentage10MinAggregation[harmonicNumber].EndTimeList = _tenMinEndTimeList;
        }

        /// <summary>
        /// Closes out one harmonic's 10-minute window. With a full window and suppress mode off, it
        /// sets the status, aggregates over _tenMinCounter and passes the raw value to SummUp with
        /// close set to true, so doCloseCalculatedData is ignored on this path. No
        /// CheckPercentageFromNominal step is applied here, unlike the other SummUp methods here.
        /// </summary>
        public void SummUpHarmonicSubGroupRMSPercentage10MinAggregation(int harmonicNumber , bool doCloseCalculatedData)
        {
            if (_isTenMinFull)
            {
                // In suppress mode the window produces no output, but the aggregator is still
                // cleared below so the next window starts empty.
                if (_isSuppressMode == false)
                {
                    _calculatedDataSubGroupHRMSPercentage10MinAggregation[harmonicNumber].Status = _tenMinStatus;
                    _harmonicSubGroupRMSPercentage10MinAggregation[harmonicNumber].Aggregate(_tenMinCounter);
                    double aggregationValue = _harmonicSubGroupRMSPercentage10MinAggregation[harmonicNumber].AggregationValue;
                    _calculatedDataSubGroupHRMSPercentage10MinAggregation[harmonicNumber].SummUp(
                        aggregationValue, _tenMinDurationInSec, true, 0);
                }
                // The clear comes after the value was read and summed; clearing earlier would lose
                // the window's result.
                _harmonicSubGroupRMSPercentage10MinAggregation[harmonicNumber].Clear();
            }
            else if (doCloseCalculatedData)
            {
                // When the window is not full, nothing is added and the calculated data is only
                // closed on request.
                _calculatedDataSubGroupHRMSPercentage10MinAggregation[harmonicNumber].CloseCalculatedData();
            }

        }

        #endregion Harmonic SubGroup10MinAggregation

        #region Harmonic Main sub All 10min

        /// <summary>
        /// Sets up one calculated-data object covering the 10-minute subgroup RMS percentage of
        /// harmonics 2 to 50. First-time setup creates or reuses the shared aggregator dictionary,
        /// fills the missing keys and registers the summing method as a delegate. Later calls only
        /// reset the object and restamp its quantity and time bounds.
        /// </summary>
        public void InitializeCalculatedDataSubGroupAllHRMSPercentage10MinAggregation( QuantityEnum quantity, int numberOfGroups, AvgCalculationType avgType)
        {
            if (_calculatedDataHarmonicSubGroupAllRMSPercentage10MinAggregation == null)
            {
                // Only the need flag is set here;
                // _isSummUpHarmonicSubGroupRMSPercentage10MinAggregation is left untouched, and
                // the summing method is registered as a delegate below.
                _isHarmonicSubGroupRMSPercentage10MinAggregationNeeded = true;
                
                if (_harmonicSubGroupRMSPercentage10MinAggregation == null)
                {
                    _harmonicSubGroupRMSPercentage10MinAggregation = new Dictionary<int, AggregationData>();
                }
                // The object is built with 50 slots, matching the highest key filled below.
                _calculatedDataHarmonicSubGroupAllRMSPercentage10MinAggregation = new CalculatedDataAggregationAllHarmonic(50, numberOfGroups, avgType);

                // loopIndex runs from 1 to 49 and each key is loopIndex + 1, so keys 2 through 50
                // are added, 49 in all. Key 1 is not created here, and keys already added by the
                // single-harmonic setup are kept.
                for (int loopIndex = 1; loopIndex < 50; loopIndex++)
                {
                    if (_harmonicSubGroupRMSPercentage10MinAggregation.ContainsKey(loopIndex + 1) == false)
                    {
                        AggregationData aggegationData = new RMSAggregationData(true);
                        _harmonicSubGroupRMSPercentage10MinAggregation.Add(loopIndex + 1, aggegationData);
                    }

                }

                // The delegate is added only inside the first-creation branch, so repeated
                // initialization does not register the summing method twice.
                delegate_SummUpAggregationParameters delegate_SummUpAggregationParameters = new delegate_SummUpAggregationParameters(SummUpHarmonicSubGroupAllRMSPercentage10MinAggregation);
                _aggregationDelegetas.Add(delegate_SummUpAggregationParameters);
            }

            // This clear is unconditional, whereas the 3-second All setups clear only when
            // IsResetValuesNeeded is set.
            _calculatedDataHarmonicSubGroupAllRMSPercentage10MinAggregation.Clear();

            _calculatedDataHarmonicSubGroupAllRMSPercentage10MinAggregation.AddQuantity(quantity);
            _calculatedDataHarmonicSubGroupAllRMSPercentage10MinAggregation.StartTimeInterval = _tenMinStartTimeInterval;
            _calculatedDataHarmonicSubGroupAllRMSPercentage10MinAggregation.EndTimeInterval = _tenMinEndTimeInterval;
            _calculatedDataHarmonicSubGroupAllRMSPercentage10MinAggregation.StartTimeList = _tenMinStartTimeList;
            _calculatedDataHarmonicSubGroupAllRMSPercentage10MinAggregation.EndTimeList = _tenMinEndTimeList;
        }

        /// <summary>
        /// Aggregates every entry of the shared 10-minute aggregator dictionary into the All object
        /// once the window is full. It walks the whole dictionary, so any key registered by the
        /// single-harmonic setup is included along with 2 to 50. The single-harmonic summing calls
        /// Aggregate and Clear on the same objects, so the order of the two calls within a window
        /// matters.
        /// </summary>
        public void SummUpHarmonicSubGroupAllRMSPercentage10MinAggregation( bool doCloseCalculatedData)
        {
            // Records whether the All object was already closed in this call, so the close request
            // at the end does not close it a second time.
            bool isSummUpHarmonicSubGroupRMSPercentage10M = false;
            if (_isTenMinFull)
            {
                if (_isSuppressMode == false)
                {
                    _calculatedDataHarmonicSubGroupAllRMSPercentage10MinAggregation.Status = _tenMinStatus;
                    // Per entry the order is aggregate, read, clear: the value is captured before
                    // Clear resets the aggregator for the next window.
                    foreach (KeyValuePair<int, AggregationData> keyValuePair in _harmonicSubGroupRMSPercentage10MinAggregation)
                    {
                        keyValuePair.Value.Aggregate(_tenMinCounter);
                        double value = keyValuePair.Value.AggregationValue;
                        keyValuePair.Value.Clear();
                        // Unlike the single-harmonic 10-minute path, the value goes through
                        // CheckPercentageFromNominal with _currentMinimumNominalPercentage before
                        // it is summed under its harmonic key.
                        value = CheckPercentageFromNominal(value, _currentMinimumNominalPercentage);
                        _calculatedDataHarmonicSubGroupAllRMSPercentage10MinAggregation.SummUp(keyValuePair.Key, value, _tenMinDurationInSec);
                    }
                    // Duration is added once per window, after the loop, not once per harmonic.
                    _calculatedDataHarmonicSubGroupAllRMSPercentage10MinAggregation.AddDuration(_tenMinDurationInSec);
                    // A summed window always closes the calculated data, whatever
                    // doCloseCalculatedData says.
                    _calculatedDataHarmonicSubGroupAllRMSPercentage10MinAggregation.CloseCalculatedData();
                    isSummUpHarmonicSubGroupRMSPercentage10M = true;
                }
                else
                {
                    // In suppress mode all aggregators are emptied without output. The flag stays
                    // false, so a requested close still happens below.
                    foreach (AggregationData aggregationData in _harmonicSubGroupRMSPercentage10MinAggregation.Values)
                    {
                        aggregationData.Clear();
                    }
                }       

            }

            // Closes on request only when nothing was summed, meaning the window was not full or
            // was suppressed.
            if (doCloseCalculatedData && (isSummUpHarmonicSubGroupRMSPercentage10M==false))
            {
                _calculatedDataHarmonicSubGroupAllRMSPercentage10MinAggregation.CloseCalculatedData();
            }
        }

        #endregion Harmonic Main sub All 10min

        #endregion Harmonic Data

        #region InterHarmonic


        #region InterHarmonic 3sec

        /// <summary>
        /// Registers one interharmonic number for 3-second output, backed by a single
        /// RMSAggregationHarmonics object that covers all numbers. Its dictionary is created only
        /// while _isInterHarmonic3SecAggregationNeeded is still false.
        /// InitializeCalculatedDataInterHarmonicAll3SecAggregation also sets that flag, so this
        /// dictionary is created only if this setup runs before the All setup.
        /// </summary>
        public void InitializeCalculatedDataInterHarmonic3SecAggregation(int interNumber, QuantityEnum quantity, int numberOfGroups, AvgCalculationType avgType)
        {
            if (_isInterHarmonic3SecAggregationNeeded == false)
            {
                _isInterHarmonic3SecAggregationNeeded = true;
                _isSummUpInterHarmonic3SecAggregation = true;

                // First-time setup discards any pending start-of-10-minute snapshot along with the
                // previous aggregator instance.
                _interHarmonic3SecAggregation = new RMSAggregationHarmonics();
                _interHarmonic3SecAggregation10MinStart = null;
                _calculatedDataInterHarmonic3SecAggregation = new Dictionary<int, CalculatedDataAggregationHarmonic>();
            }

            // An already registered number keeps its object, which is cleared. A new number gets a
            // calculated-data object built with the requested group count and averaging type.
            if (_calculatedDataInterHarmonic3SecAggregation.ContainsKey(interNumber))
            {
                _calculatedDataInterHarmonic3SecAggregation[interNumber].Clear();
            }
            else
            {
                CalculatedDataAggregationHarmonic calculatedDataAggregationHarmonic = new CalculatedDataAggregationHarmonic(
                    numberOfGroups, avgType);

                _calculatedDataInterHarmonic3SecAggregation.Add(interNumber, calculatedDataAggregationHarmonic);
            }

            // The entry takes the 3-second window bounds that are current at setup time.
            _calculatedDataInterHarmonic3SecAggregation[interNumber].AddQuantity(quantity);
            _calculatedDataInterHarmonic3SecAggregation[interNumber].StartTimeInterval = _threeSecondsStartTimeInterval;
            _calculatedDataInterHarmonic3SecAggregation[interNumber].EndTimeInterval = _threeSecondsEndTimeInterval;
            _calculatedDataInterHarmonic3SecAggregation[interNumber].StartTimeList = _treeSecondsStartTimeList;
            _calculatedDataInterHarmonic3SecAggregation[interNumber].EndTimeList = _threeSecondsEndTimeList;

        }

        /// <summary>
        /// Produces the 3-second value of one interharmonic number. It aggregates the shared
        /// RMSAggregationHarmonics over _threeSecondsCounter and picks this number's value. It then
        /// reseeds or clears that same aggregator, which is shared by all interharmonic numbers
        /// rather than kept per number.
        /// </summary>
        public void SummUpInterHarmonic3SecAggregation(int InterNumber, bool doCloseCalculatedData)
        {
            if (_isThreeSecondsFull)
            {
                _calculatedDataInterHarmonic3SecAggregation[InterNumber].Status = _threeSecondsStatus;
                _interHarmonic3SecAggregation.Aggregate(_threeSecondsCounter);

                Dictionary<int, double> aggregationValueHarmonics = _interHarmonic3SecAggregation.AggregationValueHarmonics;

                // Dictionary.TryGetValue sets the out value to 0 when the key is missing, so a
                // number with no aggregated value yields 0 rather than this NaN.
                double aggregationValue = Double.NaN;

                aggregationValueHarmonics.TryGetValue(InterNumber, out aggregationValue);

                // The value was taken before this step, so the reseed or clear only affects the
                // next window. A stored snapshot is applied once through UpdateNewData and then
                // dropped.
                if (_interHarmonic3SecAggregation10MinStart != null)
                {
                    _interHarmonic3SecAggregation.UpdateNewData(_interHarmonic3SecAggregation10MinStart);
                    _interHarmonic3SecAggregation10MinStart = null;
                }
                else if (_threeSecondsCounterSyncToTenMin == 0)
                {
                    // Without a snapshot, the aggregator is cleared only when
                    // _threeSecondsCounterSyncToTenMin is 0; for any other value it is left
                    // unchanged.
                    _interHarmonic3SecAggregation.Clear();
                }

                // The raw aggregated value is replaced by the result of CheckPercentageFromNominal
                // with _currentMinimumNominalPercentage before summing.
                aggregationValue = CheckPercentageFromNominal(aggregationValue, _currentMinimumNominalPercentage);

                // doCloseCalculatedData is passed through, so the close decision rests with the
                // caller, unlike the 10-minute single-harmonic path.
                _calculatedDataInterHarmonic3SecAggregation[InterNumber].SummUp(aggregationValue, _threeSecondsDurationInSeconds, doCloseCalculatedData, 0);
            }
            else if (doCloseCalculatedData)
            {
                // A window that is not full adds nothing; the data is only closed on request.
                _calculatedDataInterHarmonic3SecAggregation[InterNumber].CloseCalculatedData();
            }

        }

        #endregion InterHarmonic 3sec

        #region InterHarmonic All 3sec

        /// <summary>
        /// Sets up one 50-slot calculated-data object for all interharmonic numbers at 3 seconds.
        /// First-time setup replaces _interHarmonic3SecAggregation with a new instance, which
        /// discards whatever the earlier instance held. It also clears any pending snapshot and
        /// registers SummUpInterHarmonicAll3SecAggregation as a delegate.
        /// </summary>
        public void InitializeCalculatedDataInterHarmonicAll3SecAggregation(QuantityEnum quantity, int numberOfGroups, AvgCalculationType AvgType)
        {
            if (_calculatedDataInterHarmonicAll3SecAggregation == null)
            {
                _isInterHarmonic3SecAggregationNeeded = true;
                _interHarmonic3SecAggregation = new RMSAggregationHarmonics();
                _interHarmonic3SecAggregation10MinStart = null;
                _calculatedDataInterHarmonicAll3SecAggregation = new CalculatedDataAggregationAllHarmonic(
                    50, numberOfGroups, AvgType);

                delegate_SummUpAggregationParameters delegate_SummUpAggregationParameters = new delegate_SummUpAggregationParameters(SummUpInterHarmonicAll3SecAggregation);
                _aggregationDelegetas.Add(delegate_SummUpAggregationParameters);
            }

            // On repeated setup the object is cleared only when IsResetValuesNeeded is true;
            // otherwise its content is kept while the quantity and time bounds are restamped.
            if (IsResetValuesNeeded)
            {
                _calculatedDataInterHarmonicAll3SecAggregation.Clear();
            }

            _calculatedDataInterHarmonicAll3SecAggregation.AddQuantity(quantity);
            _calculatedDataInterHarmonicAll3SecAggregation.StartTimeInterval = _threeSecondsStartTimeInterval;
            _calculatedDataInterHarmonicAll3SecAggregation.EndTimeInterval = _threeSecondsEndTimeInterval;
            _calculatedDataInterHarmonicAll3SecAggregation.StartTimeList = _treeSecondsStartTimeList;
            _calculatedDataInterHarmonicAll3SecAggregation.EndTimeList = _threeSecondsEndTimeList;


        }

        /// <summary>
        /// Adds one full 3-second window to the All object for each interharmonic number found in
        /// the shared aggregator's value map. The map is fetched right after Aggregate and before
        /// the reseed-or-clear step.
        /// </summary>
        public void SummUpInterHarmonicAll3SecAggregation(bool doCloseCalculatedData)
        {
            if (_isThreeSecondsFull)
            {
                _calculatedDataInterHarmonicAll3SecAggregation.Status = _threeSecondsStatus;

                _interHarmonic3SecAggregation.Aggregate(_threeSecondsCounter);
                Dictionary<int, double> aggregationValueHarmonics = _interHarmonic3SecAggregation.AggregationValueHarmonics;

                if (_interHarmonic3SecAggregation10MinStart != null)
                {
                    _interHarmonic3SecAggregation.UpdateNewData(_interHarmonic3SecAggregation10MinStart);
                    _interHarmonic3SecAggregation10MinStart = null;
                }
                else if (_threeSecondsCounterSyncToTenMin == 0)
                {
                    _interHarmonic3SecAggregation.Clear();
                }

                // Each number present in the map is passed through CheckPercentageFromNominal and
                // summed under its own key; numbers absent from the map add nothing.
                foreach (KeyValuePair<int, double> keyValuePair in aggregationValueHarmonics)
                {
                    int harmonicNumber = keyValuePair.Key;
                    double aggregationValue = keyValuePair.Value;

                    aggregationValue = CheckPercentageFromNominal(aggregationValue, _currentMinimumNominalPercentage);

                    _calculatedDataInterHarmonicAll3SecAggregation.SummUp(harmonicNumber, aggregationValue, _threeSecondsDurationInSeconds);
                }
                // Duration is added once per full window, after all numbers.
                _calculatedDataInterHarmonicAll3SecAggregation.AddDuration(_threeSecondsDurationInSeconds);
            }

            // Unlike the single-number methods, this honours the close request after a full window
            // was summed as well as when the window was not full.
            if (doCloseCalculatedData)
            {
                _calculatedDataInterHarmonicAll3SecAggregation.CloseCalculatedData();
            }
        }

        #endregion InterHarmonic All 3sec

        #region InterHarmonic Group3SecAggregation

        /// <summary>
        /// Registers one interharmonic group number with its own RMSAggregationData aggregator, a
        /// calculated-data object and an optional snapshot slot. First-time setup is keyed on
        /// _isInterHarmonicGroupRMS3SecAggregationNeeded, which the group All setup also sets. The
        /// calculated-data dictionary is therefore created here only if this method runs first.
        /// </summary>
        public void InitializeCalculatedDataInterHarmonicGroup3SecAggregation(int InterHarmonicNumber, QuantityEnum quantity, int numberOfGroups, AvgCalculationType AvgType)
        {

            if (_isInterHarmonicGroupRMS3SecAggregationNeeded == false)
            {
                _isInterHarmonicGroupRMS3SecAggregationNeeded = true;
                _isSummUpInterHarmonicGroupRMS3SecAggregation = true;
                _interHarmonicGroup3SecAggregation = new Dictionary<int, AggregationData>();
                _interHarmonicGroup3SecAggregation10MinStart = new Dictionary<int, AggregationData>();
                _calculatedDataInterHarmonicGroupRMS3SecAggregation = new Dictionary<int, CalculatedDataAggregationHarmonic>();
            }

            if (_calculatedDataInterHarmonicGroupRMS3SecAggregation.ContainsKey(InterHarmonicNumber))
            {
                _calculatedDataInterHarmonicGroupRMS3SecAggregation[InterHarmonicNumber].Clear();

                // Re-registering a number drops any pending snapshot for it, so the next full
                // window does not reseed the aggregator from that snapshot.
                if (_interHarmonicGroup3SecAggregation10MinStart.ContainsKey(InterHarmonicNumber))
                {
                    _interHarmonicGroup3SecAggregation10MinStart.Remove(InterHarmonicNumber);
                }

            }
            else
            {
                // new AggegationData for Harmonic Calulator
                AggregationData aggegationData = new RMSAggregationData(true);
                CalculatedDataAggregationHarmonic calculatedDataAggregationHarmonic = new CalculatedDataAggregationHarmonic(
                    numberOfGroups, AvgType);

                // Add throws if the key already exists. Among the methods here, only this branch
                // adds aggregator keys, and it always adds them together with the calculated-data
                // key.
                _interHarmonicGroup3SecAggregation.Add(InterHarmonicNumber, aggegationData);
                _calculatedDataInterHarmonicGroupRMS3SecAggregation.Add(InterHarmonicNumber, calculatedDataAggregationHarmonic);
            }
            _calculatedDataInterHarmonicGroupRMS3SecAggregation[InterHarmonicNumber].AddQuantity(quantity);
            _calculatedDataInterHarmonicGroupRMS3SecAggregation[InterHarmonicNumber].StartTimeInterval = _threeSecondsStartTimeInterval;
            _calculatedDataInterHarmonicGroupRMS3SecAggregation[InterHarmonicNumber].EndTimeInterval = _threeSecondsEndTimeInterval;
            _calculatedDataInterHarmonicGroupRMS3SecAggregation[InterHarmonicNumber].StartTimeList = _treeSecondsStartTimeList;
            _calculatedDataInterHarmonicGroupRMS3SecAggregation[InterHarmonicNumber].EndTimeList = _threeSecondsEndTimeList;
        }

        /// <summary>
        /// Produces the 3-second value of one group number from that number's own aggregator. The
        /// value is read before the snapshot reseed or clear, so those only shape the next window.
        /// The result goes through CheckPercentageFromNominal and is summed with
        /// doCloseCalculatedData passed through.
        /// </summary>
        public void SummUpInterHarmonicGroup3SecAggregation(int InterHarmonicNumber , bool doCloseCalculatedData)
        {
            if (_isThreeSecondsFull)
            {
                _calculatedDataInterHarmonicGroupRMS3SecAggregation[InterHarmonicNumber].Status = _threeSecondsStatus;
                _interHarmonicGroup3SecAggregation[InterHarmonicNumber].Aggregate(_threeSecondsCounter);
                double aggregationValue = _interHarmonicGroup3SecAggregation[InterHarmonicNumber].AggregationValue;

                // The snapshot is one-shot and is removed after UpdateNewData.
                // SummUpInterHarmonicGroupAll3SecAggregation consumes the same snapshots, so
                // whichever of the two runs first in a tick applies it.
                if (_interHarmonicGroup3SecAggregation10MinStart.ContainsKey(InterHarmonicNumber) == true)
                {
                    _interHarmonicGroup3SecAggregation[InterHarmonicNumber].UpdateNewData(_interHarmonicGroup3SecAggregation10MinStart[InterHarmonicNumber]);
                    _interHarmonicGroup3SecAggregation10MinStart.Remove(InterHarmonicNumber);
                }
                else if (_threeSecondsCounterSyncToTenMin == 0)
                {
                    // With no snapshot and _threeSecondsCounterSyncToTenMin at 0, the aggregator
                    // restarts empty; otherwise it keeps its state.
                    _interHarmonicGroup3SecAggregation[InterHarmonicNumber].Clear();
                }

                aggregationValue = CheckPercentageFromNominal(aggregationValue, _currentMinimumNominalPercentage);
                _calculatedDataInterHarmonicGroupRMS3SecAggregation[InterHarmonicNumber].SummUp(aggregationValue, _threeSecondsDurationInSeconds, doCloseCalculatedData, 0);    
            }
            else if (doCloseCalculatedData)
            {
                // A window that is not full only closes the data on request.
                _calculatedDataInterHarmonicGroupRMS3SecAggregation[InterHarmonicNumber].CloseCalculatedData();
            }
        
        }

        #endregion InterHarmonic Group3SecAggregation

        #region InterHarmonic Group All 3sec

        /// <summary>
        /// Sets up one 50-slot calculated-data object for all group numbers. The aggregator and
        /// snapshot dictionaries are created only if missing, so numbers registered earlier by the
        /// single-group setup stay in place. SummUpInterHarmonicGroupAll3SecAggregation is
        /// registered as a delegate on first creation.
        /// </summary>
        public void InitializeCalculatedDataInterHarmonicGroupAll3SecAggregation( QuantityEnum quantity, int numberOfGroups, AvgCalculationType AvgType)
        {
            if (_calculatedDataInterHarmonicGroupAllRMS3SecAggregation == null)
            {
                _isInterHarmonicGroupRMS3SecAggregationNeeded = true;
                _calculatedDataInterHarmonicGroupAllRMS3SecAggregation = new CalculatedDataAggregationAllHarmonic(50, numberOfGroups, AvgType);

                if (_interHarmonicGroup3SecAggregation == null)
                {
                    _interHarmonicGroup3SecAggregation = new Dictionary<int, AggregationData>();
                }

                if (_interHarmonicGroup3SecAggregation10MinStart == null)
                {
                    _interHarmonicGroup3SecAggregation10MinStart = new Dictionary<int, AggregationData>();
                }

                delegate_SummUpAggregationParameters delegate_SummUpAggregationParameters = new delegate_SummUpAggregationParameters(SummUpInterHarmonicGroupAll3SecAggregation);
                _aggregationDelegetas.Add(delegate_SummUpAggregationParameters);
            }

            // Clearing on repeated setup depends on IsResetValuesNeeded, as in the other 3-second
            // All setups.
            if (IsResetValuesNeeded)
            {
                _calculatedDataInterHarmonicGroupAllRMS3SecAggregation.Clear();
            }

            _calculatedDataInterHarmonicGroupAllRMS3SecAggregation.AddQuantity(quantity);
            _calculatedDataInterHarmonicGroupAllRMS3SecAggregation.StartTimeInterval = _threeSecondsStartTimeInterval;
            _calculatedDataInterHarmonicGroupAllRMS3SecAggregation.EndTimeInterval = _threeSecondsEndTimeInterval;
            _calculatedDataInterHarmonicGroupAllRMS3SecAggregation.StartTimeList = _treeSecondsStartTimeList;
            _calculatedDataInterHarmonicGroupAllRMS3SecAggregation.EndTimeList = _threeSecondsEndTimeList;

        }

        /// <summary>
        /// Aggregates every group number that has an aggregator into the All object for a full
        /// window. The group All setup adds no aggregators itself. With no number registered
        /// through the single-group setup, a full window adds only its duration.
        /// </summary>
        public void SummUpInterHarmonicGroupAll3SecAggregation(bool doCloseCalculatedData)
        {
            if (_isThreeSecondsFull)
            {
                _calculatedDataInterHarmonicGroupAllRMS3SecAggregation.Status = _threeSecondsStatus;
                foreach (KeyValuePair<int, AggregationData> keyValuePair in _interHarmonicGroup3SecAggregation)
                {
                    // The value is captured right after Aggregate, before the snapshot reseed or
                    // clear changes the aggregator.
                    keyValuePair.Value.Aggregate(_threeSecondsCounter);
                    double aggregationValue = keyValuePair.Value.AggregationValue;
                    AggregationData _interHarmonicGroup3SecAggregation10MinStart_OneValueHarmonic;

                    // Removing from the snapshot dictionary inside the loop is allowed because the
                    // collection being enumerated is _interHarmonicGroup3SecAggregation, which is
                    // only read here.
                    if (_interHarmonicGroup3SecAggregation10MinStart.TryGetValue(keyValuePair.Key, out _interHarmonicGroup3SecAggregation10MinStart_OneValueHarmonic))
                    {
                        _interHarmonicGroup3SecAggregation[keyValuePair.Key].UpdateNewData(_interHarmonicGroup3SecAggregation10MinStart_OneValueHarmonic);
                        _interHarmonicGroup3SecAggregation10MinStart.Remove(keyValuePair.Key);
                    }
                    else if (_threeSecondsCounterSyncToTenMin == 0)
                    {
                        keyValuePair.Value.Clear();
                    }
                    // Every number is passed through CheckPercentageFromNominal and summed under
                    // its own key.
                    aggregationValue = CheckPercentageFromNominal(aggregationValue, _currentMinimumNominalPercentage);
                    _calculatedDataInterHarmonicGroupAllRMS3SecAggregation.SummUp(keyValuePair.Key, aggregationValue, _threeSecondsDurationInSeconds);
                }
                // Duration is added once per full window, not once per number.
                _calculatedDataInterHarmonicGroupAllRMS3SecAggregation.AddDuration(_threeSecondsDurationInSeconds);
            }


            // The close request applies whether or not the window was full.
            if (doCloseCalculatedData)
            {
                _calculatedDataInterHarmonicGroupAllRMS3SecAggregation.CloseCalculatedData();
            }
            
        }

        #endregion InterHarmonic Group All 3sec

        #region InterHarmonicSubGroup 3secAggregation

        /// <summary>
        /// Registers an interharmonic subgroup number the same way the group setup does, using
        /// separate dictionaries keyed on _isInterHarmonicSubGroupRMS3SecAggregationNeeded.
        /// InitializeCalculatedDataInterHarmonicSubGroupAll3SecAggregation sets the same flag, so
        /// this method must run first for its calculated-data dictionary to exist.
        /// </summary>
        public void InitializeCalculatedDataInterHarmonicSubGroup3SecAggregation(int interHarmonicNumber, QuantityEnum quantity, int numberOfGroups, AvgCalculationType avgType)
        {
            if (_isInterHarmonicSubGroupRMS3SecAggregationNeeded == false)
            {
                _isInterHarmonicSubGroupRMS3SecAggregationNeeded = true;
                _isSummUpInterHarmonicSubGroupRMS3SecAggregation = true;
                _interHarmonicSubGroup3SecAggregation = new Dictionary<int, AggregationData>();
                _interHarmonicSubGroup3SecAggregation10MinStart = new Dictionary<int, AggregationData>();
                _calculatedDataInterHarmonicSubGroupRMS3SecAggregation = new Dictionary<int, CalculatedDataAggregationHarmonic>();
            }

            if (_calculatedDataInterHarmonicSubGroupRMS3SecAggregation.ContainsKey(interHarmonicNumber))
            {
                _calculatedDataInterHarmonicSubGroupRMS3SecAggregation[interHarmonicNumber].Clear();
                // A pending snapshot for a re-registered number is discarded so it does not reseed
                // the aggregator at the next full window.
                if (_interHarmonicSubGroup3SecAggregation10MinStart.ContainsKey(interHarmonicNumber))
                {
                    _interHarmonicSubGroup3SecAggregation10MinStart.Remove(interHarmonicNumber);
                }

            }
            else
            {
                // new AggegationData for Harmonic Calulator
                AggregationData aggegationData = new RMSAggregationData(true);
                CalculatedDataAggregationHarmonic calculatedDataAggregationHarmonic = new CalculatedDataAggregationHarmonic(
                    numberOfGroups, avgType);

                _interHarmonicSubGroup3SecAggregation.Add(interHarmonicNumber, aggegationData);
                _calculatedDataInterHarmonicSubGroupRMS3SecAggregation.Add(interHarmonicNumber, calculatedDataAggregationHarmonic);
            }
            _calculatedDataInterHarmonicSubGroupRMS3SecAggregation[interHarmonicNumber].AddQuantity(quantity);
            _calculatedDataInterHarmonicSubGroupRMS3SecAggregation[interHarmonicNumber].StartTimeInterval = _threeSecondsStartTimeInterval;
            _calculatedDataInterHarmonicSubGroupRMS3SecAggregation[interHarmonicNumber].EndTimeInterval = _threeSecondsEndTimeInterval;
            _calculatedDataInterHarmonicSubGroupRMS3SecAggregation[interHarmonicNumber].StartTimeList = _treeSecondsStartTimeList;
            _calculatedDataInterHarmonicSubGroupRMS3SecAggregation[interHarmonicNumber].EndTimeList = _threeSecondsEndTimeList;
        }

        /// <summary>
        /// Aggregates one subgroup number over _threeSecondsCounter and reads its value. It then
        /// reseeds the aggregator from a one-shot snapshot, or clears it when
        /// _threeSecondsCounterSyncToTenMin is 0. Finally the value is scaled and summed with
        /// doCloseCalculatedData passed through.
        /// </summary>
        public void SummUpInterHarmonicSubGroup3SecAggregation(int interHarmonicNumber, bool doCloseCalculatedData)
        {
            if (_isThreeSecondsFull)
            {
                _calculatedDataInterHarmonicSubGroupRMS3SecAggregation[interHarmonicNumber].Status = _threeSecondsStatus;
                _interHarmonicSubGroup3SecAggregation[interHarmonicNumber].Aggregate(_threeSecondsCounter);
                double aggregationValue = _interHarmonicSubGroup3SecAggregation[interHarmonicNumber].AggregationValue;

                // For example, with a snapshot stored for number 3, the first full window
                // afterwards reseeds aggregator 3 and removes the entry. The window after that
                // falls back to the counter check.
                if (_interHarmonicSubGroup3SecAggregation10MinStart.ContainsKey(interHarmonicNumber) == true)
                {
                    _interHarmonicSubGroup3SecAggregation[interHarmonicNumber].UpdateNewData(_interHarmonicSubGroup3SecAggregation10MinStart[interHarmonicNumber]);
                    _interHarmonicSubGroup3SecAggregation10MinStart.Remove(interHarmonicNumber);
                }
                else if (_threeSecondsCounterSyncToTenMin == 0)
                {
                    _interHarmonicSubGroup3SecAggregation[interHarmonicNumber].Clear();
                }
                aggregationValue = CheckPercentageFromNominal(aggregationValue, _currentMinimumNominalPercentage);
                _calculatedDataInterHarmonicSubGroupRMS3SecAggregation[interHarmonicNumber].SummUp(aggregationValue, _threeSecondsDurationInSeconds, doCloseCalculatedData, 0);
            }
            else if (doCloseCalculatedData)
            {
                _calculatedDataInterHarmonicSubGroupRMS3SecAggregation[interHarmonicNumber].CloseCalculatedData();
            }
        }

        #endregion InterHarmonicSubGroup 3secAggregation

        #region InterHarmonic SubGroup All 3secAggregation

        /// <summary>
        /// Sets up the 50-slot All object for subgroup numbers. The shared dictionaries are created
        /// only if missing, and SummUpInterHarmonicSubGroupAll3SecAggregation is registered once as
        /// a delegate.
        /// </summary>
        public void InitializeCalculatedDataInterHarmonicSubGroupAll3SecAggregation( QuantityEnum quantity, int numberOfGroups, AvgCalculationType AvgType)
        {
            if (_calculatedDataInterHarmonicSubGroupAllRMS3SecAggregation == null)
            {
                _isInterHarmonicSubGroupRMS3SecAggregationNeeded = true;

                _calculatedDataInterHarmonicSubGroupAllRMS3SecAggregation = new CalculatedDataAggregationAllHarmonic(50, numberOfGroups, AvgType);

                if (_interHarmonicSubGroup3SecAggregation == null)
                {
                    _interHarmonicSubGroup3SecAggregation = new Dictionary<int, AggregationData>();
                
                }

                if (_interHarmonicSubGroup3SecAggregation10MinStart == null)
                {
                    _interHarmonicSubGroup3SecAggregation10MinStart = new Dictionary<int, AggregationData>();
                }

                delegate_SummUpAggregationParameters delegate_SummUpAggregationParameters = new delegate_SummUpAggregationParameters(SummUpInterHarmonicSubGroupAll3SecAggregation);
                _aggregationDelegetas.Add(delegate_SummUpAggregationParameters);
            }

            // Clearing on repeated setup depends on IsResetValuesNeeded; otherwise the object's
            // content is kept.
            if (IsResetValuesNeeded)
            {
                _calculatedDataInterHarmonicSubGroupAllRMS3SecAggregation.Clear();
            }

            _calculatedDataInterHarmonicSubGroupAllRMS3SecAggregation.AddQuantity(quantity);
            _calculatedDataInterHarmonicSubGroupAllRMS3SecAggregation.StartTimeInterval = _threeSecondsStartTimeInterval;
            _calculatedDataInterHarmonicSubGroupAllRMS3SecAggregation.EndTimeInterval = _threeSecondsEndTimeInterval;
            _calculatedDataInterHarmonicSubGroupAllRMS3SecAggregation.StartTimeList = _treeSecondsStartTimeList;
            _calculatedDataInterHarmonicSubGroupAllRMS3SecAggregation.EndTimeList = _threeSecondsEndTimeList;
        }

        /// <summary>
        /// For a full window, each subgroup aggregator is aggregated and read, then reseeded or
        /// cleared, and its value scaled and summed under its own key; the window duration is added
        /// once. This method shares aggregators and snapshots with
        /// SummUpInterHarmonicSubGroup3SecAggregation, so the call order between the two within a
        /// tick decides which one applies a pending snapshot.
        /// </summary>
        public void SummUpInterHarmonicSubGroupAll3SecAggregation(bool doCloseCalculatedData)
        {
            if (_isThreeSecondsFull)
            {
                _calculatedDataInterHarmonicSubGroupAllRMS3SecAggregation.Status = _threeSecondsStatus;
                foreach (KeyValuePair<int, AggregationData> keyValuePair in _interHarmonicSubGroup3SecAggregation)
                {
                    keyValuePair.Value.Aggregate(_threeSecondsCounter);
                    double aggregationValue = keyValuePair.Value.AggregationValue;
                    AggregationData _interHarmonicSubGroup3SecAggregation10MinStart_OneValueHarmonic;

                    // Removal targets the snapshot dictionary, not the one being enumerated, so
                    // the foreach stays valid.
                    if (_interHarmonicSubGroup3SecAggregation10MinStart.TryGetValue(keyValuePair.Key, out _interHarmonicSubGroup3SecAggregation10MinStart_OneValueHarmonic))
                    {
                        _interHarmonicSubGroup3SecAggregation[keyValuePair.Key].UpdateNewData(_interHarmonicSubGroup3SecAggregation10MinStart_OneValueHarmonic);
                        _interHarmonicSubGroup3SecAggregation10MinStart.Remove(keyValuePair.Key);
                    }
                    else if (_threeSecondsCounterSyncToTenMin == 0)
                    {
                        keyValuePair.Value.Clear();
                    }
                    aggregationValue = CheckPercentageFromNominal(aggregationValue, _currentMinimumNominalPercentage);
                    _calculatedDataInterHarmonicSubGroupAllRMS3SecAggregation.SummUp(keyValuePair.Key, aggregationValue, _threeSecondsDurationInSeconds);
                }
                _calculatedDataInterHarmonicSubGroupAllRMS3SecAggregation.AddDuration(_threeSecondsDurationInSeconds);
            }

            // The close request is honoured even after a full window was summed.
            if (doCloseCalculatedData)
            {
                _calculatedDataInterHarmonicSubGroupAllRMS3SecAggregation.CloseCalculatedData();
            }
        }


        #endregion InterHarmonic SubGroup All 3secAggregation


        #endregion InterHarmonic
    }
}
