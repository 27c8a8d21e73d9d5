/*
 * Builds Quartz triggers for one-off, fixed-interval, daily, weekly, monthly and cron schedules
 * and wraps them in a Trigger whose members delegate to the inner Quartz object. Each public
 * factory calls a private helper that configures the Quartz trigger, sets UTC as the time zone for
 * cron-based kinds, and records the schedule kind and its parameters in the trigger's own
 * JobDataMap under "Trigger..." keys. A SchedulerTrigger request can become a Trigger in two ways:
 * the public constructor calls the helpers directly and also accepts cron, while
 * TriggerFromRequestTrigger goes through the public factories, applies optional start and end
 * times, and rejects cron. Name, group, description and misfire instruction are copied onto the
 * result last, after the schedule has been built.
 */
using FENROBEX.Server.Common.Jobs.SchedulerTriggeredJobs;
using Quartz;
using System;
using System.Text;

namespace FENROBEX.Scheduler
{
    /// <summary>
    /// Trigger
    /// </summary>
    public class Trigger : ICloneable, IComparable
    {
        /// <summary>
        /// Made to specify repeating indefinitely for a SimpleTrigger repeat count.
        /// </summary>
        public const int RepeatIndefinitely = -1;

        /// <summary>
        /// The wrapped Quartz trigger; every property and method below reads or writes it directly.
        /// Constructors assign it, and it is protected so derived wrappers work on the same object.
        /// </summary>
        protected Quartz.Trigger _Trigger;

        /// <summary>
        /// Makes a simple trigger.
        /// </summary>
        /// <param name="StartTimeUtc">The start time UTC.</param>
        /// <param name="EndTimeUtc">The end time UTC.</param>
        /// <param name="RepeatCount">The repeat count.</param>
        /// <param name="RepeatInterval">The repeat interval.</param>
        /// <returns></returns>
        public static Trigger MakeSimpleTrigger(DateTime StartTimeUtc, DateTime? EndTimeUtc, int RepeatCount, TimeSpan RepeatInterval)
        {
            // Unlike the daily, weekly, monthly and cron factories, this wraps the result in
            // SimpleTrigger rather than in the base Trigger.
            return new SimpleTrigger(MakeSimpleQuartzTrigger(StartTimeUtc, EndTimeUtc, RepeatCount, RepeatInterval));
        }

        /// <summary>
        /// Makes a simple Quartz trigger.
        /// </summary>
        /// <param name="StartTimeUtc">The start time UTC.</param>
        /// <param name="EndTimeUtc">The end time UTC.</param>
        /// <param name="RepeatCount">The repeat count.</param>
        /// <param name="RepeatInterval">The repeat interval.</param>
        /// <returns></returns>
        private static Quartz.SimpleTrigger MakeSimpleQuartzTrigger(DateTime StartTimeUtc, DateTime? EndTimeUtc, int RepeatCount, TimeSpan RepeatInterval)
        {
            // The values are passed through unchecked, so RepeatCount may be RepeatIndefinitely
            // (-1) and EndTimeUtc may be null.
            Quartz.SimpleTrigger quartzTrigger = new Quartz.SimpleTrigger();
            quartzTrigger.StartTimeUtc = StartTimeUtc;
            quartzTrigger.EndTimeUtc = EndTimeUtc;
            quartzTrigger.RepeatCount = RepeatCount;
            quartzTrigger.RepeatInterval = RepeatInterval;
            // The kind and its parameters go into the trigger's JobDataMap as well as its
            // properties; the repeat interval is stored as a TimeSpan.
            quartzTrigger.JobDataMap.Put("TriggerType", TriggerFiringType.Simple);
            quartzTrigger.JobDataMap.Put("TriggerRepeatCount", RepeatCount);
            quartzTrigger.JobDataMap.Put("TriggerRepeatInterval", RepeatInterval);
            return quartzTrigger;
        }

        /// <summary>
        /// Makes a daily trigger.
        /// </summary>
        /// <param name="Hour">The hour.</param>
        /// <param name="Minute">The minute.</param>
        /// <returns></returns>
        public static Trigger MakeDailyTrigger(int Hour, int Minute)
        {
            // Hour and minute are not checked here, unlike the weekly and monthly helpers, so any
            // range check is left to TriggerUtils.
            return new Trigger(MakeDailyQuartzTrigger(Hour, Minute));
        }

        /// <summary>
        /// Makes a daily Quartz trigger.
        /// </summary>
        /// <param name="Hour">The hour.</param>
        /// <param name="Minute">The minute.</param>
        /// <returns></returns>
        private static Quartz.Trigger MakeDailyQuartzTrigger(int Hour, int Minute)
        {
            // The result is cast to CronTrigger on the next line; if TriggerUtils returned another
            // trigger type, that cast would throw InvalidCastException.
            Quartz.Trigger quartzTrigger = Quartz.TriggerUtils.MakeDailyTrigger(Hour, Minute);

            ((Quartz.CronTrigger)quartzTrigger).TimeZone = TimeZoneInfo.Utc;
            quartzTrigger.JobDataMap.Put("TriggerType", TriggerFiringType.Daily);
            quartzTrigger.JobDataMap.Put("TriggerHour", Hour);
            quartzTrigger.JobDataMap.Put("TriggerMinute", Minute);
            return quartzTrigger;
        }

        /// <summary>
        /// Makes a weekly trigger.
        /// </summary>
        /// <param name="DayOfWeek">Day of the week.</param>
        /// <param name="Hour">The hour.</param>
        /// <param name="Minute">The minute.</param>
        /// <returns></returns>
        public static Trigger MakeWeeklyTrigger(DayOfWeek DayOfWeek, int Hour, int Minute)
        {
            // A single day becomes a one-element array, so both public weekly overloads share the
            // same validation and cron building.
            return new Trigger(MakeWeeklyQuartzTrigger(new DayOfWeek[] { DayOfWeek }, Hour, Minute));
        }

        /// <summary>
        /// Makes a weekly quartz trigger.
        /// </summary>
        /// <param name="DaysOfWeek">The days of week.</param>
        /// <param name="Hour">The hour.</param>
        /// <param name="Minute">The minute.</param>
        /// <returns></returns>
        private static Quartz.Trigger MakeWeeklyQuartzTrigger(DayOfWeek[] DaysOfWeek, int Hour, int Minute)
        {
            // Hour, minute and the day list are checked before any trigger is built, so bad input
            // throws ArgumentException instead of yielding a half-configured trigger.
            if (Hour < 0 || Hour > 23)
                throw new ArgumentException("Invalid hour (must be >= 0 and <= 23).");

            if (Minute < 0 || Minute > 59)
                throw new ArgumentException("Invalid minute (must be >= 0 and <= 59).");

            if (DaysOfWeek == null || DaysOfWeek.Length == 0)
                throw new ArgumentException("Invalid DaysOfWeek (must be an array of days of the week).");

            Quartz.CronTrigger quartzTrigger = new Quartz.CronTrigger();
            quartzTrigger.TimeZone = TimeZoneInfo.Utc;
            StringBuilder expBuf = new StringBuilder();

            // DayOfWeek numbers Sunday as 0 through Saturday as 6; adding 1 gives 1 to 7, the cron
            // day-of-week numbering where 1 is Sunday. For Monday and Friday the buffer becomes
            // ",2,6".
            for (int i = 0; i < DaysOfWeek.Length; i++)
            {
                expBuf.Append(",");
                expBuf.Append((int)DaysOfWeek[i] + 1);
            }
            // Each day was written with a leading comma, so removing the first character leaves a
            // plain list such as "2,6". The array is known to be non-empty, so there is always a
            // comma to remove.
            expBuf.Remove(0, 1);
            try
            {
                // The fields are seconds, minutes, hours, day of month, month and day of week. For
                // Hour 9, Minute 30 and days "2,6" this gives "0 30 9 ? * 2,6"; the "?" leaves day
                // of month open because day of week is set.
                quartzTrigger.CronExpressionString = string.Format(System.Globalization.CultureInfo.InvariantCulture, "0 {0} {1} ? * {2}", Minute, Hour, expBuf);
            }
            catch (Exception)
            {
                // If the expression is rejected, null is returned instead of a trigger. The public
                // weekly factories pass that null to the internal constructor, which then throws
                // ArgumentNullException.
                return null;
            }
            // Start is set to the current UTC time, so the first firing is the next matching
            // weekday and time after creation.
            quartzTrigger.StartTimeUtc = DateTime.UtcNow;
            quartzTrigger.JobDataMap.Put("TriggerType", TriggerFiringType.Weekly);
            // The original DayOfWeek array is stored, not the cron numbers, so readers of this map
            // see values from 0 to 6.
            quartzTrigger.JobDataMap.Put("TriggerDaysOfWeek", DaysOfWeek);
            quartzTrigger.JobDataMap.Put("TriggerHour", Hour);
            quartzTrigger.JobDataMap.Put("TriggerMinute", Minute);
            return quartzTrigger;
        }

        /// <summary>
        /// Makes a weekly trigger.
        /// </summary>
        /// <param name="DaysOfWeek">The days of week.</param>
        /// <param name="Hour">The hour.</param>
        /// <param name="Minute">The minute.</param>
        /// <returns></returns>
        public static Trigger MakeWeeklyTrigger(DayOfWeek[] DaysOfWeek, int Hour, int Minute)
        {
            // Multi-day form of the weekly factory; shares validation and the
            // null-on-bad-expression path with the single-day overload.
            return new Trigger((Quartz.Trigger)MakeWeeklyQuartzTrigger(DaysOfWeek, Hour, Minute));
        }

        /// <summary>
        /// Makes a monthly trigger.
        /// </summary>
        /// <param name="DayOfMonth">Day of the month.</param>
        /// <param name="Hour">The hour.</param>
        /// <param name="Minute">The minute.</param>
        /// <returns></returns>
        public static Trigger MakeMonthlyTrigger(int DayOfMonth, int Hour, int Minute)
        {
            // A single day becomes a one-element array; -1 here means the last day of the month.
            return new Trigger(MakeMonthlyQuartzTrigger(new int[] { DayOfMonth }, Hour, Minute));
        }

        /// <summary>
        /// Makes a montly Quartz trigger.
        /// </summary>
        /// <param name="DaysOfMonth">The days of month.</param>
        /// <param name="Hour">The hour.</param>
        /// <param name="Minute">The minute.</param>
        /// <returns></returns>
        private static Quartz.Trigger MakeMonthlyQuartzTrigger(int[] DaysOfMonth, int Hour, int Minute)
        {
            if (Hour < 0 || Hour > 23)
                throw new ArgumentException("Invalid hour (must be >= 0 and <= 23).");

            if (Minute < 0 || Minute > 59)
                throw new ArgumentException("Invalid minute (must be >= 0 and <= 59).");

            // Null or empty day lists are rejected; each entry is checked inside the loop that
            // follows.
            if (DaysOfMonth == null || DaysOfMonth.Length == 0)
                throw new ArgumentException("Invalid DaysOfMonth (must be an array of days of the month).");

            Quartz.CronTrigger quartzTrigger = new Quartz.CronTrigger();
            quartzTrigger.TimeZone = TimeZoneInfo.Utc;
            StringBuilder expBuf = new StringBuilder();
            for (int i = 0; i < DaysOfMonth.Length; i++)
            {
                // Valid entries are 1 to 31 or -1. Zero, 32 or -2 throw ArgumentException before
                // any later entries are read.
                if ((DaysOfMonth[i] < 1 || DaysOfMonth[i] > 31) && (DaysOfMonth[i] != -1))
                    throw new ArgumentException("Invalid day of month.");
                expBuf.Append(",");
                // -1 is written as the cron "L" token, which selects the last day of each month
                // whatever its length.
                if (DaysOfMonth[i] == -1)
                    expBuf.Append("L");
                else
                    expBuf.Append(DaysOfMonth[i]);
            }
            // Strips the leading comma: ",1,15,L" becomes "1,15,L".
            expBuf.Remove(0, 1);
            try
            {
                // For days [1, 15, -1], Hour 6 and Minute 0 this builds "0 0 6 1,15,L * ?", firing
                // at 06:00 UTC on the 1st, the 15th and the last day of every month; "?" leaves
                // day of week open.
                quartzTrigger.CronExpressionString = string.Format(System.Globalization.CultureInfo.InvariantCulture, "0 {0} {1} {2} * ?", Minute, Hour, expBuf.ToString());
            }
            catch (Exception)
            {
                // As with the weekly helper, a rejected expression yields null, which the public
                // monthly factories turn into ArgumentNullException from the constructor.
                return null;
            }
            quartzTrigger.StartTimeUtc = DateTime.UtcNow;
            quartzTrigger.JobDataMap.Put("TriggerType", TriggerFiringType.Monthly);
            // The raw int array is stored, so -1 stays -1 in the map rather than "L".
            quartzTrigger.JobDataMap.Put("TriggerDaysOfMonth", DaysOfMonth);
            quartzTrigger.JobDataMap.Put("TriggerHour", Hour);
            quartzTrigger.JobDataMap.Put("TriggerMinute", Minute);
            return quartzTrigger;
        }

        /// <summary>
        /// Makes a monthly trigger.
        /// </summary>
        /// <param name="DaysOfMonth">The days of month.</param>
        /// <param name="Hour">The hour.</param>
        /// <param name="Minute">The minute.</param>
        /// <returns></returns>
        public static Trigger MakeMonthlyTrigger(int[] DaysOfMonth, int Hour, int Minute)
        {
            return new Trigger(MakeMonthlyQuartzTrigger(DaysOfMonth, Hour, Minute));
        }

        /// <summary>
        /// Makes an immediate trigger.
        /// </summary>
        /// <returns></returns>
        public static Trigger MakeImmediateTrigger()
        {
            // Creates a SimpleTrigger wrapper and returns it as a Trigger; only the start time,
            // misfire option and type marker are set.
            SimpleTrigger quartzTrigger = new SimpleTrigger();
            quartzTrigger.StartTimeUtc = DateTime.UtcNow;
            // Marks this one-off trigger so that a missed start fires it at once (FireNow).
            quartzTrigger.MisfireInstruction = MisfireInstructionOption.FireNow;
            // No repeat keys are stored, so readers of this map find only the type marker for this
            // kind.
            quartzTrigger.JobDataMap.Put("TriggerType", TriggerFiringType.Immediate);
            return quartzTrigger;
        }

        /// <summary>
        /// Makes an immediate trigger.
        /// </summary>
        /// <param name="RepeatCount">The repeat count.</param>
        /// <param name="RepeatInterval">The repeat interval.</param>
        /// <returns></returns>
        public static Trigger MakeImmediateTrigger(int RepeatCount, TimeSpan RepeatInterval)
        {
            SimpleTrigger quartzTrigger = new SimpleTrigger();
            quartzTrigger.StartTimeUtc = DateTime.UtcNow;
            // Repeat values are not stored in the JobDataMap here, unlike the simple, secondly,
            // minutely and hourly factories.
            quartzTrigger.RepeatCount = RepeatCount;
            quartzTrigger.RepeatInterval = RepeatInterval;
            quartzTrigger.JobDataMap.Put("TriggerType", TriggerFiringType.Immediate);
            return quartzTrigger;
        }

        /// <summary>
        /// Makes a secondly trigger.
        /// </summary>
        /// <param name="IntervalInSeconds">The interval in seconds.</param>
        /// <returns></returns>
        public static Trigger MakeSecondlyTrigger(int IntervalInSeconds)
        {
            // Leaving out the count gives RepeatIndefinitely (-1), so the trigger repeats every
            // IntervalInSeconds seconds with no limit.
            return MakeSecondlyTrigger(IntervalInSeconds, Trigger.RepeatIndefinitely);
        }

        /// <summary>
        /// Makes a secondly trigger.
        /// </summary>
        /// <param name="IntervalInSeconds">The interval in seconds.</param>
        /// <param name="RepeatCount">The repeat count.</param>
        /// <returns></returns>
        public static Trigger MakeSecondlyTrigger(int IntervalInSeconds, int RepeatCount)
        {
            SimpleTrigger quartzTrigger = new SimpleTrigger();
            // The interval in seconds becomes a TimeSpan; for example 30 gives a 30-second period,
            // and the first firing is at the start time set just below.
            quartzTrigger.RepeatInterval = TimeSpan.FromSeconds(IntervalInSeconds);
            quartzTrigger.RepeatCount = RepeatCount;
            quartzTrigger.StartTimeUtc = DateTime.UtcNow;
            quartzTrigger.JobDataMap.Put("TriggerType", TriggerFiringType.Secondly);
            quartzTrigger.JobDataMap.Put("TriggerRepeatCount", RepeatCount);
            // The interval is stored as the int the caller passed, not as the TimeSpan, under a
            // seconds-specific key.
            quartzTrigger.JobDataMap.Put("TriggerRepeatIntervalSeconds", IntervalInSeconds);
            return quartzTrigger;
        }

        /// <summary>
        /// Makes a minutely trigger.
        /// </summary>
        /// <param name="IntervalInMinutes">The interval in minutes.</param>
        /// <returns></returns>
        public static Trigger MakeMinutelyTrigger(int IntervalInMinutes)
        {
            // The default repeat count is RepeatIndefinitely (-1); MakeMinutelyTrigger(15) fires
            // now and then every 15 minutes with no end.
            return MakeMinutelyTrigger(IntervalInMinutes, Trigger.RepeatIndefinitely);
        }

        /// <summary>
        /// Makes a minutely trigger.
        /// </summary>
        /// <param name="IntervalInMinutes">The interval in minutes.</param>
        /// <param name="RepeatCount">The repeat count.</param>
        /// <returns></returns>
        public static Trigger MakeMinutelyTrigger(int IntervalInMinutes, int RepeatCount)
        {
            SimpleTrigger quartzTrigger = new SimpleTrigger();
            // TimeSpan.FromMinutes turns the int into the period; the same pattern as the secondly
            // and hourly factories, with different key names below.
            quartzTrigger.RepeatInterval = TimeSpan.FromMinutes(IntervalInMinutes);
            quartzTrigger.RepeatCount = RepeatCount;
            quartzTrigger.StartTimeUtc = DateTime.UtcNow;
            quartzTrigger.JobDataMap.Put("TriggerType", TriggerFiringType.Minutely);
            quartzTrigger.JobDataMap.Put("TriggerRepeatCount", RepeatCount);
            quartzTrigger.JobDataMap.Put("TriggerRepeatIntervalMinutes", IntervalInMinutes);
            return quartzTrigger;
        }

        /// <summary>
        /// Makes an hourly trigger.
        /// </summary>
        /// <param name="IntervalInHours">The interval in hours.</param>
        /// <returns></returns>
        public static Trigger MakeHourlyTrigger(int IntervalInHours)
        {
            // The default repeat count is RepeatIndefinitely (-1), so the trigger keeps firing
            // every IntervalInHours hours.
            return MakeHourlyTrigger(IntervalInHours, Trigger.RepeatIndefinitely);
        }

        /// <summary>
        /// Makes an hourly trigger.
        /// </summary>
        /// <param name="IntervalInHours">The interval in hours.</param>
        /// <param name="RepeatCount">The repeat count.</param>
        /// <returns></returns>
        public static Trigger MakeHourlyTrigger(int IntervalInHours, int RepeatCount)
        {
            SimpleTrigger quartzTrigger = new SimpleTrigger();
            // For IntervalInHours 6 the period is six hours, measured from the current UTC start
            // time.
            quartzTrigger.RepeatInterval = TimeSpan.FromHours(IntervalInHours);
            quartzTrigger.RepeatCount = RepeatCount;
            quartzTrigger.StartTimeUtc = DateTime.UtcNow;
            quartzTrigger.JobDataMap.Put("TriggerType", TriggerFiringType.Hourly);
            quartzTrigger.JobDataMap.Put("TriggerRepeatCount", RepeatCount);
            quartzTrigger.JobDataMap.Put("TriggerRepeatIntervalHours", IntervalInHours);
            return quartzTrigger;
        }

        /// <summary>
        /// Makes a cron trigger.
        /// </summary>
        /// <param name="CronExpression">The cron expression.</param>
        /// <returns></returns>
        public static Trigger MakeCronTrigger(string CronExpression)
        {
            // The helper throws on a null or empty expression instead of returning null, so this
            // constructor call always receives a trigger.
            return new Trigger((Quartz.Trigger)MakeCronQuartzTrigger(CronExpression));
        }

        /// <summary>
        /// Makes a Cron Quartz trigger.
        /// </summary>
        /// <param name="CronExpression">The cron expression.</param>
        /// <returns></returns>
        private static Quartz.CronTrigger MakeCronQuartzTrigger(string CronExpression)
        {
            // An empty string is rejected with ArgumentNullException, the same as null.
            if (string.IsNullOrEmpty(CronExpression))
                throw new ArgumentNullException("CronExpression");

            Quartz.CronTrigger quartzTrigger = new Quartz.CronTrigger();
            quartzTrigger.TimeZone = TimeZoneInfo.Utc;
            // Unlike the weekly and monthly helpers there is no try/catch here, so an exception
            // from parsing the expression reaches the caller. StartTimeUtc is also not set here.
            quartzTrigger.CronExpressionString = CronExpression;
            quartzTrigger.JobDataMap.Put("TriggerType", TriggerFiringType.Cron);
            quartzTrigger.JobDataMap.Put("TriggerCronExpression", CronExpression);
            return quartzTrigger;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Trigger"/> class.
        /// </summary>
        /// <param name="Trigger">The trigger.</param>
        internal Trigger(Quartz.Trigger Trigger)
        {
            // A null trigger is refused, so every instance holds a non-null inner trigger from
            // here on.
            if (Trigger == null)
                throw new ArgumentNullException("Trigger");
            _Trigger = (Quartz.Trigger)Trigger;
            // A trigger with no name gets a new GUID string as its name, so factory-built triggers
            // are always named.
            if (String.IsNullOrEmpty(Trigger.Name))
                _Trigger.Name = System.Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Builds the inner Quartz trigger straight from a request, using the private helpers for
        /// the simple, daily, weekly, monthly and cron kinds.
        /// </summary>
        public Trigger(SchedulerTrigger Trigger)
        {
            // Only the request itself is null-checked; FiringDetails is read directly on the next
            // line.
            if (Trigger == null)
                throw new ArgumentNullException("Trigger");

            //set up trigger based on firing details
            switch (Trigger.FiringDetails.FiringDetailsType)
            {
                case FiringDetailsTypeEnum.Simple:
                    SimpleFiringDetails simpleDetails = (SimpleFiringDetails)Trigger.FiringDetails;
                    // A missing start time means now, so a simple request without a start begins
                    // firing at once.
                    DateTime StartTime = simpleDetails.StartTimeUtc == null ? System.DateTime.UtcNow : simpleDetails.StartTimeUtc.Value;
                    _Trigger = MakeSimpleQuartzTrigger(StartTime, simpleDetails.EndTimeUtc, simpleDetails.RepeatCount, simpleDetails.RepeatInterval);
                    break;
                // Unlike TriggerFromRequestTrigger, this path does not copy StartTimeUtc or
                // EndTimeUtc from the daily, weekly or monthly details.
                case FiringDetailsTypeEnum.Daily:
                    DailyFiringDetails dailyDetails = (DailyFiringDetails)Trigger.FiringDetails;
                    _Trigger = MakeDailyQuartzTrigger(dailyDetails.Hour, dailyDetails.Minute);
                    break;
                case FiringDetailsTypeEnum.Weekly:
                    WeeklyFiringDetails weeklyDetails = (WeeklyFiringDetails)Trigger.FiringDetails;
                    // A rejected weekly or monthly cron expression leaves _Trigger null here,
                    // because the helpers return null instead of throwing.
                    _Trigger = MakeWeeklyQuartzTrigger(weeklyDetails.DaysOfWeek, weeklyDetails.Hour, weeklyDetails.Minute);
                    break;
                case FiringDetailsTypeEnum.Monthly:
                    MonthlyFiringDetails monthlyDetails = (MonthlyFiringDetails)Trigger.FiringDetails;
                    _Trigger = MakeMonthlyQuartzTrigger(monthlyDetails.DaysOfMonth, monthlyDetails.Hour, monthlyDetails.Minute);
                    break;
                case FiringDetailsTypeEnum.Cron:
                    CronFiringDetails cronDetails = (CronFiringDetails)Trigger.FiringDetails;
                    _Trigger = MakeCronQuartzTrigger(cronDetails.CronExpression);
                    break;
            }

            //set misc. props
            if (!String.IsNullOrEmpty(Trigger.TriggerName))
                _Trigger.Name = Trigger.TriggerName;
            else
                _Trigger.Name = System.Guid.NewGuid().ToString();
            // Group and description are copied even when null or empty, unlike
            // TriggerFromRequestTrigger, which keeps the default group when the request's group is
            // empty.
            _Trigger.Group = Trigger.TriggerGroup;
            _Trigger.Description = Trigger.Description;
            // The misfire option enum is stored on the Quartz trigger as its int value.
            _Trigger.MisfireInstruction = (int)Trigger.MisfireInstruction;
        }


        #region "Public Properties"

        /// <summary>
        /// Name
        /// </summary>
        public string Name
        {
            get
            {
                return _Trigger.Name;
            }
            set
            {
                _Trigger.Name = value;
            }
        }

        /// <summary>
        /// Group
        /// </summary>
        public string Group
        {
            get
            {
                return _Trigger.Group;
            }
            set
            {
                _Trigger.Group = value;
            }
        }

        /// <summary>
        /// Job name
        /// </summary>
        public string JobName
        {
            get
            {
                return _Trigger.JobName;
            }
            set
            {
                _Trigger.JobName = value;
            }
        }

        /// <summary>
        /// job group
        /// </summary>
        public string JobGroup
        {
            get
            {
                return _Trigger.JobGroup;
            }
            set
            {
                _Trigger.JobGroup = value;
            }
        }

        /// <summary>
        /// Full name
        /// </summary>
        public string FullName
        {
            get
            {
                return _Trigger.FullName;
            }
        }

        /// <summary>
        /// Full job name
        /// </summary>
        public string FullJobName
        {
            get
            {
                return _Trigger.FullJobName;
            }
        }

        /// <summary>
        /// description
        /// </summary>
        public string Description
        {
            get
            {
                return _Trigger.Description;
            }
            set
            {
                _Trigger.Description = value;
            }
        }

        /// <summary>
        /// job data map
        /// </summary>
        public JobDataMap JobDataMap
        {
            // Each read returns a new wrapper around the same inner map, so a Put through the
            // returned object changes this trigger's data.
            get
            {
                return new JobDataMap(_Trigger.JobDataMap);
            }
            set
            {
                // Replaces the inner map with the one inside the given wrapper; a null value
                // throws NullReferenceException when InnerObject is read.
                _Trigger.JobDataMap = value.InnerObject;
            }
        }

        /// <summary>
        /// final fire time
        /// </summary>
        public DateTime? FinalFireTimeUtc
        {
            get
            {
                return _Trigger.FinalFireTimeUtc;
            }
        }

        /// <summary>
        /// misfire instruction
        /// </summary>
        public MisfireInstructionOption MisfireInstruction
        {
            get
            {
                // The stored int is cast back to MisfireInstructionOption; an int with no named
                // member still casts, keeping its number.
                return (MisfireInstructionOption)_Trigger.MisfireInstruction;
            }
            set
            {
                _Trigger.MisfireInstruction = (int)value;
            }
        }

        /// <summary>
        /// end time
        /// </summary>
        public DateTime? EndTimeUtc
        {
            get
            {
                return _Trigger.EndTimeUtc;
            }
            set
            {
                _Trigger.EndTimeUtc = value;
            }
        }

        /// <summary>
        /// start time
        /// </summary>
        public DateTime StartTimeUtc
        {
            get
            {
                return _Trigger.StartTimeUtc;
            }
            set
            {
                _Trigger.StartTimeUtc = value;
            }
        }

        /// <summary>
        /// priority
        /// </summary>
        public int Priority
        {
            get
            {
                return _Trigger.Priority;
            }
            set
            {
                _Trigger.Priority = value;
            }
        }
        #endregion

        #region "Methods"

        /// <summary>
        /// Get the next fire time
        /// </summary>
        public DateTime? GetNextFireTimeUtc()
        {
            // These three methods delegate to the Quartz trigger's own fire-time calculation; the
            // results are UTC values or null.
            return _Trigger.GetNextFireTimeUtc();
        }

        /// <summary>
        /// Get the previous fire time
        /// </summary>
        /// <returns></returns>
        public DateTime? GetPreviousFireTimeUtc()
        {
            return _Trigger.GetPreviousFireTimeUtc();
        }

        /// <summary>
        /// Get the fire time after
        /// </summary>
        /// <param name="AfterTime"></param>
        /// <returns></returns>
        public DateTime? GetFireTimeAfter(DateTime? AfterTime)
        {
            return _Trigger.GetFireTimeAfter(AfterTime);
        }

        /// <summary>
        /// To string
        /// </summary>
        public override string ToString()
        {
            return _Trigger.ToString();
        }

        /// <summary>
        /// Compares this trigger to another one.
        /// </summary>
        public int CompareTo(object obj)
        {
            // Another wrapper is unwrapped so the two inner Quartz triggers are compared; any
            // other object is passed to the Quartz comparison unchanged.
            if (obj is Trigger)
                return _Trigger.CompareTo(((Trigger)obj).InnerObject);
            return _Trigger.CompareTo(obj);
        }

        /// <summary>
        /// determines equality
        /// </summary>
        public override bool Equals(object obj)
        {
            // Equality and the hash code below both come from the inner trigger, so two wrappers
            // around equal Quartz triggers are equal and hash alike.
            if (obj is Trigger)
                return _Trigger.Equals(((Trigger)obj).InnerObject);
            else
                return _Trigger.Equals(obj);
        }

        /// <summary>
        /// Gets the hash code.
        /// </summary>
        public override int GetHashCode()
        {
            return _Trigger.GetHashCode();
        }

        /// <summary>
        /// clones
        /// </summary>
        public virtual object Clone()
        {
            // The clone is always a base Trigger around the Quartz clone; if that clone is not a
            // Quartz.Trigger, the "as" cast yields null and the constructor throws
            // ArgumentNullException.
            return new Trigger(_Trigger.Clone() as Quartz.Trigger);
        }

        #endregion

        #region "Internal"

        /// <summary>
        /// inner object
        /// </summary>
        internal Quartz.Trigger InnerObject
        {
            get
            {
                // Exposes the wrapped Quartz object; CompareTo and Equals read it from the other
                // trigger.
                return _Trigger;
            }
        }

        #endregion

        /// <summary>
        /// Converts a request through the public factories. Simple requests yield a SimpleTrigger
        /// wrapper; daily, weekly and monthly also apply optional start and end times.
        /// </summary>
        public static Trigger TriggerFromRequestTrigger(SchedulerTrigger RequestTrigger)
        {
            Trigger TargetTrigger;

            //set up trigger based on firing details
            switch (RequestTrigger.FiringDetails.FiringDetailsType)
            {
                case FiringDetailsTypeEnum.Simple:
                    SimpleFiringDetails simpleDetails = (SimpleFiringDetails)RequestTrigger.FiringDetails;
                    DateTime StartTime;
                    // A null start means now; the simple factory then fires from the current UTC
                    // time.
                    if (simpleDetails.StartTimeUtc == null)
                        StartTime = System.DateTime.UtcNow;
                    else
                        StartTime = simpleDetails.StartTimeUtc.Value;
                    TargetTrigger = MakeSimpleTrigger(StartTime, simpleDetails.EndTimeUtc, simpleDetails.RepeatCount, simpleDetails.RepeatInterval);

                    break;
                case FiringDetailsTypeEnum.Daily:
                    DailyFiringDetails dailyDetails = (DailyFiringDetails)RequestTrigger.FiringDetails;
                    TargetTrigger = MakeDailyTrigger(dailyDetails.Hour, dailyDetails.Minute);
                    // Optional start and end override the factory defaults; for weekly and monthly
                    // the default start is the creation time, set in their helpers.
                    if (dailyDetails.StartTimeUtc != null)
                        TargetTrigger.StartTimeUtc = dailyDetails.StartTimeUtc.Value;
                    if (dailyDetails.EndTimeUtc != null)
                        TargetTrigger.EndTimeUtc = new DateTime?(dailyDetails.EndTimeUtc.Value);

                    break;
                case FiringDetailsTypeEnum.Weekly:
                    WeeklyFiringDetails weeklyDetails = (WeeklyFiringDetails)RequestTrigger.FiringDetails;
                    TargetTrigger = MakeWeeklyTrigger(weeklyDetails.DaysOfWeek, weeklyDetails.Hour, weeklyDetails.Minute);
                    if (weeklyDetails.StartTimeUtc != null)
                        TargetTrigger.StartTimeUtc = weeklyDetails.StartTimeUtc.Value;
                    if (weeklyDetails.EndTimeUtc != null)
                        TargetTrigger.EndTimeUtc = new DateTime?(weeklyDetails.EndTimeUtc.Value);

                    break;
                case FiringDetailsTypeEnum.Monthly:
                    MonthlyFiringDetails monthlyDetails = (MonthlyFiringDetails)RequestTrigger.FiringDetails;
                    TargetTrigger = MakeMonthlyTrigger(monthlyDetails.DaysOfMonth, monthlyDetails.Hour, monthlyDetails.Minute);
                    if (monthlyDetails.StartTimeUtc != null)
                        TargetTrigger.StartTimeUtc = monthlyDetails.StartTimeUtc.Value;
                    if (monthlyDetails.EndTimeUtc != null)
                        TargetTrigger.EndTimeUtc = new DateTime?(monthlyDetails.EndTimeUtc.Value);

                    break;
                // Cron requests, and any kind not listed, throw NotSupportedException here, though
                // the SchedulerTrigger constructor does accept cron.
                default:
                    throw new NotSupportedException();
            }

            //set misc. props
            if (!String.IsNullOrEmpty(RequestTrigger.TriggerName))
                TargetTrigger.Name = RequestTrigger.TriggerName;
            // An empty request name or group leaves the factory's value in place, so the GUID name
            // from the constructor survives.
            if (!String.IsNullOrEmpty(RequestTrigger.TriggerGroup))
                TargetTrigger.Group = RequestTrigger.TriggerGroup;
            TargetTrigger.Description = RequestTrigger.Description;
            // Description and misfire instruction are copied unconditionally, so a null
            // description overwrites whatever was there.
            TargetTrigger.MisfireInstruction = RequestTrigger.MisfireInstruction;
            return TargetTrigger;
        }
    }
}
