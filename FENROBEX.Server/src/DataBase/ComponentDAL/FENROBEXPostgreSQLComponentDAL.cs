/*
 * Stores time-stamped configuration values for one PostgreSQL component database, and can drop
 * that database. Each value is a row in Conf_Configurations keyed by name, type and TimeStamp, and
 * a valid row holds from its TimeStamp until the next valid row for the same name and type. In the
 * code shown, superseded rows are only flagged IsValid = false, never deleted. Each writer
 * compares the request with the in-memory configuration cache or the stored rows and collects SQL
 * scripts in a list. It hands the list to one data-agent call, and only after that does it update
 * the cache or rebuild the channel or network-feeder configuration.
 */
namespace FENROBEX.Server.DataBase.ComponentDAL
{
    using System;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using Npgsql;
    using FENROBEX.Data.Common;
    using FENROBEX.Data.Common.Values;
    using FENROBEX.Data.Configurations;
    using FENROBEX.Data.Configurations.ConfigurationValues;
    using FENROBEX.Data.Configurations.Enums;
    using FENROBEX.Data.Configurations.Utilities;
    using FENROBEX.Server.DataBase.DBFramework.DataAgents;
    using FENROBEX.Server.DataBase.DBFramework.Queries;
    using TelroLor;

    public partial class FENROBEXPostgreSQLComponentDAL : FENROBEXLocalComponentDAL
    {
        private const string _SQLParamName = "DA";
        private const int MAX_DELETE_ATTEMPTS = 6;
        private const int TIME_TO_WAIT_FOR_DELETE_ATTEMPT_IN_MS = 2000;
        private const short DB_DEFAULT_LIMIT_SIZE_IN_MB = 10000;
        private const int MAX_NUM_OF_ROWS_TO_DELETE_IN_BULK = 1000;

        private readonly object _insertBinaryDataLock = new object();
        private readonly object _insertHistoricalDataLock = new object();
        private readonly object _insertEventLock = new object();
        private ReaderWriterLockSlim _postgreSQLock;

        /// <summary>
        /// Initializes a new instance of the <see cref="FENROBEXPostgreSQLComponentDAL"/> class.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        public FENROBEXPostgreSQLComponentDAL(string connectionString)
            : base(DataBaseType.PostgreSQL, connectionString)
        {
            this._postgreSQLock = new ReaderWriterLockSlim();
        }

        /// <summary>
        /// Deletes the component.
        /// </summary>
        /// <param name="dbFolder">The database folder.</param>
        public override void DeleteComponent(string dbFolder)
        {
            // The target database name comes from this instance's own connection string, and that
            // one name is spliced into all three statements of the script below.
            NpgsqlConnectionStringBuilder targetDBConnStrBuilder = new NpgsqlConnectionStringBuilder(this.ConnectionString);

            // Generate a DROP DATABASE query and execute through a MASTER database connection
            ScriptQuery deleteQuery = new ScriptQuery(
                "ALTER DATABASE " + targetDBConnStrBuilder.Database.ToString() + " CONNECTION LIMIT 0;" +
                " SELECT pg_terminate_backend(pid) FROM pg_stat_activity WHERE datname = '" + targetDBConnStrBuilder.Database.ToString() + "';" +
                " DROP DATABASE " + targetDBConnStrBuilder.Database.ToString() + ";");

            // PostgreSQL cannot drop the database the current session is connected to, which is
            // why the script runs through the agent returned by GetMasterDataAgent rather than one
            // opened on the target.
            using (DataAgent da = new PostgreSQLDataAgent(this.ConnectionString).GetMasterDataAgent())
            {
                // DROP DATABASE cannot run inside a transaction block in PostgreSQL, hence the
                // non-transactional call. Order inside the script matters: CONNECTION LIMIT 0
                // blocks new sessions, pg_terminate_backend ends the open ones, and only then can
                // the drop succeed, because PostgreSQL rejects dropping a database that still has
                // sessions.
                da.ExecuteNonQueryWithoutTransaction(deleteQuery);
            }
        }

        /// <summary>
        /// Gets the data agent.
        /// </summary>
        /// <returns></returns>
        protected override DataAgent GetDataAgent()
        {
            // A fresh agent is created on every call, so the caller owns it and has to dispose it.
            return new PostgreSQLDataAgent(this.ConnectionString);
        }

        /// <summary>
        /// Sets the configuration.
        /// </summary>
        /// <param name="confName">Name of the conf.</param>
        /// <param name="value">The value.</param>
        /// <param name="timeStamp">The timestamp.</param>
        /// <param name="isConfigurationChanged">if set to <c>true</c> [is configuration changed].</param>
        public override void SetConfiguration(ConfigurationParameterBase confName, BaseValue value, long timeStamp, out bool isConfigurationChanged)
        {
            long ts;
            BaseValue cachedValue = null;
            List<ScriptQuery> queries = new List<ScriptQuery>();

            // Stays false unless the write below is actually executed, so skipping an unchanged
            // value or a disallowed null reports no change.
            isConfigurationChanged = false;

            // A write happens when the cache has no entry, when the new timestamp is earlier than
            // the cached one, or when the value differs. Example: with 5 cached at ticks 100,
            // setting 5 at 200 does nothing, while setting 5 at 50 goes ahead because the earlier
            // start has to be recorded.
            if (!this._configurationCache.TryGetConfiguration(confName, out cachedValue, out ts)
                || timeStamp < ts
                || !object.Equals(cachedValue, value))
            {
                // a null value is written only for types that accept it
                if (!((value == null) && (confName.ParameterType.ToString() != FENROBEXType.UNKNOWN.ToString()) && (confName.ParameterType.ToString() != FENROBEXType.STRING.ToString())))
                {
                    string configName = confName.ToString();
                    string configType = confName.ParameterType.ToString();
                    // Every valid row at or after the new timestamp is retired, so the new row
                    // becomes the last valid one and no later row overrides it. With rows at 100
                    // and 300, a call at 200 invalidates only the 300 row.
                    ScriptQuery invalidateOldConf = new ScriptQuery("UPDATE Conf_Configurations " +
                                                                    "SET IsValid = false" +
                                                                    " WHERE ConfName = @configName" +
                                                                    " AND ConfType = '" + configType + "'" +
                                                                    " AND TimeStamp >= " + timeStamp + ";");
                    invalidateOldConf.AddParameter("configName", configName);
                    queries.Add(invalidateOldConf);

                    // A null value only gets this far for UNKNOWN or STRING types.
                    if (value != null)
                    {
                        ScriptQuery insertConf = new ScriptQuery("INSERT INTO " +
                                                                 "Conf_Configurations (" +
                                                                 "ConfName, " +
                                                                 "ConfType, " +
                                                                 "ConfValue, " +
                                                                 "TimeStamp," +
                                                                 "IsValid)" +
                                                                 " VALUES (" +
                                                                 "@configName, " +
                                                                 "'" + configType + "', " +
                                                                 "@val, " +
                                                                 timeStamp + ", " +
                                                                 "true" +
                                                                 ");");
                        insertConf.AddParameter("configName", configName);
                        insertConf.AddParameter("val", value.ToString());
                        queries.Add(insertConf);
                    }
                    else
                    {
                        // A null value is stored as an empty string rather than as SQL NULL.
                        ScriptQuery insertConf = new ScriptQuery("INSERT INTO " +
                                                                 "Conf_Configurations (" +
                                                                 "ConfName, " +
                                                                 "ConfType, " +
                                                                 "ConfValue, " +
                                                                 "TimeStamp," +
                                                                 "IsValid)" +
                                                                 " VALUES (" +
                                                                 "@configName, " +
                                                                 "'" + configType + "', " +
                                                                 "'', " +
                                                                 timeStamp + ", " +
                                                                 "true" +
                                                                 ");");
                        insertConf.AddParameter("configName", configName);
                        queries.Add(insertConf);
                    }

                    // The base-class counter is held up only for the duration of the database
                    // write.
                    this._connectionCounter++;
                    using (PostgreSQLDataAgent da = new PostgreSQLDataAgent(this.ConnectionString))
                    {
                        // The invalidation is listed before the insert, so the TimeStamp >= filter
                        // cannot catch the row being inserted at timeStamp.
                        da.ExecuteNonQuery(queries);
                    }

                    this._connectionCounter--;

                    // Channel and network-feeder parameters skip the single-entry cache. Instead,
                    // their whole configuration is rebuilt, and the database already holds the new
                    // row at this point.
                    if (confName is ChannelConfiguration)
                    {
                        this.BuildChannelConfiguration();
                    }
                    else if (confName is NetworkFeederConfiguration)
                    {
                        BuildNetworkFeederConfiguration();
                    }
                    else
                    {
                        // Other parameters store the written value and timestamp directly, so an
                        // identical follow-up call becomes a no-op.
                        this._configurationCache.SetConfiguration(confName, value, timeStamp);
                    }

                    isConfigurationChanged = true;
                }
            }
        }

        /// <summary>
        /// set configuration
        /// </summary>
        /// <param name="confName">Name of the conf.</param>
        /// <param name="value">The value.</param>
        /// <param name="isConfigurationChanged">if set to <c>true</c> [is configuration changed].</param>
        public override void SetConfiguration(ConfigurationParameterBase confName, BaseValue value, out bool isConfigurationChanged)
        {
            // Uses the current UTC time in ticks, so the value applies from now on.
            this.SetConfiguration(confName, value, PQZDateTime.UtcNowTelroLor.TicksTelroLor, out isConfigurationChanged);
        }

        /// <summary>
        /// Sets the configuration.
        /// </summary>
        /// <param name="confName">Name of the conf.</param>
        /// <param name="value">The value.</param>
        /// <param name="startTimeStamp">The start timestamps.</param>
        /// <param name="endTimeStamp">The end timestamps.</param>
        /// <exception cref="System.Exception">End time must be bigger than start time</exception>
        public override void SetConfiguration(ConfigurationParameterBase confName, BaseValue value, long startTimeStamp, long endTimeStamp)
        {
            // Equal start and end pass this check.
            if (startTimeStamp > endTimeStamp)
            {
                throw new Exception("End time must be bigger than start time");
            }

            // These lists hold all valid stored rows, the rows to retire, and at most one row that
            // restarts an older value at endTimeStamp.
            List<ConfigurationValueAndTimes<BaseValue>> configurationsAndTimes = new List<ConfigurationValueAndTimes<BaseValue>>();
            List<ConfigurationValueAndTimes<BaseValue>> configurationsBetweenTimes = new List<ConfigurationValueAndTimes<BaseValue>>();
            List<ConfigurationValueAndTimes<BaseValue>> configurationsToDelete = new List<ConfigurationValueAndTimes<BaseValue>>();

            // Only valid rows are read, and each one is treated as a range running from its
            // TimeStamp up to the next row's TimeStamp.
            string getConfigurationTimeQuery = "SELECT ConfValue, timeStamp FROM Conf_Configurations WHERE confName = @configName AND confType = '" + confName.ParameterType + "' AND IsValid = " + true + "; ";

            PostgreSQLDataAgent da = null;

            SelectQuery selectQuery = new SelectQuery(getConfigurationTimeQuery);
            selectQuery.AddParameter("configName", confName.ToString());

            // Raised here and lowered only after the second, writing agent has finished.
            this._connectionCounter++;
            List<ScriptQuery> queries = new List<ScriptQuery>();
            using (da = new PostgreSQLDataAgent(this.ConnectionString))
            {
                da.OpenConnection();
                using (DbDataReader dr = da.ExecuteReader(selectQuery))
                {
                    while (dr.Read())
                    {
                        string valueAsString = string.Empty;

                        // A NULL ConfValue is converted from an empty string.
                        if (!DBNull.Value.Equals(dr[0]))
                        {
                            valueAsString = dr.GetString(0);
                        }

                        long confTimeStamp = dr.GetInt64(1);
                        ConfigurationValueAndTimes<BaseValue> configurationValueAndTimes = new ConfigurationValueAndTimes<BaseValue>(
                            ConfigurationParametersUtils.GetConfigurationValue(confName.ParameterType, valueAsString), confTimeStamp);
                        configurationsAndTimes.Add(configurationValueAndTimes);
                    }
                }
            }

            // The new range [start, end) is fitted between the stored ones. The code decides which
            // stored rows to retire, whether a row at start is needed, and whether the value in
            // force before the range must be restarted at end.
            if (configurationsAndTimes.Count > 0)
            {
                // The loop relies on ascending StartTime order, taking index i-1 as the range just
                // before i.
                configurationsAndTimes.Sort();

                // insert defaults to true and is cleared wherever the requested value already
                // covers start; first marks the first row found inside [start, end).
                int numOfTranges = configurationsAndTimes.Count;
                int i = 0;
                bool first = true;
                bool insert = true;

                for (i = 0; i < numOfTranges; i++)
                {
                    ConfigurationValueAndTimes<BaseValue> current = configurationsAndTimes[i];
                    // This is the first row starting at or after the end. It decides what holds
                    // once the new range ends, and the loop always stops here.
                    if (current.StartTime >= endTimeStamp)
                    {
                        // inserting a less equal range between timeAndRange.startTime and timeAndRange.endTime
                        if (i == 0)
                        {
                            // no previus range
                            if (!current.Value.Equals(value))
                            {
                                // A different value already follows the new range, so nothing is
                                // restarted.
                                break;
                            }
                            else
                            {
                                // equal values
                                configurationsToDelete.Add(current);
                                // The new value would run straight into an equal one, so this row
                                // is retired and the row inserted at start covers both ranges.
                                break;
                            }
                        }

                        // i is at least 1 here.
                        ConfigurationValueAndTimes<BaseValue> before = configurationsAndTimes[i - 1];
                        // The preceding row starts at or before start, so without the new range
                        // its value would still be in force at end.
                        if (before.StartTime <= startTimeStamp)
                        {
                            // before already holds the requested value up to current.StartTime,
                            // which is at or past end, so neither an insert nor a restart is
                            // needed.
                            if (before.Value.Equals(value))
                            {
                                // inserting an equal range between two equal ranges
                                insert = false;
                                break;
                            }
                            else
                            {
                                // Here current.StartTime equals endTimeStamp, so the next stored
                                // value takes over exactly at the end.
                                if (current.StartTime <= endTimeStamp)
                                {
                                    break;
                                }
                                else
                                {
                                    // inserting a new range between timeAndRange.startTime and timeAndRange.endTime
                                    current = new ConfigurationValueAndTimes<BaseValue>(before.Value, endTimeStamp);
                                    // Example: with rows A@100 and B@300, setting C over [150,
                                    // 250] restarts A at 250, giving A@100, C@150, A@250, B@300.
                                    configurationsBetweenTimes.Add(current);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // before lies inside the new range and was queued for retirement
                            // earlier. Its value is restarted at end unless it equals the new
                            // value, in which case the new row just runs on, or current starts
                            // exactly at end.
                            if (before.Value.Equals(value) || current.StartTime <= endTimeStamp)
                            {
                                break;
                            }
                            else
                            {
                                // inserting a new range between timeAndRange.startTime and timeAndRange.endTime
                                current = new ConfigurationValueAndTimes<BaseValue>(before.Value, endTimeStamp);
                                configurationsBetweenTimes.Add(current);
                                break;
                            }
                        }
                    }
                    else if (current.StartTime >= startTimeStamp && current.StartTime < endTimeStamp)
                    {
                        // Rows starting inside [start, end) are overwritten by the new range, and
                        // only the first one needs the checks below.
                        if (first)
                        {
                            // A row already at start with the requested value is kept and no
                            // insert is needed; a different value is retired and replaced by the
                            // insert.
                            if (current.StartTime == startTimeStamp)
                            {
                                if (current.Value.Equals(value))
                                {
                                    insert = false;
                                }
                                else
                                {
                                    configurationsToDelete.Add(current);
                                }
                            }
                            else
                            {
                                // The previous row starts before start. If it already has the
                                // requested value it covers start, so no insert is needed; the row
                                // inside the range is retired either way.
                                if (i > 0)
                                {
                                    ConfigurationValueAndTimes<BaseValue> before = configurationsAndTimes[i - 1];
                                    if (before.Value.Equals(value))
                                    {
                                        insert = false;
                                    }

                                    configurationsToDelete.Add(current);
                                }
                                else if (i == 0)
                                {
                                    // With no earlier row, the insert at start replaces this one.
                                    configurationsToDelete.Add(current);
                                }
                            }

                            first = false;
                        }
                        else
                        {
                            // between two ranges
                            configurationsToDelete.Add(current);
                        }
                    }
                    else
                    {
                        // Among rows that start before start, only the last one matters: if it
                        // already holds the value and nothing follows, that value is in force from
                        // before start onward.
                        if (i == numOfTranges - 1)
                        {
                            if (current.Value.Equals(value))
                            {
                                insert = false;
                            }
                        }
                    }
                }

                // The loop ran through without a break, so no stored row starts at or after
                // endTimeStamp and the last row decides what holds after the range.
                if (i == numOfTranges)
                {
                    // it is the last range
                    long maxValue = PQZDateTime.MaxValue.TicksTelroLor;
                    ConfigurationValueAndTimes<BaseValue> current = configurationsAndTimes[i - 1];

                    if (current.StartTime < endTimeStamp)
                    {
                        if (current.Value.Equals(value))
                        {
                            // An equal row starting before start already covers the range. An
                            // equal row inside the range was either kept, with insert already
                            // false, or retired, in which case the insert is still needed.
                            if (current.StartTime < startTimeStamp)
                            {
                                insert = false;
                            }
                        }
                        else
                        {
                            // For a range open up to PQZDateTime.MaxValue nothing follows, so no
                            // restart is written; otherwise the last value restarts at end.
                            // Example: with only A@100, setting C over [150, 250] adds C@150 and
                            // A@250.
                            if (endTimeStamp != maxValue)
                            {
                                current = new ConfigurationValueAndTimes<BaseValue>(current.Value, endTimeStamp);
                                configurationsBetweenTimes.Add(current);
                            }
                        }
                    }
                }

                // Retired rows are matched by their exact TimeStamp and flagged invalid.
                foreach (ConfigurationValueAndTimes<BaseValue> valueAndTimes in configurationsToDelete)
                {
                    ScriptQuery delete = new ScriptQuery("UPDATE Conf_Configurations SET IsValid = false" +
                                                         " WHERE confName = @configName" +
                                                         " AND confType = '" + confName.ParameterType +
                                                         "' AND TimeStamp = " + valueAndTimes.StartTime + "; ");
                    delete.AddParameter("configName", confName.ToString());
                    queries.Add(delete);
                }

                // The new value is stored as a row starting at startTimeStamp.
                if (insert)
                {
                    ScriptQuery insertUpdate = new ScriptQuery(
                        "INSERT INTO Conf_Configurations" + "(confName, confType, confValue, TimeStamp, IsValid)" +
                        " VALUES (@configName, '" + confName.ParameterType + "', @val, " +
                        startTimeStamp + ", " + true + "); ");
                    insertUpdate.AddParameter("configName", confName.ToString());
                    insertUpdate.AddParameter("val", value.ToString());
                    queries.Add(insertUpdate);
                }

                // This list holds at most one entry, because every add inside the loop is followed
                // by a break and the add after the loop runs only when no break happened.
                if (configurationsBetweenTimes.Count > 0)
                {
                    ConfigurationValueAndTimes<BaseValue> theSameStartUntilEnd = configurationsBetweenTimes[0];
                    ScriptQuery insertQuery = new ScriptQuery(
                        "INSERT INTO Conf_Configurations" + "(confName, confType, confValue, TimeStamp, IsValid)" +
                        " VALUES (@configName, '" + confName.ParameterType + "', @val, " +
                        theSameStartUntilEnd.StartTime + ", " + true + "); ");
                    insertQuery.AddParameter("configName", confName.ToString());
                    insertQuery.AddParameter("val", theSameStartUntilEnd.Value.ToString());
                    queries.Add(insertQuery);
                }
            }
            else
            {
                // With no valid rows yet, the value is simply stored at start and stays in force
                // beyond endTimeStamp, because nothing follows it.
                ScriptQuery insertUpdate = new ScriptQuery(
                    "INSERT INTO Conf_Configurations" + "(confName, confType, confValue, TimeStamp, IsValid)" +
                    " VALUES (@configName, '" + confName.ParameterType + "', @val, " + startTimeStamp +
                    ", " + true + "); ");
                insertUpdate.AddParameter("configName", confName.ToString());
                insertUpdate.AddParameter("val", value.ToString());
                queries.Add(insertUpdate);
            }

            // All retirements and inserts go to the database in a single call, after the reading
            // agent has been disposed.
            using (da = new PostgreSQLDataAgent(this.ConnectionString))
            {
                da.ExecuteNonQuery(queries);
            }

            this._connectionCounter--;

            if (confName is ChannelConfiguration)
            {
                BaseValue baseValue;
                // The channel's RmsConfiguration value is read as a byte channel type. The channel
                // configuration is rebuilt for analog output, analog input and virtual channels,
                // or when that value cannot be found; other channel types leave the cache as it
                // is.
                if (this.TryGetChannelConfiguration(((ChannelConfiguration)confName).Channel, StandardConfigurationEnum.RmsConfiguration, out baseValue))
                {
                    ChannelTypeEnum channelType = (ChannelTypeEnum)(((((FENROBEXValue<byte>)baseValue).Value)));
                    if (channelType == ChannelTypeEnum.ANALOG_OUTPUT || channelType == ChannelTypeEnum.ANALOG_INPUT || channelType == ChannelTypeEnum.VIRTUAL)
                    {
                        this.BuildChannelConfiguration();
                    }
                }
                else
                {
                    this.BuildChannelConfiguration();
                }
            }
            else if (confName is NetworkFeederConfiguration)
            {
                this.BuildNetworkFeederConfiguration();
            }
            // The cache takes the value in force after the last row: the previous value restarted
            // at the end, or the new value, unless a later row stays the last one.
            else if (configurationsBetweenTimes.Count > 0 && configurationsAndTimes[configurationsAndTimes.Count - 1].StartTime < endTimeStamp)
            {
                this._configurationCache.SetConfiguration(confName, configurationsBetweenTimes[0].Value, configurationsBetweenTimes[0].StartTime);
            }
            else if (configurationsAndTimes.Count == 0 || configurationsAndTimes[configurationsAndTimes.Count - 1].StartTime < endTimeStamp)
            {
                this._configurationCache.SetConfiguration(confName, value, startTimeStamp);
            }
        }

        /// <summary>
        /// sets all the configurations togher in one time using one transaction.
        /// </summary>
        /// <param name="confAndValues">the container with the configurations and their values</param>
        /// <param name="timeStamp">the timestamp the configurations changed</param>
        /// <param name="isChannelCacheBuilded">True if channel cache was rebuilded, else false.</param>
        /// <param name="isElectricalConfsChanged">True if electrical configuration changed, else false.</param>
        /// <returns>Returns container with the configurations that changed</returns>
        public override ConfigurationParameterAndValueContainer SetConfigurationAllTogether(ConfigurationParameterAndValueContainer confAndValues, long timeStamp, out bool isChannelCacheBuilded, out bool isElectricalConfsChanged)
        {
            // A null or empty container is an error here rather than a no-op.
            if (confAndValues == null || confAndValues.Count == 0)
            {
                throw new Exception("Given container is null or empty");
            }

            ScriptQuery script;
            List<ScriptQuery> queries = new List<ScriptQuery>();
            StringBuilder wherePart = new StringBuilder();

            // out values initialization
            isChannelCacheBuilded = false;
            isElectricalConfsChanged = false;

            // index numbers the @confNameN placeholders, so each requested parameter gets its own
            // placeholder in one shared SELECT.
            int index = 0;
            SelectQuery selectQuery = new SelectQuery();

            ConfigurationParameterAndValueContainer configurationParameterAndValueContainerBase = new ConfigurationParameterAndValueContainer();
            ConfigurationParameterAndValueContainer updatedParameterAndValueContainer = new ConfigurationParameterAndValueContainer();
            // This is a working copy whose entries are removed once handled. Whatever remains
            // after the reader loop has no valid stored row and is inserted as new.
            ConfigurationParameterAndValueContainer confAndValuesForCheck = new ConfigurationParameterAndValueContainer(confAndValues);
            bool isChannelConfigChanged = false;
            bool isHwChanged = false;
            BaseValue cachedValue;
            long ts;
            long setTs = timeStamp;
            string sql;

            string confName;
            PostgreSQLDataAgent da;

            foreach (ConfigurationParameterAndValue confAndValue in confAndValues)
            {
                // removing not valid configurations
                if (confAndValue.Status != PQZStatus.OK || confAndValue.Status == PQZStatus.ValidDefault)
                {
                    // Entries whose Status is not OK are dropped with no write and no cache
                    // update.
                    confAndValuesForCheck.Remove(confAndValue.ConfigurationParameter);
                    continue;
                }

                // A per-entry Timestamp overrides the shared timeStamp.
                if (confAndValue.Timestamp.HasValue)
                {
                    setTs = confAndValue.Timestamp.Value;
                }
                else
                {
                    setTs = timeStamp;
                }

                ConfigurationParameterBase conf = confAndValue.ConfigurationParameter;
                cachedValue = null;
                // The return value is ignored. A missing entry leaves cachedValue null, which
                // forces the database check.
                this._configurationCache.TryGetConfiguration(conf, out cachedValue, out ts);
                if (cachedValue == null
                    || setTs < ts
                    || !cachedValue.Equals(confAndValue.ConfigurationValue))
                {
                    // writing a null value
                    if ((confAndValue.ConfigurationValue == null) &&
                        (confAndValue.ConfigurationParameter.ParameterType.ToString() != FENROBEXType.UNKNOWN.ToString()) &&
                        (confAndValue.ConfigurationParameter.ParameterType.ToString() != FENROBEXType.STRING.ToString()))
                    {
                        // A null value for a type other than UNKNOWN or STRING is dropped, the
                        // same rule SetConfiguration applies.
                        confAndValuesForCheck.Remove(confAndValue.ConfigurationParameter);
                    }
                    else
                    {
                        index++;
                        string configName = "confName" + index.ToString();

                        // Example: two entries build "(ConfName = @confName1 AND ConfType = 'T1')
                        // OR (ConfName = @confName2 AND ConfType = 'T2') OR ", and the trailing
                        // four-character " OR " is cut below.
                        wherePart.Append(string.Format("(ConfName = @{0} AND ConfType = '{1}') OR ", configName, confAndValue.ConfigurationParameter.ParameterType));
                        selectQuery.AddParameter(configName, confAndValue.ConfigurationParameter.ToString());
                    }
                }
                else
                {
                    // The cache already holds this value at a timestamp no later than setTs, so
                    // nothing is written.
                    confAndValuesForCheck.Remove(confAndValue.ConfigurationParameter);
                }
            }

            if (wherePart.Length > 0)
            {
                // removing the last OR 
                wherePart.Remove(wherePart.Length - 4, 4);
                wherePart.Insert(0, "(");
                wherePart.Append(")");
            }
            else
            {
                // With nothing left to compare, an empty container is returned without opening a
                // connection.
                return updatedParameterAndValueContainer;
            }

            // The inner query finds the latest valid TimeStamp for each requested name and type.
            // The join then brings back that row's type and value, giving the value last in force
            // per parameter.
            sql = "SELECT C1.ConfName,ConfType,ConfValue,TimeStamp FROM " +
                    "Conf_Configurations C1 INNER JOIN " +
                    "(SELECT ConfName,MAX(TimeStamp) AS MaxTimeStamp FROM Conf_Configurations" +
                        " WHERE " + wherePart + " AND IsValid = true" +
                        " GROUP BY ConfName, ConfType) C2" +
                    " ON C1.TimeStamp = C2.MaxTimeStamp AND C1.ConfName = C2.ConfName" +
                    " WHERE IsValid = true";

            // The SQL text is attached to the query object that already carries the @confNameN
            // parameters.
            selectQuery.InsertQuery(sql);
            confName = null;

            da = new PostgreSQLDataAgent(this.ConnectionString);
            try
            {
                da.OpenConnection();
                using (DbDataReader dr = da.ExecuteReader(selectQuery))
                {
                    string confType;
                    long confTimestamp;
                    string valueAsString;
                    BaseValue value;
                    ConfigurationParameterBase confParam;
                    while (dr.Read())
                    {
                        valueAsString = null;

                        confName = dr.GetString(0);
                        confType = dr.GetString(1);

                        if (!DBNull.Value.Equals(dr[2]))
                        {
                            valueAsString = dr.GetString(2);
                        }

                        confTimestamp = dr.GetInt64(3);
                        // The name and type read back are turned into a parameter key, which is
                        // used to find the matching request.
                        confParam = ConfigurationParametersUtils.GetConfigurationBase(confName, confType);
                        value = ConfigurationParametersUtils.GetConfigurationValue(confType, valueAsString);

                        ConfigurationParameterAndValue confNValue = null;
                        if (confAndValuesForCheck.TryGetValue(confParam, out confNValue))
                        {
                            if (confNValue.Timestamp.HasValue)
                            {
                                setTs = confNValue.Timestamp.Value;
                            }
                            else
                            {
                                setTs = timeStamp;
                            }

                            // Every matched request goes into the base container, which later
                            // drives the cache update whether or not a row gets written.
                            configurationParameterAndValueContainerBase.Add(confNValue);
                            confAndValuesForCheck.Remove(confParam);

                            ScriptQuery queryToremoveOlderConfigurations;
                            // When the latest stored row is older, a new row at setTs is added
                            // only if the value differs, and the earlier row stays valid up to the
                            // new start.
                            if (confTimestamp < setTs)
                            {
                                if (confNValue.ConfigurationValue == null)
                                {
                                    // an existing empty value is not overwritten with an empty value
                                    if (!string.IsNullOrEmpty(valueAsString))
                                    {
                                        // A null value is stored as an empty string.
                                        script = new ScriptQuery("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES (@configName, '" + confType + "', '', " + setTs + ", true);");
                                        script.AddParameter("configName", confName);
                                        queries.Add(script);
                                        updatedParameterAndValueContainer.Add(confNValue.ConfigurationParameter, confNValue.ConfigurationValue);
                                    }
                                }
                                else if (!confNValue.ConfigurationValue.Equals(value))
                                {
                                    script = new ScriptQuery("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES (@configName, '" + confType + "', @val, " + setTs + ", true);");
                                    script.AddParameter("configName", confName);
                                    script.AddParameter("val", confNValue.ConfigurationValue.ToString());
                                    queries.Add(script);
                                    updatedParameterAndValueContainer.Add(confNValue.ConfigurationParameter, confNValue.ConfigurationValue);
                                }
                            }
                            else if (confTimestamp == setTs)
                            {
                                // When the timestamps are equal, the existing row's value is
                                // changed in place rather than adding a second row with the same
                                // TimeStamp.
                                if (confNValue.ConfigurationValue == null)
                                {
                                    if (!string.IsNullOrEmpty(valueAsString))
                                    {
                                        script = new ScriptQuery("UPDATE Conf_Configurations SET ConfValue = '' WHERE ConfName = @configName AND ConfType = '" + confType + "' AND TimeStamp = " + confTimestamp + " AND IsValid = true;");
                                        script.AddParameter("configName", confName);
                                        queries.Add(script);
                                        updatedParameterAndValueContainer.Add(confNValue.ConfigurationParameter, confNValue.ConfigurationValue);
                                    }
                                }
                                else if (!confNValue.ConfigurationValue.Equals(value))
                                {
                                    script = new ScriptQuery("UPDATE Conf_Configurations SET ConfValue = @val WHERE ConfName = @configName AND ConfType = '" + confType + "' AND TimeStamp = " + confTimestamp + " AND IsValid = true;");
                                    script.AddParameter("configName", confName);
                                    script.AddParameter("val", confNValue.ConfigurationValue.ToString());
                                    queries.Add(script);
                                    updatedParameterAndValueContainer.Add(confNValue.ConfigurationParameter, confNValue.ConfigurationValue);
                                }
                            }
                            else
                            {
                                // When the stored row is later than setTs, every row from setTs on
                                // is retired and the new value inserted, so it becomes the last.
                                // This case is always reported as updated, even when the values
                                // match. Example: stored 7@500 and requested 7@400 retires the 500
                                // row and inserts 7@400.
                                if (confNValue.ConfigurationValue == null)
                                {
                                    queryToremoveOlderConfigurations = new ScriptQuery("UPDATE Conf_Configurations SET IsValid = false" +
                                                                        " WHERE ConfName = @configName" +
                                                                        " AND ConfType = '" + confType + "'" +
                                                                        " AND TimeStamp >= " + setTs + ";");
                                    queryToremoveOlderConfigurations.AddParameter("configName", confName);
                                    queries.Add(queryToremoveOlderConfigurations);
                                    script = new ScriptQuery("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES (@configName, '" + confType + "', '', " + setTs + ", true);");
                                    script.AddParameter("configName", confName);
                                    queries.Add(script);
                                }
                                else
                                {
                                    queryToremoveOlderConfigurations = new ScriptQuery("UPDATE Conf_Configurations SET IsValid = false" +
                                                                        " WHERE ConfName = @configName" +
                                                                        " AND ConfType = '" + confType + "'" +
                                                                        " AND TimeStamp >= " + setTs + ";");
                                    queryToremoveOlderConfigurations.AddParameter("configName", confName);
                                    queries.Add(queryToremoveOlderConfigurations);
                                    script = new ScriptQuery("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES (@configName, '" + confType + "', @val, " + setTs + ", true);");
                                    script.AddParameter("configName", confName);
                                    script.AddParameter("val", confNValue.ConfigurationValue.ToString());
                                    queries.Add(script);
                                }

                                updatedParameterAndValueContainer.Add(confNValue.ConfigurationParameter, confNValue.ConfigurationValue);
                            }
                        }
                    }
                }
            }
            finally
            {
                // Disposed in finally so the reading connection is released even if converting a
                // row throws.
                da.Dispose();
            }

            // Requests with no valid stored row at all are inserted as new rows.
            foreach (ConfigurationParameterAndValue confNValue in confAndValuesForCheck)
            {
                if (confNValue.Timestamp.HasValue)
                {
                    setTs = confNValue.Timestamp.Value;
                }
                else
                {
                    setTs = timeStamp;
                }

                confName = confNValue.ConfigurationParameter.ToString();
                string confType = confNValue.ConfigurationParameter.ParameterType.ToString();
                BaseValue confValue = confNValue.ConfigurationValue;
                if (confValue == null)
                {
                    // A null value is stored as an empty string.
                    script = new ScriptQuery("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES (@configName, '" + confType + "', '', " + setTs + ", true);");
                    script.AddParameter("configName", confName);
                    queries.Add(script);
                }
                else
                {
                    script = new ScriptQuery("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES (@confName, '" + confType + "', @val, " + setTs + ", true);");
                    script.AddParameter("confName", confName);
                    script.AddParameter("val", confValue.ToString());
                    queries.Add(script);
                }

                configurationParameterAndValueContainerBase.Add(confNValue);
                updatedParameterAndValueContainer.Add(confNValue.ConfigurationParameter, confNValue.ConfigurationValue);
            }

            // The inserts and updates for every parameter go out in one ExecuteNonQuery call,
            // after the reader has been closed.
            if (queries.Count > 0)
            {
                this._connectionCounter++;
                using (da = new PostgreSQLDataAgent(this.ConnectionString))
                {
                    da.ExecuteNonQuery(queries);
                }

                this._connectionCounter--;
            }

            // Cache work only starts after the write has returned. Ordinary parameters update
            // their entries one by one, including those whose stored value already matched.
            // Channel and network-feeder parameters only set a flag, so each configuration is
            // rebuilt at most once however many of them changed.
            foreach (ConfigurationParameterAndValue confNValue in configurationParameterAndValueContainerBase)
            {
                if (confNValue.Timestamp.HasValue)
                {
                    setTs = confNValue.Timestamp.Value;
                }
                else
                {
                    setTs = timeStamp;
                }

                if (confNValue.ConfigurationParameter is ChannelConfiguration)
                {
                    if (!isChannelConfigChanged)
                    {
                        isChannelConfigChanged = true;
                    }
                }
                else if (confNValue.ConfigurationParameter is NetworkFeederConfiguration)
                {
                    if (!isHwChanged)
                    {
                        isHwChanged = true;
                    }
                }
                else
                {
                    this._configurationCache.SetConfiguration(confNValue.ConfigurationParameter, confNValue.ConfigurationValue, setTs);
                }
            }

            // isChannelCacheBuilded is true only when BuildChannelConfiguration runs, and either
            // rebuild marks the electrical configuration as changed.
            if (isChannelConfigChanged)
            {
                // calculate channels results and availability
                isChannelCacheBuilded = true;
                isElectricalConfsChanged = true;
                this.BuildChannelConfiguration();
            }

            if (isHwChanged)
            {
                ////  calculate channels results and availability
                isElectricalConfsChanged = true;
                this.BuildNetworkFeederConfiguration();
            }

            // The returned container lists only the parameters for which a row was written or
            // updated, not all of those that were checked.
            return updatedParameterAndValueContainer;
        }
    }
}
