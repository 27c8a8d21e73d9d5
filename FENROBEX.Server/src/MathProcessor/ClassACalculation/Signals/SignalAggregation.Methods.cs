/*
 * Accumulates one signal's per-group measurements into 3-second, 1-minute, 10-minute and 10-second
 * aggregation windows, and tracks each window's start and end stamps, duration and completion
 * status. The caller first loads a group with NextGroup and then calls Calculate,
 * CalculateInSuppressMode or CalculateNoNextGroup. Those methods read the stored times and data
 * and update the shared counters, full flags and interval lists. When a call closes a window it
 * sets that window's full flag, and the next call resets the counter, so window state carries over
 * from call to call. The 3s window closes on a group count, while the 1m, 10m and 10s windows
 * close when a group's end time reaches the window end. A 10-minute point that falls inside an
 * open 3s group cuts the closing group's recorded end and starts the next group from that point.
 */
using System.Linq;
using TelroLor;
using FENROBEX.Server.MathProcessor.Data;
using FENROBEX.Server.MathProcessor.Enums;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces;
using FENROBEX.Server.MathProcessor.ClassACalculation.Aggregation;

namespace FENROBEX.Server.MathProcessor.ClassACalculation.Signals
{
    public partial class SignalAggregation
    {
        private readonly long TEN_MINUTES_IN_TICKS = PQZTimeSpan.FromMinutes(10).TicksTelroLor;
        /// <summary>
        /// Threshold for the 10m status. A closed 10m window is Ok only when its measured duration
        /// is at least this many seconds.
        /// </summary>
        private readonly double TEN_MIN_IN_SECONDS = PQZTimeSpan.FromMinutes(10).TotalSeconds;
        private readonly long TEN_SECONDS_IN_TICKS = PQZTimeSpan.FromSeconds(10).TicksTelroLor;
        /// <summary>
        /// Threshold for the 10s status. A closed 10s window is Ok only when its duration is at
        /// least this many seconds.
        /// </summary>
        private readonly double TEN_SEC_IN_SECONDS = PQZTimeSpan.FromSeconds(10).TotalSeconds;

        private readonly long ONE_MINUTES_IN_TICKS = PQZTimeSpan.FromMinutes(1).TicksTelroLor;
        /// <summary>
        /// Threshold for the 1m status. The duration it is compared with comes from the computed
        /// window bounds, not from the data's end time.
        /// </summary>
        private readonly double ONE_MIN_IN_SECONDS = PQZTimeSpan.FromMinutes(1).TotalSeconds;

        private readonly double MAX_PERCENT_VALUE = 100;
        private readonly double MIN_THRESHOLD_PERCENT_VALUE = 0.0000001;

        /// <summary>
        /// Sets the identifier first and then runs the aggregation, time-vector and time-sync
        /// initialisers in that order. The constructor touches no window or accumulator state
        /// directly.
        /// </summary>
        public SignalAggregation(SignalIdentifier signalID)
		{
            _signalID = signalID;
            InitializeAggregationData();
            InitializeTimeVectors();
            InitiateTimeSync();
		}

        /// <summary>
        /// Only stores the inputs for one group and calculates nothing. It must come before each
        /// calculation call, because their window logic reads _startTime and _endTime and the
        /// accumulators read _currentData. isStartAt10Min marks a group that begins at a 10-minute
        /// synchronisation point, and it drives the 3s resynchronisation.
        /// </summary>
        public void NextGroup(ICycleSignal baseData, bool isStartAt10Min, double nominal, long startTime, long endTime)
        {
            _currentData = baseData;

            _currentSignalStartAtSync10Min = isStartAt10Min;

            _nominalValue = nominal;
            _startTime = startTime;
            _endTime = endTime;
        }
        #region Standard 3s/10m/10s aggregation routine
        /// <summary>
        /// Advances every window by one group and then feeds this group's values into the
        /// accumulators that are switched on. The order matters. Counters are reset from the
        /// previous call's full flags, the 3s window is resynchronised, and bounds and statuses are
        /// updated before any worker runs. Calculate3SecAggregationBase depends on this, because it
        /// tests this call's _threeSecondsCounter.
        /// </summary>
        public void Calculate()
        {
            // Reset counter if needed
            if (_isThreeSecondsFull)
                _threeSecondsCounter = 0;

            // Each full flag was set when the previous call closed that window. The reset
            // therefore happens here, so the closed window's counter, stamps and status stay
            // readable between calls.
            if (_isTenMinFull)
                _tenMinCounter = 0;

            if (_isOneMinFull)
                _oneMinCounter = 0;

            if (_isTenSecFull)
                _tenSecCounter = 0;

            #region Sync not available checking
            // Up to the previous 3s cycle the signal was not sync with 10m interval so do not try to sync.
            if (_isSyncThreeSecondsToTenMinNeeded)
                _threeSecondsCounterSyncToTenMin++;

            // if 3s aggragation has started but it was not synchornizes then synchornize it.
            if (_currentSignalStartAtSync10Min && (_threeSecondsCounter != 0))
            {
                // The 10-minute point arrived while a 3s group was still open, so this group is
                // counted toward a new boundary-aligned group and its start is remembered. Example
                // with a group count of 3: calls at t1, t2 and t3, with the boundary at t3, bring
                // _threeSecondsCounter to 3. The group then closes below, and its recorded end is
                // t3's start rather than t3's end.
                _threeSecondsCounterSyncToTenMin++;
                _threeSecondsSyncTimeStartSyncToTenMin = _startTime;
                _isSyncThreeSecondsToTenMinNeeded = true;
            }
            else if (_currentSignalStartAtSync10Min && _threeSecondsEndTimeInterval.Count > 0)
            {
                // starting synchronization from second 'signal1', but 3s group was finished in second 'others',
                // then change end time of 3s interval and recalculate total duration.
                _threeSecondsEndTimeInterval[_threeSecondsEndTimeInterval.Count - 1] = _startTime;
            }
            #endregion

            // A new 3s group starts here. If a boundary split the previous group, the new group
            // inherits the groups already counted since the boundary and the boundary's start
            // time. In the example above, the call after t3 sets the counter to 2 and the start to
            // t3's start, so the group closes one call later.
            if (_threeSecondsCounter == 0)
            {
                _isThreeSecondsFull = false;

                // just first time after not-synchornized signal was synchronized (if needed)
                // use appropriate values for initialization
                if (_isSyncThreeSecondsToTenMinNeeded)
                {
                    // The sync counter already includes the boundary group and every group after
                    // it, so it becomes the new group's count directly.
                    _threeSecondsCounter = _threeSecondsCounterSyncToTenMin;
                    _threeSecondsSyncTimeStart = _threeSecondsSyncTimeStartSyncToTenMin;

                    // synchronization is processed but data didn't cover whole group interval
                    _isSyncThreeSecondsToTenMinNeeded = false;
                    _threeSecondsCounterSyncToTenMin = 0;
                }
                else
                {
                    _threeSecondsCounter++;
                    // A regular group starts at this group's own _startTime.
                    _threeSecondsSyncTimeStart = _startTime;
                }
            }
            else
            {
                _threeSecondsCounter++;
            }

            // The open group's end always follows the latest group, so a flush closes it at the
            // current _endTime.
            _threeSecondsSyncTimeEnd = _endTime;

            // The 3s window closes on the number of groups, not on time. _doFlush forces it closed
            // early with whatever groups it holds.
            if ((_threeSecondsCounter == _numberOfGroupsInAggregation) || (_doFlush))
            {
                _isThreeSecondsFull = true;

                long x = _threeSecondsSyncTimeEnd - _threeSecondsSyncTimeStart;
                _threeSecondsDurationInSeconds = PQZTimeSpan.FromPQZTicks(x).TotalSeconds;

                // One start and one end are appended per closed 3s window, so both lists stay the
                // same length. When a boundary cut the group, the end appended is the boundary
                // group's start, while the duration above still uses _threeSecondsSyncTimeEnd.
                _threeSecondsStartTimeInterval.Add(_threeSecondsSyncTimeStart);

                if (!_isSyncThreeSecondsToTenMinNeeded)
                    _threeSecondsEndTimeInterval.Add(_threeSecondsSyncTimeEnd);
                else
                    _threeSecondsEndTimeInterval.Add(_threeSecondsSyncTimeStartSyncToTenMin);
            }

            // Ok is set only when the group count is complete. A flushed short group, for example
            // 2 of 3, stays PartialData, and so does every call while the group is still filling.
            _threeSecondsStatus = CalculatedStatus.PartialData;
            if (_threeSecondsCounter == _numberOfGroupsInAggregation)
                _threeSecondsStatus = CalculatedStatus.Ok;

            #region Calculate 1m Aggregation
            _oneMinStatus = CalculatedStatus.PartialData;
            // A new 1m window takes its bounds from the first group's _startTime through
            // FindeSyncOneMinStartAndEndTimeStamps. The counter itself only records whether a
            // window is open.
            if (_oneMinCounter == 0)
            {
                _isOneMinFull = false;
                _oneMinCounter++;
                FindeSyncOneMinStartAndEndTimeStamps(_startTime, out _oneMinSyncTimeStart, out _oneMinSyncTimeEnd);
            }
            else
            {
                _oneMinCounter++;
            }

            // The window closes once a group reaches the window end, or on flush. The duration is
            // taken from the computed bounds, not from _endTime. If the bounds are 60 s apart, the
            // status is Ok (60 >= ONE_MIN_IN_SECONDS) even when a flush closed the window early.
            if ((_endTime >= _oneMinSyncTimeEnd) || (_doFlush))
            {
                _isOneMinFull = true;

                long x = _oneMinSyncTimeEnd - _oneMinSyncTimeStart;

                _oneMinDurationInSec = PQZTimeSpan.FromPQZTicks(x).TotalSeconds;

                // Stamps are appended as a pair per closed 1m window, so the start and end lists
                // stay aligned by index.
                _oneMinStartTimeInterval.Add(_oneMinSyncTimeStart);
                _oneMinEndTimeInterval.Add(_oneMinSyncTimeEnd);

                if (_oneMinDurationInSec >= ONE_MIN_IN_SECONDS)
                    _oneMinStatus = CalculatedStatus.Ok;
            }
            #endregion

            #region Calculate 10m Aggregation
            _tenMinStatus = CalculatedStatus.PartialData;
            // Same start-up as the 1m window, except that the counter is incremented after the
            // bounds are found. Either order leaves it at 1 after the first group.
            if (_tenMinCounter == 0)
            {
                FindeSyncTenMinStartAndEndTimeStamps(_startTime, out _tenMinSyncTimeStart, out _tenMinSyncTimeEnd);

                _isTenMinFull = false;
            }

            _tenMinCounter++;

            if ((_endTime >= _tenMinSyncTimeEnd) || (_doFlush))
            {
                // Unlike the 1m window, the end stamp is overwritten with the actual _endTime
                // before the duration is computed. Example: bounds starting at 0 s and a last
                // group ending at 603 s give 603 s, which is Ok; a flush at 420 s gives 420 s,
                // which stays PartialData.
                _tenMinSyncTimeEnd = _endTime;

                _isTenMinFull = true;

                long x = _tenMinSyncTimeEnd - _tenMinSyncTimeStart;

                _tenMinDurationInSec = PQZTimeSpan.FromPQZTicks(x).TotalSeconds;

                // The recorded 10m end is the actual end of the last group, not the computed
                // window end.
                _tenMinStartTimeInterval.Add(_tenMinSyncTimeStart);
                _tenMinEndTimeInterval.Add(_tenMinSyncTimeEnd);

                if (_tenMinDurationInSec >= TEN_MIN_IN_SECONDS)
                    _tenMinStatus = CalculatedStatus.Ok;
            }
            #endregion

            #region Calculate 10s Aggregation
            _tenSecStatus = CalculatedStatus.PartialData;

            // The 10s bounds come from the first group's _startTime, like the other time-based
            // windows.
            if (_tenSecCounter == 0)
            {
                _isTenSecFull = false;
                FindeSyncTenSecStartAndEndTimeStamps(_startTime, out _tenSecSyncTimeStart, out _tenSecSyncTimeEnd);
            }

            if ((_endTime >= _tenSecSyncTimeEnd) || (_doFlush))
            {
                // The window is closed, and its stamps recorded, only when _tenSecCounter is above
                // 1. Otherwise it stays open with status PartialData even after its end has
                // passed.
                if (_tenSecCounter > 1)
                {
                    _isTenSecFull = true;

                    // The duration runs to the actual _endTime, but the recorded end stamp is the
                    // computed window end. The two can differ when a flush closes the window or a
                    // group runs past the end.
                    long x = _endTime - _tenSecSyncTimeStart;

                    _tenSecondsDurationInSeconds = PQZTimeSpan.FromPQZTicks(x).TotalSeconds;

                    _tenSecondsStartTimeInterval.Add(_tenSecSyncTimeStart);
                    _tenSecondsEndTimeInterval.Add(_tenSecSyncTimeEnd);

                    // Only when the end was actually reached, not on a flush alone, are the next
                    // 10s bounds precomputed from _endTime into the SyncToTenMin fields.
                    if (_endTime >= _tenSecSyncTimeEnd)
                        FindeSyncTenSecStartAndEndTimeStamps(_endTime, out _tenSecSyncTimeStartSyncToTenMin, out _tenSecSyncTimeEndSyncToTenMin);

                    // Example: a window closed at 10.2 s of duration is Ok, while one flushed at 6
                    // s stays PartialData.
                    if (_tenSecondsDurationInSeconds >= TEN_SEC_IN_SECONDS)
                        _tenSecStatus = CalculatedStatus.Ok;
                }
            }
            #endregion

            #region Calculate 3s aggregation

            // Each worker runs only when at least one of its flags is set. The flags are passed by
            // position, so the argument order must match the worker's parameters; THDI goes last
            // here even though it sits in the middle of the condition.
            if (_isRMS3SecAggregationNeeded ||
                _isRMSNonFundamental3SecAggregationNeeded ||
                _isRMSFundamental3SecAggregationNeeded ||
                _isTHD3SecAggregationNeeded ||
                _isTHDOdd3SecAggregationNeeded ||
                _isTHDEven3SecAggregationNeeded ||
                _isTHDI3SecAggregationNeeded ||
                _isKFactor3SecAggregationNeeded ||
                _isCrestFactor3SecAggregationNeeded ||
                _isUnderDeviation3SecAggregationNeeded ||
                _isOverDeviation3SecAggregationNeeded)
            {
                Calculate3SecAggregationBase(_isRMS3SecAggregationNeeded,
                                             _isRMSNonFundamental3SecAggregationNeeded,
                                             _isRMSFundamental3SecAggregationNeeded,
                                             _isTHD3SecAggregationNeeded,
                                             _isTHDOdd3SecAggregationNeeded,
                                             _isTHDEven3SecAggregationNeeded,
                                             _isKFactor3SecAggregationNeeded,
                                             _isCrestFactor3SecAggregationNeeded,
                                             _isUnderDeviation3SecAggregationNeeded,
                                             _isOverDeviation3SecAggregationNeeded,
                                             _isTHDI3SecAggregationNeeded);
            }

            // Sequence and unbalance quantities have their own worker, gated the same way.
            if (_isPositiveSequence3SecAggregationNeeded ||
                _isNegativeSequence3SecAggregationNeeded ||
                _isZeroSequence3SecAggregationNeeded ||
                _isUnbalance3SecAggregationNeeded ||
                _IsZeroUnbalance3SecAggregationNeeded)
            {
                Calculate3SecAggregationTriple(_isPositiveSequence3SecAggregationNeeded,
                                               _isNegativeSequence3SecAggregationNeeded,
                                               _isZeroSequence3SecAggregationNeeded,
                                               _isUnbalance3SecAggregationNeeded,
                                               _IsZeroUnbalance3SecAggregationNeeded);
            }

            // The arguments are passed in a different order from the condition, with the sub-group
            // RMS flag second. Keep them aligned with the worker's parameter list when editing.
            if (_isHarmonicGroupRMS3SecAggregationNeeded ||
                _isHarmonicGroupRMSPercentage3SecAggregationNeeded ||
                _isSubGroupHRMS3SecAggregationNeeded ||
                _isHarmonicSubGroupRMSPercentage3SecAggregationNeeded)
            {
                CalculateHarmonic3SecAggregation(_isHarmonicGroupRMS3SecAggregationNeeded,
                                                 _isSubGroupHRMS3SecAggregationNeeded,
                                                 _isHarmonicGroupRMSPercentage3SecAggregationNeeded,
                                                 _isHarmonicSubGroupRMSPercentage3SecAggregationNeeded);
            }

            // Interharmonic quantities follow the same gate-then-call pattern.
            if (_isInterHarmonic3SecAggregationNeeded ||
                _isInterHarmonicGroupRMS3SecAggregationNeeded ||
                _isInterHarmonicSubGroupRMS3SecAggregationNeeded)
            {
                CalculateInterHarmonic3SecAggregation(_isInterHarmonic3SecAggregationNeeded,
                                                      _isInterHarmonicGroupRMS3SecAggregationNeeded,
                                                      _isInterHarmonicSubGroupRMS3SecAggregationNeeded);
            }
            #endregion

            #region Calculate 1m aggregation

            // The 1m set has no fundamental, odd or even THD, or THDI quantities.
            // Calculate1MinAggregationBase receives the non-fundamental flag as its DoHRMS
            // parameter.
            if (_isRMS1MinAggregationNeeded ||
                _isRMSNonFundamental1MinAggregationNeeded ||
                _isTHD1MinAggregationNeeded ||
                _isKFactor1MinAggregationNeeded ||
                _isCrestFactor1MinAggregationNeeded ||
                _isUnderDeviation1MinAggregationNeeded ||
                _isOverDeviation1MinAggregationNeeded)
            {
                Calculate1MinAggregationBase(_isRMS1MinAggregationNeeded,
                                             _isRMSNonFundamental1MinAggregationNeeded,
                                             _isTHD1MinAggregationNeeded,
                                             _isKFactor1MinAggregationNeeded,
                                             _isCrestFactor1MinAggregationNeeded,
                                             _isUnderDeviation1MinAggregationNeeded,
                                             _isOverDeviation1MinAggregationNeeded);
            }
            #endregion

            #region Calculate 10m aggregation

            // Same flag set and argument order as the 3s base call, applied to the 10m
            // accumulators. The workers run after the 10m window has been updated for this group.
            if (_isRMS10MinAggregationNeeded ||
                _isRMSNonFundamental10MinAggregationNeeded ||
                _isRMSFundamental10MinAggregationNeeded ||
                _isTHD10MinAggregationNeeded ||
                _isTHDOdd10MinAggregationNeeded ||
                _isTHDEven10MinAggregationNeeded ||
                _isTHDI10MinAggregationNeeded ||
                _isKFactor10MinAggregationNeeded ||
                _isCrestFactor10MinAggregationNeeded ||
                _isUnderDeviation10MinAggregationNeeded ||
                _isOverDeviation10MinAggregationNeeded)
            {
                Calculate10MinAggregation(_isRMS10MinAggregationNeeded,
                                          _isRMSNonFundamental10MinAggregationNeeded,
                                          _isRMSFundamental10MinAggregationNeeded,
                                          _isTHD10MinAggregationNeeded,
                                          _isTHDOdd10MinAggregationNeeded,
                                          _isTHDEven10MinAggregationNeeded,
                                          _isKFactor10MinAggregationNeeded,
                                          _isCrestFactor10MinAggregationNeeded,
                                          _isUnderDeviation10MinAggregationNeeded,
                                          _isOverDeviation10MinAggregationNeeded,
                                          _isTHDI10MinAggregationNeeded);
            }

            // The 10m sequence and unbalance worker uses the same five flags as its 3s
            // counterpart.
            if (_isPositiveSequence10MinAggregationNeeded ||
                _isNegativeSequence10MinAggregationNeeded ||
                _isZeroSequence10MinAggregationNeeded ||
                _isUnbalance10MinAggregationNeeded ||
                _IsZeroUnbalance10MinAggregationNeeded)
            {
                Calculate10MinAggregationTriple(_isPositiveSequence10MinAggregationNeeded,
                                                _isNegativeSequence10MinAggregationNeeded,
                                                _isZeroSequence10MinAggregationNeeded,
                                                _isUnbalance10MinAggregationNeeded,
                                                _IsZeroUnbalance10MinAggregationNeeded);
            }

            // Same argument order as the 3s harmonic call, with the sub-group RMS flag second.
            if (_isHarmonicGroupRMS10MinAggregationNeeded ||
                _isHarmonicGroupRMSPercentage10MinAggregationNeeded ||
                _isSubGroupHRMS10MinAggregationNeeded ||
                _isHarmonicSubGroupRMSPercentage10MinAggregationNeeded)
            {
                CalculateHarmonic10MinAggregation(_isHarmonicGroupRMS10MinAggregationNeeded,
                                                 _isSubGroupHRMS10MinAggregationNeeded,
                                                 _isHarmonicGroupRMSPercentage10MinAggregationNeeded,
                                                 _isHarmonicSubGroupRMSPercentage10MinAggregationNeeded);
            }

            if (_isInterHarmonic10MinAggregationNeeded ||
                _isInterHarmonicGroupRMS10MinAggregationNeeded ||
                _isInterHarmonicSubGroupRMS10MinAggregationNeeded)
            {
                CalculateInterHarmonic10MinAggregation(_isInterHarmonic10MinAggregationNeeded,
                                                       _isInterHarmonicGroupRMS10MinAggregationNeeded,
                                                       _isInterHarmonicSubGroupRMS10MinAggregationNeeded);
            }
            #endregion
            #endregion

            #region Frequency 10sec Aggregation
            // The frequency 10s average runs last, after all window bookkeeping, so it sees this
            // call's 10s bounds and status.
            if (_isFrequency10SecAvgNeedd)
                CalculateFrequency10SecAvg();
            #endregion
        }
        #region Suppress mode
        /// <summary>
        /// Used instead of Calculate when only the 10m window is kept, so the 3s, 1m and 10s
        /// counters and flags are not touched. Here the 10m window ignores _doFlush, records no
        /// stamps or duration, and leaves _tenMinStatus at PartialData. It still sets
        /// _isTenMinFull, so the next call of either method starts a new window.
        /// </summary>
        public void CalculateInSuppressMode()
        {
            // Reset counter if needed

            if (_isTenMinFull)
                _tenMinCounter = 0;

            #region Calculate 10m Aggregation
            _tenMinStatus = CalculatedStatus.PartialData;
            if (_tenMinCounter == 0)
            {
                // Bounds are found from the first group's _startTime, as in Calculate.
                FindeSyncTenMinStartAndEndTimeStamps(_startTime, out _tenMinSyncTimeStart, out _tenMinSyncTimeEnd);

                _isTenMinFull = false;
            }

            // The window closes only when its end is reached, and the end stamp moves to the
            // actual _endTime, as in Calculate.
            if (_endTime >= _tenMinSyncTimeEnd)
            {
                _tenMinSyncTimeEnd = _endTime;

                _isTenMinFull = true;
            }

            // The counter is incremented after the close check, unlike in Calculate, but it holds
            // the same value when the call ends.
            _tenMinCounter++;
            #endregion

            #region Calculate 10m aggregation

            // The RMS fundamental flag is part of this condition, as it is passed to
            // Calculate10MinAggregation below.
            if (_isRMS10MinAggregationNeeded ||
                _isRMSNonFundamental10MinAggregationNeeded ||
                _isRMSFundamental10MinAggregationNeeded ||
                _isTHD10MinAggregationNeeded ||
                _isTHDOdd10MinAggregationNeeded ||
                _isTHDEven10MinAggregationNeeded ||
                _isTHDI10MinAggregationNeeded ||
                _isKFactor10MinAggregationNeeded ||
                _isCrestFactor10MinAggregationNeeded ||
                _isUnderDeviation10MinAggregationNeeded ||
                _isOverDeviation10MinAggregationNeeded)
            {
                Calculate10MinAggregation(_isRMS10MinAggregationNeeded,
                                          _isRMSNonFundamental10MinAggregationNeeded,
                                          _isRMSFundamental10MinAggregationNeeded,
                                          _isTHD10MinAggregationNeeded,
                                          _isTHDOdd10MinAggregationNeeded,
                                          _isTHDEven10MinAggregationNeeded,
                                          _isKFactor10MinAggregationNeeded,
                                          _isCrestFactor10MinAggregationNeeded,
                                          _isUnderDeviation10MinAggregationNeeded,
                                          _isOverDeviation10MinAggregationNeeded,
                                          _isTHDI10MinAggregationNeeded);
            }

            if (_isPositiveSequence10MinAggregationNeeded ||
                _isNegativeSequence10MinAggregationNeeded ||
                _isZeroSequence10MinAggregationNeeded ||
                _isUnbalance10MinAggregationNeeded ||
                _IsZeroUnbalance10MinAggregationNeeded)
            {
                Calculate10MinAggregationTriple(_isPositiveSequence10MinAggregationNeeded,
                                                _isNegativeSequence10MinAggregationNeeded,
                                                _isZeroSequence10MinAggregationNeeded,
                                                _isUnbalance10MinAggregationNeeded,
                                                _IsZeroUnbalance10MinAggregationNeeded);
            }

            if (_isHarmonicGroupRMS10MinAggregationNeeded ||
                _isHarmonicGroupRMSPercentage10MinAggregationNeeded ||
                _isSubGroupHRMS10MinAggregationNeeded ||
                _isHarmonicSubGroupRMSPercentage10MinAggregationNeeded)
            {
                CalculateHarmonic10MinAggregation(_isHarmonicGroupRMS10MinAggregationNeeded,
                                                 _isSubGroupHRMS10MinAggregationNeeded,
                                                 _isHarmonicGroupRMSPercentage10MinAggregationNeeded,
                                                 _isHarmonicSubGroupRMSPercentage10MinAggregationNeeded);
            }

            if (_isInterHarmonic10MinAggregationNeeded ||
                _isInterHarmonicGroupRMS10MinAggregationNeeded ||
                _isInterHarmonicSubGroupRMS10MinAggregationNeeded)
            {
                CalculateInterHarmonic10MinAggregation(_isInterHarmonic10MinAggregationNeeded,
                                                       _isInterHarmonicGroupRMS10MinAggregationNeeded,
                                                       _isInterHarmonicSubGroupRMS10MinAggregationNeeded);
            }
            #endregion
        }
        #endregion

        /// <summary>
        /// Advances the same four windows as Calculate, with the same 3s resynchronisation and the
        /// same 1m and 10m rules, but feeds no accumulators. It reads _startTime, _endTime and
        /// _currentSignalStartAtSync10Min as NextGroup last set them.
        /// </summary>
        public void CalculateNoNextGroup()
        {
            // Reset counter if needed
            if (_isThreeSecondsFull)
                _threeSecondsCounter = 0;

            if (_isTenMinFull)
                _tenMinCounter = 0;

            if (_isOneMinFull)
                _oneMinCounter = 0;

            if (_isTenSecFull)
                _tenSecCounter = 0;

            #region Sync not available checking
            // Up to the previous 3s cycle the signal was not sync with 10m interval so do not try to sync.
            if (_isSyncThreeSecondsToTenMinNeeded)
                _threeSecondsCounterSyncToTenMin++;

            // if 3s aggragation has started but it was not synchornizes then synchornize it.
            if (_currentSignalStartAtSync10Min && (_threeSecondsCounter != 0))
            {
                // Same boundary handling as in Calculate: an open group is split at this group's
                // start.
                _threeSecondsCounterSyncToTenMin++;
                _threeSecondsSyncTimeStartSyncToTenMin = _startTime;
                _isSyncThreeSecondsToTenMinNeeded = true;
            }
            else if (_currentSignalStartAtSync10Min && _threeSecondsEndTimeInterval.Count > 0)
            {
                // starting synchronization from second 'signal1', but 3s group was finished in second 'others',
                // then change end time of 3s interval and recalculate total duration.
                _threeSecondsEndTimeInterval[_threeSecondsEndTimeInterval.Count - 1] = _startTime;
            }
            #endregion

            if (_threeSecondsCounter == 0)
            {
                _isThreeSecondsFull = false;

                // just first time after not-synchornized signal was synchronized (if needed)
                // use appropriate values for initialization
                if (_isSyncThreeSecondsToTenMinNeeded)
                {
                    // As in Calculate, the groups counted since the boundary become the new
                    // group's count.
                    _threeSecondsCounter = _threeSecondsCounterSyncToTenMin;
                    _threeSecondsSyncTimeStart = _threeSecondsSyncTimeStartSyncToTenMin;

                    // synchronization is processed but data didn't cover whole group interval
                    _isSyncThreeSecondsToTenMinNeeded = false;
                    _threeSecondsCounterSyncToTenMin = 0;
                }
                else
                {
                    _threeSecondsCounter++;
                    _threeSecondsSyncTimeStart = _startTime;
                }
            }
            else
            {
                _threeSecondsCounter++;
            }

            _threeSecondsSyncTimeEnd = _endTime;

            // As in Calculate, the group closes on a full count or on flush.
            if ((_threeSecondsCounter == _numberOfGroupsInAggregation) || (_doFlush))
            {
                _isThreeSecondsFull = true;

                long x = _threeSecondsSyncTimeEnd - _threeSecondsSyncTimeStart;
                _threeSecondsDurationInSeconds = PQZTimeSpan.FromPQZTicks(x).TotalSeconds;

                _threeSecondsStartTimeInterval.Add(_threeSecondsSyncTimeStart);

                if (!_isSyncThreeSecondsToTenMinNeeded)
                    _threeSecondsEndTimeInterval.Add(_threeSecondsSyncTimeEnd);
                else
                    _threeSecondsEndTimeInterval.Add(_threeSecondsSyncTimeStartSyncToTenMin);
            }

            _threeSecondsStatus = CalculatedStatus.PartialData;
            if (_threeSecondsCounter == _numberOfGroupsInAggregation)
                _threeSecondsStatus = CalculatedStatus.Ok;

            #region Calculate 1m Aggregation
            _oneMinStatus = CalculatedStatus.PartialData;
            if (_oneMinCounter == 0)
            {
                _isOneMinFull = false;
                _oneMinCounter++;
                // The 1m window logic matches Calculate, including the duration taken from the
                // computed bounds.
                FindeSyncOneMinStartAndEndTimeStamps(_startTime, out _oneMinSyncTimeStart, out _oneMinSyncTimeEnd);
            }
            else
            {
                _oneMinCounter++;
            }

            if ((_endTime >= _oneMinSyncTimeEnd) || (_doFlush))
            {
                _isOneMinFull = true;

                long x = _oneMinSyncTimeEnd - _oneMinSyncTimeStart;

                _oneMinDurationInSec = PQZTimeSpan.FromPQZTicks(x).TotalSeconds;

                _oneMinStartTimeInterval.Add(_oneMinSyncTimeStart);
                _oneMinEndTimeInterval.Add(_oneMinSyncTimeEnd);

                if (_oneMinDurationInSec >= ONE_MIN_IN_SECONDS)
                    _oneMinStatus = CalculatedStatus.Ok;
            }
            #endregion

            #region Calculate 10m Aggregation
            _tenMinStatus = CalculatedStatus.PartialData;
            if (_tenMinCounter == 0)
            {
                FindeSyncTenMinStartAndEndTimeStamps(_startTime, out _tenMinSyncTimeStart, out _tenMinSyncTimeEnd);

                _isTenMinFull = false;
            }

            _tenMinCounter++;

            if ((_endTime >= _tenMinSyncTimeEnd) || (_doFlush))
            {
                // The end stamp moves to the actual _endTime, as in Calculate.
                _tenMinSyncTimeEnd = _endTime;

                _isTenMinFull = true;

                long x = _tenMinSyncTimeEnd - _tenMinSyncTimeStart;

                _tenMinDurationInSec = PQZTimeSpan.FromPQZTicks(x).TotalSeconds;

                _tenMinStartTimeInterval.Add(_tenMinSyncTimeStart);
                _tenMinEndTimeInterval.Add(_tenMinSyncTimeEnd);

                if (_tenMinDurationInSec >= TEN_MIN_IN_SECONDS)
                    _tenMinStatus = CalculatedStatus.Ok;
            }
            #endregion

            #region Calculate 10s Aggregation
            _tenSecStatus = CalculatedStatus.PartialData;

            if (_tenSecCounter == 0)
            {
                _isTenSecFull = false;
                FindeSyncTenSecStartAndEndTimeStamps(_startTime, out _tenSecSyncTimeStart, out _tenSecSyncTimeEnd);
            }

            // Here the 10s window closes without the _tenSecCounter > 1 check that Calculate
            // applies, so _isTenSecFull is set on every close. The stamps are recorded only when
            // the counter is positive, while the duration and status are computed either way.
            if ((_endTime >= _tenSecSyncTimeEnd) || (_doFlush))
            {
                _isTenSecFull = true;

                long x = _endTime - _tenSecSyncTimeStart;

                _tenSecondsDurationInSeconds = PQZTimeSpan.FromPQZTicks(x).TotalSeconds;

                if (_tenSecCounter > 0)
                {
                    _tenSecondsStartTimeInterval.Add(_tenSecSyncTimeStart);
                    _tenSecondsEndTimeInterval.Add(_tenSecSyncTimeEnd);
                }

                // The next window's bounds are precomputed only when the end was actually reached,
                // not on a flush alone.
                if (_endTime >= _tenSecSyncTimeEnd)
                    FindeSyncTenSecStartAndEndTimeStamps(_endTime, out _tenSecSyncTimeStartSyncToTenMin, out _tenSecSyncTimeEndSyncToTenMin);

                if (_tenSecondsDurationInSeconds >= TEN_SEC_IN_SECONDS)
                    _tenSecStatus = CalculatedStatus.Ok;
            }
            #endregion

        }
        #region Calculate 3s aggregation

        #region RMS/THD/KFactor
        /// <summary>
        /// Adds the current group's value for each selected quantity to the running 3s
        /// accumulators. It also keeps a second set, the 10MinStart accumulators, which begin at a
        /// 10-minute point inside a 3s group, so the part of the group after the boundary is also
        /// gathered on its own.
        /// </summary>
        private void Calculate3SecAggregationBase(bool DoRMS,
                                                  bool DoRMSNonFundamental,
                                                  bool DoRMSFundamental,
                                                  bool DoTHD,
                                                  bool DoTHDOdd,
                                                  bool DoTHDEven,
                                                  bool DoKFactor,
                                                  bool DoCrestFactor,
                                                  bool DoUnderDeviation,
                                                  bool DoOverDeviation,
                                                  bool DoTHDI)
        {
            // _currentData must be a SignalClassABase; any other ICycleSignal makes this cast
            // throw InvalidCastException.
            SignalClassABase data = (SignalClassABase)_currentData;


            // A boundary inside an open group, shown by a counter above 1 after this call's
            // increment, replaces each selected 10MinStart accumulator with a new one and drops
            // whatever it held. A boundary that starts a group leaves the counter at 1, so no
            // accumulator is created.
            if ((_currentSignalStartAtSync10Min == true)
                && (_threeSecondsCounter > 1))
            {
                if (DoRMS)
                    _RMS3SecAggregation10MinStart = new RMSAggregationData(false);

                if (DoRMSNonFundamental)
                    _RMSNonFundamental3SecAggregation10MinStart = new RMSAggregationData(false);

                if (DoRMSFundamental)
                    _RMSFundamental3SecAggregation10MinStart = new RMSAggregationData(false);

                if (DoTHD)
                    _THD3SecAggregation10MinStart = new RMSAggregationData(false);

                if (DoTHDOdd)
                    _THDOdd3SecAggregation10MinStart = new RMSAggregationData(false);

                if (DoTHDEven)
                    _THDEven3SecAggregation10MinStart = new RMSAggregationData(false);

                if (DoKFactor)
                    _kFactor3SecAggregation10MinStart = new RMSAggregationData(false);

                if (DoCrestFactor)
                    _crestFactor3SecAggregation10MinStart = new RMSAggregationData(false);

                if (DoUnderDeviation)
                    _underDeviation3SecAggregation10MinStart = new RMSAggregationData(false);

                if (DoOverDeviation)
                    _overDeviation3SecAggregation10MinStart = new RMSAggregationData(false);

                if (DoTHDI)
                    _THDI3SecAggregation10MinStart = new RMSAggregationData(false);
            }

            // Once created, a 10MinStart accumulator receives every later value alongside the main
            // accumulator; the null check skips it until then. The same pattern repeats for each
            // quantity below.
            if (DoRMS)
            {
                if (_RMS3SecAggregation10MinStart != null)
                    _RMS3SecAggregation10MinStart.AddValue(data.RMSValue);

                _RMS3SecAggregation.AddValue(data.RMSValue);
            }

            if (DoRMSNonFundamental)
            {
                if (_RMSNonFundamental3SecAggregation10MinStart != null)
                    _RMSNonFundamental3SecAggregation10MinStart.AddValue(data.RMSNonFundamentalValue);

                _RMSNonFundamental3SecAggregation.AddValue(data.RMSNonFundamentalValue);
            }

            if (DoRMSFundamental)
            {
                if (_RMSFundamental3SecAggregation10MinStart != null)
                    _RMSFundamental3SecAggregation10MinStart.AddValue(data.RMSFundamentalValue);

                _RMSFundamental3SecAggregation.AddValue(data.RMSFundamentalValue);
            }

            if (DoTHD)
            {
                if (_THD3SecAggregation10MinStart != null)
                    _THD3SecAggregation10MinStart.AddValue(data.THDValue);

                _THD3SecAggregation.AddValue(data.THDValue);
            }

            if (DoTHDOdd)
            {
                if (_THDOdd3SecAggregation10MinStart != null)
                    _THDOdd3SecAggregation10MinStart.AddValue(data.THDOddValue);

                _THDOdd3SecAggregation.AddValue(data.THDOddValue);
            }

            if (DoTHDEven)
            {
                if (_THDEven3SecAggregation10MinStart != null)
                    _THDEven3SecAggregation10MinStart.AddValue(data.THDEvenValue);

                _THDEven3SecAggregation.AddValue(data.THDEvenValue);
            }

            // THDI is handled in the same way, although it is the last parameter.
            if (DoTHDI)
            {
                if (_THDI3SecAggregation10MinStart != null)
                    _THDI3SecAggregation10MinStart.AddValue(data.THDIValue);

                _THDI3SecAggregation.AddValue(data.THDIValue);
            }

            if (DoKFactor)
            {
                if (_kFactor3SecAggregation10MinStart != null)
                    _kFactor3SecAggregation10MinStart.AddValue(data.KFactorValue);

                _kFactor3SecAggregation.AddValue(data.KFactorValue);
            }

            if (DoCrestFactor)
            {
                if (_crestFactor3SecAggregation10MinStart != null)
                    _crestFactor3SecAggregation10MinStart.AddValue(data.CrestFactorValue);

                _crestFactor3SecAggregation.AddValue(data.CrestFactorValue);
            }

            if (DoUnderDeviation)
            {
                if (_underDeviation3SecAggregation10MinStart != null)
                    _underDeviation3SecAggregation10MinStart.AddValue(data.UnderDeviationValue);

                _underDeviation3SecAggregation.AddValue(data.UnderDeviationValue);
            }

            if (DoOverDeviation)
            {
                if (_overDeviation3SecAggregation10MinStart != null)
                    _overDeviation3SecAggregation10MinStart.AddValue(data.OverDeviationValue);

                _overDeviation3SecAggregation.AddValue(data.OverDeviationValue);
            }
        }
        #endregion
        #endregion
        #region Calculate 1m aggregation
        /// <summary>
        /// Adds one value per call to the 1m accumulator of each selected quantity. Unlike the 3s
        /// worker it keeps no boundary-aligned copies. It casts _currentData to SignalClassABase
        /// for each quantity, so the same InvalidCastException applies.
        /// </summary>
        private void Calculate1MinAggregationBase(bool DoRMS,
                                                  bool DoHRMS,
                                                  bool DoTHD, 
                                                  bool DoKFactor,
                                                  bool DoCrestFactor,
                                                  bool DoUnderDeviation,
                                                  bool DoOverDeviation)
        {
            // If none of the quantities is selected, the method returns here.
            if (!DoRMS && !DoTHD && !DoHRMS && !DoKFactor && !DoCrestFactor && !DoUnderDeviation && !DoOverDeviation)
                return;

            if (DoRMS)
                _RMS1MinAggregation.AddValue(((SignalClassABase)_currentData).RMSValue);

            // The DoHRMS flag feeds the non-fundamental RMS accumulator.
            if (DoHRMS)
                _RMSNonFundamental1MinAggregation.AddValue(((SignalClassABase)_currentData).RMSNonFundamentalValue);

            if (DoTHD)
                _THD1MinAggregation.AddValue(((SignalClassABase)_currentData).THDValue);

            if (DoKFactor)
                _kFactor1MinAggregation.AddValue(((SignalClassABase)_currentData).KFactorValue);

            if (DoCrestFactor)
                _crestFactor1MinAggregation.AddValue(((SignalClassABase)_currentData).CrestFactorValue);

            if (DoUnderDeviation)
                _underDeviation1MinAggregation.AddValue(((SignalClassABase)_currentData).UnderDeviationValue);

            if (DoOverDeviation)
                _overDeviation1MinAggregation.AddValue(((SignalClassABase)_currentData).OverDeviationValue);
        }
        #endregion


    }
}
