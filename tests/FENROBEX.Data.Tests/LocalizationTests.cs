using System;
using System.Globalization;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;
using TelroLor;
using Xunit;

namespace FENROBEX.Data.Tests
{
    public class LocalizationTests
    {
        [Fact]
        public void LocalTimeAndFormatsFollowTheSettings()
        {
            var utcOffset = new ManualUtcOffsetSettings(PQZTimeSpan.FromHours(2).TicksTelroLor);
            var utc = new PQZDateTime(2024, 3, 31, 23, 30, 0, 0, 0, 5);
            Assert.Equal(new PQZDateTime(2024, 4, 1, 1, 30, 0, 0, 0, 5), utcOffset.ConvertFromUTC(utc));
            Assert.Equal(utc, utcOffset.ConvertToUTC(utcOffset.ConvertFromUTC(utc)));
            Assert.Null(utcOffset.GetTimeZoneID());

            var utcZone = new TimeZoneUtcOffsetSettings(TimeZoneInfo.Utc.Id);
            Assert.Equal(utc, utcZone.ConvertFromUTC(utc));

            var us = new CustomCultureDateTimeFormat("en-US");
            Assert.Equal(DateOrderEnum.MonthFirst, us.GetDayMonthYearOrder());
            Assert.Equal(TimeFormatEnum.AM_PM, us.GetTimeFormat());
            var manual = new ManualDateTimeFormat(DateOrderEnum.YearFirst, TimeFormatEnum.TwentyFourHours, "-", ":");
            Assert.Equal("2024-04-01 13:05:00.000000",
                new DateTime(2024, 4, 1, 13, 5, 0).ToString(manual.GetDateTimeFormat(DateTimeFormatOptionEnum.FullDateTimeWithoutNano)));
        }

        [Fact]
        public void FullAndOnlyDotsPatternsFormatADate()
        {
            var date = new DateTime(2024, 4, 1, 13, 5, 0);
            var dayFirst = new ManualDateTimeFormat(DateOrderEnum.DayFirst, TimeFormatEnum.TwentyFourHours, "/", ":");
            Assert.Equal("01/04/2024 13:05:00.0000000",
                date.ToString(dayFirst.GetDateTimeFormat(DateTimeFormatOptionEnum.FullDateTime), CultureInfo.InvariantCulture));
            var monthFirst = new ManualDateTimeFormat(DateOrderEnum.MonthFirst, TimeFormatEnum.AM_PM, "/", ":");
            Assert.Equal("04/01/2024 01:05:00:000000 PM",
                date.ToString(monthFirst.GetDateTimeFormat(DateTimeFormatOptionEnum.FullDateTimeOnlyDots), CultureInfo.InvariantCulture));
        }
    }
}
