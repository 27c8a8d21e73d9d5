/*
 * Reads and writes users, user groups, component grants and action permissions through stored
 * procedures; each database method gets a DataAgent from NewDataAgent, opens its connection and
 * closes it in a finally block. Passwords go through Encryption.EncryptDataWithDES before they are
 * sent and through DecryptDataWithDES after they are read back, so the UserData objects returned
 * hold the decrypted form. GetUsers fills an in-memory cache keyed by user name, GetUserData
 * answers from that cache when the password matches, and every method that writes clears the cache
 * under the same lock. Stored-procedure failures are rethrown wrapped in the nested exception
 * types.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using FENROBEX.DAL.Database;
using FENROBEX.DBFramework;
using FENROBEX.DBFramework.StoredProcedures;
using FENROBEX.Logger;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Security;
using FENROBEX.Server.Common.Server;
using FENROBEX.Server.DAL.Database;
using FENROBEX.Server.DAL.DalComponents.Interfaces;

namespace FENROBEX.Server.DAL.DalComponents.Shared
{
    public class Security : DbDALComponent, ISecurity
    {
        #region Privates
        /// <summary>
        /// Only CheckPasswordSecure reads this; a password shorter than this many characters fails
        /// that check.
        /// </summary>
        public const int MIN_LENGTH_FOR_PASSWORD = 8;

        private SolsaVelLog _Log;
        /// <summary>
        /// Keyed by UserName and holding UserData whose Password is already decrypted. Only
        /// GetUsers adds entries, only GetUserData reads them, and each writing method empties the
        /// whole cache rather than updating single entries.
        /// </summary>
        private Dictionary<string, UserData> _ActiveUsersCache;
        /// <summary>
        /// Guards every access to _ActiveUsersCache, so lookups, inserts and clears from different
        /// threads don't overlap.
        /// </summary>
        private object _ActiveUsersLock;
        #endregion

        #region Exceptions
        /// <summary>
        /// Raised for failed inserts, and also by VoidUser, ModifyUserData, DeleteUserData and the
        /// inner loop of AddAction. The single-argument constructor leaves the message empty and
        /// keeps the cause as InnerException.
        /// </summary>
        public class InsertUserDataException : Exception
        {
            public InsertUserDataException(Exception ex)
                : base(string.Empty, ex)
            {
            }

            public InsertUserDataException(string msg, DataAgent.CouldNotRunStoredProcedureException ex)
                : base(msg, ex)
            {
            }
        }

        /// <summary>
        /// Raised by AddUserGroup and by the outer catch of AddAction.
        /// </summary>
        public class InsertUserGroupException : Exception
        {
            public InsertUserGroupException(Exception ex)
                : base(string.Empty, ex)
            {
            }

            public InsertUserGroupException(string msg, DataAgent.CouldNotRunStoredProcedureException ex)
                : base(msg, ex)
            {
            }
        }

        /// <summary>
        /// Raised by the read methods and also by DeleteUserComponents.
        /// </summary>
        public class GetUserDataException : Exception
        {
            public GetUserDataException(Exception ex)
                : base(string.Empty, ex)
            {
            }

            public GetUserDataException(string msg, DataAgent.CouldNotRunStoredProcedureException ex)
                : base(msg, ex)
            {
            }
        }

        /// <summary>
        /// Nothing in this class throws it; CheckPasswordSecure reports a weak password by
        /// returning false.
        /// </summary>
        public class PasswordNotStrongEnoughException : Exception
        {
            public PasswordNotStrongEnoughException(string msg)
                : base(msg)
            {}
        }
        #endregion

        /// <summary>
        /// Starts with an empty cache and its own lock object; no database call happens until a
        /// method is invoked.
        /// </summary>
        protected internal Security(DbServerDAL Parent)
            : base(Parent)
        {
            _Log = SolsaVelLog.GetDummyLogInstance();
            _ActiveUsersLock = new object();
            _ActiveUsersCache = new Dictionary<string, UserData>();
        }

        #region GetActions
        /// <summary>
        /// Get all Server Actions
        /// </summary>
        /// <returns>List of Actions</returns>
        public List<int> GetActions()
        {
            // An empty list is returned when the procedure yields no rows.
            List<int> Actions = new List<int>();

            using (DataAgent agent = NewDataAgent())
            {
                StoredProcedure SP = new StoredProcedure("Security_Actions_GET");

                agent.OpenConnection();
                try
                {
                    using (DbDataReader NextAction = agent.ExecuteReader(SP))
                    {
                        // Returning here still disposes the reader and the agent and runs the
                        // finally block, so the connection is closed on this path too.
                        if (!NextAction.HasRows)
                            return Actions;

                        while (NextAction.Read())
                        {
                            int ActionID = DataAgent.GetDataReaderValue<int>(NextAction, "ActionID");
                            Actions.Add(ActionID);
                        }
                    }
                }
                catch (DataAgent.CouldNotRunStoredProcedureException ex)
                {
                    // The failure is reported as GetUserDataException, the same type the user
                    // queries use.
                    throw new GetUserDataException(ex);
                }
                finally
                {
                    agent.CloseConnection();
                }
            }

            return Actions;
        }
        #endregion

        #region GetUserData
        /// <summary>
        /// Extract User Data from authentication parameters
        /// </summary>        
        /// <param name="username">the user name</param>
        /// <param name="password">the password</param>
        /// <returns>If user found returns user information, else returns null</returns>
        public UserData GetUserData(string username, string password)
        {
            // Empty strings are rejected the same way as null.
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
                throw new ArgumentException("User Name and Password can not be null");

            UserData UserData = null;

            // The cache is consulted first, so a hit returns without touching the database.
            lock(_ActiveUsersLock)
            {
                if (_ActiveUsersCache.TryGetValue(username, out UserData))
                {
                    // The cached password is the decrypted form, so it compares directly with the
                    // plain password the caller passed in. On a mismatch the database is still
                    // queried rather than failing at once.
                    if (UserData.Password.Equals(password))
                        return UserData;
                }
            }

            // TryGetValue may have set UserData to the cached entry even when the password did not
            // match. Resetting it keeps the no-rows path below from returning that entry.
            UserData = null;

            using (DataAgent agent = NewDataAgent())
            {
                StoredProcedure SP = new StoredProcedure("Security_UserData_GET");
                SPParameters SPParams = SP.Parameters;

                // Applies the same transform that AddUserData and ModifyUserData use before
                // storing, so the procedure receives the password in the form those methods write.
                password = Encryption.EncryptDataWithDES(password);
                SPParams.AddInputParam("UserName", 100, username);
                SPParams.AddInputParam("Password", 255, password);
                agent.OpenConnection();
                try
                {
                    using (DbDataReader NextUser = agent.ExecuteReader(SP))
                    {
                        // No matching row means the name or password did not match, and null is
                        // returned.
                        if (!NextUser.HasRows)
                            return UserData;

                        // One object takes in every row, so if the procedure returns several rows,
                        // the values from the last row win.
                        UserData = new UserData();
                        while (NextUser.Read())
                        {
                            try
                            {
                                // When the UserID value cannot be converted, the FormatException
                                // is swallowed and UserID keeps its default value.
                                int UserID = DataAgent.GetDataReaderValue<int>(NextUser, "UserID");
                                UserData.UserID = UserID;
                            }
                            catch (FormatException)
                            {

                            }
                            UserData.UserName = DataAgent.GetDataReaderValue<string>(NextUser, "UserName");
                            UserData.Password = DataAgent.GetDataReaderValue<string>(NextUser, "Password");
                            UserData.FirstName = DataAgent.GetDataReaderValue<string>(NextUser, "FirstName");
                            UserData.LastName = DataAgent.GetDataReaderValue<string>(NextUser, "LastName");
                            UserData.Email = DataAgent.GetDataReaderValue<string>(NextUser, "Email");
                            UserData.Phone = DataAgent.GetDataReaderValue<string>(NextUser, "Phone");
                            int StatusID = DataAgent.GetDataReaderValue<int>(NextUser, "Status");
                            // The status number is turned into a numeric string and parsed.
                            // Enum.Parse accepts a numeric string even when no named member has
                            // that value, so an unknown status becomes an unnamed UserStatus value
                            // instead of an error.
                            UserData.UserStatus Status = (UserData.UserStatus)Enum.Parse(typeof(UserData.UserStatus), StatusID.ToString());
                            UserData.Status = Status;
                        }
                    }

                    //Fill userdata components and actions                    
                    SP = new StoredProcedure("Security_ComponentsOfUsers_GET");
                    SPParams = SP.Parameters;
                    // UserData.Password still holds the stored, encrypted form read from the row
                    // at this point, because decryption waits until both follow-up queries have
                    // run.
                    SPParams.AddInputParam("UserName", UserData.UserName.ToString());
                    SPParams.AddInputParam("Password", UserData.Password.ToString());

                    //Get Components
                    using (DbDataReader rd = agent.ExecuteReader(SP))
                    {
                        while (rd.Read())
                        {
                            string ComponentName = DataAgent.GetDataReaderValue<string>(rd, "ComponentPhysicalName");
                            int UserGroupID = DataAgent.GetDataReaderValue<int>(rd, "UserGroupID");
                            // Maps each component's physical name to the user group that granted
                            // it.
                            UserData.AuthorizedComponents.Add(ComponentName, UserGroupID);
                        }   // loop through user data records
                    }

                    // Get actions for user
                    SP = new StoredProcedure("Security_UserActions_GET");
                    SPParams = SP.Parameters;
                    SPParams.AddInputParam("UserID", UserData.UserID);
                    SPParams.AddReturnParam();

                    using (DbDataReader rd = agent.ExecuteReader(SP))
                    {
                        // Rows are grouped by consecutive ComponentPhysicalName, so this relies on
                        // rows for one component arriving next to each other. For rows
                        // (A,1),(A,2),(B,3), A gets [1,2] and B gets [3].
                        string LastComponentName = string.Empty;
                        List<ServerOperation> Operations = null;

                        while (rd.Read())
                        {
                            string ComponentName = DataAgent.GetDataReaderValue<string>(rd, "ComponentPhysicalName");

                            if (LastComponentName != ComponentName)
                            {
                                // The empty check skips the flush on the first row, when no group
                                // has been collected yet.
                                if (!string.IsNullOrEmpty(LastComponentName))
                                    UserData.AuthorizedActions.Add(LastComponentName, Operations);

                                LastComponentName = ComponentName;
                                Operations = new List<ServerOperation>();
                            }

                            int ActionID = DataAgent.GetDataReaderValue<int>(rd, "ActionID");
                            // ActionID is an int, so the string always parses; Enum.TryParse
                            // accepts a numeric string even when no named ServerOperation has that
                            // value.
                            if ((Enum.TryParse<ServerOperation>(ActionID.ToString(), out ServerOperation sOp)))
                            {
                                Operations.Add(sOp);
                            }
                        }   // loop through user actions records

                        // The loop only flushes a group when the name changes, so the final group
                        // is added here. With no rows, nothing is added.
                        if (!string.IsNullOrEmpty(LastComponentName))
                            UserData.AuthorizedActions.Add(LastComponentName, Operations);
                    }

                    // Decrypted only after both follow-up queries have used the encrypted value,
                    // so the returned object holds the plain password. The result is not put in
                    // the cache.
                    UserData.Password = Encryption.DecryptDataWithDES(UserData.Password);                    
                }
                catch (DataAgent.CouldNotRunStoredProcedureException ex)
                {
                    throw new GetUserDataException(ex);
                }
                finally
                {
                    agent.CloseConnection();
                }
            }

            // Null when no row matched; otherwise the user with components and actions filled in.
            return UserData;
        }
        #endregion

        /// <summary>
        /// Retrieved all users that exist in the system
        /// </summary>
        /// <returns>List of all users(UserData)</returns>
        public List<UserData> GetUsers(UserData.UserStatus? status)
        {
            // Also repopulates the cache that GetUserData reads, and runs two extra queries per
            // user, so the cost grows with the number of users.
            List<UserData> users = new List<UserData>();
            using (DataAgent agent = NewDataAgent())
            {
                StoredProcedure SP = new StoredProcedure("Security_Users_GET");
                SPParameters SPParams = SP.Parameters;
                // With a null status no Status parameter is sent, and the procedure's default
                // decides which users come back; CheckIfUserNameExist relies on this with null.
                if (status != null)
                    SPParams.AddInputParam("Status", (int)status);
                agent.OpenConnection();
                try
                {
                    using (DbDataReader NextUser = agent.ExecuteReader(SP))
                    {
                        // Returns the empty list and skips the per-user queries and cache updates.
                        if (!NextUser.HasRows)
                            return users;

                        while (NextUser.Read())
                        {
                            
                            // Each row builds its own UserData, unlike GetUserData, which folds
                            // every row into one object.
                            UserData UserData = new UserData();
                            try
                            {
                                // When the UserID value cannot be converted, the user keeps the
                                // default UserID, and the later actions query is then sent with
                                // that value.
                                int UserID = DataAgent.GetDataReaderValue<int>(NextUser, "UserID");
                                UserData.UserID = UserID;
                            }
                            catch (FormatException)
                            {

                            }
                            UserData.UserName = DataAgent.GetDataReaderValue<string>(NextUser, "UserName");
                            UserData.Password = DataAgent.GetDataReaderValue<string>(NextUser, "Password");
                            UserData.FirstName = DataAgent.GetDataReaderValue<string>(NextUser, "FirstName");
                            UserData.LastName = DataAgent.GetDataReaderValue<string>(NextUser, "LastName");
                            UserData.Email = DataAgent.GetDataReaderValue<string>(NextUser, "Email");
                            UserData.Phone = DataAgent.GetDataReaderValue<string>(NextUser, "Phone");
                            int StatusID = DataAgent.GetDataReaderValue<int>(NextUser, "Status");
                            UserData.UserStatus Status = (UserData.UserStatus)Enum.Parse(typeof(UserData.UserStatus), StatusID.ToString());
                            UserData.Status = Status;
                            users.Add(UserData);

                            // Logs one Info entry per user row read.
                            _Log.Report(LogType.Info, "Retrieved user - " + UserData.UserName + " [" + UserData.UserID.ToString() + "]", "system");
                        }
                    }

                    // The first reader has been disposed before this loop starts, so each user's
                    // two follow-up queries run one after another on the same open connection.
                    foreach (UserData UserData in users)
                    {
                        //Fill userdata components and actions
                        SP = new StoredProcedure("Security_ComponentsOfUsers_GET");
                        SPParams = SP.Parameters;
                        SPParams.AddInputParam("UserName", UserData.UserName.ToString());
                        // The password is still the stored, encrypted form here; it is decrypted
                        // only further down.
                        SPParams.AddInputParam("Password", UserData.Password.ToString());

                        // Get components
                        using (DbDataReader rd = agent.ExecuteReader(SP))
                        {
                            while (rd.Read())
                            {
                                string ComponentName = DataAgent.GetDataReaderValue<string>(rd, "ComponentPhysicalName");
                                int UserGroupID = DataAgent.GetDataReaderValue<int>(rd, "UserGroupID");
                                // The indexer is used here, so a repeated component name
                                // overwrites the earlier group ID instead of failing.
                                UserData.AuthorizedComponents[ComponentName] = UserGroupID;
                            }   // loop through user data records
                        }
                        
                        // Get actions for user
                        SP = new StoredProcedure("Security_UserActions_GET");
                        SPParams = SP.Parameters;
                        SPParams.AddInputParam("UserID", UserData.UserID);
                        SPParams.AddReturnParam();
                        using (DbDataReader rd = agent.ExecuteReader(SP))
                        {
                            // Same consecutive-name grouping as in GetUserData: for rows
                            // (A,1),(A,2),(B,3), A gets [1,2] and B gets [3].
                            string LastComponentName = string.Empty;
                            List<ServerOperation> Operations = null;

                            while (rd.Read())
                            {
                                string ComponentName = DataAgent.GetDataReaderValue<string>(rd, "ComponentPhysicalName");

                                if (LastComponentName != ComponentName)
                                {
                                    if (!string.IsNullOrEmpty(LastComponentName))
                                        if (Operations != null || Operations.Count > 0)
                                            UserData.AuthorizedActions.Add(LastComponentName, Operations);

                                    LastComponentName = ComponentName;
                                    Operations = new List<ServerOperation>();
                                }

                                int ActionID = DataAgent.GetDataReaderValue<int>(rd, "ActionID");
                                if ((Enum.TryParse<ServerOperation>(ActionID.ToString(), out ServerOperation sOp)))
                                {
                                    Operations.Add(sOp);
                                }
                            }   // loop through user actions records

                            // Flushes the last group, which the loop itself never adds.
                            if (!string.IsNullOrEmpty(LastComponentName))
                                UserData.AuthorizedActions.Add(LastComponentName, Operations);
                        }

                        // From here on the object holds the decrypted password, which is the form
                        // the cache and the caller see.
                        UserData.Password = Encryption.DecryptDataWithDES(UserData.Password);
                        lock (_ActiveUsersLock)
                        {
                            // The first object cached for a name is kept; a later GetUsers call
                            // does not replace it until a write clears the cache.
                            if (!_ActiveUsersCache.ContainsKey(UserData.UserName))
                            {
                                _ActiveUsersCache.Add(UserData.UserName, UserData);
                            }

                        }
                        _Log.Report(LogType.Info, "Retrieved user - " + UserData.UserName + " [" + UserData.UserID.ToString() + "] actions and components", "system");
                    }//(UserData UserData in users)
                }
                catch (DataAgent.CouldNotRunStoredProcedureException ex)
                {
                    // Logged before wrapping, so the original stored-procedure exception reaches
                    // the log and also travels as InnerException.
                    _Log.Report(LogType.Error, "Failed to retrieve user", ex, "system");
                    throw new GetUserDataException(ex);
                }
                finally
                {
                    agent.CloseConnection();
                }
            }

            return users;
        }
        /// <summary>
        /// Delete user from database
        /// </summary>
        /// <param name="userID"></param>
        public void VoidUser(int userID)
        {
            // Clears the cache before the delete, so a later GetUserData call for this user
            // reaches the database instead of the cache.
            lock (_ActiveUsersLock)
            {
                _ActiveUsersCache.Clear();
            }

            using (DataAgent agent = NewDataAgent())
            {
                // Only the user row is targeted here; unlike DeleteUserData, no component rows are
                // removed.
                StoredProcedure SP = new StoredProcedure("Security_UserData_DELETE");
                SPParameters SPParams = SP.Parameters;
                SPParams.AddInputParam("UserID", userID);
                agent.OpenConnection();
                try
                {
                    agent.ExecuteNonQuery(SP);
                }
                catch (DataAgent.CouldNotRunStoredProcedureException ex)
                {
                    throw new InsertUserDataException(ex);
                }
                finally
                {
                    agent.CloseConnection();
                }
            }
        }

        /// <summary>
        /// Add user to the system
        /// </summary>
        /// <param name="userData">UserData object</param>
        public void AddUserData(UserData userData)
        {
            // Null is reported as NullReferenceException rather than ArgumentNullException.
            if (userData == null)
                throw new NullReferenceException("UserData cannot be null.");

            lock (_ActiveUsersLock)
            {
                // Clears the whole cache even though only one user is added; it is rebuilt on the
                // next GetUsers call.
                _ActiveUsersCache.Clear();
            }

            using (DataAgent agent = NewDataAgent())
            {
                StoredProcedure SP = new StoredProcedure("Security_UserData_INSERT");
                SPParameters SPParams = SP.Parameters;
                // This changes the caller's object, so after the call userData.Password holds the
                // transformed value, not the password that was passed in.
                userData.Password = Encryption.EncryptDataWithDES(userData.Password);
                SPParams.AddInputParam("UserName", 100, userData.UserName);
                SPParams.AddInputParam("Password", userData.Password);
                SPParams.AddInputParam("FirstName", userData.FirstName);
                SPParams.AddInputParam("LastName", userData.LastName);
                SPParams.AddInputParam("Email", userData.Email);
                SPParams.AddInputParam("Phone", 50, userData.Phone);
                // The return parameter carries the new user's ID, which the component inserts
                // below need.
                SPParams.AddReturnParam();
                agent.OpenConnection();
                // The user insert and all component inserts share one transaction, so a failed
                // component insert rolls back the user row as well.
                agent.BeginTransaction();

                try
                {
                    agent.ExecuteNonQuery(SP);
                    SPReturnParameter returnParam = SPParams.GetReturnParam();
                    // Writes the new ID back to the caller's object; this cast assumes the
                    // procedure returns an int.
                    userData.UserID = (int)returnParam.Value;

                    // Each entry pairs a component name with a user group ID and becomes one
                    // Security_ComponentsOfUsers_INSERT call.
                    foreach (KeyValuePair<string, int> pair in userData.AuthorizedComponents)
                    {
                        SP = new StoredProcedure("Security_ComponentsOfUsers_INSERT");
                        SPParams = SP.Parameters;
                        SPParams.AddInputParam("UserID", userData.UserID);
                        SPParams.AddInputParam("Component", pair.Key);
                        SPParams.AddInputParam("UserGroupID", pair.Value);
                        SPParams.AddReturnParam();
                        agent.OpenConnection();
                        try
                        {
                            agent.ExecuteNonQuery(SP);
                        }
                        catch(DataAgent.CouldNotRunStoredProcedureException ex)
                        {
                            // The rollback happens here, and the rethrown InsertUserDataException
                            // does not match the outer catch, which only handles
                            // CouldNotRunStoredProcedureException. No second rollback runs, but
                            // the outer finally still runs.
                            agent.RollbackTransaction();
                            throw new InsertUserDataException(ex);
                        }                          
                        finally
                        {
                            agent.CloseConnection();
                        }
                    }   // loop through components user is allowed to grant

                    // Reached only when the user insert and every component insert succeeded.
                    agent.CommitTransaction();
                }
                catch (DataAgent.CouldNotRunStoredProcedureException ex)
                {
                    agent.RollbackTransaction();
                    throw new InsertUserDataException(ex);
                }
                finally
                {
                    agent.CloseConnection();
                }
            }
        }

        /// <summary>
        /// Modify user in the System
        /// </summary>
        /// <param name="userData">UserData object</param>
        public AuthenticationCode ModifyUserData(UserData userData)
        {
            // Null is reported as NullReferenceException, as in AddUserData.
            if (userData == null)
                throw new NullReferenceException("UserData cannot be null.");

            lock (_ActiveUsersLock)
            {
                _ActiveUsersCache.Clear();
            }

            using (DataAgent agent = NewDataAgent())
            {
                StoredProcedure SP = new StoredProcedure("Security_UserData_UPDATE");
                SPParameters SPParams = SP.Parameters;
                // Expects userData.Password in plain form, as GetUserData and GetUsers return it;
                // the object is left holding the transformed value after the call.
                userData.Password = Encryption.EncryptDataWithDES(userData.Password);
                SPParams.AddInputParam("UserID", userData.UserID);
                SPParams.AddInputParam("UserName", 100, userData.UserName);
                SPParams.AddInputParam("Password", userData.Password);

                // FirstName and LastName are sent only when non-empty, with the string length as
                // the parameter size, so "Dana" is sent as size 4. When they are omitted, the
                // procedure's own defaults decide what is stored.
                if (!string.IsNullOrEmpty(userData.FirstName))
                    SPParams.AddInputParam("FirstName", userData.FirstName.Length, userData.FirstName);

                if (!string.IsNullOrEmpty(userData.LastName))
                    SPParams.AddInputParam("LastName", userData.LastName.Length, userData.LastName);

                SPParams.AddInputParam("Email", userData.Email);
                SPParams.AddInputParam("Phone", 50, userData.Phone);

                agent.OpenConnection();
                try
                {
                    agent.ExecuteNonQuery(SP);
                }
                catch (DataAgent.CouldNotRunStoredProcedureException ex)
                {
                    throw new InsertUserDataException(ex);
                }
                finally
                {
                    agent.CloseConnection();
                }
            }

            // Always OK when the call returns; a database failure throws InsertUserDataException
            // instead of returning a different code.
            return AuthenticationCode.OK;
        }

        #region AddUserGroup
        /// <summary>
        /// Add new UserGroup to the system
        /// </summary>
        /// <param name="userGroupName">UserGroupName</param>
        public void AddUserGroup(string userGroupName, string userGroupDesc)
        {
            // An empty name is rejected too, but with NullReferenceException.
            if(string.IsNullOrEmpty(userGroupName))
                throw new NullReferenceException("UserGroupName cannot be null.");

            lock (_ActiveUsersLock)
            {
                _ActiveUsersCache.Clear();
            }

            using (DataAgent agent = NewDataAgent())
            {
                StoredProcedure SP = new StoredProcedure("Security_UserGroups_INSERT");
                SPParameters SPParams = SP.Parameters;
                SPParams.AddInputParam("UserGroupName", userGroupName);
                // The description is optional; when it is null or empty the parameter is left out
                // and the procedure's default applies.
                if (!string.IsNullOrEmpty(userGroupDesc)) { SPParams.AddInputParam("UserGroupDesc", userGroupDesc); }
                agent.OpenConnection();
                try
                {
                    agent.ExecuteNonQuery(SP);
                }
                catch (DataAgent.CouldNotRunStoredProcedureException exc)
                {
                    throw new InsertUserGroupException(exc);
                }
                finally
                {
                    agent.CloseConnection();
                }
            }

            return;
        }
        #endregion

        #region GetUserGroups
        /// <summary>
        /// Get all existing user groups id and name
        /// </summary>        
        /// <returns> Dictionary of (KEY=int)GroupID,(VALUE=string)GroupName</returns>
        public Dictionary<int, string> GetUserGroups()
        {
            Dictionary<int, string> groups = new Dictionary<int, string>();

            using (DataAgent agent = NewDataAgent())
            {
                StoredProcedure SP = new StoredProcedure("Security_UserGroups_GET");
                agent.OpenConnection();
                try
                {
                    using (DbDataReader reader = agent.ExecuteReader(SP))
                    {
                        if (!reader.HasRows)
                            return groups;

                        while(reader.Read())
                        {                            
                            int userGroupID = DataAgent.GetDataReaderValue<int>(reader, "UserGroupID");
                            string userGroupName = DataAgent.GetDataReaderValue<string>(reader, "UserGroupName");
                            string userGroupDesc = DataAgent.GetDataReaderValue<string>(reader, "UserGroupDesc");
                            // Name and description are joined into one value with a colon; group 3
                            // named "Admins" with description "Full access" becomes {3:
                            // "Admins:Full access"}. A null description gives "Admins:", because
                            // string concatenation treats null as empty.
                            groups.Add(userGroupID, userGroupName + ":" + userGroupDesc);
                        }
                    }
                }
                catch (DataAgent.CouldNotRunStoredProcedureException ex)
                {
                    throw new GetUserDataException(ex);
                }
                finally
                {
                    agent.CloseConnection();
                }
            }

            return groups;
        }
        #endregion      
        
        #region AddAction
        /// <summary>
        /// Add actions to the user group
        /// </summary>
        /// <param name="actionIDs">UserGroup Id</param>
        /// <param name="groupID"></param>
        public void AddAction(List<ServerOperation> actionIDs, int groupID)
        {
            // A null list fails here with NullReferenceException from the Count access; an empty
            // list fails with the explicit message.
            if (actionIDs.Count == 0)
                throw new NullReferenceException("actionIDs are empty.");
            // Group IDs below 1 are refused before any database work or cache clearing.
            if (groupID < 1)
                throw new ArgumentException("groupID cannot be less then 1.");

            lock (_ActiveUsersLock)
            {
                _ActiveUsersCache.Clear();
            }

            using (DataAgent agent = NewDataAgent())
            {
                StoredProcedure SP = new StoredProcedure("Security_Actions_INSERT");
                SPParameters SPParams = SP.Parameters;

                var actionIDsInt = new List<int>();
                // Converts the enum values to their underlying ints so they can be sent as one
                // comma-separated string.
                foreach(var op in actionIDs)
                {
                    actionIDsInt.Add((int)op);
                }
                // All action IDs go to Security_Actions_INSERT in a single call, joined by
                // StringUtils.CollectionToString with a comma separator.
                SPParams.AddInputParam("ActionIDs", StringUtils.CollectionToString(actionIDsInt, ","));
                agent.OpenConnection();
                // The actions insert and every group link share one transaction, so a failed link
                // also undoes the actions insert.
                agent.BeginTransaction();

                try
                {
                    agent.ExecuteNonQuery(SP);
                    
                    // adding action refrences for new user group 
                    foreach (ServerOperation action in actionIDs)
                    {
                        // converting the serveroperation enum to int
                        int actionID = (int) action;

                        // Each action is linked to groupID by its own procedure call.
                        SP = new StoredProcedure("Security_ActionOfGroup_INSERT");
                        SPParams = SP.Parameters;
                        SPParams.AddInputParam("ActionID", actionID);
                        SPParams.AddInputParam("UserGroupID", groupID);
                        SPParams.AddReturnParam();
                        agent.OpenConnection();
                        try
                        {
                            agent.ExecuteNonQuery(SP);
                        }
                        catch (DataAgent.CouldNotRunStoredProcedureException ex)
                        {
                            // The rollback happens here; the rethrown InsertUserDataException
                            // passes by the outer catch, so the caller sees
                            // InsertUserDataException rather than InsertUserGroupException.
                            agent.RollbackTransaction();
                            throw new InsertUserDataException(ex);
                        }
                        finally
                        {
                            agent.CloseConnection();
                        }
                    }   // loop through actionIDs to authenciate operations
                    agent.CommitTransaction();
                }
                catch (DataAgent.CouldNotRunStoredProcedureException ex)
                {
                    agent.RollbackTransaction();
                    // Only a failure of the first Security_Actions_INSERT call reaches this catch.
                    throw new InsertUserGroupException(ex);
                }
                finally
                {
                    agent.CloseConnection();
                }
            }

            return;
        }
        #endregion

        /// <summary>
        /// Remove user components
        /// </summary>
        /// <param name="userData">UserData which components will be removed</param>
        /// <param name="componentsToRemove">Components paths.</param>
        public void DeleteUserComponents(UserData userData, List<string> componentsToRemove)
        {
            if (userData == null)
                throw new NullReferenceException("UserData cannot be null.");

            // The cache is cleared even when nothing ends up deleted, for example when the list is
            // empty.
            lock (_ActiveUsersLock)
            {
                _ActiveUsersCache.Clear();
            }

            using (DataAgent agent = NewDataAgent())
            {
                // One StoredProcedure object is reused for every component, which is why each
                // iteration clears its parameters before adding new ones.
                StoredProcedure SP = new StoredProcedure("Security_ComponentsOfUsers_DELETE");
                // A null list removes every component the userData object currently lists; an
                // empty list removes nothing.
                if (componentsToRemove == null)
                {
                    foreach (string componentName in userData.AuthorizedComponents.Keys)
                    {
                        SPParameters SPParams = SP.Parameters;
                        SPParams.Clear();
                        SPParams.AddInputParam("UserID", userData.UserID);                        
                        // This branch sends the name as "Component", while the explicit-list
                        // branch below sends "ComponentPhysicalName".
                        SPParams.AddInputParam("Component", 255, componentName);
                        agent.OpenConnection();
                        try
                        {
                            // Run as a reader whose result is not read. No transaction is used, so
                            // each deletion stands on its own and a failure leaves earlier ones in
                            // place.
                            agent.ExecuteReader(SP);
                        }
                        catch (DataAgent.CouldNotRunStoredProcedureException ex)
                        {
                            // A failed delete is reported as GetUserDataException.
                            throw new GetUserDataException(ex);
                        }
                        finally
                        {
                            agent.CloseConnection();
                        }
                    }// loop through user data records
                }
                else
                {
                    foreach (string component in componentsToRemove)
                    {
                        SPParameters SPParams = SP.Parameters;
                        SPParams.Clear();
                        SPParams.AddInputParam("UserID", userData.UserID);
                        SPParams.AddInputParam("ComponentPhysicalName", 255, component);
                        agent.OpenConnection();
                        try
                        {
                            agent.ExecuteReader(SP);
                        }
                        catch (DataAgent.CouldNotRunStoredProcedureException ex)
                        {
                            throw new GetUserDataException(ex);
                        }
                        finally
                        {
                            agent.CloseConnection();
                        }
                    }// loop through user data records
                }
            }
        }

        /// <summary>
        /// Add user components
        /// </summary>
        /// <param name="userData">UserData which components will be added</param>
        /// <param name="components">Map between component name and user group ID.</param>
        public void AddUserComponents(UserData userData, Dictionary<string, int> components)
        {
            if (userData == null)
                throw new NullReferenceException("UserData cannot be null.");

            lock (_ActiveUsersLock)
            {
                _ActiveUsersCache.Clear();
            }

            using (DataAgent agent = NewDataAgent())
            {
                StoredProcedure SP = new StoredProcedure("Security_ComponentsOfUsers_INSERT");

                // A null dictionary throws NullReferenceException here, after the cache has
                // already been cleared.
                foreach (KeyValuePair<string, int> pair in components)
                {
                    // The same StoredProcedure object is reused, so the previous iteration's
                    // parameters are cleared first.
                    SP.Parameters.Clear();
                    SPParameters SPParams = SP.Parameters;
                    SPParams.AddInputParam("UserID", userData.UserID);
                    SPParams.AddInputParam("Component", pair.Key);
                    SPParams.AddInputParam("UserGroupID", pair.Value);
                    SPParams.AddReturnParam();
                    agent.OpenConnection();
                    try
                    {
                        // No transaction is used; if one insert fails, the components inserted
                        // before it stay.
                        agent.ExecuteNonQuery(SP);
                    }
                    catch (DataAgent.CouldNotRunStoredProcedureException ex)
                    {
                        throw new InsertUserDataException(ex);
                    }
                    finally
                    {
                        agent.CloseConnection();
                    }
                }   // loop through components user is allowed to grant
            }
        }

        #region CheckPasswordSecure
        /// <summary>
        /// Check group of constraints on the password, if the constraints were met,
        /// return true, otherwise return false
        /// </summary>
        /// <param name="Password">the password</param>
        /// <returns></returns>
        public static bool CheckPasswordSecure(string Password)
        {
            bool retVal = true;

            // Length is the only rule checked: "abcdefgh" (8 characters) passes and "abcdefg" (7)
            // fails. A null password throws NullReferenceException.
            if (Password.Length < MIN_LENGTH_FOR_PASSWORD)
                return false;

            return retVal;
        }
        #endregion 

        #region DeleteUserData
        /// <summary>
        /// Remove user
        /// </summary>
        /// <param name="UserData">a UserData object</param>
        public void DeleteUserData(UserData userData)
        {
            // A null user is ignored silently, unlike the other write methods, which throw.
            if (userData == null)
                return;

            lock (_ActiveUsersLock)
            {
                _ActiveUsersCache.Clear();
            }

            using (DataAgent agent = NewDataAgent())
            {
                StoredProcedure SP = new StoredProcedure("Security_UserData_DELETE");
                SPParameters SPParams = SP.Parameters;
                SPParams.AddInputParam("UserID", userData.UserID);
                agent.OpenConnection();
                // The user delete and the component deletes share one transaction, so a failed
                // component delete also undoes the user delete.
                agent.BeginTransaction();

                try
                {
                    agent.ExecuteNonQuery(SP);

                    // Only the components listed on the passed object are deleted, so component
                    // rows missing from userData.AuthorizedComponents are left in place.
                    foreach (KeyValuePair<string, int> pair in userData.AuthorizedComponents)
                    {
                        SP = new StoredProcedure("Security_ComponentsOfUsers_DELETE");
                        SPParams = SP.Parameters;
                        SPParams.AddInputParam("UserID", userData.UserID);
                        SPParams.AddInputParam("Component", 255, pair.Key);
                        agent.OpenConnection();
                        try
                        {
                            agent.ExecuteNonQuery(SP);
                        }
                        catch (DataAgent.CouldNotRunStoredProcedureException ex)
                        {
                            // The rollback happens here; the InsertUserDataException it raises
                            // does not match the outer catch, so no second rollback runs.
                            agent.RollbackTransaction();
                            throw new InsertUserDataException(ex);
                        }
                        finally
                        {
                            agent.CloseConnection();
                        }
                    }   // loop through components user is allowed to grant

                    agent.CommitTransaction();
                }
                catch (DataAgent.CouldNotRunStoredProcedureException ex)
                {
                    agent.RollbackTransaction();
                    throw new InsertUserDataException(ex);
                }
                finally
                {
                    agent.CloseConnection();
                }
            }
        }
        #endregion

        /// <summary>
        /// Loads every user through GetUsers(null), which runs two extra queries per user and
        /// refills the cache, and then scans the list in memory.
        /// </summary>
        public bool CheckIfUserNameExist(string UserName)
        {
            List<UserData> users = GetUsers(null);

            foreach (UserData user in users)
            {
                // Deleted users are skipped, and the name match is exact and case-sensitive; the
                // first non-deleted match decides the result.
                if (user.Status != UserData.UserStatus.Deleted && user.UserName.Equals(UserName))
                {
                    if (user.Status == UserData.UserStatus.Inactive)
                        return true;
                    else 
                        return false;
                }
            }

            return false;
        }
    }
}
