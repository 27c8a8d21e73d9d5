/*
 * Daily schedule trigger with two modes, one per constructor: every N days at a time of day
 * (calendar-interval), or every weekday at a time of day (cron). Both pass the shared timing and
 * data-window settings to FENROBEXScheduleTrigger with DateTypeEnum.Daily. Each then sets its own
 * fields, TriggerScheduleType and ScheduleMode, so readers should branch on ScheduleMode.
 */
using System;
using FENROBEX.Data.Tasks.Enums;
using FENROBEX.Data.Triggers.Schedule.Enums;
using TelroLor;

namespace FENROBEX.Data.Triggers.Schedule
{
	public class DailyTrigger : FENROBEXScheduleTrigger
	{
		public DailyTrigger(
			short dayReoccurrence,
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
			: base(DateTypeEnum.Daily,
					GMTOffsetStr,
					endTime,
					startTime,
					gMTOffsetStartTime,
					shiftFromNextExecutionInHours,
					dataTimeDurationAccordingToType,
					dataDurationType,
					isRunningNow)
		{
			// Interval mode: dayReoccurrence is stored without a range check, and
			// IsWeekStartOnSunday keeps its default false.
			TimeSpanSinceMidnight = timeSpanSinceMidnight;
			DayReoccurrence = dayReoccurrence;

			TriggerScheduleType = TriggerScheduleTypeEnum.CalendarIntervalTrigger;
			ScheduleMode = ScheduleModeEnum.DayInterval;
		}

		public DailyTrigger(
			PQZTimeSpan timeSpanSinceMidnight,
			bool isWeekStartOnSunday,
			TimeSpan GMTOffsetStr,
			double shiftFromNextExecutionInHours,
			double dataTimeDurationAccordingToType,
			DataDurationLength dataDurationType,
			PQZDateTime startTime,
			TimeSpan gMTOffsetStartTime,
			bool isRunningNow,
			PQZDateTime? endTime = null
		) : base(DateTypeEnum.Daily,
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
			// Weekday mode has no day interval, so -1 marks DayReoccurrence as unused.
			DayReoccurrence = -1;
			IsWeekStartOnSunday = isWeekStartOnSunday;

			TriggerScheduleType = TriggerScheduleTypeEnum.CronTrigger;
			ScheduleMode = ScheduleModeEnum.EveryWeekday;
		}

		public short DayReoccurrence { get; private set; }

		public bool IsWeekStartOnSunday { get; private set; }

		/// <summary>
		/// Settable after construction, so it can later differ from the mode the chosen constructor
		/// set.
		/// </summary>
		public ScheduleModeEnum ScheduleMode { get; set; }

		//	Time since midnight
		public PQZTimeSpan TimeSpanSinceMidnight { get; private set; }
	}
}
