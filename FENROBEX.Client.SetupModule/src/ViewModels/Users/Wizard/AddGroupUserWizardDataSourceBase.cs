/*
 * Shared state for the user and group wizard data sources. Wizard pages write the chosen
 * authentication provider and security level into its public fields. GetConfigurations in a
 * derived class turns the collected values into a configuration container, using the server key
 * and users-and-groups service passed at construction.
 */
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Permissions;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.SetupModule.Services;

namespace FENROBEX.Client.SetupModule.ViewModels.Users.Wizard
{
    public abstract class AddGroupUserWizardDataSourceBase
    {
        public AuthenticationProviderType AuthenticationProvider = AuthenticationProviderType.Unknow;
        public SecurityLevelType SecurityLevelType;
        protected readonly ServerCompositeKey _serverKey;
        protected readonly IUsersAndGroupsService _usersAndGroupsService;
        public AddGroupUserWizardDataSourceBase(ServerCompositeKey serverKey, IUsersAndGroupsService usersAndGroupsService)
        {
            this._serverKey = serverKey;
            this._usersAndGroupsService = usersAndGroupsService;
        }

        public abstract ConfigurationParameterAndValueContainer GetConfigurations();
    }
}
