/*
 * Provides the SQLite side of part of the server data-access layer. It clears the event log
 * tables, records tags, and deletes the database file with retries. It stores and loads users and
 * groups along with their membership links, time-of-use info, task results with attachments, and
 * diagram records. It also composes SQL WHERE fragments from event filter groups. Most methods
 * open a fresh SQLiteDataAgent on ConnectionString for their own work, so separate calls do not
 * share a transaction. InsertUser cascades into InsertUserGroups and InsertGroup into
 * InsertGroupUsers, each deleting and then reinserting Security_UsersGroups rows. The filter
 * builders share one scheme: each filter adds an " AND (...)" fragment, filters inside a group are
 * ANDed and groups are ORed, with AddCommonFiltersQuery and AddFilterQuery shared by the PQ and
 * system variants.
 */
#region

using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Filters;
using FENROBEX.PQZxml;
using FENROBEX.Security;
using FENROBEX.Server.Common.Tasks;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.Managers.Security.Data.Groups;
using FENROBEX.Server.Managers.Security.Data.Users;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Text;
using System.Threading;
using static FENROBEX.Server.DataBase.DBFramework.DataAgents.SQLiteDataAgent;

#endregion

namespace FENROBEX.Server.DataBase.ServerDAL
{
    /// <summary>
    /// The responsobility of the SQLite server DAL is to provide an interface
    /// of methods it can use to interact with an SQLite database.
    /// For example : insert, delete, select, etc. 
    /// </summary>
    public partial class PQSSQLiteServerDAL : FENROBEXServerDAL
    {
        /// <summary>
        /// Remove All Events Records
        /// </summary>
        public override void RemoveAllEventsRecords()
        {
            // Clears every row from both log tables through a single list passed to
            // ExecuteNonQuery. The list holds the Log_Data delete before the Log_Record delete,
            // and the tables themselves are left in place.
            ScriptQuery query;
            var queriesList = new List<ScriptQuery>();

            query = new ScriptQuery("DELETE FROM Log_Data");
            queriesList.Add(query);

            query = new ScriptQuery("DELETE FROM Log_Record");
            queriesList.Add(query);

            using (var dataAgent = new SQLiteDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQuery(queriesList);
            }

        }


        /// <summary>
        /// Add Tag Condfigurtion
        /// </summary>
        /// <param name="configuration">The Tag configuration</param>
        public override void AddTagConfiguration(ConfigurationParameterBase configuration)
        {
            // INSERT OR IGNORE leaves an existing row untouched when the new one conflicts with a
            // unique key, so re-adding a known tag does nothing and raises no error. The VALUES
            // list is positional, so Tags must hold the name column first and the type column
            // second. The name comes from the configuration's ToString(), so that text is what
            // identifies the tag.
            var query = new ScriptQuery("INSERT OR IGNORE INTO Tags VALUES (@confName, @confType);");
            query.AddParameter("confName", configuration.ToString());
            query.AddParameter("confType", configuration.ParameterType.ToString());

            using (var dataAgent = new SQLiteDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQuery(query);
            }
        }



        /// <summary>
        /// Deletes the contents of the server database.
        /// </summary>
        public override void DeleteServerDataBase()
        {
            // The database file path is the Data Source part of the connection string; the builder
            // parses it out of the full string.
            var connStrBuilder = new SQLiteConnectionStringBuilder(ConnectionString);

            var filePath = connStrBuilder.DataSource;

            // Starts the retry counter at zero; DeleteServer decides how many tries follow.
            DeleteServer(filePath, 0);
        }
        /// <summary>
        /// Deletes the database file, retrying by recursion after a pause whenever anything in the
        /// try block throws. Trace: a failing call with 0 raises the count to 1 and retries, and so
        /// on, until the failing call with 5 raises it to 6 and the chain stops. That is six
        /// attempts with five waits of TIME_TO_WAIT_FOR_DELETE_ATTEMPT_IN_MS. The last exception is
        /// then swallowed, and the method returns normally whether or not the file is gone.
        /// </summary>
        private void DeleteServer(string filePath, int deleteAttempts)
        {
            try
            {
                var shrinkDataAgent = new SQLiteDataAgent(ConnectionString); // Creating a DataAgent which by default will clear the connection pool while disposing
                // Pooled SQLite connections can keep the file open, so the pool is cleared before
                // File.Delete; a throw here counts as a failed attempt just like a failed delete.
                shrinkDataAgent.ClearPool();
                // File.Delete does not throw when the file is already absent, so a missing
                // database file counts as success on the first try.
                File.Delete(filePath);
            }
            catch
            {
                deleteAttempts++;

                if (deleteAttempts < 6)
                {
                    Thread.Sleep(TIME_TO_WAIT_FOR_DELETE_ATTEMPT_IN_MS);

                    DeleteServer(filePath, deleteAttempts);
                }
            }
        }

        // Security #################################################
        #region SERCURITY

        /// <summary>
        /// Adds the user into the database
        /// </summary>
        /// <param name="user">The user</param>
        public override void InsertUser(User user)
        {
            // Credentials and permissions are read up front. Permissions must be non-null because
            // GetXMLString is called on it, while a null password or salt is stored as an empty
            // string.
            var userStrGuid = user.ID.ToString();
            var userNameStr = user.Credentials.UserName;
            var permissionsStr = user.Permissions.GetXMLString();
            var passwordStr = user.Credentials.Password == null ? string.Empty : user.Credentials.Password;
            var saltStr = user.Credentials.Salt == null ? string.Empty : user.Credentials.Salt;

            // The UPDATE followed by INSERT OR IGNORE acts as an upsert keyed on ID. For an
            // existing ID the UPDATE rewrites every column and the insert is ignored; for a new ID
            // the UPDATE matches nothing and the insert adds the row. This relies on ID carrying a
            // unique constraint, otherwise the insert would add a second row.
            var query = new ScriptQuery("UPDATE Security_Users " +
                                                        "SET UserName = @userNameStr, Password = @passwordStr, Salt = @saltStr, Permissions = @permissionsStr, Mail=@mailStr, Priority = @priority " +
                                                        "WHERE ID = @idStr; " +
                                                        "INSERT OR IGNORE INTO Security_Users " +
                                                        "(ID, UserName, Password, Salt, Permissions,Mail,Priority) " +
                                                        "VALUES (@idStr,@userNameStr,@passwordStr,@saltStr,@permissionsStr,@mailStr, @priority);");
            query.AddParameter("userNameStr", userNameStr);
            query.AddParameter("passwordStr", passwordStr);
            query.AddParameter("idStr", userStrGuid);
            query.AddParameter("saltStr", saltStr);
            query.AddParameter("permissionsStr", permissionsStr);
            // Null and empty mail both become an empty string, so this method never writes NULL
            // into Mail.
            query.AddParameter("mailStr", string.IsNullOrEmpty(user.Mail) ? string.Empty : user.Mail);
            query.AddParameter("priority", user.Priority);

            using (var dataAgent = new SQLiteDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQuery(query);
            }
            // Runs after the user row is written, on its own connection. It replaces the user's
            // membership rows from user.Groups, or leaves them untouched when Groups is null.
            InsertUserGroups(user);
        }

        /// <summary>
        /// Gets the user with the given user name (case insensitive)
        /// </summary>
        /// <param name="userName">The user name</param>
        /// <param name="isUserPermissionsNeeded">Whether to load the user's permissions</param>
        /// <param name="isUserGroupsNeeded">Whether to load the user's groups</param>
        /// <param name="isGroupPermissionsNeeded">Whether to load the permissions of the user's groups</param>
        /// <returns>The user, or null if not found</returns>
        public override User GetUser(string userName, bool isUserPermissionsNeeded, bool isUserGroupsNeeded, bool isGroupPermissionsNeeded)
        {
            User user = null;

            // Matching is case-insensitive because both the column (SQLite lower) and the argument
            // (ToLower) are lowered before comparing. A null userName throws on ToLower before any
            // query runs.
            var query = new SelectQuery("SELECT * FROM Security_Users WHERE lower(UserName) = @userNameStr;");
            query.AddParameter("userNameStr", userName.ToLower());

            using (var dataAgent = new SQLiteDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                // Only the first matching row is read. Columns are taken by position 0 to 6 in the
                // order ID, UserName, Password, Salt, Permissions, Mail, Priority, the same order
                // as InsertUser's column list, so SELECT * depends on the table keeping that
                // column order.
                using (var r = dataAgent.ExecuteReader(query))
                {
                    if (r.Read())
                    {
                        // GetString on the first five columns assumes they are never NULL;
                        // InsertUser always writes strings there.
                        var idStr = r.GetString(0);
                        var userNameStr = r.GetString(1);
                        var passwordStr = r.GetString(2);
                        var saltStr = r.GetString(3);
                        var permissionsStr = r.GetString(4);

                        var mailStr = string.Empty;
                        if (!r.IsDBNull(5))
                        {
                            mailStr = r.GetString(5);
                        }

                        // A NULL Priority falls back to 10, just as a NULL Mail falls back to an
                        // empty string above.
                        var priority = 10;
                        if (!r.IsDBNull(6))
                        {
                            priority = r.GetInt32(6);
                        }

                        user = new User();
                        user.ID = System.Guid.Parse(idStr);
                        user.Credentials = new Credentials(userNameStr, passwordStr, saltStr);
                        user.Mail = mailStr;
                        user.Priority = priority;

                        // The stored permission XML is parsed only when asked for; otherwise
                        // Permissions keeps whatever a new User holds.
                        if (isUserPermissionsNeeded)
                        {
                            user.Permissions = new FENROBEX.Data.Permissions.Permission(permissionsStr);
                        }
                    }
                }
            }

            // Groups are loaded after the reader and connection are disposed, and only when a user
            // was found; isGroupPermissionsNeeded is passed straight to GetUserGroups.
            if (isUserGroupsNeeded && user != null)
            {
                user.Groups = GetUserGroups(user.ID, isGroupPermissionsNeeded);
            }

            return user;
        }

        /// <summary>
        /// Inserts new group into the database
        /// </summary>
        /// <param name="group">The group that needs to be inserted</param>
        public override void InsertGroup(Group group)
        {
            // The ID is inlined into the SQL text as its GUID string, while name, permissions and
            // priority go in as parameters.
            var guid = group.ID;
            var guidStr = guid.ToString();
            var nameStr = group.Name;
            var permissionsStr = group.Permissions.GetXMLString();

            var isGroupExist = false;

            var sql = "SELECT * FROM Security_Groups WHERE ID = '" + guidStr + "';";
            var selectQuery = new SelectQuery(sql);
            var dataAgent = new SQLiteDataAgent(ConnectionString);

            // The existence check and the write that follows share one connection and one
            // transaction.
            dataAgent.OpenConnection();
            dataAgent.BeginTransaction();

            try
            {
                // The loop only records that at least one row matched; no row contents are read.
                using (var r = dataAgent.ExecuteReader(selectQuery))
                {
                    while (r.Read())
                    {
                        isGroupExist = true;
                    }
                }
                // Picks UPDATE for a known ID and a plain INSERT for a new one; with no INSERT OR
                // IGNORE fallback here, the SELECT above is what decides between them.
                if (isGroupExist)
                {
                    sql = "UPDATE Security_Groups SET GroupName = @groupName, Permissions = @permissionsStr, Priority = @priority WHERE ID = '" + guidStr + "'";
                }
                else
                {
                    sql = "INSERT INTO Security_Groups (ID, GroupName, Permissions, Priority) VALUES ('" + guidStr + "', @groupName, @permissionsStr, @priority)";
                }
                var query = new ScriptQuery(sql);
                query.AddParameter("groupName", nameStr);
                query.AddParameter("permissionsStr", permissionsStr);
                query.AddParameter("priority", group.Priority);

                dataAgent.ExecuteNonQuery(query);
            }
            catch (System.Exception e)
            {
                // Any failure is rethrown as a plain Exception carrying only the original message
                // text.
                throw new System.Exception("Faild to insert the group. exception : " + e.Message);
            }
            finally
            {
                // Runs on success and failure alike: the transaction is committed and the
                // connection closed before any exception leaves the method.
                _ = dataAgent.CommitTransaction();
                dataAgent.CloseConnection();
            }

            // Membership rows are rewritten outside the transaction above, and only if the group
            // write did not throw.
            InsertGroupUsers(group);
        }
        /// <summary>
        /// Assigns a given user to groups in table [Security_UsersGroups]
        /// </summary>
        /// <param name="user">The user to assign</param>
        public override void InsertUserGroups(User user)
        {
            // A null user is rejected, but null Groups means no change and the existing
            // memberships stay. An empty Groups list, by contrast, deletes all of the user's
            // memberships and inserts none.
            if (user == null)
            {
                throw new System.ArgumentNullException("user");
            }

            if (user.Groups == null)
            {
                return;
            }

            var userStrGuid = user.ID.ToString();

            ScriptQuery query;

            var queriesList = new List<ScriptQuery>();

            // Deleting the user's rows first makes the stored links match user.Groups exactly
            // rather than adding to the old ones.
            query = new ScriptQuery("DELETE FROM Security_UsersGroups WHERE UserID = '" + userStrGuid + "'");
            queriesList.Add(query);

            int groupsCount = user.Groups.Count;

            // Builds one INSERT ... SELECT chained with UNION SELECT; for user U with groups G1
            // and G2 the text is INSERT INTO Security_UsersGroups SELECT 'U','G1' UNION SELECT
            // 'U','G2'. UNION drops duplicate rows, so a group listed twice is linked once. The
            // insert has no column list, so the table must hold the user ID column before the
            // group ID column.
            if (groupsCount > 0)
            {
                var sqlStr = new StringBuilder();
                sqlStr.Append("INSERT INTO Security_UsersGroups SELECT ");

                for (int i = 0; i < groupsCount; i++)
                {
                    var groupStrGuid = user.Groups[i].ID.ToString();

                    sqlStr.Append("'" + userStrGuid + "','" + groupStrGuid + "'");

                    if (i != groupsCount - 1)
                    {
                        sqlStr.Append(" UNION SELECT ");
                    }
                }

                query = new ScriptQuery(sqlStr.ToString());
                queriesList.Add(query);
            }

            try
            {
                using (var dataAgent = new SQLiteDataAgent(ConnectionString))
                {
                    // The delete and the insert are handed over together as one list in a single
                    // agent call.
                    dataAgent.ExecuteNonQuery(queriesList);
                }
            }
            catch (System.Exception e)
            {
                throw new System.Exception("Faild to insert the group. exception : " + e.Message);
            }
        }

        /// <summary>
        /// Assigns a given users in a group to the group in table [Security_UsersGroups]
        /// </summary>
        /// <param name="group">The group that holds the users to assign to</param>
        public override void InsertGroupUsers(Group group)
        {
            // Mirrors InsertUserGroups but is keyed on the group: null Users keeps the existing
            // links, while an empty list removes every link to this group.
            if (group == null)
            {
                throw new System.ArgumentNullException("group");
            }

            if (group.Users == null)
            {
                return;
            }

            var groupStrGuid = group.ID.ToString();

            ScriptQuery query;

            var queriesList = new List<ScriptQuery>();

            // Removes every membership row for this group, including links made earlier through
            // InsertUserGroups, before the current Users are added back.
            query = new ScriptQuery("DELETE FROM Security_UsersGroups WHERE GroupID = '" + groupStrGuid + "'");
            queriesList.Add(query);

            int usersCount = group.Users.Count;

            // Uses the same UNION chain as InsertUserGroups, with each pair still ordered user ID
            // then group ID; for group G with users U1 and U2 the text is INSERT INTO
            // Security_UsersGroups SELECT 'U1','G' UNION SELECT 'U2','G'.
            if (usersCount > 0)
            {
                var sqlStr = new StringBuilder();
                sqlStr.Append("INSERT INTO Security_UsersGroups SELECT ");


                for (int i = 0; i < usersCount; i++)
                {
                    var userStrGuid = group.Users[i].ID.ToString();

                    sqlStr.Append("'" + userStrGuid + "','" + groupStrGuid + "'");

                    if (i != usersCount - 1)
                    {
                        sqlStr.Append(" UNION SELECT ");
                    }
                }

                query = new ScriptQuery(sqlStr.ToString());
                queriesList.Add(query);
            }

            try
            {
                using (var dataAgent = new SQLiteDataAgent(ConnectionString))
                {
                    dataAgent.ExecuteNonQuery(queriesList);
                }
            }
            catch (System.Exception e)
            {
                throw new System.Exception("Faild to insert the group. exception : " + e.Message);
            }
        }

        #endregion

        // PQZ #########################################################
        #region PQZ

        /// <summary>
        /// Inserts or update the TOU of the PQZ
        /// </summary>
        /// <param name="guid">The id of the pqz</param>
        /// <param name="touInfoStr">The string represnets the touInfo</param>
        public override void InsertOrUpdateTOU(string guid, string touInfoStr)
        {
            // Uses the same UPDATE then INSERT OR IGNORE upsert as InsertUser, keyed on ID: an
            // existing row gets its TOUInfo replaced and a new ID gets a new row. The pattern
            // depends on ID being unique.
            var query = new ScriptQuery("UPDATE TOU SET TOUInfo = @tou WHERE ID = @id; " +
                                                        "INSERT OR IGNORE INTO TOU (ID,TOUInfo) VALUES (@id,@tou);");
            query.AddParameter("id", guid);
            query.AddParameter("tou", touInfoStr);

            using (var dataAgent = new SQLiteDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQuery(query);
            }
        }

        #endregion PQZ

        // Task Results ################################################
        #region Task Result

        /// <summary>
        /// Insert Task Result
        /// </summary>
        /// <param name="taskResult">The Task Result</param>
        /// <param name="attachments">Attachments</param>
        public override long InsertTaskResult(FENROBEXTaskResult taskResult, IEnumerable<TaskAttachment> attachments)
        {
            // Task ID, status and start/end times are inlined into the SQL as their ToString()
            // text, so stored times follow the format ToString produces. Components and result
            // parameters are serialized to XML strings.
            var guidIDStr = taskResult.TaskID.ToString();
            var resStatusStr = taskResult.ResultStatus.ToString();
            var componentsConfStr = FENROBEX.Data.Tasks.TaskXMLUtility.WriteTaskComponentsAndTags(taskResult.TaskComponentsAndTags, true);
            var taskStartStr = taskResult.TaskStart.ToString();
            var taskEndStr = taskResult.TaskEnd.ToString();
            // Single quotes are removed from the result message before storing, so the stored text
            // never contains apostrophes; a null ResultMessage throws here.
            var resultMessageStr = taskResult.ResultMessage; resultMessageStr = resultMessageStr.Replace("'", "");

            // The script ends with SELECT last_insert_rowid(), so the reader opened on the same
            // connection returns the rowid of the row just inserted.
            var sqlStr = "INSERT INTO Tasks_Results (TaskID, Result, Components_Conf, TaskStartTime, TaskEndTime, ResultMessage, AdditionalData) " +
                "VALUES ('" + guidIDStr + "','" + resStatusStr + "',@conf,'" + taskStartStr + "','" + taskEndStr + "',@resultMessage"
                + ", @additionalData);" +
                "  SELECT last_insert_rowid(); ";
            // Stays -1 if the reader returns no row; when it does return rows, the while loop
            // keeps the last value read.
            var taskResultId = -1L;

            var additionalData = PQZxmlWriter.WriteParameterAndValueContainer(taskResult.ResultParameters, false, false, null);

            var query = new ScriptQuery(sqlStr);
            query.AddParameter("conf", componentsConfStr);
            query.AddParameter("resultMessage", resultMessageStr);

            // Single quotes are stripped from the serialized result parameters as well before
            // binding.
            additionalData = additionalData.Replace("'", "");
            query.AddParameter("additionalData", additionalData);

            using (var dataAgent = new SQLiteDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                using (var r = dataAgent.ExecuteReader(query))
                {
                    while (r.Read())
                    {
                        taskResultId = r.GetInt64(0);
                    }
                }
            }

            // Attachments are written in a second step on a new connection, so a failure there
            // leaves the result row already stored. A null argument skips this step, and an empty
            // sequence builds no SQL, so nothing is written either way.
            if (attachments != null)
            {
                sqlStr = "";
                var attachParameters = new Dictionary<string, string>();
                var attachIndex = 0;

                foreach (var attach in attachments)
                {
                    var attachStr = attach.FullPath;
                    var attachType = attach.AttachedType;
                    // Related component GUIDs are joined with commas and the trailing comma is
                    // trimmed; two GUIDs A and B first build "A,B," and end as "A,B". An
                    // attachment with no components stores an empty string.
                    var components = "";
                    foreach (var guid in attach.RelatedComponents)
                    {
                        components += guid.ToString() + ",";
                    }
                    if (components.Length > 0)
                    {
                        components = components.Substring(0, components.Length - 1);
                    }
                    attachStr = attachStr.Replace("'", "");
                    components = components.Replace("'", "");
                    // Each attachment adds one INSERT whose parameter names carry its index
                    // (attachName0, attachType0, components0, then the ...1 names). This lets all
                    // the inserts sit in one script without name clashes while sharing the single
                    // @resultId.
                    sqlStr += " INSERT INTO Tasks_Results_Attach (ResultID, AttachFullName, AttachType, AttachComponentsList) VALUES (@resultId,@attachName" + attachIndex + ",@attachType" +
                        attachIndex + ",@components" + attachIndex + "); ";
                    attachParameters.Add("attachName" + attachIndex, attachStr);
                    attachParameters.Add("attachType" + attachIndex, attachType);
                    attachParameters.Add("components" + attachIndex, components);
                    attachIndex++;
                }
                if (!sqlStr.Equals(""))
                {
                    query = new ScriptQuery(sqlStr);
                    // The new result's rowid links every attachment row to its result; if the
                    // first insert returned nothing, -1 is used.
                    query.AddParameter("resultId", taskResultId.ToString());
                    foreach (var attachParameter in attachParameters)
                    {
                        query.AddParameter(attachParameter.Key, attachParameter.Value);
                    }
                    using (var dataAgent = new SQLiteDataAgent(ConnectionString))
                    {
                        dataAgent.ExecuteNonQuery(query);
                    }
                }
            }


            // Returns the result's rowid, or -1 when none was read.
            return taskResultId;
        }

        #endregion Task Result

        // Line Diagrams ################################################
        #region Line Diagrams

        /// <summary>
        /// Inserts or update the diagram image with given GUID and Name.
        /// The insert query is an "INSERT OR REPLACE INTO" that will update the diagram if already exist.
        /// </summary>
        /// <param name="guidID">The guid within the database</param>
        /// <param name="imageName">The name of the image</param>
        /// <param name="imageType">The type of teh image</param>
        /// <param name="imagePath">The path to the directory</param>
        public override void InsertOrUpdateDiagramImage(System.Guid guidID, string imageName, string imageType, string imagePath)
        {
            var guidIDstr = guidID.ToString();

            // REPLACE deletes any conflicting row and inserts a new one, so columns not listed
            // here go back to their defaults instead of keeping their old values.
            var query = new ScriptQuery("INSERT OR REPLACE INTO Line_Diagrams (ID, Name, Type, FilePath) VALUES (@id,@imageName,@imageType,@imagePath);");
            query.AddParameter("id", guidIDstr);
            query.AddParameter("imageName", imageName);
            query.AddParameter("imageType", imageType);
            query.AddParameter("imagePath", imagePath);

            using (var dataAgent = new SQLiteDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQuery(query);
            }
        }

        #endregion Diagram Images

        // Station Diagrams ################################################
        #region Station Diagrams

        /// <summary>
        /// Inserts or update the electric diagram with given GUID.
        /// The insert query is an "INSERT OR REPLACE INTO" that will update the diagram if already exist,if will use only name that exist in db,and update passed  "" name
        /// else will update type and diagram path given it's name is not "".
        /// </summary>
        /// <param name="guidID">The guid within the database</param>
        /// <param name="diagramName">The name of the image</param>
        /// <param name="diagramType">The type of the image</param>
        /// <param name="diagramPath">The path to the directory</param>
        public override void InsertOrUpdateElectricDiagram(System.Guid guidID, string diagramName, string diagramType, string diagramPath)
        {
            var guidIDstr = guidID.ToString();

            ScriptQuery query;

            // A non-empty name writes the full row. A null or empty name only updates Type and
            // FilePath of an existing row, keeping its stored name, and writes nothing when the ID
            // is not yet present.
            if (!string.IsNullOrEmpty(diagramName))
            {
                query = new ScriptQuery("INSERT OR REPLACE INTO Electric_Diagrams (ID, Name, Type, FilePath) VALUES (@id,@diagramName,@diagramType,@diagramPath);");

                // Only the insert branch refers to @diagramName, so that parameter is added only
                // there; the three shared parameters are added below for both branches.
                query.AddParameter("diagramName", diagramName);

            }
            else
            {
                query = new ScriptQuery("UPDATE Electric_Diagrams SET Type = @diagramType, FilePath = @diagramPath WHERE ID = @id;");
            }

            query.AddParameter("id", guidIDstr);
            query.AddParameter("diagramType", diagramType);
            query.AddParameter("diagramPath", diagramPath);

            using (var dataAgent = new SQLiteDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQuery(query);
            }
        }

        #endregion Station Diagrams

        // EVENTS related Functions ####################################
        #region EVENTS related Functions

        /// <summary>
        /// Builds PQ filters query
        /// </summary>
        /// <param name="eventFilterContainer">The filter container</param>
        private StringBuilder BuildPQFiltersQuery(FiltersGroupContainer eventFilterContainer)
        {
            // Builds one bracketed clause per filter group and joins the groups with OR; inside a
            // group every filter adds an " AND ..." fragment, so all of them must hold. Example:
            // group 1 with Phases 3 and Severity 2, group 2 with Class 1. The group texts become
            // "(Phases = 3 AND (Severity IN (2))) OR " and "((Class IN (1))) OR ". The result is "
            // AND ((Phases = 3 AND (Severity IN (2))) OR ((Class IN (1))))".
            var filterQuery = new StringBuilder();

            // goes through filter groups
            foreach (var filterGroup in eventFilterContainer.FilterGroups)
            {
                var specificFilterQuery = new StringBuilder();

                // Check if we have Channels filter
                var channelsFilter = filterGroup.GetFilter(FilterTypeEnum.CHANNELS) as ChannelsFilter;

                if (channelsFilter != null)
                {
                    var channelSet = channelsFilter.GetChannels();

                    // filterStr starts as null, and each channel appends a clause testing CH_a to
                    // CH_d, so every listed channel must appear in one of those four columns. For
                    // channels 1 and 2, an event matches only if both occur among them. An empty
                    // set leaves filterStr null, and appending null adds nothing.
                    string filterStr = null;

                    foreach (var ch in channelSet)
                    {
                        filterStr += " AND (CH_a =" + ch.ToString() + " OR CH_b =" + ch.ToString() + " OR CH_c =" + ch.ToString() + " OR CH_d =" + ch.ToString() + ") ";
                    }

                    _ = specificFilterQuery.Append(filterStr);
                }

                // Check if we have Deviation filter
                var deviationFilter = filterGroup.GetFilter(FilterTypeEnum.DEVIATION) as DeviationFilter;

                if (deviationFilter != null)
                {
                    var minMaxValueList = deviationFilter.MinMaxValueList;
                    var valueList = deviationFilter.ValueList;

                    var filterValuesCounter = minMaxValueList.Count + valueList.Count;

                    AddFilterQuery<float>(specificFilterQuery, "Deviation", minMaxValueList, valueList, filterValuesCounter);
                }

                // Check if we have Duration filter
                var durationFilter = filterGroup.GetFilter(FilterTypeEnum.DURATION) as DurationFilter;

                if (durationFilter != null)
                {
                    var minMaxValueList = durationFilter.MinMaxValueList;
                    var valueList = durationFilter.ValueList;

                    var filterValuesCounter = minMaxValueList.Count + valueList.Count;
                    // Durations follow the same bracket scheme as AddFilterQuery, but single
                    // values are ORed as separate "Duration = n" comparisons instead of an IN
                    // list. All values are compared as their TicksTelroLor numbers.
                    var stopper = 0;

                    // Example: a range of 10 to 20 and a single value 5 produce " AND (Duration
                    // BETWEEN 10 AND 20 OR Duration = 5)".
                    if (filterValuesCounter > 0)
                    {
                        _ = specificFilterQuery.Append(" AND (");
                    }

                    foreach (var item in minMaxValueList)
                    {
                        _ = specificFilterQuery.Append("Duration BETWEEN " + item.MinValue.TicksTelroLor.ToString() + " AND " + item.MaxValue.TicksTelroLor.ToString());
                        stopper++;

                        if (stopper < filterValuesCounter)
                        {
                            _ = specificFilterQuery.Append(" OR ");
                        }
                        else
                        {
                            _ = specificFilterQuery.Append(")");
                        }
                    }

                    foreach (var value in valueList)
                    {
                        _ = specificFilterQuery.Append("Duration = " + value.TicksTelroLor.ToString());
                        stopper++;

                        if (stopper < filterValuesCounter)
                        {
                            _ = specificFilterQuery.Append(" OR ");
                        }
                        else
                        {
                            _ = specificFilterQuery.Append(")");
                        }
                    }
                }

                // Check if we have Event Configuration ID filter
                var eventConfigIDFilter = filterGroup.GetFilter(FilterTypeEnum.EVENT_CONFIG_ID) as ConfigIDFilter;

                if (eventConfigIDFilter != null)
                {
                    var minMaxValueList = eventConfigIDFilter.MinMaxValueList;
                    var valueList = eventConfigIDFilter.ValueList;

                    var filterValuesCounter = minMaxValueList.Count + valueList.Count;

                    AddFilterQuery<int>(specificFilterQuery, "Event_Configuration_ID", minMaxValueList, valueList, filterValuesCounter);
                }

                // Check if we have Phases filter
                var phasesFilter = filterGroup.GetFilter(FilterTypeEnum.PHASES) as PhasesFilter;

                if (phasesFilter != null)
                {
                    // Phases match by exact equality of the byte value, so the event's phase byte
                    // must be identical, not just share bits.
                    var bytePhases = phasesFilter.Phases.BytePhases;

                    _ = specificFilterQuery.Append(" AND Phases = " + bytePhases.ToString());
                }

                // Check if we have User Tag filter
                var userTagFilter = filterGroup.GetFilter(FilterTypeEnum.USER_TAG) as UserTagFilter;

                if (userTagFilter != null)
                {
                    var minMaxValueList = userTagFilter.MinMaxValueList;
                    var valueList = userTagFilter.ValueList;

                    var filterValuesCounter = minMaxValueList.Count + valueList.Count;

                    AddFilterQuery<byte>(specificFilterQuery, "UserTag", minMaxValueList, valueList, filterValuesCounter);
                }

                var feederFilter = filterGroup.GetFilter(FilterTypeEnum.FEEDER) as FENROBEX.Data.Events.Filters.FeederFilter;

                if (feederFilter != null)
                {
                    var feederMinMaxRanges = feederFilter.FeedersMinMaxRanges;
                    var feederSet = feederFilter.FeedersSet;

                    var filterValuesCounter = feederMinMaxRanges.Count + feederSet.Count;

                    // The three column names, suffixed a, b and c, go to AddFeederOrNetworkFilter
                    // along with the ranges and the set; the network block below does the same
                    // with the Network_ columns.
                    string feederAcolumnName = "Feeder_a";
                    string feederBcolumnName = "Feeder_b";
                    string feederCcolumnName = "Feeder_c";

                    AddFeederOrNetworkFilter<uint>(specificFilterQuery, feederMinMaxRanges, feederSet, feederAcolumnName, feederBcolumnName, feederCcolumnName, filterValuesCounter);
                }

                var networkFilter = filterGroup.GetFilter(FilterTypeEnum.NETWORK) as FENROBEX.Data.Events.Filters.NetworkFilter;

                if (networkFilter != null)
                {
                    var networkMinMaxRanges = networkFilter.NetworkMinMaxRanges;
                    var networkSet = networkFilter.NetworkSet;

                    var filterValuesCounter = networkMinMaxRanges.Count + networkSet.Count;

                    string networkAcolumnName = "Network_a";
                    string networkBcolumnName = "Network_b";
                    string networkCcolumnName = "Network_c";

                    AddFeederOrNetworkFilter<uint>(specificFilterQuery, networkMinMaxRanges, networkSet, networkAcolumnName, networkBcolumnName, networkCcolumnName, filterValuesCounter);
                }
                // The common filters (class, severity, indices, status, generator) are appended
                // last, after the PQ-specific ones, and are ANDed into the same group.
                AddCommonFiltersQuery(specificFilterQuery, filterGroup);
                if (specificFilterQuery.Length > 0)
                {
                    // Replaces the group's leading " AND " (its first five characters) with "(",
                    // turning " AND a AND b" into "(a AND b"; this relies on every fragment
                    // starting with " AND ". Appending ") OR " then closes the group and sets up
                    // the join to the next one.
                    _ = specificFilterQuery.Replace(" AND ", "(", 0, 5);
                    _ = specificFilterQuery.Append(") OR ");
                    _ = filterQuery.Append(specificFilterQuery);
                }
            }
            if (filterQuery.Length > 0)
            {
                // Prefixes " AND (" so the result can follow an existing condition. The last four
                // characters " OR " are then replaced with ")", closing the outer bracket instead
                // of leaving a dangling OR.
                _ = filterQuery.Insert(0, " AND (");
                _ = filterQuery.Replace(" OR ", ")", (filterQuery.Length - 4), 4);
            }

            return filterQuery;
        }

        /// <summary>
        /// Builds System filters query
        /// </summary>
        /// <param name="eventFilterContainer">The event filter container</param>
        private StringBuilder BuildSystemFiltersQuery(FiltersGroupContainer eventFilterContainer)
        {
            // Uses the same grouping and bracketing as BuildPQFiltersQuery but applies only the
            // common filters, so channels, duration and other PQ-specific filters are ignored
            // here. A group holding only such filters yields no text and is dropped from the OR,
            // rather than matching everything.
            var filterQuery = new StringBuilder();

            // goes through filter groups
            foreach (var filterGroup in eventFilterContainer.FilterGroups)
            {
                var specificFilterQuery = new StringBuilder();
                AddCommonFiltersQuery(specificFilterQuery, filterGroup);
                if (specificFilterQuery.Length > 0)
                {
                    _ = specificFilterQuery.Replace(" AND ", "(", 0, 5);
                    _ = specificFilterQuery.Append(") OR ");
                    _ = filterQuery.Append(specificFilterQuery);
                }
            }

            if (filterQuery.Length > 0)
            {
                _ = filterQuery.Insert(0, " AND (");
                _ = filterQuery.Replace(" OR ", ")", (filterQuery.Length - 4), 4);
            }

            return filterQuery;
        }

        /// <summary>
        /// Adds common filters query
        /// </summary>
        /// <param name="filterQuery">The filter string</param>
        /// <param name="filterGroup">The group filters</param>
        private void AddCommonFiltersQuery(StringBuilder filterQuery, FiltersGroup filterGroup)
        {
            // Check if we have Class filter
            var classFilter = filterGroup.GetFilter(FilterTypeEnum.CLASS) as ClassFilter;

            // Each block below turns one filter type into an " AND (...)" fragment through
            // AddFilterQuery, with the type argument matching the element type of that filter's
            // lists.
            if (classFilter != null)
            {
                var minMaxValueList = classFilter.MinMaxValueList;
                var valueList = classFilter.ValueList;

                var filterValuesCounter = minMaxValueList.Count + valueList.Count;

                AddFilterQuery<ushort>(filterQuery, "Class", minMaxValueList, valueList, filterValuesCounter);
            }

            // Check if we have Severity filter
            var severityFilter = filterGroup.GetFilter(FilterTypeEnum.SEVERITY) as SeverityFilter;

            if (severityFilter != null)
            {
                var minMaxValueList = severityFilter.MinMaxValueList;
                var valueList = severityFilter.ValueList;

                var filterValuesCounter = minMaxValueList.Count + valueList.Count;

                AddFilterQuery<byte>(filterQuery, "Severity", minMaxValueList, valueList, filterValuesCounter);
            }

            // Check if we have System Index filter
            var systemIndexFilter = filterGroup.GetFilter(FilterTypeEnum.SYSTEM_INDEX) as SystemIndexFilter;

            if (systemIndexFilter != null)
            {
                var minMaxValueList = systemIndexFilter.MinMaxValueList;
                var valueList = systemIndexFilter.ValueList;

                var filterValuesCounter = minMaxValueList.Count + valueList.Count;

                // The system and device index columns are qualified as Ev_Events.ID and
                // Ev_Events.DeviceID, so the query these fragments join must include the Ev_Events
                // table under that name.
                AddFilterQuery<long>(filterQuery, "Ev_Events.ID", minMaxValueList, valueList, filterValuesCounter);
            }

            // Check if we have Device Index filter
            var deviceIndexFilter = filterGroup.GetFilter(FilterTypeEnum.DEVICE_INDEX) as DeviceIndexFilter;

            if (deviceIndexFilter != null)
            {
                var minMaxValueList = deviceIndexFilter.MinMaxValueList;
                var valueList = deviceIndexFilter.ValueList;

                var filterValuesCounter = minMaxValueList.Count + valueList.Count;

                AddFilterQuery<long>(filterQuery, "Ev_Events.DeviceID", minMaxValueList, valueList, filterValuesCounter);
            }

            // Check if we have Event Status filter
            var eventStatusFilter = filterGroup.GetFilter(FilterTypeEnum.EVENT_STATUS) as EventStatusFilter;

            if (eventStatusFilter != null)
            {
                var minMaxValueList = eventStatusFilter.MinMaxValueList;
                var valueList = eventStatusFilter.ValueList;

                var filterValuesCounter = minMaxValueList.Count + valueList.Count;

                AddFilterQuery<byte>(filterQuery, "EventStatus", minMaxValueList, valueList, filterValuesCounter);
            }

            var generatedByFilter = filterGroup.GetFilter(FilterTypeEnum.GENERATED_BY) as GeneratedByFilter;

            if (generatedByFilter != null)
            {
                var GeneratedValueList = generatedByFilter.ValueList;

                var filterValuesCounter = GeneratedValueList.Count;
                var stopper = 0;

                // Each value is quoted with its single quotes doubled, so values a and b'c give "
                // AND (GeneratedBy IN ('a','b''c'))". A null value appends nothing and so becomes
                // the empty string ''. An empty list adds no text.
                if (filterValuesCounter > 0)
                {
                    _ = filterQuery.Append(" AND (");
                    _ = filterQuery.Append("GeneratedBy IN ('");

                    foreach (var value in GeneratedValueList)
                    {
                        _ = filterQuery.Append(value?.Replace("'", "''"));

                        stopper++;

                        if (stopper < filterValuesCounter)
                        {
                            _ = filterQuery.Append("','");
                        }
                        else
                        {
                            _ = filterQuery.Append("'))");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds filter query
        /// </summary>
        /// <param name="filterQuery">The filter query string</param>
        /// <param name="filterName">The filter name</param>
        /// <param name="minMaxValueList">The min max value list</param>
        /// <param name="valueList">The value list</param>
        /// <param name="filterValuesCounter">The filter value counter</param>
        private void AddFilterQuery<T>(StringBuilder filterQuery, string filterName, List<MinMaxPair<T>> minMaxValueList, List<T> valueList, int filterValuesCounter)
        {
            // Produces " AND (", then the ranges joined with OR, then an IN list of single values,
            // then ")". A Severity range 1 to 3 with values 5 and 7 gives " AND (Severity BETWEEN
            // 1 AND 3 OR Severity IN (5,7))". Values alone give " AND (Severity IN (5,7))"; a
            // range alone gives " AND (Severity BETWEEN 1 AND 3)". filterValuesCounter must equal
            // the two list counts added together, as every caller computes it, or the brackets
            // come out unbalanced; zero appends nothing.
            var stopper = 0; // will help us to know when we reach the last filter

            if (filterValuesCounter > 0)
            {
                _ = filterQuery.Append(" AND (");
            }

            foreach (var item in minMaxValueList)
            {
                // Invariant culture keeps a decimal point for float bounds, so 0.5 is written as
                // 0.5 and never 0,5 under cultures that use a comma.
                _ = filterQuery.Append(filterName + " BETWEEN " + System.Convert.ToString(item.MinValue, System.Globalization.CultureInfo.InvariantCulture) + " AND " + System.Convert.ToString(item.MaxValue, System.Globalization.CultureInfo.InvariantCulture));
                stopper++;

                if (stopper < filterValuesCounter)
                {
                    _ = filterQuery.Append(" OR ");
                }
                else
                {
                    _ = filterQuery.Append(")");
                }
            }

            // Opens the IN list only when single values remain after the ranges; the last value's
            // "))" then closes both the IN list and the outer bracket.
            if (stopper < filterValuesCounter)
            {
                _ = filterQuery.Append(filterName + " IN (");
            }

            foreach (var item in valueList)
            {
                _ = filterQuery.Append(System.Convert.ToString(item, System.Globalization.CultureInfo.InvariantCulture));
                stopper++;

                if (stopper < filterValuesCounter)
                {
                    _ = filterQuery.Append(",");
                }
                else
                {
                    _ = filterQuery.Append("))");
                }
            }
        }

        #endregion EVENTS related Functions
    }
}
