/*
 * Computes flicker severity from a stream of voltage waveform cycles. Samples are gathered into
 * one-second blocks, and each block is normalised by running DC and peak averages and squared. It
 * then passes sample by sample through a cascade of IIR filters (high-pass, low-pass, band-pass,
 * then squaring and a first-order smoothing low-pass) and is scaled into instantaneous flicker
 * (pinst) values. Each processed block feeds a running maximum and a three-range histogram held in
 * the nested CalcInfo and PSTHistograms objects. When a block reaches a ten-minute boundary, the
 * interval's times, maximum and, if DoPST is set, a severity value from histogram percentiles go
 * into parallel result lists that GetSummaryComputedSignal reads. InitNominals must run before the
 * first AddCycleWaveform, since the constructor leaves coefficients, work buffers and CalcInfo
 * unset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Lifetime;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Server.MathProcessor.ComputedSignals;
using FENROBEX.Server.MathProcessor.Enums;
using TelroLor;

namespace FENROBEX.Server.MathProcessor.CalculatedData
{
    public class FlickerCalculatedData : ICalculatedData
    {
        /// <summary>
        /// Tap counts of the IIR stages: each coefficient array holds order + 1 values, so 2 taps
        /// is first order, 7 taps sixth order and 5 taps fourth order. Block4 also uses the 2-tap
        /// count for its lp2 stage.
        /// </summary>
        private const int HP_FILTER_LENGTH = 2;
        private const int LP_FILTER_LENGTH = 7;
        private const int BP_FILTER_LENGTH = 5;
        private const int NUM_OF_POINTS_IN_CYCLE_WAVE = 128;
        /// <summary>
        /// Samples per one-second block: 50 cycles × 128 points = 6400 and 60 cycles × 128 points =
        /// 7680. AddCycleWaveform runs the flicker calculation only when the pending count hits
        /// this value exactly.
        /// </summary>
        private const int SAMPLE_RATE_50 = 6400;
        private const int SAMPLE_RATE_60 = 7680;
        /// <summary>
        /// Multiplies the smoothed output of Block4 to give each pinst value. It is applied after
        /// all filtering, so changing it scales every pinst value and therefore every histogram
        /// entry, maximum and PST result.
        /// </summary>
        private const double SCALING_FACTOR = 1.2384e6;


        /// <summary>
        /// Raw samples of the second being collected; CalcFlicker copies this list into an array
        /// and clears it once per block.
        /// </summary>
        private  List<float> _waveOneSecList;
        private PQZTimeSpan _resampleInterval = new PQZTimeSpan(156);     

        /// <summary>
        /// Double-precision copy of the current block, transformed in place into the normalised,
        /// DC-free signal that enters the filter chain. Its length is the block length, which is
        /// shorter than the work buffers only for a flushed partial block.
        /// </summary>
        private double[] _waveOneSec;
        /// <summary>
        /// Pinst values of the most recently processed block. They are kept so that a block
        /// straddling a ten-minute boundary can seed the next interval's histogram, maximum and
        /// sample count.
        /// </summary>
        private double[] _lastPinstResult;
        /// <summary>
        /// True when the block that reached the boundary ended strictly after it, so part of that
        /// block belongs to the next interval.
        /// </summary>
        private bool _isLastPinstResultCross10MinTick = false;
        /// <summary>
        /// Set once a cycle ends at or after _endTime10Min. The interval is then closed by the
        /// first call, the same one or a later one, that completes a full block or flushes.
        /// </summary>
        private bool _tenMinTick = false;
        /// <summary>
        /// Bounds of the current ten-minute interval. long.MinValue means no window is set yet, and
        /// the next AddCycleWaveform derives one from its end time.
        /// </summary>
        private long _startTime10Min, _endTime10Min, _startTime1Sec, _endTime1Sec;
        private double _nominalVoltage;
        private BaseFrequencyEnum _nominalFreq;
        /// <summary>
        /// Samples per block for the current nominal frequency; it is also the length of every work
        /// buffer.
        /// </summary>
        private int _sampleRateFor1Sec;
        /// <summary>
        /// Samples gathered since the last block was processed. It must land exactly on
        /// _sampleRateFor1Sec to trigger a normal calculation, so incoming cycle lengths have to
        /// add up to the block size.
        /// </summary>
        private int _currWaveSampleCounterPoints;     
        /// <summary>
        /// Samples counted in the current ten-minute interval. It is the denominator that turns
        /// histogram counts into exceedance fractions for PST.
        /// </summary>
        private int _totalCounterPoints;

        #region filters arrays
        /// <summary>
        /// Coefficients come as output/input pairs per stage and frequency. An output array holds
        /// the feedback coefficients with a leading 1.0 that the filters skip, and an input array
        /// holds the feed-forward coefficients. The static tables are shared by all instances and
        /// only read.
        /// </summary>
        private static double[] hp_output_50 = new double[] {1.000000000000000, -0.999950913819};
        private static double[] hp_input_50 = new double[] {0.999975456909,-0.999975456909};
        /// <summary>
        /// References to the static tables chosen for the current nominal frequency by
        /// InitFiltersValues.
        /// </summary>
        private double[] _hpFactorsOutputData;
        private double[] _hpFactorsInputData;

        private static double[] lp1_output_50 = new double[] {1.000000000000000,-5.867239915972,14.344983516502,-18.707167831917,13.724011736105,-5.370254284713,0.875666781536};
        private static double[] lp1_input_50 = new double[] { 0.000000000024, 0.000000000144, 0.000000000361, 0.000000000481, 0.000000000361, 0.000000000144, 0.000000000024};
        private double[] _lpFactorsOutputData1;
        private double[] _lpFactorsInputData1;

        private static double[] w_output_50 = new double[] {1.000000000000000,-3.969506064578,5.908804468745,-3.909088730424,0.969790328315 };
        private static double[] w_input_50 = new double[] { 0.000044750268, 0.000000100047, -0.000089400489, -0.000000100047, 0.000044650221};
        private static double[] hp_output_60 = new double[] { 1.000000000000000, -0.999959094682 };
        private static double[] hp_input_60 = new double[] { 0.999979547341, -0.999979547341 };

        /// <summary>
        /// These hold the same values as the 50 Hz low-pass set, so only the high-pass, band-pass
        /// and smoothing stages differ between the two frequencies.
        /// </summary>
        private static double[] lp1_output_60 = new double[] { 1.000000000000000, -5.867239915972, 14.344983516502, -18.707167831917, 13.724011736105, -5.370254284713, 0.875666781536 };
        private static double[] lp1_input_60 = new double[] { 0.000000000024, 0.000000000144, 0.000000000361, 0.000000000481, 0.000000000361, 0.000000000144, 0.000000000024 };

        private static double[] lp2_output_50=new double[] { 1.000000000000000, -0.999479302253 };
        private static double[] lp2_input_50=new double[] { 0.000260348873, 0.000260348873,};
        private double[] _lpFactorsOutputData2;
        private double[] _lpFactorsInputData2;

        private static double[] bp_output_60 = new double[] { 1.000000000000000, -3.977942985608, 5.934004128691, -3.934178354924, 0.978117212723 };
        private static double[] bp_input_60 = new double[] { 0.000020204937, 0.000000048538, -0.000040361335, -0.000000048538, 0.000020156398 };

        private static double[] lp2_output_60 = new double[] { 1.000000000000000, -0.999566066385 };
        private static double[] lp2_input_60 = new double[] { 0.000216966807, 0.000216966807 };

        private double[] _bpFactorsOutputData;
        private double[] _bpFactorsInputData;
        #endregion

        /// <summary>
        /// Running per-interval state: normalisation averages, histogram and pinst maximum.
        /// InitNominals recreates it only when the nominals change or none exists.
        /// </summary>
        private CalcInfo _calcInfo;

        //for results
        private List<long> _startTimeIntervalListPST;
        /// <summary>
        /// Parallel result lists with one entry per closed interval (PST only while DoPST is set);
        /// GetSummaryComputedSignal indexes them together.
        /// </summary>
        private List<long> _endTimeIntervalListPST;
        private List<double> _pinstMaxList;
        private List<double> _pstList;
        #region helpers
        /// <summary>
        /// Work buffers of one block length for each filter stage. They are kept across blocks, and
        /// the filters read indices before 0 from the end of these arrays, which after a full block
        /// still holds the previous block's last samples. This carries the filter state from one
        /// second to the next.
        /// </summary>
        private double[] _outputBlock2;
        private double[] _outputHP;
        private double[] _outputLP1;
        private double[] _outputBP;
        private double[] _outputLP2;
        private double[] _smoothingInput;
        private double[] _pinstData;

        /// <summary>
        /// Maximum pinst of each processed block paired with the block end time; CalcFlicker fills
        /// it and InitPrevData passes it on.
        /// </summary>
        private List<Tuple<double, PQZDateTime>> pinstMaxList = new List<Tuple<double, PQZDateTime>>();
        #endregion



        public FlickerCalculatedData()
        {         
            // Only resets counters, window and result lists; coefficients, work buffers and
            // CalcInfo stay unset until InitNominals or InitPrevData sets them.
            Reset();         
        }

        /// <summary>
        /// Picks the coefficient tables and block size for the nominal frequency; any value other
        /// than Base60Freq falls back to the 50 Hz set. Reallocating the work buffers zeroes the
        /// filter history, so the first block after a call starts every filter from rest.
        /// </summary>
        private void InitFiltersValues()
        {
            switch (_nominalFreq)
            {
                case BaseFrequencyEnum.Base60Freq:
                    _hpFactorsOutputData = hp_output_60;
                    _hpFactorsInputData = hp_input_60;
                    _lpFactorsOutputData1 = lp1_output_60;
                    _lpFactorsInputData1 = lp1_input_60;
                    _bpFactorsOutputData = bp_output_60;
                    _bpFactorsInputData = bp_input_60;
                    _lpFactorsOutputData2 = lp2_output_60;
                    _lpFactorsInputData2 = lp2_input_60;

                    _sampleRateFor1Sec = SAMPLE_RATE_60;
                    break;
                case BaseFrequencyEnum.Base50Freq:
                default:
                    _hpFactorsOutputData = hp_output_50;
                    _hpFactorsInputData = hp_input_50;
                    _lpFactorsOutputData1 = lp1_output_50;
                    _lpFactorsInputData1 = lp1_input_50;
                    _bpFactorsOutputData = w_output_50;
                    _bpFactorsInputData = w_input_50;
                    _lpFactorsOutputData2 = lp2_output_50;
                    _lpFactorsInputData2 = lp2_input_50;

                    _sampleRateFor1Sec = SAMPLE_RATE_50;
                    break;
            }

          // The buffers are sized from the block size chosen above, so _sampleRateFor1Sec has to
          // be assigned before these lines.
          _outputBlock2 = new double[_sampleRateFor1Sec];
          _outputHP = new double[_sampleRateFor1Sec];
          _outputLP1 = new double[_sampleRateFor1Sec];
          _outputBP = new double[_sampleRateFor1Sec];
          _outputLP2 = new double[_sampleRateFor1Sec];
          _smoothingInput = new double[_sampleRateFor1Sec];
          _pinstData = new double[_sampleRateFor1Sec];
        }

        /// <summary>
        /// Takes over the running state of an earlier instance when both share nominal frequency
        /// and voltage. The test uses this instance's current nominals, so InitNominals has to set
        /// them first. Lists and arrays are shared by reference, not copied, so both instances then
        /// work on the same objects. Result lists, DoPST and the coefficient references are not
        /// transferred.
        /// </summary>
        public void InitPrevData(FlickerCalculatedData prevData)
        {
            if (_nominalFreq == prevData._nominalFreq && _nominalVoltage == prevData._nominalVoltage)
            {
                _waveOneSecList = prevData._waveOneSecList;
                _calcInfo = prevData._calcInfo;
                _totalCounterPoints = prevData._totalCounterPoints;
                _sampleRateFor1Sec = prevData._sampleRateFor1Sec;
                _currWaveSampleCounterPoints = prevData._currWaveSampleCounterPoints;
                _startTime10Min = prevData._startTime10Min;
                _endTime10Min = prevData._endTime10Min;
                _lastPinstResult = prevData._lastPinstResult;
                _isLastPinstResultCross10MinTick = prevData._isLastPinstResultCross10MinTick;
                _tenMinTick = prevData._tenMinTick;
                _outputBlock2 = prevData._outputBlock2;
                _outputLP1 = prevData._outputLP1;
                _outputHP = prevData._outputHP;
                _outputBP = prevData._outputBP;
                _outputLP2 = prevData._outputLP2;
                _smoothingInput = prevData._smoothingInput;
                _pinstData = prevData._pinstData;
                pinstMaxList = prevData.pinstMaxList;
            }
        }

        public bool DoPST { get; set; }

        /// <summary>
        /// Re-selects filters and reallocates the work buffers on every call, even when nothing
        /// changed, which clears the filter history. CalcInfo, with its averages and histogram, is
        /// kept unless the frequency or voltage differs or none exists yet.
        /// </summary>
        public void InitNominals(double nomianlVoltage, BaseFrequencyEnum nominalFreq)
        {
            // Evaluated before the fields are overwritten; on the first call it compares against
            // the default field values.
            var hasChange = _nominalFreq != nominalFreq || _nominalVoltage != nomianlVoltage;
            _nominalFreq = nominalFreq;
            _nominalVoltage = nomianlVoltage;
            InitFiltersValues();
            if (_calcInfo == null || hasChange)
            {
                _calcInfo = new CalcInfo(nomianlVoltage);
            }
        }

        /// <summary>
        /// The histogram, moving averages and filter buffers keep their content, so filtering and
        /// averaging continue across a reset.
        /// </summary>
        public void Reset()
        {
            _waveOneSecList = new List<float>();

            _startTime10Min = long.MinValue;
            _endTime10Min = long.MinValue;
            _isLastPinstResultCross10MinTick = false;
            _tenMinTick = false;
            _lastPinstResult = null;
            _currWaveSampleCounterPoints = 0;
            _totalCounterPoints = 0;
            _startTimeIntervalListPST = new List<long>();
            _endTimeIntervalListPST = new List<long>();
            _pinstMaxList = new List<double>();
            _pstList = new List<double>();
        }

        /// <summary>
        /// Per-cycle entry point. It appends the cycle, checks the ten-minute boundary against
        /// endTime, runs CalcFlicker once a full second has accumulated or on flush, and then
        /// closes the interval if the boundary was reached. A null waveform adds nothing but still
        /// allows a flush. Example at 50 Hz: fifty 128-point cycles bring the counter to 6400 and
        /// trigger one block.
        /// </summary>
        public void AddCycleWaveform(float[] waveform, long startTime, long endTime, bool doFlush)
        {
            bool shouldCalc=false; ;            
            
            // The window comes from the end time of the first cycle after construction, reset or a
            // close.
            if (_startTime10Min == long.MinValue)
            {
                FindeSync10MinStartAndEndTimeStamps(endTime, out _startTime10Min, out _endTime10Min);
            }

            if (waveform != null)
            {
                _waveOneSecList.AddRange(waveform.ToList());
                _currWaveSampleCounterPoints += waveform.Length;

                // Equal means the block ends exactly on the boundary; later means its tail belongs
                // to the next interval.
                if (endTime >= _endTime10Min)
                {
                    _tenMinTick = true;
                    if (endTime == _endTime10Min)
                    {
                        _isLastPinstResultCross10MinTick = false;
                    }
                    else
                    {
                        _isLastPinstResultCross10MinTick = true;
                    }
                }
            }

            // Exact equality: if cycle lengths overshoot the block size, the counter never matches
            // and no block is processed until a flush.
            shouldCalc = _currWaveSampleCounterPoints == _sampleRateFor1Sec;
            if (shouldCalc || doFlush)
            {
                try
                {
                    // The counter moves into the interval total and is cleared before CalcFlicker,
                    // so the next block starts from zero even if the calculation fails. Any
                    // exception from CalcFlicker is discarded.
                    _totalCounterPoints += _currWaveSampleCounterPoints;
                    _currWaveSampleCounterPoints = 0;
                    CalcFlicker(_calcInfo, endTime);
                    _currWaveSampleCounterPoints = 0;
                }
                catch { }                
            }

            // Evaluates as (_tenMinTick && shouldCalc) || doFlush, so a flush always closes an
            // interval, even when no boundary was reached.
            if (_tenMinTick && shouldCalc || doFlush)
            {
                CloseCalculatedData(_calcInfo);
            }
        }

        /// <summary>
        /// Records the interval, then prepares the next one. A straddling last block is counted in
        /// both intervals: CalcFlicker already put its pinst values into the closing histogram, and
        /// they are added again to the freshly reset one. Its maximum and length also seed the next
        /// interval's maximum and sample count.
        /// </summary>
        private void CloseCalculatedData(CalcInfo calcInfo)
        {
            _startTimeIntervalListPST.Add(_startTime10Min);
            _endTimeIntervalListPST.Add(_endTime10Min);

            // Only with DoPST is the histogram evaluated and reset; otherwise it keeps
            // accumulating and _pstList gets no entry for this interval.
            if (DoPST)
            {
                calcInfo.CalcPST(_totalCounterPoints);
                _pstList.Add(calcInfo.ResultPST);
                if (_isLastPinstResultCross10MinTick)
                {
                    calcInfo.PSTHistograms.UpdateValueInHistogram(_lastPinstResult);
                }
            }

            _pinstMaxList.Add(calcInfo.ResultPinstMax);
            if (_isLastPinstResultCross10MinTick)
            {
                calcInfo.ResultPinstMax = _lastPinstResult.Max();
                _totalCounterPoints = _lastPinstResult.Length;
            }
            else
            {
                // double.MinValue means no value yet, so any real block maximum replaces it.
                calcInfo.ResultPinstMax = double.MinValue;
                _totalCounterPoints = 0;
            }

            _tenMinTick = false;
            _currWaveSampleCounterPoints = 0;
            _isLastPinstResultCross10MinTick = false;
            // long.MinValue makes the next AddCycleWaveform compute a fresh window from its end
            // time.
            _startTime10Min = long.MinValue;
            _endTime10Min = long.MinValue;

        }

        /// <summary>
        /// Each sample has the running DC removed, is divided by the running peak, squared, and has
        /// the running second DC removed. It then passes through all four filter stages at the same
        /// index before the next sample starts, since each stage reads the earlier outputs at i−n.
        /// The moving averages used here come from earlier blocks; this block's statistics update
        /// them only afterwards.
        /// </summary>
        private void CalcFlicker(CalcInfo calcInfo, long endTime)
        {
            _waveOneSec = new double[_waveOneSecList.Count];
            for (int i = 0; i < _waveOneSecList.Count; i++)
            {
                _waveOneSec[i] = _waveOneSecList[i];
            }
            _waveOneSecList.Clear();

            double voltageAVG = 0d, voltageRMSSEC = 0d, voltagePeakSEC = 0d;

            for (int i = 0; i < _waveOneSec.Length; i++)
            {
                // Statistics are taken at different points of the chain: the DC mean from raw
                // samples, the RMS after DC removal, and dc2 after squaring but before the second
                // DC removal.
                voltageAVG += _waveOneSec[i];
                _waveOneSec[i] -= calcInfo.PinstInfo3SecAVG.DCBlock1Avg;
                voltageRMSSEC += _waveOneSec[i] * _waveOneSec[i];
                _waveOneSec[i] = _waveOneSec[i] / calcInfo.PinstInfo3SecAVG.PeakBlock1Avg;
                _waveOneSec[i] *= _waveOneSec[i];
                voltagePeakSEC += _waveOneSec[i];
                _waveOneSec[i] -= calcInfo.PinstInfo3SecAVG.DCBlock2Avg;

                _outputBlock2[i] = _waveOneSec[i];
                HighPassFilter(i, _outputBlock2, _outputHP);
                LowPassFilter(i, _outputHP, _outputLP1);
                BandPassFilter(i, _outputLP1, _outputBP);    
                Block4(i, _outputBP, _smoothingInput, _outputLP2, _pinstData);
            }

           double DCSEC = voltageAVG / _waveOneSec.Length;
            double normalRMSSEC = Math.Sqrt(voltageRMSSEC / _waveOneSec.Length);
            double newPeakFromRMS = normalRMSSEC * Math.Sqrt(2);
            double dc2Sec = voltagePeakSEC / _waveOneSec.Length;

            // Only blocks whose RMS is within 10 % of nominal update the averages. With nominal
            // 230, RMS 240 gives 10/230 ≈ 0.043 and updates, while RMS 200 gives ≈ 0.13 and is
            // ignored. A zero nominal voltage makes the ratio infinite or NaN, so the averages
            // never update.
            if (Math.Abs(normalRMSSEC - _nominalVoltage) / _nominalVoltage < 0.1)
            {
                calcInfo.PinstInfo3SecAVG.UpdateNewValues(DCSEC, newPeakFromRMS, dc2Sec);
            }

            // A full block uses _pinstData itself; a shorter flushed block takes only its first
            // samples, because the rest of the buffer holds older values.
            double[] pinstBlock = _waveOneSec.Length == _pinstData.Length ? _pinstData : _pinstData.Take(_waveOneSec.Length).ToArray();
            // A flush with no pending samples gives an empty block, which is skipped before Max,
            // which throws on an empty sequence.
            if (pinstBlock.Length == 0)
            {
                return;
            }

            pinstMaxList.Add(new Tuple<double, PQZDateTime>(pinstBlock.Max(), new PQZDateTime(endTime)));
            calcInfo.UpdatePinstMax(pinstBlock);
            // For a full block this holds a reference to the shared buffer, not a copy. It stays
            // valid only until the next block overwrites _pinstData.
            _lastPinstResult = pinstBlock;

            // Every sample of the block, not just its maximum, is added to the histogram.
            calcInfo.PSTHistograms.UpdateValueInHistogram(pinstBlock);

        }

        /// <summary>
        /// Squares the band-pass output into inputDataAfterSmoothing, runs it through the
        /// first-order lp2 low-pass, and writes the scaled result into pinstData. HP_FILTER_LENGTH
        /// is the tap count here because the lp2 tables also hold two coefficients. Indices below 0
        /// wrap to the end of the arrays, as in the other stages.
        /// </summary>
        private void Block4(int i, double[] inputData, double[] inputDataAfterSmoothing, double[] outputData, double[] pinstData)
        {
            inputDataAfterSmoothing[i] = inputData[i] * inputData[i];
            int factorsNum = HP_FILTER_LENGTH;
            double sumInput = 0, sumOutput = 0;

            for (int n = 0; n < factorsNum; n++)
            {
                if (i - n >= 0)
                {
                    sumInput += _lpFactorsInputData2[n] * inputDataAfterSmoothing[i - n];
                }
                else
                {
                    sumInput += _lpFactorsInputData2[n] * inputDataAfterSmoothing[inputDataAfterSmoothing.Length + (i - n)];
                }
            }
            for (int n = 1; n < factorsNum; n++)
            {
                if (i - n >= 0)
                {
                    sumOutput += _lpFactorsOutputData2[n] * outputData[i - n];
                }
                else
                {
                    sumOutput += _lpFactorsOutputData2[n] * outputData[outputData.Length + (i - n)];
                }
            }
            outputData[i] = sumInput - sumOutput;
            pinstData[i] = SCALING_FACTOR * outputData[i];
        }

        /// <summary>
        /// Fourth-order IIR on the low-pass output in direct form: y[i] = Σ b[n]·x[i−n] − Σ
        /// a[n]·y[i−n], with b from _bpFactorsInputData and a from _bpFactorsOutputData, skipping
        /// a[0] = 1. At 50 Hz the coefficients are the w_*_50 tables.
        /// </summary>
        private void BandPassFilter(int i, double[] inputData, double[] outputData)
        {
            double sumInput = 0, sumOutput = 0;

            for (int n = 0; n < BP_FILTER_LENGTH; n++)
            {
                if (i - n >= 0)
                {
                    sumInput += _bpFactorsInputData[n] * inputData[i - n];
                }
                else
                {
                    // For i < n the index wraps to the end of the buffer: at 50 Hz, i = 0 and n =
                    // 3 reads element 6397, which after a full block holds a sample of the
                    // previous block.
                    sumInput += _bpFactorsInputData[n] * inputData[inputData.Length + (i - n)];
                }
            }
            for (int n = 1; n < BP_FILTER_LENGTH; n++)
            {
                if (i - n >= 0)
                {
                    sumOutput += _bpFactorsOutputData[n] * outputData[i - n];
                }
                else
                {
                    // Wraps with the input buffer's length, which equals the output buffer's
                    // because InitFiltersValues allocates all work buffers with one size.
                    sumOutput += _bpFactorsOutputData[n] * outputData[inputData.Length + (i - n)];
                }
            }
            outputData[i] = sumInput -sumOutput;
        }

        /// <summary>
        /// Sixth-order IIR stage (seven taps) in the same direct form, fed by the high-pass output
        /// and using the same wrap-around for earlier samples.
        /// </summary>
        private void LowPassFilter(int i, double[] inputData, double[] outputData)
        {
            double sumInput = 0, sumOutput = 0;

            for (int n = 0; n < LP_FILTER_LENGTH; n++)
            {
                    if (i - n >= 0)
                    {
                        sumInput += _lpFactorsInputData1[n] * inputData[i - n];
                    }
                    else
                    {
                        sumInput += _lpFactorsInputData1[n] * inputData[inputData.Length + (i - n)];
                    }
            }
            for (int n = 1; n < LP_FILTER_LENGTH; n++)
            {
                    if (i - n >= 0)
                    {
                        sumOutput += _lpFactorsOutputData1[n] * outputData[i-n];
                    }
                    else
                    {
                        sumOutput+= _lpFactorsOutputData1[n] * outputData[outputData.Length + (i - n)];
                    }
            }
            outputData[i] = sumInput - sumOutput;
        }

        /// <summary>
        /// First-order stage on the squared, DC-free signal: y[i] = b0·x[i] + b1·x[i−1] −
        /// a1·y[i−1]. b0 and b1 are equal and opposite, so a constant input decays to zero.
        /// </summary>
        private void HighPassFilter(int i, double[] inputData, double[] outputData)
        {
            double sumInput = 0, sumOutput = 0;

            for (int n = 0; n < HP_FILTER_LENGTH; n++)
            {
                if (i - n >= 0)
                {
                    sumInput += _hpFactorsInputData[n] * inputData[i - n];
                }
                else
                {
                    // The input wrap uses the block length rather than the buffer length; for a
                    // full block they match, so x[−1] is the last input of the previous block.
                    sumInput += _hpFactorsInputData[n] * inputData[_waveOneSec.Length + (i - n)];
                }
            }
            for (int n = 1; n < HP_FILTER_LENGTH; n++)
            {
                    if (i - n >= 0)
                    {
                        sumOutput += _hpFactorsOutputData[n] * outputData[i - n];
                    }
                    else
                    {
                        sumOutput += _hpFactorsOutputData[n] * outputData[outputData.Length + (i - n)];
                    }
            }
            outputData[i] = sumInput - sumOutput;
        }


        /// <summary>
        /// Floors the minute to a multiple of ten and sets seconds to 0, so 12:37:15 gives 12:30:00
        /// to 12:40:00. The end is 600 × 10^9 ticks after the start.
        /// </summary>
        private void FindeSync10MinStartAndEndTimeStamps(long startTime, out long syncStartTime, out long syncEndTime)
        {
            PQZDateTime dt = new PQZDateTime(startTime);
            int newMinToSync = (dt.Minute / 10) * 10;
            PQZDateTime SyncDate = new PQZDateTime(dt.Year, dt.Month, dt.Day, dt.Hour, newMinToSync, 0);
            syncStartTime = SyncDate.TicksTelroLor;
            syncEndTime = syncStartTime + (600 * (long)1000000000); //10 minutes in ticks
        }

        /// <summary>
        /// Same idea at one-second resolution: the start of the second containing the timestamp and
        /// the point 10^9 ticks later.
        /// </summary>
        private void FindeSync1SecStartAndEndTimeStamps(long startTime, out long syncStartTime, out long syncEndTime)
        {
            PQZDateTime dt = new PQZDateTime(startTime);
            PQZDateTime SyncDate = new PQZDateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second);
            syncStartTime = SyncDate.TicksTelroLor;
            syncEndTime = syncStartTime + 1 * (long)1000000000;
        }

        public CalculatedStatus Status
        {
            get { throw new NotImplementedException(); }
        }

        public List<CalculatedStatus> StatusList
        {
            get { throw new NotImplementedException(); }
        }

        public AngleComputedSignal GetAngleComputedSignalBinary(StandardMeasurementParameter parameter)
        {
            throw new NotImplementedException();
        }

        public List<AngleComputedSignal> GetAngleComputedSignalSummary(StandardMeasurementParameter parameter)
        {
            throw new NotImplementedException();
        }

        public List<AngleComputedSignal> GetBinaryAngleComputedSignalsAllHarmonics(StandardMeasurementParameter parameter)
        {
            throw new NotImplementedException();
        }

        public BinaryComputedSignal GetBinaryComputedSignal(StandardMeasurementParameter parameter)
        {
            throw new NotImplementedException();
        }

        public List<BinaryComputedSignal> GetBinaryComputedSignalsAllHarmonics(StandardMeasurementParameter parameter)
        {
            throw new NotImplementedException();
        }

        public WaveformCycleStatisticsComputedSignal GetBinaryWaveFormCycleStatisticsComputedSignal(StandardMeasurementParameter parameter)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Builds one summary signal per closed interval, with that interval's start and end times.
        /// The value is the PST for FLICKER_PST, the pinst maximum for FLICKER_PINST, and NaN for
        /// any other group. The PST branch needs a _pstList entry for every interval, which holds
        /// only if DoPST was set at each close.
        /// </summary>
        public List<SummaryComputedSignal> GetSummaryComputedSignal(StandardMeasurementParameter parameter)
        {
            List<SummaryComputedSignal> signalSummaryList = new List<SummaryComputedSignal>(_startTimeIntervalListPST.Count);
            for (int i = 0; i < _startTimeIntervalListPST.Count; i++)
            {
                double val = double.NaN;
                if (parameter.Group == Group.FLICKER_PST)
                {
                    val = _pstList[i];
                }
                else if (parameter.Group == Group.FLICKER_PINST)
                {
                    val = _pinstMaxList[i];
                }
                SummaryComputedSignal sig = new SummaryComputedSignal(i, parameter, val);
                sig.StartTime = _startTimeIntervalListPST[i];
                sig.EndTime = _endTimeIntervalListPST[i];
                signalSummaryList.Add(sig);
            }

            return signalSummaryList;
        }

        public List<SummaryComputedSignal> GetSummaryComputedSignalAllHarmonics(StandardMeasurementParameter parameter)
        {
            throw new NotImplementedException();
        }

        public List<SummaryComputedSignal> GetSummaryComputedSignalAllQuantaties(StandardMeasurementParameter parameter)
        {
            throw new NotImplementedException();
        }

        public WaveformCycleStatisticsComputedSignal GetSummaryWaveFormCycleStatisticsComputedSignal(StandardMeasurementParameter parameter)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// ResultPST is meaningful only after CalcPST, which also resets the histogram for the next
        /// interval.
        /// </summary>
        private class CalcInfo
        {
            public double ResultPinstMax { get; set; }

            public double ResultPST { get; private set; }

            public CalcPinst3SecInfo PinstInfo3SecAVG { get; set; }

            public PSTHistograms PSTHistograms { get; set; }

            public CalcInfo(double nominalVoltage)
            {
                PinstInfo3SecAVG = new CalcPinst3SecInfo(nominalVoltage);
                PSTHistograms = new PSTHistograms();
                ResultPinstMax = double.MinValue;
            }

            /// <summary>
            /// Keeps the largest pinst since the last close; tempResult must be non-empty, since
            /// Max throws otherwise.
            /// </summary>
            public void UpdatePinstMax(double[] tempResult)
            {
                double maxVal = tempResult.Max();
                if (maxVal > ResultPinstMax)
                {
                    ResultPinstMax = maxVal;
                }
            }

            /// <summary>
            /// totalSamples must equal the count of values added to the histogram since its last
            /// reset for the percentile fractions to be correct.
            /// </summary>
            public void CalcPST(int totalSamples)
            {
                ResultPST = PSTHistograms.CalcPSTFromHistogram(totalSamples);
                PSTHistograms.init();
            }
        }

        /// <summary>
        /// Moving averages over the last 30 accepted blocks of the raw DC level, the peak estimate
        /// (RMS × √2) and the mean of the squared normalised signal. CalcFlicker reads them while
        /// processing a block and updates them afterwards.
        /// </summary>
        private class CalcPinst3SecInfo
        {
            private const int SIZE_MOVING_AVG = 30;
            private double[] _dc1Array;
            private double[] _peakArray;
            private double[] _dc2Array;
            private int _lastIndex;

            public double DCBlock1Avg { get; private set; }
            public double PeakBlock1Avg { get; private set; }


            public double DCBlock2Avg { get; private set; }

            /// <summary>
            /// Starts from a clean sine at nominal level: DC 0, peak nominal × √2 (about 325.3 for
            /// 230), and second DC 0.5, the mean of sin² for a sine divided by its peak.
            /// </summary>
            public CalcPinst3SecInfo(double nominalVoltage)
            {
                _dc1Array = new double[SIZE_MOVING_AVG];
                double initPeakVal = nominalVoltage * Math.Sqrt(2);
                _peakArray = new double[SIZE_MOVING_AVG];
                _dc2Array = new double[SIZE_MOVING_AVG];
                for (int i = 0; i < SIZE_MOVING_AVG; i++)
                {
                    _peakArray[i] = initPeakVal;
                    _dc2Array[i] = 0.5;
                }
                _lastIndex = 0;
                updateAVGValues();
            }

            public void UpdateNewValues(double dc1, double newPeakFromRMS, double dc2)
            {
                // The index advances before writing, so the first update fills slot 1, and slot 0
                // keeps its initial value until the 30th update wraps back to it.
                _lastIndex++;
                _lastIndex %= SIZE_MOVING_AVG;
                _dc1Array[_lastIndex] = dc1;
                _peakArray[_lastIndex] = newPeakFromRMS;
                _dc2Array[_lastIndex] = dc2;
                updateAVGValues();
            }


            /// <summary>
            /// Plain averages over all 30 slots, so one update shifts each average by a thirtieth
            /// of the difference between the new and the replaced value.
            /// </summary>
            private void updateAVGValues()
            {
                DCBlock1Avg = _dc1Array.Average();
                PeakBlock1Avg = _peakArray.Average();
                DCBlock2Avg = _dc2Array.Average();
            }

        }

        /// <summary>
        /// Three-range histogram of pinst values. Values below 8 use 4100 bins of ≈ 0.00195, values
        /// from 8 up to 512 use 2050 bins of ≈ 0.246, and values from 512 up to 65536 use 2050 bins
        /// of ≈ 31.72. One extra bin takes everything larger.
        /// </summary>
        private class PSTHistograms
        {
            private const double HISTOGRAM_LOW_VAL_MAX = 8;
            private const double HISTOGRAM_HIGH_VAL_MAX = 512;
            private const double HISTOGRAM_HUGE_VAL_MAX = 65536;
            private const int HISTOGRAM_NUM_BINS_LOW_VAL = 4100;
            private const int HISTOGRAM_NUM_BINS_HIGH_VAL = 2050;
            private const int HISTOGRAM_NUM_BINS_HUGE_VAL = 2050;

            private const int PERCENTAILS_NUM = 15;
            private Tuple<double, double>[] _percentailArray;
            private Dictionary<double, PercentailInfo> _percentailDictionary;

            private int[] _lowValuesHistogram;
            private int[] _highValuesHistogram;
            private int[] _hugeValuesHistogram;

            double _stepLowVal = 0;
            double _stepHighVal = 0;
            double _stepHugeVal = 0;
            private int _totalSamples;

            public PSTHistograms()
            {
                init();
                _stepLowVal = (HISTOGRAM_LOW_VAL_MAX / HISTOGRAM_NUM_BINS_LOW_VAL);
                _stepHighVal = (HISTOGRAM_HIGH_VAL_MAX - HISTOGRAM_LOW_VAL_MAX) / HISTOGRAM_NUM_BINS_HIGH_VAL;
                _stepHugeVal = (HISTOGRAM_HUGE_VAL_MAX - HISTOGRAM_HIGH_VAL_MAX) / HISTOGRAM_NUM_BINS_HUGE_VAL;
            }

            /// <summary>
            /// Example: 3.0 goes to low bin floor(3.0 / 0.00195122) = 1537, and 100 goes to high
            /// bin floor(92 / 0.245854) = 374. Values of 65536 or more, and NaN because every
            /// comparison with it fails, land in the last huge bin.
            /// </summary>
            public void UpdateValueInHistogram(double[] tempResult)
            {
                for (int i = 0; i < tempResult.Length; i++)
                {
                    if (tempResult[i] < HISTOGRAM_LOW_VAL_MAX)
                    {
                        int lowValueIdnex = (int)Math.Floor((tempResult[i] - 0) / _stepLowVal);
                        _lowValuesHistogram[lowValueIdnex]++;
                    }
                    else if (tempResult[i] < HISTOGRAM_HIGH_VAL_MAX)
                    {
                        int highValueIdnex = (int)Math.Floor((tempResult[i] - HISTOGRAM_LOW_VAL_MAX) / _stepHighVal);
                        _highValuesHistogram[highValueIdnex]++;
                    }
                    else if (tempResult[i] < HISTOGRAM_HUGE_VAL_MAX)
                    {
                        int hugeValueVIdnex = (int)Math.Floor((tempResult[i] - (HISTOGRAM_HIGH_VAL_MAX)) / _stepHugeVal);
                        _hugeValuesHistogram[hugeValueVIdnex]++;
                    }
                    else
                    {
                        _hugeValuesHistogram[_hugeValuesHistogram.Length - 1]++;
                    }
                }
            }

            /// <summary>
            /// Each key is an exceedance fraction, so 0.001 is the level exceeded by 0.1 % of
            /// samples. The 0.7–1.5 %, 2.2–4 %, 6–17 % and 30–80 % groups are averaged, weighted
            /// with the 0.1 % level, summed, and square-rooted. If all fifteen levels were 1, the
            /// result would be √0.5096 ≈ 0.714.
            /// </summary>
            public double CalcPSTFromHistogram(int totalSamples)
            {
                this._totalSamples = totalSamples;
                CalcPercentails();
                // The keys are looked up with the same double literals that init stores, so a key
                // changed in one place must be changed in both.
                double valP001 = _percentailDictionary[0.001].FinalValue;
                double valP007 = _percentailDictionary[0.007].FinalValue;
                double valP01 = _percentailDictionary[0.01].FinalValue;
                double valP015 = _percentailDictionary[0.015].FinalValue;
                double valP022 = _percentailDictionary[0.022].FinalValue;
                double valP03 = _percentailDictionary[0.03].FinalValue;
                double valP04 = _percentailDictionary[0.04].FinalValue;
                double valP06 = _percentailDictionary[0.06].FinalValue;
                double valP08 = _percentailDictionary[0.08].FinalValue;
                double valP10 = _percentailDictionary[0.1].FinalValue;
                double valP13 = _percentailDictionary[0.13].FinalValue;
                double valP17 = _percentailDictionary[0.17].FinalValue;
                double valP30 = _percentailDictionary[0.3].FinalValue;
                double valP50 = _percentailDictionary[0.5].FinalValue;
                double valP80 = _percentailDictionary[0.8].FinalValue;

                double avg30To80 = (valP30 + valP50 + valP80) / 3;
                double avg6To17 = (valP06 + valP08 + valP10 + valP13 + valP17) / 5;
                double avg2To4 = (valP022 + valP03 + valP04) / 3;
                double avg0p7To1p5 = (valP007 + valP01 + valP015) / 3;
                double tempRes = Math.Sqrt(0.0314 * valP001 + 0.0525 * avg0p7To1p5 + 0.0657 * avg2To4 + 0.28 * avg6To17 + 0.08 * avg30To80);

                return tempRes;
            }

            /// <summary>
            /// Clears all bins and creates fresh percentile records, whose MinDistance starts at
            /// double.MaxValue so the first finite distance wins. The huge histogram gets one extra
            /// slot for its overflow bin.
            /// </summary>
            public void init()
            {
                _lowValuesHistogram = new int[HISTOGRAM_NUM_BINS_LOW_VAL];
                _highValuesHistogram = new int[HISTOGRAM_NUM_BINS_HIGH_VAL];
                _hugeValuesHistogram = new int[HISTOGRAM_NUM_BINS_HUGE_VAL + 1];

                _percentailDictionary = new Dictionary<double, PercentailInfo>();
                _percentailDictionary[0.001] = new PercentailInfo();
                _percentailDictionary[0.007] = new PercentailInfo();
                _percentailDictionary[0.01] = new PercentailInfo();
                _percentailDictionary[0.015] = new PercentailInfo();
                _percentailDictionary[0.022] = new PercentailInfo();
                _percentailDictionary[0.03] = new PercentailInfo();
                _percentailDictionary[0.04] = new PercentailInfo();
                _percentailDictionary[0.06] = new PercentailInfo();
                _percentailDictionary[0.08] = new PercentailInfo();
                _percentailDictionary[0.1] = new PercentailInfo();
                _percentailDictionary[0.13] = new PercentailInfo();
                _percentailDictionary[0.17] = new PercentailInfo();
                _percentailDictionary[0.3] = new PercentailInfo();
                _percentailDictionary[0.5] = new PercentailInfo();
                _percentailDictionary[0.8] = new PercentailInfo();

                _percentailArray = new Tuple<double, double>[] { new Tuple<double, double>(0.001, 0),
                    new Tuple<double, double>(0.007, 0),
                    new Tuple<double, double>(0.01, 0),
                    new Tuple<double, double>(0.015, 0),
                    new Tuple<double, double>(0.022, 0),
                    new Tuple<double, double>(0.03, 0),
                    new Tuple<double, double>(0.04, 0),
                    new Tuple<double, double>(0.06, 0),
                    new Tuple<double, double>(0.08, 0),
                    new Tuple<double, double>(0.1, 0),
                    new Tuple<double, double>(0.13, 0),
                    new Tuple<double, double>(0.17, 0),
                    new Tuple<double, double>(0.3, 0),
                    new Tuple<double, double>(0.5, 0),
                    new Tuple<double, double>(0.8, 0) };

            }

            /// <summary>
            /// Walks the bins from the lowest value upward across the three ranges, keeping a
            /// running count; 1 − count/total is the fraction of samples above the current bin. For
            /// each key, the bin whose fraction is closest wins. Example: 600 samples with 594
            /// counted gives 0.01, an exact match for that key. Ties keep the earlier bin because
            /// the test is strict. The result is the bin's centre.
            /// </summary>
            private void CalcPercentails()
            {
                // A float holds whole counts exactly up to 2^24, about 16.7 million, which is
                // above the 4,608,000 samples of ten minutes at 7680 per second.
                float sumOfIndividualHistogramsValues = 0;

                for (int i = 0; i < _lowValuesHistogram.Length; i++)
                {
                    sumOfIndividualHistogramsValues += _lowValuesHistogram[i];
                    double currValPercentail = 1 - (sumOfIndividualHistogramsValues / _totalSamples);

                    foreach (var item in _percentailDictionary)
                    {
                        double currMinDist = Math.Abs(item.Key - currValPercentail);
                        if (currMinDist < item.Value.MinDistance)
                        {
                            item.Value.MinDistance = currMinDist;
                            item.Value.Index = i;
                            item.Value.arrayNum = 1;
                        }
                    }
                }

                for (int i = 0; i < _highValuesHistogram.Length; i++)
                {
                    sumOfIndividualHistogramsValues += _highValuesHistogram[i];
                    double currValPercentail = 1 - (sumOfIndividualHistogramsValues / _totalSamples);

                    foreach (var item in _percentailDictionary)
                    {
                        double currMinDist = Math.Abs(item.Key - currValPercentail);
                        if (currMinDist < item.Value.MinDistance)
                        {
                            item.Value.MinDistance = currMinDist;
                            item.Value.Index = i;
                            item.Value.arrayNum = 2;
                        }
                    }
                }

                for (int i = 0; i < _hugeValuesHistogram.Length; i++)
                {
                    sumOfIndividualHistogramsValues += _hugeValuesHistogram[i];
                    double currValPercentail = 1 - sumOfIndividualHistogramsValues / _totalSamples;

                    foreach (var item in _percentailDictionary)
                    {
                        double currMinDist = Math.Abs(item.Key - currValPercentail);

                        if (currMinDist < item.Value.MinDistance)
                        {
                            item.Value.MinDistance = currMinDist;
                            item.Value.Index = i;
                            item.Value.arrayNum = 3;
                        }
                    }
                }

                // arrayNum tells which range the chosen bin is in. It stays 0 if no distance ever
                // beat the start value, for example when totalSamples is 0 and every distance is
                // infinite or NaN, and FinalValue is then 0.
                foreach (var item in _percentailDictionary)
                {
                    double finalVal = 0;

                    switch (item.Value.arrayNum)
                    {
                        case 1:
                            finalVal = (item.Value.Index + 0.5) * _stepLowVal;
                            break;
                        case 2:
                            finalVal = HISTOGRAM_LOW_VAL_MAX + (item.Value.Index + 0.5) * _stepHighVal;
                            break;
                        case 3:
                            finalVal = HISTOGRAM_HIGH_VAL_MAX + (item.Value.Index + 0.5) * _stepHugeVal;
                            break;
                    }
                    item.Value.FinalValue = finalVal;
                }
            }

            /// <summary>
            /// Alternative search from the highest values down: the huge, high and low ranges are
            /// scanned in that order. Each percentile in _percentailArray, in ascending order, is
            /// met once round(p × total) samples lie at or above the current bin. Results are
            /// written only to _percentailArray.
            /// </summary>
            private void CalcPercentails2()
            {
                int currPercentilesIndexInArray = 0;
                double currPercentails = _percentailArray[currPercentilesIndexInArray].Item1;
                // For 600 samples, the first key 0.001 needs round(0.6) = 1 sample.
                int samplesNeededForPercentile = (int)Math.Round(currPercentails * _totalSamples);
                

                int countSamples = 0;

                SumValuesInHistogram(_hugeValuesHistogram, _stepHugeVal, HISTOGRAM_HIGH_VAL_MAX,ref currPercentilesIndexInArray,ref currPercentails, ref samplesNeededForPercentile,ref countSamples);
                SumValuesInHistogram(_highValuesHistogram, _stepHighVal, HISTOGRAM_LOW_VAL_MAX, ref currPercentilesIndexInArray, ref currPercentails, ref samplesNeededForPercentile,ref countSamples);
                SumValuesInHistogram(_lowValuesHistogram, _stepLowVal, 0, ref currPercentilesIndexInArray, ref currPercentails, ref samplesNeededForPercentile,ref countSamples);

            }

            /// <summary>
            /// Walks one range from its top bin down, adding counts to the shared running total. On
            /// reaching the target, it stores the bin centre for the current percentile and loads
            /// the next percentile and its target. The ref parameters carry this progress from one
            /// range to the next.
            /// </summary>
            private void SumValuesInHistogram(int[] histogram,double step,double minValueInHistogram, ref int percentileIndex,ref double currPercentail, ref int samplesNeededForPercentile, ref int countSamples)
            {
                for (int i = histogram.Length - 1; i >= 0; i--)
                {
                    countSamples += histogram[i];

                    if (countSamples >= samplesNeededForPercentile)
                    {
                        double percentileVal = minValueInHistogram+ (i + 0.5) * step;
                        _percentailArray[percentileIndex] = new Tuple<double, double>(currPercentail, percentileVal);
                        percentileIndex++;
                        if (percentileIndex >= PERCENTAILS_NUM)
                        {
                            break;
                        }

                        currPercentail = _percentailArray[percentileIndex].Item1;
                        samplesNeededForPercentile = (int)Math.Round(currPercentail * _totalSamples);
                    }
                }
            }
        }

        /// <summary>
        /// Search state for one percentile key: best distance so far, bin index, range (1 low, 2
        /// high, 3 huge) and the resulting bin-centre value.
        /// </summary>
        private class PercentailInfo
        {
            public double FinalValue { get; set; }
            public int Index { get; set; }
            public double MinDistance { get; set; }
            public int arrayNum { get; set; }

            public PercentailInfo()
            {
                MinDistance = double.MaxValue;
            }
        }
    }

}
