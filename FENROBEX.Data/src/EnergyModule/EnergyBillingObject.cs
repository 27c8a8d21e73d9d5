/*
 * Builds the flat list of billing lines for a set of feeders and requested charges. The
 * constructor runs InitData at once. For each feeder, InitData prepares the charge map, finds each
 * requested charge by billing ID and charge ID, initialises it if needed, and collects the lines
 * from CreateEnergyBillingItems. That method splits the feeder's span into billing periods and
 * takes per-tariff costs and matching measured quantities for each period from the feeder. It
 * turns every cost aggregation into one EnergyBillingItem.
 */
using FENROBEX.Data.EnergyModule.Charges;
using FENROBEX.Data.EnergyModule.Utils;
using FENROBEX.Data.TOU;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Translator;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Data.EnergyModule
{
    public class EnergyBillingObject
    {
        public List<EnergyBillingItem> Items { get; private set; }
        private List<FeederEnergyObject> _energyFeeders;

        public TOUConfigurationData Billing
        {
            // Read from the first feeder only; null when no feeder list was passed.
            get { return _energyFeeders?.First().AttachedBilling; }
        }

        public EnergyBillingObject(List<FeederEnergyObject> energyFeeders, IEnumerable<Tuple<Guid, Int32>> chargesId)
        {
            _energyFeeders = energyFeeders;

            InitData(chargesId);
        }

        private void InitData(IEnumerable<Tuple<Guid, Int32>> chargesId)
        {
            Items = new List<EnergyBillingItem>();

            foreach (FeederEnergyObject energyFeeder in _energyFeeders)
            {
                energyFeeder.CreateChargeMap(chargesId);
                List<EnergyCharge> energyCharges = energyFeeder.GetEnergyCharges(chargesId);

                foreach (Tuple<Guid, Int32> id in chargesId)
                {
                    // Item1 is the billing ID and Item2 the charge ID. Ids with no matching charge
                    // on this feeder add no lines.
                    EnergyCharge enCharge = energyCharges.Find(x => x.ID == id.Item2 && x.BillingID == id.Item1);

                    if (enCharge != null)
                    {
                        // Charges are initialised only when not yet initialised, before their
                        // values are read.
                        if (!enCharge.IsInitialized)
                        {
                            enCharge.InitData();
                        }

                        Items.AddRange(CreateEnergyBillingItems(energyFeeder, enCharge));
                    }
                }
            }

            // GroupBy keeps the order in which each date first appears and the original order
            // inside a group. Lines for the same date from all feeders and charges therefore end
            // up together: dates A, B, A become A, A, B.
            Items = Items.GroupBy(x => x.BillingDate).SelectMany(x => x).ToList();
        }

        private List<EnergyBillingItem> CreateEnergyBillingItems(FeederEnergyObject energyFeeder, EnergyCharge enCharge)
        {
            List<EnergyBillingItem> items = new List<EnergyBillingItem>();
            // Start and end are converted from UTC to local time before the billing dates are
            // derived from the configured billing day.
            PQZDateTime startUTC = LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(energyFeeder.StartTimeUTC);
            PQZDateTime endUTC = LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(energyFeeder.EndTimeUTC);

            List<PQZDateTime> billingDatesUTC = EnergyTimeUtils.GetBillingDatesUTC(startUTC, endUTC, energyFeeder.AttachedBilling.ConfigurationCollection.BillingDay);

            // Restricts CalculateBillingCost below to this one charge.
            Tuple<Guid, Int32> carId = new Tuple<Guid, Int32>(enCharge.BillingID, enCharge.ID);
            PQZDateTime startTimef = energyFeeder.StartTimeUTC;
            // Each billing date closes a period that starts where the previous one ended, the
            // first starting at the feeder's start time. The end is capped at the feeder's end
            // time, so a billing date past it yields a period ending at EndTimeUTC.
            foreach (PQZDateTime timeX in billingDatesUTC)
            {
                PQZDateTime endf = energyFeeder.EndTimeUTC;
                if (timeX < endf)
                {
                    endf = timeX;
                }
                EnergyGroupingObject priceBilliing = energyFeeder.CalculateBillingCost(startTimef, endf, new List<Tuple<Guid, Int32>>() { carId });

                EnergyGroupingObject quantityBillilngGr = null;

                EnergyMeasurementParameterAndValues measAndValues = enCharge.ParameterAndValues;
                // Chooses the measurement grouping that supplies quantities. Consumption and
                // Demand map the parameter's measurement group to a charge type. Types other than
                // these, Penalties and Fix get no quantity grouping.
                switch (enCharge.Type)
                {
                    case ChargeTypeEnum.Consumption:
                    case ChargeTypeEnum.Demand:
                        ChargeTypeEnum? chargeType = EnergyCommonUtils.ConvertParameterToChargeType((measAndValues.MeasurementParameter as Measurements.StandardParameter.NetworkFeederMeasurementParameter).Group);
                        quantityBillilngGr = energyFeeder.CalculateBillingMeasurement(startTimef, endf, chargeType.Value);
                        break;
                    case ChargeTypeEnum.Penalties:
                        quantityBillilngGr = energyFeeder.CalculateBillingMeasurement(startTimef, endf, ChargeTypeEnum.Penalties);
                        break;
                    case ChargeTypeEnum.Fix:
                        quantityBillilngGr = energyFeeder.CalculateBillingMeasurement(startTimef, endf, ChargeTypeEnum.Fix);
                        break;
                    default:
                        quantityBillilngGr = null;
                        break;
                }

                foreach (GroupingBaseObject baseObj in priceBilliing.Groups)
                {
                    // The cost group is matched to the quantity group of the same category. The
                    // index is -1 when there is no quantity grouping, which leaves every quantity
                    // in this group null.
                    Int32 indexInMeasurementQuantity = quantityBillilngGr != null ?
                                                       quantityBillilngGr.GetGroupIndex((baseObj as CategoryGroupingObject)?.Category) : -1;

                    foreach (var item in ((baseObj as GroupingBaseObject).Aggregations))
                    {
                        AggregationByTariff aggregationByTariff = item.Key as AggregationByTariff;

                        TOU.Item.TariffData tariff = null;
                        Double? quantityValue = null;

                        // The tariff is resolved only when the aggregation belongs to the feeder's
                        // attached TOU configuration. Otherwise the line carries a null tariff but
                        // still keeps the aggregation's price.
                        if (aggregationByTariff.BillilngID == energyFeeder.AttachedBilling.TouConfigurationID)
                        {
                            tariff = energyFeeder.AttachedBilling.TariffCollection.Find(aggregationByTariff.TariffID);
                        }

                        if (indexInMeasurementQuantity > -1)
                        {
                            quantityValue = quantityBillilngGr.Groups[indexInMeasurementQuantity].GetValue(aggregationByTariff);
                        }

                        EnergyBillingValue quantity = null;
                        if (quantityValue.HasValue)
                        {
                            string unite = enCharge.Units;
                            if (enCharge.ParameterAndValues != null)
                            {
                                Measurements.StandardParameter.NetworkFeederMeasurementParameter parameter = (enCharge.ParameterAndValues.MeasurementParameter as Measurements.StandardParameter.NetworkFeederMeasurementParameter);
                                if (parameter != null)
                                {
                                    // For power-factor parameters the raw value v becomes 1 - |v|,
                                    // rounded to six places through a Single, and the unit follows
                                    // the sign rule. For example, v = 0.2 gives 0.8 CAP, v = -0.2
                                    // gives 0.8 IND, v = -1.2 gives -0.2 CAP and v = 1.3 gives
                                    // -0.3 IND.
                                    if (parameter.Group == Measurements.Enums.Group.PF)
                                    {
                                        Double sign = quantityValue.Value;
                                        quantityValue = 1d - Math.Abs(quantityValue.Value);
                                        quantityValue = (Single)Math.Round(quantityValue.Value, 6);
                                        if (sign < -1d || sign < 1d && sign > 0d)
                                        {
                                            //capaciative
                                            unite = TranslationManager.Instance.TranslateOrSetDefault("Common_UnitsEnum_Cap", "CAP");
                                        }
                                        else
                                        {
                                            //inductive
                                            unite = TranslationManager.Instance.TranslateOrSetDefault("Common_UnitsEnum_Ind", "IND");
                                        }
                                    }
                                }
                            }
                            quantity = new EnergyBillingValue(quantityValue.Value, unite);
                        }

                        EnergyBillingValue cost = new EnergyBillingValue(item.Value, enCharge.CurrencySymbol);

                        // Each line is stamped with the billing date that closes its period, not
                        // the period's start.
                        EnergyBillingItem enItem = new EnergyBillingItem(timeX, energyFeeder.Feeder, enCharge.Data,
                                                             new Tuple<TOU.Item.TariffData, double>(tariff, aggregationByTariff.Price), quantity, cost);

                        items.Add(enItem);
                    }
                }

                startTimef = endf;
            }

            return items;
        }
    }
}
