/*
 * Checks whether a SQL Server instance accepts connections by opening a SqlConnection, and builds
 * SqlClient connection strings. A successful Open counts as running. The five-argument probe
 * builds its string with BuildConnectionString and retries once with a longer timeout after a
 * network-related failure. It turns recognised error messages into ErrorException status codes.
 * The two connection-string probes catch any failure of Open and return false.
 */
using System;

using FENROBEX.Data.Common;
using FENROBEX.Data.Exceptions;
using FENROBEX.Server.DataBase.Data;

using System.Data;
using System.Data.Sql;
using System.Data.SqlClient;


namespace FENROBEX.Server.DataBase.DBFramework
{
    public static class MSSQLUtils
    {

        /// <summary>
        /// A null or empty database falls back to master. Example: the first attempt leaves the
        /// driver's default timeout in place. If it fails with the network-related message, a
        /// second attempt runs with 120 seconds. If that fails the same way,
        /// NTWRK_SQL_ENGINE_NETWORK_TIMEOUT is thrown.
        /// </summary>
        public static bool IsMasterServiceRunning(string URL, string Database, string Username, string Password, bool isIntegratedSecurity)
        {
            if(string.IsNullOrEmpty(Database))
            {
                Database = "master";
            }
            // -1 tells BuildConnectionString to leave ConnectTimeout unset on the first attempt.
            int connectTimeout = -1;
            // At most two attempts; only a network-related failure on the first one leads to the
            // second.
            for (int i = 0; i < 2; i++)
            {
                using (SqlConnection connection = new SqlConnection(BuildConnectionString(URL, Database, Username, Password, isIntegratedSecurity, connectTimeout)))
                {
                
                    try
                    {
                        //check service running by connecting to the database
                        connection.Open();                  
                        return true;
                    }
                    catch (SqlException ex)
                    {
                        // The failure is classified by searching the English text of the exception
                        // message. A reworded or localized message does not match and falls
                        // through to the final branch.
                        if (ex.Message.Contains("A network-related or instance-specific error occurred while establishing a connection to SQL Server"))
                        {
                            if (i == 0)
                            {
                                connectTimeout = 120;
                                continue;
                            }
                            else
                            {
                                throw new ErrorException(PQZStatus.NTWRK_SQL_ENGINE_NETWORK_TIMEOUT, ex.Message);
                            }
                        }
                        else if (ex.Message.Contains("Login failed for user"))
                        {
                            throw new ErrorException(PQZStatus.NTWRK_SQL_DB_INVALID_CREDENTIALS, ex.Message);
                        }
                        else if (ex.Message.Contains("The server was not found or was not accessible"))
                        {
                            throw new ErrorException(PQZStatus.NTWRK_SQL_ENGINE_INVALID_URL, ex.Message);
                        }
                        else
                        {
                            // Any other SQL error goes to the caller without a status code.
                            throw ex;
                        }
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Keeps the caller's settings but forces ConnectTimeout to 30 seconds. Any exception from
        /// Open gives false. A malformed connection string throws from the builder constructor,
        /// which is outside the try.
        /// </summary>
        public static bool IsServiceRunning(string connectionString)
        {
            SqlConnectionStringBuilder connectionBuilder = new SqlConnectionStringBuilder(connectionString);
            connectionBuilder.ConnectTimeout = 30;
            IDbConnection connection = new SqlConnection(connectionBuilder.ToString());
            try
            {
                //check service running by connecting to the database
                connection.Open();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                try
                {
                    // Errors from Close are ignored so that the result of Open is what the caller
                    // sees.
                    connection.Close();
                }
                catch { }
            }
        }

        /// <summary>
        /// Keeps the caller's server, credentials and timeout but switches the catalog to master. A
        /// missing or inaccessible target database therefore does not make the probe fail.
        /// </summary>
        public static bool IsMasterServiceRunning(string connectionString)
        {
            SqlConnectionStringBuilder connectionBuilder = new SqlConnectionStringBuilder(connectionString);
            connectionBuilder.InitialCatalog = "master";
            IDbConnection connection = new SqlConnection(connectionBuilder.ToString());
            try
            {
                //check service running by connecting to the database
                connection.Open();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                try
                {
                    connection.Close();
                }
                catch { }
            }
            
        }

        /// <summary>
        /// Every "localhost" in the URL becomes "(local)". Example: localhost\SQLEXPRESS becomes
        /// (local)\SQLEXPRESS. With integrated security the user name and password are not used. A
        /// connectTimeout of -1 keeps the builder's default.
        /// </summary>
        public static string BuildConnectionString(string SQLEngineURL, string DatabaseName, string UserName, string Password, bool isIntegratedSecurity, int connectTimeout = -1)
        {
            if (SQLEngineURL.Contains("localhost"))
            {
                SQLEngineURL = SQLEngineURL.Replace("localhost", "(local)");
            }
            //Build the connection string            
            SqlConnectionStringBuilder connectionStringBuilder;
            if (!isIntegratedSecurity)
            {
                connectionStringBuilder = new SqlConnectionStringBuilder
                {
                    DataSource = SQLEngineURL,
                    InitialCatalog = DatabaseName,
                    UserID = UserName,
                    Password = Password
                };
            }
            else
            {
                connectionStringBuilder = new SqlConnectionStringBuilder
                {
                    DataSource = SQLEngineURL,
                    InitialCatalog = DatabaseName,
                    IntegratedSecurity = true
                };
            }
            if(connectTimeout != -1)
            {
                connectionStringBuilder.ConnectTimeout = connectTimeout;
            }
            return connectionStringBuilder.ToString();
        }

    }
}
