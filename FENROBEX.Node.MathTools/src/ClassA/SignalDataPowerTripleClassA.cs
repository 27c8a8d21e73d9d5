/*
 * Combines three per-phase power signals into three-phase totals of active, reactive and apparent
 * power and power factor, for the whole signal, its fundamental and its harmonics. It turns those
 * totals into running summaries and into 3-second and 10-minute aggregated summaries. Initialize
 * methods run first: each creates its summary or accumulator, sets the flags that decide which
 * totals are summed and which values the phases supply, and registers a delegate. For each
 * measurement group the caller runs a Calculate variant, which sums the phases, stamps the result
 * with phase 1's timing and feeds the accumulators, and then a SummUp variant, which runs the
 * registered delegates. A suppress mode holds back all computation until every phase reports a
 * group starting on a 10-minute boundary.
 */
using System.Collections.Generic;
using FENROBEX.Node.Common;
using FENROBEX.Node.Common.Data.Enums;
using FENROBEX.Server.Common.Data.Codes;

namespace FENROBEX.Node.MathTools.ClassA
{
    /// <summary>
    /// Holds the same set of state for each of twelve quantities (four base, four fundamental, four
    /// harmonic): a value field, a 3-second accumulator, a pending boundary accumulator, a
    /// 10-minute accumulator, a running summary, two aggregation summaries and their flags. A
    /// change to one quantity usually has to be repeated for its eleven siblings, because no code
    /// is shared between them.
    /// </summary>
    public class SignalDataPowerTripleClassA : ISIgnalBaseClassA, ISIgnalPowerClassA
    {
        #region Delegetas

        /// <summary>
        /// Signature of the interval closers such as SummUpActivePower3SecAggregation. They take no
        /// argument because everything they need, including timestamps, lives in fields of this
        /// object.
        /// </summary>
        delegate void delegate_SummUpAggregationParameters();
        /// <summary>
        /// Signature of the per-group running-summary updaters. Duration is the group length in
        /// seconds taken from CurrentGroupDurationInSeconds, and it is passed as the weight of the
        /// stored total.
        /// </summary>
        delegate void delegate_SummUpBaseParameters(double Duration);

        /// <summary>
        /// Filled only by the running-summary Initialize methods, one entry per quantity at most.
        /// HashSet enumeration order is unspecified, so SummUp must not rely on the order in which
        /// the summaries are updated.
        /// </summary>
        private HashSet<delegate_SummUpBaseParameters> _BaseDelegetas;
        /// <summary>
        /// Filled by the 3-second and 10-minute Initialize methods and enumerated by SummUp,
        /// SummUpInSuppressMode and SummUpFlush. Nothing removes entries, so once registered, an
        /// aggregation is closed on every SummUp for the rest of the object's life.
        /// </summary>
        private HashSet<delegate_SummUpAggregationParameters> _AggregationDelegetas;

        #endregion

        #region Signal Information

        /// <summary>
        /// _P1 is set by both constructors and is the only phase that supplies timing, the
        /// 10-minute boundary marker and the group duration.
        /// </summary>
        SignalDataPowerClassA _P1;
        /// <summary>
        /// _P2 and _P3 are assigned only by the three-phase constructor and stay null after the
        /// single-phase one. Every Initialize method that raises phase flags dereferences them, so
        /// those methods need the three-phase constructor.
        /// </summary>
        SignalDataPowerClassA _P2;
        SignalDataPowerClassA _P3;

        // Base
        double _ActivePowerValue;
        /// <summary>
        /// These value fields hold the totals of the most recent computation and are read by the
        /// feeders and the summary updaters. A field is rewritten only when its flag is set, so a
        /// quantity that is not needed keeps its previous value, initially 0.
        /// </summary>
        double _ReactivePowerValue;
        double _ApparentPowerValue;
        /// <summary>
        /// The three power-factor fields carry |P/S| signed by the reactive total, NaN when the
        /// apparent total was zero, and 0 in the single-phase topology.
        /// </summary>
        double _PowerFactorValue;

        // Fundamental
        double _ActivePowerFundamentalValue;
        double _ReactivePowerFundamentalValue;
        double _ApparentPowerFundamentalValue;
        double _PowerFactorFundamentalValue;

        // Harmonics
        double _HarmonicsActivePowerValue;
        double _HarmonicsReactivePowerValue;
        double _HarmonicsApparentPowerValue;
        double _HarmonicsPowerFactorValue;

        /// <summary>
        /// Latches to true the first time all three phases start a group on a 10-minute boundary
        /// while a suppress-mode method runs. No method here clears it, so the wait for the
        /// boundary happens only once per object.
        /// </summary>
        protected bool _Found10MinDataForAggregation;
        /// <summary>
        /// False until SummUpFlush runs. No method here sets it back to false, so once set, every
        /// closer also emits non-empty partial intervals on every later call.
        /// </summary>
        bool _DoFlush;
        #endregion

        #region Aggregation Signal Member
        // Base
        bool IsBaseDataStartAt10Min;
        /// <summary>
        /// Copied from phase 1 on every computation and passed with every AddValue. The closers
        /// later read the accumulators' own StartTime and EndTime and subtract them as ticks.
        /// </summary>
        long BaseDataStartTime;
        long BaseDataEndTime;

        /// <summary>
        /// Each quantity has three accumulators: the open 3-second interval, an optional parallel
        /// interval started at a 10-minute boundary, and the 10-minute interval. The open and
        /// 10-minute ones stay null until their Initialize method runs.
        /// </summary>
        AggregationData _ActivePower3SecAggregation;
        /// <summary>
        /// A null value means no boundary interval is pending. A non-null value exists only between
        /// a boundary group and the next close of the open 3-second interval.
        /// </summary>
        AggregationData _ActivePower3SecAggregation10MinStart;
        /// <summary>
        /// Created only by the matching 10-minute Initialize method. It is fed by the 10-minute
        /// feeders without any boundary splitting.
        /// </summary>
        AggregationData _ActivePower10MinAggregation;

        AggregationData _ReactivePower3SecAggregation;
        AggregationData _ReactivePower3SecAggregation10MinStart;
        AggregationData _ReactivePower10MinAggregation;

        AggregationData _ApparentPower3SecAggregation;
        AggregationData _ApparentPower3SecAggregation10MinStart;
        AggregationData _ApparentPower10MinAggregation;

        AggregationData _PowerFactor3SecAggregation;
        AggregationData _PowerFactor3SecAggregation10MinStart;
        AggregationData _PowerFactor10MinAggregation;

        // Fundamental
        AggregationData _ActivePowerFundamental3SecAggregation;
        AggregationData _ActivePowerFundamental3SecAggregation10MinStart;
        AggregationData _ActivePowerFundamental10MinAggregation;

        AggregationData _ReactivePowerFundamental3SecAggregation;
        AggregationData _ReactivePowerFundamental3SecAggregation10MinStart;
        AggregationData _ReactivePowerFundamental10MinAggregation;

        AggregationData _ApparentPowerFundamental3SecAggregation;
        AggregationData _ApparentPowerFundamental3SecAggregation10MinStart;
        AggregationData _ApparentPowerFundamental10MinAggregation;

        AggregationData _PowerFactorFundamental3SecAggregation;
        AggregationData _PowerFactorFundamental3SecAggregation10MinStart;
        AggregationData _PowerFactorFundamental10MinAggregation;

        // Harmonics 
        AggregationData _HarmonicsActivePower3SecAggregation;
        AggregationData _HarmonicsActivePower3SecAggregation10MinStart;
        AggregationData _HarmonicsActivePower10MinAggregation;

        AggregationData _HarmonicsReactivePower3SecAggregation;
        AggregationData _HarmonicsReactivePower3SecAggregation10MinStart;
        AggregationData _HarmonicsReactivePower10MinAggregation;

        AggregationData _HarmonicsApparentPower3SecAggregation;
        AggregationData _HarmonicsApparentPower3SecAggregation10MinStart;
        AggregationData _HarmonicsApparentPower10MinAggregation;

        AggregationData _HarmonicsPowerFactor3SecAggregation;
        AggregationData _HarmonicsPowerFactor3SecAggregation10MinStart;
        AggregationData _HarmonicsPowerFactor10MinAggregation;
        #endregion

        #region Summary Data Members

        // Base
        SummaryDataClassA _SummaryDataActivePower;
        /// <summary>
        /// Each running summary is paired with a flag. The summary stays null until its Initialize
        /// method runs, while the flag can also be set indirectly, for example by an aggregation
        /// Initialize method or by power-factor promotion inside the Calculate variants.
        /// </summary>
        bool _IsActivePowerNeeded;

        SummaryDataClassA _SummaryDataReActivePower;
        bool _IsReactivePowerNeeded;

        SummaryDataClassA _SummaryDataApparentPower;
        bool _IsApparentPowerNeeded;

        SummaryDataClassA _SummaryDataPowerFactor;
        bool _IsPowerFactorNeeded;

        // Fundamental
        SummaryDataClassA _SummaryDataActivePowerFundamental;
        /// <summary>
        /// The fundamental and harmonic flags drive the same pattern as the base ones. Calculate
        /// reads them to decide which sums to form, and a power-factor flag promotes the three
        /// powers of its own group.
        /// </summary>
        bool _IsActivePowerFundamentalNeeded;

        SummaryDataClassA _SummaryDataReActivePowerFundamental;
        bool _IsReactivePowerFundamentalNeeded;

        SummaryDataClassA _SummaryDataApparentPowerFundamental;
        bool _IsApparentPowerFundamentalNeeded;

        SummaryDataClassA _SummaryDataPowerFactorFundamental;
        bool _IsPowerFactorFundamentalNeeded;

        // Harmonics
        SummaryDataClassA _SummaryDataHarmonicsActivePower;
        bool _IsHarmonicsActivePowerNeeded;

        SummaryDataClassA _SummaryDataHarmonicsReActivePower;
        bool _IsHarmonicsReactivePowerNeeded;

        SummaryDataClassA _SummaryDataHarmonicsApparentPower;
        bool _IsHarmonicsApparentPowerNeeded;

        SummaryDataClassA _SummaryDataHarmonicsPowerFactor;
        bool _IsHarmonicsPowerFactorNeeded;

        #endregion

        #region Summary Aggregation Members

        // Base
        protected SummaryDataAggregation _SummaryDataActivePower3SecAggregation;
        /// <summary>
        /// The aggregation flags also serve as "already initialized" markers. Initialize tests them
        /// instead of testing for null, and CalculateAggregation passes them to the feeders to
        /// decide which accumulators receive values.
        /// </summary>
        protected bool _IsActivePower3SecAggregationNeeded;

        /// <summary>
        /// The 10-minute flags guard their Initialize method in the same way and are the arguments
        /// of the 10-minute feeders.
        /// </summary>
        protected SummaryDataAggregation _SummaryDataActivePower10MinAggregation;
        protected bool _IsActivePower10MinAggregationNeeded;

        protected SummaryDataAggregation _SummaryDataReactivePower3SecAggregation;
        protected bool _IsReactivePower3SecAggregationNeeded;

        protected SummaryDataAggregation _SummaryDataReactivePower10MinAggregation;
        protected bool _IsReactivePower10MinAggregationNeeded;

        protected SummaryDataAggregation _SummaryDataApparentPower3SecAggregation;
        protected bool _IsApparentPower3SecAggregationNeeded;

        protected SummaryDataAggregation _SummaryDataApparentPower10MinAggregation;
        protected bool _IsApparentPower10MinAggregationNeeded;

        protected SummaryDataAggregation _SummaryDataPowerFactor3SecAggregation;
        protected bool _IsPowerFactor3SecAggregationNeeded;

        protected SummaryDataAggregation _SummaryDataPowerFactor10MinAggregation;
        protected bool _IsPowerFactor10MinAggregationNeeded;

        // Fundamental
        protected SummaryDataAggregation _SummaryDataActivePowerFundamental3SecAggregation;
        protected bool _IsActivePowerFundamental3SecAggregationNeeded;

        protected SummaryDataAggregation _SummaryDataActivePowerFundamental10MinAggregation;
        protected bool _IsActivePowerFundamental10MinAggregationNeeded;

        protected SummaryDataAggregation _SummaryDataReactivePowerFundamental3SecAggregation;
        protected bool _IsReactivePowerFundamental3SecAggregationNeeded;

        protected SummaryDataAggregation _SummaryDataReactivePowerFundamental10MinAggregation;
        protected bool _IsReactivePowerFundamental10MinAggregationNeeded;

        protected SummaryDataAggregation _SummaryDataApparentPowerFundamental3SecAggregation;
        protected bool _IsApparentPowerFundamental3SecAggregationNeeded;

        protected SummaryDataAggregation _SummaryDataApparentPowerFundamental10MinAggregation;
        protected bool _IsApparentPowerFundamental10MinAggregationNeeded;

        protected SummaryDataAggregation _SummaryDataPowerFactorFundamental3SecAggregation;
        protected bool _IsPowerFactorFundamental3SecAggregationNeeded;

        protected SummaryDataAggregation _SummaryDataPowerFactorFundamental10MinAggregation;
        protected bool _IsPowerFactorFundamental10MinAggregationNeeded;

        // Harmonics
        protected SummaryDataAggregation _SummaryDataHarmonicsActivePower3SecAggregation;
        protected bool _IsHarmonicsActivePower3SecAggregationNeeded;

        protected SummaryDataAggregation _SummaryDataHarmonicsActivePower10MinAggregation;
        protected bool _IsHarmonicsActivePower10MinAggregationNeeded;

        protected SummaryDataAggregation _SummaryDataHarmonicsReactivePower3SecAggregation;
        protected bool _IsHarmonicsReactivePower3SecAggregationNeeded;

        protected SummaryDataAggregation _SummaryDataHarmonicsReactivePower10MinAggregation;
        protected bool _IsHarmonicsReactivePower10MinAggregationNeeded;

        protected SummaryDataAggregation _SummaryDataHarmonicsApparentPower3SecAggregation;
        protected bool _IsHarmonicsApparentPower3SecAggregationNeeded;

        protected SummaryDataAggregation _SummaryDataHarmonicsApparentPower10MinAggregation;
        protected bool _IsHarmonicsApparentPower10MinAggregationNeeded;

        protected SummaryDataAggregation _SummaryDataHarmonicsPowerFactor3SecAggregation;
        protected bool _IsHarmonicsPowerFactor3SecAggregationNeeded;

        protected SummaryDataAggregation _SummaryDataHarmonicsPowerFactor10MinAggregation;
        protected bool _IsHarmonicsPowerFactor10MinAggregationNeeded;
        #endregion

        /// <summary>
        /// Fixed by the constructor: false with three phases, true with one. When true, both
        /// Calculate variants write zero to every total instead of summing the phases.
        /// </summary>
        private bool _isNotRightTopology;

        #region Constructor

        /// <summary>
        /// The phase objects are kept by reference. The Initialize methods later write their
        /// Is...Needed flags, and the Calculate variants ask them to compute before reading their
        /// power properties.
        /// </summary>
        public SignalDataPowerTripleClassA(SignalDataPowerClassA P1, SignalDataPowerClassA P2, SignalDataPowerClassA P3)
        {
            _P1 = P1;
            _P2 = P2;
            _P3 = P3;

            _isNotRightTopology = false;

            InitializeDelegates();
        }

        /// <summary>
        /// Single-phase constructor: only _P1 is stored, and the totals are forced to zero by the
        /// Calculate variants. Timing, group duration and the boundary marker still come from _P1.
        /// </summary>
        public SignalDataPowerTripleClassA(SignalDataPowerClassA P1)
        {
            _P1 = P1;

            _isNotRightTopology = true;

            InitializeDelegates();
        }
        #endregion

        /// <summary>
        /// The body is empty, so calling it changes no state of this object or of the phases.
        /// </summary>
        public void NextGroup()
        {

        }

        #region Base Calculate

        /// <summary>
        /// Per-cycle entry point. It adds up the three phases into totals, then feeds those totals
        /// into the 3-second and 10-minute aggregations. Run it once per measurement group, before
        /// SummUp, because SummUp reads the values stored here.
        /// </summary>
        public void Calculate()
        {
            // The order matters: CalculateAggregation reads the totals and timestamps that
            // CalculateWithoutAggregation writes, so swapping the calls would feed the previous
            // group's values.
            CalculateWithoutAggregation();
            CalculateAggregation();
        }

        /// <summary>
        /// Computes the totals and copies the timing without touching any accumulator. Calculate
        /// runs it together with CalculateAggregation, and callers can also run the two halves
        /// separately.
        /// </summary>
        public void CalculateWithoutAggregation()
        {
            // Base (+fundamental, harmonics)
            if (!_IsActivePowerNeeded && !_IsApparentPowerNeeded && !_IsPowerFactorNeeded && !_IsReactivePowerNeeded &&
                !_IsActivePowerFundamentalNeeded && !_IsApparentPowerFundamentalNeeded && !_IsPowerFactorFundamentalNeeded && !_IsReactivePowerFundamentalNeeded &&
                !_IsHarmonicsActivePowerNeeded && !_IsHarmonicsApparentPowerNeeded && !_IsHarmonicsPowerFactorNeeded && !_IsHarmonicsReactivePowerNeeded)
            {
                // Every Initialize method sets at least one of these twelve flags, so this return
                // is taken only while nothing has been initialized. It also skips the timestamp
                // copy at the end of the method.
                return;
            }

            // Only the three-phase constructor sets the topology flag to false. Only in that case
            // are _P2 and _P3 assigned and used here.
            if (!_isNotRightTopology) //  ==> Right
            {
                // Get necessary powers from each signal
                _P1.CalculatePower(_IsActivePowerNeeded, _IsReactivePowerNeeded, _IsApparentPowerNeeded, _IsPowerFactorNeeded);
                // Each phase receives this object's current flags as arguments, not its own
                // Is...Needed fields. What a phase computes for a false argument is decided by the
                // phase object.
                _P2.CalculatePower(_IsActivePowerNeeded, _IsReactivePowerNeeded, _IsApparentPowerNeeded, _IsPowerFactorNeeded);
                _P3.CalculatePower(_IsActivePowerNeeded, _IsReactivePowerNeeded, _IsApparentPowerNeeded, _IsPowerFactorNeeded);

                // The fundamental and harmonic calls follow the same pattern with their own flag
                // groups. All nine calls run before any total is read below.
                _P1.CalculatePowerFundamental(_IsActivePowerFundamentalNeeded, _IsReactivePowerFundamentalNeeded, _IsApparentPowerFundamentalNeeded, _IsPowerFactorFundamentalNeeded);
                _P2.CalculatePowerFundamental(_IsActivePowerFundamentalNeeded, _IsReactivePowerFundamentalNeeded, _IsApparentPowerFundamentalNeeded, _IsPowerFactorFundamentalNeeded);
                _P3.CalculatePowerFundamental(_IsActivePowerFundamentalNeeded, _IsReactivePowerFundamentalNeeded, _IsApparentPowerFundamentalNeeded, _IsPowerFactorFundamentalNeeded);

                _P1.CalculatePowerHarmonics(_IsHarmonicsActivePowerNeeded, _IsHarmonicsReactivePowerNeeded, _IsHarmonicsApparentPowerNeeded, _IsHarmonicsPowerFactorNeeded);
                _P2.CalculatePowerHarmonics(_IsHarmonicsActivePowerNeeded, _IsHarmonicsReactivePowerNeeded, _IsHarmonicsApparentPowerNeeded, _IsHarmonicsPowerFactorNeeded);
                _P3.CalculatePowerHarmonics(_IsHarmonicsActivePowerNeeded, _IsHarmonicsReactivePowerNeeded, _IsHarmonicsApparentPowerNeeded, _IsHarmonicsPowerFactorNeeded);

                // Base Values
                if (_IsPowerFactorNeeded)
                {
                    // The promotion writes the fields, so it persists. The three totals are summed
                    // in this call, and from the next group on the CalculatePower calls above also
                    // pass true for all three. The phases' own flags are raised only if a
                    // power-factor Initialize method that sets them was called.
                    _IsActivePowerNeeded = true;
                    _IsReactivePowerNeeded = true;
                    _IsApparentPowerNeeded = true;
                }
                if (_IsActivePowerNeeded)
                {
                    // A plain sum with no weighting or checks: phase values 300, 250 and 250 give
                    // 800. A NaN from any phase makes the total NaN.
                    _ActivePowerValue = _P1.ActivePower + _P2.ActivePower + _P3.ActivePower;
                }
                if (_IsReactivePowerNeeded)
                {
                    // Reactive values keep their sign, so phases can cancel: +400, -200 and -800
                    // give -600.
                    _ReactivePowerValue = _P1.ReactivePower + _P2.ReactivePower + _P3.ReactivePower;
                }
                if (_IsApparentPowerNeeded)
                {
                    // Apparent power is the sum of the phase apparent powers and is not derived
                    // from the P and Q totals. For example, phases with 400, 300 and 300 give
                    // 1000.
                    _ApparentPowerValue = _P1.ApparentPower + _P2.ApparentPower + _P3.ApparentPower;
                }
                // The sign of the power factor comes from the sign of the total reactive power.
                // Its magnitude is |P/S|. For example, P = 800, Q = -600 and S = 1000 give -0.8.
                // With Q = +600 the same powers give +0.8.
                if (_IsPowerFactorNeeded)
                {
                    // A zero apparent total yields NaN rather than a division result. Consumers of
                    // the power factor must expect NaN.
                    if (_ApparentPowerValue != 0)
                    {
                        double LocalSign;
                        // When the reactive total is exactly zero, the sign defaults to positive.
                        // Math.Sign would return 0 here and wipe out the factor.
                        if (_ReactivePowerValue != 0)
                        {
                            // Math.Sign gives -1 or +1 for a nonzero finite total. A NaN reactive
                            // total passes the zero test and makes Math.Sign throw
                            // ArithmeticException.
                            LocalSign = System.Math.Sign(_ReactivePowerValue);
                        }
                        else
                        {
                            LocalSign = +1;
                        }

                        // The sign of P is discarded by Math.Abs. P = -800, S = 1000 and Q = +600
                        // give 0.8 * +1 = +0.8, the same as P = +800 with the same Q.
                        _PowerFactorValue = System.Math.Abs(_ActivePowerValue / _ApparentPowerValue) * LocalSign;
                    }
                    else
                    {
                        _PowerFactorValue = double.NaN;
                    }
                }
                // Fundamental
                if (_IsPowerFactorFundamentalNeeded)
                {
                    // Same permanent promotion as for the base power factor, applied to the three
                    // fundamental flags.
                    _IsActivePowerFundamentalNeeded = true;
                    _IsReactivePowerFundamentalNeeded = true;
                    _IsApparentPowerFundamentalNeeded = true;
                }
                if (_IsActivePowerFundamentalNeeded)
                {
                    // Summed from each phase's fundamental properties, exactly like the base
                    // totals.
                    _ActivePowerFundamentalValue = _P1.ActivePowerFundamental + _P2.ActivePowerFundamental + _P3.ActivePowerFundamental;
                }
                if (_IsReactivePowerFundamentalNeeded)
                {
                    _ReactivePowerFundamentalValue = _P1.ReactivePowerFundamental + _P2.ReactivePowerFundamental + _P3.ReactivePowerFundamental;
                }
                if (_IsApparentPowerFundamentalNeeded)
                {
                    _ApparentPowerFundamentalValue = _P1.ApparentPowerFundamental + _P2.ApparentPowerFundamental + _P3.ApparentPowerFundamental;
                }
                // The fundamental power factor is |P1/S1|, signed by the fundamental reactive
                // total. Q1 = 0 counts as positive, and S1 = 0 gives NaN.
                if (_IsPowerFactorFundamentalNeeded)
                {
                    if (_ApparentPowerFundamentalValue != 0)
                    {
                        double LocalSign;
                        if (_ReactivePowerFundamentalValue != 0)
                        {
                            LocalSign = System.Math.Sign(_ReactivePowerFundamentalValue);
                        }
                        else
                        {
                            LocalSign = +1;
                        }

                        // Example: P1 = 900, S1 = 1000 and Q1 = 0 give |0.9| * +1 = +0.9, because
                        // a zero reactive total counts as positive.
                        _PowerFactorFundamentalValue = System.Math.Abs(_ActivePowerFundamentalValue / _ApparentPowerFundamentalValue) * LocalSign;
                    }
                    else
                    {
                        _PowerFactorFundamentalValue = double.NaN;
                    }
                }

                // Harmonics
                if (_IsHarmonicsPowerFactorNeeded)
                {
                    // Same permanent promotion, applied to the three harmonic flags.
                    _IsHarmonicsActivePowerNeeded = true;
                    _IsHarmonicsReactivePowerNeeded = true;
                    _IsHarmonicsApparentPowerNeeded = true;
                }

                if (_IsHarmonicsActivePowerNeeded)
                {
                    // Harmonic totals come from each phase's ...Harmonics properties. Signs are
                    // kept, so harmonic active power flowing in opposite directions on two phases
                    // can cancel.
                    _HarmonicsActivePowerValue = _P1.ActivePowerHarmonics + _P2.ActivePowerHarmonics + _P3.ActivePowerHarmonics;
                }

                if (_IsHarmonicsReactivePowerNeeded)
                {
                    _HarmonicsReactivePowerValue = _P1.ReactivePowerHarmonics + _P2.ReactivePowerHarmonics + _P3.ReactivePowerHarmonics;
                }

                if (_IsHarmonicsApparentPowerNeeded)
                {
                    _HarmonicsApparentPowerValue = _P1.ApparentPowerHarmonics + _P2.ApparentPowerHarmonics + _P3.ApparentPowerHarmonics;
                }

                // The harmonic power factor is |Ph/Sh|, signed by the harmonic reactive total. It
                // is NaN when the harmonic apparent total is zero.
                if (_IsHarmonicsPowerFactorNeeded)
                {
                    if (_HarmonicsApparentPowerValue != 0)
                    {
                        double LocalSign;
                        if (_HarmonicsReactivePowerValue != 0)
                        {
                            LocalSign = System.Math.Sign(_HarmonicsReactivePowerValue);
                        }
                        else
                        {
                            LocalSign = +1;
                        }

                        // Example: Ph = -30, Sh = 50 and Qh = -40 give |-0.6| * -1 = -0.6.
                        _HarmonicsPowerFactorValue = System.Math.Abs(_HarmonicsActivePowerValue / _HarmonicsApparentPowerValue) * LocalSign;
                    }
                    else
                    {
                        _HarmonicsPowerFactorValue = double.NaN;
                    }
                }
            }
            else //   ==> Wrong ==> Set All to 0
            {
                // Every total, including the three power factors, is set to 0 rather than NaN,
                // whatever the flags say. The accumulators fed afterwards therefore collect zeros
                // stamped with phase 1's times.
                _ActivePowerValue = 0;
                _ReactivePowerValue = 0;
                _ApparentPowerValue = 0;
                _PowerFactorValue = 0;

                _ActivePowerFundamentalValue = 0;
                _ReactivePowerFundamentalValue = 0;
                _ApparentPowerFundamentalValue = 0;
                _PowerFactorFundamentalValue = 0;

                _HarmonicsActivePowerValue = 0;
                _HarmonicsReactivePowerValue = 0;
                _HarmonicsApparentPowerValue = 0;
                _HarmonicsPowerFactorValue = 0;
            }

            // All timing comes from phase 1 alone. The totals are stamped with P1's group start
            // and end, and with its 10-minute-boundary marker.
            IsBaseDataStartAt10Min = _P1.IsBaseDataStartAt10Min;
            // These three fields are what every AddValue receives. They are refreshed only when
            // this method gets past the early return.
            BaseDataStartTime = _P1.BaseDataStartTime;
            BaseDataEndTime = _P1.BaseDataEndTime;
        }

        /// <summary>
        /// Runs the six feeders in a fixed order: base, fundamental and harmonics, each with
        /// 3-second before 10-minute. Each feeder returns at once when none of its four flags is
        /// set. Run without a preceding CalculateWithoutAggregation, it adds the previous group's
        /// totals again.
        /// </summary>
        public void CalculateAggregation()
        {
            // The aggregations are fed only after the totals and timestamps above are set. They
            // read the fields, not the phase objects.
            Calculate3SecAggregation(
                _IsActivePower3SecAggregationNeeded,
                _IsReactivePower3SecAggregationNeeded,
                _IsApparentPower3SecAggregationNeeded,
                _IsPowerFactor3SecAggregationNeeded);

            Calculate10MinAggregation(
                _IsActivePower10MinAggregationNeeded,
                _IsReactivePower10MinAggregationNeeded,
                _IsApparentPower10MinAggregationNeeded,
                _IsPowerFactor10MinAggregationNeeded);

            // The fundamental and harmonic feeders receive their own flag groups. A base flag
            // never enables a fundamental or harmonic accumulator.
            CalculateFundamental3SecAggregation(
                               _IsActivePowerFundamental3SecAggregationNeeded,
                               _IsReactivePowerFundamental3SecAggregationNeeded,
                               _IsApparentPowerFundamental3SecAggregationNeeded,
                               _IsPowerFactorFundamental3SecAggregationNeeded);

            CalculateFundamental10MinAggregation(
                _IsActivePowerFundamental10MinAggregationNeeded,
                _IsReactivePowerFundamental10MinAggregationNeeded,
                _IsApparentPowerFundamental10MinAggregationNeeded,
                _IsPowerFactorFundamental10MinAggregationNeeded);

            CalculateHarmonics3SecAggregation(
                _IsHarmonicsActivePower3SecAggregationNeeded,
                _IsHarmonicsReactivePower3SecAggregationNeeded,
                _IsHarmonicsApparentPower3SecAggregationNeeded,
                _IsHarmonicsPowerFactor3SecAggregationNeeded);

            CalculateHarmonics10MinAggregation(
                _IsHarmonicsActivePower10MinAggregationNeeded,
                _IsHarmonicsReactivePower10MinAggregationNeeded,
                _IsHarmonicsApparentPower10MinAggregationNeeded,
                _IsHarmonicsPowerFactor10MinAggregationNeeded);
        }

        /// <summary>
        /// Suppress-mode counterpart of CalculateWithoutAggregation, paired with
        /// CalculateAggregationInSuppressMode. It reads _P2 and _P3 directly, so it needs the
        /// three-phase constructor.
        /// </summary>
        public void CalculateWithoutAggregationInSuppressMode()
        {
            // The latch is tested on all three phases, but the totals are afterwards stamped with
            // phase 1's marker only.
            if (_P1.IsBaseDataStartAt10Min && _P2.IsBaseDataStartAt10Min && _P3.IsBaseDataStartAt10Min)
            {
                _Found10MinDataForAggregation = true;
            }

            if (_Found10MinDataForAggregation)
            {
                // Once the latch is set, this delegates to the normal computation, including its
                // flag-driven phase calls and its early return. CalculateInSuppressMode uses
                // CalculateForTriplePhase instead.
                CalculateWithoutAggregation();
            }
        }

        /// <summary>
        /// Feeds the accumulators only after the latch has been set, by its partner method or by
        /// CalculateInSuppressMode, since all three write the same field.
        /// </summary>
        public void CalculateAggregationInSuppressMode()
        {
            if (_Found10MinDataForAggregation)
            {
                CalculateAggregation();
            }
        }

        /// <summary>
        /// This variant is used while normal processing is suppressed. Nothing is calculated until
        /// all three phases report a group starting on a 10-minute boundary. After that, the found
        /// flag stays set, so every later call computes again, even when the phases are no longer
        /// on a boundary.
        /// </summary>
        public void CalculateInSuppressMode()
        {
            // The latch is tested before any computation, so the group that first starts on the
            // boundary is already computed and aggregated in this same call.
            if (_P1.IsBaseDataStartAt10Min && _P2.IsBaseDataStartAt10Min && _P3.IsBaseDataStartAt10Min)
            {
                _Found10MinDataForAggregation = true;
            }

            if (_Found10MinDataForAggregation)
            {
                // This mirrors Calculate. The difference is that each phase computes its values
                // through CalculateForTriplePhase instead of the three flag-driven calls.
                if (!_isNotRightTopology) //  ==> Right
                {
                    // Get necessary powers from each signal
                    _P1.CalculateForTriplePhase();
                    // CalculateForTriplePhase takes no flags. Which powers it produces is left to
                    // the phase object, whose Is...Needed fields the Initialize methods have set.
                    _P2.CalculateForTriplePhase();
                    _P3.CalculateForTriplePhase();

                    // Base Values
                    if (_IsPowerFactorNeeded)
                    {
                        // Same permanent promotion as in CalculateWithoutAggregation. Both paths
                        // write the same flags, so a promotion in either one affects the other.
                        _IsActivePowerNeeded = true;
                        _IsReactivePowerNeeded = true;
                        _IsApparentPowerNeeded = true;
                    }
                    if (_IsActivePowerNeeded)
                    {
                        _ActivePowerValue = _P1.ActivePower + _P2.ActivePower + _P3.ActivePower;
                    }
                    if (_IsReactivePowerNeeded)
                    {
                        _ReactivePowerValue = _P1.ReactivePower + _P2.ReactivePower + _P3.ReactivePower;
                    }
                    if (_IsApparentPowerNeeded)
                    {
                        _ApparentPowerValue = _P1.ApparentPower + _P2.ApparentPower + _P3.ApparentPower;
                    }
                    // The sign comes from the reactive total, with a zero reactive total counting
                    // as positive. The result is NaN when the apparent total is zero. This matches
                    // Calculate.
                    if (_IsPowerFactorNeeded)
                    {
                        if (_ApparentPowerValue != 0)
                        {
                            double LocalSign;
                            if (_ReactivePowerValue != 0)
                            {
                                LocalSign = System.Math.Sign(_ReactivePowerValue);
                            }
                            else
                            {
                                LocalSign = +1;
                            }

                            _PowerFactorValue = System.Math.Abs(_ActivePowerValue / _ApparentPowerValue) * LocalSign;
                        }
                        else
                        {
                            _PowerFactorValue = double.NaN;
                        }
                    }
                    // Fundamental
                    if (_IsPowerFactorFundamentalNeeded)
                    {
                        _IsActivePowerFundamentalNeeded = true;
                        _IsReactivePowerFundamentalNeeded = true;
                        _IsApparentPowerFundamentalNeeded = true;
                    }
                    if (_IsActivePowerFundamentalNeeded)
                    {
                        _ActivePowerFundamentalValue = _P1.ActivePowerFundamental + _P2.ActivePowerFundamental + _P3.ActivePowerFundamental;
                    }
                    if (_IsReactivePowerFundamentalNeeded)
                    {
                        _ReactivePowerFundamentalValue = _P1.ReactivePowerFundamental + _P2.ReactivePowerFundamental + _P3.ReactivePowerFundamental;
                    }
                    if (_IsApparentPowerFundamentalNeeded)
                    {
                        _ApparentPowerFundamentalValue = _P1.ApparentPowerFundamental + _P2.ApparentPowerFundamental + _P3.ApparentPowerFundamental;
                    }
                    // The fundamental power factor here follows the same sign and NaN rules as in
                    // Calculate.
                    if (_IsPowerFactorFundamentalNeeded)
                    {
                        if (_ApparentPowerFundamentalValue != 0)
                        {
                            double LocalSign;
                            if (_ReactivePowerFundamentalValue != 0)
                            {
                                LocalSign = System.Math.Sign(_ReactivePowerFundamentalValue);
                            }
                            else
                            {
                                LocalSign = +1;
                            }

                            _PowerFactorFundamentalValue = System.Math.Abs(_ActivePowerFundamentalValue / _ApparentPowerFundamentalValue) * LocalSign;
                        }
                        else
                        {
                            _PowerFactorFundamentalValue = double.NaN;
                        }
                    }

                    // Harmonics
                    if (_IsHarmonicsPowerFactorNeeded)
                    {
                        _IsHarmonicsActivePowerNeeded = true;
                        _IsHarmonicsReactivePowerNeeded = true;
                        _IsHarmonicsApparentPowerNeeded = true;
                    }

                    if (_IsHarmonicsActivePowerNeeded)
                    {
                        _HarmonicsActivePowerValue = _P1.ActivePowerHarmonics + _P2.ActivePowerHarmonics + _P3.ActivePowerHarmonics;
                    }

                    if (_IsHarmonicsReactivePowerNeeded)
                    {
                        _HarmonicsReactivePowerValue = _P1.ReactivePowerHarmonics + _P2.ReactivePowerHarmonics + _P3.ReactivePowerHarmonics;
                    }

                    if (_IsHarmonicsApparentPowerNeeded)
                    {
                        _HarmonicsApparentPowerValue = _P1.ApparentPowerHarmonics + _P2.ApparentPowerHarmonics + _P3.ApparentPowerHarmonics;
                    }

                    // The harmonic power factor here follows the same sign and NaN rules as in
                    // Calculate.
                    if (_IsHarmonicsPowerFactorNeeded)
                    {
                        if (_HarmonicsApparentPowerValue != 0)
                        {
                            double LocalSign;
                            if (_HarmonicsReactivePowerValue != 0)
                            {
                                LocalSign = System.Math.Sign(_HarmonicsReactivePowerValue);
                            }
                            else
                            {
                                LocalSign = +1;
                            }

                            _HarmonicsPowerFactorValue = System.Math.Abs(_HarmonicsActivePowerValue / _HarmonicsApparentPowerValue) * LocalSign;
                        }
                        else
                        {
                            _HarmonicsPowerFactorValue = double.NaN;
                        }
                    }
                }
                else //   ==> Wrong ==> Set All to 0
                {
                    // In the single-phase topology all twelve totals become 0 here too, and the
                    // aggregation calls below still run on them.
                    _ActivePowerValue = 0;
                    _ReactivePowerValue = 0;
                    _ApparentPowerValue = 0;
                    _PowerFactorValue = 0;

                    _ActivePowerFundamentalValue = 0;
                    _ReactivePowerFundamentalValue = 0;
                    _ApparentPowerFundamentalValue = 0;
                    _PowerFactorFundamentalValue = 0;

                    _HarmonicsActivePowerValue = 0;
                    _HarmonicsReactivePowerValue = 0;
                    _HarmonicsApparentPowerValue = 0;
                    _HarmonicsPowerFactorValue = 0;
                }

                // Timing is taken from phase 1 only, as in Calculate.
                IsBaseDataStartAt10Min = _P1.IsBaseDataStartAt10Min;
                BaseDataStartTime = _P1.BaseDataStartTime;
                BaseDataEndTime = _P1.BaseDataEndTime;

                // Unlike Calculate, this path has no early return. With no flags set, no total is
                // summed, the timestamps are still copied and each feeder returns at once.
                Calculate3SecAggregation(
                    _IsActivePower3SecAggregationNeeded,
                    _IsReactivePower3SecAggregationNeeded,
                    _IsApparentPower3SecAggregationNeeded,
                    _IsPowerFactor3SecAggregationNeeded);

                Calculate10MinAggregation(
                    _IsActivePower10MinAggregationNeeded,
                    _IsReactivePower10MinAggregationNeeded,
                    _IsApparentPower10MinAggregationNeeded,
                    _IsPowerFactor10MinAggregationNeeded);

                CalculateFundamental3SecAggregation(
                                   _IsActivePowerFundamental3SecAggregationNeeded,
                                   _IsReactivePowerFundamental3SecAggregationNeeded,
                                   _IsApparentPowerFundamental3SecAggregationNeeded,
                                   _IsPowerFactorFundamental3SecAggregationNeeded);

                CalculateFundamental10MinAggregation(
                    _IsActivePowerFundamental10MinAggregationNeeded,
                    _IsReactivePowerFundamental10MinAggregationNeeded,
                    _IsApparentPowerFundamental10MinAggregationNeeded,
                    _IsPowerFactorFundamental10MinAggregationNeeded);

                CalculateHarmonics3SecAggregation(
                    _IsHarmonicsActivePower3SecAggregationNeeded,
                    _IsHarmonicsReactivePower3SecAggregationNeeded,
                    _IsHarmonicsApparentPower3SecAggregationNeeded,
                    _IsHarmonicsPowerFactor3SecAggregationNeeded);

                CalculateHarmonics10MinAggregation(
                    _IsHarmonicsActivePower10MinAggregationNeeded,
                    _IsHarmonicsReactivePower10MinAggregationNeeded,
                    _IsHarmonicsApparentPower10MinAggregationNeeded,
                    _IsHarmonicsPowerFactor10MinAggregationNeeded);
            }
        }

        /// <summary>
        /// Feeds the current base totals into the 3-second aggregations. A 3-second aggregation
        /// object exists only after its Initialize method has run, so a flag must never be true
        /// without that object.
        /// </summary>
        void Calculate3SecAggregation(bool DoActive, bool DoReactive, bool DoApparent, bool DoPowerFactor)
        {
            if (!DoActive && !DoReactive && !DoApparent && !DoPowerFactor)
                return;

            // Trace: the open interval holds groups g1 to g14 when g15 starts on a boundary. g15
            // goes into a new parallel interval and also into the open one, which now holds g1 to
            // g15. When the open interval reports full, its closer emits g1 to g15. The parallel
            // interval, holding g15 and any later groups, then takes its place, so g15 counts in
            // both intervals.
            if (DoActive)
            {
                // A group that starts on a 10-minute boundary while a 3-second interval is still
                // open begins a second, parallel interval. That interval contains only this value.
                // When the open interval is closed in its SummUp method, the parallel one replaces
                // it. The next 3-second interval therefore starts exactly at the 10-minute
                // boundary.
                if (IsBaseDataStartAt10Min && !_ActivePower3SecAggregation.IsEmpty)
                {
                    // A fresh accumulator is created at every boundary while the open one holds
                    // data. A parallel interval that was still pending is discarded together with
                    // its values.
                    _ActivePower3SecAggregation10MinStart = new ArithmeticThreeSecondsAggregation();
                    _ActivePower3SecAggregation10MinStart.AddValue(_ActivePowerValue, BaseDataStartTime, BaseDataEndTime);
                }
                else if (_ActivePower3SecAggregation10MinStart != null)
                {
                    // After a boundary, every later group goes into both intervals until the
                    // closer hands the parallel one over and sets this field back to null.
                    _ActivePower3SecAggregation10MinStart.AddValue(_ActivePowerValue, BaseDataStartTime, BaseDataEndTime);
                }

                // The value is always added to the open interval as well. The interval that
                // straddles the boundary is then complete when it is closed.
                _ActivePower3SecAggregation.AddValue(_ActivePowerValue, BaseDataStartTime, BaseDataEndTime);
            }
            // Reactive, apparent and power factor repeat the active-power steps, each with its own
            // accumulators and total.
            if (DoReactive)
            {
                if (IsBaseDataStartAt10Min && !_ReactivePower3SecAggregation.IsEmpty)
                {
                    _ReactivePower3SecAggregation10MinStart = new ArithmeticThreeSecondsAggregation();
                    _ReactivePower3SecAggregation10MinStart.AddValue(_ReactivePowerValue, BaseDataStartTime, BaseDataEndTime);
                }
                else if (_ReactivePower3SecAggregation10MinStart != null)
                {
                    _ReactivePower3SecAggregation10MinStart.AddValue(_ReactivePowerValue, BaseDataStartTime, BaseDataEndTime);
                }

                _ReactivePower3SecAggregation.AddValue(_ReactivePowerValue, BaseDataStartTime, BaseDataEndTime);
            }
            if (DoApparent)
            {
                if (IsBaseDataStartAt10Min && !_ApparentPower3SecAggregation.IsEmpty)
                {
                    _ApparentPower3SecAggregation10MinStart = new ArithmeticThreeSecondsAggregation();
                    _ApparentPower3SecAggregation10MinStart.AddValue(_ApparentPowerValue, BaseDataStartTime, BaseDataEndTime);
                }
                else if (_ApparentPower3SecAggregation10MinStart != null)
                {
                    _ApparentPower3SecAggregation10MinStart.AddValue(_ApparentPowerValue, BaseDataStartTime, BaseDataEndTime);
                }

                _ApparentPower3SecAggregation.AddValue(_ApparentPowerValue, BaseDataStartTime, BaseDataEndTime);
            }
            if (DoPowerFactor)
            {
                // Power-factor values can be NaN. They are added like any other value, and the
                // accumulator decides how NaN affects its result.
                if (IsBaseDataStartAt10Min && !_PowerFactor3SecAggregation.IsEmpty)
                {
                    _PowerFactor3SecAggregation10MinStart = new ArithmeticThreeSecondsAggregation();
                    _PowerFactor3SecAggregation10MinStart.AddValue(_PowerFactorValue, BaseDataStartTime, BaseDataEndTime);
                }
                else if (_PowerFactor3SecAggregation10MinStart != null)
                {
                    _PowerFactor3SecAggregation10MinStart.AddValue(_PowerFactorValue, BaseDataStartTime, BaseDataEndTime);
                }

                _PowerFactor3SecAggregation.AddValue(_PowerFactorValue, BaseDataStartTime, BaseDataEndTime);
            }
        }

        /// <summary>
        /// The 10-minute aggregations take every value without any boundary handling. Closing them
        /// is left to the SummUp methods.
        /// </summary>
        void Calculate10MinAggregation(bool DoActive, bool DoReactive, bool DoApparent, bool DoPowerFactor)
        {
            // Values keep going into the same 10-minute accumulator. Only the closer decides when
            // the accumulator is read and cleared.
            if (!DoActive && !DoReactive && !DoApparent && !DoPowerFactor)
                return;

            // When the closer no longer aggregates because its summary already holds an interval,
            // values keep accumulating here without being cleared.
            if (DoActive)
                _ActivePower10MinAggregation.AddValue(_ActivePowerValue, BaseDataStartTime, BaseDataEndTime);
            if (DoReactive)
                _ReactivePower10MinAggregation.AddValue(_ReactivePowerValue, BaseDataStartTime, BaseDataEndTime);
            if (DoApparent)
                _ApparentPower10MinAggregation.AddValue(_ApparentPowerValue, BaseDataStartTime, BaseDataEndTime);
            if (DoPowerFactor)
                _PowerFactor10MinAggregation.AddValue(_PowerFactorValue, BaseDataStartTime, BaseDataEndTime);
        }

        /// <summary>
        /// Same boundary-restart scheme as Calculate3SecAggregation, applied to the fundamental
        /// totals.
        /// </summary>
        void CalculateFundamental3SecAggregation(bool DoActive, bool DoReactive, bool DoApparent, bool DoPowerFactor)
        {
            if (!DoActive && !DoReactive && !DoApparent && !DoPowerFactor)
                return;

            if (DoActive)
            {
                // A 10-minute boundary inside an open interval starts a parallel interval that
                // later replaces the open one.
                if (IsBaseDataStartAt10Min && !_ActivePowerFundamental3SecAggregation.IsEmpty)
                {
                    // As in the base feeder, a pending parallel interval is replaced if another
                    // boundary arrives before the close.
                    _ActivePowerFundamental3SecAggregation10MinStart = new ArithmeticThreeSecondsAggregation();
                    _ActivePowerFundamental3SecAggregation10MinStart.AddValue(_ActivePowerFundamentalValue, BaseDataStartTime, BaseDataEndTime);
                }
                else if (_ActivePowerFundamental3SecAggregation10MinStart != null)
                {
                    _ActivePowerFundamental3SecAggregation10MinStart.AddValue(_ActivePowerFundamentalValue, BaseDataStartTime, BaseDataEndTime);
                }

                _ActivePowerFundamental3SecAggregation.AddValue(_ActivePowerFundamentalValue, BaseDataStartTime, BaseDataEndTime);
            }
            if (DoReactive)
            {
                if (IsBaseDataStartAt10Min && !_ReactivePowerFundamental3SecAggregation.IsEmpty)
                {
                    _ReactivePowerFundamental3SecAggregation10MinStart = new ArithmeticThreeSecondsAggregation();
                    _ReactivePowerFundamental3SecAggregation10MinStart.AddValue(_ReactivePowerFundamentalValue, BaseDataStartTime, BaseDataEndTime);
                }
                else if (_ReactivePowerFundamental3SecAggregation10MinStart != null)
                {
                    _ReactivePowerFundamental3SecAggregation10MinStart.AddValue(_ReactivePowerFundamentalValue, BaseDataStartTime, BaseDataEndTime);
                }

                _ReactivePowerFundamental3SecAggregation.AddValue(_ReactivePowerFundamentalValue, BaseDataStartTime, BaseDataEndTime);
            }
            if (DoApparent)
            {
                if (IsBaseDataStartAt10Min && !_ApparentPowerFundamental3SecAggregation.IsEmpty)
                {
                    _ApparentPowerFundamental3SecAggregation10MinStart = new ArithmeticThreeSecondsAggregation();
                    _ApparentPowerFundamental3SecAggregation10MinStart.AddValue(_ApparentPowerFundamentalValue, BaseDataStartTime, BaseDataEndTime);
                }
                else if (_ApparentPowerFundamental3SecAggregation10MinStart != null)
                {
                    _ApparentPowerFundamental3SecAggregation10MinStart.AddValue(_ApparentPowerFundamentalValue, BaseDataStartTime, BaseDataEndTime);
                }

                _ApparentPowerFundamental3SecAggregation.AddValue(_ApparentPowerFundamentalValue, BaseDataStartTime, BaseDataEndTime);
            }
            if (DoPowerFactor)
            {
                if (IsBaseDataStartAt10Min && !_PowerFactorFundamental3SecAggregation.IsEmpty)
                {
                    _PowerFactorFundamental3SecAggregation10MinStart = new ArithmeticThreeSecondsAggregation();
                    _PowerFactorFundamental3SecAggregation10MinStart.AddValue(_PowerFactorFundamentalValue, BaseDataStartTime, BaseDataEndTime);
                }
                else if (_PowerFactorFundamental3SecAggregation10MinStart != null)
                {
                    _PowerFactorFundamental3SecAggregation10MinStart.AddValue(_PowerFactorFundamentalValue, BaseDataStartTime, BaseDataEndTime);
                }

                _PowerFactorFundamental3SecAggregation.AddValue(_PowerFactorFundamentalValue, BaseDataStartTime, BaseDataEndTime);
            }
        }

        /// <summary>
        /// Feeds the fundamental totals into their 10-minute aggregations, when requested.
        /// </summary>
        void CalculateFundamental10MinAggregation(bool DoActive, bool DoReactive, bool DoApparent, bool DoPowerFactor)
        {
            if (!DoActive && !DoReactive && !DoApparent && !DoPowerFactor)
                return;

            // Fundamental totals go into their 10-minute accumulators with the same phase-1
            // timestamps as the base totals.
            if (DoActive)
                _ActivePowerFundamental10MinAggregation.AddValue(_ActivePowerFundamentalValue, BaseDataStartTime, BaseDataEndTime);
            if (DoReactive)
                _ReactivePowerFundamental10MinAggregation.AddValue(_ReactivePowerFundamentalValue, BaseDataStartTime, BaseDataEndTime);
            if (DoApparent)
                _ApparentPowerFundamental10MinAggregation.AddValue(_ApparentPowerFundamentalValue, BaseDataStartTime, BaseDataEndTime);
            if (DoPowerFactor)
                _PowerFactorFundamental10MinAggregation.AddValue(_PowerFactorFundamentalValue, BaseDataStartTime, BaseDataEndTime);
        }

        /// <summary>
        /// Same boundary-restart scheme as Calculate3SecAggregation, applied to the harmonic
        /// totals.
        /// </summary>
        void CalculateHarmonics3SecAggregation(bool DoActive, bool DoReactive, bool DoApparent, bool DoPowerFactor)
        {
            if (!DoActive && !DoReactive && !DoApparent && !DoPowerFactor)
                return;

            if (DoActive)
            {
                // A 10-minute boundary inside an open interval starts a parallel interval that
                // later replaces the open one.
                if (IsBaseDataStartAt10Min && !_HarmonicsActivePower3SecAggregation.IsEmpty)
                {
                    // Harmonic boundary handling matches the base and fundamental feeders, value
                    // for value.
                    _HarmonicsActivePower3SecAggregation10MinStart = new ArithmeticThreeSecondsAggregation();
                    _HarmonicsActivePower3SecAggregation10MinStart.AddValue(_HarmonicsActivePowerValue, BaseDataStartTime, BaseDataEndTime);
                }
                else if (_HarmonicsActivePower3SecAggregation10MinStart != null)
                {
                    _HarmonicsActivePower3SecAggregation10MinStart.AddValue(_HarmonicsActivePowerValue, BaseDataStartTime, BaseDataEndTime);
                }

                _HarmonicsActivePower3SecAggregation.AddValue(_HarmonicsActivePowerValue, BaseDataStartTime, BaseDataEndTime);
            }
            if (DoReactive)
            {
                if (IsBaseDataStartAt10Min && !_HarmonicsReactivePower3SecAggregation.IsEmpty)
                {
                    _HarmonicsReactivePower3SecAggregation10MinStart = new ArithmeticThreeSecondsAggregation();
                    _HarmonicsReactivePower3SecAggregation10MinStart.AddValue(_HarmonicsReactivePowerValue, BaseDataStartTime, BaseDataEndTime);
                }
                else if (_HarmonicsReactivePower3SecAggregation10MinStart != null)
                {
                    _HarmonicsReactivePower3SecAggregation10MinStart.AddValue(_HarmonicsReactivePowerValue, BaseDataStartTime, BaseDataEndTime);
                }

                _HarmonicsReactivePower3SecAggregation.AddValue(_HarmonicsReactivePowerValue, BaseDataStartTime, BaseDataEndTime);
            }
            if (DoApparent)
            {
                if (IsBaseDataStartAt10Min && !_HarmonicsApparentPower3SecAggregation.IsEmpty)
                {
                    _HarmonicsApparentPower3SecAggregation10MinStart = new ArithmeticThreeSecondsAggregation();
                    _HarmonicsApparentPower3SecAggregation10MinStart.AddValue(_HarmonicsApparentPowerValue, BaseDataStartTime, BaseDataEndTime);
                }
                else if (_HarmonicsApparentPower3SecAggregation10MinStart != null)
                {
                    _HarmonicsApparentPower3SecAggregation10MinStart.AddValue(_HarmonicsApparentPowerValue, BaseDataStartTime, BaseDataEndTime);
                }

                _HarmonicsApparentPower3SecAggregation.AddValue(_HarmonicsApparentPowerValue, BaseDataStartTime, BaseDataEndTime);
            }
            if (DoPowerFactor)
            {
                if (IsBaseDataStartAt10Min && !_HarmonicsPowerFactor3SecAggregation.IsEmpty)
                {
                    _HarmonicsPowerFactor3SecAggregation10MinStart = new ArithmeticThreeSecondsAggregation();
                    _HarmonicsPowerFactor3SecAggregation10MinStart.AddValue(_HarmonicsPowerFactorValue, BaseDataStartTime, BaseDataEndTime);
                }
                else if (_HarmonicsPowerFactor3SecAggregation10MinStart != null)
                {
                    _HarmonicsPowerFactor3SecAggregation10MinStart.AddValue(_HarmonicsPowerFactorValue, BaseDataStartTime, BaseDataEndTime);
                }

                _HarmonicsPowerFactor3SecAggregation.AddValue(_HarmonicsPowerFactorValue, BaseDataStartTime, BaseDataEndTime);
            }
        }

        /// <summary>
        /// Feeds the harmonic totals into their 10-minute aggregations, when requested.
        /// </summary>
        void CalculateHarmonics10MinAggregation(bool DoActive, bool DoReactive, bool DoApparent, bool DoPowerFactor)
        {
            if (!DoActive && !DoReactive && !DoApparent && !DoPowerFactor)
                return;

            // Harmonic totals go into their 10-minute accumulators with the shared timestamps.
            // Nothing is split at boundaries.
            if (DoActive)
                _HarmonicsActivePower10MinAggregation.AddValue(_HarmonicsActivePowerValue, BaseDataStartTime, BaseDataEndTime);
            if (DoReactive)
                _HarmonicsReactivePower10MinAggregation.AddValue(_HarmonicsReactivePowerValue, BaseDataStartTime, BaseDataEndTime);
            if (DoApparent)
                _HarmonicsApparentPower10MinAggregation.AddValue(_HarmonicsApparentPowerValue, BaseDataStartTime, BaseDataEndTime);
            if (DoPowerFactor)
                _HarmonicsPowerFactor10MinAggregation.AddValue(_HarmonicsPowerFactorValue, BaseDataStartTime, BaseDataEndTime);
        }

        #endregion

        #region Base Summups

        /// <summary>
        /// Runs the per-cycle summaries first, weighted by the group duration, and then the
        /// aggregation closers. The summary delegates take the duration in seconds. The aggregation
        /// delegates take no argument, because each computes its own duration from its interval
        /// timestamps.
        /// </summary>
        public void SummUp()
        {
            // The duration is read once and shared by all summaries, so every summary gives this
            // group the same weight.
            double CurrentCycleDuration = CurrentGroupDurationInSeconds;

            // Every registered summary adds the total stored by the last Calculate.
            foreach (delegate_SummUpBaseParameters Item in _BaseDelegetas)
                Item(CurrentCycleDuration);

            // Closers run after the summaries, and each tests its own accumulator, so many calls
            // do nothing. Calling SummUp twice for one group adds the same totals to the running
            // summaries twice.
            foreach (delegate_SummUpAggregationParameters Item in _AggregationDelegetas)
                Item();
        }

        /// <summary>
        /// In suppress mode only the aggregation closers run. The running summaries are not
        /// advanced.
        /// </summary>
        public void SummUpInSuppressMode()
        {
            // Nothing is computed here. The closers emit only intervals that became full through
            // earlier feeding, and the running summaries receive nothing.
            foreach (delegate_SummUpAggregationParameters Item in _AggregationDelegetas)
                Item();
        }

        /// <summary>
        /// Setting the flush flag lets the closers also emit partially filled intervals, as long as
        /// they are not empty. This method never resets the flag, so it stays set for later calls
        /// too.
        /// </summary>
        public void SummUpFlush()
        {
            // The flag is set before the loop, so every closer in this same call treats a
            // non-empty partial interval as closable.
            _DoFlush = true;
            foreach (delegate_SummUpAggregationParameters Item in _AggregationDelegetas)
                Item();
        }

        private double ActivePower
        {
            get { return _ActivePowerValue; }
        }

        private double ReActivePower
        {
            get { return _ReactivePowerValue; }
        }

        private double ApparentPower
        {
            get { return _ApparentPowerValue; }
        }

        private double PowerFactor
        {
            get { return _PowerFactorValue; }
        }

        #endregion

        #region Base Summary

        /// <summary>
        /// Only the first call creates the summary, switches the active total on, registers the
        /// delegate and flags the phases. Any later call just resets the summary and adds the
        /// attribute. The summary is always arithmetic; AvgType is not used here.
        /// </summary>
        public void InitializeSummaryActivePower(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataActivePower == null)
            {
                _SummaryDataActivePower = new SummaryDataClassA(AvgCalculationType.Arithmetic);

                // From now on the Calculate variants sum the active total on every group that gets
                // past their early return.
                _IsActivePowerNeeded = true;

                delegate_SummUpBaseParameters SummUpDelegate =
                    new delegate_SummUpBaseParameters(SummUpActivePower);
                // A delegate made from the same method on the same instance is equal to an earlier
                // one. The HashSet would therefore keep one entry even if this ran twice.
                _BaseDelegetas.Add(SummUpDelegate);

                // Request from signal data which are necessary
                _P1.IsActivePowerNeeded = true;
                // _P2 and _P3 are dereferenced here, so this method needs the three-phase
                // constructor.
                _P2.IsActivePowerNeeded = true;
                _P3.IsActivePowerNeeded = true;
            }

            // Reset runs on every call, so calling Initialize again discards what this summary has
            // accumulated so far.
            _SummaryDataActivePower.Reset();
            _SummaryDataActivePower.AddAttribute(Attribute);
        }

        /// <summary>
        /// Called through the delegate by SummUp. It passes the stored total, so it reports
        /// whatever the last computation left, including 0 in the single-phase topology.
        /// </summary>
        public void SummUpActivePower(double CurrentCycleDuration)
        {
            _SummaryDataActivePower.SummUp(_ActivePowerValue, CurrentCycleDuration);
        }

        /// <summary>
        /// Created once. Repeated calls reset the summary and add the attribute. The summary is
        /// always arithmetic.
        /// </summary>
        public void InitializeSummaryReactivePower(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataReActivePower == null)
            {
                _SummaryDataReActivePower = new SummaryDataClassA(AvgCalculationType.Arithmetic);

                // From now on the reactive total is summed, with its sign, on every computed
                // group.
                _IsReactivePowerNeeded = true;

                delegate_SummUpBaseParameters SummUpDelegate =
                    new delegate_SummUpBaseParameters(SummUpReactivePower);
                _BaseDelegetas.Add(SummUpDelegate);

                // Request from signal data which are necessary
                _P1.IsReactivePowerNeeded = true;
                _P2.IsReactivePowerNeeded = true;
                _P3.IsReactivePowerNeeded = true;
            }

            // Re-initialization resets this summary but leaves the reactive total and the phase
            // flags as they were.
            _SummaryDataReActivePower.Reset();
            _SummaryDataReActivePower.AddAttribute(Attribute);
        }

        /// <summary>
        /// Passes the signed reactive total of the last computation, weighted by the group
        /// duration.
        /// </summary>
        public void SummUpReactivePower(double CurrentCycleDuration)
        {
            _SummaryDataReActivePower.SummUp(_ReactivePowerValue, CurrentCycleDuration);
        }

        /// <summary>
        /// Created once. Repeated calls reset the summary and add the attribute. The summary is
        /// always arithmetic.
        /// </summary>
        public void InitializeSummaryApparentPower(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataApparentPower == null)
            {
                _SummaryDataApparentPower = new SummaryDataClassA(AvgCalculationType.Arithmetic);

                // Raising this flag makes the Calculate variants sum apparent power on every group
                // from now on.
                _IsApparentPowerNeeded = true;

                delegate_SummUpBaseParameters SummUpDelegate =
                    new delegate_SummUpBaseParameters(SummUpApparentPower);
                _BaseDelegetas.Add(SummUpDelegate);

                // Request from signal data which are necessary
                _P1.IsApparentPowerNeeded = true;
                _P2.IsApparentPowerNeeded = true;
                _P3.IsApparentPowerNeeded = true;
            }

            _SummaryDataApparentPower.Reset();
            _SummaryDataApparentPower.AddAttribute(Attribute);
        }

        /// <summary>
        /// Passes the summed apparent total, weighted by the group duration in seconds.
        /// </summary>
        public void SummUpApparentPower(double CurrentCycleDuration)
        {
            _SummaryDataApparentPower.SummUp(_ApparentPowerValue, CurrentCycleDuration);
        }

        /// <summary>
        /// Power factor needs active, reactive and apparent power from every phase. All nine phase
        /// flags are set here, although only the power-factor flag of this object is set directly.
        /// Calculate then turns on the three totals.
        /// </summary>
        public void InitializeSummaryPowerFactor(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataPowerFactor == null)
            {
                _SummaryDataPowerFactor = new SummaryDataClassA(AvgCalculationType.Arithmetic);

                // Only the power-factor flag is raised on this object. The Calculate variants
                // promote it to the three power totals during their first pass.
                _IsPowerFactorNeeded = true;

                delegate_SummUpBaseParameters SummUpDelegate =
                    new delegate_SummUpBaseParameters(SummUpPowerFactor);
                _BaseDelegetas.Add(SummUpDelegate);

                // Request from signal data which are necessary
                _P1.IsActivePowerNeeded = true;
                _P2.IsActivePowerNeeded = true;
                _P3.IsActivePowerNeeded = true;
                _P1.IsReactivePowerNeeded = true;
                _P2.IsReactivePowerNeeded = true;
                _P3.IsReactivePowerNeeded = true;
                _P1.IsApparentPowerNeeded = true;
                _P2.IsApparentPowerNeeded = true;
                _P3.IsApparentPowerNeeded = true;
            }

            _SummaryDataPowerFactor.Reset();
            _SummaryDataPowerFactor.AddAttribute(Attribute);
        }

        /// <summary>
        /// Can pass NaN into the summary whenever the apparent total of the last group was zero.
        /// </summary>
        public void SummUpPowerFactor(double CurrentCycleDuration)
        {
            _SummaryDataPowerFactor.SummUp(_PowerFactorValue, CurrentCycleDuration);
        }
        #endregion

        #region Fundamental Summary

        /// <summary>
        /// Created once. Later calls only reset the summary and add the attribute.
        /// </summary>
        public void InitializeSummaryActivePowerFundamental(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataActivePowerFundamental == null)
            {
                _SummaryDataActivePowerFundamental = new SummaryDataClassA(AvgCalculationType.Arithmetic);

                // Turns on the fundamental active total. The phases are asked for their
                // fundamental active power just below.
                _IsActivePowerFundamentalNeeded = true;

                delegate_SummUpBaseParameters SummUpDelegate =
                    new delegate_SummUpBaseParameters(SummUpActivePowerFundamental);
                _BaseDelegetas.Add(SummUpDelegate);

                // Request from signal data which are necessary
                _P1.IsActivePowerFundamentalNeeded = true;
                _P2.IsActivePowerFundamentalNeeded = true;
                _P3.IsActivePowerFundamentalNeeded = true;
            }

            _SummaryDataActivePowerFundamental.Reset();
            _SummaryDataActivePowerFundamental.AddAttribute(Attribute);
        }

        /// <summary>
        /// Weighted by the same group duration as the base summaries.
        /// </summary>
        public void SummUpActivePowerFundamental(double CurrentCycleDuration)
        {
            _SummaryDataActivePowerFundamental.SummUp(_ActivePowerFundamentalValue, CurrentCycleDuration);
        }

        public void InitializeSummaryReactivePowerFundamental(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataReActivePowerFundamental == null)
            {
                _SummaryDataReActivePowerFundamental = new SummaryDataClassA(AvgCalculationType.Arithmetic);

                // Turns on the signed fundamental reactive total for all later computations.
                _IsReactivePowerFundamentalNeeded = true;

                delegate_SummUpBaseParameters SummUpDelegate =
                    new delegate_SummUpBaseParameters(SummUpReactivePowerFundamental);
                _BaseDelegetas.Add(SummUpDelegate);

                // Request from signal data which are necessary
                _P1.IsReactivePowerFundamentalNeeded = true;
                _P2.IsReactivePowerFundamentalNeeded = true;
                _P3.IsReactivePowerFundamentalNeeded = true;
            }

            _SummaryDataReActivePowerFundamental.Reset();
            _SummaryDataReActivePowerFundamental.AddAttribute(Attribute);
        }

        /// <summary>
        /// Passes the signed fundamental reactive total of the last computation.
        /// </summary>
        public void SummUpReactivePowerFundamental(double CurrentCycleDuration)
        {
            _SummaryDataReActivePowerFundamental.SummUp(_ReactivePowerFundamentalValue, CurrentCycleDuration);
        }

        public void InitializeSummaryApparentPowerFundamental(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataApparentPowerFundamental == null)
            {
                _SummaryDataApparentPowerFundamental = new SummaryDataClassA(AvgCalculationType.Arithmetic);

                // Turns on the fundamental apparent total for all later computations.
                _IsApparentPowerFundamentalNeeded = true;

                delegate_SummUpBaseParameters SummUpDelegate =
                    new delegate_SummUpBaseParameters(SummUpApparentPowerFundamental);
                _BaseDelegetas.Add(SummUpDelegate);

                // Request from signal data which are necessary
                _P1.IsApparentPowerFundamentalNeeded = true;
                _P2.IsApparentPowerFundamentalNeeded = true;
                _P3.IsApparentPowerFundamentalNeeded = true;
            }

            _SummaryDataApparentPowerFundamental.Reset();
            _SummaryDataApparentPowerFundamental.AddAttribute(Attribute);
        }

        /// <summary>
        /// Passes the fundamental apparent total, weighted by the group duration.
        /// </summary>
        public void SummUpApparentPowerFundamental(double CurrentCycleDuration)
        {
            _SummaryDataApparentPowerFundamental.SummUp(_ApparentPowerFundamentalValue, CurrentCycleDuration);
        }

        /// <summary>
        /// The fundamental power factor requires all three fundamental powers from each phase.
        /// </summary>
        public void InitializeSummaryPowerFactorFundamental(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataPowerFactorFundamental == null)
            {
                _SummaryDataPowerFactorFundamental = new SummaryDataClassA(AvgCalculationType.Arithmetic);

                // As in the base case, the three fundamental totals are switched on by promotion
                // inside the Calculate variants.
                _IsPowerFactorFundamentalNeeded = true;

                delegate_SummUpBaseParameters SummUpDelegate =
                    new delegate_SummUpBaseParameters(SummUpPowerFactorFundamental);
                _BaseDelegetas.Add(SummUpDelegate);

                // Request from signal data which are necessary
                _P1.IsActivePowerFundamentalNeeded = true;
                _P2.IsActivePowerFundamentalNeeded = true;
                _P3.IsActivePowerFundamentalNeeded = true;
                _P1.IsReactivePowerFundamentalNeeded = true;
                _P2.IsReactivePowerFundamentalNeeded = true;
                _P3.IsReactivePowerFundamentalNeeded = true;
                _P1.IsApparentPowerFundamentalNeeded = true;
                _P2.IsApparentPowerFundamentalNeeded = true;
                _P3.IsApparentPowerFundamentalNeeded = true;
            }

            _SummaryDataPowerFactorFundamental.Reset();
            _SummaryDataPowerFactorFundamental.AddAttribute(Attribute);
        }

        /// <summary>
        /// Can pass NaN whenever the fundamental apparent total of the last group was zero.
        /// </summary>
        public void SummUpPowerFactorFundamental(double CurrentCycleDuration)
        {
            _SummaryDataPowerFactorFundamental.SummUp(_PowerFactorFundamentalValue, CurrentCycleDuration);
        }
        #endregion

        #region Harmonics Summary

        /// <summary>
        /// Created once. Later calls only reset the summary and add the attribute.
        /// </summary>
        public void InitializeSummaryHarmonicsActivePower(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataHarmonicsActivePower == null)
            {
                _SummaryDataHarmonicsActivePower = new SummaryDataClassA(AvgCalculationType.Arithmetic);

                // Turns on the harmonic active total for all later computations.
                _IsHarmonicsActivePowerNeeded = true;

                delegate_SummUpBaseParameters SummUpDelegate =
                    new delegate_SummUpBaseParameters(SummUpHarmonicsActivePower);
                _BaseDelegetas.Add(SummUpDelegate);

                // Request from signal data which are necessary
                _P1.IsHarmonicsActivePowerNeeded = true;
                _P2.IsHarmonicsActivePowerNeeded = true;
                _P3.IsHarmonicsActivePowerNeeded = true;
            }

            _SummaryDataHarmonicsActivePower.Reset();
            _SummaryDataHarmonicsActivePower.AddAttribute(Attribute);
        }

        /// <summary>
        /// Passes the signed harmonic active total, weighted by the group duration.
        /// </summary>
        public void SummUpHarmonicsActivePower(double CurrentCycleDuration)
        {
            _SummaryDataHarmonicsActivePower.SummUp(_HarmonicsActivePowerValue, CurrentCycleDuration);
        }

        public void InitializeSummaryHarmonicsReactivePower(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataHarmonicsReActivePower == null)
            {
                _SummaryDataHarmonicsReActivePower = new SummaryDataClassA(AvgCalculationType.Arithmetic);

                // Turns on the signed harmonic reactive total for all later computations.
                _IsHarmonicsReactivePowerNeeded = true;

                delegate_SummUpBaseParameters SummUpDelegate =
                    new delegate_SummUpBaseParameters(SummUpHarmonicsReactivePower);
                _BaseDelegetas.Add(SummUpDelegate);

                // Request from signal data which are necessary
                _P1.IsHarmonicsReactivePowerNeeded = true;
                _P2.IsHarmonicsReactivePowerNeeded = true;
                _P3.IsHarmonicsReactivePowerNeeded = true;
            }

            _SummaryDataHarmonicsReActivePower.Reset();
            _SummaryDataHarmonicsReActivePower.AddAttribute(Attribute);
        }

        /// <summary>
        /// Passes the harmonic reactive total of the last computation.
        /// </summary>
        public void SummUpHarmonicsReactivePower(double CurrentCycleDuration)
        {
            _SummaryDataHarmonicsReActivePower.SummUp(_HarmonicsReactivePowerValue, CurrentCycleDuration);
        }

        public void InitializeSummaryHarmonicsApparentPower(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataHarmonicsApparentPower == null)
            {
                _SummaryDataHarmonicsApparentPower = new SummaryDataClassA(AvgCalculationType.Arithmetic);

                // Turns on the harmonic apparent total for all later computations.
                _IsHarmonicsApparentPowerNeeded = true;

                delegate_SummUpBaseParameters SummUpDelegate =
                    new delegate_SummUpBaseParameters(SummUpHarmonicsApparentPower);
                _BaseDelegetas.Add(SummUpDelegate);

                // Request from signal data which are necessary
                _P1.IsHarmonicsApparentPowerNeeded = true;
                _P2.IsHarmonicsApparentPowerNeeded = true;
                _P3.IsHarmonicsApparentPowerNeeded = true;
            }

            _SummaryDataHarmonicsApparentPower.Reset();
            _SummaryDataHarmonicsApparentPower.AddAttribute(Attribute);
        }

        /// <summary>
        /// Passes the harmonic apparent total, weighted by the group duration.
        /// </summary>
        public void SummUpHarmonicsApparentPower(double CurrentCycleDuration)
        {
            _SummaryDataHarmonicsApparentPower.SummUp(_HarmonicsApparentPowerValue, CurrentCycleDuration);
        }

        /// <summary>
        /// The harmonic power factor requires all three harmonic powers from each phase.
        /// </summary>
        public void InitializeSummaryHarmonicsPowerFactor(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataHarmonicsPowerFactor == null)
            {
                _SummaryDataHarmonicsPowerFactor = new SummaryDataClassA(AvgCalculationType.Arithmetic);

                // The three harmonic totals are switched on by promotion inside the Calculate
                // variants.
                _IsHarmonicsPowerFactorNeeded = true;

                delegate_SummUpBaseParameters SummUpDelegate =
                    new delegate_SummUpBaseParameters(SummUpHarmonicsPowerFactor);
                _BaseDelegetas.Add(SummUpDelegate);

                // Request from signal data which are necessary
                _P1.IsHarmonicsActivePowerNeeded = true;
                _P2.IsHarmonicsActivePowerNeeded = true;
                _P3.IsHarmonicsActivePowerNeeded = true;
                _P1.IsHarmonicsReactivePowerNeeded = true;
                _P2.IsHarmonicsReactivePowerNeeded = true;
                _P3.IsHarmonicsReactivePowerNeeded = true;
                _P1.IsHarmonicsApparentPowerNeeded = true;
                _P2.IsHarmonicsApparentPowerNeeded = true;
                _P3.IsHarmonicsApparentPowerNeeded = true;
            }

            _SummaryDataHarmonicsPowerFactor.Reset();
            _SummaryDataHarmonicsPowerFactor.AddAttribute(Attribute);
        }

        /// <summary>
        /// Can pass NaN whenever the harmonic apparent total of the last group was zero.
        /// </summary>
        public void SummUpHarmonicsPowerFactor(double CurrentCycleDuration)
        {
            _SummaryDataHarmonicsPowerFactor.SummUp(_HarmonicsPowerFactorValue, CurrentCycleDuration);
        }
        #endregion

        #region Base Aggregation

        /// <summary>
        /// The first call builds the 3-second accumulator and clears any pending boundary interval.
        /// Later calls only clear the summary and add the attribute. The accumulator is arithmetic,
        /// while the summary uses the given AvgType.
        /// </summary>
        public void InitializeSummaryActivePower3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // The flag, not a null test, guards the one-time setup. The accumulator and the
            // summary are created together here, so both are non-null whenever the flag is true.
            if (!_IsActivePower3SecAggregationNeeded)
            {
                _SummaryDataActivePower3SecAggregation = new SummaryDataAggregation(AvgType);
                _ActivePower3SecAggregation = new ArithmeticThreeSecondsAggregation();
                _ActivePower3SecAggregation10MinStart = null;
                _IsActivePower3SecAggregationNeeded = true;

                delegate_SummUpAggregationParameters SummUpDelegate =
                    new delegate_SummUpAggregationParameters(SummUpActivePower3SecAggregation);
                _AggregationDelegetas.Add(SummUpDelegate);

                // Request from signal data which are necessary
                _IsActivePowerNeeded = true;
                // The phase flags make each phase produce active power, and the flag above makes
                // this object sum it.
                _P1.IsActivePowerNeeded = true;
                _P2.IsActivePowerNeeded = true;
                _P3.IsActivePowerNeeded = true;
            }

            // Clear runs on every call, so re-initialization drops the summarized intervals. The
            // open accumulator and the values it has collected stay in place.
            _SummaryDataActivePower3SecAggregation.Clear();
            _SummaryDataActivePower3SecAggregation.AddAttribute(Attribute);
        }

        /// <summary>
        /// An interval is closed when its group is full, or on flush when it holds data. Otherwise
        /// nothing happens this cycle.
        /// </summary>
        public void SummUpActivePower3SecAggregation()
        {
            // IsEmpty matters only with flush. Without flush, a partial interval waits until the
            // accumulator reports full, and a flush with an empty accumulator does nothing.
            if (_ActivePower3SecAggregation.IsGroupFull || (_DoFlush && !_ActivePower3SecAggregation.IsEmpty))
            {
                // An OFF flag on the accumulator marks the whole summary as Undefined. This status
                // is set before the value is added and is not cleared here.
                if (_ActivePower3SecAggregation.Flagd == CodesFlaged.MissingCycles)
                {
                    // The PartialData status is set on the summary as a whole, and nothing in this
                    // method resets it. One interval with missing cycles therefore keeps the
                    // status on every later result of this summary.
                    _SummaryDataActivePower3SecAggregation.Status = SummaryStatus.PartialData;
                }

                // Aggregate computes the interval result that AggregationValue returns on the next
                // line.
                _ActivePower3SecAggregation.Aggregate();
                double Value = _ActivePower3SecAggregation.AggregationValue;
                long StartTime = _ActivePower3SecAggregation.StartTime;
                long EndTime = _ActivePower3SecAggregation.EndTime;
                // Timestamps are in ticks of 100 ns. A full 3-second interval spans 30,000,000
                // ticks, which converts to 3.0 seconds.
                long TimeDifference = EndTime - StartTime;
                // A flushed interval of 1.2 seconds spans 12,000,000 ticks, so 1.2 is passed as
                // its duration.
                double DurationInSeconds = System.TimeSpan.FromTicks(TimeDifference).TotalSeconds;

                // If a boundary interval was started meanwhile, it becomes the new open interval.
                // Values collected since the boundary are then kept rather than lost by Clear. A
                // clone is used and the reference is dropped, so the two never share state.
                if (_ActivePower3SecAggregation10MinStart != null)
                {
                    // After the takeover, the open interval starts with the boundary group's
                    // StartTime, so the next full interval is aligned to the 10-minute mark.
                    _ActivePower3SecAggregation = (AggregationData)_ActivePower3SecAggregation10MinStart.Clone();
                    _ActivePower3SecAggregation10MinStart = null;
                }
                else
                {
                    // Without a boundary, the same accumulator is reused after Clear for the next
                    // group from the feeder.
                    _ActivePower3SecAggregation.Clear();
                }

                // The value and its timestamps are read before the accumulator is replaced or
                // cleared.
                _SummaryDataActivePower3SecAggregation.SummUp(Value, DurationInSeconds);
                // Each closed interval hands its own start and end ticks to the summary, including
                // partial intervals emitted by flush.
                _SummaryDataActivePower3SecAggregation.AddStartAndEndTimeStamp(StartTime, EndTime);
            }
        }

        /// <summary>
        /// The first call builds the 10-minute accumulator. Only this object's active total is
        /// switched on here; the phase flags are not set.
        /// </summary>
        public void InitializeSummaryActivePower10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (!_IsActivePower10MinAggregationNeeded)
            {
                // The 10-minute accumulator type decides through IsGroupFull when the closer may
                // read it.
                _ActivePower10MinAggregation = new ArithmeticTenMinutesAggregation();
                _SummaryDataActivePower10MinAggregation = new SummaryDataAggregation(AvgType);

                _IsActivePower10MinAggregationNeeded = true;

                delegate_SummUpAggregationParameters SummUpDelegate =
                  new delegate_SummUpAggregationParameters(SummUpActivePower10MinAggregation);
                _AggregationDelegetas.Add(SummUpDelegate);

                // Request from signal data which are necessary
                _IsActivePowerNeeded = true;
            }

            // Clearing the summary on re-initialization reopens the gate in the closer, which can
            // then accept one more 10-minute interval.
            _SummaryDataActivePower10MinAggregation.Clear();
            _SummaryDataActivePower10MinAggregation.AddAttribute(Attribute);
        }

        /// <summary>
        /// A full or flushed 10-minute interval is taken into the summary only while the summary is
        /// still empty. After the first interval, later ones are not aggregated and stay in the
        /// accumulator.
        /// </summary>
        public void SummUpActivePower10MinAggregation()
        {
            // Tested on every SummUp. When the accumulator is full but the summary already holds
            // an interval, nothing is cleared and the accumulator keeps growing.
            if (_ActivePower10MinAggregation.IsGroupFull || (_DoFlush && !_ActivePower10MinAggregation.IsEmpty))
            {
                // The summary's IsEmpty acts as a one-shot gate. The first closed interval fills
                // the summary, and later intervals are skipped until Initialize clears it again.
                if (_SummaryDataActivePower10MinAggregation.IsEmpty)
                {
                    if (_ActivePower10MinAggregation.Flagd == CodesFlaged.MissingCycles)
                    {
                        _SummaryDataActivePower10MinAggregation.Status = SummaryStatus.PartialData;
                    }

                    _ActivePower10MinAggregation.Aggregate();
                    double Value = _ActivePower10MinAggregation.AggregationValue;
                    long StartTime = _ActivePower10MinAggregation.StartTime;
                    long EndTime = _ActivePower10MinAggregation.EndTime;
                    long TimeDifference = EndTime - StartTime;
                    double DurationInSeconds = System.TimeSpan.FromTicks(TimeDifference).TotalSeconds;
                    // Cleared right after its values are read, since the 10-minute path has no
                    // boundary interval to hand over.
                    _ActivePower10MinAggregation.Clear();

                    _SummaryDataActivePower10MinAggregation.SummUp(Value, DurationInSeconds);
                    _SummaryDataActivePower10MinAggregation.AddStartAndEndTimeStamp(StartTime, EndTime);
                }
            }
        }

        /// <summary>
        /// Created once. Later calls only clear the summary and add the attribute.
        /// </summary>
        public void InitializeSummaryReactivePower3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (!_IsReactivePower3SecAggregationNeeded)
            {
                // The summary uses the requested AvgType, while the accumulator is always the
                // 3-second type created next.
                _SummaryDataReactivePower3SecAggregation = new SummaryDataAggregation(AvgType);
                _ReactivePower3SecAggregation = new ArithmeticThreeSecondsAggregation();
                _ReactivePower3SecAggregation10MinStart = null;
                _IsReactivePower3SecAggregationNeeded = true;

                delegate_SummUpAggregationParameters SummUpDelegate =
                    new delegate_SummUpAggregationParameters(SummUpReactivePower3SecAggregation);
                _AggregationDelegetas.Add(SummUpDelegate);

                // Request from signal data which are necessary
                _IsReactivePowerNeeded = true;
                _P1.IsReactivePowerNeeded = true;
                _P2.IsReactivePowerNeeded = true;
                _P3.IsReactivePowerNeeded = true;
            }

            _SummaryDataReactivePower3SecAggregation.Clear();
            _SummaryDataReactivePower3SecAggregation.AddAttribute(Attribute);
        }

        /// <summary>
        /// This closes the 3-second reactive interval under the same rules as active power,
        /// including the takeover of a boundary interval.
        /// </summary>
        public void SummUpReactivePower3SecAggregation()
        {
            // Tests the reactive accumulator only. Intervals of different quantities close
            // independently, although they receive the same timestamps.
            if (_ReactivePower3SecAggregation.IsGroupFull || (_DoFlush && !_ReactivePower3SecAggregation.IsEmpty))
            {
                if (_ReactivePower3SecAggregation.Flagd == CodesFlaged.MissingCycles)
                {
                    _SummaryDataReactivePower3SecAggregation.Status = SummaryStatus.PartialData;
                }

                _ReactivePower3SecAggregation.Aggregate();
                double Value = _ReactivePower3SecAggregation.AggregationValue;
                long StartTime = _ReactivePower3SecAggregation.StartTime;
                long EndTime = _ReactivePower3SecAggregation.EndTime;
                long TimeDifference = EndTime - StartTime;
                double DurationInSeconds = System.TimeSpan.FromTicks(TimeDifference).TotalSeconds;

                // A pending reactive boundary interval takes over here exactly as for active
                // power.
                if (_ReactivePower3SecAggregation10MinStart != null)
                {
                    _ReactivePower3SecAggregation = (AggregationData)_ReactivePower3SecAggregation10MinStart.Clone();
                    _ReactivePower3SecAggregation10MinStart = null;
                }
                else
                {
                    _ReactivePower3SecAggregation.Clear();
                }

                _SummaryDataReactivePower3SecAggregation.SummUp(Value, DurationInSeconds);
                _SummaryDataReactivePower3SecAggregation.AddStartAndEndTimeStamp(StartTime, EndTime);
            }
        }

        /// <summary>
        /// Created once. Only the reactive total of this object is switched on.
        /// </summary>
        public void InitializeSummaryReactivePower10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (!_IsReactivePower10MinAggregationNeeded)
            {
                // Creates the reactive 10-minute accumulator and its summary once. Later calls
                // only clear the summary.
                _ReactivePower10MinAggregation = new ArithmeticTenMinutesAggregation();
                _SummaryDataReactivePower10MinAggregation = new SummaryDataAggregation(AvgType);

                _IsReactivePower10MinAggregationNeeded = true;

                delegate_SummUpAggregationParameters SummUpDelegate =
                  new delegate_SummUpAggregationParameters(SummUpReactivePower10MinAggregation);
                _AggregationDelegetas.Add(SummUpDelegate);

                // Request from signal data which are necessary
                _IsReactivePowerNeeded = true;
            }

            _SummaryDataReactivePower10MinAggregation.Clear();
            _SummaryDataReactivePower10MinAggregation.AddAttribute(Attribute);
        }

        /// <summary>
        /// Only the first 10-minute interval is taken, while the summary is empty.
        /// </summary>
        public void SummUpReactivePower10MinAggregation()
        {
            if (_ReactivePower10MinAggregation.IsGroupFull || (_DoFlush && !_ReactivePower10MinAggregation.IsEmpty))
            {
                // Same one-shot gate as for active power: only one reactive 10-minute interval is
                // accepted per Clear.
                if (_SummaryDataReactivePower10MinAggregation.IsEmpty)
                {
                    if (_ReactivePower10MinAggregation.Flagd == CodesFlaged.MissingCycles)
                    {
                        _SummaryDataReactivePower10MinAggregation.Status = SummaryStatus.PartialData;
                    }

                    _ReactivePower10MinAggregation.Aggregate();
                    double Value = _ReactivePower10MinAggregation.AggregationValue;
                    long StartTime = _ReactivePower10MinAggregation.StartTime;
                    long EndTime = _ReactivePower10MinAggregation.EndTime;
                    long TimeDifference = EndTime - StartTime;
                    double DurationInSeconds = System.TimeSpan.FromTicks(TimeDifference).TotalSeconds;
                    _ReactivePower10MinAggregation.Clear();

                    _SummaryDataReactivePower10MinAggregation.SummUp(Value, DurationInSeconds);
                    _SummaryDataReactivePower10MinAggregation.AddStartAndEndTimeStamp(StartTime, EndTime);
                }
            }
        }

        /// <summary>
        /// Created once. Later calls only clear the summary and add the attribute.
        /// </summary>
        public void InitializeSummaryApparentPower3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (!_IsApparentPower3SecAggregationNeeded)
            {
                _SummaryDataApparentPower3SecAggregation = new SummaryDataAggregation(AvgType);
                // Created only here. Until then the apparent 3-second feeder is skipped because
                // its flag is false.
                _ApparentPower3SecAggregation = new ArithmeticThreeSecondsAggregation();
                _ApparentPower3SecAggregation10MinStart = null;
                _IsApparentPower3SecAggregationNeeded = true;

                delegate_SummUpAggregationParameters SummUpDelegate =
                    new delegate_SummUpAggregationParameters(SummUpApparentPower3SecAggregation);
                _AggregationDelegetas.Add(SummUpDelegate);

                // Request from signal data which are necessary
                _IsApparentPowerNeeded = true;
                _P1.IsApparentPowerNeeded = true;
                _P2.IsApparentPowerNeeded = true;
                _P3.IsApparentPowerNeeded = true;
            }

            _SummaryDataApparentPower3SecAggregation.Clear();
            _SummaryDataApparentPower3SecAggregation.AddAttribute(Attribute);
        }

        /// <summary>
        /// Same closing and boundary takeover as the other 3-second intervals.
        /// </summary>
        public void SummUpApparentPower3SecAggregation()
        {
            // Apparent intervals close on the apparent accumulator's own state, independently of
            // the other quantities.
            if (_ApparentPower3SecAggregation.IsGroupFull || (_DoFlush && !_ApparentPower3SecAggregation.IsEmpty))
            {
                if (_ApparentPower3SecAggregation.Flagd == CodesFlaged.MissingCycles)
                {
                    _SummaryDataApparentPower3SecAggregation.Status = SummaryStatus.PartialData;
                }

                _ApparentPower3SecAggregation.Aggregate();
                double Value = _ApparentPower3SecAggregation.AggregationValue;
                long StartTime = _ApparentPower3SecAggregation.StartTime;
                long EndTime = _ApparentPower3SecAggregation.EndTime;
                long TimeDifference = EndTime - StartTime;
                double DurationInSeconds = System.TimeSpan.FromTicks(TimeDifference).TotalSeconds;

                // A pending apparent boundary interval replaces the closed accumulator.
                if (_ApparentPower3SecAggregation10MinStart != null)
                {
                    _ApparentPower3SecAggregation = (AggregationData)_ApparentPower3SecAggregation10MinStart.Clone();
                    _ApparentPower3SecAggregation10MinStart = null;
                }
                else
                {
                    _ApparentPower3SecAggregation.Clear();
                }

                _SummaryDataApparentPower3SecAggregation.SummUp(Value, DurationInSeconds);
                _SummaryDataApparentPower3SecAggregation.AddStartAndEndTimeStamp(StartTime, EndTime);
            }
        }

        /// <summary>
        /// Created once. Only the apparent total of this object is switched on.
        /// </summary>
        public void InitializeSummaryApparentPower10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (!_IsApparentPower10MinAggregationNeeded)
            {
                // Creates the apparent 10-minute accumulator once and registers its closer.
                _ApparentPower10MinAggregation = new ArithmeticTenMinutesAggregation();
                _SummaryDataApparentPower10MinAggregation = new SummaryDataAggregation(AvgType);

                _IsApparentPower10MinAggregationNeeded = true;

                delegate_SummUpAggregationParameters SummUpDelegate =
                   new delegate_SummUpAggregationParameters(SummUpApparentPower10MinAggregation);
                _AggregationDelegetas.Add(SummUpDelegate);

                // Request from signal data which are necessary
                _IsApparentPowerNeeded = true;
            }

            _SummaryDataApparentPower10MinAggregation.Clear();
            _SummaryDataApparentPower10MinAggregation.AddAttribute(Attribute);
        }

        /// <summary>
        /// Only the first 10-minute interval is taken, while the summary is empty.
        /// </summary>
        public void SummUpApparentPower10MinAggregation()
        {
            if (_ApparentPower10MinAggregation.IsGroupFull || (_DoFlush && !_ApparentPower10MinAggregation.IsEmpty))
            {
                // The gate lets through only the first full or flushed apparent interval.
                if (_SummaryDataApparentPower10MinAggregation.IsEmpty)
                {
                    if (_ApparentPower10MinAggregation.Flagd == CodesFlaged.MissingCycles)
                    {
                        _SummaryDataApparentPower10MinAggregation.Status = SummaryStatus.PartialData;
                    }

                    _ApparentPower10MinAggregation.Aggregate();
                    double Value = _ApparentPower10MinAggregation.AggregationValue;
                    long StartTime = _ApparentPower10MinAggregation.StartTime;
                    long EndTime = _ApparentPower10MinAggregation.EndTime;
                    long TimeDifference = EndTime - StartTime;
                    double DurationInSeconds = System.TimeSpan.FromTicks(TimeDifference).TotalSeconds;
                    _ApparentPower10MinAggregation.Clear();

                    _SummaryDataApparentPower10MinAggregation.SummUp(Value, DurationInSeconds);
                    _SummaryDataApparentPower10MinAggregation.AddStartAndEndTimeStamp(StartTime, EndTime);
                }
            }
        }

        /// <summary>
        /// The power-factor aggregation needs all three powers from every phase.
        /// </summary>
        public void InitializeSummaryPowerFactor3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (!_IsPowerFactor3SecAggregationNeeded)
            {
                _SummaryDataPowerFactor3SecAggregation = new SummaryDataAggregation(AvgType);
                // The 3-second power-factor accumulator receives per-group factor values,
                // including NaN for groups with zero apparent power.
                _PowerFactor3SecAggregation = new ArithmeticThreeSecondsAggregation();
                _PowerFactor3SecAggregation10MinStart = null;
                _IsPowerFactor3SecAggregationNeeded = true;

                delegate_SummUpAggregationParameters SummUpDelegate =
                    new delegate_SummUpAggregationParameters(SummUpPowerFactor3SecAggregation);
                _AggregationDelegetas.Add(SummUpDelegate);

                // Request from signal data which are necessary
                _IsPowerFactorNeeded = true;
                _P1.IsActivePowerNeeded = true;
                _P2.IsActivePowerNeeded = true;
                _P3.IsActivePowerNeeded = true;
                _P1.IsReactivePowerNeeded = true;
                _P2.IsReactivePowerNeeded = true;
                _P3.IsReactivePowerNeeded = true;
                _P1.IsApparentPowerNeeded = true;
                _P2.IsApparentPowerNeeded = true;
                _P3.IsApparentPowerNeeded = true;
            }

            _SummaryDataPowerFactor3SecAggregation.Clear();
            _SummaryDataPowerFactor3SecAggregation.AddAttribute(Attribute);
        }

        /// <summary>
        /// This averages power-factor values, which can be NaN when the apparent total was zero.
        /// </summary>
        public void SummUpPowerFactor3SecAggregation()
        {
            if (_PowerFactor3SecAggregation.IsGroupFull || (_DoFlush && !_PowerFactor3SecAggregation.IsEmpty))
            {
                if (_PowerFactor3SecAggregation.Flagd == CodesFlaged.MissingCycles)
                {
                    _SummaryDataPowerFactor3SecAggregation.Status = SummaryStatus.PartialData;
                }

                _PowerFactor3SecAggregation.Aggregate();
                // The result is aggregated from per-group factor values. It is not recomputed from
                // the interval's P and S.
                double Value = _PowerFactor3SecAggregation.AggregationValue;
                long StartTime = _PowerFactor3SecAggregation.StartTime;
                long EndTime = _PowerFactor3SecAggregation.EndTime;
                long TimeDifference = EndTime - StartTime;
                double DurationInSeconds = System.TimeSpan.FromTicks(TimeDifference).TotalSeconds;

                // A pending power-factor boundary interval replaces the closed one.
                if (_PowerFactor3SecAggregation10MinStart != null)
                {
                    _PowerFactor3SecAggregation = (AggregationData)_PowerFactor3SecAggregation10MinStart.Clone();
                    _PowerFactor3SecAggregation10MinStart = null;
                }
                else
                {
                    _PowerFactor3SecAggregation.Clear();
                }

                _SummaryDataPowerFactor3SecAggregation.SummUp(Value, DurationInSeconds);
                _SummaryDataPowerFactor3SecAggregation.AddStartAndEndTimeStamp(StartTime, EndTime);
            }
        }

        /// <summary>
        /// Created once. Only the power-factor flag is set, and Calculate turns on the three totals
        /// from it.
        /// </summary>
        public void InitializeSummaryPowerFactor10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (!_IsPowerFactor10MinAggregationNeeded)
            {
                // Created once. Later calls only clear the summary and add the attribute.
                _PowerFactor10MinAggregation = new ArithmeticTenMinutesAggregation();
                _SummaryDataPowerFactor10MinAggregation = new SummaryDataAggregation(AvgType);

                _IsPowerFactor10MinAggregationNeeded = true;

                delegate_SummUpAggregationParameters SummUpDelegate =
                    new delegate_SummUpAggregationParameters(SummUpPowerFactor10MinAggregation);
                _AggregationDelegetas.Add(SummUpDelegate);

                // Request from signal data which are necessary
                _IsPowerFactorNeeded = true;
            }

            _SummaryDataPowerFactor10MinAggregation.Clear();
            _SummaryDataPowerFactor10MinAggregation.AddAttribute(Attribute);
        }

        /// <summary>
        /// Only the first 10-minute interval is taken, while the summary is empty.
        /// </summary>
        public void SummUpPowerFactor10MinAggregation()
        {
            if (_PowerFactor10MinAggregation.IsGroupFull || (_DoFlush && !_PowerFactor10MinAggregation.IsEmpty))
            {
                // The 10-minute power factor likewise comes from per-group factors, and only its
                // first interval is taken while the summary is empty.
                if (_SummaryDataPowerFactor10MinAggregation.IsEmpty)
                {
                    if (_PowerFactor10MinAggregation.Flagd == CodesFlaged.MissingCycles)
                    {
                        _SummaryDataPowerFactor10MinAggregation.Status = SummaryStatus.PartialData;
                    }

                    _PowerFactor10MinAggregation.Aggregate();
                    double Value = _PowerFactor10MinAggregation.AggregationValue;
                    long StartTime = _PowerFactor10MinAggregation.StartTime;
                    long EndTime = _PowerFactor10MinAggregation.EndTime;
                    long TimeDifference = EndTime - StartTime;
                    double DurationInSeconds = System.TimeSpan.FromTicks(TimeDifference).TotalSeconds;
                    _PowerFactor10MinAggregation.Clear();

                    _SummaryDataPowerFactor10MinAggregation.SummUp(Value, DurationInSeconds);
                    _SummaryDataPowerFactor10MinAggregation.AddStartAndEndTimeStamp(StartTime, EndTime);
                }
            }
        }
        #endregion

        #region Fundamental Aggregation

        /// <summary>
        /// Created once. Later calls only clear the summary and add the attribute.
        /// </summary>
        public void InitializeSummaryActivePowerFundamental3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (!_IsActivePowerFundamental3SecAggregationNeeded)
            {
                _SummaryDataActivePowerFundamental3SecAggregation = new SummaryDataAggregation(AvgType);
                // Raises this object's fundamental active flag and the matching phase flags, so
                // the feeder has a value to add.
                _ActivePowerFundamental3SecAggregation = new ArithmeticThreeSecondsAggregation();
                _ActivePowerFundamental3SecAggregation10MinStart = null;
                _IsActivePowerFundamental3SecAggregationNeeded = true;

                delegate_SummUpAggregationParameters SummUpDelegate =
                    new delegate_SummUpAggregationParameters(SummUpActivePowerFundamental3SecAggregation);
                _AggregationDelegetas.Add(SummUpDelegate);

                // Request from signal data which are necessary
                _IsActivePowerFundamentalNeeded = true;
                _P1.IsActivePowerFundamentalNeeded = true;
                _P2.IsActivePowerFundamentalNeeded = true;
                _P3.IsActivePowerFundamentalNeeded = true;
            }

            _SummaryDataActivePowerFundamental3SecAggregation.Clear();
            _SummaryDataActivePowerFundamental3SecAggregation.AddAttribute(Attribute);
        }

        /// <summary>
        /// Same closing and boundary takeover as the base 3-second intervals.
        /// </summary>
        public void SummUpActivePowerFundamental3SecAggregation()
        {
            if (_ActivePowerFundamental3SecAggregation.IsGroupFull || (_DoFlush && !_ActivePowerFundamental3SecAggregation.IsEmpty))
            {
                if (_ActivePowerFundamental3SecAggregation.Flagd == CodesFlaged.MissingCycles)
                {
                    _SummaryDataActivePowerFundamental3SecAggregation.Status = SummaryStatus.PartialData;
                }

                _ActivePowerFundamental3SecAggregation.Aggregate();
                double Value = _ActivePowerFundamental3SecAggregation.AggregationValue;
                long StartTime = _ActivePowerFundamental3SecAggregation.StartTime;
                long EndTime = _ActivePowerFundamental3SecAggregation.EndTime;
                long TimeDifference = EndTime - StartTime;
                double DurationInSeconds = System.TimeSpan.FromTicks(TimeDifference).TotalSeconds;

                // A pending fundamental active boundary interval takes over here exactly as in the
                // base closers.
                if (_ActivePowerFundamental3SecAggregation10MinStart != null)
                {
                    _ActivePowerFundamental3SecAggregation = (AggregationData)_ActivePowerFundamental3SecAggregation10MinStart.Clone();
                    _ActivePowerFundamental3SecAggregation10MinStart = null;
                }
                else
                {
                    _ActivePowerFundamental3SecAggregation.Clear();
                }

                _SummaryDataActivePowerFundamental3SecAggregation.SummUp(Value, DurationInSeconds);
                _SummaryDataActivePowerFundamental3SecAggregation.AddStartAndEndTimeStamp(StartTime, EndTime);
            }
        }

        /// <summary>
        /// Creates the fundamental active 10-minute accumulator and registers its closer once. Only
        /// this object's fundamental flag is raised, not the phases' flags.
        /// </summary>
        public void InitializeSummaryActivePowerFundamental10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (!_IsActivePowerFundamental10MinAggregationNeeded)
            {
                _ActivePowerFundamental10MinAggregation = new ArithmeticTenMinutesAggregation();
                _SummaryDataActivePowerFundamental10MinAggregation = new SummaryDataAggregation(AvgType);

                _IsActivePowerFundamental10MinAggregationNeeded = true;

                delegate_SummUpAggregationParameters SummUpDelegate =
                    new delegate_SummUpAggregationParameters(SummUpActivePowerFundamental10MinAggregation);
                _AggregationDelegetas.Add(SummUpDelegate);

                // Request from signal data which are necessary
                _IsActivePowerFundamentalNeeded = true;
            }

            _SummaryDataActivePowerFundamental10MinAggregation.Clear();
            _SummaryDataActivePowerFundamental10MinAggregation.AddAttribute(Attribute);
        }

        /// <summary>
        /// Only the first 10-minute interval is taken, while the summary is empty.
        /// </summary>
        public void SummUpActivePowerFundamental10MinAggregation()
        {
            // Full or flushed, the fundamental active interval is taken only while its summary is
            // still empty.
            if (_ActivePowerFundamental10MinAggregation.IsGroupFull || (_DoFlush && !_ActivePowerFundamental10MinAggregation.IsEmpty))
            {
                if (_SummaryDataActivePowerFundamental10MinAggregation.IsEmpty)
                {
                    if (_ActivePowerFundamental10MinAggregation.Flagd == CodesFlaged.MissingCycles)
                    {
                        _SummaryDataActivePowerFundamental10MinAggregation.Status = SummaryStatus.PartialData;
                    }

                    _ActivePowerFundamental10MinAggregation.Aggregate();
                    double Value = _ActivePowerFundamental10MinAggregation.AggregationValue;
                    long StartTime = _ActivePowerFundamental10MinAggregation.StartTime;
                    long EndTime = _ActivePowerFundamental10MinAggregation.EndTime;
                    long TimeDifference = EndTime - StartTime;
                    double DurationInSeconds = System.TimeSpan.FromTicks(TimeDifference).TotalSeconds;
                    _ActivePowerFundamental10MinAggregation.Clear();

                    _SummaryDataActivePowerFundamental10MinAggregation.SummUp(Value, DurationInSeconds);
                    _SummaryDataActivePowerFundamental10MinAggregation.AddStartAndEndTimeStamp(StartTime, EndTime);
                }
            }
        }

        /// <summary>
        /// Creates the fundamental reactive 3-second accumulator and summary once, and raises this
        /// object's flag and the phases' fundamental reactive flags.
        /// </summary>
        public void InitializeSummaryReactivePowerFundamental3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (!_IsReactivePowerFundamental3SecAggregationNeeded)
            {
                _SummaryDataReactivePowerFundamental3SecAggregation = new SummaryDataAggregation(AvgType);
                _ReactivePowerFundamental3SecAggregation = new ArithmeticThreeSecondsAggregation();
                _ReactivePowerFundamental3SecAggregation10MinStart = null;
                _IsReactivePowerFundamental3SecAggregationNeeded = true;

                delegate_SummUpAggregationParameters SummUpDelegate =
                    new delegate_SummUpAggregationParameters(SummUpReactivePowerFundamental3SecAggregation);
                _AggregationDelegetas.Add(SummUpDelegate);

                // Request from signal data which are necessary
                _IsReactivePowerFundamentalNeeded = true;
                _P1.IsReactivePowerFundamentalNeeded = true;
                _P2.IsReactivePowerFundamentalNeeded = true;
                _P3.IsReactivePowerFundamentalNeeded = true;
            }

            _SummaryDataReactivePowerFundamental3SecAggregation.Clear();
            _SummaryDataReactivePowerFundamental3SecAggregation.AddAttribute(Attribute);
        }

        /// <summary>
        /// Closes the fundamental reactive 3-second interval with the same full-or-flush test and
        /// boundary takeover as the base closers.
        /// </summary>
        public void SummUpReactivePowerFundamental3SecAggregation()
        {
            if (_ReactivePowerFundamental3SecAggregation.IsGroupFull || (_DoFlush && !_ReactivePowerFundamental3SecAggregation.IsEmpty))
            {
                if (_ReactivePowerFundamental3SecAggregation.Flagd == CodesFlaged.MissingCycles)
                {
                    _SummaryDataReactivePowerFundamental3SecAggregation.Status = SummaryStatus.PartialData;
                }

                _ReactivePowerFundamental3SecAggregation.Aggregate();
                double Value = _ReactivePowerFundamental3SecAggregation.AggregationValue;
                long StartTime = _ReactivePowerFundamental3SecAggregation.StartTime;
                long EndTime = _ReactivePowerFundamental3SecAggregation.EndTime;
                long TimeDifference = EndTime - StartTime;
                double DurationInSeconds = System.TimeSpan.FromTicks(TimeDifference).TotalSeconds;

                if (_ReactivePowerFundamental3SecAggregation10MinStart != null)
                {
                    _ReactivePowerFundamental3SecAggregation = (AggregationData)_ReactivePowerFundamental3SecAggregation10MinStart.Clone();
                    _ReactivePowerFundamental3SecAggregation10MinStart = null;
                }
                else
                {
                    _ReactivePowerFundamental3SecAggregation.Clear();
                }

                _SummaryDataReactivePowerFundamental3SecAggregation.SummUp(Value, DurationInSeconds);
                _SummaryDataReactivePowerFundamental3SecAggregation.AddStartAndEndTimeStamp(StartTime, EndTime);
            }
        }

        /// <summary>
        /// Creates the fundamental reactive 10-minute accumulator once. Only this object's
        /// fundamental reactive flag is raised.
        /// </summary>
        public void InitializeSummaryReactivePowerFundamental10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (!_IsReactivePowerFundamental10MinAggregationNeeded)
            {
                _ReactivePowerFundamental10MinAggregation = new ArithmeticTenMinutesAggregation();
                _SummaryDataReactivePowerFundamental10MinAggregation = new SummaryDataAggregation(AvgType);

                _IsReactivePowerFundamental10MinAggregationNeeded = true;

                delegate_SummUpAggregationParameters SummUpDelegate =
                  new delegate_SummUpAggregationParameters(SummUpReactivePowerFundamental10MinAggregation);
                _AggregationDelegetas.Add(SummUpDelegate);

                // Request from signal data which are necessary
                _IsReactivePowerFundamentalNeeded = true;
            }

            _SummaryDataReactivePowerFundamental10MinAggregation.Clear();
            _SummaryDataReactivePowerFundamental10MinAggregation.AddAttribute(Attribute);
        }

        /// <summary>
        /// Accepts one fundamental reactive 10-minute interval per Clear of its summary.
        /// </summary>
        public void SummUpReactivePowerFundamental10MinAggregation()
        {
            if (_ReactivePowerFundamental10MinAggregation.IsGroupFull || (_DoFlush && !_ReactivePowerFundamental10MinAggregation.IsEmpty))
            {
                if (_SummaryDataReactivePowerFundamental10MinAggregation.IsEmpty)
                {
                    if (_ReactivePowerFundamental10MinAggregation.Flagd == CodesFlaged.MissingCycles)
                    {
                        _SummaryDataReactivePowerFundamental10MinAggregation.Status = SummaryStatus.PartialData;
                    }

                    _ReactivePowerFundamental10MinAggregation.Aggregate();
                    double Value = _ReactivePowerFundamental10MinAggregation.AggregationValue;
                    long StartTime = _ReactivePowerFundamental10MinAggregation.StartTime;
                    long EndTime = _ReactivePowerFundamental10MinAggregation.EndTime;
                    long TimeDifference = EndTime - StartTime;
                    double DurationInSeconds = System.TimeSpan.FromTicks(TimeDifference).TotalSeconds;
                    _ReactivePowerFundamental10MinAggregation.Clear();

                    _SummaryDataReactivePowerFundamental10MinAggregation.SummUp(Value, DurationInSeconds);
                    _SummaryDataReactivePowerFundamental10MinAggregation.AddStartAndEndTimeStamp(StartTime, EndTime);
                }
            }
        }

        /// <summary>
        /// Creates the fundamental apparent 3-second accumulator and summary once, and asks the
        /// phases for fundamental apparent power.
        /// </summary>
        public void InitializeSummaryApparentPowerFundamental3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (!_IsApparentPowerFundamental3SecAggregationNeeded)
            {
                _SummaryDataApparentPowerFundamental3SecAggregation = new SummaryDataAggregation(AvgType);
                _ApparentPowerFundamental3SecAggregation = new ArithmeticThreeSecondsAggregation();
                _ApparentPowerFundamental3SecAggregation10MinStart = null;
                _IsApparentPowerFundamental3SecAggregationNeeded = true;

                delegate_SummUpAggregationParameters SummUpDelegate =
                    new delegate_SummUpAggregationParameters(SummUpApparentPowerFundamental3SecAggregation);
                _AggregationDelegetas.Add(SummUpDelegate);

                // Request from signal data which are necessary
                _IsApparentPowerFundamentalNeeded = true;
                _P1.IsApparentPowerFundamentalNeeded = true;
                _P2.IsApparentPowerFundamentalNeeded = true;
                _P3.IsApparentPowerFundamentalNeeded = true;
            }

            _SummaryDataApparentPowerFundamental3SecAggregation.Clear();
            _SummaryDataApparentPowerFundamental3SecAggregation.AddAttribute(Attribute);
        }

        /// <summary>
        /// Closes the fundamental apparent interval when it is full or flushed, and hands over any
        /// boundary interval.
        /// </summary>
        public void SummUpApparentPowerFundamental3SecAggregation()
        {
            if (_ApparentPowerFundamental3SecAggregation.IsGroupFull || (_DoFlush && !_ApparentPowerFundamental3SecAggregation.IsEmpty))
            {
                if (_ApparentPowerFundamental3SecAggregation.Flagd == CodesFlaged.MissingCycles)
                {
                    _SummaryDataApparentPowerFundamental3SecAggregation.Status = SummaryStatus.PartialData;
                }

                _ApparentPowerFundamental3SecAggregation.Aggregate();
                double Value = _ApparentPowerFundamental3SecAggregation.AggregationValue;
                long StartTime = _ApparentPowerFundamental3SecAggregation.StartTime;
                long EndTime = _ApparentPowerFundamental3SecAggregation.EndTime;
                long TimeDifference = EndTime - StartTime;
                double DurationInSeconds = System.TimeSpan.FromTicks(TimeDifference).TotalSeconds;

                if (_ApparentPowerFundamental3SecAggregation10MinStart != null)
                {
                    _ApparentPowerFundamental3SecAggregation = (AggregationData)_ApparentPowerFundamental3SecAggregation10MinStart.Clone();
                    _ApparentPowerFundamental3SecAggregation10MinStart = null;
                }
                else
                {
                    _ApparentPowerFundamental3SecAggregation.Clear();
                }

                _SummaryDataApparentPowerFundamental3SecAggregation.SummUp(Value, DurationInSeconds);
                _SummaryDataApparentPowerFundamental3SecAggregation.AddStartAndEndTimeStamp(StartTime, EndTime);
            }
        }

        /// <summary>
        /// Creates the fundamental apparent 10-minute accumulator once. Only this object's flag is
        /// raised.
        /// </summary>
        public void InitializeSummaryApparentPowerFundamental10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (!_IsApparentPowerFundamental10MinAggregationNeeded)
            {
                _ApparentPowerFundamental10MinAggregation = new ArithmeticTenMinutesAggregation();
                _SummaryDataApparentPowerFundamental10MinAggregation = new SummaryDataAggregation(AvgType);

                _IsApparentPowerFundamental10MinAggregationNeeded = true;

                delegate_SummUpAggregationParameters SummUpDelegate =
                   new delegate_SummUpAggregationParameters(SummUpApparentPowerFundamental10MinAggregation);
                _AggregationDelegetas.Add(SummUpDelegate);

                // Request from signal data which are necessary
                _IsApparentPowerFundamentalNeeded = true;
            }

            _SummaryDataApparentPowerFundamental10MinAggregation.Clear();
            _SummaryDataApparentPowerFundamental10MinAggregation.AddAttribute(Attribute);
        }

        /// <summary>
        /// Accepts one fundamental apparent 10-minute interval while its summary is empty.
        /// </summary>
        public void SummUpApparentPowerFundamental10MinAggregation()
        {
            if (_ApparentPowerFundamental10MinAggregation.IsGroupFull || (_DoFlush && !_ApparentPowerFundamental10MinAggregation.IsEmpty))
            {
                if (_SummaryDataApparentPowerFundamental10MinAggregation.IsEmpty)
                {
                    if (_ApparentPowerFundamental10MinAggregation.Flagd == CodesFlaged.MissingCycles)
                    {
                        _SummaryDataApparentPowerFundamental10MinAggregation.Status = SummaryStatus.PartialData;
                    }

                    _ApparentPowerFundamental10MinAggregation.Aggregate();
                    double Value = _ApparentPowerFundamental10MinAggregation.AggregationValue;
                    long StartTime = _ApparentPowerFundamental10MinAggregation.StartTime;
                    long EndTime = _ApparentPowerFundamental10MinAggregation.EndTime;
                    long TimeDifference = EndTime - StartTime;
                    double DurationInSeconds = System.TimeSpan.FromTicks(TimeDifference).TotalSeconds;
                    _ApparentPowerFundamental10MinAggregation.Clear();

                    _SummaryDataApparentPowerFundamental10MinAggregation.SummUp(Value, DurationInSeconds);
                    _SummaryDataApparentPowerFundamental10MinAggregation.AddStartAndEndTimeStamp(StartTime, EndTime);
                }
            }
        }

        /// <summary>
        /// The fundamental power-factor aggregation needs all three fundamental powers from every
        /// phase.
        /// </summary>
        public void InitializeSummaryPowerFactorFundamental3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (!_IsPowerFactorFundamental3SecAggregationNeeded)
            {
                _SummaryDataPowerFactorFundamental3SecAggregation = new SummaryDataAggregation(AvgType);
                _PowerFactorFundamental3SecAggregation = new ArithmeticThreeSecondsAggregation();
                _PowerFactorFundamental3SecAggregation10MinStart = null;
                _IsPowerFactorFundamental3SecAggregationNeeded = true;

                delegate_SummUpAggregationParameters SummUpDelegate =
                    new delegate_SummUpAggregationParameters(SummUpPowerFactorFundamental3SecAggregation);
                _AggregationDelegetas.Add(SummUpDelegate);

                // Request from signal data which are necessary
                _IsPowerFactorFundamentalNeeded = true;
                _P1.IsActivePowerFundamentalNeeded = true;
                _P2.IsActivePowerFundamentalNeeded = true;
                _P3.IsActivePowerFundamentalNeeded = true;
                _P1.IsReactivePowerFundamentalNeeded = true;
                _P2.IsReactivePowerFundamentalNeeded = true;
                _P3.IsReactivePowerFundamentalNeeded = true;
                _P1.IsApparentPowerFundamentalNeeded = true;
                _P2.IsApparentPowerFundamentalNeeded = true;
                _P3.IsApparentPowerFundamentalNeeded = true;
            }

            _SummaryDataPowerFactorFundamental3SecAggregation.Clear();
            _SummaryDataPowerFactorFundamental3SecAggregation.AddAttribute(Attribute);
        }

        /// <summary>
        /// Closes the fundamental power-factor interval. Its value is aggregated from per-group
        /// factors, which can include NaN.
        /// </summary>
        public void SummUpPowerFactorFundamental3SecAggregation()
        {
            if (_PowerFactorFundamental3SecAggregation.IsGroupFull || (_DoFlush && !_PowerFactorFundamental3SecAggregation.IsEmpty))
            {
                if (_PowerFactorFundamental3SecAggregation.Flagd == CodesFlaged.MissingCycles)
                {
                    _SummaryDataPowerFactorFundamental3SecAggregation.Status = SummaryStatus.PartialData;
                }

                _PowerFactorFundamental3SecAggregation.Aggregate();
                double Value = _PowerFactorFundamental3SecAggregation.AggregationValue;
                long StartTime = _PowerFactorFundamental3SecAggregation.StartTime;
                long EndTime = _PowerFactorFundamental3SecAggregation.EndTime;
                long TimeDifference = EndTime - StartTime;
                double DurationInSeconds = System.TimeSpan.FromTicks(TimeDifference).TotalSeconds;

                if (_PowerFactorFundamental3SecAggregation10MinStart != null)
                {
                    _PowerFactorFundamental3SecAggregation = (AggregationData)_PowerFactorFundamental3SecAggregation10MinStart.Clone();
                    _PowerFactorFundamental3SecAggregation10MinStart = null;
                }
                else
                {
                    _PowerFactorFundamental3SecAggregation.Clear();
                }

                _SummaryDataPowerFactorFundamental3SecAggregation.SummUp(Value, DurationInSeconds);
                _SummaryDataPowerFactorFundamental3SecAggregation.AddStartAndEndTimeStamp(StartTime, EndTime);
            }
        }

        /// <summary>
        /// Creates the fundamental power-factor 10-minute accumulator once. Only the fundamental
        /// power-factor flag is raised, and promotion supplies the three fundamental totals.
        /// </summary>
        public void InitializeSummaryPowerFactorFundamental10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (!_IsPowerFactorFundamental10MinAggregationNeeded)
            {
                _PowerFactorFundamental10MinAggregation = new ArithmeticTenMinutesAggregation();
                _SummaryDataPowerFactorFundamental10MinAggregation = new SummaryDataAggregation(AvgType);

                _IsPowerFactorFundamental10MinAggregationNeeded = true;

                delegate_SummUpAggregationParameters SummUpDelegate =
                    new delegate_SummUpAggregationParameters(SummUpPowerFactorFundamental10MinAggregation);
                _AggregationDelegetas.Add(SummUpDelegate);

                // Request from signal data which are necessary
                _IsPowerFactorFundamentalNeeded = true;
            }

            _SummaryDataPowerFactorFundamental10MinAggregation.Clear();
            _SummaryDataPowerFactorFundamental10MinAggregation.AddAttribute(Attribute);
        }

        /// <summary>
        /// Only the first 10-minute interval is taken, while the summary is empty.
        /// </summary>
        public void SummUpPowerFactorFundamental10MinAggregation()
        {
            if (_PowerFactorFundamental10MinAggregation.IsGroupFull || (_DoFlush && !_PowerFactorFundamental10MinAggregation.IsEmpty))
            {
                if (_SummaryDataPowerFactorFundamental10MinAggregation.IsEmpty)
                {
                    if (_PowerFactorFundamental10MinAggregation.Flagd == CodesFlaged.MissingCycles)
                    {
                        _SummaryDataPowerFactorFundamental10MinAggregation.Status = SummaryStatus.PartialData;
                    }

                    _PowerFactorFundamental10MinAggregation.Aggregate();
                    double Value = _PowerFactorFundamental10MinAggregation.AggregationValue;
                    long StartTime = _PowerFactorFundamental10MinAggregation.StartTime;
                    long EndTime = _PowerFactorFundamental10MinAggregation.EndTime;
                    long TimeDifference = EndTime - StartTime;
                    double DurationInSeconds = System.TimeSpan.FromTicks(TimeDifference).TotalSeconds;
                    _PowerFactorFundamental10MinAggregation.Clear();

                    _SummaryDataPowerFactorFundamental10MinAggregation.SummUp(Value, DurationInSeconds);
                    _SummaryDataPowerFactorFundamental10MinAggregation.AddStartAndEndTimeStamp(StartTime, EndTime);
                }
            }
        }
        #endregion

        #region Harmonics Aggregation

        /// <summary>
        /// Created once. Later calls only clear the summary and add the attribute.
        /// </summary>
        public void InitializeSummaryHarmonicsActivePower3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (!_IsHarmonicsActivePower3SecAggregationNeeded)
            {
                _SummaryDataHarmonicsActivePower3SecAggregation = new SummaryDataAggregation(AvgType);
                _HarmonicsActivePower3SecAggregation = new ArithmeticThreeSecondsAggregation();
                _HarmonicsActivePower3SecAggregation10MinStart = null;
                _IsHarmonicsActivePower3SecAggregationNeeded = true;

                delegate_SummUpAggregationParameters SummUpDelegate =
                    new delegate_SummUpAggregationParameters(SummUpHarmonicsActivePower3SecAggregation);
                _AggregationDelegetas.Add(SummUpDelegate);

                // Request from signal data which are necessary
                _IsHarmonicsActivePowerNeeded = true;
                _P1.IsHarmonicsActivePowerNeeded = true;
                _P2.IsHarmonicsActivePowerNeeded = true;
                _P3.IsHarmonicsActivePowerNeeded = true;
            }

            _SummaryDataHarmonicsActivePower3SecAggregation.Clear();
            _SummaryDataHarmonicsActivePower3SecAggregation.AddAttribute(Attribute);
        }

        /// <summary>
        /// Same closing and boundary takeover as the base 3-second intervals.
        /// </summary>
        public void SummUpHarmonicsActivePower3SecAggregation()
        {
            if (_HarmonicsActivePower3SecAggregation.IsGroupFull || (_DoFlush && !_HarmonicsActivePower3SecAggregation.IsEmpty))
            {
                if (_HarmonicsActivePower3SecAggregation.Flagd == CodesFlaged.MissingCycles)
                {
                    _SummaryDataHarmonicsActivePower3SecAggregation.Status = SummaryStatus.PartialData;
                }

                _HarmonicsActivePower3SecAggregation.Aggregate();
                double Value = _HarmonicsActivePower3SecAggregation.AggregationValue;
                long StartTime = _HarmonicsActivePower3SecAggregation.StartTime;
                long EndTime = _HarmonicsActivePower3SecAggregation.EndTime;
                long TimeDifference = EndTime - StartTime;
                double DurationInSeconds = System.TimeSpan.FromTicks(TimeDifference).TotalSeconds;

                if (_HarmonicsActivePower3SecAggregation10MinStart != null)
                {
                    _HarmonicsActivePower3SecAggregation = (AggregationData)_HarmonicsActivePower3SecAggregation10MinStart.Clone();
                    _HarmonicsActivePower3SecAggregation10MinStart = null;
                }
                else
                {
                    _HarmonicsActivePower3SecAggregation.Clear();
                }

                _SummaryDataHarmonicsActivePower3SecAggregation.SummUp(Value, DurationInSeconds);
                _SummaryDataHarmonicsActivePower3SecAggregation.AddStartAndEndTimeStamp(StartTime, EndTime);
            }
        }

        /// <summary>
        /// Creates the harmonic active 10-minute accumulator once. Only this object's harmonic
        /// active flag is raised.
        /// </summary>
        public void InitializeSummaryHarmonicsActivePower10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (!_IsHarmonicsActivePower10MinAggregationNeeded)
            {
                _HarmonicsActivePower10MinAggregation = new ArithmeticTenMinutesAggregation();
                _SummaryDataHarmonicsActivePower10MinAggregation = new SummaryDataAggregation(AvgType);

                _IsHarmonicsActivePower10MinAggregationNeeded = true;

                delegate_SummUpAggregationParameters SummUpDelegate =
                    new delegate_SummUpAggregationParameters(SummUpHarmonicsActivePower10MinAggregation);
                _AggregationDelegetas.Add(SummUpDelegate);

                // Request from signal data which are necessary
                _IsHarmonicsActivePowerNeeded = true;
            }

            _SummaryDataHarmonicsActivePower10MinAggregation.Clear();
            _SummaryDataHarmonicsActivePower10MinAggregation.AddAttribute(Attribute);
        }

        /// <summary>
        /// Only the first 10-minute interval is taken, while the summary is empty.
        /// </summary>
        public void SummUpHarmonicsActivePower10MinAggregation()
        {
            if (_HarmonicsActivePower10MinAggregation.IsGroupFull || (_DoFlush && !_HarmonicsActivePower10MinAggregation.IsEmpty))
            {
                if (_SummaryDataHarmonicsActivePower10MinAggregation.IsEmpty)
                {
                    if (_HarmonicsActivePower10MinAggregation.Flagd == CodesFlaged.MissingCycles)
                    {
                        _SummaryDataHarmonicsActivePower10MinAggregation.Status = SummaryStatus.PartialData;
                    }

                    _HarmonicsActivePower10MinAggregation.Aggregate();
                    double Value = _HarmonicsActivePower10MinAggregation.AggregationValue;
                    long StartTime = _HarmonicsActivePower10MinAggregation.StartTime;
                    long EndTime = _HarmonicsActivePower10MinAggregation.EndTime;
                    long TimeDifference = EndTime - StartTime;
                    double DurationInSeconds = System.TimeSpan.FromTicks(TimeDifference).TotalSeconds;
                    _HarmonicsActivePower10MinAggregation.Clear();

                    _SummaryDataHarmonicsActivePower10MinAggregation.SummUp(Value, DurationInSeconds);
                    _SummaryDataHarmonicsActivePower10MinAggregation.AddStartAndEndTimeStamp(StartTime, EndTime);
                }
            }
        }

        /// <summary>
        /// Creates the harmonic reactive 3-second accumulator and summary once, and raises this
        /// object's flag and the phases' harmonic reactive flags.
        /// </summary>
        public void InitializeSummaryHarmonicsReactivePower3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (!_IsHarmonicsReactivePower3SecAggregationNeeded)
            {
                _SummaryDataHarmonicsReactivePower3SecAggregation = new SummaryDataAggregation(AvgType);
                _HarmonicsReactivePower3SecAggregation = new ArithmeticThreeSecondsAggregation();
                _HarmonicsReactivePower3SecAggregation10MinStart = null;
                _IsHarmonicsReactivePower3SecAggregationNeeded = true;

                delegate_SummUpAggregationParameters SummUpDelegate =
                    new delegate_SummUpAggregationParameters(SummUpHarmonicsReactivePower3SecAggregation);
                _AggregationDelegetas.Add(SummUpDelegate);

                // Request from signal data which are necessary
                _IsHarmonicsReactivePowerNeeded = true;
                _P1.IsHarmonicsReactivePowerNeeded = true;
                _P2.IsHarmonicsReactivePowerNeeded = true;
                _P3.IsHarmonicsReactivePowerNeeded = true;
            }

            _SummaryDataHarmonicsReactivePower3SecAggregation.Clear();
            _SummaryDataHarmonicsReactivePower3SecAggregation.AddAttribute(Attribute);
        }

        /// <summary>
        /// Closes the harmonic reactive interval with the full-or-flush test and boundary takeover
        /// used throughout.
        /// </summary>
        public void SummUpHarmonicsReactivePower3SecAggregation()
        {
            if (_HarmonicsReactivePower3SecAggregation.IsGroupFull || (_DoFlush && !_HarmonicsReactivePower3SecAggregation.IsEmpty))
            {
                if (_HarmonicsReactivePower3SecAggregation.Flagd == CodesFlaged.MissingCycles)
                {
                    _SummaryDataHarmonicsReactivePower3SecAggregation.Status = SummaryStatus.PartialData;
                }

                _HarmonicsReactivePower3SecAggregation.Aggregate();
                double Value = _HarmonicsReactivePower3SecAggregation.AggregationValue;
                long StartTime = _HarmonicsReactivePower3SecAggregation.StartTime;
                long EndTime = _HarmonicsReactivePower3SecAggregation.EndTime;
                long TimeDifference = EndTime - StartTime;
                double DurationInSeconds = System.TimeSpan.FromTicks(TimeDifference).TotalSeconds;

                if (_HarmonicsReactivePower3SecAggregation10MinStart != null)
                {
                    _HarmonicsReactivePower3SecAggregation = (AggregationData)_HarmonicsReactivePower3SecAggregation10MinStart.Clone();
                    _HarmonicsReactivePower3SecAggregation10MinStart = null;
                }
                else
                {
                    _HarmonicsReactivePower3SecAggregation.Clear();
                }

                _SummaryDataHarmonicsReactivePower3SecAggregation.SummUp(Value, DurationInSeconds);
                _SummaryDataHarmonicsReactivePower3SecAggregation.AddStartAndEndTimeStamp(StartTime, EndTime);
            }
        }

        /// <summary>
        /// Creates the harmonic reactive 10-minute accumulator once. Only this object's flag is
        /// raised.
        /// </summary>
        public void InitializeSummaryHarmonicsReactivePower10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (!_IsHarmonicsReactivePower10MinAggregationNeeded)
            {
                _HarmonicsReactivePower10MinAggregation = new ArithmeticTenMinutesAggregation();
                _SummaryDataHarmonicsReactivePower10MinAggregation = new SummaryDataAggregation(AvgType);

                _IsHarmonicsReactivePower10MinAggregationNeeded = true;

                delegate_SummUpAggregationParameters SummUpDelegate =
                  new delegate_SummUpAggregationParameters(SummUpHarmonicsReactivePower10MinAggregation);
                _AggregationDelegetas.Add(SummUpDelegate);

                // Request from signal data which are necessary
                _IsHarmonicsReactivePowerNeeded = true;
            }

            _SummaryDataHarmonicsReactivePower10MinAggregation.Clear();
            _SummaryDataHarmonicsReactivePower10MinAggregation.AddAttribute(Attribute);
        }

        /// <summary>
        /// Accepts one harmonic reactive 10-minute interval per Clear of its summary.
        /// </summary>
        public void SummUpHarmonicsReactivePower10MinAggregation()
        {
            if (_HarmonicsReactivePower10MinAggregation.IsGroupFull || (_DoFlush && !_HarmonicsReactivePower10MinAggregation.IsEmpty))
            {
                if (_SummaryDataHarmonicsReactivePower10MinAggregation.IsEmpty)
                {
                    if (_HarmonicsReactivePower10MinAggregation.Flagd == CodesFlaged.MissingCycles)
                    {
                        _SummaryDataHarmonicsReactivePower10MinAggregation.Status = SummaryStatus.PartialData;
                    }

                    _HarmonicsReactivePower10MinAggregation.Aggregate();
                    double Value = _HarmonicsReactivePower10MinAggregation.AggregationValue;
                    long StartTime = _HarmonicsReactivePower10MinAggregation.StartTime;
                    long EndTime = _HarmonicsReactivePower10MinAggregation.EndTime;
                    long TimeDifference = EndTime - StartTime;
                    double DurationInSeconds = System.TimeSpan.FromTicks(TimeDifference).TotalSeconds;
                    _HarmonicsReactivePower10MinAggregation.Clear();

                    _SummaryDataHarmonicsReactivePower10MinAggregation.SummUp(Value, DurationInSeconds);
                    _SummaryDataHarmonicsReactivePower10MinAggregation.AddStartAndEndTimeStamp(StartTime, EndTime);
                }
            }
        }

        /// <summary>
        /// Creates the harmonic apparent 3-second accumulator and summary once, and asks the phases
        /// for harmonic apparent power.
        /// </summary>
        public void InitializeSummaryHarmonicsApparentPower3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (!_IsHarmonicsApparentPower3SecAggregationNeeded)
            {
                _SummaryDataHarmonicsApparentPower3SecAggregation = new SummaryDataAggregation(AvgType);
                _HarmonicsApparentPower3SecAggregation = new ArithmeticThreeSecondsAggregation();
                _HarmonicsApparentPower3SecAggregation10MinStart = null;
                _IsHarmonicsApparentPower3SecAggregationNeeded = true;

                delegate_SummUpAggregationParameters SummUpDelegate =
                    new delegate_SummUpAggregationParameters(SummUpHarmonicsApparentPower3SecAggregation);
                _AggregationDelegetas.Add(SummUpDelegate);

                // Request from signal data which are necessary
                _IsHarmonicsApparentPowerNeeded = true;
                _P1.IsHarmonicsApparentPowerNeeded = true;
                _P2.IsHarmonicsApparentPowerNeeded = true;
                _P3.IsHarmonicsApparentPowerNeeded = true;
            }

            _SummaryDataHarmonicsApparentPower3SecAggregation.Clear();
            _SummaryDataHarmonicsApparentPower3SecAggregation.AddAttribute(Attribute);
        }

        /// <summary>
        /// Closes the harmonic apparent interval when it is full or flushed, and hands over any
        /// pending boundary interval.
        /// </summary>
        public void SummUpHarmonicsApparentPower3SecAggregation()
        {
            if (_HarmonicsApparentPower3SecAggregation.IsGroupFull || (_DoFlush && !_HarmonicsApparentPower3SecAggregation.IsEmpty))
            {
                if (_HarmonicsApparentPower3SecAggregation.Flagd == CodesFlaged.MissingCycles)
                {
                    _SummaryDataHarmonicsApparentPower3SecAggregation.Status = SummaryStatus.PartialData;
                }

                _HarmonicsApparentPower3SecAggregation.Aggregate();
                double Value = _HarmonicsApparentPower3SecAggregation.AggregationValue;
                long StartTime = _HarmonicsApparentPower3SecAggregation.StartTime;
                long EndTime = _HarmonicsApparentPower3SecAggregation.EndTime;
                long TimeDifference = EndTime - StartTime;
                double DurationInSeconds = System.TimeSpan.FromTicks(TimeDifference).TotalSeconds;

                if (_HarmonicsApparentPower3SecAggregation10MinStart != null)
                {
                    _HarmonicsApparentPower3SecAggregation = (AggregationData)_HarmonicsApparentPower3SecAggregation10MinStart.Clone();
                    _HarmonicsApparentPower3SecAggregation10MinStart = null;
                }
                else
                {
                    _HarmonicsApparentPower3SecAggregation.Clear();
                }

                _SummaryDataHarmonicsApparentPower3SecAggregation.SummUp(Value, DurationInSeconds);
                _SummaryDataHarmonicsApparentPower3SecAggregation.AddStartAndEndTimeStamp(StartTime, EndTime);
            }
        }

        /// <summary>
        /// Creates the harmonic apparent 10-minute accumulator once. Only this object's flag is
        /// raised.
        /// </summary>
        public void InitializeSummaryHarmonicsApparentPower10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (!_IsHarmonicsApparentPower10MinAggregationNeeded)
            {
                _HarmonicsApparentPower10MinAggregation = new ArithmeticTenMinutesAggregation();
                _SummaryDataHarmonicsApparentPower10MinAggregation = new SummaryDataAggregation(AvgType);

                _IsHarmonicsApparentPower10MinAggregationNeeded = true;

                delegate_SummUpAggregationParameters SummUpDelegate =
                   new delegate_SummUpAggregationParameters(SummUpHarmonicsApparentPower10MinAggregation);
                _AggregationDelegetas.Add(SummUpDelegate);

                // Request from signal data which are necessary
                _IsHarmonicsApparentPowerNeeded = true;
            }

            _SummaryDataHarmonicsApparentPower10MinAggregation.Clear();
            _SummaryDataHarmonicsApparentPower10MinAggregation.AddAttribute(Attribute);
        }

        /// <summary>
        /// Accepts one harmonic apparent 10-minute interval while its summary is empty.
        /// </summary>
        public void SummUpHarmonicsApparentPower10MinAggregation()
        {
            if (_HarmonicsApparentPower10MinAggregation.IsGroupFull || (_DoFlush && !_HarmonicsApparentPower10MinAggregation.IsEmpty))
            {
                if (_SummaryDataHarmonicsApparentPower10MinAggregation.IsEmpty)
                {
                    if (_HarmonicsApparentPower10MinAggregation.Flagd == CodesFlaged.MissingCycles)
                    {
                        _SummaryDataHarmonicsApparentPower10MinAggregation.Status = SummaryStatus.PartialData;
                    }

                    _HarmonicsApparentPower10MinAggregation.Aggregate();
                    double Value = _HarmonicsApparentPower10MinAggregation.AggregationValue;
                    long StartTime = _HarmonicsApparentPower10MinAggregation.StartTime;
                    long EndTime = _HarmonicsApparentPower10MinAggregation.EndTime;
                    long TimeDifference = EndTime - StartTime;
                    double DurationInSeconds = System.TimeSpan.FromTicks(TimeDifference).TotalSeconds;
                    _HarmonicsApparentPower10MinAggregation.Clear();

                    _SummaryDataHarmonicsApparentPower10MinAggregation.SummUp(Value, DurationInSeconds);
                    _SummaryDataHarmonicsApparentPower10MinAggregation.AddStartAndEndTimeStamp(StartTime, EndTime);
                }
            }
        }

        /// <summary>
        /// The harmonic power-factor aggregation needs all three harmonic powers from every phase.
        /// </summary>
        public void InitializeSummaryHarmonicsPowerFactor3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (!_IsHarmonicsPowerFactor3SecAggregationNeeded)
            {
                _SummaryDataHarmonicsPowerFactor3SecAggregation = new SummaryDataAggregation(AvgType);
                _HarmonicsPowerFactor3SecAggregation = new ArithmeticThreeSecondsAggregation();
                _HarmonicsPowerFactor3SecAggregation10MinStart = null;
                _IsHarmonicsPowerFactor3SecAggregationNeeded = true;

                delegate_SummUpAggregationParameters SummUpDelegate =
                    new delegate_SummUpAggregationParameters(SummUpHarmonicsPowerFactor3SecAggregation);
                _AggregationDelegetas.Add(SummUpDelegate);

                // Request from signal data which are necessary
                _IsHarmonicsPowerFactorNeeded = true;
                _P1.IsHarmonicsActivePowerNeeded = true;
                _P2.IsHarmonicsActivePowerNeeded = true;
                _P3.IsHarmonicsActivePowerNeeded = true;
                _P1.IsHarmonicsReactivePowerNeeded = true;
                _P2.IsHarmonicsReactivePowerNeeded = true;
                _P3.IsHarmonicsReactivePowerNeeded = true;
                _P1.IsHarmonicsApparentPowerNeeded = true;
                _P2.IsHarmonicsApparentPowerNeeded = true;
                _P3.IsHarmonicsApparentPowerNeeded = true;
            }

            _SummaryDataHarmonicsPowerFactor3SecAggregation.Clear();
            _SummaryDataHarmonicsPowerFactor3SecAggregation.AddAttribute(Attribute);
        }

        /// <summary>
        /// Closes the harmonic power-factor interval. Its value comes from per-group factors, which
        /// can include NaN.
        /// </summary>
        public void SummUpHarmonicsPowerFactor3SecAggregation()
        {
            if (_HarmonicsPowerFactor3SecAggregation.IsGroupFull || (_DoFlush && !_HarmonicsPowerFactor3SecAggregation.IsEmpty))
            {
                if (_HarmonicsPowerFactor3SecAggregation.Flagd == CodesFlaged.MissingCycles)
                {
                    _SummaryDataHarmonicsPowerFactor3SecAggregation.Status = SummaryStatus.PartialData;
                }

                _HarmonicsPowerFactor3SecAggregation.Aggregate();
                double Value = _HarmonicsPowerFactor3SecAggregation.AggregationValue;
                long StartTime = _HarmonicsPowerFactor3SecAggregation.StartTime;
                long EndTime = _HarmonicsPowerFactor3SecAggregation.EndTime;
                long TimeDifference = EndTime - StartTime;
                double DurationInSeconds = System.TimeSpan.FromTicks(TimeDifference).TotalSeconds;

                if (_HarmonicsPowerFactor3SecAggregation10MinStart != null)
                {
                    _HarmonicsPowerFactor3SecAggregation = (AggregationData)_HarmonicsPowerFactor3SecAggregation10MinStart.Clone();
                    _HarmonicsPowerFactor3SecAggregation10MinStart = null;
                }
                else
                {
                    _HarmonicsPowerFactor3SecAggregation.Clear();
                }

                _SummaryDataHarmonicsPowerFactor3SecAggregation.SummUp(Value, DurationInSeconds);
                _SummaryDataHarmonicsPowerFactor3SecAggregation.AddStartAndEndTimeStamp(StartTime, EndTime);
            }
        }

        /// <summary>
        /// Creates the harmonic power-factor 10-minute accumulator once. Only the harmonic
        /// power-factor flag is raised, and promotion supplies the three harmonic totals.
        /// </summary>
        public void InitializeSummaryHarmonicsPowerFactor10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (!_IsHarmonicsPowerFactor10MinAggregationNeeded)
            {
                _HarmonicsPowerFactor10MinAggregation = new ArithmeticTenMinutesAggregation();
                _SummaryDataHarmonicsPowerFactor10MinAggregation = new SummaryDataAggregation(AvgType);

                _IsHarmonicsPowerFactor10MinAggregationNeeded = true;

                delegate_SummUpAggregationParameters SummUpDelegate =
                    new delegate_SummUpAggregationParameters(SummUpHarmonicsPowerFactor10MinAggregation);
                _AggregationDelegetas.Add(SummUpDelegate);

                // Request from signal data which are necessary
                _IsHarmonicsPowerFactorNeeded = true;
            }

            _SummaryDataHarmonicsPowerFactor10MinAggregation.Clear();
            _SummaryDataHarmonicsPowerFactor10MinAggregation.AddAttribute(Attribute);
        }

        /// <summary>
        /// Only the first 10-minute interval is taken, while the summary is empty.
        /// </summary>
        public void SummUpHarmonicsPowerFactor10MinAggregation()
        {
            if (_HarmonicsPowerFactor10MinAggregation.IsGroupFull || (_DoFlush && !_HarmonicsPowerFactor10MinAggregation.IsEmpty))
            {
                if (_SummaryDataHarmonicsPowerFactor10MinAggregation.IsEmpty)
                {
                    if (_HarmonicsPowerFactor10MinAggregation.Flagd == CodesFlaged.MissingCycles)
                    {
                        _SummaryDataHarmonicsPowerFactor10MinAggregation.Status = SummaryStatus.PartialData;
                    }

                    _HarmonicsPowerFactor10MinAggregation.Aggregate();
                    double Value = _HarmonicsPowerFactor10MinAggregation.AggregationValue;
                    long StartTime = _HarmonicsPowerFactor10MinAggregation.StartTime;
                    long EndTime = _HarmonicsPowerFactor10MinAggregation.EndTime;
                    long TimeDifference = EndTime - StartTime;
                    double DurationInSeconds = System.TimeSpan.FromTicks(TimeDifference).TotalSeconds;
                    _HarmonicsPowerFactor10MinAggregation.Clear();

                    _SummaryDataHarmonicsPowerFactor10MinAggregation.SummUp(Value, DurationInSeconds);
                    _SummaryDataHarmonicsPowerFactor10MinAggregation.AddStartAndEndTimeStamp(StartTime, EndTime);
                }
            }
        }
        #endregion

        #region Summary Properties
        /// <summary>
        /// Each summary stays null until its Initialize method has been called.
        /// </summary>
        public SummaryDataClassA SummaryActivePower
        {
            get { return _SummaryDataActivePower; }
        }

        public SummaryDataClassA SummaryReactivePower
        {
            get { return _SummaryDataReActivePower; }
        }

        public SummaryDataClassA SummaryApparentPower
        {
            get { return _SummaryDataApparentPower; }
        }

        public SummaryDataClassA SummaryPowerFactor
        {
            get { return _SummaryDataPowerFactor; }
        }

        public SummaryDataClassA SummaryActivePowerFundamental
        {
            get { return _SummaryDataActivePowerFundamental; }
        }

        public SummaryDataClassA SummaryReactivePowerFundamental
        {
            get { return _SummaryDataReActivePowerFundamental; }
        }

        public SummaryDataClassA SummaryApparentPowerFundamental
        {
            get { return _SummaryDataApparentPowerFundamental; }
        }

        public SummaryDataClassA SummaryPowerFactorFundamental
        {
            get { return _SummaryDataPowerFactorFundamental; }
        }

        public SummaryDataClassA SummaryHarmonicsActivePower
        {
            get { return _SummaryDataHarmonicsActivePower; }
        }

        public SummaryDataClassA SummaryHarmonicsReactivePower
        {
            get { return _SummaryDataHarmonicsReActivePower; }
        }

        public SummaryDataClassA SummaryHarmonicsApparentPower
        {
            get { return _SummaryDataHarmonicsApparentPower; }
        }

        public SummaryDataClassA SummaryHarmonicsPowerFactor
        {
            get { return _SummaryDataHarmonicsPowerFactor; }
        }

        /// <summary>
        /// Written for the build: the three-phase totals hold no inter-harmonic angle, so no
        /// number is ever initialized here and the collection stays null.
        /// </summary>
        public SummaryDataClassA SummaryDataInterHarmonicAngle(int InterHarmonicNumber)
        {
            // Throws ArgumentException for every number passed, so callers must not ask this
            // object for inter-harmonic angles.
            throw new System.ArgumentException("The inter harmonic " + InterHarmonicNumber + " was not initialized");
        }

        public SummaryDataHarmonicClassA SummaryDataInterHarmonicAngleAll
        {
            // Returns null rather than an empty collection, so callers have to test for null.
            get { return null; }
        }

        /// <summary>
        /// Each aggregation summary stays null until its Initialize method has been called.
        /// </summary>
        public SummaryDataAggregation SummaryActivePower3SecAggregation
        {
            get { return _SummaryDataActivePower3SecAggregation; }
        }

        public SummaryDataAggregation SummaryActivePower10MinAggregation
        {
            get { return _SummaryDataActivePower10MinAggregation; }
        }

        public SummaryDataAggregation SummaryReactivePower3SecAggregation
        {
            get { return _SummaryDataReactivePower3SecAggregation; }
        }

        public SummaryDataAggregation SummaryReactivePower10MinAggregation
        {
            get { return _SummaryDataReactivePower10MinAggregation; }
        }

        public SummaryDataAggregation SummaryApparentPower3SecAggregation
        {
            get { return _SummaryDataApparentPower3SecAggregation; }
        }

        public SummaryDataAggregation SummaryApparentPower10MinAggregation
        {
            get { return _SummaryDataApparentPower10MinAggregation; }
        }

        public SummaryDataAggregation SummaryPowerFactor3SecAggregation
        {
            get { return _SummaryDataPowerFactor3SecAggregation; }
        }

        public SummaryDataAggregation SummaryPowerFactor10MinAggregation
        {
            get { return _SummaryDataPowerFactor10MinAggregation; }
        }

        public SummaryDataAggregation SummaryActivePowerFundamental3SecAggregation
        {
            get { return _SummaryDataActivePowerFundamental3SecAggregation; }
        }

        public SummaryDataAggregation SummaryActivePowerFundamental10MinAggregation
        {
            get { return _SummaryDataActivePowerFundamental10MinAggregation; }
        }

        public SummaryDataAggregation SummaryReactivePowerFundamental3SecAggregation
        {
            get { return _SummaryDataReactivePowerFundamental3SecAggregation; }
        }

        public SummaryDataAggregation SummaryReactivePowerFundamental10MinAggregation
        {
            get { return _SummaryDataReactivePowerFundamental10MinAggregation; }
        }

        public SummaryDataAggregation SummaryApparentPowerFundamental3SecAggregation
        {
            get { return _SummaryDataApparentPowerFundamental3SecAggregation; }
        }

        public SummaryDataAggregation SummaryApparentPowerFundamental10MinAggregation
        {
            get { return _SummaryDataApparentPowerFundamental10MinAggregation; }
        }

        public SummaryDataAggregation SummaryPowerFactorFundamental3SecAggregation
        {
            get { return _SummaryDataPowerFactorFundamental3SecAggregation; }
        }

        public SummaryDataAggregation SummaryPowerFactorFundamental10MinAggregation
        {
            get { return _SummaryDataPowerFactorFundamental10MinAggregation; }
        }

        public SummaryDataAggregation SummaryHarmonicsActivePower3SecAggregation
        {
            get { return _SummaryDataHarmonicsActivePower3SecAggregation; }
        }

        public SummaryDataAggregation SummaryHarmonicsActivePower10MinAggregation
        {
            get { return _SummaryDataHarmonicsActivePower10MinAggregation; }
        }

        public SummaryDataAggregation SummaryHarmonicsReactivePower3SecAggregation
        {
            get { return _SummaryDataHarmonicsReactivePower3SecAggregation; }
        }

        public SummaryDataAggregation SummaryHarmonicsReactivePower10MinAggregation
        {
            get { return _SummaryDataHarmonicsReactivePower10MinAggregation; }
        }

        public SummaryDataAggregation SummaryHarmonicsApparentPower3SecAggregation
        {
            get { return _SummaryDataHarmonicsApparentPower3SecAggregation; }
        }

        public SummaryDataAggregation SummaryHarmonicsApparentPower10MinAggregation
        {
            get { return _SummaryDataHarmonicsApparentPower10MinAggregation; }
        }

        public SummaryDataAggregation SummaryHarmonicsPowerFactor3SecAggregation
        {
            get { return _SummaryDataHarmonicsPowerFactor3SecAggregation; }
        }

        public SummaryDataAggregation SummaryHarmonicsPowerFactor10MinAggregation
        {
            get { return _SummaryDataHarmonicsPowerFactor10MinAggregation; }
        }
        #endregion

        #region Other

        /// <summary>
        /// The group duration always comes from phase 1, whichever constructor was used.
        /// </summary>
        public long CurrentGroupDuration
        {
            get
            {
                // Both branches return the same value, so the topology flag does not change the
                // result.
                if (_isNotRightTopology)
                {
                    return _P1.CurrentGroupDuration;
                }
                return _P1.CurrentGroupDuration;
            }
        }
        /// <summary>
        /// This is the duration that SummUp passes to the summaries as the weight of each cycle.
        /// </summary>
        public double CurrentGroupDurationInSeconds
        {
            get
            {
                // Both branches return phase 1's duration in seconds, so a single-phase object
                // weights its zero totals with phase 1's timing.
                if (_isNotRightTopology)
                {
                    return _P1.CurrentGroupDurationInSeconds;
                }
                return _P1.CurrentGroupDurationInSeconds;
            }
        }
        #endregion

        #region Initialize Delegates

        /// <summary>
        /// Called by both constructors. The sets must exist before any Initialize method registers
        /// a delegate.
        /// </summary>
        void InitializeDelegates()
        {
            // Both sets start empty, so SummUp and its variants do nothing until an Initialize
            // method registers a delegate.
            _BaseDelegetas = new HashSet<delegate_SummUpBaseParameters>();
            _AggregationDelegetas = new HashSet<delegate_SummUpAggregationParameters>();
        }
        #endregion
    }
}
