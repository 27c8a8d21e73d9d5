/*
 * Keeps a work queue of time ranges awaiting historical calculation, stored in a calc table
 * (HISTORICAL_CALC) with one row per start/end range, status, resolution and recalc group, plus a
 * parameters table (HISTORICAL_RECALC_PRMS) that holds one configuration string per resolution and
 * group. Every method builds its SQL text by joining its arguments into strings, opens a new
 * PostgreSQLDataAgent on ConnectionString, runs the SQL and disposes the agent, so no connection
 * lives between calls. Many methods raise the shared _connectionCounter before the database work
 * and lower it after. The insert and the range delete send their writes and a final COUNT(*) as
 * one batch inside a transaction, then pass that count to UpdateRcordsForCalculation. Group
 * numbers come from GetNextRecalcGroupNum, rows are marked InCalc by the
 * UpdateRecordForCalculation overloads, and the UpdateRecord* and Remove* methods move or drop
 * rows by group, resolution, status or time.
 */
using FENROBEX.Data.Measurements;
using FENROBEX.Server.DataBase.Data;
using System;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using System.Collections.Generic;
using System.Text;
using FENROBEX.Server.DataBase.AbstractLayer;
using System.Data.Common;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    public partial class FENROBEXPostgreSQLComponentDAL : FENROBEXLocalComponentDAL
    {
        /// <summary>
        /// Returns one more than the highest group number in use, leaving out groups 250 and 251. A
        /// table holding groups 3 and 7 gives 8, and a table with no counted rows gives 2.
        /// </summary>
        public override int GetNextRecalcGroupNum()
        {
            var sb = new StringBuilder();
            sb.Append("SELECT MAX(RecalcGroup) FROM ").Append(HISTORICAL_CALC);
            // Groups 250 and 251 are left out of the maximum, so rows in those groups never push
            // the next number up.
            sb.Append(" WHERE RecalcGroup NOT IN (").Append(250).Append(",").
                Append(251).Append("); ");

            IReadQuery IReadQuery = new SelectQuery(sb.ToString());

            // The starting value of 1 is what remains when MAX finds nothing. The increment below
            // then turns it into 2.
            int newGroup = 1;
            using (DBFramework.DataAgents.PostgreSQLDataAgent postgreSQLDataAgent = new
                DBFramework.DataAgents.PostgreSQLDataAgent(ConnectionString))
            {
                postgreSQLDataAgent.OpenConnection();
                using (DbDataReader reader = postgreSQLDataAgent.ExecuteReader(IReadQuery))
                {
                    while (reader.Read())
                    {
                        // MAX over zero rows still returns one row whose value is NULL, so the
                        // value is checked before GetInt32 is called on it.
                        if (!System.DBNull.Value.Equals(reader[0]))
                        {
                            newGroup = reader.GetInt32(0);
                        }
                    }
                }
            }

            ++newGroup;

            return newGroup;
        }

        /// <summary>
        /// Returns the distinct group numbers that are in use, not a count of them. The flag picks
        /// which rows are looked at. Because the two filters test different resolutions, a group
        /// holding rows of both kinds shows up in both lists.
        /// </summary>
        public override List<int> GetNumberOfCalcGroups(bool isRegularHistoricalResolutions)
        {
            ScriptQuery ReadQueryParameters;
            List<int> groupNumList = new List<int>();
            List<ScriptQuery> IReadQueryList = new List<ScriptQuery>();

            string queryStr = null;
            if (isRegularHistoricalResolutions)
            {
                // This branch skips rows whose resolution is MAX_NUM_OF_ROWS_TO_DELETE_IN_BULK,
                // 1100 or 1300.
                queryStr = "SELECT DISTINCT(RecalcGroup) FROM HistoricalCalc WHERE Resolution != "
                    + MAX_NUM_OF_ROWS_TO_DELETE_IN_BULK.ToString()
                    + " AND Resolution != " + 1100.ToString()
                    + " AND Resolution != " + 1300.ToString();
            }
            else
            {
                // This branch keeps only rows whose resolution equals
                // MAX_NUM_OF_ROWS_TO_DELETE_IN_BULK.
                queryStr = "SELECT DISTINCT(RecalcGroup) FROM HistoricalCalc WHERE Resolution = " + MAX_NUM_OF_ROWS_TO_DELETE_IN_BULK.ToString();
            }

            ReadQueryParameters = new ScriptQuery(queryStr);
            IReadQueryList.Add(ReadQueryParameters);

            int groupNum = 0;
            using (DBFramework.DataAgents.PostgreSQLDataAgent postgreSQLDataAgent = new
                DBFramework.DataAgents.PostgreSQLDataAgent(ConnectionString))
            {
                postgreSQLDataAgent.OpenConnection();
                using (DbDataReader reader = postgreSQLDataAgent.ExecuteReader(IReadQueryList))
                {
                    // The query has no ORDER BY, so the list comes back in whatever order the
                    // database returns it. An empty table gives an empty list.
                    while (reader.Read())
                    {
                        groupNum = reader.GetInt32(0);
                        groupNumList.Add(groupNum);
                    }
                }
            }

            return groupNumList;
        }

        /// <summary>
        /// Reads every resolution stored under the group and compares each one in memory. The
        /// return from inside the loop still disposes the reader and the agent through the using
        /// blocks. A group with no rows gives false.
        /// </summary>
        public override bool IsResolutionExistsInGroup(int resolution, int calcGroup)
        {
            var sb = new StringBuilder();
            sb.Append("SELECT Resolution FROM ").Append(HISTORICAL_CALC).Append(" WHERE RecalcGroup = ").Append(calcGroup);
            IReadQuery IReadQuery = new ScriptQuery(sb.ToString());
            using (DBFramework.DataAgents.PostgreSQLDataAgent postgreSQLDataAgent =
                new DBFramework.DataAgents.PostgreSQLDataAgent(ConnectionString))
            {
                postgreSQLDataAgent.OpenConnection();
                using (DbDataReader reader = postgreSQLDataAgent.ExecuteReader(IReadQuery))
                {
                    while (reader.Read())
                    {
                        if (reader.GetInt32(0) == resolution)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Reports whether the parameters table has at least one row for this group and resolution.
        /// Only the first row is read.
        /// </summary>
        public override bool IsExistsInRecalcTable(int resolution, int recalcGroup)
        {
            bool exists = false;

            var sb = new StringBuilder();
            sb.Append("SELECT * FROM ").Append(HISTORICAL_RECALC_PRMS).Append(" WHERE RecalcGroup = ").Append(recalcGroup);
            sb.Append(" AND Resolution = ").Append(resolution).Append("; ");

            IReadQuery IReadQuery = new SelectQuery(sb.ToString());

            using (DBFramework.DataAgents.PostgreSQLDataAgent postgreSQLDataAgent =
                new DBFramework.DataAgents.PostgreSQLDataAgent(ConnectionString))
            {
                postgreSQLDataAgent.OpenConnection();
                using (DbDataReader reader = postgreSQLDataAgent.ExecuteReader(IReadQuery))
                {
                    if (reader.Read())
                    {
                        exists = true;
                    }
                }
            }

            return exists;
        }

        /// <summary>
        /// Queues time ranges for one resolution and group, can store the group's configuration,
        /// and returns how many calc rows that resolution and group hold afterwards. All statements
        /// run in one transaction, so the new rows and the count are committed together.
        /// </summary>
        public override int InsertNewRecordForCalculation(int resolution, List<long> startTimeList,
            List<long> endTimeList, byte recalcGroupNum, string groupConf = null, CalcEnum calcType = CalcEnum.NeedToCalc)
        {
            int toatalNumOfExportedFiles = startTimeList.Count;

            ScriptQuery ScriptQuery;
            StringBuilder sb = new StringBuilder();
            List<ScriptQuery> IReadQueryList = new List<ScriptQuery>();
            // An empty startTimeList skips both the UPDATE and the INSERT. The configuration
            // insert and the count still run, so the call then just reports the current number of
            // rows.
            if (0 < toatalNumOfExportedFiles)
            {
                // A range that is already queued for this resolution and group is reset to
                // NeedToCalc, whatever calcType says. Only rows that are newly inserted get
                // calcType.
                sb.Append("UPDATE ").Append(HISTORICAL_CALC).Append(" SET Status = ").Append(Convert.ToInt32(CalcEnum.NeedToCalc)).Append(" WHERE StartTime = @startTime AND EndTime = @endTime AND Resolution = ");
                sb.Append(resolution).Append(" AND RecalcGroup = ").Append(recalcGroupNum).Append("; ");

                sb.Append("INSERT INTO ").Append(HISTORICAL_CALC).Append(" (StartTime, EndTime, Status, Resolution, RecalcGroup) VALUES (@startTime, @endTime, ");
                // ON CONFLICT DO NOTHING stops the INSERT from failing when the UPDATE above
                // already found the row.
                sb.Append((int)calcType).Append(",").Append(resolution).Append(",").Append(recalcGroupNum).Append(") ON CONFLICT DO NOTHING;");

                ScriptQuery = new ScriptQuery(sb.ToString());
                // startTimeList and endTimeList are bound as value lists for @startTime and
                // @endTime, so the two lists go together entry by entry.
                ScriptQuery.AddMultiValueParameter("@startTime", DBDataType.Long, 0, startTimeList);
                ScriptQuery.AddMultiValueParameter("@endTime", DBDataType.Long, 0, endTimeList);

                IReadQueryList.Add(ScriptQuery);
            }

            // A null or empty groupConf leaves the parameters table alone. Single quotes are
            // doubled so the text fits inside the SQL string literal, and a row already present
            // for this resolution and group is kept as it is.
            if (!string.IsNullOrEmpty(groupConf))
            {
                ScriptQuery = new ScriptQuery("INSERT INTO " + HistoricalRecalcPrms.TableName + " (" + HistoricalRecalcPrms.ResolutionCol + ", " + HistoricalRecalcPrms.RecalcGroupCol + ", " + HistoricalRecalcPrms.GroupConfigurationCol + ") VALUES ("
                                                + resolution.ToString() + "," + recalcGroupNum.ToString() + ",'" + groupConf.Replace("'", "''") + "') ON CONFLICT DO NOTHING;");
                IReadQueryList.Add(ScriptQuery);
            }

            //load data
            ScriptQuery = new ScriptQuery("SELECT COUNT(*) FROM " + HISTORICAL_CALC + " WHERE Resolution = "
                + resolution + " AND " + HISTORICAL_CALC_RECALC_GROUP_COL + " = " + recalcGroupNum);
            // The COUNT goes last in the batch. The reader loop below keeps the last value it
            // reads, which is this count. For example, 3 existing rows plus 2 new pairs and 1
            // repeated pair give 5.
            IReadQueryList.Add(ScriptQuery);

            int totalFilesNumber = 0;
            _connectionCounter++;

            using (DBFramework.DataAgents.PostgreSQLDataAgent postgreSQLDataAgent = new
                DBFramework.DataAgents.PostgreSQLDataAgent(ConnectionString))
            {
                postgreSQLDataAgent.OpenConnection();
                postgreSQLDataAgent.BeginTransaction();
                using (DbDataReader reader = postgreSQLDataAgent.ExecuteReader(IReadQueryList))
                {
                    while (reader.Read())
                    {
                        totalFilesNumber = reader.GetInt32(0);
                    }
                }
                postgreSQLDataAgent.CommitTransaction();
            }

            _connectionCounter--;
            // The total is passed on after the agent has been disposed, so the count given here
            // matches what was committed.
            UpdateRcordsForCalculation(resolution, totalFilesNumber);
            return totalFilesNumber;
        }

        /// <summary>
        /// Marks a single time range in a group as InCalc. The WHERE has no resolution filter, so a
        /// matching range is marked under every resolution in that group.
        /// </summary>
        public override void UpdateRecordForCalculation(long startTime, long endTime, byte recalcGroupNum)
        {
            // The times are normalised first so they match the stored StartTime and EndTime values
            // exactly. Only an exact match is marked InCalc.
            FindTheCompleteMinute(ref startTime, ref endTime);
            ScriptQuery ReadQueryParameters = new ScriptQuery("UPDATE " + HISTORICAL_CALC + " SET "
                + HISTORICAL_CALC_STATUS + " = " + Convert.ToInt32(CalcEnum.InCalc)
                + " WHERE " + HISTORICAL_CALC_STRATTIME_COL + " = "
                + startTime + " AND " + HISTORICAL_CALC_ENDTIME_COL + " = " + endTime
                + " AND RecalcGroup = " + recalcGroupNum);
            _connectionCounter++;
            using (DBFramework.DataAgents.PostgreSQLDataAgent postgreSQLDataAgent = new
                DBFramework.DataAgents.PostgreSQLDataAgent(ConnectionString))
            {
                postgreSQLDataAgent.ExecuteNonQuery(ReadQueryParameters);
            }

            _connectionCounter--;
        }

        /// <summary>
        /// Moves every row of oldGroup to newCalcGroup in both tables with one script. Rows already
        /// in newCalcGroup stay there, so the two groups merge.
        /// </summary>
        public override void UpdateRecordGroup(int oldGroup, int newCalcGroup)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("UPDATE ").Append(HISTORICAL_CALC).Append(" SET RecalcGroup = ").Append(newCalcGroup).Append(" WHERE RecalcGroup = ").Append(oldGroup).Append("; ");
            sb.Append("UPDATE ").Append(HISTORICAL_RECALC_PRMS).Append(" SET RecalcGroup = ").Append(newCalcGroup).Append(" WHERE RecalcGroup = ").Append(oldGroup);
            ScriptQuery IWriteQuerypostgreSQLQuery = new ScriptQuery(sb.ToString());

            using (DBFramework.DataAgents.PostgreSQLDataAgent postgreSQLDataAgent = new
                DBFramework.DataAgents.PostgreSQLDataAgent(ConnectionString))
            {
                postgreSQLDataAgent.ExecuteNonQuery(IWriteQuerypostgreSQLQuery);
            }
        }

        /// <summary>
        /// Replaces the configuration string for one group and resolution. When groupConf is null,
        /// Append gets a null string and adds nothing, so an empty string is stored.
        /// </summary>
        public override void UpdateRecordConf(int calcGroup, int resolution, string groupConf)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("UPDATE ").Append(HISTORICAL_RECALC_PRMS).Append(" SET GroupConfiguration = '").Append(groupConf?.Replace("'", "''")).Append("' WHERE RecalcGroup = ").Append(calcGroup)
                .Append(" AND Resolution = ").Append(resolution);
            ScriptQuery IWriteQuerypostgreSQLQuery = new ScriptQuery(sb.ToString());
            using (DBFramework.DataAgents.PostgreSQLDataAgent postgreSQLDataAgent = new
                DBFramework.DataAgents.PostgreSQLDataAgent(ConnectionString))
            {
                postgreSQLDataAgent.ExecuteNonQuery(IWriteQuerypostgreSQLQuery);
            }
        }

        /// <summary>
        /// Changes one resolution in a group. The parameters table is matched on
        /// oldResolutionForRecalcPrms, and the calc table is matched on oldResolution, which can be
        /// a different value. The return value is the number of calc rows changed.
        /// </summary>
        public override int UpdateRecordResolution(int oldResolution, int newResolution, int calcGroup, int oldResolutionForRecalcPrms)
        {
            int result = 0;
            StringBuilder sb = new StringBuilder();
            sb.Append("UPDATE ").Append(HISTORICAL_RECALC_PRMS).Append(" SET Resolution = ").Append(newResolution).Append(" WHERE Resolution = ")
                .Append(oldResolutionForRecalcPrms).Append(" AND RecalcGroup = ").Append(calcGroup).Append("; ");
            ScriptQuery IWriteQuerypostgreSQLQuery = new ScriptQuery(sb.ToString());

            using (DBFramework.DataAgents.PostgreSQLDataAgent postgreSQLDataAgent = new
                DBFramework.DataAgents.PostgreSQLDataAgent(ConnectionString))
            {
                try
                {
                    postgreSQLDataAgent.ExecuteNonQuery(IWriteQuerypostgreSQLQuery);
                }
                catch (Exception ex)
                {
                    // An error whose message contains "conflict" means the parameters row could
                    // not take the new resolution. In that case the row under the old resolution
                    // is deleted, and whatever row already sits at the new resolution is kept. Any
                    // other error is rethrown before the calc table is touched.
                    if (ex.Message.Contains("conflict"))
                    {
                        IWriteQuerypostgreSQLQuery = new ScriptQuery(string.Format("DELETE FROM {0} WHERE Resolution = {1} AND RecalcGroup = {2}",
                            HISTORICAL_RECALC_PRMS, oldResolutionForRecalcPrms, calcGroup));

                        postgreSQLDataAgent.ExecuteNonQuery(IWriteQuerypostgreSQLQuery);
                    }
                    else
                    {
                        throw;
                    }
                }
            }

            // The builder is cleared and used again for the second step, which runs on its own
            // agent and connection.
            sb.Clear();
            sb.Append("UPDATE ").Append(HISTORICAL_CALC).Append(" SET Resolution = ").Append(newResolution).Append(" WHERE Resolution = ")
                .Append(oldResolution).Append(" AND RecalcGroup = ").Append(calcGroup).Append(";");
            IWriteQuerypostgreSQLQuery = new ScriptQuery(sb.ToString());
            using (DBFramework.DataAgents.PostgreSQLDataAgent postgreSQLDataAgent = new
                DBFramework.DataAgents.PostgreSQLDataAgent(ConnectionString))
            {
                result = postgreSQLDataAgent.ExecuteNonQuery(IWriteQuerypostgreSQLQuery);
            }
            return result;
        }

        /// <summary>
        /// Sets the same StartTime and EndTime on every calc row of oldResolution in the group, so
        /// several ranges become one repeated range. The parameters row gets the new resolution
        /// too.
        /// </summary>
        public override void UpdateRecordTimeRangeAndResolution(int oldResolution, int newResolution, long newStartTimeinTicks, long newEndTimeInTicks, int calcGroup)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("UPDATE ").Append(HISTORICAL_CALC).Append(" SET Resolution = ").Append(newResolution);
            sb.Append(", StartTime = ").Append(newStartTimeinTicks).Append(", EndTime = ").Append(newEndTimeInTicks).Append(" WHERE Resolution = ").Append(oldResolution);
            sb.Append(" AND RecalcGroup = ").Append(calcGroup).Append("; ");
            sb.Append("UPDATE ").Append(HISTORICAL_RECALC_PRMS).Append(" SET Resolution = ").Append(newResolution).
                Append(" WHERE Resolution = ").Append(oldResolution).Append(" AND RecalcGroup = ").Append(calcGroup);
            ScriptQuery IWriteQuerypostgreSQLQuery = new ScriptQuery(sb.ToString());
            using (DBFramework.DataAgents.PostgreSQLDataAgent postgreSQLDataAgent = new
                DBFramework.DataAgents.PostgreSQLDataAgent(ConnectionString))
            {
                postgreSQLDataAgent.ExecuteNonQuery(IWriteQuerypostgreSQLQuery);
            }
        }

        /// <summary>
        /// Changes the resolution of calc rows in a group up to a time limit. With isRelatedToStart
        /// the rows with StartTime &lt; endTimeInTicks are taken, and otherwise the rows with
        /// EndTime &lt;= endTimeInTicks. With a limit of 1000, a row spanning 900 to 1100 is taken
        /// only in start mode. The return value is what ExecuteNonQuery reports for the whole
        /// script.
        /// </summary>
        public override int UpdateRecordResolutionInTimeRange(int oldResolution, int newResolution, int calcGroup, long endTimeInTicks, bool isRelatedToStart, bool isRemoveDuplicateStatus)
        {
            const int WAVEFORM_RMS = 1300;
            const int RMS_RESOLUTION = 1400;

            StringBuilder sb = new StringBuilder();
            if (isRelatedToStart)
            {
                // Before the resolution change, this deletes RMS_RESOLUTION rows whose StartTime
                // matches a WAVEFORM_RMS row in the same group, within the same time limit. This
                // filter uses only those two constants, whatever oldResolution and newResolution
                // are.
                if (isRemoveDuplicateStatus)
                {
                    sb.Append("DELETE from HistoricalCalc as A where exists ");
                    sb.Append("(SELECT * FROM HistoricalCalc B WHERE A.StartTime = B.StartTime and A.Resolution = ").
                        Append(RMS_RESOLUTION).Append(" AND B.Resolution = ").Append(WAVEFORM_RMS);
                    sb.Append(" and A.RecalcGroup = ").Append(calcGroup).Append(" AND B.RecalcGroup = ").Append(calcGroup).Append(") ");
                    sb.Append("AND A.Resolution = ").Append(RMS_RESOLUTION).Append(" AND A.StartTime < ").Append(endTimeInTicks).Append(";");
                }

                // The leading space keeps this statement apart from the DELETE text when both are
                // in the script.
                sb.Append(" UPDATE ").Append(HISTORICAL_CALC).Append(" SET Resolution = ").Append(newResolution).Append(" WHERE Resolution = ").
                    Append(oldResolution).Append(" AND RecalcGroup = ").Append(calcGroup).Append(" AND StartTime < ").Append(endTimeInTicks);
            }
            else
            {
                // This is the same duplicate delete as above, but it is limited by EndTime so it
                // matches the end-based UPDATE below.
                if (isRemoveDuplicateStatus)
                {
                    sb.Append("DELETE from HistoricalCalc as A where exists ");
                    sb.Append("(SELECT * FROM HistoricalCalc B WHERE A.StartTime = B.StartTime and A.Resolution =").Append(RMS_RESOLUTION).
                        Append(" AND B.Resolution = ").Append(WAVEFORM_RMS);
                    sb.Append(" and A.RecalcGroup = ").Append(calcGroup).Append(" AND B.RecalcGroup = ").Append(calcGroup).Append(") ");
                    sb.Append("AND A.EndTime <= ").Append(endTimeInTicks).Append(";");
                }

                sb.Append(" UPDATE ").Append(HISTORICAL_CALC).Append(" SET Resolution = ").Append(newResolution).Append(" WHERE Resolution = ").
                    Append(oldResolution).Append(" AND RecalcGroup = ").Append(calcGroup).Append(" AND EndTime <= ").Append(endTimeInTicks);
            }

            ScriptQuery IWriteQuerypostgreSQLQuery = new ScriptQuery(sb.ToString());
            using (DBFramework.DataAgents.PostgreSQLDataAgent postgreSQLDataAgent = new
                DBFramework.DataAgents.PostgreSQLDataAgent(ConnectionString))
            {
                return postgreSQLDataAgent.ExecuteNonQuery(IWriteQuerypostgreSQLQuery);
            }
        }

        /// <summary>
        /// Both resolution changes are limited to oldGroup. The order matters: resolution is
        /// changed while rows still carry oldGroup, and the group is moved afterwards.
        /// </summary>
        public override void UpdateRecordGroupAndResolution(int oldResolution, int newResolution, int oldGroup, int newCalcGroup)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("UPDATE ").Append(HISTORICAL_CALC).Append(" SET Resolution = ").
                Append(newResolution).Append(" WHERE Resolution = ").Append(oldResolution).Append(" AND RecalcGroup = ").Append(oldGroup).Append("; ");
            // This statement moves every row of oldGroup, not only the rows whose resolution was
            // just changed.
            sb.Append("UPDATE ").Append(HISTORICAL_CALC).Append(" SET RecalcGroup = ").
                Append(newCalcGroup).Append(" WHERE RecalcGroup = ").Append(oldGroup).Append("; ");

            sb.Append("UPDATE ").Append(HISTORICAL_RECALC_PRMS).Append(" SET Resolution = ").Append(newResolution).Append(" WHERE Resolution = ").
                Append(oldResolution).Append(" AND RecalcGroup = ").Append(oldGroup).Append("; ");
            // The parameters table follows the same order: its resolution change is limited to
            // oldGroup before the whole group is moved.
            sb.Append("UPDATE ").Append(HISTORICAL_RECALC_PRMS).Append(" SET RecalcGroup = ").Append(newCalcGroup).Append(" WHERE RecalcGroup = ").Append(oldGroup).Append("; ");

            ScriptQuery IWriteQuerypostgreSQLQuery = new ScriptQuery(sb.ToString());
            using (DBFramework.DataAgents.PostgreSQLDataAgent postgreSQLDataAgent = new
                DBFramework.DataAgents.PostgreSQLDataAgent(ConnectionString))
            {
                postgreSQLDataAgent.ExecuteNonQuery(IWriteQuerypostgreSQLQuery);
            }
        }

        /// <summary>
        /// There is no WHERE clause, so every row in the calc table gets the status, across all
        /// groups and resolutions.
        /// </summary>
        public override void UpdateAllRecordStatusForCalculation(CalcEnum calcEnum)
        {
            ScriptQuery IWriteQuerypostgreSQLQuery = new ScriptQuery("UPDATE " + HISTORICAL_CALC + " SET " + HISTORICAL_CALC_STATUS + " = " + Convert.ToInt32(calcEnum));
            using (DBFramework.DataAgents.PostgreSQLDataAgent postgreSQLDataAgent = new
                DBFramework.DataAgents.PostgreSQLDataAgent(ConnectionString))
            {
                postgreSQLDataAgent.ExecuteNonQuery(IWriteQuerypostgreSQLQuery);
            }
        }

        /// <summary>
        /// Gives every calc row of this resolution and group the same StartTime, so their own start
        /// times are overwritten.
        /// </summary>
        public override void UpdateRecordStartTimeForCalculation(long startTime, int resolution, byte recalcGroupNum)
        {
            ScriptQuery IWriteQuerypostgreSQLQuery = new ScriptQuery("UPDATE " + HISTORICAL_CALC + " SET "
                + HISTORICAL_CALC_STRATTIME_COL + " = " + startTime + " WHERE Resolution = " + resolution + " AND " + HISTORICAL_CALC_RECALC_GROUP_COL + " = " + recalcGroupNum);
            using (DBFramework.DataAgents.PostgreSQLDataAgent postgreSQLDataAgent = new
                DBFramework.DataAgents.PostgreSQLDataAgent(ConnectionString))
            {
                postgreSQLDataAgent.ExecuteNonQuery(IWriteQuerypostgreSQLQuery);
            }
        }

        /// <summary>
        /// Marks every calc row of the resolution and group as InCalc and returns how many rows
        /// changed. A result of 0 means the database had no matching rows.
        /// </summary>
        public override int UpdateRecordForCalculation(int resolution, byte recalcGroupNum)
        {
            int result;
            ScriptQuery parameters = new ScriptQuery("UPDATE " + HISTORICAL_CALC + " SET "
                + HISTORICAL_CALC_STATUS + " = " + Convert.ToInt32(CalcEnum.InCalc)
                + " WHERE " + HISTORICAL_CALC_RESOLUTION_COL + " = " + resolution + " AND " + HISTORICAL_CALC_RECALC_GROUP_COL + " = " + recalcGroupNum);

            _connectionCounter++;

            using (DBFramework.DataAgents.PostgreSQLDataAgent postgreSQLDataAgent = new
                DBFramework.DataAgents.PostgreSQLDataAgent(ConnectionString))
            {
                result = postgreSQLDataAgent.ExecuteNonQuery(parameters);
            }

            _connectionCounter--;

            return result;
        }

        /// <summary>
        /// The times are normalised in the same way as in UpdateRecordForCalculation before the
        /// exact match. The DELETE has no resolution or group filter, so every row with this range
        /// is removed.
        /// </summary>
        public override void RemoveSingleRecordForCalculation(long startTime, long endTime)
        {
            FindTheCompleteMinute(ref startTime, ref endTime);
            ScriptQuery IWriteQuerypostgreSQLQuery = new ScriptQuery("DELETE FROM " + HISTORICAL_CALC + " WHERE " + HISTORICAL_CALC_STRATTIME_COL + " = "
                + startTime + " AND " + HISTORICAL_CALC_ENDTIME_COL + " = " + endTime);
            _connectionCounter++;
            using (DBFramework.DataAgents.PostgreSQLDataAgent postgreSQLDataAgent = new
                DBFramework.DataAgents.PostgreSQLDataAgent(ConnectionString))
            {
                postgreSQLDataAgent.ExecuteNonQuery(IWriteQuerypostgreSQLQuery);
            }

            _connectionCounter--;
        }

        /// <summary>
        /// Deletes rows that lie fully inside the window and match the resolution, status and
        /// group. With a window of 100 to 200, a row spanning 100 to 200 is removed and a row
        /// spanning 150 to 250 is kept. The remaining count is read in the same transaction and
        /// passed to UpdateRcordsForCalculation.
        /// </summary>
        public override void RemoveMultipleRecordsForCalculation(long startTime, long endTime, int resolution, int recalcState, byte recalcGroupNum)
        {
            List<ScriptQuery> IReadQueryList = new List<ScriptQuery>();
            ScriptQuery IWriteQuerypostgreSQLQuery = new ScriptQuery("DELETE FROM "
                + HISTORICAL_CALC + " WHERE " + HISTORICAL_CALC_STRATTIME_COL + " >= "
                + startTime + " AND " + HISTORICAL_CALC_ENDTIME_COL + " <= " + endTime
                + " AND " + HISTORICAL_CALC_RESOLUTION_COL + " = " + resolution + " AND "
                + HISTORICAL_CALC_STATUS + " = " + recalcState + " AND " + HISTORICAL_CALC_RECALC_GROUP_COL + " = " + recalcGroupNum);
            IReadQueryList.Add(IWriteQuerypostgreSQLQuery);

            //load data
            IWriteQuerypostgreSQLQuery = new ScriptQuery("SELECT COUNT(*) FROM " + HISTORICAL_CALC + " WHERE Resolution = " + resolution + " AND " + HISTORICAL_CALC_RECALC_GROUP_COL + " = " + recalcGroupNum);
            // This count has no status filter, so rows of any status left in the resolution and
            // group are counted.
            IReadQueryList.Add(IWriteQuerypostgreSQLQuery);

            _connectionCounter++;

            int totalFilesNumber = 0;
            using (DBFramework.DataAgents.PostgreSQLDataAgent postgreSQLDataAgent = new
                DBFramework.DataAgents.PostgreSQLDataAgent(ConnectionString))
            {
                postgreSQLDataAgent.OpenConnection();
                postgreSQLDataAgent.BeginTransaction();
                using (DbDataReader reader = postgreSQLDataAgent.ExecuteReader(IReadQueryList))
                {
                    while (reader.Read())
                    {
                        totalFilesNumber = reader.GetInt32(0);
                    }
                }
                postgreSQLDataAgent.CommitTransaction();
            }

            // Unlike InsertNewRecordForCalculation, this method lowers _connectionCounter only
            // after UpdateRcordsForCalculation returns.
            UpdateRcordsForCalculation(resolution, totalFilesNumber);

            _connectionCounter--;
        }

        /// <summary>
        /// Builds one DELETE per start time, for the given resolution in any group and any status,
        /// and sends them all in one ExecuteNonQuery call. An empty list gives an empty batch.
        /// </summary>
        public override void RemoveRecordForCalculation(List<long> startTimeList, int resolution)
        {
            List<ScriptQuery> IReadQueryList = new List<ScriptQuery>();
            int totalNumOfRecords = startTimeList.Count;
            for (int recordCounter = 0; recordCounter < totalNumOfRecords; recordCounter++)
            {
                ScriptQuery IWriteQuerypostgreSQLQuery = new ScriptQuery("DELETE FROM " + HISTORICAL_CALC + " WHERE " + HISTORICAL_CALC_STRATTIME_COL + " = "
                + startTimeList[recordCounter] + " AND " + HISTORICAL_CALC_RESOLUTION_COL + " = " + resolution);
                IReadQueryList.Add(IWriteQuerypostgreSQLQuery);
            }
            _connectionCounter++;
            using (DBFramework.DataAgents.PostgreSQLDataAgent postgreSQLDataAgent = new
                DBFramework.DataAgents.PostgreSQLDataAgent(ConnectionString))
            {
                postgreSQLDataAgent.ExecuteNonQuery(IReadQueryList);
            }

            _connectionCounter--;
        }

        public override void RemoveRecordForCalculation(int resolution, int recalcState, byte recalcGroupNum)
        {
            string queryStr;
            // A resolution of -1 means every resolution in the group.
            if (resolution != -1)
            {
                queryStr = "DELETE FROM " + HISTORICAL_CALC + " WHERE " + HISTORICAL_CALC_RESOLUTION_COL
                 + " = " + resolution + " AND " + HISTORICAL_CALC_STATUS + " = " + recalcState + " AND " + HISTORICAL_CALC_RECALC_GROUP_COL + " = " + recalcGroupNum + ";";

                // The parameters row for this resolution and group is deleted whatever its status,
                // even if calc rows of another status are still left under it.
                queryStr += "DELETE FROM " + HistoricalRecalcPrms.TableName + " WHERE " + HistoricalRecalcPrms.ResolutionCol + " = " + resolution + " AND "
                    + HistoricalRecalcPrms.RecalcGroupCol + " = " + recalcGroupNum + ";";
            }
            else
            {
                // With -1, calc rows are limited by status and group, while the group's parameters
                // rows are all deleted.
                queryStr = string.Format("DELETE FROM {0} WHERE {1} = {2} AND {3} = {4}; ", HISTORICAL_CALC, HISTORICAL_CALC_STATUS,
                    recalcState, HISTORICAL_CALC_RECALC_GROUP_COL, recalcGroupNum);

                queryStr += string.Format("DELETE FROM {0} WHERE {1} = {2};", HistoricalRecalcPrms.TableName,
                    HistoricalRecalcPrms.RecalcGroupCol, recalcGroupNum);
            }

            ScriptQuery IWriteQuerypostgreSQLQuery = new ScriptQuery(queryStr);
            _connectionCounter++;
            using (DBFramework.DataAgents.PostgreSQLDataAgent postgreSQLDataAgent = new
                DBFramework.DataAgents.PostgreSQLDataAgent(ConnectionString))
            {
                postgreSQLDataAgent.ExecuteNonQuery(IWriteQuerypostgreSQLQuery);
            }

            _connectionCounter--;
        }

        /// <summary>
        /// Clears all queued NeedToCalc work and the parameters that go with it. The order of the
        /// statements matters. Parameters rows for resolution and group pairs that have NeedToCalc
        /// rows must be deleted while those rows still exist, because the EXISTS test reads them.
        /// Next the NeedToCalc rows are deleted. Last, any parameters row whose group has no calc
        /// rows left is removed.
        /// </summary>
        public override void RemoveAllNeedToRecalcRecords()
        {
            ScriptQuery IWriteQuerypostgreSQLQuery = new ScriptQuery("DELETE FROM HistoricalRecalcPrms WHERE " +
                "EXISTS (SELECT * FROM HistoricalCalc WHERE Resolution = HistoricalRecalcPrms.Resolution " +
                "AND RecalcGroup = HistoricalRecalcPrms.RecalcGroup AND Status = " + Convert.ToInt32(CalcEnum.NeedToCalc) + ");" +

                string.Format(" DELETE FROM {0} WHERE {1} = {2};", HISTORICAL_CALC, HISTORICAL_CALC_STATUS,
                    Convert.ToInt32(CalcEnum.NeedToCalc)) +
                " DELETE FROM HistoricalRecalcPrms WHERE NOT EXISTS "+
                "(SELECT * FROM HistoricalCalc WHERE RecalcGroup = HistoricalRecalcPrms.RecalcGroup); ");

            using (DBFramework.DataAgents.PostgreSQLDataAgent postgreSQLDataAgent = new
                DBFramework.DataAgents.PostgreSQLDataAgent(ConnectionString))
            {
                postgreSQLDataAgent.ExecuteNonQuery(IWriteQuerypostgreSQLQuery);
            }
        }

        /// <summary>
        /// Collects the ranges of one resolution, group and status in StartTime order, so the
        /// container receives them sorted. The finally block closes and disposes the agent and
        /// lowers _connectionCounter whether the read works or throws.
        /// </summary>
        public override TimeRangeContainer GetCalcTimeRange(int resolution, int recalcGroupNum, CalcEnum calcStatusEnum)
        {
            IReadQuery IReadQueryParameters = new SelectQuery("SELECT " + HISTORICAL_CALC_STRATTIME_COL + ", " + HISTORICAL_CALC_ENDTIME_COL
                + " FROM " + HISTORICAL_CALC + " WHERE " + HISTORICAL_CALC_RESOLUTION_COL + " = " + resolution + " AND " + HISTORICAL_CALC_STATUS + "="
                + Convert.ToInt32(calcStatusEnum) + " AND " + HISTORICAL_CALC_RECALC_GROUP_COL + " = " + recalcGroupNum + " ORDER BY " + HISTORICAL_CALC_STRATTIME_COL);

            TimeRangeContainer timeRangeContainer = new TimeRangeContainer();
            _connectionCounter++;
            var DataAgent = new DBFramework.DataAgents.PostgreSQLDataAgent(ConnectionString);
            DataAgent.OpenConnection();

            try
            {
                using (var oleDbDataReader = DataAgent.ExecuteReader(IReadQueryParameters))
                {
                    while (oleDbDataReader.Read())
                    {
                        long stratTime = oleDbDataReader.GetInt64(0);
                        long endTime = oleDbDataReader.GetInt64(1);
                        timeRangeContainer.AddTimeRange(stratTime, endTime);
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
            finally
            {
                DataAgent.CloseConnection();
                DataAgent.Dispose();
                _connectionCounter--;
            }

            return timeRangeContainer;
        }

        /// <summary>
        /// Checks whether any calc row, in any group and with any status, has this resolution. The
        /// loop stops at the first row it reads.
        /// </summary>
        public override bool IsResolutionExists(int resolution)
        {
            bool result = false;
            IReadQuery IReadQueryParameters = new SelectQuery("SELECT " + HISTORICAL_CALC_RESOLUTION_COL
                + " FROM " + HISTORICAL_CALC + " WHERE " + HISTORICAL_CALC_RESOLUTION_COL + " = " + resolution);

            _connectionCounter++;
            var DataAgent = new DBFramework.DataAgents.PostgreSQLDataAgent(ConnectionString);
            DataAgent.OpenConnection();

            try
            {
                using (var oleDbDataReader = DataAgent.ExecuteReader(IReadQueryParameters))
                {
                    while (oleDbDataReader.Read())
                    {
                        result = true;
                        break;
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
            finally
            {
                DataAgent.CloseConnection();
                DataAgent.Dispose();
                _connectionCounter--;
            }

            return result;
        }

        /// <summary>
        /// Builds one measurement parameter for each name stored in the HistoricalyDataMapping
        /// table, each with type REAL4, a null unit and true as the last argument. A name stored
        /// twice gives two entries, and an empty table gives an empty list.
        /// </summary>
        public override List<MeasurementParameterBase> GetAllMeasuremenParamsFromHistoricalDataMap()
        {
            var retVal = new List<MeasurementParameterBase>();
            IReadQuery IReadQueryParameters = new SelectQuery(string.Format("SELECT {0} FROM {1}",
                HistoricalyDataMapping.ParameterNameCol, HistoricalyDataMapping.TableName));

            _connectionCounter++;
            var DataAgent = new DBFramework.DataAgents.PostgreSQLDataAgent(ConnectionString);
            DataAgent.OpenConnection();

            try
            {
                using (var oleDbDataReader = DataAgent.ExecuteReader(IReadQueryParameters))
                {
                    while (oleDbDataReader.Read())
                    {
                        string paramStr = oleDbDataReader.GetString(0);
                        retVal.Add(MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(paramStr,
                            FENROBEX.Data.Configurations.Enums.FENROBEXType.REAL4, (FENROBEX.Data.Common.Units.UnitBase)null, true));
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
            finally
            {
                // The agent is closed, disposed and counted down here, both after a normal read
                // and after an exception.
                DataAgent.CloseConnection();
                DataAgent.Dispose();
                _connectionCounter--;
            }

            return retVal;
        }
    }
}
