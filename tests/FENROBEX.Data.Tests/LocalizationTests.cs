using System;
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
    }
}
