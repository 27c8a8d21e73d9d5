/*
 * Reads and writes time-stamped configuration values in the Conf_Configurations table, where each
 * row holds a name, a type, a string value, an Int64 timestamp and an IsValid flag. Reads only
 * look at rows with IsValid = 1, and the "last" value of a parameter is the row with the largest
 * timestamp. The two write methods turn values into strings with ToString and run ScriptQuery
 * objects through a DataAgent from GetDataAgent. If a write fails, they record ExceptionOccurred
 * in the item's Status and go on. They then put ordinary parameters into _configurationCache and
 * call BuildChannelConfiguration for channel parameters. The single and bulk readers check
 * _configurationCache first, query the database only for misses, and store what they read back in
 * the cache.
 */
using System;
using System.Collections.Generic;
using System.Data;
using FENROBEX.Server.DataBase.DAL;
using System.Linq;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Data.Common.Values;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Data.Common;
using System.Text;
using System.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.Configurations.ConfigurationValues;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    public abstract partial class FENROBEXLocalComponentDAL : PQSDAL, IDisposable
    {
        /// <summary>
        /// Inserts given configuration parameters to database and invalidates their values at or after the given time.
        /// </summary>
        /// <param name="confAndValues"></param>
        /// <param name="timeStamp"></param>
        /// <returns></returns>
        public virtual ConfigurationParameterAndValueContainer SetConfigurationSeperately(ConfigurationParameterAndValueContainer confAndValues, Int64 timeStamp)
        {
            // Invalidates every existing row of this name and type at or after timeStamp, then
            // inserts the new row, so the new value becomes the latest valid entry and later
            // history is hidden. Example: valid rows at 100 and 300, written at 200: the row at
            // 300 gets IsValid = 0, and a new valid row at 200 is added.
            string query = "UPDATE Conf_Configurations SET IsValid = 0 WHERE ConfName = @confName AND ConfType = @confType AND TimeStamp >= @timestamp; ";
            query += "INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES (@confName, @confType, @val, @timestamp, 1);";

            // Same SQL as above; used for UNKNOWN-typed parameters that carry no value, with an
            // empty string bound as the value.
            string specialQuery = "UPDATE Conf_Configurations SET IsValid = 0 WHERE ConfName = @confName AND ConfType = @confType AND TimeStamp >= @timestamp; ";
            specialQuery += "INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES (@confName, @confType, @val, @timestamp, 1);";

            List<ScriptQuery> scriptQueryList = new List<ScriptQuery>();
            // Set in the second loop when a channel parameter needs the channel configuration
            // rebuilt; checked once after all items so the rebuild runs at most once per call.
            bool channelConfigChanged = false;
            foreach (ConfigurationParameterAndValue parAndVal in confAndValues)
            {
                string confName = parAndVal.ConfigurationParameter.ToString();
                string confType = parAndVal.ConfigurationParameter.ParameterType.ToString();
                // Three cases: a value is present and gets written; there is no value but the type
                // is UNKNOWN, which writes an empty value; otherwise the item is skipped.
                if (parAndVal.ConfigurationValue != null)
                {
                    ScriptQuery scriptQuery = new ScriptQuery(query);
                    scriptQuery.AddParameter("confName", confName);
                    scriptQuery.AddParameter("confType", confType);
                    scriptQuery.AddParameter("timestamp", timeStamp);
                    scriptQuery.AddParameter("val", parAndVal.ConfigurationValue.ToString());
                    scriptQueryList.Add(scriptQuery);
                }
                else if (confType == FENROBEXType.UNKNOWN.ToString())
                {
                    ScriptQuery scriptQuery = new ScriptQuery(specialQuery);
                    scriptQuery.AddParameter("confName", confName);
                    scriptQuery.AddParameter("confType", confType);
                    scriptQuery.AddParameter("timestamp", timeStamp);
                    scriptQuery.AddParameter("val", "");
                    scriptQueryList.Add(scriptQuery);
                }
                else
                {
                    // Skipped items are not written and get no Status, but they still go through
                    // the cache loop below.
                    continue;
                }

                // A failure only marks this item's Status and the loop moves on to the next
                // parameter; nothing is rethrown to the caller.
                try
                {
                    _connectionCounter++;
                    // The using block disposes the agent after each execution.
                    using (DataAgent dataAgent = GetDataAgent())
                    {
                        dataAgent.ExecuteNonQuery(scriptQueryList);
                    }
                    _connectionCounter--;
                }
                catch (Exception)
                {
                    parAndVal.Status = PQZStatus.ExceptionOccurred;
                }
            }

            //Memory'deki configurasyon tutucunun guncellenmesi
            foreach (ConfigurationParameterAndValue parAndVal in confAndValues)
            {
                // Channel parameters are not put into the cache here; a channel-configuration
                // rebuild may be triggered instead, based on the channel's stored type.
                if (parAndVal.ConfigurationParameter is ChannelConfiguration)
                {
                    BaseValue channelTypeValue;
                    // Looks up the CHANNEL_TYPE of the parameter's channel; if none is found, a
                    // rebuild is triggered anyway.
                    if (TryGetChannelConfiguration(((ChannelConfiguration)parAndVal.ConfigurationParameter).Channel, StandardConfigurationEnum.CHANNEL_TYPE, out channelTypeValue))
                    {
                        // Assumes the channel type is stored as a FENROBEXValue<byte>; with any
                        // other type the as-cast gives null and reading Value throws.
                        ChannelTypeEnum channelType = (ChannelTypeEnum)(channelTypeValue as FENROBEXValue<byte>).Value;
                        // Only Current, Voltage and Power channels cause a rebuild; other channel
                        // types change nothing here.
                        if (channelType == ChannelTypeEnum.Current || channelType == ChannelTypeEnum.Voltage || channelType == ChannelTypeEnum.Power)
                        {
                            channelConfigChanged = true;
                        }
                    }
                    else
                    {
                        channelConfigChanged = true;
                    }
                }
                else
                {
                    // The cache gets the caller's value at timeStamp, whatever Status the database
                    // write left on the item.
                    _configurationCache.SetConfiguration(parAndVal.ConfigurationParameter, parAndVal.ConfigurationValue, timeStamp);
                }
            }

            //Kanal Konfigurasyonları degistiyse
            if (channelConfigChanged)
            {
                // Runs once, even when several channel parameters were in the container.
                BuildChannelConfiguration();
            }

            // Returns the same container it received, with Status set on the items whose write
            // failed.
            return confAndValues;
        }

        /// <summary>
        /// Method that inserts given configuration parameters to database independently from their time values. 
        /// </summary>
        /// <param name="confAndValues"></param>
        /// <param name="timeStamp"></param>
        /// <returns></returns>
        public virtual ConfigurationParameterAndValueContainer SetConfigurationSeperatelyWithoutIsValidChange(ConfigurationParameterAndValueContainer confAndValues, Int64 timeStamp)
        {
            // For each parameter, compares the new value with the valid history and picks one
            // action: Insert, UpdateTime (move an existing row), UpdateValue (overwrite a row), or
            // NotInsert. It never changes IsValid flags.
            foreach (ConfigurationParameterAndValue parAndVal in confAndValues)
            {
                string confName = parAndVal.ConfigurationParameter.ToString();
                string confType = parAndVal.ConfigurationParameter.ParameterType.ToString();
                // Filled only when the history must be scanned; UpdateTime and UpdateValue later
                // read the matched row's old timestamp from it at insertIndex.
                List<ConfigurationValueAndTimes<BaseValue>> list = new List<ConfigurationValueAndTimes<BaseValue>>();
                ScriptQuery scriptQuery = null;
                SelectQuery sq;
                string queryString = null;
                string value = null;
                if (parAndVal.ConfigurationValue != null)
                {
                    //insertlenecek son deger
                    int insertIndex = -1;
                    // Fetches the valid row(s) at the largest valid timestamp for this parameter,
                    // that is, its current latest value.
                    queryString = "SELECT ConfValue, TimeStamp FROM Conf_Configurations WHERE TimeStamp = (SELECT MAX(TimeStamp) FROM Conf_Configurations WHERE ConfName = @confName AND ConfType = @confType AND IsValid = 1) AND ConfName = @confName AND IsValid = 1";
                    sq = new SelectQuery(queryString);
                    sq.AddParameter("confName", confName);
                    sq.AddParameter("confType", confType);

                    _connectionCounter++;
                    using (DataAgent dataAgent = GetDataAgent())
                    {
                        dataAgent.OpenConnection();
                        // Defaults to Insert. time starts at long.MinValue, so if no row exists,
                        // time < timeStamp and dbValue stays null, which leads straight to Insert.
                        ConfigurationDBMethod confMethod = ConfigurationDBMethod.Insert;
                        Int64 time = long.MinValue;
                        string dbValue = null;
                        ConfigurationValueAndTimes<BaseValue> maxTime = null;
                        using (DbDataReader reader = dataAgent.ExecuteReader(sq))
                        {
                            // If several rows share the maximum timestamp, the last one read sets
                            // time, dbValue and maxTime.
                            while (reader.Read())
                            {
                                BaseValue tempValue = null;
                                // A NULL ConfValue leaves dbValue as it was, and a null dbValue is
                                // turned into a NoValue of the parameter type.
                                if (!DBNull.Value.Equals(reader[0]))
                                {
                                    dbValue = (string)reader.GetString(0);
                                }
                                time = reader.GetInt64(1);
                                if (dbValue != null)
                                {
                                    tempValue = ConfigurationParametersUtils.GetConfigurationValue(confType, dbValue);
                                }
                                else
                                {
                                    tempValue = new NoValue(confType);
                                }

                                // maxTime holds the latest row. If that row is older than
                                // timeStamp and has the same value as the new one, the write is
                                // dropped (NotInsert). If it is older and differs, a plain Insert
                                // follows.
                                maxTime = new ConfigurationValueAndTimes<BaseValue>(tempValue, time);
                            }
                        }

                        //databaseden gelen max time guncellenmek istenilen timestamptan kucukse
                        if (time < timeStamp)
                        {
                            //guncellenecek degerin de databasedeki en son eklenen deger olup olmadigina bakiliyor
                            if (dbValue != null && maxTime.Value.Equals(parAndVal.ConfigurationValue))
                            {
                                //degerler ayni ise yapilacak hicbir islem yok
                                confMethod = ConfigurationDBMethod.NotInsert;
                            }
                        }
                        else
                        {

                            //eger timestamp'den kucuk olabilecek bir durum varsa tum dataya bakilacak en yakin timestampin index bulunacak daha sonra timestamp eger buna esitse yapilabilecek bir sey kalmamistir. Veya index daha kucuk ise yapilacak bir sey kalmamistir.
                            //yakin timestamppin ustundeyse ve degeri farkli ise o timestamp degistirilebilecek,degeri farkli degilse islem yapilmasisna gerek kalmayacaktir
                            queryString = "SELECT ConfValue, TimeStamp FROM Conf_Configurations WHERE ConfName = @confName AND ConfType = @confType AND IsValid = 1";
                            // Reached when the latest valid row is at or after timeStamp. In that
                            // case all valid rows are loaded to find where timeStamp falls in the
                            // history.
                            sq = new SelectQuery(queryString);
                            sq.AddParameter("confName", confName);
                            sq.AddParameter("confType", confType);
                            using (DbDataReader reader = dataAgent.ExecuteReader(sq))
                            {
                                while (reader.Read())
                                {
                                    // value is reset for each row so that a NULL ConfValue becomes
                                    // a NoValue instead of repeating the previous row's value.
                                    value = null;
                                    BaseValue tempValue = null;
                                    if (!DBNull.Value.Equals(reader[0]))
                                    {
                                        value = (string)reader.GetString(0);
                                    }
                                    time = reader.GetInt64(1);

                                    if (value != null)
                                    {
                                        tempValue = ConfigurationParametersUtils.GetConfigurationValue(confType, value);
                                    }
                                    else
                                    {
                                        tempValue = new NoValue(confType);
                                    }

                                    ConfigurationValueAndTimes<BaseValue> tempTime = new ConfigurationValueAndTimes<BaseValue>(tempValue, time);
                                    // Each row becomes a (value, StartTime) pair in list.
                                    list.Add(tempTime);
                                }
                            }
                            int listCount = list.Count;
                            if (listCount > 0)
                            {
                                // The scan below assumes the sort puts entries in ascending
                                // StartTime order.
                                list.Sort();
                                insertIndex = 0;
                                for (; insertIndex < listCount; insertIndex++)
                                {
                                    // Stops at the first row at or after timeStamp; every branch
                                    // inside ends the loop, so insertIndex points at that row.
                                    if (list[insertIndex].StartTime >= timeStamp)
                                    {
                                        if (list[insertIndex].StartTime > timeStamp)
                                        {
                                            // The value already in effect just before timeStamp
                                            // equals the new one, so nothing is written. Example:
                                            // A@100, B@300, write A@200, and the previous entry A
                                            // matches.
                                            if (insertIndex > 0 && list[insertIndex - 1].Value.Equals(parAndVal.ConfigurationValue))
                                            {
                                                // NotInsert leaves queryString null below, so no
                                                // statement runs for this item.
                                                confMethod = ConfigurationDBMethod.NotInsert;
                                                break;
                                            }
                                            else if (!list[insertIndex].Value.Equals(parAndVal.ConfigurationValue))
                                            {
                                                //insert
                                                break;
                                            }
                                            else
                                            {
                                                // The next row already carries the new value, so
                                                // that row is moved earlier instead of inserting a
                                                // duplicate. Example: A@100, B@300, write B@200: the
                                                // row B@300 gets timestamp 200.
                                                confMethod = ConfigurationDBMethod.UpdateTime;
                                            }
                                        }
                                        else
                                        {
                                            //farklıysa deger guncellenebilir
                                            if (!list[insertIndex].Value.Equals(parAndVal.ConfigurationValue))
                                            {
                                                // A row already exists at exactly timeStamp with a
                                                // different value, so that row's value is
                                                // overwritten.
                                                confMethod = ConfigurationDBMethod.UpdateValue;
                                                //update
                                            }
                                            else
                                            {
                                                // A row at exactly timeStamp already has this value.
                                                confMethod = ConfigurationDBMethod.NotInsert;
                                            }
                                        }
                                        // Also reached after UpdateTime, keeping insertIndex on
                                        // the row whose timestamp will be moved.
                                        break;
                                    }
                                }
                                // No row lies at or after timeStamp. If the last row already has
                                // the new value, nothing is written; otherwise the default Insert
                                // appends it. The enclosing listCount > 0 check keeps insertIndex
                                // - 1 in range.
                                if (insertIndex == listCount && list[insertIndex - 1].Value.Equals(parAndVal.ConfigurationValue))
                                {
                                    //ayni degerler oldugu icin insert olmaz
                                    confMethod = ConfigurationDBMethod.NotInsert;
                                }
                            }
                        }
                        // Cleared so that NotInsert, which builds no statement, leaves queryString
                        // null and skips execution.
                        queryString = null;
                        // Every action writes the caller's value as its string form.
                        value = parAndVal.ConfigurationValue.ToString();
                        switch (confMethod)
                        {
                            case ConfigurationDBMethod.Insert:
                                // Adds a new valid row at timeStamp, beside the existing history.
                                queryString = "INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES (@confName, @confType, @val, @timestamp, 1);";
                                scriptQuery = new ScriptQuery(queryString);
                                scriptQuery.AddParameter("confName", confName);
                                scriptQuery.AddParameter("confType", confType);
                                scriptQuery.AddParameter("val", value);
                                scriptQuery.AddParameter("timestamp", timeStamp);
                                break;
                            case ConfigurationDBMethod.UpdateTime:
                                // Moves the row found at list[insertIndex].StartTime to the new
                                // timeStamp. It matches on ConfName and the old timestamp only.
                                queryString = "UPDATE Conf_Configurations SET TimeStamp = @timestamp WHERE ConfName = @confName AND TimeStamp = @oldtimestamp;";
                                scriptQuery = new ScriptQuery(queryString);
                                scriptQuery.AddParameter("confName", confName);
                                scriptQuery.AddParameter("timestamp", timeStamp);
                                scriptQuery.AddParameter("oldtimestamp", list[insertIndex].StartTime);
                                break;
                            case ConfigurationDBMethod.UpdateValue:
                                // Overwrites the value of the row whose timestamp equals
                                // timeStamp, the row found by the scan.
                                queryString = "UPDATE Conf_Configurations SET ConfValue = @val WHERE ConfName = @confName AND TimeStamp = @timestamp;";
                                scriptQuery = new ScriptQuery(queryString);
                                scriptQuery.AddParameter("confName", confName);
                                scriptQuery.AddParameter("val", value);
                                scriptQuery.AddParameter("timestamp", timeStamp);
                                scriptQuery.AddParameter("oldtimestamp", list[insertIndex].StartTime);
                                break;
                            // NotInsert: no statement is built.
                            default:
                                break;
                        }
                    }
                }
                else if (confType == FENROBEXType.UNKNOWN.ToString())
                {
                    // Null value with UNKNOWN type: the SQL text stores an empty string literal
                    // directly.
                    queryString = "INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES (@confName, @confType, '', @timestamp, 1);";
                    scriptQuery = new ScriptQuery(queryString);
                    scriptQuery.AddParameter("confName", confName);
                    scriptQuery.AddParameter("confType", confType);
                    scriptQuery.AddParameter("val", "");
                    scriptQuery.AddParameter("timestamp", timeStamp);
                }
                // queryString is null for NotInsert and for a null value of a type other than
                // UNKNOWN; in both cases there is no database call.
                if (queryString != null)
                {
                    try
                    {
                        // Execution errors are caught and recorded on the item's Status; errors
                        // from the reads above are not caught here.
                        _connectionCounter++;
                        using (DataAgent dataAgent = GetDataAgent())
                        {
                            dataAgent.ExecuteNonQuery(scriptQuery);
                        }
                        _connectionCounter--;
                    }
                    catch (Exception)
                    {
                        parAndVal.Status = PQZStatus.ExceptionOccurred;
                    }
                }
            }
            // Collects channel parameters only so that their count can decide whether a rebuild is
            // needed.
            List<ConfigurationParameterAndValue> doneList = new List<ConfigurationParameterAndValue>();
            foreach (ConfigurationParameterAndValue parAndVal in confAndValues)
            {
                if (parAndVal.ConfigurationParameter is ChannelConfiguration)
                {
                    doneList.Add(parAndVal);
                }
                else
                {
                    // Every non-channel item is put into the cache with the caller's value at
                    // timeStamp, whichever action the database step chose.
                    _configurationCache.SetConfiguration(parAndVal.ConfigurationParameter, parAndVal.ConfigurationValue, timeStamp);
                }
            }
            if (doneList.Count > 0)
            {
                // Rebuilds once if any channel parameter was present, regardless of channel type,
                // unlike SetConfigurationSeperately.
                BuildChannelConfiguration();
            }
            // Returns the same container, with Status set on the items whose write failed.
            return confAndValues;
        }

        /// <summary>
        /// Gets component type from database. Component type gives you the information about the platform and type of that platfrom
        /// </summary>
        /// <returns></returns>
        public virtual BaseValue GetComponentTypeFromDB()
        {
            BaseValue value = null;
            #region BankCapacitor Checking
            string parName = StandardConfigurationEnum.STD_COMPONENT_TYPE.ToString();
            ConfigurationParameterBase parameterBase = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_COMPONENT_TYPE);
            // The inner select finds the largest valid timestamp per name and type; the join then
            // fetches the valid row at that timestamp.
            SelectQuery isBankCapQuery = new SelectQuery("SELECT ConfValue, TimeStamp FROM Conf_Configurations C1 INNER JOIN (SELECT ConfName, MAX(TimeStamp) AS MaxTimeStamp FROM Conf_Configurations WHERE ConfName = @confName AND ConfType = @confType AND IsValid = 1 GROUP BY ConfName, ConfType) C2 ON C1.TimeStamp = C2.MaxTimeStamp AND C1.ConfName = C2.ConfName WHERE IsValid = 1".ToString());
            isBankCapQuery.AddParameter("confName", parName.ToString());
            isBankCapQuery.AddParameter("confType", parameterBase.ParameterType.ToString());
            // This read neither checks nor fills _configurationCache, so it always goes to the
            // database.
            _connectionCounter++;
            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.OpenConnection();
                using (DbDataReader reader = dataAgent.ExecuteReader(isBankCapQuery))
                {
                    string dbvalue = null;
                    // Only the first row is read; any further rows at the same timestamp are
                    // ignored.
                    if (reader.Read())
                    {
                        if (!DBNull.Value.Equals(reader[0]))
                        {
                            dbvalue = (string)reader.GetString(0);
                        }
                        Int64 time = reader.GetInt64(1);
                    }
                    // A missing row or a NULL ConfValue gives a NoValue of the parameter type, so
                    // this method does not return null.
                    if (dbvalue != null)
                    {
                        value = ConfigurationParametersUtils.GetConfigurationValue(parameterBase.ParameterType, dbvalue);
                    }
                    else
                        value = new NoValue(parameterBase.ParameterType);
                }
            }
            #endregion


            return value;
        }

        /// <summary>
        /// Gets last incl. configuration value of the parameger in the database
        /// </summary>
        /// <param name="confName"></param>
        /// <returns></returns>
        public virtual ConfigurationParameterAndValue GetLastConfiguration(ConfigurationParameterBase confName)
        {
            ConfigurationParameterAndValue returnValue;
            BaseValue cachevalue = null;
            long confTimeStamp = 0;
            // Cache hit: no database access happens.
            if (this._configurationCache.TryGetConfiguration(confName, out cachevalue, out confTimeStamp))
            {
                if (cachevalue != null)
                {
                    return new ConfigurationParameterAndValue(confName, cachevalue, PQZStatus.OK);
                }
                else
                {
                    // The cache can hold null, because the store after the query below saves null
                    // when nothing was found; such a hit reports NotFoundInDatabase without
                    // querying again.
                    return new ConfigurationParameterAndValue(confName, cachevalue, PQZStatus.NotFoundInDatabase);
                }
            }
            // Same latest-valid-row query as GetComponentTypeFromDB, built for the requested
            // parameter.
            SelectQuery lastConfValueQuery = new SelectQuery("SELECT ConfValue, TimeStamp FROM Conf_Configurations C1 INNER JOIN (SELECT ConfName, MAX(TimeStamp) AS MaxTimeStamp FROM Conf_Configurations WHERE ConfName = @confName AND ConfType = @confType AND IsValid = 1 GROUP BY ConfName, ConfType) C2 ON C1.TimeStamp = C2.MaxTimeStamp AND C1.ConfName = C2.ConfName WHERE IsValid = 1".ToString());
            lastConfValueQuery.AddParameter("confName", confName.ToString());
            lastConfValueQuery.AddParameter("confType", confName.ParameterType.ToString());
            _connectionCounter++;
            using (DataAgent dataAgent = GetDataAgent())
            {
                // Stays 0 when the query returns no row.
                Int64 tempConfTimeStamp = 0;
                dataAgent.OpenConnection();
                using (DbDataReader reader = dataAgent.ExecuteReader(lastConfValueQuery))
                {
                    string dbvalue = null;
                    if (reader.Read())
                    {
                        if (!DBNull.Value.Equals(reader[0]))
                        {
                            dbvalue = (string)reader.GetString(0);
                        }
                        tempConfTimeStamp = reader.GetInt64(1);
                    }
                    // No row or a NULL ConfValue leaves cachevalue null, which is reported below
                    // as NotFoundInDatabase rather than as a NoValue.
                    if (dbvalue != null)
                    {
                        cachevalue = ConfigurationParametersUtils.GetConfigurationValue(confName.ParameterType, dbvalue);
                    }
                }
                // Caches the result even when it is null, using timestamp 0 when no row exists, so
                // later calls for this parameter can be answered from the cache.
                _configurationCache.SetConfiguration(confName, cachevalue, tempConfTimeStamp);
            }
            if (cachevalue != null)
            {
                returnValue = new ConfigurationParameterAndValue(confName, cachevalue, PQZStatus.OK);
            }
            else
            {
                returnValue = new ConfigurationParameterAndValue(confName, cachevalue, PQZStatus.NotFoundInDatabase);
            }
            return returnValue;
        }

        /// <summary>
        /// Gets last incl. configuration value of the parameger in the database and its insertion time
        /// </summary>
        /// <param name="confName"></param>
        /// <param name="timeStamp"></param>
        /// <returns></returns>
        public virtual ConfigurationParameterAndValue GetLastConfiguration(ConfigurationParameterBase confName, out Int64 timeStamp)
        {
            timeStamp = 0;
            BaseValue value = null;
            // On a hit, TryGetConfiguration overwrites timeStamp with the cached time.
            if (this._configurationCache.TryGetConfiguration(confName, out value, out timeStamp))
            {
                // Unlike the overload above, any cache hit is reported OK, even when the cached
                // value is null.
                return new ConfigurationParameterAndValue(confName, value, PQZStatus.OK);
            }

            ConfigurationParameterAndValue returnValue;
            SelectQuery lastConfValueQuery = new SelectQuery("SELECT ConfValue, TimeStamp FROM Conf_Configurations C1 INNER JOIN (SELECT ConfName, MAX(TimeStamp) AS MaxTimeStamp FROM Conf_Configurations WHERE ConfName = @confName AND ConfType = @confType AND IsValid = 1 GROUP BY ConfName, ConfType) C2 ON C1.TimeStamp = C2.MaxTimeStamp AND C1.ConfName = C2.ConfName WHERE IsValid = 1");
            lastConfValueQuery.AddParameter("confName", confName.ToString());
            lastConfValueQuery.AddParameter("confType", confName.ParameterType.ToString());
            _connectionCounter++;
            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.OpenConnection();

                using (DbDataReader reader = dataAgent.ExecuteReader(lastConfValueQuery))
                {
                    string dbvalue = null;
                    if (reader.Read())
                    {
                        if (!DBNull.Value.Equals(reader[0]))
                        {
                            dbvalue = (string)reader.GetString(0);
                        }
                        // Gives the caller the database timestamp; it stays 0 when no row is
                        // found.
                        timeStamp = reader.GetInt64(1);
                    }
                    if (dbvalue != null)
                    {
                        value = ConfigurationParametersUtils.GetConfigurationValue(confName.ParameterType, dbvalue);
                    }
                }
                // Caches the value, null included, with the timestamp just read.
                _configurationCache.SetConfiguration(confName, value, timeStamp);
            }
            if (value != null)
            {
                returnValue = new ConfigurationParameterAndValue(confName, value, PQZStatus.OK);
            }
            else
            {
                returnValue = new ConfigurationParameterAndValue(confName, value, PQZStatus.NotFoundInDatabase);
            }
            return returnValue;
        }

        /// <summary>
        /// Takes bunch of configuration parameters and gets their last values. Thats why it is called bulk.
        /// </summary>
        /// <param name="confParamList"></param>
        /// <returns></returns>
        public virtual Dictionary<ConfigurationParameterAndValue, Int64> GetLastConfigurationAndTime(IEnumerable<ConfigurationParameterBase> confParamList)
        {
            // value and time are shared across all iterations as out targets and reader results.
            Int64 time = 0;
            BaseValue value = null;
            ConfigurationParameterAndValue newconfPAndV = null;

            Dictionary<ConfigurationParameterAndValue, Int64> returnedDict = new Dictionary<ConfigurationParameterAndValue, Int64>();
            // An empty input returns an empty dictionary without touching the cache or the
            // database.
            if (confParamList.Count() == 0)
            {
                return returnedDict;
            }

            // Numbers each cache miss so that every one gets its own pair of parameter names:
            // confName1/confType1, confName2/confType2, and so on.
            int i = 0;
            SelectQuery scriptQuery = new SelectQuery();
            StringBuilder conditionQuery = new StringBuilder();
            string queryString;
            foreach (var confPar in confParamList)
            {
                if (this._configurationCache.TryGetConfiguration(confPar, out value, out time))
                {
                    // Cache hits are keyed by a new ConfigurationParameterAndValue built from the
                    // cached value, with the cached time as the dictionary value.
                    newconfPAndV = new ConfigurationParameterAndValue(confPar, value, PQZStatus.OK);
                    returnedDict.Add(newconfPAndV, time);
                }
                else
                {
                    i++;
                    string confName = "confName" + i.ToString();
                    string confType = "confType" + i.ToString();
                    // Adds one "(ConfName = @confNameN AND ConfType = @confTypeN) OR " term per
                    // miss; the values are bound as parameters, not written into the SQL text.
                    conditionQuery.Append("(ConfName = @" + confName + " AND ConfType = @" + confType + ") OR ");
                    scriptQuery.AddParameter(confName, confPar.ToString());
                    scriptQuery.AddParameter(confType, confPar.ParameterType.ToString());
                }
            }
            if (conditionQuery.Length != 0)
            {
                // Drops the trailing " OR " (4 characters) and wraps the chain in parentheses so
                // that "AND IsValid = 1" applies to every term. Example with two misses:
                // ((ConfName = @confName1 AND ConfType = @confType1) OR (ConfName = @confName2 AND
                // ConfType = @confType2)).
                conditionQuery.Remove(conditionQuery.Length - 4, 4);
                conditionQuery.Insert(0, "(");
                conditionQuery.Append(")");
            }
            else
            {
                // Every parameter was a cache hit, so no query is needed.
                return returnedDict;
            }
            // One query returns the latest valid row for every missed parameter: the inner select
            // takes the largest timestamp per name and type, and the join fetches the row at it.
            queryString = "SELECT C1.ConfName,ConfType,ConfValue,TimeStamp FROM Conf_Configurations" +
                          " C1 INNER JOIN (SELECT ConfName, MAX(TimeStamp) AS MaxTimeStamp FROM Conf_Configurations" +
                          " WHERE " + conditionQuery + " AND IsValid = 1 GROUP BY ConfName, ConfType) C2 ON C1.TimeStamp = C2.MaxTimeStamp AND C1.ConfName = C2.ConfName WHERE IsValid = 1";
            // The SelectQuery was created empty so that parameters could be added inside the loop;
            // the text, which depends on those conditions, is given to it here.
            scriptQuery.InsertQuery(queryString);
            _connectionCounter++;
            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.OpenConnection();

                using (DbDataReader reader = dataAgent.ExecuteReader(scriptQuery))
                {
                    while (reader.Read())
                    {
                        string dbvalue = null;
                        // Rows come back unordered and unmatched to the input, so each one is
                        // identified by its name and type strings.
                        string confNameStr = reader.GetString(0);
                        string confTypeStr = reader.GetString(1);
                        if (!DBNull.Value.Equals(reader[2]))
                        {
                            dbvalue = (string)reader.GetString(2);
                        }
                        time = reader.GetInt64(3);
                        // Rows with a NULL ConfValue are skipped. Those parameters, like ones with
                        // no valid row, are missing from the result and are not cached, so later
                        // calls query them again.
                        if (dbvalue != null)
                        {
                            // The key is rebuilt from the stored strings instead of reusing the
                            // caller's parameter object.
                            ConfigurationParameterBase confName = ConfigurationParametersUtils.GetConfigurationBase(confNameStr, confTypeStr);
                            value = ConfigurationParametersUtils.GetConfigurationValue(confTypeStr, dbvalue);
                            newconfPAndV = new ConfigurationParameterAndValue(confName, value, PQZStatus.OK);
                            returnedDict.Add(newconfPAndV, time);
                            // Caches the database timestamp together with the value.
                            this._configurationCache.SetConfiguration(confName, value, time);
                        }
                    }
                }
            }
            return returnedDict;
        }

        /// <summary>
        /// Takes bunch of configuration parameters and gets their last values. Thats why it is called bulk.
        /// </summary>
        /// <param name="confParamList"></param>
        /// <returns></returns>
        public virtual Dictionary<ConfigurationParameterBase, BaseValue> GetLastConfiguration(IEnumerable<ConfigurationParameterBase> confParamList)
        {
            Int64 time = 0;
            BaseValue value = null;

            Dictionary<ConfigurationParameterBase, BaseValue> returnedDict = new Dictionary<ConfigurationParameterBase, BaseValue>();
            // An empty input returns an empty dictionary without a query.
            if (confParamList.Count() == 0)
            {
                return returnedDict;
            }

            int i = 0;
            SelectQuery scriptQuery = new SelectQuery();
            StringBuilder conditionQuery = new StringBuilder();
            string queryString;
            foreach (var confPar in confParamList)
            {
                if (this._configurationCache.TryGetConfiguration(confPar, out value, out time))
                {
                    // Keyed by the caller's parameter object. A parameter listed twice and found
                    // in the cache makes Dictionary.Add throw an ArgumentException.
                    returnedDict.Add(confPar, value);
                }
                else
                {
                    // Same numbered-parameter scheme as GetLastConfigurationAndTime.
                    i++;
                    string confName = "confName" + i.ToString();
                    string confType = "confType" + i.ToString();
                    conditionQuery.Append("(ConfName = @" + confName + " AND ConfType = @" + confType + ") OR ");
                    scriptQuery.AddParameter(confName, confPar.ToString());
                    scriptQuery.AddParameter(confType, confPar.ParameterType.ToString());
                }
            }
            if (conditionQuery.Length != 0)
            {
                // Removes the last " OR " and adds outer parentheses so that IsValid = 1 covers
                // all terms.
                conditionQuery.Remove(conditionQuery.Length - 4, 4);
                conditionQuery.Insert(0, "(");
                conditionQuery.Append(")");
            }
            else
            {
                // All parameters were answered from the cache.
                return returnedDict;
            }
            queryString = "SELECT C1.ConfName,ConfType,ConfValue,TimeStamp FROM Conf_Configurations" +
                          " C1 INNER JOIN (SELECT ConfName, MAX(TimeStamp) AS MaxTimeStamp FROM Conf_Configurations" +
                          " WHERE " + conditionQuery + " AND IsValid = 1 GROUP BY ConfName, ConfType) C2 ON C1.TimeStamp = C2.MaxTimeStamp AND C1.ConfName = C2.ConfName WHERE IsValid = 1";
            scriptQuery.InsertQuery(queryString);
            _connectionCounter++;
            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.OpenConnection();

                using (DbDataReader reader = dataAgent.ExecuteReader(scriptQuery))
                {
                    while (reader.Read())
                    {
                        string dbvalue = null;
                        string confNameStr = reader.GetString(0);
                        string confTypeStr = reader.GetString(1);
                        if (!DBNull.Value.Equals(reader[2]))
                        {
                            dbvalue = (string)reader.GetString(2);
                        }
                        time = reader.GetInt64(3);
                        // NULL values are skipped, so those parameters are missing from the result
                        // and stay uncached.
                        if (dbvalue != null)
                        {
                            // The database keys come from GetConfigurationBase, so a caller's
                            // lookup by its own parameter object depends on how that type defines
                            // equality.
                            ConfigurationParameterBase confName = ConfigurationParametersUtils.GetConfigurationBase(confNameStr, confTypeStr);
                            value = ConfigurationParametersUtils.GetConfigurationValue(confTypeStr, dbvalue);
                            returnedDict.Add(confName, value);
                            // Caches each value found with its database timestamp.
                            this._configurationCache.SetConfiguration(confName, value, time);
                        }
                    }
                }
            }
            return returnedDict;
        }

        /// <summary>
        /// Gets given configuration parameters time series values among given time span.It also gets last value before the start time.
        /// </summary>
        /// <param name="confName"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        public virtual List<ConfigurationValueAndTimes<BaseValue>> GetConfigurationByTime(ConfigurationParameterBase confName, Int64 start, Int64 end)
        {
            // start equal to end is allowed and returns the value in effect at that instant, plus
            // any row stamped exactly then.
            if (start > end)
            {
                throw new Exception("End time must be bigger than start time");
            }

            List<ConfigurationValueAndTimes<BaseValue>> list = new List<ConfigurationValueAndTimes<BaseValue>>();
            BaseValue outConfValue = null;
            // Loads every valid row up to end with no lower bound; the rows before start are
            // trimmed in memory below.
            SelectQuery q = new SelectQuery("SELECT ConfValue, TimeStamp FROM Conf_Configurations WHERE ConfName = @confName  AND ConfType = @confType AND timeStamp <= @timestamp AND IsValid = 1;".ToString());
            q.AddParameter("confName", confName.ToString());
            q.AddParameter("confType", confName.ParameterType.ToString());
            q.AddParameter("timestamp", end);
            _connectionCounter++;
            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.OpenConnection();

                using (DbDataReader reader = dataAgent.ExecuteReader(q))
                {
                    string dbvalue = null;
                    while (reader.Read())
                    {
                        if (!DBNull.Value.Equals(reader[0]))
                        {
                            dbvalue = (string)reader.GetString(0);
                        }
                        Int64 time = reader.GetInt64(1);
                        if (dbvalue != null)
                        {
                            outConfValue = ConfigurationParametersUtils.GetConfigurationValue(confName.ParameterType, dbvalue);
                        }
                        else
                        {
                            outConfValue = new NoValue(confName.ParameterType);
                        }
                        // Each row becomes a (value, StartTime) pair.
                        ConfigurationValueAndTimes<BaseValue> tempCVATS = new ConfigurationValueAndTimes<BaseValue>(outConfValue, time);
                        list.Add(tempCVATS);
                    }

                    if (list.Count > 0)
                    {
                        // The trimming below assumes the sort gives ascending StartTime.
                        list.Sort();
                        int count = 0;
                        foreach (ConfigurationValueAndTimes<BaseValue> item in list)
                        {
                            // Counts the rows at or before start; the count stops at the first row
                            // later than start.
                            if (item.StartTime > start)
                            {
                                break;
                            }
                            count++;
                        }
                        // Keeps the last row at or before start, which is the value already in
                        // effect when the range begins. Example: rows at 10, 20, 30, 40 with start
                        // 25: the count is 2, minus one gives 1, so only row 10 is removed and
                        // [20, 30, 40] is returned.
                        count--;
                        // With zero or one row at or before start, the count is at most 0 and
                        // nothing is removed.
                        if (count > 0)
                        {
                            list.RemoveRange(0, count);
                        }
                    }
                }
            }
            // The first entry may lie before start; it carries the value in effect at start.
            return list;
        }
    }
}
