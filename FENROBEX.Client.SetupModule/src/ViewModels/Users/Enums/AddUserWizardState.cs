/*
 * Mirrors AddGroupWizardState for users, with DefineUser, UserConfiguration and UserAdded in the
 * group states' places.
 */
namespace FENROBEX.Client.SetupModule.ViewModels.Users.Enums
{
    public enum AddUserWizardState
    {
        SelectAuthenticationProvider,
        SelectSecurityLevelType,
        DefineUser,
        UserConfiguration,
        UserAdded
    }
}
