/*
 * Yearly cron trigger with two modes, one per constructor: a fixed day of a given month, or a
 * given weekday picked by its index within a given month, each repeating every N years. Both pass
 * the shared settings to the base with DateTypeEnum.Yearly and then fill only their own mode's
 * fields, so ScheduleMode tells which fields hold data.
 */
using System;
using FENROBEX.Data.Tasks.Enums;
using FENROBEX.Data.Triggers.Schedule.Enums;
using TelroLor;

namespace FENROBEX.Data.Triggers.Schedule
{
    public class YearlyTrigger : FENROBEXScheduleTrigger
    {
        // Fixed day
        public YearlyTrigger(
			short yearlyReoccurrence,
            MonthEnum month,
			byte dayInMonth, 
            PQZTimeSpan timeSpanSinceMidnight,
			TimeSpan GMTOffsetStr,
			double shiftFromNextExecutionInHours,
			double dataTimeDurationAccordingToType,
			DataDurationLength dataDurationType,
			PQZDateTime startTime,
			TimeSpan gMTOffsetStartTime,
			bool isRunningNow,
			PQZDateTime? endTime = null
		)
            : base(DateTypeEnum.Yearly,
					GMTOffsetStr,
					endTime,
					startTime,
					gMTOffsetStartTime,
					shiftFromNextExecutionInHours,
					dataTimeDurationAccordingToType,
					dataDurationType,
					isRunningNow)
		{
			// dayInMonth is stored without a range check, unlike the 1 to 28 check in
			// MonthlyTrigger's fixed-day constructor.
			TimeSpanSinceMidnight = timeSpanSinceMidnight;
			DayInMonth = dayInMonth;
			Month = month;
			YearlyReoccurrence = yearlyReoccurrence;

			// Both yearly modes use cron triggers, while the fixed-day monthly mode uses a
			// calendar-interval trigger.
			TriggerScheduleType = TriggerScheduleTypeEnum.CronTrigger;
			ScheduleMode = ScheduleModeEnum.FixedDayInMonth;
        }

		public YearlyTrigger(
            short yearlyReoccurrence,
			byte indexOfWeekDayInMonth,
			DayOfWeek weekDay,
			MonthEnum month,
			PQZTimeSpan timeSpanSinceMidnight,
			TimeSpan GMTOffsetStr,
			double shiftFromNextExecutionInHours,
			double dataTimeDurationAccordingToType,
			DataDurationLength dataDurationType,
			PQZDateTime startTime,
			TimeSpan gMTOffsetStartTime,
			bool isRunningNow,
			PQZDateTime? endTime = null
		)
			: base(DateTypeEnum.Yearly,
					GMTOffsetStr,
					endTime,
					startTime,
					gMTOffsetStartTime,
					shiftFromNextExecutionInHours,
					dataTimeDurationAccordingToType,
					dataDurationType,
					isRunningNow)
		{
			// In this mode WeekDay and IndexOfWeekDayInMonth take the place of DayInMonth, which
			// stays 0.
			TimeSpanSinceMidnight = timeSpanSinceMidnight;
			Month = month;

			WeekDay = weekDay;
			IndexOfWeekDayInMonth = indexOfWeekDayInMonth;
            YearlyReoccurrence = yearlyReoccurrence;

			TriggerScheduleType = TriggerScheduleTypeEnum.CronTrigger;
			ScheduleMode = ScheduleModeEnum.NotFixedDayInMonth;
		}

		/// <summary>
		/// Meaningful only when ScheduleMode is FixedDayInMonth.
		/// </summary>
		public byte DayInMonth { get; private set; }

		public MonthEnum Month { get; private set; }

		/// <summary>
		/// Set only by the weekday constructor.
		/// </summary>
		public DayOfWeek WeekDay { get; private set; }

		public byte IndexOfWeekDayInMonth { get; private set; }

        public short YearlyReoccurrence { get; private set; }

		public ScheduleModeEnum ScheduleMode { get; set; }
		
        public PQZTimeSpan TimeSpanSinceMidnight { get; private set; }
    }
}
