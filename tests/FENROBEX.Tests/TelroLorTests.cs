using System;
using System.Globalization;
using System.Threading;
using TelroLor;
using Xunit;

namespace FENROBEX.Tests
{
    public class TelroLorTests
    {
        [Fact]
        public void DateTimeKeepsNanosecondsFromTheUnixEpoch()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            var time = new PQZDateTime(2020, 1, 2, 3, 4, 5, 6, 7, 8);

            Assert.Equal(0, new PQZDateTime(1970, 1, 1).TicksTelroLor);
            Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5, 6).AddTicks(70), time.DateTime);
            Assert.Equal(7, time.Microsecond);
            Assert.Equal(8, time.Nanosecond);
            Assert.Equal("02/01/2020 03:04:05.006.7.8", time.ToString());
            Assert.True(PQZDateTime.TryParse(time.ToString(), out var parsed));
            Assert.Equal(time, parsed);
            Assert.False(PQZDateTime.TryParse("32/01/2020 03:04:05.006.7.8", out parsed));
            Assert.Throws<ArgumentOutOfRangeException>(() => new PQZDateTime(-1));
        }

        [Fact]
        public void TryParseRejectsADayPastTheEndOfTheMonth()
        {
            Assert.False(PQZDateTime.TryParse("31/02/2020 03:04:05.006.7.8", out _));
        }

        [Fact]
        public void TimeSpansAddAndSubtractInNanoseconds()
        {
            var start = new PQZDateTime(2021, 6, 1);
            var span = PQZTimeSpan.FromDays(1) + PQZTimeSpan.FromHours(2) + PQZTimeSpan.FromMinutes(3)
                + PQZTimeSpan.FromSeconds(4) + PQZTimeSpan.FromMilliseconds(5) + PQZTimeSpan.FromMicroseconds(6)
                + PQZTimeSpan.FromPQZTicks(7);

            Assert.Equal("1:02:03:04:005:006:007", span.ToString());
            Assert.Equal(span, (start + span) - start);
            Assert.True(start + span > start);
            Assert.Equal(new DateTime(2021, 6, 2, 2, 3, 4, 5).AddTicks(60), start.Add(span).DateTime);
            Assert.Equal(PQZDateTime.MaxValue, PQZDateTime.MaxValue + PQZTimeSpan.FromDays(1));
            Assert.Throws<ArgumentException>(() => PQZTimeSpan.FromSeconds(double.NaN));
        }
    }
}
