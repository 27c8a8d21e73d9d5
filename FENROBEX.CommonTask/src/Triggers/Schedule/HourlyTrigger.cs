/*
 * Hourly cron trigger that fires at a fixed offset past each round hour, with the shared settings
 * passed to the base as DateTypeEnum.Hourly.
 */
using FENROBEX.Data.Tasks.Enums;
using FENROBEX.Data.Triggers.Schedule;
using FENROBEX.Data.Triggers.Schedule.Enums;
using TelroLor;
using System;

namespace FENROBEX.Data.Triggers.Schedule
{
	public class HourlyTrigger : FENROBEXScheduleTrigger
	{
		public HourlyTrigger(
			PQZTimeSpan timeAfterRoundHour,
			TimeSpan GMToffset,
			double shiftFromNextExecutionInHours,
			double dataTimeDurationAccordingToType,
			DataDurationLength dataDurationType,
			PQZDateTime startTime,
			TimeSpan gMTOffsetStartTime,
			bool isRunningNow,
			PQZDateTime? endTime = null
		)
			: base(DateTypeEnum.Hourly,
					GMToffset,
					endTime,
					startTime,
					gMTOffsetStartTime,
					shiftFromNextExecutionInHours,
					dataTimeDurationAccordingToType,
					dataDurationType,
					isRunningNow)
		{
			TimeAfterRoundHour = timeAfterRoundHour;

			TriggerScheduleType = TriggerScheduleTypeEnum.CronTrigger;
		}

		public PQZTimeSpan TimeAfterRoundHour { get; private set; }

		/// <summary>
		/// Joins the Minutes and Seconds values with a colon and leaves any hours part of
		/// TimeAfterRoundHour out of the text.
		/// </summary>
		public string TimeAfterRoundHourToString()
		{
			return TimeAfterRoundHour.Minutes.ToString() + ":" + TimeAfterRoundHour.Seconds.ToString();
		}
	}
}
