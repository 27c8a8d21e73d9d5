/*
 * Turns a frequency channel into a cycle-by-cycle timeline: each scaled amplitude entry is a
 * frequency in hertz that holds for the matching count in the cycles list. The constructor scales
 * the raw values and sets up the first run. NextCycle then walks the runs one cycle per call,
 * updating frequency, period and the SignalCycleData object, and raising IsCycleChanged only when
 * a new run begins. The other public methods read the same two parallel lists without moving that
 * cursor, either to sum durations or to build start and end times in units of 1e9 per second.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.MathProcessor;
using FENROBEX.Data.Binary.Chunks.Data.Channels.SimpleAnalogue;
using FENROBEX.Data.Measurements.Enums;

namespace FENROBEX.Server.MathProcessor.CycleCollections
{
    public class SignalFrequencyData : PhysicalData
    {
        /// <summary>
        /// Frequencies after scaling by _dataFactor, one per run; entry i applies to the _cycles[i]
        /// consecutive cycles at the same position.
        /// </summary>
        private List<double> _amplitude; 
        /// <summary>
        /// Run lengths in cycles, parallel to _amplitude; both lists are read with one shared
        /// index, so their counts must match.
        /// </summary>
        private List<ushort> _cycles;

        private int _currentCycle;
        private double _currentCycleFrequency;
        private double _currentCycleDurationSeconds;
        private long _currentCycleDurationTicks;
        /// <summary>
        /// Position of the current cycle inside the run at _index, counting from 1; NextCycle
        /// compares it with _cycles[_index] to find the end of a run.
        /// </summary>
        private int _counter;
        private int _index;
        private bool _isFrequencyChanged;
        private int _numberOfCycles;

        /// <summary>
        /// Scale from raw 32-bit values to frequency, set in Initiate before the amplitudes are
        /// converted.
        /// </summary>
        private double _dataFactor;

        public SignalFrequencyData(ChannelSimpleAnalogue32FormatedData freqChannelData, float minRange, float maxRange) 
        {
            Initiate(freqChannelData, minRange, maxRange);

        }

        private SignalCycleData _currCycle;

        public override SignalCycleData CurrCycleSignalData
        {
            get 
            {
                return _currCycle;
            }
        }
        /// <summary>
        /// True after construction and after any NextCycle call that entered a new run; false after
        /// calls that stayed in the same run.
        /// </summary>
        public override bool IsCycleChanged
        {
            get
            {
                return _isFrequencyChanged;
            }
        }
        /// <summary>
        /// A frequency channel keeps no harmonics: this property and the three Clone properties
        /// below return a new empty array on every read.
        /// </summary>
        public override int[] HarmonicList
        {
            get { return new int[] { }; }
        }
        public override int[] CloneHarmonicList
        {
            get { return new int[] { }; }
        }
        public override double[] CloneReal
        {
            get { return new double[] { }; }
        }
        public override double[] CloneImage
        {
            get { return new double[] { }; }
        }
        public double CurrentCycleDurationInSeconds 
        {
            get
            {
                return _currentCycleDurationSeconds;
            }
        }
        /// <summary>
        /// Period in units of 1e9 per second, so a 50 Hz cycle gives 20,000,000.
        /// </summary>
        public long CurrentCycleDurationInTicks
        {
            get
            {
                return _currentCycleDurationTicks;
            }
        }
        public double CurrentCycleFrequency 
        {
            get
            {
                return _currentCycleFrequency;
            }
        }
        public int NumberOfCycles 
        {
            get
            {
                return _numberOfCycles;
            }
        }
        
        /// <summary>
        /// Advances one cycle. Example with cycles [2,3]: after construction _counter is 1; the
        /// first call sees 1 &lt; 2 and makes it 2; the second sees 2 &gt;= 2, moves to run 1,
        /// resets _counter to 1 and reports a change.
        /// </summary>
        public override void NextCycle()
        {
            _isFrequencyChanged = false;
          

                if (_counter >= _cycles[_index])
                {
                    // _counter restarts at 1 because the cycle being entered is already the first
                    // one of the new run.
                    _counter = 1;
                    _index++;

                    _currentCycleFrequency = _amplitude[_index];
                    _currentCycleDurationSeconds = (1 / _currentCycleFrequency);
                   

                    _currentCycleDurationTicks = (long)(1e9 * _currentCycleDurationSeconds);
                    // A new cycle object is built only when the run changes; the 400 Hz variant is
                    // chosen when FreqNominal is Base400Ferq.
                    if(FreqNominal == BaseFrequencyEnum.Base400Ferq)
                        _currCycle = new SignalCycleData400Hz(HarmonicList, Real, Image, FreqNominal);
                    else
                        _currCycle = new SignalCycleData(HarmonicList, Real, Image, FreqNominal);

                    _isFrequencyChanged = true; 
                }
                else
                {
                    _counter++;
                }
                _currentCycle++;
            
        }

        /// <summary>
        /// Sums the periods of numberOfCycles cycles starting at startCycle, counted from 1.
        /// Example with cycles [3,5], frequencies [50,60], startCycle 2 and count 4: run 0 holds
        /// cycles 1–3, so val is 2 and adds 2/50 = 0.04; the remaining 2 come from run 1 and add
        /// 2/60, about 0.0733 seconds in all.
        /// </summary>
        public double TotalDurationInSeconds(int startCycle, int numberOfCycles)
        {
            double totalDuration = 0;
            if (numberOfCycles <= 0)
                return 0;

            int i = 0;
            // a is the cumulative cycle count through run i; the loop stops at the first run whose
            // cumulative count reaches startCycle.
            int a = _cycles[i];

            bool flag = false;

            while (!flag)
            {
                if (a >= startCycle)
                    flag = true;
                else
                {
                    i++;
                    a += _cycles[i];
                }

            }
            // Cycles left in the found run, from startCycle inclusive.
            ushort val = (ushort)(a - startCycle + 1);

            int restCount = numberOfCycles;
            if (restCount - val >= 0)
            {
                totalDuration += (1 / _amplitude[i]) * val;
                restCount -= val;
            }
            else
            {
                totalDuration += (1 / _amplitude[i]) * restCount;
                restCount = 0;
            }
            i++;

            // Whole runs are added while they fit; the last run contributes only the remainder.
            while (restCount > 0)
            {
                if (restCount - _cycles[i] >= 0)
                {
                    totalDuration += (1 / _amplitude[i]) * _cycles[i];
                    restCount -= _cycles[i];
                    i++;

                }
                else
                {
                    totalDuration += (1 / _amplitude[i]) * restCount;
                    restCount = 0;
                }

            }
            return totalDuration;
        }

        /// <summary>
        /// Builds a start and an end time for each of samplesPerCycle samples in every cycle,
        /// offset by startBias; each end is the next sample's start minus 1. Example: 50 Hz, 4
        /// samples and startBias 0 give starts 0, 5,000,000, 10,000,000, 15,000,000 and ends
        /// 4,999,999, 9,999,999, 14,999,999, 19,999,999.
        /// </summary>
        public void GetTimeForSample(long startBias, int samplesPerCycle, out List<long> startVector, out List<long> endVector)
        {
            startVector = new List<long>(NumberOfCycles * samplesPerCycle);
            endVector = new List<long>(NumberOfCycles * samplesPerCycle);

            double cycleDurationTicks = 0;

            double totalShiftedTicks = 0;

            long currentShiftTicks = startBias;

            for (int j = 0; j < _cycles.Count; j++)
            {
                cycleDurationTicks = (1 / _amplitude[j] * 1e9);

                long[] firstCycleStartEndVector = new long[samplesPerCycle];


                firstCycleStartEndVector[0] = 0;
                // Sample offsets within one cycle of this run, from 0 up to just below the period.
                for (int m = 1; m < firstCycleStartEndVector.Length; m++)
                    firstCycleStartEndVector[m] = (long)((double)m / (double)samplesPerCycle * cycleDurationTicks);


                long[] tempSTVector = new long[samplesPerCycle];

                for (int i = 0; i < _cycles[j]; i++)
                {
                    for (int k = 0; k < samplesPerCycle; k++)
                    {
                        tempSTVector[k] = firstCycleStartEndVector[k] + currentShiftTicks;
                    }

                    // The first start has no earlier sample to close; each later start closes the
                    // previous sample, and the cycle's last sample is closed below once the next
                    // cycle start is known.
                    startVector.Add(tempSTVector[0]);

                    for (int l = 1; l < samplesPerCycle; l++)
                    {
                        startVector.Add(tempSTVector[l]);
                        endVector.Add(tempSTVector[l] - 1);
                    }

                    // The running shift stays a double and is truncated only when added to
                    // startBias, so fractions do not pile up across cycles.
                    totalShiftedTicks += cycleDurationTicks;
                    currentShiftTicks = startBias + (long)totalShiftedTicks;
                    endVector.Add(currentShiftTicks - 1);

                }
            }



        }

        /// <summary>
        /// Returns one start and one end per cycle, where each end equals the next cycle's start
        /// with no minus 1. Example: 50 Hz and startBais 100 give starts 100, 20,000,100 and ends
        /// 20,000,100, 40,000,100.
        /// </summary>
        public void GetTimeLineCycleStartEnd(long startBais, out List<long> startVector, out List<long> endVector)
        {
            List<long> tempStartVector = null;
            List<long> tempEndVector = new List<long>(_numberOfCycles);
            List<long> tempStartVector2 = new List<long>(_numberOfCycles);
           
            long currentCycleDurationTicks = 0;
            long currentCycleStartTicks = startBais;
            for (int i = 0; i < _cycles.Count; i++)
            {
                // The period is truncated to a whole tick once per run and then added per cycle,
                // so the dropped fraction repeats for each cycle of the run.
                currentCycleDurationTicks = (long)(1 / _amplitude[i] * 1e9);

                for (int j = 0; j < _cycles[i]; j++)
                {
                    tempEndVector.Add(currentCycleStartTicks);
                    currentCycleStartTicks += currentCycleDurationTicks;
                    tempStartVector2.Add(currentCycleStartTicks);

                 
                }
            }
            // tempEndVector holds the cycle starts and is returned as startVector;
            // tempStartVector2 holds the ends.
            tempStartVector = tempEndVector;
            startVector = tempStartVector;
            endVector = tempStartVector2; 

        }
        /// <summary>
        /// Order matters: the amplitude conversion needs _dataFactor, and _amplitude must be filled
        /// before its first entry is read; an empty amplitude list makes that read throw.
        /// </summary>
        private void Initiate(ChannelSimpleAnalogue32FormatedData freqChannelData, float minRange, float maxRange)
        {
            
            // Only the width of the range sets the scale; minRange is not added as an offset.
            // Example: range 0 to 100 maps raw 1,073,741,824 to about 50.0.
            _dataFactor = (maxRange - minRange) / (Math.Pow(2, 31) - 1);

            AdjuastValuesOfFreqData(freqChannelData);

            _cycles = freqChannelData.Cycles;

            _currentCycle = 0;
            // Counts the first cycle of the first run as already reached, matching the comparison
            // in NextCycle.
            _counter = 1;
            _index = 0;

            _currentCycleFrequency = _amplitude[_index];

            if(FreqNominal == BaseFrequencyEnum.Base400Ferq)
                _currCycle = new SignalCycleData400Hz(HarmonicList, Real, Image, FreqNominal);
            else
                _currCycle = new SignalCycleData(HarmonicList, Real, Image, FreqNominal);

            _currentCycleDurationSeconds = (1 / _currentCycleFrequency);
            _currentCycleDurationTicks = (long)Math.Round(1e9 * _currentCycleDurationSeconds);
            _isFrequencyChanged = true;

            // Total cycles over all runs; it sets the capacity of the lists built by
            // GetTimeForSample and GetTimeLineCycleStartEnd.
            _numberOfCycles = GetNumberOfCycles();
        }

        private void AdjuastValuesOfFreqData(ChannelSimpleAnalogue32FormatedData freqChannelData)
        {
            _amplitude = new List<double>(freqChannelData.Amplitude.Count);
            for (int i = 0; i < freqChannelData.Amplitude.Count; i++)
            {
                double val = freqChannelData.Amplitude[i] * _dataFactor;
                _amplitude.Add(val);

            }
        }

        private int GetNumberOfCycles()
        {
            int num = 0;

            for (int i = 0; i < _cycles.Count; i++)
            {
                num += _cycles[i];

            }
            return num;
        }
    }

}
