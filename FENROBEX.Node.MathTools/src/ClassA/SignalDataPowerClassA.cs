using System;
using System.Collections.Generic;
using System.Linq;

using FENROBEX.Server.Common.Data.Codes;

using FENROBEX.Node.Common.Data.Enums;

namespace FENROBEX.Node.MathTools.ClassA
{
    /// <summary>
    /// Computes power values for one voltage/current signal pair, per measurement group, and feeds
    /// the enabled ones into summaries and 3-second and 10-minute aggregations. Each value is
    /// computed on demand and at most once per group, guarded by its Valid flag, which NextGroup
    /// clears.
    /// </summary>
    public class SignalDataPowerClassA : ISIgnalBaseClassA, ISIgnalPowerClassA
    {
        #region Var Declaration

        /// <summary>
        /// Harmonic counts per nominal frequency. They size the single-harmonic arrays and bound
        /// every loop that steps through the harmonics vector one fundamental stride at a time.
        /// </summary>
        protected const int MAX_HARMONICS_IN_50HZ = 50;
        /// <summary>
        /// At 60 Hz each harmonic lies 24 elements further on instead of 20, so harmonic 42 is read
        /// at element 24 * 42 = 1008. That is close to harmonic 50's element 20 * 50 = 1000 at 50
        /// Hz, so both limits reach about the same depth into the harmonics vector.
        /// </summary>
        protected const int MAX_HARMONICS_IN_60HZ = 42;
        /// <summary>
        /// Number of inter-harmonic angle slots the all-inter-harmonic summary fills, keyed 0 to
        /// 511.
        /// </summary>
        protected const int MAX_NUMBER_OF_INTER_HARMONICS = 512;

        /// <summary>
        /// A HashSet keeps a method from being registered twice, so a repeated Initialize call
        /// cannot summarize the same value twice. The set is unordered, so no summary may depend on
        /// another having run first.
        /// </summary>
        private HashSet<delegate_SummUpBaseParameters> _BaseDelegetas;
        /// <summary>
        /// Holds the parameterless methods that close 3-second and 10-minute groups. SummUp,
        /// SummUpInSuppressMode and SummUpFlush run each entry once per call. Per-harmonic closes
        /// are not in this set; they run from separate loops keyed by harmonic number, after every
        /// entry here has run.
        /// </summary>
        private HashSet<delegate_SummUpAggregationParameters> _AggregationDelegetas;

        /// <summary>
        /// Both signals supply harmonics vectors, RMS values and group durations. Only the voltage
        /// signal supplies the nominal frequency, the timestamps and the 10-minute start mark used
        /// for boundary groups, through the getters at the end of the class.
        /// </summary>
        private SignalDataBaseClassA _VoltageDataSignal;
        private SignalDataBaseClassA _CurrentDataSignal;

        /// <summary>
        /// Only assigned for 50 Hz or 60 Hz. Any other nominal frequency leaves this at 0, and then
        /// every harmonic loop runs zero times.
        /// </summary>
        private int MAX_NUMBER_OF_HARMONICS;
        /// <summary>
        /// In this class it is compared only in the constructor, where it picks
        /// MAX_NUMBER_OF_HARMONICS and the fundamental index. Neither is recomputed if the voltage
        /// signal's nominal frequency changes later.
        /// </summary>
        protected BaseFrequency _SystemFrequency;
        /// <summary>
        /// Index of the fundamental bin in units of bin pairs. The harmonics vector holds two
        /// floats per bin, so the fundamental's element index is 2 * this value: 20 at 50 Hz and 24
        /// at 60 Hz.
        /// </summary>
        protected int _IndexOfFundamental;
        protected int _IndexOfHarmonicGreaterThanFundamental;

        // CurrentData
        private double _ActivePowerValue;
        /// <summary>
        /// During CalculatePower this field first holds the raw sum of bin cross products, then
        /// only its sign (+1 or -1), then the signed magnitude. Only the last state can be seen
        /// outside that method, because all three steps run in one call.
        /// </summary>
        private double _ReactivePowerValue;
        /// <summary>
        /// Vrms times Irms. When either signal has zero RMS this is 0, and the power factor step
        /// then stores NaN instead of dividing.
        /// </summary>
        private double _ApparentPowerValue;
        /// <summary>
        /// Written only when a power factor is requested. Otherwise it keeps whatever the last
        /// request stored, which can be from an earlier group.
        /// </summary>
        private double _PowerFactorValue;

        // Fundamental
        private double _ActivePowerFundamentalValue;
        /// <summary>
        /// Goes through the same three stages as the total reactive power, but its raw value is the
        /// cross product of the one fundamental bin rather than a sum over bins.
        /// </summary>
        private double _ReactivePowerFundamentalValue;
        /// <summary>
        /// Product of the fundamental RMS values that each signal exposes after its
        /// CalculateRMSAndHRMS call.
        /// </summary>
        private double _ApparentPowerFundamentalValue;
        private double _PowerFactorFundamentalValue;

        // Harmonics
        private double _HarmonicsActivePowerValue;
        /// <summary>
        /// First accumulates the cross products of harmonic orders 2 and up, then is replaced by
        /// the signed magnitude sqrt(S^2 - P^2) built from the harmonics S and P.
        /// </summary>
        private double _HarmonicsReactivePowerValue;
        /// <summary>
        /// Product of the two harmonic RMS values, HRMS, and not of the per-bin sums used for the
        /// harmonics P.
        /// </summary>
        private double _HarmonicsApparentPowerValue;
        private double _HarmonicsPowerFactorValue;

        // Harmonic
        private double[] _ActivePowerSingleHarmonicValue;
        /// <summary>
        /// Like the active array, this is allocated by the first Initialize call that needs it and
        /// shared by the single-harmonic summaries, the all-harmonic summary and the per-harmonic
        /// aggregations. It is null until then, and CalculateSingleHarmonic writes into it without
        /// allocating, so a Needed flag must never be set before the array exists.
        /// </summary>
        private double[] _ReactivePowerSingleHarmonicValue;

        /// <summary>
        /// Sign of the reactive power kept apart from its magnitude. The power factor is |P/S|
        /// multiplied by this sign, so it takes the sign of the reactive power.
        /// </summary>
        private double _ReactivePowerSign;
        /// <summary>
        /// Set in the same step that turns the fundamental reactive value into its signed
        /// magnitude, and read only by the fundamental power factor.
        /// </summary>
        private double _ReactivePowerFundamentalSign;
        /// <summary>
        /// Set by the harmonics sign step and read only by the harmonics power factor.
        /// </summary>
        private double _ReactivePowerHarmonicsSign;

        // Inter Harmonics
        protected Dictionary<int, double> _InterHarmonicVoltageCurrentAngle;

        // Aggregation
        private bool _Found10MinDataForAggregation;
        /// <summary>
        /// Set by SummUpFlush and never cleared in this class. Once set, every later aggregation
        /// summary also closes partial groups that are not empty.
        /// </summary>
        private bool _DoFlush;
        // basic
        private AggregationData _ActivePower3SecAggregation;
        /// <summary>
        /// A second 3-second group opened when a 10-minute boundary falls inside a running 3-second
        /// group. It collects the values after the boundary and replaces the main group once that
        /// group is closed, so no 3-second value crosses a 10-minute boundary.
        /// </summary>
        private AggregationData _ActivePower3SecAggregation10MinStart;
        /// <summary>
        /// Ten-minute groups have no boundary twin. Values go straight in, and whether the group is
        /// full is reported by the aggregator itself through IsGroupFull, which the close method
        /// checks.
        /// </summary>
        private AggregationData _ActivePower10MinAggregation;

        /// <summary>
        /// The reactive, apparent and power-factor triples below follow the same main, boundary and
        /// ten-minute pattern as the active power triple above, each fed from its own value field.
        /// </summary>
        private AggregationData _ReactivePower3SecAggregation;
        private AggregationData _ReactivePower3SecAggregation10MinStart;
        private AggregationData _ReactivePower10MinAggregation;

        private AggregationData _ApparentPower3SecAggregation;
        private AggregationData _ApparentPower3SecAggregation10MinStart;
        private AggregationData _ApparentPower10MinAggregation;

        private AggregationData _PowerFactor3SecAggregation;
        private AggregationData _PowerFactor3SecAggregation10MinStart;
        private AggregationData _PowerFactor10MinAggregation;

        // fundamental
        private AggregationData _ActivePowerFundamental3SecAggregation;
        /// <summary>
        /// The fundamental triples follow the whole-signal pattern but are fed from the fundamental
        /// value fields.
        /// </summary>
        private AggregationData _ActivePowerFundamental3SecAggregation10MinStart;
        private AggregationData _ActivePowerFundamental10MinAggregation;

        private AggregationData _ReactivePowerFundamental3SecAggregation;
        private AggregationData _ReactivePowerFundamental3SecAggregation10MinStart;
        private AggregationData _ReactivePowerFundamental10MinAggregation;

        private AggregationData _ApparentPowerFundamental3SecAggregation;
        private AggregationData _ApparentPowerFundamental3SecAggregation10MinStart;
        private AggregationData _ApparentPowerFundamental10MinAggregation;

        private AggregationData _PowerFactorFundamental3SecAggregation;
        private AggregationData _PowerFactorFundamental3SecAggregation10MinStart;
        private AggregationData _PowerFactorFundamental10MinAggregation;

        // harmonics
        private AggregationData _HarmonicsActivePower3SecAggregation;
        /// <summary>
        /// The harmonics triples follow the same pattern and are fed from the harmonics totals over
        /// orders 2 and up.
        /// </summary>
        private AggregationData _HarmonicsActivePower3SecAggregation10MinStart;
        private AggregationData _HarmonicsActivePower10MinAggregation;

        private AggregationData _HarmonicsReactivePower3SecAggregation;
        private AggregationData _HarmonicsReactivePower3SecAggregation10MinStart;
        private AggregationData _HarmonicsReactivePower10MinAggregation;

        private AggregationData _HarmonicsApparentPower3SecAggregation;
        private AggregationData _HarmonicsApparentPower3SecAggregation10MinStart;
        private AggregationData _HarmonicsApparentPower10MinAggregation;

        private AggregationData _HarmonicsPowerFactor3SecAggregation;
        private AggregationData _HarmonicsPowerFactor3SecAggregation10MinStart;
        private AggregationData _HarmonicsPowerFactor10MinAggregation;

        // harmonic
        private Dictionary<int, AggregationData> _HarmonicActivePower3SecAggregation;        
        /// <summary>
        /// Per-harmonic groups keyed by harmonic number, starting at 1. Index 0 of the value arrays
        /// holds harmonic 1, so key i reads element i - 1.
        /// </summary>
        private Dictionary<int, AggregationData> _HarmonicActivePower3SecAggregation10MinStart;
        /// <summary>
        /// Per-harmonic ten-minute groups keyed by harmonic number. Unlike the 3-second groups they
        /// have no boundary map, and they can be filled by the per-harmonic Initialize, the
        /// all-harmonic Initialize, or both, in which case both paths read the same aggregator.
        /// </summary>
        private Dictionary<int, AggregationData> _HarmonicActivePower10MinAggregation;
        /// <summary>
        /// The reactive per-harmonic maps mirror the active ones, including the boundary map for
        /// 3-second groups and the rule that key i reads element i - 1.
        /// </summary>
        private Dictionary<int, AggregationData> _HarmonicReactivePower3SecAggregation;
        private Dictionary<int, AggregationData> _HarmonicReactivePower3SecAggregation10MinStart;
        private Dictionary<int, AggregationData> _HarmonicReactivePower10MinAggregation;

        // Needed Flags
        private bool _ActivePowerValid;
        /// <summary>
        /// The reactive Valid flag is set only after the sign-and-magnitude step, never when the
        /// raw cross term is summed. That is how the later steps tell a raw sum that still needs
        /// finishing from a value that is done.
        /// </summary>
        private bool _ReactivePowerValid;
        private bool _ApparentPowerValid;
        private bool _PowerFactorValid;
        private bool _ActivePowerFundamentalValid;
        private bool _ReactivePowerFundamentalValid;
        private bool _ApparentPowerFundamentalValid;
        private bool _PowerFactorFundamentalValid;
        private bool _HarmonicsActivePowerValid;
        private bool _HarmonicsReactivePowerValid;
        private bool _HarmonicsApparentPowerValid;
        private bool _HarmonicsPowerFactorValid;
        /// <summary>
        /// One flag covers the whole array, so every harmonic in it is recomputed together within a
        /// group, never one harmonic at a time.
        /// </summary>
        private bool _ActivePowerSingleHarmonicValid;
        private bool _ReactivePowerSingleHarmonicValid;

        // basic
        private SummaryDataClassA _SummaryDataActivePower;
        /// <summary>
        /// Needed flags decide what the Calculate methods compute. Initialize calls and the public
        /// setters turn them on; only InitializeNeededFlags or a setter turns them off.
        /// </summary>
        private bool _IsActivePowerNeeded;
        private SummaryDataClassA _SummaryDataReactivePower;
        private bool _IsReactivePowerNeeded;
        private SummaryDataClassA _SummaryDataApparentPower;
        private bool _IsApparentPowerNeeded;
        private SummaryDataClassA _SummaryDataPowerFactor;
        private bool _IsPowerFactorNeeded;

        // fundamental
        private SummaryDataClassA _SummaryDataActivePowerFundamental;
        private bool _IsActivePowerFundamentalNeeded;
        private SummaryDataClassA _SummaryDataReactivePowerFundamental;
        private bool _IsReactivePowerFundamentalNeeded;
        private SummaryDataClassA _SummaryDataApparentPowerFundamental;
        private bool _IsApparentPowerFundamentalNeeded;
        private SummaryDataClassA _SummaryDataPowerFactorFundamental;
        private bool _IsPowerFactorFundamentalNeeded;

        // harmonics
        private SummaryDataClassA _SummaryDataHarmonicsActivePower;
        private bool _IsHarmonicsActivePowerNeeded;
        private SummaryDataClassA _SummaryDataHarmonicsReactivePower;
        private bool _IsHarmonicsReactivePowerNeeded;
        private SummaryDataClassA _SummaryDataHarmonicsApparentPower;
        private bool _IsHarmonicsApparentPowerNeeded;
        private SummaryDataClassA _SummaryDataHarmonicsPowerFactor;
        private bool _IsHarmonicsPowerFactorNeeded;

        // harmonic
        private Dictionary<int, SummaryDataClassA> _SummaryDataActivePowerSingleHarmonic;
        /// <summary>
        /// Set by every Initialize call that reads the active array: the single-harmonic,
        /// all-harmonic and per-harmonic aggregation paths. While it is true, the Calculate methods
        /// fill the array in each group.
        /// </summary>
        private bool _IsActivePowerSingleHarmonicNeeded;
        /// <summary>
        /// Set only by the per-harmonic Initialize path. The all-harmonic path sets the Needed flag
        /// but not this one, so the per-key SummUp loop runs only when per-harmonic summaries
        /// exist.
        /// </summary>
        private bool _IsSummUpActivePowerSingleHarmonic;
        /// <summary>
        /// Keyed by harmonic number. The SummUp loop passes each key to
        /// SummUpReactivePowerSingleHarmonic, which reads element key - 1 of the reactive array.
        /// </summary>
        private Dictionary<int, SummaryDataClassA> _SummaryDataReactivePowerSingleHarmonic;
        private bool _IsReactivePowerSingleHarmonicNeeded;
        private bool _IsSummUpReactivePowerSingleHarmonic;

        /// <summary>
        /// Created only by the matching all-harmonic Initialize and null otherwise; the getters
        /// return them without a check.
        /// </summary>
        private SummaryDataHarmonicClassA _SummaryDataActivePowerAllHarmonic;
        private SummaryDataHarmonicClassA _SummaryDataReactivePowerAllHarmonic;

        // inter harmonic
        private Dictionary<int, SummaryDataClassA> _SummaryDataInterHarmonicAngle;
        /// <summary>
        /// Set by either inter-harmonic Initialize. While it is true, CalculateWithoutAggregation
        /// asks both signals for inter-harmonic data and fills the angle map. Among the
        /// suppress-mode methods, only CalculateWithoutAggregationInSuppressMode reaches that step.
        /// </summary>
        private bool _IsInterHarmonicAngleNeeded;
        /// <summary>
        /// Set only by the per-number Initialize, so the per-number SummUp loop runs only when
        /// per-number summaries exist. The all-angle path sums through its own base delegate
        /// instead.
        /// </summary>
        private bool _IsSummUpInterHarmonicAngle;
        /// <summary>
        /// Receives all 512 angles of a group as one list through its base delegate.
        /// </summary>
        private SummaryDataHarmonicClassA _SummaryDataInterHarmonicAngleAll;

        // aggregation
        // basic
        private SummaryDataAggregation _SummaryDataActivePower3SecAggregation;
        /// <summary>
        /// Once set, an aggregation Needed flag also selects the matching call in
        /// CalculateAggregation and stops a repeated Initialize from replacing the aggregator or
        /// registering its delegate again.
        /// </summary>
        private bool _IsActivePower3SecAggregationNeeded;
        private SummaryDataAggregation _SummaryDataActivePower10MinAggregation;
        private bool _IsActivePower10MinAggregationNeeded;

        private SummaryDataAggregation _SummaryDataReactivePower3SecAggregation;
        private bool _IsReactivePower3SecAggregationNeeded;
        private SummaryDataAggregation _SummaryDataReactivePower10MinAggregation;
        private bool _IsReactivePower10MinAggregationNeeded;

        private SummaryDataAggregation _SummaryDataApparentPower3SecAggregation;
        private bool _IsApparentPower3SecAggregationNeeded;
        private SummaryDataAggregation _SummaryDataApparentPower10MinAggregation;
        private bool _IsApparentPower10MinAggregationNeeded;

        private SummaryDataAggregation _SummaryDataPowerFactor3SecAggregation;
        private bool _IsPowerFactor3SecAggregationNeeded;
        private SummaryDataAggregation _SummaryDataPowerFactor10MinAggregation;
        private bool _IsPowerFactor10MinAggregationNeeded;

        // fundamental
        private SummaryDataAggregation _SummaryDataActivePowerFundamental3SecAggregation;
        private bool _IsActivePowerFundamental3SecAggregationNeeded;
        private SummaryDataAggregation _SummaryDataActivePowerFundamental10MinAggregation;
        private bool _IsActivePowerFundamental10MinAggregationNeeded;

        private SummaryDataAggregation _SummaryDataReactivePowerFundamental3SecAggregation;
        private bool _IsReactivePowerFundamental3SecAggregationNeeded;
        private SummaryDataAggregation _SummaryDataReactivePowerFundamental10MinAggregation;
        private bool _IsReactivePowerFundamental10MinAggregationNeeded;

        private SummaryDataAggregation _SummaryDataApparentPowerFundamental3SecAggregation;
        private bool _IsApparentPowerFundamental3SecAggregationNeeded;
        private SummaryDataAggregation _SummaryDataApparentPowerFundamental10MinAggregation;
        private bool _IsApparentPowerFundamental10MinAggregationNeeded;

        private SummaryDataAggregation _SummaryDataPowerFactorFundamental3SecAggregation;
        private bool _IsPowerFactorFundamental3SecAggregationNeeded;
        private SummaryDataAggregation _SummaryDataPowerFactorFundamental10MinAggregation;
        private bool _IsPowerFactorFundamental10MinAggregationNeeded;

        // harmonics
        private SummaryDataAggregation _SummaryDataHarmonicsActivePower3SecAggregation;
        private bool _IsHarmonicsActivePower3SecAggregationNeeded;
        private SummaryDataAggregation _SummaryDataHarmonicsActivePower10MinAggregation;
        private bool _IsHarmonicsActivePower10MinAggregationNeeded;

        private SummaryDataAggregation _SummaryDataHarmonicsReactivePower3SecAggregation;
        private bool _IsHarmonicsReactivePower3SecAggregationNeeded;
        private SummaryDataAggregation _SummaryDataHarmonicsReactivePower10MinAggregation;
        private bool _IsHarmonicsReactivePower10MinAggregationNeeded;

        private SummaryDataAggregation _SummaryDataHarmonicsApparentPower3SecAggregation;
        private bool _IsHarmonicsApparentPower3SecAggregationNeeded;
        private SummaryDataAggregation _SummaryDataHarmonicsApparentPower10MinAggregation;
        private bool _IsHarmonicsApparentPower10MinAggregationNeeded;

        private SummaryDataAggregation _SummaryDataHarmonicsPowerFactor3SecAggregation;
        private bool _IsHarmonicsPowerFactor3SecAggregationNeeded;
        private SummaryDataAggregation _SummaryDataHarmonicsPowerFactor10MinAggregation;
        private bool _IsHarmonicsPowerFactor10MinAggregationNeeded;

        // harmonic
        private Dictionary<int, SummaryDataAggregation> _SummaryDataHarmonicActivePower3SecAggregation;
        /// <summary>
        /// Set by both the per-harmonic and the all-harmonic Initialize. It decides whether
        /// CalculateHarmonic3SecAggregation feeds the per-harmonic groups, whichever path created
        /// them.
        /// </summary>
        private bool _IsHarmonicActivePower3SecAggregationNeeded;
        /// <summary>
        /// Set only by the per-harmonic Initialize, so the SummUp loops walk the per-harmonic
        /// summary map only once that map exists.
        /// </summary>
        private bool _IsSummUpHarmonicActivePower3SecAggregation;
        private Dictionary<int, SummaryDataAggregation> _SummaryDataHarmonicActivePower10MinAggregation;
        private bool _IsHarmonicActivePower10MinAggregationNeeded;
        private bool _IsSummUpHarmonicActivePower10MinAggregation;

        private Dictionary<int, SummaryDataAggregation> _SummaryDataHarmonicReactivePower3SecAggregation;
        private bool _IsHarmonicReactivePower3SecAggregationNeeded;
        private bool _IsSummUpHarmonicReactivePower3SecAggregation;
        private Dictionary<int, SummaryDataAggregation> _SummaryDataHarmonicReactivePower10MinAggregation;
        private bool _IsHarmonicReactivePower10MinAggregationNeeded;
        private bool _IsSummUpHarmonicReactivePower10MinAggregation;

        /// <summary>
        /// Closed by delegates that treat harmonic 1's group as the measure of when every
        /// harmonic's group is full, and take its timestamps for the whole list.
        /// </summary>
        private SummaryDataHarmonicAggregation _SummaryDataAllHarmonicActivePower3SecAggregation;
        private SummaryDataHarmonicAggregation _SummaryDataAllHarmonicActivePower10MinAggregation;
        private SummaryDataHarmonicAggregation _SummaryDataAllHarmonicReactivePower3SecAggregation;
        private SummaryDataHarmonicAggregation _SummaryDataAllHarmonicReactivePower10MinAggregation;

        #endregion

        /// <summary>
        /// The nominal frequency is taken from the voltage signal only. The current signal is
        /// assumed to share it and to have a harmonics vector of the same layout.
        /// </summary>
        public SignalDataPowerClassA(SignalDataBaseClassA VoltageData, SignalDataBaseClassA CurrentData)
        {
            // Nothing else is read from the signals here. Spectra, RMS values, durations and
            // timestamps are read from each signal's BaseData whenever a Calculate or SummUp
            // method runs.
            _VoltageDataSignal = VoltageData;
            _CurrentDataSignal = CurrentData;

            // For 50 Hz the fundamental sits at bin pair 10 and the second harmonic at 20, which
            // is 5 Hz bins. For 60 Hz they sit at 12 and 24.
            _SystemFrequency = VoltageData.FrequencyNominal;

            if (_SystemFrequency == BaseFrequency.Freq50Hz)
            {
                // MAX_NUMBER_OF_HARMONICS sizes the value arrays and bounds every harmonic loop.
                // At 50 Hz the single-harmonic loop reads up to element 20 * 50 = 1000 and its
                // partner 1001, so each harmonics vector needs at least 1002 floats.
                MAX_NUMBER_OF_HARMONICS = SignalDataPowerClassA.MAX_HARMONICS_IN_50HZ;

                _IndexOfFundamental = 10;
                _IndexOfHarmonicGreaterThanFundamental = 20;
            }
            else if (_SystemFrequency == BaseFrequency.Freq60Hz)
            {
                // At 60 Hz the last element read is 24 * 42 = 1008 and its partner 1009, so each
                // harmonics vector needs at least 1010 floats. The harmonics totals loop ends at
                // the same element.
                MAX_NUMBER_OF_HARMONICS = SignalDataPowerClassA.MAX_HARMONICS_IN_60HZ;

                _IndexOfFundamental = 12;
                _IndexOfHarmonicGreaterThanFundamental = 24;
            }

            // Valid flags are not initialized here. They start false by the field defaults until
            // NextGroup calls InitializeValidate.
            _DoFlush = false;
            // No method here clears this flag once a suppress-mode call has set it, so the wait
            // for a 10-minute start happens at most once for each object.
            _Found10MinDataForAggregation = false;

            // Must run before any Initialize call, because those calls set these flags and add
            // delegates to the sets created here.
            InitializeNeededFlags();
            InitializeDelegates();
        }

        /// <summary>
        /// Must be called before Calculate for each new group. Otherwise the Valid flags still hold
        /// from the previous group and stale values get reused.
        /// </summary>
        public void NextGroup()
        {
            // Only the Valid flags are cleared. The stored values, the per-harmonic arrays and
            // every open aggregation group carry over into the next group.
            InitializeValidate();
        }

        /// <summary>
        /// Order matters. The power values must be computed before the aggregations below read
        /// them, and the single-harmonic values before the per-harmonic aggregations read their
        /// arrays.
        /// </summary>
        public void Calculate()
        {
            CalculateWithoutAggregation();
            CalculateAggregation();
        }

        /// <summary>
        /// Each family works on its own value fields and Valid flags, so no family here reads
        /// another family's result and any of them can run alone, as CalculateForTriplePhase does.
        /// </summary>
        public void CalculateWithoutAggregation()
        {
            CalculatePower(_IsActivePowerNeeded, 
                           _IsReactivePowerNeeded,
                           _IsApparentPowerNeeded,
                           _IsPowerFactorNeeded);

            CalculatePowerFundamental(_IsActivePowerFundamentalNeeded,
                                      _IsReactivePowerFundamentalNeeded,
                                      _IsApparentPowerFundamentalNeeded,
                                      _IsPowerFactorFundamentalNeeded);

            CalculatePowerHarmonics(_IsHarmonicsActivePowerNeeded,
                                    _IsHarmonicsReactivePowerNeeded,
                                    _IsHarmonicsApparentPowerNeeded,
                                    _IsHarmonicsPowerFactorNeeded);

            CalculateSingleHarmonic(_IsActivePowerSingleHarmonicNeeded,
                                    _IsReactivePowerSingleHarmonicNeeded);

            // The angles feed only summaries. No aggregation reads them, which is why
            // CalculateAggregation has no angle step.
            CalcultaeInterHarmonicAngle(_IsInterHarmonicAngleNeeded);
        }

        /// <summary>
        /// Adds this group's values to the open groups of each family, using the voltage signal's
        /// start and end times. Nothing is computed here, so the value fields must already hold
        /// this group's results from CalculateWithoutAggregation or an equivalent call.
        /// </summary>
        public void CalculateAggregation()
        {
            // Every aggregation of a group is fed from the Needed flags. An aggregation always
            // forces its source value's Needed flag on when it is initialized, so that value is
            // computed above.
            bool _Do3SecAggregation = (_IsActivePower3SecAggregationNeeded ||
                                      _IsReactivePower3SecAggregationNeeded ||
                                      _IsApparentPower3SecAggregationNeeded ||
                                      _IsPowerFactor3SecAggregationNeeded);

            bool _Do10MinAggregation = (_IsActivePower10MinAggregationNeeded ||
                                       _IsReactivePower10MinAggregationNeeded ||
                                       _IsApparentPower10MinAggregationNeeded ||
                                       _IsPowerFactor10MinAggregationNeeded);

            // The called methods also return at once when all four of their flags are false, so
            // this check only saves the call.
            if (_Do3SecAggregation == true)
            {
                Calculate3SecAggregation(_IsActivePower3SecAggregationNeeded,
                                         _IsReactivePower3SecAggregationNeeded,
                                         _IsApparentPower3SecAggregationNeeded,
                                         _IsPowerFactor3SecAggregationNeeded);
            }

            if (_Do10MinAggregation == true)
            {
                Calculate10MinAggregation(_IsActivePower10MinAggregationNeeded,
                                          _IsReactivePower10MinAggregationNeeded,
                                          _IsApparentPower10MinAggregationNeeded,
                                          _IsPowerFactor10MinAggregationNeeded);
            }

            // The fundamental and harmonics families below repeat the same pair of checks with
            // their own flags and their own aggregation methods.
            bool _Do3SecAggregationFundamental = (_IsActivePowerFundamental3SecAggregationNeeded ||
                                                 _IsReactivePowerFundamental3SecAggregationNeeded ||
                                                 _IsApparentPowerFundamental3SecAggregationNeeded ||
                                                 _IsPowerFactorFundamental3SecAggregationNeeded);

            bool _Do10MinAggregationFundamental = (_IsActivePowerFundamental10MinAggregationNeeded ||
                                                  _IsReactivePowerFundamental10MinAggregationNeeded ||
                                                  _IsApparentPowerFundamental10MinAggregationNeeded ||
                                                  _IsPowerFactorFundamental10MinAggregationNeeded);

            if (_Do3SecAggregationFundamental == true)
            {
                CalculateFundamental3SecAggregation(_IsActivePowerFundamental3SecAggregationNeeded,
                                                    _IsReactivePowerFundamental3SecAggregationNeeded,
                                                    _IsApparentPowerFundamental3SecAggregationNeeded,
                                                    _IsPowerFactorFundamental3SecAggregationNeeded);
            }

            if (_Do10MinAggregationFundamental == true)
            {
                CalculateFundamental10MinAggregation(_IsActivePowerFundamental10MinAggregationNeeded,
                                                     _IsReactivePowerFundamental10MinAggregationNeeded,
                                                     _IsApparentPowerFundamental10MinAggregationNeeded,
                                                     _IsPowerFactorFundamental10MinAggregationNeeded);
            }

            bool _Do3SecAggregationHarmonics = (_IsHarmonicsActivePower3SecAggregationNeeded ||
                                               _IsHarmonicsReactivePower3SecAggregationNeeded ||
                                               _IsHarmonicsApparentPower3SecAggregationNeeded ||
                                               _IsHarmonicsPowerFactor3SecAggregationNeeded);

            bool _Do10MinAggregationHarmonics = (_IsHarmonicsActivePower10MinAggregationNeeded ||
                                                _IsHarmonicsReactivePower10MinAggregationNeeded ||
                                                _IsHarmonicsApparentPower10MinAggregationNeeded ||
                                                _IsHarmonicsPowerFactor10MinAggregationNeeded);

            if (_Do3SecAggregationHarmonics == true)
            {
                CalculateHarmonics3SecAggregation(_IsHarmonicsActivePower3SecAggregationNeeded,
                                                  _IsHarmonicsReactivePower3SecAggregationNeeded,
                                                  _IsHarmonicsApparentPower3SecAggregationNeeded,
                                                  _IsHarmonicsPowerFactor3SecAggregationNeeded);
            }

            if (_Do10MinAggregationHarmonics == true)
            {
                CalculateHarmonics10MinAggregation(_IsHarmonicsActivePower10MinAggregationNeeded,
                                                   _IsHarmonicsReactivePower10MinAggregationNeeded,
                                                   _IsHarmonicsApparentPower10MinAggregationNeeded,
                                                   _IsHarmonicsPowerFactor10MinAggregationNeeded);
            }

            // Only active and reactive power exist per harmonic; there is no per-harmonic apparent
            // power or power factor to aggregate.
            bool _Do3SecAggregationHarmonic = (_IsHarmonicActivePower3SecAggregationNeeded ||
                                              _IsHarmonicReactivePower3SecAggregationNeeded);

            bool _Do10MinAggregationHarmonic = (_IsHarmonicActivePower10MinAggregationNeeded ||
                                               _IsHarmonicReactivePower10MinAggregationNeeded);

            // CalculateHarmonic3SecAggregation walks the registered keys, so a set flag whose map
            // holds no keys adds nothing.
            if (_Do3SecAggregationHarmonic == true)
            {
                CalculateHarmonic3SecAggregation(_IsHarmonicActivePower3SecAggregationNeeded,
                                                 _IsHarmonicReactivePower3SecAggregationNeeded);
            }

            // The ten-minute per-harmonic step also walks only registered keys and has no boundary
            // groups to update.
            if (_Do10MinAggregationHarmonic == true)
            {
                CalculateHarmonic10MinAggregation(_IsHarmonicActivePower10MinAggregationNeeded,
                                                  _IsHarmonicReactivePower10MinAggregationNeeded);
            }
        }

        /// <summary>
        /// Used while output is suppressed. Nothing is aggregated until a group starts at a
        /// 10-minute boundary on both signals, so the first 10-minute interval is a whole one.
        /// </summary>
        public void CalculateInSuppressMode()
        {
            // The flag latches. Once both signals start a group on a 10-minute boundary, later
            // groups are processed even when they do not start on one. A boundary seen on only one
            // of the two signals does not count.
            if ((_VoltageDataSignal.BaseData.IsStartAt10Min == true) &&
                (_CurrentDataSignal.BaseData.IsStartAt10Min == true))
            {
                _Found10MinDataForAggregation = true;
            }

            if (_Found10MinDataForAggregation == true)
            {
                // Inter-harmonic angles are not computed in this mode. Harmonics totals are
                // computed so the harmonics aggregations below add this group's values.
                CalculatePower(_IsActivePowerNeeded,
                               _IsReactivePowerNeeded,
                               _IsApparentPowerNeeded,
                               _IsPowerFactorNeeded);

                CalculatePowerHarmonics(_IsHarmonicsActivePowerNeeded,
                                        _IsHarmonicsReactivePowerNeeded,
                                        _IsHarmonicsApparentPowerNeeded,
                                        _IsHarmonicsPowerFactorNeeded);

                // The single-harmonic values are computed here, before the per-harmonic
                // aggregations below read them.
                CalculateSingleHarmonic(_IsActivePowerSingleHarmonicNeeded,
                                        _IsReactivePowerSingleHarmonicNeeded);

                // The fundamental values are computed after the harmonics here, unlike in
                // CalculateWithoutAggregation. The families use separate fields, so this order
                // changes no result.
                CalculatePowerFundamental(_IsActivePowerFundamentalNeeded,
                                          _IsReactivePowerFundamentalNeeded,
                                          _IsApparentPowerFundamentalNeeded,
                                          _IsPowerFactorFundamentalNeeded);
                                          
                // From here on the steps match CalculateAggregation one for one.
                bool _Do3SecAggregation = (_IsActivePower3SecAggregationNeeded ||
                                          _IsReactivePower3SecAggregationNeeded ||
                                          _IsApparentPower3SecAggregationNeeded ||
                                          _IsPowerFactor3SecAggregationNeeded);

                bool _Do10MinAggregation = (_IsActivePower10MinAggregationNeeded ||
                                           _IsReactivePower10MinAggregationNeeded ||
                                           _IsApparentPower10MinAggregationNeeded ||
                                           _IsPowerFactor10MinAggregationNeeded);

                if (_Do3SecAggregation == true)
                {
                    Calculate3SecAggregation(_IsActivePower3SecAggregationNeeded,
                                             _IsReactivePower3SecAggregationNeeded,
                                             _IsApparentPower3SecAggregationNeeded,
                                             _IsPowerFactor3SecAggregationNeeded);
                }

                if (_Do10MinAggregation == true)
                {
                    Calculate10MinAggregation(_IsActivePower10MinAggregationNeeded,
                                              _IsReactivePower10MinAggregationNeeded,
                                              _IsApparentPower10MinAggregationNeeded,
                                              _IsPowerFactor10MinAggregationNeeded);
                }

                // Fundamental aggregation checks, identical to those in CalculateAggregation.
                bool _Do3SecAggregationFundamental = (_IsActivePowerFundamental3SecAggregationNeeded ||
                                                     _IsReactivePowerFundamental3SecAggregationNeeded ||
                                                     _IsApparentPowerFundamental3SecAggregationNeeded ||
                                                     _IsPowerFactorFundamental3SecAggregationNeeded);

                bool _Do10MinAggregationFundamental = (_IsActivePowerFundamental10MinAggregationNeeded ||
                                                      _IsReactivePowerFundamental10MinAggregationNeeded ||
                                                      _IsApparentPowerFundamental10MinAggregationNeeded ||
                                                      _IsPowerFactorFundamental10MinAggregationNeeded);

                if (_Do3SecAggregationFundamental == true)
                {
                    CalculateFundamental3SecAggregation(_IsActivePowerFundamental3SecAggregationNeeded,
                                                        _IsReactivePowerFundamental3SecAggregationNeeded,
                                                        _IsApparentPowerFundamental3SecAggregationNeeded,
                                                        _IsPowerFactorFundamental3SecAggregationNeeded);
                }

                if (_Do10MinAggregationFundamental == true)
                {
                    CalculateFundamental10MinAggregation(_IsActivePowerFundamental10MinAggregationNeeded,
                                                         _IsReactivePowerFundamental10MinAggregationNeeded,
                                                         _IsApparentPowerFundamental10MinAggregationNeeded,
                                                         _IsPowerFactorFundamental10MinAggregationNeeded);
                }

                // Harmonics aggregation checks, identical to those in CalculateAggregation.
                bool _Do3SecAggregationHarmonics = (_IsHarmonicsActivePower3SecAggregationNeeded ||
                                                   _IsHarmonicsReactivePower3SecAggregationNeeded ||
                                                   _IsHarmonicsApparentPower3SecAggregationNeeded ||
                                                   _IsHarmonicsPowerFactor3SecAggregationNeeded);

                bool _Do10MinAggregationHarmonics = (_IsHarmonicsActivePower10MinAggregationNeeded ||
                                                    _IsHarmonicsReactivePower10MinAggregationNeeded ||
                                                    _IsHarmonicsApparentPower10MinAggregationNeeded ||
                                                    _IsHarmonicsPowerFactor10MinAggregationNeeded);

                if (_Do3SecAggregationHarmonics == true)
                {
                    CalculateHarmonics3SecAggregation(_IsHarmonicsActivePower3SecAggregationNeeded,
                                                      _IsHarmonicsReactivePower3SecAggregationNeeded,
                                                      _IsHarmonicsApparentPower3SecAggregationNeeded,
                                                      _IsHarmonicsPowerFactor3SecAggregationNeeded);
                }

                if (_Do10MinAggregationHarmonics == true)
                {
                    CalculateHarmonics10MinAggregation(_IsHarmonicsActivePower10MinAggregationNeeded,
                                                       _IsHarmonicsReactivePower10MinAggregationNeeded,
                                                       _IsHarmonicsApparentPower10MinAggregationNeeded,
                                                       _IsHarmonicsPowerFactor10MinAggregationNeeded);
                }

                // Per-harmonic aggregation checks; they need the single-harmonic arrays filled
                // above in this same call.
                bool _Do3SecAggregationHarmonic = (_IsHarmonicActivePower3SecAggregationNeeded ||
                                                  _IsHarmonicReactivePower3SecAggregationNeeded);

                bool _Do10MinAggregationHarmonic = (_IsHarmonicActivePower10MinAggregationNeeded ||
                                                   _IsHarmonicReactivePower10MinAggregationNeeded);

                if (_Do3SecAggregationHarmonic == true)
                {
                    CalculateHarmonic3SecAggregation(_IsHarmonicActivePower3SecAggregationNeeded,
                                                     _IsHarmonicReactivePower3SecAggregationNeeded);
                }

                if (_Do10MinAggregationHarmonic == true)
                {
                    CalculateHarmonic10MinAggregation(_IsHarmonicActivePower10MinAggregationNeeded,
                                                      _IsHarmonicReactivePower10MinAggregationNeeded);
                }
            }
        }

        /// <summary>
        /// Detects the 10-minute start for the split suppress-mode path.
        /// CalculateAggregationInSuppressMode only reads the flag, so this method must run first
        /// for the same group, or a group that opens the first interval would not be aggregated.
        /// </summary>
        public void CalculateWithoutAggregationInSuppressMode()
        {
            if ((_VoltageDataSignal.BaseData.IsStartAt10Min == true) &&
                (_CurrentDataSignal.BaseData.IsStartAt10Min == true))
            {
                _Found10MinDataForAggregation = true;
            }

            if (_Found10MinDataForAggregation == true)
            {
                // Unlike CalculateInSuppressMode, this path also computes inter-harmonic angles
                // when they are needed.
                CalculateWithoutAggregation();
            }
        }

        /// <summary>
        /// Checks no boundary itself; it relies on the flag set by the other suppress-mode methods.
        /// </summary>
        public void CalculateAggregationInSuppressMode()
        {
            if (_Found10MinDataForAggregation == true)
            {
                CalculateAggregation();
            }
        }

        /// <summary>
        /// Computes only the whole-signal, fundamental and harmonics power values. There is no
        /// single harmonic, no inter-harmonic angle and no aggregation, for callers that combine
        /// three phases themselves.
        /// </summary>
        public void CalculateForTriplePhase()
        {
            // The Valid flags still apply, so a call after Calculate in the same group reuses the
            // values already computed, and Calculate after this call reuses them too.
            CalculatePower(_IsActivePowerNeeded,
                           _IsReactivePowerNeeded,
                           _IsApparentPowerNeeded,
                           _IsPowerFactorNeeded);

            CalculatePowerFundamental(_IsActivePowerFundamentalNeeded,
                                      _IsReactivePowerFundamentalNeeded,
                                      _IsApparentPowerFundamentalNeeded,
                                      _IsPowerFactorFundamentalNeeded);

            CalculatePowerHarmonics(_IsHarmonicsActivePowerNeeded,
                                    _IsHarmonicsReactivePowerNeeded,
                                    _IsHarmonicsApparentPowerNeeded,
                                    _IsHarmonicsPowerFactorNeeded);
        }

        /// <summary>
        /// Closes one group. The base summaries get this group's values weighted by its duration in
        /// seconds. The aggregation delegates then close any 3-second or 10-minute group that has
        /// become full.
        /// </summary>
        public void SummUp()
        {
            // Read once. The getter throws when the voltage and current group durations differ,
            // which stops the summary before anything has been summed.
            double TheCurrentGroupDuration = CurrentGroupDurationInSeconds;
            
            // Base Data
            foreach (delegate_SummUpBaseParameters d in _BaseDelegetas)
            {
                // Each base delegate reads a value field left by the last Calculate, so this
                // group's values must be computed before SummUp, or the previous group's values
                // are summed with this group's duration.
                d(TheCurrentGroupDuration);
            }

            // SummUp harmonic needed
            // harmonic
            if (_IsSummUpActivePowerSingleHarmonic == true)
            {
                // Keys come from the summary map, so only registered harmonics are summed, each
                // from element key - 1 of the active array.
                foreach (int harmonicNum in _SummaryDataActivePowerSingleHarmonic.Keys)
                {
                    SummUpActivePowerSingleHarmonic(harmonicNum, TheCurrentGroupDuration);
                }
            }

            // reactive
            if (_IsSummUpReactivePowerSingleHarmonic == true)
            {
                foreach (int harmonicNum in _SummaryDataReactivePowerSingleHarmonic.Keys)
                {
                    // Reactive harmonics are summed the same way, from the reactive array.
                    SummUpReactivePowerSingleHarmonic(harmonicNum, TheCurrentGroupDuration);
                }
            }

            // inter harmonic
            if (_IsSummUpInterHarmonicAngle == true)
            {
                foreach (int interharmonicNum in _SummaryDataInterHarmonicAngle.Keys)
                {
                    SummUpInterHarmonicAngle(interharmonicNum, TheCurrentGroupDuration);
                }
            }
            
            // Aggregation
            foreach (delegate_SummUpAggregationParameters d in _AggregationDelegetas)
            {
                // Aggregation delegates run after the base summaries and before the per-harmonic
                // closes below. An all-harmonic delegate leaves a harmonic's group in place when
                // that harmonic has its own summary, so the close below can still read and reset
                // it.
                d();
            }

            // SummUp harmonic Aggregation needed
            // harmonic
            if (_IsSummUpHarmonicActivePower3SecAggregation == true)
            {
                foreach (int harmonicNum in _SummaryDataHarmonicActivePower3SecAggregation.Keys)
                {
                    // Per-harmonic closes are private and run only from loops like this, once per
                    // key of the summary map.
                    SummUpHarmonicActivePower3SecAggregation(harmonicNum);
                }
            }

            if (_IsSummUpHarmonicActivePower10MinAggregation == true)
            {
                foreach (int harmonicNum in _SummaryDataHarmonicActivePower10MinAggregation.Keys)
                {
                    SummUpHarmonicActivePower10MinAggregation(harmonicNum);
                }
            }

            // reactive
            if (_IsSummUpHarmonicReactivePower3SecAggregation == true)
            {
                foreach (int harmonicNum in _SummaryDataHarmonicReactivePower3SecAggregation.Keys)
                {
                    SummUpHarmonicReactivePower3SecAggregation(harmonicNum);
                }
            }

            if (_IsSummUpHarmonicReactivePower10MinAggregation == true)
            {
                foreach (int harmonicNum in _SummaryDataHarmonicReactivePower10MinAggregation.Keys)
                {
                    SummUpHarmonicReactivePower10MinAggregation(harmonicNum);
                }
            }
        }

        /// <summary>
        /// Base summaries are skipped in suppress mode. Only aggregations are closed, and only
        /// after the first 10-minute start has been seen.
        /// </summary>
        public void SummUpInSuppressMode()
        {
            if (_Found10MinDataForAggregation == true)
            {
                // Aggregation
                foreach (delegate_SummUpAggregationParameters d in _AggregationDelegetas)
                {
                    // No duration is read in this mode, so a mismatch between the voltage and
                    // current durations does not throw here as it does in SummUp.
                    d();
                }

                // SummUp harmonic Aggregation needed
                // harmonic
                if (_IsSummUpHarmonicActivePower3SecAggregation == true)
                {
                    foreach (int harmonicNum in _SummaryDataHarmonicActivePower3SecAggregation.Keys)
                    {
                        SummUpHarmonicActivePower3SecAggregation(harmonicNum);
                    }
                }

                if (_IsSummUpHarmonicActivePower10MinAggregation == true)
                {
                    foreach (int harmonicNum in _SummaryDataHarmonicActivePower10MinAggregation.Keys)
                    {
                        SummUpHarmonicActivePower10MinAggregation(harmonicNum);
                    }
                }

                // reactive
                if (_IsSummUpHarmonicReactivePower3SecAggregation == true)
                {
                    foreach (int harmonicNum in _SummaryDataHarmonicReactivePower3SecAggregation.Keys)
                    {
                        SummUpHarmonicReactivePower3SecAggregation(harmonicNum);
                    }
                }

                if (_IsSummUpHarmonicReactivePower10MinAggregation == true)
                {
                    foreach (int harmonicNum in _SummaryDataHarmonicReactivePower10MinAggregation.Keys)
                    {
                        SummUpHarmonicReactivePower10MinAggregation(harmonicNum);
                    }
                }
            }
        }

        /// <summary>
        /// Closes every non-empty aggregation group even if it is not full, as at the end of a
        /// recording. Base summaries are not touched.
        /// </summary>
        public void SummUpFlush()
        {
            // Stays set after this call returns.
            _DoFlush = true;

            // Aggregation
            foreach (delegate_SummUpAggregationParameters d in _AggregationDelegetas)
            {
                // With _DoFlush set, each close method also fires for a partial group that is not
                // empty; an empty group is left alone.
                d();
            }

            // SummUp harmonic Aggregation needed
            // harmonic
            if (_IsSummUpHarmonicActivePower3SecAggregation == true)
            {
                foreach (int harmonicNum in _SummaryDataHarmonicActivePower3SecAggregation.Keys)
                {
                    SummUpHarmonicActivePower3SecAggregation(harmonicNum);
                }
            }

            if (_IsSummUpHarmonicActivePower10MinAggregation == true)
            {
                foreach (int harmonicNum in _SummaryDataHarmonicActivePower10MinAggregation.Keys)
                {
                    SummUpHarmonicActivePower10MinAggregation(harmonicNum);
                }
            }

            // reactive
            if (_IsSummUpHarmonicReactivePower3SecAggregation == true)
            {
                foreach (int harmonicNum in _SummaryDataHarmonicReactivePower3SecAggregation.Keys)
                {
                    SummUpHarmonicReactivePower3SecAggregation(harmonicNum);
                }
            }

            if (_IsSummUpHarmonicReactivePower10MinAggregation == true)
            {
                foreach (int harmonicNum in _SummaryDataHarmonicReactivePower10MinAggregation.Keys)
                {
                    SummUpHarmonicReactivePower10MinAggregation(harmonicNum);
                }
            }
        }

        /// <summary>
        /// Computes total P, Q, S and PF from the interleaved harmonics vectors. Each value is
        /// computed at most once per group.
        /// </summary>
        public void CalculatePower(bool DoActive, bool DoReactive, bool DoApparent, bool DoPowerFactor)
        {
            // Asking for reactive power or power factor pulls in the values they are derived from:
            // Q needs S and P, and PF needs P, Q and S.
            if ((DoActive == false) && (DoReactive == false) && (DoApparent == false) && (DoPowerFactor == false))
            {
                // Returns before any value or Valid flag is touched.
                return;
            }

            if (DoReactive == true)
            {
                DoApparent = true;
                DoActive = true;
            }

            // The power factor takes the sign of Q, and that sign comes only from the pass that
            // sums P and Q together, so Q is forced on here along with P and S.
            if (DoPowerFactor == true)
            {
                DoApparent = true;
                DoActive = true;
                DoReactive = true;
            }
            
            // S is computed before the spectra are read because the reactive step below needs it
            // for the magnitude.
            if ((DoApparent == true) && (_ApparentPowerValid == false))
            {
                // Called with true, false before RMS is read; the harmonics method calls it with
                // false, true before reading HRMS.
                _VoltageDataSignal.CalculateRMSAndHRMS(true, false);
                _CurrentDataSignal.CalculateRMSAndHRMS(true, false);

                // Apparent power is Vrms * Irms. For example, 230 V and 5 A give 1150 VA.
                _ApparentPowerValue = _VoltageDataSignal.RMS * _CurrentDataSignal.RMS;

                _ApparentPowerValid = true;
            }

            // Entered when either P or Q is still missing. If Q is needed, P is summed again in
            // the same pass, because the sign of Q comes from that pass and P is needed for its
            // magnitude.
            if (((DoActive == true) && (_ActivePowerValid == false)) ||
                ((DoReactive == true) && (_ReactivePowerValid == false)))
            {
                // The vectors hold two floats per spectral bin. In the reactive and inter-harmonic
                // formulas below they are used as the in-phase and quadrature parts of that bin.
                float[] voltageHarmonicsVector = _VoltageDataSignal.BaseData.Harmonics;
                float[] currentHarmonicsVector = _CurrentDataSignal.BaseData.Harmonics;

                // Bins are paired by index, so both spectra must have the same length. Only this
                // block checks that; the other power methods index without checking.
                if (voltageHarmonicsVector.Length != currentHarmonicsVector.Length)
                {
                    throw new ArgumentException("Two group harmonics must be with the same size");
                }

                // The loop limit is Length / 2 elements, so only the first half of the vector is
                // summed in both branches.
                if ((DoActive == true) && (DoReactive == true))
                {
                    // Both sums restart at zero because the fields still hold the previous group's
                    // results.
                    _ActivePowerValue = 0;
                    _ReactivePowerValue = 0;

                    // index 0: dc
                    float voltageHarmonicsV0Rms = voltageHarmonicsVector[0];
                    float voltageHarmonicsV1Rms = voltageHarmonicsVector[1];

                    float currentHarmonicsV0Rms = currentHarmonicsVector[0];
                    float currentHarmonicsV1Rms = currentHarmonicsVector[1];

                    // The first pair, elements 0 and 1, adds only to active power. It gives no
                    // reactive part, because the reactive loop starts at element 2.
                    _ActivePowerValue = _ActivePowerValue + (voltageHarmonicsV0Rms * currentHarmonicsV0Rms) + (voltageHarmonicsV1Rms * currentHarmonicsV1Rms);

                    // The the rest of harmonic and inter harmonic
                    for (int i = 2, len = voltageHarmonicsVector.Length / 2; i < len; i += 2)
                    {
                        // For a vector of 2048 floats, len is 1024, so i takes the values 2, 4,
                        // ..., 1022, and 511 bins after the first are summed.
                        float voltageHarmonicRms = voltageHarmonicsVector[i];
                        float voltageInterHarmonicRms = voltageHarmonicsVector[i + 1];
                        float currentHarmonicRms = currentHarmonicsVector[i];
                        float currentInterHarmonicRms = currentHarmonicsVector[i + 1];

                        _ActivePowerValue = _ActivePowerValue + (voltageHarmonicRms * currentHarmonicRms + voltageInterHarmonicRms * currentInterHarmonicRms);
                        // Per bin, Q = Vb*Ia - Va*Ib, the imaginary part of V times the conjugate
                        // of I, with a = element i and b = element i + 1. Only its sign is used
                        // below.
                        _ReactivePowerValue = _ReactivePowerValue + (-(currentInterHarmonicRms) * voltageHarmonicRms + currentHarmonicRms * voltageInterHarmonicRms);
                    }

                    // The reactive Valid flag is left false, so the sign-and-magnitude step below
                    // still runs.
                    _ActivePowerValid = true;
                }
                else if ((DoActive == true) && (DoReactive == false))
                {
                    // This loop starts at element 0, so the first pair is summed inside it; the P
                    // it yields equals the combined branch's P for the same vectors.
                    _ActivePowerValue = 0;

                    for (int i = 0, len = voltageHarmonicsVector.Length / 2; i < len; i += 2)
                    {
                        float voltageHarmonicRms = voltageHarmonicsVector[i];
                        float voltageInterHarmonicRms = voltageHarmonicsVector[i + 1];

                        float currentHarmonicRms = currentHarmonicsVector[i];
                        float currentInterHarmonicRms = currentHarmonicsVector[i + 1];

                        _ActivePowerValue = _ActivePowerValue + (voltageHarmonicRms * currentHarmonicRms + voltageInterHarmonicRms * currentInterHarmonicRms);
                    }

                    _ActivePowerValid = true;
                }
            }

            // Turns the accumulated Q into a sign and takes the magnitude as sqrt(S^2 - P^2). For
            // example, S = 1150 and P = 1000 give |Q| of about 568. A sum of exactly 0 is given
            // the sign +1.
            if ((DoReactive == true) && (_ReactivePowerValid == false))
            {
                // Only the sign of the raw sum is kept; for example a sum of -3.2 becomes -1 and a
                // sum of 0.004 becomes +1.
                if (_ReactivePowerValue != 0)
                {
                    _ReactivePowerValue = Math.Sign(_ReactivePowerValue);
                }
                else
                {
                    _ReactivePowerValue = 1;
                }

                // Saved apart because the field is overwritten with the magnitude next, and the
                // power factor needs the sign alone.
                _ReactivePowerSign = _ReactivePowerValue;

                double vValue = _ApparentPowerValue * _ApparentPowerValue - _ActivePowerValue * _ActivePowerValue;

                // Rounding or disagreeing spectra can make P larger than S. Then the magnitude is
                // set to 0 instead of taking the root of a negative number.
                if (vValue >= 0)
                {
                    _ReactivePowerValue = _ReactivePowerValue * Math.Sqrt(vValue);
                }
                else
                {
                    _ReactivePowerValue = 0;
                }

                // Set only here, so asking for Q after only P was computed in this group runs the
                // combined pass above again and replaces P with the same value.
                _ReactivePowerValid = true;
            }

            // Power factor is |P/S| times the sign of Q. For example, P = 1000, S = 1150 and a
            // negative Q give -0.87. When S is 0 it is NaN.
            if ((DoPowerFactor == true) && (_PowerFactorValid == false))
            {
                if (_ApparentPowerValue != 0)
                {
                    _PowerFactorValue = Math.Abs(_ActivePowerValue / _ApparentPowerValue) * _ReactivePowerSign;
                }
                else
                {
                    _PowerFactorValue = Double.NaN;
                }

                // Set even when the result is NaN, so a group with zero S is not retried within
                // the same group.
                _PowerFactorValid = true;
            }
        }

        /// <summary>
        /// Harmonics P, Q, S and PF work the same way as CalculatePower, but only over harmonic
        /// bins, with S taken from the harmonic RMS of both signals.
        /// </summary>
        public void CalculatePowerHarmonics(bool DoHarmonicsActivePower,
                                           bool DoHarmonicsReactivePower,
                                           bool DoHarmonicsApparentPower,
                                           bool DoHarmonicsPowerFactor)
        {
            if ((DoHarmonicsActivePower == false) && 
                (DoHarmonicsReactivePower == false) &&
                (DoHarmonicsApparentPower == false) && 
                (DoHarmonicsPowerFactor == false))
            {
                return;
            }

            if (DoHarmonicsReactivePower == true)
            {
                DoHarmonicsActivePower = true;
                DoHarmonicsApparentPower = true;
            }

            if (DoHarmonicsPowerFactor == true)
            {
                DoHarmonicsReactivePower = true;
                DoHarmonicsActivePower = true;
                DoHarmonicsApparentPower = true;
            }

            // S for the harmonics is HRMS times HRMS; for example 12 V and 2 A of harmonic RMS
            // give 24 VA.
            if ((DoHarmonicsApparentPower == true) && (_HarmonicsApparentPowerValid == false))
            {
                _VoltageDataSignal.CalculateRMSAndHRMS(false, true);
                _CurrentDataSignal.CalculateRMSAndHRMS(false, true);

                _HarmonicsApparentPowerValue = _VoltageDataSignal.HRMS * _CurrentDataSignal.HRMS;

                _HarmonicsApparentPowerValid = true;
            }

            if (((DoHarmonicsActivePower == true) && (_HarmonicsActivePowerValid == false)) ||
                ((DoHarmonicsReactivePower == true) && (_HarmonicsReactivePowerValid == false)))
            {
                float[] voltageHarmonicsVector = _VoltageDataSignal.BaseData.Harmonics;
                float[] currentHarmonicsVector = _CurrentDataSignal.BaseData.Harmonics;

                if ((DoHarmonicsActivePower == true) && (DoHarmonicsReactivePower == true))
                {
                    _HarmonicsActivePowerValue = 0;
                    _HarmonicsReactivePowerValue = 0;

                    // Starts at 4 * fundamental, which is the second harmonic's element index (2 *
                    // 20 = 40 at 50 Hz). The fundamental itself is skipped.
                    int index = 2 * _IndexOfFundamental;
                    index = index + 2 * _IndexOfFundamental;

                    // k runs from 1 to MAX - 1, so MAX - 1 harmonics are summed, from order 2 to
                    // order MAX, each one stride of 2 * fundamental further on.
                    for (int k = 1; k < MAX_NUMBER_OF_HARMONICS; k++)
                    {
                        // At 50 Hz the loop reads elements 40, 60, ..., 1000 and their partners
                        // 41, 61, ..., 1001, which is 49 harmonics, orders 2 to 50.
                        float voltageHarmonicRms = voltageHarmonicsVector[index];
                        float voltageInterHarmonicRms = voltageHarmonicsVector[index + 1];

                        float currentHarmonicRms = currentHarmonicsVector[index];
                        float currentInterHarmonicRms = currentHarmonicsVector[index + 1];

                        _HarmonicsActivePowerValue = _HarmonicsActivePowerValue + (voltageHarmonicRms * currentHarmonicRms + voltageInterHarmonicRms * currentInterHarmonicRms);
                        _HarmonicsReactivePowerValue = _HarmonicsReactivePowerValue + (-(currentInterHarmonicRms) * voltageHarmonicRms + currentHarmonicRms * voltageInterHarmonicRms);
                        
                        // One harmonic order further on: 20 elements at 50 Hz and 24 at 60 Hz.
                        index = index + 2 * _IndexOfFundamental;
                    }

                    // As in CalculatePower, the reactive Valid flag is left false for the sign
                    // step below.
                    _HarmonicsActivePowerValid = true;
                }
                else if ((DoHarmonicsActivePower == true) && (DoHarmonicsReactivePower == false))
                {
                    _HarmonicsActivePowerValue = 0;

                    int index = 2 * _IndexOfFundamental;
                    index = index + 2 * _IndexOfFundamental;

                    for (int k = 1; k < MAX_NUMBER_OF_HARMONICS; k++)
                    {
                        float voltageHarmonicRms = voltageHarmonicsVector[index];
                        float voltageInterHarmonicRms = voltageHarmonicsVector[index + 1];

                        float currentHarmonicRms = currentHarmonicsVector[index];
                        float currentInterHarmonicRms = currentHarmonicsVector[index + 1];

                        _HarmonicsActivePowerValue = _HarmonicsActivePowerValue + (voltageHarmonicRms * currentHarmonicRms + voltageInterHarmonicRms * currentInterHarmonicRms);
                        // The cross term in this active-only branch goes into the power factor
                        // field, not the reactive one. When a power factor is requested, the
                        // reactive branch above is taken instead and the power factor is
                        // recomputed below.
                        _HarmonicsPowerFactorValue = _HarmonicsPowerFactorValue + (-(currentInterHarmonicRms) * voltageHarmonicRms + currentHarmonicRms * voltageInterHarmonicRms);

                        index = index + 2 * _IndexOfFundamental;
                    }

                    _HarmonicsActivePowerValid = true;
                }
            }

            if ((DoHarmonicsReactivePower == true) && (_HarmonicsReactivePowerValid == false))
            {
                if (_HarmonicsReactivePowerValue != 0)
                {
                    _HarmonicsReactivePowerValue = Math.Sign(_HarmonicsReactivePowerValue);
                }
                else
                {
                    _HarmonicsReactivePowerValue = 1;
                }

                // Read only by the harmonics power factor below.
                _ReactivePowerHarmonicsSign = _HarmonicsReactivePowerValue;

                double vValue = _HarmonicsApparentPowerValue * _HarmonicsApparentPowerValue - _HarmonicsActivePowerValue * _HarmonicsActivePowerValue;

                if (vValue >= 0)
                {
                    _HarmonicsReactivePowerValue = _HarmonicsReactivePowerValue * Math.Sqrt(vValue);
                }
                else
                {
                    _HarmonicsReactivePowerValue = 0;
                }

                _HarmonicsReactivePowerValid = true;
            }

            if ((DoHarmonicsPowerFactor == true) && (_HarmonicsPowerFactorValid == false))
            {
                if (_HarmonicsApparentPowerValue != 0)
                {
                    // For example P = 10 and S = 24 give |P/S| of about 0.42, carrying the sign of
                    // the harmonics Q.
                    _HarmonicsPowerFactorValue = Math.Abs(_HarmonicsActivePowerValue / _HarmonicsApparentPowerValue) * _ReactivePowerHarmonicsSign;
                }
                else
                {
                    _HarmonicsPowerFactorValue = Double.NaN;
                }

                _HarmonicsPowerFactorValid = true;
            }
        }

        /// <summary>
        /// Fundamental P, Q, S and PF come from the single bin at 2 * fundamental. S uses the
        /// fundamental RMS of both signals.
        /// </summary>
        public void CalculatePowerFundamental(bool DoActivePower,
                                             bool DoReactivePower,
                                             bool DoApparent,
                                             bool DoPowerFactor)
        {
            if ((DoActivePower == false) && 
                (DoReactivePower == false) && 
                (DoApparent == false) && 
                (DoPowerFactor == false))
            {
                return;
            }

            if (DoReactivePower == true)
            {
                DoApparent = true;
                DoActivePower = true;
            }

            if (DoPowerFactor == true)
            {
                DoApparent = true;
                DoActivePower = true;
                DoReactivePower = true;
            }

            if ((DoApparent == true) && (_ApparentPowerFundamentalValid == false))
            {
                // Same call as for the total S; the fundamental RMS values are read afterwards.
                _VoltageDataSignal.CalculateRMSAndHRMS(true, false);
                _CurrentDataSignal.CalculateRMSAndHRMS(true, false);

                // For example 229 V and 4.8 A of fundamental RMS give about 1099 VA.
                _ApparentPowerFundamentalValue = _VoltageDataSignal.RMSFundamental * _CurrentDataSignal.RMSFundamental;

                _ApparentPowerFundamentalValid = true;
            }

            // Read on every call that gets this far, even when every requested value is already
            // valid.
            float[] voltageHarmonicsVector = _VoltageDataSignal.BaseData.Harmonics;
            float[] currentHarmonicsVector = _CurrentDataSignal.BaseData.Harmonics;

            // These three blocks cover every combination of P and Q requested or already valid, so
            // each is computed at most once. Only the first two set the active Valid flag.
            if ((DoActivePower == true) && (_ActivePowerFundamentalValid == false))
            {
                // First case: P and Q are both still missing, so one read of the bin fills both
                // fields.
                if ((DoReactivePower == true) && (_ReactivePowerFundamentalValid == false))
                {
                    // At 50 Hz this is element 20 with its partner 21; at 60 Hz, 24 with 25.
                    int index = 2 * _IndexOfFundamental;

                    float voltageHarmonicRms = voltageHarmonicsVector[index];
                    float voltageInterHarmonicRms = voltageHarmonicsVector[index + 1];

                    float currentHarmonicRms = currentHarmonicsVector[index];
                    float currentInterHarmonicRms = currentHarmonicsVector[index + 1];

                    // For example in-phase parts 325 for voltage and 7 for current, with
                    // quadrature parts 0 and -2, give P = 325 * 7 + 0 * -2 = 2275 and a raw Q of 2
                    // * 325 + 7 * 0 = 650, so Q gets the sign +1.
                    _ActivePowerFundamentalValue = voltageHarmonicRms * currentHarmonicRms + voltageInterHarmonicRms * currentInterHarmonicRms;
                    _ReactivePowerFundamentalValue = (-(currentInterHarmonicRms) * voltageHarmonicRms + currentHarmonicRms * voltageInterHarmonicRms);

                    // Only P is marked valid; Q becomes valid in the sign step further down.
                    _ActivePowerFundamentalValid = true;
                }
            }

            if ((DoActivePower == true) && (_ActivePowerFundamentalValid == false))
            {
                // Second case: only P is wanted, or Q is already final, so the reactive field is
                // left untouched.
                if ((DoReactivePower == false) || (_ReactivePowerFundamentalValid == true))
                {
                    int index = 2 * _IndexOfFundamental;

                    float voltageHarmonicRms = voltageHarmonicsVector[index];
                    float voltageInterHarmonicRms = voltageHarmonicsVector[index + 1];

                    float currentHarmonicRms = currentHarmonicsVector[index];
                    float currentInterHarmonicRms = currentHarmonicsVector[index + 1];

                    _ActivePowerFundamentalValue = voltageHarmonicRms * currentHarmonicRms + voltageInterHarmonicRms * currentInterHarmonicRms;

                    _ActivePowerFundamentalValid = true;
                }
            }

            // Reached when the reactive value is still missing after P is already valid. The raw
            // cross term is stored so that the sign step below can use it.
            if ((DoActivePower == false) || (_ActivePowerFundamentalValid == true))
            {
                if ((DoReactivePower == true) && (_ReactivePowerFundamentalValid == false))
                {
                    int index = 2 * _IndexOfFundamental;

                    float voltageHarmonicRms = voltageHarmonicsVector[index];
                    float voltageInterHarmonicRms = voltageHarmonicsVector[index + 1];

                    float currentHarmonicRms = currentHarmonicsVector[index];
                    float currentInterHarmonicRms = currentHarmonicsVector[index + 1];

                    _ReactivePowerFundamentalValue = (-(currentInterHarmonicRms) * voltageHarmonicRms + currentHarmonicRms * voltageInterHarmonicRms);
                }
            }

            // Same sign and sqrt(S^2 - P^2) magnitude rule as the total reactive power, but built
            // from the fundamental values.
            if ((DoReactivePower == true) && (_ReactivePowerFundamentalValid == false))
            {
                if (_ReactivePowerFundamentalValue != 0)
                {
                    _ReactivePowerFundamentalValue = Math.Sign(_ReactivePowerFundamentalValue);
                }
                else
                {
                    _ReactivePowerFundamentalValue = 1;
                }

                // Read only by the fundamental power factor below.
                _ReactivePowerFundamentalSign = _ReactivePowerFundamentalValue;

                double vValue = _ApparentPowerFundamentalValue * _ApparentPowerFundamentalValue - _ActivePowerFundamentalValue * _ActivePowerFundamentalValue;

                if (vValue >= 0)
                {
                    _ReactivePowerFundamentalValue = _ReactivePowerFundamentalValue * Math.Sqrt(vValue);
                }
                else
                {
                    _ReactivePowerFundamentalValue = 0;
                }

                _ReactivePowerFundamentalValid = true;
            }

            if ((DoPowerFactor == true) && (_PowerFactorFundamentalValid == false))
            {
                if (_ApparentPowerFundamentalValue != 0)
                {
                    // For example P = 1000 and S = 1099 give about 0.91, carrying the sign of the
                    // fundamental Q.
                    _PowerFactorFundamentalValue = Math.Abs(_ActivePowerFundamentalValue / _ApparentPowerFundamentalValue) * _ReactivePowerFundamentalSign;
                }
                else
                {
                    _PowerFactorFundamentalValue = Double.NaN;
                }

                _PowerFactorFundamentalValid = true;
            }
        }

        /// <summary>
        /// Fills the per-harmonic arrays. Element i holds harmonic order i + 1, read at element
        /// index 2 * fundamental * (i + 1). The arrays must have been allocated by an Initialize
        /// call before any flag here is true.
        /// </summary>
        public void CalculateSingleHarmonic(bool DoActivePowerSingleHarmonic, bool DoReactivePowerSingleHarmonic)
        {
            if ((DoActivePowerSingleHarmonic == false) && (DoReactivePowerSingleHarmonic == false))
            {
                return;
            }

            float[] voltageHarmonicsVector = _VoltageDataSignal.BaseData.Harmonics;
            float[] currentHarmonicsVector = _CurrentDataSignal.BaseData.Harmonics;

            // Three cases, as in the fundamental method: both arrays in one pass, then active
            // only, then reactive only.
            if ((DoActivePowerSingleHarmonic == true) && (_ActivePowerSingleHarmonicValid == false))
            {
                if ((DoReactivePowerSingleHarmonic == true) && (_ReactivePowerSingleHarmonicValid == false))
                {
                    // At 50 Hz, i = 0 reads element 20, harmonic 1, and i = 49 reads element 1000,
                    // harmonic 50.
                    int index = 2 * _IndexOfFundamental;

                    // Unlike the harmonics totals, this starts at the fundamental, so element 0 is
                    // harmonic 1.
                    for (int i = 0; i < MAX_NUMBER_OF_HARMONICS; i++)
                    {
                        float voltageHarmonicRms = voltageHarmonicsVector[index];
                        float voltageInterHarmonicRms = voltageHarmonicsVector[index + 1];

                        float currentHarmonicRms = currentHarmonicsVector[index];
                        float currentInterHarmonicRms = currentHarmonicsVector[index + 1];

                        // Unlike the totals, a single harmonic's reactive value stays the raw
                        // cross product of its bin, with no sign-and-magnitude step.
                        _ActivePowerSingleHarmonicValue[i] = voltageHarmonicRms * currentHarmonicRms + voltageInterHarmonicRms * currentInterHarmonicRms;
                        _ReactivePowerSingleHarmonicValue[i] = -(currentInterHarmonicRms) * voltageHarmonicRms + currentHarmonicRms * voltageInterHarmonicRms;

                        index = index + 2 * _IndexOfFundamental;
                    }

                    // Setting both flags here makes the two blocks below skip.
                    _ActivePowerSingleHarmonicValid = true;
                    _ReactivePowerSingleHarmonicValid = true;
                }
            }

            if ((DoActivePowerSingleHarmonic == true) && (_ActivePowerSingleHarmonicValid == false))
            {
                // Taken when only the active array is wanted, or when the reactive array is
                // already filled for this group.
                if ((DoReactivePowerSingleHarmonic == false) || (_ReactivePowerSingleHarmonicValid == true))
                {
                    int index = 2 * _IndexOfFundamental;

                    for (int i = 0; i < MAX_NUMBER_OF_HARMONICS; i++)
                    {
                        float voltageHarmonicRms = voltageHarmonicsVector[index];
                        float voltageInterHarmonicRms = voltageHarmonicsVector[index + 1];

                        float currentHarmonicRms = currentHarmonicsVector[index];
                        float currentInterHarmonicRms = currentHarmonicsVector[index + 1];

                        _ActivePowerSingleHarmonicValue[i] = voltageHarmonicRms * currentHarmonicRms + voltageInterHarmonicRms * currentInterHarmonicRms;

                        index = index + 2 * _IndexOfFundamental;
                    }

                    _ActivePowerSingleHarmonicValid = true;
                }
            }

            if ((DoActivePowerSingleHarmonic == false) || (_ActivePowerSingleHarmonicValid == true))
            {
                // Fills the reactive array alone once the active one is final or not wanted.
                if ((DoReactivePowerSingleHarmonic == true) && (_ReactivePowerSingleHarmonicValid == false))
                {
                    int index = 2 * _IndexOfFundamental;

                    for (int i = 0; i < MAX_NUMBER_OF_HARMONICS; i++)
                    {
                        float voltageHarmonicRms = voltageHarmonicsVector[index];
                        float voltageInterHarmonicRms = voltageHarmonicsVector[index + 1];

                        float currentHarmonicRms = currentHarmonicsVector[index];
                        float currentInterHarmonicRms = currentHarmonicsVector[index + 1];

                        _ReactivePowerSingleHarmonicValue[i] = (-(currentInterHarmonicRms) * voltageHarmonicRms + currentHarmonicRms * voltageInterHarmonicRms);

                        index = index + 2 * _IndexOfFundamental;
                    }

                    _ReactivePowerSingleHarmonicValid = true;
                }
            }
        }

        /// <summary>
        /// The angle for each registered inter-harmonic is the voltage angle minus the current
        /// angle. Each number must also be present in both signals' angle dictionaries, or the
        /// lookup throws.
        /// </summary>
        public void CalcultaeInterHarmonicAngle(bool DoInterHarmonicAngle)
        {
            if (DoInterHarmonicAngle == false)
            {
                return;
            }

            // Both signals recompute their inter-harmonic data, with all three arguments true,
            // before their angle maps are read.
            _VoltageDataSignal.CalculateInterHarmonic(true, true, true);
            _CurrentDataSignal.CalculateInterHarmonic(true, true, true);

            Dictionary<int, double> vAngle = _VoltageDataSignal.InterHarmonicAngle;
            Dictionary<int, double> cAngle = _CurrentDataSignal.InterHarmonicAngle;

            // A copy of the keys, because assigning through the indexer while enumerating the live
            // Keys collection throws in .NET Framework.
            List<int> interHarmonicNumberCollectoin = new List<int>(_InterHarmonicVoltageCurrentAngle.Keys);

            // Only numbers registered here are computed, even when the signals' maps hold more.
            foreach (int interHarmonicNumber in interHarmonicNumberCollectoin)
            {
                double vangle = vAngle[interHarmonicNumber];
                double cangle = cAngle[interHarmonicNumber];

                // Angles are subtracted as they are, with no wrapping into a range; for example 10
                // and 350 give -340.
                double angle = vangle - cangle;

                _InterHarmonicVoltageCurrentAngle[interHarmonicNumber] = angle;
            }
        }

        /// <summary>
        /// Adds this group's values to the 3-second groups. A 10-minute boundary inside a non-empty
        /// 3-second group opens a parallel group that starts at that boundary.
        /// </summary>
        private void Calculate3SecAggregation(bool DoActive, 
            bool DoReactive, 
            bool DoApparent, 
            bool DoPowerFactor)
        {
            if ((DoActive == false) && (DoReactive == false) && (DoApparent == false) && (DoPowerFactor == false))
            {
                return;
            }

            if (DoActive == true)
            {
                // ja jesam na pocetku 10 min intervala ili sam na sredini intervala
                if ((IsBaseDataStartAt10Min == true) && (_ActivePower3SecAggregation.IsEmpty == false))
                {
                    // Replaces any pending boundary group. Its contents are discarded if the
                    // earlier one was never handed over.
                    _ActivePower3SecAggregation10MinStart = new ArithmeticThreeSecondsAggregation();

                    _ActivePower3SecAggregation10MinStart.AddValue(_ActivePowerValue, BaseDataStartTime, BaseDataEndTime);
                }
                else if (_ActivePower3SecAggregation10MinStart != null)
                {
                    // Once open, the boundary group receives every later value until
                    // SummUpActivePower3SecAggregation hands it over and sets it back to null.
                    _ActivePower3SecAggregation10MinStart.AddValue(_ActivePowerValue, BaseDataStartTime, BaseDataEndTime);
                }

                // The current value is added to the main group as well, so the closing 3-second
                // group also covers the group that crosses the boundary.
                _ActivePower3SecAggregation.AddValue(_ActivePowerValue, 
                                                     BaseDataStartTime,
                                                     BaseDataEndTime);
            }

            // Reactive, apparent and power-factor values follow the same boundary rule, each with
            // its own main and boundary group.
            if (DoReactive == true)
            {
                // ja jesam na pocetku 10 min intervala ili sam na sredini intervala
                if ((IsBaseDataStartAt10Min == true) && (_ReactivePower3SecAggregation.IsEmpty == false))
                {
                    _ReactivePower3SecAggregation10MinStart = new ArithmeticThreeSecondsAggregation();

                    _ReactivePower3SecAggregation10MinStart.AddValue(_ReactivePowerValue, BaseDataStartTime, BaseDataEndTime);
                }
                else if (_ReactivePower3SecAggregation10MinStart != null)
                {
                    _ReactivePower3SecAggregation10MinStart.AddValue(_ReactivePowerValue, BaseDataStartTime, BaseDataEndTime);
                }

                _ReactivePower3SecAggregation.AddValue(_ReactivePowerValue,
                                                       BaseDataStartTime,
                                                       BaseDataEndTime);
            }

            if (DoApparent == true)
            {
                // ja jesam na pocetku 10 min intervala ili sam na sredini intervala
                if ((IsBaseDataStartAt10Min == true) && (_ApparentPower3SecAggregation.IsEmpty == false))
                {
                    _ApparentPower3SecAggregation10MinStart = new ArithmeticThreeSecondsAggregation();

                    _ApparentPower3SecAggregation10MinStart.AddValue(_ApparentPowerValue, BaseDataStartTime, BaseDataEndTime);
                }
                else if (_ApparentPower3SecAggregation10MinStart != null)
                {
                    _ApparentPower3SecAggregation10MinStart.AddValue(_ApparentPowerValue, BaseDataStartTime, BaseDataEndTime);
                }

                _ApparentPower3SecAggregation.AddValue(_ApparentPowerValue,
                                                       BaseDataStartTime,
                                                       BaseDataEndTime);
            }

            if (DoPowerFactor == true)
            {
                // ja jesam na pocetku 10 min intervala ili sam na sredini intervala
                if ((IsBaseDataStartAt10Min == true) && (_PowerFactor3SecAggregation.IsEmpty == false))
                {
                    _PowerFactor3SecAggregation10MinStart = new ArithmeticThreeSecondsAggregation();

                    _PowerFactor3SecAggregation10MinStart.AddValue(_PowerFactorValue, BaseDataStartTime, BaseDataEndTime);
                }
                else if (_PowerFactor3SecAggregation10MinStart != null)
                {
                    _PowerFactor3SecAggregation10MinStart.AddValue(_PowerFactorValue, BaseDataStartTime, BaseDataEndTime);
                }

                _PowerFactor3SecAggregation.AddValue(_PowerFactorValue,
                                                     BaseDataStartTime,
                                                     BaseDataEndTime);
            }
        }

        /// <summary>
        /// No boundary twin here: each value goes straight into the ten-minute group, which reports
        /// by itself when it is full.
        /// </summary>
        private void Calculate10MinAggregation(bool DoActive, bool DoReactive, bool DoApparent, bool DoPowerFactor)
        {
            if ((DoActive == false) && (DoReactive == false) && (DoApparent == false) && (DoPowerFactor == false))
            {
                return;
            }

            if (DoActive == true)
            {
                _ActivePower10MinAggregation.AddValue(_ActivePowerValue,
                                                      BaseDataStartTime,
                                                      BaseDataEndTime);
            }

            if (DoReactive == true)
            {
                _ReactivePower10MinAggregation.AddValue(_ReactivePowerValue,
                                                        BaseDataStartTime,
                                                        BaseDataEndTime);
            }

            if (DoApparent == true)
            {
                _ApparentPower10MinAggregation.AddValue(_ApparentPowerValue,
                                                        BaseDataStartTime,
                                                        BaseDataEndTime);
            }

            if (DoPowerFactor == true)
            {
                _PowerFactor10MinAggregation.AddValue(_PowerFactorValue,
                                                      BaseDataStartTime,
                                                      BaseDataEndTime);
            }
        }

        /// <summary>
        /// Fundamental version of Calculate3SecAggregation, with the same boundary rule for each
        /// value.
        /// </summary>
        private void CalculateFundamental3SecAggregation(bool DoActive, 
            bool DoReactive, 
            bool DoApparent, 
            bool DoPowerFactor)
        {
            if ((DoActive == false) && (DoReactive == false) && (DoApparent == false) && (DoPowerFactor == false))
            {
                return;
            }

            if (DoActive == true)
            {
                // ja jesam na pocetku 10 min intervala ili sam na sredini intervala
                if ((IsBaseDataStartAt10Min == true) && (_ActivePowerFundamental3SecAggregation.IsEmpty == false))
                {
                    _ActivePowerFundamental3SecAggregation10MinStart = new ArithmeticThreeSecondsAggregation();

                    _ActivePowerFundamental3SecAggregation10MinStart.AddValue(_ActivePowerFundamentalValue, BaseDataStartTime, BaseDataEndTime);
                }
                else if (_ActivePowerFundamental3SecAggregation10MinStart != null)
                {
                    _ActivePowerFundamental3SecAggregation10MinStart.AddValue(_ActivePowerFundamentalValue, BaseDataStartTime, BaseDataEndTime);
                }

                _ActivePowerFundamental3SecAggregation.AddValue(_ActivePowerFundamentalValue,
                                                                BaseDataStartTime,
                                                                BaseDataEndTime);
            }

            if (DoReactive == true)
            {
                // ja jesam na pocetku 10 min intervala ili sam na sredini intervala
                if ((IsBaseDataStartAt10Min == true) && (_ReactivePowerFundamental3SecAggregation.IsEmpty == false))
                {
                    _ReactivePowerFundamental3SecAggregation10MinStart = new ArithmeticThreeSecondsAggregation();

                    _ReactivePowerFundamental3SecAggregation10MinStart.AddValue(_ReactivePowerFundamentalValue, BaseDataStartTime, BaseDataEndTime);
                }
                else if (_ReactivePowerFundamental3SecAggregation10MinStart != null)
                {
                    _ReactivePowerFundamental3SecAggregation10MinStart.AddValue(_ReactivePowerFundamentalValue, BaseDataStartTime, BaseDataEndTime);
                }

                _ReactivePowerFundamental3SecAggregation.AddValue(_ReactivePowerFundamentalValue,
                                                                  BaseDataStartTime,
                                                                  BaseDataEndTime);
            }

            if (DoApparent == true)
            {
                // ja jesam na pocetku 10 min intervala ili sam na sredini intervala
                if ((IsBaseDataStartAt10Min == true) && (_ApparentPowerFundamental3SecAggregation.IsEmpty == false))
                {
                    _ApparentPowerFundamental3SecAggregation10MinStart = new ArithmeticThreeSecondsAggregation();

                    _ApparentPowerFundamental3SecAggregation10MinStart.AddValue(_ApparentPowerFundamentalValue, BaseDataStartTime, BaseDataEndTime);
                }
                else if (_ApparentPowerFundamental3SecAggregation10MinStart != null)
                {
                    _ApparentPowerFundamental3SecAggregation10MinStart.AddValue(_ApparentPowerFundamentalValue, BaseDataStartTime, BaseDataEndTime);
                }

                _ApparentPowerFundamental3SecAggregation.AddValue(_ApparentPowerFundamentalValue,
                                                                  BaseDataStartTime,
                                                                  BaseDataEndTime);
            }

            if (DoPowerFactor == true)
            {
                // ja jesam na pocetku 10 min intervala ili sam na sredini intervala
                if ((IsBaseDataStartAt10Min == true) && (_PowerFactorFundamental3SecAggregation.IsEmpty == false))
                {
                    _PowerFactorFundamental3SecAggregation10MinStart = new ArithmeticThreeSecondsAggregation();

                    _PowerFactorFundamental3SecAggregation10MinStart.AddValue(_PowerFactorFundamentalValue, BaseDataStartTime, BaseDataEndTime);
                }
                else if (_PowerFactorFundamental3SecAggregation10MinStart != null)
                {
                    _PowerFactorFundamental3SecAggregation10MinStart.AddValue(_PowerFactorFundamentalValue, BaseDataStartTime, BaseDataEndTime);
                }

                _PowerFactorFundamental3SecAggregation.AddValue(_PowerFactorFundamentalValue,
                                                                BaseDataStartTime,
                                                                BaseDataEndTime);
            }
        }

        /// <summary>
        /// Fundamental version of Calculate10MinAggregation; values go straight into the ten-minute
        /// groups.
        /// </summary>
        private void CalculateFundamental10MinAggregation(bool DoActive, bool DoReactive, bool DoApparent, bool DoPowerFactor)
        {
            if ((DoActive == false) && (DoReactive == false) && (DoApparent == false) && (DoPowerFactor == false))
            {
                return;
            }

            if (DoActive == true)
            {
                _ActivePowerFundamental10MinAggregation.AddValue(_ActivePowerFundamentalValue,
                                                                 BaseDataStartTime,
                                                                 BaseDataEndTime);
            }

            if (DoReactive == true)
            {
                _ReactivePowerFundamental10MinAggregation.AddValue(_ReactivePowerFundamentalValue,
                                                                   BaseDataStartTime,
                                                                   BaseDataEndTime);
            }

            if (DoApparent == true)
            {
                _ApparentPowerFundamental10MinAggregation.AddValue(_ApparentPowerFundamentalValue,
                                                                   BaseDataStartTime,
                                                                   BaseDataEndTime);
            }

            if (DoPowerFactor == true)
            {
                _PowerFactorFundamental10MinAggregation.AddValue(_PowerFactorFundamentalValue,
                                                                 BaseDataStartTime,
                                                                 BaseDataEndTime);
            }
        }

        /// <summary>
        /// Harmonics version of Calculate3SecAggregation; it reads the harmonics totals.
        /// </summary>
        private void CalculateHarmonics3SecAggregation(bool DoActive, 
            bool DoReactive, 
            bool DoApparent, 
            bool DoPowerFactor)
        {
            if ((DoActive == false) && (DoReactive == false) && (DoApparent == false) && (DoPowerFactor == false))
            {
                return;
            }

            if (DoActive == true)
            {
                // ja jesam na pocetku 10 min intervala ili sam na sredini intervala
                if ((IsBaseDataStartAt10Min == true) && (_HarmonicsActivePower3SecAggregation.IsEmpty == false))
                {
                    _HarmonicsActivePower3SecAggregation10MinStart = new ArithmeticThreeSecondsAggregation();

                    _HarmonicsActivePower3SecAggregation10MinStart.AddValue(_HarmonicsActivePowerValue, BaseDataStartTime, BaseDataEndTime);
                }
                else if (_HarmonicsActivePower3SecAggregation10MinStart != null)
                {
                    _HarmonicsActivePower3SecAggregation10MinStart.AddValue(_HarmonicsActivePowerValue, BaseDataStartTime, BaseDataEndTime);
                }

                _HarmonicsActivePower3SecAggregation.AddValue(_HarmonicsActivePowerValue,
                                                              BaseDataStartTime,
                                                              BaseDataEndTime);
            }

            if (DoReactive == true)
            {
                // ja jesam na pocetku 10 min intervala ili sam na sredini intervala
                if ((IsBaseDataStartAt10Min == true) && (_HarmonicsReactivePower3SecAggregation.IsEmpty == false))
                {
                    _HarmonicsReactivePower3SecAggregation10MinStart = new ArithmeticThreeSecondsAggregation();

                    _HarmonicsReactivePower3SecAggregation10MinStart.AddValue(_HarmonicsReactivePowerValue, BaseDataStartTime, BaseDataEndTime);
                }
                else if (_HarmonicsReactivePower3SecAggregation10MinStart != null)
                {
                    _HarmonicsReactivePower3SecAggregation10MinStart.AddValue(_HarmonicsReactivePowerValue, BaseDataStartTime, BaseDataEndTime);
                }

                _HarmonicsReactivePower3SecAggregation.AddValue(_HarmonicsReactivePowerValue,
                                                                BaseDataStartTime,
                                                                BaseDataEndTime);
            }

            if (DoApparent == true)
            {
                // ja jesam na pocetku 10 min intervala ili sam na sredini intervala
                if ((IsBaseDataStartAt10Min == true) && (_HarmonicsApparentPower3SecAggregation.IsEmpty == false))
                {
                    _HarmonicsApparentPower3SecAggregation10MinStart = new ArithmeticThreeSecondsAggregation();

                    _HarmonicsApparentPower3SecAggregation10MinStart.AddValue(_HarmonicsApparentPowerValue, BaseDataStartTime, BaseDataEndTime);
                }
                else if (_HarmonicsApparentPower3SecAggregation10MinStart != null)
                {
                    _HarmonicsApparentPower3SecAggregation10MinStart.AddValue(_HarmonicsApparentPowerValue, BaseDataStartTime, BaseDataEndTime);
                }

                _HarmonicsApparentPower3SecAggregation.AddValue(_HarmonicsApparentPowerValue,
                                                                BaseDataStartTime,
                                                                BaseDataEndTime);
            }

            if (DoPowerFactor == true)
            {
                // ja jesam na pocetku 10 min intervala ili sam na sredini intervala
                if ((IsBaseDataStartAt10Min == true) && (_HarmonicsPowerFactor3SecAggregation.IsEmpty == false))
                {
                    _HarmonicsPowerFactor3SecAggregation10MinStart = new ArithmeticThreeSecondsAggregation();

                    _HarmonicsPowerFactor3SecAggregation10MinStart.AddValue(_HarmonicsPowerFactorValue, BaseDataStartTime, BaseDataEndTime);
                }
                else if (_HarmonicsPowerFactor3SecAggregation10MinStart != null)
                {
                    _HarmonicsPowerFactor3SecAggregation10MinStart.AddValue(_HarmonicsPowerFactorValue, BaseDataStartTime, BaseDataEndTime);
                }

                _HarmonicsPowerFactor3SecAggregation.AddValue(_HarmonicsPowerFactorValue,
                                                              BaseDataStartTime,
                                                              BaseDataEndTime);
            }
        }

        /// <summary>
        /// Harmonics version of Calculate10MinAggregation.
        /// </summary>
        private void CalculateHarmonics10MinAggregation(bool DoActive, bool DoReactive, bool DoApparent, bool DoPowerFactor)
        {
            if ((DoActive == false) && (DoReactive == false) && (DoApparent == false) && (DoPowerFactor == false))
            {
                return;
            }

            if (DoActive == true)
            {
                _HarmonicsActivePower10MinAggregation.AddValue(_HarmonicsActivePowerValue,
                                                               BaseDataStartTime,
                                                               BaseDataEndTime);
            }

            if (DoReactive == true)
            {
                _HarmonicsReactivePower10MinAggregation.AddValue(_HarmonicsReactivePowerValue,
                                                                 BaseDataStartTime,
                                                                 BaseDataEndTime);
            }

            if (DoApparent == true)
            {
                _HarmonicsApparentPower10MinAggregation.AddValue(_HarmonicsApparentPowerValue,
                                                                 BaseDataStartTime,
                                                                 BaseDataEndTime);
            }

            if (DoPowerFactor == true)
            {
                _HarmonicsPowerFactor10MinAggregation.AddValue(_HarmonicsPowerFactorValue,
                                                               BaseDataStartTime,
                                                               BaseDataEndTime);
            }
        }

        /// <summary>
        /// Only harmonic numbers already registered as keys are updated. The Add branches below
        /// cannot run for those keys, because every key comes from the dictionary being enumerated.
        /// </summary>
        private void CalculateHarmonic3SecAggregation(bool DoActivePower, bool DoReactivePower)
        {
            if ((DoActivePower == false) && (DoReactivePower == false))
            {
                return;
            }

            if (DoActivePower == true)
            {
                // Keys may come from the per-harmonic or the all-harmonic Initialize, which share
                // this map.
                foreach (int i in _HarmonicActivePower3SecAggregation.Keys)
                {
                    // Key 1 reads element 0; with MAX = 50, key 50 reads element 49. Keys outside
                    // 1..MAX get no value at all.
                    if ((i > 0) && (i <= MAX_NUMBER_OF_HARMONICS))
                    {
                        double value = _ActivePowerSingleHarmonicValue[i - 1];

                        // ja jesam na pocetku 10 min intervala ili sam na sredini intervala
                        if ((IsBaseDataStartAt10Min == true) && (_HarmonicActivePower3SecAggregation[i].IsEmpty == false))
                        {
                            if (_HarmonicActivePower3SecAggregation10MinStart.ContainsKey(i) == true)
                            {
                                // Assigning a value to an existing key while enumerating the
                                // dictionary's Keys throws in .NET Framework, so this path only
                                // works when iterating over a copy of the keys.
                                _HarmonicActivePower3SecAggregation10MinStart[i] = new ArithmeticThreeSecondsAggregation();

                                _HarmonicActivePower3SecAggregation10MinStart[i].AddValue(value, BaseDataStartTime, BaseDataEndTime);
                            }
                            else
                            {
                                ArithmeticThreeSecondsAggregation aggregation = new ArithmeticThreeSecondsAggregation();

                                aggregation.AddValue(value, BaseDataStartTime, BaseDataEndTime);

                                _HarmonicActivePower3SecAggregation10MinStart.Add(i, aggregation);
                            }
                        }
                        else if (_HarmonicActivePower3SecAggregation10MinStart.ContainsKey(i) == true)
                        {
                            _HarmonicActivePower3SecAggregation10MinStart[i].AddValue(value, BaseDataStartTime, BaseDataEndTime);
                        }

                        if (_HarmonicActivePower3SecAggregation.ContainsKey(i) == true)
                        {
                            _HarmonicActivePower3SecAggregation[i].AddValue(value,
                                                                            BaseDataStartTime,
                                                                            BaseDataEndTime);
                        }
                        else
                        {
                            ArithmeticThreeSecondsAggregation aggregation = new ArithmeticThreeSecondsAggregation();

                            aggregation.AddValue(value, BaseDataStartTime, BaseDataEndTime);

                            _HarmonicActivePower3SecAggregation.Add(i, aggregation);
                        }
                    }
                }
            }

            if (DoReactivePower == true)
            {
                // Walks the reactive map the same way, but keeps keys outside 1..MAX and gives
                // them NaN.
                foreach (int i in _HarmonicReactivePower3SecAggregation.Keys)
                {
                    double value;

                    // Out-of-range harmonic numbers are added as NaN, unlike the active path,
                    // which skips them.
                    if ((i > 0) && (i <= MAX_NUMBER_OF_HARMONICS))
                    {
                        value = _ReactivePowerSingleHarmonicValue[i - 1];
                    }
                    else
                    {
                        value = Double.NaN;
                    }

                    // ja jesam na pocetku 10 min intervala ili sam na sredini intervala
                    if ((IsBaseDataStartAt10Min == true) && (_HarmonicReactivePower3SecAggregation[i].IsEmpty == false))
                    {
                        if (_HarmonicReactivePower3SecAggregation10MinStart.ContainsKey(i) == true)
                        {
                            _HarmonicReactivePower3SecAggregation10MinStart[i] = new ArithmeticThreeSecondsAggregation();

                            _HarmonicReactivePower3SecAggregation10MinStart[i].AddValue(value, BaseDataStartTime, BaseDataEndTime);
                        }
                        else
                        {
                            ArithmeticThreeSecondsAggregation aggregation = new ArithmeticThreeSecondsAggregation();

                            aggregation.AddValue(value, BaseDataStartTime, BaseDataEndTime);

                            _HarmonicReactivePower3SecAggregation10MinStart.Add(i, aggregation);
                        }
                    }
                    else if (_HarmonicReactivePower3SecAggregation10MinStart.ContainsKey(i) == true)
                    {
                        _HarmonicReactivePower3SecAggregation10MinStart[i].AddValue(value, BaseDataStartTime, BaseDataEndTime);
                    }

                    if (_HarmonicReactivePower3SecAggregation.ContainsKey(i) == true)
                    {
                        _HarmonicReactivePower3SecAggregation[i].AddValue(value,
                                                                          BaseDataStartTime,
                                                                          BaseDataEndTime);
                    }
                    else
                    {
                        ArithmeticThreeSecondsAggregation aggregation = new ArithmeticThreeSecondsAggregation();

                        aggregation.AddValue(value, BaseDataStartTime, BaseDataEndTime);

                        _HarmonicReactivePower3SecAggregation.Add(i, aggregation);
                    }
                }
            }
        }

        /// <summary>
        /// Adds each registered harmonic's value to its 10-minute group. Keys outside 1..MAX are
        /// skipped.
        /// </summary>
        public void CalculateHarmonic10MinAggregation(bool DoActivePower, bool DoReactivePower)
        {
            if ((DoActivePower == false) && (DoReactivePower == false))
            {
                return;
            }

            if (DoActivePower == true)
            {
                // Ten-minute per-harmonic groups have no boundary map, so each value is added
                // directly.
                foreach (int i in _HarmonicActivePower10MinAggregation.Keys)
                {
                    if ((i > 0) && (i <= MAX_NUMBER_OF_HARMONICS))
                    {
                        double value = _ActivePowerSingleHarmonicValue[i - 1];

                        if (_HarmonicActivePower10MinAggregation.ContainsKey(i) == true)
                        {
                            _HarmonicActivePower10MinAggregation[i].AddValue(value,
                                                                   BaseDataStartTime,
                                                                   BaseDataEndTime);
                        }
                        else
                        {
                            ArithmeticTenMinutesAggregation aggregation = new ArithmeticTenMinutesAggregation();

                            aggregation.AddValue(value, BaseDataStartTime, BaseDataEndTime);

                            _HarmonicActivePower10MinAggregation.Add(i, aggregation);
                        }
                    }
                }
            }

            if (DoReactivePower == true)
            {
                // The reactive ten-minute loop skips keys outside 1..MAX, like the active one.
                foreach (int i in _HarmonicReactivePower10MinAggregation.Keys)
                {
                    if ((i > 0) && (i <= MAX_NUMBER_OF_HARMONICS))
                    {
                        double value = _ReactivePowerSingleHarmonicValue[i - 1];

                        if (_HarmonicReactivePower10MinAggregation.ContainsKey(i) == true)
                        {
                            _HarmonicReactivePower10MinAggregation[i].AddValue(value,
                                                                     BaseDataStartTime,
                                                                     BaseDataEndTime);
                        }
                        else
                        {
                            ArithmeticTenMinutesAggregation aggregation = new ArithmeticTenMinutesAggregation();

                            aggregation.AddValue(value, BaseDataStartTime, BaseDataEndTime);

                            _HarmonicReactivePower10MinAggregation.Add(i, aggregation);
                        }
                    }
                }
            }
        }

        

        #region InitailizeSummary

        // Basic
        // ActivePower
        public void InitializeSummaryActivePower(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // The first call creates the summary, turns on the calculation and registers its
            // delegate. Later calls keep all three and only reset the summary and add the
            // attribute.
            if (_SummaryDataActivePower == null)
            {
                _SummaryDataActivePower = new SummaryDataClassA(AvgType);
                // Turns on the active power calculation in Calculate. The value is not summed
                // unless this is true.
                _IsActivePowerNeeded = true;

                delegate_SummUpBaseParameters d = SummUpActivePower;
                _BaseDelegetas.Add(d);
            }

            // Reset and AddAttribute run on every call, including the first.
            _SummaryDataActivePower.Reset();
            _SummaryDataActivePower.AddAttribute(Attribute);
        }

        /// <summary>
        /// Called through the base delegate set with the group duration in seconds; the value is
        /// whatever CalculatePower last stored.
        /// </summary>
        public void SummUpActivePower(double CurrentGroupDuration)
        {
            _SummaryDataActivePower.SummUp(_ActivePowerValue, CurrentGroupDuration);
        }

        // ReactivePower
        public void InitializeSummaryReactivePower(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataReactivePower == null)
            {
                _SummaryDataReactivePower = new SummaryDataClassA(AvgType);
                // Reactive power makes CalculatePower compute S and P as well, but their Needed
                // flags and summaries stay as they were.
                _IsReactivePowerNeeded = true;

                delegate_SummUpBaseParameters d = SummUpReactivePower;
                _BaseDelegetas.Add(d);
            }

            _SummaryDataReactivePower.Reset();
            _SummaryDataReactivePower.AddAttribute(Attribute);
        }

        public void SummUpReactivePower(double CurrentGroupDuration)
        {
            // Sums the signed magnitude, not the raw cross sum.
            _SummaryDataReactivePower.SummUp(_ReactivePowerValue, CurrentGroupDuration);
        }

        // ApparentPower
        public void InitializeSummaryApparentPower(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataApparentPower == null)
            {
                _SummaryDataApparentPower = new SummaryDataClassA(AvgType);
                // Apparent power reads only the two RMS values, not the spectra.
                _IsApparentPowerNeeded = true;

                delegate_SummUpBaseParameters d = SummUpApparentPower;
                _BaseDelegetas.Add(d);
            }

            _SummaryDataApparentPower.Reset();
            _SummaryDataApparentPower.AddAttribute(Attribute);
        }

        public void SummUpApparentPower(double CurrentGroupDuration)
        {
            _SummaryDataApparentPower.SummUp(_ApparentPowerValue, CurrentGroupDuration);
        }

        // PowerFactor
        public void InitializeSummaryPowerFactor(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataPowerFactor == null)
            {
                _SummaryDataPowerFactor = new SummaryDataClassA(AvgType);
                // The power factor pulls P, Q and S into the calculation, though none of them gets
                // a summary from this call.
                _IsPowerFactorNeeded = true;

                delegate_SummUpBaseParameters d = SummUpPowerFactor;
                _BaseDelegetas.Add(d);
            }

            _SummaryDataPowerFactor.Reset();
            _SummaryDataPowerFactor.AddAttribute(Attribute);
        }

        public void SummUpPowerFactor(double CurrentGroupDuration)
        {
            // A group with zero apparent power adds NaN here.
            _SummaryDataPowerFactor.SummUp(_PowerFactorValue, CurrentGroupDuration);
        }

        // Fundamental
        // ActivePower
        public void InitializeSummaryActivePowerFundamental(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataActivePowerFundamental == null)
            {
                _SummaryDataActivePowerFundamental = new SummaryDataClassA(AvgType);
                // The fundamental summaries follow the same pattern and are fed by
                // CalculatePowerFundamental.
                _IsActivePowerFundamentalNeeded = true;

                delegate_SummUpBaseParameters d = SummUpActivePowerFundamental;
                _BaseDelegetas.Add(d);
            }

            _SummaryDataActivePowerFundamental.Reset();
            _SummaryDataActivePowerFundamental.AddAttribute(Attribute);
        }

        public void SummUpActivePowerFundamental(double CurrentGroupDuration)
        {
            // Reads the fundamental P, taken from the single bin at element 2 * fundamental.
            _SummaryDataActivePowerFundamental.SummUp(_ActivePowerFundamentalValue, CurrentGroupDuration);
        }

        // ReactivePower
        public void InitializeSummaryReactivePowerFundamental(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataReactivePowerFundamental == null)
            {
                _SummaryDataReactivePowerFundamental = new SummaryDataClassA(AvgType);
                // The fundamental Q also makes the fundamental S and P computed.
                _IsReactivePowerFundamentalNeeded = true;

                delegate_SummUpBaseParameters d = SummUpReactivePowerFundamental;
                _BaseDelegetas.Add(d);
            }

            _SummaryDataReactivePowerFundamental.Reset();
            _SummaryDataReactivePowerFundamental.AddAttribute(Attribute);
        }

        public void SummUpReactivePowerFundamental(double CurrentGroupDuration)
        {
            // Sums the signed magnitude built from the fundamental S and P.
            _SummaryDataReactivePowerFundamental.SummUp(_ReactivePowerFundamentalValue, CurrentGroupDuration);
        }

        // ApparentPower
        public void InitializeSummaryApparentPowerFundamental(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataApparentPowerFundamental == null)
            {
                _SummaryDataApparentPowerFundamental = new SummaryDataClassA(AvgType);
                // Reads only the fundamental RMS values, not the spectra.
                _IsApparentPowerFundamentalNeeded = true;

                delegate_SummUpBaseParameters d = SummUpApparentPowerFundamental;
                _BaseDelegetas.Add(d);
            }

            _SummaryDataApparentPowerFundamental.Reset();
            _SummaryDataApparentPowerFundamental.AddAttribute(Attribute);
        }

        public void SummUpApparentPowerFundamental(double CurrentGroupDuration)
        {
            _SummaryDataApparentPowerFundamental.SummUp(_ApparentPowerFundamentalValue, CurrentGroupDuration);
        }

        // PowerFactor
        public void InitializeSummaryPowerFactorFundamental(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataPowerFactorFundamental == null)
            {
                _SummaryDataPowerFactorFundamental = new SummaryDataClassA(AvgType);
                // Pulls the fundamental P, Q and S into the calculation.
                _IsPowerFactorFundamentalNeeded = true;

                delegate_SummUpBaseParameters d = SummUpPowerFactorFundamental;
                _BaseDelegetas.Add(d);
            }

            _SummaryDataPowerFactorFundamental.Reset();
            _SummaryDataPowerFactorFundamental.AddAttribute(Attribute);
        }

        public void SummUpPowerFactorFundamental(double CurrentGroupDuration)
        {
            // NaN for a group whose fundamental S is 0.
            _SummaryDataPowerFactorFundamental.SummUp(_PowerFactorFundamentalValue, CurrentGroupDuration);
        }

        // Harmonics
        // ActivePower
        public void InitializeSummaryHarmonicsActivePower(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataHarmonicsActivePower == null)
            {
                _SummaryDataHarmonicsActivePower = new SummaryDataClassA(AvgType);
                // The harmonics summaries are fed by CalculatePowerHarmonics and cover orders 2
                // and up.
                _IsHarmonicsActivePowerNeeded = true;

                delegate_SummUpBaseParameters d = SummUpHarmonicsActivePower;
                _BaseDelegetas.Add(d);
            }

            _SummaryDataHarmonicsActivePower.Reset();
            _SummaryDataHarmonicsActivePower.AddAttribute(Attribute);
        }

        public void SummUpHarmonicsActivePower(double CurrentGroupDuration)
        {
            // Reads the sum over harmonic orders 2 to MAX.
            _SummaryDataHarmonicsActivePower.SummUp(_HarmonicsActivePowerValue, CurrentGroupDuration);
        }

        // ReactivePower
        public void InitializeSummaryHarmonicsReactivePower(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataHarmonicsReactivePower == null)
            {
                _SummaryDataHarmonicsReactivePower = new SummaryDataClassA(AvgType);
                // The harmonics Q also makes the harmonics S and P computed, through the combined
                // loop.
                _IsHarmonicsReactivePowerNeeded = true;

                delegate_SummUpBaseParameters d = SummUpHarmonicsReactivePower;
                _BaseDelegetas.Add(d);
            }

            _SummaryDataHarmonicsReactivePower.Reset();
            _SummaryDataHarmonicsReactivePower.AddAttribute(Attribute);
        }

        public void SummUpHarmonicsReactivePower(double CurrentGroupDuration)
        {
            // Sums the signed magnitude sqrt(S^2 - P^2) of the harmonic values.
            _SummaryDataHarmonicsReactivePower.SummUp(_HarmonicsReactivePowerValue, CurrentGroupDuration);
        }

        // ApparentPower
        public void InitializeSummaryHarmonicsApparentPower(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataHarmonicsApparentPower == null)
            {
                _SummaryDataHarmonicsApparentPower = new SummaryDataClassA(AvgType);
                // Reads only the two HRMS values.
                _IsHarmonicsApparentPowerNeeded = true;

                delegate_SummUpBaseParameters d = SummUpHarmonicsApparentPower;
                _BaseDelegetas.Add(d);
            }

            _SummaryDataHarmonicsApparentPower.Reset();
            _SummaryDataHarmonicsApparentPower.AddAttribute(Attribute);
        }

        public void SummUpHarmonicsApparentPower(double CurrentGroupDuration)
        {
            _SummaryDataHarmonicsApparentPower.SummUp(_HarmonicsApparentPowerValue, CurrentGroupDuration);
        }

        // PowerFactor
        public void InitializeSummaryHarmonicsPowerFactor(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataHarmonicsPowerFactor == null)
            {
                _SummaryDataHarmonicsPowerFactor = new SummaryDataClassA(AvgType);
                // Requesting the harmonics power factor makes CalculatePowerHarmonics take its
                // combined loop, which also fills Q and the sign that the power factor needs.
                _IsHarmonicsPowerFactorNeeded = true;

                delegate_SummUpBaseParameters d = SummUpHarmonicsPowerFactor;
                _BaseDelegetas.Add(d);
            }

            _SummaryDataHarmonicsPowerFactor.Reset();
            _SummaryDataHarmonicsPowerFactor.AddAttribute(Attribute);
        }

        public void SummUpHarmonicsPowerFactor(double CurrentGroupDuration)
        {
            // NaN for a group whose harmonic S is 0.
            _SummaryDataHarmonicsPowerFactor.SummUp(_HarmonicsPowerFactorValue, CurrentGroupDuration);
        }

        // Harmonic
        // ActivePower
        public void InitializeSummaryActivePowerSingleHarmonic(int HarmonicNumber, CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // The first registration allocates the value array and the summary map. Later
            // harmonics reuse them.
            if (_IsActivePowerSingleHarmonicNeeded == false || _SummaryDataActivePowerSingleHarmonic == null)
            {
                // Both flags are set together, so from now on this harmonic family is both
                // calculated and summed by key.
                _IsActivePowerSingleHarmonicNeeded = true;
                _IsSummUpActivePowerSingleHarmonic = true;

                // This replaces any array already allocated by an aggregation Initialize with a
                // new one; any earlier values in it are lost.
                _ActivePowerSingleHarmonicValue = new double[MAX_NUMBER_OF_HARMONICS];
                _SummaryDataActivePowerSingleHarmonic = new Dictionary<int,SummaryDataClassA>();
            }

            // A harmonic registered again keeps its summary object, which is reset below.
            if (_SummaryDataActivePowerSingleHarmonic.Keys.Contains(HarmonicNumber) == false)
            {
                SummaryDataClassA data = new SummaryDataClassA(AvgType);
                _SummaryDataActivePowerSingleHarmonic.Add(HarmonicNumber, data);
            }

            _SummaryDataActivePowerSingleHarmonic[HarmonicNumber].Reset();
            _SummaryDataActivePowerSingleHarmonic[HarmonicNumber].AddAttribute(Attribute);
        }
        
        /// <summary>
        /// Called from the SummUp loop for each registered harmonic, with the group duration in
        /// seconds.
        /// </summary>
        public void SummUpActivePowerSingleHarmonic(int HarmonicNumber, double CurrentGroupDuration)
        {
            double value;

            // There is no lower bound check. A harmonic number of 0 or below indexes at -1 or less
            // and throws.
            if (HarmonicNumber <= _ActivePowerSingleHarmonicValue.Length)
            {
                // Harmonic 3 reads element 2. A number above the array length, such as 51 at 50
                // Hz, gets NaN.
                value = _ActivePowerSingleHarmonicValue[HarmonicNumber - 1];
            }
            else
            {
                value = Double.NaN;
            }

            // The indexer throws for a number with no summary; SummUp avoids that by walking this
            // map's keys.
            _SummaryDataActivePowerSingleHarmonic[HarmonicNumber].SummUp(value, CurrentGroupDuration);
        }

        public void InitializeSummaryActivePowerAllHarmonic(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // The first call allocates a new array, even if another Initialize already made one,
            // and registers one delegate that sums every harmonic at once.
            if (_SummaryDataActivePowerAllHarmonic == null)
            {
                _IsActivePowerSingleHarmonicNeeded = true;

                _ActivePowerSingleHarmonicValue = new double[MAX_NUMBER_OF_HARMONICS];
                _SummaryDataActivePowerAllHarmonic = new SummaryDataHarmonicClassA(AvgType);

                delegate_SummUpBaseParameters d = SummUpActivePowerAllHarmonic;
                _BaseDelegetas.Add(d);
            }

            _SummaryDataActivePowerAllHarmonic.Reset();
            _SummaryDataActivePowerAllHarmonic.AddAttribute(Attribute);
        }

        /// <summary>
        /// Element 0 is a placeholder, so list index n holds harmonic n. The active list uses 0
        /// here while the reactive one uses NaN.
        /// </summary>
        public void SummUpActivePowerAllHarmonic(double CurrentGroupDuration)
        {
            List<double> valueCollection = new List<double>(_ActivePowerSingleHarmonicValue.Length);
            valueCollection.Add(0);
            valueCollection.AddRange(_ActivePowerSingleHarmonicValue);
            
            // At 50 Hz the list has 51 entries, index 0 to 50, with harmonic n at index n.
            _SummaryDataActivePowerAllHarmonic.SummUp(valueCollection, CurrentGroupDuration);
        }

        // ReactivePower
        public void InitializeSummaryReactivePowerSingleHarmonic(int HarmonicNumber, CodesAttribute Attribute, AvgCalculationType AvgType)
        {

            // Same allocation rule as the active per-harmonic path: the array and map are created
            // on the first registration only.
            if (_IsReactivePowerSingleHarmonicNeeded == false || _SummaryDataReactivePowerSingleHarmonic == null)
            {
                _IsReactivePowerSingleHarmonicNeeded = true;
                _IsSummUpReactivePowerSingleHarmonic = true;

                // Same as the active array, this replaces any array an aggregation Initialize
                // allocated earlier.
                _ReactivePowerSingleHarmonicValue = new double[MAX_NUMBER_OF_HARMONICS];
                _SummaryDataReactivePowerSingleHarmonic = new Dictionary<int, SummaryDataClassA>();
            }

            if (_SummaryDataReactivePowerSingleHarmonic.Keys.Contains(HarmonicNumber) == false)
            {
                SummaryDataClassA data = new SummaryDataClassA(AvgType);
                _SummaryDataReactivePowerSingleHarmonic.Add(HarmonicNumber, data);
            }

            _SummaryDataReactivePowerSingleHarmonic[HarmonicNumber].Reset();
            _SummaryDataReactivePowerSingleHarmonic[HarmonicNumber].AddAttribute(Attribute);
        }

        /// <summary>
        /// Mirrors the active version: numbers above the array length get NaN, and the map indexer
        /// throws for an unregistered number.
        /// </summary>
        public void SummUpReactivePowerSingleHarmonic(int HarmonicNumber, double CurrentGroupDuration)
        {
            double value;

            if (HarmonicNumber <= _ReactivePowerSingleHarmonicValue.Length)
            {
                value = _ReactivePowerSingleHarmonicValue[HarmonicNumber - 1];
            }
            else
            {
                value = Double.NaN;
            }

            _SummaryDataReactivePowerSingleHarmonic[HarmonicNumber].SummUp(value, CurrentGroupDuration);
        }

        public void InitializeSummaryReactivePowerAllHarmonic(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // Registers one delegate for the whole reactive array.
            if (_SummaryDataReactivePowerAllHarmonic == null)
            {
                _IsReactivePowerSingleHarmonicNeeded = true;

                _ReactivePowerSingleHarmonicValue = new double[MAX_NUMBER_OF_HARMONICS];
                _SummaryDataReactivePowerAllHarmonic = new SummaryDataHarmonicClassA(AvgType);

                delegate_SummUpBaseParameters d = SummUpReactivePowerAllHarmonic;
                _BaseDelegetas.Add(d);
            }

            _SummaryDataReactivePowerAllHarmonic.Reset();
            _SummaryDataReactivePowerAllHarmonic.AddAttribute(Attribute);
        }

        public void SummUpReactivePowerAllHarmonic(double CurrentGroupDuration)
        {
            // Element 0 is NaN, so list index n holds harmonic n.
            List<double> valueCollection = new List<double>(MAX_NUMBER_OF_HARMONICS);
            valueCollection.Add(Double.NaN);
            valueCollection.AddRange(_ReactivePowerSingleHarmonicValue);
            
            // At 60 Hz the list has 43 entries, index 0 to 42.
            _SummaryDataReactivePowerAllHarmonic.SummUp(valueCollection, CurrentGroupDuration);
        }

        // Inter Harmonic
        public void InitializeSummaryInterHarmonicAngle(int InterHarmonicNumber, CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // The first call creates the angle dictionary. An earlier
            // InitializeSummaryInterHarmonicAngleAll call had already made one, which this
            // replaces, clearing all 512 keys it held.
            if (_IsInterHarmonicAngleNeeded == false)
            {
                _IsInterHarmonicAngleNeeded = true;
                _IsSummUpInterHarmonicAngle = true;

                _InterHarmonicVoltageCurrentAngle = new Dictionary<int, double>();
                _SummaryDataInterHarmonicAngle = new Dictionary<int, SummaryDataClassA>();
            }

            // the voltage and current signals must be initialized for the same inter harmonic
            _VoltageDataSignal.InitializeSummaryInterHarmonicAngle(InterHarmonicNumber, Attribute, AvgType);
            _CurrentDataSignal.InitializeSummaryInterHarmonicAngle(InterHarmonicNumber, Attribute, AvgType);

            // A number seen before keeps its summary and its current angle; only the summary is
            // reset below.
            if (_SummaryDataInterHarmonicAngle.Keys.Contains(InterHarmonicNumber) == false)
            {
                SummaryDataClassA data = new SummaryDataClassA(AvgType);

                _SummaryDataInterHarmonicAngle.Add(InterHarmonicNumber, data);
                // The angle starts as NaN and stays NaN until the angle calculation overwrites it,
                // so a group summed before that records NaN.
                _InterHarmonicVoltageCurrentAngle.Add(InterHarmonicNumber, Double.NaN);
            }

            _SummaryDataInterHarmonicAngle[InterHarmonicNumber].Reset();
            _SummaryDataInterHarmonicAngle[InterHarmonicNumber].AddAttribute(Attribute);
        }

        /// <summary>
        /// Called from the SummUp loop for each registered number.
        /// </summary>
        public void SummUpInterHarmonicAngle(int InterNumber, double CurrentGroupDuration)
        {
            if (_InterHarmonicVoltageCurrentAngle.ContainsKey(InterNumber) == false)
            {
                // An inter-harmonic that was never registered is an error here. It cannot be
                // skipped silently.
                throw new ArgumentException("The inter harmonic " + InterNumber + " was not initialized");
            }

            // The summary map is indexed directly, so a number found in the angle map but missing
            // here also throws.
            SummaryDataClassA data = _SummaryDataInterHarmonicAngle[InterNumber];
            double value = _InterHarmonicVoltageCurrentAngle[InterNumber];

            data.SummUp(value, CurrentGroupDuration);
        }

        public void InitializeSummaryInterHarmonicAngleAll(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // the voltage and current signals must be initialized for all inter harmonics
            _VoltageDataSignal.InitializeSummaryInterHarmonicAngleAll(Attribute, AvgType);
            // Both signals are registered for all inter-harmonics on every call, before anything
            // here is created.
            _CurrentDataSignal.InitializeSummaryInterHarmonicAngleAll(Attribute, AvgType);

            if (_SummaryDataInterHarmonicAngleAll == null)
            {
                _SummaryDataInterHarmonicAngleAll = new SummaryDataHarmonicClassA(AvgType);
                _IsInterHarmonicAngleNeeded = true;

                // This replaces the dictionary the per-number path uses, dropping every angle
                // registered there. The per-number summaries stay, but their next SummUp throws.
                _InterHarmonicVoltageCurrentAngle = new Dictionary<int, double>();

                // Keys 0 to 511 go in ascending order, each NaN until the first angle calculation.
                for (int key = 0; key < SignalDataPowerClassA.MAX_NUMBER_OF_INTER_HARMONICS; key++)
                {
                    _InterHarmonicVoltageCurrentAngle.Add(key, Double.NaN);
                }

                // One delegate sums all 512 angles in each group.
                delegate_SummUpBaseParameters d = SummUpInterHarmonicAngleAll;
                _BaseDelegetas.Add(d);
            }

            _SummaryDataInterHarmonicAngleAll.Reset();
            _SummaryDataInterHarmonicAngleAll.AddAttribute(Attribute);
        }

        /// <summary>
        /// The values follow dictionary order. For keys added 0..511 in sequence, and never
        /// removed, that order is the insertion order.
        /// </summary>
        public void SummUpInterHarmonicAngleAll(double CurrentGroupDuration)
        {
            List<double> valueCollection = new List<double>(SignalDataPowerClassA.MAX_NUMBER_OF_INTER_HARMONICS);
            valueCollection.AddRange(_InterHarmonicVoltageCurrentAngle.Values);
            
            _SummaryDataInterHarmonicAngleAll.SummUp(valueCollection, CurrentGroupDuration);
        }

        // 3 Second Aggregation
        // Basic
        // ActivePower
        public void InitializeSummaryActivePower3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // The aggregation and its summary are created only once, on the first call. Later
            // calls clear the collected results but keep the open 3-second group.
            if (_IsActivePower3SecAggregationNeeded == false)
            {
                _SummaryDataActivePower3SecAggregation = new SummaryDataAggregation(AvgType);
                _ActivePower3SecAggregation = new ArithmeticThreeSecondsAggregation();
                // A fresh aggregator starts with no pending boundary group.
                _ActivePower3SecAggregation10MinStart = null;

                _IsActivePower3SecAggregationNeeded = true;

                delegate_SummUpAggregationParameters d = SummUpActivePower3SecAggregation;
                _AggregationDelegetas.Add(d);

                // The 3-second aggregation reads the active power value, so that value must be
                // calculated every group.
                _IsActivePowerNeeded = true;
            }

            _SummaryDataActivePower3SecAggregation.Clear();
            _SummaryDataActivePower3SecAggregation.AddAttribute(Attribute);

        }

        /// <summary>
        /// Closes the 3-second group when it is full, or at flush when it is not empty. The result
        /// is recorded with the group's measured duration, worked out from ticks; for example,
        /// 30,000,000 ticks is 3.0 s.
        /// </summary>
        public void SummUpActivePower3SecAggregation()
        {
            // A full group closes in every mode; a partial one closes only after SummUpFlush has
            // set _DoFlush.
            if ((_ActivePower3SecAggregation.IsGroupFull == true) || ((_DoFlush == true) && (_ActivePower3SecAggregation.IsEmpty == false)))
            {
                // A flagged group marks the whole summary Dirty, and nothing ever clears that back
                // here.
                if (_ActivePower3SecAggregation.Flagd == CodesFlaged.MissingCycles)
                {
                    _SummaryDataActivePower3SecAggregation.Status = SummaryStatus.PartialData;
                }

                // AggregationValue is read only after Aggregate has run on the group.
                _ActivePower3SecAggregation.Aggregate();

                double val = _ActivePower3SecAggregation.AggregationValue;
                long start = _ActivePower3SecAggregation.StartTime;
                long end = _ActivePower3SecAggregation.EndTime;
                long timeInterval = end - start;
                double duration = TimeSpan.FromTicks(timeInterval).TotalSeconds;

                // The 3-second group that began at the 10-minute boundary becomes the running
                // group. Dropping it would lose the values added after the boundary.
                if (_ActivePower3SecAggregation10MinStart != null)
                {
                    // A copy is kept, and the pending group is set to null so the next boundary
                    // starts a new one.
                    _ActivePower3SecAggregation = _ActivePower3SecAggregation10MinStart.Clone() as AggregationData;
                    _ActivePower3SecAggregation10MinStart = null;
                }
                else
                {
                    // Without a pending boundary group, the same aggregator is cleared and reused.
                    _ActivePower3SecAggregation.Clear();
                }

                // The result is recorded after the running group was replaced or cleared. The
                // value, start and end were read out first, so nothing is lost.
                _SummaryDataActivePower3SecAggregation.SummUp(val, duration);
                _SummaryDataActivePower3SecAggregation.AddStartAndEndTimeStamp(start, end);
            }
        }

        // 10 Min Aggregation
        public void InitializeSummaryActivePower10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // The ten-minute aggregator and its summary are created on the first call only; later
            // calls clear the summary and add the attribute, and the open group keeps its values.
            if (_IsActivePower10MinAggregationNeeded == false)
            {
                _ActivePower10MinAggregation = new ArithmeticTenMinutesAggregation();
                _SummaryDataActivePower10MinAggregation = new SummaryDataAggregation(AvgType);

                _IsActivePower10MinAggregationNeeded = true;

                delegate_SummUpAggregationParameters d = SummUpActivePower10MinAggregation;
                _AggregationDelegetas.Add(d);

                _IsActivePowerNeeded = true;
            }

            _SummaryDataActivePower10MinAggregation.Clear();
            _SummaryDataActivePower10MinAggregation.AddAttribute(Attribute);
        }

        /// <summary>
        /// The 10-minute result is taken only while the summary is still empty. At most one
        /// 10-minute value is recorded per Clear; a later full group keeps collecting and is never
        /// read out.
        /// </summary>
        public void SummUpActivePower10MinAggregation()
        {
            if ((_ActivePower10MinAggregation.IsGroupFull == true) || ((_DoFlush == true) && (_ActivePower10MinAggregation.IsEmpty == false)))
            {
                if (_SummaryDataActivePower10MinAggregation.IsEmpty == true)
                {
                    if (_ActivePower10MinAggregation.Flagd == CodesFlaged.MissingCycles)
                    {
                        _SummaryDataActivePower10MinAggregation.Status = SummaryStatus.PartialData;
                    }

                    _ActivePower10MinAggregation.Aggregate();

                    double val = _ActivePower10MinAggregation.AggregationValue;
                    long start = _ActivePower10MinAggregation.StartTime;
                    long end = _ActivePower10MinAggregation.EndTime;
                    long timeInterval = end - start;
                    // For a full group of 6,000,000,000 ticks the duration is 600 s.
                    double duration = TimeSpan.FromTicks(timeInterval).TotalSeconds;

                    // Cleared before the summary is updated. The value and timestamps were read
                    // out above.
                    _ActivePower10MinAggregation.Clear();

                    _SummaryDataActivePower10MinAggregation.SummUp(val, duration);
                    _SummaryDataActivePower10MinAggregation.AddStartAndEndTimeStamp(start, end);
                }
            }
        }

        // ReactivePower
        // 3 Seconds Aggregation
        public void InitializeSummaryReactivePower3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // Same pattern as the active 3-second aggregation, forcing the reactive value on.
            if (_IsReactivePower3SecAggregationNeeded == false)
            {
                _SummaryDataReactivePower3SecAggregation = new SummaryDataAggregation(AvgType);
                _ReactivePower3SecAggregation = new ArithmeticThreeSecondsAggregation();
                _ReactivePower3SecAggregation10MinStart = null;

                _IsReactivePower3SecAggregationNeeded = true;

                delegate_SummUpAggregationParameters d = SummUpReactivePower3SecAggregation;
                _AggregationDelegetas.Add(d);

                _IsReactivePowerNeeded = true;
            }

            _SummaryDataReactivePower3SecAggregation.Clear();
            _SummaryDataReactivePower3SecAggregation.AddAttribute(Attribute);
        }

        public void SummUpReactivePower3SecAggregation()
        {
            // Same close rule as active power; any boundary group becomes the running group after
            // the value is read.
            if ((_ReactivePower3SecAggregation.IsGroupFull == true) || ((_DoFlush == true) && (_ReactivePower3SecAggregation.IsEmpty == false)))
            {
                if (_ReactivePower3SecAggregation.Flagd == CodesFlaged.MissingCycles)
                {
                    _SummaryDataReactivePower3SecAggregation.Status = SummaryStatus.PartialData;
                }

                _ReactivePower3SecAggregation.Aggregate();

                double val = _ReactivePower3SecAggregation.AggregationValue;
                long start = _ReactivePower3SecAggregation.StartTime;
                long end = _ReactivePower3SecAggregation.EndTime;
                long timeInterval = end - start;
                double duration = TimeSpan.FromTicks(timeInterval).TotalSeconds;

                if (_ReactivePower3SecAggregation10MinStart != null)
                {
                    _ReactivePower3SecAggregation = _ReactivePower3SecAggregation10MinStart.Clone() as AggregationData;
                    _ReactivePower3SecAggregation10MinStart = null;
                }
                else
                {
                    _ReactivePower3SecAggregation.Clear();
                }

                _SummaryDataReactivePower3SecAggregation.SummUp(val, duration);
                _SummaryDataReactivePower3SecAggregation.AddStartAndEndTimeStamp(start, end);
            }
        }

        // 10 Min Aggregation
        public void InitializeSummaryReactivePower10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // Forces the reactive value on, so each group's Q is ready for this ten-minute group.
            if (_IsReactivePower10MinAggregationNeeded == false)
            {
                _ReactivePower10MinAggregation = new ArithmeticTenMinutesAggregation();
                _SummaryDataReactivePower10MinAggregation = new SummaryDataAggregation(AvgType);

                _IsReactivePower10MinAggregationNeeded = true;

                delegate_SummUpAggregationParameters d = SummUpReactivePower10MinAggregation;
                _AggregationDelegetas.Add(d);

                _IsReactivePowerNeeded = true;
            }

            _SummaryDataReactivePower10MinAggregation.Clear();
            _SummaryDataReactivePower10MinAggregation.AddAttribute(Attribute);
        }

        public void SummUpReactivePower10MinAggregation()
        {
            if ((_ReactivePower10MinAggregation.IsGroupFull == true) || ((_DoFlush == true) && (_ReactivePower10MinAggregation.IsEmpty == false)))
            {
                // Only the first ten-minute value after a Clear of the summary is recorded, as for
                // active power.
                if (_SummaryDataReactivePower10MinAggregation.IsEmpty == true)
                {
                    if (_ReactivePower10MinAggregation.Flagd == CodesFlaged.MissingCycles)
                    {
                        _SummaryDataReactivePower10MinAggregation.Status = SummaryStatus.PartialData;
                    }

                    _ReactivePower10MinAggregation.Aggregate();

                    double val = _ReactivePower10MinAggregation.AggregationValue;
                    long start = _ReactivePower10MinAggregation.StartTime;
                    long end = _ReactivePower10MinAggregation.EndTime;
                    long timeInterval = end - start;
                    double duration = TimeSpan.FromTicks(timeInterval).TotalSeconds;

                    _ReactivePower10MinAggregation.Clear();

                    _SummaryDataReactivePower10MinAggregation.SummUp(val, duration);
                    _SummaryDataReactivePower10MinAggregation.AddStartAndEndTimeStamp(start, end);
                }
            }
        }

        // ApparentPower
        // 3 Seconds Aggregation
        public void InitializeSummaryApparentPower3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // Forces the apparent value on; the aggregated quantity is S itself.
            if (_IsApparentPower3SecAggregationNeeded == false)
            {
                _SummaryDataApparentPower3SecAggregation = new SummaryDataAggregation(AvgType);
                _ApparentPower3SecAggregation = new ArithmeticThreeSecondsAggregation();
                _ApparentPower3SecAggregation10MinStart = null;

                _IsApparentPower3SecAggregationNeeded = true;

                delegate_SummUpAggregationParameters d = SummUpApparentPower3SecAggregation;
                _AggregationDelegetas.Add(d);

                _IsApparentPowerNeeded = true;
            }

            _SummaryDataApparentPower3SecAggregation.Clear();
            _SummaryDataApparentPower3SecAggregation.AddAttribute(Attribute);
        }

        public void SummUpApparentPower3SecAggregation()
        {
            // Closes and hands over exactly like the active version.
            if ((_ApparentPower3SecAggregation.IsGroupFull == true) || ((_DoFlush == true) && (_ApparentPower3SecAggregation.IsEmpty == false)))
            {
                if (_ApparentPower3SecAggregation.Flagd == CodesFlaged.MissingCycles)
                {
                    _SummaryDataApparentPower3SecAggregation.Status = SummaryStatus.PartialData;
                }

                _ApparentPower3SecAggregation.Aggregate();

                double val = _ApparentPower3SecAggregation.AggregationValue;
                long start = _ApparentPower3SecAggregation.StartTime;
                long end = _ApparentPower3SecAggregation.EndTime;
                long timeInterval = end - start;
                double duration = TimeSpan.FromTicks(timeInterval).TotalSeconds;

                if (_ApparentPower3SecAggregation10MinStart != null)
                {
                    _ApparentPower3SecAggregation = _ApparentPower3SecAggregation10MinStart.Clone() as AggregationData;
                    _ApparentPower3SecAggregation10MinStart = null;
                }
                else
                {
                    _ApparentPower3SecAggregation.Clear();
                }

                _SummaryDataApparentPower3SecAggregation.SummUp(val, duration);
                _SummaryDataApparentPower3SecAggregation.AddStartAndEndTimeStamp(start, end);
            }
        }

        // 10 Min Aggregation
        public void InitializeSummaryApparentPower10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // Ten-minute apparent power, created once and cleared on later calls.
            if (_IsApparentPower10MinAggregationNeeded == false)
            {
                _ApparentPower10MinAggregation = new ArithmeticTenMinutesAggregation();
                _SummaryDataApparentPower10MinAggregation = new SummaryDataAggregation(AvgType);

                _IsApparentPower10MinAggregationNeeded = true;

                delegate_SummUpAggregationParameters d = SummUpApparentPower10MinAggregation;
                _AggregationDelegetas.Add(d);

                _IsApparentPowerNeeded = true;
            }

            _SummaryDataApparentPower10MinAggregation.Clear();
            _SummaryDataApparentPower10MinAggregation.AddAttribute(Attribute);
        }

        public void SummUpApparentPower10MinAggregation()
        {
            if ((_ApparentPower10MinAggregation.IsGroupFull == true) || ((_DoFlush == true) && (_ApparentPower10MinAggregation.IsEmpty == false)))
            {
                // Records only while the summary is empty.
                if (_SummaryDataApparentPower10MinAggregation.IsEmpty == true)
                {
                    if (_ApparentPower10MinAggregation.Flagd == CodesFlaged.MissingCycles)
                    {
                        _SummaryDataApparentPower10MinAggregation.Status = SummaryStatus.PartialData;
                    }

                    _ApparentPower10MinAggregation.Aggregate();

                    double val = _ApparentPower10MinAggregation.AggregationValue;
                    long start = _ApparentPower10MinAggregation.StartTime;
                    long end = _ApparentPower10MinAggregation.EndTime;
                    long timeInterval = end - start;
                    double duration = TimeSpan.FromTicks(timeInterval).TotalSeconds;

                    _ApparentPower10MinAggregation.Clear();

                    _SummaryDataApparentPower10MinAggregation.SummUp(val, duration);
                    _SummaryDataApparentPower10MinAggregation.AddStartAndEndTimeStamp(start, end);
                }
            }
        }

        // PowerFactor
        // 3 Seconds Aggregation
        public void InitializeSummaryPowerFactor3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // Power factor 3-second groups force the power factor on, which in turn pulls P, Q and
            // S into CalculatePower.
            if (_IsPowerFactor3SecAggregationNeeded == false)
            {
                _SummaryDataPowerFactor3SecAggregation = new SummaryDataAggregation(AvgType);
                _PowerFactor3SecAggregation = new ArithmeticThreeSecondsAggregation();
                _PowerFactor3SecAggregation10MinStart = null;

                _IsPowerFactor3SecAggregationNeeded = true;

                delegate_SummUpAggregationParameters d = SummUpPowerFactor3SecAggregation;
                _AggregationDelegetas.Add(d);

                _IsPowerFactorNeeded = true;
            }

            _SummaryDataPowerFactor3SecAggregation.Clear();
            _SummaryDataPowerFactor3SecAggregation.AddAttribute(Attribute);
        }

        public void SummUpPowerFactor3SecAggregation()
        {
            // A NaN power factor from a zero-S group is passed to the aggregator like any other
            // value.
            if ((_PowerFactor3SecAggregation.IsGroupFull == true) || ((_DoFlush == true) && (_PowerFactor3SecAggregation.IsEmpty == false)))
            {
                if (_PowerFactor3SecAggregation.Flagd == CodesFlaged.MissingCycles)
                {
                    _SummaryDataPowerFactor3SecAggregation.Status = SummaryStatus.PartialData;
                }

                _PowerFactor3SecAggregation.Aggregate();

                double val = _PowerFactor3SecAggregation.AggregationValue;
                long start = _PowerFactor3SecAggregation.StartTime;
                long end = _PowerFactor3SecAggregation.EndTime;
                long timeInterval = end - start;
                double duration = TimeSpan.FromTicks(timeInterval).TotalSeconds;

                if (_PowerFactor3SecAggregation10MinStart != null)
                {
                    _PowerFactor3SecAggregation = _PowerFactor3SecAggregation10MinStart.Clone() as AggregationData;
                    _PowerFactor3SecAggregation10MinStart = null;
                }
                else
                {
                    _PowerFactor3SecAggregation.Clear();
                }

                _SummaryDataPowerFactor3SecAggregation.SummUp(val, duration);
                _SummaryDataPowerFactor3SecAggregation.AddStartAndEndTimeStamp(start, end);
            }
        }

        // 10 Min Aggregation
        public void InitializeSummaryPowerFactor10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // Ten-minute power factor, created once, forcing the power factor on.
            if (_IsPowerFactor10MinAggregationNeeded == false)
            {
                _PowerFactor10MinAggregation = new ArithmeticTenMinutesAggregation();
                _SummaryDataPowerFactor10MinAggregation = new SummaryDataAggregation(AvgType);

                _IsPowerFactor10MinAggregationNeeded = true;

                delegate_SummUpAggregationParameters d = SummUpPowerFactor10MinAggregation;
                _AggregationDelegetas.Add(d);

                _IsPowerFactorNeeded = true;
            }

            _SummaryDataPowerFactor10MinAggregation.Clear();
            _SummaryDataPowerFactor10MinAggregation.AddAttribute(Attribute);
        }

        public void SummUpPowerFactor10MinAggregation()
        {
            if ((_PowerFactor10MinAggregation.IsGroupFull == true) || ((_DoFlush == true) && (_PowerFactor10MinAggregation.IsEmpty == false)))
            {
                // As with every ten-minute summary here, a full group is read out only into an
                // empty summary.
                if (_SummaryDataPowerFactor10MinAggregation.IsEmpty == true)
                {
                    if (_PowerFactor10MinAggregation.Flagd == CodesFlaged.MissingCycles)
                    {
                        _SummaryDataPowerFactor10MinAggregation.Status = SummaryStatus.PartialData;
                    }

                    _PowerFactor10MinAggregation.Aggregate();

                    double val = _PowerFactor10MinAggregation.AggregationValue;
                    long start = _PowerFactor10MinAggregation.StartTime;
                    long end = _PowerFactor10MinAggregation.EndTime;
                    long timeInterval = end - start;
                    double duration = TimeSpan.FromTicks(timeInterval).TotalSeconds;

                    _PowerFactor10MinAggregation.Clear();

                    _SummaryDataPowerFactor10MinAggregation.SummUp(val, duration);
                    _SummaryDataPowerFactor10MinAggregation.AddStartAndEndTimeStamp(start, end);
                }
            }
        }

        // Fundamental
        // ActivePower
        // 3 Seconds Aggregation
        public void InitializeSummaryActivePowerFundamental3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // Fundamental 3-second groups force the fundamental P on and read
            // _ActivePowerFundamentalValue.
            if (_IsActivePowerFundamental3SecAggregationNeeded == false)
            {
                _SummaryDataActivePowerFundamental3SecAggregation = new SummaryDataAggregation(AvgType);
                _ActivePowerFundamental3SecAggregation = new ArithmeticThreeSecondsAggregation();
                _ActivePowerFundamental3SecAggregation10MinStart = null;

                _IsActivePowerFundamental3SecAggregationNeeded = true;

                delegate_SummUpAggregationParameters d = SummUpActivePowerFundamental3SecAggregation;
                _AggregationDelegetas.Add(d);

                _IsActivePowerFundamentalNeeded = true;
            }

            _SummaryDataActivePowerFundamental3SecAggregation.Clear();
            _SummaryDataActivePowerFundamental3SecAggregation.AddAttribute(Attribute);

        }

        public void SummUpActivePowerFundamental3SecAggregation()
        {
            // Same full-or-flush rule and boundary handover as the whole-signal version.
            if ((_ActivePowerFundamental3SecAggregation.IsGroupFull == true) || ((_DoFlush == true) && (_ActivePowerFundamental3SecAggregation.IsEmpty == false)))
            {
                if (_ActivePowerFundamental3SecAggregation.Flagd == CodesFlaged.MissingCycles)
                {
                    _SummaryDataActivePowerFundamental3SecAggregation.Status = SummaryStatus.PartialData;
                }

                _ActivePowerFundamental3SecAggregation.Aggregate();

                double val = _ActivePowerFundamental3SecAggregation.AggregationValue;
                long start = _ActivePowerFundamental3SecAggregation.StartTime;
                long end = _ActivePowerFundamental3SecAggregation.EndTime;
                long timeInterval = end - start;
                double duration = TimeSpan.FromTicks(timeInterval).TotalSeconds;

                if (_ActivePowerFundamental3SecAggregation10MinStart != null)
                {
                    _ActivePowerFundamental3SecAggregation = _ActivePowerFundamental3SecAggregation10MinStart.Clone() as AggregationData;
                    _ActivePowerFundamental3SecAggregation10MinStart = null;
                }
                else
                {
                    _ActivePowerFundamental3SecAggregation.Clear();
                }


                _SummaryDataActivePowerFundamental3SecAggregation.SummUp(val, duration);
                _SummaryDataActivePowerFundamental3SecAggregation.AddStartAndEndTimeStamp(start, end);
            }
        }

        // 10 Min Aggregation
        public void InitializeSummaryActivePowerFundamental10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // Forces the fundamental P on for the ten-minute group.
            if (_IsActivePowerFundamental10MinAggregationNeeded == false)
            {
                _ActivePowerFundamental10MinAggregation = new ArithmeticTenMinutesAggregation();
                _SummaryDataActivePowerFundamental10MinAggregation = new SummaryDataAggregation(AvgType);

                _IsActivePowerFundamental10MinAggregationNeeded = true;

                delegate_SummUpAggregationParameters d = SummUpActivePowerFundamental10MinAggregation;
                _AggregationDelegetas.Add(d);

                _IsActivePowerFundamentalNeeded = true;
            }

            _SummaryDataActivePowerFundamental10MinAggregation.Clear();
            _SummaryDataActivePowerFundamental10MinAggregation.AddAttribute(Attribute);
        }

        public void SummUpActivePowerFundamental10MinAggregation()
        {
            if ((_ActivePowerFundamental10MinAggregation.IsGroupFull == true) || ((_DoFlush == true) && (_ActivePowerFundamental10MinAggregation.IsEmpty == false)))
            {
                if (_SummaryDataActivePowerFundamental10MinAggregation.IsEmpty == true)
                {
                    if (_ActivePowerFundamental10MinAggregation.Flagd == CodesFlaged.MissingCycles)
                    {
                        _SummaryDataActivePowerFundamental10MinAggregation.Status = SummaryStatus.PartialData;
                    }

                    _ActivePowerFundamental10MinAggregation.Aggregate();

                    double val = _ActivePowerFundamental10MinAggregation.AggregationValue;
                    long start = _ActivePowerFundamental10MinAggregation.StartTime;
                    long end = _ActivePowerFundamental10MinAggregation.EndTime;
                    long timeInterval = end - start;
                    double duration = TimeSpan.FromTicks(timeInterval).TotalSeconds;

                    _ActivePowerFundamental10MinAggregation.Clear();

                    _SummaryDataActivePowerFundamental10MinAggregation.SummUp(val, duration);
                    _SummaryDataActivePowerFundamental10MinAggregation.AddStartAndEndTimeStamp(start, end);
                }
            }
        }

        // ReactivePower
        // 3 Seconds Aggregation
        public void InitializeSummaryReactivePowerFundamental3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // Forces the fundamental Q on, which also makes the fundamental S and P computed.
            if (_IsReactivePowerFundamental3SecAggregationNeeded == false)
            {
                _SummaryDataReactivePowerFundamental3SecAggregation = new SummaryDataAggregation(AvgType);
                _ReactivePowerFundamental3SecAggregation = new ArithmeticThreeSecondsAggregation();
                _ReactivePowerFundamental3SecAggregation10MinStart = null;

                _IsReactivePowerFundamental3SecAggregationNeeded = true;

                delegate_SummUpAggregationParameters d = SummUpReactivePowerFundamental3SecAggregation;
                _AggregationDelegetas.Add(d);

                _IsReactivePowerFundamentalNeeded = true;
            }

            _SummaryDataReactivePowerFundamental3SecAggregation.Clear();
            _SummaryDataReactivePowerFundamental3SecAggregation.AddAttribute(Attribute);
        }

        public void SummUpReactivePowerFundamental3SecAggregation()
        {
            // Same close rule; the value handed over is the signed fundamental Q.
            if ((_ReactivePowerFundamental3SecAggregation.IsGroupFull == true) || ((_DoFlush == true) && (_ReactivePowerFundamental3SecAggregation.IsEmpty == false)))
            {
                if (_ReactivePowerFundamental3SecAggregation.Flagd == CodesFlaged.MissingCycles)
                {
                    _SummaryDataReactivePowerFundamental3SecAggregation.Status = SummaryStatus.PartialData;
                }

                _ReactivePowerFundamental3SecAggregation.Aggregate();

                double val = _ReactivePowerFundamental3SecAggregation.AggregationValue;
                long start = _ReactivePowerFundamental3SecAggregation.StartTime;
                long end = _ReactivePowerFundamental3SecAggregation.EndTime;
                long timeInterval = end - start;
                double duration = TimeSpan.FromTicks(timeInterval).TotalSeconds;

                if (_ReactivePowerFundamental3SecAggregation10MinStart != null)
                {
                    _ReactivePowerFundamental3SecAggregation = _ReactivePowerFundamental3SecAggregation10MinStart.Clone() as AggregationData;
                    _ReactivePowerFundamental3SecAggregation10MinStart = null;
                }
                else
                {
                    _ReactivePowerFundamental3SecAggregation.Clear();
                }

                _SummaryDataReactivePowerFundamental3SecAggregation.SummUp(val, duration);
                _SummaryDataReactivePowerFundamental3SecAggregation.AddStartAndEndTimeStamp(start, end);
            }
        }

        // 10 Min Aggregation
        public void InitializeSummaryReactivePowerFundamental10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // Ten-minute fundamental Q, created on the first call only.
            if (_IsReactivePowerFundamental10MinAggregationNeeded == false)
            {
                _ReactivePowerFundamental10MinAggregation = new ArithmeticTenMinutesAggregation();
                _SummaryDataReactivePowerFundamental10MinAggregation = new SummaryDataAggregation(AvgType);

                _IsReactivePowerFundamental10MinAggregationNeeded = true;

                delegate_SummUpAggregationParameters d = SummUpReactivePowerFundamental10MinAggregation;
                _AggregationDelegetas.Add(d);

                _IsReactivePowerFundamentalNeeded = true;
            }

            _SummaryDataReactivePowerFundamental10MinAggregation.Clear();
            _SummaryDataReactivePowerFundamental10MinAggregation.AddAttribute(Attribute);
        }

        public void SummUpReactivePowerFundamental10MinAggregation()
        {
            if ((_ReactivePowerFundamental10MinAggregation.IsGroupFull == true) || ((_DoFlush == true) && (_ReactivePowerFundamental10MinAggregation.IsEmpty == false)))
            {
                if (_SummaryDataReactivePowerFundamental10MinAggregation.IsEmpty == true)
                {
                    if (_ReactivePowerFundamental10MinAggregation.Flagd == CodesFlaged.MissingCycles)
                    {
                        _SummaryDataReactivePowerFundamental10MinAggregation.Status = SummaryStatus.PartialData;
                    }

                    _ReactivePowerFundamental10MinAggregation.Aggregate();

                    double val = _ReactivePowerFundamental10MinAggregation.AggregationValue;
                    long start = _ReactivePowerFundamental10MinAggregation.StartTime;
                    long end = _ReactivePowerFundamental10MinAggregation.EndTime;
                    long timeInterval = end - start;
                    double duration = TimeSpan.FromTicks(timeInterval).TotalSeconds;

                    _ReactivePowerFundamental10MinAggregation.Clear();

                    _SummaryDataReactivePowerFundamental10MinAggregation.SummUp(val, duration);
                    _SummaryDataReactivePowerFundamental10MinAggregation.AddStartAndEndTimeStamp(start, end);
                }
            }
        }

        // ApparentPower
        // 3 Seconds Aggregation
        public void InitializeSummaryApparentPowerFundamental3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // Forces the fundamental S on; only the fundamental RMS values are needed for it.
            if (_IsApparentPowerFundamental3SecAggregationNeeded == false)
            {
                _SummaryDataApparentPowerFundamental3SecAggregation = new SummaryDataAggregation(AvgType);
                _ApparentPowerFundamental3SecAggregation = new ArithmeticThreeSecondsAggregation();
                _ApparentPowerFundamental3SecAggregation10MinStart = null;

                _IsApparentPowerFundamental3SecAggregationNeeded = true;

                delegate_SummUpAggregationParameters d = SummUpApparentPowerFundamental3SecAggregation;
                _AggregationDelegetas.Add(d);

                _IsApparentPowerFundamentalNeeded = true;
            }

            _SummaryDataApparentPowerFundamental3SecAggregation.Clear();
            _SummaryDataApparentPowerFundamental3SecAggregation.AddAttribute(Attribute);
        }

        public void SummUpApparentPowerFundamental3SecAggregation()
        {
            if ((_ApparentPowerFundamental3SecAggregation.IsGroupFull == true) || ((_DoFlush == true) && (_ApparentPowerFundamental3SecAggregation.IsEmpty == false)))
            {
                if (_ApparentPowerFundamental3SecAggregation.Flagd == CodesFlaged.MissingCycles)
                {
                    _SummaryDataApparentPowerFundamental3SecAggregation.Status = SummaryStatus.PartialData;
                }

                _ApparentPowerFundamental3SecAggregation.Aggregate();

                double val = _ApparentPowerFundamental3SecAggregation.AggregationValue;
                long start = _ApparentPowerFundamental3SecAggregation.StartTime;
                long end = _ApparentPowerFundamental3SecAggregation.EndTime;
                long timeInterval = end - start;
                double duration = TimeSpan.FromTicks(timeInterval).TotalSeconds;

                if (_ApparentPowerFundamental3SecAggregation10MinStart != null)
                {
                    _ApparentPowerFundamental3SecAggregation = _ApparentPowerFundamental3SecAggregation10MinStart.Clone() as AggregationData;
                    _ApparentPowerFundamental3SecAggregation10MinStart = null;
                }
                else
                {
                    _ApparentPowerFundamental3SecAggregation.Clear();
                }

                _SummaryDataApparentPowerFundamental3SecAggregation.SummUp(val, duration);
                _SummaryDataApparentPowerFundamental3SecAggregation.AddStartAndEndTimeStamp(start, end);
            }
        }

        // 10 Min Aggregation
        public void InitializeSummaryApparentPowerFundamental10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // Ten-minute fundamental S, created on the first call only.
            if (_IsApparentPowerFundamental10MinAggregationNeeded == false)
            {
                _ApparentPowerFundamental10MinAggregation = new ArithmeticTenMinutesAggregation();
                _SummaryDataApparentPowerFundamental10MinAggregation = new SummaryDataAggregation(AvgType);

                _IsApparentPowerFundamental10MinAggregationNeeded = true;

                delegate_SummUpAggregationParameters d = SummUpApparentPowerFundamental10MinAggregation;
                _AggregationDelegetas.Add(d);

                _IsApparentPowerFundamentalNeeded = true;
            }

            _SummaryDataApparentPowerFundamental10MinAggregation.Clear();
            _SummaryDataApparentPowerFundamental10MinAggregation.AddAttribute(Attribute);
        }

        public void SummUpApparentPowerFundamental10MinAggregation()
        {
            if ((_ApparentPowerFundamental10MinAggregation.IsGroupFull == true) || ((_DoFlush == true) && (_ApparentPowerFundamental10MinAggregation.IsEmpty == false)))
            {
                if (_SummaryDataApparentPowerFundamental10MinAggregation.IsEmpty == true)
                {
                    if (_ApparentPowerFundamental10MinAggregation.Flagd == CodesFlaged.MissingCycles)
                    {
                        _SummaryDataApparentPowerFundamental10MinAggregation.Status = SummaryStatus.PartialData;
                    }

                    _ApparentPowerFundamental10MinAggregation.Aggregate();

                    double val = _ApparentPowerFundamental10MinAggregation.AggregationValue;
                    long start = _ApparentPowerFundamental10MinAggregation.StartTime;
                    long end = _ApparentPowerFundamental10MinAggregation.EndTime;
                    long timeInterval = end - start;
                    double duration = TimeSpan.FromTicks(timeInterval).TotalSeconds;

                    _ApparentPowerFundamental10MinAggregation.Clear();

                    _SummaryDataApparentPowerFundamental10MinAggregation.SummUp(val, duration);
                    _SummaryDataApparentPowerFundamental10MinAggregation.AddStartAndEndTimeStamp(start, end);
                }
            }
        }

        // PowerFactor
        // 3 Seconds Aggregation
        public void InitializeSummaryPowerFactorFundamental3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // Forces the fundamental power factor on, which pulls the fundamental P, Q and S in.
            if (_IsPowerFactorFundamental3SecAggregationNeeded == false)
            {
                _SummaryDataPowerFactorFundamental3SecAggregation = new SummaryDataAggregation(AvgType);
                _PowerFactorFundamental3SecAggregation = new ArithmeticThreeSecondsAggregation();
                _PowerFactorFundamental3SecAggregation10MinStart = null;

                _IsPowerFactorFundamental3SecAggregationNeeded = true;

                delegate_SummUpAggregationParameters d = SummUpPowerFactorFundamental3SecAggregation;
                _AggregationDelegetas.Add(d);

                _IsPowerFactorFundamentalNeeded = true;
            }

            _SummaryDataPowerFactorFundamental3SecAggregation.Clear();
            _SummaryDataPowerFactorFundamental3SecAggregation.AddAttribute(Attribute);
        }

        public void SummUpPowerFactorFundamental3SecAggregation()
        {
            if ((_PowerFactorFundamental3SecAggregation.IsGroupFull == true) || ((_DoFlush == true) && (_PowerFactorFundamental3SecAggregation.IsEmpty == false)))
            {
                if (_PowerFactorFundamental3SecAggregation.Flagd == CodesFlaged.MissingCycles)
                {
                    _SummaryDataPowerFactorFundamental3SecAggregation.Status = SummaryStatus.PartialData;
                }

                _PowerFactorFundamental3SecAggregation.Aggregate();

                double val = _PowerFactorFundamental3SecAggregation.AggregationValue;
                long start = _PowerFactorFundamental3SecAggregation.StartTime;
                long end = _PowerFactorFundamental3SecAggregation.EndTime;
                long timeInterval = end - start;
                double duration = TimeSpan.FromTicks(timeInterval).TotalSeconds;

                if (_PowerFactorFundamental3SecAggregation10MinStart != null)
                {
                    _PowerFactorFundamental3SecAggregation = _PowerFactorFundamental3SecAggregation10MinStart.Clone() as AggregationData;
                    _PowerFactorFundamental3SecAggregation10MinStart = null;
                }
                else
                {
                    _PowerFactorFundamental3SecAggregation.Clear();
                }

                _SummaryDataPowerFactorFundamental3SecAggregation.SummUp(val, duration);
                _SummaryDataPowerFactorFundamental3SecAggregation.AddStartAndEndTimeStamp(start, end);
            }
        }

        // 10 Min Aggregation
        public void InitializeSummaryPowerFactorFundamental10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // Ten-minute fundamental power factor, created on the first call only.
            if (_IsPowerFactorFundamental10MinAggregationNeeded == false)
            {
                _PowerFactorFundamental10MinAggregation = new ArithmeticTenMinutesAggregation();
                _SummaryDataPowerFactorFundamental10MinAggregation = new SummaryDataAggregation(AvgType);

                _IsPowerFactorFundamental10MinAggregationNeeded = true;

                delegate_SummUpAggregationParameters d = SummUpPowerFactorFundamental10MinAggregation;
                _AggregationDelegetas.Add(d);

                _IsPowerFactorFundamentalNeeded = true;
            }

            _SummaryDataPowerFactorFundamental10MinAggregation.Clear();
            _SummaryDataPowerFactorFundamental10MinAggregation.AddAttribute(Attribute);
        }

        public void SummUpPowerFactorFundamental10MinAggregation()
        {
            if ((_PowerFactorFundamental10MinAggregation.IsGroupFull == true) || ((_DoFlush == true) && (_PowerFactorFundamental10MinAggregation.IsEmpty == false)))
            {
                if (_SummaryDataPowerFactorFundamental10MinAggregation.IsEmpty == true)
                {
                    if (_PowerFactorFundamental10MinAggregation.Flagd == CodesFlaged.MissingCycles)
                    {
                        _SummaryDataPowerFactorFundamental10MinAggregation.Status = SummaryStatus.PartialData;
                    }

                    _PowerFactorFundamental10MinAggregation.Aggregate();

                    double val = _PowerFactorFundamental10MinAggregation.AggregationValue;
                    long start = _PowerFactorFundamental10MinAggregation.StartTime;
                    long end = _PowerFactorFundamental10MinAggregation.EndTime;
                    long timeInterval = end - start;
                    double duration = TimeSpan.FromTicks(timeInterval).TotalSeconds;

                    _PowerFactorFundamental10MinAggregation.Clear();

                    _SummaryDataPowerFactorFundamental10MinAggregation.SummUp(val, duration);
                    _SummaryDataPowerFactorFundamental10MinAggregation.AddStartAndEndTimeStamp(start, end);
                }
            }
        }

        // Harmonics
        // ActivePower
        // 3 Seconds Aggregation
        public void InitializeSummaryHarmonicsActivePower3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // Forces the harmonics P on; the aggregated value is the sum over orders 2 to MAX.
            if (_IsHarmonicsActivePower3SecAggregationNeeded == false)
            {
                _SummaryDataHarmonicsActivePower3SecAggregation = new SummaryDataAggregation(AvgType);
                _HarmonicsActivePower3SecAggregation = new ArithmeticThreeSecondsAggregation();
                _HarmonicsActivePower3SecAggregation10MinStart = null;

                _IsHarmonicsActivePower3SecAggregationNeeded = true;

                delegate_SummUpAggregationParameters d = SummUpHarmonicsActivePower3SecAggregation;
                _AggregationDelegetas.Add(d);

                _IsHarmonicsActivePowerNeeded = true;
            }

            _SummaryDataHarmonicsActivePower3SecAggregation.Clear();
            _SummaryDataHarmonicsActivePower3SecAggregation.AddAttribute(Attribute);

        }

        public void SummUpHarmonicsActivePower3SecAggregation()
        {
            if ((_HarmonicsActivePower3SecAggregation.IsGroupFull == true) || ((_DoFlush == true) && (_HarmonicsActivePower3SecAggregation.IsEmpty == false)))
            {
                if (_HarmonicsActivePower3SecAggregation.Flagd == CodesFlaged.MissingCycles)
                {
                    _SummaryDataHarmonicsActivePower3SecAggregation.Status = SummaryStatus.PartialData;
                }

                _HarmonicsActivePower3SecAggregation.Aggregate();

                double val = _HarmonicsActivePower3SecAggregation.AggregationValue;
                long start = _HarmonicsActivePower3SecAggregation.StartTime;
                long end = _HarmonicsActivePower3SecAggregation.EndTime;
                long timeInterval = end - start;
                double duration = TimeSpan.FromTicks(timeInterval).TotalSeconds;

                if (_HarmonicsActivePower3SecAggregation10MinStart != null)
                {
                    _HarmonicsActivePower3SecAggregation = _HarmonicsActivePower3SecAggregation10MinStart.Clone() as AggregationData;
                    _HarmonicsActivePower3SecAggregation10MinStart = null;
                }
                else
                {
                    _HarmonicsActivePower3SecAggregation.Clear();
                }

                _SummaryDataHarmonicsActivePower3SecAggregation.SummUp(val, duration);
                _SummaryDataHarmonicsActivePower3SecAggregation.AddStartAndEndTimeStamp(start, end);
            }
        }

        // 10 Min Aggregation
        public void InitializeSummaryHarmonicsActivePower10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // Ten-minute harmonics P, created on the first call only.
            if (_IsHarmonicsActivePower10MinAggregationNeeded == false)
            {
                _HarmonicsActivePower10MinAggregation = new ArithmeticTenMinutesAggregation();
                _SummaryDataHarmonicsActivePower10MinAggregation = new SummaryDataAggregation(AvgType);

                _IsHarmonicsActivePower10MinAggregationNeeded = true;

                delegate_SummUpAggregationParameters d = SummUpHarmonicsActivePower10MinAggregation;
                _AggregationDelegetas.Add(d);

                _IsHarmonicsActivePowerNeeded = true;
            }

            _SummaryDataHarmonicsActivePower10MinAggregation.Clear();
            _SummaryDataHarmonicsActivePower10MinAggregation.AddAttribute(Attribute);
        }

        public void SummUpHarmonicsActivePower10MinAggregation()
        {
            if ((_HarmonicsActivePower10MinAggregation.IsGroupFull == true) || ((_DoFlush == true) && (_HarmonicsActivePower10MinAggregation.IsEmpty == false)))
            {
                if (_SummaryDataHarmonicsActivePower10MinAggregation.IsEmpty == true)
                {
                    if (_HarmonicsActivePower10MinAggregation.Flagd == CodesFlaged.MissingCycles)
                    {
                        _SummaryDataHarmonicsActivePower10MinAggregation.Status = SummaryStatus.PartialData;
                    }

                    _HarmonicsActivePower10MinAggregation.Aggregate();

                    double val = _HarmonicsActivePower10MinAggregation.AggregationValue;
                    long start = _HarmonicsActivePower10MinAggregation.StartTime;
                    long end = _HarmonicsActivePower10MinAggregation.EndTime;
                    long timeInterval = end - start;
                    double duration = TimeSpan.FromTicks(timeInterval).TotalSeconds;

                    _HarmonicsActivePower10MinAggregation.Clear();

                    _SummaryDataHarmonicsActivePower10MinAggregation.SummUp(val, duration);
                    _SummaryDataHarmonicsActivePower10MinAggregation.AddStartAndEndTimeStamp(start, end);
                }
            }
        }

        // ReactivePower
        // 3 Seconds Aggregation
        public void InitializeSummaryHarmonicsReactivePower3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // Forces the harmonics Q on, so the combined harmonics loop runs in each group.
            if (_IsHarmonicsReactivePower3SecAggregationNeeded == false)
            {
                _SummaryDataHarmonicsReactivePower3SecAggregation = new SummaryDataAggregation(AvgType);
                _HarmonicsReactivePower3SecAggregation = new ArithmeticThreeSecondsAggregation();
                _HarmonicsReactivePower3SecAggregation10MinStart = null;

                _IsHarmonicsReactivePower3SecAggregationNeeded = true;

                delegate_SummUpAggregationParameters d = SummUpHarmonicsReactivePower3SecAggregation;
                _AggregationDelegetas.Add(d);

                _IsHarmonicsReactivePowerNeeded = true;
            }

            _SummaryDataHarmonicsReactivePower3SecAggregation.Clear();
            _SummaryDataHarmonicsReactivePower3SecAggregation.AddAttribute(Attribute);
        }

        public void SummUpHarmonicsReactivePower3SecAggregation()
        {
            if ((_HarmonicsReactivePower3SecAggregation.IsGroupFull == true) || ((_DoFlush == true) && (_HarmonicsReactivePower3SecAggregation.IsEmpty == false)))
            {
                if (_HarmonicsReactivePower3SecAggregation.Flagd == CodesFlaged.MissingCycles)
                {
                    _SummaryDataHarmonicsReactivePower3SecAggregation.Status = SummaryStatus.PartialData;
                }

                _HarmonicsReactivePower3SecAggregation.Aggregate();

                double val = _HarmonicsReactivePower3SecAggregation.AggregationValue;
                long start = _HarmonicsReactivePower3SecAggregation.StartTime;
                long end = _HarmonicsReactivePower3SecAggregation.EndTime;
                long timeInterval = end - start;
                double duration = TimeSpan.FromTicks(timeInterval).TotalSeconds;

                if (_HarmonicsReactivePower3SecAggregation10MinStart != null)
                {
                    _HarmonicsReactivePower3SecAggregation = _HarmonicsReactivePower3SecAggregation10MinStart.Clone() as AggregationData;
                    _HarmonicsReactivePower3SecAggregation10MinStart = null;
                }
                else
                {
                    _HarmonicsReactivePower3SecAggregation.Clear();
                }

                _SummaryDataHarmonicsReactivePower3SecAggregation.SummUp(val, duration);
                _SummaryDataHarmonicsReactivePower3SecAggregation.AddStartAndEndTimeStamp(start, end);
            }
        }

        // 10 Min Aggregation
        public void InitializeSummaryHarmonicsReactivePower10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // Ten-minute harmonics Q, created on the first call only.
            if (_IsHarmonicsReactivePower10MinAggregationNeeded == false)
            {
                _HarmonicsReactivePower10MinAggregation = new ArithmeticTenMinutesAggregation();
                _SummaryDataHarmonicsReactivePower10MinAggregation = new SummaryDataAggregation(AvgType);

                _IsHarmonicsReactivePower10MinAggregationNeeded = true;

                delegate_SummUpAggregationParameters d = SummUpHarmonicsReactivePower10MinAggregation;
                _AggregationDelegetas.Add(d);

                _IsHarmonicsReactivePowerNeeded = true;
            }

            _SummaryDataHarmonicsReactivePower10MinAggregation.Clear();
            _SummaryDataHarmonicsReactivePower10MinAggregation.AddAttribute(Attribute);
        }

        public void SummUpHarmonicsReactivePower10MinAggregation()
        {
            if ((_HarmonicsReactivePower10MinAggregation.IsGroupFull == true) || ((_DoFlush == true) && (_HarmonicsReactivePower10MinAggregation.IsEmpty == false)))
            {
                if (_SummaryDataHarmonicsReactivePower10MinAggregation.IsEmpty == true)
                {
                    if (_HarmonicsReactivePower10MinAggregation.Flagd == CodesFlaged.MissingCycles)
                    {
                        _SummaryDataHarmonicsReactivePower10MinAggregation.Status = SummaryStatus.PartialData;
                    }

                    _HarmonicsReactivePower10MinAggregation.Aggregate();

                    double val = _HarmonicsReactivePower10MinAggregation.AggregationValue;
                    long start = _HarmonicsReactivePower10MinAggregation.StartTime;
                    long end = _HarmonicsReactivePower10MinAggregation.EndTime;
                    long timeInterval = end - start;
                    double duration = TimeSpan.FromTicks(timeInterval).TotalSeconds;

                    _HarmonicsReactivePower10MinAggregation.Clear();

                    _SummaryDataHarmonicsReactivePower10MinAggregation.SummUp(val, duration);
                    _SummaryDataHarmonicsReactivePower10MinAggregation.AddStartAndEndTimeStamp(start, end);
                }
            }
        }

        // ApparentPower
        // 3 Seconds Aggregation
        public void InitializeSummaryHarmonicsApparentPower3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // Forces the harmonics S on, the product of the two HRMS values.
            if (_IsHarmonicsApparentPower3SecAggregationNeeded == false)
            {
                _SummaryDataHarmonicsApparentPower3SecAggregation = new SummaryDataAggregation(AvgType);
                _HarmonicsApparentPower3SecAggregation = new ArithmeticThreeSecondsAggregation();
                _HarmonicsApparentPower3SecAggregation10MinStart = null;

                _IsHarmonicsApparentPower3SecAggregationNeeded = true;

                delegate_SummUpAggregationParameters d = SummUpHarmonicsApparentPower3SecAggregation;
                _AggregationDelegetas.Add(d);

                _IsHarmonicsApparentPowerNeeded = true;
            }

            _SummaryDataHarmonicsApparentPower3SecAggregation.Clear();
            _SummaryDataHarmonicsApparentPower3SecAggregation.AddAttribute(Attribute);
        }

        public void SummUpHarmonicsApparentPower3SecAggregation()
        {
            if ((_HarmonicsApparentPower3SecAggregation.IsGroupFull == true) || ((_DoFlush == true) && (_HarmonicsApparentPower3SecAggregation.IsEmpty == false)))
            {
                if (_HarmonicsApparentPower3SecAggregation.Flagd == CodesFlaged.MissingCycles)
                {
                    _SummaryDataHarmonicsApparentPower3SecAggregation.Status = SummaryStatus.PartialData;
                }

                _HarmonicsApparentPower3SecAggregation.Aggregate();

                double val = _HarmonicsApparentPower3SecAggregation.AggregationValue;
                long start = _HarmonicsApparentPower3SecAggregation.StartTime;
                long end = _HarmonicsApparentPower3SecAggregation.EndTime;
                long timeInterval = end - start;
                double duration = TimeSpan.FromTicks(timeInterval).TotalSeconds;

                if (_HarmonicsApparentPower3SecAggregation10MinStart != null)
                {
                    _HarmonicsApparentPower3SecAggregation = _HarmonicsApparentPower3SecAggregation10MinStart.Clone() as AggregationData;
                    _HarmonicsApparentPower3SecAggregation10MinStart = null;
                }
                else
                {
                    _HarmonicsApparentPower3SecAggregation.Clear();
                }

                _SummaryDataHarmonicsApparentPower3SecAggregation.SummUp(val, duration);
                _SummaryDataHarmonicsApparentPower3SecAggregation.AddStartAndEndTimeStamp(start, end);
            }
        }

        // 10 Min Aggregation
        public void InitializeSummaryHarmonicsApparentPower10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // Ten-minute harmonics S, created on the first call only.
            if (_IsHarmonicsApparentPower10MinAggregationNeeded == false)
            {
                _HarmonicsApparentPower10MinAggregation = new ArithmeticTenMinutesAggregation();
                _SummaryDataHarmonicsApparentPower10MinAggregation = new SummaryDataAggregation(AvgType);

                _IsHarmonicsApparentPower10MinAggregationNeeded = true;

                delegate_SummUpAggregationParameters d = SummUpHarmonicsApparentPower10MinAggregation;
                _AggregationDelegetas.Add(d);

                _IsHarmonicsApparentPowerNeeded = true;
            }

            _SummaryDataHarmonicsApparentPower10MinAggregation.Clear();
            _SummaryDataHarmonicsApparentPower10MinAggregation.AddAttribute(Attribute);
        }

        public void SummUpHarmonicsApparentPower10MinAggregation()
        {
            if ((_HarmonicsApparentPower10MinAggregation.IsGroupFull == true) || ((_DoFlush == true) && (_HarmonicsApparentPower10MinAggregation.IsEmpty == false)))
            {
                if (_SummaryDataHarmonicsApparentPower10MinAggregation.IsEmpty == true)
                {
                    if (_HarmonicsApparentPower10MinAggregation.Flagd == CodesFlaged.MissingCycles)
                    {
                        _SummaryDataHarmonicsApparentPower10MinAggregation.Status = SummaryStatus.PartialData;
                    }

                    _HarmonicsApparentPower10MinAggregation.Aggregate();

                    double val = _HarmonicsApparentPower10MinAggregation.AggregationValue;
                    long start = _HarmonicsApparentPower10MinAggregation.StartTime;
                    long end = _HarmonicsApparentPower10MinAggregation.EndTime;
                    long timeInterval = end - start;
                    double duration = TimeSpan.FromTicks(timeInterval).TotalSeconds;

                    _HarmonicsApparentPower10MinAggregation.Clear();

                    _SummaryDataHarmonicsApparentPower10MinAggregation.SummUp(val, duration);
                    _SummaryDataHarmonicsApparentPower10MinAggregation.AddStartAndEndTimeStamp(start, end);
                }
            }
        }

        // PowerFactor
        // 3 Seconds Aggregation
        public void InitializeSummaryHarmonicsPowerFactor3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // Forces the harmonics power factor on, which pulls the harmonics P, Q and S in.
            if (_IsHarmonicsPowerFactor3SecAggregationNeeded == false)
            {
                _SummaryDataHarmonicsPowerFactor3SecAggregation = new SummaryDataAggregation(AvgType);
                _HarmonicsPowerFactor3SecAggregation = new ArithmeticThreeSecondsAggregation();
                _HarmonicsPowerFactor3SecAggregation10MinStart = null;

                _IsHarmonicsPowerFactor3SecAggregationNeeded = true;

                delegate_SummUpAggregationParameters d = SummUpHarmonicsPowerFactor3SecAggregation;
                _AggregationDelegetas.Add(d);

                _IsHarmonicsPowerFactorNeeded = true;
            }

            _SummaryDataHarmonicsPowerFactor3SecAggregation.Clear();
            _SummaryDataHarmonicsPowerFactor3SecAggregation.AddAttribute(Attribute);
        }

        public void SummUpHarmonicsPowerFactor3SecAggregation()
        {
            if ((_HarmonicsPowerFactor3SecAggregation.IsGroupFull == true) || ((_DoFlush == true) && (_HarmonicsPowerFactor3SecAggregation.IsEmpty == false)))
            {
                if (_HarmonicsPowerFactor3SecAggregation.Flagd == CodesFlaged.MissingCycles)
                {
                    _SummaryDataHarmonicsPowerFactor3SecAggregation.Status = SummaryStatus.PartialData;
                }

                _HarmonicsPowerFactor3SecAggregation.Aggregate();

                double val = _HarmonicsPowerFactor3SecAggregation.AggregationValue;
                long start = _HarmonicsPowerFactor3SecAggregation.StartTime;
                long end = _HarmonicsPowerFactor3SecAggregation.EndTime;
                long timeInterval = end - start;
                double duration = TimeSpan.FromTicks(timeInterval).TotalSeconds;

                if (_HarmonicsPowerFactor3SecAggregation10MinStart != null)
                {
                    _HarmonicsPowerFactor3SecAggregation = _HarmonicsPowerFactor3SecAggregation10MinStart.Clone() as AggregationData;
                    _HarmonicsPowerFactor3SecAggregation10MinStart = null;
                }
                else
                {
                    _HarmonicsPowerFactor3SecAggregation.Clear();
                }

                _SummaryDataHarmonicsPowerFactor3SecAggregation.SummUp(val, duration);
                _SummaryDataHarmonicsPowerFactor3SecAggregation.AddStartAndEndTimeStamp(start, end);
            }
        }

        // 10 Min Aggregation
        public void InitializeSummaryHarmonicsPowerFactor10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // Ten-minute harmonics power factor, created on the first call only.
            if (_IsHarmonicsPowerFactor10MinAggregationNeeded == false)
            {
                _HarmonicsPowerFactor10MinAggregation = new ArithmeticTenMinutesAggregation();
                _SummaryDataHarmonicsPowerFactor10MinAggregation = new SummaryDataAggregation(AvgType);

                _IsHarmonicsPowerFactor10MinAggregationNeeded = true;

                delegate_SummUpAggregationParameters d = SummUpHarmonicsPowerFactor10MinAggregation;
                _AggregationDelegetas.Add(d);

                _IsHarmonicsPowerFactorNeeded = true;
            }

            _SummaryDataHarmonicsPowerFactor10MinAggregation.Clear();
            _SummaryDataHarmonicsPowerFactor10MinAggregation.AddAttribute(Attribute);
        }

        public void SummUpHarmonicsPowerFactor10MinAggregation()
        {
            if ((_HarmonicsPowerFactor10MinAggregation.IsGroupFull == true) || ((_DoFlush == true) && (_HarmonicsPowerFactor10MinAggregation.IsEmpty == false)))
            {
                if (_SummaryDataHarmonicsPowerFactor10MinAggregation.IsEmpty == true)
                {
                    if (_HarmonicsPowerFactor10MinAggregation.Flagd == CodesFlaged.MissingCycles)
                    {
                        _SummaryDataHarmonicsPowerFactor10MinAggregation.Status = SummaryStatus.PartialData;
                    }

                    _HarmonicsPowerFactor10MinAggregation.Aggregate();

                    double val = _HarmonicsPowerFactor10MinAggregation.AggregationValue;
                    long start = _HarmonicsPowerFactor10MinAggregation.StartTime;
                    long end = _HarmonicsPowerFactor10MinAggregation.EndTime;
                    long timeInterval = end - start;
                    double duration = TimeSpan.FromTicks(timeInterval).TotalSeconds;

                    _HarmonicsPowerFactor10MinAggregation.Clear();

                    _SummaryDataHarmonicsPowerFactor10MinAggregation.SummUp(val, duration);
                    _SummaryDataHarmonicsPowerFactor10MinAggregation.AddStartAndEndTimeStamp(start, end);
                }
            }
        }

        // Harmonic
        // ActivePower
        // 3 Seconds Aggregation
        public void InitializeSummaryHarmonicActivePower3SecAggregation(int HarmonicNumber, CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // The first call creates the per-harmonic maps. Aggregator maps that an earlier
            // InitializeSummaryAllHarmonicActivePower3SecAggregation call filled with keys 1..MAX
            // are kept, so both paths share those aggregators.
            if (_IsHarmonicActivePower3SecAggregationNeeded == false || _SummaryDataHarmonicActivePower3SecAggregation == null)
            {
                if (_IsHarmonicActivePower3SecAggregationNeeded == false)
                {
                    _HarmonicActivePower3SecAggregation = new Dictionary<int, AggregationData>();
                    _HarmonicActivePower3SecAggregation10MinStart = new Dictionary<int, AggregationData>();
                }
                // Both flags are set here, unlike the all-harmonic path, which sets only the
                // first.
                _IsHarmonicActivePower3SecAggregationNeeded = true;
                _IsSummUpHarmonicActivePower3SecAggregation = true;

                // The summary map is created only in this method, on its first call or after an
                // all-harmonic Initialize set the flag without it.
                _SummaryDataHarmonicActivePower3SecAggregation = new Dictionary<int, SummaryDataAggregation>();

                // The per-harmonic groups read the active array, so its calculation is forced on.
                _IsActivePowerSingleHarmonicNeeded = true;

                // The value array is shared with the single-harmonic summaries and is only
                // allocated when it does not exist yet.
                if (_ActivePowerSingleHarmonicValue == null)
                {
                    _ActivePowerSingleHarmonicValue = new double[MAX_NUMBER_OF_HARMONICS];
                }
            }

            if (_SummaryDataHarmonicActivePower3SecAggregation.ContainsKey(HarmonicNumber) == true)
            {
                // Re-registering a harmonic clears its results and drops any pending boundary
                // group. The open 3-second group is kept.
                _SummaryDataHarmonicActivePower3SecAggregation[HarmonicNumber].Clear();

                if (_HarmonicActivePower3SecAggregation10MinStart.ContainsKey(HarmonicNumber))
                {
                    _HarmonicActivePower3SecAggregation10MinStart.Remove(HarmonicNumber);
                }
            }
            else
            {
                // The new aggregator is used only when no aggregator exists for this number yet,
                // such as one made by the all-harmonic path.
                AggregationData aggregation = new ArithmeticThreeSecondsAggregation();
                SummaryDataAggregation summaryData = new SummaryDataAggregation(AvgType);

                if (_HarmonicActivePower3SecAggregation.ContainsKey(HarmonicNumber) == false)
                {
                    _HarmonicActivePower3SecAggregation.Add(HarmonicNumber, aggregation);
                }
                // The summary is always new for an unregistered number, even when the aggregator
                // is shared.
                _SummaryDataHarmonicActivePower3SecAggregation.Add(HarmonicNumber, summaryData);
            }

            // AddAttribute runs on every call, after the Clear on a repeat.
            _SummaryDataHarmonicActivePower3SecAggregation[HarmonicNumber].AddAttribute(Attribute);
        }

        /// <summary>
        /// Private; runs only from the three SummUp loops, once per registered harmonic.
        /// </summary>
        private void SummUpHarmonicActivePower3SecAggregation(int HarmonicNumber)
        {
            if ((_HarmonicActivePower3SecAggregation[HarmonicNumber].IsGroupFull == true) || ((_DoFlush == true) && (_HarmonicActivePower3SecAggregation[HarmonicNumber].IsEmpty == false)))
            {
                if (_HarmonicActivePower3SecAggregation[HarmonicNumber].Flagd == CodesFlaged.MissingCycles)
                {
                    _SummaryDataHarmonicActivePower3SecAggregation[HarmonicNumber].Status = SummaryStatus.PartialData;
                }

                _HarmonicActivePower3SecAggregation[HarmonicNumber].Aggregate();

                double val = _HarmonicActivePower3SecAggregation[HarmonicNumber].AggregationValue;
                long start = _HarmonicActivePower3SecAggregation[HarmonicNumber].StartTime;
                long end = _HarmonicActivePower3SecAggregation[HarmonicNumber].EndTime;
                long timeInterval = end - start;
                double duration = TimeSpan.FromTicks(timeInterval).TotalSeconds;

                // A pending boundary group for this harmonic becomes its running group, as in the
                // single-value close.
                if (_HarmonicActivePower3SecAggregation10MinStart.ContainsKey(HarmonicNumber))
                {
                    _HarmonicActivePower3SecAggregation[HarmonicNumber] = _HarmonicActivePower3SecAggregation10MinStart[HarmonicNumber].Clone() as AggregationData;
                    _HarmonicActivePower3SecAggregation10MinStart.Remove(HarmonicNumber);
                }
                else
                {
                    _HarmonicActivePower3SecAggregation[HarmonicNumber].Clear();
                }

                // Recorded after the group was replaced or cleared, from the values read out
                // above.
                _SummaryDataHarmonicActivePower3SecAggregation[HarmonicNumber].SummUp(val, duration);
                _SummaryDataHarmonicActivePower3SecAggregation[HarmonicNumber].AddStartAndEndTimeStamp(start, end);
            }
        }

        /// <summary>
        /// Creates groups for harmonics 1..MAX. Adding a key that already exists throws, so this
        /// must not follow per-harmonic registration for the same harmonics.
        /// </summary>
        public void InitializeSummaryAllHarmonicActivePower3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // The first call fills keys 1..MAX with fresh aggregators and registers one delegate
            // that closes them all; later calls only clear the summary and add the attribute.
            if (_SummaryDataAllHarmonicActivePower3SecAggregation == null)
            {
                // Only the aggregation flag is set; the per-key SummUp flag stays unset here.
                _IsHarmonicActivePower3SecAggregationNeeded = true;

                _SummaryDataAllHarmonicActivePower3SecAggregation = new SummaryDataHarmonicAggregation(AvgType);

                _IsActivePowerSingleHarmonicNeeded = true;

                if (_ActivePowerSingleHarmonicValue == null )
                {
                    _ActivePowerSingleHarmonicValue = new double[MAX_NUMBER_OF_HARMONICS];
                }

                if (_HarmonicActivePower3SecAggregation == null)
                {
                    _HarmonicActivePower3SecAggregation = new Dictionary<int, AggregationData>();
                }

                if (_HarmonicActivePower3SecAggregation10MinStart == null)
                {
                    _HarmonicActivePower3SecAggregation10MinStart = new Dictionary<int, AggregationData>();
                }

                // At 50 Hz this adds keys 1 to 50; at 60 Hz, 1 to 42.
                for (int harmonicNumber = 1; harmonicNumber <= MAX_NUMBER_OF_HARMONICS; harmonicNumber++)
                {
                    // Any pending boundary group for the key is dropped before the key gets a
                    // fresh aggregator.
                    if (_HarmonicActivePower3SecAggregation10MinStart.ContainsKey(harmonicNumber))
                    {
                        _HarmonicActivePower3SecAggregation10MinStart.Remove(harmonicNumber);
                    }

                    AggregationData aggregation = new ArithmeticThreeSecondsAggregation();

                    _HarmonicActivePower3SecAggregation.Add(harmonicNumber, aggregation);
                }

                delegate_SummUpAggregationParameters d = SummUpAllHarmonicActivePower3SecAggregation;
                _AggregationDelegetas.Add(d);
            }

            _SummaryDataAllHarmonicActivePower3SecAggregation.Clear();
            _SummaryDataAllHarmonicActivePower3SecAggregation.AddAttribute(Attribute);
        }

        /// <summary>
        /// Harmonic 1's group stands for all of them. They are filled together, so its full state,
        /// flag and timestamps are used for the whole list.
        /// </summary>
        void SummUpAllHarmonicActivePower3SecAggregation()
        {
            if ((_HarmonicActivePower3SecAggregation[1].IsGroupFull == true) || ((_DoFlush == true) && (_HarmonicActivePower3SecAggregation[1].IsEmpty == false)))
            {
                if (_HarmonicActivePower3SecAggregation[1].Flagd == CodesFlaged.MissingCycles)
                {
                    _SummaryDataAllHarmonicActivePower3SecAggregation.Status = SummaryStatus.PartialData;
                }

                // Harmonic 1's start and end are used for the whole list, read before its group is
                // reset below.
                long start = _HarmonicActivePower3SecAggregation[1].StartTime;
                long end = _HarmonicActivePower3SecAggregation[1].EndTime;
                long timeInterval = end - start;
                double duration = TimeSpan.FromTicks(timeInterval).TotalSeconds;

                List<double> valueCollection = new List<double>(MAX_NUMBER_OF_HARMONICS);
                // Element 0 is NaN, so list index n holds harmonic n.
                valueCollection.Add(Double.NaN);

                for (int harmonicNumber = 1; harmonicNumber <= MAX_NUMBER_OF_HARMONICS; harmonicNumber++)
                {
                    // Each harmonic is aggregated on its own, so the list carries every harmonic's
                    // value and not harmonic 1's.
                    _HarmonicActivePower3SecAggregation[harmonicNumber].Aggregate();

                    double val = _HarmonicActivePower3SecAggregation[harmonicNumber].AggregationValue;

                    if (_SummaryDataHarmonicActivePower3SecAggregation != null && _SummaryDataHarmonicActivePower3SecAggregation.ContainsKey(harmonicNumber))
                    {
                        // The harmonic's own summary reads this window next and then resets it.
                    }
                    else if (_HarmonicActivePower3SecAggregation10MinStart.ContainsKey(harmonicNumber))
                    {
                        // Each harmonic's boundary group is handed over on its own, mirroring the
                        // single-value 3-second close.
                        _HarmonicActivePower3SecAggregation[harmonicNumber] = _HarmonicActivePower3SecAggregation10MinStart[harmonicNumber].Clone() as AggregationData;
                        _HarmonicActivePower3SecAggregation10MinStart.Remove(harmonicNumber);
                    }
                    else
                    {
                        _HarmonicActivePower3SecAggregation[harmonicNumber].Clear();
                    }

                    valueCollection.Add(val);
                }

                // At 50 Hz the list holds 51 values, the NaN placeholder and harmonics 1 to 50.
                _SummaryDataAllHarmonicActivePower3SecAggregation.SummUp(valueCollection, duration);
                // This summary type takes the duration with the timestamps, unlike the
                // single-value summaries.
                _SummaryDataAllHarmonicActivePower3SecAggregation.AddStartAndEndTimeStamp(start, end, duration);
            }
        }

        // 10 Min Aggregation
        public void InitializeSummaryHarmonicActivePower10MinAggregation(int HarmonicNumber, CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // Same creation rule as the per-harmonic 3-second path, without a boundary map.
            if (_IsHarmonicActivePower10MinAggregationNeeded == false || _SummaryDataHarmonicActivePower10MinAggregation == null)
            {
                if (_IsHarmonicActivePower10MinAggregationNeeded == false)
                {
                    _HarmonicActivePower10MinAggregation = new Dictionary<int, AggregationData>();
                }
                _IsHarmonicActivePower10MinAggregationNeeded = true;
                _IsSummUpHarmonicActivePower10MinAggregation = true;

                _SummaryDataHarmonicActivePower10MinAggregation = new Dictionary<int, SummaryDataAggregation>();

                _IsActivePowerSingleHarmonicNeeded = true;

                if (_ActivePowerSingleHarmonicValue == null)
                {
                    _ActivePowerSingleHarmonicValue = new double[MAX_NUMBER_OF_HARMONICS];
                }
            }

            // A repeat registration clears the summary but keeps the open ten-minute group.
            if (_SummaryDataHarmonicActivePower10MinAggregation.ContainsKey(HarmonicNumber) == true)
            {
                _SummaryDataHarmonicActivePower10MinAggregation[HarmonicNumber].Clear();
            }
            else
            {
                // Used only when the all-harmonic path has not already made an aggregator for this
                // number.
                AggregationData aggregation = new ArithmeticTenMinutesAggregation();
                SummaryDataAggregation summaryData = new SummaryDataAggregation(AvgType);

                if (_HarmonicActivePower10MinAggregation.ContainsKey(HarmonicNumber) == false)
                {
                    _HarmonicActivePower10MinAggregation.Add(HarmonicNumber, aggregation);
                }
                _SummaryDataHarmonicActivePower10MinAggregation.Add(HarmonicNumber, summaryData);
            }

            _SummaryDataHarmonicActivePower10MinAggregation[HarmonicNumber].AddAttribute(Attribute);
        }

        /// <summary>
        /// Like the other 10-minute summaries, a value is recorded only while the summary is empty.
        /// </summary>
        private void SummUpHarmonicActivePower10MinAggregation(int HarmonicNumber)
        {
            if ((_HarmonicActivePower10MinAggregation[HarmonicNumber].IsGroupFull == true) || ((_DoFlush == true) && (_HarmonicActivePower10MinAggregation[HarmonicNumber].IsEmpty == false)))
            {
                if (_SummaryDataHarmonicActivePower10MinAggregation[HarmonicNumber].IsEmpty == true)
                {
                    if (_HarmonicActivePower10MinAggregation[HarmonicNumber].Flagd == CodesFlaged.MissingCycles)
                    {
                        _SummaryDataHarmonicActivePower10MinAggregation[HarmonicNumber].Status = SummaryStatus.PartialData;
                    }

                    _HarmonicActivePower10MinAggregation[HarmonicNumber].Aggregate();

                    double val = _HarmonicActivePower10MinAggregation[HarmonicNumber].AggregationValue;
                    long start = _HarmonicActivePower10MinAggregation[HarmonicNumber].StartTime;
                    long end = _HarmonicActivePower10MinAggregation[HarmonicNumber].EndTime;
                    long timeInterval = end - start;
                    double duration = TimeSpan.FromTicks(timeInterval).TotalSeconds;

                    _HarmonicActivePower10MinAggregation[HarmonicNumber].Clear();

                    _SummaryDataHarmonicActivePower10MinAggregation[HarmonicNumber].SummUp(val, duration);
                    _SummaryDataHarmonicActivePower10MinAggregation[HarmonicNumber].AddStartAndEndTimeStamp(start, end);
                }
            }
        }

        /// <summary>
        /// Fills keys 1..MAX. Adding a key the per-harmonic path already registered throws, so the
        /// two paths must not share harmonic numbers.
        /// </summary>
        public void InitializeSummaryAllHarmonicActivePower10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataAllHarmonicActivePower10MinAggregation == null)
            {
                // Sets only the aggregation flag; the per-key SummUp flag stays unset.
                _IsHarmonicActivePower10MinAggregationNeeded = true;

                _IsActivePowerSingleHarmonicNeeded = true;

                if (_ActivePowerSingleHarmonicValue == null)
                {
                    _ActivePowerSingleHarmonicValue = new double[MAX_NUMBER_OF_HARMONICS];
                }

                if (_HarmonicActivePower10MinAggregation == null)
                {
                    _HarmonicActivePower10MinAggregation = new Dictionary<int, AggregationData>();
                }

                if (_SummaryDataAllHarmonicActivePower10MinAggregation == null)
                {
                    _SummaryDataAllHarmonicActivePower10MinAggregation = new SummaryDataHarmonicAggregation(AvgType);
                }

                // At 50 Hz keys 1 to 50 get fresh ten-minute aggregators.
                for (int harmonicNumber = 1; harmonicNumber <= MAX_NUMBER_OF_HARMONICS; harmonicNumber++)
                {
                    AggregationData aggregation = new ArithmeticTenMinutesAggregation();

                    _HarmonicActivePower10MinAggregation.Add(harmonicNumber, aggregation);
                }

                delegate_SummUpAggregationParameters d = SummUpAllHarmonicActivePower10MinAggregation;
                _AggregationDelegetas.Add(d);
            }

            _SummaryDataAllHarmonicActivePower10MinAggregation.Clear();
            _SummaryDataAllHarmonicActivePower10MinAggregation.AddAttribute(Attribute);
        }

        void SummUpAllHarmonicActivePower10MinAggregation()
        {
            // Harmonic 1's group is used as the full check and time source for every harmonic.
            if ((_HarmonicActivePower10MinAggregation[1].IsGroupFull == true) || ((_DoFlush == true) && (_HarmonicActivePower10MinAggregation[1].IsEmpty == false)))
            {
                // Only while the summary is empty, as for every ten-minute summary here.
                if (_SummaryDataAllHarmonicActivePower10MinAggregation.IsEmpty == true)
                {
                    if (_HarmonicActivePower10MinAggregation[1].Flagd == CodesFlaged.MissingCycles)
                    {
                        _SummaryDataAllHarmonicActivePower10MinAggregation.Status = SummaryStatus.PartialData;
                    }

                    // Start, end and duration come from harmonic 1 alone.
                    long start = _HarmonicActivePower10MinAggregation[1].StartTime;
                    long end = _HarmonicActivePower10MinAggregation[1].EndTime;
                    long timeInterval = end - start;
                    double duration = TimeSpan.FromTicks(timeInterval).TotalSeconds;

                    List<double> valueCollection = new List<double>(MAX_NUMBER_OF_HARMONICS);
                    valueCollection.Add(Double.NaN);

                    for (int harmonicNumber = 1; harmonicNumber <= MAX_NUMBER_OF_HARMONICS; harmonicNumber++)
                    {
                        _HarmonicActivePower10MinAggregation[harmonicNumber].Aggregate();

                        double val = _HarmonicActivePower10MinAggregation[harmonicNumber].AggregationValue;

                        // A harmonic with its own summary is reset there, after it reads this window.
                        if (_SummaryDataHarmonicActivePower10MinAggregation == null || _SummaryDataHarmonicActivePower10MinAggregation.ContainsKey(harmonicNumber) == false)
                        {
                            _HarmonicActivePower10MinAggregation[harmonicNumber].Clear();
                        }

                        valueCollection.Add(val);
                    }

                    // At 60 Hz the list holds 43 values, the NaN placeholder and harmonics 1 to
                    // 42.
                    _SummaryDataAllHarmonicActivePower10MinAggregation.SummUp(valueCollection, duration);
                    _SummaryDataAllHarmonicActivePower10MinAggregation.AddStartAndEndTimeStamp(start, end, duration);
                }
            }
        }

        // ReactivePower
        // 3 Seconds Aggregation
        public void InitializeSummaryHarmonicReactivePower3SecAggregation(int HarmonicNumber, CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // Mirrors the active per-harmonic 3-second Initialize, for the reactive maps and
            // array.
            if (_IsHarmonicReactivePower3SecAggregationNeeded == false || _SummaryDataHarmonicReactivePower3SecAggregation == null)
            {
                if (_IsHarmonicReactivePower3SecAggregationNeeded == false)
                {
                    _HarmonicReactivePower3SecAggregation = new Dictionary<int, AggregationData>();
                    _HarmonicReactivePower3SecAggregation10MinStart = new Dictionary<int, AggregationData>();
                }
                _IsHarmonicReactivePower3SecAggregationNeeded = true;
                _IsSummUpHarmonicReactivePower3SecAggregation = true;

                _SummaryDataHarmonicReactivePower3SecAggregation = new Dictionary<int, SummaryDataAggregation>();

                _IsReactivePowerSingleHarmonicNeeded = true;

                if (_ReactivePowerSingleHarmonicValue == null)
                {
                    _ReactivePowerSingleHarmonicValue = new double[MAX_NUMBER_OF_HARMONICS];
                }
            }

            // A repeat clears the summary and drops any pending boundary group, keeping the open
            // group.
            if (_SummaryDataHarmonicReactivePower3SecAggregation.ContainsKey(HarmonicNumber) == true)
            {
                _SummaryDataHarmonicReactivePower3SecAggregation[HarmonicNumber].Clear();

                if (_HarmonicReactivePower3SecAggregation10MinStart.ContainsKey(HarmonicNumber))
                {
                    _HarmonicReactivePower3SecAggregation10MinStart.Remove(HarmonicNumber);
                }
            }
            else
            {
                AggregationData aggregation = new ArithmeticThreeSecondsAggregation();
                SummaryDataAggregation summaryData = new SummaryDataAggregation(AvgType);

                if (_HarmonicReactivePower3SecAggregation.ContainsKey(HarmonicNumber) == false)
                {
                    _HarmonicReactivePower3SecAggregation.Add(HarmonicNumber, aggregation);
                }
                _SummaryDataHarmonicReactivePower3SecAggregation.Add(HarmonicNumber, summaryData);
            }

            _SummaryDataHarmonicReactivePower3SecAggregation[HarmonicNumber].AddAttribute(Attribute);
        }

        /// <summary>
        /// Private; mirrors the active per-harmonic close for the reactive maps.
        /// </summary>
        private void SummUpHarmonicReactivePower3SecAggregation(int HarmonicNumber)
        {
            if ((_HarmonicReactivePower3SecAggregation[HarmonicNumber].IsGroupFull == true) || ((_DoFlush == true) && (_HarmonicReactivePower3SecAggregation[HarmonicNumber].IsEmpty == false)))
            {
                if (_HarmonicReactivePower3SecAggregation[HarmonicNumber].Flagd == CodesFlaged.MissingCycles)
                {
                    _SummaryDataHarmonicReactivePower3SecAggregation[HarmonicNumber].Status = SummaryStatus.PartialData;
                }

                _HarmonicReactivePower3SecAggregation[HarmonicNumber].Aggregate();

                double val = _HarmonicReactivePower3SecAggregation[HarmonicNumber].AggregationValue;
                long start = _HarmonicReactivePower3SecAggregation[HarmonicNumber].StartTime;
                long end = _HarmonicReactivePower3SecAggregation[HarmonicNumber].EndTime;
                long timeInterval = end - start;
                double duration = TimeSpan.FromTicks(timeInterval).TotalSeconds;

                // Hands over the reactive boundary group the same way.
                if (_HarmonicReactivePower3SecAggregation10MinStart.ContainsKey(HarmonicNumber))
                {
                    _HarmonicReactivePower3SecAggregation[HarmonicNumber] = _HarmonicReactivePower3SecAggregation10MinStart[HarmonicNumber].Clone() as AggregationData;
                    _HarmonicReactivePower3SecAggregation10MinStart.Remove(HarmonicNumber);
                }
                else
                {
                    _HarmonicReactivePower3SecAggregation[HarmonicNumber].Clear();
                }

                _SummaryDataHarmonicReactivePower3SecAggregation[HarmonicNumber].SummUp(val, duration);
                _SummaryDataHarmonicReactivePower3SecAggregation[HarmonicNumber].AddStartAndEndTimeStamp(start, end);
            }
        }

        /// <summary>
        /// Mirrors the all-harmonic active Initialize: keys 1..MAX and one delegate.
        /// </summary>
        public void InitializeSummaryAllHarmonicReactivePower3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataAllHarmonicReactivePower3SecAggregation == null)
            {
                _IsHarmonicReactivePower3SecAggregationNeeded = true;

                _SummaryDataAllHarmonicReactivePower3SecAggregation = new SummaryDataHarmonicAggregation(AvgType);

                _IsReactivePowerSingleHarmonicNeeded = true;

                if (_ReactivePowerSingleHarmonicValue == null)
                {
                    _ReactivePowerSingleHarmonicValue = new double[MAX_NUMBER_OF_HARMONICS];
                }

                if (_HarmonicReactivePower3SecAggregation == null)
                {
                    _HarmonicReactivePower3SecAggregation = new Dictionary<int, AggregationData>();
                }

                if (_HarmonicReactivePower3SecAggregation10MinStart == null)
                {
                    _HarmonicReactivePower3SecAggregation10MinStart = new Dictionary<int, AggregationData>();
                }

                for (int harmonicNumber = 1; harmonicNumber <= MAX_NUMBER_OF_HARMONICS; harmonicNumber++)
                {
                    if (_HarmonicReactivePower3SecAggregation10MinStart.ContainsKey(harmonicNumber))
                    {
                        _HarmonicReactivePower3SecAggregation10MinStart.Remove(harmonicNumber);
                    }

                    AggregationData aggregation = new ArithmeticThreeSecondsAggregation();

                    _HarmonicReactivePower3SecAggregation.Add(harmonicNumber, aggregation);
                }

                delegate_SummUpAggregationParameters d = SummUpAllHarmonicReactivePower3SecAggregation;
                _AggregationDelegetas.Add(d);
            }

            _SummaryDataAllHarmonicReactivePower3SecAggregation.Clear();
            _SummaryDataAllHarmonicReactivePower3SecAggregation.AddAttribute(Attribute);
        }

        /// <summary>
        /// Harmonic 1's reactive group decides when the whole list closes and supplies its
        /// timestamps.
        /// </summary>
        void SummUpAllHarmonicReactivePower3SecAggregation()
        {
            if ((_HarmonicReactivePower3SecAggregation[1].IsGroupFull == true) || ((_DoFlush == true) && (_HarmonicReactivePower3SecAggregation[1].IsEmpty == false)))
            {
                if (_HarmonicReactivePower3SecAggregation[1].Flagd == CodesFlaged.MissingCycles)
                {
                    _SummaryDataAllHarmonicReactivePower3SecAggregation.Status = SummaryStatus.PartialData;
                }

                long start = _HarmonicReactivePower3SecAggregation[1].StartTime;
                long end = _HarmonicReactivePower3SecAggregation[1].EndTime;
                long timeInterval = end - start;
                double duration = TimeSpan.FromTicks(timeInterval).TotalSeconds;

                List<double> valueCollection = new List<double>(MAX_NUMBER_OF_HARMONICS);
                valueCollection.Add(Double.NaN);

                for (int harmonicNumber = 1; harmonicNumber <= MAX_NUMBER_OF_HARMONICS; harmonicNumber++)
                {
                    _HarmonicReactivePower3SecAggregation[harmonicNumber].Aggregate();

                    double val = _HarmonicReactivePower3SecAggregation[harmonicNumber].AggregationValue;

                    if (_SummaryDataHarmonicReactivePower3SecAggregation != null && _SummaryDataHarmonicReactivePower3SecAggregation.ContainsKey(harmonicNumber))
                    {
                        // The harmonic's own summary reads this window next and then resets it.
                    }
                    else if (_HarmonicReactivePower3SecAggregation10MinStart.ContainsKey(harmonicNumber))
                    {
                        _HarmonicReactivePower3SecAggregation[harmonicNumber] = _HarmonicReactivePower3SecAggregation10MinStart[harmonicNumber].Clone() as AggregationData;
                        _HarmonicReactivePower3SecAggregation10MinStart.Remove(harmonicNumber);
                    }
                    else
                    {
                        _HarmonicReactivePower3SecAggregation[harmonicNumber].Clear();
                    }

                    valueCollection.Add(val);
                }

                // At 50 Hz the list holds 51 values, including the NaN placeholder.
                _SummaryDataAllHarmonicReactivePower3SecAggregation.SummUp(valueCollection, duration);
                _SummaryDataAllHarmonicReactivePower3SecAggregation.AddStartAndEndTimeStamp(start, end, duration);
            }
        }

        // 10 Min Aggregation
        public void InitializeSummaryHarmonicReactivePower10MinAggregation(int HarmonicNumber, CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // Same creation rule as the active per-harmonic ten-minute path.
            if (_IsHarmonicReactivePower10MinAggregationNeeded == false || _SummaryDataHarmonicReactivePower10MinAggregation == null)
            {
                if (_IsHarmonicReactivePower10MinAggregationNeeded == false)
                {
                    _HarmonicReactivePower10MinAggregation = new Dictionary<int, AggregationData>();
                }
                _IsHarmonicReactivePower10MinAggregationNeeded = true;
                _IsSummUpHarmonicReactivePower10MinAggregation = true;

                _SummaryDataHarmonicReactivePower10MinAggregation = new Dictionary<int, SummaryDataAggregation>();

                _IsReactivePowerSingleHarmonicNeeded = true;

                if (_ReactivePowerSingleHarmonicValue == null)
                {
                    _ReactivePowerSingleHarmonicValue = new double[MAX_NUMBER_OF_HARMONICS];
                }
            }

            if (_SummaryDataHarmonicReactivePower10MinAggregation.ContainsKey(HarmonicNumber) == true)
            {
                _SummaryDataHarmonicReactivePower10MinAggregation[HarmonicNumber].Clear();
            }
            else
            {
                AggregationData aggregation = new ArithmeticTenMinutesAggregation();
                SummaryDataAggregation summaryData = new SummaryDataAggregation(AvgType);

                if (_HarmonicReactivePower10MinAggregation.ContainsKey(HarmonicNumber) == false)
                {
                    _HarmonicReactivePower10MinAggregation.Add(HarmonicNumber, aggregation);
                }
                _SummaryDataHarmonicReactivePower10MinAggregation.Add(HarmonicNumber, summaryData);
            }

            _SummaryDataHarmonicReactivePower10MinAggregation[HarmonicNumber].AddAttribute(Attribute);
        }

        /// <summary>
        /// Private; records only into an empty summary, like every ten-minute close here.
        /// </summary>
        private void SummUpHarmonicReactivePower10MinAggregation(int HarmonicNumber)
        {
            if ((_HarmonicReactivePower10MinAggregation[HarmonicNumber].IsGroupFull == true) || ((_DoFlush == true) && (_HarmonicReactivePower10MinAggregation[HarmonicNumber].IsEmpty == false)))
            {
                if (_SummaryDataHarmonicReactivePower10MinAggregation[HarmonicNumber].IsEmpty == true)
                {
                    if (_HarmonicReactivePower10MinAggregation[HarmonicNumber].Flagd == CodesFlaged.MissingCycles)
                    {
                        _SummaryDataHarmonicReactivePower10MinAggregation[HarmonicNumber].Status = SummaryStatus.PartialData;
                    }

                    _HarmonicReactivePower10MinAggregation[HarmonicNumber].Aggregate();

                    double val = _HarmonicReactivePower10MinAggregation[HarmonicNumber].AggregationValue;
                    long start = _HarmonicReactivePower10MinAggregation[HarmonicNumber].StartTime;
                    long end = _HarmonicReactivePower10MinAggregation[HarmonicNumber].EndTime;
                    long timeInterval = end - start;
                    double duration = TimeSpan.FromTicks(timeInterval).TotalSeconds;

                    _HarmonicReactivePower10MinAggregation[HarmonicNumber].Clear();

                    _SummaryDataHarmonicReactivePower10MinAggregation[HarmonicNumber].SummUp(val, duration);
                    _SummaryDataHarmonicReactivePower10MinAggregation[HarmonicNumber].AddStartAndEndTimeStamp(start, end);
                }
            }
        }

        /// <summary>
        /// Fills reactive keys 1..MAX with ten-minute aggregators on the first call.
        /// </summary>
        public void InitializeSummaryAllHarmonicReactivePower10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataAllHarmonicReactivePower10MinAggregation == null)
            {
                _IsHarmonicReactivePower10MinAggregationNeeded = true;

                _IsReactivePowerSingleHarmonicNeeded = true;

                if (_ReactivePowerSingleHarmonicValue == null)
                {
                    _ReactivePowerSingleHarmonicValue = new double[MAX_NUMBER_OF_HARMONICS];
                }

                if (_HarmonicReactivePower10MinAggregation == null)
                {
                    _HarmonicReactivePower10MinAggregation = new Dictionary<int, AggregationData>();
                }

                if (_SummaryDataAllHarmonicReactivePower10MinAggregation == null)
                {
                    _SummaryDataAllHarmonicReactivePower10MinAggregation = new SummaryDataHarmonicAggregation(AvgType);
                }

                for (int harmonicNumber = 1; harmonicNumber <= MAX_NUMBER_OF_HARMONICS; harmonicNumber++)
                {
                    AggregationData aggregation = new ArithmeticTenMinutesAggregation();

                    _HarmonicReactivePower10MinAggregation.Add(harmonicNumber, aggregation);
                }

                delegate_SummUpAggregationParameters d = SummUpAllHarmonicReactivePower10MinAggregation;
                _AggregationDelegetas.Add(d);
            }

            _SummaryDataAllHarmonicReactivePower10MinAggregation.Clear();
            _SummaryDataAllHarmonicReactivePower10MinAggregation.AddAttribute(Attribute);
        }

        /// <summary>
        /// Harmonic 1's ten-minute reactive group decides when the whole list closes.
        /// </summary>
        void SummUpAllHarmonicReactivePower10MinAggregation()
        {
            if ((_HarmonicReactivePower10MinAggregation[1].IsGroupFull == true) || ((_DoFlush == true) && (_HarmonicReactivePower10MinAggregation[1].IsEmpty == false)))
            {
                if (_SummaryDataAllHarmonicReactivePower10MinAggregation.IsEmpty == true)
                {
                    if (_HarmonicReactivePower10MinAggregation[1].Flagd == CodesFlaged.MissingCycles)
                    {
                        _SummaryDataAllHarmonicReactivePower10MinAggregation.Status = SummaryStatus.PartialData;
                    }

                    long start = _HarmonicReactivePower10MinAggregation[1].StartTime;
                    long end = _HarmonicReactivePower10MinAggregation[1].EndTime;
                    long timeInterval = end - start;
                    double duration = TimeSpan.FromTicks(timeInterval).TotalSeconds;

                    List<double> valueCollection = new List<double>(MAX_NUMBER_OF_HARMONICS);
                    valueCollection.Add(Double.NaN);

                    for (int harmonicNumber = 1; harmonicNumber <= MAX_NUMBER_OF_HARMONICS; harmonicNumber++)
                    {
                        _HarmonicReactivePower10MinAggregation[harmonicNumber].Aggregate();

                        double val = _HarmonicReactivePower10MinAggregation[harmonicNumber].AggregationValue;

                        // A harmonic with its own summary is reset there, after it reads this window.
                        if (_SummaryDataHarmonicReactivePower10MinAggregation == null || _SummaryDataHarmonicReactivePower10MinAggregation.ContainsKey(harmonicNumber) == false)
                        {
                            _HarmonicReactivePower10MinAggregation[harmonicNumber].Clear();
                        }

                        valueCollection.Add(val);
                    }

                    _SummaryDataAllHarmonicReactivePower10MinAggregation.SummUp(valueCollection, duration);
                    _SummaryDataAllHarmonicReactivePower10MinAggregation.AddStartAndEndTimeStamp(start, end, duration);
                }
            }
        }

        #endregion
        
        #region Getters

        #region SummaryData

        // basic
        public SummaryDataClassA SummaryActivePower
        {
            get
            {
                // Null until InitializeSummaryActivePower runs; the same holds for each summary
                // getter below and its Initialize method.
                return _SummaryDataActivePower;
            }
        }

        public SummaryDataClassA SummaryReactivePower
        {
            get
            {
                return _SummaryDataReactivePower;
            }
        }

        public SummaryDataClassA SummaryApparentPower
        {
            get
            {
                return _SummaryDataApparentPower;
            }
        }

        public SummaryDataClassA SummaryPowerFactor
        {
            get
            {
                return _SummaryDataPowerFactor;
            }
        }

        // fundamental
        public SummaryDataClassA SummaryActivePowerFundamental
        {
            get
            {
                return _SummaryDataActivePowerFundamental;
            }
        }

        public SummaryDataClassA SummaryReactivePowerFundamental
        {
            get
            {
                return _SummaryDataReactivePowerFundamental;
            }
        }

        public SummaryDataClassA SummaryApparentPowerFundamental
        {
            get
            {
                return _SummaryDataApparentPowerFundamental;
            }
        }

        public SummaryDataClassA SummaryPowerFactorFundamental
        {
            get
            {
                return _SummaryDataPowerFactorFundamental;
            }
        }

        // harmonic
        public SummaryDataClassA SummaryHarmonicsActivePower
        {
            get
            {
                return _SummaryDataHarmonicsActivePower;
            }
        }

        public SummaryDataClassA SummaryHarmonicsReactivePower
        {
            get
            {
                return _SummaryDataHarmonicsReactivePower;
            }
        }

        public SummaryDataClassA SummaryHarmonicsApparentPower
        {
            get
            {
                return _SummaryDataHarmonicsApparentPower;
            }
        }

        public SummaryDataClassA SummaryHarmonicsPowerFactor
        {
            get
            {
                return _SummaryDataHarmonicsPowerFactor;
            }
        }

        /// <summary>
        /// Throws for an inter-harmonic that was never registered, instead of returning null.
        /// </summary>
        public SummaryDataClassA SummaryDataInterHarmonicAngle(int InterHarmonicNumber)
        {
            if (_SummaryDataInterHarmonicAngle.ContainsKey(InterHarmonicNumber) == false)
            {
                throw new ArgumentException("The inter harmonic " + InterHarmonicNumber + " was not initialized");
            }

            return _SummaryDataInterHarmonicAngle[InterHarmonicNumber];
        }

        public SummaryDataHarmonicClassA SummaryDataInterHarmonicAngleAll
        {
            get
            {
                return _SummaryDataInterHarmonicAngleAll;
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for an unregistered harmonic, and NullReferenceException
        /// when no single harmonic was ever registered.
        /// </summary>
        public SummaryDataClassA SummaryActivePowerSingleHarmonic(int HarmonicNumber)
        {
            return _SummaryDataActivePowerSingleHarmonic[HarmonicNumber];
        }

        public SummaryDataClassA SummaryReactivePowerSingleHarmonic(int HarmonicNumber)
        {
            // The map is indexed directly, so an unregistered harmonic throws, as with the active
            // getter.
            return _SummaryDataReactivePowerSingleHarmonic[HarmonicNumber];
        }

        #region Aggregation

        // 3 Seconds Aggregation
        // basic
        public SummaryDataAggregation SummaryActivePower3SecAggregation
        {
            get
            {
                // Null until InitializeSummaryActivePower3SecAggregation runs.
                return _SummaryDataActivePower3SecAggregation;
            }
        }

        public SummaryDataAggregation SummaryActivePower10MinAggregation
        {
            get
            {
                return _SummaryDataActivePower10MinAggregation;
            }
        }

        public SummaryDataAggregation SummaryReactivePower3SecAggregation
        {
            get
            {
                return _SummaryDataReactivePower3SecAggregation;
            }
        }

        public SummaryDataAggregation SummaryReactivePower10MinAggregation
        {
            get
            {
                return _SummaryDataReactivePower10MinAggregation;
            }
        }

        public SummaryDataAggregation SummaryApparentPower3SecAggregation
        {
            get
            {
                return _SummaryDataApparentPower3SecAggregation;
            }
        }

        public SummaryDataAggregation SummaryApparentPower10MinAggregation
        {
            get
            {
                return _SummaryDataApparentPower10MinAggregation;
            }
        }

        public SummaryDataAggregation SummaryPowerFactor3SecAggregation
        {
            get
            {
                return _SummaryDataPowerFactor3SecAggregation;
            }
        }

        public SummaryDataAggregation SummaryPowerFactor10MinAggregation
        {
            get
            {
                return _SummaryDataPowerFactor10MinAggregation;
            }
        }

        // fundamental
        public SummaryDataAggregation SummaryActivePowerFundamental3SecAggregation
        {
            get
            {
                return _SummaryDataActivePowerFundamental3SecAggregation;
            }
        }
        
        public SummaryDataAggregation SummaryActivePowerFundamental10MinAggregation
        {
            get
            {
                return _SummaryDataActivePowerFundamental10MinAggregation;
            }
        }

        public SummaryDataAggregation SummaryReactivePowerFundamental3SecAggregation
        {
            get
            {
                return _SummaryDataReactivePowerFundamental3SecAggregation;
            }
        }

        public SummaryDataAggregation SummaryReactivePowerFundamental10MinAggregation
        {
            get
            {
                return _SummaryDataReactivePowerFundamental10MinAggregation;
            }
        }

        public SummaryDataAggregation SummaryApparentPowerFundamental3SecAggregation
        {
            get
            {
                return _SummaryDataApparentPowerFundamental3SecAggregation;
            }
        }

        public SummaryDataAggregation SummaryApparentPowerFundamental10MinAggregation
        {
            get
            {
                return _SummaryDataApparentPowerFundamental10MinAggregation;
            }
        }

        public SummaryDataAggregation SummaryPowerFactorFundamental3SecAggregation
        {
            get
            {
                return _SummaryDataPowerFactorFundamental3SecAggregation;
            }
        }

        public SummaryDataAggregation SummaryPowerFactorFundamental10MinAggregation
        {
            get
            {
                return _SummaryDataPowerFactorFundamental10MinAggregation;
            }
        }

        // harmonic
        public SummaryDataAggregation SummaryHarmonicsActivePower3SecAggregation
        {
            get
            {
                return _SummaryDataHarmonicsActivePower3SecAggregation;
            }
        }

        public SummaryDataAggregation SummaryHarmonicsActivePower10MinAggregation
        {
            get
            {
                return _SummaryDataHarmonicsActivePower10MinAggregation;
            }
        }

        public SummaryDataAggregation SummaryHarmonicsReactivePower3SecAggregation
        {
            get
            {
                return _SummaryDataHarmonicsReactivePower3SecAggregation;
            }
        }

        public SummaryDataAggregation SummaryHarmonicsReactivePower10MinAggregation
        {
            get
            {
                return _SummaryDataHarmonicsReactivePower10MinAggregation;
            }
        }

        public SummaryDataAggregation SummaryHarmonicsApparentPower3SecAggregation
        {
            get
            {
                return _SummaryDataHarmonicsApparentPower3SecAggregation;
            }
        }

        public SummaryDataAggregation SummaryHarmonicsApparentPower10MinAggregation
        {
            get
            {
                return _SummaryDataHarmonicsApparentPower10MinAggregation;
            }
        }

        public SummaryDataAggregation SummaryHarmonicsPowerFactor3SecAggregation
        {
            get
            {
                return _SummaryDataHarmonicsPowerFactor3SecAggregation;
            }
        }

        public SummaryDataAggregation SummaryHarmonicsPowerFactor10MinAggregation
        {
            get
            {
                return _SummaryDataHarmonicsPowerFactor10MinAggregation;
            }
        }

        // harmonic
        public SummaryDataAggregation SummaryDataHarmonicActivePower3SecAggregation(int HarmonicNumber)
        {
            // The map is null until a per-harmonic registration, so before one this check throws
            // NullReferenceException.
            if (_SummaryDataHarmonicActivePower3SecAggregation.ContainsKey(HarmonicNumber) == false)
            {
                throw new ArgumentException("The harmonic " + HarmonicNumber + " was not initialized");
            }

            return _SummaryDataHarmonicActivePower3SecAggregation[HarmonicNumber];
        }

        public SummaryDataAggregation SummaryDataHarmonicActivePower10MinAggregation(int HarmonicNumber)
        {
            // Same check as the 3-second getter, for the ten-minute map.
            if (_SummaryDataHarmonicActivePower10MinAggregation.ContainsKey(HarmonicNumber) == false)
            {
                throw new ArgumentException("The harmonic " + HarmonicNumber + " was not initialized");
            }

            return _SummaryDataHarmonicActivePower10MinAggregation[HarmonicNumber];
        }

        public SummaryDataAggregation SummaryDataHarmonicReactivePower3SecAggregation(int HarmonicNumber)
        {
            // Same check, for the reactive 3-second map.
            if (_SummaryDataHarmonicReactivePower3SecAggregation.ContainsKey(HarmonicNumber) == false)
            {
                throw new ArgumentException("The harmonic " + HarmonicNumber + " was not initialized");
            }

            return _SummaryDataHarmonicReactivePower3SecAggregation[HarmonicNumber];
        }

        public SummaryDataAggregation SummaryDataHarmonicReactivePower10MinAggregation(int HarmonicNumber)
        {
            // Same check, for the reactive ten-minute map.
            if (_SummaryDataHarmonicReactivePower10MinAggregation.ContainsKey(HarmonicNumber) == false)
            {
                throw new ArgumentException("The harmonic " + HarmonicNumber + " was not initialized");
            }

            return _SummaryDataHarmonicReactivePower10MinAggregation[HarmonicNumber];
        }

        public SummaryDataHarmonicClassA SummaryDataActivePowerAllHarmonic
        {
            get
            {
                // Null until the all-harmonic Initialize runs.
                return _SummaryDataActivePowerAllHarmonic;
            }
        }

        public SummaryDataHarmonicClassA SummaryDataReactivePowerAllHarmonic
        {
            get
            {
                return _SummaryDataReactivePowerAllHarmonic;
            }
        }

        /// <summary>
        /// The SummaryDataHarmonicAggregation field is returned as SummaryDataHarmonicClassA, so
        /// the conversion from one type to the other happens here.
        /// </summary>
        public SummaryDataHarmonicClassA SummaryDataAllHarmonicActivePower3SecAggregation
        {
            get
            {
                return _SummaryDataAllHarmonicActivePower3SecAggregation;
            }
        }

        public SummaryDataHarmonicClassA SummaryDataAllHarmonicActivePower10MinAggregation
        {
            get
            {
                return _SummaryDataAllHarmonicActivePower10MinAggregation;
            }
        }

        public SummaryDataHarmonicClassA SummaryDataAllHarmonicReactivePower3SecAggregation
        {
            get
            {
                return _SummaryDataAllHarmonicReactivePower3SecAggregation;
            }
        }

        public SummaryDataHarmonicClassA SummaryDataAllHarmonicReactivePower10MinAggregation
        {
            get
            {
                return _SummaryDataAllHarmonicReactivePower10MinAggregation;
            }
        }

        #endregion

        #endregion

        #region SingalData

        // calculate data
        public double ActivePower
        {
            get
            {
                // Holds the last computed value; after NextGroup and before Calculate it is still
                // the previous group's.
                return _ActivePowerValue;
            }
        }

        /// <summary>
        /// After CalculatePower this is the signed magnitude sqrt(S^2 - P^2), not the raw cross
        /// sum.
        /// </summary>
        public double ReactivePower
        {
            get
            {
                return _ReactivePowerValue;
            }
        }

        public double ApparentPower
        {
            get
            {
                // Vrms times Irms from the last computation.
                return _ApparentPowerValue;
            }
        }

        public double PowerFactor
        {
            get
            {
                // NaN for a group whose apparent power was 0.
                return _PowerFactorValue;
            }
        }

        public double ActivePowerFundamental
        {
            get
            {
                // Computed from the single fundamental bin.
                return _ActivePowerFundamentalValue;
            }
        }

        public double ReactivePowerFundamental
        {
            get
            {
                // Signed magnitude from the fundamental S and P.
                return _ReactivePowerFundamentalValue;
            }
        }

        public double ApparentPowerFundamental
        {
            get
            {
                return _ApparentPowerFundamentalValue;
            }
        }

        public double PowerFactorFundamental
        {
            get
            {
                return _PowerFactorFundamentalValue;
            }
        }

        public double ActivePowerHarmonics
        {
            get
            {
                // Sum over harmonic orders 2 to MAX.
                return _HarmonicsActivePowerValue;
            }
        }

        public double ReactivePowerHarmonics
        {
            get
            {
                // Signed magnitude from the harmonics S and P, once the combined loop has run.
                return _HarmonicsReactivePowerValue;
            }
        }
        
        public double ApparentPowerHarmonics
        {
            get
            {
                return _HarmonicsApparentPowerValue;
            }
        }

        /// <summary>
        /// In the harmonics active-only path this field can hold an accumulated cross term, not a
        /// power factor.
        /// </summary>
        public double PowerFactorHarmonics
        {
            get
            {
                return _HarmonicsPowerFactorValue;
            }
        }

        #endregion

        #endregion

        #region IsNeeded

        // do any data
        //basic
        public bool IsActivePowerNeeded
        {
            get
            {
                return _IsActivePowerNeeded;
            }
            set
            {
                // Summaries and aggregations read the value field whether or not this flag is set,
                // so clearing it leaves them the last computed value.
                _IsActivePowerNeeded = value;
            }
        }

        public bool IsReactivePowerNeeded
        {
            get
            {
                return _IsReactivePowerNeeded;
            }
            set
            {
                // Setting this true also makes CalculatePower compute S and P.
                _IsReactivePowerNeeded = value;
            }
        }

        public bool IsApparentPowerNeeded
        {
            get
            {
                return _IsApparentPowerNeeded;
            }
            set
            {
                _IsApparentPowerNeeded = value;
            }
        }

        public bool IsPowerFactorNeeded
        {
            get
            {
                return _IsPowerFactorNeeded;
            }
            set
            {
                // Setting this true makes CalculatePower compute P, Q and S as well.
                _IsPowerFactorNeeded = value;
            }
        }

        // fundamental
        public bool IsActivePowerFundamentalNeeded
        {
            get
            {
                return _IsActivePowerFundamentalNeeded;
            }
            set
            {
                // Same rule as the whole-signal setters: a cleared flag leaves readers the last
                // fundamental value.
                _IsActivePowerFundamentalNeeded = value;
            }
        }

        public bool IsReactivePowerFundamentalNeeded
        {
            get
            {
                return _IsReactivePowerFundamentalNeeded;
            }
            set
            {
                // Setting this true also computes the fundamental S and P.
                _IsReactivePowerFundamentalNeeded = value;
            }
        }

        public bool IsApparentPowerFundamentalNeeded
        {
            get
            {
                return _IsApparentPowerFundamentalNeeded;
            }
            set
            {
                _IsApparentPowerFundamentalNeeded = value;
            }
        }

        public bool IsPowerFactorFundamentalNeeded
        {
            get
            {
                return _IsPowerFactorFundamentalNeeded;
            }
            set
            {
                _IsPowerFactorFundamentalNeeded = value;
            }
        }

        // harmonics
        public bool IsHarmonicsActivePowerNeeded
        {
            get
            {
                return _IsHarmonicsActivePowerNeeded;
            }

            set
            {
                // Setting this true runs the harmonics active-only path, unless Q or the power
                // factor is also needed.
                _IsHarmonicsActivePowerNeeded = value;
            }
        }

        public bool IsHarmonicsReactivePowerNeeded
        {
            get
            {
                return _IsHarmonicsReactivePowerNeeded;
            }

            set
            {
                _IsHarmonicsReactivePowerNeeded = value;
            }
        }

        public bool IsHarmonicsApparentPowerNeeded
        {
            get
            {
                return _IsHarmonicsApparentPowerNeeded;
            }

            set
            {
                _IsHarmonicsApparentPowerNeeded = value;
            }
        }

        public bool IsHarmonicsPowerFactorNeeded
        {
            get
            {
                return _IsHarmonicsPowerFactorNeeded;
            }

            set
            {
                // Setting this true makes CalculatePowerHarmonics take its combined loop.
                _IsHarmonicsPowerFactorNeeded = value;
            }
        }

        /// <summary>
        /// Turns every calculation off. Flags only turn on again through Initialize calls or the
        /// setters, and the delegates already registered stay in place.
        /// </summary>
        public void InitializeNeededFlags()
        {
            // basic
            _IsActivePowerNeeded = false;
            _IsReactivePowerNeeded = false;
            _IsApparentPowerNeeded = false;
            _IsPowerFactorNeeded = false;

            // fundamental
            _IsActivePowerFundamentalNeeded = false;
            _IsReactivePowerFundamentalNeeded = false;
            _IsApparentPowerFundamentalNeeded = false;
            _IsPowerFactorFundamentalNeeded = false;

            // harmonics
            _IsHarmonicsActivePowerNeeded = false;
            _IsHarmonicsReactivePowerNeeded = false;
            _IsHarmonicsApparentPowerNeeded = false;
            _IsHarmonicsPowerFactorNeeded = false;

            // harmonic
            _IsActivePowerSingleHarmonicNeeded = false;
            // The per-key SummUp flags are cleared too, so the SummUp loops stop until the
            // per-harmonic Initialize runs again.
            _IsSummUpActivePowerSingleHarmonic = false;
            
            _IsReactivePowerSingleHarmonicNeeded = false;
            _IsSummUpReactivePowerSingleHarmonic = false;

            // aggregation
            // basic
            _IsActivePower3SecAggregationNeeded = false;
            _IsActivePower10MinAggregationNeeded = false;

            _IsReactivePower3SecAggregationNeeded = false;
            _IsReactivePower10MinAggregationNeeded = false;

            _IsApparentPower3SecAggregationNeeded = false;
            _IsApparentPower10MinAggregationNeeded = false;

            _IsPowerFactor3SecAggregationNeeded = false;
            _IsPowerFactor10MinAggregationNeeded = false;

            // fundamental
            _IsActivePowerFundamental3SecAggregationNeeded = false;
            _IsActivePowerFundamental10MinAggregationNeeded = false;

            _IsReactivePowerFundamental3SecAggregationNeeded = false;
            _IsReactivePowerFundamental10MinAggregationNeeded = false;

            _IsApparentPowerFundamental3SecAggregationNeeded = false;
            _IsApparentPowerFundamental10MinAggregationNeeded = false;

            _IsPowerFactorFundamental3SecAggregationNeeded = false;
            _IsPowerFactorFundamental10MinAggregationNeeded = false;

            // harmonics
            _IsHarmonicsActivePower3SecAggregationNeeded = false;
            _IsHarmonicsActivePower10MinAggregationNeeded = false;

            _IsHarmonicsReactivePower3SecAggregationNeeded = false;
            _IsHarmonicsReactivePower10MinAggregationNeeded = false;

            _IsHarmonicsApparentPower3SecAggregationNeeded = false;
            _IsHarmonicsApparentPower10MinAggregationNeeded = false;

            _IsHarmonicsPowerFactor3SecAggregationNeeded = false;
            _IsHarmonicsPowerFactor10MinAggregationNeeded = false;

            // harmonic
            _IsHarmonicActivePower3SecAggregationNeeded = false;
            _IsSummUpHarmonicActivePower3SecAggregation = false;

            _IsHarmonicActivePower10MinAggregationNeeded = false;
            _IsSummUpHarmonicActivePower10MinAggregation = false;

            _IsHarmonicReactivePower3SecAggregationNeeded = false;
            _IsSummUpHarmonicReactivePower3SecAggregation = false;
            
            _IsHarmonicReactivePower10MinAggregationNeeded = false;
            _IsSummUpHarmonicReactivePower10MinAggregation = false;
        }

        /// <summary>
        /// Marks every computed value stale, so the next Calculate recomputes what is needed from
        /// the new group's spectra.
        /// </summary>
        private void InitializeValidate()
        {
            //  base data is always valid
            
            // basic
            _ActivePowerValid = false;
            _ReactivePowerValid = false;
            _ApparentPowerValid = false;
            _PowerFactorValid = false;

            // fundamental data
            _ActivePowerFundamentalValid = false;
            _ReactivePowerFundamentalValid = false;
            _ApparentPowerFundamentalValid = false;
            _PowerFactorFundamentalValid = false;

            // harmonics rms
            _HarmonicsActivePowerValid = false;
            _HarmonicsReactivePowerValid = false;
            _HarmonicsApparentPowerValid = false;
            _HarmonicsPowerFactorValid = false;

            // harmonic
            _ActivePowerSingleHarmonicValid = false;
            // The single-harmonic arrays keep their contents; only these flags mark them stale.
            _ReactivePowerSingleHarmonicValid = false;
        }

        private void InitializeDelegates()
        {
            // Created fresh, so any delegates from before are dropped; this runs only from the
            // constructor.
            _BaseDelegetas = new HashSet<delegate_SummUpBaseParameters>();
            _AggregationDelegetas = new HashSet<delegate_SummUpAggregationParameters>();
        }

        /// <summary>
        /// Base summary methods take the group duration in seconds.
        /// </summary>
        private delegate void delegate_SummUpBaseParameters(double Duration);
        /// <summary>
        /// Aggregation close methods take nothing; they read the aggregators and _DoFlush directly.
        /// </summary>
        private delegate void delegate_SummUpAggregationParameters();

        #endregion
        
        #region ISIgnalBaseClassA Members

        /// <summary>
        /// Voltage and current must describe the same group. Different durations mean the signals
        /// are out of step, and this throws.
        /// </summary>
        public long CurrentGroupDuration
        {
            get 
            { 
                // Compared in the group's own duration unit; the seconds version below does the
                // same check in seconds.
                ClassABaseData v = _VoltageDataSignal.BaseData;
                CycleGroup vg = v.Group;

                ClassABaseData c = _CurrentDataSignal.BaseData;
                CycleGroup cg = c.Group;

                if (vg.Duration != cg.Duration)
                {
                    throw new ArgumentException("Not synchronize group duration");
                }

                return vg.Duration; 
            }
        }

        public double CurrentGroupDurationInSeconds
        {
            get
            {
                ClassABaseData v = _VoltageDataSignal.BaseData;
                CycleGroup vg = v.Group;

                ClassABaseData c = _CurrentDataSignal.BaseData;
                CycleGroup cg = c.Group;

                // Exact equality on doubles, so durations that differ only by rounding also throw.
                if (vg.DurationInSeconds != cg.DurationInSeconds)
                {
                    throw new ArgumentException("Not synchronize group duration");
                }

                return vg.DurationInSeconds;
            }
        }

        /// <summary>
        /// Timestamps and the 10-minute boundary come from the voltage signal only. The current
        /// signal is assumed to be aligned with it.
        /// </summary>
        public long BaseDataStartTime
        {
            get
            {
                // Also stamped on every value added to an aggregation group.
                return _VoltageDataSignal.BaseData.StartTime;
            }
        }

        public long BaseDataEndTime
        {
            get
            {
                return _VoltageDataSignal.BaseData.EndTime;
            }
        }

        public bool IsBaseDataStartAt10Min
        {
            get
            {
                // Decides when each 3-second aggregation opens a boundary group; the current
                // signal's own mark is used only by the suppress-mode start check.
                return _VoltageDataSignal.BaseData.IsStartAt10Min;
            }
        }

        #endregion
    }
}
