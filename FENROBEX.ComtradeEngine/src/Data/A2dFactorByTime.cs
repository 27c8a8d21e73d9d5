/*
 * Holds an unsigned A2dFactor value together with the PQZDateTime from which it applies; both
 * properties stay publicly settable.
 */
using TelroLor;

namespace FENROBEX.ComtradeEngine.Data
{
    class A2dFactorByTime
    {
        public PQZDateTime StartTime { get; set; }
        public uint A2dFactor { get; set; }

        public A2dFactorByTime(PQZDateTime startTime, uint a2dFactor)
        {
            StartTime = startTime;
            A2dFactor = a2dFactor;
        }
    }
}
