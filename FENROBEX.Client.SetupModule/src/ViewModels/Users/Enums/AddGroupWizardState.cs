/*
 * Names five states of the add-group wizard, from choosing an authentication provider to
 * GroupAdded.
 */
namespace FENROBEX.Client.SetupModule.ViewModels.Users.Enums
{
    public enum AddGroupWizardState
    {
        SelectAuthenticationProvider,
        SelectSecurityLevelType,
        DefineGroup,
        GroupConfiguration,
        GroupAdded
    }
}
