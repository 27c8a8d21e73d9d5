/*
 * Builds one display row of a billing table, either from an EnergyBillingItem or from explicit
 * values, as for aggregate rows. A flag decides whether the item's quantity and cost go into the
 * main columns or the compared columns, so a row can carry either side of a comparison. The text
 * fields are set only in the constructors; the numeric columns stay settable afterwards.
 */
using FENROBEX.Data.EnergyModule;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Translator;

namespace FENROBEX.Client.EnergyModule.Data
{
    public class SimpleBillingRowData : BaseBillingRowData
    {
        /// <summary>
        /// Reads CostObj, Charge and Tariff directly, so the item must carry them; a null
        /// QuantityObj leaves the units and quantity null.
        /// </summary>
        public SimpleBillingRowData(EnergyBillingItem item, bool isCompared = false)
        {
            _billingItem = item;
            Currency = item.CostObj.Name;
            ChargeName = item.Charge.Name;
            TariffName = item.Tariff.Item1.Name;
            ChargeUnits = item.QuantityObj?.Name;
            if (!isCompared)
            {
                Quantity = item.QuantityObj?.Value;
                Total = item.CostObj.Value;
            }
            else
            {
                ComparedQuantity = item.QuantityObj?.Value;
                ComparedTotal = item.CostObj?.Value;
            }

            // The billing period shown runs from one month before BillingDate to the day before
            // it, each converted from UTC. Example: a BillingDate of 1 March gives 1 February to
            // 28 February in a non-leap year, before the offset is applied.
            var billingEnd = FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.UtcOffset
                                .ConvertFromUTC(_billingItem.BillingDate.AddDays(-1))
                                .ToString(EnergyDateTimeUtils.BillingDateForamtStr);
            var billingStart = FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.UtcOffset
                                .ConvertFromUTC(_billingItem.BillingDate.AddMonths(-1))
                                .ToString(EnergyDateTimeUtils.BillingDateForamtStr);
            this.BillingDate = billingStart + " - " + billingEnd;

            // Uses an empty string when the charge type has no description, then appends the units
            // in brackets when they exist, so units kWh add " [kWh]".
            ChargeType = _billingItem.Charge.ChargeType.Description() ?? "";
            if (!string.IsNullOrEmpty(ChargeUnits))
            {
                ChargeType += " [" + ChargeUnits + "]";
            }
        }

        /// <summary>
        /// Used for rows built from explicit values: null, or any value of -1 or less, leaves that
        /// column null, while 0 is kept. The aggregateRowStr text fills ChargeType, and BillingDate
        /// stays null on this path.
        /// </summary>
        public SimpleBillingRowData(string chargeName, string tariffName, string units, double? quantity, double? price, string aggregateRowStr = "", string cerrency = "", double? comparedQuantity = null, double? comparedPrice = null)
        {
            ChargeUnits = units;
            TariffName = tariffName;
            ChargeName = chargeName;
            ChargeType = aggregateRowStr;
            Currency = cerrency;
            if (price != null && price > -1)
            {
                Total = price;
            }
            if (comparedPrice != null && comparedPrice > -1)
            {
                ComparedTotal = comparedPrice.Value;
            }
            if (quantity != null && quantity > -1)
            {
                Quantity = quantity.Value;
            }
            if (comparedQuantity != null && comparedQuantity > -1)
            {
                ComparedQuantity = comparedQuantity.Value;
            }
        }


        /// <summary>
        /// Read only inside the first constructor, for the billing date and charge type.
        /// </summary>
        private EnergyBillingItem _billingItem;

        public string BillingDate { get; private set; }
        public string ChargeType { get; private set; }
        public string ChargeUnits { get; private set; }
        public string Currency { get; private set; }
        public string ChargeName { get; private set; }
        public string TariffName { get; private set; }
        public double? Quantity { get; set; }
        public double? ComparedQuantity { get; set; }
        public double? Total { get; set; }
        public double? ComparedTotal { get; set; }
    }
}
