/*
 * Splits a time range into fixed-length buckets whose boundaries are counted from an anchor: 1
 * January 1900, or the start of the day, month or year of the given time. GetBucketStartTime
 * floors one tick value to the start of its bucket. GetBucketsStartTime and GetSummaryBins call it
 * for StartTime and then step forward by the interval until reaching EndTime. GetSummaryBins also
 * chooses the anchor and interval from a SummaryResolution.
 */
namespace FENROBEX.Node.DataCoordinator
{
    using System;
    using System.Collections.Generic;

    using FENROBEX.Node.Common.Data;
    using FENROBEX.Node.DAL;
    using FENROBEX.Node.Common;

    public static class SummaryRecordCollectionHelper
    {
        /// <summary>
        /// The anchor from which bucket boundaries are measured in GetBucketStartTime.
        /// </summary>
        public enum InitialTime
        {
            BeginningOf1900,
            BeginningOfDay,
            BeginningOfMonth,
            BeginningOfYear
        }

        public static long GetBucketStartTime(long prmRecordTimeTicks, 
            InitialTime prmInitialTime, long prmSummaryTimeInterval)
        {
            long firstBigBucketTime;
            DateTime recordTime = new DateTime(prmRecordTimeTicks);

            switch (prmInitialTime)
            {
                case InitialTime.BeginningOf1900:
                    firstBigBucketTime = new DateTime(1900, 1, 1).Ticks;
                    break;

                case InitialTime.BeginningOfDay:
                    // Ticks do not depend on DateTimeKind, so mixing this unspecified-kind date
                    // with the Utc values below does not change the arithmetic.
                    DateTime start_of_day_start = recordTime.Date;
                    firstBigBucketTime = start_of_day_start.Ticks;
                    break;

                case InitialTime.BeginningOfMonth:
                    firstBigBucketTime = new DateTime(recordTime.Year, recordTime.Month, 1, 0, 0, 0, DateTimeKind.Utc).Ticks;
                    break;

                case InitialTime.BeginningOfYear:
                    firstBigBucketTime = new DateTime(recordTime.Year, 1, 1, 0, 0, 0, DateTimeKind.Utc).Ticks;
                    break;

                default:
                    // Reached only for values outside the four declared members.
                    throw new NotSupportedException();
            }

            // Integer division floors the offset to whole intervals. For example, with a
            // BeginningOfDay anchor, a 30-minute interval and a record at 10:47, the offset is 647
            // minutes, which gives 21 intervals and a bucket start of 10:30. A zero interval
            // throws DivideByZeroException.
            long summaryRecordStartTimeOffset = (prmRecordTimeTicks - firstBigBucketTime) / prmSummaryTimeInterval;
            return summaryRecordStartTimeOffset * prmSummaryTimeInterval + firstBigBucketTime;
        }

        /// <summary>
        /// The result always holds at least one start, the bucket containing StartTime, even when
        /// EndTime is not after StartTime.
        /// </summary>
        public static List<long> GetBucketsStartTime(long StartTime, long EndTime, 
            InitialTime InitialTime, long SummaryInterval)
        {
            List<long> lRet = new List<long>();

            // handle special case where the record contains a single sample, therefore just pick the bucket where that
            // sample falls into
            long firstBucketStartTime = GetBucketStartTime(StartTime, InitialTime, SummaryInterval);
            lRet.Add(firstBucketStartTime);

            firstBucketStartTime += SummaryInterval;

            // A bucket starting exactly at EndTime is excluded. For example, a range from 10:47 to
            // 11:30 with 30-minute buckets gives 10:30 and 11:00.
            while (firstBucketStartTime < EndTime)
            {
                lRet.Add(firstBucketStartTime);
                firstBucketStartTime += SummaryInterval;
            }

            return lRet;
        }

        public static List<SummaryBin> GetSummaryBins(long StartTime, long EndTime,
            SummaryResolution Resolution)
        {
            InitialTime initialTime;
            long interval;

            // Summary2 produces 30-minute buckets counted from midnight, and Summary3 produces
            // one-day buckets counted from 1 January.
            switch (Resolution)
            {
                case SummaryResolution.Summary2:
                    initialTime = InitialTime.BeginningOfDay;
                    interval = new TimeSpan(0, 30, 0).Ticks;
                    break;

                case SummaryResolution.Summary3:
                    initialTime = InitialTime.BeginningOfYear;
                    interval = new TimeSpan(24, 0, 0).Ticks;
                    break;

                default:
                    throw new NotSupportedException("Can't return bin for " + Resolution.ToString());
            }

            List<SummaryBin> summaryBinList = new List<SummaryBin>();

            // handle special case where the record contains a single sample, therefore just pick the bucket where that
            // sample falls into
            long firstBucketStartTime = GetBucketStartTime(StartTime, initialTime, interval);
            // Each bin runs from its start for one interval, and its end equals the next bin's
            // start.
            summaryBinList.Add(new SummaryBin(firstBucketStartTime, firstBucketStartTime + interval));

            firstBucketStartTime += interval;

            // Follows the same stopping rule as GetBucketsStartTime, so a bin is created only when
            // it starts before EndTime.
            while (firstBucketStartTime < EndTime)
            {
                summaryBinList.Add(new SummaryBin(firstBucketStartTime, firstBucketStartTime + interval));
                firstBucketStartTime += interval;
            }

            return summaryBinList;
        }
    }
}
