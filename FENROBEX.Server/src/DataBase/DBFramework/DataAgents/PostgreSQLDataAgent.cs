/*
 * Implements the PostgreSQL data agent on top of Npgsql. The base DataAgent class calls the
 * protected Physical* and Internal* overrides to open and close the connection, run transactions,
 * and execute queries, scripts and stored procedures. The agent holds one connection and at most
 * one transaction (Trans), and most commands built here are attached to both, so work issued
 * between a begin and a commit or rollback shares that transaction. Framework parameters pass
 * through ConvertQueryParameter and ConverToNpgDBType, which map DBDataType to NpgsqlDbType and
 * turn null into DBNull. The public maintenance and status methods issue fixed PostgreSQL
 * statements, and GetDatabaseStatus checks pg_database through a second agent connected to the
 * postgres database.
 */
using NpgsqlTypes;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.DataBase.DBFramework.StoredProcedures;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Data.Common;
using FENROBEX.Server.DataBase.Data;
using Npgsql;

namespace FENROBEX.Server.DataBase.DBFramework.DataAgents
{
	/// <summary>
	/// Agent to access PostgreSQL databases
	/// </summary>
	public class PostgreSQLDataAgent : DataAgent
	{
        private const int CONNECTION_TIMEOUT = 10000; //10 seconds
        /// <summary>
        /// Timeout by default for Truncating the SQL Server Log, it is set to 30 minutes
        /// </summary>
        private readonly TimeSpan TIMEOUT_FOR_TRUNCATE_LOG = TimeSpan.FromMinutes(30);
        /// <summary>
        /// Timeout by default for Shrinking the SQL Server Log, it is se to 30 minutes
        /// </summary>
        private readonly TimeSpan TIMEOUT_FOR_SHRINK_LOG = TimeSpan.FromMinutes(30);
        /// <summary>
        /// Timeout by default for Shrinking the SQL Server Database, it is set to 2 hours
        /// </summary>
        private readonly TimeSpan TIMEOUT_FOR_SHRINK_DATABASE = TimeSpan.FromHours(2);
        /// <summary>
        /// Timeout by default for Rebuilding All Indexes, it is set to 1 hour
        /// </summary>
        private readonly TimeSpan TIMEOUT_FOR_REBUILD_ALL_INDEXES = TimeSpan.FromHours(1);
        /// <summary>
        /// Timeout by default for Re-Indexing a Table, it is set to 1 hour
        /// </summary>
        private readonly TimeSpan TIMEOUT_FOR_REINDEX = TimeSpan.FromHours(1);
        /// <summary>
        /// Timeout by default for Re-Indexing a Table if it is needed, it is set to 1 hour
        /// </summary>
        private readonly TimeSpan TIMEOUT_FOR_REINDEX_IF_NEEDED = TimeSpan.FromHours(1);

        /// <summary>
        /// 1048576 is 1024 × 1024, the number of bytes in one mebibyte.
        /// </summary>
        private readonly long BYTES_IN_MB = 1048576L;

		/// <summary>
		/// Default constructor. It receives a connection string
		/// </summary>
		/// <param name="connectionString">Full connection string to access a PostgreSQL database</param>
		public PostgreSQLDataAgent(string connectionString)
			: base(connectionString)
		{
		}

		#region Internal methods
		
		/// <summary>
		/// Creates a connection instance
		/// </summary>
		/// <param name="prmConnectionString">Connection string</param>
		/// <returns>Return a connection instance.</returns>
		protected override DbConnection GetConnectionInstance(string prmConnectionString)
		{
			// The agent's Connection is therefore an NpgsqlConnection, which the Internal* methods
			// below cast back with 'as NpgsqlConnection' when they build commands.
			return new NpgsqlConnection(prmConnectionString);
		}

		/// <summary>
		/// Opens the database connection
		/// </summary>
		/// <exception cref="System.InvalidOperationException">Raised if the connection object has not been defined</exception>
		/// <exception cref="DataAgent.UnableToOpenConnectionException">Raised if the connection could not be opened</exception>
		/// <exception cref="DataAgent.InvalidConnectionStringException">Raised if the connection string has wrong format, is incorrect or incomplete</exception>
		protected override void PhysicalOpenConnection()
		{
			// A missing connection object fails at once. Both kinds of open failure are rewrapped:
			// an NpgsqlException becomes UnableToOpenConnectionException and an
			// InvalidOperationException becomes InvalidConnectionStringException.
			if (Connection == null) { throw new InvalidOperationException("The connection object is not defined"); }

			try
			{
					Connection.Open();
			}
			catch (NpgsqlException npge)
			{
				// The timeout text passed to the exception is always empty in this agent.
				string timeoutStr = string.Empty;

				throw new UnableToOpenConnectionException(ConnectionString, timeoutStr, npge);
			} 
			catch (InvalidOperationException ioe)
			{
				throw new InvalidConnectionStringException(Connection.ConnectionString, ioe);
			}
		}

		/// <summary>
		/// Closes the database connection
		/// </summary>
		protected override void PhysicalCloseConnection()
		{
			// Only NpgsqlException from Close is wrapped, as CloseConnectionException. A null
			// Connection throws before any close is tried.
			if (Connection == null) { throw new InvalidOperationException("The connection object is not defined"); }

			try
			{
				Connection.Close();
			}
			catch (NpgsqlException npg)
			{
				throw new CloseConnectionException(Connection.ConnectionString, npg);
			}
		}

		/// <summary>
		/// Begins a database transaction
		/// </summary>
		/// <exception cref="DataAgent.BeginTransactionException">
		/// Raised if the new transaction could not be started
		/// </exception>
		protected override void PhysicalBeginTransaction()
		{
			try
			{
				// Begin does nothing while Trans is already set. A second begin before commit or
				// rollback therefore joins the open transaction instead of failing. The
				// isolation-level overload below behaves the same way and then ignores its
				// argument.
				if (Trans == null) { Trans = this.Connection.BeginTransaction(); }
			}
			catch (InvalidOperationException ioe)
			{
				throw new BeginTransactionException(DatabaseName, DataSourceName, ioe);
			}
		}

		/// <summary>
		/// Begins a database transaction with the specified isolationLevel
		/// </summary>
		/// <param name="isolationLevel">Specifies the isolation level for the transaction</param>
		/// <exception cref="DataAgent.BeginTransactionException">Raised if 
		/// the transaction could not be started</exception>
		protected override void PhysicalBeginTransaction(IsolationLevel isolationLevel)
		{
			try
			{
				if (Trans == null) { Trans = this.Connection.BeginTransaction(isolationLevel); }
			}
			catch (InvalidOperationException ioe)
			{
				throw new BeginTransactionException(DatabaseName, DataSourceName, ioe);
			}
		}

		

		/// <summary>
		/// Commits the database transaction
		/// </summary>
		/// <exception cref="DataAgent.InvalidTransactionStateException">
		/// Raised if the parallel transaction has already been committed or rolled back.
		/// </exception>
		/// <exception cref="DataAgent.CommitTransactionException">
		/// Raised if a generic exception has been raised
		/// </exception>
		protected override void PhysicalCommitTransaction()
		{
			try
			{
				// Commit with no open transaction does nothing. If Commit throws, the catch blocks
				// run before Dispose and the reset, so Trans keeps the failed transaction object.
				// The InvalidOperationException catch must stay above the general Exception catch
				// so it is matched first.
				if (Trans != null)
				{
					Trans.Commit();
					// Trans is disposed and set to null, so a later begin call starts a new
					// transaction.
					Trans.Dispose();
					Trans = null;
				}
			}
			catch (InvalidOperationException ioe)
			{
				//The transaction has already been committed or rolled back.
				throw new InvalidTransactionStateException(DatabaseName, DataSourceName,
						 "The transaction has already been committed or rolled back.", ioe);
			}
			catch (Exception e)
			{
				throw new CommitTransactionException(DatabaseName, DataSourceName, e);
			}
		}

		/// <summary>
		/// Rollbacks the database transaction
		/// </summary>
		/// <exception cref="DataAgent.InvalidTransactionStateException">
		/// Raised if the parallel transaction has already been committed or rolled back.
		/// </exception>
		/// <exception cref="DataAgent.RollbackTransactionException">
		/// Raised if a generic exception has been raised
		/// </exception>
		protected override void PhysicalRollbackTransaction()
		{
			try
			{
				// As with commit, a missing transaction is a no-op, and a failing Rollback leaves
				// Trans set.
				if (Trans != null)
				{
					Trans.Rollback();
					// As with commit, Trans is set to null after it is disposed.
					Trans.Dispose();
					Trans = null;
				}
			}
			catch (InvalidOperationException ioe)
			{
				//The transaction has already been committed or rolled back.
				throw new InvalidTransactionStateException(DatabaseName, DataSourceName,
						 "The transaction has already been committed or rolled back.", ioe);
			}
			catch (Exception e)
			{
				throw new RollbackTransactionException(DatabaseName, DataSourceName, e);
			}
		}
		#endregion

		/// <summary>
		/// Returns a scalar value according with the specified query. 
		/// </summary>
		/// <param name="prmQuery">Query</param>
		/// <returns>Returns an scalar value</returns>
		protected override object InternalGetValue(IReadQuery prmQuery)
		{
			// Both guards run before the query is built. A disposed agent throws
			// ObjectDisposedException, and a closed connection throws
			// ConnectionNotOpenedException.
			if (IsDisposed) { throw new ObjectDisposedException(ToString()); }
			if (!IsConnectionOpened) { throw new ConnectionNotOpenedException(ConnectionString); }

			try
			{
				String sqlText = prmQuery.GetQuery();

				// The comparison is exact against string.Empty, so only an empty text is rejected
				// here; null or whitespace text goes on.
				if (sqlText == string.Empty)
				{
					throw new InvalidQueryException(DatabaseName, DataSourceName, prmQuery, "Query could not be evaluated");
				}

				// The query is not run directly. Its text goes in the stmt parameter and its
				// parameter definitions in params of a stored procedure call named sp_executesql.
				// One SPInputParameter per query parameter follows, and the call runs through
				// base.ExecuteReader with SingleResult behavior.
				StoredProcedure sp = new StoredProcedure("sp_executesql");
				sp.Parameters.AddInputParam("stmt", DBDataType.Unassigned, sqlText);
				sp.Parameters.AddInputParam("params", DBDataType.Unassigned, prmQuery.GetParametersDefs());

				foreach (QueryParameter qp in prmQuery.Parameters)
				{
					sp.Parameters.Add(new SPInputParameter(qp));
				}

				using (DbDataReader reader = base.ExecuteReader(sp, ReaderBehavior.SingleResult))
				{
					// No rows gives null. Otherwise only column 0 of the first row is returned,
					// and any further rows or columns are ignored.
					if (!reader.HasRows)
					{
						return null;
					}

					reader.Read();

					return reader.GetValue(0);
				}
			}
			catch (CouldNotRunStoredProcedureException e)
			{
				// Only CouldNotRunStoredProcedureException is translated, into
				// CouldNotRunQueryException naming prmQuery; any other exception passes through.
				throw new CouldNotRunQueryException(DatabaseName, DataSourceName, prmQuery, string.Empty, e);
			}
		}

        /// <summary>
        /// Runs one parameterized write statement on the agent's connection and current
        /// transaction, and returns the row count from ExecuteNonQuery.
        /// </summary>
        protected override int InternalExecuteNonQuery(IWriteQuery prmQuery, TimeSpan Timeout)
        {
            if (IsDisposed) { throw new ObjectDisposedException(ToString()); }
            if (!IsConnectionOpened) { throw new ConnectionNotOpenedException(ConnectionString); }
            using (NpgsqlCommand cmd = new NpgsqlCommand())
            {
                cmd.Connection = Connection as NpgsqlConnection;
                cmd.Transaction = Trans as NpgsqlTransaction;
                // CommandTimeout takes whole seconds and the int cast truncates TotalSeconds. For
                // example, 90.9 s gives 90, and anything under one second gives 0, which ADO.NET
                // treats as no limit.
                cmd.CommandTimeout = (int)Timeout.TotalSeconds;
                try
                {
                    cmd.CommandText = prmQuery.GetQuery();

                    foreach (QueryParameter queryParam in prmQuery.Parameters)
                    {
                        NpgsqlParameter npgsqlParameter = ConvertQueryParameter(queryParam);
                        // A null value is sent as DBNull with Size 1. A non-null value is bound as
                        // is, with the NpgsqlDbType chosen from its DBDataType.
                        if (queryParam.Value != null)
                        {
                            npgsqlParameter.Value = queryParam.Value;
                        }
                        else
                        {
                            npgsqlParameter.Size = 1;
                            npgsqlParameter.Value = DBNull.Value;
                        }
                        cmd.Parameters.Add(npgsqlParameter);
                    }

                    return cmd.ExecuteNonQuery();           
                }
                catch (System.Data.SqlClient.SqlException sqlExc)
                {
                    // The converted exception carries a null procedure and empty details.
                    string errDetails = string.Empty;
                    throw new CouldNotRunStoredProcedureException(DatabaseName, DataSourceName, null, errDetails, sqlExc);
                }
            }
        }

        /// <summary>
        /// Runs each script in list order on one reused command, bound to the connection, the
        /// current transaction and the given timeout. A script with no parameters runs once as is,
        /// one with single values binds them and runs once, and one whose first parameter has
        /// multiple values runs once per row of values.
        /// </summary>
        protected override void InternalExecuteNonQuery(List<ScriptQuery> prmQueryList, TimeSpan Timeout)
        {
            using (NpgsqlCommand cmd = new NpgsqlCommand())
            {
                cmd.Connection = Connection as NpgsqlConnection;
                cmd.Transaction = Trans as NpgsqlTransaction;
                cmd.CommandTimeout = (int)Timeout.TotalSeconds;
                foreach (ScriptQuery query in prmQueryList)
                {
                    cmd.CommandText = query.GetQuery();

                    if (query.Parameters.Count > 0)
                    {
                        QueryParameter firstParameter = query.Parameters.First();
                        // HasMultiValues is read from the first parameter only and sets the mode
                        // for all of them. In that mode every parameter's Value is taken as an
                        // IList holding one column of values.
                        if (firstParameter.HasMultiValues)
                        {
                            List<IList> valueList = new List<IList>();

                            foreach (QueryParameter queryParam in query.Parameters)
                            {
                                // Parameters are created without values. Values are set per row in
                                // the loop below by position, so cmd.Parameters[y] must match
                                // valueList[y], and the add order keeps them aligned.
                                NpgsqlParameter npgsqlParameter = ConvertQueryParameter(queryParam.DataType, queryParam.ParameterName, queryParam.Size, ParameterDirection.Input);
                                IList list = queryParam.Value as IList;
                                valueList.Add(list);
                                cmd.Parameters.Add(npgsqlParameter);                            
                            }

                            int colCount = valueList.Count;
                            // The row count comes from the first parameter's ValueCount, and every
                            // list must hold at least that many items, or indexing throws. For
                            // example, lists [1, 2, 3] and ["a", null, "c"] with ValueCount 3 give
                            // three executions, and the second one binds 2 and DBNull.
                            int cntLoop = firstParameter.ValueCount;
                            for (int x = 0; x < cntLoop; x++)
                            {
                                for (int y = 0; y < colCount; y++)
                                {
                                    if (valueList[y][x] != null)
                                    {
                                        cmd.Parameters[y].Value = valueList[y][x];
                                    }
                                    else
                                    {
                                        cmd.Parameters[y].Value = DBNull.Value;
                                    }

                                }
                                cmd.ExecuteNonQuery();
                              
                            }
                            // Clearing the parameters lets the next script start from an empty
                            // parameter set on the same command.
                            cmd.Parameters.Clear();
                        }
                        else
                        {
                            foreach (QueryParameter queryParam in query.Parameters)
                            {
                                NpgsqlParameter npgsqlParameter = ConvertQueryParameter(queryParam.DataType, queryParam.ParameterName, queryParam.Size, ParameterDirection.Input);
                                if (queryParam.Value != null)
                                {
                                    npgsqlParameter.Value = queryParam.Value;
                                }
                                else
                                {
                                    npgsqlParameter.Size = 1;
                                    npgsqlParameter.Value = DBNull.Value;
                                }
                                cmd.Parameters.Add(npgsqlParameter);
                            }
                            cmd.ExecuteNonQuery();
                            cmd.Parameters.Clear();

                        }


                    }
                    else
                    {

                        // Text with no parameters runs once, unchanged.
                        cmd.ExecuteNonQuery();
                    }
                }
            }


        }

        /// <summary>
        /// Builds a command for one read query, binds its parameters with null turned into DBNull,
        /// and returns the open reader to the caller, who must dispose it. prmReaderBehavior is not
        /// passed on: the reader always uses CommandBehavior.Default.
        /// </summary>
        protected override DbDataReader InternalExecuteReader(IReadQuery prmQuery, ReaderBehavior prmReaderBehavior, TimeSpan Timeout)
        {
            DbDataReader dataReader;
            using (NpgsqlCommand cmd = new NpgsqlCommand())
            {
                cmd.Connection = Connection as NpgsqlConnection;
                cmd.Transaction = Trans as NpgsqlTransaction;
                cmd.CommandText = prmQuery.GetQuery();
                cmd.CommandTimeout = (int)Timeout.TotalSeconds;

                foreach (QueryParameter queryParam in prmQuery.Parameters)
                {
                    NpgsqlParameter npgsqlParameter = ConvertQueryParameter(queryParam);
                    npgsqlParameter.Value = queryParam.Value ?? (object)DBNull.Value;
                    cmd.Parameters.Add(npgsqlParameter);
                }

                dataReader = cmd.ExecuteReader(CommandBehavior.Default);

            }

            return dataReader;
        }

        /// <summary>
        /// Runs a script list in order and returns a reader for the last script only; every earlier
        /// script runs as a non-query. For three scripts, positions 1 and 2 use ExecuteNonQuery and
        /// position 3 uses ExecuteReader. Null comes back for an empty list, or when the last
        /// script takes the multi-value path, which never opens a reader. No timeout is set on this
        /// command.
        /// </summary>
        protected override DbDataReader InternalExecuteReader(List<ScriptQuery> prmQueryList)
        {
            DbDataReader dataReader = null;
            
            // counter is 1-based, so counter == totalQueries marks the last script.
            int counter = 1;
            int totalQueries = prmQueryList.Count;
            using (NpgsqlCommand cmd = new NpgsqlCommand())
            {
                cmd.Connection = Connection as NpgsqlConnection;
                cmd.Transaction = Trans as NpgsqlTransaction;
                foreach (ScriptQuery query in prmQueryList)
                {
                    cmd.CommandText = query.GetQuery();

                    if (query.Parameters.Count > 0)
                    {
                        QueryParameter firstParameter = query.Parameters.First();
                        if (firstParameter.HasMultiValues)
                        {
                            List<IList> valueList = new List<IList>();


                            foreach (QueryParameter queryParam in query.Parameters)
                            {
                                // This overload returns the parameter without a value and hands
                                // the value list back through list. For Real-mapped types it also
                                // replaces each "NaN" item of that list with DBNull in place,
                                // which changes the caller's list.
                                NpgsqlParameter npgsqlParameter = ConvertQueryParameter(queryParam.DataType, queryParam.ParameterName, queryParam.Size, ParameterDirection.Input, queryParam.Value, out IList list);
                                valueList.Add(list);
                                cmd.Parameters.Add(npgsqlParameter);
                            }
                            // Prepare runs once, after all parameters are added and before the row
                            // loop. Each row execution then reuses the prepared statement, and
                            // only the values change.
                            cmd.Prepare();

                            int colCount = valueList.Count;
                            int cntLoop = firstParameter.ValueCount;
                            for (int x = 0; x < cntLoop; x++)
                            {
                                for (int y = 0; y < colCount; y++)
                                {
                                    if (valueList[y][x] != null)
                                    {
                                        cmd.Parameters[y].Value = valueList[y][x];
                                    }
                                    else
                                    {
                                        cmd.Parameters[y].Value = DBNull.Value;
                                    }


                                }
                                cmd.ExecuteNonQuery();
                            }
                            cmd.Parameters.Clear();
                        }
                        else
                        {
                            foreach (QueryParameter queryParam in query.Parameters)
                            {
                                NpgsqlParameter npgsqlParameter = ConvertQueryParameter(queryParam);
                                if (queryParam.Value == null)
                                {

                                    npgsqlParameter.Value = DBNull.Value;
                                }
                                else
                                {
                                    npgsqlParameter.Value = queryParam.Value;
                                }
                                cmd.Parameters.Add(npgsqlParameter);
                            }
                            // Only the last script opens a reader. Earlier single-value scripts
                            // are run and their parameters cleared.
                            if (counter == totalQueries)
                            {
                                dataReader = cmd.ExecuteReader(CommandBehavior.Default);
                            }
                            else
                            {
                                cmd.ExecuteNonQuery();
                            }
                            cmd.Parameters.Clear();

                        }


                    }
                    else
                    {

                        if (counter == totalQueries)
                        {
                            dataReader = cmd.ExecuteReader(CommandBehavior.Default);
                        }
                        else
                        {
                            cmd.ExecuteNonQuery();
                        }
                    }

                    // The counter is incremented for every script, including multi-value ones, so
                    // the last-script test stays aligned with list positions.
                    counter++;
                }
            }

            return dataReader;
        }

        /// <summary>
        /// Runs each script on its own command with no transaction and no timeout assigned, so
        /// scripts share no parameters. A reader can come from any position in the list, not just
        /// the end, and null is returned when no script text starts with S.
        /// </summary>
        protected override DbDataReader InternalExecuteReaderInMiddle(List<ScriptQuery> prmQueryList)
        {
            DbDataReader dataReader = null;

            foreach (ScriptQuery query in prmQueryList)
            {
                using (NpgsqlCommand cmd = new NpgsqlCommand())
                {
                    
                    cmd.Connection = Connection as NpgsqlConnection;
                    cmd.CommandText = query.GetQuery();

                    foreach (QueryParameter queryParam in query.Parameters)
                    {
                        NpgsqlParameter npgsqlParameter = ConvertQueryParameter(queryParam);
                        npgsqlParameter.Value = queryParam.Value ?? (object)DBNull.Value;
                        cmd.Parameters.Add(npgsqlParameter);
                    }

                    // Chooses between a reader and a non-query by the first character of the SQL
                    // text, ignoring case and leading whitespace. Only text that starts with "S"
                    // yields a reader. If several do, the last reader is the one returned.
                    if (cmd.CommandText.TrimStart().StartsWith("S", StringComparison.OrdinalIgnoreCase)) 
                    {
                        dataReader = cmd.ExecuteReader(CommandBehavior.Default);
                    }
                    else
                    {
                        cmd.ExecuteNonQuery();
                    }


                }
            }

            return dataReader;
        }

        /// <summary>
        /// Runs a stored procedure and returns its reader. When any parameter is Output,
        /// InputOutput or ReturnValue, the procedure executes twice: first with ExecuteNonQuery,
        /// then again with ExecuteReader. The values copied back afterwards are what the command's
        /// parameters hold after the second run.
        /// </summary>
        protected override DbDataReader InternalExecuteReader(StoredProcedure prmStoredProcedure, 
                                                                                DataAgent.ReaderBehavior prmReaderBehavior, 
                                                                                TimeSpan Timeout)
        {
            if (IsDisposed) { throw new ObjectDisposedException(ToString()); }
            if (!IsConnectionOpened) { throw new ConnectionNotOpenedException(ConnectionString); }
            if (prmStoredProcedure == null) { throw new ArgumentNullException("prmStoredProcedure"); }

            NpgsqlCommand cmdSql = new NpgsqlCommand(prmStoredProcedure.ProcName, Connection as NpgsqlConnection);
            cmdSql.Transaction = Trans as NpgsqlTransaction;
            cmdSql.CommandType = CommandType.StoredProcedure;
            cmdSql.CommandTimeout = (int) Timeout.TotalSeconds;

            bool hasOutputParameters = false;
            foreach (SPParameter param in prmStoredProcedure.Parameters)
            {
                // Once an output-style parameter is found, the direction test is skipped, but
                // every parameter is still converted and added.
                if (hasOutputParameters == false)
                {
                    if ((param.Direction == ParameterDirection.Output) ||
                        (param.Direction == ParameterDirection.InputOutput) ||
                        (param.Direction == ParameterDirection.ReturnValue))
                    {
                        hasOutputParameters = true;
                    }
                }

                cmdSql.Parameters.Add(ConvertPSParameter(param));
            }

            if (hasOutputParameters)
            {
                try
                {
                    cmdSql.ExecuteNonQuery();
                }
                catch (NpgsqlException ex)
                {
                    throw new CouldNotRunStoredProcedureException(DatabaseName, DataSourceName, prmStoredProcedure, string.Empty, ex);
                }
            }

            NpgsqlDataReader reader = null;

            try
            {
                // ReaderBehavior is cast straight to CommandBehavior, so each ReaderBehavior value
                // must equal the numeric value of the CommandBehavior it stands for.
                reader = cmdSql.ExecuteReader((CommandBehavior)prmReaderBehavior);
            }
            catch (NpgsqlException ex)
            {
                string closedConnDetails = string.Empty;
                // The connection state is checked after the failure, so the extra detail appears
                // only when the connection is found closed at that point.
                if (IsConnectionOpened == false)
                {
                    closedConnDetails = " The connection was closed while executing the reader";
                }

                throw new CouldNotRunStoredProcedureException(DatabaseName, DataSourceName, prmStoredProcedure, closedConnDetails, ex);
            }
            catch (InvalidOperationException ex)
            {
                // InvalidOperationException is reported as an open-reader conflict, and any other
                // exception gets a generic message. All three catch paths raise
                // CouldNotRunStoredProcedureException with the procedure attached.
                throw new CouldNotRunStoredProcedureException(DatabaseName, DataSourceName, prmStoredProcedure,
                                                   "There is already an open DataReader associated with this " +
                                                   "Command which must be closed first...", ex);
            }
            catch (Exception ex)
            {
                throw new CouldNotRunStoredProcedureException(DatabaseName, DataSourceName, prmStoredProcedure,
                                                    "The command could not be executed.", ex);
            }

            if (hasOutputParameters)
            {
                foreach (SPParameter param in prmStoredProcedure.Parameters)
                {
                    if ((param.Direction == ParameterDirection.Output) ||
                        (param.Direction == ParameterDirection.InputOutput) ||
                        (param.Direction == ParameterDirection.ReturnValue))
                    {
                        // Each output-style parameter is read back by name from the command, with
                        // DBNull mapped to null. Input parameters keep their values.
                        if (cmdSql.Parameters[param.ParameterName].Value is System.DBNull)
                        {
                            param.Value = null;
                        }
                        else
                        {
                            param.Value = cmdSql.Parameters[param.ParameterName].Value;
                        }
                    }
                }
            }

            return reader;
        }

        /// <summary>
        /// Runs a PostgreSQL procedure. Afterwards every Output, InputOutput and ReturnValue
        /// parameter is copied back into prmStoredProcedure, with DBNull stored as null.
        /// </summary>
        protected override int InternalExecuteNonQuery(StoredProcedure prmStoredProcedure, TimeSpan Timeout)
        {
            if (IsDisposed) { throw new ObjectDisposedException(ToString()); }
            if (!IsConnectionOpened) { throw new ConnectionNotOpenedException(ConnectionString); }
            if (prmStoredProcedure == null) { throw new ArgumentNullException("prmStoredProcedure"); }

            // The command uses the procedure name with CommandType.StoredProcedure. Each
            // SPParameter is converted with its direction and value, so Npgsql can fill output
            // parameters when the call returns.
            using (NpgsqlCommand cmd = new NpgsqlCommand(prmStoredProcedure.ProcName, Connection as NpgsqlConnection))
            {
                cmd.Transaction = Trans as NpgsqlTransaction;
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandTimeout = (int)Timeout.TotalSeconds;
                foreach (SPParameter param in prmStoredProcedure.Parameters)
                {
                    cmd.Parameters.Add(ConvertPSParameter(param));
                }

                int returnValue;
                try
                {
                    // Only NpgsqlException is wrapped here. If the call fails, no parameter values
                    // are copied back.
                    returnValue = cmd.ExecuteNonQuery();
                }
                catch (NpgsqlException ex)
                {
                    throw new CouldNotRunStoredProcedureException(DatabaseName, DataSourceName, prmStoredProcedure, string.Empty, ex);
                }

                foreach (SPParameter param in prmStoredProcedure.Parameters)
                {
                    if ((param.Direction == ParameterDirection.Output) ||
                        (param.Direction == ParameterDirection.InputOutput) ||
                        (param.Direction == ParameterDirection.ReturnValue))
                    {
                        object val = cmd.Parameters[param.ParameterName].Value;
                        param.Value = (val is DBNull) ? null : val;
                    }
                }
                return returnValue;
            }
        }

        /// <summary>
        /// Runs an insert and reads the identity through lastval(), the value the session's
        /// sequence gave last (the serial column of the inserted row).
        /// </summary>
        protected override int InternalExecuteNonQuery(InsertQuery prmQuery, TimeSpan Timeout, out int? prmIdentity)
        {
            // The insert goes through the IWriteQuery overload first; the cast selects that
            // overload instead of this one.
            int result = InternalExecuteNonQuery((IWriteQuery)prmQuery, Timeout);

            // lastval() is per session, so it runs on the same connection and transaction right
            // after the insert. PostgreSQL raises an error when no sequence value has been taken
            // in the session, and that error is not caught here.
            using (NpgsqlCommand cmd = new NpgsqlCommand("SELECT lastval()", Connection as NpgsqlConnection))
            {
                cmd.Transaction = Trans as NpgsqlTransaction;
                object identity = cmd.ExecuteScalar();
                // A null or DBNull result gives a null identity. Otherwise the bigint is narrowed
                // with Convert.ToInt32, so 42 gives 42, and a value above int.MaxValue throws
                // OverflowException.
                prmIdentity = (identity == null || identity is DBNull) ? (int?)null : Convert.ToInt32(identity);
            }
            return result;
        }

        /// <summary>
        /// Runs a script list in order, like the SQL Server agent. Each entry whose text equals
        /// BULK_INSERT_STR inserts the rows of the next BulkInfo in bulkInfoList into its
        /// destination table, one parameterized INSERT per row on the current transaction.
        /// </summary>
        protected override void InternalExecuteWithBulk(List<ScriptQuery> prmQueryList, TimeSpan Timeout, List<BulkInfo> bulkInfoList)
        {
            if (IsDisposed) { throw new ObjectDisposedException(ToString()); }
            if (!IsConnectionOpened) { throw new ConnectionNotOpenedException(ConnectionString); }

            // bulkCount points at the next BulkInfo, and markers consume infos in order. For
            // scripts [A, BULK, B, BULK] with infos [b0, b1], A runs, b0's rows are inserted, B
            // runs, then b1's rows. A marker with no info left makes the index throw.
            int bulkCount = 0;
            foreach (ScriptQuery query in prmQueryList)
            {
                if (query.GetQuery() != BULK_INSERT_STR)
                {
                    // Ordinary scripts are sent one at a time through the list overload of
                    // InternalExecuteNonQuery, keeping the same transaction and timeout.
                    InternalExecuteNonQuery(new List<ScriptQuery>() { query }, Timeout);
                    continue;
                }

                BulkInfo bulkInfo = bulkInfoList[bulkCount];
                bulkCount++;
                using (NpgsqlCommand cmd = new NpgsqlCommand())
                {
                    cmd.Connection = Connection as NpgsqlConnection;
                    cmd.Transaction = Trans as NpgsqlTransaction;
                    cmd.CommandTimeout = (int)Timeout.TotalSeconds;
                    // For table t and columns [x, y], the text is INSERT INTO t (x,y) VALUES
                    // (@p0,@p1). Table and column names go into the text as they are, while row
                    // values go through parameters.
                    cmd.CommandText = string.Format("INSERT INTO {0} ({1}) VALUES ({2})", bulkInfo.DestinationTable,
                        string.Join(",", bulkInfo.ColumnNamesList), string.Join(",", bulkInfo.ColumnNamesList.Select((c, i) => "@p" + i)));
                    foreach (DataRow row in bulkInfo.SourceDataTable.Rows)
                    {
                        // Parameters are rebuilt for every row. p{i} is bound to the row's value
                        // for column i of ColumnNamesList, read by name from SourceDataTable, so
                        // an empty table inserts nothing.
                        cmd.Parameters.Clear();
                        for (int i = 0; i < bulkInfo.ColumnNamesList.Count; i++)
                        {
                            cmd.Parameters.AddWithValue("p" + i, row[bulkInfo.ColumnNamesList[i]]);
                        }
                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }

        public override void ReIndex(string prmTableName)
        {
            ExecuteArgs executeArgs = new ExecuteArgs() { Timeout = TIMEOUT_FOR_REINDEX };
            // The table name is appended without quoting, so PostgreSQL identifier rules apply: an
            // unquoted name is folded to lowercase.
            this.ExecuteNonQueryWithoutTransaction(new ScriptQuery("REINDEX TABLE " + prmTableName), executeArgs);
        }

        /// <summary>
        /// PostgreSQL keeps its indexes balanced itself; what goes stale is the planner's
        /// statistics, which ANALYZE refreshes.
        /// </summary>
        public override void ReindexIfNeeded()
        {
            // ANALYZE with no table name covers every table the current user may analyze in the
            // connected database.
            ExecuteArgs executeArgs = new ExecuteArgs() { Timeout = TIMEOUT_FOR_REINDEX_IF_NEEDED };
            this.ExecuteNonQueryWithoutTransaction(new ScriptQuery("ANALYZE"), executeArgs);
        }

        public override void RebuildAllIndexes()
        {
            ExecuteArgs executeArgs = new ExecuteArgs() { Timeout = TIMEOUT_FOR_REBUILD_ALL_INDEXES };
            // REINDEX DATABASE is issued for the agent's DatabaseName, the database named in its
            // connection string.
            this.ExecuteNonQueryWithoutTransaction(new ScriptQuery("REINDEX DATABASE " + DatabaseName), executeArgs);
        }

        /// <summary>
        /// The write-ahead log is PostgreSQL's transaction log: a checkpoint lets the server
        /// recycle the segments written before it.
        /// </summary>
        public override void TruncateLog()
        {
            ExecuteArgs executeArgs = new ExecuteArgs() { Timeout = TIMEOUT_FOR_TRUNCATE_LOG };
            this.ExecuteNonQueryWithoutTransaction(new ScriptQuery("CHECKPOINT"), executeArgs);
        }

        public override void ShrinkLog()
        {
            ExecuteArgs executeArgs = new ExecuteArgs() { Timeout = TIMEOUT_FOR_SHRINK_LOG };
            // Issues the same CHECKPOINT as TruncateLog; only the timeout field differs.
            this.ExecuteNonQueryWithoutTransaction(new ScriptQuery("CHECKPOINT"), executeArgs);
        }

        /// <summary>
        /// VACUUM FULL rewrites the tables and gives the freed space back to the operating system.
        /// </summary>
        public override void ShrinkDatabase()
        {
            ExecuteArgs executeArgs = new ExecuteArgs() { Timeout = TIMEOUT_FOR_SHRINK_DATABASE };
            // In PostgreSQL, VACUUM cannot run inside a transaction block, and this call goes
            // through the path without a transaction. VACUUM FULL also holds an exclusive lock on
            // each table while it rewrites it.
            this.ExecuteNonQueryWithoutTransaction(new ScriptQuery("VACUUM FULL"), executeArgs);
        }

        /// <summary>
        /// The provider list names SQL Server editions only, so PostgreSQL reports Unknown.
        /// </summary>
        public override DatabaseProviderVersion GetDataProviderVersion()
        {
            return DatabaseProviderVersion.Unknown;
        }

        /// <summary>
        /// Free bytes on the drive of the server's data directory. The server runs on this machine,
        /// so the directory it reports is read here.
        /// </summary>
        public override long GetDiskFreeSpace()
        {
            // Opens and closes its own connection around the read; the finally block closes it on
            // both success and failure.
            this.OpenConnection();
            try
            {
                string dataDirectory;
                using (DbDataReader reader = this.ExecuteReader(new SelectQuery("SELECT current_setting('data_directory')")))
                {
                    // The setting returns one row. Its path is cut to the root, so
                    // /var/lib/postgresql/data gives / and C:\pg\data gives C:\, and that drive's
                    // free space is returned in bytes.
                    reader.Read();
                    dataDirectory = reader.GetString(0);
                }
                return new System.IO.DriveInfo(System.IO.Path.GetPathRoot(dataDirectory)).AvailableFreeSpace;
            }
            catch (Exception ex)
            {
                // Any failure, from the query, the read or the drive lookup, becomes
                // GetDiskFreeSpaceException.
                throw new GetDiskFreeSpaceException(this.DatabaseName, this.DataSourceName, null, ex);
            }
            finally
            {
                this.CloseConnection();
            }
        }

        /// <summary>
        /// Sets the database version of the database
        /// </summary>
        /// <param name="ver">Version object. We suggest in major.minor.build.revision format</param>
        /// <param name="currUTCDateTimeTicks">UTC DateTime, Ticks format</param>
        public override void SetDatabaseVersion(Version ver, long currUTCDateTimeTicks)
        {
            // ver.ToString() gives the dotted form, so new Version(1, 2, 3, 4) gives 1.2.3.4.
            string verStr = ver.ToString();

            List<string> queryList = new List<string>();

            // The update marks every earlier STD_DB_VERSION row invalid before the new row is
            // inserted, so GetDatabaseVersion sees only the new one. Both statements join the
            // current transaction if one is open, and are not wrapped in one here.
            String sqlText = "UPDATE Conf_Configurations SET IsValid = false WHERE ConfName = 'STD_DB_VERSION'";
            queryList.Add(sqlText);

            sqlText = "INSERT INTO Conf_Configurations (ConfName,ConfType,ConfValue,TimeStamp,IsValid) VALUES ('STD_DB_VERSION','STRING',@ConfValue,@TimeStamp,true)";
            queryList.Add(sqlText);


            using (NpgsqlCommand cmd = new NpgsqlCommand())
            {

                cmd.Connection = Connection as NpgsqlConnection;
                cmd.Transaction = Trans as NpgsqlTransaction;
                // Both parameters stay on the command for both statements, though the UPDATE text
                // references neither.
                cmd.Parameters.AddWithValue("ConfValue", verStr);
                // TimeStamp is stored as UTC ticks, a long, which GetDatabaseVersion compares with
                // MAX.
                cmd.Parameters.AddWithValue("TimeStamp", currUTCDateTimeTicks);

                foreach (var query in queryList)                                    
                {
                    cmd.CommandText = query;                    
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Gets the actual database version
        /// </summary>
        /// <returns>Version object in major.minor.build.revision format</returns>
        public override Version GetDatabaseVersion()
        {
            Version ver = null;
            
            // The subquery finds the highest TimeStamp among valid STD_DB_VERSION rows, and the
            // join returns the valid row or rows that carry that timestamp.
            String sqlText = "SELECT ConfValue FROM Conf_Configurations C1 INNER JOIN (SELECT ConfName, MAX(TimeStamp) AS MaxTimeStamp FROM Conf_Configurations WHERE ConfName = 'STD_DB_VERSION' AND IsValid = true GROUP BY ConfName, ConfType) C2 ON C1.TimeStamp = C2.MaxTimeStamp AND C1.ConfName = C2.ConfName WHERE IsValid = true";            

            try
            {
                using (NpgsqlCommand cmd = new NpgsqlCommand())
                {
                    cmd.Connection = Connection as NpgsqlConnection;
                    cmd.Transaction = Trans as NpgsqlTransaction;
                    cmd.CommandText = sqlText;

                    using (DbDataReader dataReader = cmd.ExecuteReader(CommandBehavior.Default))
                    {
                        // If several rows tie, the loop keeps the last one read. With no row, ver
                        // stays null.
                        while (dataReader.Read())
                        {
                            ver = new Version(dataReader.GetString(0));
                        }
                    }
                }
            }
            catch
            {
                // Every failure, such as a missing table or a value Version cannot parse, is
                // reported as null instead of being thrown.
                return null;
            }

            return ver;
        }
       
        /// <summary>
        /// Gets a DataAgent instance to the master database
        /// </summary>
        /// <returns>
        /// DataAgent instance
        /// </returns>
        public DataAgent GetMasterDataAgent()
        {
            // The builder parses the agent's connection string, and only Database is replaced with
            // postgres, keeping host, credentials and other settings. Both variables refer to the
            // same builder object.
            var npgsqlConnectionStringBuilder = new NpgsqlConnectionStringBuilder(ConnectionString);
            var masterConnectionStringBuilder = npgsqlConnectionStringBuilder;
            masterConnectionStringBuilder.Database = "postgres";
            string masterConStr = masterConnectionStringBuilder.ConnectionString;
            // The new agent is returned unopened; GetDatabaseStatus opens it, closes it and
            // disposes it.
            return new PostgreSQLDataAgent(masterConStr);
        }

        /// <summary>
        /// Retrieves the status of the database, if it exsits, if it is correctly configured, 
        /// if the user/password it's OK...
        /// </summary>
        /// <returns>Connection status</returns>
        public override DataAgent.DBStatus GetDatabaseStatus()
        {
            return GetDatabaseStatus(DatabaseName);
        }
        /// <summary>
        /// Checks the status of the specified database. 
        /// </summary>
        /// <param name="prmDatabaseName">Database name which will be checked</param>
        /// <returns>Connection status</returns>
        /// <exception cref="DataAgent.GetDatabaseStatusException">Raised if the existence of the database 
        /// cannot be checked in the master database</exception>
        private DataAgent.DBStatus GetDatabaseStatus(string prmDatabaseName)
        {

            // The check runs against the postgres database, so it works even when the target
            // database does not exist.
            using (DataAgent master = GetMasterDataAgent())
            {
                try
                {
                    master.OpenConnection();
                }
                catch (InvalidConnectionStringException)
                {
                    //cannot open connection
                    return DataAgent.DBStatus.BadConnectionString;
                }
                catch (OpenConnectionException e)
                {
                    // Only an inner SqlException with ErrorCode -2146232060 maps to
                    // ErrorLoggingIn. Any other OpenConnectionException is swallowed, and the
                    // existence query below still runs.
                    if (e.InnerException != null)
                    {
                        if (e.InnerException is System.Data.SqlClient.SqlException)
                        {
                            if (((System.Data.SqlClient.SqlException)e.InnerException).ErrorCode == -2146232060)
                            {
                                //Cannot open due to bad auth
                                return DataAgent.DBStatus.ErrorLoggingIn;
                            }
                        }
                    }
                }

                try
                {
                    SelectQuery query = new SelectQuery("SELECT datname FROM pg_catalog.pg_database WHERE datname = @DatabaseName");
                    // The name is lowercased before the lookup, matching how PostgreSQL stores
                    // unquoted database names, so a name created quoted with capitals does not
                    // match.
                    query.AddParameter("DatabaseName", prmDatabaseName.ToLower());

                    object ret = master.ExecuteReader(query);

                    // A first row means the database exists, and no row gives DatabaseNotExists.
                    // Only DatabaseException from this step is wrapped in
                    // GetDatabaseStatusException. The master connection is closed in finally
                    // before the using block disposes the agent.
                    if (ret == null || !((DbDataReader)ret).Read())
                    {
                        //if the database is not in pg_database. Not created.
                        return DataAgent.DBStatus.DatabaseNotExists;
                    }

                    return DataAgent.DBStatus.DatabaseOnline;

                }
                catch (DatabaseException e)
                {
                    throw new GetDatabaseStatusException(DatabaseName, DataSourceName, null, e);
                }
                finally
                {
                    master.CloseConnection();
                }
            }
        }
        
        /// <summary>
        /// Convert a QueryParameter to NpgsqlParameter
        /// </summary>
        public static NpgsqlParameter ConvertQueryParameter(QueryParameter qParam)
        {
            // Size is applied only when the mapped type is Text. The value is left for the caller
            // to set.
            NpgsqlDbType nDbType = ConverToNpgDBType(qParam.DataType);
            NpgsqlParameter nParam;
            if (nDbType == NpgsqlDbType.Text)
            {
                nParam = new NpgsqlParameter(qParam.ParameterName, nDbType, qParam.Size);

            }
            else
            {
                nParam = new NpgsqlParameter(qParam.ParameterName, nDbType);

            }
            nParam.Direction = ParameterDirection.Input;
            nParam.IsNullable = true;
            return nParam;
        }

        public void ClearPool()
        {
            // Opens the agent's connection and clears the Npgsql pool for its connection string.
            // The using block then disposes the agent's own Connection object.
            using (NpgsqlConnection npgsqlConnection = Connection as NpgsqlConnection)
            {
                npgsqlConnection.Open();
                NpgsqlConnection.ClearPool(npgsqlConnection);
            }

        }

        public static NpgsqlParameter ConvertPSParameter(SPParameter prmParam)
        {
            // Direction comes from the SPParameter, so Output and ReturnValue parameters are
            // created as such. The value is copied unchanged here, without turning null into
            // DBNull.
            NpgsqlParameter nParam = ConvertQueryParameter(prmParam.DBDataType, prmParam.ParameterName, prmParam.Size, prmParam.Direction);
            nParam.Value = prmParam.Value;
            return nParam;
        }

        /// <summary>
        /// Creates a parameter with the given direction and no value; the script and
        /// stored-procedure paths set values themselves.
        /// </summary>
        private static NpgsqlParameter ConvertQueryParameter(DBDataType dataType, string paramName, int paramSize, ParameterDirection paramDirection)
        {

            NpgsqlDbType nDbType = ConverToNpgDBType(dataType);
            NpgsqlParameter nParam;
            nParam = new NpgsqlParameter(paramName, nDbType);
            nParam.Direction = paramDirection;
            nParam.IsNullable = true;
            return nParam;
        }

        private static NpgsqlDbType ConverToNpgDBType(DBDataType dataType)
        {
            NpgsqlDbType nDbType;
            switch (dataType)
            {
                case DBDataType.Integer:
                    nDbType = NpgsqlDbType.Integer;
                    break;
                case DBDataType.Long:
                    nDbType = NpgsqlDbType.Bigint;
                    break;
                case DBDataType.String:
                    nDbType = NpgsqlDbType.Varchar;
                    break;
                // Real, Float and Double all map to NpgsqlDbType.Real, and Byte maps to Smallint.
                case DBDataType.Real:
                    nDbType = NpgsqlDbType.Real;
                    break;
                case DBDataType.Float:
                    nDbType = NpgsqlDbType.Real;
                    break;
                case DBDataType.Double:
                    nDbType = NpgsqlDbType.Real;
                    break;
                case DBDataType.DateTime:
                    nDbType = NpgsqlDbType.Timestamp;
                    break;
                case DBDataType.Boolean:
                    nDbType = NpgsqlDbType.Boolean;
                    break;
                case DBDataType.ByteArray:
                    nDbType = NpgsqlDbType.Bytea;
                    break;
                case DBDataType.Decimal:
                    nDbType = NpgsqlDbType.Numeric;
                    break;
                case DBDataType.Byte:
                    nDbType = NpgsqlDbType.Smallint;
                    break;
                // Any DBDataType not listed throws NotSupportedException, so every
                // parameter-building path above fails for such a type.
                default:
                    throw new NotSupportedException("The type " + dataType.ToString() +
                                                                      " is not suported in the SPParameter class as part of the " +
                                                                      "DBDataType enum.");
            }

            return nDbType;
        }

        private static NpgsqlParameter ConvertQueryParameter(DBDataType dataType, string paramName, int paramSize, ParameterDirection paramDirection, object val)
        {

            NpgsqlDbType nDbType = ConverToNpgDBType(dataType);

            // For Real-mapped types, both null and "NaN" become DBNull. Other types turn only null
            // into DBNull, and set Size 1.
            if (nDbType == NpgsqlDbType.Real)
            {
                return ConvertNaNToDBNull(paramName, paramDirection, val, nDbType);
            }
            else
            {

                NpgsqlParameter nParam = new NpgsqlParameter(paramName, nDbType);

                nParam.Direction = paramDirection;
                nParam.IsNullable = true;
                object valToSet;
                if (val != null)
                {
                    valToSet = val;
                }
                else
                {
                    nParam.Size = 1;
                    valToSet = DBNull.Value;
                }
                nParam.Value = valToSet;
                return nParam;
            }
        }

        private static NpgsqlParameter ConvertNaNToDBNull(string paramName, ParameterDirection paramDirection, object val, NpgsqlDbType type)
        {
            object valToSet = null;
            // The check is by text: any value whose ToString() equals "NaN" is sent as DBNull.
            if (val == null || val.ToString().Equals("NaN"))
            {
                valToSet = DBNull.Value;
            }
            else
            {
                valToSet = val; // "NaN" is not stored as "null" in PostgreSQL database
            }
            return new NpgsqlParameter(paramName, type)
            {
                Value = valToSet,
                Direction = paramDirection,
                IsNullable = true
            };
        }

        /// <summary>
        /// Multi-value variant: returns a parameter without a value and passes the value list out
        /// through objectValList. For non-Real types, a vals that is not an IList yields null
        /// there.
        /// </summary>
        private static NpgsqlParameter ConvertQueryParameter(DBDataType dataType, string paramName, int paramSize, ParameterDirection paramDirection, object vals, out IList objectValList)
        {
            NpgsqlDbType nDbType = ConverToNpgDBType(dataType);

            // Only Real can match here, since ConverToNpgDBType never yields Double.
            if ((nDbType == NpgsqlDbType.Double) || (nDbType == NpgsqlDbType.Real))
            {
                return ConvertNaNToDBNull(paramName, paramDirection, vals, out objectValList, nDbType);
            }
            else
            {
                objectValList = vals as IList;
                return new NpgsqlParameter(paramName, nDbType)
                {
                    Direction = paramDirection,
                    IsNullable = true
                };
              
            }
        }

        private static NpgsqlParameter ConvertNaNToDBNull(string paramName, ParameterDirection paramDirection, object vals, out IList objectValList, NpgsqlDbType type)
        {
            // A null or non-IList vals throws at Count. Items are replaced in place, so [1.5, NaN,
            // null] becomes [1.5, DBNull, null]; the null item is turned into DBNull later by the
            // row loop.
            objectValList = vals as IList;

            for (int i = 0; i < objectValList.Count; i++)
            {
                if (objectValList[i] != null && objectValList[i].ToString().Equals("NaN")) // "NaN" is not stored as "null" in PostgreSQL database
                {
                    objectValList[i] = DBNull.Value;
                }
            }

            return new NpgsqlParameter(paramName, type){Direction = paramDirection,IsNullable = true};
        }
    }
}
