/*
 * Reads and deletes stored configuration rows in the PostgreSQL table Conf_Configurations, where
 * each row holds a name, a type, a text value that may be NULL, a timestamp and an IsValid flag.
 * Every method that reaches the database creates its own PostgreSQLDataAgent from
 * ConnectionString. It raises the shared _connectionCounter before the agent and lowers it once
 * the agent is done. It turns each value text into a BaseValue through
 * ConfigurationParametersUtils. The time-window reads fetch all valid rows up to the end time,
 * then drop history older than the value in force at the start time. GetAllLastConfiguration holds
 * _postgreSQLock as a reader, and GetLastConfigurationFromDB reads and fills _configurationCache
 * before and after its query.
 */
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    public partial class FENROBEXPostgreSQLComponentDAL : FENROBEXLocalComponentDAL
    {
        /// <summary>
        /// Returns the valid history of one parameter: the entry in force at start, if there is
        /// one, followed by every later entry up to and including end. Nothing earlier than end is
        /// filtered in SQL; the lower bound is applied after reading.
        /// </summary>
        public override List<ConfigurationValueAndTimes<BaseValue>> GetConfigurationByTime(ConfigurationParameterBase confName, Int64 start, Int64 end)
        {
            // An equal start and end is allowed, and so is a single instant; only a reversed range
            // throws.
            if (start > end)
            {
                throw new Exception("End time must be bigger than start time");
            }

            List<ConfigurationValueAndTimes<BaseValue>> result = new List<ConfigurationValueAndTimes<BaseValue>>();
            BaseValue value = null;

            // The name has its single quotes doubled so it can sit inside a quoted SQL literal,
            // and true.ToString() gives "True", which PostgreSQL reads as the boolean keyword.
            SelectQuery selectQuery = new SelectQuery("SELECT ConfValue, TimeStamp FROM Conf_Configurations" + " " +
                                                      "WHERE ConfName = '" + confName.ToString().Replace("'", "''") + "' AND ConfType = '" + confName.ParameterType.ToString() +
                                                      "' AND timeStamp <= " + end.ToString() + " AND IsValid = " + true.ToString());
            // The counter goes up before the agent exists and comes down in the finally block
            // below, so it tracks how many agents these methods have in use.
            _connectionCounter++;
            
            PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString);
            try
            {
                dataAgent.OpenConnection();

                using (DbDataReader reader = dataAgent.ExecuteReader(selectQuery))
                {
                    string temp = null;
                    long timestamp;
                    while (reader.Read())
                    {
                        temp = null;
                        // A NULL ConfValue is kept as null here, so it becomes a NoValue of the
                        // parameter's type instead of being parsed.
                        if (!System.DBNull.Value.Equals(reader[0]))
                        {
                            temp = reader.GetString(0);
                        }
                        timestamp = reader.GetInt64(1);

                        if(temp != null)
                        {
                            value = ConfigurationParametersUtils.GetConfigurationValue(confName.ParameterType, temp);
                        }
                        else
                        {
                            value = new NoValue(confName.ParameterType);
                        }
                        
                        ConfigurationValueAndTimes<BaseValue> confValueAndTime = new ConfigurationValueAndTimes<BaseValue>(value, timestamp);
                        result.Add(confValueAndTime);
                    }

                    // After sorting, the loop counts the leading entries whose StartTime is not
                    // after start. With StartTime values 10, 20, 30, 40 and start 25 it stops at
                    // 30 with index 2.
                    if(result.Count > 0)
                    {
                        result.Sort();
                        int index = 0;
                        foreach (var item in result)
                        {
                            if (item.StartTime > start)
                            {
                                break;
                            }
                            ++index;
                        }
                        // Stepping back one keeps the last entry at or before start, because that
                        // is the value in force when the window opens. In the example, index 1
                        // removes only 10 and leaves 20, 30, 40. With start 5, index becomes -1
                        // and nothing is removed. With start 50, three entries go and only 40
                        // remains.
                        --index;
                        if (index > 0)
                        {
                            result.RemoveRange(0, index);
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
                // Runs on success and on a throw, so the connection is released and the counter
                // returns to its old value whichever way the read ends.
                dataAgent.CloseConnection();
                dataAgent.Dispose();
                _connectionCounter--;
            }

            return result;
        }

        /// <summary>
        /// Batch form of the single-parameter read: one query for all parameters, with results
        /// keyed by parameter and each list trimmed the same way. A parameter with no rows up to
        /// end gets no key at all.
        /// </summary>
        public override Dictionary<ConfigurationParameterBase, List<ConfigurationValueAndTimes<BaseValue>>> GetConfigurationByTime(List<ConfigurationParameterBase> paramList, Int64 start, Int64 end)
        {
            if (start > end)
            {
                throw new Exception("End time must be bigger than start time");
            }

            Dictionary<ConfigurationParameterBase, List<ConfigurationValueAndTimes<BaseValue>>> result = new Dictionary<ConfigurationParameterBase, List<ConfigurationValueAndTimes<BaseValue>>>();
            // Returning early also keeps the builder code below from trimming four characters off
            // an empty string.
            if (paramList == null || paramList.Count == 0)
            {
                return result;
            }

            BaseValue value = null;

            StringBuilder builder = new StringBuilder();

            foreach (ConfigurationParameterBase confName in paramList)
            {
                // Each parameter adds one name-and-type clause followed by " OR ", so the last
                // clause leaves a trailing separator.
                builder.Append("(ConfName = '" + confName.ToString().Replace("'", "''") + "' AND ConfType = '" + confName.ParameterType.ToString() + "') OR ");
            }
            // Removes that trailing " OR ", which is exactly four characters.
            builder.Remove(builder.Length - 4, 4);
            // The outer parentheses keep the OR group from binding with the AND conditions added
            // after it. For two parameters the text becomes ((ConfName = 'A' AND ConfType = 'X')
            // OR (ConfName = 'B' AND ConfType = 'Y')).
            builder.Insert(0, "(");
            builder.Append(")");

            // Rows for all parameters come back mixed and unordered, which is why name and type
            // are selected too and why each list is sorted later.
            SelectQuery selectQuery = new SelectQuery("SELECT ConfName,ConfType,ConfValue,TimeStamp FROM Conf_Configurations" + " " +
                                                      "WHERE " + builder.ToString() + " AND TimeStamp <= " + end.ToString() + " AND IsValid = " + true.ToString());
            _connectionCounter++;            
            PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString);
            try
            {
                dataAgent.OpenConnection();

                using (DbDataReader reader = dataAgent.ExecuteReader(selectQuery))
                {
                    string confName;
                    string confType;
                    string temp;
                    long timestamp;

                    while (reader.Read())
                    {
                        confName = reader.GetString(0);
                        confType = reader.GetString(1);
                        temp = null;

                        if (!System.DBNull.Value.Equals(reader[2]))
                        {
                            temp = reader.GetString(2);
                        }
                        timestamp = reader.GetInt64(3);

                        // The key is rebuilt from the row's own name and type strings rather than
                        // taken from paramList. Grouping therefore depends on how
                        // ConfigurationParameterBase compares for dictionary lookup.
                        var configBase = ConfigurationParametersUtils.GetConfigurationBase(confName, confType);
                        if (temp != null)
                        {
                            // Values are parsed with the type string read from the row, not with a
                            // ParameterType from the caller's list.
                            value = ConfigurationParametersUtils.GetConfigurationValue(confType, temp);
                        }
                        else
                        {
                            value = new NoValue(confType);
                        }

                        List<ConfigurationValueAndTimes<BaseValue>> confValueAndTime;
                        ConfigurationValueAndTimes<BaseValue> configurationValueAndTimes = new ConfigurationValueAndTimes<BaseValue>(value, timestamp);
                        // The first row for a parameter creates its list; later rows append to it
                        // in the order the reader returns them.
                        if (!result.TryGetValue(configBase, out confValueAndTime))
                        {
                            confValueAndTime = new List<ConfigurationValueAndTimes<BaseValue>>();
                            result.Add(configBase, confValueAndTime);
                        }
                        confValueAndTime.Add(configurationValueAndTimes);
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
                dataAgent.Dispose();
                _connectionCounter--;
            }

            // Trimming happens after the connection is closed. It uses the same
            // keep-the-entry-in-force-at-start rule as the single-parameter overload, applied to
            // each list on its own. Only the list contents change, so changing them while looping
            // over the dictionary is allowed.
            foreach (var item in result)
            {
                var temp = item.Value;
                temp.Sort();
                int index = 0;
                foreach (var temp1 in temp)
                {
                    if (temp1.StartTime > start)
                    {
                        break;
                    }
                    ++index;
                }
                // Back one step to keep the entry in force at start; a list whose entries all come
                // after start has index -1 and stays whole.
                --index;
                if (index > 0)
                {
                    temp.RemoveRange(0, index);
                }
            }


            return result;
        }

        /// <summary>
        /// Collects the history of every valid row whose name contains ENABLED, up to end. Start is
        /// used by the trim below.
        /// </summary>
        public override Dictionary<ConfigurationParameterBase, List<ConfigurationValueAndTimes<BaseValue>>> GetEnableConfigurationTypeByTime(Int64 start, Int64 end)
        {
            if (start > end)
            {
                throw new Exception("End time must be bigger than start time");
            }

            Dictionary<ConfigurationParameterBase, List<ConfigurationValueAndTimes<BaseValue>>> result = new Dictionary<ConfigurationParameterBase, List<ConfigurationValueAndTimes<BaseValue>>>();
            BaseValue value = null;

            // SELECT * is read by position below, so this relies on the table's column order being
            // name, type, value, timestamp, then the rest. The LIKE matches ENABLED anywhere in
            // the name and is case-sensitive in PostgreSQL.
            SelectQuery selectQuery = new SelectQuery("SELECT * FROM Conf_Configurations" +
                                                      " WHERE ConfName LIKE '%ENABLED%' " + "AND TimeStamp <= @timestamp AND IsValid = " + true.ToString());
            // Unlike the other time reads, the end bound is passed as a query parameter instead of
            // being written into the SQL text.
            selectQuery.AddParameter("timestamp", end);
            _connectionCounter++;            
            PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString);
            try
            {
                dataAgent.OpenConnection();

                using (DbDataReader reader = dataAgent.ExecuteReader(selectQuery))
                {
                    string confName;
                    string confType;
                    string temp;
                    long timestamp;

                    while (reader.Read())
                    {
                        confName = reader.GetString(0);
                        confType = reader.GetString(1);
                        temp = null;

                        if (!System.DBNull.Value.Equals(reader[2]))
                        {
                            temp = reader.GetString(2);
                        }
                        timestamp = reader.GetInt64(3);

                        // Grouping, NULL handling and parsing follow the batch overload of
                        // GetConfigurationByTime.
                        var configBase = ConfigurationParametersUtils.GetConfigurationBase(confName, confType);
                        if (temp != null)
                        {
                            value = ConfigurationParametersUtils.GetConfigurationValue(confType, temp);
                        }
                        else
                        {
                            value = new NoValue(confType);
                        }

                        List<ConfigurationValueAndTimes<BaseValue>> confValueAndTime;
                        ConfigurationValueAndTimes<BaseValue> configurationValueAndTimes = new ConfigurationValueAndTimes<BaseValue>(value, timestamp);
                        if (!result.TryGetValue(configBase, out confValueAndTime))
                        {
                            confValueAndTime = new List<ConfigurationValueAndTimes<BaseValue>>();
                            result.Add(configBase, confValueAndTime);
                        }
                        confValueAndTime.Add(configurationValueAndTimes);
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
                dataAgent.Dispose();
                _connectionCounter--;
            }

            // Same trim as the batch read: each list keeps its last entry at or before start and
            // everything after it.
            foreach (var item in result)
            {
                var temp = item.Value;
                temp.Sort();
                int index = 0;
                foreach (var temp1 in temp)
                {
                    if (temp1.StartTime > start)
                    {
                        break;
                    }
                    ++index;
                }
                --index;
                if (index > 0)
                {
                    temp.RemoveRange(0, index);
                }
            }


            return result;
        }

        /// <summary>
        /// Builds a ChannelConfiguration entry for every valid per-channel row, across the whole
        /// history, ordered by timestamp. Names are split into a standard-configuration part and a
        /// channel number.
        /// </summary>
        public override List<ConfigurationParamAndValueAndTime> GetAllChannelConfiguration()
        {
            List<ConfigurationParamAndValueAndTime> result = new List<ConfigurationParamAndValueAndTime>();
           
            // The C# text \\_ becomes \_ in SQL, and with ESCAPE '\' that matches a literal
            // underscore. A name therefore has to start with STD, or match the MULTI_STD pattern,
            // and contain _CH_ somewhere after it.
            SelectQuery selectQuery = new SelectQuery("SELECT ConfName, ConfType, ConfValue, TimeStamp FROM Conf_Configurations" + " " + 
                                                      "WHERE (ConfName LIKE 'STD%\\_CH\\_%' ESCAPE '\\' OR ConfName LIKE 'MULTI_STD%\\_CH\\_%' ESCAPE '\\') AND IsValid = " + true.ToString() +" ORDER BY TimeStamp");           
            _connectionCounter++;
            PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString);
            try
            {
                dataAgent.OpenConnection();

                using (DbDataReader reader = dataAgent.ExecuteReader(selectQuery))
                {
                    string confName1 = string.Empty;
                    string confType = string.Empty;
                    string confValue = string.Empty;

                    while (reader.Read())
                    {
                        confName1 = reader.GetString(0);
                        confType = reader.GetString(1);
                        // A NULL value is passed on as null, as in the full-table reads.
                        confValue = System.DBNull.Value.Equals(reader[2]) ? null : reader.GetString(2);
                        long timeStamp = reader.GetInt64(3);

                        StandardConfigurationEnum stdConfEnum;
                        FENROBEXType conftype;

                           // The name is cut at the first _CH_: the part before it is the enum
                           // name and the part after its four characters is the channel number.
                           // For STD_A_CH_12, CHindex is 5, the prefix is STD_A, and Substring(9,
                           // 2) gives 12.
                           int CHindex = confName1.IndexOf("_CH_");
                           string stdConfName = confName1.Remove(CHindex);
                           string chanelNum = confName1.Substring(CHindex +4 , confName1.Length - CHindex - 4);
                            
                           // Both TryParse results are ignored, so a name or type that doesn't
                           // parse leaves the enum at its default value and the row is still built
                           // with it.
                           Enum.TryParse(stdConfName, out stdConfEnum);
                           Enum.TryParse(confType, out conftype);

                           StandardConfiguration stdConf = new StandardConfiguration(stdConfEnum, conftype);
                           // A suffix that is not a plain unsigned number throws here. The
                           // exception leaves the method after the finally block closes the
                           // connection, and no partial list is returned.
                           uint chanelNumber = UInt32.Parse(chanelNum);

                           ChannelConfiguration channelConf = new ChannelConfiguration(stdConf, chanelNumber);
                           // This uses the overload of GetConfigurationValue that takes the parsed
                           // FENROBEXType, with the possibly null text from above.
                           ConfigurationValueAndTimes<BaseValue> configurationValueAndTimes = new ConfigurationValueAndTimes<BaseValue>(ConfigurationParametersUtils.GetConfigurationValue(conftype, confValue), timeStamp);

                           ConfigurationParamAndValueAndTime configurationParamAndValueAndTime = new ConfigurationParamAndValueAndTime(channelConf, configurationValueAndTimes);

                           result.Add(configurationParamAndValueAndTime);                       
                      
                    }
                }
            }
            finally
            {
                dataAgent.CloseConnection();
                dataAgent.Dispose();
                _connectionCounter--;
            }
            return result;
        }

        /// <summary>
        /// Returns every valid network-level or feeder-level row across the whole history, ordered
        /// by timestamp. isNetwork chooses which, and it is also stored in each
        /// NetworkFeederConfiguration that is built.
        /// </summary>
        public override List<ConfigurationParamAndValueAndTime> GetAllNetworkOrFeederConfiguration(bool isNetwork)
        {
            List<ConfigurationParamAndValueAndTime> result = new List<ConfigurationParamAndValueAndTime>();
            string str;

            // Both patterns use the same backslash escape as the channel read, so _NET_ or
            // _FEEDER_ has to appear literally after a name starting with STD.
            if (isNetwork == true)
            {
                str = "SELECT ConfName, ConfType, ConfValue, TimeStamp FROM Conf_Configurations WHERE ConfName LIKE 'STD%\\_NET\\_%' ESCAPE '\\'" + "  AND IsValid = " + true.ToString() + " ORDER BY TimeStamp";
            }
            else
            {
                str = "SELECT ConfName, ConfType, ConfValue, TimeStamp FROM Conf_Configurations WHERE ConfName LIKE 'STD%\\_FEEDER\\_%' ESCAPE '\\'" + "  AND IsValid = " + true.ToString() + " ORDER BY TimeStamp";
            }

            SelectQuery selectQuery = new SelectQuery(str);
            _connectionCounter++;
            PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString);
            try
            {
                dataAgent.OpenConnection();

                using (DbDataReader reader = dataAgent.ExecuteReader(selectQuery))
                {
                    string confNameChannel = string.Empty;
                    string confType = string.Empty;
                    string confValue = string.Empty;

                    if (isNetwork == true)
                    {
                        while (reader.Read())
                        {
                            confNameChannel = reader.GetString(0);
                            // Names that also contain _CH_ match the pattern but are channel
                            // entries, so they are skipped and are left for
                            // GetAllChannelConfiguration.
                            if (confNameChannel.Contains("_CH_") == false)
                            {

                                confType = reader.GetString(1);
                                confValue = System.DBNull.Value.Equals(reader[2]) ? null : reader.GetString(2);
                                long timeStamp = reader.GetInt64(3);

                                StandardConfigurationEnum stdConfEnum;
                                FENROBEXType conftype;

                                // The number starts 5 characters past the marker's index, the
                                // length of _NET_ in the query pattern. If NETWORK_STR is matched
                                // at a different length or place, the suffix will not parse as a
                                // number.
                                int NETindex = confNameChannel.IndexOf(NETWORK_STR);
                                string stdConfName = confNameChannel.Remove(NETindex);
                                string netNum = confNameChannel.Substring(NETindex + 5, confNameChannel.Length - NETindex - 5);

                                Enum.TryParse(stdConfName, out stdConfEnum);
                                Enum.TryParse(confType, out conftype);

                                StandardConfiguration stdConf = new StandardConfiguration(stdConfEnum, conftype);
                                uint netNumber = UInt32.Parse(netNum);

                                // The isNetwork flag passed here is always true in this branch;
                                // the feeder branch passes false.
                                NetworkFeederConfiguration networkConf = new NetworkFeederConfiguration(stdConf, netNumber, isNetwork);
                                ConfigurationValueAndTimes<BaseValue> configurationValueAndTimes = new ConfigurationValueAndTimes<BaseValue>(ConfigurationParametersUtils.GetConfigurationValue(conftype, confValue), timeStamp);

                                ConfigurationParamAndValueAndTime configurationParamAndValueAndTime = new ConfigurationParamAndValueAndTime(networkConf, configurationValueAndTimes);

                                result.Add(configurationParamAndValueAndTime);
                            }
                        }
                    }
                    else
                    {
                        while (reader.Read())
                        {
                            confNameChannel = reader.GetString(0);
                            if (confNameChannel.Contains("_CH_") == false)
                            {
                                
                                confType = reader.GetString(1);
                                confValue = System.DBNull.Value.Equals(reader[2]) ? null : reader.GetString(2);
                                long timeStamp = reader.GetInt64(3);

                                StandardConfigurationEnum stdConfEnum;
                                FENROBEXType conftype;

                                // The offset 8 is the length of _FEEDER_ in the query pattern.
                                // Otherwise this branch repeats the network branch with the feeder
                                // marker.
                                int FEEDERindex = confNameChannel.IndexOf(FEEDER_STR);
                                string stdConfName = confNameChannel.Remove(FEEDERindex);
                                string feederNum = confNameChannel.Substring(FEEDERindex + 8, confNameChannel.Length - FEEDERindex - 8);

                                Enum.TryParse(stdConfName, out stdConfEnum);
                                Enum.TryParse(confType, out conftype);

                                StandardConfiguration stdConf = new StandardConfiguration(stdConfEnum, conftype);
                                uint feederNumber = UInt32.Parse(feederNum);

                                NetworkFeederConfiguration feederConf = new NetworkFeederConfiguration(stdConf, feederNumber, isNetwork);
                                ConfigurationValueAndTimes<BaseValue> configurationValueAndTimes = new ConfigurationValueAndTimes<BaseValue>(ConfigurationParametersUtils.GetConfigurationValue(conftype, confValue), timeStamp);

                                ConfigurationParamAndValueAndTime configurationParamAndValueAndTime = new ConfigurationParamAndValueAndTime(feederConf, configurationValueAndTimes);

                                result.Add(configurationParamAndValueAndTime);
                            }
                        }
                    }                    
                }
            }
           finally
            {
                dataAgent.CloseConnection();
                dataAgent.Dispose();
                _connectionCounter--;
            }
           
            return result;
        }

        /// <summary>
        /// Returns the newest valid value of every stored parameter as one container. It reads
        /// name, type and value but not the timestamp.
        /// </summary>
        public override ConfigurationParameterAndValueContainer GetAllLastConfiguration()
        {
            ConfigurationParameterAndValueContainer configurationParamAndValueContainer = new ConfigurationParameterAndValueContainer();

            // The inner query finds the latest valid timestamp per name and type. The join then
            // fetches the row at that timestamp, matching on name and timestamp.
            SelectQuery selectQuery = new SelectQuery("SELECT C1.ConfName, C1.ConfType, C1.ConfValue FROM Conf_Configurations C1 "
                                                        + "INNER JOIN (SELECT ConfName,MAX(TimeStamp) AS MaxTimeStamp FROM Conf_Configurations WHERE IsValid = true "
                                                        + "GROUP BY ConfName, ConfType) C2 ON C1.TimeStamp = C2.MaxTimeStamp AND C1.ConfName = C2.ConfName WHERE IsValid = true".ToString());
            _connectionCounter++;
            PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString);
            // The lock is taken before the outer try, so the outer finally releases only a lock
            // that was actually entered. It is held for the whole query and read loop.
            _postgreSQLock.EnterReadLock();
            try
            {
                try
                {
                    dataAgent.OpenConnection();

                    using (DbDataReader reader = dataAgent.ExecuteReader(selectQuery))
                    {
                        while (reader.Read())
                        {
                            try
                            {
                                string confName = reader.GetString(0);
                                string confType = reader.GetString(1);
                                string confValueStr = null;
                                if (!System.DBNull.Value.Equals(reader[2]))
                                {
                                    confValueStr = reader.GetString(2);
                                }

                                FENROBEXType confTypeEnum;
                                // An unknown type string aborts the whole read with
                                // NotSupportedException. The inner catch passes it on unchanged,
                                // and no partial container is returned.
                                if (!Enum.TryParse(confType, out confTypeEnum))
                                {
                                    throw new NotSupportedException("Not Supported Type : " + confType);
                                }

                                // This overload of GetConfigurationBase takes the parsed type
                                // first and the name second, unlike the string overload used in
                                // the time reads.
                                ConfigurationParameterBase Conf = ConfigurationParametersUtils.GetConfigurationBase(confTypeEnum, confName);
                                BaseValue confValue = ConfigurationParametersUtils.GetConfigurationValue(confTypeEnum, confValueStr);
                                configurationParamAndValueContainer.Add(Conf, confValue);
                            }
                            catch
                            {
                                throw;
                            }
                        }
                    }
                }
                finally
                {
                    dataAgent.CloseConnection();
                    dataAgent.Dispose();
                    _connectionCounter--;
                }
            }
            finally
            {
                _postgreSQLock.ExitReadLock();
            }

            return configurationParamAndValueContainer;
        }

        /// <summary>
        /// Groups every valid row with a timestamp strictly before endTimestamp by parameter. There
        /// is no start bound, sort or trim, so each list is in whatever order the database returns
        /// the rows.
        /// </summary>
        public override Dictionary<ConfigurationParameterBase, List<ConfigurationValueAndTimes<BaseValue>>> GetAllConfigurationUntillTimeStamp(long endTimestamp)
        {
            Dictionary<ConfigurationParameterBase, List<ConfigurationValueAndTimes<BaseValue>>> result = new Dictionary<ConfigurationParameterBase, List<ConfigurationValueAndTimes<BaseValue>>>();
            List<ConfigurationValueAndTimes<BaseValue>> configFromParameter;

            // Note the strict < here, compared with the <= used as the end bound in the
            // GetConfigurationByTime reads.
            SelectQuery selectQuery = new SelectQuery("SELECT ConfName, ConfType, ConfValue, TimeStamp FROM Conf_Configurations WHERE TimeStamp < " + endTimestamp.ToString() + " AND IsValid = true".ToString());
            _connectionCounter++;

            PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString);
            try
            {
                dataAgent.OpenConnection();

                using (DbDataReader reader = dataAgent.ExecuteReader(selectQuery))
                {

                    while (reader.Read())
                    {
                        try
                        {
                            string confName = reader.GetString(0);
                            string confType = reader.GetString(1);
                            string confValueStr = null;
                            if (!System.DBNull.Value.Equals(reader[2]))
                            {
                                confValueStr = reader.GetString(2);
                            }

                            long confTimestamp = reader.GetInt64(3);


                            FENROBEXType confTypeEnum;
                            if (!Enum.TryParse(confType, out confTypeEnum))
                            {
                                throw new NotSupportedException("Not Supported Type : " + confType);
                            }

                            ConfigurationParameterBase conf = ConfigurationParametersUtils.GetConfigurationBase(confTypeEnum, confName);
                            ConfigurationValueAndTimes<BaseValue> confValue = new ConfigurationValueAndTimes<BaseValue>(ConfigurationParametersUtils.GetConfigurationValue(confTypeEnum, confValueStr), confTimestamp);

                            // Same grouping as the batch time read, with the key built from the
                            // parsed type enum and the name.
                            if (!result.TryGetValue(conf, out configFromParameter))
                            {
                                configFromParameter = new List<ConfigurationValueAndTimes<BaseValue>>();
                                result.Add(conf, configFromParameter);
                            }

                            configFromParameter.Add(confValue);


                        }
                        catch
                        {
                            throw;
                        }
                    }
                }
            }
            finally
            {
                dataAgent.CloseConnection();
                dataAgent.Dispose();
                _connectionCounter--;
            }

            return result;
        }

        /// <summary>
        /// Returns the newest valid value of one parameter, trying _configurationCache first and
        /// filling it after a database read that finds a value.
        /// </summary>
        protected override BaseValue GetLastConfigurationFromDB(ConfigurationParameterBase confName)
        {
            BaseValue result = null;
            long timestamp = 0;
            // On a hit the cached value is returned as is and the database is not touched; the
            // cached timestamp is not used here.
            if (_configurationCache.TryGetConfiguration(confName, out result, out timestamp))
            {
                return result;
            }

            // This is the latest-row join of GetAllLastConfiguration narrowed to one name and
            // type. Quotes in the name are doubled as in the other single-parameter queries.
            SelectQuery selectQuery = new SelectQuery("SELECT ConfValue, TimeStamp FROM Conf_Configurations C1" 
                                                       + " INNER JOIN (SELECT ConfName, MAX(TimeStamp) AS MaxTimeStamp FROM Conf_Configurations" 
                                                       + " WHERE ConfName = '" + confName.ToString().Replace("'", "''") + "' AND ConfType = '" + confName.ParameterType.ToString() 
                                                       + "' AND IsValid = true GROUP BY ConfName, ConfType) C2 ON C1.TimeStamp = C2.MaxTimeStamp AND C1.ConfName = C2.ConfName WHERE IsValid = true");
            _connectionCounter++;
            PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString);
            long Timestamp = 0;

            try
            {
                dataAgent.OpenConnection();

                using (DbDataReader reader = dataAgent.ExecuteReader(selectQuery))
                {   

                    string configValueAsString = null;

                    // Only the first row is read. If several rows share the latest timestamp, the
                    // rest are ignored.
                    if (reader.Read())
                    {
                        if (!System.DBNull.Value.Equals(reader[0]))
                        {
                            configValueAsString = reader.GetString(0);
                        }
                        Timestamp = reader.GetInt64(1);
                    }
                    // With no row, or a NULL value, result stays null and nothing is cached, so
                    // the next call for this parameter queries the database again.
                    if (configValueAsString != null)
                    {
                        result = ConfigurationParametersUtils.GetConfigurationValue(confName.ParameterType, configValueAsString);
                        _configurationCache.SetConfiguration(confName, result, Timestamp);
                    }
                }
            }
            finally
            {
                dataAgent.CloseConnection();
                dataAgent.Dispose();
                _connectionCounter--;
            }

            return result;
        }
        /// <summary>
        /// Deletes every row for this name and type, valid or not, which removes the parameter's
        /// whole history. The using block disposes the agent when ExecuteNonQuery returns or
        /// throws.
        /// </summary>
        public override void RemoveConfiguration(ConfigurationParameterBase confName)
        {
            
            string confString = confName.ToString().Replace("'", "''");
            string confTypeString = confName.ParameterType.ToString();

            // The name is quote-doubled in the same way as in the reads, so the same parameter
            // matches the same rows.
            ScriptQuery scriptQuery = new ScriptQuery("DELETE FROM Conf_Configurations WHERE ConfName = '" + confString + "' AND ConfType = '" + confTypeString + "'");
            _connectionCounter++;
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQuery(scriptQuery);
            }
            _connectionCounter--;
            
        }

        /// <summary>
        /// Deletes only rows flagged not valid, which none of the reads in this class return
        /// because they all filter on IsValid = true.
        /// </summary>
        public override void RemoveAllNotValidConfigurations()
        {

            ScriptQuery scriptQuery = new ScriptQuery("DELETE FROM Conf_Configurations WHERE IsValid = false;");
            _connectionCounter++;
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQuery(scriptQuery);
            }
            _connectionCounter--;
        }

        /// <summary>
        /// Empties the whole table, both valid and not valid rows, for every parameter.
        /// </summary>
        public override void RemoveAllConfigurations()
        {

            ScriptQuery scriptQuery = new ScriptQuery("DELETE FROM Conf_Configurations;");
            _connectionCounter++;
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQuery(scriptQuery);
            }
            _connectionCounter--;
        }
    }
}
