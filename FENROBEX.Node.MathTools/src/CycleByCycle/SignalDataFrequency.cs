/*
 * Walks a frequency signal stored as runs, where each entry of Values holds for the number of
 * cycles given at the same position of CycleVector. Each NextCycle call moves one cycle and
 * exposes the current frequency, its period in seconds and a running sum of periods. Per cycle,
 * SummUp feeds the current frequency and period into a SummaryData, a SummaryDataStatistics, or
 * both, each created and enabled by its own Initialize method. The Summarize options can change
 * only while on the first cycle. Reset clears everything including the signal, and InitializeData
 * binds a new signal and rewinds without touching the summaries.
 */
using System;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Node.Common.Data;
using FENROBEX.Node.MathTools;
using FENROBEX.Node.Common.Data.Enums;

namespace FENROBEX.Node.MathTools.CycleByCycle
{
    public class SignalDataFrequency : ISignalBase
    {
        private BinaryFrequencySignal _BaseSignal;
        private BaseFrequency _FrequencyNominal;
        private int _CurrentCycle;
        private double _CurrentCycleFrequency;
        private double _CurrentCycleDuration;
        /// <summary>
        /// Sum in seconds of the durations added by NextCycle; it starts at 0 and never includes
        /// the first cycle's duration.
        /// </summary>
        private double _IncrimentalDuration;
        /// <summary>
        /// One-based position of the current cycle within its run; _Index selects the run, and
        /// _CurrentCycle counts cycles overall from 0.
        /// </summary>
        private int _Counter;
        private int _Index;
        private bool _IsFrequencyChanged;
        protected long _SignalStartTime;
        protected long _SignalEndTime;
        private bool _IsInitialized;
        private ClassA.SummaryDataStatistics _FrequencyStatistics;
        protected bool _SummarizeMinMax;
        protected bool _SummarizeAvarage;
        protected bool _SummarizeVectors;

        //--------------------
        private const double MIN_FREQUENCY_VALUE_FOR_STATISTICS = 49.5;
        private const double MAX_FREQUENCY_VALUE_FOR_STATISTICS = 50.5;
        private const double FREQUENCY_STATISTICS_STEP = 0.01;
        
        
        
        public SignalDataFrequency(BinaryFrequencySignal Signal, BaseFrequency FrequencyNominal, long SignalStartTime, long SignalEndTime)
        {
            this._BaseSignal = Signal;
            this._FrequencyNominal = FrequencyNominal;
            this._CurrentCycle = 0;
            this._IncrimentalDuration = 0;
            this._Counter = 1;
            this._Index = 0;
            // Reads Values[0], so the signal needs at least one value; the first cycle is loaded
            // at once, and NextCycle moves to the second. A frequency of 0 gives an infinite
            // duration.
            this._CurrentCycleFrequency = this._BaseSignal.Values[this._Index];
            this._CurrentCycleDuration = 1.0 / this._CurrentCycleFrequency;
            this._IsFrequencyChanged = false;

            this._SummarizeMinMax = true;
            this._SummarizeAvarage = true;
            this._SummarizeVectors = true;

            this._SignalStartTime = SignalStartTime;
            this._SignalEndTime = SignalEndTime;
        }

        public void NextCycle()
        {
            // The flag describes only the latest step, so it is cleared first.
            _IsFrequencyChanged = false;
            // With Values {50, 49.9} and CycleVector {2, 3}, the first call only raises the
            // counter to 2 and adds 0.02 s; the second sees 2 >= 2, moves to 49.9 Hz, sets
            // IsFrequencyChanged and adds 1/49.9 s.
            if (_Counter >= _BaseSignal.CycleVector[_Index])
            {
                _Counter = 1;
                _Index++;
                _CurrentCycleFrequency = _BaseSignal.Values[_Index];
                _CurrentCycleDuration = 1.0 / _CurrentCycleFrequency;
                _IsFrequencyChanged = true;
            }
            else
            {
                _Counter++;
            }
            // Adds the duration of the cycle just moved to, taken after the switch above, so the
            // sum covers cycles 1 through CurrentCycle.
            _IncrimentalDuration += this.CurrentCycleDuration;
            _CurrentCycle++;
        }
        public int CurrentCycle { get { return this._CurrentCycle; } }
        public bool IsFirstCycle { get { return _CurrentCycle == 0; } }
        /// <summary>
        /// True when CurrentCycle equals NumberOfCycles - 1; NextCycle does not check this, so the
        /// caller decides when to stop.
        /// </summary>
        public bool IsLastCycle { get { return _CurrentCycle == _BaseSignal.NumberOfCycles - 1; } }
       

        public double CurrentCycleFrequency { get { return _CurrentCycleFrequency; } }
        public double CurrentCycleDuration { get { return _CurrentCycleDuration; } }


        public double IncrimentalDuration { get { return _IncrimentalDuration; } }
        public double TotalDuration { get { return _BaseSignal.DurationInSeconds(); } }



        public double Nominal { get { return _BaseSignal.Nominal; } }
        public int NumberOfCycles { get { return _BaseSignal.NumberOfCycles; } }
        public bool IsFrequencyChanged { get { return this._IsFrequencyChanged; } }
        public BaseFrequency FrequencyNomial { get { return this._FrequencyNominal; } }

        public void ResetValues()
        {
            // Restores the cycle state set at construction, with the first cycle already loaded.
            this._Counter = 1;
            // Summary objects, their flags and the Summarize options are left as they are.
            this._Index = 0;
            this._CurrentCycleFrequency = this._BaseSignal.Values[this._Index];
            this._CurrentCycleDuration = 1.0 / this._CurrentCycleFrequency;
            this._IsFrequencyChanged = false;
            this._IncrimentalDuration = 0;
            this._CurrentCycle = 0;
        }

        //--------------------
        #region Summarize
        private SummaryData _SummaryDataFrequency;

        public SummaryData SummaryDataFrequency { get { return _SummaryDataFrequency; } }
        public ClassA.SummaryDataStatistics SummaryDataFrequencyStatistics { get { return _FrequencyStatistics; } }
        //--------------------
        public bool SummarizeMinMax
        {
            get
            {
                return _SummarizeMinMax;
            }
            set
            {
                // Summary options may change only before the first NextCycle; afterwards the
                // setter throws InvalidOperationException.
                if (IsFirstCycle)
                {
                    this._SummarizeMinMax = value;
                }
                else
                {
                    throw new InvalidOperationException("Can only chnage this value if in the first cycle");
                }
            }
        }
        public bool SummarizeAvarage
        {
            get
            {
                return _SummarizeAvarage;
            }
            set
            {
                if (IsFirstCycle)
                {
                    this._SummarizeAvarage = value;
                }
                else
                {
                    throw new InvalidOperationException("Can only chnage this value if in the first cycle");
                }
            }

        }
        public bool SummarizeVectors
        {
            get
            {
                return this._SummarizeVectors;
            }
            set
            {
                if (IsFirstCycle)
                {
                    this._SummarizeVectors = value;
                }
                else
                {
                    throw new InvalidOperationException("Can only chnage this value if in the first cycle");
                }
            }
        }

        public void Calculate()
        {
        }
        public void CalculateInSuppressMode()
        {
        }
        public void SummUp()
        {
            // Uses the current cycle's frequency and duration, so it must run once per cycle
            // before NextCycle moves on; each target is fed only after its Initialize method has
            // run.
            if (this._isSummUpFrequency)
            {
                SummUpFrequency(this._CurrentCycleDuration);

            }
            if (this._IsSummUpFrequencyStatistics == true)
            {
                SummUpFrequencyStatistics(this._CurrentCycleDuration); 
            }
            
        }

        public void SummUpInSuppressMode()
        {

        }


        private bool _IsFrequencyNeeded;
        private bool _isSummUpFrequency;

        public void InitializeSummaryFrequency(CodesAttribute Attribute)
        {
            // Only the first call creates the summary and turns on its summing; later calls add
            // more attributes to that same object.
            if (_SummaryDataFrequency == null)
            {
                // Built from NumberOfCycles with arithmetic averaging, so a signal must be bound
                // before this call.
                this._SummaryDataFrequency = new SummaryData(NumberOfCycles, AvgCalculationType.Arithmetic);
                this._IsFrequencyNeeded = true;
                this._isSummUpFrequency = true;
            }
            _SummaryDataFrequency.AddAttribute(Attribute);
        }

        private void SummUpFrequency(double CurrentCycleDuration)
        {
            _SummaryDataFrequency.SummUp(this._CurrentCycleFrequency, CurrentCycleDuration);
        }

        //---------------

        private bool _IsFrequencyStatisticsNeeded;
        private bool _IsSummUpFrequencyStatistics;

        public void InitializeSummaryFrequencyStatistics(StatisticDataStep Step)
        {
            // The statistics object is created once with the first Step given; later calls keep it
            // and ignore a new Step, but still set the flags and copy the current signal start and
            // end times onto it.
            if (this._FrequencyStatistics == null)
            {
                this._FrequencyStatistics = new ClassA.SummaryDataStatistics(Step);
            }
            this._IsFrequencyNeeded = true;
            this._IsFrequencyStatisticsNeeded = true;
            this._IsSummUpFrequencyStatistics = true;

            _FrequencyStatistics.StartTime = _SignalStartTime;
            _FrequencyStatistics.EndTime = _SignalEndTime;
        }
       
        private void SummUpFrequencyStatistics(double CurrentCycleDuration)
        {
            _FrequencyStatistics.AddValue(this._CurrentCycleFrequency, CurrentCycleDuration); 
        }
        #endregion
        //---------------
        #region ??
        public void CalculateHarmonics(bool IsBinaryState)
        {
            
         }
        public void SummUpHarmonics()
        {
            
        }
        #endregion
        //---------------
        private void InitializeMembers()
        {
            this._BaseSignal = null;
            this._CurrentCycle = 0;
            this._CurrentCycleFrequency = 0;
            this._CurrentCycleDuration = 0;
            this._IncrimentalDuration = 0;
            this._Counter = 0;
            this._Index = 0;
            this._IsFrequencyChanged = false;
        }

        private void InitializeSummaries()
        {
            this._SummarizeMinMax = false;
            this._SummarizeAvarage = false;
            this._SummarizeVectors = false;
            this._SummaryDataFrequency = null;
            this._IsFrequencyNeeded = false;
            this._isSummUpFrequency = false;
            this._FrequencyStatistics = null;
            this._IsFrequencyStatisticsNeeded = false;
            this._IsSummUpFrequencyStatistics = false;
        }

        public virtual void Reset()
        {
            // Clears the signal to null and turns off every summary and Summarize option, then
            // reports IsInitialized as true; InitializeData must run before NextCycle, ResetValues
            // or any property that reads the signal.
            InitializeMembers();
            InitializeSummaries();
            _IsInitialized = true;
        }

        public void InitializeData(BinaryFrequencySignal Signal, BaseFrequency FrequencyNominal,long SignalStartTime,long SignalEndTime)
        {
            // Rebinds and rewinds like the constructor and turns the three Summarize options back
            // on, but keeps any summary objects and their flags; IsInitialized goes back to false.
            this._BaseSignal = Signal;
            this._FrequencyNominal = FrequencyNominal;
            this._CurrentCycle = 0;
            this._IncrimentalDuration = 0;
            this._Counter = 1;
            this._Index = 0;
            this._CurrentCycleFrequency = this._BaseSignal.Values[this._Index];
            this._CurrentCycleDuration = 1.0 / this._CurrentCycleFrequency;
            this._IsFrequencyChanged = false;

            this._SummarizeMinMax = true;
            this._SummarizeAvarage = true;
            this._SummarizeVectors = true;

            _IsInitialized = false;

            this._SignalStartTime = SignalStartTime;
            this._SignalEndTime = SignalEndTime;
        }
        public bool IsInitialized { get { return _IsInitialized; } }

    }
}
