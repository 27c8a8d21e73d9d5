using System;
using System.Collections.Generic;
using FENROBEX.Site.Common.TOU_Data;

namespace FENROBEX.Site.EnergyCollections
{
    public partial class TariffEnergyMeter
    {
        /// <summary>
        /// As AddDailyValue, keyed by the local midnight that starts the reading's week; weeks
        /// start on _FirstDayOfWeek (Monday).
        /// </summary>
        private void AddWeeklyValue(float EnergyValue, DateTime StartTime, DateTime Endtime)
        {
            Dictionary<Tariff, double> tariff_collection = _TariffCollection.GetTariffCollection(StartTime, Endtime);

            DateTime startLocalTime = StartTime + _GMTOffset;
            int daysFromFirstDay = ((int)startLocalTime.DayOfWeek - (int)_FirstDayOfWeek + 7) % 7;
            DateTime firstDateOfWeek = new DateTime(startLocalTime.Year, startLocalTime.Month, startLocalTime.Day, 0, 0, 0).AddDays(-daysFromFirstDay);
            long ticks = firstDateOfWeek.Ticks;

            if (!WeeklyEnergyPerTariffValues.ContainsKey(ticks))
                WeeklyEnergyPerTariffValues.Add(ticks, new Dictionary<Tariff, float>());

            foreach (KeyValuePair<Tariff, double> kpair in tariff_collection)
            {
                float intervalValue = (float)(kpair.Value / 100) * EnergyValue;

                if (WeeklyEnergyPerTariffValues[ticks].ContainsKey(kpair.Key))
                    WeeklyEnergyPerTariffValues[ticks][kpair.Key] += intervalValue;
                else
                    WeeklyEnergyPerTariffValues[ticks].Add(kpair.Key, intervalValue);
            }
        }
    }
}
