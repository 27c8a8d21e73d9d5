/*
 * Reads and writes the PostgreSQL tables for log records, locally registered components, tag
 * configurations, remote servers and security users. Each public method builds a SelectQuery or
 * ScriptQuery and opens a new PostgreSQLDataAgent on ConnectionString inside a using block. It
 * executes the query there and maps reader columns by position into result objects. Component
 * connection strings are encrypted with Encryption.EncryptWithTripleDES when written and decrypted
 * when read, falling back to the stored text if decryption throws. User methods chain to
 * InsertUserGroups, GetUserGroups and DeleteUsersGroupsByUserID so that group links follow the
 * user rows.
 */
using System;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.Events.Log;
using System.Collections.Generic;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using Npgsql;
using TelroLor;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using System.Data.Common;
using System.Linq;
using FENROBEX.Security;
using System.Xml.XPath;
using FENROBEX.Data.Common;
using FENROBEX.Data.Permissions;
using FENROBEX.Server.Managers.Security.Data.Users;
using System.Text;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.Configurations.Enums;
using System.Threading;

namespace FENROBEX.Server.DataBase.ServerDAL
{
    public partial class FENROBEXPostgreSQLServerDAL : FENROBEXServerDAL
    {
        #region FENROBEXServerDAL

        /// <summary>
        /// Builds one of four SELECT texts, depending on whether an owner is given and whether the
        /// time range is the full span. The level filter is "&gt;=" on the byte value of
        /// logEventEnum, so asking for one level also returns every numerically higher level. LEFT
        /// OUTER JOIN keeps records that have no Log_Data row, and for those the detail columns
        /// come back null.
        /// </summary>
        public override List<LogEventRecord> GetLogEventRecords(string owner, LogEventLevelEnum logEventEnum, long startTime, long endTime, int maxNumLogs)
        {
            string select;
            // Appended to every query variant, e.g. maxNumLogs 500 gives " LIMIT 500", capping the
            // row count.
            string limit = " LIMIT " + maxNumLogs.ToString();
            string ownerParameter = null;

            List<LogEventRecord> logEventRecordList;

            // A null or empty owner applies no owner filter at all, so rows of every owner are
            // returned.
            if (String.IsNullOrEmpty(owner))
            {
                // The BETWEEN clause is dropped only when both bounds equal the exact PQZDateTime
                // min and max ticks. Any other pair adds it, and BETWEEN includes both endpoints.
                if (startTime == PQZDateTime.MinValue.TicksTelroLor && endTime == PQZDateTime.MaxValue.TicksTelroLor)
                    select = "SELECT LevelType, Message, KeyWordTag, Owner, LogTime, TraceData, SystemInfo, ExceptionType,ExceptionData FROM Log_Record LEFT OUTER JOIN Log_Data ON Log_Data.ID = Log_Record.ID WHERE LevelType >= " + (byte)logEventEnum + limit;
                else
                    select = "SELECT LevelType, Message, KeyWordTag, Owner, LogTime, TraceData, SystemInfo, ExceptionType,ExceptionData FROM Log_Record LEFT OUTER JOIN Log_Data ON Log_Data.ID = Log_Record.ID WHERE LevelType >= " + (byte)logEventEnum + " AND LogTime BETWEEN " +
                    startTime + " AND " + endTime + limit;
            }
            else
            {
                // From here on, owner is reused to hold the SQL condition text instead of the
                // name. An owner equal to "system" matches only system rows.
                if (owner.CompareTo("system") == 0)
                {
                    owner = "Owner = 'system'";
                }
                else
                {
                    // Any other owner sees its own rows plus system rows. The name goes in through
                    // the @ownerName parameter, which is why ownerParameter is set only on this
                    // branch.
                    ownerParameter = owner;
                    owner = "(Owner = @ownerName OR Owner = 'system')";
                }

                if (startTime == PQZDateTime.MinValue.TicksTelroLor && endTime == PQZDateTime.MaxValue.TicksTelroLor)
                    select = "SELECT LevelType, Message, KeyWordTag, Owner, LogTime, TraceData, SystemInfo, ExceptionType,ExceptionData FROM Log_Record LEFT OUTER JOIN Log_Data ON Log_Data.ID = Log_Record.ID WHERE " + owner + " AND LevelType >= " + (byte)logEventEnum + limit;
                else
                    select = "SELECT LevelType, Message, KeyWordTag, Owner, LogTime, TraceData, SystemInfo, ExceptionType,ExceptionData FROM Log_Record LEFT OUTER JOIN Log_Data ON Log_Data.ID = Log_Record.ID WHERE " + owner + " AND LevelType >= " + (byte)logEventEnum + " AND LogTime BETWEEN " +
                    startTime + " AND " + endTime + limit;
            }

            logEventRecordList = new List<LogEventRecord>();
            SelectQuery no = new SelectQuery(select);
            // The parameter is bound only when the condition text contains @ownerName, since no
            // other variant has that placeholder.
            if (ownerParameter != null)
                no.AddParameter("ownerName", ownerParameter);

            using (PostgreSQLDataAgent da = new PostgreSQLDataAgent(ConnectionString))
            {
                da.OpenConnection();

                using (DbDataReader dr = da.ExecuteReader(no))
                {
                    while (dr.Read())
                    {
                        // Columns are read in SELECT order: level, message, keyword tag, owner,
                        // time. These five are read without null checks, so a null in any of them
                        // makes the getter throw.
                        LogEventLevelEnum levelType = (LogEventLevelEnum)dr.GetByte(0);
                        string levelMassage = dr.GetString(1);
                        KeywordTagEnum keywordTag = (KeywordTagEnum)dr.GetByte(2);
                        string levelOwner = dr.GetString(3);
                        long levelTime = dr.GetInt64(4);
                        LogEventRecord logEvent = new LogEventRecord(levelType, levelMassage, keywordTag, levelOwner);
                        logEvent.LogEventRecordTime = levelTime;

                        // Columns 5 to 8 come from Log_Data and are null when the join found no
                        // row. IsContainsLogData becomes true as soon as any one of them is
                        // present.
                        if (!dr.IsDBNull(5))
                        {
                            logEvent.TraceData = dr.GetString(5);

                            logEvent.IsContainsLogData = true;
                        }

                        if (!dr.IsDBNull(6))
                        {
                            logEvent.SystemInformation = dr.GetString(6);
                            logEvent.IsContainsLogData = true;
                        }

                        if (!dr.IsDBNull(7))
                        {
                            logEvent.ExceptionType = dr.GetString(7);
                            logEvent.IsContainsLogData = true;
                        }

                        if (!dr.IsDBNull(8))
                        {
                            logEvent.ExceptionData = dr.GetString(8);
                            logEvent.IsContainsLogData = true;
                        }

                        logEventRecordList.Add(logEvent);
                    }
                }
            }

            return logEventRecordList;
        }

        /// <summary>
        /// Clears both log tables by passing the two DELETE statements together, as one list, to
        /// ExecuteNonQuery.
        /// </summary>
        public override void RemoveAllEventsRecords()
        {
            ScriptQuery tDQ;
            List<ScriptQuery> listScriptQuery = new List<ScriptQuery>();

            // Clean all Log_Data table.
            tDQ = new ScriptQuery("DELETE FROM Log_Data");
            // Log_Data rows, which are joined to records by ID, are queued for deletion before the
            // Log_Record rows they belong to.
            listScriptQuery.Add(tDQ);

            // Clean all Log_Record table.
            tDQ = new ScriptQuery("DELETE FROM Log_Record");
            listScriptQuery.Add(tDQ);

            using (PostgreSQLDataAgent localDataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                localDataAgent.ExecuteNonQuery(listScriptQuery);
            }
        }

        /// <summary>
        /// The connection string is stored TripleDES-encrypted. The GUID and DataBaseType are
        /// stored as their ToString text, which the read methods turn back with new Guid and
        /// Enum.TryParse.
        /// </summary>
        public override void AddLocalComponent(Guid compGuid, DataBaseType dbType, string connectionString)
        {
            string keyEncryption = Encryption.EncryptWithTripleDES(connectionString);
            ScriptQuery query = new ScriptQuery("INSERT INTO Local_Components (GUID, DBType, ConnectionString) VALUES (@id, @dbType,@connectionString);");
            query.AddParameter("id", compGuid.ToString());
            query.AddParameter("dbType", dbType.ToString());
            query.AddParameter("connectionString", keyEncryption);

            try
            {
                using (PostgreSQLDataAgent localDataAgent = new PostgreSQLDataAgent(ConnectionString))
                {
                    localDataAgent.ExecuteNonQuery(query);
                }
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as a plain Exception that carries only the inner message
                // text, not the inner exception object. Callers therefore cannot catch a specific
                // database exception type here.
                throw new Exception("Faild to insert the local component. exception : " + ex.Message);
            }
        }

        /// <summary>
        /// Uses the same encoding as AddLocalComponent. A GUID with no matching row updates
        /// nothing, and this method raises no error for it.
        /// </summary>
        public override void UpdateLocalComponent(Guid compGuid, DataBaseType dbType, string connectionString)
        {
            string updateQuery = "UPDATE Local_Components SET DBType = @dbType," +
            "ConnectionString = @connectionString WHERE GUID = @id";
            string keyEncryption = Encryption.EncryptWithTripleDES(connectionString);
            ScriptQuery query = new ScriptQuery(updateQuery);
            query.AddParameter("id", compGuid.ToString());
            query.AddParameter("dbType", dbType.ToString());
            query.AddParameter("connectionString", keyEncryption);

            using (PostgreSQLDataAgent localDataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                localDataAgent.ExecuteNonQuery(query);
            }
        }
        /// <summary>
        /// Both out values stay null when no row matches. If several rows match, the values from
        /// the last row read win.
        /// </summary>
        public override void GetComponentConnectionStrAndDBType(Guid compGuid, out string connectionStr, out string dbType)
        {
            connectionStr = null;
            dbType = null;
            // The GUID is written into the query text directly; Guid.ToString yields only hex
            // digits and hyphens.
            SelectQuery sQuery = new SelectQuery(("SELECT DBType, ConnectionString FROM Local_Components WHERE GUID = '" + compGuid.ToString() + "'").ToString());

            string tempConnectionStr;

            using (PostgreSQLDataAgent localDataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                localDataAgent.OpenConnection();
                using (DbDataReader sqliteReader = localDataAgent.ExecuteReader(sQuery))
                {
                    while (sqliteReader.Read())
                    {
                        dbType = sqliteReader.GetString(0);
                        tempConnectionStr = sqliteReader.GetString(1);

                        try
                        {
                            // If decryption throws, the stored text is returned as it is, so a
                            // value written unencrypted still comes back readable.
                            connectionStr = Encryption.DecryptWithTripleDES(tempConnectionStr);
                        }
                        catch
                        {
                            //the session close to late to be decrpty.
                            connectionStr = tempConnectionStr;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the stored entries only for GUIDs that have a row, in reader order rather than
        /// input order.
        /// </summary>
        public override List<Tuple<Guid, string, DataBaseType>> GetComponentConnectionStrAndDBType(List<Guid> compGuidList)
        {
            List<Tuple<Guid, string, DataBaseType>> tupleList = new List<Tuple<Guid, string, DataBaseType>>();

            // Returns without a query for an empty list, since the text built below would
            // otherwise end as "IN ()", which PostgreSQL rejects.
            if (compGuidList.Count == 0)
                return tupleList;

            // Example: GUIDs a and b give "'a','b',". The last character is then removed, leaving
            // "'a','b'" for the IN list.
            StringBuilder sb = new StringBuilder();
            foreach (Guid guid in compGuidList)
                sb.Append("'").Append(guid).Append("',");

            string guidStrList = sb.Remove(sb.Length - 1, 1).ToString();
            SelectQuery sQuery = new SelectQuery(("SELECT GUID, DBType, ConnectionString FROM Local_Components WHERE GUID IN (" + guidStrList + ");").ToString());

            using (PostgreSQLDataAgent localDataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                localDataAgent.OpenConnection();
                using (DbDataReader local_Components_DBReader = localDataAgent.ExecuteReader(sQuery))
                {
                    while (local_Components_DBReader.Read())
                    {
                        string guid = local_Components_DBReader.GetString(0);
                        string dbType = local_Components_DBReader.GetString(1);
                        string tempConnectionStr = local_Components_DBReader.GetString(2);

                        // Starts as the stored text, so a failed decryption below leaves the raw
                        // value in place.
                        string connectionStr = tempConnectionStr;
                        try
                        {
                            connectionStr = Encryption.DecryptWithTripleDES(tempConnectionStr);
                        }
                        catch (Exception)
                        {
                        }

                        // Throws FormatException if the stored GUID text is not a valid GUID,
                        // which aborts the whole read.
                        Guid componentGuid = new Guid(guid);

                        DataBaseType compDbType;
                        // The TryParse result is ignored. Unrecognized DBType text leaves
                        // compDbType at default(DataBaseType), the enum value 0.
                        Enum.TryParse(dbType, out compDbType);
                        tupleList.Add(new Tuple<Guid, string, DataBaseType>(componentGuid, connectionStr, compDbType));
                    }
                }
            }

            return tupleList;
        }

        /// <summary>
        /// Reads every component with SELECT *. This relies on GUID, DBType and ConnectionString
        /// being the first three columns of Local_Components, in that order.
        /// </summary>
        public override List<Tuple<Guid, string, DataBaseType>> GetPhysicalAndVirtualComponents()
        {
            List<Tuple<Guid, string, DataBaseType >> tupleList = new List<Tuple<Guid, string, DataBaseType>>();

            SelectQuery sQuery = new SelectQuery("SELECT * FROM Local_Components".ToString());

            using (PostgreSQLDataAgent localDataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                localDataAgent.OpenConnection();
                using (DbDataReader local_Components_DBReader = localDataAgent.ExecuteReader(sQuery))
                {
                    while (local_Components_DBReader.Read())
                    {
                        string guid = local_Components_DBReader.GetString(0);
                        string dbType = local_Components_DBReader.GetString(1);
                        string tempConnectionStr = local_Components_DBReader.GetString(2);

                        string connectionStr = tempConnectionStr;
                        try
                        {
                            connectionStr = Encryption.DecryptWithTripleDES(tempConnectionStr);
                        }
                        catch (Exception)
                        {
                            //the session close to late to be decrpty.
                        }

                        Guid componentGuid = new Guid(guid);

                        DataBaseType compDbType;
                        Enum.TryParse(dbType, out compDbType);
                        tupleList.Add(new Tuple<Guid, string, DataBaseType>(componentGuid, connectionStr, compDbType));
                    }
                }
            }
            
            return tupleList;
        }

        /// <summary>
        /// Deletes the single row for this GUID; if there is no such row, nothing changes.
        /// </summary>
        public override void DeleteComponent(Guid compGuid)
        {
            ScriptQuery dQuery = new ScriptQuery(("DELETE FROM Local_Components WHERE GUID = '" + compGuid.ToString() + "';").ToString());

            using (PostgreSQLDataAgent localDataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                localDataAgent.ExecuteNonQuery(dQuery);
            }
        }

        /// <summary>
        /// The name comes from configuration.ToString() and is bound as a parameter, while the
        /// ParameterType enum name is written into the text. With no column list, the values fill
        /// the Tags columns in table order. ON CONFLICT DO NOTHING skips an insert that would break
        /// a unique constraint instead of raising an error.
        /// </summary>
        public override void AddTagConfiguration(ConfigurationParameterBase configuration)
        {
            var confName = configuration.ToString();
            var iQuery = new ScriptQuery(@"INSERT INTO Tags VALUES (@confName,'" +
                                                             configuration.ParameterType.ToString() +
                                                             "') ON CONFLICT DO NOTHING;");
            iQuery.AddParameter("confName", confName);
            using (var localDataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                localDataAgent.ExecuteNonQuery(iQuery);
            }
        }

        /// <summary>
        /// Matches on both name and type, so a tag with the same name under another ParameterType
        /// stays.
        /// </summary>
        public override void RemoveTagConfiguration(ConfigurationParameterBase configuration)
        {
            var confName = configuration.ToString(); 
            var dQuery = new ScriptQuery(@"DELETE FROM Tags WHERE ConfigurationName = @confName AND ConfigurationType = '" +
                                         configuration.ParameterType + "'");
            dQuery.AddParameter("confName", confName);
            using (var localDataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                localDataAgent.ExecuteNonQuery(dQuery);
            }
        }
        /// <summary>
        /// Rebuilds each tag through ConfigurationParametersUtils.GetConfigurationBase from its
        /// stored name and type. Duplicates collapse according to how ConfigurationParameterBase
        /// defines equality.
        /// </summary>
        public override HashSet<ConfigurationParameterBase> GetTagConfiguration()
        {
            var configurationHashSet = new HashSet<ConfigurationParameterBase>();
            var sQuery = new SelectQuery(@"SELECT ConfigurationName, ConfigurationType FROM Tags");

            using (var localDataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                localDataAgent.OpenConnection();
                using (var sqliteReader = localDataAgent.ExecuteReader(sQuery))
                    while (sqliteReader.Read())
                    {
                        try
                        {
                            string confName = sqliteReader.GetString(0);
                            FENROBEXType type;
                            // When TryParse fails, type holds the enum's default value. The
                            // message therefore shows that default rather than the stored text,
                            // and the throw ends the whole read.
                            if (!Enum.TryParse(sqliteReader.GetString(1), out type))
                                throw new NotSupportedException("Not Supported Type : " + type);
                            var confBase = ConfigurationParametersUtils.GetConfigurationBase(type, confName);
                            configurationHashSet.Add(confBase);
                        }
                        catch
                        {
                            throw;
                        }
                    }
            }

            return configurationHashSet;
        }

        /// <summary>
        /// Null URI, user name or password are stored as empty strings, so GetRemoteServers never
        /// meets nulls from rows written here. Failures are rewrapped like in AddLocalComponent.
        /// </summary>
        public override void AddRemoteServer(Guid guid, string URI, string userName, string password)
        {
            ScriptQuery iQuery = new ScriptQuery("INSERT INTO Remote_Servers (GUID, URI, UserName, Password) VALUES ('" + guid.ToString() + "', @uriStr, @userNameStr, @passwordStr)");
            iQuery.AddParameter("uriStr", URI ?? String.Empty);
            iQuery.AddParameter("userNameStr", userName ?? String.Empty);
            iQuery.AddParameter("passwordStr", password ?? String.Empty);

            try
            {
                using (PostgreSQLDataAgent localDataAgent = new PostgreSQLDataAgent(ConnectionString))
                {
                    localDataAgent.ExecuteNonQuery(iQuery);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Failed to insert the remote server. exception : " + ex.Message);
            }
        }

        public override void DeleteRemoteServers(IEnumerable<Guid> remoteServerList)
        {
            // Count() enumerates the sequence once and foreach enumerates it again, so a lazily
            // built input runs twice. Empty input returns before any connection is opened.
            if (remoteServerList.Count() == 0)
                return;

            ScriptQuery dQuery;
            List<ScriptQuery> queriesList = new List<ScriptQuery>();

            foreach (Guid remoteServerGuid in remoteServerList)
            {
                // Builds one DELETE per GUID, and all of them are handed to ExecuteNonQuery in a
                // single call.
                dQuery = new ScriptQuery(" DELETE FROM Remote_Servers WHERE GUID = '" + remoteServerGuid.ToString() + "'; ");
                queriesList.Add(dQuery);
            }

            using (PostgreSQLDataAgent localDataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                localDataAgent.ExecuteNonQuery(queriesList);
            }
        }

        public override void DeleteServerDataBase()
        {
            // The database name is taken from this instance's own ConnectionString, so the call
            // removes the database this DAL works against.
            NpgsqlConnectionStringBuilder cString = new NpgsqlConnectionStringBuilder(this.ConnectionString);
            // Runs three steps in order. Setting the connection limit to 0 blocks new sessions,
            // pg_terminate_backend ends the existing ones for that database, and only then can
            // DROP DATABASE succeed.
            ScriptQuery dQuery = new ScriptQuery(@"ALTER DATABASE " + cString.Database.ToString() + " CONNECTION LIMIT 0;" +
                                                    @" SELECT pg_terminate_backend(pid) FROM pg_stat_activity WHERE datname = '" + cString.Database.ToString() + "';" + 
                                                    @" DROP DATABASE " + cString.Database.ToString() + ";");

            // PostgreSQL refuses DROP DATABASE inside a transaction block and from a session
            // connected to that same database. That is why this runs without a transaction, on the
            // agent from GetMasterDataAgent.
            using (DataAgent da = new PostgreSQLDataAgent(this.ConnectionString).GetMasterDataAgent())
                da.ExecuteNonQueryWithoutTransaction(dQuery);
        }

        /// <summary>
        /// Opens a connection and disposes it at once; any failure reaches the caller unchanged,
        /// which lets callers use this as a connectivity check.
        /// </summary>
        public override void TryToOpenConnection()
        {
            try
            {
                using (PostgreSQLDataAgent localDataAgent = new PostgreSQLDataAgent(this.ConnectionString))
                    localDataAgent.OpenConnection();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// this function try to delete the db file up 
        /// to 6 attempts, that's because the clearpool function
        /// don't guarantee that all connection to db 
        /// are closed.
        /// </summary>
        private void DeleteServer(string filePath, int deleteAttempts)
        {
            try
            {
                // ClearPool runs before every attempt so that pooled connections get a chance to
                // let go of the file before the delete.
                PostgreSQLDataAgent localDataAgent = new PostgreSQLDataAgent(this.ConnectionString);
                localDataAgent.ClearPool();
                System.IO.File.Delete(filePath);
            }
            catch
            {
                // Trace from deleteAttempts 0: each failure raises the count and retries after
                // TIME_TO_WAIT_FOR_DELETE_ATTEMPT_IN_MS. Once a failure brings it to 6, the method
                // returns without throwing, so a file that never deletes leaves the caller with no
                // error.
                deleteAttempts++;

                if (deleteAttempts < 6)
                {
                    Thread.Sleep(TIME_TO_WAIT_FOR_DELETE_ATTEMPT_IN_MS);
                    DeleteServer(filePath, deleteAttempts);
                }
            }
        }

        /// <summary>
        /// Reads every row with SELECT *, taking columns 0 to 3 as GUID, URI, UserName and
        /// Password, the order AddRemoteServer inserts them.
        /// </summary>
        public override List<Tuple<Guid, string, string, string>> GetRemoteServers()
        {
            List<Tuple<Guid, string, string, string>> remoteServerList = new List<Tuple<Guid, string, string, string>>();

            SelectQuery sQuery = new SelectQuery("SELECT * FROM Remote_Servers".ToString());

            using (PostgreSQLDataAgent localDataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                localDataAgent.OpenConnection();
                using (DbDataReader remote_Servers_DBReader = localDataAgent.ExecuteReader(sQuery))
                {
                    while (remote_Servers_DBReader.Read())
                    {
                        string guid = remote_Servers_DBReader.GetString(0);
                        Guid remoteServerGuid = new Guid(guid);
                        string uri = remote_Servers_DBReader.GetString(1);
                        string userName = remote_Servers_DBReader.GetString(2);
                        string password = remote_Servers_DBReader.GetString(3);
                        
                        remoteServerList.Add(new Tuple<Guid, string, string, string>(remoteServerGuid, uri, userName, password));
                    }
                }
            }

            return remoteServerList;
        }

        /// <summary>
        /// Works as an upsert by ID. The UPDATE changes an existing row, and the INSERT then hits
        /// the ID conflict and is skipped. When no row exists, the UPDATE touches nothing and the
        /// INSERT creates the row. Group links are written afterwards by InsertUserGroups.
        /// </summary>
        public override void InsertUser(User user)
        {
            string id = user.ID.ToString();
            string name = user.Credentials.UserName;
            string permissions = user.Permissions.GetXMLString();
            // Null password and salt become empty strings, so the GetUser and GetUsers reads,
            // which call GetString on those columns without a null check, do not meet nulls.
            string password = user.Credentials.Password == null ? String.Empty : user.Credentials.Password;
            string salt = user.Credentials.Salt == null ? String.Empty : user.Credentials.Salt;

            ScriptQuery iQuery = new ScriptQuery(@"UPDATE Security_Users SET UserName = @userNameStr, Password = @passwordStr, Salt = @saltStr, Permissions = @permissionsStr, Mail=@mailStr, Priority = @priority WHERE ID = @idStr;" + 
                                                    @" INSERT INTO Security_Users (ID, UserName, Password, Salt, Permissions,Mail,Priority) VALUES (@idStr,@userNameStr,@passwordStr,@saltStr,@permissionsStr,@mailStr, @priority) ON CONFLICT DO NOTHING;");
            iQuery.AddParameter("userNameStr", name);
            iQuery.AddParameter("passwordStr", password);
            iQuery.AddParameter("idStr", id);
            iQuery.AddParameter("saltStr", salt);
            iQuery.AddParameter("permissionsStr", permissions);
            iQuery.AddParameter("mailStr", string.IsNullOrEmpty(user.Mail)? string.Empty : user.Mail);
            iQuery.AddParameter("priority", user.Priority);

            using (PostgreSQLDataAgent localDataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                localDataAgent.ExecuteNonQuery(iQuery);
            }

            InsertUserGroups(user);
        }

        /// <summary>
        /// Matching is case-insensitive because both the column and the argument are lowered. If
        /// several names differ only in case, only the first row read is used. Returns null when
        /// nothing matches, and group loading is then skipped.
        /// </summary>
        public override User GetUser(string userName, bool isUserPermissionsNeeded, bool isUserGroupsNeeded, bool isGroupPermissionsNeeded)
        {
            User user = null;

            SelectQuery sQuery = new SelectQuery("SELECT * FROM Security_Users WHERE  lower(UserName) = @userNameStr;".ToString());
            sQuery.AddParameter("userNameStr", userName.ToLower());
            using (PostgreSQLDataAgent localDataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                localDataAgent.OpenConnection();
                using (DbDataReader securityUsers_DBReader = localDataAgent.ExecuteReader(sQuery))
                {

                    if (securityUsers_DBReader.Read())
                    {
                        string userId = securityUsers_DBReader.GetString(0);
                        string name = securityUsers_DBReader.GetString(1);
                        string password = securityUsers_DBReader.GetString(2);
                        string salt = securityUsers_DBReader.GetString(3);
                        // Columns are read by position: ID, UserName, Password, Salt, Permissions,
                        // then the nullable Mail and Priority. This is the same order as
                        // InsertUser's column list.
                        string perimissions = securityUsers_DBReader.GetString(4);

                        string mail = string.Empty;
                        if (!securityUsers_DBReader.IsDBNull(5))
                            mail = securityUsers_DBReader.GetString(5);

                        // Priority falls back to 10 when the column is null; mail falls back to an
                        // empty string the same way.
                        int prior = 10;
                        if (!securityUsers_DBReader.IsDBNull(6))
                           prior = securityUsers_DBReader.GetInt32(6);

                        user = new User();
                        user.ID = System.Guid.Parse(userId);
                        user.Credentials = new Credentials(name, password, salt);
                        user.Mail = mail;
                        user.Priority = prior;

                        // When not requested, Permissions is left as new User() leaves it, and the
                        // Permissions string is not parsed.
                        if (isUserPermissionsNeeded)
                            user.Permissions = new Permission(perimissions);
                    }
                }
            }

            // Groups are fetched by GetUserGroups after this reader and connection are disposed,
            // so that call runs on its own connection.
            if (isUserGroupsNeeded && (user != null))
                user.Groups = GetUserGroups(user.ID, isGroupPermissionsNeeded);

            return user;
        }

        /// <summary>
        /// Same mapping as the name lookup, but matches on the exact ID text, so at most one row is
        /// expected.
        /// </summary>
        public override User GetUser(Guid userID, bool isUserPermissionsNeeded, bool isUserGroupsNeeded, bool isGroupPermissionsNeeded)
        {
            User user = null;

            SelectQuery sQuery = new SelectQuery(("SELECT * FROM Security_Users WHERE ID = '" + userID.ToString() + "';").ToString());
            using (PostgreSQLDataAgent localDataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                localDataAgent.OpenConnection();
                using (DbDataReader securityUsers_DBReader = localDataAgent.ExecuteReader(sQuery))
                {
                    if (securityUsers_DBReader.Read())
                    {

                        string userId = securityUsers_DBReader.GetString(0);
                        string name = securityUsers_DBReader.GetString(1);
                        string password = securityUsers_DBReader.GetString(2);
                        string salt = securityUsers_DBReader.GetString(3);
                        string perimissions = securityUsers_DBReader.GetString(4);

                        string mail = string.Empty;
                        if (!securityUsers_DBReader.IsDBNull(5))
                            mail = securityUsers_DBReader.GetString(5);

                        int prior = 10;
                        if (!securityUsers_DBReader.IsDBNull(6))
                            prior = securityUsers_DBReader.GetInt32(6);

                        user = new User();
                        user.Mail = mail;
                        user.ID = Guid.Parse(userId);
                        user.Credentials = new Credentials(name, password, salt);
                        user.Priority = prior;

                        if (isUserPermissionsNeeded)
                            user.Permissions = new Permission(perimissions);
                    }
                }
            }

            if (isUserGroupsNeeded && (user != null))
                user.Groups = GetUserGroups(user.ID, isGroupPermissionsNeeded);

            return user;
        }

        /// <summary>
        /// Loads all users with the same column mapping. When groups are wanted, each user triggers
        /// its own GetUserGroups call, always without group permissions, so N users cost N extra
        /// queries.
        /// </summary>
        public override List<User> GetUsers(bool isUserPermissionsNeeded, bool isUserGroupsNeeded)
        {
            List<User> users = new List<User>();

            SelectQuery sQuery = new SelectQuery("SELECT * FROM Security_Users".ToString());
            using (PostgreSQLDataAgent localDataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                localDataAgent.OpenConnection();
                using (DbDataReader securityUsers_DBReader = localDataAgent.ExecuteReader(sQuery))
                {
                    while (securityUsers_DBReader.Read())
                    {
                        string userId = securityUsers_DBReader.GetString(0);
                        string name = securityUsers_DBReader.GetString(1);
                        string password = securityUsers_DBReader.GetString(2);
                        string salt = securityUsers_DBReader.GetString(3);
                        string perimissions = securityUsers_DBReader.GetString(4);

                        string mail = string.Empty;
                        if (!securityUsers_DBReader.IsDBNull(5))
                            mail = securityUsers_DBReader.GetString(5);

                        int prior = 10;
                        if (!securityUsers_DBReader.IsDBNull(6))
                            prior = securityUsers_DBReader.GetInt32(6);

                        User user = new User();
                        user.Mail = mail;
                        user.ID = new Guid(userId);
                        user.Credentials = new Credentials(name, password, salt);
                        user.Priority = prior;

                        if (isUserPermissionsNeeded)
                            user.Permissions = new Permission(perimissions);

                        users.Add(user);
                    }
                }
            }

            if (isUserGroupsNeeded)
                foreach (User user in users)
                    user.Groups = GetUserGroups(user.ID, false);

            return users;
        }

        /// <summary>
        /// Group links are removed first, then the user row, as two separate operations. If the
        /// second fails, the links are already gone.
        /// </summary>
        public override void DeleteUser(Guid userID)
        {
            DeleteUsersGroupsByUserID(userID);

            ScriptQuery dQuery = new ScriptQuery(("DELETE FROM Security_Users WHERE ID = '" + userID.ToString() + "';").ToString());
            using (PostgreSQLDataAgent localDataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                localDataAgent.ExecuteNonQuery(dQuery);
            }
        }

        #endregion
    }
}
