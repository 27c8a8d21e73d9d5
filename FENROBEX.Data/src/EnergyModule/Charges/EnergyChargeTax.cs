/*
 * Computes tax cost on top of other charges. For each slot in the window it resolves one group
 * index and one category key. Then, for every untaxed charge, it adds that charge's slot cost
 * times the tax tariff's price at local time. Keys carry the currency symbol, and tariff grouping
 * and pivoting use the tax's own tariff rather than the tariffs of the underlying charges.
 * Measurement aggregation is not supported, and InitData only marks the charge ready because
 * nothing is computed up front.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.EnergyModule.Enums;
using FENROBEX.Data.EnergyModule.Utils;
using FENROBEX.Data.TOU.Item;
using TelroLor;

namespace FENROBEX.Data.EnergyModule.Charges
{
    internal class EnergyChargeTax : EnergyCharge
    {
        /// <summary>
        /// Charges whose per-slot costs form the tax base. The caller supplies them, and they are
        /// read on every cost aggregation.
        /// </summary>
        private List<EnergyCharge> _noTaxCharges;

        internal EnergyChargeTax(List<EnergyCharge> noTaxCharges)
        {
            _noTaxCharges = noTaxCharges;
        }

        protected ChargeTaxData TaxCharge => this.Data.ChargeData as ChargeTaxData;

        public override void CaculateMeasurementAggregation(ref EnergyGroupingObject groupingObject, PQZDateTime startTimeUTC, PQZDateTime endTimeUTC, bool includeTariffPrice)
        {
            // A tax has only a cost view, so measurement aggregation throws.
            throw new NotImplementedException();
        }

        public override void CaculateCostAggregation(ref EnergyGroupingObject groupingObject, PQZDateTime startTimeUTC, PQZDateTime endTimeUTC, bool includeTariffPrice)
        {
            TariffData tariff = TaxCharge.Tariff;
            EnergyChargeData.TimeObject.GetStartEndResolutionIndex(out int startIndex, out int endIndex, startTimeUTC, endTimeUTC);
            PQZDateTime billingStartTimeUTC = EnergyChargeData.TimeObject.BillingsStartPeriodTime;
            for (int i = startIndex; i < endIndex; i++)
            {
                PQZDateTime timeStampUTC = EnergyChargeData.TimeObject.GetTime(i);
                PQZDateTime localTime = LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(timeStampUTC);

                int groupingIdex = -1;
                double value = 0;
                string groupColor = string.Empty;
                CategoryBase groupingObjectKey = null;

                Tuple<Guid, int, string> tuple = null;

                switch (groupingObject.GroupBy)
                {
                    case GroupingType.Time:
                        groupingIdex = groupingObject.GetGroupIndex(timeStampUTC);
                        break;
                    case GroupingType.Tariff:
                        // Tariff grouping always uses the tax tariff, so all tax cost lands in one
                        // group.
                        tuple = new Tuple<Guid, int, string>(Billing.TouConfigurationID, tariff.ID, tariff.Name);
                        groupingIdex = groupingObject.GetGroupIndex(tuple);
                        break;
                    case GroupingType.Shifts:
                        ShiftData shiftData = null;
                        if (!Billing.Shifts.TryGetShift(localTime, out shiftData))
                        {
                            // Slots outside every shift are skipped.
                            continue;
                        }

                        tuple = new Tuple<Guid, int, string>(Billing.TouConfigurationID, shiftData.ID, shiftData.Name);
                        groupingIdex = groupingObject.GetGroupIndex(tuple);
                        break;
                    case GroupingType.Feeder:
                        tuple = new Tuple<Guid, int, string>(Feeder.ComponentID, (int)Feeder.FeederID, Feeder.GetFeederName());
                        groupingIdex = groupingObject.GetGroupIndex(tuple);
                        break;
                    case GroupingType.Charge:
                        tuple = new Tuple<Guid, int, string>(Billing.TouConfigurationID, Data.ID, Data.Name);
                        groupingIdex = groupingObject.GetGroupIndex(tuple);
                        break;
                }

                // Pivot modes with no case here, such as Time, and slots with no shift under the
                // Shifts pivot leave the key null, so the slot adds nothing.
                switch (groupingObject.PivotBy)
                {
                    case GroupingType.Feeder:
                        groupingObjectKey = new AggregationByFeeder(Feeder, CurrencySymbol);
                        break;
                    case GroupingType.Tariff:
                        PQZDateTime? additionalData = null;
                        if (includeTariffPrice)
                        {
                            additionalData = timeStampUTC;
                        }
                        // With includeTariffPrice set, the slot time is stored in the key; the key
                        // carries the TOU configuration ID and the tax tariff.
                        groupingObjectKey = new AggregationByTariff(Billing.TouConfigurationID, tariff, additionalData, CurrencySymbol);
                        groupColor = tariff.Color;
                        break;
                    case GroupingType.Shifts:
                        ShiftData shiftData = null;
                        if (Billing.Shifts.TryGetShift(localTime, out shiftData))
                        {
                            groupingObjectKey = new AggregationByShift(Billing.TouConfigurationID, shiftData.ID, shiftData.Name, CurrencySymbol);
                            groupColor = shiftData.Color;
                        }
                        break;
                    case GroupingType.Charge:
                        groupingObjectKey = new AggregationByCharge(Billing.TouConfigurationID, Data.ID, Data.Name, CurrencySymbol);
                        break;
                }

                if (groupingObjectKey != null)
                {
                    
                    foreach (EnergyCharge charge in _noTaxCharges)
                    {
                        double taxValue = charge.GetCost(timeStampUTC);
                        // The price comes from the tax tariff at the slot's local time. A charge
                        // costing 200 in the slot with a price of 0.17 adds 34.
                        double tarifPrice = tariff.GetPrice(localTime.DateTime);
                        value = taxValue * tarifPrice;
                        // Each untaxed charge adds its own Sum, so the group total is the sum of
                        // all their taxed costs.
                        groupingObject.Groups[groupingIdex].SetValue(groupingObjectKey, value, AggregationSetType.Sum);
                    }
                    // The colour is registered once per slot, and only when a key was built.
                    groupingObject.AddColorToCategory(groupingObjectKey, groupColor);
                }
            }
        }

        internal override void InitData()
        {
            IsInitialized = true;
        }
    }
}
