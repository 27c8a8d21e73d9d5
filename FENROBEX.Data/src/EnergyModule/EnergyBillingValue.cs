/*
 * Holds a billing amount together with its unit or currency label.
 */
using System;

namespace FENROBEX.Data.EnergyModule
{
    public class EnergyBillingValue : IEquatable<EnergyBillingValue>
    {
        public EnergyBillingValue(Double val, String name)
        {
            Value = val;
            Name = name;
        }

        public Double Value { get; }
        public String Name { get; }

        public bool Equals(EnergyBillingValue other)
        {
            // Names must match exactly; values within 0.0001 count as equal, so 2.00005 equals
            // 2.0.
            return Name == other.Name && Math.Abs(Value - other.Value) <= 0.0001;
        }
    }
}
