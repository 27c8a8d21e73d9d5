/*
 * Writes a batch of configuration parameter values into the timestamp-versioned
 * Conf_Configurations table and then refreshes the in-memory state that depends on them. Entries
 * are first checked against _configurationCache, and only those that are missing, older than the
 * cached timestamp or different in value go on to the database. One SELECT fetches the latest
 * valid row for each remaining name and type. Each row is compared with its incoming entry to
 * queue INSERT, UPDATE or invalidate-then-insert scripts, and entries with no stored row are
 * queued as plain inserts. All scripts run through one ExecuteNonQuery call, after which plain
 * parameters are written back to the cache while channel and network feeder changes trigger one
 * rebuild each.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;

using Common.Logging;

using FENROBEX.Data;
using FENROBEX.Server.DataBase.DBFramework;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.DataBase.DAL;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.Utilities;
using TelroLor;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    /// <summary>
    /// This is the abstract class that represents 
    /// All of the component Data Access Layers
    /// Component Data Access Layers are the DALs that are assigned to access 
    /// All of the FENROBEX Server components.  This is an attempt to abstract 
    /// Code away from having to query for Memory Configurations every 
    /// Time it is used.  
    /// </summary>
    public abstract partial class FENROBEXLocalComponentDAL : PQSDAL, IDisposable
    {
        /// <summary>
        /// Returns only the entries for which a write was queued, with the values that were
        /// written. The out flags report whether the channel configuration was rebuilt and whether
        /// any channel or network feeder configuration changed.
        /// </summary>
        public virtual ConfigurationParameterAndValueContainer SetConfigurationAllTogether(
            ConfigurationParameterAndValueContainer confAndValues, long timeStamp,
            out bool isChannelCacheBuilded,
            out bool isElectricalConfsChanged
        )
        {
            // Null and empty input are rejected before anything is queried, so callers must filter
            // out empty batches themselves.
            if (confAndValues == null || confAndValues.Count == 0) throw new Exception("Given container is null or empty");

            // Every write script is collected here first and executed together after the read
            // connection is closed.
            var setConfigurationQueryList = new List<ScriptQuery>();

            var whereClause = new StringBuilder();

            // Numbers the SQL parameters so that each queried entry gets its own pair of
            // placeholders, such as @confName1 and @confType1.
            int index = 0;

            SelectQuery selectQuery = new SelectQuery();

            // retContainer collects every entry that reached the database stage, changed or not,
            // and drives the cache refresh and rebuilds. updatedContainer holds only the entries
            // that produced a write.
            ConfigurationParameterAndValueContainer retContainer = new ConfigurationParameterAndValueContainer();
            ConfigurationParameterAndValueContainer updatedContainer = new ConfigurationParameterAndValueContainer();

            // Built from the input and then shrunk: entries that are skipped or matched to a
            // stored row are removed. Whatever is left after the reader loop has no valid row and
            // is inserted as new.
            var setRemainingQueryList = new ConfigurationParameterAndValueContainer(confAndValues);

            // Channel and network feeder parameters are not cached one by one, so these flags
            // defer one full rebuild until after the writes.
            bool isNeedRewire_Channels = false;
            bool isNeedRewire_NetworkFeeders = false;

            long confTimeStamp = timeStamp;

            isChannelCacheBuilded = false;
            isElectricalConfsChanged = false;

            foreach (var confAndValue in confAndValues)
            {
                // Entries whose status is not OK are dropped here and are never written, cached or
                // returned.
                if (confAndValue.Status != PQZStatus.OK || confAndValue.Status == PQZStatus.DOWNLOAD_IN_PROGRESS)
                {
                    setRemainingQueryList.Remove(confAndValue.ConfigurationParameter);
                    continue;
                }

                // A per-entry timestamp overrides the method's timeStamp argument, and this
                // pattern repeats in every loop below.
                if (confAndValue.Timestamp != null) confTimeStamp = (long)confAndValue.Timestamp;
                else confTimeStamp = timeStamp;
                ConfigurationParameterBase confParam = confAndValue.ConfigurationParameter;
                BaseValue currVal = null;
                long currTimestamp;

                _configurationCache.TryGetConfiguration(confParam, out currVal, out currTimestamp);
                // An entry needs the database when the cache has no value, when it is older than
                // the cached one, or when its value differs. For example, with 5 cached at 100, an
                // incoming 5 at 120 is dropped, while 5 at 90 or 6 at 120 goes on to the query.
                if (currVal == null || confTimeStamp < currTimestamp || !currVal.Equals(confAndValue.ConfigurationValue))
                {
                    // A null value is kept only for STRING or ENUM parameters, where it is later
                    // stored as an empty string. Null values of any other type are dropped without
                    // a query.
                    if ((confAndValue.ConfigurationValue == null) && (confAndValue.ConfigurationParameter.ParameterType.ToString() != FENROBEXType.STRING.ToString() && confAndValue.ConfigurationParameter.ParameterType.ToString() != FENROBEXType.ENUM.ToString())) //empty value is allowed only for fenrobex string or fenrobex enum type (simplification)
                    {
                        setRemainingQueryList.Remove(confAndValue.ConfigurationParameter); //empty value of other type - dont query
                        continue;
                    }

                    // The index is bumped before use, so placeholders start at 1. Each clause ends
                    // in " OR ", giving for example "(ConfName = @confName1 AND ConfType =
                    // @confType1) OR (ConfName = @confName2 AND ConfType = @confType2) OR ".
                    index++;
                    string conf = "confName" + index;
                    string type = "confType" + index;
                    whereClause.Append("(ConfName = @" + conf + " AND ConfType = @" + type + ") OR ");

                    selectQuery.AddParameter(conf, confParam.ToString());
                    selectQuery.AddParameter(type, confAndValue.ConfigurationParameter.ParameterType.ToString());
                }
                else
                    setRemainingQueryList.Remove(confAndValue.ConfigurationParameter);
            }

            if (whereClause.Length > 0)
            {
                // Strips the trailing " OR " (4 characters) and wraps the whole disjunction in
                // parentheses so that the following "AND IsValid = 1" applies to all of it. If no
                // clause was built, nothing needs the database and an empty container is returned
                // with both out flags false.
                whereClause.Remove(whereClause.Length - 4, 4);
                whereClause.Insert(0, "(");
                whereClause.Append(")");
            }
            else
                return updatedContainer;
            // The inner query finds the highest valid TimeStamp per name and type among the
            // requested entries. Joining back on TimeStamp and ConfName selects that latest valid
            // row, giving at most one row per stored parameter version.
            selectQuery.InsertQuery("SELECT C1.ConfName,ConfType,ConfValue,TimeStamp FROM Conf_Configurations C1 INNER JOIN" +
                    " (SELECT ConfName,MAX(TimeStamp) AS MaxTimeStamp FROM Conf_Configurations WHERE " + whereClause + " AND IsValid = 1 GROUP BY ConfName, " +
                    "ConfType) C2" +
                    " ON C1.TimeStamp = C2.MaxTimeStamp AND C1.ConfName = C2.ConfName WHERE IsValid = 1");
            // Declared outside the reader loop because the insert loop for unmatched entries
            // reuses it.
            string confName = null;
            {
                // This agent serves only the read and is disposed before any write runs.
                using (DataAgent dataAgent = GetDataAgent())
                {
                    dataAgent.OpenConnection();
                    using (DbDataReader reader = dataAgent.ExecuteReader(selectQuery))
                    {
                        while (reader.Read())
                        {
                            string configValString = null;
                            confName = reader.GetString(0);
                            var confType = reader.GetString(1);
                            // A database NULL leaves configValString null, which the empty checks
                            // below treat like an empty string.
                            if (!DBNull.Value.Equals(reader[2])) configValString = reader.GetString(2);
                            var dbTimestamp = reader.GetInt64(3);

                            // The parameter and value are rebuilt from the stored strings so the
                            // row can be looked up in setRemainingQueryList and compared with the
                            // incoming value.
                            var confParam = ConfigurationParametersUtils.GetConfigurationBase(confName, confType);
                            var confVal = ConfigurationParametersUtils.GetConfigurationValue(confType, configValString);

                            ConfigurationParameterAndValue candidate;
                            // Rows without a matching remaining entry are ignored. A match moves
                            // the entry into retContainer and out of the remaining list, so it
                            // will not also be inserted as new.
                            if (setRemainingQueryList.TryGetValue(confParam, out candidate))
                            {

                                if (candidate.Timestamp != null) confTimeStamp = (long)candidate.Timestamp;
                                else confTimeStamp = timeStamp;
                                retContainer.Add(candidate);
                                setRemainingQueryList.Remove(confParam);

                                // The stored row's timestamp is compared with the incoming one to
                                // pick one of three cases. A newer incoming entry adds a row only
                                // if the value differs: with "A" stored at 100, an incoming "B" at
                                // 150 inserts a row for 150, while an incoming "A" writes nothing.
                                if (dbTimestamp < confTimeStamp)
                                {
                                    if (candidate.ConfigurationValue == null)
                                    {
                                        // A null value is stored as an empty string, and only when
                                        // the stored value is not already empty.
                                        if (!string.IsNullOrEmpty(configValString))  //allow resetting to empty string - do nothing otherwise
                                        {
                                            ScriptQuery insertMaster =
                                                new ScriptQuery(
                                                    "INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) " +
                                                    "VALUES (@confName, @confType, @val, @timestamp, 1);");
                                            insertMaster.AddParameter("confName", confName);
                                            insertMaster.AddParameter("confType", confType);
                                            insertMaster.AddParameter("val", "");
                                            insertMaster.AddParameter("timestamp", confTimeStamp);

                                            setConfigurationQueryList.Add(insertMaster);

                                            updatedContainer.Add(candidate.ConfigurationParameter, candidate.ConfigurationValue);
                                        }
                                    }
                                    else if (!candidate.ConfigurationValue.Equals(confVal))  //must compare like this because confVal is Base - and we cant cast Base - it is protected inside var types (LongParameter for LongValue, etc.)
                                    {
                                        ScriptQuery insertMaster =
                                            new ScriptQuery(
                                                "INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) " +
                                                "VALUES (@confName, @confType, @val, @timestamp, 1);");
                                        insertMaster.AddParameter("confName", confName);
                                        insertMaster.AddParameter("confType", confType);
                                        insertMaster.AddParameter("val", candidate.ConfigurationValue.ToString());
                                        insertMaster.AddParameter("timestamp", confTimeStamp);

                                        setConfigurationQueryList.Add(insertMaster);

                                        updatedContainer.Add(candidate.ConfigurationParameter, candidate.ConfigurationValue);
                                    }
                                }
                                else if (dbTimestamp == confTimeStamp)
                                {
                                    //update

                                    if (candidate.ConfigurationValue == null)
                                    {
                                        // When the timestamps are equal, the existing row is
                                        // overwritten in place rather than adding a second row
                                        // with the same timestamp. A null value clears it only
                                        // when it is not already empty.
                                        if (!string.IsNullOrEmpty(configValString)) //dont update if it's empty
                                        {
                                            ScriptQuery updateMaster =
                                            new ScriptQuery(
                                                "UPDATE Conf_Configurations SET ConfValue = @val WHERE ConfName = @confName" +
                                                " AND ConfType = @confType AND TimeStamp = @timestamp AND IsValid = 1;");
                                            updateMaster.AddParameter("confName", confName);
                                            updateMaster.AddParameter("confType", confType);
                                            updateMaster.AddParameter("val", "");
                                            updateMaster.AddParameter("timestamp", dbTimestamp);

                                            setConfigurationQueryList.Add(updateMaster);

                                            updatedContainer.Add(candidate.ConfigurationParameter, candidate.ConfigurationValue);
                                        }
                                    }
                                    else if (!candidate.ConfigurationValue.Equals(confVal))
                                    {
                                        ScriptQuery updateMaster =
                                            new ScriptQuery(
                                                "UPDATE Conf_Configurations SET ConfValue = @val WHERE ConfName = @confName" +
                                                " AND ConfType = @confType AND TimeStamp = @timestamp AND IsValid = 1;");
                                        updateMaster.AddParameter("confName", confName);
                                        updateMaster.AddParameter("confType", confType);
                                        // dbTimestamp equals confTimeStamp in this branch, so the
                                        // WHERE clause targets exactly the latest valid row.
                                        updateMaster.AddParameter("timestamp", dbTimestamp);
                                        updateMaster.AddParameter("val", candidate.ConfigurationValue.ToString());

                                        setConfigurationQueryList.Add(updateMaster);

                                        updatedContainer.Add(candidate.ConfigurationParameter, candidate.ConfigurationValue);
                                    }
                                }
                                else // (dbTimestamp > confTimeStamp)
                                {
                                    //Invalidate all datapoints from given timestamp on, set master to given value at given timestamp
                                    if (candidate.ConfigurationValue == null)
                                    {
                                        // An incoming entry older than the latest stored row
                                        // rewrites history. Every row at or after its timestamp is
                                        // marked invalid, then a new valid row is inserted at that
                                        // timestamp. With rows at 100 and 200 and an incoming one
                                        // at 150, the 200 row is invalidated and 150 becomes the
                                        // latest valid row.
                                        ScriptQuery deleteMaster =
                                            new ScriptQuery("UPDATE Conf_Configurations SET IsValid = 0 WHERE ConfName = @confName AND " +
                                                            "ConfType = @confType AND TimeStamp >= @timestamp;");
                                        deleteMaster.AddParameter("confName", confName);
                                        deleteMaster.AddParameter("confType", confType);
                                        deleteMaster.AddParameter("timestamp", confTimeStamp);

                                        // The invalidate script is queued before the insert. If
                                        // the order were reversed, its TimeStamp >= condition
                                        // would also invalidate the row just inserted.
                                        setConfigurationQueryList.Add(deleteMaster);

                                        ScriptQuery insertMaster =
                                            new ScriptQuery(
                                                "INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) " +
                                                "VALUES (@confName, @confType, @val, @timestamp, 1);");
                                        insertMaster.AddParameter("confName", confName);
                                        insertMaster.AddParameter("confType", confType);
                                        // As in the other branches, a null value is stored as an
                                        // empty string.
                                        insertMaster.AddParameter("val", "");
                                        insertMaster.AddParameter("timestamp", confTimeStamp);
                                        setConfigurationQueryList.Add(insertMaster);
                                    }
                                    else
                                    {
                                        ScriptQuery deleteMaster =
                                            new ScriptQuery("UPDATE Conf_Configurations SET IsValid = 0 WHERE ConfName = @confName AND " +
                                                            "ConfType = @confType AND TimeStamp >= @timestamp;");
                                        deleteMaster.AddParameter("confName", confName);
                                        deleteMaster.AddParameter("confType", confType);
                                        deleteMaster.AddParameter("timestamp", confTimeStamp);

                                        setConfigurationQueryList.Add(deleteMaster);

                                        ScriptQuery insertMaster =
                                            new ScriptQuery(
                                                "INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) " +
                                                "VALUES (@confName, @confType, @val, @timestamp, 1);");
                                        insertMaster.AddParameter("confName", confName);
                                        insertMaster.AddParameter("val", candidate.ConfigurationValue.ToString());
                                        insertMaster.AddParameter("confType", confType);
                                        insertMaster.AddParameter("timestamp", confTimeStamp);
                                        setConfigurationQueryList.Add(insertMaster);
                                    }
                                    // Unlike the newer and equal timestamp cases, this case writes
                                    // and reports the entry even when its value equals the stored
                                    // one.
                                    updatedContainer.Add(candidate.ConfigurationParameter, candidate.ConfigurationValue);
                                }
                            }
                        }
                    }
                }

                // Row not found 
                foreach (ConfigurationParameterAndValue configAndValue in setRemainingQueryList)
                {
                    // Entries still in the list had no valid stored row, so each one is inserted
                    // without any comparison.
                    if (configAndValue.Timestamp != null) confTimeStamp = (long)configAndValue.Timestamp;
                    else confTimeStamp = timeStamp;
                    confName = configAndValue.ConfigurationParameter.ToString();
                    string confType = configAndValue.ConfigurationParameter.ParameterType.ToString();
                    BaseValue configValue = configAndValue.ConfigurationValue;

                    // A null value here can only belong to a STRING or ENUM parameter, because
                    // other null entries were removed earlier. It is stored as an empty string.
                    if (configValue == null)
                    {
                        ScriptQuery insertMaster =
                            new ScriptQuery(
                                "INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) " +
                                "VALUES (@confName, @confType, @val, @timestamp, 1);");
                        insertMaster.AddParameter("confName", confName);
                        insertMaster.AddParameter("confType", confType);
                        insertMaster.AddParameter("timestamp", confTimeStamp);
                        insertMaster.AddParameter("val", "");

                        setConfigurationQueryList.Add(insertMaster);
                    }
                    else
                    {
                        ScriptQuery insertMaster =
                            new ScriptQuery(
                                "INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) " +
                                "VALUES (@confName, @confType, @val, @timestamp, 1);");
                        insertMaster.AddParameter("confName", confName);
                        insertMaster.AddParameter("val", configValue.ToString());
                        insertMaster.AddParameter("confType", confType);
                        insertMaster.AddParameter("timestamp", confTimeStamp);
                        setConfigurationQueryList.Add(insertMaster);
                    }

                    // Unmatched entries always count as updated and take part in the cache
                    // refresh.
                    retContainer.Add(configAndValue);
                    updatedContainer.Add(configAndValue.ConfigurationParameter, configAndValue.ConfigurationValue);
                }

                // A second agent is opened only when at least one script was queued.
                // _connectionCounter is raised for the duration of the write.
                if (setConfigurationQueryList.Count > 0)
                {
                    _connectionCounter++;
                    using (DataAgent dataAgent = GetDataAgent())
                    {

                        dataAgent.ExecuteNonQuery(setConfigurationQueryList);

                    }
                    _connectionCounter--;
                }

                // The loop covers retContainer, so entries that matched the stored value also
                // refresh the cache with their timestamp.
                foreach (ConfigurationParameterAndValue configAndValue in retContainer)
                {
                    if (configAndValue.Timestamp != null) confTimeStamp = (long)configAndValue.Timestamp;
                    else confTimeStamp = timeStamp;
                    // Channel and network feeder parameters are not written to the cache one by
                    // one. They only set a flag, so many such entries still cause only one
                    // rebuild.
                    if (configAndValue.ConfigurationParameter is ChannelConfiguration)
                    {
                        if (!isNeedRewire_Channels)
                        {
                            isNeedRewire_Channels = true;
                        }
                    }
                    else if (configAndValue.ConfigurationParameter is NetworkFeederConfiguration)
                    {
                        if (!isNeedRewire_NetworkFeeders)
                        {
                            isNeedRewire_NetworkFeeders = true;
                        }
                    }
                    else
                    {
                        _configurationCache.SetConfiguration(configAndValue.ConfigurationParameter, configAndValue.ConfigurationValue, confTimeStamp);
                    }
                }

                // A channel rebuild sets both out flags. A network feeder rebuild sets only
                // isElectricalConfsChanged.
                if (isNeedRewire_Channels)
                {
                    isChannelCacheBuilded = true;
                    isElectricalConfsChanged = true;
                    BuildChannelConfiguration();
                }

                if (isNeedRewire_NetworkFeeders)
                {
                    isElectricalConfsChanged = true;
                    BuildNetworkFeederConfiguration();
                }

                // retContainer is not returned, so callers see only the entries that produced a
                // write.
                return updatedContainer;
            }
        }
    }
}
