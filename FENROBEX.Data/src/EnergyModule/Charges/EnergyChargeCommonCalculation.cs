/*
 * Shared base for charges whose values are computed up front and stored per time slot. Derived
 * classes fill _energyValuesMap in InitData. The aggregation, cost and lookup methods then read it
 * back through TryGetValues. Both public aggregation entry points run CalculateAggregation, which
 * either sums weighted values tagged with Units or sums costs tagged with CurrencySymbol. For each
 * slot in the requested window it works out one or more group indexes from the grouping mode,
 * builds a category key from the pivot mode, and adds the slot's values into those groups. If the
 * map is still empty, TryGetValues fails for every slot and nothing is added.
 */
using FENROBEX.Data.EnergyModule.Enums;
using FENROBEX.Data.EnergyModule.Utils;
using FENROBEX.Data.TOU.Item;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;
namespace FENROBEX.Data.EnergyModule.Charges
{
    internal abstract class EnergyChargeCommonCalculation : EnergyCharge
    {
        /// <summary>
        /// The outer index is the slot index from TimeObject.GetIndex, and each inner list holds
        /// that slot's EnergyValue entries, such as one per step or a single tariff value.
        /// Subclasses append lists in slot order during InitData.
        /// </summary>
        protected List<List<EnergyValue>> _energyValuesMap;

        public EnergyChargeCommonCalculation()
        {
            _energyValuesMap = new List<List<EnergyValue>>();
        }

        public override void CaculateMeasurementAggregation(ref EnergyGroupingObject groupingObject, PQZDateTime startUtcTime, PQZDateTime endUtcTime, bool includeTariffPrice = false)
        {
            // Measurement path: sums WeightedValue, or the subclass hook for the Tariff pivot, and
            // tags keys with Units.
            CalculateAggregation(groupingObject, startUtcTime, endUtcTime, false, includeTariffPrice);
        }

        public override void CaculateCostAggregation(ref EnergyGroupingObject groupingObject, PQZDateTime startUtcTime, PQZDateTime endUtcTime, bool includeTariffPrice = false)
        {
            // Cost path: sums EnergyValue.GetCost() and tags keys with CurrencySymbol.
            CalculateAggregation(groupingObject, startUtcTime, endUtcTime, true, includeTariffPrice);
        }

        /// <summary>
        /// Skips a slot when the Shifts grouping finds no shift at that local time, or when the
        /// Tariff grouping or Tariff pivot finds no stored values. includeTariffPrice only affects
        /// the Tariff pivot key.
        /// </summary>
        protected virtual void CalculateAggregation(EnergyGroupingObject groupingObject, PQZDateTime startUtcTime, PQZDateTime endUtcTime, bool isCostAggregation, bool includeTariffPrice)
        {
            string valueUnits = string.Empty;
            if (isCostAggregation)
            {
                valueUnits = CurrencySymbol;
            }
            else
            {
                valueUnits = Units;
            }

            // Turns the UTC window into slot indexes; the loop visits startIndex up to endIndex -
            // 1.
            EnergyChargeData.TimeObject.GetStartEndResolutionIndex(out int startIndex, out int endIndex, startUtcTime, endUtcTime);
            PQZDateTime billingStartTimeUTC = EnergyChargeData.TimeObject.BillingsStartPeriodTime;
            List<int> groupingIdexes = new List<int>();
            for (int i = startIndex; i < endIndex; i++)
            {
                PQZDateTime timeStampUTC = EnergyChargeData.TimeObject.GetTime(i);
                // Shifts are looked up by local time, while group and value lookups use the UTC
                // stamp.
                PQZDateTime timestampLocalTime = LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(timeStampUTC);

                // The list is reused across slots, so it is cleared here; otherwise indexes from
                // earlier slots would be applied to this slot's values.
                groupingIdexes.Clear();

                CategoryBase groupingObjectKey = null;
                string groupColor = string.Empty;
                Tuple<Guid, int, string> groupKey = null;

                List<EnergyValue> values;
                switch (groupingObject.GroupBy)
                {
                    case GroupingType.Time:
                        groupingIdexes.Add(groupingObject.GetGroupIndex(timeStampUTC));
                        break;
                    case GroupingType.Tariff:
                        // Tariff grouping adds one group index per stored value, in value order. A
                        // two-step slot therefore yields two indexes, which the writes below pair
                        // with values by position.
                        if (!TryGetValues(timeStampUTC, out var groupValues))
                        {
                            continue;
                        }
                        foreach (EnergyValue value in groupValues)
                        {
                            groupKey = new Tuple<Guid, int, string>(Billing.TouConfigurationID, value.Tariff.ID, value.Tariff.Name);
                            groupingIdexes.Add(groupingObject.GetGroupIndex(groupKey));
                        }
                        break;
                    case GroupingType.Shifts:
                        ShiftData shiftData = null;
                        // A slot outside every shift belongs to no group and adds nothing.
                        if (!Billing.Shifts.TryGetShift(timestampLocalTime, out shiftData))
                        {
                            continue;
                        }

                        groupKey = new Tuple<Guid, int, string>(Billing.TouConfigurationID, shiftData.ID, shiftData.Name);
                        groupingIdexes.Add(groupingObject.GetGroupIndex(groupKey));
                        break;
                    case GroupingType.Feeder:
                        // Feeder and Charge grouping put every slot into the same single group.
                        groupKey = new Tuple<Guid, int, string>(Feeder.ComponentID, (int)Feeder.FeederID, Feeder.GetFeederName());
                        groupingIdexes.Add(groupingObject.GetGroupIndex(groupKey));
                        break;
                    case GroupingType.Charge:
                        groupKey = new Tuple<Guid, int, string>(Billing.TouConfigurationID, Data.ID, Data.Name);
                        groupingIdexes.Add(groupingObject.GetGroupIndex(groupKey));
                        break;
                    default:
                        throw new NotImplementedException();
                }

                switch (groupingObject.PivotBy)
                {
                    // Tariff pivot writes every value under its own tariff key and then continues
                    // straight to the next slot, so the shared write and colour step below is
                    // never reached for it. Each value uses the group index at its own position.
                    case GroupingType.Tariff:
                        {
                            if (!TryGetValues(timeStampUTC, out values))
                            {
                                continue;
                            }

                            int valuePosition = 0;
                            foreach (EnergyValue value in values)
                            {
                                // Math.Min clamps to the last index. With one index every value
                                // lands in that group: three step values with indexes [4] all go
                                // to group 4. With indexes [4, 7], the first value goes to 4 and
                                // the second and third go to 7.
                                int valueGroupIndex = groupingIdexes[Math.Min(valuePosition++, groupingIdexes.Count - 1)];
                                TariffData tariffData = value.Tariff;
                                PQZDateTime? additionalData = null;
                                if (includeTariffPrice)
                                {
                                    additionalData = timeStampUTC;
                                }
                                // When includeTariffPrice is set, the slot's UTC time is stored in
                                // the key as additional data; otherwise it is null.
                                groupingObjectKey = new AggregationByTariff(BillingID, tariffData, additionalData, valueUnits);
                                double aggregationValue = value.WeightedValue;
                                if (isCostAggregation)
                                {
                                    aggregationValue = value.GetCost();
                                    groupingObject.Groups[valueGroupIndex].SetValue(groupingObjectKey, aggregationValue, AggregationSetType.Sum);
                                }
                                else
                                {
                                    // Measurements go through the virtual hook. The base adds
                                    // WeightedValue, while EnergyChargeDemand keeps a maximum of
                                    // the raw value instead.
                                    AggregateTariffMeasurement(ref groupingObject, groupingObjectKey, new List<int> { valueGroupIndex }, value);
                                }
                              
                                groupingObject.AddColorToCategory(groupingObjectKey, tariffData.Color);
                            }
                            continue;
                        }
                    case GroupingType.Shifts:
                        ShiftData shift;
                        if (Billing.Shifts.TryGetShift(timestampLocalTime, out shift))
                        {
                            // When no shift covers the slot, the key stays null and the colour
                            // stays empty for the steps below.
                            groupingObjectKey = new AggregationByShift(BillingID, shift.ID, shift.Name, valueUnits);
                            groupColor = shift.Color;
                        }               
                        break;
                    case GroupingType.Feeder:
                        groupingObjectKey = new AggregationByFeeder(Feeder, valueUnits);
                        break;
                    case GroupingType.Charge:
                        groupingObjectKey = new AggregationByCharge(Billing.TouConfigurationID, Data.ID, Data.Name, valueUnits);
                        break;
                    default:
                        throw new NotImplementedException();
                }



                // Only the Shifts, Feeder and Charge pivots reach this point, because Tariff
                // continues and other modes throw. All of the slot's values are summed under the
                // single key built above.
                if (TryGetValues(timeStampUTC, out values))
                {   
                    // A slot can hold an empty list (EnergyChargeDemand stores one where no step
                    // list applies), and the count check skips it.
                    if ((values != null) && (values.Count > 0))
                    {

                        // Iterates over values: value j goes to group j. With a single group
                        // index every step or tariff value of that slot goes to that group.
                        for (int j = 0; j < values.Count; j++)
                        {
                            double value = values[j].WeightedValue;
                            if (isCostAggregation)
                            {
                                value = values[j].GetCost();
                            }

                            groupingObject.Groups[groupingIdexes[Math.Min(j, groupingIdexes.Count - 1)]].SetValue(groupingObjectKey, value, AggregationSetType.Sum);
                        }
                    }
                }
                // The colour is registered once per slot, even when no value was written.
                groupingObject.AddColorToCategory(groupingObjectKey, groupColor);
            }
        }

        /// <summary>
        /// Default measurement step: adds the value's weighted amount to the first listed group
        /// only.
        /// </summary>
        protected virtual void AggregateTariffMeasurement(ref EnergyGroupingObject groupingObject, CategoryBase aggregationKey, List<int> groupIndex, EnergyValue value)
        {
            groupingObject.Groups[groupIndex.First()].SetValue(aggregationKey, value.WeightedValue, AggregationSetType.Sum);
        }

        /// <summary>
        /// Maps the UTC stamp to a slot index and returns that slot's stored list. It returns
        /// false, with values null, when the map is empty or the index falls outside it. The list
        /// returned is the one held in the map, so changes made by a caller alter the map.
        /// </summary>
        public virtual bool TryGetValues(PQZDateTime timeStampUTC, out List<EnergyValue> values)
        {
            values = null;
            if (_energyValuesMap.Count == 0)
            {
                return false;
            }

            int timeRange = EnergyChargeData.TimeObject.GetIndex(timeStampUTC);

            values = null;

            if (timeRange < 0 || timeRange >= _energyValuesMap.Count)
            {
                return false;
            }

            values = _energyValuesMap[timeRange];

            return true;
        }

        /// <summary>
        /// Slot cost is the sum of GetCost over the slot's values, or 0 when the slot has no entry.
        /// For example, step values costing 1.5 and 0.5 give 2.0. EnergyChargeTax calls this on
        /// each untaxed charge.
        /// </summary>
        public override double GetCost(PQZDateTime timeStampUtc)
        {
            double cost = 0;

            if (TryGetValues(timeStampUtc, out List<EnergyValue> values))
            {
                foreach (EnergyValue value in values)
                {
                    cost += value.GetCost();
                }
            }

            return cost;
        }

        /// <summary>
        /// Base initialisation only marks the charge ready; derived classes fill the map first and
        /// then call this.
        /// </summary>
        internal override void InitData()
        {
            IsInitialized = true;
        }

        /// <summary>
        /// Returns the same result and the same stored list as TryGetValues.
        /// </summary>
        internal bool TryGetEnergyValues(PQZDateTime timeStampUtc, out List<EnergyValue> energyValuesMap)
        {
            energyValuesMap = null;
            if (TryGetValues(timeStampUtc, out energyValuesMap))
            {
                return true;
            }

            return false;
        }
    }
}
