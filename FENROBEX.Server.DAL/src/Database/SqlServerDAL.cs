/*
 * SQL Server implementation of the server DAL. It creates SqlDataAgent connections and supplies
 * the SQL event objects. Data requests are answered only with event records. Operations that deal
 * with measurement data return nothing or do nothing, and the integrity check always passes.
 * ShrinkLogger trims the log tables using configured limits: it deletes by age through one stored
 * procedure and by row count in batches through another, recounting rows after each batch on a
 * separate connection.
 */
using System;
using System.Data.SqlClient;
using FENROBEX.DAL;
using FENROBEX.DAL.Request;
using FENROBEX.DBFramework;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.DAL.Database;
using FENROBEX.DBFramework.Queries;
using FENROBEX.DBFramework.StoredProcedures;
using FENROBEX.Logger;
using FENROBEX.Server.Common.Configuration;
using System.Threading;
using FENROBEX.Server.DAL.DalComponents;
using FENROBEX.Server.DAL.DalComponents.Shared;


namespace FENROBEX.Server.DAL.Database
{
    /// <summary>
    /// Handles all sql server (TABLE functions) transaction
    /// </summary>
    public class SqlServerDAL : DbServerDAL
    {
        #region Consts

        /// <summary>
        /// Value is in seconds: 3 * 60 * 60 = 10800.
        /// </summary>
        private const Int32 SCRIPT_TIMEOUT = 3 * 60 * 60;  // 3 Hours
        private const Double DEFAULT_TRUNCATE_LOG_PERCENT = 1d;
        /// <summary>
        /// Upper bound on rows removed per stored procedure call in the row-count branch of
        /// ShrinkLogger.
        /// </summary>
        private const Int32 MAX_NUMBER_OF_ROWS_TO_DELETE_FROM_SERVER_LOGGER = 1000;

        #endregion

        #region Ctor

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="ConnectionString">The ConnectionString to set</param>
        public SqlServerDAL(String ConnectionString)
            : base(DataSourceType.SqlServer, ConnectionString)
        {
        }

        #endregion

        #region Abstract Functions

        protected override DataAgent InternalNewDataAgent(String prmConnectionString, Boolean prmUseConnectionPooling, TimeSpan Timeout)
        {
            // An empty string is rejected here too, but with ArgumentNullException.
            if (String.IsNullOrEmpty(prmConnectionString))
                throw new ArgumentNullException("prmConnectionString");
            SqlConnectionStringBuilder SqlConnectionStringBuilder;
            // With pooling requested, the connection string is used unchanged and Timeout is
            // ignored; only when pooling is off is the string rebuilt with Pooling disabled and a
            // connect timeout.
            if (!prmUseConnectionPooling)
            {

                SqlConnectionStringBuilder = new SqlConnectionStringBuilder(prmConnectionString);
                if (!prmUseConnectionPooling)
                {
                    SqlConnectionStringBuilder.Pooling = false;
                }
                // The cast truncates fractional seconds, so a Timeout of 30.9 s becomes
                // ConnectTimeout 30.
                SqlConnectionStringBuilder.ConnectTimeout = (Int32)Timeout.TotalSeconds;
                prmConnectionString = SqlConnectionStringBuilder.ConnectionString;
            }
            return new SqlDataAgent(prmConnectionString);
        }

        protected override void InitInnerDataObjects(out FENROBEX.DAL.IEvents prmEvents, out FENROBEX.DAL.IEventsTemplates prmEventsTemplates)
        {
            prmEvents = new FENROBEX.DAL.Database.Sql.SqlEvents(this);
            prmEventsTemplates = new FENROBEX.DAL.DalComponents.Shared.EventsTemplates(this);
        }

        protected override void ClearConnectionPool()
        {
            // ClearAllPools empties every SqlClient connection pool in the process, not only the
            // pools used by this DAL.
            SqlConnection.ClearAllPools();
        }

        protected override bool ValidateDataIntegrity(DataAgent DataAgent)
        {
            // Returns true without querying, so integrity validation always succeeds for this
            // database.
            return true;
        }

        /// <summary>
        /// The server database keeps events, not measurements: only EventRequest items produce
        /// records, on one connection shared by the whole package; other request types are skipped.
        /// </summary>
        public override Package RequestData(DALRequestPackage RequestPackage, out DALErrors Errors)
        {
            if (RequestPackage == null)
            {
                throw new ArgumentNullException("RequestPackage");
            }

            // No errors are added in this method, so Errors is always returned empty.
            Errors = new DALErrors();
            Package Result = new Package();

            // One connection serves every request in the package; the finally block closes it even
            // when a request throws, and the using block disposes the agent afterwards.
            using (DataAgent DataAgent = NewDataAgent())
            {
                DataAgent.OpenConnection();
                try
                {
                    foreach (DALRequest Request in RequestPackage)
                    {
                        // Requests of any other type add nothing to Result, and a null DataRecord
                        // is also left out.
                        if (Request is EventRequest)
                        {
                            // The cast to the concrete Database.Events type throws
                            // InvalidCastException if Events is any other implementation.
                            DataRecord DataRecord = ((FENROBEX.DAL.Database.Events)this.Events).GetEvents(Request as EventRequest, DataAgent);
                            if (DataRecord != null)
                            {
                                Result.Items.Add(DataRecord);
                            }
                        }
                    }
                }
                finally
                {
                    DataAgent.CloseConnection();
                }
            }

            return Result;
        }

        /// <summary>
        /// No measurement data is kept in the server database, so there is no data time span and
        /// nothing to truncate or delete.
        /// </summary>
        protected override TimeSpan? GetDataTimeInDatabase_Internal(DataAgent DataAgent)
        {
            return null;
        }

        protected override void TruncateData(Double Percent, DataAgent DataAgent)
        {
        }

        protected override void TruncateData(TimeSpan TimeToTruncate, DataAgent DataAgent)
        {
        }

        protected override void DeleteData(Int64 StartTime, Int64 EndTime, DataAgent DataAgent)
        {
        }

        #endregion

        #region Private Functions

        private bool CheckDatabaseConnection(string ConnectionString)
        {
            // The result is true only when OpenConnection succeeds; a failure while closing is
            // ignored, an OpenConnectionException gives false, and any other exception propagates.
            using (DataAgent dataAgent = NewDataAgent(ConnectionString))
            {
                try
                {
                    dataAgent.OpenConnection();
                    try
                    {
                        dataAgent.CloseConnection();
                    }
                    catch (DataAgent.CloseConnectionException)
                    {
                        //Ignore exception on trying to close connection
                    }
                    return true;
                }
                catch (DataAgent.OpenConnectionException)
                {
                    return false;
                }
            }
        }
        #endregion

        public override void ShrinkLogger()
        {
            using (DataAgent dataAgent = NewDataAgent())
            {
                // The connection is opened before the try, so a failure to open is not wrapped by
                // the catch below and the close in finally does not run.
                dataAgent.OpenConnection();
                // Each deletion mode is switched on independently; age-based deletion runs first,
                // then the row-count deletion.
                bool IsDeletePeriodicMessagesLog = this.Configuration.GetConfiguration<bool>(ConfigParams.LOGGER_DELETE_BY_TIME_NEEDED),
                     IsDeleteLogsByNumber = this.Configuration.GetConfiguration<bool>(ConfigParams.LOGGER_DELETE_BY_NUMBER_OF_ROWS_NEEDED);

                try
                {
                    if (IsDeletePeriodicMessagesLog)
                    {
                        long DeletePeriodicMessagesMaxMilisecondsOld = this.Configuration.GetConfiguration<long>(ConfigParams.LOGGER_OLDEST_LOGS_ALLOWED);

                        // DateTime ticks are 100 ns, so the configured milliseconds are converted
                        // to ticks before subtracting. For example 600000000 becomes about seven
                        // days.
                        DateTime DeleteOlderThen = new DateTime(DateTime.Now.Ticks - DeletePeriodicMessagesMaxMilisecondsOld * TimeSpan.TicksPerMillisecond);

                        // spDeletePeriodicLogs receives the cutoff time as OldestDataAllowed.
                        StoredProcedure DeletePeriodicLogsStoredProcedure = new StoredProcedure("spDeletePeriodicLogs");
                        DeletePeriodicLogsStoredProcedure.Parameters.AddInputParam("OldestDataAllowed", DeleteOlderThen);

                        dataAgent.ExecuteNonQuery(DeletePeriodicLogsStoredProcedure);
                    }

                    if (IsDeleteLogsByNumber)
                    {
                        int MaxNumberOfDbLogs = this.Configuration.GetConfiguration<int>(ConfigParams.LOGGER_MAX_NUMBER_OF_ROWS);
                        // Each count opens its own connection through GetNumberOfLogRecords,
                        // separate from dataAgent.
                        int NumberOfLogRecords = GetNumberOfLogRecords();
                        while (NumberOfLogRecords > MaxNumberOfDbLogs)
                        {
                            Int32 NumberOfRowsToDelete = MAX_NUMBER_OF_ROWS_TO_DELETE_FROM_SERVER_LOGGER;
                            // The batch is capped at the excess over the limit. With a limit of
                            // 5000 and 7300 rows, the batches are 1000, 1000 and then 300, leaving
                            // 5000.
                            if (NumberOfRowsToDelete > NumberOfLogRecords - MaxNumberOfDbLogs)
                            {
                                NumberOfRowsToDelete = NumberOfLogRecords - MaxNumberOfDbLogs;
                            }
                            StoredProcedure DeleteMessagesStoredProcedure = new StoredProcedure("Log_LogEntries_DELETEROWS");
                            DeleteMessagesStoredProcedure.Parameters.AddInputParam("NumberOfRowsToDelete", NumberOfRowsToDelete);

                            dataAgent.ExecuteNonQuery(DeleteMessagesStoredProcedure);

                            NumberOfLogRecords = GetNumberOfLogRecords();
                        }
                    }


                }
                catch (Exception ex)
                {
                    // Any failure from either deletion branch is rethrown as a general Exception,
                    // with the original kept as InnerException.
                    throw new Exception("Failed to shrink logger data", ex);
                }
                finally
                {
                    dataAgent.CloseConnection();
                }
            }
        }

        public override void DeleteNullRows()
        {
        }

        /// <summary>
        /// Counts Log_Entries rows on a fresh connection; if the reader returns no row, the result
        /// stays 0.
        /// </summary>
        private int GetNumberOfLogRecords()
        {
            int NumberOfLogRecords = 0;

            ScriptQuery NumberOfLogRecordsScriptQuery = new ScriptQuery("SELECT COUNT(ID) FROM Log_Entries AS A");
            using (DataAgent dataAgent = NewDataAgent())
            {
                try
                {
                    dataAgent.OpenConnection();
                    using (System.Data.Common.DbDataReader dataReader = dataAgent.ExecuteReader(NumberOfLogRecordsScriptQuery))
                    {
                        if (dataReader.Read())
                        {
                            NumberOfLogRecords = DataAgent.GetDataReaderValue<int>(dataReader, "");
                        }
                    }
                }
                finally
                {
                    dataAgent.CloseConnection();
                }
            }
            return NumberOfLogRecords;
        }
    }

}
