using System;
using System.Collections.Generic;

namespace FENROBEX.Node.MathTools.ClassA
{
    /// <summary>
    /// This class is for running agregation per phase
    /// </summary>
    public class AggregationCollection
    {
        /// <summary>
        /// The public fields and the properties below refer to the same state, so writing either
        /// one changes what the other returns.
        /// </summary>
        public bool _DoFlush;
        public bool _Found10MinDataForAggregation;
        public int _MaxNumberOfHarmonics;
        public double _CurrentMinimumNominalPercentage;

        // RMS
        protected bool _IsRMS3SecAggregationNeeded;
        protected bool _IsRMS10MinAggregationNeeded;
        // THD
        protected bool _IsTHD3SecAggregationNeeded;
        protected bool _IsTHD10MinAggregationNeeded;
        // K-FACTOR
        protected bool _IsKFactor3SecAggregationNeeded;
        protected bool _IsKFactor10MinAggregationNeeded;
        // CrestFactor
        protected SummaryDataAggregation _SummaryDataCrestFactor3SecAggregation;
        public SummaryDataAggregation SummaryCrestFactor3SecAggregation { get { return _SummaryDataCrestFactor3SecAggregation; } }
        protected bool _IsCrestFactor3SecAggregationNeeded;
        protected SummaryDataAggregation _SummaryDataCrestFactor10MinAggregation;
        public SummaryDataAggregation SummaryCrestFactor10MinAggregation { get { return _SummaryDataCrestFactor10MinAggregation; } }
        protected bool _IsCrestFactor10MinAggregationNeeded;
        // Under Deviation
        protected SummaryDataAggregation _SummaryDataUnderDeviation3SecAggregation;
        public SummaryDataAggregation SummaryUnderDeviation3SecAggregation { get { return _SummaryDataUnderDeviation3SecAggregation; } }
        protected bool _IsUnderDeviation3SecAggregationNeeded;
        protected SummaryDataAggregation _SummaryDataUnderDeviation10MinAggregation;
        public SummaryDataAggregation SummaryUnderDeviation10MinAggregation { get { return _SummaryDataUnderDeviation10MinAggregation; } }
        protected bool _IsUnderDeviation10MinAggregationNeeded;
        // Over deviation
        protected SummaryDataAggregation _SummaryDataOverDeviation3SecAggregation;
        public SummaryDataAggregation SummaryOverDeviation3SecAggregation { get { return _SummaryDataOverDeviation3SecAggregation; } }
        protected bool _IsOverDeviation3SecAggregationNeeded;
        protected SummaryDataAggregation _SummaryDataOverDeviation10MinAggregation;
        public SummaryDataAggregation SummaryOverDeviation10MinAggregation { get { return _SummaryDataOverDeviation10MinAggregation; } }
        protected bool _IsOverDeviation10MinAggregationNeeded;

        // Harmonic Group
        protected Dictionary<int, SummaryDataAggregation> _SummaryDataHarmonicGroupRMS3SecAggregation;
        /// <summary>
        /// The lookup throws ArgumentException for a harmonic number that has no entry. The
        /// dictionary is not created in this class, so it must be assigned before any accessor is
        /// called.
        /// </summary>
        public SummaryDataAggregation SummaryDataHarmonicGroupRMS3SecAggregation(int HarmonicNumber)
        {
            // ContainsKey is checked first so that a missing harmonic raises ArgumentException
            // naming the number, instead of the KeyNotFoundException the indexer would throw.
            if (!_SummaryDataHarmonicGroupRMS3SecAggregation.ContainsKey(HarmonicNumber))
                throw new ArgumentException("The harmonic " + HarmonicNumber + " was not initialized");

            return _SummaryDataHarmonicGroupRMS3SecAggregation[HarmonicNumber];
        }

        protected bool _IsHarmonicGroupRMS3SecAggregationNeeded;
        protected Dictionary<int, SummaryDataAggregation> _SummaryDataHarmonicGroupRMS10MinAggregation;
        public SummaryDataAggregation SummaryDataHarmonicGroupRMS10MinAggregation(int HarmonicNumber)
        {
            if (!_SummaryDataHarmonicGroupRMS10MinAggregation.ContainsKey(HarmonicNumber))
                throw new ArgumentException("The harmonic " + HarmonicNumber + " was not initialized");

            return _SummaryDataHarmonicGroupRMS10MinAggregation[HarmonicNumber];
        }

        protected bool _IsHarmonicGroupRMS10MinAggregationNeeded;
        // Harmonic SubGroup
        protected Dictionary<int, SummaryDataAggregation> _SummaryDataHarmonicSubGroupRMS3SecAggregation;
        public SummaryDataAggregation SummaryDataHarmonicSubGroupRMS3SecAggregation(int HarmonicNumber)
        {
            if (!_SummaryDataHarmonicSubGroupRMS3SecAggregation.ContainsKey(HarmonicNumber))
                throw new ArgumentException("The harmonic " + HarmonicNumber + " was not initialized");

            return _SummaryDataHarmonicSubGroupRMS3SecAggregation[HarmonicNumber];
        }

        protected bool _IsHarmonicSubGroupRMS3SecAggregationNeeded;
        protected Dictionary<int, SummaryDataAggregation> _SummaryDataHarmonicSubGroupRMS10MinAggregation;
        public SummaryDataAggregation SummaryDataHarmonicSubGroupRMS10MinAggregation(int HarmonicNumber)
        {
            if (!_SummaryDataHarmonicSubGroupRMS10MinAggregation.ContainsKey(HarmonicNumber))
                throw new ArgumentException("The harmonic " + HarmonicNumber + " was not initialized");

            return _SummaryDataHarmonicSubGroupRMS10MinAggregation[HarmonicNumber];
        }

        protected bool _IsHarmonicSubGroupRMS10MinAggregationNeeded;

        // Harmonic Group RMS Percentage
        protected Dictionary<int, SummaryDataAggregation> _SummaryDataHarmonicGroupRMSPercentage3SecAggregation;
        public SummaryDataAggregation SummaryDataHarmonicGroupRMSPercentage3SecAggregation(int HarmonicNumber)
        {
            if (!_SummaryDataHarmonicGroupRMSPercentage3SecAggregation.ContainsKey(HarmonicNumber))
                throw new ArgumentException("The harmonic " + HarmonicNumber + " was not initialized");

            return _SummaryDataHarmonicGroupRMSPercentage3SecAggregation[HarmonicNumber];
        }

        protected bool _IsHarmonicGroupRMSPercentage3SecAggregationNeeded;
        protected Dictionary<int, SummaryDataAggregation> _SummaryDataHarmonicGroupRMSPercentage10MinAggregation;
        public SummaryDataAggregation SummaryDataHarmonicGroupRMSPercentage10MinAggregation(int HarmonicNumber)
        {
            if (!_SummaryDataHarmonicGroupRMSPercentage10MinAggregation.ContainsKey(HarmonicNumber))
                throw new ArgumentException("The harmonic " + HarmonicNumber + " was not initialized");

            return _SummaryDataHarmonicGroupRMSPercentage10MinAggregation[HarmonicNumber];
        }

        protected bool _IsHarmonicGroupRMSPercentage10MinAggregationNeeded;

        // Harmonic SubGroup RMS Percentage
        protected Dictionary<int, SummaryDataAggregation> _SummaryDataHarmonicSubGroupRMSPercentage3SecAggregation;
        public SummaryDataAggregation SummaryDataHarmonicSubGroupRMSPercentage3SecAggregation(int HarmonicNumber)
        {
            if (!_SummaryDataHarmonicSubGroupRMSPercentage3SecAggregation.ContainsKey(HarmonicNumber))
                throw new ArgumentException("The harmonic " + HarmonicNumber + " was not initialized");

            return _SummaryDataHarmonicSubGroupRMSPercentage3SecAggregation[HarmonicNumber];
        }

        protected bool _IsHarmonicSubGroupRMSPercentage3SecAggregationNeeded;
        protected Dictionary<int, SummaryDataAggregation> _SummaryDataHarmonicSubGroupRMSPercentage10MinAggregation;
        public SummaryDataAggregation SummaryDataHarmonicSubGroupRMSPercentage10MinAggregation(int HarmonicNumber)
        {
            if (!_SummaryDataHarmonicSubGroupRMSPercentage10MinAggregation.ContainsKey(HarmonicNumber))
                throw new ArgumentException("The harmonic " + HarmonicNumber + " was not initialized");

            return _SummaryDataHarmonicSubGroupRMSPercentage10MinAggregation[HarmonicNumber];
        }

        protected bool _IsHarmonicSubGroupRMSPercentage10MinAggregationNeeded;

        // Harmonics
        protected SummaryDataHarmonicAggregation _SummaryDataHarmonicGroupAllRMS3SecAggregation;
        public SummaryDataHarmonicAggregation SummaryDataHarmonicGroupAllRMS3SecAggregation { get { return _SummaryDataHarmonicGroupAllRMS3SecAggregation; } }
        protected SummaryDataHarmonicAggregation _SummaryDataHarmonicGroupAllRMS10MinAggregation;
        public SummaryDataHarmonicAggregation SummaryDataHarmonicGroupAllRMS10MinAggregation { get { return _SummaryDataHarmonicGroupAllRMS10MinAggregation; } }
        protected SummaryDataHarmonicAggregation _SummaryDataHarmonicSubGroupAllRMS3SecAggregation;
        public SummaryDataHarmonicAggregation SummaryDataHarmonicSubGroupAllRMS3SecAggregation { get { return _SummaryDataHarmonicSubGroupAllRMS3SecAggregation; } }
        protected SummaryDataHarmonicAggregation _SummaryDataHarmonicSubGroupAllRMS10MinAggregation;
        public SummaryDataHarmonicAggregation SummaryDataHarmonicSubGroupAllRMS10MinAggregation { get { return _SummaryDataHarmonicSubGroupAllRMS10MinAggregation; } }
        protected SummaryDataHarmonicAggregation _SummaryDataHarmonicGroupAllRMSPercentage3SecAggregation;
        public SummaryDataHarmonicAggregation SummaryDataHarmonicGroupAllRMSPercentage3SecAggregation { get { return _SummaryDataHarmonicGroupAllRMSPercentage3SecAggregation; } }
        protected SummaryDataHarmonicAggregation _SummaryDataHarmonicGroupAllRMSPercentage10MinAggregation;
        public SummaryDataHarmonicAggregation SummaryDataHarmonicGroupAllRMSPercentage10MinAggregation { get { return _SummaryDataHarmonicGroupAllRMSPercentage10MinAggregation; } }
        protected SummaryDataHarmonicAggregation _SummaryDataHarmonicSubGroupAllRMSPercentage3SecAggregation;
        public SummaryDataHarmonicAggregation SummaryDataHarmonicSubGroupAllRMSPercentage3SecAggregation { get { return _SummaryDataHarmonicSubGroupAllRMSPercentage3SecAggregation; } }
        protected SummaryDataHarmonicAggregation _SummaryDataHarmonicSubGroupAllRMSPercentage10MinAggregation;
        public SummaryDataHarmonicAggregation SummaryDataHarmonicSubGroupAllRMSPercentage10MinAggregation { get { return _SummaryDataHarmonicSubGroupAllRMSPercentage10MinAggregation; } }

        // InterHarmonics
        protected Dictionary<int, SummaryDataAggregation> _SummaryDataInterHarmonic3SecAggregation;
        protected Dictionary<int, SummaryDataAggregation> _SummaryDataInterHarmonic10MinAggregation;
        protected Dictionary<int, SummaryDataAggregation> _SummaryDataInterHarmonicGroupRMS3SecAggregation;
        /// <summary>
        /// The interharmonic accessors follow the same rule as the harmonic ones. Their error text
        /// also says "harmonic", even though the key is an interharmonic number.
        /// </summary>
        public SummaryDataAggregation SummaryDataInterHarmonic3SecAggregation(int InterHarmonicNumber)
        {
            if (!_SummaryDataInterHarmonic3SecAggregation.ContainsKey(InterHarmonicNumber))
                throw new ArgumentException("The harmonic " + InterHarmonicNumber + " was not initialized");

            return _SummaryDataInterHarmonic3SecAggregation[InterHarmonicNumber];
        }

        public SummaryDataAggregation SummaryDataInterHarmonic10MinAggregation(int InterHarmonicNumber)
        {
            if (!_SummaryDataInterHarmonic10MinAggregation.ContainsKey(InterHarmonicNumber))
                throw new ArgumentException("The harmonic " + InterHarmonicNumber + " was not initialized");

            return _SummaryDataInterHarmonic10MinAggregation[InterHarmonicNumber];
        }

        protected bool _IsInterHarmonicGroupRMS3SecAggregationNeeded;
        protected Dictionary<int, SummaryDataAggregation> _SummaryDataInterHarmonicGroupRMS10MinAggregation;
        /// <summary>
        /// This reads the interharmonic group RMS dictionary, although the method name leaves out
        /// "RMS".
        /// </summary>
        public SummaryDataAggregation SummaryDataInterHarmonicGroup3SecAggregation(int InterHarmonicNumber)
        {
            if (!_SummaryDataInterHarmonicGroupRMS3SecAggregation.ContainsKey(InterHarmonicNumber))
                throw new ArgumentException("The harmonic " + InterHarmonicNumber + " was not initialized");

            return _SummaryDataInterHarmonicGroupRMS3SecAggregation[InterHarmonicNumber];
        }

        public SummaryDataAggregation SummaryDataInterHarmonicGroup10MinAggregation(int InterHarmonicNumber)
        {
            if (!_SummaryDataInterHarmonicGroupRMS10MinAggregation.ContainsKey(InterHarmonicNumber))
                throw new ArgumentException("The harmonic " + InterHarmonicNumber + " was not initialized");

            return _SummaryDataInterHarmonicGroupRMS10MinAggregation[InterHarmonicNumber];
        }

        protected bool _IsInterHarmonicGroupRMS10MinAggregationNeeded;
        protected Dictionary<int, SummaryDataAggregation> _SummaryDataInterHarmonicSubGroupRMS3SecAggregation;
        public SummaryDataAggregation SummaryDataInterHarmonicSubGroup3SecAggregation(int InterHarmonicNumber)
        {
            if (!_SummaryDataInterHarmonicSubGroupRMS3SecAggregation.ContainsKey(InterHarmonicNumber))
                throw new ArgumentException("The harmonic " + InterHarmonicNumber + " was not initialized");

            return _SummaryDataInterHarmonicSubGroupRMS3SecAggregation[InterHarmonicNumber];
        }

        protected bool _IsInterHarmonicSubGroupRMS3SecAggregationNeeded;
        protected Dictionary<int, SummaryDataAggregation> _SummaryDataInterHarmonicSubGroupRMS10MinAggregation;
        public SummaryDataAggregation SummaryDataInterHarmonicSubGroup10MinAggregation(int InterHarmonicNumber)
        {
            if (!_SummaryDataInterHarmonicSubGroupRMS10MinAggregation.ContainsKey(InterHarmonicNumber))
                throw new ArgumentException("The harmonic " + InterHarmonicNumber + " was not initialized");

            return _SummaryDataInterHarmonicSubGroupRMS10MinAggregation[InterHarmonicNumber];
        }

        protected bool _IsInterHarmonicSubGroupRMS10MinAggregationNeeded;

        // InterHarmonics
        protected SummaryDataHarmonicAggregation _SummaryDataInterHarmonicAll3SecAggregation;
        public SummaryDataHarmonicAggregation SummaryDataInterHarmonicAll3SecAggregation { get { return _SummaryDataInterHarmonicAll3SecAggregation; } }
        protected SummaryDataHarmonicAggregation _SummaryDataInterHarmonicAll10MinAggregation;
        public SummaryDataHarmonicAggregation SummaryDataInterHarmonicAll10MinAggregation { get { return _SummaryDataInterHarmonicAll10MinAggregation; } }
        protected SummaryDataHarmonicAggregation _SummaryDataInterHarmonicGroupAllRMS3SecAggregation;
        public SummaryDataHarmonicAggregation SummaryDataInterHarmonicGroupAllRMS3SecAggregation { get { return _SummaryDataInterHarmonicGroupAllRMS3SecAggregation; } }
        protected SummaryDataHarmonicAggregation _SummaryDataInterHarmonicGroupAllRMS10MinAggregation;
        public SummaryDataHarmonicAggregation SummaryDataInterHarmonicGroupAllRMS10MinAggregation { get { return _SummaryDataInterHarmonicGroupAllRMS10MinAggregation; } }
        protected SummaryDataHarmonicAggregation _SummaryDataInterHarmonicSubGroupAllRMS3SecAggregation;
        public SummaryDataHarmonicAggregation SummaryDataInterHarmonicSubGroupAllRMS3SecAggregation { get { return _SummaryDataInterHarmonicSubGroupAllRMS3SecAggregation; } }
        protected SummaryDataHarmonicAggregation _SummaryDataInterHarmonicSubGroupAllRMS10MinAggregation;
        public SummaryDataHarmonicAggregation SummaryDataInterHarmonicSubGroupAllRMS10MinAggregation { get { return _SummaryDataInterHarmonicSubGroupAllRMS10MinAggregation; } }

        /// <summary>
        /// The frequency is averaged over 10 seconds, unlike the other results, which use 3-second
        /// and 10-minute intervals.
        /// </summary>
        protected SummaryDataAggregation _SummaryDataFrequency10SecAvg;
        public SummaryDataAggregation SummaryFrequency10SecAvg { get { return _SummaryDataFrequency10SecAvg; } }

        public bool DoFlush
        {
            get { return _DoFlush; }
            set { _DoFlush = value; }
        }

        public bool Found10MinDataForAggregation
        {
            get { return _Found10MinDataForAggregation; }
            set { _Found10MinDataForAggregation = value; }
        }

        /// <summary>
        /// This property exposes _MaxNumberOfHarmonics. Nothing in this class uses it to size or
        /// limit the harmonic dictionaries.
        /// </summary>
        public int MaxNumberOFHarmonics
        {
            get { return _MaxNumberOfHarmonics; }
            set { _MaxNumberOfHarmonics = value; }
        }

        /// <summary>
        /// This value is stored only. CheckPercentageFromNominal takes its threshold as an argument
        /// and does not read this field.
        /// </summary>
        public double CurrentMinimumNominalPercentage
        {
            get { return _CurrentMinimumNominalPercentage; }
            set { _CurrentMinimumNominalPercentage = value; }
        }

        /// <summary>
        /// A HashSet keeps each delegate only once, so adding the same method on the same target
        /// twice runs it only once. The iteration order of a HashSet is not defined, so the
        /// delegates must not depend on running in any order.
        /// </summary>
        public HashSet<delegate_SummUpAggregationParameters> _AggregationDelegetas;
        public delegate void delegate_SummUpAggregationParameters();

        /// <summary>
        /// Only the flush flag, the needed flags and the delegate set are reset. The summary
        /// objects, the dictionaries, _Found10MinDataForAggregation, _MaxNumberOfHarmonics and
        /// _CurrentMinimumNominalPercentage keep their values.
        /// </summary>
        public void InitializeAggregationData()
        {
            // The flush flag is cleared first so that no flush request survives into the new
            // aggregation cycle.
            _DoFlush = false;
            // The flags are reset before the delegates, so no aggregation is marked as needed
            // until something sets it again after this call.
            InitializeNeededFlags();
            InitializeDelegates();
        }

        /// <summary>
        /// Every needed flag is set to false here. A new aggregation flag must be added to this
        /// list, or it keeps its old value across re-initialization.
        /// </summary>
        private void InitializeNeededFlags()
        {
            _IsRMS3SecAggregationNeeded = false;
            _IsRMS10MinAggregationNeeded = false;
            _IsTHD3SecAggregationNeeded = false;
            _IsTHD10MinAggregationNeeded = false;
            _IsKFactor3SecAggregationNeeded = false;
            _IsKFactor10MinAggregationNeeded = false;
            _IsCrestFactor3SecAggregationNeeded = false;
            _IsCrestFactor10MinAggregationNeeded = false;
            _IsUnderDeviation3SecAggregationNeeded = false;
            _IsUnderDeviation10MinAggregationNeeded = false;
            _IsOverDeviation3SecAggregationNeeded = false;
            _IsOverDeviation10MinAggregationNeeded = false;
            _IsHarmonicGroupRMS3SecAggregationNeeded = false;
            _IsHarmonicGroupRMS10MinAggregationNeeded = false;
            _IsHarmonicSubGroupRMS3SecAggregationNeeded = false;
            _IsHarmonicSubGroupRMS10MinAggregationNeeded = false;
            _IsHarmonicGroupRMSPercentage10MinAggregationNeeded = false;
            _IsHarmonicGroupRMSPercentage3SecAggregationNeeded = false;
            _IsHarmonicSubGroupRMSPercentage10MinAggregationNeeded = false;
            _IsHarmonicSubGroupRMSPercentage3SecAggregationNeeded = false;
            _IsInterHarmonicGroupRMS3SecAggregationNeeded = false;
            _IsInterHarmonicGroupRMS10MinAggregationNeeded = false;
            _IsInterHarmonicSubGroupRMS3SecAggregationNeeded = false;
            _IsInterHarmonicSubGroupRMS10MinAggregationNeeded = false;
        }

        private void InitializeDelegates()
        {
            // This replaces the set rather than clearing it, so every delegate registered before
            // re-initialization is dropped. Callers must register again after
            // InitializeAggregationData.
            _AggregationDelegetas = new HashSet<delegate_SummUpAggregationParameters>();
        }

        /// <summary>
        /// Will return 0 if the value is less than certain percentage from the nominal
        /// </summary>
        public double CheckPercentageFromNominal(double Value, double PercentageNominal)
        {
            // The threshold is compared as an absolute value in the same unit as Value, not as a
            // percentage, so the caller must scale it first. For example, with a nominal of 230
            // and 5 %, pass 11.5: a reading of -10 returns 0 and a reading of 12 returns 12.
            if (Math.Abs(Value) < PercentageNominal)
                return 0;
            else
                return Value;
        }
    }
}
