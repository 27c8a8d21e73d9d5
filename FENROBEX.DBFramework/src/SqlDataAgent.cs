/*
 * Implements the SQL Server side of DataAgent. It opens and closes a SqlConnection, keeps at most
 * one SqlTransaction in Trans, and runs all database work as stored-procedure commands. Query
 * objects are not run directly: each one becomes a call to sp_executesql, whose stmt and params
 * arguments carry the SQL text and its parameter definitions. That call goes to the
 * stored-procedure overloads, which build a SqlCommand through ConvertPSParameter, enlist it in
 * Trans and copy output values back. Maintenance and status methods sit on top of these calls,
 * some on this agent's own connection and others on separate agents opened against master or
 * against each listed database.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;
using FENROBEX.DBFramework.Queries;
using FENROBEX.DBFramework.StoredProcedures;
using System.Collections.Generic;

namespace FENROBEX.DBFramework
{
    /// <summary>
    /// Holds no state of its own beyond the fixed timeouts below. It relies on the base class's
    /// Connection, Trans, ConnectionString, DatabaseName and DataSourceName members.
    /// </summary>
    public class SqlDataAgent : DataAgent
    {
        #region Constants
        
        /// <summary>
        /// Fixed timeouts for the maintenance calls. Each is later cut to whole seconds for
        /// SqlCommand.CommandTimeout, so 30 minutes becomes 1800 and two hours becomes 7200.
        /// </summary>
        private readonly TimeSpan TIMEOUT_FOR_TRUNCATE_LOG = TimeSpan.FromMinutes(30);
        private readonly TimeSpan TIMEOUT_FOR_SHRINK_LOG = TimeSpan.FromMinutes(30);
        private readonly TimeSpan TIMEOUT_FOR_SHRINK_DATABASE = TimeSpan.FromHours(2);
        private readonly TimeSpan TIMEOUT_FOR_REBUILD_ALL_INDEXES = TimeSpan.FromHours(1);
        private readonly TimeSpan TIMEOUT_FOR_REINDEX = TimeSpan.FromMinutes(30);
        private readonly TimeSpan TIMEOUT_FOR_REINDEX_IF_NEEDED = TimeSpan.FromMinutes(15);

        #endregion

        #region Contructors

        /// <summary>
        /// Only forwards the connection string to the base constructor; nothing is opened here.
        /// </summary>
        public SqlDataAgent(string prmConnectionString)
            : base(prmConnectionString)
        { }
        #endregion

        #region Abstract Methods

        /// <summary>
        /// Supplies the concrete SqlConnection. The casts to SqlConnection and SqlTransaction
        /// elsewhere in this class depend on the connection created here being of that type.
        /// </summary>
        protected override DbConnection GetConnectionInstance(string prmConnectionString)
        {
            return new SqlConnection(prmConnectionString);
        }

        protected override void PhysicalOpenConnection()
        {
            // A missing connection object is reported with the plain InvalidOperationException
            // rather than one of the framework's connection exceptions.
            if (Connection == null)
            {
                throw new InvalidOperationException("The connection object is not defined");
            }
            try
            {
                Connection.Open();                
            }
            catch (SqlException exception)
            {
                // Only the two server error numbers below get a reason text. Every other
                // SqlException is rethrown with an empty reason, and the original is kept as the
                // inner exception.
                string ExceptionReason = string.Empty;
                if (exception.Number == 18487 || exception.Number == 18488)
                {
                    ExceptionReason = "Password Has Expired";
                }
                throw new UnableToOpenConnectionException(this.ConnectionString, ExceptionReason, exception);     

            }
            catch (InvalidOperationException exception)
            {
                // SqlConnection.Open raises InvalidOperationException when the connection is
                // already open or has no server set; both cases are reported as an invalid
                // connection string.
                throw new InvalidConnectionStringException(Connection.ConnectionString, exception);
            }
        }

        /// <summary>
        /// Mirrors PhysicalOpenConnection, but only a SqlException from Close is wrapped; anything
        /// else passes through unchanged.
        /// </summary>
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
            catch (SqlException exception)
            {
                throw new CloseConnectionException(Connection.ConnectionString, exception);
            }
        }

        protected override void PhysicalBeginTransaction()
        {
            if (Connection == null)
            {
                throw new InvalidOperationException("The connection object is not defined");
            }
            try
            {
                // Begin is idempotent while a transaction is pending. A second call keeps the
                // existing Trans instead of starting a nested one, so a single Commit or Rollback
                // ends the work of all earlier Begin calls.
                if (Trans == null)
                {
                    Trans = Connection.BeginTransaction();
                }                
            }
            catch (InvalidOperationException exception)
            {
                throw new BeginTransactionException(DatabaseName, DataSourceName, exception);
            } 
        }

        protected override void PhysicalCommitTransaction()
        {
            if (Connection == null)
            {
                throw new InvalidOperationException("The connection object is not defined");
            }
            try
            {
                if (Trans != null)
                {
                    Trans.Commit();
                    // Clearing Trans after a successful commit lets the next
                    // PhysicalBeginTransaction start a fresh transaction, and makes a repeated
                    // commit do nothing. If Commit throws, Trans still holds the old object.
                    Trans = null; 
                }                
            }
            catch (InvalidOperationException exception)
            {
                // A broken connection and a transaction that has already ended both surface as
                // InvalidOperationException; the connection state is what tells them apart.
                if (Connection.State == ConnectionState.Broken)
                {
                    throw new BrokenConnectionException(ConnectionString, exception);
                }
                else
                {
                    throw new InvalidTransactionStateException(DatabaseName,
                                                               DataSourceName, "The transaction has already been committed or rolled back.", exception);
                }
            }
            catch (Exception exception)
            {
                // Exceptions thrown inside the sibling catch above are not caught here, because
                // catch blocks of one try do not cover each other. Only other failures of Commit
                // become CommitTransactionException.
                throw new CommitTransactionException(DatabaseName, DataSourceName, exception);
            }
        }

        protected override void PhysicalRollbackTransaction()
        {
            if (Connection == null)
            {
                throw new InvalidOperationException("The connection object is not defined");
            }
            try
            {
                if (Trans != null)
                {
                    Trans.Rollback();
                    // As with commit, clearing Trans makes a second rollback do nothing and leaves
                    // the agent ready for a new transaction.
                    Trans = null; 
                }                
            }
            catch (InvalidOperationException exception)
            {
                // Same split as in commit: a broken connection is reported as
                // BrokenConnectionException, and any other invalid state as a transaction already
                // ended.
                if (Connection.State == ConnectionState.Broken)
                {
                    throw new BrokenConnectionException(Connection.ConnectionString, exception);
                }
                else
                {
                    throw new InvalidTransactionStateException(DatabaseName,
                                                               DataSourceName, "The transaction has already been committed or rolled back.", exception);
                }
            }
            catch (Exception exception)
            {
                throw new RollbackTransactionException(DatabaseName, DataSourceName, exception);
            }
        }

        protected override object InternalGetValue(IReadQuery prmQuery)
        {
            // These guards are shared by every Internal method. A disposed agent or a closed
            // connection is rejected before any command is built.
            if (IsDisposed)
            {
                throw new ObjectDisposedException(ToString());
            }
            if (!IsConnectionOpened)
            {
                throw new ConnectionNotOpenedException(ConnectionString);
            }
            object result = null;
            try
            {
                string query = prmQuery.GetQuery();
                // An empty query text is rejected. The handler below wraps only
                // CouldNotRunStoredProcedureException, so this exception reaches the caller
                // unchanged.
                if (query == string.Empty)
                {
                    throw new InvalidQueryException(DatabaseName,
                                                    DataSourceName, prmQuery, "Query could not be evaluated");
                }
                // The query runs through sp_executesql. stmt carries the SQL text, params carries
                // its definitions, for example '@Id INT', and each query parameter follows as a
                // further named input. On this read path params is sent even when the definitions
                // are empty.
                StoredProcedure storedProcedure = new StoredProcedure("sp_executesql");
                storedProcedure.Parameters.AddInputParam("stmt", DBDataType.String, query);
                storedProcedure.Parameters.AddInputParam("params", DBDataType.String, prmQuery.GetParametersDefs());
                foreach (QueryParameter queryParameter in prmQuery.Parameters)
                {
                    storedProcedure.Parameters.Add(new SPInputParameter(queryParameter));
                }
                // SingleResult asks for a single result set; only the first column of the first
                // row is read from it.
                using (DbDataReader myData = ExecuteReader(storedProcedure, ReaderBehavior.SingleResult))
                {
                    if (myData.HasRows)
                    {
                        myData.Read();
                        // A SQL NULL in that cell comes back as DBNull.Value, not null. result is
                        // therefore null only when the query returns no rows at all.
                        result = myData.GetValue(0);
                    }
                    else
                    {
                        result = null;
                    }
                }
            }
            catch (CouldNotRunStoredProcedureException exception)
            {
                // A failure of the wrapping sp_executesql call is reported in terms of the
                // original query object, so the caller sees the query it passed in.
                throw new CouldNotRunQueryException(DatabaseName,
                                                    DataSourceName, prmQuery, string.Empty, exception);
            }
            return result;
        }

        protected override int InternalExecuteNonQuery(IWriteQuery prmQuery, TimeSpan Timeout)
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(ToString());
            }
            if (!IsConnectionOpened)
            {
                throw new ConnectionNotOpenedException(ConnectionString);
            }
            int result;
            try
            {
                string query = prmQuery.GetQuery();
                if (query == string.Empty)
                {
                    throw new InvalidQueryException(DatabaseName,
                                                    DataSourceName, prmQuery, "Query could not be evaluated");
                }
                StoredProcedure storedProcedure = new StoredProcedure("sp_executesql");
                storedProcedure.Parameters.AddInputParam("stmt", DBDataType.String, query);
                // Unlike the read paths, params is sent only when the query has definitions. A
                // statement without parameters therefore calls sp_executesql with stmt alone.
                string parameterDefs = prmQuery.GetParametersDefs();
                if (!string.IsNullOrEmpty(parameterDefs))
                {
                    storedProcedure.Parameters.AddInputParam("params", DBDataType.String, parameterDefs);
                }
                foreach (QueryParameter queryParameter in prmQuery.Parameters)
                {
                    storedProcedure.Parameters.Add(new SPInputParameter(queryParameter));
                }
                // Delegates to the stored-procedure overload, which applies Timeout and the
                // current transaction. Its return value is the affected-row count from
                // SqlCommand.ExecuteNonQuery.
                result = InternalExecuteNonQuery(storedProcedure,Timeout);
            }
            catch (CouldNotRunStoredProcedureException exception)
            {
                throw new CouldNotRunQueryException(DatabaseName,
                                                    DataSourceName, prmQuery, string.Empty, exception);
            }
            return result;
        }

        protected override int InternalExecuteNonQuery(InsertQuery prmQuery, TimeSpan Timeout, out int? prmIdentity)
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(ToString());
            }
            if (!IsConnectionOpened)
            {
                throw new ConnectionNotOpenedException(ConnectionString);
            }
            int result;
            try
            {
                StringBuilder stmt = new StringBuilder();
                stmt.Append(prmQuery.GetQuery());
                // The length check does the job of the empty-string test in the other overloads,
                // and it runs before the identity suffix is appended.
                if (stmt.Length == 0)
                {
                    throw new InvalidQueryException(DatabaseName,
                                                    DataSourceName, prmQuery, "Query could not be evaluated");
                }

                // SCOPE_IDENTITY returns the last identity value generated in the same scope, here
                // the statement run by sp_executesql. Identities produced by triggers or by other
                // sessions are not picked up.
                stmt.Append("; SET @pIdentity = SCOPE_IDENTITY();");

                StoredProcedure storedProcedure = new StoredProcedure("sp_executesql");
                storedProcedure.Parameters.AddInputParam("stmt", DBDataType.String, stmt.ToString());
                
                string Parameters = prmQuery.GetParametersDefs();
                // The output parameter is declared after the query's own definitions and joined
                // with a comma only when the query has definitions of its own.
                Parameters += string.IsNullOrEmpty(Parameters) ? "@pIdentity INT OUTPUT" : ", @pIdentity INT OUTPUT";
                
                // With definitions '@Name NVARCHAR(50)', params becomes '@Name NVARCHAR(50),
                // @pIdentity INT OUTPUT'; with no definitions it is just '@pIdentity INT OUTPUT'.
                storedProcedure.Parameters.AddInputParam("params", DBDataType.String, Parameters);
                foreach (QueryParameter queryParameter in prmQuery.Parameters)
                {
                    storedProcedure.Parameters.Add(new SPInputParameter(queryParameter));
                }
                // The output parameter is added after all the query's inputs. The lookups below
                // read it by this same name once the stored-procedure overload has copied its
                // value back.
                storedProcedure.Parameters.AddOutputParam("pIdentity", DBDataType.Integer);
                int QueryReturnedValue = InternalExecuteNonQuery(storedProcedure,Timeout);

                // The stored-procedure overload turns DBNull into null, so a statement that
                // produced no identity value yields a null prmIdentity. Otherwise the value is
                // unboxed as int.
                if (storedProcedure.Parameters["pIdentity"].Value == null)
                {
                    prmIdentity = null;
                }
                else
                {
                    prmIdentity = (int)storedProcedure.Parameters["pIdentity"].Value;
                }
                // result is the row count from ExecuteNonQuery, independent of whether an identity
                // was returned.
                result = QueryReturnedValue;
            }
            catch (CouldNotRunStoredProcedureException exception)
            {
                throw new CouldNotRunQueryException(DatabaseName,
                                                    DataSourceName, prmQuery, string.Empty, exception);
            }
            return result;
        }

        protected override int InternalExecuteNonQuery(
            StoredProcedure prmStoredProcedure, TimeSpan Timeout)
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(ToString());
            }
            if (!IsConnectionOpened)
            {
                throw new ConnectionNotOpenedException(ConnectionString);
            }
            // The disposal and connection checks run before the null check, so a closed agent
            // reports ConnectionNotOpenedException even when the argument is null.
            if (prmStoredProcedure == null)
            {
                throw new ArgumentNullException("prmStoredProcedure");
            }
            int result;
            using (SqlCommand command = new SqlCommand(prmStoredProcedure.ProcName, Connection as SqlConnection))
            {
                // Every command joins Trans. When no transaction is open, the cast gives null and
                // the command runs outside any transaction.
                command.Transaction = Trans as SqlTransaction;
                command.CommandType = CommandType.StoredProcedure;
                // The timeout is truncated to whole seconds, so 90.9 seconds becomes 90. A zero
                // TimeSpan gives 0, which SqlCommand treats as no time limit.
                command.CommandTimeout = (int)Timeout.TotalSeconds;

                foreach (SPParameter param in prmStoredProcedure.Parameters)
                {
                    // Each framework parameter is converted in turn. An unsupported DBDataType
                    // throws NotSupportedException here, before anything is sent to the server.
                    command.Parameters.Add(ConvertPSParameter(param));
                }
                int returnValue = 0;
                try
                {
                    returnValue = command.ExecuteNonQuery();
                }
                catch (SqlException exception)
                {
                    // Only SqlException is wrapped; other exceptions from ExecuteNonQuery pass
                    // through unchanged.
                    throw new CouldNotRunStoredProcedureException(DatabaseName,
                                                                  DataSourceName, prmStoredProcedure, string.Empty, exception);
                }
                // Output, InputOutput and ReturnValue values are written back into the caller's
                // StoredProcedure, with DBNull mapped to null. This is how the identity and
                // disk-space methods read their results from the parameters after the call
                // returns.
                foreach (SPParameter param in prmStoredProcedure.Parameters)
                {
                    if (param.Direction == ParameterDirection.Output || param.Direction == ParameterDirection.InputOutput ||
                        param.Direction == ParameterDirection.ReturnValue)
                    {
                        if (command.Parameters[param.ParameterName].Value is DBNull)
                            param.Value = null;
                        else
                            param.Value = command.Parameters[param.ParameterName].Value;
                    }
                }
                result = returnValue;
            }
            return result;
        }

        protected override DbDataReader InternalExecuteReader(
            IReadQuery prmQuery, ReaderBehavior prmReaderBehavior, TimeSpan Timeout)
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(ToString());
            }
            if (!IsConnectionOpened)
            {
                throw new ConnectionNotOpenedException(ConnectionString);
            }
            DbDataReader result;
            try
            {
                string query = prmQuery.GetQuery();
                if (query == string.Empty)
                {
                    throw new InvalidQueryException(DatabaseName,
                                                    DataSourceName, prmQuery, "Query could not be evaluated");
                }
                StoredProcedure storedProcedure = new StoredProcedure("sp_executesql");
                storedProcedure.Parameters.AddInputParam("stmt", DBDataType.String, query);
                storedProcedure.Parameters.AddInputParam("params", DBDataType.String, prmQuery.GetParametersDefs());                
                foreach (QueryParameter queryParameter in prmQuery.Parameters)
                {
                    storedProcedure.Parameters.Add(new SPInputParameter(queryParameter));
                }
                result = InternalExecuteReader(storedProcedure, prmReaderBehavior,Timeout);
            }
            catch (CouldNotRunStoredProcedureException exception)
            {
                throw new CouldNotRunQueryException(DatabaseName,
                                                    DataSourceName, prmQuery, string.Empty, exception);
            }
            return result;
        }

        protected override DbDataReader InternalExecuteReader(
            StoredProcedure prmStoredProcedure, ReaderBehavior prmReaderBehavior, TimeSpan Timeout)
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(ToString());
            }
            if (!IsConnectionOpened)
            {
                throw new ConnectionNotOpenedException(ConnectionString);
            }
            if (prmStoredProcedure == null)
            {
                throw new ArgumentNullException("prmStoredProcedure");
            }
            // Unlike the non-query overload, the command is not placed in a using block. The
            // returned reader outlives this method, and disposing it is the caller's job.
            SqlCommand command = new SqlCommand(prmStoredProcedure.ProcName, Connection as SqlConnection);
            command.Transaction = Trans as SqlTransaction;
            command.CommandType = CommandType.StoredProcedure;
            command.CommandTimeout = (int)Timeout.TotalSeconds;            
            // hasParamterOut becomes true at the first Output, InputOutput or ReturnValue
            // parameter. Later parameters skip the check but are still added to the command.
            bool hasParamterOut = false;
            foreach (SPParameter param in prmStoredProcedure.Parameters)
            {
                if(hasParamterOut == false)
                {
                    if (param.Direction == ParameterDirection.Output ||
                        param.Direction == ParameterDirection.InputOutput ||
                        param.Direction == ParameterDirection.ReturnValue)
                    {
                        hasParamterOut = true;
                    }
                }
                command.Parameters.Add(ConvertPSParameter(param));
            }
            // When the procedure has any returning parameter, it is first run with ExecuteNonQuery
            // and then run again by ExecuteReader below. The reader therefore comes from the
            // second execution.
            if (hasParamterOut)
            {
                try
                {
                    command.ExecuteNonQuery();                    
                }
                catch (SqlException exception)
                {
                    throw new CouldNotRunStoredProcedureException(DatabaseName,
                                                                  DataSourceName, prmStoredProcedure, string.Empty, exception);
                }

            }
            SqlDataReader result = null;
            {
                try
                {
                    // ReaderBehavior is cast straight to CommandBehavior, so its members must
                    // carry the same numeric values as the matching CommandBehavior flags.
                    result = command.ExecuteReader((CommandBehavior)prmReaderBehavior);
                }
                catch (SqlException exception)
                {
                    string ExceptionReason = String.Empty;
                    // If the connection dropped during the call, the SqlException gets a reason
                    // text; otherwise the reason stays empty.
                    if (!IsConnectionOpened)
                    {
                        ExceptionReason = " The connection was closed while executing the reader";
                    }
                    throw new CouldNotRunStoredProcedureException(DatabaseName,
                                                                  DataSourceName, prmStoredProcedure, ExceptionReason, exception);

                }
                catch (InvalidOperationException exception)
                {
                    throw new CouldNotRunStoredProcedureException(DatabaseName,
                                                                  DataSourceName, prmStoredProcedure, "There is already an open DataReader associated with this Command which must be closed first...", exception);
                }
                catch (Exception exception)
                {
                    // Every other exception type also becomes CouldNotRunStoredProcedureException,
                    // so callers see one exception type from a failed reader call.
                    throw new CouldNotRunStoredProcedureException(DatabaseName,
                                                                  DataSourceName, prmStoredProcedure, "The command could not be executed.", exception);
                }
                // Output values are copied back the same way as in the non-query overload, but
                // only when some parameter returns a value.
                if (hasParamterOut)
                {
                    foreach (SPParameter param in prmStoredProcedure.Parameters)
                    {
                        if (param.Direction == ParameterDirection.Output ||
                            param.Direction == ParameterDirection.InputOutput ||
                            param.Direction == ParameterDirection.ReturnValue)
                        {
                            if (command.Parameters[param.ParameterName].Value is DBNull)
                                param.Value = null;
                            else
                                param.Value = command.Parameters[param.ParameterName].Value;
                        }
                    }
                }
                return result;
            }
        }

        #region Public Methods

        /// <summary>
        /// Maps the framework type to a SqlDbType and copies name, size, direction and value. A
        /// String with Size 0 becomes NText, and any other size becomes NVarChar of that length, so
        /// Size 40 is sent as nvarchar(40). Every parameter is marked nullable.
        /// </summary>
        public static SqlParameter ConvertPSParameter(SPParameter prmParam)
        {
            SqlDbType Type;
            switch (prmParam.DBDataType)
            {
                case DBDataType.Integer:
                    Type = SqlDbType.Int;
                    break;
                case DBDataType.Long:
                    Type = SqlDbType.BigInt;
                    break;
                case DBDataType.String:
                    if (prmParam.Size == 0)
                    {
                        Type = SqlDbType.NText;
                    } else
                    {
                        Type = SqlDbType.NVarChar;
                    }
                    break;
                case DBDataType.Real:
                    Type = SqlDbType.Real;
                    break;
                case DBDataType.Float:
                    Type = SqlDbType.Float;
                    break;
                case DBDataType.DateTime:
                    Type = SqlDbType.DateTime;
                    break;
                case DBDataType.Boolean:
                    Type = SqlDbType.Bit;
                    break;
                case DBDataType.ByteArray:
                    Type = SqlDbType.Image;
                    break;
                case DBDataType.Decimal:
                    Type = SqlDbType.Decimal;
                    break;
                default:
                    // Any DBDataType without a case above throws here, so a new enum member needs
                    // a mapping before parameters of that type can be sent.
                    throw new NotSupportedException("The type " + prmParam.DBDataType.ToString() +
                                                    " is not suported in the SPParameter class as part of the DBDataType enum.");
            }
            SqlParameter sqlParameter = new SqlParameter(prmParam.ParameterName, Type, prmParam.Size)
                                            {
                                                Direction = prmParam.Direction,
                                                Value = prmParam.Value,
                                                IsNullable = true
                                            };
            return sqlParameter;
        }

        #endregion

        #endregion

        #region Maintenance

        /// <summary>
        /// Runs spReindexTable for one table through the inherited ExecuteNonQuery. ExecuteArgs
        /// carries the 30-minute limit.
        /// </summary>
        public override void ReIndex(string prmTableName)
        {
            StoredProcedure storedProcedure = new StoredProcedure("spReindexTable");
            storedProcedure.Parameters.AddInputParam("TableName", prmTableName);
            ExecuteArgs args = new ExecuteArgs();
            args.Timeout = TIMEOUT_FOR_REINDEX;
            ExecuteNonQuery(storedProcedure, args);
        }

        public override void ReindexIfNeeded()
        {
            // This method and RebuildAllIndexes both call spReindexDatabase. They differ only in
            // the ReindexLevel passed, 1 here and 4 there, and in the timeout, 15 minutes against
            // one hour.
            StoredProcedure storedProcedure = new StoredProcedure("spReindexDatabase");
            storedProcedure.Parameters.AddInputParam("ReindexLevel", 1);
            ExecuteArgs args = new ExecuteArgs();
            args.Timeout = TIMEOUT_FOR_REINDEX_IF_NEEDED;
            ExecuteNonQuery(storedProcedure, args);
        }

        public override void RebuildAllIndexes()
        {
            StoredProcedure storedProcedure = new StoredProcedure("spReindexDatabase");
            storedProcedure.Parameters.AddInputParam("ReindexLevel", 4);
            ExecuteArgs args = new ExecuteArgs();
            args.Timeout = TIMEOUT_FOR_REBUILD_ALL_INDEXES;
            ExecuteNonQuery(storedProcedure, args);
        }

        public override void TruncateLog()
        {
            // Servers reported as 2000, 2005 or 2005 Express run spTruncateLog. Every other
            // version, including Unknown, goes to the default branch, which cycles the recovery
            // model instead.
            DatabaseProviderVersion Version = GetDataProviderVersion();
            switch (Version)
            {
                case DatabaseProviderVersion.SQL2000:
                case DatabaseProviderVersion.SQL2005:
                case DatabaseProviderVersion.SQL2005Express:
                    {
                        StoredProcedure storedProcedure = new StoredProcedure("spTruncateLog");
                        ExecuteArgs args = new ExecuteArgs();
                        args.Timeout = TIMEOUT_FOR_TRUNCATE_LOG;
                        ExecuteNonQuery(storedProcedure, args);
                        return;
                    }
                default:
                    {
                        // The switch to Simple and back is done only when the database is not
                        // already Simple; a Simple database is left as it is. SetRecoveryModel
                        // accepts only the 2008 and 2008 R2 versions, so any other version
                        // reaching this branch throws NotSupportedException there.
                        RecoveryModel recoveryModel = GetRecoveryModel();
                        if (recoveryModel != RecoveryModel.Simple)
                        {
                            SetRecoveryModel(RecoveryModel.Simple);
                            // The order matters: going back to Full last restores Full, the only
                            // model other than Simple that GetRecoveryModel can return.
                            SetRecoveryModel(RecoveryModel.Full);
                        }
                        return;
                    }
            }
        }

        public override void ShrinkLog()
        {
            StoredProcedure storedProcedure = new StoredProcedure("spShrinkLog");
            ExecuteArgs args = new ExecuteArgs();
            args.Timeout = TIMEOUT_FOR_SHRINK_LOG;
            ExecuteNonQuery(storedProcedure, args);
        }

        public override void ShrinkDatabase()
        {
            StoredProcedure storedProcedure = new StoredProcedure("spShrinkDatabase");
            ExecuteArgs args = new ExecuteArgs();
            args.Timeout = TIMEOUT_FOR_SHRINK_DATABASE;
            ExecuteNonQuery(storedProcedure, args);
        }

        /// <summary>
        /// Covers exactly the two models that GetRecoveryModel recognises and SetRecoveryModel can
        /// set.
        /// </summary>
        public enum RecoveryModel
        {
            Simple,
            Full
        }

        public void SetRecoveryModel(RecoveryModel RecoveryModel)
        {
            DatabaseProviderVersion Version = GetDataProviderVersion();
            // Only the four 2008 and 2008 R2 versions pass this check; every other version,
            // including Unknown, throws.
            if (Version != DatabaseProviderVersion.SQL2008 &&
                Version != DatabaseProviderVersion.SQL2008Express &&
                Version != DatabaseProviderVersion.SQL2008R2 &&
                Version != DatabaseProviderVersion.SQL2008R2Express)
            {
                throw new NotSupportedException("Method not supported for this database provider");
            }
            // Doubling ']' keeps the name inside the bracketed identifier, so 'Sales]X' is written
            // as '[Sales]]X]'.
            string quotedDatabaseName = (DatabaseName ?? string.Empty).Replace("]", "]]");
            IWriteQuery writeQuery = null;
            switch (RecoveryModel)
            {
                case RecoveryModel.Simple:
                    writeQuery = new ScriptQuery("ALTER DATABASE [" + quotedDatabaseName + "] SET RECOVERY SIMPLE");
                    break;
                case RecoveryModel.Full:
                    writeQuery = new ScriptQuery("ALTER DATABASE [" + quotedDatabaseName + "] SET RECOVERY FULL");
                    break;
                default:
                    throw new NotSupportedException();
            }
            ExecuteNonQuery(writeQuery);
        }

        public RecoveryModel GetRecoveryModel()
        {
            string RecoveryModel = String.Empty;
            SelectQuery selectQuery = null;
            // The database name is passed as a query parameter to DATABASEPROPERTYEX rather than
            // spliced into the text.
            selectQuery = new SelectQuery("SELECT DATABASEPROPERTYEX(@DatabaseName, 'Recovery') AS A");
            selectQuery.AddParameter("DatabaseName", DatabaseName);
            OpenConnection();
            try
            {
                using (DbDataReader reader = ExecuteReader(selectQuery))
                {
                    if (reader.Read())
                    {
                        RecoveryModel = GetDataReaderValue<string>(reader, "A");
                    }
                }
            }
            catch (Exception)
            {
                
            }
            // Only 'FULL' and 'SIMPLE' map to a member. Any other text, for example BULK_LOGGED,
            // throws, and so does the empty string left when no row is read.
            switch (RecoveryModel)
            {
                case "FULL":
                    // Inside this method the local string named RecoveryModel hides the enum type,
                    // so the enum is reached through its fully qualified global:: name.
                    return global::FENROBEX.DBFramework.SqlDataAgent.RecoveryModel.Full;
                case "SIMPLE":
                    return global::FENROBEX.DBFramework.SqlDataAgent.RecoveryModel.Simple;
                default:
                    throw new Exception("Unknown model type " + RecoveryModel);
            }
        }

        #endregion

        #region Status
        /// <summary>
        /// Get the persistent framework database version.
        /// </summary>
        /// <returns>the persistent framework version. If a version is not available null is returned</returns>
        public override Version GetDatabaseVersion()
        {
            string versionString;
            try
            {
                // Opens its own connection, and the finally closes it on every path, including the
                // early null return when spDatabaseInfo_GET yields no row.
                OpenConnection();
                StoredProcedure storedProcedure = new StoredProcedure("spDatabaseInfo_GET");
                using (DbDataReader reader = ExecuteReader(storedProcedure))
                {
                    if (!reader.Read())
                    {
                        return null;
                    }
                    // used to return "Version" upon the database table altered with the add of the additional field "edv_version"
                    // needs legacy care
                    if (reader.GetName(3) == "edv_version")
                    {
                        // GetName(3) is zero-based, so it checks the fourth column. When that
                        // column is named edv_version the text comes from it; otherwise it comes
                        // from a column named Version.
                        versionString = GetDataReaderValue<string>(reader, "edv_version");
                    }
                    else
                    {
                        versionString = GetDataReaderValue<string>(reader, "Version");
                    }
                }
            }
            catch (CouldNotRunStoredProcedureException exception)
            {
                // Only an underlying SqlException supplies its message as the reason; any other
                // inner exception leaves the reason empty.
                string ExceptionReason = string.Empty;
                if (exception.InnerException is SqlException)
                {
                    ExceptionReason = exception.InnerException.Message;
                }
                throw new CouldNotRetriveDatabaseVersionException(DatabaseName, DataSourceName,
                                                                  ExceptionReason, exception);
            }
            finally
            {
                CloseConnection();
            }
            // A null or empty version text means no version is recorded, and is returned as null
            // rather than treated as an error.
            if (String.IsNullOrEmpty(versionString))
            {
                return null;
            }
            try
            {
                return new Version(versionString);
            }
            catch (ArgumentOutOfRangeException  exception)
            {
                // ArgumentOutOfRangeException derives from ArgumentException, so it has to be
                // caught before the general ArgumentException handler at the end. Placing the base
                // class first would not compile.
                throw new CouldNotRetriveDatabaseVersionException(DatabaseName, DataSourceName, "A major, minor, build, or revision component is less than zero", exception);
            }
            catch (FormatException exception)
            {
                throw new CouldNotRetriveDatabaseVersionException(DatabaseName, DataSourceName, "At least one component of version does not parse to an integer", exception);
            }
            catch (OverflowException exception)
            {
                throw new CouldNotRetriveDatabaseVersionException(DatabaseName, DataSourceName, "At least one component of version represents a number greater than MaxValue", exception);
            }
            catch (ArgumentException exception)
            {
                throw new CouldNotRetriveDatabaseVersionException(DatabaseName, DataSourceName, "version has fewer than two components or more than four components", exception);
            }
        }

        #region Get Database Info Section

        public DataAgent GetMasterDataAgent()
        {
            // Copies this agent's connection string and changes only the catalog to master. The
            // caller owns the returned agent and must dispose it, as the methods below do with
            // using.
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(ConnectionString);
            builder.InitialCatalog = "master";
            string connectionString = builder.ConnectionString;
            builder = null;
            return new SqlDataAgent(connectionString);
        }
        public override DBStatus GetDatabaseStatus()
        {
            // Checks this agent's own database by asking master about it, so the check does not
            // need a connection to that database itself.
            return GetDatabaseStatus(DatabaseName);
        }

        private DBStatus GetDatabaseStatus(string prmDatabaseName)
        {            
            using (DataAgent dataAgent = GetMasterDataAgent())
            {
                try
                {
                    // Open failures become status values where they are recognised: a bad
                    // connection string, or a login failure identified by one specific
                    // SqlException ErrorCode. Any other OpenConnectionException yields no status
                    // here, and control moves on to the queries below.
                    dataAgent.OpenConnection();
                }
                catch (InvalidConnectionStringException)
                {
                    return DBStatus.BadConnectionString;
                }
                catch (OpenConnectionException exception)
                {
                    if (exception.InnerException != null && exception.InnerException is SqlException)
                    {
                        if (((SqlException)exception.InnerException).ErrorCode == -2146232060)
                        {
                            return DBStatus.ErrorLoggingIn;
                        }
                    }
                }
                try
                {
                    // sysdatabases has one row per database. No row means GetValue returns null,
                    // and the database is reported as not existing.
                    SelectQuery query = new SelectQuery("SELECT dbid FROM sysdatabases WHERE name = @DatabaseName");
                    query.AddParameter("DatabaseName", prmDatabaseName);
                    object A = dataAgent.GetValue(query);
                    if (A == null)
                    {
                        return DBStatus.DatabaseNotExists;
                    }
                    query =
                        new SelectQuery(
                            "SELECT CAST(DATABASEPROPERTYEX(@DatabaseName, 'Status') AS varchar(255))");
                    query.AddParameter("DatabaseName", prmDatabaseName);
                    // The 'as String' cast turns both a missing row and a DBNull cell into null.
                    // The text 'ONLINE' maps to DatabaseOnline, and any other text, for example
                    // 'OFFLINE', maps to DatabaseOffline.
                    String Status = dataAgent.GetValue(query) as String;
                    if (Status == null)
                    {
                        return DBStatus.DatabaseNotExists;
                    }
                    if (Status == "ONLINE")
                    {
                        return DBStatus.DatabaseOnline;
                    }
                    return DBStatus.DatabaseOffline;
                }
                catch (DatabaseException exception)
                {
                    // Only DatabaseException types are wrapped. The finally closes the master
                    // connection on every path, including the early returns.
                    throw new GetDatabaseStatusException(DatabaseName, DataSourceName, null, exception);
                }
                finally
                {
                    dataAgent.CloseConnection();
                }
            }
        }
         
        /// <summary>
        /// Lists online databases whose first three characters pass the prefix test, such as 'ELS',
        /// and whose characters 4 to 6 are 'TMP'. So 'ELSTMP01' is listed and 'ELSNODE01' is not.
        /// The master agent is closed in finally even if the query throws.
        /// </summary>
        public List<String> GetTempDatabaseList()
        {
            List<String> DatabaseNames = new List<String>();
            using (DataAgent dataAgent = GetMasterDataAgent())
            {                
                try
                {
                    dataAgent.OpenConnection();

                    StringBuilder query = new StringBuilder();
                    query.Append("Select [Name] AS DatabaseName ");
                    query.Append("FROM sys.sysdatabases ");
                    query.Append("WHERE CAST(DATABASEPROPERTYEX([Name], 'Status') AS varchar(255)) = 'ONLINE' AND ");
                    query.Append("      (SUBSTRING([Name], 1,3) = 'ELS' OR SUBSTRING([Name], 1,3) = 'FENROBEX') AND ");
                    query.Append("      (SUBSTRING([Name], 4,3) = 'TMP')");
                    SelectQuery selectQuery = new SelectQuery(query.ToString());
                    using (DbDataReader reader = dataAgent.ExecuteReader(selectQuery))
                    {
                        while (reader.Read())
                        {
                            String dbName = GetDataReaderValue<String>(reader, "DatabaseName");
                            DatabaseNames.Add(dbName);
                        }
                    }
                }
                finally
                {
                    dataAgent.CloseConnection();
                }
            }
            return DatabaseNames;
        }
        public List<DatabaseInfo> GetDatabaseList()
        {
            // Works in two passes. First, master lists the online databases whose name encodes a
            // component type. Then each one is opened to read its version and virtual name, and
            // any that cannot be opened or queried are dropped at the end.
            List<DatabaseInfo> DatabaseNames = new List<DatabaseInfo>();
            using (DataAgent dataAgent = GetMasterDataAgent())
            {
                try
                {
                    dataAgent.OpenConnection();

                    StringBuilder query = new StringBuilder();
                    query.Append("Select [Name] AS DatabaseName, ");
                    // SQL SUBSTRING is 1-based. For 'ELSSITE_Alpha', characters 4 to 7 give
                    // ComponentType 'SITE', and from character 9 on, LEN 13 minus 8 gives 5
                    // characters, so PhysicalName is 'Alpha'.
                    query.Append("SUBSTRING([Name], 9,LEN([NAME])-8) AS PhysicalName, ");
                    query.Append("SUBSTRING([Name], 4,4) AS ComponentType ");
                    query.Append("FROM sys.sysdatabases ");
                    query.Append("WHERE CAST(DATABASEPROPERTYEX([Name], 'Status') AS varchar(255)) = 'ONLINE' AND ");
                    query.Append("      (SUBSTRING([Name], 1,3) = 'ELS' OR SUBSTRING([Name], 1,3) = 'FENROBEX') AND ");
                    query.Append("      (SUBSTRING([Name], 4,4) = 'NODE' OR SUBSTRING([Name], 4,4) = 'SITE' ");
                    query.Append("       OR SUBSTRING([Name], 4,4) = 'SRVR')");
                    SelectQuery selectQuery = new SelectQuery(query.ToString());
                    using (DbDataReader reader = dataAgent.ExecuteReader(selectQuery))
                    {
                        while (reader.Read())
                        {
                            DatabaseInfo databaseInfo = new DatabaseInfo();
                            databaseInfo.DatabaseName = GetDataReaderValue<String>(reader, "DatabaseName");
                            databaseInfo.PhysicalName = GetDataReaderValue<String>(reader, "PhysicalName");
                            databaseInfo.Type = DataSourceType.SqlServer;
                            String NodeType = GetDataReaderValue<String>(reader, "ComponentType");
                            // NODE, SITE and SRVR are renamed to PNode, Site and Server. Any other
                            // code skips the row, because continue here applies to the while loop.
                            switch (NodeType)
                            {
                                case "NODE":
                                    databaseInfo.ComponentType = "PNode";
                                    break;
                                case "SITE":
                                    databaseInfo.ComponentType = "Site";
                                    break;
                                case "SRVR":
                                    databaseInfo.ComponentType = "Server";
                                    break;
                                default:
                                    continue;
                            }
                            DatabaseNames.Add(databaseInfo);
                        }
                    }
                }
                finally
                {
                    dataAgent.CloseConnection();
                }
            }
            // Failed names are collected in a set during the loop and removed afterwards, since
            // DatabaseNames is being enumerated and cannot be changed inside the foreach.
            HashSet<String> UnreachableDatabase = new HashSet<String>();
            
            foreach (var DatabaseInfo in DatabaseNames)
            {
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(ConnectionString);
                builder.InitialCatalog = DatabaseInfo.DatabaseName;
                // A five-second connect timeout keeps one unreachable database from stalling the
                // whole listing for the full default connect timeout.
                builder.ConnectTimeout = 5;
                string connectionString = builder.ToString();
                using (DataAgent dataAgent = new SqlDataAgent(connectionString))
                {
                    try
                    {
                        dataAgent.OpenConnection();
                    }
                    catch (OpenConnectionException)
                    {
                        // A database that cannot be opened is only marked here. Its entry stays in
                        // DatabaseNames until the filtering step after the loop.
                        UnreachableDatabase.Add(DatabaseInfo.DatabaseName);
                        continue;
                    }
                    try
                    {
                        // Reads the newest version row from whichever of the two version tables
                        // exists; if neither exists, no row comes back.
                        const string SqlVersion =
                            "IF EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'DorratorDatabaseVersions') AND type in (N'U')) " +
                            "   SELECT TOP 1 edv_version FROM DorratorDatabaseVersions ORDER BY edv_row_id DESC; " +
                            "ELSE IF EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'Conf_DatabaseInfo') AND type in (N'U')) " +
                            "   SELECT TOP 1 Version FROM Conf_DatabaseInfo ORDER BY RowID DESC;";
                        SelectQuery selectQuery = new SelectQuery(SqlVersion);
                        string Version = dataAgent.GetValue<string>(selectQuery);
                        if (!string.IsNullOrEmpty(Version))
                        {
                            try
                            {
                                // A version text that does not parse is ignored: Version stays
                                // unset, but the database is still listed.
                                Version v = new Version(Version);
                                DatabaseInfo.Version = v;
                            }
                            catch { }
                        }
                        string ConfVariable;
                        // Only PNode and Site databases have a virtual-name setting. For Server,
                        // continue ends this iteration, and the finally below still closes the
                        // connection first.
                        switch (DatabaseInfo.ComponentType)
                        {
                            case "PNode":
                                ConfVariable = "NODE_VIRTUAL_NAME";
                                break;
                            case "Site":
                                ConfVariable = "SITE_VIRTUAL_NAME";
                                break;
                            default:
                                continue;
                        }
                        string SqlVirtualName =
                           "IF EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'Conf_Configurations') AND type in (N'U')) " +
                           "SELECT conf_value FROM Conf_Configurations WHERE conf_name = '" + ConfVariable +"'";
                        selectQuery = new SelectQuery(SqlVirtualName);
                        string VirtualName = dataAgent.GetValue<string>(selectQuery);
                        // Virtual names are set only for PNode and Site entries; Server entries
                        // keep whatever VirtualName they had.
                        DatabaseInfo.VirtualName = VirtualName;
                    }
                    catch (DatabaseException)
                    {
                        // A query failure marks the database as unreachable. The Version already
                        // set on the entry is discarded along with it when the list is filtered.
                        UnreachableDatabase.Add(DatabaseInfo.DatabaseName);
                    }
                    finally
                    {
                        try
                        {
                            // Close errors are ignored, so one database failing to close does not
                            // abort the listing of the rest.
                            dataAgent.CloseConnection();
                        }
                        catch (CloseConnectionException){}
                    }
                }
            }
            if (UnreachableDatabase.Count > 0)
            {
                // The capacity is only a size hint: the number of entries minus the number of
                // unreachable names.
                List<DatabaseInfo> NewDatabases = new List<DatabaseInfo>(DatabaseNames.Count - UnreachableDatabase.Count);
                DatabaseNames.ForEach(DatabaseInfo =>
                {
                    if (!UnreachableDatabase.Contains(DatabaseInfo.DatabaseName))
                    {
                        NewDatabases.Add(DatabaseInfo);
                    }
                });
                DatabaseNames = NewDatabases;
            }
            return DatabaseNames;
        }
        #endregion

        public DatabaseSizeInfo GetDatabaseSize()
        {
            // Opens the connection itself and closes it in finally. An InvalidOperationException
            // from DatabaseSizeInfo, raised when an expected result set or row is missing, is
            // reported as GetDatabaseSizeException.
            OpenConnection();
            try
            {
                StoredProcedure storedProcedure = new StoredProcedure("spGetDatabaseSize");
                using (DbDataReader reader = ExecuteReader(storedProcedure))
                {
                    // The reader is disposed only after the struct has copied every value, since
                    // DatabaseSizeInfo reads all three result sets in its constructor.
                    return new DatabaseSizeInfo(reader);
                }
            }
            catch (InvalidOperationException exception)
            {
                throw new GetDatabaseSizeException(DatabaseName, DataSourceName, null, exception);
            }
            catch (CouldNotRunStoredProcedureException exception)
            {
                throw new GetDatabaseSizeException(DatabaseName, DataSourceName, null, exception);
            }
            finally
            {
                CloseConnection();
            }
        }

        public override int GetDiskFreeSpace()
        {
            try
            {
                StoredProcedure storedProcedure = new StoredProcedure("spGetDiskFreeSpace");
                // AddReturnParam adds a ReturnValue parameter. The non-query path copies its value
                // back, and it is unboxed as int. Unlike GetDatabaseSize, this method neither
                // opens nor closes the connection.
                storedProcedure.Parameters.AddReturnParam();
                ExecuteNonQuery(storedProcedure);
                return (int)storedProcedure.Parameters.GetReturnParam().Value;
            }
            catch (CouldNotRunStoredProcedureException exception)
            {
                throw new GetDiskFreeSpaceException(DatabaseName, DataSourceName, null, exception);
            }
        }

        #endregion

        public override DatabaseProviderVersion GetDataProviderVersion()
        {
            // Maps SERVERPROPERTY('productversion') by its prefix. '7.00' gives SQL7 and '8.00'
            // gives SQL2000. For '9.00', '10.0' and '10.50' the edition decides the exact member,
            // and any prefix not listed gives Unknown.
            DatabaseProviderVersion SQLServerVersion = DatabaseProviderVersion.Unknown;
            SelectQuery selectQuery = new SelectQuery("SELECT SERVERPROPERTY('productversion') as [Version]");
            string VersionString = null;
            try
            {
                VersionString = this.GetValue<string>(selectQuery);
            }
            catch (CouldNotRunQueryException exception)
            {
                throw new CouldNotRetriveDatabaseProviderVersionException(DatabaseName, DataSourceName, exception);
            }
            // A version such as '10.50.1' takes this branch. A version such as '10.0.1' does not,
            // because its fourth character is '0', not '5'.
            if(VersionString.StartsWith("10.50"))
            {
                string Edition = null;
                selectQuery = new SelectQuery("SELECT SERVERPROPERTY('Edition') as [Edition]");
                try
                {
                    Edition = this.GetValue<string>(selectQuery);
                }
                catch (CouldNotRunQueryException exception)
                {
                    throw new CouldNotRetriveDatabaseProviderVersionException(DatabaseName, DataSourceName, exception);
                }
                if(!String.IsNullOrEmpty(Edition))
                {
                    // An edition text containing 'Express' selects the Express member; any other
                    // non-empty edition selects the full one.
                    if (Edition.IndexOf("Express") >= 0)
                    {
                        SQLServerVersion = DatabaseProviderVersion.SQL2008R2Express;
                    }
                    else
                    {
                        SQLServerVersion = DatabaseProviderVersion.SQL2008R2;
                    }
                }
                else
                {
                    // An empty or null edition leaves the version Unknown, even though the version
                    // prefix matched.
                    SQLServerVersion = DatabaseProviderVersion.Unknown;
                }
            }
            else if (VersionString.StartsWith("10.0"))
            {
                string Edition = null;
                selectQuery = new SelectQuery("SELECT SERVERPROPERTY('Edition') as [Edition]");
                try
                {
                    Edition = this.GetValue<string>(selectQuery);
                }
                catch (CouldNotRunQueryException exception)
                {
                    throw new CouldNotRetriveDatabaseProviderVersionException(DatabaseName, DataSourceName, exception);
                }
                if (!String.IsNullOrEmpty(Edition))
                {
                    if (Edition.IndexOf("Express") >= 0)
                    {
                        SQLServerVersion = DatabaseProviderVersion.SQL2008Express;
                    }
                    else
                    {
                        SQLServerVersion = DatabaseProviderVersion.SQL2008;
                    }
                }
                else
                {
                    SQLServerVersion = DatabaseProviderVersion.Unknown;
                }
            }
            else if (VersionString.StartsWith("9.00"))
            {
                string Edition = null;
                selectQuery = new SelectQuery("SELECT SERVERPROPERTY('Edition') as [Edition]");
                try
                {
                    Edition = this.GetValue<string>(selectQuery);
                }
                catch (CouldNotRunQueryException exception)
                {
                    throw new CouldNotRetriveDatabaseProviderVersionException(DatabaseName, DataSourceName, exception);
                }
                if (!String.IsNullOrEmpty(Edition))
                {
                    if (Edition.IndexOf("Express") >= 0)
                    {
                        SQLServerVersion = DatabaseProviderVersion.SQL2005Express;
                    }
                    else
                    {
                        SQLServerVersion = DatabaseProviderVersion.SQL2005;
                    }
                }
                else
                {
                    SQLServerVersion = DatabaseProviderVersion.Unknown;
                }
            }
            else if (VersionString.StartsWith("8.00"))
            {
                SQLServerVersion = DatabaseProviderVersion.SQL2000;
            }
            else if (VersionString.StartsWith("7.00"))
            {
                SQLServerVersion = DatabaseProviderVersion.SQL7;
            }
            return SQLServerVersion;
        }

        #region DatabaseSizeInfo
        /// <summary>
        /// Built from the three result sets of spGetDatabaseSize, read in order: one row of
        /// database totals, one row of reserved, data, index and unused space, then one row per
        /// file.
        /// </summary>
        public struct DatabaseSizeInfo
        {
            public readonly string DatabaseName;
            /// <summary>
            /// Values from the first result set are kept as parsed. The four values from the second
            /// result set are divided by 1024.0 before being stored.
            /// </summary>
            public readonly double TotalDatabaseSize;
            public readonly double UnallocatedSpace;
            public readonly double TotalDataReservedSpace;
            public readonly double DataSize;
            public readonly double DataIndexSize;
            public readonly double DataUnusedSpace;
            public readonly double TotalDataFileSize;
            public readonly double TotalLogFileSize;

            public readonly ICollection<DatabaseFileInfo> Files; 

            internal DatabaseSizeInfo(DbDataReader prmReader)
            {
                if (prmReader == null)
                {
                    throw new ArgumentNullException("prmReader");
                }
                if (!prmReader.Read())
                {
                    throw new InvalidOperationException();
                }
                DatabaseName = GetDataReaderValue<string>(prmReader, "database_name");
                string databaseSize = GetDataReaderValue<string>(prmReader, "database_size");
                // Each size text ends in a three-character unit suffix, which is cut off before
                // the number is parsed with the invariant culture. A text like '120.25 MB' becomes
                // 120.25.
                TotalDatabaseSize = Convert.ToDouble(databaseSize.Substring(0, databaseSize.Length - 3), CultureInfo.InvariantCulture);
                string unallocatedspace = GetDataReaderValue<string>(prmReader, "unallocated space");
                UnallocatedSpace = Convert.ToDouble(unallocatedspace.Substring(0, unallocatedspace.Length - 3), CultureInfo.InvariantCulture);
                // Every failed NextResult or Read throws InvalidOperationException, which
                // GetDatabaseSize turns into GetDatabaseSizeException.
                if (!prmReader.NextResult())
                {
                    throw new InvalidOperationException();
                }
                if (!prmReader.Read())
                {
                    throw new InvalidOperationException();
                }
                string reserved = GetDataReaderValue<string>(prmReader, "reserved");
                // These four values are parsed as whole numbers and then divided by 1024.0, so
                // '2048 KB' becomes 2048 and then 2.0. A decimal point in the text makes
                // Convert.ToInt32 throw FormatException.
                int reservedAux = Convert.ToInt32(reserved.Substring(0, reserved.Length - 3), CultureInfo.InvariantCulture);
                TotalDataReservedSpace = (reservedAux/1024.0);
                string data = GetDataReaderValue<string>(prmReader, "data");
                int dataAux = Convert.ToInt32(data.Substring(0, data.Length - 3), CultureInfo.InvariantCulture);
                DataSize = (dataAux/1024.0);
                string indexSize = GetDataReaderValue<string>(prmReader, "index_size");
                int indexAux = Convert.ToInt32(indexSize.Substring(0, indexSize.Length - 3), CultureInfo.InvariantCulture);
                DataIndexSize = (indexAux/1024.0);
                string unused = GetDataReaderValue<string>(prmReader, "unused");
                int unusedAux = Convert.ToInt32(unused.Substring(0, unused.Length - 3), CultureInfo.InvariantCulture);
                DataUnusedSpace = (unusedAux/1024.0);
                if (!prmReader.NextResult())
                {
                    throw new InvalidOperationException();
                }
                List<DatabaseFileInfo> databaseFiles = new List<DatabaseFileInfo>();
                // The readonly totals start at zero here because every field of the struct must be
                // assigned in its constructor; the loop below adds to them.
                TotalDataFileSize = 0;
                TotalLogFileSize = 0;
                while (prmReader.Read())
                {
                    DatabaseFileInfo databaseFileInfo = new DatabaseFileInfo(prmReader);
                    databaseFiles.Add(databaseFileInfo);
                    // Each file's Size is added to either the data total or the log total by its
                    // type. DatabaseFileInfo throws for any other type, so every file counts in
                    // exactly one total.
                    switch (databaseFileInfo.FileType)
                    {
                        case DatabaseFileInfo.DatabaseFileType.Data:
                            TotalDataFileSize += databaseFileInfo.Size;
                            break;
                        case DatabaseFileInfo.DatabaseFileType.Log:
                            TotalLogFileSize += databaseFileInfo.Size;
                            break;
                    }
                }
                // Files keeps the file rows in the order the procedure returned them.
                Files = databaseFiles;
            }
        }

        public struct DatabaseFileInfo
        {
            public readonly string FileName;
            public readonly DatabaseFileType FileType;
            public readonly double Size;
            public readonly double? MaxSize;
            public readonly double Growth;
            public readonly GrowthUnits GrowthType;

            /// <summary>
            /// Reads the row the reader is currently on; the caller has already advanced it with
            /// Read.
            /// </summary>
            internal DatabaseFileInfo(DbDataReader prmReader)
            {
                if (prmReader == null)
                {
                    throw new ArgumentNullException("prmReader");
                }
                FileName = GetDataReaderValue<string>(prmReader, "FileName");
                string FileType = GetDataReaderValue<string>(prmReader, "FileType");
                // Only 'DATA' and 'LOG' are accepted. Any other type text throws
                // InvalidOperationException, which aborts the whole size read.
                switch (FileType)
                {
                    case "DATA":
                        this.FileType = DatabaseFileType.Data;
                        break;
                    case "LOG":
                        this.FileType = DatabaseFileType.Log;
                        break;
                    default:
                        throw new InvalidOperationException();
                }
                Size = GetDataReaderValue<double>(prmReader, "Size_MB");
                // A NULL maximum size is kept as null rather than being read as a double.
                if (prmReader.IsDBNull(prmReader.GetOrdinal("MaxSize_MB")))
                {
                    MaxSize = null;
                }
                else
                {
                    MaxSize = GetDataReaderValue<double>(prmReader, "MaxSize_MB");
                }
                Growth = GetDataReaderValue<double>(prmReader, "Growth");
                string grothType = GetDataReaderValue<string>(prmReader, "GrowthType");
                // Growth is read as a plain number, and GrowthType says how to interpret it: 'MB'
                // means megabytes and 'Percent' means a percentage. Any other text throws.
                switch (grothType)
                {
                    case "MB":
                        GrowthType = GrowthUnits.Megabytes;
                        break;
                    case "Percent":
                        GrowthType = GrowthUnits.Percent;
                        break;
                    default:
                        throw new InvalidOperationException();
                }
            }

            public enum DatabaseFileType
            {
                Data,
                Log
            }

            public enum GrowthUnits
            {
                Megabytes,
                Percent
            }
        }
        #endregion

    }
}
