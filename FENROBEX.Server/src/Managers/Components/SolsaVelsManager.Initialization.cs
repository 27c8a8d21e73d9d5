/*
 * Loads and maintains the server's view of its components: the server database, the local physical
 * and virtual components, and the directly connected remote servers with the components they
 * report. OnStart runs InitializeLocalComponents and then InitializeRemoteServers, and each is
 * guarded by a loaded flag. When no server database is available, a timer handler retries
 * InitializeServer and reruns OnStart once a server DAL exists. After local components load, two
 * background loops share _localComponents and _componentsNoDataBase under _localComponentsLock:
 * one moves components whose database has no connection into the no-database set, and the other
 * tries to reconnect them and move them back. Remote component lists are refreshed in parallel for
 * each connected server and merged into _remoteComponents as a set difference, and no method here
 * holds one reader-writer lock inside another.
 */
using Npgsql;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Statuses;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Component;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Exceptions;
using FENROBEX.FTP;
using FENROBEX.PQZIP;
using FENROBEX.Security;
using FENROBEX.Server.Common.GlobalConfigurations;
using FENROBEX.Server.Components;
using FENROBEX.Server.DataBase;
using FENROBEX.Server.DataBase.ServerDAL;
using FENROBEX.Server.Managers.DataBase;
using FENROBEX.Server.Managers.License;
using FENROBEX.Server.Managers.Security;
using FENROBEX.Server.Managers.Tasks;
using FENROBEX.Service;
using TelroLor;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;

namespace FENROBEX.Server.Managers.Components
{
    public partial class SolsaVelsManager : FENROBEXService
    {
        #region public methods
        /// <summary>
        /// Returns an XML string that describes each server database found for the given connection
        /// settings, checking each server's name and version configuration. For SQL Server and
        /// PostgreSQL it connects to the configured host. Any other database type is treated as
        /// SQLite, and the server names are then the file names found on disk.
        /// </summary>
        public string GetServersInfo(ConfigurationParameterAndValueContainer configurations)
        {
            List<ServerInfo> serversInfo = null;
            ConfigurationParameterBase standardComponentName = StandardConfigurationMapping.Instance[StandardConfigurationEnum.STD_NAME];
            ConfigurationParameterBase standardComponentVersion = StandardConfigurationMapping.Instance[StandardConfigurationEnum.Version];
            List<ConfigurationParameterBase> configurationToCheck = new List<ConfigurationParameterBase>() { standardComponentName, standardComponentVersion };

            bool encrypted = false;
            configurations.TryGetConfigurationValue(StandardConfigurationEnum.EncryptionInDataBase, out encrypted);
            try
            {
                DataBaseType dataBaseType;
                // If the stored type string does not parse, TryParse leaves dataBaseType at the
                // enum's default value, and the branch below follows that value.
                Enum.TryParse<DataBaseType>(configurations.GetConfigurationValue<string>(StandardConfigurationEnum.DataBase_DataBaseType), out dataBaseType);
                if (dataBaseType == DataBaseType.SQLServer || dataBaseType == DataBaseType.PostgreSQL)
                {
                    string hostName = configurations.GetConfigurationValue<string>(StandardConfigurationEnum.DataBase_Host);
                    string userName = configurations.GetConfigurationValue<string>(StandardConfigurationEnum.DataBase_UserName);
                    
                    // The user name and password are decrypted with TripleDES only when
                    // EncryptionInDataBase reads true. The host is always used as stored.
                    if(encrypted)
                        userName = Encryption.DecryptWithTripleDES(userName);

                    string userPassword = configurations.GetConfigurationValue<string>(StandardConfigurationEnum.DataBase_UserPassword);

                    if (encrypted)
                        userPassword = Encryption.DecryptWithTripleDES(userPassword);

                    bool integratedSecurity = false;
                    configurations.TryGetConfigurationValue<bool>(StandardConfigurationEnum.DataBase_IntegratedSecurity, out integratedSecurity);
                    bool encryptSQLConnection;
                    configurations.TryGetConfigurationValue<bool>(StandardConfigurationEnum.DataBase_EncryptSQLConnection, out encryptSQLConnection);
                    bool trustServerCertificate;
                    configurations.TryGetConfigurationValue<bool>(StandardConfigurationEnum.DataBase_TrustServerCertificate, out trustServerCertificate);

                    string componentNameFilter;
                    // GetAllServersNamesInHost also returns a component name filter through its
                    // out parameter, which is passed unchanged to GetServersInfo. The SQLite path
                    // passes null in its place.
                    var existingServers = FENROBEXDataBaseManager.Instance.GetAllServersNamesInHost(dataBaseType, hostName, userName, userPassword, integratedSecurity, encryptSQLConnection, trustServerCertificate, out componentNameFilter);
                    serversInfo = FENROBEXDataBaseManager.Instance.GetServersInfo(dataBaseType, existingServers, componentNameFilter, configurationToCheck);
                }
                else
                {
                    var existingServersPaths = GetExistingServersSQLite();
                    List<string> existingServersNames = new List<string>();
                    foreach (var existingServersPath in existingServersPaths)
                    {
                        FileInfo fileInfo = new FileInfo(existingServersPath);
                        // FileInfo.Name is the file name with its extension and without the
                        // directory, so each SQLite server is identified by its database file
                        // name.
                        string componentName = fileInfo.Name;
                        existingServersNames.Add(componentName);
                    }
                    serversInfo = FENROBEXDataBaseManager.Instance.GetServersInfo(DataBaseType.SQLite, existingServersNames, null, configurationToCheck);
                }
            }
            catch (Exception ex)
            {
                // An ErrorException is rethrown so its own status reaches the caller. Any other
                // failure, including a decryption or connection error, becomes an ErrorException
                // with FailTOConnectToDB and the original message.
                if (ex is ErrorException)
                    throw ex;
                else
                    throw new ErrorException(PQZStatus.FailTOConnectToDB, ex.Message);
            }
            return ServerComponentInfoUtil.GetXMLServersInfoString(serversInfo, true);
        }

        /// <summary>
        /// Looks a server GUID up first among directly connected servers and then among servers
        /// reached through them, taking each dictionary's read lock only while reading it. A direct
        /// connection wins when both dictionaries hold the GUID, and the method returns false when
        /// neither does.
        /// </summary>
        public bool TryGetRemoteServer(Guid remoteServerGuid, out FENROBEXRemoteServer remoteServer)
        {
            remoteServer = null;
            _remoteServerOfDirectlyConnectedLock.EnterReadLock();
            try
            {
                _remoteServersDirectlyConnected.TryGetValue(remoteServerGuid, out remoteServer);
            }
            finally
            {
                _remoteServerOfDirectlyConnectedLock.ExitReadLock();
            }

            if (remoteServer != null)
                return true;

            _remoteServersOfRemoteServersLock.EnterReadLock();
            try
            {
                _remoteServersOfRemoteServers.TryGetValue(remoteServerGuid, out remoteServer);
            }
            finally
            {
                _remoteServersOfRemoteServersLock.ExitReadLock();
            }
            if (remoteServer != null)
                return true;
            return false;
        }

        /// <summary>
        /// True only for servers in the directly connected dictionary, so a server known only
        /// through another server returns false.
        /// </summary>
        public bool IsDirectlyConnected(Guid serverGuid)
        {
            _remoteServerOfDirectlyConnectedLock.EnterReadLock();
            try
            {
                return _remoteServersDirectlyConnected.Keys.Contains(serverGuid);
            }
            finally
            {
                _remoteServerOfDirectlyConnectedLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Reapplies the blacklist to all components. A component whose UNIT_NAME_KEY, uppercased,
        /// is in the global BlackList is marked untrusted and gets FloorOverVoltage 1.0 with
        /// EnableFloorOverVoltage on, each stamped with the current time. Components that are not
        /// listed are left as they are, so this method never clears these settings once they are
        /// set.
        /// </summary>
        public void RefreshComponentBlackList()
        {
            foreach (var item in GetAllComponents())
            {
                string unitNameKey = item.GetLastConfiguration<string>(StandardConfigurationEnum.UNIT_NAME_KEY);
                if (!string.IsNullOrEmpty(unitNameKey))
                {
                    if (FENROBEXGlobalConfigurations.Instance.BlackList.Contains(unitNameKey.ToUpper()))
                    {
                        item.SetConfiguration(new ConfigurationParameterAndValue(StandardConfigurationEnum.UntrustedUnit, new FENROBEXValue<bool>(true)), PQZDateTime.NowTelroLor, "");
                        item.SetConfiguration(new ConfigurationParameterAndValue(StandardConfigurationEnum.FloorOverVoltage, new FENROBEXValue<double>(1.0)), PQZDateTime.NowTelroLor, "");
                        item.SetConfiguration(new ConfigurationParameterAndValue(StandardConfigurationEnum.EnableFloorOverVoltage, new FENROBEXValue<bool>(true)), PQZDateTime.NowTelroLor, "");
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Returning false marks this manager as one that needs a license to run.
        /// </summary>
        public override bool IsManagerCanRunWithoutLicense
        {
            get
            {
                return false;
            }
        }

        #region properties
        /// <summary>
        /// Folder for server databases under the global application data directory. The path is
        /// rebuilt on each read, so it follows any change to BaseAppDataDirectory.
        /// </summary>
        public String ServersBaseDirectory
        {
            get
            {
                return Path.Combine(FENROBEXGlobalConfigurations.Instance.BaseAppDataDirectory, SERVERS_FOLDER);
            }
        }
        /// <summary>
        /// Same rule as ServersBaseDirectory, but for component folders.
        /// </summary>
        public String ComponentsBaseDirectory
        {
            get
            {
                return Path.Combine(FENROBEXGlobalConfigurations.Instance.BaseAppDataDirectory, COMPONENTS_FOLDER);
            }
        }
        public FENROBEXServerDAL ServerDAL
        {
            get
            {
                return _serverDAL;
            }
        }
        /// <summary>
        /// True when at least one local component is loaded. Components moved to the no-database
        /// set are not counted, because they are removed from _localComponents.
        /// </summary>
        public bool IsPhysicalOrVirtualComponentExists { get { return _localComponents.Count > 0; } }

        #endregion

        /// <summary>
        /// Local components must load before remote servers. If either loader leaves its flag
        /// false, startup stops with an exception, and RunOperation(0) runs only after both
        /// succeed. With no server DAL, both loaders mark themselves loaded with nothing in them,
        /// so startup still completes.
        /// </summary>
        protected override void OnStart()
        {
            InitializeLocalComponents();
            if (!IsPhysicalAndVirtualComponentsLoaded)
                throw new Exception("Physical and virtual components must be loaded before starting the service");

            InitializeRemoteServers();
            if (!IsRemoteServersLoaded)
                throw new Exception("Remote Servers must be loaded before starting the service");

            RunOperation(0);
        }
        
        /// <summary>
        /// Opens the configured server database, or, when none is configured and the database was
        /// not deleted, creates a SQLite server. On success _serverDAL is set, the server database
        /// is upgraded if it is older than SERVER_DB_VERSION, the stored version is raised to the
        /// running assembly's version, certificates are initialized, and the retry timer is
        /// stopped. Any failure on the existing-database path leaves _serverDAL null, and
        /// TryConnectNoDBServer relies on that to retry.
        /// </summary>
        private void InitializeServer(bool isFromServer, bool isAutoCreateServer)
        {
            var configurations = FENROBEXGlobalConfigurations.Instance;
            if (!string.IsNullOrEmpty(configurations.DataSourceConnectionString))
            {
                string sqlConnectionString = string.Empty;
                try
                {
                    DataBaseType dataBaseType = configurations.DataBaseType;
                   var  connectionStringInConfig = configurations.DataSourceConnectionString;
                    sqlConnectionString = connectionStringInConfig;
                    // The stored connection string may be plain or TripleDES-encrypted. If
                    // decryption throws, the value is taken as plain text and used as is, and the
                    // configuration is overwritten with its encrypted form so that later starts
                    // decrypt it.
                    try
                    {
                        sqlConnectionString = Encryption.DecryptWithTripleDES(connectionStringInConfig);
                    }
                    catch
                    {
                        configurations.DataSourceConnectionString = Encryption.EncryptWithTripleDES(connectionStringInConfig);
                    }
                    Guid serverGuid = configurations.ServerGuid;
                    _serverDAL = FENROBEXDataBaseManager.Instance.CreateServerOnExistingDB(serverGuid, dataBaseType, sqlConnectionString);

                    // new Version throws if the stored version string is empty or malformed, and
                    // the catch below then drops the DAL. _isServerExists is set only after this
                    // read succeeds, and the catch does not reset it.
                    Version serverDBVersion = new Version(_serverDAL.GetLastConfiguration<string>(StandardConfigurationEnum.STD_DB_VERSION));
                    _isServerExists = true;
                    WriteMessageLog("brefore upgade", EventLogEntryType.Warning);
                    if (serverDBVersion < SERVER_DB_VERSION)
                        UpgradeServerDB();

                    WriteMessageLog("after upgade", EventLogEntryType.Warning);

                    string componentVersion = _serverDAL.GetLastConfiguration<string>(StandardConfigurationEnum.Version);
                    Version fenroBexVersion = Assembly.GetExecutingAssembly().GetName().Version;
                    WriteMessageLog("Version : " + fenroBexVersion, EventLogEntryType.Warning);

                    if (string.IsNullOrEmpty(componentVersion) || new Version(componentVersion) < fenroBexVersion)
                        _serverDAL.SetConfiguration(new ConfigurationParameterAndValue(StandardConfigurationEnum.Version, new FENROBEXValue<string>(fenroBexVersion.ToString())));

                    string serverCertificateTumbprint = string.Empty;
                    // The thumbprint stays empty unless the configuration read returns status OK
                    // and holds a string value. InitCertificates receives it together with the
                    // whitelist certificates.
                    ConfigurationParameterAndValue configurationParameterAndValue = GetServerConfiguration((StandardConfigurationMapping.Instance)[StandardConfigurationEnum.CertificateTumbprint]);
                    if (configurationParameterAndValue != null && configurationParameterAndValue.Status == PQZStatus.OK)
                    {
                        FENROBEXValue<string> fenroBexValue = configurationParameterAndValue.ConfigurationValue as FENROBEXValue<string>;
                        if (fenroBexValue != null)
                        {
                            serverCertificateTumbprint = fenroBexValue.Value;
                        }
                    }


                    FENROBEXSecurityManager.Instance.InitCertificates(GetWhiteListCertificates(), serverCertificateTumbprint);


                    // This line is reached only when the database opened, so the retry timer stops
                    // only after a successful load.
                    StopNoDBServerTimer();
                }
                catch (Exception ex)
                {
                    _serverDAL = null;
                    WriteMessageLog("Fail to load server DB. ex : " + ex.ToString(), EventLogEntryType.Error);
                }
            }
            else if (!_serverDBWasDeleted)
            {
                // With no connection string and no deleted database, a SQLite server is created
                // with an empty host and empty credentials, and its name depends on whether this
                // machine is a local server. Errors from CreateServer are not caught here and
                // reach the caller.
                ConfigurationParameterAndValueContainer configurationParameterAndValueContainer = new ConfigurationParameterAndValueContainer();
                configurationParameterAndValueContainer.AddParamWithValue<string>(StandardConfigurationEnum.DataBaseType, DataBaseType.SQLite.ToString());
                configurationParameterAndValueContainer.AddParamWithValue<string>(StandardConfigurationEnum.DataBase_Host, "");
                configurationParameterAndValueContainer.AddParamWithValue<string>(StandardConfigurationEnum.DataBase_UserName, "");
                configurationParameterAndValueContainer.AddParamWithValue<string>(StandardConfigurationEnum.DataBase_UserPassword, "");

                if (FENROBEXGlobalConfigurations.Instance.IsLocalMachineServer)
                    configurationParameterAndValueContainer.AddParamWithValue<string>(StandardConfigurationEnum.STD_NAME, "Common_LocalServer_VirtualName");
                else
                    configurationParameterAndValueContainer.AddParamWithValue<string>(StandardConfigurationEnum.STD_NAME, "Common_FENROBEXServer_VirtualName");

                CreateServer(configurationParameterAndValueContainer);

                // Same thumbprint read and certificate setup as on the existing-database path, now
                // applied to the server just created.
                string serverCertificateTumbprint = string.Empty;
                ConfigurationParameterAndValue configurationParameterAndValue = GetServerConfiguration((StandardConfigurationMapping.Instance)[StandardConfigurationEnum.CertificateTumbprint]);
                if (configurationParameterAndValue != null && configurationParameterAndValue.Status == PQZStatus.OK)
                {
                    FENROBEXValue<string> fenroBexValue = configurationParameterAndValue.ConfigurationValue as FENROBEXValue<string>;
                    if (fenroBexValue != null)
                    {
                        serverCertificateTumbprint = fenroBexValue.Value;
                    }
                }

                FENROBEXSecurityManager.Instance.InitCertificates(GetWhiteListCertificates(), serverCertificateTumbprint);
            }
        }

        /// <summary>
        /// Timer handler that retries loading the server database. Once the attempt limit is
        /// reached, or a DAL already exists, it stops the timer and runs OnStart; if the DAL is
        /// still null, OnStart then completes startup with no components. Otherwise it tries once
        /// more. On success, InitializeServer has already stopped the timer, and both loaded flags
        /// are cleared so that OnStart reloads components and remote servers from the new database.
        /// </summary>
        private void TryConnectNoDBServer(object source, ElapsedEventArgs e)
        {
            if (_numOfTimesTriedToRefreshNoDBServer >= NUM_OF_TIMES_TRY_RECONNECT_NO_DB_COMPS || _serverDAL != null)
            {
                StopNoDBServerTimer();
                OnStart();
                return;
            }
            _numOfTimesTriedToRefreshNoDBServer++;
            InitializeServer(false, false);
            if (_serverDAL != null)
            {
                IsPhysicalAndVirtualComponentsLoaded = false;
                IsRemoteServersLoaded = false;
                OnStart();
            }
        }

        /// <summary>
        /// Loads local components from the server database once, and later calls return at once
        /// until IsPhysicalAndVirtualComponentsLoaded is cleared. A component is admitted when it
        /// is virtual or allowed by the license manager, and then two background loops start with a
        /// fresh cancellation token. Any failure clears the list and leaves the flag false, which
        /// makes OnStart throw. Queued database upgrades and the OnlyBinaryFiles setting are
        /// applied afterwards, even if loading failed.
        /// </summary>
        private void InitializeLocalComponents()
        {
            if (IsPhysicalAndVirtualComponentsLoaded)
                return;
            // Cancelling first stops the loops from a previous load before _localComponents is
            // cleared.
            if (_refreshNonConnectedCts != null)
                _refreshNonConnectedCts.Cancel();
            _localComponents.Clear();
            if (_serverDAL == null)
            {
                IsPhysicalAndVirtualComponentsLoaded = true;
                return;
            }

            try
            {
                List<FENROBEXLocalComponent> localCompoents, componentsThatNeeedToUpgrade;
                GetPhysicalAndVirtualComponentsFromServerDAL(out localCompoents, out componentsThatNeeedToUpgrade);
                foreach (var component in localCompoents)
                {
                    // UnitType is compared by exact, case-sensitive string equality. A component
                    // that passes neither test is not added to _localComponents.
                    if (component.UnitType.Equals("Virtual") || FENROBEXLicenseManager.Instance.IsComponentAllowed(component.CompGuid, component.UnitType, component.IsInvestigation))
                    {
                        InitLocalComponent(component);
                        _localComponents.Add(component.CompGuid, component);
                        MoveInOrOutFromBlackList(component);
                    }
                }
                foreach (var item in componentsThatNeeedToUpgrade)
                {
                    _needToUpgradeComponents.Add(item.CompGuid, item);
                }
                IsPhysicalAndVirtualComponentsLoaded = true;

                if (_refreshNonConnectedCts != null)
                    _refreshNonConnectedCts.Cancel();
                // A new token source is created for each load, so cancelling it stops only the
                // loops created below.
                _refreshNonConnectedCts = new CancellationTokenSource();

                var token = _refreshNonConnectedCts.Token;
                // The async lambda is passed to the Task constructor, so the started task ends at
                // the first await, while the loop keeps running on the thread pool until the token
                // is cancelled. Each pass waits NO_COMP_REFRESH_TIME_INTERVAL, reads the
                // no-database count under the read lock, and calls TryConnectNoDBComponents only
                // when that count is above zero.
                Task tryConnectToNotConnectedTask = new Task(async () =>
                {
                    while (!token.IsCancellationRequested)
                    {
                        await Task.Delay(NO_COMP_REFRESH_TIME_INTERVAL);
                        int count = 0;
                        // Cancellation is checked after the delay and again after the count, so a
                        // cancel during the wait ends the loop without touching shared state.
                        if (token.IsCancellationRequested)
                            break;
                        try
                        {
                            _localComponentsLock.EnterReadLock();
                            count = _componentsNoDataBase.Count;
                        }
                        catch (Exception e)
                        { }
                        finally
                        {
                            _localComponentsLock.ExitReadLock();
                        }
                        if (token.IsCancellationRequested)
                            break;
                        if (count > 0)
                        {
                            try
                            {
                                TryConnectNoDBComponents(token);
                            }
                            catch (Exception e)
                            {
                                WriteMessageLog("Component Manager fail to refresh unloaded components : " + e.ToString(), EventLogEntryType.Error);
                            }
                        }
                    }
                    return;
                });

                // At each interval, takes a snapshot of _localComponents under the read lock and
                // collects the components whose DAL reports NoConnection. It then moves them,
                // under the write lock, from _localComponents into _componentsNoDataBase, where
                // the other loop retries them. Reading the statuses from the snapshot keeps the
                // lock free while each DAL status is read.
                Task checkIfComponentCanBeMovedToNoDBSectionTask = new Task(async () =>
                {
                    while (!token.IsCancellationRequested)
                    {
                        await Task.Delay(NO_COMP_REFRESH_TIME_INTERVAL);
                        List<Guid> componentToMoveToNotReachable = new List<Guid>();
                        List<FENROBEXLocalComponent> tmpLocalComponents = new List<FENROBEXLocalComponent>();
                        if (token.IsCancellationRequested)
                            break;
                        try
                        {
                            _localComponentsLock.EnterReadLock();
                            tmpLocalComponents.AddRange(_localComponents.Values);
                        }
                        catch (Exception e)
                        { }
                        finally
                        {
                            _localComponentsLock.ExitReadLock();
                        }
                        if (token.IsCancellationRequested)
                            break;
                        if (tmpLocalComponents.Count > 0)
                        {
                            try
                            {
                                foreach (var component in tmpLocalComponents)
                                {
                                    if (component.DAL.ConnectionStatus == DataBaseStatus.NoConnection)
                                    {
                                        componentToMoveToNotReachable.Add(component.CompGuid);
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                WriteMessageLog("Component Manager fail to refresh unloaded components : " + e.ToString(), EventLogEntryType.Error);
                            }
                        }
                        // Example: if A and B are local and B's DAL reports NoConnection, B leaves
                        // _localComponents and joins _componentsNoDataBase, while A stays.
                        if (componentToMoveToNotReachable.Count > 0)
                        {
                            try
                            {
                                _localComponentsLock.EnterWriteLock();
                                foreach (var compGuid in componentToMoveToNotReachable)
                                {
                                    _localComponents.Remove(compGuid);
                                    _componentsNoDataBase.Add(compGuid);
                                }
                            }
                            catch (Exception ex)
                            { }
                            finally
                            {
                                _localComponentsLock.ExitWriteLock();
                            }
                        }
                    }
                    return;
                });

                // Both loops start only after the components are in place, and they share the
                // token created above.
                tryConnectToNotConnectedTask.Start();
                checkIfComponentCanBeMovedToNoDBSectionTask.Start();

                IsPhysicalAndVirtualComponentsLoaded = true;
            }
            catch (Exception e)
            {
                WriteMessageLog("Component Manager fail to load : " + e.ToString(), EventLogEntryType.Error);
                _localComponents.Clear();
                IsPhysicalAndVirtualComponentsLoaded = false;
            }

            // This pass runs after the try block, so queued upgrades are attempted even when
            // loading failed. The keys are copied, so the loop is not affected if
            // UpgradeComponentDB changes the dictionary. A failure is logged and the remaining
            // components are still processed.
            foreach (Guid compGuid in (new List<Guid>(_needToUpgradeComponents.Keys)))
            {
                try
                {
                    UpgradeComponentDB(compGuid, Guid.Empty);
                }
                catch (Exception e)
                {
                    WriteMessageLog("Fail to upgrade component " + compGuid.ToString() + " ex: " + e.Message, EventLogEntryType.Error);
                }
            }
            // Copies the OnlyBinaryFiles configuration into IsShowSummaryWhenBinaryExists for each
            // component loaded above.
            foreach (var x in _localComponents)
            {
                bool isShowSummaryWhenBinaryExists = false;
                x.Value.TryGetLastConfiguration<bool>(StandardConfigurationEnum.OnlyBinaryFiles, out isShowSummaryWhenBinaryExists);
                x.Value.IsShowSummaryWhenBinaryExists = isShowSummaryWhenBinaryExists;
            }

        }

      
        /// <summary>
        /// Retries the components in _componentsNoDataBase. It works from a snapshot taken under
        /// the read lock and asks TryToToInitDALNotConnectedComps which of them can now be opened.
        /// It removes those from the no-database set and adds the licensed or virtual ones in the
        /// first returned list back to _localComponents. The second returned list goes to
        /// _needToUpgradeComponents, not to the local list. Cancellation is checked between steps,
        /// and a cancel returns before the upgrade pass.
        /// </summary>
        private void TryConnectNoDBComponents(CancellationToken token)
        {
            // The counter is raised on every call, including calls that reconnect nothing.
            _numOfTimesTriedToRefreshNoDBComps++;
            List<FENROBEXLocalComponent> componentsConnectedNow = new List<FENROBEXLocalComponent>();

            try
            {
                List<FENROBEXLocalComponent> loadedPhysicalComponents, loadedVirtualComponents;
                List<Guid> componentNoDataBaseSnapshot;
                try
                {
                    _localComponentsLock.EnterReadLock();
                    componentNoDataBaseSnapshot = new List<Guid>(_componentsNoDataBase);
                }
                finally
                {
                    _localComponentsLock.ExitReadLock();
                }
                if (token.IsCancellationRequested)
                    return;
                // The snapshot is passed by ref, so the callee may change the list, and this
                // method does not read it afterwards.
                TryToToInitDALNotConnectedComps(out loadedPhysicalComponents, out loadedVirtualComponents, ref componentNoDataBaseSnapshot);
                if (token.IsCancellationRequested)
                    return;
                if (_componentsNoDataBase.Count > 0)
                {
                    _localComponentsLock.EnterWriteLock();
                    try
                    {
                        // Every reconnected component leaves the no-database set, whether or not
                        // it passes the license check below. A physical component that fails that
                        // check is therefore in neither set afterwards.
                        foreach (var component in loadedPhysicalComponents)
                        {
                            _componentsNoDataBase.Remove(component.CompGuid);
                        }
                        foreach (var component in loadedVirtualComponents)
                        {
                            _componentsNoDataBase.Remove(component.CompGuid);
                        }
                    }
                    catch
                    { }
                    finally
                    {
                        _localComponentsLock.ExitWriteLock();
                    }
                }

                foreach (var component in loadedPhysicalComponents)
                {
                    if (token.IsCancellationRequested)
                        return;
                    // Same admission rule as the initial load. InitLocalComponent runs before the
                    // component is added, so the component is fully set up when other readers see
                    // it.
                    if (component.UnitType.Equals("Virtual") || FENROBEXLicenseManager.Instance.IsComponentAllowed(component.CompGuid, component.UnitType, component.IsInvestigation))
                    {
                        InitLocalComponent(component);
                        try
                        {
                            _localComponentsLock.EnterWriteLock();
                            _localComponents.Add(component.CompGuid, component);
                        }
                        finally
                        {
                            _localComponentsLock.ExitWriteLock();
                        }
                        componentsConnectedNow.Add(component);
                    }
                }
                if (token.IsCancellationRequested)
                    return;
                // The entries of the second list are queued for the upgrade pass below, under the
                // same write lock that guards the other shared collections.
                try
                {
                    _localComponentsLock.EnterWriteLock();
                    foreach (var item in loadedVirtualComponents)
                    {
                        _needToUpgradeComponents.Add(item.CompGuid, item);
                    }
                }
                finally
                {
                    _localComponentsLock.ExitWriteLock();
                }
            }
            catch (Exception e)
            {
                WriteMessageLog("Component Manager fail to load : " + e.Message, EventLogEntryType.Error);
            }

            // Same upgrade pass as after the initial load. It runs after the catch, so it also
            // follows a failed reconnect.
            foreach (Guid compGuid in (new List<Guid>(_needToUpgradeComponents.Keys)))
            {
                try
                {
                    UpgradeComponentDB(compGuid, Guid.Empty);
                }
                catch (Exception e)
                {
                    WriteMessageLog("Fail to upgrade component " + compGuid.ToString() + " ex: " + e.Message, EventLogEntryType.Error);
                }
            }
            // Only the components reconnected in this call get IsShowSummaryWhenBinaryExists
            // refreshed from OnlyBinaryFiles.
            foreach (var x in componentsConnectedNow)
            {
                bool isShowSummaryWhenBinaryExists = false;
                x.TryGetLastConfiguration<bool>(StandardConfigurationEnum.OnlyBinaryFiles, out isShowSummaryWhenBinaryExists);
                x.IsShowSummaryWhenBinaryExists = isShowSummaryWhenBinaryExists;
            }

        }

        /// <summary>
        /// Stops the server database retry timer, detaches TryConnectNoDBServer and disposes the
        /// timer. InitializeServer calls this after a successful load, and TryConnectNoDBServer
        /// calls it when it gives up or when a DAL already exists.
        /// </summary>
        private void StopNoDBServerTimer()
        {
            _tryReconnecthNoDBServerTimer.Stop();
            _tryReconnecthNoDBServerTimer.Elapsed -= TryConnectNoDBServer;
            _tryReconnecthNoDBServerTimer.Dispose();
        }

        /// <summary>
        /// Registers each remote server stored in the server database as directly connected.
        /// Without a DAL it marks the step done with no servers, and because the DAL check comes
        /// before the loaded check, a missing DAL always counts as loaded. Each server is asked to
        /// identify itself and is started. Failures are ignored and the server is still added, so
        /// it stays in the dictionary, and later refreshes act only on servers whose status is
        /// Connected.
        /// </summary>
        private void InitializeRemoteServers()
        {
            if (_serverDAL == null)
            {
                IsRemoteServersLoaded = true;
                return;
            }
            if (IsRemoteServersLoaded)
                return;
            List<FENROBEXRemoteServer> remoteServersFromDB = GetRemoteServersFromServerDAL();

            _remoteServerOfDirectlyConnectedLock.EnterWriteLock();
            try
            {
                foreach (var item in remoteServersFromDB)
                {
                    try
                    {
                        item.RequestIdentify();
                        item.Start();
                    }
                    catch
                    {
                    }
                    _remoteServersDirectlyConnected.Add(item.ServerGuid, item);
                }
            }
            finally
            {
                _remoteServerOfDirectlyConnectedLock.ExitWriteLock();
            }
            IsRemoteServersLoaded = true;
        }

        /// <summary>
        /// Prepares a component before it becomes visible in _localComponents. It sets the root
        /// folder from the GUID and applies the same blacklist settings as
        /// RefreshComponentBlackList. It then calls GetLastConfigurationAndTime with the set from
        /// GetComponentRefreshConfigurations(false). Only a key that is read successfully and is
        /// non-empty is checked against the blacklist.
        /// </summary>
        private void InitLocalComponent(FENROBEXLocalComponent component)
        {
            component.RootFolder = GetComponentRootFolder(component.CompGuid);

            string unitNameKey;
            if (component.TryGetLastConfiguration<string>(StandardConfigurationEnum.UNIT_NAME_KEY, out unitNameKey) && !string.IsNullOrEmpty(unitNameKey))
            {
                if (FENROBEXGlobalConfigurations.Instance.BlackList.Contains(unitNameKey.ToUpper()))
                {
                    component.SetConfiguration(new ConfigurationParameterAndValue(StandardConfigurationEnum.UntrustedUnit, new FENROBEXValue<bool>(true)), PQZDateTime.NowTelroLor, "");
                    component.SetConfiguration(new ConfigurationParameterAndValue(StandardConfigurationEnum.FloorOverVoltage, new FENROBEXValue<double>(1.0)), PQZDateTime.NowTelroLor, "");
                    component.SetConfiguration(new ConfigurationParameterAndValue(StandardConfigurationEnum.EnableFloorOverVoltage, new FENROBEXValue<bool>(true)), PQZDateTime.NowTelroLor, "");
                }
            }
            var configurationToRefresh = new HashSet<ConfigurationParameterBase>(GlobalConfigurations.GetComponentRefreshConfigurations(false));
            component.GetLastConfigurationAndTime(configurationToRefresh);
        }

        #region refresh relevant
        /// <summary>
        /// Refreshes the component lists of all connected remote servers in parallel, then merges
        /// them into _remoteComponents. The _doRefreshRemoteComponentsListNow flag makes a call
        /// that arrives during a refresh return without doing anything. The finally clears the flag
        /// on every exit, including the early return when there is no server DAL.
        /// </summary>
        private void RefreshRemoteComponentsListOp()
        {
            if (!_doRefreshRemoteComponentsListNow)
            {
                _doRefreshRemoteComponentsListNow = true;
                try
                {
                    if (_serverDAL == null)
                    {
                        _doRefreshRemoteComponentsListNow = false;
                        return;
                    }
                    List<FENROBEXRemoteServer> remoteServers;
                    _remoteServerOfDirectlyConnectedLock.EnterReadLock();
                    try
                    {
                        // The server list is copied under the read lock, so the parallel refresh
                        // runs without holding the lock.
                        remoteServers = _remoteServersDirectlyConnected.Values.ToList();
                    }
                    finally
                    {
                        _remoteServerOfDirectlyConnectedLock.ExitReadLock();
                    }
                    // Parallel.ForEach waits for all servers before UpdateRemoteComponentsList
                    // runs. An exception from any server is raised as an AggregateException after
                    // the loop, which skips the merge.
                    Parallel.ForEach(remoteServers, (server) =>
                    {
                        if (server.Status == ServerStatus.Connected)
                            server.RefreshRemoteComponentsList();
                    });
                    UpdateRemoteComponentsList();
                }
                finally
                {
                    _doRefreshRemoteComponentsListNow = false;
                }
            }
        }
        /// <summary>
        /// Works like RefreshRemoteComponentsListOp but refreshes component configurations. It has
        /// its own flag, so a list refresh and a configuration refresh can run at the same time.
        /// </summary>
        private void RefreshRemoteComponentsConfigurationOp()
        {
            if (!_doRefreshRemoteComponentsDataNow)
            {
                // The flag is cleared in the finally below, so a throwing refresh does not block
                // later calls to this method.
                _doRefreshRemoteComponentsDataNow = true;
                try
                {
                if (_serverDAL == null)
                {
                    _doRefreshRemoteComponentsDataNow = false;
                    return;
                }
                List<FENROBEXRemoteServer> remoteServers;
                _remoteServerOfDirectlyConnectedLock.EnterReadLock();
                try
                {
                    remoteServers = _remoteServersDirectlyConnected.Values.ToList();
                }
                finally
                {
                    _remoteServerOfDirectlyConnectedLock.ExitReadLock();
                }

                // The configuration set is built once and shared by each server's refresh call.
                var configurationsToRefresh = GetConfigurationToRefresh();
                Parallel.ForEach(remoteServers, (server) =>
                {
                    if (server.Status == ServerStatus.Connected)
                        server.RefreshRemoteComponentsConfiguration(configurationsToRefresh);
                });
                UpdateRemoteComponentsList();
                }
                finally
                {
                    _doRefreshRemoteComponentsDataNow = false;
                }
            }
        }
        /// <summary>
        /// Rebuilds _remoteComponents from the components that directly connected servers currently
        /// report, so servers known only through another server are not read here. The HashSet
        /// merges components that compare equal, so a component reported twice is kept once.
        /// </summary>
        private void UpdateRemoteComponentsList()
        {
            List<FENROBEXRemoteServer> remoteServers;
            _remoteServerOfDirectlyConnectedLock.EnterReadLock();
            try
            {
                remoteServers = _remoteServersDirectlyConnected.Values.ToList();
            }
            finally
            {
                _remoteServerOfDirectlyConnectedLock.ExitReadLock();
            }
            HashSet<FENROBEXRemoteComponent> newComponentsList = new HashSet<FENROBEXRemoteComponent>();

            foreach (var server in remoteServers)
            {
                foreach (var component in server.GetComponents())
                {
                    newComponentsList.Add(component);
                }
            }
            List<FENROBEXRemoteComponent> currentComponents;
            _remoteComponentsLock.EnterReadLock();
            try
            { 
                currentComponents = _remoteComponents.Values.ToList();
            }
            finally
            {
                _remoteComponentsLock.ExitReadLock();
            }
            // Both differences are computed from snapshots taken under the read locks. Except is
            // deferred, so it runs only inside the write lock below, after removals are decided
            // against the same snapshot. Membership uses FENROBEXRemoteComponent equality, and the
            // dictionary is keyed by CompGuid.
            var deleteComponents = currentComponents.Except(newComponentsList);
            var newComponents = newComponentsList.Except(currentComponents);
            _remoteComponentsLock.EnterWriteLock();
            try
            {
                // Example: current {A, B} and reported {B, C} removes A and adds C, while the
                // existing B entry stays as it is.
                foreach (var component in deleteComponents)
                {
                    _remoteComponents.Remove(component.CompGuid);
                }
                foreach (var component in newComponents)
                {
                    _remoteComponents.Add(component.CompGuid, component);
                }
            }
            finally
            {
                _remoteComponentsLock.ExitWriteLock();
            }
        }
        #endregion

    }
}
