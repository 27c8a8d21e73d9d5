/*
 * Stores and reads SQL Server rows for tag configurations, security users and groups, terms-of-use
 * records, task results with their attachments, line and electric diagram records, and map
 * providers, and can drop the whole server database. Most methods build a ScriptQuery or
 * SelectQuery with named parameters, run it through a SqlDataAgent opened on ConnectionString, and
 * dispose the agent at once, so no connection is shared between calls. InsertUser and InsertGroup
 * upsert their row first and then rewrite the membership rows in Security_UsersGroups from the
 * user's or group's side. GetUser reads a user back and can load its groups through GetUserGroups.
 * Several inserts name no columns and rely on the table's column order.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Map;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.DataBase.ServerDAL;
using FENROBEX.Server.Managers.Security.Data.Groups;
using FENROBEX.Server.Managers.Security.Data.Users;
using System.Data.SqlClient;
using FENROBEX.Server.Common.Tasks;
using FENROBEX.Data.Common;
using System.Collections;
using FENROBEX.PQZxml;
using FENROBEX.Data.Tasks;
using FENROBEX.Data.Permissions;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Data.Common.Mapping;

namespace FENROBEX.ServerDAL
{
    public partial class PQSSQLServerDAL : FENROBEXServerDAL
    {
        /// <summary>
        /// Adds a Tags row keyed by the configuration's ToString text only when no row with that
        /// name exists, so repeated calls leave a single row. Unlike most methods here it gets its
        /// agent from GetDataAgent rather than building a SqlDataAgent directly.
        /// </summary>
        public override void AddTagConfiguration(ConfigurationParameterBase configuration)
        {
            // The INSERT lists no columns, so Tags must have exactly two columns in the order
            // name, type.
            ScriptQuery query = new ScriptQuery("IF NOT EXISTS (SELECT * FROM Tags WHERE ConfigurationName = @confName) BEGIN " +
                                                "INSERT INTO Tags VALUES (@confName, @confType) END");

            query.AddParameter("confName", configuration.ToString());
            query.AddParameter("confType", configuration.ParameterType.ToString());


            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Drops the database named by the InitialCatalog of ConnectionString, working from a
        /// connection to master.
        /// </summary>
        public override void DeleteServerDataBase()
        {
            SqlConnectionStringBuilder stringBuilder = new SqlConnectionStringBuilder(ConnectionString);
            string dbName = stringBuilder.InitialCatalog.ToString();
            // Doubling any closing bracket keeps the name a single bracketed identifier; for
            // example a catalog named a]b becomes [a]]b].
            string quotedDbName = "[" + dbName.Replace("]", "]]") + "]";

            // SINGLE_USER WITH ROLLBACK IMMEDIATE disconnects other sessions and rolls back their
            // open transactions, because DROP DATABASE fails while other connections are using the
            // database.
            string script = "ALTER DATABASE " + quotedDbName + " SET SINGLE_USER WITH ROLLBACK IMMEDIATE; " +
                            "DROP DATABASE " + quotedDbName + ";";

            // The connection must point elsewhere, since a database cannot be dropped from a
            // connection that is using it.
            stringBuilder.InitialCatalog = "master";

            ScriptQuery query = new ScriptQuery(script);

            using (SqlDataAgent dataAgent = new SqlDataAgent(stringBuilder.ToString()))
            {
                // SQL Server does not allow ALTER DATABASE or DROP DATABASE inside a user
                // transaction, so this call runs without one.
                dataAgent.ExecuteNonQueryWithoutTransaction(query);
            }
        }

        #region Security managment methods

        /// <summary>
        /// Upserts the user row by ID, then replaces that user's group memberships. The membership
        /// step runs on its own connection after the row is written, so a failure there leaves the
        /// user row in place.
        /// </summary>
        public override void InsertUser(User user)
        {
            string id = user.ID.ToString();
            string userName = user.Credentials.UserName;
            string permissions = user.Permissions.GetXMLString();
            // A null password or salt is stored as an empty string rather than NULL, and a null or
            // empty Mail is stored the same way.
            string password = user.Credentials.Password == null ? string.Empty : user.Credentials.Password;
            string salt = user.Credentials.Salt == null ? string.Empty : user.Credentials.Salt;

            // The UPDATE runs first; @@ROWCOUNT = 0 means no row had this ID, and only then is the
            // row inserted.
            ScriptQuery query = new ScriptQuery("UPDATE [Security_Users] SET UserName = @userNameStr, Password = @passwordStr, Salt = @saltStr, Permissions = @permissionsStr," +
                            "Mail = @mailStr, Priority = @priority WHERE ID = @idStr " +
                            "IF @@ROWCOUNT = 0 " +
                            "BEGIN INSERT Security_Users (ID, UserName, Password, Salt, Permissions,Mail,Priority) " +
                            " VALUES (@idStr,@userNameStr,@passwordStr,@saltStr,@permissionsStr,@mailStr,@priority) " +
                            "END;");
            query.AddParameter("userNameStr", userName);
            query.AddParameter("passwordStr", password);
            query.AddParameter("idStr", id);
            query.AddParameter("saltStr", salt);
            query.AddParameter("permissionsStr", permissions);
            query.AddParameter("mailStr", string.IsNullOrEmpty(user.Mail) ? string.Empty : user.Mail);
            query.AddParameter("priority", user.Priority);
            
            try
            {
                using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
                {
                    dataAgent.ExecuteNonQuery(query);
                }

            }
            catch (Exception ex)
            {
                // Callers receive a plain Exception whose message embeds the database error text.
                throw new Exception("Faild to insert the user. exception : " + ex.Message);
            }

            InsertUserGroups(user);
        }

        /// <summary>
        /// Looks up one user by name, ignoring case by lowering both the stored name and the
        /// argument. Returns null when no row matches. Permissions are filled only when asked for.
        /// Groups are loaded afterwards only when isUserGroupsNeeded is set;
        /// isGroupPermissionsNeeded is passed on to GetUserGroups and has no other use.
        /// </summary>
        public override User GetUser(string userName, bool isUserPermissionsNeeded, bool isUserGroupsNeeded,
                                     bool isGroupPermissionsNeeded)
        {
            User user = null;

            SelectQuery query = new SelectQuery("SELECT * FROM Security_Users WHERE LOWER(UserName) = @userNameStr;".ToString());
            query.AddParameter("userNameStr", userName.ToLower());

            using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();

                using (DbDataReader reader = dataAgent.ExecuteReader(query))
                {
                    // Only the first matching row is read; any further rows with the same lowered
                    // name are ignored.
                    if (reader.HasRows && reader.Read())
                    {

                        // Ordinals follow the table's column order under SELECT *: ID, UserName,
                        // Password, Salt, Permissions, Mail, Priority. Columns 0 to 4 are read
                        // without a DBNull check, so they are expected to hold values.
                        string id = reader.GetString(0);
                        string currUserName = reader.GetString(1);
                        string password = reader.GetString(2);
                        string salt = reader.GetString(3);
                        string permissions = reader.GetString(4);
                        string mail = string.Empty;
                        if (!reader.IsDBNull(5))
                        {
                            mail = reader.GetString(5);
                        }
                        // A NULL Priority column yields 10.
                        int priority = 10;
                        if (!reader.IsDBNull(6))
                        {
                            priority = reader.GetInt32(6);
                        }
                        user = new User();
                        user.Mail = mail;
                        // The stored ID must be Guid text; anything else makes Guid.Parse throw a
                        // FormatException.
                        user.ID = Guid.Parse(id);
                        user.Credentials = new Credentials(currUserName, password, salt);
                        user.Priority = priority;
                        if (isUserPermissionsNeeded)
                        {
                            user.Permissions = new Permission(permissions);
                        }
                    }
                }
            }

            // This runs after the reader and connection are disposed, so GetUserGroups works on
            // its own connection.
            if (isUserGroupsNeeded && user != null)
            {
                user.Groups = GetUserGroups(user.ID, isGroupPermissionsNeeded);
            }

            return user;
        }

        /// <summary>
        /// Upserts the group row by ID, then replaces the group's memberships through
        /// InsertGroupUsers, which runs on a separate connection.
        /// </summary>
        public override void InsertGroup(Group group)
        {
            string id = group.ID.ToString();
            string name = group.Name;
            string permissions = group.Permissions.GetXMLString();

            // The SERIALIZABLE hint keeps key-range locks on the matched ID for the rest of the
            // transaction. This holds back a concurrent insert of the same ID between the UPDATE
            // and the INSERT.
            ScriptQuery query = new ScriptQuery("UPDATE [Security_Groups] WITH (SERIALIZABLE) SET GroupName = @groupName," +
                            "Permissions = @permissions,Priority=@priority WHERE ID = @idStr " +
                            "IF @@ROWCOUNT = 0 " +
                            "BEGIN INSERT Security_Groups (ID, GroupName, Permissions, Priority) " +
                            " VALUES (@idStr, @groupName, @permissions, @priority) " +
                            "END");
            query.AddParameter("groupName", group.Name);
            query.AddParameter("idStr", id);
            query.AddParameter("permissions", permissions);
            query.AddParameter("priority", group.Priority);
            
            try
            {
                using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
                {
                    dataAgent.ExecuteNonQuery(query);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Faild to insert the group. exception : " + ex.Message);
            }

            InsertGroupUsers(group);
        }

        /// <summary>
        /// Replaces every Security_UsersGroups row for this user with one row per entry in
        /// user.Groups. A null Groups list leaves existing memberships untouched. An empty list
        /// deletes them all and inserts nothing.
        /// </summary>
        public override void InsertUserGroups(User user)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            if (user.Groups == null)
            {
                return;
            }

            string userID = user.ID.ToString();
            StringBuilder deleteAndInsertCommands = new StringBuilder();
            // The IDs are concatenated into the SQL text instead of being passed as parameters.
            // The DELETE and INSERT sit back to back with no separator, which T-SQL accepts as two
            // statements.
            deleteAndInsertCommands.Append("DELETE FROM Security_UsersGroups WHERE UserID = '" + userID + "'");
            int groupAmount = user.Groups.Count;
            if (groupAmount > 0)
            {
                // With two groups the text becomes DELETE ... INSERT INTO Security_UsersGroups
                // SELECT 'u','g1' UNION SELECT 'u','g2'. Since UNION drops duplicate rows, a group
                // listed twice yields one link.
                deleteAndInsertCommands.Append("INSERT INTO Security_UsersGroups SELECT ");
                for (int i = 0; i < groupAmount; i++)
                {
                    string groupID = user.Groups[i].ID.ToString();
                    // No column list is given, so the table's first column must take the user ID
                    // and the second the group ID.
                    deleteAndInsertCommands.Append("'" + userID + "','" + groupID + "'");

                    if (i != groupAmount - 1)
                    {
                        deleteAndInsertCommands.Append(" UNION SELECT ");
                    }
                }
            }

            // Both statements go through a single ExecuteNonQuery call.
            ScriptQuery query = new ScriptQuery(deleteAndInsertCommands.ToString());
            
            try
            {
                using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
                {
                    dataAgent.ExecuteNonQuery(query);
                }

            }
            catch (Exception ex)
            {
                throw new Exception("Faild to insert the group. exception : " + ex.Message);
            }
        }

        /// <summary>
        /// Mirrors InsertUserGroups from the group's side. It deletes all rows for this GroupID and
        /// inserts one (user, group) pair per entry in group.Users. A null Users list returns
        /// without changes, and an empty list only deletes.
        /// </summary>
        public override void InsertGroupUsers(Group group)
        {
            if (group == null)
            {
                throw new ArgumentNullException("group");
            }

            if (group.Users == null)
            {
                return;
            }

            string groupID = group.ID.ToString();
            StringBuilder deleteAndInsertCommands = new StringBuilder();
            deleteAndInsertCommands.Append("DELETE FROM Security_UsersGroups WHERE GroupID = '" + groupID + "'");
            int userAmount = group.Users.Count;
            if (userAmount > 0)
            {
                deleteAndInsertCommands.Append("INSERT INTO Security_UsersGroups SELECT ");
                for (int i = 0; i < userAmount; i++)
                {
                    string userID = group.Users[i].ID.ToString();
                    // The user ID comes first in each pair to match the column order
                    // InsertUserGroups also relies on.
                    deleteAndInsertCommands.Append("'" + userID + "','" + groupID + "'");

                    if (i != userAmount - 1)
                    {
                        deleteAndInsertCommands.Append(" UNION SELECT ");
                    }
                }
            }

            ScriptQuery query = new ScriptQuery(deleteAndInsertCommands.ToString());
            
            try
            {
                using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
                {
                    dataAgent.ExecuteNonQuery(query);
                }

            }
            catch (Exception ex)
            {
                throw new Exception("Faild to insert the group. exception : " + ex.Message);
            }
        }

        #endregion


        /// <summary>
        /// Inserts a TOU row when the ID is absent and otherwise overwrites its TOUInfo, so one row
        /// per ID is kept.
        /// </summary>
        public override void InsertOrUpdateTOU(string guid, string touInfoStr)
        {
            ScriptQuery query = new ScriptQuery("IF NOT EXISTS(SELECT * FROM TOU WHERE ID = @id) " +
                                                 "INSERT INTO TOU (ID,TOUInfo) VALUES (@id,@tou); " +
                                                 "ELSE " +
                                                 "UPDATE TOU SET TOUInfo = @tou WHERE ID = @id;"
                                               );
            query.AddParameter("id", guid);
            query.AddParameter("tou", touInfoStr);
            using (var dataAgent = new SqlDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Inserts one Tasks_Results row and one Tasks_Results_Attach row per attachment in a
        /// single batch inside an explicit transaction, and returns the new result's identity. If
        /// no row comes back, long.MinValue is returned.
        /// </summary>
        public override long InsertTaskResult(FENROBEXTaskResult taskResult, IEnumerable<TaskAttachment> attachments)
        {

            string taskID = taskResult.TaskID.ToString();
            string resultStatus = taskResult.ResultStatus.ToString();
            string conf = TaskXMLUtility.WriteTaskComponentsAndTags(taskResult.TaskComponentsAndTags, true);
            string taskStartTime = taskResult.TaskStart.ToString();
            string taskEndTime = taskResult.TaskEnd.ToString();
            string resultMsg = taskResult.ResultMessage;

            // @ID carries the new identity from the first INSERT into each attachment INSERT and
            // into the final SELECT.
            StringBuilder queryBuilder = new StringBuilder("DECLARE @ID int; ");

            queryBuilder.Append("INSERT INTO Tasks_Results (TaskID, Result, Components_Conf, TaskStartTime, TaskEndTime, ResultMessage, AdditionalData) ");
            queryBuilder.Append("VALUES (@guidStr, @resultStatus,@conf,");
            queryBuilder.Append("@taskStartTime,@taskEndTime,@resultMsg, @additionalData); ");
            // SCOPE_IDENTITY returns the identity made in this batch's scope, not one made by a
            // trigger on the table.
            queryBuilder.Append("SET @ID = SCOPE_IDENTITY(); ");

            // The query starts empty because its text is complete only after the attachment loop;
            // InsertQuery supplies it later.
            ScriptQuery query = new ScriptQuery();
            query.AddParameter("guidStr", taskID);
            query.AddParameter("resultStatus", resultStatus);
            query.AddParameter("conf", conf);
            query.AddParameter("taskStartTime", taskStartTime);
            query.AddParameter("taskEndTime", taskEndTime);
            query.AddParameter("resultMsg", resultMsg);

            if (attachments != null)
            {
                // Parameter names are numbered from 1 so each attachment gets its own pair, for
                // example attachedFullName1 and attachType1, then attachedFullName2 and
                // attachType2.
                int count = 1;
                foreach (var attachment in attachments)
                {
                    string attachedFullName = attachment.FullPath;
                    string attachedParamName = "attachedFullName" + count.ToString();
                    string attachType = attachment.AttachedType;
                    string attachTypeParamName = "attachType" + count.ToString();
                    // RelatedComponents are joined with commas and written straight into the SQL
                    // text inside quotes, not as a parameter.
                    string attachCompList = string.Join(",", attachment.RelatedComponents);

                    attachedFullName = attachedFullName.Replace("'", "");
                    // Stripping single quotes keeps the list from ending the quoted literal early;
                    // for example components A and B'C are stored as 'A,BC'. The full path is
                    // stripped too, though it goes in as a parameter.
                    attachCompList = attachCompList.Replace("'", "");

                    queryBuilder.Append("INSERT INTO Tasks_Results_Attach (ResultID, AttachFullName, AttachType, AttachComponentsList) ");
                    queryBuilder.Append("VALUES (@ID, @" + attachedParamName + ",@" + attachTypeParamName + ",'");
                    queryBuilder.Append(attachCompList + "') ");

                    query.AddParameter(attachedParamName, attachedFullName);
                    // A null AttachedType is stored as an empty string.
                    query.AddParameter(attachTypeParamName, attachType ?? string.Empty);

                    count++;
                }
            }

            queryBuilder.Append("SELECT @ID;");

            // The result parameters are serialized to XML text for the AdditionalData column.
            // Named parameters make it harmless that this one is added after the loop.
            string additionalData = PQZxmlWriter.WriteParameterAndValueContainer(taskResult.ResultParameters);
            query.AddParameter("additionalData", additionalData);

            long resultID = long.MinValue;

            query.InsertQuery(queryBuilder.ToString());

            using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                dataAgent.BeginTransaction();

                // The INSERTs return only row counts, so the rows read here come from the final
                // SELECT @ID. It is read as Int32 because @ID is declared int.
                using (DbDataReader reader = dataAgent.ExecuteReader(query))
                {
                    while (reader.Read())
                    {
                        resultID = reader.GetInt32(0);
                    }
                }
                // The commit follows only after the reader is disposed, since an open reader keeps
                // the connection busy.
                dataAgent.CommitTransaction();
            }

            return resultID;
        }

        /// <summary>
        /// Upserts a Line_Diagrams row by ID, overwriting name, type and path when the row already
        /// exists.
        /// </summary>
        public override void InsertOrUpdateDiagramImage(Guid guidID, string imageName, string imageType, string imagePath)
        {
            string guidStr = guidID.ToString();

            StringBuilder queryBuilder = new StringBuilder();
            queryBuilder.Append("IF NOT EXISTS (SELECT * FROM Line_Diagrams WHERE ID = @id) BEGIN ");
            queryBuilder.Append("INSERT INTO Line_Diagrams (ID, Name, Type, FilePath) VALUES (@id,@imageName,@imageType,@imagePath); END ");
            queryBuilder.Append(" ELSE ");
            queryBuilder.Append(" UPDATE Line_Diagrams SET Name = @imageName, Type = @imageType, FilePath = @imagePath WHERE ID = @id;");

            ScriptQuery query = new ScriptQuery(queryBuilder.ToString());

            query.AddParameter("id", guidStr);
            query.AddParameter("imageName", imageName);
            query.AddParameter("imageType", imageType);
            query.AddParameter("imagePath", imagePath);

            using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Upserts an Electric_Diagrams row by ID. On update, a null or empty diagramName leaves
        /// the stored Name as it is and changes only Type and FilePath; a new row still receives
        /// the given name.
        /// </summary>
        public override void InsertOrUpdateElectricDiagram(Guid guidID, string diagramName, string diagramType, string diagramPath)
        {
            string guidStr = guidID.ToString();

            StringBuilder queryBuilder = new StringBuilder();
            queryBuilder.Append("IF NOT EXISTS (SELECT * FROM Electric_Diagrams WHERE ID = @id) BEGIN ");
            queryBuilder.Append("INSERT INTO Electric_Diagrams (ID, Name, Type, FilePath) VALUES (@id,@diagramName,@diagramType,@diagramPath); END ");
            queryBuilder.Append(" ELSE ");

            if (!String.IsNullOrEmpty(diagramName))
            {
                queryBuilder.Append(" UPDATE Electric_Diagrams SET Name = @diagramName, Type = @diagramType, FilePath = @diagramPath WHERE ID = @id;");
            }
            else
            {
                queryBuilder.Append(" UPDATE Electric_Diagrams SET Type = @diagramType, FilePath = @diagramPath WHERE ID = @id;");
            }

            ScriptQuery query = new ScriptQuery(queryBuilder.ToString());

            query.AddParameter("id", guidStr);
            query.AddParameter("diagramName", diagramName);
            query.AddParameter("diagramType", diagramType);
            query.AddParameter("diagramPath", diagramPath);

            using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQuery(query);
            }
        }

        #region Map Provider Methods

        /// <summary>
        /// Inserts one Map_Providers row. A null code is stored as an empty string, and the license
        /// is passed as given.
        /// </summary>
        public override void InsertMapProvider(MapProvider mapProvider)
        {
            string code = mapProvider.MapCode;
            // IsEnabled becomes 0 or 1 and is written into the SQL text as that digit. The INSERT
            // names no columns, so the table order must be code, status, license.
            byte isEnabled = Convert.ToByte(mapProvider.IsEnabled);
            string license = mapProvider.License;

            ScriptQuery query = new ScriptQuery("INSERT INTO Map_Providers VALUES (@code," + isEnabled + ",@license)");
            query.AddParameter("code", code ?? string.Empty);
            query.AddParameter("license", license);

            using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQuery(query);
            }
        }

        public override void LoadMapProviders(List<MapProvider> mapProviderList)
        {
            int count = mapProviderList.Count;

            Dictionary<string, string> paramsDictionary = new Dictionary<string, string>();
            StringBuilder queryBuilder = new StringBuilder();

            for (int i = 0; i < count; i++)
            {
                string code = mapProviderList[i].MapCode;
                byte isEnabled = Convert.ToByte(mapProviderList[i].IsEnabled);
                string license = mapProviderList[i].License;
                string codeParamIndex = "code" + i.ToString();
                string licenseParamIndex = "license" + i.ToString();
                // Dictionary.Add throws on a repeated key, but the index suffix makes every key
                // unique.
                paramsDictionary.Add(codeParamIndex, code ?? string.Empty);
                paramsDictionary.Add(licenseParamIndex, license);

                queryBuilder.Append("INSERT INTO Map_Providers VALUES (@" + codeParamIndex + "," + isEnabled + ",@" + licenseParamIndex + ")");
            }

            ScriptQuery query = new ScriptQuery(queryBuilder.ToString());

            foreach (KeyValuePair<string, string> kvp in paramsDictionary)
            {
                query.AddParameter(kvp.Key, kvp.Value);
            }

            using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Sets Status and License for the row whose Map_Code matches. When no row matches, nothing
        /// changes and no error is raised.
        /// </summary>
        public override void UpdateMapProvider(MapProvider mapProvider)
        {
            string code = mapProvider.MapCode;
            byte isEnabled = Convert.ToByte(mapProvider.IsEnabled);
            string license = mapProvider.License;

            ScriptQuery query = new ScriptQuery("UPDATE Map_Providers SET Status = " + isEnabled + ", License = @license WHERE Map_Code = @code");
            query.AddParameter("license", license);
            query.AddParameter("code", code ?? string.Empty);

            using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Returns the provider whose Map_Code matches, or null when none does. If several rows
        /// match, the last one read wins.
        /// </summary>
        public override MapProvider GetMapProvider(string mapCode)
        {
            string selectStr = "SELECT Status,License FROM Map_Providers WHERE Map_Code = @code;";

            bool isEnabled = false;
            string license = null;

            MapProvider mapProvider = null;

            SelectQuery query = new SelectQuery(selectStr);
            // A null mapCode is matched against an empty Map_Code. The returned provider, however,
            // carries the argument exactly as given, so it would hold null.
            query.AddParameter("code", mapCode ?? string.Empty);
            using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
            {
                try
                {
                    dataAgent.OpenConnection();

                    using (DbDataReader reader = dataAgent.ExecuteReader(query))
                    {
                        while (reader.Read())
                        {
                            // GetBoolean requires Status to be a bit column; a NULL License
                            // becomes null.
                            isEnabled = reader.GetBoolean(0);
                            if (!DBNull.Value.Equals(reader[1]))
                            {
                                license = reader.GetString(1);
                            }
                            mapProvider = new MapProvider(mapCode, isEnabled, license);
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    // The connection is closed here whether or not the read succeeded.
                    dataAgent.CloseConnection();
                }
            }

            return mapProvider;
        }

        /// <summary>
        /// Returns all providers, or only those whose Status is 1 when isOnlyEnable is set. An
        /// empty table gives an empty list, never null.
        /// </summary>
        public override List<MapProvider> GetMapProviders(bool isOnlyEnable)
        {
            string selectStr;
            if (isOnlyEnable)
            {
                selectStr = "SELECT Map_Code,Status,License FROM Map_Providers WHERE Status = " + 1.ToString();
            }
            else
            {
                selectStr = "SELECT Map_Code,Status,License FROM Map_Providers";
            }

            List<MapProvider> mapProviderList = new List<MapProvider>();

            SelectQuery query = new SelectQuery(selectStr);
            using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
            {
                try
                {
                    dataAgent.OpenConnection();

                    using (DbDataReader reader = dataAgent.ExecuteReader(query))
                    {
                        while (reader.Read())
                        {
                            // Map_Code is read without a DBNull check, so it is expected to hold a
                            // value; only License may be NULL.
                            string mapCode = reader.GetString(0);
                            bool isEnabled = reader.GetBoolean(1);
                            string license;
                            if (!DBNull.Value.Equals(reader[2]))
                            {
                                license = reader.GetString(2);
                            }
                            else
                            {
                                license = null;
                            }
                            MapProvider mapProvider = new MapProvider(mapCode, isEnabled, license);
                            mapProviderList.Add(mapProvider);
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    dataAgent.CloseConnection();
                }
            }

            return mapProviderList;
        }

        /// <summary>
        /// Deletes the provider rows with this code, with null treated as an empty code. Deleting a
        /// code that does not exist affects no rows and raises no error.
        /// </summary>
        public override void RemoveMapProvider(string mapCode)
        {
            ScriptQuery query = new ScriptQuery("DELETE FROM Map_Providers WHERE Map_Code = @code");
            query.AddParameter("code", mapCode ?? string.Empty);
            using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQuery(query);
            }
        }

        #endregion
    }
}
