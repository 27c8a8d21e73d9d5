/*
 * Computes symmetrical components from the fundamental phasors of three phase signals. It yields
 * the positive, negative and zero sequence magnitudes, plus the negative/positive and
 * zero/positive ratios as percentages. CheckParameters must run before Calculate, because
 * Calculate reads the requested quantities from the stored parameters. The phase signals are read
 * only inside Calculate, so they must already be calculated by then. When built from topology
 * alone, Calculate skips the math and sets positive, negative, zero and unbalance to 0. Results
 * are read through the ICycleTriple properties.
 */
using System;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces;
using FENROBEX.Server.MathProcessor.Data;

namespace FENROBEX.Server.MathProcessor.ClassACalculation.Signals
{
    public class SignalClassATriple : ICycleSignal, ICycleTriple
    {
        private CalculateParameters _parameters;                // parameter object which details which parameter to calculate
        private TopologyEnum _topology;                       // hold the topology of the feeder
        private bool _isVoltageSignal;                          // indicates a voltage signal, if false its a current signal
        private SignalClassABase _l1;                           // hold l1 signal
        private SignalClassABase _l2;                           // hold l2 signal
        private SignalClassABase _l3;                           // hold l3 signal
        private bool _isNotRightTopology;                       // indicates that all triples must be zero


        private double _posistiveSequenceValue;
        private double _negativeSequenceValue;
        private double _zeroSequenceValue;
        private double _unbalanceValue;
        private double _zeroUnbalanceValue;

        /// <summary>
        /// The rotation operator a = -0.5 + j·√3/2 (120°) and a² = -0.5 - j·√3/2 (240°), kept as
        /// real and imaginary parts so the complex products can be written out by hand.
        /// </summary>
        private readonly double A_REAL = -0.5;
        private readonly double A_IMAGE = Math.Sqrt(3) / 2;
        private readonly double A_POWER2_REAL = -0.5;
        private readonly double A_POWER2_IMAGE = -Math.Sqrt(3) / 2;
        /// <summary>
        /// The fundamental components are multiplied by √2 before use. This scales the three
        /// magnitudes equally and leaves the percentage ratios unchanged.
        /// </summary>
        protected readonly double SQRT_2 = Math.Sqrt(2);
        /// <summary>
        /// Upper bound for both percentage ratios. It is also the value given when the positive
        /// sequence is 0 but the numerator is not.
        /// </summary>
        private readonly double MAX_VALUE = 100;

        /// <summary>
        /// Keeps references to the three phase signals rather than their values, so Calculate sees
        /// whatever those signals hold at the time it runs.
        /// </summary>
        public SignalClassATriple(SignalClassABase l1, SignalClassABase l2, SignalClassABase l3, TopologyEnum topology, bool isVoltage)
        {
            _l1 = l1;
            _l2 = l2;
            _l3 = l3;
            _isNotRightTopology = false;
            _topology = topology;
            _isVoltageSignal = isVoltage;
        }

        /// <summary>
        /// Used when no phase signals are wired in: _l1 stays null, so Nominal returns 0 and
        /// Calculate never touches the phases.
        /// </summary>
        public SignalClassATriple(TopologyEnum topology, bool isVoltage)
        {
            _isNotRightTopology = true;
            _topology = topology;
            _isVoltageSignal = isVoltage;
        }

        #region ICycleSignal

        public void InitTimes(long startTime, long endTime)
        { }

        /// <summary>
        /// Only stores the parameters. Calculate dereferences them, so calling Calculate first
        /// would throw a NullReferenceException.
        /// </summary>
        public void CheckParameters(CalculateParameters Params)
        {
            _parameters = Params;
        }

        public void Calculate()
        {
            if (!_isNotRightTopology)
            {
                CalculateUnbalance(_parameters.DoPosistiveSequence, _parameters.DoNegativeSequence, _parameters.DoZeroSequence,
                    _parameters.DoUnbalance, _parameters.DoZeroUnbalance);
            }
            else
            {
                _posistiveSequenceValue = 0;
                _negativeSequenceValue = 0;
                _zeroSequenceValue = 0;
                _unbalanceValue = 0;
            }
        }

        public void CalculateInSuppressMode()
        { }

        private void CalculateUnbalance(bool doPositive, bool doNegative, bool doZero, bool doUnbalance, bool doZeroUnbalance)
        {
            if (true)
            {
                // Returns before reading any phase when nothing is requested, leaving earlier
                // results in place.
                if (!doPositive && !doNegative && !doZero && !doUnbalance && !doZeroUnbalance) { return; }

                double l1Real = _l1.FundamentalReal * SQRT_2;
                double l1Image = _l1.FundamentalImage * SQRT_2;
                double l2Real = _l2.FundamentalReal * SQRT_2;
                double l2Image = _l2.FundamentalImage * SQRT_2;
                double l3Real = _l3.FundamentalReal * SQRT_2;
                double l3Image = _l3.FundamentalImage * SQRT_2;

                // Each ratio needs its two operands, so requesting a ratio forces those sequences
                // to be computed even if they were not asked for.
                if (doUnbalance)
                {
                    doPositive = true;
                    doNegative = true;
                }
                if (doZeroUnbalance)
                {
                    doPositive = true;
                    doZero = true;
                }

                if (doPositive)
                {
                    // Complex product a·V2 written as (ar·x - ai·y, ar·y + ai·x); the next two
                    // lines do the same for a²·V3.
                    double l2Multiply1Real = A_REAL * l2Real - A_IMAGE * l2Image;
                    double l2Multiply1Image = A_REAL * l2Image + A_IMAGE * l2Real;
                    double l3Multiply2Real = A_POWER2_REAL * l3Real - A_POWER2_IMAGE * l3Image;
                    double l3Multiply2Image = A_POWER2_REAL * l3Image + A_POWER2_IMAGE * l3Real;

                    // V1 = (V1 + a·V2 + a²·V3)/3. For a balanced set 1∠0°, 1∠-120°, 1∠120°, all
                    // three terms rotate to 1∠0°, giving a magnitude of 1 before the √2 scaling.
                    double sqPositiveReal = (l1Real + l2Multiply1Real + l3Multiply2Real) / 3.0;
                    double sqPositiveImage = (l1Image + l2Multiply1Image + l3Multiply2Image) / 3.0;

                    _posistiveSequenceValue = (sqPositiveReal * sqPositiveReal) + (sqPositiveImage * sqPositiveImage);
                    _posistiveSequenceValue = Math.Sqrt(_posistiveSequenceValue);
                }
                if (doNegative)
                {
                    double l2Multiply2Real = A_POWER2_REAL * l2Real - A_POWER2_IMAGE * l2Image;
                    double l2Multiply2Image = A_POWER2_REAL * l2Image + A_POWER2_IMAGE * l2Real;
                    double l3Multiply1Real = A_REAL * l3Real - A_IMAGE * l3Image;
                    double l3Multiply1Image = A_REAL * l3Image + A_IMAGE * l3Real;

                    // V2 = (V1 + a²·V2 + a·V3)/3. For the same balanced set the terms land at 0°,
                    // 120° and 240°, so they cancel and the result is 0.
                    double sqNegativeReal = (l1Real + l2Multiply2Real + l3Multiply1Real) / 3.0;
                    double sqNegativeImage = (l1Image + l2Multiply2Image + l3Multiply1Image) / 3.0;

                    _negativeSequenceValue = (sqNegativeReal * sqNegativeReal) + (sqNegativeImage * sqNegativeImage);
                    _negativeSequenceValue = Math.Sqrt(_negativeSequenceValue);
                }
                if (doZero)
                {
                    // For ThreeWire the zero sequence is not computed and keeps its previous
                    // value, which is 0 until first set.
                    if (_topology != TopologyEnum.ThreeWire)
                    {
                        double sqNeutralReal = (l1Real + l2Real + l3Real) / 3.0;
                        double sqNeutralImage = (l1Image + l2Image + l3Image) / 3.0;

                        _zeroSequenceValue = (sqNeutralReal * sqNeutralReal) + (sqNeutralImage * sqNeutralImage);
                        _zeroSequenceValue = Math.Sqrt(_zeroSequenceValue);
                    }
                }
                if (doUnbalance)
                {
                    // Ratio of negative to positive, in percent. For example, negative 5 and
                    // positive 100 give 5; negative 150 and positive 100 give 150, which is capped
                    // to 100. A zero positive gives 0 if negative is also 0, otherwise 100, so
                    // there is no division by zero.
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
                        _unbalanceValue = _negativeSequenceValue / _posistiveSequenceValue * 100;
                        if (_unbalanceValue > MAX_VALUE)
                        {
                            _unbalanceValue = MAX_VALUE;
                        }
                    }
                }
                // Zero/positive ratio follows the same rules as above, but it is skipped entirely
                // for ThreeWire, where no zero sequence was computed.
                if (doZeroUnbalance && _topology != TopologyEnum.ThreeWire)
                {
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
                        _zeroUnbalanceValue = _zeroSequenceValue / _posistiveSequenceValue * 100;
                        if (_zeroUnbalanceValue > MAX_VALUE)
                        {
                            _zeroUnbalanceValue = MAX_VALUE;
                        }
                    }
                }
            }
        }


        public void InitFlagsCycleInfo(bool isFirstCycleInFirstDataObject, bool isLastCycleInLastDataObject, bool isBinary)
        {
        }
        #endregion
        #region ICycleTriple Members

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
        /// Takes the nominal of the first phase signal; returns 0 when the triple was built without
        /// phases.
        /// </summary>
        public double Nominal
        {
            get
            {
                if (_l1 == null)
                    return 0;
                return _l1.Nominal;
            }
        }

        /// <summary>
        /// Explicit implementation, reachable only through an ICycleSignal reference.
        /// </summary>
        bool ICycleSignal.IsCalcFlicker { get; set; }
        #endregion

    }
}
