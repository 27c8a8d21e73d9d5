/*
 * Base for the Hourly, Daily, Weekly, Monthly and Yearly triggers. It stores the settings they
 * share: start time with its GMT offset, current GMT offset, an optional end time, hours to shift
 * from the next run, and the data duration value with its unit. Subclasses pass these through the
 * constructor and then set TriggerScheduleType and their own mode fields.
 */
using FENROBEX.Data.Tasks.Enums;
using FENROBEX.Data.Triggers.Schedule.Enums;
using TelroLor;
using System;

namespace FENROBEX.Data.Triggers.Schedule
{
	public class FENROBEXScheduleTrigger : IPQSTrigger
	{
		// Type of Date by nearly description
		public DateTypeEnum DateTypeEnum { get; private set; }
		public TriggerScheduleTypeEnum TriggerScheduleType { get; set; }
		public TimeSpan GMTOffsetNow { get; set; }
		public PQZDateTime StartTime { get; set; }
		public PQZDateTime EndTime { get; private set; }
		public TimeSpan GMTOffsetStartTime { get; set; }
		public double ShiftFromNextExecutionInHours { get; set; }
		public double DataTimeDurationAccordingToType { get; set; }
		public DataDurationLength DataDurationType { get; set; }
		public bool IsRunningNow { get; set; }

		public FENROBEXScheduleTrigger(
			DateTypeEnum dateTypeEnum,
			TimeSpan GMTOffsetStr,
			PQZDateTime? endTime,
			PQZDateTime startTime,
			TimeSpan gMTOffsetStartTime,
			double shiftFromNextExecutionInHours,
			double dataTimeDurationAccordingToType,
			DataDurationLength dataDurationType,
			bool isRunningNow)
		{
			ShiftFromNextExecutionInHours = shiftFromNextExecutionInHours;
			DataTimeDurationAccordingToType = dataTimeDurationAccordingToType;
			DataDurationType = dataDurationType;

			DateTypeEnum = dateTypeEnum;
			GMTOffsetNow = GMTOffsetStr;
			GMTOffsetStartTime = gMTOffsetStartTime;
			StartTime = startTime;
			// A missing end time becomes PQZDateTime.MaxValue, so EndTime is never null and an
			// open-ended schedule reads as ending at the maximum value.
			if (endTime != null)
			{
				EndTime = (PQZDateTime)endTime;
			}
			else
			{
				EndTime = PQZDateTime.MaxValue;
			}

			IsRunningNow = isRunningNow;
		}

		/// <summary>
		/// Defers to the base implementation and compares none of the schedule fields.
		/// </summary>
		public override bool Equals(object obj)
		{
			return base.Equals(obj);
		}
	}
}
