/*
 * Ushort breaker status codes; Error is 0, so an unset or default value reads as an error rather
 * than Ok.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.G3.Enums
{
    /// <summary>
    /// The group breakers status
    /// </summary>
    public enum GroupStatusEnum : ushort
    {
        [LocalizedDescription("Common_G3_GroupStatus_Error", "Error")]
        Error = 0,
        [LocalizedDescription("Common_G3_GroupStatus_Ok", "Ok")]
        Ok = 1
    }
}
