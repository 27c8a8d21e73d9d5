/*
 * Stores configuration values as a timestamped history in Conf_Configurations and inserts events
 * into the event tables. Each configuration name and type has its own rows, and IsValid marks the
 * rows still in force. SetConfigurationAllTogether screens incoming values against
 * _configurationCache, compares the rest with the latest valid stored rows, writes everything in
 * one parameterised script and then refreshes the cache. Reads either hit that cache or query the
 * newest valid row, and GetConfigurationByTime returns per-parameter histories trimmed to a time
 * window. InsertEvent writes a base Ev_Events row plus a SystemEvent or PQEvent detail row in one
 * transaction, links them through lastval(), and returns the new ID.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Text;

using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.Events;


using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;

#endregion // Using Directives

namespace FENROBEX.Server.DataBase.ServerDAL
{
    public partial class FENROBEXPostgreSQLServerDAL : FENROBEXServerDAL
    {
        #region Configuration

        /// <summary>
        /// Works in three phases: screen entries against the cache, compare the remaining
        /// candidates with the latest valid stored rows, then run one script and refresh the cache.
        /// It throws on a null or empty container, and returns without touching the database or
        /// cache when no entry differs from its cached value.
        /// </summary>
        public override void SetConfigurationAllTogether(ConfigurationParameterAndValueContainer confAndValues, long timeStamp)
        {
            if (confAndValues == null || confAndValues.Count == 0)
            {
                throw new Exception("Given container is null or empty");
            }

            // insertString gathers every INSERT and UPDATE statement of the final script.
            // whereString gathers one name-and-type filter per candidate for the lookup query.
            StringBuilder insertString = new StringBuilder();
            StringBuilder whereString = new StringBuilder();

            // allConfigurationParameter starts as a copy of the input and entries are removed as
            // they are decided. Whatever is left after the reader loop has no valid stored row and
            // gets a fresh INSERT.
            ConfigurationParameterAndValueContainer configurationParameterInDB = new ConfigurationParameterAndValueContainer();
            // savedConfigurations records the parameter and value of each entry for which a write
            // statement is appended.
            ConfigurationParameterAndValueContainer savedConfigurations = new ConfigurationParameterAndValueContainer();
            ConfigurationParameterAndValueContainer allConfigurationParameter = new ConfigurationParameterAndValueContainer(confAndValues);

            // Maps script parameter names such as confName3 and val3 to their values. Names and
            // values are bound this way, while the type text and the timestamps are written
            // straight into the SQL.
            Dictionary<string, string> scriptParameters = new Dictionary<string, string>();
            BaseValue lastConfigValue;
            long timeStampOfLastValue;

            // During the first loop lastTimeStamp still equals timeStamp, so the cache comparison
            // uses the call's timestamp rather than each entry's own Timestamp.
            long lastTimeStamp = timeStamp;
            // Numbers the script parameters so that every statement in the shared script gets
            // distinct names. It keeps counting across both loops.
            int index = 0;
            foreach (ConfigurationParameterAndValue confAndValue in confAndValues)
            {
                // Entries whose status is not OK are dropped entirely; they are neither written
                // nor cached.
                if (confAndValue.Status != PQZStatus.OK)
                {
                    allConfigurationParameter.Remove(confAndValue.ConfigurationParameter);
                    continue;
                }

                ConfigurationParameterBase parameter = confAndValue.ConfigurationParameter;
                lastConfigValue = null;
                // On a cache miss lastConfigValue stays null, which makes the entry a candidate.
                _configurationCache.TryGetConfiguration(parameter, out lastConfigValue, out timeStampOfLastValue);
                // An entry is a candidate when it is not cached, when the call's timestamp is
                // older than the cached one, or when its value differs. Example: cached 5 at 200;
                // incoming 5 at 300 is skipped, while incoming 5 at 150 is a candidate.
                if (lastConfigValue == null ||
                    lastTimeStamp < timeStampOfLastValue ||
                    !lastConfigValue.Equals(confAndValue.ConfigurationValue))
                {
                    //In the store procedure, if the value is empty, so there is no value for this configuration
                    if (confAndValue.ConfigurationValue == null &&
                        (confAndValue.ConfigurationParameter.ParameterType.ToString() != FENROBEXType.ENUM.ToString() &&
                         confAndValue.ConfigurationParameter.ParameterType.ToString() != FENROBEXType.UNKNOWN.ToString()))
                    {
                        // A null value is dropped here unless the type is ENUM or UNKNOWN. Those
                        // two types continue with a null value and are later written with an empty
                        // ConfValue.
                        allConfigurationParameter.Remove(confAndValue.ConfigurationParameter);
                        continue;
                    }
                    // Name and type are quoted with ToSqlLiteral because this filter becomes part
                    // of the SQL text rather than a bound parameter.
                    whereString.Append(@"(ConfName = ").Append(ToSqlLiteral(confAndValue.ConfigurationParameter.ToString())).Append(@" AND ConfType = ").
                                  Append(ToSqlLiteral(confAndValue.ConfigurationParameter.ParameterType.ToString())).Append(@") OR ");
                    continue;
                }

                // The value equals the cached one and the timestamp is not older, so nothing is
                // written for this entry.
                allConfigurationParameter.Remove(confAndValue.ConfigurationParameter);
            }

            if (whereString.Length > 0)
            {
                // Strips the trailing " OR " (four characters), so "(ConfName = 'a' AND ConfType =
                // 'b') OR " becomes "(ConfName = 'a' AND ConfType = 'b')". Wrapping the whole list
                // in parentheses makes the following AND apply to every alternative.
                whereString.Remove((whereString.Length - "OR ".Length - 1), ("OR ".Length + 1));
                whereString.Insert(0, "(");
                whereString.Append(")");
            }
            else
            {//Nothing to add
                return;
            }
            
            // For each candidate, the inner query finds the newest valid TimeStamp, and the join
            // returns the stored row at that timestamp, which is the current stored value.
            SelectQuery selectQuery =
                new SelectQuery(@"SELECT C1.ConfName,ConfType,ConfValue,TimeStamp FROM Conf_Configurations C1 INNER JOIN " +
                                    "(SELECT ConfName,MAX(TimeStamp) AS MaxTimeStamp FROM Conf_Configurations WHERE " +
                                        whereString + " AND IsValid = true GROUP BY ConfName, ConfType) C2 " +
                                    "ON C1.TimeStamp = C2.MaxTimeStamp AND C1.ConfName = C2.ConfName WHERE IsValid = true");
            // The agent is not in a using block; the finally block closes its connection whether
            // reading succeeds or throws.
            PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString);
            try
            {
                dataAgent.OpenConnection();

                string name;
                string type;
                string value = null;
                long lastTimestampInDB;
                using (System.Data.Common.DbDataReader dataReader = dataAgent.ExecuteReader(selectQuery))
                {
                    while (dataReader.Read())
                    {
                        // value is reset for every row so that a NULL ConfValue is not mistaken
                        // for the previous row's value.
                        value = null;
                        name = dataReader.GetString(0);
                        type = dataReader.GetString(1);
                        if (!DBNull.Value.Equals(dataReader[2]))
                        {
                            value = dataReader.GetString(2);
                        }
                        lastTimestampInDB = dataReader.GetInt64(3);

                        // conf is rebuilt from the stored name and type to find the matching input
                        // entry, and baseValue is the stored value parsed for comparison.
                        ConfigurationParameterBase conf = ConfigurationParametersUtils.GetConfigurationBase(name, type);
                        BaseValue baseValue = ConfigurationParametersUtils.GetConfigurationValue(type, value);
                        ConfigurationParameterAndValue confAndValueInDB;
                        // A matched entry is removed from allConfigurationParameter so the later
                        // loop does not insert it again. It is also queued for the cache refresh
                        // even when no statement ends up being written for it.
                        if (allConfigurationParameter.TryGetValue(conf, out confAndValueInDB))
                        {
                            // The entry's own Timestamp takes precedence over the call's
                            // timeStamp.
                            if (confAndValueInDB.Timestamp.HasValue)
                                lastTimeStamp = confAndValueInDB.Timestamp.Value;
                            else
                                lastTimeStamp = timeStamp;
                            ++index;
                            allConfigurationParameter.Remove(conf);
                            configurationParameterInDB.Add(confAndValueInDB);
                            // The stored row is older than the new timestamp, so a new row is
                            // added at the new timestamp, but only if the value really changed.
                            // Example: stored at 100, new at 150, different value, so an INSERT at
                            // 150 is appended.
                            if (lastTimestampInDB < lastTimeStamp)
                            {
                                //In the store procedure, if the value is empty, so there is no value for this configuration
                                if (confAndValueInDB.ConfigurationValue == null)
                                {
                                    // For a null new value, an empty ConfValue is written only if
                                    // the stored value is not already empty; otherwise nothing is
                                    // written.
                                    if (!string.IsNullOrEmpty(value))
                                    {
                                        // The literal '' stands for a missing value, so only the
                                        // name is bound here.
                                        insertString.Append(@"INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES (@confName").
                                                     Append(index).Append(@", '").Append(type).Append(@"', '', ").Append(lastTimeStamp).Append(@", true); ");
                                        scriptParameters.Add("confName" + index.ToString(), name);
                                        savedConfigurations.Add(confAndValueInDB.ConfigurationParameter, confAndValueInDB.ConfigurationValue);
                                    }
                                }
                                else if (!confAndValueInDB.ConfigurationValue.Equals(baseValue))
                                {
                                    // The changed value is bound as @val with the same index as
                                    // its @confName.
                                    insertString.Append(@"INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES (@confName").
                                                 Append(index).Append(@", '").Append(type).Append(@"', @val").Append(index).
                                                 Append(@", ").Append(lastTimeStamp).Append(@", true ); ");
                                    scriptParameters.Add("confName" + index.ToString(), name);
                                    scriptParameters.Add("val" + index.ToString(), confAndValueInDB.ConfigurationValue.ToString());
                                    savedConfigurations.Add(confAndValueInDB.ConfigurationParameter, confAndValueInDB.ConfigurationValue);
                                }
                            }
                            else if (lastTimestampInDB == lastTimeStamp)
                            {
                                //In the store procedure, if the value is empty, so there is no value for this configuration
                                if (confAndValueInDB.ConfigurationValue == null)
                                {
                                    if (!string.IsNullOrEmpty(value))
                                    {
                                        // Same timestamp as the stored row: the row is overwritten
                                        // in place instead of adding a duplicate, matched by name,
                                        // type, timestamp and IsValid. Example: stored at 150, new
                                        // at 150, so an UPDATE is appended.
                                        insertString.Append(@"UPDATE Conf_Configurations SET ConfValue = '' WHERE ConfName = @confName").Append(index).
                                                     Append(@" AND ConfType = '").Append(type).Append(@"' AND TimeStamp = ").
                                                     Append(lastTimestampInDB).Append(@" AND IsValid = true;");
                                        scriptParameters.Add("confName" + index.ToString(), name);
                                        savedConfigurations.Add(confAndValueInDB.ConfigurationParameter, confAndValueInDB.ConfigurationValue);
                                    }
                                }
                                else if (!confAndValueInDB.ConfigurationValue.Equals(baseValue))
                                {
                                    // Same in-place update, this time with the value bound as
                                    // @val.
                                    insertString.Append(@"UPDATE Conf_Configurations SET ConfValue = @val").Append(index).
                                                 Append(@" WHERE ConfName = @confName").Append(index).
                                                 Append(@" AND ConfType = '" +
                                                         type + @"' AND TimeStamp = " + lastTimestampInDB +
                                                         @" AND IsValid = true;");
                                    scriptParameters.Add("confName" + index.ToString(), name);
                                    scriptParameters.Add("val" + index.ToString(), confAndValueInDB.ConfigurationValue.ToString());
                                    savedConfigurations.Add(confAndValueInDB.ConfigurationParameter, confAndValueInDB.ConfigurationValue);
                                }
                            }
                            else
                            {
                                //In the store procedure, if the value is empty, so there is no value for this configuration
                                if (confAndValueInDB.ConfigurationValue == null)
                                {
                                    // The stored row is newer, for example stored at 200 and new
                                    // at 150. Every row of this name and type at or after 150 is
                                    // marked invalid and a new row is inserted at 150, so the
                                    // back-dated value becomes the latest valid one. This is
                                    // written even when the value equals the stored one.
                                    insertString.Append(@"UPDATE Conf_Configurations SET IsValid = false WHERE ConfName = @confName").Append(index).
                                                 Append(@" AND ConfType = '").Append(type).Append(@"' AND TimeStamp >= ").Append(lastTimeStamp).Append(";");
                                    insertString.Append(@"INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES (@confName").
                                                 Append(index).Append(@", '").Append(type).Append(@"', '', ").Append(lastTimeStamp).Append(@", true); ");
                                    scriptParameters.Add("confName" + index.ToString(), name);
                                }
                                else
                                {
                                    // Same invalidate-then-insert pair as the null case, but with
                                    // the value bound.
                                    insertString.Append(@"UPDATE Conf_Configurations SET IsValid = false WHERE ConfName = @confName").Append(index).
                                                 Append(@" AND ConfType = '").Append(type).Append(@"' AND TimeStamp >= ").Append(lastTimeStamp).Append(";");
                                    insertString.Append(@"INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES (@confName").
                                                 Append(index).Append(@", '").Append(type).Append(@"', @val").Append(index).
                                                 Append(@", ").Append(lastTimeStamp).Append(@", true ); ");
                                    scriptParameters.Add("confName" + index.ToString(), name);
                                    scriptParameters.Add("val" + index.ToString(), confAndValueInDB.ConfigurationValue.ToString());
                                }
                                
                                // In this branch the entry is always recorded, because statements
                                // are written unconditionally.
                                savedConfigurations.Add(confAndValueInDB.ConfigurationParameter, confAndValueInDB.ConfigurationValue);
                            }
                        }
                        //If the confName and type are not in the list, we don't do anything.
                        //Because the old value is still valid and there is no change
                        //And no new variable to change
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                dataAgent.CloseConnection();
            }

            // The remaining entries are candidates with no valid stored row for their name and
            // type. Each gets a plain INSERT at its own Timestamp, or at timeStamp if it has none.
            foreach (ConfigurationParameterAndValue confAndValue in allConfigurationParameter)
            {
                if (confAndValue.Timestamp.HasValue)
                    lastTimeStamp = confAndValue.Timestamp.Value;
                else
                    lastTimeStamp = timeStamp;
                // index continues from the reader loop so parameter names never collide within the
                // script.
                ++index;
                string confName = confAndValue.ConfigurationParameter.ToString();
                string confType = confAndValue.ConfigurationParameter.ParameterType.ToString();
                BaseValue confValue = confAndValue.ConfigurationValue;
                //In the store procedure, if the value is empty, so there is no value for this configuration
                if (confValue == null)
                {
                    // A null value is stored as an empty ConfValue, as in the reader loop.
                    insertString.Append(@"INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES (@confName").
                                 Append(index).Append(@", '").Append(confType).Append(@"', '', ").Append(lastTimeStamp).Append(@", true); ");
                    scriptParameters.Add("confName" + index.ToString(), confName);
                }
                else
                {
                    insertString.Append(@"INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES (@confName").
                                 Append(index).Append(@", '").Append(confType).Append(@"', @val").Append(index).Append(@", ").
                                 Append(lastTimeStamp).Append(@", true); ");
                    scriptParameters.Add("confName" + index.ToString(), confName);
                    scriptParameters.Add("val" + index.ToString(), confValue.ToString());
                }

                // New rows are queued for the cache refresh just like the matched ones.
                configurationParameterInDB.Add(confAndValue);
                savedConfigurations.Add(confAndValue.ConfigurationParameter, confAndValue.ConfigurationValue);
            }

            // The script runs only when at least one statement was collected. If every candidate
            // matched its stored value, the database is not written, but the cache is still
            // refreshed below.
            if (insertString.Length > 0)
            {
                // All statements go out as a single script, with every collected parameter bound
                // to it.
                ScriptQuery insertQuery = new ScriptQuery(insertString.ToString());
                foreach (KeyValuePair<string, string> parameter in scriptParameters)
                {
                    insertQuery.AddParameter(parameter.Key, parameter.Value);
                }

                // The dataAgent variable is reused for a new agent, which the using block
                // disposes.
                using (dataAgent = new PostgreSQLDataAgent(ConnectionString))
                {
                    dataAgent.ExecuteNonQuery(insertQuery);
                }
            }

            // The cache is refreshed only after the script has run, so if the script throws, the
            // cache stays as it was. Every entry is cached with lastTimeStamp as left by the last
            // entry processed in either loop.
            foreach (ConfigurationParameterAndValue conf in configurationParameterInDB)
            {
                _configurationCache.SetConfiguration(conf.ConfigurationParameter, conf.ConfigurationValue, lastTimeStamp);
            }
        }

        /// <summary>
        /// Gets the last configuration.
        /// </summary>
        /// <param name="confName">Name of the configuration.</param>
        /// <returns></returns>
        public override ConfigurationParameterAndValue GetLastConfiguration(ConfigurationParameterBase confName)
        {
            // The cache is checked first; a hit returns an OK result without any query.
            BaseValue confValue = null;
            long timeStamp = 0;
            if (_configurationCache.TryGetConfiguration(confName, out confValue, out timeStamp))
            {
                return new ConfigurationParameterAndValue(confName, confValue, PQZStatus.OK);
            }

            // Selects the newest valid row for this name and type, with both quoted by
            // ToSqlLiteral.
            SelectQuery query = new SelectQuery(@"SELECT ConfValue, TimeStamp FROM Conf_Configurations C1 INNER JOIN " +
                @"(SELECT ConfName, MAX(TimeStamp) AS MaxTimeStamp FROM Conf_Configurations WHERE ConfName = " + ToSqlLiteral(confName.ToString()) +
                @" AND ConfType = " + ToSqlLiteral(confName.ParameterType.ToString()) + @" AND IsValid = true GROUP BY ConfName, ConfType) C2 ON C1.TimeStamp = C2.MaxTimeStamp AND " +
                @"C1.ConfName = C2.ConfName WHERE IsValid = true");
            long configTimeStamp = 0;
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();

                using (System.Data.Common.DbDataReader dataReader = dataAgent.ExecuteReader(query))
                {
                    // Stays empty when no row exists or ConfValue is NULL; configTimeStamp then
                    // stays 0.
                    string confValueValueString = String.Empty;
                    if (dataReader.Read())
                    {
                        if (!DBNull.Value.Equals(dataReader[0]))
                        {
                            confValueValueString = dataReader.GetString(0);
                        }
                        if (!DBNull.Value.Equals(dataReader[1]))
                        {
                            configTimeStamp = dataReader.GetInt64(1);
                        }
                    }
                    // An empty stored value means the configuration is deleted, except for ENUM,
                    // which is parsed even from an empty string.
                    if (!String.IsNullOrEmpty(confValueValueString) ||
                        confName.ParameterType == FENROBEXType.ENUM)
                    {
                        confValue = ConfigurationParametersUtils.GetConfigurationValue(confName.ParameterType, confValueValueString);
                    }
                    else
                    {
                        // A DeleteData status is returned and nothing is cached, so the next call
                        // queries the database again.
                        return new ConfigurationParameterAndValue(confName, PQZStatus.DeleteData);
                    }
                }
            }
            // The value is cached with the timestamp of the stored row, or 0 when that column was
            // NULL.
            _configurationCache.SetConfiguration(confName, confValue, configTimeStamp);
            return new ConfigurationParameterAndValue(confName, confValue, PQZStatus.OK);
        }

        /// <summary>
        /// Returns, for each listed parameter, its valid values up to end, beginning with the value
        /// in effect at start.
        /// </summary>
        public override Dictionary<ConfigurationParameterBase, List<ConfigurationValueAndTimes<BaseValue>>> GetConfigurationByTime(List<ConfigurationParameterBase> paramList, long start, long end)
        {
            // start equal to end is accepted.
            if (start > end)
            {
                throw new Exception("End time must be bigger than start time");
            }

            Dictionary<ConfigurationParameterBase, List<ConfigurationValueAndTimes<BaseValue>>> configurationValues =
                new Dictionary<ConfigurationParameterBase, List<ConfigurationValueAndTimes<BaseValue>>>();

            // This check runs after the range check, so a bad range throws even for an empty list.
            // Parameters with no rows are simply absent from the result.
            if (paramList == null || paramList.Count == 0)
            {
                return configurationValues;
            }

            BaseValue confValue = null;

            StringBuilder sb = new StringBuilder();
            foreach(ConfigurationParameterBase param in paramList)
            {
                // Builds the same name-and-type OR filter as SetConfigurationAllTogether, trimmed
                // and wrapped in the same way.
                sb.Append(@"(ConfName = " + ToSqlLiteral(param.ToString()) + @" AND ConfType = " + ToSqlLiteral(param.ParameterType.ToString()) + @") OR ");
            }
            sb.Remove((sb.Length - "OR ".Length - 1), ("OR ".Length + 1));
            sb.Insert(0, "(");
            sb.Append(")");

            // There is no lower time bound in the query, because rows before start are needed to
            // know which value was in force at start. The bool true concatenates as "True", which
            // PostgreSQL reads as a boolean literal.
            SelectQuery query = new SelectQuery(@"SELECT ConfName,ConfType,ConfValue,TimeStamp FROM Conf_Configurations WHERE " +
                                                    sb + @" AND TimeStamp <= " + end + @" AND IsValid = " + true);
            PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString);
            try
            {
                dataAgent.OpenConnection();

                string type;
                string value;
                long timestamp;
                using (System.Data.Common.DbDataReader dataReader = dataAgent.ExecuteReader(query))
                {
                    while (dataReader.Read())
                    {
                        string longName = dataReader.GetString(0);
                        type = dataReader.GetString(1);
                        value = null;
                        if (!DBNull.Value.Equals(dataReader[2]))
                        {
                            value = dataReader.GetString(2);
                        }
                        timestamp = dataReader.GetInt64(3);

                        ConfigurationParameterBase conf = ConfigurationParametersUtils.GetConfigurationBase(longName, type);

                        // A NULL ConfValue becomes a NoValue of that type, so the gap still
                        // appears in the history.
                        if (value != null)
                        {
                            confValue = ConfigurationParametersUtils.GetConfigurationValue(type, value);
                        }
                        else
                        {
                            confValue = new NoValue(type);
                        }

                        List<ConfigurationValueAndTimes<BaseValue>> confValuesForOneVar;
                        ConfigurationValueAndTimes<BaseValue> confAndTimeForVar =
                            new ConfigurationValueAndTimes<BaseValue>(confValue, timestamp);
                        // The list for a parameter is created when its first row arrives.
                        if (!configurationValues.TryGetValue(conf, out confValuesForOneVar))
                        {
                            confValuesForOneVar = new List<ConfigurationValueAndTimes<BaseValue>>();
                            configurationValues.Add(conf, confValuesForOneVar);
                        }
                        confValuesForOneVar.Add(confAndTimeForVar);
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

            foreach(KeyValuePair<ConfigurationParameterBase,List<ConfigurationValueAndTimes<BaseValue>>> allConfigurationValues in configurationValues)
            {
                var confAndTimes = allConfigurationValues.Value;
                // Sort uses the element type's own comparison, and the trim loop below treats the
                // list as ordered by ascending StartTime.
                confAndTimes.Sort();
                int index = 0;
                foreach (var confAndTime in confAndTimes)
                {
                    // Counts the entries starting at or before start. Example: starts 10, 20, 30,
                    // 40 with start 25 give a count of 2, so index becomes 1 and only 10 is
                    // removed, leaving 20 as the value in effect at 25.
                    if (confAndTime.StartTime > start)
                    {
                        break;
                    }
                    ++index;
                }
                --index;
                // index is -1 when every entry starts after start, and 0 when exactly one starts
                // at or before it; in both cases nothing is removed.
                if (index > 0)
                {
                    confAndTimes.RemoveRange(0, index);
                }
            }

            return configurationValues;
        }

        /// <summary>
        /// Returns the newest row per name and type, chosen by the highest InsertIndex. Unlike the
        /// other reads, this query does not filter on IsValid.
        /// </summary>
        public override ConfigurationParameterAndValueContainer GetAllConfiguration()
        {
            ConfigurationParameterAndValueContainer confParameter = new ConfigurationParameterAndValueContainer();
            string query = @"SELECT C1.ConfName, C1.ConfType, C1.ConfValue
                            FROM Conf_Configurations C1 
                            INNER JOIN (SELECT ConfName, ConfType, MAX(InsertIndex) AS InsertIndex 
                                            FROM Conf_Configurations 
                                            GROUP BY ConfName, ConfType) C2
                            ON  C1.InsertIndex = C2.InsertIndex AND 
                                C1.ConfName = C2.ConfName AND
                                C1.ConfType = C2.ConfType;";

            SelectQuery requestQuery = new SelectQuery(query.ToString());

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();

                using (System.Data.Common.DbDataReader dataReader = dataAgent.ExecuteReader(requestQuery))
                {
                    while (dataReader.Read())
                    {
                        try
                        {
                            string confName = dataReader.GetString(0);
                            string confType = dataReader.GetString(1);
                            string confValue = dataReader.GetString(2);

                            FENROBEXType type;
                            // An unparseable type string throws, and the rethrow below passes it
                            // on unchanged, which ends the whole read.
                            if (!Enum.TryParse<FENROBEXType>(confType, out type))
                            {
                                throw new NotSupportedException("Not Supported Type : " + type.ToString());
                            }
                            ConfigurationParameterBase conf = ConfigurationParametersUtils.GetConfigurationBase(type, confName);
                            BaseValue value = ConfigurationParametersUtils.GetConfigurationValue(type, confValue);
                            confParameter.Add(conf, value);
                        }
                        catch
                        {
                            throw;
                        }
                    }
                }
            }

            return confParameter;
        }

        /// <summary>
        /// Deletes every row for this name and type, including history and invalid rows, with both
        /// bound as parameters. _configurationCache is not changed here.
        /// </summary>
        public override void RemoveConfiguration(ConfigurationParameterBase confName)
        {
            string queryName = confName.ToString();
            string queryType = confName.ParameterType.ToString();

            string strQuery = @"DELETE FROM Conf_Configurations WHERE ConfName = @confName AND ConfType = @confType";

            ScriptQuery query = new ScriptQuery(strQuery);
            query.AddParameter("confName", queryName);
            query.AddParameter("confType", queryType);
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Deletes the rows marked invalid, such as those left by back-dated writes in
        /// SetConfigurationAllTogether.
        /// </summary>
        public override void RemoveAllNotValidConfigurations()
        {
            ScriptQuery query = new ScriptQuery(@"DELETE FROM Conf_Configurations WHERE IsValid = false;");
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Empties the whole table; _configurationCache is not changed here.
        /// </summary>
        public override void RemoveAllConfigurations()
        {
            ScriptQuery query = new ScriptQuery(@"DELETE FROM Conf_Configurations;");
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Wraps a value in single quotes and doubles any embedded quote, so a'b becomes 'a''b';
        /// null becomes ''.
        /// </summary>
        private static string ToSqlLiteral(string value)
        {
            return "'" + (value ?? string.Empty).Replace("'", "''") + "'";
        }
        #endregion // Configuration

        #region Events

        /// <summary>
        /// Returns the ID read from the detail insert's RETURNING clause, or long.MinValue if no
        /// row is read. insertAdditionalData decides whether the XML additional data is built for a
        /// SystemEvent.
        /// </summary>
        public override long InsertEvent(EventBase eventBase, bool insertAdditionalData)
        {
            if (eventBase == null)
            {
                throw new Exception("Event must not be NULL");
            }

            SystemEvent sEvent = null;
            PQEvent pqEvent = null;

            string strQuery;
            ScriptQuery query;

            string eventAdditionalData = null;
            List<ScriptQuery> queryList = new List<ScriptQuery>();

            // DeviceIndex and Class are written as numbers into the text; status, author, note and
            // attachments are bound.
            strQuery =  @"INSERT INTO Ev_Events (DeviceID,Class,EventStatus,GeneratedBy,Note,Attachments) VALUES (" +
                        eventBase.DeviceIndex + @"," + (int)eventBase.Class +
                        @",@status,@generateBy,@note,@attachment)";
            query = new ScriptQuery(strQuery);
            // The status enum is cast to int and then to int?, so a nullable int is what gets
            // bound.
            query.AddParameter("status", (int?)(int)eventBase.Status);
            query.AddParameter("generateBy", eventBase.GeneratedBy);
            query.AddParameter("note", eventBase.Note);
            query.AddParameter("attachment", eventBase.Attachments);
            queryList.Add(query);
            if (eventBase is SystemEvent)
            {
                sEvent = eventBase as SystemEvent;
                // The XML is produced only when requested; otherwise the additional data stays
                // null.
                if (insertAdditionalData)
                    eventAdditionalData = PQZxml.PQZxmlWriter.WriteEventAdditionalData(sEvent, false, null);
                // lastval() returns the last sequence value produced in this session, which is the
                // ID just generated for Ev_Events. This insert must therefore run immediately
                // after that one, on the same connection. RETURNING ID hands that ID to the reader below.
                strQuery = @"INSERT INTO Ev_SystemEvents VALUES (" + 
                            @"lastval(), " + sEvent.StartTime.TicksTelroLor + 
                            @", " + sEvent.Severity + @", @additionalData) RETURNING ID";
            }
            else if (eventBase is PQEvent)
            {
                pqEvent = eventBase as PQEvent;
                HashSet<int> channels = pqEvent.Channels;
                // Fixed slots: four for channels, three each for networks and feeders. Unused
                // slots stay 0 and are stored as 0, and values fill the slots in HashSet
                // enumeration order.
                int[] channelArr = new int[4];
                int index = 0;
                // For a PQEvent, the additional data is taken straight from the event.
                eventAdditionalData = pqEvent.AdditionalData;
                foreach (int ch in channels)
                {
                    channelArr[index] = ch;
                    ++index;
                }
                HashSet<uint> networks = pqEvent.Networks;
                uint[] networksArr = new uint[3];
                index = 0;
                foreach (uint nw in networks)
                {
                    networksArr[index] = nw;
                    ++index;
                }
                HashSet<uint> feeders = pqEvent.Feeders;
                uint[] feedersArr = new uint[3];
                index = 0;
                foreach (uint fd in feeders)
                {
                    feedersArr[index] = fd;
                    ++index;
                }
                if (insertAdditionalData)
                    eventAdditionalData = pqEvent.AdditionalData;

                // Times are written as TicksTelroLor. Value and Deviation use the invariant
                // culture so the decimal separator is always '.', and a NaN Deviation is written
                // as SQL null.
                strQuery = @"INSERT INTO Ev_PQEvents" +
                            "(ID, StartTime, EndTime, Duration, Event_Configuration_ID, UserTag, Severity, Value, Deviation, " +
                            "CH_a, CH_b, CH_c, CH_d, Feeder_a, Feeder_b, Feeder_c, Network_a, Network_b, Network_c, Phases, Additional_Data) " +
                            "VALUES (" +
                            @"lastval(), " + pqEvent.StartTime.TicksTelroLor + 
                            @", " + pqEvent.EndTime.TicksTelroLor + 
                            @", " + pqEvent.Duration.TicksTelroLor + 
                            @", " + pqEvent.ConfigurationID + 
                            @", " + pqEvent.UserTag +
                            @", " + pqEvent.Severity +
                            @", " + pqEvent.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) +
                            @", " + (float.IsNaN(pqEvent.Deviation) ? "null" : pqEvent.Deviation.ToString(System.Globalization.CultureInfo.InvariantCulture)) +
                            @", " + channelArr[0] + 
                            @", " + channelArr[1] + 
                            @", " + channelArr[2] + 
                            @", " + channelArr[3] + 
                            @", " + feedersArr[0] + 
                            @", " + feedersArr[1] +
                            @", " + feedersArr[2] +
                            @", " + networksArr[0] + 
                            @", " + networksArr[1] +
                            @", " + networksArr[2] +
                            @", " + pqEvent.VoltagePhases.BytePhases +
                            @", @additionalData) RETURNING ID; ";
            }
                        
            // This is the detail statement, with @additionalData bound and possibly null.
            query = new ScriptQuery(strQuery);
            query.AddParameter("additionalData", eventAdditionalData);
            queryList.Add(query);

            // long.MinValue remains the result if the reader returns no row.
            long eventID = long.MinValue;

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                // Both statements run on one connection inside one transaction, which lastval() in
                // the detail insert depends on.
                dataAgent.BeginTransaction();

                // Both statements run together here, and only the detail insert produces a row,
                // carrying the new ID.
                using (System.Data.Common.DbDataReader dataReader = dataAgent.ExecuteReader(queryList))
                {
                    while (dataReader.Read())
                    {
                        // If several rows came back, the last one read would determine the
                        // returned ID.
                        eventID = dataReader.GetInt64(0);
                    }
                }

                // The commit is reached only after the reader has been fully read; an exception
                // before this point skips the commit.
                dataAgent.CommitTransaction();
                dataAgent.CloseConnection();
            }

            return eventID;
        }

        #endregion // Events
    }
}
