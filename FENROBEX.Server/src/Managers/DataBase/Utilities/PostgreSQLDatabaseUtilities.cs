using System;
using System.Collections.Generic;
using System.Data.Common;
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

using Npgsql;

namespace FENROBEX.Server.Managers.DataBase.Utilities
{
    /// <summary>
    /// Provides tools for working with PostgreSQL server.
    /// Errors are reported by exceptions, each exception contains a status member describing
    /// the error.
    /// </summary>
    public class PostgreSQLDatabaseUtilities : DataBaseUtilities
    {
        #region Constants

        /// <summary>
        /// Default database user name.
        /// </summary>
        private const string DEFAULT_USERID = "sa";

        /// <summary>
        /// Default database password.
        /// </summary>
        private const string DEFAULT_PASSWORD = "<default-password>";

        /// <summary>
        /// Default database machine name.
        /// </summary>
        private const string DEFAULT_MACHINE = @"(local)";

        /// <summary>
        /// Tries to keep the ratio between database size and 
        /// disk size with at least this ratio.
        /// </summary>
        private const double DISK_SIZE_BY_DB_RATIO = 2.5;

        /// <summary>
        /// 1024 * 1024 bytes.
        /// </summary>
        private const double BYTES_IN_MB = 1048576.0;

        /// <summary>
        /// Data file size for node database
        /// </summary>
        public const int DEFAULT_NODE_DATA_FILE_SIZE_IN_MB = 100;

        /// <summary>
        /// Log file size for node database
        /// </summary>
        public const int DEFAULT_NODE_LOG_FILE_SIZE_IN_MB = 5;

        /// <summary>
        /// Data file size for site database (on monitoring PC)
        /// </summary>
        public const int DEFAULT_SITE_DATA_FILE_SIZE_IN_MB = 10;

        /// <summary>
        /// Log file size for site database (on monitoring PC)
        /// </summary>
        public const int DEFAULT_SITE_LOG_FILE_SIZE_IN_MB = 3;

        

        /// <summary>
        /// Default growth step for log files.
        /// </summary>
        public const int DEFAULT_LOG_FILE_GROWTH = 5;

        /// <summary>
        /// Default growth step for data files.
        /// </summary>
        public const int DEFAULT_DATA_FILE_GROWTH = 50;
        #endregion

        #region Exceptions

        /// <summary>
        /// Database name is not specified or is not a well formed string.
        /// </summary>
        public class DatabaseNameNotSpecifiedException : Exception
        {
        }

        /// <summary>
        /// Couldn't retrive default directory for database
        /// </summary>
        public class CouldNotRetriveDatabaseDefaultDirectoryException : Exception
        {
        }

        /// <summary>
        /// Database already exists on this server.
        /// </summary>
        public class DatabaseExistsException : Exception
        {
        }

        /// <summary>
        /// Couldn't insert data to database
        /// </summary>
        public class DatabaseInsertException : Exception 
        {
        }

        /// <summary>
        /// Service error connecting to server.
        /// </summary>
        public class DatabaseServerException : Exception
        {
            /// <summary>
            /// Database status that caused the failure, so callers can tell a stopped service from
            /// bad credentials or a bad connection string.
            /// </summary>
            public DataAgent.DBStatus Status;

            public DatabaseServerException(DataAgent.DBStatus prmStatus)
            {
                Status = prmStatus;
            }
        }

        #endregion


        #region Create database functions
        /// <summary>
        /// Creates an component database
        /// </summary>
        /// <param name="ConnectionString">Connection string</param>
        /// <param name="prmVersion">Component's database version</param>
        public override void CreateComponentDB(string ConnectionString, Version prmVersion)
        {
            CreateDB(DatabaseScriptType.Component, ConnectionString, prmVersion);
        }

        /// <summary>
        /// Creates an server database
        /// </summary>
        /// <param name="ConnectionString">Connection string</param>
        /// <param name="prmVersion">Server's database version</param>
        public override void CreateServerDB(string ConnectionString, Version prmVersion)
        {
            CreateDB(DatabaseScriptType.Server, ConnectionString, prmVersion);
        }

        

        /// <summary>
        /// Upgrade compenent database to a required version
        /// </summary>
        /// <param name="ConnectionString">Connection string</param>
        /// <param name="prmRequiredVersion">Required version</param>
        public override void UpgradeComponentDB(string ConnectionString, Version prmRequiredVersion)
        {
            UpgradeDB(DatabaseScriptType.Component, ConnectionString, prmRequiredVersion);
        }

        /// <summary>
        /// Upgrade server database to a required version
        /// </summary>
        /// <param name="ConnectionString">Connection string</param>
        /// <param name="prmRequiredVersion">Required version</param>
        public override void UpgradeServerDB(string ConnectionString, Version prmRequiredVersion)
        {
            UpgradeDB(DatabaseScriptType.Server, ConnectionString, prmRequiredVersion);
        }

        #endregion

        #region Utility functions
        /// <summary>
        /// Creates database for testing.
        /// </summary>
        public void CreateDBForTest(string connectionString)
        {
            // An empty string is rejected the same way as null.
            if (string.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentException("connection string can't be null");
            }
            DataAgent currentDataAgent = new PostgreSQLDataAgent(connectionString);
            string databaseName = currentDataAgent.DatabaseName;

            // The database name comes from the connection string; without it there is nothing to
            // create.
            if (string.IsNullOrEmpty(databaseName))
            {
                throw new DatabaseNameNotSpecifiedException();
            }

            try
            {
                // Database creation has to run from the server's master database, not from the
                // target database.
                using (DataAgent masterDataAgent = ((PostgreSQLDataAgent)currentDataAgent).GetMasterDataAgent())
                {
                    CreateAndDropDatabase(masterDataAgent, databaseName);
                }
            }
            catch (Exception ex)
            {
                // Every failure, including a name clash with an existing database, is reported as
                // a configuration failure that carries the original message.
                throw new ErrorException(PQZStatus.Failed_FENROBEX_DB_Config, ex.Message);
            }
        }

        /// <summary>
        /// Gets all Components Names of the given connection
        /// </summary>
        /// <param name="connectionString">String for connecting to a PostgreSQL server</param>
        /// <returns></returns>
        public List<string> GetAllComponentsNamesInHost(string connectionString)
        {
            if (string.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentException("connection string can't be null");
            }
            List<string> dComponentNames = null;
            try
            {
                dComponentNames = GetAllComponentInHost(connectionString);
            }
            catch (Exception ex)
            {
                // Any failure while listing is reported as a data failure that carries the
                // original message.
                throw new ErrorException(PQZStatus.Failed_FENROBEX_DB_Data, ex.Message);
            }

            return dComponentNames;
        }

        /// <summary>
        /// Gets all servers Names of the given connection
        /// </summary>
        /// <param name="connectionString">String for connecting to a PostgreSQL server</param>
        /// <returns></returns>
        public List<string> GetAllServersNamesInHost(string connectionString)
        {
            if (string.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentException("connection string can't be null");
            }
            List<string> dComponentNames = null;
            try
            {
                dComponentNames = GetAllServerInHost(connectionString);
            }
            catch (Exception ex)
            {
                throw new ErrorException(PQZStatus.Failed_FENROBEX_DB_Data, ex.Message);
            }

            return dComponentNames;
        }

        /// <summary>
        /// Gets the Component information from connection string
        /// </summary>
        /// <param name="compIDStr"> Component ID string in the format as: comp_{a valid guid}</param>
        /// <param name="connectionStringBuilder"> Connection string builder</param>
        /// <param name="configPrmList">The List containing all the parameters which are to be brought back as componented information </param>
        /// <returns></returns>
        public ComponentInfo GetComponentInfo(string compIDStr, NpgsqlConnectionStringBuilder connectionStringBuilder, List<ConfigurationParameterBase> configPrmList)
        {
            // extract GUID from the string
            string compGuidStr = compIDStr.Substring("comp_".Length);
            StandardConfigurationEnum parameterName;
            StringBuilder stringBuilder = new StringBuilder();

            // generate request filter
            foreach (ConfigurationParameterBase cParam in configPrmList)
            {
                // Single quotes in the name and type are doubled so that each value stays inside
                // its SQL string literal.
                stringBuilder.Append("(ConfName = '" + cParam.ToString().Replace("'", "''") + "' AND ConfType = '" + cParam.ParameterType.ToString().Replace("'", "''") + "') OR ");
            }
            if (stringBuilder.Length > 0)
            {
                // Drop the trailing " OR " (4 characters) left by the loop. For two parameters A
                // and B the result is "((ConfName = 'A' AND ConfType = 'x') OR (ConfName = 'B' AND
                // ConfType = 'y'))".
                stringBuilder.Remove(stringBuilder.Length - 4, 4);
                stringBuilder.Insert(0, "(");
                stringBuilder.Append(")");
            }

            // The inner query finds the newest valid TimeStamp for each requested name and type.
            // The join then keeps only the rows at that timestamp, so each parameter reports its
            // latest valid value.
            SelectQuery prmScriptQuery = new SelectQuery("SELECT C1.ConfName, ConfType, ConfValue FROM Conf_Configurations C1 INNER JOIN " +
                        "(SELECT ConfName, MAX(TimeStamp) AS MaxTimeStamp FROM Conf_Configurations WHERE " +
                                                            stringBuilder.ToString() + " AND IsValid = true GROUP BY ConfName, ConfType) " +
                                                            "C2 ON C1.TimeStamp = C2.MaxTimeStamp AND C1.ConfName = C2.ConfName WHERE IsValid = true");
            Dictionary<StandardConfigurationEnum, string> configurations = new Dictionary<StandardConfigurationEnum, string>();

            // change database name to the component database
            connectionStringBuilder.Database = compIDStr;
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(connectionStringBuilder.ToString()))
            {
                dataAgent.OpenConnection();
                using (DbDataReader reader = dataAgent.ExecuteReader(prmScriptQuery))
                {
                    while (reader.Read())
                    {
                        string parameterNameString = reader.GetString(0);
                        string parameterValueString = reader.GetString(2);
                        // When the name does not parse, the TryParse result is ignored and
                        // parameterName holds the enum's default value.
                        Enum.TryParse(parameterNameString, out parameterName);
                        // Dictionary.Add throws if two rows map to the same enum value, so this
                        // loop relies on at most one row per parameter.
                        configurations.Add(parameterName, parameterValueString);
                    }
                }
            }

            //Get the values from the dictionary
            string compName = null;
            string compVerString = null;

            Version compVersion = null;

            configurations.TryGetValue(StandardConfigurationEnum.ComponentName, out compName);
            configurations.TryGetValue(StandardConfigurationEnum.STD_DB_VERSION, out compVerString);

            if (compVerString != null)
            {
                compVersion = new Version(compVerString);
            }

            // The text after the "comp_" prefix must be a valid Guid, or this constructor throws.
            // Example: "comp_0f8fad5b-d9cb-469f-a165-70867728950e".
            return new ComponentInfo(compName, compVersion, new Guid(compGuidStr));
        }

        /// <summary>
        /// Gets the Server information from connection string
        /// </summary>
        /// <param name="serverIDStr"> Server ID string in the format as: server_{a valid guid}</param>
        /// <param name="connectionStringBuilder"> Connection string builder</param>
        /// <param name="configPrmList">The List containing all the parameters which are to be brought back as componented information </param>
        /// <returns></returns>
        public ServerInfo GetServerInfo(string serverIDStr, NpgsqlConnectionStringBuilder connectionStringBuilder, List<ConfigurationParameterBase> configPrmList)
        {
            // extract GUID from the string
            string compGuidStr = serverIDStr.Substring("server_".Length);
            StandardConfigurationEnum parameterName;
            StringBuilder stringBuilder = new StringBuilder();

            // generate request filter
            foreach (ConfigurationParameterBase cParam in configPrmList)
            {
                stringBuilder.Append("(ConfName = '" + cParam.ToString().Replace("'", "''") + "' AND ConfType = '" + cParam.ParameterType.ToString().Replace("'", "''") + "') OR ");
            }
            if (stringBuilder.Length > 0)
            {
                stringBuilder.Remove(stringBuilder.Length - 4, 4);
                stringBuilder.Insert(0, "(");
                stringBuilder.Append(")");
            }

            SelectQuery prmScriptQuery = new SelectQuery("SELECT C1.ConfName, ConfType, ConfValue FROM Conf_Configurations C1 INNER JOIN " +
                        "(SELECT ConfName, MAX(TimeStamp) AS MaxTimeStamp FROM Conf_Configurations WHERE " +
                                                            stringBuilder.ToString() + " AND IsValid = true GROUP BY ConfName, ConfType) " +
                                                            "C2 ON C1.TimeStamp = C2.MaxTimeStamp AND C1.ConfName = C2.ConfName WHERE IsValid = true");
            Dictionary<StandardConfigurationEnum, string> configurations = new Dictionary<StandardConfigurationEnum, string>();

            // change database name to the server database
            connectionStringBuilder.Database = serverIDStr;
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(connectionStringBuilder.ToString()))
            {
                dataAgent.OpenConnection();
                using (DbDataReader reader = dataAgent.ExecuteReader(prmScriptQuery))
                {
                    while (reader.Read())
                    {
                        string parameterNameString = reader.GetString(0);
                        string parameterValueString = reader.GetString(2);
                        Enum.TryParse(parameterNameString, out parameterName);
                        configurations.Add(parameterName, parameterValueString);
                    }
                }
            }

            //Get the values from the dictionary
            string serverName = null;
            string serverVerString = null;

            Version serverVersion = null;

            // The server's name is stored under the same ComponentName key that component
            // databases use. Its version, however, is read from ServerDBVersion.
            configurations.TryGetValue(StandardConfigurationEnum.ComponentName, out serverName);
            configurations.TryGetValue(StandardConfigurationEnum.ServerDBVersion, out serverVerString);

            if (serverVerString != null)
            {
                serverVersion = new Version(serverVerString);
            }

            // The text after the "server_" prefix must be a valid Guid, or this constructor
            // throws.
            return new ServerInfo(serverName, serverVersion, new Guid(compGuidStr));
        }

        #endregion

        #region Logic

        /// <summary>
        /// Creates an component database
        /// </summary>
        /// <param name="scriptDatabaseType">Creates component or server database</param>
        /// <param name="connectionString">Connection string</param>
        /// <param name="version">Version of component database</param>
        private void CreateDB(DatabaseScriptType scriptDatabaseType, string connectionString, Version version)
        {
            if (string.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentException("connection string can't be null");
            }

            DataAgent currentDataAgent = new PostgreSQLDataAgent(connectionString);

            // The existing state decides what happens next. An online database is dropped and
            // rebuilt. An offline one aborts with DatabaseExistsException. Connection or service
            // failures abort with the status attached. Any other status goes straight on to
            // creation.
            DataAgent.DBStatus currentDatabaseStatus = currentDataAgent.GetDatabaseStatus();
            switch (currentDatabaseStatus)
            {
                case DataAgent.DBStatus.DatabaseOnline:
                    using (DataAgent masterDataAgent = ((PostgreSQLDataAgent)currentDataAgent).GetMasterDataAgent())
                    {
                        // Drop through the master agent, because a database cannot be dropped over
                        // a connection to itself.
                        DropDatabase(masterDataAgent, currentDataAgent.DatabaseName);
                    }
                    break;

                case DataAgent.DBStatus.DatabaseOffline:
                    throw new DatabaseExistsException();

                case DataAgent.DBStatus.ServiceNotRunning:
                case DataAgent.DBStatus.ServiceNotAvailable:
                case DataAgent.DBStatus.BadConnectionString:
                case DataAgent.DBStatus.ErrorLoggingIn:
                    throw new DatabaseServerException(currentDatabaseStatus);
            }

            string databaseName = currentDataAgent.DatabaseName;

            // Checked after the status switch, so a missing name is only reported once the server
            // has been reached.
            if (string.IsNullOrEmpty(databaseName))
            {
                throw new DatabaseNameNotSpecifiedException();
            }

            // The new database is created from the master agent. Its tables are then built over a
            // separate connection to the new database itself.
            using (DataAgent masterDataAgent = ((PostgreSQLDataAgent)currentDataAgent).GetMasterDataAgent())
            {
                CreateDatabase(masterDataAgent, databaseName);
                try
                {
                    // open database connection
                    NpgsqlConnectionStringBuilder connectionStringBuilder = null;
                    if (string.IsNullOrEmpty(connectionString))
                    {
                        connectionStringBuilder = new NpgsqlConnectionStringBuilder();
                        connectionStringBuilder.Username = DEFAULT_USERID;
                        connectionStringBuilder.Password = DEFAULT_PASSWORD;
                        connectionStringBuilder.Host = DEFAULT_MACHINE;
                        connectionStringBuilder.Database = databaseName;
                        connectionStringBuilder.Pooling = false;
                    }
                    else
                    {
                        connectionStringBuilder = new NpgsqlConnectionStringBuilder(connectionString);
                        // With pooling off, closing the connection ends the physical session. No
                        // pooled session is left attached to the new database, so it can be
                        // dropped afterwards.
                        connectionStringBuilder.Pooling = false;
                    }
                    using (DataAgent dataAgent = new PostgreSQLDataAgent(connectionStringBuilder.ToString()))
                    {
                        dataAgent.OpenConnection();
                        // All creation scripts run in one transaction, so a failing script leaves
                        // no partial set of tables.
                        dataAgent.BeginTransaction();

                        try
                        {
                            // create tables
                            RunCreationScripts(dataAgent, DatabaseScriptType.Common, DataBaseType.PostgreSQL);
                            if (scriptDatabaseType == DatabaseScriptType.Component)
                            {
                                RunCreationScripts(dataAgent, DatabaseScriptType.Component, DataBaseType.PostgreSQL);
                            }
                            else if (scriptDatabaseType == DatabaseScriptType.Server)
                            {
                                RunCreationScripts(dataAgent, DatabaseScriptType.Server, DataBaseType.PostgreSQL);
                            }

                            dataAgent.CommitTransaction();
                        }
                        catch
                        {
                            dataAgent.RollbackTransaction();
                            throw;
                        }
                        finally
                        {
                            dataAgent.CloseConnection();
                        }
                    }
                }
                catch
                {
                    // If anything fails after creation, the new database is dropped so no
                    // half-built database is left behind. Errors from that drop are swallowed so
                    // that the original exception is the one rethrown.
                    try
                    {
                        DropDatabase(masterDataAgent, databaseName);
                    }
                    catch
                    {
                    }
                    throw;
                }
            }
            currentDataAgent.Dispose();
        }

        /// <summary>
        /// Upgrade database to newer version by applying missing scripts
        /// </summary>
        /// <param name="scriptDatabaseType">Component or server database script type</param>
        /// <param name="connectionString">Connection string to database</param>
        /// <param name="prmRequiredVersion">Version to upgrade database to</param>
        private void UpgradeDB(DatabaseScriptType scriptDatabaseType, string connectionString, Version prmRequiredVersion)
        {
            if (string.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentException("connection string can't be null");
            }
            using (DataAgent dataAgent = new PostgreSQLDataAgent(connectionString))
            {
                try
                {
                    dataAgent.OpenConnection();
                    // The upgrade scripts run in one transaction: either all of them apply or the
                    // database stays at its previous version.
                    dataAgent.BeginTransaction();

                    UpgradeDBScript(dataAgent, scriptDatabaseType, DataBaseType.Unknown, prmRequiredVersion);

                    dataAgent.CommitTransaction();
                }
                catch (Exception)
                {
                    dataAgent.RollbackTransaction();
                    throw;
                }

            }
        }

        /// <summary>
        /// Get database size (in MB)
        /// </summary>
        /// <param name="DataAgent">Data agent for database</param>
        /// <returns>Size of database in MB</returns>
        private static double GetDatabaseSpace(DataAgent DataAgent)
        {
            ScriptQuery prmScriptQuery = new ScriptQuery("EXEC sp_spaceused");
            double result = 0.0;

            using (DbDataReader reader = DataAgent.ExecuteReader(prmScriptQuery))
            {
                if (reader.Read())
                {
                    string databaseSizeString = DataAgent.GetDataReaderValue<string>(reader, "database_size");
                    if (!string.IsNullOrEmpty(databaseSizeString))
                    {
                        result = DataAgent.ReturnDataSizeInMB(databaseSizeString);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Esimate  database backup file size (in MB)
        /// </summary>
        /// <param name="DataAgent">Data agent for database</param>
        /// <returns>Size of database in MB</returns>
        private static double EstimateDBBackupFileSize(DataAgent DataAgent)
        {
            // The values start as NaN, so if fewer than two rows come back the sum is NaN rather
            // than a partial size.
            double resultDAta = double.NaN;
            double resultLog = double.NaN;

            StringBuilder stringBuilder = new StringBuilder();

            // SpaceUsed is counted in 8 KB pages, and 128 pages make 1 MB. Example: 2560 pages /
            // 128.000 = 20.00 MB.
            stringBuilder.Append("SELECT CONVERT(decimal(12,2),ROUND(fileproperty(a.name,'SpaceUsed')/128.000,2)) as [SPACEUSEDINMB] ");
            stringBuilder.Append("FROM dbo.sysfiles a");

            ScriptQuery prmScriptQuery = new ScriptQuery(stringBuilder.ToString());
            using (DbDataReader reader = DataAgent.ExecuteReader(prmScriptQuery))
            {
                if (reader.Read())
                {
                    // The first row read is taken as the data file and the second as the log file.
                    resultDAta = DataAgent.GetDataReaderValue<double>(reader, 0);
                }

                if (reader.Read())
                {
                    resultLog = DataAgent.GetDataReaderValue<double>(reader, 0);
                }

            }
            return resultDAta + resultLog;
        }

        /// <summary>
        /// Returns PostgreSQL default database directory
        /// </summary>
        /// <param name="prmMasterDataAgent">Data Agent for master database on PostgreSQL server</param>
        /// <param name="prmDataFolder">Output variable for database data folder. Null in case of error</param>
        /// <param name="prmLogFolder">Output variable for database log folder. Null in case of error</param>
        private static void GetDatabaseDefaultDirectory(DataAgent prmMasterDataAgent, out string prmDataFolder, out string prmLogFolder)
        {
            prmDataFolder = null;
            prmLogFolder = null;

            prmMasterDataAgent.OpenConnection();
            try
            {
                ScriptQuery prmScriptQuery = null;

                // The temporary name is lowercase with no dashes, so it is a valid unquoted
                // PostgreSQL identifier. PostgreSQL folds unquoted names to lowercase, so the name
                // used in the later drop matches the one created. Example: "PQSTMP_" followed by
                // 32 hex digits.
                string databaseName = "PQSTMP_" + Guid.NewGuid().ToString().Replace("-", "").ToLower(CultureInfo.InvariantCulture);

                prmMasterDataAgent.ExecuteNonQueryWithoutTransaction(new ScriptQuery("CREATE DATABASE " + databaseName));

                //Query for get the data directory
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.Append("show data_directory;");
                prmScriptQuery = new ScriptQuery(stringBuilder.ToString());

                using (DbDataReader reader = prmMasterDataAgent.ExecuteReader(prmScriptQuery))
                {
                    if (reader.Read())
                    {
                        // Appending "/base" and then taking the directory name gives back
                        // data_directory itself, with separators normalized by Path. Example:
                        // "C:/pg/data" becomes "C:\pg\data".
                        prmDataFolder = reader.GetString(0) + "/base";
                        prmDataFolder = Path.GetDirectoryName(prmDataFolder);
                    }
                    else
                    {
                        // When no row is returned the data folder is empty, while the log folder
                        // in the same case is null.
                        prmDataFolder = string.Empty;
                    }
                }

                //Query for get the log directory
                stringBuilder.Clear();
                stringBuilder.Append("show log_directory;");
                prmScriptQuery = new ScriptQuery(stringBuilder.ToString());

                using (DbDataReader reader = prmMasterDataAgent.ExecuteReader(prmScriptQuery))
                {
                    if (reader.Read())
                    {
                        prmLogFolder = reader.GetString(0);
                        // The log setting is joined to the data folder, and then its last segment
                        // is removed. Example: data "C:\pg\data" with log "log" gives
                        // "C:\pg\data\log", which yields "C:\pg\data".
                        prmLogFolder = Path.GetDirectoryName(prmDataFolder + "\\" + prmLogFolder);
                    }
                    else 
                    {
                        prmLogFolder = null;
                    }
                }

                // The temporary database is dropped only after both settings have been read.
                DropDatabase(prmMasterDataAgent, databaseName);
            }
            catch (Exception ex)
            {
                // On any error both outputs are reset to null before the wrapped exception is
                // thrown, as the parameter documentation promises.
                prmDataFolder = null;
                prmLogFolder = null;

                throw new ErrorException(PQZStatus.Failed_FENROBEX_DB_Config, ex.Message);
            }
            finally
            {
                // The master connection is closed whether or not the lookup succeeded.
                prmMasterDataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// Creates and drops database on PostgreSQL server.
        /// </summary>
        /// <param name="prmMasterDataAgent">Master database data agent.</param>
        /// <param name="prmDatabaseName">Database to create and drop.</param>
        private static void CreateAndDropDatabase(DataAgent prmMasterDataAgent, string prmDatabaseName)
        {
            // Creating and then dropping the database at once checks that these credentials can
            // create a database of this name, and leaves nothing behind.
            ScriptQuery prmScriptQuery = new ScriptQuery(
                "CREATE DATABASE " + prmDatabaseName + ";" +
                " DROP DATABASE " + prmDatabaseName);

            // create new database 
            prmMasterDataAgent.ExecuteNonQueryWithoutTransaction(prmScriptQuery);
        }

        /// <summary>
        /// Finds all the Components within the specified connection
        /// </summary>
        /// <param name="connectionString">Connection String</param>
        /// <returns></returns>
        private static List<string> GetAllComponentInHost(string connectionString)
        {
            List<string> listdCompName = new List<string>();

            using (DataAgent testingDataAgent = new PostgreSQLDataAgent(connectionString))
            {
                testingDataAgent.OpenConnection();

                // Component databases are recognized only by the "comp_" prefix of their names.
                SelectQuery prmReadQuery = new SelectQuery(@"SELECT datname FROM pg_database WHERE datname LIKE 'comp_%'");
                using (DbDataReader testingReader = testingDataAgent.ExecuteReader(prmReadQuery))
                {
                    while (testingReader.Read())
                    {
                        string dbName = testingReader.GetString(0);
                        listdCompName.Add(dbName);
                    }
                }
            }

            return listdCompName;
        }

        /// <summary>
        /// Finds all the Servers within the specified connection
        /// </summary>
        /// <param name="connectionString">Connection String</param>
        /// <returns></returns>
        private static List<string> GetAllServerInHost(string connectionString)
        {
            List<string> listdCompName = new List<string>();

            using (DataAgent testingDataAgent = new PostgreSQLDataAgent(connectionString))
            {
                testingDataAgent.OpenConnection();

                // Server databases are recognized only by the "server_" prefix of their names.
                SelectQuery prmReadQuery = new SelectQuery(@"SELECT datname FROM pg_database WHERE datname LIKE 'server_%'");
                using (DbDataReader testingReader = testingDataAgent.ExecuteReader(prmReadQuery))
                {
                    while (testingReader.Read())
                    {
                        string dbName = testingReader.GetString(0);
                        listdCompName.Add(dbName);
                    }
                }
            }

            return listdCompName;
        }

        /// <summary>
        /// Creates new database on PostgreSQL server.
        /// </summary>
        /// <param name="prmMasterDataAgent">Master database data agent.</param>
        /// <param name="prmDatabaseName">New database name.</param>
        private static void CreateDatabase(DataAgent prmMasterDataAgent, string prmDatabaseName)
        {
            try
            {
                ScriptQuery prmScriptQuery =
                    new ScriptQuery(
                    "CREATE DATABASE " + prmDatabaseName + ";");

                // create new database 
                prmMasterDataAgent.ExecuteNonQueryWithoutTransaction(prmScriptQuery);
            }
            catch (Exception ex)
            {
                // A failed CREATE triggers a drop before the error is wrapped, so the caller sees
                // a configuration failure.
                DropDatabase(prmMasterDataAgent, prmDatabaseName);
                throw new ErrorException(PQZStatus.Failed_FENROBEX_DB_Config, ex.Message);
            }
        }

        /// <summary>
        /// Delete database on PostgreSQL server.
        /// </summary>
        /// <param name="prmMasterDataAgent">Master database data agent.</param>
        /// <param name="prmDatabaseName">Database name to delete.</param>
        private static void DropDatabase(DataAgent prmMasterDataAgent, string prmDatabaseName)
        {
            // DROP DATABASE fails while other sessions are connected. Setting the connection limit
            // to 0 stops new sessions, terminating the backends ends the current ones, and only
            // then is the drop issued.
            ScriptQuery prmScriptQuery =
                new ScriptQuery(("ALTER DATABASE " + prmDatabaseName + " CONNECTION LIMIT 0;" +
                                 " SELECT pg_terminate_backend(pid) FROM pg_stat_activity WHERE datname = '"
                                  + prmDatabaseName + "';" +
                                 " DROP DATABASE " + prmDatabaseName + ";").ToString());

            // drop database 
            prmMasterDataAgent.ExecuteNonQueryWithoutTransaction(prmScriptQuery);
        }

        /// <summary>
        /// Rename database in microsoft SQL server.
        /// </summary>
        /// <param name="prmMasterDataAgent">Master database data agent.</param>
        /// <param name="prmOldDatabaseName">Old database name.</param>
        /// <param name="prmNewDatabaseName">New database name.</param>
        private static void RenameDatabase(DataAgent prmMasterDataAgent, string prmOldDatabaseName, string prmNewDatabaseName)
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("ALTER DATABASE [" + prmOldDatabaseName + "] SET SINGLE_USER WITH ROLLBACK IMMEDIATE;");
            stringBuilder.Append("EXEC sp_renamedb @OldDatabaseName, @NewDatabaseName;");
            stringBuilder.Append("ALTER DATABASE [" + prmNewDatabaseName + "] SET MULTI_USER");
            ScriptQuery prmScriptQuery = new ScriptQuery(stringBuilder.ToString());
            prmScriptQuery.AddParameter("OldDatabaseName", prmOldDatabaseName);
            prmScriptQuery.AddParameter("NewDatabaseName", prmNewDatabaseName);

            // rename database 
            prmMasterDataAgent.ExecuteNonQueryWithoutTransaction(prmScriptQuery);
        }

        /// <summary>
        /// Rename database logical name in microsoft SQL server.
        /// </summary>
        /// <param name="prmMasterDataAgent">Master database data agent.</param>
        /// <param name="prmOldDatabaseName">Old database name.</param>
        /// <param name="prmNewDatabaseName">New database name.</param>
        private static void RenameDBLogicalNames(DataAgent prmMasterDataAgent, string prmOldDatabaseName, string prmNewDatabaseName)
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("ALTER DATABASE [" + prmOldDatabaseName + "] SET SINGLE_USER WITH ROLLBACK IMMEDIATE; ");
            stringBuilder.Append("ALTER DATABASE [" + prmOldDatabaseName + "] MODIFY FILE (NAME = N'" +
                                         prmOldDatabaseName + "', NEWNAME=N'" + prmNewDatabaseName + "') ");
            stringBuilder.Append("ALTER DATABASE [" + prmOldDatabaseName + "] MODIFY FILE (NAME = N'" +
                    prmOldDatabaseName + "_1', NEWNAME=N'" + prmNewDatabaseName + "_l1')");
            ScriptQuery prmScriptQuery = new ScriptQuery(stringBuilder.ToString());
            // rename database logical names
            prmMasterDataAgent.ExecuteNonQuery(prmScriptQuery);
        }

        /// <summary>
        /// Set database to single user.
        /// </summary>
        /// <param name="prmMasterDataAgent">Master database data agent.</param>
        /// <param name="prmDatabaseName">Database name.</param>
        private static void SetDatabaseSingleUser(DataAgent prmMasterDataAgent, string prmDatabaseName)
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("ALTER DATABASE [" + prmDatabaseName + "] SET SINGLE_USER WITH ROLLBACK IMMEDIATE");
            ScriptQuery prmScriptQuery = new ScriptQuery(stringBuilder.ToString());

            // set database to single user
            prmMasterDataAgent.ExecuteNonQuery(prmScriptQuery);
        }

        /// <summary>
        /// Set database to multi user.
        /// </summary>
        /// <param name="prmMasterDataAgent">Master database data agent.</param>
        /// <param name="prmDatabaseName">Database name.</param>
        private static void SetDatabaseMultiUser(DataAgent prmMasterDataAgent, string prmDatabaseName)
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("ALTER DATABASE [" + prmDatabaseName + "] SET MULTI_USER");
            ScriptQuery prmScriptQuery = new ScriptQuery(stringBuilder.ToString());

            // set database to multi user
            prmMasterDataAgent.ExecuteNonQuery(prmScriptQuery);
        }

        #endregion
    }
}
