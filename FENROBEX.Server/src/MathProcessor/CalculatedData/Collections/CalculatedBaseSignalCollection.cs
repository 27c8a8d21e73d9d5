/*
 * Holds, for one signal, references to many calculated-result objects: frequency, RMS, THD,
 * k-factor, crest factor, peak, waveform, power, energy, impedance, admittance, resistance,
 * sequence, flicker, harmonic and inter-harmonic results. Each is exposed through a read-only
 * property, or, for per-harmonic results, through a lookup method keyed by harmonic number that
 * indexes a dictionary. Most results exist in paired forms held in separate fields: whole-cycle
 * and half-cycle, single-phase and Triple, total, fundamental and harmonics, plain and Source.
 * Calculation fields are private, while the harmonic dictionaries, their aggregates and the
 * frequency-by-phase object are protected, so derived types can reach them.
 */
using System.Collections.Generic;
using TelroLor;

namespace FENROBEX.Server.MathProcessor.CalculatedData.Collections
{
    /// <summary>
    /// The basic base collection of the signals.
    /// Adding a new parameter need to do one of 2 things to initiate:
    /// 1. add: calculatedDataSignalCollection.<Your CalculatedDataParameter> = new CalculatedData/CalculatedDataMultiple part(...)
    /// 2. OR - use the factory method: 
    ///  a. either use Factory.AddCalculatedBaseDataInCollection() for CalculatedData or
    ///  b. either use Factory.AddCalculatedDataMultipleInCollection() for CalculatedDataMultiple
    ///  c. add the method to the next classes
    ///     signalsCalculationCollection.cs
    ///     signalsCollection.cs
    ///     Factory.cs
    /// </summary>                                    
    public partial class CalculatedBaseSignalCollection  
    {
        #region parameters

        // General peak calc data
        private double[] _dataForFlicker;

        #endregion

        #region private methods

        /// <summary>
        /// Private int with no initializer, so it starts at 0. The constructor does not set it.
        /// </summary>
        private int startIndex;



        #region General Calculations

        /// <summary>
        /// Lists of callbacks of the delegate types delegate_SummUpParameters and
        /// delegate_UpdateNumOfCycles. They are private and have no getter, so only members of this
        /// class can add to them or invoke them.
        /// </summary>
        private List<delegate_SummUpParameters> _summUpParameterList;
        private List<delegate_UpdateNumOfCycles> _updateNumOfCyclesList;

        /// <summary>
        /// Calculated data.
        /// </summary>
        private BaseCalculatedData _frequencyCalculation;

        #endregion

        #region Amplitude Calculations

        /// <summary>
        /// Calculated Calculated data.
        /// </summary>
        private BaseCalculatedData _RMSCalculation;

        /// <summary>
        /// Calculated All Non Fundamental Calculated data.
        /// </summary>
        private BaseCalculatedData _RMSNonFundamentalCalculation;

        /// <summary>
        /// Calculated Fundamental Calculated data.
        /// </summary>
        private BaseCalculatedData _RMSFundamentalCalculation;

        /// <summary>
        /// Calculation for RMS per half cycle
        /// </summary>
        private BaseCalculatedData _halfCycleRMSCalculation;

        /// <summary>
        /// Calculated All Non Fundamental Calculated data.
        /// </summary>
        private BaseCalculatedData _halfCycleRMSNonFundamentalCalculation;

        /// <summary>
        /// Calculated Fundamental Calculated data.
        /// </summary>
        private BaseCalculatedData _halfCycleRMSFundamentalCalculation;

        /// <summary>
        /// Typed as CalculatedDataRMSRW rather than BaseCalculatedData. The RMSRWCalculation
        /// property keeps that type, so callers reach its specific members without a conversion.
        /// </summary>
        private CalculatedDataRMSRW _halfCycleRMSRWCalculation;

        #endregion

        #region End Calculations

        /// <summary>
        /// Whole-cycle THD results. Each has a separately held half-cycle counterpart below, except
        /// _THDICalculation, which has none. A whole-cycle and a half-cycle result are therefore
        /// distinct objects, and changing one never alters the other.
        /// </summary>
        private BaseCalculatedData _THDCalculation;
        private BaseCalculatedData _THDOddCalculation;
        private BaseCalculatedData _THDEvenCalculation;
        private BaseCalculatedData _THDICalculation;
        private BaseCalculatedData _halfCycleTHDCalculation;
        private BaseCalculatedData _halfCycleTHDOddCalculation;
        private BaseCalculatedData _halfCycleTHDEvenCalculation;

        /// <summary>
        /// Whole-cycle and half-cycle k-factor are held separately, as are the two crest factor
        /// results that follow.
        /// </summary>
        private BaseCalculatedData _kFactorCalculation;
        private BaseCalculatedData _halfCycleKFactorCalculation;

        private BaseCalculatedData _crestFactorCalculation;
        private BaseCalculatedData _halfCycleCrestFactorCalculation;

        #endregion

        #region Angle Calculations

        /// <summary>
        /// Both phasor results use CalculatedDataAngle, the same type used below for the impedance
        /// and admittance angle-and-amplitude results.
        /// </summary>
        private CalculatedDataAngle _phasorCalculation;
        private CalculatedDataAngle _halfCyclePhasorCalculation;

        #endregion

        #region Deviation Calculations

        /// <summary>
        /// Under and over deviation are held as two independent results, each with its own getter.
        /// </summary>
        private BaseCalculatedData _underDeviationCalculation;
        private BaseCalculatedData _overDeviationCalculation;

        /// <summary>
        /// Declared in the deviation group, but exposed by the TimeCalc property in the IEC block
        /// of properties.
        /// </summary>
        private BaseCalculatedData _timeCalculation;

        #endregion

        #region Wave Calculations

        /// <summary>
        /// Peak and waveform results each come in three variants held by separate objects: total,
        /// fundamental only and harmonics only.
        /// </summary>
        private CalculatedDataPeak _peakCalculation;
        private CalculatedDataPeak _peakFundamentalCalculation;
        private CalculatedDataPeak _peakHarmonicsCalculation;
        private CalculatedDataWaveform _waveformCalculation;
        private CalculatedDataWaveform _waveformFundamentalCalculation;
        private CalculatedDataWaveform _waveformHarmonicsCalculation;
        /// <summary>
        /// Half-cycle and whole-cycle waveform cycle statistics share the
        /// CalculatedDataAggregationWaveCycStat type, and both getters keep that type.
        /// </summary>
        private CalculatedDataAggregationWaveCycStat _halfCycleWaveformCycleStatisticsCalculation;
        private CalculatedDataAggregationWaveCycStat _waveformCycleStatisticsCalculation;
        /// <summary>
        /// Peak vector uses only the base type, unlike the other peak fields above it.
        /// </summary>
        private BaseCalculatedData _peakVectorCalculation;

        #endregion

        #region Power Calculations

        /// <summary>
        /// Single-phase power results. The power factor fields are typed CalculatedDataPowerFactor,
        /// but their getters return them as BaseCalculatedData, so through a getter a caller sees
        /// only the base type's members.
        /// </summary>
        private BaseCalculatedData _activePowerCalculation;
        private BaseCalculatedData _reactivePowerCalculation;
        private BaseCalculatedData _apparentPowerCalculation;
        private CalculatedDataPowerFactor _powerFactorCalculation;
        /// <summary>
        /// Every power factor in this block is paired with a Source variant held in its own field
        /// and returned by its own getter.
        /// </summary>
        private CalculatedDataPowerFactor _powerFactorCalculationSource;

        private CalculatedDataPowerFactor _powerFactorTrueCalculation;
        private CalculatedDataPowerFactor _powerFactorTrueCalculationSource;

        private BaseCalculatedData _activePowerHarmonicsCalculation;
        private BaseCalculatedData _reactivePowerHarmonicsCalculation;
        private BaseCalculatedData _apparentPowerHarmonicsCalculation;
        private CalculatedDataPowerFactor _powerFactorHarmonicsCalculation;
        private CalculatedDataPowerFactor _powerFactorHarmonicsSourceCalculation;

        private BaseCalculatedData _activePowerFundamentalCalculation;
        private BaseCalculatedData _reactivePowerFundamentalCalculation;
        private BaseCalculatedData _apparentPowerFundamentalCalculation;
        private CalculatedDataPowerFactor _powerFactorFundamentalCalculation;
        private CalculatedDataPowerFactor _powerFactorFundamentalSourceCalculation;

        /// <summary>
        /// Energy fields pair a single-phase result with a Triple result. In and Out directions are
        /// held separately for active and reactive energy, while apparent energy has a single
        /// direction. Their getters sit among the Triple power properties.
        /// </summary>
        private BaseCalculatedData _activeEnergyInCalculation;
        private BaseCalculatedData _activeEnergyInCalculationTriple;

        private BaseCalculatedData _activeEnergyOutCalculation;
        private BaseCalculatedData _activeEnergyOutCalculationTriple;

        private BaseCalculatedData _reactiveEnergyInCalculation;
        private BaseCalculatedData _reactiveEnergyInCalculationTriple;

        private BaseCalculatedData _reactiveEnergyOutCalculation;
        private BaseCalculatedData _reactiveEnergyOutCalculationTriple;

        private BaseCalculatedData _apparentEnergyCalculation;
        private BaseCalculatedData _apparentEnergyCalculationTriple;

        #endregion

        #region Impedance Calculations

        /// <summary>
        /// The impedance angle-and-amplitude result is a CalculatedDataAngle; the real and
        /// imaginary parts are separate base-typed results.
        /// </summary>
        private CalculatedDataAngle _impedanceAngleAndAmpCalculation;
        private BaseCalculatedData _impedanceRealCalculation;
        private BaseCalculatedData _impedanceImaginaryCalculation;

        #endregion

        #region Admittance Calculations

        /// <summary>
        /// Admittance follows the same layout as impedance: one angle-and-amplitude object plus
        /// separate real and imaginary results.
        /// </summary>
        private CalculatedDataAngle _admittanceAngleAndAmpCalculation;
        private BaseCalculatedData _admittanceRealCalculation;
        private BaseCalculatedData _admittanceImaginaryCalculation;

        #endregion

        #region Resistance Calculations

        /// <summary>
        /// Resistance is split into total, harmonics and fundamental results, each with its own
        /// getter.
        /// </summary>
        private BaseCalculatedData _resistanceCalculation;
        private BaseCalculatedData _resistanceHarmonicsCalculation;
        private BaseCalculatedData _resistanceFundamentalCalculation;

        #endregion

        #region Power Calculations - TRIPLE

        /// <summary>
        /// Triple power mirrors the single-phase power block field by field. It holds plain and
        /// Source power factors for total, true, harmonics and fundamental, each typed
        /// CalculatedDataPowerFactor and exposed as BaseCalculatedData.
        /// </summary>
        private BaseCalculatedData _activePowerCalculationTriple;
        private BaseCalculatedData _reactivePowerCalculationTriple;
        private BaseCalculatedData _apparentPowerCalculationTriple;
        private CalculatedDataPowerFactor _powerFactorCalculationTriple;
        private CalculatedDataPowerFactor _powerFactorSourceCalculationTriple;

        private CalculatedDataPowerFactor _powerFactorTrueCalculationTriple;
        private CalculatedDataPowerFactor _powerFactorTrueSourceCalculationTriple;

        private BaseCalculatedData _activePowerHarmonicsCalculationTriple;
        private BaseCalculatedData _reactivePowerHarmonicsCalculationTriple;
        private BaseCalculatedData _apparentPowerHarmonicsCalculationTriple;
        private CalculatedDataPowerFactor _powerFactorHarmonicsCalculationTriple;
        private CalculatedDataPowerFactor _powerFactorSourceHarmonicsCalculationTriple;

        private BaseCalculatedData _activePowerFundamentalCalculationTriple;
        private BaseCalculatedData _reactivePowerFundamentalCalculationTriple;
        private BaseCalculatedData _apparentPowerFundamentalCalculationTriple;
        private CalculatedDataPowerFactor _powerFactorFundamentalCalculationTriple;
        private CalculatedDataPowerFactor _powerFactorSourceFundamentalCalculationTriple;

        #endregion

        #region Calculations Phase Rotation

        /// <summary>
        /// Sequence components, unbalance and zero unbalance are held for whole cycle and half
        /// cycle as separate objects. The whole-cycle unbalance getters are in the IEC block, while
        /// the half-cycle ones are in the phase rotation block.
        /// </summary>
        private BaseCalculatedData _positiveSequenceCalculation;
        private BaseCalculatedData _negativeSequenceCalculation;
        private BaseCalculatedData _zeroSequenceCalculation;
        private BaseCalculatedData _unbalanceCalculation;
        private BaseCalculatedData _zeroUnbalanceCalculation;
        private BaseCalculatedData _halfCyclePositiveSequenceCalculation;
        private BaseCalculatedData _halfCycleNegativeSequenceCalculation;
        private BaseCalculatedData _halfCycleZeroSequenceCalculation;
        private BaseCalculatedData _halfCycleUnbalanceCalculation;
        private BaseCalculatedData _halfCycleZeroUnbalanceCalculation;
        /// <summary>
        /// Typed CalculatedDataComplex, but the FundamentalComplexCalculation getter returns it as
        /// BaseCalculatedData.
        /// </summary>
        private CalculatedDataComplex _fundamentalComplexCalculation;

        #endregion

        #region Flicker Calculation
        /// <summary>
        /// The FlickerData getter returns this field with its own FlickerCalculatedData type.
        /// </summary>
        private FlickerCalculatedData _flickerCalculation;
        #endregion
        #endregion

        #region HRMS

        /// <summary>
        /// Per-harmonic results come in two forms: a dictionary from harmonic number to one object
        /// per harmonic, and one aggregate object covering all harmonics. The lookup methods index
        /// the dictionary directly, so the int keys stored here decide which numbers can be
        /// requested.
        /// </summary>
        protected Dictionary<int, CalculatedDataHarmonic> _calculatedDataHRMSSingle;

        protected CalculatedDataAllHarmonic _calculatedDataHRMSAll;

        /// <summary>
        /// Half-cycle harmonic RMS kept apart from the whole-cycle dictionary and aggregate above.
        /// </summary>
        protected Dictionary<int, CalculatedDataHarmonic> _calculatedDataHalfCycleHRMSSingle;
        protected CalculatedDataAllHarmonic _calculatedDataHalfCycleHRMSAll;


        /// <summary>
        /// Percentage form of harmonic RMS, with whole-cycle and half-cycle variants held
        /// separately.
        /// </summary>
        protected Dictionary<int, CalculatedDataHarmonic> _calculatedDataHRMSPercentageSingle;
        protected CalculatedDataAllHarmonic _calculatedDataHRMSPercentageAll;

        protected Dictionary<int, CalculatedDataHarmonic> _calculatedDataHalfCycleHRMSPercentageSingle;
        protected CalculatedDataAllHarmonic _calculatedDataHalfCycleHRMSPercentageAll;

        /// <summary>
        /// Harmonic angles use the inter-harmonic types CalculatedDataInterHarmonicBase and
        /// CalculatedDataInterHarmonicAll, not the harmonic types used for RMS.
        /// </summary>
        protected Dictionary<int, CalculatedDataInterHarmonicBase> _calculatedDataHarmonicAngleSingle;
        protected CalculatedDataInterHarmonicAll _calculatedDataHarmonicsAngleAll;

        /// <summary>
        /// Second angle set, relative to V1, stored apart from the plain angles.
        /// </summary>
        protected Dictionary<int, CalculatedDataInterHarmonicBase> _calculatedDataHarmonicAngleRelativeToV1Single;
        protected CalculatedDataInterHarmonicAll _calculatedDataHarmonicsAngleRelativeToV1All;

        #endregion


        #region POWER HARMONICS
        /// <summary>
        /// Per-harmonic active, reactive and apparent power, each as a dictionary plus an
        /// aggregate, all using the harmonic types.
        /// </summary>
        protected Dictionary<int, CalculatedDataHarmonic> _calculatedDataActivePowerSingleHarmonics;
        protected CalculatedDataAllHarmonic _calculatedDataActivePowerAllHarmonics;

        protected Dictionary<int, CalculatedDataHarmonic> _calculatedDataReactivePowerSingleHarmonics;
        protected CalculatedDataAllHarmonic _calculatedDataReactivePowerAllHarmonics;

        protected Dictionary<int, CalculatedDataHarmonic> _calculatedDataApparentPowerSingleHarmonics;
        protected CalculatedDataAllHarmonic _calculatedDataApparentPowerAllHarmonics;

        /// <summary>
        /// Power factor per harmonic uses the PF types CalculatedDataHarmonicPF and
        /// CalculatedDataAllHarmonicPF. The lookup methods and getters return these as
        /// CalculatedDataHarmonic and CalculatedDataAllHarmonic.
        /// </summary>
        protected Dictionary<int, CalculatedDataHarmonicPF> _calculatedDataPowerFactorSingleHarmonics;
        protected CalculatedDataAllHarmonicPF _calculatedDataPowerFactorAllHarmonics;

        protected Dictionary<int, CalculatedDataHarmonicPF> _calculatedDataPowerFactorSourceSingleHarmonics;
        protected CalculatedDataAllHarmonicPF _calculatedDataPowerFactorSourceAllHarmonics;
        #endregion POWER HARMONICS

        #region INTER-HARMONICS

        /// <summary>
        /// One dictionary and one aggregate serve the amplitude, angle and phasor-angle lookups
        /// below.
        /// </summary>
        protected Dictionary<int, CalculatedDataInterHarmonicBase> _calculatedDataSingleInterHarmonic;
        protected CalculatedDataInterHarmonicAll _calculatedDataAllInterHarmonics;


        /// <summary>
        /// Inter-harmonic subgroup and group results use the harmonic types, unlike the plain
        /// inter-harmonic results above.
        /// </summary>
        protected Dictionary<int, CalculatedDataHarmonic> _calculatedDataSingleInterHarmonicSubGroup;
        protected CalculatedDataAllHarmonic _calculatedDataAllInterHarmonicsSubGroup;

        protected Dictionary<int, CalculatedDataHarmonic> _calculatedDataSingleInterHarmonicGroup;
        protected CalculatedDataAllHarmonic _calculatedDataAllInterHarmonicsGroup;
        #endregion INTER-HARMONICS

        #region HRMS Subgroup and Group

        /// <summary>
        /// Harmonic RMS subgroup and group results, with percentage forms in separate dictionaries
        /// and aggregates.
        /// </summary>
        protected Dictionary<int, CalculatedDataHarmonic> _calculatedDataSingleHRMSSubGroup;
        protected CalculatedDataAllHarmonic _calculatedDataHRMSAllSubGroup;

        protected Dictionary<int, CalculatedDataHarmonic> _calculatedDataSingleHRMSGroup;
        protected CalculatedDataAllHarmonic _calculatedDataHRMSAllGroup;


        protected Dictionary<int, CalculatedDataHarmonic> _calculatedDataSingleHRMSPercentageSubGroup;
        protected CalculatedDataAllHarmonic _calculatedDataAllHRMSPercentageSubGroup;

        protected Dictionary<int, CalculatedDataHarmonic> _calculatedDataSingleHRMSPercentageGroup;
        protected CalculatedDataAllHarmonic _calculatedDataAllHRMSPercentageGroup;
        #endregion HRMS Subgroup and Group

        #region PhasorAngles
        
        // this variables exist like more abstraction
        protected BaseCalculatedData _calculatedDataFrequencyPhase;

        /// <summary>
        /// Public mutable fields, so any holder of the instance can read and write them directly.
        /// The two doubles start at 0, and the constructor sets both flags to false.
        /// </summary>
        public double _prevValueFreqByPhase;
        public double _nextValueFreqByPhase;
        public bool _isNeedToCalcAvgForFreqByPhase;
        public bool _isFirstCycleInNewDOAfterPrevDO;
        #endregion PhasorAngles

        #region  New Calculated Data Methods (EN50160 measurements)

        /// <summary>
        /// If needs to calculate signal harmonics angle? 
        /// </summary>
        protected bool _isInterHarmonicAngleNeeded;

        /// <summary>
        /// The default harmonics class A. = 50...
        /// </summary>
        private int NUM_OF_DEFULT_HARMONICS_CLASS_A = 50;

        /// <summary>
        /// The default harmonics cycle = 512 = 10 seconds...
        /// </summary>
        private int NUM_OF_DIFUALT_HARMONICS_CYCLE = 512;

        #endregion  New Calculated Data Methods (EN50160 measurements)

        #region constructor Function

        /// <summary>
        /// Sets only the two callback lists and three flags. Every calculation field, dictionary
        /// and aggregate stays null, so each getter returns null and each lookup method throws
        /// NullReferenceException until those fields are assigned.
        /// </summary>
        public CalculatedBaseSignalCollection()
        {
            // Creating both lists here means Add or enumeration on a new instance never meets a
            // null list.
            _summUpParameterList = new List<delegate_SummUpParameters>();
            _updateNumOfCyclesList = new List<delegate_UpdateNumOfCycles>();
            // These assignments repeat bool's default of false and make the starting state
            // explicit. A new instance starts with harmonic angle work off and with no
            // frequency-by-phase averaging or first-cycle state pending.
            _isInterHarmonicAngleNeeded = false;
            _isNeedToCalcAvgForFreqByPhase = false;
            _isFirstCycleInNewDOAfterPrevDO = false;
        }
        #endregion

        #region UNIVERSAL_CALCS...

        #region General Calculations

        /// <summary>
        /// Getters in this class return the stored reference itself, with no check or computation.
        /// A null field yields null, and every caller shares the same result object, so a change
        /// made through one caller is seen by all.
        /// </summary>
        public BaseCalculatedData FrequencyCalculation
        {
            get
            { return _frequencyCalculation; }
        }

        /// <summary>
        /// Whole-cycle phasor result; its half-cycle counterpart is HalfCyclePhasorCalculation in
        /// the half-cycle block.
        /// </summary>
        public CalculatedDataAngle PhasorCalculation
        {
            get
            { return _phasorCalculation; }
        }
        #endregion

        #region Amplitude Calculations

        /// <summary>
        /// RMS is exposed as total, non-fundamental and fundamental, each from its own field.
        /// </summary>
        public BaseCalculatedData RMSCalculation
        {
            get
            { return _RMSCalculation; }
        }

        public BaseCalculatedData RMSNonFundamentalCalculation
        {
            get
            { return _RMSNonFundamentalCalculation; }
        }

        public BaseCalculatedData RMSFundamentalCalculation
        {
            get
            { return _RMSFundamentalCalculation; }
        }
        #endregion

        #region End Calculations

        /// <summary>
        /// Whole-cycle THD getters for total, odd and even; the half-cycle ones are listed under
        /// BY_HALF_CYCLE.
        /// </summary>
        public BaseCalculatedData THDCalculation
        {
            get
            { return _THDCalculation; }
        }

        public BaseCalculatedData THDOddCalculation
        {
            get
            { return _THDOddCalculation; }
        }

        public BaseCalculatedData THDEvenCalculation
        {
            get
            { return _THDEvenCalculation; }
        }
        /// <summary>
        /// The THDI result has only a whole-cycle getter.
        /// </summary>
        public BaseCalculatedData THDICalculation
        {
            get
            { return _THDICalculation; }
        }

        public BaseCalculatedData KFactorCalculation
        {
            get
            { return _kFactorCalculation; }
        }

        public BaseCalculatedData CrestFactorCalculation
        {
            get
            { return _crestFactorCalculation; }
        }
        #endregion

        #region Deviation Calculations


        public BaseCalculatedData UnderDeviationCalculation
        {
            get
            { return _underDeviationCalculation; }
        }

        public BaseCalculatedData OverDeviationCalculation
        {
            get
            { return _overDeviationCalculation; }
        }
        #endregion

        #region Wave Calculations

        /// <summary>
        /// Of the three waveform getters, the middle one, WaveFundamentalformCalculation, returns
        /// _waveformFundamentalCalculation.
        /// </summary>
        public CalculatedDataWaveform WaveformCalculation
        {
            get
            { return _waveformCalculation; }
        }

        public CalculatedDataWaveform WaveFundamentalformCalculation
        {
            get
            { return _waveformFundamentalCalculation; }
        }

        public CalculatedDataWaveform WaveformHarmonicsCalculation
        {
            get
            { return _waveformHarmonicsCalculation; }
        }

        /// <summary>
        /// Keeps the aggregation type CalculatedDataAggregationWaveCycStat instead of widening it
        /// to the base type.
        /// </summary>
        public CalculatedDataAggregationWaveCycStat WaveformCycleStatisticsCalculation
        {
            get
            {
                return _waveformCycleStatisticsCalculation;
            }
        }

        /// <summary>
        /// The three peak getters keep the CalculatedDataPeak type of their fields.
        /// </summary>
        public CalculatedDataPeak PeakCalculation
        {
            get
            { return _peakCalculation; }
        }

        public CalculatedDataPeak PeakFundamentalCalculation
        {
            get
            { return _peakFundamentalCalculation; }
        }

        public CalculatedDataPeak PeakHarmonicsCalculation
        {
            get
            { return _peakHarmonicsCalculation; }
        }

        /// <summary>
        /// Returns the base-typed peak vector result.
        /// </summary>
        public BaseCalculatedData PeakVectorCalculation
        {
            get
            { return _peakVectorCalculation; }
        }

        #endregion

        #region Impedance Calculations

        /// <summary>
        /// Returns _impedanceAngleAndAmpCalculation, typed CalculatedDataAngle, under a name that
        /// mentions only the angle.
        /// </summary>
        public CalculatedDataAngle ImpedanceAngleCalculation
        {
            get
            { return _impedanceAngleAndAmpCalculation; }
        }

        public BaseCalculatedData ImpedanceRealCalculation
        {
            get
            { return _impedanceRealCalculation; }
        }

        public BaseCalculatedData ImpedanceImaginaryCalculation
        {
            get
            { return _impedanceImaginaryCalculation; }
        }
        #endregion

        #region Admittance Calculations

        /// <summary>
        /// Returns _admittanceAngleAndAmpCalculation, mirroring the impedance getter above.
        /// </summary>
        public CalculatedDataAngle AdmittanceAngleCalculation
        {
            get
            { return _admittanceAngleAndAmpCalculation; }
        }

        public BaseCalculatedData AdmittanceRealCalculation
        {
            get
            { return _admittanceRealCalculation; }
        }

        public BaseCalculatedData AdmittanceImaginaryCalculation
        {
            get
            { return _admittanceImaginaryCalculation; }
        }
        #endregion

        #region Resistance Calculations

        /// <summary>
        /// Resistance getters. The harmonics and fundamental ones have plural names ending in
        /// Calculations and return the matching singular fields.
        /// </summary>
        public BaseCalculatedData ResistanceCalculation
        {
            get
            { return _resistanceCalculation; }
        }
        public BaseCalculatedData ResistanceHarmonicsCalculations
        {
            get
            { return _resistanceHarmonicsCalculation; }
        }
        public BaseCalculatedData ResistanceFunadamentalCalculations
        {
            get
            { return _resistanceFundamentalCalculation; }
        }
        #endregion

        #region Power Calculations


        /// <summary>
        /// Single-phase active, reactive and apparent power getters.
        /// </summary>
        public BaseCalculatedData ActivePowerCalculation
        {
            get
            { return _activePowerCalculation; }
        }

        public BaseCalculatedData ReactivePowerCalculation
        {
            get
            { return _reactivePowerCalculation; }
        }

        public BaseCalculatedData ApparentPowerCalculation
        {
            get
            { return _apparentPowerCalculation; }
        }

        /// <summary>
        /// Returns a CalculatedDataPowerFactor field as BaseCalculatedData, as do all power factor
        /// getters in this block.
        /// </summary>
        public BaseCalculatedData PowerFactorCalculation
        {
            get
            { return _powerFactorCalculation; }
        }


        /// <summary>
        /// Reads _powerFactorCalculationSource. In that field name, Source comes after Calculation,
        /// unlike the harmonics and fundamental Source fields.
        /// </summary>
        public BaseCalculatedData PowerFactorSourceCalculation
        {
            get
            { return _powerFactorCalculationSource; }
        }

        /// <summary>
        /// True power factor and its Source variant come from fields separate from the plain power
        /// factor.
        /// </summary>
        public BaseCalculatedData PowerFactorTrueCalculation
        {
            get
            { return _powerFactorTrueCalculation; }
        }

        public BaseCalculatedData PowerFactorTrueSourceCalculation
        {
            get
            { return _powerFactorTrueCalculationSource; }
        }
        /// <summary>
        /// Harmonics-only power getters, including a power factor and its Source variant.
        /// </summary>
        public BaseCalculatedData ActivePowerHarmonicsCalculation
        {
            get
            { return _activePowerHarmonicsCalculation; }
        }

        public BaseCalculatedData ReactivePowerHarmonicsCalculation
        {
            get
            { return _reactivePowerHarmonicsCalculation; }
        }

        public BaseCalculatedData ApparentPowerHarmonicsCalculation
        {
            get
            { return _apparentPowerHarmonicsCalculation; }
        }

        public BaseCalculatedData PowerFactorHarmonicsCalculation
        {
            get
            { return _powerFactorHarmonicsCalculation; }
        }

        public BaseCalculatedData PowerFactorHarmonicsSourceCalculation
        {
            get
            { return _powerFactorHarmonicsSourceCalculation; }
        }
        /// <summary>
        /// Fundamental-only power getters, in the same order as the harmonics group.
        /// </summary>
        public BaseCalculatedData ActivePowerFundamentalCalculation
        {
            get
            { return _activePowerFundamentalCalculation; }
        }

        public BaseCalculatedData ReactivePowerFundamentalCalculation
        {
            get
            { return _reactivePowerFundamentalCalculation; }
        }

        public BaseCalculatedData ApparentPowerFundamentalCalculation
        {
            get
            { return _apparentPowerFundamentalCalculation; }
        }

        public BaseCalculatedData PowerFactorFundamentalCalculation
        {
            get
            { return _powerFactorFundamentalCalculation; }
        }

        public BaseCalculatedData PowerFactorFundamentalSourceCalculation
        {
            get
            { return _powerFactorFundamentalSourceCalculation; }
        }

        #endregion

        #region Power Calculations - TRIPLE


        /// <summary>
        /// Triple power getters come first; the energy getters are interleaved after them.
        /// </summary>
        public BaseCalculatedData ActivePowerCalculationTriple
        {
            get
            { return _activePowerCalculationTriple; }
        }

        public BaseCalculatedData ReactivePowerCalculationTriple
        {
            get
            { return _reactivePowerCalculationTriple; }
        }

        public BaseCalculatedData ApparentPowerCalculationTriple
        {
            get
            { return _apparentPowerCalculationTriple; }
        }

        /// <summary>
        /// Energy getters alternate single-phase and Triple for each direction and kind.
        /// </summary>
        public BaseCalculatedData ActiveEnergyInCalculation
        {
            get
            { return _activeEnergyInCalculation; }
        }

        public BaseCalculatedData ActiveEnergyInCalculationTriple
        {
            get
            { return _activeEnergyInCalculationTriple; }
        }

        public BaseCalculatedData ActiveEnergyOutCalculation
        {
            get
            { return _activeEnergyOutCalculation; }
        }

        public BaseCalculatedData ActiveEnergyOutCalculationTriple
        {
            get
            { return _activeEnergyOutCalculationTriple; }
        }

        public BaseCalculatedData ReactiveEnergyInCalculation
        {
            get
            { return _reactiveEnergyInCalculation; }
        }

        public BaseCalculatedData ReactiveEnergyInCalculationTriple
        {
            get
            { return _reactiveEnergyInCalculationTriple; }
        }

        public BaseCalculatedData ReactiveEnergyOutCalculation
        {
            get
            { return _reactiveEnergyOutCalculation; }
        }

        public BaseCalculatedData ReactiveEnergyOutCalculationTriple
        {
            get
            { return _reactiveEnergyOutCalculationTriple; }
        }

        public BaseCalculatedData ApparentEnergyCalculation
        {
            get
            { return _apparentEnergyCalculation; }
        }

        public BaseCalculatedData ApparentEnergyCalculationTriple
        {
            get
            { return _apparentEnergyCalculationTriple; }
        }

        /// <summary>
        /// Triple power factors are returned as BaseCalculatedData, like the single-phase ones.
        /// </summary>
        public BaseCalculatedData PowerFactorCalculationTriple
        {
            get
            { return _powerFactorCalculationTriple; }
        }

        public BaseCalculatedData PowerFactorSourceCalculationTriple
        {
            get
            { return _powerFactorSourceCalculationTriple; }
        }

        public BaseCalculatedData PowerFactorTrueCalculationTriple
        {
            get
            { return _powerFactorTrueCalculationTriple; }
        }

        public BaseCalculatedData PowerFactorTrueSourceCalculationTriple
        {
            get
            { return _powerFactorTrueSourceCalculationTriple; }
        }

        public BaseCalculatedData ActivePowerHarmonicsCalculationTriple
        {
            get
            { return _activePowerHarmonicsCalculationTriple; }
        }

        public BaseCalculatedData ReactivePowerHarmonicsCalculationTriple
        {
            get
            { return _reactivePowerHarmonicsCalculationTriple; }
        }

        public BaseCalculatedData ApparentPowerHarmonicsCalculationTriple
        {
            get
            { return _apparentPowerHarmonicsCalculationTriple; }
        }

        public BaseCalculatedData PowerFactorHarmonicsCalculationTriple
        {
            get
            { return _powerFactorHarmonicsCalculationTriple; }
        }

        public BaseCalculatedData PowerFactorSourceHarmonicsCalculationTriple
        {
            get
            { return _powerFactorSourceHarmonicsCalculationTriple; }
        }

        public BaseCalculatedData ActivePowerFundamentalCalculationTriple
        {
            get
            { return _activePowerFundamentalCalculationTriple; }
        }

        public BaseCalculatedData ReactivePowerFundamentalCalculationTriple
        {
            get
            { return _reactivePowerFundamentalCalculationTriple; }
        }

        public BaseCalculatedData ApparentPowerFundamentalCalculationTriple
        {
            get
            { return _apparentPowerFundamentalCalculationTriple; }
        }

        public BaseCalculatedData PowerFactorFundamentalCalculationTriple
        {
            get
            { return _powerFactorFundamentalCalculationTriple; }
        }

        public BaseCalculatedData PowerFactorSourceFundamentalCalculationTriple
        {
            get
            { return _powerFactorSourceFundamentalCalculationTriple; }
        }
        #endregion

        #region Calculations Phase Rotation

        /// <summary>
        /// Whole-cycle positive, negative and zero sequence getters.
        /// </summary>
        public BaseCalculatedData PositiveSequenceCalculation
        {
            get
            { return _positiveSequenceCalculation; }
        }

        public BaseCalculatedData NegativeSequenceCalculation
        {
            get
            { return _negativeSequenceCalculation; }
        }

        public BaseCalculatedData ZeroSequenceCalculation
        {
            get
            { return _zeroSequenceCalculation; }
        }

        /// <summary>
        /// Half-cycle sequence getters read fields separate from the whole-cycle ones.
        /// </summary>
        public BaseCalculatedData HalfCyclePositiveSequenceCalculation
        {
            get
            { return _halfCyclePositiveSequenceCalculation; }
        }

        public BaseCalculatedData HalfCycleNegativeSequenceCalculation
        {
            get
            { return _halfCycleNegativeSequenceCalculation; }
        }

        public BaseCalculatedData HalfCycleZeroSequenceCalculation
        {
            get
            { return _halfCycleZeroSequenceCalculation; }
        }
        /// <summary>
        /// Half-cycle unbalance getters; the whole-cycle UnbalanceCalculation and
        /// ZeroUnbalanceCalculation are in the IEC block.
        /// </summary>
        public BaseCalculatedData HalfCycleUnbalanceCalculation
        {
            get
            { return _halfCycleUnbalanceCalculation; }
        }
        public BaseCalculatedData HalfCycleZeroUnbalanceCalculation
        {
            get
            { return _halfCycleZeroUnbalanceCalculation; }
        }

        /// <summary>
        /// Returns the CalculatedDataComplex field typed as BaseCalculatedData.
        /// </summary>
        public BaseCalculatedData FundamentalComplexCalculation
        {
            get
            { return _fundamentalComplexCalculation; }
        }

        #endregion

        #endregion

        #region BY_HALF_CYCLE

        #region Amplitude Calculations >> 7.8

        /// <summary>
        /// Half-cycle RMS total, with non-fundamental and fundamental variants below.
        /// </summary>
        public BaseCalculatedData HalfCycleRMSCalculation
        {
            get { return _halfCycleRMSCalculation; }
        }

        /// <summary>
        /// Has no HalfCycle prefix, yet reads _halfCycleRMSRWCalculation and keeps its
        /// CalculatedDataRMSRW type.
        /// </summary>
        public CalculatedDataRMSRW RMSRWCalculation
        {
            get { return _halfCycleRMSRWCalculation; }
        }

        public BaseCalculatedData HalfCycleRMSNonFundamentalCalculation
        {
            get { return _halfCycleRMSNonFundamentalCalculation; }
        }

        public BaseCalculatedData HalfCycleRMSFundamentalCalculation
        {
            get { return _halfCycleRMSFundamentalCalculation; }
        }
        #endregion
        #region End Calculations

        /// <summary>
        /// Half-cycle THD total, odd and even. There is no half-cycle THDI getter.
        /// </summary>
        public BaseCalculatedData HalfCycleTHDCalculation
        {
            get { return _halfCycleTHDCalculation; }
        }

        public BaseCalculatedData HalfCycleTHDOddCalculation
        {
            get { return _halfCycleTHDOddCalculation; }
        }


        public BaseCalculatedData HalfCycleTHDEvenCalculation
        {
            get { return _halfCycleTHDEvenCalculation; }
        }

        /// <summary>
        /// Half-cycle k-factor and crest factor, read from fields separate from the whole-cycle
        /// ones.
        /// </summary>
        public BaseCalculatedData HalfCycleKFactorCalculation
        {
            get { return _halfCycleKFactorCalculation; }
        }


        public BaseCalculatedData HalfCycleCrestFactorCalculation
        {
            get { return _halfCycleCrestFactorCalculation; }
        }
        #endregion

        #region Angle Calculations
               
        /// <summary>
        /// Half-cycle phasor result, typed CalculatedDataAngle.
        /// </summary>
        public CalculatedDataAngle HalfCyclePhasorCalculation
        {
            get
            { return _halfCyclePhasorCalculation; }
        }
        #endregion

        #region Wave Calculations
                
        /// <summary>
        /// Half-cycle waveform cycle statistics, kept in its aggregation type.
        /// </summary>
        public CalculatedDataAggregationWaveCycStat HalfCycleWaveformCycleStatisticsCalculation 
        {
            get { return _halfCycleWaveformCycleStatisticsCalculation;}
        }

        #endregion
        #endregion BY_HALF_CYCLE


        #region IEC Calculations

        /// <summary>
        /// Returns _timeCalculation, which is declared in the deviation group of fields.
        /// </summary>
        public BaseCalculatedData TimeCalc
        {
            get
            { return _timeCalculation; }
        }

        /// <summary>
        /// Flicker result returned in its own FlickerCalculatedData type.
        /// </summary>
        public FlickerCalculatedData FlickerData
        {
            get { return _flickerCalculation; }
        }

        /// <summary>
        /// Whole-cycle unbalance and zero unbalance, placed with the IEC getters rather than the
        /// phase rotation ones.
        /// </summary>
        public BaseCalculatedData UnbalanceCalculation
        {
            get
            {
                return _unbalanceCalculation;
            }
        }

        public BaseCalculatedData ZeroUnbalanceCalculation
        {
            get
            {
                return _zeroUnbalanceCalculation;
            }
        }
        #endregion

        #region  HRMS CalcData

        #region HRMS normal CalcData
        /// <summary>
        /// Looks up one harmonic through the dictionary indexer. A number with no entry throws
        /// KeyNotFoundException rather than returning null: for example, if the keys are 1 to 50,
        /// asking for 51 throws. If the dictionary itself is null, the call throws
        /// NullReferenceException.
        /// </summary>
        public CalculatedDataHarmonic SingleHRMSCalculation(int harmonicNumber)
        {
            return _calculatedDataHRMSSingle[harmonicNumber];
        }
        
        /// <summary>
        /// Returns the aggregate held apart from the per-harmonic dictionary. Nothing here links
        /// its contents to the dictionary entries.
        /// </summary>
        public CalculatedDataAllHarmonic CalculatedDataHRMSAll
        {
            get
            {

                return _calculatedDataHRMSAll;
            }


        }
        #endregion

        #region HARMONICS ANGLES

        /// <summary>
        /// Indexes the harmonic angle dictionary by harmonic number and throws on an absent key, as
        /// the other lookups do.
        /// </summary>
        public CalculatedDataInterHarmonicBase SingleHarmonicAngleCalculation(int harmonicNumber)
        {
            return _calculatedDataHarmonicAngleSingle[harmonicNumber];
        }

        public CalculatedDataInterHarmonicAll CalculatedDataHarmonicAngleAll
        {
            get
            {

                return _calculatedDataHarmonicsAngleAll;
            }
        }
        #endregion

        #region HARMONICS ANGLES REALTIVE TO V1
        /// <summary>
        /// Same lookup against the angles relative to V1, a dictionary separate from the plain
        /// angles.
        /// </summary>
        public CalculatedDataInterHarmonicBase SingleHarmonicAngleRelativeToV1Calculation(int harmonicNumber)
        {
            return _calculatedDataHarmonicAngleRelativeToV1Single[harmonicNumber];
        }

        public CalculatedDataInterHarmonicAll CalculatedDataHarmonicAngleRelativeToV1All
        {
            get
            {

                return _calculatedDataHarmonicsAngleRelativeToV1All;
            }


        }
        #endregion


        #region HALF CYCLE HMRS

        /// <summary>
        /// Half-cycle harmonic RMS lookup; it throws on a missing harmonic number like the
        /// whole-cycle lookup.
        /// </summary>
        public CalculatedDataHarmonic SingleHalfCycleHRMSCalculation(int harmonicNumber)
        {
            return _calculatedDataHalfCycleHRMSSingle[harmonicNumber];
        }

        public CalculatedDataAllHarmonic CalculatedDataHalfCycleHRMSAll
        {
            get
            {

                return _calculatedDataHalfCycleHRMSAll;
            }


        }

        #endregion

        #region HRMS PERCENTAGE

        /// <summary>
        /// Percentage lookup; its parameter is spelled HarmonicNumber, but it behaves like the
        /// other lookups.
        /// </summary>
        public CalculatedDataHarmonic SingleHarmonicsRMSPercentageCalculation(int HarmonicNumber)
        {
            return _calculatedDataHRMSPercentageSingle[HarmonicNumber];
        }

        public CalculatedDataAllHarmonic CalculatedDataRMSPercentageAllHarmonics
        {
            get
            {

                return _calculatedDataHRMSPercentageAll;
            }


        }
        #endregion HRMS PERCENTAGE


        #region HALF CYCLE HRMS PERCENTAGE

        /// <summary>
        /// Half-cycle percentage lookup against its own dictionary.
        /// </summary>
        public CalculatedDataHarmonic SingleHalfCycleHRMSPercentageCalculation(int harmonicNumber)
        {
            return _calculatedDataHalfCycleHRMSPercentageSingle[harmonicNumber];
        }

        public CalculatedDataAllHarmonic CalculatedDataHalfCycleHRMSPercentageAll
        {
            get
            {
                return _calculatedDataHalfCycleHRMSPercentageAll;
            }
        }

        #endregion HALF CYCLE HRMS PERCENTAGE


        #endregion

        #region POWER_HARMONICS

        #region ACTIVE
        /// <summary>
        /// Active power lookup for one harmonic, named SingaleHarmonicsActivePowerCalculation. It
        /// throws on a missing key.
        /// </summary>
        public CalculatedDataHarmonic SingaleHarmonicsActivePowerCalculation(int HarmonicNumber)
        {
            return _calculatedDataActivePowerSingleHarmonics[HarmonicNumber];
        }

        public CalculatedDataAllHarmonic CalculatedDataActivePowerAllHarmonics
        {
            get
            {

                return _calculatedDataActivePowerAllHarmonics;
            }


        }
        #endregion ACTIVE

        #region REACTIVE
        /// <summary>
        /// Reactive power lookup for one harmonic, from its own dictionary.
        /// </summary>
        public CalculatedDataHarmonic SingleHarmonicsReactivePowerCalculation(int harmonicNumber)
        {
            return _calculatedDataReactivePowerSingleHarmonics[harmonicNumber];
        }

        public CalculatedDataAllHarmonic CalculatedDataReactivePowerAllHarmonics
        {
            get
            {

                return _calculatedDataReactivePowerAllHarmonics;
            }


        }

        #endregion REACTIVE


        #region APPARENT

        /// <summary>
        /// Apparent power lookup for one harmonic, from its own dictionary.
        /// </summary>
        public CalculatedDataHarmonic SingleHarmonicsApparentPowerCalculation(int harmonicNumber)
        {
            return _calculatedDataApparentPowerSingleHarmonics[harmonicNumber];
        }

        public CalculatedDataAllHarmonic CalculatedDataApparentPowerAllHarmonics
        {
            get
            {
                return _calculatedDataApparentPowerAllHarmonics;
            }
        }
        #endregion APPARENT


        #region POWER FACTOR
        /// <summary>
        /// The dictionary holds CalculatedDataHarmonicPF values, but this method returns them typed
        /// as CalculatedDataHarmonic.
        /// </summary>
        public CalculatedDataHarmonic SingleHarmonicsPowerFactorCalculation(int harmonicNumber)
        {
            return _calculatedDataPowerFactorSingleHarmonics[harmonicNumber];
        }
        /// <summary>
        /// Source power factor lookup, returned as CalculatedDataHarmonic like the plain one.
        /// </summary>
        public CalculatedDataHarmonic SingleHarmonicsPowerFactorSourceCalculation(int harmonicNumber)
        {
            return _calculatedDataPowerFactorSourceSingleHarmonics[harmonicNumber];
        }

        /// <summary>
        /// Returns the CalculatedDataAllHarmonicPF aggregate typed as CalculatedDataAllHarmonic.
        /// </summary>
        public CalculatedDataAllHarmonic CalculatedDataPowerFactorAllHarmonics
        {
            get
            {
                return _calculatedDataPowerFactorAllHarmonics;
            }
        }

        public CalculatedDataAllHarmonic CalculatedDataPowerFactorSourceAllHarmonics
        {
            get
            {
                return _calculatedDataPowerFactorSourceAllHarmonics;
            }
        }

        #endregion POWER FACTOR

        #endregion  POWER_HARMONICS





        #region INTER HARMONICS

        #region AMPLITUDE
        /// <summary>
        /// The amplitude, angle and phasor-angle lookups all index
        /// _calculatedDataSingleInterHarmonic. For the same number they return the same object, so
        /// a change made through one is seen through the others.
        /// </summary>
        public CalculatedDataInterHarmonicBase SingleInterHarmonicsAmplitudeCalculation(int interHarmonicNumber)
        {
            return _calculatedDataSingleInterHarmonic[interHarmonicNumber];
            
        }

        /// <summary>
        /// The amplitude, angle and phasor-angle aggregate getters all return
        /// _calculatedDataAllInterHarmonics.
        /// </summary>
        public CalculatedDataInterHarmonicAll CalculatedDataInterHarmonicsAmplitudeAll
        {
            get
            {
                return _calculatedDataAllInterHarmonics;
            }
        }
        #endregion AMPLITUDE

        #region ANGLE

        /// <summary>
        /// Angle lookup: same dictionary and same result as the amplitude lookup for a given
        /// number.
        /// </summary>
        public CalculatedDataInterHarmonicBase SingleInterHarmonicsAngleCalculation (int interHarmonicNumber)
        {
            return _calculatedDataSingleInterHarmonic[interHarmonicNumber];
        }

        public CalculatedDataInterHarmonicAll CalculatedDataInterHarmonicsAngleAll
        {
            get 
            {
                return _calculatedDataAllInterHarmonics;
            }
        }

        #endregion ANGLE

        #region PHASOR ANGLE

        /// <summary>
        /// Phasor-angle lookup, named SingaleInterHarmonicsPhasorAngleCalculation, against the same
        /// shared dictionary.
        /// </summary>
        public CalculatedDataInterHarmonicBase SingaleInterHarmonicsPhasorAngleCalculation(int InterHarmonicNumber)
        {
            return _calculatedDataSingleInterHarmonic[InterHarmonicNumber];
        }

        public CalculatedDataInterHarmonicAll CalculatedDataInterHarmonicsPhasorAngleAll
        {
            get
            {
                return _calculatedDataAllInterHarmonics;
            }
        }
        #endregion PHASOR ANGLE


        #region INTERHARMONIC SUB GROUP


        /// <summary>
        /// Inter-harmonic subgroup lookup; it returns a CalculatedDataHarmonic, not an
        /// inter-harmonic type.
        /// </summary>
        public CalculatedDataHarmonic SingleInterHarmonicsSubGroupCalculation(int InterHarmonicNumber)
        {
            return _calculatedDataSingleInterHarmonicSubGroup[InterHarmonicNumber];
        }


        public CalculatedDataAllHarmonic CalculatedDataInterHarmonicsSubGroupAll
        {
            get { return _calculatedDataAllInterHarmonicsSubGroup; }
        }
        #endregion INTERHARMONIC SUB GROUP

        #region INTERHARMONICS GROUP
        /// <summary>
        /// Inter-harmonic group lookup against its own dictionary.
        /// </summary>
        public CalculatedDataHarmonic SingleInterHarmonicsGroupCalculation(int interHarmonicNumber)
        {
            return _calculatedDataSingleInterHarmonicGroup[interHarmonicNumber];
        }

        public CalculatedDataAllHarmonic CalculatedDataInterHarmonicsGroupAll
        {
            get { return _calculatedDataAllInterHarmonicsGroup; }
        }
        #endregion INTERHARMONICS GROUP

        #endregion INTER HARMONICS



        #region HRMS SUB GROUP AND GROUP

        #region HRMS SUBGROUP
        /// <summary>
        /// Harmonic RMS subgroup lookup; it throws on a missing key or a null dictionary.
        /// </summary>
        public CalculatedDataHarmonic SingleHRMSSubGroupCalculation (int harmonicNumber)
        {
            return _calculatedDataSingleHRMSSubGroup[harmonicNumber];
        }

        /// <summary>
        /// The property name CalculatedDataHRMSAllSubGroup matches its field,
        /// _calculatedDataHRMSAllSubGroup.
        /// </summary>
        public CalculatedDataAllHarmonic CalculatedDataHRMSAllSubGroup
        {
            get 
            {
                return _calculatedDataHRMSAllSubGroup; 
            }
        }


        #endregion HRMS SUBGROUP

        #region HRMS GROUP
        /// <summary>
        /// Harmonic RMS group lookup against its own dictionary.
        /// </summary>
        public CalculatedDataHarmonic SingleHRMSGroupCalculation (int harmonicNumber)
        {
            return _calculatedDataSingleHRMSGroup[harmonicNumber];
        }

        /// <summary>
        /// The property is named CalculatedDataHRMSGroupAll, but it returns the field
        /// _calculatedDataHRMSAllGroup.
        /// </summary>
        public CalculatedDataAllHarmonic CalculatedDataHRMSGroupAll
        {
            get
            {
                return _calculatedDataHRMSAllGroup;
            }
        }
        #endregion HRMS GROUP

        #endregion HRMS SUB GROUP AND GROUP
    }


}
