/*
 * Ushort code for main feeder wiring: WYE is 0 and Delta 1, unlike CapacitorsEnum, where DELTA is
 * 0.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.G3.Enums
{
    public enum MainFeederTypeEnum : ushort
    {
        [LocalizedDescription("Common_G3_MainFeederType_WYE", "WYE")]
        WYE = 0,

        [LocalizedDescription("Common_G3_MainFeederType_Delta", "Delta")]
        Delta = 1
    }
}
