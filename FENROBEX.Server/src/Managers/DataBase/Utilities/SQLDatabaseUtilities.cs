/*
 * Creates, upgrades, probes and lists SQL Server databases for components and servers, and reads
 * their latest valid configuration values. Creation looks up the server's default data and log
 * folders and issues CREATE DATABASE through the master agent. It then runs the Common creation
 * scripts, plus the scripts for the requested type, in one transaction on a connection to the new
 * database, and drops the database if any of that fails. An upgrade runs its scripts in a single
 * transaction that is rolled back on error. Listing filters sys.databases by a name pattern, and
 * the info readers strip a fixed-length prefix from a database name to recover its Guid.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Text;

using FENROBEX.Data.Common;
using FENROBEX.Data.Component;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Exceptions;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.Managers.DataBase.Enums;

namespace FENROBEX.Server.Managers.DataBase.Utilities
{
    /// <summary>
    /// SQL Server implementation of DataBaseUtilities. Most work is done through DataAgent
    /// instances: a master agent for CREATE, DROP and ALTER DATABASE, and a per-database agent for
    /// scripts and queries.
    /// </summary>
    public class SQLDatabaseUtilities : DataBaseUtilities
    {
        #region Constants

        /// <summary>
        /// Together with the two constants below, used in CreateDB only when the connection string
        /// is empty, to build a connection to the local default instance.
        /// </summary>
        private const string DEFAULT_USERID = "sa";
        private const string DEFAULT_PASSWORD = "<DEFAULT_PASSWORD>";
        private const string DEFAULT_MACHINE = "(local)";
        /// <summary>
        /// Neither this ratio nor BYTES_IN_MB is read by any method in this class.
        /// </summary>
        private const double DISK_SIZE_BY_DB_RATIO = 2.5;
        /// <summary>
        /// 1024 * 1024 bytes.
        /// </summary>
        private const double BYTES_IN_MB = 1048576.0;
        /// <summary>
        /// CREATE DATABASE sizes are given without a unit, so these values mean megabytes. CreateDB
        /// uses the node sizes: a 100 MB data file and a 5 MB log file.
        /// </summary>
        public const int DEFAULT_NODE_DATA_FILE_SIZE_IN_MB = 100;
        public const int DEFAULT_NODE_LOG_FILE_SIZE_IN_MB = 5;
        public const int DEFAULT_SITE_DATA_FILE_SIZE_IN_MB = 10;
        public const int DEFAULT_SITE_LOG_FILE_SIZE_IN_MB = 3;
        /// <summary>
        /// FILEGROWTH is also written without a unit, so the log grows by 5 MB and the data file by
        /// 50 MB at a time.
        /// </summary>
        public const int DEFAULT_LOG_FILE_GROWTH = 5;
        public const int DEFAULT_DATA_FILE_GROWTH = 50;

        #endregion

        #region DataBaseUtilities Functions

        /// <summary>
        /// Both create overrides forward to CreateDB, which takes the script type that selects the
        /// extra scripts run after the Common ones.
        /// </summary>
        public override void CreateComponentDB(string ConnectionString, Version prmVersion)
        {
            CreateDB(DatabaseScriptType.Component, ConnectionString, prmVersion);
        }

        public override void CreateServerDB(string ConnectionString, Version prmVersion)
        {
            CreateDB(DatabaseScriptType.Server, ConnectionString, prmVersion);
        }

        /// <summary>
        /// Both upgrade overrides forward to UpgradeDB with the script type that matches the
        /// database kind.
        /// </summary>
        public override void UpgradeComponentDB(string ConnectionString, Version prmRequiredVersion)
        {
            UpgradeDB(DatabaseScriptType.Component, ConnectionString, prmRequiredVersion);
        }

        public override void UpgradeServerDB(string ConnectionString, Version prmRequiredVersion)
        {
            UpgradeDB(DatabaseScriptType.Server, ConnectionString, prmRequiredVersion);
        }

        #endregion

        #region Public functions

        /// <summary>
        /// Checks that the server will accept creating a database with the name in the connection
        /// string, by creating it and dropping it again immediately. If that name already exists,
        /// the CREATE fails and surfaces as an ErrorException.
        /// </summary>
        public void CreateDBForTest(string connectionString)
        {
            // Validations

            if (string.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentException("connection string can't be null");
            }

            //1.Get DatabaseName

            DataAgent dbDataAgent = new SqlDataAgent(connectionString);
            // The returned status is not used here. DatabaseName is read from the agent after this
            // call.
            DataAgent.DBStatus dbStatus = dbDataAgent.GetDatabaseStatus();
            string DatabaseName = dbDataAgent.DatabaseName;
            if (string.IsNullOrEmpty(DatabaseName))
            {
                throw new DatabaseNameNotSpecifiedException();
            }

            try
            {
                // CREATE and DROP are sent through the master agent, not through an agent bound to
                // the target database.
                using (DataAgent prmMasterDataAgent = ((SqlDataAgent)dbDataAgent).GetMasterDataAgent())
                {
                    CreateAndDropDatabase(prmMasterDataAgent, DatabaseName);
                }
            }
            catch (Exception e)
            {
                // Any failure, including the CREATE of an existing name, is rethrown as
                // DBValidationQueryFailed and keeps only the original message.
                throw new ErrorException(PQZStatus.DBValidationQueryFailed, e.Message);
            }
        }

        /// <summary>
        /// Returns every database name on the host that contains "Comp_". Query errors are wrapped
        /// as DBGetAllQueryFailed, and an empty list means none matched.
        /// </summary>
        public List<string> GetAllComponentsNamesInHost(string connectionString)
        {
            // Validations
            if (string.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentException("connection string can't be null");
            }

            List<string> dbList = null;

            try
            {
                dbList = GetAllComponentInHost(connectionString);
            }
            catch (Exception e)
            {
                throw new ErrorException(PQZStatus.DBGetAllQueryFailed, e.Message);
            }

            return dbList;
        }

        /// <summary>
        /// Same as GetAllComponentsNamesInHost, but matches names containing "Server_".
        /// </summary>
        public List<string> GetAllServersNamesInHost(string connectionString)
        {
            // Validations
            if (string.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentException("connection string can't be null");
            }

            List<string> dbList = null;

            try
            {
                dbList = GetAllServerInHost(connectionString);
            }
            catch (Exception e)
            {
                throw new ErrorException(PQZStatus.DBGetAllQueryFailed, e.Message);
            }

            return dbList;
        }

        /// <summary>
        /// Reads the newest valid value of each requested configuration parameter from
        /// Conf_Configurations in the database named compIDStr. It returns the component name, the
        /// version and a Guid taken from the database name. This mutates the caller's
        /// connectionStringBuilder by setting its InitialCatalog.
        /// </summary>
        public ComponentInfo GetComponentInfo(string compIDStr, SqlConnectionStringBuilder connectionStringBuilder, List<ConfigurationParameterBase> configPrmList)
        {
            // Drops the first five characters, e.g. the "Comp_" in "Comp_" followed by a GUID. The
            // remainder must be a valid Guid string, or the Guid constructor below throws
            // FormatException.
            string compIDStrTemp = compIDStr.Substring(5);
            
            StandardConfigurationEnum confKey;
            StringBuilder whereClause = new StringBuilder();

            foreach (ConfigurationParameterBase confParameter in configPrmList)
            {
                // Each parameter adds one "(ConfName = 'x' AND ConfType = 'y') OR " term. Both
                // values are escaped by QuoteLiteral before being placed inside the quotes.
                whereClause.Append("(ConfName = '" + QuoteLiteral(confParameter.ToString()) + "' AND ConfType = '" + QuoteLiteral(confParameter.ParameterType.ToString()) + "') OR ");
            }

            if (whereClause.Length != 0)
            {
                // Removes the trailing " OR " (4 characters) and wraps the whole list in
                // parentheses, because it is followed by "AND IsValid = 1" and AND binds tighter
                // than OR. With two parameters, "(A) OR (B) OR " becomes "((A) OR (B))".
                whereClause.Remove(whereClause.Length - 4, 4);
                whereClause.Insert(0, "(");
                whereClause.Append(")");
            }

            // The inner query finds, for each name and type, the latest TimeStamp among valid
            // rows. The join back on TimeStamp and ConfName fetches the value stored in that
            // latest row.
            SelectQuery selectQuery = new SelectQuery("SELECT C1.ConfName, ConfType, ConfValue FROM Conf_Configurations C1 INNER JOIN " +
                                                     "(SELECT ConfName, MAX(TimeStamp) AS MaxTimeStamp FROM Conf_Configurations WHERE " + whereClause + " AND IsValid = 1 GROUP BY ConfName, ConfType) C2 " +
                                                     "ON C1.TimeStamp = C2.MaxTimeStamp AND C1.ConfName = C2.ConfName " +
                                                     "WHERE IsValid = 1");

            Dictionary<StandardConfigurationEnum, string> confDic = new Dictionary<StandardConfigurationEnum, string>();

            connectionStringBuilder.InitialCatalog = compIDStr;

            using (SqlDataAgent dataAgent = new SqlDataAgent(connectionStringBuilder.ToString()))
            {
                dataAgent.OpenConnection();
                using (DbDataReader dbDataReader = dataAgent.ExecuteReader(selectQuery))
                {
                    while (dbDataReader.Read())
                    {
                        string confName = dbDataReader.GetString(0);
                        string confValue = dbDataReader.GetString(2);

                        // When a name does not parse, TryParse sets confKey to the enum's default
                        // value, and the row is stored under that key.
                        Enum.TryParse<StandardConfigurationEnum>(confName, out confKey);
                        // Dictionary.Add throws ArgumentException if two rows produce the same
                        // key.
                        confDic.Add(confKey, confValue);
                    }
                }
            }

            string componentName = null;
            string versionString = null;
            Version version = null;
            // Missing keys leave componentName or version null. When a version string is present,
            // it must parse as a Version or the constructor throws.
            confDic.TryGetValue(StandardConfigurationEnum.ComponentName, out componentName);
            confDic.TryGetValue(StandardConfigurationEnum.DatabaseVersion, out versionString);
            if (versionString != null)
            {
                version = new Version(versionString);
            }

            return new ComponentInfo(componentName, version, new Guid(compIDStrTemp));
        }

        /// <summary>
        /// Server counterpart of GetComponentInfo. It uses a seven-character prefix (e.g.
        /// "Server_") and reads the version from STD_SERVER_VERSION. It also sets InitialCatalog on
        /// the caller's builder.
        /// </summary>
        public ServerInfo GetServerInfo(string serverIDStr, SqlConnectionStringBuilder connectionStringBuilder, List<ConfigurationParameterBase> configPrmList)
        {
            string serverIDStrTemp = serverIDStr.Substring(7);
            
            StandardConfigurationEnum confKey;
            StringBuilder whereClause = new StringBuilder();

            foreach (ConfigurationParameterBase confParameter in configPrmList)
            {
                whereClause.Append("(ConfName = '" + QuoteLiteral(confParameter.ToString()) + "' AND ConfType = '" + QuoteLiteral(confParameter.ParameterType.ToString()) + "') OR ");
            }

            if (whereClause.Length != 0)
            {
                whereClause.Remove(whereClause.Length - 4, 4);
                whereClause.Insert(0, "(");
                whereClause.Append(")");
            }

            SelectQuery selectQuery = new SelectQuery("SELECT C1.ConfName, ConfType, ConfValue FROM Conf_Configurations C1 INNER JOIN " +
                                                     "(SELECT ConfName, MAX(TimeStamp) AS MaxTimeStamp FROM Conf_Configurations WHERE " + whereClause + " AND IsValid = 1 GROUP BY ConfName, ConfType) C2 " +
                                                     "ON C1.TimeStamp = C2.MaxTimeStamp AND C1.ConfName = C2.ConfName " +
                                                     "WHERE IsValid = 1");

            Dictionary<StandardConfigurationEnum, string> confDic = new Dictionary<StandardConfigurationEnum, string>();

            connectionStringBuilder.InitialCatalog = serverIDStr;

            using (SqlDataAgent dataAgent = new SqlDataAgent(connectionStringBuilder.ToString()))
            {
                dataAgent.OpenConnection();
                using (DbDataReader dbDataReader = dataAgent.ExecuteReader(selectQuery))
                {
                    while (dbDataReader.Read())
                    {
                        string confName = dbDataReader.GetString(0);
                        string confValue = dbDataReader.GetString(2);

                        Enum.TryParse<StandardConfigurationEnum>(confName, out confKey);
                        confDic.Add(confKey, confValue);
                    }
                }
            }

            string serverName = null;
            string versionString = null;
            Version version = null;
            // The server name is read from the ComponentName configuration entry, as in
            // GetComponentInfo.
            confDic.TryGetValue(StandardConfigurationEnum.ComponentName, out serverName);
            confDic.TryGetValue(StandardConfigurationEnum.STD_SERVER_VERSION, out versionString);
            if (versionString != null)
            {
                version = new Version(versionString);
            }

            return new ServerInfo(serverName, version, new Guid(serverIDStrTemp));
        }

        #endregion

        #region Private functions

        /// <summary>
        /// Builds a fresh database of the given type. If one is online under the same name it is
        /// dropped first. If one exists offline the method throws DatabaseExistsException, and
        /// connection or login problems throw DatabaseServerException. The version argument is not
        /// read here.
        /// </summary>
        private void CreateDB(DatabaseScriptType scriptDatabaseType, string connectionString, Version version)
        {
            // Validations
            if (string.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentException("connection string can't be null");
            }

            //1.Get DatabaseName
            DataAgent dbDataAgent = new SqlDataAgent(connectionString);
            DataAgent.DBStatus dbStatus = dbDataAgent.GetDatabaseStatus();

            // Statuses not listed here fall through with no action, and creation proceeds.
            switch (dbStatus)
            {
                case DataAgent.DBStatus.DatabaseOnline:

                    using (DataAgent prmMasterDataAgent = ((SqlDataAgent)dbDataAgent).GetMasterDataAgent())
                    {
                        // The online database is dropped so it can be recreated from scratch. Any
                        // data in it is lost.
                        DropDatabase(prmMasterDataAgent, dbDataAgent.DatabaseName);
                    }

                    break;

                case DataAgent.DBStatus.DatabaseOffline:
                    throw new DatabaseExistsException();

                case DataAgent.DBStatus.ServiceNotRunning:
                case DataAgent.DBStatus.ServiceNotAvailable:
                case DataAgent.DBStatus.BadConnectionString:
                case DataAgent.DBStatus.ErrorLoggingIn:
                    throw new DatabaseServerException(dbStatus);
            }

            string databaseName = dbDataAgent.DatabaseName;
            if (string.IsNullOrEmpty(databaseName))
            {
                throw new DatabaseNameNotSpecifiedException();
            }

            // A new master agent is obtained here because the one in the switch was disposed when
            // its using block ended.
            using (DataAgent prmMasterDataAgent = ((SqlDataAgent)dbDataAgent).GetMasterDataAgent())
            {
                string dataPath = null;
                string logPath = null;

                // Default folders may come back null. CreateDatabase then issues a plain CREATE
                // DATABASE without file specifications.
                GetDbDefaultDirectory(prmMasterDataAgent, out dataPath, out logPath);

                CreateDatabase(prmMasterDataAgent, databaseName, databaseName, dataPath, logPath, DEFAULT_NODE_DATA_FILE_SIZE_IN_MB, DEFAULT_NODE_LOG_FILE_SIZE_IN_MB, DEFAULT_DATA_FILE_GROWTH, DEFAULT_LOG_FILE_GROWTH);
                // From here on the database exists, so any failure below is caught by the outer
                // handler, which drops it again.
                try
                {
                    SqlConnectionStringBuilder connStrBuilder = null;
                    if (string.IsNullOrEmpty(connectionString) == true)
                    {
                        connStrBuilder = new SqlConnectionStringBuilder();
                        connStrBuilder.UserID = DEFAULT_USERID;
                        connStrBuilder.Password = DEFAULT_PASSWORD;
                        connStrBuilder.DataSource = DEFAULT_MACHINE;
                        connStrBuilder.InitialCatalog = databaseName;
                    }
                    else
                    {
                        connStrBuilder = new SqlConnectionStringBuilder(connectionString);
                    }
                    // Creation scripts run on a connection to the new database itself, inside one
                    // transaction.
                    using (DataAgent prmDataAgent = new SqlDataAgent(connStrBuilder.ToString()))
                    {
                        prmDataAgent.OpenConnection();
                        prmDataAgent.BeginTransaction();

                        try
                        {
                            // Common scripts always run first. The Component or Server scripts run
                            // after them, and any other script type gets only the Common set.
                            this.RunCreationScripts(prmDataAgent, DatabaseScriptType.Common, DataBaseType.SQLServer);

                            if (scriptDatabaseType == DatabaseScriptType.Component)
                            {
                                this.RunCreationScripts(prmDataAgent, DatabaseScriptType.Component, DataBaseType.SQLServer);
                            }
                            else if (scriptDatabaseType == DatabaseScriptType.Server)
                            {
                                this.RunCreationScripts(prmDataAgent, DatabaseScriptType.Server, DataBaseType.SQLServer);
                            }

                            prmDataAgent.CommitTransaction();
                        }
                        catch
                        {
                            // Rolls back the partially applied scripts before rethrowing, so the
                            // outer handler can drop the database.
                            prmDataAgent.RollbackTransaction();
                            throw;
                        }
                        finally
                        {
                            prmDataAgent.CloseConnection();
                        }
                    }
                }
                catch
                {
                    // The cleanup drop's own errors are swallowed so that the bare throw rethrows
                    // the original script failure.
                    try
                    {
                        DropDatabase(prmMasterDataAgent, databaseName);
                    }
                    catch { }
                    throw;
                }
            }

            // Reached only on success. On the exception paths this agent is not disposed here.
            dbDataAgent.Dispose();
        }

        /// <summary>
        /// Applies the upgrade scripts for the given type up to prmRequiredVersion, all within one
        /// transaction. Any exception rolls everything back and is rethrown unchanged.
        /// </summary>
        private void UpgradeDB(DatabaseScriptType scriptDatabaseType, string connectionString, Version prmRequiredVersion)
        {
            // Validations
            if (string.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentException("connection string can't be null");
            }

            using (DataAgent prmDataAgent = new SqlDataAgent(connectionString))
            {
                try
                {
                    prmDataAgent.OpenConnection();
                    prmDataAgent.BeginTransaction();

                    this.UpgradeDBScript(prmDataAgent, scriptDatabaseType, DataBaseType.SQLServer, prmRequiredVersion);

                    prmDataAgent.CommitTransaction();
                }
                catch (Exception)
                {
                    prmDataAgent.RollbackTransaction();
                    throw;
                }

            }
        }

        /// <summary>
        /// Returns the database_size reported in the first result set of sp_spaceused, converted to
        /// MB by ReturnDataSizeInMB. It returns 0 when there is no row or the value is empty.
        /// </summary>
        private static double GetDatabaseSpace(DataAgent DataAgent)
        {
            ScriptQuery query = new ScriptQuery("EXEC sp_spaceused");
            double DBSize = 0;

            using (DbDataReader dataReader = DataAgent.ExecuteReader(query))
            {
                if (dataReader.Read())
                {
                    string strDatabaseSize = DataAgent.GetDataReaderValue<string>(dataReader, "database_size");
                    if (!string.IsNullOrEmpty(strDatabaseSize))
                    {
                        DBSize = DataAgent.ReturnDataSizeInMB(strDatabaseSize);
                    }
                }
            }

            return DBSize;
        }

        /// <summary>
        /// Sums the space used by the first two rows of sysfiles, read in order as the data file
        /// and then the log file. fileproperty SpaceUsed counts 8 KB pages, so dividing by 128
        /// gives MB: 2560 pages become 20.00 MB.
        /// </summary>
        private static double EstimateDBBackupFileSize(DataAgent DataAgent)
        {
            double dataFileSizeInMB = double.NaN;
            double logFileSizeInMB = double.NaN;

            StringBuilder builder = new StringBuilder();
            builder.Append("SELECT CONVERT(decimal(12,2),ROUND(fileproperty(a.name,'SpaceUsed')/128.000,2)) as [SPACEUSEDINMB] ");
            builder.Append("FROM dbo.sysfiles a");

            ScriptQuery query = new ScriptQuery(builder.ToString());

            using (DbDataReader dataReader = DataAgent.ExecuteReader(query))
            {
                if (dataReader.Read())
                {
                    dataFileSizeInMB = DataAgent.GetDataReaderValue<double>(dataReader, 0);
                }
                if (dataReader.Read())
                {
                    logFileSizeInMB = DataAgent.GetDataReaderValue<double>(dataReader, 0);
                }
            }

            // If either row is missing, its value stays NaN and the sum is NaN.
            return (dataFileSizeInMB + logFileSizeInMB);
        }

        /// <summary>
        /// Learns the server's default folders by creating a throwaway database with a random name,
        /// then reading the paths of its primary data file (groupid 1) and its log file (groupid 0)
        /// from its sysfiles. Failures are rethrown as DBValidationQueryFailed. The connection is
        /// always closed.
        /// </summary>
        private static void GetDatabaseDefaultDirectory(DataAgent prmMasterDataAgent, out string prmDataFolder, out string prmLogFolder)
        {
            prmDataFolder = null;
            prmLogFolder = null;

            prmMasterDataAgent.OpenConnection();

            try
            {
                ScriptQuery query = null;
                // "PQSTMP_" followed by a GUID with the hyphens removed and lower-cased, i.e. 32
                // hex digits, so the name needs no quoting.
                string tempDatabaseName = "PQSTMP_" + Guid.NewGuid().ToString().Replace("-", "").ToLower(CultureInfo.InvariantCulture);

                // Create an auxiliary database and get the directories

                prmMasterDataAgent.ExecuteNonQueryWithoutTransaction(new ScriptQuery("CREATE DATABASE " + tempDatabaseName));

                StringBuilder dirquery = new StringBuilder();
                dirquery.Append("declare @datadir nvarchar(max);");
                dirquery.Append("select top 1 @datadir = filename from " + tempDatabaseName + "..sysfiles where groupid = 1;");

                dirquery.Append("declare @logdir nvarchar(max);");
                dirquery.Append("select top 1 @logdir = filename from " + tempDatabaseName + "..sysfiles where groupid = 0;");
                dirquery.Append("select @datadir as datadir, @logdir as logdir;");

                query = new ScriptQuery(dirquery.ToString());

                using (DbDataReader dataReader = prmMasterDataAgent.ExecuteReader(query))
                {
                    if (dataReader.Read())
                    {
                        prmDataFolder = dataReader.GetString(0);
                        // Keeps only the folder part of each full file path.
                        prmDataFolder = Path.GetDirectoryName(prmDataFolder);
                        prmLogFolder = dataReader.GetString(1);
                        prmLogFolder = Path.GetDirectoryName(prmLogFolder);
                    }
                    else
                    {
                        prmDataFolder = null;
                        prmLogFolder = null;
                    }
                }

                // The temporary database is dropped only on success. If an earlier step throws, it
                // is left in place.
                DropDatabase(prmMasterDataAgent, tempDatabaseName);
            }
            catch (Exception ex)
            {
                prmDataFolder = null;
                prmLogFolder = null;
                throw new ErrorException(PQZStatus.DBValidationQueryFailed, ex.Message);
            }
            finally
            {
                prmMasterDataAgent.CloseConnection();
            }

        }
        
        /// <summary>
        /// Reads InstanceDefaultDataPath and InstanceDefaultLogPath from SERVERPROPERTY. Any error,
        /// including a NULL property that makes GetString throw, leaves both outputs null instead
        /// of throwing.
        /// </summary>
        private static void GetDbDefaultDirectory(DataAgent prmMasterDataAgent, out string prmDataFolder, out string prmLogFolder)
        {
            prmDataFolder = null;
            prmLogFolder = null;

            prmMasterDataAgent.OpenConnection();

            try
            {
                ScriptQuery query = null;

                StringBuilder dirquery = new StringBuilder();
                dirquery.Append("SELECT SERVERPROPERTY('InstanceDefaultDataPath') AS InstanceDefaultDataPath, SERVERPROPERTY('InstanceDefaultLogPath') AS InstanceDefaultLogPath;");

                query = new ScriptQuery(dirquery.ToString());

                using (DbDataReader dataReader = prmMasterDataAgent.ExecuteReader(query))
                {
                    if (dataReader.Read())
                    {
                        prmDataFolder = dataReader.GetString(0);
                        // The property value normally ends with a backslash, so GetDirectoryName
                        // trims it: "C:\SQL\DATA\" becomes "C:\SQL\DATA". CreateDatabase later
                        // appends "\" and the file name.
                        prmDataFolder = Path.GetDirectoryName(prmDataFolder);
                        prmLogFolder = dataReader.GetString(1);
                        prmLogFolder = Path.GetDirectoryName(prmLogFolder);
                    }
                    else
                    {
                        prmDataFolder = null;
                        prmLogFolder = null;
                    }
                }
            }
            catch (Exception)
            {
                prmDataFolder = null;
                prmLogFolder = null;
            }
            finally
            {
                prmMasterDataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// Both statements go to the server as one batch. If the CREATE fails, the exception
        /// propagates to CreateDBForTest.
        /// </summary>
        private static void CreateAndDropDatabase(DataAgent prmMasterDataAgent, string prmDatabaseName)
        {
            ScriptQuery query = new ScriptQuery(
                                                "CREATE DATABASE " + QuoteIdentifier(prmDatabaseName) + ";" +
                                                " DROP DATABASE " + QuoteIdentifier(prmDatabaseName)
                                            );

            prmMasterDataAgent.ExecuteNonQueryWithoutTransaction(query);
        }

        private static List<string> GetAllComponentInHost(string connectionString)
        {
            List<string> dbList = new List<string>();

            using (DataAgent prmDataAgent = new SqlDataAgent(connectionString))
            {

                prmDataAgent.OpenConnection();
                // The brackets make the underscore literal, because "_" alone is a
                // single-character wildcard in LIKE. So "XComp_1" matches but "Compa" does not.
                SelectQuery query = new SelectQuery("SELECT name FROM sys.databases WHERE NAME LIKE '%Comp[_]%'");

                using (DbDataReader dataReader = prmDataAgent.ExecuteReader(query))
                {
                    while (dataReader.Read())
                    {
                        string dbName = dataReader.GetString(0);
                        dbList.Add(dbName);
                    }
                }
            }

            return dbList;
        }

        private static List<string> GetAllServerInHost(string connectionString)
        {
            List<string> dbList = new List<string>();

            using (DataAgent prmDataAgent = new SqlDataAgent(connectionString))
            {
                prmDataAgent.OpenConnection();
                // Same pattern rule as GetAllComponentInHost, matching "Server_" literally.
                SelectQuery query = new SelectQuery("SELECT name FROM sys.databases WHERE NAME LIKE '%Server[_]%'");

                using (DbDataReader dataReader = prmDataAgent.ExecuteReader(query))
                {
                    while (dataReader.Read())
                    {
                        string dbName = dataReader.GetString(0);
                        dbList.Add(dbName);
                    }
                }
            }

            return dbList;
        }

        /// <summary>
        /// With a data directory, creates the database with explicit data and log files sized and
        /// grown in MB and a fixed collation. Otherwise it issues a bare CREATE DATABASE and uses
        /// the server defaults. Tuning steps after creation are best effort.
        /// </summary>
        private static void CreateDatabase(
                                            DataAgent prmMasterDataAgent,
                                            string prmDatabaseName,
                                            string prmDatabaseFileName,
                                            string prmDataDirectory,
                                            string prmLogDirectory,
                                            int prmInitialDataFileSize,
                                            int prmInitialLogFileSize,
                                            int prmDataFileGrowth,
                                            int prmLogFileGrowth
                                        )
        {
            StringBuilder query = new StringBuilder();

            if (!string.IsNullOrEmpty(prmDataDirectory))
            {
                query.Append("CREATE DATABASE " + QuoteIdentifier(prmDatabaseName));
                query.Append(" ON ");
                query.Append(" ( NAME = '" + QuoteLiteral(prmDatabaseFileName) + "',");
                // The file paths are built as directory + "\" + file name + ".mdf" or ".ldf". For
                // example, "C:\SQL\DATA" and "Node1" give "C:\SQL\DATA\Node1.mdf".
                query.Append("   FILENAME = '" + QuoteLiteral(prmDataDirectory) + "\\" + QuoteLiteral(prmDatabaseFileName) + ".mdf',");
                query.Append("   SIZE = " + prmInitialDataFileSize.ToString() + " ,");
                query.Append("   MAXSIZE=UNLIMITED, ");
                query.Append("   FILEGROWTH=" + prmDataFileGrowth.ToString() + ")");
                query.Append(" LOG ON");
                query.Append(" ( NAME = '" + QuoteLiteral(prmDatabaseFileName) + "_log',");
                query.Append("   FILENAME = '" + QuoteLiteral(prmLogDirectory) + "\\" + QuoteLiteral(prmDatabaseFileName) + ".ldf',");
                query.Append("   SIZE=" + prmInitialLogFileSize.ToString() + ",");
                query.Append("   MAXSIZE=UNLIMITED,");
                query.Append("   FILEGROWTH=" + prmLogFileGrowth.ToString() + ")");
                query.Append(" COLLATE Latin1_General_CI_AS");
            }
            else
            {
                // Fallback when no default folder is known: no file sizes, growth or collation are
                // set.
                query.Append("CREATE DATABASE " + QuoteIdentifier(prmDatabaseName) + ";");
            }

            ScriptQuery createCmd = new ScriptQuery(query.ToString());

            // A failure creating the database propagates to the caller. Only the ALTER statements
            // below are guarded.
            prmMasterDataAgent.ExecuteNonQueryWithoutTransaction(createCmd);

            try
            {

                query = new StringBuilder();
                // Asynchronous statistics updates are turned on for every database created here.
                query.Append("ALTER DATABASE " + QuoteIdentifier(prmDatabaseName) + " SET AUTO_UPDATE_STATISTICS_ASYNC ON");

                createCmd = new ScriptQuery(query.ToString());
                prmMasterDataAgent.ExecuteNonQueryWithoutTransaction(createCmd);

                if (!string.IsNullOrEmpty(prmDataDirectory))
                {
                    // Applies only on the explicit-file path. Either branch sets the SIMPLE
                    // recovery model.
                    var ver = prmMasterDataAgent.GetDataProviderVersion();
                    if (ver == DataAgent.DatabaseProviderVersion.DefaultWork || (ver >= DataAgent.DatabaseProviderVersion.SQLServer16))
                    {
                        IWriteQuery modeCmd = null;
                        modeCmd = new ScriptQuery("ALTER DATABASE " + QuoteIdentifier(prmDatabaseName) + " SET RECOVERY SIMPLE");      

                        prmMasterDataAgent.ExecuteNonQueryWithoutTransaction(modeCmd);
                    }
                    else
                    {
                        IWriteQuery modeCmd = null;
                        modeCmd = new ScriptQuery("ALTER DATABASE " + QuoteIdentifier(prmDatabaseName) + " SET RECOVERY SIMPLE");

                        prmMasterDataAgent.ExecuteNonQueryWithoutTransaction(modeCmd);
                    }
                }
            }
            catch (Exception)
            {
                //If there is an error, just continue
            }
        }

        /// <summary>
        /// SINGLE_USER WITH ROLLBACK IMMEDIATE disconnects other sessions and rolls back their
        /// work, so the DROP in the same batch is not blocked by open connections.
        /// </summary>
        private static void DropDatabase(DataAgent prmMasterDataAgent, string prmDatabaseName)
        {
            StringBuilder query = new StringBuilder();
            query.Append("ALTER DATABASE " + QuoteIdentifier(prmDatabaseName) + " SET SINGLE_USER WITH ROLLBACK IMMEDIATE;");
            query.Append("DROP DATABASE " + QuoteIdentifier(prmDatabaseName));

            ScriptQuery createCmd = new ScriptQuery(query.ToString());

            prmMasterDataAgent.ExecuteNonQueryWithoutTransaction(createCmd);
        }

        /// <summary>
        /// Isolates the database, renames it with sp_renamedb, then reopens it to all users under
        /// the new name. The names go to sp_renamedb as parameters, but are bracket-quoted for the
        /// ALTER statements.
        /// </summary>
        private static void RenameDatabase(DataAgent prmMasterDataAgent, string prmOldDatabaseName, string prmNewDatabaseName)
        {
            StringBuilder query = new StringBuilder();
            query.Append("ALTER DATABASE " + QuoteIdentifier(prmOldDatabaseName) + " SET SINGLE_USER WITH ROLLBACK IMMEDIATE;");
            query.Append("EXEC sp_renamedb @OldDatabaseName, @NewDatabaseName;");
            query.Append("ALTER DATABASE " + QuoteIdentifier(prmNewDatabaseName) + " SET MULTI_USER");

            ScriptQuery renameDBQuery = new ScriptQuery(query.ToString());
            renameDBQuery.AddParameter("OldDatabaseName", prmOldDatabaseName);
            renameDBQuery.AddParameter("NewDatabaseName", prmNewDatabaseName);

            prmMasterDataAgent.ExecuteNonQueryWithoutTransaction(renameDBQuery);
        }

        /// <summary>
        /// Renames the logical files of a database to match a new name while it is in single-user
        /// mode. The database stays in single-user mode afterwards. This runs through
        /// ExecuteNonQuery, unlike the create and drop helpers.
        /// </summary>
        private static void RenameDBLogicalNames(DataAgent prmMasterDataAgent, string prmOldDatabaseName, string prmNewDatabaseName)
        {
            StringBuilder query = new StringBuilder();
            query.Append("ALTER DATABASE " + QuoteIdentifier(prmOldDatabaseName) + " SET SINGLE_USER WITH ROLLBACK IMMEDIATE; ");
            query.Append("ALTER DATABASE " + QuoteIdentifier(prmOldDatabaseName) + " MODIFY FILE (NAME = N'" + QuoteLiteral(prmOldDatabaseName) + "', NEWNAME=N'" + QuoteLiteral(prmNewDatabaseName) + "') ");
            query.Append("ALTER DATABASE " + QuoteIdentifier(prmOldDatabaseName) + " MODIFY FILE (NAME = N'" + QuoteLiteral(prmOldDatabaseName) + "_1', NEWNAME=N'" + QuoteLiteral(prmNewDatabaseName) + "_l1')");

            ScriptQuery renameLogicalNamesCmd = new ScriptQuery(query.ToString());

            prmMasterDataAgent.ExecuteNonQuery(renameLogicalNamesCmd);
        }

        /// <summary>
        /// Like DropDatabase's first step, this forces out other sessions immediately and rolls
        /// back their open transactions.
        /// </summary>
        private static void SetDatabaseSingleUser(DataAgent prmMasterDataAgent, string prmDatabaseName)
        {
            StringBuilder query = new StringBuilder();
            query.Append("ALTER DATABASE " + QuoteIdentifier(prmDatabaseName) + " SET SINGLE_USER WITH ROLLBACK IMMEDIATE");

            ScriptQuery singleUserCmd = new ScriptQuery(query.ToString());

            prmMasterDataAgent.ExecuteNonQuery(singleUserCmd);
        }

        /// <summary>
        /// Reverses SetDatabaseSingleUser, allowing normal connections again.
        /// </summary>
        private static void SetDatabaseMultiUser(DataAgent prmMasterDataAgent, string prmDatabaseName)
        {
            StringBuilder query = new StringBuilder();
            query.Append("ALTER DATABASE " + QuoteIdentifier(prmDatabaseName) + " SET MULTI_USER");

            ScriptQuery multiUserCmd = new ScriptQuery(query.ToString());

            prmMasterDataAgent.ExecuteNonQuery(multiUserCmd);
        }

        /// <summary>
        /// Produces a bracketed SQL Server identifier by doubling any closing bracket: "a]b"
        /// becomes "[a]]b]". Null becomes "[]".
        /// </summary>
        private static string QuoteIdentifier(string prmName)
        {
            return "[" + (prmName ?? string.Empty).Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Escapes a value for use inside a single-quoted SQL literal by doubling the quotes, e.g.
        /// "O'Neil" becomes "O''Neil". The caller supplies the surrounding quotes, and null becomes
        /// an empty string.
        /// </summary>
        private static string QuoteLiteral(string prmValue)
        {
            return (prmValue ?? string.Empty).Replace("'", "''");
        }

        #endregion

        #region Exceptions

        /// <summary>
        /// Thrown when the connection string yields no database name, by CreateDB and
        /// CreateDBForTest.
        /// </summary>
        public class DatabaseNameNotSpecifiedException : Exception
        {
            public DatabaseNameNotSpecifiedException() { }
        }
        public class CouldNotRetriveDatabaseDefaultDirectoryException : Exception
        {
            public CouldNotRetriveDatabaseDefaultDirectoryException() { }
        }
        /// <summary>
        /// Thrown by CreateDB when a database with the target name exists but is offline.
        /// </summary>
        public class DatabaseExistsException : Exception
        {
            public DatabaseExistsException() { }
        }
        public class DatabaseInsertException : Exception
        {
            public DatabaseInsertException() { }
        }
        /// <summary>
        /// Thrown by CreateDB for the service, connection string and login statuses. The failing
        /// status is kept in Status so callers can tell the cases apart.
        /// </summary>
        public class DatabaseServerException : Exception
        {
            public DataAgent.DBStatus Status;
            public DatabaseServerException(DataAgent.DBStatus prmStatus)
            {
                this.Status = prmStatus;
            }
        }

        #endregion
    }
}
