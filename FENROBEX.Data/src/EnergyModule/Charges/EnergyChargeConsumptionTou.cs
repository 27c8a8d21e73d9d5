/*
 * Builds time-of-use consumption values. Each slot in the billing range whose local time has a
 * tariff gets a single EnergyValue holding the slot's measurement, a weight of 1 and that tariff.
 */
using FENROBEX.Data.EnergyModule.Utils;
using FENROBEX.Data.TOU.Item;
using TelroLor;
using System;
using System.Collections.Generic;

namespace FENROBEX.Data.EnergyModule.Charges
{
    internal class EnergyChargeConsumptionTou : EnergyChargeConsumption
    {
        internal EnergyChargeConsumptionTou()
        {

        }

        internal override void InitData()
        {
            if (IsInitialized)
            {
                return;
            }

            List<double> values = ParameterAndValues.Values;
            EnergyChargeData.TimeObject.GetStartEndResolutionIndex(out int startIndex, out int endIndex);
            PQZDateTime billingStartTimeUTC = EnergyChargeData.TimeObject.BillingsStartPeriodTime;
            for (int i = startIndex; i < endIndex; i++)
            {
                PQZDateTime timeStampUTC = EnergyChargeData.TimeObject.GetTime(i);
                PQZDateTime localTime = LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(timeStampUTC);

                // Slots with no tariff at their local time add no entry to the map.
                if (ConsumptionCharge.TryGetTariff(localTime, out TariffData tariff))
                {
                    double value = 0;
                    // A slot past the end of the measurement list still gets an entry, with a
                    // value of 0.
                    if (i < values.Count)
                    {
                        value = values[i];
                    }

                    var tariffValue = new EnergyValue(timeStampUTC, value, 1, tariff);

                    _energyValuesMap.Add(new List<EnergyValue>() { tariffValue });
                }

            }
            base.InitData();
        }
    }
}
