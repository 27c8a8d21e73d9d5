/*
 * Wizard page offering three authentication providers for a new user or group: FENROBEX,
 * WindowsUser and ActiveDirectory, added in that order, with FENROBEX preselected. The options go
 * through the base select page. CleanUp puts the data source's provider back to Unknow.
 */
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Data.Permissions;
using FENROBEX.Translator;

namespace FENROBEX.Client.SetupModule.ViewModels.Users.Wizard
{
    public class SelectAuthenticationProviderPageViewModel : SelectPageViewModel<AuthenticationProviderType>
    {
        AddGroupUserWizardDataSourceBase _addUserGroupWizardDataSource;
        public SelectAuthenticationProviderPageViewModel(AddGroupUserWizardDataSourceBase addUserGroupWizardDataSource)
            : base(TranslationManager.Instance.TranslateOrSetDefault("Setup_AddUserGroupWizard_SelectAuthenticationProviderPageCaption", "Authentication provider"))
        {
            _addUserGroupWizardDataSource = addUserGroupWizardDataSource;
            InitData();
        }

        public override void CleanUp()
        {
            if (_addUserGroupWizardDataSource != null)
            {
                // The security-level page offers Device only when the provider is FENROBEX at the
                // moment that page is built. After this reset it would not offer Device.
                _addUserGroupWizardDataSource.AuthenticationProvider = AuthenticationProviderType.Unknow;
            }
            base.CleanUp();
        }

        private void InitData()
        {
            OptionViewModel<AuthenticationProviderType> option = new OptionViewModel<AuthenticationProviderType>(
                EnumHelper.Description(FENROBEX.Data.Permissions.AuthenticationProviderType.FENROBEX), AuthenticationProviderType.FENROBEX);
            option.Margin = new System.Windows.Thickness(5);
            // Only the first option is marked selected; the other two keep their default state.
            option.IsSelected = true;
            AddValue(option);

            option = new OptionViewModel<AuthenticationProviderType>(
                EnumHelper.Description(FENROBEX.Data.Permissions.AuthenticationProviderType.WindowsUser), FENROBEX.Data.Permissions.AuthenticationProviderType.WindowsUser);
            option.Margin = new System.Windows.Thickness(5);
            AddValue(option);

            option = new OptionViewModel<AuthenticationProviderType>(
                EnumHelper.Description(FENROBEX.Data.Permissions.AuthenticationProviderType.ActiveDirectory), FENROBEX.Data.Permissions.AuthenticationProviderType.ActiveDirectory);
            option.Margin = new System.Windows.Thickness(5);
            AddValue(option);
        }
    }
}
