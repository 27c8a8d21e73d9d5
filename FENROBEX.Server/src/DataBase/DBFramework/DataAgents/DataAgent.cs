using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Runtime.Serialization;
using System.Text;
using System.Threading.Tasks;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.DataBase.DBFramework.StoredProcedures;
using System.Diagnostics;
using System.IO;

namespace FENROBEX.Server.DataBase.DBFramework.DataAgents
{
    /// <summary>
    /// Shared base for the provider-specific data agents. It keeps two depth counters, one for open
    /// connections and one for transactions, so that nested callers can each open, begin, commit
    /// and close. Only the outermost level touches the physical connection or transaction.
    /// </summary>
    public abstract class DataAgent : IDisposable
    {
        public const string BULK_INSERT_STR = "BULK";

        #region Subclasses
        
        // arguments for the execution methods
        public class ExecuteArgs
        {
            /// <summary>
            /// The default is DEFAULT_OPERATION_TIMEOUT, which is 60 minutes. Every overload that
            /// does not set a timeout inherits this value.
            /// </summary>
            public TimeSpan Timeout = DEFAULT_OPERATION_TIMEOUT;      // Query/command timeout

            public bool LogException = true;  // DEFAULT.true - always log DB exceptions
        }

        #region Exceptions Handling

        /// <summary>
        /// An exception that is thrown if the database provider version can not be retrived.
        /// </summary>
        [Serializable]
        public class CouldNotRetriveDatabaseProviderVersionException : DatabaseException
        {
            /// <summary>
            /// Builds a fixed message from the database and data source names. The inner exception
            /// carries the actual cause.
            /// </summary>
            internal CouldNotRetriveDatabaseProviderVersionException(string prmDatabaseName, string prmDataSourceName, Exception prmInnerException) :
                base(prmDatabaseName, prmDataSourceName, "could not retrive the database provider version", prmInnerException)
            {
            }

            /// <summary>
            /// Adds no data of its own. Serialization is handled entirely by the base class.
            /// </summary>
            public override void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                base.GetObjectData(info, context);
            }
        }
        /// <summary>
        /// An exception that occures when there is a database related problem.
        /// </summary>
        [Serializable]
        public abstract class DatabaseException : Exception
        {
            /// <summary>
            /// Gets the name of the database.
            /// </summary>
            /// <value>The name of the database.</value>
            public readonly string DatabaseName;

            /// <summary>
            /// Gets the name of the data source.
            /// </summary>
            /// <value>The name of the data source.</value>
            public readonly string DataSourceName;

            /// <summary>
            /// Creates a new exception of type <see cref="DatabaseException"/>.
            /// </summary>
            /// <param name="prmDatabaseName">The name of the database.</param>
            /// <param name="prmDataSourceName">The name of the database.</param>
            /// <param name="prmMessage">The exception message.</param>
            /// <param name="prmInnerException">A reference to the inner exception.</param>
            protected DatabaseException(string prmDatabaseName, string prmDataSourceName, string prmMessage, Exception prmInnerException)
                : base(prmMessage, prmInnerException)
            {
                // These fields are readonly and set only here. Connection-level exceptions pass
                // empty strings for both names.
                DatabaseName = prmDatabaseName;
                DataSourceName = prmDataSourceName;
            }

            public override void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                base.GetObjectData(info, context);
            }
        }

        /// <summary>
        /// Base class for exceptions that are thrown when a problem with a connection occures.
        /// </summary>
        [Serializable]
        public abstract class ConnectionException : DatabaseException
        {
            /// <summary>
            /// Gets the connection string that was used to make the connection.
            /// </summary>
            /// <value>The connection string that was used to make the connection.</value>
            public readonly string ConnectionString;

            /// <summary>
            /// Creates a new exceptoion of type <see cref="ConnectionException"/> with the supplied exception message and inner exception.
            /// </summary>
            /// <param name="prmConnectionString">The connection string that was used to make the connection.</param>
            /// <param name="prmMessage">The exception message.</param>
            /// <param name="prmInnerException">A reference to the inner exception.</param>
            protected ConnectionException(string prmConnectionString, string prmMessage, Exception prmInnerException) :
                base(string.Empty, string.Empty, prmMessage, prmInnerException)
            {
                // Keeps the raw connection string on the exception. Anything that logs this
                // exception can therefore see every value the string holds.
                ConnectionString = prmConnectionString;
            }

            private static string GetMessage(string prmMessage, string prmConnectionString)
            {
                StringBuilder sb = new StringBuilder();

                if (!string.IsNullOrEmpty(prmMessage))
                {
                    sb.Append(prmMessage);

                    if (prmMessage.EndsWith("."))
                    {
                        sb.Append(".");
                    }

                    if (!string.IsNullOrEmpty(prmConnectionString))
                    {
                        sb.Append(" ");
                    }
                }

                if (!string.IsNullOrEmpty(prmConnectionString))
                {
                    sb.AppendFormat("Connection string = '{0}'", prmConnectionString);
                }

                return sb.ToString();
            }

            public override void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                base.GetObjectData(info, context);
            }
        }

        /// <summary>
        /// Base class for the exceptions that are thrown by the <see cref="DataAgent.OpenConnection()"/> 
        /// and <see cref="DataAgent.OpenConnectionAsync()"/> (overloaded) methods.
        /// </summary>
        [Serializable]
        public abstract class OpenConnectionException : ConnectionException
        {
            /// <summary>
            /// Creates a new exceptoion of type <see cref="OpenConnectionException"/> with the supplied exception message and inner exception.
            /// </summary>
            /// <param name="prmConnectionString">The connection string that was used to make the connection.</param>
            /// <param name="prmMessage">The exception message.</param>
            /// <param name="prmInnerException">A reference to the inner exception.</param>
            internal OpenConnectionException(string prmConnectionString, string prmMessage, Exception prmInnerException)
                : base(prmConnectionString, prmMessage, prmInnerException)
            {
            }

            public override void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                base.GetObjectData(info, context);
            }
        }

        /// <summary>
        /// Represents an error that was thrown by the <see cref="DataAgent.OpenConnection()"/> and 
        /// <see cref="DataAgent.OpenConnectionAsync()"/> (overloaded) methods.
        /// </summary>
        /// <remarks>
        /// The connection to the database was not opened, or the database connection was dropped.
        /// This error can be caused by a number of factors, e.g. bad login credentials, the database could
        /// offline, der to maintenance, be restoring, etc.
        /// </remarks>
        [Serializable]
        public class UnableToOpenConnectionException : OpenConnectionException
        {
            /// <summary>
            /// The message is built only from the fixed prefix and the additional info. The
            /// connection string is kept in the ConnectionString field and is not placed in the
            /// text. Example: additional info "Login failed" gives "Unable to open connection.
            /// Login failed."
            /// </summary>
            internal UnableToOpenConnectionException(string prmConnectionString, string prmAdditionalInfo, Exception prmInnerException) :
                base(prmConnectionString, GetMessage(prmConnectionString, prmAdditionalInfo), prmInnerException)
            {
            }

            /// <summary>
            /// An empty additional-info string gives just "Unable to open connection.".
            /// </summary>
            internal UnableToOpenConnectionException(string prmConnectionString, Exception prmInnerException) :
                this(prmConnectionString, string.Empty, prmInnerException)
            {
            }

            internal UnableToOpenConnectionException(string prmConnectionString, string prmAdditionalInfo) :
                this(prmConnectionString, prmAdditionalInfo, null)
            {
            }

            internal UnableToOpenConnectionException(string prmConnectionString) :
                this(prmConnectionString, string.Empty, null)
            {
            }

            /// <summary>
            /// Adds a full stop only when the additional info lacks one. The text therefore never
            /// ends in "..".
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
                    {
                        sb.Append(".");
                    }
                }

                return sb.ToString();
            }

            public override void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                base.GetObjectData(info, context);
            }
        }

        /// <summary>
        /// An exception that is thrown if the the connection string is invalid.
        /// </summary>
        [Serializable]
        public class InvalidConnectionStringException : UnableToOpenConnectionException
        {
            /// <summary>
            /// This overload sends the given message through the base GetMessage, so the text gains
            /// the "Unable to open connection." prefix.
            /// </summary>
            internal InvalidConnectionStringException(string prmConnectionString, string prmMessage, Exception prmInnerException)
                : base(prmConnectionString, prmMessage, prmInnerException)
            {
            }

            /// <summary>
            /// Fixed text. It becomes "Unable to open connection. The connection string is
            /// invalid."
            /// </summary>
            internal InvalidConnectionStringException(string prmConnectionString, Exception prmInnerException) :
                base(prmConnectionString, "The connection string is invalid", prmInnerException)
            {
            }

            internal InvalidConnectionStringException(string prmConnectionString) :
                this(prmConnectionString, null)
            {
            }
        }

        /// <summary>
        /// An exception that is thrown if the connection is already opened.
        /// </summary>
        [Serializable]
        public class ConnectionAlreadyOpenedException : OpenConnectionException
        {
            /// <summary>
            /// Thrown with no inner exception. The message names the state, not a cause.
            /// </summary>
            internal ConnectionAlreadyOpenedException(string prmConnectionString)
                : base(prmConnectionString, "The connection is already opened", null)
            {
            }

            public override void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                base.GetObjectData(info, context);
            }
        }

        /// <summary>
        /// An exception that is thrown when it was not possible to close a connection.
        /// </summary>
        [Serializable]
        public class CloseConnectionException : ConnectionException
        {
            /// <summary>
            /// The inner exception is optional. The single-argument overload passes null.
            /// </summary>
            internal CloseConnectionException(string prmConnectionString, Exception prmInnerException)
                : base(prmConnectionString, "Unable to close connection", prmInnerException)
            {
            }

            internal CloseConnectionException(string prmConnectionString)
                : this(prmConnectionString, null)
            {
            }

            public override void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                base.GetObjectData(info, context);
            }
        }

        /// <summary>
        /// An exception that is thrown if a connection is expected to be <see cref="DataAgent.OpenConnection()"/> but is not.
        /// </summary>
        [Serializable]
        public class ConnectionNotOpenedException : ConnectionException
        {
            /// <summary>
            /// The message tells the caller to use OpenConnection(). Every reader method throws
            /// this when the connection is not open.
            /// </summary>
            internal ConnectionNotOpenedException(string prmConnectionString, Exception prmInnerException) :
                base(prmConnectionString, "Connection to database was not opened. Use the OpenConnection() methods to open the connection.", prmInnerException)
            {
            }

            internal ConnectionNotOpenedException(string prmConnectionString) :
                this(prmConnectionString, null)
            {
            }

            public override void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                base.GetObjectData(info, context);
            }
        }

        /// <summary>
        /// An exception that is thrown if a database connection is unexpectedly broken.
        /// </summary>
        [Serializable]
        public class BrokenConnectionException : ConnectionException
        {
            internal BrokenConnectionException(string prmConnectionString, Exception prmInnerException)
                : base(prmConnectionString, "Connection to the database was broken", prmInnerException)
            {
            }

            public override void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                base.GetObjectData(info, context);
            }
        }

        /// <summary>
        /// Base class for the exceptions that are thrown when a problem with the database transaction occures.
        /// </summary>
        [Serializable]
        public abstract class TransactionException : DatabaseException
        {
            /// <summary>
            /// Creates a new exception of type <see cref="TransactionException"/>.
            /// </summary>
            /// <param name="prmDatabaseName">The name of the database.</param>
            /// <param name="prmDataSourceName">The name of the database.</param>
            /// <param name="prmMessage">The exception message.</param>
            /// <param name="prmInnerException">A reference to the inner exception.</param>
            internal TransactionException(string prmDatabaseName, string prmDataSourceName, string prmMessage, Exception prmInnerException)
                :
                base(prmDatabaseName, prmDataSourceName, prmMessage, prmInnerException)
            {
            }
        }

        /// <summary>
        /// An exception that is thrown if it is not possible to begin a transaction.
        /// </summary>
        [Serializable]
        public class BeginTransactionException : TransactionException
        {
            /// <summary>
            /// Both names are placed into the message text and also kept in the DatabaseException
            /// fields.
            /// </summary>
            internal BeginTransactionException(string prmDatabaseName, string prmDataSourceName, Exception prmInnerException)
                :
                base(prmDatabaseName, prmDataSourceName, string.Format("Unable to begin transaction in database '{0}' on '{1}", prmDatabaseName, prmDataSourceName), prmInnerException)
            {
            }

            public override void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                base.GetObjectData(info, context);
            }
        }


        /// <summary>
        /// An exception that is thrown if it is not possible to commit a transaction.
        /// </summary>
        [Serializable]
        public class CommitTransactionException : TransactionException
        {
            internal CommitTransactionException(string prmDatabaseName, string prmDataSourceName, Exception prmInnerException)
                :
                base(prmDatabaseName, prmDataSourceName, string.Format("Unable to commit transaction in database '{0}' on '{1}", prmDatabaseName, prmDataSourceName), prmInnerException)
            {
            }

            public override void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                base.GetObjectData(info, context);
            }
        }

        /// <summary>
        /// An exception that is thrown if it is not possible to roll back a transaction.
        /// </summary>
        [Serializable]
        public class RollbackTransactionException : TransactionException
        {
            internal RollbackTransactionException(string prmDatabaseName, string prmDataSourceName, Exception prmInnerException)
                :
                base(prmDatabaseName, prmDataSourceName, string.Format("Unable to rollback transaction in database '{0}' on '{1}", prmDatabaseName, prmDataSourceName), prmInnerException)
            {
            }

            public override void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                base.GetObjectData(info, context);
            }
        }

        /// <summary>
        /// An exception that occures if the transaction is in an invalid state.
        /// </summary>
        /// <remarks>
        /// For example, a transaction is considered invalid if it is null or if it has already been committed or rolled back.
        /// </remarks>
        [Serializable]
        public class InvalidTransactionStateException : TransactionException
        {
            /// <summary>
            /// An empty additional-info string leaves only the fixed sentence and the database/data
            /// source suffix.
            /// </summary>
            internal InvalidTransactionStateException(string prmDatabaseName, string prmDataSourceName,
                string prmAdditionalInfo, Exception prmInnerException)
                : base(prmDatabaseName, prmDataSourceName, GetMessage(prmDatabaseName, prmDataSourceName, prmAdditionalInfo), prmInnerException)
            {
            }

            /// <summary>
            /// Example: additional info "Already committed" gives "The transaction state is
            /// invalid. Already committed. ( Datbase = 'X'; DataSource = 'Y' )".
            /// </summary>
            private static string GetMessage(string prmDatabaseName, string prmDataSourceName, string prmAdditionalInfo)
            {
                StringBuilder sb = new StringBuilder();

                sb.Append("The transaction state is invalid.");

                if (!string.IsNullOrEmpty(prmAdditionalInfo))
                {
                    sb.Append(" ");
                    sb.Append(prmAdditionalInfo);

                    if (!prmAdditionalInfo.EndsWith("."))
                    {
                        sb.Append(".");
                    }
                }

                sb.AppendFormat(" ( Datbase = '{0}'; DataSource = '{1}' )", prmDatabaseName, prmDataSourceName);

                return sb.ToString();
            }

            public override void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                base.GetObjectData(info, context);
            }
        }

        /// <summary>
        /// An exception that is thrown if there was an error when executing a stored procedure.
        /// </summary>
        [Serializable]
        public class CouldNotRunStoredProcedureException : DatabaseException
        {
            /// <summary>
            /// Gets the name of the the failed stored procedure.
            /// </summary>
            /// <value>The name of the the failed stored procedure.</value>
            /// <seealso cref="StoredProcedure.ProcName"/>
            public readonly string StoredProcedureName;

            /// <summary>
            /// The stored procedure must not be null. Its ProcName and Parameters are read both
            /// here and while building the message.
            /// </summary>
            internal CouldNotRunStoredProcedureException(string prmDatabaseName, string prmDataSourceName,
                StoredProcedure prmStoredProcedure, string prmAdditionalInfo, Exception prmInnerException)
                : base(prmDatabaseName, prmDataSourceName, GetMessage(prmDatabaseName, prmDataSourceName, prmStoredProcedure, prmAdditionalInfo), prmInnerException)
            {
                StoredProcedureName = prmStoredProcedure.ProcName;
            }

            /// <summary>
            /// Lists each parameter value after the procedure name, separated by commas. Null
            /// values print as NULL, and byte arrays print as the word byte[] rather than their
            /// contents. Example: values 5 and null give "Could not run stored procedure sp 5,
            /// NULL".
            /// </summary>
            private static string GetMessage(string prmDatabaseName, string prmDataSourceName, StoredProcedure prmStoredProcedure, string prmAdditionalInfo)
            {
                StringBuilder sb = new StringBuilder();

                sb.Append("Could not run stored procedure ");
                sb.Append(prmStoredProcedure.ProcName);

                if (prmStoredProcedure.Parameters.Count > 0)
                {
                    foreach (SPParameter parameter in prmStoredProcedure.Parameters)
                    {
                        if (parameter.Value == null)
                        {
                            sb.Append(" NULL,");
                        }
                        else if (parameter.Value is byte[])
                        {
                            sb.Append(" byte[],");
                        }
                        else
                        {
                            sb.AppendFormat(" {0},", parameter.Value.ToString());
                        }
                    }

                    // Removes the trailing comma left by the last parameter. This line runs only
                    // when at least one parameter was appended.
                    sb.Remove(sb.Length-1, 1);
                }

                if (!string.IsNullOrEmpty(prmAdditionalInfo))
                {
                    // The additional info goes on its own line, before the database and data
                    // source suffix.
                    sb.AppendLine();
                    sb.Append(prmAdditionalInfo);
                }

                sb.AppendFormat(" ( Datbase = '{0}'; DataSource = '{1}' )", prmDatabaseName, prmDataSourceName);

                return sb.ToString();
            }

            public override void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                base.GetObjectData(info, context);
            }
        }

        /// <summary>
        /// Base class for exceptions that are thrown for exceptions that occure during query excecution.
        /// </summary>
        [Serializable]
        public abstract class QueryException : DatabaseException
        {
            public string Query;

            /// <summary>
            /// The query must not be null. Its ToString() text is captured once, at construction.
            /// </summary>
            internal QueryException(string prmDatabaseName, string prmDataSourceName, IQuery prmQuery, string prmMessage, Exception prmInnerException)
                : base(prmDatabaseName, prmDataSourceName, prmMessage, prmInnerException)
            {
                Query = prmQuery.ToString();
            }

            public override void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                base.GetObjectData(info, context);
            }
        }


        /// <summary>
        /// An exception that is thrown if a query cannot be executed because the query object is invalid.
        /// </summary>
        [Serializable]
        public class InvalidQueryException : QueryException
        {
            internal InvalidQueryException(string prmDatabaseName, string prmDataSourceName,
                IQuery prmQuery, string prmAdditionalInfo)
                : this(prmDatabaseName, prmDataSourceName, prmQuery, prmAdditionalInfo, null)
            {
            }

            internal InvalidQueryException(string prmDatabaseName, string prmDataSourceName,
                IQuery prmQuery, string prmAdditionalInfo, Exception prmInnerException)
                : base(prmDatabaseName, prmDataSourceName, prmQuery, GetMessage(prmDatabaseName, prmDataSourceName, prmQuery, prmAdditionalInfo), prmInnerException)
            {
            }

            /// <summary>
            /// Layout: first "Invalid query.", then the info, then one line each for the database,
            /// the data source and the query. The query line is left out when the query text is
            /// empty.
            /// </summary>
            private static string GetMessage(string prmDatabaseName, string prmDataSourceName, IQuery prmQuery, string prmAdditionalInfo)
            {
                StringBuilder sb = new StringBuilder();

                sb.Append("Invalid query.");

                if (!string.IsNullOrEmpty(prmAdditionalInfo))
                {
                    sb.Append(" ");
                    sb.Append(prmAdditionalInfo);

                    if (!prmAdditionalInfo.EndsWith("."))
                    {
                        sb.Append(".");
                    }
                }

                sb.AppendLine();
                sb.AppendFormat("Database = {0}", prmDatabaseName);
                sb.AppendLine();
                sb.AppendFormat("DataSource = {0}",prmDataSourceName );
                sb.AppendLine();
                string queryString = prmQuery.ToString();

                if (queryString != string.Empty)
                {
                    sb.AppendFormat("Query = {0}.", queryString);
                }

                return sb.ToString();
            }

            public override void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                base.GetObjectData(info, context);
            }
        }


        /// <summary>
        /// An exception that is thrown if there was an error when executing a query.
        /// </summary>
        [Serializable]
        public class CouldNotRunQueryException : DatabaseException
        {
            /// <summary>
            /// The string overload is the core one. The IQuery overload turns its query into text
            /// first and then forwards here.
            /// </summary>
            internal CouldNotRunQueryException(string prmDatabaseName, string prmDataSourceName, string prmQuery,
                string prmAdditionalInfo, Exception prmInnerException)
                : base(prmDatabaseName, prmDataSourceName, GetMessage(prmDatabaseName, prmDataSourceName, prmQuery, prmAdditionalInfo), prmInnerException)
            {
            }

            internal CouldNotRunQueryException(string prmDatabaseName, string prmDataSourceName, IQuery prmQuery,
                string prmAdditionalInfo, Exception prmInnerException)
                : this(prmDatabaseName, prmDataSourceName, prmQuery.ToString(), prmAdditionalInfo, prmInnerException)
            {
            }

            /// <summary>
            /// The header ends with a line break. When additional info is present it is preceded by
            /// a blank line, and it runs straight into "Database = " with no line break between
            /// them.
            /// </summary>
            private static string GetMessage(string prmDatabaseName, string prmDataSourceName, string prmQuery,
                string prmAdditionalInfo)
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
                {
                    sb.AppendFormat("Query = {0}.", prmQuery);
                }

                return sb.ToString();
            }

            public override void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                base.GetObjectData(info, context);
            }
        }

        /// <summary>
        /// An exception that is thrown by the various <b>Get</b> methods if the value returned by the DataReader 
        /// can not be converted to the requested type.
        /// </summary>
        [Serializable]
        public class InvalidCastException : QueryException
        {
            /// <summary>
            /// A reference to the value object that could be converted.
            /// </summary>
            public readonly object Value;

            /// <summary>
            /// A reference to the type that was tried to convert the value to.
            /// </summary>
            public readonly Type ConvertionType;

            /// <summary>
            /// Value may be null. In the message it prints as the word NULL.
            /// </summary>
            internal InvalidCastException(string prmDatabaseName, string prmDataSourceName,
                IQuery prmQuery, object prmValue, Type prmConvertionType,
                string prmAdditionalInfo, Exception prmInnerException)
                : base(prmDatabaseName, prmDataSourceName, prmQuery, GetMessage(prmDatabaseName, prmDataSourceName, prmQuery, prmValue, prmConvertionType, prmAdditionalInfo), prmInnerException)
            {
                Value = prmValue;
                ConvertionType = prmConvertionType;
            }

            private static string GetMessage(string prmDatabaseName, string prmDataSourceName, IQuery prmQuery, object prmValue, Type prmConvertionType,
                   string prmAdditionalInfo)
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendFormat("The value '{0}' could not be converted to '{1}'.", prmValue == null ? "NULL" : prmValue.ToString(), prmConvertionType.ToString());

                if (!string.IsNullOrEmpty(prmAdditionalInfo))
                {
                    sb.Append(" ");
                    sb.Append(prmAdditionalInfo);

                    if (!prmAdditionalInfo.EndsWith("."))
                    {
                        sb.Append(".");
                    }
                }

                sb.AppendLine();
                string queryString = prmQuery.ToString();

                if (queryString != string.Empty)
                {
                    sb.AppendFormat("Query = {0}.", queryString);
                }

                sb.AppendLine();
                sb.AppendFormat("Database = {0}", prmDatabaseName);
                sb.AppendLine();
                sb.AppendFormat("DataSource = {0}", prmDataSourceName);
                sb.AppendLine();

                return sb.ToString();
            }

            public override void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                base.GetObjectData(info, context);
            }
        }

        /// <summary>
        /// An exception that is thrown if the database returns a duplicate key (a primary or a foreign key) when executing a query.
        /// </summary>
        [Serializable]
        public class DuplicateKeyException : QueryException
        {
            /// <summary>
            /// The duplicate key value is only put into the message. It is not kept in a field, and
            /// it must not be null, because ToString() is called on it.
            /// </summary>
            internal DuplicateKeyException(string prmDatabaseName, string prmDataSourceName, IQuery prmQuery, object prmDuplicateKeyValue,
                   string prmAdditionalInfo, Exception prmInnerException)
                : base(prmDatabaseName, prmDataSourceName, prmQuery, GetMessage(prmDatabaseName, prmDataSourceName, prmQuery, prmDuplicateKeyValue, prmAdditionalInfo), prmInnerException)
            {
            }

            private static string GetMessage(string prmDatabaseName, string prmDataSourceName, IQuery prmQuery, object prmDuplicateKeyValue,
                   string prmAdditionalInfo)
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendFormat("The query returned a duplicate key ({0}).", prmDuplicateKeyValue.ToString());

                if (!string.IsNullOrEmpty(prmAdditionalInfo))
                {
                    sb.Append(" ");
                    sb.Append(prmAdditionalInfo);

                    if (!prmAdditionalInfo.EndsWith("."))
                    {
                        sb.Append(".");
                    }
                }

                sb.AppendLine();
                string queryString = prmQuery.ToString();

                if (queryString != string.Empty)
                {
                    sb.AppendFormat("Query = {0}.", queryString);
                }

                sb.AppendLine();
                sb.AppendFormat("Database = {0}", prmDatabaseName);
                sb.AppendLine();
                sb.AppendFormat("DataSource = {0}", prmDataSourceName);
                sb.AppendLine();

                return sb.ToString();
            }

            
            public override void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                base.GetObjectData(info, context);
            }
        }


        /// <summary>
        /// An exception that is thrown if it is not possible to get the database status.
        /// </summary>
        [Serializable]
        public class GetDatabaseStatusException : DatabaseException
        {
            /// <summary>
            /// The additional info is appended after a space with no check for a full stop. A null
            /// value leaves a trailing space.
            /// </summary>
            internal GetDatabaseStatusException(string prmDatabaseName, string prmDataSourceName, string prmAdditionalInfo, Exception prmInnerException)
                :
                base(prmDatabaseName, prmDataSourceName,
                string.Format("Unable to check if database {0} exists on '{1}'. {2}", prmDatabaseName, prmDataSourceName, prmAdditionalInfo),
                prmInnerException)
            {
            }

            public override void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                base.GetObjectData(info, context);
            }
        }

        /// <summary>
        /// An exception that is thrown if it is not possible to retrieve the database size.
        /// </summary>
        [Serializable]
        public class GetDatabaseSizeException : DatabaseException
        {
            internal GetDatabaseSizeException(string prmDatabaseName, string prmDataSourceName, string prmAdditionalInfo, Exception prmInnerException)
                :
                base(prmDatabaseName, prmDataSourceName,
                string.Format("Unable to retrieve database size for {0} on {1}. {2}", prmDatabaseName, prmDataSourceName, prmAdditionalInfo),
                prmInnerException)
            {
            }

            public override void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                base.GetObjectData(info, context);
            }
        }

        /// <summary>
        /// An exception that is thrown if it is not possible to retrieve the disk free space.
        /// </summary>
        [Serializable]
        public class GetDiskFreeSpaceException : DatabaseException
        {
            internal GetDiskFreeSpaceException(string prmDatabaseName, string prmDataSourceName, string prmAdditionalInfo, Exception prmInnerException)
                :
                base(prmDatabaseName, prmDataSourceName,
                string.Format("Unable to retrieve disk free space for database {0} on {1}. {2}", prmDatabaseName, prmDataSourceName, prmAdditionalInfo),
                prmInnerException)
            {
            }

            public override void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                base.GetObjectData(info, context);
            }
        }

        /// <summary>
        /// An exception that is thrown if it is not possible to retrieve the database version.
        /// </summary>
        [Serializable]
        public class CouldNotRetriveDatabaseVersionException : DatabaseException
        {
            /// <summary>
            /// This constructor is public, unlike the other exceptions here, so code outside the
            /// assembly can create it.
            /// </summary>
            public CouldNotRetriveDatabaseVersionException(string prmDatabaseName, string prmDataSourceName, string prmAdditionalInfo, Exception prmInnerException)
                : base(prmDatabaseName, prmDataSourceName, "Could not retrive database version. " + prmAdditionalInfo, prmInnerException)
            {
            }

            public override void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                base.GetObjectData(info, context);
            }
        }

        #endregion

        /// <summary>
        /// Numbering starts at 1, so the value 0 is not a defined status.
        /// </summary>
        public enum DBStatus
        {
            /// <summary>
            /// The database is online.
            /// </summary>
            DatabaseOnline = 1,

            /// <summary>
            /// The database is offline.
            /// </summary>
            DatabaseOffline,

            /// <summary>
            /// The database does not exist.
            /// </summary>
            DatabaseNotExists,

            /// <summary>
            /// The database service is not running.
            /// </summary>
            ServiceNotRunning,

            /// <summary>
            /// The database service is not available.
            /// </summary>
            ServiceNotAvailable,

            /// <summary>
            /// The connection string is incorrect.
            /// </summary>
            BadConnectionString,

            /// <summary>
            /// Error logging in.
            /// </summary>
            ErrorLoggingIn,
        }

        // Database provider version
        public enum DatabaseProviderVersion
        {
            /// <summary>
            /// Members are listed out of release order (SQL7 follows SQL2005Express). Compare
            /// values by member, not numerically.
            /// </summary>
            Unknown = 0,
            SQL2000,
            SQL2005,
            SQL2005Express,
            SQL7,
            SQLCE,
            Oracle,
            VistaDB,
            SQL2008,
            SQL2008Express,
            SQL2008R2,
            SQL2008R2Express,
            SQL2012,
            SQL2012Express,
            SQL2014,
            SQL2014Express,
            // Names the server and other parts use.
            DefaultWork,
            SQLServer16
        }

		protected const string DB_VERSION_CONF_NAME = "STD_DB_VERSION";

        /// <summary>
        /// These values equal the System.Data.CommandBehavior members of the same names. The flags
        /// can be combined and cast to that type.
        /// </summary>
        public enum ReaderBehavior
        {
            Default = 0,
            SingleResult = 1,
            SchemaOnly = 2,
            KeyInfo = 4,
            SingleRow = 8,
            SequentialAccess = 16
        };

        #endregion

        #region Delegates

        /// <summary>
        /// The events below are static. One subscriber receives notifications from every DataAgent
        /// instance and tells them apart by the sender argument.
        /// </summary>
        internal delegate void ExceptionThrownHandler(DataAgent prmSender, Exception prmException);
        internal delegate void DatabaseAccessStartedHandler(DataAgent prmSender);
        internal delegate void DatabaseAccessEndedHandler(DataAgent prmSender);

        /// <summary>
        /// Occures when an exception occures.
        /// </summary>
        internal static event ExceptionThrownHandler eExceptionThrown;

        /// <summary>
        /// Raises the event only when a handler is attached. With no subscriber the exception is
        /// simply rethrown by the caller.
        /// </summary>
        protected void NotifyExceptionThrown(Exception prmException)
        {
            if (eExceptionThrown != null)
            {
                eExceptionThrown(this, prmException);
            }
        }

        /// <summary>
        /// Occures when a data access operation started.
        /// </summary>
        internal static event DatabaseAccessStartedHandler eDatabaseAccessStarted;

        /// <summary>
        /// Only OpenConnectionAsync raises this, when it opens the physical connection. The
        /// synchronous OpenConnection does not.
        /// </summary>
        protected void NotifyDatabaseAccessStarted()
        {
            if (eDatabaseAccessStarted != null)
            {
                eDatabaseAccessStarted(this);
            }
        }

        /// <summary>
        /// Occures when a data access operation ended.
        /// </summary>
        internal static event DatabaseAccessEndedHandler eDatabaseAccessEnded;

        /// <summary>
        /// Raised by CloseConnection whenever the open counter reaches zero, whether or not a
        /// physical close happened.
        /// </summary>
        protected void NotifyDatabaseAccessEnded()
        {
            if (eDatabaseAccessEnded != null)
            {
                eDatabaseAccessEnded(this);
            }
        }

        #endregion

        #region Definitions and Declarations

        private string _ConnectionString;
        private DbConnection _Connection;
        private DbTransaction _Trans;
        private bool _IsDisposed;

        /// <summary>
        /// The fallback for every execution without an explicit timeout: 60 minutes.
        /// </summary>
        private static readonly TimeSpan DEFAULT_OPERATION_TIMEOUT = TimeSpan.FromMinutes(60);
        /// <summary>
        /// The depth of nested OpenConnection calls. The physical connection is opened at 0→1 and
        /// closed at 1→0.
        /// </summary>
        private int _OpenedConnectionCounter;
        /// <summary>
        /// The depth of nested BeginTransaction calls. Only the outermost Begin and Commit reach
        /// the provider.
        /// </summary>
        private int _OpenedTrsCounter;
        /// <summary>
        /// Set by RollbackTransaction. While it is true, CommitTransaction skips the physical
        /// commit and returns false.
        /// </summary>
        private bool _IsRollbacked;
        /// <summary>
        /// Holds the duration of the most recent successful script batch only. It stays at zero
        /// until ExecuteScript runs a batch.
        /// </summary>
        private TimeSpan _LastExecutionDuration;
        #endregion

        #region Abstract Methods

        /// <summary>
        /// Called from the base constructor. It runs before the subclass constructor body, so it
        /// must not depend on fields that body assigns.
        /// </summary>
        protected abstract DbConnection GetConnectionInstance(string prmConnectionString);
        protected abstract void PhysicalOpenConnection();
        protected abstract void PhysicalCloseConnection();

        protected abstract void PhysicalBeginTransaction();
        protected abstract void PhysicalBeginTransaction(IsolationLevel isolationLevel);
        protected abstract void PhysicalCommitTransaction();
        protected abstract void PhysicalRollbackTransaction();

        /// <summary>
        /// Runs inside GetValue, which has already opened the connection and will close it again.
        /// </summary>
        protected abstract Object InternalGetValue(IReadQuery prmQuery);

        protected abstract Int32 InternalExecuteNonQuery(StoredProcedure prmStoredProcedure, TimeSpan Timeout);
        protected abstract int InternalExecuteNonQuery(IWriteQuery prmQuery, TimeSpan Timeout);
        /// <summary>
        /// Runs inside an open transaction begun by ExecuteWithBulk. Throwing from here triggers a
        /// rollback in the caller.
        /// </summary>
        protected abstract void InternalExecuteWithBulk(List<ScriptQuery> prmQueryList, TimeSpan Timeout, List<BulkInfo> bulkInfoList);
        /// <summary>
        /// Returns the affected row count. The identity is reported through the out parameter.
        /// </summary>
        protected abstract Int32 InternalExecuteNonQuery(InsertQuery prmQuery, TimeSpan Timeout, out Nullable<int> prmIdentity);
        protected abstract void InternalExecuteNonQuery(List<ScriptQuery> prmQueryList, TimeSpan Timeout);

        protected abstract DbDataReader InternalExecuteReader(IReadQuery prmQuery, ReaderBehavior prmReaderBehavior,
                                                            TimeSpan Timeout);

        /// <summary>
        /// Used by ExecuteReader with the connection already open. The caller owns the returned
        /// reader.
        /// </summary>
        protected abstract DbDataReader InternalExecuteReader(List<ScriptQuery> prmQueryList);
        protected abstract DbDataReader InternalExecuteReaderInMiddle(List<ScriptQuery> prmQueryList);

        protected abstract DbDataReader InternalExecuteReader(StoredProcedure prmStoredProcedure, ReaderBehavior prmReaderBehavior,
                                                            TimeSpan Timeout);


        /// <summary>
        /// Rebuild a specific database table indexs.
        /// </summary>
        /// <param name="prmTableName">The name of the table whos indexes are to be rebuilt.</param>
        public abstract void ReIndex(String prmTableName);

        // reindex if needed
        public abstract void ReindexIfNeeded();

        /// <summary>
        /// Rebuilds all database indexes.
        /// </summary>
        public abstract void RebuildAllIndexes();

        /// <summary>
		/// Reduces the transaction log size.
		/// </summary>
        public abstract void TruncateLog();

        /// <summary>
        /// Reduces the transaction log size.
        /// </summary>
        public abstract void ShrinkLog();

        public abstract void ShrinkDatabase();

		/// <summary>
		/// Stores the database version.
		/// </summary>
		public abstract void SetDatabaseVersion(Version ver, long currUTCDateTimeTicks);

		/// <summary>
		/// Gets the database version.
		/// </summary>
		/// <returns>The database version.</returns>
		public abstract Version GetDatabaseVersion();

        /// <summary>
        /// Gets the database status.
        /// </summary>
        /// <returns>The database status.</returns>
        public abstract DBStatus GetDatabaseStatus();

		/// <summary>
		/// Gets the database provider version. 
		/// </summary>
		/// <returns>The database provider version.</returns>
		public abstract DatabaseProviderVersion GetDataProviderVersion();

        /// <summary>
        /// Gets the disk free space.
        /// </summary>
        /// <returns>The disk free space.</returns>
        public abstract long GetDiskFreeSpace();
        #endregion

        /// <summary>
        /// Creates a new data agent for the supplied connection string.
        /// </summary>
        /// <param name="prmConnectionString">The connection string to use.</param>
        internal DataAgent(string prmConnectionString)
        {
            // Rejects both null and empty strings. Either one raises ArgumentNullException.
            if (string.IsNullOrEmpty(prmConnectionString))
            {
                throw new ArgumentNullException("prmConnectionString");
            }

            _IsDisposed = false;
            _OpenedTrsCounter = 0;
            _OpenedConnectionCounter = 0;
            _IsRollbacked = false;
            _ConnectionString = prmConnectionString;
            // The connection object is created once here and reused for every open and close until
            // Dispose.
            _Connection = GetConnectionInstance(prmConnectionString);

            // Guards the subclass contract. Every later member assumes _Connection is non-null
            // until Dispose.
            if (_Connection == null)
            {
                throw new InvalidOperationException("The GetConnectionInstance method did not return a connection object");
            }

            _LastExecutionDuration = TimeSpan.Zero;
        }

        #region Properties
        /// <summary>
        /// Gets the database connection.
        /// </summary>
        /// <value>The database connection.</value>
        protected DbConnection Connection
        {
            get
            {
                return _Connection;
            }
        }

        /// <summary>
        /// Gets and sets the database transaction.
        /// </summary>
        /// <value>The database transaction.</value>
        protected DbTransaction Trans
        {
            get
            {
                return _Trans;
            }
            set
            {
                _Trans = value;
            }
        }

        public bool IsDisposed
        {
            get
            {
                return _IsDisposed;
            }
        }

        public string ConnectionString
        {
            get
            {
                if (IsDisposed)
                {
                    throw new ObjectDisposedException(this.GetType().Name);
                }

                return _ConnectionString;
            }
        }

        public string DatabaseName
        {
            get
            {
                // After Dispose the connection is null. This property then returns an empty string
                // instead of throwing.
                if (_Connection == null)
                {
                    return string.Empty;
                }

                return _Connection.Database;
            }
        }

        public string DataSourceName
        {
            get
            {
                if (_Connection == null)
                {
                    return string.Empty;
                }

                return _Connection.DataSource;
            }
        }

        protected virtual Boolean IsConnectionOpened
        {
            get
            {
                if (IsDisposed)
                {
                    throw new ObjectDisposedException(this.GetType().Name);
                }

                // Fetching and Executing also count as open. A connection busy with a reader still
                // satisfies the checks made by the execution methods.
                return (_Connection != null &&
                    (_Connection.State == ConnectionState.Open ||
                     _Connection.State == ConnectionState.Fetching ||
                     _Connection.State == ConnectionState.Executing));
            }
        }

        protected Boolean IsProcessing
        {
            get
            {
                if (IsDisposed)
                {
                    throw new ObjectDisposedException(this.GetType().Name);
                }
                // True only while a command or reader is active on the connection. A connection
                // that is merely open does not count.
                return (_Connection != null &&
                        (_Connection.State == ConnectionState.Fetching || _Connection.State == ConnectionState.Executing));
            }
        }

        /// <summary>
        /// Gets the number of seconds to wait while trying to establish a connection before terminating the attempt and generating an error.
        /// </summary>
        /// <value>The connection timeout period in seconds. The default value is 15 seconds.</value>
        public int CnnectionTimeout
        {
            get
            {
                return _Connection.ConnectionTimeout;
            }
        }
        #endregion



        /// <summary>
        /// Dispose data adapter.
        /// </summary>
        public virtual void Dispose()
        {
            // Disposes the transaction before the connection, because a transaction belongs to the
            // connection. This happens regardless of the depth counters, so any pending work is
            // not committed by Dispose.
            if (_Trans != null)
            {
                _Trans.Dispose();
            }

            if (_Connection != null)
            {
                _Connection.Dispose();
            }

            _Trans = null;
            _Connection = null;

            // Runs after the connection and transaction are released but before IsDisposed becomes
            // true. Overrides can still read ConnectionString here.
            OnDisposing();

            _IsDisposed = true;
        }

        protected virtual void OnDisposing()
        {
        }


        public void OpenConnection()
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            try
            {
                // Only the first opener reaches the provider. Nested calls just deepen the
                // counter.
                if (_OpenedConnectionCounter == 0)
                {
                    PhysicalOpenConnection();
                }
            }
            catch (OpenConnectionException)
            {
                throw;
            }
            catch (Exception)
            {
                throw;
            }

            // Incremented only after a successful open. A failed physical open leaves the counter
            // as it was, so the caller must not call CloseConnection for it.
            _OpenedConnectionCounter++;
        }

        public async Task OpenConnectionAsync()
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            try
            {
                // Same nesting rule as OpenConnection. Here, however, the access-started event and
                // the exception event are also raised.
                if (_OpenedConnectionCounter == 0)
                {
                    // The default implementation returns at once without opening anything. A
                    // provider must override it, or the counter rises while the connection stays
                    // closed.
                    await PhysicalOpenConnectionAsync();
                    NotifyDatabaseAccessStarted();
                }
            }
            catch (OpenConnectionException e)
            {
                NotifyExceptionThrown(e);
                throw;
            }
            catch (Exception e)
            {
                NotifyExceptionThrown(e);
                throw;
            }

            _OpenedConnectionCounter++;
        }

        /// <summary>
        /// Closes the connection to the database.
        /// </summary>
        public void CloseConnection()
        {
            // Decrements before any check. A call with no matching open drives the counter below
            // zero, and no physical close happens then.
            _OpenedConnectionCounter--;

            if (_OpenedConnectionCounter == 0)
            {
                try
                {
                    // Skips the physical close when the connection never reached Open, for example
                    // when the database was unavailable. This avoids an exception on that path.
                    if (this.Connection.State == ConnectionState.Open) //databese olmadigi zaman dataagentleri extract edilince istisna oluyordu
                        PhysicalCloseConnection();

                    // Still raised when the physical close was skipped.
                    NotifyDatabaseAccessEnded();
                }
                catch (CloseConnectionException e)
                {
                    NotifyExceptionThrown(e);
                    throw;
                }
            }
        }

        /// <summary>
        /// Gets the depth of the connection (how many times it was opened).
        /// </summary>
        public int OpenedConnectionHierarchy
        {
            get
            {
                if (IsDisposed)
                {
                    throw new ObjectDisposedException(this.GetType().Name);
                }
                return _OpenedConnectionCounter;
            }
        }

        /// <summary>
        /// Default for providers without async support. See the note at OpenConnectionAsync.
        /// </summary>
        protected virtual Task PhysicalOpenConnectionAsync()
        {
            return Task.FromResult<object>(null);
        }

        /// <summary>
        /// Begins a new transaction.
        /// </summary>
        public void BeginTransaction()
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            // A transaction needs an open connection. Call OpenConnection first, even for nested
            // use.
            if (!IsConnectionOpened)
            {
                throw new ConnectionNotOpenedException(ConnectionString);
            }

            try
            {
                // Nested Begin calls reuse the outer physical transaction. Their isolation level
                // is ignored in the overload that takes one.
                if (_OpenedTrsCounter == 0)
                {
                    PhysicalBeginTransaction();
                    _IsRollbacked = false;
                }

                // Incremented only after the physical begin succeeds. A failed begin therefore
                // leaves the depth unchanged.
                _OpenedTrsCounter++;
            }
            catch (BeginTransactionException e)
            {
                NotifyExceptionThrown(e);

                throw;
            }
        }

        /// <summary>
        /// Begins a new transaction.
        /// </summary>
        /// <param name="isolationLevel">Specifies the transaction locking behavior for the connection. </param>
        public void BeginTransaction(System.Data.IsolationLevel isolationLevel)
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            if (!IsConnectionOpened)
            {
                throw new ConnectionNotOpenedException(ConnectionString);
            }

            try
            {
                if (_OpenedTrsCounter == 0)
                {
                    // The isolation level takes effect only for the outermost transaction.
                    PhysicalBeginTransaction(isolationLevel);
                    _IsRollbacked = false;
                }

                _OpenedTrsCounter++;
            }
            catch (BeginTransactionException e)
            {
                NotifyExceptionThrown(e);

                throw;
            }
        }

        /// <summary>
        /// Commits the pending changes to the database.
        /// </summary>
        /// <returns>True if the command was successful and false otherwise.</returns>
        public bool CommitTransaction()
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            // With the connection closed, this returns false without touching the counter.
            if (!IsConnectionOpened)
            {
                return false;
            }

            #region Handle Transaction Hierarcy

            // Clamped at zero. This lets the commit in a finally block follow a rollback that has
            // already reset the counter. Example: depth 1, rollback sets 0, commit computes -1 and
            // clamps to 0.
            _OpenedTrsCounter--;

            if (_OpenedTrsCounter < 0)
            {
                _OpenedTrsCounter = 0;
            }

            #endregion

            bool returnValue;

            if (_OpenedTrsCounter == 0)
            {
                try
                {
                    // After a rollback the physical commit is skipped. A transaction that has
                    // already ended, or whose connection is already gone, is not committed either.
                    if (!_IsRollbacked && Trans != null && Trans.Connection != null)
                    {
                        PhysicalCommitTransaction();
                    }
                    // Returns false when a rollback happened, so the caller can tell that nothing
                    // was committed.
                    returnValue = !_IsRollbacked;
                }
                catch (ConnectionException e)
                {
                    NotifyExceptionThrown(e);
                    throw;
                }
                catch (TransactionException e)
                {
                    NotifyExceptionThrown(e);
                    throw;
                }
            }
            else
            {
                // Inner levels only decrement and report false. A false result from a nested
                // commit does not mean a failure.
                return false;
            }

            return returnValue;
        }


        /// <summary>
        /// Cancel the changes made in the database during this transaction.
        /// </summary>
        /// <returns>True if the command was successful and false otherwise.</returns>
        public bool RollbackTransaction()
        {


            // Runs the physical rollback at once, at any nesting depth. Nested callers cannot undo
            // only their own part.
            try
            {
                if (IsDisposed)
                {
                    throw new ObjectDisposedException(GetType().Name);
                }

                if (!IsConnectionOpened)
                {
                    throw new ConnectionNotOpenedException(ConnectionString);
                }


                PhysicalRollbackTransaction();

                // After a rollback the transaction depth becomes 0. The connection depth is left
                // as it is, so each caller's CloseConnection balances its own OpenConnection.
                _OpenedTrsCounter = 0;

                return true;

            }
            finally
            {
                // Set even when the physical rollback throws, so a later commit never tries to
                // commit.
                _IsRollbacked = true;
            }
        }

        /// <summary>
        /// Cancel the changes made in the database during all transaction hierarchy.
        /// </summary>
        public void HardRollbackTransaction()
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            if (!IsConnectionOpened)
            {
                throw new ConnectionNotOpenedException(ConnectionString);
            }

            try
            {
                // Rolls back only when a transaction is open and still attached to a connection.
                // It does not touch the connection counter or _IsRollbacked.
                if (_OpenedTrsCounter > 0 && Trans.Connection != null)
                {
                    PhysicalRollbackTransaction();
                }
            }
            catch (ConnectionException e)
            {
                NotifyExceptionThrown(e);
                throw;
            }
            catch (TransactionException e)
            {
                NotifyExceptionThrown(e);
                throw;
            }
            finally
            {
                // The depth is cleared in the finally block, so even a failed rollback leaves no
                // open levels counted.
                _OpenedTrsCounter = 0;
            }
        }

        /// <summary>
        /// Gets the depth of the transaction (how many times it was started).
        /// </summary>
        public int TransactionHierarchy
        {
            get
            {
                if (IsDisposed)
                {
                    throw new ObjectDisposedException(this.GetType().Name);
                }
                return _OpenedTrsCounter;
            }
        }

        public DataSet GetDataSet(string[] prmTableNames, StoredProcedure prmStoredProcedure)
        {
            DataSet dataSet = new DataSet();

            this.FillDataSet(ref dataSet, prmTableNames, LoadOption.OverwriteChanges, prmStoredProcedure);

            return dataSet;
        }

        /// <summary>
        /// A null DataSet is replaced, and the new one is returned through the ref parameter.
        /// prmTableNames names the result sets in order.
        /// </summary>
        public virtual void FillDataSet(ref DataSet prmDataSet, string[] prmTableNames, LoadOption prmLoadOption, StoredProcedure prmStoredProcedure)
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            if (prmStoredProcedure == null)
            {
                throw new ArgumentNullException("prmStoredProcedure");
            }

            if (prmDataSet == null)
            {
                prmDataSet = new DataSet();
            }

            // Opens and closes around the read. This works nested inside a caller's open
            // connection, because only the counter changes.
            this.OpenConnection();

            try
            {
                // The reader is disposed before CloseConnection runs. The physical close therefore
                // never happens with a reader still open.
                using (DbDataReader dataReader = ExecuteReader(prmStoredProcedure))
                {
                    prmDataSet.Load(dataReader, prmLoadOption, prmTableNames);
                }
            }
            finally
            {
                this.CloseConnection();
            }
        }

        public virtual DataTable GetDataTable(StoredProcedure prmStoredProcedure)
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            if (prmStoredProcedure == null)
            {
                throw new ArgumentNullException("prmStoredProcedure");
            }

            this.OpenConnection();

            // Left as null only if ExecuteReader throws, and in that case the exception propagates
            // anyway.
            DataTable dataTable = null;

            try
            {
                using (DbDataReader dataReader = ExecuteReader(prmStoredProcedure))
                {
                    dataTable = new DataTable();
                    dataTable.Load(dataReader);
                }
            }
            finally
            {
                this.CloseConnection();
            }

            return dataTable;
        }

        /// <summary>
        /// Relies on the stored procedure spGetTablesInfo returning size columns as text such as
        /// "123 KB".
        /// </summary>
        public List<TableInfo> GetTableInfo()
        {
            List<TableInfo> tableInfoList = new List<TableInfo>();

            StoredProcedure sp = new StoredProcedure("spGetTablesInfo");

            this.OpenConnection();
            try
            {
                using (DbDataReader dataReader = ExecuteReader(sp))
                {
                    while (dataReader.Read())
                    {
                        TableInfo tableInfo = new TableInfo();

                        tableInfo.Name = GetDataReaderValue<string>(dataReader, "tableName");
                        tableInfo.Rows = GetDataReaderValue<int>(dataReader, "numberofRows");

                        #region Disk Free Size

                        string dataSize = GetDataReaderValue<string>(dataReader, "dataSize");
                        string indexSize = GetDataReaderValue<string>(dataReader, "indexSize");
                        string unusedSize = GetDataReaderValue<string>(dataReader, "unusedSize");
                        string reservedSize = GetDataReaderValue<string>(dataReader, "reservedSize");

                        // Each size column is converted to MB through ReturnDataSizeInMB. An
                        // unexpected format throws inside the loop.
                        tableInfo.UsedDataSize = this.ReturnDataSizeInMB(dataSize);
                        tableInfo.IndexSize = this.ReturnDataSizeInMB(indexSize);
                        tableInfo.UnusedSize = this.ReturnDataSizeInMB(unusedSize);
                        tableInfo.ReservedSize = this.ReturnDataSizeInMB(reservedSize);

                        #endregion
                        tableInfoList.Add(tableInfo);
                    }
                }
            }

            catch (Exception)
            {
            }
            finally
            {
                this.CloseConnection();
            }

            return tableInfoList;
        }



        /// <summary>
        /// Expects "&lt;number&gt; &lt;unit&gt;" separated by exactly one space. The units are KB,
        /// MB and GB with a factor of 1000: "2048 KB" gives 2.048, and "1.5 GB" gives 1500. A value
        /// with no space throws IndexOutOfRangeException, and any other unit throws
        /// NotSupportedException.
        /// </summary>
        public double ReturnDataSizeInMB(string DataWithUnit)
        {
            string[] dataSplit = DataWithUnit.Split(' ');
            switch (dataSplit[1])
            {
                case "KB":
                    // double.Parse uses the current culture. The decimal separator in the text
                    // must match that culture.
                    return (double.Parse(dataSplit[0]) / 1000) ;
                case "MB":
                    return double.Parse(dataSplit[0]) * 1;
                case "GB":
                    return (double.Parse(dataSplit[0]) * 1000);                    
                default:
                    throw new NotSupportedException("Not Supported Unit : " + dataSplit[1]);
            }
        }
        

        /// <summary>
        /// Runs a query and returns the single result of the first row of the resultset.
        /// </summary>
        /// <typeparam name="T">The type to cast the retruned value to.</typeparam>
        /// <param name="prmQuery"></param>
        /// <returns>A reference to the returned value.</returns>
        /// <exception cref="InvalidCastException"></exception>
        public T GetValue<T>(IReadQuery prmQuery)
        {
            object objectValue = GetValue(prmQuery);

            // A null result becomes default(T), so a value type receives 0 or false rather than an
            // error.
            if (objectValue == null)
            {
                return default(T);
            }

            T returnValue;

            try
            {
                // convert using invariant culture
                returnValue = (T)Convert.ChangeType(objectValue, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                throw;
            }

            return returnValue;
        }
        /// <summary>
        /// Runs a query and returns the single result of the first row of the resultset.
        /// </summary>
        /// <param name="prmQuery">A reference to the query to run.</param>
        /// <returns>A reference to the returned value.</returns>
        public Object GetValue(IReadQuery prmQuery)
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            if (prmQuery == null)
            {
                throw new ArgumentNullException("prmQuery");
            }

            this.OpenConnection();

            try
            {
                // The connection is opened and closed around the call. Only
                // CouldNotRunQueryException raises the exception event. Other failures propagate
                // without it.
                return InternalGetValue(prmQuery);
            }
            catch (CouldNotRunQueryException e)
            {
                NotifyExceptionThrown(e);
                throw;
            }
            finally
            {
                this.CloseConnection();
            }
        }

        /// <summary>
        /// Exectues a SQL statement against the database in a transaction.
        /// </summary>
        /// <param name="prmStoredProcedure">The stored procedure to run.</param>
        /// <returns>The number of rows modified.</returns>
        /// <remarks>The stored procedure can also return any reply values declared as an output parameter which 
        /// you can check by using the <see cref="SPParameter.Value"/> after calling the <see cref="ExecuteNonQuery(StoredProcedure)"/> method.</remarks                >
        /// <exception cref="CouldNotRunStoredProcedureException">
        /// Thrown if the operation could not be completed,
        /// or if the returned datareader object was empty, which means that
        /// <see cref="DbDataReader.IsClosed"/> is set to true.
        /// </exception>
        /// <seealso cref="DataAgent.ExecuteNonQuery(StoredProcedure)"/>
        /// <seealso cref="InternalExecuteNonQuery(StoredProcedure, TimeSpan)"/>
        public int ExecuteNonQuery(StoredProcedure prmStoredProcedure)
        {
            // The wrappers below only fill ExecuteArgs and forward. The timeout stays at its
            // 60-minute default unless a TimeSpan overload is used.
            ExecuteArgs args = new ExecuteArgs();

            args.LogException = true;

            return ExecuteNonQuery(prmStoredProcedure, args);
        }

        public int ExecuteNonQuery(StoredProcedure prmStoredProcedure, bool prmLogException)
        {
            ExecuteArgs args = new ExecuteArgs();

            args.LogException = prmLogException;

            return ExecuteNonQuery(prmStoredProcedure, args);
        }

        /// <summary>
        /// Executes a query without returning results against the database.
        /// </summary>
        /// <param name="prmQuery">The query to execute.</param>
        /// <returns>The number of modified rows.</returns>
        /// <exception cref="CouldNotRunQueryException">Thrown if the operation could not be completed.</exception>
        /// <seealso cref="DataAgent.ExecuteNonQuery(IWriteQuery)"/>
        /// <seealso cref="InternalExecuteNonQuery(IWriteQuery, TimeSpan)"/>
        public int ExecuteNonQuery(IWriteQuery prmQuery)
        {
            ExecuteArgs args = new ExecuteArgs();

            args.LogException = true;

            return ExecuteNonQuery(prmQuery, args);
        }

        public void ExecuteNonQuery(List<ScriptQuery> prmQueriesList)
        {
            ExecuteArgs args = new ExecuteArgs();

            args.LogException = true;

            ExecuteNonQuery(prmQueriesList, args);
        }

        /// <summary>
        /// Runs inside any transaction the caller has already begun. No new level is added.
        /// </summary>
        public int ExecuteNonQueryWithoutTransaction(IWriteQuery prmQuery)
        {
            ExecuteArgs args = new ExecuteArgs();

            args.LogException = true;

            return ExecuteNonQueryWithoutTransaction(prmQuery, args);
        }

        public void ExecuteNonQueryWithoutTransaction(List<ScriptQuery> prmQueriesList)
        {
            ExecuteArgs args = new ExecuteArgs();

            args.LogException = true;

            ExecuteNonQueryNoTransaction(prmQueriesList, args);
        }


        public void ExecuteQueryAndBulk(List<ScriptQuery> prmQueriesList, List<BulkInfo> bulkInfoList)
        {
            ExecuteArgs args = new ExecuteArgs();

            args.LogException = true;

            ExecuteWithBulk(prmQueriesList, args, bulkInfoList);
        }

        /// <summary>
        /// Executes a query without returning results against the database and without calling OpenConnection().
        /// </summary>
        /// <param name="prmQuery">The query to execute.</param>
        /// <returns>The number of modified rows.</returns>
        /// <exception cref="CouldNotRunQueryException">Thrown if the operation could not be completed.</exception>
        /// <seealso cref="DataAgent.ExecuteNonQuery(IWriteQuery)"/>
        /// <seealso cref="InternalExecuteNonQuery(IWriteQuery, TimeSpan)"/>
        public int ExecuteNonQueryWithoutOpenConnection(IWriteQuery prmQuery)
        {
            ExecuteArgs args = new ExecuteArgs();

            args.LogException = true;

            return ExecuteNonQueryWithoutOpenConnection(prmQuery, args);
        }


        /// <summary>
        /// This path begins no transaction. The insert joins an outer transaction if there is one.
        /// </summary>
        public int ExecuteNonQuery(InsertQuery prmQuery, out int? prmIdentity)
        {
            ExecuteArgs args = new ExecuteArgs();
            args.LogException = true;
            return ExecuteNonQuery(prmQuery, out prmIdentity, args);
        }
        public void ExecuteNonQueryWithoutOpenConnection(List<ScriptQuery> prmQueriesList)
        {
            ExecuteArgs args = new ExecuteArgs();

            args.LogException = true;

            ExecuteNonQueryWithoutOpenConnection(prmQueriesList, args);
        }

        /// <summary>
        /// Executes a query without returning results against the database.
        /// </summary>
        /// <param name="prmQuery">The query to execute.</param>
        /// <param name="prmLogException">True if all database exceptions should be sent to the logging system, or false otherwise (always log exceptions).</param>
        /// <returns>The number of modified rows.</returns>
        /// <exception cref="CouldNotRunQueryException">Thrown if the operation could not be completed.</exception>
        /// <exception cref="DataAgent.InvalidQueryException"></exception>
        /// <seealso cref="DataAgent.ExecuteNonQuery(IWriteQuery)"/>
        /// <seealso cref="InternalExecuteNonQuery(IWriteQuery, TimeSpan)"/>
        public int ExecuteNonQuery(IWriteQuery prmQuery, bool prmLogException)
        {
            ExecuteArgs args = new ExecuteArgs();

            args.LogException = prmLogException;

            return ExecuteNonQuery(prmQuery, args);
        }

        /// <summary>
        /// Executes a query without returning results against the database.
        /// </summary>
        /// <param name="prmQuery">The query to execute.</param>
        /// <param name="Timeout">Query execution timeout..</param>
        /// <returns>The number of modified rows.</returns>
        /// <exception cref="CouldNotRunQueryException">Thrown if the operation could not be completed.</exception>
        /// <exception cref="DataAgent.InvalidQueryException"></exception>
        /// <seealso cref="DataAgent.ExecuteNonQuery(IWriteQuery)"/>
        /// <seealso cref="InternalExecuteNonQuery(IWriteQuery, TimeSpan)"/>
        public int ExecuteNonQuery(IWriteQuery prmQuery, TimeSpan Timeout)
        {
            // LogException keeps its default of true here.
            ExecuteArgs args = new ExecuteArgs();

            args.Timeout = Timeout;

            return ExecuteNonQuery(prmQuery, args);
        }

        /// <summary>
        /// Executes a query without returning results against the database.
        /// </summary>
        /// <param name="prmStoredProcedure">The stored procedure to run.</param>
        /// <param name="prmArgs">General execution attributes.</param>
        /// <returns>The number of modified rows.</returns>
        /// <exception cref="CouldNotRunQueryException">Thrown if the operation could not be completed.</exception>
        /// <exception cref="DataAgent.InvalidQueryException"></exception>
        /// <seealso cref="DataAgent.ExecuteNonQuery(IWriteQuery)"/>
        /// <seealso cref="InternalExecuteNonQuery(IWriteQuery, TimeSpan)"/>
        /// <seealso cref="ExecuteArgs"/>
        public int ExecuteNonQuery(StoredProcedure prmStoredProcedure, ExecuteArgs prmArgs)
        {
            #region Validate Arguments

            if (IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            if (prmStoredProcedure == null)
            {
                throw new ArgumentNullException("prmStoredProcedure");
            }

            #endregion
            #region Execute Query

            // Order matters: open, then begin. In the finally block, commit comes before close, so
            // the transaction ends while its connection is still open.
            OpenConnection();
            BeginTransaction();
            try
            {
                return InternalExecuteNonQuery(prmStoredProcedure, prmArgs.Timeout);
            }
            catch (Exception e)
            {
                // On failure the rollback runs first. The commit in finally then sees
                // _IsRollbacked and does nothing, and the close releases the connection.
                RollbackTransaction();
                NotifyExceptionThrown(e);
                throw;
            }
            finally
            {

                // Runs on success and on failure. After a rollback it is a no-op that returns
                // false.
                CommitTransaction();
                CloseConnection();
            }

            #endregion
        }
        private void ExecuteWithBulk(List<ScriptQuery> prmQueriesList, ExecuteArgs args, List<BulkInfo> bulkInfoList)
        {
            #region Validate Arguments

            if (IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            #endregion


            #region Execute Query

            OpenConnection();
            BeginTransaction();
            try
            {
                // The queries and bulk loads share one transaction, so a failure in either undoes
                // both.
                InternalExecuteWithBulk(prmQueriesList, args.Timeout, bulkInfoList);
            }
            catch (Exception e)
            {
                this.RollbackTransaction();
                NotifyExceptionThrown(e);
                throw;
            }
            finally
            {
                this.CommitTransaction();
                this.CloseConnection();
            }

            #endregion

        }
        /// <summary>
        /// Executes a query without returning results against the database.
        /// </summary>
        /// <param name="prmQuery">The query to execute.</param>
        /// <param name="prmArgs">General execution attributes.</param>
        /// <returns>The number of modified rows.</returns>
        /// <exception cref="CouldNotRunQueryException">Thrown if the operation could not be completed.</exception>
        /// <exception cref="DataAgent.InvalidQueryException"></exception>
        /// <seealso cref="DataAgent.ExecuteNonQuery(IWriteQuery)"/>
        /// <seealso cref="InternalExecuteNonQuery(IWriteQuery, TimeSpan)"/>
        /// <seealso cref="ExecuteArgs"/>
        public int ExecuteNonQuery(IWriteQuery prmQuery, ExecuteArgs prmArgs)
        {
            #region Validate Arguments

            if (IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            if (prmQuery == null)
            {
                throw new ArgumentNullException("prmQuery");
            }

            #endregion
            #region Execute Query

            OpenConnection();
            BeginTransaction();

            try
            {
                // Unlike the other overloads, this one does not raise the exception event.
                // Failures are only rolled back and rethrown.
                return InternalExecuteNonQuery(prmQuery, prmArgs.Timeout);
            }
            catch (Exception)
            {
                RollbackTransaction();
                throw;
            }
            finally
            {
                CommitTransaction();
                CloseConnection();
            }

            #endregion
        }

        /// <summary>
        /// Executes a query without returning results against the database.
        /// </summary>
        /// <param name="prmQuery">The query to execute.</param>
        /// <param name="prmArgs">General execution attributes.</param>
        /// <returns>The number of modified rows.</returns>
        /// <exception cref="CouldNotRunQueryException">Thrown if the operation could not be completed.</exception>
        /// <exception cref="DataAgent.InvalidQueryException"></exception>
        /// <seealso cref="DataAgent.ExecuteNonQuery(IWriteQuery)"/>
        /// <seealso cref="InternalExecuteNonQuery(IWriteQuery, TimeSpan)"/>
        /// <seealso cref="ExecuteArgs"/>
        public int ExecuteNonQueryWithoutOpenConnection(IWriteQuery prmQuery, ExecuteArgs prmArgs)
        {
            #region Validate Arguments

            if (IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            if (prmQuery == null)
            {
                throw new ArgumentNullException("prmQuery");
            }

            #endregion

            #region Execute Query

            // The caller must already hold an open connection and any transaction. A failure still
            // rolls back that outer transaction.
            try
            {
                return InternalExecuteNonQuery(prmQuery, prmArgs.Timeout);
            }
            catch (Exception e)
            {
                RollbackTransaction();
                NotifyExceptionThrown(e);
                throw;
            }

            #endregion
        }

        /// <summary>
        /// Executes a query without returning results against the database.
        /// </summary>
        /// <param name="prmQuery">The query to execute.</param>
        /// <param name="prmArgs">General execution attributes.</param>
        /// <returns>The number of modified rows.</returns>
        /// <exception cref="CouldNotRunQueryException">Thrown if the operation could not be completed.</exception>
        /// <exception cref="DataAgent.InvalidQueryException"></exception>
        /// <seealso cref="DataAgent.ExecuteNonQuery(IWriteQuery)"/>
        /// <seealso cref="InternalExecuteNonQuery(IWriteQuery, TimeSpan)"/>
        /// <seealso cref="ExecuteArgs"/>
        public void ExecuteNonQueryWithoutOpenConnection(List<ScriptQuery> prmQueryList, ExecuteArgs prmArgs)
        {
            #region Execute Query

            // Has no disposal or null checks. A null list reaches the provider as is.
            try
            {
                InternalExecuteNonQuery(prmQueryList, prmArgs.Timeout);
            }
            catch (Exception e)
            {
                RollbackTransaction();
                NotifyExceptionThrown(e);
                throw;
            }

            #endregion
        }

        /// <summary>
        /// Executes a query without returning results against the database in the active transaction.
        /// </summary>
        /// <param name="prmQuery">The query to execute.</param>
        /// <param name="prmArgs">General execution attributes.</param>
        /// <returns>The number of modified rows.</returns>
        /// <exception cref="CouldNotRunQueryException">Thrown if the operation could not be completed.</exception>
        /// <exception cref="DataAgent.InvalidQueryException"></exception>
        /// <seealso cref="DataAgent.ExecuteNonQuery(IWriteQuery)"/>
        /// <seealso cref="InternalExecuteNonQuery(IWriteQuery, TimeSpan)"/>
        /// <seealso cref="ExecuteArgs"/>
        public int ExecuteNonQueryWithoutTransaction(IWriteQuery prmQuery, ExecuteArgs prmArgs)
        {
            #region Validate Arguments

            if (IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            if (prmQuery == null)
            {
                throw new ArgumentNullException("prmQuery");
            }

            #endregion

            #region Execute Query

            OpenConnection();

            try
            {
                return InternalExecuteNonQuery(prmQuery, prmArgs.Timeout);
            }
            catch (Exception e)
            {
                // No transaction is begun here, yet a failure still calls RollbackTransaction. Any
                // transaction the caller has open is therefore rolled back.
                RollbackTransaction();
                NotifyExceptionThrown(e);
                throw;
            }
            finally
            {
                CloseConnection();
            }

            #endregion
        }

        /// <summary>
        /// Runs the whole list in one transaction. Any failing item undoes all the items before it.
        /// </summary>
        public void ExecuteNonQuery(List<ScriptQuery> prmQueryList, ExecuteArgs prmArgs)
        {
            OpenConnection();
            BeginTransaction();

            try
            {
                InternalExecuteNonQuery(prmQueryList, prmArgs.Timeout);
            }
            catch (Exception e)
            {
                RollbackTransaction();
                NotifyExceptionThrown(e);
                throw;
            }
            finally
            {
                CommitTransaction();
                CloseConnection();
            }
        }

        /// <summary>
        /// Runs the list on an open connection without beginning a transaction. Items that
        /// succeeded before a failure stay applied unless an outer transaction exists.
        /// </summary>
        public void ExecuteNonQueryNoTransaction(List<ScriptQuery> prmQueryList, ExecuteArgs prmArgs)
        {
            OpenConnection();

            try
            {
                InternalExecuteNonQuery(prmQueryList, prmArgs.Timeout);
            }
            catch (Exception e)
            {
                RollbackTransaction();
                NotifyExceptionThrown(e);
                throw;
            }
            finally
            {
                CloseConnection();
            }
        }

        /// <summary>
        /// Executes a query without returning results against the database and returns the new identity value.
        /// </summary>
        /// <param name="prmQuery">The query to execute.</param>
        /// <param name="prmIdentity">The new identity value.</param>
        /// <param name="prmArgs">General execution attributes.</param>
        /// <returns></returns>
        /// <exception cref="CouldNotRunQueryException">Thrown if the operation could not be completed.</exception>
        /// <exception cref="InvalidQueryException"></exception>
        /// <seealso cref="DataAgent.ExecuteNonQuery(InsertQuery, int)"/>
        public int ExecuteNonQuery(InsertQuery prmQuery, out Nullable<int> prmIdentity, ExecuteArgs prmArgs)
        {
            #region Validate Arguments

            if (IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            if (prmQuery == null)
            {
                throw new ArgumentNullException("prmQuery");
            }

            #endregion
            #region Execute Query

            OpenConnection();

            try
            {
                // Rolls back any outer transaction on failure, even though this method began none
                // itself.
                return InternalExecuteNonQuery(prmQuery, prmArgs.Timeout, out prmIdentity);
            }
            catch (Exception e)
            {
                RollbackTransaction();
                NotifyExceptionThrown(e);
                throw;
            }
            finally
            {
                CloseConnection();
            }

            #endregion
        }

        /// <summary>
        /// Executes a query against the database and returns a data reader.
        /// </summary>
        /// <param name="prmQuery">The query to execute.</param>
        public DbDataReader ExecuteReader(IReadQuery prmQuery)
        {
            try
            {
                // Both this wrapper and the overload it calls roll back and raise the event. One
                // failure therefore raises eExceptionThrown more than once.
                return ExecuteReader(prmQuery, ReaderBehavior.Default, DEFAULT_OPERATION_TIMEOUT);
            }
            catch (Exception ex)
            {
                RollbackTransaction();
                NotifyExceptionThrown(ex);
                throw;
            }
        }

        /// <summary>
        /// Executes a query against the database and returns a data reader.
        /// </summary>
        /// <param name="prmQuery">The query to execute.</param>
        /// <param name="prmReaderBehavior">The behavior of the datareader.</param>
        public DbDataReader ExecuteReader(IReadQuery prmQuery, ReaderBehavior prmReaderBehavior)
        {
            try
            {
                return ExecuteReader(prmQuery, prmReaderBehavior, DEFAULT_OPERATION_TIMEOUT);
            }
            catch (Exception ex)
            {
                RollbackTransaction();
                NotifyExceptionThrown(ex);
                throw;
            }
        }

        /// <summary>
        /// Executes a query against the database and returns a data reader.
        /// </summary>
        /// <param name="prmQuery">The query to execute.</param>
        /// <param name="prmReaderBehavior">The behavior of the datareader.</param>
        /// <param name="Timeout">Query execution timeout.</param>
        /// <returns>A reference to the returned datareader. The caller of this method is responsible for closing the returned data reader.</returns>
        /// <exception cref="CouldNotRunQueryException">Thrown if the operation could not be completed,
        /// or if the returned datareader object was empty, which means that <see cref="DbDataReader.IsClosed"/> is set to true.</exception>
        /// <exception cref="InvalidQueryException">Thrown if the query is invalid.</exception>
        /// <seealso cref="InternalExecuteReader(IReadQuery, ReaderBehavior, TimeSpan)"/>
        public DbDataReader ExecuteReader(IReadQuery prmQuery, ReaderBehavior prmReaderBehavior, TimeSpan Timeout)
        {
            #region Validate Arguments

            if (IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            if (prmQuery == null)
            {
                throw new ArgumentNullException("prmQuery");
            }

            // The caller must open the connection and keep it open until the returned reader is
            // closed. Reader methods never open or close it themselves.
            if (!IsConnectionOpened)
            {
                throw new ConnectionNotOpenedException(ConnectionString);
            }

            #endregion

            #region Execute Query

            try
            {
                return InternalExecuteReader(prmQuery, prmReaderBehavior, Timeout);
            }
            catch (Exception ex)
            {
                RollbackTransaction();
                NotifyExceptionThrown(ex);
                throw;
            }

            #endregion
        }

        public DbDataReader ExecuteReader(List<ScriptQuery> prmQueryList)
        {
            #region Validate Arguments

            if (IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            if (!IsConnectionOpened)
            {
                throw new ConnectionNotOpenedException(ConnectionString);
            }

            #endregion

            #region Execute Query

            // Only CouldNotRunQueryException leads to a rollback here. Other exceptions propagate
            // without one.
            try
            {
                return InternalExecuteReader(prmQueryList);
            }
            catch (CouldNotRunQueryException ex)
            {
                RollbackTransaction();
                NotifyExceptionThrown(ex);
                throw;
            }

            #endregion
        }

        public DbDataReader ExecuteReaderInMiddle(List<ScriptQuery> prmQueryList)
        {
            #region Validate Arguments

            if (IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            if (!IsConnectionOpened)
            {
                throw new ConnectionNotOpenedException(ConnectionString);
            }

            #endregion

            #region Execute Query

            try
            {
                // Same contract as ExecuteReader(List<ScriptQuery>). The difference lies only in
                // how the provider runs the list.
                return InternalExecuteReaderInMiddle(prmQueryList);
            }
            catch (CouldNotRunQueryException ex)
            {
                RollbackTransaction();
                NotifyExceptionThrown(ex);
                throw;
            }

            #endregion
        }

        /// <summary>
        /// Executes a query against the database and returns a data reader.
        /// </summary>
        /// <param name="prmStoredProcedure">The stored procedure to run.</param>
        /// <exception cref="CouldNotRunStoredProcedureException">Thrown if the operation could not be completed,
        /// or if the returned datareader object was empty, which means that <see cref="DbDataReader.IsClosed"/> is set to true.</exception>
        public DbDataReader ExecuteReader(StoredProcedure prmStoredProcedure)
        {
            try
            {
                return ExecuteReader(prmStoredProcedure, ReaderBehavior.Default);
            }
            catch (Exception ex)
            {
                RollbackTransaction();
                NotifyExceptionThrown(ex);
                throw;
            }
        }

        /// <summary>
        /// Executes a query against the database and returns a data reader.
        /// </summary>
        /// <param name="prmStoredProcedure">The stored procedure to run.</param>
        /// <param name="prmReaderBehavior">The behavior of the datareader.</param>
        /// <exception cref="CouldNotRunStoredProcedureException">Thrown if the operation could not be completed,
        /// or if the returned datareader object was empty, which means that <see cref="DbDataReader.IsClosed"/> is set to true.</exception>
        public DbDataReader ExecuteReader(StoredProcedure prmStoredProcedure, ReaderBehavior prmReaderBehavior)
        {
            try
            {
                return ExecuteReader(prmStoredProcedure, prmReaderBehavior, DEFAULT_OPERATION_TIMEOUT);
            }
            catch (Exception ex)
            {
                RollbackTransaction();
                NotifyExceptionThrown(ex);
                throw;
            }
        }

        /// <summary>
        /// Executes a query against the database and returns a data reader.
        /// </summary>
        /// <param name="prmStoredProcedure">The stored procedure to run.</param>
        /// <param name="prmReaderBehavior">The behavior of the datareader.</param>
        /// <param name="Timeout">Query execution timeout.</param>
        /// <exception cref="CouldNotRunStoredProcedureException">Thrown if the operation could not be completed,
        /// or if the returned datareader object was empty, which means that <see cref="DbDataReader.IsClosed"/> is set to true.</exception>
        public DbDataReader ExecuteReader(StoredProcedure prmStoredProcedure, ReaderBehavior prmReaderBehavior, TimeSpan Timeout)
        {
            #region Validate Arguments

            if (IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);

            }

            if (prmStoredProcedure == null)
            {
                throw new ArgumentNullException("prmStoredProcedure");

            }

            if (!IsConnectionOpened)
            {
                throw new ConnectionNotOpenedException(ConnectionString);
            }

            #endregion

            #region Execute Query

            try
            {
                return InternalExecuteReader(prmStoredProcedure, prmReaderBehavior, Timeout);
            }
            catch (Exception ex)
            {
                RollbackTransaction();
                NotifyExceptionThrown(ex);

                throw;
            }

            #endregion
        }

        /// <summary>
        /// Exectues a SQL statement against the database in a transaction.
        /// </summary>
        /// <param name="prmStoredProcedure">The stored procedure to run.</param>
        /// <returns>The number of rows modified.</returns>
        /// <remarks>The stored procedure can also return any reply values declared as an output parameter which 
        /// you can check by using the <see cref="SPParameter.Value"/> after calling the <see cref="ExecuteNonQuery(StoredProcedure)"/> method.</remarks                >
        /// <exception cref="CouldNotRunStoredProcedureException">
        /// Thrown if the operation could not be completed,
        /// or if the returned datareader object was empty, which means that
        /// <see cref="DbDataReader.IsClosed"/> is set to true.
        /// </exception>
        /// <seealso cref="DataAgent.ExecuteNonQuery(StoredProcedure)"/>
        /// <seealso cref="InternalExecuteNonQuery(StoredProcedure, TimeSpan)"/>
        public async Task<int> ExecuteNonQueryAsync(StoredProcedure prmStoredProcedure)
        {
            ExecuteArgs args = new ExecuteArgs();

            args.LogException = true;

            return await ExecuteNonQueryAsync(prmStoredProcedure, args);
        }

        public async Task<int> ExecuteNonQueryAsync(StoredProcedure prmStoredProcedure, bool prmLogException)
        {
            ExecuteArgs args = new ExecuteArgs();

            args.LogException = prmLogException;

            return await ExecuteNonQueryAsync(prmStoredProcedure, args);
        }

        /// <summary>
        /// Executes a query without returning results against the database.
        /// </summary>
        /// <param name="prmQuery">The query to execute.</param>
        /// <returns>The number of modified rows.</returns>
        /// <exception cref="CouldNotRunQueryException">Thrown if the operation could not be completed.</exception>
        /// <seealso cref="DataAgent.ExecuteNonQuery(IWriteQuery)"/>
        /// <seealso cref="InternalExecuteNonQuery(IWriteQuery, TimeSpan)"/>
        public async Task<int> ExecuteNonQueryAsync(IWriteQuery prmQuery)
        {
            ExecuteArgs args = new ExecuteArgs();

            args.LogException = true;

            return await ExecuteNonQueryAsync(prmQuery, args);
        }

        public async Task ExecuteNonQueryAsync(List<ScriptQuery> prmQueriesList)
        {
            ExecuteArgs args = new ExecuteArgs();

            args.LogException = true;

            await ExecuteNonQueryAsync(prmQueriesList, args);
        }

        public async Task<int> ExecuteNonQueryWithoutTransactionAsync(IWriteQuery prmQuery)
        {
            ExecuteArgs args = new ExecuteArgs();

            args.LogException = true;

            return await ExecuteNonQueryWithoutTransactionAsync(prmQuery, args);
        }

        public async Task ExecuteQueryAndBulkAsync(List<ScriptQuery> prmQueriesList, List<BulkInfo> bulkInfoList)
        {
            ExecuteArgs args = new ExecuteArgs();

            args.LogException = true;

            await ExecuteWithBulkAsync(prmQueriesList, args, bulkInfoList);
        }

        /// <summary>
        /// Executes a query without returning results against the database and without calling OpenConnection().
        /// </summary>
        /// <param name="prmQuery">The query to execute.</param>
        /// <returns>The number of modified rows.</returns>
        /// <exception cref="CouldNotRunQueryException">Thrown if the operation could not be completed.</exception>
        /// <seealso cref="DataAgent.ExecuteNonQuery(IWriteQuery)"/>
        /// <seealso cref="InternalExecuteNonQuery(IWriteQuery, TimeSpan)"/>
        public async Task<int> ExecuteNonQueryWithoutOpenConnectionAsync(IWriteQuery prmQuery)
        {
            ExecuteArgs args = new ExecuteArgs();

            args.LogException = true;

            return await ExecuteNonQueryWithoutOpenConnectionAsync(prmQuery, args);
        }

        public async Task ExecuteNonQueryWithoutOpenConnectionAsync(List<ScriptQuery> prmQueriesList)
        {
            ExecuteArgs args = new ExecuteArgs();

            args.LogException = true;

            await ExecuteNonQueryWithoutOpenConnectionAsync(prmQueriesList, args);
        }

        public async Task ExecuteOnlyNonQueryAsync(List<ScriptQuery> prmQueriesList)
        {
            ExecuteArgs args = new ExecuteArgs();

            args.LogException = true;

            await ExecuteOnlyNonQueryAsync(prmQueriesList, args);
        }

        /// <summary>
        /// Executes a query without returning results against the database.
        /// </summary>
        /// <param name="prmQuery">The query to execute.</param>
        /// <param name="prmLogException">True if all database exceptions should be sent to the logging system, or false otherwise (always log exceptions).</param>
        /// <returns>The number of modified rows.</returns>
        /// <exception cref="CouldNotRunQueryException">Thrown if the operation could not be completed.</exception>
        /// <exception cref="DataAgent.InvalidQueryException"></exception>
        /// <seealso cref="DataAgent.ExecuteNonQuery(IWriteQuery)"/>
        /// <seealso cref="InternalExecuteNonQuery(IWriteQuery, TimeSpan)"/>
        public async Task<int> ExecuteNonQueryAsync(IWriteQuery prmQuery, bool prmLogException)
        {
            ExecuteArgs args = new ExecuteArgs();

            args.LogException = prmLogException;

            return await ExecuteNonQueryAsync(prmQuery, args);
        }

        /// <summary>
        /// Executes a query without returning results against the database.
        /// </summary>
        /// <param name="prmQuery">The query to execute.</param>
        /// <param name="Timeout">Query execution timeout..</param>
        /// <returns>The number of modified rows.</returns>
        /// <exception cref="CouldNotRunQueryException">Thrown if the operation could not be completed.</exception>
        /// <exception cref="DataAgent.InvalidQueryException"></exception>
        /// <seealso cref="DataAgent.ExecuteNonQuery(IWriteQuery)"/>
        /// <seealso cref="InternalExecuteNonQuery(IWriteQuery, TimeSpan)"/>
        public async Task<int> ExecuteNonQueryAsync(IWriteQuery prmQuery, TimeSpan Timeout)
        {
            ExecuteArgs args = new ExecuteArgs();

            args.Timeout = Timeout;

            return await ExecuteNonQueryAsync(prmQuery, args);
        }

        /// <summary>
        /// Executes a query without returning results against the database.
        /// </summary>
        /// <param name="prmStoredProcedure">The stored procedure to run.</param>
        /// <param name="prmArgs">General execution attributes.</param>
        /// <returns>The number of modified rows.</returns>
        /// <exception cref="CouldNotRunQueryException">Thrown if the operation could not be completed.</exception>
        /// <exception cref="DataAgent.InvalidQueryException"></exception>
        /// <seealso cref="DataAgent.ExecuteNonQuery(IWriteQuery)"/>
        /// <seealso cref="InternalExecuteNonQuery(IWriteQuery, TimeSpan)"/>
        /// <seealso cref="ExecuteArgs"/>
        public async Task<int> ExecuteNonQueryAsync(StoredProcedure prmStoredProcedure, ExecuteArgs prmArgs)
        {
            #region Validate Arguments



            if (IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);

            }

            if (prmStoredProcedure == null)
            {
                throw new ArgumentNullException("prmStoredProcedure");

            }

            #endregion

            #region Execute Query

            // The synchronous BeginTransaction follows the async open. It requires
            // PhysicalOpenConnectionAsync to have opened the connection.
            await OpenConnectionAsync();
            BeginTransaction();

            try
            {
                // The default implementation returns 0 without running anything. A provider must
                // override it.
                return await InternalExecuteNonQueryAsync(prmStoredProcedure, prmArgs.Timeout);
            }
            catch (Exception e)
            {
                RollbackTransaction();
                NotifyExceptionThrown(e);
                throw;
            }
            finally
            {

                CommitTransaction();
                CloseConnection();
            }

            #endregion
        }
        private async Task ExecuteWithBulkAsync(List<ScriptQuery> prmQueriesList, ExecuteArgs args, List<BulkInfo> bulkInfoList)
        {
            #region Validate Arguments

            if (IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            #endregion


            #region Execute Query

            await OpenConnectionAsync();
            BeginTransaction();
            try
            {
                // The default implementation completes without doing anything.
                await InternalExecuteWithBulkAsync(prmQueriesList, args.Timeout, bulkInfoList);
            }
            catch (Exception e)
            {
                this.RollbackTransaction();
                NotifyExceptionThrown(e);
                throw;
            }
            finally
            {
                this.CommitTransaction();
                this.CloseConnection();
            }

            #endregion

        }
        /// <summary>
        /// Executes a query without returning results against the database.
        /// </summary>
        /// <param name="prmQuery">The query to execute.</param>
        /// <param name="prmArgs">General execution attributes.</param>
        /// <returns>The number of modified rows.</returns>
        /// <exception cref="CouldNotRunQueryException">Thrown if the operation could not be completed.</exception>
        /// <exception cref="DataAgent.InvalidQueryException"></exception>
        /// <seealso cref="DataAgent.ExecuteNonQuery(IWriteQuery)"/>
        /// <seealso cref="InternalExecuteNonQuery(IWriteQuery, TimeSpan)"/>
        /// <seealso cref="ExecuteArgs"/>
        public async Task<int> ExecuteNonQueryAsync(IWriteQuery prmQuery, ExecuteArgs prmArgs)
        {
            #region Validate Arguments

            if (IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            if (prmQuery == null)
            {
                throw new ArgumentNullException("prmQuery");
            }

            #endregion

            #region Execute Query

            await OpenConnectionAsync();
            BeginTransaction();

            try
            {
                return await InternalExecuteNonQueryAsync(prmQuery, prmArgs.Timeout);
            }
            catch (Exception e)
            {
                RollbackTransaction();
                NotifyExceptionThrown(e);
                throw;
            }
            finally
            {
                CommitTransaction();
                CloseConnection();
            }

            #endregion
        }

        /// <summary>
        /// Executes a query without returning results against the database.
        /// </summary>
        /// <param name="prmQuery">The query to execute.</param>
        /// <param name="prmArgs">General execution attributes.</param>
        /// <returns>The number of modified rows.</returns>
        /// <exception cref="CouldNotRunQueryException">Thrown if the operation could not be completed.</exception>
        /// <exception cref="DataAgent.InvalidQueryException"></exception>
        /// <seealso cref="DataAgent.ExecuteNonQuery(IWriteQuery)"/>
        /// <seealso cref="InternalExecuteNonQuery(IWriteQuery, TimeSpan)"/>
        /// <seealso cref="ExecuteArgs"/>
        public async Task<int> ExecuteNonQueryWithoutOpenConnectionAsync(IWriteQuery prmQuery, ExecuteArgs prmArgs)
        {
            #region Validate Arguments

            if (IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            if (prmQuery == null)
            {
                throw new ArgumentNullException("prmQuery");
            }

            #endregion

            #region Execute Query

            try
            {
                // Needs an open connection and transaction from the caller. A failure rolls back
                // the outer transaction.
                return await InternalExecuteNonQueryAsync(prmQuery, prmArgs.Timeout);
            }
            catch (Exception e)
            {
                RollbackTransaction();
                NotifyExceptionThrown(e);
                throw;
            }

            #endregion
        }

        /// <summary>
        /// Executes a query without returning results against the database.
        /// </summary>
        /// <param name="prmQuery">The query to execute.</param>
        /// <param name="prmArgs">General execution attributes.</param>
        /// <returns>The number of modified rows.</returns>
        /// <exception cref="CouldNotRunQueryException">Thrown if the operation could not be completed.</exception>
        /// <exception cref="DataAgent.InvalidQueryException"></exception>
        /// <seealso cref="DataAgent.ExecuteNonQuery(IWriteQuery)"/>
        /// <seealso cref="InternalExecuteNonQuery(IWriteQuery, TimeSpan)"/>
        /// <seealso cref="ExecuteArgs"/>
        public async Task ExecuteNonQueryWithoutOpenConnectionAsync(List<ScriptQuery> prmQueryList, ExecuteArgs prmArgs)
        {
            #region Execute Query

            try
            {
                await InternalExecuteNonQueryAsync(prmQueryList, prmArgs.Timeout);
            }
            catch (Exception e)
            {
                RollbackTransaction();
                NotifyExceptionThrown(e);
                throw;
            }

            #endregion
        }

        /// <summary>
        /// Executes a query without returning results against the database in the active transaction.
        /// </summary>
        /// <param name="prmQuery">The query to execute.</param>
        /// <param name="prmArgs">General execution attributes.</param>
        /// <returns>The number of modified rows.</returns>
        /// <exception cref="CouldNotRunQueryException">Thrown if the operation could not be completed.</exception>
        /// <exception cref="DataAgent.InvalidQueryException"></exception>
        /// <seealso cref="DataAgent.ExecuteNonQuery(IWriteQuery)"/>
        /// <seealso cref="InternalExecuteNonQuery(IWriteQuery, TimeSpan)"/>
        /// <seealso cref="ExecuteArgs"/>
        public async Task<int> ExecuteNonQueryWithoutTransactionAsync(IWriteQuery prmQuery, ExecuteArgs prmArgs)
        {
            #region Validate Arguments

            if (IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            if (prmQuery == null)
            {
                throw new ArgumentNullException("prmQuery");
            }

            #endregion

            #region Execute Query

            await OpenConnectionAsync();

            try
            {
                return await InternalExecuteNonQueryAsync(prmQuery, prmArgs.Timeout);
            }
            catch (Exception e)
            {
                RollbackTransaction();
                NotifyExceptionThrown(e);
                throw;
            }
            finally
            {
                CloseConnection();
            }

            #endregion
        }

        public async Task ExecuteNonQueryAsync(List<ScriptQuery> prmQueryList, ExecuteArgs prmArgs)
        {
            await OpenConnectionAsync();
            BeginTransaction();

            try
            {
                await InternalExecuteNonQueryAsync(prmQueryList, prmArgs.Timeout);
            }
            catch (Exception e)
            {
                RollbackTransaction();
                NotifyExceptionThrown(e);
                throw;
            }
            finally
            {
                CommitTransaction();
                CloseConnection();
            }
        }

        /// <summary>
        /// Does not open a connection or begin a transaction. It only runs the list and rolls back
        /// on failure.
        /// </summary>
        public async Task ExecuteOnlyNonQueryAsync(List<ScriptQuery> prmQueryList, ExecuteArgs prmArgs)
        {
            #region Validate Arguments

            if (IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            if (prmQueryList == null)
            {
                throw new ArgumentNullException("prmQueryList");
            }

            #endregion

            try
            {
                await InternalExecuteNonQueryAsync(prmQueryList, prmArgs.Timeout);
            }
            catch (Exception e)
            {
                RollbackTransaction();
                NotifyExceptionThrown(e);
                throw;
            }
        }

        /// <summary>
        /// Executes a query against the database and returns a data reader.
        /// </summary>
        /// <param name="prmQuery">The query to execute.</param>
        public async Task<DbDataReader> ExecuteReaderAsync(IReadQuery prmQuery)
        {
            try
            {
                return await ExecuteReaderAsync(prmQuery, ReaderBehavior.Default, DEFAULT_OPERATION_TIMEOUT);
            }
            catch (Exception e)
            {
                RollbackTransaction();
                NotifyExceptionThrown(e);
                throw;
            }
        }

        /// <summary>
        /// Executes a query against the database and returns a data reader.
        /// </summary>
        /// <param name="prmQuery">The query to execute.</param>
        /// <param name="prmReaderBehavior">The behavior of the datareader.</param>
        public async Task<DbDataReader> ExecuteReaderAsync(IReadQuery prmQuery, ReaderBehavior prmReaderBehavior)
        {
            try
            {
                return await ExecuteReaderAsync(prmQuery, prmReaderBehavior, DEFAULT_OPERATION_TIMEOUT);
            }
            catch (Exception e)
            {
                RollbackTransaction();
                NotifyExceptionThrown(e);
                throw;
            }
        }

        /// <summary>
        /// Executes a query against the database and returns a data reader.
        /// </summary>
        /// <param name="prmQuery">The query to execute.</param>
        /// <param name="prmReaderBehavior">The behavior of the datareader.</param>
        /// <param name="Timeout">Query execution timeout.</param>
        /// <returns>A reference to the returned datareader. The caller of this method is responsible for closing the returned data reader.</returns>
        /// <exception cref="CouldNotRunQueryException">Thrown if the operation could not be completed,
        /// or if the returned datareader object was empty, which means that <see cref="DbDataReader.IsClosed"/> is set to true.</exception>
        /// <exception cref="InvalidQueryException">Thrown if the query is invalid.</exception>
        /// <seealso cref="InternalExecuteReader(IReadQuery, ReaderBehavior, TimeSpan)"/>
        public async Task<DbDataReader> ExecuteReaderAsync(IReadQuery prmQuery, ReaderBehavior prmReaderBehavior, TimeSpan Timeout)
        {
            #region Validate Arguments

            if (IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            if (prmQuery == null)
            {
                throw new ArgumentNullException("prmQuery");
            }

            if (!IsConnectionOpened)
            {
                throw new ConnectionNotOpenedException(ConnectionString);
            }

            #endregion

            #region Execute Query

            try
            {
                // The default InternalExecuteReaderAsync returns a null reader. Callers get null
                // unless the provider overrides it.
                return await InternalExecuteReaderAsync(prmQuery, prmReaderBehavior, Timeout);
            }
            catch (Exception e)
            {
                RollbackTransaction();
                NotifyExceptionThrown(e);
                throw;
            }

            #endregion
        }

        public async Task<DbDataReader> ExecuteReaderAsync(List<ScriptQuery> prmQueryList)
        {
            #region Validate Arguments

            if (IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            if (!IsConnectionOpened)
            {
                throw new ConnectionNotOpenedException(ConnectionString);
            }

            #endregion

            #region Execute Query

            try
            {
                return await InternalExecuteReaderAsync(prmQueryList);
            }
            catch (Exception e)
            {
                RollbackTransaction();
                NotifyExceptionThrown(e);
                throw;
            }

            #endregion
        }

        /// <summary>
        /// Executes a query against the database and returns a data reader.
        /// </summary>
        /// <param name="prmStoredProcedure">The stored procedure to run.</param>
        /// <exception cref="CouldNotRunStoredProcedureException">Thrown if the operation could not be completed,
        /// or if the returned datareader object was empty, which means that <see cref="DbDataReader.IsClosed"/> is set to true.</exception>
        public async Task<DbDataReader> ExecuteReaderAsync(StoredProcedure prmStoredProcedure)
        {
            try
            {
                return await ExecuteReaderAsync(prmStoredProcedure, ReaderBehavior.Default);
            }
            catch (Exception e)
            {
                RollbackTransaction();
                NotifyExceptionThrown(e);
                throw;
            }
        }

        /// <summary>
        /// Executes a query against the database and returns a data reader.
        /// </summary>
        /// <param name="prmStoredProcedure">The stored procedure to run.</param>
        /// <param name="prmReaderBehavior">The behavior of the datareader.</param>
        /// <exception cref="CouldNotRunStoredProcedureException">Thrown if the operation could not be completed,
        /// or if the returned datareader object was empty, which means that <see cref="DbDataReader.IsClosed"/> is set to true.</exception>
        public async Task<DbDataReader> ExecuteReaderAsync(StoredProcedure prmStoredProcedure, ReaderBehavior prmReaderBehavior)
        {
            try
            {
                return await ExecuteReaderAsync(prmStoredProcedure, prmReaderBehavior, DEFAULT_OPERATION_TIMEOUT);
            }
            catch (Exception e)
            {
                RollbackTransaction();
                NotifyExceptionThrown(e);
                throw;
            }
        }

        /// <summary>
        /// Executes a query against the database and returns a data reader.
        /// </summary>
        /// <param name="prmStoredProcedure">The stored procedure to run.</param>
        /// <param name="prmReaderBehavior">The behavior of the datareader.</param>
        /// <param name="Timeout">Query execution timeout.</param>
        /// <exception cref="CouldNotRunStoredProcedureException">Thrown if the operation could not be completed,
        /// or if the returned datareader object was empty, which means that <see cref="DbDataReader.IsClosed"/> is set to true.</exception>
        public async Task<DbDataReader> ExecuteReaderAsync(StoredProcedure prmStoredProcedure, ReaderBehavior prmReaderBehavior, TimeSpan Timeout)
        {
            #region Validate Arguments

            if (IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);

            }

            if (prmStoredProcedure == null)
            {
                throw new ArgumentNullException("prmStoredProcedure");

            }

            if (!IsConnectionOpened)
            {
                throw new ConnectionNotOpenedException(ConnectionString);

            }

            #endregion

            #region Execute Query

            try
            {
                return await InternalExecuteReaderAsync(prmStoredProcedure, prmReaderBehavior, Timeout);
            }
            catch (Exception e)
            {
                RollbackTransaction();
                NotifyExceptionThrown(e);
                throw;
            }

            #endregion
        }

        #region Abstract Async Methods

        /// <summary>
        /// The async defaults below do nothing and report 0 or null. Providers override only the
        /// ones they support.
        /// </summary>
        protected virtual Task<int> InternalExecuteNonQueryAsync(StoredProcedure prmStoredProcedure, TimeSpan Timeout)
        {
            return Task.FromResult(0);
        }

        protected virtual Task<int> InternalExecuteNonQueryAsync(IWriteQuery prmQuery, TimeSpan Timeout)
        {
            return Task.FromResult(0);
        }
        protected virtual Task InternalExecuteWithBulkAsync(List<ScriptQuery> prmQueryList, TimeSpan Timeout, List<BulkInfo> bulkInfoList)
        {
            return Task.FromResult<object>(null);
        }
        protected virtual Task<int> InternalExecuteNonQueryAsync(InsertQuery prmQuery, TimeSpan Timeout)
        {
            return Task.FromResult(0);
        }

        protected virtual Task InternalExecuteNonQueryAsync(List<ScriptQuery> prmQueryList, TimeSpan Timeout)
        {
            return Task.FromResult<object>(null);
        }

        protected virtual Task<DbDataReader> InternalExecuteReaderAsync(IReadQuery prmQuery, ReaderBehavior prmReaderBehavior,
                                                                            TimeSpan Timeout)
        {
            return Task.FromResult<DbDataReader>(null);
        }

        protected virtual Task<DbDataReader> InternalExecuteReaderAsync(List<ScriptQuery> prmQueryList)
        {
            return Task.FromResult<DbDataReader>(null);
        }

        protected virtual Task<DbDataReader> InternalExecuteReaderAsync(StoredProcedure prmStoredProcedure, ReaderBehavior prmReaderBehavior,
                                                                    TimeSpan Timeout)
        {
            return Task.FromResult<DbDataReader>(null);
        }
        #endregion

        #region Execude Script
        /// <summary>
        /// When prmContinueOnError is false, the whole script runs in one transaction, and the
        /// first failing batch undoes every batch. When it is true, no transaction is begun and
        /// each batch commits on its own.
        /// </summary>
        public void ExecuteScript(Stream prmStream, TimeSpan Timeout, bool prmLogException, bool prmContinueOnError, bool isOpenConnection)
        {
            Stopwatch timeStatistics = new Stopwatch();
            timeStatistics.Start();
            // Each batch's ExecuteNonQuery adds a nested level inside this transaction. Only the
            // commit below reaches the provider.
            bool hasTran = !prmContinueOnError;

            if (isOpenConnection)
                OpenConnection();

            if (hasTran)
                BeginTransaction();

            try
            {
                // Disposing the reader also disposes prmStream. The caller cannot reuse the stream
                // afterwards.
                using (StreamReader reader = new StreamReader(prmStream))
                {
                    string line;
                    StringBuilder sb = new StringBuilder();

                    while (!reader.EndOfStream)
                    {
                        line = reader.ReadLine();

                        // A batch ends at a line whose trimmed text is exactly GO, in any case.
                        // Lines such as "GO 5" or "GOTO" stay part of the batch.
                        if (!(line.Trim().Length == 2 && line.Trim().ToUpper() == "GO"))
                        {
                            sb.AppendLine(line);
                            // The last batch is run at end of stream even if no GO line follows
                            // it.
                            if (!reader.EndOfStream)
                                continue;
                        }

                        ScriptQuery scriptQuery;

                        try
                        {
                            scriptQuery = new ScriptQuery(sb.ToString());
                        }
                        catch (ArgumentNullException)
                        {
                            // A batch the ScriptQuery constructor rejects is skipped. The buffer
                            // is not reset on this path, so its text carries into the next batch.
                            continue;
                        }

                        ExecuteArgs args = new ExecuteArgs();

                        // The timeout is one budget for the whole script. Example: with Timeout 10
                        // min and 7 min elapsed, the next batch gets 3 min. Once the budget is
                        // used up, a TimeoutException aborts the script.
                        TimeSpan timeout = Timeout - timeStatistics.Elapsed;
                        if (timeout <= TimeSpan.Zero)
                        {
                            throw new TimeoutException("Timeout expired for script execution");
                        }

                        args.Timeout = timeout;

                        args.LogException = prmLogException;

                        try
                        {
                            Stopwatch once = new Stopwatch();
                            once.Start();

                            ExecuteNonQuery(scriptQuery, args);

                            once.Stop();
                            // Only successful batches update LastExecutionDuration.
                            this._LastExecutionDuration = once.Elapsed;
                        }
                        catch (CouldNotRunQueryException)
                        { 
							// With continue-on-error, a failing batch is skipped and later batches
							// still run. Other exception types always abort the script.
							if (!prmContinueOnError)
                                throw;
                        }

                        // Stops after the final batch. The outer loop condition alone would also
                        // end here.
                        if (reader.EndOfStream)
                            break;

                        sb = new StringBuilder();
                    }
                }

                if (hasTran)
                    CommitTransaction();

            }
            catch
            {
                // Rolls back the whole script on any failure, including a timeout.
                if (hasTran)
                    RollbackTransaction();
                throw;
            }
            finally
            {
                // Closes only when this call opened the connection. With isOpenConnection false,
                // the caller keeps ownership of the connection.
                if (isOpenConnection)
                    CloseConnection();
            }
        }
        #endregion

        #region Static Helpers
        /// <summary>
        /// A generic method that returns the <typeparamref name="T"/> cast of the value of the specified field in the row pointed to by the prmReader.
        /// </summary>
        /// <typeparam name="T">The type to cast the returned value to.</typeparam>
        /// <param name="prmReader">The reader to read the value from.</param>
        /// <param name="prmIndex">The index of the field in the row pointed to by the reader.</param>
        /// <returns></returns>
        public static T GetDataReaderValue<T>(DbDataReader prmReader, int prmIndex)
        {
            // The index is zero-based, following the reader's column order.
            return GetDBValue<T>(prmReader[prmIndex]);
        }

        /// <summary>
        /// A generic method that returns the <typeparamref name="T"/> cast of the value of the specified field in the row pointed to by the prmReader.
        /// </summary>
        /// <typeparam name="T">The type to cast the returned value to.</typeparam>
        /// <param name="prmReader">The reader to read the value from.</param>
        /// <param name="prmFieldName">The name of the field in the row pointed to by the reader.</param>
        /// <returns></returns>
        public static T GetDataReaderValue<T>(DbDataReader prmReader, string prmFieldName)
        {
            // A column name the reader does not have throws from the reader indexer.
            return GetDBValue<T>(prmReader[prmFieldName]);
        }
        #endregion

        public TimeSpan LastExecutionDuration
        {
            get
            {
                return _LastExecutionDuration;
            }
        }

        #region Helpers

        /// <summary>
        /// Both DBNull and null map to default(T), except float, which maps to NaN. A missing float
        /// is then distinguishable from 0.
        /// </summary>
        private static T GetDBValue<T>(object prmValue)
        {
            var type = typeof(T);
            if (prmValue is DBNull || prmValue == null)
            {
                if (type == typeof(float))
                {
                    return (T) Convert.ChangeType(float.NaN, type, CultureInfo.InvariantCulture);
                }
                return default(T);
            }
            else
            {
                // Non-null values are converted by TypeConverter.Convert<T>, not by a direct cast.
                return TypeConverter.Convert<T>(prmValue);
            }
        }
        #endregion
    }
}
