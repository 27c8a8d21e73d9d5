/*
 * Keeps running summaries of inter-harmonic group and sub-group values over 3-second and 10-minute
 * windows, either for one inter-harmonic number at a time or for all numbers at once. Each
 * Initialize method lazily creates the AggregationData dictionaries keyed by inter-harmonic number
 * and the matching summary objects, then clears the summary and adds an attribute; the all-in-one
 * variants also add their SummUp method to _AggregationDelegetas. Each SummUp method waits until
 * an aggregator group is full, or is non-empty while _DoFlush is set, then aggregates it, measures
 * its time span, resets the aggregator and records the value and timestamps in the summary. The
 * per-number and all-in-one paths share the same aggregator dictionaries and Needed flags, so
 * either may be initialized first. The file ends with plain accessors for calculated data and
 * summary results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Node.Common.Data.Enums;
using FENROBEX.Server.Common.Data.Codes;

namespace FENROBEX.Node.MathTools.ClassA
{
    public partial class AggregationCollection
    {
        #region INTER-HARMONIC GROUP

        #region INTER-HARMONIC GROUP 3Sec AGGREGATION

        #region INTER-HARMONIC GROUP 3Sec AGGREGATION (for each InterHarmonic)
        //Initialization
        public void InitializeSummaryInterHarmonicGroup3SecAggregation(int InterHarmonicNumber, CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // This block runs on the first call, or when the Needed flag was already raised by the
            // all-in-one initializer but the per-number summary dictionary does not exist yet.
            // Example: the all-in-one path ran first, so the flag is true and the summary
            // dictionary is null; only the summary dictionary is created here, and the aggregators
            // it filled are kept.
            if (!_IsInterHarmonicGroupRMS3SecAggregationNeeded || _SummaryDataInterHarmonicGroupRMS3SecAggregation == null)
            {
                // The aggregator and snapshot dictionaries are replaced only when no initializer
                // for this window has run; recreating them after the all-in-one path would drop
                // the entries it created for every number.
                if (!_IsInterHarmonicGroupRMS3SecAggregationNeeded)
                {
                    _InterHarmonicGroup3SecAggregation = new Dictionary<int, AggregationData>();
                    _InterHarmonicGroup3SecAggregation10MinStart = new Dictionary<int, AggregationData>();
                }
                _IsInterHarmonicGroupRMS3SecAggregationNeeded = true;
                _IsSummUpInterHarmonicGroupRMS3SecAggregation = true;
                _SummaryDataInterHarmonicGroupRMS3SecAggregation = new Dictionary<int, SummaryDataAggregation>();
            }
            // Calling again for a known number clears its summary and drops any saved
            // 10-minute-start snapshot, so its next SummUp resets the aggregator with Clear
            // instead of resuming from that snapshot. The aggregator's current contents are not
            // touched here.
            if (_SummaryDataInterHarmonicGroupRMS3SecAggregation.ContainsKey(InterHarmonicNumber))
            {
                _SummaryDataInterHarmonicGroupRMS3SecAggregation[InterHarmonicNumber].Clear();
                if (_InterHarmonicGroup3SecAggregation10MinStart.ContainsKey(InterHarmonicNumber))
                {
                    _InterHarmonicGroup3SecAggregation10MinStart.Remove(InterHarmonicNumber);
                }
            }
            else
            {
                // The summary is created here, and the aggregator too unless the all-in-one path
                // already added it. Afterwards, both dictionaries hold the same key.
                AggregationData _InterHarmonic3SecAggregate = new RMSThreeSecondsAggregation();
                SummaryDataAggregation _SummaryDataInterHarmonicRMS3SecAggregation = new SummaryDataAggregation(AvgType);
                // The ContainsKey check keeps Dictionary.Add from throwing ArgumentException when
                // the all-in-one initializer already created this key.
                if (!_InterHarmonicGroup3SecAggregation.ContainsKey(InterHarmonicNumber))
                {
                    _InterHarmonicGroup3SecAggregation.Add(InterHarmonicNumber, _InterHarmonic3SecAggregate);
                }
                // This Add cannot collide, because the else branch is only reached when the
                // summary dictionary lacks the key.
                _SummaryDataInterHarmonicGroupRMS3SecAggregation.Add(InterHarmonicNumber, _SummaryDataInterHarmonicRMS3SecAggregation);
            }
            // Runs on both branches, so every call, new or repeated, adds Attribute to a summary
            // that was either just created or just cleared above.
            _SummaryDataInterHarmonicGroupRMS3SecAggregation[InterHarmonicNumber].AddAttribute(Attribute);
        }

        //SummUp   
        public void SummUpInterHarmonicGroup3SecAggregation(int InterHarmonicNumber)
        {
            // Precondition: InterHarmonicNumber must have been initialized, or the dictionary
            // indexer throws KeyNotFoundException. The group is summarized when full, or early
            // when _DoFlush is set and it holds at least one value; an empty group is skipped even
            // during a flush.
            if (_InterHarmonicGroup3SecAggregation[InterHarmonicNumber].IsGroupFull || (_DoFlush && !_InterHarmonicGroup3SecAggregation[InterHarmonicNumber].IsEmpty))
            {
                // The flag is read before Aggregate and before the reset below, so PartialData
                // reflects the samples being summed. Status is only raised to PartialData here and
                // never set back in this method.
                if (_InterHarmonicGroup3SecAggregation[InterHarmonicNumber].Flagd == CodesFlaged.MissingCycles)
                {
                    _SummaryDataInterHarmonicGroupRMS3SecAggregation[InterHarmonicNumber].Status = SummaryStatus.PartialData;
                }
                // Aggregate must run before AggregationValue is read; the value, start and end are
                // all captured before the aggregator is replaced or cleared.
                _InterHarmonicGroup3SecAggregation[InterHarmonicNumber].Aggregate();
                double _aggregationValue = _InterHarmonicGroup3SecAggregation[InterHarmonicNumber].AggregationValue;
                long _startTime = _InterHarmonicGroup3SecAggregation[InterHarmonicNumber].StartTime;
                long _endTime = _InterHarmonicGroup3SecAggregation[InterHarmonicNumber].EndTime;
                long _duration = _endTime - _startTime;
                // Ticks are 100 ns each. Example: start 0 and end 30,000,000 ticks give a duration
                // of 3.0 seconds, which is passed to the summary as the weight of this value.
                double _totalSeconds = TimeSpan.FromTicks(_duration).TotalSeconds;
                // If a snapshot is stored for this number, the aggregator is replaced by a clone
                // of it and the snapshot removed, so it is used at most once; otherwise the same
                // aggregator object is cleared for the next window.
                if (_InterHarmonicGroup3SecAggregation10MinStart.ContainsKey(InterHarmonicNumber))
                {
                    _InterHarmonicGroup3SecAggregation[InterHarmonicNumber] = (AggregationData)_InterHarmonicGroup3SecAggregation10MinStart[InterHarmonicNumber].Clone();
                    _InterHarmonicGroup3SecAggregation10MinStart.Remove(InterHarmonicNumber);
                }
                else
                {
                    _InterHarmonicGroup3SecAggregation[InterHarmonicNumber].Clear();
                }
                // The raw aggregated value is passed through CheckPercentageFromNominal with
                // _CurrentMinimumNominalPercentage, and only that result reaches the summary.
                _aggregationValue = CheckPercentageFromNominal(_aggregationValue, _CurrentMinimumNominalPercentage);
                _SummaryDataInterHarmonicGroupRMS3SecAggregation[InterHarmonicNumber].SummUp(_aggregationValue, _totalSeconds);
                // The per-number summary takes the two-argument timestamp call; the all-in-one
                // summary below also receives the duration.
                _SummaryDataInterHarmonicGroupRMS3SecAggregation[InterHarmonicNumber].AddStartAndEndTimeStamp(_startTime, _endTime);
            }
        }
        #endregion

        #region INTER-HARMONIC GROUP 3Sec AGGREGATION (for each InterHarmonic all in one)
        //Initialization
        public void InitializeSummaryInterHarmonicGroupAll3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // Setup sits behind the null check on the summary, so dictionary creation, snapshot
            // removal and delegate registration happen only on the first call; later calls only
            // clear the summary and add the attribute.
            if (_SummaryDataInterHarmonicGroupAllRMS3SecAggregation == null)
            {
                // Raising the shared Needed flag makes a later per-number initializer keep these
                // dictionaries instead of recreating them. This path does not set the SummUp flag
                // that the per-number initializer raises.
                _IsInterHarmonicGroupRMS3SecAggregationNeeded = true;
                _SummaryDataInterHarmonicGroupAllRMS3SecAggregation = new SummaryDataHarmonicAggregation(AvgType);
                // Null checks keep dictionaries already created by the per-number initializer,
                // along with its aggregators.
                if (_InterHarmonicGroup3SecAggregation == null)
                {
                    _InterHarmonicGroup3SecAggregation = new Dictionary<int, AggregationData>();
                }
                if (_InterHarmonicGroup3SecAggregation10MinStart == null)
                {
                    _InterHarmonicGroup3SecAggregation10MinStart = new Dictionary<int, AggregationData>();
                }
                // Covers every number from 0 to MAX_NUMBER_OF_INTER_HARMONICS - 1. Example: if
                // number 5 was set up per-number, its aggregator is kept and only missing numbers
                // get new ones, while any stored snapshot is removed for every number in the
                // range, including 5.
                for (int i = 0; i < MAX_NUMBER_OF_INTER_HARMONICS; i++)
                {
                    if (_InterHarmonicGroup3SecAggregation10MinStart.ContainsKey(i))
                    {
                        _InterHarmonicGroup3SecAggregation10MinStart.Remove(i);
                    }
                    if (!_InterHarmonicGroup3SecAggregation.ContainsKey(i))
                    {
                        AggregationData _HarmonicSubGroupAggregate = new RMSThreeSecondsAggregation();
                        _InterHarmonicGroup3SecAggregation.Add(i, _HarmonicSubGroupAggregate);
                    }
                }
                // The all-in-one SummUp is added to _AggregationDelegetas inside the once-only
                // block, so repeated initialization does not register it twice.
                delegate_SummUpAggregationParameters SummUpAggregationParameters = new delegate_SummUpAggregationParameters(SummUpInterHarmonicGroupAll3SecAggregation);
                _AggregationDelegetas.Add(SummUpAggregationParameters);
            }
            // Runs on every call, so re-initializing discards the accumulated all-in-one summary
            // but leaves the aggregators as they are.
            _SummaryDataInterHarmonicGroupAllRMS3SecAggregation.Clear();
            _SummaryDataInterHarmonicGroupAllRMS3SecAggregation.AddAttribute(Attribute);
        }

        //SummUp
        public void SummUpInterHarmonicGroupAll3SecAggregation()
        {
            // Entry 1 stands for the whole set: its fullness, flush state, missing-cycle flag and
            // time span decide for all entries, and the other entries are aggregated whatever
            // their own fill state. Key 1 exists after the initializer when
            // MAX_NUMBER_OF_INTER_HARMONICS is above 1; otherwise the indexer throws.
            if (_InterHarmonicGroup3SecAggregation[1].IsGroupFull || (_DoFlush && !_InterHarmonicGroup3SecAggregation[1].IsEmpty))
            {
                if (_InterHarmonicGroup3SecAggregation[1].Flagd == CodesFlaged.MissingCycles)
                {
                    _SummaryDataInterHarmonicGroupAllRMS3SecAggregation.Status = SummaryStatus.PartialData;
                }
                // Start and end are read from entry 1 before the loop, because the loop resets
                // entry 1 along with the others.
                long _startTime = _InterHarmonicGroup3SecAggregation[1].StartTime;
                long _endTime = _InterHarmonicGroup3SecAggregation[1].EndTime;
                long _duration = _endTime - _startTime;
                double _totalSeconds = TimeSpan.FromTicks(_duration).TotalSeconds;

                // Capacity is preset to the count; position i in the list holds the value for
                // inter-harmonic number i, in order from 0 upward, and the summary receives them
                // in that order.
                List<double> _listOfAggregationValues = new List<double>(MAX_NUMBER_OF_INTER_HARMONICS);
                for (int i = 0; i < MAX_NUMBER_OF_INTER_HARMONICS; i++)
                {
                    // Each entry is aggregated, read, then resumed from its snapshot or cleared,
                    // the same order as the per-number path, so every entry starts the next window
                    // at the same time.
                    _InterHarmonicGroup3SecAggregation[i].Aggregate();
                    double _aggregationValue = _InterHarmonicGroup3SecAggregation[i].AggregationValue;
                    if (_InterHarmonicGroup3SecAggregation10MinStart.ContainsKey(i))
                    {
                        _InterHarmonicGroup3SecAggregation[i] = (AggregationData)_InterHarmonicGroup3SecAggregation10MinStart[i].Clone();
                        _InterHarmonicGroup3SecAggregation10MinStart.Remove(i);
                    }
                    else
                    {
                        _InterHarmonicGroup3SecAggregation[i].Clear();
                    }
                    _aggregationValue = CheckPercentageFromNominal(_aggregationValue, _CurrentMinimumNominalPercentage);
                    _listOfAggregationValues.Add(_aggregationValue);
                }
                // One SummUp call records the whole list for this window, weighted by entry 1's
                // duration.
                _SummaryDataInterHarmonicGroupAllRMS3SecAggregation.SummUp(_listOfAggregationValues, _totalSeconds);
                _SummaryDataInterHarmonicGroupAllRMS3SecAggregation.AddStartAndEndTimeStamp(_startTime, _endTime, _totalSeconds);
            }
        }
        #endregion

        #endregion INTER-HARMONIC GROUP 3Sec AGGREGATION

        #region INTER-HARMONIC GROUP 10Min AGGREGATION

        #region INTER-HARMONIC GROUP 10Min AGGREGATION (for each InterHarmonic)

        //Initialization
        public void InitializeSummaryInterHarmonicGroup10MinAggregation(int InterHarmonicNumber, CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // Same lazy setup as the 3-second initializer; the 10-minute path has no snapshot
            // dictionary, so only the aggregator dictionary is created when no initializer has
            // run.
            if (!_IsInterHarmonicGroupRMS10MinAggregationNeeded || _SummaryDataInterHarmonicGroupRMS10MinAggregation == null)
            {
                if (!_IsInterHarmonicGroupRMS10MinAggregationNeeded)
                {
                    _InterHarmonicGroup10MinAggregation = new Dictionary<int, AggregationData>();
                }
                _IsInterHarmonicGroupRMS10MinAggregationNeeded = true;
                _IsSummUpInterHarmonicGroupRMS10MinAggregation = true;
                _SummaryDataInterHarmonicGroupRMS10MinAggregation = new Dictionary<int, SummaryDataAggregation>();
            }
            // Re-initializing a known number only clears its summary; there is no snapshot to
            // drop, and the aggregator keeps its contents.
            if (_SummaryDataInterHarmonicGroupRMS10MinAggregation.ContainsKey(InterHarmonicNumber))
            {
                _SummaryDataInterHarmonicGroupRMS10MinAggregation[InterHarmonicNumber].Clear();
            }
            else
            {
                AggregationData _InterHarmonic10MinAggregate = new RMSTenMinutesAggregation();
                SummaryDataAggregation _SummaryDataInterHarmonicRMS10MinAggregation = new SummaryDataAggregation(AvgType);
                if (!_InterHarmonicGroup10MinAggregation.ContainsKey(InterHarmonicNumber))
                {
                    _InterHarmonicGroup10MinAggregation.Add(InterHarmonicNumber, _InterHarmonic10MinAggregate);
                }
                _SummaryDataInterHarmonicGroupRMS10MinAggregation.Add(InterHarmonicNumber, _SummaryDataInterHarmonicRMS10MinAggregation);
            }
            _SummaryDataInterHarmonicGroupRMS10MinAggregation[InterHarmonicNumber].AddAttribute(Attribute);
        }

        //SummUp   
        public void SummUpInterHarmonicGroup10MinAggregation(int InterHarmonicNumber)
        {
            // Precondition: the number must have been initialized. Fullness or a non-empty flush
            // opens the step, but the inner check below can still skip it.
            if (_InterHarmonicGroup10MinAggregation[InterHarmonicNumber].IsGroupFull || (_DoFlush && !_InterHarmonicGroup10MinAggregation[InterHarmonicNumber].IsEmpty))
            {
                // Only a summary that is still empty is filled, so just the first completed window
                // after initialization is recorded. While the summary holds a value, a full
                // aggregator is left as is, neither aggregated nor cleared, until the initializer
                // clears the summary.
                if (_SummaryDataInterHarmonicGroupRMS10MinAggregation[InterHarmonicNumber].IsEmpty)
                {
                    // Checked before Aggregate and Clear so the PartialData status describes the
                    // window being summed.
                    if (_InterHarmonicGroup10MinAggregation[InterHarmonicNumber].Flagd == CodesFlaged.MissingCycles)
                    {
                        _SummaryDataInterHarmonicGroupRMS10MinAggregation[InterHarmonicNumber].Status = SummaryStatus.PartialData;
                    }
                    _InterHarmonicGroup10MinAggregation[InterHarmonicNumber].Aggregate();
                    double _aggregationValue = _InterHarmonicGroup10MinAggregation[InterHarmonicNumber].AggregationValue;
                    long _startTime = _InterHarmonicGroup10MinAggregation[InterHarmonicNumber].StartTime;
                    long _endTime = _InterHarmonicGroup10MinAggregation[InterHarmonicNumber].EndTime;
                    long _duration = _endTime - _startTime;
                    // Example: a duration of 6,000,000,000 ticks gives 600 seconds.
                    double _totalSeconds = TimeSpan.FromTicks(_duration).TotalSeconds;
                    // Cleared after value and times are read; the 10-minute path never resumes
                    // from a snapshot, so every new window starts empty.
                    _InterHarmonicGroup10MinAggregation[InterHarmonicNumber].Clear();
                    _aggregationValue = CheckPercentageFromNominal(_aggregationValue, _CurrentMinimumNominalPercentage);
                    _SummaryDataInterHarmonicGroupRMS10MinAggregation[InterHarmonicNumber].SummUp(_aggregationValue, _totalSeconds);
                    _SummaryDataInterHarmonicGroupRMS10MinAggregation[InterHarmonicNumber].AddStartAndEndTimeStamp(_startTime, _endTime);
                }
            }
        }
        #endregion

        #region INTER-HARMONIC GROUP 10Min AGGREGATION (for each InterHarmonic all in one)

        //Initialization
        public void InitializeSummaryInterHarmonicGroupAll10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // Once-only setup like the 3-second all-in-one initializer, minus snapshot handling;
            // the shared Needed flag is raised so the per-number initializer keeps these
            // aggregators.
            if (_SummaryDataInterHarmonicGroupAllRMS10MinAggregation == null)
            {
                _IsInterHarmonicGroupRMS10MinAggregationNeeded = true;
                _SummaryDataInterHarmonicGroupAllRMS10MinAggregation = new SummaryDataHarmonicAggregation(AvgType);
                if (_InterHarmonicGroup10MinAggregation == null)
                {
                    _InterHarmonicGroup10MinAggregation = new Dictionary<int, AggregationData>();
                }
                // Missing numbers get new 10-minute aggregators; numbers already set up per-number
                // keep theirs, so both paths feed from the same objects.
                for (int i = 0; i < MAX_NUMBER_OF_INTER_HARMONICS; i++)
                {
                    if (!_InterHarmonicGroup10MinAggregation.ContainsKey(i))
                    {
                        AggregationData _HarmonicSubGroupAggregate = new RMSTenMinutesAggregation();
                        _InterHarmonicGroup10MinAggregation.Add(i, _HarmonicSubGroupAggregate);
                    }
                }
                // Registered only inside the once-only block, so the delegate list receives this
                // method at most once per instance.
                delegate_SummUpAggregationParameters SummUpAggregationParameters = new delegate_SummUpAggregationParameters(SummUpInterHarmonicGroupAll10MinAggregation);
                _AggregationDelegetas.Add(SummUpAggregationParameters);
            }
            // Runs on every call, emptying the summary so the IsEmpty gate in SummUp lets the next
            // window through.
            _SummaryDataInterHarmonicGroupAllRMS10MinAggregation.Clear();
            _SummaryDataInterHarmonicGroupAllRMS10MinAggregation.AddAttribute(Attribute);
        }

        //SummUp
        public void SummUpInterHarmonicGroupAll10MinAggregation()
        {
            // Entry 1 again decides fullness, flush, flag and time span for the whole set; its key
            // must exist or the indexer throws.
            if (_InterHarmonicGroup10MinAggregation[1].IsGroupFull || (_DoFlush && !_InterHarmonicGroup10MinAggregation[1].IsEmpty))
            {
                // The same empty-summary gate as the per-number 10-minute path: once a list is
                // recorded, later full windows are skipped and the aggregators keep their data
                // until re-initialization.
                if (_SummaryDataInterHarmonicGroupAllRMS10MinAggregation.IsEmpty)
                {
                    if (_InterHarmonicGroup10MinAggregation[1].Flagd == CodesFlaged.MissingCycles)
                    {
                        _SummaryDataInterHarmonicGroupAllRMS10MinAggregation.Status = SummaryStatus.PartialData;
                    }
                    // Times come from entry 1 before the loop clears it.
                    long _startTime = _InterHarmonicGroup10MinAggregation[1].StartTime;
                    long _endTime = _InterHarmonicGroup10MinAggregation[1].EndTime;
                    long _duration = _endTime - _startTime;
                    double _totalSeconds = TimeSpan.FromTicks(_duration).TotalSeconds;
                    List<double> _listOfAggregationValues = new List<double>(MAX_NUMBER_OF_INTER_HARMONICS);
                    // Every entry is aggregated, read and cleared in turn, so list position i
                    // holds number i's value.
                    for (int i = 0; i < MAX_NUMBER_OF_INTER_HARMONICS; i++)
                    {
                        _InterHarmonicGroup10MinAggregation[i].Aggregate();
                        double _aggregationValue = _InterHarmonicGroup10MinAggregation[i].AggregationValue;
                        _InterHarmonicGroup10MinAggregation[i].Clear();
                        _aggregationValue = CheckPercentageFromNominal(_aggregationValue, _CurrentMinimumNominalPercentage);
                        _listOfAggregationValues.Add(_aggregationValue);
                    }
                    // The list and duration go to the harmonic summary, followed by the
                    // three-argument timestamp call.
                    _SummaryDataInterHarmonicGroupAllRMS10MinAggregation.SummUp(_listOfAggregationValues, _totalSeconds);
                    _SummaryDataInterHarmonicGroupAllRMS10MinAggregation.AddStartAndEndTimeStamp(_startTime, _endTime, _totalSeconds);
                }
            }
        }
        #endregion

        #endregion INTER-HARMONIC GROUP 10Min AGGREGATION

        #endregion INTER-HARMONIC GROUP

        #region INTER-HARMONIC SUB-GROUP

        #region INTER-HARMONIC SUB-GROUP 3Sec AGGREGATION

        #region INTER-HARMONIC SUB-GROUP 3Sec AGGREGATION (for each InterHarmonic)

        //Initialization
        public void InitializeSummaryInterHarmonicSubGroup3SecAggregation(int InterHarmonicNumber, CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // Mirrors the group 3-second initializer on the sub-group dictionaries and flags,
            // which are separate from the group ones; the block runs on the first call or when
            // only the all-in-one sub-group initializer has run.
            if (!_IsInterHarmonicSubGroupRMS3SecAggregationNeeded || _SummaryDataInterHarmonicSubGroupRMS3SecAggregation == null)
            {
                if (!_IsInterHarmonicSubGroupRMS3SecAggregationNeeded)
                {
                    _InterHarmonicSubGroup3SecAggregation = new Dictionary<int, AggregationData>();
                    _InterHarmonicSubGroup3SecAggregation10MinStart = new Dictionary<int, AggregationData>();
                }
                _IsInterHarmonicSubGroupRMS3SecAggregationNeeded = true;
                _IsSummUpInterHarmonicSubGroupRMS3SecAggregation = true;
                _SummaryDataInterHarmonicSubGroupRMS3SecAggregation = new Dictionary<int, SummaryDataAggregation>();
            }
            // Repeating a known number clears its summary and drops its sub-group snapshot, so the
            // next SummUp clears the aggregator instead of resuming.
            if (_SummaryDataInterHarmonicSubGroupRMS3SecAggregation.ContainsKey(InterHarmonicNumber))
            {
                _SummaryDataInterHarmonicSubGroupRMS3SecAggregation[InterHarmonicNumber].Clear();
                if (_InterHarmonicSubGroup3SecAggregation10MinStart.ContainsKey(InterHarmonicNumber))
                {
                    _InterHarmonicSubGroup3SecAggregation10MinStart.Remove(InterHarmonicNumber);
                }
            }
            else
            {
                AggregationData _InterHarmonic3SecAggregate = new RMSThreeSecondsAggregation();
                SummaryDataAggregation _SummaryDataInterHarmonicRMS3SecAggregation = new SummaryDataAggregation(AvgType);
                // Guards against the ArgumentException from Add when the all-in-one sub-group
                // initializer already created this key.
                if (!_InterHarmonicSubGroup3SecAggregation.ContainsKey(InterHarmonicNumber))
                {
                    _InterHarmonicSubGroup3SecAggregation.Add(InterHarmonicNumber, _InterHarmonic3SecAggregate);
                }
                _SummaryDataInterHarmonicSubGroupRMS3SecAggregation.Add(InterHarmonicNumber, _SummaryDataInterHarmonicRMS3SecAggregation);
            }
            // Reached on both branches, so the attribute is always added after any clear.
            _SummaryDataInterHarmonicSubGroupRMS3SecAggregation[InterHarmonicNumber].AddAttribute(Attribute);
        }

        //SummUp   
        public void SummUpInterHarmonicSubGroup3SecAggregation(int InterHarmonicNumber)
        {
            // Same trigger as the group version: a full group, or a non-empty one during a flush;
            // an uninitialized number throws KeyNotFoundException.
            if (_InterHarmonicSubGroup3SecAggregation[InterHarmonicNumber].IsGroupFull || (_DoFlush && !_InterHarmonicSubGroup3SecAggregation[InterHarmonicNumber].IsEmpty))
            {
                if (_InterHarmonicSubGroup3SecAggregation[InterHarmonicNumber].Flagd == CodesFlaged.MissingCycles)
                {
                    _SummaryDataInterHarmonicSubGroupRMS3SecAggregation[InterHarmonicNumber].Status = SummaryStatus.PartialData;
                }
                // Value and times are captured before the aggregator is replaced or cleared below.
                _InterHarmonicSubGroup3SecAggregation[InterHarmonicNumber].Aggregate();
                double _aggregationValue = _InterHarmonicSubGroup3SecAggregation[InterHarmonicNumber].AggregationValue;
                long _startTime = _InterHarmonicSubGroup3SecAggregation[InterHarmonicNumber].StartTime;
                long _endTime = _InterHarmonicSubGroup3SecAggregation[InterHarmonicNumber].EndTime;
                long _duration = _endTime - _startTime;
                double _totalSeconds = TimeSpan.FromTicks(_duration).TotalSeconds;
                // A stored sub-group snapshot is cloned into place and removed, so it seeds only
                // one window; without one the aggregator is cleared.
                if (_InterHarmonicSubGroup3SecAggregation10MinStart.ContainsKey(InterHarmonicNumber))
                {
                    _InterHarmonicSubGroup3SecAggregation[InterHarmonicNumber] = (AggregationData)_InterHarmonicSubGroup3SecAggregation10MinStart[InterHarmonicNumber].Clone();
                    _InterHarmonicSubGroup3SecAggregation10MinStart.Remove(InterHarmonicNumber);
                }
                else
                {
                    _InterHarmonicSubGroup3SecAggregation[InterHarmonicNumber].Clear();
                }
                // The sub-group value goes through the same nominal-percentage check before the
                // summary records it with its duration.
                _aggregationValue = CheckPercentageFromNominal(_aggregationValue, _CurrentMinimumNominalPercentage);
                _SummaryDataInterHarmonicSubGroupRMS3SecAggregation[InterHarmonicNumber].SummUp(_aggregationValue, _totalSeconds);
                _SummaryDataInterHarmonicSubGroupRMS3SecAggregation[InterHarmonicNumber].AddStartAndEndTimeStamp(_startTime, _endTime);
            }
        }
        #endregion

        #region INTER-HARMONIC SUB-GROUP 3Sec AGGREGATION (for each InterHarmonic all in one)
        //Initialization
        public void InitializeSummaryInterHarmonicSubGroupAll3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // First call only: creates the sub-group harmonic summary and any missing
            // dictionaries, and raises the sub-group Needed flag so the per-number sub-group
            // initializer keeps them.
            if (_SummaryDataInterHarmonicSubGroupAllRMS3SecAggregation == null)
            {
                _IsInterHarmonicSubGroupRMS3SecAggregationNeeded = true;
                _SummaryDataInterHarmonicSubGroupAllRMS3SecAggregation = new SummaryDataHarmonicAggregation(AvgType);
                if (_InterHarmonicSubGroup3SecAggregation == null)
                {
                    _InterHarmonicSubGroup3SecAggregation = new Dictionary<int, AggregationData>();
                }
                if (_InterHarmonicSubGroup3SecAggregation10MinStart == null)
                {
                    _InterHarmonicSubGroup3SecAggregation10MinStart = new Dictionary<int, AggregationData>();
                }
                // Removes every stored sub-group snapshot in range and adds aggregators only for
                // numbers the per-number path has not created.
                for (int i = 0; i < MAX_NUMBER_OF_INTER_HARMONICS; i++)
                {
                    if (_InterHarmonicSubGroup3SecAggregation10MinStart.ContainsKey(i))
                    {
                        _InterHarmonicSubGroup3SecAggregation10MinStart.Remove(i);
                    }
                    if (!_InterHarmonicSubGroup3SecAggregation.ContainsKey(i))
                    {
                        AggregationData _HarmonicSubGroupAggregate = new RMSThreeSecondsAggregation();
                        _InterHarmonicSubGroup3SecAggregation.Add(i, _HarmonicSubGroupAggregate);
                    }
                }
                // Adds the sub-group all-in-one SummUp to the same _AggregationDelegetas list as
                // the group delegates, once.
                delegate_SummUpAggregationParameters SummUpAggregationParameters = new delegate_SummUpAggregationParameters(SummUpInterHarmonicSubGroupAll3SecAggregation);
                _AggregationDelegetas.Add(SummUpAggregationParameters);
            }
            // Every call clears the sub-group all-in-one summary and then adds the attribute.
            _SummaryDataInterHarmonicSubGroupAllRMS3SecAggregation.Clear();
            _SummaryDataInterHarmonicSubGroupAllRMS3SecAggregation.AddAttribute(Attribute);
        }

        //SummUp
        public void SummUpInterHarmonicSubGroupAll3SecAggregation()
        {
            // Entry 1 of the sub-group dictionary governs when all sub-group entries are
            // summarized and supplies their shared time span.
            if (_InterHarmonicSubGroup3SecAggregation[1].IsGroupFull || (_DoFlush && !_InterHarmonicSubGroup3SecAggregation[1].IsEmpty))
            {
                if (_InterHarmonicSubGroup3SecAggregation[1].Flagd == CodesFlaged.MissingCycles)
                {
                    _SummaryDataInterHarmonicSubGroupAllRMS3SecAggregation.Status = SummaryStatus.PartialData;
                }
                // Read before the loop, because the loop resets entry 1.
                long _startTime = _InterHarmonicSubGroup3SecAggregation[1].StartTime;
                long _endTime = _InterHarmonicSubGroup3SecAggregation[1].EndTime;
                long _duration = _endTime - _startTime;
                double _totalSeconds = TimeSpan.FromTicks(_duration).TotalSeconds;

                List<double> _listOfAggregationValues = new List<double>(MAX_NUMBER_OF_INTER_HARMONICS);
                for (int i = 0; i < MAX_NUMBER_OF_INTER_HARMONICS; i++)
                {
                    // Each sub-group entry is aggregated and read, then resumed from its snapshot
                    // or cleared, keeping all entries aligned on the same window.
                    _InterHarmonicSubGroup3SecAggregation[i].Aggregate();
                    double _aggregationValue = _InterHarmonicSubGroup3SecAggregation[i].AggregationValue;
                    if (_InterHarmonicSubGroup3SecAggregation10MinStart.ContainsKey(i))
                    {
                        _InterHarmonicSubGroup3SecAggregation[i] = (AggregationData)_InterHarmonicSubGroup3SecAggregation10MinStart[i].Clone();
                        _InterHarmonicSubGroup3SecAggregation10MinStart.Remove(i);
                    }
                    else
                    {
                        _InterHarmonicSubGroup3SecAggregation[i].Clear();
                    }
                    _aggregationValue = CheckPercentageFromNominal(_aggregationValue, _CurrentMinimumNominalPercentage);
                    _listOfAggregationValues.Add(_aggregationValue);
                }
                // One list per window, indexed by inter-harmonic number, weighted by entry 1's
                // duration.
                _SummaryDataInterHarmonicSubGroupAllRMS3SecAggregation.SummUp(_listOfAggregationValues, _totalSeconds);
                _SummaryDataInterHarmonicSubGroupAllRMS3SecAggregation.AddStartAndEndTimeStamp(_startTime, _endTime, _totalSeconds);
            }
        }
        #endregion

        #endregion INTER-HARMONIC SUB-GROUP 3Sec AGGREGATION

        #region INTER-HARMONIC SUB-GROUP 10Min AGGREGATION

        #region INTER-HARMONIC SUB-GROUP 10Min AGGREGATION (for each InterHarmonic)

        //Initialization
        public void InitializeSummaryInterHarmonicSubGroup10MinAggregation(int InterHarmonicNumber, CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // Sub-group copy of the 10-minute per-number setup; only the aggregator and summary
            // dictionaries exist here, with no snapshot handling.
            if (!_IsInterHarmonicSubGroupRMS10MinAggregationNeeded || _SummaryDataInterHarmonicSubGroupRMS10MinAggregation == null)
            {
                if (!_IsInterHarmonicSubGroupRMS10MinAggregationNeeded)
                {
                    _InterHarmonicSubGroup10MinAggregation = new Dictionary<int, AggregationData>();
                }
                _IsInterHarmonicSubGroupRMS10MinAggregationNeeded = true;
                _IsSummUpInterHarmonicSubGroupRMS10MinAggregation = true;
                _SummaryDataInterHarmonicSubGroupRMS10MinAggregation = new Dictionary<int, SummaryDataAggregation>();
            }
            // Repeating a number clears only its summary; its aggregator keeps any data gathered
            // so far.
            if (_SummaryDataInterHarmonicSubGroupRMS10MinAggregation.ContainsKey(InterHarmonicNumber))
            {
                _SummaryDataInterHarmonicSubGroupRMS10MinAggregation[InterHarmonicNumber].Clear();
            }
            else
            {
                AggregationData _InterHarmonic10MinAggregate = new RMSTenMinutesAggregation();
                SummaryDataAggregation _SummaryDataInterHarmonicRMS10MinAggregation = new SummaryDataAggregation(AvgType);
                if (!_InterHarmonicSubGroup10MinAggregation.ContainsKey(InterHarmonicNumber))
                {
                    _InterHarmonicSubGroup10MinAggregation.Add(InterHarmonicNumber, _InterHarmonic10MinAggregate);
                }
                _SummaryDataInterHarmonicSubGroupRMS10MinAggregation.Add(InterHarmonicNumber, _SummaryDataInterHarmonicRMS10MinAggregation);
            }
            _SummaryDataInterHarmonicSubGroupRMS10MinAggregation[InterHarmonicNumber].AddAttribute(Attribute);
        }

        //SummUp   
        public void SummUpInterHarmonicSubGroup10MinAggregation(int InterHarmonicNumber)
        {
            // Precondition: the number must have been initialized for sub-group 10-minute
            // aggregation.
            if (_InterHarmonicSubGroup10MinAggregation[InterHarmonicNumber].IsGroupFull || (_DoFlush && !_InterHarmonicSubGroup10MinAggregation[InterHarmonicNumber].IsEmpty))
            {
                // Only an empty summary takes a value, so one window is recorded per
                // initialization; later full windows are skipped and left uncleared.
                if (_SummaryDataInterHarmonicSubGroupRMS10MinAggregation[InterHarmonicNumber].IsEmpty)
                {
                    if (_InterHarmonicSubGroup10MinAggregation[InterHarmonicNumber].Flagd == CodesFlaged.MissingCycles)
                    {
                        _SummaryDataInterHarmonicSubGroupRMS10MinAggregation[InterHarmonicNumber].Status = SummaryStatus.PartialData;
                    }
                    _InterHarmonicSubGroup10MinAggregation[InterHarmonicNumber].Aggregate();
                    double _aggregationValue = _InterHarmonicSubGroup10MinAggregation[InterHarmonicNumber].AggregationValue;
                    long _startTime = _InterHarmonicSubGroup10MinAggregation[InterHarmonicNumber].StartTime;
                    long _endTime = _InterHarmonicSubGroup10MinAggregation[InterHarmonicNumber].EndTime;
                    long _duration = _endTime - _startTime;
                    double _totalSeconds = TimeSpan.FromTicks(_duration).TotalSeconds;
                    // Cleared right after value and times are read, with no snapshot resume, so
                    // the next window starts empty.
                    _InterHarmonicSubGroup10MinAggregation[InterHarmonicNumber].Clear();
                    _aggregationValue = CheckPercentageFromNominal(_aggregationValue, _CurrentMinimumNominalPercentage);
                    _SummaryDataInterHarmonicSubGroupRMS10MinAggregation[InterHarmonicNumber].SummUp(_aggregationValue, _totalSeconds);
                    _SummaryDataInterHarmonicSubGroupRMS10MinAggregation[InterHarmonicNumber].AddStartAndEndTimeStamp(_startTime, _endTime);
                }
            }
        }
        #endregion

        #region INTER-HARMONIC SUB-GROUP 10Min AGGREGATION (for each InterHarmonic all in one)

        //Initialization
        public void InitializeSummaryInterHarmonicSubGroupAll10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // Once-only setup for the sub-group 10-minute all-in-one summary; later calls only
            // clear and add the attribute.
            if (_SummaryDataInterHarmonicSubGroupAllRMS10MinAggregation == null)
            {
                _IsInterHarmonicSubGroupRMS10MinAggregationNeeded = true;
                _SummaryDataInterHarmonicSubGroupAllRMS10MinAggregation = new SummaryDataHarmonicAggregation(AvgType);
                if (_InterHarmonicSubGroup10MinAggregation == null)
                {
                    _InterHarmonicSubGroup10MinAggregation = new Dictionary<int, AggregationData>();
                }
                // Creates missing sub-group 10-minute aggregators; existing per-number entries are
                // shared, not replaced.
                for (int i = 0; i < MAX_NUMBER_OF_INTER_HARMONICS; i++)
                {
                    if (!_InterHarmonicSubGroup10MinAggregation.ContainsKey(i))
                    {
                        AggregationData _HarmonicSubGroupAggregate = new RMSTenMinutesAggregation();
                        _InterHarmonicSubGroup10MinAggregation.Add(i, _HarmonicSubGroupAggregate);
                    }
                }
                // Added to _AggregationDelegetas once, from inside the null-guarded block.
                delegate_SummUpAggregationParameters SummUpAggregationParameters = new delegate_SummUpAggregationParameters(SummUpInterHarmonicSubGroupAll10MinAggregation);
                _AggregationDelegetas.Add(SummUpAggregationParameters);
            }
            _SummaryDataInterHarmonicSubGroupAllRMS10MinAggregation.Clear();
            _SummaryDataInterHarmonicSubGroupAllRMS10MinAggregation.AddAttribute(Attribute);
        }

        //SummUp
        public void SummUpInterHarmonicSubGroupAll10MinAggregation()
        {
            // Entry 1 decides for all sub-group 10-minute entries and must exist.
            if (_InterHarmonicSubGroup10MinAggregation[1].IsGroupFull || (_DoFlush && !_InterHarmonicSubGroup10MinAggregation[1].IsEmpty))
            {
                // The empty-summary gate allows one recorded list per initialization.
                if (_SummaryDataInterHarmonicSubGroupAllRMS10MinAggregation.IsEmpty)
                {
                    if (_InterHarmonicSubGroup10MinAggregation[1].Flagd == CodesFlaged.MissingCycles)
                    {
                        _SummaryDataInterHarmonicSubGroupAllRMS10MinAggregation.Status = SummaryStatus.PartialData;
                    }
                    long _startTime = _InterHarmonicSubGroup10MinAggregation[1].StartTime;
                    long _endTime = _InterHarmonicSubGroup10MinAggregation[1].EndTime;
                    long _duration = _endTime - _startTime;
                    double _totalSeconds = TimeSpan.FromTicks(_duration).TotalSeconds;
                    // Position i receives number i's value as the loop aggregates, reads and
                    // clears each entry.
                    List<double> _listOfAggregationValues = new List<double>(MAX_NUMBER_OF_INTER_HARMONICS);
                    for (int i = 0; i < MAX_NUMBER_OF_INTER_HARMONICS; i++)
                    {
                        _InterHarmonicSubGroup10MinAggregation[i].Aggregate();
                        double _aggregationValue = _InterHarmonicSubGroup10MinAggregation[i].AggregationValue;
                        _InterHarmonicSubGroup10MinAggregation[i].Clear();
                        _aggregationValue = CheckPercentageFromNominal(_aggregationValue, _CurrentMinimumNominalPercentage);
                        _listOfAggregationValues.Add(_aggregationValue);
                    }
                    // Records the list with entry 1's duration, then the start, end and duration
                    // timestamps.
                    _SummaryDataInterHarmonicSubGroupAllRMS10MinAggregation.SummUp(_listOfAggregationValues, _totalSeconds);
                    _SummaryDataInterHarmonicSubGroupAllRMS10MinAggregation.AddStartAndEndTimeStamp(_startTime, _endTime, _totalSeconds);
                }
            }
        }

        #endregion

        #endregion INTER-HARMONIC SUB-GROUP 10Min AGGREGATION

        #endregion INTER-HARMONIC SUB-GROUP

        #region PROPERTIES

        #region DATA (result of calculation)
        /// <summary>
        /// Plain field accessors with no validation; any double, NaN included, is stored as given.
        /// </summary>
        public double CrestFactorData
        {
            get { return _CrestFactorData; }
            set { _CrestFactorData = value; }
        }
        public double RMSData
        {
            get { return _RMSData; }
            set { _RMSData = value; }
        }
        public double HRMSData
        {
            get { return _HRMSData; }
            set { _HRMSData = value; }
        }
        public double THDData
        {
            get { return _THDData; }
            set { _THDData = value; }
        }
        public double KFactorData
        {
            get { return _KFactorData; }
            set { _KFactorData = value; }
        }
        public double UnderDeviationData
        {
            get { return _UnderDeviationData; }
            set { _UnderDeviationData = value; }
        }
        public double OverDeviationData
        {
            get { return _OverDeviationData; }
            set { _OverDeviationData = value; }
        }
        public double PhasorAngleData
        {
            get { return _PhasorAngleData; }
            set { _PhasorAngleData = value; }
        }
        /// <summary>
        /// The array itself is returned and stored, not copied, so changes made through either
        /// reference are seen by both sides; the setter also accepts null.
        /// </summary>
        public float[] HarmonicGroup
        {
            get { return _HarmonicGroup; }
            set { _HarmonicGroup = value; }
        }
        public float[] HarmonicSubGroup
        {
            get { return _HarmonicSubGroup; }
            set { _HarmonicSubGroup = value; }
        }
        /// <summary>
        /// Same reference sharing as the harmonic arrays above.
        /// </summary>
        public float[] InterHarmonicGroup
        {
            get { return _InterHarmonicGroup; }
            set { _InterHarmonicGroup = value; }
        }
        public float[] InterHarmonicSubGroup
        {
            get { return _InterHarmonicSubGroup; }
            set { _InterHarmonicSubGroup = value; }
        }

        /// <summary>
        /// Returns and stores the dictionary reference itself; no copy is made and null is not
        /// rejected.
        /// </summary>
        public Dictionary<int, double> InterHarmonicData
        {
            get { return _InterHarmonicData; }
            set { _InterHarmonicData = value; }
        }
        #endregion

        #region RESULT DATA : Avg  Max  Min  Percent 95
        /// <summary>
        /// Getter only: callers receive the summary object itself, so later SummUp or Clear calls
        /// on it are visible to anyone holding it.
        /// </summary>
        public SummaryDataAggregation SummaryRMS3SecAggregation
        {
            get
            {
                return _SummaryDataRMS3SecAggregation;
            }
        }
        /// <summary>
        /// Returns the same object the class keeps updating, not a snapshot of its values.
        /// </summary>
        public SummaryDataAggregation SummaryRMS10MinAggregation
        {
            get
            {
                return _SummaryDataRMS10MinAggregation;
            }
        }
        /// <summary>
        /// Read-only property over the HRMS 3-second summary field.
        /// </summary>
        public SummaryDataAggregation SummaryHRMS3SecAggregation
        {
            get
            {
                return _SummaryDataHRMS3SecAggregation;
            }
        }
        /// <summary>
        /// Read-only property over the HRMS 10-minute summary field.
        /// </summary>
        public SummaryDataAggregation SummaryHRMS10MinAggregation
        {
            get
            {
                return _SummaryDataHRMS10MinAggregation;
            }
        }
        /// <summary>
        /// Read-only property over the THD 3-second summary field.
        /// </summary>
        public SummaryDataAggregation SummaryTHD3SecAggregation
        {
            get
            {
                return _SummaryDataTHD3SecAggregation;
            }
        }
        /// <summary>
        /// Read-only property over the THD 10-minute summary field.
        /// </summary>
        public SummaryDataAggregation SummaryTHD10MinAggregation
        {
            get
            {
                return _SummaryDataTHD10MinAggregation;
            }
        }
        /// <summary>
        /// Read-only property over the K-factor 3-second summary field.
        /// </summary>
        public SummaryDataAggregation SummaryKFactor3SecAggregation
        {
            get
            {
                return _SummaryDataKFactor3SecAggregation;
            }
        }
        /// <summary>
        /// Read-only property over the K-factor 10-minute summary field.
        /// </summary>
        public SummaryDataAggregation SummaryKFactor10MinAggregation
        {
            get
            {
                return _SummaryDataKFactor10MinAggregation;
            }
        }
        #endregion

        #endregion PROPERTIES
    }
}
