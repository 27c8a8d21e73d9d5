/*
 * Holds the top-level servers in a dictionary keyed by ServerCompositeKey and resolves any server
 * in their trees from a key. A lookup first tries the root map, then picks the root whose URL
 * equals the key's RootURL and lets that Server search its remote-server subtree by InnerID.
 * Parent lookup and deletion follow the same route. Remote servers are stored inside their parent
 * Server, not here, so they are added and removed through that parent. One lock object guards the
 * root map, and readers receive list snapshots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.License;
using FENROBEX.Client.Infrastructers.Globals;
using TelroLor;

namespace FENROBEX.Client.Infrastructers.Data
{
    /// <summary>
    /// Class that contains all servers.
    /// </summary>
    public class ServersContainer: IDisposable
    {        
        private object _ServersLock;
        /// <summary>
        /// Key equality uses only InnerID, so the RootURL part plays no role in lookups on this
        /// map.
        /// </summary>
        private Dictionary<ServerCompositeKey, Server> _rootServersMap; //rootServerKey = URL,ID no remoteServers or childservers

        public ServersContainer()
        {
            this._rootServersMap = new Dictionary<ServerCompositeKey, Server>();

            _ServersLock = new object();
        }

        /// <summary>
        /// Builds the server first, then throws InvalidOperationException and discards it if a root
        /// with the same URL or host name exists. The license tuple maps Item1 to permissions,
        /// Item2 to the expiry date, Item3 to the type, Item4 to the maintenance expiry, Item5 to
        /// IssuedTo and Item6 to LicenseID.
        /// </summary>
        public Server AddRootServer(ServerSettings serverSettings, ConfigurationParameterAndValueContainer configurations = null, Tuple<FENROBEXServerLicense, PQZDateTime?, FENROBEXLicenseType, PQZDateTime?, string,string> licenseSettings = null)
        {
            Server server = new Server(serverSettings.ID.Value, serverSettings.URL, serverSettings.Credentials, null, serverSettings.ConnectionState, configurations);
            server.SessionID = serverSettings.SessionID;

            if (licenseSettings != null)
            {
                server.SetLicensePermisions(licenseSettings.Item1);
                server.LicenseExpiredDate = licenseSettings.Item2;
                server.LicenseType = licenseSettings.Item3;
                server.IssuedTo = licenseSettings.Item5;
                server.LicenseMaintenanceExpiredDate = licenseSettings.Item4;
                server.LicenseID = licenseSettings.Item6;
            }


            if (this.IsRootServerWithURLExists(server.URL))
            {
                throw new InvalidOperationException("Server already exists");
            }
            lock (this._ServersLock)
            {
                this._rootServersMap[server.GetServerCompositeKey()] = server;
            }
            return server;
        }


        /// <summary>
        /// Skips the duplicate-URL check and overwrites any root stored under the same InnerID.
        /// </summary>
        public void AddOldServer(Server server)
        {
            lock (this._ServersLock)
            {
                this._rootServersMap[server.GetServerCompositeKey()] = server;
            }
        }

        /// <summary>
        /// The parent key must resolve to a server held here, since the new server is attached to
        /// it. The root is passed as the constructor parent, so RootServer points at the tree's top
        /// and the key's RootURL is the root's URL at any depth.
        /// </summary>
        public Server AddRemoteServer(ServerSettings serverSettings, ConfigurationParameterAndValueContainer configurations = null)
        {
            Server parentServer = FindServer(serverSettings.ParentServerKey.Value);
            Server rootServer = this.FindRootServerOfRemoteServer(serverSettings.ParentServerKey.Value);

            Server server = new Server(serverSettings.ID.Value, serverSettings.URL, serverSettings.Credentials, rootServer, serverSettings.ConnectionState, configurations);
            parentServer.AddDirectRemoteServer(server);

            return server;
        }

        public void DeleteRootServer(ServerCompositeKey serverKey)
        {
            lock (this._ServersLock)
            {
                this._rootServersMap.Remove(serverKey);
            }
        }

        /// <summary>
        /// FindParentServer returns null both for roots and for unknown keys. Either way
        /// DeleteRootServer is called, and it does nothing for a key not in the map.
        /// </summary>
        public void DeleteServer(ServerCompositeKey serverKey)
        {
            Server parentServerOfSearithedServer = this.FindParentServer(serverKey);

            if (parentServerOfSearithedServer == null)
            {
                this.DeleteRootServer(serverKey);
            }
            else
            {
                parentServerOfSearithedServer.DeleteDirectRemoteServerByInnerID(serverKey.InnerID);
            }
        }

        private Server GetRootServer(ServerCompositeKey rootServerKey)
        {
            Server rootServer = null;
            lock (this._ServersLock)
            {
                this._rootServersMap.TryGetValue(rootServerKey, out rootServer);
            }
            return rootServer;
        }

        /// <summary>
        /// GetSuccessorRemoteServerByInnerID never matches the root itself, which is why the map is
        /// checked first. Only the first root whose URL equals RootURL is searched.
        /// </summary>
        public Server FindServer(ServerCompositeKey serverKey)
        {
            Server searchedServer = GetRootServer(serverKey);
            if (searchedServer != null)
            {
                return searchedServer;
            }
            foreach (Server rootserver in this.GetAllRootServers())
            {
                if (serverKey.RootURL == rootserver.URL)
                {
                    searchedServer = rootserver.GetSuccessorRemoteServerByInnerID(serverKey.InnerID);
                    break;
                }
            }

            return searchedServer;
        }

        public Server FindRootServerOfRemoteServer(ServerCompositeKey remoteServerKey)
        {
            Server remoteServer = this.FindServer(remoteServerKey);
            Server rootServer = null;
            if (remoteServer != null)
            {
                rootServer = remoteServer.RootServer;
            }
            return rootServer;
        }

        /// <summary>
        /// Returns null for roots, for keys whose RootURL matches no root, and for InnerIDs not
        /// found under the matching root.
        /// </summary>
        public Server FindParentServer(ServerCompositeKey serverKey)
        {
            Server searchedServer = null;
            if (this.IsRootServer(serverKey))
            {
                return null;
            }
            else
            {
                foreach (Server rootserver in this.GetAllRootServers())
                {
                    if (serverKey.RootURL == rootserver.URL)
                    {
                        searchedServer = rootserver.FindParentServerByInnerID(serverKey.InnerID);
                        break;
                    }
                }
            }
            return searchedServer;
        }

        public IEnumerable<Server> GetAllRootServers()
        {
            List<Server> servers = new List<Server>();
            lock (this._ServersLock)
            {
                foreach (Server server in this._rootServersMap.Values)
                {
                    servers.Add(server);
                }
            }
            return servers;
        }

        /// <summary>
        /// The loop has no break, so if several roots match the inner server URL, the last one in
        /// dictionary order is returned.
        /// </summary>
        public Server GetLocalServer()
        {
            Server result = null;
            foreach (Server rootserver in this.GetAllRootServers())
            {
                if (rootserver.GetServerCompositeKey().RootURL == FENROBEXClientGlobals.FENROBEXInnerServerURL)
                {
                    result = rootserver;
                }
            }
            return result;
        }

        public IEnumerable<ServerCompositeKey> GetAllRootServersCompositeKeys()
        {
            List<ServerCompositeKey> serversKeys = new List<ServerCompositeKey>();
            lock (this._ServersLock)
            {
                foreach (Server server in this._rootServersMap.Values)
                {
                    serversKeys.Add(server.GetServerCompositeKey());
                }
            }
            return serversKeys;
        }

        /// <summary>
        /// Returns only the root servers; remote servers are reached through each root's
        /// GetAllRemoteServers.
        /// </summary>
        public IEnumerable<Server> GetAllServers()
        {
            List<Server> allServers = new List<Server>();
            lock (this._ServersLock)
            {
                foreach (Server rootserver in this._rootServersMap.Values)
                {
                    allServers.Add(rootserver);
                }
            }
            return allServers;
        }

        public bool IsRootServer(ServerCompositeKey serverKey)
        {
            lock (this._ServersLock)
            {
                return this._rootServersMap.ContainsKey(serverKey);
            }
        }

        /// <summary>
        /// First compares the URL part of every key. Failing that, it compares the host of
        /// serverURL with each root's HostName, skipping roots that have none. GetAllRootServers
        /// takes the same lock again, which Monitor allows on the same thread. serverURL must be an
        /// absolute URI for the host check, or the Uri constructor throws.
        /// </summary>
        public bool IsRootServerWithURLExists(string serverURL)
        {
            bool result = false;
            lock (this._ServersLock)
            {
                result = _rootServersMap.Keys.ToList().Exists(x => x.RootURL == serverURL);
                if (!result)
                {
                    foreach (var item in GetAllRootServers())
                    {
                        if (!string.IsNullOrEmpty(item.HostName) && new Uri(serverURL).Host == item.HostName)
                        {
                            return true;
                        }
                    }
                }
            }

            return result;
        }

        public Server GetRootServerByURL(string serverURL)
        {
            Server result = null;
            lock (this._ServersLock)
            {
                result = _rootServersMap.Values.ToList().Find(x => x.URL == serverURL);

                if (result == null && !string.IsNullOrEmpty(serverURL))
                {
                    var uri = new Uri(serverURL);
                    result = _rootServersMap.Values.ToList().Find(x => x.URL.Contains(uri.Host) && x != GetLocalServer());
                }

            }

            return result;
        }

        public void Dispose()
        {
          
        }
    }
}
