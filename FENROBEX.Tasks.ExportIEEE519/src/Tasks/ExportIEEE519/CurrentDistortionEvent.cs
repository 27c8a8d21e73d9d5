/*
 * Pairs a PQEvent, fixed at construction, with a settable limit value and harmonic number; nothing
 * here links or validates the three.
 */
using FENROBEX.Data.Events;

namespace FENROBEX.Tasks.ExportIEEE519
{
    public class CurrentDistortionEvent
    {
        public float EventLimit { get; set; }

        public int EventHarmonicNum { get; set; }

        public PQEvent CurrentDistortionEventData { get; private set; }

        public CurrentDistortionEvent(PQEvent currentDistortionEventData)
        {
            CurrentDistortionEventData = currentDistortionEventData;
        }
    }
}
