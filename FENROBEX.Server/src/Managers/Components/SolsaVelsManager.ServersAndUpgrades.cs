/*
 * Sets up, attaches, upgrades and deletes the one server database held in _serverDAL. It also
 * registers, edits and removes remote servers. Remote servers live in two lock-guarded
 * dictionaries: servers connected directly, and the servers those servers report. Changes are
 * written to the database first and then to the in-memory maps. CreateServer and
 * AddExistsingServer both require _serverDAL to be null, and both leave it set. Nearly every other
 * method here reads _serverDAL, so a server must be created or attached first. Changes that users
 * should see are recorded as SystemEvent entries through FENROBEXEventManager.
 */
using Npgsql;
using FENROBEX.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Statuses;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.Map;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.FTP;
using FENROBEX.Security;
using FENROBEX.Server.Common.GlobalConfigurations;
using FENROBEX.Server.Components;
using FENROBEX.Server.DataBase.ServerDAL;
using FENROBEX.Server.Managers.Configurations;
using FENROBEX.Server.Managers.DataBase;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Server.Managers.InstantData;
using FENROBEX.Server.Managers.Security;
using FENROBEX.Service;
using WinSCP;
using TelroLor;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Security.Cryptography;
namespace FENROBEX.Server.Managers.Components
{
    using SolsaVel = FENROBEX.Server.Components.SolsaVel;
    public partial class SolsaVelsManager : FENROBEXService
    {
        /// <summary>
        /// Builds a new server from a configuration container. Connection settings are read out of
        /// the container and then removed: database type, user, login, encrypted password, secure
        /// flag, cloud and hybrid flags. Defaults are added after the database is created. What
        /// remains is then saved as instance configuration. Throws if a server already exists or
        /// the container is null.
        /// </summary>
        public void CreateServer(ConfigurationParameterAndValueContainer serverConfigurations)
        {
            if (_serverDAL != null)
            {
                throw new Exception("Server already exist");
            }
            if (serverConfigurations == null)
            {
                throw new ArgumentNullException("Configuration must be initiate");
            }

            var dbTypeParameter = StandardConfigurationMapping.Instance[StandardConfigurationEnum.DataBaseType];
            // The TryParse result is not checked, so a value that does not parse leaves type at
            // default(DataBaseType).
            Enum.TryParse(serverConfigurations.GetConfigurationValue<string>(StandardConfigurationEnum.DataBaseType), out DataBaseType type);
            // Removing each connection parameter right after reading it keeps it out of the
            // container that is later saved by SetInstanceConfiguration.
            serverConfigurations.Remove(dbTypeParameter);

            var userParameter = StandardConfigurationMapping.Instance[StandardConfigurationEnum.SQLServerUserName];
            var user = serverConfigurations.GetConfigurationValue<string>(userParameter);
            serverConfigurations.Remove(userParameter);
            var loginParameter = StandardConfigurationMapping.Instance[StandardConfigurationEnum.SQLServerUserPassword];
            var login = serverConfigurations.GetConfigurationValue<string>(loginParameter);
            serverConfigurations.Remove(loginParameter);

            var passwordParameter = StandardConfigurationMapping.Instance[StandardConfigurationEnum.SQLServerPassword];
            // The password is stored encrypted with TripleDES. It is decrypted only when present,
            // so an absent or empty value passes an empty password to the database manager.
            var encryptedPassword = serverConfigurations.GetConfigurationValue<string>(passwordParameter);

            string password = string.Empty;

            if (!string.IsNullOrEmpty(encryptedPassword))
                password = Encryption.DecryptWithTripleDES(encryptedPassword);
            serverConfigurations.Remove(passwordParameter);

            var secure = false;
            var secureParameter = StandardConfigurationMapping.Instance[StandardConfigurationEnum.SQLServerSecure];
            serverConfigurations.TryGetConfigurationValue<bool>(secureParameter, out secure);
            serverConfigurations.Remove(secureParameter);

            var isCloudParameter = StandardConfigurationMapping.Instance[StandardConfigurationEnum.IsCloud];
            var isCloudServer = false;
            // The cloud flag is optional. It is removed from the container only when it was found
            // in it.
            var httpIsCloudServer = serverConfigurations.TryGetConfigurationValue<bool>(StandardConfigurationEnum.IsCloud, out isCloudServer);
            if (httpIsCloudServer)
            {
                serverConfigurations.Remove(isCloudParameter);
            }

            var isHybridParameter = StandardConfigurationMapping.Instance[StandardConfigurationEnum.IsHybrid];
            var isHybridServer = false;
            // The hybrid flag follows the same optional read-then-remove pattern as the cloud
            // flag.
            var httpIsHybridServer = serverConfigurations.TryGetConfigurationValue<bool>(StandardConfigurationEnum.IsHybrid, out isHybridServer);
            if (httpIsHybridServer)
            {
                serverConfigurations.Remove(isHybridParameter);
            }

            var serverGuid = FENROBEXGlobalConfigurations.Instance.ServerGuid;
            try
            {
                // Folders are created before the database, so a failure here stops the method
                // before any database is created.
                CreateServerFolders(serverGuid);
            }
            catch
            {
                throw;
            }


            // CreateServerDB returns the DAL that every later step, and every other method of this
            // class, works through.
            _serverDAL = FENROBEXDataBaseManager.Instance.CreateServerDB(serverGuid, type, GetServerDataBaseName(serverGuid), user, login, password, secure, isCloudServer, isHybridServer);
            _isServerExists = true;

            // These are the values a new server starts with: the schema version constant, the
            // executing assembly's version as firmware version, a remote server count of zero, and
            // the default protocol name.
            serverConfigurations.AddParamWithValue(StandardConfigurationEnum.STD_DB_VERSION, SERVER_DB_VERSION.ToString());
            serverConfigurations.AddParamWithValue(StandardConfigurationEnum.ServerFirmwareVersion, Assembly.GetExecutingAssembly().GetName().Version.ToString());
            serverConfigurations.AddParamWithValue(StandardConfigurationEnum.RemoteServers, 0);
            serverConfigurations.AddParamWithValue(StandardConfigurationEnum.SecurityAllowedProtocols, PQZ_PROTOCOL_DEFAULT_NAME);

            // Seeds a single map provider entry into the new database.
            var mapProviders = new List<MapProvider>() { new MapProvider("OpenStreetMapProvider", true,null) };
            _serverDAL.LoadMapProviders(mapProviders);



            // Daylight saving state is taken once, from the local time zone at creation time.
            var isDaylightSavingTime = TimeZone.CurrentTimeZone.IsDaylightSavingTime(DateTime.Now);
            serverConfigurations.AddParamWithValue(StandardConfigurationEnum.IsDaylightSavingTime, isDaylightSavingTime);
            // The local ports list starts with a single entry.
            var seretPorts = new ListValuesContainer<ushort>() { 25015};
            serverConfigurations.AddParamWithValue(StandardConfigurationEnum.LocalPorts, seretPorts);

            serverConfigurations.AddParamWithValue(StandardConfigurationEnum.STD_SSH_FINGERPRINTS, DEFAULT_SSHFINGERSRINTS);


            FENROBEXGlobalConfigurations.Instance.DataBaseType = type;
            // The global configuration keeps the connection string only in encrypted form.
            // ServerGuid is replaced with the GUID the DAL reports.
            FENROBEXGlobalConfigurations.Instance.DataSourceConnectionString = Encryption.EncryptWithTripleDES(_serverDAL.ConnectionString);
            FENROBEXGlobalConfigurations.Instance.ServerGuid = _serverDAL.ServerGuid;
            // Saves whatever is left in the container, now without the connection settings and
            // with the added defaults, as the instance configuration.
            FENROBEXConfigurationManager.Instance.SetInstanceConfiguration(serverConfigurations, Guid.Empty, string.Empty, out _);


            // The ServerCreated event is raised last, after the database and configuration have
            // been written.
            SystemEvent eventClass = new SystemEvent(_serverDAL.ServerGuid, EventClass.ServerCreated, PQZDateTime.UtcNowTelroLor, 30);
            FENROBEXEventManager.Instance.RaiseAndStoreEvent(eventClass);
        }


        /// <summary>
        /// Attaches to a server database that already exists. Unlike CreateServer, it reads
        /// parameters without removing them. It sets the global ServerGuid and DataBaseType before
        /// connecting. InitializeServer then builds _serverDAL, after which local components and
        /// remote servers are loaded. It throws if the server is missing from the database or if
        /// either load does not complete.
        /// </summary>
        public void AddExistsingServer(ConfigurationParameterAndValueContainer serverConfigurations)
        {
            if (_serverDAL != null)
            {
                throw new Exception("Server already exist");
            }
            if (serverConfigurations == null)
            {
                throw new ArgumentNullException("Configuration must be initiate");
            }
            // If the stored GUID does not parse, serverGuid is Guid.Empty.
            Guid.TryParse(serverConfigurations.GetConfigurationValue<string>(StandardConfigurationEnum.STD_SERVER_GUID), out Guid serverGuid);
            FENROBEXGlobalConfigurations.Instance.ServerGuid = serverGuid;
            Enum.TryParse(serverConfigurations.GetConfigurationValue<string>(StandardConfigurationEnum.DataBaseType), out DataBaseType dbType);
            FENROBEXGlobalConfigurations.Instance.DataBaseType = dbType;
            serverConfigurations.TryGetConfigurationValue<string>(StandardConfigurationEnum.SQLServerUserName, out string user);
            serverConfigurations.TryGetConfigurationValue<string>(StandardConfigurationEnum.SQLServerUserPassword, out string login);
            string password = string.Empty;
            if (serverConfigurations.TryGetConfigurationValue<string>(StandardConfigurationEnum.SQLServerPassword, out string encryptedPassword)
                && !string.IsNullOrEmpty(encryptedPassword))
            {
                password = Encryption.DecryptWithTripleDES(encryptedPassword);
            }
            var secure = false;
            serverConfigurations.TryGetConfigurationValue<bool>(StandardConfigurationEnum.SQLServerSecure, out secure);
            serverConfigurations.TryGetConfigurationValue<bool>(StandardConfigurationEnum.IsCloud, out bool isCloudServer);
            serverConfigurations.TryGetConfigurationValue<bool>(StandardConfigurationEnum.IsHybrid, out bool isHybridServer);
            try
            {
                CreateServerFolders(serverGuid);
            }
            catch
            {
                throw;
            }

            // Unlike CreateServerDB, this call returns only a connection string. The DAL itself is
            // built later by InitializeServer.
            var connectionString = FENROBEXDataBaseManager.Instance.CreateServerDataBase(dbType, GetServerDataBaseName(serverGuid), user, login, password, true, secure, isCloudServer, isHybridServer);
            FENROBEXGlobalConfigurations.Instance.DataSourceConnectionString = Encryption.EncryptWithTripleDES(connectionString);
            InitializeServer(false, false);


            // A null _serverDAL after initialization means the database held no server record.
            if (_serverDAL == null)
                throw new ErrorException(PQZStatus.ServerNotExistsInTheDB, "");

            // The GUID parsed from configuration is written again after initialization, so it is
            // the value that remains in the global configuration.
            FENROBEXGlobalConfigurations.Instance.ServerGuid = serverGuid;

            // A server that is neither local nor licensed becomes ServerNotActive. Otherwise the
            // status moves to Starting, unless it is still ServerNotInitiated, which is kept.
            if (!FENROBEXGlobalConfigurations.Instance.IsServerIsLocalOrLicenseIsValid())
            {
                _serviceStatus = FENROBEXServiceStatusEnum.ServerNotActive;
            }
            else if (_serviceStatus != FENROBEXServiceStatusEnum.ServerNotInitiated)
            {
                _serviceStatus = FENROBEXServiceStatusEnum.Starting;
            }
            // The flag is cleared first so that the check below reflects only this load.
            IsPhysicalAndVirtualComponentsLoaded = false;
            InitializeLocalComponents();
            if (!IsPhysicalAndVirtualComponentsLoaded)
            {
                throw new Exception("Physical and virtual components must be loaded before starting the service");
            }
            InitializeRemoteServers();
            if (!IsRemoteServersLoaded)
            {
                throw new Exception("Remote Servers must be loaded before starting the service");
            }
        }


        /// <summary>
        /// Registers a remote server in stages. First come identity, not-self,
        /// not-already-connected, license, master admin password, database and session checks; each
        /// returns its own status on failure. A compatibility check follows for the FENROBEXOut
        /// server type. Next, the new server's own remote list is checked against servers already
        /// known here. Only then is it persisted and added to both dictionaries, an event raised
        /// and the component lists refreshed.
        /// </summary>
        public PQZStatus AddRemoteServer(string url, string userName, string password, string userNameToAddServer, out Guid remoteServerID, out string certificateData)
        {
            remoteServerID = Guid.Empty;
            certificateData = string.Empty;
            var listObject = _serverDAL.GetLastConfiguration<ListValuesContainer<string>>(StandardConfigurationEnum.Certificates);
            var remoteServiceKeys = listObject == null ? new ListValuesContainer<string>() : listObject;
            var remoteServer = new FENROBEXRemoteServer(url, userName, password);
            IdentifyResponse remoteServerDetails = null;
            List<FENROBEXRemoteServer> remoteServerssOfremoteServer;
            List<Guid> remoteServerGuids;
            try
            {
                remoteServerDetails = remoteServer.RequestIdentify();
                remoteServerID = remoteServerDetails.ServerGuid;

                remoteServer.SetServerGuid(remoteServerDetails.ServerGuid);

                // This sets the process-wide ServicePointManager protocol list, which applies to
                // every later connection made through it in this process.
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                if (remoteServerDetails.ServerGuid == FENROBEXGlobalConfigurations.Instance.ServerGuid)
                {
                    return PQZStatus.RemoteServerEqualsToCurrent;
                }

                // A server already in the directly connected dictionary is rejected with its own
                // status.
                if (_remoteServersDirectlyConnected.ContainsKey(remoteServerDetails.ServerGuid))
                {
                    return PQZStatus.RemoteServerAlreadyRecognition;
                }
                if (!remoteServer.CheckLicenseInstalled())
                {
                    return PQZStatus.ServerLicenseInvalid;
                }

                if (!remoteServer.CheckMasterAdminPassword(remoteServerDetails.ServerGuid))
                {
                    return PQZStatus.InvalidMasterAdminKey;
                }

                if (!remoteServer.CheckDataBaseExists())
                {
                    return PQZStatus.ServerDBDoesNotExist;
                }

                var remoteServerSession = remoteServer.OpenSession();
                // Any session status other than OK is returned to the caller unchanged.
                if (remoteServerSession != PQZStatus.OK)
                    return remoteServerSession;
            }
            catch (ErrorException ex)
            {
                // When the remote certificate is rejected, the certificate the security manager
                // captured for that URI is taken from it and returned through certificateData.
                if(ex.ErrorStatus == PQZStatus.InvalidCertificate)
                {
                    FENROBEXSecurityManager.Instance.TryGetAndRemoveCertificate(ex.URI, out certificateData);
                }
                return ex.ErrorStatus;
            }
            catch (Exception ex)
            {
                // Any other failure is logged and reported as a communication failure.
                WriteMessageLog(ex.Message, EventLogEntryType.Error);
                return PQZStatus.CommunicationFailure;
            }
            if (FENROBEXGlobalConfigurations.Instance.ServerType == FENROBEXApplicationType.FENROBEXOut)
            {
                // The compatibility check runs only when this server's type is FENROBEXOut.
                var qts = CheckCompatiblilityWithPush(remoteServer, remoteServerDetails.ProductVersion);
                if (qts != PQZStatus.OK)
                    return qts;
            }


            try
            {
                remoteServer.RefreshRemoteServersList();
                remoteServerssOfremoteServer = remoteServer.GetAllRemoteServers();
            }
            catch
            {
                throw;
            }

            remoteServerGuids = GetAllRemoteServersIDs();
            // The new server is refused, with its session closed, when its GUID is already among
            // the IDs from GetAllRemoteServersIDs.
            if (remoteServerGuids.Contains(remoteServer.ServerGuid))
            {
                remoteServer.CloseSession();
                return PQZStatus.RemoteServerEqualsToCurrent;
            }

            foreach (var currentRemoteServer in remoteServerssOfremoteServer)
            {
                // The new server is also refused when any server it reports is already known here
                // or is this server itself. For example, if server A adds server B and B already
                // lists A, the link is rejected.
                if (remoteServerGuids.Contains(currentRemoteServer.ServerGuid) || currentRemoteServer.ServerGuid == this.ServerDAL.ServerGuid)
                {
                    remoteServer.CloseSession();
                    return PQZStatus.RemoteServerEqualsToCurrent;
                }
            }

            try
            {
                // The database is written before the in-memory maps, so a failure here leaves both
                // dictionaries unchanged.
                _serverDAL.AddRemoteServer(remoteServer.ServerGuid, url, userName, password);
            }
            catch
            {
                throw;
            }


            _remoteServerOfDirectlyConnectedLock.EnterWriteLock();
            try
            {
                // Dictionary.Add throws on a duplicate key, so these inserts depend on the GUID
                // checks above.
                _remoteServersDirectlyConnected.Add(remoteServer.ServerGuid, remoteServer);
            }
            finally
            {
                _remoteServerOfDirectlyConnectedLock.ExitWriteLock();
            }


            _remoteServersOfRemoteServersLock.EnterWriteLock();
            try
            {
                foreach (var newRemoteServer in remoteServerssOfremoteServer)
                {
                    // Every server the new remote reports is also recorded, keyed by its GUID, in
                    // the second-level dictionary.
                    _remoteServersOfRemoteServers.Add(newRemoteServer.ServerGuid, newRemoteServer);
                }
            }
            finally
            {
                _remoteServersOfRemoteServersLock.ExitWriteLock();
            }
            var eventClass = new SystemEvent(this.ServerDAL.ServerGuid, EventClass.RemoteServerAdded, PQZDateTime.UtcNowTelroLor, new List<string>() { url },
                30, generatedBy: userNameToAddServer);
            FENROBEXEventManager.Instance.RaiseAndStoreEvent(eventClass);
            // The new server's component list is fetched first, and then this manager's remote
            // component list is updated from it.
            remoteServer.RefreshRemoteComponentsList();
            UpdateRemoteComponentsList();
            return PQZStatus.OK;
        }

        /// <summary>
        /// Gates a remote server by version before it can be added. Major version 0 is rejected,
        /// and so is major 1 with Build below 5. For example, 1.3.4 is rejected while 1.0.5 and
        /// 2.0.0 pass; Minor is never checked. The remote is then asked for its ServerDBVersion,
        /// and it is accepted only if that version is at least 4.1.
        /// </summary>
        private PQZStatus CheckCompatiblilityWithPush(FENROBEXRemoteServer newRemoteServer, Version remoteServrVersion)
        {
            if(remoteServrVersion.Major < 1)
            {
                return PQZStatus.ProductNotCompatibleWithFENROBEXServer;
            }
            if (remoteServrVersion.Major == 1 && remoteServrVersion.Build <5)
            {
                return PQZStatus.ProductNotCompatibleWithFENROBEXServer;
            }
            var request = new FENROBEXRequest();
            request.AddRecord(new GetInstantConfigurationRecord(null, new List<ConfigurationParameterBase>() {
                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ServerDBVersion)}));
            // A null response is treated as a general failure, not as an incompatibility.
            var response = newRemoteServer.Request(request);
            if (response == null)
            {
                return PQZStatus.GeneralFailure;
            }

            // The first record is expected to hold the instant configuration. An ErrorRecord
            // passes its own status through, and any other record type counts as incompatible.
            var instantRecord = response.GetRecord(0) as InstantConfigurationRecord;
            if(instantRecord == null)
            {
                var errorRecord = response.GetRecord(0) as ErrorRecord;
                if(errorRecord != null)
                {
                    return errorRecord.Status;
                }
                return PQZStatus.ProductNotCompatibleWithFENROBEXServer;
            }
            // The string is parsed with Utils.ParseUpdateVersion. For example, "4.0" fails and
            // "4.1" or "5.2" pass. A missing value is also rejected.
            if (instantRecord.Configuration.TryGetConfigurationValue<string>(StandardConfigurationEnum.ServerDBVersion, out string remoteServerDBVersion)
                && Utils.ParseUpdateVersion(remoteServerDBVersion)>=new Version(4, 1))
            {
                    return PQZStatus.OK;
            }
            return PQZStatus.ProductNotCompatibleWithFENROBEXServer;
        }

        /// <summary>
        /// Changes the URL and credentials of a server that is already connected directly. The
        /// server is stopped, the new values are applied to it, and the identity, license, admin,
        /// database and session checks are run again. The known-server checks follow. On success
        /// the change is saved to the database, an UpdateRemoteServer event is raised and the
        /// server is started again.
        /// </summary>
        public PQZStatus UpdateRemoteServer(Guid remoteServerID, string url, string userName, string password)
        {
            FENROBEXRemoteServer remoteServer;
            if (!_remoteServersDirectlyConnected.TryGetValue(remoteServerID, out remoteServer))
            {
                // Only servers in the directly connected dictionary can be updated.
                return PQZStatus.RemoteServerNotExists;
            }
            remoteServer.Stop();
            remoteServer.URI = url;
            remoteServer.UserName = userName;
            remoteServer.Password = password;
            List<FENROBEXRemoteServer> remoteServerssOfremoteServer;
            List<Guid> remoteServerGuids;
            try
            {
                var checkServerDetails = remoteServer.RequestIdentify();

                if (checkServerDetails.ServerGuid == FENROBEXGlobalConfigurations.Instance.ServerGuid)
                {
                    return PQZStatus.RemoteServerEqualsToCurrent;
                }
                if (!remoteServer.CheckLicenseInstalled())
                {
                    return PQZStatus.ServerLicenseInvalid;
                }

                if (!remoteServer.CheckMasterAdminPassword(checkServerDetails.ServerGuid))
                {
                    return PQZStatus.InvalidMasterAdminKey;
                }

                if (!remoteServer.CheckDataBaseExists())
                {
                    return PQZStatus.ServerDBDoesNotExist;
                }

                remoteServer.OpenSession();
            }
            catch
            {
                // Any exception during the checks is reported as a communication failure.
                return PQZStatus.CommunicationFailure;
            }

            try
            {
                remoteServer.RefreshRemoteServersList();
                remoteServerssOfremoteServer = remoteServer.GetAllRemoteServers();
            }
            catch
            {
                throw;
            }

            remoteServerGuids = GetAllRemoteServersIDs();
            if (remoteServerGuids.Contains(remoteServer.ServerGuid))
            {
                return PQZStatus.RemoteServerEqualsToCurrent;
            }

            foreach (var currentRemoteServer in remoteServerssOfremoteServer)
            {
                if (remoteServerGuids.Contains(currentRemoteServer.ServerGuid))
                {
                    return PQZStatus.RemoteServerEqualsToCurrent;
                }
            }

            try
            {
                // The database record is updated only after every check has passed, and the server
                // is restarted after the event is raised.
                _serverDAL.UpdateRemoteServer(remoteServerID, url, userName, password);
            }
            catch
            {
                throw;
            }
            var eventClass = new SystemEvent(this.ServerDAL.ServerGuid, EventClass.RemoteServerUpdated, PQZDateTime.UtcNowTelroLor, new List<string>() { url },
                30);
            FENROBEXEventManager.Instance.RaiseAndStoreEvent(eventClass);
            remoteServer.Start();
            return PQZStatus.OK;
        }


        /// <summary>
        /// Replaces the stored certificate list as a whole with the given strings, stored as a
        /// VSTRING list value.
        /// </summary>
        public void UpdateCertificate(IEnumerable<string> certificates)
        {
            _serverDAL.SetConfiguration(new ConfigurationParameterAndValue(StandardConfigurationEnum.Certificates,
                 new FENROBEXValue<ListValuesContainer<string>>(new ListValuesContainer<string>(certificates),
                 FENROBEXType.VSTRING)));
        }


        /// <summary>
        /// A direct pass-through to the server DAL, so it needs an existing server.
        /// </summary>
        public void SetServerConfiguration(ConfigurationParameterAndValue value)
        {
            _serverDAL.SetConfiguration(value);
        }

        /// <summary>
        /// Returns the latest stored value for the parameter, as read through the DAL.
        /// </summary>
        public ConfigurationParameterAndValue GetServerConfiguration(ConfigurationParameterBase value)
        {
            return _serverDAL.GetLastConfiguration(value);
        }

        /// <summary>
        /// Writes an empty list instead of removing the parameter, so the Certificates parameter
        /// keeps a value that is an empty list.
        /// </summary>
        public void DeleteWhiteCertificateList()
        {
            _serverDAL.SetConfiguration(new ConfigurationParameterAndValue(StandardConfigurationEnum.Certificates,
                new FENROBEXValue<ListValuesContainer<string>>(new ListValuesContainer<string>(new List<string>()),
                FENROBEXType.VSTRING)));
        }
        #region Components

        /// <summary>
        /// Takes a copy of the keys of components waiting for upgrade under the read lock. It then
        /// upgrades each one outside the lock, because UpgradeComponentDB takes the same lock
        /// itself, including for writing. A failing component is logged, and the loop goes on to
        /// the next one.
        /// </summary>
        public void UpgradeAllOutdatedComponentsDB(Guid session)
        {
            _localComponentsLock.EnterReadLock();
            List<Guid> needToUpgradeKeys;
            try
            {
                needToUpgradeKeys = _needToUpgradeComponents.Keys.ToList();
            }
            finally
            {
                _localComponentsLock.ExitReadLock();
            }

            foreach (var compKey in needToUpgradeKeys)
            {
                try
                {
                    UpgradeComponentDB(compKey, session);
                }
                catch (Exception ex)
                {
                    WriteMessageLog("Fail to upgrade component " + compKey + " ex: " + ex.Message, EventLogEntryType.Error);
                }
            }
        }

        /// <summary>
        /// Upgrades one component's database to COMPONENT_DB_VERSION and brings the component
        /// online. The component is marked UpgradeRequired, its database is upgraded, and its
        /// database, component and unit type are initialised again. It is then moved from the
        /// waiting map to the local components map and marked Connected. After that it is
        /// registered in the tag map and security, and an event is written. Every exception is
        /// rethrown as an ErrorException with GeneralFailure.
        /// </summary>
        public void UpgradeComponentDB(Guid compGuid, Guid sessionID)
        {
            if (_serverDAL == null)
            {
                throw new Exception("Server does not exist");
            }
            try
            {
                _localComponentsLock.EnterReadLock();
                FENROBEXLocalComponent comp;
                try
                {
                    _needToUpgradeComponents.TryGetValue(compGuid, out comp);
                }
                finally
                {
                    _localComponentsLock.ExitReadLock();
                }
                var userName = FENROBEXSecurityManager.Instance.GetUserNameFromSessionID(sessionID);
                string connectionString;
                string type;
                // The connection string and database type are read from the server database, not
                // from the component object.
                _serverDAL.GetComponentConnectionStrAndDBType(compGuid, out connectionString, out type);
                Enum.TryParse(type, out DataBaseType dataBaseType);
                comp.DAL.ConnectionStatus = DataBaseStatus.UpgradeRequired;
                FENROBEXDataBaseManager.Instance.UpgradeComponentDataBase(dataBaseType, connectionString, COMPONENT_DB_VERSION);
                comp.InitiateDB();
                comp.Initiate();
                comp.InitiateUnitType();
                comp.Log += WriteMessageLog;
                InitLocalComponent(comp);
                _localComponentsLock.EnterWriteLock();
                try
                {
                    var physicalComponent = comp as FENROBEXPhysicalComponent;
                    // The removal from the waiting map and the insertion into _localComponents
                    // happen under one write lock, so a reader never sees the component in both
                    // maps or in neither.
                    _needToUpgradeComponents.Remove(compGuid);
                    comp.DAL.ConnectionStatus = DataBaseStatus.Connected;
                    _localComponents.Add(compGuid, physicalComponent);
                }
                finally
                {
                    _localComponentsLock.ExitWriteLock();
                }
                // Tag map and security registration come only after the component is in
                // _localComponents.
                AddComponentToTagMap(comp);
                AddComponentToSecurity(comp);
                WriteNewEventOnComponent(comp.CompGuid.ToString(), EventClass.ComponentUpdated, userName);
                WriteMessageLog("UpgradePhysicalComponent: Finished upgrading component", EventLogEntryType.Information);
            }
            catch (Exception ex)
            {
                throw new ErrorException(PQZStatus.GeneralFailure, "Exception : " + ex.Message);
            }
        }

        /// <summary>
        /// Upgrades the server database to SERVER_DB_VERSION. It uses the global database type and
        /// the DAL's connection string, then sets the service status to Starting. Failures are
        /// rethrown as ErrorException with GeneralFailure.
        /// </summary>
        public void UpgradeServerDB()
        {
            try
            {
                var dataBaseType = FENROBEXGlobalConfigurations.Instance.DataBaseType;
                var connectionString = _serverDAL.ConnectionString;
                FENROBEXDataBaseManager.Instance.UpgradeServerDataBase(dataBaseType, connectionString, SERVER_DB_VERSION);
                _serviceStatus = FENROBEXServiceStatusEnum.Starting;
                WriteMessageLog("UpgradeServer: Finished upgrading server", EventLogEntryType.Information);
            }
            catch (Exception ex)
            {

                throw new ErrorException(PQZStatus.GeneralFailure, "Exception : " + ex.Message);
            }
        }
        /// <summary>
        /// Deletes the server's database and folders. It is refused while any local component is
        /// registered.
        /// </summary>
        public void RemoveServer()
        {
            if (_localComponents.Count != 0)
            {
                throw new ErrorException(PQZStatus.CanNotDeleteServerWithComponents, "Can't delete server with components");
            }
            try
            {
                // The GUID is saved before _serverDAL is cleared, because the ServerDeleted event
                // raised afterwards needs it.
                Guid serverGuid = _serverDAL.ServerGuid;
                _serverDAL.DeleteServerDataBase();
                DeleteServerFolders(serverGuid);
                _serverDAL = null;
                // The stored connection string is cleared along with the DAL, and
                // _serverDBWasDeleted records that the deletion happened.
                FENROBEXGlobalConfigurations.Instance.DataSourceConnectionString = string.Empty;
                _serverDBWasDeleted = true;
                var eventClass = new SystemEvent(serverGuid, EventClass.ServerDeleted, PQZDateTime.UtcNowTelroLor, 30);
                FENROBEXEventManager.Instance.RaiseAndStoreEvent(eventClass);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Looks up a component on a remote server and turns the outcome into a status. An unknown
        /// server gives CouldNotFindComponent, a server that is not Connected gives
        /// RemoteServerConnectionFailed, and after that the component lookup decides. comp is null
        /// on the first two failure paths.
        /// </summary>
        public PQZStatus TryGetRemoteComponentWithStatus(Guid serverID, Guid compID, out FENROBEXRemoteComponent comp)
        {
            comp = null;

            FENROBEXRemoteServer remoteServer;
            if (!Instance.TryGetRemoteServer(serverID, out remoteServer))
            {
                return PQZStatus.CouldNotFindComponent;
            }
            if (remoteServer.Status != ServerStatus.Connected)
            {
                return PQZStatus.RemoteServerConnectionFailed;
            }

            if (remoteServer.TryGetComponent(compID, out comp))
            {
                return PQZStatus.OK;
            }
            else
            {
                return PQZStatus.CouldNotFindComponent;
            }
        }


        /// <summary>
        /// Removes remote servers in order: the database rows first, then each key that is directly
        /// connected. Each of those has its session closed, is stopped, is removed from the
        /// dictionary and gets its own event. Keys that are not directly connected produce no
        /// event. Finally every remote component owned by one of the removed servers is dropped
        /// here and in the instant data manager.
        /// </summary>
        public void RemoveRemoteServers(List<Guid> remoteServiceKeysToRemove, string userName)
        {
            try
            {
                _serverDAL.DeleteRemoteServers(remoteServiceKeysToRemove);
                _remoteServerOfDirectlyConnectedLock.EnterWriteLock();
                try
                {
                    foreach (var remoteServiceKeyToRemove in remoteServiceKeysToRemove)
                    {
                        if (_remoteServersDirectlyConnected.TryGetValue(remoteServiceKeyToRemove, out FENROBEXRemoteServer remoteServer))
                        {
                            remoteServer.CloseSession();
                            remoteServer.Stop();
                            _remoteServersDirectlyConnected.Remove(remoteServiceKeyToRemove);
                            var eventClass = new SystemEvent(this.ServerDAL.ServerGuid, EventClass.RemoteServerDeleted, PQZDateTime.UtcNowTelroLor, new List<string>() { remoteServer.URI },
                                30, generatedBy: userName);
                            FENROBEXEventManager.Instance.RaiseAndStoreEvent(eventClass);
                        }
                    }
                }
                finally
                {
                    _remoteServerOfDirectlyConnectedLock.ExitWriteLock();
                }
                // Keys are gathered into a set first and removed afterwards, because a Dictionary
                // cannot be changed while it is being enumerated.
                var compsToRemove = new HashSet<Guid>();

                _remoteComponentsLock.EnterWriteLock();
                try
                {
                    foreach (var remoteComp in _remoteComponents)
                    {
                        if (remoteServiceKeysToRemove.Contains(remoteComp.Value.RemoteServer.ServerGuid))
                        {
                            compsToRemove.Add(remoteComp.Key);
                        }
                    }

                    foreach (var compKey in compsToRemove)
                    {
                        _remoteComponents.Remove(compKey);
                        FENROBEXInstantDataManager.Instance.DeleteComponent(compKey);
                    }
                }
                finally
                {
                    _remoteComponentsLock.ExitWriteLock();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Deletes a component according to its kind. Local components go to DeleteLocalComponent,
        /// remote ones to RemoveRemoteComponent, and a found component of any other type throws. A
        /// GUID listed only in _componentsNoDataBase goes to DeleteComponentNoDataBase. If
        /// doRaiseEvent is set, a ComponentDeleted event is raised. Every failure is rethrown as
        /// ErrorException with DeleteComponentFailed.
        /// </summary>
        public void DeleteComponent(Guid compGuid, bool deleteDB, bool doRaiseEvent, Guid sessionID)
        {
            try
            {
                if (TryGetComponent(compGuid, true, true, out SolsaVel comp))
                {
                    var localComp = comp as FENROBEXLocalComponent;
                    if (localComp != null)
                    {
                        DeleteLocalComponent(localComp, deleteDB, sessionID);
                    }
                    else
                    {
                        var remoteComp = comp as FENROBEXRemoteComponent;
                        if (remoteComp != null)
                        {
                            RemoveRemoteComponent(remoteComp, deleteDB);
                        }
                        else
                        {
                            throw new Exception("component does not exist");
                        }
                    }
                }
                else if (_componentsNoDataBase.Contains(compGuid))
                {
                    DeleteComponentNoDataBase(compGuid);
                }

                if (doRaiseEvent)
                {
                    var userName = FENROBEXSecurityManager.Instance.GetUserNameFromSessionID(sessionID);
                    // When the session has no user name, the event is credited to the name of
                    // GeneratedByEnum.FENROBEX.
                    if (string.IsNullOrEmpty(userName))
                    {
                        userName = GeneratedByEnum.FENROBEX.ToString();
                    }
                    var eventClass = new SystemEvent(FENROBEXGlobalConfigurations.Instance.ServerGuid, EventClass.ComponentDeleted, PQZDateTime.UtcNowTelroLor, new List<string>() { compGuid.ToString() },
                        30, generatedBy: userName);
                    FENROBEXEventManager.Instance.RaiseAndStoreEvent(eventClass);
                }
            }
            catch (Exception ex)
            {
                throw new ErrorException(PQZStatus.DeleteComponentFailed, ex.Message);
            }
        }
        #endregion
    }
}
