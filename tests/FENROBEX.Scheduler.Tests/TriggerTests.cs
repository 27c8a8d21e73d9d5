using System;
using System.Linq;
using Quartz;
using Quartz.Impl.Calendar;
using Quartz.Impl.Triggers;
using Xunit;

namespace FENROBEX.Scheduler.Tests
{
    public class TriggerTests
    {
        private static DateTimeOffset Utc(int y, int mo, int d, int h = 0, int mi = 0)
        {
            return new DateTimeOffset(y, mo, d, h, mi, 0, TimeSpan.Zero);
        }

        [Fact]
        public void WeeklyCronTriggerFiresOnItsDaysAndTime()
        {
            // The weekly trigger FENROBEX.Scheduler builds: Monday and Wednesday at 09:30 UTC.
            CronTriggerImpl trigger = new CronTriggerImpl("t", null, "j", null, Utc(2024, 1, 1), null, "0 30 9 ? * 2,4", TimeZoneInfo.Utc);

            var times = TriggerUtils.ComputeFireTimesBetween(trigger, null, Utc(2024, 1, 1), Utc(2024, 1, 14));

            Assert.Equal(new[] { Utc(2024, 1, 1, 9, 30), Utc(2024, 1, 3, 9, 30), Utc(2024, 1, 8, 9, 30), Utc(2024, 1, 10, 9, 30) }, times);
        }

        [Theory]
        [InlineData("0 0 6 1,15,L * ?", "2024-02-15T06:00:00", "2024-02-29T06:00:00")]   // list with the last day
        [InlineData("0 0 6 L-1 * ?", "2024-02-01T00:00:00", "2024-02-28T06:00:00")]      // day before the last
        [InlineData("0 0 6 ? * 6#3", "2024-02-01T00:00:00", "2024-02-16T06:00:00")]      // third Friday
        [InlineData("0 0 6 ? * 6L", "2024-02-01T00:00:00", "2024-02-23T06:00:00")]       // last Friday
        [InlineData("0 0 6 15W * ?", "2024-06-01T00:00:00", "2024-06-14T06:00:00")]      // 15th is a Saturday
        [InlineData("0 0 22 ? * SAT-WED", "2024-01-04T23:00:00", "2024-01-06T22:00:00")] // wrapping range skips Thu, Fri
        [InlineData("30 5 * * * ?", "2024-01-01T10:05:30", "2024-01-01T11:05:30")]       // hourly, strictly after
        public void CronExpressionFindsTheNextMatchingTime(string expression, string after, string expected)
        {
            CronExpression cron = new CronExpression(expression) { TimeZone = TimeZoneInfo.Utc };

            DateTimeOffset? next = cron.GetTimeAfter(DateTimeOffset.Parse(after + "Z"));

            Assert.Equal(DateTimeOffset.Parse(expected + "Z"), next);
        }

        [Theory]
        [InlineData("0 0 6 * * *")]   // both day fields given
        [InlineData("0 0 25 * * ?")]  // hour out of range
        [InlineData("0 0 6 * *")]     // field missing
        public void InvalidCronExpressionIsRejected(string expression)
        {
            Assert.Throws<FormatException>(() => new CronTrigger().CronExpressionString = expression);
        }

        [Fact]
        public void SimpleTriggerRepeatsItsCountThenStopsAndHonoursItsEnd()
        {
            SimpleTriggerImpl trigger = new SimpleTriggerImpl("t", null, Utc(2024, 1, 1), null, 2, TimeSpan.FromMinutes(10));
            SimpleTriggerImpl ended = new SimpleTriggerImpl("e", null, Utc(2024, 1, 1), Utc(2024, 1, 1, 0, 15), SimpleTrigger.RepeatIndefinitely, TimeSpan.FromMinutes(10));

            var times = TriggerUtils.ComputeFireTimesBetween(trigger, null, Utc(2024, 1, 1), Utc(2024, 1, 2));
            var endedTimes = TriggerUtils.ComputeFireTimesBetween(ended, null, Utc(2024, 1, 1), Utc(2024, 1, 2));

            Assert.Equal(new[] { Utc(2024, 1, 1), Utc(2024, 1, 1, 0, 10), Utc(2024, 1, 1, 0, 20) }, times);
            Assert.Equal(Utc(2024, 1, 1, 0, 20), trigger.FinalFireTimeUtc);
            Assert.Equal(new[] { Utc(2024, 1, 1), Utc(2024, 1, 1, 0, 10) }, endedTimes);
            Assert.Equal(6, trigger.ComputeNumTimesFiredBetween(Utc(2024, 1, 1).UtcDateTime, Utc(2024, 1, 1, 1).UtcDateTime));
        }

        [Fact]
        public void MonthlyCalendarIntervalKeepsTheStartDayWhereTheMonthHasIt()
        {
            CalendarIntervalTriggerImpl trigger = new CalendarIntervalTriggerImpl("t", null, Utc(2024, 1, 31, 8), null, IntervalUnit.Month, 1);
            trigger.TimeZone = TimeZoneInfo.Utc;

            var times = TriggerUtils.ComputeFireTimesBetween(trigger, null, Utc(2024, 1, 1), Utc(2024, 4, 30, 23));

            Assert.Equal(new[] { Utc(2024, 1, 31, 8), Utc(2024, 2, 29, 8), Utc(2024, 3, 31, 8), Utc(2024, 4, 30, 8) }, times);
        }

        [Fact]
        public void HolidayCalendarExcludesItsDaysFromTheFireTimes()
        {
            HolidayCalendar holidays = new HolidayCalendar { TimeZone = TimeZoneInfo.Utc };
            holidays.AddExcludedDate(new DateTime(2024, 1, 3));
            CronTriggerImpl daily = new CronTriggerImpl("t", null, "j", null, Utc(2024, 1, 1), null, "0 0 9 * * ?", TimeZoneInfo.Utc);

            var times = TriggerUtils.ComputeFireTimesBetween(daily, holidays, Utc(2024, 1, 1), Utc(2024, 1, 4, 23));

            Assert.False(holidays.IsTimeIncluded(Utc(2024, 1, 3, 9)));
            Assert.Equal(Utc(2024, 1, 4), holidays.GetNextIncludedTimeUtc(Utc(2024, 1, 3, 9)));
            Assert.Equal(new[] { Utc(2024, 1, 1, 9), Utc(2024, 1, 2, 9), Utc(2024, 1, 4, 9) }, times);
        }
    }
}
