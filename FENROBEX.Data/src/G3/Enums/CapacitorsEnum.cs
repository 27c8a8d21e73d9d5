/*
 * Two-value ushort code for the capacitor arrangement; DELTA is 0, so a default or unset value
 * reads as DELTA.
 */
using System;
using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.G3.Enums
{
    /// <summary>
    /// Capacitors Arrangement Enum
    /// </summary>
    public enum CapacitorsEnum : ushort
    {
        [LocalizedDescription("Common_G3_Capacitors_3PhaseDelta", "3 Phase DELTA")]
        CapacitorsDELTA = 0,
        [LocalizedDescription("Common_G3_Capacitors_3PhaseWYE", "3 Phase WYE")]
        CapacitorsWYE = 1
    }
}
