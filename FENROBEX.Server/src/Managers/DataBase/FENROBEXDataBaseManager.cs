/*
 * Manages the server's databases on SQL Server, PostgreSQL and SQLite. It builds connection
 * strings; creates, lists, reads and upgrades server and component databases; and trims component
 * databases that exceed record, time or size limits. Creation and listing methods first confirm
 * the engine is reachable, then build a connection string with BuildConnectionString and hand the
 * work to that engine's utility class. Every 240 seconds RemoveOldDataOpp scans the local
 * components and collects those over a limit in DeleteDataFromCompSet. While that set is
 * non-empty, a 60-second timer runs RemoveOldDataFromSpecificComps, which deletes the oldest data
 * in rounds sized by GetNumOfRowsToDelete. Both passes share the set and use busy flags, so an
 * overlapping call returns without doing work.
 */
#region Included Namespaces

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.SqlServer.Management.Smo;
using Npgsql;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Component;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.License;
using FENROBEX.Server.Common.GlobalConfigurations;
using FENROBEX.Server.DataBase.ComponentDAL;
using FENROBEX.Server.DataBase.DBFramework;
using FENROBEX.Server.DataBase.ServerDAL;
using FENROBEX.Server.Managers.DataBase.Utilities;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Server.Managers.License;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Service;
using FENROBEX.ServerDAL;
using FENROBEX.Server.Components;
using TelroLor;
using EventStatus = FENROBEX.Data.Events.Enums.EventStatusEnum;

#endregion

namespace FENROBEX.Server.Managers.DataBase {
    using SolsaVel = FENROBEX.Server.Components.SolsaVel;
    /// <summary>
    /// Singleton service built on FENROBEXService. Its one instance comes from Instance, and its
    /// constructor registers the periodic cleanup check with the base service. The deletion set,
    /// the timer and the two busy flags are instance state shared by the check and the deletion
    /// pass.
    /// </summary>
    public class FENROBEXDataBaseManager : FENROBEXService {
        #region private const

        /// <summary>
        /// Folder under the application data directory that holds one sub-folder per server;
        /// ServerBaseDirectory combines the two, and SQLite server databases are placed beneath it.
        /// </summary>
        private const string SERVERS_FOLDER = "FENROBEXServers";
        /// <summary>
        /// Folder under the application data directory that holds one sub-folder per component;
        /// ComponentsBaseDirectory combines the two, and GetComponentInfo looks for SQLite
        /// component files beneath it.
        /// </summary>
        private const string COMPONENTS_FOLDER = "SolsaVels";
        /// <summary>
        /// Sub-folder inside each server or component folder that holds the SQLite file, giving
        /// paths of the form &lt;base&gt;/&lt;name&gt;/DB/&lt;name&gt;.sqlite once
        /// BuildConnectionString appends the file name.
        /// </summary>
        private const string DB_FOLDER = "DB";

        private const int SIZE_MARGIN_TO_DB_LIMIT_IN_MB = 100;
        /// <summary>
        /// Headroom in MB that IsDBSizeIsAboveLimit requires below the configured limit, and the
        /// starting free-space target it reports. A database using less than this many MB is never
        /// treated as over its size limit.
        /// </summary>
        private const int FREE_PAGES_MIN_SIZE_IN_MB = 100;

        /// <summary>
        /// Extra MB added to the required free size when the database is still under its limit but
        /// inside the 100 MB margin, so each trimming round aims slightly past the bare margin.
        /// </summary>
        private const int NUM_OF_ROWS_TO_REMOVE_FOR_DB_LIMIT = 10;
        /// <summary>
        /// Batch size for size-driven deletion. The loop and GetNumOfRowsToDelete start and reset
        /// at one less (39). Physical components read it as minutes of data; other components read
        /// it as a span of row ids. GetNumOfRowsToDelete also adds it as an increment.
        /// </summary>
        private const int NUM_OF_ROWS_TO_REMOVE_FOR_DB_SIZE_LIMIT = 40;

        /// <summary>
        /// Upper bound on the batch when the previous round changed free space, so the scaled batch
        /// cannot grow past 400 however small the measured gain was.
        /// </summary>
        private const int MAX_NUM_OF_ROWS_TO_REMOVE = 400;
        /// <summary>
        /// Tighter upper bound (300) on the batch in rounds where the database reports no free
        /// space at all and progress is judged from in-use size instead.
        /// </summary>
        private const int MAX_NUM_OF_ROWS_TO_REMOVE_WITHOUT_FREE_PAGES = 300;

        /// <summary>
        /// Event-record ceiling passed, together with the safe margin below, to
        /// RemoveSystemEventRecordsAboveThreshold for every component on each periodic check.
        /// </summary>
        private const int MAX_NUM_OF_LOG_RECORDS = 1000000;//rows

        /// <summary>
        /// Number of rows we want to have left above max number of records.
        /// </summary>
        private const int LOG_RECORDS_SAFE_MARGIN = 20000;//rows

        /// <summary>
        /// Largest number of rounds one size-limit deletion pass runs for a single component per
        /// timer tick, whatever GetNumOfRowsToDelete advises; the next tick continues the work.
        /// </summary>
        private const int NUM_OF_MAX_SEQUENCE_DELETION = 6;

        /// <summary>
        /// Host name that BuildConnectionString rewrites to '(local)' for SQL Server, and that the
        /// local service scan uses as the machine part of each instance name it reports.
        /// </summary>
        private const string LOCALHOST = "localhost";
        /// <summary>
        /// Service-name prefix of a named SQL Server instance, MSSQL$&lt;instance&gt;. The scan
        /// turns such a name into localhost\&lt;instance&gt;.
        /// </summary>
        private const string SQL_PREFIX = "MSSQL$";
        /// <summary>
        /// Service name of the default SQL Server instance. The scan reports it as plain
        /// 'localhost'.
        /// </summary>
        private const string SQL_DEFAULT_ENGINE = "MSSQLSERVER";
        /// <summary>
        /// PostgreSQL maintenance database. It is used to test whether the server is reachable and
        /// serves as the 'master' connection when listing databases on a host.
        /// </summary>
        private const string DEFAULT_POSGRES_DB = "postgres";

        #endregion

        #region Members

        /// <summary>
        /// Busy flag of RemoveOldDataFromSpecificComps. It is set for the whole pass and cleared in
        /// finally, so a timer tick that arrives during a long pass returns at once.
        /// </summary>
        private bool _currentlyRemovingOldData;
        /// <summary>
        /// Busy flag of RemoveOldDataOpp. It is set only while a scan runs in Running status and
        /// cleared in finally, so overlapping periodic calls skip the scan.
        /// </summary>
        private bool _currentlyCheckingIfNeedToRemoveOldData;
        /// <summary>
        /// Components waiting for data removal. RemoveOldDataOpp adds, removes or replaces members,
        /// while RemoveOldDataFromSpecificComps only enumerates a copy. Being a HashSet, it holds
        /// each component once, however many limits that component breaks.
        /// </summary>
        private HashSet<SolsaVel> DeleteDataFromCompSet;

        /// <summary>
        /// Repeating timer that drives RemoveOldDataFromSpecificComps. It is set to null whenever
        /// it is stopped, and StartTimerForDeleteCompData then creates a new one.
        /// </summary>
        private System.Timers.Timer _deleteCompDataTimer;

        #region private readonly

        /// <summary>
        /// Period of the check registered in the constructor: 240 seconds between scans for
        /// components that need trimming.
        /// </summary>
        private readonly PQZTimeSpan PERIODIC_TIME_FOR_CHECKING_REMOVE_OLD_DATA = PQZTimeSpan.FromSeconds(240);//4min
        /// <summary>
        /// Interval of the deletion timer. At 60 seconds it is a quarter of the check period, so a
        /// flagged component gets several deletion passes between two checks.
        /// </summary>
        private readonly PQZTimeSpan PERIODIC_TIME_FOR_REMOVE_OLD_DATA = PQZTimeSpan.FromSeconds(60);//1min

        /// <summary>
        /// Interval identifiers passed to GetTotalDurationBaseHistoryIndex whenever the stored
        /// history duration is measured for the license time limit or for pruning.
        /// </summary>
        private readonly List<string> INTERVAL_OPTIONS_FOR_DELETING_DATA = new List<string>() { "IS1MIN"
        , "ISN", "ISX"
        };

        #endregion

        #endregion

        #region Private - for implementing singleton

        /// <summary>
        /// Holds the single instance. It is volatile so that a thread reading it outside the lock,
        /// and finding it non-null, also sees a fully constructed object.
        /// </summary>
        private static volatile FENROBEXDataBaseManager _Instance = null;
        /// <summary>
        /// Lock object that serialises the first construction in Instance; it is used for nothing
        /// else.
        /// </summary>
        private static readonly object _Lock = new object();

        /// <summary>
        /// Identifiers of operations registered with the base service. The one member is the id
        /// under which the periodic cleanup is added.
        /// </summary>
        private enum FENROBEXDataBaseManagerOperation
        {
            RemoveOldBinaryAndHistoricalData = 0,
        }

        /// <summary>
        /// Private so that every caller goes through Instance. It passes the manager's type name to
        /// the base service. It creates the deletion set before registering RemoveOldDataOpp under
        /// operation id 0 with a 240-second period, because that operation reads the set.
        /// </summary>
        private FENROBEXDataBaseManager()
            : base(FENROBEXServiceType.DataBaseManager.ToString()) {
            
            _currentlyCheckingIfNeedToRemoveOldData = false;
            DeleteDataFromCompSet = new HashSet<SolsaVel>();

            AddOperation((int)FENROBEXDataBaseManagerOperation.RemoveOldBinaryAndHistoricalData, RemoveOldDataOpp, PERIODIC_TIME_FOR_CHECKING_REMOVE_OLD_DATA, false);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Static Property for obtaining a DB manager instance
        /// </summary>
        public static FENROBEXDataBaseManager Instance {
            // Double-checked locking: once the instance exists, later reads take no lock. Two
            // threads that both see null race for the lock, and the inner test ensures only the
            // winner constructs.
            get {
                //Only single thread allowed at time.
                //This double check avoids the unnecessary lock.
                if (_Instance == null)
                {
                    lock (_Lock) {
                        //Thread-safe: Recheck about null instance
                        //so that current instance is not released by an another thread
                        if (_Instance == null)
                        {
                            _Instance = new FENROBEXDataBaseManager();
                        }
                    }
                }

                // Every caller after the first gets the same object, and with it the same deletion
                // set, timer and busy flags.
                return _Instance;
            }
        }
        
        #endregion

        #region Public Methods
        /// <summary>
        /// Empty override. All setup, including registration of the periodic check, happens in the
        /// private constructor, so nothing here depends on Init being called.
        /// </summary>
        public override void Init()
        {
            //nothing to do here.
        }

        /// <summary>
        /// TRUE or FALSE whether manager can run w/o license.
        /// </summary>
        /// <remarks>
        /// Default is TRUE
        /// </remarks>
        public override bool IsManagerCanRunWithoutLicense
        {
            get
            {
                // Returns false for this manager, overriding the default described in the summary.
                return false;
            }
        }


        #region Use only on connectivity - do not hold any stored connection strings.
        /// <summary>
        /// Create empty temporary DBfor test only
        /// </summary>
        /// <param name="databaseType"></param>
        /// <param name="dataSource"></param>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <param name="isUseWindowsAuthentication"></param>
        /// <param name="isEncryptCommunication"></param>
        /// <param name="isTrustEveryCertificate"></param>
        public void CreateDBForTest(DataBaseType databaseType, string dataSource, string userName, string password, bool isUseWindowsAuthentication, bool isEncryptCommunication, bool isTrustEveryCertificate)
        {
            // Assigned in each supported branch. The default branch throws before it would be
            // read.
            string connectionStr;
            try
            {
                // Each engine branch builds a connection string to a throw-away database with a
                // unique name and has that engine's utility class create it. SQL Server and
                // PostgreSQL first confirm the server is reachable. SQL Server and PostgreSQL
                // failures reach the caller; SQLite failures are only logged.
                switch (databaseType)
                {
                    case DataBaseType.MSSQL:
                        #region Handle test database
                        // A missing instance name fails with ArgumentNullException before any
                        // network call is made.
                        if (string.IsNullOrEmpty(dataSource))
                        {
                            throw new ArgumentNullException("DatabaseInstanceName");
                        }

                        #region Check if could connect to master db
                        try
                        {
                            // The returned value is not examined. Only an exception thrown by the
                            // check stops the method here, and the catch passes that exception on
                            // to the caller.
                            MSSQLUtils.IsMasterServiceRunning(dataSource, null, userName, password, isUseWindowsAuthentication);
                        }
                        catch (Exception exx)
                        {
                            throw exx;
                        }
                        #endregion

                        // A Guid printed without its dashes and lower-cased gives 32 hexadecimal
                        // characters. The test database is therefore named 'PQSTMP_' followed by
                        // those characters, which is unique per call.
                        string guid = System.Guid.NewGuid().ToString().Replace("-", "").ToLower(CultureInfo.InvariantCulture);

                        // The string targets the new temporary database, not master, and carries
                        // the caller's authentication and encryption choices. Investigation mode
                        // is always false here.
                        connectionStr = BuildConnectionString("PQSTMP_" + guid, dataSource, databaseType, userName, password, false, isUseWindowsAuthentication, isEncryptCommunication, isTrustEveryCertificate);

                        SQLDatabaseUtilities sqlServerDatabaseUtilities = new SQLDatabaseUtilities();
                        sqlServerDatabaseUtilities.CreateDBForTest(connectionStr);
                        #endregion

                        break;
                    case DataBaseType.PostgreSQL:
                        //We don't support creation of component database in local machine user wont be able to delete it. support in builder
                        #region
                        if (string.IsNullOrEmpty(dataSource))
                        {
                            throw new ArgumentNullException("DatabaseInstanceName");
                        }

                        #region Check if could connect to master db
                        try
                        {
                            // Reachability is checked against the 'postgres' maintenance database,
                            // because the test database does not exist yet.
                            PostgreSQLUtils.IsServiceRunning(dataSource, DEFAULT_POSGRES_DB, userName, password, isUseWindowsAuthentication);
                        }
                        catch (Exception exx)
                        {
                            throw exx;
                        }
                        #endregion

                        string guid2 = System.Guid.NewGuid().ToString().Replace("-", "").ToLower(CultureInfo.InvariantCulture);

                        // The whole name is lower-cased, so the prefix becomes 'pqstmp_'. This
                        // matches the way PostgreSQL folds unquoted identifiers to lower case.
                        connectionStr = BuildConnectionString(("PQSTMP_" + guid2).ToLower(), dataSource, databaseType, userName, password, false, isUseWindowsAuthentication, isEncryptCommunication, isTrustEveryCertificate);

                        PostgreSQLDatabaseUtilities postgreSQLDatabaseUtilities = new PostgreSQLDatabaseUtilities();
                        postgreSQLDatabaseUtilities.CreateDBForTest(connectionStr);
                        #endregion

                        break;
                    // SQLite needs no server check. dataSource is the folder that receives the
                    // file, and the authentication and encryption flags are passed as false
                    // because a file database has none.
                    case DataBaseType.SQLite:
                        string guid3 = System.Guid.NewGuid().ToString().Replace("-", "").ToLower(CultureInfo.InvariantCulture);
                        connectionStr = BuildConnectionString("PQSTMP_" + guid3, dataSource, databaseType, userName, password, false, false, false, false);
                        // A failure here is logged as a warning instead of being thrown, so the
                        // caller returns normally even when the file could not be created.
                        try
                        {
                            SQLiteDatabaseUtilities sQLiteDatabaseUtilities = new SQLiteDatabaseUtilities();
                            sQLiteDatabaseUtilities.CreateDBForTest(connectionStr);
                        }
                        catch (Exception ex)
                        {
                            //can't raise issue about local machine in a machine with no gui.
                            WriteMessageLog("Create DB For Test Exception: " + ex.Message, EventLogEntryType.Warning);
                        }
                        break;
                    default:
                        // Any engine other than the three handled ones is rejected with
                        // NotSupportedException, which the outer catch rethrows unchanged.
                        throw new NotSupportedException(); //make failed vCOmp without stopping the thread
                }
            }
            catch 
            {
                // The bare throw preserves the original exception and stack trace; the surrounding
                // try adds no handling of its own.
                throw;
            }
        }

        /// <summary>
        /// Returns with list of components in the host server.
        /// Phisical component name.
        /// </summary>
        /// <param name="databaseType"></param>
        /// <param name="dataSource"></param>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <param name="isUseWindowsAuth"></param>
        /// <param name="isEncryptCommunication"></param>
        /// <param name="isTrustEveryCertificate"></param>
        /// <param name="masterConnectionStr"></param>
        /// <returns></returns>
        public List<string> GetAllComponentsNamesInHost(DataBaseType databaseType, string dataSource, string userName, string password, bool isUseWindowsAuth, bool isEncryptCommunication, bool isTrustEveryCertificate, out string masterConnectionStr)
        {
            // Stays null only on paths that throw, so a caller that gets a normal return always
            // receives the utility class's list.
            List<string> res = null;
            try
            {
                // Only server engines can be enumerated. SQLite falls to the default branch and
                // throws NotSupportedException, and the out parameter is then left unassigned for
                // the caller.
                switch (databaseType)
                {
                    case DataBaseType.MSSQL:
                        #region Handle test database
                        if (string.IsNullOrEmpty(dataSource))
                        {
                            throw new ArgumentNullException("DatabaseInstanceName");
                        }

                        #region Check if could connect to master db
                        try
                        {
                            MSSQLUtils.IsMasterServiceRunning(dataSource, null, userName, password, isUseWindowsAuth);
                        }
                        catch (Exception exx)
                        {
                            throw exx;
                        }
                        #endregion

                        // The master connection string goes back through the out parameter so the
                        // caller can reuse it. GetComponentInfo, for example, takes it and swaps
                        // in each database name.
                        masterConnectionStr = BuildConnectionString("master", dataSource, databaseType, userName, password, false, isUseWindowsAuth, isEncryptCommunication, isTrustEveryCertificate);
                        SQLDatabaseUtilities sqlDatabaseUtilities = new SQLDatabaseUtilities();
                        // Component database names on the host come from the utility class
                        // querying master with the credentials just checked.
                        res = sqlDatabaseUtilities.GetAllComponentsNamesInHost(masterConnectionStr);

                        #endregion
                        break;
                    case DataBaseType.PostgreSQL:
                        #region Handle test database
                        if (string.IsNullOrEmpty(dataSource))
                        {
                            throw new ArgumentNullException("DatabaseInstanceName");
                        }

                        #region Check if could connect to master db
                        try
                        {
                            PostgreSQLUtils.IsServiceRunning(dataSource, DEFAULT_POSGRES_DB, userName, password, isUseWindowsAuth);
                        }
                        catch (Exception exx)
                        {
                            throw exx;
                        }
                        #endregion

                        // PostgreSQL uses the 'postgres' maintenance database as its master
                        // connection, with the same authentication and encryption flags as the
                        // check above.
                        masterConnectionStr = BuildConnectionString(DEFAULT_POSGRES_DB, dataSource, databaseType, userName, password, false, isUseWindowsAuth, isEncryptCommunication, isTrustEveryCertificate);

                        PostgreSQLDatabaseUtilities postgreSQLDatabaseUtilities = new PostgreSQLDatabaseUtilities();
                        res = postgreSQLDatabaseUtilities.GetAllComponentsNamesInHost(masterConnectionStr);

                        #endregion
                        break;
                    default:
                        throw new NotSupportedException(); //make failed vCOmp without stopping the thread
                }
            }
            catch 
            {
                throw;
            }

            // Holds whatever the engine branch produced; only branches that did not throw reach
            // this line.
            return res;
        }

        /// <summary>
        /// Reads all the components of comp db and and return list of component infos
        /// Gets sql connection string without tehe component name.
        /// </summary>
        /// <param name="compPhysicalNameList"></param>
        /// <param name="connectionStr"></param>
        /// <param name="configPrmList"></param>
        /// <returns></returns>
        public List<ComponentInfo> GetComponentInfo(DataBaseType databaseType, List<string> compPhysicalNameList,string connectionStr, List<ConfigurationParameterBase> configPrmList)
        {
            // Only databases that read back successfully (or, for SQLite, pass validation) are
            // added, so the result can be shorter than the name list. An empty name list gives an
            // empty result list.
            List<ComponentInfo> componentInfoListRes = new List<ComponentInfo>();
            try
            {
                switch (databaseType)
                {
                    case DataBaseType.MSSQL:
                        SQLDatabaseUtilities sSQLDatabaseUtilities = new SQLDatabaseUtilities();
                        // One builder is parsed from the master connection string and reused. Each
                        // pass of the loop overwrites only InitialCatalog, so the credentials and
                        // encryption settings carry over to every component database.
                        SqlConnectionStringBuilder csb = new SqlConnectionStringBuilder(connectionStr);
                        foreach(string component in compPhysicalNameList)
                        {
                            // An exception while reading one database is swallowed and that name
                            // is skipped, so a single unreachable or unrelated database does not
                            // abort the listing.
                            try
                            {
                                csb.InitialCatalog = component;
                                ComponentInfo componentInfo = sSQLDatabaseUtilities.GetComponentInfo(component, csb, configPrmList);
                                componentInfoListRes.Add(componentInfo);
                            }
                            catch
                            {
                            }
                        }
                        break;
                    case DataBaseType.PostgreSQL:
                        PostgreSQLDatabaseUtilities pPostgreSQLDatabaseUtilities = new PostgreSQLDatabaseUtilities();
                        NpgsqlConnectionStringBuilder npgcsb = new NpgsqlConnectionStringBuilder(connectionStr);
                        foreach (string component in compPhysicalNameList)
                        {
                            // Same per-database tolerance as the SQL Server branch. Here the
                            // reused Npgsql builder's Database property is what changes between
                            // names.
                            try
                            {
                                npgcsb.Database = component;
                                ComponentInfo componentInfo = pPostgreSQLDatabaseUtilities.GetComponentInfo(component, npgcsb, configPrmList);
                                componentInfoListRes.Add(componentInfo);
                            }
                            catch
                            {
                            }
                        }
                        break;
                    case DataBaseType.SQLite:
                        // SQLite ignores connectionStr: each name maps to its own file under
                        // ComponentsBaseDirectory. For example, 'Pump1' becomes
                        // <base>/SolsaVels/Pump1/DB/Pump1.sqlite.
                        SQLiteDatabaseUtilities sQLiteDatabaseUtilities = new SQLiteDatabaseUtilities();
                        foreach (string component in compPhysicalNameList)
                        {
                            string newPath = Path.Combine(Path.Combine(ComponentsBaseDirectory, component), DB_FOLDER);
                            string connStr = BuildConnectionString(component, newPath, databaseType, null, null, false, false, false, false);
                            // Unlike the server engines, errors here are not caught per item and
                            // end the whole call. Results that fail IsComponentValid are left out.
                            ComponentInfo componentInfo = sQLiteDatabaseUtilities.GetComponentInfo(component, connStr, configPrmList);
                            if(sQLiteDatabaseUtilities.IsComponentValid(componentInfo))
                            {
                                componentInfoListRes.Add(componentInfo);
                            }
                        }
                        break;
                    default:
                        throw new NotSupportedException(); //make failed vCOmp without stopping the thread
                }
            }
            catch
            {
                throw;
            }

            return componentInfoListRes;
        }

        /// <summary>
        /// Reads a component from any SQLite file path. It returns true with componentInfo filled
        /// when the file validates. It returns false otherwise, and componentInfo then still holds
        /// whatever GetComponentInfo returned.
        /// </summary>
        public bool TryGetComponentInfoFromSqlitePath(string filePath, List<ConfigurationParameterBase> configPrmList, out ComponentInfo componentInfo)
        {
            componentInfo = null;
            SQLiteDatabaseUtilities sQLiteDatabaseUtilities = new SQLiteDatabaseUtilities();
            FileInfo info = new FileInfo(filePath);
            // The last seven characters, the length of '.sqlite', are cut from the file name, so
            // '...\Pump1.sqlite' gives 'Pump1'. A file name shorter than seven characters makes
            // Remove throw ArgumentOutOfRangeException.
            string component = info.Name.Remove(info.Name.Length - ".sqlite".Length, ".sqlite".Length);
            string dir = Path.GetDirectoryName(filePath);
            // The file's own folder is the data source, so BuildConnectionString joins folder and
            // name back into the same file path.
            string connStr = BuildConnectionString(component, dir, DataBaseType.SQLite, null, null, false, false, false, false);
            componentInfo = sQLiteDatabaseUtilities.GetComponentInfo(component, connStr, configPrmList);
            if (sQLiteDatabaseUtilities.IsComponentValid(componentInfo))
            {
                // DBPath records the folder where the file was found, which can lie outside
                // ComponentsBaseDirectory.
                componentInfo.DBPath = Path.GetDirectoryName(filePath);
                return true;
            }
            return false;

        }

        /// <summary>
        /// Creates a new instance of FENROBEXServerDAL. The server DB itself will be created also by this function.
        /// Will not throw exception if error is due to server name duplication
        /// </summary>
        /// <param name="serverGuid"></param>
        /// <param name="dbType"></param>
        /// <param name="databaseName"></param>
        /// <param name="databaseInstanceName"></param>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public FENROBEXServerDAL CreateServerDB(Guid serverGuid, DataBaseType dbType, string databaseName, string databaseInstanceName,
                                                string userName, string password, bool isUseWindowsAuth, bool isEncryptCommunication, bool isTrustEveryCertificate)
        {
            // Always creates a new database, because false is passed as isDBAlredyExists.
            // Unsupported types already throw inside CreateServerDataBase, so the switch below
            // only ever sees the three handled engines.
            string connString = CreateServerDataBase(dbType, databaseName, databaseInstanceName, userName, password, false, isUseWindowsAuth, isEncryptCommunication, isTrustEveryCertificate);
            FENROBEXServerDAL fenrobexWorkspaceDAL = null;
            switch (dbType)
            {
                case DataBaseType.MSSQL:
                    // Each DAL constructor receives the fresh connection string and the server
                    // Guid. Any exception it throws, including one raised for a name clash,
                    // reaches the caller unchanged.
                    try
                    {
                        //tries create the instance, if a workspace with the same name already exists with different guid - an exception is thrown
                        fenrobexWorkspaceDAL = new PQSSQLServerDAL(connString, serverGuid);
                    }
                    catch
                    {
                        throw;
                    }
                    
                    break;
                case DataBaseType.PostgreSQL:
                    try
                    {
                        //tries create the instance, if a workspace with the same name already exists with different guid - an exception is thrown
                        fenrobexWorkspaceDAL = new FENROBEXPostgreSQLServerDAL(connString, serverGuid);
                    }
                    catch
                    {
                        throw;
                    }

                    break;
                case DataBaseType.SQLite:
                    try
                    {
                        //tries create the instance, if a workspace with the same name already exists with different guid - an exception is thrown
                        fenrobexWorkspaceDAL = new PQSSQLiteServerDAL(connString, serverGuid);
                    }
                    catch
                    {
                        //The Guid write succeed but GetServerStatus return and exception. it will already give enough information for user
                        throw;
                    }
                    
                    break;

            }
            // Returned only after one of the three constructors succeeded, so callers never
            // receive null from a normal return.
            return fenrobexWorkspaceDAL;
        }

        public FENROBEXServerDAL CreateServerOnExistingDB(Guid serverGUID, DataBaseType dbType, string connectionString)
        {
            // Empty and null strings are both rejected before any engine work starts.
            if(string.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentNullException("ConnectionString");
            }

            FENROBEXServerDAL fenrobexWorkspaceDAL = null;

            switch (dbType)
            {
                case DataBaseType.MSSQL:
                    // For the server engines, a false result from the reachability check becomes a
                    // general Exception. SQLite skips the check and goes straight to the DAL.
                    if (MSSQLUtils.IsServiceRunning(connectionString) == false)
                    {
                        throw new Exception("Database engine isn't available");
                    }
                    fenrobexWorkspaceDAL = new PQSSQLServerDAL(connectionString, serverGUID);
                    break;
                case DataBaseType.PostgreSQL:
                    if (PostgreSQLUtils.IsServiceRunning(connectionString) == false)
                    {
                        throw new Exception("Database engine isn't available");
                    }
                    fenrobexWorkspaceDAL = new FENROBEXPostgreSQLServerDAL(connectionString, serverGUID);
                    break;
                case DataBaseType.SQLite:
                    // No reachability check for SQLite. The DAL constructor opens the file named
                    // in the connection string.
                    fenrobexWorkspaceDAL = new PQSSQLiteServerDAL(connectionString, serverGUID);
                    break;
                default:
                    throw new NotSupportedException();
            }

            return fenrobexWorkspaceDAL;
        }

        /// <summary>
        /// If isDBAlredyExists -> only build connection string (no DB created).
        /// Else -> also create new empty DB.
        /// </summary>
        /// <param name="databaseType"></param>
        /// <param name="databaseName"></param>
        /// <param name="dataSource"></param>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <param name="isDBAlredyExists"></param>
        /// <param name="isUseWindowsAuth"></param>
        /// <returns></returns>
        public string CreateServerDataBase(DataBaseType databaseType, string databaseName,
                                                                string dataSource, string userName, string password, bool isDBAlredyExists, bool isUseWindowsAuth, bool isEncryptCommunication, bool isTrustEveryCertificate)
        {
            // The name check runs first for every engine, including SQLite, where the name becomes
            // both the folder and the file name.
            if (string.IsNullOrEmpty(databaseName))
            {
                throw new ArgumentNullException("DatabaseName");
            }

            try
            {
                string connStr;
                switch (databaseType)
                {
                    case DataBaseType.MSSQL:
                        if (string.IsNullOrEmpty(dataSource))
                        {
                            throw new ArgumentNullException("DatabaseInstanceName");
                        }
                        // Only SQL Server is probed for reachability here; the PostgreSQL branch
                        // goes straight to building its string.
                        MSSQLUtils.IsMasterServiceRunning(dataSource, null, userName, password, isUseWindowsAuth);
                        
                        connStr = BuildConnectionString(databaseName, dataSource, databaseType, userName, password, false, isUseWindowsAuth, isEncryptCommunication, isTrustEveryCertificate);
                        // With isDBAlredyExists set to true the method only builds a string.
                        // Otherwise the utility class creates an empty server database stamped
                        // with the running ServerVersion.
                        if (!isDBAlredyExists)
                        {
                            SQLDatabaseUtilities sqlServerDatabaseUtilities = new SQLDatabaseUtilities();
                            sqlServerDatabaseUtilities.CreateServerDB(connStr, FENROBEXGlobalConfigurations.Instance.ServerVersion);
                        }
                        
                        break;
                    case DataBaseType.PostgreSQL:
                        if (string.IsNullOrEmpty(dataSource))
                        {
                            throw new ArgumentNullException("DatabaseInstanceName");
                        }

                        // The name is lower-cased for PostgreSQL, matching the folding PostgreSQL
                        // applies to unquoted identifiers.
                        connStr = BuildConnectionString(databaseName.ToLower(), dataSource, databaseType, userName, password, false, isUseWindowsAuth, isEncryptCommunication, isTrustEveryCertificate);
                        if (!isDBAlredyExists)
                        {
                            PostgreSQLDatabaseUtilities postgreSQLDatabaseUtilities = new PostgreSQLDatabaseUtilities();
                            postgreSQLDatabaseUtilities.CreateServerDB(connStr, FENROBEXGlobalConfigurations.Instance.ServerVersion);
                        }

                        break;
                    case DataBaseType.SQLite:
                        // SQLite puts the server database at
                        // <base>/FENROBEXServers/<name>/DB/<name>.sqlite, and the
                        // Windows-authentication and encryption flags are forced off.
                        string newPath = Path.Combine(Path.Combine(ServerBaseDirectory, databaseName), DB_FOLDER);
                        connStr = BuildConnectionString(databaseName, newPath, databaseType, userName, password, false, false, false, false);
                        if (!isDBAlredyExists)
                        {
                            SQLiteDatabaseUtilities sqliteDatabaseUtilities = new SQLiteDatabaseUtilities();
                            sqliteDatabaseUtilities.CreateServerDB(connStr, FENROBEXGlobalConfigurations.Instance.ServerVersion);
                        }
                        break;
                    default:
                        throw new NotSupportedException(); //make failed vCOmp without stopping the thread
                }

                // The returned string points at the server database itself and is what the DAL
                // constructors expect.
                return connStr;
            }
            catch (System.Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Returns with list of servers in the host server.
        /// Phisical component name.
        /// </summary>
        /// <param name="databaseType"></param>
        /// <param name="dataSource"></param>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <param name="isUseWindowsAuth"></param>
        /// <param name="isEncryptCommunication"></param>
        /// <param name="isTrustEveryCertificate"></param>
        /// <param name="masterConnectionStr"></param>
        /// <returns></returns>
        public List<string> GetAllServersNamesInHost(DataBaseType databaseType, string dataSource, string userName, string password, bool isUseWindowsAuth, bool isEncryptCommunication, bool isTrustEveryCertificate, out string masterConnectionStr)
        {
            // Stays null only on paths that throw; otherwise it holds the utility class's list of
            // server database names.
            List<string> res = null;
            try
            {
                // As with components, only server engines can be enumerated; SQLite reaches the
                // default branch and throws NotSupportedException.
                switch (databaseType)
                {
                    case DataBaseType.MSSQL:
                        #region Handle test database
                        if (string.IsNullOrEmpty(dataSource))
                        {
                            throw new ArgumentNullException("DatabaseInstanceName");
                        }

                        #region Check if could connect to master db
                        try
                        {
                            MSSQLUtils.IsMasterServiceRunning(dataSource, null, userName, password, isUseWindowsAuth);
                        }
                        catch (Exception exx)
                        {
                            throw exx;
                        }
                        #endregion

                        // The master connection string is handed back for reuse, for example by
                        // GetServersInfo, which swaps in each server database name.
                        masterConnectionStr = BuildConnectionString("master", dataSource, databaseType, userName, password, false, isUseWindowsAuth, isEncryptCommunication, isTrustEveryCertificate);
                        SQLDatabaseUtilities sqlDatabaseUtilities = new SQLDatabaseUtilities();
                        res = sqlDatabaseUtilities.GetAllServersNamesInHost(masterConnectionStr);

                        #endregion
                        break;
                    case DataBaseType.PostgreSQL:
                        #region Handle test database
                        if (string.IsNullOrEmpty(dataSource))
                        {
                            throw new ArgumentNullException("DatabaseInstanceName");
                        }

                        #region Check if could connect to master db
                        try
                        {
                            PostgreSQLUtils.IsServiceRunning(dataSource, DEFAULT_POSGRES_DB, userName, password, isUseWindowsAuth);
                        }
                        catch (Exception exx)
                        {
                            throw exx;
                        }
                        #endregion

                        // PostgreSQL again uses the 'postgres' maintenance database as its master
                        // connection.
                        masterConnectionStr = BuildConnectionString(DEFAULT_POSGRES_DB, dataSource, databaseType, userName, password, false, isUseWindowsAuth, isEncryptCommunication, isTrustEveryCertificate);

                        PostgreSQLDatabaseUtilities postgreSQLDatabaseUtilities = new PostgreSQLDatabaseUtilities();
                        res = postgreSQLDatabaseUtilities.GetAllServersNamesInHost(masterConnectionStr);

                        #endregion
                        break;
                    default:
                        throw new NotSupportedException(); //make failed vCOmp without stopping the thread
                }
            }
            catch
            {
                throw;
            }

            return res;
        }
        
        /// <summary>
        /// Reads all the Servers of comp db and and return list of server infos
        /// Gets sql connection string without the server name.
        /// </summary>
        /// <param name="serverPhysicalNameList"></param>
        /// <param name="connectionStr"></param>
        /// <param name="configPrmList"></param>
        /// <returns></returns>
        public List<ServerInfo> GetServersInfo(DataBaseType databaseType, List<string> serverPhysicalNameList, string connectionStr, List<ConfigurationParameterBase> configPrmList)
        {
            // Holds only the servers that read back successfully or validate, so it can be shorter
            // than the name list, or empty.
            List<ServerInfo> serversInfoListRes = new List<ServerInfo>();
            try
            {
                switch (databaseType)
                {
                    case DataBaseType.MSSQL:
                        SQLDatabaseUtilities sSQLDatabaseUtilities = new SQLDatabaseUtilities();
                        // The builder parsed from the master string is reused, and only
                        // InitialCatalog changes per server, so one set of credentials serves
                        // every database.
                        SqlConnectionStringBuilder csb = new SqlConnectionStringBuilder(connectionStr);
                        foreach (string server in serverPhysicalNameList)
                        {
                            // A failure for one server database is swallowed and that name is
                            // skipped, so the rest of the list is still read.
                            try
                            {
                                csb.InitialCatalog = server;
                                ServerInfo serverInfo = sSQLDatabaseUtilities.GetServerInfo(server, csb, configPrmList);
                                serversInfoListRes.Add(serverInfo);
                            }
                            catch
                            {
                            }
                        }
                        break;
                    case DataBaseType.PostgreSQL:
                        PostgreSQLDatabaseUtilities pPostgreSQLDatabaseUtilities = new PostgreSQLDatabaseUtilities();
                        NpgsqlConnectionStringBuilder npgcsb = new NpgsqlConnectionStringBuilder(connectionStr);
                        foreach (string server in serverPhysicalNameList)
                        {
                            try
                            {
                                npgcsb.Database = server;
                                ServerInfo serverInfo = pPostgreSQLDatabaseUtilities.GetServerInfo(server, npgcsb, configPrmList);
                                serversInfoListRes.Add(serverInfo);
                            }
                            catch
                            {
                            }
                        }
                        break;
                    case DataBaseType.SQLite:
                        SQLiteDatabaseUtilities sQLiteDatabaseUtilities = new SQLiteDatabaseUtilities();
                        foreach (string server in serverPhysicalNameList)
                        {
                            // SQLite ignores connectionStr and locates each server file under
                            // ServerBaseDirectory, for example
                            // <base>/FENROBEXServers/S1/DB/S1.sqlite.
                            string newPath = Path.Combine(Path.Combine(ServerBaseDirectory, server), DB_FOLDER);
                            string connStr = BuildConnectionString(server, newPath, databaseType, null, null, false, false, false, false);
                            // Errors are not caught per item here, and IsServerValid filters out
                            // the results that do not qualify.
                            ServerInfo serverInfo = sQLiteDatabaseUtilities.GeServerInfo(server, connStr, configPrmList);
                            if (sQLiteDatabaseUtilities.IsServerValid(serverInfo))
                            {
                                serversInfoListRes.Add(serverInfo);
                            }
                        }
                        break;
                    default:
                        throw new NotSupportedException(); //make failed vCOmp without stopping the thread
                }
            }
            catch
            {
                throw;
            }

            return serversInfoListRes;
        }
        #endregion
        #endregion

        #region Component API
        #region Public Members
        /// <summary>
        /// Creates a new instance of SolsaVelDAL. The component DB itself will be created also by this function.
        /// Will not throw exception if error is due to component name duplication
        /// </summary>
        /// <param name="dbType"></param>
        /// <param name="databaseName"></param>
        /// <param name="dataSource"></param>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <param name="isUseWindowsAuthentication"></param>
        /// <param name="isEncryptCommunication"></param>
        /// <param name="isTrustEveryCertificate"></param>
        public FENROBEXLocalComponentDAL CreateComponentDB(DataBaseType dbType, string dbDirectoryFolder,
                                                string databaseName, string dataSource, string userName, string password, bool isInvestigationComponent,
                                                bool isUseWindowsAuthentication, bool isEncryptCommunication, bool isTrustEveryCertificate)
        {
            // CreateComponentDataBase creates the database and rejects an empty name or data
            // source. Its exceptions, including NotSupportedException, reach the caller before any
            // DAL is made.
            string connString = CreateComponentDataBase(dbType, dbDirectoryFolder, databaseName, dataSource, userName, password, isInvestigationComponent, isUseWindowsAuthentication, isEncryptCommunication, isTrustEveryCertificate);

            FENROBEXLocalComponentDAL fenrobexLocalComponentDAL = null;
            switch (dbType)
            {
                case DataBaseType.MSSQL:
                    try
                    {
                        //tries create the instance, if a workspace with the same name already exists with different guid - an exception is thrown
                        fenrobexLocalComponentDAL = new PQSSQLComponentDAL(connString);
                    }
                    catch
                    {
                        throw;
                    }

                    break;
                case DataBaseType.PostgreSQL:
                    try
                    {
                        //tries create the instance, if a workspace with the same name already exists with different guid - an exception is thrown
                        fenrobexLocalComponentDAL = new FENROBEXPostgreSQLComponentDAL(connString);
                    }
                    catch
                    {
                        throw;
                    }

                    break;
                case DataBaseType.SQLite:
                    try
                    {
                        //tries create the instance, if a workspace with the same name already exists with different guid - an exception is thrown
                        fenrobexLocalComponentDAL = new PQSSQLiteComponentDAL(connString);
                    }
                    catch
                    {
                        //The Guid write succeed but GetServerStatus return and exception. it will already give enough information for user
                        throw;
                    }

                    break;

                default:
                    throw new NotSupportedException();
            }

            // If the database gives no byte type value, the component falls back to
            // ComponentType.Physical.
            FENROBEXValue<byte> typeIntVal = fenrobexLocalComponentDAL.GetComponentTypeFromDB() as FENROBEXValue<byte>;
            // The 'as' cast also gives null for a stored value that is not FENROBEXValue<byte>, so
            // that case falls back to Physical as well. A byte value is cast straight to
            // ComponentType without range checking.
            ComponentType componentType = (typeIntVal == null) ? ComponentType.Physical : (ComponentType)typeIntVal.Value;

            // Init runs with the resolved type and true before the DAL is returned, so callers
            // receive an initialised component DAL.
            fenrobexLocalComponentDAL.Init(componentType, true);

            return fenrobexLocalComponentDAL;
        }

        /// <summary>
        /// Upgrade the comp DB to the current DB version
        /// </summary>
        /// <param name="databaseType"></param>
        /// <param name="connectionStr"></param>
        /// <param name="ver"></param>
        public void UpgradeComponentDataBase(DataBaseType databaseType, string connectionStr, Version ver)
        {
            try
            {
                switch (databaseType)
                {
                    case DataBaseType.MSSQL:
                        // Credentials are recovered from the component connection string, since
                        // that string is all the caller supplies. They are used to prove the SQL
                        // Server instance is reachable through master before the upgrade.
                        SqlConnectionStringBuilder sqlcsb = new SqlConnectionStringBuilder(connectionStr);
                        string dataSource = sqlcsb.DataSource;
                        string userName = sqlcsb.UserID;
                        string password = sqlcsb.Password;

                        string initialCatalog = sqlcsb.InitialCatalog;
                        bool isUseWindowsAuthentication = sqlcsb.IntegratedSecurity;

                        if (string.IsNullOrEmpty(dataSource))
                        {
                            throw new ArgumentNullException("DatabaseInstanceName");
                        }

                        #region Check if could connect to master db
                        try
                        {
                            MSSQLUtils.IsMasterServiceRunning(dataSource, null, userName, password, isUseWindowsAuthentication);
                        }
                        catch (Exception exx)
                        {
                            throw exx;
                        }
                        #endregion

                        SQLDatabaseUtilities sqlServerDatabaseUtilities2 = new SQLDatabaseUtilities();
                        // The upgrade to ver is delegated to the utility class with the original,
                        // unmodified connection string.
                        sqlServerDatabaseUtilities2.UpgradeComponentDB(connectionStr, ver);

                        break;
                    case DataBaseType.PostgreSQL:


                        // Same recovery for PostgreSQL, with Host standing in for the instance
                        // name and the check aimed at the 'postgres' database.
                        NpgsqlConnectionStringBuilder npgsqlcsb = new NpgsqlConnectionStringBuilder(connectionStr);
                        string dataSource2 = npgsqlcsb.Host;
                        string userName2 = npgsqlcsb.Username;
                        string password2 = npgsqlcsb.Password;
                        string initialCatalog2 = npgsqlcsb.Database;
                        bool isUseWindowsAuthentication2 = string.IsNullOrEmpty(npgsqlcsb.Password); // Npgsql 6+ has no IntegratedSecurity: integrated means no password

                        if (string.IsNullOrEmpty(dataSource2))
                        {
                            throw new ArgumentNullException("DatabaseInstanceName");
                        }
                        #region Check if could connect to master db
                        try
                        {
                            PostgreSQLUtils.IsServiceRunning(dataSource2, DEFAULT_POSGRES_DB, userName2, password2, isUseWindowsAuthentication2);
                        }
                        catch (Exception exx)
                        {
                            throw exx;
                        }
                        #endregion

                        PostgreSQLDatabaseUtilities postgreSQLDatabaseUtilities2 = new PostgreSQLDatabaseUtilities();
                        // PostgreSQL upgrade runs only after the reachability check passed, again
                        // with the caller's own string.
                        postgreSQLDatabaseUtilities2.UpgradeComponentDB(connectionStr, ver);


                        break;
                    case DataBaseType.SQLite:
                        // SQLite is upgraded directly with no reachability check, since the file
                        // is opened through the connection string.
                        SQLiteDatabaseUtilities sqliteDatabaseUtilities = new SQLiteDatabaseUtilities();
                        sqliteDatabaseUtilities.UpgradeComponentDB(connectionStr, ver);
                        break;
                    default:
                        throw new NotSupportedException(); //make failed vCOmp without stopping the thread
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Upgrade the server DB to the current DB version
        /// </summary>
        /// <param name="databaseType"></param>
        /// <param name="connectionStr"></param>
        /// <param name="ver"></param>
        public void UpgradeServerDataBase(DataBaseType databaseType, string connectionStr, Version ver)
        {
            try
            {
                switch (databaseType)
                {
                    case DataBaseType.MSSQL:
                        // Parses the server connection string so its host and credentials can test
                        // master before the server database is upgraded.
                        SqlConnectionStringBuilder sqlcsb = new SqlConnectionStringBuilder(connectionStr);
                        string dataSource = sqlcsb.DataSource;
                        string userName = sqlcsb.UserID;
                        string password = sqlcsb.Password;
                        string initialCatalog = sqlcsb.InitialCatalog;
                        bool isUseWindowsAuthentication = sqlcsb.IntegratedSecurity;

                        if (string.IsNullOrEmpty(dataSource))
                        {
                            throw new ArgumentNullException("DatabaseInstanceName");
                        }

                        #region Check if could connect to master db
                        try
                        {
                            MSSQLUtils.IsMasterServiceRunning(dataSource, null, userName, password, isUseWindowsAuthentication);
                        }
                        catch (Exception exx)
                        {
                            throw exx;
                        }
                        #endregion

                        SQLDatabaseUtilities sqlServerDatabaseUtilities2 = new SQLDatabaseUtilities();
                        // The utility class upgrades the server database to ver. The order (check
                        // first, then upgrade) means an unreachable instance fails before any
                        // schema work starts.
                        sqlServerDatabaseUtilities2.UpgradeServerDB(connectionStr, ver);

                        break;
                    case DataBaseType.PostgreSQL:


                        // PostgreSQL counterpart, taking Host and Username from the Npgsql
                        // builder.
                        NpgsqlConnectionStringBuilder npgsqlcsb = new NpgsqlConnectionStringBuilder(connectionStr);
                        string dataSource2 = npgsqlcsb.Host;
                        string userName2 = npgsqlcsb.Username;
                        string password2 = npgsqlcsb.Password;
                        string initialCatalog2 = npgsqlcsb.Database;
                        bool isUseWindowsAuthentication2 = string.IsNullOrEmpty(npgsqlcsb.Password); // Npgsql 6+ has no IntegratedSecurity: integrated means no password

                        if (string.IsNullOrEmpty(dataSource2))
                        {
                            throw new ArgumentNullException("DatabaseInstanceName");
                        }
                        #region Check if could connect to master db
                        try
                        {
                            PostgreSQLUtils.IsServiceRunning(dataSource2, DEFAULT_POSGRES_DB, userName2, password2, isUseWindowsAuthentication2);
                        }
                        catch (Exception exx)
                        {
                            throw exx;
                        }
                        #endregion

                        PostgreSQLDatabaseUtilities postgreSQLDatabaseUtilities2 = new PostgreSQLDatabaseUtilities();
                        postgreSQLDatabaseUtilities2.UpgradeServerDB(connectionStr, ver);


                        break;
                    case DataBaseType.SQLite:
                        SQLiteDatabaseUtilities sqliteDatabaseUtilities = new SQLiteDatabaseUtilities();
                        // SQLite server databases are upgraded without a prior check.
                        sqliteDatabaseUtilities.UpgradeServerDB(connectionStr, ver);
                        break;
                    default:
                        throw new NotSupportedException(); //make failed vCOmp without stopping the thread
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Periodic check registered in the constructor. It trims excess event records, decides
        /// which components need data removal, and starts or stops the deletion timer; historical
        /// and binary data are removed only by the timer's pass.
        /// </summary>
        public void RemoveOldDataOpp()
        {
            #region Remove Old Binary And Historical Data Operation

            //called periodically every 240s
            //it checks every comp if need to remove binary and historical data
            //and delete the data from relevant comps.

            #region Check for collecting comps which historical data needed to be removed and start remove process
            if (!_currentlyCheckingIfNeedToRemoveOldData && _serviceStatus == FENROBEXServiceStatusEnum.Running)
            {
                // Set only after both tests pass, so a call that arrives during another scan, or
                // while the service is not Running, goes to the else branch instead.
                _currentlyCheckingIfNeedToRemoveOldData = true;
                try
                {
                    // A fresh list of local components is taken on every scan, so newly added or
                    // removed components are picked up on the next check.
                    List<FENROBEXLocalComponent> LocalComps = SolsaVelsManager.Instance.GetVirtualAndPhysicalComponents(false);

                    // Set members that no longer appear among the local components are dropped, so
                    // the timer stops processing removed components. The query is lazy and is
                    // evaluated both by Count() and by the HashSet constructor.
                    var existingComps = DeleteDataFromCompSet.Where(existingComp => LocalComps.Contains<SolsaVel>(existingComp));

                    if (DeleteDataFromCompSet.Count != existingComps.Count())
                    {
                        // Replaced only when something was dropped; otherwise the existing set
                        // object and its members are kept.
                        DeleteDataFromCompSet = new HashSet<SolsaVel>(existingComps);
                    }

                    foreach (FENROBEXLocalComponent comp in LocalComps)
                    {
                        // An error for one component is swallowed so the remaining components are
                        // still checked. The failing component keeps whatever set membership it
                        // had before.
                        try
                        {
                            // A stop request stops the timer and leaves the loop. The count test
                            // after the loop still runs on whatever the set holds.
                            if (_serviceStatus == FENROBEXServiceStatusEnum.Stopping)
                            {
                                StopTimerThatDeleteCompData();
                                break;
                            }

                            //delete events that are higher than the max number of events allowed
                            //Need to remove event until num records is above MAX_NUM_OF_LOG_RECORDS minus LOG_RECORDS_SAFE_MARGIN
                            //The results are: if there is more than MAX_NUM_OF_LOG_RECORDS the machine will not raise any event
                            //It will raise events as soon as it is MAX_NUM_OF_LOG_RECORDS minus LOG_RECORDS_SAFE_MARGIN.
                            //This way we prevent raising events for every new event that raised.
                            comp.RemoveSystemEventRecordsAboveThreshold(MAX_NUM_OF_LOG_RECORDS, LOG_RECORDS_SAFE_MARGIN);

                            //The DB size because of time constrain 
                            FENROBEXServerLicense serverLicense = FENROBEXLicenseManager.Instance.GetServerLicense();
                            // License time limit: stored data longer than the licensed number of
                            // months flags the component.
                            if (serverLicense.LimitDatabaseSizeByTime)
                            {
                                // Months are turned into minutes using 30-day months, so 12 months
                                // gives 12 * 1440 * 30 = 518,400.
                                long maxNumMinValue = serverLicense.DatabaseSizeInMonthsOfContinueReading * 1440 * 30;
                                FENROBEXPhysicalComponent phComp = comp as FENROBEXPhysicalComponent;

                                //Binaries
                                if (phComp != null)
                                {
                                    // The binary record count is compared directly with the minute
                                    // limit, with 10 of slack. For example, 518,395 records
                                    // against 518,400 gives 5, which flags the component.
                                    long removeBinaryDataNum = phComp.GetTotalNumOfRecordsInBinaryIndex() - maxNumMinValue + 10;
                                    if (removeBinaryDataNum > 0)
                                    {
                                        AddToCompDeleteDataCollection(comp);
                                        // continue skips the later checks. A component is
                                        // therefore added at most once per scan and is never
                                        // removed in the same scan in which it was added.
                                        continue;
                                    }
                                }

                                //Records
                                PQZTimeSpan durationInDB = comp.GetTotalDurationBaseHistoryIndex(INTERVAL_OPTIONS_FOR_DELETING_DATA);
                                // Same test on the stored history duration in whole minutes:
                                // 518,400 minutes stored against a 518,400 limit gives 10 and
                                // flags the component.
                                long removeHistoricalDataNum = (long)durationInDB.TotalMinutes - maxNumMinValue + 10;
                                if (removeHistoricalDataNum > 0)
                                {
                                    AddToCompDeleteDataCollection(comp);
                                    continue;
                                }
                            }


                            // Size check. A database within 100 MB of its configured limit, or
                            // above it, flags the component, and needToDeleteSize reports the free
                            // space required.
                            if (IsDBSizeIsAboveLimit(comp, out int needToDeleteSize, out double dBSizeInMB))
                            {
                                // A component whose status was pinned by GetNumOfRowsToDelete is
                                // released once its free space covers the needed amount. The &&
                                // short-circuits, so free space is measured only for pinned
                                // components.
                                if(comp.IsNeedNotToUpdateDeleteStatus && IsFreePagesInDBAboveLimit(comp, needToDeleteSize, out double freePagesInDBInMB))
                                {
                                    comp.IsNeedNotToUpdateDeleteStatus = false;
                                    comp.IsInDeleteDataStatus = false;
                                }
                                AddToCompDeleteDataCollection(comp);
                                continue;
                            }
                            else
                            {
                                // The size is back under the margin, so any pinned status is
                                // released and the delete-in-progress flag is cleared.
                                if(comp.IsNeedNotToUpdateDeleteStatus)
                                {
                                    comp.IsNeedNotToUpdateDeleteStatus = false;
                                    comp.IsInDeleteDataStatus = false;
                                }
                            }


                            //The Prunning
                            //Remove data until there will be maxNumMinValue minutes left in DB
                            comp.TryGetLastConfiguration(StandardConfigurationEnum.PruningDataDuration, out int maxNumMinToLastAllowed);
                            // The pruning duration is in days; zero or a negative value leaves
                            // pruning off.
                            if (maxNumMinToLastAllowed > 0)
                            {
                                // Days are turned into minutes, so 30 days gives 43,200. The tests
                                // below mirror the license checks with this limit.
                                long maxNumMinValue = maxNumMinToLastAllowed * 1440;
                                FENROBEXPhysicalComponent phComp = comp as FENROBEXPhysicalComponent;
                                //Binaries
                                if (phComp != null)
                                {
                                    long removeBinaryDataNum = phComp.GetTotalNumOfRecordsInBinaryIndex() - maxNumMinValue + 10;
                                    if (removeBinaryDataNum > 0)
                                    {
                                        AddToCompDeleteDataCollection(comp);
                                        continue;
                                    }
                                }

                                //Records
                                PQZTimeSpan durationInDB = comp.GetTotalDurationBaseHistoryIndex(INTERVAL_OPTIONS_FOR_DELETING_DATA);
                                long removeHistoricalDataNum = (long)durationInDB.TotalMinutes - maxNumMinValue + 10;
                                if (removeHistoricalDataNum > 0)
                                {
                                    AddToCompDeleteDataCollection(comp);
                                    continue;
                                }
                            }


                            // Reached only when no check flagged the component, so it leaves the
                            // deletion set and the timer no longer visits it.
                            RemoveFromCompDeleteDataCollection(comp);

                        }
                        catch (System.Exception)
                        {
                        }
                    }

                    // The timer runs only while there is something to delete.
                    // StartTimerForDeleteCompData does nothing while its timer is enabled, so
                    // repeated checks do not stack timers.
                    if (DeleteDataFromCompSet.Count > 0)
                    {
                        StartTimerForDeleteCompData();
                    }
                    else
                    {
                        StopTimerThatDeleteCompData();
                    }

                }
                catch
                {
                }
                finally
                {
                    // Cleared in finally so that an exception cannot block all later checks.
                    _currentlyCheckingIfNeedToRemoveOldData = false;
                }
            }
            else
            {
                // When the scan is skipped and the service is Idle, the deletion timer is stopped
                // as well.
                if (_serviceStatus == FENROBEXServiceStatusEnum.Idle)
                {
                    StopTimerThatDeleteCompData();
                }
            }
            #endregion
            #endregion
        }

        #region Delete Old Data Opp

        /// <summary>
        /// Timer callback, also run once at start, that deletes data from every component in the
        /// deletion set. For each component it applies, in order, the license time limit, the size
        /// limit and the pruning duration, and raises a system event for each kind of removal. Its
        /// signature matches the timer's Elapsed handler.
        /// </summary>
        private void RemoveOldDataFromSpecificComps(object sender, EventArgs e)
        {
            #region Removing Old Data from specific byte
            if (!_currentlyRemovingOldData) //so timer won't call this function twice.
            {

                _currentlyRemovingOldData = true;
                try
                {
                    // Enumerates a copy of the set, so RemoveOldDataOpp can change or replace the
                    // set without disturbing this loop's enumerator. The foreach casts each
                    // element to FENROBEXLocalComponent, and AddToCompDeleteDataCollection only
                    // ever adds that type.
                    foreach (FENROBEXLocalComponent comp in new List<SolsaVel>(DeleteDataFromCompSet))
                    {
                        try
                        {
                            // Marks the component busy for the whole pass. The flag is cleared
                            // after the catch below unless the component's status was pinned.
                            comp.IsInDeleteDataStatus = true;
                            // -1 means nothing has been chosen yet. The size section raises its
                            // event only when this variable ends up other than -1, whether the
                            // loop set it or the license section did earlier.
                            long lowestBinaryIdToDelete = -1;
                            long deleteBinaryIdsUntil = -1;

                            long minStartIdToDeleteOverallHistDB = -1;

                            long deleteDataFromStartTimeInTicks = -1;
                            long deleteDataFromEndTimeInTicks = -1;

                            // Track the overall time window removed by the size loop. They are
                            // used only for the event record.
                            long maxStartTimeOfDeletedHistDB = -1;
                            long maxEndTimeOfDeletedHistDB = -1;

                            FENROBEXPhysicalComponent phComp;

                            #region Handle binary removal

                            FENROBEXServerLicense serverLicense = FENROBEXLicenseManager.Instance.GetServerLicense();
                            if (serverLicense.LimitDatabaseSizeByTime)
                            {
                                // Same months-to-minutes limit as in the check: 12 months gives
                                // 518,400 minutes.
                                long remainingMaxNumMinValue = serverLicense.DatabaseSizeInMonthsOfContinueReading * 1440 * 30;
                                phComp = comp as FENROBEXPhysicalComponent;

                                //remove only binary data
                                if (phComp != null)
                                {
                                    long removeBinaryDataNum = phComp.GetTotalNumOfRecordsInBinaryIndex() - remainingMaxNumMinValue + 10;
                                    if (removeBinaryDataNum > 0)
                                    {
                                        lowestBinaryIdToDelete = phComp.GetLowestTimeIDInBinaryTable();
                                        // Ids from the lowest one up to lowest + N - 1 are
                                        // removed. For example, lowest 1000 and N 5 gives 1004, so
                                        // five ids are covered if the bound is inclusive.
                                        deleteBinaryIdsUntil = lowestBinaryIdToDelete + removeBinaryDataNum - 1;

                                        // After the delete, the log file is shrunk and the cached
                                        // binary time range is recalculated, so later size and
                                        // range queries see the new state.
                                        phComp.RemoveBinariesData(deleteBinaryIdsUntil);
                                        phComp.ShrinkLogFile();
                                        phComp.CalculateBinaryTimes();

                                        SystemEvent binaryDataRemovedDueToTimeConditionEvent = new SystemEvent(phComp.CompGuid, EventClass.BinaryDataRemovedDueToPrunning, PQZDateTime.UtcNowTelroLor,
                                                                                    new List<string>(),
                                                                                    30, string.Empty, string.Empty, string.Empty, string.Empty, EventStatus.Unacknowledged);

                                        FENROBEXEventManager.Instance.RaiseAndStoreEvent(binaryDataRemovedDueToTimeConditionEvent);
                                    }
                                }

                                //remove historical records data
                                PQZTimeSpan durationInDB = comp.GetTotalDurationBaseHistoryIndex(INTERVAL_OPTIONS_FOR_DELETING_DATA);
                                // Excess stored history in minutes, with the same 10-minute slack
                                // as the binary test.
                                long removeHistoricalDataNum = (long)durationInDB.TotalMinutes - remainingMaxNumMinValue + 10;
                                if (removeHistoricalDataNum > 0)
                                {
                                    PQZTimeSpan removeHistoricalDurationFromDB = PQZTimeSpan.FromMinutes(removeHistoricalDataNum);
                                    Tuple<long, string> lowestHistoricalTimeRecord = comp.GetLowestTimeIDInBaseHistoryIndexTable();
                                    comp.GetTimeInTicks(lowestHistoricalTimeRecord.Item1, lowestHistoricalTimeRecord.Item2, out deleteDataFromStartTimeInTicks);
                                    // The removal window starts at the oldest history record's
                                    // time and spans the excess: an excess of 5 removes the first
                                    // five stored minutes.
                                    deleteDataFromEndTimeInTicks = deleteDataFromStartTimeInTicks + removeHistoricalDurationFromDB.TicksTelroLor;

                                    comp.RemoveHistoricalData(deleteDataFromStartTimeInTicks, deleteDataFromEndTimeInTicks, true);
                                    // Null-conditional: for components that are not physical, no
                                    // log shrink happens.
                                    phComp?.ShrinkLogFile();
                                    comp.CalculateHistoryTimes();

                                    SystemEvent historicalDataRemovedDueToTimeConditionEvent = new SystemEvent(comp.CompGuid, EventClass.HistoricalDataRemovedDueToPrunning, PQZDateTime.UtcNowTelroLor,
                                                                                new List<string>(),
                                                                                30, string.Empty, string.Empty, string.Empty, string.Empty, EventStatus.Unacknowledged);

                                    FENROBEXEventManager.Instance.RaiseAndStoreEvent(historicalDataRemovedDueToTimeConditionEvent);
                                }
                            }
                            #endregion

                            #region Check for 90% DB Size Limit removal opp
                            // Size-limit section: runs only when the database is within 100 MB of
                            // its limit or over it.
                            if (IsDBSizeIsAboveLimit(comp, out int needToDeleteSize, out double needToDeleteSizeInMB))
                            {
                                // Free space is measured once before any deletion. If it already
                                // covers needToDeleteSize, the loops below do not run at all.
                                bool isFreePagesInDBAboveLimit = IsFreePagesInDBAboveLimit(comp, needToDeleteSize, out double freeSizeInDBInMBBefore);
                                // The first batch is 39, one less than the constant, matching the
                                // value GetNumOfRowsToDelete resets to.
                                int numOfRowsToRemoveFromDB = NUM_OF_ROWS_TO_REMOVE_FOR_DB_SIZE_LIMIT - 1;
                                // Seeds the previous in-use size that GetNumOfRowsToDelete
                                // compares against when the database reports no free pages.
                                double oldDBSizeInMB = needToDeleteSizeInMB;
                                int removeDBLoopCounter = 0;

                                phComp = comp as FENROBEXPhysicalComponent;
                                if (phComp != null)
                                {
                                    /*
                                        * 1. Traverse the base History index and remove the unnecessary data entirely include the binaries.
                                        * 2. Remove the unnecessary binaries which in there time ranges the base History (base Summary) data existed.
                                        *    but has different Start and End time ranges.
                                        *    (This happen due to bug in machine that created the Binarie Summary without using the base Summary)
                                        * 3. Remove the binaries which apear in time ranges which the base Summary data didn't existed.
                                        *    This phase ended with the DB size remove process (90% DB size limit).
                                        */
                                    int noFreePagesCounter = 0;
                                    // Each round deletes one batch, shrinks, waits and
                                    // re-measures, until free space covers the target or a stop
                                    // rule fires.
                                    while (!isFreePagesInDBAboveLimit)
                                    {
                                        // Free space before this round, kept so the round's gain
                                        // can be measured.
                                        double freeSizeInDBInMBBefore2 = freeSizeInDBInMBBefore;

                                        #region Handle base Summary & binaries removal !!!
                                        // Item1 of -1 means the history table is empty, in which
                                        // case only binaries are removed, by id.
                                        Tuple<long, string> lowestHistoricalTimeRecord = phComp.GetLowestTimeIDInBaseHistoryIndexTable();
                                        lowestBinaryIdToDelete = lowestHistoricalTimeRecord.Item1;

                                        if (lowestBinaryIdToDelete != -1)
                                        {
                                            // The batch count is read as minutes, so 39 gives a
                                            // 39-minute window.
                                            PQZTimeSpan durationToDelete = PQZTimeSpan.FromMinutes(numOfRowsToRemoveFromDB);

                                            long lowestBinaryID = phComp.GetLowestTimeIDInBinaryTable();

                                            if (lowestBinaryID != -1)
                                            {
                                                phComp.GetBinaryTimeInTicks(lowestBinaryID, out long lowestBinaryStartTimeInTicks);
                                                long lowestBinaryEndTimeInTicks = lowestBinaryStartTimeInTicks + durationToDelete.TicksTelroLor;

                                                // The binary window may be moved to the configured
                                                // lowest history time when too few binary start or
                                                // end times fall inside it.
                                                UpdateDeleteBinaryAccordingToChronTimeIfNeeded(durationToDelete, phComp, ref lowestBinaryStartTimeInTicks, ref lowestBinaryEndTimeInTicks);
                                                phComp.GetTimeInTicks(lowestHistoricalTimeRecord.Item1, lowestHistoricalTimeRecord.Item2, out long lowestSummaryStartTimeInTicks);
                                                long lowestSummaryEndTimeInTicks = lowestSummaryStartTimeInTicks + durationToDelete.TicksTelroLor;

                                                // Deletion starts at the earlier of the oldest
                                                // binary time and the oldest history time, so both
                                                // tables are trimmed from their oldest end. The
                                                // window's end follows whichever start was chosen.
                                                if (lowestBinaryStartTimeInTicks < lowestSummaryStartTimeInTicks)
                                                {
                                                    deleteDataFromStartTimeInTicks = lowestBinaryStartTimeInTicks;
                                                    maxEndTimeOfDeletedHistDB = lowestBinaryEndTimeInTicks;//for log

                                                }
                                                else
                                                {
                                                    deleteDataFromStartTimeInTicks = lowestSummaryStartTimeInTicks;
                                                    maxEndTimeOfDeletedHistDB = lowestSummaryEndTimeInTicks;
                                                }
                                            }
                                            else
                                            { //No Binaries
                                                phComp.GetTimeInTicks(lowestHistoricalTimeRecord.Item1, lowestHistoricalTimeRecord.Item2, out deleteDataFromStartTimeInTicks);
                                                maxEndTimeOfDeletedHistDB = deleteDataFromStartTimeInTicks + durationToDelete.TicksTelroLor;
                                            }
                                            //SetMax
                                            minStartIdToDeleteOverallHistDB = minStartIdToDeleteOverallHistDB == -1 ? deleteDataFromStartTimeInTicks : minStartIdToDeleteOverallHistDB; //log if condition
                                            // Keeps the latest window end over all rounds, while
                                            // minStartIdToDeleteOverallHistDB keeps the first
                                            // start. Both feed only the event and the log.
                                            if (maxEndTimeOfDeletedHistDB > maxStartTimeOfDeletedHistDB)//we work in 10ms resolution this phase is for logging only
                                            {
                                                maxStartTimeOfDeletedHistDB = maxEndTimeOfDeletedHistDB;
                                            }

                                            //remove only historical records. it'll also remove all the base Summary2 data between start and end times
                                            phComp.RemoveHistoricalData(deleteDataFromStartTimeInTicks, maxEndTimeOfDeletedHistDB, true);
                                            // History is removed first and then binaries in the
                                            // same window. Each removal is followed by
                                            // recalculating the cached time range.
                                            phComp.CalculateHistoryTimes();

                                            //remove only binary data
                                            phComp.RemoveBinaryData(deleteDataFromStartTimeInTicks, maxEndTimeOfDeletedHistDB, true, false);
                                            phComp.CalculateBinaryTimes();

                                            WriteMessageLog(string.Format("Delete binary and summary from start time = {0} till end time = {1} {2}", deleteDataFromStartTimeInTicks, maxEndTimeOfDeletedHistDB, phComp.CompGuid), EventLogEntryType.Information);

                                        }
                                        else
                                        {
                                            lowestBinaryIdToDelete = phComp.GetLowestTimeIDInBinaryTable();
                                            // With no history and no binaries left, nothing more
                                            // can be deleted, so the loop ends.
                                            if (lowestBinaryIdToDelete == -1)//for safty
                                            {
                                                break;
                                            }

                                            // Without history the batch becomes an id span: lowest
                                            // 1000 with batch 39 deletes up to id 1039.
                                            deleteBinaryIdsUntil = lowestBinaryIdToDelete + numOfRowsToRemoveFromDB;

                                            phComp.RemoveBinariesData(deleteBinaryIdsUntil);
                                            phComp.CalculateBinaryTimes();
                                            
                                        }

                                        // Shrinks the log and pauses two seconds before free space
                                        // is measured again.
                                        phComp.ShrinkLogFile();
                                        Thread.Sleep(2000);

                                        removeDBLoopCounter++;
                                        // needToDeleteSize is refreshed only when the component
                                        // asks for it; otherwise the target set before the loop is
                                        // kept.
                                        if (phComp.IsNeedToUpdateDBNeedToDeleteSize())
                                        {
                                            IsDBSizeIsAboveLimit(comp, out needToDeleteSize, out double currentDBSizeInMB);
                                        }

                                        isFreePagesInDBAboveLimit = IsFreePagesInDBAboveLimit(comp, needToDeleteSize, out freeSizeInDBInMBBefore);

                                        // The loop ends when GetNumOfRowsToDelete reports the
                                        // target met or no useful progress, or after six rounds.
                                        // Otherwise the adjusted batch is used in the next round.
                                        if (GetNumOfRowsToDelete(phComp, freeSizeInDBInMBBefore2, freeSizeInDBInMBBefore, needToDeleteSize,
                                                                                    ref noFreePagesCounter, ref oldDBSizeInMB, ref numOfRowsToRemoveFromDB) ||
                                             removeDBLoopCounter >= NUM_OF_MAX_SEQUENCE_DELETION)
                                        {
                                            //remove all the DB own data. Stop no solution deleting data sequentially.
                                            break;
                                        }
                                        #endregion
                                    }
                                }
                                else
                                {
                                    #region Non local comp
                                    // Components that are not physical remove history by id span,
                                    // starting from the lowest history id, with the same batch and
                                    // stop rules.
                                    int noFreePagesCounter = 0;
                                    // Remove data from DB
                                    while (!isFreePagesInDBAboveLimit)
                                    {
                                        double freeSizeInDBInMBBefore2 = freeSizeInDBInMBBefore;
                                        lowestBinaryIdToDelete = comp.GetLowestTimeIDInBaseHistoryIndexTable().Item1;
                                        // For example, lowest history id 500 with batch 39 removes
                                        // history up to id 539.
                                        deleteBinaryIdsUntil = lowestBinaryIdToDelete + numOfRowsToRemoveFromDB;
                                        comp.RemoveHistoricalData(deleteBinaryIdsUntil);
                                        isFreePagesInDBAboveLimit = IsFreePagesInDBAboveLimit(comp, needToDeleteSize, out freeSizeInDBInMBBefore);
                                        comp.CalculateHistoryTimes();
                                        phComp.ShrinkLogFile();
                                        Thread.Sleep(2000);

                                        removeDBLoopCounter++;

                                        if (GetNumOfRowsToDelete(phComp, freeSizeInDBInMBBefore2, freeSizeInDBInMBBefore, needToDeleteSize,
                                                                                    ref noFreePagesCounter, ref oldDBSizeInMB, ref numOfRowsToRemoveFromDB) ||
                                             removeDBLoopCounter >= NUM_OF_MAX_SEQUENCE_DELETION)
                                        {
                                            //remove all the DB own data. Stop no solution deleting data sequentially.
                                            break;
                                        }
                                    }
                                    #endregion
                                }

                                #region Insert record to SystemEvents table
                                if (lowestBinaryIdToDelete != -1)
                                {
                                    ListValuesContainer<string> ConfigDic2 = new ListValuesContainer<string>();
                                    // Uses the 'time' form when the size loop recorded a time
                                    // window and the 'id' form otherwise. Both end with the needed
                                    // MB and the last measured free MB.
                                    if (maxStartTimeOfDeletedHistDB != -1)
                                    {
                                        ConfigDic2.Add("time");
                                        ConfigDic2.Add(new PQZDateTime(minStartIdToDeleteOverallHistDB).ToString());
                                        ConfigDic2.Add(new PQZDateTime(maxStartTimeOfDeletedHistDB).ToString());
                                        ConfigDic2.Add(needToDeleteSize.ToString());
                                        ConfigDic2.Add(freeSizeInDBInMBBefore.ToString());
                                    }
                                    else
                                    {
                                        ConfigDic2.Add("id");
                                        ConfigDic2.Add(lowestBinaryIdToDelete.ToString());
                                        ConfigDic2.Add(deleteBinaryIdsUntil.ToString());
                                        ConfigDic2.Add(needToDeleteSize.ToString());
                                        ConfigDic2.Add(freeSizeInDBInMBBefore.ToString());
                                    }

                                    // The five strings are wrapped as a string-list value under
                                    // CompDeleteDataLimit and attached to the event.
                                    ConfigurationParameterAndValueContainer cpvc3 = new ConfigurationParameterAndValueContainer();
                                    FENROBEXValue<ListValuesContainer<string>> fenrobexValue = new FENROBEXValue<ListValuesContainer<string>>(ConfigDic2, FENROBEXType.VSTRING);
                                    cpvc3.Add(StandardConfigurationEnum.CompDeleteDataLimit, fenrobexValue);

                                    // One event per component per pass that removed data for the
                                    // size limit, stored through the event manager with status
                                    // Unacknowledged.
                                    SystemEvent deleteDataFromCompDueToBinaryDBSizeLimit = new SystemEvent(comp.CompGuid, EventClass.ComponentDeletedDataAccordingToDBSizeLimit, PQZDateTime.UtcNowTelroLor,
                                                                                            cpvc3,
                                                                                            30, string.Empty, string.Empty, string.Empty, string.Empty, EventStatus.Unacknowledged);

                                    FENROBEXEventManager.Instance.RaiseAndStoreEvent(deleteDataFromCompDueToBinaryDBSizeLimit);
                                }
                                #endregion
                            }
                            #endregion

                            #region Handle Prunning

                            //From here to the end of funcion is taken care of the Prunning
                            comp.TryGetLastConfiguration(StandardConfigurationEnum.PruningDataDuration, out int maxNumMinToLastAllowed);
                            if (maxNumMinToLastAllowed > 0)
                            {
                                // Pruning days are turned into minutes: 7 days gives 10,080.
                                // Binaries and history are then each cut back to that length.
                                long maxNumMinValue = maxNumMinToLastAllowed * 1440;
                                phComp = comp as FENROBEXPhysicalComponent;
                                //Binaries
                                if (phComp != null)
                                {
                                    //remove only binary data
                                    long removeBinaryDataNum = phComp.GetTotalNumOfRecordsInBinaryIndex() - maxNumMinValue + 10;
                                    if (removeBinaryDataNum > 0)
                                    {
                                        lowestBinaryIdToDelete = phComp.GetLowestTimeIDInBinaryTable();
                                        // Same id-span arithmetic as the license section: lowest
                                        // 2000 and excess 3 gives an upper id of 2002.
                                        deleteBinaryIdsUntil = lowestBinaryIdToDelete + removeBinaryDataNum - 1;

                                        phComp.RemoveBinariesData(deleteBinaryIdsUntil);
                                        phComp.CalculateBinaryTimes();
                                        phComp.ShrinkLogFile();

                                        SystemEvent binaryDataRemovedDuetoPrunningEvent = new SystemEvent(phComp.CompGuid, EventClass.BinaryDataRemovedDueToPrunning, PQZDateTime.UtcNowTelroLor,
                                                                                    new List<string>(),
                                                                                    30, string.Empty, string.Empty, string.Empty, string.Empty, EventStatus.Unacknowledged);

                                        FENROBEXEventManager.Instance.RaiseAndStoreEvent(binaryDataRemovedDuetoPrunningEvent);
                                    }
                                }

                                //remove historical records data
                                PQZTimeSpan durationInDB = comp.GetTotalDurationBaseHistoryIndex(INTERVAL_OPTIONS_FOR_DELETING_DATA);
                                long removeHistoricalDataNum = (long)durationInDB.TotalMinutes - maxNumMinValue + 10;
                                if (removeHistoricalDataNum > 0)
                                {
                                    PQZTimeSpan removeHistoricalDurationFromDB = PQZTimeSpan.FromMinutes(removeHistoricalDataNum);
                                    Tuple<long, string> lowestHistoricalTimeRecord = comp.GetLowestTimeIDInBaseHistoryIndexTable();
                                    // These update the id variables, but the removal below uses
                                    // the time window worked out from the oldest record.
                                    lowestBinaryIdToDelete = lowestHistoricalTimeRecord.Item1;
                                    deleteBinaryIdsUntil = lowestBinaryIdToDelete + removeHistoricalDataNum - 1;
                                    comp.GetTimeInTicks(lowestHistoricalTimeRecord.Item1, lowestHistoricalTimeRecord.Item2, out deleteDataFromStartTimeInTicks);
                                    deleteDataFromEndTimeInTicks = deleteDataFromStartTimeInTicks + removeHistoricalDurationFromDB.TicksTelroLor;

                                    // Removes the excess minutes from the oldest end of history,
                                    // then refreshes the cached history range.
                                    comp.RemoveHistoricalData(deleteDataFromStartTimeInTicks, deleteDataFromEndTimeInTicks, true);
                                    comp.CalculateHistoryTimes();
                                    phComp?.ShrinkLogFile();

                                    SystemEvent historicalDataRemovedDueToPrunningEvent = new SystemEvent(comp.CompGuid, EventClass.HistoricalDataRemovedDueToPrunning, PQZDateTime.UtcNowTelroLor,
                                                                                new List<string>(),
                                                                                30, string.Empty, string.Empty, string.Empty, string.Empty, EventStatus.Unacknowledged);

                                    FENROBEXEventManager.Instance.RaiseAndStoreEvent(historicalDataRemovedDueToPrunningEvent);
                                }
                            }
                            #endregion
                        }
                        catch (Exception)
                        {
                        }
                        // A pinned status, set when GetNumOfRowsToDelete gives up after repeated
                        // rounds with no free pages, keeps IsInDeleteDataStatus true until
                        // RemoveOldDataOpp releases it.
                        if (!comp.IsNeedNotToUpdateDeleteStatus)
                        {
                            comp.IsInDeleteDataStatus = false;
                        }
                    }
                }
                catch
                {
                }
                finally
                {
                    // Cleared in finally so that a failure cannot block all later timer ticks.
                    _currentlyRemovingOldData = false;
                }
            }
            #endregion
        }
        #endregion
        #endregion

        #region Private Members
        /// <summary>
        /// Moves a binary deletion window when fewer than 4 binary start or end times fall inside
        /// it. The start becomes the configured HistoricalDataLowestTime and the end becomes that
        /// plus maxDurationToRemove (for example 39 minutes). Otherwise both refs stay unchanged.
        /// </summary>
        private static void UpdateDeleteBinaryAccordingToChronTimeIfNeeded(PQZTimeSpan maxDurationToRemove, FENROBEXPhysicalComponent phComp, ref long binaryStartTimeInTicks, ref long binaryEndTimeInTicks)
        {
            if (phComp.GetNumOfBinaryStartAndEndTimesInTimeRange(binaryStartTimeInTicks, binaryEndTimeInTicks).Count < 4)
            {
                StandardConfiguration configHistStartTime = (StandardConfiguration)StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.HistoricalDataLowestTime);
                // The configuration value is expected to hold a FENROBEXValue<PQZDateTime>. The
                // direct cast below throws otherwise, and the caller's per-component catch absorbs
                // it.
                phComp.TryGetSpecialConfiguration(configHistStartTime, null, out ConfigurationParameterAndValue histStartTime);

                binaryStartTimeInTicks = ((FENROBEXValue<PQZDateTime>)histStartTime.ConfigurationValue).Value.TicksTelroLor;
                binaryEndTimeInTicks = binaryStartTimeInTicks + maxDurationToRemove.TicksTelroLor;
            }
        }
        #region Handle Delete Comp Data Collaction

        /// <summary>
        /// Adding a component that is already present leaves the HashSet unchanged.
        /// </summary>
        private void AddToCompDeleteDataCollection(FENROBEXLocalComponent comp)
        {
                DeleteDataFromCompSet.Add(comp);
        }

        /// <summary>
        /// Removing a component that is not in the set does nothing.
        /// </summary>
        private void RemoveFromCompDeleteDataCollection(FENROBEXLocalComponent comp)
        {
                DeleteDataFromCompSet.Remove(comp);
        }

        /// <summary>
        /// Public, so a start can be requested outside the periodic check. Nothing happens while an
        /// enabled timer exists. Otherwise one pass runs at once on the thread pool and a new
        /// 60-second timer is started, so the first deletion does not wait a full interval.
        /// </summary>
        public void StartTimerForDeleteCompData()
        {
            if (_deleteCompDataTimer == null || !_deleteCompDataTimer.Enabled)
            {
                //run it once immidatly.
                Task.Run(new Action(() => { RemoveOldDataFromSpecificComps(null, null); }));


                // A new timer is created on each start, and Elapsed is wired to the same handler.
                // That handler's busy flag keeps the immediate run and an early tick from
                // overlapping.
                _deleteCompDataTimer = new System.Timers.Timer();         // Create a timer with a interval.
                _deleteCompDataTimer.Interval = PERIODIC_TIME_FOR_REMOVE_OLD_DATA.TotalMilliseconds;           // Hook up the Elapsed event for the timer. 
                _deleteCompDataTimer.Elapsed += RemoveOldDataFromSpecificComps;

                _deleteCompDataTimer.Start();
            }
        }

        /// <summary>
        /// Stops and drops the timer. A pass that is already running continues to its end, because
        /// only future ticks are cancelled.
        /// </summary>
        private void StopTimerThatDeleteCompData()
        {
            if (_deleteCompDataTimer != null)
            {
                _deleteCompDataTimer.Stop();
                _deleteCompDataTimer = null;
            }
        }
        #endregion

        #region Handle DBSize 

        /// <summary>
        /// Decides whether a component's database is too close to its size limit, and how many MB
        /// of free space must be produced. Returns false below 100 MB in use or when the limit is
        /// -1. Returns true when less than 100 MB of headroom remains, with deleteSize set to the
        /// free space needed.
        /// </summary>
        public bool IsDBSizeIsAboveLimit(FENROBEXLocalComponent comp, out int deleteSize, out double dbSizeInMB)
        {
            // Defaults to 100 MB even when the method returns false, and callers use it as the
            // free-space target.
            deleteSize = FREE_PAGES_MIN_SIZE_IN_MB;
            double sizeInUse = comp.GetDBSizeInUseInMB();
            dbSizeInMB = sizeInUse;

            if (dbSizeInMB < FREE_PAGES_MIN_SIZE_IN_MB)
            {
                return false;
            }

            comp.GetDBLimitSizeInMB(out ConfigurationParameterAndValue ConfigValueDBLimit);

            // The limit is cast directly to FENROBEXValue<double>, so a value of any other type
            // throws InvalidCastException.
            double limitSize = ((FENROBEXValue<double>)ConfigValueDBLimit.ConfigurationValue).Value;
            if (limitSize == -1)
            {
                //There is no limit, no need to delete data
                return false;
            }

            double marginSize = limitSize - dbSizeInMB;
            if (marginSize < FREE_PAGES_MIN_SIZE_IN_MB)
            {
                if (marginSize < 0)
                {
                    // Over the limit, the overshoot is added: limit 1000 and use 1030 gives 100 +
                    // 30 = 130 MB.
                    deleteSize += (int)(-marginSize);

                    if (dbSizeInMB < deleteSize)
                    {
                        // Capped just below the database size so the target stays reachable: limit
                        // 50 and use 120 gives 170, which is cut to 115.
                        deleteSize = (int)dbSizeInMB - 5;
                    }
                }
                else if (dbSizeInMB < deleteSize)
                {
                    deleteSize = (int)dbSizeInMB - 5;
                }
                else
                {
                    // Inside the margin: limit 1000 and use 950 leaves 50 MB, so 100 - 50 + 10 =
                    // 60 MB is needed.
                    deleteSize = (int)(FREE_PAGES_MIN_SIZE_IN_MB - marginSize) + NUM_OF_ROWS_TO_REMOVE_FOR_DB_LIMIT;
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// True when the database's free space is at least deleteSize MB. For example, 80 MB free
        /// against 130 MB needed gives false. The measured free MB is reported either way.
        /// </summary>
        public bool IsFreePagesInDBAboveLimit(FENROBEXLocalComponent comp, int deleteSize, out double freeSizeInDBInMB)
        {
            freeSizeInDBInMB = 0;
            comp.GetFreeSizeInDB(out freeSizeInDBInMB);

            if (freeSizeInDBInMB < deleteSize)
            {
                //There isn't sufficient free pages for storage in the DB abailable mean DB is full
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Sizes the next deletion batch from what the last round achieved, and returns true when
        /// the size loop should stop. The counter of unproductive rounds and the previous in-use
        /// size are kept in the caller's loop across calls.
        /// </summary>
        private bool GetNumOfRowsToDelete(FENROBEXPhysicalComponent phComp, double previousFreeSizeInDBInMB, double freeSizeInDBInMB, int needToDeleteSize,
                                                        ref int numOfRepeatedTimesNoFreePagesCreated, ref double oldDBSizeInMB, ref int numOfRowsToRemoveFromDB)
        {
            bool removeLoopSolutionStatus = false;
            double dataRemainToDeleteInMB = needToDeleteSize - freeSizeInDBInMB; //If it is positive, There is still data to delete to  reach limit
            //if the value is nigative it means the data removed did'nt intervene with the SizeInUse value and it will continue removing more and more data 
            //until the reach FreePages - the sufficient amount.

            double deletedSizeInUseinMB = freeSizeInDBInMB - previousFreeSizeInDBInMB; //If it's == 0 it means the amount of free pages didn't grow.

            // Target reached: with 130 MB needed and 140 MB free, the remainder is -10, so the
            // method stops at once and leaves the batch unchanged.
            if (dataRemainToDeleteInMB <= 0)
            {
                return true;
            }

            if (deletedSizeInUseinMB != 0)
            {
                if (deletedSizeInUseinMB > 0)
                {
                    // Scales the batch by how many more rounds with the same yield are needed. For
                    // example, 20 MB freed with 90 MB still needed gives 4 portions, so 39 becomes
                    // 156.
                    int numOfPortionsToDelete = (int)(dataRemainToDeleteInMB / deletedSizeInUseinMB);
                    numOfRowsToRemoveFromDB = numOfRowsToRemoveFromDB * numOfPortionsToDelete;

                    // A yield larger than the remainder gives 0 portions. The batch is then reset
                    // to 39 rather than the loop being stopped.
                    if (numOfRowsToRemoveFromDB == 0)
                    {
                        numOfRowsToRemoveFromDB = NUM_OF_ROWS_TO_REMOVE_FOR_DB_SIZE_LIMIT - 1;
                    }
                    else if (MAX_NUM_OF_ROWS_TO_REMOVE < numOfRowsToRemoveFromDB)
                    {
                        // The growth is capped at 400, so 39 * 13 = 507 is cut back to 400.
                        numOfRowsToRemoveFromDB = MAX_NUM_OF_ROWS_TO_REMOVE;
                    }
                }
                else
                {
                    // Free space shrank during the round, so the batch doubles (39 to 78), capped
                    // at 400.
                    numOfRowsToRemoveFromDB = numOfRowsToRemoveFromDB * 2;//double size

                    if (MAX_NUM_OF_ROWS_TO_REMOVE < numOfRowsToRemoveFromDB)
                    {
                        numOfRowsToRemoveFromDB = MAX_NUM_OF_ROWS_TO_REMOVE;
                    }
                }

                base.WriteMessageLog($"deletedSizeInMB: {deletedSizeInUseinMB} = {freeSizeInDBInMB} - {previousFreeSizeInDBInMB}, dataRemainToDeleteInMB: {dataRemainToDeleteInMB} = {needToDeleteSize} - {freeSizeInDBInMB}, numOfRowsToRemoveFromDB: {numOfRowsToRemoveFromDB}  {phComp.CompGuid}", EventLogEntryType.Information);
            }
            else
            {//mean nothing has remove from the free portion
                // No free space at all and no change, so progress is judged instead by how much
                // the in-use size dropped since the previous measurement.
                if (freeSizeInDBInMB == 0)
                {
                    #region Handle 

                    // If the database is no longer above its limit, the loop stops. Otherwise the
                    // fresh target becomes the remainder, and the drop is the old in-use size
                    // minus the current one.
                    if (IsDBSizeIsAboveLimit(phComp, out int needToDeleteSize_2, out double dbSizeInMB))
                    {
                        dataRemainToDeleteInMB = needToDeleteSize_2;
                        deletedSizeInUseinMB = oldDBSizeInMB - dbSizeInMB;
                        //get in sequences
                        oldDBSizeInMB = dbSizeInMB;
                        if (deletedSizeInUseinMB > 0)
                        {
                            // For example, a target of 130 MB and a drop of 10 MB gives 13
                            // portions, and 39 * 13 = 507 is capped to 300.
                            int numOfPortionsToDelete = (int)(dataRemainToDeleteInMB / deletedSizeInUseinMB);
                            numOfRowsToRemoveFromDB = numOfRowsToRemoveFromDB * numOfPortionsToDelete;
                            if (numOfRowsToRemoveFromDB == 0)
                            {
                                numOfRowsToRemoveFromDB = NUM_OF_ROWS_TO_REMOVE_FOR_DB_SIZE_LIMIT - 1;
                            }
                            // When the cap applies, the loop ends once the counter is already
                            // above 1, that is, on the third such round.
                            if (MAX_NUM_OF_ROWS_TO_REMOVE_WITHOUT_FREE_PAGES < numOfRowsToRemoveFromDB)
                            {
                                numOfRowsToRemoveFromDB = MAX_NUM_OF_ROWS_TO_REMOVE_WITHOUT_FREE_PAGES;

                                ////We don't have enough time to move free pages. just delete all.
                                if (1 < numOfRepeatedTimesNoFreePagesCreated)
                                {
                                    numOfRowsToRemoveFromDB = 0;
                                    removeLoopSolutionStatus = true;
                                }

                                numOfRepeatedTimesNoFreePagesCreated++;
                            }
                            else
                            {
                                // Without the cap, the loop ends once the counter is above 2.
                                if (2 < numOfRepeatedTimesNoFreePagesCreated)
                                {
                                    numOfRowsToRemoveFromDB = 0;
                                    removeLoopSolutionStatus = true;
                                }

                                numOfRepeatedTimesNoFreePagesCreated++;
                            }

                            base.WriteMessageLog($"deletedSizeInMB: {deletedSizeInUseinMB} = {oldDBSizeInMB} - {dbSizeInMB}, dataRemainToDeleteInMB: {dataRemainToDeleteInMB}, numOfRowsToRemoveFromDB: {numOfRowsToRemoveFromDB}  {phComp.CompGuid}", EventLogEntryType.Information);
                        }
                        else
                        {
                            // No drop either: at counts 0 and 1 the batch doubles (capped at 300);
                            // at count 3 the component's status is pinned and the loop stops; at
                            // any other count 40 rows are added.
                            switch (numOfRepeatedTimesNoFreePagesCreated)
                            {
                                case 0:
                                case 1:
                                    numOfRowsToRemoveFromDB = numOfRowsToRemoveFromDB * 2;//double size
                                    if (MAX_NUM_OF_ROWS_TO_REMOVE_WITHOUT_FREE_PAGES < numOfRowsToRemoveFromDB)
                                    {
                                        numOfRowsToRemoveFromDB = MAX_NUM_OF_ROWS_TO_REMOVE_WITHOUT_FREE_PAGES;
                                    }
                                    break;
                                case 3:
                                    numOfRowsToRemoveFromDB = 0;
                                    phComp.IsNeedNotToUpdateDeleteStatus = true;
                                    removeLoopSolutionStatus = true;
                                    break;
                                default:
                                    numOfRowsToRemoveFromDB += NUM_OF_ROWS_TO_REMOVE_FOR_DB_SIZE_LIMIT;
                                    break;

                            }
                            // Incremented after every no-drop round, so the count-3 branch above
                            // is reached on the fourth such round.
                            numOfRepeatedTimesNoFreePagesCreated++;
                        }
                    }
                    else
                    {
                        numOfRowsToRemoveFromDB = 0;
                        removeLoopSolutionStatus = true;
                    }
#endregion
                }
                else
                {//freeSizeInDBInMB was != 0

                    // Free space exists but did not change, so the batch resets to 39 and the loop
                    // stops once the shared counter passes 2.
                    numOfRowsToRemoveFromDB = NUM_OF_ROWS_TO_REMOVE_FOR_DB_SIZE_LIMIT - 1;

                    numOfRepeatedTimesNoFreePagesCreated++;
                    if (2 < numOfRepeatedTimesNoFreePagesCreated)
                    {
                        removeLoopSolutionStatus = true;
                    }

                    base.WriteMessageLog($"freeSizeInDBInMB != 0 && freeSizeInDBInMB == previousFreeSizeInDBInMB. dataRemainToDeleteInMB: {dataRemainToDeleteInMB} = {needToDeleteSize} - {freeSizeInDBInMB}, numOfRowsToRemoveFromDB: {numOfRowsToRemoveFromDB}  {phComp.CompGuid}", EventLogEntryType.Information);
                }
            }

            return removeLoopSolutionStatus;

        }

        #endregion

        /// <summary>
        /// Creates or Overwrite any existing old  DB(last version with dateTime)
        /// </summary>
        /// <param name="databaseType"></param>
        /// <param name="dbDirectoryFolder"></param>
        /// <param name="databaseName"></param>
        /// <param name="dataSource"></param>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <param name="isInvestigationComponent"></param>
        /// <param name="isUseWindowsAuthentication"></param>
        /// <param name="isEncryptCommunication"></param>
        /// <param name="isTrustEveryCertificate"></param>
        /// <returns></returns>
        public string CreateComponentDataBase(DataBaseType databaseType, string dbDirectoryFolder, string databaseName,
                                                string dataSource, string userName, string password, bool isInvestigationComponent,
                                                bool isUseWindowsAuthentication, bool isEncryptCommunication, bool isTrustEveryCertificate)
        {
            // dataSource is required for every engine, even SQLite, which uses dbDirectoryFolder
            // as the file location instead.
            if (string.IsNullOrEmpty(databaseName))
            {
                throw new ArgumentNullException("DatabaseName");
            }

            if (string.IsNullOrEmpty(dataSource))
            {
                throw new ArgumentNullException("DatabaseInstanceName");
            }

            try
            {
                string connStr;
                switch (databaseType)
                {
                    case DataBaseType.MSSQL:
                        #region Check if could connect to master db
                        try
                        {
                            MSSQLUtils.IsMasterServiceRunning(dataSource, null, userName, password, isUseWindowsAuthentication);
                        }
                        catch (Exception exx)
                        {
                            throw exx;
                        }
                        #endregion
                        connStr = BuildConnectionString(databaseName, dataSource, databaseType, userName, password, false, isUseWindowsAuthentication, isEncryptCommunication, isTrustEveryCertificate);

                        SQLDatabaseUtilities sqlServerDatabaseUtilities = new SQLDatabaseUtilities();
                        // Server engines create the database stamped with the running
                        // ServerVersion; the SQLite call passes null as the version.
                        sqlServerDatabaseUtilities.CreateComponentDB(connStr, FENROBEXGlobalConfigurations.Instance.ServerVersion);

                        break;
                    case DataBaseType.PostgreSQL:

                        #region Check if could connect to master db
                        try
                        {
                            PostgreSQLUtils.IsServiceRunning(dataSource, DEFAULT_POSGRES_DB, userName, password, isUseWindowsAuthentication);
                        }
                        catch (Exception exx)
                        {
                            throw exx;
                        }
                        #endregion

                        // The name is lower-cased for PostgreSQL here as well, matching the other
                        // PostgreSQL creation paths.
                        connStr = BuildConnectionString(databaseName.ToLower(), dataSource, databaseType, userName, password, false, isUseWindowsAuthentication, isEncryptCommunication, isTrustEveryCertificate);

                        PostgreSQLDatabaseUtilities postgreSQLDatabaseUtilities = new PostgreSQLDatabaseUtilities();
                        postgreSQLDatabaseUtilities.CreateComponentDB(connStr, FENROBEXGlobalConfigurations.Instance.ServerVersion);
                        break;
                    case DataBaseType.SQLite:

                        // isInvestigationComponent affects only the SQLite connection settings
                        // chosen by BuildConnectionString.
                        connStr = BuildConnectionString(databaseName, dbDirectoryFolder, databaseType, userName, password, isInvestigationComponent, false, false, false);
                        SQLiteDatabaseUtilities sqliteDatabaseUtilities = new SQLiteDatabaseUtilities();
                        sqliteDatabaseUtilities.CreateComponentDB(connStr, null);

                        break;
                    default:
                        throw new NotSupportedException(); //make failed vComp without stopping the thread
                }
                return connStr;
            }
            catch
            {
                throw;
            }

        }


        #region Retrival/Disassembling methods


        /// <summary>
        /// Builds a connection string according to the type of database, creation and login parameters and encryption parameters. 
        /// </summary>
        /// <param name="databaseName"></param>
        /// <param name="dataSource"></param>
        /// <param name="databaseType"></param>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <param name="isInvestigationComponent"></param>
        /// <param name="isUseWindowsAuthentication"></param>
        /// <param name="isEncryptCommunication"></param>
        /// <param name="isTrustEveryCertificate"></param>
        /// <returns></returns>
        public static string BuildConnectionString(string databaseName, string dataSource, DataBaseType databaseType, string userName = null,
                                                    string password = null, bool isInvestigationComponent = false, bool isUseWindowsAuthentication = false, bool isEncryptCommunication = false, bool isTrustEveryCertificate = false)
        {
            string connStr = null;
            // Each engine's string is produced through that provider's builder, which quotes
            // values containing special characters. Unknown types throw NotSupportedException.
            switch (databaseType)
            {
                case DataBaseType.MSSQL:
                    // Case-sensitive substring replacement: 'localhost\SQLEXPRESS' becomes
                    // '(local)\SQLEXPRESS', while 'LOCALHOST' is left unchanged. A null dataSource
                    // throws NullReferenceException at this point.
                    if (dataSource.Contains(LOCALHOST))
                    {
                        dataSource = dataSource.Replace(LOCALHOST, "(local)");
                    }
                    SqlConnectionStringBuilder csb;
                    // SQL authentication carries the user, the password and a 60-second connect
                    // timeout. Windows authentication sets IntegratedSecurity and keeps the
                    // builder's default timeout. Encrypt and TrustServerCertificate are passed
                    // through in both cases.
                    if (!isUseWindowsAuthentication)
                    {
                        csb = new SqlConnectionStringBuilder()
                        {
                            DataSource = dataSource,
                            InitialCatalog = databaseName,
                            UserID = userName,
                            Password = password,
                            ConnectTimeout = 60,

                            Encrypt = isEncryptCommunication,
                            TrustServerCertificate = isTrustEveryCertificate
                        };
                    }
                    else
                    {
                        csb = new SqlConnectionStringBuilder()
                        {
                            DataSource = dataSource,
                            InitialCatalog = databaseName,
                            IntegratedSecurity = true,

                            Encrypt = isEncryptCommunication,
                            TrustServerCertificate = isTrustEveryCertificate
                        };

                    }
                    connStr = csb.ToString();
                    break;
                case DataBaseType.PostgreSQL:
                    // SslMode becomes Require only when encryption is requested; the encrypted
                    // builders below use it.
                    SslMode sslModeType = SslMode.Disable;
                    if (isEncryptCommunication)
                    {
                        sslModeType = SslMode.Require;
                    }
                    NpgsqlConnectionStringBuilder pgsb;
                    // Four combinations. The unencrypted ones set neither SslMode nor
                    // TrustServerCertificate. The user/password variants add a 40-second timeout,
                    // while the integrated ones keep the default. Pooling is turned off in all
                    // four.
                    if (!isEncryptCommunication)
                    {
                        if (!isUseWindowsAuthentication)
                        {
                            pgsb = new NpgsqlConnectionStringBuilder()
                            {
                                Host = dataSource,
                                Database = databaseName,
                                Username = userName,
                                Password = password,

                                Pooling = false,//Default is true!!!, 
                                Timeout = 40
                            };
                        }
                        else
                        {
                            pgsb = new NpgsqlConnectionStringBuilder()
                            {
                                Host = dataSource,
                                Database = databaseName,
                                // Npgsql 6+ has no IntegratedSecurity: with no password it authenticates with GSS/SSPI itself.

                                Pooling = false //Default is true!!!, 
                            };
                        }
                    }
                    else
                    {
                        if (!isUseWindowsAuthentication)
                        {
                            pgsb = new NpgsqlConnectionStringBuilder()
                            {
                                Host = dataSource,
                                Database = databaseName,
                                Username = userName,
                                Password = password,

                                Pooling = false, //Default is true!!!, 
                                Timeout = 40,

                                SslMode = sslModeType,
                                TrustServerCertificate = isTrustEveryCertificate
                            };
                        }
                        else
                        {
                            pgsb = new NpgsqlConnectionStringBuilder()
                            {
                                Host = dataSource,
                                Database = databaseName,
                                // Npgsql 6+ has no IntegratedSecurity: with no password it authenticates with GSS/SSPI itself.

                                Pooling = false, //Default is true!!!, 

                                SslMode = sslModeType,
                                TrustServerCertificate = isTrustEveryCertificate
                            };
                        }
                    }
                    connStr = pgsb.ToString();
                    break;
                case DataBaseType.SQLite:
                    SQLiteConnectionStringBuilder ssb = null;
                    // Both SQLite variants use WAL journaling, pooling, a 10-second busy timeout
                    // and the file <dataSource>/<databaseName>.sqlite. Investigation components
                    // turn synchronous writes off; the others use Normal synchronisation and
                    // Serializable isolation.
                    if (isInvestigationComponent)
                    {
                        ssb = new SQLiteConnectionStringBuilder()
                        {
                            DataSource = System.IO.Path.Combine(dataSource, databaseName + ".sqlite"),
                            Version = 3,
                            DefaultTimeout = 10000, //10sec

                            Pooling = true,
                            JournalMode = SQLiteJournalModeEnum.Wal,
                            SyncMode = SynchronizationModes.Off
                        };
                    }
                    else
                    {
                        ssb = new SQLiteConnectionStringBuilder()
                        {
                            DataSource = System.IO.Path.Combine(dataSource, databaseName + ".sqlite"),
                            Version = 3,
                            DefaultTimeout = 10000, //10sec

                            Pooling = true,
                            DefaultIsolationLevel = System.Data.IsolationLevel.Serializable,

                            JournalMode = SQLiteJournalModeEnum.Wal,
                            SyncMode = SynchronizationModes.Normal
                        };
                    }
                    connStr = ssb.ToString();


                    break;
                default:
                    throw new NotSupportedException(); //make failed vComp without stopping the thread
            }
            return connStr;
        }

        public static void DisassembleConnectionString(DataBaseType databaseType, string connectionString, out string databaseName, out string dataSource, out string userName, out string password)
        {
            // User and password default to empty strings so that the SQLite branch, which has
            // neither, still assigns every out parameter.
            userName = string.Empty;
            password = string.Empty;
            switch (databaseType)
            {
                case DataBaseType.MSSQL:
                    SqlConnectionStringBuilder sqlcsb = new SqlConnectionStringBuilder(connectionString);
                    dataSource = sqlcsb.DataSource;
                    databaseName = sqlcsb.InitialCatalog;
                    userName = sqlcsb.UserID;
                    password = sqlcsb.Password;
                    break;
                case DataBaseType.PostgreSQL:
                    NpgsqlConnectionStringBuilder npgsqlcsb = new NpgsqlConnectionStringBuilder(connectionString);
                    dataSource = npgsqlcsb.Host;
                    databaseName = npgsqlcsb.Database;
                    userName = npgsqlcsb.Username;
                    password = npgsqlcsb.Password;
                    break;
                case DataBaseType.SQLite:
                    SQLiteConnectionStringBuilder sqlitecsb = new SQLiteConnectionStringBuilder(connectionString);
                    dataSource = sqlitecsb.DataSource;
                    // For SQLite, dataSource comes back as the full file path rather than the
                    // folder passed to BuildConnectionString. The name is the file name without
                    // its extension, so '.../DB/Pump1.sqlite' gives 'Pump1'.
                    databaseName = System.IO.Path.GetFileNameWithoutExtension(dataSource);
                    break;
                default:
                    throw new NotSupportedException(); //make failed vComp without stopping the thread
            }
        }
        #endregion

        /// <summary>
        /// The Server Root DB
        /// </summary>
        public string ServerBaseDirectory
        {
            get
            {
                // Recomputed from the global base directory on every read, so a change there is
                // picked up without restarting.
                return Path.Combine(FENROBEXGlobalConfigurations.Instance.BaseAppDataDirectory, SERVERS_FOLDER);
            }
        }

        /// <summary>
        /// The Components Root DB
        /// </summary>
        public string ComponentsBaseDirectory
        {
            get
            {
                // Also recomputed on every read. GetComponentInfo uses it to locate SQLite
                // component files.
                return Path.Combine(FENROBEXGlobalConfigurations.Instance.BaseAppDataDirectory, COMPONENTS_FOLDER);
            }
        }

        /// <summary>
        /// Enumerate all database instances where message server is running.
        /// </summary>
        /// <returns></returns>
        public ConfigurationParameterAndValue GetAvailableDBServices(DataBaseType dbType)
        {

            // SQL Server is answered by scanning local services and the network. SQLite and
            // unknown types log a warning and return null.
            switch (dbType)
            {
                case DataBaseType.MSSQL:
                    return ScanForAllMSSQLServices();
                case DataBaseType.PostgreSQL:
                    return ScanForAllMSSQLServices();
                case DataBaseType.SQLite://Not Expected
                default:
                    WriteMessageLog("Operation : GetAvailableDBServices-> failed to get services", EventLogEntryType.Warning);
                    break;
            }

            return null;

        }

        private ConfigurationParameterAndValue ScanForAllMSSQLServices()
        {
                // Entries are collected until a failure occurs. The catch only logs, so callers
                // get whatever was found, which may be an empty list.
                List<string> services = new List<string>();
                FENROBEXValue<ListValuesContainer<string>> cpvDS;
                try
                {
                    ServiceController[] serviceList = ServiceController.GetServices();
                    foreach (ServiceController srvCtrl in serviceList)
                    {
                        // Only services whose names start with MSSQL are considered. Of those,
                        // only the default engine and MSSQL$ named instances produce an entry, so
                        // MSSQL$SQLEXPRESS gives localhost\SQLEXPRESS.
                        if (srvCtrl.ServiceName.StartsWith("MSSQL"))
                        {
                            string prefix = String.Empty;
                            if (srvCtrl.ServiceName == SQL_DEFAULT_ENGINE)
                            {
                                prefix = LOCALHOST;
                            }
                            else if (srvCtrl.ServiceName.StartsWith(SQL_PREFIX))
                            {
                                // Position of the first '$'; everything after it is taken as the
                                // instance name.
                                int index = srvCtrl.ServiceName.IndexOf('$');
                                string instanceName = srvCtrl.ServiceName.Substring(index + 1);
                                prefix = LOCALHOST + "\\" + instanceName;
                            }

                            if (!string.IsNullOrEmpty(prefix))
                            {
                                services.Add(prefix);
                            }
                        }
                    }

                    //Try to see if we can obtain information about SQL servers via the SQL assemblies.
                    foreach (DataRow row in SmoApplication.EnumAvailableSqlServers(false).Rows)
                    {
                        // Each SMO row gives its Server value, with '\Instance' appended when the
                        // Instance column is non-empty. Passing false asks SMO for all servers
                        // visible on the network, not only local ones.
                        string server = row["Server"].ToString();
                        if (row["Instance"] != null && row["Instance"].ToString().Length > 0)
                            server = server + "\\" + row["Instance"].ToString();

                        services.Add(server);
                    }
                }
                catch (Exception ex)
                {
                    WriteMessageLog(ex.Message, EventLogEntryType.Error);
                }

                cpvDS = new FENROBEXValue<ListValuesContainer<string>>(new ListValuesContainer<string>(services), FENROBEXType.VSTRING);

                // The list is wrapped as a string-list value under DatabaseInstanceName with a
                // null third argument, which is the shape GetAvailableDBServices returns to its
                // caller.
                return new ConfigurationParameterAndValue(StandardConfigurationEnum.DatabaseInstanceName, cpvDS, null);
        }
        #endregion
        #endregion
    }
}
