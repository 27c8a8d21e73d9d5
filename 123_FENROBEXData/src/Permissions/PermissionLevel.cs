using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.Permissions
{
    /// <summary>
    /// Values start at 1, so a zero value is not a defined level. The attributes carry only one
    /// string.
    /// </summary>
    public enum PermissionLevel
    {
        [LocalizedDescriptionAttribute("Read")]
        Read = 0x1,
        [LocalizedDescriptionAttribute("Read/Write")]
        ReadWrite = 0x2,
        [LocalizedDescriptionAttribute("Deny")]
        Deny = 0x3
    };
}
