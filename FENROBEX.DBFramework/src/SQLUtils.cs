/*
 * Helpers for SQL Server connections: they build a connection string from server, database and
 * credentials, and check whether a server is reachable by opening a connection.
 */
namespace FENROBEX.DBFramework {

    using System;
    using System.Data.Common;
    using System.Data.SqlClient;
    using System.Management;
    using System.ServiceProcess;

    public static class SQLUtils {
        /// <summary>
        /// Returns true only if Open succeeds; any exception gives false. A null or empty database
        /// falls back to master.
        /// </summary>
        public static bool IsServiceRunning(string URL, string Database, string Username, string Password) {
            if (string.IsNullOrEmpty(Database)) {
                Database = "master";
            }

            string connectionString = BuildConnectionString(URL, Database, Username, Password);
            DbConnection cn = new SqlConnection(connectionString);
            try {
                cn.Open();
                return true;
            }
            catch (Exception) {
                return false;
            }
            finally {
                try {
                    // Errors from Close are swallowed so they cannot replace the result already
                    // chosen.
                    cn.Close();
                }
                catch {
                }
            }
        }

        public static bool IsServiceExists(string URL, string Username, string Password) {
            // Always throws NotSupportedException.
            throw new NotSupportedException();
        }

        public static string BuildConnectionString(string SQLEngineURL, string DatabaseName, string UserName, string Password) {
            string sResult = null;

            // Every "localhost" in the text is replaced, so "localhost\SQLEXPRESS" becomes
            // "(local)\SQLEXPRESS"; a null server name throws at Contains.
            if (SQLEngineURL.Contains("localhost")) {
                SQLEngineURL = SQLEngineURL.Replace("localhost", "(local)");
            }

            // The builder escapes values that contain separators such as ';' or '=', so the
            // credentials cannot split into extra keywords.
            SqlConnectionStringBuilder cnBuilder = new SqlConnectionStringBuilder {
                DataSource = SQLEngineURL,
                InitialCatalog = DatabaseName,
                UserID = UserName,
                Password = Password
            };

            sResult = cnBuilder.ToString();

            return sResult;
        }
    }
}
