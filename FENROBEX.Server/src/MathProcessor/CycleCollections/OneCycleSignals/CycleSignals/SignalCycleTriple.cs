/*
 * Derives symmetrical-component magnitudes and unbalance percentages for one cycle from the
 * fundamental phasors of three channels. Callers set the wanted quantities through CheckParameters
 * and then call Calculate, which runs CalculateUnbalance at most once per instance under a lock.
 * CalulateUnbalance runs the same computation directly with switches the caller passes in. Each
 * quantity has a validity flag that, once set, stops it being computed again, and the unbalance
 * ratios reuse the stored sequence magnitudes. Instances built with the parameterless constructor
 * report zero for every quantity.
 */
using System;
using System.Threading;
using FENROBEX.Data.MathProcessor;
using FENROBEX.Server.MathProcessor.CycleCalculations.OneCycleSignals.BaseSignals;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces;
using FENROBEX.Server.MathProcessor.Data;


namespace FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.CycleSignals
{
    public class SignalCycleTriple : ICycleSignal,ICycleTriple
    {

        /// <summary>
        /// These are the three phase channels, and the fundamental real and imaginary parts of
        /// their CycleData are the only inputs the computation reads.
        /// </summary>
        private SignalCycleVirtualChannelWithFreq _l1;
        private SignalCycleVirtualChannelWithFreq _l2;
        private SignalCycleVirtualChannelWithFreq _l3;

        public SignalCycleVirtualChannelWithFreq L1
        {
            get { return _l1; }
        }
        public SignalCycleVirtualChannelWithFreq L2
        {
            get { return _l2; }
        }
        public SignalCycleVirtualChannelWithFreq L3
        {
            get { return _l3; }
        }

        public double PositiveSequenceValue
        {
            get { return _posistiveSequenceValue; }
        }
        public double NegativeSequenceValue
        {
            get { return _negativeSequenceValue; }
        }
        public double ZeroSequenceValue
        {
            get { return _zeroSequenceValue; }
        }
        public double UnbalanceValue
        {
            get { return _unbalanceValue; }
        }
        public double ZeroUnbalanceValue
        {
            get { return _zeroUnbalanceValue; }
        }

        /// <summary>
        /// _claculationLock guards Calculate. Once _isExecutingCalculation is true, every later
        /// Calculate call returns without doing any work.
        /// </summary>
        private object _claculationLock;
        private bool _isExecutingCalculation;

        private double _posistiveSequenceValue;
        private double _negativeSequenceValue;
        private double _zeroSequenceValue;
        private double _unbalanceValue;
        private double _zeroUnbalanceValue;

        /// <summary>
        /// These switches say which quantities are requested, and CheckParameters copies them from
        /// CalculateParameters. They all start false, so a Calculate call made before
        /// CheckParameters computes nothing and still marks the work as done.
        /// </summary>
        private bool _doPosistiveSequence;
        private bool _doNegativeSequence;
        private bool _doZeroSequence;
        private bool _doUnbalance;
        private bool _doZeroUnbalance;
        /// <summary>
        /// With delta topology the zero-sequence magnitude is never computed and stays 0.
        /// </summary>
        private bool _isDeltaTopology;

        private bool _doPosistiveSequenceComplex;
        private bool _doNegativeSequenceComplex;
        private bool _doZeroSequenceComplex;
        /// <summary>
        /// When a quantity's validity flag is true, CalculateUnbalance skips that quantity and
        /// keeps its stored value. This means each quantity is computed at most once per instance.
        /// </summary>
        private bool _isPosistiveSequenceValid;
        private bool _isNegativeSequenceValid;
        private bool _isZeroSequenceValid;
        private bool _isUnbalanceValid;
        private bool _isZeroUnbalanceValid;
        /// <summary>
        /// This flag is true only after the parameterless constructor. It sends both calculation
        /// entry points to the branch that zeroes every result instead of reading the channels.
        /// </summary>
        private bool _isNotRightTopology;

        public SignalCycleTriple(SignalCycleVirtualChannelWithFreq l1, SignalCycleVirtualChannelWithFreq l2, SignalCycleVirtualChannelWithFreq l3, bool isDeltaTopology)
        {
            this._isNotRightTopology = false;
            this._l1 = l1;
            this._l2 = l2;
            this._l3 = l3;

            this._claculationLock = new object();
            this._isExecutingCalculation = false;
            _posistiveSequenceValue = 0.0;
            _negativeSequenceValue = 0.0;
            _zeroSequenceValue = 0.0;
            _unbalanceValue = 0.0;
            _zeroUnbalanceValue = 0.0;

            this._doPosistiveSequence = false;
            this._doNegativeSequence = false;
            this._doZeroSequence = false;
            this._doUnbalance = false;
            this._doZeroUnbalance = false;
            this._isDeltaTopology = isDeltaTopology;
            this._isPosistiveSequenceValid = false;
            this._isNegativeSequenceValid = false;
            this._isZeroSequenceValid = false;
            this._isUnbalanceValid = false;
            this._isZeroUnbalanceValid = false;
        }

        /// <summary>
        /// Builds an instance with no channels. Its validity flags start true and
        /// _isNotRightTopology is set, so the empty channel fields are never read.
        /// </summary>
        public SignalCycleTriple() 
        {
            this._claculationLock = new object();
            this._isExecutingCalculation = false;
            _isNotRightTopology = true;
            _posistiveSequenceValue = 0.0;
            _negativeSequenceValue = 0.0;
            _zeroSequenceValue = 0.0;
            _unbalanceValue = 0.0;
            _zeroUnbalanceValue = 0.0;

            this._doPosistiveSequence = false;
            this._doNegativeSequence = false;
            this._doZeroSequence = false;
            this._doUnbalance = false;
            this._doZeroUnbalance = false;
            this._isPosistiveSequenceValid = true;
            this._isNegativeSequenceValid = true;
            this._isZeroSequenceValid = true;
            this._isUnbalanceValid = true;
            this._isZeroUnbalanceValid = true;
        }

        /// <summary>
        /// A_REAL and A_IMAGE form the operator a = 1∠120° (-0.5 + j√3/2). The A_POWER2 pair forms
        /// a² = 1∠240° (-0.5 - j√3/2).
        /// </summary>
        protected readonly double A_REAL = -0.5;

        protected readonly double A_IMAGE = Math.Sqrt(3.0) / 2;

        protected readonly double A_POWER2_REAL = -0.5;

        protected readonly double A_POWER2_IMAGE = -(Math.Sqrt(3.0) / 2);

        protected readonly double SQRT_2 = Math.Sqrt(2.0);

        /// <summary>
        /// This is the upper bound, in percent, for both unbalance ratios.
        /// </summary>
        private readonly double MAX_VALUE = 100.0;


        #region ICycleSignal Members

        /// <summary>
        /// Both times are ignored because the cycle window plays no part in the computation.
        /// </summary>
        public void InitTimes(long startTime, long endTime)
        {
        }

        bool ICycleSignal.IsCalcFlicker { get; set; }

        /// <summary>
        /// This is double-checked locking. The unlocked read skips the lock once the work is done,
        /// and the second check inside the lock stops two threads that both passed the first check
        /// from computing twice.
        /// </summary>
        public void Calculate()
        {
            //если низзя считать прекратить попытки пер рассчет
            if (!this._isExecutingCalculation)
            {
                lock (_claculationLock)
                {

                    //если низзя считать прекратить попытки пер рассчет
                    if (!this._isExecutingCalculation)
                    {
                        if (!_isNotRightTopology)
                        {
                            CalculateUnbalance(this._doPosistiveSequence, this._doNegativeSequence,
                                               this._doZeroSequence, this._doUnbalance,
                                               this._doZeroUnbalance);
                        }
                        else
                        {
                            this._posistiveSequenceValue = 0.0f;
                            this._negativeSequenceValue = 0.0f;
                            this._zeroSequenceValue = 0.0f;
                            this._unbalanceValue = 0.0f;
                            this._zeroUnbalanceValue = 0.0f;
                        }
                        // The barrier orders the result writes before the flag store that marks
                        // the work as done.
                        Thread.MemoryBarrier();
                        this._isExecutingCalculation = true;
                    }
                }
            }
        }

        /// <summary>
        /// Call this before Calculate. It only copies the request switches and resets no validity
        /// flag, so quantities that are already computed stay unchanged.
        /// </summary>
        public void CheckParameters(CalculateParameters Params)
        {
            this._doPosistiveSequence = Params.DoPosistiveSequence;
            this._doNegativeSequence = Params.DoNegativeSequence;
            this._doZeroSequence = Params.DoZeroSequence;
            this._doUnbalance = Params.DoUnbalance;
            this._doZeroUnbalance = Params.DoZeroUnbalance;
        }

        /// <summary>
        /// Makes the same zero-or-compute choice as Calculate, but uses the switches the caller
        /// passes in. It takes no lock and does not check _isExecutingCalculation.
        /// </summary>
        public void CalulateUnbalance(bool positiveSequence, bool negativeSequence, bool zeroSequence, bool unbalance, bool zeroUnbalance)
        {
            if (!_isNotRightTopology)
            {
                CalculateUnbalance(positiveSequence, negativeSequence, zeroSequence, unbalance, zeroUnbalance);
            }
            else
            {
                this._posistiveSequenceValue = 0.0f;
                this._negativeSequenceValue = 0.0f;
                this._zeroSequenceValue = 0.0f;
                this._unbalanceValue = 0.0f;
                this._zeroUnbalanceValue = 0.0f;
            }
        }

        private void CalculateUnbalance(bool DoPositive, bool DoNegative, bool DoZero, bool DoUnbalance, bool DoZeroUnbalance)
        {
            // When nothing is requested, the method returns before it touches the channels.
            if (!DoPositive && !DoNegative && !DoZero && !DoUnbalance && !DoZeroUnbalance)
            {
                return;
            }

            // Each fundamental component is multiplied by √2, so every sequence magnitude is √2
            // times the value from the raw components. The unbalance ratios are not affected by
            // this scaling.
            double real1 = this._l1.CycleData.FundamentalReal * SQRT_2;
            double image1 = this._l1.CycleData.FundamentalImage * SQRT_2;
            double real2 = this._l2.CycleData.FundamentalReal * SQRT_2;
            double image2 = this._l2.CycleData.FundamentalImage * SQRT_2;
            double real3 = this._l3.CycleData.FundamentalReal * SQRT_2;
            double image3 = this._l3.CycleData.FundamentalImage * SQRT_2;

            // The ratios are built from the stored sequence magnitudes, so the sequences they need
            // are switched on here. A sequence that is already valid is still not computed again.
            if (DoUnbalance)
            {
                DoPositive = true;
                DoNegative = true;
            }

            if (DoZeroUnbalance)
            {
                DoPositive = true;
                DoZero = true;
            }

            if (DoPositive && !_isPosistiveSequenceValid)
            {

                // These lines compute the complex products a·V2 and a²·V3 using (x+jy)(u+jv) =
                // (xu−yv) + j(xv+yu). For example, the balanced set V1=1∠0°, V2=1∠−120°, V3=1∠120°
                // gives a·V2 = 1∠0° and a²·V3 = 1∠0°, so the mean is 1∠0° and the positive
                // magnitude is 1.
                double m2Real_1 = this.A_REAL * real2 - (this.A_IMAGE * image2);
                double m2Image_1 = this.A_REAL * image2 + (this.A_IMAGE * real2);
                double m3Real_1 = this.A_POWER2_REAL * real3 - (this.A_POWER2_IMAGE * image3);
                double m3Image_1 = this.A_POWER2_REAL * image3 + (this.A_POWER2_IMAGE * real3);

                double realU = (real1 + m2Real_1 + m3Real_1) / 3.0d;
                double imageU = (image1 + m2Image_1 + m3Image_1) / 3.0d;

                this._posistiveSequenceValue = realU * realU + imageU * imageU;
                this._posistiveSequenceValue = Math.Sqrt(this._posistiveSequenceValue);

                this._isPosistiveSequenceValid = true;

            }

            if (DoNegative && !_isNegativeSequenceValid)
            {

                // The operators are swapped here to form V1 + a²·V2 + a·V3. In the balanced
                // example the terms are 1∠0°, 1∠120° and 1∠240°, which cancel to a magnitude of 0.
                double m2Real_2 = this.A_POWER2_REAL * real2 - (A_POWER2_IMAGE * image2);
                double m2Image_2 = this.A_POWER2_REAL * image2 + (this.A_POWER2_IMAGE * real2);

                double m3Real_2 = this.A_REAL * real3 - (this.A_IMAGE * image3);
                double m3Image_2 = this.A_REAL * image3 + (this.A_IMAGE * real3);

                double realI = (real1 + m2Real_2 + m3Real_2) / 3.0d;
                double imageI = (image1 + m2Image_2 + m3Image_2) / 3.0d;


                this._negativeSequenceValue = realI * realI + imageI * imageI;
                this._negativeSequenceValue = Math.Sqrt(this._negativeSequenceValue);
                this._isNegativeSequenceValid = true;

            }

            if (DoZero && !_isZeroSequenceValid)
            {
                if (!_isDeltaTopology)
                {
                    // The zero sequence is the plain mean of the three phasors, and the balanced
                    // example sums to 0.
                    double realZero = (real1 + real2 + real3) / 3.0d;
                    double imgZero = (image1 + image2 + image3) / 3.0d;

                    this._zeroSequenceValue = realZero * realZero + imgZero * imgZero;
                    this._zeroSequenceValue = Math.Sqrt(this._zeroSequenceValue);
                }

                // The zero sequence is marked valid even for delta topology, so the stored 0 is
                // kept and used by the zero unbalance ratio.
                _isZeroSequenceValid = true;
            }

            if (DoUnbalance && !_isUnbalanceValid)
            {
                try
                {
                    // The unbalance is negative over positive in percent, capped at MAX_VALUE. For
                    // example, 2 over 100 gives 2, and 150 over 100 gives 150, which is clamped to
                    // 100. A positive magnitude of 0 gives 0 when the negative is also 0, and 100
                    // otherwise.
                    if (_posistiveSequenceValue == 0)
                    {
                        if (_negativeSequenceValue == 0)
                        {
                            _unbalanceValue = 0;
                        }
                        else
                        {
                            _unbalanceValue = MAX_VALUE;
                        }
                    }
                    else
                    {
                        _unbalanceValue = ((_negativeSequenceValue/ _posistiveSequenceValue) * 100.0);
                        if (this._unbalanceValue > MAX_VALUE)
                        {
                            this._unbalanceValue = MAX_VALUE;
                        }
                    }

                    this._isUnbalanceValid = true;

                }
                catch (DivideByZeroException)
                {
                    _unbalanceValue = Double.NaN;
                }
            }


            if (DoZeroUnbalance && !_isZeroUnbalanceValid)
            {
                try
                {
                    // The same rule applies to zero over positive, so 5 over 50 gives 10. With
                    // delta topology the zero magnitude stays 0, so the result is 0.
                    if (_posistiveSequenceValue == 0)
                    {
                        if (_zeroSequenceValue == 0)
                        {
                            _zeroUnbalanceValue = 0;
                        }
                        else
                        {
                            _zeroUnbalanceValue = MAX_VALUE;
                        }
                    }
                    else
                    {
                        _zeroUnbalanceValue = ((this._zeroSequenceValue / this._posistiveSequenceValue) * 100.0);
                        if (this._zeroUnbalanceValue > MAX_VALUE)
                        {
                            this._zeroUnbalanceValue = MAX_VALUE;
                        }
                    }
                    this._isZeroUnbalanceValid = true;
                }
                catch (DivideByZeroException)
                {
                    this._zeroUnbalanceValue = Double.NaN;
                }
            }
        }

        /// <summary>
        /// This always throws, so callers must not use it on this type.
        /// </summary>
        public void InitFlagsCycleInfo(bool isFirstCycleInFirstDataObject, bool isLastCycleInLastDataObject, bool isBinary)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
