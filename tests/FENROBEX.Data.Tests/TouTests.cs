using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using FENROBEX.Data.EnergyModule;
using FENROBEX.Data.EnergyModule.Utils;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.TOU;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Data.TOU.Item;
using FENROBEX.Data.TOU.Item.PlanRecord;
using FENROBEX.Data.TOU.Utils.XMLStreamer;
using TelroLor;
using System.Collections.Generic;
using Xunit;

namespace FENROBEX.Data.Tests
{
    public class TouTests
    {
        private static PlanRecordSeasonData Season(string name, DateTime start, DateTime end)
        {
            return new PlanRecordSeasonData(Guid.NewGuid(), new TimePeriodData(start, end), 1, null, name, color: "#FF00FF00");
        }

        [Fact]
        public void CalendarWrittenToXmlReadsBack()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            var plan = new TOUConfigurationData("Plan A");
            plan.ConfigurationCollection.BillingDay = 15;
            var peak = new TariffData { ID = 2, Name = "Peak", Color = "#FFFF0000", Unit = TariffUnitType.Currency };
            peak.PriceList.Add(new PriceData(new DateTime(2024, 1, 1), 0.25m));
            plan.TariffCollection.Add(peak);
            plan.Shifts.Add(new ShiftData { ID = 1, Name = "Night", Color = "#FF0000FF", StartAt = TimeSpan.FromHours(22), Duration = new HoursAndMinutesData(8, 0) });
            plan.Seasons.Add(Season("Winter", new DateTime(4, 11, 1), new DateTime(4, 1, 31)));

            var stream = new MemoryStream();
            var writer = new TOUXmlWrite(plan, stream);
            writer.WriteXML();
            writer.Save();
            BillingStatusObj read = new TOUXmlRead(TOUXmlRead.ReadStream(stream)).ReadData();

            TOUConfigurationData back = read.Data;
            Assert.Equal("Plan A", back.Name);
            Assert.Equal(15, back.ConfigurationCollection.BillingDay);
            TariffData tariff = back.TariffCollection.Find(2);
            Assert.Equal("Peak", tariff.Name);
            Assert.Equal(0.25, tariff.GetPrice(new DateTime(2024, 6, 1)));
            ShiftData shift = back.Shifts.Find(1);
            Assert.Equal(TimeSpan.FromHours(22), shift.StartAt);
            Assert.Equal(new HoursAndMinutesData(8, 0), shift.Duration);
            Assert.Equal("Winter", back.Seasons.Single().Name);
            Assert.True(back.Seasons.Single().IsContainDateTime(new DateTime(2025, 1, 10)));
        }

        [Fact]
        public void SeasonContainsItsDaysInAnyYear()
        {
            var winter = Season("Winter", new DateTime(4, 11, 1), new DateTime(4, 1, 31));
            Assert.True(winter.IsContainDateTime(new DateTime(2023, 12, 15, 13, 0, 0)));
            Assert.True(winter.IsContainDateTime(new DateTime(2024, 1, 31, 23, 59, 0)));
            Assert.False(winter.IsContainDateTime(new DateTime(2024, 2, 1)));

            // Summer time: from the last Sunday of March to the last Sunday of October.
            var summer = Season("Summer", default(DateTime), default(DateTime));
            summer.StartDateType = summer.EndDateType = DateTypeEnum.OnTheXNumberXDayXMonth;
            summer.StartDayAppearance = summer.EndDayAppearance = DayAppearance.Last;
            summer.SelectedWeekStartDay = summer.SelectedWeekEndDay = DaysOfWeek.Sunday;
            summer.SelectedStartMonthName = MonthNames.March;
            summer.SelectedEndMonthName = MonthNames.October;
            Assert.False(summer.IsContainDateTime(new DateTime(2024, 3, 30)));
            Assert.True(summer.IsContainDateTime(new DateTime(2024, 3, 31)));
            Assert.True(summer.IsContainDateTime(new DateTime(2024, 10, 27, 12, 0, 0)));
            Assert.False(summer.IsContainDateTime(new DateTime(2024, 10, 28)));
        }

        [Fact]
        public void TariffsFollowPriceDatesDayPartsAndShifts()
        {
            var tariff = new TariffData { ID = 1 };
            tariff.PriceList.Add(new PriceData(new DateTime(2024, 1, 1), 1m));
            tariff.PriceList.Add(new PriceData(new DateTime(2024, 7, 1), 2m));
            Assert.Equal(0, tariff.GetPrice(new DateTime(2023, 12, 31)));
            Assert.Equal(1, tariff.GetPrice(new DateTime(2024, 6, 30, 23, 0, 0)));
            Assert.Equal(2, tariff.GetPrice(new DateTime(2024, 7, 1)));

            var offPeak = new TariffData { ID = 2 };
            var day = new DailyRecordData();
            day.AddPeriodTimeAndPrice(new HoursAndMinutesData("00:00"), new HoursAndMinutesData("07:00"), offPeak);
            day.AddPeriodTimeAndPrice(new HoursAndMinutesData("07:00"), HoursAndMinutesData.Last, tariff);
            var group = new DailyGroupData(DayType.Sunday);
            for (int i = 0; i < 7; i++)
                group.SetDay(i, day);
            Assert.Same(offPeak, group.GetTariff(new DateTime(2024, 5, 5, 6, 59, 0), 0, 0));
            Assert.Same(tariff, group.GetTariff(new DateTime(2024, 5, 5, 7, 0, 0), 0, 0));

            var night = new ShiftData { StartAt = TimeSpan.FromHours(22), Duration = new HoursAndMinutesData(8, 0) };
            Assert.True(night.IsTimeStampInShift(5, 59));
            Assert.False(night.IsTimeStampInShift(6, 0));
            Assert.False(night.IsTimeStampInShift(21, 59));
        }

        [Fact]
        public void WeeklyVectorEndsAndFirstValueSplitsFromZero()
        {
            var start = new PQZDateTime(2024, 1, 1);
            Assert.Equal(3, EnergyTimeUtils.GetGroupedByUTCTimeVector(start, start + PQZTimeSpan.FromDays(21), IntervalSynchronized.IS1WEEK).Count);

            var low = new EnergyStepObject(0, 100, 1, null);
            var high = new EnergyStepObject(100, null, 2, null);
            Assert.Equal(new[] { low, high }, EnergyCommonUtils.GetValueSteps(150, 0, new List<EnergyStepObject> { low, high }));
        }

        [Fact]
        public void StepsComeFromTheFirstSpecialDayOrSeasonThatHasThem()
        {
            var none = new ChargeSeasonAndSpecialDaysData { DayAndStepsGroupData = new RageGroupData { RangeCollection = new List<RageRecordData>() } };
            var steps = new ChargeSeasonAndSpecialDaysData { DayAndStepsGroupData = new RageGroupData() };
            var charge = new ChargeDemandData { SpecialDataList = new List<ChargeSeasonAndSpecialDaysData> { none }, SeasonDataList = new List<ChargeSeasonAndSpecialDaysData> { none, steps } };

            Assert.True(charge.TryGetStepsList(new TelroLor.PQZDateTime(2024, 5, 5), out List<RangeData> found));
            Assert.NotNull(found);
        }
    }
}
