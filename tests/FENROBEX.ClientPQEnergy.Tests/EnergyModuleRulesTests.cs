using System.Collections.Generic;
using System.Reflection;
using FENROBEX.Client.EnergyModule.Data.Enums;
using FENROBEX.Client.EnergyModule.Utils;
using FENROBEX.Client.EnergyModule.ViewModel;
using FENROBEX.Data.EnergyModule;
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

        // A custom period of 18 months (mid-month points from January 2024 to June 2025) keeps one chart point per
        // month of each year: January to June 2025 are not folded into the same months of 2024.
        [Fact]
        public void ACustomPeriodOverAYearKeepsEachMonthOfEachYear()
        {
            var vector = new List<PQZDateTime>();
            for (int m = 0; m < 18; m++)
                vector.Add(new PQZDateTime(new System.DateTime(2024, 1, 15, 12, 0, 0, System.DateTimeKind.Utc).AddMonths(m)));

            var create = typeof(ConsumptionByTimeOfDayViewModel).Assembly.GetType("FENROBEX.Client.EnergyModule.EnergyDateTimeUtils")
                .GetMethod("CreateChartTimeVector", BindingFlags.NonPublic | BindingFlags.Static);
            var points = (List<PQZDateTime>)create.Invoke(null, new object[] { Resolution.Custom, vector });

            Assert.Equal(18, points.Count);
        }

        // The grid's data source as the query screen gives it, with no billing attached to the feeders.
        private class NoBillingDataSource : FENROBEX.Client.EnergyModule.Data.IEnergyDataSource
        {
            public FENROBEX.Client.EnergyModule.Data.ConsumptionRawData GetData() => null;
            public FENROBEX.Client.EnergyModule.Data.ConsumptionRawData GetCompareToData() => null;
            public FENROBEX.Data.Measurements.SyncInterval GetSelectedInterval() => null;
            public PQZTimeSpan GetTimeRangeResolution() => new PQZTimeSpan();
            public Dictionary<FENROBEX.Client.Infrastructers.Data.ServerCompositeKey, List<System.Tuple<System.Guid, uint>>> GetSelectedComponents() => null;
            public ResolutionObject SelectionResolution => null;
            public bool IsAllSelectedFeedersAttachedToBilling() => false;
            public bool IsSameBillingAttachedToFeeders() => false;
        }

        // The consumption-by-time-of-day grid scales its densities by the smallest and largest cell: a cell that gets
        // 5 Wh in two weeks holds 10, another holds 8, so the smallest cell is 8, not the first week's partial 5.
        [Fact]
        public void TheTimeOfDayGridScalesByTheFinalCellSums()
        {
            var monday = new System.DateTime(2024, 1, 1, 10, 0, 0, System.DateTimeKind.Utc);
            var series = new SeriesDateTime();
            series.TimeStamps.Add(new PQZDateTime(monday));
            series.TimeStamps.Add(new PQZDateTime(monday.AddDays(7)));
            series.TimeStamps.Add(new PQZDateTime(monday.AddHours(1)));
            series.Values.AddRange(new double[] { 5, 5, 8 });

            var vm = new ConsumptionByTimeOfDayViewModel(null, new NoBillingDataSource());
            typeof(ConsumptionByTimeOfDayViewModel).GetField("_measurementCacheSeries", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(vm, new List<SeriesBase> { series });
            var args = new object[] { new double[24, 7], null, double.MaxValue, double.MinValue };
            typeof(ConsumptionByTimeOfDayViewModel).GetMethod("AggregateValues", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(vm, args);

            Assert.Equal(8.0, (double)args[2]);
            Assert.Equal(10.0, (double)args[3]);
        }
    }
}
