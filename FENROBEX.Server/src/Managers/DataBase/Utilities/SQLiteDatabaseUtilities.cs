using FENROBEX.Data.Component;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.Managers.DataBase.Enums;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Text;

namespace FENROBEX.Server.Managers.DataBase.Utilities
{
    /// <summary>
    /// A SQLite Database Utilities, is used to create a new empty SQLite DB, upgrade and query server components.
    /// </summary>
    public class SQLiteDatabaseUtilities : DataBaseUtilities
    {
        /// <summary>
        /// Creates a compoenent database from a clean state.
        /// </summary>
        /// <param name="ConnectionString">A connection string to the database.</param>
        /// <param name="prmVersion">Database version.</param>
        public override void CreateComponentDB(string ConnectionString, Version prmVersion = null)
        {
            // Both the common scripts and the component scripts run; the version argument is
            // passed on but CreateDB never reads it.
            CreateDB(DatabaseScriptType.Component, ConnectionString, prmVersion);
        }

        /// <summary>
        /// Creates a server database from a clean state.
        /// </summary>
        /// <param name="ConnectionString">A connection string to the database.</param>
        /// <param name="prmVersion">Database version.</param>
        public override void CreateServerDB(string ConnectionString, Version prmVersion)
        {
            // Runs the common scripts first and then the server scripts, on the same data agent.
            CreateDB(DatabaseScriptType.Server, ConnectionString, prmVersion);
        }

        /// <summary>
        /// Upgrade a component database from a specific version.
        /// </summary>
        /// <param name="ConnectionString">A connection string to the database.</param>
        /// <param name="prmRequiredVersion">Requested database version.</param>
        public override void UpgradeComponentDB(string ConnectionString, Version prmRequiredVersion)
        {
            // The whole upgrade runs inside one transaction, so a failing step leaves the
            // component database unchanged.
            UpgradeDB(DatabaseScriptType.Component, ConnectionString, prmRequiredVersion);
        }

        /// <summary>
        /// Upgrade a server database from a specific version.
        /// </summary>
        /// <param name="ConnectionString">A connection string to the database.</param>
        /// <param name="prmRequiredVersion">Requested database version.</param>
        public override void UpgradeServerDB(string ConnectionString, Version prmRequiredVersion)
        {
            UpgradeDB(DatabaseScriptType.Server, ConnectionString, prmRequiredVersion);
        }

        /// <summary>
        /// Creates a new database based on a compoenent, server or both.
        /// </summary>
        /// <param name="connectionString">A connection string to the database.</param>
        /// <param name="scriptDatabaseType">Selects the creation type.</param>
        /// <param name="version">Database version.</param>
        private void CreateDB(DatabaseScriptType scriptDatabaseType, string connectionString, Version version)
        {
            // An empty string is rejected here as well as null, before any agent is created.
            if (string.IsNullOrEmpty(connectionString))
                throw new ArgumentException("connection string can't be null");
            DataAgent dataAgent = null;
            try
            {
                dataAgent = new SQLiteDataAgent(connectionString);
                // Common scripts always run first, since the component and server scripts come
                // after them on the same agent. Any other script type gets only the common
                // scripts.
                RunCreationScripts(dataAgent, DatabaseScriptType.Common, DataBaseType.SQLite);

                if (scriptDatabaseType == DatabaseScriptType.Component)
                {
                    RunCreationScripts(dataAgent, DatabaseScriptType.Component, DataBaseType.SQLite);
                }
                else if (scriptDatabaseType == DatabaseScriptType.Server)
                {
                    RunCreationScripts(dataAgent, DatabaseScriptType.Server, DataBaseType.SQLite);
                }
            }
            finally
            {
                // Disposed in finally so the connection is released even when a creation script
                // throws.
                dataAgent?.Dispose();
            }
        }

        /// <summary>
        /// Upgrade an existing database based on a compoenent, server or both.
        /// </summary>
        /// <param name="connectionString">A connection string to the database.</param>
        /// <param name="scriptDatabaseType">Selects the creation type.</param>
        /// <param name="prmRequiredVersion">Requested database version.</param>
        private void UpgradeDB(DatabaseScriptType scriptDatabaseType, string connectionString, Version prmRequiredVersion)
        {
            using (SQLiteDataAgent dataAgent = new SQLiteDataAgent(connectionString))
            {
                try
                {
                    // The connection must be open before BeginTransaction, and every step runs on
                    // this one agent so that all of it joins the transaction.
                    dataAgent.OpenConnection();
                    dataAgent.BeginTransaction();

                    UpgradeDBScript(dataAgent, scriptDatabaseType, DataBaseType.SQLite, prmRequiredVersion);                    

                    dataAgent.CommitTransaction();
                }
                catch (Exception)
                {
                    // Rolls back everything the upgrade steps wrote, then rethrows so the caller
                    // still sees the original exception.
                    dataAgent.RollbackTransaction();
                    throw;
                }
            }
        }
        
        /// <summary>
        /// Use this api for test only - Delete the database from the disk.
        /// </summary>
        /// <param name="connectionString">A connection string to the database.</param>
        public void CreateDBForTest(string connectionString)
        {
            if (string.IsNullOrEmpty(connectionString))
                throw new ArgumentException("connection string can't be null");
            var dataAgent = new SQLiteDataAgent(connectionString);
            // Opening the connection fills in DatabaseName. An empty name stops the call before
            // any file is touched.
            dataAgent.OpenConnection();

            if (string.IsNullOrEmpty(dataAgent.DatabaseName))
                throw new ArgumentException();

            var connectionStringBuilder = new SQLiteConnectionStringBuilder(connectionString);
            string databasePath = connectionStringBuilder.DataSource;

            // Pooled connections can keep the database file open, so the pool is cleared before
            // the file is deleted.
            dataAgent.ClearPool();
            File.Delete(databasePath);            
        }

        /// <summary>
        /// Evaluates whether a component's information is within the expected predefined bounds.
        /// </summary>
        /// <param name="componentInfo">The component's information.</param>
        public bool IsComponentValid(ComponentInfo componentInfo)
        {
            // Only the name and version are checked. Their values are not.
            if (componentInfo != null && componentInfo.ComponentVersion != null && componentInfo.ComponentVirtualName != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Evaluates whether a server's information is within the expected predefined bounds.
        /// </summary>
        /// <param name="severInfo">The server's information.</param>
        public bool IsServerValid(ServerInfo severInfo)
        {
            if (severInfo != null && severInfo.ServerVersion != null && severInfo.ServerVirtualName != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Queries the database for a component's information, including version and virtual name.
        /// </summary>
        public ComponentInfo GetComponentInfo(string compIDStr, string connectionStr, List<ConfigurationParameterBase> configPrmList)
        {           
            // The first five characters are a prefix. The rest must parse as a Guid, or the Guid
            // constructor at the end throws; that happens outside the try block, so it is not
            // turned into null. A string shorter than five characters throws here.
            string componentIDStr = compIDStr.Substring(5);
            StandardConfigurationEnum prmEnum;
            StringBuilder confConditionBuilder = new StringBuilder();

            foreach(ConfigurationParameterBase paramBase in configPrmList)
            {
                // Each parameter adds "(ConfName = 'x' AND ConfType = 'y') OR ". The trailing " OR
                // " is four characters, and it is removed below.
                confConditionBuilder.Append("(ConfName = '" + paramBase.ToString() + "' AND ConfType = '" + paramBase.ParameterType.ToString() + "') OR ");
            }
            if(confConditionBuilder.Length > 0)
            {
                // For two parameters the result is "((A) OR (B))". The outer brackets stop the OR
                // from binding to the "AND IsValid = 1" that follows.
                confConditionBuilder.Remove(confConditionBuilder.Length - 4, 4);
                confConditionBuilder.Insert(0, "(");
                confConditionBuilder.Append(")");
            }

            // The inner query finds the newest valid TimeStamp per name and type. The join then
            // keeps only the rows carrying that timestamp. With an empty list the WHERE clause is
            // left incomplete, the query fails, and the method returns null.
            string ConfigurationsString = @"SELECT C1.ConfName, ConfType, ConfValue FROM Conf_Configurations C1 INNER JOIN (SELECT ConfName, MAX(TimeStamp) AS MaxTimeStamp FROM Conf_Configurations WHERE "
                + confConditionBuilder + " AND IsValid = 1 GROUP BY ConfName, ConfType) C2 ON C1.TimeStamp = C2.MaxTimeStamp AND C1.ConfName = C2.ConfName WHERE IsValid = 1";


            SelectQuery selectQuery = new SelectQuery(ConfigurationsString);
            Dictionary<StandardConfigurationEnum, string> prmValues = new Dictionary<StandardConfigurationEnum, string>();

            try
            {
                using (SQLiteDataAgent dataAgent = new SQLiteDataAgent(connectionStr))
                {
                    dataAgent.OpenConnection();
                    // Column 0 is ConfName and column 2 is ConfValue. ConfType is read by the
                    // query but not used here.
                    using (IDataReader reader = dataAgent.ExecuteReader(selectQuery))
                    {
                        while (reader.Read())
                        {
                            string prmEnumString = reader.GetString(0);
                            string prmValueString = reader.GetString(2);
                            // A name that does not parse leaves prmEnum at its default value, so
                            // two unknown names collide. Add then throws on a duplicate key, for
                            // example when one name has two types, and the catch returns null.
                            Enum.TryParse<StandardConfigurationEnum>(prmEnumString, out prmEnum);
                            prmValues.Add(prmEnum, prmValueString);
                        }
                    }
                }
            }
            catch
            {
                // Any error while opening or reading is reported only as a null result.
                return null;
            }
            
            string nameStr = null;
            string versionStr = null;
            Version version = null;

            prmValues.TryGetValue(StandardConfigurationEnum.COMPONENT_NAME, out nameStr);
            prmValues.TryGetValue(StandardConfigurationEnum.STD_COMPONENT_VERSION, out versionStr);
            if (versionStr != null) { version = new Version(versionStr); }
            return new ComponentInfo(nameStr, version, new Guid(componentIDStr));
        }

        /// <summary>
        /// Queries the database for a server's information, including version and virtual name.
        /// </summary>
        public ServerInfo GeServerInfo(string serverIDStr, string connectionStr, List<ConfigurationParameterBase> configPrmList)
        {
            // Skips a seven-character prefix, and the remainder must be a Guid. A shorter string
            // throws.
            string serverIdString = serverIDStr.Substring(7);
            StandardConfigurationEnum prmEnum;
            StringBuilder confConditionBuilder = new StringBuilder();

            foreach (ConfigurationParameterBase paramBase in configPrmList)
            {
                confConditionBuilder.Append("(ConfName = '" + paramBase.ToString() + "' AND ConfType = '" + paramBase.ParameterType.ToString() + "') OR ");
            }
            if (confConditionBuilder.Length > 0)
            {
                confConditionBuilder.Remove(confConditionBuilder.Length - 4, 4);
                confConditionBuilder.Insert(0, "(");
                confConditionBuilder.Append(")");
            }

            // This is the same latest-valid-row query as for components. An empty parameter list
            // again produces invalid SQL, which leads to a null result.
            string confString = @"SELECT C1.ConfName, ConfType, ConfValue FROM Conf_Configurations C1 INNER JOIN (SELECT ConfName, MAX(TimeStamp) AS MaxTimeStamp FROM Conf_Configurations WHERE "
                + confConditionBuilder + " AND IsValid = 1 GROUP BY ConfName, ConfType) C2 ON C1.TimeStamp = C2.MaxTimeStamp AND C1.ConfName = C2.ConfName WHERE IsValid = 1";
            
            SelectQuery selectQuery = new SelectQuery(confString);
            Dictionary<StandardConfigurationEnum, string> prmValues = new Dictionary<StandardConfigurationEnum, string>();

            try
            {
                using (SQLiteDataAgent dataAgent = new SQLiteDataAgent(connectionStr))
                {
                    dataAgent.OpenConnection();
                    using (IDataReader reader = dataAgent.ExecuteReader(selectQuery))
                    {
                        while (reader.Read())
                        {
                            string prmEnumString = reader.GetString(0);
                            string prmValueString = reader.GetString(2);
                            Enum.TryParse<StandardConfigurationEnum>(prmEnumString, out prmEnum);
                            // Unparsed names map to the default enum value, and a duplicate key
                            // makes the catch return null.
                            prmValues.Add(prmEnum, prmValueString);
                        }
                    }
                }
            }
            catch
            {
                // Any database or read error is reported as null, not as an exception.
                return null;
            }

            string nameStr = null;
            string versionStr = null;
            Version version = null;

            // The name is read from COMPONENT_NAME while the version is read from SERVER_VERSION,
            // so both keys must be in configPrmList for the values to be found.
            prmValues.TryGetValue(StandardConfigurationEnum.COMPONENT_NAME, out nameStr);
            prmValues.TryGetValue(StandardConfigurationEnum.STD_SERVER_VERSION, out versionStr);
            if (versionStr != null) { version = new Version(versionStr); }
            return new ServerInfo(nameStr, version, new Guid(serverIdString));
        }
    }
}
