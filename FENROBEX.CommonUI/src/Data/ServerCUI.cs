/*
 * Represents one server node in a tree of servers. Each node is a ComponentCUI with its own
 * configuration, plus maps of its direct components and direct child servers keyed by ID.
 * RootServer is fixed at construction from the parent, so every node in a tree points to the same
 * top server, and composite keys use that root's URL. Tree-wide queries recurse depth-first
 * through copies of each node's child list, taken under that node's lock and used after it is
 * released. The node also carries credentials, a tag map and an icon cache.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Tag;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace FENROBEX.CommonUI.Data
{
    public class ServerCUI : ComponentCUI
    {
        #region private

        /// <summary>
        /// Components reported directly by this server, keyed by component ID; guarded by
        /// _remoteServersLock, like the server map.
        /// </summary>
        private Dictionary<Guid, ComponentCUI> _directComponentsMap;
        /// <summary>
        /// Child servers one level down, keyed by server ID.
        /// </summary>
        private Dictionary<Guid, ServerCUI> _directRemoteServersMap;
        private Credentials _credentials;
        /// <summary>
        /// Guards only _credentials.
        /// </summary>
        private object _lock = new object();
        private object _componentLock = new object();
        private object _remoteServersLock = new object();

        #endregion //private

        #region Ctor

        /// <summary>
        /// A null parentServer makes this node a root. Otherwise the base constructor takes
        /// ParentServerKey from parentServer.GetServerCompositeKey(), which pairs the root's URL
        /// with the parent's ID.
        /// </summary>
        public ServerCUI(Guid id, string serverUrl, Credentials credentials, ServerCUI parentServer = null, ConfigurationParameterAndValueContainer configurations = null)
            : base(id, parentServer, configurations)
        {
            this.URL = serverUrl;
            this._credentials = credentials;
            this._directComponentsMap = new Dictionary<Guid, ComponentCUI>();
            this._directRemoteServersMap = new Dictionary<Guid, ServerCUI>();
            this.Tags = new TagMap();
            if (parentServer == null)
            {
                this.RootServer = this;
            }
            else
            {
                // A child takes its parent's root, not the parent itself, so all nodes in one tree
                // share a RootServer at any depth; a grandchild's RootServer is the top server.
                this.RootServer = parentServer.RootServer;
            }
            this.ComponentIconCache = new ComponentIconCache();
        }

        #endregion //Ctor
        #region Public properties
        public bool IsRoot
        {
            get
            {
                // Reference comparison; true only for a server constructed without a parent, since
                // RootServer is set nowhere else.
                return this == RootServer;
            }
        }
        public string URL { get; set; }

        public Credentials Credentials
        {
            get
            {
                // Credentials reads and writes take _lock, whereas URL and Tags are plain
                // properties.
                lock (this._lock)
                {
                    return _credentials;
                }
            }
            set
            {
                lock (this._lock)
                {
                    _credentials = value;
                }
            }
        }

        public ServerCUI RootServer { get; private set; }

        public TagMap Tags { get; set; }

        #endregion
        #region Public API

        /// <summary>
        /// Allow user to be pass messages to UI. (WCF service to UI in general)
        /// When the flag is true user can resive messages
        /// </summary>
        public bool IsRefreshEnabled { get; set; }

        public ComponentIconCache ComponentIconCache { get; private set; }

        /// <summary>
        /// Adds the compoennt <paramref name="component"/> to the direct components map that was directed from the master server.
        /// </summary>
        /// <param name="component"></param>
        public void AddDirectComponent(ComponentCUI component)
        {
            if (component == null)
            {
                throw new ArgumentNullException("component");
            }
            // The component map is changed under _remoteServersLock, and GetDirectComponentsIDs,
            // TryGetComponent and GetDirectComponent read it under the same lock.
            lock (this._remoteServersLock)
            {
                this._directComponentsMap[component.ID] = component;
            }
        }

        public void AddDirectComponentRange(IEnumerable<ComponentCUI> range)
        {
            if (range == null)
            {
                throw new ArgumentNullException("range");
            }
            lock (this._remoteServersLock)
            {

                // The whole range is added under one lock, and an item whose ID is already present
                // replaces the stored one. A null item throws at item.ID after the earlier items
                // are already stored.
                foreach (ComponentCUI item in range)
                {
                    this._directComponentsMap[item.ID] = item;
                }
            }
        }
        public void DeleteDirectComponent(Guid componentID)
        {
            lock (this._remoteServersLock)
            {
                this._directComponentsMap.Remove(componentID);
            }
        }

        public ComponentCUI GetDirectComponent(Guid componentID)
        {
            ComponentCUI component = null;
            lock (this._remoteServersLock)
            {
                // This reads the component map while holding _remoteServersLock.
                this._directComponentsMap.TryGetValue(componentID, out component);
            }
            return component;
        }

        public IEnumerable<ComponentCUI> GetDirectComponents()
        {
            var ret = new List<ComponentCUI>();
            lock (this._remoteServersLock)
            {
                // Copied into a new list under the lock, so callers can enumerate the result while
                // the map changes.
                foreach (var item in this._directComponentsMap.Values)
                {

                    ret.Add(item);
                }
            }
            return ret;
        }

        public ServerCompositeKeyCUI GetServerCompositeKey()
        {
            // Nested servers also use the root server's URL, so the key identifies the server
            // within its whole tree; a child with ID X under a root with URL U gives (U, X).
            string rootServerContactString = this.RootServer.URL;
            return new ServerCompositeKeyCUI(rootServerContactString, this.ID);
        }
        /// <summary>
        /// Returns an enumeration of the current server direct components
        /// </summary>
        /// <returns>List of direct components</returns>
        public IEnumerable<Guid> GetDirectComponentsIDs()
        {
            List<Guid> returnValue = null;
            lock (this._remoteServersLock)
            {
                // Copy of the keys taken under the lock.
                returnValue = new List<Guid>(this._directComponentsMap.Keys);
            }
            return returnValue;
        }

        /// <summary>
        /// Returns an enumeration of all the components in all the remote servers
        /// </summary>
        /// <returns></returns>
        public IEnumerable<Guid> GetAllComponentsIDs()
        {
            // Lists the direct IDs first, then each child server's full subtree in child order. No
            // duplicates are removed, so a component reported by more than one server appears once
            // per server.
            List<Guid> returnValue = new List<Guid>();
            // direct components
            IEnumerable<Guid> directComponentsValue = this.GetDirectComponentsIDs();
            if (directComponentsValue != null)
            {
                returnValue.AddRange(directComponentsValue);
            }

            foreach (var remoteServer in this.GetDirectRemoteServers())
            {
                IEnumerable<Guid> childrenComponetsValue = remoteServer.GetAllComponentsIDs();
                if (childrenComponetsValue != null)
                {
                    returnValue.AddRange(childrenComponetsValue);
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Spread travarse tree approch
        /// </summary>
        /// <param name="componentKey">GUID of the component</param>
        /// <param name="component">return the component if exiest</param>
        /// <returns>True if the component is exiest</returns>
        public bool TryGetComponent(Guid componentKey, out ComponentCUI component)
        {
            bool returnValue = false;
            component = null;

            // The local map is checked first; the lock is released before recursing into child
            // servers.
            lock (this._remoteServersLock)
            {
                returnValue = this._directComponentsMap.TryGetValue(componentKey, out component);
            }
            if (returnValue)
            {
                return true;
            }

            // Each child's whole subtree is searched before moving to the next child. If nothing
            // matches, component ends as null, because each failed TryGetValue writes the default
            // value.
            foreach (ServerCUI remoteServer in this.GetDirectRemoteServers())
            {
                returnValue = remoteServer.TryGetComponent(componentKey, out component);
                if (returnValue)
                {
                    break;
                }
            }
            return returnValue;
        }


        /// <summary>
        /// Returns an enumeration of all the components in all the server
        /// </summary>
        /// <returns>List of components</returns>
        public IEnumerable<ComponentCUI> GetAllComponents()
        {
            List<ComponentCUI> returnValue = new List<ComponentCUI>();
            // direct components
            IEnumerable<ComponentCUI> directComponentsValue = this.GetDirectComponents();
            if (directComponentsValue != null)
            {
                returnValue.AddRange(directComponentsValue);
            }

            foreach (var remoteServer in this.GetDirectRemoteServers())
            {
                IEnumerable<ComponentCUI> childrenComponetsValue = remoteServer.GetAllComponents();
                if (childrenComponetsValue != null)
                {
                    returnValue.AddRange(childrenComponetsValue);
                }
            }

            // The combined list is sorted by GetVirtualName, which uses the default name for a
            // component with no name set.
            returnValue = new List<ComponentCUI>(returnValue.OrderBy(i => i.GetVirtualName()));

            return returnValue;
        }

        /// <summary>
        /// Adds the Remote Server <paramref name="remoteServer"/> to the direct Remote Servers map.
        /// </summary>
        public void AddDirectRemoteServer(ServerCUI remoteServer)
        {
            if (remoteServer == null)
            {
                throw new ArgumentNullException("remoteServer");
            }
            lock (this._remoteServersLock)
            {
                // Adding a server whose ID is already present replaces the stored one.
                this._directRemoteServersMap[remoteServer.ID] = remoteServer;
            }
        }

        public void DeleteDirectRemoteServer(Guid remoteServerID)
        {
            lock (this._remoteServersLock)
            {
                this._directRemoteServersMap.Remove(remoteServerID);
            }
        }

        public ServerCUI GetDirectRemoteServer(Guid remoteServerID)
        {
            ServerCUI remoteServer = null;
            // This reads the child server map while holding _remoteServersLock.
            lock (this._remoteServersLock)
            {
                this._directRemoteServersMap.TryGetValue(remoteServerID, out remoteServer);
            }
            return remoteServer;
        }

        public bool IsDirectRemoteServerExists(Guid remoteServerID)
        {
            lock (this._remoteServersLock)
            {
                return this._directRemoteServersMap.ContainsKey(remoteServerID);
            }
        }

        public ServerCUI GetSuccessorRemoteServer(Guid remoteServerID)
        {
            // Only descendants are searched; this server's own ID does not match itself.
            ServerCUI remoteServer = this.GetDirectRemoteServer(remoteServerID);
            if (remoteServer != null)
            {
                return remoteServer;
            }
            foreach (ServerCUI childRemoteServer in this.GetDirectRemoteServers())
            {
                remoteServer = childRemoteServer.GetSuccessorRemoteServer(remoteServerID);
                if (remoteServer != null)
                {
                    break;
                }
            }
            return remoteServer;
        }

        public ServerCUI FindParentServer(Guid serverID)
        {
            ServerCUI parentServer = null;
            // Returns the nearest server at or below this one that lists serverID as a direct
            // child. Otherwise it returns null, as it does for this server's own ID.
            if (this.IsDirectRemoteServerExists(serverID))
            {
                parentServer = this;
            }
            else
            {
                foreach (var remoteServer in this.GetDirectRemoteServers())
                {
                    parentServer = remoteServer.FindParentServer(serverID);
                    if (parentServer != null) { break; }
                }
            }
            return parentServer;
        }

        public bool IsSuccessorRemoteServerExists(Guid remoteServerID)
        {
            // Same depth-first search as GetSuccessorRemoteServer, returning only whether a match
            // exists.
            bool isSuccessorRemoteServerExists = this.IsDirectRemoteServerExists(remoteServerID);
            if (isSuccessorRemoteServerExists)
            {
                return true;
            }
            foreach (ServerCUI childRemoteServer in this.GetDirectRemoteServers())
            {
                isSuccessorRemoteServerExists = childRemoteServer.IsSuccessorRemoteServerExists(remoteServerID);
                if (isSuccessorRemoteServerExists)
                {
                    break;
                }
            }
            return isSuccessorRemoteServerExists;
        }

        public IEnumerable<ServerCUI> GetDirectRemoteServers()
        {
            List<ServerCUI> remoteServers = new List<ServerCUI>();//Reutrn do not contain removed remoteserver object
            lock (this._remoteServersLock)
            {
                foreach (var item in this._directRemoteServersMap.Values)
                {

                    remoteServers.Add(item);
                }
            }
            return remoteServers;
        }

        public IEnumerable<Guid> GetDirectRemoteServersKeys()
        {
            List<Guid> remoteServers = new List<Guid>();//Reutrn do not contain removed remoteserver object
            lock (this._remoteServersLock)
            {
                foreach (var item in this._directRemoteServersMap.Values)
                {

                    // Uses each stored server's ID, which AddDirectRemoteServer used as its map
                    // key.
                    remoteServers.Add(item.ID);
                }
            }
            return remoteServers;
        }

        public IEnumerable<ServerCUI> GetAllRemoteServers()
        {
            List<ServerCUI> returnValue = new List<ServerCUI>();
            // direct components
            IEnumerable<ServerCUI> directServersValue = this.GetDirectRemoteServers();
            if (directServersValue != null)
            {
                returnValue.AddRange(directServersValue);
            }

            // Direct children come first, then each child's subtree in turn: with children A
            // (which has child A1) and B, the result is [A, B, A1].
            foreach (var remoteServer in directServersValue)
            {
                IEnumerable<ServerCUI> childrenComponetsValue = remoteServer.GetAllRemoteServers();
                if (childrenComponetsValue != null)
                {
                    returnValue.AddRange(childrenComponetsValue);
                }
            }
            return returnValue;
        }

        private ConfigurationParameterAndValueContainer UpdateConfigurationThreadSafe(ref ConfigurationParameterAndValueContainer configuration, ConfigurationParameterAndValueContainer newConfiguration)
        {
            ConfigurationParameterAndValueContainer newConfigurationCopy = new ConfigurationParameterAndValueContainer(newConfiguration);
            return Interlocked.Exchange(ref configuration, newConfigurationCopy);
        }

        #endregion //Public API

        #region Protected overrides

        public void ClearData()
        {
            // Clears this server's own configuration through the base class, then both child maps;
            // the removed child servers are not cleared themselves.
            base.ClearData();
            lock (this._remoteServersLock)
            {
                this._directRemoteServersMap.Clear();
            }
            lock (this._remoteServersLock)
            {
                this._directComponentsMap.Clear();
            }
        }

        protected override string GetDefaultName()
        {
            // A server with no name set shows its URL instead of the "N/A" text.
            return this.URL;
        }
        #endregion //Protected overrides
    }
}
