/*
 * Converts a client-side schedule trigger into a Quartz trigger that fires in the server's local
 * time zone. The public method switches on the trigger's date type. For each type it turns the
 * client's wall-clock time into UTC using the client's GMT offset, then into server local time. It
 * then builds either a cron trigger or a calendar-interval trigger, usually starting at the later
 * of that converted time and the requested start. The private helpers convert client date-times,
 * wrap negative times of day, detect whether conversion moved the time to another day, and compute
 * the correction returned through the out parameters. All branches except the hourly one read
 * DateTime.UtcNow, and every conversion uses TimeZoneInfo.Local, so results depend on when and
 * where the method runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using FENROBEX.Data.Triggers.Schedule;
using FENROBEX.Data.Triggers.Schedule.Enums;

using Quartz;
using Quartz.Impl;
using Quartz.Impl.Triggers;
using Quartz.Spi;
using TelroLor;

namespace FENROBEX.Server.Common.Tasks.Utility
{
	public static class QuartzTriggerUtility
	{
		/// <summary>
		/// Metoda za pretvaranje internog objekta za scheduliranje u Quartz-ov trigger
		/// </summary>
		/// <param name="scheduleTrigger">FENROBEX.Data.Triggers.Schedule.FENROBEXScheduleTrigger</param>
		/// <param name="id">ID triggera u bazi</param>
		/// <param name="isSelectedTimeValid">Da li je odabrano vrijeme validno bez pomjeranja</param>
		/// <param name="timeTicksToChangeToGetValid">Vremenska razlika koliko se posao pokreće ranije u ticksima</param>
		/// <param name="isDayLightSavingSensitive">Da li je izračunat trigger osjetljiv na prelazak iz/u daylight saving</param>
		/// <returns></returns>
		public static IOperableTrigger SchedulerTriggerToQuartzTriggerBuilder(FENROBEXScheduleTrigger scheduleTrigger, string id, out bool isSelectedTimeValid, out long timeTicksToChangeToGetValid, out bool isDayLightSavingSensitive)
		{
			// Defaults are a null trigger, a time treated as valid, no tick correction and no DST
			// sensitivity; only some branches change the out values, and an unmatched date type or
			// schedule mode returns these defaults.
			IOperableTrigger trigger = null;
			isDayLightSavingSensitive = false;
			isSelectedTimeValid = true;
			timeTicksToChangeToGetValid = 0;

			switch (scheduleTrigger.DateTypeEnum)
			{
				case DateTypeEnum.Hourly:
					{
                        // The as-cast yields null when the object is not an HourlyTrigger, so the
                        // next line would throw NullReferenceException; the same holds for the
                        // casts in the other cases.
                        HourlyTrigger tHours = scheduleTrigger as HourlyTrigger;
						PQZTimeSpan timeAfterRoundHour = tHours.TimeAfterRoundHour;

						// Quartz cron fields are seconds, minutes, hours, day-of-month, month and
						// day-of-week, e.g. 15 minutes 30 seconds after the hour gives "30 15 * *
						// * ?", firing every hour; the minutes and seconds are used as given,
						// without any GMT offset.
						string cronExpression =
							timeAfterRoundHour.Seconds.ToString() + " " + timeAfterRoundHour.Minutes.ToString() + " " + "* * * ?";
                        // The start uses the offset the client had at the start time, while the
                        // end below uses the client's current offset.
                        DateTimeOffset startTime = CalcLocalDateTimeOffset(tHours.StartTime.DateTime, tHours.GMTOffsetStartTime);
							
                        // An EndTime equal to PQZDateTime.MaxValue builds the trigger with a null
                        // end, so it repeats without limit; the same test recurs in every branch.
                        if (tHours.EndTime == PQZDateTime.MaxValue)
						{
							trigger = new CronTriggerImpl(id, null, id, null, startTimeUtc: startTime, endTimeUtc: null, cronExpression: cronExpression);
						}
						else
						{
                            DateTimeOffset endTime = CalcLocalDateTimeOffset(tHours.EndTime.DateTime, tHours.GMTOffsetNow);
                            trigger = new CronTriggerImpl(id, null, id, null, startTimeUtc: startTime, endTimeUtc: endTime, cronExpression: cronExpression);
						}
					}
					break;

				case DateTypeEnum.Daily:
					{
                        DailyTrigger tDaily = scheduleTrigger as DailyTrigger;
						// Subtracting the client's current GMT offset gives the UTC time of day,
						// e.g. 08:00 at +02:00 gives 06:00, while 01:00 at +02:00 gives -01:00,
						// which the next line wraps to 23:00.
						TimeSpan timeSinceMidnightByClient = tDaily.TimeSpanSinceMidnight.TimeSpanDateTimeFormat - tDaily.GMTOffsetNow;

                        timeSinceMidnightByClient = GetPositiveTimeSpan(timeSinceMidnightByClient);

                        // Today's UTC date plus the UTC time of day, converted to server local
                        // time, is the first candidate firing, e.g. 23:00 UTC on a +01:00 server
                        // becomes 00:00 of the next local day.
                        DateTime triggerTime = DateTime.UtcNow.Date + timeSinceMidnightByClient;
						DateTime localRelatedTime = triggerTime.ToLocalTime();
						DateTimeOffset localRelated = new DateTimeOffset(localRelatedTime);

						DateTimeOffset startTime = CalcLocalDateTimeOffset(tDaily.StartTime.DateTime, tDaily.GMTOffsetStartTime);

						if (tDaily.ScheduleMode == ScheduleModeEnum.DayReoccurrence)
						{
							// If today's candidate is not earlier than the requested start, it
							// becomes the start; otherwise the same time of day is placed on the
							// start date.
							if (localRelated >= startTime)
							{
								startTime = localRelated;
							}
							else
							{
								DateTimeOffset requestedStartTime = startTime;

								DateTime temp = new DateTime(startTime.Year, startTime.Month, startTime.Day, localRelated.Hour, localRelated.Minute, localRelated.Second);

								// The local UTC offset on the start date may differ from today's
								// because of daylight saving; adding the difference keeps the same
								// UTC time of day, e.g. +02:00 on the start date against +01:00
								// today moves temp one hour later.
								TimeSpan newTimeDifference = TimeZoneInfo.Local.GetUtcOffset(temp) - localRelated.Offset;

								temp += newTimeDifference;

								startTime = temp;

								// Placing the time on the start date can land before the requested
								// start when its time of day is earlier, so the first firing moves
								// to the next day.
								if (startTime < requestedStartTime)
								{
									startTime = startTime.AddDays(1);
								}
							}

							if (tDaily.EndTime == PQZDateTime.MaxValue)
							{
								// A calendar-interval trigger repeats every DayReoccurrence
								// calendar days, which is why the result is flagged as sensitive
								// to daylight-saving transitions.
								trigger = new CalendarIntervalTriggerImpl(id, null, startTimeUtc: startTime, endTimeUtc: null, triggerIntervalUnit: IntervalUnit.Day, repeatInterval: tDaily.DayReoccurrence);
								isDayLightSavingSensitive = true;
							}
							else
							{
								DateTimeOffset endTime = CalcLocalDateTimeOffset(tDaily.EndTime.DateTime, tDaily.GMTOffsetNow);
								trigger = new CalendarIntervalTriggerImpl(id, null, startTimeUtc: startTime, endTimeUtc: endTime, triggerIntervalUnit: IntervalUnit.Day, repeatInterval: tDaily.DayReoccurrence);
								isDayLightSavingSensitive = true;
							}
						}
						else if (tDaily.ScheduleMode == ScheduleModeEnum.WeekDays)
						{
							string cronExpression = "";

							// cShift is -1, 0 or 1 depending on whether the client's time falls on
							// the previous, same or next server-local day, and the weekday range
							// below moves by the same amount.
							int cShift = CheckDayShift(tDaily.TimeSpanSinceMidnight.TimeSpanDateTimeFormat, tDaily.GMTOffsetNow, TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow));

							string timeStringOfExpression = TimeStringOfCronExpression(localRelated.DateTime);

							// With IsWeekStartOnSunday the base range is SUN-THU, otherwise
							// MON-FRI; cShift 1 moves both ends a day later and -1 a day earlier,
							// e.g. MON-FRI becomes TUE-SAT or SUN-THU. Since CheckDayShift returns
							// only these three values, cronExpression is always set.
							if (tDaily.IsWeekStartOnSunday)
							{									
								if (cShift == 0)
								{
									cronExpression = timeStringOfExpression + " ? * SUN-THU";
								}
								else if (cShift == 1)
								{
									cronExpression = timeStringOfExpression + " ? * MON-FRI";
								}
								else if (cShift == -1)
								{
									cronExpression = timeStringOfExpression + " ? * SAT-WED";
								}
							}
							else
							{
								if (cShift == 0)
								{
									cronExpression = timeStringOfExpression + " ? * MON-FRI";
								}
								else if (cShift == 1)
								{
									cronExpression = timeStringOfExpression + " ? * TUE-SAT";
								}
								else if (cShift == -1)
								{
									cronExpression = timeStringOfExpression + " ? * SUN-THU";
								}
							}

							// The trigger starts at the later of today's converted time and the
							// requested start, and Quartz fires on the first matching cron time
							// from there.
							if (localRelated >= startTime)
							{
								startTime = localRelated;
							}
							else
							{
								startTime = startTime;
							}

							if (tDaily.EndTime == PQZDateTime.MaxValue)
							{
								trigger = new CronTriggerImpl(id, null, id, null, startTimeUtc: startTime, endTimeUtc: null, cronExpression: cronExpression);
							}
							else
							{
								DateTimeOffset endTime = CalcLocalDateTimeOffset(tDaily.EndTime.DateTime, tDaily.GMTOffsetNow);
								trigger = new CronTriggerImpl(id, null, id, null, startTimeUtc: startTime, endTimeUtc: endTime, cronExpression: cronExpression);
							}
						}
					}
					break;

				case DateTypeEnum.Weekly:
					{
                        WeeklyTrigger tWeekly = scheduleTrigger as WeeklyTrigger;
						// Only a recurrence of every week is supported; any other value throws.
						if (tWeekly.WeeklyReoccurrence != 1)
						{
							throw new Exception("Not implementd yet");
						}

						int cShift = CheckDayShift(tWeekly.TimeSpanSinceMidnight.TimeSpanDateTimeFormat, tWeekly.GMTOffsetNow, TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow));

						TimeSpan timeSinceMidnightByClient = tWeekly.TimeSpanSinceMidnight.TimeSpanDateTimeFormat - tWeekly.GMTOffsetNow;
						timeSinceMidnightByClient = GetPositiveTimeSpan(timeSinceMidnightByClient);

						DateTime triggerTime = DateTime.UtcNow.Date + timeSinceMidnightByClient;
						DateTime localRelatedTime = triggerTime.ToLocalTime();
						DateTimeOffset localRelated = new DateTimeOffset(localRelatedTime);

						string cronExpression = TimeStringOfCronExpression(localRelated.DateTime);

						List<DayOfWeek> dayesListOfTrigger = tWeekly.WeekDayList;
						int numberOfDays = dayesListOfTrigger.Count;
						StringBuilder stringOfDates = new StringBuilder();

						for (int counter = 0; counter < numberOfDays; counter++)
						{
							// DayOfWeek counts Sunday as 0 while Quartz counts it as 1, hence the
							// +1; cShift then moves the day, wrapping 0 to 7 and 8 to 1. E.g.
							// Saturday (6) with cShift 1 gives 8, which wraps to 1 (Sunday), and
							// Sunday (0) with cShift -1 gives 0, which wraps to 7 (Saturday).
							int ShiftByZoneInDayNumberAndQuartzFormatResolve = (int)dayesListOfTrigger[counter] + 1 + cShift;
							if (ShiftByZoneInDayNumberAndQuartzFormatResolve == 0)
							{
								ShiftByZoneInDayNumberAndQuartzFormatResolve = 7;
							}
							if (ShiftByZoneInDayNumberAndQuartzFormatResolve > 7)
							{
								ShiftByZoneInDayNumberAndQuartzFormatResolve = 1;
							}

							stringOfDates.Append(ShiftByZoneInDayNumberAndQuartzFormatResolve.ToString() + ",");
						}
						// Drops the trailing comma, e.g. "2,4," becomes "2,4"; an empty
						// WeekDayList makes the index -1 here and Remove throws
						// ArgumentOutOfRangeException.
						string condition = stringOfDates.Remove(stringOfDates.Length - 1, 1).ToString();

						cronExpression += " ? * " + condition;							

						DateTimeOffset startTime = CalcLocalDateTimeOffset((tWeekly).StartTime.DateTime, (tWeekly).GMTOffsetStartTime);
						// Start is the later of today's converted firing time and the requested
						// start.
						if (localRelated >= startTime)
						{
							startTime = localRelated;
						}
						else
						{
							startTime = startTime;
						}

						if (tWeekly.EndTime == PQZDateTime.MaxValue)
						{
							trigger = new CronTriggerImpl(id, null, id, null, startTimeUtc: startTime, endTimeUtc: null, cronExpression: cronExpression);
						}
						else
						{
							DateTimeOffset endTime = CalcLocalDateTimeOffset(tWeekly.EndTime.DateTime, tWeekly.GMTOffsetNow);
							trigger = new CronTriggerImpl(id, null, id, null, startTimeUtc: startTime, endTimeUtc: endTime, cronExpression: cronExpression);
						}
					}
					break;

				case DateTypeEnum.Monthly:
					{
                        MonthlyTrigger tMonthly = scheduleTrigger as MonthlyTrigger;

						TimeSpan timeSinceMidnightByClient = tMonthly.TimeSpanSinceMidnight.TimeSpanDateTimeFormat - tMonthly.GMTOffsetNow;
						timeSinceMidnightByClient = GetPositiveTimeSpan(timeSinceMidnightByClient);

						int cShift = CheckDayShift(tMonthly.TimeSpanSinceMidnight.TimeSpanDateTimeFormat, tMonthly.GMTOffsetNow, TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow));

						// localStartTime keeps the requested start and serves as the lower bound
						// and month source in the branches below.
						DateTimeOffset localStartTime = CalcLocalDateTimeOffset((tMonthly).StartTime.DateTime, (tMonthly).GMTOffsetStartTime);

						if (tMonthly.ScheduleMode == ScheduleModeEnum.Monthly)
						{
							int dayInMonth = tMonthly.DayInMonth;

							TimeSpan checkResult;
							// The day of the month follows the time's day shift. For day 1, a
							// backward shift can't reach the previous month's last day, so the
							// time is marked invalid and a positive correction is returned
							// instead. A forward shift makes it day 2.
							if (dayInMonth == 1)
							{
								checkResult = CheckNeededTimeShift(tMonthly.TimeSpanSinceMidnight.TimeSpanDateTimeFormat, tMonthly.GMTOffsetNow, TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow));
								if (checkResult < TimeSpan.Zero)
								{
									isSelectedTimeValid = false;
									// Negated so the rounding helper gets a positive span, then
									// stored as a positive tick count.
									checkResult = GetTimeWithRoundSec(checkResult.Negate());
									timeTicksToChangeToGetValid = checkResult.Ticks;
								}
								else if (checkResult > TimeSpan.Zero)
								{
									dayInMonth = dayInMonth + 1;
								}
							}
							else if (dayInMonth >= 28)
							{
								// Days past 28 count toward checkResult, so day 28 with a backward
								// shift becomes day 27, while a forward shift marks the time
								// invalid with a negative correction; e.g. day 30 with no shift
								// gives two days, also marking it invalid with minus two days in
								// ticks.
								checkResult = TimeSpan.FromDays(dayInMonth - 28) + CheckNeededTimeShift(tMonthly.TimeSpanSinceMidnight.TimeSpanDateTimeFormat, tMonthly.GMTOffsetNow, TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow));
								if (checkResult > TimeSpan.Zero)
								{
									isSelectedTimeValid = false;
									checkResult = GetTimeWithRoundSec(checkResult);
									timeTicksToChangeToGetValid = -checkResult.Ticks;
								}
								else if (checkResult < TimeSpan.Zero)
								{
									dayInMonth = dayInMonth - 1;
								}
							}
							else if (cShift == 1)
							{
								// Days 2 to 27 simply move one day with the time's day shift.
								dayInMonth = dayInMonth + 1;
							}
							else if (cShift == -1)
							{
								dayInMonth = dayInMonth - 1;
							}

							DateTime localRelatedTime;
							// A valid time uses today's converted server-local time; an invalid
							// one keeps the client's own time of day unconverted, with the
							// difference carried by timeTicksToChangeToGetValid.
							if (isSelectedTimeValid)
							{
								DateTime triggerTime = DateTime.UtcNow.Date + timeSinceMidnightByClient;
								localRelatedTime = triggerTime.ToLocalTime();
							}
							else
							{
								localRelatedTime = DateTime.UtcNow.Date + tMonthly.TimeSpanSinceMidnight.TimeSpanDateTimeFormat;
							}
							// Moves the firing onto dayInMonth of the current month; the DateTime
							// constructor throws ArgumentOutOfRangeException when that day doesn't
							// exist, e.g. 31 in a 30-day month.
							DateTime localRelatedTimeRefactorDay = new DateTime(localRelatedTime.Year, localRelatedTime.Month, dayInMonth, localRelatedTime.Hour, localRelatedTime.Minute, localRelatedTime.Second);
							// Corrects for a daylight-saving change between today and the target
							// day so the firing keeps the same UTC time.
							TimeSpan timeDifference = TimeZoneInfo.Local.GetUtcOffset(localRelatedTimeRefactorDay) - TimeZoneInfo.Local.GetUtcOffset(localRelatedTime);
							localRelatedTimeRefactorDay = localRelatedTimeRefactorDay + timeDifference;
							DateTimeOffset localRelated = new DateTimeOffset(localRelatedTimeRefactorDay);

							DateTimeOffset startTime = CalcLocalDateTimeOffset((tMonthly).StartTime.DateTime, (tMonthly).GMTOffsetStartTime);

							if (localRelated >= startTime)
							{
								startTime = localRelated;
							}
							else
							{
								// When this month's firing precedes the requested start, the same
								// day and time are placed in the start's month, DST-adjusted, and
								// moved a month later if still before the start.
								DateTime temp = new DateTime(localStartTime.Year, localStartTime.Month, localRelatedTimeRefactorDay.Day, localRelatedTimeRefactorDay.Hour, localRelatedTimeRefactorDay.Minute, localRelatedTimeRefactorDay.Second);

								TimeSpan newTimeDifference = TimeZoneInfo.Local.GetUtcOffset(temp) - TimeZoneInfo.Local.GetUtcOffset(localRelatedTime);

								temp = temp + newTimeDifference;

								startTime = temp;

								if (startTime < localStartTime)
								{
									startTime = startTime.AddMonths(1);
								}
							}

							if (tMonthly.EndTime == PQZDateTime.MaxValue)
							{
								// Repeats every MonthlyReoccurrence calendar months from the
								// start, so it is flagged DST-sensitive.
								trigger = new CalendarIntervalTriggerImpl(id, null, startTimeUtc: startTime, endTimeUtc: null, triggerIntervalUnit: IntervalUnit.Month, repeatInterval: tMonthly.MonthlyReoccurrence);
								isDayLightSavingSensitive = true;
							}
							else
							{
								DateTimeOffset endTime = CalcLocalDateTimeOffset(tMonthly.EndTime.DateTime, tMonthly.GMTOffsetNow);
								trigger = new CalendarIntervalTriggerImpl(id, null, startTimeUtc: startTime, endTimeUtc: endTime, triggerIntervalUnit: IntervalUnit.Month, repeatInterval: tMonthly.MonthlyReoccurrence);
								isDayLightSavingSensitive = true;
							}

						}
						else if (tMonthly.ScheduleMode == ScheduleModeEnum.DayInMonth)
						{
							DateTime triggerTime = DateTime.UtcNow.Date + timeSinceMidnightByClient;
							DateTime localRelatedTime = triggerTime.ToLocalTime();
							DateTimeOffset localRelated = new DateTimeOffset(localRelatedTime);

							// Seconds, minutes and hours of the server-local firing time form the
							// first three cron fields.
							string cronExpression = localRelatedTime.Second.ToString() + " " + localRelatedTime.Minute.ToString() + " " + localRelatedTime.Hour.ToString();

							DateTimeOffset startTime;
							// Start is the later of the converted firing time and the requested
							// start.
							if (localRelated >= localStartTime)
							{
								startTime = localRelated;
							}
							else
							{
								startTime = localStartTime;
							}

							if (tMonthly.IsLastDayInMonth)
							{
								// The last-day firing moves with the time: L is the last day, 1
								// the next month's first day, and L-1 the day before the last.
								if (cShift == 0)
								{
									cronExpression = cronExpression + " L * ?";
								}
								else if (cShift == 1)
								{
									cronExpression = cronExpression + " 1 * ?";
								}
								else if (cShift == -1)
								{
									cronExpression = cronExpression + " L-1 * ?";
								}

								if (tMonthly.EndTime == PQZDateTime.MaxValue)
								{
									trigger = new CronTriggerImpl(id, null, id, null, startTimeUtc: startTime, endTimeUtc: null, cronExpression: cronExpression);
								}
								else
								{
									DateTimeOffset endTime = CalcLocalDateTimeOffset(tMonthly.EndTime.DateTime, tMonthly.GMTOffsetNow);
									trigger = new CronTriggerImpl(id, null, id, null, startTimeUtc: startTime, endTimeUtc: endTime, cronExpression: cronExpression);
								}
							}
							else
							{
								// The weekday value plus one is used as Quartz's weekday number (1
								// is Sunday), and d#n selects the n-th such weekday in the month,
								// e.g. 2#3 is the third Monday.
								int weekDay = (int)tMonthly.WeekDay + 1;
								if (cShift == 0)
								{
									cronExpression = cronExpression + " ? * " + weekDay.ToString() + "#" + tMonthly.IndexOfWeekDayInMonth.ToString();
								}
								else
								{
									// An n-th weekday can't be moved by a day, so the client's
									// unconverted time of day is used, the time is marked invalid,
									// and the correction is returned in ticks.
									int tempSec = (tMonthly.TimeSpanSinceMidnight.TimeSpanDateTimeFormat).Seconds;
									int tempMin = (tMonthly.TimeSpanSinceMidnight.TimeSpanDateTimeFormat).Minutes;
									int tempHour = (tMonthly.TimeSpanSinceMidnight.TimeSpanDateTimeFormat).Hours;

									cronExpression = tempSec.ToString() + " " + tempMin.ToString() + " " + tempHour.ToString() + " ? * " + weekDay.ToString() + "#" + tMonthly.IndexOfWeekDayInMonth.ToString();
									// For the same offset, checkResult is positive exactly when
									// cShift is 1 and negative when it is -1, because both helpers
									// test the same recalculated time; the returned ticks take the
									// opposite sign of checkResult.
									TimeSpan checkResult = CheckNeededTimeShift(tMonthly.TimeSpanSinceMidnight.TimeSpanDateTimeFormat, tMonthly.GMTOffsetNow, TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow));

									isSelectedTimeValid = false;

									if (checkResult > TimeSpan.Zero)
									{
										checkResult = GetTimeWithRoundSec(checkResult);
										timeTicksToChangeToGetValid = -checkResult.Ticks;
									}
									else if (checkResult < TimeSpan.Zero)
									{
										checkResult = GetTimeWithRoundSec(checkResult.Negate());
										timeTicksToChangeToGetValid = checkResult.Ticks;
									}
								}
									

								if (tMonthly.EndTime == PQZDateTime.MaxValue)
								{
									trigger = new CronTriggerImpl(id, null, id, null, startTimeUtc: startTime, endTimeUtc: null, cronExpression: cronExpression);
								}
								else
								{
									DateTimeOffset endTime = CalcLocalDateTimeOffset((tMonthly).EndTime.DateTime, (tMonthly).GMTOffsetNow);
									trigger = new CronTriggerImpl(id, null, id, null, startTimeUtc: startTime, endTimeUtc: endTime, cronExpression: cronExpression);
								}
							}						
						}						
					}
					break;

				case DateTypeEnum.Yearly:
					{
                        YearlyTrigger tYearly = scheduleTrigger as YearlyTrigger;

						TimeSpan timeSinceMidnightByClient = tYearly.TimeSpanSinceMidnight.TimeSpanDateTimeFormat - tYearly.GMTOffsetNow;

						timeSinceMidnightByClient = GetPositiveTimeSpan(timeSinceMidnightByClient);

						int cShift = CheckDayShift(tYearly.TimeSpanSinceMidnight.TimeSpanDateTimeFormat, tYearly.GMTOffsetNow, TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow));

						DateTime triggerTime = DateTime.UtcNow.Date + timeSinceMidnightByClient;
						DateTime localRelatedTime = triggerTime.ToLocalTime();
						DateTimeOffset localRelated = new DateTimeOffset(localRelatedTime);
						DateTimeOffset startTime;

						DateTimeOffset localStartTime = CalcLocalDateTimeOffset((tYearly).StartTime.DateTime, (tYearly).GMTOffsetStartTime);

						// The yearly start is chosen before the mode branches, as the later of
						// today's converted firing and the requested start.
						if (localRelated >= localStartTime)
						{
							startTime = localRelated;
						}
						else
						{
							startTime = localStartTime;
						}

						if (tYearly.ScheduleMode == ScheduleModeEnum.Monthly)
						{
							int dayInMonth = tYearly.DayInMonth;
							int tempMonth = (int)tYearly.Month;
							// cronExpression first holds only the day-of-month field, which the
							// shift rules below may replace.
							string cronExpression = dayInMonth.ToString();

							TimeSpan checkResult;
							if (dayInMonth == 1)
							{
								checkResult = CheckNeededTimeShift(tYearly.TimeSpanSinceMidnight.TimeSpanDateTimeFormat, tYearly.GMTOffsetNow, TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow));
								if (checkResult < TimeSpan.Zero)
								{
									// A backward shift from day 1 becomes the last day (L) of the
									// previous month, with January wrapping to December; unlike
									// the monthly case, the time stays valid.
									cronExpression = "L";
									if (tempMonth == 1)
									{
										tempMonth = 12;
									}
									else
									{
										tempMonth = tempMonth - 1;
									}
								}
								else if (checkResult > TimeSpan.Zero)
								{									
									dayInMonth = dayInMonth + 1;
									cronExpression = dayInMonth.ToString();
								}
							}
							else if (dayInMonth >= 28)
							{
								// Same day-28-and-up rule as the monthly case; an invalid time
								// keeps its original day field.
								checkResult = TimeSpan.FromDays(dayInMonth - 28) + CheckNeededTimeShift(tYearly.TimeSpanSinceMidnight.TimeSpanDateTimeFormat, tYearly.GMTOffsetNow, TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow));
								if (checkResult > TimeSpan.Zero)
								{
									isSelectedTimeValid = false;
									checkResult = GetTimeWithRoundSec(checkResult);
									timeTicksToChangeToGetValid = -checkResult.Ticks;
								}
								else if (checkResult < TimeSpan.Zero)
								{
									dayInMonth = dayInMonth - 1;
									cronExpression = dayInMonth.ToString();
								}
							}
							else if (cShift == 1)
							{
								dayInMonth = dayInMonth + 1;
								cronExpression = dayInMonth.ToString();
							}
							else if (cShift == -1)
							{
								dayInMonth = dayInMonth - 1;
								cronExpression = dayInMonth.ToString();
							}

							int sec = localRelatedTime.Second;
							int min = localRelatedTime.Minute;
							int hour = localRelatedTime.Hour;

							// An invalid time falls back to the client's unconverted time of day.
							if (!isSelectedTimeValid)
							{
								sec = tYearly.TimeSpanSinceMidnight.TimeSpanDateTimeFormat.Seconds;
								min = tYearly.TimeSpanSinceMidnight.TimeSpanDateTimeFormat.Minutes;
								hour = tYearly.TimeSpanSinceMidnight.TimeSpanDateTimeFormat.Hours;
							}

							// E.g. 09:05:00 on day 15 of month 6 gives "0 5 9 15 6 ?".
							cronExpression = sec.ToString() + " " + min.ToString() + " " + hour.ToString() + 
								" " + cronExpression + " " + tempMonth.ToString() + " ?";

							if (tYearly.EndTime == PQZDateTime.MaxValue)
							{
								trigger = new CronTriggerImpl(id, null, id, null, startTimeUtc: startTime, endTimeUtc: null, cronExpression: cronExpression);
							}
							else
							{
								DateTimeOffset endTime = CalcLocalDateTimeOffset((tYearly).EndTime.DateTime, (tYearly).GMTOffsetNow);
								trigger = new CronTriggerImpl(id, null, id, null, startTimeUtc: startTime, endTimeUtc: endTime, cronExpression: cronExpression);
							}
						}
						else if (tYearly.ScheduleMode == ScheduleModeEnum.DayInMonth)
						{
							int sec = localRelatedTime.Second;
							int min = localRelatedTime.Minute;
							int hour = localRelatedTime.Hour;

							string cronExpression;

							int weekDay = (int)tYearly.WeekDay + 1;

							// As in the monthly case, a day shift switches to the client's
							// unconverted time and returns the correction in ticks.
							if (cShift != 0)
							{
								TimeSpan checkResult = CheckNeededTimeShift(tYearly.TimeSpanSinceMidnight.TimeSpanDateTimeFormat, tYearly.GMTOffsetNow, TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow));
								isSelectedTimeValid = false;

								if (checkResult > TimeSpan.Zero)
								{
									checkResult = GetTimeWithRoundSec(checkResult);
									timeTicksToChangeToGetValid = -checkResult.Ticks;
								}
								else if (checkResult < TimeSpan.Zero)
								{
									checkResult = GetTimeWithRoundSec(checkResult.Negate());
									timeTicksToChangeToGetValid = checkResult.Ticks;
								}

								sec = tYearly.TimeSpanSinceMidnight.TimeSpanDateTimeFormat.Seconds;
								min = tYearly.TimeSpanSinceMidnight.TimeSpanDateTimeFormat.Minutes;
								hour = tYearly.TimeSpanSinceMidnight.TimeSpanDateTimeFormat.Hours;
							}

							// Day-of-month is ? because the n-th weekday field selects the day.
							cronExpression = sec.ToString() + " " + min.ToString() + " " + hour.ToString() +
								" ? " + tYearly.Month.ToString() + " " + weekDay.ToString() + "#" + tYearly.IndexOfWeekDayInMonth.ToString();

							if (tYearly.EndTime == PQZDateTime.MaxValue)
							{
								trigger = new CronTriggerImpl(id, null, id, null, startTimeUtc: startTime, endTimeUtc: null, cronExpression: cronExpression);
							}
							else
							{
								DateTimeOffset endTime = CalcLocalDateTimeOffset(tYearly.EndTime.DateTime, tYearly.GMTOffsetNow);
								trigger = new CronTriggerImpl(id, null, id, null, startTimeUtc: startTime, endTimeUtc: endTime, cronExpression: cronExpression);
							}
						}
					}
					break;
				default:
					{
						// invalidni slučaj
					}
					break;
			}

			return trigger;
		}

		/// <summary>
		/// Rounds a span with leftover seconds up to the next whole minute, e.g. 01:30:15 becomes
		/// 01:31:00; the rebuild keeps only hours and minutes, so days and milliseconds are dropped
		/// then, and spans with zero or negative seconds return unchanged.
		/// </summary>
		private static TimeSpan GetTimeWithRoundSec(TimeSpan needToChangeTime)
		{
			if (needToChangeTime.Seconds > 0)
			{
				needToChangeTime = new TimeSpan(needToChangeTime.Hours, needToChangeTime.Minutes, 0);
				needToChangeTime += TimeSpan.FromMinutes(1);
			}
			return needToChangeTime;
		}

		/// <summary>
		/// Returns the seconds, minutes and hours cron fields without zero padding, e.g. 07:05:09
		/// gives "9 5 7".
		/// </summary>
		private static string TimeStringOfCronExpression(DateTime time)
		{
			return time.Second.ToString() + " " + time.Minute.ToString() + " " + time.Hour.ToString();
		}

		/// <summary>
		/// Subtracts the client's GMT offset to get the UTC wall-clock, converts it with
		/// ToLocalTime (which treats non-Local values as UTC), and pairs it with the server zone's
		/// offset, e.g. a non-Local 10:00 at +02:00 becomes 09:00+01:00 on a +01:00 server.
		/// </summary>
		private static DateTimeOffset CalcLocalDateTimeOffset(DateTime clientLocalTriggerDateTime, TimeSpan GMTOffset)
		{
			DateTime temp = clientLocalTriggerDateTime - GMTOffset;

			TimeSpan currentOffset = TimeZoneInfo.Local.GetUtcOffset(temp);

			DateTime triggerLocalTime = temp.ToLocalTime();
			DateTimeOffset result = new DateTimeOffset(triggerLocalTime, currentOffset);
			return result;
		}

		/// <summary>
		/// Returns the first date on or after from that falls on dayOfWeek, keeping the time of
		/// day, e.g. from Wednesday (3) to Monday (1) the target becomes 8 and five days are added.
		/// </summary>
		private static DateTime StartDayOfWeek(this DateTime from, DayOfWeek dayOfWeek)
		{
			int dayIndexInWeek = (int)from.DayOfWeek;
			int targetDayIndexInWeek = (int)dayOfWeek;
			if (targetDayIndexInWeek < dayIndexInWeek)
				targetDayIndexInWeek += 7;
			return from.AddDays(targetDayIndexInWeek - dayIndexInWeek);
		}

		private static DateTime StartDayDate(TimeSpan timeSinceMidnightByClient)
		{
			DateTime result;
			DateTime now = DateTime.UtcNow;
			TimeSpan timeSinceMidnightNow = new TimeSpan(now.Hour, now.Minute, now.Second);
			// Picks today at the given UTC time if it lies more than 30 seconds ahead of now,
			// otherwise tomorrow, e.g. at 10:00:00 a time of 10:00:20 is within the margin and
			// gives tomorrow.
			TimeSpan plus3Sec = TimeSpan.FromSeconds(30);

			if (timeSinceMidnightByClient > timeSinceMidnightNow + plus3Sec)
			{
				result = new DateTime(now.Year, now.Month, now.Day, timeSinceMidnightByClient.Hours, timeSinceMidnightByClient.Minutes, timeSinceMidnightByClient.Seconds, DateTimeKind.Utc);
			}
			else
			{
				DateTime temp = now.AddDays(1);
				result = new DateTime(temp.Year, temp.Month, temp.Day, timeSinceMidnightByClient.Hours, timeSinceMidnightByClient.Minutes, timeSinceMidnightByClient.Seconds, DateTimeKind.Utc);
			}
			return result;
		}

		private static DateTime StartMonthDate(byte dayInMonth, TimeSpan timeSinceMidnightByClient)
		{
			DateTime result;
			DateTime now = DateTime.UtcNow;
			// The result follows the same 30-second today-or-tomorrow rule as StartDayDate;
			// dayInMonth only builds nowTempWithDayUsed, whose constructor throws when that day is
			// absent from the current month.
			DateTime nowTempWithDayUsed = new DateTime(now.Year, now.Month, dayInMonth, now.Hour, now.Minute, now.Second);
			TimeSpan timeSinceMidnightNow = new TimeSpan(now.Hour, now.Minute, now.Second);
			TimeSpan plus3Sec = TimeSpan.FromSeconds(30);
										
			if (timeSinceMidnightByClient > timeSinceMidnightNow + plus3Sec)
			{
				result = new DateTime(now.Year, now.Month, now.Day, timeSinceMidnightByClient.Hours, timeSinceMidnightByClient.Minutes, timeSinceMidnightByClient.Seconds, DateTimeKind.Utc);
			}
			else
			{
				DateTime temp = now.AddDays(1);
				result = new DateTime(temp.Year, temp.Month, temp.Day, timeSinceMidnightByClient.Hours, timeSinceMidnightByClient.Minutes, timeSinceMidnightByClient.Seconds, DateTimeKind.Utc);
			}
			return result;
		}

		private static TimeSpan GetPositiveTimeSpan(TimeSpan time)
		{
			TimeSpan result = time;

			// A negative span has all nonzero components negative, so any negative part adds one
			// day, e.g. -01:30 becomes 22:30; a span below minus one day stays negative.
			if ((time.Hours < 0) || (time.Minutes < 0) || (time.Seconds < 0))
			{
				TimeSpan day = TimeSpan.FromDays(1);
				result = time + day;
			}
			
			return result;
		}

		// 1. positivan rezultat znači da je naknadno izračunato vrijeme za dan kasnije
		// 2. negativan rezultat znači da je naknadno izračunato vrijeme za dan ranije
		// 3. nulti rezultat znači da je naknadno izračunato vrijeme unutar istog datuma
		private static int CheckDayShift(TimeSpan time, TimeSpan remoteGMTOffest, TimeSpan localGMTOffset)
		{
			int result = 0;
			// recalc is the client's time moved into the server zone, e.g. 23:00 at +00:00 on a
			// +02:00 server gives 1.01:00 and a result of 1, while 01:00 at +03:00 on a +00:00
			// server gives -02:00 and -1.
			TimeSpan recalc = time - remoteGMTOffest + localGMTOffset;

			if ((recalc.Hours < 0) || (recalc.Minutes < 0) || (recalc.Seconds < 0))
			{
				result = -1;
			}
			else if (recalc.Days > time.Days)
			{
				result = 1;
			}
			return result;
		}

		// vraća vrijendost vremana koliko je potrebno da DST zone sa zadatim vremenom pokreće 
		// sinhronizacijam komad unazad odnoso unaprijed (+-) od određenog vremena u remote
		private static TimeSpan CheckNeededTimeShift(TimeSpan time, TimeSpan remoteGMTOffest, TimeSpan localGMTOffset)
		{
			TimeSpan result;
			// A next-day result returns the part past midnight plus one minute, e.g. 23:30 at
			// +00:00 on a +02:00 server gives 1.01:30 and returns 01:31; a previous-day result
			// returns the negative span itself, and a same-day result returns zero.
			TimeSpan recalc = time - remoteGMTOffest + localGMTOffset;

			if ((recalc.Hours < 0) || (recalc.Minutes < 0) || (recalc.Seconds < 0))
			{
				result = recalc;
			}
			else if (recalc.Days > time.Days)
			{
				result = recalc - TimeSpan.FromDays(recalc.Days) + TimeSpan.FromMinutes(1);
			}
			else
			{
				result = TimeSpan.Zero;
			}
			return result;
		}
	}
}
