/*
 * Reads configuration history from Conf_Configurations and keeps per-item status rows in status
 * tables whose name comes from a TableNameAndColumnName. Each method builds a SelectQuery or
 * ScriptQuery with named parameters, gets a data agent from GetDataAgent inside a using block, and
 * then either reads rows through a DbDataReader or runs a non-query; most of them also adjust the
 * shared _connectionCounter. The configuration readers group rows into a dictionary keyed by
 * ConfigurationParameterBase, where each key holds a list of value-and-timestamp entries.
 * GetLastConfigurationFromDB checks _configurationCache first and fills it after a database hit.
 * BuildStatusCache loads StatusMapTable into _statusCache and _tableNumberOfColumnsStatusCache.
 * The status-table methods match rows on the Items column exactly, on Status, or with LIKE
 * patterns on file names and extensions.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Text;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.File;
using FENROBEX.Data.FileProcess;
using FENROBEX.Server.DataBase.DAL;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using ConfigurationValueAndTimes = FENROBEX.Data.Configurations.ConfigurationValues.ConfigurationValueAndTimes<FENROBEX.Data.Common.Values.BaseValue>;
using FENROBEX.Server.DataBase.DBFramework.Queries;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    /// <summary>
    /// data access layer for local and minibase
    /// </summary>
    public abstract partial class FENROBEXLocalComponentDAL : PQSDAL, IDisposable
    {
        #region Protected Methods
        /// <summary>
        /// Abstract overload that takes a sequence of items; each derived class supplies it. The
        /// single-item virtual overload further down is a separate method.
        /// </summary>
        protected abstract void DeleteStatusItemInItemsTable(IEnumerable<StatusItem> statusItem, TableNameAndColumnName tableNameAndColumnName);
        #endregion

        #region Public Methods

        /// <summary>
        /// returns a dictionary of COnfigurations asked by the service. In each conf, every change the conf was made, while it 
        /// returns in the dictionary the name of conf and in the list the start time and value of each change.
        /// </summary>
        /// <param name="paramList">configuration name list</param>
        /// <param name="start">requested start time</param>
        /// <param name="end">requested end time</param>
        /// <returns></returns>
        public virtual Dictionary<ConfigurationParameterBase, List<ConfigurationValueAndTimes>> GetConfigurationByTime(List<ConfigurationParameterBase> paramList, long start, long end)
        {
            // Equal start and end are accepted, which asks for the values in effect at one
            // instant.
            if (start > end)
            {
                throw new Exception("End time must be bigger than start time");
            }

            Dictionary<ConfigurationParameterBase, List<ConfigurationValueAndTimes>> confDict = new Dictionary<ConfigurationParameterBase, List<ConfigurationValueAndTimes>>();
            // Returning before any SQL is built is required: with no parameters the builder stays
            // empty, and the Remove call below would get a negative start index and throw.
            if (paramList == null || paramList.Count == 0)
            {
                return confDict;
            }

            // Numbers the parameter pairs from 1, so each configuration gets distinct names such
            // as @confName1/@confType1, @confName2/@confType2.
            int i = 0;

            var query = new SelectQuery();

            BaseValue confValue = null;

            StringBuilder paramFilter = new StringBuilder();

            foreach (ConfigurationParameterBase item in paramList)
            {
                i++;

                string confName = "confName" + i;
                string confType = "confType" + i;

                // With two parameters the builder holds "(ConfName = @confName1 AND ConfType =
                // @confType1) OR (ConfName = @confName2 AND ConfType = @confType2) OR " after the
                // loop.
                paramFilter.Append("(ConfName = @" + confName + " AND ConfType = @" + confType + ") OR ");

                query.AddParameter(confName, item.ToString());
                query.AddParameter(confType, item.ParameterType.ToString());

            }

            // Strips the trailing " OR " (four characters: space, O, R, space) that the last loop
            // pass appended.
            paramFilter.Remove(paramFilter.Length - 4, 4);

            // The outer parentheses group all OR terms before the AND conditions. Without them AND
            // would bind tighter, and the timestamp and IsValid filters would apply only to the
            // last name/type pair.
            paramFilter.Insert(0, "(");
            paramFilter.Append(")");
            // Only the upper time bound is applied in SQL. Rows older than start are fetched on
            // purpose, because the latest one of them gives the value in effect at start; the
            // extra older rows are pruned after reading.
            string strQuery = "SELECT ConfName,ConfType,ConfValue,TimeStamp FROM Conf_Configurations WHERE " + paramFilter.ToString() + " AND TimeStamp <= @timestamp AND IsValid = 1";

            query.AddParameter("timestamp", end);

            query.InsertQuery(strQuery);

            _connectionCounter++;

            using (var dataAgent = GetDataAgent())
            {
                dataAgent.OpenConnection();

                using (DbDataReader cursor = dataAgent.ExecuteReader(query))
                {
                    while (cursor.Read())
                    {
                        string confName = cursor.GetString(0);
                        string confType = cursor.GetString(1);
                        string confValueStr = null;
                        // A NULL ConfValue becomes a NoValue of the row's type rather than a null
                        // entry. Every list element therefore carries a value object.
                        if (!DBNull.Value.Equals(cursor[2]))
                        {
                            confValueStr = cursor.GetString(2);
                        }
                        long confTimestamp = cursor.GetInt64(3);

                        // Rows that map to equal keys share one list, so a configuration changed
                        // three times within the window collects three entries.
                        var configuration = ConfigurationParametersUtils.GetConfigurationBase(confName, confType);

                        if (confValueStr != null)
                        {
                            confValue = ConfigurationParametersUtils.GetConfigurationValue(confType, confValueStr);
                        }
                        else
                        {
                            confValue = new NoValue(confType);
                        }

                        List<ConfigurationValueAndTimes> currentQuery;
                        var currentConfValueAndTimes = new ConfigurationValueAndTimes(confValue, confTimestamp);

                        if (!confDict.TryGetValue(configuration, out currentQuery))
                        {
                            currentQuery = new List<ConfigurationValueAndTimes>();
                            confDict.Add(configuration, currentQuery);
                        }

                        currentQuery.Add(currentConfValueAndTimes);
                    }
                }
            }

            // Prunes each list so that it starts with the last change at or before start, followed
            // by every later change. The scan treats the sorted list as ascending by StartTime.
            foreach (var item in confDict)
            {
                List<ConfigurationValueAndTimes> confValueAndTimes = item.Value;

                confValueAndTimes.Sort();

                // Worked example with start = 25 and entry times 10, 20, 30, 40: the loop counts
                // 10 and 20, giving 2, then stops at 30. After the decrement below the count is 1,
                // so only 10 is removed and the list keeps 20, 30 and 40, with 20 being the value
                // in effect at 25.
                int counterListInsideItem = 0;

                foreach (var confValueAndTimesItem in confValueAndTimes)
                {
                    if (confValueAndTimesItem.StartTime > start)
                    {
                        break;
                    }
                    counterListInsideItem++;
                }
                // The decrement keeps one entry at or before start. If every entry is after start,
                // the count goes from 0 to -1; if exactly one entry is at or before start, it goes
                // from 1 to 0. Neither case removes anything.
                counterListInsideItem--;

                if (counterListInsideItem > 0)
                {
                    confValueAndTimes.RemoveRange(0, counterListInsideItem);
                }

            }

            return confDict;
        }

        /// <summary>
        /// returns a dictionary of enable configurations asked by the service. In each conf, every change the conf was made, while it 
        /// returns in the dictionary the name of conf and in the list the start time and value of each change.
        /// </summary>
        public virtual Dictionary<ConfigurationParameterBase, List<ConfigurationValueAndTimes>> GetEnableConfigurationTypeByTime(long start, long end)
        {
            if (start > end)
            {
                throw new Exception("End time must be bigger than start time");
            }

            Dictionary<ConfigurationParameterBase, List<ConfigurationValueAndTimes>> confDict = new Dictionary<ConfigurationParameterBase, List<ConfigurationValueAndTimes>>();

            BaseValue confValue = null;

            // Returns every valid configuration whose name contains ENABLED anywhere, with no name
            // or type filter otherwise. Because of SELECT *, the reader below takes ordinals 0–3
            // as ConfName, ConfType, ConfValue and TimeStamp, so it depends on the table's column
            // order.
            var query = new SelectQuery(@"SELECT * FROM Conf_Configurations WHERE ConfName LIKE '%ENABLED%' AND TimeStamp <= @timestamp AND IsValid = 1".ToString());
            // As in GetConfigurationByTime, only the end bound goes to SQL; the start bound is
            // applied by the pruning loop below.
            query.AddParameter("timestamp", end);

            _connectionCounter++;

            using (var dataAgent = GetDataAgent())
            {
                dataAgent.OpenConnection();

                using (DbDataReader cursor = dataAgent.ExecuteReader(query))
                {
                    while (cursor.Read())
                    {
                        string confName = cursor.GetString(0);
                        string confType = cursor.GetString(1);
                        string confValueStr = null;
                        if (!DBNull.Value.Equals(cursor[2]))
                        {
                            confValueStr = cursor.GetString(2);
                        }
                        long confTimestamp = cursor.GetInt64(3);

                        var configuration = ConfigurationParametersUtils.GetConfigurationBase(confName, confType);

                        if (confValueStr != null)
                        {
                            confValue = ConfigurationParametersUtils.GetConfigurationValue(confType, confValueStr);
                        }
                        else
                        {
                            confValue = new NoValue(confType);
                        }

                        List<ConfigurationValueAndTimes> currentQuery;
                        var currentConfValueAndTimes = new ConfigurationValueAndTimes(confValue, confTimestamp);

                        if (!confDict.TryGetValue(configuration, out currentQuery))
                        {
                            currentQuery = new List<ConfigurationValueAndTimes>();
                            confDict.Add(configuration, currentQuery);
                        }

                        currentQuery.Add(currentConfValueAndTimes);
                    }
                }
            }

            // Same pruning as GetConfigurationByTime. Example with start = 5 and entries 10, 20:
            // the count stays 0 and becomes -1, so both entries stay even though neither had begun
            // by start.
            foreach (var item in confDict)
            {
                List<ConfigurationValueAndTimes> confValueAndTimes = item.Value;

                confValueAndTimes.Sort();

                int counterListInsideItem = 0;

                foreach (var confValueAndTimesItem in confValueAndTimes)
                {
                    if (confValueAndTimesItem.StartTime > start)
                    {
                        break;
                    }
                    counterListInsideItem++;
                }
                counterListInsideItem--;

                if (counterListInsideItem > 0)
                {
                    confValueAndTimes.RemoveRange(0, counterListInsideItem);
                }

            }

            return confDict;
        }

        /// <summary>
        /// returns a dictionary of COnfigurations asked by the service. In each conf, every change the conf was made untill endTimetamp, while it 
        /// returns in the dictionary the name of conf and in the list the start time and value of each change.
        /// </summary>
        public virtual Dictionary<ConfigurationParameterBase, List<ConfigurationValueAndTimes>> GetAllConfigurationUntillTimeStamp(long endTimestamp)
        {
            Dictionary<ConfigurationParameterBase, List<ConfigurationValueAndTimes>> confDict = new Dictionary<ConfigurationParameterBase, List<ConfigurationValueAndTimes>>();
            List<ConfigurationValueAndTimes> currentQuery;

            // The bound here is strict (<), unlike the <= used by the two range readers, so a
            // change stamped exactly at endTimestamp is excluded. Lists are neither sorted nor
            // pruned: each one holds the full valid history in reader order.
            const string strQuery = @"SELECT ConfName, ConfType, ConfValue, TimeStamp FROM Conf_Configurations WHERE TimeStamp < @timestamp AND IsValid = 1";

            var query = new SelectQuery(strQuery.ToString());
            query.AddParameter("timestamp", endTimestamp);

            _connectionCounter++;

            using (var dataAgent = GetDataAgent())
            {
                dataAgent.OpenConnection();

                using (DbDataReader cursor = dataAgent.ExecuteReader(query))
                {
                    while (cursor.Read())
                    {
                        try
                        {
                            string confName = cursor.GetString(0);
                            string confType = cursor.GetString(1);
                            string confValueStr = null;
                            if (!DBNull.Value.Equals(cursor[2]))
                            {
                                confValueStr = cursor.GetString(2);
                            }
                            // ConfValue stays null for a NULL column, and that null is passed
                            // directly to GetConfigurationValue below. No NoValue substitution
                            // happens here, unlike the two range readers.
                            long confTimestamp = cursor.GetInt64(3);

                            FENROBEXType fenrobexType;

                            // ConfType must parse as a FENROBEXType. Otherwise the whole read stops
                            // with an exception and no partial dictionary is returned.
                            if (!Enum.TryParse(confType, out fenrobexType))
                            {
                                throw new NotSupportedException("Not Supported Type : " + fenrobexType);
                            }

                            // Uses the overload taking the parsed FENROBEXType instead of the raw
                            // type string.
                            var configuration = ConfigurationParametersUtils.GetConfigurationBase(fenrobexType, confName);

                            var currentConfValueAndTimes = new ConfigurationValueAndTimes(ConfigurationParametersUtils.GetConfigurationValue(fenrobexType, confValueStr), confTimestamp);

                            if (!confDict.TryGetValue(configuration, out currentQuery))
                            {
                                currentQuery = new List<ConfigurationValueAndTimes>();
                                confDict.Add(configuration, currentQuery);
                            }

                            currentQuery.Add(currentConfValueAndTimes);
                        }
                        catch
                        {
                            throw;
                        }
                    }
                }
            }

            return confDict;
        }


        /// <summary>
        /// Gets the last configuration in the local DB
        /// </summary>
        /// <param name="confName">the name of the configuration</param>
        /// <returns>the last configuration value</returns>
        protected virtual BaseValue GetLastConfigurationFromDB(ConfigurationParameterBase confName)
        {
            // Both locals are filled by the cache lookup's out parameters; on a miss they are
            // reassigned from the database row.
            BaseValue configuration = null;
            long timestamp;

            // The subquery finds the newest valid TimeStamp for the requested name and type. The
            // join then selects the row carrying that timestamp and name, and the outer filter
            // also requires that row to be valid.
            const string strQuery = @"SELECT ConfValue, TimeStamp 
                                    FROM Conf_Configurations C1 
                                    INNER JOIN (SELECT ConfName, MAX(TimeStamp) AS MaxTimeStamp 
                                            FROM Conf_Configurations 
                                            WHERE ConfName = @confName AND ConfType = @confType AND IsValid = 1 
                                            GROUP BY ConfName, ConfType) C2 
	                                    ON C1.TimeStamp = C2.MaxTimeStamp AND C1.ConfName = C2.ConfName
                                    WHERE IsValid = 1";

            // A cache hit returns immediately without touching the database or _connectionCounter.
            if (_configurationCache.TryGetConfiguration(confName, out configuration, out timestamp))
            {
                return configuration;
            }

            var query = new SelectQuery(strQuery.ToString());

            query.AddParameter("confName", confName.ToString());
            query.AddParameter("confType", confName.ParameterType.ToString());

            _connectionCounter++;

            using (var dataAgent = GetDataAgent())
            {
                long count = 0;

                dataAgent.OpenConnection();
                using (DbDataReader cursor = dataAgent.ExecuteReader(query))
                {
                    string configurationValueString = null;
                    // Only the first row is read. If several rows share the maximum timestamp, the
                    // others are ignored.
                    if (cursor.Read())
                    {
                        if (!DBNull.Value.Equals(cursor[0]))
                        {
                            configurationValueString = cursor.GetString(0);
                        }
                        // The variable named count actually holds the row's TimeStamp, which is
                        // stored in the cache beside the value.
                        count = cursor.GetInt64(1);
                    }

                    // A missing row or a NULL ConfValue returns null and caches nothing, so the
                    // next call for the same parameter queries the database again.
                    if (configurationValueString != null)
                    {
                        configuration = ConfigurationParametersUtils.GetConfigurationValue(confName.ParameterType, configurationValueString);

                        _configurationCache.SetConfiguration(confName, configuration, count);
                    }
                }
            }


            return configuration;
        }

        /// <summary>
        /// remove a specific configuration from the database
        /// </summary>		
        public virtual void RemoveConfiguration(ConfigurationParameterBase confName)
        {

            string query = confName.ToString();
            string parameterType = confName.ParameterType.ToString();

            // Deletes the whole history of the configuration, valid and invalid rows alike, not
            // just the latest value.
            string strQuery = @"DELETE FROM Conf_Configurations WHERE ConfName = @confName AND ConfType = @confType;";
            var script = new ScriptQuery(strQuery.ToString());

            script.AddParameter("confName", query);
            script.AddParameter("confType", parameterType);

            _connectionCounter++;
            using (var dataAgent = GetDataAgent())
            {
                dataAgent.ExecuteNonQuery(script);
            }

            // Pairs with the increment above and runs after the data agent has been disposed.
            _connectionCounter--;

        }

        public virtual void RemoveAllNotValidConfigurations()
        {
            // Removes only rows flagged IsValid = 0, which every reader in this file already
            // filters out.
            const string strQuery = @"DELETE FROM Conf_Configurations WHERE IsValid = 0;";

            var script = new ScriptQuery(strQuery.ToString());

            _connectionCounter++;
            using (var dataAgent = GetDataAgent())
            {
                dataAgent.ExecuteNonQuery(script);
            }

            _connectionCounter--;

        }

        /// <summary>
        /// updates the status of the file in the local staus table
        /// </summary>
        protected virtual void UpdateStatusItemInItemsTable(StatusItem statusItem, TableNameAndColumnName tableNameAndColumnName)
        {
            // Only the TableName part of tableNameAndColumnName is used. Items must equal the item
            // name exactly, and every row with that name gets the new status.
            string query = @"UPDATE " + tableNameAndColumnName.TableName + @" SET Status = @status WHERE Items = @itemName";

            var script = new ScriptQuery(query);

            script.AddParameter("status", statusItem.Status);
            script.AddParameter("itemName", statusItem.ItemName);

            _connectionCounter++;
            using (var dataAgent = GetDataAgent())
            {
                dataAgent.ExecuteNonQuery(script);
            }

            _connectionCounter--;
        }

        /// <summary>
        /// delete Item in the items Status Table
        /// </summary>
        protected virtual void DeleteStatusItemInItemsTable(StatusItem statusItem, TableNameAndColumnName tableNameAndColumnName)
        {
            // Exact Items match, the same statement that RemoveStatusItemByName runs.
            string query = @"DELETE FROM " + tableNameAndColumnName.TableName + " WHERE Items = @itemName";

            var script = new ScriptQuery(query);
            script.AddParameter("itemName", statusItem.ItemName);


            _connectionCounter++;
            using (var dataAgent = GetDataAgent())
            {
                dataAgent.ExecuteNonQuery(script);
            }
            _connectionCounter--;
        }

        protected virtual int GetStatusItemsNumberWithSpecificExtension(string fileExtension, TableNameAndColumnName tableNameAndColumnName)
        {
            int statusItems = 0;

            // Items LIKE '%' + extension counts items ending with the extension. For ".csv",
            // "a/b/x.csv" is counted but "x.csv.bak" is not. This method leaves _connectionCounter
            // unchanged.
            string strInsert = @"SELECT COUNT(*) FROM " + tableNameAndColumnName.TableName + " WHERE Items LIKE @fileExtension";

            var query = new SelectQuery(strInsert);
            query.AddParameter("fileExtension", "%" + fileExtension);

            using (var dataAgent = GetDataAgent())
            {
                dataAgent.OpenConnection();

                using (DbDataReader cursor = dataAgent.ExecuteReader(query))
                {
                    if (cursor.Read())
                    {
                        // COUNT(*) always yields one row, so zero matches return 0 rather than the
                        // initial default.
                        statusItems = cursor.GetInt32(0);
                    }
                }
            }
            return statusItems;
        }

        protected virtual List<StatusItem> GetStatusItemByStatus(string status, TableNameAndColumnName tableNameAndColumnName)
        {
            // SELECT * is used, so the columns are looked up by name below rather than by
            // position.
            string strQuery = @"SELECT * FROM " + tableNameAndColumnName.TableName + " WHERE Status = @status;";
            List<StatusItem> itemsStatus = new List<StatusItem>();

            var query = new SelectQuery(strQuery);
            query.AddParameter("status", status);


            _connectionCounter++;
            using (var dataAgent = GetDataAgent())
            {
                StatusItem statusItem = null;
                
                dataAgent.OpenConnection();

                using (DbDataReader cursor = dataAgent.ExecuteReader(query))
                {
                    int itemsOrdinal = cursor.GetOrdinal("Items");
                    int statusOrdinal = cursor.GetOrdinal("Status");
                    int additionalFieldsOrdinal = cursor.GetOrdinal("AdditionalFields");

                    string path = string.Empty;
                    string statusStr = string.Empty;

                    while (cursor.Read())
                    {
                        string additionalFields = null;
                        // A NULL AdditionalFields is passed to StatusItem as null. Items and
                        // Status are read without a NULL check.
                        if (!DBNull.Value.Equals(cursor[additionalFieldsOrdinal]))
                        {
                            additionalFields = (string)cursor.GetString(additionalFieldsOrdinal);
                        }
                        path = (string)cursor.GetString(itemsOrdinal);
                        statusStr = (string)cursor.GetString(statusOrdinal);

                        statusItem = new StatusItem(path, statusStr, additionalFields);

                        itemsStatus.Add(statusItem);
                    }
                }
            }
            // No matching rows give an empty list, never null.
            return itemsStatus;
        }

        protected virtual void RemoveStatusItemByName(StatusItem statusItem, TableNameAndColumnName tableNameAndColumnName)
        {
            string strDelete = @"DELETE FROM " + tableNameAndColumnName.TableName + " WHERE Items = @itemName";

            var script = new ScriptQuery(strDelete);
            script.AddParameter("itemName", statusItem.ItemName);


            _connectionCounter++;

            using (var dataAgent = GetDataAgent())
            {
                dataAgent.ExecuteNonQuery(script);
            }

            _connectionCounter--;
        }

        protected virtual void RemoveStatusItemByStatus(string status, TableNameAndColumnName tableNameAndColumnName)
        {
            // Deletes every row in the table with the given status, whatever the item.
            string strDelete = @"DELETE FROM " + tableNameAndColumnName.TableName + " WHERE Status = @status";

            var script = new ScriptQuery(strDelete);
            script.AddParameter("status", status);


            _connectionCounter++;

            using (var dataAgent = GetDataAgent())
            {
                dataAgent.ExecuteNonQuery(script);
            }

            _connectionCounter--;
        }

        protected virtual void RemoveStatusItemByStatusAndName(StatusItem statusItem, TableNameAndColumnName tableNameAndColumnName)
        {
            // A row is deleted only when both its status and its exact item name match the
            // StatusItem.
            string strDelete = @"DELETE FROM " + tableNameAndColumnName.TableName + " WHERE Status = @status AND Items = @itemName";

            var script = new ScriptQuery(strDelete);
            script.AddParameter("status", statusItem.Status);
            script.AddParameter("itemName", statusItem.ItemName);


            _connectionCounter++;

            using (var dataAgent = GetDataAgent())
            {
                dataAgent.ExecuteNonQuery(script);
            }

            _connectionCounter--;
        }


        protected virtual void RemoveStatusItemByStatusAndExtension(string fileExtension, string customFolder, string[] statuses, TableNameAndColumnName tableNameAndColumnName, bool isRemoveOtherFileExtensions)
        {
            var script = new ScriptQuery();

            List<string> statusParameters = new List<string>();
            // Example: statuses {"Failed", null} produce the list "@status0,@status1", with
            // @status1 bound to the empty string in place of null.
            for (int i = 0; i < statuses.Length; i++)
            {
                statusParameters.Add("@status" + i);
                script.AddParameter("status" + i, statuses[i] ?? string.Empty);
            }
            // An empty statuses array still gets one placeholder bound to the empty string. This
            // keeps the IN list syntactically non-empty, and it then matches only rows whose
            // Status is the empty string.
            if (statusParameters.Count == 0)
            {
                statusParameters.Add("@status0");
                script.AddParameter("status0", string.Empty);
            }
            string statusString = string.Join(",", statusParameters);

            string strDelete;

            // In the "other extensions" branches the extension pattern is %ext%, which excludes
            // items that contain the extension anywhere. In the else branch it is %ext, which
            // deletes only items ending with it.
            if (isRemoveOtherFileExtensions)
            {
                if (customFolder != null)
                {
                    // With a custom folder, only items whose text contains the folder string are
                    // candidates, so items elsewhere keep their rows.
                    strDelete = @"DELETE FROM " + tableNameAndColumnName.TableName + " WHERE Status IN (" + statusString + ") AND Items LIKE @customFolder AND Items NOT LIKE @fileExtension;";
                    script.AddParameter("customFolder", "%" + customFolder + "%");
                    script.AddParameter("fileExtension", "%" + fileExtension + "%");
                }
                else
                {
                    strDelete = @"DELETE FROM " + tableNameAndColumnName.TableName + " WHERE Status IN (" + statusString + ") AND Items NOT LIKE @fileExtension;";
                    script.AddParameter("fileExtension", "%" + fileExtension + "%");
                }

            }
            else
            {
                strDelete = @"DELETE FROM " + tableNameAndColumnName.TableName + " WHERE Status IN (" + statusString + ") AND Items LIKE @fileExtension;";
                script.AddParameter("fileExtension", "%" + fileExtension);
            }

            // The statement text is attached after the parameters, because the IN list and the
            // branch decide its shape.
            script.InsertQuery(strDelete);

            _connectionCounter++;
            using (var dataAgent = GetDataAgent())
            {
                dataAgent.ExecuteNonQuery(script);
            }
        }

        /// <summary>
        /// builds the statuses cache from the database
        /// </summary>
        protected override void BuildStatusCache()
        {
            // Each StatusMapTable row maps a parameter name and a TableType to the status table
            // that holds its items.
            string strQuery = @"SELECT ParameterName, TableType, TableName FROM StatusMapTable";

            var query = new SelectQuery(strQuery.ToString());

            _connectionCounter++;
            using (var dataAgent = GetDataAgent())
            {

                dataAgent.OpenConnection();

                using (DbDataReader cursor = dataAgent.ExecuteReader(query))
                {
                    while (cursor.Read())
                    {
                        TableType tableType;
                        string channel = string.Empty;

                        string parameter = cursor.GetString(0);
                        string tableKey = cursor.GetString(1);
                        string tableName = cursor.GetString(2);

                        // A TableType value that doesn't parse stops the build with an
                        // ArgumentException. Rows read before it stay in both caches.
                        if (!Enum.TryParse(tableKey, out tableType))
                        {
                            throw new ArgumentException("Wrong Enum");
                        }

                        MappingParameterBase mappingKey = GetParameter(tableType, ParameterAttribute.None, parameter, -1);
                        // The channel part is always the empty string here; only the table name
                        // comes from the row.
                        TableNameAndColumnName tableNameAndColumn = new TableNameAndColumnName(tableName, channel);

                        _statusCache.Add(mappingKey, tableNameAndColumn);

                        int numberOfColumns = 1;
                        // TryGetValue sets numberOfColumns to 0 on a miss, and the explicit reset
                        // only makes that visible. The value is then incremented, so it counts how
                        // many mapping rows point at each table. Example: three rows naming "T1"
                        // leave 3 stored for "T1".
                        if (!_tableNumberOfColumnsStatusCache.TryGetValue(tableName, out numberOfColumns))
                        {
                            numberOfColumns = 0;
                        }
                        numberOfColumns++;

                        _tableNumberOfColumnsStatusCache[tableName] = numberOfColumns;
                    }
                }
            }
        }

        protected virtual IEnumerable<FileInfo> GetItemsThatDoNotProcessed(IEnumerable<FileInfo> fileList, TableNameAndColumnName tableNameAndColumnName, out List<FileInfo> alreadyExistFileList)
        {
            //for each file in the list check if it already exist in Items table and its status is done
            //save only the ones that were not processed
            List<string> fileInfoExist = new List<string>();
            List<FileInfo> retList = new List<FileInfo>();
            alreadyExistFileList = new List<FileInfo>();

            // Both completed states count as processed. Rows with any other status leave their
            // files in the returned list.
            var query = new SelectQuery(@"SELECT Items FROM " + tableNameAndColumnName.TableName + " WHERE Status = @status1 OR Status = @status2");
            query.AddParameter("status1", FileProcessStatus.ProcessedDone.ToString());
            query.AddParameter("status2", FileProcessStatus.ProcessedAlreadyDone.ToString());

            _connectionCounter++;
            using (var dataAgent = GetDataAgent())
            {
                dataAgent.OpenConnection();

                using (DbDataReader cursor = dataAgent.ExecuteReader(query))
                {
                    string path = string.Empty;
                    while (cursor.Read())
                    {
                        path = cursor.GetString(0);
                        // Only the file name is kept, because stored paths and the incoming
                        // FileInfo paths may differ in directory.
                        fileInfoExist.Add(Path.GetFileName(path));
                    }
                }

                foreach (FileInfo item in fileList)
                {
                    string fileName = item.Name;
                    // The match is on file name alone and is case-sensitive. For example, a stored
                    // "C:\a\x.txt" marks a FileInfo for "D:\b\x.txt" as already existing. Each
                    // file triggers a linear scan of the list.
                    if (fileInfoExist.Contains(fileName))
                    {
                        alreadyExistFileList.Add(item);
                    }
                    else
                    {
                        retList.Add(item);
                    }
                }

            }
            // Every input file lands in exactly one of the two lists, and the out list is non-null
            // even when fileList is empty.
            return retList;
        }

        /// <summary>
        /// returns the file with the path from items table
        /// </summary>
        protected virtual string GetFilePath(string file, TableNameAndColumnName tableNameAndColumnName)
        {
            string fileName = Path.GetFileName(file);


            // LIKE '%' + name matches any stored item ending with the name, so "x.txt" also
            // matches "/d/ax.txt". Only the first row read is returned, and the query sets no
            // ORDER BY.
            var query = new ScriptQuery(@"SELECT Items FROM " + tableNameAndColumnName.TableName + " WHERE Items Like @fileName");
            query.AddParameter("fileName", "%" + fileName);

            _connectionCounter++;
            using (var dataAgent = GetDataAgent())
            {
                dataAgent.OpenConnection();

                using (DbDataReader cursor = dataAgent.ExecuteReader(query))
                {
                    if (cursor.Read())
                    {
                        return cursor.GetString(0);
                    }
                }
            }

            _connectionCounter--;

            // Returns null when no stored item ends with the file name.
            return null;
        }

        /// <summary>
        /// update the file status
        /// </summary>
        protected virtual bool UpdateFileStatus(string file, string status, TableNameAndColumnName tableNameAndColumnName)
        {
            string fileName = Path.GetFileName(file);

            // Updates every row whose Items ends with the file name, which can be more than one
            // row, including longer names that end with it.
            var script = new ScriptQuery(@"UPDATE " + tableNameAndColumnName.TableName + @" SET Status = @status WHERE Items Like @fileName");

            script.AddParameter("status", status);
            script.AddParameter("fileName", "%" + fileName);

            int ret = 0;

            _connectionCounter++;
            using (var dataAgent = GetDataAgent())
            {
                ret = dataAgent.ExecuteNonQuery(script);
            }

            _connectionCounter--;

            // True when at least one row changed; zero affected rows give false.
            return ret > 0;
        }

        /// <summary>
        /// delete the file status
        /// </summary>
        protected virtual bool DeleteFileStatus(string file, string status, TableNameAndColumnName tableNameAndColumnName)
        {
            string fileName = Path.GetFileName(file);

            // Deletes every row whose Items ends with the file name. Only the file name is used in
            // the match.
            var script = new ScriptQuery(@"DELETE FROM " + tableNameAndColumnName.TableName + @" WHERE Items Like @fileName");
            script.AddParameter("fileName", "%" + fileName);

            int ret = 0;

            _connectionCounter++;
            using (var dataAgent = GetDataAgent())
            {
                ret = dataAgent.ExecuteNonQuery(script);
            }

            _connectionCounter--;

            return ret > 0;
        }

        /// <summary>
        /// change all status done to already rocessed in local db table. need this function when for 'isReprocess' parameter in file processor
        /// </summary>
        public virtual bool ChangeStatusProcessedToProcessedAlredy(string tableName)
        {
            // The table name is used exactly as given by the caller, with no lookup through the
            // status cache.
            var script = new ScriptQuery(@"UPDATE " + tableName + @" SET Status = @status WHERE Status Like @oldStatus");

            script.AddParameter("status", FileProcessStatus.ProcessedAlreadyDone.ToString());
            // The pattern %ProcessedDone matches statuses ending in that text.
            // "ProcessedAlreadyDone" does not end with "ProcessedDone", so rows already converted
            // are left alone and a repeat call returns false.
            script.AddParameter("oldStatus", "%" + FileProcessStatus.ProcessedDone.ToString());

            int ret = 0;

            _connectionCounter++;
            using (var dataAgent = GetDataAgent())
            {
                ret = dataAgent.ExecuteNonQuery(script);
            }

            _connectionCounter--;

            // False when nothing changed, for example on a table with no rows whose status ends in
            // "ProcessedDone".
            return ret > 0;
        }
        #endregion
    }
}
