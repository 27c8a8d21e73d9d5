using FENROBEX.Client.EnergyModule.Data.Enums;
using FENROBEX.Client.EnergyModule.Utils;
using FENROBEX.Data.Measurements.Enums;
using TelroLor;
using Xunit;

namespace FENROBEX.ClientPQEnergy.Tests
{
    public class EnergyModuleRulesTests
    {
        private static readonly PQZDateTime Start = new PQZDateTime(new System.DateTime(2024, 1, 1, 0, 0, 0, System.DateTimeKind.Utc));

        // The energy requests sample day-long periods per hour, week- to month-long ones hourly too and
        // year-long ones per day.
        [Fact]
        public void SampleIntervalFollowsTheResolution()
        {
            Assert.Equal(IntervalSynchronized.IS1HOUR, Resolution.Yesterday.GetSyncIntervalByResolution(null, null).SyncIntervalEnum);
            Assert.Equal(IntervalSynchronized.IS1HOUR, Resolution.LastMonth.GetSyncIntervalByResolution(null, null).SyncIntervalEnum);
            Assert.Equal(IntervalSynchronized.IS1DAY, Resolution.ThisYear.GetSyncIntervalByResolution(null, null).SyncIntervalEnum);
        }

        // A custom range is sampled by its length: under 2 days hourly, under 98 days hourly too, else daily;
        // without both ends it stays per billing cycle (a month from the billing day).
        [Fact]
        public void CustomRangeIsSampledByItsLength()
        {
            Assert.Equal(IntervalSynchronized.IS1HOUR, Resolution.Custom.GetSyncIntervalByResolution(Start, Start.AddDays(1)).SyncIntervalEnum);
            Assert.Equal(IntervalSynchronized.IS1HOUR, Resolution.Custom.GetSyncIntervalByResolution(Start, Start.AddDays(97)).SyncIntervalEnum);
            Assert.Equal(IntervalSynchronized.IS1DAY, Resolution.Custom.GetSyncIntervalByResolution(Start, Start.AddDays(98)).SyncIntervalEnum);
            Assert.Equal(IntervalSynchronized.IS1MONTH, Resolution.Custom.GetSyncIntervalByResolution(Start, null).SyncIntervalEnum);
        }
    }
}
