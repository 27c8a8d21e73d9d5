/*
 * Turns per-window accumulators for crest factor, under- and over-deviation, RMS, non-fundamental
 * and fundamental RMS, THD and K-factor into results when a 3-second, 1-minute or 10-minute window
 * ends. Every quantity here except the 3-second crest factor has an Initialize method. On the
 * first call it creates an RMSAggregationData accumulator and a CalculatedDataAggregation result,
 * sets a needed flag and adds its SummUp method to _aggregationDelegetas. On every call it adds
 * the quantity and gives the result the window's time fields. Each SummUp method, when its
 * window-full flag is set, stamps the window status, aggregates over the window counter, reloads
 * or clears the accumulator and passes the value and window duration to the result; otherwise it
 * can only close the result.
 */
using System;

using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Server.MathProcessor.ClassACalculation.Aggregation;

namespace FENROBEX.Server.MathProcessor.ClassACalculation.Signals
{
    public partial class SignalAggregation 
    {
        /// <summary>
        /// Completes one 3-second crest factor window when _isThreeSecondsFull is set: the
        /// accumulator is aggregated over _threeSecondsCounter and its value is summed with
        /// _threeSecondsDurationInSeconds. When the window is not full, nothing is aggregated and
        /// the result is closed only if doCloseCalculatedData asks for it, so a partial window
        /// never adds a value to the result.
        /// </summary>
        public void SummUpCrestFactor3SecAggregation(bool doCloseCalculatedData)
        {
            if (_isThreeSecondsFull)
            {
                // The status is set before SummUp, so the value summed below is recorded with this
                // window's status.
                _calculatedDataCrestFactor3SecAggregation.Status = _threeSecondsStatus;
                _crestFactor3SecAggregation.Aggregate(_threeSecondsCounter);
                // The value is copied into a local before the accumulator is reloaded or cleared
                // below, so that reset cannot change what is summed.
                double tempValueKFactor = _crestFactor3SecAggregation.AggregationValue;
                // When _crestFactor3SecAggregation10MinStart holds data, the next window starts
                // from that data instead of from empty. The field is then set to null, so the data
                // seeds one window only; without it the accumulator starts the next window empty.
                if (_crestFactor3SecAggregation10MinStart != null)
                {
                    _crestFactor3SecAggregation.UpdateNewData(_crestFactor3SecAggregation10MinStart);
                    _crestFactor3SecAggregation10MinStart = null;
                }
                else
                    _crestFactor3SecAggregation.Clear();

                // doCloseCalculatedData is passed through, so the caller decides whether this full
                // window also closes the result.
                _calculatedDataCrestFactor3SecAggregation.SummUp(tempValueKFactor, _threeSecondsDurationInSeconds, doCloseCalculatedData);
            }
            else
            {
                if (doCloseCalculatedData)
                    _calculatedDataCrestFactor3SecAggregation.CloseCalculatedData();
            }
        }

        /// <summary>
        /// Sets up 3-second under-deviation aggregation for one more quantity. The objects, the
        /// flag and the delegate are created only on the first call, so a second call for another
        /// quantity adds it to the same result without registering
        /// SummUpUnderDeviation3SecAggregation twice.
        /// </summary>
        public void InitializeCalculatedDataUnderDeviation3SecAggregation(QuantityEnum quantity, Int32 numberOfGroups, AvgCalculationType AvgType)
        {
            if (!_isUnderDeviation3SecAggregationNeeded)
            {
                _calculatedDataUnderDeviation3SecAggregation = new CalculatedDataAggregation(numberOfGroups, AvgType);
                _underDeviation3SecAggregation = new RMSAggregationData(false);
                // A fresh accumulator has no pending start data, so its first window begins empty.
                _underDeviation3SecAggregation10MinStart = null;
                _isUnderDeviation3SecAggregationNeeded = true;
                delegate_SummUpAggregationParameters del_SummUpAggregationParameters = new delegate_SummUpAggregationParameters(SummUpUnderDeviation3SecAggregation);
                _aggregationDelegetas.Add(del_SummUpAggregationParameters);
            }

            // Unlike the 1-minute and 10-minute setups, earlier values survive a repeated call
            // unless IsResetValuesNeeded asks for a reset.
            if (IsResetValuesNeeded)
                _calculatedDataUnderDeviation3SecAggregation.Clear();

            _calculatedDataUnderDeviation3SecAggregation.AddQuantity(quantity);
            // These four assignments tie the result to the 3-second window fields, the same ones
            // the over-deviation setup uses, so both 3-second deviation results share one set of
            // intervals.
            _calculatedDataUnderDeviation3SecAggregation.StartTimeInterval = _threeSecondsStartTimeInterval;
            _calculatedDataUnderDeviation3SecAggregation.EndTimeInterval = _threeSecondsEndTimeInterval;
            _calculatedDataUnderDeviation3SecAggregation.StartTimeList = _treeSecondsStartTimeList;
            _calculatedDataUnderDeviation3SecAggregation.EndTimeList = _threeSecondsEndTimeList;
        }

        /// <summary>
        /// Completes a 3-second window in the same way as the crest factor version, but first turns
        /// the aggregated value into a percentage below _nominalValue and clamps it. A window that
        /// is not full is only closed, and only when doCloseCalculatedData is set.
        /// </summary>
        public void SummUpUnderDeviation3SecAggregation(bool doCloseCalculatedData)
        {
            if (_isThreeSecondsFull)
            {
                _calculatedDataUnderDeviation3SecAggregation.Status = _threeSecondsStatus;
                // The window counter tells the accumulator how many samples to aggregate over, so
                // the value reflects this window only.
                _underDeviation3SecAggregation.Aggregate(_threeSecondsCounter);
                double tempValues = _underDeviation3SecAggregation.AggregationValue;
                // The signed distance below nominal is used, so a voltage above nominal gives a
                // negative value here. For example, nominal 230 and aggregated 207 give
                // (230 - 207) / 230 * 100 = 10.
                tempValues = (_nominalValue - tempValues) / _nominalValue * 100.0;
                // Any result under MIN_THRESHOLD_PERCENT_VALUE becomes MIN_PERCENT_VALUE rather
                // than the threshold itself, so all such results reach the sum as one fixed value.
                if (tempValues < MIN_THRESHOLD_PERCENT_VALUE)
                    tempValues = MIN_PERCENT_VALUE;

                // Results above MAX_PERCENT_VALUE are capped to it; because this check runs
                // second, it also applies to a value that was just set to MIN_PERCENT_VALUE.
                if (tempValues > MAX_PERCENT_VALUE)
                    tempValues = MAX_PERCENT_VALUE;

                // As in the crest factor window, pending 10-minute start data seeds the next
                // window once and is then dropped. The clamped percentage is already held in
                // tempValues, so reloading the accumulator does not affect it.
                if (_underDeviation3SecAggregation10MinStart != null)
                {
                    _underDeviation3SecAggregation.UpdateNewData(_underDeviation3SecAggregation10MinStart);
                    _underDeviation3SecAggregation10MinStart = null;
                }
                else
                    _underDeviation3SecAggregation.Clear();

                // The result receives the clamped percentage, not the raw aggregated value.
                _calculatedDataUnderDeviation3SecAggregation.SummUp(tempValues, _threeSecondsDurationInSeconds, doCloseCalculatedData);
            }
            else
            {
                if (doCloseCalculatedData)
                    _calculatedDataUnderDeviation3SecAggregation.CloseCalculatedData();
            }
        }

        /// <summary>
        /// Mirrors the under-deviation setup for the over-deviation result. The first call creates
        /// the objects, clears any pending start data and registers
        /// SummUpOverDeviation3SecAggregation once; every call clears on IsResetValuesNeeded, adds
        /// the quantity and attaches the 3-second time fields.
        /// </summary>
        public void InitializeCalculatedDataOverDeviation3SecAggregation(QuantityEnum quantity, Int32 numberOfGroups, AvgCalculationType AvgType)
        {
            if (!_isOverDeviation3SecAggregationNeeded)
            {
                _calculatedDataOverDeviation3SecAggregation = new CalculatedDataAggregation(numberOfGroups, AvgType);
                _overDeviation3SecAggregation = new RMSAggregationData(false);
                _overDeviation3SecAggregation10MinStart = null;
                _isOverDeviation3SecAggregationNeeded = true;
                delegate_SummUpAggregationParameters del_SummUpAggregationParameters = new delegate_SummUpAggregationParameters(SummUpOverDeviation3SecAggregation);
                _aggregationDelegetas.Add(del_SummUpAggregationParameters);
            }

            // Without IsResetValuesNeeded the result keeps what it already holds while another
            // quantity is added.
            if (IsResetValuesNeeded)
                _calculatedDataOverDeviation3SecAggregation.Clear();

            _calculatedDataOverDeviation3SecAggregation.AddQuantity(quantity);
            _calculatedDataOverDeviation3SecAggregation.StartTimeInterval = _threeSecondsStartTimeInterval;
            _calculatedDataOverDeviation3SecAggregation.EndTimeInterval = _threeSecondsEndTimeInterval;
            _calculatedDataOverDeviation3SecAggregation.StartTimeList = _treeSecondsStartTimeList;
            _calculatedDataOverDeviation3SecAggregation.EndTimeList = _threeSecondsEndTimeList;
        }

        /// <summary>
        /// Same flow as the under-deviation window, with the percentage taken above _nominalValue
        /// and passed through the same two clamps.
        /// </summary>
        public void SummUpOverDeviation3SecAggregation(bool doCloseCalculatedData)
        {
            if (_isThreeSecondsFull)
            {
                _calculatedDataOverDeviation3SecAggregation.Status = _threeSecondsStatus;
                _overDeviation3SecAggregation.Aggregate(_threeSecondsCounter);

                double tempValues = _overDeviation3SecAggregation.AggregationValue;
                // The value is the signed deviation, with its operands written the other way
                // round, so a voltage below nominal gives a negative value here. For example,
                // nominal 230 and aggregated 253 give 10.
                tempValues = (tempValues - _nominalValue) / _nominalValue * 100.0;
                // The same floor and cap as the under-deviation window apply, in the same order,
                // so both 3-second deviation results share one range.
                if (tempValues < MIN_THRESHOLD_PERCENT_VALUE)
                    tempValues = MIN_PERCENT_VALUE;

                if (tempValues > MAX_PERCENT_VALUE)
                    tempValues = MAX_PERCENT_VALUE;

                // Pending start data is consumed once here; the field is set to null so a later
                // window does not reload it.
                if (_overDeviation3SecAggregation10MinStart != null)
                {
                    _overDeviation3SecAggregation.UpdateNewData(_overDeviation3SecAggregation10MinStart);
                    _overDeviation3SecAggregation10MinStart = null;
                }
                else
                    _overDeviation3SecAggregation.Clear();
                // As in the other 3-second windows, the accumulator is already reset for the next
                // window when the clamped value is summed.
                _calculatedDataOverDeviation3SecAggregation.SummUp(tempValues, _threeSecondsDurationInSeconds, doCloseCalculatedData);
            }
            else
            {
                if (doCloseCalculatedData)
                    _calculatedDataOverDeviation3SecAggregation.CloseCalculatedData();
            }
        }
        /// <summary>
        /// Sets up 1-minute RMS aggregation. The objects and the delegate are created once, but the
        /// result is cleared on every call before the quantity is added, so a repeated call always
        /// drops earlier 1-minute values.
        /// </summary>
        public void InitializeCalculatedDataRMS1MinAggregation(QuantityEnum quantity, Int32 numberOfGroups, AvgCalculationType avgType)
        {
            if (!_isRMS1MinAggregationNeeded)
            {
                _calculatedDataDataRMS1MinAggregation = new CalculatedDataAggregation(numberOfGroups, avgType);
                _RMS1MinAggregation = new RMSAggregationData(false);
                _isRMS1MinAggregationNeeded = true;
                delegate_SummUpAggregationParameters del_SummUpAggregationParameters = new delegate_SummUpAggregationParameters(SummUpRMS1MinAggregation);
                _aggregationDelegetas.Add(del_SummUpAggregationParameters);
            }

            _calculatedDataDataRMS1MinAggregation.Clear();
            _calculatedDataDataRMS1MinAggregation.AddQuantity(quantity);
            // The result gets the 1-minute interval and time lists, matching _isOneMinFull,
            // _oneMinCounter and _oneMinDurationInSec, which are used when summing.
            _calculatedDataDataRMS1MinAggregation.StartTimeInterval = _oneMinStartTimeInterval;
            _calculatedDataDataRMS1MinAggregation.EndTimeInterval = _oneMinEndTimeInterval;
            _calculatedDataDataRMS1MinAggregation.StartTimeList = _oneMinStartTimeList;
            _calculatedDataDataRMS1MinAggregation.EndTimeList = _oneMinEndTimeList;
        }

        /// <summary>
        /// Completes a 1-minute RMS window: with _isOneMinFull set it stamps _oneMinStatus,
        /// aggregates over _oneMinCounter, keeps the value, clears the accumulator and sums the
        /// value with _oneMinDurationInSec. There is no pending start data at this level, so every
        /// new minute begins empty.
        /// </summary>
        public void SummUpRMS1MinAggregation(bool doCloseCalculatedData)
        {
            if (_isOneMinFull)
            {
                _calculatedDataDataRMS1MinAggregation.Status = _oneMinStatus;
                _RMS1MinAggregation.Aggregate(_oneMinCounter);
                double tempValue = _RMS1MinAggregation.AggregationValue;
                // Clearing after reading the value makes the next minute start empty, so samples
                // from the finished minute are not carried into it.
                _RMS1MinAggregation.Clear();
                _calculatedDataDataRMS1MinAggregation.SummUp(tempValue, _oneMinDurationInSec, doCloseCalculatedData);
            }
            else
            {
                // A minute that is not full is never summed; it only closes the result on request.
                if (doCloseCalculatedData)
                    _calculatedDataDataRMS1MinAggregation.CloseCalculatedData();
            }
        }

        /// <summary>
        /// Same setup as the 1-minute RMS one, for the non-fundamental RMS accumulator and result;
        /// SummUpRMSNonFundamental1MinAggregation is registered on the first call only.
        /// </summary>
        public void InitializeCalculatedDataRMSNonFundamental1MinAggregation(QuantityEnum quantity, Int32 numberOfGroups, AvgCalculationType avgType)
        {
            if (!_isRMSNonFundamental1MinAggregationNeeded)
            {
                _calculatedDataRMSNonFundamental1MinAggregation = new CalculatedDataAggregation(numberOfGroups, avgType);
                _RMSNonFundamental1MinAggregation = new RMSAggregationData(false);
                _isRMSNonFundamental1MinAggregationNeeded = true;
                delegate_SummUpAggregationParameters del_SummUpAggregationParameters = new delegate_SummUpAggregationParameters(SummUpRMSNonFundamental1MinAggregation);
                _aggregationDelegetas.Add(del_SummUpAggregationParameters);
            }

            _calculatedDataRMSNonFundamental1MinAggregation.Clear();
            _calculatedDataRMSNonFundamental1MinAggregation.AddQuantity(quantity);
            _calculatedDataRMSNonFundamental1MinAggregation.StartTimeInterval = _oneMinStartTimeInterval;
            _calculatedDataRMSNonFundamental1MinAggregation.EndTimeInterval = _oneMinEndTimeInterval;
            _calculatedDataRMSNonFundamental1MinAggregation.StartTimeList = _oneMinStartTimeList;
            _calculatedDataRMSNonFundamental1MinAggregation.EndTimeList = _oneMinEndTimeList;
        }

        /// <summary>
        /// Follows the same steps as SummUpRMS1MinAggregation on the non-fundamental accumulator;
        /// the value is passed on unchanged, with no percentage conversion and no clamping.
        /// </summary>
        public void SummUpRMSNonFundamental1MinAggregation(bool doCloseCalculatedData)
        {
            if (_isOneMinFull)
            {
                _calculatedDataRMSNonFundamental1MinAggregation.Status = _oneMinStatus;
                _RMSNonFundamental1MinAggregation.Aggregate(_oneMinCounter);
                double tempValue = _RMSNonFundamental1MinAggregation.AggregationValue;
                _RMSNonFundamental1MinAggregation.Clear();
                _calculatedDataRMSNonFundamental1MinAggregation.SummUp(tempValue, _oneMinDurationInSec, doCloseCalculatedData);
            }
            else
            {
                if (doCloseCalculatedData)
                    _calculatedDataRMSNonFundamental1MinAggregation.CloseCalculatedData();
            }
        }

        /// <summary>
        /// Same one-time creation and per-call clear, quantity add and time field setup as the
        /// other 1-minute quantities. THD also uses an RMSAggregationData accumulator, so its
        /// window value comes from the same Aggregate call.
        /// </summary>
        public void InitializeCalculatedDataTHD1MinAggregation(QuantityEnum quantity, Int32 numberOfGroups, AvgCalculationType avgType)
        {
            if (!_isTHD1MinAggregationNeeded)
            {
                _calculatedDataDataTHD1MinAggregation = new CalculatedDataAggregation(numberOfGroups, avgType);
                _THD1MinAggregation = new RMSAggregationData(false);
                _isTHD1MinAggregationNeeded = true;
                delegate_SummUpAggregationParameters del_SummUpAggregationParameters = new delegate_SummUpAggregationParameters(SummUpTHD1MinAggregation);
                _aggregationDelegetas.Add(del_SummUpAggregationParameters);
            }

            _calculatedDataDataTHD1MinAggregation.Clear();
            _calculatedDataDataTHD1MinAggregation.AddQuantity(quantity);
            _calculatedDataDataTHD1MinAggregation.StartTimeInterval = _oneMinStartTimeInterval;
            _calculatedDataDataTHD1MinAggregation.EndTimeInterval = _oneMinEndTimeInterval;
            _calculatedDataDataTHD1MinAggregation.StartTimeList = _oneMinStartTimeList;
            _calculatedDataDataTHD1MinAggregation.EndTimeList = _oneMinEndTimeList;
        }

        /// <summary>
        /// Summarises a finished minute of THD values. doCloseCalculatedData is passed on when the
        /// window is full; when it is not full, the flag alone decides whether the result is
        /// closed.
        /// </summary>
        public void SummUpTHD1MinAggregation(bool doCloseCalculatedData)
        {
            if (_isOneMinFull)
            {
                _calculatedDataDataTHD1MinAggregation.Status = _oneMinStatus;
                _THD1MinAggregation.Aggregate(_oneMinCounter);
                double tempValue = _THD1MinAggregation.AggregationValue;
                _THD1MinAggregation.Clear();
                _calculatedDataDataTHD1MinAggregation.SummUp(tempValue, _oneMinDurationInSec, doCloseCalculatedData);
            }
            else
            {
                if (doCloseCalculatedData)
                    _calculatedDataDataTHD1MinAggregation.CloseCalculatedData();
            }
        }

        /// <summary>
        /// One-time creation and delegate registration as in the other 1-minute setups. Because
        /// _isKFactor1MinAggregationNeeded is set on the first call, later calls skip creation and
        /// do not add SummUpKFactor1MinAggregation to _aggregationDelegetas again.
        /// </summary>
        public void InitializeCalculatedDataKFactor1MinAggregation(QuantityEnum quantity, Int32 numberOfGroups, AvgCalculationType AvgType)
        {
            if (!_isKFactor1MinAggregationNeeded)
            {
                _kFactor1MinAggregation = new RMSAggregationData(false);
                _calculatedDataDataKFactor1MinAggregation = new CalculatedDataAggregation(numberOfGroups, AvgType);
                _isKFactor1MinAggregationNeeded = true;
                delegate_SummUpAggregationParameters del_SummUpAggregationParameters = new delegate_SummUpAggregationParameters(SummUpKFactor1MinAggregation);
                _aggregationDelegetas.Add(del_SummUpAggregationParameters);
            }

            _calculatedDataDataKFactor1MinAggregation.Clear();
            _calculatedDataDataKFactor1MinAggregation.AddQuantity(quantity);
            _calculatedDataDataKFactor1MinAggregation.StartTimeInterval = _oneMinStartTimeInterval;
            _calculatedDataDataKFactor1MinAggregation.EndTimeInterval = _oneMinEndTimeInterval;
            _calculatedDataDataKFactor1MinAggregation.StartTimeList = _oneMinStartTimeList;
            _calculatedDataDataKFactor1MinAggregation.EndTimeList = _oneMinEndTimeList;
        }

        /// <summary>
        /// Closes a K-factor minute in the same way as the RMS minute; tempValueKFactor holds the
        /// aggregated value only until it is summed.
        /// </summary>
        public void SummUpKFactor1MinAggregation(bool doCloseCalculatedData)
        {
            if (_isOneMinFull)
            {
                _calculatedDataDataKFactor1MinAggregation.Status = _oneMinStatus;
                _kFactor1MinAggregation.Aggregate(_oneMinCounter);
                double tempValueKFactor = _kFactor1MinAggregation.AggregationValue;
                _kFactor1MinAggregation.Clear();
                _calculatedDataDataKFactor1MinAggregation.SummUp(tempValueKFactor, _oneMinDurationInSec, doCloseCalculatedData);
            }
            else
            {
                if (doCloseCalculatedData)
                    _calculatedDataDataKFactor1MinAggregation.CloseCalculatedData();
            }
        }

        /// <summary>
        /// The 1-minute crest factor has its own accumulator and result, separate from the 3-second
        /// crest factor objects, and is cleared on every call rather than only on
        /// IsResetValuesNeeded.
        /// </summary>
        public void InitializeCalculatedDataCrestFactor1MinAggregation(QuantityEnum quantity, Int32 numberOfGroups, AvgCalculationType AvgType)
        {
            if (!_isCrestFactor1MinAggregationNeeded)
            {
                _crestFactor1MinAggregation = new RMSAggregationData(false);
                _calculatedDataDataCrestFactor1MinAggregation = new CalculatedDataAggregation(numberOfGroups, AvgType);
                _isCrestFactor1MinAggregationNeeded = true;
                delegate_SummUpAggregationParameters del_SummUpAggregationParameters = new delegate_SummUpAggregationParameters(SummUpCrestFactor1MinAggregation);
                _aggregationDelegetas.Add(del_SummUpAggregationParameters);
            }

            _calculatedDataDataCrestFactor1MinAggregation.Clear();
            _calculatedDataDataCrestFactor1MinAggregation.AddQuantity(quantity);
            _calculatedDataDataCrestFactor1MinAggregation.StartTimeInterval = _oneMinStartTimeInterval;
            _calculatedDataDataCrestFactor1MinAggregation.EndTimeInterval = _oneMinEndTimeInterval;
            _calculatedDataDataCrestFactor1MinAggregation.StartTimeList = _oneMinStartTimeList;
            _calculatedDataDataCrestFactor1MinAggregation.EndTimeList = _oneMinEndTimeList;
        }

        /// <summary>
        /// Unlike the 3-second crest factor window, this one never reloads pending start data: the
        /// accumulator is always cleared after the value is read.
        /// </summary>
        public void SummUpCrestFactor1MinAggregation(bool doCloseCalculatedData)
        {
            if (_isOneMinFull)
            {
                _calculatedDataDataCrestFactor1MinAggregation.Status = _oneMinStatus;
                _crestFactor1MinAggregation.Aggregate(_oneMinCounter);
                double tempValueKFactor = _crestFactor1MinAggregation.AggregationValue;
                _crestFactor1MinAggregation.Clear();
                _calculatedDataDataCrestFactor1MinAggregation.SummUp(tempValueKFactor, _oneMinDurationInSec, doCloseCalculatedData);
            }
            else
            {
                if (doCloseCalculatedData)
                    _calculatedDataDataCrestFactor1MinAggregation.CloseCalculatedData();
            }
        }

        /// <summary>
        /// Registers SummUpUnderDeviation1MinAggregation once and on every call clears the result
        /// and attaches the 1-minute time fields; this level has no pending start-data field.
        /// </summary>
        public void InitializeCalculatedDataUnderDeviation1MinAggregation(QuantityEnum quantity, Int32 numberOfGroups, AvgCalculationType AvgType)
        {
            if (!_isUnderDeviation1MinAggregationNeeded)
            {
                _underDeviation1MinAggregation = new RMSAggregationData(false);
                _calculatedDataDataUnderDeviation1MinAggregation = new CalculatedDataAggregation(numberOfGroups, AvgType);
                _isUnderDeviation1MinAggregationNeeded = true;
                delegate_SummUpAggregationParameters del_SummUpAggregationParameters = new delegate_SummUpAggregationParameters(SummUpUnderDeviation1MinAggregation);
                _aggregationDelegetas.Add(del_SummUpAggregationParameters);
            }

            _calculatedDataDataUnderDeviation1MinAggregation.Clear();
            _calculatedDataDataUnderDeviation1MinAggregation.AddQuantity(quantity);
            _calculatedDataDataUnderDeviation1MinAggregation.StartTimeInterval = _oneMinStartTimeInterval;
            _calculatedDataDataUnderDeviation1MinAggregation.EndTimeInterval = _oneMinEndTimeInterval;
            _calculatedDataDataUnderDeviation1MinAggregation.StartTimeList = _oneMinStartTimeList;
            _calculatedDataDataUnderDeviation1MinAggregation.EndTimeList = _oneMinEndTimeList;
        }

        /// <summary>
        /// Converts the aggregated minute into a percentage below _nominalValue, then resets the
        /// accumulator and sums. For example, nominal 230 and aggregated 220 give (230 - 220) / 230
        /// * 100, about 4.35.
        /// </summary>
        public void SummUpUnderDeviation1MinAggregation(bool doCloseCalculatedData)
        {
            if (_isOneMinFull)
            {
                _calculatedDataDataUnderDeviation1MinAggregation.Status = _oneMinStatus;
                _underDeviation1MinAggregation.Aggregate(_oneMinCounter);
                double tempDeviationValue = _underDeviation1MinAggregation.AggregationValue;
                // No floor or cap is applied at this level, unlike the 3-second windows, so a
                // minute above nominal is summed as a negative value: aggregated 240 with nominal
                // 230 gives about -4.35.
                tempDeviationValue = (_nominalValue - tempDeviationValue) / _nominalValue * 100.0; // percent change of supply voltage
                _underDeviation1MinAggregation.Clear();
                _calculatedDataDataUnderDeviation1MinAggregation.SummUp(tempDeviationValue, _oneMinDurationInSec, doCloseCalculatedData);
            }
            else
            {
                if (doCloseCalculatedData)
                    _calculatedDataDataUnderDeviation1MinAggregation.CloseCalculatedData();
            }
        }

        /// <summary>
        /// Same as the 1-minute under-deviation setup, for the over-deviation accumulator, result
        /// and delegate.
        /// </summary>
        public void InitializeCalculatedDataOverDeviation1MinAggregation(QuantityEnum quantity, Int32 numberOfGroups, AvgCalculationType AvgType)
        {
            if (!_isOverDeviation1MinAggregationNeeded)
            {
                _overDeviation1MinAggregation = new RMSAggregationData(false);
                _calculatedDataDataOverDeviation1MinAggregation = new CalculatedDataAggregation(numberOfGroups, AvgType);
                _isOverDeviation1MinAggregationNeeded = true;
                delegate_SummUpAggregationParameters del_SummUpAggregationParameters = new delegate_SummUpAggregationParameters(SummUpOverDeviation1MinAggregation);
                _aggregationDelegetas.Add(del_SummUpAggregationParameters);
            }

            _calculatedDataDataOverDeviation1MinAggregation.Clear();
            _calculatedDataDataOverDeviation1MinAggregation.AddQuantity(quantity);
            _calculatedDataDataOverDeviation1MinAggregation.StartTimeInterval = _oneMinStartTimeInterval;
            _calculatedDataDataOverDeviation1MinAggregation.EndTimeInterval = _oneMinEndTimeInterval;
            _calculatedDataDataOverDeviation1MinAggregation.StartTimeList = _oneMinStartTimeList;
            _calculatedDataDataOverDeviation1MinAggregation.EndTimeList = _oneMinEndTimeList;
        }

        /// <summary>
        /// Converts the minute into a percentage above _nominalValue: aggregated 240 with nominal
        /// 230 gives (240 - 230) / 230 * 100, about 4.35. No clamp is applied here, so a minute
        /// below nominal is summed as a negative value.
        /// </summary>
        public void SummUpOverDeviation1MinAggregation(bool doCloseCalculatedData)
        {
            if (_isOneMinFull)
            {
                _calculatedDataDataOverDeviation1MinAggregation.Status = _oneMinStatus;
                _overDeviation1MinAggregation.Aggregate(_oneMinCounter);

                double tempDeviationValue = _overDeviation1MinAggregation.AggregationValue;
                tempDeviationValue = (tempDeviationValue - _nominalValue) / _nominalValue * 100.0; // percent change of supply voltage
                _overDeviation1MinAggregation.Clear();
                _calculatedDataDataOverDeviation1MinAggregation.SummUp(tempDeviationValue, _oneMinDurationInSec, doCloseCalculatedData);
            }
            else
            {
                if (doCloseCalculatedData)
                    _calculatedDataDataOverDeviation1MinAggregation.CloseCalculatedData();
            }
        }
        /// <summary>
        /// Sets up 10-minute RMS aggregation with the same one-time creation and per-call clear as
        /// the 1-minute setups, attaching the 10-minute time fields that go with _isTenMinFull and
        /// _tenMinCounter.
        /// </summary>
        public void InitializeCalculatedDataRMS10MinAggregation(QuantityEnum quantity, Int32 numberOfGroups, AvgCalculationType avgType)
        {
            if (!_isRMS10MinAggregationNeeded)
            {
                _RMS10MinAggregation = new RMSAggregationData(false);
                _calculatedDataRMS10MinAggregation = new CalculatedDataAggregation(numberOfGroups, avgType);
                _isRMS10MinAggregationNeeded = true;
                delegate_SummUpAggregationParameters del_SummUpAggregationParameters = new delegate_SummUpAggregationParameters(SummUpRMS10MinAggregation);
                _aggregationDelegetas.Add(del_SummUpAggregationParameters);
            }

            _calculatedDataRMS10MinAggregation.Clear();
            _calculatedDataRMS10MinAggregation.AddQuantity(quantity);
            _calculatedDataRMS10MinAggregation.StartTimeInterval = _tenMinStartTimeInterval;
            _calculatedDataRMS10MinAggregation.EndTimeInterval = _tenMinEndTimeInterval;
            _calculatedDataRMS10MinAggregation.StartTimeList = _tenMinStartTimeList;
            _calculatedDataRMS10MinAggregation.EndTimeList = _tenMinEndTimeList;
        }

        /// <summary>
        /// At the end of a full 10-minute window, and outside suppress mode, the status is stamped,
        /// the accumulator is aggregated over _tenMinCounter and the value is summed with
        /// _tenMinDurationInSec. The third SummUp argument is always true here, so every full
        /// window closes the result whatever doCloseCalculatedData says; the argument matters only
        /// for a window that is not full.
        /// </summary>
        public void SummUpRMS10MinAggregation(bool doCloseCalculatedData)
        {
            if (_isTenMinFull)
            {
                // While _isSuppressMode is set, neither status nor value is written, so this
                // window adds nothing to the result.
                if (!_isSuppressMode)
                {
                    _calculatedDataRMS10MinAggregation.Status = _tenMinStatus;
                    _RMS10MinAggregation.Aggregate(_tenMinCounter);
                    double tempValue = _RMS10MinAggregation.AggregationValue;
                    _calculatedDataRMS10MinAggregation.SummUp(tempValue, _tenMinDurationInSec, true);
                }
                // The accumulator is cleared even in suppress mode, so samples from a suppressed
                // window are dropped rather than carried into the next one.
                _RMS10MinAggregation.Clear();
            }
            else
            {
                // A 10-minute window that is not full is never summed; it closes the result only
                // on request.
                if (doCloseCalculatedData)
                    _calculatedDataRMS10MinAggregation.CloseCalculatedData();

            }
        }

        /// <summary>
        /// Same 10-minute setup as the RMS one, for the non-fundamental accumulator;
        /// SummUpRMSNonFundamental10MinAggregation is registered on the first call only.
        /// </summary>
        public void InitializeCalculatedDataRMSNonFundamental10MinAggregation(QuantityEnum quantity, Int32 numberOfGroups, AvgCalculationType avgType)
        {
            if (!_isRMSNonFundamental10MinAggregationNeeded)
            {
                _RMSNonFundamental10MinAggregation = new RMSAggregationData(false);
                _calculatedDataRMSNonFundamental10MinAggregation = new CalculatedDataAggregation(numberOfGroups, avgType);
                _isRMSNonFundamental10MinAggregationNeeded = true;
                delegate_SummUpAggregationParameters del_SummUpAggregationParameters = new delegate_SummUpAggregationParameters(SummUpRMSNonFundamental10MinAggregation);
                _aggregationDelegetas.Add(del_SummUpAggregationParameters);
            }

            _calculatedDataRMSNonFundamental10MinAggregation.Clear();
            _calculatedDataRMSNonFundamental10MinAggregation.AddQuantity(quantity);
            _calculatedDataRMSNonFundamental10MinAggregation.StartTimeInterval = _tenMinStartTimeInterval;
            _calculatedDataRMSNonFundamental10MinAggregation.EndTimeInterval = _tenMinEndTimeInterval;
            _calculatedDataRMSNonFundamental10MinAggregation.StartTimeList = _tenMinStartTimeList;
            _calculatedDataRMSNonFundamental10MinAggregation.EndTimeList = _tenMinEndTimeList;
        }

        /// <summary>
        /// Same rule as SummUpRMS10MinAggregation: a full window is summed and closed unless
        /// suppressed, and its accumulator is cleared in either case.
        /// </summary>
        public void SummUpRMSNonFundamental10MinAggregation(bool doCloseCalculatedData)
        {
            if (_isTenMinFull)
            {
                if (!_isSuppressMode)
                {
                    _calculatedDataRMSNonFundamental10MinAggregation.Status = _tenMinStatus;
                    _RMSNonFundamental10MinAggregation.Aggregate(_tenMinCounter);
                    double tempValue = _RMSNonFundamental10MinAggregation.AggregationValue;
                    _calculatedDataRMSNonFundamental10MinAggregation.SummUp(tempValue, _tenMinDurationInSec, true);
                }
                _RMSNonFundamental10MinAggregation.Clear();
            }
            else
            {
                if (doCloseCalculatedData)
                    _calculatedDataRMSNonFundamental10MinAggregation.CloseCalculatedData();
            }
        }

        /// <summary>
        /// Sets up the 10-minute fundamental RMS result, which has no 1-minute or 3-second
        /// counterpart among these methods, with the same one-time creation and per-call clear.
        /// </summary>
        public void InitializeCalculatedDataRMSFundamental10MinAggregation(QuantityEnum quantity, Int32 numberOfGroups, AvgCalculationType avgType)
        {
            if (!_isRMSFundamental10MinAggregationNeeded)
            {
                _RMSFundamental10MinAggregation = new RMSAggregationData(false);
                _calculatedDataRMSFundamental10MinAggregation = new CalculatedDataAggregation(numberOfGroups, avgType);
                _isRMSFundamental10MinAggregationNeeded = true;
                delegate_SummUpAggregationParameters del_SummUpAggregationParameters = new delegate_SummUpAggregationParameters(SummUpRMSFundamental10MinAggregation);
                _aggregationDelegetas.Add(del_SummUpAggregationParameters);
            }

            _calculatedDataRMSFundamental10MinAggregation.Clear();
            _calculatedDataRMSFundamental10MinAggregation.AddQuantity(quantity);
            _calculatedDataRMSFundamental10MinAggregation.StartTimeInterval = _tenMinStartTimeInterval;
            _calculatedDataRMSFundamental10MinAggregation.EndTimeInterval = _tenMinEndTimeInterval;
            _calculatedDataRMSFundamental10MinAggregation.StartTimeList = _tenMinStartTimeList;
            _calculatedDataRMSFundamental10MinAggregation.EndTimeList = _tenMinEndTimeList;
        }

        /// <summary>
        /// Full windows are summed with a forced close unless _isSuppressMode is set; the
        /// accumulator is reset in both cases.
        /// </summary>
        public void SummUpRMSFundamental10MinAggregation(bool doCloseCalculatedData)
        {
            if (_isTenMinFull)
            {
                if (!_isSuppressMode)
                {
                    _calculatedDataRMSFundamental10MinAggregation.Status = _tenMinStatus;
                    _RMSFundamental10MinAggregation.Aggregate(_tenMinCounter);
                    double tempValue = _RMSFundamental10MinAggregation.AggregationValue;
                    _calculatedDataRMSFundamental10MinAggregation.SummUp(tempValue, _tenMinDurationInSec, true);
                }
                _RMSFundamental10MinAggregation.Clear();
            }
            else
            {
                if (doCloseCalculatedData)
                    _calculatedDataRMSFundamental10MinAggregation.CloseCalculatedData();
            }
        }

        /// <summary>
        /// 10-minute THD setup; its accumulator and result are separate objects from the 1-minute
        /// THD ones, so each window length aggregates into its own accumulator.
        /// </summary>
        public void InitializeCalculatedDataTHD10MinAggregation(QuantityEnum quantity, Int32 numberOfGroups, AvgCalculationType AvgType)
        {
            if (!_isTHD10MinAggregationNeeded)
            {
                _THD10MinAggregation = new RMSAggregationData(false);
                _calculatedDataTHD10MinAggregation = new CalculatedDataAggregation(numberOfGroups, AvgType);
                _isTHD10MinAggregationNeeded = true;
                delegate_SummUpAggregationParameters del_SummUpAggregationParameters = new delegate_SummUpAggregationParameters(SummUpTHD10MinAggregation);
                _aggregationDelegetas.Add(del_SummUpAggregationParameters);
            }

            _calculatedDataTHD10MinAggregation.Clear();
            _calculatedDataTHD10MinAggregation.AddQuantity(quantity);
            _calculatedDataTHD10MinAggregation.StartTimeInterval = _tenMinStartTimeInterval;
            _calculatedDataTHD10MinAggregation.EndTimeInterval = _tenMinEndTimeInterval;
            _calculatedDataTHD10MinAggregation.StartTimeList = _tenMinStartTimeList;
            _calculatedDataTHD10MinAggregation.EndTimeList = _tenMinEndTimeList;
        }

        /// <summary>
        /// Same flow as the other 10-minute windows, using the THD accumulator; for a full window
        /// doCloseCalculatedData is ignored and the result is always closed.
        /// </summary>
        public void SummUpTHD10MinAggregation(bool doCloseCalculatedData)
        {
            if (_isTenMinFull)
            {
                if (!_isSuppressMode)
                {
                    _calculatedDataTHD10MinAggregation.Status = _tenMinStatus;
                    _THD10MinAggregation.Aggregate(_tenMinCounter);

                    double tempValue = _THD10MinAggregation.AggregationValue;
                    _calculatedDataTHD10MinAggregation.SummUp(tempValue, _tenMinDurationInSec, true);
                }
                // The reset sits after the suppress check, so the next 10-minute THD window starts
                // empty in every case.
                _THD10MinAggregation.Clear();
            }
            else
            {
                if (doCloseCalculatedData)
                    _calculatedDataTHD10MinAggregation.CloseCalculatedData();
            }
        }
    }
}
