/*
 * Collects the settings for a new group across wizard pages and turns them into one configuration
 * container. Member names are kept as a plain list that pages add to and remove from;
 * GetConfigurations later resolves each name to a user ID through the service, encodes the
 * security level as permission XML, and adds the group name and Priority. The name list must hold
 * the final membership before GetConfigurations is called, because nothing is resolved earlier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Client.SetupModule.Services;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Data.Permissions;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Common;

namespace FENROBEX.Client.SetupModule.ViewModels.Users.Wizard
{
    public class AddGroupWizardDataSource : AddGroupUserWizardDataSourceBase
    {
        public string ActiveDirectoryAuthenticationProviderName;
        public List<string> ActiveDirectoryAuthenticationProviderGroups;
        public string GroupName;
        public Guid? GroupID;
        /// <summary>
        /// Starts empty and is never reassigned, so GetConfigurations can loop over it without a
        /// null check.
        /// </summary>
        private List<string> _groupUsersNames;

        public AddGroupWizardDataSource(ServerCompositeKey serverKey, IUsersAndGroupsService usersAndGroupsService) : base(serverKey, usersAndGroupsService)
        {
            _groupUsersNames = new List<string>();
        }

        /// <summary>
        /// Settable only within this assembly; written unchanged as the STD_USER_PRIORITY value.
        /// </summary>
        public int Priority { get; internal set; }

        /// <summary>
        /// Builds the group creation payload: name, member IDs as strings, permission XML from the
        /// security level, and priority.
        /// </summary>
        public override ConfigurationParameterAndValueContainer GetConfigurations()
        {
            ConfigurationParameterAndValueContainer result = new ConfigurationParameterAndValueContainer();

            StandardConfiguration configParamGroupName =
                new StandardConfiguration(StandardConfigurationEnum.STD_GROUP_NAME, FENROBEXType.STRING);
            // GroupName is passed as given; a null name is not checked here.
            FENROBEXValue<string> valGroupName = new FENROBEXValue<string>(GroupName, FENROBEXType.STRING);
            result.Add(configParamGroupName, valGroupName);

            List<Guid> groupMembers = new List<Guid>();
            // Member names are resolved to IDs only here, so the IDs reflect the server's names at
            // the moment of building.
            foreach (string iGroupUser in _groupUsersNames)
            {
                Guid userID = _usersAndGroupsService.GetUserID(_serverKey, iGroupUser);
                groupMembers.Add(userID);
            }
            ConfigurationParameterBase configParamGroupMembers =
                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.GroupMembers);
            // Each GUID becomes its string form in a VSTRING list; with two members the value
            // holds two GUID strings, and with no members an empty list is still sent.
            FENROBEXValue<ListValuesContainer<string>> valGroupMembers =
                new FENROBEXValue<ListValuesContainer<string>>(
                    new ListValuesContainer<string>(
                        (from userId in groupMembers select userId.ToString()).ToList<string>())
                    , FENROBEXType.VSTRING);

            // Added as a full parameter-and-value entry with status OK, unlike the name and
            // permissions, which go in as parameter and value pairs.
            ConfigurationParameterAndValue groupMembersIDsConfiguration = new ConfigurationParameterAndValue(configParamGroupMembers, valGroupMembers, PQZStatus.OK);
            result.Add(groupMembersIDsConfiguration);

            // SecurityLevelType holds a single level, so at most one of the two flags is set
            // before the permission is serialized to XML.
            Permission permission = new Permission();
            // Only Admin and Device set a flag; any other level, including SuperAdmin, yields a
            // permission with neither flag.
            if (SecurityLevelType == SecurityLevelType.Admin)
            {
                permission.IsAdmin = true;
            }
            if (SecurityLevelType == SecurityLevelType.Device)
            {
                permission.IsDevice = true;
            }
            StandardConfiguration configParamPermissions =
                new StandardConfiguration(StandardConfigurationEnum.STD_PERMISSIONS, FENROBEXType.STRING);
            FENROBEXValue<string> valPermissions = new FENROBEXValue<string>(permission.GetXMLString(), FENROBEXType.STRING);
            result.Add(configParamPermissions, valPermissions);

            result.AddParamWithValue(StandardConfigurationEnum.STD_USER_PRIORITY, Priority);
           
            return result;
        }

        internal IEnumerable<string> GetUsersNames()
        {
            // Null is passed as the second argument to the name lookup.
            return _usersAndGroupsService.GetUsersNames(_serverKey, null);
        }

        /// <summary>
        /// Duplicates are not checked; Remove drops only the first matching name.
        /// </summary>
        internal void AddGroupUser(string userName)
        {
            _groupUsersNames.Add(userName);
        }
        /// <summary>
        /// List.Remove returns false and changes nothing when the name is absent.
        /// </summary>
        internal void RemoveGroupUser(string userName)
        {
            _groupUsersNames.Remove(userName);
        }

        /// <summary>
        /// Empties the membership; the other group settings stay as they are.
        /// </summary>
        internal void ClearGroupUsers()
        {
            _groupUsersNames.Clear();
        }
    }
}
