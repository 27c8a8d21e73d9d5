/*
 * Declares the user and permission store contract: looking a user up by credentials, adding,
 * modifying and voiding users, and listing them by optional status. It also covers managing user
 * groups and their server operations, and attaching or detaching named components for a user.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Security;
using FENROBEX.Server.Common.Server;


namespace FENROBEX.Server.DAL.DalComponents.Interfaces
{
    public interface ISecurity
    {
        UserData GetUserData(string username, string password);
        void VoidUser(int userID);
        void AddUserData(UserData userData);
        AuthenticationCode ModifyUserData(UserData userData);
        List<int> GetActions();
        Dictionary<int, string> GetUserGroups();
        void AddUserGroup(string userGroupName, string userGroupDesc);
        void AddAction(List<ServerOperation> actionIDs, int groupID);
        List<UserData> GetUsers(UserData.UserStatus? status);
        void DeleteUserComponents(UserData userData, List<String> componentsToRemove);
        void AddUserComponents(UserData userData, Dictionary<String,int> components);
    }
}
