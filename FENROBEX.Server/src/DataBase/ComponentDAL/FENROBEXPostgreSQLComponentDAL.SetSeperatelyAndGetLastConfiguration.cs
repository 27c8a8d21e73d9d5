/*
 * Stores configuration parameters as timestamped rows in the Conf_Configurations table and reads
 * back the latest valid value of each. Each row holds a name, a type, a text value, a timestamp
 * and an IsValid flag. There are two write paths: one marks same-named rows at or after the new
 * timestamp invalid and inserts a new row; the other compares the new value with the existing
 * valid rows and then inserts, skips, moves a timestamp or overwrites a value. After writing, both
 * paths put non-channel parameters into _configurationCache and may call BuildChannelConfiguration
 * once. The read paths check _configurationCache first, fall back to the valid row with the
 * highest timestamp, and store what they read back into the cache.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Statuses;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using PostgreSQLDataAgent = FENROBEX.Server.DataBase.DBFramework.DataAgents.PostgreSQLDataAgent;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    /// <summary>真实数据，配置的数据库操作
    /// </summary>
    public partial class FENROBEXPostgreSQLComponentDAL : FENROBEXLocalComponentDAL
    {
        #region 配置读取和设置(只把无效设定为有效)

        /// <summary>此方法会对数据库记录中设置产生以下情况
        /// <para>1、将大于等于timeStamp的同名设定改成无效</para>
        /// <para>2、写入新的有效设定</para>
        /// </summary>
        public override ConfigurationParameterAndValueContainer SetConfigurationSeperately(ConfigurationParameterAndValueContainer confAndValues, long timeStamp)
        {
            // Collects whether any channel parameter in the batch needs the channel configuration
            // rebuilt, so BuildChannelConfiguration runs at most once, after every parameter has
            // been written.
            bool boolRebuildCCV = false;     // 是否重新构建
            foreach (ConfigurationParameterAndValue confAndValue in confAndValues)
            {
                // A fresh builder per parameter means its UPDATE and INSERT go to the database
                // together as one script in a single ExecuteNonQuery call.
                StringBuilder sqlSB = new StringBuilder();
                string confName = confAndValue.ConfigurationParameter.ToString();
                string confType = confAndValue.ConfigurationParameter.ParameterType.ToString();

                string confValueStr = null;

                // Worked case: valid rows for a name exist at timestamps 100 and 200, and
                // timeStamp is 150. The UPDATE marks the row at 200 invalid and leaves 100 alone.
                // The INSERT then adds a valid row at 150, which becomes the latest valid setting.
                if (confAndValue.ConfigurationValue != null)
                {
                    // The update and insert are matched on both ConfName and ConfType, so a
                    // same-named row of another type is left valid.
                    sqlSB.Append("UPDATE Conf_Configurations SET IsValid = false WHERE ConfName = \'" + EscapeSqlLiteral(confName) + "\' AND ConfType = \'" + confType + "\' AND TimeStamp >= " + timeStamp.ToString() + ";");
                    confValueStr = confAndValue.ConfigurationValue.ToString();
                    // true.ToString() yields "True", which PostgreSQL reads as a boolean literal.
                    sqlSB.Append("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES (\'" + EscapeSqlLiteral(confName) + "\', \'" + confType + "\', \'" + EscapeSqlLiteral(confValueStr) + "\', " + timeStamp.ToString() + ", " + true.ToString() + ");");
                }
                else if (confType == FENROBEXType.STRING.ToString())
                {
                    // A null value is persisted only for STRING parameters, and it is stored as an
                    // empty string rather than NULL.
                    sqlSB.Append("UPDATE Conf_Configurations SET IsValid = false WHERE ConfName = \'" + EscapeSqlLiteral(confName) + "\' AND ConfType = \'" + confType + "\' AND TimeStamp >= " + timeStamp.ToString() + ";");
                    sqlSB.Append("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES (\'" + EscapeSqlLiteral(confName) + "\', \'" + confType + "\', \'\', " + timeStamp.ToString() + ", " + true.ToString() + ");");
                }
                else
                {
                    // A null value of any non-string type causes no database change. The item
                    // still reaches the cache pass below, so a non-channel parameter gets a null
                    // value cached at timeStamp.
                    continue;
                }

                try
                {
                    // Each parameter gets its own data agent and connection, so a failure affects
                    // only that item and the loop moves on to the next parameter.
                    ScriptQuery sq = new ScriptQuery(sqlSB.ToString());
                    ++_connectionCounter;
                    using (PostgreSQLDataAgent da = new PostgreSQLDataAgent(ConnectionString))
                    {
                        da.ExecuteNonQuery(sq);
                    }
                    --_connectionCounter;
                }
                catch (Exception ex)
                {
                    // The item's Status is the only failure signal returned to the caller. The
                    // cache pass below still runs for that item.
                    confAndValue.Status = PQZStatus.DatabaseOperationError;
                }
            }

            // 检查是否需要重新生成,把需要重新生成的配置过滤出来
            {
                // This second pass covers every item, including those that failed or were skipped
                // above.
                foreach (ConfigurationParameterAndValue conAandValue in confAndValues)
                {
                    // Non-channel parameters go straight into the cache at timeStamp. Channel
                    // parameters are not cached here; they only decide whether the channel
                    // configuration is rebuilt.
                    if (conAandValue.ConfigurationParameter is ChannelConfiguration)
                    {
                        // A rebuild is requested when the channel's CHANNEL_TYPE cannot be found,
                        // or when it is Input1, Input2 or UNKNOWN. Any other channel type causes
                        // no rebuild.
                        if (TryGetChannelConfiguration(((ChannelConfiguration)conAandValue.ConfigurationParameter).Channel
                                                            , StandardConfigurationEnum.CHANNEL_TYPE
                                                            , out BaseValue chnTypeValue))
                        {
                            // The cast requires the stored CHANNEL_TYPE value to be a
                            // FENROBEXValue<byte>; any other value type throws
                            // InvalidCastException.
                            ChannelTypeEnum channelType = (ChannelTypeEnum)((FENROBEXValue<byte>)chnTypeValue).Value;
                            if (channelType == ChannelTypeEnum.Input1
                                || channelType == ChannelTypeEnum.UNKNOWN
                                || channelType == ChannelTypeEnum.Input2)
                            {
                                boolRebuildCCV = true;
                            }
                        }
                        else
                        {
                            boolRebuildCCV = true;
                        }
                    }
                    else
                    {
                        // 非通道配置写入配置缓存
                        _configurationCache.SetConfiguration(conAandValue.ConfigurationParameter, conAandValue.ConfigurationValue, timeStamp);
                    }
                }
            }
            if (boolRebuildCCV)
            {
                // Runs once after the whole batch, not once per channel parameter.
                BuildChannelConfiguration();
            }
            // Returns the same container the caller passed in, with item statuses updated in
            // place.
            return confAndValues;
        }

        /// <summary>此方法不会改变数据库记录中设定的有效性
        /// <para>1、如果大于timeStamp的有效设定与新值一样，则直接修改此设定的时间为新timeStamp</para>
        /// <para>2、如果已有有效设定与新值一样，则不写入</para>
        /// </summary>
        public override ConfigurationParameterAndValueContainer SetConfigurationSeperatelyWithoutIsValidChange(ConfigurationParameterAndValueContainer confAndValues, long timeStamp)
        {
            // For each parameter, picks one ConfigurationDBMethod by comparing the new value with
            // the valid rows already stored, then runs at most one statement for it.
            foreach (ConfigurationParameterAndValue confAndValue in confAndValues)
            {
                string confName = confAndValue.ConfigurationParameter.ToString();
                string confType = confAndValue.ConfigurationParameter.ParameterType.ToString();
                #region 查找数据库是否已近存在此大于当前时间点的当前配置
                // Filled only when some valid row is at or after timeStamp. UpdateTime and
                // UpdateValue later read the row at index i from this list.
                List<ConfigurationValueAndTimes<BaseValue>> confValueAndTimesList = new List<ConfigurationValueAndTimes<BaseValue>>();
                string sqlCommand = null;
                string confValueStr = null;

                // Insert is kept only when no comparison below finds an equal value that already
                // covers timeStamp.
                ConfigurationDBMethod dbMethod = ConfigurationDBMethod.Insert;//默认为插入(带IsValid为True)

                if (confAndValue.ConfigurationValue != null)
                {
                    // 查找数据库是否已近存在此大于当前时间点的当前配置
                    int i = -1;
                    // The subquery finds the latest valid timestamp for this name and type. The
                    // outer query returns the valid rows of this name at that timestamp.
                    sqlCommand = @"SELECT ConfValue, TimeStamp FROM Conf_Configurations WHERE TimeStamp = (SELECT MAX(TimeStamp) FROM Conf_Configurations WHERE ConfName = @confName AND ConfType = '" + confType + @"' AND IsValid = true) AND ConfName = @confName AND IsValid = true";
                    SelectQuery selectquery = new SelectQuery(sqlCommand);
                    selectquery.AddParameter("confName", confName);
                    dbMethod = ConfigurationDBMethod.Insert;
                    using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
                    {
                        dataAgent.OpenConnection();
                        // With no rows returned, tempTimeStamp stays at long.MinValue and
                        // tempConfValueStr stays null, so the method keeps Insert.
                        long tempTimeStamp = long.MinValue;
                        string tempConfValueStr = null;
                        ConfigurationValueAndTimes<BaseValue> scanValueAndTime = null;
                        BaseValue valueOfValueStr = null;
                        using (DbDataReader dataReader = dataAgent.ExecuteReader(selectquery))
                        {
                            // If several rows share the latest timestamp, the last one read is the
                            // one compared.
                            while (dataReader.Read())
                            {
                                if (!DBNull.Value.Equals(dataReader[0]))
                                {
                                    tempConfValueStr = dataReader.GetString(0);
                                }
                                tempTimeStamp = dataReader.GetInt64(1);
                                if (tempConfValueStr != null)
                                {
                                    valueOfValueStr = ConfigurationParametersUtils.GetConfigurationValue(confType, tempConfValueStr);
                                }
                                else
                                {
                                    valueOfValueStr = new NoValue(confType);
                                }
                                scanValueAndTime = new ConfigurationValueAndTimes<BaseValue>(valueOfValueStr, tempTimeStamp);
                            }
                        }
                        // 如果当前配置表中最大值比当前设定要早,则配置重复且配置值一样不更新
                        if (tempTimeStamp < timeStamp)
                        {
                            // Worked case: the latest valid row is (100, "5"). At timeStamp 200,
                            // the value "5" gives NotInsert and "6" gives Insert. If the stored
                            // value is NULL, tempConfValueStr is null and the method keeps Insert.
                            if (tempConfValueStr != null && scanValueAndTime.Value.Equals(confAndValue.ConfigurationValue))
                            {
                                dbMethod = ConfigurationDBMethod.NotInsert;
                            }
                        }
                        else // 如果当前配置表中最大值比当前设定要晚或相等,则配置重复或有效时间要改变又或者是这配置无效
                        {
                            #region 时间之后的有效设定
                            // 查找数据库是否已近存在此大于当前时间点的当前配置
                            sqlCommand = @"SELECT ConfValue, TimeStamp FROM Conf_Configurations WHERE ConfName = @confName AND ConfType = '" + confType + @"' AND IsValid = true";
                            // Here some valid row is at or after timeStamp, so every valid row of
                            // this name and type is loaded to find where timeStamp falls among
                            // them.
                            selectquery = new SelectQuery(sqlCommand);
                            selectquery.AddParameter("confName", confName);
                            using (DbDataReader dataReader = dataAgent.ExecuteReader(selectquery))
                            {
                                while (dataReader.Read())
                                {
                                    // Reset per row so a NULL ConfValue does not inherit the
                                    // previous row's string.
                                    tempConfValueStr = null;
                                    valueOfValueStr = null;
                                    if (!DBNull.Value.Equals(dataReader[0]))
                                    {
                                        tempConfValueStr = dataReader.GetString(0);
                                    }
                                    tempTimeStamp = dataReader.GetInt64(1);
                                    if (tempConfValueStr != null)
                                    {
                                        valueOfValueStr = ConfigurationParametersUtils.GetConfigurationValue(confType, tempConfValueStr);
                                    }
                                    else
                                    {
                                        valueOfValueStr = new NoValue(confType);
                                    }
                                    // A NULL ConfValue becomes a NoValue of the parameter type, so
                                    // it compares unequal to a real value.
                                    scanValueAndTime = new ConfigurationValueAndTimes<BaseValue>(valueOfValueStr, tempTimeStamp);
                                    confValueAndTimesList.Add(scanValueAndTime);
                                }
                            }
                            int confValueCount = confValueAndTimesList.Count;
                            if (confValueCount > 0)
                            {
                                // The scan below takes the first entry with StartTime >= timeStamp
                                // as the boundary, so it depends on Sort leaving the entries in
                                // ascending StartTime order.
                                confValueAndTimesList.Sort();
                                // Worked case: rows (100, A) and (300, B). At timeStamp 200, value
                                // A matches the earlier row and gives NotInsert; B moves row 300
                                // to 200 (UpdateTime); C inserts a new row at 200. At timeStamp
                                // 300, value B gives NotInsert and C overwrites row 300
                                // (UpdateValue).
                                for (i = 0; i < confValueCount; i++)
                                {
                                    if (confValueAndTimesList[i].StartTime >= timeStamp)
                                    {
                                        if (confValueAndTimesList[i].StartTime > timeStamp)
                                        {
                                            // 当前设定在区间端点之前,此前区间与当前值一样，则不更新
                                            if (i > 0 && confValueAndTimesList[i - 1].Value.Equals(confAndValue.ConfigurationValue))
                                            {
                                                dbMethod = ConfigurationDBMethod.NotInsert;
                                                break;
                                            }
                                            // 当前设定在区间端点之前,此后区间与当前值不一样，则插入
                                            else if (!confValueAndTimesList[i].Value.Equals(confAndValue.ConfigurationValue))
                                            {
                                                break;
                                            }
                                            else // 当前设定在区间端点之前,此后区间与当前值一样，则改变其时间为当前时间
                                            {
                                                // The matching later row is pulled back to start at
                                                // timeStamp instead of adding a duplicate row.
                                                dbMethod = ConfigurationDBMethod.UpdateTime;
                                                break;
                                            }
                                        }
                                        else // 当前设定在区间端点上 
                                        {
                                            if (!confValueAndTimesList[i].Value.Equals(confAndValue.ConfigurationValue))
                                            {
                                                // 更新配置值
                                                dbMethod = ConfigurationDBMethod.UpdateValue;
                                                break;
                                            }
                                            else
                                            {
                                                dbMethod = ConfigurationDBMethod.NotInsert;
                                                break;
                                            }
                                        }
                                    }
                                }
                                // i reaches the count only when every row is earlier than
                                // timeStamp. The new value is then compared with the last row, and
                                // an equal value means no write.
                                if (i == confValueCount)    // 大于所有设定
                                {
                                    if (confValueAndTimesList[i - 1].Value.Equals(confAndValue.ConfigurationValue))
                                    {
                                        dbMethod = ConfigurationDBMethod.NotInsert;
                                    }
                                }
                            }
                        }
                        #endregion
                    }
                    // 根据需求修改数据库
                    sqlCommand = null;
                    // ConfigurationValue is non-null on this branch, so ToString is always
                    // available.
                    confValueStr = confAndValue.ConfigurationValue.ToString();
                    switch (dbMethod)
                    {
                        case ConfigurationDBMethod.Insert:
                            sqlCommand = "INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES (\'" + EscapeSqlLiteral(confName) + "\', \'" + confType + "\', \'" + EscapeSqlLiteral(confValueStr) + "\', " + timeStamp.ToString() + ", " + true.ToString() + ");";
                            break;
                        case ConfigurationDBMethod.UpdateTime:
                            // Only reached when the loop broke with i on a boundary row. The row
                            // is matched by name and its old timestamp.
                            sqlCommand = "UPDATE Conf_Configurations SET TimeStamp = " + timeStamp.ToString() + " WHERE ConfName = '" + EscapeSqlLiteral(confName) + "' AND TimeStamp = " + confValueAndTimesList[i].StartTime.ToString();
                            break;
                        case ConfigurationDBMethod.UpdateValue:
                            // Overwrites the value of the row whose timestamp equals timeStamp;
                            // its validity and timestamp stay unchanged.
                            sqlCommand = "UPDATE Conf_Configurations SET ConfValue = '" + EscapeSqlLiteral(confValueStr) + "' WHERE ConfName = '" + EscapeSqlLiteral(confName) + "' AND TimeStamp = " + confValueAndTimesList[i].StartTime.ToString();
                            break;
                        // NotInsert leaves sqlCommand null, so the write step below does nothing
                        // for this parameter.
                        default:
                            break;
                    }
                }
                else if (confType == FENROBEXType.STRING.ToString())
                {
                    // A null STRING value is inserted as an empty string without comparing it to
                    // existing rows. A null value of any other type leaves sqlCommand null and
                    // writes nothing.
                    sqlCommand = "INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES (\'" + EscapeSqlLiteral(confName) + "\', \'" + confType + "\', \'\', " + timeStamp.ToString() + ", " + true.ToString() + ");";
                }
                #endregion

                #region 更新数据库配置
                if (sqlCommand != null)
                {
                    try
                    {
                        // As in SetConfigurationSeperately, each write uses its own connection,
                        // and a failure only sets that item's Status.
                        ScriptQuery sq = new ScriptQuery(sqlCommand);
                        ++_connectionCounter;
                        using (PostgreSQLDataAgent da = new PostgreSQLDataAgent(ConnectionString))
                        {
                            da.ExecuteNonQuery(sq);
                        }
                        --_connectionCounter;
                    }
                    catch (Exception ex)
                    {
                        confAndValue.Status = PQZStatus.DatabaseOperationError;
                    }
                }
                #endregion
            }
            // 非通道配置写入配置缓存
            List<ConfigurationParameterAndValue> channelConfigList = new List<ConfigurationParameterAndValue>();
            // Every non-channel item is cached at timeStamp, even when it was skipped (NotInsert)
            // or failed. Any channel item at all triggers a rebuild, with no channel-type check.
            foreach (ConfigurationParameterAndValue confAandValue in confAndValues)
            {
                if (confAandValue.ConfigurationParameter is ChannelConfiguration)
                {
                    channelConfigList.Add(confAandValue);
                }
                else
                {
                    _configurationCache.SetConfiguration(confAandValue.ConfigurationParameter, confAandValue.ConfigurationValue, timeStamp);
                }
            }
            // 重新生成通道配置
            if (channelConfigList.Count > 0)
            {
                // Runs once for the whole batch.
                BuildChannelConfiguration();
            }
            return confAndValues;
        }

        /// <summary>
        /// 从数据库获取当前的组件类型配置
        /// </summary>
        public override FENROBEX.Data.Common.Values.BaseValue GetComponentTypeFromDB()
        {
            BaseValue rtnValue = null;
            // Both the name and the parameter type come from STD_COMPONENT_TYPE, so this lookup
            // ignores _configurationCache.
            string confName = StandardConfigurationEnum.STD_COMPONENT_TYPE.ToString();
            ConfigurationParameterBase coTypeConfName = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_COMPONENT_TYPE);
            // The join picks the valid row whose timestamp equals the latest valid timestamp for
            // this name and type.
            string sqlCommand = @"SELECT ConfValue, TimeStamp FROM Conf_Configurations C1 INNER JOIN (SELECT ConfName, MAX(TimeStamp) AS MaxTimeStamp FROM Conf_Configurations WHERE ConfName = '" + confName.ToString() + @"' AND ConfType = '" + coTypeConfName.ParameterType.ToString() + @"' AND IsValid = true GROUP BY ConfName, ConfType) C2 ON C1.TimeStamp = C2.MaxTimeStamp AND C1.ConfName = C2.ConfName WHERE IsValid = true";
            SelectQuery selectquery = new SelectQuery(sqlCommand);
            //读取数据库操作数加1
            ++_connectionCounter;
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                // Only the first row is read; if several rows share the latest timestamp, which
                // one is returned depends on the database's row order.
                using (DbDataReader dataReader = dataAgent.ExecuteReader(selectquery))
                {
                    string confValueStr = null;
                    if (dataReader.Read())
                    {
                        // Get Data object
                        if (!DBNull.Value.Equals(dataReader[0]))
                        {
                            confValueStr = dataReader.GetString(0);
                        }
                        long timeStamp = dataReader.GetInt64(1);
                    }

                    // No row, or a NULL value, yields a NoValue of the parameter type instead of
                    // null. Nothing is written to the cache.
                    if (confValueStr != null)
                    {
                        rtnValue = ConfigurationParametersUtils.GetConfigurationValue(coTypeConfName.ParameterType, confValueStr);
                    }
                    else
                    {
                        rtnValue = new NoValue(coTypeConfName.ParameterType);
                    }
                }
            }
            // This decrement runs only when no exception escapes the using blocks above.
            --_connectionCounter;
            return rtnValue;
        }

        /// <summary>
        /// 指定参数的当前配置
        /// </summary>
        /// <param name="confName">配置参数</param>
        public override ConfigurationParameterAndValue GetLastConfiguration(ConfigurationParameterBase confName)
        {

            ConfigurationParameterAndValue rtnValue;
            long timeStamp = 0;
            BaseValue value = null;
            // A cached entry answers without a query. A cached null (stored below after an earlier
            // miss) returns ConfigurationRecordNotFound, so misses are remembered too.
            if (_configurationCache.TryGetConfiguration(confName, out value, out timeStamp))
            {
                if (value != null)
                {
                    return new ConfigurationParameterAndValue(confName, value, PQZStatus.OK);
                }
                else
                {
                    return new ConfigurationParameterAndValue(confName, value, PQZStatus.ConfigurationRecordNotFound);
                }
            }
            // The name is sent as a parameter; the type is placed into the SQL text from
            // ParameterType.ToString().
            string sqlCommand = @"SELECT ConfValue, TimeStamp FROM Conf_Configurations C1 INNER JOIN (SELECT ConfName, MAX(TimeStamp) AS MaxTimeStamp FROM Conf_Configurations WHERE ConfName = @confName AND ConfType = '" + confName.ParameterType.ToString() + @"' AND IsValid = true GROUP BY ConfName, ConfType) C2 ON C1.TimeStamp = C2.MaxTimeStamp AND C1.ConfName = C2.ConfName WHERE IsValid = true";
            SelectQuery selectquery = new SelectQuery(sqlCommand);
            selectquery.AddParameter("confName", confName.ToString());
            //读取数据库操作数加1
            ++_connectionCounter;
            // The agent is not in a using block; the finally block closes and disposes it on every
            // path.
            PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString);
            // Stays 0 when no row is found, so a miss is cached with timestamp 0.
            long tempTimeStamp = 0;
            try
            {
                dataAgent.OpenConnection();
                using (DbDataReader dataReader = dataAgent.ExecuteReader(selectquery))
                {
                    string confValueStr = null;

                    if (dataReader.Read())
                    {
                        // Get Data object
                        if (!DBNull.Value.Equals(dataReader[0]))
                        {
                            confValueStr = dataReader.GetString(0);
                        }
                        tempTimeStamp = dataReader.GetInt64(1);
                    }

                    // Set ValueObject
                    if (confValueStr != null)
                    {
                        // A NULL or missing value leaves value null, which the code below turns
                        // into ConfigurationRecordNotFound.
                        value = ConfigurationParametersUtils.GetConfigurationValue(confName.ParameterType, confValueStr);
                    }
                }
                // A successful query records the connection as Connected.
                _connectionStatus = DataBaseStatus.Connected;
            }
            catch (FENROBEX.Server.DataBase.DBFramework.DataAgents.DataAgent.OpenConnectionException ex)
            {
                // A connection failure is not rethrown. The method goes on with value null, caches
                // that null at timestamp 0 and returns ConfigurationRecordNotFound. Other
                // exceptions propagate after the finally block.
                _connectionStatus = DataBaseStatus.NotConnected;
            }
            finally
            {
                dataAgent.CloseConnection();
                dataAgent.Dispose();
                --_connectionCounter;
            }
            // Called for hits and misses alike, so later calls for this parameter stop at the
            // cache check above.
            _configurationCache.SetConfiguration(confName, value, tempTimeStamp);
            if (value != null)
            {
                rtnValue = new ConfigurationParameterAndValue(confName, value, PQZStatus.OK);
            }
            else
            {
                rtnValue = new ConfigurationParameterAndValue(confName, value, PQZStatus.ConfigurationRecordNotFound);
            }
            return rtnValue;
        }

        /// <summary>
        /// 获取指定配置的当前配置与配置生效时间
        /// </summary>
        /// <param name="confName">配置参数</param>
        /// <param name="timeStamp">配置生效时间</param>
        public override ConfigurationParameterAndValue GetLastConfiguration(FENROBEX.Data.Configurations.ConfigurationParameterBase confName, out long timeStamp)
        {
            // timeStamp stays 0 when neither the cache nor the database has a row.
            timeStamp = 0;
            BaseValue value = null;
            // Unlike the overload without timeStamp, a cache hit returns OK even when the cached
            // value is null.
            if (_configurationCache.TryGetConfiguration(confName, out value, out timeStamp))
            {
                return new ConfigurationParameterAndValue(confName, value, PQZStatus.OK);
            }
            string sqlCommand = @"SELECT ConfValue, TimeStamp FROM Conf_Configurations C1 INNER JOIN (SELECT ConfName, MAX(TimeStamp) AS MaxTimeStamp FROM Conf_Configurations WHERE ConfName = @confName AND ConfType = '" + confName.ParameterType.ToString() + @"' AND IsValid = true GROUP BY ConfName, ConfType) C2 ON C1.TimeStamp = C2.MaxTimeStamp AND C1.ConfName = C2.ConfName WHERE IsValid = true";
            SelectQuery selectquery = new SelectQuery(sqlCommand);
            selectquery.AddParameter("confName", confName.ToString());
            //读取数据库操作数加1
            ++_connectionCounter;
            PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString);
            try
            {
                dataAgent.OpenConnection();
                using (DbDataReader dataReader = dataAgent.ExecuteReader(selectquery))
                {
                    string confValueStr = null;

                    if (dataReader.Read())
                    {
                        // Get Data object
                        if (!DBNull.Value.Equals(dataReader[0]))
                        {
                            confValueStr = dataReader.GetString(0);
                        }

                        // The caller receives the timestamp of the latest valid row through the
                        // out parameter.
                        timeStamp = dataReader.GetInt64(1);
                    }

                    // Set ValueObject
                    if (confValueStr != null)
                    {
                        value = ConfigurationParametersUtils.GetConfigurationValue(confName.ParameterType, confValueStr);
                    }
                }
            }
            catch
            {
                // Every exception, including a failed connection, reaches the caller, and
                // _connectionStatus is left unchanged.
                throw;
            }
            finally
            {
                dataAgent.CloseConnection();
                dataAgent.Dispose();
                --_connectionCounter;
            }

            // The result is cached whether or not a value was found, with timestamp 0 on a miss.
            _configurationCache.SetConfiguration(confName, value, timeStamp);
            ConfigurationParameterAndValue rtnValue;
            if (value != null)
            {
                rtnValue = new ConfigurationParameterAndValue(confName, value, PQZStatus.OK);
            }
            else
            {
                rtnValue = new ConfigurationParameterAndValue(confName, value, PQZStatus.ConfigurationRecordNotFound);
            }
            return rtnValue;
        }

        /// <summary>
        /// 指定参数的当前配置
        /// </summary>
        /// <param name="confParamList">配置参数</param>
        /// <returns>返回最新配置值与其生效时间的字典</returns>
        public override Dictionary<ConfigurationParameterAndValue, long> GetLastConfigurationAndTime(IEnumerable<FENROBEX.Data.Configurations.ConfigurationParameterBase> confParamList)
        {
            long timeStamp = 0;
            BaseValue value = null;
            ConfigurationParameterAndValue keyValue = null;
            Dictionary<ConfigurationParameterAndValue, long> rtnConfigurationAndValues = new Dictionary<ConfigurationParameterAndValue, long>();
            // Count() enumerates the sequence once here, and the foreach below enumerates it
            // again.
            if (confParamList.Count() == 0)
            {
                return rtnConfigurationAndValues;
            }
            StringBuilder stb = new StringBuilder();
            List<string> paramConfNames = new List<string>();
            foreach (ConfigurationParameterBase param in confParamList)
            {
                // Cache hits go straight into the result with their cached timestamp and status
                // OK, even when the cached value is null.
                if (_configurationCache.TryGetConfiguration(param, out value, out timeStamp))
                {
                    keyValue = new ConfigurationParameterAndValue(param, value, PQZStatus.OK);
                    rtnConfigurationAndValues.Add(keyValue, timeStamp);
                }
                else
                {
                    // Builds one OR clause per cache miss, with indexed parameter names. For two
                    // misses: "(ConfName = @confName0 AND ConfType = 'X') OR (ConfName =
                    // @confName1 AND ConfType = 'Y') OR ".
                    stb.Append(@"(ConfName = @confName" + paramConfNames.Count + @" AND ConfType = '" + param.ParameterType.ToString() + @"') OR ");
                    paramConfNames.Add(param.ToString());
                }
            }
            if (stb.Length != 0)
            {
                // Removes the trailing " OR " (four characters) and wraps the whole condition in
                // parentheses, so the AND IsValid that follows applies to all clauses.
                stb.Remove(stb.Length - 4, 4);
                stb.Insert(0, "(");
                stb.Append(")");
            }
            else
            {
                // When every parameter came from the cache, no query is run.
                return rtnConfigurationAndValues;
            }
            // The subquery yields the latest valid timestamp per name and type. The join then
            // picks the valid rows of that name at that timestamp.
            SelectQuery selectquery = new SelectQuery(@"SELECT C1.ConfName,ConfType,ConfValue,TimeStamp FROM Conf_Configurations C1 INNER JOIN (SELECT ConfName, MAX(TimeStamp) AS MaxTimeStamp FROM Conf_Configurations WHERE " + stb + @" AND IsValid = true GROUP BY ConfName, ConfType) C2 ON C1.TimeStamp = C2.MaxTimeStamp AND C1.ConfName = C2.ConfName WHERE IsValid = true");
            for (int index = 0; index < paramConfNames.Count; index++)
            {
                // The index here matches the number each clause got from paramConfNames.Count when
                // it was appended.
                selectquery.AddParameter("confName" + index, paramConfNames[index]);
            }
            //读取数据库操作数加1
            ++_connectionCounter;
            PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString);
            string confValueStr = null;
            string confName;
            string confType;
            ConfigurationParameterBase confNameValue;
            try
            {
                dataAgent.OpenConnection();
                using (DbDataReader dataReader = dataAgent.ExecuteReader(selectquery))
                {
                    while (dataReader.Read())
                    {
                        confValueStr = null;
                        confName = dataReader.GetString(0);
                        confType = dataReader.GetString(1);
                        if (!DBNull.Value.Equals(dataReader[2]))
                        {
                            confValueStr = dataReader.GetString(2);
                        }

                        timeStamp = dataReader.GetInt64(3);
                        //有数据则加入字典
                        if (confValueStr != null)
                        {
                            // The key is rebuilt from the row's name and type rather than from the
                            // caller's parameter object.
                            confNameValue = ConfigurationParametersUtils.GetConfigurationBase(confName, confType);
                            value = ConfigurationParametersUtils.GetConfigurationValue(confType, confValueStr);
                            keyValue = new ConfigurationParameterAndValue(confNameValue, value, PQZStatus.OK);
                            // Dictionary.Add throws ArgumentException if an equal key is already
                            // present, for example when two valid rows of one name share the
                            // latest timestamp.
                            rtnConfigurationAndValues.Add(keyValue, timeStamp);
                            _configurationCache.SetConfiguration(confNameValue, value, timeStamp);
                        }
                    }
                }
            }
            catch
            {
                // All exceptions propagate unchanged, and _connectionStatus is not updated.
                throw;
            }
            finally
            {
                dataAgent.CloseConnection();
                dataAgent.Dispose();
                --_connectionCounter;
            }
            return rtnConfigurationAndValues;
        }

        /// <summary>
        /// 指定参数的当前配置
        /// </summary>
        /// <param name="confParamList">配置参数</param>
        /// <returns>返回最新配置值的字典</returns>
        public override Dictionary<ConfigurationParameterBase, BaseValue> GetLastConfiguration(IEnumerable<FENROBEX.Data.Configurations.ConfigurationParameterBase> confParamList)
        {
            // Same cache-then-query flow as GetLastConfigurationAndTime, but keyed by parameter
            // and without timestamps.
            long timeStamp = 0;
            BaseValue value = null;
            Dictionary<ConfigurationParameterBase, BaseValue> rtnConfigurationAndValues = new Dictionary<ConfigurationParameterBase, BaseValue>();
            if (confParamList.Count() == 0)
            {
                return rtnConfigurationAndValues;
            }
            StringBuilder stb = new StringBuilder();
            List<string> paramConfNames = new List<string>();
            foreach (ConfigurationParameterBase param in confParamList)
            {
                if (_configurationCache.TryGetConfiguration(param, out value, out timeStamp))
                {
                    // A cached null value is included as a null entry. Add throws
                    // ArgumentException if the list contains the same parameter twice and both
                    // copies hit the cache.
                    rtnConfigurationAndValues.Add(param, value);
                }
                else
                {
                    // The numbering of @confNameN follows paramConfNames.Count, so the names stay
                    // aligned with the AddParameter loop below.
                    stb.Append(@"(ConfName = @confName" + paramConfNames.Count + @" AND ConfType = '" + param.ParameterType.ToString() + @"') OR ");
                    paramConfNames.Add(param.ToString());
                }
            }
            if (stb.Length != 0)
            {
                // Strips the last " OR " and wraps the condition in parentheses, so the added
                // IsValid filter applies to all clauses.
                stb.Remove(stb.Length - 4, 4);
                stb.Insert(0, "(");
                stb.Append(")");
            }
            else
            {
                return rtnConfigurationAndValues;
            }
            SelectQuery selectquery = new SelectQuery(@"SELECT C1.ConfName,ConfType,ConfValue,TimeStamp FROM Conf_Configurations C1 INNER JOIN (SELECT ConfName, MAX(TimeStamp) AS MaxTimeStamp FROM Conf_Configurations WHERE " + stb + @" AND IsValid = true GROUP BY ConfName, ConfType) C2 ON C1.TimeStamp = C2.MaxTimeStamp AND C1.ConfName = C2.ConfName WHERE IsValid = true");
            for (int index = 0; index < paramConfNames.Count; index++)
            {
                selectquery.AddParameter("confName" + index, paramConfNames[index]);
            }
            //读取数据库操作数加1
            ++_connectionCounter;
            PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString);
            string confValueStr = null;
            string confName;
            string confType;
            ConfigurationParameterBase confNameValue;
            try
            {
                dataAgent.OpenConnection();
                using (DbDataReader dataReader = dataAgent.ExecuteReader(selectquery))
                {
                    while (dataReader.Read())
                    {
                        confValueStr = null;
                        confName = dataReader.GetString(0);
                        confType = dataReader.GetString(1);
                        if (!DBNull.Value.Equals(dataReader[2]))
                        {
                            confValueStr = dataReader.GetString(2);
                        }

                        timeStamp = dataReader.GetInt64(3);
                        //有数据则加入字典
                        if (confValueStr != null)
                        {
                            // Keys come from GetConfigurationBase on the row's name and type.
                            // Parameters with no row, or a NULL value, are absent from the result
                            // and not cached.
                            confNameValue = ConfigurationParametersUtils.GetConfigurationBase(confName, confType);
                            value = ConfigurationParametersUtils.GetConfigurationValue(confType, confValueStr);
                            // Add throws ArgumentException if this key is already present, for
                            // example when two rows of the same name share the latest timestamp.
                            rtnConfigurationAndValues.Add(confNameValue, value);
                            _configurationCache.SetConfiguration(confNameValue, value, timeStamp);
                        }
                    }
                }
                // A successful read records the connection as Connected.
                _connectionStatus = DataBaseStatus.Connected;
            }
            catch (FENROBEX.Server.DataBase.DBFramework.DataAgents.DataAgent.OpenConnectionException ex)
            {
                // Unlike the single-parameter overload, a connection failure is recorded as
                // NotConnected and then rethrown to the caller.
                _connectionStatus = DataBaseStatus.NotConnected;
                throw;
            }
            catch
            {
                throw;
            }
            finally
            {
                dataAgent.CloseConnection();
                dataAgent.Dispose();
                --_connectionCounter;
            }
            // The dictionary mixes cache hits and database rows; parameters found in neither are
            // left out.
            return rtnConfigurationAndValues;
        }
        #endregion
    }
}
