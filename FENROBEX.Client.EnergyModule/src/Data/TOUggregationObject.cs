/*
 * Adds up values per key (a Guid, int and string tuple) for either one timestamp or one grouping
 * key. One constructor sets TimeStamp and the other sets GroupedBy, so the property not set stays
 * null. Callers feed values through SetValue, which either sums them or keeps the largest per key,
 * or through AddToAggregation, which always sums. NaN inputs are skipped. Currency and the
 * currency flag are only stored.
 */
using FENROBEX.Client.EnergyModule.Data.Enums;
using FENROBEX.Data.Common.Values;
using System;
using System.Collections.Generic;
using System.Linq;
using TelroLor;

namespace FENROBEX.Client.EnergyModule.Data
{
    internal class TOUggregationObject
    {
        public TOUggregationObject(PQZDateTime timeStamp, bool isCurrency = false)
        {
            TimeStamp = timeStamp;
            Aggregations = new Dictionary<Tuple<Guid, int, string>, double>();
            IsCurrencyAggregations = isCurrency;
        }

        public TOUggregationObject(Tuple<Guid, int, string> groupedBy, bool isCurrency = false)
        {
            GroupedBy = groupedBy;
            Aggregations = new Dictionary<Tuple<Guid, int, string>, double>();
            IsCurrencyAggregations = isCurrency;
        }


        public Tuple<Guid, int, string> GroupedBy { get; private set; }
        public PQZDateTime TimeStamp { get; private set; }
        public string Currency { get; set; }
        public bool IsCurrencyAggregations { get; private set; }
        public Dictionary<Tuple<Guid, int, string>, double> Aggregations { get; set; }

        /// <summary>
        /// Only FENROBEXValue&lt;float&gt; inputs count; any other value type is ignored.
        /// </summary>
        internal void SetValue(Tuple<Guid, int, string> aggregationKey, BaseValue baseValue, SetValueMethod method)
        {
            var parsedValue = baseValue as FENROBEXValue<float>;
            if (parsedValue != null)
            {
                var sum = 0d;
                // A missing key leaves sum at 0, so the first Sum stores the value itself.
                Aggregations.TryGetValue(aggregationKey, out sum);
                var newValue = parsedValue.Value;
                // Any method other than Sum or MaxValue leaves Aggregations unchanged.
                switch (method)
                {
                    case (SetValueMethod.Sum):
                        Aggregations[aggregationKey] = sum + newValue;
                        break;
                    // Compares against 0 for a missing key, so a first value of -3 never creates
                    // the entry.
                    case (SetValueMethod.MaxValue):
                        if (sum < newValue)
                        {
                            Aggregations[aggregationKey] = newValue;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Scales the value by hourFactor before combining it, so 500 with a factor of 0.25 adds
        /// 125; the NaN check is made on the unscaled value.
        /// </summary>
        internal void SetValue(Tuple<Guid, int, string> aggregationKey, double baseValue, SetValueMethod method, double hourFactor = 1.0d)
        {
            if (!double.IsNaN(baseValue))
            {
                var sum = 0d;
                Aggregations.TryGetValue(aggregationKey, out sum);
                var newValue = baseValue * hourFactor;
                switch (method)
                {
                    case (SetValueMethod.Sum):
                        Aggregations[aggregationKey] = sum + newValue;
                        break;
                    // As in the float overload, a missing key counts as 0, so only a positive
                    // scaled value creates the entry.
                    case (SetValueMethod.MaxValue):
                        if (sum < newValue)
                        {
                            Aggregations[aggregationKey] = newValue;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Always adds to the running total per key, starting from 0 for a new key; NaN is ignored.
        /// </summary>
        internal void AddToAggregation(Tuple<Guid, int, string> aggregationKey, double value)
        {
            if (!double.IsNaN(value))
            {
                var sum = 0d;
                Aggregations.TryGetValue(aggregationKey, out sum);
                Aggregations[aggregationKey] = sum + value;
            }
        }
    }
}
