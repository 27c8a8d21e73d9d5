using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.DataBase.DAL;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;


namespace FENROBEX.Server.DataBase.ComponentDAL
{
    /// <summary>
    /// Base class for component local data access layers.
    /// It contain common methods for component configuration
    /// update and setting in component database.
    /// </summary>
    public abstract partial class FENROBEXLocalComponentDAL : PQSDAL, IDisposable
    {
        #region Optional and in cache not needed configurations handling
        /// <summary>
        /// Sets configurations by workspace and value in configuration containter to new workspace
        /// </summary>
        /// <param name="confAndValues">Configurations and values that should be set.</param>
        /// <param name="timeStamp">Workspace that configurations and values in container have</param>
        /// <param name="isChannelCacheBuilded">true if channel cache is builded in method, otherwise false</param>
        /// <returns>Container with configurations and values that are not changed after update.</returns>
        public virtual ConfigurationParameterAndValueContainer SetConfigurationAllTogetherWithoutIsValidChange(ConfigurationParameterAndValueContainer confAndValues, long timeStamp, out bool isChannelCacheBuilded, out bool isElectricalConfsChanged)
        {
            // Gets its result in four phases: filter the input against the cache at timeStamp,
            // load the valid history of the remaining parameters, decide per parameter which rows
            // to write, then execute the batch and refresh the cache. Channel and network-feeder
            // parameters are handled differently: a row of theirs that already holds the requested
            // value later on is moved back to timeStamp instead of inserting a duplicate.
            ScriptQuery query;
            List<ScriptQuery> queryList = new List<ScriptQuery>();
            StringBuilder sb = new StringBuilder(); //NOTE: for name query
            isChannelCacheBuilded = false;
            isElectricalConfsChanged = false;
            bool isModified;
            bool channelCacheBuilded;
            bool electricalConfsChanged;
            // Gathers every parameter whose history was examined or that is inserted fresh, with
            // its requested value; it is passed to UpdateNeededConfigurationInCache as the set to
            // refresh.
            ConfigurationParameterAndValueContainer divider = new ConfigurationParameterAndValueContainer();
            // Result container: receives the parameters whose written value ends up as the newest
            // entry in their history, plus every parameter inserted with no prior row. It is still
            // empty on the early return.
            ConfigurationParameterAndValueContainer oldConfigurationValues = new ConfigurationParameterAndValueContainer();
            int paramCount = 0;
            SelectQuery selectQuery = new SelectQuery();
            // Working copy that shrinks as items are settled; after the history pass, whatever is
            // left has no valid row in the table and is inserted.
            ConfigurationParameterAndValueContainer newConfAndValues = new ConfigurationParameterAndValueContainer(confAndValues);
            bool harmonicSettingChanged = false;
            bool debalanceSettingChanged = false;
            long newTimeStamp = long.MinValue;
            // oldTimeStamps and timeStampMovedParameters are always appended together, so index i
            // of one pairs with index i of the other in the multi-value UPDATE.
            List<long> oldTimeStamps = new List<long>();
            List<string> timeStampMovedParameters = new List<string>();
            foreach (ConfigurationParameterAndValue item in confAndValues)
            {
                isModified = false;
                var confParam = item.ConfigurationParameter;
                BaseValue val = null;
                // Items with any other status are dropped entirely: nothing is written for them
                // and they do not appear in the result.
                if (item.Status != PQZStatus.OK && item.Status != PQZStatus.Success_Expansion)
                {
                    newConfAndValues.Remove(item.ConfigurationParameter);
                    continue;
                }
                // A failed lookup is treated the same as having no cached value, so the item goes
                // on to the database path.
                if (!_configurationCache.TryGetConfiugrationByTime(confParam, timeStamp, out val))
                {
                    val = null;
                }
                if (val == null || !val.Equals(item.ConfigurationValue))
                {
                    // For channel and feeder parameters, val is replaced by the next value after
                    // timeStamp and newTimeStamp by its start. This lets the second comparison
                    // detect that the requested value already exists further ahead in time.
                    if (item.ConfigurationParameter is ChannelConfiguration)
                    {
                        isModified = true;
                        var channelConf = item.ConfigurationParameter as ChannelConfiguration;
                        ((ComponentConfigurationCache)_configurationCache).TryGetNextValOfChannelConfiguration(timeStamp, channelConf, out val, out newTimeStamp);
                    }
                    else if (item.ConfigurationParameter is NetworkFeederConfiguration)
                    {
                        isModified = true;
                        var feederConf = item.ConfigurationParameter as NetworkFeederConfiguration;
                        ((ComponentConfigurationCache)_configurationCache).TryGetNextValOfNetFeederConfiguration(timeStamp, feederConf, out val, out newTimeStamp);
                    }
                    // For other parameter types val is still the value at timeStamp, so this test
                    // repeats the first one and always succeeds here.
                    if (val == null || !val.Equals(item.ConfigurationValue))
                    {
                        // A null value is kept only for INT8 and STRING parameters, which are
                        // later stored as an empty string; for any other type the item is silently
                        // discarded.
                        if (item.ConfigurationValue == null && 
                            !(item.ConfigurationParameter.ParameterType.ToString() == FENROBEXType.INT8.ToString() || item.ConfigurationParameter.ParameterType.ToString() == FENROBEXType.STRING.ToString()))
                        {
                            newConfAndValues.Remove(item.ConfigurationParameter);
                            continue;
                        }
                        // Each item gets its own numbered placeholders, so the second accepted
                        // item adds "(ConfName = @confName2 AND ConfType = @confType2) OR " with
                        // matching parameters on selectQuery.
                        paramCount++;
                        string paramName = "confName" + paramCount.ToString();
                        string paramType = "confType" + paramCount.ToString();
                        sb.Append("(ConfName = @" + paramName + " AND ConfType = @" + paramType + ") OR ");                        
                        selectQuery.AddParameter(paramName, item.ConfigurationParameter.ToString());
                        selectQuery.AddParameter(paramType, item.ConfigurationParameter.ParameterType.ToString());
                    }
                    else
                    {
                        // Reached only when a channel or feeder parameter's next stored value
                        // equals the requested one. That future row is scheduled to have its
                        // timestamp moved back to timeStamp, and the matching rebuild flag is
                        // raised.
                        if (isModified)
                        {
                            oldTimeStamps.Add(newTimeStamp);
                            timeStampMovedParameters.Add(confParam.ToString());
                            if (item.ConfigurationParameter is ChannelConfiguration)
                            {
                                harmonicSettingChanged = true;
                            }
                            else if (item.ConfigurationParameter is NetworkFeederConfiguration)
                            {
                                debalanceSettingChanged = true;
                            }
                        }
                        newConfAndValues.Remove(item.ConfigurationParameter);
                    }
                }
                else
                {
                    // The cached value at timeStamp already equals the request, so the parameter
                    // needs no write.
                    newConfAndValues.Remove(item.ConfigurationParameter);
                }
            }

            if (sb.Length > 0)
            {
                // Strips the trailing " OR " (four characters) and wraps the clause. Two items
                // give "((ConfName = @confName1 AND ConfType = @confType1) OR (ConfName =
                // @confName2 AND ConfType = @confType2))".
                sb.Remove(sb.Length - 4, 4);
                sb.Insert(0, "(");
                sb.Append(")");
            }
            else
            {
                // No parameter needs a history lookup, but some channel or feeder rows may still
                // need moving. Only that part of the write is done, followed by the rebuilds, and
                // the empty result is returned.
                if (oldTimeStamps.Count > 0)
                {
                    // The first statement invalidates any valid row already at timeStamp, and the
                    // second then moves the old row onto timeStamp. Reversing them would
                    // invalidate the row just moved.
                    query = new ScriptQuery("UPDATE Conf_Configurations SET IsValid = 0 WHERE ConfName = @confName AND IsValid = 1 AND TimeStamp = @timestamp;" +
                                            "UPDATE Conf_Configurations SET TimeStamp = @timestamp WHERE ConfName = @confName AND IsValid = 1 AND TimeStamp = @oldTimeStamp;");
                    query.AddMultiValueParameter("confName", DBDataType.String, 0, timeStampMovedParameters);
                    query.AddMultiValueParameter("oldTimeStamp", DBDataType.Long, 0, oldTimeStamps);
                    query.AddParameter("timestamp", timeStamp);
                    queryList.Add(query);
                    // Rewrites every STD_TYPE_CH_ row whose stored value is 12 to 1. It is
                    // appended after the other statements so that it also covers rows written by
                    // them.
                    query = new ScriptQuery("UPDATE Conf_Configurations SET ConfValue = '1' WHERE ConfName LIKE 'STD_TYPE_CH_%' AND ConfValue = '12'");
                    queryList.Add(query);
                    _connectionCounter++;
                    using (DataAgent dataAgent = GetDataAgent())
                    {
                        dataAgent.ExecuteNonQuery(queryList);
                    }
                    _connectionCounter--;
                    // When both flags are set, the channel configuration is rebuilt first and the
                    // feeder configuration follows.
                    if (harmonicSettingChanged)
                    {
                        BuildChannelConfiguration();
                        isChannelCacheBuilded = true;
                        isElectricalConfsChanged = true;
                    }
                    if (debalanceSettingChanged)
                    {
                        BuildNetworkFeederConfiguration();
                        isElectricalConfsChanged = true;
                    }
                }
                return oldConfigurationValues;
            }
            List<string> parameters = new List<string>();
            List<string> types = new List<string>();
            List<string> vals = new List<string>();
            List<string> notModifiedParameters = new List<string>();
            List<string> notModifiedTypes = new List<string>();
            // Fetches every valid row of the selected parameters, in no stated order; the loop
            // below sorts them per parameter by StartTime.
            string selectQ = "SELECT ConfName,ConfType,ConfValue,TimeStamp FROM Conf_Configurations WHERE (" + sb + ") AND IsValid = 1";
            selectQuery.InsertQuery(selectQ);
            string configurationName = null;

            List<ConfigurationValueAndTimes<BaseValue>> configChanges = null;
            _connectionCounter++;
            // Maps each parameter to its valid history as a list ordered by StartTime. Each
            // entry's EndTime is set to the next entry's StartTime, so consecutive entries form
            // back-to-back intervals.
            Dictionary<ConfigurationParameterBase, List<ConfigurationValueAndTimes<BaseValue>>> fetchedConfigurationValues = new Dictionary<ConfigurationParameterBase, List<ConfigurationValueAndTimes<BaseValue>>>();
            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.OpenConnection();
                // The read runs inside a transaction that is committed once the reader has been
                // consumed.
                dataAgent.BeginTransaction();
                string configType;
                long verificationTimestamp;
                string configValue;
                using (DbDataReader dataReader = dataAgent.ExecuteReader(selectQuery))
                {
                    while (dataReader.Read())
                    {
                        configValue = null;

                        configurationName = dataReader.GetString(0);
                        configType = dataReader.GetString(1);
                        // A database NULL reaches GetConfigurationValue as a null string rather
                        // than throwing in GetString.
                        if (!DBNull.Value.Equals(dataReader[2]))
                        {
                            configValue = dataReader.GetString(2);
                        }
                        verificationTimestamp = dataReader.GetInt64(3);

                        var confParam = ConfigurationParametersUtils.GetConfigurationBase(configurationName, configType);
                        BaseValue confValue = ConfigurationParametersUtils.GetConfigurationValue(configType, configValue);

                        // The first row seen for a parameter starts its list; its EndTime stays as
                        // set by the constructor until a later row closes it.
                        if (!fetchedConfigurationValues.TryGetValue(confParam, out configChanges))
                        {
                            configChanges = new List<ConfigurationValueAndTimes<BaseValue>>();
                            ConfigurationValueAndTimes<BaseValue> confAndTime = new ConfigurationValueAndTimes<BaseValue>(confValue, verificationTimestamp);
                            configChanges.Add(confAndTime);
                            fetchedConfigurationValues.Add(confParam, configChanges);
                            continue;
                        }
                        else
                        {
                            ConfigurationValueAndTimes<BaseValue> confAndTime = new ConfigurationValueAndTimes<BaseValue>(confValue, verificationTimestamp);
                            int configChangesMaxIndex = configChanges.Count;
                            // Fast path for rows that arrive newer than the current last entry.
                            // With [100] holding and 300 arriving, entry 100 gets EndTime 300 and
                            // 300 is appended.
                            if (configChanges[configChangesMaxIndex - 1].StartTime < confAndTime.StartTime)
                            {
                                configChanges[configChangesMaxIndex - 1].EndTime = confAndTime.StartTime;
                                configChanges.Add(confAndTime);
                            }
                            else 
                            {
                                // Out-of-order row: insert it before the first entry that starts
                                // later. With [100-300, 300-...] and 200 arriving, i stops at 1,
                                // the new entry becomes 200-300, and entry 100 is closed at 200.
                                int i;
                                for (i = 0; i < configChangesMaxIndex; ++i)
                                {
                                    if (configChanges[i].StartTime > confAndTime.StartTime)
                                    {
                                        break;
                                    }
                                }
                                // No later entry exists, which here means the row's start equals
                                // the last start, so it is placed just before the last entry.
                                if (i >= configChanges.Count)
                                {
                                    i = configChanges.Count - 1;
                                }
                                confAndTime.EndTime = configChanges[i].StartTime;
                                configChanges.Insert(i, confAndTime);
                                if (i != 0)
                                {
                                    configChanges[i - 1].EndTime = confAndTime.StartTime;
                                }
                            }
                        }
                    }
                }
                dataAgent.CommitTransaction();
            }
            _connectionCounter--;


            // Decision pass: for each parameter that has history and is still pending, choose
            // between inserting at timeStamp, moving a later row back, or doing nothing.
            foreach (KeyValuePair<ConfigurationParameterBase, List<ConfigurationValueAndTimes<BaseValue>>> pair in fetchedConfigurationValues)
            {
                var parameter = pair.Key;
                List<ConfigurationValueAndTimes<BaseValue>> changes = pair.Value;
                ConfigurationParameterAndValue containerConfig;
                if (!newConfAndValues.TryGetValue(parameter, out containerConfig))
                {
                    continue;
                }
                else
                {
                    // Once a parameter is handled here it leaves the pending set, so it is not
                    // inserted again by the fresh-parameter loop below.
                    newConfAndValues.Remove(parameter);
                    divider.Add(containerConfig.ConfigurationParameter, containerConfig.ConfigurationValue);

                    int i = 0;
                    // timeStamp lies before the oldest stored entry. If that entry already holds
                    // the requested value, its row is moved back to timeStamp; otherwise a new row
                    // is inserted ahead of the history.
                    if (timeStamp < changes[i].StartTime)
                    {
                        if (object.Equals(containerConfig.ConfigurationValue, changes[i].Value))
                        {
                            timeStampMovedParameters.Add(parameter.ToString());
                            oldTimeStamps.Add(changes[i].StartTime);
                        }
                        else
                        {
                            parameters.Add(parameter.ToString());
                            types.Add(parameter.ParameterType.ToString());
                            if (containerConfig.ConfigurationValue != null)
                            {
                                vals.Add(containerConfig.ConfigurationValue.ToString());
                            }
                            else
                            {
                                vals.Add("");
                            }
                        }
                        continue;
                    }
                    else
                    {
                        // Searches for the interval that contains timeStamp (StartTime <=
                        // timeStamp < EndTime); every branch inside ends the search.
                        while (i < changes.Count)
                        {
                            if (changes[i].StartTime <= timeStamp && timeStamp < changes[i].EndTime)
                            {
                                // The value in force at timeStamp already matches, so nothing is
                                // written.
                                if (changes[i].Value.Equals(containerConfig.ConfigurationValue))
                                {
                                    break;
                                }
                                // An entry starts exactly at timeStamp with a different value: a
                                // new row is inserted and the existing row at timeStamp is queued
                                // for invalidation. If it was the newest entry, the new value
                                // becomes current and is reported in the result.
                                if (changes[i].StartTime == timeStamp)
                                {
                                    parameters.Add(parameter.ToString());
                                    types.Add(parameter.ParameterType.ToString());
                                    if (containerConfig.ConfigurationValue != null)
                                    {
                                        vals.Add(containerConfig.ConfigurationValue.ToString());
                                    }
                                    else
                                    {
                                        vals.Add("");
                                    }
                                    notModifiedParameters.Add(parameter.ToString());
                                    notModifiedTypes.Add(parameter.ParameterType.ToString());

                                    if (changes.Count - 1 == i)
                                    {
                                        oldConfigurationValues.Add(parameter, containerConfig.ConfigurationValue);
                                    }
                                    break;
                                }

                                // timeStamp falls in the newest interval: the new row becomes the
                                // latest value, so it is also reported in the result.
                                if (changes.Count - 1 == i)
                                {
                                    parameters.Add(parameter.ToString());
                                    types.Add(parameter.ParameterType.ToString());
                                    if (containerConfig.ConfigurationValue != null)
                                    {
                                        vals.Add(containerConfig.ConfigurationValue.ToString());
                                    }
                                    else
                                    {
                                        vals.Add("");
                                    }
                                    oldConfigurationValues.Add(parameter, containerConfig.ConfigurationValue);
                                    break;
                                }
                                else
                                {
                                    // The following interval already carries the requested value.
                                    // Its row is moved back to timeStamp instead of inserting a
                                    // duplicate; for history 100:A, 300:B and a request B at 200,
                                    // row 300 becomes row 200.
                                    if (changes[i + 1].Value.Equals(containerConfig.ConfigurationValue))
                                    {
                                        timeStampMovedParameters.Add(parameter.ToString());
                                        oldTimeStamps.Add(changes[i + 1].StartTime);
                                        break;
                                    }
                                    else
                                    {
                                        parameters.Add(parameter.ToString());
                                        types.Add(parameter.ParameterType.ToString());
                                        if (containerConfig.ConfigurationValue != null)
                                        {
                                            vals.Add(containerConfig.ConfigurationValue.ToString());
                                        }
                                        else
                                        {
                                            vals.Add("");
                                        }
                                        break;
                                    }
                                }
                            }
                            ++i;
                        }
                    }

                }
            }
            // Receives the parameters with no valid row in the table;
            // UpdateNeededConfigurationInCache gets it separately from divider.
            ConfigurationParameterAndValueContainer insertedConfAndValues = new ConfigurationParameterAndValueContainer();
            // Everything still pending had no valid row at all: it is inserted at timeStamp (null
            // as an empty string), marked for cache refresh, and reported in the result.
            foreach (ConfigurationParameterAndValue item in newConfAndValues)
            {
                var param = item.ConfigurationParameter.ToString();
                var type = item.ConfigurationParameter.ParameterType.ToString();
                if (item.ConfigurationValue == null)
                {
                    parameters.Add(param);
                    types.Add(type);
                    vals.Add(string.Empty);
                }
                else
                {
                    parameters.Add(param);
                    types.Add(type);
                    vals.Add(item.ConfigurationValue.ToString());
                }
                divider.Add(item.ConfigurationParameter, item.ConfigurationValue);
                insertedConfAndValues.Add(item);
                oldConfigurationValues.Add(item.ConfigurationParameter, item.ConfigurationValue);
            }


            // Must run before the INSERT further down, because its WHERE (IsValid = 1 at
            // timeStamp) would otherwise also invalidate the row just inserted.
            if (notModifiedParameters.Count > 0)
            {
                query = new ScriptQuery("UPDATE Conf_Configurations SET IsValid = 0 WHERE ConfName = @confName AND ConfType = @confType AND TimeStamp = @timestamp AND IsValid = 1;");
                query.AddMultiValueParameter("confName", DBDataType.String, 0, notModifiedParameters);
                query.AddMultiValueParameter("confType", DBDataType.String, 0, notModifiedTypes);
                query.AddParameter("timestamp", timeStamp);
                queryList.Add(query);
            }

            // Same two-step invalidate-then-move script as the early path; it runs before the
            // INSERT for the same reason.
            if (timeStampMovedParameters.Count > 0)
            {            
                query = new ScriptQuery("UPDATE Conf_Configurations SET IsValid = 0 WHERE ConfName = @confName AND IsValid = 1 AND TimeStamp = @timestamp;" +
                                        "UPDATE Conf_Configurations SET TimeStamp = @timestamp WHERE ConfName = @confName AND IsValid = 1 AND TimeStamp = @oldTimeStamp");
                query.AddMultiValueParameter("confName", DBDataType.String, 0, timeStampMovedParameters);
                query.AddMultiValueParameter("oldTimeStamp", DBDataType.Long, 0, oldTimeStamps);
                query.AddParameter("timestamp", timeStamp);
                queryList.Add(query);
            }

            // One INSERT with parallel multi-value lists: parameters, types and vals are always
            // appended together, so their indexes line up.
            if (parameters.Count > 0)
            {
                query = new ScriptQuery("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES (@confName,@confType,@confValue,@timestamp,1)");
                query.AddMultiValueParameter("confName", DBDataType.String, 0, parameters);
                query.AddMultiValueParameter("confType", DBDataType.String, 0, types);
                query.AddMultiValueParameter("confValue", DBDataType.String, 0, vals);
                query.AddParameter("timestamp", timeStamp);
                queryList.Add(query);
            }

            // The STD_TYPE_CH_ 12-to-1 rewrite is added only when there is other work, and it is
            // placed last.
            if (queryList.Count > 0)
            {
                query = new ScriptQuery("UPDATE Conf_Configurations SET ConfValue = @val WHERE ConfName LIKE @confName AND ConfValue = @oldVal;");
                query.AddParameter("val", 1);
                query.AddParameter("confName", "STD_TYPE_CH_%");
                query.AddParameter("oldVal", 12);
                queryList.Add(query);
            }


            // The statements run in the order queued: invalidations, timestamp moves, inserts,
            // then the rewrite.
            if (queryList.Count > 0)
            {
                _connectionCounter++;
                using (DataAgent dataAgent = GetDataAgent())
                {
                    dataAgent.ExecuteNonQuery(queryList);
                }
                _connectionCounter--;
            }


            //UPDATE CACHE
            UpdateNeededConfigurationInCache(timeStamp, divider, insertedConfAndValues,
                                             out channelCacheBuilded,
                                             out electricalConfsChanged);

            // Rebuilds run after the cache update; a channel rebuild is requested either by the
            // cache update or by a moved channel row, and it also sets isElectricalConfsChanged.
            if (channelCacheBuilded || harmonicSettingChanged)
            {
                BuildChannelConfiguration();
                isChannelCacheBuilded = true;
                isElectricalConfsChanged = true;
            }

            if (electricalConfsChanged || debalanceSettingChanged)
            {
                BuildNetworkFeederConfiguration();
                isElectricalConfsChanged = true;
            }

            // Holds only the parameters whose new value is now the newest entry or that were newly
            // inserted.
            return oldConfigurationValues;

        }



        /// <summary>
        /// Sets configuration for configurations where workspace has changed to new workspace. 
        /// Values in configurations are changed. That means if there are already 
        /// configurations for workspace 0 and workspace that is given, configurations 
        /// in container will be updated with value that is it's value. 
        /// </summary>
        /// <param name="confAndValues">Configurations that should be set</param>
        /// <param name="timeStamp">new workspace</param>
        /// <param name="isChannelCacheBuilded">true if channel cache is builded in method, otherwise false</param>
        /// <returns>Container with configurations and values that are not changed after update.</returns>
        public virtual ConfigurationParameterAndValueContainer SetConfigurationByUpdatingToNewValue(ConfigurationParameterAndValueContainer confAndValues, long timeStamp, out bool isChannelCacheBuilded, out bool isElectricalConfsChanged)
        {
            // Variant that treats each parameter as having one current value. Rather than adding
            // history, it overwrites the valid rows of parameters that already exist and inserts
            // the rest. An item's own Timestamp, when set, overrides the timeStamp argument for
            // that item. A null or empty container throws, and if no item differs from the cache
            // an empty container is returned before any query runs.
            if (confAndValues == null || confAndValues.Count == 0)
            {
                throw new Exception("Given container is null or empty");
            }
            string query;
            ScriptQuery q;
            SelectQuery selectQuery = new SelectQuery();
            List<ScriptQuery> queryList = new List<ScriptQuery>();
            StringBuilder sb = new StringBuilder(); //NOTE: for name query
            int paramCounter = 0;
            isChannelCacheBuilded = false;
            isElectricalConfsChanged = false;
            ConfigurationParameterAndValueContainer oldConfigurationValues = new ConfigurationParameterAndValueContainer();
            ConfigurationParameterAndValueContainer modifiedConfigurationValues = new ConfigurationParameterAndValueContainer();
            // Starts as a copy of the input and shrinks. Items matched to an existing row move to
            // modifiedConfigurationValues, and what remains is inserted as new rows.
            ConfigurationParameterAndValueContainer notChangedConfAndValues = new ConfigurationParameterAndValueContainer(confAndValues);
            bool channelConfChanged = false;
            bool feederConfChanged = false;
            BaseValue val;
            long cacheTimestamp;
            // Each item is handled with currTimestamp, recomputed in every loop from the item's
            // own Timestamp or, when that is null, from timeStamp.
            long currTimestamp = timeStamp;
            foreach (ConfigurationParameterAndValue item in confAndValues)
            {
                if (item.Status != PQZStatus.OK && item.Status != PQZStatus.Success_Expansion)
                {
                    notChangedConfAndValues.Remove(item.ConfigurationParameter);
                    continue;
                }
                if (item.Timestamp != null)
                {
                    currTimestamp = (long)item.Timestamp;
                }
                else
                {
                    currTimestamp = timeStamp;
                }
                var configParam = item.ConfigurationParameter;
                val = null;
                // Reads the cached value together with the timestamp it was set at, not the value
                // at a given time.
                _configurationCache.TryGetConfiguration(configParam, out val, out cacheTimestamp);
                // An item needs the database if the cache has no value, if its timestamp is older
                // than the cached one, or if its value differs. Even an equal value is rewritten
                // when it is older than the cache entry.
                if (val == null || currTimestamp < cacheTimestamp || !val.Equals(item.ConfigurationValue))
                {
                    if (item.ConfigurationValue == null && 
                        !( item.ConfigurationParameter.ParameterType.ToString() == FENROBEXType.INT8.ToString() || item.ConfigurationParameter.ParameterType.ToString() == FENROBEXType.STRING.ToString()))
                    {
                        notChangedConfAndValues.Remove(item.ConfigurationParameter);
                        continue;
                    }
                    paramCounter++;
                    string paramName = "confName" + paramCounter.ToString();
                    string paramType = "confType" + paramCounter.ToString();
                    sb.Append("(ConfName = @" + paramName + " AND ConfType = @" + paramType + ") OR ");
                    selectQuery.AddParameter(paramName, item.ConfigurationParameter.ToString());
                    selectQuery.AddParameter(paramType, item.ConfigurationParameter.ParameterType.ToString());
                }
                else
                {
                    notChangedConfAndValues.Remove(item.ConfigurationParameter);
                }
            }

            if (sb.Length > 0)
            {
                sb.Remove(sb.Length - 4, 4);
                sb.Insert(0, "(");
                sb.Append(")");
            }
            else
            {
                // Nothing differs from the cache, so no query runs and the empty container is
                // returned.
                return oldConfigurationValues;
            }
            // The derived table finds the newest valid TimeStamp per name and type among the
            // selected parameters. The join then returns only the valid rows at that timestamp,
            // one current row per parameter.
            query = "SELECT C1.ConfName,ConfType,ConfValue,TimeStamp FROM Conf_Configurations C1 INNER JOIN " +
                    "(SELECT ConfName,MAX(TimeStamp) AS MaxTimeStamp FROM Conf_Configurations WHERE " +
                    sb + " AND IsValid = 1 GROUP BY ConfName, ConfType) C2 " +
                    "ON C1.TimeStamp = C2.MaxTimeStamp AND C1.ConfName = C2.ConfName WHERE IsValid = 1";
            string configurationName = null;

            // The WHERE has no timestamp condition, so every valid row of that name and type
            // receives the new value and timestamp.
            string changeOldQuery = "UPDATE Conf_Configurations SET ConfValue = @val, TimeStamp = @timestamp WHERE ConfName = @confName AND ConfType = @confType AND IsValid = 1;";

            selectQuery.InsertQuery(query);
            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.OpenConnection();
                using (DbDataReader dataReader = dataAgent.ExecuteReader(selectQuery))
                {
                    string configType;
                    string configValue = null;
                    while (dataReader.Read())
                    {
                        configValue = null;
                        configurationName = dataReader.GetString(0);
                        configType = dataReader.GetString(1);
                        if (!DBNull.Value.Equals(dataReader[2]))
                        {
                            configValue = dataReader.GetString(2);
                        }
                        dataReader.GetInt64(3);

                        var confParam = ConfigurationParametersUtils.GetConfigurationBase(configurationName, configType);
                        BaseValue confValue = ConfigurationParametersUtils.GetConfigurationValue(configType, configValue);

                        ConfigurationParameterAndValue item;
                        // Only rows that match a still-pending item are used. Matching moves the
                        // item to modifiedConfigurationValues even when the stored value already
                        // equals it, so its cache entry is still set below.
                        if (notChangedConfAndValues.TryGetValue(confParam, out item))
                        {
                            if (item.Timestamp != null)
                            {
                                currTimestamp = (long)item.Timestamp;
                            }
                            else
                            {
                                currTimestamp = timeStamp;
                            }
                            modifiedConfigurationValues.Add(item);
                            notChangedConfAndValues.Remove(confParam);
                            // A null request writes an empty string, but only when the stored
                            // value is not already empty; either way nothing is added to the
                            // result in the empty case.
                            if (item.ConfigurationValue == null)
                            {
                                if (!String.IsNullOrEmpty(configValue))
                                {
                                    q = new ScriptQuery(changeOldQuery);
                                    q.AddParameter("val", "");
                                    q.AddParameter("TimeStamp", currTimestamp);
                                    q.AddParameter("confName", item.ConfigurationParameter.ToString());
                                    q.AddParameter("confType", item.ConfigurationParameter.ParameterType.ToString());
                                    queryList.Add(q);
                                    oldConfigurationValues.Add(item.ConfigurationParameter, item.ConfigurationValue);
                                }
                            }
                            else if (!item.ConfigurationValue.Equals(confValue))
                            {

                                // The stored value differs: the row is overwritten with the new
                                // value and currTimestamp, and the parameter is reported in the
                                // result.
                                q = new ScriptQuery(changeOldQuery);
                                q.AddParameter("val", item.ConfigurationValue.ToString());
                                q.AddParameter("TimeStamp", currTimestamp);
                                q.AddParameter("confName", item.ConfigurationParameter.ToString());
                                q.AddParameter("confType", item.ConfigurationParameter.ParameterType.ToString());
                                queryList.Add(q);
                                oldConfigurationValues.Add(item.ConfigurationParameter, item.ConfigurationValue);
                            }
                        }
                    }
                }
            }



            query = "INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES (@confName, @confType, @val, @timestamp, 1);";

            // Items without any valid current row get a fresh valid row at their own timestamp; a
            // null value is stored as an empty string.
            foreach (ConfigurationParameterAndValue item in notChangedConfAndValues)
            {
                if (item.Timestamp != null)
                {
                    currTimestamp = (long)item.Timestamp;
                }
                else
                {
                    currTimestamp = timeStamp;
                }
                configurationName = item.ConfigurationParameter.ToString();
                var configType = item.ConfigurationParameter.ParameterType.ToString();
                if (item.ConfigurationValue == null)
                {
                    q = new ScriptQuery(query);
                    q.AddParameter("val", "");
                    q.AddParameter("timestamp", currTimestamp);
                    q.AddParameter("confName", configurationName);
                    q.AddParameter("confType", configType);
                    queryList.Add(q);
                }
                else
                {
                    q = new ScriptQuery(query);
                    q.AddParameter("val", item.ConfigurationValue.ToString());
                    q.AddParameter("timestamp", currTimestamp);
                    q.AddParameter("confName", configurationName);
                    q.AddParameter("confType", configType);
                    queryList.Add(q);
                }
                modifiedConfigurationValues.Add(item);
                oldConfigurationValues.Add(item.ConfigurationParameter, item.ConfigurationValue);
            }

            // All updates and inserts go to the database in one call before the cache is touched.
            if (queryList.Count > 0)
            {
                _connectionCounter++;
                using (DataAgent dataAgent2 = GetDataAgent())
                {
                    dataAgent2.ExecuteNonQuery(queryList);
                }
                _connectionCounter--;
            }


            // Only plain parameters are written into the cache directly with their timestamp.
            // Channel and feeder parameters just raise a flag, so each rebuild runs at most once
            // however many such items there were.
            foreach (ConfigurationParameterAndValue item in modifiedConfigurationValues)
            {
                if (item.Timestamp != null)
                {
                    currTimestamp = (long)item.Timestamp;
                }
                else
                {
                    currTimestamp = timeStamp;
                }


                if (item.ConfigurationParameter is ChannelConfiguration)
                {
                    if (!channelConfChanged)
                    {
                        channelConfChanged = true;
                    }
                }
                else if (item.ConfigurationParameter is NetworkFeederConfiguration)
                {
                    if (!feederConfChanged)
                    {
                        feederConfChanged = true;
                    }
                }
                else
                {
                    _configurationCache.SetConfiguration(item.ConfigurationParameter, item.ConfigurationValue, currTimestamp);
                }
            }

            // Rebuilds follow the database write and the direct cache updates; the output flags
            // are set before the rebuild calls.
            if (channelConfChanged)
            {
                isChannelCacheBuilded = true;
                isElectricalConfsChanged = true;
                BuildChannelConfiguration();
            }

            if (feederConfChanged)
            {
                isElectricalConfsChanged = true;
                BuildNetworkFeederConfiguration();
            }

            // Contains each parameter whose value was actually written, whether by update or by
            // insert; matched rows whose value was unchanged are not included.
            return oldConfigurationValues;
        }

        #endregion
    }
}
