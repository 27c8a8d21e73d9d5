/*
 * Ushort flag for installation state; NotYet is 0, so the default value means installation is not
 * completed.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.G3.Enums
{
    public enum InstallationCompletedEnum : ushort
    {
        [LocalizedDescription("Common_G3_InstallationCompletedEnum_NotYet", "Not yet")]
        NotYet = 0,
        [LocalizedDescription("Common_G3_InstallationCompletedEnum_Completed", "Completed")]
        Completed = 1
    }
}
