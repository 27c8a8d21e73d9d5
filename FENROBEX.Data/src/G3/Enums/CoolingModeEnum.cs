/*
 * Ushort codes for cooling state; Stop is 0 and Running 1, the reverse of ControlModeEnum's
 * numbering.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.G3.Enums
{
    public enum CoolingModeEnum : ushort
    {
        [LocalizedDescription("Common_G3_CoolingMode_Stop", "Stop")]
        Stop = 0,
        [LocalizedDescription("Common_G3_CoolingMode_Running", "Running")]
        Running = 1
    }
}
