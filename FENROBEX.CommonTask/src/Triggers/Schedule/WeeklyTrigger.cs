/*
 * Weekly calendar-interval trigger that fires on the listed weekdays at a time of day, repeating
 * every N weeks, with the shared settings passed to the base as DateTypeEnum.Weekly.
 */
using FENROBEX.Data.Tasks.Enums;
using FENROBEX.Data.Triggers.Schedule;
using FENROBEX.Data.Triggers.Schedule.Enums;
using TelroLor;
using System;
using System.Collections.Generic;

namespace FENROBEX.Data.Triggers.Schedule
{
    public class WeeklyTrigger : FENROBEXScheduleTrigger
    {
        public WeeklyTrigger(
            short weeklyReoccurrence,
            List<DayOfWeek> weekDayList,
            PQZTimeSpan timeSpanSinceMidnight,
            TimeSpan GMTOffsetStr,
            double shiftFromNextExecutionInHours,
            double dataTimeDurationAccordingToType,
            DataDurationLength dataDurationType,
            PQZDateTime startTime,
            TimeSpan gMTOffsetStartTime,
            bool isRunningNow,
            PQZDateTime? endTime = null
            ) : base(DateTypeEnum.Weekly,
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
            // The list is kept by reference and not copied, so later edits by the caller change
            // the schedule; an empty or null list is stored as given.
            WeekDayList = weekDayList;
            WeeklyReoccurrence = weeklyReoccurrence;

            TriggerScheduleType = TriggerScheduleTypeEnum.CalendarIntervalTrigger;
        }

        public List<DayOfWeek> WeekDayList { get; private set; }

        /// <summary>
        /// Stored without a range check; unlike the monthly, daily and yearly triggers, this class
        /// has no ScheduleMode property.
        /// </summary>
        public short WeeklyReoccurrence { get; private set; }

        public PQZTimeSpan TimeSpanSinceMidnight { get; private set; }
    }
}
