/*
 * Power factor samples are summarised per interval by one summing delegate that AddQuantity
 * chooses from three things: the requested quantities, the constructor's source or load flag, and
 * the average type. The delegate combines the base class's vector and average routines with one of
 * two min/max rules defined here. All of these routines share the running _maxValue, _minValue and
 * _durationInSeconds fields. GetSummaryComputedSignal later reads the per-interval lists held by
 * the base class and turns each list entry into one SummaryComputedSignal for the quantity in the
 * parameter. AddQuantity has to run before samples are summed, because it is the only method here
 * that sets DelgateSummUp.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Server.MathProcessor.ComputedSignals;
using FENROBEX.Data.Measurements.StandardParameter;

namespace FENROBEX.Server.MathProcessor.CalculatedData
{
    /// <summary>
    /// Min, max and average of the power factor, with separate min and max rules for source and
    /// load types and averages taken arithmetic or RMS.
    /// </summary>
    public class CalculatedDataPowerFactor : BaseCalculatedData
    {
        /// <summary>
        /// Set only in the constructor, it decides between the Source and Load min/max rules each
        /// time AddQuantity runs.
        /// </summary>
        private bool _isSourceType;
        /// <summary>
        /// Only the source or load choice is kept by this class; the cycle count and average type
        /// are passed on to BaseCalculatedData.
        /// </summary>
        public CalculatedDataPowerFactor(int NumberOfCycles, AvgCalculationType AvgType,bool isSourceType)
            : base(NumberOfCycles, AvgType)
        {
            _isSourceType = isSourceType;
        }


        /// <summary>
        /// Selection order matters: the AvgType switch runs last and overrides earlier choices when
        /// Avg is requested, and the early returns skip the Load assignment for source types.
        /// </summary>
        public override void AddQuantity(QuantityEnum quntity)
        {
            // The flags only turn on, never off, so each call adds to the quantities asked for
            // before, and the delegate is chosen again from the full set; QMIN and QMAX set the
            // same flag, so asking for either tracks both.
            switch (quntity)
            {
                case QuantityEnum.QMIN:
                case QuantityEnum.QMAX:
                    _doMinMax = true;
                    break;
                case QuantityEnum.QAVG:
                    _doAvg = true;
                    break;
                case QuantityEnum.Vector:
                    _doVctor = true;
                    break;
                // An unlisted quantity changes no flag, yet the method still reassigns the
                // delegate from the current flags and still runs the AvgType check below.
                default:
                    break;
            }

            // These three blocks cover the combinations without an average, and at most one of
            // them matches; with no flag set none matches and DelgateSummUp keeps whatever it
            // held.
            if (_doVctor && (!_doMinMax) && (!_doAvg))
            {
                DelgateSummUp = this.SummUpVectors;

            }

            if ((!_doVctor) && _doMinMax && (!_doAvg))
            {
                if (_isSourceType)
                {
                    DelgateSummUp = this.SummUpMinMaxSource;
                }
                else
                {
                    DelgateSummUp = this.SummUpMinMaxLoad;
                }
            }

            // Vectors with min/max wrap the same source or load rule together with SummUpVectors.
            if (_doVctor && _doMinMax && (!_doAvg))
            {
                if (_isSourceType)
                {
                    DelgateSummUp = this.SummUpVectorsAndMinMaxSource;
                }
                else
                {
                    DelgateSummUp = this.SummUpVectorsAndMinMaxLoad;
                }
            }

            // When no average was requested none of the inner conditions match, so this switch
            // then only checks _avgType and leaves the delegate chosen above.
            switch (_avgType)
            {
                case AvgCalculationType.Arithmetic:
                    // For example, Vector then QAVG with Arithmetic ends with
                    // SummUpVectorsAndAvgArithmetic, replacing the SummUpVectors set by the first
                    // call.
                    if ((!_doVctor) && (!_doMinMax) && _doAvg)
                    {
                        DelgateSummUp = this.SummUpAvarageArithmetic;
                    }
                    if (_doVctor && (!_doMinMax) && _doAvg)
                    {
                        DelgateSummUp = this.SummUpVectorsAndAvgArithmetic;
                    }
                    if ((!_doVctor) && _doMinMax && _doAvg)
                    {
                        if (_isSourceType)
                        {
                            DelgateSummUp = this.SummUpMinMaxAndAvgArithmeticSource;
                            return;
                        }
                        DelgateSummUp = this.SummUpMinMaxAndAvgArithmeticLoad;
                    }
                    if (_doVctor && _doMinMax && _doAvg)
                    {
                        if (_isSourceType)
                        {
                            DelgateSummUp = this.SummUpVectorsAndMinMaxAndAvgArithmeticSource;
                            return;
                        }
                        DelgateSummUp = this.SummUpVectorsAndMinMaxAndAvgArithmeticLoad;
                    }
                    break;
                // Same four combinations as the Arithmetic case, each using the RMS routine
                // instead.
                case AvgCalculationType.RMS:
                    if ((!_doVctor) && (!_doMinMax) && _doAvg)
                    {
                        DelgateSummUp = this.SummUpAvarageRMS;
                    }
                    if (_doVctor && (!_doMinMax) && _doAvg)
                    {
                        DelgateSummUp = this.SummUpVectorsAndAvgRMS;
                    }
                    if ((!_doVctor) && _doMinMax && _doAvg)
                    {
                        if (_isSourceType)
                        {
                            DelgateSummUp = this.SummUpMinMaxAndAvgRMSSource;
                            return;
                        }
                        DelgateSummUp = this.SummUpMinMaxAndAvgRMSLoad;
                    }
                    if (_doVctor && _doMinMax && _doAvg)
                    {
                        if (_isSourceType)
                        {
                            DelgateSummUp = this.SummUpVectorsAndMinMaxAndAvgRMSSource;
                            return;
                        }
                        DelgateSummUp = this.SummUpVectorsAndMinMaxAndAvgRMSLoad;
                    }
                    break;
                default:
                    // An AvgType other than Arithmetic or RMS throws here, even when no average
                    // was requested.
                    throw new NotSupportedException();
            }


        }
        /// <summary>
        /// For load the comparisons are reversed: _maxValue keeps the smallest value and _minValue
        /// the largest. For example, after 0.9 then 0.8, max is 0.8 and min is 0.9.
        /// </summary>
        public void SummUpMinMaxLoad(double value, double duration, int binaryIndex)
        {

            // When _durationInSeconds is zero the interval has no samples yet, so the first value
            // always seeds both ends.
            if ((_maxValue > value) || (_durationInSeconds == 0) || double.IsNaN(_maxValue))
            {
                _maxValue = value;
            }
            // As for max, comparisons with NaN are false, so the IsNaN test is what lets a stored
            // NaN be replaced; a NaN sample is ignored unless the duration is zero or the stored
            // value is already NaN.
            if ((_minValue < value) || (_durationInSeconds == 0) || double.IsNaN(_minValue))
                _minValue = value;
        }

        /// <summary>
        /// For source, negative values rank above non-negative ones for max. After 0.9 then -0.95,
        /// max is -0.95; a later -0.97 is ignored because it is below -0.95.
        /// </summary>
        public void SummUpMinMaxSource(double value, double duration, int binaryIndex)
        {
            // Seeding both ends and returning means the first value is taken whatever its sign, so
            // the sign rules below only compare later samples against it.
            if (_durationInSeconds == 0)
            {
                _maxValue = value;
                _minValue = value;
                return;
            }

            // A negative max is only replaced by a negative value closer to zero: max -0.95 and
            // value -0.9 give -0.9, while any non-negative value is ignored. A NaN max fails this
            // test and falls to the branch below.
            if (_maxValue < 0)
            {
                if ((value < 0) && (value > _maxValue))
                {
                    _maxValue = value;
                }
            }
            else
            {
                // A non-negative or NaN max gives way to any negative value; otherwise the larger
                // non-negative value wins, for example 0.8 then 0.9 gives 0.9. A NaN sample is
                // ignored here unless max is already NaN.
                if (value < 0 || double.IsNaN (_maxValue))
                {
                    _maxValue = value;
                }
                else
                    if (value > _maxValue)
                        _maxValue = value;
            }


            // For min, non-negative values rank below negative ones. After -0.9 then 0.95, min is
            // 0.95; a later 0.97 is ignored because it is above 0.95.
            if (_minValue >= 0)
            {
                // A non-negative min is only replaced by a smaller non-negative value, such as
                // 0.95 then 0.9 giving 0.9; negative values are ignored. A NaN min fails this test
                // and falls to the branch below.
                if ((value >= 0) && (value < _minValue))
                {
                    _minValue = value;
                }
            }
            else
            {
                // A negative or NaN min gives way to any non-negative value; otherwise the more
                // negative value wins, for example -0.9 then -0.95 gives -0.95.
                if (value >= 0 || double.IsNaN(_minValue))
                {
                    _minValue = value;
                }
                else
                    if (value < _minValue)
                        _minValue = value;
            }


        }

        /// <summary>
        /// Each combined routine forwards the same value, duration and binaryIndex unchanged to its
        /// parts, and runs them in a fixed order: vectors, then min/max, then average.
        /// </summary>
        protected void SummUpVectorsAndMinMaxLoad(double value, double duration, int binaryIndex)
        {
            SummUpVectors(value, duration, binaryIndex);
            SummUpMinMaxLoad(value, duration, binaryIndex);
        }

        protected void SummUpVectorsAndMinMaxSource(double value, double duration, int binaryIndex)
        {
            SummUpVectors(value, duration, binaryIndex);
            SummUpMinMaxSource(value, duration, binaryIndex);
        }

        protected void SummUpMinMaxAndAvgArithmeticLoad(double value, double duration, int binaryIndex)
        {
            SummUpMinMaxLoad(value, duration, binaryIndex);
            SummUpAvarageArithmetic(value, duration, binaryIndex);
        }
        protected void SummUpMinMaxAndAvgArithmeticSource(double value, double duration, int binaryIndex)
        {
            SummUpMinMaxSource(value, duration, binaryIndex);
            SummUpAvarageArithmetic(value, duration, binaryIndex);
        }

        protected void SummUpMinMaxAndAvgRMSLoad(double value, double duration, int binaryIndex)
        {
            SummUpMinMaxLoad(value, duration, binaryIndex);
            SummUpAvarageRMS(value, duration, binaryIndex);
        }

        protected void SummUpMinMaxAndAvgRMSSource(double value, double duration, int binaryIndex)
        {
            SummUpMinMaxSource(value, duration, binaryIndex);
            SummUpAvarageRMS(value, duration, binaryIndex);
        }

        protected void SummUpVectorsAndMinMaxAndAvgArithmeticLoad(double value, double duration, int binaryIndex)
        {
            SummUpVectors(value, duration, binaryIndex);
            SummUpMinMaxLoad(value, duration, binaryIndex);
            SummUpAvarageArithmetic(value, duration, binaryIndex);
        }
        protected void SummUpVectorsAndMinMaxAndAvgArithmeticSource(double value, double duration, int binaryIndex)
        {
            SummUpVectors(value, duration, binaryIndex);
            SummUpMinMaxSource(value, duration, binaryIndex);
            SummUpAvarageArithmetic(value, duration, binaryIndex);
        }

        protected void SummUpVectorsAndMinMaxAndAvgRMSLoad(double value, double duration, int binaryIndex)
        {
            SummUpVectors(value, duration, binaryIndex);
            SummUpMinMaxLoad(value, duration, binaryIndex);
            SummUpAvarageRMS(value, duration, binaryIndex);
        }

        protected void SummUpVectorsAndMinMaxAndAvgRMSSource(double value, double duration, int binaryIndex)
        {
            SummUpVectors(value, duration, binaryIndex);
            SummUpMinMaxSource(value, duration, binaryIndex);
            SummUpAvarageRMS(value, duration, binaryIndex);
        }


        #region Abstract Function Members
        /// <summary>
        /// The loop runs to _statusList.Count and indexes the min, max, sum and duration lists with
        /// the same i, so all of them need at least that many entries.
        /// </summary>
        public override List<SummaryComputedSignal> GetSummaryComputedSignal(StandardMeasurementParameter parameter)
        {
            List<SummaryComputedSignal> retList = new List<SummaryComputedSignal>(_statusList.Count);
            for (int i = 0; i < _statusList.Count; i++)
            {
                // The sentinel is overwritten with NaN inside the stored list itself. This must
                // come before the QAVG branch, whose test expects _minValueList[i] to already be
                // NaN for an interval whose min stayed at its sentinel.
                if (_minValueList[i] == double.MaxValue)
                    _minValueList[i] = double.NaN;
                if (_maxValueList[i] == double.MinValue)
                    _maxValueList[i] = double.NaN;

                Double value = double.NaN;
              
                SummaryComputedSignal scs;
              
                
                // Only QMIN, QMAX and QAVG are handled; any other quantity, Vector included,
                // throws on the first interval, and with no intervals the empty list is returned
                // without the quantity being checked.
                switch (parameter.Quantity)
                {
                    case QuantityEnum.QMIN:
                        value = _minValueList[i];
                        break;
                    case QuantityEnum.QMAX:
                        value = _maxValueList[i];
                        break;
                    case QuantityEnum.QAVG:
                        // This checks the running _maxValue, not the list entry for interval i.
                        if((_sumTimesDurationList[i] == 0) && double.IsNaN(_minValueList[i]) && double.IsNaN(_maxValue))
                        {
                            value = double.NaN;
                        }
                        else if(_durationInSecondsList[i] != 0)
                        {
                            // The same _avgType that chose the summing routine decides here how
                            // the stored sum becomes an average.
                            switch (_avgType)
                            {
                                case AvgCalculationType.Arithmetic:
                                    // The stored sum is value times duration, so dividing by total
                                    // duration gives the time-weighted mean; for example 0.9·2 +
                                    // 0.8·2 over 4 s gives 0.85.
                                    value = _sumTimesDurationList[i]/_durationInSecondsList[i];
                                    break;
                                case AvgCalculationType.RMS:
                                    value = _sumTimesDurationList[i] / _durationInSecondsList[i];
                                    // For RMS the sums are expected to hold squared values; for
                                    // example a ratio of 0.64 gives 0.8.
                                    value = Math.Sqrt(value);
                                    break;
                                default:
                                    throw new NotSupportedException();
                            }

                            // A result equal to a sentinel value is reported as NaN, not as a real
                            // number.
                            if ((value == double.MaxValue) || (value == double.MinValue))
                            {
                                value = double.NaN;
                            }
                        }
                        else
                        {
                            // An interval with zero duration has no average and yields NaN.
                            value =  double.NaN;
                        }
                        break;
                    default:
                        throw new Exception("Not Valid quantity " + parameter.Quantity.ToString());

                }
                scs = new SummaryComputedSignal(i, parameter, value);

                retList.Add(scs);
            }
            return retList;
        }
        #endregion

    }
}
