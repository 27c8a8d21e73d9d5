/*
 * Builds demand-charge values. For each local day or billing month that has a step list, it finds
 * the highest measured value in that period. That one peak is then spread over every slot up to
 * the period end as a weighted EnergyValue, priced by the tariff of the step the peak falls in.
 * Slots without a step list get an empty list. For measurement aggregation, the override keeps the
 * highest raw value per group instead of a sum.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.EnergyModule.Enums;
using FENROBEX.Data.EnergyModule.Utils;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Data.TOU.Item;
using TelroLor;

namespace FENROBEX.Data.EnergyModule.Charges
{
    internal class EnergyChargeDemand : EnergyChargeCommonCalculation
    {
        internal EnergyChargeDemand()
        {

        }

        private ChargeDemandData DemandCharge => Data.ChargeData as ChargeDemandData;

        internal override void InitData()
        {
            if (IsInitialized)
            {
                return;
            }

            int billingDay = Billing.ConfigurationCollection.BillingDay;
            EnergyChargeData.TimeObject.GetStartEndResolutionIndex(out int startIndex, out int endIndex);
            PQZDateTime billingStartTimeUTC = EnergyChargeData.TimeObject.BillingsStartPeriodTime;

            // The counter advances in the inner loop below, which runs to the index of the
            // period end, or by one slot when no step list applies.
            for (int i = startIndex; i < endIndex;)
            {
                PQZDateTime timeStampUTC = EnergyChargeData.TimeObject.GetTime(i);
                PQZDateTime localTime = LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(timeStampUTC);

                if (DemandCharge.TryGetStepsList(localTime, out List<RangeData> rangeDatas))
                {
                    List<EnergyStepObject> energySteps = EnergyCommonUtils.CreateEnergySteps(rangeDatas);

                    int multiply = 1;
                    double resValue = 1;
                    var maxDemand = new Tuple<PQZDateTime, double>(default, 0);

                    PQZDateTime startTime = default;
                    PQZDateTime endTime = default;
                    int demandSteps;
                    switch (DemandCharge.DemandCalculation)
                    {
                        case ChargeDemandCalcEnum.Day:
                            // Day period: runs from local midnight to the next local midnight,
                            // converted to UTC. A slot at 14:30 local on the 3rd covers the 3rd
                            // 00:00 to the 4th 00:00.
                            var day = new PQZDateTime(localTime.Year, localTime.Month, localTime.Day);
                            startTime = LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertToUTC(day);
                            endTime = LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertToUTC(day.AddDays(1));
                            multiply = 1;
                            break;
                        case ChargeDemandCalcEnum.Week:
                            // Week sets only the day multiplier of 7.
                            multiply = 7;
                            break;
                        case ChargeDemandCalcEnum.Month:
                            // Month period: starts at the billing-period start worked out from
                            // billingDay and runs one month. The multiplier is that period's
                            // number of days.
                            PQZDateTime localStartTime = EnergyTimeUtils.GetBillingLocalTimeStartDate(localTime, billingDay);
                            startTime = LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertToUTC(localStartTime);
                            endTime = LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertToUTC(localStartTime.AddMonths(1));
                            multiply = EnergyTimeUtils.GetNumberOfDaysInBillingPeriod(localTime, billingDay);
                            break;
                        default:
                            throw new NotImplementedException();
                    }
                    // Returns the peak value and the UTC time of its slot within the period
                    // window.
                    maxDemand = GetMaxDemand(startTime, endTime);
                    // Each slot's weight is 1 / (days × MEASUREMENT_TIME_UNITS). For a 30-day
                    // month this is 1 / (30 × MEASUREMENT_TIME_UNITS), and for a day it is 1 /
                    // MEASUREMENT_TIME_UNITS.
                    demandSteps = multiply * EnergyTimeUtils.MEASUREMENT_TIME_UNITS;
                    resValue = 1.0 / demandSteps;
                    // The step that contains the peak decides the tariff. If no step matches, the
                    // tariff stays null.
                    EnergyStepObject maxDemandStep = EnergyCommonUtils.GetMaxDemandStep(maxDemand.Item2, energySteps);
                    TariffData tariff = null;
                    if (maxDemandStep != null)
                    {
                        tariff = maxDemandStep.Tariff;
                    }

                    // Writes the same peak, with its own timestamp, into every slot up to the
                    // period end. i is left at that end, so the outer loop resumes with the next
                    // period.
                    int range = EnergyChargeData.TimeObject.GetIndex(endTime);
                    for (; i < range; i++)
                    {
                        var demand = new EnergyValue(maxDemand.Item1, maxDemand.Item2, resValue, tariff);
                        PQZDateTime date = EnergyChargeData.TimeObject.GetTime(i);
                        _energyValuesMap.Add(new List<EnergyValue>() { demand });
                    }
                }
                else
                {
                    // Adds one empty list for this slot and moves on by one slot; the common
                    // aggregation skips it through its count check.
                    _energyValuesMap.Add(new List<EnergyValue>());
                    i++;
                }
            }

            base.InitData();
        }

        protected override void AggregateTariffMeasurement(ref EnergyGroupingObject groupingObject, CategoryBase aggregationKey, List<int> groupIndex, EnergyValue value)
        {
            // Uses the raw Value with MaxValue, so a group reports the highest peak rather than
            // the sum of its weighted shares.
            groupingObject.Groups[groupIndex.First()].SetValue(aggregationKey, value.Value, AggregationSetType.MaxValue);
        }

        /// <summary>
        /// Scans the window for the largest value above 0. The result stays (default, 0) when no
        /// value is positive or no measurement falls in the window. Ties keep the earliest slot,
        /// because only a strictly larger value replaces the current peak.
        /// </summary>
        private Tuple<PQZDateTime, double> GetMaxDemand(PQZDateTime start, PQZDateTime end)
        {
            EnergyChargeData.TimeObject.GetStartEndResolutionIndex(out int startIndex, out int endIndex, start, end);
            PQZDateTime billingStartTimeUTC = EnergyChargeData.TimeObject.BillingsStartPeriodTime;
            var maxDemand = new Tuple<PQZDateTime, double>(default, 0);
            for (int i = startIndex; i < endIndex; i++)
            {
                if (i >= ParameterAndValues.Values.Count())
                {
                    break;
                }

                if (ParameterAndValues.Values[i] > maxDemand.Item2)
                {
                    maxDemand = new Tuple<PQZDateTime, double>(EnergyChargeData.TimeObject.GetTime(i), ParameterAndValues.Values[i]);
                }
            }
            return maxDemand;
        }
    }
}
