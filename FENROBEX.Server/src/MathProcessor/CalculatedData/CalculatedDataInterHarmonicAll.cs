/*
 * Collects one summary interval of interharmonic data at a time: amplitude, angle and phasor angle
 * per cycle, indexed directly by interharmonic number. When the interval closes, it becomes one
 * entry in a set of parallel per-interval lists holding min, max and RMS or vector-average values.
 * AddQuantity must run first, because it picks the pair of summation delegates that SummUpAll and
 * SummUpAmplitude invoke for each cycle before adding that cycle's duration. Closing a summary
 * appends the open arrays to the lists and calls ResetValues. The binary getters read the
 * still-open per-cycle data and pad it to _numberOfCycles, while the summary getters walk the
 * closed lists, where one index means one interval.
 */
#region Using Directives

using FENROBEX.Data.MathProcessor;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Server.MathProcessor.ClassACalculation.Signals;
using FENROBEX.Server.MathProcessor.ComputedSignals;
using FENROBEX.Server.MathProcessor.Enums;

using System;
using System.Collections.Generic;

#endregion Using Directives

namespace FENROBEX.Server.MathProcessor.CalculatedData
{
    /// <summary>
    /// All 512 / 1024 harmonics
    /// </summary>
    public class CalculatedDataInterHarmonicAll : ICalculatedData
    {
        #region privates members

        /// <summary>
        /// Size of the per-interharmonic arrays when the base frequency is Base50. Each index is
        /// used directly as the interharmonic number, so an incoming InterNumber must be below this
        /// bound.
        /// </summary>
        private const int MAX_NUMBER_OF_INTER_HARMONICS_50HZ = 512;
        /// <summary>
        /// Size used for Base60. A frequency that is neither Base50 nor Base60 leaves
        /// _numberOfInterHarmonics at zero, so every per-index array is empty and any incoming
        /// InterNumber indexes out of range.
        /// </summary>
        private const int MAX_NUMBER_OF_INTER_HARMONICS_60HZ = 1024;

        /// <summary>
        /// Target length for every per-cycle vector the binary getters return. Shorter lists are
        /// padded at the front up to this count, and longer lists are returned as they are, so a
        /// vector holds whichever is larger. It is only set through UpdateNumOfCycles.
        /// </summary>
        protected int _numberOfCycles;
        /// <summary>
        /// Fixed by the constructor from the base frequency. It is the length of every
        /// per-interharmonic array and the bound of every loop, so an index j in any array is
        /// interharmonic number j.
        /// </summary>
        protected int _numberOfInterHarmonics;

        /// <summary>
        /// Interharmonic numbers seen in the current summary through the min/max paths only. The
        /// average-only and vector-only paths never add to it, so when they run alone its count
        /// stays zero and the binary getters treat the interval as all zeros.
        /// </summary>
        protected HashSet<int> _activeInterHarmonics;

        /// <summary>
        /// One list per interharmonic holding one value per summed cycle. Every interharmonic gets
        /// a value on every call, with 0 for an absent amplitude and NaN for an absent angle, so
        /// all lists keep the same length.
        /// </summary>
        protected List<double>[] _amplitudeData;

        //summary values
        private double[] _maxValueAmplitude;

        /// <summary>
        /// Null until a min/max path allocates it. Both close methods test it for null to decide
        /// whether the zero-minimum rule applies, and the binary getters test it to decide whether
        /// to set MinValue at all.
        /// </summary>
        protected double[] _minValueAmplitude;
        /// <summary>
        /// Running sum of amplitude squared times duration per interharmonic. The RMS at close is
        /// sqrt(sum / total duration), for example (4*4*0.2 + 2*2*0.2) / 0.4 = 10, giving about
        /// 3.162.
        /// </summary>
        protected double[] _sumAmplitudeValues;

        /// <summary>
        /// Filled only by the full vector path, SummUpVectors, which appends NaN for an
        /// interharmonic absent from a cycle. The amplitude-only vector path leaves these lists
        /// untouched.
        /// </summary>
        protected List<double>[] _angleData;
        /// <summary>
        /// Starts at double.MinValue for every index, so any real angle replaces it. The summary
        /// getters treat a value still at MinValue as "no angle seen" and skip it or report NaN.
        /// </summary>
        protected double[] _maxValueAngle;
        /// <summary>
        /// Starts at double.MaxValue, the mirror of the max marker. Summary getters compare against
        /// MaxValue to detect an interval in which no angle arrived.
        /// </summary>
        protected double[] _minValueAngle;
        /// <summary>
        /// Amplitude-weighted sine and cosine sums of the angle. Atan2 of these gives a
        /// vector-average angle that stays correct across the wrap at 2*pi. Cycles whose angle is
        /// NaN are left out of both sums.
        /// </summary>
        protected double[] _angleSumSin;
        /// <summary>
        /// Paired index by index with _angleSumSin. Both are allocated in the same block and
        /// cleared together, so either both are null or neither is.
        /// </summary>
        protected double[] _angleSumCos;

        /// <summary>
        /// Same layout and NaN rule as _angleData, but filled from PhasorAngle. Only SummUpVectors
        /// appends to it.
        /// </summary>
        protected List<double>[] _phasorAngleData;
        /// <summary>
        /// Uses the same MinValue marker as the angle maximum, and the Phasor_Angle summary
        /// branches test for it in the same way.
        /// </summary>
        protected double[] _maxValuePhasorAngle;

        /// <summary>
        /// Uses the MaxValue marker, like the angle minimum, until a real phasor angle arrives.
        /// </summary>
        protected double[] _minValuePhasorAngle;
        /// <summary>
        /// Amplitude-weighted sine and cosine sums of the phasor angle. At close they are turned
        /// into an average with Atan2, exactly like the angle sums.
        /// </summary>
        protected double[] _phasorAngleSumSin;
        protected double[] _phasorAngleSumCos;

        /// <summary>
        /// Per-interharmonic flag for the open summary. It starts as AllZeros and becomes
        /// StandardData once any cycle delivers that interharmonic. It is null between summaries
        /// and is created lazily on the first SummUp call.
        /// </summary>
        protected DataMode[] _mode; //CycleMode [512 / 1024 elements] interHarmonics array

        protected int _counter;
        /// <summary>
        /// Total time of the cycles summed into the open summary. It is the divisor for the RMS at
        /// close and the first-cycle test for the min/max paths, and it returns to 0 in Reset and
        /// ResetValues.
        /// </summary>
        private double _durationInSeconds;
        /// <summary>
        /// These three flags are set only by AddQuantity and are never cleared by Reset or
        /// ResetValues, so the chosen delegates survive both resets.
        /// </summary>
        protected bool _doVctor;
        protected bool _doMinMax;
        protected bool _doAvg;
        /// <summary>
        /// Copied into _statusList when a summary closes, then set back to Ok by ResetValues. A
        /// status set through the property therefore applies only to the summary that is open at
        /// the time.
        /// </summary>
        protected CalculatedStatus _status;

        protected AvgCalculationType _avgType;

        /// <summary>
        /// Per-interval lists. Each close appends one entry, and an appended min or max array is
        /// null when that quantity was not collected in the interval.
        /// </summary>
        protected List<double[]> _amplitudeMaxValueList;
        protected List<double[]> _amplitudeMinValueList;
        protected List<double[]> _amplitudeAvgValueList;

        /// <summary>
        /// Only CloseSummaryAngleAndAmplitude appends to the three angle lists. The amplitude-only
        /// close never touches them.
        /// </summary>
        protected List<double[]> _angleMaxValueList;
        protected List<double[]> _angleMinValueList;
        protected List<double[]> _angleAvgValueList;

        /// <summary>
        /// Phasor counterparts of the angle lists, appended at the same point in
        /// CloseSummaryAngleAndAmplitude and with the same null possibility.
        /// </summary>
        protected List<double[]> _phasorAngleMaxValueList;
        protected List<double[]> _phasorAngleMinValueList;
        protected List<double[]> _phasorAngleValueAvgList;

        /// <summary>
        /// Its Count is the number of closed intervals, and every summary getter loops over it.
        /// Entry i tells which interharmonics had data in interval i.
        /// </summary>
        protected List<DataMode[]> _modeList;
        /// <summary>
        /// One status per closed interval, in the same order as _modeList. It is exposed as-is
        /// through StatusList.
        /// </summary>
        protected List<CalculatedStatus> _statusList;
        /// <summary>
        /// One flag per closed interval. The AC_Magnitude summary branches test it to emit a single
        /// zero value in place of per-interharmonic values.
        /// </summary>
        protected List<bool> _isAllZeroesList;

        /// <summary>
        /// True only while an interharmonic has appeared in every cycle since the summary opened.
        /// At close, a false or missing entry forces the minimum amplitude to 0, because a cycle
        /// without the interharmonic counts as amplitude 0.
        /// </summary>
        protected Dictionary<int, bool> _isHarmonicDataExistsFOrAllSummaryDuration;

        /// <summary>
        /// Interharmonic numbers that were present in the first cycle of the summary. Only these
        /// can later be marked false in _isHarmonicDataExistsFOrAllSummaryDuration.
        /// </summary>
        protected HashSet<int> _existsDurationHarmonicList;

        #endregion privates members

        #region delegate

        /// <summary>
        /// Both delegates are chosen in AddQuantity from the set of requested quantities. Calling
        /// SummUpAll or SummUpAmplitude before any AddQuantity throws, because the delegate is
        /// still null.
        /// </summary>
        private delegate void delegate_SummUp(Dictionary<int, SignalInterHarmonic> interHarmonicValues, double duration);

        /// <summary>
        /// Invoked by SummUpAll for each cycle. It handles amplitude, angle and phasor angle.
        /// </summary>
        private delegate_SummUp DelgateSummUp;
        /// <summary>
        /// Invoked by SummUpAmplitude. Every target of this delegate ignores angles.
        /// </summary>
        private delegate_SummUp DelgateSummUpAmplitude;

        #endregion delegate

        #region Constructor

        /// <summary>
        /// The AvgCalculationType is stored, but nothing in this class branches on it.
        /// </summary>
        public CalculatedDataInterHarmonicAll(AvgCalculationType avgType, BaseFrequencyEnum freq)
        {
            _avgType = avgType;

            if (freq == BaseFrequencyEnum.Base50Freq)
                _numberOfInterHarmonics = MAX_NUMBER_OF_INTER_HARMONICS_50HZ;
            else if (freq == BaseFrequencyEnum.Base60Freq)
                _numberOfInterHarmonics = MAX_NUMBER_OF_INTER_HARMONICS_60HZ;

            // Reset sizes every per-interharmonic list from _numberOfInterHarmonics, so it must
            // run after that value is set.
            Reset();
        }

        #endregion Constructor

        #region ICalculatedData Members

        /// <summary>
        /// Each call adds a quantity and then re-picks the summation delegates from the combined
        /// flags. Min and Max share one flag, so asking for either one enables both.
        /// </summary>
        public void AddQuantity(QuantityEnum quantity)
        {
            // Quantities other than Vector, QMIN, QMAX and QAVG fall through the switch without
            // effect, but the delegate selection below still runs with the unchanged flags.
            switch (quantity)
            {
                case QuantityEnum.Vector:
                    _doVctor = true;
                    // The null checks keep existing per-cycle lists. Reset has already created
                    // them, so a repeated Vector request does not drop collected data.
                    if (_amplitudeData == null)
                    {
                        // Each of the three per-cycle lists is created with one empty list per
                        // interharmonic, so the vector paths can append without null checks.
                        _amplitudeData = new List<double>[_numberOfInterHarmonics];
                        for (int i = 0; i < _numberOfInterHarmonics; i++)
                        {
                            _amplitudeData[i] = new List<double>();
                        }
                    }
                    if (_angleData == null)
                    {
                        _angleData = new List<double>[_numberOfInterHarmonics];
                        for (int i = 0; i < _numberOfInterHarmonics; i++)
                        {
                            _angleData[i] = new List<double>();
                        }
                    }
                    if (_phasorAngleData == null)
                    {
                        _phasorAngleData = new List<double>[_numberOfInterHarmonics];
                        for (int i = 0; i < _numberOfInterHarmonics; i++)
                        {
                            _phasorAngleData[i] = new List<double>();
                        }
                    }
                    break;

                case QuantityEnum.QMIN:
                case QuantityEnum.QMAX:
                    _doMinMax = true;
                    break;

                // Avg enables both the RMS amplitude sums and the weighted angle sums. Which of
                // these get allocated depends on whether the full or the amplitude-only path runs.
                case QuantityEnum.QAVG:
                    _doAvg = true;
                    break;
            }

            // Exactly one of the seven non-empty flag combinations matches, so the delegates
            // always follow the latest full set of flags.
            if (_doVctor == true && _doMinMax == false && _doAvg == false)
            {
                // Vector alone stores only per-cycle values. No bounds or sums are allocated, so
                // at close the average arrays stay 0 and the min/max entries added to the lists
                // are null.
                DelgateSummUp = SummUpVectors;
                DelgateSummUpAmplitude = SummUpVectorsAmplitude;
            }
            // MinMax alone allocates the bounds but not the sums, so the closed average arrays are
            // all 0 for this combination.
            if (_doVctor == false && _doMinMax == true && _doAvg == false)
            {
                DelgateSummUp = SummUpMinMax;
                DelgateSummUpAmplitude = SummUpMinMaxAmplitude;
            }
            // The combined methods call the single ones in a fixed order. Both see the same
            // _durationInSeconds, because the duration is added only after the delegate returns.
            if (_doVctor == true && _doMinMax == true && _doAvg == false)
            {
                DelgateSummUp = SummUpVectorsAndMinMax;
                DelgateSummUpAmplitude = SummUpVectorsAndMinMaxAmplitude;
            }

            // Avg alone builds sums but no bounds, so both close methods skip the zero-minimum
            // rule, because _minValueAmplitude stays null.
            if (_doVctor == false && _doMinMax == false && _doAvg == true)
            {
                DelgateSummUp = SummUpAvarage;
                DelgateSummUpAmplitude = SummUpAvarageAmplitude;
            }
            // With Vector and Avg the per-cycle lists and the weighted sums are both filled, and
            // _activeInterHarmonics stays empty.
            if (_doVctor == true && _doMinMax == false && _doAvg == true)
            {
                DelgateSummUp = SummUpVectorsAndAvg;
                DelgateSummUpAmplitude = SummUpVectorsAndAvgAmplitude;
            }
            // The full path uses a single merged method that updates bounds and sums in one pass.
            // The amplitude path chains the two separate amplitude methods instead.
            if (_doVctor == false && _doMinMax == true && _doAvg == true)
            {
                DelgateSummUp = SummUpMinMaxAndAvg;
                DelgateSummUpAmplitude = SummUpMinMaxAndAvgAmplitude;
            }
            // All three collectors run for each cycle. SummUpMinMax allocates the bounds and
            // SummUpAvarage allocates the sums.
            if (_doVctor == true && _doMinMax == true && _doAvg == true)
            {
                DelgateSummUp = SummUpVectorsAndMinMaxAndAvg;
                DelgateSummUpAmplitude = SummUpVectorsAndMinMaxAndAvgAmplitude;
            }
        }

        /// <summary>
        /// Only stores the padding target. Nothing is reallocated, so it can change between calls
        /// to the binary getters.
        /// </summary>
        public void UpdateNumOfCycles(int numOfCycles)
        {
            _numberOfCycles = numOfCycles;
        }

        /// <summary>
        /// Adds one cycle of the given duration to the open summary. When doCloseSummary is true,
        /// the summary is closed and all accumulators are cleared. The duration is added after the
        /// delegate runs, so inside it a zero _durationInSeconds means this is the first cycle.
        /// </summary>
        public void SummUpAll(Dictionary<int, SignalInterHarmonic> interHarmonicValues, double duration, bool doCloseSummary)
        {
            // _mode is null after each close and after Reset. The first cycle of a new summary
            // therefore gets a fresh array in which every interharmonic starts as AllZeros.
            if (_mode == null)
                ResetMode();

            DelgateSummUp(interHarmonicValues, duration);

            // For example, three cycles of 0.2 s give 0.6 s, which becomes the divisor for the
            // RMS. A cycle with duration 0 leaves the total at 0, so the min/max paths treat the
            // next cycle as the first one again.
            _durationInSeconds += duration;
            // The close runs after the duration is added, so the cycle passed with doCloseSummary
            // is part of the interval it closes.
            if (doCloseSummary)
                CloseSummaryAngleAndAmplitude();
        }

        /// <summary>
        /// Moves the open summary into the per-interval lists and then clears the accumulators. The
        /// min/max and mode arrays go in by reference, which is safe only because ResetValues
        /// replaces them with new arrays instead of clearing them in place.
        /// </summary>
        public virtual void CloseSummaryAngleAndAmplitude()
        {
            #region angle and phasor angle

            // The bound arrays go in by reference and are null when min/max was not collected. The
            // next summary allocates new arrays because ResetValues nulls these fields.
            _angleMinValueList.Add(_minValueAngle);
            _angleMaxValueList.Add(_maxValueAngle);

            _phasorAngleMinValueList.Add(_minValuePhasorAngle);
            _phasorAngleMaxValueList.Add(_maxValuePhasorAngle);

            // New arrays for each close. Indices without StandardData keep the default 0 in all
            // three.
            double[] amplitudeAvg = new double[_numberOfInterHarmonics];
            double[] angleAvg = new double[_numberOfInterHarmonics];
            double[] phasorAngleAvg = new double[_numberOfInterHarmonics];

            // Becomes false as soon as any interharmonic has StandardData. An all-zero interval is
            // reported later as a single zero value.
            bool isAllZeros = true;
            // One pass covers every interharmonic, applying the minimum rule and computing the
            // averages for those that had data.
            for (int i = 0; i < _numberOfInterHarmonics; i++)
            {
                // An interharmonic missing from any cycle has a minimum of 0, not the smallest
                // value seen in the cycles where it did appear.
                if (_minValueAmplitude != null)
                {
                    // TryGetValue fails for an interharmonic never seen in the first cycle. For
                    // example, one with amplitudes 3 and 4 in cycles 1 and 2 but absent in cycle 3
                    // has its flag set to false in cycle 3, so its minimum becomes 0 here.
                    bool resBool;
                    if (!_isHarmonicDataExistsFOrAllSummaryDuration.TryGetValue(i, out resBool) || !resBool)
                        _minValueAmplitude[i] = (double)0;
                }

                // _angleSumSin and the other sums are only allocated when Avg was requested. If
                // StandardData is set without them, for example with Vector or MinMax alone, the
                // averages are left at 0.
                if (_mode[i] == DataMode.StandardData)
                {
                    // One StandardData entry is enough to make the interval reportable per
                    // interharmonic instead of as a single zero.
                    isAllZeros = false;
                    if (_sumAmplitudeValues == null)
                        continue;
                    double amplitudeEffectiveValue = (double)0;
                    // With no time accumulated, the RMS stays 0 here. CloseSummaryAmplitude uses
                    // NaN in the same case.
                    if (_durationInSeconds != 0)
                    {
                        amplitudeEffectiveValue = _sumAmplitudeValues[i] / _durationInSeconds;
                        amplitudeEffectiveValue = Math.Sqrt(amplitudeEffectiveValue);
                    }
                    // For example, a sum of 1.8 over 0.6 s gives sqrt(3), about 1.732, stored for
                    // this interharmonic.
                    amplitudeAvg[i] = amplitudeEffectiveValue;
                    #region angle

                    // The NaN start value is overwritten straight away. Only the check after
                    // normalization can turn the result back into NaN.
                    double angle = Double.NaN;
                    double local_angleSumSin = _angleSumSin[i];
                    double local_angleSumCos = _angleSumCos[i];
                    // Atan2 of the weighted sums is the direction of the summed vectors. For
                    // example, angles 0 and pi/2 with amplitude 1 each give sums sin 1 and cos 1,
                    // so the average is pi/4.
                    angle = Math.Atan2(local_angleSumSin, local_angleSumCos);
                    // Atan2 returns a value in (-pi, pi]. It is mapped to [0, 2*pi) so it compares
                    // with the per-cycle angles. Atan2(0, 0) gives 0, so an interharmonic whose
                    // angles were all NaN averages to angle 0.
                    angle = AngleUtility.GetAngleBetweenZeroAnd2PI(angle);
                    // double.MaxValue and double.MinValue serve as the no-data markers for the
                    // bounds. An average equal to either is stored as NaN, so it is never mistaken
                    // for a marker.
                    if (angle == Double.MaxValue || angle == Double.MinValue)
                        angle = Double.NaN;

                    angleAvg[i] = angle;

                    #endregion angle

                    #region phasor angle

                    // Same vector averaging as the angle, applied to the phasor sums. The same 0
                    // result holds when every phasor angle was NaN.
                    double phasorAngle = Double.NaN;
                    double local_phasorAngleSumSin = _phasorAngleSumSin[i];
                    double local_phasorAngleSumCos = _phasorAngleSumCos[i];
                    phasorAngle = Math.Atan2(local_phasorAngleSumSin, local_phasorAngleSumCos);
                    phasorAngle = AngleUtility.GetAngleBetweenZeroAnd2PI(phasorAngle);

                    // Same marker-to-NaN conversion as for the angle average.
                    if (phasorAngle == Double.MaxValue || phasorAngle == Double.MinValue)
                        phasorAngle = Double.NaN;

                    phasorAngleAvg[i] = phasorAngle;

                    #endregion phasor angle
                }
            }

            // This close always appends one entry to each average list, even when averages were
            // not collected, so here the average lists grow in step with _modeList.
            _amplitudeAvgValueList.Add(amplitudeAvg);
            _angleAvgValueList.Add(angleAvg);
            _phasorAngleValueAvgList.Add(phasorAngleAvg);
            #endregion angle and phasor angle

            // Null when no min/max path ran. The minimum array has already had the zero-minimum
            // rule applied above.
            _amplitudeMinValueList.Add(_minValueAmplitude);
            _amplitudeMaxValueList.Add(_maxValueAmplitude);
            // _mode goes in by reference. ResetValues then nulls the field, so the next SummUp
            // creates a new array and the stored one stays as it is.
            _modeList.Add(_mode);
            _statusList.Add(_status);
            // Stored per interval so the summary getters can choose between the single-zero output
            // and the per-interharmonic output.
            _isAllZeroesList.Add(isAllZeros);

            // ResetValues clears only the open-summary state. Closed lists, flags, delegates and
            // _numberOfCycles are kept.
            ResetValues();
        }

        /// <summary>
        /// Builds one column per cycle: for every interharmonic an amplitude, an angle and a phasor
        /// angle, which are appended to the per-cycle lists.
        /// </summary>
        protected void SummUpVectors(Dictionary<int, SignalInterHarmonic> interHarmonicValues, double duration)
        {
            // Fresh arrays for each cycle. Amplitudes default to 0, so an absent interharmonic
            // records 0 for this cycle.
            double[] amplitudes = new double[_numberOfInterHarmonics];
            double[] angles = new double[_numberOfInterHarmonics];
            double[] phasorAngles = new double[_numberOfInterHarmonics];

            for (int i = 0; i < _numberOfInterHarmonics; i++)
            {
                // Absent interharmonics keep amplitude 0 and angle NaN for this cycle, which marks
                // them as missing without shortening the per-cycle lists.
                phasorAngles[i] = Double.NaN;
                angles[i] = Double.NaN;
            }

            // Only the values are read. The interharmonic number comes from InterNumber, not from
            // the dictionary key.
            foreach (var interHarmonicSignal in interHarmonicValues.Values)
            {
                int interNumber = interHarmonicSignal.InterNumber;

                double amplitude = interHarmonicSignal.Amplitude;
                double angle = interHarmonicSignal.Angle;
                double phasorAngle = interHarmonicSignal.PhasorAngle;

                // InterNumber is used directly as an index and must lie in [0,
                // _numberOfInterHarmonics).
                amplitudes[interNumber] = amplitude;
                angles[interNumber] = angle;
                phasorAngles[interNumber] = phasorAngle;

                // Setting StandardData is what later makes the getters and the close methods
                // report this interharmonic.
                _mode[interNumber] = DataMode.StandardData;
            }

            // Appending for every index, present or not, keeps all per-cycle lists as long as the
            // number of cycles summed so far.
            for (int i = 0; i < _numberOfInterHarmonics; i++)
            {
                _amplitudeData[i].Add(amplitudes[i]);
                _angleData[i].Add(angles[i]);
                _phasorAngleData[i].Add(phasorAngles[i]);
            }
        }

        /// <summary>
        /// Tracks per-interharmonic amplitude and angle bounds for the open summary, together with
        /// which interharmonics have appeared in every cycle.
        /// </summary>
        protected void SummUpMinMax(Dictionary<int, SignalInterHarmonic> interHarmonicValues, double duration)
        {
            // The arrays are allocated on the first call after a reset. The amplitude bounds start
            // at 0, while the angle bounds use MinValue and MaxValue as markers meaning nothing
            // has been seen yet. The getters test for these markers.
            if (_maxValueAmplitude == null)
            {
                _maxValueAmplitude = new double[_numberOfInterHarmonics];
                _minValueAmplitude = new double[_numberOfInterHarmonics];

                _maxValueAngle = new double[_numberOfInterHarmonics];
                _minValueAngle = new double[_numberOfInterHarmonics];

                _maxValuePhasorAngle = new double[_numberOfInterHarmonics];
                _minValuePhasorAngle = new double[_numberOfInterHarmonics];

                for (int i = 0; i < _numberOfInterHarmonics; i++)
                {
                    _maxValueAmplitude[i] = 0;
                    _minValueAmplitude[i] = 0;

                    _maxValueAngle[i] = double.MinValue;
                    _minValueAngle[i] = double.MaxValue;

                    _maxValuePhasorAngle[i] = double.MinValue;
                    _minValuePhasorAngle[i] = double.MaxValue; ;
                }
            }

            // Collects the interharmonic numbers of this cycle, so the set from the first cycle
            // can be checked against it below.
            HashSet<int> existsHarmonicsInCurrDuration = new HashSet<int>();

            foreach (var interHarmonicSignal in interHarmonicValues.Values)
            {
                // InterNumber indexes the bound arrays directly and must lie below
                // _numberOfInterHarmonics.
                int iterNumber = interHarmonicSignal.InterNumber;
                existsHarmonicsInCurrDuration.Add(iterNumber);

                double amplitude = interHarmonicSignal.Amplitude;
                double angle = interHarmonicSignal.Angle;
                double phasorAngle = interHarmonicSignal.PhasorAngle;

                // On the first cycle the amplitude bounds are taken straight from the value,
                // because the initial 0 would otherwise win every minimum.
                if (_durationInSeconds != 0)
                {
                    // For an interharmonic first seen after cycle 1, the bounds are still the
                    // initial 0. For example, a first value of 1.5 in cycle 2 makes the maximum
                    // 1.5 while the minimum stays 0.
                    if (_maxValueAmplitude[iterNumber] < amplitude)
                        _maxValueAmplitude[iterNumber] = amplitude;

                    if (_minValueAmplitude[iterNumber] > amplitude)
                        _minValueAmplitude[iterNumber] = amplitude;
                }
                else
                {
                    _maxValueAmplitude[iterNumber] = amplitude;
                    _minValueAmplitude[iterNumber] = amplitude;

                    // Only first-cycle interharmonics get a true flag. Cycles that follow can only
                    // turn it false.
                    _isHarmonicDataExistsFOrAllSummaryDuration[iterNumber] = true;
                    _existsDurationHarmonicList.Add(iterNumber);
                }

                // A NaN angle compares false both ways, so it never changes the angle bounds.
                if (_maxValueAngle[iterNumber] < angle)
                    _maxValueAngle[iterNumber] = angle;

                if (_minValueAngle[iterNumber] > angle)
                    _minValueAngle[iterNumber] = angle;

                // Phasor bounds follow the same rule, so a NaN phasor angle leaves them at their
                // markers.
                if (_maxValuePhasorAngle[iterNumber] < phasorAngle)
                    _maxValuePhasorAngle[iterNumber] = phasorAngle;

                if (_minValuePhasorAngle[iterNumber] > phasorAngle)
                    _minValuePhasorAngle[iterNumber] = phasorAngle;

                // Marks the interharmonic as present for this summary, which affects the close and
                // both binary getters.
                _mode[iterNumber] = DataMode.StandardData;

                // The binary getters use an empty set to trigger the all-zero fallback. The
                // amplitude-only min/max path uses the set to find interharmonics absent from the
                // current cycle.
                _activeInterHarmonics.Add(iterNumber);
            }

            // After the first cycle, an interharmonic that was present at the start but is missing
            // now loses its every-cycle flag. An interharmonic that first appears later is never
            // in the set, so its flag stays missing and its minimum is also forced to 0 at close.
            if (_durationInSeconds != 0)
            {
                // Only interharmonics from the first cycle are checked. Their flag goes false the
                // first time a cycle arrives without them and never returns to true within the
                // summary.
                foreach (var existsDurationHarmonic in _existsDurationHarmonicList)
                {
                    if (!existsHarmonicsInCurrDuration.Contains(existsDurationHarmonic))
                        _isHarmonicDataExistsFOrAllSummaryDuration[existsDurationHarmonic] = false;
                }
            }
        }

        /// <summary>
        /// Builds the duration-weighted squared amplitude sums and the amplitude-weighted angle
        /// vector sums that the close turns into RMS and average angles.
        /// </summary>
        protected virtual void SummUpAvarage(Dictionary<int, SignalInterHarmonic> interHarmonicValues, double duration)
        {
            // The five sum arrays are allocated together on the first call after a reset and start
            // at 0.
            if (_sumAmplitudeValues == null)
            {
                _sumAmplitudeValues = new double[_numberOfInterHarmonics];

                _angleSumSin = new double[_numberOfInterHarmonics];
                _angleSumCos = new double[_numberOfInterHarmonics];

                _phasorAngleSumSin = new double[_numberOfInterHarmonics];
                _phasorAngleSumCos = new double[_numberOfInterHarmonics];
            }

            foreach (var interHarmonicSignal in interHarmonicValues.Values)
            {
                int interNumber = interHarmonicSignal.InterNumber;

                double amplitude = interHarmonicSignal.Amplitude;
                double angle = interHarmonicSignal.Angle;
                double phasorAngle = interHarmonicSignal.PhasorAngle;

                // Weighted by duration so the RMS at close divides by the total time, even when
                // cycle lengths differ.
                _sumAmplitudeValues[interNumber] += amplitude * amplitude * duration;

                // Sin or Cos of NaN is NaN, and adding it would make the sum NaN for the rest of
                // the summary. Skipping the angle keeps the sum usable, while the amplitude still
                // counts towards the RMS above.
                if (!double.IsNaN(angle))
                {
                    // Each angle is weighted by its amplitude, so strong cycles set the average
                    // direction.
                    _angleSumSin[interNumber] += amplitude * Math.Sin(angle);
                    _angleSumCos[interNumber] += amplitude * Math.Cos(angle);
                }

                if (!double.IsNaN(phasorAngle))
                {
                    // The phasor sums use the same amplitude weighting and NaN skip as the angle
                    // sums.
                    _phasorAngleSumSin[interNumber] += amplitude * Math.Sin(phasorAngle);
                    _phasorAngleSumCos[interNumber] += amplitude * Math.Cos(phasorAngle);
                }

                // Marks presence without touching _activeInterHarmonics, which is why an
                // average-only summary looks all-zero to the binary getters.
                _mode[interNumber] = DataMode.StandardData;
            }
        }

        /// <summary>
        /// Vectors first, then bounds. Both run before SummUpAll adds the duration, so SummUpMinMax
        /// still sees 0 on the first cycle.
        /// </summary>
        protected void SummUpVectorsAndMinMax(Dictionary<int, SignalInterHarmonic> interHarmonicValues, double duration)
        {
            SummUpVectors(interHarmonicValues, duration);

            SummUpMinMax(interHarmonicValues, duration);
        }

        /// <summary>
        /// The per-cycle lists and the sums are independent, so the order of these two calls does
        /// not change the result.
        /// </summary>
        protected void SummUpVectorsAndAvg(Dictionary<int, SignalInterHarmonic> interHarmonicValues, double duration)
        {
            SummUpVectors(interHarmonicValues, duration);

            SummUpAvarage(interHarmonicValues, duration);
        }

        /// <summary>
        /// Applies the rules of SummUpMinMax and SummUpAvarage in one pass over the cycle, with the
        /// same first-cycle handling and the same NaN skip for angles.
        /// </summary>
        protected void SummUpMinMaxAndAvg(Dictionary<int, SignalInterHarmonic> interHarmonicValues, double duration)
        {
            // This check only looks at _maxValuePhasorAngle, so it assumes all the min/max and sum
            // arrays are allocated together, as they are here.
            if (_maxValuePhasorAngle == null)
            {
                // Here the sums are allocated together with the bounds, so the single null check
                // covers all eleven arrays.
                _sumAmplitudeValues = new double[_numberOfInterHarmonics];

                _angleSumSin = new double[_numberOfInterHarmonics];
                _angleSumCos = new double[_numberOfInterHarmonics];

                _phasorAngleSumSin = new double[_numberOfInterHarmonics];
                _phasorAngleSumCos = new double[_numberOfInterHarmonics];

                _maxValueAmplitude = new double[_numberOfInterHarmonics];
                _minValueAmplitude = new double[_numberOfInterHarmonics];

                _maxValueAngle = new double[_numberOfInterHarmonics];
                _minValueAngle = new double[_numberOfInterHarmonics];

                _maxValuePhasorAngle = new double[_numberOfInterHarmonics];
                _minValuePhasorAngle = new double[_numberOfInterHarmonics];

                // The amplitude bounds start at 0, and the angle bounds start at the MinValue and
                // MaxValue markers, as in SummUpMinMax.
                for (int i = 0; i < _numberOfInterHarmonics; i++)
                {
                    _maxValueAmplitude[i] = 0;
                    _minValueAmplitude[i] = 0;

                    _maxValueAngle[i] = double.MinValue;
                    _minValueAngle[i] = double.MaxValue;

                    _maxValuePhasorAngle[i] = double.MinValue;
                    _minValuePhasorAngle[i] = double.MaxValue; ;
                }
            }

            // Holds this cycle's interharmonic numbers for the every-cycle check after the loop.
            HashSet<int> existsHarmonicsInCurrDuration = new HashSet<int>();

            foreach (var interHarmonicSignal in interHarmonicValues.Values)
            {
                int iterNumber = interHarmonicSignal.InterNumber;
                existsHarmonicsInCurrDuration.Add(iterNumber);

                double amplitude = interHarmonicSignal.Amplitude;
                double angle = interHarmonicSignal.Angle;
                double phasorAngle = interHarmonicSignal.PhasorAngle;

                #region min max

                // The first-cycle test uses the total from before this cycle, so the first cycle
                // overwrites the initial 0 amplitude bounds.
                if (_durationInSeconds != 0)
                {
                    if (_maxValueAmplitude[iterNumber] < amplitude)
                        _maxValueAmplitude[iterNumber] = amplitude;

                    if (_minValueAmplitude[iterNumber] > amplitude)
                        _minValueAmplitude[iterNumber] = amplitude;
                }
                else
                {
                    _maxValueAmplitude[iterNumber] = amplitude;
                    _minValueAmplitude[iterNumber] = amplitude;

                    // The flag starts true only for interharmonics present in the first cycle.
                    _isHarmonicDataExistsFOrAllSummaryDuration[iterNumber] = true;
                    _existsDurationHarmonicList.Add(iterNumber);
                }

                // NaN angles compare false both ways, so they leave the bounds unchanged here too.
                if (_maxValueAngle[iterNumber] < angle)
                    _maxValueAngle[iterNumber] = angle;

                if (_minValueAngle[iterNumber] > angle)
                    _minValueAngle[iterNumber] = angle;

                if (_maxValuePhasorAngle[iterNumber] < phasorAngle)
                    _maxValuePhasorAngle[iterNumber] = phasorAngle;

                if (_minValuePhasorAngle[iterNumber] > phasorAngle)
                    _minValuePhasorAngle[iterNumber] = phasorAngle;

                #endregion min max

                #region avg

                // Duration-weighted, so for example amplitudes 4 and 2 over 0.2 s each add 3.2 and
                // 0.8.
                _sumAmplitudeValues[iterNumber] += amplitude * amplitude * duration;

                if (!double.IsNaN(angle))
                {
                    _angleSumSin[iterNumber] += amplitude * Math.Sin(angle);
                    _angleSumCos[iterNumber] += amplitude * Math.Cos(angle);
                }

                if (!double.IsNaN(phasorAngle))
                {
                    _phasorAngleSumSin[iterNumber] += amplitude * Math.Sin(phasorAngle);
                    _phasorAngleSumCos[iterNumber] += amplitude * Math.Cos(phasorAngle);
                }

                #endregion avg

                // Marks presence for the close and the getters.
                _mode[iterNumber] = DataMode.StandardData;

                // Records the interharmonic so the binary getters do not fall back to the all-zero
                // output.
                _activeInterHarmonics.Add(iterNumber);
            }

            // Skipped on the first cycle, because that cycle is what defines the set being
            // checked.
            if (_durationInSeconds != 0)
            {
                foreach (var existsDurationHarmonic in _existsDurationHarmonicList)
                {
                    if (!existsHarmonicsInCurrDuration.Contains(existsDurationHarmonic))
                        _isHarmonicDataExistsFOrAllSummaryDuration[existsDurationHarmonic] = false;
                }
            }
        }

        /// <summary>
        /// Runs all three collectors in sequence. Each allocates its own arrays if they are null,
        /// so the order does not affect allocation.
        /// </summary>
        protected void SummUpVectorsAndMinMaxAndAvg(Dictionary<int, SignalInterHarmonic> interHarmonicValues, double duration)
        {
            SummUpVectors(interHarmonicValues, duration);

            SummUpMinMax(interHarmonicValues, duration);

            SummUpAvarage(interHarmonicValues, duration);
        }

        /// <summary>
        /// The amplitude-only counterpart of SummUpAll. Angles are neither stored nor averaged, and
        /// CloseSummaryAmplitude fills only the amplitude lists.
        /// </summary>
        public void SummUpAmplitude(Dictionary<int, SignalInterHarmonic> interHarmonicValues, double duration, bool doCloseSummary)
        {
            // As in SummUpAll, a new AllZeros mode array is created for the first cycle after a
            // close or reset.
            if (_mode == null)
                ResetMode();

            // Runs the amplitude-only delegate chosen in AddQuantity before the duration is added.
            DelgateSummUpAmplitude(interHarmonicValues, duration);

            // Accumulated before any close, so the closing cycle counts towards the RMS divisor.
            _durationInSeconds += duration;
            // Closing through this path leaves the angle and phasor lists unchanged.
            if (doCloseSummary)
                CloseSummaryAmplitude();
        }

        /// <summary>
        /// The angle and phasor lists get no entry here. The amplitude average list gets one only
        /// when averages were collected, so its index can fall out of step with _modeList when
        /// these summaries are mixed.
        /// </summary>
        public virtual void CloseSummaryAmplitude()
        {
            #region amplitude

            // Indices without StandardData keep 0, and present ones get NaN only when the total
            // duration is 0.
            double[] amplitudeEffectiveValues = new double[_numberOfInterHarmonics];
            bool isAllZeros = true;
            // A non-null sum array means averages were collected in this summary, so an RMS entry
            // is built and appended.
            if (_sumAmplitudeValues != null)
            {
                for (int i = 0; i < _numberOfInterHarmonics; i++)
                {
                    bool resBool;
                    // Same zero-minimum rule as in the angle close, here folded into one condition
                    // with the null check.
                    if (_minValueAmplitude != null && (!_isHarmonicDataExistsFOrAllSummaryDuration.TryGetValue(i, out resBool) || !resBool))
                        _minValueAmplitude[i] = (double)0;

                    // Only interharmonics with data in this summary get an RMS value or clear the
                    // all-zero flag.
                    if (_mode[i] == DataMode.StandardData)
                    {
                        isAllZeros = false;
                        double amplitudeEffectiveValue = Double.NaN;
                        // Zero total duration leaves the RMS at NaN, and the summary getters then
                        // skip the value.
                        if (_durationInSeconds != 0)
                        {
                            amplitudeEffectiveValue = _sumAmplitudeValues[i] / _durationInSeconds;
                            amplitudeEffectiveValue = Math.Sqrt(amplitudeEffectiveValue);
                        }
                        amplitudeEffectiveValues[i] = amplitudeEffectiveValue;
                    }
                }

                // Appended only in this branch, so an interval without averages adds nothing to
                // _amplitudeAvgValueList.
                _amplitudeAvgValueList.Add(amplitudeEffectiveValues);
            }
            else
            {
                // Without sums, no RMS is computed, but the minimum rule still applies and
                // isAllZeros stays true.
                for (int i = 0; i < _numberOfInterHarmonics; i++)
                {
                    bool resBool;
                    if (_minValueAmplitude != null && (!_isHarmonicDataExistsFOrAllSummaryDuration.TryGetValue(i, out resBool) || !resBool))
                        _minValueAmplitude[i] = (double)0;
                }
            }

            // References go in as they are and may be null. ResetValues then replaces the fields.
            _amplitudeMinValueList.Add(_minValueAmplitude);
            _amplitudeMaxValueList.Add(_maxValueAmplitude);
            // The mode and status entries are appended whether or not averages were collected.
            _modeList.Add(_mode);
            _statusList.Add(_status);
            // Here isAllZeros can only turn false inside the averaging branch, so without averages
            // every interval is flagged all-zero.
            _isAllZeroesList.Add(isAllZeros);

            #endregion amplitude

            // Starts a fresh open summary, as in the angle close.
            ResetValues();
        }

        /// <summary>
        /// Appends one amplitude per interharmonic per cycle, 0 when absent. The angle and phasor
        /// lists get no entry.
        /// </summary>
        protected void SummUpVectorsAmplitude(Dictionary<int, SignalInterHarmonic> interHarmonicValues, double duration)
        {
            // Defaults to 0, which is the value recorded for an interharmonic absent from this
            // cycle.
            double[] amplitudes = new double[_numberOfInterHarmonics];

            foreach (var interHarmonicSignal in interHarmonicValues.Values)
            {
                int interNumber = interHarmonicSignal.InterNumber;

                double amplitude = interHarmonicSignal.Amplitude;

                amplitudes[interNumber] = amplitude;

                // Marks presence but does not add to _activeInterHarmonics.
                _mode[interNumber] = DataMode.StandardData;
            }

            // Every index is appended, so each amplitude list is as long as the number of cycles
            // summed through this path.
            for (int i = 0; i < _numberOfInterHarmonics; i++)
            {
                _amplitudeData[i].Add(amplitudes[i]);
            }
        }

        /// <summary>
        /// Same bound tracking as SummUpMinMax, limited to amplitude. The angle bound arrays are
        /// not allocated.
        /// </summary>
        protected void SummUpMinMaxAmplitude(Dictionary<int, SignalInterHarmonic> interHarmonicValues, double duration)
        {
            // Only the two amplitude bound arrays are created, both starting at 0.
            if (_maxValueAmplitude == null)
            {
                _maxValueAmplitude = new double[_numberOfInterHarmonics];
                _minValueAmplitude = new double[_numberOfInterHarmonics];

                for (int i = 0; i < _numberOfInterHarmonics; i++)
                {
                    _maxValueAmplitude[i] = 0;
                    _minValueAmplitude[i] = 0;
                }
            }

            // Holds this cycle's interharmonic numbers for the every-cycle check after the loops.
            HashSet<int> existsHarmonicsInCurrDuration = new HashSet<int>();
            foreach (var interHarmonicSignal in interHarmonicValues.Values)
            {
                var inter_number = interHarmonicSignal.InterNumber;
                existsHarmonicsInCurrDuration.Add(inter_number);
                double amplitude = interHarmonicSignal.Amplitude;

                // After the first cycle the bounds are compared, so for an interharmonic first
                // seen later the minimum stays at the initial 0.
                if (_durationInSeconds != 0)
                {
                    if (_maxValueAmplitude[inter_number] < amplitude)
                        _maxValueAmplitude[inter_number] = amplitude;

                    if (_minValueAmplitude[inter_number] > amplitude)
                        _minValueAmplitude[inter_number] = amplitude;
                }
                else
                {
                    // A first-cycle interharmonic is recorded as present so far, and its bounds
                    // are set to its own value.
                    _isHarmonicDataExistsFOrAllSummaryDuration[inter_number] = true;
                    _existsDurationHarmonicList.Add(inter_number);
                    _maxValueAmplitude[inter_number] = amplitude;
                    _minValueAmplitude[inter_number] = amplitude;
                }

                // Marks presence for the close and the getters.
                _mode[inter_number] = DataMode.StandardData;

                // Unlike the average-only path, this adds to the active set, which the absent
                // check below depends on.
                _activeInterHarmonics.Add(inter_number);
            }

            // Interharmonics seen earlier in the summary but missing from this cycle get their
            // minimum forced to 0 right away. The same result is also reached at close through the
            // every-cycle flag.
            HashSet<int> nonExistsHarmonics = new HashSet<int>();
            // Walks every interharmonic seen so far in the summary, including those that first
            // appeared after cycle 1.
            foreach (var activeInterHarmonic in _activeInterHarmonics)
            {
                // This assumes the dictionary key equals InterNumber. A different key would make
                // every active interharmonic look absent.
                if (!interHarmonicValues.ContainsKey(activeInterHarmonic))
                    nonExistsHarmonics.Add(activeInterHarmonic);
            }

            // For example, interharmonic 7 seen at 2.5 in cycle 1 and absent in cycle 2 has its
            // minimum set to 0 now, and a later value cannot raise it again.
            foreach (var nonExistsHarmonic in nonExistsHarmonics)
            {
                _minValueAmplitude[nonExistsHarmonic] = 0d;
            }

            // The every-cycle flags are updated in the same way as in SummUpMinMax.
            if (_durationInSeconds != 0)
            {
                foreach (var existsDurationHarmonic in _existsDurationHarmonicList)
                {
                    if (!existsHarmonicsInCurrDuration.Contains(existsDurationHarmonic))
                        _isHarmonicDataExistsFOrAllSummaryDuration[existsDurationHarmonic] = false;
                }
            }
        }

        /// <summary>
        /// Keeps only the duration-weighted squared amplitude sum. The angle sum arrays stay null.
        /// </summary>
        protected virtual void SummUpAvarageAmplitude(Dictionary<int, SignalInterHarmonic> interHarmonicValues, double duration)
        {
            // Only the amplitude sum is allocated, which is all that CloseSummaryAmplitude reads.
            if (_sumAmplitudeValues == null)
            {
                _sumAmplitudeValues = new double[_numberOfInterHarmonics];
            }

            foreach (var interHarmonicSignal in interHarmonicValues.Values)
            {
                int interNumber = interHarmonicSignal.InterNumber;

                double amplitude = interHarmonicSignal.Amplitude;

                // For example, amplitude 3 over 0.02 s adds 0.18. The RMS at close is the square
                // root of the total divided by the total duration.
                _sumAmplitudeValues[interNumber] += amplitude * amplitude * duration;

                // Marks presence for the close, which is what makes this interharmonic's RMS get
                // computed.
                _mode[interNumber] = DataMode.StandardData;
            }
        }

        /// <summary>
        /// Appends the amplitude column first, then updates the bounds. Both see the duration from
        /// before this cycle.
        /// </summary>
        protected void SummUpVectorsAndMinMaxAmplitude(Dictionary<int, SignalInterHarmonic> interHarmonicValues, double Duration)
        {
            SummUpVectorsAmplitude(interHarmonicValues, Duration);

            SummUpMinMaxAmplitude(interHarmonicValues, Duration);
        }

        /// <summary>
        /// Per-cycle amplitudes and the RMS sum are kept independently for the same cycle.
        /// </summary>
        protected void SummUpVectorsAndAvgAmplitude(Dictionary<int, SignalInterHarmonic> interHarmonicValues, double Duration)
        {
            SummUpVectorsAmplitude(interHarmonicValues, Duration);

            SummUpAvarageAmplitude(interHarmonicValues, Duration);
        }

        /// <summary>
        /// The bounds and the RMS sum are updated by separate passes over the same cycle values.
        /// </summary>
        protected void SummUpMinMaxAndAvgAmplitude(Dictionary<int, SignalInterHarmonic> interHarmonicValues, double Duration)
        {
            SummUpMinMaxAmplitude(interHarmonicValues, Duration);

            SummUpAvarageAmplitude(interHarmonicValues, Duration);
        }

        /// <summary>
        /// All three amplitude collectors run, each allocating its own arrays on first use.
        /// </summary>
        protected void SummUpVectorsAndMinMaxAndAvgAmplitude(Dictionary<int, SignalInterHarmonic> interHarmonicValues, double Duration)
        {
            SummUpVectorsAmplitude(interHarmonicValues, Duration);

            SummUpMinMaxAmplitude(interHarmonicValues, Duration);

            SummUpAvarageAmplitude(interHarmonicValues, Duration);
        }

        /// <summary>
        /// Clears everything, including the closed-summary lists and _durationInSeconds.
        /// </summary>
        public void Reset()
        {
            // The per-cycle arrays are recreated with one empty list per interharmonic. Their size
            // comes from _numberOfInterHarmonics, which the constructor sets before calling Reset.
            _amplitudeData = new List<double>[_numberOfInterHarmonics];
            _angleData = new List<double>[_numberOfInterHarmonics];
            _phasorAngleData = new List<double>[_numberOfInterHarmonics];

            _activeInterHarmonics = new HashSet<int>();
            for (int i = 0; i < _numberOfInterHarmonics; i++)
            {
                _amplitudeData[i] = new List<double>();
                _angleData[i] = new List<double>();
                _phasorAngleData[i] = new List<double>();
            }

            // Nulling the accumulators makes the next cycle's collectors allocate fresh ones.
            _sumAmplitudeValues = null;
            _minValueAmplitude = null;
            _maxValueAmplitude = null;

            _minValueAngle = null;
            _maxValueAngle = null;
            _angleSumSin = null;
            _angleSumCos = null;

            _minValuePhasorAngle = null;
            _maxValuePhasorAngle = null;
            _phasorAngleSumSin = null;
            _phasorAngleSumCos = null;

            // The closed-summary lists are replaced, not cleared, so a list obtained earlier
            // through StatusList keeps its old contents.
            _amplitudeMaxValueList = new List<double[]>();
            _amplitudeMinValueList = new List<double[]>();
            _amplitudeAvgValueList = new List<double[]>();
            _angleMaxValueList = new List<double[]>();
            _angleMinValueList = new List<double[]>();
            _angleAvgValueList = new List<double[]>();
            _phasorAngleMaxValueList = new List<double[]>();
            _phasorAngleMinValueList = new List<double[]>();
            _phasorAngleValueAvgList = new List<double[]>();
            _modeList = new List<DataMode[]>();
            _statusList = new List<CalculatedStatus>();
            _isAllZeroesList = new List<bool>();

            // Zero duration makes the next cycle count as the first one for the min/max paths.
            _durationInSeconds = 0;

            _counter = 0;
            // _mode is recreated by the next SummUp call. Until then the binary angle getter sees
            // it as null.
            _mode = null;

            // Status returns to Ok for the next summary.
            _status = CalculatedStatus.Ok;

            // A new dictionary and a new set make the next summary's first cycle define the
            // every-cycle set again.
            _isHarmonicDataExistsFOrAllSummaryDuration = new Dictionary<int, bool>();
            _existsDurationHarmonicList = new HashSet<int>();
        }

        /// <summary>
        /// Clears only the open-summary state. Closed-summary lists are kept, and because the
        /// arrays are replaced with new ones, references already stored in those lists stay intact.
        /// </summary>
        public void ResetValues()
        {
            // A new active set for the next summary. Until a min/max path adds to it, the binary
            // getters use the all-zero fallback.
            _activeInterHarmonics = new HashSet<int>();

            // New per-cycle lists, so lists already handed out by earlier getter calls are not
            // cleared.
            _amplitudeData = new List<double>[_numberOfInterHarmonics];
            _angleData = new List<double>[_numberOfInterHarmonics];
            _phasorAngleData = new List<double>[_numberOfInterHarmonics];

            for (int i = 0; i < _numberOfInterHarmonics; i++)
            {
                _amplitudeData[i] = new List<double>();
                _angleData[i] = new List<double>();
                _phasorAngleData[i] = new List<double>();
            }

            // The accumulators are nulled, not zeroed, so the arrays already stored in the closed
            // lists keep their values.
            _sumAmplitudeValues = null;
            _minValueAmplitude = null;
            _maxValueAmplitude = null;

            _minValueAngle = null;
            _maxValueAngle = null;
            _angleSumSin = null;
            _angleSumCos = null;

            _minValuePhasorAngle = null;
            _maxValuePhasorAngle = null;
            _phasorAngleSumSin = null;
            _phasorAngleSumCos = null;

            // Zero duration restarts the first-cycle logic for the next summary.
            _durationInSeconds = 0;

            _counter = 0;
            // The mode array already stored in _modeList is kept, and the next SummUp creates a
            // new one.
            _mode = null;

            _status = CalculatedStatus.Ok;

            // The every-cycle tracking starts empty for the next summary.
            _isHarmonicDataExistsFOrAllSummaryDuration = new Dictionary<int, bool>();
            _existsDurationHarmonicList = new HashSet<int>();
        }

        /// <summary>
        /// Every interharmonic starts as AllZeros until a cycle delivers it.
        /// </summary>
        private void ResetMode()
        {
            // One mode per interharmonic, sized like the other per-interharmonic arrays.
            _mode = new DataMode[_numberOfInterHarmonics];

            for (int i = 0; i < _numberOfInterHarmonics; i++)
            {
                // AllZeros is the state for an interharmonic that has not appeared yet in the
                // summary.
                _mode[i] = DataMode.AllZeros;
            }
        }

        #endregion ICalculatedData Members

        #region interface ICalculatedData

        /// <summary>
        /// Setting the status affects only the open summary, because each close copies it into
        /// _statusList and then ResetValues sets it back to Ok.
        /// </summary>
        public CalculatedStatus Status
        {
            get { return _status; }
            set
            {
                _status = value;
            }
        }

        /// <summary>
        /// Returns the live list, not a copy, and it is replaced, not cleared, on Reset.
        /// </summary>
        public List<CalculatedStatus> StatusList
        {
            get { return _statusList; }
        }

        /// <summary>
        /// Builds one BinaryComputedSignal per interharmonic with data in the open summary, for the
        /// group in the parameter. Each signal carries the padded per-cycle vector, the bounds when
        /// they exist and, for amplitude, the weighted sum. Each signal also gets its own clone of
        /// the parameter with HarmonicNum set to the index. Groups other than these three give an
        /// empty list.
        /// </summary>
        public virtual List<BinaryComputedSignal> GetBinaryComputedSignalsAllHarmonics(StandardMeasurementParameter parameter)
        {
            // Reads the open summary, so it must be called before the summary is closed. After a
            // close, _mode is null and the loops below throw.
            var binaries = new List<BinaryComputedSignal>(_amplitudeData[0].Count);

            // The fallback flag affects at most the first index, because it is cleared after the
            // first signal is added.
            bool isAllZeros = false;

            // With no active interharmonic, the first index is emitted once so the caller still
            // gets one signal. The flag is then cleared after the first one is added.
            if (_activeInterHarmonics.Count == 0)
                isAllZeros = true;

            // The three group checks are separate ifs, but one group value matches at most one of
            // them.
            if (parameter.Group == Group.Phase_Angle)
            {
                for (int i = 0; i < _numberOfInterHarmonics; i++)
                {
                    // With the fallback, index 0 is emitted even when its mode is AllZeros, and
                    // its vector is then all padding plus whatever the lists hold.
                    if (_mode[i] == DataMode.StandardData || isAllZeros)
                    {
                        BinaryComputedSignal phaseAngle = new BinaryComputedSignal();

                        List<double> phaseAngles = new List<double>();

                        // Missing leading cycles are padded at the front, with NaN for angles and
                        // 0 for amplitudes, so each vector has _numberOfCycles entries. For
                        // example, 3 of 5 cycles gives 2 pads followed by 3 values.
                        if (_angleData[i].Count < _numberOfCycles)
                        {
                            int numOfCyclesMissingCycles = _numberOfCycles - _angleData[i].Count;

                            for (int j = 0; j < numOfCyclesMissingCycles; j++)
                            {
                                phaseAngles.Add(Double.NaN);
                            }
                        }

                        // The stored values follow the NaN padding, so the last entry is always
                        // the latest cycle.
                        phaseAngles.AddRange(_angleData[i]);

                        phaseAngle.AttributeVectors = phaseAngles.ToArray();

                        // The presence of the angle bounds is tested through the amplitude arrays.
                        // The min/max paths allocate all of them together, but the amplitude-only
                        // path allocates only the amplitude bounds, so an angle request after that
                        // path meets null angle arrays.
                        if (_maxValueAmplitude != null)
                            phaseAngle.MaxValue = _maxValueAngle[i];
                        if (_minValueAmplitude != null)
                            phaseAngle.MinValue = _minValueAngle[i];

                        // Each signal gets its own clone, so setting HarmonicNum does not change
                        // the caller's parameter or the other signals.
                        var resParameter = (StandardMeasurementParameter)parameter.Clone();
                        resParameter.HarmonicNum = i;

                        phaseAngle.Parameter = resParameter;

                        binaries.Add(phaseAngle);

                        // After the first emitted signal the fallback is off, and only
                        // StandardData entries qualify.
                        isAllZeros = false;
                    }
                }
            }

            // Amplitude vectors are padded with 0 instead of NaN, matching the 0 that the vector
            // paths record for an absent cycle.
            if (parameter.Group == Group.AC_Magnitude)
            {
                for (int i = 0; i < _numberOfInterHarmonics; i++)
                {
                    if (_mode[i] == DataMode.StandardData || isAllZeros)
                    {
                        BinaryComputedSignal amplitude = new BinaryComputedSignal();

                        List<double> amplitudes = new List<double>();

                        // For example, 2 stored amplitudes against _numberOfCycles of 4 give [0,
                        // 0, a1, a2].
                        if (_amplitudeData[i].Count < _numberOfCycles)
                        {
                            int numOfCyclesMissingCycles = _numberOfCycles - _amplitudeData[i].Count;

                            for (int j = 0; j < numOfCyclesMissingCycles; j++)
                            {
                                amplitudes.Add(0.0);
                            }
                        }

                        amplitudes.AddRange(_amplitudeData[i]);

                        amplitude.AttributeVectors = amplitudes.ToArray();

                        // Bounds are set only when a min/max path allocated them in this summary.
                        if (_maxValueAmplitude != null)
                            amplitude.MaxValue = _maxValueAmplitude[i];
                        if (_minValueAmplitude != null)
                            amplitude.MinValue = _minValueAmplitude[i];

                        // The raw duration-weighted squared sum, not the RMS, is passed on when
                        // averages were collected.
                        if (_sumAmplitudeValues != null)
                            amplitude.SumTimesDuration = _sumAmplitudeValues[i];

                        var resParameter = (StandardMeasurementParameter)parameter.Clone();
                        resParameter.HarmonicNum = i;

                        amplitude.Parameter = resParameter;

                        binaries.Add(amplitude);

                        isAllZeros = false;
                    }
                }
            }

            // Phasor vectors use the same NaN padding and the same marker-valued bounds as the
            // angle branch.
            if (parameter.Group == Group.Phasor_Angle)
            {
                for (int i = 0; i < _numberOfInterHarmonics; i++)
                {
                    if (_mode[i] == DataMode.StandardData || isAllZeros)
                    {
                        BinaryComputedSignal phasoArangle = new BinaryComputedSignal();

                        List<double> phasorAngles = new List<double>();

                        // Sized from the phasor list itself, so the padding here matches the
                        // phasor data length.
                        if (_phasorAngleData[i].Count < _numberOfCycles)
                        {
                            int numOfCyclesMissingCycles = _numberOfCycles - _phasorAngleData[i].Count;

                            for (int j = 0; j < numOfCyclesMissingCycles; j++)
                            {
                                phasorAngles.Add(Double.NaN);
                            }
                        }

                        phasorAngles.AddRange(_phasorAngleData[i]);

                        phasoArangle.AttributeVectors = phasorAngles.ToArray();

                        // The amplitude arrays decide whether the phasor bounds are read, as in
                        // the angle branch.
                        if (_maxValueAmplitude != null)
                            phasoArangle.MaxValue = _maxValuePhasorAngle[i];
                        if (_minValueAmplitude != null)
                            phasoArangle.MinValue = _minValuePhasorAngle[i];

                        var resParameter = (StandardMeasurementParameter)parameter.Clone();
                        resParameter.HarmonicNum = i;

                        phasoArangle.Parameter = resParameter;

                        // One signal per qualifying interharmonic, in ascending index order.
                        binaries.Add(phasoArangle);

                        isAllZeros = false;
                    }
                }
            }

            return binaries;
        }

        /// <summary>
        /// Turns the closed intervals into SummaryComputedSignal values for one group and one
        /// quantity, tagged with the interval index and interharmonic number. AC_Magnitude reads
        /// the amplitude lists, and the angle-like and phasor groups read their own lists. An
        /// unsupported quantity throws.
        /// </summary>
        public virtual List<SummaryComputedSignal> GetSummaryComputedSignalAllHarmonics(StandardMeasurementParameter parameter)
        {
            // Reads the closed summaries. Index i of every per-interval list refers to the same
            // interval.
            var summaryResult = new List<SummaryComputedSignal>(50);
            // Only the AC_Magnitude branch uses this variable; the other branches test
            // parameter.Quantity directly.
            QuantityEnum quantity;
            if (parameter.Group == Group.AC_Magnitude)
            {
                quantity = parameter.Quantity;
                // Only Min, Max and Avg are handled. Any other quantity throws in the default
                // case.
                switch (quantity)
                {
                    case QuantityEnum.QMIN:
                        {
                            // i is both the list index and the interval index passed to each
                            // SummaryComputedSignal.
                            for (int i = 0; i < _modeList.Count; i++)
                            {
                                // An all-zero interval produces one zero value tagged as harmonic
                                // 1 instead of one value per interharmonic.
                                if (_isAllZeroesList[i])
                                {
                                    // CloneWithDiffrentHarmonic gives a copy of the parameter
                                    // tagged with harmonic 1, the tag every single-zero output
                                    // uses.
                                    int iterNum = 1;
                                    double amplitude = 0;
                                    StandardMeasurementParameter resParameter =
                                        (StandardMeasurementParameter)parameter.CloneWithDiffrentHarmonic(iterNum);

                                    var res = new SummaryComputedSignal(i, resParameter, amplitude);
                                    summaryResult.Add(res);
                                }
                                else
                                {
                                    // Only indices with StandardData in interval i are reported.
                                    for (int j = 0; j < _numberOfInterHarmonics; j++)
                                    {
                                        if (_modeList[i][j] == DataMode.StandardData)
                                        {
                                            double amplitude = (double)0;

                                            // This is the minimum after the close rule, so an
                                            // interharmonic missing from any cycle reports 0.
                                            amplitude = (double)_amplitudeMinValueList[i][j];

                                            // A NaN minimum is skipped, not emitted.
                                            if (!Double.IsNaN(amplitude))
                                            {
                                                StandardMeasurementParameter resParameter = (StandardMeasurementParameter)parameter.Clone();

                                                resParameter.HarmonicNum = j;

                                                var curSummary = new SummaryComputedSignal(i, resParameter, amplitude);
                                                summaryResult.Add(curSummary);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        break;

                    // Same structure as the minimum case, reading the maximum amplitude list.
                    case QuantityEnum.QMAX:
                        {
                            for (int i = 0; i < _modeList.Count; i++)
                            {
                                if (_isAllZeroesList[i])
                                {
                                    int iterNum = 1;

                                    double amplitude = 0;
                                    StandardMeasurementParameter resParameter =
                                        (StandardMeasurementParameter)parameter.CloneWithDiffrentHarmonic(iterNum);

                                    var res = new SummaryComputedSignal(i, resParameter, amplitude);
                                    summaryResult.Add(res);
                                }
                                else
                                {
                                    for (int j = 0; j < _numberOfInterHarmonics; j++)
                                    {
                                        if (_modeList[i][j] == DataMode.StandardData)
                                        {
                                            double amplitude = (double)0;

                                            // The maximum is the largest amplitude seen in the
                                            // interval.
                                            amplitude = (double)_amplitudeMaxValueList[i][j];

                                            if (!Double.IsNaN(amplitude))
                                            {
                                                StandardMeasurementParameter resParameter = (StandardMeasurementParameter)parameter.Clone();

                                                resParameter.HarmonicNum = j;

                                                var curSummary = new SummaryComputedSignal(i, resParameter, amplitude);
                                                summaryResult.Add(curSummary);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        break;

                    // RMS values. An interval closed with zero duration holds NaN here and is
                    // skipped.
                    case QuantityEnum.QAVG:
                        {
                            for (int i = 0; i < _modeList.Count; i++)
                            {
                                if (_isAllZeroesList[i])
                                {
                                    int iterNum = 1;

                                    double amplitude = 0;
                                    StandardMeasurementParameter resParameter =
                                        (StandardMeasurementParameter)parameter.CloneWithDiffrentHarmonic(iterNum);

                                    var res = new SummaryComputedSignal(i, resParameter, amplitude);
                                    summaryResult.Add(res);
                                }
                                else
                                {
                                    for (int j = 0; j < _numberOfInterHarmonics; j++)
                                    {
                                        if (_modeList[i][j] == DataMode.StandardData)
                                        {
                                            double amplitude = (double)0;

                                            // For a present interharmonic this is the RMS computed
                                            // at close, or 0 if sums were not collected.
                                            amplitude = (double)_amplitudeAvgValueList[i][j];

                                            if (!Double.IsNaN(amplitude))
                                            {
                                                StandardMeasurementParameter resParameter = (StandardMeasurementParameter)parameter.Clone();

                                                resParameter.HarmonicNum = j;

                                                var curSummary = new SummaryComputedSignal(i, resParameter, amplitude);
                                                summaryResult.Add(curSummary);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        break;

                    // Reached for any quantity other than Min, Max or Avg in the AC_Magnitude
                    // group.
                    default:
                        {
                            throw new Exception("Not Valid quantity " + parameter.Quantity.ToString());
                        }
                }
            }

            // These three groups are all answered from the angle lists, with no all-zero shortcut,
            // so an all-zero interval emits nothing here.
            if (parameter.Group == Group.Phase_Angle || parameter.Group == Group.Inter_Harmonic_Magnitude || parameter.Group == Group.Power_Phase)
            {
                // Min, Max and Avg are the only quantities handled, and any other quantity throws
                // below.
                if (parameter.Quantity == QuantityEnum.QMIN)
                {
                    for (int i = 0; i < _modeList.Count; i++)
                    {
                        for (int j = 0; j < _numberOfInterHarmonics; j++)
                        {
                            if (_modeList[i][j] == DataMode.StandardData)
                            {
                                double phaseAngle = Double.NaN;

                                // The MaxValue marker means no angle was seen in that interval,
                                // and such entries are skipped.
                                if (_angleMinValueList[i][j] != double.MaxValue)
                                    phaseAngle = (double)_angleMinValueList[i][j];

                                // A marker turned into NaN suppresses the output for that
                                // interharmonic.
                                if (!Double.IsNaN(phaseAngle))
                                {
                                    StandardMeasurementParameter resParameter = (StandardMeasurementParameter)parameter.Clone();

                                    resParameter.HarmonicNum = j;

                                    var curSummary = new SummaryComputedSignal(i, resParameter, phaseAngle);
                                    summaryResult.Add(curSummary);
                                }
                            }
                        }
                    }
                }
                else if (parameter.Quantity == QuantityEnum.QMAX)
                {
                    for (int i = 0; i < _modeList.Count; i++)
                    {
                        for (int j = 0; j < _numberOfInterHarmonics; j++)
                        {
                            if (_modeList[i][j] == DataMode.StandardData)
                            {
                                double phaseAngle = Double.NaN;

                                // The MinValue marker means no angle was seen, and such entries
                                // are skipped.
                                if (_angleMaxValueList[i][j] != double.MinValue)
                                    phaseAngle = (double)_angleMaxValueList[i][j];

                                if (!Double.IsNaN(phaseAngle))
                                {
                                    StandardMeasurementParameter resParameter = (StandardMeasurementParameter)parameter.Clone();

                                    resParameter.HarmonicNum = j;

                                    var curSummary = new SummaryComputedSignal(i, resParameter, phaseAngle);
                                    summaryResult.Add(curSummary);
                                }
                            }
                        }
                    }
                }
                else if (parameter.Quantity == QuantityEnum.QAVG)
                {
                    // The average angle is emitted together with the interval's RMS amplitude for
                    // the same interharmonic.
                    for (int i = 0; i < _modeList.Count; i++)
                    {
                        for (int j = 0; j < _numberOfInterHarmonics; j++)
                        {
                            if (_modeList[i][j] == DataMode.StandardData)
                            {
                                double phaseAngle = Double.NaN;

                                // The average angle can never be MaxValue after normalization.
                                // Entries left as 0 for intervals without data are still emitted.
                                if (_angleAvgValueList[i][j] != double.MaxValue)
                                    phaseAngle = (double)_angleAvgValueList[i][j];

                                // The RMS is passed along as the second value whatever it holds,
                                // including 0 or NaN.
                                double amplitude = (double)0;
                                amplitude = (double)_amplitudeAvgValueList[i][j];

                                // Only the angle decides whether an entry is emitted, not the
                                // amplitude.
                                if (!Double.IsNaN(phaseAngle))
                                {
                                    StandardMeasurementParameter resParameter = (StandardMeasurementParameter)parameter.Clone();

                                    resParameter.HarmonicNum = j;

                                    var curSummary = new SummaryComputedSignal(i, resParameter, phaseAngle, amplitude);
                                    summaryResult.Add(curSummary);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Any quantity other than Min, Max or Avg throws for these groups.
                    throw new Exception("Not Valid quantity " + parameter.Quantity.ToString());
                }
            }

            // Phasor branch, read from the phasor lists with the same markers and skipping rules
            // as the angle branch.
            if (parameter.Group == Group.Phasor_Angle)
            {
                if (parameter.Quantity == QuantityEnum.QMIN)
                {
                    for (int i = 0; i < _modeList.Count; i++)
                    {
                        for (int j = 0; j < _numberOfInterHarmonics; j++)
                        {
                            if (_modeList[i][j] == DataMode.StandardData)
                            {
                                double phasorAngle = Double.NaN;

                                // The MaxValue marker means no phasor angle was seen in that
                                // interval.
                                if (_phasorAngleMinValueList[i][j] != double.MaxValue)
                                    phasorAngle = (double)_phasorAngleMinValueList[i][j];

                                if (!Double.IsNaN(phasorAngle))
                                {
                                    StandardMeasurementParameter resParameter = (StandardMeasurementParameter)parameter.Clone();

                                    resParameter.HarmonicNum = j;

                                    var curSummary = new SummaryComputedSignal(i, resParameter, phasorAngle);
                                    summaryResult.Add(curSummary);
                                }
                            }
                        }
                    }
                }
                else if (parameter.Quantity == QuantityEnum.QMAX)
                {
                    for (int i = 0; i < _modeList.Count; i++)
                    {
                        for (int j = 0; j < _numberOfInterHarmonics; j++)
                        {
                            if (_modeList[i][j] == DataMode.StandardData)
                            {
                                double phasorAngle = Double.NaN;

                                // The MinValue marker means no phasor angle was seen in that
                                // interval.
                                if (_phasorAngleMaxValueList[i][j] != double.MinValue)
                                    phasorAngle = (double)_phasorAngleMaxValueList[i][j];

                                if (!Double.IsNaN(phasorAngle))
                                {
                                    StandardMeasurementParameter resParameter = (StandardMeasurementParameter)parameter.Clone();

                                    resParameter.HarmonicNum = j;

                                    var curSummary = new SummaryComputedSignal(i, resParameter, phasorAngle);
                                    summaryResult.Add(curSummary);
                                }
                            }
                        }
                    }
                }
                else if (parameter.Quantity == QuantityEnum.QAVG)
                {
                    for (int i = 0; i < _modeList.Count; i++)
                    {
                        for (int j = 0; j < _numberOfInterHarmonics; j++)
                        {
                            if (_modeList[i][j] == DataMode.StandardData)
                            {
                                double phasorAngle = Double.NaN;

                                // The phasor average uses the same marker test as the angle
                                // average.
                                if (_phasorAngleValueAvgList[i][j] != double.MaxValue)
                                    phasorAngle = (double)_phasorAngleValueAvgList[i][j];

                                double phasorMagnitude = Double.NaN;
                                // The RMS amplitude goes with the phasor average as its magnitude,
                                // or NaN if it equals the MaxValue marker.
                                if (_amplitudeAvgValueList[i][j] != double.MaxValue)
                                    phasorMagnitude = (double)_amplitudeAvgValueList[i][j];

                                if (!Double.IsNaN(phasorAngle))
                                {
                                    StandardMeasurementParameter resParameter = (StandardMeasurementParameter)parameter.Clone();

                                    resParameter.HarmonicNum = j;

                                    var curSummary = new SummaryComputedSignal(i, resParameter, phasorAngle, phasorMagnitude);
                                    summaryResult.Add(curSummary);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Phasor requests with any other quantity throw.
                    throw new Exception("Not Valid Quantity " + parameter.Quantity.ToString());
                }
            }

            return summaryResult;
        }

        /// <summary>
        /// Emits the Max, Min and Avg values for each present interharmonic in each interval.
        /// Unlike the getter above, NaN values are passed through instead of skipped.
        /// </summary>
        public virtual List<SummaryComputedSignal> GetSummaryComputedSignalAllQuantaties(StandardMeasurementParameter parameter)
        {
            // For every qualifying interharmonic in every interval, three entries are appended in
            // the order Max, Min, Avg, each with its own parameter clone.
            var summaryResult = new List<SummaryComputedSignal>(3);

            if (parameter.Group == Group.AC_Magnitude)
            {
                for (int i = 0; i < _modeList.Count; i++)
                {
                    // An all-zero interval produces three zero entries tagged as harmonic 1, one
                    // for each quantity.
                    if (_isAllZeroesList[i])
                    {
                        int iterNum = 1;

                        double maxAmplitude = 0;
                        StandardMeasurementParameter resParameter =
                                    (StandardMeasurementParameter)parameter.Clone();
                        // The quantity is overwritten on the clone, so the caller's own Quantity
                        // is ignored by this method.
                        resParameter.Quantity = QuantityEnum.QMAX;
                        resParameter.HarmonicNum = iterNum;

                        var res = new SummaryComputedSignal(i, resParameter, maxAmplitude);
                        summaryResult.Add(res);

                        double minAmplitude = 0;
                        resParameter = (StandardMeasurementParameter)parameter.Clone();
                        resParameter.Quantity = QuantityEnum.QMIN;
                        resParameter.HarmonicNum = iterNum;

                        var res2 = new SummaryComputedSignal(i, resParameter, minAmplitude);
                        summaryResult.Add(res2);

                        double avgAmplitude = 0;
                        resParameter = (StandardMeasurementParameter)parameter.Clone();
                        resParameter.Quantity = QuantityEnum.QAVG;
                        resParameter.HarmonicNum = iterNum;

                        var res3 = new SummaryComputedSignal(i, resParameter, avgAmplitude);
                        summaryResult.Add(res3);
                    }
                    else
                    {
                        for (int j = 0; j < _numberOfInterHarmonics; j++)
                        {
                            if (_modeList[i][j] == DataMode.StandardData)
                            {
                                // Read without a NaN or null check.
                                double maxAmplitude = (double)_amplitudeMaxValueList[i][j];
                                StandardMeasurementParameter resParameter = (StandardMeasurementParameter)parameter.Clone();
                                resParameter.Quantity = QuantityEnum.QMAX;
                                resParameter.HarmonicNum = j;
                                var res = new SummaryComputedSignal(i, resParameter, maxAmplitude);
                                summaryResult.Add(res);

                                double minAmplitude = (double)0;
                                // The minimum after the close rule, 0 for an interharmonic not
                                // present in every cycle.
                                minAmplitude = (double)_amplitudeMinValueList[i][j];

                                resParameter = (StandardMeasurementParameter)parameter.Clone();
                                resParameter.Quantity = QuantityEnum.QMIN;
                                resParameter.HarmonicNum = j;
                                var res2 = new SummaryComputedSignal(i, resParameter, minAmplitude);
                                summaryResult.Add(res2);

                                resParameter = (StandardMeasurementParameter)parameter.Clone();
                                resParameter.Quantity = QuantityEnum.QAVG;
                                resParameter.HarmonicNum = j;

                                // For the amplitude-only close, index i here assumes an average
                                // entry was appended for the same interval.
                                double avgAmplitude = (double)_amplitudeAvgValueList[i][j];
                                var res3 = new SummaryComputedSignal(i, resParameter, avgAmplitude);
                                summaryResult.Add(res3);
                            }
                        }
                    }
                }
            }

            // There is no all-zero branch, and an all-zero interval has no StandardData entries,
            // so it contributes nothing here.
            if (parameter.Group == Group.Phase_Angle)
            {
                for (int i = 0; i < _modeList.Count; i++)
                {
                    for (int j = 0; j < _numberOfInterHarmonics; j++)
                    {
                        if (_modeList[i][j] == DataMode.StandardData)
                        {
                            double maxAmplitude = Double.NaN;

                            // The marker becomes NaN and is still emitted, unlike in
                            // GetSummaryComputedSignalAllHarmonics.
                            if (_angleMaxValueList[i][j] != double.MinValue)
                                maxAmplitude = (double)_angleMaxValueList[i][j];

                            StandardMeasurementParameter resParameter = (StandardMeasurementParameter)parameter.Clone();
                            resParameter.Quantity = QuantityEnum.QMAX;
                            resParameter.HarmonicNum = j;

                            var res = new SummaryComputedSignal(i, resParameter, maxAmplitude);
                            summaryResult.Add(res);

                            double minAmplitude = Double.NaN;

                            // The MaxValue marker means no angle was seen, and it is reported as
                            // NaN.
                            if (_angleMinValueList[i][j] != double.MaxValue)
                                minAmplitude = (double)_angleMinValueList[i][j];

                            resParameter = (StandardMeasurementParameter)parameter.Clone();
                            resParameter.Quantity = QuantityEnum.QMIN;
                            resParameter.HarmonicNum = j;

                            var res2 = new SummaryComputedSignal(i, resParameter, minAmplitude);
                            summaryResult.Add(res2);

                            resParameter = (StandardMeasurementParameter)parameter.Clone();
                            resParameter.Quantity = QuantityEnum.QAVG;
                            resParameter.HarmonicNum = j;

                            // The average angle from close. It is 0 where sums were absent, and
                            // NaN where the marker check fired.
                            double avgAmplitude = (double)_angleAvgValueList[i][j];
                            var res3 = new SummaryComputedSignal(i, resParameter, avgAmplitude);
                            summaryResult.Add(res3);
                        }
                    }
                }
            }

            // Same three-entry pattern, read from the phasor lists.
            if (parameter.Group == Group.Phasor_Angle)
            {
                for (int i = 0; i < _modeList.Count; i++)
                {
                    for (int j = 0; j < _numberOfInterHarmonics; j++)
                    {
                        if (_modeList[i][j] == DataMode.StandardData)
                        {
                            double maxAmplitude = double.NaN;

                            // The MinValue marker is reported as NaN instead of being skipped.
                            if (_phasorAngleMaxValueList[i][j] != double.MinValue)
                                maxAmplitude = (double)_phasorAngleMaxValueList[i][j];

                            StandardMeasurementParameter resParameter = (StandardMeasurementParameter)parameter.Clone();
                            resParameter.Quantity = QuantityEnum.QMAX;
                            resParameter.HarmonicNum = j;

                            var res = new SummaryComputedSignal(i, resParameter, maxAmplitude);
                            summaryResult.Add(res);

                            double minAmplitude = Double.NaN;

                            // The MaxValue marker means no phasor angle was seen, and it is
                            // emitted as NaN.
                            if (_phasorAngleMinValueList[i][j] != double.MaxValue)
                                minAmplitude = (double)_phasorAngleMinValueList[i][j];

                            resParameter = (StandardMeasurementParameter)parameter.Clone();
                            resParameter.Quantity = QuantityEnum.QMIN;
                            resParameter.HarmonicNum = j;

                            var res2 = new SummaryComputedSignal(i, resParameter, minAmplitude);
                            summaryResult.Add(res2);

                            resParameter = (StandardMeasurementParameter)parameter.Clone();
                            resParameter.Quantity = QuantityEnum.QAVG;
                            resParameter.HarmonicNum = j;

                            // This takes the phasor average angle, despite the variable name.
                            double magnitude = (double)_phasorAngleValueAvgList[i][j];
                            var res3 = new SummaryComputedSignal(i, resParameter, magnitude);
                            summaryResult.Add(res3);
                        }
                    }
                }
            }

            return summaryResult;
        }

        /// <summary>
        /// Pairs each present interharmonic's per-cycle amplitudes with its angle or phasor angle
        /// vector from the open summary. Both vectors are padded together to _numberOfCycles.
        /// Groups other than these two give an empty list.
        /// </summary>
        public virtual List<AngleComputedSignal> GetBinaryAngleComputedSignalsAllHarmonics(StandardMeasurementParameter parameter)
        {
            var angleComputedVector = new List<AngleComputedSignal>();

            // As in the binary getter, an empty active set lets the first index be emitted once.
            bool isAllZeros = false;
            if (_activeInterHarmonics.Count == 0)
                isAllZeros = true;

            if (parameter.Group == Group.Phase_Angle)
            {
                for (int i = 0; i < _numberOfInterHarmonics; i++)
                {
                    // The null check matters because _mode is null after a close or a reset. In
                    // that case only the all-zero fallback can produce a signal.
                    if (isAllZeros || (_mode != null && _mode[i] == DataMode.StandardData))
                    {
                        // The signal is built from the caller's parameter and then given a clone
                        // with the right HarmonicNum below.
                        AngleComputedSignal computedSignal = new AngleComputedSignal(parameter);

                        List<double> amplitudes = new List<double>();
                        List<double> phaseAngles = new List<double>();

                        // Padding is sized from the amplitude list. The angle lists normally match
                        // it, since the vector paths append to all of them together, but the
                        // amplitude-only vector path appends amplitudes alone.
                        if (_amplitudeData[i].Count < _numberOfCycles)
                        {
                            int numOfCyclesMissingCycles = _numberOfCycles - _amplitudeData[i].Count;

                            for (int j = 0; j < numOfCyclesMissingCycles; j++)
                            {
                                amplitudes.Add(0.0);
                                phaseAngles.Add(Double.NaN);
                            }
                        }

                        // Amplitudes and angles are appended after the same padding, so the two
                        // vectors line up cycle by cycle when their lists have equal length.
                        amplitudes.AddRange(_amplitudeData[i]);
                        phaseAngles.AddRange(_angleData[i]);

                        computedSignal.AngleVector = phaseAngles.ToArray();
                        computedSignal.AmpVector = amplitudes.ToArray();

                        // A separate clone per signal keeps the caller's parameter unchanged.
                        var resParameter = (StandardMeasurementParameter)parameter.Clone();

                        resParameter.HarmonicNum = i;

                        computedSignal.Parameter = resParameter;

                        angleComputedVector.Add(computedSignal);

                        // After the first signal, only StandardData entries are emitted.
                        isAllZeros = false;
                    }
                }
            }
            else if (parameter.Group == Group.Phasor_Angle)
            {
                // The phasor branch mirrors the angle branch, pairing amplitudes with phasor
                // angles.
                for (int i = 0; i < _numberOfInterHarmonics; i++)
                {
                    if (isAllZeros || (_mode != null && _mode[i] == DataMode.StandardData))
                    {
                        AngleComputedSignal computedSignal = new AngleComputedSignal(parameter);

                        List<double> amplitudes = new List<double>();
                        List<double> phasorAngles = new List<double>();

                        // Padding is again sized from the amplitude list and applied to both
                        // vectors.
                        if (_amplitudeData[i].Count < _numberOfCycles)
                        {
                            int numOfCyclesMissingCycles = _numberOfCycles - _amplitudeData[i].Count;

                            for (int j = 0; j < numOfCyclesMissingCycles; j++)
                            {
                                amplitudes.Add(0.0);
                                phasorAngles.Add(Double.NaN);
                            }
                        }

                        amplitudes.AddRange(_amplitudeData[i]);
                        // The phasor list is appended after the shared padding.
                        phasorAngles.AddRange(_phasorAngleData[i]);

                        computedSignal.AngleVector = phasorAngles.ToArray();
                        computedSignal.AmpVector = amplitudes.ToArray();

                        var resParameter = (StandardMeasurementParameter)parameter.Clone();

                        resParameter.HarmonicNum = i;

                        computedSignal.Parameter = resParameter;

                        angleComputedVector.Add(computedSignal);

                        isAllZeros = false;
                    }
                }
            }

            return angleComputedVector;
        }

        /// <summary>
        /// The single-signal interface methods are not offered by this type. Each one throws
        /// NotSupportedException, so callers use the per-interharmonic list methods above.
        /// </summary>
        public BinaryComputedSignal GetBinaryComputedSignal(StandardMeasurementParameter parameter)
        {
            throw new NotSupportedException();
        }

        public List<SummaryComputedSignal> GetSummaryComputedSignal(StandardMeasurementParameter parameter)
        {
            throw new NotSupportedException();
        }

        public AngleComputedSignal GetAngleComputedSignalBinary(StandardMeasurementParameter parameter)
        {
            throw new NotSupportedException();
        }

        public List<AngleComputedSignal> GetAngleComputedSignalSummary(StandardMeasurementParameter parameter)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The waveform statistics methods, summary and binary alike, throw NotSupportedException
        /// on every call.
        /// </summary>
        public WaveformCycleStatisticsComputedSignal GetSummaryWaveFormCycleStatisticsComputedSignal(StandardMeasurementParameter parameter)
        {
            throw new NotSupportedException();
        }

        public virtual WaveformCycleStatisticsComputedSignal GetBinaryWaveFormCycleStatisticsComputedSignal(StandardMeasurementParameter parameter)
        {
            throw new NotSupportedException();
        }

        #endregion interface ICalculatedData
    }
}
