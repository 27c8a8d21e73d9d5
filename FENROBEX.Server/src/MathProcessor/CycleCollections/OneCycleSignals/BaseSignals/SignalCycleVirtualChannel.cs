/*
 * Computes one cycle's measurements for a channel from a harmonic spectrum whose real and
 * imaginary arrays line up with a harmonic order table. The results are RMS variants, THD and
 * odd/even THD, K-factor, per-harmonic RMS and percentages, crest factor, phasor, harmonic
 * amplitude/angle tables, and waveforms rebuilt by inverse FFT. Callers supply CalculateParameters
 * and then call Calculate or a narrower entry point. Each result is written once into fields
 * behind validity flags, and later steps read what earlier ones left, such as peaks, RMS and
 * _harmonicsIndex. Waveform steps use IntelFFT or uFourierWrapper depending on a global flag, and
 * each has its own buffer layout and scale.
 */
using System;
using FENROBEX.Data;
using FENROBEX.Data.MathProcessor;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces;
using FENROBEX.Server.MathProcessor.Data;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.MathProcessor.FFT;
using uFourierWrapper = FENROBEX.Node.MathTools.uFourierWrapper;

namespace FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.BaseSignals
{
    /// <summary>
    /// Per-cycle measurements for one channel, all derived from its harmonic spectrum (the real and
    /// imaginary parts per harmonic). Each result is computed at most once and then cached behind
    /// its own validity flag. Several entry points share those caches, so whichever one runs first
    /// decides which values get filled.
    /// </summary>
    public class SignalCycleVirtualChannel : ICycleSignal, ICycleBase
    {
        #region init
        /// <summary>
        /// This value and the float version below are the scale between a spectral component and an
        /// RMS value. Component values are divided by it to get RMS, for example the DC term: 14.14
        /// / 1.414 = 10.
        /// </summary>
        private double SQRT_2_DOUBLE = Math.Sqrt(2);
        /// <summary>
        /// Single-precision copy, used by the waveform paths that compute in float: the DC term is
        /// divided by it and the √2/2 output scale is formed from it.
        /// </summary>
        private float SQRT_2_FLOAT = (float)Math.Sqrt(2);
        /// <summary>
        /// Harmonics above this order are left out of both sums of the K-factor.
        /// </summary>
        private const int MAX_HARMONIC_FOR_K_FACTOR = 25;

        /// <summary>
        /// Used when no sample count is requested, or when the parameters hold -1. Requested counts
        /// are clamped to the range given by the minimum and maximum below.
        /// </summary>
        private const int DEFULT_NUMBER_OF_SAMPLES_FOR_WAVE = 1024;
        /// <summary>
        /// Also the value GetWaveformSamplePerCycle returns when the highest harmonic order plus
        /// one is below 32.
        /// </summary>
        private const int MINIMUM_NUMBER_OF_SAMPLES_FOR_WAVE = 64;
        /// <summary>
        /// Only the parameter-driven sample count is held to this value. An explicit
        /// numberOfSamples argument to the waveform and peak methods is used without either bound.
        /// </summary>
        private const int MAXIMUM_NUMBER_OF_SAMPLES_FOR_WAVE = 16384;

        /// <summary>
        /// Upper bound for THD, per-harmonic percentage and K-factor. It is also the value returned
        /// when the fundamental is zero but other content exists.
        /// </summary>
        private const double THD_MAX_VALUE = 1000.0;
        /// <summary>
        /// CheckValueWithLimits sets results below this threshold to 0, not to the threshold
        /// itself.
        /// </summary>
        private const double THD_MIN_VALUE_TRESHOLD = 1e-05;
        private const double NOMINAL_ZERO_THRESHOLD = 0.05;
        /// <summary>
        /// Percent factor: a ratio of 0.1 becomes 10 (%).
        /// </summary>
        private const double MAX_VALUE_ZERO_DEVIATION = 100.0;

        /// <summary>
        /// Source spectrum for every result. Its Real, Image and HarmonicIndex arrays share one
        /// position per component. IndexOfDC, IndexOfFundamentalHarmonic,
        /// IndexOfFirstHarmonicGraterThanDC and IndexOfFirstHarmonicGreaterThanFundamental give
        /// positions into them, with -1 meaning that component or range is absent.
        /// </summary>
        protected SignalCycleData _cycleData;
        /// <summary>
        /// Request flags and sample counts. It stays null until CheckParameters or the
        /// DoCalculateRMS setter assigns it. Calculate does nothing while it is null, and the
        /// waveform methods then fall back to 1024 samples.
        /// </summary>
        protected CalculateParameters _params;
        //isFundamentalHarmonicExist
        protected bool _isFundamentalHarmonicExist;

        //nominalChanel
        protected double _nominal;

        //FreqNomianl
        protected BaseFrequencyEnum _freqNomianl;

        //Fundamental angle of V1
        protected double _fundamentalAngleV1;

        /// <summary>
        /// Null after construction. ForceCalculateWaveform replaces it with the span and sample
        /// count of the waveform it returns.
        /// </summary>
        protected WaveformTimeStamp _waveFormTimestamp;
        /// <summary>
        /// Only stored and returned through InitTimes and the StartTime/EndTime properties. None of
        /// the calculations in this class read them.
        /// </summary>
        protected long _startTime, _endTime;

        //RMS
        protected double _RMSValue;
        /// <summary>
        /// Written in the same RMS block as _RMSValue and never replaced by it. Even with DC
        /// inclusion off, this field holds the DC-inclusive value.
        /// </summary>
        protected double _RMSValueWithDC;
        /// <summary>
        /// Root of the energy above the fundamental. The squares of this value and the fundamental
        /// RMS add up to the square of the DC-free RMS, for example 1 + 100 = 101 in the RMS
        /// block's example.
        /// </summary>
        protected double _RMSNonFundamental;
        protected double _RMSFundamentalValue;
        /// <summary>
        /// Once set, later RMS requests keep the first values whatever DC choice they pass, because
        /// the RMS block tests this flag before writing.
        /// </summary>
        protected bool _isRMSValid;

        //K Factor
        protected double _KFactorValue;
        /// <summary>
        /// Selects the branch in CalculateRMSTHDKFactor. While it is false and K-factor is
        /// requested, the weighted loop runs. Afterwards, even K-factor requests go to the plain
        /// loop.
        /// </summary>
        protected bool _isKFactorValid;

        //THD
        protected double _THDValue;
        /// <summary>
        /// Set by the combined pass. CalculateTHD and Calculate both test it, so THD computed
        /// through one entry point is reused by the other.
        /// </summary>
        protected bool _isTHDValid;

        //THD ODD
        protected double _THDOddValue;
        /// <summary>
        /// CalculateTHDOddEven sets the odd and even flags together, since one loop computes both
        /// groups whatever was requested.
        /// </summary>
        protected bool _isTHDOddValid;

        //THD EVEN
        protected double _THDEvenValue;
        protected bool _isTHDEvenValid;

        //Phasor Value
        protected double _phasorValue;
        /// <summary>
        /// Left false for the reference channel, so every CalculatePhasor call on it re-reads the
        /// fundamental angle and stores it as V1 again.
        /// </summary>
        protected bool _isPhasorValid;

        //Peak RMS
        protected double _maxPeak;
        /// <summary>
        /// Shared by CalculateWaveform, CalculatePeak, CalculateWaveformForHalfCycleCalculations
        /// and InitCycleWaveform. Whichever of them wrote last supplies the peaks that
        /// CalculateCrestFactor uses. The reconstructing methods add the DC level to the samples
        /// they search.
        /// </summary>
        protected double _minPeak;
        protected bool _isPeakValid;

        //Waveformc
        protected float[] _currentCycleWaveform;
        /// <summary>
        /// Set by a reconstruction or by InitCycleWaveform. CalculateWaveform rebuilds only while
        /// it is false or when an explicit sample count differs. CalculateWaveformHarmonics uses it
        /// to decide whether the full waveform must be built first.
        /// </summary>
        protected bool _isWaveformValid = false;

        //Waveformc Flicker
        protected float[] _currentCycleWaveformFlicker;
        /// <summary>
        /// Tested inside CalculateWaveformForFlicker together with its own finished flag. No other
        /// method of this class reads the flicker buffer.
        /// </summary>
        protected bool _isWaveformFlickerValid = false;

        /// <summary>
        /// Peaks of the fundamental-only waveform, which carries no DC term.
        /// </summary>
        protected double _maxPeakFundamental;
        protected double _minPeakFundamental;
        protected bool _isPeakFundamentalValid;

        //Waveformc Fundamental
        protected float[] _currentCycleWaveformFundamental;
        /// <summary>
        /// Set only after an actual reconstruction of the fundamental. A missing fundamental leaves
        /// it false, and the zero array stored in that case is still what the harmonic subtraction
        /// reads.
        /// </summary>
        protected bool _isWaveFundamentalformValid;

        /// <summary>
        /// Full waveform minus the fundamental waveform, sample by sample.
        /// CalculateWaveformHarmonics or CalculatePeakHarmonics fills it.
        /// </summary>
        protected float[] _currentCycleWaveformHarmonics;
        protected bool _isWaveformHarmonicsValid;

        /// <summary>
        /// Extremes of that difference. Both harmonic methods reset them to the opposite double
        /// limits before scanning.
        /// </summary>
        protected double _maxPeakHarmonics;
        protected double _minPeakHarmonics;
        protected bool _isPeakHarmonicsValid;

        //Crest RMS
        protected double _crestValue;
        /// <summary>
        /// Guards CalculateCrestFactor. Once set, the crest factor is not recomputed even if peaks
        /// or RMS change later.
        /// </summary>
        protected bool _isCrestValid;

        /// <summary>
        /// Reference to the cycle data's HarmonicIndex array, assigned on every
        /// CalculateRMSTHDKFactor or CalculateTHDOddEven call. The accessors and
        /// CalculateHarmonicAngle read it. Until one of those passes has run it is null, and the
        /// accessors return their not-found values.
        /// </summary>
        protected int[] _harmonicsIndex;

        /// <summary>
        /// Per-position RMS aligned with _harmonicsIndex. DC, the fundamental and every entry above
        /// the fundamental are written. Any entry between DC and the fundamental keeps 0.
        /// </summary>
        protected double[] _HRMSValue;
        protected bool _isHRMSValid;

        /// <summary>
        /// Only entries above the fundamental are written, so the DC and fundamental positions hold
        /// 0. Reading the fundamental's own percentage therefore gives 0, not 100.
        /// </summary>
        protected double[] _HRMSPercentageValue;
        protected bool _isHRMSPercentageValid;

        //All harmonics and angle
        protected double[][] _harmonicsAmpAngleValue;
        /// <summary>
        /// Same amplitudes as the other table. Its angles are measured against V1 only, not also
        /// against this channel's fundamental.
        /// </summary>
        protected double[][] _harmonicsAmpAngleValueRelativeToV1;
        /// <summary>
        /// CalculateHarmonicAngle builds both tables at most once per instance behind this flag.
        /// </summary>
        protected bool _isHarmonicAngleValid = false;

        /// <summary>
        /// Each calculation entry point has its own lock and finished flag, so each one runs its
        /// body at most once per instance. The flicker waveform reuses the waveform lock instead of
        /// its own.
        /// </summary>
        protected object _calculationLock;
        /// <summary>
        /// Used with _calculationLock for double-checked locking in Calculate: the flag is read
        /// once without the lock and again inside it.
        /// </summary>
        protected bool _isCalculationFinished;

        /// <summary>
        /// CalculateWaveform and CalculateWaveformForFlicker both take this lock, so those two
        /// reconstructions exclude each other. CalculatePeak and the fundamental and harmonic
        /// waveform methods take no lock of their own.
        /// </summary>
        protected object _waveFormClaculationLock;
        protected bool _isWaveFormCalculationFinished;

        /// <summary>
        /// Finished flag of CalculateRMSTHDKFCFHRMSPhasor. It is independent of
        /// _isCalculationFinished, so that method can still run after Calculate and fill values
        /// Calculate did not request.
        /// </summary>
        protected object _calculationHalfCycleLock;
        protected bool _isHalfCycleCalculationFinished;

        /// <summary>
        /// Used only by CalculateRMS. The THD pair below is used only by CalculateTHD.
        /// </summary>
        protected object _calculationRMSleLock;
        protected bool _isRMSCalculationFinished;

        protected object _calculationTHDleLock;
        protected bool _isTHDCalculationFinished;

        protected object _waveFormFlickerClaculationLock;
        protected bool _isWaveFormFlickerCalculationFinished;

        /// <summary>
        /// The spectrum arrays are index-aligned with unionHarmonicIndex. Entry i holds the
        /// component of harmonic unionHarmonicIndex[i].
        /// </summary>
        public SignalCycleVirtualChannel(double[] real, double[] image, int[] unionHarmonicIndex,
        double channelNominal, BaseFrequencyEnum freqNominal)
        {
            // init runs before the cycle data is built, because the SignalCycleData constructors
            // below receive _freqNomianl, which init assigns.
            this.init(channelNominal, freqNominal);
            // 400 Hz data gets its own data type because the waveform code reads the separate
            // HarmonicIndexForWaveform table from it.
            if (freqNominal == BaseFrequencyEnum.Base400Ferq)
            {
                _cycleData = new SignalCycleData400Hz(unionHarmonicIndex, real, image, _freqNomianl);
            }
            else
            {
                // Every frequency other than Base400Ferq uses the base data type, and the waveform
                // methods then place harmonics by HarmonicIndex.
                _cycleData = new SignalCycleData(unionHarmonicIndex, real, image, _freqNomianl);
            }

            // Apart from the property setter, only ForceCalculateWaveform assigns a timestamp in
            // this class.
            _waveFormTimestamp = null;

        }

        /// <summary>
        /// Assigns the nominal values, creates all six locks and clears the main results and flags.
        /// Flags it does not name, such as those for crest factor, HRMS percentages and the
        /// harmonic and flicker waveforms, keep the language default false.
        /// </summary>
        private void init(double nominal, BaseFrequencyEnum freqNomial)
        {
            _nominal = nominal;
            _freqNomianl = freqNomial;

            _calculationLock = new object();
            _isCalculationFinished = false;

            _calculationHalfCycleLock = new object();
            _isHalfCycleCalculationFinished = false;

            _waveFormClaculationLock = new object();
            _isWaveFormCalculationFinished = false;

            _calculationRMSleLock = new object();
            _isRMSCalculationFinished = false;

            _calculationTHDleLock = new object();
            _isTHDCalculationFinished = false;

            _waveFormFlickerClaculationLock = new object();
            _isWaveFormFlickerCalculationFinished = false;

            this._RMSValue = 0;
            this._KFactorValue = 0;
            this._THDValue = 0;

            this._THDOddValue = 0;
            this._THDEvenValue = 0;

            this._maxPeak = 0;
            this._currentCycleWaveform = null;
            this._currentCycleWaveformFlicker = null;
            this._phasorValue = 0;

            this._isTHDEvenValid = false;
            this._isTHDOddValid = false;

            this._isKFactorValid = false;
            this._isPeakValid = false;
            this._isRMSValid = false;
            this._isTHDValid = false;
            this._isWaveformValid = false;
            this._isHRMSValid = false;
            this._isPhasorValid = false;
            _isFundamentalHarmonicExist = false;
            _isHarmonicAngleValid = false;
        }
        #endregion

        #region Properties
        public long StartTime
        {
            get { return _startTime; }
            set { _startTime = value; }
        }

        public long EndTime
        {
            get { return _endTime; }
            set { _endTime = value; }
        }

        public WaveformTimeStamp WaveFormTimestamp
        {
            get { return _waveFormTimestamp; }
            set { _waveFormTimestamp = value; }
        }

        /// <summary>
        /// Replacing the data does not reset the cached results or validity flags. Values already
        /// computed keep describing the previous data.
        /// </summary>
        public SignalCycleData CycleData
        {
            get { return _cycleData; }
            set { _cycleData = value; }
        }

        public double Nominal
        {
            get { return _nominal; }
        }

        public BaseFrequencyEnum FreqNomianl
        {
            get { return _freqNomianl; }
        }

        /// <summary>
        /// Declared virtual, so a derived channel type may return another value. This class simply
        /// returns Nominal.
        /// </summary>
        public virtual double NominalForPower
        {
            get
            {
                return Nominal;
            }
        }

        /// <summary>
        /// Reference angle subtracted in CalculatePhasor and CalculateHarmonicAngle. It must be set
        /// (here, or by CalculatePhasor on the reference channel) before either of those runs,
        /// otherwise 0 is used.
        /// </summary>
        public double FundamentalAngleV1
        {
            get { return _fundamentalAngleV1; }
            set { _fundamentalAngleV1 = value; }
        }

        /// <summary>
        /// rad
        /// </summary>
        public double PhasorValue
        {
            // Fundamental angle minus FundamentalAngleV1, normalized by AngleUtility. It stays 0
            // until CalculatePhasor has run with a fundamental present.
            get { return this._phasorValue; }
        }

        /// <summary>
        /// Always includes DC in quadrature. RMSValue includes DC only when DC inclusion was
        /// requested.
        /// </summary>
        public double RMSValueWithDC
        {
            get { return this._RMSValueWithDC; }
        }

        public double RMSValue
        {
            get { return this._RMSValue; }
        }

        public double RMSNonFundamentalValue
        {
            // Zero until an RMS pass has run. DC never enters it.
            get { return this._RMSNonFundamental; }
        }

        public double RMSFundamentalValue
        {
            // Magnitude of the fundamental component. The HRMS array stores the same value at the
            // fundamental's position.
            get { return this._RMSFundamentalValue; }
        }

        public double KFactorValue
        {
            // K-factor from harmonics up to order 25. It is 0 when there is neither a fundamental
            // nor such a harmonic.
            get { return this._KFactorValue; }
        }

        public double CrestFactorValue
        {
            // 0 before CalculateCrestFactor runs, and NaN if RMS was zero when it ran.
            get { return this._crestValue; }
        }

        public double THDValue
        {
            // Percent of the fundamental. Values below 1e-05 read as 0, and the value is capped at
            // 1000.
            get { return this._THDValue; }
        }

        public double THDOddValue
        {
            get { return this._THDOddValue; }
        }

        public double THDEvenValue
        {
            get { return this._THDEvenValue; }
        }

        public double MaxPeak
        {
            get { return this._maxPeak; }
        }

        public double MinPeak
        {
            get { return this._minPeak; }
        }

        public double MaxPeakFundamental
        {
            get { return this._maxPeakFundamental; }
        }

        public double MinPeakFundamental
        {
            get { return this._minPeakFundamental; }
        }

        public double MaxPeakHarmonics
        {
            get { return this._maxPeakHarmonics; }
        }

        public double MinPeakHarmonics
        {
            get { return this._minPeakHarmonics; }
        }

        /// <summary>
        /// is calculate only if needed
        /// </summary>
        public float[] WaveformValue
        {
            // Its length is the sample count used when it was built. That is the parameter count,
            // an explicit count, tableSize when CalculatePeak kept it, or the input length for
            // InitCycleWaveform.
            get { return this._currentCycleWaveform; }
        }

        /// <summary>
        /// is calculate only if needed
        /// </summary>
        public float[] WaveformFlicker
        {
            // When Calculate builds it, its length comes from NumberOfSamplesInWaveformForFlicker.
            // When that is -1, the main waveform parameter count is used instead.
            get { return this._currentCycleWaveformFlicker; }
        }

        /// <summary>
        /// is calculate only if needed
        /// </summary>
        public float[] WaveformFundamentalValue
        {
            // No DC term is added to these samples. Their length follows the count the fundamental
            // reconstruction used.
            get { return this._currentCycleWaveformFundamental; }
        }

        /// <summary>
        /// is calculate only if needed
        /// </summary>
        public float[] WaveformHarmonicsValue
        {
            // Difference of the full and fundamental arrays, so it keeps the full waveform's DC
            // level.
            get { return this._currentCycleWaveformHarmonics; }
        }

        #region getAllHarmonics
        /// <summary>
        /// is calculate only if needed
        /// </summary>
        /// <param name="harmonicsIndex"></param>
        /// <param name="HRMSValue"></param>
        public void GetAllHRMSValue(out int[] harmonicsIndex, out double[] HRMSValue)
        {
            // Returns the stored arrays themselves, not copies. Either can be null if no pass
            // assigned it, and HRMSValue stays null unless HRMS was requested.
            harmonicsIndex = this._harmonicsIndex;
            HRMSValue = this._HRMSValue;
        }

        /// <summary>
        /// is calculate only if needed
        /// </summary>
        /// <param name="HarmonicsIndex"></param>
        /// <param name="HaarmonicsRMSPercentageValue"></param>
        public void GetAllHRMSPercentageValue(out int[] HarmonicsIndex, out double[] HaarmonicsRMSPercentageValue)
        {
            // Percentages are aligned with the same index table. Positions at or below the
            // fundamental read 0.
            HarmonicsIndex = this._harmonicsIndex;
            HaarmonicsRMSPercentageValue = this._HRMSPercentageValue;
        }

        public void GetAllHarmonicsAmpAngValue(out int[] HarmonicsIndex, out double[][] HaarmonicsHarmonicsAngleValue)
        {
            // Pairs are {amplitude, angle}. Positions below the fundamental hold null, and the
            // outer array is null until CalculateHarmonicAngle runs.
            HarmonicsIndex = this._harmonicsIndex;
            HaarmonicsHarmonicsAngleValue = this._harmonicsAmpAngleValue;
        }

        public void GetAllHarmonicsAmpAngValueRelativeToV1(out int[] HarmonicsIndex, out double[][] HaarmonicsHarmonicsAngleValue)
        {
            HarmonicsIndex = this._harmonicsIndex;
            HaarmonicsHarmonicsAngleValue = this._harmonicsAmpAngleValueRelativeToV1;
        }

        /// <summary>
        /// is calculate only if needed
        /// </summary>
        /// <param name="HarmonicNumber"></param>
        /// <returns></returns>
        public double SingaleHarmonicsRMSValue(int HarmonicNumber)
        {
            // Array.BinarySearch assumes the index table is in ascending order. It returns the
            // position when found and a negative number otherwise. Example: with the table {0, 1,
            // 3, 5}, HarmonicNumber 3 gives position 2, while HarmonicNumber 2 gives a negative
            // result and falls through to 0.
            if (_harmonicsIndex != null && _harmonicsIndex.Length > 0)
            {
                int harmonicIndex = Array.BinarySearch<int>(_harmonicsIndex, HarmonicNumber);
                if (harmonicIndex >= 0)
                {
                    return _HRMSValue[harmonicIndex];
                }
            }

            return 0.0;
        }

        /// <summary>
        /// NaN means "unknown": there is no index table, or the harmonic is absent and there is no
        /// fundamental. An absent harmonic with a fundamental present reads as 0 %.
        /// </summary>
        public double SingaleHarmonicsRMSPercentageValue(int HarmonicNumber)
        {
            if (_harmonicsIndex != null && _harmonicsIndex.Length > 0)
            {
                // Same lookup as SingaleHarmonicsRMSValue. The position then indexes the
                // percentage array, which shares that order.
                int harmonicIndex = Array.BinarySearch<int>(_harmonicsIndex, HarmonicNumber);


                if (harmonicIndex >= 0)
                {
                    // For the fundamental itself this reads 0, because the percentage pass writes
                    // only positions above the fundamental.
                    return _HRMSPercentageValue[harmonicIndex];
                }
                else
                {
                    // _isFundamentalHarmonicExist is set only by the RMS and THD passes. Before
                    // any of them has run, an absent harmonic reads NaN even when the spectrum has
                    // a fundamental.
                    if (_isFundamentalHarmonicExist)
                    {
                        return 0.0;
                    }
                }
            }

            return double.NaN;

        }

        /// <summary>
        /// Returns a {amplitude, angle} pair, or null when the harmonic is absent.
        /// </summary>
        public double[] SingaleHarmonicsHarmonicValue(int HarmonicNumber)
        {
            if (_harmonicsIndex != null && _harmonicsIndex.Length > 0)
            {
                int harmonicIndex = Array.BinarySearch<int>(_harmonicsIndex, HarmonicNumber);

                if (harmonicIndex >= 0)
                {
                    // The DC position and any position between DC and the fundamental also hold
                    // null, so null does not only mean the order is missing from the table.
                    return _harmonicsAmpAngleValue[harmonicIndex];
                }
            }

            return null;
        }

        public double[] SingaleHarmonicsHarmonicValueRelativeToV1(int HarmonicNumber)
        {
            if (_harmonicsIndex != null && _harmonicsIndex.Length > 0)
            {
                int harmonicIndex = Array.BinarySearch<int>(_harmonicsIndex, HarmonicNumber);

                if (harmonicIndex >= 0)
                {
                    // Same layout as the other table; only the angles differ.
                    return _harmonicsAmpAngleValueRelativeToV1[harmonicIndex];
                }
            }

            return null;
        }

        #endregion


        #endregion

        #region public functions

        //
        // Summary:
        //     calculate is by list of data, do RMS and not all or by default
        public bool DoCalculateRMS
        {
            // Creates default parameters when none exist, so setting only this flag is enough for
            // Calculate to run. All other request flags keep the defaults of CalculateParameters.
            set
            {
                if (_params == null)
                {
                    _params = new CalculateParameters();
                }
                _params.DoRMS = value;
            }
        }

        /// <summary>
        /// CheckParameters copies this from parameters.DoFlicker, but the calculations read
        /// _params.DoFlicker.
        /// </summary>
        public bool IsCalcFlicker { get; set; }
        /// <summary>
        /// A phasor needs the fundamental RMS, so requesting the phasor forces that on.
        /// </summary>
        public void CheckParameters(CalculateParameters parameters)
        {
            // The caller's object is kept by reference, so forcing DoRMSFundamental below also
            // changes that object.
            _params = parameters;

            if (_params.DoPhasor)
            {
                _params.DoRMSFundamental = true;
            }

            IsCalcFlicker = parameters.DoFlicker;
        }

        /// <summary>
        /// Only stores the two times; no calculation uses them.
        /// </summary>
        public void InitTimes(long startTime, long endTime)
        {
            StartTime = startTime;
            EndTime = endTime;
        }

        /// <summary>
        /// Does nothing until parameters are supplied. The call order matters. Peak reuses a
        /// waveform computed just before it. Harmonics waveform subtracts the fundamental waveform
        /// from the full waveform. Crest factor needs both peak and RMS. Harmonic angles use the
        /// current FundamentalAngleV1.
        /// </summary>
        public void Calculate()
        {
            // With no parameters there is nothing to request. The finished flag stays false, so a
            // later call after CheckParameters still runs.
            if (_params == null)
            {
                return;
            }

            if (!_isCalculationFinished)
            {
                lock (_calculationLock)
                {
                    // Tested again under the lock, because another thread may have completed the
                    // whole pass while this one waited.
                    if (!_isCalculationFinished)
                    {
                        // RMS is computed whenever any RMS variant is requested, because the
                        // fundamental and non-fundamental RMS come out of the same pass.
                        CalculateRMSTHDKFactor(_params.DoRMS || _params.DoRMSNonFundamental || _params.DoRMSFundamental, _params.DoTHD, _params.DoKFactor, _params.DoHRMS, _params.DoHRMSPercentage, _params.IncludeDCInRMS);

                        // Runs its own loop over the spectrum and checks no validity flag, so
                        // odd/even values are recomputed on every call that requests them.
                        CalculateTHDOddEven(_params.DoTHDOdd, _params.DoTHDEven);

                        // -1 makes each waveform and peak method take its sample count from
                        // _params, clamped to 64–16384, or 1024 when the parameter is -1.
                        CalculateWaveform(_params.DoWaveform, -1);
                        // If CalculateWaveform just built a waveform, this call finds it and only
                        // marks the peaks valid. The MKL path has already set that flag itself.
                        CalculatePeak(_params.DoPeak, -1);

                        // Same order for the fundamental. A waveform built here already holds its
                        // peaks, so CalculatePeakFundamental has nothing left to compute.
                        CalculateWaveformFundamental(_params.DoWaveformFundamental, -1);
                        CalculatePeakFundamental(_params.DoPeakFundamental, -1);

                        // Builds any missing full or fundamental waveform with the same -1 count.
                        // The two arrays it subtracts then have equal length, unless one of them
                        // was built elsewhere.
                        CalculateWaveformHarmonics(_params.DoWaveformHarmonics, -1);
                        CalculatePeakHarmonics(_params.DoPeakHarmonics, -1);

                        // Works even when peaks or RMS were not requested, because it computes a
                        // missing one itself; peaks come through CalculatePeak with the default
                        // count.
                        CalculateCrestFactor(_params.DoCrestFactor);

                        // false means this channel is not the reference. It keeps
                        // FundamentalAngleV1 as set from outside and, when a fundamental exists,
                        // marks its phasor valid.
                        CalculatePhasor(_params.DoPhasor, false);

                        //calculateFilkert
                        CalculateWaveformForFlicker(_params.DoFlicker, _params.NumberOfSamplesInWaveformForFlicker);

                        // CalculateRMSTHDKFactor above assigns _harmonicsIndex on every call
                        // whatever its flags, so the angle tables can be sized here.
                        CalculateHarmonicAngle(_params.DoAngleHarmonics || _params.DoAngleHarmonicsRelativeToV1);

                        // The barrier keeps the finished flag from becoming visible before the
                        // results it guards. Readers check the flag outside the lock.
                        System.Threading.Thread.MemoryBarrier();
                        _isCalculationFinished = true;
                    }
                }
            }
        }

        /// <summary>
        /// Runs once per instance. A later call with a different DC choice returns the first
        /// result.
        /// </summary>
        public void CalculateRMS(bool includeDCInRMS)
        {
            // Same double-checked locking as in Calculate, but with the RMS lock and flag.
            if (!_isRMSCalculationFinished)
            {
                lock (_calculationRMSleLock)
                {
                    if (!_isRMSCalculationFinished)
                    {
                        // If an earlier pass already made RMS valid, the helper skips the RMS
                        // block and this call changes nothing, including the DC choice.
                        CalculateRMSTHDKFactor(true, false, false, false, false, includeDCInRMS);

                        System.Threading.Thread.MemoryBarrier();
                        _isRMSCalculationFinished = true;
                    }
                }
            }
        }

        public void CalculateTHD()
        {
            // This finished flag only stops repeated calls of this method. A THD already computed
            // by Calculate or the combined method is reused through _isTHDValid.
            if (!_isTHDCalculationFinished)
            {
                lock (_calculationTHDleLock)
                {
                    if (!_isTHDCalculationFinished)
                    {
                        // No K-factor or per-harmonic values are requested, so the helper takes
                        // its plain loop and gathers only the energy above the fundamental.
                        CalculateRMSTHDKFactor(false, true, false, false, false, false);
                        System.Threading.Thread.MemoryBarrier();
                        _isTHDCalculationFinished = true;
                    }
                }
            }
        }

        /// <summary>
        /// The finished flag is separate from the one used by Calculate. The shared per-value
        /// validity flags still prevent any value from being computed twice.
        /// </summary>
        public void CalculateRMSTHDKFCFHRMSPhasor(bool calcRMS, bool calcTHD, bool calcTHDOdd, bool calcTHDEven, bool calcKF, bool calcCF, bool calcHRMS, bool calcHRMSPercentage,
            bool calcPhasor, bool calcWaveForm, bool calculateHarmonicAngle, bool includeDCInRMS)
        {
            if (!_isHalfCycleCalculationFinished)
            {
                lock (_calculationHalfCycleLock)
                {
                    if (!_isHalfCycleCalculationFinished)
                    {
                        // Runs first because it assigns _harmonicsIndex, which
                        // CalculateHarmonicAngle at the end needs.
                        CalculateRMSTHDKFactor(calcRMS, calcTHD, calcKF, calcHRMS, calcHRMSPercentage, includeDCInRMS);

                        CalculateTHDOddEven(calcTHDOdd, calcTHDEven);

                        // If RMS was not requested above, the crest factor computes it itself
                        // without DC. If peaks are not yet valid, CalculatePeak supplies them and
                        // reconstructs from the spectrum unless a waveform already exists.
                        CalculateCrestFactor(calcCF);

                        CalculatePhasor(calcPhasor, false);

                        // When crest factor is also requested and no waveform existed, crest
                        // factor used the peaks of CalculatePeak's own reconstruction. This
                        // waveform then replaces _maxPeak and _minPeak with those of its own
                        // samples.
                        CalculateWaveform(calcWaveForm, -1);

                        CalculateHarmonicAngle(calculateHarmonicAngle);

                        System.Threading.Thread.MemoryBarrier();
                        _isHalfCycleCalculationFinished = true;
                    }
                }
            }
        }

        //this is for first run dont do any cycle imiging data
        public int GetWaveformSamplePerCycle()
        {
            // Starts at the 64-sample floor. Only spectra whose highest order plus one reaches 32
            // go through the formula.
            int number = MINIMUM_NUMBER_OF_SAMPLES_FOR_WAVE;

            if (_cycleData.MaxHarmonic + 1 >= 32)
            {
                // Twice the next power of two at or above MaxHarmonic + 1. Example: MaxHarmonic 50
                // gives log2(51) ≈ 5.67, rounded up to 6, plus 1, so 2^7 = 128.
                number = (int)Math.Pow(2, Math.Ceiling(Math.Log(_cycleData.MaxHarmonic + 1, 2)) + 1);
            }

            // The result is capped at 1024, not at the 16384 maximum. Example: MaxHarmonic 600
            // gives 2^11 = 2048, which becomes 1024.
            if (number > DEFULT_NUMBER_OF_SAMPLES_FOR_WAVE)
            {
                number = DEFULT_NUMBER_OF_SAMPLES_FOR_WAVE;
            }

            return number;
        }

        /// <summary>
        /// Adopts an externally computed waveform and its peaks. This marks the waveform valid, so
        /// later waveform and peak calculations reuse it instead of reconstructing from the
        /// spectrum.
        /// </summary>
        public unsafe void InitCycleWaveform(float* waveform, int length)
        {
            // Copies length samples from the pointer into a new managed array, so the instance
            // does not keep the caller's buffer.
            _currentCycleWaveform = new float[length];
            // min/max start at the opposite extremes. With length 0 the peaks stay float.MinValue
            // and float.MaxValue.
            float maxVal = float.MinValue;
            float minVal = float.MaxValue;
            for (int i = 0; i < length; i++)
            {
                float val = waveform[i];
                if (val > maxVal)
                {
                    maxVal = val;
                }

                if (val < minVal)
                {
                    minVal = val;
                }
                _currentCycleWaveform[i] = val;
            }

            // Only _isWaveformValid is set, not _isPeakValid or the finished flag. CalculatePeak
            // later finds the waveform and only marks the peaks valid. CalculateWaveform with -1
            // finds it valid and only sets its finished flag.
            _isWaveformValid = true;
            _minPeak = minVal;
            _maxPeak = maxVal;
        }

        /// <summary>
        /// Same copy and peak scan as the pointer overload, with the length taken from the array.
        /// </summary>
        public void InitCycleWaveform(float[] waveform)
        {
            _currentCycleWaveform = new float[waveform.Length];
            float maxVal = float.MinValue;
            float minVal = float.MaxValue;
            for (int i = 0; i < waveform.Length; i++)
            {
                float val = waveform[i];
                if (val > maxVal)
                {
                    maxVal = val;
                }

                if (val < minVal)
                {
                    minVal = val;
                }
                _currentCycleWaveform[i] = val;
            }

            _isWaveformValid = true;
            _minPeak = minVal;
            _maxPeak = maxVal;
        }
        #endregion

        #region protected functions
        /// <summary>
        /// Splits the non-fundamental energy into odd and even groups. IsHarmonicNumIsForTHDEven
        /// decides the group. Each value is 100·sqrt(group energy / fundamental energy).
        /// </summary>
        private void CalculateTHDOddEven(bool doTHDOdd, bool doTHDEven)
        {
            // Returns at once when neither group is requested. Other results are handled by the
            // combined pass.
            if (!doTHDOdd && !doTHDEven)
            {
                return;
            }

            // Entries from this index to the end are the harmonics above the fundamental. -1 means
            // there are none.
            int indexofFirstHarmonictOddOther = _cycleData.IndexOfFirstHarmonicGreaterThanFundamental;

            double[] realArr = _cycleData.Real;
            double[] imageArr = _cycleData.Image;

            // Also assigns the shared index table, so the angle tables and per-harmonic accessors
            // work after an odd/even-only request.
            this._harmonicsIndex = _cycleData.HarmonicIndex;

            double sumSquareOthersOdd = 0.0;
            double sumSquareOthersEven = 0.0;

            double sumSquareFundemental = 0;

            int indexOfFundemental = _cycleData.IndexOfFundamentalHarmonic;

            if (indexOfFundemental != -1)
            {
                // Recorded here as well as in the combined pass.
                // SingaleHarmonicsRMSPercentageValue reads it.
                _isFundamentalHarmonicExist = true;
                double realFundemental = realArr[indexOfFundemental];
                double realPowerFundemental = realFundemental * realFundemental;

                double imageFundemental = imageArr[indexOfFundemental];
                imageFundemental = imageFundemental * imageFundemental;

                sumSquareFundemental = realPowerFundemental + imageFundemental;
            }

            // With no entry above the fundamental, both group sums stay 0 and both values come out
            // 0.
            if (indexofFirstHarmonictOddOther != -1)
            {
                for (int i = indexofFirstHarmonictOddOther; i < _harmonicsIndex.Length; i++)
                {

                    double realPart = realArr[i];
                    double realPowerPart = realPart * realPart;

                    double imagePart = imageArr[i];
                    imagePart = imagePart * imagePart;

                    double sum = realPowerPart + imagePart;
                    // The classifier receives the harmonic order from the index table, not the
                    // array position.
                    if (_cycleData.IsHarmonicNumIsForTHDEven(_harmonicsIndex[i]))
                    {
                        sumSquareOthersEven += sum;
                    }
                    else
                    {
                        sumSquareOthersOdd += sum;
                    }
                }
            }

            // With no fundamental, the ratio is undefined. Then 0 is used when there is no content
            // and THD_MAX_VALUE when there is some.
            if (sumSquareFundemental != 0)
            {
                // Example: fundamental energy 100 with odd-group energy 4 and even-group energy 1
                // gives 100·√0.04 = 20 % odd and 100·√0.01 = 10 % even.
                this._THDOddValue = MAX_VALUE_ZERO_DEVIATION * Math.Sqrt(sumSquareOthersOdd / sumSquareFundemental);

                this.CheckValueWithLimits(ref _THDOddValue, THD_MIN_VALUE_TRESHOLD, THD_MAX_VALUE);

                this._THDEvenValue = MAX_VALUE_ZERO_DEVIATION * Math.Sqrt(sumSquareOthersEven / sumSquareFundemental);
                this.CheckValueWithLimits(ref _THDEvenValue, THD_MIN_VALUE_TRESHOLD, THD_MAX_VALUE);
            }
            else
            {
                if (sumSquareOthersOdd == 0.0)
                {
                    this._THDOddValue = 0;
                }
                else
                {
                    this._THDOddValue = THD_MAX_VALUE;
                }

                if (sumSquareOthersEven == 0.0)
                {
                    this._THDEvenValue = 0;
                }
                else
                {
                    this._THDEvenValue = THD_MAX_VALUE;
                }
            }

            // Both flags are set even when only one group was requested, since both values were
            // computed.
            this._isTHDOddValid = true;
            this._isTHDEvenValid = true;
        }

        /// <summary>
        /// Values above maxVal clamp to maxVal. Values below minVal become 0, not minVal. Passing
        /// double.MinValue as the minimum therefore only applies the upper bound.
        /// </summary>
        private void CheckValueWithLimits(ref double value, double minVal, double maxVal)
        {
            // Example: a THD of 1500 becomes 1000, a THD of 5e-06 becomes 0, and 0.5 passes
            // unchanged.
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
        /// A single pass over the spectrum feeds RMS, THD, K-factor and per-harmonic RMS and
        /// percentage. Each output is written only when requested and not already valid, so
        /// repeated calls with other flags fill in only what is missing.
        /// </summary>
        private void CalculateRMSTHDKFactor(bool doRMS, bool doTHD, bool doKFactor, bool doHRMS, bool doHRMSPercentage, bool includeDcInRMS)
        {
            // Both frequency branches read the same cycle-data arrays. Only the waveform methods
            // treat 400 Hz differently.
            double[] realArr, imageArr;
            if (_cycleData.FreqNomianl == BaseFrequencyEnum.Base400Ferq)
            {
                realArr = _cycleData.Real;
                imageArr = _cycleData.Image;
                this._harmonicsIndex = _cycleData.HarmonicIndex;
            }
            else
            {
                realArr = _cycleData.Real;
                imageArr = _cycleData.Image;
                this._harmonicsIndex = _cycleData.HarmonicIndex;
            }


            // sumSquareOthers holds the h²-weighted energy and squareSumOthers the plain energy,
            // both only for harmonics up to 25 and only in the K-factor branch. sumRealColector
            // holds all energy above the fundamental for RMS and THD.
            double sumSquareOthers = 0.0;
            double squareSumOthers = 0.0;
            double powerVal = 0.0;

            double sumSquareFundemental = 0;
            double sumSquareFundementalSqrt = 0;

            double sumRealColector = 0;
            // Holds only the current entry's squared magnitude; each loop iteration overwrites it.
            double allSumSquare = 0;

            // Stays 0 unless DC exists and RMS or HRMS is requested and still missing. In every
            // other case RMSValueWithDC equals the DC-free RMS.
            double dcValue = 0;

            #region PrepareArray
            // The arrays are allocated only when not yet valid, so values from an earlier pass
            // survive.
            if (doHRMS && !_isHRMSValid)
            {
                // Sized to the whole index table so positions match the spectrum arrays. It is
                // replaced only while not yet valid.
                _HRMSValue = new double[_harmonicsIndex.Length];
            }

            if (doHRMSPercentage && !_isHRMSPercentageValid)
            {
                _HRMSPercentageValue = new double[_harmonicsIndex.Length];
            }
            #endregion
            #region DC

            // -1 when the spectrum has no DC component, and then DC contributes nothing anywhere.
            int indexOfDC = _cycleData.IndexOfDC;

            if (indexOfDC != -1)
            {
                if ((doHRMS && !_isHRMSValid) || (doRMS && !_isRMSValid))
                {
                    dcValue = realArr[indexOfDC];
                    // The DC term is divided by √2 like the other components. It enters RMS only
                    // through RMSValueWithDC, never through the harmonic sums.
                    dcValue = dcValue / SQRT_2_DOUBLE;
                    // If HRMS was already valid and only RMS is missing, this writes the same DC
                    // value into the existing array again.
                    if (doHRMS)
                    {
                        _HRMSValue[indexOfDC] = dcValue;
                    }
                }
            }
            #endregion
            #region Fundemenatl

            int indexOfFundemental = _cycleData.IndexOfFundamentalHarmonic;

            if (indexOfFundemental != -1)
            {
                // Set whenever the spectrum has a fundamental position, even if its magnitude is
                // 0.
                _isFundamentalHarmonicExist = true;
                double realFundemental = realArr[indexOfFundemental];
                double realPowerFundemental = realFundemental * realFundemental;

                double imageFundemental = imageArr[indexOfFundemental];
                imageFundemental = imageFundemental * imageFundemental;

                sumSquareFundemental = realPowerFundemental + imageFundemental;

                // Fundamental magnitude, the divisor of every per-harmonic percentage in both
                // loops below.
                sumSquareFundementalSqrt = Math.Sqrt(sumSquareFundemental);
                if (doHRMS && !_isHRMSValid)
                {
                    _HRMSValue[indexOfFundemental] = sumSquareFundementalSqrt;
                }
            }
            #endregion

            // The loops below start here, so the DC and fundamental entries are never counted in
            // the non-fundamental sums.
            int firstHarmonicBigerThenFundementl = _cycleData.IndexOfFirstHarmonicGreaterThanFundamental;

            // The K-factor branch performs the same accumulation as the plain branch below. In
            // addition it collects h²-weighted energy for harmonics up to order 25.
            if (doKFactor && !_isKFactorValid)
            {
                // With K-factor requested, this inner test decides whether the loop also writes
                // per-harmonic values. Its else branch gathers only the sums.
                if ((doHRMS && !_isHRMSValid) || (doHRMSPercentage && !_isHRMSPercentageValid))
                {
                    if (firstHarmonicBigerThenFundementl != -1)
                    {
                        for (int i = firstHarmonicBigerThenFundementl; i < _harmonicsIndex.Length; i++)
                        {

                            allSumSquare = realArr[i];
                            allSumSquare = allSumSquare * allSumSquare;

                            double imagePart = imageArr[i];
                            imagePart = imagePart * imagePart;
                            allSumSquare += imagePart;

                            // Zero-energy entries add nothing to any sum. They still receive HRMS
                            // 0 and percentage 0 below.
                            if (allSumSquare != 0)
                            {
                                // The order from the index table decides both the K-factor weight
                                // and the order-25 limit.
                                int harmonicIndex = _harmonicsIndex[i];

                                if (harmonicIndex <= MAX_HARMONIC_FOR_K_FACTOR)
                                {
                                    // Example: the 3rd harmonic with squared magnitude 4 adds 9·4
                                    // = 36 here and 4 to the unweighted sum.
                                    sumSquareOthers += harmonicIndex * harmonicIndex * allSumSquare;
                                    squareSumOthers += allSumSquare;
                                }

                                // Non-fundamental energy for RMS/THD includes harmonics above
                                // order 25. Only the K-factor sums are limited to 25.
                                if (doRMS | doTHD)
                                {
                                    // If neither RMS nor THD is requested, this sum stays 0, but
                                    // then the RMS and THD blocks that read it do not run either.
                                    sumRealColector += allSumSquare;
                                }
                            }

                            double sumSquareOfOtherSqrt = Math.Sqrt(allSumSquare);
                            // Written without rechecking _isHRMSValid. The outer test can pass
                            // because only the percentage array is missing, and then the existing
                            // HRMS array receives the same values again.
                            if (doHRMS)
                            {
                                _HRMSValue[i] = sumSquareOfOtherSqrt;
                            }

                            if (doHRMSPercentage)
                            {
                                // With a zero fundamental, percentages follow the THD rule: 0 for
                                // an empty entry and 1000 for any content.
                                if (sumSquareFundementalSqrt != 0)
                                {
                                    // Example: a harmonic magnitude of 2 against a fundamental of
                                    // 10 gives 20 %.
                                    double HRMSPercentage = (sumSquareOfOtherSqrt / sumSquareFundementalSqrt) * MAX_VALUE_ZERO_DEVIATION;

                                    // double.MinValue as the lower limit applies only the 1000
                                    // cap, so small percentages are kept rather than set to 0.
                                    this.CheckValueWithLimits(ref HRMSPercentage, double.MinValue, THD_MAX_VALUE);

                                    _HRMSPercentageValue[i] = HRMSPercentage;
                                }
                                else
                                {
                                    if (sumSquareOfOtherSqrt == 0.0)
                                    {
                                        _HRMSPercentageValue[i] = 0;
                                    }
                                    else
                                    {
                                        _HRMSPercentageValue[i] = THD_MAX_VALUE;
                                    }
                                }
                            }
                        }
                    }

                    // Marked only when requested, since an array that was not requested may never
                    // have been allocated.
                    if (doHRMS)
                    {
                        _isHRMSValid = true;
                    }

                    if (doHRMSPercentage)
                    {
                        _isHRMSPercentageValid = true;
                    }
                }
                else
                {
                    // Per-harmonic values are either not requested or already valid, so only the
                    // three sums are gathered.
                    if (firstHarmonicBigerThenFundementl != -1)
                    {
                        for (int i = firstHarmonicBigerThenFundementl; i < _harmonicsIndex.Length; i++)
                        {

                            allSumSquare = realArr[i];
                            allSumSquare = allSumSquare * allSumSquare;

                            double imagePart = imageArr[i];
                            imagePart = imagePart * imagePart;
                            allSumSquare += imagePart;

                            if (allSumSquare != 0)
                            {
                                int harmonicIndex = _harmonicsIndex[i];

                                if (harmonicIndex <= MAX_HARMONIC_FOR_K_FACTOR)
                                {
                                    sumSquareOthers += harmonicIndex * harmonicIndex * allSumSquare;
                                    squareSumOthers += allSumSquare;
                                }

                                if (doRMS | doTHD)
                                {
                                    sumRealColector += allSumSquare;
                                }

                            }
                        }
                    }
                }

                // K = (Σ h²·|Xh|² + |X1|²) / (Σ |Xh|² + |X1|²). Example: fundamental² = 100 and
                // h3² = 4 give (100 + 36) / (100 + 4) ≈ 1.31.
                if (sumSquareOthers + sumSquareFundemental == 0)
                {
                    _KFactorValue = 0;
                }
                else
                {
                    // With no fundamental, K is the energy-weighted mean of h²: a lone 3rd
                    // harmonic with energy 4 gives 36 / 4 = 9. With no fundamental and content
                    // only above order 25, the zero branch above applies and K reads 0.
                    _KFactorValue = (sumSquareOthers + sumSquareFundemental) / (squareSumOthers + sumSquareFundemental);

                    // NaN is replaced by 1000. Any other result, including an infinite one, is
                    // capped at 1000 by the call below.
                    if (double.IsNaN(_KFactorValue))
                    {
                        _KFactorValue = THD_MAX_VALUE;
                    }
                    else
                    {
                        this.CheckValueWithLimits(ref _KFactorValue, double.MinValue, THD_MAX_VALUE);
                    }
                }
                // Marked valid in every case, including the zero result.
                _isKFactorValid = true;
            }
            else
            {
                // HRMS and percentage values are computed here only when the K-factor is not
                // requested. The K-factor branch above fills them otherwise.
                if ((doRMS && !this._isRMSValid) || (doTHD && !this._isTHDValid)
                                               || (doHRMS && !_isHRMSValid) || (doHRMSPercentage && !_isHRMSPercentageValid))
                {
                    // -1 means no entry above the fundamental. The sums then stay 0, so RMS
                    // reduces to the fundamental and THD to 0.
                    if (firstHarmonicBigerThenFundementl != -1)
                    {
                        for (int i = firstHarmonicBigerThenFundementl; i < _harmonicsIndex.Length; i++)
                        {

                            double realPart = realArr[i];
                            double realPowerPart = realPart * realPart;

                            double imagePart = imageArr[i];
                            imagePart = imagePart * imagePart;

                            powerVal = realPowerPart + imagePart;
                            // Every entry above the fundamental is added, including harmonics
                            // above order 25 and zero entries. This gives the same total as the
                            // K-factor branch.
                            sumRealColector += powerVal;
                            double sumSquareOfOtherSqrt = Math.Sqrt(powerVal);
                            if (doHRMS)
                            {
                                _HRMSValue[i] = sumSquareOfOtherSqrt;
                            }

                            if (doHRMSPercentage)
                            {
                                if (sumSquareFundementalSqrt != 0)
                                {
                                    // Example: a magnitude of 150 against a fundamental magnitude
                                    // of 10 gives 1500 %, which the call below caps to 1000.
                                    double HRMSPercentage = (sumSquareOfOtherSqrt / sumSquareFundementalSqrt) * MAX_VALUE_ZERO_DEVIATION;

                                    this.CheckValueWithLimits(ref HRMSPercentage, double.MinValue, THD_MAX_VALUE);

                                    _HRMSPercentageValue[i] = HRMSPercentage;
                                }
                                else
                                {
                                    if (sumSquareOfOtherSqrt == 0.0)
                                    {
                                        _HRMSPercentageValue[i] = 0;
                                    }
                                    else
                                    {
                                        _HRMSPercentageValue[i] = THD_MAX_VALUE;
                                    }
                                }
                            }
                        }
                    }

                    if (doHRMS)
                    {
                        _isHRMSValid = true;
                    }

                    if (doHRMSPercentage)
                    {
                        _isHRMSPercentageValid = true;
                    }
                }
            }

            if (doRMS && !this._isRMSValid)
            {
                // The RMS here is the root of the summed squared components, fundamental plus
                // others, without DC. Example: fundamental 10 and others with energy 1 give √101 ≈
                // 10.05. A DC of 2 makes the value with DC √(101 + 4) ≈ 10.25.
                this._RMSValue = Math.Sqrt(sumRealColector + sumSquareFundemental);
                // _RMSValue still holds the DC-free value here. Squaring it back and adding the DC
                // square gives the DC-inclusive RMS.
                _RMSValueWithDC = Math.Sqrt(_RMSValue*_RMSValue + dcValue * dcValue);

                if (includeDcInRMS)
                {
                    _RMSValue = _RMSValueWithDC;
                }
                // Neither this value nor the next includes DC, whatever includeDcInRMS says.
                _RMSNonFundamental = Math.Sqrt(sumRealColector);
                _RMSFundamentalValue = Math.Sqrt(sumSquareFundemental);
                // From now on, all RMS fields stay as they are for this instance.
                this._isRMSValid = true;
            }

            // THD and RMS share sumRealColector from the same loop, so requesting both costs one
            // pass.
            if (doTHD && !this._isTHDValid)
            {
                if (sumSquareFundemental != 0)
                {
                    // Example: fundamental energy 100 and other energy 1 give 100·√0.01 = 10 %.
                    this._THDValue = MAX_VALUE_ZERO_DEVIATION * Math.Sqrt(sumRealColector / sumSquareFundemental);
                    this.CheckValueWithLimits(ref _THDValue, THD_MIN_VALUE_TRESHOLD, THD_MAX_VALUE);
                }
                else
                {
                    // With no fundamental, THD is 0 when there is no other content either, and
                    // otherwise the 1000 ceiling.
                    if (sumRealColector == 0.0)
                    {
                        this._THDValue = 0;
                    }
                    else
                    {
                        this._THDValue = THD_MAX_VALUE;
                    }
                }
                this._isTHDValid = true;
            }
        }

        /// <summary>
        /// The waveform is rebuilt when it has not been computed yet, or when an explicit sample
        /// count differs from the cached length. -1 means "keep the cached length".
        /// </summary>
        public unsafe void CalculateWaveform(bool doWaveform, int numberOfSamples = -1)
        {
            // Nothing is touched when the waveform is not requested.
            if (!doWaveform)
            {
                return;
            }

            // A rebuild is attempted when the waveform was never finished, or when an explicit
            // sample count differs from the cached length. The length is read only when the
            // finished flag is set, and that flag is set only after a waveform array exists.
            if ((!_isWaveFormCalculationFinished) || (_isWaveFormCalculationFinished && numberOfSamples != -1 && (numberOfSamples != _currentCycleWaveform.Length)))
            {
                lock (_waveFormClaculationLock)
                {
                    if ((!_isWaveFormCalculationFinished) || (_isWaveFormCalculationFinished && numberOfSamples != -1 && (numberOfSamples != _currentCycleWaveform.Length)))
                    {
                        double[] realArr = _cycleData.Real;
                        double[] imageArr = _cycleData.Image;

                        // For frequencies other than 400 Hz, the measurement order table decides
                        // the buffer slots.
                        int[] harmonicsToWorkWith = _cycleData.HarmonicIndex;
                        // At 400 Hz, harmonics are placed into the inverse-transform buffer by
                        // HarmonicIndexForWaveform instead of the measurement index.
                        if (_cycleData.FreqNomianl == BaseFrequencyEnum.Base400Ferq)
                        {
                            harmonicsToWorkWith = (_cycleData as SignalCycleData400Hz).HarmonicIndexForWaveform;
                        }
                        int indexOfDc = _cycleData.IndexOfDC;
                        // Position where components other than DC begin. With -1 the buffer
                        // receives no harmonics, and the waveform is a flat line at the DC level.
                        int firstHarmonicGreaterThanDC = _cycleData.IndexOfFirstHarmonicGraterThanDC;

                        int samples;

                        // An explicit count is used as given. A parameter count is clamped, so 32
                        // becomes 64 and 20000 becomes 16384.
                        if (numberOfSamples != -1)
                        {
                            samples = numberOfSamples;
                        }
                        else
                        {
                            if (_params == null || _params.NumberOfSamplesInWaveform == -1)
                            {
                                samples = DEFULT_NUMBER_OF_SAMPLES_FOR_WAVE;
                            }
                            else
                            {
                                samples = _params.NumberOfSamplesInWaveform;

                                if (samples < MINIMUM_NUMBER_OF_SAMPLES_FOR_WAVE)
                                {
                                    samples = MINIMUM_NUMBER_OF_SAMPLES_FOR_WAVE;
                                }

                                if (samples > MAXIMUM_NUMBER_OF_SAMPLES_FOR_WAVE)
                                {
                                    samples = MAXIMUM_NUMBER_OF_SAMPLES_FOR_WAVE;
                                }
                            }
                        }

                        // With no harmonics, the result is an all-zero waveform with zero peaks.
                        // The method returns before the finished flag is set.
                        if (harmonicsToWorkWith.Length == 0)
                        {
                            this._maxPeak = 0;
                            this._minPeak = 0;
                            // A fresh zero array is allocated on each such call, since neither
                            // validity flag is set on this path.
                            _currentCycleWaveform = new float[samples];
                            return;
                        }
                        #region doWaveform
                        // Checked again because the outer test can pass through an unset finished
                        // flag while a waveform from InitCycleWaveform is already valid. In that
                        // case nothing is rebuilt.
                        if (doWaveform && (!_isWaveformValid || (numberOfSamples != -1 && _currentCycleWaveform.Length != numberOfSamples)))
                        {
                            // The two transform paths use different buffer layouts and scales, and
                            // each must stay matched to its own transform. Here harmonic h goes to
                            // slots 2h-1 (real) and 2h (imaginary), then the result is scaled by
                            // √2/2. The other path uses slots 2h and 2h+1 with a negated imaginary
                            // part, and scales by √2·N/2.
                            if (Common.GlobalConfigurations.FENROBEXGlobalConfigurations.Instance.UseIntelMKL)
                            {
                                // DC is kept out of the frequency buffer. It is divided by √2 and
                                // added to each output sample after the transform.
                                float dcValue = 0;


                                if (indexOfDc != -1)
                                {
                                    dcValue = (float)realArr[indexOfDc];
                                    dcValue /= SQRT_2_FLOAT;
                                }

                                // The buffer lives on the stack, so the sample count limits stack
                                // use. At most 16384 floats come from the clamped parameters, but
                                // an explicit numberOfSamples is used as given.
                                float* allSamplesInCycle = stackalloc float[samples];


                                // Orders at or above half the sample count get no slot. With 1024
                                // samples, order 511 is the highest one placed.
                                int halfSampleInCycle = samples / 2;

                                if (firstHarmonicGreaterThanDC != -1)
                                {
                                    // When the highest harmonic is below half the sample count,
                                    // every harmonic fits, and the per-entry bound check only
                                    // guards the upper slot. Otherwise the sorted harmonics are
                                    // walked until one exceeds half the sample count.
                                    if (halfSampleInCycle > harmonicsToWorkWith[harmonicsToWorkWith.Length - 1])
                                    {
                                        for (int i = firstHarmonicGreaterThanDC; i < harmonicsToWorkWith.Length; i++)
                                        {
                                            // Only 2h-1 is checked against the buffer length,
                                            // while 2h is also written. The slot 2h reaches
                                            // samples exactly when 2h-1 is the last slot.
                                            if ((harmonicsToWorkWith[i] * 2 - 1) < samples)
                                            {
                                                allSamplesInCycle[(harmonicsToWorkWith[i] * 2 - 1)] = (float)realArr[i];
                                                allSamplesInCycle[(harmonicsToWorkWith[i] * 2)] = (float)imageArr[i];
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // The walk relies on the order table being ascending and
                                        // stops at the first order above half the sample count.
                                        // Example: 64 samples and orders 1, 3, …, 39 place orders
                                        // up to 31 and stop at 33.
                                        int i = firstHarmonicGreaterThanDC;
                                        do
                                        {
                                            if ((harmonicsToWorkWith[i] * 2) >= samples)
                                            {
                                                i += 1;
                                            }
                                            else
                                            {
                                                allSamplesInCycle[(harmonicsToWorkWith[i] * 2 - 1)] = (float)realArr[i];
                                                allSamplesInCycle[(harmonicsToWorkWith[i] * 2)] = (float)imageArr[i];
                                                i += 1;
                                            }
                                        }
                                        while (!(i >= harmonicsToWorkWith.Length || harmonicsToWorkWith[i] > halfSampleInCycle));
                                    }
                                }
                                // Starting at the opposite extremes lets the first sample set both
                                // peaks.
                                _maxPeak = double.MinValue;
                                _minPeak = double.MaxValue;

                                // The samples are read through the pointer that IFFT returns and
                                // copied into a managed array, because stackalloc memory ends with
                                // this method.
                                allSamplesInCycle = IntelFFT.Instance.IFFT(allSamplesInCycle, samples);
                                // √2/2 ≈ 0.7071, so a transform output of 10 becomes about 7.07
                                // before the DC level is added.
                                float rrr = (float)((SQRT_2_FLOAT) / 2.0);
                                _currentCycleWaveform = new float[samples];
                                for (int i = 0; i < samples; i++)
                                {
                                    float val = allSamplesInCycle[i] * rrr + dcValue;
                                    _currentCycleWaveform[i] = val;
                                    if (val > _maxPeak)
                                    {
                                        this._maxPeak = val;
                                    }

                                    if (val < _minPeak)
                                    {
                                        this._minPeak = val;
                                    }
                                }

                                // Only this path sets _isPeakValid here. After the other path,
                                // CalculatePeak finds the stored waveform and marks the flag.
                                _isPeakValid = true;
                                _isWaveformValid = true;
                            }
                            else
                            {
                                // In this path harmonic h occupies slots 2h (real) and 2h+1
                                // (negated imaginary).
                                float[] allSamplesInCycle = new float[samples];

                                int halfSampleInCycle = samples / 2;

                                // DC handling matches the MKL path: divided by √2 and added after
                                // the transform.
                                float dcValue = 0;


                                if (indexOfDc != -1)
                                {
                                    dcValue = (float)realArr[indexOfDc];
                                    dcValue /= SQRT_2_FLOAT;
                                }

                                if (firstHarmonicGreaterThanDC != -1)
                                {
                                    if (halfSampleInCycle > harmonicsToWorkWith[harmonicsToWorkWith.Length - 1])
                                    {
                                        for (int i = firstHarmonicGreaterThanDC; i < harmonicsToWorkWith.Length; i++)
                                        {
                                            if (harmonicsToWorkWith[i] * 2 < allSamplesInCycle.Length)
                                            {

                                                allSamplesInCycle[(harmonicsToWorkWith[i] * 2)] = (float)realArr[i];
                                                allSamplesInCycle[(harmonicsToWorkWith[i] * 2 + 1)] = -(float)imageArr[i];
                                            }
                                        }
                                    }
                                    else
                                    {
                                        int i = firstHarmonicGreaterThanDC;
                                        do
                                        {
                                            if ((harmonicsToWorkWith[i]) * 2 >= allSamplesInCycle.Length)
                                            {
                                                i += 1;
                                            }
                                            else
                                            {
                                                allSamplesInCycle[(harmonicsToWorkWith[i] * 2)] = (float)realArr[i];
                                                allSamplesInCycle[(harmonicsToWorkWith[i] * 2 + 1)] = -(float)imageArr[i];
                                                i += 1;
                                            }
                                        }
                                        while (!(i >= harmonicsToWorkWith.Length || harmonicsToWorkWith[i] > halfSampleInCycle));
                                    }
                                }


                                fixed (float* lpData = allSamplesInCycle)
                                {

                                    // IFFTReal transforms the pinned array in place. fixed keeps
                                    // the garbage collector from moving it during the native call.
                                    uFourierWrapper.IFFTReal(lpData, allSamplesInCycle.Length);
                                }

                                // Example: with 1024 samples the inverse output is multiplied by
                                // √2·512 ≈ 724.1.
                                float rrrr = (float)((SQRT_2_DOUBLE) * (allSamplesInCycle.Length / 2.0));
                                _maxPeak = double.MinValue;
                                _minPeak = double.MaxValue;

                                for (int i = 0; i < allSamplesInCycle.Length; i++)
                                {
                                    // Example: a transform output of 0.01 with 1024 samples
                                    // becomes about 7.24 before DC is added.
                                    allSamplesInCycle[i] = (float)(allSamplesInCycle[i] * rrrr);

                                    // DC is added after scaling, so it shifts the waveform without
                                    // being multiplied by the transform scale.
                                    allSamplesInCycle[i] += dcValue;
                                    float val = allSamplesInCycle[i];
                                    // The peaks are reset before this loop, so values from
                                    // earlier runs do not carry over.
                                    if (val > _maxPeak)
                                    {
                                        this._maxPeak = val;
                                    }

                                    if (val < _minPeak)
                                    {
                                        this._minPeak = val;
                                    }
                                }
                                // The transform buffer itself becomes the cached waveform, with no
                                // copy.
                                _currentCycleWaveform = allSamplesInCycle;
                                _isWaveformValid = true;
                            }
                        }
                        #endregion

                        // Set even when the rebuild above was skipped, so the next call with -1
                        // returns at the outer test.
                        _isWaveFormCalculationFinished = true;
                    }
                }
            }
        }


        /// <summary>
        /// Same reconstruction as CalculateWaveform, but into the flicker buffer with its own
        /// flags. The non-MKL path also updates the main peaks from the flicker samples. The MKL
        /// path does not.
        /// </summary>
        public unsafe void CalculateWaveformForFlicker(bool doFlicker, int numberOfSamples = -1)
        {
            if (!doFlicker)
            {
                return;
            }

            // Unlike the main waveform, the inner rebuild test only checks whether the flicker
            // buffer is valid. Once it is, a call with another explicit count enters the lock but
            // keeps the existing buffer.
            if ((!_isWaveFormFlickerCalculationFinished) || (_isWaveFormFlickerCalculationFinished && numberOfSamples != -1 && (numberOfSamples != _currentCycleWaveformFlicker.Length)))
            {
                lock (_waveFormClaculationLock)
                {
                    if ((!_isWaveFormFlickerCalculationFinished) || (_isWaveFormFlickerCalculationFinished && numberOfSamples != -1 && (numberOfSamples != _currentCycleWaveformFlicker.Length)))
                    {
                        double[] realArr = _cycleData.Real;
                        double[] imageArr = _cycleData.Image;

                        int[] harmonicsToWorkWith = _cycleData.HarmonicIndex;
                        if (_cycleData.FreqNomianl == BaseFrequencyEnum.Base400Ferq)
                        {
                            harmonicsToWorkWith = (_cycleData as SignalCycleData400Hz).HarmonicIndexForWaveform;
                        }
                        int indexOfDc = _cycleData.IndexOfDC;
                        int firstHarmonicGreaterThanDC = _cycleData.IndexOfFirstHarmonicGraterThanDC;

                        int samples;

                        // Calculate passes NumberOfSamplesInWaveformForFlicker here. -1 falls back
                        // to the main waveform parameter count and its clamp.
                        if (numberOfSamples != -1)
                        {
                            samples = numberOfSamples;
                        }
                        else
                        {
                            if (_params == null || _params.NumberOfSamplesInWaveform == -1)
                            {
                                samples = DEFULT_NUMBER_OF_SAMPLES_FOR_WAVE;
                            }
                            else
                            {
                                samples = _params.NumberOfSamplesInWaveform;

                                if (samples < MINIMUM_NUMBER_OF_SAMPLES_FOR_WAVE)
                                {
                                    samples = MINIMUM_NUMBER_OF_SAMPLES_FOR_WAVE;
                                }

                                if (samples > MAXIMUM_NUMBER_OF_SAMPLES_FOR_WAVE)
                                {
                                    samples = MAXIMUM_NUMBER_OF_SAMPLES_FOR_WAVE;
                                }
                            }
                        }

                        // The zero-harmonic case resets the main peaks even though only the
                        // flicker buffer is produced.
                        if (harmonicsToWorkWith.Length == 0)
                        {
                            this._maxPeak = 0;
                            this._minPeak = 0;
                            // The flicker flags stay unset on this path, so a later call tries
                            // again.
                            _currentCycleWaveformFlicker = new float[samples];
                            return;
                        }

                        #region doWaveform
                        if (doFlicker && !_isWaveformFlickerValid)
                        {
                            if (Common.GlobalConfigurations.FENROBEXGlobalConfigurations.Instance.UseIntelMKL)
                            {
                                float dcValue = 0;

                                if (indexOfDc != -1)
                                {
                                    dcValue = (float)realArr[indexOfDc];
                                    dcValue /= SQRT_2_FLOAT;
                                }

                                float* allSamplesInCycle = stackalloc float[samples];


                                int halfSampleInCycle = samples / 2;

                                if (firstHarmonicGreaterThanDC != -1)
                                {
                                    if (halfSampleInCycle > harmonicsToWorkWith[harmonicsToWorkWith.Length - 1])
                                    {
                                        for (int i = firstHarmonicGreaterThanDC; i < harmonicsToWorkWith.Length; i++)
                                        {
                                            if ((harmonicsToWorkWith[i] * 2 - 1) < samples)
                                            {
                                                allSamplesInCycle[(harmonicsToWorkWith[i] * 2 - 1)] = (float)realArr[i];
                                                allSamplesInCycle[(harmonicsToWorkWith[i] * 2)] = (float)imageArr[i];
                                            }
                                        }
                                    }
                                    else
                                    {
                                        int i = firstHarmonicGreaterThanDC;
                                        do
                                        {
                                            if ((harmonicsToWorkWith[i] * 2) >= samples)
                                            {
                                                i += 1;
                                            }
                                            else
                                            {
                                                allSamplesInCycle[(harmonicsToWorkWith[i] * 2 - 1)] = (float)realArr[i];
                                                allSamplesInCycle[(harmonicsToWorkWith[i] * 2)] = (float)imageArr[i];
                                                i += 1;
                                            }
                                        }
                                        while (!(i >= harmonicsToWorkWith.Length || harmonicsToWorkWith[i] > halfSampleInCycle));
                                    }
                                }

                                // This path writes only the flicker buffer, and the main peaks
                                // keep the values they had.
                                allSamplesInCycle = IntelFFT.Instance.IFFT(allSamplesInCycle, samples);
                                float rrr = (float)((SQRT_2_FLOAT) / 2.0);
                                _currentCycleWaveformFlicker = new float[samples];
                                for (int i = 0; i < samples; i++)
                                {
                                    float val = allSamplesInCycle[i] * rrr + dcValue;
                                    _currentCycleWaveformFlicker[i] = val;
                                }
                                // Marked valid so the next call skips the rebuild.
                                _isWaveformFlickerValid = true;

                            }
                            else
                            {
                                float[] allSamplesInCycle = new float[samples];

                                int halfSampleInCycle = samples / 2;

                                float dcValue = 0;

                                if (indexOfDc != -1)
                                {
                                    dcValue = (float)realArr[indexOfDc];
                                    dcValue /= SQRT_2_FLOAT;
                                }

                                if (firstHarmonicGreaterThanDC != -1)
                                {
                                    if (halfSampleInCycle > harmonicsToWorkWith[harmonicsToWorkWith.Length - 1])
                                    {
                                        for (int i = firstHarmonicGreaterThanDC; i < harmonicsToWorkWith.Length; i++)
                                        {
                                            if (harmonicsToWorkWith[i] * 2 < allSamplesInCycle.Length)
                                            {

                                                allSamplesInCycle[(harmonicsToWorkWith[i] * 2)] = (float)realArr[i];
                                                allSamplesInCycle[(harmonicsToWorkWith[i] * 2 + 1)] = -(float)imageArr[i];
                                            }
                                        }
                                    }
                                    else
                                    {
                                        int i = firstHarmonicGreaterThanDC;
                                        do
                                        {
                                            if ((harmonicsToWorkWith[i]) * 2 >= allSamplesInCycle.Length)
                                            {
                                                i += 1;
                                            }
                                            else
                                            {
                                                allSamplesInCycle[(harmonicsToWorkWith[i] * 2)] = (float)realArr[i];
                                                allSamplesInCycle[(harmonicsToWorkWith[i] * 2 + 1)] = -(float)imageArr[i];
                                                i += 1;
                                            }
                                        }
                                        while (!(i >= harmonicsToWorkWith.Length || harmonicsToWorkWith[i] > halfSampleInCycle));
                                    }
                                }


                                fixed (float* lpData = allSamplesInCycle)
                                {

                                    uFourierWrapper.IFFTReal(lpData, allSamplesInCycle.Length);
                                }

                                // Same √2·N/2 scale as the main waveform, so both buffers have
                                // equal amplitude for equal sample counts.
                                float rrrr = (float)((SQRT_2_DOUBLE) * (allSamplesInCycle.Length / 2.0));


                                for (int i = 0; i < allSamplesInCycle.Length; i++)
                                {
                                    allSamplesInCycle[i] = (float)(allSamplesInCycle[i] * rrrr);

                                    allSamplesInCycle[i] += dcValue;
                                    float val = allSamplesInCycle[i];
                                    if (val > _maxPeak)
                                    {
                                        this._maxPeak = val;
                                    }

                                    if (val < _minPeak)
                                    {
                                        this._minPeak = val;
                                    }
                                }
                                // The transform buffer is kept as the flicker waveform without a
                                // copy.
                                _currentCycleWaveformFlicker = allSamplesInCycle;
                                _isWaveformFlickerValid = true;
                            }
                        }
                        #endregion

                        // Set after both paths, so later requests with -1 return at the outer
                        // test.
                        _isWaveFormFlickerCalculationFinished = true;
                    }//sync block
                }
            }
        }

        /// <summary>
        /// also calculate dc
        /// </summary>
        /// <param name="waveformArray"></param>
        /// <param name="numberOfSamples"></param>
        public unsafe void CalculateWaveformForHalfCycleCalculations(float* waveformArray, int numberOfSamples)
        {

            // Writes into a caller-owned buffer of numberOfSamples floats and neither allocates
            // nor caches a waveform. Slots it does not write are not cleared, so whatever the
            // buffer holds there enters the transform.
            double[] realArr = _cycleData.Real;
            double[] imageArr = _cycleData.Image;

            int[] harmonicsToWorkWith = _cycleData.HarmonicIndex;
            if (_cycleData.FreqNomianl == BaseFrequencyEnum.Base400Ferq)
            {
                harmonicsToWorkWith = (_cycleData as SignalCycleData400Hz).HarmonicIndexForWaveform;
            }
            int indexOfDc = _cycleData.IndexOfDC;
            int firstHarmonicGreaterThanDC = _cycleData.IndexOfFirstHarmonicGraterThanDC;

            // With no harmonics, only the peaks are zeroed and the buffer is not transformed. The
            // peak flag at the end is still set.
            if (harmonicsToWorkWith.Length == 0)
            {
                this._maxPeak = 0;
                this._minPeak = 0;
            }
            else if (Common.GlobalConfigurations.FENROBEXGlobalConfigurations.Instance.UseIntelMKL)
            {
                // The sample count is used as given, with no clamp.
                int halfSampleInCycle = numberOfSamples / 2;

                float dcValue = 0;

                if (indexOfDc != -1)
                {
                    dcValue = (float)realArr[indexOfDc];
                    dcValue /= SQRT_2_FLOAT;
                }

                if (firstHarmonicGreaterThanDC != -1)
                {
                    if (halfSampleInCycle > harmonicsToWorkWith[harmonicsToWorkWith.Length - 1])
                    {
                        for (int i = firstHarmonicGreaterThanDC; i < harmonicsToWorkWith.Length; i++)
                        {
                            if ((harmonicsToWorkWith[i] * 2 - 1) < numberOfSamples)
                            {
                                waveformArray[(harmonicsToWorkWith[i] * 2 - 1)] = (float)realArr[i];
                                waveformArray[(harmonicsToWorkWith[i] * 2)] = (float)imageArr[i];
                            }
                        }
                    }
                    else
                    {
                        int i = firstHarmonicGreaterThanDC;
                        do
                        {
                            if ((harmonicsToWorkWith[i] * 2) >= numberOfSamples)
                            {
                                i += 1;
                            }
                            else
                            {
                                waveformArray[(harmonicsToWorkWith[i] * 2 - 1)] = (float)realArr[i];
                                waveformArray[(harmonicsToWorkWith[i] * 2)] = (float)imageArr[i];
                                i += 1;
                            }
                        }
                        while (!(i >= harmonicsToWorkWith.Length || harmonicsToWorkWith[i] > halfSampleInCycle));
                    }
                }

                // In this path the IFFT result pointer replaces the local pointer. The scaled
                // samples are written through that returned pointer.
                waveformArray = IntelFFT.Instance.IFFT(waveformArray, numberOfSamples);
                float rrr = (float)((SQRT_2_FLOAT) / 2.0);
                _maxPeak = double.MinValue;
                _minPeak = double.MaxValue;

                for (int i = 0; i < numberOfSamples; i++)
                {
                    float val = ((float)waveformArray[i] * rrr + dcValue);
                    waveformArray[i] = val;
                    if (val > _maxPeak)
                    {
                        this._maxPeak = val;
                    }

                    if (val < _minPeak)
                    {
                        this._minPeak = val;
                    }
                }
            }
            else
            {
                int halfSampleInCycle = numberOfSamples / 2;

                float dcValue = 0;

                if (indexOfDc != -1)
                {
                    dcValue = (float)realArr[indexOfDc];
                    dcValue /= SQRT_2_FLOAT;
                }

                if (firstHarmonicGreaterThanDC != -1)
                {
                    if (halfSampleInCycle > harmonicsToWorkWith[harmonicsToWorkWith.Length - 1])
                    {
                        for (int i = firstHarmonicGreaterThanDC; i < harmonicsToWorkWith.Length; i++)
                        {
                            if (harmonicsToWorkWith[i] * 2 < numberOfSamples)
                            {

                                waveformArray[(harmonicsToWorkWith[i] * 2)] = (float)realArr[i];
                                waveformArray[(harmonicsToWorkWith[i] * 2) + 1] = -(float)imageArr[i];
                            }
                        }
                    }
                    else
                    {
                        int i = firstHarmonicGreaterThanDC;
                        do
                        {
                            if ((harmonicsToWorkWith[i]) * 2 >= numberOfSamples)
                            {
                                i += 1;
                            }
                            else
                            {
                                waveformArray[(harmonicsToWorkWith[i] * 2)] = (float)realArr[i];
                                waveformArray[(harmonicsToWorkWith[i] * 2) + 1] = -(float)imageArr[i];
                                i += 1;
                            }
                        }
                        while (!(i >= harmonicsToWorkWith.Length || harmonicsToWorkWith[i] > halfSampleInCycle));
                    }
                }


                // The caller's buffer is already a pointer, so it is transformed in place without
                // pinning.
                uFourierWrapper.IFFTReal(waveformArray, numberOfSamples);

                float rrrr = (float)((SQRT_2_DOUBLE) * (numberOfSamples / 2.0));
                _maxPeak = double.MinValue;
                _minPeak = double.MaxValue;

                for (int i = 0; i < numberOfSamples; i++)
                {
                    waveformArray[i] *= rrrr;

                    waveformArray[i] += dcValue;

                    float val = waveformArray[i];

                    if (val > _maxPeak)
                    {
                        this._maxPeak = val;
                    }

                    if (val < _minPeak)
                    {
                        this._minPeak = val;
                    }
                }
            }
            // Set on all three paths. The waveform flag is not touched, because the samples live
            // only in the caller's buffer.
            this._isPeakValid = true;
        }

        /// <summary>
        /// When a waveform already exists, its peaks were set together with it, so the flag is only
        /// marked. Otherwise a buffer sized from the highest harmonic is reconstructed. It is
        /// stored only when harmonic peaks are requested, because that step needs the full
        /// waveform.
        /// </summary>
        public unsafe void CalculatePeak(bool doPeak, int numberOfSamples = -1)
        {
            if (!doPeak)
            {
                return;
            }

            #region doPeak
            // Every path through here ends by setting _isPeakValid, except the zero-harmonic
            // return.
            if (doPeak && !_isPeakValid)
            {
                if (_currentCycleWaveform == null)
                {
                    // With no waveform, the peaks need their own reconstruction, sized from the
                    // highest harmonic rather than from the sample parameters.
                    double[] realArr = _cycleData.Real;
                    double[] imageArr = _cycleData.Image;

                    int[] harmonicsToWorkWith = _cycleData.HarmonicIndex;
                    if (_cycleData.FreqNomianl == BaseFrequencyEnum.Base400Ferq)
                    {
                        harmonicsToWorkWith = (_cycleData as SignalCycleData400Hz).HarmonicIndexForWaveform;
                    }
                    int indexOfDc = _cycleData.IndexOfDC;
                    int firstHarmonicGreaterThanDC = _cycleData.IndexOfFirstHarmonicGraterThanDC;

                    // This count is used only for the placeholder array of the zero-harmonic case.
                    // The reconstruction below uses tableSize.
                    int samples;

                    if (numberOfSamples != -1)
                    {
                        samples = numberOfSamples;
                    }
                    else
                    {
                        if (_params == null || _params.NumberOfSamplesInWaveform == -1)
                        {
                            samples = DEFULT_NUMBER_OF_SAMPLES_FOR_WAVE;
                        }
                        else
                        {
                            samples = _params.NumberOfSamplesInWaveform;

                            if (samples < MINIMUM_NUMBER_OF_SAMPLES_FOR_WAVE)
                            {
                                samples = MINIMUM_NUMBER_OF_SAMPLES_FOR_WAVE;
                            }

                            if (samples > MAXIMUM_NUMBER_OF_SAMPLES_FOR_WAVE)
                            {
                                samples = MAXIMUM_NUMBER_OF_SAMPLES_FOR_WAVE;
                            }
                        }
                    }

                    if (harmonicsToWorkWith.Length == 0)
                    {
                        this._maxPeak = 0;
                        this._minPeak = 0;
                        _currentCycleWaveform = new float[samples];
                        return;
                    }
                    if (Common.GlobalConfigurations.FENROBEXGlobalConfigurations.Instance.UseIntelMKL)
                    {
                        // The highest order sets the table size. Example: order 25 is not a power
                        // of two and is below 32, so it becomes 32 and tableSize is 2·32 = 64.
                        // Order 16 becomes 17, then 32, and also gives 64.
                        int maxIndex = harmonicsToWorkWith[harmonicsToWorkWith.Length - 1];

                        // A highest harmonic that is itself a power of two is bumped up by one.
                        // The table size is never below the value derived from 32.
                        if (FourierUtils.IsPowerOf2(maxIndex))
                        {
                            maxIndex++;
                        }

                        if (maxIndex < 32)
                        {
                            maxIndex = 32;
                        }

                        int tableSize = (int)Math.Pow(2, FourierUtils.Log2(maxIndex));

                        tableSize = tableSize * 2;

                        // tableSize floats on the stack, so stack use grows with the highest
                        // harmonic order.
                        float* data = stackalloc float[tableSize];

                        int BufferSizeHalf = tableSize - 1;

                        float dcValue = 0;

                        if (indexOfDc != -1)
                        {
                            dcValue = (float)realArr[indexOfDc];
                            dcValue /= SQRT_2_FLOAT;
                        }

                        if (firstHarmonicGreaterThanDC != -1)
                        {
                            if (BufferSizeHalf > harmonicsToWorkWith[harmonicsToWorkWith.Length - 1])
                            {
                                for (int i = firstHarmonicGreaterThanDC; i < harmonicsToWorkWith.Length; i++)
                                {
                                    data[(harmonicsToWorkWith[i] * 2 - 1)] = (float)realArr[i];
                                    data[(harmonicsToWorkWith[i] * 2)] = (float)imageArr[i];
                                }
                            }
                            else
                            {
                                int i = firstHarmonicGreaterThanDC;
                                do
                                {
                                    data[(harmonicsToWorkWith[i])] = (float)realArr[i];
                                    data[(harmonicsToWorkWith[i]) * 2] = (float)imageArr[i];
                                    i += 1;
                                }
                                while (!(harmonicsToWorkWith[i] > BufferSizeHalf));
                            }
                        }

                        // The peaks are taken from the buffer that IFFT returns.
                        data = IntelFFT.Instance.IFFT(data, tableSize);

                        _maxPeak = double.MinValue;
                        _minPeak = double.MaxValue;

                        // The scan covers all tableSize samples, independent of the configured
                        // sample count.
                        int length = tableSize;

                        // Keeping this waveform lets CalculatePeakHarmonics subtract the
                        // fundamental from it. Its length is tableSize, which may differ from the
                        // configured sample count.
                        if (_params != null && _params.DoPeakHarmonics)
                        {
                            float harmonicsRatio = (float)((SQRT_2_FLOAT) / 2.0);
                            _currentCycleWaveform = new float[tableSize];
                            for (int i = 0; i < length; i++)
                            {
                                float val = (data[i] * harmonicsRatio + dcValue);
                                _currentCycleWaveform[i] = val;
                                if (val > _maxPeak)
                                {
                                    this._maxPeak = val;
                                }

                                if (val < _minPeak)
                                {
                                    this._minPeak = val;
                                }
                            }
                        }
                        else
                        {
                            // Same scaling as the branch above, but the samples are only scanned,
                            // not kept.
                            float harmonicsRatio = (float)((SQRT_2_FLOAT) / 2.0);
                            for (int i = 0; i < length; i++)
                            {
                                float val = (data[i] * harmonicsRatio + dcValue);
                                if (val > _maxPeak)
                                {
                                    this._maxPeak = val;
                                }

                                if (val < _minPeak)
                                {
                                    this._minPeak = val;
                                }
                            }
                        }

                        _isPeakValid = true;
                    }
                    else
                    {
                        // Same table-size rule as the MKL path. Here the buffer is managed and
                        // pinned for the transform.
                        int maxIndex = harmonicsToWorkWith[harmonicsToWorkWith.Length - 1];

                        if (FourierUtils.IsPowerOf2(maxIndex))
                        {
                            maxIndex++;
                        }

                        if (maxIndex < 32)
                        {
                            maxIndex = 32;
                        }

                        int tableSize = (int)Math.Pow(2, FourierUtils.Log2(maxIndex));

                        tableSize = tableSize * 2;


                        float[] data = new float[tableSize];

                        int BufferSizeHalf = tableSize - 1;

                        float dcValue = 0;


                        // DC is divided by √2 here, but it is added only to the extremes after the
                        // search.
                        if (indexOfDc != -1)
                        {
                            dcValue = (float)realArr[indexOfDc];
                            dcValue /= SQRT_2_FLOAT;
                        }

                        if (firstHarmonicGreaterThanDC != -1)
                        {
                            if (BufferSizeHalf > harmonicsToWorkWith[harmonicsToWorkWith.Length - 1])
                            {
                                for (int i = firstHarmonicGreaterThanDC; i < harmonicsToWorkWith.Length; i++)
                                {
                                    data[(harmonicsToWorkWith[i]) * 2] = (float)realArr[i];
                                    data[((harmonicsToWorkWith[i]) * 2) + 1] = -(float)imageArr[i];
                                }
                            }
                            else
                            {
                                int i = firstHarmonicGreaterThanDC;
                                do
                                {
                                    data[(harmonicsToWorkWith[i]) * 2] = (float)realArr[i];
                                    data[((harmonicsToWorkWith[i]) * 2) + 1] = -(float)imageArr[i];

                                    i += 1;
                                }
                                while (!(harmonicsToWorkWith[i] > BufferSizeHalf));
                            }
                        }


                        fixed (float* lpData = data)
                        {

                            uFourierWrapper.IFFTReal(lpData, tableSize);
                        }

                        // Example: with tableSize 64 the scale is √2·32 ≈ 45.25.
                        float mul = (float)((SQRT_2_DOUBLE) * (tableSize / 2.0));

                        float dataMaxVal = float.MinValue;
                        float dataMinVal = float.MaxValue;
                        // Scaling and the extreme search run as two separate loops over the same
                        // buffer.
                        for (int i = 0; i < data.Length; i++)
                        {
                            data[i] *= mul;
                        }

                        for (int i = 0; i < data.Length; i++)
                        {
                            float val = data[i];
                            if (val > dataMaxVal)
                            {
                                dataMaxVal = val;
                            }

                            if (val < dataMinVal)
                            {
                                dataMinVal = val;
                            }
                        }

                        // DC is added to the extremes only after the search. Because DC shifts
                        // every sample equally, this gives the same peaks as adding it per sample.
                        _maxPeak = dataMaxVal + dcValue;
                        _minPeak = dataMinVal + dcValue;
                        _isPeakValid = true;
                    }
                }
                else
                {
                    _isPeakValid = true;
                }
            }
            #endregion
        }

        /// <summary>
        /// Reconstructs a waveform from the fundamental alone, with no DC. It is recomputed on
        /// every call with the flag set, because there is no finished check.
        /// </summary>
        public unsafe void CalculateWaveformFundamental(bool doWaveformFundamental, int numberOfSamples = -1)
        {
            if (!doWaveformFundamental)
            {
                return;
            }


            // Same sample choice as CalculateWaveform: an explicit count as given, otherwise the
            // clamped parameter or 1024.
            int samples;

            if (numberOfSamples != -1)
            {
                samples = numberOfSamples;
            }
            else
            {
                if (_params == null || _params.NumberOfSamplesInWaveform == -1)
                {
                    samples = DEFULT_NUMBER_OF_SAMPLES_FOR_WAVE;
                }
                else
                {
                    samples = _params.NumberOfSamplesInWaveform;

                    if (samples < MINIMUM_NUMBER_OF_SAMPLES_FOR_WAVE)
                    {
                        samples = MINIMUM_NUMBER_OF_SAMPLES_FOR_WAVE;
                    }

                    if (samples > MAXIMUM_NUMBER_OF_SAMPLES_FOR_WAVE)
                    {
                        samples = MAXIMUM_NUMBER_OF_SAMPLES_FOR_WAVE;
                    }
                }
            }


            int indexOfFundemntal = _cycleData.IndexOfFundamentalHarmonic;
            // With no fundamental, the result is an all-zero waveform with zero peaks, and the
            // flags stay unset.
            if (indexOfFundemntal == -1)
            {
                this._maxPeakFundamental = 0;
                this._minPeakFundamental = 0;
                this._currentCycleWaveformFundamental = new float[samples];
                return;
            }

            if (Common.GlobalConfigurations.FENROBEXGlobalConfigurations.Instance.UseIntelMKL)
            {
                float* allSamplesInCycle = stackalloc float[samples];


                // The fundamental's order selects the slot pair. Example: order 1 goes to slots 1
                // and 2 here, and to slots 2 and 3, with a negated imaginary part, in the other
                // path.
                int harmonic = _cycleData.HarmonicIndex[indexOfFundemntal];
                if (_cycleData.FreqNomianl == BaseFrequencyEnum.Base400Ferq)
                {
                    harmonic = (_cycleData as SignalCycleData400Hz).HarmonicIndexForWaveform[indexOfFundemntal];
                }

                allSamplesInCycle[(harmonic * 2 - 1)] = (float)_cycleData.Real[indexOfFundemntal];
                allSamplesInCycle[(harmonic * 2)] = (float)_cycleData.Image[indexOfFundemntal];


                // Only the fundamental's two slots are written before the transform.
                allSamplesInCycle = IntelFFT.Instance.IFFT(allSamplesInCycle, samples);
                float multipler = (float)((SQRT_2_FLOAT) / 2.0);
                this._currentCycleWaveformFundamental = new float[samples];
                _maxPeakFundamental = double.MinValue;
                _minPeakFundamental = double.MaxValue;
                for (int i = 0; i < samples; i++)
                {
                    // No DC is added, so this waveform is centered on zero and the harmonics
                    // waveform keeps the DC level.
                    float val = ((float)allSamplesInCycle[i] * multipler);
                    this._currentCycleWaveformFundamental[i] = val;
                    // Compares through the MaxPeakFundamental property, which returns the same
                    // field that is written below.
                    if (val > this.MaxPeakFundamental)
                    {
                        this._maxPeakFundamental = val;
                    }

                    if (val < _minPeakFundamental)
                    {
                        this._minPeakFundamental = val;
                    }
                }
            }
            else
            {
                float[] allSamplesInCycle = new float[samples];

                int harmonic = _cycleData.HarmonicIndex[indexOfFundemntal];
                if (_cycleData.FreqNomianl == BaseFrequencyEnum.Base400Ferq)
                {
                    harmonic = (_cycleData as SignalCycleData400Hz).HarmonicIndexForWaveform[indexOfFundemntal];
                }

                allSamplesInCycle[harmonic * 2] = (float)_cycleData.Real[indexOfFundemntal];
                allSamplesInCycle[harmonic * 2 + 1] = -(float)_cycleData.Image[indexOfFundemntal];

                fixed (float* lpData = allSamplesInCycle)
                {
                    uFourierWrapper.IFFTReal(lpData, allSamplesInCycle.Length);
                }

                // Example: 1024 samples give √2·512 ≈ 724.1. This is the same scale as the full
                // waveform, so the two can be subtracted.
                float multipler = (float)((SQRT_2_DOUBLE) * (allSamplesInCycle.Length / 2.0));

                for (int i = 0; i < allSamplesInCycle.Length; i++)
                {
                    allSamplesInCycle[i] *= multipler;

                    float val = allSamplesInCycle[i];
                    if (val > this.MaxPeakFundamental)
                    {
                        this._maxPeakFundamental = val;
                    }

                    if (val < _minPeakFundamental)
                    {
                        this._minPeakFundamental = val;
                    }
                }

                //assigning the Fundamental array
                _currentCycleWaveformFundamental = allSamplesInCycle;
            }
            // Peaks are marked valid together with the waveform, so a later
            // CalculatePeakFundamental only sets its flag.
            this._isWaveFundamentalformValid = true;
            this._isPeakFundamentalValid = true;
        }

        public unsafe void CalculatePeakFundamental(bool doPeakFundamental, int numberOfSamples = -1)
        {
            if (!doPeakFundamental)
            {
                return;
            }

            // When the fundamental waveform already exists, its peaks were set with it, so the
            // flag is only marked.
            if (doPeakFundamental && !_isPeakFundamentalValid)
            {
                // With no fundamental waveform, the peaks need a reconstruction. Both the sample
                // count and the table size are prepared, and each path below uses one of them.
                if (_currentCycleWaveformFundamental == null)
                {
                    int samples;

                    if (numberOfSamples != -1)
                    {
                        samples = numberOfSamples;
                    }
                    else
                    {
                        if (_params == null || _params.NumberOfSamplesInWaveform == -1)
                        {
                            samples = DEFULT_NUMBER_OF_SAMPLES_FOR_WAVE;
                        }
                        else
                        {
                            samples = _params.NumberOfSamplesInWaveform;

                            if (samples < MINIMUM_NUMBER_OF_SAMPLES_FOR_WAVE)
                            {
                                samples = MINIMUM_NUMBER_OF_SAMPLES_FOR_WAVE;
                            }

                            if (samples > MAXIMUM_NUMBER_OF_SAMPLES_FOR_WAVE)
                            {
                                samples = MAXIMUM_NUMBER_OF_SAMPLES_FOR_WAVE;
                            }
                        }
                    }

                    // The table size and the MKL slot positions come from the measurement order
                    // table even at 400 Hz. Only the path without MKL switches to
                    // HarmonicIndexForWaveform.
                    int[] harmonicsToWorkWith = _cycleData.HarmonicIndex;

                    // With no harmonics it returns without setting the peaks or the flag.
                    if (harmonicsToWorkWith.Length == 0)
                    {
                        return;
                    }

                    int maxIndex = harmonicsToWorkWith[harmonicsToWorkWith.Length - 1];

                    if (FourierUtils.IsPowerOf2(maxIndex))
                    {
                        maxIndex++;
                    }

                    if (maxIndex < 32)
                    {
                        maxIndex = 32;
                    }

                    int tableSize = (int)Math.Pow(2, FourierUtils.Log2(maxIndex));

                    tableSize = tableSize * 2;

                    // With no fundamental, the peaks are zero and a zero array of the sample count
                    // is stored, with no flag set.
                    int indexOfFundemntal = _cycleData.IndexOfFundamentalHarmonic;
                    if (indexOfFundemntal == -1)
                    {
                        this._maxPeakFundamental = 0;
                        this._minPeakFundamental = 0;
                        _currentCycleWaveformFundamental = new float[samples];
                        return;
                    }
                    if (Common.GlobalConfigurations.FENROBEXGlobalConfigurations.Instance.UseIntelMKL)
                    {
                        float* data = stackalloc float[tableSize];


                        data[(harmonicsToWorkWith[indexOfFundemntal] * 2 - 1)] = (float)_cycleData.Real[indexOfFundemntal];
                        data[(harmonicsToWorkWith[indexOfFundemntal] * 2)] = (float)_cycleData.Image[indexOfFundemntal];


                        // The peaks are taken from the buffer that IFFT returns.
                        data = IntelFFT.Instance.IFFT(data, tableSize);
                        _maxPeakFundamental = double.MinValue;
                        _minPeakFundamental = double.MaxValue;
                        float harmonicsRatio = (float)((SQRT_2_FLOAT) / 2.0);
                        // The fundamental waveform is kept only when harmonic peaks are requested,
                        // because that step subtracts it sample by sample.
                        if (_params.DoPeakHarmonics)
                        {
                            _currentCycleWaveformFundamental = new float[tableSize];
                            for (int i = 0; i < tableSize; i++)
                            {
                                float val = ((float)data[i] * harmonicsRatio);
                                _currentCycleWaveformFundamental[i] = val;
                                if (val > _maxPeakFundamental)
                                {
                                    this._maxPeakFundamental = val;
                                }

                                if (val < _minPeakFundamental)
                                {
                                    this._minPeakFundamental = val;
                                }
                            }
                        }
                        else
                        {
                            for (int i = 0; i < tableSize; i++)
                            {
                                float val = ((float)data[i] * harmonicsRatio);
                                if (val > _maxPeakFundamental)
                                {
                                    this._maxPeakFundamental = val;
                                }

                                if (val < _minPeakFundamental)
                                {
                                    this._minPeakFundamental = val;
                                }
                            }
                        }


                        // The MKL path marks only the peak flag, even when it stored the
                        // fundamental waveform for harmonic peaks.
                        this._isPeakFundamentalValid = true;
                    }
                    else
                    {
                        // This path sizes the buffer by the sample count, not by tableSize as the
                        // MKL path does.
                        float[] data = new float[samples];

                        // This path sizes its buffer by the sample count, so the writes below need
                        // 2h + 1 to stay below that length.
                        int harmonic = _cycleData.HarmonicIndex[indexOfFundemntal];
                        if (_cycleData.FreqNomianl == BaseFrequencyEnum.Base400Ferq)
                        {
                            harmonic = (_cycleData as SignalCycleData400Hz).HarmonicIndexForWaveform[indexOfFundemntal];
                        }

                        data[harmonic * 2] = (float)_cycleData.Real[indexOfFundemntal];
                        data[harmonic * 2 + 1] = -(float)_cycleData.Image[indexOfFundemntal];

                        fixed (float* lpData = data)
                        {

                            uFourierWrapper.IFFTReal(lpData, data.Length);
                        }

                        // Example: with 1024 samples the scale is about 724.1, matching the
                        // fundamental waveform method.
                        float mul = (float)((SQRT_2_DOUBLE) * (data.Length / 2.0));

                        float dataMaxVal = float.MinValue;
                        float dataMinVal = float.MaxValue;
                        for (int i = 0; i < data.Length; i++)
                        {
                            data[i] *= mul;

                            float val = data[i];
                            if (val > dataMaxVal)
                            {
                                dataMaxVal = val;
                            }

                            if (val < dataMinVal)
                            {
                                dataMinVal = val;
                            }
                        }

                        // The waveform itself is not stored here, so a later harmonic-peak request
                        // rebuilds it.
                        this._maxPeakFundamental = dataMaxVal;
                        this._minPeakFundamental = dataMinVal;

                        this._isPeakFundamentalValid = true;
                    }
                }
                else
                {
                    _isPeakFundamentalValid = true;
                }
            }
        }

        /// <summary>
        /// Harmonics-only waveform = full waveform minus fundamental waveform, sample by sample.
        /// Both must have the same length. That holds only when both were built with the same
        /// sample count.
        /// </summary>
        public void CalculateWaveformHarmonics(bool doWaveformHarmonics, int numberOfSamples = -1)
        {
            if (!doWaveformHarmonics)
            {
                return;
            }

            // Guarded only by its validity flag, without a lock.
            if (!_isWaveformHarmonicsValid)
            {
                // Missing sources are built with the same numberOfSamples. With -1 both take the
                // parameter count, so their lengths line up.
                if (!_isWaveformValid)
                {
                    CalculateWaveform(true, numberOfSamples);
                }

                if (!_isWaveFundamentalformValid)
                {
                    CalculateWaveformFundamental(true, numberOfSamples);
                }

                // The length comes from the full waveform, and the fundamental waveform is read at
                // the same positions.
                int samples = _currentCycleWaveform.Length;

                _currentCycleWaveformHarmonics = new float[samples];

                this._maxPeakHarmonics = double.MinValue;
                this._minPeakHarmonics = double.MaxValue;

                for (int i = 0; i < samples; i++)
                {
                    float val = _currentCycleWaveform[i] - _currentCycleWaveformFundamental[i];
                    _currentCycleWaveformHarmonics[i] = val;

                    if (val > _maxPeakHarmonics)
                    {
                        this._maxPeakHarmonics = val;
                    }

                    if (val < _minPeakHarmonics)
                    {
                        this._minPeakHarmonics = val;
                    }
                }
                this._isWaveformHarmonicsValid = true;

                // Harmonic peaks are set too, so CalculatePeakHarmonics afterwards has nothing
                // left to compute.
                this._isPeakHarmonicsValid = true;
            }
        }

        public void CalculatePeakHarmonics(bool doPeakHarmonics, int numberOfSamples = -1)
        {
            if (!doPeakHarmonics)
            {
                return;
            }

            if (!_isPeakHarmonicsValid)
            {
                // An existing harmonics buffer already carries its peaks, so the else branch only
                // marks the flag.
                if (_currentCycleWaveformHarmonics == null)
                {
                    // When either source waveform is missing, both are built with one common
                    // tableSize so the subtraction lines up.
                    if (!_isWaveformValid || !this._isWaveFundamentalformValid)
                    {
                        // The common length follows the same rule as in CalculatePeak: a highest
                        // order of 25 gives 64 samples.
                        int[] harmonicsToWorkWith = _cycleData.HarmonicIndex;

                        if (harmonicsToWorkWith.Length == 0)
                        {
                            return;
                        }

                        int maxIndex = harmonicsToWorkWith[harmonicsToWorkWith.Length - 1];

                        if (FourierUtils.IsPowerOf2(maxIndex))
                        {
                            maxIndex++;
                        }

                        if (maxIndex < 32)
                        {
                            maxIndex = 32;
                        }

                        int tableSize = (int)Math.Pow(2, FourierUtils.Log2(maxIndex));

                        tableSize = tableSize * 2;

                        if (!_isWaveformValid)
                        {
                            // An explicit count skips the 64–16384 clamp, so both sources built
                            // here get exactly tableSize samples.
                            this.CalculateWaveform(true, tableSize);
                        }

                        if (!_isWaveFundamentalformValid)
                        {
                            this.CalculateWaveformFundamental(true, tableSize);
                        }
                    }

                    // The result goes into the harmonics buffer, but only the peak flag is set, so
                    // CalculateWaveformHarmonics later repeats the subtraction.
                    int samples = _currentCycleWaveform.Length;

                    _currentCycleWaveformHarmonics = new float[samples];

                    this._maxPeakHarmonics = double.MinValue;
                    this._minPeakHarmonics = double.MaxValue;

                    for (int i = 0; i < samples; i++)
                    {
                        float val = _currentCycleWaveform[i] - _currentCycleWaveformFundamental[i];
                        _currentCycleWaveformHarmonics[i] = val;
                        if (val > _maxPeakHarmonics)
                        {
                            this._maxPeakHarmonics = val;
                        }

                        if (val < _minPeakHarmonics)
                        {
                            this._minPeakHarmonics = val;
                        }
                    }

                    this._isPeakHarmonicsValid = true;
                }
                else
                {
                    this._isPeakHarmonicsValid = true;
                }
            }
        }

        //TYPICALY only for seecter to wrong calculation!!! dont use with waveform.
        public unsafe float[] ForceCalculateWaveform(long startTime, long endTime, int numberOfSamples)
        {
            // Returns a fresh waveform without caching it. On the instance, only the timestamp
            // changes, plus the main peaks when there are no harmonics.
            float[] res = null;

            double[] realArr = _cycleData.Real;
            double[] imageArr = _cycleData.Image;

            int[] harmonicsToWorkWith = _cycleData.HarmonicIndex;
            if (_cycleData.FreqNomianl == BaseFrequencyEnum.Base400Ferq)
            {
                harmonicsToWorkWith = (_cycleData as SignalCycleData400Hz).HarmonicIndexForWaveform;
            }
            int indexOfDc = _cycleData.IndexOfDC;
            int firstHarmonicGreaterThanDC = _cycleData.IndexOfFirstHarmonicGraterThanDC;

            // Same sample choice as CalculateWaveform.
            int samples;

            if (numberOfSamples != -1)
            {
                samples = numberOfSamples;
            }
            else
            {
                if (_params == null || _params.NumberOfSamplesInWaveform == -1)
                {
                    samples = DEFULT_NUMBER_OF_SAMPLES_FOR_WAVE;
                }
                else
                {
                    samples = _params.NumberOfSamplesInWaveform;

                    if (samples < MINIMUM_NUMBER_OF_SAMPLES_FOR_WAVE)
                    {
                        samples = MINIMUM_NUMBER_OF_SAMPLES_FOR_WAVE;
                    }

                    if (samples > MAXIMUM_NUMBER_OF_SAMPLES_FOR_WAVE)
                    {
                        samples = MAXIMUM_NUMBER_OF_SAMPLES_FOR_WAVE;
                    }
                }
            }

            // The timestamp records the requested span and the sample count chosen above.
            _waveFormTimestamp = new WaveformTimeStamp(startTime, endTime, samples);
            if (harmonicsToWorkWith.Length == 0)
            {
                this._maxPeak = 0;
                this._minPeak = 0;

                res = new float[samples];
            }

            #region doWaveform
            if (Common.GlobalConfigurations.FENROBEXGlobalConfigurations.Instance.UseIntelMKL)
            {
                float* allSamplesInCycle = stackalloc float[samples];

                int halfSampleInCycle = samples / 2;

                // In this path slot 0 (DC) stays empty before the transform. The loop below adds
                // dcValue to every sample instead.
                if (indexOfDc != -1)
                {
                    allSamplesInCycle[0] = 0;
                }

                if (firstHarmonicGreaterThanDC != -1)
                {
                    if (halfSampleInCycle > harmonicsToWorkWith[harmonicsToWorkWith.Length - 1])
                    {
                        for (int i = firstHarmonicGreaterThanDC; i < harmonicsToWorkWith.Length; i++)
                        {
                            if ((harmonicsToWorkWith[i] * 2 - 1) < samples)
                            {
                                allSamplesInCycle[(harmonicsToWorkWith[i] * 2 - 1)] = (float)realArr[i];
                                allSamplesInCycle[(harmonicsToWorkWith[i] * 2)] = (float)imageArr[i];
                            }
                        }
                    }
                    else
                    {
                        int i = firstHarmonicGreaterThanDC;
                        do
                        {
                            if ((harmonicsToWorkWith[i] * 2) >= samples)
                            {
                                i += 1;
                            }
                            else
                            {
                                allSamplesInCycle[(harmonicsToWorkWith[i] * 2 - 1)] = (float)realArr[i];
                                allSamplesInCycle[(harmonicsToWorkWith[i] * 2)] = (float)imageArr[i];
                                i += 1;
                            }
                        }
                        while (!(i >= harmonicsToWorkWith.Length || harmonicsToWorkWith[i] > halfSampleInCycle));
                    }
                }

                allSamplesInCycle = IntelFFT.Instance.IFFT(allSamplesInCycle, samples);
                float rrr = (float)((SQRT_2_FLOAT) / 2.0);
                res = new float[samples];

                // On this path DC is computed after the transform and then added to each sample.
                float dcValue = 0;
                if (indexOfDc != -1)
                {
                    dcValue = (float)realArr[indexOfDc];
                    dcValue /= SQRT_2_FLOAT;
                }

                // DC is added after the √2/2 scaling, as in CalculateWaveform.
                for (int i = 0; i < samples; i++)
                {
                    res[i] = ((float)allSamplesInCycle[i] * rrr + dcValue);
                }

            }
            else
            {
                float[] allSamplesInCycle = new float[samples];

                int halfSampleInCycle = samples / 2;

                float dcValue = 0;
                if (indexOfDc != -1)
                {
                    dcValue = (float)realArr[indexOfDc];
                    dcValue /= SQRT_2_FLOAT;
                }

                if (firstHarmonicGreaterThanDC != -1)
                {
                    if (halfSampleInCycle > harmonicsToWorkWith[harmonicsToWorkWith.Length - 1])
                    {
                        for (int i = firstHarmonicGreaterThanDC; i < harmonicsToWorkWith.Length; i++)
                        {
                            if (harmonicsToWorkWith[i] * 2 < allSamplesInCycle.Length)
                            {

                                allSamplesInCycle[(harmonicsToWorkWith[i] * 2)] = (float)realArr[i];
                                allSamplesInCycle[(harmonicsToWorkWith[i] * 2 + 1)] = -(float)imageArr[i];
                            }
                        }
                    }
                    else
                    {
                        int i = firstHarmonicGreaterThanDC;
                        do
                        {
                            if ((harmonicsToWorkWith[i]) * 2 >= allSamplesInCycle.Length)
                            {
                                i += 1;
                            }
                            else
                            {
                                allSamplesInCycle[(harmonicsToWorkWith[i] * 2)] = (float)realArr[i];
                                allSamplesInCycle[(harmonicsToWorkWith[i] * 2 + 1)] = -(float)imageArr[i];
                                i += 1;
                            }
                        }
                        while (!(i >= harmonicsToWorkWith.Length || harmonicsToWorkWith[i] > halfSampleInCycle));
                    }
                }


                fixed (float* lpData = allSamplesInCycle)
                {
                    uFourierWrapper.IFFTReal(lpData, allSamplesInCycle.Length);
                }

                // Same √2·N/2 scale as the cached waveform paths.
                float rrrr = (float)((SQRT_2_DOUBLE) * (allSamplesInCycle.Length / 2.0));

                for (int i = 0; i < allSamplesInCycle.Length; i++)
                {
                    allSamplesInCycle[i] = (float)(allSamplesInCycle[i] * rrrr);

                    allSamplesInCycle[i] += dcValue;
                }

                // The transform buffer is returned directly.
                res = allSamplesInCycle;
            }
            #endregion

            return res;
        }

        /// <summary>
        /// Crest factor = the larger absolute peak divided by RMS. Example: peaks +14.1 and -14.1
        /// with RMS 10 give 1.41. NaN marks a zero RMS.
        /// </summary>
        public void CalculateCrestFactor(bool doCrestFactor)
        {
            if (!doCrestFactor)
            {
                return;
            }

            if (!_isCrestValid)
            {
                // Uses the default count. With no stored waveform, CalculatePeak reconstructs one
                // sized from the highest harmonic just to find its extremes.
                if (!_isPeakValid)
                {
                    this.CalculatePeak(true);
                }

                // RMS filled here excludes DC. If RMS was computed earlier with DC, that cached
                // value is used instead.
                if (!_isRMSValid)
                {
                    this.CalculateRMSTHDKFactor(true, false, false, false, false, false);
                }

                if (_RMSValue != 0)
                {
                    // Peaks of reconstructed waveforms include DC, while RMS includes it only if
                    // the first RMS pass did. With a DC offset, the ratio therefore depends on
                    // that choice.
                    this._crestValue = Math.Max(Math.Abs(_maxPeak), Math.Abs(_minPeak)) / _RMSValue;
                }
                else
                {
                    _crestValue = double.NaN;
                }

                // Set in both cases, so a NaN result is not recomputed.
                this._isCrestValid = true;
            }
        }

        // Here we must not worry about the DC, since a reference value has it's DC removed already!
        public void CalculatePhasor(bool doPhasor, bool isReferenceChannel)
        {
            // Example: a fundamental with real 0 and imaginary 1 has angle π/2. With
            // FundamentalAngleV1 = π/6, the phasor is π/3.
            if (doPhasor && !_isPhasorValid)
            {
                int index = _cycleData.IndexOfFundamentalHarmonic;
                // Without a fundamental, the phasor stays 0 and is not marked valid.
                if (index == -1)
                {
                    return;
                }

                double real = _cycleData.Real[index];

                // Atan2 takes the imaginary part first and gives the component's angle in the
                // range −π to π before normalization.
                double angle = Math.Atan2(_cycleData.Image[index], real);
                angle = AngleUtility.GetAngleBetweenZeroAnd2PI(angle);

                // For the reference channel, the stored V1 becomes this angle, so its own phasor
                // is the angle minus itself.
                if (isReferenceChannel)
                {
                    _fundamentalAngleV1 = angle;
                }

                _phasorValue = angle - _fundamentalAngleV1;
                _phasorValue = AngleUtility.GetAngleBetweenZeroAnd2PI(_phasorValue);

                if (isReferenceChannel == false)
                {
                    this._isPhasorValid = true;
                }
            }
        }

        public void InitFlagsCycleInfo(bool isFirstCycleInFirstDataObject, bool isLastCycleInLastDataObject, bool isBinary)
        {
        }

        /// <summary>
        /// Stores {amplitude, angle} per harmonic in two views. One view is relative to V1. The
        /// other is also relative to this channel's own fundamental. Entries below the fundamental,
        /// including DC, stay null. The harmonic index table must already be set by an RMS or THD
        /// pass.
        /// </summary>
        public void CalculateHarmonicAngle(bool harmonicsAngle)
        {
            if (harmonicsAngle)
            {
                // Built once per instance. A later change of FundamentalAngleV1 does not refresh
                // the stored angles.
                if (!_isHarmonicAngleValid)
                {
                    this._harmonicsAmpAngleValue = new double[_harmonicsIndex.Length][];
                    this._harmonicsAmpAngleValueRelativeToV1 = new double[_harmonicsIndex.Length][];

                    // Stays 0 with no fundamental, so harmonic angles are then measured against V1
                    // alone in both tables.
                    double firstHarmonicAngle = 0;

                    if (_cycleData.IndexOfFundamentalHarmonic != -1)
                    {
                        double real = _cycleData.Real[(int)_cycleData.IndexOfFundamentalHarmonic];
                        double image = _cycleData.Image[(int)_cycleData.IndexOfFundamentalHarmonic];

                        firstHarmonicAngle = Math.Atan2(image, real);
                        firstHarmonicAngle = firstHarmonicAngle - _fundamentalAngleV1;
                        firstHarmonicAngle = AngleUtility.GetAngleBetweenZeroAnd2PI(firstHarmonicAngle);

                        // The same magnitude that the HRMS array stores for the fundamental.
                        double amplitudeFFH = Math.Sqrt(real * real + image * image);

                        this._harmonicsAmpAngleValue[_cycleData.IndexOfFundamentalHarmonic] = new double[2];
                        this._harmonicsAmpAngleValueRelativeToV1[(int)_cycleData.IndexOfFundamentalHarmonic] = new double[2];

                        // In the own-fundamental view, the fundamental's angle is 0 by definition.
                        this._harmonicsAmpAngleValue[(int)_cycleData.IndexOfFundamentalHarmonic][1] = 0;
                        this._harmonicsAmpAngleValue[(int)_cycleData.IndexOfFundamentalHarmonic][0] = amplitudeFFH;

                        this._harmonicsAmpAngleValueRelativeToV1[(int)_cycleData.IndexOfFundamentalHarmonic][1] = firstHarmonicAngle;
                        this._harmonicsAmpAngleValueRelativeToV1[(int)_cycleData.IndexOfFundamentalHarmonic][0] = amplitudeFFH;
                    }


                    if (_cycleData.IndexOfFirstHarmonicGreaterThanFundamental != -1)
                    {
                        for (int i = _cycleData.IndexOfFirstHarmonicGreaterThanFundamental; i < _harmonicsIndex.Length; i++)
                        {
                            // Zero-magnitude entries get a pair too. Math.Atan2(0, 0) returns 0,
                            // so their angle comes only from the order and V1 shifts.
                            this._harmonicsAmpAngleValue[i] = new double[2];
                            this._harmonicsAmpAngleValueRelativeToV1[i] = new double[2];

                            // Example for order 3 with raw angle 0 and V1 = π/6: the shift gives
                            // −π, and relative to V1 it is −π − 3·π/6 = −3π/2 before
                            // normalization.
                            double real = _cycleData.Real[i];
                            double image = _cycleData.Image[i];

                            //normalize angle to be between -PI and PI
                            double angle = Math.Atan2(image, real);
                            // Harmonic h is shifted by (h-1)·π/2. Example: the 3rd harmonic is
                            // shifted by π.
                            angle = angle - (_harmonicsIndex[i] - 1) * (Math.PI / 2);

                            // A shift of the fundamental by φ moves harmonic h by h·φ. Hence V1
                            // and the own-fundamental angle are subtracted h times.
                            double relativeToV1Angle = angle - (_harmonicsIndex[i]) * _fundamentalAngleV1;

                            //relative angle to the own fundamental
                            angle = relativeToV1Angle - (firstHarmonicAngle * _harmonicsIndex[i]);

                            //get angle between 0-2PI
                            angle = AngleUtility.GetAngleBetweenZeroAnd2PI(angle);
                            relativeToV1Angle = AngleUtility.GetAngleBetweenZeroAnd2PI(relativeToV1Angle);

                            // The same magnitude as the HRMS value at this position; neither is
                            // divided by √2.
                            double amplitude = Math.Sqrt(real * real + image * image);
                            this._harmonicsAmpAngleValue[i][1] = angle;
                            this._harmonicsAmpAngleValue[i][0] = amplitude;

                            this._harmonicsAmpAngleValueRelativeToV1[i][1] = relativeToV1Angle;
                            this._harmonicsAmpAngleValueRelativeToV1[i][0] = amplitude;
                        }
                    }

                    // Also set when the spectrum has no entry above the fundamental. In that case
                    // only the fundamental's pair is filled.
                    this._isHarmonicAngleValid = true;
                }

            }
        }
        #endregion
    }
}
