/*
 * Holds the working state of a partial class for frequency analysis of a signal: the base and
 * frequency signal references, the nominal frequency, cycle lists for a main and a separator
 * channel, paired sample and time vectors, and several output groups that each pair collected
 * lists with a summary object and a bool flag. The constructor allocates both cycle lists, a
 * zero-crossing filter and a frequency detector, then passes all five arguments to InitializeData.
 */
using System.Collections.Generic;
using FENROBEX.Node.Common.Data.Enums;
using FENROBEX.Node.MathTools.ClassA;
using FENROBEX.Node.MathTools.CycleByCycle;

namespace FENROBEX.Node.MathTools
{
    public partial class FrequencyData : ISignalBase
    {
        private const double MILLISECONDS_IN_ONE_SECOND = 1000.0;
        private const int NUMBER_OF_CYCLES_IN_GROUP = 10;
        private const int NUMBER_OF_SAMPLE_POINTS = 1024;
        private const double MAX_FREQUENCY_TO_SAMPLE = 100000.0; //100kHz
        private const long MAX_CYCLES_DISTANCE_IN_TICKS = 250;
        private const int MIN_HARMONIC_INDEX = 14;
        private const int MAX_HARMONIC_INDEX = 29;
        private SignalDataBase _BaseSignal;
        private SignalDataFrequency _FrequencySignal;

        private BaseFrequency _FrequencyNominal;
        private List<CycleBase> _CycleList;
        private List<CycleBase> _SeparatorCycleList;
        private CycleBase _LastCycle;
        private int _CurrentCycle;
        private double _DurationTillCurrentCycle;
        private ZeroCrossingFilter _ZeroCrossingFilter;
        private FrequencyDetector _FrequencyDetector;
        private bool _IsInitialized;
        private long _SignalStartTime;
        private long _SignalEndTime;
        private double _CurrentGroupDuration;
        /// <summary>
        /// The sample vector and the time vector below it form one pair, and the separator vectors
        /// below that form a second pair.
        /// </summary>
        private float[] _SamapleVector;
        private long[] _TimeVector;
        private float[] _SeparatorSamapleVector;
        private long[] _SeparatorTimeVector;
        private SummaryDataStatistics _FrequencyStatistic;
        private bool _IsFrequencyStatisticNeeded;

        /// <summary>
        /// The lists in this group sit beside one summary object and one bool flag, and the two
        /// waveform groups below follow the same layout.
        /// </summary>
        private List<long> _ZeroCrossingTimeIntervalWithDigitalFilter;
        private List<bool> _ZeroCrossingUporDownWithDigitalFilter;
        private List<double> _FrequencyIntervalWithDigitalFilter;
        private List<long> _StartFrequencyIntervalWithDigitalFilter;
        private List<long> _EndFrequencyIntervalWithDigitalFilter;
        private SummaryDataFrequency _SummaryDataFrequencyWithDigitalFilter;
        private bool _IsFrequencyeededWithDigitalFilterNeeded;

        private List<float> _WaveformInterval;
        private List<long> _WaveformStartTimeInterval;
        private List<long> _WaveformEndTimeInterval;
        private SummaryDataWaveformClassA _SummaryDataWaveform;
        private bool _IsWaveformNeeded;

        private List<float> _WaveformSeparatorInterval;
        private List<long> _WaveformSeparatorStartTimeInterval;
        private List<long> _WaveformSeparatorEndTimeInterval;
        private SummaryDataWaveformClassA _SummaryDataWaveformSeparator;
        private bool _IsWaveformSeparatorNeeded;

        private long _LastWaveEndTime;

        /// <summary>
        /// Written for the build (SignalCollection creates it so): empty cycle lists and a fresh
        /// zero-crossing filter and detector, then the first cycle of the signal.
        /// </summary>
        public FrequencyData(SignalDataBase BaseSignal, SignalDataFrequency FrequencySignal, BaseFrequency FrequencyNominal, long StartTime, long EndTime)
        {
            // TimeSpan.TicksPerMillisecond is 10,000, so one tick is 100 ns. On that scale,
            // MAX_CYCLES_DISTANCE_IN_TICKS of 250 spans 25 microseconds.
            TICKS_PER_MILLISECOND = System.TimeSpan.TicksPerMillisecond;
            _CycleList = new List<CycleBase>();
            _SeparatorCycleList = new List<CycleBase>();
            _ZeroCrossingFilter = new ZeroCrossingFilter();
            _FrequencyDetector = new FrequencyDetector();
            // By this call, both cycle lists, the filter and the detector are already non-null.
            InitializeData(BaseSignal, FrequencySignal, FrequencyNominal, StartTime, EndTime);
        }
    }
}
