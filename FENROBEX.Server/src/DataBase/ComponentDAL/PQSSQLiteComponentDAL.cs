/*
 * Provides a SQLite-backed store for one component. It reads configuration history and the latest
 * values from Conf_Configurations, keeps status-item tables and their StatusMapTable entries, and
 * deletes the component's database file and folder. Each operation builds its own SQLiteDataAgent
 * from ConnectionString, and most of them raise _connectionCounter before using it and lower it
 * afterwards. The ReaderWriterLockSlim is taken for writing only by DeleteComponent and for
 * reading only by GetAllLastConfiguration, so only those two exclude each other. Configuration
 * names carry a standard name and a number separated by a marker such as _CH_, and the readers
 * split names on that marker to rebuild typed parameters.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using System.Threading;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.File;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    public partial class PQSSQLiteComponentDAL : FENROBEXLocalComponentDAL
    {
        private const string _SQLParamName = "DA";
        /// <summary>
        /// Together with the wait below, deletion is tried at most six times with five 2-second
        /// pauses between tries, so a locked file can hold the caller for about ten seconds.
        /// </summary>
        private const int MAX_DELETE_ATTEMPTS = 6;
        private const int TIME_TO_WAIT_FOR_DELETE_ATTEMPT_IN_MS = 2000;
        private const short DB_DEFAULT_LIMIT_SIZE_IN_MB = 10000;

        /// <summary>
        /// Created once per instance in the constructor. DeleteComponent holds it exclusively,
        /// including across retry sleeps, while GetAllLastConfiguration holds it shared.
        /// </summary>
        private ReaderWriterLockSlim _SQLiteLock;
        private object _insertHistoricalDataLock = new object();
        private object _insertEventLock = new object();

        public PQSSQLiteComponentDAL(string connectionString)
            : base(DataBaseType.SQLite, connectionString)
        {
            _SQLiteLock = new ReaderWriterLockSlim();
        }

        public override void DeleteComponent(string dbFolder)
        {
            // The file to delete is the Data Source named in the connection string, not a path
            // built from dbFolder.
            string dbFilePath = new SQLiteConnectionStringBuilder(_connectionString).DataSource;

            // The write lock makes GetAllLastConfiguration wait until the file and folder are
            // gone, or until every retry has failed.
            _SQLiteLock.EnterWriteLock();
            try
            {
                DeleteComponent(dbFilePath, 0, dbFolder);
            }
            finally
            {
                _SQLiteLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Retries by recursion: deleteAttempts counts failures so far, starting at 0 from the
        /// public overload.
        /// </summary>
        private void DeleteComponent(string filePath, int deleteAttempts, string dbFolder)
        {
            try
            {
                System.IO.FileInfo fileInfo = new System.IO.FileInfo(filePath);

                // Clearing the connection pool releases pooled SQLite connections, which could
                // otherwise keep the file open and make File.Delete fail.
                SQLiteDataAgent agent = new SQLiteDataAgent(ConnectionString);
                agent.ClearPool();

                if (System.IO.File.Exists(filePath))
                {
                    System.IO.File.Delete(filePath);
                }

                // Runs only when the file's directory is not dbFolder itself. The folder removed
                // is that directory with its last three characters cut off, for example
                // D:\data\comp\DB becomes D:\data\comp, and it is deleted with all its contents.
                if (dbFolder != fileInfo.Directory.FullName)
                {
                    string directoryFullName = fileInfo.Directory.FullName;
                    string componentFolder = directoryFullName.Remove(directoryFullName.Length - 3, 3);
                    if (System.IO.Directory.Exists(componentFolder))
                    {
                        System.IO.Directory.Delete(componentFolder, true);
                    }
                }
            }
            catch
            {
                // Any exception from the pool clear or either delete leads here. After the sixth
                // failure the method returns quietly and the caller gets no error.
                deleteAttempts++;
                if (deleteAttempts < MAX_DELETE_ATTEMPTS)
                {
                    Thread.Sleep(TIME_TO_WAIT_FOR_DELETE_ATTEMPT_IN_MS);
                    DeleteComponent(filePath, deleteAttempts, dbFolder);
                }
            }
        }

        /// <summary>
        /// Used by InsertStatusItemIntoMapTable, while the other methods here create
        /// SQLiteDataAgent directly.
        /// </summary>
        protected override DataAgent GetDataAgent()
        {
            return new SQLiteDataAgent(ConnectionString);
        }

        public override List<ConfigurationParamAndValueAndTime> GetAllChannelConfiguration()
        {
            List<ConfigurationParamAndValueAndTime> result = new List<ConfigurationParamAndValueAndTime>();
            // ESCAPE '\' makes each underscore literal, so only names that start with STD or
            // MULTI_STD and contain _CH_ match. Every valid row is returned, not just the newest,
            // ordered oldest first by TimeStamp.
            SelectQuery query = new SelectQuery("SELECT ConfName, ConfType, ConfValue, TimeStamp FROM Conf_Configurations WHERE (ConfName LIKE 'STD%\\_CH\\_%' ESCAPE '\\' OR ConfName LIKE 'MULTI_STD%\\_CH\\_%' ESCAPE '\\') AND IsValid = 1 ORDER BY TimeStamp");

            _connectionCounter++;
            SQLiteDataAgent agent = new SQLiteDataAgent(ConnectionString);
            try
            {
                agent.OpenConnection();
                using (DbDataReader reader = agent.ExecuteReader(query))
                {
                    while (reader.Read())
                    {
                        string confName = reader.GetString(0);
                        string confType = reader.GetString(1);
                        // ConfValue may be NULL, and null is passed on to GetConfigurationValue.
                        string confValue = reader.IsDBNull(2) ? null : reader.GetString(2);
                        long timeStamp = reader.GetInt64(3);

                        // IndexOf finds the first _CH_. For example, STDX_CH_12 gives standard
                        // name STDX and channel text 12. uint.Parse throws if the text after the
                        // marker is not a plain unsigned number.
                        int channelIndex = confName.IndexOf("_CH_");
                        string standardName = confName.Remove(channelIndex);
                        string channelNumberText = confName.Substring(channelIndex + 4);

                        StandardConfigurationEnum standardEnum;
                        FENROBEXType fenrobexType;
                        // Both TryParse results are ignored. An unknown standard or type name
                        // leaves the enum at its default value instead of stopping the read.
                        Enum.TryParse(standardName, out standardEnum);
                        Enum.TryParse(confType, out fenrobexType);

                        StandardConfiguration standardConfiguration = new StandardConfiguration(standardEnum, fenrobexType);
                        ChannelConfiguration channelConfiguration = new ChannelConfiguration(standardConfiguration, uint.Parse(channelNumberText));

                        ConfigurationValueAndTimes<BaseValue> valueAndTime = new ConfigurationValueAndTimes<BaseValue>(
                            ConfigurationParametersUtils.GetConfigurationValue(fenrobexType, confValue), timeStamp);

                        result.Add(new ConfigurationParamAndValueAndTime(channelConfiguration, valueAndTime));
                    }
                }
            }
            finally
            {
                // The agent is closed, disposed and the counter lowered even when reading or
                // parsing throws part-way through.
                agent.CloseConnection();
                agent.Dispose();
                _connectionCounter--;
            }

            return result;
        }

        public override List<ConfigurationParamAndValueAndTime> GetAllNetworkOrFeederConfiguration(bool isNetwork)
        {
            List<ConfigurationParamAndValueAndTime> result = new List<ConfigurationParamAndValueAndTime>();
            string queryText;
            if (isNetwork)
            {
                // The network pattern needs a literal _NET_ after the STD prefix, and the feeder
                // pattern below needs _FEEDER_. Rows come back oldest first by TimeStamp.
                queryText = "SELECT ConfName, ConfType, ConfValue, TimeStamp FROM Conf_Configurations WHERE ConfName LIKE 'STD%\\_NET\\_%' ESCAPE '\\'  AND IsValid = 1 ORDER BY TimeStamp";
            }
            else
            {
                queryText = "SELECT ConfName, ConfType, ConfValue, TimeStamp FROM Conf_Configurations WHERE ConfName LIKE 'STD%\\_FEEDER\\_%' ESCAPE '\\'  AND IsValid = 1 ORDER BY TimeStamp";
            }

            SelectQuery query = new SelectQuery(queryText);
            string separator = isNetwork ? NETWORK_STR : FEEDER_STR;
            // These lengths must equal the length of the separator chosen above. 5 and 8 are the
            // lengths of _NET_ and _FEEDER_ as written in the LIKE patterns.
            int separatorLength = isNetwork ? 5 : 8;

            _connectionCounter++;
            SQLiteDataAgent agent = new SQLiteDataAgent(ConnectionString);
            try
            {
                agent.OpenConnection();
                using (DbDataReader reader = agent.ExecuteReader(query))
                {
                    while (reader.Read())
                    {
                        string confName = reader.GetString(0);
                        // Names that also contain _CH_ match the pattern too. They are skipped so
                        // that only network- or feeder-level entries are built here.
                        if (confName.Contains("_CH_"))
                        {
                            continue;
                        }

                        string confType = reader.GetString(1);
                        string confValue = reader.IsDBNull(2) ? null : reader.GetString(2);
                        long timeStamp = reader.GetInt64(3);

                        // For example, with separator _NET_, the name STDX_NET_4 splits into STDX
                        // and 4. uint.Parse throws if the remainder is not numeric.
                        int separatorIndex = confName.IndexOf(separator);
                        string standardName = confName.Remove(separatorIndex);
                        string numberText = confName.Substring(separatorIndex + separatorLength);

                        StandardConfigurationEnum standardEnum;
                        FENROBEXType fenrobexType;
                        // As in the channel reader, unknown names fall back to default enum values
                        // without error.
                        Enum.TryParse(standardName, out standardEnum);
                        Enum.TryParse(confType, out fenrobexType);

                        StandardConfiguration standardConfiguration = new StandardConfiguration(standardEnum, fenrobexType);
                        NetworkFeederConfiguration networkFeederConfiguration =
                            new NetworkFeederConfiguration(standardConfiguration, uint.Parse(numberText), isNetwork);

                        ConfigurationValueAndTimes<BaseValue> valueAndTime = new ConfigurationValueAndTimes<BaseValue>(
                            ConfigurationParametersUtils.GetConfigurationValue(fenrobexType, confValue), timeStamp);

                        result.Add(new ConfigurationParamAndValueAndTime(networkFeederConfiguration, valueAndTime));
                    }
                }
            }
            finally
            {
                agent.CloseConnection();
                agent.Dispose();
                _connectionCounter--;
            }

            return result;
        }

        public override ConfigurationParameterAndValueContainer GetAllLastConfiguration()
        {
            ConfigurationParameterAndValueContainer container = new ConfigurationParameterAndValueContainer();
            // The subquery finds, for each name and type, the newest valid TimeStamp. The join
            // keeps the valid rows that have that name and timestamp, so the result gives the
            // current value of each parameter.
            SelectQuery query = new SelectQuery("SELECT C1.ConfName, C1.ConfType, C1.ConfValue FROM Conf_Configurations C1 INNER JOIN (SELECT ConfName,MAX(TimeStamp) AS MaxTimeStamp FROM Conf_Configurations WHERE IsValid = 1 GROUP BY ConfName, ConfType) C2 ON C1.TimeStamp = C2.MaxTimeStamp AND C1.ConfName = C2.ConfName WHERE IsValid = 1");

            _connectionCounter++;
            // The shared lock keeps this read from running while DeleteComponent removes the file.
            // The finally block releases it on every path.
            _SQLiteLock.EnterReadLock();
            try
            {
                using (SQLiteDataAgent agent = new SQLiteDataAgent(ConnectionString))
                {
                    agent.OpenConnection();
                    using (DbDataReader reader = agent.ExecuteReader(query))
                    {
                        while (reader.Read())
                        {
                            string confName = reader.GetString(0);
                            string confType = reader.GetString(1);
                            string confValue = null;
                            // A NULL value column gives a null confValue instead of a cast error
                            // from GetString.
                            if (!DBNull.Value.Equals(reader[2]))
                            {
                                confValue = reader.GetString(2);
                            }

                            FENROBEXType fenrobexType;
                            // Unlike the history readers, this one does not fall back to a default
                            // for an unknown type. It throws and stops the whole load, and the
                            // lock and counter are still restored by finally.
                            if (!Enum.TryParse(confType, out fenrobexType))
                            {
                                throw new NotSupportedException("Not Supported Type : " + confType);
                            }

                            ConfigurationParameterBase parameter = ConfigurationParametersUtils.GetConfigurationBase(fenrobexType, confName);
                            BaseValue value = ConfigurationParametersUtils.GetConfigurationValue(fenrobexType, confValue);
                            container.Add(parameter, value);
                        }
                    }
                }
            }
            finally
            {
                _SQLiteLock.ExitReadLock();
                _connectionCounter--;
            }

            return container;
        }

        public override void RemoveAllConfigurations()
        {
            // Removes every row, including all history, without taking the SQLite lock.
            ScriptQuery query = new ScriptQuery("DELETE FROM Conf_Configurations;");

            _connectionCounter++;
            using (SQLiteDataAgent agent = new SQLiteDataAgent(ConnectionString))
            {
                agent.ExecuteNonQuery(query);
            }
            _connectionCounter--;
        }

        /// <summary>
        /// Only a MappingStatusParameter adds statements. For any other parameter type the query
        /// list stays empty but is still passed to the agent.
        /// </summary>
        protected override void InsertStatusItemIntoMapTable(MappingParameterBase parameter, TableNameAndColumnName tableNameAndColumnName)
        {
            List<ScriptQuery> queries = new List<ScriptQuery>();

            MappingStatusParameter statusParameter = parameter as MappingStatusParameter;
            if (statusParameter != null)
            {
                // The table name is joined into the SQL text, so it must be a valid identifier.
                // Items is the primary key, so each item name can appear once per table.
                ScriptQuery createQuery = new ScriptQuery("CREATE TABLE IF NOT EXISTS " + tableNameAndColumnName.TableName +
                    " (Items nvarchar(100), Status nvarchar(40), AdditionalFields nvarchar, CONSTRAINT PK_" + tableNameAndColumnName.TableName + " PRIMARY KEY (Items)); ");
                queries.Add(createQuery);

                // INSERT OR IGNORE leaves an existing mapping row untouched when the parameter is
                // registered again.
                ScriptQuery mapQuery = new ScriptQuery("INSERT OR IGNORE INTO StatusMapTable(ParameterName, TableType, TableName) VALUES (@prmTableName, @tableType, @tableName)");
                mapQuery.AddParameter("prmTableName", statusParameter.TableName);
                mapQuery.AddParameter("tableType", statusParameter.TableType.ToString());
                mapQuery.AddParameter("tableName", tableNameAndColumnName.TableName);
                queries.Add(mapQuery);
            }

            _connectionCounter++;
            using (DataAgent agent = GetDataAgent())
            {
                agent.ExecuteNonQuery(queries);
            }
            _connectionCounter--;
        }

        /// <summary>
        /// Builds one multi-value insert for all items and returns a copy of the input list.
        /// </summary>
        protected override List<StatusItem> InsertStatusItemsIntoItemsTable(List<StatusItem> statusItemsList, TableNameAndColumnName tableNameAndColumnName)
        {
            List<StatusItem> insertedItems = new List<StatusItem>();
            // An empty input does no database work and returns an empty list.
            if (statusItemsList.Count > 0)
            {
                List<string> itemNames = new List<string>();
                List<string> statuses = new List<string>();
                List<string> additionalFields = new List<string>();
                List<ScriptQuery> queries = new List<ScriptQuery>();

                // The three lists are filled in the same order, so position i in each one belongs
                // to the same StatusItem.
                foreach (StatusItem item in statusItemsList)
                {
                    itemNames.Add(item.ItemName);
                    statuses.Add(item.Status);
                    additionalFields.Add(item.FieldString);
                }

                // INSERT OR IGNORE skips names already present because of the Items primary key.
                // Those items are still included in the returned list, which is just the whole
                // input.
                string insertText = "INSERT OR IGNORE INTO " + tableNameAndColumnName.TableName + "(Items, Status, AdditionalFields) VALUES (@item,@status,@additionalField)";
                insertedItems.AddRange(statusItemsList);

                ScriptQuery insertQuery = new ScriptQuery(insertText);
                insertQuery.AddMultiValueParameter("item", DBDataType.String, 0, itemNames);
                insertQuery.AddMultiValueParameter("status", DBDataType.String, 0, statuses);
                insertQuery.AddMultiValueParameter("additionalField", DBDataType.String, 0, additionalFields);
                queries.Add(insertQuery);

                _connectionCounter++;
                using (SQLiteDataAgent agent = new SQLiteDataAgent(ConnectionString))
                {
                    agent.ExecuteNonQuery(queries);
                }
                _connectionCounter--;
            }
            return insertedItems;
        }

        protected override void DeleteStatusItemInItemsTable(IEnumerable<StatusItem> statusItem, TableNameAndColumnName tableNameAndColumnName)
        {
            // With no names, the method returns before opening a connection.
            List<string> itemNames = statusItem.Select(x => x.ItemName).ToList();
            if (itemNames.Count == 0)
            {
                return;
            }

            // Uses the same multi-value parameter form as the insert, one item name per value.
            // Unlike most methods here, it does not touch _connectionCounter.
            ScriptQuery deleteQuery = new ScriptQuery("DELETE FROM " + tableNameAndColumnName.TableName + " WHERE Items = @item");
            deleteQuery.AddMultiValueParameter("item", DBDataType.String, 0, itemNames);

            using (SQLiteDataAgent agent = new SQLiteDataAgent(ConnectionString))
            {
                agent.ExecuteNonQuery(new List<ScriptQuery> { deleteQuery });
            }
        }

        /// <summary>
        /// Picks a strategy by input size. Below MAX_CONF_NUM_IN_SINGLE_INSERT names, it uses an IN
        /// list with one parameter per name. At that size or above, it loads the names into a
        /// temporary table and joins against it.
        /// </summary>
        protected override List<StatusItem> GetStatusItemsByName(List<string> statusItemsNames, TableNameAndColumnName tableNameAndColumnName)
        {
            int maxItemsInSingleQuery = MAX_CONF_NUM_IN_SINGLE_INSERT;
            List<StatusItem> result = new List<StatusItem>();

            if (statusItemsNames.Count == 0)
            {
                return result;
            }

            if (maxItemsInSingleQuery > statusItemsNames.Count)
            {
                StringBuilder parameterNames = new StringBuilder();
                for (int index = 0; index < statusItemsNames.Count; index++)
                {
                    // For three names this builds @items0,@items1,@items2, and the line below
                    // removes the trailing comma.
                    parameterNames.Append("@items").Append(index).Append(",");
                }
                string inList = parameterNames.Remove(parameterNames.Length - 1, 1).ToString();

                SelectQuery selectQuery = new SelectQuery("SELECT * FROM " + tableNameAndColumnName.TableName + " WHERE Items IN (" + inList + ")");
                for (int index = 0; index < statusItemsNames.Count; index++)
                {
                    // Parameter names are added without the @ prefix, matching the items0, items1,
                    // … placeholders built above.
                    selectQuery.AddParameter("items" + index.ToString(), statusItemsNames[index]);
                }

                _connectionCounter++;
                SQLiteDataAgent agent = new SQLiteDataAgent(ConnectionString);
                agent.OpenConnection();
                try
                {
                    using (DbDataReader reader = agent.ExecuteReader(selectQuery))
                    {
                        // Column positions are looked up once by name, before the loop, because
                        // SELECT * does not fix the column order.
                        int itemsOrdinal = reader.GetOrdinal("Items");
                        int statusOrdinal = reader.GetOrdinal("Status");
                        int additionalFieldsOrdinal = reader.GetOrdinal("AdditionalFields");
                        while (reader.Read())
                        {
                            string itemName = reader.GetString(itemsOrdinal);
                            string status = reader.GetString(statusOrdinal);
                            // AdditionalFields may be NULL and is then passed to StatusItem as
                            // null.
                            string additionalFields = null;
                            if (!DBNull.Value.Equals(reader[additionalFieldsOrdinal]))
                            {
                                additionalFields = reader.GetString(additionalFieldsOrdinal);
                            }
                            result.Add(new StatusItem(itemName, status, additionalFields));
                        }
                    }
                }
                finally
                {
                    agent.CloseConnection();
                    agent.Dispose();
                    _connectionCounter--;
                }
                return result;
            }

            List<ScriptQuery> queries = new List<ScriptQuery>();
            // A temporary table exists only on the connection that created it. That is why
            // creation, filling, the join, the drop and the commit all use this one agent and
            // transaction.
            ScriptQuery query = new ScriptQuery("CREATE TEMP TABLE TempTable(Items nvarchar(100));");
            queries.Add(query);

            query = new ScriptQuery("INSERT INTO TempTable (Items) VALUES (@Items);");
            queries.Add(query);
            query.AddMultiValueParameter("Items", DBDataType.String, 0, statusItemsNames);

            // The join returns an Items column from both tables. GetOrdinal picks one of them, and
            // the join condition makes both hold the same value.
            query = new ScriptQuery("SELECT * FROM " + tableNameAndColumnName.TableName + " INNER JOIN TempTable ON TempTable.Items = " + tableNameAndColumnName.TableName + ".Items");
            queries.Add(query);

            using (SQLiteDataAgent agent = new SQLiteDataAgent(ConnectionString))
            {
                agent.OpenConnection();
                agent.BeginTransaction();
                using (DbDataReader reader = agent.ExecuteReader(queries))
                {
                    int itemsOrdinal = reader.GetOrdinal("Items");
                    int statusOrdinal = reader.GetOrdinal("Status");
                    int additionalFieldsOrdinal = reader.GetOrdinal("AdditionalFields");
                    while (reader.Read())
                    {
                        string itemName = reader.GetString(itemsOrdinal);
                        string status = reader.GetString(statusOrdinal);
                        string additionalFields = null;
                        if (!DBNull.Value.Equals(reader[additionalFieldsOrdinal]))
                        {
                            additionalFields = reader.GetString(additionalFieldsOrdinal);
                        }
                        result.Add(new StatusItem(itemName, status, additionalFields));
                    }
                }

                // The temp table is dropped before commit so that a later CREATE TEMP TABLE
                // TempTable on the same connection does not fail because the name already exists.
                query = new ScriptQuery("DROP TABLE TempTable");
                agent.ExecuteNonQuery(query);
                agent.CommitTransaction();
            }

            return result;
        }

        protected override int GetStatusItemsNumberWithSpecificExtension(string fileExtension, TableNameAndColumnName tableNameAndColumnName)
        {
            int count = 0;
            // The pattern %ext counts names that end with the extension. For example, .txt becomes
            // %.txt. Any % or _ in the extension also acts as a wildcard, and SQLite's LIKE
            // ignores ASCII case by default.
            SelectQuery query = new SelectQuery("SELECT COUNT(*) FROM " + tableNameAndColumnName.TableName + " WHERE Items LIKE @pattern");
            query.AddParameter("pattern", "%" + fileExtension);

            using (SQLiteDataAgent agent = new SQLiteDataAgent(ConnectionString))
            {
                agent.OpenConnection();
                using (DbDataReader reader = agent.ExecuteReader(query))
                {
                    if (reader.Read())
                    {
                        // COUNT(*) always yields one row, so count is set whenever the query
                        // succeeds.
                        count = reader.GetInt32(0);
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// Returns the input names that have no row in the status table. EXCEPT removes duplicates,
        /// so a name repeated in the input appears at most once, and the row order is not defined
        /// by the query.
        /// </summary>
        protected override List<string> GetItemsThatDoNotExist(List<string> statusItemsList, TableNameAndColumnName tableNameAndColumnName)
        {
            List<string> missingItems = new List<string>();
            if (statusItemsList.Count > 0)
            {
                List<ScriptQuery> queries = new List<ScriptQuery>();
                ScriptQuery query = new ScriptQuery("CREATE TEMP TABLE StatusTemp(Items nvarchar(100)); ");
                queries.Add(query);

                // The input list is copied, so the caller's list is not passed into the query.
                List<string> itemNames = new List<string>(statusItemsList);
                query = new ScriptQuery("INSERT INTO StatusTemp VALUES (@itemName)");
                query.AddMultiValueParameter("itemName", DBDataType.String, 0, itemNames);
                queries.Add(query);

                // SELECT * on StatusTemp returns its single Items column, matching the one column
                // on the right side of EXCEPT.
                query = new ScriptQuery("SELECT * FROM StatusTemp EXCEPT SELECT Items FROM " + tableNameAndColumnName.TableName);
                queries.Add(query);

                _connectionCounter++;
                SQLiteDataAgent agent = new SQLiteDataAgent(ConnectionString);
                agent.OpenConnection();
                agent.BeginTransaction();
                try
                {
                    using (DbDataReader reader = agent.ExecuteReader(queries))
                    {
                        while (reader.Read())
                        {
                            missingItems.Add(reader.GetString(0));
                        }
                    }

                    // The temp table is dropped on the same connection so that the next call can
                    // create StatusTemp again.
                    query = new ScriptQuery("DROP TABLE StatusTemp");
                    agent.ExecuteNonQuery(query);
                }
                finally
                {
                    // The commit runs in finally, so it also runs after a failed read. The
                    // connection is then closed and the counter restored.
                    agent.CommitTransaction();
                    agent.CloseConnection();
                    agent.Dispose();
                    _connectionCounter--;
                }
            }
            return missingItems;
        }

        /// <summary>
        /// Works like the name-only overload but returns the caller's StatusItem objects for the
        /// missing names.
        /// </summary>
        protected override List<StatusItem> GetItemsThatDoNotExist(List<StatusItem> statusItemsList, TableNameAndColumnName tableNameAndColumnName)
        {
            List<StatusItem> missingItems = new List<StatusItem>();
            if (statusItemsList.Count > 0)
            {
                Dictionary<string, StatusItem> itemsByName = new Dictionary<string, StatusItem>();
                foreach (StatusItem item in statusItemsList)
                {
                    // Dictionary.Add throws ArgumentException on a repeated ItemName, before any
                    // database work starts, so input names must be unique.
                    itemsByName.Add(item.ItemName, item);
                }

                List<ScriptQuery> queries = new List<ScriptQuery>();
                ScriptQuery query = new ScriptQuery("CREATE TEMP TABLE StatusTemp(Items nvarchar(100)); ");
                queries.Add(query);

                List<string> itemNames = new List<string>();
                foreach (StatusItem item in statusItemsList)
                {
                    itemNames.Add(item.ItemName);
                }
                query = new ScriptQuery("INSERT INTO StatusTemp VALUES (@itemName)");
                query.AddMultiValueParameter("itemName", DBDataType.String, 0, itemNames);
                queries.Add(query);

                query = new ScriptQuery("SELECT * FROM StatusTemp EXCEPT SELECT Items FROM " + tableNameAndColumnName.TableName);
                queries.Add(query);

                _connectionCounter++;
                SQLiteDataAgent agent = new SQLiteDataAgent(ConnectionString);
                agent.OpenConnection();
                agent.BeginTransaction();
                try
                {
                    using (DbDataReader reader = agent.ExecuteReader(queries))
                    {
                        while (reader.Read())
                        {
                            string itemName = reader.GetString(0);
                            // Each name returned by EXCEPT came from the input, so the lookup
                            // finds the original StatusItem object.
                            missingItems.Add(itemsByName[itemName]);
                        }
                    }

                    query = new ScriptQuery("DROP TABLE StatusTemp");
                    agent.ExecuteNonQuery(query);
                }
                finally
                {
                    agent.CommitTransaction();
                    agent.CloseConnection();
                    agent.Dispose();
                    _connectionCounter--;
                }
            }
            return missingItems;
        }

        protected override void ClearStatusItemTable(TableNameAndColumnName tableNameAndColumnName)
        {
            // Empties the table but keeps the table and its StatusMapTable entry, so later inserts
            // can still use it.
            ScriptQuery query = new ScriptQuery("DELETE FROM " + tableNameAndColumnName.TableName);

            _connectionCounter++;
            using (SQLiteDataAgent agent = new SQLiteDataAgent(ConnectionString))
            {
                agent.ExecuteNonQuery(query);
            }
            _connectionCounter--;
        }
    }
}
