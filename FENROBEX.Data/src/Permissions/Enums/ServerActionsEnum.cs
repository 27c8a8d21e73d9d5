/*
 * Server action codes 0 to 4 with explicit values; the first three carry a one-argument
 * description, the last two none.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.Permissions.Enums
{
    public enum ServerActionsEnum
    {
        [LocalizedDescriptionAttribute("Add/Remove component")]
        AddRemoveComponent = 0,
        [LocalizedDescriptionAttribute("Create task")]
        CreateTask = 1,
        /// <summary>
        /// ResetPassword is labelled "Change password", while ChangePassword (3) carries no label.
        /// </summary>
        [LocalizedDescriptionAttribute("Change password")]
        ResetPassword = 2,
        // Names the server and other parts use.
        ChangePassword = 3,
        CreateComponent = 4
    }
}
