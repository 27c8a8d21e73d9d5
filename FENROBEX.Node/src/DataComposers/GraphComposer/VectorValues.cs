/*
 * Two public accumulators hold a running sum of sine values and a running sum of cosine values;
 * both start at zero.
 */
using FENROBEX.Server.Common;
using FENROBEX.Node.Common;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Node.DataCoordinator;
using FENROBEX.Logger;

namespace FENROBEX.Node.DataComposers.GraphComposer
{
    // for performence we don't use properties.
    public class VectorValues
    {
        public double SumSinValue;
        public double SumCosValue;
    }
}
