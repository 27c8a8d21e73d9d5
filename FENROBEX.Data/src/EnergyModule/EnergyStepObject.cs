/*
 * Defines a value range with a weight and a tariff, along with a test of whether a value falls in
 * that range.
 */
using FENROBEX.Data.TOU.Item;
using System;

namespace FENROBEX.Data.EnergyModule
{
    public class EnergyStepObject : IEquatable<EnergyStepObject>
    {
        internal Double From { get; }
        internal Double? To { get; }
        internal Int32 Weight { get; }
        internal TariffData Tariff { get; }

        public EnergyStepObject(Double from, Double? to, Int32 weight, TariffData tariff)
        {
            From = from;
            To = to;
            Weight = weight;
            Tariff = tariff;
        }

        public bool Equals(EnergyStepObject other)
        {
            // Bounds and weight must be equal before the comparison defers to the tariff's own
            // Equals.
            if (From == other.From && To == other.To && Weight == other.Weight)
            {
                return Tariff.Equals(other.Tariff);
            }
            return false;
        }

        /// <summary>
        /// From is inclusive and To exclusive, and a missing To leaves the range open above. NaN is
        /// never in range. With From 0 and To 100, the values 0 and 99.9 pass but 100 fails.
        /// </summary>
        internal Boolean InRange(Double value)
        {
            if (Double.IsNaN(value))
            {
                return false;
            }
            if (To.HasValue)
            {
                if (value >= From)
                {
                    return To.Value > value;
                }
                return false;
            }
            return value >= From;
        }
    }
}
