using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Globalization;
using FENROBEX.Server.DataBase.Data;
using System.Threading.Tasks;

using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.DataBase.DBFramework.StoredProcedures;

namespace FENROBEX.Server.DataBase.DBFramework.DataAgents
{
    /// <summary>
    /// Connection, Trans, ConnectionString, DatabaseName, IsDisposed and IsConnectionOpened come
    /// from DataAgent. The overrides below read and replace Trans, and they cast Connection and
    /// Trans to the SqlClient types whenever a command needs them.
    /// </summary>
    public class SqlDataAgent : DataAgent
    {
        #region Members

        #region Fields
        /// <summary>
        /// Timeouts handed to ExecuteArgs by the maintenance methods below, one field for each
        /// operation. Each field is used by exactly one method, so changing one affects only that
        /// operation.
        /// </summary>
        private readonly TimeSpan TIMEOUT_FOR_TRUNCATE_LOG = TimeSpan.FromMinutes(30);
        private readonly TimeSpan TIMEOUT_FOR_SHRINK_LOG = TimeSpan.FromMinutes(30);
        private readonly TimeSpan TIMEOUT_FOR_SHRINK_DATABASE = TimeSpan.FromHours(2);
        private readonly TimeSpan TIMEOUT_FOR_REBUILD_ALL_INDEXES = TimeSpan.FromHours(1);
        private readonly TimeSpan TIMEOUT_FOR_REINDEX = TimeSpan.FromHours(1);
        private readonly TimeSpan TIMEOUT_FOR_REINDEX_IF_NEEDED = TimeSpan.FromHours(1);
        /// <summary>
        /// 1024 * 1024. GetDiskFreeSpace multiplies megabyte counts by this value in long
        /// arithmetic, so a reading of 500 becomes 524,288,000 bytes.
        /// </summary>
        private readonly long BYTES_IN_MB = 1048576;
        #endregion
        #region Nested Classes
        #region DatabaseSizeInfo Class
        /// <summary>
        /// Snapshot of a database's size built from the three result sets returned by
        /// spGetDatabaseSize. Every size field holds bytes, whatever unit the server text used, so
        /// callers never convert units themselves.
        /// </summary>
        public class DatabaseSizeInfo
        {
            #region Fields
            /// <summary>
            /// TotalDatabaseSize and UnallocatedSpace come from the first result set as megabyte
            /// text. The four Data* fields come from the second result set as kilobyte text.
            /// TotalDataFileSize and TotalLogFileSize are sums of Size over the rows of the third
            /// set.
            /// </summary>
            public readonly long TotalDatabaseSize;
            public readonly long UnallocatedSpace;
            public readonly long TotalDataReservedSpace;
            public readonly long DataSize;
            public readonly long DataIndexSize;
            public readonly long DataUnusedSpace;
            public readonly long TotalDataFileSize;
            public readonly long TotalLogFileSize;
            public readonly ICollection<DatabaseFileInfo> Files;
            public readonly string DatabaseName;
            /// <summary>
            /// Unit factors used only by the constructor's parsing. They repeat the outer class's
            /// megabyte constant because a nested class cannot read the outer instance's fields.
            /// </summary>
            private readonly long BYTES_IN_MB = 1048576;
            private readonly long BYTES_IN_KB = 1024;
            #endregion

            #region Constructors
            /// <summary>
            /// Moves forward through the reader exactly once: the first row of result set one, the
            /// first row of result set two, then every row of result set three. A missing row or
            /// result set throws InvalidOperationException, which GetDatabaseSize rewraps as
            /// GetDatabaseSizeException. The reader stays owned by the caller, which disposes it
            /// after construction.
            /// </summary>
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

                this.DatabaseName = DataAgent.GetDataReaderValue<string>(prmReader, "database_name");

                // The text ends in a three-character unit suffix that is cut off before parsing
                // with the invariant culture, so the decimal separator must be a dot. For example
                // "250.75 MB" becomes 250.75, and 250.75 * 1048576 = 262,930,432 bytes. Any
                // fraction of a byte is dropped by the cast to long.
                string dbSize = DataAgent.GetDataReaderValue<string>(prmReader, "database_size");
                double tempDbsize = Convert.ToDouble(dbSize.Substring(0, dbSize.Length - 3), CultureInfo.InvariantCulture);
                this.TotalDatabaseSize = (long)(BYTES_IN_MB * tempDbsize);

                // Same suffix stripping and megabyte scaling as database_size. The column name
                // contains a space and must match the result set exactly, or GetDataReaderValue
                // cannot find it.
                string strUnallocSpace = DataAgent.GetDataReaderValue<string>(prmReader, "unallocated space");
                double tempUnallocSpace = Convert.ToDouble(strUnallocSpace.Substring(0, strUnallocSpace.Length - 3), CultureInfo.InvariantCulture);
                this.UnallocatedSpace = (long)(BYTES_IN_MB * tempUnallocSpace);

                // Moves to the second result set. Unlike the first, its values are whole kilobyte
                // counts and are parsed as integers.
                if (!prmReader.NextResult())
                {
                    throw new InvalidOperationException();
                }

                if (!prmReader.Read())
                {
                    throw new InvalidOperationException();
                }

                // Parsed with Convert.ToInt32, so the text before the suffix must be a whole
                // number. "2048 KB" gives 2048 * 1024 = 2,097,152 bytes. The int is widened to
                // long before the multiplication, so large values do not overflow the product.
                string reservedSpace = DataAgent.GetDataReaderValue<string>(prmReader, "reserved");
                int tempReservedSpace2 = Convert.ToInt32(reservedSpace.Substring(0, reservedSpace.Length - 3), CultureInfo.InvariantCulture);
                this.TotalDataReservedSpace = tempReservedSpace2 * BYTES_IN_KB;

                string strDataSpace = DataAgent.GetDataReaderValue<string>(prmReader, "data");
                int tempDataSpace2 = Convert.ToInt32(strDataSpace.Substring(0, strDataSpace.Length - 3), CultureInfo.InvariantCulture);
                this.DataSize = BYTES_IN_KB * tempDataSpace2;

                string tempIndexSize = DataAgent.GetDataReaderValue<string>(prmReader, "index_size");
                int tempIndexSize2 = Convert.ToInt32(tempIndexSize.Substring(0, tempIndexSize.Length - 3), CultureInfo.InvariantCulture);
                this.DataIndexSize = tempIndexSize2 * BYTES_IN_KB;

                string strUnusedSpace = DataAgent.GetDataReaderValue<string>(prmReader, "unused");
                int tempDataUnusedSpace2 = Convert.ToInt32(strUnusedSpace.Substring(0, strUnusedSpace.Length - 3), CultureInfo.InvariantCulture);
                this.DataUnusedSpace = tempDataUnusedSpace2 * BYTES_IN_KB;

                // The third result set has one row per database file and may be empty. In that
                // case Files is an empty list and both file totals stay at zero.
                if (!prmReader.NextResult())
                {
                    throw new InvalidOperationException();
                }

                List<DatabaseFileInfo> files = new List<DatabaseFileInfo>();
                this.TotalDataFileSize = 0;
                this.TotalLogFileSize = 0;

                while (prmReader.Read())
                {
                    DatabaseFileInfo fileInfo = new DatabaseFileInfo(prmReader);
                    files.Add(fileInfo);
                    // The DatabaseFileInfo constructor throws for any file type other than DATA or
                    // LOG, so every row reaches one of the two summing cases.
                    switch (fileInfo.FileType)
                    {
                        case DatabaseFileInfo.DatabaseFileType.Data:
                            this.TotalDataFileSize += fileInfo.Size;
                            break;
                        case DatabaseFileInfo.DatabaseFileType.Log:
                            this.TotalLogFileSize += fileInfo.Size;
                            break;
                        default: break;
                    }
                }

                // Files is the List built above, exposed through ICollection. Its order is the row
                // order of the third result set.
                this.Files = files;
            }
            #endregion  
        }
        #endregion
        #region DatabaseFileInfo Struct

        /// <summary>
        /// One row of the file list. Sizes are read directly as longs from the *_Bytes columns
        /// rather than parsed from text with units, as the totals in DatabaseSizeInfo are.
        /// </summary>
        public struct DatabaseFileInfo
        {
            #region Nested Enums
            public enum DatabaseFileType
            {
                Data,
                Log
            }

            /// <summary>
            /// Tells how the Growth value is to be read. It is filled from the GrowthType text
            /// column, independently of Growth itself.
            /// </summary>
            public enum GrowthUnits
            {
                Bytes,
                Percent
            }
            #endregion

            #region Fields
            public readonly string FileName;
            public readonly DatabaseFileType FileType;
            public readonly long Size;
            public readonly long? MaxSize;
            public readonly long Growth;
            public readonly GrowthUnits GrowthType;
            #endregion

            #region Constructors
            /// <summary>
            /// Reads only the reader's current row and never calls Read, so the caller must
            /// position the reader first. An unknown FileType or GrowthType throws
            /// InvalidOperationException, which aborts the whole DatabaseSizeInfo construction as
            /// well.
            /// </summary>
            internal DatabaseFileInfo(DbDataReader prmReader)
            {
                if (prmReader == null)
                {
                    throw new ArgumentNullException("prmReader");
                }

                this.FileName = DataAgent.GetDataReaderValue<string>(prmReader, "FileName");
                string fileType = DataAgent.GetDataReaderValue<string>(prmReader, "FileType");
                // Matching is exact and case-sensitive, so "Data" or "log" would throw rather than
                // map.
                switch (fileType)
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

                this.Size = DataAgent.GetDataReaderValue<long>(prmReader, "Size_Bytes");
                // The column is checked for DBNull through its ordinal first, so a NULL becomes a
                // null MaxSize instead of going through GetDataReaderValue<long>.
                if (prmReader.IsDBNull(prmReader.GetOrdinal("MaxSize_Bytes")))
                {
                    this.MaxSize = null;
                }
                else
                {
                    this.MaxSize = DataAgent.GetDataReaderValue<long>(prmReader, "MaxSize_Bytes");
                }
                this.Growth = DataAgent.GetDataReaderValue<long>(prmReader, "Growth_Bytes");
                string growthType = DataAgent.GetDataReaderValue<string>(prmReader, "GrowthType");
                // Same exact, case-sensitive matching as FileType. Only the two listed words are
                // accepted.
                switch (growthType)
                {
                    case "Bytes":
                        this.GrowthType = GrowthUnits.Bytes;
                        break;
                    case "Percent":
                        this.GrowthType = GrowthUnits.Percent;
                        break;
                    default:
                        throw new InvalidOperationException();
                }
            }
            #endregion
        }
        #endregion
        #endregion

        #region Other Members
        /// <summary>
        /// The two recovery settings this class can read or write. GetRecoveryModel throws for any
        /// other value reported by the server.
        /// </summary>
        public enum RecoveryModel
        {
            Simple,
            Full
        }
        #endregion
        #endregion
        #region Construction and Initiation

        /// <summary>
        /// Only forwards the connection string. GetMasterDataAgent and GetDatabaseList also build
        /// agents this way, from copies of this agent's connection string with the catalog or
        /// timeout edited.
        /// </summary>
        public SqlDataAgent(string prmConnectionString)
            : base(prmConnectionString)
        {

        }

        #endregion

        #region Overriden Methods
        /// <summary>
        /// Supplies a SqlConnection for the connection string. The many "Connection as
        /// SqlConnection" casts below rely on the connection being of this type.
        /// </summary>
        protected override DbConnection GetConnectionInstance(string prmConnectionString)
        {
            return new SqlConnection(prmConnectionString);
        }

        /// <summary>
        /// Opens the connection and turns driver errors into framework exceptions. A SqlException
        /// becomes UnableToOpenConnectionException, with "Password Has Expired" added for the two
        /// error numbers checked. An InvalidOperationException, which SqlConnection.Open raises
        /// when the connection is already open or has no data source, becomes
        /// InvalidConnectionStringException.
        /// </summary>
        protected override void PhysicalOpenConnection()
        {
            if (this.Connection == null)
            {
                throw new InvalidOperationException("The connection object is not defined");
            }
            try
            {
                this.Connection.Open();
            }
            catch (SqlException ex)
            {
                string additionalInfo = string.Empty;
                // Only these two error numbers add extra text. Every other SqlException is
                // rewrapped with an empty additionalInfo.
                if (ex.Number == 18487 || ex.Number == 18488)
                {
                    additionalInfo = "Password Has Expired";
                }

                throw new UnableToOpenConnectionException(this.ConnectionString, additionalInfo, ex);
            }
            catch (InvalidOperationException ex)
            {
                throw new InvalidConnectionStringException(this.Connection.ConnectionString, ex);
            }

        }

        /// <summary>
        /// Asynchronous twin of PhysicalOpenConnection with the same exception mapping. The two
        /// must be changed together so that sync and async callers see the same errors.
        /// </summary>
        protected override async Task PhysicalOpenConnectionAsync()
        {
            if (this.Connection == null)
            {
                throw new InvalidOperationException("The connection object is not defined");
            }
            try
            {
                await this.Connection.OpenAsync();
            }
            catch (SqlException ex)
            {
                string additionalInfo = string.Empty;
                if (ex.Number == 18487 || ex.Number == 18488)
                {
                    additionalInfo = "Password Has Expired";
                }

                throw new UnableToOpenConnectionException(this.ConnectionString, additionalInfo, ex);
            }
            catch (InvalidOperationException ex)
            {
                throw new InvalidConnectionStringException(this.Connection.ConnectionString, ex);
            }

        }

        /// <summary>
        /// Only SqlException is rewrapped, as CloseConnectionException. A missing connection object
        /// throws InvalidOperationException before any close is attempted.
        /// </summary>
        protected override void PhysicalCloseConnection()
        {
            if (this.Connection == null)
            {
                throw new InvalidOperationException("The connection object is not defined");
            }

            try
            {
                this.Connection.Close();
            }
            catch (SqlException ex)
            {
                throw new CloseConnectionException(this.Connection.ConnectionString, ex);
            }
        }

        /// <summary>
        /// Starts a transaction only when none is held, so repeated calls share the first
        /// transaction until commit or rollback sets Trans back to null. BeginTransaction raises
        /// InvalidOperationException, for example when the connection is closed, and that is
        /// rewrapped as BeginTransactionException.
        /// </summary>
        protected override void PhysicalBeginTransaction()
        {
            if (this.Connection == null)
            {
                throw new InvalidOperationException("The connection object is not defined");
            }

            try
            {
                if (this.Trans == null)
                {
                    this.Trans = this.Connection.BeginTransaction();
                }
            }
            catch (InvalidOperationException ex)
            {
                throw new BeginTransactionException(DatabaseName, DataSourceName, ex);
            }
        }

        /// <summary>
        /// Same as the parameterless overload but with an isolation level. When a transaction
        /// already exists it is kept, and the level given here is not applied to it.
        /// </summary>
        protected override void PhysicalBeginTransaction(IsolationLevel isolationLevel)
        {
            try
            {
                if (this.Trans == null)
                {
                    this.Trans = this.Connection.BeginTransaction(isolationLevel);
                }
            }
            catch (InvalidOperationException ex)
            {
                throw new BeginTransactionException(DatabaseName, DataSourceName, ex);
            }
        }

        /// <summary>
        /// Commits and releases the held transaction. When no transaction is open the call does
        /// nothing and does not throw.
        /// </summary>
        protected override void PhysicalCommitTransaction()
        {
            if (this.Connection == null)
            {
                throw new InvalidOperationException("The connection object is not defined");
            }
            try
            {
                // After commit the transaction is disposed and set to null, so a later begin
                // starts a new one.
                if (Trans != null)
                {
                    Trans.Commit();
                    Trans.Dispose();
                    Trans = null;
                }
            }
            catch (InvalidOperationException ex)
            {
                // InvalidOperationException is split by connection state: a Broken connection
                // gives BrokenConnectionException, and any other state is reported as a
                // transaction already committed or rolled back. This catch must stay before the
                // general Exception catch.
                if (this.Connection.State == ConnectionState.Broken)
                {
                    throw new BrokenConnectionException(this.ConnectionString, ex);
                }

                throw new InvalidTransactionStateException(this.DatabaseName, this.DataSourceName, "The transaction has already been committed or rolled back.", ex);
            }
            catch (Exception ex)
            {
                // Any other failure, including SqlException raised by the commit itself, becomes
                // CommitTransactionException.
                throw new CommitTransactionException(this.DatabaseName, this.DataSourceName, ex);
            }
        }

        /// <summary>
        /// Mirror of the commit path. It rolls back, disposes and clears Trans, and maps errors the
        /// same way, with RollbackTransactionException as the fallback.
        /// </summary>
        protected override void PhysicalRollbackTransaction()
        {
            if (this.Connection == null)
            {
                throw new InvalidOperationException("The connection object is not defined");
            }
            try
            {
                if (Trans != null)
                {
                    Trans.Rollback();
                    Trans.Dispose();
                    Trans = null;
                }
            }
            catch (InvalidOperationException ex)
            {
                if (this.Connection.State == ConnectionState.Broken)
                {
                    throw new BrokenConnectionException(this.Connection.ConnectionString, ex);
                }

                throw new InvalidTransactionStateException(this.DatabaseName, this.DataSourceName, "The transaction has already been committed or rolled back.", ex);
            }
            catch (Exception ex)
            {
                throw new RollbackTransactionException(this.DatabaseName, this.DataSourceName, ex);
            }
        }

        /// <summary>
        /// Returns the first column of the first row, or null when the result has no rows. The
        /// query text and its declaration list become the stmt and params arguments of
        /// sp_executesql. One input parameter follows for each query parameter, so the statement
        /// runs parameterized on the server. The call then goes through the base ExecuteReader with
        /// the StoredProcedure.
        /// </summary>
        protected override object InternalGetValue(IReadQuery prmQuery)
        {
            if (this.IsDisposed)
            {
                throw new ObjectDisposedException(this.ToString());
            }
            if (!this.IsConnectionOpened)
            {
                throw new ConnectionNotOpenedException(this.ConnectionString);
            }

            try
            {
                string query = prmQuery.GetQuery();

                // Only an exactly empty string is rejected here. Whitespace or other unusable text
                // goes on to the server and fails there instead.
                if (query == string.Empty)
                {
                    throw new InvalidQueryException(DatabaseName, DataSourceName, prmQuery, "Query could not be evaluated");
                }

                StoredProcedure sp = new StoredProcedure("sp_executesql");
                sp.Parameters.AddInputParam("stmt", DBDataType.String, query);
                // Unlike the write paths, params is always added here, even when the query
                // declares no parameters.
                sp.Parameters.AddInputParam("params", DBDataType.String, prmQuery.GetParametersDefs());
                foreach (QueryParameter p in prmQuery.Parameters)
                {
                    sp.Parameters.Add(new SPInputParameter(p));
                }


                // SingleResult restricts the reader to the first result set. The value is copied
                // out before the using block closes the reader.
                using (DbDataReader reader = this.ExecuteReader(sp, DataAgent.ReaderBehavior.SingleResult))
                {
                    if (!reader.HasRows)
                    {
                        return null;
                    }
                    reader.Read();
                    return reader.GetValue(0);
                }
            }
            catch (CouldNotRunStoredProcedureException ex)
            {
                // Stored-procedure failures are rewrapped as query failures, so the exception
                // carries the caller's IReadQuery rather than the generated sp_executesql call.
                throw new CouldNotRunQueryException(DatabaseName, DataSourceName, prmQuery, string.Empty, ex);
            }
        }

        /// <summary>
        /// Runs a write query through sp_executesql and returns the affected-row count from the
        /// stored-procedure overload. The params argument is left out when the query declares no
        /// parameters, because sp_executesql accepts a statement alone.
        /// </summary>
        protected override int InternalExecuteNonQuery(IWriteQuery prmQuery, TimeSpan Timeout)
        {
            if (this.IsDisposed)
            {
                throw new ObjectDisposedException(this.ToString());
            }
            if (!this.IsConnectionOpened)
            {
                throw new ConnectionNotOpenedException(this.ConnectionString);
            }

            try
            {
                string query = prmQuery.GetQuery();

                if (query == string.Empty)
                {
                    throw new InvalidQueryException(DatabaseName, DataSourceName, prmQuery, "Query could not be evaluated");
                }

                StoredProcedure sp = new StoredProcedure("sp_executesql");
                sp.Parameters.AddInputParam("stmt", DBDataType.String, query);
                string queryParamDefs = prmQuery.GetParametersDefs();
                // Skipping an empty declaration list means a parameterless statement is sent with
                // stmt only. Query parameters are still appended below and would need matching
                // declarations.
                if (!String.IsNullOrEmpty(queryParamDefs))
                {
                    sp.Parameters.AddInputParam("params", DBDataType.String, queryParamDefs);
                }
                foreach (QueryParameter p in prmQuery.Parameters)
                {
                    sp.Parameters.Add(new SPInputParameter(p));
                }

                return InternalExecuteNonQuery(sp, Timeout);
            }
            catch (CouldNotRunStoredProcedureException ex)
            {
                throw new CouldNotRunQueryException(DatabaseName, DataSourceName, prmQuery, string.Empty, ex);
            }
        }

        protected override int InternalExecuteNonQuery(InsertQuery prmQuery, TimeSpan Timeout, out int? prmIdentity)
        {
            if (this.IsDisposed)
            {
                throw new ObjectDisposedException(this.ToString());
            }
            if (!IsConnectionOpened)
            {
                throw new ConnectionNotOpenedException(this.ConnectionString);
            }

            try
            {
                StringBuilder str = new StringBuilder();
                str.Append(prmQuery.GetQuery());

                if (str.Length == 0)
                {
                    throw new InvalidQueryException(DatabaseName, DataSourceName, prmQuery, "Query could not be evaluated");
                }

                // Added only after the emptiness check, so an empty query is still rejected
                // instead of running the identity assignment alone.
                str.Append("; SET @pIdentity = SCOPE_IDENTITY();");


                StoredProcedure sp = new StoredProcedure("sp_executesql");
                sp.Parameters.AddInputParam("stmt", DBDataType.String, str.ToString());
                string queryParamDefs = prmQuery.GetParametersDefs();
                // This definition is joined with a comma only when the query has definitions of its
                // own.
                queryParamDefs += string.IsNullOrEmpty(queryParamDefs) ? "@pIdentity INT OUTPUT" : ", @pIdentity INT OUTPUT";
                sp.Parameters.AddInputParam("params", DBDataType.String, queryParamDefs);
                foreach (QueryParameter p in prmQuery.Parameters)
                {
                    sp.Parameters.Add(new SPInputParameter(p));
                }
                // The output parameter is read back below by the same name, so the two uses must
                // stay spelled alike. Its INT type matches the OUTPUT declaration in params.
                sp.Parameters.AddOutputParam("pIdentity", DBDataType.Integer);


                int result = InternalExecuteNonQuery(sp, Timeout);

                // The stored-procedure overload maps DBNull to null when copying outputs back. So
                // null here means SCOPE_IDENTITY returned NULL, as it does when no identity value
                // was produced in scope. Otherwise the Int-typed output is unboxed as int.
                if (sp.Parameters["pIdentity"].Value == null)
                {
                    prmIdentity = null;
                }
                else
                {
                    prmIdentity = (int)sp.Parameters["pIdentity"].Value;
                }
                return result;
            }
            catch (CouldNotRunStoredProcedureException ex)
            {
                throw new CouldNotRunQueryException(DatabaseName, DataSourceName, prmQuery, string.Empty, ex);
            }
        }

        /// <summary>
        /// Core synchronous stored-procedure execution. It builds a StoredProcedure command on the
        /// current connection and transaction, converts each SPParameter with ConvertPSParameter,
        /// runs it, and returns the row count reported by ExecuteNonQuery. The synchronous
        /// IWriteQuery and InsertQuery overloads end here.
        /// </summary>
        protected override int InternalExecuteNonQuery(StoredProcedure prmStoredProcedure, TimeSpan Timeout)
        {
            if (this.IsDisposed)
            {
                throw new ObjectDisposedException(this.ToString());
            }
            if (!this.IsConnectionOpened)
            {
                throw new ConnectionNotOpenedException(this.ConnectionString);
            }
            if (prmStoredProcedure == null)
            {
                throw new ArgumentNullException("prmStoredProcedure");
            }

            using (SqlCommand cmd = new SqlCommand(prmStoredProcedure.ProcName, Connection as SqlConnection))
            {
                // Trans may be null, which leaves the command outside any transaction. When a
                // local transaction is open, SqlClient refuses commands that are not enlisted in
                // it, which is why commands in this class set Transaction before running.
                cmd.Transaction = Trans as SqlTransaction;
                cmd.CommandType = CommandType.StoredProcedure;
                // TotalSeconds is truncated by the int cast, so 90.9 seconds becomes 90. A zero
                // TimeSpan gives CommandTimeout 0, which SqlClient treats as no limit.
                cmd.CommandTimeout = (int)Timeout.TotalSeconds;
                foreach (SPParameter sqlParam in prmStoredProcedure.Parameters)
                {
                    cmd.Parameters.Add(ConvertPSParameter(sqlParam));
                }

                int returnValue = 0;

                try
                {
                    returnValue = cmd.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    throw new CouldNotRunStoredProcedureException(DatabaseName, DataSourceName, prmStoredProcedure, string.Empty, ex);
                }

                // Output, InputOutput and ReturnValue parameters are copied back by name onto the
                // caller's SPParameter objects, with DBNull turned into null. The insert overload
                // reads pIdentity this way after the call returns.
                foreach (SPParameter currParam in prmStoredProcedure.Parameters)
                {
                    if (currParam.Direction == ParameterDirection.Output ||
                        currParam.Direction == ParameterDirection.InputOutput ||
                        currParam.Direction == ParameterDirection.ReturnValue)
                    {
                        if (cmd.Parameters[currParam.ParameterName].Value is DBNull)
                        {
                            currParam.Value = null;
                        }
                        else
                        {
                            currParam.Value = cmd.Parameters[currParam.ParameterName].Value;
                        }
                    }
                }
                return returnValue;
            }
        }

        /// <summary>
        /// Runs a list of scripts in order on one reused command, with bulk copies interleaved.
        /// Each entry whose text equals BULK_INSERT_STR takes the next BulkInfo from bulkInfoList.
        /// For [script, BULK, script, BULK] the two placeholders use bulkInfoList[0] and
        /// bulkInfoList[1], so the list needs at least as many entries as there are placeholders.
        /// Bulk copies use the same connection and transaction as the scripts, so with a
        /// transaction open they commit or roll back together.
        /// </summary>
        protected override void InternalExecuteWithBulk(List<ScriptQuery> prmQueryList, TimeSpan Timeout, List<BulkInfo> bulkInfoList)
        {
            if (this.IsDisposed)
            {
                throw new ObjectDisposedException(this.ToString());
            }

            if (!this.IsConnectionOpened)
            {
                throw new ConnectionNotOpenedException(this.ConnectionString);
            }

            SqlConnection conn = Connection as SqlConnection;
            using (SqlCommand cmd = new SqlCommand())
            {
                cmd.Connection = conn;
                cmd.Transaction = Trans as SqlTransaction;
                cmd.CommandTimeout = (int)Timeout.TotalSeconds;
                int bulkCount = 0;

                for (int i = 0; i < prmQueryList.Count; i++)
                {
                    // Placeholders are matched by exact text. A placeholder never touches cmd, so
                    // the command's parameters stay as the previous script left them, which is
                    // cleared.
                    if (prmQueryList[i].GetQuery() == BULK_INSERT_STR)
                    {
                        BulkCopy(bulkInfoList[bulkCount], Connection as SqlConnection, Trans as SqlTransaction);
                        bulkCount++;
                        continue;
                    }
                    ScriptQuery currentPrmQuery = prmQueryList[i];
                    cmd.CommandText = prmQueryList[i].GetQuery();
                    // Scripts without parameters run once as written.
                    if (currentPrmQuery.Parameters.Count > 0)
                    {

                        // The first parameter alone decides whether the script repeats per row.
                        // Its ValueCount sets how many executions follow, and other parameters are
                        // not checked against it.
                        QueryParameter sample = currentPrmQuery.Parameters.First();
                        if (sample.HasMultiValues)
                        {
                            List<IList> listOfObjectValList = new List<IList>();
                            List<SqlParameter> singleValues = new List<SqlParameter>();
                            // List-valued parameters are added to the command first and scalar
                            // ones after, so the list parameters occupy indices 0 to
                            // numOfParameters-1. The row loop sets cmd.Parameters[j] by that
                            // position and would write into the wrong parameter if this order
                            // changed.
                            foreach (QueryParameter p in currentPrmQuery.Parameters)
                            {
                                SqlParameter param = null;
                                if (p.Value is IList)
                                {
                                    IList objectValList;
                                    param = ConvertQueryParameter(p.DataType, p.ParameterName, p.Size, ParameterDirection.Input, p.Value, out objectValList);
                                    listOfObjectValList.Add(objectValList);
                                    cmd.Parameters.Add(param);
                                }
                                else
                                {
                                    param = ConvertQueryParameter(p.DataType, p.ParameterName, p.Size, ParameterDirection.Input, p.Value);

                                    singleValues.Add(param);
                                }
                            }
                            foreach (SqlParameter p in singleValues)
                            {
                                cmd.Parameters.Add(p);
                            }
                            // Prepare is called once, after the parameter set is complete. Each
                            // row then only swaps values on the same prepared command.
                            cmd.Prepare();
                            int numOfParameters = listOfObjectValList.Count;

                            int numOfValues = sample.ValueCount;


                            // Example: two list parameters with three values each plus one scalar
                            // give three executions, where row i uses element i of each list and
                            // the unchanged scalar. Every list must hold at least ValueCount
                            // elements. List elements are assigned as stored; only the Real and
                            // Float lists had null and NaN turned into DBNull by the converter.
                            for (int i1 = 0; i1 < numOfValues; i1++)
                            {
                                for (int j = 0; j < numOfParameters; j++)
                                {
                                    cmd.Parameters[j].Value = listOfObjectValList[j][i1];
                                }

                                cmd.ExecuteNonQuery();
                            }

                            // Clearing lets the next script start with an empty parameter
                            // collection on the same command.
                            cmd.Parameters.Clear();
                        }
                        else
                        {
                            // Single-execution path: the parameter is created without a value, and
                            // then null is mapped to DBNull.Value here.
                            foreach (QueryParameter p in currentPrmQuery.Parameters)
                            {
                                SqlParameter param = ConvertQueryParameter(p.DataType, p.ParameterName, p.Size, ParameterDirection.Input);
                                param.Value = p.Value ?? DBNull.Value;
                                cmd.Parameters.Add(param);
                            }
                            cmd.ExecuteNonQuery();
                            cmd.Parameters.Clear();
                        }
                    }
                    else
                    {
                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Same per-script flow as InternalExecuteWithBulk, but without bulk placeholders, without
        /// the disposed and open-connection checks, and without Prepare. Two differences must be
        /// kept when editing either method: here null list elements are sent as DBNull.Value on
        /// every row, and single-execution parameters are created as InputOutput, with Size 1 when
        /// the value is null.
        /// </summary>
        protected override void InternalExecuteNonQuery(List<ScriptQuery> prmQueryList, TimeSpan Timeout)
        {
            SqlConnection conn = Connection as SqlConnection;
            using (SqlCommand cmd = new SqlCommand())
            {
                cmd.Connection = conn;
                cmd.Transaction = Trans as SqlTransaction;
                cmd.CommandTimeout = (int)Timeout.TotalSeconds;

                foreach (ScriptQuery currentPrmQuery in prmQueryList)
                {
                    cmd.CommandText = currentPrmQuery.GetQuery();

                    if (currentPrmQuery.Parameters.Count > 0)
                    {
                        QueryParameter sample = currentPrmQuery.Parameters.First();
                        if (sample.HasMultiValues)
                        {
                            List<IList> listOfObjectValList = new List<IList>();
                            List<SqlParameter> singleValues = new List<SqlParameter>();
                            foreach (QueryParameter p in currentPrmQuery.Parameters)
                            {
                                IList objectValList;
                                SqlParameter param = null;
                                if (p.Value is IList)
                                {
                                    param = ConvertQueryParameter(p.DataType, p.ParameterName, p.Size, ParameterDirection.Input, p.Value, out objectValList);
                                    listOfObjectValList.Add(objectValList);
                                    cmd.Parameters.Add(param);
                                }
                                else
                                {
                                    param = ConvertQueryParameter(p.DataType, p.ParameterName, p.Size, ParameterDirection.Input, p.Value);
                                    singleValues.Add(param);
                                }
                            }
                            foreach (SqlParameter p in singleValues)
                            {
                                cmd.Parameters.Add(p);
                            }

                            int numOfParameters = listOfObjectValList.Count;

                            int numOfValues = sample.ValueCount;

                            for (int i = 0; i < numOfValues; i++)
                            {
                                for (int j = 0; j < numOfParameters; j++)
                                {
                                    // Per-row null check, so a list with gaps such as [5, null, 7]
                                    // sends NULL for the middle row instead of leaving the value
                                    // unset.
                                    if (listOfObjectValList[j][i] != null)
                                    {
                                        cmd.Parameters[j].Value = listOfObjectValList[j][i];
                                    }
                                    else
                                    {
                                        cmd.Parameters[j].Value = DBNull.Value;
                                    }
                                }

                                cmd.ExecuteNonQuery();
                            }

                            cmd.Parameters.Clear();
                        }
                        else
                        {
                            foreach (QueryParameter p in currentPrmQuery.Parameters)
                            {
                                // The parameter is created without a value and filled just below.
                                // A null value gets Size 1 alongside DBNull.
                                SqlParameter param = ConvertQueryParameter(p.DataType, p.ParameterName, p.Size, ParameterDirection.InputOutput);
                                if (p.Value != null)
                                {
                                    param.Value = p.Value;
                                }
                                else
                                {
                                    param.Size = 1;
                                    param.Value = DBNull.Value;
                                }
                                cmd.Parameters.Add(param);
                            }
                            cmd.ExecuteNonQuery();
                            cmd.Parameters.Clear();
                        }
                    }
                    else
                    {
                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Runs every script except the last as a non-query and returns a reader only for the last
        /// one. If the last script is a multi-value script, it repeats per row like the others and
        /// the method returns null; an empty list also returns null. No CommandTimeout is set here,
        /// so SqlCommand's default applies.
        /// </summary>
        protected override DbDataReader InternalExecuteReader(List<ScriptQuery> prmQueryList)
        {
            DbDataReader reader = null;
            int counter = 1;
            int numOfQueries = prmQueryList.Count;
            using (SqlCommand cmd = new SqlCommand())
            {
                cmd.Connection = Connection as SqlConnection;
                cmd.Transaction = Trans as SqlTransaction;

                foreach (ScriptQuery currentPrmQuery in prmQueryList)
                {
                    cmd.CommandText = currentPrmQuery.GetQuery();
                    if (currentPrmQuery.Parameters.Count > 0)
                    {
                        QueryParameter sample = currentPrmQuery.Parameters.First();
                        if (sample.HasMultiValues)
                        {
                            List<IList> listOfObjectValList = new List<IList>();
                            List<SqlParameter> singleValues = new List<SqlParameter>();
                            foreach (QueryParameter p in currentPrmQuery.Parameters)
                            {
                                IList objectValList;
                                SqlParameter param = null;
                                if (p.Value is IList)
                                {
                                    param = ConvertQueryParameter(p.DataType, p.ParameterName, p.Size, ParameterDirection.Input, p.Value, out objectValList);
                                    listOfObjectValList.Add(objectValList);
                                    cmd.Parameters.Add(param);
                                }
                                else
                                {
                                    param = ConvertQueryParameter(p.DataType, p.ParameterName, p.Size, ParameterDirection.Input, p.Value);
                                    singleValues.Add(param);
                                }
                            }
                            foreach (SqlParameter p in singleValues)
                            {
                                cmd.Parameters.Add(p);
                            }
                            int numOfParameters = listOfObjectValList.Count;
                            int numOfValues = sample.ValueCount;


                            for (int i = 0; i < numOfValues; i++)
                            {
                                for (int j = 0; j < numOfParameters; j++)
                                {
                                    if (listOfObjectValList[j][i] != null)
                                    {
                                        cmd.Parameters[j].Value = listOfObjectValList[j][i];
                                    }
                                    else
                                    {
                                        cmd.Parameters[j].Value = DBNull.Value;
                                    }
                                }
                                cmd.ExecuteNonQuery();
                            }

                            cmd.Parameters.Clear();
                        }
                        else
                        {
                            foreach (QueryParameter p in currentPrmQuery.Parameters)
                            {
                                // Values go through the converter, so null becomes DBNull, and
                                // Real or Float values that read as NaN become DBNull too.
                                SqlParameter param = ConvertQueryParameter(p.DataType, p.ParameterName, p.Size, ParameterDirection.Input, p.Value);
                                cmd.Parameters.Add(param);
                            }

                            // counter starts at 1 and is increased after each script, so it equals
                            // numOfQueries only on the last script.
                            if (counter == numOfQueries)
                            {
                                reader = cmd.ExecuteReader();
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
                        if (counter == numOfQueries)
                        {
                            reader = cmd.ExecuteReader();
                        }
                        else
                        {
                            cmd.ExecuteNonQuery();
                        }
                    }

                    counter++;
                }
            }

            return reader;
        }

        /// <summary>
        /// Runs each script on its own command, without setting Transaction or a timeout. A script
        /// whose text starts with an upper-case S is run with ExecuteReader and every other one
        /// with ExecuteNonQuery. The reader returned comes from the last script that matched, or is
        /// null when none did.
        /// </summary>
        protected override DbDataReader InternalExecuteReaderInMiddle(List<ScriptQuery> prmQueryList)
        {
            DbDataReader reader = null;

            foreach (ScriptQuery query in prmQueryList)
            {
                using (SqlCommand cmd = new SqlCommand(query.GetQuery(), Connection as SqlConnection))
                {
                    foreach (QueryParameter p in query.Parameters)
                    {
                        cmd.Parameters.Add(ConvertQueryParameter(p.DataType, p.ParameterName, p.Size, ParameterDirection.Input, p.Value));
                    }

                    // The test is on the first character alone and is case-sensitive, so "select
                    // ..." or text with leading spaces runs as a non-query.
                    if (cmd.CommandText.StartsWith("S"))
                    {
                        reader = cmd.ExecuteReader();
                    }
                    else
                    {
                        cmd.ExecuteNonQuery();
                    }
                }
            }

            return reader;
        }

        /// <summary>
        /// Wraps the query in sp_executesql the way InternalGetValue does, then passes it to the
        /// stored-procedure reader overload with the caller's behavior and timeout. The reader it
        /// returns stays open and the caller must close it.
        /// </summary>
        protected override DbDataReader InternalExecuteReader(IReadQuery prmQuery, ReaderBehavior prmReaderBehavior, TimeSpan Timeout)
        {
            if (this.IsDisposed)
            {
                throw new ObjectDisposedException(this.ToString());
            }
            if (!this.IsConnectionOpened)
            {
                throw new ConnectionNotOpenedException(this.ConnectionString);
            }
            try
            {
                string query = prmQuery.GetQuery();

                if (query == string.Empty)
                {
                    throw new InvalidQueryException(DatabaseName, DataSourceName, prmQuery, "Query could not be evaluated");
                }

                StoredProcedure sp = new StoredProcedure("sp_executesql");
                sp.Parameters.AddInputParam("stmt", DBDataType.String, query);
                sp.Parameters.AddInputParam("params", DBDataType.String, prmQuery.GetParametersDefs());
                foreach (QueryParameter p in prmQuery.Parameters)
                {
                    sp.Parameters.Add(new SPInputParameter(p));
                }

                return InternalExecuteReader(sp, prmReaderBehavior, Timeout);
            }
            catch (CouldNotRunStoredProcedureException ex)
            {
                throw new CouldNotRunQueryException(DatabaseName, DataSourceName, prmQuery, string.Empty, ex);
            }
        }

        /// <summary>
        /// Returns an open SqlDataReader. The command is not in a using block, so it lives on with
        /// the reader after this method returns. When any parameter is an output kind, the
        /// procedure first runs as a non-query so output values are filled, and then runs again to
        /// produce the reader. In that case its work on the server is done twice.
        /// </summary>
        protected override DbDataReader InternalExecuteReader(StoredProcedure prmStoredProcedure, ReaderBehavior prmReaderBehavior, TimeSpan Timeout)
        {
            if (this.IsDisposed)
            {
                throw new ObjectDisposedException(this.ToString());
            }
            if (!this.IsConnectionOpened)
            {
                throw new ConnectionNotOpenedException(this.ConnectionString);
            }
            if (prmStoredProcedure == null)
            {
                throw new ArgumentNullException("prmStoredProcedure");
            }

            SqlCommand cmd = new SqlCommand(prmStoredProcedure.ProcName, Connection as SqlConnection);
            cmd.Transaction = Trans as SqlTransaction;
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandTimeout = (int)Timeout.TotalSeconds;

            bool HasOutParameters = false;

            foreach (SPParameter sqlParam in prmStoredProcedure.Parameters)
            {
                // HasOutParameters only ever changes from false to true. Once it is set, the
                // direction test is skipped for the rest of the parameters, but every parameter is
                // still added.
                if (!HasOutParameters)
                {
                    if (sqlParam.Direction == ParameterDirection.Output ||
                        sqlParam.Direction == ParameterDirection.InputOutput ||
                        sqlParam.Direction == ParameterDirection.ReturnValue)
                    {
                        HasOutParameters = true;
                    }
                }

                cmd.Parameters.Add(ConvertPSParameter(sqlParam));
            }

            // The pre-run has its own catch, so a failure here is reported before any reader is
            // opened.
            if (HasOutParameters)
            {
                try
                {
                    cmd.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    throw new CouldNotRunStoredProcedureException(DatabaseName, DataSourceName, prmStoredProcedure, string.Empty, ex);
                }
            }

            SqlDataReader sqlReader = null;
            try
            {
                // ReaderBehavior is cast straight to CommandBehavior, so its numeric values must
                // match the CommandBehavior flags for the request to mean the same thing.
                sqlReader = cmd.ExecuteReader((CommandBehavior)prmReaderBehavior);
            }
            catch (SqlException ex)
            {
                string additionalInfo = string.Empty;
                if (!this.IsConnectionOpened)
                {
                    additionalInfo = " The connection was closed while executing the reader";
                }

                throw new CouldNotRunStoredProcedureException(this.DatabaseName, this.DataSourceName, prmStoredProcedure, additionalInfo, ex);
            }
            catch (InvalidOperationException ex)
            {
                // Each non-SqlException failure gets a fixed message: an open reader on the
                // command for InvalidOperationException, and a generic one for anything else. The
                // original exception is kept as the inner exception.
                throw new CouldNotRunStoredProcedureException(this.DatabaseName, this.DataSourceName, prmStoredProcedure, "There is already an open DataReader associated with this Command which must be closed first...", ex);
            }
            catch (Exception ex)
            {
                throw new CouldNotRunStoredProcedureException(this.DatabaseName, this.DataSourceName, prmStoredProcedure, "The command could not be executed.", ex);
            }


            // The copy-back uses the same name-based, DBNull-to-null rule as the non-query path,
            // and runs after the reader has been opened.
            if (HasOutParameters)
            {
                foreach (SPParameter currParam in prmStoredProcedure.Parameters)
                {
                    if (currParam.Direction == ParameterDirection.Output ||
                        currParam.Direction == ParameterDirection.InputOutput ||
                        currParam.Direction == ParameterDirection.ReturnValue)
                    {
                        if (cmd.Parameters[currParam.ParameterName].Value is DBNull)
                        {
                            currParam.Value = null;
                        }
                        else
                        {
                            currParam.Value = cmd.Parameters[currParam.ParameterName].Value;
                        }
                    }
                }
            }

            return sqlReader;
        }

        /// <summary>
        /// Asynchronous form of the IWriteQuery overload. It wraps the query in sp_executesql the
        /// same way and also leaves out empty params, then awaits the async stored-procedure
        /// overload.
        /// </summary>
        protected override async Task<int> InternalExecuteNonQueryAsync(IWriteQuery prmQuery, TimeSpan Timeout)
        {
            if (this.IsDisposed)
            {
                throw new ObjectDisposedException(this.ToString());
            }
            if (!this.IsConnectionOpened)
            {
                throw new ConnectionNotOpenedException(this.ConnectionString);
            }
            try
            {
                string query = prmQuery.GetQuery();

                if (query == string.Empty)
                {
                    throw new InvalidQueryException(DatabaseName, DataSourceName, prmQuery, "Query could not be evaluated");
                }

                StoredProcedure sp = new StoredProcedure("sp_executesql");
                sp.Parameters.AddInputParam("stmt", DBDataType.String, query);
                string queryParamDefs = prmQuery.GetParametersDefs();
                if (!String.IsNullOrEmpty(queryParamDefs))
                {
                    sp.Parameters.AddInputParam("params", DBDataType.String, queryParamDefs);
                }
                foreach (QueryParameter p in prmQuery.Parameters)
                {
                    sp.Parameters.Add(new SPInputParameter(p));
                }

                return await InternalExecuteNonQueryAsync(sp, Timeout);
            }
            catch (CouldNotRunStoredProcedureException ex)
            {
                throw new CouldNotRunQueryException(DatabaseName, DataSourceName, prmQuery, string.Empty, ex);
            }
        }

        /// <summary>
        /// Asynchronous insert. It builds the same identity-returning statement and pIdentity
        /// OUTPUT declaration as the synchronous overload, and returns the affected-row count from
        /// the async stored-procedure overload.
        /// </summary>
        protected override async Task<int> InternalExecuteNonQueryAsync(InsertQuery prmQuery, TimeSpan Timeout)
        {
            if (this.IsDisposed)
            {
                throw new ObjectDisposedException(this.ToString());
            }

            if (!this.IsConnectionOpened)
            {
                throw new ConnectionNotOpenedException(this.ConnectionString);
            }

            try
            {
                StringBuilder str = new StringBuilder();
                str.Append(prmQuery.GetQuery());

                if (str.Length == 0)
                {
                    throw new InvalidQueryException(DatabaseName, DataSourceName, prmQuery, "Query could not be evaluated");
                }

                str.Append("; SET @pIdentity = SCOPE_IDENTITY();");

                StoredProcedure sp = new StoredProcedure("sp_executesql");
                sp.Parameters.AddInputParam("stmt", DBDataType.String, str.ToString());
                string queryParamDefs = prmQuery.GetParametersDefs();
                queryParamDefs += string.IsNullOrEmpty(queryParamDefs) ? "@pIdentity INT OUTPUT" : ", @pIdentity INT OUTPUT";
                sp.Parameters.AddInputParam("params", DBDataType.String, queryParamDefs);
                foreach (QueryParameter p in prmQuery.Parameters)
                {
                    sp.Parameters.Add(new SPInputParameter(p));
                }
                sp.Parameters.AddOutputParam("pIdentity", DBDataType.Integer);

                return await InternalExecuteNonQueryAsync(sp, Timeout);
            }
            catch (CouldNotRunStoredProcedureException ex)
            {
                throw new CouldNotRunQueryException(DatabaseName, DataSourceName, prmQuery, string.Empty, ex);
            }
        }

        /// <summary>
        /// Asynchronous core for the async write overloads. Apart from awaiting
        /// ExecuteNonQueryAsync it matches the synchronous stored-procedure overload, including the
        /// timeout truncation and the output copy-back after completion.
        /// </summary>
        protected override async Task<int> InternalExecuteNonQueryAsync(StoredProcedure prmStoredProcedure, TimeSpan Timeout)
        {
            if (this.IsDisposed)
            {
                throw new ObjectDisposedException(this.ToString());
            }
            if (!this.IsConnectionOpened)
            {
                throw new ConnectionNotOpenedException(this.ConnectionString);
            }
            if (prmStoredProcedure == null)
            {
                throw new ArgumentNullException("prmStoredProcedure");
            }

            using (SqlCommand cmd = new SqlCommand(prmStoredProcedure.ProcName, Connection as SqlConnection))
            {
                cmd.Transaction = Trans as SqlTransaction;
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandTimeout = (int)Timeout.TotalSeconds;

                foreach (SPParameter sqlParam in prmStoredProcedure.Parameters)
                {
                    cmd.Parameters.Add(ConvertPSParameter(sqlParam));
                }

                int returnValue = 0;

                try
                {
                    returnValue = await cmd.ExecuteNonQueryAsync();
                }
                catch (SqlException ex)
                {
                    throw new CouldNotRunStoredProcedureException(DatabaseName, DataSourceName, prmStoredProcedure, string.Empty, ex);
                }

                foreach (SPParameter currParam in prmStoredProcedure.Parameters)
                {
                    if (currParam.Direction == ParameterDirection.Output ||
                        currParam.Direction == ParameterDirection.InputOutput ||
                        currParam.Direction == ParameterDirection.ReturnValue)
                    {
                        if (cmd.Parameters[currParam.ParameterName].Value is DBNull)
                        {
                            currParam.Value = null;
                        }
                        else
                        {
                            currParam.Value = cmd.Parameters[currParam.ParameterName].Value;
                        }
                    }
                }
                return returnValue;
            }
        }

        /// <summary>
        /// Asynchronous InternalExecuteWithBulk. It uses the same placeholder matching, list-first
        /// parameter order and Prepare, and awaits bulk copies and executions one after another on
        /// the shared command.
        /// </summary>
        protected override async Task InternalExecuteWithBulkAsync(List<ScriptQuery> prmQueryList, TimeSpan Timeout, List<BulkInfo> bulkInfoList)
        {
            if (this.IsDisposed)
            {
                throw new ObjectDisposedException(this.ToString());
            }

            if (!this.IsConnectionOpened)
            {
                throw new ConnectionNotOpenedException(this.ConnectionString);
            }

            SqlConnection conn = Connection as SqlConnection;
            using (SqlCommand cmd = new SqlCommand())
            {
                cmd.Connection = conn;
                cmd.Transaction = Trans as SqlTransaction;
                cmd.CommandTimeout = (int)Timeout.TotalSeconds;
                int bulkCount = 0;

                for (int i = 0; i < prmQueryList.Count; i++)
                {
                    // bulkInfoList is consumed in order, so bulkCount must advance exactly once
                    // per placeholder for later placeholders to get their own BulkInfo.
                    if (prmQueryList[i].GetQuery() == BULK_INSERT_STR)
                    {
                        await BulkCopyAsync(bulkInfoList[bulkCount], Connection as SqlConnection, Trans as SqlTransaction);
                        bulkCount++;
                        continue;
                    }
                    ScriptQuery currentPrmQuery = prmQueryList[i];
                    cmd.CommandText = prmQueryList[i].GetQuery();
                    if (currentPrmQuery.Parameters.Count > 0)
                    {

                        QueryParameter sample = currentPrmQuery.Parameters.First();
                        if (sample.HasMultiValues)
                        {
                            List<IList> listOfObjectValList = new List<IList>();
                            List<SqlParameter> singleValues = new List<SqlParameter>();
                            foreach (QueryParameter p in currentPrmQuery.Parameters)
                            {
                                SqlParameter param = null;
                                if (p.Value is IList)
                                {
                                    IList objectValList;
                                    param = ConvertQueryParameter(p.DataType, p.ParameterName, p.Size, ParameterDirection.Input, p.Value, out objectValList);
                                    listOfObjectValList.Add(objectValList);
                                    cmd.Parameters.Add(param);

                                }
                                else
                                {
                                    param = ConvertQueryParameter(p.DataType, p.ParameterName, p.Size, ParameterDirection.Input, p.Value);

                                    singleValues.Add(param);
                                }
                            }
                            foreach (SqlParameter p in singleValues)
                            {
                                cmd.Parameters.Add(p);
                            }
                            cmd.Prepare();
                            int numOfParameters = listOfObjectValList.Count;

                            int numOfValues = sample.ValueCount;

                            for (int i1 = 0; i1 < numOfValues; i1++)
                            {
                                for (int j = 0; j < numOfParameters; j++)
                                {
                                    cmd.Parameters[j].Value = listOfObjectValList[j][i1];
                                }

                                await cmd.ExecuteNonQueryAsync();
                            }

                            cmd.Parameters.Clear();
                        }
                        else
                        {
                            foreach (QueryParameter p in currentPrmQuery.Parameters)
                            {
                                SqlParameter param = ConvertQueryParameter(p.DataType, p.ParameterName, p.Size, ParameterDirection.Input);

                                param.Value = p.Value ?? DBNull.Value;

                                cmd.Parameters.Add(param);
                            }
                            await cmd.ExecuteNonQueryAsync();
                            cmd.Parameters.Clear();
                        }
                    }
                    else
                    {
                        await cmd.ExecuteNonQueryAsync();
                    }
                }
            }
        }

        /// <summary>
        /// Asynchronous form of the script-list non-query. In its single-execution path each value
        /// goes through the converter, so nulls become DBNull with Size 1 and NaN Real or Float
        /// values become DBNull. Parameters are created as InputOutput.
        /// </summary>
        protected override async Task InternalExecuteNonQueryAsync(List<ScriptQuery> prmQueryList, TimeSpan Timeout)
        {
            SqlConnection conn = Connection as SqlConnection;
            using (SqlCommand cmd = new SqlCommand())
            {
                cmd.Connection = conn;
                cmd.Transaction = Trans as SqlTransaction;
                cmd.CommandTimeout = (int)Timeout.TotalSeconds;

                foreach (ScriptQuery currentPrmQuery in prmQueryList)
                {
                    cmd.CommandText = currentPrmQuery.GetQuery();

                    if (currentPrmQuery.Parameters.Count > 0)
                    {
                        QueryParameter sample = currentPrmQuery.Parameters.First();
                        if (sample.HasMultiValues)
                        {
                            List<IList> listOfObjectValList = new List<IList>();
                            List<SqlParameter> singleValues = new List<SqlParameter>();
                            foreach (QueryParameter p in currentPrmQuery.Parameters)
                            {

                                SqlParameter param = null;
                                if (p.Value is IList)
                                {
                                    IList objectValList;
                                    param = ConvertQueryParameter(p.DataType, p.ParameterName, p.Size, ParameterDirection.Input, p.Value, out objectValList);
                                    listOfObjectValList.Add(objectValList);
                                    cmd.Parameters.Add(param);

                                }
                                else
                                {
                                    param = ConvertQueryParameter(p.DataType, p.ParameterName, p.Size, ParameterDirection.Input, p.Value);

                                    singleValues.Add(param);
                                }
                            }
                            foreach (SqlParameter p in singleValues)
                            {
                                cmd.Parameters.Add(p);
                            }

                            int numOfParameters = listOfObjectValList.Count;

                            int numOfValues = sample.ValueCount;

                            for (int i = 0; i < numOfValues; i++)
                            {
                                for (int j = 0; j < numOfParameters; j++)
                                {
                                    if (listOfObjectValList[j][i] != null)
                                    {
                                        cmd.Parameters[j].Value = listOfObjectValList[j][i];
                                    }
                                    else
                                    {
                                        cmd.Parameters[j].Value = DBNull.Value;
                                    }
                                }

                                await cmd.ExecuteNonQueryAsync();
                            }

                            cmd.Parameters.Clear();
                        }
                        else
                        {
                            foreach (QueryParameter p in currentPrmQuery.Parameters)
                            {
                                // The value is passed to the converter here instead of being set
                                // afterwards, so NaN handling applies in this path.
                                SqlParameter param = ConvertQueryParameter(p.DataType, p.ParameterName, p.Size, ParameterDirection.InputOutput, p.Value);
                                cmd.Parameters.Add(param);
                            }
                            await cmd.ExecuteNonQueryAsync();
                            cmd.Parameters.Clear();
                        }
                    }
                    else
                    {
                        await cmd.ExecuteNonQueryAsync();
                    }
                }
            }
        }

        /// <summary>
        /// Asynchronous counterpart that wraps the read query in sp_executesql and awaits the
        /// stored-procedure reader overload. Its exception rewrapping matches the synchronous
        /// version.
        /// </summary>
        protected override async Task<DbDataReader> InternalExecuteReaderAsync(IReadQuery prmQuery, ReaderBehavior prmReaderBehavior, TimeSpan Timeout)
        {
            if (this.IsDisposed)
            {
                throw new ObjectDisposedException(this.ToString());
            }
            if (!this.IsConnectionOpened)
            {
                throw new ConnectionNotOpenedException(this.ConnectionString);
            }

            try
            {
                string query = prmQuery.GetQuery();

                if (query == string.Empty)
                {
                    throw new InvalidQueryException(DatabaseName, DataSourceName, prmQuery, "Query could not be evaluated");
                }

                StoredProcedure sp = new StoredProcedure("sp_executesql");
                sp.Parameters.AddInputParam("stmt", DBDataType.String, query);
                sp.Parameters.AddInputParam("params", DBDataType.String, prmQuery.GetParametersDefs());
                foreach (QueryParameter p in prmQuery.Parameters)
                {
                    sp.Parameters.Add(new SPInputParameter(p));
                }

                return await InternalExecuteReaderAsync(sp, prmReaderBehavior, Timeout);
            }
            catch (CouldNotRunStoredProcedureException ex)
            {
                throw new CouldNotRunQueryException(DatabaseName, DataSourceName, prmQuery, string.Empty, ex);
            }
        }

        /// <summary>
        /// Asynchronous form of the stored-procedure reader. It has the same non-query pre-run when
        /// output parameters exist, the same exception messages and the same copy-back of output
        /// values.
        /// </summary>
        protected override async Task<DbDataReader> InternalExecuteReaderAsync(StoredProcedure prmStoredProcedure, ReaderBehavior prmReaderBehavior, TimeSpan Timeout)
        {
            if (this.IsDisposed)
            {
                throw new ObjectDisposedException(this.ToString());
            }
            if (!this.IsConnectionOpened)
            {
                throw new ConnectionNotOpenedException(this.ConnectionString);
            }
            if (prmStoredProcedure == null)
            {
                throw new ArgumentNullException("prmStoredProcedure");
            }
            SqlCommand cmd = new SqlCommand(prmStoredProcedure.ProcName, Connection as SqlConnection);
            cmd.Transaction = Trans as SqlTransaction;
            cmd.CommandType = CommandType.StoredProcedure;

            cmd.CommandTimeout = (int)Timeout.TotalSeconds;
            bool HasOutParameters = false;
            foreach (SPParameter sqlParam in prmStoredProcedure.Parameters)
            {
                if (!HasOutParameters)
                {
                    if (sqlParam.Direction == ParameterDirection.Output ||
                        sqlParam.Direction == ParameterDirection.InputOutput ||
                        sqlParam.Direction == ParameterDirection.ReturnValue)
                    {
                        HasOutParameters = true;
                    }
                }

                cmd.Parameters.Add(ConvertPSParameter(sqlParam));
            }


            if (HasOutParameters)
            {
                try
                {
                    await cmd.ExecuteNonQueryAsync();
                }
                catch (SqlException ex)
                {
                    throw new CouldNotRunStoredProcedureException(DatabaseName, DataSourceName, prmStoredProcedure, string.Empty, ex);
                }
            }

            SqlDataReader sqlReader = null;
            try
            {
                sqlReader = await cmd.ExecuteReaderAsync((CommandBehavior)prmReaderBehavior);
            }
            catch (SqlException ex)
            {
                string additionalInfo = string.Empty;
                if (!this.IsConnectionOpened)
                {
                    additionalInfo = " The connection was closed while executing the reader";
                }

                throw new CouldNotRunStoredProcedureException(this.DatabaseName, this.DataSourceName, prmStoredProcedure, additionalInfo, ex);
            }
            catch (InvalidOperationException ex)
            {
                throw new CouldNotRunStoredProcedureException(this.DatabaseName, this.DataSourceName, prmStoredProcedure, "There is already an open DataReader associated with this Command which must be closed first...", ex);
            }
            catch (Exception ex)
            {
                throw new CouldNotRunStoredProcedureException(this.DatabaseName, this.DataSourceName, prmStoredProcedure, "The command could not be executed.", ex);
            }
            if (HasOutParameters)
            {
                foreach (SPParameter currParam in prmStoredProcedure.Parameters)
                {
                    if (currParam.Direction == ParameterDirection.Output ||
                        currParam.Direction == ParameterDirection.InputOutput ||
                        currParam.Direction == ParameterDirection.ReturnValue)
                    {
                        if (cmd.Parameters[currParam.ParameterName].Value is DBNull)
                        {
                            currParam.Value = null;
                        }
                        else
                        {
                            currParam.Value = cmd.Parameters[currParam.ParameterName].Value;
                        }
                    }
                }
            }
            return sqlReader;
        }

        /// <summary>
        /// Asynchronous script-list reader. Compared with the synchronous version, it prepares
        /// multi-value commands, does not map null list elements to DBNull, and creates
        /// single-execution parameters without a value before setting Value with null mapped to
        /// DBNull.
        /// </summary>
        protected override async Task<DbDataReader> InternalExecuteReaderAsync(List<ScriptQuery> prmQueryList)
        {
            DbDataReader reader = null;
            int counter = 1;
            int numOfQueries = prmQueryList.Count;
            using (SqlCommand cmd = new SqlCommand())
            {
                cmd.Connection = Connection as SqlConnection;
                cmd.Transaction = Trans as SqlTransaction;
                foreach (ScriptQuery currentPrmQuery in prmQueryList)
                {
                    cmd.CommandText = currentPrmQuery.GetQuery();
                    if (currentPrmQuery.Parameters.Count > 0)
                    {
                        QueryParameter sample = currentPrmQuery.Parameters.First();
                        if (sample.HasMultiValues)
                        {
                            List<IList> listOfObjectValList = new List<IList>();
                            List<SqlParameter> singleValues = new List<SqlParameter>();
                            foreach (QueryParameter p in currentPrmQuery.Parameters)
                            {
                                IList objectValList;
                                SqlParameter param = null;
                                if (p.Value is IList)
                                {
                                    param = ConvertQueryParameter(p.DataType, p.ParameterName, p.Size, ParameterDirection.Input, p.Value, out objectValList);
                                    listOfObjectValList.Add(objectValList);
                                    cmd.Parameters.Add(param);
                                }
                                else
                                {
                                    param = ConvertQueryParameter(p.DataType, p.ParameterName, p.Size, ParameterDirection.Input, p.Value);
                                    singleValues.Add(param);
                                }
                            }
                            foreach (SqlParameter p in singleValues)
                            {
                                cmd.Parameters.Add(p);
                            }
                            cmd.Prepare();
                            int numOfParameters = listOfObjectValList.Count;
                            int numOfValues = sample.ValueCount;

                            for (int i = 0; i < numOfValues; i++)
                            {
                                for (int j = 0; j < numOfParameters; j++)
                                {
                                    cmd.Parameters[j].Value = listOfObjectValList[j][i];
                                }
                                await cmd.ExecuteNonQueryAsync();
                            }

                            cmd.Parameters.Clear();
                        }
                        else
                        {
                            foreach (QueryParameter p in currentPrmQuery.Parameters)
                            {
                                SqlParameter param = ConvertQueryParameter(p.DataType, p.ParameterName, p.Size, ParameterDirection.Input);
                                param.Value = p.Value ?? DBNull.Value;
                                cmd.Parameters.Add(param);
                            }

                            if (counter == numOfQueries)
                            {
                                reader = await cmd.ExecuteReaderAsync();
                            }
                            else
                            {
                                await cmd.ExecuteNonQueryAsync();
                            }

                            cmd.Parameters.Clear();
                        }
                    }
                    else
                    {
                        if (counter == numOfQueries)
                        {
                            // When the last script has no parameters, its reader is opened with
                            // the synchronous ExecuteReader, while every other execution in this
                            // method is awaited.
                            reader = cmd.ExecuteReader();
                        }
                        else
                        {
                            await cmd.ExecuteNonQueryAsync();
                        }
                    }

                    counter++;
                }
            }

            return reader;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Converts a framework parameter through the value-less overload and then assigns Value
        /// directly. A null Value therefore stays null rather than becoming DBNull, and Real or
        /// Float NaN values are passed on unchanged.
        /// </summary>
        public static SqlParameter ConvertPSParameter(SPParameter prmParam)
        {
            SqlParameter param = ConvertQueryParameter(prmParam.DBDataType, prmParam.ParameterName, prmParam.Size, prmParam.Direction);
            param.Value = prmParam.Value;

            return param;
        }

        /// <summary>
        /// Maps DBDataType to SqlDbType and sets a single value. Real and Float return through
        /// ConvertNaNToDBNull. For the other types a null value becomes DBNull.Value with Size 1.
        /// An unlisted DBDataType throws NotSupportedException naming the type.
        /// </summary>
        private static SqlParameter ConvertQueryParameter(DBDataType dataType, string paramName, int paramSize, ParameterDirection paramDirection, object val)
        {
            SqlParameter retVal;
            SqlDbType retType;
            switch (dataType)
            {
                case DBDataType.Integer: retType = SqlDbType.Int; break;
                case DBDataType.Long: retType = SqlDbType.BigInt; break;
                case DBDataType.String: retType = SqlDbType.NVarChar; break;
                case DBDataType.Real:
                    retType = SqlDbType.Real;
                    // Returning here skips the shared null handling below, so the Size 1 setting
                    // is not applied to Real or Float parameters.
                    return ConvertNaNToDBNull(paramName, paramDirection, val, retType);
                case DBDataType.Float:
                    retType = SqlDbType.Float;
                    return ConvertNaNToDBNull(paramName, paramDirection, val, retType);
                case DBDataType.DateTime: retType = SqlDbType.DateTime; break;
                case DBDataType.Boolean: retType = SqlDbType.Bit; break;
                case DBDataType.ByteArray: retType = SqlDbType.VarBinary; break;
                case DBDataType.Decimal: retType = SqlDbType.Decimal; break;
                case DBDataType.Byte: retType = SqlDbType.TinyInt; break;
                default: throw new NotSupportedException("The type " + dataType.ToString() + " is not suported in the SPParameter class as part of the DBDataType enum.");
            }
            object tempObj;
            retVal = new SqlParameter(paramName, retType);
            retVal.Direction = paramDirection;
            // IsNullable is set on every parameter built by these converters, so DBNull values are
            // accepted in any direction.
            retVal.IsNullable = true;
            if (val != null)
            {
                tempObj = val;
            }
            else
            {
                retVal.Size = 1;
                tempObj = DBNull.Value;
            }
            retVal.Value = tempObj;

            return retVal;
        }

        /// <summary>
        /// For Real and Float, a null value, or one whose ToString() is exactly "NaN", is sent as
        /// DBNull. A NaN double whose text form is "NaN" is therefore stored as NULL.
        /// </summary>
        private static SqlParameter ConvertNaNToDBNull(string paramName, ParameterDirection paramDirection, object val, SqlDbType type)
        {
            object tempObj;

            if (val == null || val.ToString().Equals("NaN"))
            {
                tempObj = DBNull.Value;
            }
            else
            {
                tempObj = val;
            }

            SqlParameter retval = new SqlParameter(paramName, type)
            {
                Value = tempObj,
                Direction = paramDirection,
                IsNullable = true
            };
            return retval;
        }

        /// <summary>
        /// Builds a parameter without a value for per-row use and returns the value list through
        /// objectValList. The row loops in the script methods then assign one list element per
        /// execution.
        /// </summary>
        private static SqlParameter ConvertQueryParameter(DBDataType dataType, string paramName, int paramSize, ParameterDirection paramDirection, object vals, out IList objectValList)
        {
            SqlParameter retVal;
            SqlDbType retType;
            switch (dataType)
            {
                case DBDataType.Integer: retType = SqlDbType.Int; break;
                case DBDataType.Long: retType = SqlDbType.BigInt; break;
                case DBDataType.String: retType = SqlDbType.NVarChar; break;

                case DBDataType.Real:
                    retType = SqlDbType.Real;
                    return ConvertNaNToDBNull(paramName, paramDirection, vals, out objectValList, retType);
                case DBDataType.Float:
                    retType = SqlDbType.Float;
                    return ConvertNaNToDBNull(paramName, paramDirection, vals, out objectValList, retType);
                case DBDataType.DateTime: retType = SqlDbType.DateTime; break;
                case DBDataType.Boolean: retType = SqlDbType.Bit; break;
                case DBDataType.ByteArray:
                    retType = SqlDbType.VarBinary;
                    objectValList = vals as IList;
                    // Size -1 is SqlClient's marker for a max-length column, so binary values of
                    // any length fit on every row. The list is returned without changes.
                    retVal = new SqlParameter(paramName, retType, -1);
                    retVal.Direction = paramDirection;
                    retVal.IsNullable = true;
                    return retVal;
                case DBDataType.Decimal: retType = SqlDbType.Decimal; break;
                case DBDataType.Byte: retType = SqlDbType.TinyInt; break;
                default: throw new NotSupportedException("The type " + dataType.ToString() + " is not suported in the SPParameter class as part of the DBDataType enum.");
            }

            objectValList = vals as IList;
            retVal = new SqlParameter(paramName, retType);
            retVal.Direction = paramDirection;
            retVal.IsNullable = true;
            return retVal;
        }

        /// <summary>
        /// Rewrites the list in place, replacing null and "NaN" elements with DBNull.Value, so the
        /// caller's QueryParameter list is changed too. For [1.5, NaN, null] it leaves [1.5,
        /// DBNull, DBNull]. The list must allow setting elements by index.
        /// </summary>
        private static SqlParameter ConvertNaNToDBNull(string paramName, ParameterDirection paramDirection, object vals, out IList objectValList, SqlDbType type)
        {
            objectValList = vals as IList;
            for (int i = 0; i < objectValList.Count; i++)
            {
                if (objectValList[i] == null || objectValList[i].ToString().Equals("NaN"))
                {
                    objectValList[i] = DBNull.Value;
                }
            }

            SqlParameter retval = new SqlParameter(paramName, type)
            {
                Direction = paramDirection,
                IsNullable = true
            };
            return retval;
        }
        /// <summary>
        /// Type-only overload. Callers set Value afterwards, which lets ConvertPSParameter and the
        /// single-execution paths choose their own null handling. Real and Float get no NaN
        /// conversion here.
        /// </summary>
        private static SqlParameter ConvertQueryParameter(DBDataType dataType, string paramName, int paramSize, ParameterDirection paramDirection)
        {
            SqlParameter retVal;
            SqlDbType retType;
            switch (dataType)
            {
                case DBDataType.Integer: retType = SqlDbType.Int; break;
                case DBDataType.Long: retType = SqlDbType.BigInt; break;
                case DBDataType.String: retType = SqlDbType.NVarChar; break;
                case DBDataType.Real: retType = SqlDbType.Real; break;
                case DBDataType.Float: retType = SqlDbType.Float; break;
                case DBDataType.DateTime: retType = SqlDbType.DateTime; break;
                case DBDataType.Boolean: retType = SqlDbType.Bit; break;
                case DBDataType.ByteArray: retType = SqlDbType.VarBinary; break;
                case DBDataType.Decimal: retType = SqlDbType.Decimal; break;
                case DBDataType.Byte: retType = SqlDbType.TinyInt; break;
                default: throw new NotSupportedException("The type " + dataType.ToString() + " is not suported in the SPParameter class as part of the DBDataType enum.");
            }

            retVal = new SqlParameter(paramName, retType);
            retVal.Direction = paramDirection;
            retVal.IsNullable = true;

            return retVal;
        }

        /// <summary>
        /// Copies bulkInfo.SourceDataTable into DestinationTable on the given connection and
        /// transaction. Only TableLock is carried over from BulkCopyOptions, and every other
        /// setting gives Default.
        /// </summary>
        private void BulkCopy(BulkInfo bulkInfo, SqlConnection conn, SqlTransaction tran)
        {
            SqlBulkCopyOptions options;
            if (bulkInfo.SqlBulkCopyOptions == BulkCopyOptions.TableLock)
            {
                options = SqlBulkCopyOptions.TableLock;
            }
            else
            {
                options = SqlBulkCopyOptions.Default;
            }
            using (SqlBulkCopy bulkCopy = new SqlBulkCopy(conn, options, tran))
            {
                bulkCopy.BatchSize = bulkInfo.GetBatchSize();
                bulkCopy.DestinationTableName = bulkInfo.DestinationTable;
                int countBulkColumns = bulkInfo.ColumnNamesList.Count;

                for (int i = 0; i < countBulkColumns; i++)
                {
                    // Each listed column is mapped to a destination column of the same name, so
                    // the two sides must use identical names. Once mappings exist, SqlBulkCopy
                    // copies only the mapped columns.
                    bulkCopy.ColumnMappings.Add(bulkInfo.ColumnNamesList[i], bulkInfo.ColumnNamesList[i]);
                }

                bulkCopy.WriteToServer(bulkInfo.SourceDataTable);
            }
        }
        /// <summary>
        /// Asynchronous BulkCopy with the same option and column-mapping rules. The write is
        /// awaited so that the next script runs only after it finishes.
        /// </summary>
        private async Task BulkCopyAsync(BulkInfo bulkInfo, SqlConnection conn, SqlTransaction tran)
        {
            SqlBulkCopyOptions options;
            if (bulkInfo.SqlBulkCopyOptions == BulkCopyOptions.TableLock)
            {
                options = SqlBulkCopyOptions.TableLock;
            }
            else
            {
                options = SqlBulkCopyOptions.Default;
            }
            using (SqlBulkCopy bulkCopy = new SqlBulkCopy(conn, options, tran))
            {
                bulkCopy.BatchSize = bulkInfo.GetBatchSize();
                bulkCopy.DestinationTableName = bulkInfo.DestinationTable;
                int countBulkColumns = bulkInfo.ColumnNamesList.Count;

                for (int i = 0; i < countBulkColumns; i++)
                {
                    bulkCopy.ColumnMappings.Add(bulkInfo.ColumnNamesList[i], bulkInfo.ColumnNamesList[i]);
                }

                await bulkCopy.WriteToServerAsync(bulkInfo.SourceDataTable);
            }
        }
        #endregion

        #region Database Methods

        /// <summary>
        /// Runs spReindexTable for one table through the base ExecuteNonQuery, with the reindex
        /// timeout passed in ExecuteArgs.
        /// </summary>
        public override void ReIndex(string prmTableName)
        {

            StoredProcedure sp = new StoredProcedure("spReindexTable");
            sp.Parameters.AddInputParam("TableName", prmTableName);
            ExecuteArgs executeArgs = new ExecuteArgs() { Timeout = TIMEOUT_FOR_REINDEX };
            this.ExecuteNonQuery(sp, executeArgs);
        }

        public override void ReindexIfNeeded()
        {

            // ReindexIfNeeded and RebuildAllIndexes call the same spReindexDatabase procedure and
            // differ only in the ReindexLevel argument and the timeout field. What each level does
            // is decided inside the procedure.
            StoredProcedure sp = new StoredProcedure("spReindexDatabase");
            sp.Parameters.AddInputParam("ReindexLevel", 1);

            ExecuteArgs executeArgs = new ExecuteArgs();
            executeArgs.Timeout = TIMEOUT_FOR_REINDEX_IF_NEEDED;
            this.ExecuteNonQuery(sp, executeArgs);


        }

        public override void RebuildAllIndexes()
        {

            StoredProcedure sp = new StoredProcedure("spReindexDatabase");
            sp.Parameters.AddInputParam("ReindexLevel", 4);
            ExecuteArgs executeArgs = new ExecuteArgs() { Timeout = TIMEOUT_FOR_REBUILD_ALL_INDEXES };
            this.ExecuteNonQuery(sp, executeArgs);

        }

        /// <summary>
        /// Clears the log in one of two ways depending on the server version. For 2005, 2005
        /// Express and 2008 it runs spTruncateLog. For every other version it switches the recovery
        /// model to Simple and then to Full when the model is not already Simple, so it always ends
        /// as Full.
        /// </summary>
        public override void TruncateLog()
        {

            DatabaseProviderVersion dataProviderVersion = GetDataProviderVersion();

            switch (dataProviderVersion)
            {
                case DatabaseProviderVersion.SQL2005:
                case DatabaseProviderVersion.SQL2005Express:
                case DatabaseProviderVersion.SQL2008:
                    StoredProcedure sp = new StoredProcedure("spTruncateLog");
                    ExecuteArgs executeArgs = new ExecuteArgs();
                    executeArgs.Timeout = TIMEOUT_FOR_TRUNCATE_LOG;
                    this.ExecuteNonQuery(sp, executeArgs);
                    break;
                default:
                    // On this path SetRecoveryModel accepts only 2008 Express, 2008 R2 and 2008 R2
                    // Express, and throws NotSupportedException for other versions.
                    // GetRecoveryModel throws when the model is neither FULL nor SIMPLE.
                    RecoveryModel recoveryModel = GetRecoveryModel();
                    if (recoveryModel != RecoveryModel.Simple)
                    {
                        SetRecoveryModel(RecoveryModel.Simple);
                        SetRecoveryModel(RecoveryModel.Full);
                    }
                    break;
            }
        }

        public override void ShrinkLog()
        {

            StoredProcedure sp = new StoredProcedure("spShrinkLog");
            ExecuteArgs executeArgs = new ExecuteArgs();
            executeArgs.Timeout = TIMEOUT_FOR_SHRINK_LOG;
            this.ExecuteNonQuery(sp, executeArgs);

        }

        public override void ShrinkDatabase()
        {

            StoredProcedure sp = new StoredProcedure("spShrinkDatabase");
            ExecuteArgs executeArgs = new ExecuteArgs();
            executeArgs.Timeout = TIMEOUT_FOR_SHRINK_DATABASE;
            this.ExecuteNonQuery(sp, executeArgs);

        }

        /// <summary>
        /// Sets the recovery model of DatabaseName with ALTER DATABASE through the base
        /// ExecuteNonQuery. Only the 2008 and 2008 R2 versions are allowed, and others throw before
        /// any SQL is sent.
        /// </summary>
        public void SetRecoveryModel(RecoveryModel RecoveryModel)
        {
            DatabaseProviderVersion dataProviderVersion = GetDataProviderVersion();

            if (dataProviderVersion != DatabaseProviderVersion.SQL2008 &&
                dataProviderVersion != DatabaseProviderVersion.SQL2008Express &&
                dataProviderVersion != DatabaseProviderVersion.SQL2008R2 &&
                dataProviderVersion != DatabaseProviderVersion.SQL2008R2Express)
            {
                throw new NotSupportedException("Method not supported for this database provider");
            }

            IWriteQuery query = null;
            // Closing brackets are doubled so the name stays one bracketed identifier: a name a]b
            // becomes [a]]b].
            string quotedDatabaseName = (this.DatabaseName ?? string.Empty).Replace("]", "]]");

            switch (RecoveryModel)
            {
                case RecoveryModel.Simple:
                    query = new ScriptQuery("ALTER DATABASE [" + quotedDatabaseName + "] SET RECOVERY SIMPLE");
                    break;
                case RecoveryModel.Full:
                    query = new ScriptQuery("ALTER DATABASE [" + quotedDatabaseName + "] SET RECOVERY FULL");
                    break;
                default:
                    throw new NotSupportedException();

            }

            this.ExecuteNonQuery(query);
        }

        /// <summary>
        /// Reads the recovery model of DatabaseName with DATABASEPROPERTYEX and opens the
        /// connection itself first.
        /// </summary>
        public RecoveryModel GetRecoveryModel()
        {
            string recModel = string.Empty;

            ScriptQuery query = null;

            // Single quotes in the name are doubled so it stays one string literal: O'Hare becomes
            // 'O''Hare'.
            query = new ScriptQuery("SELECT DATABASEPROPERTYEX('" + (DatabaseName ?? string.Empty).Replace("'", "''") + " ', 'Recovery') AS A");
            this.OpenConnection();
            try
            {
                using (DbDataReader reader = this.ExecuteReader(query))
                {
                    if (reader.Read())
                    {
                        recModel = DataAgent.GetDataReaderValue<string>(reader, "A");
                    }
                }
            }
            catch (Exception)
            {
            }

            // Any error from the query is discarded and leaves recModel empty. So a failed query
            // and an unexpected value both end in the "Unknown model type" exception.
            switch (recModel)
            {
                case "FULL":
                    return RecoveryModel.Full;
                case "SIMPLE":
                    return RecoveryModel.Simple;
            }
            throw new Exception("Unknown model type " + recModel);
        }

        /// <summary>
        /// In one batch on the current transaction, marks every STD_DB_VERSION row as invalid and
        /// inserts a new valid row. The new row holds ver's text and currUTCDateTimeTicks as
        /// TimeStamp. GetDatabaseVersion later picks the valid row with the largest TimeStamp.
        /// </summary>
        public override void SetDatabaseVersion(Version ver, long currUTCDateTimeTicks)
        {
            string verStr = ver.ToString();

            string query = "UPDATE Conf_Configurations SET IsValid = 0 WHERE ConfName = 'STD_DB_VERSION';";
            query += "INSERT INTO Conf_Configurations (ConfName,ConfType,ConfValue,TimeStamp,IsValid) VALUES ('STD_DB_VERSION','STRING','" + verStr + "'," + currUTCDateTimeTicks.ToString() + ",1)";

            using (SqlCommand da = new SqlCommand(query, Connection as SqlConnection))
            {
                da.Transaction = Trans as SqlTransaction;
                da.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns the version in the valid STD_DB_VERSION row that has the largest TimeStamp, or
        /// null when there is no such row. Any exception, including a missing table or text Version
        /// cannot parse, also gives null.
        /// </summary>
        public override Version GetDatabaseVersion()
        {
            Version currVersion = null;

            string query = "SELECT ConfValue FROM Conf_Configurations C1 INNER JOIN (SELECT ConfName, MAX(TimeStamp) AS MaxTimeStamp FROM Conf_Configurations" +
                " WHERE ConfName = 'STD_DB_VERSION' AND IsValid = 1 GROUP BY ConfName, ConfType) C2 ON C1.TimeStamp = C2.MaxTimeStamp" +
                " AND C1.ConfName = C2.ConfName WHERE IsValid = 1";

            try
            {
                using (SqlCommand da = new SqlCommand(query, Connection as SqlConnection))
                {
                    da.Transaction = Trans as SqlTransaction;
                    using (DbDataReader sqlReader = da.ExecuteReader())
                    {
                        while (sqlReader.Read())
                        {
                            // If several valid rows share the largest TimeStamp, each is parsed in
                            // turn and the last one read wins.
                            currVersion = new Version(sqlReader.GetString(0));
                        }
                    }
                }
            }
            catch
            {
                return null;
            }

            return currVersion;
        }

        /// <summary>
        /// Copies this agent's connection string with InitialCatalog switched to master and returns
        /// a new agent. The caller must open, close and dispose it, as the methods below do with
        /// using blocks.
        /// </summary>
        public DataAgent GetMasterDataAgent()
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(this.ConnectionString);
            builder.InitialCatalog = ("master");
            return new SqlDataAgent(builder.ConnectionString);
        }

        public override DBStatus GetDatabaseStatus()
        {
            return this.GetDatabaseStatus(this.DatabaseName);
        }

        /// <summary>
        /// Checks the named database from the master catalog. A bad connection string maps to
        /// BadConnectionString. An open failure whose inner SqlException has the ErrorCode checked
        /// maps to ErrorLoggingIn.
        /// </summary>
        private DBStatus GetDatabaseStatus(string prmDatabaseName)
        {
            using (DataAgent master = this.GetMasterDataAgent())
            {

                try
                {
                    master.OpenConnection();
                }
                catch (InvalidConnectionStringException)
                {
                    return DBStatus.BadConnectionString;
                }
                catch (OpenConnectionException ex)
                {
                    // Any other OpenConnectionException is not rethrown, and control goes on to
                    // the existence query below.
                    if (ex.InnerException != null && ex.InnerException is SqlException &&
                        ((SqlException)ex.InnerException).ErrorCode == -2146232060)
                    {
                        return DBStatus.ErrorLoggingIn;
                    }
                }


                try
                {
                    // The database counts as existing when sysdatabases has a row with that name.
                    // GetValue returns null for no rows, which gives DatabaseNotExists. Query
                    // failures become GetDatabaseStatusException, and master is closed in finally.
                    SelectQuery databaseExistsQuery = new SelectQuery("SELECT dbid FROM sysdatabases WHERE name = @DatabaseName");
                    databaseExistsQuery.AddParameter("DatabaseName", prmDatabaseName);
                    object result = master.GetValue(databaseExistsQuery);
                    if (result == null)
                    {
                        return DBStatus.DatabaseNotExists;
                    }

                    return DBStatus.DatabaseOnline;
                }
                catch (DatabaseException ex)
                {
                    throw new GetDatabaseStatusException(DatabaseName, DataSourceName, null, ex);
                }
                finally
                {
                    master.CloseConnection();
                }
            }
        }

        /// <summary>
        /// Lists online databases whose names start with ELS or FENROBEX followed by TMP. For example,
        /// "PQSTMP..." matches.
        /// </summary>
        public List<string> GetTempDatabaseList()
        {
            List<string> retVal = new List<string>();
            using (DataAgent master = this.GetMasterDataAgent())
            {
                try
                {
                    master.OpenConnection();
                    StringBuilder selectQuerySB = new StringBuilder();
                    // SUBSTRING is 1-based. Characters 1 to 3 are compared with the prefixes and
                    // characters 4 to 6 with TMP, and only databases whose status is ONLINE are
                    // returned.
                    selectQuerySB.Append("Select [Name] AS DatabaseName ");
                    selectQuerySB.Append("FROM sys.sysdatabases ");
                    selectQuerySB.Append("WHERE CAST(DATABASEPROPERTYEX([Name], 'Status') AS varchar(255)) = 'ONLINE' AND ");
                    selectQuerySB.Append("      (SUBSTRING([Name], 1,3) = 'ELS' OR SUBSTRING([Name], 1,3) = 'FENROBEX') AND ");
                    selectQuerySB.Append("      (SUBSTRING([Name], 4,3) = 'TMP')");
                    SelectQuery query = new SelectQuery(selectQuerySB.ToString());

                    using (DbDataReader reader = master.ExecuteReader(query))
                    {
                        while (reader.Read())
                        {
                            string databaseName = DataAgent.GetDataReaderValue<string>(reader, "DatabaseName");
                            retVal.Add(databaseName);
                        }
                    }
                }

                finally
                {
                    // The master agent is closed even when the query fails, and the error then
                    // goes on to the caller.
                    master.CloseConnection();
                }
            }
            return retVal;
        }

        /// <summary>
        /// Lists online component databases and adds details by connecting to each one. Every
        /// database found is opened with a 5-second connect timeout to read its version and virtual
        /// name. Any database that cannot be opened or queried is left out of the result.
        /// </summary>
        public List<DatabaseInfo> GetDatabaseList()
        {
            List<DatabaseInfo> retVal = new List<DatabaseInfo>();

            using (DataAgent master = this.GetMasterDataAgent())
            {
                try
                {
                    master.OpenConnection();

                    StringBuilder selectQuerySB = new StringBuilder();
                    selectQuerySB.Append("Select [Name] AS DatabaseName, ");
                    // Names are read by position: characters 4 to 7 are the component code and
                    // characters 9 onward the physical name. ELSNODE_Plant1 gives code NODE and
                    // physical name Plant1, because LEN 14 minus 8 leaves 6 characters starting at
                    // position 9.
                    selectQuerySB.Append("SUBSTRING([Name], 9,LEN([NAME])-8) AS PhysicalName, ");
                    selectQuerySB.Append("SUBSTRING([Name], 4,4) AS ComponentType ");
                    selectQuerySB.Append("FROM sys.sysdatabases ");
                    selectQuerySB.Append("WHERE CAST(DATABASEPROPERTYEX([Name], 'Status') AS varchar(255)) = 'ONLINE' AND ");
                    selectQuerySB.Append("      (SUBSTRING([Name], 1,3) = 'ELS' OR SUBSTRING([Name], 1,3) = 'FENROBEX') AND ");
                    selectQuerySB.Append("      (SUBSTRING([Name], 4,4) = 'NODE' OR SUBSTRING([Name], 4,4) = 'SITE' ");
                    selectQuerySB.Append("       OR SUBSTRING([Name], 4,4) = 'SRVR')");

                    SelectQuery query = new SelectQuery(selectQuerySB.ToString());

                    using (DbDataReader reader = master.ExecuteReader(query))
                    {



                        while (reader.Read())
                        {
                            DatabaseInfo newDatabase = new DatabaseInfo();
                            newDatabase.DatabaseName = DataAgent.GetDataReaderValue<string>(reader, "DatabaseName");
                            newDatabase.PhysicalName = DataAgent.GetDataReaderValue<string>(reader, "PhysicalName");
                            // Type is always set to Unknown here. Only ComponentType is derived
                            // from the name.
                            newDatabase.Type = FENROBEX.Data.Configurations.Enums.DataBaseType.Unknown;

                            string dbType = DataAgent.GetDataReaderValue<string>(reader, "ComponentType");
                            switch (dbType)
                            {
                                case "NODE":
                                    newDatabase.ComponentType = "PNode";
                                    break;
                                case "SITE":
                                    newDatabase.ComponentType = "Site";
                                    break;
                                case "SRVR":
                                    newDatabase.ComponentType = "Server";
                                    break;
                                // Codes outside the three selected in SQL are skipped and add no
                                // entry. continue applies to the reader loop.
                                default:
                                    continue;
                            }

                            retVal.Add(newDatabase);

                        }
                    }
                }

                finally
                {
                    master.CloseConnection();
                }
            }



            // Names of databases that failed to open or to answer a query. They are removed after
            // the loop, because a List cannot be changed while foreach runs over it.
            HashSet<string> UnreachableDatabase = new HashSet<string>();

            foreach (DatabaseInfo currDB in retVal)
            {

                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(this.ConnectionString);
                builder.InitialCatalog = currDB.DatabaseName;
                // The short connect timeout keeps one unreachable database from holding up the
                // whole listing for long.
                builder.ConnectTimeout = 5;

                using (DataAgent da = new SqlDataAgent(builder.ToString()))
                {
                    try
                    {
                        da.OpenConnection();

                    }
                    catch (OpenConnectionException)
                    {
                        UnreachableDatabase.Add(currDB.DatabaseName);
                        continue;
                    }
                    try
                    {



                        // Reads the latest version from whichever of the two version tables
                        // exists, checked in this order. If neither exists the batch returns no
                        // row and GetValue gives null.
                        SelectQuery databaseSelectTableNamesQuery = new SelectQuery("IF EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'DorratorDatabaseVersions') AND type in (N'U')) " +
                           "   SELECT TOP 1 edv_version FROM DorratorDatabaseVersions ORDER BY edv_row_id DESC; " +
                           "ELSE IF EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'Conf_DatabaseInfo') AND type in (N'U')) " +
                           "   SELECT TOP 1 Version FROM Conf_DatabaseInfo ORDER BY RowID DESC;");

                        string version = da.GetValue<string>(databaseSelectTableNamesQuery);
                        if (version != null)
                        {
                            if (!string.IsNullOrEmpty(version))
                            {
                                try
                                {
                                    // Text that Version cannot parse leaves currDB.Version unset,
                                    // but the database stays in the list.
                                    Version v = new Version(version);
                                    currDB.Version = v;
                                }
                                catch
                                {
                                }
                            }
                        }
                        string virtualNameType = null;
                        switch (currDB.ComponentType)
                        {
                            case "PNode":
                                virtualNameType = "NODE_VIRTUAL_NAME";
                                break;
                            case "Site":
                                virtualNameType = "SITE_VIRTUAL_NAME";
                                break;
                            case "Server":
                                virtualNameType = "SERVER_VIRTUAL_NAME";
                                break;
                            // ComponentType was set to one of these three values above, so this
                            // default is not reached. The continue would skip to the next database
                            // after finally closes the connection.
                            default:
                                continue;

                        }
                        // virtualNameType comes from the switch above, so the concatenated
                        // condition is always one of three fixed conf_name values.
                        databaseSelectTableNamesQuery = new SelectQuery("IF EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'Conf_Configurations') AND type in (N'U'))"
                        + " SELECT conf_value"
                        + " FROM Conf_Configurations"
                        + " WHERE conf_name = '" + virtualNameType + "'");

                        string virtualName = da.GetValue<string>(databaseSelectTableNamesQuery);

                        currDB.VirtualName = virtualName;
                    }
                    catch (DatabaseException)
                    {
                        UnreachableDatabase.Add(currDB.DatabaseName);
                        continue;
                    }
                    finally
                    {
                        // Close failures are ignored so that one database cannot abort the
                        // listing. The using block still disposes the agent.
                        try
                        {
                            da.CloseConnection();
                        }
                        catch (CloseConnectionException)
                        {
                        }
                    }
                }
            }
            // The survivors are copied into a new list in their original order. The capacity is
            // the count left after removing the unreachable names.
            if (UnreachableDatabase.Count > 0)
            {
                List<DatabaseInfo> NewDatabases = new List<DatabaseInfo>(retVal.Count - UnreachableDatabase.Count);

                retVal.ForEach(
                    delegate(DatabaseInfo currDB)
                    {
                        if (!UnreachableDatabase.Contains(currDB.DatabaseName))
                        {
                            NewDatabases.Add(currDB);
                        }
                    }
                );

                retVal = NewDatabases;
            }

            return retVal;
        }



        /// <summary>
        /// Opens the connection, runs spGetDatabaseSize and parses its three result sets into
        /// DatabaseSizeInfo, then closes the connection in finally. Parse failures arrive as
        /// InvalidOperationException and procedure failures as CouldNotRunStoredProcedureException,
        /// and both are rewrapped as GetDatabaseSizeException. Format errors from the number
        /// parsing are not caught here.
        /// </summary>
        public DatabaseSizeInfo GetDatabaseSize()
        {
            this.OpenConnection();

            try
            {
                StoredProcedure sp = new StoredProcedure("spGetDatabaseSize");
                using (DbDataReader reader = this.ExecuteReader(sp))
                {
                    // The size object is built while the reader is still open. The using block
                    // disposes the reader before the value reaches the caller.
                    return new DatabaseSizeInfo(reader);
                }
            }
            catch (InvalidOperationException ex)
            {
                throw new GetDatabaseSizeException(this.DatabaseName, this.DataSourceName, null, ex);
            }
            catch (CouldNotRunStoredProcedureException ex)
            {
                throw new GetDatabaseSizeException(this.DatabaseName, this.DataSourceName, null, ex);
            }
            finally
            {
                this.CloseConnection();
            }
        }

        /// <summary>
        /// Returns free disk space in bytes. On master it collects free megabytes per drive from
        /// xp_fixeddrives and sums them over the drives that hold the database's files. Elsewhere
        /// it uses the return value of spGetDiskFreeSpace, also in megabytes. Either result is
        /// multiplied by BYTES_IN_MB in long arithmetic, so 500 becomes 524,288,000.
        /// </summary>
        public override long GetDiskFreeSpace()
        {
            if (this.DatabaseName == "master")
            {
                StringBuilder selectQuerySB = new StringBuilder();
                selectQuerySB.Append("DECLARE @disk_free_space TABLE (DriveLetter char(1) NOT NULL,FreeMB int NOT NULL) ");
                selectQuerySB.Append("INSERT INTO @disk_free_space EXEC master..xp_fixeddrives ");
                selectQuerySB.Append("SELECT FreeSpace = SUM(distinct FreeMB) ");
                // Files are matched to drives by the first character of their path, which is taken
                // as the drive letter reported by xp_fixeddrives.
                selectQuerySB.Append("FROM sysfiles INNER JOIN @disk_free_space ON SUBSTRING(filename,1,1) = DriveLetter ");

                ScriptQuery query = new ScriptQuery(selectQuerySB.ToString());

                try
                {
                    using (DbDataReader reader = this.ExecuteReader(query))
                    {
                        if (reader.Read())
                        {
                            return DataAgent.GetDataReaderValue<int>(reader, "FreeSpace") * BYTES_IN_MB;
                        }
                        // A script that returns no row gives a plain Exception here, not
                        // GetDiskFreeSpaceException.
                        throw new Exception("Failed to retreive free space data!");
                    }
                }
                catch (CouldNotRunStoredProcedureException ex)
                {
                    throw new GetDiskFreeSpaceException(this.DatabaseName, this.DataSourceName, null, ex);
                }

            }
            else
            {
                try
                {
                    StoredProcedure sp = new StoredProcedure("spGetDiskFreeSpace");
                    // A return-value parameter is added so the value copied back after execution
                    // can be read through GetReturnParam. It is then unboxed as int before
                    // scaling.
                    sp.Parameters.AddReturnParam();
                    this.ExecuteNonQuery(sp);
                    return ((int)(sp.Parameters.GetReturnParam().Value) * BYTES_IN_MB);
                }
                catch (CouldNotRunStoredProcedureException ex)
                {
                    throw new GetDiskFreeSpaceException(this.DatabaseName, this.DataSourceName, null, ex);
                }
            }
        }

        /// <summary>
        /// Identifies the server from the start of SERVERPROPERTY('productversion') and, for the
        /// newer majors, SERVERPROPERTY('Edition'). For example 10.50.x maps to SQL2008R2 and
        /// 10.0.x to SQL2008, and an edition containing Express selects the Express member. An
        /// empty edition or an unlisted prefix gives Unknown.
        /// </summary>
        public override DatabaseProviderVersion GetDataProviderVersion()
        {
            DatabaseProviderVersion retVal = DatabaseProviderVersion.Unknown;

            SelectQuery query = new SelectQuery("SELECT SERVERPROPERTY('productversion') as [Version]");
            string version = null;
            try
            {
                version = this.GetValue<string>(query);
            }
            catch (CouldNotRunQueryException ex)
            {
                throw new CouldNotRetriveDatabaseProviderVersionException(DatabaseName, DataSourceName, ex);
            }

            if (version.StartsWith("12")) //SQL 2014
            {
                query = new SelectQuery("SELECT SERVERPROPERTY('Edition') as [Edition]");
                string edition = null;
                try
                {
                    edition = this.GetValue<string>(query);
                }
                catch (CouldNotRunQueryException ex)
                {
                    throw new CouldNotRetriveDatabaseProviderVersionException(DatabaseName, DataSourceName, ex);
                }
                // The Express check is case-sensitive, and it finds the word anywhere in the
                // edition text.
                if (!string.IsNullOrEmpty(edition))
                {
                    if (edition.IndexOf("Express") >= 0)
                    {
                        retVal = DatabaseProviderVersion.SQL2014Express;
                    }
                    else
                    {
                        retVal = DatabaseProviderVersion.SQL2014;
                    }
                }
                else
                {
                    retVal = DatabaseProviderVersion.Unknown;
                }
            }
            else if (version.StartsWith("11"))
            {
                query = new SelectQuery("SELECT SERVERPROPERTY('Edition') as [Edition]");
                string edition = null;
                try
                {
                    edition = this.GetValue<string>(query);
                }
                catch (CouldNotRunQueryException ex)
                {
                    throw new CouldNotRetriveDatabaseProviderVersionException(DatabaseName, DataSourceName, ex);
                }
                if (!string.IsNullOrEmpty(edition))
                {
                    if (edition.IndexOf("Express") >= 0)
                    {
                        retVal = DatabaseProviderVersion.SQL2012Express;
                    }
                    else
                    {
                        retVal = DatabaseProviderVersion.SQL2012;
                    }
                }
                else
                {
                    retVal = DatabaseProviderVersion.Unknown;
                }
            }
            else if (version.StartsWith("10.50"))
            {
                query = new SelectQuery("SELECT SERVERPROPERTY('Edition') as [Edition]");
                string edition = null;
                try
                {
                    edition = this.GetValue<string>(query);
                }
                catch (CouldNotRunQueryException ex)
                {
                    throw new CouldNotRetriveDatabaseProviderVersionException(DatabaseName, DataSourceName, ex);
                }
                if (!string.IsNullOrEmpty(edition))
                {
                    if (edition.IndexOf("Express") >= 0)
                    {
                        retVal = DatabaseProviderVersion.SQL2008R2Express;
                    }
                    else
                    {
                        retVal = DatabaseProviderVersion.SQL2008R2;
                    }
                }
                else
                {
                    retVal = DatabaseProviderVersion.Unknown;
                }
            }
            else if (version.StartsWith("10.0"))
            {
                query = new SelectQuery("SELECT SERVERPROPERTY('Edition') as [Edition]");
                string edition = null;
                try
                {
                    edition = this.GetValue<string>(query);
                }
                catch (CouldNotRunQueryException ex)
                {
                    throw new CouldNotRetriveDatabaseProviderVersionException(DatabaseName, DataSourceName, ex);
                }
                if (!string.IsNullOrEmpty(edition))
                {
                    if (edition.IndexOf("Express") >= 0)
                    {
                        retVal = DatabaseProviderVersion.SQL2008Express;
                    }
                    else
                    {
                        retVal = DatabaseProviderVersion.SQL2008;
                    }
                }
                else
                {
                    retVal = DatabaseProviderVersion.Unknown;
                }
            }
            else if (version.StartsWith("9.00"))
            {
                query = new SelectQuery("SELECT SERVERPROPERTY('Edition') as [Edition]");
                string edition = null;
                try
                {
                    edition = this.GetValue<string>(query);
                }
                catch (CouldNotRunQueryException ex)
                {
                    throw new CouldNotRetriveDatabaseProviderVersionException(DatabaseName, DataSourceName, ex);
                }
                if (!string.IsNullOrEmpty(edition))
                {
                    if (edition.IndexOf("Express") >= 0)
                    {
                        retVal = DatabaseProviderVersion.SQL2005Express;
                    }
                    else
                    {
                        retVal = DatabaseProviderVersion.SQL2005;
                    }
                }
                else
                {
                    retVal = DatabaseProviderVersion.Unknown;
                }

            }
            else if (version.StartsWith("8.00"))
            {
                // 8.00 and 7.00 map straight to a member without querying the edition, so these
                // versions have no Express distinction.
                retVal = DatabaseProviderVersion.SQL2000;
            }
            else if (version.StartsWith("7.00"))
            {
                retVal = DatabaseProviderVersion.SQL7;
            }
            else
            {
                retVal = DatabaseProviderVersion.Unknown;
            }

            return retVal;
        }
        #endregion
    }

}
