namespace FENROBEX.Node.MathTools.CycleByCycle
{
    using FENROBEX.Node.Common.Data.Enums;
    using FENROBEX.Node.MathTools.ClassA;
    using FENROBEX.Server.Common.Data;
    using FENROBEX.Server.Common.Data.Codes;
    using FENROBEX.Server.Common.Data.Enums;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Represents an abstract base class for all cycle-by-cycle signal classes.
    /// </summary>
    public abstract class SignalDataBase : ISignalBase
    {
        #region Fields

        /// <summary>
        /// maximum harmonic number to include in calculation of K-factor.
        /// </summary>
        protected const int MAX_HARMONIC_FOR_K_FACTOR = 25;

        /// <summary>
        /// Initial number of per-cycle wave points in the reconstructed waveforms.
        /// </summary>
        /// <remarks>
        /// Value should be set using <see cref="NumberOfSamplesForWavePerCycle"/> property.
        /// </remarks>
        protected const int DEFULT_NUMBER_OF_SAMPLES_FOR_WAVE = 1024;

        /// <summary>
        /// Minimum allowed number of per-cycle wave points in the reconstructed waveforms.
        /// </summary>
        protected const int MINIMUM_NUMBER_OF_SAMPLES_FOR_WAVE = 64;

        /// <summary>
        /// Maximum allowed number of per-cycle wave points in the reconstructed waveforms.
        /// </summary>
        protected const int MAXIMUM_NUMBER_OF_SAMPLES_FOR_WAVE = 16384;

        /// <summary>
        /// THD is bounded to 100% max.
        /// This constant holds 100.0
        /// </summary>
        protected const double THD_MAX_VALUE = 100.0;

        /// <summary>
        /// Constant is used when normalizing signal to determine if trigger normalization is correct.
        /// </summary>
        protected const double NOMINAL_ZERO_THRESHOLD = 0.05;

        /// <summary>
        /// Value of nominal frequency for all observed signals including Power.
        /// </summary>
        protected BaseFrequency _FrequencyNominal;

        /// <summary>
        /// Line topology used for signals on arrived on all 4 channels. For single phase lines, single voltage and current is used
        /// as phase A, other value are ignored by the measurement component.
        /// Only Auto topology applies to single phase line.
        /// Only 3P and 3P4WB topologies may be specified on 3P lines.
        /// 3P4WD and 3P4WNB topologies applies only to 4P lines.
        /// Ignored by caller if is not applicable.
        /// </summary>
        protected NetworkTopology _Topology;

        /// <summary>
        /// Number of wave points in the reconstructed waveforms.
        /// </summary>
        protected int _NumberOfSamplesForWavePerCycle;

        /// <summary>
        /// Number of wave points in the reconstructed waveforms for statistical caluclatons.
        /// Set from <see cref="NumberOfSamplesForStatisticWavePerCycle"/> property.
        /// </summary>
        protected int _NumberOfSamplesForStatisticWavePerCycle;

        /// <summary>
        /// % of to nominal/arm magnitude is considered as true signal (0.01 .. 1.0).
        /// </summary>
        protected double _CurrentMinimumNominalPercentage;

        /// <summary>
        /// true if class was initialized by calling on of Initialize methods.
        /// </summary>
        protected bool _IsInitialized;

        /// <summary>
        /// Signal start time.
        /// </summary>
        protected long _SignalStartTime;

        /// <summary>
        /// Signal end time.
        /// </summary>
        protected long _SignalEndTime;

        /// <summary>
        /// Normalization factor always 1.0 by default
        /// </summary>
        protected double _Factor;

        /// <summary>
        /// add methods that should be called in Summup to this list
        /// </summary>
        private HashSet<delegate_SummUp> _Delegetas;

        /// <summary>
        /// translation table to go from harmonic number to index in data arrays (_Real, _Image, _Index, etc.)
        /// </summary>
        protected Dictionary<int, int> _HarmonicsIndexTranslationTable;

        /// <summary>
        /// active highers harmonic
        /// </summary>
        protected int _HighestActiveHarmonic;

        /// <summary>
        /// list of harmonics from which the values of harmonics are composed
        /// bot order and multipilcity are undefined.
        /// </summary>
        protected int[] _HarmonicList;

        /// <summary>
        /// Harmonic multiplicity count per harmonic.
        /// Number of cycles summed to provide harmonic value for each harmonic.
        /// </summary>
        protected int[] _Counter;

        /// <summary>
        /// Peak harmonic index
        /// </summary>
        /// <remarks>
        /// It is an index at which value in _Real[] and _Image[] for a harmonic
        /// with greatest real+image/mag value is located for current cycle.
        /// This value is equal to either <see cref="_MaxPeak"/> ot <see cref="_MinPeak"/>.
        /// Correct value is calculated only if peak values are included in the output using
        /// calls to <see cref="InitializeSummaryPeak(FENROBEX.Server.Common.Data.Codes.CodesAttribute,FENROBEX.Server.Common.Data.Codes.AvgCalculationType)"/>
        /// </remarks>
        protected int[] _Index;

        /// <summary>
        /// Real component of the complex Fourier Number
        /// </summary>
        protected double[] _Real;

        /// <summary>
        /// Imagenary component of the complex Fourier Number
        /// </summary>
        protected double[] _Image;

        /// <summary>
        /// Normalization factor for conversion of all computed double values into approproate signal units by multiplication
        /// </summary>
        protected double _NominalDouble;

        /// <summary>
        /// Normalization factor for conversion of all computed waveforms values into approproate signal units by multiplication
        /// </summary>
        protected float _NominalFloat;

        /// <summary>
        /// Holds last computed instantaneuse valeus of the periodic waveform.
        /// </summary>
        protected float[] _CurrentCycleWaveform;

        /// <summary>
        /// Holds last computed instantaneuse valeus of the peridic waveform of a fundamental harmonic.
        /// </summary>
        protected float[] _CurrentCycleWaveformFundamental;

        /// <summary>
        /// Holds IndexOf DC harmonic
        /// </summary>
        protected int _IndexOfDC = -1;

        /// <summary>
        /// Holds IndexOf first harmonic
        /// </summary>
        protected int _IndexOfFirstHarmonic = -1;

        /// <summary>
        /// Holds IndexOf first harmonic greater than one
        /// </summary>
        protected int _IndexOfFirstHarmonicGreaterThanOne = -1;

        /// <summary>
        /// Holds IndexOf first harmonic greater than DC
        /// </summary>
        protected int _IndexOfFirstHarmonicGreaterThanDC = -1;

        /// <summary>
        /// RMS value for current cycle.
        /// </summary>
        private double _RMS;

        /// <summary>
        /// RMS value for harmonics for current cycle.
        /// </summary>
        private double _RMSHarmonics;

        /// <summary>
        /// RMS value for fundamental harmonics for current cycle.
        /// </summary>
        private double _RMSFundamental;

        /// <summary>
        /// RMS value for single harmonics for current cycle.
        /// </summary>
        private Dictionary<int, double> _RMSSingleHarmonics;

        /// <summary>
        /// THD value for current cycle.
        /// </summary>
        private double _THD;

        /// <summary>
        /// K-factor value for current cycle.
        /// </summary>
        private double _KFactor;

        /// <summary>
        /// Crest factor for current cycle.
        /// </summary>
        private double _CrestFactor;

        /// <summary>
        /// Maximum positive peak for the current cycle.
        /// </summary>
        private double _MaxPeak;

        /// <summary>
        /// Maximum negative peak for the current cycle.
        /// </summary>
        private double _MinPeak;

        /// <summary>
        /// Maximum positive peak of the fundamental harmonic for the current cycle.
        /// </summary>
        private double _MaxPeakFundamental;

        /// <summary>
        /// Maximum negative peak of the fundamental harmonic for the current cycle.
        /// </summary>
        private double _MinPeakFundamental;

        /// <summary>
        /// Array holds the instantaneous waveform values calculated to provide true RMS trend plot between <see cref="NextCycle"/> calls.
        /// Stores intermediate window positions
        /// </summary>
        private float[] _TrueRMS;

        /// <summary>
        /// Running sum of squared waveform samples within the true RMS window.
        /// </summary>
        private double _TrueSumRMS;

        /// <summary>
        /// Last cycle waveform samples used for TRMS calculations
        /// </summary>
        private float[] _LastTrueRMSWaveformValues;

        #endregion

        #region Flags

        /// <summary>
        /// True if RMS value needs to be calculated for all cycles in this signal.
        /// </summary>
        private bool _DoRMS;

        /// <summary>
        /// True if THD value needs to be calculated for all cycles in this signal.
        /// </summary>
        private bool _DoTHD;

        /// <summary>
        /// True if K-Factor value needs to be calculated for all cycles in this signal.
        /// </summary>
        private bool _DoKFactor;

        /// <summary>
        /// True if Crest factor needs to be calculated for all cycles in this signal.
        /// </summary>
        private bool _DoCrestFactor;

        /// <summary>
        /// True if maximum peaks value needs to be calculated for all cycles in this signal.
        /// </summary>
        private bool _DoPeak;

        /// <summary>
        /// True if maximum peaks of fundamental harmonic needs to be calculated for all cycles in this signal.
        /// </summary>
        private bool _DoPeakFundamental;

        /// <summary>
        /// True if waveform needs to be calculated for each cycle.
        /// </summary>
        private bool _DoWaveform;

        /// <summary>
        /// True if waveform for fundamental harmonic needs to be calculated for each cycle.
        /// </summary>
        private bool _DoWaveformFundamental;

        /// <summary>
        /// True if TRMS needs to be calculated for each cycle.
        /// </summary>
        private bool _DoTrueRMS;

        /// <summary>
        /// True if RMS per-single harmonic number value needs to be calculated for each cycle.
        /// </summary>
        protected bool _DoHarmonicRMS;

        /// <summary>
        /// True if RMS per-single harmonic number working box precentage value needs to be calculated for each cycle.
        /// </summary>
        protected bool _DoHarmonicPrecentageRMS;

        /// <summary>
        /// True if All RMS per-single harmonic number value needs to be calculated for each cylce.
        /// </summary>
        protected bool _DoHarmonicRMSAll;

        /// <summary>
        /// True if All RMS per-single harmonic number working box precentage value needs to be calculated for each cylce.
        /// </summary>
        protected bool _DoHarmonicPrecentageRMSAll;

        #endregion

        #region Summaries

        /// <summary>
        /// Holds summary information optained on current cycle for RMS value.
        /// </summary>
        private SummaryData _SummaryDataRMS;

        /// <summary>
        /// Holds summary information optained on current cycle for RMS value of a harmonic.
        /// </summary>
        private SummaryData _SummaryDataRMSHarmonics;

        /// <summary>
        /// Holds summary information optained on current cycle for RMS value of a fundamental harmonic.
        /// </summary>
        private SummaryData _SummaryDataRMSFundamental;

        /// <summary>
        /// Holds summary information optained on current cycle for THD value.
        /// </summary>
        private SummaryData _SummaryDataTHD;

        /// <summary>
        /// Holds summary information optained on current cycle for K-Factor value.
        /// </summary>
        private SummaryData _SummaryDataKFactor;

        /// <summary>
        /// Holds summary information optained on current cycle for Crest factor value.
        /// </summary>
        private SummaryData _SummaryDataCrestFactor;

        /// <summary>
        /// Holds summary information optained on current cycle for peak values.
        /// </summary>
        private SummaryDataPeak _SummaryDataPeak;

        /// <summary>
        /// Holds summary information optained on current cycle for peak values of a fundamental harmonics.
        /// </summary>
        private SummaryDataPeak _SummaryDataPeakFundamental;

        /// <summary>
        /// Holds summary information optained on current cycle for waveform.
        /// </summary>
        private SummaryDataWaveform _SummaryDataWaveform;

        /// <summary>
        /// Holds summary information optained on current cycle for waveform of a fundamental harmonic.
        /// </summary>
        private SummaryDataWaveform _SummaryDataWaveformFundamental;

        /// <summary>
        /// Holds summary information optained on current cycle for waveform of a true RMS.
        /// </summary>
        private SummaryDataWaveform _SummaryDataTrueRMS;

        /// <summary>
        /// Holds list of single harmonic numbers for which RMS needs to be evaluated.
        /// </summary>
        protected List<int> _RMSSingleHarmonicNumberList;

        /// <summary>
        /// Holds list of summaries of each single harmonic evaluated.
        /// Single Harmonic number used as a key into this list.
        /// </summary>
        protected Dictionary<int, SummaryData> _SummaryDataRMSSingleHarmonics;

        /// <summary>
        /// Holds list of single harmonic numbers working box rmsfor which precentage RMS needs to be evaluated.
        /// </summary>
        protected List<int> _RMSPrecentageSingleHarmonicNumberList;

        /// <summary>
        /// Holds list of summaries of precentage value of each single harmonic evaluated.
        /// Single Harmonic number used as a key into this list.
        /// </summary>
        protected Dictionary<int, SummaryData> _SummaryDataHarmonicsPrecentage;

        /// <summary>
        /// Holds summary information obtainted on current per cycle for RMS value of each harmonic.
        /// </summary>
        protected SummaryDataHarmonic _SummaryDataRMSAllHarmonics;

        /// <summary>
        /// Holds summary information optained on current cycle for the working box preventage of RMS value of all harmonics per harmonic number.
        /// </summary>
        protected SummaryDataHarmonic _SummaryDataRMSPrecentageAllHarmonics;

        #endregion

        #region Parameter Computation Status

        /// <summary>
        /// True if RMS for current cycle is valid
        /// </summary>
        private bool _IsRMSValid;

        /// <summary>
        /// True if K-Factor for current cycle is valid
        /// </summary>
        private bool _IsKFactorValid;

        /// <summary>
        /// True if THD for current cycle is valid
        /// </summary>
        private bool _IsTHDValid;

        /// <summary>
        /// True if waveform for current cycle is valid
        /// </summary>
        private bool _IsWaveformValid;

        /// <summary>
        /// True if fundamental waveform for current cycle is valid
        /// </summary>
        private bool _IsWaveformFundamentalValid;

        /// <summary>
        /// True if peaks for current cycle are valid
        /// </summary>
        private bool _IsPeakValid;

        /// <summary>
        /// True if fundamental peaks for current cycle are valid
        /// </summary>
        private bool _IsPeakFundamentalValid;

        /// <summary>
        /// True if Crest factor for current cycle is valid
        /// </summary>
        private bool _IsCresFactorValid;

        /// <summary>
        /// True if True RMS value for current cycle is valid
        /// </summary>
        private bool _IsWaveTrueRMSValid;

        #endregion

        #region Statistics

        /// <summary>
        /// True if we need to compute RMS Statistics
        /// </summary>
        protected bool _DoRMSStatistics;
        /// <summary>
        /// True if we need to compute THD Statistics
        /// </summary>
        protected bool _DoTHDStatistics;

        /// <summary>
        /// True: if we have RMSStatistics
        /// </summary>
        protected bool _SummUpRMSStatistics;
        /// <summary>
        /// True: if we have THDStatistics
        /// </summary>
        protected bool _SummUpTHDStatistics;

        /// <summary>
        /// RMS Stastistics
        /// </summary>
        protected SummaryDataStatistics _RMSStatistics;

        /// <summary>
        /// THD Stastistics
        /// </summary>
        protected SummaryDataStatistics _THDStatistics;
        #endregion

        #region Abstract Members

        /// <summary>
        /// Moves to the next cycle of the signal.
        /// </summary>
        public abstract void NextCycle();

        /// <summary>
        /// Gets true if current cycle is the first cycle of the signal.
        /// </summary>
        public abstract bool IsFirstCycle
        {
            get;
        }

        /// <summary>
        /// Gets true if current cycle is the last cycle of the signal.
        /// </summary>
        public abstract bool IsLastCycle
        {
            get;
        }

        /// <summary>
        /// Gets the number of cycles in the signal.
        /// </summary>
        public abstract int NumberOfCycles
        {
            get;
        }

        /// <summary>
        /// Gets the duration of the current cycle.
        /// </summary>
        public abstract double CycleDuration
        {
            get;
        }

        /// <summary>
        /// Gets the frequency of the current cycle.
        /// </summary>
        public abstract double Frequency
        {
            get;
        }

        /// <summary>
        /// Gets whether this signal is a voltage or a current.
        /// </summary>
        public abstract VoltageCurrent VoltageCurrent
        {
            get;
        }

        /// <summary>
        /// True if harmonic content changed with the last call to <see cref="NextCycle"/>.
        /// </summary>
        public abstract bool IsHarmonicCycleChanged
        {
            get;
        }

        /// <summary>
        /// True if frequency changed with the last call to <see cref="NextCycle"/>.
        /// </summary>
        public abstract bool IsFrequencyCycleChanged
        {
            get;
        }

        /// <summary>
        /// Gets the current cycle number.
        /// </summary>
        public abstract int CurrentCycle
        {
            get;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor of this class that allocates CycleData
        /// </summary>
        /// <param name="FrequneycNominal">Nominal frequency of the signals to be processed</param>
        /// <param name="Topology">
        /// Line topology used for signals on arrived on all 4 channels. For single phase lines, single voltage and current is used
        /// as phase A, other value are ignored by the measurement component.
        /// Only Auto topology applies to single phase line.
        /// Only 3P and 3P4WB topologies may be specified on 3P lines.
        /// 3P4WD and 3P4WNB topologies applies only to 4P lines.
        /// Ignored by caller if is not applicable.
        /// </param>
        /// <param name="SignalStartTime">
        /// DateTime of the first sameple of the first cycle.
        /// </param>
        /// <param name="SignalEndTime">
        /// DateTime of the last sample of the last cycle
        /// </param>
        public SignalDataBase(BaseFrequency FrequneycNominal, NetworkTopology Topology, long SignalStartTime, long SignalEndTime)
        {
            // _NumberOfSamplesForStatisticWavePerCycle is left at 0 here, so true RMS needs
            // NumberOfSamplesForStatisticWavePerCycle to be set first.
            this._NumberOfSamplesForWavePerCycle = DEFULT_NUMBER_OF_SAMPLES_FOR_WAVE;
            this._NominalDouble = 1.0;
            this._NominalFloat = 1.0F;

            this._Factor = 1.0;

            // setup signal interval time
            this._SignalStartTime = SignalStartTime;
            this._SignalEndTime = SignalEndTime;

            this._FrequencyNominal = FrequneycNominal;
            this._Topology = Topology;

            // A new instance starts with every cache stale and nothing requested.
            this.InvalidateComputedParameters();
            this.InitializeNeeded();

            //reinitialize delegate templates
            this._Delegetas = new HashSet<delegate_SummUp>();
            // Only Reset sets this flag to true.
            this._IsInitialized = false;
        }

        /// <summary>
        /// Constructor of this class that allocates CycleData
        /// </summary>
        /// <param name="HarmonicList">List of harmonics to be analyzed</param>
        /// <param name="FrequneycNominal">Nominal frequency of the signals to be processed</param>
        /// <param name="Topology">
        /// Line topology used for signals on arrived on all 4 channels. For single phase lines, single voltage and current is used
        /// as phase A, other value are ignored by the measurement component.
        /// Only Auto topology applies to single phase line.
        /// Only 3P and 3P4WB topologies may be specified on 3P lines.
        /// 3P4WD and 3P4WNB topologies applies only to 4P lines.
        /// Ignored by caller if is not applicable.
        /// </param>
        /// <param name="SignalStartTime">
        /// DateTime of the first sameple of the first cycle.
        /// </param>
        /// <param name="SignalEndTime">
        /// DateTime of the last sample of the last cycle
        /// </param>        
        /// <exception cref="System.ArgumentNullException">Is thrown if HarmonicList is null.</exception>        
        public SignalDataBase(int[] HarmonicList, BaseFrequency FrequneycNominal, NetworkTopology Topology, long SignalStartTime, long SignalEndTime) : this(FrequneycNominal, Topology, SignalStartTime, SignalEndTime)
        {
            // This check runs only after the chained constructor has finished.
            if (HarmonicList == null)
            {
                throw new ArgumentNullException("HarmonicList must contain some values");
            }

            this.SetActiveHarmonic(HarmonicList);
        }

        #endregion

        #region Properties

        #region Zero Harmonic Index

        /// <summary>
        /// Gets index of DC.
        /// </summary>
        public int IndexOfDC
        {
            get
            {
                return this._IndexOfDC;
            }
        }

        /// <summary>
        /// Gets index of first harmonic.
        /// </summary>
        public int IndexOfFirstHarmonic
        {
            get
            {
                return this._IndexOfFirstHarmonic;
            }
        }

        /// <summary>
        /// Gets index of first harmonic greater than one.
        /// </summary>
        public int IndexOfFirstHarmonicGreaterThanOne
        {
            get
            {
                return this._IndexOfFirstHarmonicGreaterThanOne;
            }
        }

        /// <summary>
        /// Gets index of first harmonic greater than DC.
        /// </summary>
        public int IndexOfFirstHarmonicGreaterThanDC
        {
            get
            {
                return this._IndexOfFirstHarmonicGreaterThanDC;
            }
        }

        #endregion

        #region Raw Harmonic Data

        /// <summary>
        /// Gets the list of harmonics used to create this signal.
        /// </summary>
        /// <remarks>
        /// Property returns the direct reference to the internal array, so user must not modify any values.
        /// </remarks>
        public int[] HarmonicList
        {
            get
            {
                return this._HarmonicList;
            }
        }

        /// <summary>
        /// Gets the list of harmonics used to create this signal.
        /// </summary>
        /// <remarks>
        /// Property returns the copy of the internal array. User may modify any values in the returned array.
        /// </remarks>
        public int[] CloneHarmonicList
        {
            get
            {
                // The copy goes through a List, so the caller may change the result freely.
                List<int> LocalHarmonicList = new List<int>(this._HarmonicList);
                return LocalHarmonicList.ToArray();
            }
        }

        /// <summary>
        /// Gets the array of real harmonic values for current cycle.
        /// </summary>
        /// <remarks>
        /// Property returns the direct reference to the internal array, so user must not modify any values.
        /// </remarks>
        public double[] Real
        {
            get
            {
                return this._Real;
            }
        }

        /// <summary>
        /// Gets the array of real harmonic values for current cycle.
        /// </summary>
        /// <remarks>
        /// Property returns the copy of the internal array.
        /// User may modify any values in the returned array.
        /// </remarks>
        public double[] CloneReal
        {
            get
            {
                List<double> LocalReal = new List<double>(this._Real);
                return LocalReal.ToArray();
            }
        }

        /// <summary>
        /// Gets the array of imaginary harmonic componenet values for current cycle.
        /// </summary>
        /// <remarks>
        /// Property returns the direct reference to the internal array, so user must not modify any values.
        /// </remarks>
        public double[] Image
        {
            get
            {
                return this._Image;
            }
        }

        /// <summary>
        /// Gets the array of imaginary harmonic componenet values for current cycle.
        /// </summary>
        /// <remarks>
        /// Property returns the copy of the internal array, so user may modify any values in the returned array.
        /// </remarks>
        public double[] CloneImage
        {
            get
            {
                List<double> LocalImage = new List<double>(this._Image);
                return LocalImage.ToArray();
            }
        }

        #endregion

        #region Cycle Management Parameters
        /// <summary>
        /// True if last call to <see cref="NextCycle"/> indicates that next cycle is different in frequency
        /// or harmonic content. False if these two did not change from last cycle.
        /// </summary>
        public bool IsCycleChanged
        {
            get
            {
                // The cycle counts as changed if either the frequency or the harmonic content
                // changed.
                return this.IsHarmonicCycleChanged || this.IsFrequencyCycleChanged;
            }
        }

        #endregion

        #region Normalization

        /// <summary>
        /// Gets normalization factor as double for conversion of calculated parameters into appropriate signal units before summatization.
        /// </summary>
        /// <example>
        /// Most of the signal parameters are aggregated on double precision to ensure highest accuracy possible.
        /// Final value is not complete until it is multipilied by an appropirate nominal voltage, current or power value.
        /// </example>
        public virtual double NominalDouble
        {
            get
            {
                return this._NominalDouble;
            }
        }

        public virtual double NominalDoubleForPower
        {
            get
            {
                return this._NominalDouble;                
            }
        }

        /// <summary>
        /// Gets normalization factor as float for conversion of calculated parameters into appropriate signal units before summatization.
        /// </summary>
        /// <example>
        /// Most of the signal parameters are aggregated on double precision to ensure highest accuracy possible.
        /// Only waveform values are aggregated in single precition bounded by range of +-16 around zero.
        /// </example>
        public float NominalFloat
        {
            get
            {
                return this._NominalFloat;
            }
        }

        #endregion

        #region Initialization Parameters

        /// <summary>
        /// Gets the Nominal frequency of the signals to be processed
        /// </summary>
        public BaseFrequency FrequencyNominal
        {
            get
            {
                return this._FrequencyNominal;
            }
        }

        /// <summary>
        /// Gets  Line topology used for signals on arrived on all 4 channels. For single phase lines, single voltage and current is used
        /// as phase A, other value are ignored by the measurement component.
        /// Only Auto topology applies to single phase line.
        /// Only 3P and 3P4WB topologies may be specified on 3P lines.
        /// 3P4WD and 3P4WNB topologies applies only to 4P lines.
        /// Ignored by caller if is not applicable.
        /// </summary>
        public NetworkTopology Topology
        {
            get
            {
                return this._Topology;
            }
        }

        /// <summary>
        /// Gets the DateTime of the first sameple of the first cycle.
        /// </summary>
        public long SignalStartTime
        {
            get
            {
                return this._SignalStartTime;
            }
        }

        /// <summary>
        ///Gets the DateTime of the last sample of the last cycle
        /// </summary>
        public long SignalEndTime
        {
            get
            {
                return this._SignalEndTime;
            }
        }

        #endregion

        #endregion

        #region Calcualte & SummUp
        /// <summary>
        /// Makes calculation for the current cycle
        /// </summary>
        public virtual void Calculate()
        {
            // RMS and THD are also computed when only their statistics are requested, because
            // SummUpRMSStatistics and SummUpTHDStatistics read the cached _RMS and _THD.
            if (this._DoRMS || this._DoRMSStatistics || this._DoTHD || this._DoTHDStatistics || this._DoKFactor)
            {
                this.CalculateRMSTHDKFactor(this._DoRMS || this._DoRMSStatistics, this._DoTHD || this._DoTHDStatistics, this._DoKFactor);
            }

            // Crest factor may compute peaks and RMS itself. The validity flags then let the
            // waveform step below skip any peak work that is already done.
            if (this._DoCrestFactor)
            {
                this.CalculateCrestFactor();
            }

            // A waveform request and a peak request share a single reconstruction when both are
            // set.
            if (this._DoWaveform || this._DoPeak)
            {
                this.CalculateWaveform(this._DoWaveform, this._DoPeak);
            }

            if (this._DoWaveformFundamental || this._DoPeakFundamental)
            {
                this.CalculateWaveformFundamental(this._DoWaveformFundamental, this._DoPeakFundamental);
            }

            if (this._DoTrueRMS)
            {
                // The argument is always true here because this branch requires _DoTrueRMS.
                this.ClaculateTrueRMS(this._DoTrueRMS || this._DoRMSStatistics);

            }
        }

        /// <summary>
        /// Makes calculation for the current cycle for harmongs and their precenatge.
        /// </summary>
        /// <param name="IsBinaryState">When flag is true then harmonics calulation is included otherwise only precentage area value is produced.</param>
        public virtual void CalculateHarmonics(bool IsBinaryState)
        {
           
        }
        /// <summary>
        /// Makes calculation for the current cycle for heavy calculations. It should be called when
        /// harmonic list is changed. Also RMS & THD not applicable.
        /// </summary>
        public void CalculateInSuppressMode()
        {
            
        }

        /// <summary>
        /// Sum ups calculated values for each cycle using delegates
        /// </summary>
        public virtual void SummUp()
        {
            // Each delegate pushes one cached per-cycle value into its summary, so Calculate must
            // have run for this cycle first. HashSet enumeration order is not defined, so no
            // summary may depend on another having run before it.
            foreach (delegate_SummUp item in this._Delegetas)
            {
                item(this.CycleDuration);
            }
            // Statistics are not registered as delegates, so they are fed here, after the
            // delegates, based on their own flags.
            if (this._SummUpRMSStatistics)
            {
                this.SummUpRMSStatistics(this.CycleDuration);
            }
            if (this._SummUpTHDStatistics)
            {
                this.SummUpTHDStatistics(this.CycleDuration);
            }
        }

        /// <summary>
        /// Sum ups calculated statistics for each cycle
        /// </summary>
        public void SummUpInSuppressMode()
        {

            // The suppress variant feeds only the statistics and skips every delegate-based
            // summary.
            if (this._SummUpRMSStatistics)
            {
                this.SummUpRMSStatistics(this.CycleDuration);
            }
            if (this._SummUpTHDStatistics)
            {
                this.SummUpTHDStatistics(this.CycleDuration);
            }
        }

        /// <summary>
        /// Sum ups calculated values for each cycle using delegates for harmonics only
        /// </summary>
        public virtual void SummUpHarmonics()
        {

        }



        #region calculations

        /// <summary>
        /// Calculates RMS , THD and KFactor
        /// </summary>
        /// <param name="DoRMS">True if RMS needs to be calculated</param>
        /// <param name="DoTHD">True if THD needs to be calculated</param>
        /// <param name="DoKFactor">True if KFactor needSsto be calculated</param>
        public void CalculateRMSTHDKFactor(bool DoRMS, bool DoTHD, bool DoKFactor)
        {
            // for K-Factor
            double WeightedHarmonicsSum = 0;
            double KFactorHarmonicsSum = 0;

            // for per cycle THD & RMS
            double HarmonicSum = 0;

            // for fundamental and DC
            double Rf, Imgf;
            double FundamentalRF = 0;
            double DCValue = 0;
            double HarmonicReal;
            double HarmonicImg;

            double U = this.CycleDuration;

            // do RMS over single harmonics
            if (!this._IsRMSValid)
            {
                // A fresh per-harmonic RMS dictionary is created only while the RMS cache is
                // stale. A second call in the same cycle keeps the existing one.
                this._RMSSingleHarmonics = new Dictionary<int, double>();
            }

            // obtain DC value
            if (this._IndexOfDC != -1)
            {
                Rf = this._Real[this._IndexOfDC];
                Rf *= Rf;
                Imgf = this._Image[this._IndexOfDC];
                Imgf *= Imgf;

                DCValue = Rf + Imgf;
                // The DC term contributes half of its squared magnitude, while every other
                // harmonic contributes its full squared magnitude to the RMS sum.
                DCValue /= 2; // divide by 2 because of DC value
            }

            // obtain fundamental value
            if (this._IndexOfFirstHarmonic != -1)
            {
                Rf = this._Real[this._IndexOfFirstHarmonic];
                Rf *= Rf;
                Imgf = this._Image[this._IndexOfFirstHarmonic];
                Imgf *= Imgf;

                // This is kept as squared magnitude because the K-factor, RMS and THD sums all
                // work on power. The square root is taken only when RMSFundamental is formed.
                FundamentalRF = Rf + Imgf; // don't take SQRT for K factor
            }

            // obtain K factor or RMS && THD values
            if (DoKFactor && !this._IsKFactorValid)
            {
                // calculate K-FActor
                if (this._IndexOfFirstHarmonicGreaterThanOne != -1)
                {
                    // Harmonics from _IndexOfFirstHarmonicGreaterThanOne to the end of the list
                    // are treated as the harmonics above the fundamental. This relies on harmonic
                    // 1 being followed only by higher harmonic numbers in the list.
                    for (int i = this._IndexOfFirstHarmonicGreaterThanOne; i < this._HarmonicList.Length; ++i)
                    {
                        HarmonicReal = this._Real[i];
                        HarmonicReal *= HarmonicReal;
                        HarmonicImg = this._Image[i];
                        HarmonicImg *= HarmonicImg;

                        HarmonicReal += HarmonicImg; // don't take SQRT for K factor
                        // A zero-power harmonic adds nothing to any sum, so it is skipped before
                        // the harmonic-number lookup.
                        if (HarmonicReal != 0)
                        {
                            int HarmonicNumber = this._HarmonicList[i];
                            if (HarmonicNumber <= MAX_HARMONIC_FOR_K_FACTOR)
                            {
                                WeightedHarmonicsSum += HarmonicNumber * HarmonicNumber * HarmonicReal;
                                KFactorHarmonicsSum += HarmonicReal;
                            }


                            // HarmonicSum is filled inside the K-factor loop because the else-if
                            // branch below is skipped whenever K-factor runs. Unlike the K-factor
                            // sums, this sum includes harmonics above MAX_HARMONIC_FOR_K_FACTOR.
                            if (DoRMS || DoTHD)
                            {
                                HarmonicSum += HarmonicReal;
                            }
                        }
                    }
                }

                // K-factor is the sum of h²·|Xh|² over the sum of |Xh|², taken over harmonics up
                // to MAX_HARMONIC_FOR_K_FACTOR. The fundamental has h² = 1, so its power is added
                // unweighted to both sums. For example, with fundamental power 1.0 and only a 5th
                // harmonic of power 0.04, the result is (25·0.04 + 1) / (0.04 + 1) = 2.0 / 1.04 ≈
                // 1.92.
                this._KFactor = (WeightedHarmonicsSum + FundamentalRF) / (KFactorHarmonicsSum + FundamentalRF);

                // When the fundamental and every harmonic up to 25 are zero, the division is 0/0,
                // which gives NaN. K-factor is then reported as 0 instead of NaN.
                if (double.IsNaN(this._KFactor))
                {
                    this._KFactor = 0;
                }
                this._IsKFactorValid = true;
            }
            // calculate THD & RMS by cycle
            else if ((DoRMS && !this._IsRMSValid) || (DoTHD && !this._IsTHDValid))
            {
                // sum harmonics greater than one
                if (this._IndexOfFirstHarmonicGreaterThanOne != -1)
                {
                    for (int i = this._IndexOfFirstHarmonicGreaterThanOne; i < this._HarmonicList.Length; ++i)
                    {
                        HarmonicReal = this._Real[i];
                        HarmonicReal *= HarmonicReal;
                        HarmonicImg = this._Image[i];
                        HarmonicImg *= HarmonicImg;
                        double d = HarmonicReal + HarmonicImg;
                        HarmonicSum += d;
                    }
                }
            }

            if (DoRMS && !this._IsRMSValid)
            {
                // RMS is the square root of the total power of the DC, fundamental and higher
                // harmonics, scaled into signal units. For example, fundamental power 1.0,
                // harmonic power 0.01, no DC and _NominalDouble 230 give sqrt(1.01)·230 ≈ 231.1.
                this._RMS = this._RMS = Math.Sqrt((HarmonicSum + FundamentalRF + DCValue)) * this._NominalDouble;
                this._RMSHarmonics = Math.Sqrt(HarmonicSum) * this._NominalDouble;
                this._RMSFundamental = Math.Sqrt(FundamentalRF) * this._NominalDouble;
                this._IsRMSValid = true;
            }

            if (DoTHD && !this._IsTHDValid)
            {
                if (FundamentalRF != 0)
                {
                    // THD is 100·sqrt(harmonic power / fundamental power). For example, harmonic
                    // power 0.0025 against fundamental power 1.0 gives 100·0.05 = 5 %. Any result
                    // above 100 % is clamped to THD_MAX_VALUE.
                    this._THD = THD_MAX_VALUE * Math.Sqrt((HarmonicSum / FundamentalRF));

                    if (this._THD > THD_MAX_VALUE)
                    {
                        this._THD = THD_MAX_VALUE;
                    }
                }
                else
                {
                    // Without a fundamental the ratio is undefined. The THD is therefore NaN, and
                    // that NaN is what SummUpTHD and the THD statistics receive for this cycle.
                    this._THD = double.NaN;
                }

                this._IsTHDValid = true;
            }
        }

        /// <summary>
        /// Reconstructs the current cycle waveform and/or its peaks from harmonics.
        /// </summary>
        /// <param name="DoWaveform">True if waveform needs to be calculated</param>
        /// <param name="DoPeak">True if peaks need to be calculated</param>
        public unsafe void CalculateWaveform(bool DoWaveform, bool DoPeak)
        {
            float[] WaveformArray = null;

            // With no harmonics at all, the peaks are 0 and the waveform is all zeros of the
            // configured length. No validity flag is set, so this branch is taken again on every
            // call.
            if (this._HarmonicList.Length == 0)
            {
                this._MaxPeak = 0;
                this._MinPeak = 0;

                this._CurrentCycleWaveform = new float[this._NumberOfSamplesForWavePerCycle];
                return;
            }

            if (DoWaveform && !this._IsWaveformValid)
            {
                WaveformArray = new float[this._NumberOfSamplesForWavePerCycle];

                // The midpoint is the highest harmonic the packed spectrum of this length can
                // hold.
                int midpoint = this._NumberOfSamplesForWavePerCycle / 2;

                if (this._IndexOfDC != -1)
                {
                    WaveformArray[0] = (float)this._Real[this._IndexOfDC];
                    // The DC term occupies the first real/imaginary pair, with the imaginary part
                    // sign-flipped like every other bin.
                    WaveformArray[1] = - (float)this._Image[this._IndexOfDC];
                }
                
                if (this._IndexOfFirstHarmonicGreaterThanDC != -1)
                {
                    // Harmonic k goes into the packed real-IFFT input at index 2k (real part) and
                    // 2k+1 (negated imaginary part). The spectrum can hold harmonics only up to
                    // N/2. For example, with N = 1024 the midpoint is 512, and harmonic 50 lands
                    // at indices 100 and 101.
                    if (midpoint > this._HarmonicList[this._HarmonicList.Length - 1])
                    {
                        // The highest harmonic is below the midpoint, so every listed harmonic
                        // fits. The index check only guards each write.
                        for (int i = this._IndexOfFirstHarmonicGreaterThanDC; i < this._HarmonicList.Length; ++i)
                        {
                            if ( ( this._HarmonicList[i] << 1 ) < WaveformArray.Length )
                            {
                                WaveformArray[this._HarmonicList[i] << 1] = (float)this._Real[i];
                                WaveformArray[(this._HarmonicList[i] << 1) + 1] = -(float)this._Image[i];
                            }
                        }
                    }
                    else
                    {
                        // Some harmonics reach past the midpoint. This loop stops at the first
                        // listed harmonic above the midpoint, so it relies on the list being in
                        // ascending order. Entries whose index would fall outside the array are
                        // stepped over.
                        int i = this._IndexOfFirstHarmonicGreaterThanDC;

                        do
                        {
                        
                            if (( this._HarmonicList[i] << 1 ) >= WaveformArray.Length )
                            {
                                i++;
                                continue;
                            }
                            
                            WaveformArray[this._HarmonicList[i] << 1] = (float)this._Real[i];
                            WaveformArray[(this._HarmonicList[i] << 1) + 1] = - (float)this._Image[i];
                            i++;
                        } while (i < this._HarmonicList.Length && this._HarmonicList[i] <= midpoint);
                    }
                }

                fixed (float* WaveformArrayPtr = WaveformArray)
                {
                    // IFFTReal transforms the packed spectrum in place, so WaveformArray holds
                    // time samples after this call.
                    uFourierWrapper.IFFTReal(WaveformArrayPtr, WaveformArray.Length);
                }

                // For PQZIP compatibility sqrt 2 needs to be multipiled to waveform data. The factor of 2 for number of samples is not needed.
                float WaveformFactor = (float) (this._NominalDouble * Math.Sqrt(2) * (WaveformArray.Length / 2.0));


                // calculate max and min peaks in the evaluated waveform
                if (DoPeak)
                {
                    // The extremes start at the opposite limits, so the first scaled sample always
                    // replaces both.
                    float Max = float.MinValue;
                    float Min = float.MaxValue;

                    // Scaling and the peak scan share one pass, so the peaks are already in signal
                    // units.
                    unsafe
                    {
                        fixed (float* WaveformArrayPtrInverse = WaveformArray)
                        {
                            for (int i = 0; i < WaveformArray.Length; ++i)
                            {
                                *(WaveformArrayPtrInverse + i) *= WaveformFactor;

                                if (WaveformArrayPtrInverse[i] > Max)
                                {
                                    Max = WaveformArrayPtrInverse[i];

                                }
                                if (WaveformArrayPtrInverse[i] < Min)
                                {
                                    Min = WaveformArrayPtrInverse[i];
                                }
                            }
                        }
                    }

                    this._MaxPeak = Max;
                    this._MinPeak = Min;

                    this._IsPeakValid = true;
                }
                else
                {

                    // Without peaks, the samples are only scaled.
                    for (int i = 0; i < WaveformArray.Length; ++i)
                    {
                        WaveformArray[i] *= WaveformFactor;
                    }
                }

                // A new array is allocated for every recomputation, so this method never
                // overwrites an array handed out for an earlier cycle.
                this._CurrentCycleWaveform = WaveformArray;
                this._IsWaveformValid = true;
            }

            // This is the peak-only path, used when no waveform is wanted (for example by
            // CalculateCrestFactor). Its transform length comes from the highest harmonic, not
            // from NumberOfSamplesForWavePerCycle.
            if (DoPeak && !DoWaveform && !this._IsPeakValid)
            {
                int midpoint = this._HarmonicList[this._HarmonicList.Length - 1];

                // A highest harmonic that is a power of two is increased by one before the length
                // is derived from it. For example, 32 becomes 33.
                if (Fourier.IsPowerOf2(midpoint))
                {
                    ++midpoint;
                }

                // 32 is the smallest value the transform length is derived from.
                if (midpoint < 32)
                {
                    midpoint = 32;
                }

                int meclen = (int)Math.Pow(2, Fourier.Log2(midpoint));

                // Doubling the length gives a real and an imaginary slot for every harmonic bin.
                meclen *= 2;

                WaveformArray = new float[meclen];

                // Harmonics above the transform length minus one end the fill loop below.
                int parts = meclen - 1;

                if (this._IndexOfDC != -1)
                {
                    WaveformArray[0] = (float)this._Real[this._IndexOfDC];
                    WaveformArray[1] = -(float)this._Image[this._IndexOfDC];
                }

                if (this._IndexOfFirstHarmonicGreaterThanDC != -1)
                {
                    if (parts > this._HarmonicList[this._HarmonicList.Length - 1])
                    {
                        for (int i = this._IndexOfFirstHarmonicGreaterThanDC; i < this._HarmonicList.Length; ++i)
                        {
                            WaveformArray[this._HarmonicList[i] << 1] = (float)this._Real[i];
                            WaveformArray[(this._HarmonicList[i] << 1) + 1] = -(float)this._Image[i];
                        }

                    }
                    else
                    {
                        int i = this._IndexOfFirstHarmonicGreaterThanDC;

                        do
                        {
                            WaveformArray[this._HarmonicList[i] << 1] = (float)this._Real[i];
                            WaveformArray[(this._HarmonicList[i] << 1) + 1] = -(float)this._Image[i];
                            i++;
                        } while (this._HarmonicList[i] <= parts);

                    }
                }

                fixed (float* l_Ptr = WaveformArray)
                {
                    uFourierWrapper.IFFTReal(l_Ptr, WaveformArray.Length);
                }

                unsafe
                {
                    float Max = float.MinValue;
                    float Min = float.MaxValue;

                    for (int x = WaveformArray.Length, i = 0; i < x; ++i)
                    {
                        float Val = WaveformArray[i];

                        if (Val > Max)
                        {
                            Max = Val;
                        }

                        if (Val < Min)
                        {
                            Min = Val;
                        }
                    }

                    // The samples are scanned unscaled, and only the two extremes are scaled
                    // afterwards. Both are multiplied by the same factor, which uses the same
                    // formula as the waveform path.
                    float WaveformFactor = (float)(this._NominalDouble * Math.Sqrt(2) * (WaveformArray.Length / 2.0));

                    Max *= WaveformFactor;
                    Min *= WaveformFactor;

                    this._MaxPeak = Max;
                    this._MinPeak = Min;

                    this._IsPeakValid = true;
                }
            }
        }

        /// <summary>
        /// Reconstructs the fundamental harmonic waveform of the current cycle and/or its peaks.
        /// </summary>
        /// <param name="DoWaveformFundamental">True if fundamental waveform needs to be calculated</param>
        /// <param name="DoPeakFundamental">True if fundamental peaks need to be calculated</param>
        public unsafe void CalculateWaveformFundamental(bool DoWaveformFundamental, bool DoPeakFundamental)
        {
            if (!DoWaveformFundamental && !DoPeakFundamental)
            {
                return;

            }

            float[] WaveformArray = null;

            // Check for case when no first hamonic exists
            if (this._IndexOfFirstHarmonic == -1)
            {
                this._MaxPeakFundamental = 0;
                this._MinPeakFundamental = 0;

                this._CurrentCycleWaveformFundamental = new float[this._NumberOfSamplesForWavePerCycle];
                return;
            }

            //Peak Fundamental need eval waweform fundamental
            if ( (DoWaveformFundamental && !this._IsWaveformFundamentalValid) || (DoPeakFundamental && !this._IsPeakFundamentalValid) )
            {
                WaveformArray = new float[this._NumberOfSamplesForWavePerCycle];

                // Only the fundamental bin is filled: indices 2 and 3 when the harmonic at
                // _IndexOfFirstHarmonic is 1. The result is a pure sine at the fundamental.
                WaveformArray[this._HarmonicList[this._IndexOfFirstHarmonic] << 1] = (float)this._Real[this._IndexOfFirstHarmonic];
                WaveformArray[(this._HarmonicList[this._IndexOfFirstHarmonic] << 1) + 1] = -(float)this._Image[this._IndexOfFirstHarmonic];


                fixed (float* WaveformArrayPtr = WaveformArray)
                {
                    uFourierWrapper.IFFTReal(WaveformArrayPtr, WaveformArray.Length);
                }

                // For PQZIP compatibility sqrt 2 needs to be multipiled to waveform data. The factor of 2 for number of samples is not needed.
                float WaveformFactor = (float)(this._NominalDouble * Math.Sqrt(2) * (WaveformArray.Length / 2.0));




                // calculate max and min peaks in the evaluated waveform
                if (DoPeakFundamental)
                {
                    float Max = float.MinValue;
                    float Min = float.MaxValue;

                    unsafe
                    {
                        fixed (float* WaveformArrayPtrInverse = WaveformArray)
                        {
                            for (int i = 0; i < WaveformArray.Length; ++i)
                            {
                                *(WaveformArrayPtrInverse + i) *= WaveformFactor;

                                if (WaveformArrayPtrInverse[i] > Max)
                                {
                                    Max = WaveformArrayPtrInverse[i];

                                }
                                if (WaveformArrayPtrInverse[i] < Min)
                                {
                                    Min = WaveformArrayPtrInverse[i];
                                }
                            }
                        }
                    }

                    this._MaxPeakFundamental = Max;
                    this._MinPeakFundamental = Min;

                    this._IsPeakFundamentalValid = true;
                }
                else
                {

                    for (int i = 0; i < WaveformArray.Length; ++i)
                    {
                        WaveformArray[i] *= WaveformFactor;
                    }

                }

                // In peak-only use the reconstructed array is discarded and the stored fundamental
                // waveform is left as it was.
                if (DoWaveformFundamental)
                {
                    this._CurrentCycleWaveformFundamental = WaveformArray;
                    this._IsWaveformFundamentalValid = true;
                }
            }
        }

        /// <summary>
        /// Calculate TRMS
        /// </summary>
        public unsafe void ClaculateTrueRMS(bool DoRMS)
        {
            // Calculate passes true here only when _DoTrueRMS is set, so this early return is
            // taken only for direct callers that pass false.
            if (!DoRMS) return;

            // Waveform holder
            float[] WaveformArray;

            // Waveform not valid?
            if (!this._IsWaveTrueRMSValid)
            {
                // Allocate waveform array
                WaveformArray = new float[this._NumberOfSamplesForStatisticWavePerCycle];

                // Any harmonics?
                if (this._HarmonicList.Length != 0)
                {
                    int midpoint = this._NumberOfSamplesForStatisticWavePerCycle / 2;

                    // nZero harmonic?
                    if (this._IndexOfDC != -1)
                    {
                        WaveformArray[0] = (float)this._Real[this._IndexOfDC];
                        WaveformArray[1] = -(float)this._Image[this._IndexOfDC];
                    }

                    // Harmonics greatar than 1?
                    if (this._IndexOfFirstHarmonicGreaterThanDC != -1)
                    {
                        // Nyquist limit
                        if (midpoint > this._HarmonicList[this._HarmonicList.Length - 1])
                        {
                            for (int i = this._IndexOfFirstHarmonicGreaterThanDC; i < this._HarmonicList.Length; ++i)
                            {
                                if ((this._HarmonicList[i] << 1) < WaveformArray.Length)
                                {
                                    WaveformArray[this._HarmonicList[i] << 1] = (float)this._Real[i];
                                    WaveformArray[(this._HarmonicList[i] << 1) + 1] = -(float)this._Image[i];
                                }
                            }
                        }
                        else
                        {
                            int i = this._IndexOfFirstHarmonicGreaterThanDC;

                            do
                            {
                                if ((this._HarmonicList[i] << 1) >= WaveformArray.Length)
                                {
                                    i++;
                                    continue;
                                }

                                WaveformArray[this._HarmonicList[i] << 1] = (float)this._Real[i];
                                WaveformArray[(this._HarmonicList[i] << 1) + 1] = -(float)this._Image[i];
                                i++;
                            } while (i < this._HarmonicList.Length && this._HarmonicList[i] <= midpoint);
                        }
                    }

                    // Go from harmonis to sample space
                    fixed (float* WaveformArrayPtr = WaveformArray)
                    {
                        uFourierWrapper.IFFTReal(WaveformArrayPtr, WaveformArray.Length);
                    }

                    // For PQZIP compatibility sqrt 2 needs to be multipiled to waveform data. The factor of 2 for number of samples is not needed.
                    float WaveformFactor = (float)(this._NominalDouble * Math.Sqrt(2) * (WaveformArray.Length / 2.0));

                    // Mutiply waveform samples by nominal
                    for (int i = 0; i < WaveformArray.Length; ++i)
                    {
                        WaveformArray[i] *= WaveformFactor;
                    }
                }

                // Waveform to true RMS valid
                this._IsWaveTrueRMSValid = true;
            }
            else
            {
                // Reuse the same waveform sample space as allocated before
                WaveformArray = this._LastTrueRMSWaveformValues;
            }

            // Fill the true RMS accumulator if it is empty
            if (this._TrueSumRMS == 0.0)
            {
                this._TrueRMS = new float[1];

                // Summup
                for (int i = 0; i < WaveformArray.Length; ++i)
                {
                    this._TrueSumRMS += (double)WaveformArray[i] * (double)WaveformArray[i];
                }

                // RMS is the square root of the mean square. For example, samples 1, −1, 1, −1
                // give sqrt(4/4) = 1.
                this._TrueRMS[0] = (float)(this._TrueSumRMS / WaveformArray.Length);
                this._TrueRMS[0] = (float)Math.Sqrt(this._TrueRMS[0]);
            }
            else
            {
                // This is the sliding window: sample i of the previous cycle leaves and sample i
                // of the current cycle enters, giving one RMS value for each of the N window
                // positions. The previous and current arrays must have the same length, so the
                // statistic sample count must not change between cycles.
                this._TrueRMS = new float[WaveformArray.Length];

                // Cycle through all samples/parts in the TRMS window
                for (int i = 0; i < WaveformArray.Length; ++i)
                {
                    // Remove last trms values
                    this._TrueSumRMS -= (double)this._LastTrueRMSWaveformValues[i] * (double)this._LastTrueRMSWaveformValues[i];

                    // Add current TRMS values
                    this._TrueSumRMS += (double)WaveformArray[i] * (double)WaveformArray[i];

                    // Hold accumulated value
                    this._TrueRMS[i] = (float)(this._TrueSumRMS / WaveformArray.Length);
                    this._TrueRMS[i] = (float)Math.Sqrt(this._TrueRMS[i]);
                }
            }

            // Hold last waveform values for next cycle calculations
            this._LastTrueRMSWaveformValues = WaveformArray;
        }

        /// <summary>
        /// Calculates Crest factor
        /// </summary>
        public void CalculateCrestFactor()
        {
            if (!this._IsCresFactorValid)
            {
                // Make sure we have peaks computed
                if (!this._IsPeakValid)
                {
                    // This uses the peak-only path, which sizes its transform from the highest
                    // harmonic rather than from the waveform length.
                    this.CalculateWaveform(false, true);
                }
                // Make sure we have RMS calculated
                if (!this._IsRMSValid)
                {
                    // Only RMS is requested. Because K-factor is not requested, the RMS branch
                    // itself fills the harmonic sum.
                    this.CalculateRMSTHDKFactor(true, false, false);
                }

                if (this._RMS != 0.0)
                {
                    // Crest factor is the larger absolute peak over RMS. For example, peaks of
                    // +325 and −320 against an RMS of 230 give 325/230 ≈ 1.41.
                    this._CrestFactor = Math.Max(Math.Abs(this._MaxPeak), Math.Abs(this._MinPeak)) / this._RMS;
                }
                else
                {
                    // A zero RMS gives NaN rather than a division by zero.
                    this._CrestFactor = double.NaN;
                }

                // The crest factor is marked valid even when it is NaN, so it is not retried
                // within the same cycle.
                this._IsCresFactorValid = true;
            }
        }


        #endregion

        #region RMS, THD, KFactor, CrestFactor and their summups
        /// <summary>
        /// Gets computed RMS for the current cycle.
        /// </summary>
        public double RMS
        {
            get
            {
                return this._RMS;  // normalization
            }
        }

        /// <summary>
        /// Gets computed RMS for all harmonics for the current cycle.
        /// </summary>
        public double RMSHarmonics
        {
            get
            {
                return this._RMSHarmonics;  // normalization
            }
        }

        /// <summary>
        /// Gets computed RMS for a fundamental harmonic for the current cycle.
        /// </summary>
        public double RMSFundamental
        {
            get
            {
                return this._RMSFundamental;  // normalization
            }
        }

        /// <summary>
        /// Gets computed RMS for given single hamnorics for the current cycle.
        /// </summary>
        /// <param name="HarmonicNumber">Number of harmonic to retrive RMS for</param>
        /// <returns>Returns RMS for a given harmonic or 0 if given harmonic is not part of the cycle data.</returns>
        /// <remarks>
        /// List of harmonics to be evaluated should be created  by calling InitializeSummaryRMSSingleHarmonics function for each desired harmonic before calling Calculate function.
        /// </remarks>
        public double RMSSingleHarmonic(int HarmonicNumber)
        {
            for (int i = 0; i < this._HarmonicList.Length; i++)
            {
                if (HarmonicNumber == this._HarmonicList[i])
                {
                    // The RMS is taken from the current cycle's coefficients at the position of
                    // the harmonic in the list.
                    return Math.Sqrt((this._Real[i] * this._Real[i]) + (this._Image[i] * this._Image[i])) * this._NominalDouble;
                }
            }

            // Harmonics that are not in the list report 0.
            return 0;
        }

        /// <summary>
        /// Gets the computer harmonic absolute amplitude by Harmonic number
        /// </summary>
        /// <param name="Harmonic">Harmonic</param>
        /// <returns>Normalized amplitude of the harmonic, or 0 if the harmonic is not present.</returns>
        public double HarmonicAmplitude(int Harmonic)
        {
            double l_HarmonicAmplitude = 0.0;

            int HarmonicIndex;

            if (this._HarmonicsIndexTranslationTable.TryGetValue(Harmonic, out HarmonicIndex))
            {
                // Amplitude is the magnitude of the complex coefficient. For example, real 3 and
                // imaginary 4 give 5·_NominalDouble.
                l_HarmonicAmplitude = Math.Sqrt((this._Real[HarmonicIndex] * this._Real[HarmonicIndex]) + (this._Image[HarmonicIndex] * this._Image[HarmonicIndex]));

                l_HarmonicAmplitude *= this._NominalDouble;
            }

            return l_HarmonicAmplitude;
        }

        /// <summary>
        /// Gets the computed harmonic angle by Harmonic number.
        /// </summary>
        /// <param name="Harmonic">Harmonic</param>
        /// <returns>Angle of the harmonic in degrees, or 0 if the harmonic is not present.</returns>
        public double HarmonicAngle(int Harmonic)
        {
            double l_HarmonicAngle = 0.0;

            int HarmonicIndex;

            if (this._HarmonicsIndexTranslationTable.TryGetValue(Harmonic, out HarmonicIndex))
            {
                // Atan2 gives the full-range angle between −180 and +180 degrees. For
                // example, real −1 and imaginary 1 give 135 degrees.
                l_HarmonicAngle = 180.0 / Math.PI * Math.Atan2(this._Image[HarmonicIndex], this._Real[HarmonicIndex]);
            }

            return l_HarmonicAngle;
        }

        /// <summary>
        /// Gets computed Total Harmonic Distortion for the current cycle.
        /// </summary>
        public double THD
        {
            get
            {
                return this._THD;
            }
        }

        /// <summary>
        ///  Gets computed K-Factor for the current cycle.
        /// </summary>
        public double KFactor
        {
            get
            {
                return this._KFactor;
            }
        }

        /// <summary>
        /// Gets computed Crest Factor (CF) for current cycle.
        /// </summary>
        public double CrestFactor
        {
            get
            {
                return this._CrestFactor;
            }
        }
        /// <summary>
        /// Gets current cycle waveform.
        /// </summary>
        public float[] Waveform
        {
            get
            {
                return this._CurrentCycleWaveform;
            }
        }

        /// <summary>
        /// Gets last computed maximum waveform peak value
        /// </summary>
        public double MaxWaveformPeak
        {
            get
            {
                return this._MaxPeak;
            }
        }

        /// <summary>
        /// Gets last computed minimum waveform peak value
        /// </summary>
        public double MinWaveformPeak
        {
            get
            {
                return this._MinPeak;
            }
        }

        /// <summary>
        /// Returns currently computed fundamental value for Real component.
        /// Normilzed using NominalDouble and real is returned only issued once more Calculate functionis called.
        /// 
        /// User should call it from overloaded Summup() function.
        /// </summary>
        public virtual double FundamentalReal
        {
            get
            {
                // Both fundamental components report 0 when harmonic 1 is not in the list.
                if (this.IndexOfFirstHarmonic != -1)
                {
                    return this._Real[this.IndexOfFirstHarmonic] * this.NominalDouble;
                }

                return 0;

            }
        }

        /// <summary>
        /// Returns currently computed fundamental value for imaginaty component.
        /// Normilzed using NominalDouble and real is returned only issued once more Calculate functionis called.
        /// 
        /// User should call it from overloaded Summup() function.
        /// </summary>
        public virtual double FundamentalImage
        {
            get
            {
                if (this.IndexOfFirstHarmonic != -1)
                {
                    return this._Image[this.IndexOfFirstHarmonic] * this.NominalDouble;
                }

                return 0;
            }
        }

        #endregion

        #endregion

        #region Summaries
        /// <summary>
        /// Allocates summary that sums RMS cycle-by-cycle for entire duration of this signal
        /// </summary>
        /// <param name="Attribute">
        /// Attribute expanded for aggregation and output at the end of the summary term. 
        /// If RMS value atrribute if needed then this value should be specified to this call.
        /// </param>
        /// <param name="AvgType">
        /// Type of the aggregation used for this RMS value summation
        /// </param>
        public void InitializeSummaryRMS(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // Only the first call allocates the summary, sets the flag and registers the delegate.
            // Later calls only add an attribute, and the aggregation type of the first call is
            // kept.
            if (this._SummaryDataRMS == null)
            {
                this._SummaryDataRMS = new SummaryData(this.NumberOfCycles, AvgType);

                this._DoRMS = true;
                // Adding to the HashSet registers each summing method at most once per reset.
                delegate_SummUp _delegate = new delegate_SummUp(this.SummUpRMS);
                this._Delegetas.Add(_delegate);
            }

            this._SummaryDataRMS.AddAttribute(Attribute);
        }
        /// <summary>
        /// Sums up RMS value for the current cycle
        /// </summary>
        public void SummUpRMS(double CurrentCycleDuration)
        {
            this._SummaryDataRMS.SummUp(this._RMS, CurrentCycleDuration);
        }

        /// <summary>
        /// Allocates summary that sums RMS harmonic cycle-by-cycle for entire duration of this signal
        /// </summary>
        /// <param name="Attribute">
        /// Attribute expanded for aggregation and output at the end of the summary term. 
        /// If RMS value atrribute if needed then this value should be specified to this call.
        /// </param>
        /// <param name="AvgType">
        /// Type of the aggregation used for this RMS value summation
        /// </param>
        public void InitializeSummaryRMSHarmonic(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (this._SummaryDataRMSHarmonics == null)
            {
                this._SummaryDataRMSHarmonics = new SummaryData(this.NumberOfCycles, AvgType);

                this._DoRMS = true;
                delegate_SummUp _delegate = new delegate_SummUp(this.SummUpRMSHarmonic);
                this._Delegetas.Add(_delegate);
            }

            this._SummaryDataRMSHarmonics.AddAttribute(Attribute);
        }
        /// <summary>
        /// Sums up harmonics RMS value for the current cycle
        /// </summary>
        public void SummUpRMSHarmonic(double CurrentCycleDuration)
        {
            this._SummaryDataRMSHarmonics.SummUp(this._RMSHarmonics, CurrentCycleDuration);
        }

        /// <summary>
        /// Allocates summary that sums RMS fundamental harmonic cycle-by-cycle for entire duration of this signal
        /// </summary>
        /// <param name="Attribute">
        /// Attribute expanded for aggregation and output at the end of the summary term. 
        /// If RMS value atrribute if needed then this value should be specified to this call.
        /// </param>
        /// <param name="AvgType">
        /// Type of the aggregation used for this RMS value summation
        /// </param>
        public void InitializeSummaryRMSFundamental(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (this._SummaryDataRMSFundamental == null)
            {
                this._SummaryDataRMSFundamental = new SummaryData(this.NumberOfCycles, AvgType);

                this._DoRMS = true;
                delegate_SummUp _delegate = new delegate_SummUp(this.SummUpRMSFundamental);
                this._Delegetas.Add(_delegate);
            }

            this._SummaryDataRMSFundamental.AddAttribute(Attribute);
        }

        /// <summary>
        ///  Sums up fundamental RMS value for the current cycle
        /// </summary>
        public void SummUpRMSFundamental(double CurrentCycleDuration)
        {
            this._SummaryDataRMSFundamental.SummUp(this._RMSFundamental, CurrentCycleDuration);
        }


        /// <summary>
        /// Add specified single harmonic to list of harmonics to be summed up for each current cycle
        /// </summary>
        /// <param name="_SingleHarmonic">number of the harmonic for which to obtain summed up RMS values</param>
        /// <param name="Attribute">
        /// Attribute expanded for aggregation and output at the end of the summary term. 
        /// If RMS value atrribute if needed then this value should be specified to this call.
        /// </param>
        /// <param name="AvgType">
        /// Type of the aggregation used for this RMS value summation
        /// </param>
        public void InitializeSummaryRMSSingleHarmonics(int _SingleHarmonic, CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // Single-harmonic summaries register no delegate here. They are driven through
            // _DoHarmonicRMS by SummUpHarmonics.
            if (this._SummaryDataRMSSingleHarmonics == null)
            {
                this._DoHarmonicRMS = true;
                this._SummaryDataRMSSingleHarmonics = new Dictionary<int, SummaryData>();
            }

            // Harmonics already registered are ignored, so the aggregation type of the first
            // registration is kept.
            if (!this._SummaryDataRMSSingleHarmonics.ContainsKey(_SingleHarmonic))
            {
                SummaryData summary = new SummaryData(this.NumberOfCycles, AvgType);
                // Each per-harmonic summary is switched to AllZeros mode before it is stored.
                summary.Mode = SummaryData.SummaryMode.AllZeros;
                this._SummaryDataRMSSingleHarmonics.Add(_SingleHarmonic, summary);

            }
        }

        /// <summary>
        /// Add specified harmonic to list of precentage workbox calucltion summary
        /// </summary>
        /// <param name="_SingleHarmonic">number of the harmonic</param>
        /// <param name="Attribute">
        /// Attribute expanded for aggregation and output at the end of the summary term. 
        /// If RMS value atrribute if needed then this value should be specified to this call.
        /// </param>
        /// <param name="AvgType">
        /// Type of the aggregation used for this RMS value summation
        /// </param>
        public void InitializeSummaryHarmonicsPrecentage(int _SingleHarmonic, CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (this._SummaryDataHarmonicsPrecentage == null)
            {
                this._DoHarmonicPrecentageRMS = true;
                this._SummaryDataHarmonicsPrecentage = new Dictionary<int, SummaryData>();
            }

            // Harmonics already registered are ignored, so the aggregation type of the first
            // registration is kept.
            if (!this._SummaryDataHarmonicsPrecentage.ContainsKey(_SingleHarmonic))
            {
                SummaryData summary = new SummaryData(this.NumberOfCycles, AvgType);
                summary.Mode = SummaryData.SummaryMode.AllZeros;
                this._SummaryDataHarmonicsPrecentage.Add(_SingleHarmonic, summary);
            }

        }

        /// <summary>
        /// Allocates summary that sums RMS of all harmonics per harmonic number
        /// </summary>
        /// <param name="Attribute">
        /// Attribute expanded for aggregation and output at the end of the summary term. 
        /// If RMS value atrribute if needed then this value should be specified to this call.
        /// </param>
        /// <param name="AvgType">
        /// Type of the aggregation used for this RMS value summation
        /// </param>
        public void InitializeSummaryRMSAllHarmonics(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // Only the first call allocates the summary, so the aggregation type of the first call
            // is kept.
            if (this._SummaryDataRMSAllHarmonics == null)
            {
                this._DoHarmonicRMSAll = true;
                this._SummaryDataRMSAllHarmonics = new SummaryDataHarmonic(this.NumberOfCycles, AvgType);
            }
        }

        /// <summary>
        /// Allocates summary that sums precentage RMS of all harmonics per harmonic number
        /// </summary>
        public void InitializeSummaryRMSPrecentageAllHarmonics(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (this._SummaryDataRMSPrecentageAllHarmonics == null)
            {
                this._DoHarmonicPrecentageRMSAll = true;
                this._SummaryDataRMSPrecentageAllHarmonics = new SummaryDataHarmonic(this.NumberOfCycles, AvgType);
            }
        }

        /// <summary>
        /// Allocates summary that sums THD cycle-by-cycle for entire duration of this signal
        /// </summary>
        /// <param name="Attribute">
        /// Attribute expanded for aggregation and output at the end of the summary term. 
        /// If RMS value atrribute if needed then this value should be specified to this call.
        /// </param>
        /// <param name="AvgType">
        /// Type of the aggregation used for this RMS value summation
        /// </param>
        public void InitializeSummaryTHD(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (this._SummaryDataTHD == null)
            {
                this._SummaryDataTHD = new SummaryData(this.NumberOfCycles, AvgType);

                this._DoTHD = true;
                delegate_SummUp _delegate = new delegate_SummUp(this.SummUpTHD);
                this._Delegetas.Add(_delegate);
            }

            this._SummaryDataTHD.AddAttribute(Attribute);
        }
        /// <summary>
        /// Sums up THD value for the current cycle
        /// </summary>
        public void SummUpTHD(double CurrentCycleDuration)
        {
            this._SummaryDataTHD.SummUp(this._THD, CurrentCycleDuration);
        }

        /// <summary>
        /// Allocates summary that sums K-Factor factor cycle-by-cycle for entire duration of this signal
        /// </summary>
        /// <param name="Attribute">
        /// Attribute expanded for aggregation and output at the end of the summary term. 
        /// If RMS value atrribute if needed then this value should be specified to this call.
        /// </param>
        /// <param name="AvgType">
        /// Type of the aggregation used for this RMS value summation
        /// </param>
        public void InitializeSummaryKFactor(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (this._SummaryDataKFactor == null)
            {
                this._SummaryDataKFactor = new SummaryData(this.NumberOfCycles, AvgType);

                this._DoKFactor = true;
                delegate_SummUp _delegate = new delegate_SummUp(this.SummUpKFactor);
                this._Delegetas.Add(_delegate);
            }

            this._SummaryDataKFactor.AddAttribute(Attribute);
        }
        /// <summary>
        /// Sums up K-Factor value for the current cycle
        /// </summary>
        public void SummUpKFactor(double CurrentCycleDuration)
        {
            this._SummaryDataKFactor.SummUp(this._KFactor, CurrentCycleDuration);
        }

        /// <summary>
        /// Allocates summary that sums Crest factor cycle-by-cycle for entire duration of this signal
        /// </summary>
        /// <param name="Attribute">
        /// Attribute expanded for aggregation and output at the end of the summary term. 
        /// If RMS value atrribute if needed then this value should be specified to this call.
        /// </param>
        /// <param name="AvgType">
        /// Type of the aggregation used for this RMS value summation
        /// </param>
        public void InitializeSummaryCrestFactor(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (this._SummaryDataCrestFactor == null)
            {
                this._SummaryDataCrestFactor = new SummaryData(this.NumberOfCycles, AvgType);

                this._DoCrestFactor = true;
                delegate_SummUp _delegate = new delegate_SummUp(this.SummUpCrestFactor);
                this._Delegetas.Add(_delegate);
            }

            this._SummaryDataCrestFactor.AddAttribute(Attribute);
        }
        /// <summary>
        /// Sums up Crest Factor value for the current cycle
        /// </summary>
        public void SummUpCrestFactor(double CurrentCycleDuration)
        {
            this._SummaryDataCrestFactor.SummUp(this._CrestFactor, CurrentCycleDuration);
        }

        /// <summary>
        /// Allocates summary that sums peak information cycle-by-cycle for entire duration of this signal
        /// </summary>
        /// <param name="Attribute">
        /// Attribute expanded for aggregation and output at the end of the summary term. 
        /// If RMS value atrribute if needed then this value should be specified to this call.
        /// </param>
        /// <param name="AvgType">
        /// Type of the aggregation used for this RMS value summation
        /// </param>
        public void InitializeSummaryPeak(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (this._SummaryDataPeak == null)
            {
                // Peak summaries are built from the cycle count only, so AvgType does not affect
                // them.
                this._SummaryDataPeak = new SummaryDataPeak(this.NumberOfCycles);

                this._DoPeak = true;
                delegate_SummUp _delegate = new delegate_SummUp(this.SummUpPeak);
                this._Delegetas.Add(_delegate);
            }

            this._SummaryDataPeak.AddAttribute(Attribute);
        }

        /// <summary>
        /// Sums up Pead information for the current cycle
        /// </summary>
        /// <param name="CurrentCycleDuration">Duration of the current cycle</param>
        public void SummUpPeak(double CurrentCycleDuration)
        {
            // The minimum peak is passed before the maximum.
            this._SummaryDataPeak.SummUp(this._MinPeak, this._MaxPeak);
        }

        /// <summary>
        /// Allocates summary that sums peak information (fundamental) cycle-by-cycle for entire duration of this signal
        /// </summary>
        /// <param name="Attribute">
        /// Attribute expanded for aggregation and output at the end of the summary term. 
        /// If RMS value atrribute if needed then this value should be specified to this call.
        /// </param>
        /// <param name="AvgType">
        /// Type of the aggregation used for this RMS value summation
        /// </param>
        public void InitializeSummaryPeakFundamental(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (this._SummaryDataPeakFundamental == null)
            {
                this._SummaryDataPeakFundamental = new SummaryDataPeak(this.NumberOfCycles);

                this._DoPeakFundamental = true;
                delegate_SummUp _delegate = new delegate_SummUp(this.SummUpPeakFundamental);
                this._Delegetas.Add(_delegate);
            }

            this._SummaryDataPeakFundamental.AddAttribute(Attribute);
        }

        /// <summary>
        /// Sums up Pead information for the current cycle
        /// </summary>
        /// <param name="CurrentCycleDuration">Duration of the current cycle</param>
        public void SummUpPeakFundamental(double CurrentCycleDuration)
        {
            this._SummaryDataPeakFundamental.SummUp(this._MinPeakFundamental, this._MaxPeakFundamental);
        }


        /// <summary>
        /// Allocates summary that sums waveform information cycle-by-cycle for entire duration of this signal
        /// </summary>
        public void InitializeSummaryWaveform()
        {
            if (this._SummaryDataWaveform == null)
            {
                this._SummaryDataWaveform = new SummaryDataWaveform();

                this._DoWaveform = true;
                delegate_SummUp _delegate = new delegate_SummUp(this.SummUpWaveform);
                this._Delegetas.Add(_delegate);
            }
        }

        /// <summary>
        /// Sums up waveform values
        /// </summary>
        public void SummUpWaveform(double CurrentCycleDuration)
        {
            this._SummaryDataWaveform.AddWaveform(this._CurrentCycleWaveform);
        }

        /// <summary>
        /// Allocates summary that sums waveform information of fundamental harmonic cycle-by-cycle for entire duration of this signal
        /// </summary>
        public void InitializeSummaryWaveformFundamental()
        {
            if (this._SummaryDataWaveformFundamental == null)
            {
                this._SummaryDataWaveformFundamental = new SummaryDataWaveform();

                this._DoWaveformFundamental = true;
                delegate_SummUp _delegate = new delegate_SummUp(this.SummUpWaveformFundamental);
                this._Delegetas.Add(_delegate);
            }
        }

        /// <summary>
        /// Sums up waveform of Fundamental Harmonic Values
        /// </summary>
        public void SummUpWaveformFundamental(double CurrentCycleDuration)
        {
            this._SummaryDataWaveformFundamental.AddWaveform(this._CurrentCycleWaveformFundamental);
        }

        /// <summary>
        /// Allocates summary that sums true RMS cycle-by-cycle for entire duration of this signal
        /// </summary>
        public void InitializeSummaryTrueRMS()
        {
            if (this._SummaryDataTrueRMS == null)
            {
                this._SummaryDataTrueRMS = new SummaryDataWaveform();

                this._DoTrueRMS = true;
                delegate_SummUp _delegate = new delegate_SummUp(this.SummUpTrueRMS);
                this._Delegetas.Add(_delegate);
            }
        }

        /// <summary>
        /// Sums up True RMS values
        /// </summary>
        public void SummUpTrueRMS(double CurrentCycleDuration)
        {
            this._SummaryDataTrueRMS.AddWaveform(this._TrueRMS);
        }

        /// <summary>
        /// Allocates RMS statistical summary for this signal's cycles
        /// </summary>
        public void InitializeSummaryRMSStatistics(StatisticDataStep Step)
        {
            // The statistics object is created once, but the flags and the start and end times are
            // written on every call. The latest signal times therefore win.
            if (this._RMSStatistics == null)
            {
                this._RMSStatistics = new SummaryDataStatistics(Step);
            }

            this._DoRMSStatistics = true;
            this._SummUpRMSStatistics = true;

            this._RMSStatistics.StartTime = this._SignalStartTime;
            this._RMSStatistics.EndTime = this._SignalEndTime;

        }

        /// <summary>
        /// Calculates statistics RMS value for the current cycle
        /// </summary>
        /// <param name="CurrentCycleDuration">Duration of the current cycle</param>
        private void SummUpRMSStatistics(double CurrentCycleDuration)
        {
            double LocalRMS = this._RMS;

            // The cycle duration is passed along with each value, so a cycle's contribution is
            // weighted by its length.
            this._RMSStatistics.AddValue(LocalRMS, CurrentCycleDuration);
        }

        /// <summary>
        /// Allocates THD statistical summary for this signal's cycles
        /// </summary>
        /// <param name="Step">Statistical aggregation data step type (signal type)</param>
        public void InitializeSummaryTHDStatistics(StatisticDataStep Step)
        {
            if (this._THDStatistics == null)
            {
                this._THDStatistics = new SummaryDataStatistics(Step);
            }

            this._DoTHDStatistics = true;
            this._SummUpTHDStatistics = true;

            this._THDStatistics.StartTime = this._SignalStartTime;
            this._THDStatistics.EndTime = this._SignalEndTime;

        }

        /// <summary>
        /// Calculates statistics THD value for the current cycle
        /// </summary>
        private void SummUpTHDStatistics(double CurrentCycleDuration)
        {
            double LocalTHD = this._THD;
            double DividerValue = CurrentCycleDuration;

            this._THDStatistics.AddValue(LocalTHD, DividerValue);
        }



        #region statistical summary propertyes
        /// <summary>
        /// Gets summary data for RMS for entire duration of this signal
        /// </summary>
        public SummaryData SummaryRMS
        {
            get
            {
                return this._SummaryDataRMS;
            }
        }

        /// <summary>
        /// Gets summary data for RMS harmonic for entire duration of this signal
        /// </summary>
        public SummaryData SummaryRMSHarmonic
        {
            get
            {
                return this._SummaryDataRMSHarmonics;
            }
        }

        /// <summary>
        /// Gets summary data for RMS fundamental harmonic for entire duration of this signal
        /// </summary>
        public SummaryData SummaryRMSFundamental
        {
            get
            {
                return this._SummaryDataRMSFundamental;
            }
        }

        /// <summary>
        /// If harmonic with spedified HarmonicNumber exists then summary data for that RMS is returned for entire duration of this signal.
        /// </summary>
        /// <param name="HarmonicNumber">Number of the harmonic</param>
        /// <returns>Summary data of the harmonic</returns>
        /// <exception cref="System.Exception">Is thrown if given harmonic is not part of the signal</exception>
        public SummaryData SummaryRMSSingleHarmonics(int HarmonicNumber)
        {
            // An unregistered harmonic number throws instead of returning null.
            if (!this._SummaryDataRMSSingleHarmonics.ContainsKey(HarmonicNumber))
            {
                throw new Exception("Harmonic Number was not found");
            }

            return this._SummaryDataRMSSingleHarmonics[HarmonicNumber];

        }

        /// <summary>
        /// If harmonic with spedified HarmonicNumber exists then its precentage summary data is returned.
        /// </summary>
        /// <param name="HarmonicNumber">Number of the harmonic</param>
        /// <returns>Precentage summary data of the harmonic</returns>
        /// <exception cref="System.Exception">Is thrown if given harmonic is not part of the signal</exception>
        public SummaryData SummaryHarmonicsPrecentage(int HarmonicNumber)
        {
            if (!this._SummaryDataHarmonicsPrecentage.ContainsKey(HarmonicNumber))
            {
                throw new Exception("Harmonic Number was not found");
            }

            return this._SummaryDataHarmonicsPrecentage[HarmonicNumber];

        }

        /// <summary>
        /// Gets summary data for THD for entire duration of this signal
        /// </summary>
        public SummaryData SummaryTHD
        {
            get
            {
                return this._SummaryDataTHD;
            }
        }

        /// <summary>
        /// Gets summary data for K Factor for entire duration of this signal
        /// </summary>
        public SummaryData SummaryKFactor
        {
            get
            {
                return this._SummaryDataKFactor;
            }
        }

        /// <summary>
        /// Gets summary data for Crest Factor for entire duration of this signal
        /// </summary>
        public SummaryData SummaryCrestFactor
        {
            get
            {
                return this._SummaryDataCrestFactor;
            }
        }

        /// <summary>
        /// Gets summary data for peaks for entire duration of this signal
        /// </summary>
        public SummaryDataPeak SummaryPeak
        {
            get
            {
                return this._SummaryDataPeak;
            }
        }

        /// <summary>
        /// Gets summary data for peaks for entire duration of this signal for fundamental harmonic
        /// </summary>
        public SummaryDataPeak SummaryPeakFundamental
        {
            get
            {
                return this._SummaryDataPeakFundamental;
            }
        }

        /// <summary>
        /// Gets summary data for waveform for entire duration of this signal
        /// </summary>
        public SummaryDataWaveform SummaryWaveform
        {
            get
            {
                return this._SummaryDataWaveform;
            }
        }

        /// <summary>
        /// Gets summary data for waveform for entire duration of this signal for fundamental harmonic
        /// </summary>
        public SummaryDataWaveform SummaryWaveformFundamental
        {
            get
            {
                return this._SummaryDataWaveformFundamental;
            }
        }

        /// <summary>
        /// Gets summary data for waveform for entire duration of this signal for True RMS
        /// </summary>
        public SummaryDataWaveform SummaryTrueRMS
        {
            get
            {
                return this._SummaryDataTrueRMS;
            }
        }

        /// <summary>
        /// Gets summary for RMS Value for all harmonics for entire duration of this signal
        /// </summary>
        public SummaryDataHarmonic SummaryRMSAllHarmonics
        {
            get
            {
                return this._SummaryDataRMSAllHarmonics;
            }
        }

        /// <summary>
        /// Gets summary for precentage RMS Value for all harmonics for entire duration of this signal
        /// </summary>
        public SummaryDataHarmonic SummaryRMSPrecentageAllHarmonics
        {
            get
            {
                return this._SummaryDataRMSPrecentageAllHarmonics;
            }
        }

        /// <summary>
        /// Gets RMS statistics for this signal
        /// </summary>
        public SummaryDataStatistics SummaryRMSStatistics
        {
            get { return this._RMSStatistics; }
        }

        /// <summary>
        /// Gets THD statistics for this signal
        /// </summary>
        public SummaryDataStatistics SummaryTHDStatistics
        {
            get { return this._THDStatistics; }
        }

        #endregion
        #endregion

        #region Initialization, Reset, Initialize
        /// <summary>
        /// reset all flags related to computation of values for currrent signal data
        /// </summary>
        protected void InvalidateComputedParameters()
        {
            // The cached per-cycle results stay valid until these flags are cleared. Until then,
            // Calculate returns the previous cycle's values.
            this._IsRMSValid = false;
            this._IsKFactorValid = false;
            this._IsTHDValid = false;
            this._IsWaveformValid = false;
            this._IsWaveformFundamentalValid = false;
            this._IsPeakValid = false;
            this._IsPeakFundamentalValid = false;
            this._IsCresFactorValid = false;
            this._IsWaveTrueRMSValid = false;
        }

        /// <summary>
        /// Initializes all flags for wchich evaluation is to be done for this signal for all cycles.
        /// </summary>
        protected void InitializeNeeded()
        {
            this._DoRMS = false;
            this._DoTHD = false;
            this._DoKFactor = false;
            this._DoCrestFactor = false;
            this._DoPeak = false;
            this._DoPeakFundamental = false;
            this._DoWaveform = false;
            this._DoWaveformFundamental = false;
            this._DoTrueRMS = false;
            this._DoRMSStatistics = false;
            this._DoTHDStatistics = false;
            this._DoHarmonicRMS = false;
            this._DoHarmonicPrecentageRMS = false;
            this._DoHarmonicRMSAll = false;
            this._DoHarmonicPrecentageRMSAll = false;

            // Replacing the set drops every registered summing delegate, so summaries must be
            // initialised again afterwards.
            this._Delegetas = new HashSet<delegate_SummUp>();
        }

        /// <summary>
        /// Initializes parameters
        /// </summary>
        protected void InitializeParameters()
        {
            this._CurrentCycleWaveform = null;
            this._CurrentCycleWaveformFundamental = null;

            this._RMS = 0;
            this._RMSHarmonics = 0;
            this._RMSFundamental = 0;
            this._RMSSingleHarmonics = null;
            this._THD = 0;
            this._KFactor = 0;
            this._CrestFactor = 0;
            this._MaxPeak = 0;
            this._MinPeak = 0;
            this._TrueRMS = null;
            this._TrueSumRMS = 0;
            this._LastTrueRMSWaveformValues = null;
        }

        /// <summary>
        /// Initializes summaries
        /// </summary>
        protected void InitializeSummaries()
        {
            this._SummaryDataRMS = null;
            this._SummaryDataRMSHarmonics = null;
            this._SummaryDataRMSFundamental = null;

            this._SummaryDataTHD = null;
            this._SummaryDataKFactor = null;
            this._SummaryDataCrestFactor = null;
            this._SummaryDataPeak = null;
            this._SummaryDataPeakFundamental = null;
            this._SummaryDataWaveform = null;
            this._SummaryDataWaveformFundamental = null;
            this._SummaryDataTrueRMS = null;
            this._RMSSingleHarmonicNumberList = null;
            this._SummaryDataRMSSingleHarmonics = null;
            this._RMSPrecentageSingleHarmonicNumberList = null;
            this._SummaryDataHarmonicsPrecentage = null;
            this._SummaryDataRMSAllHarmonics = null;
            this._SummaryDataRMSPrecentageAllHarmonics = null;
            this._SummUpRMSStatistics = false;
            this._SummUpTHDStatistics = false;
        }

        /// <summary>
        /// Initializes raw signal data
        /// </summary>
        protected void InitializeRawData()
        {
            // -1 is the "not present" marker tested throughout the calculations.
            this._IndexOfDC = -1;
            this._IndexOfFirstHarmonic = -1;
            this._IndexOfFirstHarmonicGreaterThanOne = -1;
            this._IndexOfFirstHarmonicGreaterThanDC = -1;

            this._HarmonicList = null;
            this._Counter = null;
            this._Index = null;
            this._Real = null;
            this._Image = null;
        }

        /// <summary>
        /// Initializes all internal memebers to 0 or null value
        /// </summary>
        protected void InitializeInternalMembers()
        {
            // After Reset, the sample counts and nominal factors are zero, so waveforms have zero
            // length and every scaled result is 0 until InitializeData runs.
            this._NumberOfSamplesForWavePerCycle = 0;
            this._NumberOfSamplesForStatisticWavePerCycle = 0;
            this._CurrentMinimumNominalPercentage = 0;
            this._NominalDouble = 0;
            this._NominalFloat = 0;
        }

        /// <summary>
        /// Resets entire cycle by cycle calculator.
        /// </summary>
        public virtual void Reset()
        {
            // Reset clears the validity flags, requested outputs, per-cycle results, summaries,
            // harmonic data and sizes, in that order.
            this.InvalidateComputedParameters();
            this.InitializeNeeded();
            this.InitializeParameters();
            this.InitializeSummaries();
            this.InitializeRawData();
            this.InitializeInternalMembers();

            this._IsInitialized = true;
        }

        /// <summary>
        /// Initializes this class before summary process
        /// </summary>
        /// <param name="FrequneycNominal">Nominal frequency of the signals to be processed</param>
        /// <param name="SignalStartTime">
        /// DateTime of the first sameple of the first cycle.
        /// </param>
        /// <param name="SignalEndTime">
        /// DateTime of the last sample of the last cycle
        /// </param>
        public void InitializeData(BaseFrequency FrequneycNominal, long SignalStartTime, long SignalEndTime)
        {
            // These are the same defaults as the constructor. The summaries and the harmonic data
            // are left untouched here.
            this._NumberOfSamplesForWavePerCycle = DEFULT_NUMBER_OF_SAMPLES_FOR_WAVE;
            this._NominalDouble = 1.0;
            this._NominalFloat = 1.0F;

            // setup signal interval time
            this._SignalStartTime = SignalStartTime;
            this._SignalEndTime = SignalEndTime;

            this.InvalidateComputedParameters();
            this.InitializeNeeded();

            //reinitialize delegate templates
            this._Delegetas = new HashSet<delegate_SummUp>();
            this._IsInitialized = false;
        }
        /// <summary>
        /// Initializes this class before summary process
        /// </summary>
        /// <param name="HarmonicList">List of harmonics to be analyzed</param>
        /// <param name="FrequneycNominal">Nominal frequency of the signals to be processed</param>
        /// <param name="SignalStartTime">
        /// DateTime of the first sameple of the first cycle.
        /// </param>
        /// <param name="SignalEndTime">
        /// DateTime of the last sample of the last cycle
        /// </param>        
        public void InitializeData(int[] HarmonicList, BaseFrequency FrequneycNominal, long SignalStartTime, long SignalEndTime)
        {
            if (HarmonicList == null)
            {
                throw new ArgumentNullException("HarmonicList must contain some values");
            }

            // The null check comes before any state is touched, so a null list leaves the object
            // as it was.
            this.InitializeData(FrequneycNominal, SignalStartTime, SignalEndTime);

            this.SetActiveHarmonic(HarmonicList);
        }

        /// <summary>
        /// Checkes if current instance of this class was already initialized by calling one of Initialize methods
        /// </summary>
        public bool IsInitialized
        {
            get
            {
                return this._IsInitialized;
            }
        }

        /// <summary>
        /// sets active harmonics
        /// </summary>
        /// <param name="ActiveHarmonicList">new aray of harmonics</param>
        private void SetActiveHarmonic(int[] ActiveHarmonicList)
        {
            // The caller's array is stored by reference, and HarmonicList returns that same array.
            this._HarmonicList = ActiveHarmonicList;
            this._Counter = new int[this._HarmonicList.Length];
            for (int i = 0; i < this._Counter.Length; i++)
            {
                // Every harmonic starts with a multiplicity of 1.
                this._Counter[i] = 1;
            }

            this._Index = new int[this._HarmonicList.Length];
            this._Real = new double[this._HarmonicList.Length];
            this._Image = new double[this._HarmonicList.Length];

            this._HighestActiveHarmonic = 0;

            // HarmonicList here is the property, which returns the array just stored.
            this._HarmonicsIndexTranslationTable = new Dictionary<int, int>(HarmonicList.Length);

            for (int i = 0; i < HarmonicList.Length; ++i)
            {
                // Dictionary.Add throws ArgumentException on a repeated harmonic number, so each
                // harmonic must appear only once.
                this._HarmonicsIndexTranslationTable.Add(HarmonicList[i], i);

                this._HighestActiveHarmonic = Math.Max(this._HighestActiveHarmonic, HarmonicList[i]);
            }

            // TryGetValue sets the out value to 0 on a miss, so -1 has to be written back.
            if (!this._HarmonicsIndexTranslationTable.TryGetValue(0, out this._IndexOfDC))
            {
                this._IndexOfDC = -1;
            }

            if (!this._HarmonicsIndexTranslationTable.TryGetValue(1, out this._IndexOfFirstHarmonic))
            {
                this._IndexOfFirstHarmonic = -1;
            }

            this._IndexOfFirstHarmonicGreaterThanOne = -1;
            // This is the entry right after harmonic 1. For example, [0, 1, 3, 5] gives index 2.
            // It stays -1 when 1 is absent or is the last entry.
            for (int i = 0; i < HarmonicList.Length; i++)
            {
                if (HarmonicList[i] == 1 && HarmonicList.Length > (i + 1))
                {
                    this._IndexOfFirstHarmonicGreaterThanOne = i + 1;
                }
            }

            // DC is expected only as the first entry. [0, 1, 3] gives 1, and [1, 3] gives 0.
            this._IndexOfFirstHarmonicGreaterThanDC = -1;
            if (HarmonicList.Length > 0)
            {
                if (HarmonicList[0] == 0)
                {
                    if (HarmonicList.Length > 1)
                    {
                        this._IndexOfFirstHarmonicGreaterThanDC = 1;
                    }
                }
                else
                {
                    this._IndexOfFirstHarmonicGreaterThanDC = 0;
                }
            }
        }

        #endregion

        #region Properties

        #region Statistics

        /// <summary>
        /// Sets the number of per-cycle wave points in the reconstructed waveforms, bounded to the allowed range.
        /// </summary>
        public int NumberOfSamplesForWavePerCycle
        {
            set
            {
                // The value is clamped to the range 64 to 16384. For example, 10 becomes 64 and
                // 20000 becomes 16384.
                if (value < MINIMUM_NUMBER_OF_SAMPLES_FOR_WAVE)
                {
                    this._NumberOfSamplesForWavePerCycle = MINIMUM_NUMBER_OF_SAMPLES_FOR_WAVE;
                }
                else if (value > MAXIMUM_NUMBER_OF_SAMPLES_FOR_WAVE)
                {
                    this._NumberOfSamplesForWavePerCycle = MAXIMUM_NUMBER_OF_SAMPLES_FOR_WAVE;
                }
                else
                {
                    this._NumberOfSamplesForWavePerCycle = value;
                }
            }
        }
        /// <summary>
        /// Sets the number of per-cycle wave points used for statistical calculations.
        /// </summary>
        public int NumberOfSamplesForStatisticWavePerCycle
        {
            set
            {
                // Unlike the waveform size, this value is stored unclamped, and it sizes the true
                // RMS window.
                this._NumberOfSamplesForStatisticWavePerCycle = value;
            }
        }

        #endregion

        #endregion

        #region Delegate Template Functions

        /// <summary>
        /// Delegate for Summups
        /// </summary>
        /// <param name="Duration">Duration of the current cycle</param>
        private delegate void delegate_SummUp(double Duration);

        #endregion

    }
}
