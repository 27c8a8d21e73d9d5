/*
 * Wraps a one-cycle virtual channel with a frequency and passes its measurement values (RMS, THD,
 * peaks, harmonics, waveforms) through unchanged. It adds per-cycle bookkeeping such as the
 * crossing timestamp and counter. Setting Frequency rewrites the wrapped channel's cycle Duration,
 * so the wrapper and the channel share that state. SignalCycleVirtualChannelWithFreqAndTime pairs
 * a wrapper with a start/end time span and builds per-sample time vectors through
 * WaveformTimeStamp on demand. It caches those vectors until RemoveWaveformTimes drops them.
 */
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.BaseSignals;
using FENROBEX.Server.MathProcessor.Data;

namespace FENROBEX.Server.MathProcessor.CycleCalculations.OneCycleSignals.BaseSignals
{
    public class SignalCycleVirtualChannelWithFreq
    {
        const long MILLISECOND_IN_TICKS = 1000000L; //10^6
        const long MILLISECOND_IN_ONE_SECOND = 1000L; //10^3



        /// <summary>
        /// The wrapped channel; every value and waveform property below reads it directly, so this
        /// wrapper holds no copies of the measurements.
        /// </summary>
        SignalCycleVirtualChannel _signalCycleVirtualChannel;

        /// <summary>
        /// The constructor stores frequency in the field without going through the setter, so
        /// CycleData.Duration is not recomputed here; assign Frequency afterwards when Duration
        /// must match it.
        /// </summary>
        public SignalCycleVirtualChannelWithFreq(SignalCycleVirtualChannel signalCycleVirtualChannel, double frequency)
        {
            _signalCycleVirtualChannel = signalCycleVirtualChannel;
            _frequency = frequency;
        }

        public SignalCycleVirtualChannel SignalCycleVirtualChannel
        {
            get { return _signalCycleVirtualChannel; }
        }

        double _frequency;
        public double Frequency
        {
            get
            { return _frequency; }
            set
            {
                _frequency = value; 
                // Cycle length from frequency: at 50 Hz this is 1.0 / 50 * 1000 = 20 ms.
                double cycleDurationInMs = 1.0 / _frequency * MILLISECOND_IN_ONE_SECOND;//duration in milliSecond
                // Scales milliseconds by 1,000,000 and truncates, so 20 ms becomes a Duration of
                // 20,000,000; the wrapped channel's CycleData must already be set, or this line
                // throws.
                _signalCycleVirtualChannel.CycleData.Duration = (long)(cycleDurationInMs * 1000000);
            }
        }
        public double DeltaFreq { get; set; }
        public double BaseReferenceFrequency { get; set; }
        public bool IsFirstCycle { get; set; }

        /// <summary>
        /// The crossing timestamp and counter are only stored here; nothing in this class reads or
        /// updates them.
        /// </summary>
        public long lastCrossTimestamp { get; set; }
        public int lastCrossCounter { get; set; }

        public int NumberOfPointsInWaveform { get; set; }

        /// <summary>
        /// StartTime, EndTime, WaveFormTimestamp and CycleData pass straight through to the wrapped
        /// channel, so setting them here changes that channel for anything else holding it.
        /// </summary>
        public long StartTime
        {
            get { return _signalCycleVirtualChannel.StartTime; }
            set { _signalCycleVirtualChannel.StartTime = value; }
        }

        public long EndTime
        {
            get { return _signalCycleVirtualChannel.EndTime; }
            set { _signalCycleVirtualChannel.EndTime = value; }
        }

        public WaveformTimeStamp WaveFormTimestamp { get { return _signalCycleVirtualChannel.WaveFormTimestamp; } set { _signalCycleVirtualChannel.WaveFormTimestamp = value; } }


        public FENROBEX.Data.MathProcessor.SignalCycleData CycleData
        {
            get { return _signalCycleVirtualChannel.CycleData; }
            set { _signalCycleVirtualChannel.CycleData = value; }
        }

        public double Nominal
        {
            get { return _signalCycleVirtualChannel.Nominal; }
        }

        /// <summary>
        /// nominal used for Normalize the P/Q values
        /// </summary>
        public virtual double NominalForPower
        {
            // The base version returns the plain Nominal; a derived class may override it to
            // normalize power against a different value.
            get { return Nominal; }
        }

        public double FundamentalAngleV1
        {
            get { return _signalCycleVirtualChannel.FundamentalAngleV1; }
            set { _signalCycleVirtualChannel.FundamentalAngleV1 = value; } //set by Static Flicker
        }

        public double PhasorValue
        {
            get { return _signalCycleVirtualChannel.PhasorValue; }
        }

        public double RMSValueWithDC
        {
            get { return _signalCycleVirtualChannel.RMSValueWithDC; }
        }

        public double RMSValue
        {
            get { return _signalCycleVirtualChannel.RMSValue; }
        }

        public double RMSNonFundamentalValue
        {
            get { return _signalCycleVirtualChannel.RMSNonFundamentalValue; }
        }

        public double RMSFundamentalValue
        {
            get { return _signalCycleVirtualChannel.RMSFundamentalValue; }
        }

        public double KFactorValue
        {
            get { return _signalCycleVirtualChannel.KFactorValue; }
        }

        public double CrestFactorValue
        {
            get { return _signalCycleVirtualChannel.CrestFactorValue; }
        }

        public double THDValue
        {
            get { return _signalCycleVirtualChannel.THDValue; }
        }

        public double THDOddValue
        {
            get { return _signalCycleVirtualChannel.THDOddValue; }
        }

        public double THDEvenValue
        {
            get { return _signalCycleVirtualChannel.THDEvenValue; }
        }

        public double MaxPeak
        {
            get { return _signalCycleVirtualChannel.MaxPeak; }
        }

        public double MinPeak
        {
            get { return _signalCycleVirtualChannel.MinPeak; }
        }

        public double MaxPeakFundamental
        {
            get { return _signalCycleVirtualChannel.MaxPeakFundamental; }
        }

        public double MinPeakFundamental
        {
            get { return _signalCycleVirtualChannel.MinPeakFundamental; }
        }

        public double MaxPeakHarmonics
        {
            get { return _signalCycleVirtualChannel.MaxPeakHarmonics; }
        }

        public double MinPeakHarmonics
        {
            get { return _signalCycleVirtualChannel.MinPeakHarmonics; }
        }

        public float[] WaveformValue
        {
            get { return _signalCycleVirtualChannel.WaveformValue; }
        }

        public float[] WaveformFundamentalValue
        {
            get { return _signalCycleVirtualChannel.WaveformFundamentalValue; }
        }

        public float[] WaveformHarmonicsValue
        {
            get { return _signalCycleVirtualChannel.WaveformHarmonicsValue; }
        }

        /// <summary>
        /// Always asks the wrapped channel for the fundamental waveform with the fixed arguments
        /// true and -1; this wrapper offers no way to pass others.
        /// </summary>
        public void CalculateWaveformFundamental()
        {
            _signalCycleVirtualChannel.CalculateWaveformFundamental(true, -1);
        }


        public void GetAllHRMSValue(out int[] harmonicsIndex, out double[] HRMSValue)
        {
            _signalCycleVirtualChannel.GetAllHRMSValue(out harmonicsIndex, out HRMSValue);
        }
        public void GetAllHRMSPercentageValue(out int[] harmonicsIndex, out double[] harmonicsRMSPercentageValue)
        {
            _signalCycleVirtualChannel.GetAllHRMSPercentageValue(out harmonicsIndex, out harmonicsRMSPercentageValue);
        }

        /// <summary>
        /// Forwards to the channel's GetAllHarmonicsAmpAngValue, whose output is a jagged array
        /// rather than one value per harmonic.
        /// </summary>
        public void GetAllHarmonicsAngleValue(out int[] harmonicsIndex, out double[][] harmonicsAngleValue)
        {
            _signalCycleVirtualChannel.GetAllHarmonicsAmpAngValue(out harmonicsIndex, out harmonicsAngleValue);
        }


        //harmonicNumber [0..50]
        public double SingaleHarmonicsRMSValue(int harmonicNumber)
        {
            return _signalCycleVirtualChannel.SingaleHarmonicsRMSValue(harmonicNumber);
        }

        public double SingaleHarmonicsRMSPercentageValue(int harmonicNumber)
        {
            return _signalCycleVirtualChannel.SingaleHarmonicsRMSPercentageValue(harmonicNumber);
        }

        /// <summary>
        /// Write-only switch forwarded to the channel; the wrapper keeps no copy, so its current
        /// value can only be read from the channel.
        /// </summary>
        public bool DoCalculateRMS { set { _signalCycleVirtualChannel.DoCalculateRMS = value; } }
    }

    public class SignalCycleVirtualChannelWithFreqAndTime
    {
        /// <summary>
        /// Built on the first GetWaveFormTimes call and kept until RemoveWaveformTimes; null means
        /// no vectors exist for the current span.
        /// </summary>
        WaveformTimeStamp _waveformTimeStamp;

        public SignalCycleVirtualChannelWithFreq SignalCycleWithFreq { get; set; }


        public long StartTime { get; private set; }

        public long EndTime { get; private set; }


        public SignalCycleVirtualChannelWithFreqAndTime(long startTime, long endTime, SignalCycleVirtualChannelWithFreq signalCycleWithFreq)
        {
            SignalCycleWithFreq = signalCycleWithFreq;
            StartTime = startTime;
            EndTime = endTime;
        }

        /// <summary>
        /// This constructor leaves StartTime and EndTime at zero, so InitTimes must run before any
        /// time vector or timestamp is requested.
        /// </summary>
        public SignalCycleVirtualChannelWithFreqAndTime(SignalCycleVirtualChannelWithFreq signalCycleWithFreq)
        {
            SignalCycleWithFreq = signalCycleWithFreq;
        }


        /// <summary>
        /// on waveform we do not calc time for each point here
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        public void InitTimes(long startTime, long endTime)
        {
            // Only replaces the span; an already built stamp keeps the old times, so call
            // RemoveWaveformTimes after this when vectors were requested before.
            StartTime = startTime;
            EndTime = endTime;
        }

        public void GetWaveFormTimes(int numOfSamplesInWave, out long[] startTimeVector, out long[] endTimeVector)
        {
            // Times and sample count are fixed when the stamp is first built; a later call with a
            // different numOfSamplesInWave still gets the cached vectors until
            // RemoveWaveformTimes.
            if (_waveformTimeStamp == null)
                _waveformTimeStamp = new WaveformTimeStamp(StartTime, EndTime, numOfSamplesInWave);

            // The returned arrays are the stamp's own cached arrays, so writing to them changes
            // what later calls return.
            _waveformTimeStamp.GetWaveformTimeVector(out startTimeVector, out endTimeVector);
        }

        public long GetWaveFormTimeStamp(int numOfSamplesInWave, int pointer)
        {
            // Zero samples yields timestamp 0 rather than dividing by zero.
            if (numOfSamplesInWave == 0)
                return 0;

            // Linear spacing: a 0 to 20,000,000 span over 1000 samples gives 20,000 per sample, so
            // pointer 5 returns 100,000; pointer is not range checked and the cached stamp is not
            // used.
            double sampleDurationInTicks = ((EndTime - StartTime) / (double)numOfSamplesInWave);
            return (long)(StartTime + sampleDurationInTicks * pointer);
        }

        /// <summary>
        /// Clears the vectors and drops the stamp object, so the next build uses the current times and count.
        /// </summary>
        public void RemoveWaveformTimes()
        {
            if (_waveformTimeStamp != null)
            {
                _waveformTimeStamp.ClearTimeStampCache();
                _waveformTimeStamp = null;
            }
        }
    }
}
