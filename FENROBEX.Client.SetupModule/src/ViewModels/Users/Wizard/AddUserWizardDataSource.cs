/*
 * Collects what the add-user wizard pages gather: name, password, mail, priority, security level
 * and chosen group names. GetConfigurations turns these into the configuration container for a new
 * user. It resolves each group name to an ID through the users-and-groups service, calling the
 * service once per listed group.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.SetupModule.Services;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Permissions;
using System.Collections.Generic;
using System;
using System.Linq;
using FENROBEX.Security;

namespace FENROBEX.Client.SetupModule.ViewModels.Users.Wizard
{
    public class AddUserWizardDataSource : AddGroupUserWizardDataSourceBase
    {
        public string UserName;
        public string Password;

        public string Mail { get; internal set; }

        public string ActiveDirectoryAuthenticationProviderName;
        public List<string> ActiveDirectoryAuthenticationProviderUsers;

        public int Priority { get; internal set; }
        public Guid? UserID = null;
        
        public AddUserWizardDataSource(ServerCompositeKey serverKey, IUsersAndGroupsService usersAndGroupsService)
            : base(serverKey, usersAndGroupsService)
        {
            // The group list starts empty, so a user with no chosen groups still gets a group-ID
            // parameter, holding an empty list.
            _userGroupsNames = new List<string>();
            
        }

        /// <summary>
        /// Always adds the user name (even when null), the group IDs, the permission and the
        /// priority. The password and mail are added only when non-empty.
        /// </summary>
        override public ConfigurationParameterAndValueContainer GetConfigurations()
        {
            ConfigurationParameterAndValueContainer container = new ConfigurationParameterAndValueContainer();
            container.Add(StandardConfigurationEnum.NewUserName.GetConfiguration(), new FENROBEXValue<string>(UserName));

            if (!String.IsNullOrEmpty(Password))
            {
                // The password enters the container only in its TripleDES-encrypted form. A null
                // or empty password adds no password parameter.
                var encryptedString = Encryption.EncryptWithTripleDES(Password);

                container.Add(StandardConfigurationEnum.NewUserPassword.GetConfiguration(), new FENROBEXValue<string>(encryptedString));
            }

            var groupsIds = new List<Guid>();

            // Names resolve in the order they were added. A name added twice produces its ID
            // twice.
            foreach (var groupName in _userGroupsNames)
            {
                var groupId = _usersAndGroupsService.GetGroupID(this._serverKey, groupName);
                groupsIds.Add(groupId);
            }

            var group = FENROBEX.Data.Configurations.StandardConfigurationMapping.Instance.GetParameterBase(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.NewUserGroupsIDs);

            // Each group ID is stored as its default string form, the hyphenated 36-character
            // layout, inside a list container.
            var paramValueNew = new FENROBEX.Data.Common.Values.FENROBEXValue<FENROBEX.Data.Common.Values.ListValuesContainer<string>>(new FENROBEX.Data.Common.Values.ListValuesContainer<string>(groupsIds.Select(g => g.ToString()).ToList()));

            var groupParameter = new FENROBEX.Data.Configurations.ConfigurationParameterAndValue(
                group, paramValueNew, FENROBEX.Data.Common.PQZStatus.Insert, null);

            container.Add(groupParameter);

            var permission = new FENROBEX.Data.Permissions.Permission();
            // Only Administrator and Device set a flag. NormalUser or Unknow leave the permission
            // with neither IsAdmin nor IsDevice set.
            if(SecurityLevelType == SecurityLevelType.Administrator)
            {
                permission.IsAdmin = true;
            }

            if(SecurityLevelType == SecurityLevelType.Device)
            {
                permission.IsDevice = true;
            }

            container.Add(StandardConfigurationEnum.NewUserPermission.GetConfiguration(), new FENROBEXValue<string>(permission.GetXMLString()));

            if (!String.IsNullOrEmpty(Mail))
            {
                container.AddParamWithValue(StandardConfigurationEnum.NewUserMail, this.Mail);
            }

            // The priority is always sent; it is 0 if nothing set it.
            container.AddParamWithValue(StandardConfigurationEnum.NewUserPriority, this.Priority);

            return container;
        }

        /// <summary>
        /// Queries the service on every call; nothing here is cached.
        /// </summary>
        internal IEnumerable<string> GetGroupsNames()
        {
            return _usersAndGroupsService.GetGroupsNames(this._serverKey, null);
        }

        List<string> _userGroupsNames;
        internal void AddUserGroup(string groupName)
        {
            _userGroupsNames.Add(groupName);
        }

        /// <summary>
        /// List.Remove drops only the first occurrence when the same name was added more than once.
        /// </summary>
        internal void RemoveUserGroup(string groupName)
        {
            _userGroupsNames.Remove(groupName);
        }

        internal void ClearUserGroups()
        {
            _userGroupsNames.Clear();
        }
    }
}
