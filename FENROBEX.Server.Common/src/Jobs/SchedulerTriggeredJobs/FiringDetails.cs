/*
 * Describes when a scheduled job fires, as a data-contract hierarchy with one subclass per
 * schedule style: simple repeat, daily, weekly, monthly and cron. The abstract base holds the kind
 * tag and optional UTC start and end times. Each subclass constructor sets the tag that matches
 * its own type, so receivers can switch on FiringDetailsType. The KnownType attributes let the
 * serializer carry any subclass where the base type is declared.
 */
using System.Runtime.Serialization;
using System;

namespace FENROBEX.Server.Common.Jobs.SchedulerTriggeredJobs
{
    [DataContract]
    [KnownType(typeof(CronFiringDetails))]
    [KnownType(typeof(SimpleFiringDetails))]
    [KnownType(typeof(DailyFiringDetails))]
    [KnownType(typeof(WeeklyFiringDetails))]
    [KnownType(typeof(MonthlyFiringDetails))]
    public abstract class FiringDetails
    {
        [DataMember]
        public FiringDetailsTypeEnum FiringDetailsType;

        /// <summary>
        /// Both bounds are nullable, so either one can be left unset.
        /// </summary>
        [DataMember]
        public DateTime? StartTimeUtc;

        [DataMember]
        public DateTime? EndTimeUtc;

        /// <summary>
        /// Only subclasses can call this, and each passes its own fixed tag.
        /// </summary>
        public FiringDetails(FiringDetailsTypeEnum FiringDetailsType)
        {
            this.FiringDetailsType = FiringDetailsType;
        }
    }

    [DataContract]
    public class SimpleFiringDetails : FiringDetails
    {
        [DataMember]
        public TimeSpan RepeatInterval;
        [DataMember]
        public Int32 RepeatCount;

        public SimpleFiringDetails() : base(FiringDetailsTypeEnum.Simple) { }
    }

    [DataContract]
    public class DailyFiringDetails : FiringDetails
    {
        [DataMember]
        public Int32 Hour;
        [DataMember]
        public Int32 Minute;

        public DailyFiringDetails() : base(FiringDetailsTypeEnum.Daily) { }
    }

    [DataContract]
    public class WeeklyFiringDetails : FiringDetails
    {
        [DataMember]
        public DayOfWeek[] DaysOfWeek;
        [DataMember]
        public Int32 Hour;
        [DataMember]
        public Int32 Minute;

        public WeeklyFiringDetails() : base(FiringDetailsTypeEnum.Weekly) { }
    }

    [DataContract]
    public class MonthlyFiringDetails : FiringDetails
    {
        /// <summary>
        /// Day numbers are plain integers; nothing here checks their range.
        /// </summary>
        [DataMember]
        public Int32[] DaysOfMonth;
        [DataMember]
        public Int32 Hour;
        [DataMember]
        public Int32 Minute;

        public MonthlyFiringDetails() : base(FiringDetailsTypeEnum.Monthly) { }
    }

    [DataContract]
    public class CronFiringDetails : FiringDetails
    {
        /// <summary>
        /// The expression is stored as given and is not parsed or validated here.
        /// </summary>
        [DataMember]
        public String CronExpression;

        public CronFiringDetails() : base(FiringDetailsTypeEnum.Cron) { }
    }
}
