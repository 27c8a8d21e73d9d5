using System.ServiceModel;
using FENROBEX.Server.Common.Exceptions;
using FENROBEX.Server.Common.RequestResponse;
using FENROBEX.Server.Common.RequestResponse.FENROBEXResponseGroup;
using FENROBEX.Server.Common.Reports;
using FENROBEX.Server.Common.Proxy;
using FENROBEX.Server.Common.RequestResponse.FENROBEXRequestGroup;
using FENROBEX.Server.Common.Security;

namespace FENROBEX.Server.Common.SolsaVel
{
    /// <summary>
    /// Defines the IPQSManager Interface for FENROBEX
    /// </summary>
    /// 
    [ServiceContractAttribute(Namespace = "FENROBEXManager")]
    public interface IPQSManager : IPQSProxyBase
    {
        #region [ Standard IPQSManager Interface Operations ]

        #region [ Common Operations ]

        /// <summary>
        /// Request to the Manager
        /// </summary>
        [FaultContract(typeof(FENROBEXFault))]
        [OperationContract]
        FENROBEXResponse FENROBEXRequest(FENROBEXRequest Request);

        /// <summary>
        /// Gets A Base Path for Data to be stored.
        /// </summary>
        string BaseDataDirectory
        {
            // Because the getter carries OperationContract, a client reads this property as a
            // remote call, and that call can fault with a FENROBEXFault like any other operation.
            [FaultContract(typeof(FENROBEXFault))]
            [OperationContract]
            get;
        }

        /// <summary>
        /// Gets Manager Configuration File Name
        /// </summary>
        string ManagerConfigFile
        {
            // The getter is exposed as a service operation, so the file name comes from the
            // Manager's host machine, not from the caller's.
            [OperationContract]
            [FaultContract(typeof(FENROBEXFault))]
            get;
        }

        /// <summary>
        /// Called to Check to see if Manager Is Running
        /// </summary>
        [FaultContract(typeof(FENROBEXFault))]
        [OperationContract]
        string Ping();

        /// <summary>
        /// Called to Init the Server. Which means to start the server after reading
        /// the configuration from the configuration file.
        /// This method must be called after applying the database configuration 
        /// so that the system can read the configuration values in the database.
        /// </summary>
        [FaultContract(typeof(FENROBEXFault))]
        [OperationContract]
        void InitServer();

        /// <summary>
        /// Called to Stop the Server
        /// </summary>
        [FaultContract(typeof(FENROBEXFault))]
        [OperationContract]
        void StopServer();

        /// <summary>
        /// Called to Start the Server
        /// </summary>
        [FaultContract(typeof(FENROBEXFault))]
        [OperationContract]
        void StartServer();

        /// <summary>
        /// Called to Restart the Server
        /// </summary>
        [FaultContract(typeof(FENROBEXFault))]
        [OperationContract]
        void RestartServer();

        /// <summary>
        /// Called to Dispose the Server
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        void DisposeServer();

        /// <summary>
        /// This assumes some external persistence mechanism and will
        /// cause the Server to reload the last known configuration.
        /// </summary>
        [FaultContract(typeof(FENROBEXFault))]
        [OperationContract]
        void LoadConfig();

        /// <summary>
        /// Called to Delete the Configuration File then Dispose and Stop the Manager
        /// </summary>
        [FaultContract(typeof(FENROBEXFault))]
        [OperationContract]
        void DeleteConfigurationFile();

        /// <summary>
        /// Called to Set The Type of Database that the Configuration 
        /// Service is using and the Connection String.
        /// </summary>
        [FaultContract(typeof(FENROBEXFault))]
        [OperationContract]
        void SetDatabaseConfig(DBFramework.DataSourceType SourceType, string ConnectionString);

        /// <summary>
        /// Called to Create Server 
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        void CreateServerDatabase(string ConnectionString, DBFramework.DataSourceType SourceType, System.Version Version);

        /// <summary>
        /// Called to Create Server 
        /// </summary>
        /// <remarks>
        /// The Phyical Name is not need because it is defined to Server 
        /// </remarks>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        SolsaVelDescriptor CreateServerWithNewDB
            (DBFramework.DataSourceType DatabaseType
            , string DatabaseServerName
            , string DatabaseUserID
            , string DatabasePassword);

        /// <summary>
        /// Called to Create Server 
        /// </summary>
        [FaultContract(typeof(FENROBEXFault))]
        [OperationContract]
        SolsaVelDescriptor CreateServerWithExistingDB
            (DBFramework.DataSourceType DatabaseType
            , string PhysicalName
            , string DatabaseServerName
            , string DatabaseName
            , string DatabaseUserID
            , string DatabasePassword);

        /// <summary>
        /// Called to Remove Server
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        void RemoveServer(bool DeleteDatabase, bool DeleteBaseDirectory);

        /// <summary>
        /// Takes the physical name of the server to upgrade. It sits beside IsUpgradeNeeded, which
        /// a client can read before calling this.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        void UpgradeServer(string PhysicalName);

        /// <summary>
        /// Update the Server's Database's ConenctionString to new value
        /// </summary>
        /// <param name="DatabaseServerName">
        /// DatabaseServer's Name
        /// </param>
        /// <param name="DatabaseName">
        /// Database's Name
        /// </param>
        /// <param name="DataSourceType">
        /// Database Type
        /// </param>
        /// <param name="UserName">
        /// User's name of the Database
        /// </param>
        /// <param name="Password">
        /// User's password of the Database
        /// </param>
        [FaultContract(typeof(FENROBEXFault))]
        [OperationContract]
        bool UpdateServerConnectionString(
            string DatabaseServerName,
            string DatabaseName,
            DBFramework.DataSourceType DataSourceType,
            string UserName,
            string Password);

        /// <summary>
        /// Called to Check if the engine (SQLServer, MySQL or Oracle) of the database is running
        /// </summary>
        [FaultContract(typeof(FENROBEXFault))]
        [OperationContract]
        bool CheckSQLInstanceRunning(string DatabaseEngine, DBFramework.DataSourceType DataSourceType, string UserName, string Password);

        /// <summary>
        /// Tests whether a connection can be opened to the named database on the given instance
        /// with the given login, and returns the result as a bool.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        bool CheckSQLDatabaseConnection(
            string DatabaseInstanceName,
            string DatabaseName,
            string UserName,
            string Password);

        /// <summary>
        /// Returns the SQL Server engines found on the network, as DatabaseServerInfo entries.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        System.Collections.Generic.List<Network.Database.DatabaseServerInfo> FindSQLServerNetworkEngines();

        /// <summary>
        /// Returns the SQL Server engines found on the local machine, as opposed to the network
        /// search above.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        System.Collections.Generic.List<Network.Database.DatabaseServerInfo> FindSQLServerLocalEngines();

        /// <summary>
        /// Lists the databases on the named server that the given login can reach, so a client can
        /// choose one for CreateServerWithExistingDB.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        System.Collections.Generic.List<DBFramework.DatabaseInfo> FindSQLServerDatabaseList(
            string ServerName,
            string UserName,
            string Password);

        /// <summary>
        /// Find Devices 
        /// </summary>
        /// <param name="Timeout">
        /// Timeout Interval for Response
        /// </param>
        /// <returns>
        /// List of DeviceInfo
        /// </returns>
        [FaultContract(typeof(FENROBEXFault))]
        [OperationContract]
        System.Collections.Generic.List<Network.Device.DeviceInfo> FindDevices(System.TimeSpan Timeout);

        #endregion

        #region [ Descriptor Operations ]

        /// <summary>
        /// Called to Get Server Descriptor Information
        /// </summary>
        [FaultContract(typeof(FENROBEXFault))]
        [OperationContract]
        SolsaVelDescriptor GetServerDescriptor();

        /// <summary>
        /// Called to Get the Version of the Server
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        System.Version GetVersion();

        /// <summary>
        /// Gets boolean indicating if the Version is new.
        /// </summary>
        bool IsVersionNewer
        {
            // Read remotely through its getter operation. It pairs with GetVersion and
            // IsUpgradeNeeded when a client decides whether an upgrade step is due.
            [FaultContract(typeof(FENROBEXFault))]
            [OperationContract]
            get;
        }

        /// <summary>
        /// Gets boolean indicating if the Database needs to be created.
        /// </summary>
        bool IsDatabaseNeeded
        {
            // When true, a database has to be created, through CreateServerDatabase or
            // CreateServerWithNewDB, before InitServer can read its configuration.
            [OperationContract]
            [FaultContract(typeof(FENROBEXFault))]
            get;
        }

        /// <summary>
        /// Gets boolean indicating if the Database needs to be upgraded.
        /// </summary>
        bool IsUpgradeNeeded
        {
            // When true, UpgradeServer has to run before the server works from its database.
            [FaultContract(typeof(FENROBEXFault))]
            [OperationContract]
            get;
        }

        /// <summary>
        /// Gets boolean indicating if the Server is Running
        /// </summary>
        bool IsServerRunning
        {
            // Each read is a separate remote call, so the value can change between reads while a
            // start or stop is in progress.
            [FaultContract(typeof(FENROBEXFault))]
            [OperationContract]
            get;
        }

        /// <summary>
        /// Gets boolean indicating if the Server is Loading
        /// </summary>
        bool IsServerLoading
        {
            // Lets a client wait while the server is still loading before it sends further
            // commands.
            [OperationContract]
            [FaultContract(typeof(FENROBEXFault))]
            get;
        }

        /// <summary>
        /// Tells whether this machine's IP address differs from the security server's IP address.
        /// The getter is a remote operation that can fault.
        /// </summary>
        bool IsLocalMachineIPDifferentFromSecurityServerIP
        {
            // Exposed as a service operation, like the other status getters.
            [OperationContract]
            [FaultContract(typeof(FENROBEXFault))]
            get;
        }

        /// <summary>
        /// Gets boolean indicating if the Manager is Loading
        /// </summary>
        bool IsManagerLoading
        {
            // Lets a client hold off other Manager calls until the Manager itself has finished
            // loading.
            [FaultContract(typeof(FENROBEXFault))]
            [OperationContract]
            get;
        }
        #endregion
        #region [ Component Operations ]

        /// <summary>
        /// Gets Physical Name of the Server
        /// </summary>
        string LocalServerPhysicalName
        {
            // This physical name identifies the local server in calls that take a PhysicalName,
            // such as UpgradeServer.
            [FaultContract(typeof(FENROBEXFault))]
            [OperationContract]
            get;
        }

        #endregion
        #endregion
    }
}
