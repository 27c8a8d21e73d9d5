using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Data.SqlClient;
using FENROBEX.DBFramework;
using FENROBEX.DBFramework.Queries;

namespace FENROBEX.Server.DBScripts
{
    /// <summary>
    /// Creates, upgrades and removes the SQL Server databases of the legacy server's Node and Site
    /// components with the scripts and code steps of this assembly (Resources): a new database
    /// gets the Common scripts and then its kind's ones; an upgrade runs, in version order, every
    /// step from the database's version (Conf_DatabaseInfo, read by DataAgent.GetDatabaseVersion)
    /// up to the required one, and each run writes the version it reached as the newest
    /// Conf_DatabaseInfo row.
    /// </summary>
    public static class DatabaseUtilities
    {
        private static readonly TimeSpan SCRIPT_TIMEOUT = TimeSpan.FromMinutes(30);

        public static void CreateNodeDB(string connectionString, DataSourceType dataSourceType, Version version)
        {
            CreateDB(connectionString, dataSourceType, Resources.CreateDirectoryType.Node, version);
        }

        public static void CreateSiteDB(string connectionString, DataSourceType dataSourceType, Version version)
        {
            CreateDB(connectionString, dataSourceType, Resources.CreateDirectoryType.Site, version);
        }

        public static void CreateServerDB(string connectionString, DataSourceType dataSourceType, Version version)
        {
            CreateDB(connectionString, dataSourceType, Resources.CreateDirectoryType.Server, version);
        }

        public static void UpgradeNode(Version version, string connectionString, DataSourceType dataSourceType)
        {
            UpgradeDB(connectionString, dataSourceType, DatabaseType.NodeDB, version);
        }

        public static void UpgradeSite(Version version, string connectionString, DataSourceType dataSourceType)
        {
            UpgradeDB(connectionString, dataSourceType, DatabaseType.SiteDB, version);
        }

        public static void UpgradeServer(Version version, string connectionString, DataSourceType dataSourceType)
        {
            UpgradeDB(connectionString, dataSourceType, DatabaseType.ServerDB, version);
        }

        /// <summary>
        /// The FENROBEX databases (Node, Site, Server) on a SQL Server.
        /// </summary>
        public static List<DatabaseInfo> GetDatabaseList(string serverName, string userName, string password)
        {
            using (SqlDataAgent dataAgent = new SqlDataAgent(GetMasterConnectionString(serverName, userName, password)))
            {
                return dataAgent.GetDatabaseList();
            }
        }

        /// <summary>
        /// Drops the temporary databases (the ones SqlDataAgent.GetTempDatabaseList finds) on a SQL Server.
        /// </summary>
        public static void RemoveAllTempDatabases(string serverName, string userName, string password, DataSourceType dataSourceType)
        {
            CheckSqlServer(dataSourceType);

            using (SqlDataAgent dataAgent = new SqlDataAgent(GetMasterConnectionString(serverName, userName, password)))
            using (DataAgent masterDataAgent = dataAgent.GetMasterDataAgent())
            {
                foreach (string databaseName in dataAgent.GetTempDatabaseList())
                {
                    DropDatabase(masterDataAgent, databaseName);
                }
            }
        }

        public static void RemoveDB(string connectionString, DataSourceType dataSourceType)
        {
            CheckSqlServer(dataSourceType);

            using (SqlDataAgent dataAgent = new SqlDataAgent(connectionString))
            using (DataAgent masterDataAgent = dataAgent.GetMasterDataAgent())
            {
                DropDatabase(masterDataAgent, dataAgent.DatabaseName);
            }
        }

        private static void CreateDB(string connectionString, DataSourceType dataSourceType, Resources.CreateDirectoryType directory, Version version)
        {
            CheckSqlServer(dataSourceType);

            using (SqlDataAgent dataAgent = new SqlDataAgent(connectionString))
            {
                string databaseName = dataAgent.DatabaseName;
                if (string.IsNullOrEmpty(databaseName))
                {
                    throw new ArgumentException("The connection string names no database", "connectionString");
                }

                using (DataAgent masterDataAgent = dataAgent.GetMasterDataAgent())
                {
                    masterDataAgent.ExecuteNonQuery(new ScriptQuery("CREATE DATABASE " + QuoteIdentifier(databaseName)));

                    try
                    {
                        dataAgent.OpenConnection();
                        dataAgent.BeginTransaction();
                        try
                        {
                            foreach (Resources.CreateFileRecord file in GetCreationFiles(Resources.CreateDirectoryType.Common).Concat(GetCreationFiles(directory)))
                            {
                                RunScript(dataAgent, file.ResourceName);
                            }

                            InsertDatabaseVersion(dataAgent, version);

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
                    catch
                    {
                        // A database whose scripts failed is not left behind; the script's error
                        // is the one thrown.
                        try
                        {
                            DropDatabase(masterDataAgent, databaseName);
                        }
                        catch { }
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// A step applies while the database's version is not past its from-version (Resources
        /// pads a three-part from-version to the last revision of that version) and its
        /// to-version is newer than the database's and not past the required one.
        /// </summary>
        private static void UpgradeDB(string connectionString, DataSourceType dataSourceType, DatabaseType databaseType, Version requiredVersion)
        {
            CheckSqlServer(dataSourceType);

            using (SqlDataAgent dataAgent = new SqlDataAgent(connectionString))
            {
                dataAgent.OpenConnection();
                dataAgent.BeginTransaction();
                try
                {
                    Version databaseVersion = dataAgent.GetDatabaseVersion();

                    List<Resources.UpgradeDirectoryRecord> steps = Resources.GetUpgradeFileList(Resources.DatabaseType.SqlServer);
                    steps.Sort();

                    foreach (Resources.UpgradeDirectoryRecord step in steps)
                    {
                        if (databaseVersion > step.FromVersion || step.ToVersion <= databaseVersion || step.ToVersion > requiredVersion)
                        {
                            continue;
                        }

                        RunScript(dataAgent, step.CommonResourceName);
                        RunScript(dataAgent, databaseType == DatabaseType.NodeDB ? step.NodeResourceName : databaseType == DatabaseType.ServerDB ? step.ServerResourceName : step.SiteResourceName);

                        foreach (IUpgradeItem codeStep in step.CodeUpgradeResource.Where(c => c.DBType == DatabaseType.CommonDB || c.DBType == databaseType))
                        {
                            codeStep.DoUpgrade(dataAgent);
                        }

                        databaseVersion = step.ToVersion;
                    }

                    if (databaseVersion < requiredVersion)
                    {
                        InsertDatabaseVersion(dataAgent, requiredVersion);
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

        private static IEnumerable<Resources.CreateFileRecord> GetCreationFiles(Resources.CreateDirectoryType directory)
        {
            List<Resources.CreateFileRecord> files = Resources.GetCreationFileList(Resources.DatabaseType.SqlServer, directory);
            files.Sort();
            return files;
        }

        /// <summary>
        /// No script of this kind in the step (null name): nothing to run.
        /// </summary>
        private static void RunScript(DataAgent dataAgent, string resourceName)
        {
            if (resourceName == null)
            {
                return;
            }

            using (Stream script = Resources.GetFileData(resourceName))
            {
                dataAgent.ExecuteScript(script, SCRIPT_TIMEOUT, true, false);
            }
        }

        private static void InsertDatabaseVersion(DataAgent dataAgent, Version version)
        {
            ScriptQuery query = new ScriptQuery("INSERT INTO [dbo].[Conf_DatabaseInfo] ([DatabaseName], [Version]) VALUES (@DatabaseName, @Version)");
            query.AddParameter("DatabaseName", dataAgent.DatabaseName);
            query.AddParameter("Version", version.ToString());

            dataAgent.ExecuteNonQuery(query);
        }

        private static void DropDatabase(DataAgent masterDataAgent, string databaseName)
        {
            // Single-user mode with immediate rollback disconnects other sessions, which would
            // otherwise block the DROP.
            masterDataAgent.ExecuteNonQuery(new ScriptQuery(
                "ALTER DATABASE " + QuoteIdentifier(databaseName) + " SET SINGLE_USER WITH ROLLBACK IMMEDIATE;" +
                "DROP DATABASE " + QuoteIdentifier(databaseName)));
        }

        private static string GetMasterConnectionString(string serverName, string userName, string password)
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.DataSource = serverName;
            builder.UserID = userName;
            builder.Password = password;
            builder.InitialCatalog = "master";
            return builder.ConnectionString;
        }

        private static void CheckSqlServer(DataSourceType dataSourceType)
        {
            if (dataSourceType != DataSourceType.SqlServer)
            {
                throw new NotSupportedException("The Node and Site database scripts are for SQL Server, not " + dataSourceType);
            }
        }

        private static string QuoteIdentifier(string name)
        {
            return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
        }
    }
}
