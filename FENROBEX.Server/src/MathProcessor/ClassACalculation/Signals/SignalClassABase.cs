/*
 * Computes power-quality values for one measurement window from two inputs passed to InitiateData:
 * an interleaved real/imaginary spectrum (_harmonics) and the raw samples. The values are RMS
 * (split into fundamental and remaining parts), THD and its odd, even and inter-harmonic forms,
 * K-factor, crest factor, under and over deviation, inter-harmonic amplitudes and angles, and
 * harmonic and inter-harmonic group and subgroup values. Calculate holds a lock and runs its pass
 * only once; it reads the requested items from a CalculateParameters object and calls the matching
 * Calculate* methods. Scalar results are cached behind _is*Valid flags, and spectrum groupings sit
 * in arrays that stay null until a lazy property or builder first fills them. Results chain
 * through these caches, so THD reads HarmonicSubGroupWithoutSquare and crest factor reuses the
 * RMS. The expected order is: construct, InitiateData, CheckParameters, then Calculate or the
 * getters.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Server.MathProcessor.Data;
using FENROBEX.Data.MathProcessor.FFT;
using TelroLor;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces;
using FENROBEX.Data.MathProcessor;
using FENROBEX.Data.Measurements.Enums;
using FourierWrapper = FENROBEX.Node.MathTools.FourierWrapper;

namespace FENROBEX.Server.MathProcessor.ClassACalculation.Signals
{
    /// <summary>
    /// The constructor fixes the spectrum layout from the nominal frequency: the fundamental index
    /// and the grouping width. Caches and validity flags are cleared only by the constructor, so
    /// each derived value is computed at most once per instance.
    /// </summary>
    public class SignalClassABase : ICycleSignal, ICycleBase
    {
        #region Constants

        /// <summary>
        /// Divides the nominal frequency to give the fundamental's pair number: 50 / 5 = 10 and 60
        /// / 5 = 12.
        /// </summary>
        protected const int FREQUENCY_OF_BIN = 5;

        /// <summary>
        /// Upper bound on harmonic order. The THD loops read indexes 1 to 49 of the subgroup
        /// arrays, which are orders 2 to 50, and the Single* accessors return 0 above it.
        /// </summary>
        protected const int MAX_NUMBER_OF_HARMONICS = 50;
        protected const int MAX_NUMBER_OF_INTER_HARMONICS = 512;
        /// <summary>
        /// The K-factor sums group orders 1 to 25 only.
        /// </summary>
        protected const int MAX_HARMONIC_FOR_K_FACTOR = 25;

        protected const int MIN_FREQUENCY = 3;
        protected const int MAX_FREQUENCY = 4;

        /// <summary>
        /// Limits applied through CheckValueWithLimits. Results above 1000 become 1000 and results
        /// below 0.00001 become 0. The value 1000 is also returned when the reference value is zero
        /// but the summed part is not.
        /// </summary>
        protected const double PERCENTAGE_PARAM_MAX_VALUE = 1000d;
        protected const double PERCENTAGE_PARAM_MIN_VALUE_TRESHOLD = 0.00001;

        protected const int NUMBER_OF_HARMONICS_IN_GROUP_HARMONIC = 5;

        protected const double MAX_PERCENT_OF_NOMINAL_FOR_FREQUENCY = 0.2;
        protected const double MIN_AMP_TRESHOLD_FOR_ANGLES = 0.0001;
        /// <summary>
        /// Inter-harmonic angles are computed only for bins whose amplitude exceeds 0.5% of the
        /// fundamental amplitude; weaker bins get NaN angles.
        /// </summary>
        protected const double MAX_RATIO_OF_FUNDAMENTAL_FOR_ANGLES = 0.005;

        /// <summary>
        /// Given as a percent. InitiateData turns it into nominal * 0.05 / 100, the amplitude floor
        /// below which bins are ignored and the fundamental angle becomes NaN.
        /// </summary>
        protected const double NOMINAL_ZERO_THRESHOLD = 0.05;

        protected const double TWOPI = 2.0 * Math.PI;

        protected const int START_QUARTER_INDEX = 255;
        protected const int END_QUARTER_INDEX = 767;

        /// <summary>
        /// Chosen by the constructor's isCurrent flag. A group or subgroup magnitude must exceed
        /// this value to be stored, otherwise its slot stays 0; the fundamental slot, index 0, is
        /// always stored.
        /// </summary>
        protected const float MIN_VALUE_FOR_HARMONIC_VOLTAGE = 0.1F;
        protected const float MIN_VALUE_FOR_HARMONIC_CURRENT = 0.001F;

        #endregion

        #region Validation Fields
        protected readonly double TICKS_IN_SECONDS = PQZTimeSpan.FromSeconds(1).TicksTelroLor;
        /// <summary>
        /// Run-once flag, set true at the end of a full Calculate pass. In this class only the
        /// constructor sets it false, so later Calculate calls return without work.
        /// </summary>
        protected bool _isExecutingCalculation;
        protected object _claculationLock;

        /// <summary>
        /// Selects which results Calculate produces. It starts as a fresh CalculateParameters and
        /// is replaced by CheckParameters, so the DoCalculate* setters affect the object Calculate
        /// reads only when used after CheckParameters.
        /// </summary>
        protected CalculateParameters _parameters;

        #endregion

        #region Protected Fields

        protected long _startTime;
        protected long _endTime;

        protected long _duration;

        /// <summary>
        /// Spectrum stored as interleaved pairs: an even index holds the real part and the next odd
        /// index the imaginary part, so pair k occupies indexes 2k and 2k + 1.
        /// </summary>
        protected float[] _harmonics;
        /// <summary>
        /// Raw samples, only passed on as the waveform result and exposed through SampleInterval.
        /// </summary>
        protected float[] _sampleInterval;
        protected float _minPeak;
        protected float _maxPeak;
        protected long[] _timeVector;

        protected double _nominal;

        protected BaseFrequencyEnum _systemFrequency;
        protected double _frequencyNominal;

        /// <summary>
        /// Amplitude floor set by InitiateData, and its square, which lets squared bin magnitudes
        /// be compared without taking a square root.
        /// </summary>
        protected double _currentMinimumNominalPercentage;
        protected double _currentMinimumNominalPercentageWithSqure;
        
        protected bool _doFlush;

        /// <summary>
        /// Gate for CalculateInSuppressMode; the constructor starts it false.
        /// </summary>
        protected bool _found10MinDataForAggregation;

        /// <summary>
        /// Array index, not pair number, of the fundamental's real part: 20 at 50 Hz and 24 at 60
        /// Hz.
        /// </summary>
        protected int _indexOfFundamental;
        /// <summary>
        /// Index of the pair just below the fundamental. RMS sums start here, so the pairs below it
        /// are left out of every RMS value.
        /// </summary>
        protected int _minimumBinForCalculations;
        /// <summary>
        /// Half-width of a harmonic group counted in array indexes: 10 at 50 Hz (5 pairs) and 12 at
        /// 60 Hz (6 pairs).
        /// </summary>
        protected int _numberOfInterHarmonicsForGrouping;

        protected float _minValueForHarmonic;

        /// <summary>
        /// Lazy caches, null until built. The WithSquare arrays hold magnitudes, the square roots
        /// of summed squared bins. The WithoutSquare arrays hold the summed squares themselves,
        /// which the THD and K-factor formulas use directly.
        /// </summary>
        protected double[] _harmonicsGroupWithSquare;
        protected double[] _interHarmonicsGroupWithSquare;
        protected double[] _harmonicsSubGroupWithSquare;
        protected double[] _interHarmonicsSubGroupWithSquare;

        protected double[] _harmonicsGroupWithoutSquare;
        protected double[] _interHarmonicsGroupWithoutSquare;
        protected double[] _harmonicsSubGroupWithoutSquare;
        protected double[] _interHarmonicsSubGroupWithoutSquare;

        protected double _rmsValue;
        protected double _rmsNonFundamentalValue;
        protected double _rmsFundamentalValue;

        protected double _thdValue;
        protected double _thdOddValue;
        protected double _thdEvenValue;
        protected double _thdIValue;

        protected double _kFactorValue;

        protected double _crestFactorValue;

        protected double _underDeviationValue;
        protected double _overDeviationValue;

        protected float[] _waveformValue;
        protected float[] _waveformWithFilterValue;

        protected HashSet<int> _singleHarmonicGroupRMS;
        protected HashSet<int> _singleHarmonicSubGroupRMS;

        protected HashSet<int> _singleHarmonicGroupRMSPercentage;
        protected HashSet<int> _singleHarmonicSubGroupRMSPercentage;

        protected double _flaggingValue;

        /// <summary>
        /// Built once by CalculateInterHarmonic and keyed by pair number in the spectrum; at 50 Hz
        /// key 10 is the fundamental bin and key 20 the second harmonic. It holds only bins above
        /// the amplitude floor.
        /// </summary>
        protected Dictionary<int, SignalInterHarmonic> _interHarmonicValues;
        protected double _fundamentalAmplitude;
        protected double _fundamentalAngle;
        protected double _fundamentalPhasorAngle;

        /// <summary>
        /// Reference angle supplied from outside through FundamentalAngleV1 and subtracted from the
        /// fundamental angle to give _fundamentalPhasorAngle.
        /// </summary>
        protected double _fundamentalAngleV1;

        protected HashSet<int> _interHarmonicGroup;
        protected HashSet<int> _interHarmonicSubGroup;

        /// <summary>
        /// Each Calculate* method computes only while its flag is false and sets the flag
        /// afterwards; InitializeValidationFlgs clears the flags once, in the constructor.
        /// </summary>
        protected bool _isRMSValid;
        protected bool _isRMSNonFundamentalValid;
        protected bool _isRMSFundamentalValid;
        protected bool _isTHDValid;
        protected bool _isOddTHDValid;
        protected bool _isEvenTHDValid;
        protected bool _isTHDIValid;
        protected bool _isKFactorValid;
        protected bool _isWaveformValid;
        protected bool _isWaveformWithFilterValid;
        protected bool _isWaveformWithDigitalFilterValid;
        protected bool _isCrestFactorValid;
        protected bool _isInterHarmonicAmplitudeValid;
        protected bool _isInterHarmonicAngleValid;

        #endregion

        /// <summary>
        /// Only Base50Freq and Base60Freq set _frequencyNominal. Any other value leaves it 0, which
        /// makes _indexOfFundamental 0, and the later integer divisions by it then throw
        /// DivideByZeroException.
        /// </summary>
        public SignalClassABase(BaseFrequencyEnum frequencyNominal, bool isCurrent)
        {
            _parameters = new CalculateParameters();
            _systemFrequency = frequencyNominal;
            _isExecutingCalculation = false;
            _claculationLock = new object();

            if (_systemFrequency == BaseFrequencyEnum.Base50Freq)
            {
                _frequencyNominal = 50;
            }
            else if (_systemFrequency == BaseFrequencyEnum.Base60Freq)
            {
                _frequencyNominal = 60;
            }

            InitialteGroupAndSubGroup();
            InitializeValidationFlgs();

            _doFlush = false;
            _found10MinDataForAggregation = false;
            // Turns the pair number into an array index: at 50 Hz, 50 / 5 = 10, then 10 * 2 = 20,
            // because each bin takes two floats.
            _indexOfFundamental = (int)_frequencyNominal / FREQUENCY_OF_BIN;
            _indexOfFundamental *= 2;

            // Index of the pair one below the fundamental: 18 at 50 Hz and 22 at 60 Hz.
            _minimumBinForCalculations = _indexOfFundamental - 2;

            // Gives 50 / 10 * 2 = 10 indexes at 50 Hz and 60 / 10 * 2 = 12 at 60 Hz. That is half
            // the distance between consecutive harmonic pairs, which are 20 or 24 indexes apart.
            _numberOfInterHarmonicsForGrouping = (int)_frequencyNominal / 10;
            _numberOfInterHarmonicsForGrouping *= 2;

            _minValueForHarmonic = isCurrent ? MIN_VALUE_FOR_HARMONIC_CURRENT : MIN_VALUE_FOR_HARMONIC_VOLTAGE;
        }

        #region ICycleSignal interface

        /// <summary>
        /// Stores references to the caller's arrays without copying them. It does not clear the
        /// cached groups or the validity flags, so values computed from earlier data stay in place;
        /// one instance serves one data set.
        /// </summary>
        public void InitiateData(float[] harmonics, float[] samples, float minPeak, float maxPeak, long[] timeVector, double nominal, long startTime, long endTIme)
        {
            _harmonics = harmonics;
            _sampleInterval = samples;
            _minPeak = minPeak;
            _maxPeak = maxPeak;
            _timeVector = timeVector;
            _nominal = nominal;
            _startTime = startTime;
            _endTime = endTIme;
            _duration = endTIme - startTime;

            // NOMINAL_ZERO_THRESHOLD is a percent: with nominal 230 the floor is 230 * 0.05 / 100
            // = 0.115 and its square is 0.013225.
            _currentMinimumNominalPercentage = nominal * NOMINAL_ZERO_THRESHOLD / 100;
            _currentMinimumNominalPercentageWithSqure = _currentMinimumNominalPercentage * _currentMinimumNominalPercentage;
        }

        /// <summary>
        /// Replaces the parameter object Calculate reads. Passing null makes Calculate do nothing,
        /// and the DoCalculate* setters then throw.
        /// </summary>
        public void CheckParameters(CalculateParameters parameters)
        {
            _parameters = parameters;
        }

        public void InitTimes(long startTime, long endTime)
        {
        }

        bool ICycleSignal.IsCalcFlicker { get; set; }

        /// <summary>
        /// The flag is tested outside the lock to return quickly, and again inside it so two
        /// threads cannot both run the pass. RMS comes first, so crest factor and deviation find it
        /// cached.
        /// </summary>
        public virtual void Calculate()
        {
            if (_isExecutingCalculation == false)
            {
                lock (_claculationLock)
                {
                    if (_isExecutingCalculation == false && _parameters != null)
                    {
                        if (_parameters.DoRMS || _parameters.DoRMSNonFundamental || _parameters.DoRMSFundamental)
                        {
                            CalculateRMSAndNonFundamentalAndFundamental(_parameters.DoRMS, _parameters.DoRMSNonFundamental, _parameters.DoRMSFundamental);
                        }

                        if (_parameters.DoTHD)
                        {
                            CalculateTHD(_parameters.DoTHD);
                        }

                        if (_parameters.DoTHDEven || _parameters.DoTHDOdd)
                        {
                            CalculateTHDOddEven(_parameters.DoTHDOdd, _parameters.DoTHDEven);
                        }

                        if (_parameters.DoTHDI)
                        {
                            CalculateTHDI(_parameters.DoTHDI);
                        }

                        if (_parameters.DoKFactor)
                        {
                            CalculateKfactor(_parameters.DoKFactor);
                        }

                        if (_parameters.DoCrestFactor)
                        {
                            CalculateCrestFactor(_parameters.DoCrestFactor);
                        }

                        // Inter-harmonic amplitudes and angles share one dictionary; when angles
                        // are requested, every kept entry carries its amplitude as well.
                        if (_parameters.DoIHRMSB || _parameters.DoInterHarmonicAngle)
                        {
                            CalculateInterHarmonic(_parameters.DoIHRMSB, _parameters.DoInterHarmonicAngle);
                        }

                        if (_parameters.DoUnderDeviation || _parameters.DoOverDeviation)
                        {
                            CalculateUnderAndOverDeviation(_parameters.DoUnderDeviation, _parameters.DoOverDeviation);
                        }

                        if (_parameters.DoWaveform)
                        {
                            CalculateWaveform(_parameters.DoWaveform);
                        }

                        if (_parameters.DoFlagging)
                        {
                            CalculateFlagging(_parameters.DoFlagging);
                        }

                        // These builders fill the magnitude arrays read by the HRMS accessors.
                        // When they are not requested here, those accessors still build the arrays
                        // on first read through the lazy getters.
                        if (_parameters.DoHRMS || _parameters.DoHRMSPercentage)
                        {
                            CalculateHarmonicSubGroupWithSquare();
                        }

                        if (_parameters.DoHRMSG || _parameters.DoHRMSPercentageGroup)
                        {
                            CalculateHarmonicGroupWithSquare();
                        }

                        if (_parameters.DoIHRMS)
                        {
                            CalculateInterHarmonicSubGroupWithSquare();
                        }

                        if (_parameters.DoIHRMSG)
                        {
                            CalculateInterHarmonicGroupWithSquare();
                        }

                        // Set even when a calculation returned early on a null spectrum, so the
                        // pass is not repeated.
                        _isExecutingCalculation = true;
                    }
                }
            }
        }

        /// <summary>
        /// Runs the full pass only while _found10MinDataForAggregation is true; otherwise nothing
        /// is computed.
        /// </summary>
        public virtual void CalculateInSuppressMode()
        {
            if (_found10MinDataForAggregation)
            {
                Calculate();
            }
        }

        #endregion

        #region Calculates Methods
        

        /// <summary>
        /// Squares every float of the spectrum from _minimumBinForCalculations up, so each pair
        /// adds real² + imag² = |X|². Indexes below intFundamental, which run from the pair below
        /// the fundamental to four pairs above it, form the fundamental part; the rest form the
        /// non-fundamental part. The RMS is the root of both sums together. At 50 Hz, indexes 18–29
        /// (pairs 9–14) are fundamental and index 30 onward is not. Sums of 100 and 4 give RMS √104
        /// ≈ 10.2, fundamental 10 and non-fundamental 2.
        /// </summary>
        public void CalculateRMSAndNonFundamentalAndFundamental(bool DoRMS, bool DoRMSNonFundamental, bool DoRMSFundamental)
        {
            if (!DoRMS && !DoRMSNonFundamental && !DoRMSFundamental)
            {
                return;
            }

            if (_harmonics == null)
            {
                return;
            }


            {
                // Despite the local's name, the RMS is built from the spectrum, not from the raw
                // samples.
                float[] sampleInterval = _harmonics;
                // This full pass also yields the fundamental part and marks all three results
                // valid. The second block below therefore runs only when the fundamental part
                // alone is still needed.
                if ((DoRMS && _isRMSValid == false) || (DoRMSNonFundamental && _isRMSNonFundamentalValid == false))
                {
                    _rmsValue = 0;
                    _rmsNonFundamentalValue = 0;
                    _rmsFundamentalValue = 0;
                    int intFundamental = _indexOfFundamental + 10;

                    for (int i = _minimumBinForCalculations; i < intFundamental; i++)
                    {
                        _rmsValue += sampleInterval[i] * sampleInterval[i];
                    }

                    // Copies the fundamental sum before the non-fundamental sum is added to
                    // _rmsValue.
                    _rmsFundamentalValue = _rmsValue;

                    for (int i = intFundamental; i < sampleInterval.Length; i++)
                    {
                        _rmsNonFundamentalValue += sampleInterval[i] * sampleInterval[i];
                    }

                    _rmsValue += _rmsNonFundamentalValue;
                    _rmsValue = Math.Sqrt(_rmsValue);
                    _rmsNonFundamentalValue = Math.Sqrt(_rmsNonFundamentalValue);
                    _rmsFundamentalValue = Math.Sqrt(_rmsFundamentalValue);

                    _isRMSValid = true;
                    _isRMSNonFundamentalValid = true;
                    _isRMSFundamentalValid = true;
                }

                if (DoRMSFundamental && _isRMSFundamentalValid == false)
                {
                    _rmsFundamentalValue = 0;
                    int intFundamental = _indexOfFundamental + 10;
                    for (int i = _minimumBinForCalculations; i < intFundamental; i++)
                    {
                        _rmsFundamentalValue += sampleInterval[i] * sampleInterval[i];
                    }

                    _rmsFundamentalValue = Math.Sqrt(_rmsFundamentalValue);

                    _isRMSFundamentalValid = true;
                }
            }
        }

        /// <summary>
        /// THD as a percent. The subgroup power array holds squared magnitudes, so √(sum of orders
        /// 2–50 / order 1) is the ratio of magnitudes. For example, fundamental power 100 and
        /// harmonic powers summing to 1 give 100 * √0.01 = 10%.
        /// </summary>
        public void CalculateTHD(bool doTHD)
        {
            if (doTHD)
            {
                if (_isTHDValid == false)
                {
                    double[] harmonics = HarmonicSubGroupWithoutSquare;

                    if (harmonics == null)
                    {
                        return;
                    }

                    double tempSum = 0;

                    double firstHarmonic = harmonics[0];

                    // Index n is harmonic order n + 1; index 0, the fundamental, is left out of
                    // the sum.
                    for (int harmonicNumber = 1; harmonicNumber < MAX_NUMBER_OF_HARMONICS; harmonicNumber++)
                    {
                        tempSum += harmonics[harmonicNumber];
                    }

                    // With a zero fundamental the result is 0 when there is no harmonic content
                    // and the 1000 ceiling otherwise, instead of a division by zero.
                    if (firstHarmonic != 0)
                    {
                        _thdValue = 100 * Math.Sqrt(tempSum / firstHarmonic);
                        CheckValueWithLimits(ref _thdValue, PERCENTAGE_PARAM_MIN_VALUE_TRESHOLD, PERCENTAGE_PARAM_MAX_VALUE);
                    }
                    else
                    {
                        if (tempSum == 0)
                        {
                            _thdValue = 0;
                        }
                        else
                        {
                            _thdValue = PERCENTAGE_PARAM_MAX_VALUE;
                        }

                    }

                    _isTHDValid = true;
                }
            }
        }

        /// <summary>
        /// Clamps to maxVal from above, but a value below minVal becomes 0, not minVal: 1500 gives
        /// 1000, 0.000005 gives 0, and any negative value gives 0.
        /// </summary>
        private void CheckValueWithLimits(ref double value, double minVal, double maxVal)
        {
            if (value > maxVal)
            {
                value = maxVal;
            }
            if (value < minVal)
            {
                value = 0;
            }
        }

        /// <summary>
        /// Uses the same formula as CalculateTHD with the harmonics split by order. Both results
        /// are computed and both flags set together, whichever one was requested.
        /// </summary>
        public void CalculateTHDOddEven(bool doTHDOdd, bool doTHDEven)
        {
            if ((doTHDOdd && _isOddTHDValid == false) || (doTHDEven && _isEvenTHDValid == false))
            {
                double[] harmonics = HarmonicSubGroupWithoutSquare;

                double sumOfOdd = 0;
                double sumOfEven = 0;

                double firstHarmonic = harmonics[0];

                for (int harmonicNumber = 1; harmonicNumber < MAX_NUMBER_OF_HARMONICS; harmonicNumber++)
                {

                    // Index n is order n + 1, so index 1 (order 2) is even and index 2 (order 3)
                    // is odd.
                    if ((harmonicNumber + 1) % 2 == 0)
                    {
                        sumOfEven += harmonics[harmonicNumber];

                    }
                    else
                    {
                        sumOfOdd += harmonics[harmonicNumber];
                    }
                }

                if (firstHarmonic != 0)
                {
                    _thdOddValue = 100 * Math.Sqrt(sumOfOdd / firstHarmonic);
                    _thdEvenValue = 100 * Math.Sqrt(sumOfEven / firstHarmonic);
                    CheckValueWithLimits(ref _thdOddValue, PERCENTAGE_PARAM_MIN_VALUE_TRESHOLD, PERCENTAGE_PARAM_MAX_VALUE);
                    CheckValueWithLimits(ref _thdEvenValue, PERCENTAGE_PARAM_MIN_VALUE_TRESHOLD, PERCENTAGE_PARAM_MAX_VALUE); 
                }
                else
                {
                    if (sumOfEven == 0)
                    {
                        _thdEvenValue = 0;
                    }
                    else
                    {
                        _thdEvenValue = PERCENTAGE_PARAM_MAX_VALUE;
                    }

                    if (sumOfOdd == 0)
                    {
                        _thdOddValue = 0;
                    }
                    else
                    {
                        _thdOddValue = PERCENTAGE_PARAM_MAX_VALUE;
                    }
                }

                _isOddTHDValid = true;
                _isEvenTHDValid = true;
            }
        }

        /// <summary>
        /// Inter-harmonic THD. It sums the inter-harmonic subgroup powers at indexes 1 to 49, the
        /// spans just above orders 2 to 50, against the fundamental's harmonic subgroup power. Zero
        /// handling and clamping are the same as in CalculateTHD.
        /// </summary>
        public void CalculateTHDI(bool doTHDI)
        {
            if (doTHDI)
            {
                if (_isTHDIValid == false)
                {
                    double[] interHarmonicSubGroup = InterHarmonicSubGroupWithoutSquare;

                    if (interHarmonicSubGroup == null)
                    {
                        return;
                    }

                    // Read through the lazy property, so this line may build the harmonic subgroup
                    // power array.
                    double firstHarmonic = HarmonicSubGroupWithoutSquare[0];

                    double tempSum = 0;

                    for (int iHarmonic = 1; iHarmonic < MAX_NUMBER_OF_HARMONICS; iHarmonic++)
                    {
                        tempSum += interHarmonicSubGroup[iHarmonic];
                    }

                    if (firstHarmonic != 0)
                    {
                        _thdIValue = 100 * Math.Sqrt(tempSum / firstHarmonic);
                        CheckValueWithLimits(ref _thdIValue, PERCENTAGE_PARAM_MIN_VALUE_TRESHOLD, PERCENTAGE_PARAM_MAX_VALUE);
                    }
                    else
                    {
                        if (tempSum == 0)
                        {
                            _thdIValue = 0;
                        }
                        else
                        {
                            _thdIValue = PERCENTAGE_PARAM_MAX_VALUE;
                        }
                    }

                    _isTHDIValid = true;
                }
            }
        }

        /// <summary>
        /// K-factor = Σ h² · P_h / Σ P_h over group orders 1 to 25, with P_h the group power from
        /// HarmonicGroupWithoutSquare. For example, fundamental power 1 and 5th-order power 0.04
        /// give (1 + 25 * 0.04) / 1.04 ≈ 1.92. The result goes through the same clamp as the
        /// percentages: it is capped at 1000 and values under 0.00001 read 0.
        /// </summary>
        public void CalculateKfactor(bool doKfactor)
        {

            if (doKfactor)
            {
                if (_isKFactorValid == false)
                {
                    double[] signalHarmonics = HarmonicGroupWithoutSquare;

                    double tempSumNumerator = 0;
                    double tempSumDenominator = 0;
                    for (int i = 0; i < MAX_HARMONIC_FOR_K_FACTOR; i++)
                    {
                        int harmonicNumber = (i + 1);
                        tempSumNumerator += (harmonicNumber) * (harmonicNumber) * signalHarmonics[i];
                        tempSumDenominator += signalHarmonics[i];
                    }

                    if (tempSumDenominator != 0)
                    {
                        double result = tempSumNumerator / tempSumDenominator;
                        CheckValueWithLimits(ref result, PERCENTAGE_PARAM_MIN_VALUE_TRESHOLD, PERCENTAGE_PARAM_MAX_VALUE);
                        _kFactorValue = result;
                    }
                    else
                    {
                        if (tempSumNumerator == 0)
                        {
                            _kFactorValue = 0;
                        }
                        else
                        {
                            _kFactorValue = PERCENTAGE_PARAM_MAX_VALUE;
                        }

                    }

                    _isKFactorValid = true;
                }
            }
        }

        /// <summary>
        /// Peak magnitude over RMS, using whichever peak is larger in absolute value: peaks 325 and
        /// -320 with RMS 230 give 325 / 230 ≈ 1.41. The RMS is computed here if it is not already
        /// valid, and a zero RMS yields NaN.
        /// </summary>
        private void CalculateCrestFactor(bool doCrestFactor)
        {
            if (doCrestFactor)
            {
                if (_isCrestFactorValid == false)
                {
                    if (_isRMSValid == false)
                    {
                        CalculateRMSAndNonFundamentalAndFundamental(true, false, false);
                    }

                    if (_rmsValue != 0)
                    {
                        _crestFactorValue = Math.Max(Math.Abs(_maxPeak), Math.Abs(_minPeak)) / _rmsValue;
                    }
                    else
                    {
                        _crestFactorValue = double.NaN;
                    }

                    _isCrestFactorValid = true;
                }
            }
        }

        /// <summary>
        /// Under deviation is min(RMS, nominal) and over deviation is max(RMS, nominal): with
        /// nominal 230 and RMS 225 they are 225 and 230. No validity flag guards them, so each call
        /// recomputes them from the cached RMS.
        /// </summary>
        private void CalculateUnderAndOverDeviation(bool doUnderDeviation, bool doOverDeviation)
        {
            if (!doUnderDeviation && !doOverDeviation)
            {
                return;
            }

            if (_isRMSValid == false)
            {
                CalculateRMSAndNonFundamentalAndFundamental(true, false, false);
            }

            if (doUnderDeviation == true)
            {

                if (_rmsValue > _nominal)
                {
                    _underDeviationValue = _nominal;
                }
                else
                {
                    _underDeviationValue = _rmsValue;
                }
            }

            if (doOverDeviation == true)
            {
                if (_rmsValue < _nominal)
                {
                    _overDeviationValue = _nominal;
                }
                else
                {
                    _overDeviationValue = _rmsValue;
                }
            }
        }

        /// <summary>
        /// Builds _interHarmonicValues once; if the dictionary already exists, the call returns
        /// without work whatever flags are passed. The fundamental amplitude and angle are taken
        /// from the fundamental pair first, because every other bin's angle is expressed relative
        /// to them.
        /// </summary>
        public void CalculateInterHarmonic(bool isInterHarmonicAmlitudeNeeded, bool isInterHarmonicAngleNeeded)
        {
            if (isInterHarmonicAmlitudeNeeded == false && isInterHarmonicAngleNeeded == false)
            {
                return;
            }

            if (_interHarmonicValues == null)
            {
                float[] harmonics = _harmonics;

                _interHarmonicValues = new Dictionary<int, SignalInterHarmonic>();

                float real = harmonics[_indexOfFundamental];
                float imaginary = harmonics[_indexOfFundamental + 1];

                _fundamentalAmplitude = Math.Sqrt((double)(real * real + imaginary * imaginary));

                // Below the amplitude floor the angle is NaN, and that NaN carries into every
                // angle derived from it below.
                if (_fundamentalAmplitude > _currentMinimumNominalPercentage)
                {
                    double tempFundAngle = Math.Atan2((double)imaginary, (double)real);
                    tempFundAngle = AngleUtility.GetAngleBetweenZeroAnd2PI(tempFundAngle);
                    _fundamentalAngle = tempFundAngle;
                    _fundamentalPhasorAngle = _fundamentalAngle - _fundamentalAngleV1;
                }
                else
                {
                    _fundamentalAngle = double.NaN;
                    _fundamentalPhasorAngle = double.NaN;
                }

                // Angle pass. It walks every pair, keeps those above the amplitude floor, and adds
                // angles to those also above 0.5% of the fundamental. It returns afterwards, so
                // the amplitude-only pass is skipped and _isInterHarmonicAmplitudeValid stays
                // false.
                if (isInterHarmonicAngleNeeded && _isInterHarmonicAngleValid == false)
                {
                    // limit is the number of pairs, so the loop index i is the pair number used as
                    // the key.
                    int limit = _harmonics.Length / 2;
                    for (int i = 0; i < limit; i++)
                    {
                        int index = i * 2;
                        float real_v = harmonics[index];
                        float image_v = harmonics[index + 1];

                        double temp_v = Math.Sqrt((double)(real_v * real_v + image_v * image_v));

                        if (temp_v > _currentMinimumNominalPercentage)
                        {
                            SignalInterHarmonic interharmonic;
                            // A zero fundamental amplitude makes this ratio infinite, so angles
                            // are computed but come out NaN from the NaN fundamental angle.
                            if (temp_v / _fundamentalAmplitude > MAX_RATIO_OF_FUNDAMENTAL_FOR_ANGLES)
                            {
                                double temp_angle = Math.Atan2((double)image_v, (double)real_v);
                                // Frequency of pair i in multiples of the fundamental.
                                // _indexOfFundamental / 2 is the fundamental's pair number (10 at
                                // 50 Hz), so pair 20 gives 2 and pair 15 gives 1.5.
                                double multipler = (double)i / (_indexOfFundamental / 2);
                                // Removes the fundamental's rotation scaled to this bin's
                                // frequency, plus an offset of (m - 1)·π/2. At the fundamental
                                // itself, where m = 1, this leaves 0 before wrapping.
                                double normalAngle = temp_angle - _fundamentalAngle * multipler - ((multipler - 1) * Math.PI / 2);
                                double phasorAngle;

                                // The fundamental bin's phasor angle is the fundamental's own
                                // angle relative to _fundamentalAngleV1.
                                if (multipler == 1)
                                {
                                    phasorAngle = AngleUtility.GetAngleBetweenZeroAnd2PI(_fundamentalPhasorAngle);
                                }
                                else
                                {
                                    // Other bins add back the reference-relative fundamental
                                    // phasor angle scaled by m.
                                    phasorAngle = normalAngle + multipler * _fundamentalPhasorAngle;
                                    phasorAngle = AngleUtility.GetAngleBetweenZeroAnd2PI(phasorAngle);
                                }

                                normalAngle = AngleUtility.GetAngleBetweenZeroAnd2PI(normalAngle);
                                interharmonic = new SignalInterHarmonic(i, temp_v, normalAngle, phasorAngle);
                            }
                            else
                            {
                                interharmonic = new SignalInterHarmonic(i, temp_v, double.NaN, double.NaN);
                            }

                            // Add cannot collide here: the dictionary was created empty just above
                            // and each pair number is visited once.
                            _interHarmonicValues.Add(i, interharmonic);
                        }
                    }
                    _isInterHarmonicAngleValid = true;
                    return;
                }

                // Amplitude-only pass, using the same floor; its entries are built without angle
                // values.
                if (isInterHarmonicAmlitudeNeeded && _isInterHarmonicAmplitudeValid == false)
                {
                    int limit = _harmonics.Length / 2;
                    for (int i = 0; i < limit; i++)
                    {
                        int index = i * 2;
                        float real_v = harmonics[index];
                        float image_v = harmonics[index + 1];
                        double temp_v = Math.Sqrt((double)(real_v * real_v + image_v * image_v));
                        if (temp_v > _currentMinimumNominalPercentage)
                        {
                            SignalInterHarmonic interharmonic = new SignalInterHarmonic(i, temp_v);
                            _interHarmonicValues.Add(i, interharmonic);
                        }
                    }
                    _isInterHarmonicAmplitudeValid = true;
                }
            }
        }

        /// <summary>
        /// Recomputes only the fundamental amplitude and angle, with the same floor and NaN rule as
        /// CalculateInterHarmonic. It leaves _fundamentalPhasorAngle and the inter-harmonic
        /// dictionary untouched.
        /// </summary>
        public void CalculateFundamentalAngle()
        {
            float[] harmonics = _harmonics;

            float real = harmonics[_indexOfFundamental];
            float imaginary = harmonics[_indexOfFundamental + 1];

            _fundamentalAmplitude = Math.Sqrt((double)(real * real + imaginary * imaginary));

            if ((_fundamentalAmplitude - _currentMinimumNominalPercentage) > 0)
            {
                double tempFundAngle = Math.Atan2((double)imaginary, (double)real);
                tempFundAngle = AngleUtility.GetAngleBetweenZeroAnd2PI(tempFundAngle);
                _fundamentalAngle = tempFundAngle;
            }
            else
            {
                _fundamentalAngle = double.NaN;
            }
        }

        /// <summary>
        /// The waveform result is the input sample array itself, stored by reference, so later
        /// changes to that array show through _waveformValue.
        /// </summary>
        private void CalculateWaveform(bool doWaveform)
        {
            if (doWaveform == false)
            {
                return;
            }

            if (_isWaveformValid == false)
            {
                _waveformValue = _sampleInterval;
                _isWaveformValid = true;
            }
        }

        private void CalculateWaveformWithFiltering(bool doWaveform)
        {
            if (doWaveform == false)
            {
                return;
            }

            if (_isWaveformWithFilterValid == false)
            {
                float[] newHarmonics = _harmonics;

                float[] temp = new float[newHarmonics.Length];
                newHarmonics.CopyTo(temp, 0);

                int firstIndexToClear = _indexOfFundamental - 2 * (MIN_FREQUENCY);
                int lastIndexToClear = _indexOfFundamental + 2 * (MAX_FREQUENCY);
                for (int i = 0; i < firstIndexToClear; i += 2)
                {
                    temp[i] = 0;
                    temp[i + 1] = 0;
                }

                for (int i = lastIndexToClear + 2; i < temp.Length; i += 2)
                {
                    temp[i] = 0;
                    temp[i + 1] = 0;
                }

                FourierWrapper.IFFTReal(ref temp);

                float HNumber = (float)Math.Sqrt(2.0) * (temp.Length / 2f);

                for (int i = 0; i < temp.Length; i++)
                {
                    temp[i] *= HNumber;
                }
            
                _waveformWithFilterValue = temp;
                _isWaveformWithFilterValid = true;
            }
        }

        public void CalculateFlagging(bool doFlagging)
        {
        }

        #endregion

        #region Public Properties

        public double PhasorValue
        {
            get
            {
                return double.NaN;
            }
        }

        public double RMSValue
        {
            get
            {
                return _rmsValue;
            }
        }

        public double RMSValueWithDC
        {
            get
            {
                return _rmsValue;
            }
        }

        public double RMSNonFundamentalValue
        {
            get
            {
                return _rmsNonFundamentalValue;
            }
        }

        public double RMSFundamentalValue
        {
            get
            {
                return _rmsFundamentalValue;
            }
        }

        public double THDValue
        {
            get
            {
                return _thdValue;
            }
        }

        public double THDOddValue
        {
            get
            {
                return _thdOddValue;
            }
        }

        public double THDEvenValue
        {
            get
            {
                return _thdEvenValue;
            }
        }

        public double THDIValue
        {
            get
            {
                return _thdIValue;
            }
        }

        public double KFactorValue
        {
            get
            {
                return _kFactorValue;
            }
        }

        public double CrestFactorValue
        {
            get
            {
                return _crestFactorValue;
            }
        }

        public double MinPeak
        {
            get
            {
                return _minPeak;
            }
        }

        public double MaxPeak
        {
            get
            {
                return _maxPeak;
            }
        }

        public double UnderDeviationValue
        {
            get
            {
                return _underDeviationValue;
            }
        }

        public double OverDeviationValue
        {
            get
            {
                return _overDeviationValue;
            }
        }

        /// <summary>
        /// harmonicNumber is 1-based, with 1 the fundamental. Orders above 50 return 0, and callers
        /// must pass at least 1 because index harmonicNumber - 1 is read unchecked. Reading
        /// HarmonicSubGroup builds the subgroup magnitudes on first use.
        /// </summary>
        public double SingleSubGroupHRMS(int harmonicNumber)
        {
            if (harmonicNumber > MAX_NUMBER_OF_HARMONICS)
            {
                return 0;
            }

            return HarmonicSubGroup[harmonicNumber - 1];
        }

        public double[] SubGroupHRMSAll
        {
            get
            {
                return HarmonicSubGroup;
            }
        }

        /// <summary>
        /// Same rules as SingleSubGroupHRMS, read from the group magnitudes.
        /// </summary>
        public double SingleGroupHarmonicRMS(int harmonicNumber)
        {
            if (harmonicNumber > MAX_NUMBER_OF_HARMONICS)
            {
                return 0;
            }

            return HarmonicGroup[harmonicNumber - 1];
        }

        public double[] GroupHarmonicRMSAll
        {
            get
            {
                return HarmonicGroup;
            }
        }

        /// <summary>
        /// Subgroup magnitude of the given order as a percent of the fundamental's, clamped like
        /// the THD values: magnitudes 0.5 and 10 give 5%. With a zero fundamental it returns 0 for
        /// a zero value and 1000 otherwise. Order 1 with a nonzero fundamental returns 100.
        /// </summary>
        public double SingleSubGroupHRMSPercentage(int harmonicNumber)
        {
            if (harmonicNumber > MAX_NUMBER_OF_HARMONICS)
            {
                return 0;
            }

            double fundamentalHarmonic = HarmonicSubGroup[0];

            if (fundamentalHarmonic != 0)
            {
                double result = HarmonicSubGroup[harmonicNumber - 1] / fundamentalHarmonic * 100;
                CheckValueWithLimits(ref result, PERCENTAGE_PARAM_MIN_VALUE_TRESHOLD, PERCENTAGE_PARAM_MAX_VALUE);

                return result;
            }

            if (HarmonicSubGroup[harmonicNumber - 1] == 0)
            {
                return 0;
            }

            return PERCENTAGE_PARAM_MAX_VALUE;
        }

        /// <summary>
        /// Builds a new array on each read, one percentage per subgroup entry, including index 0,
        /// which is 100 whenever the fundamental is nonzero.
        /// </summary>
        public double[] SubGroupHarmonicRMSPercentageAll
        {
            get
            {
                double[] harmonicSubGroup = HarmonicSubGroup;
                double[] result = new double[harmonicSubGroup.Length];
                double fundamentalHarmonic = harmonicSubGroup[0];

                if (fundamentalHarmonic != 0)
                {
                    for (int i = 0; i < result.Length; i++)
                    {
                        double buf = harmonicSubGroup[i] / fundamentalHarmonic * 100;
                        CheckValueWithLimits(ref buf, PERCENTAGE_PARAM_MIN_VALUE_TRESHOLD, PERCENTAGE_PARAM_MAX_VALUE);
                        result[i] = buf;
                    }
                }
                else
                {
                    for (int i = 0; i < result.Length; i++)
                    {
                        if (harmonicSubGroup[i] == 0)
                        {
                            result[i] = 0;
                        }
                        else
                        {
                            result[i] = PERCENTAGE_PARAM_MAX_VALUE;
                        }
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Same as SingleSubGroupHRMSPercentage, but based on the group magnitudes.
        /// </summary>
        public double SingleGroupHarmonicRMSPercentage(int harmonicNumber)
        {
            if (harmonicNumber > MAX_NUMBER_OF_HARMONICS)
            {
                return 0;
            }

            double fundamentalHarmonic = HarmonicGroup[0];

            if (fundamentalHarmonic != 0)
            {
                double result = HarmonicGroup[harmonicNumber - 1] / fundamentalHarmonic * 100;
                CheckValueWithLimits(ref result, PERCENTAGE_PARAM_MIN_VALUE_TRESHOLD, PERCENTAGE_PARAM_MAX_VALUE);

                return result;
            }

            if (HarmonicGroup[harmonicNumber - 1] == 0)
            {
                return 0;
            }

            return PERCENTAGE_PARAM_MAX_VALUE;
        }

        /// <summary>
        /// Group counterpart of SubGroupHarmonicRMSPercentageAll; it also returns a fresh array on
        /// each read.
        /// </summary>
        public double[] GroupHarmonicRMSPercentageAll
        {
            get
            {
                double[] harmonicGroup = HarmonicGroup;
                double[] result = new double[harmonicGroup.Length];
                double fundamentalHarmonic = harmonicGroup[0];

                if (fundamentalHarmonic != 0)
                {
                    for (int i = 0; i < result.Length; i++)
                    {
                        double buf = harmonicGroup[i] / fundamentalHarmonic * 100;
                        CheckValueWithLimits(ref buf, PERCENTAGE_PARAM_MIN_VALUE_TRESHOLD, PERCENTAGE_PARAM_MAX_VALUE);
                        result[i] = buf;
                    }
                }
                else
                {
                    for (int i = 0; i < result.Length; i++)
                    {
                        if (harmonicGroup[i] == 0)
                        {
                            result[i] = 0;
                        }
                        else
                        {
                            result[i] = PERCENTAGE_PARAM_MAX_VALUE;
                        }
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Keys are pair numbers in the spectrum, not harmonic orders. Bins that were below the
        /// amplitude floor, or a dictionary not yet built, read as 0.
        /// </summary>
        public double SingleInterHarmonicAmplitude(int interHarmonicNumber)
        {
            if (_interHarmonicValues != null && _interHarmonicValues.ContainsKey(interHarmonicNumber))
            {
                return _interHarmonicValues[interHarmonicNumber].Amplitude;
            }

            return 0;
        }

        /// <summary>
        /// Returns NaN when the dictionary is not built or holds no entry for this pair number.
        /// </summary>
        public double SingleInterHarmonicAngle(int interHarmonicNumber)
        {
            if (_interHarmonicValues != null && _interHarmonicValues.ContainsKey(interHarmonicNumber))
            {
                return _interHarmonicValues[interHarmonicNumber].Angle;
            }

            return double.NaN;
        }

        public double SingleInterHarmonicPhasorAngle(int interHarmonicNumber)
        {
            if (_interHarmonicValues != null && _interHarmonicValues.ContainsKey(interHarmonicNumber))
            {
                return _interHarmonicValues[interHarmonicNumber].PhasorAngle;
            }

            return double.NaN;
        }

        /// <summary>
        /// Throws while CalculateInterHarmonic has not yet built the dictionary;
        /// InterHarmonicKeyAndValuesAll returns null in the same case.
        /// </summary>
        public Dictionary<int, SignalInterHarmonic> InterHarmonicValuesAll
        {
            get
            {
                if (_interHarmonicValues == null)
                {
                    throw new ArgumentNullException();
                }

                return _interHarmonicValues;
            }
        }

        public Dictionary<int, SignalInterHarmonic> InterHarmonicKeyAndValuesAll
        {
            get
            {
                return _interHarmonicValues;
            }
        }

        /// <summary>
        /// 1-based: index 0 holds the span between orders 1 and 2. There is no range check, and the
        /// InterHarmonicSubGroup getter builds the array on first read.
        /// </summary>
        public double SingleInterHarmonicSubGroup(int interHarmonicNumber)
        {
            return InterHarmonicSubGroup[interHarmonicNumber - 1];
        }

        public double[] InterHarmonicSubGroupeAll
        {
            get
            {
                return InterHarmonicSubGroup;
            }
        }

        /// <summary>
        /// Index 0 holds every bin strictly between orders 1 and 2.
        /// </summary>
        public double SingleInterHarmonicGroup(int interHarmonicNumber)
        {
            return InterHarmonicGroup[interHarmonicNumber - 1];
        }

        public double[] InterHarmonicGroupeAll
        {
            get
            {
                return InterHarmonicGroup;
            }
        }

        /// <summary>
        /// Raw real part of the fundamental pair. It throws when _harmonics is null, which includes
        /// after FreeSampleInterval, or when the array is too short.
        /// </summary>
        public float FundamentalReal
        {
            get
            {
                float[] harmonics = _harmonics;

                if (harmonics == null)
                {
                    throw new System.Exception("SampleInterval can't be null");
                }

                if (_indexOfFundamental >= harmonics.Length)
                {
                    throw new System.Exception("_IndexOfFundamental is not in the list");
                }

                return harmonics[_indexOfFundamental];
            }
        }

        public float FundamentalImage
        {
            get
            {
                float[] harmonics = _harmonics;

                if (harmonics == null)
                {
                    throw new System.Exception("SampleInterval can't be null");
                }

                if (_indexOfFundamental + 1 >= harmonics.Length)
                {
                    throw new System.Exception("_IndexOfFundamental is not in the list");
                }

                return harmonics[_indexOfFundamental + 1];
            }
        }

        public double FundamentalAngle
        {
            get
            {
                return _fundamentalAngle;
            }
        }

        /// <summary>
        /// Set this before CalculateInterHarmonic runs, because the phasor angles derived from it
        /// are computed only once.
        /// </summary>
        public double FundamentalAngleV1
        {
            get
            {
                return _fundamentalAngleV1;
            }

            set
            {
                _fundamentalAngleV1 = value;
            }
        }

        /// <summary>
        /// Writes into the current parameter object; a later CheckParameters call replaces that
        /// object and drops the setting.
        /// </summary>
        public bool DoCalculateRMS
        {
            set
            {
                _parameters.DoRMS = value;
            }
        }

        public bool DoCalculateRMSNonFundamental
        {
            set
            {
                _parameters.DoRMSNonFundamental = value;
            }
        }

        public bool DoInterHarmonicAngle
        {
            set
            {
                _parameters.DoInterHarmonicAngle = value;
            }
        }

        public BaseFrequencyEnum FrequencyNominal
        {
            get
            {
                return _systemFrequency;
            }
        }

        public double Nominal
        {
            get
            {
                return _nominal;
            }
        }

        public float[] BaseHarmonics
        {
            get
            {
                return _harmonics;
            }
        }

        public float[] SampleInterval
        {
            get
            {
                return _sampleInterval;
            }
        }

        public long[] TimeVector
        {
            get
            {
                return _timeVector;
            }
        }

        public long Duration
        {
            get
            {
                return _duration;
            }
        }

        #endregion

        #region Group and SubGoup

        /// <summary>
        /// Lazy: builds the group magnitudes on first read and returns the cached array afterwards.
        /// </summary>
        public double[] HarmonicGroup
        {
            get
            {
                if (_harmonicsGroupWithSquare == null)
                {
                    CalculateHarmonicGroupWithSquare();
                }
                return _harmonicsGroupWithSquare;
            }
        }

        /// <summary>
        /// CalculateInterHarmonicGroupWithSquare has no null check of its own, so this getter's
        /// check is what keeps repeated reads from rebuilding the array.
        /// </summary>
        private double[] InterHarmonicGroup
        {
            get
            {
                if (_interHarmonicsGroupWithSquare == null)
                {
                    CalculateInterHarmonicGroupWithSquare();
                }
                return _interHarmonicsGroupWithSquare;
            }
        }

        public double[] HarmonicSubGroup
        {
            get
            {
                if (_harmonicsSubGroupWithSquare == null)
                {
                    CalculateHarmonicSubGroupWithSquare();
                }

                return _harmonicsSubGroupWithSquare;
            }
        }

        private double[] InterHarmonicSubGroup
        {
            get
            {
                if (_interHarmonicsSubGroupWithSquare == null)
                {
                    CalculateInterHarmonicSubGroupWithSquare();
                }
                return _interHarmonicsSubGroupWithSquare;
            }
        }

        /// <summary>
        /// Group of order h spans from 5 pairs below to 5 pairs above the harmonic pair at 50 Hz (6
        /// at 60 Hz). The two edge pairs are weighted by half, so each edge pair, shared with the
        /// neighbouring group, is split evenly between them. At 50 Hz order 1 spans pairs 5–15:
        /// pair 5 at half weight, pairs 6–14 in full, pair 15 at half weight. After a group,
        /// iSignalData sits on its upper edge, which is exactly the next group's lower edge.
        /// </summary>
        private void CalculateHarmonicGroupWithSquare()
        {
            if (_harmonicsGroupWithSquare == null)
            {
                float[] signalData = _harmonics;

                // One slot per whole multiple of the fundamental index; for example, a 1024-value
                // array at 50 Hz gives 1024 / 20 = 51. The loop stops when iHarmonic reaches this
                // count, so slots 0 to count - 2 are filled.
                int numberOfGroups = signalData.Length / _indexOfFundamental;

                _harmonicsGroupWithSquare = new double[numberOfGroups];

                int iHarmonic = 1;
                int indexOfHarmonic = _indexOfFundamental;

                int iSignalData = 0;
                while (iHarmonic < numberOfGroups)
                {
                    if (iSignalData == indexOfHarmonic - _numberOfInterHarmonicsForGrouping)
                    {
                        float sumHarmonic = 0;

                        float firstPoint = 0;
                        // Half of the lower edge bin goes into the sum here. firstPoint starts at 0
                        // and later collects only the upper edge bin.
                        // The lower edge therefore counts at half weight.
                        sumHarmonic += (signalData[iSignalData] * signalData[iSignalData] + signalData[iSignalData + 1] * signalData[iSignalData + 1]) / 2f;

                        iSignalData += 2;

                        int iInterHarmonic = _numberOfInterHarmonicsForGrouping - 1;
                        // Number of full-weight pairs between the edges: 10 - 1 = 9 at 50 Hz
                        // (pairs 6–14 for order 1) and 11 at 60 Hz.
                        for (int indexOfInterHarmonic = 0; indexOfInterHarmonic < iInterHarmonic; indexOfInterHarmonic++)
                        {
                            float _Image = signalData[iSignalData + 1];
                            _Image *= _Image;
                            float _Real = signalData[iSignalData];
                            _Real *= _Real;
                            sumHarmonic += _Real;
                            sumHarmonic += _Image;
                            iSignalData += 2;
                        }

                        // firstPoint now holds the upper edge at full value.
                        // Halving it adds the upper edge at half weight.
                        firstPoint += signalData[iSignalData] * signalData[iSignalData] + signalData[iSignalData + 1] * signalData[iSignalData + 1];
                        firstPoint /= 2;

                        sumHarmonic += firstPoint;
                        float result = (float)(Math.Sqrt(sumHarmonic));

                        // Groups whose magnitude is not above _minValueForHarmonic stay 0; the
                        // fundamental is always stored.
                        if (iHarmonic == 1 || result > _minValueForHarmonic)
                        {
                            _harmonicsGroupWithSquare[iHarmonic - 1] = result;
                        }

                        iHarmonic++;

                        // Index of the next harmonic's real part: order h sits at h times
                        // _indexOfFundamental.
                        indexOfHarmonic = _indexOfFundamental * iHarmonic;

                    }
                    else
                    {
                        iSignalData += 2;
                    }
                }
            }
        }

        /// <summary>
        /// Inter-harmonic group h covers every pair strictly between the harmonic pairs of orders h
        /// and h + 1, with no half-weighted edges and no amplitude floor. At 50 Hz group 1 covers
        /// indexes 22–39 (pairs 11–19). Here nextHarmonicIndex is the lower harmonic's index and
        /// prevHarmonicIndex the upper one's.
        /// </summary>
        private void CalculateInterHarmonicGroupWithSquare()
        {
            float[] signalData = _harmonics;

            int numberOfGroups = signalData.Length / _indexOfFundamental;

            _interHarmonicsGroupWithSquare = new double[numberOfGroups];

            int iHarmonic = 1;

            int nextHarmonicIndex = _indexOfFundamental;
            int prevHarmonicIndex = nextHarmonicIndex * (iHarmonic + 1);

            for (int iSignalData = 0; iHarmonic < numberOfGroups; )
            {
                // After each group, iSignalData lands on the lower harmonic's index. The strict >
                // test skips that pair, so the first pair summed is the one above it.
                if (iSignalData > nextHarmonicIndex && iSignalData < prevHarmonicIndex)
                {
                    float sumHarmonic = 0;

                    for (; iSignalData < prevHarmonicIndex; )
                    {
                        float result = signalData[iSignalData] * signalData[iSignalData] + signalData[iSignalData + 1] * signalData[iSignalData + 1];
                        sumHarmonic += result;

                        iSignalData += 2;
                    }


                    float finalResult = (float)(Math.Sqrt(sumHarmonic));

                    if (iHarmonic == 1 || finalResult > _minValueForHarmonic)
                    {
                        _interHarmonicsGroupWithSquare[iHarmonic - 1] = finalResult;
                    }

                    iHarmonic++;

                    nextHarmonicIndex = _indexOfFundamental * iHarmonic;
                    prevHarmonicIndex = _indexOfFundamental * (iHarmonic + 1);
                }
                else
                {
                    iSignalData += 2;
                }
            }
        }

        /// <summary>
        /// Subgroup of order h is the harmonic pair plus one neighbouring pair on each side, three
        /// pairs in all. At 50 Hz order 1 sums pairs 9, 10 and 11, and order 2 sums pairs 19–21.
        /// The loop runs through iHarmonic == numberOfHarmonics, so every slot is filled; with a
        /// 1024-value array at 50 Hz the last one is order 51, at pairs 509–511.
        /// </summary>
        private void CalculateHarmonicSubGroupWithSquare()
        {
            if (_harmonicsSubGroupWithSquare == null)
            {
                // Returns with the cache still null when there is no spectrum, so the
                // HarmonicSubGroup getter then returns null.
                if (_harmonics == null)
                {
                    return;
                }
                float[] signalData = _harmonics;

                int numberOfHarmonics = signalData.Length / _indexOfFundamental;

                _harmonicsSubGroupWithSquare = new double[numberOfHarmonics];

                int iHarmonic = 1;
                int indexOfHarmonic = _indexOfFundamental;
                int iSignalData = 0;
                while (iHarmonic <= numberOfHarmonics)
                {
                    if (iSignalData == indexOfHarmonic - 2)
                    {
                        float sumHarmonic = 0;

                        for (int iTemp = 0; iTemp < 3; iTemp++)
                        {
                            sumHarmonic += signalData[iSignalData] * signalData[iSignalData] + signalData[iSignalData + 1] * signalData[iSignalData + 1];
                            iSignalData += 2;
                        }

                        float result = (float)(Math.Sqrt(sumHarmonic));

                        if (iHarmonic == 1 || result > _minValueForHarmonic)
                        {
                            _harmonicsSubGroupWithSquare[iHarmonic - 1] = result;
                        }

                        iHarmonic++;

                        indexOfHarmonic = _indexOfFundamental * iHarmonic;
                    }
                    else
                    {
                        iSignalData += 2;
                    }
                }
            }
        }

        /// <summary>
        /// Inter-harmonic subgroup h covers the pairs between orders h and h + 1, minus the one
        /// pair next to each harmonic, so it stays disjoint from both harmonic subgroups. At 50 Hz
        /// group 1 starts at index 24 (pair 12) and stops before index 38, covering pairs 12–18.
        /// Bins whose squared magnitude is at or below the squared amplitude floor add nothing.
        /// </summary>
        private void CalculateInterHarmonicSubGroupWithSquare()
        {
            if (_interHarmonicsSubGroupWithSquare == null)
            {
                float[] signalData = _harmonics;

                int numberOfHarmonics = signalData.Length / _indexOfFundamental;

                _interHarmonicsSubGroupWithSquare = new double[numberOfHarmonics];

                int iHarmonic = 1;
                int indexOfHarmonic = _indexOfFundamental;
                int iSignalData = 0;
                while (iHarmonic < numberOfHarmonics)
                {
                    if (iSignalData == indexOfHarmonic + 4)
                    {
                        float sumHarmonic = 0;

                        // lastPoint is the next harmonic's index; stopping at lastPoint - 2 leaves
                        // out the pair just below that harmonic.
                        int lastPoint = _indexOfFundamental * (iHarmonic + 1);
                        for (; iSignalData < lastPoint - 2; )
                        {
                            float _Image = signalData[iSignalData + 1];
                            _Image *= _Image;
                            float _Real = signalData[iSignalData];
                            _Real *= _Real;
                            float temp = _Image + _Real;

                            if (temp > _currentMinimumNominalPercentageWithSqure)
                            {
                                sumHarmonic +=  temp;
                            }

                            iSignalData += 2;

                        }
                        float finalResult = (float)(Math.Sqrt(sumHarmonic));

                        if (iHarmonic == 1 || finalResult > _minValueForHarmonic)
                        {
                            _interHarmonicsSubGroupWithSquare[iHarmonic - 1] = finalResult;
                        }

                        iHarmonic++;

                        // The next group starts at lastPoint + 4, two pairs above the next
                        // harmonic; the else branch steps there from where the inner loop stopped.
                        indexOfHarmonic = lastPoint;
                    }
                    else
                    {
                        iSignalData += 2;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same spans and half-weighted edges as CalculateHarmonicGroupWithSquare, but
        /// stores the summed power instead of its root. The storing test still compares the root
        /// against _minValueForHarmonic. This array feeds the K-factor.
        /// </summary>
        public double[] HarmonicGroupWithoutSquare
        {
            get
            {
                if (_harmonicsGroupWithoutSquare == null)
                {
                    float[] signalData = _harmonics;

                    int numberOfGroups = signalData.Length / _indexOfFundamental;

                    _harmonicsGroupWithoutSquare = new double[numberOfGroups];

                    int iHarmonic = 1;
                    int indexOfHarmonic = _indexOfFundamental;

                    int iSignalData = 0;
                    while (iHarmonic < numberOfGroups)
                    {
                        if (iSignalData == indexOfHarmonic - _numberOfInterHarmonicsForGrouping)
                        {
                            float sumHarmonic = 0;

                            float firstPoint = 0;
                            sumHarmonic += (signalData[iSignalData] * signalData[iSignalData] + signalData[iSignalData + 1] * signalData[iSignalData + 1]) / 2f;
                           
                            iSignalData += 2;

                            int iInterHarmonic = _numberOfInterHarmonicsForGrouping - 1;
                            for (int indexOfInterHarmonic = 0; indexOfInterHarmonic < iInterHarmonic; indexOfInterHarmonic++)
                            {
                                float _Image = signalData[iSignalData + 1];
                                _Image *= _Image;
                                float _Real = signalData[iSignalData];
                                _Real *= _Real;
                                sumHarmonic += _Real;
                                sumHarmonic += _Image;
                                iSignalData += 2;
                            }

                            firstPoint += signalData[iSignalData] * signalData[iSignalData] + signalData[iSignalData + 1] * signalData[iSignalData + 1];
                            firstPoint /= 2;

                            sumHarmonic += firstPoint;
                            float result = (float)(Math.Sqrt(sumHarmonic));

                            if (iHarmonic == 1 || result > _minValueForHarmonic)
                            {
                                _harmonicsGroupWithoutSquare[iHarmonic - 1] = sumHarmonic;
                            }

                            iHarmonic++;

                            indexOfHarmonic = _indexOfFundamental * iHarmonic;

                        }
                        else
                        {
                            iSignalData += 2;
                        }
                    }
                }
                return _harmonicsGroupWithoutSquare;
            }
        }

        /// <summary>
        /// Summed power of every pair between orders h and h + 1, as in
        /// CalculateInterHarmonicGroupWithSquare. There is no minimum-value test here, so every
        /// computed slot is stored.
        /// </summary>
        public double[] InterHarmonicGroupWithoutSquare
        {
            get
            {
                if (_interHarmonicsGroupWithoutSquare == null)
                {
                    float[] signalData = _harmonics;

                    int numberOfGroups = signalData.Length / _indexOfFundamental;

                    _interHarmonicsGroupWithoutSquare = new double[numberOfGroups];

                    int iHarmonic = 1;

                    int nextHarmonicIndex = _indexOfFundamental;
                    int prevHarmonicIndex = nextHarmonicIndex * (iHarmonic + 1);

                    for (int iSignalData = 0; iHarmonic < numberOfGroups; )
                    {
                        if (iSignalData > nextHarmonicIndex && iSignalData < prevHarmonicIndex)
                        {
                            float sumHarmonic = 0;

                            for (; iSignalData < prevHarmonicIndex; )
                            {
                                float result = signalData[iSignalData] * signalData[iSignalData] + signalData[iSignalData + 1] * signalData[iSignalData + 1];
                                sumHarmonic += result;

                                iSignalData += 2;
                            }

                            _interHarmonicsGroupWithoutSquare[iHarmonic - 1] = sumHarmonic;

                            iHarmonic++;

                            nextHarmonicIndex = _indexOfFundamental * iHarmonic;
                            prevHarmonicIndex = _indexOfFundamental * (iHarmonic + 1);
                        }
                        else
                        {
                            iSignalData += 2;
                        }
                    }
                }
                return _interHarmonicsGroupWithoutSquare;
            }
        }

        /// <summary>
        /// Summed power of each three-pair subgroup, the input to THD, odd/even THD and THDI. It
        /// returns null while no spectrum is loaded and nothing is cached. The loop stops at
        /// iHarmonic &lt; numberOfHarmonics, so the last slot stays 0.
        /// </summary>
        public double[] HarmonicSubGroupWithoutSquare
        {
            get
            {
                if (_harmonicsSubGroupWithoutSquare == null)
                {
                    if (_harmonics == null)
                    {
                        return null;
                    }
                    float[] signalData = _harmonics;

                    int numberOfHarmonics = signalData.Length / _indexOfFundamental;

                    _harmonicsSubGroupWithoutSquare = new double[numberOfHarmonics];

                    int iHarmonic = 1;
                    int indexOfHarmonic = _indexOfFundamental;

                    int iSignalData = 0;
                    while (iHarmonic < numberOfHarmonics)
                    {
                        if (iSignalData == indexOfHarmonic - 2)
                        {
                            float sumHarmonic = 0;

                            for (int iTemp = 0; iTemp < 3; iTemp++)
                            {
                                sumHarmonic += signalData[iSignalData] * signalData[iSignalData] + signalData[iSignalData + 1] * signalData[iSignalData + 1];
                                iSignalData += 2;
                            }

                            float result = (float)(Math.Sqrt(sumHarmonic)); 

                            if (iHarmonic == 1 || result > _minValueForHarmonic)
                            {
                                _harmonicsSubGroupWithoutSquare[iHarmonic - 1] = sumHarmonic;
                            }

                            iHarmonic++;

                            indexOfHarmonic = _indexOfFundamental * iHarmonic;
                        }
                        else
                        {
                            iSignalData += 2;
                        }
                    }
                }
                return _harmonicsSubGroupWithoutSquare;
            }
        }

        /// <summary>
        /// Summed power of the inter-harmonic subgroups, with the same spans and amplitude floor as
        /// CalculateInterHarmonicSubGroupWithSquare; it feeds THDI.
        /// </summary>
        public double[] InterHarmonicSubGroupWithoutSquare
        {
            get
            {
                if (_interHarmonicsSubGroupWithoutSquare == null)
                {
                    float[] signalData = _harmonics;

                    int numberOfHarmonics = signalData.Length / _indexOfFundamental;

                    _interHarmonicsSubGroupWithoutSquare = new double[numberOfHarmonics];

                    int iHarmonic = 1;
                    int indexOfHarmonic = _indexOfFundamental;
                    int iSignalData = 0;
                    while (iHarmonic < numberOfHarmonics)
                    {
                        if (iSignalData == indexOfHarmonic + 4)
                        {
                            float sumHarmonic = 0;

                            int lastPoint = _indexOfFundamental * (iHarmonic + 1);
                            for (; iSignalData < lastPoint - 2; )
                            {
                                float _Image = signalData[iSignalData + 1];
                                _Image *= _Image;
                                float _Real = signalData[iSignalData];
                                _Real *= _Real;
                                float temp = _Image + _Real;

                                if (temp > _currentMinimumNominalPercentageWithSqure)
                                {
                                    sumHarmonic += temp;
                                }

                                iSignalData += 2;
                            }
                            float finalResult = (float)(Math.Sqrt(sumHarmonic));

                            if (iHarmonic == 1 || finalResult > _minValueForHarmonic)
                            {
                                _interHarmonicsSubGroupWithoutSquare[iHarmonic - 1] = sumHarmonic;
                            }

                            iHarmonic++;

                            indexOfHarmonic = lastPoint;
                        }
                        else
                        {
                            iSignalData += 2;
                        }
                    }
                }
                return _interHarmonicsSubGroupWithoutSquare;
            }
        }

        #endregion

        #region Utilities

        /// <summary>
        /// Leaves every lazy cache empty so the first reader builds it.
        /// </summary>
        private void InitialteGroupAndSubGroup()
        {
            _harmonicsGroupWithSquare = null;
            _interHarmonicsGroupWithSquare = null;
            _harmonicsSubGroupWithSquare = null;
            _interHarmonicsSubGroupWithSquare = null;

            _harmonicsGroupWithoutSquare = null;
            _interHarmonicsGroupWithoutSquare = null;
            _harmonicsSubGroupWithoutSquare = null;
            _interHarmonicsSubGroupWithoutSquare = null;
        }

        private void InitializeValidationFlgs()
        {
            _isRMSValid = false;
            _isTHDValid = false;
            _isTHDIValid = false;
            _isOddTHDValid = false;
            _isEvenTHDValid = false;
            _isKFactorValid = false;
            _isCrestFactorValid = false;
            _isWaveformValid = false;
            _isWaveformWithFilterValid = false;
            _isRMSNonFundamentalValid = false;
            _isWaveformWithDigitalFilterValid = false;
            _isInterHarmonicAmplitudeValid = false;
            _isInterHarmonicAngleValid = false;
        }

        /// <summary>
        /// Drops the references to the input arrays. Cached results stay readable, but any builder
        /// or getter that still needs the spectrum will throw or return null afterwards, until
        /// InitiateData sets the arrays again.
        /// </summary>
        public void FreeSampleInterval()
        {
            _sampleInterval = null;
            _harmonics = null;
        }

        /// <summary>
        /// Negates every odd index, which is the imaginary part of each interleaved pair. This
        /// turns the spectrum into its complex conjugate, so angles from Math.Atan2 change sign. It
        /// works in place on the given array.
        /// </summary>
        public static void MultImageByMinusOne(ref float[] fftHarmonics)
        {
            for (int i = 1; i < fftHarmonics.Length; i += 2)
            {
                fftHarmonics[i] *= -1;
            }
        }

        #endregion

        public void InitFlagsCycleInfo(bool isFirstCycleInFirstDataObject, bool isLastCycleInLastDataObject, bool isBinary)
        {
        }
    }
}
