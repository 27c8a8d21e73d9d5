/*
 * Accumulates a stream of measurement blocks into time-windowed aggregation buffers for seven
 * scalar quantities, and dispatches harmonic and inter-harmonic aggregation. NextGroup must be
 * called first for each block: it stores the block in _CurrentData and refreshes the nominal-based
 * values. Calculate then reads the per-quantity "Needed" flags and calls the three-second and
 * ten-minute routines only for the enabled kinds. Each routine pushes the current scalar values,
 * stamped with the block's start and end times, into AggregationData objects. The three-second
 * path also keeps a second buffer that restarts at each ten-minute boundary after the first block,
 * so that values can be tracked from the start of a ten-minute window.
 */
using System.Collections.Generic;
using System.Collections.Concurrent;

namespace FENROBEX.Node.MathTools.ClassA
{
    public partial class AggregationCollection
    {
        protected const int MAX_NUMBER_OF_INTER_HARMONICS = 512;
        /// <summary>
        /// Expressed in percent, not as a fraction: NextGroup divides it by 100, so it stands for
        /// 0.05 % of the nominal value.
        /// </summary>
        protected const double NOMINAL_ZERO_THRESHOLD = 0.05;

        /// <summary>
        /// Block most recently handed to NextGroup. Both aggregation routines read its
        /// IsStartAt10Min flag and StartTime and EndTime, so it is null until NextGroup runs.
        /// Calling Calculate earlier with any flag set throws a NullReferenceException.
        /// </summary>
        private ClassABaseData _CurrentData;

        public bool _DoFlush;
        /// <summary>
        /// NextGroup sets this to true on the first block that starts at a ten-minute boundary.
        /// NextGroup never sets it back to false, so it stays true for later blocks.
        /// </summary>
        public bool _Found10MinDataForAggregation;

        public double _NominalValue;
        public int _MaxNumberOfHarmonics;
        /// <summary>
        /// Minimum absolute level derived from the nominal value, recomputed on every NextGroup
        /// call. For example, a nominal of 230 gives 230 * 0.05 / 100 = 0.115.
        /// </summary>
        public double _CurrentMinimumNominalPercentage;

        /// <summary>
        /// Current scalar values for the active block. The aggregation routines copy these values
        /// into their buffers, so they must hold the current block's results before Calculate runs.
        /// </summary>
        private double _RMSData;
        private double _HRMSData;
        private double _THDData;
        private double _KFactorData;
        private double _CrestFactorData;
        private double _UnderDeviationData;
        private double _OverDeviationData;
        private double _PhasorAngleData;

        private float[] _HarmonicGroup;
        private float[] _HarmonicSubGroup;
        private float[] _InterHarmonicGroup;
        private float[] _InterHarmonicSubGroup;
        private Dictionary<int, double> _InterHarmonicData;

        /// <summary>
        /// Each quantity has three buffers: a running three-second buffer, a three-second buffer
        /// restarted at the last ten-minute boundary, and a ten-minute buffer. The running
        /// three-second buffer must be non-null whenever its flag is set, because
        /// Calculate3SecAggregation reads its IsEmpty property. The 10MinStart buffer stays null
        /// until the first ten-minute boundary that follows earlier data.
        /// </summary>
        protected AggregationData _RMS3SecAggregation;
        protected AggregationData _RMS3SecAggregation10MinStart;
        protected AggregationData _RMS10MinAggregation;
        protected AggregationData _HRMS3SecAggregation;
        protected AggregationData _HRMS3SecAggregation10MinStart;
        protected AggregationData _HRMS10MinAggregation;
        protected AggregationData _THD3SecAggregation;
        protected AggregationData _THD3SecAggregation10MinStart;
        protected AggregationData _THD10MinAggregation;
        protected AggregationData _KFactor3SecAggregation;
        protected AggregationData _KFactor3SecAggregation10MinStart;
        protected AggregationData _KFactor10MinAggregation;
        protected AggregationData _CrestFactor3SecAggregation;
        protected AggregationData _CrestFactor3SecAggregation10MinStart;
        protected AggregationData _CrestFactor10MinAggregation;
        protected AggregationData _UnderDeviation3SecAggregation;
        protected AggregationData _UnderDeviation3SecAggregation10MinStart;
        protected AggregationData _UnderDeviation10MinAggregation;
        protected AggregationData _OverDeviation3SecAggregation;
        protected AggregationData _OverDeviation3SecAggregation10MinStart;
        protected AggregationData _OverDeviation10MinAggregation;
        /// <summary>
        /// Keyed versions of the same three-buffer pattern, one AggregationData per integer key,
        /// for harmonic group, subgroup, percentage and inter-harmonic values.
        /// </summary>
        protected Dictionary<int, AggregationData> _HarmonicGroupRMS3SecAggregation;
        protected Dictionary<int, AggregationData> _HarmonicGroupRMS3SecAggregation10MinStart;
        protected Dictionary<int, AggregationData> _HarmonicGroupRMS10MinAggregation;
        protected Dictionary<int, AggregationData> _HarmonicSubGroupRMS3SecAggregation;
        protected Dictionary<int, AggregationData> _HarmonicSubGroupRMS3SecAggregation10MinStart;
        protected Dictionary<int, AggregationData> _HarmonicSubGroupRMS10MinAggregation;
        protected Dictionary<int, AggregationData> _HarmonicGroupRMSPercentage3SecAggregation;
        protected Dictionary<int, AggregationData> _HarmonicGroupRMSPercentage3SecAggregation10MinStart;
        protected Dictionary<int, AggregationData> _HarmonicGroupRMSPercentage10MinAggregation;
        protected Dictionary<int, AggregationData> _HarmonicSubGroupRMSPercentage3SecAggregation;
        protected Dictionary<int, AggregationData> _HarmonicSubGroupRMSPercentage3SecAggregation10MinStart;
        protected Dictionary<int, AggregationData> _HarmonicSubGroupRMSPercentage10MinAggregation;
        protected Dictionary<int, AggregationData> _InterHarmonicGroup3SecAggregation;
        protected Dictionary<int, AggregationData> _InterHarmonicGroup3SecAggregation10MinStart;
        protected Dictionary<int, AggregationData> _InterHarmonicGroup10MinAggregation;
        protected Dictionary<int, AggregationData> _InterHarmonicSubGroup3SecAggregation;
        protected Dictionary<int, AggregationData> _InterHarmonicSubGroup3SecAggregation10MinStart;
        protected Dictionary<int, AggregationData> _InterHarmonicSubGroup10MinAggregation;
        protected Dictionary<int, AggregationData> _InterHarmonic3SecAggregation;
        protected Dictionary<int, AggregationData> _InterHarmonic3SecAggregation10MinStart;
        protected Dictionary<int, AggregationData> _InterHarmonic10MinAggregation;

        /// <summary>
        /// Each summary object is paired with an "Is...Needed" flag. Calculate reads only these
        /// flags to decide which aggregation windows receive the current block, so a quantity whose
        /// flag is false is skipped entirely.
        /// </summary>
        protected SummaryDataAggregation _SummaryDataRMS3SecAggregation;
        protected bool _IsRMS3SecAggregationNeeded;
        protected SummaryDataAggregation _SummaryDataRMS10MinAggregation;
        protected bool _IsRMS10MinAggregationNeeded;
        protected SummaryDataAggregation _SummaryDataHRMS3SecAggregation;
        protected bool _IsHRMS3SecAggregationNeeded;
        protected SummaryDataAggregation _SummaryDataHRMS10MinAggregation;
        protected bool _IsHRMS10MinAggregationNeeded;
        protected SummaryDataAggregation _SummaryDataTHD3SecAggregation;
        protected bool _IsTHD3SecAggregationNeeded;
        protected SummaryDataAggregation _SummaryDataTHD10MinAggregation;
        protected bool _IsTHD10MinAggregationNeeded;
        protected SummaryDataAggregation _SummaryDataKFactor3SecAggregation;
        protected bool _IsKFactor3SecAggregationNeeded;
        protected SummaryDataAggregation _SummaryDataKFactor10MinAggregation;
        protected bool _IsKFactor10MinAggregationNeeded;
        protected SummaryDataAggregation _SummaryDataCrestFactor3SecAggregation;
        protected bool _IsCrestFactor3SecAggregationNeeded;
        protected SummaryDataAggregation _SummaryDataCrestFactor10MinAggregation;
        protected bool _IsCrestFactor10MinAggregationNeeded;
        protected SummaryDataAggregation _SummaryDataUnderDeviation3SecAggregation;
        protected bool _IsUnderDeviation3SecAggregationNeeded;
        protected SummaryDataAggregation _SummaryDataUnderDeviation10MinAggregation;
        protected bool _IsUnderDeviation10MinAggregationNeeded;
        protected SummaryDataAggregation _SummaryDataOverDeviation3SecAggregation;
        protected bool _IsOverDeviation3SecAggregationNeeded;
        protected SummaryDataAggregation _SummaryDataOverDeviation10MinAggregation;
        protected bool _IsOverDeviation10MinAggregationNeeded;
        protected Dictionary<int, SummaryDataAggregation> _SummaryDataHarmonicGroupRMS3SecAggregation;
        protected bool _IsHarmonicGroupRMS3SecAggregationNeeded;
        /// <summary>
        /// The keyed summary families also carry an "IsSummUp" flag. Each of these starts as false.
        /// </summary>
        protected bool _IsSummUpHarmonicGroupRMS3SecAggregation = false;
        protected Dictionary<int, SummaryDataAggregation> _SummaryDataHarmonicGroupRMS10MinAggregation;
        protected bool _IsHarmonicGroupRMS10MinAggregationNeeded;
        protected bool _IsSummUpHarmonicGroupRMS10MinAggregation = false;
        protected Dictionary<int, SummaryDataAggregation> _SummaryDataHarmonicSubGroupRMS3SecAggregation;
        protected bool _IsHarmonicSubGroupRMS3SecAggregationNeeded;
        protected bool _IsSummUpHarmonicSubGroupRMS3SecAggregation = false;
        protected Dictionary<int, SummaryDataAggregation> _SummaryDataHarmonicSubGroupRMS10MinAggregation;
        protected bool _IsHarmonicSubGroupRMS10MinAggregationNeeded;
        protected bool _IsSummUpHarmonicSubGroupRMS10MinAggregation = false;
        protected Dictionary<int, SummaryDataAggregation> _SummaryDataHarmonicGroupRMSPercentage3SecAggregation;
        protected bool _IsHarmonicGroupRMSPercentage3SecAggregationNeeded;
        protected bool _IsSummUpHarmonicGroupRMSPercentage3SecAggregation = false;
        protected Dictionary<int, SummaryDataAggregation> _SummaryDataHarmonicGroupRMSPercentage10MinAggregation;
        protected bool _IsHarmonicGroupRMSPercentage10MinAggregationNeeded;
        protected bool _IsSummUpHarmonicGroupRMSPercentage10MinAggregation = false;
        protected Dictionary<int, SummaryDataAggregation> _SummaryDataHarmonicSubGroupRMSPercentage3SecAggregation;
        protected bool _IsHarmonicSubGroupRMSPercentage3SecAggregationNeeded;
        protected bool _IsSummUpHarmonicSubGroupRMSPercentage3SecAggregation = false;
        protected Dictionary<int, SummaryDataAggregation> _SummaryDataHarmonicSubGroupRMSPercentage10MinAggregation;
        protected bool _IsHarmonicSubGroupRMSPercentage10MinAggregationNeeded;
        protected bool _IsSummUpHarmonicSubGroupRMSPercentage10MinAggregation = false;
        /// <summary>
        /// Summary objects that cover every harmonic or inter-harmonic order together, alongside
        /// the per-key dictionaries above.
        /// </summary>
        protected SummaryDataHarmonicAggregation _SummaryDataHarmonicGroupAllRMS3SecAggregation;
        protected SummaryDataHarmonicAggregation _SummaryDataHarmonicGroupAllRMS10MinAggregation;
        protected SummaryDataHarmonicAggregation _SummaryDataHarmonicSubGroupAllRMS3SecAggregation;
        protected SummaryDataHarmonicAggregation _SummaryDataHarmonicSubGroupAllRMS10MinAggregation;
        protected SummaryDataHarmonicAggregation _SummaryDataHarmonicGroupAllRMSPercentage3SecAggregation;
        protected SummaryDataHarmonicAggregation _SummaryDataHarmonicGroupAllRMSPercentage10MinAggregation;
        protected SummaryDataHarmonicAggregation _SummaryDataHarmonicSubGroupAllRMSPercentage3SecAggregation;
        protected SummaryDataHarmonicAggregation _SummaryDataHarmonicSubGroupAllRMSPercentage10MinAggregation;
        protected Dictionary<int, SummaryDataAggregation> _SummaryDataInterHarmonic3SecAggregation;
        protected bool _IsInterHarmonic3SecAggregationNeeded;
        protected bool _IsSummUpInterHarmonic3SecAggregation = false;
        protected Dictionary<int, SummaryDataAggregation> _SummaryDataInterHarmonic10MinAggregation;
        protected bool _IsInterHarmonic10MinAggregationNeeded;
        protected bool _IsSummUpInterHarmonic10MinAggregation = false;
        protected Dictionary<int, SummaryDataAggregation> _SummaryDataInterHarmonicGroupRMS3SecAggregation;
        protected bool _IsInterHarmonicGroupRMS3SecAggregationNeeded;
        protected bool _IsSummUpInterHarmonicGroupRMS3SecAggregation = false;
        protected Dictionary<int, SummaryDataAggregation> _SummaryDataInterHarmonicGroupRMS10MinAggregation;
        protected bool _IsInterHarmonicGroupRMS10MinAggregationNeeded;
        protected bool _IsSummUpInterHarmonicGroupRMS10MinAggregation = false;
        protected Dictionary<int, SummaryDataAggregation> _SummaryDataInterHarmonicSubGroupRMS3SecAggregation;
        protected bool _IsInterHarmonicSubGroupRMS3SecAggregationNeeded;
        protected bool _IsSummUpInterHarmonicSubGroupRMS3SecAggregation = false;
        protected Dictionary<int, SummaryDataAggregation> _SummaryDataInterHarmonicSubGroupRMS10MinAggregation;
        protected bool _IsInterHarmonicSubGroupRMS10MinAggregationNeeded;
        protected bool _IsSummUpInterHarmonicSubGroupRMS10MinAggregation = false;
        protected SummaryDataHarmonicAggregation _SummaryDataInterHarmonicAll3SecAggregation;
        protected SummaryDataHarmonicAggregation _SummaryDataInterHarmonicAll10MinAggregation;
        protected SummaryDataHarmonicAggregation _SummaryDataInterHarmonicGroupAllRMS3SecAggregation;
        protected SummaryDataHarmonicAggregation _SummaryDataInterHarmonicGroupAllRMS10MinAggregation;
        protected SummaryDataHarmonicAggregation _SummaryDataInterHarmonicSubGroupAllRMS3SecAggregation;
        protected SummaryDataHarmonicAggregation _SummaryDataInterHarmonicSubGroupAllRMS10MinAggregation;
        protected SummaryDataAggregation _SummaryDataFrequency10SecAvg;
        protected bool _IsFrequency10SecAvgNeedd;
        protected bool _IsSummUpFrequency10SecAvgNeeded = false;

        /// <summary>
        /// Because this is a HashSet, a delegate that compares equal to one already stored is kept
        /// only once.
        /// </summary>
        public HashSet<delegate_SummUpAggregationParameters> _AggregationDelegetas;

        #region ------ Init -------
        /// <summary>
        /// Runs InitializeAggregationData before any other member can be used, so the buffers read
        /// by Calculate are set up at construction.
        /// </summary>
        public AggregationCollection()
        {
            InitializeAggregationData();
        }
        #endregion ------ Init -------

        #region ------ Calculate ------
        /// <summary>
        /// The caller must invoke this once per block, before Calculate. It stores the block in
        /// _CurrentData and recomputes the minimum level and the nominal value from
        /// BaseData.Nominal, so both follow the latest block.
        /// </summary>
        public void NextGroup(ClassABaseData BaseData)
        {
            _CurrentData = BaseData;
            _CurrentMinimumNominalPercentage = BaseData.Nominal * NOMINAL_ZERO_THRESHOLD / 100;
            // The flag is only raised here, not cleared. A block that does not start at ten
            // minutes leaves the previous state in place.
            if (BaseData.IsStartAt10Min)
            {
                _Found10MinDataForAggregation = true;
            }
            _NominalValue = BaseData.Nominal;
        }
        /// <summary>
        /// Works out which quantity families are enabled and calls each matching aggregation
        /// routine once for the current block. Families whose flags are all false are not touched,
        /// so their buffers keep their previous contents.
        /// </summary>
        public void Calculate()
        {
            // True when at least one scalar quantity needs three-second aggregation. A single call
            // then feeds every enabled quantity, and each individual flag is still passed through
            // so that disabled quantities are skipped.
            bool NeedRMSAggregation = _IsRMS3SecAggregationNeeded || _IsHRMS3SecAggregationNeeded || _IsTHD3SecAggregationNeeded || _IsKFactor3SecAggregationNeeded ||
                                      _IsCrestFactor3SecAggregationNeeded || _IsUnderDeviation3SecAggregationNeeded || _IsOverDeviation3SecAggregationNeeded;
            // The same check as above, applied to the ten-minute flags. The three-second and
            // ten-minute checks are independent, so one block can feed both windows.
            bool NeedRMSAggregation10Min = _IsRMS10MinAggregationNeeded || _IsHRMS10MinAggregationNeeded || _IsTHD10MinAggregationNeeded || _IsKFactor10MinAggregationNeeded ||
                                           _IsCrestFactor10MinAggregationNeeded || _IsUnderDeviation10MinAggregationNeeded || _IsOverDeviation10MinAggregationNeeded;
            if (NeedRMSAggregation)
            {
                Calculate3SecAggregation(_IsRMS3SecAggregationNeeded, _IsHRMS3SecAggregationNeeded, _IsTHD3SecAggregationNeeded, _IsKFactor3SecAggregationNeeded, _IsCrestFactor3SecAggregationNeeded,
                                         _IsUnderDeviation3SecAggregationNeeded, _IsOverDeviation3SecAggregationNeeded);
            }
            if (NeedRMSAggregation10Min)
            {
                Calculate10MinAggregation(_IsRMS10MinAggregationNeeded, _IsHRMS10MinAggregationNeeded, _IsTHD10MinAggregationNeeded, _IsKFactor10MinAggregationNeeded, _IsCrestFactor10MinAggregationNeeded,
                                          _IsUnderDeviation10MinAggregationNeeded, _IsOverDeviation10MinAggregationNeeded);
            }
            // Harmonic aggregation runs when any group, subgroup or percentage flag is set. The
            // flags are passed in the callee's parameter order (group RMS, subgroup RMS, group
            // percentage, subgroup percentage), which differs from the order used in the
            // condition.
            if (_IsHarmonicGroupRMS3SecAggregationNeeded || _IsHarmonicGroupRMSPercentage3SecAggregationNeeded || _IsHarmonicSubGroupRMS3SecAggregationNeeded ||
                _IsHarmonicSubGroupRMSPercentage3SecAggregationNeeded)
            {
                CalculateHarmonic3SecAggregation(_IsHarmonicGroupRMS3SecAggregationNeeded, _IsHarmonicSubGroupRMS3SecAggregationNeeded, _IsHarmonicGroupRMSPercentage3SecAggregationNeeded,
                                                 _IsHarmonicSubGroupRMSPercentage3SecAggregationNeeded);
            }
            if (_IsHarmonicGroupRMS10MinAggregationNeeded || _IsHarmonicSubGroupRMS10MinAggregationNeeded || _IsHarmonicGroupRMSPercentage10MinAggregationNeeded ||
                _IsHarmonicSubGroupRMSPercentage10MinAggregationNeeded)
            {
                CalculateHarmonic10MinAggregation(_IsHarmonicGroupRMS10MinAggregationNeeded, _IsHarmonicSubGroupRMS10MinAggregationNeeded, _IsHarmonicGroupRMSPercentage10MinAggregationNeeded,
                                                  _IsHarmonicSubGroupRMSPercentage10MinAggregationNeeded);
            }
            // Inter-harmonic aggregation follows the same pattern, with one flag for single
            // orders, one for groups and one for subgroups.
            if (_IsInterHarmonic3SecAggregationNeeded || _IsInterHarmonicGroupRMS3SecAggregationNeeded || _IsInterHarmonicSubGroupRMS3SecAggregationNeeded)
            {
                CalculateInterHarmonic3SecAggregation(_IsInterHarmonic3SecAggregationNeeded, _IsInterHarmonicGroupRMS3SecAggregationNeeded, _IsInterHarmonicSubGroupRMS3SecAggregationNeeded);
            }
            if (_IsInterHarmonic10MinAggregationNeeded || _IsInterHarmonicGroupRMS10MinAggregationNeeded || _IsInterHarmonicSubGroupRMS10MinAggregationNeeded)
            { CalculateInterHarmonic10MinAggregation(_IsInterHarmonic10MinAggregationNeeded, _IsInterHarmonicGroupRMS10MinAggregationNeeded, _IsInterHarmonicSubGroupRMS10MinAggregationNeeded); }
        }

        /// <summary>
        /// For each enabled quantity, appends the current value to the running three-second buffer
        /// and keeps the ten-minute-start buffer in step with it. Suppose block b1 is not at a
        /// boundary and block b2 is. For b1, only the running buffer gets the value. For b2, a new
        /// 10MinStart buffer is created and seeded with b2's value, and the running buffer also
        /// gets b2. For b3, both buffers get the value.
        /// </summary>
        private void Calculate3SecAggregation(bool DoRMS, bool DoHRMS, bool DoTHD, bool DoKFactor, bool DoCrestFactor, bool DoUnderDeviation, bool DoOverDeviation)
        {
            // Returns without touching any buffer when no quantity is enabled.
            if (!DoRMS && !DoHRMS && !DoTHD && !DoKFactor && !DoCrestFactor && !DoUnderDeviation && !DoOverDeviation)
            {
                return;
            }
            if (DoRMS)
            {
                // The IsEmpty check comes before the running buffer receives the current value. If
                // the order were reversed, the buffer could never be empty at this point. As
                // written, a very first block that lands on a boundary goes only into the running
                // buffer and creates no 10MinStart buffer.
                if (_CurrentData.IsStartAt10Min && !(_RMS3SecAggregation.IsEmpty))
                {
                    //Found first 10 minutes start
                    _RMS3SecAggregation10MinStart = new RMSThreeSecondsAggregation();
                    // A later boundary replaces the previous 10MinStart buffer with a fresh one,
                    // so it only ever covers data from the most recent boundary onward.
                    _RMS3SecAggregation10MinStart.AddValue(_RMSData, _CurrentData.StartTime, _CurrentData.EndTime);
                }
                else if (_RMS3SecAggregation10MinStart != null)
                {
                    _RMS3SecAggregation10MinStart.AddValue(_RMSData, _CurrentData.StartTime, _CurrentData.EndTime);
                }
                // The running three-second buffer receives every value, whether or not the block
                // is at a boundary.
                _RMS3SecAggregation.AddValue(_RMSData, _CurrentData.StartTime, _CurrentData.EndTime);
            }
            if (DoHRMS)
            {
                // The same boundary logic as for RMS, applied to the HRMS buffers.
                if (_CurrentData.IsStartAt10Min && !(_HRMS3SecAggregation.IsEmpty))
                {
                    //Found first 10 minutes start
                    _HRMS3SecAggregation10MinStart = new RMSThreeSecondsAggregation();
                    _HRMS3SecAggregation10MinStart.AddValue(_HRMSData, _CurrentData.StartTime, _CurrentData.EndTime);
                }
                else if (_HRMS3SecAggregation10MinStart != null)
                {
                    _HRMS3SecAggregation10MinStart.AddValue(_HRMSData, _CurrentData.StartTime, _CurrentData.EndTime);
                }
                _HRMS3SecAggregation.AddValue(_HRMSData, _CurrentData.StartTime, _CurrentData.EndTime);
            }
            if (DoTHD)
            {
                // The same boundary logic, applied to the THD buffers.
                if (_CurrentData.IsStartAt10Min && !(_THD3SecAggregation.IsEmpty))
                {
                    //Found first 10 minutes start
                    _THD3SecAggregation10MinStart = new RMSThreeSecondsAggregation();
                    _THD3SecAggregation10MinStart.AddValue(_THDData, _CurrentData.StartTime, _CurrentData.EndTime);
                }
                else if (_THD3SecAggregation10MinStart != null)
                {
                    _THD3SecAggregation10MinStart.AddValue(_THDData, _CurrentData.StartTime, _CurrentData.EndTime);
                }
                _THD3SecAggregation.AddValue(_THDData, _CurrentData.StartTime, _CurrentData.EndTime);
            }
            if (DoKFactor)
            {
                // The same boundary logic, applied to the KFactor buffers.
                if (_CurrentData.IsStartAt10Min && !(_KFactor3SecAggregation.IsEmpty))
                {
                    //Found first 10 minutes start
                    _KFactor3SecAggregation10MinStart = new RMSThreeSecondsAggregation();
                    _KFactor3SecAggregation10MinStart.AddValue(_KFactorData, _CurrentData.StartTime, _CurrentData.EndTime);
                }
                else if (_KFactor3SecAggregation10MinStart != null)
                {
                    _KFactor3SecAggregation10MinStart.AddValue(_KFactorData, _CurrentData.StartTime, _CurrentData.EndTime);
                }
                _KFactor3SecAggregation.AddValue(_KFactorData, _CurrentData.StartTime, _CurrentData.EndTime);
            }
            if (DoCrestFactor)
            {
                // The same boundary logic, applied to the crest-factor buffers.
                if (_CurrentData.IsStartAt10Min && !(_CrestFactor3SecAggregation.IsEmpty))
                {
                    //Found first 10 minutes start
                    _CrestFactor3SecAggregation10MinStart = new RMSThreeSecondsAggregation();
                    _CrestFactor3SecAggregation10MinStart.AddValue(_CrestFactorData, _CurrentData.StartTime, _CurrentData.EndTime);
                }
                else if (_CrestFactor3SecAggregation10MinStart != null)
                {
                    _CrestFactor3SecAggregation10MinStart.AddValue(_CrestFactorData, _CurrentData.StartTime, _CurrentData.EndTime);
                }
                _CrestFactor3SecAggregation.AddValue(_CrestFactorData, _CurrentData.StartTime, _CurrentData.EndTime);
            }
            if (DoUnderDeviation)
            {
                // The same boundary logic, applied to the under-deviation buffers.
                if (_CurrentData.IsStartAt10Min && !(_UnderDeviation3SecAggregation.IsEmpty))
                {
                    //Found first 10 minutes start
                    _UnderDeviation3SecAggregation10MinStart = new RMSThreeSecondsAggregation();
                    _UnderDeviation3SecAggregation10MinStart.AddValue(_UnderDeviationData, _CurrentData.StartTime, _CurrentData.EndTime);
                }
                else if (_UnderDeviation3SecAggregation10MinStart != null)
                {
                    _UnderDeviation3SecAggregation10MinStart.AddValue(_UnderDeviationData, _CurrentData.StartTime, _CurrentData.EndTime);
                }
                _UnderDeviation3SecAggregation.AddValue(_UnderDeviationData, _CurrentData.StartTime, _CurrentData.EndTime);
            }
            if (DoOverDeviation)
            {
                // The same boundary logic, applied to the over-deviation buffers.
                if (_CurrentData.IsStartAt10Min && !(_OverDeviation3SecAggregation.IsEmpty))
                {
                    //Found first 10 minutes start
                    _OverDeviation3SecAggregation10MinStart = new RMSThreeSecondsAggregation();
                    _OverDeviation3SecAggregation10MinStart.AddValue(_OverDeviationData, _CurrentData.StartTime, _CurrentData.EndTime);
                }
                else if (_OverDeviation3SecAggregation10MinStart != null)
                {
                    _OverDeviation3SecAggregation10MinStart.AddValue(_OverDeviationData, _CurrentData.StartTime, _CurrentData.EndTime);
                }
                _OverDeviation3SecAggregation.AddValue(_OverDeviationData, _CurrentData.StartTime, _CurrentData.EndTime);
            }
        }

        /// <summary>
        /// Appends the current value of each enabled quantity to its ten-minute buffer with the
        /// block's timestamps. Unlike the three-second path, no boundary test or restart happens
        /// here, so every call adds to the existing buffer. Each enabled buffer must already be
        /// non-null.
        /// </summary>
        private void Calculate10MinAggregation(bool DoRMS, bool DoHRMS, bool DoTHD, bool DoKFactor, bool DoCrestFactor, bool DoUnderDeviation, bool DoOverDeviation)
        {
            // Returns without touching any buffer when every quantity is disabled, which also
            // covers calls that do not come from Calculate.
            if (!DoRMS && !DoHRMS && !DoTHD && !DoKFactor && !DoCrestFactor && !DoUnderDeviation && !DoOverDeviation)
            {
                return;
            }
            if (DoRMS)
            {
                _RMS10MinAggregation.AddValue(_RMSData, _CurrentData.StartTime, _CurrentData.EndTime);
            }
            if (DoHRMS)
            {
                _HRMS10MinAggregation.AddValue(_HRMSData, _CurrentData.StartTime, _CurrentData.EndTime);
            }
            if (DoTHD)
            {
                _THD10MinAggregation.AddValue(_THDData, _CurrentData.StartTime, _CurrentData.EndTime);
            }
            if (DoKFactor)
            {
                _KFactor10MinAggregation.AddValue(_KFactorData, _CurrentData.StartTime, _CurrentData.EndTime);
            }
            if (DoCrestFactor)
            {
                _CrestFactor10MinAggregation.AddValue(_CrestFactorData, _CurrentData.StartTime, _CurrentData.EndTime);
            }
            if (DoUnderDeviation)
            {
                _UnderDeviation10MinAggregation.AddValue(_UnderDeviationData, _CurrentData.StartTime, _CurrentData.EndTime);
            }
            if (DoOverDeviation)
            {
                _OverDeviation10MinAggregation.AddValue(_OverDeviationData, _CurrentData.StartTime, _CurrentData.EndTime);
            }
        }
        #endregion ------ Calculate ------
    }
}
