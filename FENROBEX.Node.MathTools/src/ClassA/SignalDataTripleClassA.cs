/*
 * Computes symmetrical components from the fundamental phasors of three phase signals: the
 * positive, negative and zero sequence magnitudes, plus unbalance and zero unbalance as
 * percentages of the positive sequence. It then optionally feeds these into per-quantity summaries
 * and into 3-second and 10-minute RMS aggregation groups. Each Initialize method creates its
 * summary, and for aggregations its running group. It also registers a callback in one of two hash
 * sets and sets the Needed flags that the calculation methods test. For each measured group, a
 * caller runs Calculate or CalculateInSuppressMode first, then SummUp, SummUpInSuppressMode or
 * SummUpFlush, which invoke the registered callbacks. Timestamps, the 10-minute start and the
 * nominal frequency come from L1, and a single-phase constructor reports zero sequence values
 * instead of transforming.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Node.Common.Data.Enums;

namespace FENROBEX.Node.MathTools.ClassA
{
    public class SignalDataTripleClassA : SignalDataBaseClassA
    {
        #region Members

        /// <summary>
        /// Private parameters
        /// </summary>
        private SignalDataBaseClassA _L1;
        private SignalDataBaseClassA _L2;
        private SignalDataBaseClassA _L3;
        /// <summary>
        /// True only when the single-phase constructor was used. Calculate, CalculateInSuppressMode
        /// and the two group duration properties test it to avoid reading _L2 and _L3.
        /// </summary>
        private bool _IsNotRightTopology;
        
        /// <summary>
        /// delegates declaration
        /// </summary>
        private HashSet<delegate_SummUpBaseParameters> _BaseDelegetas;
        /// <summary>
        /// Holds one callback per initialized aggregation. SummUp, SummUpInSuppressMode and
        /// SummUpFlush all walk this set, and each callback decides for itself whether its group is
        /// ready to be reported.
        /// </summary>
        private HashSet<delegate_SummUpAggregationParameters> _AggregationDelegetas;

        /// <summary>
        /// aggregation calculations members declaration
        /// </summary>
        private double _PosistiveSequenceValue;
        private double _NegativeSequenceValue;
        private double _ZeroSequenceValue;
        private double _UnbalanceValue;
        private double _ZeroUnbalanceValue;

        /// <summary>
        /// Each quantity has a running 3-second group, a 3-second group that is opened at a
        /// 10-minute boundary, and a 10-minute group. All of them stay null until the matching
        /// Initialize call, which is also the only place that sets the flag allowing the
        /// calculation methods to reach them.
        /// </summary>
        private AggregationData _PositiveSequence3SecAggregation;
        /// <summary>
        /// This boundary group is non-null only between the 10-minute start that opened it and the
        /// next report of the running group, when it is handed over and reset to null.
        /// </summary>
        private AggregationData _PositiveSequence3SecAggregation10MinStart;
        private AggregationData _PositiveSequence10MinAggregation;
        private AggregationData _NegativeSequence3SecAggregation;
        private AggregationData _NegativeSequence3SecAggregation10MinStart;
        private AggregationData _NegativeSequence10MinAggregation;
        private AggregationData _ZeroSequence3SecAggregation;
        private AggregationData _ZeroSequence3SecAggregation10MinStart;
        private AggregationData _ZeroSequence10MinAggregation;
        private AggregationData _Unbalance3SecAggregation;
        private AggregationData _Unbalance3SecAggregation10MinStart;
        private AggregationData _Unbalance10MinAggregation;
        private AggregationData _ZeroUnbalance3SecAggregation;
        private AggregationData _ZeroUnbalance3SecAggregation10MinStart;
        private AggregationData _ZeroUnbalance10MinAggregation;

        /// <summary>
        /// datagram summary summup members declaration
        /// </summary>
        private SummaryDataClassA _SummaryDataPosistiveSequence;
        private bool _IsPosistiveSequenceNeeded;
        private SummaryDataClassA _SummaryDataNegativeSequence;
        private bool _IsNegativeSequenceNeeded;
        private SummaryDataClassA _SummaryDataZeroSequence;
        private bool _IsZeroSequenceNeeded;
        private SummaryDataClassA _SummaryDataUnbalance;
        private bool _IsUnbalanceNeeded;
        private SummaryDataClassA _SummaryDataZeroUnbalance;
        private bool _IsZeroUnbalanceNeeded;

        /// <summary>
        /// For aggregations, a true flag means the group and summary exist and the callback is
        /// registered. No code in this class sets these flags back to false.
        /// </summary>
        private SummaryDataAggregation _SummaryDataPositiveSequence3SecAggregation;
        private bool _IsPositiveSequence3SecAggregationNeeded;
        private SummaryDataAggregation _SummaryDataPositiveSequence10MinAggregation;
        private bool _IsPositiveSequence10MinAggregationNeeded;
        private SummaryDataAggregation _SummaryDataNegativeSequence3SecAggregation;
        private bool _IsNegativeSequence3SecAggregationNeeded;
        private SummaryDataAggregation _SummaryDataNegativeSequence10MinAggregation;
        private bool _IsNegativeSequence10MinAggregationNeeded;
        private SummaryDataAggregation _SummaryDataZeroSequence3SecAggregation;
        private bool _IsZeroSequence3SecAggregationNeeded;
        private SummaryDataAggregation _SummaryDataZeroSequence10MinAggregation;
        private bool _IsZeroSequence10MinAggregationNeeded;
        private SummaryDataAggregation _SummaryDataUnbalance3SecAggregation;
        private bool _IsUnbalance3SecAggregationNeeded;
        private SummaryDataAggregation _SummaryDataUnbalance10MinAggregation;
        private bool _IsUnbalance10MinAggregationNeeded;
        private SummaryDataAggregation _SummaryDataZeroUnbalance3SecAggregation;
        private bool _IsZeroUnbalance3SecAggregationNeeded;
        private SummaryDataAggregation _SummaryDataZeroUnbalance10MinAggregation;
        private bool _IsZeroUnbalance10MinAggregationNeeded;
        
        /// <summary>
        /// protected parameters of the class
        /// </summary>
        protected readonly double A_REAL = -0.5;
        protected readonly double A_IMAGE = Math.Sqrt(3) / 2;
        protected readonly double A_POWER2_REAL = -0.5;
        protected readonly double A_POWER2_IMAGE = -(Math.Sqrt(3)) / 2;

        #endregion Members

        #region Contructors

        /// <summary>
        /// Phase L1 provides the nominal frequency, timestamps and 10-minute start for the whole
        /// triple, and all three phases are used for the sequence components.
        /// </summary>
        public SignalDataTripleClassA(SignalDataBaseClassA L1, SignalDataBaseClassA L2, 
                                SignalDataBaseClassA L3, FENROBEX.Server.Common.Data.Enums.NetworkTopology Topology,
                                BinaryBasedBasicCodesType Phase)
            :
            base(L1.FrequencyNominal, Topology, Phase)
        {
            // Only references to the phase objects are stored. CalculateUnbalance reads whatever
            // phasor each phase holds at the moment it runs, so each phase needs its result for
            // the current group before this object calculates.
            _L1 = L1;
            _L2 = L2;
            _L3 = L3;

            // The 10-minute start has not been seen yet, so suppress mode collects nothing until
            // it is.
            _IsNotRightTopology = false;
            _Found10MinDataForAggregation = false;

            // The delegate sets must exist before any Initialize call adds to them.
            InitializeDelegates();
        }

        /// <summary>
        /// This is the single-phase form. The topology flag routes Calculate and the duration check
        /// around L2 and L3, and every sequence value is reported as 0.
        /// </summary>
        public SignalDataTripleClassA(SignalDataBaseClassA L1,FENROBEX.Server.Common.Data.Enums.NetworkTopology Topology,
                                BinaryBasedBasicCodesType Phase)
            :
            base(L1.FrequencyNominal, Topology, Phase)
        {
            // The branches in Calculate, CalculateInSuppressMode and the group duration properties
            // that would read L2 or L3 are all guarded by the flag set on the next line.
            _L1 = L1;
            _IsNotRightTopology = true;

            InitializeDelegates();
        }

        #endregion Contructors

        #region Protected methods

        /// <summary>
        /// The two comparisons L1 = L2 and L2 = L3 together ensure that all three phases are equal.
        /// CalculateUnbalance reaches this getter only after its WYE topology test succeeds, so a
        /// mismatch throws during Calculate only for WYE networks.
        /// </summary>
        public override FENROBEX.Server.Common.Data.Enums.VoltageCurrent VoltageCurrent
        {
            get {
                // All three phases must measure the same quantity, either voltage or current.
                // Otherwise the zero sequence rule for WYE voltage would be ambiguous, so a
                // mismatch throws.
                if (_L1.VoltageCurrent != _L2.VoltageCurrent || _L2.VoltageCurrent != _L3.VoltageCurrent)
                {
                    throw new System.ArgumentException("Not all Signals are from the same type.");
                }

                return _L1.VoltageCurrent;
            }
        }

        /// <summary>
        /// Base values are computed first and the groups are fed afterwards, so both the 3-second
        /// and 10-minute groups receive the value computed in this same call. For example, if only
        /// InitializeSummaryUnbalance3SecAggregation was called, _IsUnbalanceNeeded is true and
        /// CalculateUnbalance forces the positive and negative sequences on. Only the unbalance
        /// 3-second groups then receive a value.
        /// </summary>
        public override void Calculate()
        {
            // The full three-phase transform is only possible when all three phases were given.
            // With a single phase, the values are zeroed so that the aggregations and summaries
            // still receive a number.
            if (!_IsNotRightTopology)
            {
                //base values (always calculated)
                CalculateUnbalance(_IsPosistiveSequenceNeeded,
                       _IsNegativeSequenceNeeded,
                       _IsZeroSequenceNeeded,
                       _IsUnbalanceNeeded,
                       _IsZeroUnbalanceNeeded);
            }
            else
            {
                // The zero unbalance value is not reset in this branch and keeps whatever value it
                // last held.
                _PosistiveSequenceValue = 0;
                _NegativeSequenceValue = 0;
                _ZeroSequenceValue = 0;
                _UnbalanceValue = 0;
            }

            //3 sec aggregations
            if (_IsPositiveSequence3SecAggregationNeeded
                || _IsNegativeSequence3SecAggregationNeeded
                || _IsZeroSequence3SecAggregationNeeded
                || _IsUnbalance3SecAggregationNeeded
                || _IsZeroUnbalance3SecAggregationNeeded)
            {
                // The flags are passed through unchanged, so only quantities whose 3-second
                // aggregation was initialized are fed. The combined test above only saves the call
                // when none was initialized.
                Calculate3SecAggregation(_IsPositiveSequence3SecAggregationNeeded,
                                         _IsNegativeSequence3SecAggregationNeeded,
                                         _IsZeroSequence3SecAggregationNeeded,
                                         _IsUnbalance3SecAggregationNeeded,
                                         _IsZeroUnbalance3SecAggregationNeeded);
            }

            //10 min aggregations
            if (_IsPositiveSequence10MinAggregationNeeded
                || _IsNegativeSequence10MinAggregationNeeded
                || _IsZeroSequence10MinAggregationNeeded
                || _IsUnbalance10MinAggregationNeeded
                || _IsZeroUnbalance10MinAggregationNeeded)
            {
                // The 10-minute groups receive the same value as the 3-second groups, but they
                // have no boundary group, so this step is a plain add for each requested quantity.
                Calculate10MinAggregation(_IsPositiveSequence10MinAggregationNeeded,
                                         _IsNegativeSequence10MinAggregationNeeded,
                                         _IsZeroSequence10MinAggregationNeeded,
                                         _IsUnbalance10MinAggregationNeeded,
                                         _IsZeroUnbalance10MinAggregationNeeded);
            }
        }

        /// <summary>
        /// In suppress mode, nothing is collected until all phases in use report a 10-minute start.
        /// From then on, the flag stays set, so collecting continues across later calls.
        /// </summary>
        public override void CalculateInSuppressMode()
        {
            // With three phases, collecting starts only when all three report a 10-minute start in
            // the same call. If only one or two of them do, the flag stays false and nothing is
            // collected for that call.
            if (!_IsNotRightTopology)
            {
                //in suppress mode don't have to calculate base parameters
                if (_L1.BaseData.IsStartAt10Min && _L2.BaseData.IsStartAt10Min && _L3.BaseData.IsStartAt10Min)
                {
                    _Found10MinDataForAggregation = true;
                }
            }
            else if (_L1.BaseData.IsStartAt10Min)
            {
                _Found10MinDataForAggregation = true;
            }
           
            // The flag is tested after it may have been set, so the call that first finds the
            // 10-minute start also feeds the groups. The first value collected is therefore the
            // one at the boundary.
            if(_Found10MinDataForAggregation)
            {
                //found 10 minutes start for aggregation calculations start collecting begining from the first after the 10 min
                // we know that if found 10 min data for aggeragtion then all phases has a start at 10 min data
                if (!_IsNotRightTopology)
                {
                    // Base summaries are not fed in suppress mode, so only the values an
                    // aggregation needs are computed.
                    bool DoPositive = _IsPositiveSequence3SecAggregationNeeded || _IsPositiveSequence10MinAggregationNeeded;
                    bool DoNegative = _IsNegativeSequence3SecAggregationNeeded || _IsNegativeSequence10MinAggregationNeeded;
                    bool DoZero = _IsZeroSequence3SecAggregationNeeded || _IsZeroSequence10MinAggregationNeeded;
                    bool DoUnbalance = _IsUnbalance3SecAggregationNeeded || _IsUnbalance10MinAggregationNeeded;
                    bool DoZeroUnbalance = _IsZeroUnbalance3SecAggregationNeeded || _IsZeroUnbalance10MinAggregationNeeded;

                    CalculateUnbalance(DoPositive, DoNegative, DoZero, DoUnbalance, DoZeroUnbalance);
                }
                else
                {
                    // With a single phase, only the positive sequence is reset here.
                    _PosistiveSequenceValue = 0;
                }

                //3 sec aggregations
                if (_IsPositiveSequence3SecAggregationNeeded
                    || _IsNegativeSequence3SecAggregationNeeded
                    || _IsZeroSequence3SecAggregationNeeded
                    || _IsUnbalance3SecAggregationNeeded
                    || _IsZeroUnbalance3SecAggregationNeeded)
                {
                    // On the first collecting call, the running groups are still empty, so the
                    // IsStartAt10Min test in Calculate3SecAggregation does not open a boundary
                    // group. The boundary value goes straight into the running group instead.
                    Calculate3SecAggregation(_IsPositiveSequence3SecAggregationNeeded,
                                             _IsNegativeSequence3SecAggregationNeeded,
                                             _IsZeroSequence3SecAggregationNeeded,
                                             _IsUnbalance3SecAggregationNeeded,
                                             _IsZeroUnbalance3SecAggregationNeeded);
                }

                //10 min aggregations
                if (_IsPositiveSequence10MinAggregationNeeded
                    || _IsNegativeSequence10MinAggregationNeeded
                    || _IsZeroSequence10MinAggregationNeeded
                    || _IsUnbalance10MinAggregationNeeded
                    || _IsZeroUnbalance10MinAggregationNeeded)
                {
                    Calculate10MinAggregation(_IsPositiveSequence10MinAggregationNeeded,
                                             _IsNegativeSequence10MinAggregationNeeded,
                                             _IsZeroSequence10MinAggregationNeeded,
                                             _IsUnbalance10MinAggregationNeeded,
                                             _IsZeroUnbalance10MinAggregationNeeded);
                }
            }
        }

        /// <summary>
        /// Reading the duration first means that a mismatch between phase durations throws before
        /// any summary is touched. Base callbacks run before aggregation callbacks, but they do not
        /// share state, so each callback sees the same values whatever the order.
        /// </summary>
        public override void SummUp()
        {
            // The group duration is read once and then passed to every base summary, so all of
            // them weigh this cycle by the same length.
            double Duration = CurrentGroupDurationInSeconds;
            foreach (delegate_SummUpBaseParameters BaseFunction in _BaseDelegetas)
            {
                BaseFunction.Invoke(Duration);
            }
            // In normal mode the aggregation callbacks run whether or not a 10-minute start has
            // been seen. Each one reports only a full group, or a non-empty one during a flush.
            foreach (delegate_SummUpAggregationParameters Function in _AggregationDelegetas)
            {
                Function.Invoke();
            }
        }

        /// <summary>
        /// Base summaries are never fed in suppress mode. Only aggregated values are reported here,
        /// matching CalculateInSuppressMode, which computes only what an aggregation needs.
        /// </summary>
        public override void SummUpInSuppressMode()
        {
            // Aggregated values are reported only after collecting has started, so that no partial
            // groups are produced from before the first 10-minute start.
            if (_Found10MinDataForAggregation)
            {
                foreach (delegate_SummUpAggregationParameters Function in _AggregationDelegetas)
                {
                    Function.Invoke();
                }
            }
        }

        /// <summary>
        /// Only the aggregation callbacks run during a flush, and _Found10MinDataForAggregation is
        /// not checked, so any non-empty 3-second group is reported. A 10-minute group is reported
        /// only if its summary is still empty.
        /// </summary>
        public override void SummUpFlush()
        {
            // The flush flag makes each aggregation summary step emit non-empty partial groups. It
            // is set before the delegates run and is never reset in this class.
            _DoFlush = true;
            foreach (delegate_SummUpAggregationParameters Function in _AggregationDelegetas)
            {
                Function.Invoke();
            }
        }

        #region Calculations

        /// <summary>
        /// The flags select which values are computed. Any value that is not selected keeps its
        /// previous result.
        /// </summary>
        private void CalculateUnbalance(
                       bool DoPositive,
                       bool DoNegative,
                       bool DoZero,
                       bool DoUnbalance,
                       bool DoZeroUnbalance)
        {
            // When nothing is requested, the phasors are not read at all.
            if (!DoPositive 
                && !DoNegative 
                && !DoZero
                && !DoUnbalance
                && !DoZeroUnbalance)
            {
                // The flags arrive by value, so forcing them on below changes only this call and
                // never the caller's Needed fields.
                return;
            }

            //get the values for L1, L2, L3

            double L1_Real = _L1.FundamentalReal;
            double L1_Image = _L1.FundamentalImage;
            double L2_Real = _L2.FundamentalReal;
            double L2_Image = _L2.FundamentalImage;
            double L3_Real = _L3.FundamentalReal;
            double L3_Image = _L3.FundamentalImage;

            //Calcutate the other values

            if (DoUnbalance)
            {
                // Unbalance is negative over positive sequence. Forcing both on ensures the ratio
                // uses values from this call and not values left over from an earlier one.
                DoPositive = true;
                DoNegative = true;
            }

            // Zero unbalance needs the positive and zero sequences, so both are forced on here for
            // the same reason.
            if (DoZeroUnbalance)
            {
                DoPositive = true;
                DoZero = true;
            }

            if (DoPositive)
            {
                // Multiplying a phasor by the operator a = -0.5 + j*sqrt(3)/2 rotates it by +120
                // degrees, using complex multiplication (ar*xr - ai*xi, ar*xi + ai*xr).
                double Amult_L2_Real = A_REAL * L2_Real - A_IMAGE * L2_Image;
                double Amult_L2_Image = A_REAL * L2_Image + A_IMAGE * L2_Real;
                // a^2*L3 uses the same multiplication with the a^2 pair. For L3 = -0.5 + j*0.866,
                // the real part is 0.25 + 0.75 = 1 and the imaginary part is -0.433 + 0.433 = 0,
                // so L3 rotates onto L1.
                double Amult2_L3_Real = A_POWER2_REAL * L3_Real - A_POWER2_IMAGE * L3_Image;
                double Amult2_L3_Image = A_POWER2_REAL * L3_Image + A_POWER2_IMAGE * L3_Real;

                // Positive sequence is |(L1 + a*L2 + a^2*L3) / 3|. For a balanced set such as L1 =
                // 1 at 0 degrees, L2 = 1 at -120 degrees and L3 = 1 at +120 degrees, a*L2 and
                // a^2*L3 both land on L1, so the result is 1.
                double CenterReal = (L1_Real + Amult_L2_Real + Amult2_L3_Real) / 3;
                double CenterImage = (L1_Image + Amult_L2_Image + Amult2_L3_Image) / 3;

                // The field briefly holds the squared magnitude and is then replaced by its square
                // root, so the stored result is never negative.
                _PosistiveSequenceValue = CenterReal * CenterReal + CenterImage * CenterImage;
                _PosistiveSequenceValue = Math.Sqrt(_PosistiveSequenceValue);
            }

            if (DoNegative)
            {
                // The negative sequence swaps the operators: L2 is rotated by a^2 and L3 by a. For
                // the balanced set in the positive sequence example, the three terms cancel and
                // the result is 0.
                double Amult2_L2_Real = A_POWER2_REAL * L2_Real - A_POWER2_IMAGE * L2_Image;
                double Amult2_L2_Image = A_POWER2_REAL * L2_Image + A_POWER2_IMAGE * L2_Real;
                double Amult_L3_Real = A_REAL * L3_Real - A_IMAGE * L3_Image;
                double Amult_L3_Image = A_REAL * L3_Image + A_IMAGE * L3_Real;

                double CenterReal = (L1_Real + Amult2_L2_Real + Amult_L3_Real) / 3;
                double CenterImage = (L1_Image + Amult2_L2_Image + Amult_L3_Image) / 3;
                _NegativeSequenceValue = CenterReal * CenterReal + CenterImage * CenterImage;
                _NegativeSequenceValue = Math.Sqrt(_NegativeSequenceValue);
            }

            if (DoZero)
            {
                // For voltage on a WYE topology, the zero sequence is set to 0 instead of being
                // computed from the phasors. The same rule is applied to the zero unbalance
                // further down.
                if (_Topology == FENROBEX.Server.Common.Data.Enums.NetworkTopology.Wye
                    && VoltageCurrent == FENROBEX.Server.Common.Data.Enums.VoltageCurrent.Voltage)
                {
                    _ZeroSequenceValue = 0;
                }
                else
                {
                    // The zero sequence is |(L1 + L2 + L3) / 3|. It is 0 for any balanced set and
                    // equals the common phasor when all three phases are identical.
                    double CenterReal = (L1_Real + L2_Real + L3_Real) / 3;
                    double CenterImage = (L1_Image + L2_Image + L3_Image) / 3;

                    _ZeroSequenceValue = CenterReal * CenterReal + CenterImage * CenterImage;
                    _ZeroSequenceValue = Math.Sqrt(_ZeroSequenceValue);
                }
            }

            //in case there is unbalance need the posistive and negative sequence
            if (DoUnbalance)
            {
                try
                {
                    // Unbalance is a percentage of negative over positive sequence. For example,
                    // negative 0.02 and positive 1.0 give 2.0.
                    _UnbalanceValue = (_NegativeSequenceValue / _PosistiveSequenceValue) * 100;
                }
                catch (DivideByZeroException e)
                {
                    _UnbalanceValue = Double.NaN;
                }
            }
            if (DoZeroUnbalance)
            {
                // This is the same test used for the zero sequence, so for WYE voltage both the
                // zero sequence and the zero unbalance read 0.
                if (_Topology == FENROBEX.Server.Common.Data.Enums.NetworkTopology.Wye
                    && VoltageCurrent == FENROBEX.Server.Common.Data.Enums.VoltageCurrent.Voltage)
                {
                    // The early return ends the whole method, so nothing placed after this block
                    // runs for WYE voltage.
                    _ZeroUnbalanceValue = 0;
                    return;
                }
                //in case there is unbalance need the posistive and negative sequence
                try
                {
                    // Zero unbalance is a percentage of zero over positive sequence. For example,
                    // zero 0.05 and positive 2.0 give 2.5.
                    _ZeroUnbalanceValue = (_ZeroSequenceValue / _PosistiveSequenceValue) * 100;
                }
                catch (DivideByZeroException e)
                {
                    _ZeroUnbalanceValue = Double.NaN;
                }
            }
        }

        /// <summary>
        /// This feeds the current values into the 3-second groups. Each group needs its Initialize
        /// call first, since the group is created there.
        /// </summary>
        private void Calculate3SecAggregation(
                       bool DoPositive,
                       bool DoNegative,
                       bool DoZero,
                       bool DoUnblalnce,
                       bool DoZeroUnbalance)
        {
            // This guard matches the one in CalculateUnbalance, and returns early when none of the
            // five 3-second groups was requested.
            if (!DoPositive
                && !DoNegative
                && !DoZero
                && !DoUnblalnce
                && !DoZeroUnbalance)
            {
                return;
            }

            //calculations
            if (DoPositive)
            {
                // A 10-minute boundary has arrived while the current 3-second group still holds
                // earlier values. A second group is started at the boundary so that the next
                // 3-second value begins exactly on it. Meanwhile the old group keeps collecting
                // until it is full.
                if (IsStartAt10Min && !_PositiveSequence3SecAggregation.IsEmpty)
                {
                    _PositiveSequence3SecAggregation10MinStart = new RMSThreeSecondsAggregation();
                    // The boundary group's first value is the one at the 10-minute start, so this
                    // group begins exactly on the boundary.
                    _PositiveSequence3SecAggregation10MinStart.AddValue(_PosistiveSequenceValue, StartTime, EndTime);
                }
                else if(_PositiveSequence3SecAggregation10MinStart != null)
                {
                    // After the boundary, each value goes into both groups. This continues until
                    // the running group is reported in SummUp and the boundary group takes its
                    // place.
                    _PositiveSequence3SecAggregation10MinStart.AddValue(_PosistiveSequenceValue, StartTime, EndTime);
                }
                // The running group always receives the value, even after a boundary group has
                // been opened. This lets it complete its own 3-second window.
                _PositiveSequence3SecAggregation.AddValue(_PosistiveSequenceValue, StartTime, EndTime);
            }
            // The remaining quantities repeat the same three steps as the positive sequence: open
            // a boundary group, feed any open boundary group, then feed the running group.
            if (DoNegative)
            {
                // When the running group is empty at a 10-minute start, for example right after it
                // was cleared, no boundary group is opened because the running group itself
                // already starts on the boundary.
                if (IsStartAt10Min && !_NegativeSequence3SecAggregation.IsEmpty)
                {
                    _NegativeSequence3SecAggregation10MinStart = new RMSThreeSecondsAggregation();
                    _NegativeSequence3SecAggregation10MinStart.AddValue(_NegativeSequenceValue, StartTime, EndTime);
                }
                else if (_NegativeSequence3SecAggregation10MinStart != null)
                {
                    _NegativeSequence3SecAggregation10MinStart.AddValue(_NegativeSequenceValue, StartTime, EndTime);
                }
                _NegativeSequence3SecAggregation.AddValue(_NegativeSequenceValue, StartTime, EndTime);
            }
            if (DoZero)
            {
                if (IsStartAt10Min && !_ZeroSequence3SecAggregation.IsEmpty)
                {
                    _ZeroSequence3SecAggregation10MinStart = new RMSThreeSecondsAggregation();
                    _ZeroSequence3SecAggregation10MinStart.AddValue(_ZeroSequenceValue, StartTime, EndTime);
                }
                else if (_ZeroSequence3SecAggregation10MinStart != null)
                {
                    _ZeroSequence3SecAggregation10MinStart.AddValue(_ZeroSequenceValue, StartTime, EndTime);
                }
                _ZeroSequence3SecAggregation.AddValue(_ZeroSequenceValue, StartTime, EndTime);
            }
            if (DoUnblalnce)
            {
                if (IsStartAt10Min && !_Unbalance3SecAggregation.IsEmpty)
                {
                    _Unbalance3SecAggregation10MinStart = new RMSThreeSecondsAggregation();
                    _Unbalance3SecAggregation10MinStart.AddValue(_UnbalanceValue, StartTime, EndTime);
                }
                else if (_Unbalance3SecAggregation10MinStart != null)
                {
                    _Unbalance3SecAggregation10MinStart.AddValue(_UnbalanceValue, StartTime, EndTime);
                }
                _Unbalance3SecAggregation.AddValue(_UnbalanceValue, StartTime, EndTime);
            }
            if (DoZeroUnbalance)
            {
                if (IsStartAt10Min && !_ZeroUnbalance3SecAggregation.IsEmpty)
                {
                    _ZeroUnbalance3SecAggregation10MinStart = new RMSThreeSecondsAggregation();
                    _ZeroUnbalance3SecAggregation10MinStart.AddValue(_ZeroUnbalanceValue, StartTime, EndTime);
                }
                else if (_ZeroUnbalance3SecAggregation10MinStart != null)
                {
                    _ZeroUnbalance3SecAggregation10MinStart.AddValue(_ZeroUnbalanceValue, StartTime, EndTime);
                }
                _ZeroUnbalance3SecAggregation.AddValue(_ZeroUnbalanceValue, StartTime, EndTime);
            }
        }

        /// <summary>
        /// This feeds the current values into the 10-minute groups. As with the 3-second path, each
        /// group must have been created by its Initialize call.
        /// </summary>
        private void Calculate10MinAggregation(
                       bool DoPositive,
                       bool DoNegative,
                       bool DoZero,
                       bool DoUnblalnce,
                       bool DoZeroUnbalance)
        {
            // This guard returns early when none of the five 10-minute groups was requested.
            if (!DoPositive
                && !DoNegative
                && !DoZero
                && !DoUnblalnce
                && !DoZeroUnbalance)
            {
                return;
            }

            //calculations
            if (DoPositive)
            {
                // Whether a 10-minute group is full is decided by the group itself. This method
                // only adds the current value together with L1's start and end time.
                _PositiveSequence10MinAggregation.AddValue(_PosistiveSequenceValue, StartTime, EndTime);
            }
            if (DoNegative)
            {
                _NegativeSequence10MinAggregation.AddValue(_NegativeSequenceValue, StartTime, EndTime);
            }
            if (DoZero)
            {
                _ZeroSequence10MinAggregation.AddValue(_ZeroSequenceValue, StartTime, EndTime);
            }
            if (DoUnblalnce)
            {
                _Unbalance10MinAggregation.AddValue(_UnbalanceValue, StartTime, EndTime);
            }
            if (DoZeroUnbalance)
            {
                _ZeroUnbalance10MinAggregation.AddValue(_ZeroUnbalanceValue, StartTime, EndTime);
            }
        }

        #endregion Calculations

        #endregion Protected methods

        #region public get

        /// <summary>
        /// These getters return the last value stored. That value may come from an earlier call
        /// when its flag was not requested this time, and in the single-phase form it is 0 after
        /// Calculate.
        /// </summary>
        public double PositiveSequence
        {
            get { return _PosistiveSequenceValue; }
        }

        public double NegativeSequence
        {
            get { return _NegativeSequenceValue; }
        }

        public double ZeroSequence
        {
            get { return _ZeroSequenceValue; }
        }

        public double Unbalance
        {
            get { return _UnbalanceValue; }
        }

        public double ZeroUnbalance
        {
            get { return _ZeroUnbalanceValue; }
        }

        /// <summary>
        /// All timestamps and the 10-minute start flag come from L1 alone, and the other phases are
        /// assumed to be aligned with it.
        /// </summary>
        public long StartTime
        {
            // These times are passed to every AddValue call, so the span of every group is
            // measured on L1's clock.
            get { return _L1.BaseData.StartTime; }
        }

        public long EndTime
        {
            get { return _L1.BaseData.EndTime; }
        }

        /// <summary>
        /// Calculate3SecAggregation uses this to open boundary groups. CalculateInSuppressMode
        /// instead reads the flag on each phase directly.
        /// </summary>
        public bool IsStartAt10Min
        {
            get { return _L1.BaseData.IsStartAt10Min; }
        }

        #endregion public get

        #region initialize methods

        #region SummUp base parameters
        
        #region Positive Sequence

        public void InitializeSummaryPositiveSequence(CodesAttribute Attribute,
                                                      AvgCalculationType AvgType)
        {
            // The first call creates the summary and registers its delegate. Later calls only
            // reset it and add the attribute, so the delegate is never registered twice.
            if (_SummaryDataPosistiveSequence == null)
            {
                // AvgType is read only on this first call. Later calls keep the averaging type
                // chosen here.
                _SummaryDataPosistiveSequence = new SummaryDataClassA(AvgType);
                _IsPosistiveSequenceNeeded = true;
                // Because delegates to the same instance method compare equal, the hash set would
                // also ignore a duplicate registration.
                delegate_SummUpBaseParameters BaseFunction = new delegate_SummUpBaseParameters(SummUpPositiveSequence);
                _BaseDelegetas.Add(BaseFunction);
            }
            // Reset runs on every call, the first one included, so a repeated Initialize call
            // discards whatever the summary had collected so far.
            _SummaryDataPosistiveSequence.Reset();
            _SummaryDataPosistiveSequence.AddAttribute(Attribute);
        }

        /// <summary>
        /// This is invoked through the base delegate set with the duration of the current group. It
        /// uses the latest computed value, so Calculate must run before SummUp.
        /// </summary>
        public void SummUpPositiveSequence(double CurrentCycleDuration)
        {
            // This callback is registered only after the summary is created, so the summary is
            // never null when SummUp invokes it.
            _SummaryDataPosistiveSequence.SummUp(_PosistiveSequenceValue, CurrentCycleDuration);
        }

        #endregion Positive Sequence

        #region Negative Sequence

        public void InitializeSummaryNegativeSequence(CodesAttribute Attribute,
                                                      AvgCalculationType AvgType)
        {
            // This follows the same pattern as the positive sequence: create and register on the
            // first call, then reset and add the attribute on every call.
            if (_SummaryDataNegativeSequence == null)
            {
                _SummaryDataNegativeSequence = new SummaryDataClassA(AvgType);
                _IsNegativeSequenceNeeded = true;
                delegate_SummUpBaseParameters BaseFunction = new delegate_SummUpBaseParameters(SummUpNegativeSequence);
                _BaseDelegetas.Add(BaseFunction);
            }
            _SummaryDataNegativeSequence.Reset();
            _SummaryDataNegativeSequence.AddAttribute(Attribute);
        }

        public void SummUpNegativeSequence(double CurrentCycleDuration)
        {
            _SummaryDataNegativeSequence.SummUp(_NegativeSequenceValue, CurrentCycleDuration);
        }

        #endregion Negative Sequence

        #region Zero Sequence

        public void InitializeSummaryZeroSequence(CodesAttribute Attribute,
                                                      AvgCalculationType AvgType)
        {
            if (_SummaryDataZeroSequence == null)
            {
                _SummaryDataZeroSequence = new SummaryDataClassA(AvgType);
                _IsZeroSequenceNeeded = true;
                delegate_SummUpBaseParameters BaseFunction = new delegate_SummUpBaseParameters(SummUpZeroSequence);
                _BaseDelegetas.Add(BaseFunction);
            }
            _SummaryDataZeroSequence.Reset();
            _SummaryDataZeroSequence.AddAttribute(Attribute);
        }

        /// <summary>
        /// In a WYE voltage network this always feeds 0, since CalculateUnbalance stores 0 for the
        /// zero sequence there.
        /// </summary>
        public void SummUpZeroSequence(double CurrentCycleDuration)
        {
            _SummaryDataZeroSequence.SummUp(_ZeroSequenceValue, CurrentCycleDuration);
        }

        #endregion Zero Sequence

        #region Unbalance

        public void InitializeSummaryUnbalace(CodesAttribute Attribute,
                                              AvgCalculationType AvgType)
        {
            if (_SummaryDataUnbalance == null)
            {
                _SummaryDataUnbalance = new SummaryDataClassA(AvgType);
                _IsUnbalanceNeeded = true;
                delegate_SummUpBaseParameters BaseFunction = new delegate_SummUpBaseParameters(SummUpUnbalance);
                _BaseDelegetas.Add(BaseFunction);
            }
            _SummaryDataUnbalance.Reset();
            _SummaryDataUnbalance.AddAttribute(Attribute);
        }

        /// <summary>
        /// The summary is fed percentages. In the single-phase form Calculate sets the value to 0
        /// before each SummUp.
        /// </summary>
        public void SummUpUnbalance(double CurrentCycleDuration)
        {
            _SummaryDataUnbalance.SummUp(_UnbalanceValue, CurrentCycleDuration);
        }

        #endregion Unbalance

        #region Zero Unbalance

        public void InitializeSummaryZeroUnbalance(CodesAttribute Attribute,
                                              AvgCalculationType AvgType)
        {
            if (_SummaryDataZeroUnbalance == null)
            {
                _SummaryDataZeroUnbalance = new SummaryDataClassA(AvgType);
                _IsZeroUnbalanceNeeded = true;
                delegate_SummUpBaseParameters BaseFunction = new delegate_SummUpBaseParameters(SummUpZeroUnbalance);
                _BaseDelegetas.Add(BaseFunction);
            }
            _SummaryDataZeroUnbalance.Reset();
            _SummaryDataZeroUnbalance.AddAttribute(Attribute);
        }

        /// <summary>
        /// The value fed here is the one left by the last CalculateUnbalance that requested it, or
        /// 0 for WYE voltage.
        /// </summary>
        public void SummUpZeroUnbalance(double CurrentCycleDuration)
        {
            _SummaryDataZeroUnbalance.SummUp(_ZeroUnbalanceValue, CurrentCycleDuration);
        }

        #endregion Zero Unbalance

        #endregion SummUp base parameters
        
        #region SummUp Aggregation parameters

        #region PositiveSequence 3 sec Aggregation

        public void InitializeSummaryPositiveSequence3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // The aggregation group and its summary are created only on the first call. A repeated
            // call clears the summary and adds the attribute but keeps the running group.
            if(!_IsPositiveSequence3SecAggregationNeeded)
            {
                // As with the base summaries, AvgType is used only when the summary is created on
                // the first call.
                _SummaryDataPositiveSequence3SecAggregation = new SummaryDataAggregation(AvgType);
                _PositiveSequence3SecAggregation = new RMSThreeSecondsAggregation();
                // No boundary group exists until a 10-minute start is seen while the running group
                // is non-empty.
                _PositiveSequence3SecAggregation10MinStart = null;
                _IsPositiveSequence3SecAggregationNeeded = true;
                // An aggregation depends on its base value, so requesting it also turns on the
                // base calculation in Calculate.
                _IsPosistiveSequenceNeeded = true;

                delegate_SummUpAggregationParameters AggregationFunction = new delegate_SummUpAggregationParameters(SummUpPositiveSequence3SecAggregation);
                _AggregationDelegetas.Add(AggregationFunction);
            }
            // Aggregation summaries are emptied with Clear, while base summaries use Reset. For a
            // 10-minute summary this is also what allows a new 10-minute value to be reported.
            _SummaryDataPositiveSequence3SecAggregation.Clear();
            _SummaryDataPositiveSequence3SecAggregation.AddAttribute(Attribute);
        }

        private void SummUpPositiveSequence3SecAggregation()
        {
            // A group is reported when it is full. During a flush, a partially filled group is
            // reported as well, but an empty one is skipped so that no zero-length entry appears.
            if (_PositiveSequence3SecAggregation.IsGroupFull || (_DoFlush && !_PositiveSequence3SecAggregation.IsEmpty))
            {
                // The flag has to be read before Aggregate and before the group is cleared or
                // replaced, otherwise the Limit status would be lost.
                if (_PositiveSequence3SecAggregation.Flagd == FENROBEX.Server.Common.Data.Codes.CodesFlaged.MissingCycles)
                {
                    _SummaryDataPositiveSequence3SecAggregation.Status = SummaryStatus.PartialData;
                }
                // Aggregate must run before AggregationValue is read. The value and times are
                // copied into locals straight away, because the group may be replaced or cleared a
                // few lines later.
                _PositiveSequence3SecAggregation.Aggregate();
                double AggregationValue = _PositiveSequence3SecAggregation.AggregationValue;
                long AggregationStartTime = _PositiveSequence3SecAggregation.StartTime;
                long AggregationEndTime = _PositiveSequence3SecAggregation.EndTime;
                // Timestamps are in TimeSpan ticks, which are 100 ns each. For example, a span of
                // 30,000,000 ticks gives 3.0 seconds.
                long AggregationDurationTicks = AggregationEndTime - AggregationStartTime;
                double AggregationDurationSeconds = TimeSpan.FromTicks(AggregationDurationTicks).TotalSeconds;

                // If a group was opened at a 10-minute boundary, it becomes the running group. A
                // clone is used so that the two fields never share one instance, and the boundary
                // field is then set to null.
                if (_PositiveSequence3SecAggregation10MinStart != null)
                {
                    _PositiveSequence3SecAggregation = (AggregationData)_PositiveSequence3SecAggregation10MinStart.Clone();
                    _PositiveSequence3SecAggregation10MinStart = null;
                }
                else
                {
                    // Without a pending boundary group, the same instance is reused after
                    // clearing.
                    _PositiveSequence3SecAggregation.Clear();
                }

                // The summary is fed only after the group has been reset. The values were captured
                // into locals beforehand, so the reset does not affect them.
                _SummaryDataPositiveSequence3SecAggregation.SummUp(AggregationValue, AggregationDurationSeconds);
                // Each reported group also records its own start and end, so the summary holds the
                // span of every 3-second value it received.
                _SummaryDataPositiveSequence3SecAggregation.AddStartAndEndTimeStamp(AggregationStartTime,
                                                                                    AggregationEndTime);
            }
        }

        #endregion

        #region PositiveSequence 10 min Aggregation

        public void InitializeSummaryPositiveSequence10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (!_IsPositiveSequence10MinAggregationNeeded)
            {
                // The 10-minute path uses its own group type and has no boundary group.
                _SummaryDataPositiveSequence10MinAggregation = new SummaryDataAggregation(AvgType);
                // No boundary group is created here. A value arriving at a 10-minute start simply
                // goes into this group.
                _PositiveSequence10MinAggregation = new RMSTenMinutesAggregation();
                _IsPositiveSequence10MinAggregationNeeded = true;
                _IsPosistiveSequenceNeeded = true;

                delegate_SummUpAggregationParameters AggregationFunction = new delegate_SummUpAggregationParameters(SummUpPositiveSequence10MinAggregation);
                _AggregationDelegetas.Add(AggregationFunction);
            }
            _SummaryDataPositiveSequence10MinAggregation.Clear();
            _SummaryDataPositiveSequence10MinAggregation.AddAttribute(Attribute);
        }

        /// <summary>
        /// For example, when a flush arrives with a non-empty group but the summary already holds a
        /// value, nothing is reported and the group keeps its values.
        /// </summary>
        private void SummUpPositiveSequence10MinAggregation()
        {
            if (_PositiveSequence10MinAggregation.IsGroupFull || (_DoFlush && !_PositiveSequence10MinAggregation.IsEmpty))
            {
                // Only one 10-minute value is added per summary. Later full groups are left
                // unaggregated until the summary is cleared again by the matching Initialize call.
                if (_SummaryDataPositiveSequence10MinAggregation.IsEmpty)
                {
                    if (_PositiveSequence10MinAggregation.Flagd == FENROBEX.Server.Common.Data.Codes.CodesFlaged.MissingCycles)
                    {
                        _SummaryDataPositiveSequence10MinAggregation.Status = SummaryStatus.PartialData;
                    }
                    _PositiveSequence10MinAggregation.Aggregate();
                    double AggregationValue = _PositiveSequence10MinAggregation.AggregationValue;
                    long AggregationStartTime = _PositiveSequence10MinAggregation.StartTime;
                    long AggregationEndTime = _PositiveSequence10MinAggregation.EndTime;
                    long AggregationDurationTicks = AggregationEndTime - AggregationStartTime;
                    double AggregationDurationSeconds = TimeSpan.FromTicks(AggregationDurationTicks).TotalSeconds;

                    // The 10-minute group has no boundary handover and is simply cleared for the
                    // next interval.
                    _PositiveSequence10MinAggregation.Clear();

                    _SummaryDataPositiveSequence10MinAggregation.SummUp(AggregationValue, AggregationDurationSeconds);
                    _SummaryDataPositiveSequence10MinAggregation.AddStartAndEndTimeStamp(AggregationStartTime,
                                                                                        AggregationEndTime);
                }
            }
        }

        #endregion

        #region NegativeSequence 3 sec Aggregation

        /// <summary>
        /// The negative sequence 3-second path mirrors the positive one. The first call creates the
        /// group and summary, clears any boundary group and registers the callback.
        /// </summary>
        public void InitializeSummaryNegativeSequence3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (!_IsNegativeSequence3SecAggregationNeeded)
            {
                _SummaryDataNegativeSequence3SecAggregation = new SummaryDataAggregation(AvgType);
                _NegativeSequence3SecAggregation = new RMSThreeSecondsAggregation();
                _NegativeSequence3SecAggregation10MinStart = null;
                _IsNegativeSequence3SecAggregationNeeded = true;
                _IsNegativeSequenceNeeded = true;

                delegate_SummUpAggregationParameters AggregationFunction = new delegate_SummUpAggregationParameters(SummUpNegativeSequence3SecAggregation);
                _AggregationDelegetas.Add(AggregationFunction);
            }
            _SummaryDataNegativeSequence3SecAggregation.Clear();
            _SummaryDataNegativeSequence3SecAggregation.AddAttribute(Attribute);
        }

        /// <summary>
        /// A full group is reported, or during a flush any non-empty one, with the missing-cycles
        /// flag turned into a partial-data status before Aggregate runs.
        /// </summary>
        private void SummUpNegativeSequence3SecAggregation()
        {
            if (_NegativeSequence3SecAggregation.IsGroupFull || (_DoFlush && !_NegativeSequence3SecAggregation.IsEmpty))
            {
                if (_NegativeSequence3SecAggregation.Flagd == FENROBEX.Server.Common.Data.Codes.CodesFlaged.MissingCycles)
                {
                    _SummaryDataNegativeSequence3SecAggregation.Status = SummaryStatus.PartialData;
                }
                _NegativeSequence3SecAggregation.Aggregate();
                double AggregationValue = _NegativeSequence3SecAggregation.AggregationValue;
                long AggregationStartTime = _NegativeSequence3SecAggregation.StartTime;
                long AggregationEndTime = _NegativeSequence3SecAggregation.EndTime;
                long AggregationDurationTicks = AggregationEndTime - AggregationStartTime;
                double AggregationDurationSeconds = TimeSpan.FromTicks(AggregationDurationTicks).TotalSeconds;

                // A pending boundary group replaces the reported group through a clone. Otherwise
                // the same instance is cleared and reused.
                if (_NegativeSequence3SecAggregation10MinStart != null)
                {
                    _NegativeSequence3SecAggregation = (AggregationData)_NegativeSequence3SecAggregation10MinStart.Clone();
                    _NegativeSequence3SecAggregation10MinStart = null;
                }
                else
                {
                    _NegativeSequence3SecAggregation.Clear();
                }

                _SummaryDataNegativeSequence3SecAggregation.SummUp(AggregationValue, AggregationDurationSeconds);
                _SummaryDataNegativeSequence3SecAggregation.AddStartAndEndTimeStamp(AggregationStartTime,
                                                                                    AggregationEndTime);
            }
        }

        #endregion

        #region NegativeSequence 10 min Aggregation

        /// <summary>
        /// The first call creates the 10-minute group and summary and turns on the negative
        /// sequence calculation.
        /// </summary>
        public void InitializeSummaryNegativeSequence10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (!_IsNegativeSequence10MinAggregationNeeded)
            {
                _SummaryDataNegativeSequence10MinAggregation = new SummaryDataAggregation(AvgType);
                _NegativeSequence10MinAggregation = new RMSTenMinutesAggregation();
                _IsNegativeSequence10MinAggregationNeeded = true;
                _IsNegativeSequenceNeeded = true;

                delegate_SummUpAggregationParameters AggregationFunction = new delegate_SummUpAggregationParameters(SummUpNegativeSequence10MinAggregation);
                _AggregationDelegetas.Add(AggregationFunction);
            }
            _SummaryDataNegativeSequence10MinAggregation.Clear();
            _SummaryDataNegativeSequence10MinAggregation.AddAttribute(Attribute);
        }

        /// <summary>
        /// At most one 10-minute value is reported while the summary is non-empty. A full group
        /// that arrives after that stays as it is.
        /// </summary>
        private void SummUpNegativeSequence10MinAggregation()
        {
            if (_NegativeSequence10MinAggregation.IsGroupFull || (_DoFlush && !_NegativeSequence10MinAggregation.IsEmpty))
            {
                if (_SummaryDataNegativeSequence10MinAggregation.IsEmpty)
                {
                    if (_NegativeSequence10MinAggregation.Flagd == FENROBEX.Server.Common.Data.Codes.CodesFlaged.MissingCycles)
                    {
                        _SummaryDataNegativeSequence10MinAggregation.Status = SummaryStatus.PartialData;
                    }
                    _NegativeSequence10MinAggregation.Aggregate();
                    double AggregationValue = _NegativeSequence10MinAggregation.AggregationValue;
                    long AggregationStartTime = _NegativeSequence10MinAggregation.StartTime;
                    long AggregationEndTime = _NegativeSequence10MinAggregation.EndTime;
                    long AggregationDurationTicks = AggregationEndTime - AggregationStartTime;
                    double AggregationDurationSeconds = TimeSpan.FromTicks(AggregationDurationTicks).TotalSeconds;

                    _NegativeSequence10MinAggregation.Clear();

                    _SummaryDataNegativeSequence10MinAggregation.SummUp(AggregationValue, AggregationDurationSeconds);
                    _SummaryDataNegativeSequence10MinAggregation.AddStartAndEndTimeStamp(AggregationStartTime,
                                                                                        AggregationEndTime);
                }
            }
        }

        #endregion    
        
        #region ZeroSequence 3 sec Aggregation

        /// <summary>
        /// Initializing a zero sequence aggregation turns on the zero sequence calculation, which
        /// stays 0 in WYE voltage networks.
        /// </summary>
        public void InitializeSummaryZeroSequence3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (!_IsZeroSequence3SecAggregationNeeded)
            {
                _SummaryDataZeroSequence3SecAggregation = new SummaryDataAggregation(AvgType);
                _ZeroSequence3SecAggregation = new RMSThreeSecondsAggregation();
                _ZeroSequence3SecAggregation10MinStart = null;
                _IsZeroSequence3SecAggregationNeeded = true;
                _IsZeroSequenceNeeded = true;

                delegate_SummUpAggregationParameters AggregationFunction = new delegate_SummUpAggregationParameters(SummUpZeroSequence3SecAggregation);
                _AggregationDelegetas.Add(AggregationFunction);
            }
            _SummaryDataZeroSequence3SecAggregation.Clear();
            _SummaryDataZeroSequence3SecAggregation.AddAttribute(Attribute);
        }

        /// <summary>
        /// This follows the same reporting steps as the other 3-second paths, applied to the zero
        /// sequence groups.
        /// </summary>
        private void SummUpZeroSequence3SecAggregation()
        {
            if (_ZeroSequence3SecAggregation.IsGroupFull || (_DoFlush && !_ZeroSequence3SecAggregation.IsEmpty))
            {
                if (_ZeroSequence3SecAggregation.Flagd == FENROBEX.Server.Common.Data.Codes.CodesFlaged.MissingCycles)
                {
                    _SummaryDataZeroSequence3SecAggregation.Status = SummaryStatus.PartialData;
                }
                _ZeroSequence3SecAggregation.Aggregate();
                double AggregationValue = _ZeroSequence3SecAggregation.AggregationValue;
                long AggregationStartTime = _ZeroSequence3SecAggregation.StartTime;
                long AggregationEndTime = _ZeroSequence3SecAggregation.EndTime;
                long AggregationDurationTicks = AggregationEndTime - AggregationStartTime;
                double AggregationDurationSeconds = TimeSpan.FromTicks(AggregationDurationTicks).TotalSeconds;

                if (_ZeroSequence3SecAggregation10MinStart != null)
                {
                    _ZeroSequence3SecAggregation = (AggregationData)_ZeroSequence3SecAggregation10MinStart.Clone();
                    _ZeroSequence3SecAggregation10MinStart = null;
                }
                else
                {
                    _ZeroSequence3SecAggregation.Clear();
                }

                _SummaryDataZeroSequence3SecAggregation.SummUp(AggregationValue, AggregationDurationSeconds);
                _SummaryDataZeroSequence3SecAggregation.AddStartAndEndTimeStamp(AggregationStartTime,
                                                                                    AggregationEndTime);
            }
        }

        #endregion

        #region ZeroSequence 10 min Aggregation

        /// <summary>
        /// The first call creates the 10-minute zero sequence group and summary and registers its
        /// callback.
        /// </summary>
        public void InitializeSummaryZeroSequence10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (!_IsZeroSequence10MinAggregationNeeded)
            {
                _SummaryDataZeroSequence10MinAggregation = new SummaryDataAggregation(AvgType);
                _ZeroSequence10MinAggregation = new RMSTenMinutesAggregation();
                _IsZeroSequence10MinAggregationNeeded = true;
                _IsZeroSequenceNeeded = true;

                delegate_SummUpAggregationParameters AggregationFunction = new delegate_SummUpAggregationParameters(SummUpZeroSequence10MinAggregation);
                _AggregationDelegetas.Add(AggregationFunction);
            }
            _SummaryDataZeroSequence10MinAggregation.Clear();
            _SummaryDataZeroSequence10MinAggregation.AddAttribute(Attribute);
        }

        /// <summary>
        /// Only one 10-minute value is taken per summary. The group is cleared after its values are
        /// copied into locals.
        /// </summary>
        private void SummUpZeroSequence10MinAggregation()
        {
            if (_ZeroSequence10MinAggregation.IsGroupFull || (_DoFlush && !_ZeroSequence10MinAggregation.IsEmpty))
            {
                if (_SummaryDataZeroSequence10MinAggregation.IsEmpty)
                {
                    if (_ZeroSequence10MinAggregation.Flagd == FENROBEX.Server.Common.Data.Codes.CodesFlaged.MissingCycles)
                    {
                        _SummaryDataZeroSequence10MinAggregation.Status = SummaryStatus.PartialData;
                    }
                    _ZeroSequence10MinAggregation.Aggregate();
                    double AggregationValue = _ZeroSequence10MinAggregation.AggregationValue;
                    long AggregationStartTime = _ZeroSequence10MinAggregation.StartTime;
                    long AggregationEndTime = _ZeroSequence10MinAggregation.EndTime;
                    long AggregationDurationTicks = AggregationEndTime - AggregationStartTime;
                    double AggregationDurationSeconds = TimeSpan.FromTicks(AggregationDurationTicks).TotalSeconds;

                    _ZeroSequence10MinAggregation.Clear();

                    _SummaryDataZeroSequence10MinAggregation.SummUp(AggregationValue, AggregationDurationSeconds);
                    _SummaryDataZeroSequence10MinAggregation.AddStartAndEndTimeStamp(AggregationStartTime,
                                                                                        AggregationEndTime);
                }
            }
        }

        #endregion 

        #region Unbalance 3 sec Aggregation

        /// <summary>
        /// The first call sets _IsUnbalanceNeeded, which makes CalculateUnbalance also compute the
        /// positive and negative sequences.
        /// </summary>
        public void InitializeSummaryUnbalance3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (!_IsUnbalance3SecAggregationNeeded)
            {
                _SummaryDataUnbalance3SecAggregation = new SummaryDataAggregation(AvgType);
                _Unbalance3SecAggregation = new RMSThreeSecondsAggregation();
                _Unbalance3SecAggregation10MinStart = null;
                _IsUnbalance3SecAggregationNeeded = true;
                _IsUnbalanceNeeded = true;

                delegate_SummUpAggregationParameters AggregationFunction = new delegate_SummUpAggregationParameters(SummUpUnbalance3SecAggregation);
                _AggregationDelegetas.Add(AggregationFunction);
            }
            _SummaryDataUnbalance3SecAggregation.Clear();
            _SummaryDataUnbalance3SecAggregation.AddAttribute(Attribute);
        }

        /// <summary>
        /// The group aggregates unbalance percentages, so the reported value is itself a percentage
        /// over the group's span.
        /// </summary>
        private void SummUpUnbalance3SecAggregation()
        {
            if (_Unbalance3SecAggregation.IsGroupFull || (_DoFlush && !_Unbalance3SecAggregation.IsEmpty))
            {
                if (_Unbalance3SecAggregation.Flagd == FENROBEX.Server.Common.Data.Codes.CodesFlaged.MissingCycles)
                {
                    _SummaryDataUnbalance3SecAggregation.Status = SummaryStatus.PartialData;
                }
                _Unbalance3SecAggregation.Aggregate();
                double AggregationValue = _Unbalance3SecAggregation.AggregationValue;
                long AggregationStartTime = _Unbalance3SecAggregation.StartTime;
                long AggregationEndTime = _Unbalance3SecAggregation.EndTime;
                long AggregationDurationTicks = AggregationEndTime - AggregationStartTime;
                double AggregationDurationSeconds = TimeSpan.FromTicks(AggregationDurationTicks).TotalSeconds;

                if (_Unbalance3SecAggregation10MinStart != null)
                {
                    _Unbalance3SecAggregation = (AggregationData)_Unbalance3SecAggregation10MinStart.Clone();
                    _Unbalance3SecAggregation10MinStart = null;
                }
                else
                {
                    _Unbalance3SecAggregation.Clear();
                }

                _SummaryDataUnbalance3SecAggregation.SummUp(AggregationValue, AggregationDurationSeconds);
                _SummaryDataUnbalance3SecAggregation.AddStartAndEndTimeStamp(AggregationStartTime,
                                                                                    AggregationEndTime);
            }
        }

        #endregion

        #region Unbalance 10 min Aggregation

        /// <summary>
        /// The first call creates the 10-minute unbalance group and summary and turns on the
        /// unbalance calculation.
        /// </summary>
        public void InitializeSummaryUnbalance10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (!_IsUnbalance10MinAggregationNeeded)
            {
                _SummaryDataUnbalance10MinAggregation = new SummaryDataAggregation(AvgType);
                _Unbalance10MinAggregation = new RMSTenMinutesAggregation();
                _IsUnbalance10MinAggregationNeeded = true;
                _IsUnbalanceNeeded = true;

                delegate_SummUpAggregationParameters AggregationFunction = new delegate_SummUpAggregationParameters(SummUpUnbalance10MinAggregation);
                _AggregationDelegetas.Add(AggregationFunction);
            }
            _SummaryDataUnbalance10MinAggregation.Clear();
            _SummaryDataUnbalance10MinAggregation.AddAttribute(Attribute);
        }

        /// <summary>
        /// The reporting steps match the other 10-minute paths: check the summary is empty, copy
        /// the values, clear the group, then feed the summary.
        /// </summary>
        private void SummUpUnbalance10MinAggregation()
        {
            if (_Unbalance10MinAggregation.IsGroupFull ||  (_DoFlush && !_Unbalance10MinAggregation.IsEmpty))
            {
                if (_SummaryDataUnbalance10MinAggregation.IsEmpty)
                {
                    if (_Unbalance10MinAggregation.Flagd == FENROBEX.Server.Common.Data.Codes.CodesFlaged.MissingCycles)
                    {
                        _SummaryDataUnbalance10MinAggregation.Status = SummaryStatus.PartialData;
                    }
                    _Unbalance10MinAggregation.Aggregate();
                    double AggregationValue = _Unbalance10MinAggregation.AggregationValue;
                    long AggregationStartTime = _Unbalance10MinAggregation.StartTime;
                    long AggregationEndTime = _Unbalance10MinAggregation.EndTime;
                    long AggregationDurationTicks = AggregationEndTime - AggregationStartTime;
                    double AggregationDurationSeconds = TimeSpan.FromTicks(AggregationDurationTicks).TotalSeconds;

                    _Unbalance10MinAggregation.Clear();

                    _SummaryDataUnbalance10MinAggregation.SummUp(AggregationValue, AggregationDurationSeconds);
                    _SummaryDataUnbalance10MinAggregation.AddStartAndEndTimeStamp(AggregationStartTime,
                                                                                        AggregationEndTime);
                }
            }
        }

        #endregion

        #region ZeroUnbalance 3 sec Aggregation

        /// <summary>
        /// The first call sets _IsZeroUnbalanceNeeded, which also forces the positive and zero
        /// sequences on in CalculateUnbalance.
        /// </summary>
        public void InitializeSummaryZeroUnbalance3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (!_IsZeroUnbalance3SecAggregationNeeded)
            {
                _SummaryDataZeroUnbalance3SecAggregation = new SummaryDataAggregation(AvgType);
                _ZeroUnbalance3SecAggregation = new RMSThreeSecondsAggregation();
                _ZeroUnbalance3SecAggregation10MinStart = null;
                _IsZeroUnbalance3SecAggregationNeeded = true;
                _IsZeroUnbalanceNeeded = true;

                delegate_SummUpAggregationParameters AggregationFunction = new delegate_SummUpAggregationParameters(SummUpZeroUnbalance3SecAggregation);
                _AggregationDelegetas.Add(AggregationFunction);
            }
            _SummaryDataZeroUnbalance3SecAggregation.Clear();
            _SummaryDataZeroUnbalance3SecAggregation.AddAttribute(Attribute);
        }

        /// <summary>
        /// For WYE voltage every value in this group is 0, so the reported 3-second values are 0 as
        /// well.
        /// </summary>
        private void SummUpZeroUnbalance3SecAggregation()
        {
            if (_ZeroUnbalance3SecAggregation.IsGroupFull || (_DoFlush && !_ZeroUnbalance3SecAggregation.IsEmpty))
            {
                if (_ZeroUnbalance3SecAggregation.Flagd == FENROBEX.Server.Common.Data.Codes.CodesFlaged.MissingCycles)
                {
                    _SummaryDataZeroUnbalance3SecAggregation.Status = SummaryStatus.PartialData;
                }
                _ZeroUnbalance3SecAggregation.Aggregate();
                double AggregationValue = _ZeroUnbalance3SecAggregation.AggregationValue;
                long AggregationStartTime = _ZeroUnbalance3SecAggregation.StartTime;
                long AggregationEndTime = _ZeroUnbalance3SecAggregation.EndTime;
                long AggregationDurationTicks = AggregationEndTime - AggregationStartTime;
                double AggregationDurationSeconds = TimeSpan.FromTicks(AggregationDurationTicks).TotalSeconds;

                if (_ZeroUnbalance3SecAggregation10MinStart != null)
                {
                    _ZeroUnbalance3SecAggregation = (AggregationData)_ZeroUnbalance3SecAggregation10MinStart.Clone();
                    _ZeroUnbalance3SecAggregation10MinStart = null;
                }
                else
                {
                    _ZeroUnbalance3SecAggregation.Clear();
                }

                _SummaryDataZeroUnbalance3SecAggregation.SummUp(AggregationValue, AggregationDurationSeconds);
                _SummaryDataZeroUnbalance3SecAggregation.AddStartAndEndTimeStamp(AggregationStartTime,
                                                                                    AggregationEndTime);
            }
        }

        #endregion

        #region ZeroUnbalance 10 min Aggregation

        /// <summary>
        /// The first call creates the 10-minute zero unbalance group and summary and registers its
        /// callback.
        /// </summary>
        public void InitializeSummaryZeroUnbalance10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (!_IsZeroUnbalance10MinAggregationNeeded)
            {
                _SummaryDataZeroUnbalance10MinAggregation = new SummaryDataAggregation(AvgType);
                _ZeroUnbalance10MinAggregation = new RMSTenMinutesAggregation();
                _IsZeroUnbalance10MinAggregationNeeded = true;
                _IsZeroUnbalanceNeeded = true;

                delegate_SummUpAggregationParameters AggregationFunction = new delegate_SummUpAggregationParameters(SummUpZeroUnbalance10MinAggregation);
                _AggregationDelegetas.Add(AggregationFunction);
            }
            _SummaryDataZeroUnbalance10MinAggregation.Clear();
            _SummaryDataZeroUnbalance10MinAggregation.AddAttribute(Attribute);
        }

        /// <summary>
        /// Only the first full or flushed group is reported while the summary holds a value.
        /// </summary>
        private void SummUpZeroUnbalance10MinAggregation()
        {
            if (_ZeroUnbalance10MinAggregation.IsGroupFull || (_DoFlush && !_ZeroUnbalance10MinAggregation.IsEmpty))
            {
                if (_SummaryDataZeroUnbalance10MinAggregation.IsEmpty)
                {
                    if (_ZeroUnbalance10MinAggregation.Flagd == FENROBEX.Server.Common.Data.Codes.CodesFlaged.MissingCycles)
                    {
                        _SummaryDataZeroUnbalance10MinAggregation.Status = SummaryStatus.PartialData;
                    }
                    _ZeroUnbalance10MinAggregation.Aggregate();
                    double AggregationValue = _ZeroUnbalance10MinAggregation.AggregationValue;
                    long AggregationStartTime = _ZeroUnbalance10MinAggregation.StartTime;
                    long AggregationEndTime = _ZeroUnbalance10MinAggregation.EndTime;
                    long AggregationDurationTicks = AggregationEndTime - AggregationStartTime;
                    double AggregationDurationSeconds = TimeSpan.FromTicks(AggregationDurationTicks).TotalSeconds;

                    _ZeroUnbalance10MinAggregation.Clear();

                    _SummaryDataZeroUnbalance10MinAggregation.SummUp(AggregationValue, AggregationDurationSeconds);
                    _SummaryDataZeroUnbalance10MinAggregation.AddStartAndEndTimeStamp(AggregationStartTime,
                                                                                        AggregationEndTime);
                }
            }
        }

        #endregion

        #endregion SummUp Aggregation parameters

        #endregion initialize methods

        #region public get-set

        #region SummUp base parameters
        
        /// <summary>
        /// Each summary getter returns null until its Initialize method has been called.
        /// </summary>
        public SummaryDataClassA SummaryPositiveSequence
        {
            get { return _SummaryDataPosistiveSequence; }
        }

        public SummaryDataClassA SummaryNegativeSequence
        {
            get { return _SummaryDataNegativeSequence; }
        }

        public SummaryDataClassA SummaryZeroSequence
        {
            get { return _SummaryDataZeroSequence; }
        }

        public SummaryDataClassA SummaryUnbalance
        {
            get { return _SummaryDataUnbalance; }
        }

        public SummaryDataClassA SummaryZeroUnbalance
        {
            get { return _SummaryDataZeroUnbalance; }
        }

        #endregion SummUp base parameters
        
        #region SummUp Aggregation parameters

        /// <summary>
        /// These return null until the matching aggregation Initialize call. The 10-minute
        /// summaries hold at most one value until they are cleared.
        /// </summary>
        public SummaryDataAggregation SummaryPositiveSequence3SecAggregation
        {
            get { return _SummaryDataPositiveSequence3SecAggregation; }
        }

        public SummaryDataAggregation SummaryPositiveSequence10MinAggregation
        {
            get { return _SummaryDataPositiveSequence10MinAggregation; }
        }

        public SummaryDataAggregation SummaryNegativeSequence3SecAggregation
        {
            get { return _SummaryDataNegativeSequence3SecAggregation; }
        }

        public SummaryDataAggregation SummaryNegativeSequence10MinAggregation
        {
            get { return _SummaryDataNegativeSequence10MinAggregation; }
        }

        public SummaryDataAggregation SummaryZeroSequence3SecAggregation
        {
            get { return _SummaryDataZeroSequence3SecAggregation; }
        }

        public SummaryDataAggregation SummaryZeroSequence10MinAggregation
        {
            get { return _SummaryDataZeroSequence10MinAggregation; }
        }

        public SummaryDataAggregation SummaryUnbalance3SecAggregation
        {
            get { return _SummaryDataUnbalance3SecAggregation; }
        }

        public SummaryDataAggregation SummaryUnbalance10MinAggregation
        {
            get { return _SummaryDataUnbalance10MinAggregation; }
        }

        public SummaryDataAggregation SummaryZeroUnbalance3SecAggregation
        {
            get { return _SummaryDataZeroUnbalance3SecAggregation; }
        }

        public SummaryDataAggregation SummaryZeroUnbalance10MinAggregation
        {
            get { return _SummaryDataZeroUnbalance10MinAggregation; }
        }

        #endregion SummUp Aggregation parameters

        #endregion public get-set

        #region not GA methods and parameters

        /// <summary>
        /// The durations are compared for exact equality, so any difference between the phases
        /// throws instead of being rounded away.
        /// </summary>
        public override long CurrentGroupDuration
        {
            get {
                // Mixed group durations would make the per-phase phasors cover different windows,
                // so this throws rather than combining them.
                if (!_IsNotRightTopology)
                {
                    if (_L1.CurrentGroupDuration != _L2.CurrentGroupDuration || _L2.CurrentGroupDuration != _L3.CurrentGroupDuration)
                    {
                        throw new Exception("All three phases must have the same group duration");
                    }
                }

                return _L1.CurrentGroupDuration;
            }
        }

        public override double CurrentGroupDurationInSeconds
        {
            get {
                // With a single phase there is nothing to compare, and the duration of L1 is used
                // directly.
                if (!_IsNotRightTopology)
                {
                    // These are doubles compared with !=, so only identical values pass. Two
                    // phases whose durations differ in the last bit will throw.
                    if (_L1.CurrentGroupDurationInSeconds != _L2.CurrentGroupDurationInSeconds || _L2.CurrentGroupDurationInSeconds != _L3.CurrentGroupDurationInSeconds)
                    {
                        throw new Exception("All three phases must have the same group duration");
                    }
                }

                return _L1.CurrentGroupDurationInSeconds;
            }
        }

        /// <summary>
        /// Both sets start empty, and only the Initialize methods add to them.
        /// </summary>
        private void InitializeDelegates()
        {
            // These are called only from the constructors, so the sets exist before any Initialize
            // method adds to them.
            _BaseDelegetas = new HashSet<delegate_SummUpBaseParameters>();
            _AggregationDelegetas = new HashSet<delegate_SummUpAggregationParameters>();
        }

        #endregion not GA methods and parameters

        #region delegates

        /// <summary>
        /// This is the signature used for aggregation summaries. They read their own groups, so no
        /// duration is passed.
        /// </summary>
        private delegate void delegate_SummUpAggregationParameters();
        /// <summary>
        /// This is the signature used for base summaries, which weigh each value by the duration of
        /// the current group in seconds.
        /// </summary>
        private delegate void delegate_SummUpBaseParameters(double Duration);

        #endregion delegates
    }
}
