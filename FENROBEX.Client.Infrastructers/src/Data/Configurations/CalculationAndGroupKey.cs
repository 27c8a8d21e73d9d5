/*
 * Key that pairs a CalculationBase with a group string so the pair can be compared and hashed as
 * one value, for example as a dictionary key.
 */
using System;
using FENROBEX.Data.Measurements.Enums;

namespace FENROBEX.Client.Infrastructers.Data.Configurations
{
    public class CalculationAndGroupKey : IEquatable<CalculationAndGroupKey>
    {
        public CalculationAndGroupKey(CalculationBase cb, String group)
        {
            Calc = cb;
            Group = group;
        }
        public CalculationBase Calc
        {
            get; set;
        }

        public String Group
        {
            get; set;
        }
        
        /// <summary>
        /// Two keys are equal only when both the group strings and the calculations match; a null
        /// argument is never equal.
        /// </summary>
        public bool Equals(CalculationAndGroupKey other)
        {
            if (other == null)
            {
                return false;
            }

            return (Group==other.Group && Calc == other.Calc);
        }

        /// <summary>
        /// XOR of the two member hashes, so keys that Equals treats as equal produce the same hash.
        /// </summary>
        public override int GetHashCode()
        {
            return Calc.GetHashCode() ^ Group.GetHashCode();
        }
    }
}
