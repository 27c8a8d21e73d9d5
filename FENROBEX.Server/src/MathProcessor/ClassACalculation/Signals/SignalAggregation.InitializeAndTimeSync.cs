/*
 * Holds the harmonic and inter-harmonic aggregation objects of a signal and hands them out, resets
 * the aggregation flags, delegate set and time bookkeeping to a starting state, and works out
 * calendar-aligned window boundaries. The per-harmonic lookups check their dictionary first and
 * throw an ArgumentException for any number never added, while the "All" properties return their
 * fields with no check. InitializeAggregationData clears the flags and creates a new delegate set.
 * InitializeTimeVectors swaps in empty boundary lists, and InitiateTimeSync zeroes the counters
 * and sync stamps of the 3-second, 1-minute and 10-minute windows. The Finde... helpers round a
 * start time down to a 10-minute, 1-minute or 10-second boundary and add the window length to get
 * the end.
 */
using FENROBEX.CommonTask;
using FENROBEX.Data;
using FENROBEX.Server.MathProcessor.ClassACalculation.Aggregation;
using TelroLor;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace FENROBEX.Server.MathProcessor.ClassACalculation.Signals
{
    public partial class SignalAggregation
    {
        #region Fields
        /// <summary>
        /// Returns the 3-second group aggregation stored for one harmonic number. For example,
        /// asking for harmonic 7 when no entry was added for key 7 throws ArgumentException with
        /// "The harmonic 7 was not initialized" instead of the dictionary's own missing-key error.
        /// Every lookup method below follows this same check-then-index pattern on its own
        /// dictionary.
        /// </summary>
        public CalculatedDataAggregationHarmonic CalculatedDataGroupHRMS3SecAggregation(int harmonicNumber)
        {
            if (!_calculatedDataGroupHRMS3SecAggregation.ContainsKey(harmonicNumber))
            {
                throw new ArgumentException("The harmonic " + harmonicNumber.ToString() + " was not initialized");
            }

            return _calculatedDataGroupHRMS3SecAggregation[harmonicNumber];
        }
        /// <summary>
        /// Same check as the 3-second version, but reads the dictionary of 10-minute group
        /// aggregations, so a harmonic may be present in one and missing from the other.
        /// </summary>
        public CalculatedDataAggregationHarmonic CalculatedDataGroupHRMS10MinAggregation(int harmonicNumber)
        {
            if (!_calculatedDataGroupHRMS10MinAggregation.ContainsKey(harmonicNumber))
            {
                throw new ArgumentException("The harmonic " + harmonicNumber.ToString() + " was not initialized");
            }

            return _calculatedDataGroupHRMS10MinAggregation[harmonicNumber];
        }
        public CalculatedDataAggregationHarmonic CalculatedDataSubGroupHRMS3SecAggregation(int harmonicNumber)
        {
            if (!_calculatedDataSubGroupHRMS3SecAggregation.ContainsKey(harmonicNumber))
            {
                throw new ArgumentException("The harmonic " + harmonicNumber.ToString() + " was not initialized");
            }

            return _calculatedDataSubGroupHRMS3SecAggregation[harmonicNumber];
        }
        public CalculatedDataAggregationHarmonic CalculatedDataSubGroupHRMS10MinAggregation(int harmonicNumber)
        {
            if (!_calculatedDataSubGroupHRMS10MinAggregation.ContainsKey(harmonicNumber))
            {
                throw new ArgumentException("The harmonic " + harmonicNumber.ToString() + " was not initialized");
            }

            return _calculatedDataSubGroupHRMS10MinAggregation[harmonicNumber];
        }

        /// <summary>
        /// The method name says GroupHRMSPercentage, but the dictionary it reads is
        /// _calculatedDataHarmonicGroupRMSPercentage3SecAggregation. Callers must use the harmonic
        /// numbers stored in that dictionary.
        /// </summary>
        public CalculatedDataAggregationHarmonic CalculatedDataGroupHRMSPercentage3SecAggregation(int harmonicNumber)
        {
            if (!_calculatedDataHarmonicGroupRMSPercentage3SecAggregation.ContainsKey(harmonicNumber))
            {
                throw new ArgumentException("The harmonic " + harmonicNumber.ToString() + " was not initialized");
            }

            return _calculatedDataHarmonicGroupRMSPercentage3SecAggregation[harmonicNumber];
        }
        public CalculatedDataAggregationHarmonic CalculatedDataGroupHRMSPercentage10MinAggregation(int harmonicNumber)
        {
            if (!_calculatedDataHarmonicGroupRMSPercentage10MinAggregation.ContainsKey(harmonicNumber))
            {
                throw new ArgumentException("The harmonic " + harmonicNumber.ToString() + " was not initialized");
            }

            return _calculatedDataHarmonicGroupRMSPercentage10MinAggregation[harmonicNumber];
        }
        public CalculatedDataAggregationHarmonic CalculatedDataSubGroupHRMSPercentage3SecAggregation(int harmonicNumber)
        {
            if (!_calculatedDataHarmonicSubGroupRMSPercentage3SecAggregation.ContainsKey(harmonicNumber))
            {
                throw new ArgumentException("The harmonic " + harmonicNumber.ToString() + " was not initialized");
            }

            return _calculatedDataHarmonicSubGroupRMSPercentage3SecAggregation[harmonicNumber];
        }
        /// <summary>
        /// Reads _calculatedDataSubGroupHRMSPercentage10MinAggregation, not the
        /// ...HarmonicSubGroupRMSPercentage... naming that the 3-second sibling uses.
        /// </summary>
        public CalculatedDataAggregationHarmonic CalculatedDataSubGroupHRMSPercentage10MinAggregation(int harmonicNumber)
        {
            if (!_calculatedDataSubGroupHRMSPercentage10MinAggregation.ContainsKey(harmonicNumber))
            {
                throw new ArgumentException("The harmonic " + harmonicNumber.ToString() + " was not initialized");
            }

            return _calculatedDataSubGroupHRMSPercentage10MinAggregation[harmonicNumber];
        }

        /// <summary>
        /// Inter-harmonic lookups are keyed by inter-harmonic number, but the exception text still
        /// says "The harmonic".
        /// </summary>
        public CalculatedDataAggregationHarmonic CalculatedDataInterHarmonic3SecAggregation(int InterHarmonicNumber)
        {
            if (!_calculatedDataInterHarmonic3SecAggregation.ContainsKey(InterHarmonicNumber))
            {
                throw new ArgumentException("The harmonic " + InterHarmonicNumber.ToString() + " was not initialized");
            }

            return _calculatedDataInterHarmonic3SecAggregation[InterHarmonicNumber];
        }
        public CalculatedDataAggregationHarmonic CalculatedDataInterHarmonic10MinAggregation(int InterHarmonicNumber)
        {
            if (!_calculatedDataInterHarmonic10MinAggregation.ContainsKey(InterHarmonicNumber))
            {
                throw new ArgumentException("The harmonic " + InterHarmonicNumber.ToString() + " was not initialized");
            }

            return _calculatedDataInterHarmonic10MinAggregation[InterHarmonicNumber];
        }
        public CalculatedDataAggregationHarmonic CalculatedDataInterHarmonicGroup3SecAggregation(int InterHarmonicNumber)
        {
            if (!_calculatedDataInterHarmonicGroupRMS3SecAggregation.ContainsKey(InterHarmonicNumber))
            {
                throw new ArgumentException("The harmonic " + InterHarmonicNumber.ToString() + " was not initialized");
            }

            return _calculatedDataInterHarmonicGroupRMS3SecAggregation[InterHarmonicNumber];
        }
        public CalculatedDataAggregationHarmonic CalculatedDataInterHarmonicGroup10MinAggregation(int InterHarmonicNumber)
        {
            if (!_calculatedDataInterHarmonicGroupRMS10MinAggregation.ContainsKey(InterHarmonicNumber))
            {
                throw new ArgumentException("The harmonic " + InterHarmonicNumber.ToString() + " was not initialized");
            }

            return _calculatedDataInterHarmonicGroupRMS10MinAggregation[InterHarmonicNumber];
        }
        public CalculatedDataAggregationHarmonic CalculatedDataInterHarmonicSubGroup3SecAggregation(int InterHarmonicNumber)
        {
            if (!_calculatedDataInterHarmonicSubGroupRMS3SecAggregation.ContainsKey(InterHarmonicNumber))
            {
                throw new ArgumentException("The harmonic " + InterHarmonicNumber.ToString() + " was not initialized");
            }

            return _calculatedDataInterHarmonicSubGroupRMS3SecAggregation[InterHarmonicNumber];
        }
        public CalculatedDataAggregationHarmonic CalculatedDataInterHarmonicSubGroup10MinAggregation(int InterHarmonicNumber)
        {
            if (!_calculatedDataInterHarmonicSubGroupRMS10MinAggregation.ContainsKey(InterHarmonicNumber))
            {
                throw new ArgumentException("The harmonic " + InterHarmonicNumber.ToString() + " was not initialized");
            }

            return _calculatedDataInterHarmonicSubGroupRMS10MinAggregation[InterHarmonicNumber];
        }

        /// <summary>
        /// These aggregate-over-all-harmonics objects are single fields rather than dictionaries.
        /// They are returned as stored, with no check that they were assigned.
        /// </summary>
        public CalculatedDataAggregationAllHarmonic CalculatedDataGroupAllHRMS3SecAggregation => _calculatedDataGroupAllHRMS3SecAggregation;
        public CalculatedDataAggregationAllHarmonic CalculatedDataGroupAllHRMS10MinAggregation => _calculatedDataGroupAllHRMS10MinAggregation;

        public CalculatedDataAggregationAllHarmonic CalculatedDataSubGroupAllHRMS3SecAggregation => _calculatedDataSubGroupAllHRMS3SecAggregation;
        public CalculatedDataAggregationAllHarmonic CalculatedDataSubGroupAllHRMS10MinAggregation => _calculatedDataSubGroupAllHRMS10MinAggregation;

        public CalculatedDataAggregationAllHarmonic CalculatedDataGroupAllHRMSPercentage3SecAggregation => _calculatedDataHarmonicGroupAllRMSPercentage3SecAggregation;
        public CalculatedDataAggregationAllHarmonic CalculatedDataGroupAllHRMSPercentage10MinAggregation => _calculatedDataHarmonicGroupAllRMSPercentage10MinAggregation;

        public CalculatedDataAggregationAllHarmonic CalculatedDataSubGroupAllHRMSPercentage3SecAggregation => _calculatedDataHarmonicSubGroupAllRMSPercentage3SecAggregation;
        public CalculatedDataAggregationAllHarmonic CalculatedDataSubGroupAllHRMSPercentage10MinAggregation => _calculatedDataHarmonicSubGroupAllRMSPercentage10MinAggregation;

        public CalculatedDataAggregationAllHarmonic CalculatedDataInterHarmonicAll3SecAggregation => _calculatedDataInterHarmonicAll3SecAggregation;
        public CalculatedDataAggregationAllHarmonic CalculatedDataInterHarmonicAll10MinAggregation => _calculatedDataInterHarmonicAll10MinAggregation;

        public CalculatedDataAggregationAllHarmonic CalculatedDataInterHarmonicGroupAllRMS3SecAggregation => _calculatedDataInterHarmonicGroupAllRMS3SecAggregation;
        public CalculatedDataAggregationAllHarmonic CalculatedDataInterHarmonicGroupAllRMS10MinAggregation => _calculatedDataInterHarmonicGroupAllRMS10MinAggregation;

        public CalculatedDataAggregationAllHarmonic CalculatedDataInterHarmonicSubGroupAllRMS3SecAggregation => _calculatedDataInterHarmonicSubGroupAllRMS3SecAggregation;
        public CalculatedDataAggregationAllHarmonic CalculatedDataInterHarmonicSubGroupAllRMS10MinAggregation => _calculatedDataInterHarmonicSubGroupAllRMS10MinAggregation;


        /// <summary>
        /// Signature of the summing callbacks kept in _aggregationDelegetas. The flag is passed
        /// through to each callback as doCloseCalculatedData.
        /// </summary>
        public delegate void delegate_SummUpAggregationParameters(bool doCloseCalculatedData);
        /// <summary>
        /// Write-only: outside code can set the flush request but cannot read it back.
        /// InitializeAggregationData forces the backing field to false.
        /// </summary>
        public bool DoFlush
        {
            set
            {
                _doFlush = value;
            }
        }

        /// <summary>
        /// Set to true by InitializeAggregationData.
        /// </summary>
        public bool IsResetValuesNeeded { get; set; }
        #endregion Fields

        /// <summary>
        /// Puts the aggregation state back to a fresh start. Any flush request is cancelled, a
        /// value reset is requested, every "needed" flag is cleared, and the callback set is
        /// replaced with an empty one. Callbacks registered before this call are dropped.
        /// </summary>
        public void InitializeAggregationData()
        {
            _doFlush = false;
            IsResetValuesNeeded = true;
            InitializeNeededFlags();
            InitializeDelegates();
        }
        /// <summary>
        /// Clears each ..._AggregationNeeded flag, so nothing is aggregated until a flag is set to
        /// true again. The flags are grouped by region: RMS windows, the "Group 50" quantities (THD
        /// variants, K-factor, crest factor, under/over deviation), harmonic group/subgroup RMS,
        /// and inter-harmonic group/subgroup RMS.
        /// </summary>
        private void InitializeNeededFlags()
        {
            _isRMS3SecAggregationNeeded = false;
            _isRMS10MinAggregationNeeded = false;
            _isRMS1MinAggregationNeeded = false;

            #region Group 50
            _isTHD3SecAggregationNeeded = false;
            _isTHDOdd3SecAggregationNeeded = false;
            _isTHDEven3SecAggregationNeeded = false;
            _isTHDI3SecAggregationNeeded = false;

            _isTHD10MinAggregationNeeded = false;
            _isKFactor3SecAggregationNeeded = false;
            _isKFactor10MinAggregationNeeded = false;
            _isCrestFactor3SecAggregationNeeded = false;
            _isCrestFactor10MinAggregationNeeded = false;
            _isUnderDeviation3SecAggregationNeeded = false;
            _isUnderDeviation10MinAggregationNeeded = false;
            _isOverDeviation3SecAggregationNeeded = false;
            _isOverDeviation10MinAggregationNeeded = false;
            #endregion

            #region HarmonicRMS
            // Harmonic group and subgroup flags are cleared in absolute and percentage forms for
            // both the 3-second and 10-minute windows.
            _isHarmonicGroupRMS3SecAggregationNeeded = false;
            _isHarmonicGroupRMS10MinAggregationNeeded = false;
            _isSubGroupHRMS3SecAggregationNeeded = false;
            _isSubGroupHRMS10MinAggregationNeeded = false;
            _isHarmonicGroupRMSPercentage10MinAggregationNeeded = false;
            _isHarmonicGroupRMSPercentage3SecAggregationNeeded = false;
            _isHarmonicSubGroupRMSPercentage10MinAggregationNeeded = false;
            _isHarmonicSubGroupRMSPercentage3SecAggregationNeeded = false;
            #endregion

            #region InterHarmonicRMS
            _isInterHarmonicGroupRMS3SecAggregationNeeded = false;
            _isInterHarmonicGroupRMS10MinAggregationNeeded = false;
            _isInterHarmonicSubGroupRMS3SecAggregationNeeded = false;
            _isInterHarmonicSubGroupRMS10MinAggregationNeeded = false;
            #endregion
        }
        /// <summary>
        /// A HashSet compares delegates by target and method. Adding the same callback twice keeps
        /// only one entry, so it is invoked once per pass.
        /// </summary>
        private void InitializeDelegates()
        {
            _aggregationDelegetas = new HashSet<delegate_SummUpAggregationParameters>();
        }

        /// <summary>
        /// Gives each window length (3 s, 1 min, 10 min, 10 s) four new empty lists: start/end
        /// interval lists and start/end time lists. The lists are replaced rather than cleared, so
        /// a reference someone still holds to an old list keeps its old contents.
        /// </summary>
        public void InitializeTimeVectors()
        {
            // Both before-close indexes go back to -1 here. InitiateTimeSync resets
            // lastTimeIntervalIndexBeforeClose again but leaves _lastTenSecondsIndexBeforeClose
            // alone.
            lastTimeIntervalIndexBeforeClose = -1;
            _lastTenSecondsIndexBeforeClose = -1;

            _threeSecondsStartTimeInterval = new List<long>();
            _threeSecondsEndTimeInterval = new List<long>();
            // The field is spelled _treeSecondsStartTimeList, unlike its three-second siblings.
            _treeSecondsStartTimeList = new List<long>();
            _threeSecondsEndTimeList = new List<long>();

            _oneMinStartTimeInterval = new List<long>();
            _oneMinEndTimeInterval = new List<long>();
            _oneMinStartTimeList = new List<long>();
            _oneMinEndTimeList = new List<long>();

            _tenMinStartTimeInterval = new List<long>();
            _tenMinEndTimeInterval = new List<long>();
            _tenMinStartTimeList = new List<long>();
            _tenMinEndTimeList = new List<long>();

            _tenSecondsStartTimeInterval = new List<long>();
            _tenSecondsEndTimeInterval = new List<long>();
            _tenSecondsStartTimeList = new List<long>();
            _tenSecondsEndTimeList = new List<long>();

        }

        /// <summary>
        /// Resets the synchronisation state of the 3-second, 1-minute and 10-minute windows. Each
        /// window's counter and sync start/end go to 0, its "full" flag to false, and its status to
        /// PartialData. Nothing in the ten-second state or the time lists is touched here.
        /// </summary>
        public void InitiateTimeSync()
        {
            _numberOfGroupsInAggregation = 15;
            _threeSecondsCounter = 0;
            _threeSecondsSyncTimeStart = 0;
            _threeSecondsSyncTimeEnd = 0;
            _isThreeSecondsFull = false;
            // Each window starts out as PartialData.
            _threeSecondsStatus = Enums.CalculatedStatus.PartialData;

            _oneMinCounter = 0;
            _oneMinSyncTimeStart = 0;
            _oneMinSyncTimeEnd = 0;
            _isOneMinFull = false;
            _oneMinStatus = Enums.CalculatedStatus.PartialData;

            _tenMinCounter = 0;
            _tenMinSyncTimeStart = 0;
            _tenMinSyncTimeEnd = 0;
            _isTenMinFull = false;
            _tenMinStatus = Enums.CalculatedStatus.PartialData;

            // The separate 3-second counter and start stamp used when aligning 3-second blocks to
            // the 10-minute grid are zeroed. That alignment is switched off until
            // _isSyncThreeSecondsToTenMinNeeded is set again.
            _threeSecondsCounterSyncToTenMin = 0;
            _threeSecondsSyncTimeStartSyncToTenMin = 0;
            _isSyncThreeSecondsToTenMinNeeded = false;

            lastTimeIntervalIndexBeforeClose = -1;
            // Both save flags are switched off, so no 3-second or 10-second intervals are saved
            // until a caller sets them.
            IsSave3SecTimeIntervals = false;
            IsSave10SecTimeIntervals = false;
        }

        /// <summary>
        /// Zeroes values whose magnitude is below the threshold and passes the rest through
        /// unchanged, sign included. With a threshold of 0.5: -0.3 gives 0, 0.5 gives 0.5 because
        /// the test is strict, and -0.8 gives -0.8. A zero or negative threshold never zeroes
        /// anything. NaN fails the comparison and is returned as NaN.
        /// </summary>
        public double CheckPercentageFromNominal(double value, double percentageNominal)
        {
            if (Math.Abs(value) < percentageNominal)
            {
                return 0;
            }
            else
            {
                return value;
            }
        }

        /// <summary>
        /// Finds the 10-minute window containing startTime by flooring its minute to a multiple of
        /// ten and dropping the seconds. For example, 14:37:52 gives a start of 14:30:00, and the
        /// end is that start plus TEN_MINUTES_IN_TICKS, i.e. 14:40:00. Both stamps are returned as
        /// TicksTelroLor values.
        /// </summary>
        protected void FindeSyncTenMinStartAndEndTimeStamps(long startTime, out long syncStartTime, out long syncEndTime)
        {
            PQZDateTime pqzDateTimeOfFirstSample = new PQZDateTime(startTime);
            // Integer division floors the minute: 37 / 10 = 3, and 3 * 10 = 30.
            int syncMinStart = pqzDateTimeOfFirstSample.Minute / 10;
            syncMinStart = syncMinStart * 10;
            // Year, month, day and hour are copied from the first sample and the second is fixed
            // at 0. The window therefore always starts on a whole minute divisible by ten within
            // the same hour.
            PQZDateTime pqzDateTimeOfFirstSampleSyncByMinute = new PQZDateTime(pqzDateTimeOfFirstSample.Year, pqzDateTimeOfFirstSample.Month, pqzDateTimeOfFirstSample.Day, pqzDateTimeOfFirstSample.Hour, syncMinStart, 0);

            syncStartTime = pqzDateTimeOfFirstSampleSyncByMinute.TicksTelroLor;
            syncEndTime = syncStartTime + TEN_MINUTES_IN_TICKS;
        }
        /// <summary>
        /// Same as the 10-minute version, but it keeps the sample's minute and only drops the
        /// seconds. For example, 14:37:52 gives 14:37:00 to 14:38:00, with the end computed as
        /// start plus ONE_MINUTES_IN_TICKS.
        /// </summary>
        protected void FindeSyncOneMinStartAndEndTimeStamps(long startTime, out long syncStartTime, out long syncEndTime)
        {
            PQZDateTime pqzDateTimeOfFirstSample = new PQZDateTime(startTime);
            int syncMinStart = pqzDateTimeOfFirstSample.Minute;
            PQZDateTime pqzDateTimeOfFirstSampleSyncByMinute = new PQZDateTime(pqzDateTimeOfFirstSample.Year, pqzDateTimeOfFirstSample.Month, pqzDateTimeOfFirstSample.Day, pqzDateTimeOfFirstSample.Hour, syncMinStart, 0);

            syncStartTime = pqzDateTimeOfFirstSampleSyncByMinute.TicksTelroLor;
            syncEndTime = syncStartTime + ONE_MINUTES_IN_TICKS;
        }
        /// <summary>
        /// Finds the 10-second window containing startTime. For example, 14:37:52 gives a start of
        /// 14:37:50 and an end of 14:38:00 via TEN_SECONDS_IN_TICKS.
        /// </summary>
        protected void FindeSyncTenSecStartAndEndTimeStamps(long startTime, out long syncStartTime, out long syncEndTime)
        {
            PQZDateTime pqzDateTimeOfFirstSample = new PQZDateTime(startTime);
            // Despite its name, syncMinStart holds the second here, floored to a multiple of ten:
            // 52 / 10 = 5, and 5 * 10 = 50.
            int syncMinStart = pqzDateTimeOfFirstSample.Second / 10;
            syncMinStart = syncMinStart * 10;
            // Hour and minute are kept from the sample and only the seconds are replaced by the
            // floored value.
            PQZDateTime pqzDateTimeOfFirstSampleSyncByMinute = new PQZDateTime(pqzDateTimeOfFirstSample.Year, pqzDateTimeOfFirstSample.Month, pqzDateTimeOfFirstSample.Day, pqzDateTimeOfFirstSample.Hour, pqzDateTimeOfFirstSample.Minute, syncMinStart);

            syncStartTime = pqzDateTimeOfFirstSampleSyncByMinute.TicksTelroLor;
            syncEndTime = syncStartTime + TEN_SECONDS_IN_TICKS;
        }
    }
}
