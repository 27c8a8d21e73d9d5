/*
 * Builds interval results for several signal quantities: eight on the shared ten-minute interval
 * and five on the shared three-second interval. Each quantity has an Initialize method and a
 * SummUp method. The first call to Initialize does four things: it creates an RMSAggregationData
 * accumulator and a CalculatedDataAggregation result holder, sets a needed flag, and registers the
 * matching SummUp in _aggregationDelegetas. Every call then attaches the quantity and copies in
 * the current interval bounds and time lists. Each delegate is added only inside its Initialize,
 * after the fields that SummUp uses have been created. When its interval is full, SummUp
 * aggregates the accumulator over the interval counter, passes the value to the result holder and
 * resets the accumulator; otherwise it can only close the result data.
 */
using System;
using System.Linq;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Server.MathProcessor.ClassACalculation.Aggregation;

namespace FENROBEX.Server.MathProcessor.ClassACalculation.Signals
{
    public partial class SignalAggregation
    {
        #region Initializer

        #region 10Min THD_ODD

        /// <summary>
        /// Prepares the ten-minute odd THD aggregation for a quantity. numberOfGroups and AvgType
        /// only take effect on the first call, because later calls skip the creation block and keep
        /// the existing CalculatedDataAggregation. A different group count or average type passed
        /// later is not applied.
        /// </summary>
        public void InitializeCalculatedDataTHDOdd10MinAggregation(QuantityEnum quantity, int numberOfGroups, AvgCalculationType AvgType)
        {
            // The needed flag makes creation and delegate registration happen once, so
            // SummUpTHDOdd10MinAggregation is added to _aggregationDelegetas a single time however
            // often this method runs.
            if (!_isTHDOdd10MinAggregationNeeded)
            {
                // The accumulator that SummUpTHDOdd10MinAggregation reduces with Aggregate and
                // then clears after each full ten-minute interval.
                _THDOdd10MinAggregation = new RMSAggregationData(false);
                _calculatedDataTHDOdd10MinAggregation = new CalculatedDataAggregation(numberOfGroups, AvgType);
                _isTHDOdd10MinAggregationNeeded = true;
                // SummUp for this quantity is driven through this delegate list, so registration
                // is what connects the initialized fields to the per-interval processing.
                delegate_SummUpAggregationParameters Handler = new delegate_SummUpAggregationParameters(SummUpTHDOdd10MinAggregation);
                _aggregationDelegetas.Add(Handler);
            }
            // Ten-minute result data is cleared on every call, not only the first, so each call
            // starts from a cleared holder before AddQuantity rather than building on the previous
            // state.
            _calculatedDataTHDOdd10MinAggregation.Clear();
            _calculatedDataTHDOdd10MinAggregation.AddQuantity(quantity);
            // Bounds and time lists are taken from the shared ten-minute fields as they stand at
            // the time of this call; every ten-minute initializer in this file assigns the same
            // four fields.
            _calculatedDataTHDOdd10MinAggregation.StartTimeInterval = _tenMinStartTimeInterval;
            _calculatedDataTHDOdd10MinAggregation.EndTimeInterval = _tenMinEndTimeInterval;
            _calculatedDataTHDOdd10MinAggregation.StartTimeList = _tenMinStartTimeList;
            _calculatedDataTHDOdd10MinAggregation.EndTimeList = _tenMinEndTimeList;
        }
        #endregion

        #region 10Min THD_EVEN

        /// <summary>
        /// Even THD counterpart of the odd THD initializer: one-time creation and registration
        /// guarded by the flag, then a clear, the quantity and the ten-minute timing on every call.
        /// </summary>
        public void InitializeCalculatedDataTHDEven10MinAggregation(QuantityEnum quantity, int numberOfGroups, AvgCalculationType AvgType)
        {
            if (!_isTHDEven10MinAggregationNeeded)
            {
                _THDEven10MinAggregation = new RMSAggregationData(false);
                _calculatedDataTHDEven10MinAggregation = new CalculatedDataAggregation(numberOfGroups, AvgType);
                _isTHDEven10MinAggregationNeeded = true;
                // Registers SummUpTHDEven10MinAggregation once; a second registration would make
                // the even THD value be summed up twice per interval.
                delegate_SummUpAggregationParameters Handler = new delegate_SummUpAggregationParameters(SummUpTHDEven10MinAggregation);
                _aggregationDelegetas.Add(Handler);
            }
            // Reset on every call, as for all ten-minute initializers.
            _calculatedDataTHDEven10MinAggregation.Clear();
            _calculatedDataTHDEven10MinAggregation.AddQuantity(quantity);
            _calculatedDataTHDEven10MinAggregation.StartTimeInterval = _tenMinStartTimeInterval;
            _calculatedDataTHDEven10MinAggregation.EndTimeInterval = _tenMinEndTimeInterval;
            _calculatedDataTHDEven10MinAggregation.StartTimeList = _tenMinStartTimeList;
            _calculatedDataTHDEven10MinAggregation.EndTimeList = _tenMinEndTimeList;
        }

        #endregion

        #region 10Min THD_I

        /// <summary>
        /// THD_I initializer, same flow as the THD initializers above. Its SummUp counterpart is
        /// SummUpTHDI10MinAggregation, which uses _THDI10MinAggregation created here.
        /// </summary>
        public void InitializeCalculatedDataTHDI10MinAggregation(QuantityEnum quantity, int numberOfGroups, AvgCalculationType AvgType)
        {
            if (!_isTHDI10MinAggregationNeeded)
            {
                _THDI10MinAggregation = new RMSAggregationData(false);
                _calculatedDataTHDI10MinAggregation = new CalculatedDataAggregation(numberOfGroups, AvgType);
                _isTHDI10MinAggregationNeeded = true;
                // Registered only on the first call, guarded by _isTHDI10MinAggregationNeeded.
                delegate_SummUpAggregationParameters Handler = new delegate_SummUpAggregationParameters(SummUpTHDI10MinAggregation);
                _aggregationDelegetas.Add(Handler);
            }
            _calculatedDataTHDI10MinAggregation.Clear();
            _calculatedDataTHDI10MinAggregation.AddQuantity(quantity);
            _calculatedDataTHDI10MinAggregation.StartTimeInterval = _tenMinStartTimeInterval;
            _calculatedDataTHDI10MinAggregation.EndTimeInterval = _tenMinEndTimeInterval;
            _calculatedDataTHDI10MinAggregation.StartTimeList = _tenMinStartTimeList;
            _calculatedDataTHDI10MinAggregation.EndTimeList = _tenMinEndTimeList;
        }

        #endregion

        #region 10Min K_FACTOR

        /// <summary>
        /// K-factor initializer; numberOfGroups and AvgType are only used when the flag is still
        /// false.
        /// </summary>
        public void InitializeCalculatedDataKFactor10MinAggregation(QuantityEnum quantity, int numberOfGroups, AvgCalculationType AvgType)
        {
            if (!_isKFactor10MinAggregationNeeded)
            {
                _kFactor10MinAggregation = new RMSAggregationData(false);
                _calculatedDataKFactor10MinAggregation = new CalculatedDataAggregation(numberOfGroups, AvgType);
                _isKFactor10MinAggregationNeeded = true;
                delegate_SummUpAggregationParameters Handler = new delegate_SummUpAggregationParameters(SummUpKFactor10MinAggregation);
                // Adds SummUpKFactor10MinAggregation to the delegate list exactly once per
                // instance.
                _aggregationDelegetas.Add(Handler);
            }
            _calculatedDataKFactor10MinAggregation.Clear();
            _calculatedDataKFactor10MinAggregation.AddQuantity(quantity);
            _calculatedDataKFactor10MinAggregation.StartTimeInterval = _tenMinStartTimeInterval;
            _calculatedDataKFactor10MinAggregation.EndTimeInterval = _tenMinEndTimeInterval;
            _calculatedDataKFactor10MinAggregation.StartTimeList = _tenMinStartTimeList;
            _calculatedDataKFactor10MinAggregation.EndTimeList = _tenMinEndTimeList;
        }

        #endregion

        #region 10Min CREST_FACTOR

        /// <summary>
        /// Crest-factor initializer, following the same once-create, always-reset pattern as the
        /// other ten-minute initializers.
        /// </summary>
        public void InitializeCalculatedDataCrestFactor10MinAggregation(QuantityEnum quantity, int numberOfGroups, AvgCalculationType AvgType)
        {
            if (!_isCrestFactor10MinAggregationNeeded)
            {
                _crestFactor10MinAggregation = new RMSAggregationData(false);
                _calculatedDataCrestFactor10MinAggregation = new CalculatedDataAggregation(numberOfGroups, AvgType);
                _isCrestFactor10MinAggregationNeeded = true;
                delegate_SummUpAggregationParameters Handler = new delegate_SummUpAggregationParameters(SummUpCrestFactor10MinAggregation);
                _aggregationDelegetas.Add(Handler);
            }
            // Clearing before AddQuantity means the quantity passed in this call is added to an
            // emptied holder.
            _calculatedDataCrestFactor10MinAggregation.Clear();
            _calculatedDataCrestFactor10MinAggregation.AddQuantity(quantity);
            _calculatedDataCrestFactor10MinAggregation.StartTimeInterval = _tenMinStartTimeInterval;
            _calculatedDataCrestFactor10MinAggregation.EndTimeInterval = _tenMinEndTimeInterval;
            _calculatedDataCrestFactor10MinAggregation.StartTimeList = _tenMinStartTimeList;
            _calculatedDataCrestFactor10MinAggregation.EndTimeList = _tenMinEndTimeList;
        }

        #endregion

        #region 10Min UNDERDEVIATION

        /// <summary>
        /// Under-deviation initializer. The accumulator created here holds the values that
        /// SummUpUnderDeviation10MinAggregation turns into a percentage of _nominalValue.
        /// </summary>
        public void InitializeCalculatedDataUnderDeviation10MinAggregation(QuantityEnum quantity, int numberOfGroups, AvgCalculationType AvgType)
        {
            if (!_isUnderDeviation10MinAggregationNeeded)
            {
                _underDeviation10MinAggregation = new RMSAggregationData(false);
                _calculatedDataUnderDeviation10MinAggregation = new CalculatedDataAggregation(numberOfGroups, AvgType);
                _isUnderDeviation10MinAggregationNeeded = true;
                delegate_SummUpAggregationParameters Handler = new delegate_SummUpAggregationParameters(SummUpUnderDeviation10MinAggregation);
                _aggregationDelegetas.Add(Handler);
            }
            // Cleared on every call, like the other ten-minute result holders.
            _calculatedDataUnderDeviation10MinAggregation.Clear();
            _calculatedDataUnderDeviation10MinAggregation.AddQuantity(quantity);
            _calculatedDataUnderDeviation10MinAggregation.StartTimeInterval = _tenMinStartTimeInterval;
            _calculatedDataUnderDeviation10MinAggregation.EndTimeInterval = _tenMinEndTimeInterval;
            _calculatedDataUnderDeviation10MinAggregation.StartTimeList = _tenMinStartTimeList;
            _calculatedDataUnderDeviation10MinAggregation.EndTimeList = _tenMinEndTimeList;
        }

        #endregion

        #region 10Min OVERDEVIATION

        /// <summary>
        /// Over-deviation initializer, mirroring the under-deviation one; its SummUp applies the
        /// same percentage conversion and clamping.
        /// </summary>
        public void InitializeCalculatedDataOverDeviation10MinAggregation(QuantityEnum quantity, int numberOfGroups, AvgCalculationType AvgType)
        {
            if (!_isOverDeviation10MinAggregationNeeded)
            {
                _overDeviation10MinAggregation = new RMSAggregationData(false);
                _calculatedDataOverDeviation10MinAggregation = new CalculatedDataAggregation(numberOfGroups, AvgType);
                _isOverDeviation10MinAggregationNeeded = true;
                // One registration per instance, guarded by
                // _isOverDeviation10MinAggregationNeeded.
                delegate_SummUpAggregationParameters Handler = new delegate_SummUpAggregationParameters(SummUpOverDeviation10MinAggregation);
                _aggregationDelegetas.Add(Handler);
            }
            _calculatedDataOverDeviation10MinAggregation.Clear();
            _calculatedDataOverDeviation10MinAggregation.AddQuantity(quantity);
            _calculatedDataOverDeviation10MinAggregation.StartTimeInterval = _tenMinStartTimeInterval;
            _calculatedDataOverDeviation10MinAggregation.EndTimeInterval = _tenMinEndTimeInterval;
            _calculatedDataOverDeviation10MinAggregation.StartTimeList = _tenMinStartTimeList;
            _calculatedDataOverDeviation10MinAggregation.EndTimeList = _tenMinEndTimeList;
        }

        #endregion

        #region 3Sec POSITIVE_SEQUENCE

        /// <summary>
        /// Three-second positive sequence initializer. Besides the accumulator and result holder,
        /// the first call also empties the pending data slot that SummUp uses to reseed the
        /// accumulator.
        /// </summary>
        public void InitializeCalculatedDataPositiveSequence3SecAggregation(QuantityEnum quantity, int numberOfGroups, AvgCalculationType AvgType)
        {
            if (!_isPositiveSequence3SecAggregationNeeded)
            {
                // Here the result holder is created before the accumulator; the order does not
                // matter because neither constructor uses the other object.
                _calculatedDataPositiveSequence3SecAggregation = new CalculatedDataAggregation(numberOfGroups, AvgType);
                _positiveSequence3SecAggregation = new RMSAggregationData(false);
                // A null slot makes SummUpPositiveSequence3SecAggregation clear the accumulator
                // instead of reseeding it on its first full interval.
                _positiveSequence3SecAggregation10MinStart = null;
                _isPositiveSequence3SecAggregationNeeded = true;
                delegate_SummUpAggregationParameters Handler = new delegate_SummUpAggregationParameters(SummUpPositiveSequence3SecAggregation);
                _aggregationDelegetas.Add(Handler);
            }
            // Unlike the ten-minute initializers, the result holder is cleared only when
            // IsResetValuesNeeded is true; otherwise it keeps its state across this call and the
            // quantity is added to it.
            if (IsResetValuesNeeded)
                _calculatedDataPositiveSequence3SecAggregation.Clear();
            _calculatedDataPositiveSequence3SecAggregation.AddQuantity(quantity);
            // Timing comes from the shared three-second fields; the start list field is
            // _treeSecondsStartTimeList while the end list is _threeSecondsEndTimeList.
            _calculatedDataPositiveSequence3SecAggregation.StartTimeInterval = _threeSecondsStartTimeInterval;
            _calculatedDataPositiveSequence3SecAggregation.EndTimeInterval = _threeSecondsEndTimeInterval;
            _calculatedDataPositiveSequence3SecAggregation.StartTimeList = _treeSecondsStartTimeList;
            _calculatedDataPositiveSequence3SecAggregation.EndTimeList = _threeSecondsEndTimeList;
        }
        #endregion

        #region 3Sec NEGATIVE_SEQUENCE

        /// <summary>
        /// Negative sequence counterpart of the positive sequence initializer, with the same
        /// conditional reset and three-second timing.
        /// </summary>
        public void InitializeCalculatedDataNegativeSequence3SecAggregation(QuantityEnum quantity, int numberOfGroups, AvgCalculationType AvgType)
        {
            if (!_isNegativeSequence3SecAggregationNeeded)
            {
                _calculatedDataNegativeSequence3SecAggregation = new CalculatedDataAggregation(numberOfGroups, AvgType);
                _negativeSequence3SecAggregation = new RMSAggregationData(false);
                // Starts with no pending reseed data, so the first full interval ends with a plain
                // Clear.
                _negativeSequence3SecAggregation10MinStart = null;
                _isNegativeSequence3SecAggregationNeeded = true;
                delegate_SummUpAggregationParameters Handler = new delegate_SummUpAggregationParameters(SummUpNegativeSequence3SecAggregation);
                _aggregationDelegetas.Add(Handler);
            }
            // Conditional reset, as for all three-second initializers.
            if (IsResetValuesNeeded)
                _calculatedDataNegativeSequence3SecAggregation.Clear();
            _calculatedDataNegativeSequence3SecAggregation.AddQuantity(quantity);
            _calculatedDataNegativeSequence3SecAggregation.StartTimeInterval = _threeSecondsStartTimeInterval;
            _calculatedDataNegativeSequence3SecAggregation.EndTimeInterval = _threeSecondsEndTimeInterval;
            _calculatedDataNegativeSequence3SecAggregation.StartTimeList = _treeSecondsStartTimeList;
            _calculatedDataNegativeSequence3SecAggregation.EndTimeList = _threeSecondsEndTimeList;
        }
        #endregion

        #region 3Sec ZERO_SEQUENCE

        /// <summary>
        /// Zero sequence three-second initializer, same flow as the positive sequence one.
        /// </summary>
        public void InitializeCalculatedDataZeroSequence3SecAggregation(QuantityEnum quantity, int numberOfGroups, AvgCalculationType AvgType)
        {
            if (!_isZeroSequence3SecAggregationNeeded)
            {
                _calculatedDataZeroSequence3SecAggregation = new CalculatedDataAggregation(numberOfGroups, AvgType);
                _zeroSequence3SecAggregation = new RMSAggregationData(false);
                // Empties the pending slot on first creation only; later calls leave any pending
                // data in place.
                _zeroSequence3SecAggregation10MinStart = null;
                _isZeroSequence3SecAggregationNeeded = true;
                delegate_SummUpAggregationParameters Handler = new delegate_SummUpAggregationParameters(SummUpZeroSequence3SecAggregation);
                _aggregationDelegetas.Add(Handler);
            }
            if (IsResetValuesNeeded)
                _calculatedDataZeroSequence3SecAggregation.Clear();
            _calculatedDataZeroSequence3SecAggregation.AddQuantity(quantity);
            _calculatedDataZeroSequence3SecAggregation.StartTimeInterval = _threeSecondsStartTimeInterval;
            _calculatedDataZeroSequence3SecAggregation.EndTimeInterval = _threeSecondsEndTimeInterval;
            _calculatedDataZeroSequence3SecAggregation.StartTimeList = _treeSecondsStartTimeList;
            _calculatedDataZeroSequence3SecAggregation.EndTimeList = _threeSecondsEndTimeList;
        }
        #endregion

        #region 3Sec UNBALANCE

        /// <summary>
        /// Unbalance three-second initializer, following the same creation, reset and timing steps.
        /// </summary>
        public void InitializeCalculatedDataUnbalance3SecAggregation(QuantityEnum quantity, int numberOfGroups, AvgCalculationType AvgType)
        {
            if (!_isUnbalance3SecAggregationNeeded)
            {
                _calculatedDataUnbalance3SecAggregation = new CalculatedDataAggregation(numberOfGroups, AvgType);
                _unbalance3SecAggregation = new RMSAggregationData(false);
                _unbalance3SecAggregation10MinStart = null;
                _isUnbalance3SecAggregationNeeded = true;
                // Registers SummUpUnbalance3SecAggregation once per instance.
                delegate_SummUpAggregationParameters Handler = new delegate_SummUpAggregationParameters(SummUpUnbalance3SecAggregation);
                _aggregationDelegetas.Add(Handler);
            }
            if (IsResetValuesNeeded)
                _calculatedDataUnbalance3SecAggregation.Clear();
            _calculatedDataUnbalance3SecAggregation.AddQuantity(quantity);
            _calculatedDataUnbalance3SecAggregation.StartTimeInterval = _threeSecondsStartTimeInterval;
            _calculatedDataUnbalance3SecAggregation.EndTimeInterval = _threeSecondsEndTimeInterval;
            _calculatedDataUnbalance3SecAggregation.StartTimeList = _treeSecondsStartTimeList;
            _calculatedDataUnbalance3SecAggregation.EndTimeList = _threeSecondsEndTimeList;
        }
        #endregion

        #region 3Sec ZERO_UNBALANCE

        /// <summary>
        /// Zero-unbalance three-second initializer; its guard flag is
        /// _IsZeroUnbalance3SecAggregationNeeded, capitalized unlike the other flags.
        /// </summary>
        public void InitializeCalculatedDataZeroUnbalance3SecAggregation(QuantityEnum quantity, int numberOfGroups, AvgCalculationType AvgType)
        {
            if (!_IsZeroUnbalance3SecAggregationNeeded)
            {
                _calculatedDataZeroUnbalance3SecAggregation = new CalculatedDataAggregation(numberOfGroups, AvgType);
                _zeroUnbalance3SecAggregation = new RMSAggregationData(false);
                // No pending reseed data at creation.
                _zeroUnbalance3SecAggregation10MinStart = null;
                _IsZeroUnbalance3SecAggregationNeeded = true;
                delegate_SummUpAggregationParameters Handler = new delegate_SummUpAggregationParameters(SummUpZeroUnbalance3SecAggregation);
                _aggregationDelegetas.Add(Handler);
            }
            // Holder is cleared only when IsResetValuesNeeded is set.
            if (IsResetValuesNeeded)
                _calculatedDataZeroUnbalance3SecAggregation.Clear();
            _calculatedDataZeroUnbalance3SecAggregation.AddQuantity(quantity);
            _calculatedDataZeroUnbalance3SecAggregation.StartTimeInterval = _threeSecondsStartTimeInterval;
            _calculatedDataZeroUnbalance3SecAggregation.EndTimeInterval = _threeSecondsEndTimeInterval;
            _calculatedDataZeroUnbalance3SecAggregation.StartTimeList = _treeSecondsStartTimeList;
            _calculatedDataZeroUnbalance3SecAggregation.EndTimeList = _threeSecondsEndTimeList;
        }
        #endregion

        #endregion

        #region SummUn

        #region 10Min THD_ODD

        /// <summary>
        /// Closes out the ten-minute odd THD aggregation when invoked through the delegate
        /// registered by its initializer. doCloseCalculatedData only matters when the interval is
        /// not yet full.
        /// </summary>
        public void SummUpTHDOdd10MinAggregation(bool doCloseCalculatedData)
        {
            // _isTenMinFull selects between producing a ten-minute value and, when the interval is
            // still incomplete, optionally closing the result data.
            if (_isTenMinFull)
            {
                // In suppress mode no value is produced, but the accumulator is still cleared
                // below, so the suppressed interval's contents do not carry into the next one.
                if (!_isSuppressMode)
                {
                    _calculatedDataTHDOdd10MinAggregation.Status = _tenMinStatus;
                    // Aggregate reduces the accumulated data using _tenMinCounter, and the result
                    // is then read from AggregationValue; status is set on the holder first so it
                    // applies to this value.
                    _THDOdd10MinAggregation.Aggregate(_tenMinCounter);
                    double tempValue = _THDOdd10MinAggregation.AggregationValue;
                    // The third argument is always true for ten-minute values, whatever
                    // doCloseCalculatedData is; the duration passed is _tenMinDurationInSec.
                    _calculatedDataTHDOdd10MinAggregation.SummUp(tempValue, _tenMinDurationInSec, true, 0);
                }
                // Reset after every full interval, whether or not a value was produced.
                _THDOdd10MinAggregation.Clear();
            }
            else
            {
                // When the interval is incomplete, the result data is closed only on request, and
                // the accumulator keeps its contents.
                if (doCloseCalculatedData)
                    _calculatedDataTHDOdd10MinAggregation.CloseCalculatedData();
            }
        }
        #endregion

        #region 10Min THD_EVEN

        /// <summary>
        /// Even THD summation, identical in flow to the odd THD one: status, aggregate, sum up
        /// unless suppressed, then clear.
        /// </summary>
        public void SummUpTHDEven10MinAggregation(bool doCloseCalculatedData)
        {
            if (_isTenMinFull)
            {
                if (!_isSuppressMode)
                {
                    _calculatedDataTHDEven10MinAggregation.Status = _tenMinStatus;
                    _THDEven10MinAggregation.Aggregate(_tenMinCounter);
                    double tempValue = _THDEven10MinAggregation.AggregationValue;
                    _calculatedDataTHDEven10MinAggregation.SummUp(tempValue, _tenMinDurationInSec, true, 0);
                }
                // Clearing outside the suppress check keeps the next interval starting empty.
                _THDEven10MinAggregation.Clear();
            }
            else
            {
                if (doCloseCalculatedData)
                    _calculatedDataTHDEven10MinAggregation.CloseCalculatedData();
            }
        }
        #endregion

        #region 10Min THD_I

        /// <summary>
        /// THD_I summation over the ten-minute interval, same steps as the THD summations above.
        /// </summary>
        public void SummUpTHDI10MinAggregation(bool doCloseCalculatedData)
        {
            if (_isTenMinFull)
            {
                if (!_isSuppressMode)
                {
                    _calculatedDataTHDI10MinAggregation.Status = _tenMinStatus;
                    // Uses _tenMinCounter, shared by all ten-minute aggregations.
                    _THDI10MinAggregation.Aggregate(_tenMinCounter);
                    double tempValue = _THDI10MinAggregation.AggregationValue;
                    _calculatedDataTHDI10MinAggregation.SummUp(tempValue, _tenMinDurationInSec, true, 0);
                }
                _THDI10MinAggregation.Clear();
            }
            else
            {
                if (doCloseCalculatedData)
                    _calculatedDataTHDI10MinAggregation.CloseCalculatedData();
            }
        }
        #endregion

        #region 10Min K_FACTOR

        /// <summary>
        /// K-factor summation; the aggregated value is passed on unchanged, with no percentage
        /// conversion.
        /// </summary>
        public void SummUpKFactor10MinAggregation(bool doCloseCalculatedData)
        {
            if (_isTenMinFull)
            {
                if (!_isSuppressMode)
                {
                    _calculatedDataKFactor10MinAggregation.Status = _tenMinStatus;
                    _kFactor10MinAggregation.Aggregate(_tenMinCounter);
                    double tempValue = _kFactor10MinAggregation.AggregationValue;
                    _calculatedDataKFactor10MinAggregation.SummUp(tempValue, _tenMinDurationInSec, true, 0);
                }
                _kFactor10MinAggregation.Clear();
            }
            else
            {
                // Closes the result data only when the ten-minute interval is not full and the
                // caller requests it.
                if (doCloseCalculatedData)
                {
                    _calculatedDataKFactor10MinAggregation.CloseCalculatedData();
                }
            }
        }

        #endregion

        #region 10Min CREST_FACTOR

        /// <summary>
        /// Crest-factor summation over the ten-minute interval, same flow as the K-factor one.
        /// </summary>
        public void SummUpCrestFactor10MinAggregation(bool doCloseCalculatedData)
        {
            if (_isTenMinFull)
            {
                if (!_isSuppressMode)
                {
                    _calculatedDataCrestFactor10MinAggregation.Status = _tenMinStatus;
                    _crestFactor10MinAggregation.Aggregate(_tenMinCounter);
                    double tempValue = _crestFactor10MinAggregation.AggregationValue;
                    _calculatedDataCrestFactor10MinAggregation.SummUp(tempValue, _tenMinDurationInSec, true, 0);
                }
                // Cleared even in suppress mode.
                _crestFactor10MinAggregation.Clear();
            }
            else
            {
                if (doCloseCalculatedData)
                {
                    _calculatedDataCrestFactor10MinAggregation.CloseCalculatedData();
                }
            }
        }

        #endregion

        #region 10Min UNDER_DEVIATION

        /// <summary>
        /// Under-deviation summation. Unlike the plain ten-minute summations, it converts the
        /// aggregated value into a deviation percentage from _nominalValue and clamps that
        /// percentage before passing it to the result holder.
        /// </summary>
        public void SummUpUnderDeviation10MinAggregation(bool doCloseCalculatedData)
        {
            if (_isTenMinFull)
            {
                if (!_isSuppressMode)
                {
                    _calculatedDataUnderDeviation10MinAggregation.Status = _tenMinStatus;
                    _underDeviation10MinAggregation.Aggregate(_tenMinCounter);
                    double tempValue = _underDeviation10MinAggregation.AggregationValue;
                    // Percentage of nominal, by magnitude. With nominal 230 and average 220, the
                    // result is |230 − 220| / 230 × 100 ≈ 4.35. A zero _nominalValue gives
                    // infinity, which the upper clamp turns into MAX_PERCENT_VALUE; if the average
                    // is also zero the result is NaN, which fails both comparisons and passes
                    // through unchanged.
                    tempValue = Math.Abs(_nominalValue - tempValue) / _nominalValue * 100d;

                    // Values below MIN_THRESHOLD_PERCENT_VALUE are replaced by MIN_PERCENT_VALUE
                    // rather than being set to the threshold constant.
                    if (tempValue < MIN_THRESHOLD_PERCENT_VALUE)
                    {
                        tempValue = MIN_PERCENT_VALUE;
                    }

                    // Caps the percentage, so the value passed on stays bounded however far the
                    // aggregated value is from nominal.
                    if (tempValue > MAX_PERCENT_VALUE)
                    {
                        tempValue = MAX_PERCENT_VALUE;
                    }

                    // The value passed here is the clamped percentage, not the raw aggregated
                    // value.
                    _calculatedDataUnderDeviation10MinAggregation.SummUp(tempValue, _tenMinDurationInSec, true, 0);
                }
                _underDeviation10MinAggregation.Clear();
            }
            else
            {
                if (doCloseCalculatedData)
                {
                    _calculatedDataUnderDeviation10MinAggregation.CloseCalculatedData();
                }
            }
        }

        #endregion

        #region 10Min OVERDEVIATION

        /// <summary>
        /// Over-deviation summation, with the same percentage conversion and clamping as under
        /// deviation.
        /// </summary>
        public void SummUpOverDeviation10MinAggregation(bool doCloseCalculatedData)
        {
            if (_isTenMinFull)
            {
                if (!_isSuppressMode)
                {
                    _calculatedDataOverDeviation10MinAggregation.Status = _tenMinStatus;
                    _overDeviation10MinAggregation.Aggregate(_tenMinCounter);
                    double tempValue = _overDeviation10MinAggregation.AggregationValue;
                    // With the absolute value the operand order does not change the result. For
                    // example, nominal 230 and average 240 give 10 / 230 × 100 ≈ 4.35.
                    tempValue = Math.Abs(tempValue - _nominalValue) / _nominalValue * 100d;

                    // Same lower replacement with MIN_PERCENT_VALUE as under deviation.
                    if (tempValue < MIN_THRESHOLD_PERCENT_VALUE)
                    {
                        tempValue = MIN_PERCENT_VALUE;
                    }

                    // Same cap at MAX_PERCENT_VALUE.
                    if (tempValue > MAX_PERCENT_VALUE)
                    {
                        tempValue = MAX_PERCENT_VALUE;
                    }

                    _calculatedDataOverDeviation10MinAggregation.SummUp(tempValue, _tenMinDurationInSec, true, 0);
                }
                _overDeviation10MinAggregation.Clear();
            }
            else
            {
                if (doCloseCalculatedData)
                {
                    _calculatedDataOverDeviation10MinAggregation.CloseCalculatedData();
                }
            }
        }
        #endregion

        #region 3Sec POSITIVE_SEQUENCE

        /// <summary>
        /// Three-second positive sequence summation. There is no suppress-mode check, so a value is
        /// produced for every full three-second interval.
        /// </summary>
        public void SummUpPositiveSequence3SecAggregation(bool doCloseCalculatedData)
        {
            if (_isThreeSecondsFull)
            {
                _calculatedDataPositiveSequence3SecAggregation.Status = _threeSecondsStatus;
                // Aggregate uses _threeSecondsCounter, shared by all three-second aggregations.
                _positiveSequence3SecAggregation.Aggregate(_threeSecondsCounter);
                // The value is captured before the accumulator is reseeded or cleared, so the
                // value passed on belongs to the interval just completed.
                double tempValue = _positiveSequence3SecAggregation.AggregationValue;
                // If pending data is held in _positiveSequence3SecAggregation10MinStart,
                // UpdateNewData seeds the accumulator with it instead of emptying it. The slot is
                // then set to null so the data is used for one interval only.
                if (_positiveSequence3SecAggregation10MinStart != null)
                {
                    _positiveSequence3SecAggregation.UpdateNewData(_positiveSequence3SecAggregation10MinStart);
                    _positiveSequence3SecAggregation10MinStart = null;
                }
                else
                {
                    _positiveSequence3SecAggregation.Clear();
                }
                // doCloseCalculatedData is passed through here, while the ten-minute summations
                // always pass true; the duration is _threeSecondsDurationInSeconds.
                _calculatedDataPositiveSequence3SecAggregation.SummUp(tempValue, _threeSecondsDurationInSeconds, doCloseCalculatedData, 0);
            }
            else
            {
                // For an incomplete three-second interval the accumulator is left untouched and
                // only the result data may be closed.
                if (doCloseCalculatedData)
                    _calculatedDataPositiveSequence3SecAggregation.CloseCalculatedData();
            }
        }
        #endregion

        #region 3Sec NEGATIVE_SEQUENCE

        /// <summary>
        /// Negative sequence summation, same reseed-or-clear flow as the positive sequence one.
        /// </summary>
        public void SummUpNegativeSequence3SecAggregation(bool doCloseCalculatedData)
        {
            if (_isThreeSecondsFull)
            {
                _calculatedDataNegativeSequence3SecAggregation.Status = _threeSecondsStatus;
                _negativeSequence3SecAggregation.Aggregate(_threeSecondsCounter);
                double tempValue = _negativeSequence3SecAggregation.AggregationValue;
                // Pending reseed data is consumed once, then nulled.
                if (_negativeSequence3SecAggregation10MinStart != null)
                {
                    _negativeSequence3SecAggregation.UpdateNewData(_negativeSequence3SecAggregation10MinStart);
                    _negativeSequence3SecAggregation10MinStart = null;
                }
                else
                {
                    _negativeSequence3SecAggregation.Clear();
                }
                // Passes the caller's close flag through, as all three-second summations do.
                _calculatedDataNegativeSequence3SecAggregation.SummUp(tempValue, _threeSecondsDurationInSeconds, doCloseCalculatedData, 0);
            }
            else
            {
                if (doCloseCalculatedData)
                    _calculatedDataNegativeSequence3SecAggregation.CloseCalculatedData();
            }
        }
        #endregion

        #region 3Sec ZERO_SEQUENCE

        /// <summary>
        /// Zero sequence summation over the three-second interval.
        /// </summary>
        public void SummUpZeroSequence3SecAggregation(bool doCloseCalculatedData)
        {
            if (_isThreeSecondsFull)
            {
                _calculatedDataZeroSequence3SecAggregation.Status = _threeSecondsStatus;
                _zeroSequence3SecAggregation.Aggregate(_threeSecondsCounter);
                double tempValue = _zeroSequence3SecAggregation.AggregationValue;
                // Reseeds from the pending slot when present, otherwise clears the accumulator.
                if (_zeroSequence3SecAggregation10MinStart != null)
                {
                    _zeroSequence3SecAggregation.UpdateNewData(_zeroSequence3SecAggregation10MinStart);
                    _zeroSequence3SecAggregation10MinStart = null;
                }
                else
                {
                    _zeroSequence3SecAggregation.Clear();
                }
                _calculatedDataZeroSequence3SecAggregation.SummUp(tempValue, _threeSecondsDurationInSeconds, doCloseCalculatedData, 0);
            }
            else
            {
                if (doCloseCalculatedData)
                    _calculatedDataZeroSequence3SecAggregation.CloseCalculatedData();
            }
        }
        #endregion

        #region 3Sec UNBALANCE

        /// <summary>
        /// Unbalance summation over the three-second interval, same flow as the other three-second
        /// summations.
        /// </summary>
        public void SummUpUnbalance3SecAggregation(bool doCloseCalculatedData)
        {
            if (_isThreeSecondsFull)
            {
                _calculatedDataUnbalance3SecAggregation.Status = _threeSecondsStatus;
                _unbalance3SecAggregation.Aggregate(_threeSecondsCounter);
                // Read before the reset below, as in the other three-second summations.
                double tempValue = _unbalance3SecAggregation.AggregationValue;
                if (_unbalance3SecAggregation10MinStart != null)
                {
                    _unbalance3SecAggregation.UpdateNewData(_unbalance3SecAggregation10MinStart);
                    _unbalance3SecAggregation10MinStart = null;
                }
                else
                {
                    _unbalance3SecAggregation.Clear();
                }
                _calculatedDataUnbalance3SecAggregation.SummUp(tempValue, _threeSecondsDurationInSeconds, doCloseCalculatedData, 0);
            }
            else
            {
                if (doCloseCalculatedData)
                    _calculatedDataUnbalance3SecAggregation.CloseCalculatedData();
            }
        }
        #endregion

        #region 3Sec ZERO_UNBALANCE

        /// <summary>
        /// Zero-unbalance summation over the three-second interval.
        /// </summary>
        public void SummUpZeroUnbalance3SecAggregation(bool doCloseCalculatedData)
        {
            if (_isThreeSecondsFull)
            {
                _calculatedDataZeroUnbalance3SecAggregation.Status = _threeSecondsStatus;
                _zeroUnbalance3SecAggregation.Aggregate(_threeSecondsCounter);
                double tempValue = _zeroUnbalance3SecAggregation.AggregationValue;
                // A non-null slot reseeds the accumulator and is nulled, so the next full interval
                // clears unless the slot is filled again.
                if (_zeroUnbalance3SecAggregation10MinStart != null)
                {
                    _zeroUnbalance3SecAggregation.UpdateNewData(_zeroUnbalance3SecAggregation10MinStart);
                    _zeroUnbalance3SecAggregation10MinStart = null;
                }
                else
                {
                    _zeroUnbalance3SecAggregation.Clear();
                }
                _calculatedDataZeroUnbalance3SecAggregation.SummUp(tempValue, _threeSecondsDurationInSeconds, doCloseCalculatedData, 0);
            }
            else
            {
                if (doCloseCalculatedData)
                    _calculatedDataZeroUnbalance3SecAggregation.CloseCalculatedData();
            }
        }
        #endregion

        #region 10Min POSITIVE_SEQUENCE

        /// <summary>
        /// Ten-minute positive sequence initializer. Its accumulator is separate from the
        /// three-second positive sequence one, and the ten-minute result holder is cleared on every
        /// call.
        /// </summary>
        public void InitializeCalculatedDataPositiveSequence10MinAggregation(QuantityEnum quantity, int numberOfGroups, AvgCalculationType AvgType)
        {
            if (!_isPositiveSequence10MinAggregationNeeded)
            {
                _positiveSequence10MinAggregation = new RMSAggregationData(false);
                _calculatedDataPositiveSequence10MinAggregation = new CalculatedDataAggregation(numberOfGroups, AvgType);
                _isPositiveSequence10MinAggregationNeeded = true;
                // Registered once, guarded by _isPositiveSequence10MinAggregationNeeded.
                delegate_SummUpAggregationParameters Handler = new delegate_SummUpAggregationParameters(SummUpPositiveSequence10MinAggregation);
                _aggregationDelegetas.Add(Handler);
            }
            _calculatedDataPositiveSequence10MinAggregation.Clear();
            _calculatedDataPositiveSequence10MinAggregation.AddQuantity(quantity);
            _calculatedDataPositiveSequence10MinAggregation.StartTimeInterval = _tenMinStartTimeInterval;
            _calculatedDataPositiveSequence10MinAggregation.EndTimeInterval = _tenMinEndTimeInterval;
            _calculatedDataPositiveSequence10MinAggregation.StartTimeList = _tenMinStartTimeList;
            _calculatedDataPositiveSequence10MinAggregation.EndTimeList = _tenMinEndTimeList;
        }
        #endregion

        #region 10Min POSITIVE_SEQUENCE
        /// <summary>
        /// Ten-minute positive sequence summation, following the plain ten-minute pattern: suppress
        /// check, status, aggregate over _tenMinCounter, sum up with true, then clear.
        /// </summary>
        public void SummUpPositiveSequence10MinAggregation(bool doCloseCalculatedData)
        {
            if (_isTenMinFull)
            {
                if (!_isSuppressMode)
                {
                    _calculatedDataPositiveSequence10MinAggregation.Status = _tenMinStatus;
                    _positiveSequence10MinAggregation.Aggregate(_tenMinCounter);
                    double tempValue = _positiveSequence10MinAggregation.AggregationValue;
                    _calculatedDataPositiveSequence10MinAggregation.SummUp(tempValue, _tenMinDurationInSec, true, 0);
                }
                // Cleared after every full ten-minute interval, including suppressed ones.
                _positiveSequence10MinAggregation.Clear();
            }
            else
            {
                // Only closes result data for an incomplete interval when requested.
                if (doCloseCalculatedData)
                    _calculatedDataPositiveSequence10MinAggregation.CloseCalculatedData();
            }
        }
        #endregion

        #endregion
    }
}
