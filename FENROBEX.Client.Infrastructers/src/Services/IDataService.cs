using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Data.Workspace;
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENROBEX.Client.Infrastructers.Services
{
    /// <summary>
    /// Service lifetime follows InitService, then StartService, then StopService.
    /// </summary>
    public interface IDataService
    {
        void InitService();
        void StartService();
        void StopService();

        #region Server

        /// <summary>
        /// The session is closed by default; pass false to delete the server while keeping it.
        /// </summary>
        PQZStatus DeleteServer(ServerCompositeKey serverID, bool closeSession = true);

        IEnumerable<ServerCompositeKey> GetAllRootServersCompositeKeys();
        Data.Server GetRootServerByURL(string serverURL);

        IEnumerable<Data.Server> GetAllRootServers();

        Data.Server GetServer(ServerCompositeKey serverKey);

        Data.Server GetLocalServer();
        /// <summary>
        /// The token cancels a slow connection attempt; loadFromFile and saveCredentials control
        /// where the settings come from and whether the credentials are kept.
        /// </summary>
        Task<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> AddRootServer(ServerSettings serverSettings, System.Threading.CancellationToken token, bool loadFromFile, bool saveCredentials);
        Task<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> AddRemoteServer(ServerSettings serverSettings);
        PQZStatus DeleteServerDataBase(ServerCompositeKey serverKey);
        /// <summary>
        /// Reports completion only through the callback, so the caller must not assume the database
        /// exists when the method returns.
        /// </summary>
        void CreateServerDataBaseAsync(ServerCompositeKey serverKey, DataBaseType dbEngine, string dbURL, string userName, string password,bool useWindowsAuth, Action<PQZStatus> callback);
        void GetDBServersAsync(ServerCompositeKey serverKey, DataBaseType dbEngine, System.Action<PQZStatus, ConfigurationParameterAndValueContainer> callback);
        /// <summary>
        /// Task form of the callback overload above; both return the database servers found for the
        /// chosen engine.
        /// </summary>
        Task<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> GetDBServersAsync(ServerCompositeKey serverKey, DataBaseType dbEngine);
        Task InitServerAsync(ServerCompositeKey serverKey);
        Task RefreshDeviceVersion(ServerCompositeKey serverKey);
        #endregion

        #region Component

        /// <summary>
        /// Adds the component.
        /// </summary>
        /// <param name="serverKey">The components server key.</param>
        /// <param name="componentConfiguration">The component configuration.</param>
        /// <returns>Result of operation and created component on podned server</returns>
        FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> AddComponent(ServerCompositeKey serverKey, ConfigurationParameterAndValueContainer componentConfiguration);
        /// <summary>
        /// Callback and task forms of AddComponent; all three share the same arguments.
        /// </summary>
        void AddComponentAsync(ServerCompositeKey serverKey, ConfigurationParameterAndValueContainer componentConfiguration, Action<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> callback);
        Task<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> AddComponentAsync(ServerCompositeKey serverKey, ConfigurationParameterAndValueContainer componentConfiguration);

        /// <summary>
        /// Tries to get component from.
        /// </summary>
        /// <param name="ComponentKey">The component key.</param>
        /// <param name="component">The component.</param>
        /// <returns>Result of operation.</returns>
        bool TryGetComponent(Guid ComponentKey, out Component component);

        /// <summary>
        /// Deletes the component.
        /// </summary>
        /// <param name="serverKey">The components server URL.</param>
        /// <param name="componentsId">The components identifier.</param>
        /// <returns>Result of operation.</returns>
        FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> DeleteComponent(ServerCompositeKey serverKey, Guid componentsId, bool deleteDB);

        #endregion
               
        #region Tag

        /// <summary>
        /// Invokes the tag refresh.
        /// </summary>
        /// <param name="server">The server.</param>
        void InvokeTagRefresh(Server server);
        /// <summary>
        /// Async counterpart of InvokeTagRefresh; awaiting it lets the caller continue once the
        /// refresh call finishes.
        /// </summary>
        Task InvokeTagRefreshAsync(Server server);

        #endregion

        #region User

        /// <summary>
        /// Loggins the specified key.
        /// </summary>
        /// <param name="serverKey">The server key.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The password.</param>
        /// <param name="stayLoggedIn">if set to <c>true</c> [stay logged in].</param>
        /// <returns>Login operation status.</returns>
        Task<PQZStatus> Login(ServerCompositeKey serverKey, string userName, string password, bool stayLoggedIn);
        /// <summary>
        /// Synchronous, unlike Login, which returns a task.
        /// </summary>
        PQZStatus Logout(ServerCompositeKey serverKey);
        /// <summary>
        /// The result arrives through the callback, while the update and delete members for users
        /// return their result directly.
        /// </summary>
        void AddUserAsync(ServerCompositeKey key, ConfigurationParameterAndValueContainer userConfigs, Action<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> callback);
        FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> DeleteUser(ServerCompositeKey serverKey, Guid userID);
        FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> UpdateUser(ServerCompositeKey serverKey, Guid userID, ConfigurationParameterAndValueContainer userConfigs);
        void InvokeUsersAndGroupsRefresh(Server server);
        Task SendRefreshUserAuthorizedOperationsRequestAsync(Server server);
        #endregion

        #region Group
        /// <summary>
        /// Adding a group is callback based, while updating and deleting return synchronously.
        /// </summary>
        void AddGroupAsync(ServerCompositeKey key, ConfigurationParameterAndValueContainer groupConfigs, Action<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> callback);
        /// <summary>
        /// The identifier here names the group being updated, despite the parameter names.
        /// </summary>
        FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> UpdateGroup(ServerCompositeKey serverKey, Guid userID, ConfigurationParameterAndValueContainer userConfigs);
        FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> DeleteGroup(ServerCompositeKey serverKey, Guid groupID);

        #endregion

        /// <summary>
        /// Determines whether this instance can update license.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance can update license otherwise; otherwise, <c>false</c>.
        /// </returns>
        Task<FENROBEXResultStatusPair<bool>> IsServerCanUpdateLicense();

        /// <summary>
        /// Fire-and-forget form; InvokeServerRefreshAsync returns a task that can be awaited.
        /// </summary>
        void InvokeServerRefresh(ServerCompositeKey serverKey);

        /// <summary>
        /// Sends the refresh license request.
        /// </summary>
        /// <param name="server">The server.</param>
        /// <returns></returns>
        Task SendRefreshLicenseRequestAsync(Server server);

        /// <summary>
        /// Upgrades the component.
        /// </summary>
        /// <param name="serverKey">The server key.</param>
        /// <param name="component">The component.</param>
        /// <returns>Status of operation</returns>
        PQZStatus UpgradeComponent(ServerCompositeKey serverKey, Guid component);

        /// <summary>
        /// Awaitable counterpart of InvokeServerRefresh.
        /// </summary>
        Task InvokeServerRefreshAsync(ServerCompositeKey serverKey);

        /// <summary>
        /// Upgrade server.
        /// </summary>
        /// <param name="serverKey">The server key.</param>
        /// <returns></returns>
        PQZStatus UpgradeServer(ServerCompositeKey serverKey);

        /// <summary>
        /// Asynchronous and scoped to the parent of the given server, while GetUsedHostNames below
        /// is synchronous and takes no server.
        /// </summary>
        Task<HashSet<string>> GetUsedHostNamesOfParentServer(ServerCompositeKey value);

        HashSet<string> GetUsedHostNames();

        /// <summary>
        /// Updates the server URL.
        /// </summary>
        /// <param name="server">The server.</param>
        /// <param name="newURL">The new URL.</param>
        /// <param name="cd">The credentials.</param>
        /// <param name="session">The session.</param>
        Task<PQZStatus> UpdateServerURL(Server server, string newURL, Credentials cd, Guid session);
        /// <summary>
        /// Returns a task, like SendRefreshLicenseRequestAsync, which takes the same kind of server
        /// argument.
        /// </summary>
        Task InvokeLicenseRefresh(Server s);
    }
}
