/*
 * Holds the configuration and data-file values of one COMTRADE recording, along with the signals
 * and requested channels that go with it, so that other code can convert between COMTRADE and PQZ.
 * The constructor only creates empty lists and starts with a failed clock quality.
 * CreateEmptyInstance instead fills in defaults and a locked clock. The helper methods work out
 * results from the stored values: GetNumberOfCycles turns the number of data-file samples into
 * whole power cycles using SampleRatePerSec and Frequency, GetRecordDuration converts that count
 * to time, and GetA2dFactor picks the A/D factor for a timestamp from the time-ordered A2DFactor
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.ComtradeEngine.Data;
using FENROBEX.ComtradeEngine.Emuns;
using FENROBEX.Data.Binary.Chunks.Data.Channels.SimpleAnalogue;
using FENROBEX.Data.Binary.Enums;
using FENROBEX.Data.MathProcessor;
using TelroLor;

namespace FENROBEX.ComtradeEngine
{
    // This code is used to convert from PQZ and COMTRADE
    internal class COMTRADEParsedConfAndData
    {
        private const double FREQ_MULTIPLY_FACTOR = 100;
        private const string DEFAULT_STATION_NAME = "FENROBEX_COMPONENT";
        private const string DEFAULT_REVISION_YEAR = "2001";
        private const float DEFAULT_FREQUENCY_VALUE = 50;
        private const int DEFAULT_SAMPLE_RATE_VALUE = 1000;
        private const float DEFAULT_TIME_STAMP_MULT_FACTOR = 1f;
        /// <summary>
        /// Returned by GetA2dFactor when A2DFactor is null or empty.
        /// </summary>
        private const uint DEFAULT_A2D_FACTOR = 24;

        /// <summary>
        /// Kept apart from NumberOfSamples, which comes from the configuration, so the count of
        /// samples actually read from the data file can be tracked separately.
        /// </summary>
        public int NumOfSamplesCounterInDataFile { get; set; }

        /*
		 * Configuration File
		 */

        public string StationName { get; set; }
        public string RecDevID { get; set; }
        public string revYear { get; set; }

        public int NumberOfChannels { get; set; }
        public int NumberOfAnalogueChannels { get; set; }
        public int NumberOfDigitalChannels { get; set; }

        public List<ComtradeAnalogueSignal> AnalogueSignals { get; set; }
        public List<ComtradeDigitalSignal> DigitalSignals { get; set; }
        public ComtradeAnalogueSignal FrequencySignal { get; set; }
        public List<A2dFactorByTime> A2DFactor { get; set; }
        public float Frequency { get; set; }
        //nrates equals to 1, irrespective of the number of sample rate(s) that are encountered in the data file
        //(so the older evenly spaced rule is still enforced), 
        //and, in the third row, the total number of samples that will be encountered in the data file is given. 
        public int NumberOfSamples { get; set; }
        public float SampleRatePerSec { get; set; }

        //The sample number (first line is zero) for the last recorded value 
        //is provided. It should equal the number of lines of data - 1 for ASCII files
        public int EndSample { get; set; }

        public PQZDateTime StartTime { get; set; }
        public PQZDateTime EndTime { get; set; }

        /*
         * Data file
         */
        public DataFileType DataFileType { get; set; }

        public float TimeStampMultFactor { get; set; }

        public PQZTimeSpan UTCOffset { get; set; }
        public PQZTimeSpan LocalOffset { get; set; }

        /// <summary>
        /// One entry per data-file row, and GetNumberOfCycles uses its Count as the total number of
        /// samples, so rows must be added here as they are read.
        /// </summary>
        public List<int> SamplesNumberDataFile { get; set; }
        public List<long> TimeStampsDataFile { get; set; }

        public List<ComtradeSignalsTags> RequestedSignalsTags { get; set; }
        public List<uint> RequestedDigitalChannels { get; set; }

        public DataChunkSyncQuality TimeQuality { get; set; }

        /// <summary>
        /// Lists are created so that callers can add to them without null checks. TimeQuality
        /// starts as ClockFail until a parsed value sets it.
        /// </summary>
        public COMTRADEParsedConfAndData()
        {
            AnalogueSignals = new List<ComtradeAnalogueSignal>();
            DigitalSignals = new List<ComtradeDigitalSignal>();
            SamplesNumberDataFile = new List<int>();
            TimeStampsDataFile = new List<long>();
            RequestedSignalsTags = new List<ComtradeSignalsTags>();
            RequestedDigitalChannels = new List<uint>();
            A2DFactor = new List<A2dFactorByTime>();

            TimeQuality = DataChunkSyncQuality.ClockFail;
        }

        /// <summary>
        /// Builds a placeholder recording with no channels or samples, using the default station,
        /// revision year, a 50 Hz frequency and ASCII data. Unlike the constructor, it marks the
        /// clock as ClockLocked.
        /// </summary>
        public static COMTRADEParsedConfAndData CreateEmptyInstance(int sampleRate, PQZDateTime startTime, PQZDateTime endTime)
        {
            return new COMTRADEParsedConfAndData
            {
                NumOfSamplesCounterInDataFile = 0,
                StationName = DEFAULT_STATION_NAME,
                RecDevID = string.Empty,
                revYear = DEFAULT_REVISION_YEAR,
                NumberOfChannels = 0,
                NumberOfAnalogueChannels = 0,
                NumberOfDigitalChannels = 0,
                AnalogueSignals = new List<ComtradeAnalogueSignal>(),
                DigitalSignals = new List<ComtradeDigitalSignal>(),
                Frequency = DEFAULT_FREQUENCY_VALUE,
                NumberOfSamples = 0,
                SampleRatePerSec = sampleRate,
                EndSample = 0,
                StartTime = startTime,
                EndTime = endTime,
                DataFileType = DataFileType.ASCII,
                TimeStampMultFactor = DEFAULT_TIME_STAMP_MULT_FACTOR,
                SamplesNumberDataFile = new List<int>(),
                TimeStampsDataFile = new List<long>(),
                RequestedSignalsTags = new List<ComtradeSignalsTags>(), 
                RequestedDigitalChannels = new List<uint>(), 
                TimeQuality = DataChunkSyncQuality.ClockLocked
            };
        }

        /// <summary>
        /// The channel is built from the nominal Frequency and the cycle count from
        /// GetNumberOfCycles; the values in frequencyValues do not reach BinaryEngine.
        /// </summary>
        public ChannelSimpleAnalogue32 BuildFrequencyChannel(List<double> frequencyValues)
        {
            var numberOfCycleInChunk = GetNumberOfCycles();

            return BinaryEngine.BuildFrequencyChannel(Frequency, numberOfCycleInChunk);
        }

        /// <summary>
        /// Uses integer samples per cycle and rounds up, so a partial cycle at the end counts as a
        /// whole cycle. For example, at 1000 samples/s and 50 Hz there are 20 samples per cycle, so
        /// 45 samples give ceil(45/20) = 3 cycles. With no samples the result is 0.
        /// </summary>
        public int GetNumberOfCycles()
        {
            var numOfSamplesInCycle = (int)(this.SampleRatePerSec / this.Frequency);
            var totalSamples = this.SamplesNumberDataFile.Count();

            var numOfCycles = 0;
            if (totalSamples > 0)
            {
                numOfCycles = (int)Math.Ceiling((double)totalSamples / numOfSamplesInCycle);
            }

            return numOfCycles;
        }

        /// <summary>
        /// The duration is whole cycles divided by the frequency, so it is rounded up to a cycle
        /// boundary: 3 cycles at 50 Hz give 0.06 s.
        /// </summary>
        public PQZTimeSpan GetRecordDuration()
        {
            var duration = PQZTimeSpan.FromSeconds((double)GetNumberOfCycles() / Frequency);

            return duration;
        }

        /// <summary>
        /// Assumes A2DFactor is sorted by ascending StartTime. It walks the list while entries
        /// start before timeStamp and returns the last such entry's factor. For entries (t0, 16)
        /// and (t10, 24), a time of t5 gives 16 and t15 gives 24. A time at or before the first
        /// entry still gets the first entry's factor, not the default.
        /// </summary>
        public uint GetA2dFactor(PQZDateTime timeStamp)
        {
            var counter = 0;
            if(A2DFactor == null || A2DFactor.Count == 0)
                return DEFAULT_A2D_FACTOR;

            var defVal = A2DFactor[counter].A2dFactor;
            while (counter < A2DFactor.Count && A2DFactor[counter].StartTime < timeStamp)
            {
                defVal = A2DFactor[counter].A2dFactor;
                counter++;
            }

            return defVal;
        }

        /// <summary>
        /// Takes the length from the first analogue signal if there is one, otherwise from the
        /// first digital signal, and returns 0 when there are no signals.
        /// </summary>
        private int CalcDataLenght()
        {
            if (this.AnalogueSignals.Count != 0)
                return this.AnalogueSignals[0].NumberOfCycles;

            if (this.DigitalSignals.Count != 0)
                return this.DigitalSignals[0].NumberOfCycles;

            return 0;
        }
    }
}
