/*
 * Runs this program's data access against SQLite through System.Data.SQLite by building
 * connections, commands and parameters, and by mapping the server-style maintenance calls onto
 * REINDEX, ANALYZE, VACUUM and a WAL checkpoint. Every command is created on the shared Connection
 * and joined to the shared Trans when one is active, so the begin, commit and rollback overrides
 * decide whether later commands share one transaction. The connection must be opened through
 * PhysicalOpenConnection first; several methods check IsConnectionOpened and IsDisposed before
 * they build a command. Each QueryParameter is turned into an SQLiteParameter by
 * ConvertQueryParameter, and the caller then sets its value. Stored-procedure calls are refused,
 * and the database version is kept as rows of Conf_Configurations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.DataBase.DBFramework.StoredProcedures;
using FENROBEX.Server.DataBase.Data;

namespace FENROBEX.Server.DataBase.DBFramework.DataAgents
{
    /// <summary>
    /// DataAgent concrete implementation for SQLite DataBase
    /// </summary>
    public class SQLiteDataAgent : DataAgent
    {
        /// <summary>
        /// Maintenance timeouts, one per maintenance method below, each handed over through
        /// ExecuteArgs.
        /// </summary>
        private readonly TimeSpan TIMEOUT_FOR_TRUNCATE_LOG = TimeSpan.FromMinutes(30);
        private readonly TimeSpan TIMEOUT_FOR_SHRINK_LOG = TimeSpan.FromMinutes(30);
        private readonly TimeSpan TIMEOUT_FOR_SHRINK_DATABASE = TimeSpan.FromHours(2);
        private readonly TimeSpan TIMEOUT_FOR_REBUILD_ALL_INDEXES = TimeSpan.FromHours(1);
        private readonly TimeSpan TIMEOUT_FOR_REINDEX = TimeSpan.FromHours(1);
        private readonly TimeSpan TIMEOUT_FOR_REINDEX_IF_NEEDED = TimeSpan.FromHours(1);
        private readonly long BYTES_IN_MB = 1048576L; // this is '1024L * 1024L'

        public SQLiteDataAgent(string connectionString) : base(connectionString)
        {
        }

        /// <summary>
        /// Assigned to the connection's DefaultTimeout just before every open.
        /// </summary>
        private const int CONNECTION_TIMEOUT = 10000;

        protected override System.Data.Common.DbConnection GetConnectionInstance(string prmConnectionString)
        {
            // The second argument asks the provider to parse the connection string with the
            // framework's connection-string parser.
            return new System.Data.SQLite.SQLiteConnection(prmConnectionString, true);
        }

        protected override void PhysicalOpenConnection()
        {
            if (Connection == null)
            {
                throw new InvalidOperationException("The connection object is not defined");
            }

            // The cast relies on Connection having come from GetConnectionInstance above; any
            // other DbConnection type would throw InvalidCastException here, outside both catch
            // clauses.
            try
            {
                ((System.Data.SQLite.SQLiteConnection)Connection).DefaultTimeout = CONNECTION_TIMEOUT;
                Connection.Open();
            }
            catch (System.Data.SQLite.SQLiteException exc)
            {
                // The error-number text passed to UnableToOpenConnectionException is left empty.
                string numberInString = string.Empty;
                throw new UnableToOpenConnectionException(ConnectionString, numberInString, exc);
            }
            catch (System.InvalidOperationException exc)
            {
                throw new InvalidConnectionStringException(Connection.ConnectionString, exc);
            }
        }

        protected override void PhysicalCloseConnection()
        {
            if (Connection == null)
            {
                throw new InvalidOperationException("The connection object is not defined");
            }

            try
            {
                Connection.Close();
            }
            catch (System.Data.SQLite.SQLiteException exc)
            {
                throw new CloseConnectionException(Connection.ConnectionString, exc);
            }
        }

        protected override void PhysicalBeginTransaction()
        {
            try
            {
                // A begin while Trans is already set does nothing, so nested begins keep every
                // command on the first transaction until it is committed or rolled back.
                if (Trans == null)
                {
                    Trans = Connection.BeginTransaction();
                }
            }
            catch (System.InvalidOperationException exc)
            {
                throw new BeginTransactionException(DatabaseName, DataSourceName, exc);
            }
        }

        protected override void PhysicalBeginTransaction(IsolationLevel isolationLevel)
        {
            try
            {
                if (Trans == null)
                {
                    // Same reuse rule as the overload above; the isolation level only applies when
                    // a new transaction is actually started.
                    Trans = Connection.BeginTransaction(isolationLevel);
                }
            }
            catch (System.InvalidOperationException exc)
            {
                throw new BeginTransactionException(DatabaseName, DataSourceName, exc);
            }
        }

        protected override void PhysicalCommitTransaction()
        {
            try
            {
                // Committing with no active transaction does nothing and raises no error.
                if (Trans != null)
                {
                    // Trans is set to null once disposed, so a later begin on this agent (the
                    // next creation script) starts a new transaction.
                    Trans.Commit();
                    Trans.Dispose();
                    Trans = null;
                }
            }
            catch (System.InvalidOperationException exc)
            {
                throw new InvalidTransactionStateException(DatabaseName, DataSourceName, "The transaction has already been committed or rolled back.", exc);
            }
            catch (Exception exc)
            {
                throw new CommitTransactionException(DatabaseName, DataSourceName, exc);
            }
        }

        protected override void PhysicalRollbackTransaction()
        {
            try
            {
                // As with commit, a rollback with no active transaction is a no-op, and Trans goes
                // back to null only after a successful rollback and dispose.
                if (Trans != null)
                {
                    Trans.Rollback();
                    Trans.Dispose();
                    Trans = null;
                }
            }
            catch (System.InvalidOperationException exc)
            {
                throw new InvalidTransactionStateException(DatabaseName, DataSourceName, "The transaction has already been committed or rolled back.", exc);
            }
            catch (Exception exc)
            {
                throw new RollbackTransactionException(DatabaseName, DataSourceName, exc);
            }
        }

        protected override int InternalExecuteNonQuery(IWriteQuery prmQuery, TimeSpan Timeout)
        {
            // Guards run before any command is built, so a closed or disposed agent fails without
            // touching the database.
            if (IsDisposed)
            {
                throw new ObjectDisposedException(ToString());
            }
            if (!IsConnectionOpened)
            {
                throw new ConnectionNotOpenedException(ConnectionString);
            }

            using (System.Data.SQLite.SQLiteCommand command = new System.Data.SQLite.SQLiteCommand(Connection as System.Data.SQLite.SQLiteConnection))
            {
                // When Trans is null the command runs outside any explicit transaction, so SQLite
                // commits each statement on its own.
                command.Transaction = Trans as System.Data.SQLite.SQLiteTransaction;
                // The timeout is cut to whole seconds; for example 90.7 seconds becomes 90, and
                // anything under one second becomes 0.
                command.CommandTimeout = (int)Timeout.TotalSeconds;

                try
                {
                    // Query text and parameters are taken from the query object; the returned
                    // count is whatever ExecuteNonQuery reports for the statement.
                    command.CommandText = prmQuery.GetQuery();

                    // ConvertQueryParameter sets only name, type and size, so the value has to be
                    // copied here for each parameter.
                    foreach (QueryParameter qParam in prmQuery.Parameters)
                    {
                        System.Data.SQLite.SQLiteParameter prm = ConvertQueryParameter(qParam);
                        prm.Value = qParam.Value;
                        command.Parameters.Add(prm);
                    }

                    return command.ExecuteNonQuery();
                }
                catch (System.Data.SqlClient.SqlException exc)
                {
                    throw new CouldNotRunStoredProcedureException(DatabaseName, DataSourceName, null, string.Empty, exc);
                }
            }
        }

        /// <summary>
        /// Runs each script of the list in order on one reused command, either once with scalar
        /// parameters, once without parameters, or once per row of list-valued parameters.
        /// </summary>
        protected override void InternalExecuteNonQuery(List<ScriptQuery> prmQueryList, TimeSpan Timeout)
        {
            using (System.Data.SQLite.SQLiteCommand command = new System.Data.SQLite.SQLiteCommand(Connection as System.Data.SQLite.SQLiteConnection))
            {
                command.Transaction = Trans as System.Data.SQLite.SQLiteTransaction;
                command.CommandTimeout = (int)Timeout.TotalSeconds;

                foreach (ScriptQuery query in prmQueryList)
                {
                    command.CommandText = query.GetQuery();

                    // Parameters stay on the command between scripts unless cleared, so each
                    // parameterized branch below clears them after running.
                    if (query.Parameters.Count > 0)
                    {
                        QueryParameter firstParam = query.Parameters.First<QueryParameter>();
                        // Only the first parameter decides whether the script is run once per row
                        // of list values.
                        if (firstParam.HasMultiValues)
                        {
                            System.Collections.Generic.List<System.Collections.IList> valueList =
                                new System.Collections.Generic.List<System.Collections.IList>();
                            System.Collections.Generic.List<System.Data.SQLite.SQLiteParameter> singleParamList =
                                new System.Collections.Generic.List<System.Data.SQLite.SQLiteParameter>();

                            // List-valued parameters are added to the command at once, while
                            // scalar ones are held back, so indexes 0 to numberOfValues-1 of
                            // command.Parameters line up with valueList.
                            foreach (QueryParameter qParam in query.Parameters)
                            {
                                System.Data.SQLite.SQLiteParameter prm = ConvertQueryParameter(qParam);

                                System.Collections.IList iList = qParam.Value as System.Collections.IList;
                                if (iList != null)
                                {
                                    valueList.Add(iList);
                                    command.Parameters.Add(prm);
                                }
                                else
                                {
                                    prm.Value = qParam.Value;
                                    singleParamList.Add(prm);
                                }
                            }

                            // Scalar parameters go after all list-valued ones and keep the single
                            // value set above for every row.
                            foreach (System.Data.SQLite.SQLiteParameter prm in singleParamList)
                            {
                                command.Parameters.Add(prm);
                            }

                            // The statement is prepared once and then run once for each set of
                            // values.
                            command.Prepare();

                            int numberOfValues = valueList.Count;
                            // The row count comes from the first parameter only; each list in
                            // valueList must hold at least that many items or the indexer below
                            // throws.
                            int valuesCount = firstParam.ValueCount;
                            for (int jj = 0; jj < valuesCount; jj++)
                            {
                                for (int ii = 0; ii < numberOfValues; ii++)
                                {
                                    // Worked example: parameters A=[1,2,3], B="x", C=["a","b","c"]
                                    // give Parameters [A,C,B] and valueList [A list, C list]; row
                                    // jj=1 sets A=2, C="b", B stays "x", and three executions run
                                    // in total.
                                    command.Parameters[ii].Value = valueList[ii][jj];
                                }
                                command.ExecuteNonQuery();
                            }
                            command.Parameters.Clear();
                        }
                        else
                        {
                            // Plain case: every parameter carries one value and the script runs
                            // once.
                            foreach (QueryParameter qParam in query.Parameters)
                            {
                                System.Data.SQLite.SQLiteParameter prm = ConvertQueryParameter(qParam);
                                prm.Value = qParam.Value;
                                command.Parameters.Add(prm);
                            }
                            command.ExecuteNonQuery();
                            command.Parameters.Clear();
                        }
                    }
                    else
                    {
                        // A script with no parameters runs once as it stands.
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Returns a reader over the results of a single query; no timeout is set on this command.
        /// </summary>
        protected override System.Data.Common.DbDataReader InternalExecuteReader(IReadQuery prmQuery, DataAgent.ReaderBehavior prmReaderBehavior, TimeSpan Timeout)
        {
            System.Data.Common.DbDataReader reader = null;

            using (System.Data.SQLite.SQLiteCommand command = new System.Data.SQLite.SQLiteCommand(Connection as System.Data.SQLite.SQLiteConnection))
            {
                command.Transaction = Trans as System.Data.SQLite.SQLiteTransaction;
                command.CommandText = prmQuery.GetQuery();

                foreach (QueryParameter qParam in prmQuery.Parameters)
                {
                    System.Data.SQLite.SQLiteParameter prm = ConvertQueryParameter(qParam);
                    prm.Value = qParam.Value;
                    command.Parameters.Add(prm);
                }

                reader = command.ExecuteReader();
            }

            return reader;
        }

        /// <summary>
        /// Runs the scripts in order and returns a reader only for the last script; all earlier
        /// ones run as non-queries on the same command and transaction.
        /// </summary>
        protected override System.Data.Common.DbDataReader InternalExecuteReader(System.Collections.Generic.List<ScriptQuery> prmQueryList)
        {
            System.Data.Common.DbDataReader reader = null;

            // One-based position of the current script, compared with the list size to spot the
            // last script.
            int queryCounter = 1;
            int queryListCount = prmQueryList.Count;
            using (System.Data.SQLite.SQLiteCommand command = new System.Data.SQLite.SQLiteCommand(Connection as System.Data.SQLite.SQLiteConnection))
            {
                command.Transaction = Trans as System.Data.SQLite.SQLiteTransaction;

                foreach (ScriptQuery query in prmQueryList)
                {
                    command.CommandText = query.GetQuery();

                    if (query.Parameters.Count > 0)
                    {
                        QueryParameter firstParam = query.Parameters.First<QueryParameter>();
                        // The multi-value branch matches the one in InternalExecuteNonQuery and
                        // never opens a reader, so a list whose last script takes list values
                        // returns null.
                        if (firstParam.HasMultiValues)
                        {
                            System.Collections.Generic.List<System.Collections.IList> valueList =
                                new System.Collections.Generic.List<System.Collections.IList>();
                            System.Collections.Generic.List<System.Data.SQLite.SQLiteParameter> singleParamList =
                                new System.Collections.Generic.List<System.Data.SQLite.SQLiteParameter>();

                            foreach (QueryParameter qParam in query.Parameters)
                            {
                                System.Data.SQLite.SQLiteParameter prm = ConvertQueryParameter(qParam);

                                System.Collections.IList iList = qParam.Value as System.Collections.IList;
                                if (iList != null)
                                {
                                    valueList.Add(iList);
                                    command.Parameters.Add(prm);
                                }
                                else
                                {
                                    prm.Value = qParam.Value;
                                    singleParamList.Add(prm);
                                }
                            }

                            foreach (System.Data.SQLite.SQLiteParameter prm in singleParamList)
                            {
                                command.Parameters.Add(prm);
                            }

                            command.Prepare();

                            int numberOfValues = valueList.Count;
                            int valuesCount = firstParam.ValueCount;
                            for (int jj = 0; jj < valuesCount; jj++)
                            {
                                for (int ii = 0; ii < numberOfValues; ii++)
                                {
                                    command.Parameters[ii].Value = valueList[ii][jj];
                                }
                                command.ExecuteNonQuery();
                            }
                            command.Parameters.Clear();
                        }
                        else
                        {
                            foreach (QueryParameter qParam in query.Parameters)
                            {
                                System.Data.SQLite.SQLiteParameter prm = ConvertQueryParameter(qParam);
                                prm.Value = qParam.Value;
                                command.Parameters.Add(prm);
                            }
                            // Example with three scripts: counters 1 and 2 run as non-queries, and
                            // counter 3 equals the count, so its reader is returned.
                            if (queryCounter == queryListCount)
                            {
                                reader = command.ExecuteReader();
                            }
                            else
                            {
                                command.ExecuteNonQuery();
                            }
                            command.Parameters.Clear();
                        }
                    }
                    else
                    {
                        // An empty list never enters the loop and returns null.
                        if (queryCounter == queryListCount)
                        {
                            reader = command.ExecuteReader();
                        }
                        else
                        {
                            command.ExecuteNonQuery();
                        }
                    }
                    queryCounter++;
                }
            }
            return reader;
        }

        /// <summary>
        /// Runs every script on its own command, with no transaction set, and picks readers by the
        /// first letter of the script text.
        /// </summary>
        protected override System.Data.Common.DbDataReader InternalExecuteReaderInMiddle(System.Collections.Generic.List<ScriptQuery> prmQueryList)
        {
            System.Data.Common.DbDataReader reader = null;

            foreach (ScriptQuery query in prmQueryList)
            {
                using (System.Data.SQLite.SQLiteCommand command = new System.Data.SQLite.SQLiteCommand(Connection as System.Data.SQLite.SQLiteConnection))
                {
                    command.CommandText = query.GetQuery();

                    foreach (QueryParameter qParam in query.Parameters)
                    {
                        System.Data.SQLite.SQLiteParameter prm = ConvertQueryParameter(qParam);
                        prm.Value = qParam.Value;
                        command.Parameters.Add(prm);
                    }

                    // The test is case-sensitive and looks only at the first character, so a text
                    // starting with lowercase "select" or with a blank runs as a non-query.
                    if (command.CommandText.StartsWith("S"))
                    {
                        // When several scripts start with S, each new reader replaces the one kept
                        // before, so the reader from the last of them is returned.
                        reader = command.ExecuteReader();
                    }
                    else
                    {
                        command.ExecuteNonQuery();
                    }

                }
            }
            // Null when no script text starts with S.
            return reader;
        }

        /// <summary>
        /// Returns the first column of the first row, with database NULL turned into a C# null.
        /// </summary>
        protected override object InternalGetValue(IReadQuery prmQuery)
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(ToString());
            }
            if (!IsConnectionOpened)
            {
                throw new ConnectionNotOpenedException(ConnectionString);
            }

            using (System.Data.SQLite.SQLiteCommand command = new System.Data.SQLite.SQLiteCommand(Connection as System.Data.SQLite.SQLiteConnection))
            {
                command.Transaction = Trans as System.Data.SQLite.SQLiteTransaction;
                command.CommandText = prmQuery.GetQuery();

                foreach (QueryParameter qParam in prmQuery.Parameters)
                {
                    System.Data.SQLite.SQLiteParameter prm = ConvertQueryParameter(qParam);
                    prm.Value = qParam.Value;
                    command.Parameters.Add(prm);
                }

                try
                {
                    object value = command.ExecuteScalar();
                    // ExecuteScalar also yields null when there are no rows, so callers cannot
                    // tell an empty result from a NULL value.
                    return (value is DBNull) ? null : value;
                }
                catch (System.Data.SQLite.SQLiteException exc)
                {
                    throw new CouldNotRunQueryException(DatabaseName, DataSourceName, prmQuery, string.Empty, exc);
                }
            }
        }

        /// <summary>
        /// SQLite has no stored procedures; the SQLite DALs send all their statements as queries.
        /// </summary>
        protected override int InternalExecuteNonQuery(StoredProcedure prmStoredProcedure, TimeSpan Timeout)
        {
            throw new NotSupportedException("SQLite has no stored procedures: " + prmStoredProcedure.ProcName);
        }

        protected override System.Data.Common.DbDataReader InternalExecuteReader(StoredProcedure prmStoredProcedure, DataAgent.ReaderBehavior prmReaderBehavior, TimeSpan Timeout)
        {
            throw new NotSupportedException("SQLite has no stored procedures: " + prmStoredProcedure.ProcName);
        }

        /// <summary>
        /// Runs an insert and reads the rowid of the inserted row through last_insert_rowid().
        /// </summary>
        protected override int InternalExecuteNonQuery(InsertQuery prmQuery, TimeSpan Timeout, out int? prmIdentity)
        {
            // Runs the insert through the single-query path above, which also checks the disposed
            // and opened state.
            int result = InternalExecuteNonQuery((IWriteQuery)prmQuery, Timeout);

            // last_insert_rowid() reads the rowid of the latest insert on this same connection, so
            // it must run right after the insert on the same Connection.
            using (System.Data.SQLite.SQLiteCommand command = new System.Data.SQLite.SQLiteCommand("SELECT last_insert_rowid()", Connection as System.Data.SQLite.SQLiteConnection))
            {
                command.Transaction = Trans as System.Data.SQLite.SQLiteTransaction;
                // The rowid is a 64-bit value; Convert.ToInt32 throws OverflowException once it is
                // above Int32.MaxValue.
                prmIdentity = Convert.ToInt32(command.ExecuteScalar());
            }
            return result;
        }

        /// <summary>
        /// Runs a script list in order. Each entry whose text equals BULK_INSERT_STR inserts the
        /// rows of the next BulkInfo in bulkInfoList into its destination table, one
        /// parameterized INSERT per row on the current transaction.
        /// </summary>
        protected override void InternalExecuteWithBulk(List<ScriptQuery> prmQueryList, TimeSpan Timeout, List<BulkInfo> bulkInfoList)
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(ToString());
            }
            if (!IsConnectionOpened)
            {
                throw new ConnectionNotOpenedException(ConnectionString);
            }

            // Index into bulkInfoList; every marker entry consumes the next BulkInfo, so the
            // markers and the list must match in number and order.
            int bulkCount = 0;
            foreach (ScriptQuery query in prmQueryList)
            {
                // Ordinary scripts go one at a time through the list runner above, so the order of
                // scripts and bulk inserts is kept.
                if (query.GetQuery() != BULK_INSERT_STR)
                {
                    InternalExecuteNonQuery(new List<ScriptQuery>() { query }, Timeout);
                    continue;
                }

                // Example: scripts [Q1, marker, Q2, marker] with bulkInfoList [B0, B1] run Q1,
                // insert B0, run Q2, then insert B1; a third marker would throw
                // ArgumentOutOfRangeException.
                BulkInfo bulkInfo = bulkInfoList[bulkCount];
                bulkCount++;
                using (System.Data.SQLite.SQLiteCommand command = new System.Data.SQLite.SQLiteCommand(Connection as System.Data.SQLite.SQLiteConnection))
                {
                    command.Transaction = Trans as System.Data.SQLite.SQLiteTransaction;
                    command.CommandTimeout = (int)Timeout.TotalSeconds;
                    // Placeholders are numbered by column position: columns [Id, Name] of table T
                    // give INSERT INTO T (Id,Name) VALUES (@p0,@p1).
                    command.CommandText = string.Format("INSERT INTO {0} ({1}) VALUES ({2})", bulkInfo.DestinationTable,
                        string.Join(",", bulkInfo.ColumnNamesList), string.Join(",", bulkInfo.ColumnNamesList.Select((c, i) => "@p" + i)));
                    // A source table with no rows issues no insert for that marker.
                    foreach (DataRow row in bulkInfo.SourceDataTable.Rows)
                    {
                        // Parameters are rebuilt for each row, with values read from the row by
                        // column name, so each listed column must exist in SourceDataTable.
                        command.Parameters.Clear();
                        for (int i = 0; i < bulkInfo.ColumnNamesList.Count; i++)
                        {
                            // AddWithValue infers each parameter type from the cell value, and
                            // DBNull cells insert NULL.
                            command.Parameters.AddWithValue("@p" + i, row[bulkInfo.ColumnNamesList[i]]);
                        }
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        public override void ReIndex(string prmTableName)
        {
            ExecuteArgs executeArgs = new ExecuteArgs() { Timeout = TIMEOUT_FOR_REINDEX };
            // The table name is appended to the REINDEX text as given.
            this.ExecuteNonQueryWithoutTransaction(new ScriptQuery("REINDEX " + prmTableName), executeArgs);
        }

        /// <summary>
        /// SQLite indexes need rebuilding only after a collation change; what goes stale is the
        /// query planner's statistics, which ANALYZE refreshes.
        /// </summary>
        public override void ReindexIfNeeded()
        {
            ExecuteArgs executeArgs = new ExecuteArgs() { Timeout = TIMEOUT_FOR_REINDEX_IF_NEEDED };
            this.ExecuteNonQueryWithoutTransaction(new ScriptQuery("ANALYZE"), executeArgs);
        }

        public override void RebuildAllIndexes()
        {
            ExecuteArgs executeArgs = new ExecuteArgs() { Timeout = TIMEOUT_FOR_REBUILD_ALL_INDEXES };
            // REINDEX without a name rebuilds every index in the database.
            this.ExecuteNonQueryWithoutTransaction(new ScriptQuery("REINDEX"), executeArgs);
        }

        /// <summary>
        /// Copies the write-ahead log back into the database file and empties it. In the default
        /// rollback-journal mode there is no log to truncate and the pragma does nothing.
        /// </summary>
        public override void TruncateLog()
        {
            ExecuteArgs executeArgs = new ExecuteArgs() { Timeout = TIMEOUT_FOR_TRUNCATE_LOG };
            this.ExecuteNonQueryWithoutTransaction(new ScriptQuery("PRAGMA wal_checkpoint(TRUNCATE)"), executeArgs);
        }

        public override void ShrinkLog()
        {
            ExecuteArgs executeArgs = new ExecuteArgs() { Timeout = TIMEOUT_FOR_SHRINK_LOG };
            // Runs the same checkpoint as TruncateLog; only the timeout constant differs.
            this.ExecuteNonQueryWithoutTransaction(new ScriptQuery("PRAGMA wal_checkpoint(TRUNCATE)"), executeArgs);
        }

        /// <summary>
        /// VACUUM rebuilds the database file without its free pages.
        /// </summary>
        public override void ShrinkDatabase()
        {
            ExecuteArgs executeArgs = new ExecuteArgs() { Timeout = TIMEOUT_FOR_SHRINK_DATABASE };
            // SQLite refuses VACUUM inside an open transaction, so it goes through the
            // no-transaction path.
            this.ExecuteNonQueryWithoutTransaction(new ScriptQuery("VACUUM"), executeArgs);
        }

        /// <summary>
        /// The provider list names SQL Server editions only, so SQLite reports Unknown.
        /// </summary>
        public override DataAgent.DatabaseProviderVersion GetDataProviderVersion()
        {
            return DataAgent.DatabaseProviderVersion.Unknown;
        }

        /// <summary>
        /// Free bytes on the drive that holds the database file.
        /// </summary>
        public override long GetDiskFreeSpace()
        {
            try
            {
                // Worked example: Data Source "data\app.db" with the current directory D:\srv
                // resolves to D:\srv\data\app.db, whose root is D:\, and that drive's free space
                // is returned.
                string fileName = new System.Data.SQLite.SQLiteConnectionStringBuilder(ConnectionString).DataSource;
                string root = System.IO.Path.GetPathRoot(System.IO.Path.GetFullPath(fileName));
                return new System.IO.DriveInfo(root).AvailableFreeSpace;
            }
            catch (Exception exc)
            {
                throw new GetDiskFreeSpaceException(DatabaseName, DataSourceName, null, exc);
            }
        }

        /// <summary>
        /// Marks every earlier STD_DB_VERSION row invalid, then adds one valid row holding the new
        /// version text and the given ticks as its timestamp.
        /// </summary>
        public override void SetDatabaseVersion(Version ver, long currUTCDateTimeTicks)
        {
            string verStr = ver.ToString();
            System.Collections.Generic.List<string> queries = new System.Collections.Generic.List<string>();
            string insertQuery = "UPDATE Conf_Configurations SET IsValid = 0 WHERE ConfName = 'STD_DB_VERSION'";
            queries.Add(insertQuery);
            // insertQuery now holds the second statement, so the equality test below matches only
            // the INSERT and the UPDATE runs with no parameters.
            insertQuery = "INSERT INTO Conf_Configurations (ConfName,ConfType,ConfValue,TimeStamp,IsValid) VALUES ('STD_DB_VERSION','STRING',@ConfValue,@TimeStamp,1)";
            queries.Add(insertQuery);
            using (System.Data.SQLite.SQLiteCommand command = new System.Data.SQLite.SQLiteCommand(Connection as System.Data.SQLite.SQLiteConnection))
            {
                // Both statements join the active transaction if there is one, so a rollback
                // undoes the invalidation and the insert together.
                command.Transaction = Trans as System.Data.SQLite.SQLiteTransaction;
                foreach (string query in queries)
                {
                    command.CommandText = query;
                    if (query == insertQuery)
                    {
                        command.Parameters.AddWithValue("@ConfValue", verStr);
                        command.Parameters.AddWithValue("@TimeStamp", currUTCDateTimeTicks);
                    }
                    command.ExecuteNonQuery();
                }
            }
        }

        public override System.Version GetDatabaseVersion()
        {
            System.Version ver = null;
            // The inner query finds the newest timestamp among valid STD_DB_VERSION rows, and the
            // join fetches the ConfValue of the valid row with that timestamp.
            string query = "SELECT ConfValue FROM Conf_Configurations C1 INNER JOIN (SELECT ConfName, MAX(TimeStamp) AS MaxTimeStamp FROM Conf_Configurations WHERE ConfName = 'STD_DB_VERSION' AND IsValid = 1 GROUP BY ConfName, ConfType) C2 ON C1.TimeStamp = C2.MaxTimeStamp AND C1.ConfName = C2.ConfName WHERE IsValid = 1";
            try
            {
                using (System.Data.SQLite.SQLiteCommand command = new System.Data.SQLite.SQLiteCommand(Connection as System.Data.SQLite.SQLiteConnection))
                {
                    command.Transaction = Trans as System.Data.SQLite.SQLiteTransaction;
                    command.CommandText = query;

                    using (System.Data.Common.DbDataReader dr = command.ExecuteReader())
                    {
                        // If several valid rows share that timestamp, the value read last wins.
                        while (dr.Read())
                        {
                            // Version parsing throws on text it cannot parse, and the catch below
                            // turns that into null.
                            ver = new System.Version(dr.GetString(0));
                        }
                    }
                }
            }
            catch
            {
                return null;
            }
            return ver;
        }

        public override DataAgent.DBStatus GetDatabaseStatus()
        {
            // Returns DatabaseOnline every time; nothing is queried.
            return DataAgent.DBStatus.DatabaseOnline;
        }

        /// <summary>
        /// Maps a QueryParameter to an SQLiteParameter with name, type and, for strings, size; the
        /// value is not set here, so callers assign it afterwards.
        /// </summary>
        public static System.Data.SQLite.SQLiteParameter ConvertQueryParameter(QueryParameter qParam)
        {
            System.Data.DbType dbType;

            switch (qParam.DataType)
            {
                case DBDataType.Byte:
                    dbType = System.Data.DbType.Byte;
                    break;
                case DBDataType.Integer:
                    dbType = System.Data.DbType.Int32;
                    break;
                case DBDataType.Long:
                    dbType = System.Data.DbType.Int64;
                    break;
                case DBDataType.String:
                    dbType = System.Data.DbType.String;
                    break;
                // Real, Float and Double all map to DbType.Double.
                case DBDataType.Real:
                    dbType = System.Data.DbType.Double;
                    break;
                case DBDataType.Float:
                    dbType = System.Data.DbType.Double;
                    break;
                case DBDataType.Double:
                    dbType = System.Data.DbType.Double;
                    break;
                case DBDataType.DateTime:
                    dbType = System.Data.DbType.DateTime;
                    break;
                case DBDataType.Boolean:
                    dbType = System.Data.DbType.Boolean;
                    break;
                case DBDataType.ByteArray:
                    dbType = System.Data.DbType.Binary;
                    break;
                case DBDataType.Decimal:
                    dbType = System.Data.DbType.Decimal;
                    break;
                // Any DBDataType not listed above throws NotSupportedException before a parameter
                // is created.
                default:
                    throw new NotSupportedException("The type " + qParam.DBDataTypeStr.ToString() + " is not suported in the SPParameter class as part of the DBDataType enum.");
            }

            System.Data.SQLite.SQLiteParameter prm;
            // The size from QueryParameter is passed on only for strings; other types use the
            // provider's default size.
            if (dbType != System.Data.DbType.String)
            {
                prm = new System.Data.SQLite.SQLiteParameter(qParam.ParameterName, dbType);
            }
            else
            {
                prm = new System.Data.SQLite.SQLiteParameter(qParam.ParameterName, dbType, qParam.Size);
            }
            // Every parameter is built as input-only and marked not nullable.
            prm.Direction = ParameterDirection.Input;
            prm.IsNullable = false;

            return prm;
        }

        /// <summary>
        /// Opens the agent's connection, clears the provider's pool for that connection's string,
        /// and disposes the connection when the using block ends.
        /// </summary>
        public void ClearPool()
        {
            using (System.Data.SQLite.SQLiteConnection conn = Connection as System.Data.SQLite.SQLiteConnection)
            {
                conn.Open();
                System.Data.SQLite.SQLiteConnection.ClearPool(conn);
            }
        }
    }

}
