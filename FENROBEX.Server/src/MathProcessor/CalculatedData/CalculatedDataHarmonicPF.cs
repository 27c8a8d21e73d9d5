/*
 * Adds power-factor min/max rules on top of the harmonic accumulator. The constructor stores a
 * source-or-load choice, and AddQuantity uses it to point both SummUp delegates at Load or Source
 * comparison methods. The composite methods here call the inherited vector and average helpers
 * around those rules. Each sample still goes through the base SummUp, which runs the delegate
 * before adding the duration, so every min/max method here treats _durationInSeconds == 0 as the
 * first sample of an interval. Closing intervals, Reset and the summary output are inherited
 * unchanged, so QMAX and QMIN report whatever these rules stored.
 */
namespace FENROBEX.Server.MathProcessor.CalculatedData
{
    using FENROBEX.Data.Measurements.Enums;
    using System;

    /// <summary>
    /// Power-factor variant. Min/max follow source or load rules chosen by isSourceType; averaging
    /// is inherited unchanged.
    /// </summary>
    public class CalculatedDataHarmonicPF : CalculatedDataHarmonic
    {
        #region Fields

        /// <summary>
        /// Fixed at construction; it picks which min/max rule AddQuantity wires in.
        /// </summary>
        bool _isSourceType;
        

        #endregion

        #region Constractors

        /// <summary>
        /// The base constructor runs Reset before _isSourceType is assigned. The base class never
        /// reads the flag, so nothing sees it unset until AddQuantity is called.
        /// </summary>
        public CalculatedDataHarmonicPF(int numberOfCycles, AvgCalculationType avgType, bool isSourceType) : base(numberOfCycles, avgType)
        {
            _isSourceType = isSourceType;
        }
        #endregion

        /// <summary>
        /// Same flag logic and selection order as the base class, but every min/max branch picks
        /// the Source or Load method. The RMS zero-harmonic path still falls back to the arithmetic
        /// sum.
        /// </summary>
        public override void AddQuantity(QuantityEnum quntity)
        {
            // Neither this method nor Reset ever clears the flags, so each call only adds to what
            // earlier calls requested.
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

            }

            // These three branches cover the flag sets without averaging, and the switch below
            // covers the four with averaging. A non-empty flag set therefore matches exactly one
            // assignment, and an empty one leaves the delegates as they were.
            if (_doVctor && !_doMinMax && !_doAvg)
            {
                DelgateSummUp = new delegate_SummUp(SummUpVectors);
                DelgateSummUpForZeroHarmonic = new delegate_SummUp(SummUpVectors);
            }
            // Example: with isSourceType false and only QMAX requested, both delegates become
            // SummUpMinMaxLoad.
            if (!_doVctor && _doMinMax && !_doAvg)
            {
                if (_isSourceType)
                {
                    DelgateSummUp = new delegate_SummUp(SummUpMinMaxSource);
                    DelgateSummUpForZeroHarmonic = new delegate_SummUp(SummUpMinMaxSource);
                }
                else
                {
                    DelgateSummUp = new delegate_SummUp(SummUpMinMaxLoad);
                    DelgateSummUpForZeroHarmonic = new delegate_SummUp(SummUpMinMaxLoad);
                }
            }
            if (_doVctor && _doMinMax && !_doAvg)
            {
                if (_isSourceType)
                {
                    DelgateSummUp = new delegate_SummUp(SummUpVectorsAndMinMaxSource);
                    DelgateSummUpForZeroHarmonic = new delegate_SummUp(SummUpVectorsAndMinMaxSource);
                }
                else
                {
                    DelgateSummUp = new delegate_SummUp(SummUpVectorsAndMinMaxLoad);
                    DelgateSummUpForZeroHarmonic = new delegate_SummUp(SummUpVectorsAndMinMaxLoad);
                }           
            }

            switch (_avgType)
            {
                case AvgCalculationType.Arithmetic:
                    if (!_doVctor && !_doMinMax && _doAvg)
                    {
                        DelgateSummUp = new delegate_SummUp(SummUpAvarageArithmetic);
                        DelgateSummUpForZeroHarmonic = new delegate_SummUp(SummUpAvarageArithmetic);
                    }
                    if (_doVctor && !_doMinMax && _doAvg)
                    {
                        DelgateSummUp = new delegate_SummUp(SummUpVectorsAndAvgArithmetic);
                        DelgateSummUpForZeroHarmonic = new delegate_SummUp(SummUpVectorsAndAvgArithmetic);
                    }
                    if (!_doVctor && _doMinMax && _doAvg)
                    {
                        if (_isSourceType)
                        {
                            DelgateSummUp = new delegate_SummUp(SummUpMinMaxAndAvgArithmeticSource);
                            DelgateSummUpForZeroHarmonic = new delegate_SummUp(SummUpMinMaxAndAvgArithmeticSource);
                        }
                        else
                        {
                            DelgateSummUp = new delegate_SummUp(SummUpMinMaxAndAvgArithmeticLoad);
                            DelgateSummUpForZeroHarmonic = new delegate_SummUp(SummUpMinMaxAndAvgArithmeticLoad);
                        }
                    }
                    if (_doVctor && _doMinMax && _doAvg)
                    {
                        if (_isSourceType)
                        {
                            DelgateSummUp = new delegate_SummUp(SummUpVectorsAndMinMaxAndAvgArithmeticSource);
                            DelgateSummUpForZeroHarmonic = new delegate_SummUp(SummUpVectorsAndMinMaxAndAvgArithmeticSource);
                        }
                        else
                        {
                            DelgateSummUp = new delegate_SummUp(SummUpVectorsAndMinMaxAndAvgArithmeticLoad);
                            DelgateSummUpForZeroHarmonic = new delegate_SummUp(SummUpVectorsAndMinMaxAndAvgArithmeticLoad);
                        }              

                    }
                    break;

                // Only the averaging half differs between the two delegates. The min/max half uses
                // the same Source or Load rule, so harmonic 0 and the other harmonics rank values
                // the same way.
                case AvgCalculationType.RMS:
                    if (!_doVctor && !_doMinMax && _doAvg)
                    {
                        DelgateSummUp = new delegate_SummUp(SummUpAvarageRMS);
                        DelgateSummUpForZeroHarmonic = new delegate_SummUp(SummUpAvarageArithmetic);
                    }
                    if (_doVctor && !_doMinMax && _doAvg)
                    {
                        DelgateSummUp = new delegate_SummUp(SummUpVectorsAndAvgRMS);
                        DelgateSummUpForZeroHarmonic = new delegate_SummUp(SummUpVectorsAndAvgArithmetic);
                    }
                    if (!_doVctor && _doMinMax && _doAvg)
                    {
                        if (_isSourceType)
                        {
                            DelgateSummUp = new delegate_SummUp(SummUpMinMaxAndAvgRMSSource);
                            DelgateSummUpForZeroHarmonic = new delegate_SummUp(SummUpMinMaxAndAvgArithmeticSource);
                        }
                        else
                        {
                            DelgateSummUp = new delegate_SummUp(SummUpMinMaxAndAvgRMSLoad);
                            DelgateSummUpForZeroHarmonic = new delegate_SummUp(SummUpMinMaxAndAvgArithmeticLoad);
                        }                       
                    }
                    if (_doVctor && _doMinMax && _doAvg)
                    {
                        if (_isSourceType)
                        {
                            DelgateSummUp = new delegate_SummUp(SummUpVectorsAndMinMaxAndAvgRMSSource);
                            DelgateSummUpForZeroHarmonic = new delegate_SummUp(SummUpVectorsAndMinMaxAndAvgArithmeticSource);

                        }
                        else
                        {
                            DelgateSummUp = new delegate_SummUp(SummUpVectorsAndMinMaxAndAvgRMSLoad);
                            DelgateSummUpForZeroHarmonic = new delegate_SummUp(SummUpVectorsAndMinMaxAndAvgArithmeticLoad);

                        }
                    }
                    break;
                // When this throws, the flag and any non-averaging delegate chosen above have
                // already been assigned.
                default: throw new NotSupportedException();
            }

        }

        /// <summary>
        /// Reversed comparisons: "max" keeps the smallest value seen and "min" keeps the largest.
        /// For example, 0.9 then 0.8 gives max 0.8 and min 0.9. A NaN running value is replaced by
        /// the next sample.
        /// </summary>
        public void SummUpMinMaxLoad(double value, double duration, int binaryIndex)
        {
            
            // Unlike the base SummUpMinMax, a NaN stored here does not stick, because the IsNaN
            // test lets the next sample overwrite it. A NaN sample itself fails both comparisons
            // unless it is the first sample.
            if (value < _maxValue ||  _durationInSeconds == 0 || double.IsNaN(_maxValue))
            {
                _maxValue = value;
            }

            if (value > _minValue || _durationInSeconds == 0 || double.IsNaN(_minValue))
            {
                _minValue = value;
            }
        }

        /// <summary>
        /// Signed rule. Negative values rank above non-negative ones for max, and non-negative
        /// values rank above negative ones for min. For example, 0.5 then -0.9 gives max -0.9 and
        /// min 0.5.
        /// </summary>
        public void SummUpMinMaxSource(double value, double duration, int binaryIndex)
        {
            // Seeding both values and returning keeps the sign rules below from comparing against
            // the zeros left by ResetValues.
            if (_durationInSeconds == 0)
            {
                _maxValue = value;
                _minValue = value;
                return;

            }

            
            #region sources


            // Once max is negative, only a negative value closer to zero replaces it; non-negative
            // values never do.
            if (_maxValue < 0)
            {
                // Example: with max -0.5, a sample of -0.3 replaces it, while -0.7 and 0.4 do not.
                if (value < 0 && value > _maxValue )
                {
                    _maxValue = value;
                }
            }
            else
            {
                // A non-negative max is replaced by any negative value, by any larger value, or
                // when it is NaN.
                if (value < 0 || double.IsNaN(_maxValue))
                {
                    // A NaN sample is stored here only when the running max is already NaN,
                    // because every comparison with it is false.
                    _maxValue = value;
                }
                else if (value > _maxValue)
                {
                    // Example: with max 0.5, a sample of 0.7 gives 0.7, and a later -0.9 gives
                    // -0.9 through the branch above.
                    _maxValue = value;
                }
            }

            // Once min is non-negative, only a smaller non-negative value replaces it.
            if (_minValue >= 0)
            {
                // Example: with min 0.5, a sample of 0.3 replaces it, while -0.2 does not.
                if (value >= 0 && value < _minValue)
                {
                    _minValue = value;
                }
            }

            else
            {
                // A negative min is replaced by any non-negative value, by a more negative value,
                // or when it is NaN.
                if (value >= 0 || double.IsNaN(_minValue))
                {
                    // Example: with min -0.9, a sample of 0.1 gives 0.1.
                    _minValue = value;
                }
                else if (value < _minValue)
                {
                    // Example: with min -0.3, a sample of -0.8 gives -0.8.
                    _minValue = value;
                }
            }
            #endregion
        }

        /// <summary>
        /// Neither helper touches _durationInSeconds, so the Load rule still sees whether this is
        /// the interval's first sample.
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

        /// <summary>
        /// The base SummUpMinMaxAndAvgArithmetic inlines the plain comparisons. This method calls
        /// the Load rule instead and then the shared arithmetic sum, so NaN samples are still left
        /// out of the sum.
        /// </summary>
        protected void SummUpMinMaxAndAvgArithmeticLoad(double value, double duration, int binaryIndex)
        {
            SummUpMinMaxLoad (value, duration, binaryIndex);
            SummUpAvarageArithmetic(value, duration, binaryIndex);
        }

        /// <summary>
        /// Besides the arithmetic source case, this is also the zero-harmonic delegate for RMS
        /// source with min/max and no vector, so harmonic 0 keeps a plain value*duration sum.
        /// </summary>
        protected  void SummUpMinMaxAndAvgArithmeticSource(double value, double duration, int binaryIndex)
        {
            SummUpMinMaxSource(value, duration, binaryIndex);
            SummUpAvarageArithmetic(value, duration, binaryIndex);
        }

        /// <summary>
        /// Wired for arithmetic averaging with all three flags and load rules. With RMS it serves
        /// as the zero-harmonic delegate only.
        /// </summary>
        protected void SummUpVectorsAndMinMaxAndAvgArithmeticLoad(double value, double duration, int binaryIndex)
        {
            SummUpVectors(value, duration, binaryIndex);
            SummUpMinMaxLoad(value, duration, binaryIndex);
            SummUpAvarageArithmetic(value, duration, binaryIndex);
        }
        /// <summary>
        /// Wired for arithmetic averaging with all three flags and source rules. With RMS it serves
        /// as the zero-harmonic delegate only.
        /// </summary>
        protected void SummUpVectorsAndMinMaxAndAvgArithmeticSource(double value, double duration, int binaryIndex)
        {
            SummUpVectors(value, duration, binaryIndex);
            SummUpMinMaxSource(value, duration, binaryIndex);
            SummUpAvarageArithmetic(value, duration, binaryIndex);
        }

        /// <summary>
        /// Wired only as the normal-harmonic delegate. For harmonic 0 AddQuantity pairs it with the
        /// Arithmetic load variant.
        /// </summary>
        protected void SummUpVectorsAndMinMaxAndAvgRMSLoad(double value, double duration, int binaryIndex)
        {
            SummUpVectors(value, duration, binaryIndex);
            SummUpMinMaxLoad(value, duration, binaryIndex);
            SummUpAvarageRMS(value, duration, binaryIndex);
        }
        /// <summary>
        /// Wired only as the normal-harmonic delegate. For harmonic 0 AddQuantity pairs it with the
        /// Arithmetic source variant.
        /// </summary>
        protected void SummUpVectorsAndMinMaxAndAvgRMSSource(double value, double duration, int binaryIndex)
        {
            SummUpVectors(value, duration, binaryIndex);
            SummUpMinMaxSource(value, duration, binaryIndex);
            SummUpAvarageRMS(value, duration, binaryIndex);
        }

        /// <summary>
        /// Example: samples 0.6 and 0.8 for 1 s each add 0.36 + 0.64 = 1.0 to the sum, so the base
        /// summary averages to sqrt(1.0/2) ≈ 0.707. The Load rule gives max 0.6 and min 0.8.
        /// </summary>
        protected virtual void SummUpMinMaxAndAvgRMSLoad(double value, double duration, int binaryIndex)
        {
            SummUpMinMaxLoad(value, duration, binaryIndex);
            SummUpAvarageRMS(value, duration, binaryIndex);
        }

        /// <summary>
        /// Example: -0.6 then 0.8 for 1 s each. The first sample seeds both values. The second
        /// leaves max at -0.6 because it is non-negative, replaces the negative min to give 0.8,
        /// and the sum reaches 0.36 + 0.64 = 1.0.
        /// </summary>
        protected virtual void SummUpMinMaxAndAvgRMSSource(double value, double duration, int binaryIndex)
        {
            SummUpMinMaxSource(value, duration, binaryIndex);
            SummUpAvarageRMS(value, duration, binaryIndex);
        }
    }
}
