/*
 * Checks whether a PostgreSQL server accepts connections using Npgsql, and builds Npgsql
 * connection strings. The five-argument probe opens a connection built by BuildConnectionString
 * and maps recognised failure messages to ErrorException status codes. The connection-string probe
 * forces a 30-second timeout and reports any failure as false.
 */
using System;

using FENROBEX.Server.DataBase.Data;

using Npgsql;
using FENROBEX.Data.Common;
using FENROBEX.Data.Exceptions;

namespace FENROBEX.Server.DataBase.DBFramework
{
    public static class PostgreSQLUtils
    {
        /// <summary>
        /// Makes a single attempt with no retry. Open is checked for the Open state, and the using
        /// block disposes the connection on every path, including the exception paths.
        /// </summary>
        public static bool IsServiceRunning(string URL, string Database, string Username, string Password, bool isIntegratedSecurity)
        {
            using (NpgsqlConnection connection = new NpgsqlConnection(BuildConnectionString(URL, Database, Username, Password, isIntegratedSecurity)))
            {

                try
                {
                    //check the service running by connecting to the database
                    connection.Open();

                    //check if the connection opened
                    if (connection.State != System.Data.ConnectionState.Open)
                    {
                        return false;
                    }

                    return true;

                }
                catch (NpgsqlException ex)
                {
                    // Matching depends on the English wording of the exception message.
                    // Authentication failures map to NTWRK_SQL_DB_INVALID_CREDENTIALS and connect
                    // failures to NTWRK_SQL_ENGINE_INVALID_URL. Anything else is rethrown.
                    if (ex.Message.Contains("password authentication failed for user"))
                    {
                        throw new ErrorException(PQZStatus.NTWRK_SQL_DB_INVALID_CREDENTIALS, ex.Message);
                    }
                    else if (ex.Message.Contains("Exception while connecting"))
                    {
                        throw new ErrorException(PQZStatus.NTWRK_SQL_ENGINE_INVALID_URL, ex.Message);
                    }
                    else
                    {
                        throw ex;
                    }

                }
                catch (System.Exception ex)
                {
                    // Only exceptions that are not NpgsqlException reach this branch. A message
                    // containing "no such host" maps to NTWRK_SQL_ENGINE_NO_HOST; others are
                    // rethrown.
                    if (ex.Message.Contains("no such host"))
                    {
                        throw new ErrorException(PQZStatus.NTWRK_SQL_ENGINE_NO_HOST, ex.Message);
                    }
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Timeout is Npgsql's connect timeout in seconds. Every exception from Open gives false,
        /// and errors from Close are discarded. A malformed string throws from the builder
        /// constructor before the try.
        /// </summary>
        public static bool IsServiceRunning(string connectionString)
        {
            NpgsqlConnectionStringBuilder connectionBuilder = new NpgsqlConnectionStringBuilder(connectionString);
            connectionBuilder.Timeout = 30;
            NpgsqlConnection connection = new NpgsqlConnection(connectionBuilder.ToString());
            try
            {
                //check the service running by connecting to the database
                connection.Open();
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
            finally
            {
                try
                {
                    connection.Close();
                }
                catch
                {
                //Ignored
                }
            }
        }

        /// <summary>
        /// SQLEngineURL is used as the host exactly as given: no port is split off and localhost is
        /// not rewritten. In the integrated branch the user name and password parameters are
        /// dropped.
        /// </summary>
        public static string BuildConnectionString(string SQLEngineURL, string DatabaseName, string UserName, string Password, bool isIntegratedSecurity)
        {
            //build the connection string
            NpgsqlConnectionStringBuilder connectionStringBuilder;

            if (!isIntegratedSecurity)
            {
                connectionStringBuilder = new NpgsqlConnectionStringBuilder
                {
                    Host = SQLEngineURL,
                    Database = DatabaseName,
                    Username = UserName,
                    Password = Password
                };
            }
            else
            {
                // Npgsql 6+ has no IntegratedSecurity key: without a password it signs in with
                // the integrated (GSS/SSPI) method by itself.
                connectionStringBuilder = new NpgsqlConnectionStringBuilder
                {
                    Host = SQLEngineURL,
                    Database = DatabaseName
                };
            }

            return connectionStringBuilder.ToString();
        }
    }
}
