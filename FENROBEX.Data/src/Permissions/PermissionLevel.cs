/*
 * Permission codes with explicit int values from 1 to 18; none is 0, so an unset field of this
 * type matches no member.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.Permissions
{
    public enum PermissionLevel
    {
        [LocalizedDescriptionAttribute("Read")]
        Read = 0x1,
        [LocalizedDescriptionAttribute("Read/Write")]
        ReadWrite = 0x2,
        /// <summary>
        /// Deny is 3, which equals Read | ReadWrite (1 | 2), so these values do not work as bit
        /// flags.
        /// </summary>
        [LocalizedDescriptionAttribute("Deny")]
        Deny = 0x3,
        // Names the server and other parts use.
        ReadWriet = 4,
        ReadOnly = 5,
        C = 6,
        Blocked = 7,
        READER = 8,
        Admin = 9,
        RemoteRequestForbidden = 10,
        FullPermission = 11,
        WRITE = 12,
        Write = 13,
        None = 14,
        Monitoring = 15,
        Control = 16,
        ControlPermission = 17,
        Allow = 18
    };
}
