/*
 * Maps timestamps to indexes on a fixed-step grid that begins at the billing-period start. It also
 * builds time vectors, either for that period or for the UTC start–end range grouped by an
 * interval. The billing period and the UTC range are kept separately, and the shorter constructor
 * uses the same times for both. The step defaults to 60 seconds and the grouping interval to one
 * hour, but both constructors overwrite them with their arguments.
 */
using FENROBEX.Data.EnergyModule.Utils;
using FENROBEX.Data.Measurements.Enums;
using TelroLor;
using System;
using System.Collections.Generic;

namespace FENROBEX.Data.EnergyModule
{
    public class EnergyTimeObject
    {
        private int _stampsIntervalSeconds = 60;
        private IntervalSynchronized _groupInterval = IntervalSynchronized.IS1HOUR;

        public EnergyTimeObject(PQZDateTime billingsStartPeriod, PQZDateTime billingsEndPeriod, PQZDateTime startTimeUTC,
                                PQZDateTime endTimeUTC, Int32 timeInterval, IntervalSynchronized groupInterval = IntervalSynchronized.IS1HOUR)
        {
            _groupInterval = groupInterval;
            _stampsIntervalSeconds = timeInterval;

            BillingsStartPeriodTime = billingsStartPeriod;
            BillingsEndPeriodTime = billingsEndPeriod;
            StartTimeUTC = startTimeUTC;
            EndTimeUTC = endTimeUTC;
        }

        public EnergyTimeObject(PQZDateTime startTimeUTC, PQZDateTime endTimeUTC, Int32 stampsInrerval, IntervalSynchronized groupInterval) :
            this(startTimeUTC, endTimeUTC, startTimeUTC, endTimeUTC, stampsInrerval, groupInterval)
        { }

        public int TimeIntervalSeconds
        {
            get { return _stampsIntervalSeconds; }
            set { _stampsIntervalSeconds = value; }
        }

        public List<PQZDateTime> BillingTimeUTCVector { get; }
        public PQZDateTime BillingsStartPeriodTime { get; }
        public PQZDateTime BillingsEndPeriodTime { get; }
        public PQZDateTime StartTimeUTC { get; }
        public PQZDateTime EndTimeUTC { get; }

        internal List<PQZDateTime> GetBillingTimeVector()
        {
            // Steps through the billing period, not the UTC range, at the current step interval.
            return EnergyTimeUtils.GetTimeVector(BillingsStartPeriodTime, BillingsEndPeriodTime, _stampsIntervalSeconds);
        }

        public List<PQZDateTime> GetTimeUTCGroupVector(IntervalSynchronized? interval = null)
        {
            // A passed interval overrides the construction-time grouping interval for this call
            // only.
            IntervalSynchronized intr = _groupInterval;
            if (interval != null)
            {
                intr = interval.Value;
            }

            return EnergyTimeUtils.GetGroupedByUTCTimeVector(StartTimeUTC, EndTimeUTC, intr);
        }

        public void GetStartEndResolutionIndex(out Int32 startIndex, out Int32 endIndex, PQZDateTime? startTime = null,
                                               PQZDateTime? endTime = null, int valuesSyncInSeconds = 0)
        {
            // Missing bounds fall back to the billing period's start and end.
            PQZDateTime start = BillingsStartPeriodTime;
            PQZDateTime end = BillingsEndPeriodTime;

            if (startTime != null)
            {
                start = startTime.Value;
            }
            if (endTime != null)
            {
                end = endTime.Value;
            }

            startIndex = GetIndex(start, valuesSyncInSeconds);
            endIndex = GetIndex(end, valuesSyncInSeconds);

            // A start before the period clamps to index 0. An end index below the start is
            // replaced by the index of the period end; a one-hour period at a 60-second step gives
            // 60.
            if (startIndex < 0)
            {
                startIndex = 0;
            }
            if (endIndex < startIndex)
            {
                endIndex = (Int32)((BillingsEndPeriodTime - BillingsStartPeriodTime).TotalSeconds / _stampsIntervalSeconds);
            }
        }

        public Int32 GetIndex(PQZDateTime timeStamp, Int32 valuesSyncInSeconds = 0)
        {
            // The cast truncates toward zero. With a 60-second step, 150 seconds after the start
            // gives 2, and 30 seconds before it gives 0, not -1.
            return (Int32)((timeStamp - BillingsStartPeriodTime).TotalSeconds / _stampsIntervalSeconds);
        }

        public PQZDateTime GetTime(Int32 index)
        {
            // Reverses GetIndex for whole steps: index 3 at a 60-second step is the start plus 180
            // seconds.
            return BillingsStartPeriodTime.AddSeconds(_stampsIntervalSeconds * index);
        }
    }
}
