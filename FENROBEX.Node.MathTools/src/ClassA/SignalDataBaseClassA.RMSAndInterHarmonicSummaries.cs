/*
 * Turns the current group's data into values for each parameter and feeds them into summary
 * accumulators. A zero-crossing routine on the digitally filtered waveform estimates one frequency
 * per cycle. It keeps the unmatched crossings and the last sample in shared fields between calls,
 * so a cycle that spans two blocks is still measured. Each InitializeSummary method creates its
 * accumulator once, switches on the flag that makes the matching value get calculated, and mostly
 * registers a SummUp callback in _BaseDelegetas; repeated calls only reset the accumulator and add
 * an attribute. The inter harmonic amplitude and angle setups share dictionaries keyed by inter
 * harmonic number and keep those keys aligned, so the summing step finds every slot it reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Logger;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Codes;

namespace FENROBEX.Node.MathTools.ClassA
{
    public abstract partial class SignalDataBaseClassA : ISIgnalBaseClassA
    {

        #region Filrer Calculation

        /// <summary>
        /// Estimates one frequency per full cycle by finding sign changes in the filtered waveform,
        /// interpolating the crossing times and pairing consecutive up crossings. The output lists
        /// (frequency, start and end, kept parallel by index) are refilled on every call. The
        /// crossing lists and last-point fields persist between calls, so a cycle that spans two
        /// data blocks is still measured. DoFrequency false skips all work.
        /// </summary>
        private void CalculateFrequencyWithDigitalFilter(bool DoFrequency)
        {
            if (!DoFrequency)
                return;
            // This check comes after the DoFrequency early return, so a null _CurrentData throws
            // only when frequency is requested.
            if (_CurrentData == null)
                throw new ArgumentNullException("_CurrentData Can't be null");
            //Frequency will recalculate after clear
            _FrequencyIntervalWithDigitalFilter.Clear();
            // The start and end times are cleared together with the frequencies, so the three
            // lists stay index aligned for SummUpFrequencyWithDigitalFilter.
            _StartFrequencyIntervalWithDigitalFilter.Clear();
            _EndFrequencyIntervalWithDigitalFilter.Clear();
            //if there is a gap we clear all datas.
            if (_LastPointTimeWithDigitalFilter > 0 && _LastPointTimeWithDigitalFilter > _CurrentData.StartTime)
            {
                // Runs when the last processed point is later than the start of the new block,
                // meaning time has gone backwards. The pending crossings are dropped, and NaN as
                // the last value forces re-seeding from the first sample below, which also
                // overwrites the last time when the waveform has samples.
                _ZeroCrossingUporDownWithDigitalFilter.Clear();
                _ZeroCrossingTimeIntervalWithDigitalFilter.Clear();
                _LastPointValueWithDigitalFilter = float.NaN;
            }

            // The filtered waveform is recalculated first when it is marked invalid, so the
            // crossings are searched on current data.
            if (!_IsWaveformWithDigitalFilterValid)
                CalculateWaveformWithDigitalFilter(true);
            // Snapshots of the filtered waveform are taken as arrays. The loop reads data and time
            // with one index, so the time array must be at least as long as the data array.
            float[] _currentWaveFormData = _WaveFormDataWithDigitalFilter.ToArray();
            long[] _currentWaveFormTime = _WaveFormTimeWithDigitalFilter.ToArray();
            if (_currentWaveFormData.Length > 0)
            {
                int _StartIndex = 0;
                // With no previous sample, the first sample only seeds the last value and time,
                // and scanning starts at index 1, because a crossing needs two points.
                if (float.IsNaN(_LastPointValueWithDigitalFilter))
                {
                    _LastPointValueWithDigitalFilter = _currentWaveFormData[0];
                    _LastPointTimeWithDigitalFilter = _currentWaveFormTime[0];
                    _StartIndex = 1;
                }

                //Find the max value
                float max = float.MinValue;
                for (int i = _StartIndex; i < _currentWaveFormData.Length; i++)
                {
                    if (max < Math.Abs(_currentWaveFormData[i]))
                        max = _currentWaveFormData[i];
                    // A negative product means the previous and current samples have opposite
                    // signs. A sample of exactly zero makes the product zero on both of its sides,
                    // so a crossing that passes through an exact zero is not recorded.
                    if (_LastPointValueWithDigitalFilter * _currentWaveFormData[i] < 0)
                    {
                        //There is a zero crossing
                        float Vleft = Math.Abs(_LastPointValueWithDigitalFilter);
                        // Linear interpolation: the zero lies Vleft/(Vleft+Vright) of the way
                        // along the time step. Example: previous -2 at time 1000 and current 6 at
                        // 1400 give Tleft 400 and ccc = 2*400/8 = 100, so the crossing time is
                        // 1100. Because the previous value is negative, the crossing is stored as
                        // an up crossing (true).
                        long Tleft = _currentWaveFormTime[i] - _LastPointTimeWithDigitalFilter;
                        double Vright = Math.Abs(_currentWaveFormData[i]);
                        double aaa = Vleft + Vright;
                        double bbb = (double)Vleft * Tleft;
                        double ccc = bbb / aaa;
                        // The cast to long drops the fractional part of the interpolated tick
                        // offset.
                        long _zeroTime = _LastPointTimeWithDigitalFilter + (long)ccc;
                        _ZeroCrossingTimeIntervalWithDigitalFilter.Add(_zeroTime);
                        if (_LastPointValueWithDigitalFilter < 0)
                            _ZeroCrossingUporDownWithDigitalFilter.Add(true);
                        else
                            _ZeroCrossingUporDownWithDigitalFilter.Add(false);
                    }
                    // Updated for every sample, crossing or not, so the next comparison and the
                    // next call continue from the last point seen.
                    _LastPointValueWithDigitalFilter = _currentWaveFormData[i];
                    _LastPointTimeWithDigitalFilter = _currentWaveFormTime[i];
                }
                bool smallavalue = false;
                //ZeroCrossings need to be synchronized.
                while (_ZeroCrossingUporDownWithDigitalFilter.Count > 0 && _ZeroCrossingUporDownWithDigitalFilter[0] == false)
                {
                    // Leading down crossings are discarded so that the list begins with an up
                    // crossing, which is where the cycle patterns below start.
                    _ZeroCrossingUporDownWithDigitalFilter.RemoveAt(0);
                    _ZeroCrossingTimeIntervalWithDigitalFilter.RemoveAt(0);
                }
                // Each pass needs three crossings. Fewer than three are left in the lists and
                // carried into the next call, where the crossings from the next block are appended
                // after them.
                while (_ZeroCrossingTimeIntervalWithDigitalFilter.Count >= 3)
                {
                    //Check if we have a valid cycle
                    if (_ZeroCrossingUporDownWithDigitalFilter[0] == true && _ZeroCrossingUporDownWithDigitalFilter[1] == false &&
                        _ZeroCrossingUporDownWithDigitalFilter[2] == true)
                    {

                        // Crossings 0 and 2 are consecutive up crossings, one full period apart.
                        // Example: a span of TICKS_IN_SECONDS/50 ticks gives 0.02 s and 50 Hz.
                        // Results at or below 20 Hz, or at or above 80 Hz, are stored as NaN
                        // rather than dropped, so the start and end lists still get an entry for
                        // that cycle.
                        long _frequencyTicks = _ZeroCrossingTimeIntervalWithDigitalFilter[2] - _ZeroCrossingTimeIntervalWithDigitalFilter[0];
                        double _frequencySeconds = (double)_frequencyTicks / TICKS_IN_SECONDS;
                        double _frequecy = 1 / _frequencySeconds;
                        if (_frequecy <= 20 || _frequecy >= 80 || smallavalue) _frequecy = double.NaN;
                        _FrequencyIntervalWithDigitalFilter.Add(_frequecy);

                        _StartFrequencyIntervalWithDigitalFilter.Add(_ZeroCrossingTimeIntervalWithDigitalFilter[0]);
                        _EndFrequencyIntervalWithDigitalFilter.Add(_ZeroCrossingTimeIntervalWithDigitalFilter[2]);
                        // Only two entries are removed, so the closing up crossing becomes the
                        // opening crossing of the next cycle, and adjacent periods share their
                        // boundary time.
                        _ZeroCrossingTimeIntervalWithDigitalFilter.RemoveRange(0, 2);
                        _ZeroCrossingUporDownWithDigitalFilter.RemoveRange(0, 2);
                        // CALCULATE Frequency
                    }
                    else if (_ZeroCrossingUporDownWithDigitalFilter[0] == true && _ZeroCrossingUporDownWithDigitalFilter[1] == false &&
                        _ZeroCrossingUporDownWithDigitalFilter[2] == false)
                    {
                        // Up, down, down cannot start a valid cycle, so all three crossings are
                        // discarded together.
                        _ZeroCrossingTimeIntervalWithDigitalFilter.RemoveRange(0, 3);
                        _ZeroCrossingUporDownWithDigitalFilter.RemoveRange(0, 3);
                    }
                    else
                    {
                        // Covers an up crossing followed by another up crossing, and a list that
                        // starts with a down crossing after an earlier removal. Only the first
                        // entry is dropped, and the pattern check repeats on the shifted list.
                        _ZeroCrossingTimeIntervalWithDigitalFilter.RemoveAt(0);
                        _ZeroCrossingUporDownWithDigitalFilter.RemoveAt(0);
                    }
                }
            }
        }
        #endregion Filrer Calculation

        #region Flags

        /// <summary>
        /// Copies the current group's flagged state into _FlaggingValue as 1 or 0, overwriting the
        /// previous value on every call made with DoFlagging true.
        /// </summary>
        public void CalculateFlagging(bool DoFlagging)
        {
            if (!DoFlagging)
                return;

            if (_CurrentData.Group.IsFlagged)
                _FlaggingValue = 1;
            else
                _FlaggingValue = 0;
        }

        #endregion Flags

        #region Frequency
        /// <summary>
        /// Feeds the frequency of every cycle in the current group, with its start and end times,
        /// into the 10-second average accumulator in cycle list order. This method never clears
        /// _Frequency10SecAvg.
        /// </summary>
        private void CalculateFrequency10SecAvg(bool DoFrequency)
        {
            if (!DoFrequency)
                return;
            if (DoFrequency)
            {
                List<CycleBase> CycleList = _CurrentData.Group.CycleList;
                for (int i = 0; i < CycleList.Count; i++)
                {
                    _Frequency10SecAvg.AddValue(CycleList[i].Frequency, CycleList[i].StartTime, CycleList[i].EndTime);
                }
            }
        }

        #endregion Frequency

        #region Groups

        /// <summary>
        /// Copies each requested harmonic or inter harmonic group or subgroup into the aggregation
        /// collection. Each flag is checked on its own, and a property whose flag is false is left
        /// with whatever the collection already held.
        /// </summary>
        private void CalculateGroups(bool DoHarmonicGroup, bool DoHarmonicSubGroup, bool DoInterHarmonicGroup, bool DoInterHarmonicSubGroup)
        {
            if (DoHarmonicGroup)
            {
                _AggregationCollection.HarmonicGroup = HarmonicGroup;
            }

            if (DoHarmonicSubGroup)
            {
                _AggregationCollection.HarmonicSubGroup = HarmonicSubGroup;

            }

            if (DoInterHarmonicGroup)
            {
                _AggregationCollection.InterHarmonicGroup = InterHarmonicGroup;

            }

            if (DoInterHarmonicSubGroup)
            {
                _AggregationCollection.InterHarmonicSubGroup = InterHarmonicSubGroup;
            }
        }




        #endregion Groups



        #region RMS
        /// <summary>
        /// Creates the RMS accumulator with the given averaging type on the first call only, turns
        /// on RMS calculation and registers SummUpRMS once in _BaseDelegetas. Every call then
        /// resets the accumulator and adds the attribute. The AvgType of later calls is not
        /// applied, because the accumulator already exists.
        /// </summary>
        public void InitializeSummaryRMS(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataRMS == null)
            {
                _SummaryDataRMS = new SummaryDataClassA(AvgType);
                _IsRMSNeeded = true;
                delegate_SummUpBaseParameters del_SummUp = new delegate_SummUpBaseParameters(SummUpRMS);
                _BaseDelegetas.Add(del_SummUp);
            }
            _SummaryDataRMS.Reset();
            _SummaryDataRMS.AddAttribute(Attribute);
        }

        /// <summary>
        /// Callback run from _BaseDelegetas. It passes the current _RMSValue with the group
        /// duration, so _RMSValue must already be computed for the group when the delegates run.
        /// </summary>
        private void SummUpRMS(double CurrentGroupDuration)
        {
            _SummaryDataRMS.SummUp(_RMSValue, CurrentGroupDuration);
        }
        #endregion RMS

        #region HRMS
        /// <summary>
        /// Same create-once, reset-every-call pattern as the RMS setup, here for _HRMSValue and its
        /// SummUpHRMS callback.
        /// </summary>
        public void InitializeSummaryHRMS(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataHRMS == null)
            {
                _SummaryDataHRMS = new SummaryDataClassA(AvgType);
                _IsHRMSNeeded = true;
                delegate_SummUpBaseParameters del_SummUp = new delegate_SummUpBaseParameters(SummUpHRMS);
                _BaseDelegetas.Add(del_SummUp);
            }
            _SummaryDataHRMS.Reset();
            _SummaryDataHRMS.AddAttribute(Attribute);
        }

        /// <summary>
        /// Passes the latest _HRMSValue with the group duration to the HRMS accumulator.
        /// </summary>
        private void SummUpHRMS(double CurrentGroupDuration)
        {
            _SummaryDataHRMS.SummUp(_HRMSValue, CurrentGroupDuration);
        }
        #endregion RMS

        #region UnderDeviation
        /// <summary>
        /// Besides enabling under deviation, this also sets _IsRMSNeeded, so RMS is calculated even
        /// when InitializeSummaryRMS is never called.
        /// </summary>
        public void InitializeSummaryUnderDeviation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataUnderDeviation == null)
            {
                _SummaryDataUnderDeviation = new SummaryDataClassA(AvgType);
                _IsUnderDeviationNeeded = true;
                _IsRMSNeeded = true;
                delegate_SummUpBaseParameters del_SummUp = new delegate_SummUpBaseParameters(SummUpUnderDeviation);
                _BaseDelegetas.Add(del_SummUp);
            }
            _SummaryDataUnderDeviation.Reset();
            _SummaryDataUnderDeviation.AddAttribute(Attribute);
        }

        private void SummUpUnderDeviation(double CurrentGroupDuration)
        {
            _SummaryDataUnderDeviation.SummUp(_UnderDeviationValue, CurrentGroupDuration);
        }
        #endregion UnderDeviation

        #region OverDeviation
        /// <summary>
        /// Mirrors the under deviation setup, including switching on RMS calculation, for the over
        /// deviation accumulator.
        /// </summary>
        public void InitializeSummaryOverDeviation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataOverDeviation == null)
            {
                _SummaryDataOverDeviation = new SummaryDataClassA(AvgType);
                _IsOverDeviationNeeded = true;
                _IsRMSNeeded = true;
                delegate_SummUpBaseParameters del_SummUp = new delegate_SummUpBaseParameters(SummUpOverDeviation);
                _BaseDelegetas.Add(del_SummUp);
            }
            _SummaryDataOverDeviation.Reset();
            _SummaryDataOverDeviation.AddAttribute(Attribute);
        }

        private void SummUpOverDeviation(double CurrentGroupDuration)
        {
            _SummaryDataOverDeviation.SummUp(_OverDeviationValue, CurrentGroupDuration);
        }
        #endregion OverDeviation

        #region THD
        /// <summary>
        /// Create-once setup for the THD accumulator. The callback is registered only inside the
        /// null check, so calling this again never adds a second SummUpTHD delegate.
        /// </summary>
        public void InitializeSummaryTHD(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataTHD == null)
            {
                _SummaryDataTHD = new SummaryDataClassA(AvgType);
                _IsTHDNeeded = true;
                delegate_SummUpBaseParameters del_SummUp = new delegate_SummUpBaseParameters(SummUpTHD);
                _BaseDelegetas.Add(del_SummUp);

            }
            _SummaryDataTHD.Reset();
            _SummaryDataTHD.AddAttribute(Attribute);
        }

        private void SummUpTHD(double CurrentGroupDuration)
        {
            _SummaryDataTHD.SummUp(_THDValue, CurrentGroupDuration);
        }
        #endregion THD

        #region KFactor
        /// <summary>
        /// Same pattern for the K factor accumulator; its callback passes _KFactorValue with the
        /// group duration.
        /// </summary>
        public void InitializeSummaryKFcator(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataKFactor == null)
            {

                _SummaryDataKFactor = new SummaryDataClassA(AvgType);
                _IsKFactorNeeded = true;
                delegate_SummUpBaseParameters del_SummUp = new delegate_SummUpBaseParameters(SummUpKFcator);
                _BaseDelegetas.Add(del_SummUp);
            }
            _SummaryDataKFactor.Reset();
            _SummaryDataKFactor.AddAttribute(Attribute);
        }

        private void SummUpKFcator(double CurrentGroupDuration)
        {
            _SummaryDataKFactor.SummUp(_KFactorValue, CurrentGroupDuration);
        }
        #endregion KFactor

        #region CrestFactor
        /// <summary>
        /// Same pattern for the crest factor accumulator; its callback passes _CrestFactorValue
        /// with the group duration.
        /// </summary>
        public void InitializeSummaryCrestFcator(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataCrestFactor == null)
            {

                _SummaryDataCrestFactor = new SummaryDataClassA(AvgType);
                _IsCrestFactorNeeded = true;
                delegate_SummUpBaseParameters del_SummUp = new delegate_SummUpBaseParameters(SummUpCrestFcator);
                _BaseDelegetas.Add(del_SummUp);
            }
            _SummaryDataCrestFactor.Reset();
            _SummaryDataCrestFactor.AddAttribute(Attribute);
        }

        private void SummUpCrestFcator(double CurrentGroupDuration)
        {
            _SummaryDataCrestFactor.SummUp(_CrestFactorValue, CurrentGroupDuration);
        }
        #endregion CrestFactor

        #region Frequency

        /// <summary>
        /// On the first call only, creates the working lists for the unfiltered frequency path,
        /// each with an initial capacity of 32, and a frequency accumulator that takes no averaging
        /// type. Repeated calls keep the lists and their contents; they only reset the accumulator
        /// and add the attribute.
        /// </summary>
        public void InitializeSummaryFrequency(CodesAttribute Attribute)
        {
            if (_SummaryDataFrequency == null)
            {
                _FrequencyInterval = new List<double>(32);
                _EndFrequencyInterval = new List<long>(32);
                _StartFrequencyInterval = new List<long>(32);
                _ZeroCrossingTimeInterval = new List<long>(32);
                _ZeroCrossingUporDown = new List<bool>(32);
                _SummaryDataFrequency = new SummaryDataFrequency();
                _IsFrequencyeeded = true;
                delegate_SummUpBaseParameters del_SummUp = new delegate_SummUpBaseParameters(SummUpFrequency);
                _BaseDelegetas.Add(del_SummUp);
            }
            _SummaryDataFrequency.Reset();
            _SummaryDataFrequency.AddAttribute(Attribute);
        }
        /// <summary>
        /// Passes the per-cycle frequency, start and end lists, which must stay the same length and
        /// index aligned. CurrentGroupDuration is not used, because each entry carries its own
        /// times.
        /// </summary>
        private void SummUpFrequency(double CurrentGroupDuration)
        {
            _SummaryDataFrequency.SummUp(_FrequencyInterval, _StartFrequencyInterval, _EndFrequencyInterval);
        }
        #endregion Freqeuncy

        #region FilterFreqeuncy
        /// <summary>
        /// Same setup for the path that uses the WithFilter lists and flag; these lists are
        /// separate from the unfiltered and the digitally filtered ones.
        /// </summary>
        public void InitializeSummaryFrequencyWithFilter(CodesAttribute Attribute)
        {
            if (_SummaryDataFrequencyWithFilter == null)
            {
                _FrequencyIntervalWithFilter = new List<double>(32);
                _EndFrequencyIntervalWithFilter = new List<long>(32);
                _StartFrequencyIntervalWithFilter = new List<long>(32);
                _ZeroCrossingTimeIntervalWithFilter = new List<long>(32);
                _ZeroCrossingUporDownWithFilter = new List<bool>(32);
                _SummaryDataFrequencyWithFilter = new SummaryDataFrequency();
                _IsFrequencyeededWithFilter = true;
                delegate_SummUpBaseParameters del_SummUp = new delegate_SummUpBaseParameters(SummUpFrequencyWithFilter);
                _BaseDelegetas.Add(del_SummUp);
            }
            _SummaryDataFrequencyWithFilter.Reset();
            _SummaryDataFrequencyWithFilter.AddAttribute(Attribute);
        }
        private void SummUpFrequencyWithFilter(double CurrentGroupDuration)
        {
            _SummaryDataFrequencyWithFilter.SummUp(_FrequencyIntervalWithFilter, _StartFrequencyIntervalWithFilter, _EndFrequencyIntervalWithFilter);
        }
        #endregion FilterFreqeuncy


        #region FilterFreqeuncyWaveForm
        /// <summary>
        /// The lists created here are the ones CalculateFrequencyWithDigitalFilter clears and fills
        /// and SummUpFrequencyWithDigitalFilter reads.
        /// </summary>
        public void InitializeSummaryFrequencyWithDigitalFilter(CodesAttribute Attribute)
        {
            if (_SummaryDataFrequencyWithDigitalFilter == null)
            {
                _FrequencyIntervalWithDigitalFilter = new List<double>(32);
                _EndFrequencyIntervalWithDigitalFilter = new List<long>(32);
                _StartFrequencyIntervalWithDigitalFilter = new List<long>(32);
                _ZeroCrossingTimeIntervalWithDigitalFilter = new List<long>(32);
                _ZeroCrossingUporDownWithDigitalFilter = new List<bool>(32);
                _SummaryDataFrequencyWithDigitalFilter = new SummaryDataFrequency();
                _IsFrequencyeededWithDigitalFilter = true;
                delegate_SummUpBaseParameters del_SummUp = new delegate_SummUpBaseParameters(SummUpFrequencyWithDigitalFilter);
                _BaseDelegetas.Add(del_SummUp);
            }
            _SummaryDataFrequencyWithDigitalFilter.Reset();
            _SummaryDataFrequencyWithDigitalFilter.AddAttribute(Attribute);
        }
        private void SummUpFrequencyWithDigitalFilter(double CurrentGroupDuration)
        {
            _SummaryDataFrequencyWithDigitalFilter.SummUp(_FrequencyIntervalWithDigitalFilter, _StartFrequencyIntervalWithDigitalFilter, _EndFrequencyIntervalWithDigitalFilter);
        }
        #endregion FilterFreqeuncy

        #region InterHarmonicAmplitude
        /// <summary>
        /// Registers one inter harmonic number for amplitude summing. It creates the shared
        /// dictionaries if they are absent, adds a NaN amplitude slot for the number and creates
        /// its accumulator once. No delegate is registered; _IsSummUpInterHarmonic marks that the
        /// per-number summing is needed.
        /// </summary>
        public void InitializeSummaryInterHarmonicAmplitude(int InterNumber, CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataInterHarmonic == null)
                _SummaryDataInterHarmonic = new Dictionary<int, SummaryDataInterHarmonicBase>();
            if (_InterHarmonicAmplitude == null)
                _InterHarmonicAmplitude = new Dictionary<int, double>();

            if (!_InterHarmonicAmplitude.ContainsKey(InterNumber))
                _InterHarmonicAmplitude.Add(InterNumber, double.NaN);

            if (!_SummaryDataInterHarmonic.ContainsKey(InterNumber))
            {
                SummaryDataInterHarmonicBase _NewSummaryData = new SummaryDataInterHarmonicBase(AvgType);
                _SummaryDataInterHarmonic.Add(InterNumber, _NewSummaryData);
            }
            // In this file the angle flag is set only by the angle setups, and they create both
            // angle dictionaries first, so here those dictionaries are only extended.
            // SummUpInterHarmonic then reads all three slots for this number.
            if (_IsInterHarmonicAngleNeeded && !_InterHarmonicAngle.ContainsKey(InterNumber))
            {
                _InterHarmonicAngle.Add(InterNumber, double.NaN);
                _InterHarmonicPhasorAngle.Add(InterNumber, double.NaN);
            }

            _IsInterHarmonicAmplitudeNeeded = true;
            _IsSummUpInterHarmonic = true;
            // Reset and AddAttribute run on every call, so registering the same number again
            // resets its accumulator.
            _SummaryDataInterHarmonic[InterNumber].Reset();
            _SummaryDataInterHarmonic[InterNumber].AddAttribute(Attribute);
        }
        #endregion InterHarmonicAmplitude

        #region InterHarmonicAngle
        /// <summary>
        /// Registers an inter harmonic number for angle summing. If amplitude summing is already
        /// on, every existing amplitude number first gets NaN angle and phasor angle slots, because
        /// switching on angles makes SummUpInterHarmonic read angles for every summed number. The
        /// requested number then gets amplitude, angle and accumulator entries if they are missing.
        /// </summary>
        public void InitializeSummaryInterHarmonicAngle(int InterNumber, CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataInterHarmonic == null)
                _SummaryDataInterHarmonic = new Dictionary<int, SummaryDataInterHarmonicBase>();
            if (_InterHarmonicAmplitude == null)
                _InterHarmonicAmplitude = new Dictionary<int, double>();
            if (_InterHarmonicAngle == null)
                _InterHarmonicAngle = new Dictionary<int, double>();
            if (_InterHarmonicPhasorAngle == null)
                _InterHarmonicPhasorAngle = new Dictionary<int, double>();



            if (_IsInterHarmonicAmplitudeNeeded)
                foreach (int num in _InterHarmonicAmplitude.Keys)
                {
                    // Angle and phasor angle are always added as a pair, so checking only
                    // _InterHarmonicAngle keeps both dictionaries on the same keys.
                    if (!_InterHarmonicAngle.ContainsKey(num))
                    {
                        _InterHarmonicAngle.Add(num, double.NaN);
                        _InterHarmonicPhasorAngle.Add(num, double.NaN);
                    }
                }

            if (!_InterHarmonicAmplitude.ContainsKey(InterNumber))
                _InterHarmonicAmplitude.Add(InterNumber, double.NaN);

            if (!_InterHarmonicAngle.ContainsKey(InterNumber))
            {
                _InterHarmonicAngle.Add(InterNumber, double.NaN);
                _InterHarmonicPhasorAngle.Add(InterNumber, double.NaN);
            }

            if (!_SummaryDataInterHarmonic.ContainsKey(InterNumber))
            {
                SummaryDataInterHarmonicBase _NewSummaryData = new SummaryDataInterHarmonicBase(AvgType);
                _SummaryDataInterHarmonic.Add(InterNumber, _NewSummaryData);
            }

            _IsInterHarmonicAngleNeeded = true;
            _IsSummUpInterHarmonic = true;
            _SummaryDataInterHarmonic[InterNumber].Reset();

            _SummaryDataInterHarmonic[InterNumber].AddAttribute(Attribute);
        }
        #endregion InterHarmonicAngle

        /// <summary>
        /// Sums one registered inter harmonic number. When angles are needed, it reads the
        /// amplitude, angle and phasor angle slots for the number; otherwise it reads only the
        /// amplitude. The setup methods add those slots when they register the number. A number
        /// without an accumulator throws ArgumentException.
        /// </summary>
        private void SummUpInterHarmonic(int InterNumber, double CurrentGroupDuration)
        {
            if (!_SummaryDataInterHarmonic.ContainsKey(InterNumber))
                throw new ArgumentException("The inter harmonic " + InterNumber + " was not initialized");
            SummaryDataInterHarmonicBase _SummaryData = _SummaryDataInterHarmonic[InterNumber];
            if (_IsInterHarmonicAngleNeeded)
            {
                double amplitude = _InterHarmonicAmplitude[InterNumber];
                double angle = _InterHarmonicAngle[InterNumber];
                double phasorangle = _InterHarmonicPhasorAngle[InterNumber];
                _SummaryData.SummUp(amplitude, angle, phasorangle, CurrentGroupDuration);
            }
            else
            {
                double value = _InterHarmonicAmplitude[InterNumber];
                _SummaryData.SummUp(value, CurrentGroupDuration);
            }
        }


        #region Fundamental Angle

        /// <summary>
        /// Only switches the fundamental angle calculation on; there is no accumulator or delegate
        /// for it in this method.
        /// </summary>
        public void InitializeFundamentalAngle()
        {
            _IsFundamentalAngleNeeded = true;
        }

        #endregion Fundamental Angle

        #region InterHarmonicGroup

        /// <summary>
        /// Sets up summing for one inter harmonic group number. The set and dictionary are created
        /// on the first call, while _IsInterHarmonicGroupNeeded is still false. Later calls add the
        /// number once, and every call resets its accumulator and adds the attribute. The set and
        /// dictionary receive the same keys, so the set check in SummUpInterHarmonicGroup also
        /// covers the dictionary lookup.
        /// </summary>
        public void InitializeSummaryInterHarmonicGroup(int InterHarmonicNumber, CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_IsInterHarmonicGroupNeeded == false)
            {
                _InterHarmonicGroup = new HashSet<int>();
                _SummaryDataInterHarmonicGroup = new Dictionary<int, SummaryDataClassA>();
                _IsInterHarmonicGroupNeeded = true;
                _IsSummUpInterHarmonicGroup = true;
            }
            if (_InterHarmonicGroup.Contains(InterHarmonicNumber) == false)
            {

                SummaryDataClassA _NewSummaryData = new SummaryDataClassA(AvgType);
                _InterHarmonicGroup.Add(InterHarmonicNumber);
                _SummaryDataInterHarmonicGroup.Add(InterHarmonicNumber, _NewSummaryData);
            }
            _SummaryDataInterHarmonicGroup[InterHarmonicNumber].Reset();
            _SummaryDataInterHarmonicGroup[InterHarmonicNumber].AddAttribute(Attribute);
        }

        /// <summary>
        /// InterHarmonicGroup is zero-based, so number 1 reads index 0. Numbers outside 1 to
        /// MAX_NUMBER_OF_HARMONICS use 0 instead of indexing the array. The value then goes through
        /// CheckPercentageFromNominal with the current minimum nominal percentage before it is
        /// summed.
        /// </summary>
        private void SummUpInterHarmonicGroup(int InterHarmonicNumber, double CurrentGroupDuration)
        {
            if (!_InterHarmonicGroup.Contains(InterHarmonicNumber))
                throw new ArgumentException("The InterHarmonic " + InterHarmonicNumber + " was not initialized");
            SummaryDataClassA _SummaryData = _SummaryDataInterHarmonicGroup[InterHarmonicNumber];
            double value;
            if (InterHarmonicNumber > 0 && InterHarmonicNumber <= MAX_NUMBER_OF_HARMONICS)
                value = InterHarmonicGroup[InterHarmonicNumber - 1];
            else
                value = 0;

            value = CheckPercentageFromNominal(value, _CurrentMinimumNominalPercentage);
            _SummaryData.SummUp(value, CurrentGroupDuration);
        }

        #endregion InterHarmonicGroup

        #region InterHarmonicSubGroup

        /// <summary>
        /// Same as the group setup, but with its own set, dictionary and flags for subgroup values.
        /// </summary>
        public void InitializeSummaryInterHarmonicSubGroup(int InterHarmonicNumber, CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_IsInterHarmonicSubGroupNeeded == false)
            {
                _InterHarmonicSubGroup = new HashSet<int>();
                _SummaryDataInterHarmonicSubGroup = new Dictionary<int, SummaryDataClassA>();
                _IsInterHarmonicSubGroupNeeded = true;
                _IsSummUpInterHarmonicSubGroup = true;
            }
            if (_InterHarmonicSubGroup.Contains(InterHarmonicNumber) == false)
            {

                SummaryDataClassA _NewSummaryData = new SummaryDataClassA(AvgType);
                _InterHarmonicSubGroup.Add(InterHarmonicNumber);
                _SummaryDataInterHarmonicSubGroup.Add(InterHarmonicNumber, _NewSummaryData);
            }
            _SummaryDataInterHarmonicSubGroup[InterHarmonicNumber].Reset();
            _SummaryDataInterHarmonicSubGroup[InterHarmonicNumber].AddAttribute(Attribute);
        }

        /// <summary>
        /// Uses the same indexing and range rule as the group summing, reads InterHarmonicSubGroup
        /// and passes the subgroup duration.
        /// </summary>
        private void SummUpInterHarmonicSubGroup(int InterHarmonicNumber, double CurrentSubGroupDuration)
        {
            if (!_InterHarmonicSubGroup.Contains(InterHarmonicNumber))
                throw new ArgumentException("The InterHarmonic " + InterHarmonicNumber + " was not initialized");
            SummaryDataClassA _SummaryData = _SummaryDataInterHarmonicSubGroup[InterHarmonicNumber];
            double value;
            if (InterHarmonicNumber > 0 && InterHarmonicNumber <= MAX_NUMBER_OF_HARMONICS)
                value = InterHarmonicSubGroup[InterHarmonicNumber - 1];
            else
                value = 0;

            value = CheckPercentageFromNominal(value, _CurrentMinimumNominalPercentage);
            _SummaryData.SummUp(value, CurrentSubGroupDuration);
        }

        #endregion InterHarmonicSubGroup

        #region InterHarmonicAmplitudeAll

        /// <summary>
        /// Sets up summing of all inter harmonic amplitudes at once. The all-numbers accumulator
        /// and its SummUpInterHarmonic(double) delegate are created once and shared with
        /// InitializeSummaryInterHarmonicAngleAll, so calling both registers a single delegate. A
        /// missing amplitude dictionary is filled with NaN for keys 0 to
        /// MAX_NUMBER_OF_INTER_HARMONICS - 1. An existing dictionary, such as one from the
        /// per-number setups, is kept with its keys.
        /// </summary>
        public void InitializeSummaryInterHarmonicAmplitudeAll(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataInterHarmonicAll == null)
            {
                _SummaryDataInterHarmonicAll = new SummaryDataInterHarmonicAll(AvgType);
                delegate_SummUpBaseParameters del_SummUp = new delegate_SummUpBaseParameters(SummUpInterHarmonic);
                _BaseDelegetas.Add(del_SummUp);
            }
            if (_InterHarmonicAmplitude == null)
            {
                _InterHarmonicAmplitude = new Dictionary<int, double>();
                for (int k = 0; k < MAX_NUMBER_OF_INTER_HARMONICS; k++)
                    _InterHarmonicAmplitude.Add(k, double.NaN);
            }

            _IsInterHarmonicAmplitudeNeeded = true;
            _SummaryDataInterHarmonicAll.Reset();
            _SummaryDataInterHarmonicAll.AddAttribute(Attribute);
        }


        #endregion InterHarmonicAmplitudeAll

        #region InterHarmonicAngleAll

        /// <summary>
        /// Angle counterpart of the amplitude-all setup, sharing the same accumulator and delegate.
        /// When neither dictionary exists, the amplitude, angle and phasor angle dictionaries are
        /// all created with NaN for keys 0 to MAX_NUMBER_OF_INTER_HARMONICS - 1.
        /// </summary>
        public void InitializeSummaryInterHarmonicAngleAll(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataInterHarmonicAll == null)
            {
                _SummaryDataInterHarmonicAll = new SummaryDataInterHarmonicAll(AvgType);
                delegate_SummUpBaseParameters del_SummUp = new delegate_SummUpBaseParameters(SummUpInterHarmonic);
                _BaseDelegetas.Add(del_SummUp);
            }
            if (_InterHarmonicAngle == null && _InterHarmonicAmplitude == null)
            {
                _InterHarmonicAmplitude = new Dictionary<int, double>();
                _InterHarmonicAngle = new Dictionary<int, double>();
                _InterHarmonicPhasorAngle = new Dictionary<int, double>();
                for (int k = 0; k < MAX_NUMBER_OF_INTER_HARMONICS; k++)
                {
                    _InterHarmonicAmplitude.Add(k, double.NaN);
                    _InterHarmonicAngle.Add(k, double.NaN);
                    _InterHarmonicPhasorAngle.Add(k, double.NaN);
                }
            }
            // A null angle dictionary reaches this block only when amplitudes already exist,
            // because the block above creates all three. Angle and phasor angle then get the full
            // key range, and the existing amplitude keys are left as they are.
            if (_InterHarmonicAngle == null)
            {
                _InterHarmonicAngle = new Dictionary<int, double>();
                _InterHarmonicPhasorAngle = new Dictionary<int, double>();
                for (int k = 0; k < MAX_NUMBER_OF_INTER_HARMONICS; k++)
                {
                    _InterHarmonicAngle.Add(k, double.NaN);
                    _InterHarmonicPhasorAngle.Add(k, double.NaN);
                }
            }
            _IsInterHarmonicAngleNeeded = true;
            _SummaryDataInterHarmonicAll.Reset();
            _SummaryDataInterHarmonicAll.AddAttribute(Attribute);
        }

        #endregion InterHarmonicAngleAll

        #region InterHarmonicSum

        /// <summary>
        /// Callback for the all-numbers accumulator. Each list is copied from a dictionary's
        /// Values, so its length is that dictionary's key count and its order is that dictionary's
        /// enumeration order. When angles are needed, all three lists are passed; otherwise only
        /// the amplitudes.
        /// </summary>
        private void SummUpInterHarmonic(double CurrentGroupDuration)
        {
            if (_IsInterHarmonicAngleNeeded)
            {
                List<double> amplitude = new List<double>(this._InterHarmonicAmplitude.Values);
                List<double> angle = new List<double>(this._InterHarmonicAngle.Values);
                List<double> phasorangle = new List<double>(this._InterHarmonicPhasorAngle.Values);
                _SummaryDataInterHarmonicAll.SummUp(amplitude, angle, phasorangle, CurrentGroupDuration);
            }
            else
            {
                List<double> value = new List<double>(this._InterHarmonicAmplitude.Values);
                _SummaryDataInterHarmonicAll.SummUp(value, CurrentGroupDuration);
            }
        }

        #endregion InterHarmonicSum

        #region InterHarmonicGroupAll

        /// <summary>
        /// Create-once setup of the accumulator that receives all inter harmonic group values as
        /// one list per summing pass.
        /// </summary>
        public void InitializeSummaryInterHarmonicGroupAll(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataInterHarmonicGroupAll == null)
            {
                _SummaryDataInterHarmonicGroupAll = new SummaryDataHarmonicClassA(AvgType);
                delegate_SummUpBaseParameters del_SummUp = new delegate_SummUpBaseParameters(SummUpInterHarmonicGroupAll);
                _BaseDelegetas.Add(del_SummUp);
            }
            _SummaryDataInterHarmonicGroupAll.Reset();
            _SummaryDataInterHarmonicGroupAll.AddAttribute(Attribute);
        }

        /// <summary>
        /// Builds a list in which index i holds group i. Index 0 is a NaN placeholder and indexes 1
        /// to MAX_NUMBER_OF_HARMONICS read InterHarmonicGroup[i - 1], so the list ends with
        /// MAX_NUMBER_OF_HARMONICS + 1 entries. Each value passes through
        /// CheckPercentageFromNominal, as in the single-number summing.
        /// </summary>
        private void SummUpInterHarmonicGroupAll(double CurrentGroupDuration)
        {
            List<double> InterHarmonics = new List<double>(MAX_NUMBER_OF_HARMONICS);
            InterHarmonics.Add(double.NaN);
            double value;
            for (int i = 1; i <= MAX_NUMBER_OF_HARMONICS; i++)
            {
                value = InterHarmonicGroup[i - 1];

                value = CheckPercentageFromNominal(value, _CurrentMinimumNominalPercentage);
                InterHarmonics.Add(value);
            }
            _SummaryDataInterHarmonicGroupAll.SummUp(InterHarmonics, CurrentGroupDuration);
        }
        #endregion InterHarmonicGroupAll

        #region InterHarmonicSubGroupAll

        /// <summary>
        /// Subgroup counterpart of the group-all setup, with its own accumulator and delegate.
        /// </summary>
        public void InitializeSummaryInterHarmonicSubGroupAll(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataInterHarmonicSubGroupAll == null)
            {
                _SummaryDataInterHarmonicSubGroupAll = new SummaryDataHarmonicClassA(AvgType);
                delegate_SummUpBaseParameters del_SummUp = new delegate_SummUpBaseParameters(SummUpInterHarmonicSubGroupAll);
                _BaseDelegetas.Add(del_SummUp);
            }
            _SummaryDataInterHarmonicSubGroupAll.Reset();
            _SummaryDataInterHarmonicSubGroupAll.AddAttribute(Attribute);
        }

        /// <summary>
        /// Same one-based layout as the group-all summing, with NaN at index 0, but the values are
        /// taken from InterHarmonicSubGroup.
        /// </summary>
        private void SummUpInterHarmonicSubGroupAll(double CurrentSubGroupDuration)
        {
            List<double> InterHarmonics = new List<double>(MAX_NUMBER_OF_HARMONICS);
            InterHarmonics.Add(double.NaN);
            double value;
            for (int i = 1; i <= MAX_NUMBER_OF_HARMONICS; i++)
            {
                value = InterHarmonicSubGroup[i - 1];

                value = CheckPercentageFromNominal(value, _CurrentMinimumNominalPercentage);
                InterHarmonics.Add(value);
            }
            _SummaryDataInterHarmonicSubGroupAll.SummUp(InterHarmonics, CurrentSubGroupDuration);
        }
        #endregion InterHarmonicSubGroup
    }
}
