/*
 * Monthly schedule trigger with three modes, one per constructor: a fixed day of the month every N
 * months (calendar-interval), the last day of each month (cron), or a given weekday picked by its
 * index within the month (cron). Each constructor passes the shared settings to the base with
 * DateTypeEnum.Monthly and then fills only the fields its mode uses, so the rest keep their
 * default values. The last two modes share ScheduleMode NotFixedDayInMonth, so IsLastDayInMonth
 * tells them apart.
 */
using System;
using FENROBEX.Data.Tasks.Enums;
using FENROBEX.Data.Triggers.Schedule.Enums;
using TelroLor;

namespace FENROBEX.Data.Triggers.Schedule
{
	public class MonthlyTrigger : FENROBEXScheduleTrigger
	{
		public MonthlyTrigger(
			short monthlyReoccurrence,
			PQZTimeSpan timeSpanSinceMidnight,
			byte dayInMonth,
			TimeSpan GMTOffsetStr,
			double shiftFromNextExecutionInHours,
			double dataTimeDurationAccordingToType,
			DataDurationLength dataDurationType,
			PQZDateTime startTime,
			TimeSpan gMTOffsetStartTime,
			bool isRunningNow,
			PQZDateTime? endTime = null
		)
			: base(DateTypeEnum.Monthly,
					GMTOffsetStr,
					endTime,
					startTime,
					gMTOffsetStartTime,
					shiftFromNextExecutionInHours,
					dataTimeDurationAccordingToType,
					dataDurationType,
					isRunningNow)
		{
			// Days 29 to 31 are refused because not every month has them: dayInMonth 30 throws,
			// while 28 exists in every month. The check runs only after the base constructor has
			// already stored the shared settings.
			if (dayInMonth < 1 || dayInMonth > 28)
			{
				throw new Exception("Day of month must be between 1 to 28 in month");
			}

			TimeSpanSinceMidnight = timeSpanSinceMidnight;

			DayInMonth = dayInMonth;
			IsLastDayInMonth = false;
			MonthlyReoccurrence = monthlyReoccurrence;

			TriggerScheduleType = TriggerScheduleTypeEnum.CalendarIntervalTrigger;
			ScheduleMode = ScheduleModeEnum.FixedDayInMonth;
		}

		/// <summary>
		/// Last-day mode stores no day number or weekday, and its interval is fixed at 1 month.
		/// </summary>
		public MonthlyTrigger(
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
			: base(DateTypeEnum.Monthly,
					GMTOffsetStr,
					endTime,
					startTime,
					gMTOffsetStartTime,
					shiftFromNextExecutionInHours,
					dataTimeDurationAccordingToType,
					dataDurationType,
					isRunningNow)
		{
			TimeSpanSinceMidnight = timeSpanSinceMidnight;

			IsLastDayInMonth = true;
			MonthlyReoccurrence = 1;

			TriggerScheduleType = TriggerScheduleTypeEnum.CronTrigger;
			ScheduleMode = ScheduleModeEnum.NotFixedDayInMonth;
		}

		/// <summary>
		/// Weekday mode stores the weekday and its index without a range check. MonthlyReoccurrence
		/// and DayInMonth keep their default 0 here.
		/// </summary>
		public MonthlyTrigger(
			byte indexOfWeekDayInMonth,
			PQZTimeSpan timeSpanSinceMidnight,
			DayOfWeek weekDay,
			TimeSpan GMTOffsetStr,
			double shiftFromNextExecutionInHours,
			double dataTimeDurationAccordingToType,
			DataDurationLength dataDurationType,
			PQZDateTime startTime,
			TimeSpan gMTOffsetStartTime,
			bool isRunningNow,
			PQZDateTime? endTime = null
		)
			: base(DateTypeEnum.Monthly,
					GMTOffsetStr,
					endTime,
					startTime,
					gMTOffsetStartTime,
					shiftFromNextExecutionInHours,
					dataTimeDurationAccordingToType,
					dataDurationType,
					isRunningNow)
		{
			TimeSpanSinceMidnight = timeSpanSinceMidnight;

			IsLastDayInMonth = false;

			WeekDay = weekDay;
			IndexOfWeekDayInMonth = indexOfWeekDayInMonth;

			TriggerScheduleType = TriggerScheduleTypeEnum.CronTrigger;
			ScheduleMode = ScheduleModeEnum.NotFixedDayInMonth;
		}

		/// <summary>
		/// Set only by the fixed-day constructor; it is 0 in the other two modes.
		/// </summary>
		public byte DayInMonth { get; private set; }

		public DayOfWeek WeekDay { get; private set; }

		public byte IndexOfWeekDayInMonth { get; private set; }

		/// <summary>
		/// True only in last-day mode.
		/// </summary>
		public bool IsLastDayInMonth { get; private set; }

		public short MonthlyReoccurrence { get; private set; }

		public ScheduleModeEnum ScheduleMode { get; set; }

		public PQZTimeSpan TimeSpanSinceMidnight { get; private set; }
	}
}
