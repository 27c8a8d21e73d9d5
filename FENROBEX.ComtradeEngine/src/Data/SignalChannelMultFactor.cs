/*
 * Pairs a PQZDateTime start with a float MultFactor; the parameterless constructor leaves
 * StartTime at its type's default and MultFactor at 0.
 */
using TelroLor;

namespace FENROBEX.ComtradeEngine.Data
{
    class SignalChannelMultFactor
    {
        public PQZDateTime StartTime { get; set; }
        public float MultFactor { get; set; }

        public SignalChannelMultFactor()
        {}

        public SignalChannelMultFactor(PQZDateTime startTime, float multFactor)
        {
            StartTime = startTime;
            MultFactor = multFactor;
        }
    }
}
