using FENROBEX.CommonUI;
using FENROBEX.CommonUI.CustomControls;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using System;

namespace FENROBEX.Client.SetupModule.ViewModels.Users
{
	public static class Utils
	{
		private const string SPLIT_BETWEEN_DOMAIN_AND_USERNAMEGROUPNAME = "\\";
		/// <summary>
		/// A backslash separates domain from name, so any name containing one counts as a domain
		/// group; a null name throws.
		/// </summary>
		internal static bool IsDomainUserGroup(string userGroupName)
		{

			//containing "\" means is domain user group
			return userGroupName.IndexOf(SPLIT_BETWEEN_DOMAIN_AND_USERNAMEGROUPNAME) != -1;

		}


		/// <summary>
		/// Result is false for devices; otherwise it is false only when the group is not admin and
		/// the user is. For example, group admin with user non-admin gives less=true, same=false,
		/// result true; group non-admin with user admin gives false, false, result false.
		/// </summary>
		internal static bool EnableDisableUser(bool selectedGroupIsAdmin, bool isUserAdmin, bool isDevice)
		{
			bool isNotDevice = !isDevice;
			bool selectedGroupLessPrivilege = selectedGroupIsAdmin && (!isUserAdmin);
			bool sameAdminRole = (selectedGroupIsAdmin ^ (!isUserAdmin));
			return ((selectedGroupLessPrivilege ^ sameAdminRole) && isNotDevice);			
		}


		/// <summary>
		/// get user selectable item given user 
		/// </summary>
		/// <param name="configurations">container value</param>
		/// <param name="isSessionUser">is this the current login user, if true we should disable edit</param>
		/// <param name="isAdminGroup">is the selected group an admin group</param>
		/// <returns></returns>
		internal static SelectableItem GetSelectableUserItem(ConfigurationParameterAndValueContainer configurations, bool isSessionUser, bool isAdminGroup)
        {

			bool isUserAdmin;
			bool isDevice;
			bool isReadOnly;
			bool enableConfig;

			// Stays null, so no list item is shown, when the user name is missing or the entry is
			// read-only.
			SelectableItem selectableItem = null;
			string userName;  //domain Or simple user name both must be uniqe
			
			enableConfig = configurations.GetConfigurationValue<bool>(StandardConfigurationEnum.ConfigureUserAndGroup);
			isReadOnly = configurations.GetConfigurationValue<bool>(StandardConfigurationEnum.IsReadOnly);
			userName = configurations.GetConfigurationValue<string>(StandardConfigurationEnum.STD_USER_NAME);
			// A missing IsUserAdmin value is treated as non-admin rather than an error.
			if (!configurations.TryGetConfigurationValue<bool>(StandardConfigurationEnum.STD_IS_USER_ADMIN, out isUserAdmin))
			{
				isUserAdmin = false;
				//no info mean is not an admin
			}
			// A missing IsUserDevice value is treated as not a device.
			configurations.TryGetConfigurationValue<bool>(StandardConfigurationEnum.STD_IS_USER_DEVICE, out isDevice);

            //this show list item
            if (userName != null && !isReadOnly)
            {

                // The logged-in session user gets an item that is not selectable, so they cannot
                // edit their own entry.
                selectableItem = new SelectableItem(userName, !isSessionUser, false);

				selectableItem.IsEnabled = EnableDisableUser(isAdminGroup, isUserAdmin, isDevice);			
			}

			return selectableItem;
		}

	}
}
