/*
 * Writes configuration values into the Conf_Configurations table in PostgreSQL and keeps the
 * in-memory configuration cache in step with it. SetConfigurationAllTogetherWithoutIsValidChange
 * places each value at a given time inside its parameter's stored history. It filters values
 * against the cache, reads all valid rows of the remaining parameters, and then queues one of
 * three actions per parameter: moving an existing row's timestamp back, invalidating a clashing
 * row and inserting, or inserting. SetConfigurationByUpdatingToNewValue treats each value as its
 * parameter's newest one. It rewrites the newest valid row when the value differs, or inserts a
 * row when none exists. Both methods send their queued statements in one ExecuteNonQuery call and
 * then rebuild the channel or network feeder configuration when such parameters were involved.
 */
using FENROBEX.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Statuses;
using static FENROBEX.Data.Common.Utils;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    /// <summary>
    /// FENROBEXPostgreSQLComponentDAL of FENROBEX Service
    /// </summary>
    public partial class FENROBEXPostgreSQLComponentDAL : FENROBEXLocalComponentDAL
    {
        /// <summary>
        /// Sets the all together without is valid change.
        /// </summary>
        /// <param name="confAndValues">The configuration and values.</param>
        /// <param name="timeStamp">The time stamp of this modification.</param>
        /// <param name="isChannelCacheBuilded">if set to <c>true</c> [is channel cache builded].</param>
        /// <param name="isElectricalConfsChanged">if set to <c>true</c> [is electrical confs changed].</param>
        /// <returns></returns>
        public override ConfigurationParameterAndValueContainer SetConfigurationAllTogetherWithoutIsValidChange(ConfigurationParameterAndValueContainer confAndValues, long timeStamp, out bool isChannelCacheBuilded, out bool isElectricalConfsChanged)
        {
            ScriptQuery sq;
            // Write statements queued during the method, run together in one ExecuteNonQuery call
            // either at the end or on the early exit when only timestamp shifts are needed.
            List<ScriptQuery> queries = new List<ScriptQuery>();

            // Collects one "(ConfName = @confNameN AND ConfType = 'type') OR " clause per value
            // that needs a database lookup; the trailing OR is cut off after the loop.
            StringBuilder parameterString = new StringBuilder();

            isChannelCacheBuilded = false;

            isElectricalConfsChanged = false;

            // The returned container: values that become the newest stored value of their
            // parameter, plus values of parameters that had no valid row before. It stays empty on
            // the early exit.
            ConfigurationParameterAndValueContainer flagConf = new ConfigurationParameterAndValueContainer();

            // Gets every value of a parameter that had valid rows and every value inserted fresh,
            // whether or not a statement was queued for it; it is passed to
            // UpdateNeededConfigurationInCache after the writes.
            ConfigurationParameterAndValueContainer notCachedContainer = new ConfigurationParameterAndValueContainer();

            // Starts as a copy of the input. Entries are removed when they are dropped, unchanged,
            // or handled against existing rows, so after the history pass it holds only parameters
            // without any valid row.
            ConfigurationParameterAndValueContainer toBeSavedContainer = new ConfigurationParameterAndValueContainer(confAndValues);

            bool hasGotChannelConfiguration = false, hasGotNetworkFeederConfiguration = false;

            BaseValue cachedVal;

            bool hasUpdated = false;
            int cnt = 0;

            SelectQuery checkQuery = new SelectQuery();

            // Set when a channel or network feeder shift is found from the cache alone, so the
            // matching configuration is rebuilt even though no row is inserted for it.
            bool hasChangedChannelCon = false, hasChangedNetFeeCon = false;
            long oldTimeStamp = Int64.MinValue;
            // Parallel lists, always appended together: index i of both names a row whose
            // timestamp is moved from parameterOldTimestamps[i] back to timeStamp.
            List<long> parameterOldTimestamps = new List<long>();
            List<string> parameterNames = new List<string>();

            foreach (ConfigurationParameterAndValue confAndVal in confAndValues)
            {
                // Reset per value; marks a channel or network feeder value for which the cache was
                // asked for the next stored value.
                hasUpdated = false;
                ConfigurationParameterBase confBase = confAndVal.ConfigurationParameter;
                cachedVal = null;

                // Only values with status OK or PhaseNotDetermined are stored. Any other status
                // is dropped from the save set.
                if (confAndVal.Status != PQZStatus.OK && confAndVal.Status != PQZStatus.PhaseNotDetermined)
                {
                    toBeSavedContainer.Remove(confAndVal.ConfigurationParameter);
                    continue;
                }

                // Looks up the value in force at timeStamp; a failed lookup counts as no cached
                // value, so the entry goes on to the database check.
                if (!_configurationCache.TryGetConfiugrationByTime(confBase, timeStamp, out cachedVal))
                {
                    cachedVal = null;
                }


                // A value equal to the one already in force at timeStamp needs no write and is
                // dropped in the final else.
                if (cachedVal == null || !cachedVal.Equals(confAndVal.ConfigurationValue))
                {
                    // For channel and network feeder parameters, cachedVal and oldTimeStamp are
                    // replaced by the next stored value after timeStamp and its start time. If
                    // that later value equals the new one, the later row is moved back to
                    // timeStamp instead of inserting a row.
                    if (confAndVal.ConfigurationParameter is ChannelConfiguration)
                    {
                        hasUpdated = true;
                        ChannelConfiguration cc = confAndVal.ConfigurationParameter as ChannelConfiguration;
                        ((ComponentConfigurationCache)_configurationCache).TryGetNextValOfChannelConfiguration(timeStamp, cc, out cachedVal, out oldTimeStamp);
                    }
                    else if (confAndVal.ConfigurationParameter is NetworkFeederConfiguration)
                    {
                        hasUpdated = true;
                        NetworkFeederConfiguration nfc = confAndVal.ConfigurationParameter as NetworkFeederConfiguration;
                        ((ComponentConfigurationCache)_configurationCache).TryGetNextValOfNetFeederConfiguration(timeStamp, nfc, out cachedVal, out oldTimeStamp);
                    }


                    // For other parameter types cachedVal is unchanged here, so this test repeats
                    // the outer one and they always take this branch; the else is reached only by
                    // a channel or feeder value whose next stored value matches.
                    if (cachedVal == null || !cachedVal.Equals(confAndVal.ConfigurationValue))
                    {
                        // A null value is kept only for string-typed parameters; a null for any
                        // other type is removed from the save set below.
                        if (confAndVal.ConfigurationValue != null || confAndVal.ConfigurationParameter.ParameterType.ToString() == FENROBEXType.STRING.ToString()
                            || confAndVal.ConfigurationParameter.ParameterType.ToString() == FENROBEXType.STRING.ToString())
                        {
                            cnt++;
                            string cntName = "confName" + cnt.ToString();
                            // The name is bound as a parameter while the type is written into the
                            // SQL text; cnt keeps each parameter name unique, e.g. the third value
                            // here becomes @confName3.
                            parameterString.Append(string.Format("(ConfName = @{0} AND ConfType = '{1}') OR ", cntName, confAndVal.ConfigurationParameter.ParameterType));
                            checkQuery.AddParameter(cntName, confAndVal.ConfigurationParameter.ToString());
                            // continue keeps the entry in toBeSavedContainer for the history pass
                            // after the select.
                            continue;
                        }

                        toBeSavedContainer.Remove(confAndVal.ConfigurationParameter);
                    }
                    else
                    {
                        // Example: the cache holds B starting at 200 and B is now set at 150; the
                        // row at 200 is queued to move to 150 and nothing is inserted.
                        if (hasUpdated)
                        {
                            parameterOldTimestamps.Add(oldTimeStamp);
                            parameterNames.Add(confBase.ToString());

                            if (confAndVal.ConfigurationParameter is ChannelConfiguration)
                            {
                                hasChangedChannelCon = true;
                            }
                            else if (confAndVal.ConfigurationParameter is NetworkFeederConfiguration)
                            {
                                hasChangedNetFeeCon = true;
                            }
                        }

                        // The shift already places the value, so it is not inserted.
                        toBeSavedContainer.Remove(confAndVal.ConfigurationParameter);
                    }
                }
                else
                {
                    // Unchanged value: nothing to write.
                    toBeSavedContainer.Remove(confAndVal.ConfigurationParameter);
                    continue;
                }
            }

            // Example: "(A) OR (B) OR " loses its last four characters " OR " and becomes "((A) OR
            // (B))".
            if (parameterString.Length > 0)
            {
                parameterString.Remove(parameterString.Length - 4, 4);
                parameterString.Insert(0, "(");
                parameterString.Append(")");
            }
            else
            {
                // Nothing needs a database lookup. If only cache-found shifts exist, they are
                // written now and the method returns the empty flagConf without calling
                // UpdateNeededConfigurationInCache and with both out flags left false.
                if (parameterOldTimestamps.Count > 0)
                {
                    // The first statement invalidates any valid row already at timeStamp, so after
                    // the second one moves the later row back there, the moved row is the only
                    // valid one at that time. In the reverse order the moved row would be
                    // invalidated too.
                    sq = new ScriptQuery(@"UPDATE Conf_Configurations SET IsValid = false WHERE ConfName = @confName AND IsValid = true AND TimeStamp = " + timeStamp.ToString() + @";"
                                        + @"UPDATE Conf_Configurations SET TimeStamp = " + timeStamp.ToString() + " WHERE ConfName = @confName AND IsValid = true AND TimeStamp = @oldTimeStamp;");
                    // Both multi-value parameters take the parallel lists, paired by index.
                    sq.AddMultiValueParameter("confName", DBDataType.String, 0, parameterNames);
                    sq.AddMultiValueParameter("oldTimeStamp", DBDataType.Long, 0, parameterOldTimestamps);
                    queries.Add(sq);

                    // Rewrites the stored value '12' to '1' for every name starting with
                    // STD_TYPE_CH_. It is queued after the other statements, so it also covers
                    // rows they just moved.
                    sq = new ScriptQuery("UPDATE Conf_Configurations SET ConfValue = '1' WHERE ConfName LIKE 'STD_TYPE_CH_%' AND ConfValue = '12'");
                    queries.Add(sq);

                    _connectionCounter++;

                    using (PostgreSQLDataAgent agent = new PostgreSQLDataAgent(ConnectionString))
                    {
                        agent.ExecuteNonQuery(queries);
                    }

                    _connectionCounter--;

                    // Because of the else, only BuildChannelConfiguration runs on this path when
                    // both kinds were shifted.
                    if (hasChangedChannelCon)
                    {
                        BuildChannelConfiguration();
                    }
                    else if (hasChangedNetFeeCon)
                    {
                        BuildNetworkFeederConfiguration();
                    }
                }

                return flagConf;
            }

            List<string> confs = new List<string>();
            List<string> confTypes = new List<string>();
            List<string> confVals = new List<string>();
            List<string> tempconfs = new List<string>();
            List<string> tempconfTypes = new List<string>();

            // Selects every valid row, at any timestamp, of the collected parameters, so the full
            // stored history of each one is known.
            checkQuery.InsertQuery("SELECT ConfName,ConfType,ConfValue,TimeStamp FROM Conf_Configurations WHERE (" + parameterString?.ToString() + ") AND IsValid = true");


            _connectionCounter++;

            PostgreSQLDataAgent agentForBatch = null;
            // For each parameter, its valid rows as spans sorted by start time, with each span's
            // EndTime set to the next span's StartTime.
            Dictionary<ConfigurationParameterBase, List<ConfigurationValueAndTimes<BaseValue>>> updatedConfs =
                new Dictionary<ConfigurationParameterBase, List<ConfigurationValueAndTimes<BaseValue>>>();


            try
            {
                using (agentForBatch = new PostgreSQLDataAgent(ConnectionString))
                {
                    // The read runs inside a transaction that is committed right after it; nothing
                    // is written through this agent.
                    agentForBatch.OpenConnection();
                    agentForBatch.BeginTransaction();

                    string confTypeStr;
                    string confName, confValStr;
                    long startTime;

                    BaseValue val;
                    ConfigurationParameterBase paraBase;

                    using (var reader = agentForBatch.ExecuteReader(checkQuery))
                    {
                        while (reader.Read())
                        {
                            confValStr = null;

                            confName = reader.GetString(0);
                            confTypeStr = reader.GetString(1);
                            // A NULL ConfValue leaves confValStr null before it is turned into a
                            // value.
                            if (!DBNull.Value.Equals(reader[2]))
                            {
                                confValStr = reader.GetString(2);
                            }
                            startTime = reader.GetInt64(3);

                            paraBase = ConfigurationParametersUtils.GetConfigurationBase(confName, confTypeStr);
                            val = ConfigurationParametersUtils.GetConfigurationValue(confTypeStr, confValStr);


                            List<ConfigurationValueAndTimes<BaseValue>> updatedConfigurationValues;
                            // The first row of a parameter opens its list.
                            if (!updatedConfs.TryGetValue(paraBase, out updatedConfigurationValues))
                            {
                                updatedConfigurationValues = new List<ConfigurationValueAndTimes<BaseValue>>();

                                ConfigurationValueAndTimes<BaseValue> insertVal = new ConfigurationValueAndTimes<BaseValue>(val, startTime);
                                updatedConfigurationValues.Add(insertVal);

                                updatedConfs.Add(paraBase, updatedConfigurationValues);
                            }
                            else
                            {
                                ConfigurationValueAndTimes<BaseValue> insertVal = new ConfigurationValueAndTimes<BaseValue>(val, startTime);
                                int updatedCount = updatedConfigurationValues.Count;

                                // Rows arriving in ascending time just close the last span and
                                // append, e.g. a single span at 10 followed by a row at 20 makes
                                // the first span end at 20.
                                if (updatedConfigurationValues[updatedCount - 1].StartTime < insertVal.StartTime)
                                {
                                    updatedConfigurationValues[updatedCount - 1].EndTime = insertVal.StartTime;
                                    updatedConfigurationValues.Add(insertVal);
                                }
                                else
                                {
                                    // Out-of-order row: it goes in before the first span that
                                    // starts later. Example: spans at 10 and 20 and a row at 15
                                    // give index 1. The new span ends at 20 and is inserted at 1,
                                    // and the span at 10 now ends at 15.
                                    int index = 0;
                                    for (; index < updatedCount; index++)
                                    {
                                        if (updatedConfigurationValues[index].StartTime > insertVal.StartTime)
                                            break;
                                    }

                                    // No later span exists only when the row's start equals the
                                    // last span's start; the row is then put just before that span
                                    // and ends where it starts.
                                    if (index >= updatedConfigurationValues.Count)
                                    {
                                        index = updatedConfigurationValues.Count - 1;
                                    }

                                    insertVal.EndTime = updatedConfigurationValues[index].StartTime;
                                    updatedConfigurationValues.Insert(index, insertVal);

                                    if (index != 0)
                                        updatedConfigurationValues[index - 1].EndTime = insertVal.StartTime;
                                }
                            }
                        }
                    }

                    agentForBatch.CommitTransaction();
                    _connectionStatus = DataBaseStatus.Connected;
                }
            }
            catch (DataAgent.OpenConnectionException)
            {
                // When the connection cannot be opened, updatedConfs stays empty, so every value
                // still in the save set is treated below as having no valid row and is inserted.
                _connectionStatus = DataBaseStatus.NotConnected;
            }


            // For each parameter with stored history, decides where the new value falls among its
            // spans and queues a shift, an insert, or nothing.
            foreach (KeyValuePair<ConfigurationParameterBase, List<ConfigurationValueAndTimes<BaseValue>>> kvp in updatedConfs)
            {
                ConfigurationParameterBase iConfBase = kvp.Key;
                List<ConfigurationValueAndTimes<BaseValue>> valList = kvp.Value;
                ConfigurationParameterAndValue iSavedVal;

                // Only values still in the save set are handled here; removing them leaves
                // toBeSavedContainer holding just parameters without any valid row.
                if (toBeSavedContainer.TryGetValue(iConfBase, out iSavedVal))
                {
                    toBeSavedContainer.Remove(iConfBase);
                    notCachedContainer.Add(iSavedVal.ConfigurationParameter, iSavedVal.ConfigurationValue);

                    int valListIndex = 0;
                    // The new time lies before the whole history. If the earliest row already has
                    // this value, that row is moved back to timeStamp; otherwise a row is
                    // inserted. Neither case goes into flagConf, since a later row stays the
                    // newest.
                    if (timeStamp < valList[valListIndex].StartTime)
                    {
                        if (iSavedVal.ConfigurationValue.Equals(valList[valListIndex].Value))
                        {
                            parameterNames.Add(iConfBase.ToString());
                            parameterOldTimestamps.Add(valList[valListIndex].StartTime);
                            continue;
                        }
                        else
                        {
                            confs.Add(iConfBase.ToString());
                            confTypes.Add(iConfBase.ParameterType.ToString());
                            confVals.Add(iSavedVal.ConfigurationValue?.ToString() ?? "");
                            continue;
                        }
                    }

                    // Walks the spans to the one holding timeStamp (StartTime <= timeStamp <
                    // EndTime); if none holds it, nothing is queued for this parameter.
                    do
                    {
                        if (valList[valListIndex].StartTime <= timeStamp && timeStamp < valList[valListIndex].EndTime)
                        {
                            // The same value is already in force at timeStamp, so nothing is
                            // written.
                            if (valList[valListIndex].Value.Equals(iSavedVal.ConfigurationValue))
                            {
                                break;
                            }

                            // A row already starts exactly at timeStamp. It is queued for
                            // invalidation through tempconfs and the new value is inserted at the
                            // same time. The value goes into flagConf only when that row was the
                            // newest.
                            if (valList[valListIndex].StartTime == timeStamp)
                            {
                                confs.Add(iConfBase.ToString());
                                confTypes.Add(iConfBase.ParameterType.ToString());
                                confVals.Add(iSavedVal.ConfigurationValue?.ToString() ?? "");

                                tempconfs.Add(iConfBase.ToString());
                                tempconfTypes.Add(iConfBase.ParameterType.ToString());

                                if (valList.Count - 1 == valListIndex)
                                {
                                    flagConf.Add(iConfBase, iSavedVal.ConfigurationValue);
                                    break;
                                }

                                break;
                            }
                            else
                            {
                                // timeStamp falls inside the newest span, so the value is inserted
                                // and reported in flagConf as the new current value.
                                if (valList.Count - 1 == valListIndex)
                                {
                                    confs.Add(iConfBase.ToString());
                                    confTypes.Add(iConfBase.ParameterType.ToString());
                                    confVals.Add(iSavedVal.ConfigurationValue?.ToString() ?? "");
                                    flagConf.Add(iConfBase, iSavedVal.ConfigurationValue);
                                    break;
                                }

                                // Example: rows A at 100 and B at 200, with B set at 150. The span
                                // 100–200 holds 150 and A differs, but the next span's B matches,
                                // so the row at 200 is moved to 150 instead of inserting.
                                if (valList[valListIndex + 1].Value.Equals(iSavedVal.ConfigurationValue))
                                {
                                    parameterNames.Add(iConfBase.ToString());
                                    parameterOldTimestamps.Add(valList[valListIndex + 1].StartTime);
                                    break;
                                }
                                else
                                {
                                    confs.Add(iConfBase.ToString());
                                    confTypes.Add(iConfBase.ParameterType.ToString());
                                    confVals.Add(iSavedVal.ConfigurationValue?.ToString() ?? "");
                                    break;
                                }
                            }
                        }
                        else
                        {
                            valListIndex++;
                        }
                    } while (valListIndex < valList.Count);
                }
            }


            // Holds only values of parameters that had no valid row before this call; it is passed
            // to UpdateNeededConfigurationInCache alongside notCachedContainer.
            ConfigurationParameterAndValueContainer notCachedConfigurationValueContainer = new ConfigurationParameterAndValueContainer();

            // Each remaining entry has no valid row, so it is inserted at timeStamp with null
            // stored as an empty string, and reported in flagConf.
            foreach (ConfigurationParameterAndValue cv in toBeSavedContainer)
            {
                string t1 = cv.ConfigurationParameter.ToString();
                string t2 = cv.ConfigurationParameter.ParameterType.ToString();

                if (cv.ConfigurationValue == null)
                {
                    confs.Add(t1);
                    confTypes.Add(t2);
                    confVals.Add(string.Empty);
                }
                else
                {
                    confs.Add(t1);
                    confTypes.Add(t2);
                    confVals.Add(cv.ConfigurationValue.ToString());
                }

                notCachedConfigurationValueContainer.Add(cv);
                notCachedContainer.Add(cv.ConfigurationParameter, cv.ConfigurationValue);
                flagConf.Add(cv.ConfigurationParameter, cv.ConfigurationValue);
            }


            // Statement order matters: rows at timeStamp are invalidated before the inserts run,
            // otherwise this update would also invalidate the freshly inserted rows that share
            // name, type and timestamp.
            if (tempconfs.Count > 0)
            {
                sq = new ScriptQuery("UPDATE Conf_Configurations SET IsValid = false WHERE ConfName = @confName AND ConfType = @confType AND TimeStamp = " + timeStamp.ToString() + " AND IsValid = true;");
                sq.AddMultiValueParameter("confName", DBDataType.String, 0, tempconfs);
                sq.AddMultiValueParameter("confType", DBDataType.String, 0, tempconfTypes);
                queries.Add(sq);
            }


            // The same two-step shift as on the early path, now covering shifts found both from
            // the cache and from the stored history.
            if (parameterOldTimestamps.Count > 0)
            {
                sq = new ScriptQuery(@"UPDATE Conf_Configurations SET IsValid = false WHERE ConfName = @confName AND IsValid = true AND TimeStamp = " + timeStamp.ToString() + @";"
                                    + @"UPDATE Conf_Configurations SET TimeStamp = " + timeStamp.ToString() + " WHERE ConfName = @confName AND IsValid = true AND TimeStamp = @oldTimeStamp");
                sq.AddMultiValueParameter("confName", DBDataType.String, 0, parameterNames);
                sq.AddMultiValueParameter("oldTimeStamp", DBDataType.Long, 0, parameterOldTimestamps);
                queries.Add(sq);
            }


            // One valid row per entry of the three parallel lists, all at timeStamp.
            if (confs.Count > 0)
            {
                sq = new ScriptQuery("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES (@confName,@confType,@confValue," + timeStamp.ToString() + ",true)");
                sq.AddMultiValueParameter("confName", DBDataType.String, 0, confs);
                sq.AddMultiValueParameter("confType", DBDataType.String, 0, confTypes);
                sq.AddMultiValueParameter("confValue", DBDataType.String, 0, confVals);

                queries.Add(sq);
            }

            // The STD_TYPE_CH_ rewrite is added only when something else is written, and always
            // last.
            if (queries.Count > 0)
            {
                sq = new ScriptQuery(@"UPDATE Conf_Configurations SET ConfValue = '1' WHERE ConfName LIKE 'STD_TYPE_CH_%' AND ConfValue = '12'");
                queries.Add(sq);
            }

            if (queries.Count > 0)
            {
                _connectionCounter++;

                using (PostgreSQLDataAgent agent = new PostgreSQLDataAgent(ConnectionString))
                {
                    agent.ExecuteNonQuery(queries);
                }

                _connectionCounter--;
            }

            // The cache is updated only after the database writes. Its out flags report whether
            // channel or network feeder values were among those passed in.
            UpdateNeededConfigurationInCache(timeStamp, notCachedContainer, notCachedConfigurationValueContainer, out hasGotChannelConfiguration, out hasGotNetworkFeederConfiguration);

            // The rebuild also covers shifts found from the cache in the first loop, which never
            // reach notCachedContainer.
            if (hasGotChannelConfiguration || hasChangedChannelCon)
            {
                BuildChannelConfiguration();
                isChannelCacheBuilded = true;
                isElectricalConfsChanged = true;
            }

            if (hasGotNetworkFeederConfiguration || hasChangedNetFeeCon)
            {
                BuildNetworkFeederConfiguration();
                isElectricalConfsChanged = true;
            }

            return flagConf;
        }

        /// <summary>
        /// Sets the configuration by updating to new value.
        /// </summary>
        /// <param name="confAndValues">The configuration and values.</param>
        /// <param name="timeStamp">The time stamp of updating configuration.</param>
        /// <param name="isChannelCacheBuilded">if set to <c>true</c> [is channel cache builded].</param>
        /// <param name="isElectricalConfsChanged">if set to <c>true</c> [is electrical confs changed].</param>
        /// <returns></returns>
        /// <exception cref="System.Exception">Given container is null or empty</exception>
        public override ConfigurationParameterAndValueContainer SetConfigurationByUpdatingToNewValue(ConfigurationParameterAndValueContainer confAndValues, long timeStamp, out bool isChannelCacheBuilded, out bool isElectricalConfsChanged)
        {
            // An empty or null input is rejected before anything is read or written.
            if (confAndValues == null || confAndValues.Count == 0)
            {
                throw new Exception("Given container is null or empty");
            }

            // flagConfContainer collects every value that is written or matches its newest row,
            // for the cache step at the end. needUpdateCache, the result, gets only the values
            // actually written. configurationValueContainer starts as a copy of the input and is
            // narrowed to values still waiting for a row.
            ConfigurationParameterAndValueContainer flagConfContainer = new ConfigurationParameterAndValueContainer(),
                needUpdateCache = new ConfigurationParameterAndValueContainer(),
                configurationValueContainer = new ConfigurationParameterAndValueContainer(confAndValues);

            bool allCachedVal = false;
            bool hasGotChannelConfiguration = false, hasGotNetFeeCon = false;

            BaseValue cachedConfVal;
            List<ScriptQuery> queries = new List<ScriptQuery>();
            ScriptQuery sq;

            StringBuilder confNameEqualToClientCommandIds = new StringBuilder();
            SelectQuery selectQuery = new SelectQuery();
            int cnt = 0;
            isChannelCacheBuilded = false;
            isElectricalConfsChanged = false;

            long oldTimeStamp;
            // A value's own Timestamp wins over the method's timeStamp; this choice is recomputed
            // in each loop below.
            long insertConfTimeStamp = timeStamp;
            foreach (ConfigurationParameterAndValue confAndVal in confAndValues)
            {
                if (confAndVal.Status != PQZStatus.OK && confAndVal.Status != PQZStatus.PhaseNotDetermined)
                {
                    configurationValueContainer.Remove(confAndVal.ConfigurationParameter);
                    continue;
                }

                if (confAndVal.Timestamp != null)
                {
                    insertConfTimeStamp = confAndVal.Timestamp.Value;
                }
                else
                {
                    insertConfTimeStamp = timeStamp;
                }

                ConfigurationParameterBase confBase = confAndVal.ConfigurationParameter;
                cachedConfVal = null;

                // Gives the parameter's current cached value and the time it was set.
                _configurationCache.TryGetConfiguration(confBase, out cachedConfVal, out oldTimeStamp);

                // A value goes on to the database check when it is not cached, when it is older
                // than the cached one, or when it differs. An equal value at the same or a later
                // time is dropped.
                if (cachedConfVal == null || insertConfTimeStamp < oldTimeStamp
                    || !cachedConfVal.Equals(confAndVal.ConfigurationValue))
                {
                    // A null value is kept only for string-typed parameters; a null for other
                    // types is removed below.
                    if (confAndVal.ConfigurationValue != null ||
                        confAndVal.ConfigurationParameter.ParameterType.ToString() == FENROBEXType.STRING.ToString()
                        || confAndVal.ConfigurationParameter.ParameterType.ToString() == FENROBEXType.STRING.ToString())
                    {
                        cnt++;
                        string cntName = "confName" + cnt.ToString();
                        confNameEqualToClientCommandIds.Append(string.Format("(ConfName = @{0} AND ConfType = '{1}') OR ", cntName, confAndVal.ConfigurationParameter.ParameterType));
                        selectQuery.AddParameter(cntName, confAndVal.ConfigurationParameter.ToString());
                        continue;
                    }

                    configurationValueContainer.Remove(confAndVal.ConfigurationParameter);
                }
                else
                {
                    configurationValueContainer.Remove(confAndVal.ConfigurationParameter);
                    continue;
                }
            }

            if (confNameEqualToClientCommandIds.Length > 0)
            {
                confNameEqualToClientCommandIds.Remove(confNameEqualToClientCommandIds.Length - 4, 4);
                confNameEqualToClientCommandIds.Insert(0, "(");
                confNameEqualToClientCommandIds.Append(")");
            }
            else
            {
                // No value needs checking, so nothing is written, the out flags stay false and the
                // empty container is returned.
                return needUpdateCache;
            }

            // The inner query finds the newest valid timestamp per name and type; the join keeps
            // only valid rows of that name at that time, so each value is compared against its
            // parameter's newest stored value only.
            string whereStatement = "SELECT C1.ConfName,ConfType,ConfValue,TimeStamp FROM Conf_Configurations C1 INNER JOIN (SELECT ConfName,MAX(TimeStamp) AS MaxTimeStamp FROM Conf_Configurations WHERE " + confNameEqualToClientCommandIds?.ToString()
                + " AND IsValid = true GROUP BY ConfName, ConfType) C2 ON C1.TimeStamp = C2.MaxTimeStamp AND C1.ConfName = C2.ConfName WHERE IsValid = true";

            selectQuery.InsertQuery(whereStatement);

            string confName = null;

            using (PostgreSQLDataAgent agent = new PostgreSQLDataAgent(ConnectionString))
            {
                agent.OpenConnection();
                string confTypeStr, confValStr;
                // The update rewrites value and timestamp of every valid row with this name and
                // type, not only the newest row read here.
                string updateStatement = @"UPDATE Conf_Configurations SET ConfValue = @val, TimeStamp = @timestamp WHERE ConfName = @confName AND ConfType = @confType AND IsValid = true;";
                BaseValue val;
                ConfigurationParameterBase paraBase;

                using (var reader = agent.ExecuteReader(selectQuery))
                {
                    while (reader.Read())
                    {
                        confValStr = null;

                        confName = reader.GetString(0);
                        confTypeStr = reader.GetString(1);
                        if (!DBNull.Value.Equals(reader[2]))
                        {
                            confValStr = reader.GetString(2);
                        }

                        long readTime = reader.GetInt64(3);

                        paraBase = ConfigurationParametersUtils.GetConfigurationBase(confName, confTypeStr);
                        val = ConfigurationParametersUtils.GetConfigurationValue(confTypeStr, confValStr);

                        // Rows whose parameter is not pending, including one already handled by an
                        // earlier row, are skipped.
                        if (configurationValueContainer.TryGetValue(paraBase, out ConfigurationParameterAndValue confAndVal))
                        {
                            if (confAndVal.Timestamp != null)
                            {
                                insertConfTimeStamp = confAndVal.Timestamp.Value;
                            }
                            else
                            {
                                insertConfTimeStamp = timeStamp;
                            }

                            // The value leaves the pending set whether or not it differs, so it is
                            // never inserted. An equal value still goes into flagConfContainer, so
                            // its cache time is refreshed at the end.
                            flagConfContainer.Add(confAndVal);
                            configurationValueContainer.Remove(paraBase);

                            // A null new value is written as an empty string, and only when the
                            // stored string is not already empty.
                            if (confAndVal.ConfigurationValue == null)
                            {
                                if (!string.IsNullOrEmpty(confValStr))
                                {
                                    sq = new ScriptQuery(updateStatement);
                                    sq.AddParameter("val", "");
                                    sq.AddParameter("TimeStamp", insertConfTimeStamp);
                                    sq.AddParameter("confName", confAndVal.ConfigurationParameter.ToString());
                                    sq.AddParameter("confType", confAndVal.ConfigurationParameter.ParameterType.ToString());
                                    queries.Add(sq);

                                    needUpdateCache.Add(confAndVal.ConfigurationParameter, confAndVal.ConfigurationValue);
                                }
                            }
                            else if (!confAndVal.ConfigurationValue.Equals(val))
                            {
                                // Changed value: the stored row gets the new text and this value's
                                // timestamp, and the value is reported in the result.
                                sq = new ScriptQuery(updateStatement);
                                sq.AddParameter("val", confAndVal.ConfigurationValue.ToString());
                                sq.AddParameter("TimeStamp", insertConfTimeStamp);
                                sq.AddParameter("confName", confAndVal.ConfigurationParameter.ToString());
                                sq.AddParameter("confType", confAndVal.ConfigurationParameter.ParameterType.ToString());
                                queries.Add(sq);

                                needUpdateCache.Add(confAndVal.ConfigurationParameter, confAndVal.ConfigurationValue);
                            }
                        }
                    }
                }
            }


            // Values still pending had no valid row for their name and type, so each gets a new
            // valid row at its own timestamp.
            string insStatement = @"INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES (@confName, @confType, @val, @timestamp, true);";

            foreach (ConfigurationParameterAndValue confAndVal in configurationValueContainer)
            {
                if (confAndVal.Timestamp != null)
                {
                    insertConfTimeStamp = confAndVal.Timestamp.Value;
                }
                else
                {
                    insertConfTimeStamp = timeStamp;
                }

                confName = confAndVal.ConfigurationParameter.ToString();
                string confType = confAndVal.ConfigurationParameter.ParameterType.ToString();

                // A null value is stored as an empty string.
                if (confAndVal.ConfigurationValue == null)
                {
                    sq = new ScriptQuery(insStatement);
                    sq.AddParameter("val", "");
                    sq.AddParameter("timestamp", insertConfTimeStamp);
                    sq.AddParameter("confName", confName);
                    sq.AddParameter("confType", confType);
                    queries.Add(sq);
                }
                else
                {
                    sq = new ScriptQuery(insStatement);
                    sq.AddParameter("val", confAndVal.ConfigurationValue.ToString());
                    sq.AddParameter("timestamp", insertConfTimeStamp);
                    sq.AddParameter("confName", confName);
                    sq.AddParameter("confType", confType);
                    queries.Add(sq);
                }

                flagConfContainer.Add(confAndVal);
                needUpdateCache.Add(confAndVal.ConfigurationParameter, confAndVal.ConfigurationValue);
            }


            // All updates and inserts run together in one ExecuteNonQuery call, after the reading
            // connection above has been disposed.
            if (queries.Count > 0)
            {
                _connectionCounter++;

                using (PostgreSQLDataAgent agent = new PostgreSQLDataAgent(ConnectionString))
                {
                    agent.ExecuteNonQuery(queries);
                }

                _connectionCounter--;
            }


            // Other values go straight into the cache at their own timestamp. Channel and network
            // feeder values only raise a flag and are left to the rebuilds below.
            foreach (ConfigurationParameterAndValue confAndVal in flagConfContainer)
            {
                if (confAndVal.Timestamp != null)
                {
                    insertConfTimeStamp = confAndVal.Timestamp.Value;
                }
                else
                {
                    insertConfTimeStamp = timeStamp;
                }

                if (confAndVal.ConfigurationParameter is ChannelConfiguration)
                {
                    if (!hasGotChannelConfiguration)
                    {
                        hasGotChannelConfiguration = true;
                    }
                }
                else if (confAndVal.ConfigurationParameter is NetworkFeederConfiguration)
                {
                    if (!hasGotNetFeeCon)
                    {
                        hasGotNetFeeCon = true;
                    }
                }
                else
                {
                    _configurationCache.SetConfiguration(confAndVal.ConfigurationParameter, confAndVal.ConfigurationValue, insertConfTimeStamp);
                }
            }


            // isChannelCacheBuilded is set only when channel values were written or matched their
            // newest row.
            if (hasGotChannelConfiguration)
            {
                isChannelCacheBuilded = true;
                isElectricalConfsChanged = true;
                BuildChannelConfiguration();
            }

            if (hasGotNetFeeCon)
            {
                isElectricalConfsChanged = true;
                BuildNetworkFeederConfiguration();
            }

            // Only values that produced an update or insert are returned, not those that already
            // matched.
            return needUpdateCache;
        }
    }
}
