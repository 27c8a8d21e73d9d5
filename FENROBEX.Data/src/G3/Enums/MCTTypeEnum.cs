/*
 * Ushort code for what the MCT covers: load plus capacitors (0) or load alone (1).
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.G3.Enums
{
    public enum MCTTypeEnum : ushort
    {
        [LocalizedDescription("Common_G3_MCTType_LoadAndCaps", "Load + Caps")]
        LoadAndCaps = 0,
        [LocalizedDescription("Common_G3_MCTType_LoadOnly", "Load only")]
        LoadOnly = 1
    }
}
