/*
 * Builds stepped consumption values. For each slot in the billing range that has a step list at
 * its local time, the slot's measured value is split across those steps, based on the consumption
 * already accumulated in the billing period. The running total resets at local midnight on the
 * billing day and grows by each counted slot's value. GetCost recomputes one slot's step costs
 * from the raw values.
 */
using FENROBEX.Data.EnergyModule.Utils;
using FENROBEX.Data.TOU.Item;
using TelroLor;
using System;
using System.Collections.Generic;

namespace FENROBEX.Data.EnergyModule.Charges
{
    internal class EnergyChargeConsumptionSteps : EnergyChargeConsumption
    {
        internal EnergyChargeConsumptionSteps()
        {
        }

        internal override void InitData()
        {
            if (IsInitialized)
            {
                return;
            }

            int billingDay = Billing.ConfigurationCollection.BillingDay;
            double accumulatedStart = 0;
            List<double> values = ParameterAndValues.Values;
            EnergyChargeData.TimeObject.GetStartEndResolutionIndex(out int startIndex, out int endIndex);
            PQZDateTime billingStartTimeUTC = EnergyChargeData.TimeObject.BillingsStartPeriodTime;
            for (int i = startIndex; i < endIndex; i++)
            {
                // Stops once the measurements run out, so later slots get no entry.
                if (i >= values.Count)
                {
                    break;
                }

                PQZDateTime timeStampUTC = EnergyChargeData.TimeObject.GetTime(i);
                PQZDateTime localTime = LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(timeStampUTC);

                // Resets only on the slot that starts exactly at 00:00 local on the billing day.
                // With billing day 15, the slot at 00:00 on the 15th starts its step split from 0
                // again.
                if (localTime.Day == billingDay && localTime.Hour == 0 && localTime.Minute == 0)
                {
                    accumulatedStart = 0;
                }

                if (ConsumptionCharge.TryGetStepsList(localTime, out List<RangeData> rangeDatas))
                {
                    List<EnergyStepObject> steps = EnergyCommonUtils.CreateEnergySteps(rangeDatas);
                    double value = 0;
                    if (i < values.Count)
                    {
                        value = values[i];
                    }

                    // accumulatedStart is the total before this slot, so the split knows where
                    // this slot's consumption begins in the steps. It grows only after the entry
                    // is added. Slots without a step list add neither an entry nor consumption.
                    _energyValuesMap.Add(EnergyCommonUtils.GetEnergyValuesPerStep(timeStampUTC, value, accumulatedStart, steps));
                    accumulatedStart += value;
                }
            }

            base.InitData();
        }

        internal double GetCost(double accumulatedTill, double value, PQZDateTime timeUTCStamp)
        {
            double cost = 0;
            if (!ConsumptionCharge.TryGetStepsList(LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(timeUTCStamp), out List<RangeData> rangeDatas))
            {
                return cost;
            }

            List<EnergyStepObject> steps = EnergyCommonUtils.CreateEnergySteps(rangeDatas);

            int timeRange = EnergyChargeData.TimeObject.GetIndex(timeUTCStamp);
            // The slot's value is read again from ParameterAndValues at the stamp's slot index,
            // and the costs of its step shares are summed.
            foreach (EnergyValue energyValue in EnergyCommonUtils.GetEnergyValuesPerStep(timeUTCStamp, ParameterAndValues.Values[timeRange], accumulatedTill, steps))
            {
                cost += energyValue.GetCost();
            }

            return cost;
        }
    }
}
