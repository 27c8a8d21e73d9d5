/*
 * Pairs a BaseValue with the time it was last fetched.
 */
using FENROBEX.Data.Common.Values;
using System;

namespace FENROBEX.FastModbusGateway
{
    public class FetchParameter
    {
        public BaseValue baseValue { get; set; }
        public DateTime lastFetchedTime { get; set; }

        public FetchParameter(BaseValue baseValue)
        {
            this.baseValue = baseValue;
            // MinValue makes a new entry older than any real fetch time.
            lastFetchedTime = DateTime.MinValue;
        }

    }
}
