/*
 * Implements the component data layer against Microsoft SQL Server. It reads configuration history
 * from Conf_Configurations and splits each row's name into a standard configuration plus a
 * channel, network or feeder number. It creates, fills, queries and truncates per-parameter status
 * item tables that are registered in StatusMapTable. It also loads the status and binary table
 * mappings into caches kept by the base class. Each method builds its own SqlDataAgent over
 * ConnectionString and closes or disposes it before returning, so no connection is held between
 * calls. A status table must be created through InsertStatusItemIntoMapTable before the other
 * status methods can use it, because that call creates the table with Items as its primary key.
 */
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.Events;
using FENROBEX.Data.File;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    public partial class PQSSQLComponentDAL : FENROBEXLocalComponentDAL
    {
        private const string _SQLParamName = "DA";

        private const int MINIMUM_INSERTS_FOR_BULK = 300;
        private const int MAX_NUM_OF_ROWS_TO_DELETE_IN_BULK = 100;
        private object _insertBinaryDataLock = new object();
        private object _insertHistoricalDataLock = new object();
        private object _insertEventLock = new object();

        /// <summary>
        /// Fixes the database type to MSSQL and passes the connection string on to the base class.
        /// </summary>
        public PQSSQLComponentDAL(string connectionString)
            : base(FENROBEX.Data.Configurations.Enums.DataBaseType.MSSQL, connectionString)
        {
            
        }

        #region Override

        /// <summary>
        /// Drops the whole database named by the connection string's Initial Catalog, working
        /// through a second connection to master.
        /// </summary>
        public override void DeleteComponent(string dbFolder)
        {
            SqlConnectionStringBuilder connectionString = new SqlConnectionStringBuilder(ConnectionString);

            // Brackets make the catalog a delimited identifier, and doubling any closing bracket
            // keeps a name like a]b intact: it becomes [a]]b].
            string quotedCatalog = "[" + connectionString.InitialCatalog.ToString().Replace("]", "]]") + "]";

            StringBuilder queryStr = new StringBuilder();
            // SINGLE_USER WITH ROLLBACK IMMEDIATE rolls back and disconnects every other session,
            // so DROP DATABASE is not blocked by open connections to the catalog.
            queryStr.Append("ALTER DATABASE " + quotedCatalog + " SET SINGLE_USER WITH ROLLBACK IMMEDIATE; ");
            queryStr.Append("DROP DATABASE " + quotedCatalog + ";");

            // The catalog name was captured above, before this change; the connection now targets
            // master because a database cannot be dropped from a session that is using it.
            connectionString.InitialCatalog = "master";

            ScriptQuery query = new ScriptQuery(queryStr.ToString());
            using (SqlDataAgent dataAgent = new SqlDataAgent(connectionString.ToString()))
            {
                // ALTER DATABASE and DROP DATABASE are not allowed inside a user transaction, so
                // the script runs without one.
                dataAgent.ExecuteNonQueryWithoutTransaction(query);
            }
        }

        /// <summary>
        /// Each call returns a new agent over ConnectionString, so the base class never shares an
        /// agent between operations.
        /// </summary>
        protected override DataAgent GetDataAgent()
        {
            return new SqlDataAgent(ConnectionString);
        }

        /// <summary>
        /// Loads every StatusMapTable row into _statusCache, keyed by the mapping parameter built
        /// from the row's name and type. It also counts the rows that share a table name in
        /// _tableNumberOfColumnsStatusCache.
        /// </summary>
        protected override void BuildStatusCache()
        {
            StringBuilder queryStr = new StringBuilder();
            queryStr.Append("SELECT ParameterName, TableType, TableName FROM StatusMapTable");

            SelectQuery query = new SelectQuery(queryStr.ToString());
            SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString);
            try
            {
                dataAgent.OpenConnection();
                using (DbDataReader dataReader = dataAgent.ExecuteReader(query))
                {
                    while (dataReader.Read())
                    {
                        TableType tableType;
                        // The column part of a status mapping stays empty; only the table name
                        // read from column 2 is stored.
                        string tableName = string.Empty;

                        string paramName = dataReader.GetString(0);
                        string tableTypeStr = dataReader.GetString(1);
                        string tableNameStr = dataReader.GetString(2);
                        // A TableType string that is not a member of the enum aborts the whole
                        // load. Rows read before it remain in the caches.
                        if (!Enum.TryParse(tableTypeStr, out tableType))
                        {
                            throw new ArgumentException("Wrong Enum");
                        }

                        MappingParameterBase parameter = GetParameter(tableType, ParameterAttribute.None, paramName, -1);

                        TableNameAndColumnName tableNameAndColumnName = new TableNameAndColumnName(tableNameStr, tableName);

                        _statusCache.Add(parameter, tableNameAndColumnName);

                        // TryGetValue leaves counter at 0 for a table it has not seen. For
                        // example, two rows naming table T store 1 and then 2.
                        int counter;
                        _tableNumberOfColumnsStatusCache.TryGetValue(tableNameStr, out counter);
                        counter++;
                        _tableNumberOfColumnsStatusCache[tableNameStr] = counter;
                    }
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                // The finally block closes the connection whether the read finishes or throws.
                dataAgent.CloseConnection();
            }
        }

        public override ConfigurationParameterAndValue GetConfiguration(ConfigurationParameterBase confName, long timeStamp)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns every valid channel configuration row in ascending TimeStamp order. A name that
        /// was saved several times appears once per saved row, and later entries in the list are
        /// newer.
        /// </summary>
        public override List<ConfigurationParamAndValueAndTime> GetAllChannelConfiguration()
        {
            List<ConfigurationParamAndValueAndTime> configs = new List<ConfigurationParamAndValueAndTime>();

            StringBuilder queryStr = new StringBuilder();
            queryStr.Append("SELECT ConfName, ConfType, ConfValue, TimeStamp FROM Conf_Configurations");
            // In LIKE, a bare _ matches any single character, so [_] is used to match a literal
            // underscore. The pattern therefore selects names that start with STD or MULTI_STD and
            // contain _CH_.
            queryStr.Append(" WHERE (ConfName LIKE 'STD%[_]CH[_]%' OR ConfName LIKE 'MULTI_STD%[_]CH[_]%') AND IsValid = 1");
            queryStr.Append(" ORDER BY TimeStamp");

            SelectQuery query = new SelectQuery(queryStr.ToString());
            SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString);
            try
            {
                dataAgent.OpenConnection();
                using (DbDataReader dataReader = dataAgent.ExecuteReader(query))
                {
                    string confName = string.Empty;
                    string confType = string.Empty;
                    string confValue = string.Empty;

                    while (dataReader.Read())
                    {
                        confName = dataReader.GetString(0);
                        confType = dataReader.GetString(1);
                        confValue = dataReader.IsDBNull(2) ? null : dataReader.GetString(2);
                        long timeStamp = dataReader.GetInt64(3);

                        StandardConfigurationEnum standardConf;
                        FENROBEXType confTypeEnum;

                        // Splitting the confName to Std Conf String and the Channel number
                        int pos = confName.IndexOf("_CH_");
                        // Example: for "STD_A_CH_12", IndexOf gives 5, Remove(5) leaves "STD_A",
                        // and the substring starting at index 9 with length 11-5-4=2 is "12".
                        // IndexOf finds the first _CH_ in the name.
                        string standardConfStr = confName.Remove(pos);
                        string channelStr = confName.Substring(pos + 4, confName.Length - pos - 4);

                        // The results of these parses are not checked. A string that does not
                        // parse leaves the enum at its default (zero) value, and the row is still
                        // added.
                        Enum.TryParse(standardConfStr, out standardConf);
                        Enum.TryParse(confType, out confTypeEnum);

                        StandardConfiguration standardConfiguration = new StandardConfiguration(standardConf, confTypeEnum);
                        // A channel suffix that is not a non-negative integer makes uint.Parse
                        // throw, and that ends the whole read.
                        uint ch = uint.Parse(channelStr);
                        ChannelConfiguration channelConf = new ChannelConfiguration(standardConfiguration, ch);

                        ConfigurationValueAndTimes<BaseValue> value = new ConfigurationValueAndTimes<BaseValue>(ConfigurationParametersUtils.GetConfigurationValue(confTypeEnum, confValue), timeStamp);
                        ConfigurationParamAndValueAndTime channelConfigs = new ConfigurationParamAndValueAndTime(channelConf, value);
                        configs.Add(channelConfigs);
                    }
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                dataAgent.CloseConnection();
            }
            return configs;
        }

        /// <summary>
        /// Same decoding as GetAllChannelConfiguration, but for network-scoped or feeder-scoped
        /// rows, chosen by isNetwork. Rows come back in ascending TimeStamp order.
        /// </summary>
        public override List<ConfigurationParamAndValueAndTime> GetAllNetworkOrFeederConfiguration(bool isNetwork)
        {
            List<ConfigurationParamAndValueAndTime> configs = new List<ConfigurationParamAndValueAndTime>();

            string queryStr;
            if (isNetwork)
            {
                queryStr = "SELECT ConfName, ConfType, ConfValue, TimeStamp FROM Conf_Configurations" +
                           " WHERE ConfName LIKE 'STD%[_]NET[_]%' AND IsValid = 1 ORDER BY TimeStamp";
            }
            else
            {

                queryStr = "SELECT ConfName, ConfType, ConfValue, TimeStamp FROM Conf_Configurations" +
                           " WHERE ConfName LIKE 'STD%[_]FEEDER[_]%' AND IsValid = 1 ORDER BY TimeStamp";
            }

            SelectQuery query = new SelectQuery(queryStr.ToString());
            // _connectionCounter is raised while this method's agent exists, and it is lowered
            // again in the finally block even when the read throws.
            ++_connectionCounter;
            SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString);
            try
            {
                dataAgent.OpenConnection();
                using (DbDataReader dataReader = dataAgent.ExecuteReader(query))
                {
                    string confName = string.Empty;
                    string confType = string.Empty;
                    string confValue = string.Empty;

                    if (isNetwork)
                    {
                        while (dataReader.Read())
                        {
                            confName = dataReader.GetString(0);
                            // The LIKE pattern can also match names that carry a channel marker,
                            // so those rows are skipped here; they belong to
                            // GetAllChannelConfiguration.
                            if (confName.Contains("_CH_"))
                                continue;
                            confType = dataReader.GetString(1);
                            confValue = dataReader.IsDBNull(2) ? null : dataReader.GetString(2);
                            long timeStamp = dataReader.GetInt64(3);

                            StandardConfigurationEnum standardConf;
                            FENROBEXType confTypeEnum;

                            // Splitting the confName to Std Conf String and the Channel number
                            int pos = confName.IndexOf(NETWORK_STR);
                            string standardConfStr = confName.Remove(pos);
                            // The number is the text that starts five characters after the
                            // position where NETWORK_STR begins, up to the end of the name. Any
                            // non-numeric remainder makes uint.Parse throw.
                            string channelStr = confName.Substring(pos + 5,
                                                confName.Length - pos - 5);

                            Enum.TryParse(standardConfStr, out standardConf);
                            Enum.TryParse(confType, out confTypeEnum);

                            StandardConfiguration standardConfiguration = new StandardConfiguration(standardConf, confTypeEnum);
                            uint ch = uint.Parse(channelStr);
                            // The third argument records that this entry came from the network
                            // query. The feeder branch passes false.
                            NetworkFeederConfiguration channelConf = new NetworkFeederConfiguration(standardConfiguration, ch, true);

                            ConfigurationValueAndTimes<BaseValue> value = new ConfigurationValueAndTimes<BaseValue>(ConfigurationParametersUtils.GetConfigurationValue(confTypeEnum, confValue), timeStamp);
                            ConfigurationParamAndValueAndTime channelConfigs = new ConfigurationParamAndValueAndTime(channelConf, value);
                            configs.Add(channelConfigs);
                        }
                    }
                    else
                    {
                        while (dataReader.Read())
                        {
                            confName = dataReader.GetString(0);
                            if (confName.Contains("_CH_"))
                                continue;
                            confType = dataReader.GetString(1);
                            confValue = dataReader.IsDBNull(2) ? null : dataReader.GetString(2);
                            long timeStamp = dataReader.GetInt64(3);

                            StandardConfigurationEnum standardConf;
                            FENROBEXType confTypeEnum;

                            // Splitting the confName to Std Conf String and the Channel number
                            int pos = confName.IndexOf(FEEDER_STR);
                            string standardConfStr = confName.Remove(pos);
                            // The feeder number is the text that starts eight characters after the
                            // position where FEEDER_STR begins, up to the end of the name.
                            string channelStr = confName.Substring(pos + 8,
                                                confName.Length - pos - 8);

                            Enum.TryParse(standardConfStr, out standardConf);
                            Enum.TryParse(confType, out confTypeEnum);

                            StandardConfiguration standardConfiguration = new StandardConfiguration(standardConf, confTypeEnum);
                            uint ch = uint.Parse(channelStr);
                            NetworkFeederConfiguration channelConf = new NetworkFeederConfiguration(standardConfiguration, ch, false);

                            ConfigurationValueAndTimes<BaseValue> value = new ConfigurationValueAndTimes<BaseValue>(ConfigurationParametersUtils.GetConfigurationValue(confTypeEnum, confValue), timeStamp);
                            ConfigurationParamAndValueAndTime channelConfigs = new ConfigurationParamAndValueAndTime(channelConf, value);
                            configs.Add(channelConfigs);
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                dataAgent.CloseConnection();
                // The agent is both closed and disposed here, and then the counter raised before
                // the try is lowered.
                dataAgent.Dispose();
                --_connectionCounter;
            }
            return configs;
        }

        /// <summary>
        /// Returns the newest valid value for each configuration name. It also records whether the
        /// database could be reached.
        /// </summary>
        public override ConfigurationParameterAndValueContainer GetAllLastConfiguration()
        {
            ConfigurationParameterAndValueContainer containerConfigs = new ConfigurationParameterAndValueContainer();

            StringBuilder queryStr = new StringBuilder();
            queryStr.Append("SELECT C1.ConfName, C1.ConfType, C1.ConfValue FROM Conf_Configurations C1 INNER JOIN");
            // The subquery takes the highest valid TimeStamp per name. Example: valid rows for X
            // at 10 and 20 and an invalid row at 30 give 20, so the row at 20 is returned.
            queryStr.Append(" (SELECT ConfName,MAX(TimeStamp) AS MaxTimeStamp FROM Conf_Configurations WHERE IsValid = 1");
            // The outer IsValid = 1 filter keeps an invalid row that happens to share the chosen
            // timestamp out of the result.
            queryStr.Append(" GROUP BY ConfName, ConfType) C2 ON C1.TimeStamp = C2.MaxTimeStamp AND C1.ConfName = C2.ConfName WHERE IsValid = 1");

            SelectQuery query = new SelectQuery(queryStr.ToString());
            SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString);
            try
            {
                dataAgent.OpenConnection();

                using (DbDataReader dataReader = dataAgent.ExecuteReader(query))
                {
                    while (dataReader.Read())
                    {
                        try
                        {
                            string confName = dataReader.GetString(0);
                            string confType = dataReader.GetString(1);
                            string confValue = null;
                            // A NULL ConfValue stays null and is passed as null to
                            // GetConfigurationValue.
                            if (!DBNull.Value.Equals(dataReader[2]))
                            {
                                confValue = dataReader.GetString(2);
                            }

                            FENROBEXType confTypeEnum;
                            // A type string that is not a member of FENROBEXType stops the whole
                            // read with NotSupportedException.
                            if (!Enum.TryParse(confType, out confTypeEnum))
                            {
                                throw new NotSupportedException("Not Supported Type : " + confTypeEnum.ToString());
                            }

                            ConfigurationParameterBase configName = ConfigurationParametersUtils.GetConfigurationBase(confTypeEnum, confName);

                            BaseValue conf = ConfigurationParametersUtils.GetConfigurationValue(confTypeEnum, confValue);

                            containerConfigs.Add(configName, conf);
                        }
                        catch
                        {
                            throw;
                        }
                    }
                }

                // The status is set to Connected only after every row has been read. It is set to NotConnected
                // only when opening the connection fails. Other errors leave the status unchanged.
                this._connectionStatus = FENROBEX.Data.Common.Statuses.DataBaseStatus.Connected;
            }
            catch (DataAgent.OpenConnectionException)
            {
                this._connectionStatus = FENROBEX.Data.Common.Statuses.DataBaseStatus.NotConnected;
                throw;
            }
            catch
            {
                throw;
            }
            finally
            {
                dataAgent.CloseConnection();
            }
            return containerConfigs;
        }

        /// <summary>
        /// TRUNCATE removes every configuration row, including history and invalid rows. The GetAll
        /// methods above then return nothing until new rows are written.
        /// </summary>
        public override void RemoveAllConfigurations()
        {
            StringBuilder queryStr = new StringBuilder();
            queryStr.Append("TRUNCATE TABLE Conf_Configurations;");

            ScriptQuery query = new ScriptQuery(queryStr.ToString());
            using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Inserts each item with its own parameterized INSERT, all over one agent. It returns only
        /// the items whose insert succeeded.
        /// </summary>
        protected override List<StatusItem> InsertStatusItemsIntoItemsTable(List<StatusItem> statusItemsList, TableNameAndColumnName tableNameAndColumnName)
        {
            List<StatusItem> statusItemSuccessfulList = new List<StatusItem>();
            // The table name is joined into the SQL text because identifiers cannot be bound as
            // parameters; only the values use parameters.
            string qryStr = "INSERT INTO " + tableNameAndColumnName.TableName +
                            "(Items, Status, AdditionalFields) VALUES (@statusItemName, @statusItemStatus, @AdditionalFields)";

            using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
            {
                foreach (StatusItem statusItem in statusItemsList)
                {
                    // A fresh query for each item keeps that item's three parameters apart from
                    // those of the previous item.
                    ScriptQuery query = new ScriptQuery(qryStr.ToString());
                    query.AddParameter("statusItemName", statusItem.ItemName);
                    query.AddParameter("statusItemStatus", statusItem.Status);
                    query.AddParameter("AdditionalFields", statusItem.FieldString);
                    try
                    {
                        dataAgent.ExecuteNonQuery(query);
                        // Items is the table's primary key, so inserting an existing name fails.
                        // That item is then left out of the returned list and the loop goes on
                        // with the next one.
                        statusItemSuccessfulList.Add(statusItem);
                    }
                    catch
                    {
                        //duplicate insert is a valid scenario.
                    }
                }
            }

            return (statusItemSuccessfulList);
        }

        /// <summary>
        /// Deletes the listed items with one IN statement whose values are written as quoted
        /// literals.
        /// </summary>
        protected override void DeleteStatusItemInItemsTable(IEnumerable<StatusItem> statusItem, TableNameAndColumnName tableNameAndColumnName)
        {
            // Null names become empty strings, and single quotes are doubled. For example, the
            // names a and O'b give 'a','O''b'.
            IEnumerable<string> list = statusItem.Select(x => (x.ItemName ?? string.Empty).Replace("'", "''"));
            StringBuilder itemsToDeleteStr = new StringBuilder(String.Join("','", list));
            itemsToDeleteStr.Insert(0, "'");
            // With no items, the list becomes just '' and the statement only matches an item whose
            // name is empty.
            itemsToDeleteStr.Append("'");

            string query = "DELETE FROM " + tableNameAndColumnName.TableName + " WHERE Items IN (" + itemsToDeleteStr + ")";

            ScriptQuery queryToExecute = new ScriptQuery(query);
            using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQuery(queryToExecute);
            }
        }

        /// <summary>
        /// For a MappingStatusParameter, sends one batch that creates the items table and registers
        /// it in StatusMapTable. The batch does this only when no map row already has that
        /// ParameterName, so calling it again does nothing.
        /// </summary>
        protected override void InsertStatusItemIntoMapTable(MappingParameterBase parameter, TableNameAndColumnName tableNameAndColumnName)
        {
            ScriptQuery query = null;
            StringBuilder queryStr = new StringBuilder();

            if (parameter is MappingStatusParameter)
            {
                MappingStatusParameter statusParameter = parameter as MappingStatusParameter;

                queryStr.Append("IF NOT EXISTS (SELECT * FROM StatusMapTable WHERE ParameterName = @tableName)");
                queryStr.Append(" BEGIN ");
                // The table has Items as its primary key, and that key is what turns a duplicate
                // insert into the failure that InsertStatusItemsIntoItemsTable skips.
                queryStr.Append("CREATE TABLE " + tableNameAndColumnName.TableName + " (Items nvarchar(100), Status nvarchar(40), AdditionalFields nvarchar(MAX), " +
                                "CONSTRAINT PK_" + tableNameAndColumnName.TableName + " PRIMARY KEY (Items))");
                queryStr.Append("INSERT INTO StatusMapTable(ParameterName, TableType, TableName) VALUES (@tableName,@tableType,@tableName2);");
                queryStr.Append(" END ");

                query = new ScriptQuery(queryStr.ToString());
                // The existence check and the stored ParameterName use the parameter's TableName.
                // The created table and the stored TableName use tableNameAndColumnName.TableName.
                query.AddParameter("tableName", statusParameter.TableName);
                query.AddParameter("tableType", statusParameter.TableType.ToString());
                query.AddParameter("tableName2", tableNameAndColumnName.TableName);
            }

            using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Returns the stored rows for the requested names that exist in the table. Names with no
        /// row are simply absent from the result.
        /// </summary>
        protected override List<StatusItem> GetStatusItemsByName(List<string> statusItemsNames, TableNameAndColumnName tableNameAndColumnName)
        {
            List<StatusItem> statusItemsList = new List<StatusItem>();
            string valuesToSent = string.Empty;
            foreach (string s in statusItemsNames)
            {
                // Builds one comma-separated string with quotes doubled, for example "a,b" from a
                // and b. It is passed as a literal to dbo.SplitCollectionToRows.
                valuesToSent = valuesToSent + (s ?? string.Empty).Replace("'", "''") + ",";
            }
            // statusItemsNames must not be empty. With no names the string is empty, and Substring
            // with length -1 throws ArgumentOutOfRangeException.
            valuesToSent = valuesToSent.Substring(0, valuesToSent.Length - 1);

            StringBuilder queryStr = new StringBuilder();

            queryStr.Append("SELECT * FROM " + tableNameAndColumnName.TableName + " WHERE Items IN " +
                "(SELECT * FROM dbo.SplitCollectionToRows('" + valuesToSent +"') INTERSECT SELECT Items FROM " + tableNameAndColumnName.TableName + ")");

            SelectQuery query = new SelectQuery(queryStr.ToString());
            using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                using (DbDataReader dataReader = dataAgent.ExecuteReader(query))
                {
                    // Looking ordinals up by column name before reading means the method does not
                    // depend on the column order returned by SELECT *.
                    int itemsOrdinal = dataReader.GetOrdinal("Items");
                    int statusOrdinal = dataReader.GetOrdinal("Status");
                    int additionalFieldsOrdinal = dataReader.GetOrdinal("AdditionalFields");
                    while (dataReader.Read())
                    {
                        string statusItemName = dataReader.GetString(itemsOrdinal);
                        string statusItemStatus = dataReader.GetString(statusOrdinal);
                        string statusItemAdditionalFields = null;
                        // A NULL AdditionalFields becomes a null field string on the StatusItem.
                        if (!DBNull.Value.Equals(dataReader[additionalFieldsOrdinal]))
                        {
                            statusItemAdditionalFields = dataReader.GetString(additionalFieldsOrdinal);
                        }
                        StatusItem statusItem = new StatusItem(statusItemName, statusItemStatus, statusItemAdditionalFields);
                        statusItemsList.Add(statusItem);
                    }
                }
            }
            return statusItemsList;
        }

        /// <summary>
        /// Returns the requested names that have no row in the table. The list is built the same
        /// way as in GetStatusItemsByName, so it must also be non-empty.
        /// </summary>
        protected override List<string> GetItemsThatDoNotExist(List<string> statusItemsList, TableNameAndColumnName tableNameAndColumnName)
        {
            List<string> itemsNotExistListReturn = new List<string>();
            
            string valuesToSent = string.Empty;
            foreach (string s in statusItemsList)
            {
                valuesToSent = valuesToSent + (s ?? string.Empty).Replace("'", "''") + ",";
            }
            valuesToSent = valuesToSent.Substring(0, valuesToSent.Length - 1);

            StringBuilder queryStr = new StringBuilder();

            // EXCEPT returns distinct values from the left side, so a name requested twice and
            // missing from the table comes back once.
            queryStr.Append("SELECT * FROM dbo.SplitCollectionToRows('" + valuesToSent + "') EXCEPT SELECT Items FROM " + tableNameAndColumnName.TableName);

            SelectQuery query = new SelectQuery(queryStr.ToString());
            SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString);
            dataAgent.OpenConnection();
            try
            {
                using (DbDataReader dataReader = dataAgent.ExecuteReader(query))
                {
                    string itemName = string.Empty;
                    // The rows come from the split function's output, so the code reads its Value
                    // column rather than Items.
                    int itemsOrdinal = dataReader.GetOrdinal("Value");
                    while (dataReader.Read())
                    {
                        itemName = dataReader.GetString(itemsOrdinal);
                        itemsNotExistListReturn.Add(itemName);
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                dataAgent.CloseConnection();
            }
            return itemsNotExistListReturn;
        }

        /// <summary>
        /// Returns the original StatusItem objects whose names have no row in the table. An empty
        /// input returns an empty list without touching the database.
        /// </summary>
        protected override List<StatusItem> GetItemsThatDoNotExist(List<StatusItem> statusItemsList, TableNameAndColumnName tableNameAndColumnName)
        {
            List<StatusItem> itemsNotExistListReturn = new List<StatusItem>();

            if(statusItemsList.Count > 0)
            {
                Dictionary<string, StatusItem> dictionary = new Dictionary<string, StatusItem>();

                foreach (var statusList in statusItemsList)
                {
                    // Each input name must be unique and not null. Dictionary.Add throws on a
                    // duplicate key or a null key.
                    dictionary.Add(statusList.ItemName, statusList);
                }

                List<ScriptQuery> queries = new List<ScriptQuery>();

                // COLLATE DATABASE_DEFAULT gives the temp column the current database's collation
                // instead of tempdb's. Without it, the EXCEPT below could fail with a collation
                // conflict.
                ScriptQuery query0 = new ScriptQuery("CREATE TABLE #StatusTemp(Items nvarchar(100) COLLATE DATABASE_DEFAULT); ");
                queries.Add(query0);

                List<string> keysList = new List<string>();
                foreach (StatusItem statusItem in statusItemsList)
                {
                    keysList.Add(statusItem.ItemName);
                }

                string queryTempInertionStr = "INSERT INTO #StatusTemp VALUES (@itemName)";
                ScriptQuery queryTempInertion = new ScriptQuery(queryTempInertionStr);
                // keysList is bound as the multi-value @itemName parameter, so the temp table
                // receives every input name.
                queryTempInertion.AddMultiValueParameter("itemName", DBDataType.String, 0, keysList);
                queries.Add(queryTempInertion);

                string queryStr = "SELECT * FROM #StatusTemp EXCEPT SELECT Items FROM " + tableNameAndColumnName.TableName;

                ScriptQuery query = new ScriptQuery(queryStr);
                queries.Add(query);

                ++_connectionCounter;
                SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString);
                // A #temp table exists only in the session that created it. That is why all of
                // these queries run as one batch on one opened connection, inside a single
                // transaction.
                dataAgent.OpenConnection();
                dataAgent.BeginTransaction();
                try
                {
                    using (DbDataReader dataReader = dataAgent.ExecuteReader(queries))
                    {
                        string itemName = string.Empty;
                        while (dataReader.Read())
                        {
                            itemName = dataReader.GetString(0);
                            // EXCEPT returns names taken from the temp table, so every returned
                            // name is a dictionary key. The lookup maps it back to the caller's
                            // StatusItem.
                            StatusItem item = dictionary[itemName];
                            itemsNotExistListReturn.Add(item);
                        }
                    }

                    // The temp table is dropped on the same connection, before the transaction is
                    // committed in the finally block.
                    query = new ScriptQuery("DROP TABLE #StatusTemp");
                    dataAgent.ExecuteNonQuery(query);

                }
                catch (Exception e)
                {
                    throw e;
                }
                finally
                {
                    dataAgent.CommitTransaction();
                    dataAgent.CloseConnection();
                    dataAgent.Dispose();
                    --_connectionCounter;
                }
            }
            return itemsNotExistListReturn;
        }

        /// <summary>
        /// Empties one status items table. The table and its StatusMapTable registration are kept.
        /// </summary>
        protected override void ClearStatusItemTable(TableNameAndColumnName tableNameAndColumnName)
        {
            StringBuilder queryStr = new StringBuilder();
            queryStr.Append("TRUNCATE TABLE " + tableNameAndColumnName.TableName);

            ScriptQuery query = new ScriptQuery(queryStr.ToString());
            ++_connectionCounter;
            using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQuery(query);
            }
            --_connectionCounter;
        }

        /// <summary>
        /// Sends one batch with a TRUNCATE for each parameter's table. For example, tables T1 and
        /// T2 give "TRUNCATE TABLE T1; TRUNCATE TABLE T2; ".
        /// </summary>
        public override void ClearStatusItemTables(List<MappingStatusParameter> mappingStatusParameterList)
        {
            string queryStr = string.Empty;

            foreach (MappingStatusParameter statusParameter in mappingStatusParameterList)
            {
                queryStr += "TRUNCATE TABLE " + statusParameter.TableName + "; ";
            }

            ScriptQuery query = new ScriptQuery(queryStr.ToString());
            ++_connectionCounter;
            using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQuery(query);
            } 
            --_connectionCounter;
        }

        /// <summary>
        /// Maps each binary data channel number to its table and column in _binariesCache. It also
        /// counts how many channels each table holds in _tableNumberOfColumnsBinaryCache.
        /// </summary>
        protected override void BuildBinariesCache()
        {
            StringBuilder queryStr = new StringBuilder();
            queryStr.Append("SELECT Channel, TableName, ColumnName FROM Binary_DataChannelMapping");

            SelectQuery query = new SelectQuery(queryStr.ToString());
            SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString);
            int counter = 0;
            try
            {
                dataAgent.OpenConnection();
                using (DbDataReader dataReader = dataAgent.ExecuteReader(query))
                {
                    while (dataReader.Read())
                    {
                        int chOrdinal = dataReader.GetOrdinal("Channel");
                        int tableOrdinal = dataReader.GetOrdinal("TableName");
                        int colOrdinal = dataReader.GetOrdinal("ColumnName");
                        
                        int ch = dataReader.GetInt32(chOrdinal);
                        string tableName = dataReader.GetString(tableOrdinal);
                        string column = dataReader.GetString(colOrdinal);

                        // The stored int is cast to uint without a range check, so a negative
                        // value such as -1 becomes 4294967295.
                        uint channel = (uint)ch;
                        TableNameAndColumnName tableNameAndColumnName = new TableNameAndColumnName(tableName, column);

                        _binariesCache.Add(channel, tableNameAndColumnName);
                        // The first channel seen for a table stores 1, and each later one adds 1.
                        // For example, three channels mapped to table T leave a count of 3.
                        if (_tableNumberOfColumnsBinaryCache.TryGetValue(tableName, out counter))
                        {
                            _tableNumberOfColumnsBinaryCache[tableName]++;
                        }
                        else
                        {
                            counter = 1;
                            _tableNumberOfColumnsBinaryCache.Add(tableName, counter);
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                dataAgent.CloseConnection();
            }
        }
        #endregion
    }
}
