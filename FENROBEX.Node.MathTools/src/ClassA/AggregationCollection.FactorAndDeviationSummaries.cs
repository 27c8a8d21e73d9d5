/*
 * Turns running 3-second and 10-minute aggregations of half-cycle RMS, THD, K factor, crest
 * factor, under- and over-deviation and harmonic-group RMS into entries of summary objects. Every
 * Initialize method except the per-harmonic one creates its aggregation and summary on the first
 * call and adds its parameterless SummUp method to _AggregationDelegetas once; on every call it
 * clears the summary and attaches the given attribute. Each SummUp method acts only when its
 * aggregation reports a full group, or when _DoFlush is set and data is present. It then
 * aggregates, converts the tick span to seconds, resets the aggregation and passes value, duration
 * and timestamps to the summary. The 3-second methods restart from a stored *10MinStart snapshot
 * when there is one, and the 10-minute methods only write into an empty summary.
 */
using System;
using System.Collections.Generic;

using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Node.Common.Data.Enums;

namespace FENROBEX.Node.MathTools.ClassA
{
    public partial class AggregationCollection
    {
        #region HalfCycleRMSAggregation

        #region HalfCycleRMS_3SecAggregation
        /// <summary>
        /// Has no parameters, so it matches delegate_SummUpAggregationParameters. It does nothing
        /// until the group is full, or until a flush is requested while data is present, so an
        /// empty window is never summarized even during a flush.
        /// </summary>
        public void SummUpHRMS3SecAggregation()
        {
            if (_HRMS3SecAggregation.IsGroupFull || (_DoFlush && !_HRMS3SecAggregation.IsEmpty))
            {
                // Status is only ever raised to PartialData here and nothing in this method sets
                // it back, so one window carrying flag value 1 marks the whole summary.
                if (_HRMS3SecAggregation.Flagd == (CodesFlaged)1)
                {
                    _SummaryDataHRMS3SecAggregation.Status = SummaryStatus.PartialData;
                }
                // Aggregate must run before AggregationValue is read. Value, start and end go into
                // locals because the aggregation object is cleared or replaced a few lines below.
                _HRMS3SecAggregation.Aggregate();
                Double aggregatedData = _HRMS3SecAggregation.AggregationValue;

                Int64 startTime = _HRMS3SecAggregation.StartTime;
                Int64 endTime = _HRMS3SecAggregation.EndTime;
                Int64 timeBetweenEndAndStart = endTime - startTime;

                // StartTime and EndTime are in 100-nanosecond ticks. For example, 30,000,000 ticks
                // between them gives 3.0 seconds, and an end earlier than the start gives a
                // negative duration.
                var duration = TimeSpan.FromTicks(timeBetweenEndAndStart).TotalSeconds;

                // When a snapshot is pending, a clone of it becomes the running window. The field
                // is then nulled so the snapshot is used only once; otherwise the same object is
                // cleared and reused.
                if (_HRMS3SecAggregation10MinStart != null) //if new 10 min aggregation started new summ for 3 sec agg also must new started
                {
                    _HRMS3SecAggregation = (AggregationData)_HRMS3SecAggregation10MinStart.Clone();
                    _HRMS3SecAggregation10MinStart = null;
                }
                else
                {
                    _HRMS3SecAggregation.Clear();
                }
                // Only the locals captured before the reset are passed on, so swapping or clearing
                // the aggregation above does not affect what the summary receives.
                _SummaryDataHRMS3SecAggregation.SummUp(aggregatedData, duration);
                _SummaryDataHRMS3SecAggregation.AddStartAndEndTimeStamp(startTime, endTime);
            }
        }
        #endregion

        #region HalfCycleRMS_10MinAggregation

        /// <summary>
        /// The objects are created only on the first call, guarded by
        /// _IsHRMS10MinAggregationNeeded, so SummUpHRMS10MinAggregation is registered exactly once.
        /// A later call keeps the existing aggregation and its samples, and its AvgType argument is
        /// not used.
        /// </summary>
        public void InitializeSummaryHRMS10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (!_IsHRMS10MinAggregationNeeded)
            {
                _HRMS10MinAggregation = new RMSTenMinutesAggregation();
                _SummaryDataHRMS10MinAggregation = new SummaryDataAggregation(AvgType);
                _IsHRMS10MinAggregationNeeded = true;
                delegate_SummUpAggregationParameters aggrDelegate = SummUpHRMS10MinAggregation;
                _AggregationDelegetas.Add(aggrDelegate);
            }

            // Runs on every call, including repeats. SummUpHRMS10MinAggregation writes only while
            // this summary reports IsEmpty, so clearing here comes before any new 10-minute value
            // is taken.
            _SummaryDataHRMS10MinAggregation.Clear();
            _SummaryDataHRMS10MinAggregation.AddAttribute(Attribute);
        }

        /// <summary>
        /// Uses the same trigger as the 3-second methods but has no snapshot swap: once a value is
        /// taken, the aggregation is simply cleared.
        /// </summary>
        public void SummUpHRMS10MinAggregation()
        {
            if (_HRMS10MinAggregation.IsGroupFull || (_DoFlush && !_HRMS10MinAggregation.IsEmpty))
            {
                // At most one value enters the summary between clears. If the summary already
                // holds data, the full aggregation is neither aggregated nor cleared, so it keeps
                // its samples across later calls.
                if (_SummaryDataHRMS10MinAggregation.IsEmpty) //jer za ove podatke ne treba 2 puta da ulaze
                {
                    if (_HRMS10MinAggregation.Flagd == (CodesFlaged)1)
                    {
                        _SummaryDataHRMS10MinAggregation.Status = SummaryStatus.PartialData;
                    }
                    _HRMS10MinAggregation.Aggregate();
                    Double aggregatedData = _HRMS10MinAggregation.AggregationValue;

                    Int64 startTime = _HRMS10MinAggregation.StartTime;
                    Int64 endTime = _HRMS10MinAggregation.EndTime;
                    Int64 timeBetweenEndAndStart = endTime - startTime;

                    // A window from tick 0 to tick 6,000,000,000 yields 600 seconds. The clear
                    // comes after the times were read, so it cannot zero them.
                    var duration = TimeSpan.FromTicks(timeBetweenEndAndStart).TotalSeconds;
                    _HRMS10MinAggregation.Clear();

                    _SummaryDataHRMS10MinAggregation.SummUp(aggregatedData, duration);
                    _SummaryDataHRMS10MinAggregation.AddStartAndEndTimeStamp(startTime, endTime);
                }
            }
        }
        #endregion
        #endregion

        #region THD
        #region THD_3SecAggregation
        /// <summary>
        /// Creates the summary and a fresh RMSThreeSecondsAggregation and registers
        /// SummUpTHD3SecAggregation only on the first call. Later calls only reset the summary and
        /// add the attribute.
        /// </summary>
        public void InitializeSummaryTHD3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (!_IsTHD3SecAggregationNeeded)
            {
                _SummaryDataTHD3SecAggregation = new SummaryDataAggregation(AvgType);
                _THD3SecAggregation = new RMSThreeSecondsAggregation();
                // Any pending snapshot is dropped on setup, so the first window closed after
                // initialization is cleared rather than replaced, unless a snapshot is stored in
                // between.
                _THD3SecAggregation10MinStart = null;
                _IsTHD3SecAggregationNeeded = true;
                delegate_SummUpAggregationParameters aggrDelegate = SummUpTHD3SecAggregation;
                _AggregationDelegetas.Add(aggrDelegate);

            }
            _SummaryDataTHD3SecAggregation.Clear();
            _SummaryDataTHD3SecAggregation.AddAttribute(Attribute);

        }
        /// <summary>
        /// Same flow as SummUpHRMS3SecAggregation, applied to the THD aggregation, its snapshot
        /// field and its summary.
        /// </summary>
        public void SummUpTHD3SecAggregation()
        {
            if (_THD3SecAggregation.IsGroupFull || (_DoFlush && !_THD3SecAggregation.IsEmpty))
            {
                if (_THD3SecAggregation.Flagd == (CodesFlaged)1)
                {
                    _SummaryDataTHD3SecAggregation.Status = SummaryStatus.PartialData;
                }

                _THD3SecAggregation.Aggregate();
                Double aggregatedData = _THD3SecAggregation.AggregationValue;

                Int64 startTime = _THD3SecAggregation.StartTime;
                Int64 endTime = _THD3SecAggregation.EndTime;
                Int64 timeBetweenEndAndStart = endTime - startTime;

                var duration = TimeSpan.FromTicks(timeBetweenEndAndStart).TotalSeconds;

                // After the swap the next window starts from the snapshot's state instead of an
                // empty one. The values already captured above still describe the window that just
                // ended.
                if (_THD3SecAggregation10MinStart != null) //if new 10 min aggregation started new summ for 3 sec agg also must new started
                {
                    _THD3SecAggregation = (AggregationData)_THD3SecAggregation10MinStart.Clone();
                    _THD3SecAggregation10MinStart = null;
                }
                else
                {
                    _THD3SecAggregation.Clear();
                }
                _SummaryDataTHD3SecAggregation.SummUp(aggregatedData, duration);
                _SummaryDataTHD3SecAggregation.AddStartAndEndTimeStamp(startTime, endTime);
            }
        }
        #endregion

        #region THD_10MinAggregation

        /// <summary>
        /// Guarded by _IsTHD10MinAggregationNeeded, so repeated calls neither replace the running
        /// 10-minute aggregation nor add the delegate a second time.
        /// </summary>
        public void InitializeSummaryTHD10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (!_IsTHD10MinAggregationNeeded)
            {
                _THD10MinAggregation = new RMSTenMinutesAggregation();
                _SummaryDataTHD10MinAggregation = new SummaryDataAggregation(AvgType);
                _IsTHD10MinAggregationNeeded = true;
                delegate_SummUpAggregationParameters aggrDelegate = SummUpTHD10MinAggregation;
                _AggregationDelegetas.Add(aggrDelegate);
            }

            // Clearing on every call is what allows another THD 10-minute value in, because
            // SummUpTHD10MinAggregation checks IsEmpty on this summary.
            _SummaryDataTHD10MinAggregation.Clear();
            _SummaryDataTHD10MinAggregation.AddAttribute(Attribute);

        }

        /// <summary>
        /// Same behaviour as SummUpHRMS10MinAggregation: the value is stored only while the summary
        /// is empty, and the aggregation is cleared only when a value was stored.
        /// </summary>
        public void SummUpTHD10MinAggregation()
        {
            if (_THD10MinAggregation.IsGroupFull || (_DoFlush && !_THD10MinAggregation.IsEmpty))
            {
                if (_SummaryDataTHD10MinAggregation.IsEmpty) //jer za ove podatke ne treba 2 puta da ulaze
                {
                    if (_THD10MinAggregation.Flagd == (CodesFlaged)1)
                    {
                        _SummaryDataTHD10MinAggregation.Status = SummaryStatus.PartialData;
                    }
                    _THD10MinAggregation.Aggregate();
                    Double aggregatedData = _THD10MinAggregation.AggregationValue;

                    Int64 startTime = _THD10MinAggregation.StartTime;
                    Int64 endTime = _THD10MinAggregation.EndTime;
                    Int64 timeBetweenEndAndStart = endTime - startTime;

                    var duration = TimeSpan.FromTicks(timeBetweenEndAndStart).TotalSeconds;
                    // The locals above already hold value and times, so clearing here before
                    // SummUp loses nothing.
                    _THD10MinAggregation.Clear();

                    _SummaryDataTHD10MinAggregation.SummUp(aggregatedData, duration);
                    _SummaryDataTHD10MinAggregation.AddStartAndEndTimeStamp(startTime, endTime);
                }
            }
        }
        #endregion
        #endregion

        #region KFactor
        #region KFactor_3SecAggregation

        /// <summary>
        /// K factor 3-second setup with the same first-call-only creation and single delegate
        /// registration as the other 3-second initializers.
        /// </summary>
        public void InitializeSummaryKFactor3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (!_IsKFactor3SecAggregationNeeded)
            {
                _SummaryDataKFactor3SecAggregation = new SummaryDataAggregation(AvgType);
                _KFactor3SecAggregation = new RMSThreeSecondsAggregation();
                _KFactor3SecAggregation10MinStart = null;
                _IsKFactor3SecAggregationNeeded = true;
                delegate_SummUpAggregationParameters aggrDelegate = SummUpKFactor3SecAggregation;
                _AggregationDelegetas.Add(aggrDelegate);
            }
            _SummaryDataKFactor3SecAggregation.Clear();
            _SummaryDataKFactor3SecAggregation.AddAttribute(Attribute);
        }

        /// <summary>
        /// The K factor value is stored as aggregated, with no scaling, unlike the deviation
        /// methods further down.
        /// </summary>
        public void SummUpKFactor3SecAggregation()
        {
            if (_KFactor3SecAggregation.IsGroupFull || (_DoFlush && !_KFactor3SecAggregation.IsEmpty))
            {
                if (_KFactor3SecAggregation.Flagd == (CodesFlaged)1)
                {
                    _SummaryDataKFactor3SecAggregation.Status = SummaryStatus.PartialData;
                }


                _KFactor3SecAggregation.Aggregate();
                Double aggregatedData = _KFactor3SecAggregation.AggregationValue;

                Int64 startTime = _KFactor3SecAggregation.StartTime;
                Int64 endTime = _KFactor3SecAggregation.EndTime;
                Int64 timeBetweenEndAndStart = endTime - startTime;

                var duration = TimeSpan.FromTicks(timeBetweenEndAndStart).TotalSeconds;

                // The snapshot is consumed exactly once: cloned into the running window, then
                // nulled, so a second full group without a new snapshot falls back to Clear.
                if (_KFactor3SecAggregation10MinStart != null) //if new 10 min aggregation started new summ for 3 sec agg also must new started
                {
                    _KFactor3SecAggregation = (AggregationData)_KFactor3SecAggregation10MinStart.Clone();

                    _KFactor3SecAggregation10MinStart = null;
                }
                else
                {
                    _KFactor3SecAggregation.Clear();
                }


                _SummaryDataKFactor3SecAggregation.SummUp(aggregatedData, duration);
                _SummaryDataKFactor3SecAggregation.AddStartAndEndTimeStamp(startTime, endTime);

            }
        }
        #endregion

        #region KFactor_10MinAggregation

        /// <summary>
        /// Repeat calls keep the existing K factor 10-minute aggregation. Only the summary is reset
        /// and given the new attribute.
        /// </summary>
        public void InitializeSummaryKFactor10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (!_IsKFactor10MinAggregationNeeded)
            {
                _KFactor10MinAggregation = new RMSTenMinutesAggregation();
                _SummaryDataKFactor10MinAggregation = new SummaryDataAggregation(AvgType);
                _IsKFactor10MinAggregationNeeded = true;
                delegate_SummUpAggregationParameters aggrDelegate = SummUpKFactor10MinAggregation;
                _AggregationDelegetas.Add(aggrDelegate);
            }

            _SummaryDataKFactor10MinAggregation.Clear();
            _SummaryDataKFactor10MinAggregation.AddAttribute(Attribute);
        }

        /// <summary>
        /// While the summary is non-empty, a full K factor group is left untouched and keeps its
        /// samples until the next initializer call clears the summary.
        /// </summary>
        public void SummUpKFactor10MinAggregation()
        {
            if (_KFactor10MinAggregation.IsGroupFull || (_DoFlush && !_KFactor10MinAggregation.IsEmpty))
            {
                if (_SummaryDataKFactor10MinAggregation.IsEmpty)//jer za ove podatke ne treba 2 puta da ulaze
                {
                    if (_KFactor10MinAggregation.Flagd == (CodesFlaged)1)
                    {
                        _SummaryDataKFactor10MinAggregation.Status = SummaryStatus.PartialData;
                    }
                    _KFactor10MinAggregation.Aggregate();
                    Double aggregatedData = _KFactor10MinAggregation.AggregationValue;

                    Int64 startTime = _KFactor10MinAggregation.StartTime;
                    Int64 endTime = _KFactor10MinAggregation.EndTime;
                    Int64 timeBetweenEndAndStart = endTime - startTime;

                    var duration = TimeSpan.FromTicks(timeBetweenEndAndStart).TotalSeconds;
                    _KFactor10MinAggregation.Clear();

                    _SummaryDataKFactor10MinAggregation.SummUp(aggregatedData, duration);
                    _SummaryDataKFactor10MinAggregation.AddStartAndEndTimeStamp(startTime, endTime);
                }
            }
        }
        #endregion
        #endregion

        #region CrestFactor

        #region CrestFactor_3SecAggregation

        /// <summary>
        /// Crest factor 3-second setup. AvgType takes effect only when the summary is first
        /// created.
        /// </summary>
        public void InitializeSummaryCrestFactor3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (!_IsCrestFactor3SecAggregationNeeded)
            {
                _SummaryDataCrestFactor3SecAggregation = new SummaryDataAggregation(AvgType);
                _CrestFactor3SecAggregation = new RMSThreeSecondsAggregation();
                _CrestFactor3SecAggregation10MinStart = null;
                _IsCrestFactor3SecAggregationNeeded = true;
                delegate_SummUpAggregationParameters aggrDelegate = SummUpCrestFactor3SecAggregation;
                _AggregationDelegetas.Add(aggrDelegate);
            }
            _SummaryDataCrestFactor3SecAggregation.Clear();
            _SummaryDataCrestFactor3SecAggregation.AddAttribute(Attribute);
        }

        /// <summary>
        /// Same close-and-restart sequence as the other 3-second methods. Value, start and end are
        /// read before the aggregation is swapped or cleared.
        /// </summary>
        public void SummUpCrestFactor3SecAggregation()
        {
            if (_CrestFactor3SecAggregation.IsGroupFull || (_DoFlush && !_CrestFactor3SecAggregation.IsEmpty))
            {
                if (_CrestFactor3SecAggregation.Flagd == (CodesFlaged)1)
                {
                    _SummaryDataCrestFactor3SecAggregation.Status = SummaryStatus.PartialData;
                }
                _CrestFactor3SecAggregation.Aggregate();
                Double aggregatedData = _CrestFactor3SecAggregation.AggregationValue;
                Int64 startTime = _CrestFactor3SecAggregation.StartTime;
                Int64 endTime = _CrestFactor3SecAggregation.EndTime;
                Int64 timeBetweenEndAndStart = endTime - startTime;

                var duration = TimeSpan.FromTicks(timeBetweenEndAndStart).TotalSeconds;

                // If the snapshot is set between two full groups, the window that closes next is
                // still summarized in full and only the following window starts from the snapshot.
                if (_CrestFactor3SecAggregation10MinStart != null) //if new 10 min aggregation started new summ for 3 sec agg also must new started
                {
                    _CrestFactor3SecAggregation = (AggregationData)_CrestFactor3SecAggregation10MinStart.Clone();

                    _CrestFactor3SecAggregation10MinStart = null;
                }
                else
                {
                    _CrestFactor3SecAggregation.Clear();
                }
                _SummaryDataCrestFactor3SecAggregation.SummUp(aggregatedData, duration);
                _SummaryDataCrestFactor3SecAggregation.AddStartAndEndTimeStamp(startTime, endTime);

            }
        }
        #endregion

        #region CrestFactor_10MinAggregation

        /// <summary>
        /// Crest factor 10-minute setup. The delegate added here is the one that later feeds this
        /// summary.
        /// </summary>
        public void InitializeSummaryCrestFactor10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (!_IsCrestFactor10MinAggregationNeeded)
            {
                _CrestFactor10MinAggregation = new RMSTenMinutesAggregation();
                _SummaryDataCrestFactor10MinAggregation = new SummaryDataAggregation(AvgType);
                _IsCrestFactor10MinAggregationNeeded = true;
                delegate_SummUpAggregationParameters aggrDelegate = SummUpCrestFactor10MinAggregation;
                _AggregationDelegetas.Add(aggrDelegate);
            }

            _SummaryDataCrestFactor10MinAggregation.Clear();
            _SummaryDataCrestFactor10MinAggregation.AddAttribute(Attribute);

        }

        /// <summary>
        /// A flush with data present is treated like a full group, but it is still blocked when the
        /// summary already holds a value.
        /// </summary>
        public void SummUpCrestFactor10MinAggregation()
        {
            if (_CrestFactor10MinAggregation.IsGroupFull || (_DoFlush && !_CrestFactor10MinAggregation.IsEmpty))
            {
                if (_SummaryDataCrestFactor10MinAggregation.IsEmpty)//jer za ove podatke ne treba 2 puta da ulaze
                {
                    if (_CrestFactor10MinAggregation.Flagd == (CodesFlaged)1)
                    {
                        _SummaryDataCrestFactor10MinAggregation.Status = SummaryStatus.PartialData;
                    }
                    _CrestFactor10MinAggregation.Aggregate();
                    Double aggregatedData = _CrestFactor10MinAggregation.AggregationValue;

                    Int64 startTime = _CrestFactor10MinAggregation.StartTime;
                    Int64 endTime = _CrestFactor10MinAggregation.EndTime;
                    Int64 timeBetweenEndAndStart = endTime - startTime;

                    var duration = TimeSpan.FromTicks(timeBetweenEndAndStart).TotalSeconds;
                    _CrestFactor10MinAggregation.Clear();

                    _SummaryDataCrestFactor10MinAggregation.SummUp(aggregatedData, duration);
                    _SummaryDataCrestFactor10MinAggregation.AddStartAndEndTimeStamp(startTime, endTime);
                }
            }
        }
        #endregion
        #endregion

        #region UnderDeviation

        #region UnderDeviation_3SecAggregation

        /// <summary>
        /// Under-deviation 3-second setup. The conversion to percent happens later in SummUp, not
        /// here.
        /// </summary>
        public void InitializeSummaryUnderDeviation3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (!_IsUnderDeviation3SecAggregationNeeded)
            {
                _SummaryDataUnderDeviation3SecAggregation = new SummaryDataAggregation(AvgType);
                _UnderDeviation3SecAggregation = new RMSThreeSecondsAggregation();
                _UnderDeviation3SecAggregation10MinStart = null;
                _IsUnderDeviation3SecAggregationNeeded = true;
                delegate_SummUpAggregationParameters aggrDelegate = SummUpUnderDeviation3SecAggregation;
                _AggregationDelegetas.Add(aggrDelegate);
            }
            _SummaryDataUnderDeviation3SecAggregation.Clear();
            _SummaryDataUnderDeviation3SecAggregation.AddAttribute(Attribute);
        }

        /// <summary>
        /// Converts the aggregated value into percent below _NominalValue before summing.
        /// </summary>
        public void SummUpUnderDeviation3SecAggregation()
        {
            if (_UnderDeviation3SecAggregation.IsGroupFull || (_DoFlush && !_UnderDeviation3SecAggregation.IsEmpty))
            {
                if (_UnderDeviation3SecAggregation.Flagd == (CodesFlaged)1)
                {
                    _SummaryDataUnderDeviation3SecAggregation.Status = SummaryStatus.PartialData;
                }
                _UnderDeviation3SecAggregation.Aggregate();
                Double aggregatedData = _UnderDeviation3SecAggregation.AggregationValue;
                // For example, with nominal 230 and aggregate 220 the result is (230 − 220) / 230
                // × 100 ≈ 4.35. An aggregate above nominal gives a negative number. Under double
                // arithmetic a zero nominal gives an infinite or NaN result.
                aggregatedData = ((_NominalValue - aggregatedData) / _NominalValue) * 100;

                Int64 startTime = _UnderDeviation3SecAggregation.StartTime;
                Int64 endTime = _UnderDeviation3SecAggregation.EndTime;
                Int64 timeBetweenEndAndStart = endTime - startTime;

                var duration = TimeSpan.FromTicks(timeBetweenEndAndStart).TotalSeconds;

                // The snapshot swap is independent of the percent conversion, because
                // aggregatedData is already a local.
                if (_UnderDeviation3SecAggregation10MinStart != null) //if new 10 min aggregation started new summ for 3 sec agg also must new started
                {
                    _UnderDeviation3SecAggregation = (AggregationData)_UnderDeviation3SecAggregation10MinStart.Clone();

                    _UnderDeviation3SecAggregation10MinStart = null;
                }
                else
                {
                    _UnderDeviation3SecAggregation.Clear();
                }

                _SummaryDataUnderDeviation3SecAggregation.SummUp(aggregatedData, duration);
                _SummaryDataUnderDeviation3SecAggregation.AddStartAndEndTimeStamp(startTime, endTime);
            }
        }
        #endregion

        #region UnderDeviation_10MinAggregation

        /// <summary>
        /// Under-deviation 10-minute setup, following the same first-call guard and per-call
        /// summary reset as the other 10-minute initializers.
        /// </summary>
        public void InitializeSummaryUnderDeviation10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (!_IsUnderDeviation10MinAggregationNeeded)
            {
                _UnderDeviation10MinAggregation = new RMSTenMinutesAggregation();
                _SummaryDataUnderDeviation10MinAggregation = new SummaryDataAggregation(AvgType);
                _IsUnderDeviation10MinAggregationNeeded = true;
                delegate_SummUpAggregationParameters aggrDelegate = SummUpUnderDeviation10MinAggregation;
                _AggregationDelegetas.Add(aggrDelegate);
            }
            _SummaryDataUnderDeviation10MinAggregation.Clear();
            _SummaryDataUnderDeviation10MinAggregation.AddAttribute(Attribute);

        }

        /// <summary>
        /// Same gated single-value flow as the other 10-minute methods, with the under-deviation
        /// percent applied before storing.
        /// </summary>
        public void SummUpUnderDeviation10MinAggregation()
        {
            if (_UnderDeviation10MinAggregation.IsGroupFull || (_DoFlush && !_UnderDeviation10MinAggregation.IsEmpty))
            {
                if (_SummaryDataUnderDeviation10MinAggregation.IsEmpty) //jer za ove podatke ne treba 2 puta da ulaze
                {
                    if (_UnderDeviation10MinAggregation.Flagd == (CodesFlaged)1)
                    {
                        _SummaryDataUnderDeviation10MinAggregation.Status = SummaryStatus.PartialData;
                    }
                    _UnderDeviation10MinAggregation.Aggregate();
                    Double aggregatedData = _UnderDeviation10MinAggregation.AggregationValue;
                    // Same formula as the 3-second variant. Aggregate 207 against nominal 230
                    // gives 10.0.
                    aggregatedData = ((_NominalValue - aggregatedData) / _NominalValue) * 100;

                    Int64 startTime = _UnderDeviation10MinAggregation.StartTime;
                    Int64 endTime = _UnderDeviation10MinAggregation.EndTime;
                    Int64 timeBetweenEndAndStart = endTime - startTime;

                    var duration = TimeSpan.FromTicks(timeBetweenEndAndStart).TotalSeconds;
                    _UnderDeviation10MinAggregation.Clear();

                    _SummaryDataUnderDeviation10MinAggregation.SummUp(aggregatedData, duration);
                    _SummaryDataUnderDeviation10MinAggregation.AddStartAndEndTimeStamp(startTime, endTime);
                }
            }
        }
        #endregion
        #endregion

        #region OverDeviation

        #region OverDeviation_3SecAggregation

        /// <summary>
        /// Over-deviation 3-second setup, mirroring the under-deviation initializer.
        /// </summary>
        public void InitializeSummaryOverDeviation3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (!_IsOverDeviation3SecAggregationNeeded)
            {
                _SummaryDataOverDeviation3SecAggregation = new SummaryDataAggregation(AvgType);
                _OverDeviation3SecAggregation = new RMSThreeSecondsAggregation();
                _OverDeviation3SecAggregation10MinStart = null;
                _IsOverDeviation3SecAggregationNeeded = true;
                delegate_SummUpAggregationParameters aggrDelegate = SummUpOverDeviation3SecAggregation;
                _AggregationDelegetas.Add(aggrDelegate);
            }
            _SummaryDataOverDeviation3SecAggregation.Clear();
            _SummaryDataOverDeviation3SecAggregation.AddAttribute(Attribute);
        }

        /// <summary>
        /// Converts the aggregated value into percent above _NominalValue before summing.
        /// </summary>
        public void SummUpOverDeviation3SecAggregation()
        {
            if (_OverDeviation3SecAggregation.IsGroupFull || (_DoFlush && !_OverDeviation3SecAggregation.IsEmpty))
            {
                if (_OverDeviation3SecAggregation.Flagd == (CodesFlaged)1)
                {
                    _SummaryDataOverDeviation3SecAggregation.Status = SummaryStatus.PartialData;
                }

                _OverDeviation3SecAggregation.Aggregate();

                Double aggregatedData = _OverDeviation3SecAggregation.AggregationValue;
                // The sign is the reverse of under-deviation. Nominal 230 and aggregate 253 give
                // (253 − 230) / 230 × 100 = 10.0, and an aggregate below nominal comes out
                // negative.
                aggregatedData = ((aggregatedData - _NominalValue) / _NominalValue) * 100;

                Int64 startTime = _OverDeviation3SecAggregation.StartTime;
                Int64 endTime = _OverDeviation3SecAggregation.EndTime;
                Int64 timeBetweenEndAndStart = endTime - startTime;

                var duration = TimeSpan.FromTicks(timeBetweenEndAndStart).TotalSeconds;


                // The snapshot is handled the same way as in the other 3-second methods and does
                // not depend on the deviation sign.
                if (_OverDeviation3SecAggregation10MinStart != null) //if new 10 min aggregation started new summ for 3 sec agg also must new started
                {
                    _OverDeviation3SecAggregation = (AggregationData)_OverDeviation3SecAggregation10MinStart.Clone();
                    _OverDeviation3SecAggregation10MinStart = null;
                }
                else
                {
                    _OverDeviation3SecAggregation.Clear();
                }

                _SummaryDataOverDeviation3SecAggregation.SummUp(aggregatedData, duration);
                _SummaryDataOverDeviation3SecAggregation.AddStartAndEndTimeStamp(startTime, endTime);

            }

        }
        #endregion

        #region OverDeviation_10MinAggregation

        /// <summary>
        /// Over-deviation 10-minute setup. The delegate is registered only while
        /// _IsOverDeviation10MinAggregationNeeded is still false.
        /// </summary>
        public void InitializeSummaryOverDeviation10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (!_IsOverDeviation10MinAggregationNeeded)
            {
                _OverDeviation10MinAggregation = new RMSTenMinutesAggregation();
                _SummaryDataOverDeviation10MinAggregation = new SummaryDataAggregation(AvgType);
                _IsOverDeviation10MinAggregationNeeded = true;
                delegate_SummUpAggregationParameters aggrDelegate = SummUpOverDeviation10MinAggregation;
                _AggregationDelegetas.Add(aggrDelegate);
            }
            _SummaryDataOverDeviation10MinAggregation.Clear();
            _SummaryDataOverDeviation10MinAggregation.AddAttribute(Attribute);

        }

        /// <summary>
        /// Stores at most one over-deviation 10-minute value per summary clear.
        /// </summary>
        public void SummUpOverDeviation10MinAggregation()
        {
            if (_OverDeviation10MinAggregation.IsGroupFull || (_DoFlush && !_OverDeviation10MinAggregation.IsEmpty))
            {
                if (_SummaryDataOverDeviation10MinAggregation.IsEmpty) //jer za ove podatke ne treba 2 puta da ulaze
                {
                    if (_OverDeviation10MinAggregation.Flagd == (CodesFlaged)1)
                    {
                        _SummaryDataOverDeviation10MinAggregation.Status = SummaryStatus.PartialData;
                    }
                    _OverDeviation10MinAggregation.Aggregate();

                    Double aggregatedData = _OverDeviation10MinAggregation.AggregationValue;
                    // Aggregate 220 against nominal 200 gives 10.0. The value is converted before
                    // the aggregation is cleared, but it only depends on the local.
                    aggregatedData = ((aggregatedData - _NominalValue) / _NominalValue) * 100;

                    Int64 startTime = _OverDeviation10MinAggregation.StartTime;
                    Int64 endTime = _OverDeviation10MinAggregation.EndTime;
                    Int64 timeBetweenEndAndStart = endTime - startTime;


                    var duration = TimeSpan.FromTicks(timeBetweenEndAndStart).TotalSeconds;

                    _OverDeviation10MinAggregation.Clear();

                    _SummaryDataOverDeviation10MinAggregation.SummUp(aggregatedData, duration);
                    _SummaryDataOverDeviation10MinAggregation.AddStartAndEndTimeStamp(startTime, endTime);
                }
            }
        }
        #endregion
        #endregion


        #region HarmonicGroupRMS_3Sec
        /// <summary>
        /// Unlike the other initializers, this one registers no delegate, so
        /// SummUpHarmonicGroupRMS3SecAggregation must be called with the harmonic number. It keeps
        /// one aggregation and one summary per harmonic number in dictionaries.
        /// </summary>
        public void InitializeSummaryHarmonicGroupRMS3SecAggregation(int HarmonicNumber, CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (!_IsHarmonicGroupRMS3SecAggregationNeeded)
            {
                _IsHarmonicGroupRMS3SecAggregationNeeded = true;
                _IsSummUpHarmonicGroupRMS3SecAggregation = true;
                _HarmonicGroupRMS3SecAggregation = new Dictionary<Int32, AggregationData>();
                _HarmonicGroupRMS3SecAggregation10MinStart = new Dictionary<Int32, AggregationData>();
                _SummaryDataHarmonicGroupRMS3SecAggregation = new Dictionary<Int32, SummaryDataAggregation>();
            }
            // Covers the case where the all-harmonic initializer already set
            // _IsHarmonicGroupRMS3SecAggregationNeeded: the block above was skipped, and only the
            // per-harmonic summary dictionary is still missing.
            if (_SummaryDataHarmonicGroupRMS3SecAggregation == null)
            {
                _IsSummUpHarmonicGroupRMS3SecAggregation = true;
                _SummaryDataHarmonicGroupRMS3SecAggregation = new Dictionary<Int32, SummaryDataAggregation>();
            }

            // Re-initializing a known harmonic clears its summary and discards its pending
            // snapshot. The running aggregation and its samples are kept.
            if (_SummaryDataHarmonicGroupRMS3SecAggregation.ContainsKey(HarmonicNumber))
            {
                _SummaryDataHarmonicGroupRMS3SecAggregation[HarmonicNumber].Clear();

                if (_HarmonicGroupRMS3SecAggregation10MinStart.ContainsKey(HarmonicNumber))
                {
                    _HarmonicGroupRMS3SecAggregation10MinStart.Remove(HarmonicNumber);

                }
            }

            else
            {
                // A new harmonic number gets a fresh summary. The aggregation is added only if
                // absent, because the all-harmonic initializer may already have created keys 1
                // through _MaxNumberOfHarmonics.
                AggregationData harmAggr = new RMSThreeSecondsAggregation();
                SummaryDataAggregation harmSummData = new SummaryDataAggregation(AvgType);
                if (!_HarmonicGroupRMS3SecAggregation.ContainsKey(HarmonicNumber))
                    _HarmonicGroupRMS3SecAggregation.Add(HarmonicNumber, harmAggr);
                _SummaryDataHarmonicGroupRMS3SecAggregation.Add(HarmonicNumber, harmSummData);


            }
            // Reached on both branches, so the attribute is added whether the harmonic is new or
            // re-initialized.
            _SummaryDataHarmonicGroupRMS3SecAggregation[HarmonicNumber].AddAttribute(Attribute);



        }

        /// <summary>
        /// Indexes the dictionaries directly, so a harmonic number never passed to the initializer
        /// throws KeyNotFoundException. Shares the aggregation dictionary with the all-harmonic
        /// path, so whichever runs first on a full group clears or swaps it for the other.
        /// </summary>
        public void SummUpHarmonicGroupRMS3SecAggregation(Int32 HarmonicNumber)
        {
            if (_HarmonicGroupRMS3SecAggregation[HarmonicNumber].IsGroupFull || (_DoFlush && !_HarmonicGroupRMS3SecAggregation[HarmonicNumber].IsEmpty))
            {
                if (_HarmonicGroupRMS3SecAggregation[HarmonicNumber].Flagd == (CodesFlaged)1)
                    _SummaryDataHarmonicGroupRMS3SecAggregation[HarmonicNumber].Status = SummaryStatus.PartialData;
                _HarmonicGroupRMS3SecAggregation[HarmonicNumber].Aggregate();
                Double aggregatedData = _HarmonicGroupRMS3SecAggregation[HarmonicNumber].AggregationValue;

                Int64 startTime = _HarmonicGroupRMS3SecAggregation[HarmonicNumber].StartTime;
                Int64 endTime = _HarmonicGroupRMS3SecAggregation[HarmonicNumber].EndTime;
                Int64 timeBetweenEndAndStart = endTime - startTime;

                var duration = TimeSpan.FromTicks(timeBetweenEndAndStart).TotalSeconds;

                // Same snapshot handling as the scalar methods, keyed by harmonic number. The
                // entry is removed after cloning so it is used once.
                if (_HarmonicGroupRMS3SecAggregation10MinStart.ContainsKey(HarmonicNumber)) //if new 10 min aggregation started new summ for 3 sec agg also must new started
                {
                    _HarmonicGroupRMS3SecAggregation[HarmonicNumber] = (AggregationData)_HarmonicGroupRMS3SecAggregation10MinStart[HarmonicNumber].Clone();
                    _HarmonicGroupRMS3SecAggregation10MinStart.Remove(HarmonicNumber);
                }
                else
                {

                    _HarmonicGroupRMS3SecAggregation[HarmonicNumber].Clear();
                }
                // The aggregated value goes through CheckPercentageFromNominal with
                // _CurrentMinimumNominalPercentage after the aggregation is reset and before it
                // reaches the summary.
                aggregatedData = CheckPercentageFromNominal(aggregatedData, _CurrentMinimumNominalPercentage);

                _SummaryDataHarmonicGroupRMS3SecAggregation[HarmonicNumber].SummUp(aggregatedData, duration);
                _SummaryDataHarmonicGroupRMS3SecAggregation[HarmonicNumber].AddStartAndEndTimeStamp(startTime, endTime);
            }
        }
        #endregion


        #region AllHarmonicGroupRMS3SecAggregation

        /// <summary>
        /// Setup runs only while the all-harmonic summary is null, and the delegate is registered
        /// only then. Later calls just clear the summary and add the attribute.
        /// </summary>
        public void InitializeSummaryHarmonicGroupAllRMS3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {

            // New dictionaries replace any existing ones, so aggregations and snapshots stored
            // earlier by the per-harmonic initializer are dropped.
            if (_SummaryDataHarmonicGroupAllRMS3SecAggregation == null)
            {
                _IsHarmonicGroupRMS3SecAggregationNeeded = true;
                _HarmonicGroupRMS3SecAggregation = new Dictionary<Int32, AggregationData>();
                _HarmonicGroupRMS3SecAggregation10MinStart = new Dictionary<Int32, AggregationData>();
                _SummaryDataHarmonicGroupAllRMS3SecAggregation = new SummaryDataHarmonicAggregation(AvgType);

                // Fills keys 1 through _MaxNumberOfHarmonics, matching the 1-based indexing in
                // SummUpHarmonicGroupAllRMS3SecAggregation. With three harmonics, keys 1, 2 and 3
                // are created.
                for (int i = 0; i < _MaxNumberOfHarmonics; i++)
                {

                    if (!_HarmonicGroupRMS3SecAggregation.ContainsKey(i + 1))
                    {
                        var tempAggregation = new RMSThreeSecondsAggregation();
                        _HarmonicGroupRMS3SecAggregation.Add(i + 1, tempAggregation);
                    }
                    if (_HarmonicGroupRMS3SecAggregation10MinStart.ContainsKey(i + 1))
                    {
                        _HarmonicGroupRMS3SecAggregation10MinStart.Remove(i + 1);
                    }

                }

                delegate_SummUpAggregationParameters aggrDelegate = SummUpHarmonicGroupAllRMS3SecAggregation;
                _AggregationDelegetas.Add(aggrDelegate);
            }

                // Applied on every call, including the first, before the attribute is added.
                _SummaryDataHarmonicGroupAllRMS3SecAggregation.Clear();

            _SummaryDataHarmonicGroupAllRMS3SecAggregation.AddAttribute(Attribute);

        }

        /// <summary>
        /// The trigger, flag and times come from harmonic 1 alone, so harmonic 1 must exist. With
        /// _MaxNumberOfHarmonics at 0 the initializer creates no keys and the indexer throws.
        /// </summary>
        public void SummUpHarmonicGroupAllRMS3SecAggregation()
        {
            if (_HarmonicGroupRMS3SecAggregation[1].IsGroupFull || (_DoFlush && !_HarmonicGroupRMS3SecAggregation[1].IsEmpty))
            {
                if (_HarmonicGroupRMS3SecAggregation[1].Flagd == (CodesFlaged)1)
                    _SummaryDataHarmonicGroupAllRMS3SecAggregation.Status = SummaryStatus.PartialData;
                //for 1 there is enough to witdh that, because all list are void at same time

                Int64 startTime = _HarmonicGroupRMS3SecAggregation[1].StartTime;
                // Start and end are read before the loop, because the loop clears or replaces
                // harmonic 1's aggregation.
                Int64 endTime = _HarmonicGroupRMS3SecAggregation[1].EndTime;

                Int64 timeBetweenEndAndStart = endTime - startTime;
                var duration = TimeSpan.FromTicks(timeBetweenEndAndStart).TotalSeconds;

                // Index 0 holds NaN so that list index i matches harmonic i. With three harmonics
                // the list ends as [NaN, h1, h2, h3], which is one more than the capacity given.
                List<Double> aggregatedData10 = new List<Double>(_MaxNumberOfHarmonics);
                aggregatedData10.Add(Double.NaN);//First harmonic data in J=NaN
                // Each harmonic is aggregated, then swapped or cleared, in ascending order.
                // Harmonics whose own groups are not full are still aggregated and reset here.
                for (int i = 1;
                     i <= _MaxNumberOfHarmonics;
                     i++)
                {
                    _HarmonicGroupRMS3SecAggregation[i].Aggregate();
                    Double aggregatedData = _HarmonicGroupRMS3SecAggregation[i].AggregationValue;

                    // Snapshots are checked per harmonic, so only harmonics with a stored entry
                    // restart from a clone. The rest are cleared.
                    if (_HarmonicGroupRMS3SecAggregation10MinStart.ContainsKey(i)) //if new 10 min aggregation started new summ for 3 sec agg also must new started
                    {
                        _HarmonicGroupRMS3SecAggregation[i] = (AggregationData)_HarmonicGroupRMS3SecAggregation10MinStart[i].Clone();
                        _HarmonicGroupRMS3SecAggregation10MinStart.Remove(i);
                    }
                    else
                    {
                        _HarmonicGroupRMS3SecAggregation[i].Clear();
                    }

                    // Each harmonic value passes through the same CheckPercentageFromNominal call
                    // as in the per-harmonic path before it is added to the list.
                    aggregatedData = CheckPercentageFromNominal(aggregatedData, _CurrentMinimumNominalPercentage);

                    aggregatedData10.Add(aggregatedData);


                }
                // The whole list, including the leading NaN, is summed with the single duration
                // computed from harmonic 1.
                _SummaryDataHarmonicGroupAllRMS3SecAggregation.SummUp(aggregatedData10, duration);
                // Unlike the scalar summaries, this timestamp call also receives the duration in
                // seconds.
                _SummaryDataHarmonicGroupAllRMS3SecAggregation.AddStartAndEndTimeStamp(startTime, endTime, duration);
            }
        }

        #endregion
    }
}
