using System;
using System.Collections.Generic;
using FENROBEX.Server.Common.RequestResponse.Common;
using FENROBEX.Server.Common.Jobs;
using FENROBEX.Server.Common.Jobs.SchedulerTriggeredJobs;
using FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard;

namespace FENROBEX.Client.Winform.Utils
{
    /// <summary>
    /// Scheduled job trigger. It holds a job's recurring window in local time and converts it into
    /// UTC time-frame data and trigger firing details. Window times are stored as ticks.
    /// </summary>
    public class JobScheduleTrigger:JobBase
    {
        #region Public member vars

        /// <summary>
        /// Tick count. Only Fixed windows read it as a full date. Other types use
        /// EffectiveStartDateTime/EffectiveEndDateTime as a time of day.
        /// </summary>
        public long StartDateAndTime;

        public long EndDateAndTime;
        public Int32 RepeatCount;
        public TimeSpan RepeatTimeInterval;

        // schedule:

        public ScheduleType SchType;                                        // What type of trigger are we?

        public EndOccurrenceType? EndMethod;                                // How do we stop? After the endDateTime or after N occurrences
        public DayOfWeek[] DaysOfWeek;                                      // which days are we in effect on?

        // New - effective schedule fields

        public long EffectiveStartDateTime;
        public long EffectiveEndDateTime;
        public Int32 EffectiveStartWeekDay;                                 // Effective start weekday ( if applicable ). Monday(1) ... Sunday(7)
        public Int32 EffectiveEndWeekDay;                                   // Effective end weekday ( if applicable ). Monday(1) ... Sunday(7)

        public EffectiveSchedule EffectSchedule;
        public Int32 EffectiveMonthStartingDay;                             // Day of the month to start on, for monthly trigger
        public ucRecurrenceBase.OccurrenceType EffectiveOccurenceType;      // Effective occurence type

        /// <summary>
        /// Kept because day conversion moves the effective weekday or month day by one when the UTC
        /// time crosses midnight.
        /// </summary>
        public Int32 OriginalEffectiveStartWeekDay;                         // Store the original start/end values, as the effective start and end 
        public Int32 OriginalEffectiveEndWeekDay;                           //  values get changed when converting between local and UTC day.
        public Int32 OriginalEffectiveMonthStartingDay;                     //  Used as a store to indicate what the original day was.



        // A WeBeQ job is set to WaitForData, until polledobjects are completed (or failed) . 
        //This indicates to JobProcessingAgent not to put this job into backup, even if end time has passed,
        // nor put the job into a Running state, until the polled objects have been completed  or failed

        public bool WaitForData = false;                                  


        #endregion

        public JobScheduleTrigger() : base()
        {
            TrigType = JobBase.TriggerType.Scheduled;
            WaitForData = false;
        }
        
        /// <summary>
        /// Do anything extra that our class requires
        /// </summary>
        /// <param name="dictionary"></param>
        protected override void OnGetTriggerDetails(Dictionary<string, object> dictionary)
        {
            // For WeBeQ, plugins etc
            SchedulerTrigger ct = GetTriggerFiringDetails ();
            dictionary.Add("TriggerDetail", ct );
        }
        /// <summary>
        /// Set the EffectiveSchedulingDetails
        /// </summary>
        /// <param name="jobParams"></param>
        protected override void OnGetEffectiveSchedulingDetails(JobParametersBase jobParams)
        {

            TimeFrameDefinition d = new TimeFrameDefinition();
            // If the occurrence type matches no case, d is left with its default type and no
            // Details, and is still assigned.
            switch (EffectiveOccurenceType )
            {
                case ucRecurrenceBase.OccurrenceType.Fixed:
                    DateTime start, end;
                    // Fixed windows convert whole dates, so a day change is carried by the
                    // DateTime itself and needs no wrapping.
                    start = Globals.FromLocalTimeToUTC(new DateTime(EffectiveStartDateTime));
                    end = Globals.FromLocalTimeToUTC(new DateTime(EffectiveEndDateTime));
                    d.TimeFrameType = TimeFrameDefinition.TimeFrameTypeEnum.FixedTimeFrame;
                    d.Details = new TimeFrameDefinition.FixedTimeFrameDetails(start, end);
                    break;
                case ucRecurrenceBase.OccurrenceType.Daily:
                    TimeSpan convertedStart, convertedEnd;
                    // Each time is wrapped into 0–24h separately. For example, local 01:00 at
                    // UTC+2 gives -01:00, which wraps to 23:00.
                    ConvertEffectiveScheduleToUTC ( new TimeSpan(EffectiveStartDateTime ), out convertedStart );
                    ConvertEffectiveScheduleToUTC(new TimeSpan(EffectiveEndDateTime ), out convertedEnd );

                    TimeSpan convertedStart2;
                    // The start is compared after wrapping, so a window that now crosses UTC
                    // midnight starts on the previous day. For example, a UTC start of 23:00 and
                    // end of 04:00 give a start of -01:00.
                    ConvertEffectiveTimeToActualTimeInDailyJob (convertedStart, convertedEnd, out convertedStart2 );

                    d.TimeFrameType = TimeFrameDefinition.TimeFrameTypeEnum.DailyTimeFrame;
                    d.Details = new TimeFrameDefinition.DailyTimeFrameDetails ( convertedStart2, convertedEnd );
                    break;
                case ucRecurrenceBase.OccurrenceType.Weekly:
                        int convertedStartDay,convertedEndDay;
                    
                        // Only convertedEndDay from this call is used below. The start day is
                        // recomputed from EffectiveStartWeekDay on the next line.
                        ConvertEffectiveDaysToActualDays(EffectiveStartWeekDay , EffectiveEndWeekDay,
                                                                                                     new TimeSpan(EffectiveStartDateTime), new TimeSpan(EffectiveEndDateTime),
                                                                                                     out convertedStartDay ,
                                                                                                     out convertedEndDay );
                         // Convert start and end from local to UTC - start may be earlier day, and end may be later day.

                        TimeSpan convertedTimeStart, convertedTimeEnd;
                        // The UTC day can become one less or one more than the local day. For
                        // example, 0 or 8, with no wrap into 1–7.
                        ConvertEffectiveScheduleToUTC( new TimeSpan(EffectiveStartDateTime ), EffectiveStartWeekDay, out  convertedTimeStart, out convertedStartDay );
                        ConvertEffectiveScheduleToUTC(new TimeSpan(EffectiveEndDateTime ), convertedEndDay , out convertedTimeEnd, out  convertedEndDay );

                    d.TimeFrameType = TimeFrameDefinition.TimeFrameTypeEnum.WeeklyTimeFrame;
                    d.Details = new TimeFrameDefinition.WeeklyTimeFrameDetails ( convertedStartDay, convertedTimeStart,
                                                                                                     convertedEndDay, convertedTimeEnd );
                    break;
                case ucRecurrenceBase.OccurrenceType.Monthly:

                    // Only the time of day is converted. The month day passes through unchanged,
                    // so a shift across midnight is not reflected in this time frame.
                    TimeSpan localTimeMonthlyStart = new TimeSpan(EffectiveStartDateTime);
                    // Convert to UTC
                    TimeSpan convertedMonthlyStart = Globals.FromLocalTimeToUTC(localTimeMonthlyStart);


                    d.TimeFrameType = TimeFrameDefinition.TimeFrameTypeEnum.MonthlyTimeFrame;
                    d.Details = new TimeFrameDefinition.MonthlyTimeFrameDetails ( EffectiveMonthStartingDay, convertedMonthlyStart );
                    break;
            }
            jobParams.TimeFrameDetails = d;
        }

       
        /// <summary>
        /// Convert Local time to UTC is always for a complete time ( it doesn't rely on a date ). 
        /// However, when we must check for days ( weekly, where day is passed as a parameter ), we must 
        /// ensure we are converting to local for the timezone day, instead of the actual day for that local time
        /// </summary>
        /// <param name="localTime"></param>
        /// <param name="utcTime"></param>
        public void ConvertEffectiveScheduleToUTC ( TimeSpan localTime, out TimeSpan utcTime )
        {
            utcTime = Globals.FromLocalTimeToUTC(localTime);
            // Wraps the result into 0–24h. The day shift is dropped because this overload has no
            // day.
            if (utcTime.TotalSeconds < 0)
            {
                //decrease the day by 1 then add 24 hrs
                utcTime = utcTime.Add ( TimeSpan.FromHours (24));
            }
            else if ((utcTime.TotalHours ) >= 24)
            {
                // increase the day by 1 and decrease 24 hrs
                utcTime = utcTime.Add (TimeSpan.FromHours(-24));
            }
        }
        public void ConvertEffectiveScheduleToUTC ( TimeSpan localTime, 
                                                                                    int localDay,
                                                                                    out TimeSpan utcTime,
                                                                                    out int utcDay )
        {
            // The day stays unchanged unless the converted time falls outside 0–24h.
            utcDay = localDay;
            utcTime = Globals.FromLocalTimeToUTC(localTime);
            // The result is not wrapped past one day. An offset of more than 24h would leave
            // utcTime out of range.
            if (utcTime.TotalSeconds < 0)
            {
                //decrease the day by 1 then add 24 hrs
                utcDay = localDay - 1;
                utcTime = utcTime.Add(TimeSpan.FromHours(24));
            }
            else if ((utcTime.TotalHours) >= 24)
            {
                // increase the day by 1 and decrease 24 hrs
                utcDay = localDay + 1;
                utcTime = utcTime.Add(TimeSpan.FromHours(-24));
            }
        }
        /// <summary>
        /// Same wrapping as the UTC overload, in the opposite direction. Despite the parameter
        /// names, the input is UTC and the output is local.
        /// </summary>
        public void ConvertEffectiveScheduleToLocal(TimeSpan localTime, out TimeSpan utcTime)
        {
            utcTime = Globals.FromUTCToLocalTime(localTime);
            if (utcTime.TotalSeconds < 0)
            {
                //decrease the day by 1 then add 24 hrs
                utcTime = utcTime.Add(TimeSpan.FromHours(24));
            }
            else if ((utcTime.TotalHours) >= 24)
            {
                // increase the day by 1 and decrease 24 hrs
                utcTime =utcTime.Add (TimeSpan.FromHours(-24));
            }
        }
        /// <summary>
        /// Day-aware UTC-to-local conversion. The day moves by at most one and is not wrapped into
        /// a week.
        /// </summary>
        public void ConvertEffectiveScheduleToLocal(TimeSpan localTime,
                                                                                    int localDay,
                                                                                    out TimeSpan utcTime,
                                                                                    out int utcDay)
        {
            utcDay = localDay;
            utcTime = Globals.FromUTCToLocalTime(localTime);
            if (utcTime.TotalSeconds < 0)
            {
                //decrease the day by 1 then add 24 hrs
                utcDay = localDay - 1;
                utcTime = utcTime + TimeSpan.FromHours(24);
            }
            else if ((utcTime.TotalHours) >= 24)
            {
                // increase the day by 1 and decrease 24 hrs
                utcDay = localDay + 1;
                utcTime = utcTime - TimeSpan.FromHours(24);
            }
        }


        /// <summary>
        /// If the start time is not less than the end time, then the end time is actually in the next day.
        /// The UI may display this as per the user, but when saving, adjust,
        /// so the end time is actually in the next day.
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="actualEndTime"></param>
        public void ConvertEffectiveTimeToActualTime(TimeSpan startTime, TimeSpan endTime, out TimeSpan actualEndTime)
        {
            actualEndTime = endTime;
            // Equal times mean a full 24-hour window. For example, start 22:00 and end 06:00 give
            // an actual end of 30:00.
            if (startTime >= endTime)
            {
                actualEndTime = actualEndTime + TimeSpan.FromHours(24);
            }
        }
        /// <summary>
        /// In a daily job, if the start time is after the end time,
        /// then we actually start on the previous day
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="actualStartTime"></param>
        public void ConvertEffectiveTimeToActualTimeInDailyJob(TimeSpan startTime, TimeSpan endTime, out TimeSpan actualStartTime)
        {
            actualStartTime = new TimeSpan();
            actualStartTime = actualStartTime + startTime;
            // Equal times also move the start back, giving a full day ending at endTime.
            if (startTime >= endTime)
            {
                actualStartTime = actualStartTime - TimeSpan.FromDays(1);
            }
        }

        /// <summary>
        /// If the end day is before the start day, or is the same day with an end time not after the start time,
        /// the end is actually in the following week, so 7 days are added to the end day.
        /// </summary>
        /// <param name="startDay"></param>
        /// <param name="endDay"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="actualStartDay"></param>
        /// <param name="actualEndDay"></param>
        public void ConvertEffectiveDaysToActualDays(Int32 startDay, Int32  endDay,
                                                                        TimeSpan startTime, TimeSpan endTime,
                                                                        out Int32 actualStartDay, out Int32 actualEndDay)
        {
            actualStartDay = startDay;
            actualEndDay = endDay;
            // For example, Friday(5) to Tuesday(2) gives an end day of 9.
            if (startDay > endDay)
            {
                actualEndDay = endDay + 7;
            }
            else if (startDay == endDay)
            {
                // The same day with a non-increasing time means the window runs one full week.
                if (startTime >= endTime)
                {
                    actualEndDay = endDay + 7;
                }
            }
        }
        /// <summary>
        /// The actual end day may lie in the following week.
        /// So in case we get in the range 0 - 14, normalise it to 0 - 7
        /// </summary>
        /// <param name="actualStartDay"></param>
        /// <param name="actualEndDay"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="startDay"></param>
        /// <param name="endDay"></param>
        public void ConvertActualDaysToEffectiveDays ( Int32 actualStartDay, Int32 actualEndDay,  TimeSpan startTime, TimeSpan endTime, out Int32 startDay, out Int32 endDay)
        {
            startDay = actualStartDay;
            endDay = actualEndDay;

            // Only an end beyond the start is folded back. For example, 3→9 gives an end of 2, and
            // an equal start and end is left as is.
            if (actualStartDay < actualEndDay)
            {
                if (actualEndDay >= 7)
                {
                    endDay = actualEndDay - 7;
                }
            }
        }


        public SchedulerTrigger GetTriggerFiringDetails()
        {
            SchedulerTrigger trigger = new SchedulerTrigger();

            switch (EffectiveOccurenceType)
            {
                case ucRecurrenceBase.OccurrenceType.Fixed:
                    // Fixed jobs fire every 5 minutes with no start, end or repeat limit set here.
                    trigger.FiringDetails = new SimpleFiringDetails() { StartTimeUtc = null, EndTimeUtc = null, RepeatInterval = TimeSpan.FromMinutes(5), RepeatCount = 0 };
                    break;
                case ucRecurrenceBase.OccurrenceType.Daily:
                    {
                        Nullable<DateTime> runToday = null;
                        // startTimeLocal holds the window end and localTime holds the start. The
                        // daily trigger therefore fires at the end of the window.
                        TimeSpan startTimeLocal = TimeSpan.FromTicks(EffectiveEndDateTime);
                        TimeSpan localTime = TimeSpan.FromTicks(EffectiveStartDateTime);
                        TimeSpan localTimeTemp = Globals.FromLocalTimeToUTC(startTimeLocal);
                        TimeSpan startTimeLocal1;
                        // An end not after the start is pushed into the next day, so the UTC
                        // conversion can exceed 24h.
                        ConvertEffectiveTimeToActualTime(localTime, startTimeLocal, out startTimeLocal1);
                        TimeSpan convertedDailyStart = Globals.FromLocalTimeToUTC(startTimeLocal1);
                        // Wraps into 0–24h. Only the forward wrap affects the first run.
                        if (convertedDailyStart.TotalHours < 0)
                        {
                            convertedDailyStart = convertedDailyStart + TimeSpan.FromHours(24);
                        }
                        else if (convertedDailyStart.TotalHours >= 24)
                        {
                            convertedDailyStart = convertedDailyStart - TimeSpan.FromHours(24);
                            DateTime utcNow = DateTime.UtcNow;
                            // When the end rolls into the next UTC day and that time has not yet
                            // passed today, the first firing is held back 24h from now.
                            if (utcNow.TimeOfDay < new TimeSpan(localTimeTemp.Hours, localTimeTemp.Minutes, 0))
                            {
                                runToday = utcNow.Add(TimeSpan.FromHours(24));
                            }
                        }
                        trigger.FiringDetails = new DailyFiringDetails() { Hour = convertedDailyStart.Hours, Minute = convertedDailyStart.Minutes, StartTimeUtc = runToday };
                    }
                    break;
                case ucRecurrenceBase.OccurrenceType.Weekly:
                    {
                        DateTime utcNow;
                        Int32 _effectiveMonthStart;
                        int convertedStartDay, convertedEndDay;
                        _effectiveMonthStart = EffectiveStartWeekDay;
                        Int32 _effectiveMonthEnd;
                        _effectiveMonthEnd = EffectiveEndWeekDay;
                        TimeSpan localTimeStart = TimeSpan.FromTicks(EffectiveStartDateTime);
                        TimeSpan localTimeEnd = TimeSpan.FromTicks(EffectiveEndDateTime);
                        Nullable<DateTime> runToday = null;
                        // Day numbers here are compared with DayOfWeek values, where Sunday is 0
                        // and Saturday is 6.
                        this.ConvertEffectiveDaysToActualDays(_effectiveMonthStart, _effectiveMonthEnd, localTimeStart, localTimeEnd, out convertedStartDay, out convertedEndDay);
                        TimeSpan convertedTimeEnd;
                        // The weekly trigger fires at the window end, converted to the UTC day and
                        // time.
                        ConvertEffectiveScheduleToUTC(localTimeEnd, convertedEndDay, out convertedTimeEnd, out convertedEndDay);
                        // A day of -1 wraps back to 6.
                        if (convertedEndDay == -1)
                        {
                            convertedEndDay = 6;
                        }
                        else if (convertedEndDay >= 7)
                        {
                            utcNow = DateTime.UtcNow;
                            // When the end lies in the following week, the first firing is pinned
                            // to the end time on that day if the day is still ahead this week.
                            if ((((int)utcNow.DayOfWeek) < convertedEndDay) || ((((int)utcNow.DayOfWeek) == convertedEndDay) && (utcNow.TimeOfDay < new TimeSpan(convertedTimeEnd.Hours, convertedTimeEnd.Minutes, 0))))
                            {
                                DateTime time = DateTime.UtcNow.AddDays((double)(convertedEndDay - ((int)utcNow.DayOfWeek)));
                                runToday = new DateTime?(new DateTime(time.Year, time.Month, time.Day, convertedTimeEnd.Hours, convertedTimeEnd.Minutes, 0));
                            }
                            // Reduces the day to 0–6 so the cast to DayOfWeek is valid.
                            convertedEndDay %= 7;
                        }
                        trigger.FiringDetails = new WeeklyFiringDetails() { DaysOfWeek = new DayOfWeek[] { (DayOfWeek)convertedEndDay }, Hour = convertedTimeEnd.Hours, Minute = convertedTimeEnd.Minutes, StartTimeUtc = runToday };
                    }
                    break;
                case ucRecurrenceBase.OccurrenceType.Monthly:
                    {
                        Int32 _effectiveMonthStart = EffectiveMonthStartingDay;
                        TimeSpan localTimeMonthlyStart = TimeSpan.FromTicks(EffectiveStartDateTime);
                        TimeSpan convertedMonthlyStart = Globals.FromLocalTimeToUTC(localTimeMonthlyStart);
                        // A UTC shift across midnight moves the month day by one in the same
                        // direction as the time.
                        if (convertedMonthlyStart.TotalSeconds < 0)
                        {
                            _effectiveMonthStart--;
                            convertedMonthlyStart = convertedMonthlyStart.Add(TimeSpan.FromDays((double)1));
                        }
                        else if (convertedMonthlyStart.TotalHours >= 24)
                        {
                            _effectiveMonthStart++;
                            convertedMonthlyStart = convertedMonthlyStart.Add(TimeSpan.FromDays((double)-1));
                        }
                        // Day 0, produced by moving back from day 1, is passed on as -1.
                        if (_effectiveMonthStart == 0)
                        {
                            _effectiveMonthStart = -1;
                        }
                        // Day 29, produced by moving forward from day 28, is mapped to 1.
                        if (_effectiveMonthStart == 0x1d)
                        {
                            _effectiveMonthStart = 1;
                        }
                        int[] daysOfMonth = new int[] { _effectiveMonthStart };

                        trigger.FiringDetails = new MonthlyFiringDetails() { DaysOfMonth = daysOfMonth, Hour = convertedMonthlyStart.Hours, Minute = convertedMonthlyStart.Minutes };
                    }
                    break;
            }
            return trigger;
        }

        #region  Various enums
        /// <summary>
        /// Which type of trigger is this?
        /// </summary>
        public enum ScheduleType
        {
            Simple,                                   // Repeat every N
            Daily,                                    // Occurs daily X, every day or every x days
            Weekly,                                  // which days
            Monthly,                               // Which day of the month
        } ;

        /// <summary>
        /// How does this trigger stop?
        /// </summary>
        public enum  EndOccurrenceType
         {
            OccurrenceNum,               // Stop after N occurrences
            Date,                                    // Stop after reaching this date,
            Indefinitely,                           // Never stop
         }
        /// <summary>
        /// Used for the effective schedule.
        /// </summary>
        public enum EffectiveSchedule
        {
            Today,
            Yesterday,
            ThisWeek,
            NextWeek,
        }
        #endregion
    }
}
