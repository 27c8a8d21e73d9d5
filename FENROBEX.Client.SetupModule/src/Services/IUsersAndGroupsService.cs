/*
 * Defines how the setup UI reads and changes users, groups and their configuration on a server,
 * and every member takes a ServerCompositeKey to pick that server. Results come back in three
 * shapes: void methods hand data to a callback, others return a value directly, and
 * GetServerConfigurationsAsync alone returns a Task. Name and Guid lookups convert between the
 * two, and the Guid then feeds the update and delete members.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Permissions;

namespace FENROBEX.Client.SetupModule.Services
{
    public interface IUsersAndGroupsService
    {
        /// <summary>
        /// Delivers the parameters with a WorkspaceState and a string rather than the result pair
        /// that AddUserAsync passes to its callback.
        /// </summary>
        void GetUserConfigurationsAsync(ServerCompositeKey serverKey, Guid userID, Action<ConfigurationParameterAndValueContainer, WorkspaceState, string> callback);

        /// <summary>
        /// groupsIDs defaults to null, so callers may leave the filter list out.
        /// </summary>
        IEnumerable<string> GetGroupsNames(ServerCompositeKey serverKey, List<Guid> groupsIDs = null);

        IEnumerable<string> GetUsersNames(ServerCompositeKey serverKey, List<Guid> usersIDs = null);

        /// <summary>
        /// Resolves a single group name to the Guid that UpdateGroup and DeleteGroup take.
        /// </summary>
        Guid GetGroupID(ServerCompositeKey serverKey, string groupName);

        Guid GetUserID(ServerCompositeKey serverKey, string userName);

        void AddUserAsync(ServerCompositeKey serverKey, ConfigurationParameterAndValueContainer userConfigs, Action<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> callback);

        /// <summary>
        /// Takes a password as well as the user name, unlike GetGroupExternalPqscadaUsersAsync on
        /// the group side.
        /// </summary>
        void GetUserExternalPqscadaGroupsAsync(ServerCompositeKey serverKey, string userName, string password, Action<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> callback);

        void GetGroupExternalPqscadaUsersAsync(ServerCompositeKey serverKey, string groupName, Action<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> callback);

        void AddGroupAsync(ServerCompositeKey serverKey, ConfigurationParameterAndValueContainer userConfigs, Action<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> callback);

        /// <summary>
        /// Lists users for the given AuthenticationProviderType, delivered as a result pair through
        /// the callback.
        /// </summary>
        void GetUsersAccordingActiveDirecoryProviderTypeAsync(ServerCompositeKey serverKey, AuthenticationProviderType authenticationProvider, Action<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> callback);

        void GetGroupsAccordingActiveDirecoryProviderTypeAsync(ServerCompositeKey serverKey, 
            AuthenticationProviderType authenticationProvider, Action<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> callback);

        void GetGroupConfigurationsAsync(ServerCompositeKey serverKey, Guid groupID, Action<ConfigurationParameterAndValueContainer, WorkspaceState, string> callback);

        /// <summary>
        /// Returns directly, unlike AddGroupAsync, so the calling thread waits for the result pair.
        /// </summary>
        FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> UpdateGroup(ServerCompositeKey serverKey, Guid groupID,
            ConfigurationParameterAndValueContainer groupConfigs);

        FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> DeleteGroup(ServerCompositeKey serverKey, Guid groupID);

        FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> DeleteUser(ServerCompositeKey serverKey, Guid userID);

        FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> UpdateUser(ServerCompositeKey serverKey, Guid userID,
            ConfigurationParameterAndValueContainer userConfigs);

        string GetComponentName(ServerCompositeKey serverKey, Guid componentID);

        /// <summary>
        /// The parameters returned here are the inputs GetTagValues expects, and the two tag
        /// selection delegates carry the same types.
        /// </summary>
        IEnumerable<ConfigurationParameterBase> GetServerTags(ServerCompositeKey serverKey);

        IEnumerable<BaseValue> GetTagValues(ServerCompositeKey serverKey, ConfigurationParameterBase tag); 
        
        /// <summary>
        /// Neither this nor BeginInvokeUsersAndGroupsRefresh returns anything, so this contract
        /// gives callers no completion signal.
        /// </summary>
        void InvokeUsersAndGroupsRefresh(ServerCompositeKey serverKey);

        void BeginInvokeUsersAndGroupsRefresh(ServerCompositeKey serverKey);

        Task<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> GetServerConfigurationsAsync(ServerCompositeKey serverKey);

        /// <summary>
        /// This and IsCurrentUser put the server key last, unlike every other member.
        /// </summary>
        bool IsCurrentUserPassworValid(string oldPassword, ServerCompositeKey serverKey);
        
        bool IsSessionUser(ServerCompositeKey serverKey, string userName);

        bool IsCurrentUser(string userName, ServerCompositeKey serverKey);
    }
}
