/*
 * Compares RealTimeRequestInfo objects by identity, so two distinct instances with equal contents
 * stay separate keys in hashed collections such as dictionaries or sets.
 */
using FENROBEX.Modbus.Models;
using System.Collections.Generic;

namespace FENROBEX.FastModbusGateway
{
    internal class ReferenceCompare : IEqualityComparer<RealTimeRequestInfo>
    {
        public bool Equals(RealTimeRequestInfo x, RealTimeRequestInfo y)
        {
            return ReferenceEquals(x, y);
        }

        public int GetHashCode(RealTimeRequestInfo obj)
        {
            return obj.GetHashCode();
        }
    }
}
