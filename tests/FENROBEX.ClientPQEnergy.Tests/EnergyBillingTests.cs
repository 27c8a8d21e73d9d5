using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FENROBEX.Client.EnergyModule.Data;
using FENROBEX.Client.EnergyModule.ViewModel;
using FENROBEX.Data.EnergyModule;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.TOU;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Data.TOU.Item;
using FENROBEX.Data.TOU.Item.PlanRecord;
using TelroLor;
using Xunit;

namespace FENROBEX.ClientPQEnergy.Tests
{
    public class EnergyBillingTests
    {
        private static TariffData Tariff(int id, string name, decimal price)
        {
            var tariff = new TariffData { ID = id, Name = name, Unit = TariffUnitType.Currency };
            tariff.PriceList.Add(new PriceData(new DateTime(2020, 1, 1), price));
            return tariff;
        }

        // A day of 1 kWh (1000 Wh) every hour on a plan whose off-peak tariff runs to 07:00: the billing widget's bill for
        // the plan's consumption charge holds each tariff's hours at its price.
        [Fact]
        public void TheBillOfADayOnATimeOfUsePlanPricesEachTariffsHours()
        {
            var plan = new TOUConfigurationData("Plan A");
            TariffData offPeak = Tariff(1, "Off-peak", 0.1m), peak = Tariff(2, "Peak", 0.3m);
            plan.TariffCollection.Add(offPeak);
            plan.TariffCollection.Add(peak);
            var day = new DailyRecordData();
            day.AddPeriodTimeAndPrice(new HoursAndMinutesData("00:00"), new HoursAndMinutesData("07:00"), offPeak);
            day.AddPeriodTimeAndPrice(new HoursAndMinutesData("07:00"), HoursAndMinutesData.Last, peak);
            var consumption = new ChargeConsumptionData(ChargeUnitsEnum.KWh, ChargeCalcMethEnum.TOU, new List<ChargeSeasonAndSpecialDaysData>(), null);
            var season = new ChargeSeasonAndSpecialDaysData(consumption, DayType.Sunday)
            {
                SelectdSeasonOrSpecialDay = new PlanRecordSeasonData(Guid.NewGuid(), new TimePeriodData(new DateTime(4, 1, 1), new DateTime(4, 12, 31)), 1, null, "Year", color: "#FF00FF00")
            };
            for (int i = 0; i < 7; i++)
                ((DailyGroupData)season.DayAndStepsGroupData).SetDay(i, day);
            consumption.SeasonDataList.Add(season);
            var charge = new PlanChargeData(1, "Energy", ChargeTypeEnum.Consumption, consumption);
            plan.ChargeCollection.Add(charge);

            var start = new PQZDateTime(new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc));
            var stamps = Enumerable.Range(0, 24).Select(h => start.AddHours(h)).ToList();
            // The values come for the parameter the client's EnergyUtils asks the server for this charge (EnergyProxy.GetBilling).
            var activeEnergy = (NetworkFeederMeasurementParameter)typeof(BaseBillingWidgetViewModel).Assembly.GetType("FENROBEX.Client.EnergyModule.Utils.EnergyUtils")
                .GetMethod("CreateParameterByCharge", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new SyncInterval(IntervalSynchronized.IS1HOUR), 1u, charge });
            var feeder = new FeederEnergyObject(new FeederIdObject("127.0.0.1", Guid.NewGuid(), 1), plan,
                new List<EnergyMeasurementParameterAndValues> { new EnergyMeasurementParameterAndValues(activeEnergy, Enumerable.Repeat(1000d, 24).ToList(), stamps) },
                new EnergyTimeObject(start, start.AddDays(1), 3600, IntervalSynchronized.IS1HOUR));

            // The energy proxy's billing: its feeders (MultiFeederEnergy) billed for the charges the widget asks for.
            EnergyBillingObject bill = new MultiFeederEnergy(new List<FeederEnergyObject> { feeder }).GetBilling(new List<Tuple<Guid, int>> { Tuple.Create(plan.TouConfigurationID, 1) }).Single();
            var rows = new BaseBillingWidgetViewModel(bill, null).Rows.Cast<SimpleBillingRowData>().ToList();

            Assert.Equal(new[] { "Off-peak", "Peak" }, rows.Select(r => r.TariffName));
            Assert.Equal(0.7, rows[0].Total.Value, 6);
            Assert.Equal(5.1, rows[1].Total.Value, 6);
        }
    }
}
