/*
 * Stores and reads security groups, user-to-group links, TOU entries and tasks in PostgreSQL
 * tables, through a fresh PostgreSQLDataAgent built from ConnectionString in every method. Group
 * reads can expand the stored permissions string into a Permission object and load members through
 * GetGroupUsers, which calls GetUser for each linked ID; GetUserGroups calls GetGroup for each
 * linked ID in the same way. Membership writes replace every link row for one user or one group
 * with a delete followed by a single multi-row insert. Task reads turn stored text columns back
 * into enums, a Version and XML-derived objects, and pick the concrete task class from the trigger
 * type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;

using System.Data;
using System.Data.Common;
using Common.Logging;

using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;


using FENROBEX.Server.Managers.Security.Data.Users;
using FENROBEX.Server.Managers.Security.Data.Groups;

using FENROBEX.Server.Common.Tasks;

using FENROBEX.Data.Tasks;
using FENROBEX.Data.Tasks.Enums;

using FENROBEX.Data.Configurations;

using FENROBEX.Data.Permissions;
using FENROBEX.Data.Permissions.Enums;



namespace FENROBEX.Server.DataBase.ServerDAL
{
    public partial class FENROBEXPostgreSQLServerDAL : FENROBEXServerDAL
    {
        /// <summary>
        /// Upserts a group row and then rewrites its memberships. An ID lookup and the following
        /// UPDATE or INSERT share one agent and one transaction. InsertGroupUsers then runs on its
        /// own agent after this connection has been closed. The group's permissions are written as
        /// the text returned by GetXMLString, which GetGroup and GetGroups later hand back to the
        /// Permission constructor.
        /// </summary>
        public override void InsertGroup(Group group)
        {
            string ID = group.ID.ToString();
            string GroupName = group.Name; ;
            string Permissions = group.Permissions.GetXMLString();
            bool exists = false;

            // The lookup only needs to learn whether any row has this ID; the column values are
            // never read.
            string searchByIDQuers = "SELECT * FROM Security_Groups WHERE ID = '" + ID + "';";

            SelectQuery searchByIDSelectQuery = new SelectQuery(searchByIDQuers);

            PostgreSQLDataAgent searchByIDDataAgent = new PostgreSQLDataAgent(this.ConnectionString);
            searchByIDDataAgent.OpenConnection();
            searchByIDDataAgent.BeginTransaction();

            try
            {
                using (DbDataReader searchByIDReader = searchByIDDataAgent.ExecuteReader(searchByIDSelectQuery))
                {
                    while (searchByIDReader.Read())
                    {
                        exists = true;
                    }
                }

                //Form insert\update query

                if (exists)
                {   //Update
                    searchByIDQuers = "UPDATE Security_Groups SET GroupName = @groupName, Permissions = @permissionsStr, Priority = @priority WHERE ID = '" + ID + "'";
                }
                else
                {   //Insert
                    searchByIDQuers = "INSERT INTO Security_Groups (ID, GroupName, Permissions, Priority) VALUES ('" + ID + "', @groupName, @permissionsStr, @priority)";
                }

                ScriptQuery scriptQuery = new ScriptQuery(searchByIDQuers);
                scriptQuery.AddParameter("groupName", GroupName);
                scriptQuery.AddParameter("permissionsStr", Permissions);
                scriptQuery.AddParameter("priority", group.Priority);

                searchByIDDataAgent.ExecuteNonQuery(scriptQuery);

            }
            catch (Exception ex)
            {
                // Callers receive a plain Exception whose message carries the inner exception's
                // message text; the original exception is not attached.
                throw new Exception("Faild to insert the group. exception : " + ex.Message);
            }

            finally
            {
                // Ends the transaction begun before the lookup and releases the connection. A
                // finally block runs these whether the try block completed or threw.
                searchByIDDataAgent.CommitTransaction();
                searchByIDDataAgent.CloseConnection();
            }

            // Memberships are written only after the group row exists. InsertGroupUsers returns
            // without touching links when Users is null, and clears every link for this group when
            // Users is an empty list.
            this.InsertGroupUsers(group);
        }


        /// <summary>
        /// Reads one group by column position: 0 is the ID, 1 the name, 2 the permissions text and
        /// 3 the priority. Because the query is SELECT *, the table's column order must match these
        /// indexes. The method returns null when no row matches. Members are loaded only after the
        /// reader and agent have been disposed, so GetGroupUsers runs its own queries on separate
        /// agents.
        /// </summary>
        public override Group GetGroup(Guid groupID, bool isGroupPermissionsNeeded, bool isGroupUsersNeeded)
        {
            Group group = null;
            SelectQuery searchByIDSelectQuery = new SelectQuery("SELECT * FROM Security_Groups WHERE ID = '" + groupID.ToString() + "';");

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString))
            {
                dataAgent.OpenConnection();
                #region Read
                using (DbDataReader reader = dataAgent.ExecuteReader(searchByIDSelectQuery))
                {
                    // Only the first matching row is used; any further rows are ignored.
                    if (reader.Read())
                    {
                        string strID = reader.GetString(0);
                        string groupName = reader.GetString(1);
                        string permissionsStr = reader.GetString(2);

                        // A NULL priority column becomes 10. For example, a row holding NULL in
                        // column 3 yields a Group whose Priority is 10.
                        int priority = 10;
                        if (!reader.IsDBNull(3))
                            priority = reader.GetInt32(3);

                        //Read Permissions
                        Permission permissionsObj = null;
                        // The permissions text is parsed only on request; otherwise
                        // group.Permissions is set to null.
                        if (isGroupPermissionsNeeded)
                        {
                            permissionsObj = new Permission(permissionsStr);
                        }
                        //Form the Group
                        group = new Group();
                        group.ID = Guid.Parse(strID);
                        group.Name = groupName;
                        group.Permissions = permissionsObj;
                        group.Priority = priority;
                    }

                }
                #endregion
            }

            // The null check skips the members lookup when no row matched, so a missing group
            // comes back as null rather than throwing.
            if (isGroupUsersNeeded && group != null)
            {
                group.Users = this.GetGroupUsers(group.ID);
            }

            return group;
        }

        /// <summary>
        /// Reads every group with the same column mapping as GetGroup. Member loading costs one
        /// GetGroupUsers call per group, each issuing one link query plus one GetUser call per
        /// member. For example, 3 groups with 4 members each lead to 3 link queries and 12 GetUser
        /// calls.
        /// </summary>
        public override List<Group> GetGroups(bool isGroupPermissionsNeeded, bool isGroupUsersNeeded)
        {
            List<Group> groups = new List<Group>();
            SelectQuery searchByIDSelectQuery = new SelectQuery("SELECT * FROM Security_Groups");

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString))
            {
                dataAgent.OpenConnection();
                #region Read
                using (DbDataReader reader = dataAgent.ExecuteReader(searchByIDSelectQuery))
                {
                    while (reader.Read())
                    {
                        string strID = reader.GetString(0);
                        string groupName = reader.GetString(1);
                        string permissionsStr = reader.GetString(2);
                        int priority = 10;
                        if (!reader.IsDBNull(3))
                            priority = reader.GetInt32(3);

                        Group group = new Group();
                        // new Guid(string) accepts the same text formats as the Guid.Parse used in
                        // GetGroup.
                        group.ID = new Guid(strID);
                        group.Name = groupName;
                        group.Priority = priority;

                        // When permissions are not requested, Permissions is never assigned here
                        // and keeps whatever value a new Group starts with.
                        if (isGroupPermissionsNeeded)
                        {
                            group.Permissions = new Permission(permissionsStr);
                        }

                        groups.Add(group);
                    }
                }
                #endregion

            }

            // Members are fetched after the reading agent has been disposed, so each GetGroupUsers
            // call opens its own agent.
            if (isGroupUsersNeeded)
            {
                foreach (Group group in groups)
                {
                    group.Users = this.GetGroupUsers(group.ID);
                }
            }

            return groups;
        }

        /// <summary>
        /// Removes the group's link rows first and then the group row itself. The two deletes run
        /// on separate agents, one inside DeleteUsersGroupsByGroupID and one here.
        /// </summary>
        public override void DeleteGroup(Guid groupID)
        {
            this.DeleteUsersGroupsByGroupID(groupID);
            ScriptQuery searchByIDScriptQuery = new ScriptQuery("DELETE FROM Security_Groups WHERE ID = '" + groupID.ToString() + "';");

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString))
            {
                dataAgent.ExecuteNonQuery(searchByIDScriptQuery);
            }
        }

        /// <summary>
        /// Works in two phases. It first collects the linked group IDs and disposes the agent, then
        /// calls GetGroup for each ID. GetGroup is called with members off, so the returned groups
        /// carry no Users. Any link whose group row no longer exists makes GetGroup return null,
        /// and that entry is dropped from the result.
        /// </summary>
        public override List<Group> GetUserGroups(Guid userID, bool isGroupPermissionsNeeded)
        {
            List<Guid> groupIDsList = new List<Guid>();
            List<Group> groupsList = new List<Group>();

            Group group = null;

            SelectQuery selectQuery = new SelectQuery("SELECT GroupID FROM Security_UsersGroups WHERE UserID = '" + userID.ToString() + "';");


            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString))
            {
                dataAgent.OpenConnection();
                #region Read
                using (DbDataReader reader = dataAgent.ExecuteReader(selectQuery))
                {
                    // With no rows the list stays empty, so the method returns an empty list
                    // rather than null.
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            // The link column is read as text; Guid.Parse throws a FormatException
                            // on text that is not a GUID, and that exception ends the whole call.
                            Guid groupID = Guid.Parse(reader.GetString(0));
                            groupIDsList.Add(groupID);
                        }
                    }
                }
                #endregion
            }

            foreach (Guid groupID in groupIDsList)
            {
                group = this.GetGroup(groupID, isGroupPermissionsNeeded, false);
                if (group != null)
                {
                    groupsList.Add(group);
                }
            }

            return groupsList;
        }

        /// <summary>
        /// Mirrors GetUserGroups from the other side of the link table. It collects the linked user
        /// IDs, closes the agent, then loads each user with GetUser using three false flags. Users
        /// for which GetUser returns null are left out of the result.
        /// </summary>
        public override List<User> GetGroupUsers(Guid groupID)
        {
            List<Guid> userIDsList = new List<Guid>();
            List<User> usersList = new List<User>();

            User user = null;

            SelectQuery selectQuery = new SelectQuery("SELECT UserID FROM Security_UsersGroups WHERE GroupID = '" + groupID.ToString() + "';");

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString))
            {
                dataAgent.OpenConnection();
                #region Read
                using (DbDataReader reader = dataAgent.ExecuteReader(selectQuery))
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            Guid userID = Guid.Parse(reader.GetString(0));
                            userIDsList.Add(userID);
                        }
                    }
                }
                #endregion
            }

            foreach (Guid userID in userIDsList)
            {
                user = this.GetUser(userID, false, false, false);
                if (user != null)
                {
                    usersList.Add(user);
                }
            }

            return usersList;
        }

        /// <summary>
        /// Replaces every group link of one user. A null user throws ArgumentNullException. A null
        /// Groups list returns with no change to the links. An empty list runs only the delete,
        /// which leaves the user in no groups. Otherwise the delete is followed by one INSERT built
        /// from UNION SELECT rows.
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

            // The delete is placed first in the list so that the insert that follows rebuilds the
            // full set of links rather than adding to old ones.
            ScriptQuery clearUserGroupsScriptQuery = new ScriptQuery("DELETE FROM Security_UsersGroups WHERE UserID = '" + userID + "'");

            List<ScriptQuery> userGroupsScriptQueries = new List<ScriptQuery>();

            userGroupsScriptQueries.Add(clearUserGroupsScriptQuery);

            //Insert to server
            int groupsCount = user.Groups.Count;
            if (groupsCount > 0)
            {
                StringBuilder stringBuilder = new StringBuilder();
                // The INSERT has no column list, so each pair must follow the table's column
                // order, user ID first and group ID second. For two groups A and B it reads:
                // INSERT INTO Security_UsersGroups SELECT 'U','A' UNION SELECT 'U','B'. UNION
                // drops duplicate rows, so a group listed twice produces only one link.
                stringBuilder.Append("INSERT INTO Security_UsersGroups SELECT ");
                for (int i = 0; i < groupsCount; i++)
                {
                    string groupID = user.Groups[i].ID.ToString();

                    stringBuilder.Append("'" + userID + "','" + groupID + "'");

                    // The separator is added between pairs but not after the last one, so one
                    // group gives a lone SELECT with no UNION.
                    if (i != groupsCount - 1)
                        stringBuilder.Append(" UNION SELECT ");

                }
                // The variable is reused for the insert statement; the delete statement already
                // added to the list stays there.
                clearUserGroupsScriptQuery = new ScriptQuery(stringBuilder.ToString());
                userGroupsScriptQueries.Add(clearUserGroupsScriptQuery);
            }

            try
            {
                using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString))
                {
                    // Both statements are handed to the agent as one list, delete first.
                    dataAgent.ExecuteNonQuery(userGroupsScriptQueries);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Faild to insert the group. exception : " + ex.Message);
            }
        }

        /// <summary>
        /// Replaces every user link of one group, with the same null, empty and UNION rules as
        /// InsertUserGroups. Each pair is still written with the user ID before the group ID, which
        /// matches the table's column order. InsertGroup calls this method after it writes the
        /// group row.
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

            // Clearing by GroupID means that users dropped from group.Users lose their link to
            // this group once the insert has run.
            ScriptQuery clearUserGroupsScriptQuery = new ScriptQuery("DELETE FROM Security_UsersGroups WHERE GroupID = '" + groupID + "'");

            List<ScriptQuery> userGroupsScriptQueries = new List<ScriptQuery>();

            userGroupsScriptQueries.Add(clearUserGroupsScriptQuery);

            //Insert to server
            int usersCount = group.Users.Count;
            if (usersCount > 0)
            {
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.Append("INSERT INTO Security_UsersGroups SELECT ");
                for (int i = 0; i < usersCount; i++)
                {
                    string userID = group.Users[i].ID.ToString();

                    stringBuilder.Append("'" + userID + "','" + groupID + "'");

                    if (i != usersCount - 1)
                        stringBuilder.Append(" UNION SELECT ");
                }
                clearUserGroupsScriptQuery = new ScriptQuery(stringBuilder.ToString());
                userGroupsScriptQueries.Add(clearUserGroupsScriptQuery);
            }

            try
            {
                using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString))
                {
                    dataAgent.ExecuteNonQuery(userGroupsScriptQueries);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Faild to insert the group. exception : " + ex.Message);
            }
        }

        /// <summary>
        /// Deletes every link row for one user; a user with no links is left unchanged, since a
        /// DELETE that matches no rows is not an SQL error.
        /// </summary>
        public override void DeleteUsersGroupsByUserID(Guid userID)
        {
            ScriptQuery searchByIDScriptQuery = new ScriptQuery("DELETE FROM Security_UsersGroups WHERE UserID = '" + userID.ToString() + "';");

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString))
            {
                dataAgent.ExecuteNonQuery(searchByIDScriptQuery);
            }
        }

        /// <summary>
        /// Deletes every link row for one group. DeleteGroup calls this before it removes the group
        /// row itself.
        /// </summary>
        public override void DeleteUsersGroupsByGroupID(Guid groupID)
        {
            ScriptQuery searchByIDScriptQuery = new ScriptQuery("DELETE FROM Security_UsersGroups WHERE GroupID = '" + groupID.ToString() + "';");

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString))
            {
                dataAgent.ExecuteNonQuery(searchByIDScriptQuery);
            }
        }

        #region TOU

        public override void InsertOrUpdateTOU(string guid, string touInfoStr)
        {
            ScriptQuery insertorUpdateTOUScriptQuery = new ScriptQuery("UPDATE TOU SET TOUInfo = @tou WHERE ID = @id; INSERT INTO TOU (ID,TOUInfo) VALUES (@id,@tou) ON CONFLICT DO NOTHING;");
            insertorUpdateTOUScriptQuery.AddParameter("id", guid);
            insertorUpdateTOUScriptQuery.AddParameter("tou", touInfoStr);

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString))
            {
                dataAgent.ExecuteNonQuery(insertorUpdateTOUScriptQuery);
            }
        }

        /// <summary>
        /// Changes only an existing row. When no row has this ID, zero rows are updated, no row is
        /// created, and the method returns normally.
        /// </summary>
        public override void UpdateTOU(string guid, string touInfoStr)
        {
            ScriptQuery updateTOUScriptQuery = new ScriptQuery("UPDATE TOU SET TOUInfo = @tou WHERE ID = @id;");
            updateTOUScriptQuery.AddParameter("id", guid);
            updateTOUScriptQuery.AddParameter("tou", touInfoStr);

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString))
            {
                dataAgent.ExecuteNonQuery(updateTOUScriptQuery);
            }
        }

        /// <summary>
        ///Get the TOU information 
        /// </summary>
        public override string GetTOU(string guid)
        {

            string touInfoStr = null;
            ScriptQuery getTOUQuery = new ScriptQuery("SELECT TOUInfo FROM TOU WHERE ID = @id;");
            getTOUQuery.AddParameter("id", guid);

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString))
            {
                dataAgent.OpenConnection();
                using (DbDataReader reader = dataAgent.ExecuteReader(getTOUQuery))
                {
                    // At most one row is read. If nothing matches, the method returns null, so
                    // callers must handle a missing entry.
                    if (reader.Read())
                    {
                        touInfoStr = reader.GetString(0);
                    }
                }
            }

            return touInfoStr;
        }

        /// <summary>
        ///Get all TOUs
        /// </summary>

        public override Dictionary<string, string> GetAllTOU()
        {
            // The map is keyed by the ID text exactly as stored. Dictionary.Add throws an
            // ArgumentException if the query returns the same ID twice.
            Dictionary<string, string> guidToTOU = new Dictionary<string, string>();
            ScriptQuery getTOUQuery = new ScriptQuery("SELECT ID,TOUInfo FROM TOU;");

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString))
            {
                dataAgent.OpenConnection();
                using (DbDataReader reader = dataAgent.ExecuteReader(getTOUQuery))
                {
                    while (reader.Read())
                    {
                        string curGuid = reader.GetString(0);
                        string curTou = reader.GetString(1);
                        guidToTOU.Add(curGuid, curTou);
                    }
                }
            }

            return guidToTOU;
        }

        /// <summary>
        ///Delete the tou by guid. 
        /// </summary>
        public override void DeleteTOU(string guid)
        {
            // Removing an ID that does not exist affects no rows and raises no SQL error.
            ScriptQuery deleteTOUQuery = new ScriptQuery("DELETE FROM TOU WHERE ID = @id");
            deleteTOUQuery.AddParameter("id", guid);

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString))
            {
                dataAgent.ExecuteNonQuery(deleteTOUQuery);
            }
        }

        #endregion

        #region Tasks

        /// <summary>
        /// Inserts a task with no column list, so the values must follow the table's column order:
        /// ID, Name, Task_Code, Task_Version, Trigger_Type, Trigger_Conf, Components_Conf,
        /// RequiredNotifications, Task_Conf, Task_Type, Last_Status, Is_Inner_Task. GetAllTasks
        /// reads its columns back by these same positions, 0 to 11.
        /// </summary>
        public override void InsertTask(FENROBEXTask task)
        {
            string ID = task.ID.ToString();
            string Name = task.Name;
            string taskCode = task.TaskCode;
            string version = task.TaskVersion.ToString();
            string triggerType = task.TriggerType.ToString();
            string triggerConfigurationStr = task.TriggerConfiguration;
            // Components and required notifications are stored as XML text from TaskXMLUtility.
            // GetTask and GetAllTasks turn that text back into objects with the matching Read
            // methods.
            string componentConfigurationStr = TaskXMLUtility.WriteTaskComponentsAndTags(task.TaskComponentsAndTags, true);
            string requiredNotificationsXMLStr = TaskXMLUtility.WriteTaskRequiredNotifications(task.TaskRequiredNotifications, true);
            string taskConfiguration = task.TaskConfiguration;
            string taskType = task.TaskType;
            // The status is stored as the enum's name. GetAllTasks compares this text with
            // 'Deleted', and the readers turn it back into a value with Enum.TryParse.
            string taskLastTaskResult = task.LastStatus.ToString();
            bool isInnerTask = task.IsInnerTask;

            // The version, trigger type, status and ID are written into the SQL text.
            // bool.ToString gives True or False, which PostgreSQL reads as the boolean keywords
            // TRUE and FALSE because keywords are not case-sensitive.
            ScriptQuery insertScriptQuery = new ScriptQuery("INSERT INTO Tasks VALUES ('" + ID + "',@taskName,@taskCode,'" + version + "','" + triggerType
                + "', @triggerConf,@componentConf,@requiredNotificationsXML,@taskConfiguration,@taskType,'" + taskLastTaskResult + "'," + isInnerTask.ToString() + ")");
            insertScriptQuery.AddParameter("taskName", Name);
            insertScriptQuery.AddParameter("taskCode", taskCode);
            insertScriptQuery.AddParameter("taskType", taskType);
            insertScriptQuery.AddParameter("componentConf", componentConfigurationStr);
            insertScriptQuery.AddParameter("triggerConf", triggerConfigurationStr);
            insertScriptQuery.AddParameter("requiredNotificationsXML", requiredNotificationsXMLStr);
            insertScriptQuery.AddParameter("taskConfiguration", taskConfiguration);
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString))
            {
                dataAgent.ExecuteNonQuery(insertScriptQuery);
            }
        }

        /// <summary>
        /// Writes the same values as InsertTask, by column name, to the row whose ID matches. If no
        /// row matches, nothing is written and no error is raised.
        /// </summary>
        public override void UpdateTask(FENROBEXTask task)
        {
            string ID = task.ID.ToString();
            string Name = task.Name;
            string taskCode = task.TaskCode;
            string version = task.TaskVersion.ToString();
            string triggerType = task.TriggerType.ToString();
            string triggerConfigurationStr = task.TriggerConfiguration;
            string componentConfigurationStr = TaskXMLUtility.WriteTaskComponentsAndTags(task.TaskComponentsAndTags, true);
            string requiredNotificationsXMLStr = TaskXMLUtility.WriteTaskRequiredNotifications(task.TaskRequiredNotifications, true);
            string taskConfiguration = task.TaskConfiguration;
            string taskType = task.TaskType;
            string taskLastTaskResult = task.LastStatus.ToString();
            bool isInnerTask = task.IsInnerTask;

            ScriptQuery updateScriptQuery = new ScriptQuery("UPDATE Tasks SET Name = @taskName, Task_Code = @taskCode,Task_Version = '" + version + "',Trigger_Type = '" + triggerType + "', Trigger_Conf = @triggerConf, Components_Conf = @componentConf, RequiredNotifications = @requiredNotificationsXML, Task_Conf = @taskConfiguration, Task_Type = @taskType, Last_Status = '" + taskLastTaskResult + "', Is_Inner_Task = " + isInnerTask.ToString() + " WHERE ID = '" + ID + "'");
            updateScriptQuery.AddParameter("taskName", Name);
            updateScriptQuery.AddParameter("taskCode", taskCode);
            updateScriptQuery.AddParameter("taskType", taskType);
            updateScriptQuery.AddParameter("componentConf", componentConfigurationStr);
            updateScriptQuery.AddParameter("triggerConf", triggerConfigurationStr);
            updateScriptQuery.AddParameter("requiredNotificationsXML", requiredNotificationsXMLStr);
            updateScriptQuery.AddParameter("taskConfiguration", taskConfiguration);
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString))
            {
                dataAgent.ExecuteNonQuery(updateScriptQuery);
            }
        }

        /// <summary>
        /// Rebuilds one task by ID. The explicit column list makes indexes 0 to 10 follow the
        /// SELECT order, unlike GetAllTasks, where SELECT * puts the ID at index 0. The method
        /// returns null when no row matches or when the stored trigger type does not map to a task
        /// class. Malformed version text or a taskID that is not a GUID throws.
        /// </summary>
        public override FENROBEXTask GetTask(string taskID)
        {
            string selectQuery = "SELECT Name, Task_Code, Task_Version, Trigger_Type, Trigger_Conf, Components_Conf, RequiredNotifications, Task_Conf, Task_Type, Last_Status, Is_Inner_Task FROM Tasks WHERE ID = @id;";

            string taskName;
            string taskCode;
            string taskVersion;
            string taskTriggerType;
            string triggerConfiguration;
            string componentConfiguration;
            string requiredNotificationsString;
            string taskConfiguration;
            string taskType;
            string taskLastTaskResult;
            bool isInnerTask;

            FENROBEXTask task = null;
            ScriptQuery searchByIDSelectQuery = new ScriptQuery(selectQuery);
            searchByIDSelectQuery.AddParameter("id", taskID);

            new ConfigurationParameterAndValueContainer();
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString))
            {
                try
                {
                    dataAgent.OpenConnection();
                    #region Read
                    using (DbDataReader reader = dataAgent.ExecuteReader(searchByIDSelectQuery))
                    {
                        // The loop reads every matching row. If more than one row matched, the
                        // task built from the last row is the one returned.
                        while (reader.Read())
                        {
                            taskName = reader.GetString(0);
                            taskCode = reader.GetString(1);
                            taskVersion = reader.GetString(2);
                            taskTriggerType = reader.GetString(3);
                            triggerConfiguration = reader.GetString(4);

                            componentConfiguration = reader.GetString(5);

                            requiredNotificationsString = reader.GetString(6);

                            // A NULL Task_Conf becomes an empty string before it reaches the task
                            // constructor.
                            if (!reader.IsDBNull(7))
                                taskConfiguration = reader.GetString(7);
                            else
                                taskConfiguration = "";

                            taskType = reader.GetString(8);

                            taskLastTaskResult = reader.GetString(9);

                            isInnerTask = reader.GetBoolean(10);

                            Guid taskGUID = new Guid(taskID);

                            TaskTriggerType taskTriggerTypeEnum;

                            // The TryParse result is not checked. When the text fails to parse,
                            // the out value is the enum's default value, and that value then
                            // decides the switch below.
                            Enum.TryParse<TaskTriggerType>(taskTriggerType, out taskTriggerTypeEnum);

                            TaskSelectedComponentsAndTags selectedComponentsTagsObj = TaskXMLUtility.ReadTaskComponentsAndTags(componentConfiguration);
                            TaskRequiredNotifications unrequiredNotificationEvents = TaskXMLUtility.ReadTaskRequiredNotifications(requiredNotificationsString);

                            Version taskVersionObj = new Version(taskVersion);


                            // Each trigger type maps to its own task class. The scheduled class
                            // takes an extra false argument. Nothing, or any other value, leaves
                            // task as null.
                            switch (taskTriggerTypeEnum)
                            {
                                case TaskTriggerType.Event:
                                    task = new FENROBEXEventBaseTask(taskName, taskGUID, taskType, taskCode, taskVersionObj, taskConfiguration, triggerConfiguration, selectedComponentsTagsObj, unrequiredNotificationEvents, isInnerTask);
                                    break;
                                case TaskTriggerType.Scheduled:
                                    task = new FENROBEXScheduledTask(taskName, taskGUID, taskType, taskCode, taskVersionObj, taskConfiguration, triggerConfiguration, selectedComponentsTagsObj, unrequiredNotificationEvents, false, isInnerTask);
                                    break;
                                case TaskTriggerType.Immediate:
                                    task = new FENROBEXImmediateTask(taskName, taskGUID, taskType, taskCode, taskVersionObj, taskConfiguration, triggerConfiguration, selectedComponentsTagsObj, unrequiredNotificationEvents, isInnerTask);
                                    break;
                                case TaskTriggerType.Nothing:
                                default:
                                    break;
                            }

                            TaskStatus lastStatusTypeEnum;
                            // Unparseable status text leaves the TaskStatus default. The status is
                            // applied only when a task object was built.
                            Enum.TryParse<TaskStatus>(taskLastTaskResult, out lastStatusTypeEnum);

                            if (task != null)
                                task.LastStatus = lastStatusTypeEnum;
                        }
                    }
                    #endregion
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    // Closes the connection in finally, and the enclosing using block then
                    // disposes the agent.
                    dataAgent.CloseConnection();
                }
            }
            return task;
        }

        /// <summary>
        /// Returns every task, or only those whose stored status text is not Deleted. Rows are
        /// mapped by position from SELECT *, in the column order that InsertTask writes. A row that
        /// throws while being converted is skipped by the inner catch, and so is a row whose
        /// trigger type yields no task. The remaining rows are still returned. After the reader
        /// closes, LastResult is filled by one GetLastTaskResult call per task.
        /// </summary>
        public override IEnumerable<FENROBEXTask> GetAllTasks(bool includeDeleted)
        {
            string selectQuery = "SELECT * FROM Tasks";

            if (!includeDeleted)
            {
                // PostgreSQL folds unquoted identifiers to lower case, so Last_STatus names the
                // same column as Last_Status. The text 'Deleted' has to match TaskStatus.ToString
                // as written by InsertTask and UpdateTask.
                selectQuery += " WHERE Last_STatus != 'Deleted'";
            }

            string taskID;
            string taskName;
            string taskCode;
            string taskVersion;
            string taskTriggerType;
            string triggerConfiguration;
            string componentConfiguration;
            string requiredNotificationsString;
            string taskConfiguration;
            string taskType;
            bool isInnerTask;
            string taskLastTaskResult;

            FENROBEXTask task = null;
            SelectQuery searchByIDSelectQuery = new SelectQuery(selectQuery);

            List<FENROBEXTask> resultListTasks = new List<FENROBEXTask>();

            new ConfigurationParameterAndValueContainer();

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString))
            {
                try
                {
                    dataAgent.OpenConnection();
                    #region Read
                    using (DbDataReader reader = dataAgent.ExecuteReader(searchByIDSelectQuery))
                    {
                        while (reader.Read())
                        {
                            try
                            {
                                // Index 0 is the ID, since this query selects every column in
                                // table order; the other indexes are one higher than in GetTask.
                                taskID = reader.GetString(0);
                                taskName = reader.GetString(1);
                                taskCode = reader.GetString(2);
                                taskVersion = reader.GetString(3);
                                taskTriggerType = reader.GetString(4);
                                triggerConfiguration = reader.GetString(5);
                                componentConfiguration = reader.GetString(6);
                                requiredNotificationsString = reader.GetString(7);

                                // A NULL Task_Conf is turned into an empty string, as in GetTask.
                                if (!reader.IsDBNull(8))
                                    taskConfiguration = reader.GetString(8);
                                else
                                    taskConfiguration = "";

                                taskType = reader.GetString(9);

                                taskLastTaskResult = reader.GetString(10);

                                isInnerTask = reader.GetBoolean(11);

                                // new Guid throws on malformed ID text; the inner catch then drops
                                // only this row.
                                Guid taskGUID = new Guid(taskID);

                                TaskTriggerType taskTriggerTypeEnum;

                                Enum.TryParse<TaskTriggerType>(taskTriggerType, out taskTriggerTypeEnum);

                                TaskSelectedComponentsAndTags selectedComponentsTagsObj = TaskXMLUtility.ReadTaskComponentsAndTags(componentConfiguration);
                                TaskRequiredNotifications unrequiredNotificationEvents = TaskXMLUtility.ReadTaskRequiredNotifications(requiredNotificationsString);

                                Version taskVersionObj = new Version(taskVersion);

                                // task is declared outside the loop, so it is reset for each row.
                                // Without the reset, a row with no matching trigger type would
                                // keep the previous row's task and add it to the list a second
                                // time.
                                task = null;
                                switch (taskTriggerTypeEnum)
                                {
                                    case TaskTriggerType.Event:
                                        task = new FENROBEXEventBaseTask(taskName, taskGUID, taskType, taskCode, taskVersionObj, taskConfiguration, triggerConfiguration, selectedComponentsTagsObj, unrequiredNotificationEvents, isInnerTask);
                                        break;
                                    case TaskTriggerType.Scheduled:
                                        task = new FENROBEXScheduledTask(taskName, taskGUID, taskType, taskCode, taskVersionObj, taskConfiguration, triggerConfiguration, selectedComponentsTagsObj, unrequiredNotificationEvents, false, isInnerTask);
                                        break;
                                    case TaskTriggerType.Immediate:
                                        task = new FENROBEXImmediateTask(taskName, taskGUID, taskType, taskCode, taskVersionObj, taskConfiguration, triggerConfiguration, selectedComponentsTagsObj, unrequiredNotificationEvents, isInnerTask);
                                        break;
                                    case TaskTriggerType.Nothing:
                                    default:
                                        break;
                                }

                                TaskStatus lastStatusTypeEnum;
                                Enum.TryParse<TaskStatus>(taskLastTaskResult, out lastStatusTypeEnum);

                                // Rows whose trigger type maps to no class are left out of the
                                // result rather than added as null.
                                if (task == null)
                                    continue;

                                task.LastStatus = lastStatusTypeEnum;
                                resultListTasks.Add(task);
                            }
                            catch
                            {

                            }
                        }
                    }
                    #endregion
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

            // Last results are fetched only after the task reader's agent has been disposed, so
            // each GetLastTaskResult call runs separately. For example, 5 returned tasks lead to 5
            // further lookups.
            foreach (FENROBEXTask taskObj in resultListTasks)
            {
                taskObj.LastResult = GetLastTaskResult(taskObj.ID.ToString());
            }

            return resultListTasks;
        }

        #endregion
    }
}
