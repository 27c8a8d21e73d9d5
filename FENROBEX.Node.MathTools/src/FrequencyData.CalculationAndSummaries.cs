/*
 * Turns a stream of signal cycles into frequency values and waveform slices, and feeds them into
 * summary objects. InitializeData and NextCycle each add one cycle to a cycle list. Once enough
 * cycles are held, Calculate resamples the group once and band-limits it with a forward and
 * inverse FFT. It then hands that shared sample vector both to zero-crossing frequency detection
 * and to waveform extraction. A second cycle list feeds an unfiltered waveform of the separator
 * interval. SummUp pushes whatever Calculate produced into the summaries switched on by the
 * Initialize methods, so Calculate has to run before SummUp at each step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Node.MathTools.ClassA;
using FENROBEX.Node.MathTools.CycleByCycle;
using FENROBEX.Node.Common.Data.Enums;

namespace FENROBEX.Node.MathTools
{
    public partial class FrequencyData : ISignalBase
{
        /// <summary>
        /// Multiplier from milliseconds to ticks, used when placing each cycle's start time; being
        /// readonly, it cannot change after construction.
        /// </summary>
        readonly long TICKS_PER_MILLISECOND;

        /// <summary>
        /// Each source signal is advanced only while it lags this object's cycle counter, so a
        /// signal already moved forward elsewhere is not advanced twice. The new cycle is then
        /// built from the signals' current state.
        /// </summary>
        public void NextCycle()
        {
            _CurrentCycle++;
            if (_FrequencySignal.CurrentCycle < _CurrentCycle)
            {
                _FrequencySignal.NextCycle();
            }
            if (_BaseSignal.CurrentCycle < _CurrentCycle)
            {
                _BaseSignal.NextCycle();
            }
            //get date time for cycle!
            AddCycleToCycleList();
        }



        public void Calculate()
        {
            // The frequency outputs are cleared on every call. On a step where no group was full,
            // SummUpFrequency and SummUpFrequencyStatistics therefore see null and add nothing.
            _FrequencyIntervalWithDigitalFilter = null;
            _StartFrequencyIntervalWithDigitalFilter = null;
            _EndFrequencyIntervalWithDigitalFilter = null;

            if (IsGroupFull)
            {
                // Frequency is worked out when either the filtered frequency summary or the
                // statistics need it, because both read the same output lists.
                CalculateFrequency(_IsFrequencyeededWithDigitalFilterNeeded || _IsFrequencyStatisticNeeded);
                CalculateWaveform(_IsWaveformNeeded);
                // ClearList runs only after frequency and waveform have both used the same cached
                // Sample result, and it then drops the oldest cycles and that cache.
                ClearList();
            }

            if (IsSeparatorCycleListFull)
            {
                // The separator waveform uses its own cycle list and cache, independent of the
                // main group.
                CalculateWaveformSeparator(_IsWaveformSeparatorNeeded);
                ClearSeparator();
            }
 
        }

        private void CalculateFrequency(bool DoFrequency)
        {
            if (! DoFrequency)
            {
                return;
            }


            // Sample is cached until ClearList runs, so calling it here and again in
            // CalculateWaveform resamples the group only once.
            Sample();
            //from 255
            int StartIndex = 255;
            //to 767
            int EndIndex = 767;
            
            List<bool>_UporDownList;
            List<long> _ZeroCrossListTime;
            // Zero crossings are searched only between sample indices 255 and 767. The filter
            // yields each crossing's direction and time, and the detector turns these into
            // frequency values, each with its own start and end time.
            _ZeroCrossingFilter.Filter(_SamapleVector, _TimeVector, StartIndex, EndIndex, out _UporDownList, out _ZeroCrossListTime);
            _FrequencyDetector.Detect(_UporDownList, _ZeroCrossListTime, out _FrequencyIntervalWithDigitalFilter, out _StartFrequencyIntervalWithDigitalFilter, out _EndFrequencyIntervalWithDigitalFilter);
            _LastWaveEndTime = _TimeVector[EndIndex];
        }




    

        private void CalculateWaveform(bool DoWaveform)
        {
            if (!DoWaveform)
            {
                return;
            }

            Sample();
             //from 255
            int StartIndex = 255;
            //to 767
            int EndIndex = 767;

            // The loop copies 512 samples, at indices 255 to 766. Each sample's end time is the
            // next sample's time, which is why index 767 is read but never added.
            for (int i = StartIndex; i < EndIndex; i++)
            {
                _WaveformInterval.Add(_SamapleVector[i]);
                _WaveformStartTimeInterval.Add(_TimeVector[i]);
                _WaveformEndTimeInterval.Add(_TimeVector[i + 1]);
            }
            _LastWaveEndTime = _TimeVector[EndIndex];


        }
        private void CalculateWaveformSeparator(bool DoWaveform)
        {
            if (!DoWaveform)
            {
                return;
            }

            //last cycle time could be out of "slicedoubleSampl/4" where ::  SampleSeparator();
            SampleSeparator();

            int i;
            // Every sample except the last gets the following sample's time as its end time. This
            // loop and the lines after it need the separator vector to hold at least two samples.
            for (i = 0; i < _SeparatorSamapleVector.Length - 1; i++)
            {
                _WaveformSeparatorInterval.Add(_SeparatorSamapleVector[i]);
                _WaveformSeparatorStartTimeInterval.Add(_SeparatorTimeVector[i]);
                _WaveformSeparatorEndTimeInterval.Add(_SeparatorTimeVector[i + 1]);
            }       
            
            //voltage interval is the same as calculated above (but StartTime - EndTime are slightly different: from [on the first cycle] "_LastWaveEndTime" to [on the second cycle]"_LastWaveEndTime + InterwalMili)
            long InterwalMili = _WaveformSeparatorEndTimeInterval[_SeparatorSamapleVector.Length - 2] - _WaveformSeparatorStartTimeInterval[_SeparatorSamapleVector.Length - 2]; //last interval in the first cycle
            // The last sample has no following time, so its end borrows the length of the interval
            // before it. If the final two times are 100 and 110, InterwalMili is 10 and the last
            // sample ends at 120.
            _WaveformSeparatorInterval.Add(_SeparatorSamapleVector[_SeparatorSamapleVector.Length-1]);
            _WaveformSeparatorStartTimeInterval.Add(_SeparatorTimeVector[_SeparatorSamapleVector.Length - 1] );
            _WaveformSeparatorEndTimeInterval.Add(_SeparatorTimeVector[_SeparatorSamapleVector.Length - 1] + InterwalMili);

        }
        /// <summary>
        /// Each summary is updated only if its Initialize method switched it on.
        /// </summary>
        public void SummUp()
        {
            if (_IsFrequencyeededWithDigitalFilterNeeded)
            {
                SummUpFrequency();
            }

            if (_IsWaveformNeeded)
            {
                SummUpWaveform();
            }

            if (_IsWaveformSeparatorNeeded)
            {
                SummUpWaveformSeparator();
            }
            
            if (_IsFrequencyStatisticNeeded)
            {
                SummUpFrequencyStatistics(_CurrentGroupDuration);
            }
            
        }

        /// <summary>
        /// The buffers and the summary are allocated only on the first call. Every call resets the
        /// summary, adds the attribute again and switches frequency summing on.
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
            }

            _IsFrequencyeededWithDigitalFilterNeeded = true;
            _SummaryDataFrequencyWithDigitalFilter.Reset();
            _SummaryDataFrequencyWithDigitalFilter.AddAttribute(Attribute);
        }

        private void SummUpFrequency()
        {

            // A null list means Calculate processed no group on this step.
            if (_FrequencyIntervalWithDigitalFilter == null)
            {
                return;
            }
            _SummaryDataFrequencyWithDigitalFilter.SummUp(_FrequencyIntervalWithDigitalFilter, _StartFrequencyIntervalWithDigitalFilter, _EndFrequencyIntervalWithDigitalFilter);
        }


        public void InitializeSummaryWaveformWithOverlapingFFTFilter(CodesAttribute Attribute)
        {
            if (_SummaryDataWaveform == null)
            {
                _SummaryDataWaveform = new SummaryDataWaveformClassA();
            }

            // The waveform buffers are replaced on every call, dropping any samples gathered
            // before it.
            _WaveformInterval = new List<float>();
            _WaveformStartTimeInterval = new List<long>();
            _WaveformEndTimeInterval = new List<long>();
           
            _IsWaveformNeeded = true;
            _SummaryDataWaveform.Reset();

        }
        private void SummUpWaveform()
        {
            if (_WaveformInterval.Count > 0)
            { 
           
                // ToArray hands the summary its own arrays. The lists are then replaced so the
                // next group starts empty, and nothing is added on steps where no group was
                // processed.
                _SummaryDataWaveform.AddWaveform(_WaveformInterval.ToArray());
                _SummaryDataWaveform.AddStartVector(_WaveformStartTimeInterval.ToArray());
                _SummaryDataWaveform.AddEndVector(_WaveformEndTimeInterval.ToArray());

                _WaveformInterval = new List<float>();
                _WaveformStartTimeInterval = new List<long>();
                _WaveformEndTimeInterval = new List<long>();
            }
        }

        public void InitializeSummaryWaveformSeparatorWithOverlapingFFTFilter(CodesAttribute Attribute)
        {
            if (_SummaryDataWaveformSeparator == null)
            {
                _SummaryDataWaveformSeparator = new SummaryDataWaveformClassA();
            }

            _WaveformSeparatorInterval = new List<float>();
            _WaveformSeparatorStartTimeInterval = new List<long>();
            _WaveformSeparatorEndTimeInterval = new List<long>();

            _IsWaveformSeparatorNeeded = true;
            
            _SummaryDataWaveformSeparator.Reset();

        }
        private void SummUpWaveformSeparator()
        {
            if (_WaveformSeparatorInterval.Count > 0)
            {
                _SummaryDataWaveformSeparator.AddWaveform(_WaveformSeparatorInterval.ToArray());
                _SummaryDataWaveformSeparator.AddStartVector(_WaveformSeparatorStartTimeInterval.ToArray());
                _SummaryDataWaveformSeparator.AddEndVector(_WaveformSeparatorEndTimeInterval.ToArray());

                // Fresh lists keep the next separator group apart from the one just handed over.
                _WaveformSeparatorInterval = new List<float>();
                _WaveformSeparatorStartTimeInterval = new List<long>();
                _WaveformSeparatorEndTimeInterval = new List<long>();
            }
        }
        /// <summary>
        /// Unlike the other initializers, this one creates the statistics object, sets its enable
        /// flag and allocates the frequency buffers only on the first call. Every call refreshes
        /// the statistics' time range from the current signal's start and end.
        /// </summary>
        public void InitializeSummaryFrequencyStatistics(StatisticDataStep Step)
        {
            if (_FrequencyStatistic == null)
            {
                _FrequencyStatistic = new SummaryDataStatistics(Step);

                _IsFrequencyStatisticNeeded = true;

                _FrequencyIntervalWithDigitalFilter = new List<double>(32);
                _EndFrequencyIntervalWithDigitalFilter = new List<long>(32);
                _StartFrequencyIntervalWithDigitalFilter = new List<long>(32);
                _ZeroCrossingTimeIntervalWithDigitalFilter = new List<long>(32);
                _ZeroCrossingUporDownWithDigitalFilter = new List<bool>(32);
            }

            _FrequencyStatistic.StartTime = _SignalStartTime;
            _FrequencyStatistic.EndTime = _SignalEndTime;
        }

        private void SummUpFrequencyStatistics(double CurrentGroupDuration)
        {
            // No frequency values were produced on this step, so there is nothing to add.
            if (_FrequencyIntervalWithDigitalFilter == null || _FrequencyIntervalWithDigitalFilter.Count == 0)
            {
                return;
            }
            //Timespan of signal
            long ltemp = _EndFrequencyIntervalWithDigitalFilter[_EndFrequencyIntervalWithDigitalFilter.Count - 1] - _StartFrequencyIntervalWithDigitalFilter[0];
            //convert ticks in seconds
            double dtempSpanSignal = TimeSpan.FromTicks(ltemp).TotalSeconds;
            //use only intervals of signal where freq is being calculated
            double dtempSpan  = dtempSpanSignal / _FrequencyIntervalWithDigitalFilter.Count;
            
            // The span from the first interval's start to the last interval's end, divided by the
            // number of values, gives each value's average duration. For example, 10 values
            // spanning 2,000,000 ticks (0.2 s for TimeSpan) give 0.02 s each.
            _FrequencyStatistic.AddValue(_FrequencyIntervalWithDigitalFilter.ToArray(), dtempSpan);

        }

        /// <summary>
        /// Starts a new signal block. The cycle counter and elapsed duration restart at zero, so
        /// cycle start times are measured from StartTime.
        /// </summary>
        public void InitializeData(SignalDataBase BaseSignal, SignalDataFrequency FrequencySignal, BaseFrequency FrequencyNominal, long StartTime, long EndTime)
        {
            _BaseSignal = BaseSignal;
            _FrequencySignal = FrequencySignal;
            _FrequencyNominal = FrequencyNominal;

            _CurrentCycle = 0;

            _SignalStartTime = StartTime;
            _SignalEndTime = EndTime;
            _DurationTillCurrentCycle = 0.0;

            if (_LastCycle != null)
            {
                long ticksDelta =  Math.Abs(_SignalStartTime - _LastCycle.EndTime);
                    
                // Because of Math.Abs, a gap in either direction larger than
                // MAX_CYCLES_DISTANCE_IN_TICKS triggers the reset. It discards the held cycles and
                // restarts the filter and detector, so no group spans the gap.
                if (ticksDelta > MAX_CYCLES_DISTANCE_IN_TICKS)
                {
                    // clear list and reseat filter - server missing some time
                    _CycleList.Clear();
                    _ZeroCrossingFilter.InitiateFilter();
                    _FrequencyDetector.InitiateDetector();
                }
            }

            // The block's first cycle is added here; NextCycle adds the ones after it.
            AddCycleToCycleList();
            _IsInitialized = false;
        }

        public void Reset()
        {
            // Nulling the cached samples makes the next Sample call resample from the cycle list.
            _SamapleVector = null;
            _IsFrequencyeededWithDigitalFilterNeeded = false;
            _IsInitialized = true;
        }

        //Props
        public bool IsInitialized { get { return _IsInitialized; } }
        public SummaryDataFrequency SummaryFrequencyWithDigitalFilter { get { return _SummaryDataFrequencyWithDigitalFilter; } }
        public SummaryDataWaveformClassA SummaryWaveformWithOverlapingFFTFilter { get { return _SummaryDataWaveform; } }
        public SummaryDataWaveformClassA SummaryWaveformSeparatorWithOverlapingFFTFilter { get { return _SummaryDataWaveformSeparator; } }
        public SummaryDataStatistics FrequencyStatistic { get { return _FrequencyStatistic; } }
        //private
        private unsafe void  Sample()
        {
            // The samples are computed once per group and reused until ClearList or Reset nulls
            // them.
            if (_SamapleVector == null)
            {

                CycleGroup group = new CycleGroup(_CycleList);
                group.StartTime = _CycleList[0].StartTime;
                group.EndTime = _CycleList[_CycleList.Count - 1].EndTime;
                // The span from the first cycle's start to the last cycle's end is resampled into
                // NUMBER_OF_SAMPLE_POINTS values with matching times.
                SampleGroup.Sample(group, NUMBER_OF_SAMPLE_POINTS, MAX_FREQUENCY_TO_SAMPLE, out _SamapleVector, out _TimeVector);

                _CurrentGroupDuration = TimeSpan.FromTicks(group.Duration).TotalSeconds;
                // The fixed block pins the array so the garbage collector cannot move it while the
                // transform writes into it in place.
                fixed (float* pSamples = _SamapleVector)
                {
                    uFourierWrapper.FFTReal(pSamples, _SamapleVector.Length);
                }
                // Zeroing the bins below MIN_HARMONIC_INDEX and from index 30 up keeps only bins
                // MIN_HARMONIC_INDEX to 29. The inverse transform then turns that band-limited
                // spectrum back into time samples in the same array.
                for (int i = 0; i < MIN_HARMONIC_INDEX; i++)
                {
                    _SamapleVector[i] = 0;
                }
                for (int i = _SamapleVector.Length-1; i >=30 ; i--)
                {
                    _SamapleVector[i] = 0;
                }
                fixed (float* pSpectrum = _SamapleVector)
                {
                    uFourierWrapper.IFFTReal(pSpectrum, _SamapleVector.Length);
                }
            }

            
        }
        // sample just the separator time inteval and not the cycle itself
        private void SampleSeparator()
        {
            // Unlike Sample, no spectral filtering is applied here. The result is kept until
            // ClearSeparator runs, and this call also overwrites _CurrentGroupDuration.
            if (_SeparatorSamapleVector == null)
            {
                CycleGroup group = new CycleGroup(_SeparatorCycleList);
                group.StartTime = _SeparatorCycleList[0].StartTime;
                group.EndTime = _SeparatorCycleList[_SeparatorCycleList.Count - 1].EndTime;
                SampleGroup.SampleOnlySeparator(group, NUMBER_OF_SAMPLE_POINTS, MAX_FREQUENCY_TO_SAMPLE, out _SeparatorSamapleVector, out _SeparatorTimeVector);
                _CurrentGroupDuration = TimeSpan.FromTicks(group.Duration).TotalSeconds;
            }


        }
        private void AddCycleToCycleList()
        {
            // A cycle's start is the block start plus the summed durations of the earlier cycles,
            // converted from seconds to milliseconds, then to ticks, and rounded.
            double dtemp = _DurationTillCurrentCycle * MILLISECONDS_IN_ONE_SECOND;
            long startTimeOffset = (long)Math.Round(dtemp * TICKS_PER_MILLISECOND);
            long dateTimeCurrentCycle = _SignalStartTime + startTimeOffset;
            
            // A fresh cycle with cloned harmonic and complex data is built only when the frequency
            // or base signal has changed. Otherwise the previous cycle is shallow-cloned and only
            // its frequency and start time are replaced, which relies on _LastCycle having been
            // set by an earlier call.
            CycleBase cycle;
            // if either frequency or base have ben changed do new cycle
            if (_FrequencySignal.IsFrequencyChanged || _BaseSignal.IsCycleChanged)
            {
                cycle = new CycleBase(dateTimeCurrentCycle, _FrequencySignal.CurrentCycleFrequency, _BaseSignal.CloneHarmonicList, _BaseSignal.CloneReal, _BaseSignal.CloneImage, _BaseSignal.NominalDouble, _FrequencyNominal);
                _LastCycle = cycle;
            }
            else //else use previous ones
            {
                cycle = _LastCycle.ShallowClone();
                cycle.Frequency = _FrequencySignal.CurrentCycleFrequency;
                cycle.StartTime = dateTimeCurrentCycle;
            }


            //frequency
            _CycleList.Add(cycle);

            //waveform - used with <- _WaveformSeparatorInterval (drawing of wave)
            if (_IsWaveformSeparatorNeeded)
            {
                // The same cycle object goes into both lists.
                _SeparatorCycleList.Add(cycle);
            }

            double temp = _FrequencySignal.CurrentCycleDuration;
            // The duration is added after the cycle is placed, so it sets the start of the next
            // cycle, not this one.
            _DurationTillCurrentCycle += temp;
        }

        /// <summary>
        /// A group is full at NUMBER_OF_CYCLES_IN_GROUP cycles. Because ClearList removes only the
        /// first five, the next group reuses the remaining cycles.
        /// </summary>
        private bool IsGroupFull { get { if (_CycleList.Count >= NUMBER_OF_CYCLES_IN_GROUP) { return true; } return false; } }
        /// <summary>
        /// The separator list has to exceed the group size, and ClearSeparator then empties it
        /// completely, so separator groups share no cycles.
        /// </summary>
        private bool IsSeparatorCycleListFull { get { if (_SeparatorCycleList.Count > NUMBER_OF_CYCLES_IN_GROUP) { return true; } return false; } }

        private void ClearList()
        {
            _CycleList.RemoveRange(0, 5);
            _SamapleVector = null;
            _TimeVector = null;
        }

        private void ClearSeparator()
        {
            _SeparatorCycleList.Clear();
            _SeparatorSamapleVector = null;
            _SeparatorTimeVector = null;
        }

        public void CalculateHarmonics(bool IsBinaryState)
        {
        }

        public void SummUpHarmonics()
        {
        }
    }
}
