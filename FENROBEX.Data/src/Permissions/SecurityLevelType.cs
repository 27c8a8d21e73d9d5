/*
 * User-type codes stored as int from None at 0 to SuperAdmin at 20. The first five carry a
 * resource key and English display text; every later member carries none.
 */
using FENROBEX.Translator.Utils;
using System.Security;

namespace FENROBEX.Data.Permissions 
{
    public enum SecurityLevelType
    {
        /// <summary>
        /// None is 0, so an unset field of this type reads as None.
        /// </summary>
        [LocalizedDescriptionAttribute("Setup_UserType_None", "None")]
        None = 0,
        [LocalizedDescriptionAttribute("Setup_UserType_MasterAdmin", "Master-admin")]
        MasterAdmin,
        [LocalizedDescriptionAttribute("Setup_UserType_Admin", "Admin")]
        Admin,
        [LocalizedDescriptionAttribute("Setup_UserType_NonAdmin", "Non-admin")]
        NonAdmin,
        /// <summary>
        /// Device is labelled "Device Notification", not by its name.
        /// </summary>
        [LocalizedDescriptionAttribute("Setup_UserType_Device", "Device Notification")]
        Device,
        // Names the server and other parts use.
        GateWay,
        ReadOnly,
        ClientUser,
        Basic,
        Master,
        Advance,
        Striped,
        FullVisibility,
        Customized,
        FenrobexUser,
        SuperAdministrator,
        Administrator,
        FenrobexAdmin,
        NormalUser,
        Unknow,
        SuperAdmin,
    }

}
