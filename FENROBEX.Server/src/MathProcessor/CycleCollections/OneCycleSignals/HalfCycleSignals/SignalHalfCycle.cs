/*
 * Computes half-cycle power-quality values for one signal cycle and, when present, the cycle after
 * it: RMS and its fundamental and non-fundamental parts, THD with its odd and even parts, K
 * factor, crest factor, phasor, harmonic RMS and percentages, harmonic angles, a sliding RMS
 * series, a synchronised waveform and a phase-based frequency. The caller passes the current cycle
 * to the constructor, sets the calculation switches with CheckParameters, may pass the next cycle
 * with SetNextSignale, and then runs Calculate; results are read back through the properties and
 * Get methods. Calculate takes one of three paths: the current cycle alone, a half-cycle waveform
 * that HalfCycleUtils builds from both cycles, or a frequency-weighted blend of the two cycles'
 * own values. Each measure has a validity flag, so it is computed once and reused until
 * ResetClaculationsOfFollowSignal clears it. The phase-based frequency also writes
 * BaseReferenceFrequency, DeltaFreq and IsFirstCycle onto the following cycle.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using FENROBEX.Server.MathProcessor.CycleCalculations.OneCycleSignals.BaseSignals;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.BaseSignals;
using FENROBEX.Server.MathProcessor.Data;
using FENROBEX.Data.MathProcessor;
using System.Numerics;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces;
using FENROBEX.Server.MathProcessor.Utils;


namespace FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.HalfCycleSignals
{
    /// <summary>
    /// The per-cycle measures come from CalculateRMSTHDKFCFHRMSPhasor on each channel. This class
    /// decides which measures are requested, which channels to read them from and how to combine
    /// the values, and it does the sliding RMS and phase-frequency arithmetic itself.
    /// </summary>
    public class SignalHalfCycle : ICycleSignal
    {
        #region members
        private const int NUMBER_OF_SAMPLES_IN_CYCLE = 1024; // idicates when we start the interpolation
        private const double TWO_PI = 2 * Math.PI;
        /// <summary>
        /// Threshold in radians on the wrapped phase difference between the two cycles'
        /// fundamentals. CalcFreqByPhase treats any smaller absolute difference as zero, so
        /// DeltaFreq becomes 0. For example, a difference of 0.004 gives 0, while 0.01 at 50 Hz
        /// gives 0.01 * 50 / 2π ≈ 0.0796.
        /// </summary>
        private const double MINIMUM_CHANGE_OF_DELTA_PHASE = 0.00523;


        /// <summary>
        /// Set by CheckParameters. While it is null, CheckParametersToCalc returns false and
        /// Calculate does nothing.
        /// </summary>
        CalculateParameters _params = null;

        /// <summary>
        /// The current cycle, which every path reads. Calculate dereferences it without a null
        /// check, so it must still be set whenever any measure is pending.
        /// </summary>
        SignalCycleVirtualChannelWithFreqAndTime _signal = null;
        /// <summary>
        /// The next cycle, set by SetNextSignale and cleared by ResetFollowSignal or FreeData.
        /// While it is null, Calculate takes the current-cycle-only path.
        /// </summary>
        private SignalCycleVirtualChannelWithFreqAndTime _followSignal;
        /// <summary>
        /// Stitched half-cycle channel, used only by CalculateWithWaveForm. On that path its
        /// results fill index 1 of the two-element arrays.
        /// </summary>
        SignalCycleVirtualChannel _halfCycleSignal = null;
        /// <summary>
        /// True when SetNextSignale reported that the new cycle equals the previous one. Calculate
        /// then computes the measures from the current cycle alone; only the sync wave uses both
        /// signals.
        /// </summary>
        private bool _equalSignals;
        private bool _isBinaryResulotion;
        private List<Complex> _fundamentalWindow;
        private long _endTimeRequest;
        private long _startTimeRequest;
        /// <summary>
        /// These two flags and _isBinaryResulotion come from InitFlagsCycleInfo and are used only
        /// by the HalfCycleUtils sync-wave builders. Set them before Calculate when
        /// DoHalfCycleWaveSync is on.
        /// </summary>
        private bool _isLastCycleInLastDataObject;
        private bool _isFirstCycleInFirstDataObject;
        /// <summary>
        /// When the two frequencies differ and this is true, CalcFreqByPhase sets the next cycle's
        /// BaseReferenceFrequency to the current frequency alone instead of the mean of both. It
        /// also turns on the averaging branch for a first cycle whose frequency equals the next
        /// cycle's. The field is public and writable, so it can change between calls.
        /// </summary>
        public bool _isTake2CycleForFrequencyToSync;

        /// <summary>
        /// Every measure below uses the same pattern: a Valid flag plus a value field. Once a path
        /// stores the value it sets the flag, after which CheckParametersToCalc leaves the matching
        /// _calc flag false and later Calculate calls skip the measure. Value arrays hold one
        /// element on the current-cycle-only path and two otherwise: index 0 is the current cycle
        /// and index 1 the half cycle.
        /// </summary>
        bool _isHalfCycleRMSValid = false;
        double[] _halfCycleRMSValue;

        bool _isHalfCycleRMSNonFundamentalValid = false;
        double[] _halfCycleRMSNonFundamentalValue;

        bool _isHalfCycleRMSFundamentalValid = false;
        double[] _halfCycleRMSFundamentalValue;

        bool _isHalfCycleTHDValid = false;
        double[] _halfCycleTHDValue;

        bool _isHalfCycleTHDOddValid = false;
        double[] _halfCycleTHDOddValue;

        bool _isHalfCycleTHDEvenValid = false;
        double[] _halfCycleTHDEvenValue;

        bool _isHalfCycleKFactorValid = false;
        double[] _halfCycleKFactorValue;

        bool _isHalfCycleCrestFactorValid = false;
        double[] _halfCycleCrestFactorValue;

        bool _isHalfCyclePhasorValid = false;
        double[] _halfCyclePhasorValue;

        bool _isHalfCycleHRMSValid = false;
        /// <summary>
        /// One array of harmonic RMS values per part, added in the same order as
        /// _harmonicsIndexesHRMS, so entry k of both lists belongs together.
        /// </summary>
        List<double[]> _halfCycleHRMSValue;

        /// <summary>
        /// Harmonic numbers, paired by position with the value arrays in _halfCycleHRMSValue.
        /// </summary>
        List<int[]> _harmonicsIndexesHRMS;

        bool _isHalfCycleHRMSPrecentageValid = false;
        List<double[]> _halfCycleHRMSPercentageValue;
        List<int[]> _harmonicsIndexesHRMSPercentage;

        bool _isHalfCycleHarmonicsAngleValid = false;
        List<double[]> _halfCycleHarmonicsAngleValue;
        List<int[]> _harmonicsIndexesHarmonicsAngle;

        bool _isHalfCycleWaveSyncValid = false;
        float[] _halfCycleWaveSyncValue;

        /// <summary>
        /// Published through the two FreqByPhase properties. They stay 0 until CalcFreqByPhase, or
        /// the frequency branch of CalculateBasedOnFirstSignalOnly, sets them.
        /// </summary>
        double _freqByPhaseValueOfFollowSignal;
        double _freqByPhaseValueOfFirstSignal;


        bool _isFreqByPhaseValid = false;
        private bool _isFreqDiffrent;
        /// <summary>
        /// Set true by the current-cycle-only path. In CalcFreqByPhase it is set from whether the
        /// phase-based offset, before thresholding, is exactly zero.
        /// </summary>
        private bool _isFreqByPhaseDeltaFreqZero = false;

        bool _isHalfCycleRMSRWValid = false;
        /// <summary>
        /// Sliding RMS series plus, for each entry, the per-sample time step it belongs to. The two
        /// lists always grow together, one duration per RMS value.
        /// </summary>
        List<double> _halfCycleRMSRWValue;
        List<double> _rmsRWDurationList;

        /// <summary>
        /// Per-call work flags. CheckParametersToCalc rebuilds each as "requested and not yet
        /// valid", and each path clears a flag as soon as it stores the matching value.
        /// </summary>
        bool _calcRMS = false;
        bool _calcRMSFundamental = false;
        bool _calcRMSNonFundamental = false;
        bool _calcTHD = false;
        bool _calcTHDOdd = false;
        bool _calcTHDEven = false;
        bool _calcKFactor = false;
        bool _calcCrestFactor = false;
        bool _calcPhasor = false;
        bool _isForceHalfCycleWaveformCalc = false;
        bool _calcHRMS = false;
        bool _calcHRMSPercentage = false;
        bool _calcSyncWave = false;
        bool _calcFreqByPhase = false;
        bool _calcRMSRW;
        bool _calcHarmonicsAngle = false;
        #endregion

        /// <summary>
        /// Only stores inputs and clears flags; no calculation runs here. The request start and end
        /// times are passed on to the sync-wave builders. forceHalfCycleWaveformCalc feeds the
        /// choice between the stitched and weighted paths.
        /// </summary>
        public SignalHalfCycle(SignalCycleVirtualChannelWithFreqAndTime signal, bool forceHalfCycleWaveformCalc, long startTimeRequest,
                               long requestEndTime, bool isTake2CycleForFrequencyToSync)
        {
            _signal = signal;

            _isHalfCycleRMSValid = false;
            _isHalfCycleRMSFundamentalValid = false;
            _isHalfCycleRMSNonFundamentalValid = false;
            _isHalfCycleHRMSValid = false;
            _isHalfCycleRMSRWValid = false;
            _isHalfCycleWaveSyncValid = false;

            _calcRMS = false;
            _calcPhasor = false;
            _calcRMSNonFundamental = false;
            _calcRMSFundamental = false;
            _calcTHD = false;
            _calcKFactor = false;
            _calcCrestFactor = false;
            _calcHRMS = false;
            _calcHRMSPercentage = false;
            _calcSyncWave = false;
            _calcFreqByPhase = false;
            _calcRMSRW = false;
            _calcHarmonicsAngle = false;
            _isFreqDiffrent = false;

            _isForceHalfCycleWaveformCalc = forceHalfCycleWaveformCalc;
            _equalSignals = false;
            _endTimeRequest = requestEndTime;
            this._startTimeRequest = startTimeRequest;
            _isFreqByPhaseDeltaFreqZero = false;
            _isTake2CycleForFrequencyToSync = isTake2CycleForFrequencyToSync;
        }
        #region Properties

        /// <summary>
        /// Reflects the most recent SetNextSignale call.
        /// </summary>
        public bool IsEqualSignals
        {
            get
            {
                return _equalSignals;
            }
        }
        /// <summary>
        /// True after the current-cycle-only path has set the frequency, or when CalcFreqByPhase
        /// found a raw phase-based offset of exactly zero.
        /// </summary>
        public bool IsFreqByPhaseDeltaFreqZero
        {
            get
            {
                return _isFreqByPhaseDeltaFreqZero;
            }
        }

       
        /// <summary>
        /// Set true by CalcFreqByPhase each time it runs; only the constructor sets it false.
        /// </summary>
        public bool IsFreqDiffrent
        {
            get
            {
                return _isFreqDiffrent;
            }
        }
        /// <summary>
        /// Freq By Phase Value of the first signal (returns zero if this function has not used to calculate the value)
        /// </summary>
        public double FreqByPhaseValueOfFirstSignal
        {
            get
            {
                return _freqByPhaseValueOfFirstSignal;
            }
        }
        /// <summary>
        /// Freq By Phase Value of the follow signal (returns zero if this function has not used to calculate the value)
        /// </summary>
        public double FreqByPhaseValueOfFollowSignal
        {
            get
            {
                return _freqByPhaseValueOfFollowSignal;
            }
        }
        /// <summary>
        /// Fundamental Window with samples
        /// </summary>
        public List<Complex> FundamentalWindow
        {
            get
            {
                return _fundamentalWindow;
            }
        }
        /// <summary>
        /// wave sync result
        /// </summary>
        public float[] SyncWaveSamples
        {
            get
            {
                return _halfCycleWaveSyncValue;
            }
        }
        /// <summary>
        /// RMS half cycle results
        /// </summary>
        public double[] HalfCycleRMSWindow
        {
            get
            {
                return _halfCycleRMSValue;
            }
        }
        /// <summary>
        /// Both lists are null until the sliding RMS has been computed, and again after
        /// ResetClaculationsOfFollowSignal. The caller receives the same list objects this instance
        /// holds.
        /// </summary>
        public void GetRMSRWValueAndDuration(out List<double> RMSRWWindow, out List<double> durationList)
        {
            RMSRWWindow = _halfCycleRMSRWValue;
            durationList = _rmsRWDurationList;
        }

        /// <summary>
        /// RMS half cycle non fundamental results
        /// </summary>
        public double[] HalfCycleRMSNonFundamentalWindow
        {
            get
            {
                return _halfCycleRMSNonFundamentalValue;
            }
        }
        /// <summary>
        /// RMS half cycle fundamental results
        /// </summary>
        public double[] HalfCycleRMSFundamentalWindow
        {
            get
            {
                return _halfCycleRMSFundamentalValue;
            }
        }
        /// <summary>
        /// half cycle THD results
        /// </summary>
        public double[] HalfCycleTHDWindow
        {
            get
            {
                return _halfCycleTHDValue;
            }
        }
        /// <summary>
        /// half cycle THD odd results
        /// </summary>
        public double[] HalfCycleTHDOddWindow
        {
            get
            {
                return _halfCycleTHDOddValue;
            }
        }
        /// <summary>
        /// half cycle THD even results
        /// </summary>
        public double[] HalfCycleTHDEvenWindow
        {
            get
            {
                return _halfCycleTHDEvenValue;
            }
        }

        /// <summary>
        /// half cycle crest factor results
        /// </summary>
        public double[] HalfCycleCrestFactorWindow
        {
            get
            {
                return _halfCycleCrestFactorValue;
            }
        }
        /// <summary>
        /// half cycle k factor results
        /// </summary>
        public double[] HalfCycleKFactorWindow
        {
            get { return _halfCycleKFactorValue; }
        }

        /// <summary>
        /// half cycle phasor results
        /// </summary>
        public double[] HalfCyclePhasorWindow
        {
            get
            {
                return _halfCyclePhasorValue;
            }
        }
        /// <summary>
        /// HRMS Values of the two cycles
        /// </summary>
        public void GetAllHalfCycleHRMSWindow(out List<int[]> harmonicsIndex, out List<double[]> halfCycleHRMSValue)
        {
            // These are the instance's own lists. They hold one entry per part: two entries only
            // when a non-equal follow cycle was used, otherwise one.
            halfCycleHRMSValue = _halfCycleHRMSValue;
            harmonicsIndex = _harmonicsIndexesHRMS;
        }
        /// <summary>
        /// HRMS Percentage Values of the two cycles
        /// </summary>
        public void GetAllHalfCycleHRMSPercentageWindow(out List<int[]> harmonicsIndex, out List<double[]> halfCycleHRMSValue)
        {
            halfCycleHRMSValue = _halfCycleHRMSPercentageValue;
            harmonicsIndex = _harmonicsIndexesHRMSPercentage;
        }
        /// <summary>
        /// Each angle entry is element 1 of the jagged array a channel returned, paired by position
        /// with that part's index array.
        /// </summary>
        public void GetAllHalfCycleHarmonicsAngle(out List<int[]> harmonicsIndex, out List<double[]> halfCycleHarmonicsAngleValue)
        {
            halfCycleHarmonicsAngleValue = _halfCycleHarmonicsAngleValue;
            harmonicsIndex = _harmonicsIndexesHarmonicsAngle;
        }

        /// <summary>
        /// Explicit interface implementation backed by a plain auto-property; nothing in this class
        /// reads it.
        /// </summary>
        bool ICycleSignal.IsCalcFlicker { get; set; }

        #endregion

        /// <summary>
        /// These flags are consumed only by the sync-wave builders inside Calculate.
        /// </summary>
        public void InitFlagsCycleInfo(bool isFirstCycleInFirstDataObject, bool isLastCycleInLastDataObject, bool isBinaryResulotion)
        {
            this._isLastCycleInLastDataObject = isLastCycleInLastDataObject;
            this._isFirstCycleInFirstDataObject = isFirstCycleInFirstDataObject;
            _isBinaryResulotion = isBinaryResulotion;
        }

        public void InitTimes(long startTime, long endTime)
        {
        }

        /// <summary>
        /// set calculation parameters that will controll the calculation process
        /// </summary>
        public void CheckParameters(CalculateParameters parameters)
        {
            // The caller's object itself is kept, and the next lines may write to it, so the
            // caller's parameters can change too.
            _params = parameters;
            // Requesting the phasor also switches on fundamental RMS, so the next Calculate
            // computes both.
            if (_params.DoHalfCyclePhasor)
            {
                _params.DoHalfCycleRMSFundamental = true;
            }
        }

        /// <summary>
        /// Earlier results are not cleared. Because validity flags make Calculate skip finished
        /// measures, call ResetClaculationsOfFollowSignal too if values must be recomputed against
        /// the new follow cycle.
        /// </summary>
        public void SetNextSignale(SignalCycleVirtualChannelWithFreqAndTime FollowSignal, bool isNewSignalEqualToPrevCycle)
        {
            _followSignal = FollowSignal;
            _equalSignals = isNewSignalEqualToPrevCycle;
        }

        /// <summary>
        /// CheckParameters must have been called first. Each call computes only measures that are
        /// requested and not yet valid, so a second call without a reset does no new work for
        /// measures already done.
        /// </summary>
        public void Calculate()
        {
            bool isOnlyCalcRMSRW;
            // False means either no parameters were set or every requested measure is already
            // valid.
            if (!CheckParametersToCalc(out isOnlyCalcRMSRW))
            {
                return;
            }
            // With no next cycle, values come from the current cycle only, one element per array.
            if (_followSignal == null)
            {
                CalculateBasedOnFirstSignalOnly();
            }
            else if (_equalSignals)
            {
                // An equal follow cycle adds nothing to the measures, so they come from the
                // current cycle; the sync wave below still uses both signals.
                CalculateBasedOnFirstSignalOnly();
                if (_calcSyncWave)
                {
                    // The request times and the cycle-position flags from InitFlagsCycleInfo go to
                    // the builder unchanged.
                    _halfCycleWaveSyncValue = HalfCycleUtils.BuildSyncWaveEqualSignals(_signal, _followSignal, _params.NumberOfSamplesInWaveform,
                                                                                            _startTimeRequest, _endTimeRequest, _isFirstCycleInFirstDataObject, _isLastCycleInLastDataObject
                                                                                            , _equalSignals, _isBinaryResulotion);
                    // The sync wave is marked done only when the builder returns an array.
                    // Otherwise its validity flag stays false and the next Calculate tries again.
                    if (_halfCycleWaveSyncValue != null)
                    {
                        _isHalfCycleWaveSyncValid = true;
                    }
                }
            }
            else
            {
                if (_calcSyncWave)
                {
                    // With different cycles, the sync wave is built from both signals using the
                    // builder for differing signals.
                    _halfCycleWaveSyncValue = HalfCycleUtils.BuildSyncWaveDiffrentSignals(_signal, _followSignal, _params.NumberOfSamplesInWaveform,
                                                                                         _startTimeRequest, _endTimeRequest, _isFirstCycleInFirstDataObject, _isLastCycleInLastDataObject
                                                                                         , _equalSignals, _isBinaryResulotion);
                    _isHalfCycleWaveSyncValid = true;
                }
                // The stitched waveform is used only when HalfCycleUtils reports it is needed,
                // given both channels, the force flag and IncludeDCInRMS, and something other than
                // the sliding RMS is pending. A request for the sliding RMS alone always goes to
                // the weighted path.
                if (HalfCycleUtils.CheckIfNeedToBuildHalfCycleWaveForm(_signal.SignalCycleWithFreq.SignalCycleVirtualChannel,
                                                                       _followSignal.SignalCycleWithFreq.SignalCycleVirtualChannel,
                                                                       _isForceHalfCycleWaveformCalc,
                                                                       _params.IncludeDCInRMS)
                    && !isOnlyCalcRMSRW)
                {
                    // The stitched signal is built once and reused until FreeData or ResetClaculationsOfFollowSignal clears it.
                    if (_halfCycleSignal == null)
                        _halfCycleSignal = HalfCycleUtils.BuildHalfCycleSignal(_signal.SignalCycleWithFreq.SignalCycleVirtualChannel, _followSignal.SignalCycleWithFreq.SignalCycleVirtualChannel);
                    // Evaluates both the current channel and the stitched one; their results fill
                    // index 0 and index 1.
                    CalculateWithWaveForm();
                }
                else
                {
                    // Weighted path: each measure of the two cycles is combined using their
                    // frequencies, with no stitched waveform analysed.
                    CalculateWithAVG_NotLastCycle();
                }
            }
        }

        /// <summary>
        /// Drops the channel references but keeps computed results, so the getters still work.
        /// Calculate must not run afterwards while any measure is still pending.
        /// </summary>
        public void FreeData()
        {
            _signal = null;
            _followSignal = null;
            this._halfCycleSignal = null;
        }
        /// <summary>
        /// Force HalfCycleWaveform Calc 
        /// </summary>
        public bool ForceHalfCycleWaveformCalc
        {
            get { return _isForceHalfCycleWaveformCalc; }
            set
            {
                _isForceHalfCycleWaveformCalc = value;
            }
        }
        /// <summary>
        /// Reset the follow signal
        /// </summary>
        public void ResetFollowSignal()
        {
            // Later Calculate calls then take the current-cycle-only path. Values already marked
            // valid are kept as they are.
            _followSignal = null;
        }
        /// <summary>
        /// Reset old calculation - the next calculation will be based on the follow signal
        /// </summary>
        public void ResetClaculationsOfFollowSignal()
        {
            // Clears every result, every validity flag and the stitched channel. The next
            // Calculate then recomputes all requested measures and rebuilds the stitched waveform
            // if it needs it.
            _isHalfCycleRMSValid = false;
            _isHalfCycleRMSNonFundamentalValid = false;
            _isHalfCycleRMSFundamentalValid = false;
            _halfCycleRMSValue = null;
            _halfCycleRMSNonFundamentalValue = null;
            _halfCycleRMSFundamentalValue = null;

            _fundamentalWindow = null;

            _isHalfCycleTHDValid = false;
            _halfCycleTHDValue = null;
            _isHalfCycleTHDOddValid = false;
            _halfCycleTHDOddValue = null;
            _isHalfCycleTHDEvenValid = false;
            _halfCycleTHDEvenValue = null;
            _halfCyclePhasorValue = null;

            _isHalfCycleKFactorValid = false;
            _halfCycleKFactorValue = null;

            _isHalfCycleCrestFactorValid = false;
            _isHalfCyclePhasorValid = false;
            _halfCycleCrestFactorValue = null;


            _isHalfCycleHRMSValid = false;
            _halfCycleHRMSValue = null;

            _halfCycleRMSRWValue = null;
            _rmsRWDurationList = null;

            _isHalfCycleHRMSPrecentageValid = false;
            _halfCycleHRMSPercentageValue = null;
            _harmonicsIndexesHRMSPercentage = null;

            _isHalfCycleHarmonicsAngleValid = false;
            _halfCycleHarmonicsAngleValue = null;
            _harmonicsIndexesHarmonicsAngle = null;

            _harmonicsIndexesHRMS = null;

            _isFreqByPhaseValid = false;
            _isHalfCycleRMSRWValid = false;

            _isHalfCycleWaveSyncValid = false;
            _halfCycleWaveSyncValue = null;
            _halfCycleSignal = null;
        }

        #region private
        /// <summary>
        /// Rebuilds every _calc flag from the parameters and the validity flags. Returns true when
        /// at least one measure still needs computing. isOnlyCalcRMSRW is true only when the
        /// sliding RMS is the single pending measure. For example, DoHalfCycleRMS with RMS already
        /// valid, plus DoRMSRW with the sliding RMS not yet valid, returns true with
        /// isOnlyCalcRMSRW true.
        /// </summary>
        private bool CheckParametersToCalc(out bool isOnlyCalcRMSRW)
        {
            isOnlyCalcRMSRW = false;
            if (_params == null)
            {
                return false;
            }
            _calcRMS = _params.DoHalfCycleRMS && (!_isHalfCycleRMSValid);
            _calcRMSNonFundamental = _params.DoHalfCycleRMSNonFundametal && (!_isHalfCycleRMSNonFundamentalValid);
            _calcRMSFundamental = _params.DoHalfCycleRMSFundamental && (!_isHalfCycleRMSFundamentalValid);
            _calcTHD = _params.DoHalfCycleTHD && (!_isHalfCycleTHDValid);
            _calcTHDOdd = _params.DoHalfCycleTHDOdd && (!_isHalfCycleTHDOddValid);
            _calcTHDEven = _params.DoHalfCycleTHDEven && (!_isHalfCycleTHDEvenValid);
            _calcKFactor = _params.DoHalfCycleKFactor && (!_isHalfCycleKFactorValid);
            _calcCrestFactor = _params.DoHalfCycleCrestFactor && (!_isHalfCycleCrestFactorValid);
            _calcHRMS = _params.DoHalfCycleHRMS && (!_isHalfCycleHRMSValid);
            _calcHRMSPercentage = _params.DoHalfCycleHRMSPresentage && (!_isHalfCycleHRMSPrecentageValid);
            _calcPhasor = _params.DoHalfCyclePhasor && (!_isHalfCyclePhasorValid);
            _calcSyncWave = _params.DoHalfCycleWaveSync && (!_isHalfCycleWaveSyncValid);
            _calcFreqByPhase = _params.DoFrequencyByPhase && (!_isFreqByPhaseValid);
            _calcRMSRW = _params.DoRMSRW && (!_isHalfCycleRMSRWValid);
            _calcHarmonicsAngle = _params.DoAngleHarmonics && (!_isHalfCycleHarmonicsAngleValid);

            // The sliding RMS is not in this list, which lets the next line detect it as the only
            // pending measure.
            bool shouldContinueAnalasys = _calcRMS || _calcRMSNonFundamental || _calcRMSFundamental || _calcTHD || _calcTHDOdd || _calcTHDEven || _calcKFactor || _calcCrestFactor ||
                                           _calcHRMS || _calcHRMSPercentage || _calcPhasor || _calcSyncWave || _calcFreqByPhase || _calcHarmonicsAngle;
            isOnlyCalcRMSRW = (!shouldContinueAnalasys) && _calcRMSRW;
            return (shouldContinueAnalasys || _calcRMSRW);
        }

        // calcPhasor,calcRMS, calcRMSFundamental CheckRMSFundementalIsvalid=false from the bigger cycle
        // calcTHD,CalcTHDOdd,calcTHDEven, calcKFactor, calcCrestFactor,calcRMSNonFundamental
        private void CalculateWithWaveForm()
        {
            // One request flag covers all three RMS variants, and the three values are then read
            // from the channel after this single call.
            _signal.SignalCycleWithFreq.SignalCycleVirtualChannel.CalculateRMSTHDKFCFHRMSPhasor(
                _calcRMS || _calcRMSNonFundamental || _calcRMSFundamental,
                _calcTHD, _calcTHDOdd, _calcTHDEven, _calcKFactor, _calcCrestFactor, _calcHRMS, _calcHRMSPercentage, _calcPhasor, _calcRMSRW, _calcHarmonicsAngle, _params.IncludeDCInRMS);
            // Same request on the stitched channel; its values become index 1 of every result
            // below.
            _halfCycleSignal.CalculateRMSTHDKFCFHRMSPhasor(
                _calcRMS || _calcRMSNonFundamental || _calcRMSFundamental,
                _calcTHD, _calcTHDOdd, _calcTHDEven, _calcKFactor, _calcCrestFactor, _calcHRMS, _calcHRMSPercentage, _calcPhasor, _calcRMSRW, _calcHarmonicsAngle, _params.IncludeDCInRMS);
            // Each block below stores the pair of values, marks the measure valid and clears its
            // work flag.
            if (_calcRMS)
            {
                _halfCycleRMSValue = new double[2];
                _halfCycleRMSValue[0] = _signal.SignalCycleWithFreq.RMSValueWithDC;
                _halfCycleRMSValue[1] = _halfCycleSignal.RMSValueWithDC;
                _isHalfCycleRMSValid = true;
                _calcRMS = false;
            }
            if (_calcRMSNonFundamental)
            {
                _halfCycleRMSNonFundamentalValue = new double[2];
                _halfCycleRMSNonFundamentalValue[0] = _signal.SignalCycleWithFreq.RMSNonFundamentalValue;
                _halfCycleRMSNonFundamentalValue[1] = _halfCycleSignal.RMSNonFundamentalValue;
                _isHalfCycleRMSNonFundamentalValid = true;
                _calcRMSNonFundamental = false;
            }
            if (_calcRMSFundamental)
            {
                _halfCycleRMSFundamentalValue = new double[2];
                _halfCycleRMSFundamentalValue[0] = _signal.SignalCycleWithFreq.RMSFundamentalValue;
                _halfCycleRMSFundamentalValue[1] = _halfCycleSignal.RMSFundamentalValue;
                _isHalfCycleRMSFundamentalValid = true;
                _calcRMSFundamental = false;
            }
            if (_calcTHD)
            {
                _halfCycleTHDValue = new double[2];
                _halfCycleTHDValue[0] = _signal.SignalCycleWithFreq.THDValue;
                _halfCycleTHDValue[1] = _halfCycleSignal.THDValue;
                _isHalfCycleTHDValid = true;
                _calcTHD = false;
            }
            if (_calcTHDOdd)
            {
                _halfCycleTHDOddValue = new double[2];
                _halfCycleTHDOddValue[0] = _signal.SignalCycleWithFreq.THDOddValue;
                _halfCycleTHDOddValue[1] = _halfCycleSignal.THDOddValue;
                _isHalfCycleTHDOddValid = true;
                _calcTHDOdd = false;
            }
            if (_calcTHDEven)
            {
                _halfCycleTHDEvenValue = new double[2];
                _halfCycleTHDEvenValue[0] = _signal.SignalCycleWithFreq.THDEvenValue;
                _halfCycleTHDEvenValue[1] = _halfCycleSignal.THDEvenValue;
                _isHalfCycleTHDEvenValid = true;
                _calcTHDEven = false;
            }
            if (_calcKFactor)
            {
                _halfCycleKFactorValue = new double[2];
                _halfCycleKFactorValue[0] = _signal.SignalCycleWithFreq.KFactorValue;
                _halfCycleKFactorValue[1] = _halfCycleSignal.KFactorValue;
                _isHalfCycleKFactorValid = true;
                _calcKFactor = false;
            }
            if (_calcCrestFactor)
            {
                _halfCycleCrestFactorValue = new double[2];
                _halfCycleCrestFactorValue[0] = _signal.SignalCycleWithFreq.CrestFactorValue;
                _halfCycleCrestFactorValue[1] = _halfCycleSignal.CrestFactorValue;
                _isHalfCycleCrestFactorValid = true;
                _calcCrestFactor = false;
            }

            // Each part's harmonic values and indexes come from its own call and are stored side
            // by side: entry 0 is the current cycle, entry 1 the stitched half cycle.
            if (_calcHRMS)
            {
                _halfCycleHRMSValue = new List<double[]>();
                _harmonicsIndexesHRMS = new List<int[]>();
                double[] valuesFirst;
                int[] indexesFirst;
                _signal.SignalCycleWithFreq.GetAllHRMSValue(out indexesFirst, out valuesFirst);
                _halfCycleHRMSValue.Add(valuesFirst);
                _harmonicsIndexesHRMS.Add(indexesFirst);

                double[] valuesSec;
                int[] indexesSec;
                _halfCycleSignal.GetAllHRMSValue(out indexesSec, out valuesSec);
                _halfCycleHRMSValue.Add(valuesSec);
                _harmonicsIndexesHRMS.Add(indexesSec);


                _isHalfCycleHRMSValid = true;
                _calcHRMS = false;
            }
            if (_calcHRMSPercentage)
            {
                _halfCycleHRMSPercentageValue = new List<double[]>();
                _harmonicsIndexesHRMSPercentage = new List<int[]>();
                double[] valuesFirst;
                int[] indexesFirst;
                _signal.SignalCycleWithFreq.GetAllHRMSPercentageValue(out indexesFirst, out valuesFirst);
                _halfCycleHRMSPercentageValue.Add(valuesFirst);
                _harmonicsIndexesHRMSPercentage.Add(indexesFirst);
                double[] valuesSec;
                int[] indexesSec;
                _halfCycleSignal.GetAllHRMSPercentageValue(out indexesSec, out valuesSec);
                _halfCycleHRMSPercentageValue.Add(valuesSec);
                _harmonicsIndexesHRMSPercentage.Add(indexesSec);

                _isHalfCycleHRMSPrecentageValid = true;
                _calcHRMSPercentage = false;
            }
            if (_calcHarmonicsAngle)
            {
                _halfCycleHarmonicsAngleValue = new List<double[]>();
                _harmonicsIndexesHarmonicsAngle = new List<int[]>();

                double[][] valuesFirst;
                int[] indexesFirst;
                _signal.SignalCycleWithFreq.GetAllHarmonicsAngleValue(out indexesFirst, out valuesFirst);
                _halfCycleHarmonicsAngleValue.Add(valuesFirst[1]);
                _harmonicsIndexesHarmonicsAngle.Add(indexesFirst);

                double[][] valuesSec;
                int[] indexesSec;
                // The stitched channel is read through GetAllHarmonicsAmpAngValue. As with the
                // current cycle, only element 1 of the jagged result is kept.
                _halfCycleSignal.GetAllHarmonicsAmpAngValue(out indexesSec, out valuesSec);
                _halfCycleHarmonicsAngleValue.Add(valuesSec[1]);
                _harmonicsIndexesHarmonicsAngle.Add(indexesSec);

                _isHalfCycleHarmonicsAngleValid = true;
                _calcHarmonicsAngle = false;
            }

            if (_calcPhasor)
            {
                _halfCyclePhasorValue = new double[2];
                _halfCyclePhasorValue[0] = _signal.SignalCycleWithFreq.PhasorValue;
                _halfCyclePhasorValue[1] = _halfCycleSignal.PhasorValue;
                _isHalfCyclePhasorValid = true;
                _calcPhasor = false;
            }

            if (_calcFreqByPhase)
            {
                // calculate the freqByPhase only for the next cycle calculation indication
                CalcFreqByPhase();
                _isFreqByPhaseValid = true;
                _calcFreqByPhase = false;
            }
            // Sliding RMS whose window is half the first waveform's length and moves one sample at
            // a time. The first window's sum is built directly. CalcRMSRWForSignal then updates
            // it, and currSUM is passed by ref, so the call on the stitched waveform starts from
            // the sum the first call left.
            if (_calcRMSRW)
            {
                _halfCycleRMSRWValue = new List<double>();
                _rmsRWDurationList = new List<double>();
                float[] FirstWaveForm = _signal.SignalCycleWithFreq.WaveformValue;
                double currSUM = 0.0D;
                // Integer division: a 1024-sample waveform gives 512, and an odd length of 1025
                // also gives 512.
                int halfCycleNumPoint = FirstWaveForm.Length / 2;
                for (int WaveIndex = 0; WaveIndex < halfCycleNumPoint; WaveIndex++)
                {
                    currSUM += (FirstWaveForm[WaveIndex] * FirstWaveForm[WaveIndex]);
                }
                // RMS of the first window; for example, samples 1, -1, 1, -1 give sqrt(4 / 4) = 1.
                double RMS = Math.Sqrt(currSUM / halfCycleNumPoint);
                _halfCycleRMSRWValue.Add(RMS);
                // Time step per sample of the current cycle, stored once for every RMS entry so
                // each value can be placed in time.
                double durationSample = _signal.SignalCycleWithFreq.CycleData.Duration / FirstWaveForm.Length;
                _rmsRWDurationList.Add(durationSample);
                // Adds one entry per window step over the current waveform, each with the same
                // per-sample duration.
                CalcRMSRWForSignal(_halfCycleRMSRWValue, _rmsRWDurationList, durationSample, FirstWaveForm, ref currSUM, halfCycleNumPoint);

                float[] SecWaveForm = _halfCycleSignal.WaveformValue;
                // The stitched waveform has its own time step, computed from its own duration and
                // length.
                durationSample = _halfCycleSignal.CycleData.Duration / SecWaveForm.Length;
                CalcRMSRWForSignal(_halfCycleRMSRWValue, _rmsRWDurationList, durationSample, SecWaveForm, ref currSUM, halfCycleNumPoint);


                _isHalfCycleRMSRWValid = true;
                _calcRMSRW = false;
            }
        }

        /// <summary>
        /// Slides a window of halfCycleNumPoint samples through signalWaveForm, one sample per
        /// step, updating a running sum of squares instead of summing the window again. With an
        /// 8-sample array and halfCycleNumPoint 4, it runs steps 1 to 3, covering samples 1-4, 2-5
        /// and 3-6, and appends three RMS values and three durations.
        /// </summary>
        private static void CalcRMSRWForSignal(List<double> RMSRWResults, List<double> rmsRWDurationList, double oneWindowDuraiton, float[] signalWaveForm, ref double currSUM, int halfCycleNumPoint)
        {
            // The loop starts at 1, so it makes rwCalcTimes - 1 steps: half the array length,
            // minus one.
            int rwCalcTimes = signalWaveForm.Length / 2;
            for (int eachRwWindow = 1; eachRwWindow < rwCalcTimes; eachRwWindow++)
            {
                // Removes the squared sample that has just left the window.
                currSUM -= (signalWaveForm[eachRwWindow - 1] * signalWaveForm[eachRwWindow - 1]);
                // halfCycleNumPoint comes from the first waveform. If this array is shorter than
                // twice that value minus one, the read runs past its end.
                currSUM += (signalWaveForm[eachRwWindow + halfCycleNumPoint - 1] * signalWaveForm[eachRwWindow + halfCycleNumPoint - 1]);
                // Divides by the fixed window length, so each value is the RMS over exactly
                // halfCycleNumPoint samples.
                double RMS = Math.Sqrt(currSUM / halfCycleNumPoint);
                RMSRWResults.Add(RMS);
                rmsRWDurationList.Add(oneWindowDuraiton);
            }
        }

        /// <summary>
        /// Index 0 of each result is the current cycle's own value. Index 1 combines the current
        /// and follow values through HalfCycleUtils, with both frequencies as inputs. Harmonic
        /// angles are not combined: both cycles' angle arrays are stored as they are.
        /// </summary>
        private void CalculateWithAVG_NotLastCycle()
        {
            double firstValue;
            double followValue = double.NaN;
            double weightenAvg = double.NaN;
            // The two cycles' frequencies, used by every weighting call below.
            double frequencyFirstPart = _signal.SignalCycleWithFreq.Frequency;
            double frequencyFollowPart = _followSignal.SignalCycleWithFreq.Frequency;
            // Both channels must be evaluated before their values are read; each gets the same
            // request flags.
            _signal.SignalCycleWithFreq.SignalCycleVirtualChannel.CalculateRMSTHDKFCFHRMSPhasor(_calcRMS || _calcRMSFundamental || _calcRMSNonFundamental,
                                                    _calcTHD, _calcTHDOdd, _calcTHDEven, _calcKFactor, _calcCrestFactor, _calcHRMS, _calcHRMSPercentage, _calcPhasor, _calcRMSRW, _calcHarmonicsAngle, _params.IncludeDCInRMS);
            _followSignal.SignalCycleWithFreq.SignalCycleVirtualChannel.CalculateRMSTHDKFCFHRMSPhasor(_calcRMS || _calcRMSFundamental || _calcRMSNonFundamental,
                                                    _calcTHD, _calcTHDOdd, _calcTHDEven, _calcKFactor, _calcCrestFactor, _calcHRMS, _calcHRMSPercentage, _calcPhasor, _calcRMSRW, _calcHarmonicsAngle, _params.IncludeDCInRMS);
            if (_calcRMS)
            {

                firstValue = _signal.SignalCycleWithFreq.RMSValueWithDC;
                followValue = _followSignal.SignalCycleWithFreq.RMSValueWithDC;
                // The helper combines both values using the two frequencies, and its result fills
                // index 1.
                weightenAvg = HalfCycleUtils.CalcWightedHalfCycleValue(firstValue, followValue, frequencyFirstPart, frequencyFollowPart);

                _halfCycleRMSValue = new double[2];
                _halfCycleRMSValue[0] = firstValue;
                _halfCycleRMSValue[1] = weightenAvg;
                _isHalfCycleRMSValid = true;
                _calcRMS = false;
            }
            if (_calcRMSFundamental)
            {

                firstValue = _signal.SignalCycleWithFreq.RMSFundamentalValue;
                followValue = _followSignal.SignalCycleWithFreq.RMSFundamentalValue;
                weightenAvg = HalfCycleUtils.CalcWightedHalfCycleValue(firstValue, followValue, frequencyFirstPart, frequencyFollowPart);

                _halfCycleRMSFundamentalValue = new double[2];
                _halfCycleRMSFundamentalValue[0] = firstValue;
                _halfCycleRMSFundamentalValue[1] = weightenAvg;
                _isHalfCycleRMSFundamentalValid = true;
                _calcRMSFundamental = false;
            }
            if (_calcRMSNonFundamental)
            {

                firstValue = _signal.SignalCycleWithFreq.RMSNonFundamentalValue;
                followValue = _followSignal.SignalCycleWithFreq.RMSNonFundamentalValue;
                weightenAvg = HalfCycleUtils.CalcWightedHalfCycleValue(firstValue, followValue, frequencyFirstPart, frequencyFollowPart);

                _halfCycleRMSNonFundamentalValue = new double[2];
                _halfCycleRMSNonFundamentalValue[0] = firstValue;
                _halfCycleRMSNonFundamentalValue[1] = weightenAvg;
                _isHalfCycleRMSNonFundamentalValid = true;
                _calcRMSNonFundamental = false;
            }
            if (_calcTHD)
            {
                firstValue = _signal.SignalCycleWithFreq.THDValue;
                followValue = _followSignal.SignalCycleWithFreq.THDValue;
                weightenAvg = HalfCycleUtils.CalcWightedHalfCycleValue(firstValue, followValue, frequencyFirstPart, frequencyFollowPart);

                _halfCycleTHDValue = new double[2];
                _halfCycleTHDValue[0] = firstValue;
                _halfCycleTHDValue[1] = weightenAvg;
                _isHalfCycleTHDValid = true;
                _calcTHD = false;
            }
            if (_calcTHDOdd)
            {
                firstValue = _signal.SignalCycleWithFreq.THDOddValue;
                followValue = _followSignal.SignalCycleWithFreq.THDOddValue;
                weightenAvg = HalfCycleUtils.CalcWightedHalfCycleValue(firstValue, followValue, frequencyFirstPart, frequencyFollowPart);
                _halfCycleTHDOddValue = new double[2];
                _halfCycleTHDOddValue[0] = firstValue;
                _halfCycleTHDOddValue[1] = weightenAvg;
                _isHalfCycleTHDOddValid = true;
                _calcTHDOdd = false;
            }
            if (_calcTHDEven)
            {
                firstValue = _signal.SignalCycleWithFreq.THDEvenValue;
                followValue = _followSignal.SignalCycleWithFreq.THDEvenValue;
                weightenAvg = HalfCycleUtils.CalcWightedHalfCycleValue(firstValue, followValue, frequencyFirstPart, frequencyFollowPart);

                _halfCycleTHDEvenValue = new double[2];
                _halfCycleTHDEvenValue[0] = firstValue;
                _halfCycleTHDEvenValue[1] = weightenAvg;
                _isHalfCycleTHDEvenValid = true;
                _calcTHDEven = false;
            }
            if (_calcKFactor)
            {
                firstValue = _signal.SignalCycleWithFreq.KFactorValue;
                followValue = _followSignal.SignalCycleWithFreq.KFactorValue;
                weightenAvg = HalfCycleUtils.CalcWightedHalfCycleValue(firstValue, followValue, frequencyFirstPart, frequencyFollowPart);
                _halfCycleKFactorValue = new double[2];
                _halfCycleKFactorValue[0] = firstValue;
                _halfCycleKFactorValue[1] = weightenAvg;
                _isHalfCycleKFactorValid = true;
                _calcKFactor = false;
            }
            if (_calcCrestFactor)
            {
                firstValue = _signal.SignalCycleWithFreq.CrestFactorValue;
                followValue = _followSignal.SignalCycleWithFreq.CrestFactorValue;
                weightenAvg = HalfCycleUtils.CalcWightedHalfCycleValue(firstValue, followValue, frequencyFirstPart, frequencyFollowPart);
                _halfCycleCrestFactorValue = new double[2];
                _halfCycleCrestFactorValue[0] = firstValue;
                _halfCycleCrestFactorValue[1] = weightenAvg;
                _isHalfCycleCrestFactorValid = true;
                _calcCrestFactor = false;
            }
            if (_calcHRMS)
            {
                _halfCycleHRMSValue = new List<double[]>();
                _harmonicsIndexesHRMS = new List<int[]>();
                int[] harnonicsFirst;
                double[] valuesFirst;
                _signal.SignalCycleWithFreq.GetAllHRMSValue(out harnonicsFirst, out valuesFirst);
                int[] harnonicsSec;
                double[] valuesSec;
                _followSignal.SignalCycleWithFreq.GetAllHRMSValue(out harnonicsSec, out valuesSec);
                int[] harnonicsWeightend;
                double[] valuesWeightened;
                // The helper takes both harmonic sets with their indexes and returns one weighted
                // set plus the indexes it belongs to, which become entry 1.
                HalfCycleUtils.CalcWightedHalfCycleValueForHRMS(valuesFirst, harnonicsFirst, valuesSec, harnonicsSec, frequencyFirstPart, frequencyFollowPart, out valuesWeightened, out harnonicsWeightend);

                _halfCycleHRMSValue.Add(valuesFirst);
                _harmonicsIndexesHRMS.Add(harnonicsFirst);
                _halfCycleHRMSValue.Add(valuesWeightened);
                _harmonicsIndexesHRMS.Add(harnonicsWeightend);
                _isHalfCycleHRMSValid = true;
                _calcHRMS = false;
            }
            if (_calcHRMSPercentage)
            {
                _halfCycleHRMSPercentageValue = new List<double[]>();
                _harmonicsIndexesHRMSPercentage = new List<int[]>();

                int[] harnonicsFirst;
                double[] valuesFirst;
                _signal.SignalCycleWithFreq.GetAllHRMSPercentageValue(out harnonicsFirst, out valuesFirst);
                int[] harnonicsSec;
                double[] valuesSec;
                _followSignal.SignalCycleWithFreq.GetAllHRMSPercentageValue(out harnonicsSec, out valuesSec);
                int[] harnonicsWeightend;
                double[] valuesWeightened;
                HalfCycleUtils.CalcWightedHalfCycleValueForHRMS(valuesFirst, harnonicsFirst, valuesSec, harnonicsSec, frequencyFirstPart, frequencyFollowPart, out valuesWeightened, out harnonicsWeightend);

                _halfCycleHRMSPercentageValue.Add(valuesFirst);
                _harmonicsIndexesHRMSPercentage.Add(harnonicsFirst);
                _halfCycleHRMSPercentageValue.Add(valuesWeightened);
                _harmonicsIndexesHRMSPercentage.Add(harnonicsWeightend);
                _isHalfCycleHRMSPrecentageValid = true;
                _calcHRMSPercentage = false;
            }
            if (_calcHarmonicsAngle)
            {
                _halfCycleHarmonicsAngleValue = new List<double[]>();
                _harmonicsIndexesHarmonicsAngle = new List<int[]>();
                double[][] valuesFirst;
                int[] indexesFirst;
                _signal.SignalCycleWithFreq.GetAllHarmonicsAngleValue(out indexesFirst, out valuesFirst);
                // Element 1 of each jagged angle result is kept. Unlike the other measures, no
                // combined value is made, so entry 1 holds the follow cycle's own angles.
                _halfCycleHarmonicsAngleValue.Add(valuesFirst[1]);
                _harmonicsIndexesHarmonicsAngle.Add(indexesFirst);
                double[][] valuesSec;
                int[] indexesSec;
                _followSignal.SignalCycleWithFreq.GetAllHarmonicsAngleValue(out indexesSec, out valuesSec);
                _halfCycleHarmonicsAngleValue.Add(valuesSec[1]);
                _harmonicsIndexesHarmonicsAngle.Add(indexesSec);
                _isHalfCycleHarmonicsAngleValid = true;
                _calcHarmonicsAngle = false;
            }
            if (_calcPhasor)
            {
                firstValue = _signal.SignalCycleWithFreq.PhasorValue;
                followValue = _followSignal.SignalCycleWithFreq.PhasorValue;
                weightenAvg = HalfCycleUtils.CalcWightedHalfCycleValue(firstValue, followValue, frequencyFirstPart, frequencyFollowPart);
                _halfCyclePhasorValue = new double[2];
                _halfCyclePhasorValue[0] = firstValue;
                _halfCyclePhasorValue[1] = weightenAvg;
                _isHalfCyclePhasorValid = true;
                _calcPhasor = false;
            }
            if (_calcFreqByPhase)
            {
                // calculate the freqByPhase only for the next cycle calculation indication
                CalcFreqByPhase();
                _isFreqByPhaseValid = true;
                _calcFreqByPhase = false;
            }
            // Sliding RMS over the current waveform followed directly by the follow waveform, so
            // windows near the end reach into the follow cycle.
            if (_calcRMSRW)
            {
                _halfCycleRMSRWValue = new List<double>();
                _rmsRWDurationList = new List<double>();
                float[] FirstWaveForm = _signal.SignalCycleWithFreq.WaveformValue;
                float[] SecWaveForm = _followSignal.SignalCycleWithFreq.WaveformValue;
                // Concatenation places the follow samples right after the current ones; for
                // example, two 8-sample waveforms give 16 samples.
                float[] allWaveForm = FirstWaveForm.Concat(SecWaveForm).ToArray<float>();
                double currSUM = 0.0D;
                // The window length comes from the first waveform alone; with 8 samples it is 4.
                int halfCycleNumPoint = FirstWaveForm.Length / 2;
                for (int WaveIndex = 0; WaveIndex < halfCycleNumPoint; WaveIndex++)
                {
                    currSUM += (allWaveForm[WaveIndex] * allWaveForm[WaveIndex]);
                }
                double RMS = Math.Sqrt(currSUM / halfCycleNumPoint);
                _halfCycleRMSRWValue.Add(RMS);
                double durationSample = _signal.SignalCycleWithFreq.CycleData.Duration / FirstWaveForm.Length;
                _rmsRWDurationList.Add(durationSample);
                // With 16 samples the helper runs steps 1 to 7, the last covering samples 7-10.
                // Together with the first window that makes 8 entries, one per sample of the
                // current cycle.
                CalcRMSRWForSignal(_halfCycleRMSRWValue, _rmsRWDurationList, durationSample, allWaveForm, ref currSUM, halfCycleNumPoint);

                _isHalfCycleRMSRWValid = true;
                _calcRMSRW = false;
            }
        }
        #region half cycle analasys based on current cicle length

        // calcPhasor, calcRMS, calcRMSFundamental, 
        // calcTHD, calcTHDOdd, calcTHDEven, calcKFactor, calcCrestFactor, calcRMSNonFundamental
        private void CalculateBasedOnFirstSignalOnly()
        {
            // Current-cycle-only path, used when there is no follow cycle or an equal one. Each
            // result array holds a single value, and each harmonic list a single entry.
            double frequency = _signal.SignalCycleWithFreq.Frequency;
            // Only the current channel is evaluated.
            _signal.SignalCycleWithFreq.SignalCycleVirtualChannel.CalculateRMSTHDKFCFHRMSPhasor(_calcRMS || _calcRMSFundamental || _calcRMSNonFundamental,
                                            _calcTHD, _calcTHDOdd, _calcTHDEven, _calcKFactor, _calcCrestFactor, _calcHRMS, _calcHRMSPercentage, _calcPhasor, _calcRMSRW, _calcHarmonicsAngle, _params.IncludeDCInRMS);

            if (_calcRMS)
            {
                double value = _signal.SignalCycleWithFreq.RMSValueWithDC;
                _halfCycleRMSValue = new double[1];
                _halfCycleRMSValue[0] = value;
                _isHalfCycleRMSValid = true;
                _calcRMS = false;
            }
            if (_calcRMSFundamental)
            {
                double value = _signal.SignalCycleWithFreq.RMSFundamentalValue;
                _halfCycleRMSFundamentalValue = new double[1];
                _halfCycleRMSFundamentalValue[0] = value;
                _isHalfCycleRMSFundamentalValid = true;
                _calcRMSFundamental = false;
            }
            if (_calcRMSNonFundamental)
            {
                double value = _signal.SignalCycleWithFreq.RMSNonFundamentalValue;
                _halfCycleRMSNonFundamentalValue = new double[1];
                _halfCycleRMSNonFundamentalValue[0] = value;
                _isHalfCycleRMSNonFundamentalValid = true;
                _calcRMSNonFundamental = false;
            }
            if (_calcTHD)
            {
                double value = _signal.SignalCycleWithFreq.THDValue;
                _halfCycleTHDValue = new double[1];
                _halfCycleTHDValue[0] = value;
                _isHalfCycleTHDValid = true;
                _calcTHD = false;
            }
            if (_calcTHDOdd)
            {
                double value = _signal.SignalCycleWithFreq.THDOddValue;
                _halfCycleTHDOddValue = new double[1];
                _halfCycleTHDOddValue[0] = value;
                _isHalfCycleTHDOddValid = true;
                _calcTHDOdd = false;
            }
            if (_calcTHDEven)
            {
                double value = _signal.SignalCycleWithFreq.THDEvenValue;
                _halfCycleTHDEvenValue = new double[1];
                _halfCycleTHDEvenValue[0] = value;
                _isHalfCycleTHDEvenValid = true;
                _calcTHDEven = false;
            }
            if (_calcKFactor)
            {
                double value = _signal.SignalCycleWithFreq.KFactorValue;
                _halfCycleKFactorValue = new double[1];
                _halfCycleKFactorValue[0] = value;
                _isHalfCycleKFactorValid = true;
                _calcKFactor = false;
            }
            if (_calcCrestFactor)
            {
                double value = _signal.SignalCycleWithFreq.CrestFactorValue;
                _halfCycleCrestFactorValue = new double[1];
                _halfCycleCrestFactorValue[0] = value;
                _isHalfCycleCrestFactorValid = true;
                _calcCrestFactor = false;
            }

            if (_calcHRMS)
            {
                _halfCycleHRMSValue = new List<double[]>();
                _harmonicsIndexesHRMS = new List<int[]>();
                double[] values;
                int[] indexes;
                _signal.SignalCycleWithFreq.GetAllHRMSValue(out indexes, out values);
                _halfCycleHRMSValue.Add(values);
                _harmonicsIndexesHRMS.Add(indexes);

                _isHalfCycleHRMSValid = true;
                _calcHRMS = false;
            }
            if (_calcHRMSPercentage)
            {
                _halfCycleHRMSPercentageValue = new List<double[]>();
                _harmonicsIndexesHRMSPercentage = new List<int[]>();
                double[] values;
                int[] indexes;
                _signal.SignalCycleWithFreq.GetAllHRMSPercentageValue(out indexes, out values);
                _halfCycleHRMSPercentageValue.Add(values);
                _harmonicsIndexesHRMSPercentage.Add(indexes);

                _isHalfCycleHRMSPrecentageValid = true;
                _calcHRMSPercentage = false;
            }


            if (_calcHarmonicsAngle)
            {
                _halfCycleHarmonicsAngleValue = new List<double[]>();
                _harmonicsIndexesHarmonicsAngle = new List<int[]>();
                double[][] values;
                int[] indexes;
                _signal.SignalCycleWithFreq.GetAllHarmonicsAngleValue(out indexes, out values);
                _halfCycleHarmonicsAngleValue.Add(values[1]);
                _harmonicsIndexesHarmonicsAngle.Add(indexes);

                _isHalfCycleHarmonicsAngleValid = true;
                _calcHarmonicsAngle = false;
            }
            if (_calcPhasor)
            {
                double value = _signal.SignalCycleWithFreq.PhasorValue;
                _halfCyclePhasorValue = new double[1];
                _halfCyclePhasorValue[0] = value;
                _isHalfCyclePhasorValid = true;
                _calcPhasor = false;
            }
            // No phase difference is computed here: both published values are the cycles' own
            // measured frequencies. Each signal's BaseReferenceFrequency is set to its own
            // frequency, which CalcFreqByPhase later reads.
            if (_calcFreqByPhase)
            {
                // With no follow cycle, the follow frequency is reported as 0.
                if (_followSignal == null)
                {
                    _freqByPhaseValueOfFollowSignal = 0.0d;
                    _freqByPhaseValueOfFirstSignal = _signal.SignalCycleWithFreq.Frequency;
                    _signal.SignalCycleWithFreq.BaseReferenceFrequency = _signal.SignalCycleWithFreq.Frequency;
                }
                else
                {
                    _freqByPhaseValueOfFollowSignal = _followSignal.SignalCycleWithFreq.Frequency;
                    _freqByPhaseValueOfFirstSignal = _signal.SignalCycleWithFreq.Frequency;
                    _signal.SignalCycleWithFreq.BaseReferenceFrequency = _signal.SignalCycleWithFreq.Frequency;
                    _followSignal.SignalCycleWithFreq.BaseReferenceFrequency = _followSignal.SignalCycleWithFreq.Frequency;
                    // CalcFreqByPhase reads IsFirstCycle of its current signal to choose how to
                    // set the base reference.
                    _followSignal.SignalCycleWithFreq.IsFirstCycle = false;
                }

                // Since this path computes no phase offset, the offset is reported as zero.
                _isFreqByPhaseDeltaFreqZero = true;
                _isFreqByPhaseValid = true;
                _calcFreqByPhase = false;
            }
            // Same sliding RMS as the other paths, starting from the current waveform.
            if (_calcRMSRW)
            {
                _halfCycleRMSRWValue = new List<double>();
                _rmsRWDurationList = new List<double>();
                float[] FirstWaveForm = _signal.SignalCycleWithFreq.WaveformValue;

                double currSUM = 0.0D;
                int halfCycleNumPoint = FirstWaveForm.Length / 2;
                for (int WaveIndex = 0; WaveIndex < halfCycleNumPoint; WaveIndex++)
                {
                    currSUM += (FirstWaveForm[WaveIndex] * FirstWaveForm[WaveIndex]);
                }
                double RMS = Math.Sqrt(currSUM / halfCycleNumPoint);
                _halfCycleRMSRWValue.Add(RMS);
                double durationSample = _signal.SignalCycleWithFreq.CycleData.Duration / FirstWaveForm.Length;
                _rmsRWDurationList.Add(durationSample);
                // With no follow cycle the helper walks the single waveform. An 8-sample waveform
                // gives steps 1 to 3, four entries in all.
                if (_followSignal == null)
                {
                    CalcRMSRWForSignal(_halfCycleRMSRWValue, _rmsRWDurationList, durationSample, FirstWaveForm, ref currSUM, halfCycleNumPoint);
                }
                else
                {
                    // With a follow cycle, the current waveform is appended to itself and walked
                    // in full. This gives one entry per sample of the current cycle, the same
                    // count as the weighted path.
                    float[] allWaveForm = FirstWaveForm.Concat(FirstWaveForm).ToArray<float>();
                    CalcRMSRWForSignal(_halfCycleRMSRWValue, _rmsRWDurationList, durationSample, allWaveForm, ref currSUM, halfCycleNumPoint);
                }
                _isHalfCycleRMSRWValid = true;
                _calcRMSRW = false;
            }
        }
        /// <summary>
        /// Derives frequency from the drift of the fundamental's phase between the current and
        /// follow cycles. It first sets the follow cycle's BaseReferenceFrequency, then turns the
        /// wrapped phase difference into a frequency offset and stores it as the follow cycle's
        /// DeltaFreq. Finally it publishes base plus offset for both cycles. Both callers reach it
        /// only on the non-equal path, where _followSignal is set.
        /// </summary>
        private void CalcFreqByPhase()
        {
            double followFrequency = _followSignal.SignalCycleWithFreq.Frequency;
            double cycleFrequency = _signal.SignalCycleWithFreq.Frequency;
            _isFreqDiffrent = true;
            // When the frequencies differ, the follow cycle is flagged as a first cycle. Its base
            // reference is the current frequency when _isTake2CycleForFrequencyToSync is true,
            // otherwise the mean of both; 50 and 50.2 give 50.1.
            if (cycleFrequency != followFrequency)
            {
                _followSignal.SignalCycleWithFreq.IsFirstCycle = true;
                if (_isTake2CycleForFrequencyToSync)
                {
                    _followSignal.SignalCycleWithFreq.BaseReferenceFrequency = cycleFrequency;
                }
                else // old calc - its better to take only the one cycle for now
                {
                    _followSignal.SignalCycleWithFreq.BaseReferenceFrequency = (cycleFrequency + followFrequency) / 2;
                }

            }
            else if (_signal.SignalCycleWithFreq.IsFirstCycle && _isTake2CycleForFrequencyToSync)
            {
                // Equal frequencies right after a first cycle: the follow base is the mean of the
                // current base reference and the follow frequency, so 50.1 and 50.2 give 50.15.
                _followSignal.SignalCycleWithFreq.BaseReferenceFrequency = (_signal.SignalCycleWithFreq.BaseReferenceFrequency + followFrequency) / 2;
            }
            else
            {
                // Otherwise the follow cycle's own frequency becomes its base.
                _followSignal.SignalCycleWithFreq.BaseReferenceFrequency = followFrequency;
            }
            double cylceReal = _signal.SignalCycleWithFreq.CycleData.FundamentalReal;
            double cycleImag = _signal.SignalCycleWithFreq.CycleData.FundamentalImage;
            double followReal = _followSignal.SignalCycleWithFreq.CycleData.FundamentalReal;
            double followImage = _followSignal.SignalCycleWithFreq.CycleData.FundamentalImage;
            // Stays 0 when both fundamentals have identical real and imaginary parts, because the
            // block below is then skipped.
            double deltaFreq = 0.0;
            if ((cylceReal != followReal) || (cycleImag != followImage)) // sync cycle, not error between the cycles (cycle #-2, cycle #-1)
            {
                // Each fundamental's phase comes from its real and imaginary parts and is wrapped
                // into -π to π, so the difference stays within one turn.
                double cyclePhaseAngle = Math.Atan2(cycleImag, cylceReal);
                cyclePhaseAngle = AngleUtility.GetAngleBetweenMinusPIToPI(cyclePhaseAngle);
                double followPhaseAngle = AngleUtility.GetAngleBetweenMinusPIToPI(Math.Atan2(followImage, followReal));
                double deltaPhaseAngle = AngleUtility.GetAngleBetweenMinusPIToPI(followPhaseAngle - cyclePhaseAngle);
                // A drift of Δ radians over one follow cycle is an offset of Δ · f / 2π Hz; for
                // example, Δ = 0.1 at 50 Hz gives about 0.796 Hz.
                double deltaFreqFollowTo22 = (deltaPhaseAngle * followFrequency) / TWO_PI;
                // Checked on the raw offset, before the small-angle threshold below is applied.
                _isFreqByPhaseDeltaFreqZero = (deltaFreqFollowTo22 == 0);
                _freqByPhaseValueOfFollowSignal = followFrequency + deltaFreqFollowTo22;
                _freqByPhaseValueOfFirstSignal = cycleFrequency;
                deltaPhaseAngle = AngleUtility.GetAngleBetweenMinusPIToPI(followPhaseAngle - cyclePhaseAngle);

                // Drifts below MINIMUM_CHANGE_OF_DELTA_PHASE are treated as no drift.
                if (Math.Abs(deltaPhaseAngle) < MINIMUM_CHANGE_OF_DELTA_PHASE)
                {
                    deltaPhaseAngle = 0.0;
                }
                deltaFreq = (deltaPhaseAngle * followFrequency) / TWO_PI;
            }

            // Stored on the follow cycle. For the current cycle, the lines below read whatever
            // DeltaFreq it already holds.
            _followSignal.SignalCycleWithFreq.DeltaFreq = deltaFreq;
            // The final follow value is its base reference plus the thresholded offset, replacing
            // the value set inside the block above.
            _freqByPhaseValueOfFollowSignal = _followSignal.SignalCycleWithFreq.BaseReferenceFrequency + deltaFreq;
            // When the current cycle's base reference is 0, its measured frequency is used as the
            // base instead.
            if (_signal.SignalCycleWithFreq.BaseReferenceFrequency != 0.0)
            {
                _freqByPhaseValueOfFirstSignal = _signal.SignalCycleWithFreq.BaseReferenceFrequency + _signal.SignalCycleWithFreq.DeltaFreq;
            }
            else
            {
                _freqByPhaseValueOfFirstSignal = cycleFrequency + _signal.SignalCycleWithFreq.DeltaFreq;
            }
        }

        /// <summary>
        /// Another frequency estimate, taken from rising zero crossings of the current cycle's
        /// fundamental waveform. The time between consecutive crossings gives the frequency. The
        /// last crossing time, its index, the point count and the estimate are then passed to the
        /// follow cycle, so the next measurement can start from that crossing.
        /// </summary>
        private void CalcFreqByPhaseBasedOnWabeform()
        {
            // The fundamental waveform is computed first and then scanned for crossings.
            _signal.SignalCycleWithFreq.CalculateWaveformFundamental();
            float[] zeroCross = _signal.SignalCycleWithFreq.WaveformFundamentalValue;
            long[] tStart;
            long[] tEnd;
            // Start and end time for each point of the fundamental waveform.
            _signal.GetWaveFormTimes(zeroCross.Length, out tStart, out tEnd);

            // Starts from the crossing time carried on the current cycle. A value of 0 makes the
            // first crossing found report the cycle's measured frequency instead of an interval.
            long lastCrossTimeStamp = _signal.SignalCycleWithFreq.lastCrossTimestamp;
            int lastCrossCounter = -1;
            for (int i = 0; i < zeroCross.Length - 1; i++)
            {
                // A non-positive product means the sign changes, or a sample is zero, between
                // points i and i+1.
                if ((zeroCross[i] * zeroCross[i + 1]) <= 0.0f)
                {
                    // Keeps only upward crossings: from negative, from zero into positive, or from
                    // negative to exactly zero. A falling pair such as 1 then -1 is ignored, and
                    // so are two zeros in a row.
                    if (zeroCross[i] < 0.0f || (zeroCross[i] == 0.0f && zeroCross[i + 1] > 0.0f) || (zeroCross[i + 1] == 0.0f && zeroCross[i] < 0.0f))
                    {
                        // The crossing time is the midpoint of point i's interval; a start of 1000
                        // and an end of 1100 give 1050.
                        long currentTimestamp = tStart[i] + ((tEnd[i] - tStart[i]) / 2);
                        lastCrossCounter = i;
                        if (lastCrossTimeStamp != 0)
                        {
                            // Frequency is the reciprocal of the seconds between this crossing and
                            // the previous one; crossings 0.02 s apart give 50 Hz. Each later
                            // crossing overwrites the value, so the last pair found decides the
                            // result.
                            double tFreq = 1 / TelroLor.PQZTimeSpan.FromPQZTicks(currentTimestamp - lastCrossTimeStamp).TotalSeconds;
                            _freqByPhaseValueOfFirstSignal = tFreq;
                        }
                        else
                        {
                            _freqByPhaseValueOfFirstSignal = _signal.SignalCycleWithFreq.Frequency;
                        }
                        // This crossing becomes the reference for the next one.
                        lastCrossTimeStamp = currentTimestamp;
                    }
                }
            }
            // Hands the estimate and crossing state to the follow cycle. With no follow cycle, the
            // estimate stays only in _freqByPhaseValueOfFirstSignal.
            if (_followSignal != null)
            {
                _followSignal.SignalCycleWithFreq.BaseReferenceFrequency = _freqByPhaseValueOfFirstSignal;
                _followSignal.SignalCycleWithFreq.lastCrossTimestamp = lastCrossTimeStamp;
                _followSignal.SignalCycleWithFreq.lastCrossCounter = lastCrossCounter;
                _followSignal.SignalCycleWithFreq.NumberOfPointsInWaveform = zeroCross.Length;
            }
        }

        #endregion
        #endregion
    }
}
