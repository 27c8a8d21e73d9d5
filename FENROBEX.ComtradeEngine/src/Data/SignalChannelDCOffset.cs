/*
 * Pairs a PQZDateTime start with a float DCOffset; the parameterless constructor leaves StartTime
 * at its type's default and DCOffset at 0.
 */
using TelroLor;

namespace FENROBEX.ComtradeEngine.Data
{
    class SignalChannelDCOffset
    {
        public PQZDateTime StartTime { get; set; }
        public float DCOffset { get; set; }

        public SignalChannelDCOffset()
        {}

        public SignalChannelDCOffset(PQZDateTime startTime, float dcOffset)
        {
            StartTime = startTime;
            DCOffset = dcOffset;
        }
    }
}
