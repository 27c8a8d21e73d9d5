/*
 * Ushort enable flag for primary voltage control; Disable is 0, so an unset value leaves it off.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.G3.Enums
{
    public enum PrimaryVoltageControlEnum : ushort
    {
        [LocalizedDescription("Common_G3_PrimaryVoltageControlEnum_Disable", "Disable")]
        Disable = 0,
        [LocalizedDescription("Common_G3_PrimaryVoltageControlEnum_Enable", "Enable")]
        Enable = 1
    }
}
