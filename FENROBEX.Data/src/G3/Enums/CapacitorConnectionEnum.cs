/*
 * Lists capacitor connection types as ushort codes, each with a localization key and a default
 * display label.
 */
using System;
using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.G3.Enums
{
    /// <summary>
    /// Defines the Different Capacitors Connection Types
    /// </summary>
    public enum CapacitorConnectionEnum : ushort
    {
        [LocalizedDescription("Common_G3_CapacitorConnection_LN", "Single-Phase (L-N)")]
        LN = 0,
        [LocalizedDescription("Common_G3_CapacitorConnection_LL", "Single-Phase (L-L)")]
        LL = 1,
        /// <summary>
        /// WYE and DELTA share CapacitorsEnum's labels but not its codes (2 and 3 here, 1 and 0
        /// there), so never cast between the two enums.
        /// </summary>
        [LocalizedDescription("Common_G3_Capacitors_3PhaseWYE", "3 Phase WYE")]
        WYE = 2,
        [LocalizedDescription("Common_G3_Capacitors_3PhaseDelta", "3 Phase DELTA")]
        DELTA = 3
    }
}
