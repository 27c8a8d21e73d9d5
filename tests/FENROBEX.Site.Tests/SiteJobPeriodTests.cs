using System;
using System.Collections.Generic;
using System.Reflection;
using FENROBEX.Server.Common.RequestResponse.Common;
using FENROBEX.Site.Jobs;
using Xunit;

namespace FENROBEX.Site.Tests
{
    /// <summary>The periods the site's jobs work on: a monthly report window and an energy bin.</summary>
    public class SiteJobPeriodTests
    {
        static void MonthlyWindow(int startDay, DateTime fireLocal, out DateTime start, out DateTime end)
        {
            TimeFrameDefinition frame = new TimeFrameDefinition
            {
                TimeFrameType = TimeFrameDefinition.TimeFrameTypeEnum.Monthly,
                Details = new TimeFrameDefinition.MonthlyTimeFrameDetails(startDay, TimeSpan.Zero)
            };
            // JobUtils is internal to the site; the report jobs reach it only with a running site.
            object[] args = { frame, fireLocal - TimeZoneInfo.Local.GetUtcOffset(DateTime.Now), null, null };
            typeof(EnergyMeterJob).Assembly.GetType("FENROBEX.Site.Jobs.JobUtils").GetMethod("CalculateEffectiveTimeSpan").Invoke(null, args);
            start = (DateTime)args[2];
            end = (DateTime)args[3];
        }

        [Fact]
        public void StartDay29ReportsFromMonthEndToMonthEnd()
        {
            DateTime start, end;
            MonthlyWindow(29, new DateTime(2025, 4, 10, 12, 0, 0), out start, out end);
            Assert.Equal(new DateTime(2025, 2, 28), start);
            Assert.Equal(new DateTime(2025, 3, 31), end);

            MonthlyWindow(29, new DateTime(2025, 5, 31, 12, 0, 0), out start, out end);
            Assert.Equal(new DateTime(2025, 4, 30), start);
            Assert.Equal(new DateTime(2025, 5, 31), end);
        }

        [Fact]
        public void AnEnergyRecordThatOnlyTouchesABinIsNotAddedToIt()
        {
            DateTime t0 = new DateTime(2024, 3, 4);
            var starts = new List<DateTime> { t0, t0.AddMinutes(15), t0.AddMinutes(30) };
            var ends = new List<DateTime> { t0.AddMinutes(15), t0.AddMinutes(30), t0.AddMinutes(45) };
            var values = new List<float> { 10, 20, 40 };
            MethodInfo binValue = typeof(EnergyMeterJob).GetMethod("GetGraphEnergyValue", BindingFlags.Instance | BindingFlags.NonPublic);
            EnergyMeterJob job = new EnergyMeterJob();

            Assert.Equal(20.0, (double)binValue.Invoke(job, new object[] { t0.AddMinutes(15), t0.AddMinutes(30), starts, ends, values }));
        }
    }
}
