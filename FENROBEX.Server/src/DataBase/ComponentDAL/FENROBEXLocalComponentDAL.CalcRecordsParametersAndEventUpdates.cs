/*
 * Stores and clears the recalculation queue kept in HistoricalCalc and HistoricalRecalcPrms, reads
 * and writes the MeasurementParameters catalog, and changes status, mask, attachment and extra
 * data of stored events. Each method follows the same pattern: it builds one or more parameterized
 * ScriptQuery or SelectQuery objects, gets a DataAgent from GetDataAgent inside a using block, and
 * executes them. Recalc rows carry a Status value taken from CalcEnum. The marking overloads set
 * it to InCalc, GetCalcTimeRange selects rows by status, and several deletes filter on it. Methods
 * that read a value and then write based on it open the connection and a transaction themselves,
 * so the read and the write share one transaction.
 */
using FENROBEX.CommonUI;
using FENROBEX.Data.Common.Attributes;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.ParameterOfUnit;
using FENROBEX.Server.DataBase.ComponentDAL;
using FENROBEX.Server.DataBase.DAL;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.Managers;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Server.Managers.EventsDetection;
using FENROBEX.Server.Managers.Notifications;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Net.Mail;
using System.Text;
using FileInfo = System.IO.FileInfo;
using FENROBEX.Data.Common;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    /// <summary>
    /// Unit Name: FENROBEXLocalComponentDAL.
    /// 
    /// Functional description: This class handles the local component data access of the FENROBEX Server.
    /// 
    /// Parent Unit: PQSDAL.
    /// 
    /// Collaborators: None.
    /// 
    /// Technical issues: None
    /// 
    /// Remarks: None.
    /// </summary>
    public abstract partial class FENROBEXLocalComponentDAL : PQSDAL, IDisposable
    {
        #region FENROBEX Managers methods

        /// <summary>
        /// Updates the records for calculation.
        /// </summary>
        /// <param name="startTimeList">List of Start time value.</param>
        /// <param name="endTimeList">List of End time valye.</param>
        public virtual void UpdateRecordForCalculation(List<long> startTimeList, List<long> endTimeList)
        {
            // Entry i of both lists is one record; every recalc group of that record is marked.
            List<ScriptQuery> queries = new List<ScriptQuery>();
            // Index i pairs startTimeList[i] with endTimeList[i]. endTimeList must hold at least
            // as many entries as startTimeList, or the indexer throws before any statement is
            // sent.
            for (int i = 0; i < startTimeList.Count; i++)
            {
                // The value written is the integer of CalcEnum.InCalc, the same value the
                // per-group overload below writes. Rows marked by either overload can therefore be
                // read back through GetCalcTimeRange with CalcEnum.InCalc.
                ScriptQuery query = new ScriptQuery("UPDATE HistoricalCalc SET Status = @status WHERE StartTime = @startTime AND EndTime = @endTime;");
                query.AddParameter("status", (int)CalcEnum.InCalc);
                query.AddParameter("startTime", startTimeList[i]);
                query.AddParameter("endTime", endTimeList[i]);
                queries.Add(query);
            }

            // _connectionCounter is raised before the agent is obtained and lowered once the using
            // block has disposed it. Most methods in this file use the same bracket.
            _connectionCounter++;
            using (DataAgent dataAgent = GetDataAgent())
            {
                // All queued statements are handed to the agent in a single call. No explicit
                // transaction is opened here.
                dataAgent.ExecuteNonQuery(queries);
            }
            _connectionCounter--;
        }

        /// <summary>
        /// Removes the recalc data from the DB.
        /// </summary>
        /// <param name="startTimeList">List of Start time value.</param>
        /// <param name="endTimeList">List of End time valye.</param>
        public virtual void RemoveRecordForCalculation(List<long> startTimeList, List<long> endTimeList)
        {
            List<ScriptQuery> queries = new List<ScriptQuery>();
            // The same pairing rule applies as in the update above: each index gives one exact
            // StartTime/EndTime pair, and endTimeList must be at least as long as startTimeList.
            for (int i = 0; i < startTimeList.Count; i++)
            {
                // The match is on the two times only, so the delete removes rows of every
                // resolution, status and recalc group that share that pair.
                ScriptQuery query = new ScriptQuery("DELETE FROM HistoricalCalc WHERE StartTime = @startTime AND EndTime = @endTime;");
                query.AddParameter("startTime", startTimeList[i]);
                query.AddParameter("endTime", endTimeList[i]);
                queries.Add(query);
            }

            _connectionCounter++;
            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.ExecuteNonQuery(queries);
            }
            _connectionCounter--;
        }

        /// <summary>
        /// Updates the status of the records for calculation.
        /// </summary>
        /// <param name="resolution">The reselution.</param>
        /// <param name="recalcGroupNum">The recalcGroup.</param>
        public virtual int UpdateRecordForCalculation(int resolution, byte recalcGroupNum)
        {
            // Receives the value ExecuteNonQuery returns for the update and is passed straight
            // back to the caller.
            int isExist;
            // Only rows of the given resolution and recalc group move to the InCalc status. The
            // return value is the number of rows changed, so 0 means no row matched.
            ScriptQuery query = new ScriptQuery("UPDATE HistoricalCalc SET Status = " + ((int)CalcEnum.InCalc).ToString() + " WHERE Resolution = @resolution AND RecalcGroup = @recalcGroupNum;");

            // The InCalc status is built into the SQL text as a literal integer, while resolution
            // and group are bound as parameters. recalcGroupNum is a byte, so group numbers lie
            // between 0 and 255.
            query.AddParameter("resolution", resolution);
            query.AddParameter("recalcGroupNum", recalcGroupNum);

            _connectionCounter++;

            using (DataAgent dataAgent = GetDataAgent())
            {
                isExist = dataAgent.ExecuteNonQuery(query);
            }

            _connectionCounter--;

            return isExist;
        }

        /// <summary>
        /// Removes the recalc data from the DB.
        /// </summary>
        /// <param name="startTime">The start time.</param>
        /// <param name="endTime">The end time.</param>
        public virtual void RemoveSingleRecordForCalculation(long startTime, long endTime)
        {
            // FindTheCompleteMinute rewrites both bounds in place through ref. The delete below
            // matches the adjusted values, not the ones the caller passed.
            FindTheCompleteMinute(ref startTime, ref endTime);

            // This is an exact-match delete across all resolutions, statuses and groups.
            // RemoveMultipleRecordsForCalculation, by contrast, removes a range within one
            // resolution and group.
            ScriptQuery query = new ScriptQuery("DELETE FROM HistoricalCalc WHERE StartTime = @startTime AND EndTime = @endTime;");

            query.AddParameter("startTime", startTime);
            query.AddParameter("endTime", endTime);

            _connectionCounter++;

            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.ExecuteNonQuery(query);
            }

            _connectionCounter--;
        }

        /// <summary>
        /// Removes the recalc data from the DB.
        /// </summary>
        /// <param name="startTime">The start time.</param>
        /// <param name="endTime">The end time.</param>
        public virtual void RemoveMultipleRecordsForCalculation(long startTime, long endTime, int resolution, int recalcState, byte recalcGroupNum)
        {
            // The batch holds two statements in order, the range delete and then the count, and
            // both run through one reader.
            List<ScriptQuery> queries = new List<ScriptQuery>();

            // Both bounds are adjusted in place before binding, as in
            // RemoveSingleRecordForCalculation.
            FindTheCompleteMinute(ref startTime, ref endTime);

            // A row is removed only if it lies wholly inside the window and also matches
            // resolution, status and group. For a window of 1000 to 2000, a row from 1200 to 1800
            // is deleted, while a row from 900 to 1500 stays.
            ScriptQuery query = new ScriptQuery("DELETE FROM HistoricalCalc WHERE StartTime >= @startTime AND EndTime <= @endTime AND Resolution = @resolution AND Status = @recalcState AND RecalcGroup = @recalcGroupNum;");

            query.AddParameter("startTime", startTime);
            query.AddParameter("endTime", endTime);
            query.AddParameter("resolution", resolution);
            query.AddParameter("recalcState", recalcState);
            query.AddParameter("recalcGroupNum", recalcGroupNum);

            queries.Add(query);

            // The count runs after the delete in the same batch and has no status filter. It
            // therefore reports how many rows of this resolution and group are left in any status:
            // with 5 rows before and 3 deleted, it returns 2.
            query = new ScriptQuery("SELECT COUNT(*) FROM HistoricalCalc WHERE Resolution = @resolution AND RecalcGroup = @recalcGroupNum;");

            query.AddParameter("resolution", resolution);
            query.AddParameter("recalcGroupNum", recalcGroupNum);

            queries.Add(query);

            _connectionCounter++;

            int recordCount = 0;

            using (DataAgent dataAgent = GetDataAgent())
            {
                // The connection and transaction are opened explicitly so the delete and the count
                // run in one transaction, and the count sees the delete's effect.
                dataAgent.OpenConnection();
                dataAgent.BeginTransaction();

                using (DbDataReader reader = dataAgent.ExecuteReader(queries))
                {
                    // The count yields a single row. The loop keeps the last value read, and
                    // recordCount stays 0 if no row comes back.
                    while (reader.Read())
                    {
                        recordCount = reader.GetInt32(0);
                    }
                }
                // The commit happens only after the reader has been disposed by its using block.
                dataAgent.CommitTransaction();
            }

            // The remaining count is passed on after this agent's transaction has committed and
            // the agent is disposed. Whatever UpdateRcordsForCalculation writes is therefore not
            // part of that transaction.
            UpdateRcordsForCalculation(resolution, recordCount);
            _connectionCounter--;
        }

        /// <summary>
        /// Removes record for calculation.
        /// </summary>
        /// <param name="startTimeList">The start time list.</param>
        /// <param name="resolution">The resolution.</param>
        public virtual void RemoveRecordForCalculation(List<long> startTimeList, int resolution)
        {
            List<ScriptQuery> queries = new List<ScriptQuery>();

            int count = startTimeList.Count;

            // The list count is read once before the loop, and each start time becomes its own
            // delete statement.
            for (int i = 0; i < count; i++)
            {
                // Only StartTime and Resolution are matched. Each start time therefore removes
                // rows at that resolution with any end time, status or group.
                ScriptQuery query = new ScriptQuery("DELETE FROM HistoricalCalc WHERE StartTime = @startTime AND Resolution = @resolution;");

                query.AddParameter("startTime", startTimeList[i]);
                query.AddParameter("resolution", resolution);

                queries.Add(query);
            }

            _connectionCounter++;

            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.ExecuteNonQuery(queries);
            }

            _connectionCounter--;
        }

        /// <summary>
        /// Removes the recalc data from the DB.
        /// </summary>
        /// <param name="resolution">The resolution.</param>
        public virtual void RemoveRecordForCalculation(int resolution, int recalcState, byte recalcGroupNum)
        {
            string command;
            ScriptQuery query = new ScriptQuery();

            // A resolution of -1 means all resolutions. The Resolution filter is dropped from both
            // deletes, and no resolution parameter is bound.
            if (resolution != -1)
            {
                // HistoricalCalc rows are filtered by status, but the matching
                // HistoricalRecalcPrms rows are removed by resolution and group alone, whatever
                // the status of the calc rows.
                command = "DELETE FROM HistoricalCalc WHERE Resolution = @resolution AND Status = @recalcState AND RecalcGroup = @recalcGroupNum;";
                command += "DELETE FROM HistoricalRecalcPrms WHERE Resolution = @resolution AND RecalcGroup = @recalcGroupNum;";

                query.AddParameter("resolution", resolution);

            }
            else
            {
                // Without a resolution, every calc row of the group with the given status is
                // deleted, along with all parameter rows of that group.
                command = "DELETE FROM HistoricalCalc WHERE Status = @recalcState AND RecalcGroup = @recalcGroupNum; ";
                command += "DELETE FROM HistoricalRecalcPrms WHERE RecalcGroup = @recalcGroupNum;";
            }

            // Both delete statements travel in one ScriptQuery and run in one ExecuteNonQuery
            // call.
            query.InsertQuery(command);
            // recalcState and recalcGroupNum are bound on both branches, because the statements of
            // both branches refer to them.
            query.AddParameter("recalcState", recalcState);
            query.AddParameter("recalcGroupNum", recalcGroupNum);

            _connectionCounter++;

            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.ExecuteNonQuery(query);
            }

            _connectionCounter--;
        }

        /// <summary>
        /// Removes the recalc data from the DB.
        /// </summary>
        public virtual void RemoveAllNeedToRecalcRecords()
        {
            // The order matters. Parameter rows are removed while their NeedToCalc records still
            // exist, because the EXISTS test needs those records. The last statement then drops
            // parameter rows whose group has no record left at all.
            ScriptQuery queryDeleteDelete = new ScriptQuery("DELETE FROM HistoricalRecalcPrms WHERE EXISTS (SELECT * FROM HistoricalCalc WHERE Resolution = HistoricalRecalcPrms.Resolution AND RecalcGroup = HistoricalRecalcPrms.RecalcGroup AND Status = @status);" +
                " DELETE FROM HistoricalCalc WHERE Status = @status;" +
                " DELETE FROM HistoricalRecalcPrms WHERE NOT EXISTS (SELECT * FROM HistoricalCalc WHERE RecalcGroup = HistoricalRecalcPrms.RecalcGroup); "
                );

            // The first two statements share this single status parameter. Example: group 4 holds
            // only NeedToCalc rows at resolution 1 and has parameter rows at resolutions 1 and 2.
            // Statement one removes the resolution 1 parameters, statement two removes the rows,
            // and statement three then removes the resolution 2 parameters, since group 4 has no
            // rows left.
            queryDeleteDelete.AddParameter("status", (int)CalcEnum.NeedToCalc);

            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.ExecuteNonQuery(queryDeleteDelete);
            }
        }

        /// <summary>
        /// Gets the calc time range.
        /// </summary>
        /// <param name="resolution">The resolution.</param>
        /// <param name="recalcGroupNum">The recalc group num.</param>
        /// <param name="calcStatusEnum">The calc status enum.</param>
        /// <returns>The time range container as a result.</returns>
        public virtual TimeRangeContainer GetCalcTimeRange(int resolution, int recalcGroupNum, CalcEnum calcStatusEnum)
        {
            // Rows come back ordered by StartTime, so AddTimeRange receives the ranges in
            // ascending start order.
            SelectQuery query = new SelectQuery("SELECT StartTime, EndTime FROM HistoricalCalc WHERE Resolution = @resolution AND Status = @status AND RecalcGroup = @recalcGroup ORDER BY StartTime");

            query.AddParameter("resolution", resolution);
            query.AddParameter("status", (int)calcStatusEnum);
            query.AddParameter("recalcGroup", recalcGroupNum);

            // If no row matches, an empty container is returned, never null.
            TimeRangeContainer timeRange = new TimeRangeContainer();

            _connectionCounter++;

            using (DataAgent dataAgent = GetDataAgent())
            {
                // The connection is opened explicitly because the reader needs it to stay open for
                // the whole loop.
                dataAgent.OpenConnection();

                using (DbDataReader reader = dataAgent.ExecuteReader(query))
                {
                    while (reader.Read())
                    {
                        // Both times are read as 64-bit values, matching the long times the update
                        // and delete methods bind.
                        long startTime = reader.GetInt64(0);
                        long endTime = reader.GetInt64(1);

                        timeRange.AddTimeRange(startTime, endTime);
                    }
                }
            }

            return timeRange;
        }

        /// <summary>
        /// Determines whether [is resolution exists] [the specified resolution].
        /// </summary>
        /// <param name="resolution">The resolution.</param>
        /// <returns>true or false.</returns>
        public virtual bool IsResolutionExists(int resolution)
        {
            bool isExist = false;

            SelectQuery query = new SelectQuery("SELECT Resolution FROM HistoricalCalc WHERE Resolution = @resolution;");
            query.AddParameter("resolution", resolution);

            _connectionCounter++;

            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.OpenConnection();

                using (DbDataReader reader = dataAgent.ExecuteReader(query))
                {
                    // One successful Read is enough. It means at least one HistoricalCalc row of
                    // that resolution exists, in any status or group.
                    if (reader.Read())
                    {
                        isExist = true;
                    }
                }
            }

            return isExist;
        }

        /// <summary>
        /// Gets all measurements params from historical data map.
        /// </summary>
        /// <returns>The measurementParameterBase List.</returns>
        public virtual List<MeasurementParameterBase> GetAllMeasuremenParamsFromHistoricalDataMap()
        {
            List<MeasurementParameterBase> parameters = new List<MeasurementParameterBase>();

            // Every mapped parameter name is read with no filter. The result is a List, so
            // duplicate names in the table give duplicate entries.
            SelectQuery query = new SelectQuery("SELECT ParameterName FROM Historicaly_DataMapping");

            _connectionCounter++;

            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.OpenConnection();

                using (DbDataReader reader = dataAgent.ExecuteReader(query))
                {
                    while (reader.Read())
                    {
                        string parameterName = reader.GetString(0);

                        // Each name goes to the factory whole, through its WithoutSplit variant,
                        // and a new parameter object is added per row.
                        parameters.Add(MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(parameterName));
                    }
                }
            }

            return parameters;
        }

        /// <summary>
        /// Insert the new parameters of unit both in MeasurementParameters table and Historicaly_DataMapping table with blank values.
        /// </summary>
        /// <param name="param">The parameter of unit to insert to the tables.</param>
        public virtual void InsertInstanceAndHistoricalParameters(ParameterOfUnit param)
        {
            // The three values are narrowed with Convert.ToByte and widened back to int when bound
            // below, so each column receives a small integer.
            byte includeInstant = Convert.ToByte(param.SupportInstant);
            byte resolution2 = Convert.ToByte(param.IsResolution2);
            byte resolution3 = Convert.ToByte(param.IsResolution3);

            // The column order matches the SELECT in GetParametersOfGroup, which reads these
            // thirteen columns back by position. Adding or moving a column means changing both
            // statements.
            ScriptQuery query = new ScriptQuery("INSERT INTO MeasurementParameters (Parameter,Quantity,Interval,SupportInstant,SupportFetchingMethod,FetchDataMethodFlag,FetchingPeriod,FetchingHistoricalPeriod,Resolution_2,Resolution_3,SupportChannelType,FENROBEXType,Details) VALUES (@prmName, @quantity, @syncInterval, @supportInstant, @supportFetch, @fetchMethod, @fetchPeriod, @fetchHistoricalPeriod, @isRes2, @isRes3, @chType, @prmType, @desc);");

            query.AddParameter("prmName", param.ParameterName);
            query.AddParameter("quantity", (int)param.Quantity);
            query.AddParameter("syncInterval", param.SyncInterval);
            query.AddParameter("supportInstant", (int)includeInstant);
            query.AddParameter("supportFetch", (int)param.SupportFetching);
            query.AddParameter("fetchMethod", (int)param.FetchingMethod);
            query.AddParameter("fetchPeriod", param.FetchPeriod);
            query.AddParameter("fetchHistoricalPeriod", param.FetchHistoricalPeriod);
            query.AddParameter("isRes2", (int)resolution2);
            query.AddParameter("isRes3", (int)resolution3);
            query.AddParameter("chType", (int)param.SupportChannelType);
            query.AddParameter("prmType", (int)param.ParamType);
            query.AddParameter("desc", param.ParamDetails);

            _connectionCounter++;

            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.ExecuteNonQuery(query);
            }

            _connectionCounter--;
        }

        /// <summary>
        /// Updates the data fetch method.
        /// </summary>
        /// <param name="paramOfUnit">The parameter of unit.</param>
        public virtual void UpdateDataFetchMethod(ParameterOfUnit paramOfUnit)
        {
            // The row is matched by exact Parameter name. A name missing from the table changes no
            // row.
            ScriptQuery query = new ScriptQuery("UPDATE MeasurementParameters SET FetchDataMethodFlag = @fetchMethod WHERE Parameter = @prmName");
            query.AddParameter("fetchMethod", (int)paramOfUnit.FetchingMethod);
            query.AddParameter("prmName", paramOfUnit.ParameterName);

            _connectionCounter++;

            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.ExecuteNonQuery(query);
            }

            _connectionCounter--;
        }

        /// <summary>
        /// Updates the fetch cycle.
        /// </summary>
        /// <param name="fetchingCycle">The fetching cycle.</param>
        /// <param name="paramName">Name of the parameter.</param>
        public virtual void UpdateFetchCycle(float fetchingCycle, string paramName)
        {
            // fetchingCycle is bound as a float into FetchingPeriod, which GetParametersOfGroup
            // reads back with GetFloat.
            ScriptQuery query = new ScriptQuery("UPDATE MeasurementParameters SET FetchingPeriod = @fetchingCycle WHERE Parameter = @paramName;");
            query.AddParameter("fetchingCycle", fetchingCycle);
            query.AddParameter("paramName", paramName);

            _connectionCounter++;

            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.ExecuteNonQuery(query);
            }

            _connectionCounter--;
        }

        /// <summary>
        /// Gets the measuerement parameters parameter for interval.
        /// </summary>
        /// <param name="timeInterval">The time interval.</param>
        /// <returns>The hashset of the measurement paramenter</returns>
        public virtual HashSet<MeasurementParameterBase> GetMeasuerementParamsForInterval(float timeInterval)
        {
            // Entries are de-duplicated by the equality MeasurementParameterBase provides. Under
            // reference equality, each row read gives a separate entry, because the factory builds
            // a new object per row.
            HashSet<MeasurementParameterBase> paramList = new HashSet<MeasurementParameterBase>();

            // The float interval must equal the stored value exactly for a row to match.
            ScriptQuery query = new ScriptQuery("SELECT Parameter FROM MeasurementParameters WHERE FetchingInterval = @timeInterval;");
            query.AddParameter("timeInterval", timeInterval);

            _connectionCounter++;

            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.OpenConnection();

                using (DbDataReader reader = dataAgent.ExecuteReader(query))
                {
                    while (reader.Read())
                    {
                        MeasurementParameterBase param = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(reader.GetString(0));
                        paramList.Add(param);
                    }
                }
            }

            return paramList;
        }

        /// <summary>
        /// Get Measurements Parameters of Para of current group.
        /// </summary>
        /// <returns>The list of the Parameter of unit</returns>
        public virtual List<ParameterOfUnit> GetParametersOfGroup(Group group)
        {
            List<ParameterOfUnit> paramOfUnitList = new List<ParameterOfUnit>();
            string fetchingGroup;

            // The name prefix depends on whether the group is harmonic. The trailing % turns the
            // pattern into a LIKE prefix match, so a group printing as X gives STD_X%, which
            // matches STD_X1 and STD_XY alike.
            if (AttributeHelper.IsHarmonic(group))
            {
                fetchingGroup = ("MULTI_STD_" + group.ToString() + "%");
            }
            else
            {
                fetchingGroup = ("STD_" + group.ToString() + "%");
            }

            _connectionCounter++;

            using (DataAgent dataAgent = GetDataAgent())
            {
                try
                {
                    dataAgent.OpenConnection();

                    // Columns are read by ordinal. This list's order must stay in step with the
                    // Get calls below and with the INSERT in
                    // InsertInstanceAndHistoricalParameters.
                    SelectQuery query = new SelectQuery("SELECT Parameter,Quantity,Interval,SupportInstant,SupportFetchingMethod,FetchDataMethodFlag,FetchingPeriod,FetchingHistoricalPeriod,Resolution_2,Resolution_3,SupportChannelType,FENROBEXType,Details FROM MeasurementParameters Where Parameter LIKE @group;");

                    query.AddParameter("group", fetchingGroup);

                    using (DbDataReader reader = dataAgent.ExecuteReader(query))
                    {
                        while (reader.Read())
                        {
                            // Each getter fixes the expected column type. A NULL or a differently
                            // typed value in any column makes that getter throw, which ends the
                            // read through the catch and finally below.
                            string param                                        = reader.GetString(0);
                            byte quantity                                       = reader.GetByte(1);
                            string syncInterval                                 = reader.GetString(2);
                            byte supportInstant                                 = reader.GetByte(3);
                            byte supportFetchingMethod                          = reader.GetByte(4);
                            byte fetchingMethod                                 = reader.GetByte(5);
                            float fetchingPeriod                                = reader.GetFloat(6);
                            float fetchingHistoricalPeriod                      = reader.GetFloat(7);
                            bool resolution2                                    = reader.GetBoolean(8);
                            bool resolution3                                    = reader.GetBoolean(9);                           
                            byte supportChType                                  = reader.GetByte(10);
                            byte fenrobexType                       = reader.GetByte(11);
                            string desc                                         = reader.GetString(12);

                            // The raw bytes are cast to their enums without range checks, so an
                            // unknown stored number becomes an unnamed enum value. The constructor
                            // takes fetchingMethod before supportFetchingMethod, the reverse of
                            // the column order.
                            ParameterOfUnit paramOfUnit = new ParameterOfUnit(param, quantity, syncInterval, (SupportInstantParameterEnum)supportInstant, (FetchingMethodEnum)fetchingMethod, (SupportFetchingMethodEnum)supportFetchingMethod, fetchingPeriod, fetchingHistoricalPeriod, resolution2, resolution3, (SupportChannelTypeEnum)supportChType, desc, (FENROBEXType)fenrobexType);
                            paramOfUnitList.Add(paramOfUnit);
                        }
                    }
                }
                catch (Exception)
                {
                    // The bare throw keeps the original stack trace, and the finally block still
                    // closes the connection.
                    throw;
                }
                finally
                {
                    // The connection is closed and the agent disposed on both success and error,
                    // before the using block ends.
                    dataAgent.CloseConnection();
                    dataAgent.Dispose();
                }
            }

            _connectionCounter--;

            return paramOfUnitList;
        }
        #endregion

        /// <summary>
        /// Update the status of the event in the DB with recieved event status.
        /// </summary>
        /// <param name="systemID">The system ID.</param>
        /// <param name="eventStatus">The event status.</param>
        public override void UpdateEventStatus(long systemID, EventStatusEnum eventStatus)
        {
            // The status is stored as the enum's integer and matched by event ID. An unknown ID
            // updates no row.
            ScriptQuery query = new ScriptQuery("UPDATE Ev_Events SET EventStatus = @status WHERE ID = @systemID;");

            query.AddParameter("status", (int)eventStatus);
            query.AddParameter("systemID", systemID);

            _connectionCounter++;

            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.ExecuteNonQuery(query);
            }

            _connectionCounter--;
        }

        /// <summary>
        /// Updates to cancel PQ event.
        /// </summary>
        /// <param name="confsID">The configurations ID.</param>
        public virtual void UpdateToCancelPQEvent(List<uint> confsID)
        {
            List<ScriptQuery> queries = new List<ScriptQuery>();

            StringBuilder command = new StringBuilder();

            // PQ_EVENT_TABLE is joined into the SQL text because a table name cannot be passed as
            // a parameter.
            command.Append("UPDATE ")
                   .Append(PQ_EVENT_TABLE)
                   .Append(" SET StartTime= @startTime WHERE Event_Configuration_ID = @confID; ");

            ScriptQuery query = new ScriptQuery(command.ToString());

            // The configuration IDs are bound as one Integer multi-value parameter built from the
            // list. Every matching event receives the same start time.
            query.AddMultiValueParameter("confID", DBDataType.Integer, 0, confsID);
            // The replacement start time is the TicksTelroLor value of CanceledEventStartTime, the
            // same value UpdateToCancelStartPQEvent writes.
            query.AddParameter("startTime", FENROBEXEventDetectionManager.Instance.CanceledEventStartTime().TicksTelroLor);

            queries.Add(query);

            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.ExecuteNonQuery(queries);
            }
        }

        /// <summary>
        /// Updates to cancel start PQ event.
        /// </summary>
        /// <param name="startTimeInTicks">The start time ticks.</param>
        /// <param name="confID">The configuration identifier.</param>
        /// <param name="feederA">The feeder a.</param>
        /// <param name="chA">The channel</param>
        /// <param name="chaB">The channel b</param>
        /// <param name="chC">The channel C</param>
        public virtual void UpdateToCancelStartPQEvent(long startTimeInTicks, uint confID, uint feederA, int chA, int chaB, int chC)
        {
            List<ScriptQuery> queries = new List<ScriptQuery>();

            StringBuilder command = new StringBuilder();

            // Only zero-duration events are matched, and only those that started at
            // startTimeInTicks for this configuration and feeder. The channel conditions then
            // compare CH_a and CH_b with the three channels passed in.
            command.Append("UPDATE ")
                   .Append(PQ_EVENT_TABLE)
                   .Append(" SET StartTime=@canceledStartTime WHERE StartTime=@startTime AND Duration=0 AND Event_Configuration_ID = @confID AND Feeder_a = @feederA AND (CH_a = @chA || CH_a = @chB || CH_a = @chC) AND (CH_b = @chA || CH_b = @chB || CH_b = @chC); ");

            ScriptQuery query = new ScriptQuery(command.ToString());

            query.AddParameter("startTime", startTimeInTicks);
            query.AddParameter("confID", confID);
            query.AddParameter("feederA", feederA);
            query.AddParameter("chA", chA);
            // The SQL parameter chB carries the argument named chaB.
            query.AddParameter("chB", chaB);
            query.AddParameter("chC", chC);
            query.AddParameter("canceledStartTime", FENROBEXEventDetectionManager.Instance.CanceledEventStartTime().TicksTelroLor);
            queries.Add(query);

            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.ExecuteNonQuery(queries);
            }
        }


        /// <summary>
        /// Update the mask of the event in the DB.
        /// </summary>
        /// <param name="systemID">The system ID.</param>
        /// <param name="isMasked">Whether the event is masked.</param>
        public override void UpdateEventMask(long systemID, bool isMasked)
        {
            ScriptQuery query = new ScriptQuery("UPDATE Ev_Events SET IsMasked = @status WHERE ID = @systemID;");

            // isMasked is bound as a bool directly, whereas the status values in this file are
            // cast to int.
            query.AddParameter("status", isMasked);
            query.AddParameter("systemID", systemID);

            _connectionCounter++;

            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.ExecuteNonQuery(query);
            }

            _connectionCounter--;
        }


        /// <summary>
        /// Update the mask of the events in the DB.
        /// </summary>
        /// <param name="systemID">The list of system ID.</param>
        /// <param name="isMasked">Whether the events are masked.</param>
        public override void UpdateEventMask(List<long> systemID, bool isMasked)
        {
            // One flag is built for each ID so that the two multi-value lists line up by position.
            // With three IDs and true, the list is true, true, true.
            List<bool> isMaskedList = new List<bool>(Enumerable.Repeat(isMasked, systemID.Count));

            ScriptQuery query = new ScriptQuery("UPDATE Ev_Events SET IsMasked = @isMasked WHERE ID = @systemID");

            query.AddMultiValueParameter("systemID", DBDataType.Long, 0, systemID);
            query.AddMultiValueParameter("isMasked", DBDataType.Boolean, 0, isMaskedList);

            List<ScriptQuery> queries = new List<ScriptQuery>();
            // The single query is wrapped in a list to use the list overload of ExecuteNonQuery,
            // as the other multi-value update in this file does.
            queries.Add(query); 

            _connectionCounter++;

            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.ExecuteNonQuery(queries);
            }

            _connectionCounter--;
        }

        /// <summary>
        /// Update the Attachment of the event in the DB with recieved event status.
        /// </summary>
        /// <param name="systemID">The system ID.</param>
        /// <param name="attachment">The attachment</param>
        public override void UpdateEventAttachment(long systemID, String attachment)
        {
            // This is read-then-write inside one transaction: the current Attachments value is
            // read, the new name is appended, and one commit covers both steps.
            SelectQuery query = new SelectQuery("SELECT Attachments FROM Ev_Events WHERE ID = @systemID;");
            query.AddParameter("systemID", systemID);
            bool isExist = false;
            string allAttachments = null;

            _connectionCounter++;

            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.OpenConnection();
                dataAgent.BeginTransaction();

                using (DbDataReader reader = dataAgent.ExecuteReader(query))
                {
                    while (reader.Read())
                    {
                        isExist = true;
                        // DBNull is turned into null, so a NULL column and an empty string both
                        // take the first branch below.
                        allAttachments = DBNull.Value.Equals(reader[0]) ? null : reader.GetString(0);
                    }
                }

                // If no event has this ID, nothing is written and the transaction commits with no
                // changes.
                if (isExist)
                {
                    if (string.IsNullOrEmpty(allAttachments))
                    {
                        allAttachments = attachment;
                    }
                    else
                    {
                        // Attachments are kept as one comma-separated string. An existing a.pdf
                        // plus b.png gives a.pdf,b.png.
                        allAttachments = allAttachments + "," + attachment;
                    }

                    ScriptQuery updateQuery = new ScriptQuery("UPDATE Ev_Events SET Attachments = @attachments WHERE ID = @systemID;");

                    updateQuery.AddParameter("attachments", allAttachments);
                    updateQuery.AddParameter("systemID", systemID);

                    dataAgent.ExecuteNonQuery(updateQuery);
                }

                // The commit, close and dispose are explicit, and they run before the counter is
                // lowered.
                dataAgent.CommitTransaction();

                dataAgent.CloseConnection();

                dataAgent.Dispose();
            }

            _connectionCounter--;
        }

        /// <summary>
        /// Update the additional data of the event in the DB with recieved string of additional data.
        /// </summary>
        /// <param name="systemID">The system ID.</param>
        /// <param name="additionalData">The additional data as a string.</param>
        public override void UpdateEventAdditionalData(long systemID, String additionalData)
        {
            // Null or empty data returns before any connection is made, so this method never
            // writes an empty Additional_Data.
            if (string.IsNullOrEmpty(additionalData))
            {
                return;
            }

            // The lookup tries the system event table first and falls back to the PQ event table.
            // tableName ends up naming the table the update targets.
            string tableName = SYSTEM_EVENT_TABLE;

            SelectQuery query = new SelectQuery("SELECT Additional_Data FROM " + tableName + " WHERE ID = @systemID;");
            query.AddParameter("systemID", systemID);
            bool isExist = false;

            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.OpenConnection();
                dataAgent.BeginTransaction();

                using (DbDataReader reader = dataAgent.ExecuteReader(query))
                {
                    while (reader.Read())
                    {
                        isExist = true;
                        if (!DBNull.Value.Equals(reader[0]))
                        {
                            reader.GetString(0);
                        }
                    }
                }

                // The PQ table is queried only when the ID is missing from the system table. The
                // same connection and transaction serve both reads.
                if (!isExist)
                {
                    tableName = PQ_EVENT_TABLE;

                    query = new SelectQuery("SELECT Additional_Data FROM " + tableName + " WHERE ID = @systemID;");
                    query.AddParameter("systemID", systemID);

                    using (DbDataReader reader = dataAgent.ExecuteReader(query))
                    {
                        while (reader.Read())
                        {
                            isExist = true;
                            if (!DBNull.Value.Equals(reader[0]))
                            {
                                reader.GetString(0);
                            }
                        }
                    }
                }

                // The update runs even when neither table holds the ID; it then targets
                // PQ_EVENT_TABLE and matches no row. The new value replaces the old one rather
                // than being appended.
                ScriptQuery updateQuery = new ScriptQuery("UPDATE " + tableName + " SET Additional_Data = @additionalData WHERE ID = @systemID;");

                updateQuery.AddParameter("additionalData", additionalData);
                updateQuery.AddParameter("systemID", systemID);

                dataAgent.ExecuteNonQuery(updateQuery);

                dataAgent.CommitTransaction();

                dataAgent.CloseConnection();

                dataAgent.Dispose();
            }
        }

        /// <summary>
        /// Update the status of the event in the DB with recieved event status.
        /// </summary>
        /// <param name="systemID">The system ID.</param>
        /// <param name="eventStatus">The event status.</param>
        public override void UpdateEvent(long systemID, EventStatusEnum eventStatus, String generatedBy, String note, String attachment)
        {
            // This follows the same read, append and write steps as UpdateEventAttachment, inside
            // one transaction.
            SelectQuery query = new SelectQuery("SELECT Attachments FROM Ev_Events WHERE ID = @systemID;");
            query.AddParameter("systemID", systemID);
            bool isExist = false;
            string allAttachments = null;

            _connectionCounter++;

            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.OpenConnection();
                dataAgent.BeginTransaction();

                using (DbDataReader reader = dataAgent.ExecuteReader(query))
                {
                    while (reader.Read())
                    {
                        isExist = true;
                        allAttachments = DBNull.Value.Equals(reader[0]) ? null : reader.GetString(0);
                    }
                }

                // Without a matching ID, none of status, GeneratedBy, Note or Attachments is
                // written.
                if (isExist)
                {
                    if (string.IsNullOrEmpty(allAttachments))
                    {
                        allAttachments = attachment;
                    }
                    else
                    {
                        allAttachments = allAttachments + "," + attachment;
                    }
                   
                    // Status, GeneratedBy and Note overwrite their stored values, while
                    // Attachments carries the combined list built above.
                    ScriptQuery updateQuery = new ScriptQuery("UPDATE Ev_Events SET EventStatus=@status,GeneratedBy=@generatedBy,Note=@note,Attachments=@attachments WHERE ID = @systemID;");

                    updateQuery.AddParameter("status", (int)eventStatus);
                    updateQuery.AddParameter("generatedBy", generatedBy);
                    updateQuery.AddParameter("note", note);
                    updateQuery.AddParameter("attachments", allAttachments);
                    updateQuery.AddParameter("systemID", systemID);

                    dataAgent.ExecuteNonQuery(updateQuery);
                }

                dataAgent.CommitTransaction();

                dataAgent.CloseConnection();

                dataAgent.Dispose();
            }

            _connectionCounter--;
        }

    }
}
