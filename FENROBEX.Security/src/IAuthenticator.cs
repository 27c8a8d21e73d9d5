/*
 * Declares an internal contract for user security: checking and fetching user records, validating
 * credentials, authorizing a server operation on a named component, maintaining users, groups,
 * actions and per-user components, caching active users, and marking an instance as the active
 * security server.
 */
using FENROBEX.Server.Common.Security;
using FENROBEX.Server.Common.Server;
using System.Collections.Generic;
using System;

namespace FENROBEX.Security
{
    interface IAuthenticator
    {
        bool HasUserData(int userID);

        bool HasUserData(string username, string password);

        UserData GetUser(Credentials userCredentials);

        /// <summary>
        /// The outcome comes back as a code, and the user's ID, which may be null, is passed out
        /// separately.
        /// </summary>
        AuthenticationCode ValidateUser(Credentials userCredentials, out int? userID);

        /// <summary>
        /// Besides the status code, it hands back the caller's user data through the out parameter.
        /// </summary>
        AuthenticationCode AuthorizeAction(Credentials userCredentials, string componentPhysicalName, ServerOperation ActionID, out UserData userData);

        UserData GetActiveUserData(int userID);

        void ClearActiveUsersCache();

        void DeleteUserComponents(Credentials userCredentials, List<string> componentsToRemove);

        void AddUserComponents(Credentials userCredentials, Dictionary<string, int> components);

        void AddUserData(UserData userData);

        AuthenticationCode ModifyUserData(UserData ModifierUserData, UserData ModifiedUserData);

        void VoidUser(Credentials userCredentials, int userID);

        void AddUserGroup(string userGroupName, string userGroupDesc);

        void AddAction(List<ServerOperation> actionIDs, int groupID);

        Dictionary<int, string> GetUserGroups();

        List<UserData> GetUsers(Credentials userCredentials);
        
        void UpdateAdminPassword(string username, string password);
        
        bool IsActiveSecurityServer { get; }
        void SetAsActiveSecurityServer(bool isActive, Uri serverURL);

        bool IsLoginRequired(int userID);
    }
}
