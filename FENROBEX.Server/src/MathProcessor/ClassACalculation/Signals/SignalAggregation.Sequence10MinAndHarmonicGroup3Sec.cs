/*
 * Collects 10-minute values for negative-sequence, zero-sequence, unbalance and zero-unbalance
 * quantities, and 3-second values for harmonic groups, harmonic subgroups and harmonic-group
 * percentages. Each Initialize method builds its accumulator and result objects on the first call,
 * which is detected by a flag or a null result. It then resets the result and points it at the
 * class's shared interval start and end fields. The single-quantity and all-harmonic variants also
 * add their SummUp method to _aggregationDelegetas, while the per-harmonic SummUp methods take a
 * harmonic number and are not registered here. When _isTenMinFull or _isThreeSecondsFull is set, a
 * SummUp call aggregates over the interval counter, passes the value to its result with the
 * interval duration, and clears or reseeds the accumulator. Initialize must run before SummUp,
 * because SummUp uses the objects that Initialize creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Server.MathProcessor.ClassACalculation.Aggregation;
using FENROBEX.PowerQuality;
using FENROBEX.Data.Measurements.Enums;

namespace FENROBEX.Server.MathProcessor.ClassACalculation.Signals
{
    public partial class SignalAggregation
    {

        #region 10 Minute Aggregation / Summation methods
        /// <summary>
        /// On the first call this creates the accumulator and the result object, sets the needed
        /// flag and registers SummUpNegativeSequence10MinAggregation in _aggregationDelegetas.
        /// Every later call only resets the result and binds it again to the current 10-minute
        /// interval fields.
        /// </summary>
        public void InitializeCalculatedDataNegativeSequence10MinAggregation(QuantityEnum quantity, int numberOfGroups, AvgCalculationType AvgType)
        {
            // The flag stops the delegate from being added twice. Without it, each
            // re-initialisation would add another delegate, and the same 10-minute value would be
            // summed once per registration.
            if (!_isNegativeSequence10MinAggregationNeeded)
            {
                _negativeSequence10MinAggregation = new RMSAggregationData(false);
                _calculatedDataNegativeSequence10MinAggregation = new CalculatedDataAggregation(numberOfGroups, AvgType);
                _isNegativeSequence10MinAggregationNeeded = true;
                delegate_SummUpAggregationParameters holderForSummUpAggregationParameters =
                    new delegate_SummUpAggregationParameters(SummUpNegativeSequence10MinAggregation);
                _aggregationDelegetas.Add(holderForSummUpAggregationParameters);
            }

            // Clear runs before AddQuantity, so the quantity is added to a freshly cleared result
            // and no values from an earlier configuration remain.
            _calculatedDataNegativeSequence10MinAggregation.Clear();
            _calculatedDataNegativeSequence10MinAggregation.AddQuantity(quantity);
            // The result takes the class-level 10-minute interval bounds and time lists. Every
            // 10-minute quantity in this region is given the same fields.
            _calculatedDataNegativeSequence10MinAggregation.StartTimeInterval = _tenMinStartTimeInterval;
            _calculatedDataNegativeSequence10MinAggregation.EndTimeInterval = _tenMinEndTimeInterval;
            _calculatedDataNegativeSequence10MinAggregation.StartTimeList = _tenMinStartTimeList;
            _calculatedDataNegativeSequence10MinAggregation.EndTimeList = _tenMinEndTimeList;
        }

        /// <summary>
        /// Runs through the registered delegate. A full 10-minute window yields one aggregated
        /// value. Otherwise the only possible action is closing the result when
        /// doCloseCalculatedData is set.
        /// </summary>
        public void SummUpNegativeSequence10MinAggregation(Boolean doCloseCalculatedData)
        {
            // While the window is not full the accumulator is not touched, so it keeps gathering
            // samples for the current interval.
            if (_isTenMinFull)
            {
                //SRS-129 - Gap handling
                if (!_isSuppressMode)
                {
                    // The window status is copied before SummUp, so the value being summed carries
                    // the status of the interval it came from.
                    _calculatedDataNegativeSequence10MinAggregation.Status = _tenMinStatus; //SRS-Interuption
                    // Aggregate uses _tenMinCounter to turn the accumulated samples into a single
                    // value, which is then read from AggregationValue.
                    _negativeSequence10MinAggregation.Aggregate(_tenMinCounter);
                    double tmpNominalValue = _negativeSequence10MinAggregation.AggregationValue;
                    // The third argument is the literal true here. The 3-second methods below pass
                    // doCloseCalculatedData in that position instead.
                    _calculatedDataNegativeSequence10MinAggregation.SummUp(tmpNominalValue, _tenMinDurationInSec, true, 0);
                }

                // The clear happens outside the suppress check. In suppress mode no value is
                // summed, and the samples of that window are still discarded rather than carried
                // into the next window.
                _negativeSequence10MinAggregation.Clear();
            }
            else if (doCloseCalculatedData)
            {
                // Closing is reached only when the window is not full. A full window relies on the
                // SummUp call above.
                _calculatedDataNegativeSequence10MinAggregation.CloseCalculatedData();
            }
        }

        /// <summary>
        /// Same pattern as the negative-sequence setup, with its own flag, accumulator, result and
        /// registered delegate for the zero-sequence quantity.
        /// </summary>
        public void InitializeCalculatedDataZeroSequence10MinAggregation(QuantityEnum quantity, int numberOfGroups, AvgCalculationType AvgType)
        {
            // Guards the single delegate registration for this quantity, in the same way as the
            // negative-sequence flag.
            if (!_isZeroSequence10MinAggregationNeeded)
            {
                _zeroSequence10MinAggregation = new RMSAggregationData(false);
                _calculatedDataZeroSequence10MinAggregation = new CalculatedDataAggregation(numberOfGroups, AvgType);
                _isZeroSequence10MinAggregationNeeded = true;
                delegate_SummUpAggregationParameters holderForSummUpAggregationParameters =
                    new delegate_SummUpAggregationParameters(SummUpZeroSequence10MinAggregation);
                _aggregationDelegetas.Add(holderForSummUpAggregationParameters);
            }

            // Re-initialising resets only the result. The zero-sequence accumulator keeps whatever
            // it has gathered until the next full window clears it.
            _calculatedDataZeroSequence10MinAggregation.Clear();
            _calculatedDataZeroSequence10MinAggregation.AddQuantity(quantity);
            _calculatedDataZeroSequence10MinAggregation.StartTimeInterval = _tenMinStartTimeInterval;
            _calculatedDataZeroSequence10MinAggregation.EndTimeInterval = _tenMinEndTimeInterval;
            _calculatedDataZeroSequence10MinAggregation.StartTimeList = _tenMinStartTimeList;
            _calculatedDataZeroSequence10MinAggregation.EndTimeList = _tenMinEndTimeList;
        }

        /// <summary>
        /// Zero-sequence counterpart of the negative-sequence summation: it aggregates on a full
        /// window, sums unless in suppress mode, and always clears the accumulator afterwards.
        /// </summary>
        public void SummUpZeroSequence10MinAggregation(Boolean doCloseCalculatedData)
        {
            if (_isTenMinFull)
            {
                //SRS-129 - Gap handling
                if (!_isSuppressMode)
                {
                    _calculatedDataZeroSequence10MinAggregation.Status = _tenMinStatus; //SRS-Interuption
                    _zeroSequence10MinAggregation.Aggregate(_tenMinCounter);
                    double tmpNominalValue = _zeroSequence10MinAggregation.AggregationValue;
                    _calculatedDataZeroSequence10MinAggregation.SummUp(tmpNominalValue, _tenMinDurationInSec, true, 0);
                }

                // Cleared even in suppress mode, so the next window starts from empty.
                _zeroSequence10MinAggregation.Clear();
            }
            else if (doCloseCalculatedData)
            {
                _calculatedDataZeroSequence10MinAggregation.CloseCalculatedData();
            }
        }
        
        /// <summary>
        /// Sets up the unbalance quantity on the same plan: first-call creation, one delegate
        /// registration, then reset and interval binding on every call.
        /// </summary>
        public void InitializeCalculatedDataUnbalance10MinAggregation(QuantityEnum quantity, int numberOfGroups, AvgCalculationType AvgType)
        {
            if (!_isUnbalance10MinAggregationNeeded)
            {
                _unbalance10MinAggregation = new RMSAggregationData(false);
                _calculatedDataUnbalance10MinAggregation = new CalculatedDataAggregation(numberOfGroups, AvgType);
                _isUnbalance10MinAggregationNeeded = true;
                delegate_SummUpAggregationParameters holderForSummUpAggregationParameters =
                    new delegate_SummUpAggregationParameters(SummUpUnbalance10MinAggregation);
                _aggregationDelegetas.Add(holderForSummUpAggregationParameters);
            }

            // The unbalance result is cleared on every initialisation, whatever state it had from
            // an earlier configuration.
            _calculatedDataUnbalance10MinAggregation.Clear();
            _calculatedDataUnbalance10MinAggregation.AddQuantity(quantity);
            _calculatedDataUnbalance10MinAggregation.StartTimeInterval = _tenMinStartTimeInterval;
            _calculatedDataUnbalance10MinAggregation.EndTimeInterval = _tenMinEndTimeInterval;
            _calculatedDataUnbalance10MinAggregation.StartTimeList = _tenMinStartTimeList;
            _calculatedDataUnbalance10MinAggregation.EndTimeList = _tenMinEndTimeList;
        }
        /// <summary>
        /// Unbalance summation, with the same full-window and suppress-mode handling as the other
        /// 10-minute quantities.
        /// </summary>
        public void SummUpUnbalance10MinAggregation(Boolean doCloseCalculatedData)
        {
            if (_isTenMinFull)
            {
                //SRS-129 - Gap handling
                if (!_isSuppressMode)
                {
                    _calculatedDataUnbalance10MinAggregation.Status = _tenMinStatus; //SRS-Interuption
                    _unbalance10MinAggregation.Aggregate(_tenMinCounter);
                    double tmpNominalValue = _unbalance10MinAggregation.AggregationValue;
                    // Receives _tenMinDurationInSec as the duration of the value being summed.
                    _calculatedDataUnbalance10MinAggregation.SummUp(tmpNominalValue, _tenMinDurationInSec, true, 0);
                }

                _unbalance10MinAggregation.Clear();
            }
            else if (doCloseCalculatedData)
            {
                _calculatedDataUnbalance10MinAggregation.CloseCalculatedData();
            }
        }
        /// <summary>
        /// Sets up the zero-unbalance quantity with its own flag. On the first call it registers
        /// SummUpZeroUnbalance10MinAggregation.
        /// </summary>
        public void InitializeCalculatedDataZeroUnbalance10MinAggregation(QuantityEnum quantity, int numberOfGroups, AvgCalculationType AvgType)
        {
            if (!_IsZeroUnbalance10MinAggregationNeeded)
            {
                _zeroUnbalance10MinAggregation = new RMSAggregationData(false);
                _calculatedDataZeroUnbalance10MinAggregation = new CalculatedDataAggregation(numberOfGroups, AvgType);
                _IsZeroUnbalance10MinAggregationNeeded = true;
                delegate_SummUpAggregationParameters holderForSummUpAggregationParameters =
                    new delegate_SummUpAggregationParameters(SummUpZeroUnbalance10MinAggregation);
                _aggregationDelegetas.Add(holderForSummUpAggregationParameters);
            }


            // The reset and the interval binding run on every call, including the first, right
            // after creation.
            _calculatedDataZeroUnbalance10MinAggregation.Clear();
            _calculatedDataZeroUnbalance10MinAggregation.AddQuantity(quantity);
            _calculatedDataZeroUnbalance10MinAggregation.StartTimeInterval = _tenMinStartTimeInterval;
            _calculatedDataZeroUnbalance10MinAggregation.EndTimeInterval = _tenMinEndTimeInterval;
            _calculatedDataZeroUnbalance10MinAggregation.StartTimeList = _tenMinStartTimeList;
            _calculatedDataZeroUnbalance10MinAggregation.EndTimeList = _tenMinEndTimeList;
        }
        /// <summary>
        /// Zero-unbalance summation. A non-full window with doCloseCalculatedData set only closes
        /// the result, and the accumulator is left as it is.
        /// </summary>
        public void SummUpZeroUnbalance10MinAggregation(Boolean doCloseCalculatedData)
        {
            if (_isTenMinFull)
            {
                //SRS-129 - Gap handling
                if (!_isSuppressMode)
                {
                    _calculatedDataZeroUnbalance10MinAggregation.Status = _tenMinStatus; //SRS-Interuption
                    _zeroUnbalance10MinAggregation.Aggregate(_tenMinCounter);
                    double tmpNominalValue = _zeroUnbalance10MinAggregation.AggregationValue;
                    _calculatedDataZeroUnbalance10MinAggregation.SummUp(tmpNominalValue, _tenMinDurationInSec, true, 0);
                }

                // Clearing after aggregation makes each 10-minute value depend only on the samples
                // of its own window.
                _zeroUnbalance10MinAggregation.Clear();
            }
            else if (doCloseCalculatedData)
            {
                _calculatedDataZeroUnbalance10MinAggregation.CloseCalculatedData();
            }
        }
        #endregion


        #region 3 Second Harmonic Aggregation / Summation methods
        /// <summary>
        /// Per-harmonic setup. The first call creates three dictionaries keyed by harmonic number:
        /// accumulators, pending 10-minute-start snapshots and results. It sets
        /// _isSummUpHarmonicGroupRMS3SecAggregation. No delegate is registered, so the per-harmonic
        /// SummUp has to be called with a harmonic number.
        /// </summary>
        public void InitializeCalculatedDataHarmonicGroupRMS3SecAggregation(int harmonicNumber, QuantityEnum quantity, int numberOfGroups, AvgCalculationType avgType)
        {
            if (!_isHarmonicGroupRMS3SecAggregationNeeded)
            {
                _isHarmonicGroupRMS3SecAggregationNeeded = true;
                _isSummUpHarmonicGroupRMS3SecAggregation = true;
                _harmonicGroupRMS3SecAggregation = new Dictionary<int, AggregationData>();
                _harmonicGroupRMS3SecAggregation10MinStart = new Dictionary<int, AggregationData>();
                _calculatedDataGroupHRMS3SecAggregation = new Dictionary<int, CalculatedDataAggregationHarmonic>();
            }

            // Example for harmonic 5. The first call adds a new accumulator and a new result under
            // key 5. A second call clears the result for 5 and drops any pending snapshot for 5,
            // but keeps the existing accumulator and what it holds.
            if (_calculatedDataGroupHRMS3SecAggregation.ContainsKey(harmonicNumber))
            {
                _calculatedDataGroupHRMS3SecAggregation[harmonicNumber].Clear();
                // Removing the snapshot stops a re-initialised harmonic from being reseeded with
                // data captured before the reset.
                if (_harmonicGroupRMS3SecAggregation10MinStart.ContainsKey(harmonicNumber))
                {
                    _harmonicGroupRMS3SecAggregation10MinStart.Remove(harmonicNumber);
                }
            }
            else
            {
                // Each harmonic has its own accumulator and its own result, so values for
                // different harmonics never mix.
                AggregationData tmpAggregationData = new RMSAggregationData(true);
                CalculatedDataAggregationHarmonic tmpCalculatedData = new CalculatedDataAggregationHarmonic(numberOfGroups, avgType);
                _harmonicGroupRMS3SecAggregation.Add(harmonicNumber, tmpAggregationData);
                _calculatedDataGroupHRMS3SecAggregation.Add(harmonicNumber, tmpCalculatedData);
            }

            // These run for new and existing keys alike, so every call binds the harmonic's result
            // to the current 3-second interval fields.
            _calculatedDataGroupHRMS3SecAggregation[harmonicNumber].AddQuantity(quantity);
            _calculatedDataGroupHRMS3SecAggregation[harmonicNumber].StartTimeInterval = _threeSecondsStartTimeInterval;
            _calculatedDataGroupHRMS3SecAggregation[harmonicNumber].EndTimeInterval = _threeSecondsEndTimeInterval;
            _calculatedDataGroupHRMS3SecAggregation[harmonicNumber].StartTimeList = _treeSecondsStartTimeList;
            _calculatedDataGroupHRMS3SecAggregation[harmonicNumber].EndTimeList = _threeSecondsEndTimeList;
        }
        /// <summary>
        /// Looks up harmonicNumber with the Dictionary indexer, which throws KeyNotFoundException
        /// if the matching initialiser has not been called for that harmonic.
        /// </summary>
        public void SummUpHarmonicGroupRMS3SecAggregation(int harmonicNumber, Boolean doCloseCalculatedData)
        {
            if (_isThreeSecondsFull)
            {
                _calculatedDataGroupHRMS3SecAggregation[harmonicNumber].Status = _threeSecondsStatus;
                // The value is aggregated and read before the accumulator is reseeded or cleared
                // below, so it always belongs to the 3-second window that has just finished.
                _harmonicGroupRMS3SecAggregation[harmonicNumber].Aggregate(_threeSecondsCounter);
                double tmpNominalValue = _harmonicGroupRMS3SecAggregation[harmonicNumber].AggregationValue;

                // There are three outcomes. A pending 10-minute-start snapshot reseeds the
                // accumulator through UpdateNewData and is then removed, so it is used only once.
                // With no snapshot and _threeSecondsCounterSyncToTenMin equal to 0, the
                // accumulator is cleared. Otherwise the accumulator keeps its contents.
                if (_harmonicGroupRMS3SecAggregation10MinStart.ContainsKey(harmonicNumber))
                {
                    _harmonicGroupRMS3SecAggregation[harmonicNumber].UpdateNewData(_harmonicGroupRMS3SecAggregation10MinStart[harmonicNumber]);
                    _harmonicGroupRMS3SecAggregation10MinStart.Remove(harmonicNumber);
                }
                else if (_threeSecondsCounterSyncToTenMin == 0)
                {
                    _harmonicGroupRMS3SecAggregation[harmonicNumber].Clear();
                }


                // The aggregated value goes through CheckPercentageFromNominal with
                // _currentMinimumNominalPercentage before it is summed. The percentage variant
                // further down skips this step.
                tmpNominalValue = CheckPercentageFromNominal(tmpNominalValue, _currentMinimumNominalPercentage);
                // doCloseCalculatedData is passed straight through here, so a full window can sum
                // and close in a single call.
                _calculatedDataGroupHRMS3SecAggregation[harmonicNumber].SummUp(tmpNominalValue, _threeSecondsDurationInSeconds, doCloseCalculatedData, 0);
            }
            else if (doCloseCalculatedData)
            {
                // A non-full window still closes the result when asked, so a result is closed even
                // when its last window is incomplete.
                _calculatedDataGroupHRMS3SecAggregation[harmonicNumber].CloseCalculatedData();
            }
        }
        /// <summary>
        /// A null result object marks the first call. The shared harmonic-group dictionaries are
        /// created here only if the single-harmonic initialiser has not already created them.
        /// </summary>
        public void InitializeCalculatedDataHarmonicGroupAllRMS3SecAggregation(QuantityEnum quantity, int numberOfGroups, AvgCalculationType avgType)
        {
            if (_calculatedDataGroupAllHRMS3SecAggregation == null)
            {
                // If the per-harmonic initialiser has already run, its accumulator and snapshot
                // dictionaries are kept, and this all-harmonic result reads the same accumulator
                // objects. This method adds no accumulator entries. Those come from the
                // per-harmonic initialiser.
                if (!_isHarmonicGroupRMS3SecAggregationNeeded)
                {
                    _harmonicGroupRMS3SecAggregation = new Dictionary<int, AggregationData>();
                    _harmonicGroupRMS3SecAggregation10MinStart = new Dictionary<int, AggregationData>();
                }
                _isHarmonicGroupRMS3SecAggregationNeeded = true;

                _calculatedDataGroupAllHRMS3SecAggregation = new CalculatedDataAggregationAllHarmonic(50, numberOfGroups, avgType);
                // Unlike the per-harmonic method, the all-harmonic summation is registered as a
                // delegate, and only once, because this block runs only while the result is null.
                delegate_SummUpAggregationParameters holderForSummUpAggregationParameters =
                    new delegate_SummUpAggregationParameters(SummUpHarmonicGroupAllRMS3SecAggregation);
                _aggregationDelegetas.Add(holderForSummUpAggregationParameters);
            }

            // Clearing depends on IsResetValuesNeeded, while the per-harmonic initialiser always
            // clears. Without a reset, the values already summed stay in the result, and
            // AddQuantity and the interval binding still run.
            if (IsResetValuesNeeded)
            {
                _calculatedDataGroupAllHRMS3SecAggregation.Clear();
            }

            _calculatedDataGroupAllHRMS3SecAggregation.AddQuantity(quantity);
            _calculatedDataGroupAllHRMS3SecAggregation.StartTimeInterval = _threeSecondsStartTimeInterval;
            _calculatedDataGroupAllHRMS3SecAggregation.EndTimeInterval = _threeSecondsEndTimeInterval;
            _calculatedDataGroupAllHRMS3SecAggregation.StartTimeList = _treeSecondsStartTimeList;
            _calculatedDataGroupAllHRMS3SecAggregation.EndTimeList = _threeSecondsEndTimeList;
        }
        /// <summary>
        /// Sums every harmonic in the accumulator dictionary into one result, keyed by harmonic
        /// number. For each harmonic it aggregates, reseeds or clears, checks against nominal and
        /// sums, then adds the window duration once.
        /// </summary>
        public void SummUpHarmonicGroupAllRMS3SecAggregation(Boolean doCloseCalculatedData)
        {
            if (_isThreeSecondsFull)
            {
                _calculatedDataGroupAllHRMS3SecAggregation.Status = _threeSecondsStatus;

                // Example: with harmonics 3, 5 and 7 registered and a 3-second duration of 3, each
                // of the three SummUp calls receives 3 seconds for its own key. AddDuration after
                // the loop then adds 3 seconds once for the window.
                foreach (var item in _harmonicGroupRMS3SecAggregation)
                {
                    item.Value.Aggregate(_threeSecondsCounter);
                    double tmpNominalValue = item.Value.AggregationValue;

                    AggregationData tmpHarmonicGroupRMS3SecAggregation10MinStart;
                    // TryGetValue combines the existence check and the lookup into one dictionary
                    // access per harmonic.
                    if (_harmonicGroupRMS3SecAggregation10MinStart.TryGetValue(item.Key, out tmpHarmonicGroupRMS3SecAggregation10MinStart))
                    {
                        _harmonicGroupRMS3SecAggregation[item.Key].UpdateNewData(tmpHarmonicGroupRMS3SecAggregation10MinStart);
                        // The removal targets the snapshot dictionary, not the dictionary being
                        // enumerated, so the foreach over the accumulators stays valid.
                        _harmonicGroupRMS3SecAggregation10MinStart.Remove(item.Key);
                    }
                    else if (_threeSecondsCounterSyncToTenMin == 0)
                    {
                        // item.Value is the same object that the dictionary holds, so clearing it
                        // resets that harmonic's accumulator for the next window.
                        item.Value.Clear();
                    }


                    tmpNominalValue = CheckPercentageFromNominal(tmpNominalValue, _currentMinimumNominalPercentage);
                    _calculatedDataGroupAllHRMS3SecAggregation.SummUp(item.Key, tmpNominalValue, _threeSecondsDurationInSeconds);
                }
                // Called once per full window rather than once per harmonic, so the total duration
                // is not multiplied by the number of harmonics.
                _calculatedDataGroupAllHRMS3SecAggregation.AddDuration(_threeSecondsDurationInSeconds);
            }

            // Closing does not depend on whether the window is full, because the keyed SummUp
            // above takes no close flag. A full window with the close flag set is summed first and
            // then closed.
            if (doCloseCalculatedData)
            {
                _calculatedDataGroupAllHRMS3SecAggregation.CloseCalculatedData();
            }
        }
        /// <summary>
        /// Subgroup counterpart of the per-harmonic group setup. It uses separate subgroup
        /// dictionaries and its own needed and summation flags, so group and subgroup accumulators
        /// never share objects.
        /// </summary>
        public void InitializeCalculatedDataSubGroupHRMS3SecAggregation(int harmonicNumber, QuantityEnum quantity, int numberOfGroups, AvgCalculationType avgType)
        {
            if (!_isSubGroupHRMS3SecAggregationNeeded)
            {
                _isSubGroupHRMS3SecAggregationNeeded = true;
                _isSummUpSubGroupHRMS3SecAggregation = true;
                _subGroupHRMS3SecAggregation = new Dictionary<int, AggregationData>();
                _subGroupHRMS3SecAggregation10MinStart = new Dictionary<int, AggregationData>();
                _calculatedDataSubGroupHRMS3SecAggregation = new Dictionary<int, CalculatedDataAggregationHarmonic>();
            }

            // Re-initialising an existing subgroup clears its result and discards its pending
            // snapshot, but leaves its accumulator untouched.
            if (_calculatedDataSubGroupHRMS3SecAggregation.ContainsKey(harmonicNumber))
            {
                _calculatedDataSubGroupHRMS3SecAggregation[harmonicNumber].Clear();
                if (_subGroupHRMS3SecAggregation10MinStart.ContainsKey(harmonicNumber))
                {
                    _subGroupHRMS3SecAggregation10MinStart.Remove(harmonicNumber);
                }
            }
            else
            {
                // New subgroups get their own accumulator and result under the given harmonic
                // number.
                AggregationData tmpAggregationData = new RMSAggregationData(true);
                CalculatedDataAggregationHarmonic tmpCalculatedData = new CalculatedDataAggregationHarmonic(numberOfGroups, avgType);
                _subGroupHRMS3SecAggregation.Add(harmonicNumber, tmpAggregationData);
                _calculatedDataSubGroupHRMS3SecAggregation.Add(harmonicNumber, tmpCalculatedData);
            }

            _calculatedDataSubGroupHRMS3SecAggregation[harmonicNumber].AddQuantity(quantity);
            _calculatedDataSubGroupHRMS3SecAggregation[harmonicNumber].StartTimeInterval = _threeSecondsStartTimeInterval;
            _calculatedDataSubGroupHRMS3SecAggregation[harmonicNumber].EndTimeInterval = _threeSecondsEndTimeInterval;
            _calculatedDataSubGroupHRMS3SecAggregation[harmonicNumber].StartTimeList = _treeSecondsStartTimeList;
            _calculatedDataSubGroupHRMS3SecAggregation[harmonicNumber].EndTimeList = _threeSecondsEndTimeList;
        }
        /// <summary>
        /// Per-subgroup summation that follows the harmonic-group rules: aggregate, reseed from a
        /// pending snapshot or clear on a zero sync counter, check against nominal, then sum.
        /// </summary>
        public void SummUpSubGroupHRMS3SecAggregation(int harmonicNumber, Boolean doCloseCalculatedData)
        {
            if (_isThreeSecondsFull)
            {
                _calculatedDataSubGroupHRMS3SecAggregation[harmonicNumber].Status = _threeSecondsStatus;
                _subGroupHRMS3SecAggregation[harmonicNumber].Aggregate(_threeSecondsCounter);
                double tmpNominalValue = _subGroupHRMS3SecAggregation[harmonicNumber].AggregationValue;

                // The snapshot is applied only after the aggregated value has been read, so it
                // affects the next window and not the one being reported.
                if (_subGroupHRMS3SecAggregation10MinStart.ContainsKey(harmonicNumber))
                {
                    _subGroupHRMS3SecAggregation[harmonicNumber].UpdateNewData(_subGroupHRMS3SecAggregation10MinStart[harmonicNumber]);
                    _subGroupHRMS3SecAggregation10MinStart.Remove(harmonicNumber);
                }
                else if (_threeSecondsCounterSyncToTenMin == 0)
                {
                    _subGroupHRMS3SecAggregation[harmonicNumber].Clear();
                }


                // Subgroup values pass through the same minimum-nominal check as harmonic-group
                // values.
                tmpNominalValue = CheckPercentageFromNominal(tmpNominalValue, _currentMinimumNominalPercentage);
                _calculatedDataSubGroupHRMS3SecAggregation[harmonicNumber].SummUp(tmpNominalValue, _threeSecondsDurationInSeconds, doCloseCalculatedData, 0);
            }
            else if (doCloseCalculatedData)
            {
                // Closes a subgroup result when the window is not full but closing is requested.
                _calculatedDataSubGroupHRMS3SecAggregation[harmonicNumber].CloseCalculatedData();
            }
        }
        /// <summary>
        /// Same as the all-harmonic-group initialiser, but it creates the subgroup dictionaries
        /// on first use if they do not exist yet.
        /// </summary>
        public void InitializeCalculatedDataSubGroupAllHRMS3SecAggregation(QuantityEnum quantity, int numberOfGroups, AvgCalculationType avgType)
        {
            if (_calculatedDataSubGroupAllHRMS3SecAggregation == null)
            {
                // The subgroup dictionaries are created only if the per-subgroup initialiser has
                // not already made them, so existing accumulator entries are kept and shared.
                if (!_isSubGroupHRMS3SecAggregationNeeded)
                {
                    _subGroupHRMS3SecAggregation = new Dictionary<int, AggregationData>();
                    _subGroupHRMS3SecAggregation10MinStart = new Dictionary<int, AggregationData>();
                }
                _isSubGroupHRMS3SecAggregationNeeded = true;

                // The all-subgroup result is created once, and its summation delegate is
                // registered in the same block, so it is registered once.
                _calculatedDataSubGroupAllHRMS3SecAggregation = new CalculatedDataAggregationAllHarmonic(50, numberOfGroups, avgType);
                delegate_SummUpAggregationParameters holderForSummUpAggregationParameters =
                    new delegate_SummUpAggregationParameters(SummUpSubGroupAllHRMS3SecAggregation);
                _aggregationDelegetas.Add(holderForSummUpAggregationParameters);
            }

            // As with the all-harmonic group result, clearing happens only when
            // IsResetValuesNeeded is set.
            if (IsResetValuesNeeded)
            {
                _calculatedDataSubGroupAllHRMS3SecAggregation.Clear();
            }

            _calculatedDataSubGroupAllHRMS3SecAggregation.AddQuantity(quantity);
            _calculatedDataSubGroupAllHRMS3SecAggregation.StartTimeInterval = _threeSecondsStartTimeInterval;
            _calculatedDataSubGroupAllHRMS3SecAggregation.EndTimeInterval = _threeSecondsEndTimeInterval;
            _calculatedDataSubGroupAllHRMS3SecAggregation.StartTimeList = _treeSecondsStartTimeList;
            _calculatedDataSubGroupAllHRMS3SecAggregation.EndTimeList = _threeSecondsEndTimeList;
        }
        /// <summary>
        /// Subgroup version of the all-harmonic summation. It loops over every subgroup accumulator
        /// and adds the window duration once after the loop.
        /// </summary>
        public void SummUpSubGroupAllHRMS3SecAggregation(Boolean doCloseCalculatedData)
        {
            if (_isThreeSecondsFull)
            {
                _calculatedDataSubGroupAllHRMS3SecAggregation.Status = _threeSecondsStatus;

                foreach (var item in _subGroupHRMS3SecAggregation)
                {
                    item.Value.Aggregate(_threeSecondsCounter);
                    double tmpNominalValue = item.Value.AggregationValue;

                    AggregationData tmpSubGroupHRMS3SecAggregation10MinStart;
                    // A pending snapshot reseeds the subgroup accumulator and is removed.
                    // Otherwise a zero _threeSecondsCounterSyncToTenMin clears the accumulator.
                    if (_subGroupHRMS3SecAggregation10MinStart.TryGetValue(item.Key, out tmpSubGroupHRMS3SecAggregation10MinStart))
                    {
                        item.Value.UpdateNewData(tmpSubGroupHRMS3SecAggregation10MinStart);
                        _subGroupHRMS3SecAggregation10MinStart.Remove(item.Key);
                    }
                    else if (_threeSecondsCounterSyncToTenMin == 0)
                    {
                        item.Value.Clear();
                    }


                    tmpNominalValue = CheckPercentageFromNominal(tmpNominalValue, _currentMinimumNominalPercentage);
                    // Each subgroup value is summed under its own harmonic number within the
                    // shared result.
                    _calculatedDataSubGroupAllHRMS3SecAggregation.SummUp(item.Key, tmpNominalValue, _threeSecondsDurationInSeconds);
                }
                _calculatedDataSubGroupAllHRMS3SecAggregation.AddDuration(_threeSecondsDurationInSeconds);
            }

            // As in the group version, closing runs on the flag alone, after any summation for a
            // full window.
            if (doCloseCalculatedData)
            {
                _calculatedDataSubGroupAllHRMS3SecAggregation.CloseCalculatedData();
            }
        }

        #endregion


        #region 3 Second Harmonic Percentage Aggregation / Summation methods
        /// <summary>
        /// Percentage counterpart of the per-harmonic group setup, with its own dictionaries and
        /// flags. An existing key has its result cleared and its pending snapshot dropped, and a
        /// new key gets a fresh accumulator and result.
        /// </summary>
        public void InitializeCalculatedDataHarmonicGroupRMSPercentage3SecAggregation(int HarmonicNumber, QuantityEnum quantity, int numberOfGroups, AvgCalculationType avgType)
        {
            if (!_isHarmonicGroupRMSPercentage3SecAggregationNeeded)
            {
                _isHarmonicGroupRMSPercentage3SecAggregationNeeded = true;
                _isSummUpHarmonicGroupRMSPercentage3SecAggregation = true;
                _harmonicGroupRMSPercentage3SecAggregation = new Dictionary<int, AggregationData>();
                _harmonicGroupRMSPercentage3SecAggregation10MinStart = new Dictionary<int, AggregationData>();
                _calculatedDataHarmonicGroupRMSPercentage3SecAggregation = new Dictionary<int, CalculatedDataAggregationHarmonic>();
            }

            // Calling again for the same HarmonicNumber resets only its result. Its accumulator
            // keeps its contents.
            if (_calculatedDataHarmonicGroupRMSPercentage3SecAggregation.ContainsKey(HarmonicNumber))
            {
                _calculatedDataHarmonicGroupRMSPercentage3SecAggregation[HarmonicNumber].Clear();
                if (_harmonicGroupRMSPercentage3SecAggregation10MinStart.ContainsKey(HarmonicNumber))
                {
                    _harmonicGroupRMSPercentage3SecAggregation10MinStart.Remove(HarmonicNumber);
                }
            }
            else
            {
                AggregationData tmpAggregationData = new RMSAggregationData(true);
                CalculatedDataAggregationHarmonic tmpCalculatedData = new CalculatedDataAggregationHarmonic(numberOfGroups, avgType);
                _harmonicGroupRMSPercentage3SecAggregation.Add(HarmonicNumber, tmpAggregationData);
                _calculatedDataHarmonicGroupRMSPercentage3SecAggregation.Add(HarmonicNumber, tmpCalculatedData);
            }

            _calculatedDataHarmonicGroupRMSPercentage3SecAggregation[HarmonicNumber].AddQuantity(quantity);
            _calculatedDataHarmonicGroupRMSPercentage3SecAggregation[HarmonicNumber].StartTimeInterval = _threeSecondsStartTimeInterval;
            _calculatedDataHarmonicGroupRMSPercentage3SecAggregation[HarmonicNumber].EndTimeInterval = _threeSecondsEndTimeInterval;
            _calculatedDataHarmonicGroupRMSPercentage3SecAggregation[HarmonicNumber].StartTimeList = _treeSecondsStartTimeList;
            _calculatedDataHarmonicGroupRMSPercentage3SecAggregation[HarmonicNumber].EndTimeList = _threeSecondsEndTimeList;
        }
        /// <summary>
        /// Per-harmonic percentage summation. It uses the same reseed-or-clear steps as the RMS
        /// version, but the aggregated value goes to SummUp unchanged.
        /// </summary>
        public void SummUpHarmonicGroupRMSPercentage3SecAggregation(int HarmonicNumber, Boolean doCloseCalculatedData)
        {
            if (_isThreeSecondsFull)
            {
                _calculatedDataHarmonicGroupRMSPercentage3SecAggregation[HarmonicNumber].Status = _threeSecondsStatus;

                _harmonicGroupRMSPercentage3SecAggregation[HarmonicNumber].Aggregate(_threeSecondsCounter);
                double tmpNominalValue = _harmonicGroupRMSPercentage3SecAggregation[HarmonicNumber].AggregationValue;

                // Reseeding from a pending snapshot takes priority over clearing. The clear
                // applies only when no snapshot exists and _threeSecondsCounterSyncToTenMin is 0.
                if (_harmonicGroupRMSPercentage3SecAggregation10MinStart.ContainsKey(HarmonicNumber))
                {
                    _harmonicGroupRMSPercentage3SecAggregation[HarmonicNumber].UpdateNewData(_harmonicGroupRMSPercentage3SecAggregation10MinStart[HarmonicNumber]);
                    _harmonicGroupRMSPercentage3SecAggregation10MinStart.Remove(HarmonicNumber);
                }
                else if (_threeSecondsCounterSyncToTenMin == 0)
                {
                    _harmonicGroupRMSPercentage3SecAggregation[HarmonicNumber].Clear();
                }

                // No CheckPercentageFromNominal call comes before this SummUp, so the percentage
                // value is summed exactly as aggregated.
                _calculatedDataHarmonicGroupRMSPercentage3SecAggregation[HarmonicNumber].SummUp(tmpNominalValue, _threeSecondsDurationInSeconds, doCloseCalculatedData, 0);
            }
            else if (doCloseCalculatedData)
            {
                // When the window is not full, the result is only closed, and only when closing is
                // requested.
                _calculatedDataHarmonicGroupRMSPercentage3SecAggregation[HarmonicNumber].CloseCalculatedData();
            }
        }
        /// <summary>
        /// On the first call, detected by a null result, this sets the needed flag, creates new
        /// accumulator and snapshot dictionaries without checking that flag, and registers the
        /// all-harmonic percentage summation as a delegate. It does not create the per-harmonic
        /// percentage result dictionary.
        /// </summary>
        public void InitializeCalculatedDataHarmonicGroupAllRMSPercentage3SecAggregation(QuantityEnum quantity, int numberOfGroups, AvgCalculationType AvgType)
        {
            if (_calculatedDataHarmonicGroupAllRMSPercentage3SecAggregation == null)
            {
                _isHarmonicGroupRMSPercentage3SecAggregationNeeded = true;
                _harmonicGroupRMSPercentage3SecAggregation = new Dictionary<int, AggregationData>();
                _harmonicGroupRMSPercentage3SecAggregation10MinStart = new Dictionary<int, AggregationData>();

                _calculatedDataHarmonicGroupAllRMSPercentage3SecAggregation = new CalculatedDataAggregationAllHarmonic(50, numberOfGroups, AvgType);
                delegate_SummUpAggregationParameters holderForSummUpAggregationParameters =
                    new delegate_SummUpAggregationParameters(SummUpHarmonicGroupAllRMSPercentage3SecAggregation);
                _aggregationDelegetas.Add(holderForSummUpAggregationParameters);
            }

            // Clearing depends on IsResetValuesNeeded, in the same way as the other all-harmonic
            // initialisers.
            if (IsResetValuesNeeded)
            {
                _calculatedDataHarmonicGroupAllRMSPercentage3SecAggregation.Clear();
            }

            // AddQuantity and the 3-second interval binding run on every call, whether or not a
            // reset happened.
            _calculatedDataHarmonicGroupAllRMSPercentage3SecAggregation.AddQuantity(quantity);
            _calculatedDataHarmonicGroupAllRMSPercentage3SecAggregation.StartTimeInterval = _threeSecondsStartTimeInterval;
            _calculatedDataHarmonicGroupAllRMSPercentage3SecAggregation.EndTimeInterval = _threeSecondsEndTimeInterval;
            _calculatedDataHarmonicGroupAllRMSPercentage3SecAggregation.StartTimeList = _treeSecondsStartTimeList;
            _calculatedDataHarmonicGroupAllRMSPercentage3SecAggregation.EndTimeList = _threeSecondsEndTimeList;
        }
        #endregion
    }
}
