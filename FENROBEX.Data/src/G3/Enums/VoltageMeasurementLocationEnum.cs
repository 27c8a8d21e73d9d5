/*
 * Ushort code for where voltage is measured; the member Default (0) is labeled Internal bus, and
 * Upstream (1) is labeled MV/HV.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.G3.Enums
{
    public enum VoltageMeasurementLocationEnum : ushort
    {
        [LocalizedDescription("Common_G3_VoltageMeasurementLocation_InternalBus", "Internal bus")]
        Default = 0,
        [LocalizedDescription("Common_G3_VoltageMeasurementLocation_Upstream", "Upstream (MV/HV)")]
        Upstream = 1
    }
}
