/*
 * Ushort enable flag for upstream compensation; Disabled is 0 and therefore the default value.
 */
using FENROBEX.Translator.Utils;


namespace FENROBEX.Data.G3.Enums
{
    public enum UpstreamCompensationEnum : ushort
    {
        [LocalizedDescription("Common_G3_UpstreamCompensation_Disabled", "Disabled")]
        Disabled = 0,
        [LocalizedDescription("Common_G3_UpstreamCompensation_Enabled", "Enabled")]
        Enabled = 1
    }
}
