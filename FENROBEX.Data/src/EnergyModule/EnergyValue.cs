/*
 * Holds one timestamped energy reading with a weight and an optional tariff, and prices that
 * reading. A null reading is stored as 0.
 */
using FENROBEX.Data.EnergyModule.Utils;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.TOU.Item;
using TelroLor;
using System;

namespace FENROBEX.Data.EnergyModule
{
    public class EnergyValue
    {
        private Double _value;
        private double _weight;
        private PQZDateTime _timeStampUtc;
        internal Double PowerOfValue { get; set; } = EnergyCommonUtils.POWER;

        public EnergyValue(PQZDateTime timeStampUtc, Double? value, double weight, TariffData tariff = null)
        {
            if (value == null)
            {
                _value = 0;
            }
            else
            {
                _value = value.Value;
            }

            _weight = weight;
            _timeStampUtc = timeStampUtc;
            Tariff = tariff;
        }

        internal Double Value
        {
            get { return _value; }
        }

        internal Double WeightedValue
        {
            get { return (_value * _weight); }
        }

        internal Double Weight
        {
            get { return _weight; }
        }

        internal TariffData Tariff { get; private set; }

        internal Double GetCost()
        {
            // Cost is the weighted value divided by 10 to the PowerOfValue, multiplied by the
            // tariff price at the reading's local time; with no tariff the price is 0. For
            // example, value 2000, weight 0.5, power 3 and price 0.2 give 1000 / 1000 * 0.2 = 0.2.
            PQZDateTime localTime = LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(_timeStampUtc);
            Double price = 0;
            if (Tariff != null)
            {
                price = Tariff.GetPrice(localTime.DateTime);
            }
            return (WeightedValue / Math.Pow(10, PowerOfValue)) * price;
        }
    }
}
