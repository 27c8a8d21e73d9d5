/*
 * Wizard page offering security levels for a new user or group. NormalUser and Administrator are
 * always offered. Device is added only when the provider is FENROBEX at the time the page is built
 * and the data source is not an AddGroupWizardDataSource. The constructor sets the data source's
 * level to NormalUser to match the preselected option; CleanUp sets it to Unknow.
 */
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Data.Permissions;
using FENROBEX.Translator;

namespace FENROBEX.Client.SetupModule.ViewModels.Users.Wizard
{
    class SelectSecurityLevelTypePageViewModel : SelectPageViewModel<SecurityLevelType>
    {
        AddGroupUserWizardDataSourceBase _addUserGroupWizardDataSource;
        public SelectSecurityLevelTypePageViewModel(AddGroupUserWizardDataSourceBase addUserGroupWizardDataSource)
            : base(SetPageName(addUserGroupWizardDataSource))
        {
            _addUserGroupWizardDataSource = addUserGroupWizardDataSource;
            // Matches the preselected option, so a page left untouched yields NormalUser.
            _addUserGroupWizardDataSource.SecurityLevelType = SecurityLevelType.NormalUser;
            InitData();
        }

        public override void CleanUp()
        {
            if (_addUserGroupWizardDataSource != null)
            {
                _addUserGroupWizardDataSource.SecurityLevelType = FENROBEX.Data.Permissions.SecurityLevelType.Unknow;
            }
            base.CleanUp();
        }

        /// <summary>
        /// The caption depends only on the data source's runtime type: AddUserWizardDataSource gets
        /// the user caption, and any other type gets the group caption.
        /// </summary>
        static string SetPageName(AddGroupUserWizardDataSourceBase addUserGroupWizardDataSource)
        {
            if (addUserGroupWizardDataSource is AddUserWizardDataSource)
            {
                return TranslationManager.Instance.TranslateOrSetDefault("Setup_AddUserWizard_SelectUserTypePageCaption", "User type");
            }

            return TranslationManager.Instance.TranslateOrSetDefault("Setup_AddGroupWizard_SelectUserTypePageCaption", "Group type");
        }

        void InitData()
        {
            var list = EnumHelper.GetAllValuesAndDescriptions<SecurityLevelType>();

            OptionViewModel<SecurityLevelType> option = new OptionViewModel<SecurityLevelType>(
                EnumHelper.Description(FENROBEX.Data.Permissions.SecurityLevelType.NormalUser), FENROBEX.Data.Permissions.SecurityLevelType.NormalUser);
            option.IsSelected = true;
            AddValue(option);

            option = new OptionViewModel<SecurityLevelType>(
                EnumHelper.Description(FENROBEX.Data.Permissions.SecurityLevelType.Administrator), FENROBEX.Data.Permissions.SecurityLevelType.Administrator);
            option.IsSelected = false;
            AddValue(option);

            // Reads the provider as it is at construction, so the provider page must already have
            // set it. A later provider change neither adds nor removes Device. Example: a user
            // with WindowsUser sees two options, and a group with FENROBEX also sees two.
            if(_addUserGroupWizardDataSource.AuthenticationProvider == AuthenticationProviderType.FENROBEX && _addUserGroupWizardDataSource != null && !(_addUserGroupWizardDataSource is AddGroupWizardDataSource))
            {
                option = new OptionViewModel<SecurityLevelType>(
                    EnumHelper.Description(FENROBEX.Data.Permissions.SecurityLevelType.Device), FENROBEX.Data.Permissions.SecurityLevelType.Device);
                option.IsSelected = false;
                AddValue(option);
            }
            
        }

    }
}
