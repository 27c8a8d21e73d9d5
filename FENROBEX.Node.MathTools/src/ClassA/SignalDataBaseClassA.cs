/*
 * Declares the shared state of the abstract partial class SignalDataBaseClassA, which implements
 * ISIgnalBaseClassA and leaves the VoltageCurrent property to subclasses. The state falls into
 * layers: fixed limits for harmonic and frequency work, the latest computed values for one signal,
 * zero-crossing and frequency lists kept three times over (raw, filtered, digitally filtered),
 * aggregation holders, summary objects each paired with a "needed" flag, and validity flags. Most
 * quantities repeat one pattern: a 3-second aggregation, a 3-second aggregation tagged 10MinStart,
 * and a 10-minute aggregation, followed by a summary object and its flag. Every reference field
 * here starts as null and every bool as false, so other parts of the class must create or enable
 * them before use.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Server.Common.Data.Codes;

namespace FENROBEX.Node.MathTools.ClassA
{
    public abstract partial class SignalDataBaseClassA : ISIgnalBaseClassA
    {
        #region Fields

        /// <summary>
        /// A HashSet of delegates relies on delegate equality: two delegates for the same method on
        /// the same target compare equal, so adding one twice leaves a single entry and it is not
        /// invoked twice. The set is private, so only this class, across its partial files, can
        /// fill it.
        /// </summary>
        private HashSet<delegate_SummUpBaseParameters> _BaseDelegetas;
        /// <summary>
        /// The delegate type is private and takes only a duration as a double, so each entry in the
        /// set above receives the same duration and returns nothing.
        /// </summary>
        private delegate void delegate_SummUpBaseParameters(double Duration);
        protected const int FREQUENCY_OF_BIN = 5;
        /// <summary>
        /// 50 orders at 50 Hz reach 2500 Hz, and 42 orders at 60 Hz reach 2520 Hz, so the two
        /// limits cover about the same band.
        /// </summary>
        protected const int MAX_HARMONICS_IN_50HZ = 50;
        protected const int MAX_HARMONICS_IN_60HZ = 42;
        protected const int MAX_NUMBER_OF_INTER_HARMONICS = 512;
        protected const int MAX_HARMONIC_FOR_K_FACTOR = 25;
        protected const int MIN_FREQUENCY = 3;
        protected const int MAX_FREQUENCY = 4;
        /// <summary>
        /// THD is capped at 100.0 as a plain double constant.
        /// </summary>
        protected const double THD_MAX_VALUE = 100.0;
        protected const int NUMBER_OF_HARMONICS_IN_GROUP_HARMONIC = 5;
        /// <summary>
        /// As a fraction of nominal, 0.20 of a 50 Hz system is 10 Hz, and of a 60 Hz system is 12
        /// Hz.
        /// </summary>
        protected const double MAX_PERCENT_OF_NOMINAL_FOR_FREQUENCY = 0.20;
        protected const double NOMINAL_ZERO_THRESHOLD = 0.05;
        /// <summary>
        /// Full turn in radians, about 6.2832, computed at compile time from Math.PI.
        /// </summary>
        protected const double TWOPI = Math.PI * 2.0;
        protected const double MAX_PERCENTAGE_OF_FUNDAMENTAL_FOR_ANGLES = 0.5;
        /// <summary>
        /// Despite its constant-style name, this is a mutable private instance field and is 0 until
        /// assigned.
        /// </summary>
        private int MAX_NUMBER_OF_HARMONICS;
        protected ClassABaseData _CurrentData;
        /// <summary>
        /// Written with its full namespace, so it names the enum in FENROBEX.Node.Common.Data.Enums
        /// no matter what the using directives import.
        /// </summary>
        protected FENROBEX.Node.Common.Data.Enums.BaseFrequency _SystemFrequency;
        protected NetworkTopology _Topology;
        protected double _FrequencyNominal;
        protected double _CurrentMinimumNominalPercentage;
        protected bool _DoFlush;
        protected bool _Found10MinDataForAggregation;
        /// <summary>
        /// Private, so subclasses cannot read this code directly.
        /// </summary>
        private BinaryBasedBasicCodesType _Phase;

        protected int _IndexOfFundamental;
        protected int _NumberOfInterHarmonicsForGrouping;
        /// <summary>
        /// The eight float arrays cover every mix of harmonic or inter-harmonic, group or subgroup,
        /// and with or without square; all are null until allocated.
        /// </summary>
        protected float[] _HarmonicsGroupWithSquare;
        protected float[] _InterHarmonicsGroupWithSquare;
        protected float[] _HarmonicsSubGroupWithSquare;
        protected float[] _InterHarmonicsSubGroupWithSquare;
        protected float[] _HarmonicsGroupWithoutSquare;
        protected float[] _InterHarmonicsGroupWithoutSquare;
        protected float[] _HarmonicsSubGroupWithoutSquare;
        protected float[] _InterHarmonicsSubGroupWithoutSquare;
        /// <summary>
        /// These four flags have no access modifier, so they are private to this class and start
        /// false.
        /// </summary>
        bool _CalcHarmonicGroup;
        bool _CalcHarmonicSubGroup;
        bool _CalcInterHarmonicGroup;
        bool _CalcInterHarmonicSubGroup;

        protected double _RMSValue;
        protected double _HRMSValue;
        protected double _THDValue;
        protected double _KFactorValue;
        protected double _CrestFactorValue;
        protected double _UnderDeviationValue;
        protected double _OverDeviationValue;
        protected float[] _WaveformValue;
        protected float[] _WaveformWithFilterValue;
        /// <summary>
        /// As HashSets, these four sets hold each integer at most once and give no order.
        /// </summary>
        protected HashSet<int> _SingleHarmonicGroupRMS;
        protected HashSet<int> _SingleHarmonicSubGroupRMS;
        protected HashSet<int> _SingleHarmonicGroupRMSPercentage;
        protected HashSet<int> _SingleHarmonicSubGroupRMSPercentage;
        protected double _FlaggingValue;
        /// <summary>
        /// Amplitude, angle and phasor angle are three separate dictionaries with the same int key
        /// type, so an entry in one does not create an entry in the others.
        /// </summary>
        protected Dictionary<int, double> _InterHarmonicAmplitude;
        protected Dictionary<int, double> _InterHarmonicAngle;
        protected Dictionary<int, double> _InterHarmonicPhasorAngle;
        protected double _FundamentalAmplitude;
        protected double _FundamentalAngle;
        protected double _FundamentalPhasorAngle;
        protected double _FundamentalAngleV1;

        protected HashSet<int> _InterHarmonicGroup;
        protected HashSet<int> _InterHarmonicSubGroup;

        /// <summary>
        /// Values are stored as float and times as long, matching the long time fields used by the
        /// frequency lists below.
        /// </summary>
        protected List<float> _WaveFormDataWithDigitalFilter;
        protected List<long> _WaveFormTimeWithDigitalFilter;
        protected FIR _Filter;

        #endregion  Fields

        #region ForFrequency

        /// <summary>
        /// The raw signal keeps the last point time, crossing times, crossing direction, frequency
        /// values and each interval's start and end; the two filtered variants below repeat these
        /// six fields exactly.
        /// </summary>
        protected long _LastPointTime;
        protected List<long> _ZeroCrossingTimeInterval;
        /// <summary>
        /// One bool per entry, so direction is recorded as a two-way choice with no third state.
        /// </summary>
        protected List<bool> _ZeroCrossingUporDown;
        protected List<double> _FrequencyInterval;
        protected List<long> _StartFrequencyInterval;
        protected List<long> _EndFrequencyInterval;

        /// <summary>
        /// Same six-field layout as the raw set, kept separately for the filtered signal.
        /// </summary>
        protected long _LastPointTimeWithFilter;
        protected List<long> _ZeroCrossingTimeIntervalWithFilter;
        protected List<bool> _ZeroCrossingUporDownWithFilter;
        protected List<double> _FrequencyIntervalWithFilter;
        protected List<long> _StartFrequencyIntervalWithFilter;
        protected List<long> _EndFrequencyIntervalWithFilter;

        /// <summary>
        /// Same six-field layout again, for the digitally filtered signal.
        /// </summary>
        protected long _LastPointTimeWithDigitalFilter;
        protected List<long> _ZeroCrossingTimeIntervalWithDigitalFilter;
        protected List<bool> _ZeroCrossingUporDownWithDigitalFilter;
        protected List<double> _FrequencyIntervalWithDigitalFilter;
        protected List<long> _StartFrequencyIntervalWithDigitalFilter;
        protected List<long> _EndFrequencyIntervalWithDigitalFilter;
        #endregion ForFrequency

        #region ForPublisher

        /// <summary>
        /// Represent Summary Channel type
        /// </summary>
        public abstract VoltageCurrent VoltageCurrent { get; }
        #endregion ForPublisher

        #region The waveform agregation

        /// <summary>
        /// Frequency aggregation
        /// </summary>
        protected RMSTenSecondsAggregation _Frequency10SecAvg = null;


        #region Calculations

        #region RMS
        /// <summary>
        /// Each scalar quantity from RMS to over-deviation has this triple of AggregationData
        /// fields; the explicit null matches the default value.
        /// </summary>
        protected AggregationData _RMS3SecAggregation = null;
        protected AggregationData _RMS3SecAggregation10MinStart = null;
        protected AggregationData _RMS10MinAggregation = null;
        #endregion RMS

        #region HRMS
        protected AggregationData _HRMS3SecAggregation = null;
        protected AggregationData _HRMS3SecAggregation10MinStart = null;
        protected AggregationData _HRMS10MinAggregation = null;
        #endregion HRMS

        #region THD
        protected AggregationData _THD3SecAggregation = null;
        protected AggregationData _THD3SecAggregation10MinStart = null;
        protected AggregationData _THD10MinAggregation = null;
        #endregion THD

        #region KFactor
        protected AggregationData _KFactor3SecAggregation = null;
        protected AggregationData _KFactor3SecAggregation10MinStart = null;
        protected AggregationData _KFactor10MinAggregation = null;
        #endregion KFactor

        #region Crest factor
        protected AggregationData _CrestFactor3SecAggregation = null;
        protected AggregationData _CrestFactor3SecAggregation10MinStart = null;
        protected AggregationData _CrestFactor10MinAggregation = null;
        #endregion Crest factor

        #region Under-deviation
        protected AggregationData _UnderDeviation3SecAggregation = null;
        protected AggregationData _UnderDeviation3SecAggregation10MinStart = null;
        protected AggregationData _UnderDeviation10MinAggregation = null;
        #endregion Under-deviation

        #region Over deviation
        protected AggregationData _OverDeviation3SecAggregation = null;
        protected AggregationData _OverDeviation3SecAggregation10MinStart = null;
        protected AggregationData _OverDeviation10MinAggregation = null;
        #endregion Over deviation

        #region Single harmonic group RMS
        /// <summary>
        /// Harmonic and inter-harmonic quantities use dictionaries keyed by int instead of single
        /// fields, one AggregationData per key, again in the 3-second, 10MinStart and 10-minute
        /// triple.
        /// </summary>
        protected Dictionary<int, AggregationData> _HarmonicGroupRMS3SecAggregation = null;
        protected Dictionary<int, AggregationData> _HarmonicGroupRMS3SecAggregation10MinStart = null;
        protected Dictionary<int, AggregationData> _HarmonicGroupRMS10MinAggregation = null;
        #endregion Single harmonic group

        #region Single harmonic subgroup
        protected Dictionary<int, AggregationData> _HarmonicSubGroupRMS3SecAggregation = null;
        protected Dictionary<int, AggregationData> _HarmonicSubGroupRMS3SecAggregation10MinStart = null;
        protected Dictionary<int, AggregationData> _HarmonicSubGroupRMS10MinAggregation = null;
        #endregion Single harmonic subGroup

        #region Single harmonic group RMS Percentage
        protected Dictionary<int, AggregationData> _HarmonicGroupRMSPercentage3SecAggregation = null;
        protected Dictionary<int, AggregationData> _HarmonicGroupRMSPercentage3SecAggregation10MinStart = null;
        protected Dictionary<int, AggregationData> _HarmonicGroupRMSPercentage10MinAggregation = null;
        #endregion Single harmonic group RMS Percentage

        #region Single harmonic subgroup RMS Percentage
        protected Dictionary<int, AggregationData> _HarmonicSubGroupRMSPercentage3SecAggregation = null;
        protected Dictionary<int, AggregationData> _HarmonicSubGroupRMSPercentage3SecAggregation10MinStart = null;
        protected Dictionary<int, AggregationData> _HarmonicSubGroupRMSPercentage10MinAggregation = null;
        #endregion Single harmonic subgroup RMS Percentage

        #region Inter Harmonic Group
        protected Dictionary<int, AggregationData> _InterHarmonicGroup3SecAggregation = null;
        protected Dictionary<int, AggregationData> _InterHarmonicGroup3SecAggregation10MinStart = null;
        protected Dictionary<int, AggregationData> _InterHarmonicGroup10MinAggregation = null;
        #endregion Inter Harmonic Group

        #region Inter Harmonic SubGroup
        protected Dictionary<int, AggregationData> _InterHarmonicSubGroup3SecAggregation = null;
        protected Dictionary<int, AggregationData> _InterHarmonicSubGroup3SecAggregation10MinStart = null;
        protected Dictionary<int, AggregationData> _InterHarmonicSubGroup10MinAggregation = null;
        #endregion Inter Harmonic Subgroup

        #region Inter Harmonic
        /// <summary>
        /// Inter-harmonic aggregation has its own triple, separate from the group and subgroup
        /// dictionaries above.
        /// </summary>
        protected Dictionary<int, AggregationData> _InterHarmonic3SecAggregation = null;
        protected Dictionary<int, AggregationData> _InterHarmonic3SecAggregation10MinStart = null;
        protected Dictionary<int, AggregationData> _InterHarmonic10MinAggregation = null;
        #endregion Inter Harmonic

        #endregion Calculations

        #region Summary data
        #region RMS
        /// <summary>
        /// From here each quantity pairs a summary object with a bool flag that starts false, so
        /// nothing is marked as needed until set.
        /// </summary>
        protected SummaryDataClassA _SummaryDataRMS = null;
        protected bool _IsRMSNeeded = false;
        #endregion RMS

        #region HRMS
        protected SummaryDataClassA _SummaryDataHRMS = null;
        protected bool _IsHRMSNeeded = false;
        #endregion HRMS

        #region THD
        protected SummaryDataClassA _SummaryDataTHD = null;
        protected bool _IsTHDNeeded = false;
        #endregion THD

        #region KFactor
        protected SummaryDataClassA _SummaryDataKFactor = null;
        protected bool _IsKFactorNeeded = false;
        #endregion KFactor

        #region Crest factor
        protected SummaryDataClassA _SummaryDataCrestFactor = null;
        protected bool _IsCrestFactorNeeded = false;
        #endregion Crest factor

        #region Under-deviation
        protected SummaryDataClassA _SummaryDataUnderDeviation = null;
        protected bool _IsUnderDeviationNeeded = false;

        #endregion Under-deviation

        #region Over deviation
        protected SummaryDataClassA _SummaryDataOverDeviation = null;
        protected bool _IsOverDeviationNeeded = false;
        #endregion Over deviation

        #region WaveForm
        /// <summary>
        /// Three waveform summaries (plain, filtered, digitally filtered) share the
        /// SummaryDataWaveformClassA type.
        /// </summary>
        protected SummaryDataWaveformClassA _SummaryDataWaveform = null;
        protected bool _IsWaveformNeeded = false;
        #endregion WaveForm

        #region WaveFormWithFilter
        protected SummaryDataWaveformClassA _SummaryDataWaveformWithFilter = null;
        protected bool _IsWaveWithFilterformNeeded = false;
        #endregion WaveFormWithFilter

        #region Flagging
        protected SummaryDataClassA _SummaryDataFlagging = null;
        protected bool _IsFlaggingNeeded = false;
        #endregion Flagging

        #region WaveFormWithDigitalFilter
        protected SummaryDataWaveformClassA _SummaryDataWaveformWithDigitalFilter = null;
        protected bool _IsWaveformWithDigitalFilterNeeded = false;
        #endregion WaveFormWithDigitalFilter

        #region FundamentalAngle
        /// <summary>
        /// Unlike its neighbours, this flag is private, has no initializer and has no summary
        /// object beside it; it still starts false.
        /// </summary>
        private bool _IsFundamentalAngleNeeded;
        #endregion FundamentalAngle

        #region Frequency
        /// <summary>
        /// The three frequency summaries share one type, SummaryDataFrequency, and each has its own
        /// flag.
        /// </summary>
        protected SummaryDataFrequency _SummaryDataFrequency = null;
        protected bool _IsFrequencyeeded = false;
        #endregion Frequency


        #region FrequencyWithFilter
        protected SummaryDataFrequency _SummaryDataFrequencyWithFilter = null;
        protected bool _IsFrequencyeededWithFilter = false;
        #endregion FrequencyWithFilter

        #region FrequencyWithDigitalFilter
        protected SummaryDataFrequency _SummaryDataFrequencyWithDigitalFilter = null;
        protected bool _IsFrequencyeededWithDigitalFilter = false;
        #endregion FrequencyWithDigitalFilter

        #region  Single Harmonic
        #region Single Harmonic Group
        /// <summary>
        /// Each harmonic summary kind pairs a per-key dictionary with one private "All" object of
        /// type SummaryDataHarmonicClassA, plus a needed flag and a separate SummUp flag.
        /// </summary>
        protected Dictionary<int, SummaryDataClassA> _SummaryDataRMSSignaleHarmonicGroup = null;
        private SummaryDataHarmonicClassA _SummaryDataRMSAllHarmonicGroup = null;
        /// <summary>
        /// Declared without an initializer but, as a bool field, still false at start.
        /// </summary>
        protected bool _IsRMSSingleHarmonicGroupNeeded;
        protected bool _IsSummUpRMSSingleHarmonicGroup = false;
        #endregion Single Harmonic Group

        #region Single Harmonic SubGroup
        protected Dictionary<int, SummaryDataClassA> _SummaryDataRMSSignaleHarmonicSubGroup = null;
        private SummaryDataHarmonicClassA _SummaryDataRMSAllHarmonicSubGroup = null;
        protected bool _IsRMSSingleHarmonicSubGroupNeeded;
        protected bool _IsSummUpRMSSingleHarmonicSubGroup = false;
        #endregion Single Harmonic SubGroup

        #region Single Harmonic Group RMS Percentage
        protected Dictionary<int, SummaryDataClassA> _SummaryDataRMSPercentageSignaleHarmonicGroup = null;
        private SummaryDataHarmonicClassA _SummaryDataRMSPercentageAllHarmonicGroup = null;
        protected bool _IsRMSPercentageSingleHarmonicGroupNeeded;
        protected bool _IsSummUpRMSPercentageSingleHarmonicGroup = false;
        #endregion Single Harmonic Group RMS Percentage

        #region Single Harmonic SubGroup RMS Percentage
        protected Dictionary<int, SummaryDataClassA> _SummaryDataRMSPercentageSignaleHarmonicSubGroup = null;
        private SummaryDataHarmonicClassA _SummaryDataRMSPercentageAllHarmonicSubGroup = null;
        protected bool _IsRMSPercentageSingleHarmonicSubGroupNeeded = false;
        protected bool _IsSummUpRMSPercentageSingleHarmonicSubGroup = false;
        #endregion Single Harmonic SubGroup RMS Percentage

        #endregion Single Harmonic

        #region Inter harmonic
        /// <summary>
        /// Inter-harmonic summaries use SummaryDataInterHarmonicBase per key and
        /// SummaryDataInterHarmonicAll for the whole set; amplitude and angle each have their own
        /// needed flag.
        /// </summary>
        protected Dictionary<int, SummaryDataInterHarmonicBase> _SummaryDataInterHarmonic = null;
        protected SummaryDataInterHarmonicAll _SummaryDataInterHarmonicAll = null;
        protected bool _IsInterHarmonicAmplitudeNeeded = false;
        protected bool _IsInterHarmonicAngleNeeded = false;

        protected bool _IsSummUpInterHarmonic = false;

        /// <summary>
        /// Group and subgroup inter-harmonic summaries reuse SummaryDataClassA and
        /// SummaryDataHarmonicClassA, the same types as the harmonic groups.
        /// </summary>
        protected Dictionary<int, SummaryDataClassA> _SummaryDataInterHarmonicGroup = null;
        protected SummaryDataHarmonicClassA _SummaryDataInterHarmonicGroupAll = null;
        protected bool _IsInterHarmonicGroupNeeded = false;

        protected bool _IsSummUpInterHarmonicGroup = false;

        protected Dictionary<int, SummaryDataClassA> _SummaryDataInterHarmonicSubGroup = null;
        protected SummaryDataHarmonicClassA _SummaryDataInterHarmonicSubGroupAll = null;
        protected bool _IsInterHarmonicSubGroupNeeded = false;

        protected bool _IsSummUpInterHarmonicSubGroup = false;

        /// <summary>
        /// The phasor-angle dictionary shares the base type with the amplitude dictionary but is
        /// held apart, with its own SummUp flag.
        /// </summary>
        protected Dictionary<int, SummaryDataInterHarmonicBase> _SummaryDataInterHarmonicPhasorsAngle = null;
        protected bool _IsSummUpInterHarmonicAmplitudePhasorsAngle = false;
        #endregion Inter harmonic

        #region Frequency 10 Sec avg
        /// <summary>
        /// The 10-second frequency average has a needed flag and a separate SummUp flag, both
        /// starting false.
        /// </summary>
        protected SummaryDataAggregation _SummaryDataFrequency10SecAvg = null;
        protected bool _IsFrequency10SecAvgNeedd = false;

        protected bool _IsSummUpFrequency10SecAvgNeeded = false;
        #endregion Frequency 

        #region RMS Statistics
        /// <summary>
        /// Statistics for RMS are off until this flag is set, and their holder is null until
        /// created.
        /// </summary>
        protected bool _DoRMSStatistics = false;
        protected SummaryDataStatistics _RMSStatistics = null;
        #endregion RMS Statistics
        #endregion Summary data
        #endregion The waveform agregation

        #region Valid Part
        /// <summary>
        /// Nine validity flags cover RMS, HRMS, THD, K-factor, the three waveforms, crest factor
        /// and inter-harmonics; all start false.
        /// </summary>
        protected bool _IsRMSValid = false;
        protected bool _IsHRMSValid = false;
        protected bool _IsTHDValid = false;
        protected bool _IsKFactorValid = false;
        protected bool _IsWaveformValid = false;
        protected bool _IsWaveformWithFilterValid = false;
        protected bool _IsWaveformWithDigitalFilterValid = false;
        protected bool _IsCrestFactorValid = false;
        protected bool _IsInterHarmonicValid = false;

        #endregion
        #region Aggregal Part
        /// <summary>
        /// A single collection object, null until assigned, separate from the individual
        /// aggregation fields above.
        /// </summary>
        protected AggregationCollection _AggregationCollection = null;

        #endregion
    }
}
