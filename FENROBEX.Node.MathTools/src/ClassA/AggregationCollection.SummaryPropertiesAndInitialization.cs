/*
 * Exposes the per-phase summary aggregation objects, each kept in a 3-second and a 10-minute
 * version. Single-value aggregations and whole-spectrum harmonic or interharmonic aggregations are
 * returned directly from their fields. Single harmonic or interharmonic entries are looked up by
 * number in dictionaries and raise ArgumentException when the number has no entry.
 * InitializeAggregationData resets the flush flag, clears every aggregation-needed flag and starts
 * an empty delegate set, so a caller can then re-enable only the aggregations it needs.
 * CheckPercentageFromNominal zeroes values whose magnitude falls below a given threshold.
 */
using System;
using System.Collections.Generic;

namespace FENROBEX.Node.MathTools.ClassA
{
    /// <summary>
    /// This class is for running agregation per phase
    /// </summary>
    public partial class AggregationCollection
    {

        // RMS
        // THD
        // K-FACTOR
        // CrestFactor
        public SummaryDataAggregation SummaryCrestFactor3SecAggregation { get { return _SummaryDataCrestFactor3SecAggregation; } }
        /// <summary>
        /// Each measure comes as a pair with the same shape, a 3-second and a 10-minute
        /// aggregation, and these getters hand back the stored reference without creating or
        /// copying it.
        /// </summary>
        public SummaryDataAggregation SummaryCrestFactor10MinAggregation { get { return _SummaryDataCrestFactor10MinAggregation; } }
        // Under Deviation
        public SummaryDataAggregation SummaryUnderDeviation3SecAggregation { get { return _SummaryDataUnderDeviation3SecAggregation; } }
        public SummaryDataAggregation SummaryUnderDeviation10MinAggregation { get { return _SummaryDataUnderDeviation10MinAggregation; } }
        // Over deviation
        public SummaryDataAggregation SummaryOverDeviation3SecAggregation { get { return _SummaryDataOverDeviation3SecAggregation; } }
        public SummaryDataAggregation SummaryOverDeviation10MinAggregation { get { return _SummaryDataOverDeviation10MinAggregation; } }

        // Harmonic Group
        /// <summary>
        /// The lookup throws ArgumentException for a harmonic number that has no entry. The
        /// dictionary is not created in this class, so it must be assigned before any accessor is
        /// called.
        /// </summary>
        public SummaryDataAggregation SummaryDataHarmonicGroupRMS3SecAggregation(int HarmonicNumber)
        {
            // The explicit ContainsKey check replaces the dictionary's KeyNotFoundException with
            // an ArgumentException that names the requested number; for example, asking for
            // harmonic 7 when only 1 to 5 were added fails with "The harmonic 7 was not
            // initialized". The key is then looked up a second time to return the entry.
            if (!_SummaryDataHarmonicGroupRMS3SecAggregation.ContainsKey(HarmonicNumber))
                throw new ArgumentException("The harmonic " + HarmonicNumber + " was not initialized");

            return _SummaryDataHarmonicGroupRMS3SecAggregation[HarmonicNumber];
        }

        /// <summary>
        /// Same pattern as the 3-second lookup, but against the 10-minute group dictionary, so a
        /// harmonic can exist in one window's dictionary and be missing from the other.
        /// </summary>
        public SummaryDataAggregation SummaryDataHarmonicGroupRMS10MinAggregation(int HarmonicNumber)
        {
            if (!_SummaryDataHarmonicGroupRMS10MinAggregation.ContainsKey(HarmonicNumber))
                throw new ArgumentException("The harmonic " + HarmonicNumber + " was not initialized");

            return _SummaryDataHarmonicGroupRMS10MinAggregation[HarmonicNumber];
        }

        // Harmonic SubGroup
        public SummaryDataAggregation SummaryDataHarmonicSubGroupRMS3SecAggregation(int HarmonicNumber)
        {
            if (!_SummaryDataHarmonicSubGroupRMS3SecAggregation.ContainsKey(HarmonicNumber))
                throw new ArgumentException("The harmonic " + HarmonicNumber + " was not initialized");

            return _SummaryDataHarmonicSubGroupRMS3SecAggregation[HarmonicNumber];
        }

        public SummaryDataAggregation SummaryDataHarmonicSubGroupRMS10MinAggregation(int HarmonicNumber)
        {
            if (!_SummaryDataHarmonicSubGroupRMS10MinAggregation.ContainsKey(HarmonicNumber))
                throw new ArgumentException("The harmonic " + HarmonicNumber + " was not initialized");

            return _SummaryDataHarmonicSubGroupRMS10MinAggregation[HarmonicNumber];
        }


        // Harmonic Group RMS Percentage
        public SummaryDataAggregation SummaryDataHarmonicGroupRMSPercentage3SecAggregation(int HarmonicNumber)
        {
            if (!_SummaryDataHarmonicGroupRMSPercentage3SecAggregation.ContainsKey(HarmonicNumber))
                throw new ArgumentException("The harmonic " + HarmonicNumber + " was not initialized");

            return _SummaryDataHarmonicGroupRMSPercentage3SecAggregation[HarmonicNumber];
        }

        public SummaryDataAggregation SummaryDataHarmonicGroupRMSPercentage10MinAggregation(int HarmonicNumber)
        {
            if (!_SummaryDataHarmonicGroupRMSPercentage10MinAggregation.ContainsKey(HarmonicNumber))
                throw new ArgumentException("The harmonic " + HarmonicNumber + " was not initialized");

            return _SummaryDataHarmonicGroupRMSPercentage10MinAggregation[HarmonicNumber];
        }


        // Harmonic SubGroup RMS Percentage
        public SummaryDataAggregation SummaryDataHarmonicSubGroupRMSPercentage3SecAggregation(int HarmonicNumber)
        {
            if (!_SummaryDataHarmonicSubGroupRMSPercentage3SecAggregation.ContainsKey(HarmonicNumber))
                throw new ArgumentException("The harmonic " + HarmonicNumber + " was not initialized");

            return _SummaryDataHarmonicSubGroupRMSPercentage3SecAggregation[HarmonicNumber];
        }

        public SummaryDataAggregation SummaryDataHarmonicSubGroupRMSPercentage10MinAggregation(int HarmonicNumber)
        {
            if (!_SummaryDataHarmonicSubGroupRMSPercentage10MinAggregation.ContainsKey(HarmonicNumber))
                throw new ArgumentException("The harmonic " + HarmonicNumber + " was not initialized");

            return _SummaryDataHarmonicSubGroupRMSPercentage10MinAggregation[HarmonicNumber];
        }


        // Harmonics
        public SummaryDataHarmonicAggregation SummaryDataHarmonicGroupAllRMS3SecAggregation { get { return _SummaryDataHarmonicGroupAllRMS3SecAggregation; } }
        public SummaryDataHarmonicAggregation SummaryDataHarmonicGroupAllRMS10MinAggregation { get { return _SummaryDataHarmonicGroupAllRMS10MinAggregation; } }
        public SummaryDataHarmonicAggregation SummaryDataHarmonicSubGroupAllRMS3SecAggregation { get { return _SummaryDataHarmonicSubGroupAllRMS3SecAggregation; } }
        public SummaryDataHarmonicAggregation SummaryDataHarmonicSubGroupAllRMS10MinAggregation { get { return _SummaryDataHarmonicSubGroupAllRMS10MinAggregation; } }
        public SummaryDataHarmonicAggregation SummaryDataHarmonicGroupAllRMSPercentage3SecAggregation { get { return _SummaryDataHarmonicGroupAllRMSPercentage3SecAggregation; } }
        public SummaryDataHarmonicAggregation SummaryDataHarmonicGroupAllRMSPercentage10MinAggregation { get { return _SummaryDataHarmonicGroupAllRMSPercentage10MinAggregation; } }
        public SummaryDataHarmonicAggregation SummaryDataHarmonicSubGroupAllRMSPercentage3SecAggregation { get { return _SummaryDataHarmonicSubGroupAllRMSPercentage3SecAggregation; } }
        public SummaryDataHarmonicAggregation SummaryDataHarmonicSubGroupAllRMSPercentage10MinAggregation { get { return _SummaryDataHarmonicSubGroupAllRMSPercentage10MinAggregation; } }

        // InterHarmonics
        /// <summary>
        /// The interharmonic accessors follow the same rule as the harmonic ones. Their error text
        /// also says "harmonic", even though the key is an interharmonic number.
        /// </summary>
        public SummaryDataAggregation SummaryDataInterHarmonic3SecAggregation(int InterHarmonicNumber)
        {
            // This lookup reads the plain interharmonic dictionary, while the Group and SubGroup
            // variants below read the RMS group and subgroup dictionaries.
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

        public SummaryDataAggregation SummaryDataInterHarmonicSubGroup3SecAggregation(int InterHarmonicNumber)
        {
            if (!_SummaryDataInterHarmonicSubGroupRMS3SecAggregation.ContainsKey(InterHarmonicNumber))
                throw new ArgumentException("The harmonic " + InterHarmonicNumber + " was not initialized");

            return _SummaryDataInterHarmonicSubGroupRMS3SecAggregation[InterHarmonicNumber];
        }

        public SummaryDataAggregation SummaryDataInterHarmonicSubGroup10MinAggregation(int InterHarmonicNumber)
        {
            if (!_SummaryDataInterHarmonicSubGroupRMS10MinAggregation.ContainsKey(InterHarmonicNumber))
                throw new ArgumentException("The harmonic " + InterHarmonicNumber + " was not initialized");

            return _SummaryDataInterHarmonicSubGroupRMS10MinAggregation[InterHarmonicNumber];
        }


        // InterHarmonics
        public SummaryDataHarmonicAggregation SummaryDataInterHarmonicAll3SecAggregation { get { return _SummaryDataInterHarmonicAll3SecAggregation; } }
        public SummaryDataHarmonicAggregation SummaryDataInterHarmonicAll10MinAggregation { get { return _SummaryDataInterHarmonicAll10MinAggregation; } }
        public SummaryDataHarmonicAggregation SummaryDataInterHarmonicGroupAllRMS3SecAggregation { get { return _SummaryDataInterHarmonicGroupAllRMS3SecAggregation; } }
        public SummaryDataHarmonicAggregation SummaryDataInterHarmonicGroupAllRMS10MinAggregation { get { return _SummaryDataInterHarmonicGroupAllRMS10MinAggregation; } }
        public SummaryDataHarmonicAggregation SummaryDataInterHarmonicSubGroupAllRMS3SecAggregation { get { return _SummaryDataInterHarmonicSubGroupAllRMS3SecAggregation; } }
        public SummaryDataHarmonicAggregation SummaryDataInterHarmonicSubGroupAllRMS10MinAggregation { get { return _SummaryDataInterHarmonicSubGroupAllRMS10MinAggregation; } }

        /// <summary>
        /// Frequency is exposed only as a 10-second average, with no 3-second or 10-minute pair.
        /// </summary>
        public SummaryDataAggregation SummaryFrequency10SecAvg { get { return _SummaryDataFrequency10SecAvg; } }

        /// <summary>
        /// InitializeAggregationData sets this to false, and the setter stores any value without
        /// other side effects.
        /// </summary>
        public bool DoFlush
        {
            get { return _DoFlush; }
            set { _DoFlush = value; }
        }

        /// <summary>
        /// Nothing in this file resets this flag, so it keeps its value across
        /// InitializeAggregationData calls until a caller sets it.
        /// </summary>
        public bool Found10MinDataForAggregation
        {
            get { return _Found10MinDataForAggregation; }
            set { _Found10MinDataForAggregation = value; }
        }

        /// <summary>
        /// The setter stores the number without validating it, so zero or negative counts are
        /// accepted as given.
        /// </summary>
        public int MaxNumberOFHarmonics
        {
            get { return _MaxNumberOfHarmonics; }
            set { _MaxNumberOfHarmonics = value; }
        }

        /// <summary>
        /// CheckPercentageFromNominal takes its threshold as an argument and does not read this
        /// stored value.
        /// </summary>
        public double CurrentMinimumNominalPercentage
        {
            get { return _CurrentMinimumNominalPercentage; }
            set { _CurrentMinimumNominalPercentage = value; }
        }

        /// <summary>
        /// Parameterless void callback type, used as the element type of the aggregation delegate
        /// set.
        /// </summary>
        public delegate void delegate_SummUpAggregationParameters();

        /// <summary>
        /// The steps run in a fixed order: clear the flush flag, switch every needed flag off, then
        /// replace the delegate set. A second call therefore drops all previously registered
        /// delegates and disables every aggregation until the flags are set again.
        /// </summary>
        public void InitializeAggregationData()
        {
            _DoFlush = false;
            InitializeNeededFlags();
            InitializeDelegates();
        }

        /// <summary>
        /// Sets all 24 needed flags to false, so after initialization no aggregation is marked as
        /// needed for either window.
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
            // A new HashSet replaces any earlier set instead of clearing it. Adding the same
            // delegate instance twice stores it only once.
            _AggregationDelegetas = new HashSet<delegate_SummUpAggregationParameters>();
        }

        /// <summary>
        /// Will return 0 if the value is less than certain percentage from the nominal
        /// </summary>
        public double CheckPercentageFromNominal(double Value, double PercentageNominal)
        {
            // The comparison uses the magnitude, so -0.3 against a threshold of 0.5 returns 0, the
            // same as +0.3. The test is strict, so a value of exactly 0.5 is returned unchanged. A
            // NaN value fails the comparison and is returned as NaN. PercentageNominal is used
            // directly as an absolute bound, so the caller must pass the already scaled threshold.
            if (Math.Abs(Value) < PercentageNominal)
                return 0;
            else
                return Value;
        }
    }
}
