/*
 * Pairs a PQZDateTime start with a float PhaseShift; the parameterless constructor leaves
 * StartTime at its type's default and PhaseShift at 0.
 */
using TelroLor;

namespace FENROBEX.ComtradeEngine.Data
{
    class SignalChannelPhaseShift
    {
        public PQZDateTime StartTime { get; set; }
        public float PhaseShift { get; set; }

        public SignalChannelPhaseShift()
        {}

        public SignalChannelPhaseShift(PQZDateTime startTime, float phaseShift)
        {
            StartTime = startTime;
            PhaseShift = phaseShift;
        }
    }
}
