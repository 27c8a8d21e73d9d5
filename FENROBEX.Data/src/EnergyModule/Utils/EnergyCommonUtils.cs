/*
 * Helpers for the energy module: mapping charge units to measurement groups and groups to charge
 * types, turning tariff ranges into EnergyStepObject lists and splitting a reading across them,
 * and shaping an EnergyGroupingObject into chart series. The step helpers form a chain.
 * CreateEnergySteps builds scaled, shifted steps once, GetValueSteps picks the run of steps a
 * reading crosses, and GetEnergyValuesPerStep turns that run into weighted EnergyValue parts.
 * CreateKeys makes the aggregation keys that BuildSeries then looks up in each group's
 * Aggregations and in the grouping's ColorMap. All members are static, and the only state is the
 * public KILO and POWER fields.
 */
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.TOU;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Data.TOU.Item;
using FENROBEX.Logging;
using FENROBEX.Translator;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Data.EnergyModule.Utils
{
    public static class EnergyCommonUtils
    {
        /// <summary>
        /// Factor applied to every RangeData bound in CreateEnergySteps, so a bound of 5 becomes
        /// 5000 in step space. It is a writable public static, so changing it affects every later
        /// step list.
        /// </summary>
        public static double KILO = 1000;
        public static double POWER = 3;

        #region common conversions

        /// <summary>
        /// Maps a charge unit to the measurement group to read. Energy units go to the ENERGY
        /// groups and power units to the DEMAND groups. Any unit not listed falls back to
        /// ENERGYINACT, the same as KWh.
        /// </summary>
        public static Group ConvertEnergyUnitToMeasurementGroupParam(ChargeUnitsEnum unit)
        {
            switch (unit)
            {
                case ChargeUnitsEnum.KWh:
                    return Group.ENERGYINACT;
                case ChargeUnitsEnum.KVAh:
                    return Group.ENERGYAPP;
                case ChargeUnitsEnum.KVArh:
                    return Group.ENERGYINREA;
                case ChargeUnitsEnum.KW:
                    return Group.DEMANDINACT;
                case ChargeUnitsEnum.KVA:
                    return Group.DEMANDAPP;
                case ChargeUnitsEnum.KVAr:
                    return Group.DEMANDINREA;
                case ChargeUnitsEnum.PF:
                    return Group.PF;
                default:
                    return Group.ENERGYINACT;

            }
        }

        /// <summary>
        /// The three energy groups give Consumption and the three demand groups give Demand. Every
        /// other group, PF included, gives null.
        /// </summary>
        public static ChargeTypeEnum? ConvertParameterToChargeType(Group group)
        {
            switch (group)
            {
                case Group.ENERGYINACT:
                case Group.ENERGYAPP:
                case Group.ENERGYINREA:
                    return ChargeTypeEnum.Consumption;
                case Group.DEMANDINACT:
                case Group.DEMANDAPP:
                case Group.DEMANDINREA:
                    return ChargeTypeEnum.Demand;
            }

            return null;

        }

        #endregion common conversions

        #region steps calculation

        /// <summary>
        /// Scales each range bound by KILO and shifts it up by maxDemand, the size of the first
        /// range's negative start, so the lowest bound lands at zero. Ranges below zero get weight
        /// -1. Example with KILO 1000 and ranges [-5,0], [0,10], [10,open]: maxDemand is 5000 and
        /// the steps are (0,5000,-1), (5000,15000,1) and (15000,open,1). Only steps[0] is checked
        /// for a negative start, so the ranges are expected in ascending order.
        /// </summary>
        public static List<EnergyStepObject> CreateEnergySteps(List<RangeData> steps)
        {
            List<EnergyStepObject> energysteps = new List<EnergyStepObject>();
            if (steps.Count == 0)
            {
                return energysteps;
            }
            double maxDemand = 0;
            if (steps[0].From < 0)
            {
                maxDemand = Math.Abs((double)steps[0].From) * KILO;
            }

            double from = 0;

            foreach (RangeData item in steps)
            {
                from = (double)item.From * KILO;
                int weight = 1;
                double? to;


                if (item.From < 0) //Steps in negative range
                {
                    // An open end runs past zero, so the range is split at maxDemand, the shifted
                    // zero, and its positive part stays open.
                    if (item.To == null) //  -inf to
                    {
                        energysteps.Add(new EnergyStepObject(from + maxDemand, maxDemand, -1, item.Tariff));
                        from = maxDemand;
                        to = null;
                    }
                    else if (item.To <= 0) //Steps negative range equal/lower to zero
                    {
                        from += maxDemand;
                        to = (double)item.To * KILO + maxDemand;
                        weight = -1;
                    }
                    else if (item.To > 0) //Steps negative range higher then zero, need to separate ranges
                    {
                        energysteps.Add(new EnergyStepObject(from + maxDemand, maxDemand, -1, item.Tariff));
                        from = maxDemand;
                        to = (double)item.To * KILO + maxDemand;
                    }
                    else
                    {
                        to = null;
                    }
                }
                else //Steps in positive range and zero
                {
                    from += maxDemand;

                    if (item.To != null)
                    {
                        to = (double)item.To * KILO + maxDemand;
                    }
                    else
                    {
                        to = null;
                    }
                }

                // In the split cases this is the positive part, which starts at maxDemand with
                // weight 1.
                energysteps.Add(new EnergyStepObject(from, to, weight, item.Tariff));
            }
            return energysteps;
        }

        /// <summary>
        /// Splits one reading over the run from GetValueSteps. A single step takes the whole
        /// reading, and middle steps take their full width. The first step takes its To minus the
        /// accumulation, and the last takes what reaches past its From. Example with steps (0,5000)
        /// and (5000,15000), accumulation 4000 and reading 3000: first part 5000 - 4000 = 1000,
        /// last part 4000 + 3000 - 5000 = 2000, which adds back to 3000. An empty run gives an
        /// empty list.
        /// </summary>
        public static List<EnergyValue> GetEnergyValuesPerStep(PQZDateTime timeUTCStamp, double measurementValue, double accumulation, List<EnergyStepObject> energySteps)
        {
            List<EnergyStepObject> valueSteps = GetValueSteps(measurementValue, accumulation, energySteps);

            List<EnergyValue> energyValues = new List<EnergyValue>();
            foreach (var step in valueSteps)
            {
                double from = step.From;
                double energyVal = 0;

                var tariff = step?.Tariff;

                if (step != null)
                {
                    if (valueSteps.Count == 1) //Value is in one step region
                    {
                        energyVal = measurementValue;
                    }
                    else if (step == valueSteps.First()) //First step
                    {
                        energyVal = (double)step.To - accumulation;
                    }
                    else if (step == valueSteps.Last()) //Last step
                    {
                        energyVal = accumulation + measurementValue - from;
                    }
                    else //inbetween steps- "ideal step"
                    {
                        energyVal = (double)step.To - from;
                    }

                    EnergyValue energyValue = new EnergyValue(timeUTCStamp, energyVal, step.Weight, tariff);
                    energyValues.Add(energyValue);
                }

            }
            return energyValues;
        }


        /// <summary>
        /// Returns the consecutive steps from the one holding accumulatedTill to the one holding
        /// accumulatedTill + val, as judged by each step's InRange. If either end is not found the
        /// result is empty.
        /// </summary>
        public static List<EnergyStepObject> GetValueSteps(double val, double accumulatedTill, List<EnergyStepObject> energySteps)
        {
            List<EnergyStepObject> steps = new List<EnergyStepObject>();
            int initilalIndex = -1;
            int lastIndex = -1;
            // With no accumulation, the steps from zero up to the one holding the value are used.
            if (accumulatedTill == 0)
            {
                initilalIndex = lastIndex = energySteps.FindIndex(x => x.InRange(val));
                int zeroIndex = energySteps.FindIndex(x => x.InRange(0));
                // When no step holds zero, the start stays at the value's own step.
                if (zeroIndex != -1)
                {
                    initilalIndex = zeroIndex;
                }
            }
            else
            {
                initilalIndex = energySteps.FindIndex(x => x.InRange(accumulatedTill));
                lastIndex = energySteps.FindIndex(x => x.InRange(accumulatedTill + val));
            }

            if (initilalIndex == -1 || lastIndex == -1)
            {
                return steps;
            }

            for (int i = initilalIndex; i <= lastIndex; i++)
            {
                steps.Add(energySteps[i]);
            }

            return steps;
        }
        #endregion steps calculation

        #region series building

        /// <summary>
        /// Makes one series per key, with one value per group in grouping.Groups order so that
        /// values line up with the axis entries. A group lacking the key contributes 0, and a
        /// series whose values are all zero is dropped. With no groups the result is empty.
        /// </summary>
        public static List<SeriesBase> BuildSeries(EnergyGroupingObject grouping, List<CategoryBase> keys)
        {
            List<SeriesBase> result = new List<SeriesBase>();
            if (grouping.Groups.Count > 0)
            {
                foreach (var key in keys)
                {
                    SeriesBase series = null;

                    // Time grouping gives a date axis from each TimeGroupingObject's TimeStamp,
                    // and every other grouping gives labels from each CategoryGroupingObject's
                    // Category.Item3. A group of the other kind yields a default time or an empty
                    // label, which keeps positions aligned.
                    switch (grouping.GroupBy)
                    {
                        case GroupingType.Time:
                            series = new SeriesDateTime { TimeStamps = grouping.Groups.Select(x => (x as TimeGroupingObject) == null ? default : (x as TimeGroupingObject).TimeStamp).ToList() };
                            break;
                        case GroupingType.Tariff:
                        case GroupingType.Shifts:
                        case GroupingType.Feeder:
                        case GroupingType.Charge:
                        default:
                            series = new SeriesCategory { Labels = grouping.Groups.Select(x => (x as CategoryGroupingObject) == null ? string.Empty : (x as CategoryGroupingObject).Category.Item3).ToList() };
                            break;
                    }

                    series.Name = key.Name;
                    // The key's units are used only when the new series has none.
                    if (string.IsNullOrEmpty(series.Units) && !string.IsNullOrEmpty(key.Units))
                    {
                        series.Units = key.Units;
                    }

                    string sColor = string.Empty;
                    // Keys without a ColorMap entry leave Color unset here.
                    if (grouping.ColorMap.TryGetValue(key, out sColor))
                    {
                        series.Color = sColor;
                    }

                    foreach (GroupingBaseObject group in grouping.Groups)
                    {
                        double val = 0;
                        if (group.Aggregations.TryGetValue(key, out val))
                        {
                            series.Values.Add(val);
                        }
                        else
                        {
                            series.Values.Add(0);
                        }
                    }

                    //Add only non zero values
                    if (series.Values.Any(x => x != 0))
                    {
                        result.Add(series);
                    }
                }
            }

            return result;
        }
        #endregion series building

        #region key creation

        /// <summary>
        /// Builds keys for each unit in unitsList, with units as the outer loop, according to
        /// grouping.PivotBy. Billings are the distinct AttachedBilling values of the feeders.
        /// Tariff keys pass a Contains check against duplicates, while shift, feeder and charge
        /// keys are added without it. A PivotBy value not listed adds no keys.
        /// </summary>
        public static List<CategoryBase> CreateKeys(EnergyGroupingObject grouping, List<string> unitsList, List<FeederEnergyObject> energyFeeders, bool isCost)
        {
            List<CategoryBase> keys = new List<CategoryBase>();
            List<TOUConfigurationData> billings = energyFeeders.Select(x => x.AttachedBilling).Distinct().ToList();
            CategoryBase key = null;

            foreach (string currentUnit in unitsList)
            {
                List<TariffData> tariffPercentages;

                switch (grouping.PivotBy)
                {
                    case GroupingType.Tariff: //Tariffs By charge

                        tariffPercentages = new List<TariffData>();

                        //Make keys
                        foreach (TOUConfigurationData bill in billings)
                        {
                            foreach (var tariff in bill.TariffCollection.Items)
                            {
                                //Since percentage tariff apears separate on cost- different calculation
                                if (tariff.Unit == TariffUnitType.Percentage)
                                {
                                    tariffPercentages.Add(tariff);
                                    continue;
                                }
                                key = new AggregationByTariff(bill.TouConfigurationID, tariff, null, currentUnit);
                                if (!keys.Contains(key))
                                {

                                    keys.Add(key);
                                }
                            }

                            // Percentage tariffs that were held back become keys only for cost
                            // output, and they come after the bill's other tariff keys.
                            if (isCost)
                            {
                                foreach (var tariff in tariffPercentages)
                                {
                                    key = new AggregationByTariff(bill.TouConfigurationID, tariff, null, currentUnit);
                                    if (!keys.Contains(key))
                                    {
                                        keys.Add(key);
                                    }
                                }
                            }
                        }
                        break;
                    case GroupingType.Shifts:

                        foreach (TOUConfigurationData bill in billings)
                        {
                            foreach (var shift in bill.Shifts.Items)
                            {
                                key = new AggregationByShift(bill.TouConfigurationID, shift.ID, shift.Name, currentUnit);
                                keys.Add(key);
                            }
                        }

                        break;
                    case GroupingType.Feeder:
                        foreach (var feeder in energyFeeders)
                        {
                            key = new AggregationByFeeder(feeder.Feeder, currentUnit);
                            keys.Add(key);
                        }

                        break;
                    case GroupingType.Charge:

                        foreach (TOUConfigurationData bill in billings)
                        {
                            foreach (var charge in bill.ChargeCollection.Items)
                            {
                                key = new AggregationByCharge(bill.TouConfigurationID, charge.ID, charge.Name, currentUnit);
                                keys.Add(key);
                            }
                        }

                        break;
                    default:
                        break;
                }
            }
            return keys;
        }

        /// <summary>
        /// Returns the first step with From &lt;= maxDemand &lt; To, treating an open To as
        /// double.MaxValue, or null if none matches. With steps (0,5000) and (5000,15000), a
        /// maxDemand of 5000 falls in the second step.
        /// </summary>
        public static EnergyStepObject GetMaxDemandStep(double maxDemand, List<EnergyStepObject> energySteps)
        {

            foreach (var step in energySteps)
            {
                double to = double.MaxValue;

                if (step.To.HasValue)
                {
                    to = step.To.Value;
                }

                if (step.From <= maxDemand && maxDemand < to)
                {
                    return step;
                }
            }

            return null;
        }



        #endregion key creation

        #region ParameterDisplay
        /// <summary>
        /// Only network feeder parameters get a real name: their group description, plus a space
        /// and the phase description when showPhase is set. Any other parameter, null included,
        /// gives N/A.
        /// </summary>
        public static string GetParameterDisplayName(MeasurementParameterBase param, bool showPhase = false)
        {
            string group = string.Empty;

            if (param is FENROBEX.Data.Measurements.StandardParameter.NetworkFeederMeasurementParameter)
            {
                var paramFeeder = param as FENROBEX.Data.Measurements.StandardParameter.NetworkFeederMeasurementParameter;
                group += EnumHelper.Description(paramFeeder.Group);
                if (showPhase)
                {
                    group = group + " " + EnumHelper.Description(paramFeeder.Phase);
                }

            }
            else
            {
                group = "N/A";
            }


            return group;
        }

        #endregion

    }
}
