/*
 * Wraps one DbConnection behind an abstract base whose subclasses supply the connection object,
 * the physical open, close and transaction steps, and the Internal* execution methods. Opens and
 * transactions are counted instead of repeated: only the first OpenConnection or BeginTransaction
 * reaches the provider. Closing, committing or rolling back reaches it again only when its count
 * returns to zero, except HardRollbackTransaction, which ignores nesting. Most execution helpers
 * open one level, call an Internal* method and close again, while ExecuteReader needs a connection
 * the caller has already opened. Failures surface as nested DatabaseException types, and some of
 * them, plus access start and end, are reported through static events shared by every agent.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SqlClient;
 using System.Diagnostics;
using System.Text;

namespace FENROBEX.DBFramework
{
    /// <summary>
    /// Represents a class that provides access to a database, through which the database can be queryed, commands executed, etc...
    /// All the methods provided in this class are synchronized (thread-safe)
    /// </summary>
    public abstract class DataAgent : IDisposable
    {
        /// <summary>
        /// Default limit of one day for calls that give no timeout. ExecuteArgs copies it as its
        /// initial Timeout, and the ExecuteReader overloads without a timeout pass it straight
        /// through to the Internal* methods.
        /// </summary>
        private static readonly TimeSpan DEFAULT_OPERATION_TIMEOUT = TimeSpan.FromDays(1);

        //--------------------------------------------------------------

        public class ExecuteArgs
        {
            /// <summary>
            /// Handed to the Internal* execute methods as their timeout. ExecuteScript replaces it
            /// for each batch with whatever is left of the script's overall time budget.
            /// </summary>
            public TimeSpan Timeout = DEFAULT_OPERATION_TIMEOUT;
            /// <summary>
            /// Defaults to true; the overloads that take a bool flag copy it into this field before
            /// delegating to the ExecuteArgs overloads.
            /// </summary>
            public bool LogException = true;
        }

        //--------------------------------------------------------------

       public abstract class DatabaseException : Exception
        {
            /// <summary>
            /// Name of the database the failing operation targeted, as passed in by the code that
            /// raised the exception; the connection exceptions below always pass an empty string
            /// here.
            /// </summary>
            public readonly string DatabaseName;
            /// <summary>
            /// Server or file the connection points to, as reported by the caller; empty for every
            /// ConnectionException subtype.
            /// </summary>
            public readonly string DataSourceName;
            
            /// <summary>
            /// Protected, so only the nested subclasses can build one. Each subclass composes its
            /// own message text before handing it to Exception together with the provider's inner
            /// exception.
            /// </summary>
            protected DatabaseException(string prmDatabaseName, string prmDataSourceName,
                string prmMessage, Exception prmInnerException) :
                base(prmMessage, prmInnerException)
            {
                DatabaseName = prmDatabaseName;
                DataSourceName = prmDataSourceName;
            }
        }

        //--------------------------------------------------------------

        public class CouldNotRetriveDatabaseProviderVersionException : DatabaseException
        {
            /// <summary>
            /// Carries only a fixed message plus the names; any provider-specific detail travels in
            /// the inner exception.
            /// </summary>
            internal CouldNotRetriveDatabaseProviderVersionException(string prmDatabaseName, string prmDataSourceName,
                Exception prmInnerException)
                : base(prmDatabaseName, prmDataSourceName, "could not retrive the database provider version", prmInnerException)
            { }
        }

        //--------------------------------------------------------------

        public abstract class ConnectionException : DatabaseException
        {
            /// <summary>
            /// Connection string in use when the failure happened. Because the constructor below
            /// passes empty database and data source names, handlers of connection failures should
            /// read this field instead of those two.
            /// </summary>
            public readonly string ConnectionString;

            /// <summary>
            /// Every connection-related exception funnels through here, so DatabaseName and
            /// DataSourceName are always empty strings for this whole branch of the hierarchy.
            /// </summary>
            protected ConnectionException(string prmConnectionString, string prmMessage,
                Exception prmInnerException) :
                base(string.Empty, string.Empty, prmMessage, prmInnerException)
            {
                ConnectionString = prmConnectionString;                
            }

            private static string GetMessage(string prmMessage, string prmConnectionString)
            {
                StringBuilder sb = new StringBuilder();

                if (!string.IsNullOrEmpty(prmMessage))
                {
                    sb.Append(prmMessage);
                    if (prmMessage.EndsWith("."))
                        sb.Append(".");
                    if (!string.IsNullOrEmpty(prmConnectionString))
                        sb.Append(" ");
                }
 
                // The connection string is appended in quotes after the message, so an empty
                // message with a non-empty string yields just "Connection string = '...'".
                if (!string.IsNullOrEmpty(prmConnectionString))
                    sb.AppendFormat("Connection string = '{0}'", prmConnectionString);

                return sb.ToString();
            }
        }

        //--------------------------------------------------------------

        public abstract class OpenConnectionException : ConnectionException
        {
            /// <summary>
            /// Internal constructor keeps creation inside this assembly; the concrete subclasses
            /// distinguish an open that failed from an open attempted on a connection that is
            /// already open.
            /// </summary>
            internal OpenConnectionException(string prmConnectionString, string prmMessage,
                Exception prmInnerException) :
                base(prmConnectionString, prmMessage, prmInnerException)
            { }
        }

        //--------------------------------------------------------------

        public class UnableToOpenConnectionException : OpenConnectionException
        {
            /// <summary>
            /// The message text is built only from the additional info; the connection string is
            /// kept on the ConnectionString field and is not repeated in the text. The shorter
            /// constructors pass empty info and/or a null inner exception.
            /// </summary>
            internal UnableToOpenConnectionException(string prmConnectionString, string prmAdditionalInfo, Exception prmInnerException) :
                base(prmConnectionString, GetMessage(prmConnectionString, prmAdditionalInfo), prmInnerException)
            { }

            internal UnableToOpenConnectionException(string prmConnectionString, Exception prmInnerException) :
                this(prmConnectionString, string.Empty, prmInnerException)
            { }

            internal UnableToOpenConnectionException(string prmConnectionString, string prmAdditionalInfo) :
                this(prmConnectionString, prmAdditionalInfo, null)
            { }

            internal UnableToOpenConnectionException(string prmConnectionString) :
                this(prmConnectionString, string.Empty, null)
            { }

            /// <summary>
            /// Always starts with the fixed sentence and appends the extra info after a space,
            /// adding a final period when it is missing. Example: info "Login failed" gives "Unable
            /// to open connection. Login failed."; empty or null info leaves only the fixed
            /// sentence.
            /// </summary>
            private static string GetMessage(string prmConnectionString, string prmAdditionalInfo)
            {
                StringBuilder sb = new StringBuilder();
                
                sb.Append("Unable to open connection.");                

                if (!string.IsNullOrEmpty(prmAdditionalInfo))
                {
                    sb.Append(" ");
                    sb.Append(prmAdditionalInfo);
                    if (!prmAdditionalInfo.EndsWith("."))
                        sb.Append(".");
                }

                return sb.ToString();
            }
        }

        //--------------------------------------------------------------

        public class InvalidConnectionStringException : UnableToOpenConnectionException
        {
            /// <summary>
            /// Derives from UnableToOpenConnectionException, so a catch for the broader type also
            /// receives invalid connection strings. The text passed here becomes the additional
            /// info placed after the fixed opening sentence.
            /// </summary>
            internal InvalidConnectionStringException(string prmConnectionString, string prmMessage, Exception prmInnerException) :
                base(prmConnectionString, prmMessage, prmInnerException)
            { }

            /// <summary>
            /// Resulting message: "Unable to open connection. The connection string is invalid."
            /// The closing period is added by the base class's GetMessage.
            /// </summary>
            internal InvalidConnectionStringException(string prmConnectionString, Exception prmInnerException) :
                base(prmConnectionString, "The connection string is invalid", prmInnerException)
            { }

            internal InvalidConnectionStringException(string prmConnectionString) :
                this(prmConnectionString, null)
            { }
        }
        
        //--------------------------------------------------------------

        public class ConnectionAlreadyOpenedException : OpenConnectionException
        {
            /// <summary>
            /// Carries no inner exception, only the fixed message and the connection string.
            /// </summary>
            internal ConnectionAlreadyOpenedException(string prmConnectionString) :
                base(prmConnectionString, "The connection is already opened", null)
            { }
        }

        //--------------------------------------------------------------

        public class CloseConnectionException : ConnectionException
        {
            /// <summary>
            /// Wraps the provider failure raised while closing; CloseConnection reports this type
            /// through the exception event before rethrowing it.
            /// </summary>
            internal CloseConnectionException(string prmConnectionString, Exception prmInnerException) :
                base(prmConnectionString, "Unable to close connection", prmInnerException)
            { }

            internal CloseConnectionException(string prmConnectionString) :
                this(prmConnectionString, null)
            { }
        }

        //--------------------------------------------------------------

        public class ConnectionNotOpenedException : ConnectionException
        {
            /// <summary>
            /// Thrown by CloseConnection when a close has no matching open, and by
            /// BeginTransaction, CommitTransaction, RollbackTransaction, HardRollbackTransaction
            /// and ExecuteReader when the physical connection is not in an open state.
            /// </summary>
            internal ConnectionNotOpenedException(string prmConnectionString,
                Exception prmInnerException) :
                base(prmConnectionString, "Connection to database was not opened. Use the OpenConnection() methods to open the connection.", prmInnerException)
            { }

            internal ConnectionNotOpenedException(string prmConnectionString) :
                this(prmConnectionString, null)
            { }
        }

        //--------------------------------------------------------------

        public class BrokenConnectionException : ConnectionException
        {
            /// <summary>
            /// Only an inner-exception constructor exists, so it always wraps the provider error
            /// that revealed the break. Dispose swallows this type during its rollback attempt.
            /// </summary>
            internal BrokenConnectionException(string prmConnectionString,
                Exception prmInnerException) :
                base(prmConnectionString, "Connection to the database was broken", prmInnerException)
            { }
        }

        //--------------------------------------------------------------

        public abstract class TransactionException : DatabaseException
        {
            /// <summary>
            /// Common base for begin, commit, rollback and state errors. CommitTransaction,
            /// RollbackTransaction and HardRollbackTransaction catch this base, so any subtype is
            /// reported to the exception event before it is rethrown.
            /// </summary>
            internal TransactionException(string prmDatabaseName, string prmDataSourceName,
                string prmMessage, Exception prmInnerException) :
                base(prmDatabaseName, prmDataSourceName, prmMessage, prmInnerException)
            { }
        }

        //--------------------------------------------------------------

        public class BeginTransactionException : TransactionException
        {
            /// <summary>
            /// Reported by BeginTransaction when it surfaces there; the transaction counter is
            /// incremented only after a successful physical begin, so after this exception the
            /// depth is unchanged and a retry attempts the physical begin again.
            /// </summary>
            internal BeginTransactionException(string prmDatabaseName, string prmDataSourceName, 
                Exception prmInnerException) :
                base(prmDatabaseName, prmDataSourceName,
                    string.Format("Unable to begin transaction in database '{0}' on '{1}", prmDatabaseName, prmDataSourceName),
                    prmInnerException)
            { }
        }

        //--------------------------------------------------------------

        public class CommitTransactionException : TransactionException
        {
            /// <summary>
            /// When this surfaces from CommitTransaction, the nesting counter has already dropped
            /// to zero, so the agent treats the transaction as finished even though the commit
            /// failed.
            /// </summary>
            internal CommitTransactionException(string prmDatabaseName, string prmDataSourceName,
                Exception prmInnerException) :
                base(prmDatabaseName, prmDataSourceName,
                    string.Format("Unable to commit transaction in database '{0}' on '{1}", prmDatabaseName, prmDataSourceName),
                    prmInnerException)
            { }
        }

        //--------------------------------------------------------------

        public class RollbackTransactionException : TransactionException
        {
            /// <summary>
            /// Dispose swallows this type, so a failed rollback does not stop the connection from
            /// being closed and released afterwards.
            /// </summary>
            internal RollbackTransactionException(string prmDatabaseName, string prmDataSourceName,
                Exception prmInnerException) :
                base(prmDatabaseName, prmDataSourceName,
                    string.Format("Unable to rollback transaction in database '{0}' on '{1}", prmDatabaseName, prmDataSourceName),
                    prmInnerException)
            { }
        }

        //--------------------------------------------------------------

        public class InvalidTransactionStateException : TransactionException
        {
            /// <summary>
            /// Dispose also swallows this type during its rollback attempt, alongside
            /// BrokenConnectionException and RollbackTransactionException.
            /// </summary>
            internal InvalidTransactionStateException(string prmDatabaseName, string prmDataSourceName, 
                string prmAdditionalInfo, Exception prmInnerException) :
                base(prmDatabaseName, prmDataSourceName, GetMessage(prmDatabaseName, prmDataSourceName, prmAdditionalInfo), prmInnerException)
            { }

            /// <summary>
            /// Example: info "No active transaction", database Sales and data source DB1 produce
            /// "The transaction state is invalid. No active transaction. ( Datbase = 'Sales';
            /// DataSource = 'DB1' )".
            /// </summary>
            private static string GetMessage(string prmDatabaseName, string prmDataSourceName, 
                string prmAdditionalInfo)
            {
                StringBuilder sb = new StringBuilder();

                sb.Append("The transaction state is invalid.");

                if (!string.IsNullOrEmpty(prmAdditionalInfo))
                {
                    sb.Append(" ");
                    sb.Append(prmAdditionalInfo);
                    if (!prmAdditionalInfo.EndsWith("."))
                        sb.Append(".");
                }

                sb.AppendFormat(" ( Datbase = '{0}'; DataSource = '{1}' )", prmDatabaseName, prmDataSourceName);

                return sb.ToString();
            }
        }

        //--------------------------------------------------------------

        public class CouldNotRunStoredProcedureException : DatabaseException
        {
            /// <summary>
            /// Copied from the procedure at construction, so handlers can identify it without
            /// parsing the message text.
            /// </summary>
            public readonly string StoredProcedureName;

            /// <summary>
            /// prmStoredProcedure must be non-null, because both the message builder and this
            /// constructor read its ProcName and the builder also walks its Parameters.
            /// </summary>
            internal CouldNotRunStoredProcedureException(string prmDatabaseName, string prmDataSourceName,
                StoredProcedures.StoredProcedure prmStoredProcedure, string prmAdditionalInfo,
                Exception prmInnerException) :
                base(prmDatabaseName, prmDataSourceName, GetMessage(prmDatabaseName, prmDataSourceName,
                    prmStoredProcedure, prmAdditionalInfo), prmInnerException)
            {
                StoredProcedureName = prmStoredProcedure.ProcName;
            }

            /// <summary>
            /// The message lists the procedure name followed by each parameter value: null prints
            /// as NULL, byte arrays only as byte[], and anything else through ToString. Example:
            /// spSave with 5, null and a byte array gives "Could not run stored procedure spSave 5,
            /// NULL, byte[]".
            /// </summary>
            private static string GetMessage(string prmDatabaseName, string prmDataSourceName,
                StoredProcedures.StoredProcedure prmStoredProcedure, string prmAdditionalInfo)
            {
                StringBuilder sb = new StringBuilder();

                sb.Append("Could not run stored procedure ");
                sb.Append(prmStoredProcedure.ProcName);

                if (prmStoredProcedure.Parameters.Count > 0)
                {
                    foreach (StoredProcedures.SPParameter sqlParam in prmStoredProcedure.Parameters)
                    {
                        if (sqlParam.Value == null)
                            sb.Append(" NULL,");
                        else if (sqlParam.Value is byte[])
                            sb.Append(" byte[],");
                        else
                            sb.AppendFormat(" {0},", sqlParam.Value.ToString());
                    }
                    // Drops the trailing comma left by the last parameter; the Count check guards
                    // it, so a parameterless procedure keeps its name intact.
                    sb.Remove(sb.Length - 1, 1);
                }

                // Additional info goes on its own line, and the database and data source part is
                // appended directly after it.
                if (!string.IsNullOrEmpty(prmAdditionalInfo))
                {
                    sb.AppendLine();
                    sb.Append(prmAdditionalInfo);
                }

                sb.AppendFormat(" ( Datbase = '{0}'; DataSource = '{1}' )", prmDatabaseName, prmDataSourceName);

                return sb.ToString();
            }
        }

        //--------------------------------------------------------------

        public abstract class QueryException : DatabaseException
        {
            /// <summary>
            /// Holds the query's ToString text taken at construction, so it stays readable after
            /// the query object is gone; unlike the other exception fields it is public and
            /// writable.
            /// </summary>
            public string Query;

            internal QueryException(string prmDatabaseName, string prmDataSourceName,
                Queries.IQuery prmQuery,
                string prmMessage, Exception prmInnerException) :
                base(prmDatabaseName, prmDataSourceName, prmMessage, prmInnerException)
           {
               // prmQuery must be non-null here; the message builders of the subclasses also call
               // ToString on it before this line runs.
               Query = prmQuery.ToString();
           }
        }

        //--------------------------------------------------------------

        public class InvalidQueryException : QueryException
        {
            internal InvalidQueryException(string prmDatabaseName, string prmDataSourceName,
                Queries.IQuery prmQuery, string prmAdditionalInfo) :                    
                this(prmDatabaseName, prmDataSourceName, prmQuery, prmAdditionalInfo,
                    null)
            { }

            internal InvalidQueryException(string prmDatabaseName, string prmDataSourceName,
                Queries.IQuery prmQuery, string prmAdditionalInfo, Exception prmInnerException) :
                base(prmDatabaseName, prmDataSourceName, prmQuery,
                GetMessage(prmDatabaseName, prmDataSourceName, prmQuery, prmAdditionalInfo), prmInnerException)
            { }

            /// <summary>
            /// Layout: first line "Invalid query." plus optional info with a closing period, then
            /// one line each for the database and the data source, then the query text when it is
            /// not empty.
            /// </summary>
            private static string GetMessage(string prmDatabaseName, string prmDataSourceName,
                Queries.IQuery prmQuery, string prmAdditionalInfo)
            {
                StringBuilder sb = new StringBuilder();

                sb.Append("Invalid query.");

                if (!string.IsNullOrEmpty(prmAdditionalInfo))
                {
                    sb.Append(" ");
                    sb.Append(prmAdditionalInfo);
                    if (!prmAdditionalInfo.EndsWith("."))
                        sb.Append(".");
                }

                sb.AppendLine();
                sb.AppendFormat("Database = {0}", prmDatabaseName);
                sb.AppendLine();
                sb.AppendFormat("DataSource = {0}", prmDataSourceName);
                sb.AppendLine();

                // An empty query string omits the Query line entirely instead of printing an empty
                // value.
                string query = prmQuery.ToString();
                if (query != string.Empty)
                    sb.AppendFormat("Query = {0}.", query);

                return sb.ToString();
            }
        }

        //--------------------------------------------------------------

        public class CouldNotRunQueryException : DatabaseException
        {
            /// <summary>
            /// Takes the query as plain text so callers holding only a string can raise it; the
            /// IQuery overload below converts its query and delegates here.
            /// </summary>
            internal CouldNotRunQueryException(string prmDatabaseName, string prmDataSourceName,
                string prmQuery, string prmAdditionalInfo, Exception prmInnerException) :
                base(prmDatabaseName, prmDataSourceName, GetMessage(prmDatabaseName, prmDataSourceName, prmQuery, prmAdditionalInfo),
                    prmInnerException)
            { }

            /// <summary>
            /// prmQuery must be non-null, since ToString is called on it before the chained
            /// constructor runs.
            /// </summary>
            internal CouldNotRunQueryException(string prmDatabaseName, string prmDataSourceName,
                Queries.IQuery prmQuery, string prmAdditionalInfo, Exception prmInnerException) :
                this(prmDatabaseName, prmDataSourceName, prmQuery.ToString(), prmAdditionalInfo, prmInnerException)
            { }

            /// <summary>
            /// Starts with "Could not run query." on its own line; additional info, when present,
            /// follows after a blank line, then come the database, the data source and the query
            /// text when it is not empty.
            /// </summary>
            private static string GetMessage(string prmDatabaseName, string prmDataSourceName,
                string prmQuery, string prmAdditionalInfo)
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendLine("Could not run query.");

                if (!string.IsNullOrEmpty(prmAdditionalInfo))
                {
                    sb.AppendLine();
                    sb.Append(prmAdditionalInfo);
                }

                sb.AppendFormat("Database = {0}", prmDatabaseName);
                sb.AppendLine();
                sb.AppendFormat("DataSource = {0}", prmDataSourceName);
                sb.AppendLine();

                if (prmQuery != string.Empty)
                    sb.AppendFormat("Query = {0}.", prmQuery);

                return sb.ToString();
            }
        }

        //--------------------------------------------------------------

        public class InvalidCastException : QueryException
        {
            /// <summary>
            /// The value that failed to convert, kept as the original object so handlers can
            /// inspect it.
            /// </summary>
            public readonly object Value;
            /// <summary>
            /// Target type of the failed conversion; must be non-null because the message builder
            /// calls ToString on it.
            /// </summary>
            public readonly Type ConvertionType;

            internal InvalidCastException(string prmDatabaseName, string prmDataSourceName,
                Queries.IQuery prmQuery, object prmValue, Type prmConvertionType,
                string prmAdditionalInfo, Exception prmInnerException) :
                base(prmDatabaseName, prmDataSourceName, prmQuery,
                GetMessage(prmDatabaseName, prmDataSourceName, prmQuery, prmValue, prmConvertionType, prmAdditionalInfo),
                prmInnerException)
            {
                Value = prmValue;
                ConvertionType = prmConvertionType;
            }

            /// <summary>
            /// Example: value "abc" to Int32 gives "The value 'abc' could not be converted to
            /// 'System.Int32'." followed by optional info, the query line and the database and data
            /// source lines; a null value prints as NULL.
            /// </summary>
            private static string GetMessage(string prmDatabaseName, string prmDataSourceName,
                Queries.IQuery prmQuery, object prmValue, Type prmConvertionType,
                string prmAdditionalInfo)
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendFormat("The value '{0}' could not be converted to '{1}'.", 
                    (prmValue == null)?"NULL":prmValue.ToString(), prmConvertionType.ToString());

                if (!string.IsNullOrEmpty(prmAdditionalInfo))
                {
                    sb.Append(" ");
                    sb.Append(prmAdditionalInfo);
                    if (!prmAdditionalInfo.EndsWith("."))
                        sb.Append(".");
                }

                sb.AppendLine();

                string query = prmQuery.ToString();
                if (query != string.Empty)
                    sb.AppendFormat("Query = {0}.", query);

                sb.AppendLine();
                sb.AppendFormat("Database = {0}", prmDatabaseName);
                sb.AppendLine();
                sb.AppendFormat("DataSource = {0}", prmDataSourceName);
                sb.AppendLine();

                return sb.ToString();
            }
        }

        //--------------------------------------------------------------

        public class DuplicateKeyException : QueryException
        {
            /// <summary>
            /// The duplicate key value appears only in the message text and is not stored in a
            /// field of its own.
            /// </summary>
            internal DuplicateKeyException(string prmDatabaseName, string prmDataSourceName,
                Queries.IQuery prmQuery, object prmDuplicateKeyValue, string prmAdditionalInfo,
                Exception prmInnerException) :
                base(prmDatabaseName, prmDataSourceName, 
                prmQuery, GetMessage(prmDatabaseName, prmDataSourceName, prmQuery, prmDuplicateKeyValue, prmAdditionalInfo), 
                prmInnerException)
            { }

            /// <summary>
            /// prmDuplicateKeyValue must be non-null because ToString is called on it directly.
            /// Example: key 42 gives "The query returned a duplicate key (42)." followed by the
            /// same query, database and data source lines as InvalidCastException.
            /// </summary>
            private static string GetMessage(string prmDatabaseName, string prmDataSourceName,
                Queries.IQuery prmQuery, object prmDuplicateKeyValue, string prmAdditionalInfo)
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendFormat("The query returned a duplicate key ({0}).", prmDuplicateKeyValue.ToString());

                if (!string.IsNullOrEmpty(prmAdditionalInfo))
                {
                    sb.Append(" ");
                    sb.Append(prmAdditionalInfo);
                    if (!prmAdditionalInfo.EndsWith("."))
                        sb.Append(".");
                }

                sb.AppendLine();
                
                string query = prmQuery.ToString();
                if (query != string.Empty)
                    sb.AppendFormat("Query = {0}.", query);

                sb.AppendLine();
                sb.AppendFormat("Database = {0}", prmDatabaseName);
                sb.AppendLine();
                sb.AppendFormat("DataSource = {0}", prmDataSourceName);
                sb.AppendLine();

                return sb.ToString();
            }
        }

        //--------------------------------------------------------------

        public class GetDatabaseStatusException : DatabaseException
        {
            /// <summary>
            /// The additional info is appended verbatim after the fixed sentence, without the added
            /// period the GetMessage builders above apply.
            /// </summary>
            internal GetDatabaseStatusException(string prmDatabaseName, string prmDataSourceName,
                string prmAdditionalInfo, Exception prmInnerException) :
                base(prmDatabaseName, prmDataSourceName,
                string.Format("Unable to check if database {0} exists on '{1}'. {2}", prmDatabaseName, 
                    prmDataSourceName, prmAdditionalInfo), prmInnerException)
            { }
        }

        //--------------------------------------------------------------

        public class GetDatabaseSizeException : DatabaseException
        {
            /// <summary>
            /// Same pattern as GetDatabaseStatusException: a fixed sentence with the database and
            /// data source names, then the additional info exactly as given.
            /// </summary>
            internal GetDatabaseSizeException(string prmDatabaseName, string prmDataSourceName,
                string prmAdditionalInfo, Exception prmInnerException) :
                base(prmDatabaseName, prmDataSourceName,
                string.Format("Unable to retrieve database size for {0} on {1}. {2}", prmDatabaseName,
                    prmDataSourceName, prmAdditionalInfo), prmInnerException)
            { }
        }

        //--------------------------------------------------------------

        public class GetDiskFreeSpaceException : DatabaseException
        {
            /// <summary>
            /// Also formats names and info into one line; a null info formats as empty text,
            /// leaving the message ending in a space.
            /// </summary>
            internal GetDiskFreeSpaceException(string prmDatabaseName, string prmDataSourceName,
                string prmAdditionalInfo, Exception prmInnerException) :
                base(prmDatabaseName, prmDataSourceName,
                string.Format("Unable to retrieve disk free space for database {0} on {1}. {2}", prmDatabaseName,
                    prmDataSourceName, prmAdditionalInfo), prmInnerException)
            { }
        }

        //--------------------------------------------------------------

        public class CouldNotRetriveDatabaseVersionException : DatabaseException
        {
            /// <summary>
            /// Unlike its siblings this constructor is public, so code outside the assembly can
            /// raise it; a null info concatenates as empty text.
            /// </summary>
            public CouldNotRetriveDatabaseVersionException(String prmDatabaseName,
                String prmDataSourceName, String prmAdditionalInfo,
                Exception prmInnerException) :
                base(prmDatabaseName, prmDataSourceName,
                "Could not retrive database version. " + prmAdditionalInfo,
                prmInnerException)
            { }
        }

        //--------------------------------------------------------------

        public enum DatabaseProviderVersion
        {
            /// <summary>
            /// Unknown database provider
            /// </summary>            
            Unknown,

            /// <summary>
            /// SQL Server 2000
            /// </summary>            
            SQL2000,

            /// <summary>
            /// SQL Server 2005
            /// </summary>            
            SQL2005,

            /// <summary>
            /// SQL Server Express 2005
            /// </summary>
            SQL2005Express,

            /// <summary>
            /// SQL server 7.0
            /// </summary>
            SQL7,

            /// <summary>
            /// SQL server CE (embedded sql server)
            /// </summary>
            SQLCE,

            /// <summary>
            /// Oracle
            /// </summary>
            Oracle,

            /// <summary>
            /// VistaDB / InterBase
            /// </summary>
            VistaDB,

            /// <summary>
            /// SQL Server 2008
            /// </summary>            
            SQL2008,

            /// <summary>
            /// SQL Server Express 2008
            /// </summary>
            SQL2008Express,

            /// <summary>
            /// SQL Server 2008 R2
            /// </summary>            
            SQL2008R2,

            /// <summary>
            /// SQL Server Express 2008 R2
            /// </summary>
            SQL2008R2Express,

            /// <summary>
            /// SQL Server 2012
            /// </summary>
            SQL2012,

            /// <summary>
            /// SQL Server 2014
            /// </summary>
            SQL2014
        }

        //--------------------------------------------------------------

        public enum DBStatus
        {
            /// <summary>
            /// Numbering starts at 1, so default(DBStatus), which is 0, matches no named member; a
            /// zero value therefore means none of these statuses was assigned.
            /// </summary>
            DatabaseOnline = 1,
            DatabaseOffline = 2,
            DatabaseNotExists = 3,
            ServiceNotRunning = 4,
            ServiceNotAvailable = 5,
            BadConnectionString = 6,
            ErrorLoggingIn = 7
        }

        //--------------------------------------------------------------

        public enum ReaderBehavior
        {
            /// <summary>
            /// Each value equals the same-named member of System.Data.CommandBehavior and occupies
            /// a single bit, so a numeric cast maps one enum onto the other.
            /// </summary>
            Default = 0,
            SingleResult = 1,
            SchemaOnly = 2,
            KeyInfo = 4,
            SingleRow = 8,
            SequentialAccess = 16
        }

        //--------------------------------------------------------------

        private string _ConnectionString;              
        /// <summary>
        /// Provider connection created once in the constructor and reused for every open and close;
        /// only Dispose sets it to null, which is why DatabaseName and DataSourceName check for
        /// null.
        /// </summary>
        private DbConnection _Connection;
        /// <summary>
        /// Current provider transaction, reachable by subclasses through the Trans property;
        /// Dispose disposes whatever is still held here.
        /// </summary>
        private DbTransaction _Trans;
        /// <summary>
        /// Set as the final step of Dispose; after that every member that checks IsDisposed throws
        /// ObjectDisposedException.
        /// </summary>
        private bool _IsDisposed;
        /// <summary>
        /// Open nesting depth: OpenConnection increments it and CloseConnection decrements it, and
        /// the provider is touched only on the transitions from 0 to 1 and from 1 to 0. Example:
        /// open, open, close leaves depth 1 with the connection still physically open.
        /// </summary>
        private int _OpenedConnectionCounter;
        /// <summary>
        /// Transaction nesting depth; only the BeginTransaction that starts from zero and the
        /// commit or rollback that brings it back to zero reach the provider.
        /// </summary>
        private int _OpenedTrsCounter;
        /// <summary>
        /// Records that an inner RollbackTransaction happened while outer levels remained open; the
        /// outermost CommitTransaction then rolls back instead of committing. Cleared whenever a
        /// transaction reaches its outermost end.
        /// </summary>
        private bool _RollbackRequest;
        /// <summary>
        /// Monitor guarding the counters and connection state. A C# lock is reentrant on the same
        /// thread, which Dispose relies on when it calls HardRollbackTransaction and
        /// CloseConnection while already holding it.
        /// </summary>
        private object _Lock = new object();

        //--------------------------------------------------------------

        internal DataAgent(string prmConnectionString)
        {
            // Null and empty strings are both rejected up front with ArgumentNullException before
            // any connection object is created.
            if (string.IsNullOrEmpty(prmConnectionString))
                throw new ArgumentNullException("prmConnectionString");

            // Initialize counters            
            _IsDisposed = false;
            _OpenedTrsCounter = 0;
            _OpenedConnectionCounter = 0;
            _RollbackRequest = false;

            // Get connection string and create connection object
            _ConnectionString = prmConnectionString;
            // GetConnectionInstance is an abstract call made from the base constructor, so an
            // override runs before the derived class's own constructor body and must not depend on
            // fields that body sets.
            _Connection = GetConnectionInstance(prmConnectionString);
            if (_Connection == null)
                throw new InvalidOperationException("The GetConnectionInstance method did not return a connection object");
            // The connection string is assigned again here, so any value the override set on the
            // object is replaced by the constructor argument.
            _Connection.ConnectionString = prmConnectionString;
        }

        //--------------------------------------------------------------
        
        #region IDisposable Implementation

        /// <summary>
        /// Disposes the connection to the database. Do not call another method from this class or any derived class afterwards
        /// </summary>
        public virtual void Dispose()
        {
            // The whole teardown runs under the lock, so no other thread can open, close or change
            // transactions on this agent meanwhile; a second Dispose returns at once.
            lock (_Lock)
            {
                if (_IsDisposed)
                    return;
                // Only a connection in an open state gets a rollback attempt; the three caught
                // exception types are dropped so a broken link or failed rollback does not prevent
                // the release below.
                if (IsConnectionOpened)
                {
                    try
                    {
                        HardRollbackTransaction();
                    }
                    catch (BrokenConnectionException)
                    { }
                    catch (InvalidTransactionStateException)
                    { }
                    catch (RollbackTransactionException)
                    { }

                    // CloseConnection removes a single nesting level; if outer levels remain it
                    // leaves the connection open, and the Dispose call on the connection below
                    // releases it regardless.
                    CloseConnection();
                }

                if (_Trans != null)
                    _Trans.Dispose();
                if (_Connection != null)
                    _Connection.Dispose();

                // Clearing both references makes DatabaseName and DataSourceName return empty
                // strings once the agent is disposed.
                _Trans = null;
                _Connection = null;

                // OnDisposing runs inside the lock and before _IsDisposed is set, so an override
                // still passes IsDisposed checks but finds Connection already null.
                OnDisposing();

                _IsDisposed = true;
            }
        }

        //--------------------------------------------------------------

        protected virtual void OnDisposing() { }

        #endregion IDisposable Implementation

        //--------------------------------------------------------------

        #region Database Properties

        protected DbConnection Connection
        {
            get 
            {
                // Non-null from construction until Dispose clears it; subclasses use it for the
                // physical open, close and command steps.
                return _Connection;
            }
        }

        //--------------------------------------------------------------

        protected DbTransaction Trans
        {
            get
            {
                return _Trans;
            }
            set
            {
                // Only subclasses can assign this, as their physical begin, commit and rollback
                // steps manage the provider transaction; this class itself only disposes it in
                // Dispose.
                _Trans = value;
            }
        }

        //--------------------------------------------------------------

        /// <summary>
        /// Determines whether this object has been disposed.
        /// </summary>        
        public bool IsDisposed
        {
            get { return _IsDisposed; }
        }

        //--------------------------------------------------------------

        /// <summary>
        /// Gets the connection string
        /// </summary>
        /// <exception cref="ObjectDisposedException"/>
        public string ConnectionString
        {
            get
            {
                // Unlike DatabaseName and DataSourceName, this property throws once disposed, even
                // though the string is still held in the field.
                if (IsDisposed)
                    throw new ObjectDisposedException(GetType().Name);
                return _ConnectionString;
            }
        }

        //--------------------------------------------------------------

        /// <summary>
        /// Gets the database name
        /// </summary>
        public string DatabaseName
        {
            get
            {
                // No disposed check here: after Dispose the connection is null and an empty string
                // comes back instead of an exception.
                if (_Connection == null)
                    return string.Empty;
                return _Connection.Database;
            }
        }

        //--------------------------------------------------------------

        /// <summary>
        /// Gets the data source name
        /// </summary>
        public string DataSourceName
        {
            get
            {
                if (_Connection == null)
                    return string.Empty;
                return _Connection.DataSource;
            }
        }

        //--------------------------------------------------------------

        /// <summary>
        /// TRUE - Database connection is open, FALSE - Otherwise
        /// </summary>
        /// <exception cref="ObjectDisposedException"/>
        protected virtual bool IsConnectionOpened
        {
            get
            {
                if (IsDisposed)
                    throw new ObjectDisposedException(GetType().Name);
                // Executing and Fetching count as open, so the check also passes while a command
                // or reader is active; Connecting, Broken and Closed all count as not open.
                return (_Connection != null) && ((_Connection.State == ConnectionState.Open) ||
                    (_Connection.State == ConnectionState.Fetching) ||
                    (_Connection.State == ConnectionState.Executing));
            }
        }

        //--------------------------------------------------------------
        
                /// <summary>
        /// TRUE - Database connection is open and running a query
        /// (Indicates the connection is used by a reader object), FALSE - Otherwise
        /// </summary>
        /// <exception cref="ObjectDisposedException"/>
        protected bool IsProcessing
        {
            get
            {
                if (IsDisposed)
                    throw new ObjectDisposedException(GetType().Name);
                // Narrower than IsConnectionOpened: plain Open is excluded, leaving only the
                // states that indicate a running command or a fetching reader.
                return (_Connection != null) && ((_Connection.State == ConnectionState.Fetching) ||
                    (_Connection.State == ConnectionState.Executing));
            }
        }

        //--------------------------------------------------------------

        #endregion Database Properties

        //--------------------------------------------------------------

        /// <summary>
        /// Gets the time out in seconds for the connection
        /// </summary>
        public int CnnectionTimeout
        {
            get
            {
                // Reads DbConnection.ConnectionTimeout, in seconds, straight from the connection
                // object, with no disposed check in front of it.
                return _Connection.ConnectionTimeout;
            }
        }

        //--------------------------------------------------------------

        #region Database Connection

        /// <summary>
        /// Opens a connection to the database.
        /// </summary>        
        /// <exception cref="ObjectDisposedException"/>
        /// <exception cref="ConnectionAlreadyOpenedException"/>
        /// <exception cref="UnableToOpenConnectionException"/>
        public void OpenConnection()
        {
            lock (_Lock)
            {
                if (IsDisposed)
                    throw new ObjectDisposedException(GetType().Name);

                try
                {
                    // Only the first level performs the physical open and raises the
                    // access-started event; that event fires while the lock is still held, so
                    // handlers must not wait on other threads that use this agent.
                    if (_OpenedConnectionCounter == 0)
                    {
                        PhysicalOpenConnection();
                        NotifyDatabaseAccessStarted();
                    }
                }
                catch (OpenConnectionException ex)
                {
                    // Between them the two catch blocks report every failure from the physical
                    // open or the access-started handlers to the exception event before rethrowing
                    // it unchanged.
                    NotifyExceptionThrown(ex);
                    throw;
                }
                catch (Exception ex)
                {
                    NotifyExceptionThrown(ex);
                    throw;
                }

                // Incremented only after success, so a failed first open leaves the depth at zero
                // and the next call retries the physical open.
                _OpenedConnectionCounter++;
            }
        }

        //--------------------------------------------------------------

        /// <summary>
        /// Closes the connection to the database
        /// </summary>        
        /// <exception cref="ObjectDisposedException"/>        
        /// <exception cref="CloseConnectionException"/>
        public void CloseConnection()
        {
            lock (_Lock)
            {
                if (IsDisposed)
                    throw new ObjectDisposedException(GetType().Name);
                // An unmatched close throws ConnectionNotOpenedException here without raising the
                // exception event.
                if (_OpenedConnectionCounter <= 0)
                    throw new ConnectionNotOpenedException(ConnectionString);

                // Decrementing before the physical close means a failed close still leaves the
                // depth at zero, so the next OpenConnection attempts a physical open again.
                _OpenedConnectionCounter--;

                if (_OpenedConnectionCounter == 0)
                {
                    try
                    {
                        // At the outermost level any pending transaction is rolled back before the
                        // physical close, so uncommitted work never outlives the connection. If
                        // the state is anything but Open, both steps are skipped but the
                        // access-ended event still fires.
                        if (_Connection.State == ConnectionState.Open)
                        {
                            HardRollbackTransaction();
                            PhysicalCloseConnection();
                        }
                        NotifyDatabaseAccessEnded();
                    }
                    catch (CloseConnectionException ex)
                    {
                        // Only CloseConnectionException is reported here; transaction errors from
                        // the rollback have already been reported inside HardRollbackTransaction
                        // before reaching this point.
                        NotifyExceptionThrown(ex);
                        throw;
                    }
                }
            }
        }

        //--------------------------------------------------------------

        /// <summary>
        /// Gets the number of consecutive open connection
        /// </summary>
        /// <exception cref="ObjectDisposedException"/>
        public int OpenedConnectionHierarchy
        {
            get
            {
                lock (_Lock)
                {
                    if (IsDisposed)
                        throw new ObjectDisposedException(GetType().Name);
                    // Current open depth read under the lock; zero means no OpenConnection call is
                    // outstanding.
                    return _OpenedConnectionCounter;
                }
            }
        }

        //--------------------------------------------------------------

        #endregion Database Connection

        //--------------------------------------------------------------

        #region Database Transaction

        /// <summary>
        /// Starts a transaction with default transaction isolation level.
        /// Note: calling this method does not imply a call to OpenConnection() method.
        /// </summary>
        /// <exception cref="ObjectDisposedException"/>
        /// <exception cref="BeginTransactionException"/>
        public void BeginTransaction()
        {
            lock (_Lock)
            {
                if (IsDisposed)
                    throw new ObjectDisposedException(GetType().Name);

                // Requires the physical connection to be open but does not look at the open depth,
                // so callers normally wrap a transaction between OpenConnection and
                // CloseConnection.
                if (!IsConnectionOpened)
                    throw new ConnectionNotOpenedException(ConnectionString);

                try
                {
                    // Only the outermost call begins a provider transaction, and the counter rises
                    // only after that succeeds. Example: Begin, Begin gives depth 2 with a single
                    // provider transaction.
                    if (_OpenedTrsCounter == 0)
                        PhysicalBeginTransaction();
                    _OpenedTrsCounter++;
                }
                catch (BeginTransactionException ex)
                {
                    NotifyExceptionThrown(ex);
                    throw;
                }
            }
        }

        //--------------------------------------------------------------

        /// <summary>
        /// Commits the current transaction
        /// </summary>
        /// <returns>TRUE if the transaction is indeed commited. FALSE if the transaction is
        /// nested (the value must be equal to the number of calls to the BeginTransaction method)</returns>
        /// <exception cref="ObjectDisposedException"/>
        /// <exception cref="ConnectionException"/>
        /// <exception cref="TransactionException"/>
        public bool CommitTransaction()
        {
            lock (_Lock)
            {
                if (IsDisposed)
                    throw new ObjectDisposedException(GetType().Name);
                if (!IsConnectionOpened)
                    throw new ConnectionNotOpenedException(ConnectionString);
                
                // Clamping at zero means a commit with no open transaction still reaches the
                // physical step below, with whatever outcome the subclass produces.
                _OpenedTrsCounter--;
                if (_OpenedTrsCounter < 0)
                    _OpenedTrsCounter = 0;

                if (_OpenedTrsCounter == 0)
                {
                    try
                    {
                        // A pending request from an inner RollbackTransaction turns the outermost
                        // commit into a rollback. Example: Begin, Begin, Rollback (returns false,
                        // flag set), then Commit reaches depth 0, rolls back and returns false.
                        if (_RollbackRequest)
                            PhysicalRollbackTransaction();
                        else
                            PhysicalCommitTransaction();
                        return !_RollbackRequest;
                    }
                    catch (ConnectionException ex)
                    {
                        NotifyExceptionThrown(ex);
                        throw;
                    }
                    catch (TransactionException ex)
                    {
                        NotifyExceptionThrown(ex);
                        throw;
                    }
                    finally
                    {
                        // Cleared on every outermost completion, success or failure, so the next
                        // transaction starts without a stale rollback request.
                        _RollbackRequest = false;
                    }
                }
                // Nested commits only lower the depth and report false; nothing reaches the
                // provider until the outermost level.
                return false;
            }
        }
        //--------------------------------------------------------------

        /// <summary>
        /// Rollbacks the current transaction.
        /// The transaction will not be rollbacked until RollbackTransaction() is called the 
        /// same number of times as BeginTransaction() was called.
        /// </summary>
        /// <returns>TRUE if the transaction is indeed rollbacked. 
        /// FALSE if the transaction is nested (the value must be equal to the
        /// number of calls to the BeginTransaction method)</returns>
        /// <exception cref="ObjectDisposedException"/>
        /// <exception cref="ConnectionException"/>
        /// <exception cref="TransactionException"/>
        public bool RollbackTransaction()
        {
            lock (_Lock)
            {
                if (IsDisposed)
                    throw new ObjectDisposedException(GetType().Name);
                if (!IsConnectionOpened)
                    throw new ConnectionNotOpenedException(ConnectionString);

                // Depth handling mirrors CommitTransaction, including the clamp at zero for calls
                // with no open transaction.
                _OpenedTrsCounter--;
                if (_OpenedTrsCounter < 0)
                    _OpenedTrsCounter = 0;

                if (_OpenedTrsCounter == 0)
                {
                    try
                    {
                        // Returns true only when no inner rollback was recorded earlier. After
                        // Begin, Begin, Rollback, Rollback, the second call rolls back physically
                        // yet returns false, because the first call set the flag.
                        PhysicalRollbackTransaction();
                        return !_RollbackRequest;
                    }
                    catch (ConnectionException ex)
                    {
                        NotifyExceptionThrown(ex);
                        throw;
                    }
                    catch (TransactionException ex)
                    {
                        NotifyExceptionThrown(ex);
                        throw;
                    }
                    finally
                    {
                        _RollbackRequest = false;
                    }
                }
                // An inner rollback only records the request; the outermost commit or rollback
                // acts on it later.
                _RollbackRequest = true;
                return false;
            }
        }

        //--------------------------------------------------------------

        /// <summary>
        /// Rollbacks the transaction.
        /// Does not check if the rollback is permitted, will rolback the transaction (ignoring nesting transactions).
        /// Is good to use to undo all the operation execute before a transaction was commited.
        /// </summary>        
        /// <exception cref="ObjectDisposedException"/>
        /// <exception cref="ConnectionException"/>
        /// <exception cref="TransactionException"/>
        public void HardRollbackTransaction()
        {
            lock (_Lock)
            {
                if (IsDisposed)
                    throw new ObjectDisposedException(GetType().Name);
                if (!IsConnectionOpened)
                    throw new ConnectionNotOpenedException(ConnectionString);

                try
                {
                    // Rolls back whenever any depth is recorded, ignoring how many levels are
                    // open, and does nothing when the depth is already zero.
                    if (_OpenedTrsCounter > 0)
                        PhysicalRollbackTransaction();
                }
                catch (ConnectionException ex)
                {
                    NotifyExceptionThrown(ex);
                    throw;
                }
                catch (TransactionException ex)
                {
                    NotifyExceptionThrown(ex);
                    throw;
                }
                finally
                {
                    // Reset in finally, so even a failed rollback leaves no transaction depth and
                    // no pending request; a later BeginTransaction starts a fresh provider
                    // transaction.
                    _OpenedTrsCounter = 0;
                    _RollbackRequest = false;
                }
            }
        }
        //--------------------------------------------------------------

        /// <summary>
        /// Gets the number of consecutive transactions
        /// </summary>
        /// <exception cref="ObjectDisposedException"/>
        public int TransactionHierarchy
        {
            get
            {
                lock (_Lock)
                {
                    if (IsDisposed)
                        throw new ObjectDisposedException(GetType().Name);
                    return _OpenedTrsCounter;
                }
            }
        }
        //--------------------------------------------------------------

        #endregion Database Transaction

        //--------------------------------------------------------------
        
        #region Database Execution

        #region DataSet Execution

        #region GetDataSet methods

        public DataSet GetDataSet(string[] prmTableNames, StoredProcedures.StoredProcedure prmStoredProcedure)
        {
            // Uses OverwriteChanges on a fresh DataSet, so loaded rows take the database values as
            // both their current and original versions.
            DataSet ret = new DataSet();
            FillDataSet(ref ret, prmTableNames, LoadOption.OverwriteChanges, prmStoredProcedure);
            return ret;
        }

        #endregion GetDataSet methods

        //--------------------------------------------------------------

        #region FillDataSet methods

        public virtual void FillDataSet(ref DataSet prmDataSet, string[] prmTableNames,
            LoadOption prmLoadOption, StoredProcedures.StoredProcedure prmStoredProcedure)
        {
            if (IsDisposed)
                throw new ObjectDisposedException(GetType().Name);
            if (prmStoredProcedure == null)
                throw new ArgumentNullException("prmStoredProcedure");

            // Passing by ref lets a null argument be replaced by a new DataSet that the caller
            // then receives back.
            if (prmDataSet == null)
                prmDataSet = new DataSet();

            // Adds one open level, so this works with a closed connection and also joins an outer
            // open connection and transaction; ExecuteReader itself requires the open state.
            OpenConnection();

            try
            {
                using (DbDataReader reader = ExecuteReader(prmStoredProcedure))
                {
                    // DataSet.Load maps the reader's result sets in order onto the given table
                    // names; the reader is disposed before CloseConnection runs in finally.
                    prmDataSet.Load(reader, prmLoadOption, prmTableNames);
                }
            }
            finally
            {
                CloseConnection();
            }
        }

        #endregion FillDataSet methods

        #endregion DataSet Execution

        //--------------------------------------------------------------

        #region DataTable Execution

        #region GetDataTable methods
                      
        public virtual DataTable GetDataTable(StoredProcedures.StoredProcedure prmStoredProcedure)
        {
            if (IsDisposed)
                throw new ObjectDisposedException(GetType().Name);
            if (prmStoredProcedure == null)
                throw new ArgumentNullException("prmStoredProcedure");

            // Same open, read, close pattern as FillDataSet, but into a single table.
            OpenConnection();

            try
            {
                using (DbDataReader reader = ExecuteReader(prmStoredProcedure))
                {
                    DataTable ret = new DataTable();
                    // DataTable.Load consumes the reader's current result set; returning from
                    // inside the using still disposes the reader first and then closes one
                    // connection level.
                    ret.Load(reader);
                    return ret;
                }
            }
            finally
            {
                CloseConnection();
            }
        }

        #endregion GetDataTable methods

        #endregion DataTable Execution

        //--------------------------------------------------------------

        #region GetTableInfo get number of rows and sizes of all tables in Database

        /// <summary>
        /// Return a list of all tables in the database along with some information
        /// about the size of the tables in the database
        /// </summary>
        /// <returns>List of Table info</returns>
        public List<TableInfo> GetTableInfo()
        {
            // Rows are added as they are read, so a failure midway returns the rows gathered up to
            // that point.
            List<TableInfo> tables = new List<TableInfo>();
            // Depends on a stored procedure named spGetTablesInfo in the target database returning
            // the columns read below.
            StoredProcedures.StoredProcedure spTableInfo = new StoredProcedures.StoredProcedure("spGetTablesInfo");

            // The open happens outside the try, so a failure to open still propagates to the
            // caller instead of being swallowed.
            this.OpenConnection();
            {
                try
                {
                    using (DbDataReader reader = this.ExecuteReader(spTableInfo))
                    {
                        while (reader.Read())
                        {
                            // One TableInfo per returned row, filled with the name, row count and
                            // four sizes converted to megabytes.
                            TableInfo tableInfo = new TableInfo();

                            // Get Table name
                            tableInfo.Name = GetDataReaderValue<string>(reader, "tableName");
                            // Get Number of records in the table
                            tableInfo.Rows = GetDataReaderValue<int>(reader, "numberofRows");

                            // Get Used data size
                            string usedData = GetDataReaderValue<string>(reader, "dataSize");
                            // Get Used Index size
                            string indexSize = GetDataReaderValue<string>(reader, "indexSize");
                            // Get Unsed data size
                            string unusedData = GetDataReaderValue<string>(reader, "unusedSize");
                            // Get Reserved size
                            string reservedSize = GetDataReaderValue<string>(reader, "reservedSize");

                            // Convert values to double in MB
                            tableInfo.UsedDataSize = ReturnDataSizeInMB(usedData);
                            // Size columns arrive as text such as "2048 KB" and are normalised to
                            // megabytes; text in an unexpected format throws inside the loop,
                            // which ends it.
                            tableInfo.IndexSize = ReturnDataSizeInMB(indexSize);
                            tableInfo.UnusedSize = ReturnDataSizeInMB(unusedData);
                            tableInfo.ReservedSize = ReturnDataSizeInMB(reservedSize);


                            // A row is added only after all its conversions succeeded, so the list
                            // never holds a half-filled entry.
                            tables.Add(tableInfo);
                        }
                    }
                }
                catch (Exception)
                { 
                    // Do nothing
                }
                finally
                {
                    // Always closes the level opened above; every exception inside the try is
                    // discarded, so an empty list can mean either no tables or a failure.
                    this.CloseConnection();
                }
            }

            return tables;
        }
        //--------------------------------------------------------------
        /// <summary>
        /// The database returns size values in two different units. Values are returned in <Space> <UNIT>
        /// and the unit could be in (KB, MB, GB). Since we need to show all sizes in MB we need to convert KB values to 
        /// double representing MB and if the sizes are in GB, convert them to MB
        /// </summary>
        /// <param name="DataWithUnit">String dumped from database containing data size in string format and its unit</param>
        /// <returns>Returns double representing MB unit for all data sent in any format (KB, MB, GB)</returns>
        public double ReturnDataSizeInMB(string DataWithUnit)
        {
            // Separate values and its unit
            string[] FullSize = DataWithUnit.Split(new char[]{' '});
            // Expects the number, one space and an uppercase unit. Without a space, FullSize has
            // one element and indexing [1] throws IndexOutOfRangeException; a null argument throws
            // NullReferenceException.
            switch (FullSize[1])
            {
                // If the value is in KB then initialize a double 
                case "KB":
                    // Uses decimal factors, 1000 rather than 1024: "2048 KB" yields 2.048.
                    // int.Parse follows the current culture and rejects fractional text such as
                    // "1.5" with FormatException.
                    int kbSize = int.Parse(FullSize[0]);
                    double mbSize = kbSize / 1000.00;
                    return mbSize;

                // If the value is in MB then just return the number
                case "MB":
                    // "512 MB" returns 512, widened to double.
                    int MB = int.Parse(FullSize[0]);
                    return MB;

                // If the value is in GB then return number * 1000 (1000 MB = 1 GB)
                case "GB":
                    int GB = int.Parse(FullSize[0]);
                    // "3 GB" yields 3000.
                    double mbSize1 = GB * 1000.00;
                    return mbSize1;

                // If the unit is anything else then throw NotSupportedException
                default:
                    {
                        // Units are matched case-sensitively, so "kb" or "TB" both end up here.
                        throw new NotSupportedException("Not Supported Unit : " + FullSize[1]);
                    }
            }
        }
            #endregion
        //--------------------------------------------------------------

        #region GetValue methods

        /// <summary>
        /// Executes a query that returns a scalar value, returns the first value of the first row
        /// </summary>
        /// <typeparam name="T">Type of the value</typeparam>
        /// <param name="prmQuery">Query to be ran</param>
        /// <returns>The first value of the first row</returns>
        /// <remarks>Null is returned if no row was selected</remarks>
        public T GetValue<T>(Queries.IReadQuery prmQuery)
        {
            // Delegates to the untyped GetValue, which opens and closes the connection around the
            // query.
            object val = GetValue(prmQuery);

            // Only a null result maps to default(T); any other value, DBNull included, goes to
            // Convert.ChangeType, which needs an IConvertible value and throws
            // InvalidCastException for a Nullable target such as int?.
            if (val == null)
                return default(T);
            else
                return (T)System.Convert.ChangeType(val, typeof(T), CultureInfo.InvariantCulture);
        }
        
        /// <summary>
        /// Executes a query that returns a scalar value, returns the first value of the first row
        /// </summary>
        /// <param name="prmQuery">Query to be ran</param>
        /// <returns>The first value of the first row</returns>
        /// <remarks>Null is returned if no row was selected</remarks>
        public object GetValue(Queries.IReadQuery prmQuery)            
        {
            if (IsDisposed)
                throw new ObjectDisposedException(GetType().Name);
            if (prmQuery == null)
                throw new ArgumentNullException("prmQuery");

            // Opens one level itself, so it runs with the connection closed and reuses the
            // connection inside an outer open or transaction.
            OpenConnection();

            try
            {
                return InternalGetValue(prmQuery);
            }
            catch (CouldNotRunQueryException ex)
            {
                // Only CouldNotRunQueryException is reported; other exception types from the
                // subclass pass through unreported, and the finally still closes the level.
                NotifyExceptionThrown(ex);
                throw;
            }
            finally
            {
                CloseConnection();
            }
        }

        //--------------------------------------------------------------

        protected abstract object InternalGetValue(Queries.IReadQuery prmQuery);

        #endregion GetValue methods
        
        //--------------------------------------------------------------

        #region ExecuteNonQuery methods

        /// <summary>
        /// Executes a stored procedure that does not return any data
        /// </summary>
        /// <param name="prmStoredProcedure">Stored procedure to be ran</param>
        /// <returns>Returns the number of records afected by the stored procedure</returns>
        /// <remarks>Note that this method does not open the connection (OpenConnection)</remarks>
        public int ExecuteNonQuery(StoredProcedures.StoredProcedure prmStoredProcedure)
        {
            // Default arguments: a one-day timeout and LogException set to true.
            ExecuteArgs args = new ExecuteArgs();
            args.LogException = true;

            return ExecuteNonQuery(prmStoredProcedure, args);
        }

        //--------------------------------------------------------------

        public int ExecuteNonQuery(StoredProcedures.StoredProcedure prmStoredProcedure,
            bool prmLogException)
        {
            ExecuteArgs args = new ExecuteArgs();
            args.LogException = prmLogException;

            return ExecuteNonQuery(prmStoredProcedure, args);
        }

        //--------------------------------------------------------------

        public int ExecuteNonQuery(StoredProcedures.StoredProcedure prmStoredProcedure,
            ExecuteArgs prmArgs)
        {
            if (IsDisposed)
                throw new ObjectDisposedException(GetType().Name);
            if (prmStoredProcedure == null)
                throw new ArgumentNullException("prmStoredProcedure");

            // Opens and closes one level around the call, so the procedure runs inside an open
            // connection or transaction when one exists and otherwise on a connection opened just
            // for it.
            OpenConnection();

            try
            {
                // prmArgs must be non-null, since its Timeout is read here.
                return InternalExecuteNonQuery(prmStoredProcedure, prmArgs.Timeout);
            }
            catch (CouldNotRunStoredProcedureException ex)
            {
                // Procedure failures are reported as CouldNotRunStoredProcedureException; the
                // query overloads below watch CouldNotRunQueryException instead.
                NotifyExceptionThrown(ex);
                throw;
            }
            finally
            {
                CloseConnection();
            }
        }

        //--------------------------------------------------------------

        protected abstract int InternalExecuteNonQuery(StoredProcedures.StoredProcedure prmStoredProcedure,
            TimeSpan Timeout);

       //--------------------------------------------------------------

        /// <summary>
        /// Executes an Sql command (Query)
        /// </summary>
        /// <param name="prmQuery">Sql command to be executed</param>
        /// <returns>Returns the number of records afected by the sql command</returns>
        /// <remarks>Note that this method does not open the connection (OpenConnection)</remarks>        
        public int ExecuteNonQuery(Queries.IWriteQuery prmQuery)
        {
            ExecuteArgs args = new ExecuteArgs();
            args.LogException = true;
            return ExecuteNonQuery(prmQuery, args);
        }

        //--------------------------------------------------------------

        public int ExecuteNonQuery(Queries.IWriteQuery prmQuery,
            bool prmLogException)
        {
            ExecuteArgs args = new ExecuteArgs();
            args.LogException = prmLogException;
            return ExecuteNonQuery(prmQuery, args);
        }
        //--------------------------------------------------------------

        public int ExecuteNonQuery(Queries.IWriteQuery prmQuery,
            TimeSpan Timeout)
        {
            // Only the timeout is set; LogException keeps its default of true.
            ExecuteArgs args = new ExecuteArgs();
            args.Timeout = Timeout;
            return ExecuteNonQuery(prmQuery, args);
        }

        public int ExecuteNonQuery(Queries.IWriteQuery prmQuery, ExecuteArgs prmArgs)
        {
            if (IsDisposed)
                throw new ObjectDisposedException(GetType().Name);
            if (prmQuery == null)
                throw new ArgumentNullException("prmQuery");

            // Same open, run, close pattern as the stored-procedure overload, with the query's own
            // abstract implementation.
            OpenConnection();

            try
            {
                return InternalExecuteNonQuery(prmQuery, prmArgs.Timeout);
            }
            catch (CouldNotRunQueryException ex)
            {
                NotifyExceptionThrown(ex);
                throw;
            }
            finally
            {
                CloseConnection();
            }
        }

        //--------------------------------------------------------------

        protected abstract int InternalExecuteNonQuery(Queries.IWriteQuery prmQuery,
            TimeSpan Timeout);

        //--------------------------------------------------------------

        public int ExecuteNonQuery(Queries.InsertQuery prmQuery,
            out Int32? prmIdentity)
        {
            ExecuteArgs args = new ExecuteArgs();
            args.LogException = true;
            return ExecuteNonQuery(prmQuery, out prmIdentity, args);
        }

        //--------------------------------------------------------------

        public int ExecuteNonQuery(Queries.InsertQuery prmQuery,
            out Int32? prmIdentity, ExecuteArgs prmArgs)
        {
            if (IsDisposed)
                throw new ObjectDisposedException(GetType().Name);
            if (prmQuery == null)
                throw new ArgumentNullException("prmQuery");

            OpenConnection();

            try
            {
                // The subclass fills prmIdentity; if an exception escapes, the caller receives no
                // value because the call never returns normally.
                return InternalExecuteNonQuery(prmQuery, prmArgs.Timeout, out prmIdentity);
            }
            catch (CouldNotRunQueryException ex)
            {
                NotifyExceptionThrown(ex);
                throw;
            }
            finally
            {
                CloseConnection();
            }            
        }

        //--------------------------------------------------------------

        protected abstract int InternalExecuteNonQuery(Queries.InsertQuery prmQuery,
            TimeSpan Timeout, out Int32? prmIdentity);

        #endregion ExecuteNonQuery methods

        //--------------------------------------------------------------

        #region ExecuteReader methods
                
        /// <summary>
        /// Executes a sql query that returns a collection of data records.
        /// </summary>
        /// <param name="prmQuery">Query to be executed</param>
        /// <returns>Data reader containing the collection of records returned in the query execution</returns>
        /// <remarks>
        /// Note that the connection to database should be oppened prior to this call (OpenConnection)
        /// and closed once the reader object have been disposed (CloseConnection)
        /// </remarks>
        public DbDataReader ExecuteReader(Queries.IReadQuery prmQuery)
        {
            // Reader calls do no open or close of their own, because the reader outlives this
            // call; the caller must keep the connection open until it has disposed the reader.
            return ExecuteReader(prmQuery, ReaderBehavior.Default, DEFAULT_OPERATION_TIMEOUT);
        }

        //--------------------------------------------------------------

        /// <summary>
        /// Executes a sql query that returns a collection of data records.
        /// </summary>
        /// <param name="prmQuery">Query to be executed</param>
        /// <param name="prmReaderBehavior">Reader behavior</param>
        /// <returns>Data reader containing the collection of records returned in the query execution</returns>
        /// <remarks>
        /// Note that the connection to database should be oppened prior to this call (OpenConnection)
        /// and closed once the reader object have been disposed (CloseConnection)
        /// </remarks>
        public DbDataReader ExecuteReader(Queries.IReadQuery prmQuery, ReaderBehavior prmReaderBehavior)
        {
            return ExecuteReader(prmQuery, prmReaderBehavior, DEFAULT_OPERATION_TIMEOUT);
        }

        //--------------------------------------------------------------

        /// <summary>
        /// Executes a sql query that returns a collection of data records.
        /// </summary>
        /// <param name="prmQuery">Query to be executed</param>
        /// <param name="prmReaderBehavior">Reader behavior</param>
        /// <returns>Data reader containing the collection of records returned in the query execution</returns>
        /// <remarks>
        /// Note that the connection to database should be oppened prior to this call (OpenConnection)
        /// and closed once the reader object have been disposed (CloseConnection)
        /// </remarks>
        public DbDataReader ExecuteReader(Queries.IReadQuery prmQuery, ReaderBehavior prmReaderBehavior,
            TimeSpan Timeout)
        {
            if (IsDisposed)
                throw new ObjectDisposedException(GetType().Name);
            if (prmQuery == null)
                throw new ArgumentNullException("prmQuery");
            // Checks the physical state rather than the open depth, so a closed connection fails
            // fast with ConnectionNotOpenedException before any provider call.
            if (!IsConnectionOpened)
                throw new ConnectionNotOpenedException(ConnectionString);

            try
            {
                return InternalExecuteReader(prmQuery, prmReaderBehavior, Timeout);
            }
            catch (CouldNotRunQueryException ex)
            {
                NotifyExceptionThrown(ex);
                throw;
            }
        }

       //--------------------------------------------------------------

        protected abstract DbDataReader InternalExecuteReader(Queries.IReadQuery prmQuery, 
            ReaderBehavior prmReaderBehavior, TimeSpan Timeout);

        //--------------------------------------------------------------
        
        /// <summary>
        /// Executes a stored procedure that returns a collection of data records.
        /// </summary>
        /// <param name="prmStoredProcedure">Stored prmStoredProcedure to be executed</param>
        /// <returns>Data reader containing the collection of records returned in the sp execution</returns>
        /// <remarks>
        /// Note that the connection to database should be oppened prior to this call (OpenConnection)
        /// and closed once the reader object have been disposed (CloseConnection)
        /// </remarks>
        public DbDataReader ExecuteReader(StoredProcedures.StoredProcedure prmStoredProcedure)
        {
            // Default behaviour and the one-day timeout are applied through the chained overloads.
            return ExecuteReader(prmStoredProcedure, ReaderBehavior.Default);
        }

        //--------------------------------------------------------------

        /// <summary>
        /// Executes a stored procedure that returns a collection of data records.
        /// </summary>
        /// <param name="prmStoredProcedure">Stored prmStoredProcedure to be executed</param>
        /// <param name="prmReaderBehavior">Reader behavior</param>
        /// <returns>Data reader containing the collection of records returned in the sp execution</returns>
        /// <remarks>
        /// Note that the connection to database should be oppened prior to this call (OpenConnection)
        /// and closed once the reader object have been disposed (CloseConnection)
        /// </remarks>
        public DbDataReader ExecuteReader(StoredProcedures.StoredProcedure prmStoredProcedure,
            ReaderBehavior prmReaderBehavior)
        {
            return ExecuteReader(prmStoredProcedure, prmReaderBehavior,DEFAULT_OPERATION_TIMEOUT);
        }

        //--------------------------------------------------------------

        /// <summary>
        /// Executes a stored procedure that returns a collection of data records.
        /// </summary>
        /// <param name="prmStoredProcedure">Stored prmStoredProcedure to be executed</param>
        /// <param name="prmReaderBehavior">Reader behavior</param>
        /// <param name="Timeout"></param>
        /// <returns>Data reader containing the collection of records returned in the sp execution</returns>
        /// <remarks>
        /// Note that the connection to database should be oppened prior to this call (OpenConnection)
        /// and closed once the reader object have been disposed (CloseConnection)
        /// </remarks>
        public DbDataReader ExecuteReader(StoredProcedures.StoredProcedure prmStoredProcedure, 
            ReaderBehavior prmReaderBehavior, TimeSpan Timeout)
        {
            if (IsDisposed)
                throw new ObjectDisposedException(GetType().Name);
            if (prmStoredProcedure == null)
                throw new ArgumentNullException("prmStoredProcedure");
            // Same precondition as the query overload; FillDataSet, GetDataTable and GetTableInfo
            // satisfy it by opening a level before calling here.
            if (!IsConnectionOpened)
                throw new ConnectionNotOpenedException(ConnectionString);

            try
            {
                return InternalExecuteReader(prmStoredProcedure, prmReaderBehavior, Timeout);
            }
            catch (CouldNotRunStoredProcedureException ex)
            {
                NotifyExceptionThrown(ex);
                throw;
            }       
        }

        //--------------------------------------------------------------

        protected abstract DbDataReader InternalExecuteReader(StoredProcedures.StoredProcedure prmStoredProcedure,
            ReaderBehavior prmReaderBehavior, TimeSpan Timeout);

        #endregion ExecuteReader methods
        
        //--------------------------------------------------------------
        
        #region ExecuteScript methods

        public void ExecuteScript(Stream prmStream, TimeSpan Timeout,
            bool prmLogException, bool prmContinueOnError)
        {
            /*
            ===================================
             Splits the script into commands
             separated by 'GO' lines and
             executes each of them
            ===================================
            */
            Stopwatch stp = new Stopwatch();
            // The stopwatch covers the whole script, and each batch receives only what remains of
            // Timeout.
            stp.Start();

            // Stopping on the first error goes together with running the script in one
            // transaction; continuing past errors runs every batch without a transaction of its
            // own.
            bool useTransaction = !prmContinueOnError;

            // Both calls nest, so inside a caller's open connection and transaction the script
            // joins them, and its own begin becomes an inner level.
            OpenConnection();
            if (useTransaction)
                BeginTransaction();

            try
            {
                // Disposing the StreamReader also closes prmStream, so the caller cannot reuse
                // that stream afterwards.
                using (StreamReader read = new StreamReader(prmStream))
                {
                    String inputLine;
                    StringBuilder strSqlCommand = new StringBuilder();

                    while (!read.EndOfStream)
                    {
                        inputLine = read.ReadLine();

                        String lineTrimmed = inputLine.Trim();
                        // A batch separator is a line whose trimmed text is exactly GO in any
                        // letter case; lines such as "GO 5" or "GOTO" stay part of the script
                        // text.
                        if ((lineTrimmed.Length != 2) || (lineTrimmed.ToUpper() != "GO"))
                        {
                            strSqlCommand.AppendLine(inputLine);
                            // Ordinary lines accumulate; on the last line the loop falls through
                            // instead, so a final batch without a trailing GO still runs.
                            if (!read.EndOfStream)
                                continue;
                        }

                        Queries.ScriptQuery query;                    
                        try
                        {
                            // A batch that ScriptQuery rejects with ArgumentNullException is
                            // skipped; continue bypasses the reset below, so its text stays in the
                            // builder and carries into the next batch.
                            query = new Queries.ScriptQuery(strSqlCommand.ToString());
                        }
                        catch (ArgumentNullException)
                        {
                            continue;
                        }

                        ExecuteArgs args = new ExecuteArgs();
                        // Example: Timeout 10 minutes with 3 elapsed gives the next batch 7
                        // minutes. Once nothing remains, a TimeoutException is thrown, and the
                        // outer catch rolls back when a transaction is in use.
                        TimeSpan restTimeout = Timeout - stp.Elapsed;
                        if (restTimeout <= TimeSpan.Zero)
                            throw new TimeoutException("Timeout expired for script");
                        args.Timeout = restTimeout;

                        args.LogException = prmLogException;

                        try
                        {
                            // Each batch passes through ExecuteNonQuery, which adds and removes
                            // one open level on the already open connection.
                            ExecuteNonQuery(query, args);
                        }
                        catch (CouldNotRunQueryException)
                        {
                            // With prmContinueOnError only CouldNotRunQueryException is tolerated;
                            // any other exception from a batch still aborts the script.
                            if (!prmContinueOnError)
                                throw;
                        }
                        // After the last batch the loop exits here; otherwise a fresh builder
                        // starts collecting the next batch.
                        if (read.EndOfStream)
                            break;
                        strSqlCommand = new StringBuilder();
                    }
                }

                // Commits only the script's own level; inside an outer transaction this is a
                // nested commit, and nothing reaches the provider yet.
                if (useTransaction)
                    CommitTransaction();
            }
            catch
            {
                // Rolls back on any failure, including a timeout. If the script's transaction was
                // nested in a caller's, this inner rollback flags the outer transaction so its
                // eventual commit becomes a rollback.
                if (useTransaction)
                    RollbackTransaction();
                throw;
            }
            finally
            {
                // Closes the level opened at the start; at the outermost level CloseConnection
                // also rolls back anything still pending.
                CloseConnection();
            }
        }
        #endregion ExecuteScript methods

        //--------------------------------------------------------------

        #region Various

        public static T GetDataReaderValue<T>(DbDataReader prmReader, int prmIndex)
        {
            // Reads the column by ordinal; GetDBValue then handles DBNull and null as described
            // there.
            return GetDBValue<T>(prmReader[prmIndex]);
        }

        //--------------------------------------------------------------

        public static T GetDataReaderValue<T>(DbDataReader prmReader, string prmFieldName)
        {
            // Reads by column name; an unknown name makes the reader's indexer throw before any
            // conversion happens.
            return GetDBValue<T>(prmReader[prmFieldName]);
        }

        //--------------------------------------------------------------

        private static T GetDBValue<T>(object prmValue)
        {
            Type t = typeof(T);

            // Missing values become default(T), except float, which becomes NaN: int gives 0,
            // string gives null, float gives float.NaN. Double has no special case and gives 0.0.
            if ((prmValue is DBNull) || (prmValue == null))
            {
                if (t == typeof(float))
                    return (T)System.Convert.ChangeType(System.Single.NaN, t, CultureInfo.InvariantCulture);

                return default(T);
            }
            // Non-null values are handed to TypeConverter.Convert<T> for the actual conversion.
            return TypeConverter.Convert<T>(prmValue);
        }

        #endregion Various

        #endregion Database Execution

        //--------------------------------------------------------------

        #region Events

        internal delegate void ExceptionThrownHandler(DataAgent prmSender, Exception prmException);

        //--------------------------------------------------------------

        /// <summary>
        /// Event that is raised every time an exception is thrown
        /// </summary>
        internal static event ExceptionThrownHandler eExceptionThrown;

        //--------------------------------------------------------------

        protected void NotifyExceptionThrown(Exception prmException)
        {
            // The event is static, so handlers receive exceptions from every DataAgent and can use
            // the sender to tell them apart; with no subscribers nothing happens.
            if (eExceptionThrown != null)
                eExceptionThrown(this, prmException);
        }

        //--------------------------------------------------------------

        internal delegate void DatabaseAccessStartedHandler(DataAgent prmSender);

        //--------------------------------------------------------------

        internal static event DatabaseAccessStartedHandler eDatabaseAccessStarted;

        //--------------------------------------------------------------

        protected void NotifyDatabaseAccessStarted()
        {
            // Raised from OpenConnection only when the depth goes from zero to one, while the
            // agent's lock is held.
            if (eDatabaseAccessStarted != null)
                eDatabaseAccessStarted(this);
        }

        //--------------------------------------------------------------

        internal delegate void DatabaseAccessEndedHandler(DataAgent prmSender);

        //--------------------------------------------------------------

        internal static event DatabaseAccessEndedHandler eDatabaseAccessEnded;

        //--------------------------------------------------------------

        protected void NotifyDatabaseAccessEnded()
        {
            // Raised from CloseConnection when the depth returns to zero, even if the connection
            // was no longer in the Open state.
            if (eDatabaseAccessEnded != null)
                eDatabaseAccessEnded(this);
        }

        #endregion Events

        //--------------------------------------------------------------

        #region Abstract Methods

        //--------------------------------------------------------------
        
        /// <summary>
        /// Gets a data base connection
        /// </summary>
        /// <param name="prmConnectionString">Connection string to the database</param>
        /// <returns>A database connection object</returns>
        protected abstract DbConnection GetConnectionInstance(string prmConnectionString);

        //--------------------------------------------------------------

        /// <summary>
        /// Opens the connection to the database
        /// </summary>
        protected abstract void PhysicalOpenConnection();

        //--------------------------------------------------------------

        /// <summary>
        /// Closes the connection to the database
        /// </summary>
        protected abstract void PhysicalCloseConnection();

        //--------------------------------------------------------------

        /// <summary>
        /// Performs a non transaction safe sql begin transaction 
        /// </summary>        
        protected abstract void PhysicalBeginTransaction();

        //--------------------------------------------------------------

        /// <summary>
        /// Performs a non transaction safe sql commit transaction 
        /// </summary>
        protected abstract void PhysicalCommitTransaction();

        //--------------------------------------------------------------

        /// <summary>
        /// Performs a non transaction safe sql rollback transaction 
        /// </summary>
        protected abstract void PhysicalRollbackTransaction();

        //--------------------------------------------------------------

        #region Database Operations

        //--------------------------------------------------------------

        /// <summary>
        /// Rebuilds the indexes of a given table. An error is generated if the table does not exist.
        /// </summary>
        /// <param name="prmTableName"></param>
        public abstract void ReIndex(String prmTableName);

        //--------------------------------------------------------------

        /// <summary>
        /// Reindexes all tables, if needed
        /// </summary>
        public abstract void ReindexIfNeeded();

        //--------------------------------------------------------------

        /// <summary>
        /// Rebuilds indexes in all tables in the connected database
        /// </summary>
        public abstract void RebuildAllIndexes();

        //--------------------------------------------------------------
        
        /// <summary>
        /// Trucates the database log
        /// </summary>
        public abstract void TruncateLog();

        //--------------------------------------------------------------

        /// <summary>
        /// Shrink the database log
        /// </summary>
        public abstract void ShrinkLog();

        //--------------------------------------------------------------

        /// <summary>
        /// Shrink the database if needed
        /// </summary>
        public abstract void ShrinkDatabase();

        //--------------------------------------------------------------

        /// <summary>
        /// Gets the database schema version
        /// </summary>
        /// <returns>The database version</returns>
        public abstract Version GetDatabaseVersion();

        //--------------------------------------------------------------
        /// <summary>
        /// Gets the database status
        /// </summary>
        /// <returns>Status of the database</returns>
        public abstract DBStatus GetDatabaseStatus();

        //--------------------------------------------------------------

        /// <summary>
        /// Gets the database provider version
        /// </summary>
        /// <returns>The database provider version</returns>
        public abstract DatabaseProviderVersion GetDataProviderVersion();

        //--------------------------------------------------------------

        /// <summary>
        /// Determines the disk free space (in MB)
        /// </summary>
        /// <returns>The disk free space (in MB)</returns>
        public abstract int GetDiskFreeSpace();

        #endregion Database Operations

        //--------------------------------------------------------------

        #endregion Abstract Methods


    }
}
