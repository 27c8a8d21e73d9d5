/*
 * Turns per-interval harmonic group and subgroup RMS values, plain and as a percentage, into
 * 3-second and 10-minute aggregates for the calculated-data objects. Each quantity has an
 * Initialize method and a SummUp method. The Initialize method creates the RMSAggregationData
 * accumulators and the calculated-data holders on first use, and binds them to the shared start
 * and end time fields. The SummUp method runs when an interval is full: it reduces each
 * accumulator with the interval counter, passes the result to the holder and resets the
 * accumulator. The "All" variants cover every harmonic key in one holder and register their SummUp
 * in _aggregationDelegetas, so the aggregation loop calls them through that list.
 */
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Server.MathProcessor.ClassACalculation.Aggregation;
using System.Collections.Generic;

namespace FENROBEX.Server.MathProcessor.ClassACalculation.Signals
{
    public partial class SignalAggregation
    {
       /// <summary>
       /// Aggregates every harmonic-group percentage accumulator into the shared all-harmonics
       /// holder at the end of a 3-second interval.
       /// </summary>
       public void SummUpHarmonicGroupAllRMSPercentage3SecAggregation(bool doCloseCalculatedData)
        {
            // Nothing is summed until the 3-second interval is full, but the close request at the
            // end is honoured either way.
            if (_isThreeSecondsFull)
            {
                _calculatedDataHarmonicGroupAllRMSPercentage3SecAggregation.Status = _threeSecondsStatus;

                foreach (KeyValuePair<int, AggregationData> item in _harmonicGroupRMSPercentage3SecAggregation)
                {
                    // Aggregate is given the number of values counted in this interval, so it can
                    // reduce the running sums to one RMS result.
                    item.Value.Aggregate(_threeSecondsCounter);
                    // The result is copied out before the accumulator is reloaded or cleared
                    // below, so the reset cannot change the value being reported.
                    double currentValue = item.Value.AggregationValue;
                    AggregationData data;
                    // If a 10-minute start value is waiting for this harmonic, the accumulator is
                    // reloaded with it and the entry is removed, so it is used only once. If no
                    // value is waiting and the counter synced to ten minutes is at 0, the
                    // accumulator is cleared instead. Otherwise it is left as it is.
                    if (_harmonicGroupRMSPercentage3SecAggregation10MinStart.TryGetValue(item.Key, out data))
                    {
                        _harmonicGroupRMSPercentage3SecAggregation[item.Key].UpdateNewData(data);
                        _harmonicGroupRMSPercentage3SecAggregation10MinStart.Remove(item.Key);
                    }
                    else if (_threeSecondsCounterSyncToTenMin == 0)
                        item.Value.Clear();

                    // Passes the value through CheckPercentageFromNominal together with the
                    // current minimum nominal percentage before storing it.
                    currentValue = CheckPercentageFromNominal(currentValue, _currentMinimumNominalPercentage);
                    // Each harmonic key gets its own slot in the all-harmonics holder, weighted by
                    // the duration of this 3-second interval.
                    _calculatedDataHarmonicGroupAllRMSPercentage3SecAggregation.SummUp(item.Key, currentValue, _threeSecondsDurationInSeconds);
                }
                // The duration is added once per interval, after the loop, and not once per
                // harmonic, so the holder's total time stays the length of the interval.
                _calculatedDataHarmonicGroupAllRMSPercentage3SecAggregation.AddDuration(_threeSecondsDurationInSeconds);
            }
            // Closing is done here even when the interval was not full, so the caller can end a
            // block of calculated data at any time.
            if (doCloseCalculatedData)
                _calculatedDataHarmonicGroupAllRMSPercentage3SecAggregation.CloseCalculatedData();
        }


        /// <summary>
        /// Registers one harmonic number for the per-harmonic 3-second subgroup percentage
        /// aggregation and resets it if it is already registered. Calling it again for a known
        /// harmonic number keeps the existing accumulator and holder objects.
        /// </summary>
        public void InitializeCalculatedDataSubGroupHRMSPercentage3SecAggregation(int harmonicNumber, QuantityEnum quantity, int numberOfGroups, AvgCalculationType AvgType)
        {
            // On the first call only, this sets the needed and sum-up flags and creates all three
            // dictionaries. Later calls reuse them.
            if (!_isHarmonicSubGroupRMSPercentage3SecAggregationNeeded)
            {
                _isHarmonicSubGroupRMSPercentage3SecAggregationNeeded = true;
                _isSummUpHarmonicSubGroupRMSPercentage3SecAggregation = true;

                _harmonicSubGroupRMSPercentage3SecAggregation = new Dictionary<int, AggregationData>();
                _harmonicSubGroupRMSPercentage3SecAggregation10MinStart = new Dictionary<int, AggregationData>();
                _calculatedDataHarmonicSubGroupRMSPercentage3SecAggregation = new Dictionary<int, CalculatedDataAggregationHarmonic>();
            }
            // A repeated registration clears the holder and drops any pending 10-minute start
            // value, so stale data from the earlier setup is not applied to the first new
            // interval.
            if (_calculatedDataHarmonicSubGroupRMSPercentage3SecAggregation.ContainsKey(harmonicNumber))
            {
                _calculatedDataHarmonicSubGroupRMSPercentage3SecAggregation[harmonicNumber].Clear();
                // ContainsKey guards the Remove, because a pending start value may not exist for
                // this harmonic.
                if (_harmonicSubGroupRMSPercentage3SecAggregation10MinStart.ContainsKey(harmonicNumber))
                    _harmonicSubGroupRMSPercentage3SecAggregation10MinStart.Remove(harmonicNumber);
            }
            else
            {
                // A new harmonic gets an accumulator and a holder under the same key.
                // SummUpSubGroupHRMSPercentage3SecAggregation indexes both dictionaries with that
                // key and would throw if either entry were missing.
                AggregationData rmsAggregation = new RMSAggregationData(true);
                CalculatedDataAggregationHarmonic CalcAggregationData = new CalculatedDataAggregationHarmonic(numberOfGroups, AvgType);
                _harmonicSubGroupRMSPercentage3SecAggregation.Add(harmonicNumber, rmsAggregation);
                _calculatedDataHarmonicSubGroupRMSPercentage3SecAggregation.Add(harmonicNumber, CalcAggregationData);
            }
            // The quantity and the time bindings are applied on every call, for new and for
            // repeated registrations alike.
            _calculatedDataHarmonicSubGroupRMSPercentage3SecAggregation[harmonicNumber].AddQuantity(quantity);
            // The holder receives the shared 3-second interval bounds, so all 3-second holders
            // report the same interval.
            _calculatedDataHarmonicSubGroupRMSPercentage3SecAggregation[harmonicNumber].StartTimeInterval = _threeSecondsStartTimeInterval;
            _calculatedDataHarmonicSubGroupRMSPercentage3SecAggregation[harmonicNumber].EndTimeInterval = _threeSecondsEndTimeInterval;
            // Assigns the shared time-list fields themselves (note the field name
            // _treeSecondsStartTimeList) rather than building new lists here.
            _calculatedDataHarmonicSubGroupRMSPercentage3SecAggregation[harmonicNumber].StartTimeList = _treeSecondsStartTimeList;
            _calculatedDataHarmonicSubGroupRMSPercentage3SecAggregation[harmonicNumber].EndTimeList = _threeSecondsEndTimeList;
        }


        /// <summary>
        /// Per-harmonic counterpart of the 3-second all-harmonics loop, for one registered harmonic
        /// number. The key must first have been added by
        /// InitializeCalculatedDataSubGroupHRMSPercentage3SecAggregation.
        /// </summary>
        public void SummUpSubGroupHRMSPercentage3SecAggregation(int harmonicNumber, bool doCloseCalculatedData)
        {
            if (_isThreeSecondsFull)
            {
                // Status, Aggregate and the value read all happen before the accumulator is reset,
                // in the same order as the all-harmonics loop.
                _calculatedDataHarmonicSubGroupRMSPercentage3SecAggregation[harmonicNumber].Status = _threeSecondsStatus;
                _harmonicSubGroupRMSPercentage3SecAggregation[harmonicNumber].Aggregate(_threeSecondsCounter);
                double currentValue = _harmonicSubGroupRMSPercentage3SecAggregation[harmonicNumber].AggregationValue;
                // This uses the same reset rule as the all-harmonics loop: a pending 10-minute
                // start value is loaded and consumed; if there is none and the ten-minute-synced
                // counter is 0, the accumulator is cleared.
                if (_harmonicSubGroupRMSPercentage3SecAggregation10MinStart.ContainsKey(harmonicNumber))
                {
                    _harmonicSubGroupRMSPercentage3SecAggregation[harmonicNumber].UpdateNewData(_harmonicSubGroupRMSPercentage3SecAggregation10MinStart[harmonicNumber]);
                    _harmonicSubGroupRMSPercentage3SecAggregation10MinStart.Remove(harmonicNumber);
                }
                else if (_threeSecondsCounterSyncToTenMin == 0)
                    _harmonicSubGroupRMSPercentage3SecAggregation[harmonicNumber].Clear();

                // The holder's SummUp is given the close flag, so closing happens inside it when
                // the interval was full. The else branch below closes only when the interval was
                // not full.
                _calculatedDataHarmonicSubGroupRMSPercentage3SecAggregation[harmonicNumber].SummUp(currentValue, _threeSecondsDurationInSeconds, doCloseCalculatedData,0);
            }
            else if (doCloseCalculatedData)
                _calculatedDataHarmonicSubGroupRMSPercentage3SecAggregation[harmonicNumber].CloseCalculatedData();
        }


        /// <summary>
        /// Sets up the single all-harmonics holder for 3-second subgroup percentages, sized for 50
        /// harmonics. It creates the subgroup dictionaries itself, but its first-use test is
        /// whether the holder is null rather than a flag.
        /// </summary>
        public void InitializeCalculatedDataSubGroupAllHRMSPercentage3SecAggregation(QuantityEnum quantity, int numberOfGroups, AvgCalculationType avgType)
        {
            // On first use this creates the dictionaries and the holder, and registers the
            // matching SummUp method in the delegate list, so the aggregation loop calls it with
            // no per-harmonic call.
            if (_calculatedDataHarmonicSubGroupAllRMSPercentage3SecAggregation == null)
            {
                _isHarmonicSubGroupRMSPercentage3SecAggregationNeeded = true;
                _harmonicSubGroupRMSPercentage3SecAggregation = new Dictionary<int, AggregationData>();
                _harmonicSubGroupRMSPercentage3SecAggregation10MinStart = new Dictionary<int, AggregationData>();
                _calculatedDataHarmonicSubGroupAllRMSPercentage3SecAggregation = new CalculatedDataAggregationAllHarmonic(50, numberOfGroups, avgType);
                // The delegate is added only inside this first-use block, so repeated
                // initialization never registers the same SummUp twice.
                delegate_SummUpAggregationParameters delSummUp = new delegate_SummUpAggregationParameters(SummUpHarmonicSubGroupAllRMSPercentage3SecAggregation);
                _aggregationDelegetas.Add(delSummUp);
            }
            // Unlike the 10-minute initializers, which always clear their holder, this one clears
            // it only when IsResetValuesNeeded is set.
            if (IsResetValuesNeeded)
                _calculatedDataHarmonicSubGroupAllRMSPercentage3SecAggregation.Clear();

            _calculatedDataHarmonicSubGroupAllRMSPercentage3SecAggregation.AddQuantity(quantity);
            _calculatedDataHarmonicSubGroupAllRMSPercentage3SecAggregation.StartTimeInterval = _threeSecondsStartTimeInterval;
            _calculatedDataHarmonicSubGroupAllRMSPercentage3SecAggregation.EndTimeInterval = _threeSecondsEndTimeInterval;
            _calculatedDataHarmonicSubGroupAllRMSPercentage3SecAggregation.StartTimeList = _treeSecondsStartTimeList;
            _calculatedDataHarmonicSubGroupAllRMSPercentage3SecAggregation.EndTimeList = _threeSecondsEndTimeList;
        }


        /// <summary>
        /// Reached through the delegate list. It walks every accumulator in the subgroup dictionary
        /// and writes each one into the all-harmonics subgroup holder, in the same way as the
        /// harmonic-group 3-second loop above.
        /// </summary>
        public void SummUpHarmonicSubGroupAllRMSPercentage3SecAggregation(bool doCloseCalculatedData)
        {
            if (_isThreeSecondsFull)
            {
                _calculatedDataHarmonicSubGroupAllRMSPercentage3SecAggregation.Status = _threeSecondsStatus;

                // Iterates the same subgroup accumulator dictionary that the per-harmonic subgroup
                // initializer fills, so every harmonic registered there is included here.
                foreach (KeyValuePair<int, AggregationData> item in _harmonicSubGroupRMSPercentage3SecAggregation)
                {
                    item.Value.Aggregate(_threeSecondsCounter);
                    double currentValue = item.Value.AggregationValue;
                    AggregationData data;

                    // TryGetValue fetches and tests the pending 10-minute start value in one
                    // lookup. Once used, the value is removed; otherwise the accumulator is
                    // cleared when the ten-minute-synced counter is 0.
                    if (_harmonicSubGroupRMSPercentage3SecAggregation10MinStart.TryGetValue(item.Key, out data))
                    {
                        _harmonicSubGroupRMSPercentage3SecAggregation[item.Key].UpdateNewData(data);
                        _harmonicSubGroupRMSPercentage3SecAggregation10MinStart.Remove(item.Key);
                    }
                    else if (_threeSecondsCounterSyncToTenMin == 0)
                        item.Value.Clear();

                    currentValue = CheckPercentageFromNominal(currentValue, _currentMinimumNominalPercentage);
                    _calculatedDataHarmonicSubGroupAllRMSPercentage3SecAggregation.SummUp(item.Key, currentValue, _threeSecondsDurationInSeconds);
                }
                // The interval duration is added once after all harmonics have been summed.
                _calculatedDataHarmonicSubGroupAllRMSPercentage3SecAggregation.AddDuration(_threeSecondsDurationInSeconds);
            }
            // Close requests are honoured whether or not the 3-second interval was full.
            if (doCloseCalculatedData)
                _calculatedDataHarmonicSubGroupAllRMSPercentage3SecAggregation.CloseCalculatedData();
        }


        /// <summary>
        /// Registers one harmonic number for 10-minute group RMS aggregation, using the 10-minute
        /// interval bounds and time lists instead of the 3-second ones.
        /// </summary>
        public void InitializeCalculatedDataHarmonicGroupRMS10MinAggregation(int HarmonicNumber, QuantityEnum quantity, int numberOfGroups, AvgCalculationType AvgType)
        {
            // This flag is shared with
            // InitializeCalculatedDataHarmonicGroupAllRMS10MinAggregation, so the accumulator
            // dictionary is created by whichever of the two runs first.
            if (!_isHarmonicGroupRMS10MinAggregationNeeded)
            {
                _isHarmonicGroupRMS10MinAggregationNeeded = true;
                _isSummUpHarmonicGroupRMS10MinAggregation = true;
                _harmonicGroupRMS10MinAggregation = new Dictionary<int, AggregationData>();
                _calculatedDataGroupHRMS10MinAggregation = new Dictionary<int, CalculatedDataAggregationHarmonic>();
            }
            // A repeated registration only clears the holder. This 10-minute path has no pending
            // start dictionary to clean up.
            if (_calculatedDataGroupHRMS10MinAggregation.ContainsKey(HarmonicNumber))
                _calculatedDataGroupHRMS10MinAggregation[HarmonicNumber].Clear();
            else
            {
                AggregationData rmsAggregation = new RMSAggregationData(true);
                CalculatedDataAggregationHarmonic CalcAggregationData = new CalculatedDataAggregationHarmonic(numberOfGroups, AvgType);
                _harmonicGroupRMS10MinAggregation.Add(HarmonicNumber, rmsAggregation);
                _calculatedDataGroupHRMS10MinAggregation.Add(HarmonicNumber, CalcAggregationData);
            }
            _calculatedDataGroupHRMS10MinAggregation[HarmonicNumber].AddQuantity(quantity);
            _calculatedDataGroupHRMS10MinAggregation[HarmonicNumber].StartTimeInterval = _tenMinStartTimeInterval;
            _calculatedDataGroupHRMS10MinAggregation[HarmonicNumber].EndTimeInterval = _tenMinEndTimeInterval;
            _calculatedDataGroupHRMS10MinAggregation[HarmonicNumber].StartTimeList = _tenMinStartTimeList;
            _calculatedDataGroupHRMS10MinAggregation[HarmonicNumber].EndTimeList = _tenMinEndTimeList;
        }

        /// <summary>
        /// At a full 10-minute interval, this writes the aggregated value for one harmonic and
        /// always closes the holder through SummUp.
        /// </summary>
        public void SummUpHarmonicGroupRMS10MinAggregation(int harmonicNumber, bool doCloseCalculatedData)
        {
            if (_isTenMinFull)
            {
                // In suppress mode the holder is not updated, so no value is reported for this
                // interval, but the accumulator is still cleared below.
                if (!_isSuppressMode)
                {
                    _calculatedDataGroupHRMS10MinAggregation[harmonicNumber].Status = _tenMinStatus;

                    _harmonicGroupRMS10MinAggregation[harmonicNumber].Aggregate(_tenMinCounter);
                    double currentValue = _harmonicGroupRMS10MinAggregation[harmonicNumber].AggregationValue;
                    currentValue = CheckPercentageFromNominal(currentValue, _currentMinimumNominalPercentage);
                    // The close argument is passed as true, so a full interval always closes the
                    // holder whatever doCloseCalculatedData says. The flag is used only in the
                    // not-full branch.
                    _calculatedDataGroupHRMS10MinAggregation[harmonicNumber].SummUp(currentValue, _tenMinDurationInSec, true,0);
                }
                // This clear runs whether or not suppress mode is on, so the next 10-minute
                // interval starts from empty sums either way.
                _harmonicGroupRMS10MinAggregation[harmonicNumber].Clear();
            }
            else if (doCloseCalculatedData)
                _calculatedDataGroupHRMS10MinAggregation[harmonicNumber].CloseCalculatedData();
        }


        /// <summary>
        /// Sets up the all-harmonics 10-minute group RMS holder for 50 harmonics and registers its
        /// SummUp in the delegate list.
        /// </summary>
        public void InitializeCalculatedDataHarmonicGroupAllRMS10MinAggregation(QuantityEnum quantity, int numberOfGroups, AvgCalculationType AvgType)
        {
            // The accumulator dictionary starts empty here. Only keys added to it by other code
            // will be aggregated in SummUpHarmonicGroupAllRMS10MinAggregation.
            if (!_isHarmonicGroupRMS10MinAggregationNeeded)
            {
                _isHarmonicGroupRMS10MinAggregationNeeded = true;
                _harmonicGroupRMS10MinAggregation = new Dictionary<int, AggregationData>();
                _calculatedDataGroupAllHRMS10MinAggregation = new CalculatedDataAggregationAllHarmonic(50, numberOfGroups, AvgType);
                // The SummUp is registered only on first use, so it appears once in
                // _aggregationDelegetas.
                delegate_SummUpAggregationParameters delSumUp = new delegate_SummUpAggregationParameters(SummUpHarmonicGroupAllRMS10MinAggregation);
                _aggregationDelegetas.Add(delSumUp);
            }
            // The 10-minute all-harmonics holder is always cleared on initialization, before the
            // quantity and the time bindings are applied.
            _calculatedDataGroupAllHRMS10MinAggregation.Clear();
            _calculatedDataGroupAllHRMS10MinAggregation.AddQuantity(quantity);
            _calculatedDataGroupAllHRMS10MinAggregation.StartTimeInterval = _tenMinStartTimeInterval;
            _calculatedDataGroupAllHRMS10MinAggregation.EndTimeInterval = _tenMinEndTimeInterval;
            _calculatedDataGroupAllHRMS10MinAggregation.StartTimeList = _tenMinStartTimeList;
            _calculatedDataGroupAllHRMS10MinAggregation.EndTimeList = _tenMinEndTimeList;
        }


        /// <summary>
        /// At a full 10-minute interval, this reduces every group accumulator, clears each one
        /// straight after reading it, and writes all results into the all-harmonics holder.
        /// </summary>
        public void SummUpHarmonicGroupAllRMS10MinAggregation(bool doCloseCalculatedData)
        {
            if (_isTenMinFull)
            {

                // Suppress mode skips the output completely but still clears every accumulator, so
                // suppressed data does not carry into the next interval.
                if (!_isSuppressMode)
                {
                    _calculatedDataGroupAllHRMS10MinAggregation.Status = _tenMinStatus;
                    foreach (KeyValuePair<int, AggregationData> item in _harmonicGroupRMS10MinAggregation)
                    {
                        item.Value.Aggregate(_tenMinCounter);
                        double currentValue = item.Value.AggregationValue;
                        // Each accumulator is cleared right after its value is read. The 10-minute
                        // loops do not reload a pending start value the way the 3-second loops do.
                        item.Value.Clear();
                        currentValue = CheckPercentageFromNominal(currentValue, _currentMinimumNominalPercentage);
                        _calculatedDataGroupAllHRMS10MinAggregation.SummUp(item.Key, currentValue, _tenMinDurationInSec);


                    }
                    _calculatedDataGroupAllHRMS10MinAggregation.AddDuration(_tenMinDurationInSec);
                    // The holder is closed inside the full-interval branch. If
                    // doCloseCalculatedData is also true, CloseCalculatedData is called a second
                    // time below.
                    _calculatedDataGroupAllHRMS10MinAggregation.CloseCalculatedData();
                }
                else
                    foreach (AggregationData item in _harmonicGroupRMS10MinAggregation.Values)
                        item.Clear();
            }
            // This close applies to both full and not-full intervals, with no check of whether the
            // holder was already closed above.
            if (doCloseCalculatedData)
                _calculatedDataGroupAllHRMS10MinAggregation.CloseCalculatedData();
        }





        /// <summary>
        /// Registers one harmonic number for 10-minute subgroup RMS aggregation. It follows the
        /// same create-or-clear pattern as the 10-minute group initializer, using the
        /// _HRMSSubGroup10MinAggregation dictionary.
        /// </summary>
        public void InitializeCalculatedDataSubGroupHRMS10MinAggregation(int harmonicNumber, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity, int numberOfGroups, AvgCalculationType avgType)
        {
            // The first-use flag is shared with the all-harmonics subgroup 10-minute initializer,
            // so both use one accumulator dictionary.
            if (!_isSubGroupHRMS10MinAggregationNeeded)
            {
                _isSubGroupHRMS10MinAggregationNeeded = true;
                _isSummUpSubGroupHRMS10MinAggregation = true;
                _HRMSSubGroup10MinAggregation = new Dictionary<int, AggregationData>();
                _calculatedDataSubGroupHRMS10MinAggregation = new Dictionary<int, CalculatedDataAggregationHarmonic>();
            }
            // An existing harmonic keeps its accumulator and has only its holder cleared. A new
            // harmonic gets a new accumulator and holder pair.
            if (_calculatedDataSubGroupHRMS10MinAggregation.ContainsKey(harmonicNumber))
                _calculatedDataSubGroupHRMS10MinAggregation[harmonicNumber].Clear();
            else
            {
                AggregationData rmsAggregation = new RMSAggregationData(true);
                CalculatedDataAggregationHarmonic CalcAggregationData = new CalculatedDataAggregationHarmonic(numberOfGroups, avgType);
                _HRMSSubGroup10MinAggregation.Add(harmonicNumber, rmsAggregation);
                _calculatedDataSubGroupHRMS10MinAggregation.Add(harmonicNumber, CalcAggregationData);
            }
            _calculatedDataSubGroupHRMS10MinAggregation[harmonicNumber].AddQuantity(quantity);
            _calculatedDataSubGroupHRMS10MinAggregation[harmonicNumber].StartTimeInterval = _tenMinStartTimeInterval;
            _calculatedDataSubGroupHRMS10MinAggregation[harmonicNumber].EndTimeInterval = _tenMinEndTimeInterval;
            _calculatedDataSubGroupHRMS10MinAggregation[harmonicNumber].StartTimeList = _tenMinStartTimeList;
            _calculatedDataSubGroupHRMS10MinAggregation[harmonicNumber].EndTimeList = _tenMinEndTimeList;
        }

        /// <summary>
        /// Per-harmonic 10-minute subgroup summation. It has the same flow as
        /// SummUpHarmonicGroupRMS10MinAggregation: suppress mode skips the output but not the
        /// clear.
        /// </summary>
        public void SummUpSubGroupHRMS10MinAggregation(int harmonicNumber, bool doCloseCalculatedData)
        {
            if (_isTenMinFull)
            {

                if (!_isSuppressMode)
                {
                    _calculatedDataSubGroupHRMS10MinAggregation[harmonicNumber].Status = _tenMinStatus;

                    _HRMSSubGroup10MinAggregation[harmonicNumber].Aggregate(_tenMinCounter);
                    double currentValue = _HRMSSubGroup10MinAggregation[harmonicNumber].AggregationValue;
                    currentValue = CheckPercentageFromNominal(currentValue, _currentMinimumNominalPercentage);
                    // Passing true closes the holder on every full interval. doCloseCalculatedData
                    // matters only when the interval is not full.
                    _calculatedDataSubGroupHRMS10MinAggregation[harmonicNumber].SummUp(currentValue, _tenMinDurationInSec, true,0);
                }
                // The accumulator is cleared after every full interval, whether or not suppress
                // mode is on.
                _HRMSSubGroup10MinAggregation[harmonicNumber].Clear();
            }
            else if (doCloseCalculatedData)
                _calculatedDataSubGroupHRMS10MinAggregation[harmonicNumber].CloseCalculatedData();
        }


        /// <summary>
        /// Sets up the all-harmonics 10-minute subgroup holder. On first use it also fills the
        /// accumulator dictionary for harmonics 1 through 50.
        /// </summary>
        public void InitializeCalculatedDataSubGroupAllHRMS10MinAggregation(QuantityEnum quantity, int numberOfGroups, AvgCalculationType AvgType)
        {
            if (!_isSubGroupHRMS10MinAggregationNeeded)
            {
                _isSubGroupHRMS10MinAggregationNeeded = true;
                _HRMSSubGroup10MinAggregation = new Dictionary<int, AggregationData>();
                _calculatedDataSubGroupAllHRMS10MinAggregation = new CalculatedDataAggregationAllHarmonic(50, numberOfGroups, AvgType);
                // i runs from 0 to 49 and the key is i + 1, so the keys added are 1 to 50.
                // ContainsKey skips any key that already exists.
                for (int i = 0; i < 50; i++)
                {
                    if (!_HRMSSubGroup10MinAggregation.ContainsKey(i + 1))
                    {
                        AggregationData rmsAggregation = new RMSAggregationData(true);
                        _HRMSSubGroup10MinAggregation.Add(i + 1, rmsAggregation);
                    }
                }
                // The delegate is registered once, on first use, like the other all-harmonics
                // initializers.
                delegate_SummUpAggregationParameters delSumUp = new delegate_SummUpAggregationParameters(SummUpSubGroupAllHRMS10MinAggregation);
                _aggregationDelegetas.Add(delSumUp);
            }
            // The holder is cleared on every call, so re-initialization discards the partial
            // interval.
            _calculatedDataSubGroupAllHRMS10MinAggregation.Clear();
            _calculatedDataSubGroupAllHRMS10MinAggregation.AddQuantity(quantity);
            _calculatedDataSubGroupAllHRMS10MinAggregation.StartTimeInterval = _tenMinStartTimeInterval;
            _calculatedDataSubGroupAllHRMS10MinAggregation.EndTimeInterval = _tenMinEndTimeInterval;
            _calculatedDataSubGroupAllHRMS10MinAggregation.StartTimeList = _tenMinStartTimeList;
            _calculatedDataSubGroupAllHRMS10MinAggregation.EndTimeList = _tenMinEndTimeList;
        }


        /// <summary>
        /// All-harmonics 10-minute subgroup summation. It tracks whether the holder was already
        /// closed, so that a close request does not close it a second time.
        /// </summary>
        public void SummUpSubGroupAllHRMS10MinAggregation(bool doCloseCalculatedData)
        {
            // This flag starts false and becomes true only when the non-suppressed full-interval
            // branch has closed the holder.
            bool calculatedDataClosed = false;
            if (_isTenMinFull)
            {

                if (!_isSuppressMode)
                {
                    _calculatedDataSubGroupAllHRMS10MinAggregation.Status = _tenMinStatus;
                    foreach (KeyValuePair<int, AggregationData> item in _HRMSSubGroup10MinAggregation)
                    {
                        item.Value.Aggregate(_tenMinCounter);
                        double currentValue = item.Value.AggregationValue;
                        item.Value.Clear();
                        currentValue = CheckPercentageFromNominal(currentValue, _currentMinimumNominalPercentage);
                        _calculatedDataSubGroupAllHRMS10MinAggregation.SummUp(item.Key, currentValue, _tenMinDurationInSec);
                    }
                    _calculatedDataSubGroupAllHRMS10MinAggregation.AddDuration(_tenMinDurationInSec);
                    _calculatedDataSubGroupAllHRMS10MinAggregation.CloseCalculatedData();
                    calculatedDataClosed = true;//The calculated data already closed. No need to close it again.
                }
                else
                    foreach (AggregationData item in _HRMSSubGroup10MinAggregation.Values)
                        item.Clear();
            }
            // A close request is carried out only if the holder was not already closed in this
            // call. For example, at a full, non-suppressed interval with doCloseCalculatedData
            // true, CloseCalculatedData runs once.
            if (doCloseCalculatedData && calculatedDataClosed == false)
                _calculatedDataSubGroupAllHRMS10MinAggregation.CloseCalculatedData();
        }



        /// <summary>
        /// Registers one harmonic number for 10-minute group percentage aggregation. It uses the
        /// same create-or-clear pattern and the 10-minute time bindings as the other per-harmonic
        /// 10-minute initializers.
        /// </summary>
        public void InitializeCalculatedDataHarmonicGroupRMSPercentage10MinAggregation(int harmonicNumber, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity, int numberOfGroups, AvgCalculationType avgType)
        {
            if (!_isHarmonicGroupRMSPercentage10MinAggregationNeeded)
            {
                _isHarmonicGroupRMSPercentage10MinAggregationNeeded = true;
                _isSummUpHarmonicGroupRMSPercentage10MinAggregation = true;
                _harmonicGroupRMSPercentage10MinAggregation = new Dictionary<int, AggregationData>();
                _calculatedDataHarmonicGroupRMSPercentage10MinAggregation = new Dictionary<int, CalculatedDataAggregationHarmonic>();
            }
            // A repeated harmonic keeps its existing accumulator, and only its holder is cleared.
            if (_calculatedDataHarmonicGroupRMSPercentage10MinAggregation.ContainsKey(harmonicNumber))
                _calculatedDataHarmonicGroupRMSPercentage10MinAggregation[harmonicNumber].Clear();
            else
            {
                AggregationData rmsAggregation = new RMSAggregationData(true);
                CalculatedDataAggregationHarmonic CalcAggregationData = new CalculatedDataAggregationHarmonic(numberOfGroups, avgType);
                _harmonicGroupRMSPercentage10MinAggregation.Add(harmonicNumber, rmsAggregation);
                _calculatedDataHarmonicGroupRMSPercentage10MinAggregation.Add(harmonicNumber, CalcAggregationData);
            }
            _calculatedDataHarmonicGroupRMSPercentage10MinAggregation[harmonicNumber].AddQuantity(quantity);
            _calculatedDataHarmonicGroupRMSPercentage10MinAggregation[harmonicNumber].StartTimeInterval = _tenMinStartTimeInterval;
            _calculatedDataHarmonicGroupRMSPercentage10MinAggregation[harmonicNumber].EndTimeInterval = _tenMinEndTimeInterval;
            _calculatedDataHarmonicGroupRMSPercentage10MinAggregation[harmonicNumber].StartTimeList = _tenMinStartTimeList;
            _calculatedDataHarmonicGroupRMSPercentage10MinAggregation[harmonicNumber].EndTimeList = _tenMinEndTimeList;
        }

        /// <summary>
        /// Per-harmonic 10-minute percentage summation. When not suppressed, it aggregates, checks
        /// the value against the minimum nominal percentage, writes it and closes.
        /// </summary>
        public void SummUpHarmonicGroupRMSPercentage10MinAggregation(int HarmonicNumber, bool doCloseCalculatedData)
        {
            if (_isTenMinFull)
            {
                if (!_isSuppressMode)
                {
                    _calculatedDataHarmonicGroupRMSPercentage10MinAggregation[HarmonicNumber].Status = _tenMinStatus;
                    _harmonicGroupRMSPercentage10MinAggregation[HarmonicNumber].Aggregate(_tenMinCounter);
                    double currentValue = _harmonicGroupRMSPercentage10MinAggregation[HarmonicNumber].AggregationValue;
                    currentValue = CheckPercentageFromNominal(currentValue, _currentMinimumNominalPercentage);
                    _calculatedDataHarmonicGroupRMSPercentage10MinAggregation[HarmonicNumber].SummUp(currentValue, _tenMinDurationInSec, true,0);
                }
                // Runs in both the suppressed and the non-suppressed case, so the next 10-minute
                // interval starts empty.
                _harmonicGroupRMSPercentage10MinAggregation[HarmonicNumber].Clear();
            }
            else if (doCloseCalculatedData)
                _calculatedDataHarmonicGroupRMSPercentage10MinAggregation[HarmonicNumber].CloseCalculatedData();
        }


        /// <summary>
        /// Sets up the all-harmonics 10-minute group percentage holder. On first use it fills the
        /// accumulator dictionary.
        /// </summary>
        public void InitializeCalculatedDataHarmonicGroupAllRMSPercentage10MinAggregation(QuantityEnum quantity, int numberOfGroups, AvgCalculationType AvgType)
        {
            if (!_isHarmonicGroupRMSPercentage10MinAggregationNeeded)
            {
                _isHarmonicGroupRMSPercentage10MinAggregationNeeded = true;
                _harmonicGroupRMSPercentage10MinAggregation = new Dictionary<int, AggregationData>();
                _calculatedDataHarmonicGroupAllRMSPercentage10MinAggregation = new CalculatedDataAggregationAllHarmonic(50, numberOfGroups, AvgType);
                // i starts at 1 and the key is i + 1, so this loop creates accumulators for keys 2
                // through 50. Keys that already exist are left as they are.
                for (int i = 1; i < 50; i++)
                {
                    if (!_harmonicGroupRMSPercentage10MinAggregation.ContainsKey(i + 1))
                    {
                        AggregationData rmsAggregation = new RMSAggregationData(true);
                        _harmonicGroupRMSPercentage10MinAggregation.Add(i + 1, rmsAggregation);
                    }
                }
                // The SummUp is registered in the delegate list only once, inside the first-use
                // block.
                delegate_SummUpAggregationParameters delSumUp = new delegate_SummUpAggregationParameters(SummUpHarmonicGroupAllRMSPercentage10MinAggregation);
                _aggregationDelegetas.Add(delSumUp);
            }
            _calculatedDataHarmonicGroupAllRMSPercentage10MinAggregation.Clear();
            _calculatedDataHarmonicGroupAllRMSPercentage10MinAggregation.AddQuantity(quantity);
            _calculatedDataHarmonicGroupAllRMSPercentage10MinAggregation.StartTimeInterval = _tenMinStartTimeInterval;
            _calculatedDataHarmonicGroupAllRMSPercentage10MinAggregation.EndTimeInterval = _tenMinEndTimeInterval;
            _calculatedDataHarmonicGroupAllRMSPercentage10MinAggregation.StartTimeList = _tenMinStartTimeList;
            _calculatedDataHarmonicGroupAllRMSPercentage10MinAggregation.EndTimeList = _tenMinEndTimeList;
        }


        /// <summary>
        /// All-harmonics 10-minute group percentage summation, with the same flow as
        /// SummUpHarmonicGroupAllRMS10MinAggregation.
        /// </summary>
        public void SummUpHarmonicGroupAllRMSPercentage10MinAggregation(bool doCloseCalculatedData)
        {
            if (_isTenMinFull)
            {

                if (!_isSuppressMode)
                {
                    _calculatedDataHarmonicGroupAllRMSPercentage10MinAggregation.Status = _tenMinStatus;
                    // Every key in the percentage accumulator dictionary is aggregated, cleared
                    // and written into the holder under its harmonic key.
                    foreach (KeyValuePair<int, AggregationData> item in _harmonicGroupRMSPercentage10MinAggregation)
                    {
                        item.Value.Aggregate(_tenMinCounter);
                        double currentValue = item.Value.AggregationValue;
                        item.Value.Clear();
                        currentValue = CheckPercentageFromNominal(currentValue, _currentMinimumNominalPercentage);
                        _calculatedDataHarmonicGroupAllRMSPercentage10MinAggregation.SummUp(item.Key, currentValue, _tenMinDurationInSec);
                    }
                    _calculatedDataHarmonicGroupAllRMSPercentage10MinAggregation.AddDuration(_tenMinDurationInSec);
                    // Closed here after the duration is added. A true doCloseCalculatedData closes
                    // the holder again below.
                    _calculatedDataHarmonicGroupAllRMSPercentage10MinAggregation.CloseCalculatedData();
                }
                else
                    foreach (AggregationData item in _harmonicGroupRMSPercentage10MinAggregation.Values)
                        item.Clear();
            }
            // Unlike the subgroup version, this close is not guarded by a closed-already flag.
            if (doCloseCalculatedData)
                _calculatedDataHarmonicGroupAllRMSPercentage10MinAggregation.CloseCalculatedData();
        }
    }
}
