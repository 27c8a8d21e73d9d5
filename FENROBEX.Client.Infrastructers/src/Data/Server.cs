/*
 * Models one server node in a client-side tree: a top server and the remote servers reached
 * through it, each holding its own components, users, groups, tags, license data and the
 * operations its user may run. Each collection lives in its own dictionary with its own lock
 * object, and the getters hand back list snapshots, so callers can iterate without holding a lock.
 * Recursive lookups such as TryGetComponent, GetAllComponents and
 * GetSuccessorRemoteServerByInnerID check this node first, then walk each direct remote server
 * depth-first. Identity comes from InnerID, a fresh Guid per instance, paired with the root's URL
 * in GetServerCompositeKey. Feature checks compare the product version read from the server's
 * configuration.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.CommonTask;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.Tag;
using FENROBEX.Data.License;
using FENROBEX.Security;
using TelroLor;

namespace FENROBEX.Client.Infrastructers.Data
{
    public class Server : Component
    {
        /// <summary>
        /// Holds only the components of this server itself, keyed by component ID; components of
        /// remote servers stay in those servers' own maps and are reached recursively.
        /// </summary>
        private Dictionary<Guid, Component> _directComponentsMap;

        /// <summary>
        /// Child servers are keyed by their InnerID, not by ID; GetDirectRemoteServerByServerID
        /// scans the values to match on ID instead.
        /// </summary>
        private Dictionary<Guid, Server> _directRemoteServersMap;   
            
        /// <summary>
        /// Users and groups are keyed by ID, and both maps share _usersAndGroupsLock.
        /// </summary>
        private Dictionary<Guid, User> _usersMap;
        private Dictionary<Guid, Group> _groupsMap;        
       
        private Credentials _credentials;
        private Guid _sessionID;
        private ConnectionState _connectionState;
        /// <summary>
        /// _lock guards the credentials and the session ID; each other collection has its own lock,
        /// so work on one set does not wait on another.
        /// </summary>
        private object _lock = new object();
        private object _componentLock = new object();
        private object _remoteServersLock = new object();
        private object _usersAndGroupsLock = new object();
        private object _tasksLock = new object();
        /// <summary>
        /// License and authorized operations are swapped as whole references through Interlocked
        /// calls rather than under a lock.
        /// </summary>
        private FENROBEXServerLicense _licensePermissions;
        private ConfigurationParameterAndValueContainer _userAuthorizedOperations;

        public Server(Guid id, string serverUrl, Credentials credentials,
            Server parentServer = null, ConnectionState connectionState = ConnectionState.NotDefined, ConfigurationParameterAndValueContainer configurations = null)
            : base(id, parentServer, configurations)
        {
            URL = serverUrl;
            _credentials = credentials;            
            this._directComponentsMap = new Dictionary<Guid, Component>();
            this._directRemoteServersMap = new Dictionary<Guid, Server>();
            
            this._usersMap = new Dictionary<Guid, User>();
            _groupsMap = new Dictionary<Guid, Group>();
            this._connectionState = connectionState;
            this._licensePermissions = null;

            this._userAuthorizedOperations = new ConfigurationParameterAndValueContainer();

            Tags = new TagMap();
            WritableTags = new TagMap();

            // InnerID is new for every instance, even when two instances share the same ID, so
            // composite keys can tell them apart.
            InnerID = Guid.NewGuid();
            // A server built without a parent is its own root; a child takes its parent's root, so
            // every node in a tree points at the same top server at any depth.
            if (parentServer == null)
            {
                this.RootServer = this;
            }
            else
            {
                this.RootServer = parentServer.RootServer;
            }
            ComponentIconCache = new ComponentIconCache();
        }
        public string HostName { get; set; }
        
        /// <summary>
        /// This is a reference comparison, true only for the instance that was built without a
        /// parent.
        /// </summary>
        public bool IsRoot
        {
            get
            {
                return this == this.RootServer;
            }
        }
        public string URL
        {
            get; set;
        }
               
        public Credentials Credentials
        {
            get
            {
                lock (_lock)
                {
                    return this._credentials;
                }
            }
            set
            {
                lock (_lock)
                {
                    this._credentials = value;
                }
            }
        }

        /// <summary>
        /// Counts the server as logged out when the credentials are empty or carry no password.
        /// </summary>
        public bool IsLoggedOut()
        {
            return _credentials.IsEmpty() || string.IsNullOrEmpty(_credentials.Password);
        }

        public Guid SessionID
        {
            get
            {
                lock (_lock)
                {
                    return this._sessionID;
                }
            }
            set
            {
                lock (_lock)
                {
                    this._sessionID = value;
                }
            }
        }
    
        public ConnectionState ConnectionState
        {
            get
            {
                lock (_remoteServersLock)
                {
                    return _connectionState;
                }
            }
            set
            {
                lock (_remoteServersLock)
                {
                    _connectionState = value;
                }
            }
        }
        public Server RootServer { get; private set; }
        public TagMap Tags { get; set; }
        public TagMap WritableTags { get; set; }
        public bool IsRefreshEnabled { get; set; }
        public ComponentIconCache ComponentIconCache { get; private set; }
        public Dictionary<ConfigurationParameterBase, List<BaseValue>> WritebleTagsAndValues { get; set; }
        public Guid InnerID { get; set; }

        /// <summary>
        /// Adding a component whose ID is already present replaces the stored one instead of
        /// throwing.
        /// </summary>
        public void AddDirectComponent(Component component)
        {
            if (component == null)
            {
                throw new ArgumentNullException("component");
            }
            lock (this._componentLock)
            {
                this._directComponentsMap[component.ID] = component;
            }
        }

        /// <summary>
        /// The whole range goes in under one lock acquisition, and a later item with a repeated ID
        /// overwrites an earlier one.
        /// </summary>
        public void AddDirectComponentRange(IEnumerable<Component> range)
        {
            if (range == null)
            {
                throw new ArgumentNullException("range");
            }
            lock (this._componentLock)
            {
                foreach (Component component in range)
                {
                    this._directComponentsMap[component.ID] = component;
                }
            }
        }

        /// <summary>
        /// Removing an ID that is not present does nothing.
        /// </summary>
        public void DeleteDirectComponent(Guid componentID)
        {
            lock (this._componentLock)
            {
                this._directComponentsMap.Remove(componentID);
            }
        }

        public Component GetDirectComponent(Guid componentID)
        {
            Component component = null;
            lock (this._componentLock)
            {
                this._directComponentsMap.TryGetValue(componentID, out component);
            }
            
            return component;
        }

        /// <summary>
        /// Counts only direct components, so a server whose components all sit on remote servers is
        /// still reported empty.
        /// </summary>
        public bool IsEmpty()
        {
            return _directComponentsMap.Count == 0;
        }

        /// <summary>
        /// Copies the values into a new list under the lock, so callers can enumerate while other
        /// threads add or remove.
        /// </summary>
        public IEnumerable<Component> GetDirectComponents()
        {
            List<Component> components = new List<Component>();

            lock (this._componentLock)
            {
                foreach (Component comp in this._directComponentsMap.Values)
                {
                    components.Add(comp);
                }
            }
            return components;
        }
        /// <summary>
        /// Every server in a tree shares the root's URL in its key, so the InnerID is what
        /// separates them; the URL is read at call time.
        /// </summary>
        public ServerCompositeKey GetServerCompositeKey()
        {
            return new ServerCompositeKey(this.RootServer.URL, this.InnerID);
        }

        public IEnumerable<Guid> GetDirectComponentsIDs()
        {
            List<Guid> result = null;
            lock (_componentLock)
            {
                result = new List<Guid>(_directComponentsMap.Keys);
            }
            return result;
        }

        /// <summary>
        /// Works depth-first: direct IDs come first, then each remote server's full subtree in
        /// turn. Each snapshot is taken under a lock, but the recursion runs outside it.
        /// </summary>
        public IEnumerable<Guid> GetAllComponentsIDs()
        {
            List<Guid> allComponentsIDs = new List<Guid>();

            IEnumerable<Guid> componentsIds = GetDirectComponentsIDs();
            if (componentsIds != null)
            {
                allComponentsIDs.AddRange(componentsIds);
            }

            foreach (Server remoteServer in GetDirectRemoteServers())
            {
                IEnumerable<Guid> remoteServerComponentIds = remoteServer.GetAllComponentsIDs();
                if (remoteServerComponentIds != null)
                {
                    allComponentsIDs.AddRange(remoteServerComponentIds);
                }
            }
            return allComponentsIDs;
        }

        /// <summary>
        /// Checks this server's map first, then asks each remote server in turn and stops at the
        /// first hit. On a total miss, component ends up null and the result is false.
        /// </summary>
        public bool TryGetComponent(Guid componentKey, out Component component)
        {
            bool result = false;
            component = null;
            lock (_componentLock)
            {
                result = _directComponentsMap.TryGetValue(componentKey, out component);
            }
            if (result)
            {
                return result;
            }
            foreach (Server remoteServer in GetDirectRemoteServers())
            {
                result = remoteServer.TryGetComponent(componentKey, out component);
                if (result)
                {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Uses the same traversal as GetAllComponentsIDs but collects component objects; a
        /// component ID present on two servers appears twice.
        /// </summary>
        public IEnumerable<Component> GetAllComponents()
        {
            List<Component> allComponents = new List<Component>();

            IEnumerable<Component> componentsIds = GetDirectComponents();
            if (componentsIds != null)
            {
                allComponents.AddRange(componentsIds);
            }

            foreach (Server remoteServer in GetDirectRemoteServers())
            {
                IEnumerable<Component> remoteServerComponentIds = remoteServer.GetAllComponents();
                if (remoteServerComponentIds != null)
                {
                    allComponents.AddRange(remoteServerComponentIds);
                }
            }
            return allComponents;
        }

        /// <summary>
        /// Reports only whether the admin setting can be read; IsAdmin is the method that looks at
        /// the boolean it holds.
        /// </summary>
        public bool HasAdminConfiguration()
        {
            bool value;
            if (TryGetConfigurationValue(StandardConfigurationEnum.IsCurrentUserHasAdminPermissions, out value))
            {
                return true;
            }
            return false;
        }

        #region Remote servers control
        /// <summary>
        /// The map is keyed by InnerID, so adding the same instance again just overwrites it, while
        /// two instances with the same ID are both kept.
        /// </summary>
        public void AddDirectRemoteServer(Server remoteServer)
        {
            if (remoteServer == null)
            {
                throw new ArgumentNullException("remoteServer");
            }

            lock (this._remoteServersLock)
            {
                this._directRemoteServersMap[remoteServer.InnerID] = remoteServer;
            }
        }

        public void DeleteDirectRemoteServerByInnerID(Guid innerServerID)
        {
            lock (this._remoteServersLock)
            {
                this._directRemoteServersMap.Remove(innerServerID);
            }
        }

        public Server GetDirectRemoteServerByInnerID(Guid remoteServerInnerID)
        {
            Server result = null;
            lock (this._remoteServersLock)
            {
                this._directRemoteServersMap.TryGetValue(remoteServerInnerID, out result);
            }
            
            return result;
        }

        public bool IsDirectRemoteServerExistsByInnerID(Guid remoteServerInnerID)
        {
            lock (this._remoteServersLock)
            {
                return _directRemoteServersMap.ContainsKey(remoteServerInnerID);
            }
        }

        public void UpdateServerURL(string newURL)
        {
            this.URL = newURL;
        }

        /// <summary>
        /// Searches the whole subtree below this server: the direct map first, then depth-first
        /// through each child, returning null when absent. This server itself is never matched.
        /// </summary>
        public Server GetSuccessorRemoteServerByInnerID(Guid remoteServerInnerID)
        {
            Server result = GetDirectRemoteServerByInnerID(remoteServerInnerID);
            if (result != null)
            {
                return result;
            }
            foreach (Server childServer in GetDirectRemoteServers())
            {
                result = childServer.GetSuccessorRemoteServerByInnerID(remoteServerInnerID);
                if (result != null)
                {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the server whose direct map holds the InnerID, searching depth-first below this
        /// server. The result is null when no descendant has it, including when the ID is this
        /// server's own.
        /// </summary>
        public Server FindParentServerByInnerID(Guid serverInnerID)
        {
            Server result = null;
            if (IsDirectRemoteServerExistsByInnerID(serverInnerID))
            {
                result = this;
            }
            else
            {
                foreach (Server childServer in GetDirectRemoteServers())
                {
                    result = childServer.FindParentServerByInnerID(serverInnerID);
                    if (result != null)
                    {
                        break;
                    }
                }
            }
            return result;
        }

        public IEnumerable<Server> GetDirectRemoteServers()
        {
            List<Server> servers = new List<Server>();
            lock (this._remoteServersLock)
            {
                foreach (Server remoteServer in this._directRemoteServersMap.Values)
                {
                    servers.Add(remoteServer);
                }
            }
            
            return servers;
        }

        /// <summary>
        /// Returns the servers' ID values, not the InnerID keys the map uses.
        /// </summary>
        public IEnumerable<Guid> GetDirectRemoteServersIDs()
        {
            List<Guid> servers = new List<Guid>();
            lock (this._remoteServersLock)
            {
                foreach (Server remoteServer in this._directRemoteServersMap.Values)
                {
                    servers.Add(remoteServer.ID);
                }
            }
            return servers;
        }

        /// <summary>
        /// Collects the direct remote servers first, then appends each one's descendants. For a
        /// root R with children A and B, where A has child C, the order is A, B, C, with children
        /// in dictionary order.
        /// </summary>
        public IEnumerable<Server> GetAllRemoteServers()
        {
            List<Server> allRemoteServers = new List<Server>();

            IEnumerable<Server> remoteServers = GetDirectRemoteServers();
            if (remoteServers != null)
            {
                allRemoteServers.AddRange(remoteServers);
            }

            foreach (Server remoteServer in remoteServers)
            {
                IEnumerable<Server> innerRemoteServers = remoteServer.GetAllRemoteServers();
                if (innerRemoteServers != null)
                {
                    allRemoteServers.AddRange(innerRemoteServers);
                }
            }
            return allRemoteServers;
        }
        #endregion

        #region Users and Groups control
        /// <summary>
        /// Replaces any user already stored under the same ID.
        /// </summary>
        public void AddUser(User user)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }
            lock (this._usersAndGroupsLock)
            {
                this._usersMap[user.ID] = user;
            }
        }
      
        public void DeleteUser(Guid userID)
        {
            lock (this._usersAndGroupsLock)
            {
                this._usersMap.Remove(userID);
            }
        }

        public User GetUser(Guid userID)
        {
            User result = null;
            lock (this._usersAndGroupsLock)
            {
                this._usersMap.TryGetValue(userID, out result);
            }
            
            return result;
        }

        public IEnumerable<Guid> GetUsersIDs()
        {
            List<Guid> result = null;
            lock (this._usersAndGroupsLock)
            {
                result = new List<Guid>(this._usersMap.Keys);
            }
            return result;
        }

        /// <summary>
        /// Scans linearly with case-sensitive equality on GetName and returns the first match, or
        /// Guid.Empty when no user has that name. Dictionary order decides which of two same-named
        /// users wins.
        /// </summary>
        public Guid GetUserID(string userName)
        {
            Guid result = Guid.Empty;
            lock (this._usersAndGroupsLock)
            {
                foreach (User user in this._usersMap.Values)
                {
                    if (user.GetName() == userName)
                    {
                        result = user.ID;
                        break;
                    }
                }
            }
            return result;
        }

        public IEnumerable<User> GetUsers()
        {
            List<User> users = null;
            lock (this._usersAndGroupsLock)
            {
                users = new List<User>(this._usersMap.Values);
            }
            return users;
        }

        public void AddGroup(Group group)
        {
            if (group == null)
            {
                throw new ArgumentNullException("group");
            }
            lock (this._usersAndGroupsLock)
            {
                this._groupsMap[group.ID] = group;
            }
        }

        public void DeleteGroup(Guid groupID)
        {
            lock (this._usersAndGroupsLock)
            {
                this._groupsMap.Remove(groupID);
            }
        }

        public Group GetGroup(Guid groupID)
        {
            Group result = null;
            lock (this._usersAndGroupsLock)
            {
                this._groupsMap.TryGetValue(groupID, out result);
            }
            
            return result;
        }

        /// <summary>
        /// Performs the same lookup as GetUserID, but over the groups.
        /// </summary>
        public Guid GetGroupID(string groupName)
        {
            Guid result = Guid.Empty;
            lock (this._usersAndGroupsLock)
            {
                foreach (Group group in this._groupsMap.Values)
                {
                    if (group.GetName() == groupName)
                    {
                        result = group.ID;
                        break;
                    }
                }
            }
            return result;
        }

        public IEnumerable<Guid> GetGroupsIDs()
        {
            List<Guid> result = null;
            lock (this._usersAndGroupsLock)
            {
                result = new List<Guid>(this._groupsMap.Keys);
            }
            return result;
        }

        public IEnumerable<Group> GetGroups()
        {
            List<Group> groups = null;
            lock (this._usersAndGroupsLock)
            {
                groups = new List<Group>(this._groupsMap.Values);
            }
            return groups;
        }
        #endregion

        #region License permissions
        public FENROBEXServerLicense GetLicensePermissions()
        {
            // CompareExchange with null as both value and comparand reads the field atomically. It
            // writes only when the field is already null, and then writes null again, so nothing
            // changes.
            return System.Threading.Interlocked.CompareExchange(ref this._licensePermissions, null, null);
        }
        /// <summary>
        /// Returns the previous license object, which UpdateConfigurationThreadSafe swaps out
        /// atomically.
        /// </summary>
        public FENROBEXServerLicense SetLicensePermisions(FENROBEXServerLicense newLicensePermissions)
        {
            return UpdateConfigurationThreadSafe(ref _licensePermissions, newLicensePermissions);
        }
        #endregion

        #region User authorized operation
        public ConfigurationParameterAndValueContainer GetUserAuthorizedOperations()
        {
            // Reads the field atomically and returns a new container built from it, or a new empty
            // one when the field is null, so callers never receive the stored instance.
            ConfigurationParameterAndValueContainer configurationContainer = System.Threading.Interlocked.CompareExchange(ref this._userAuthorizedOperations, null, null);
            if (configurationContainer == null)
            {
                return new ConfigurationParameterAndValueContainer();
            }
            else
            {
                return new ConfigurationParameterAndValueContainer(configurationContainer);
            }
        }

        /// <summary>
        /// Passing null clears the stored operations; GetUserAuthorizedOperations then yields an
        /// empty container.
        /// </summary>
        public ConfigurationParameterAndValueContainer SetUserAuthorizedOperations(ConfigurationParameterAndValueContainer newUserAuthorizedOperations)
        {
            return UpdateConfigurationThreadSafe(ref _userAuthorizedOperations, newUserAuthorizedOperations);
        }

        public bool SupportEventGroup()
        {
            return GetVersion() > new Version (1,0,4,29);
        }
        #endregion

        /// <summary>
        /// Stores newConfiguration with Interlocked.Exchange and hands back the value it replaced,
        /// so the caller sees what was there before.
        /// </summary>
        private T UpdateConfigurationThreadSafe<T>(ref T configuration, T newConfiguration) where T : class
        {
            T tempConfiguration;
            if (newConfiguration == null)
            {
                tempConfiguration = null;
            }
            else
            {
                tempConfiguration = newConfiguration;
            }
            T result = System.Threading.Interlocked.Exchange(ref configuration, tempConfiguration);
            return result;
        }
        
        /// <summary>
        /// Resets the data received from the server. It calls the parameterless ClearData overload,
        /// empties remote servers, components, users and groups each under its own lock, drops
        /// license and authorized operations, and replaces the tag maps. URL, session ID and
        /// connection state are kept, and credentials become Credentials.Empty only when
        /// removeCredentials is true. Any exception is logged through UILoggerUtils and not
        /// rethrown, so the steps after a failing one are skipped.
        /// </summary>
        public void ClearData(bool removeCredentials)
        {
            try
            {
                this.ClearData();
                lock (this._remoteServersLock)
                {
                    this._directRemoteServersMap.Clear();
                }
                lock (this._componentLock)
                {
                    this._directComponentsMap.Clear();
                }
                lock (this._usersAndGroupsLock)
                {
                    this._usersMap.Clear();
                    this._groupsMap.Clear();
                }

                if (this._userAuthorizedOperations != null)
                {
                    this._userAuthorizedOperations.Clear();
                }
                _licensePermissions = null;
                LicenseExpiredDate = null;

                // Uses new maps rather than clearing the old ones, so anyone still holding the old
                // maps keeps their contents.
                Tags = new TagMap();
                WritableTags = new TagMap();

                if (removeCredentials)
                {
                    this._credentials = Credentials.Empty;
                }
            }
            catch (Exception exc)
            {
                UILoggerUtils.LogException(exc, false);
            }
        }

        /// <summary>
        /// The default name is the server URL.
        /// </summary>
        protected override string GetDefaultName()
        {
            return this.URL;
        }

        /// <summary>
        /// Checks if the userName is equal to the current userName in the server
        /// </summary>
        public bool IsSessionUser(string userName)
        {
            // A null or empty name never matches, and the encryption call is skipped.
            if (string.IsNullOrEmpty(userName))
            {
                return false;
            }
            Boolean result = false;

            lock (_lock)
            {
                // Compares against the stored user name as it is, so the argument is lower-cased
                // and run through EncryptWithTripleDES first. It matches only when the stored
                // value equals that output.
                result = _credentials.UserName == Encryption.EncryptWithTripleDES(userName.ToLower());
            }
            return result;
        }

        /// <summary>
        /// Runs the same search as TryGetComponent without returning the component: this server's
        /// map first, then each remote subtree until one reports true.
        /// </summary>
        public bool ContainsComponent(Guid guid)
        {
            if (GetDirectComponent(guid) == null)
            {
                foreach (Server server in GetDirectRemoteServers())
                {
                    if (server.ContainsComponent(guid))
                        return true;
                }
            }
            else
                return true;
            return false;
        }

        /// <summary>
        /// Returns false when the admin setting is missing or does not hold a
        /// FENROBEXValue&lt;bool&gt;; otherwise returns that value.
        /// </summary>
        public bool IsAdmin()
        {
            ConfigurationParameterAndValue userConfValue = this.GetConfigurationValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.IsCurrentUserHasAdminPermissions));
            if (userConfValue == null)
            {
                return false;
            }
            var boolValue = userConfValue.ConfigurationValue as FENROBEXValue<bool>;
            if (boolValue == null)
            {
                return false;
            }
            return boolValue.Value;
        }

        /// <summary>
        /// Applies the same checks as IsAdmin to the master-admin setting.
        /// </summary>
        public bool IsMasterAdmin()
        {
            ConfigurationParameterAndValue masterAdmin = this.GetConfigurationValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.IsCurrentUserIsMasterAdmin));
            if (masterAdmin == null)
            {
                return false;
            }
            var boolValue = masterAdmin.ConfigurationValue as FENROBEXValue<bool>;
            if (boolValue == null)
            {
                return false;
            }
            return boolValue.Value;
        }

        /// <summary>
        /// Matches on ID, not InnerID. It searches a snapshot, so the predicate runs outside the
        /// lock, and returns the first match or null.
        /// </summary>
        public Server GetDirectRemoteServerByServerID(Guid serverID)
        {
            List<Server> dircetRemoteServers;
            lock (this._remoteServersLock)
            {
                dircetRemoteServers = new List<Server>(this._directRemoteServersMap.Values);
            }
            return dircetRemoteServers.Find(s => s.ID == serverID);
        }

        /// <summary>
        /// Falls back to an empty Version (0.0) when the setting is missing, is not a string value,
        /// or is empty. Otherwise it parses the string, and the Version constructor throws on a
        /// malformed one.
        /// </summary>
        public Version GetVersion()
        {
            ConfigurationParameterAndValue productVersionConf = GetConfigurationValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_PRODUCT_VERSION));
            if (productVersionConf == null)
            {
                return new Version();
            }
            FENROBEXValue<string> productVersion = productVersionConf.ConfigurationValue as FENROBEXValue<string>;
            if (productVersion == null || string.IsNullOrEmpty(productVersion.Value))
            {
                return new Version();
            }

            return new Version(productVersion.Value);
        }

        public PQZDateTime? LicenseExpiredDate { get; set; }
        public PQZDateTime? LicenseMaintenanceExpiredDate { get; set; }
        public FENROBEXLicenseType LicenseType { get; set; }
        public String IssuedTo { get; set; }
        public string LicenseID { get; set; }
        public bool? IsAdminPermissionsRequiredForLicense { get; set; }
        public bool StopToReconect { get; set; }
        public bool IsRunningOnLocalMashine { get; set; }

        public bool SupportEncriptedCredentials()
        {
            return GetVersion() > new Version(1, 0, 5, 00);
        }
    }
}
