/*
 * Authenticates and authorizes server users through one shared instance that keeps an in-memory
 * cache of logged-in users, keyed by user ID, with the time each entry was loaded; one lock object
 * guards both maps. ValidateUser and AuthorizeAction call GetUser, which calls GetUserData.
 * GetUserData tries the cache first, then the built-in admin account checked against
 * configuration, and then either the local DAL (when this server is the active security server) or
 * a proxy to the primary security server. User, group and action management follows the same
 * split: the DAL is used locally, and otherwise the request is forwarded through a new proxy. The
 * DAL, Logger, ServerPhysicalName, component tree and component collection must be assigned before
 * use, because the constructor leaves them null and nearly every member reads configuration
 * through the DAL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using FENROBEX.Server.Common.Security;
using FENROBEX.Server.Common.Server;
using FENROBEX.Server.Common.SolsaVel;
using FENROBEX.Server.Common.DataStructures;
using FENROBEX.SolsaVel;
using FENROBEX.Logger;
using FENROBEX.Server.DAL;
using FENROBEX.Server.Common.Proxy;
using FENROBEX.Server.Common.Configuration;
using Exceptions = FENROBEX.Server.Common.Security.Exceptions;

namespace FENROBEX.Security
{
    /// <summary>
    /// Single shared instance, reached through Instance, because the constructor is private. Its
    /// cache maps stay alive for the life of the process, so entries written by one caller are seen
    /// by every later caller until they expire or are cleared.
    /// </summary>
    public class Authenticator : IAuthenticator
    {
        /// <summary>
        /// Cache key used for the admin entry that GetUserData builds when the admin name and
        /// configured password match. It is never read from the database.
        /// </summary>
        private const Int32 ADMIN_ID = 1;
        private const Int32 SYSTEM_ID = 0;
        /// <summary>
        /// Reserved name. GetUserData checks it before any DAL or proxy lookup, AddUserData refuses
        /// it, UpdateAdminPassword requires it, and it is sent as RemoteAdminUsername on forwarded
        /// logins.
        /// </summary>
        public const string DEFAULT_ADMIN_USERNAME = "admin";
        /// <summary>
        /// Created eagerly when the type is first used. All collaborators are still null at that
        /// point, so the DAL and Logger setters have to run before any authentication call.
        /// </summary>
        private static readonly Authenticator instance = new Authenticator();
        /// <summary>
        ///  Max valid period for an active user without loading it from the database again.
        /// </summary>
        private readonly TimeSpan MAX_VALID_TIME_OF_ACTIVE_USER = TimeSpan.FromMinutes(3);

        /// <summary>
        /// Only the two cache maps are created here. Everything else is injected later through
        /// properties and setter methods.
        /// </summary>
        private Authenticator()
        {
            // A cache hit in ValidateActiveUser needs an entry for the ID in both this map and the
            // load-time map, so writers that fill only one of them produce entries that count as
            // not active.
            _ActiveUsersCache = new Dictionary<int, UserData>();
            _ActiveUsersLoadTime = new Dictionary<int, DateTime>();
            _DAL = null;
            _Configuration = null;
            _ComponentsTree = null;
            _Components = null;
            _Logger = null;
        }

        /// <summary>
        /// Authenticates the system and return an AuthenticationCode.
        /// </summary>
        /// <param name="userCredentials">An instance of the UserCredentials class</param>
        /// <returns>AuthenticationCode</returns>
        public AuthenticationCode ValidateUser(Credentials userCredentials, out int? userID)
        {
            UserData User = null;

            // Cleared first so that every failure return leaves the caller with no ID. It is only
            // assigned after a non-deleted user has been obtained.
            userID = null;

            string username = userCredentials.Username;
            string password = userCredentials.Password;
            string serverPhysicalName = userCredentials.ServerPhysicalName;

            try
            {
                //GetUserData
                User = GetUser(userCredentials);

                // GetUser can report OK and still return null. Example: the admin ID is already
                // cached with an older password and the configured admin password has changed.
                // FindUser then misses, GetUserData skips building a new entry and returns OK with
                // a null user, and this branch turns that into LoginError.
                if (User == null)
                {
                    Logger.Report(LogType.Info, "Login failed", SolsaVelLog.TagList(LogTag.Security), userCredentials.Username);
                    return AuthenticationCode.LoginError;
                }
                else if (User.Status == UserData.UserStatus.Deleted)
                {
                    Logger.Report(LogType.Info, "Login failed. This user is deleted.", SolsaVelLog.TagList(LogTag.Security), User.UserName);
                    return AuthenticationCode.UserDeleted;
                }

                userID = User.UserID;
                // Only credentials addressed to this server's own physical name are cached here.
                // Lookups served on behalf of another server are returned but not stored. This
                // write refreshes the user data but not its load time, so the expiry window stays
                // as GetUserData last set it.
                if (serverPhysicalName == _ServerPhysicalName)
                {
                    //Cache
                    lock (_ActiveUsersLock)
                    {
                        // The success message is logged only when the ID is first added, so
                        // repeated validations of the same logged-in user do not log again.
                        if (!_ActiveUsersCache.ContainsKey(userID.Value))
                        {
                            Logger.Report(LogType.Info, "Login successful.", SolsaVelLog.TagList(LogTag.Security), User.UserName);
                        }

                        _ActiveUsersCache[userID.Value] = User;
                    }
                }

                return AuthenticationCode.OK;
            }
            catch (Exceptions.AuthenticatorLoginException)
            {
                Logger.Report(LogType.Info, "Login failed.", SolsaVelLog.TagList(LogTag.Security), "system");
                return AuthenticationCode.LoginError;
            }
            catch (Exceptions.AuthenticatorAuthorizationException)
            {
                Logger.Report(LogType.Info, "Login failed. This user is not authorized.", SolsaVelLog.TagList(LogTag.Security), User.UserName);
                return AuthenticationCode.AuthorizationError;
            }
            catch (Exceptions.AuthenticatorNetworkException)
            {
                Logger.Report(LogType.Info, "Login failed, due to a network error.", SolsaVelLog.TagList(LogTag.Security), User.UserName);
                return AuthenticationCode.NetworkError;
            }
            catch (Exceptions.AuthenticatorDatabaseException)
            {
                Logger.Report(LogType.Info, "Login failed, due to a database error.", SolsaVelLog.TagList(LogTag.Security), User.UserName);
                return AuthenticationCode.DatabaseError;
            }
            catch (Exceptions.AuthenticatorUserNotExistException)
            {
                Logger.Report(LogType.Info, "Login failed. The user " + User.UserName + " does not exist.", SolsaVelLog.TagList(LogTag.Security), "system");
                return AuthenticationCode.UserNotExists;
            }
            catch (Exceptions.AuthenticatorPasswordIncorrectException)
            {
                Logger.Report(LogType.Info, "Login failed, due to an incorrect password entered.", SolsaVelLog.TagList(LogTag.Security), User.UserName);
                return AuthenticationCode.PasswordIncorrect;
            }
            catch (Exceptions.AuthenticatorUserDeletedException)
            {
                Logger.Report(LogType.Info, "Login failed. This user is deleted.", SolsaVelLog.TagList(LogTag.Security), User.UserName);
                return AuthenticationCode.UserDeleted;
            }
        }
        /// <summary>
        /// Returns a code plus the user through the out parameter. The order is: a fresh cache hit;
        /// then the admin name, which never reaches the DAL or proxy; then a local DAL query on the
        /// active security server, or a forwarded proxy call on any other server. A successful
        /// local or remote load refreshes the cache entry and its load time.
        /// </summary>
        private AuthenticationCode GetUserData(Credentials userCredentials, out UserData User)
        {
            User = null;

            string username = userCredentials.Username;
            string password = userCredentials.Password;
            string serverPhysicalName = userCredentials.ServerPhysicalName;

            // Linear search of cached entries matching both username and password. It ignores
            // expiry, so the result is checked by ValidateActiveUser next.
            User = FindUser(username, password);   //Check ActiveUsers cache, if needed, diable cache
            if (User != null)
            {
                if (ValidateActiveUser(User))
                {
                    return AuthenticationCode.OK;
                }
                else
                {
                    // A stale or deleted entry is evicted so that the lookups below load fresh
                    // data and stamp a new load time.
                    ClearActiveUserCache(User);  //also accounts if User == null
                }
            }
            
            // If no user found and username is admin then check for default admin account
            // This section is only for default admin account
            if (username == DEFAULT_ADMIN_USERNAME)
            {
                // Read on every admin login, so a password changed through UpdateAdminPassword
                // applies to the next attempt without a restart.
                string admin_Password = _DAL.Configuration.GetConfiguration<string>(ConfigParams.SECURITY_ADMIN_PASSWORD);

                //support for no encryption
                if (password == admin_Password)
                {
                    lock (_ActiveUsersLock)
                    {
                        // The entry is built only when no entry exists for ADMIN_ID. If one
                        // exists, OK is returned with User left as FindUser's result, which can be
                        // null.
                        if (!_ActiveUsersCache.ContainsKey(ADMIN_ID))   //Avoid NullReference to user data
                        {
                            User = new UserData();
                            User.UserName = DEFAULT_ADMIN_USERNAME;
                            User.Type = UserTypes.Admin;
                            User.UserID = ADMIN_ID;
                            // The supplied password is stored in the entry so that FindUser
                            // matches the next login with the same credentials and the cache path
                            // is taken.
                            User.Password = password;


                            _ActiveUsersCache[User.UserID] = User;
                            // Stamping the load time starts the three-minute validity window that
                            // ValidateActiveUser checks.
                            _ActiveUsersLoadTime[User.UserID] = DateTime.UtcNow;
                            Logger.Report(LogType.Info, "Login successful.", SolsaVelLog.TagList(LogTag.Security), User.UserName);
                        }
                    }
                    return AuthenticationCode.OK;
                }
                else
                {
                    try
                    {
                        //support for simple encryption (only for backwards compatibilty)
                        string EncryptedPassword = admin_Password;
                        // Decrypts the configured value and compares it with the supplied
                        // password. Any exception from decryption is swallowed by the empty catch
                        // and the method falls through to LoginError.
                        string oldPassword = Server.Common.Security.Encryption.DecryptDataWithDES(EncryptedPassword);
                        if (oldPassword == password)
                        {
                            lock (_ActiveUsersLock)
                            {
                                if (!_ActiveUsersCache.ContainsKey(ADMIN_ID))   //Avoid NullReference to user data
                                {
                                    User = new UserData();
                                    User.UserName = DEFAULT_ADMIN_USERNAME;
                                    User.Type = UserTypes.Admin;
                                    User.UserID = ADMIN_ID;
                                    User.Password = password;


                                    _ActiveUsersCache[User.UserID] = User;
                                    _ActiveUsersLoadTime[User.UserID] = DateTime.UtcNow;
                                    Logger.Report(LogType.Info, "Login successful.", SolsaVelLog.TagList(LogTag.Security), User.UserName);
                                }
                            }
                            return AuthenticationCode.OK;
                        }
                    }
                    catch { }

                    // Reached when neither the plain nor the decrypted admin password matches.
                    return AuthenticationCode.LoginError;
                }
            }
            else
            {

                #region Local Reading
                // This server owns the user table, so credentials are checked against the local
                // DAL.
                if (IsActiveSecurityServer)
                {
                    if (_DAL == null)
                    {
                        Logger.Report(LogType.Error, "The security module is missing the DAL component.", new List<LogTag>() { LogTag.Security, LogTag.Database }, "system");
                        throw new NullReferenceException("DAL cannot be null.");
                    }
                    //find user in the user table
                    //Match credentials, by QUERY
                    try
                    {
                        #region Is this a remote server
                        // A request forwarded by another server carries the admin name and that
                        // server's RemoteAdminPassword. It is accepted only if the value equals
                        // this server's AdminPassword, so those two settings must hold the same
                        // value on both servers.
                        if (userCredentials.CredentialsCameFromRemoteServer)
                        {
                            if (DEFAULT_ADMIN_USERNAME != userCredentials.RemoteAdminUsername || AdminPassword != userCredentials.RemoteAdminPassword)
                            {
                                Logger.Report(LogType.Info, "Login failed due to incorrect admin credentials.", new List<LogTag>() { LogTag.Security }, "system");
                                return AuthenticationCode.LoginError;
                            }
                        }
                        #endregion
                        // Matches the username and password in the database. A
                        // GetUserDataException from the DAL becomes DatabaseError in the catch
                        // below.
                        User = _DAL.Security.GetUserData(username, password);
                        // Deleted is checked before null so that a deleted account gets its own
                        // code and log message instead of a generic LoginError.
                        if (User != null && User.Status == UserData.UserStatus.Deleted)
                        {
                            Logger.Report(LogType.Info, "Username," + User.UserName + " , has been deleted and cannot be used in PQSCADA.", new List<LogTag>() { LogTag.Security }, "system");
                            return AuthenticationCode.UserDeleted;
                        }

                        if (User == null)
                        {
                            Logger.Report(LogType.Info, _ServerPhysicalName + " could not find username, " + userCredentials.Username + ", with its credentials on the remote Primary Security Server [" + PrimarySecurityServerPhysicalName + "].", new List<LogTag>() { LogTag.Security }, "system");
                            return AuthenticationCode.LoginError;
                        }

                        // As in ValidateUser, only requests addressed to this server are cached.
                        // Here the load time is stamped as well, so the entry becomes a valid
                        // cache hit for the next three minutes.
                        if (serverPhysicalName == _ServerPhysicalName)
                        {
                            //Cache
                            lock (_ActiveUsersLock)
                            {
                                if (!_ActiveUsersCache.ContainsKey(User.UserID))
                                {
                                    Logger.Report(LogType.Info, "Login successful.", SolsaVelLog.TagList(LogTag.Security), User.UserName);
                                }

                                _ActiveUsersCache[User.UserID] = User;
                                _ActiveUsersLoadTime[User.UserID] = DateTime.UtcNow;
                            }
                        }
                    }
                    catch (Server.DAL.DalComponents.Shared.Security.GetUserDataException)
                    {
                        Logger.Report(LogType.Error, "An exception occurred while trying to retrieve user from Primary Security Server " + this.ServerPhysicalName, new List<LogTag>() { LogTag.Security, LogTag.Database }, "system");
                        return AuthenticationCode.DatabaseError;
                    }
                }
                else
                    #endregion
                {
                    #region Remote Read
                    //perform remote login
                    try
                    {
                        // Populate credentials to check if remote server
                        userCredentials.RemoteAdminPassword = RemoteAdminPassword;
                        userCredentials.RemoteAdminUsername = DEFAULT_ADMIN_USERNAME;
                        userCredentials.CredentialsCameFromRemoteServer = true;

                        // GetProxy throws NullReferenceException when no primary URL is
                        // configured. The final catch treats that, like any other unexpected
                        // failure, as NetworkError.
                        FENROBEXServerProxy proxy = GetProxy();
                        // The primary server performs the full lookup. Its result is cached here
                        // without the server-name check used on the local path.
                        User = proxy.GetUser(userCredentials);

                        //Cache
                        lock (_ActiveUsersLock)
                        {
                            _ActiveUsersCache[User.UserID] = User;
                            _ActiveUsersLoadTime[User.UserID] = DateTime.UtcNow;
                        }
                    }
                    catch (Exceptions.AuthenticatorLoginException)
                    {
                        Logger.Report(LogType.Info, "An authentication error occurred while trying to retrieve " + username + " from the remote Primary Security Server [" + PrimarySecurityServerPhysicalName + "].", new List<LogTag>() { LogTag.Security }, "system");
                        return AuthenticationCode.LoginError;
                    }
                    catch (Exceptions.AuthenticatorAuthorizationException)
                    {
                        Logger.Report(LogType.Info, "An authorization error occurred while trying to retrieve " + username + " from the remote Primary Security Server [" + PrimarySecurityServerPhysicalName + "].", new List<LogTag>() { LogTag.Security }, "system");
                        return AuthenticationCode.AuthorizationError;
                    }
                    catch (Exceptions.AuthenticatorUserNotExistException)
                    {
                        Logger.Report(LogType.Info, "A user error occurred while trying to retrieve " + username + " from the remote Primary Security Server [" + PrimarySecurityServerPhysicalName + "].", new List<LogTag>() { LogTag.Security }, "system");
                        return AuthenticationCode.UserNotExists;
                    }
                    catch (Exceptions.AuthenticatorPasswordIncorrectException)
                    {
                        Logger.Report(LogType.Info, "A password error occurred while trying to retrieve " + username + " from the remote Primary Security Server [" + PrimarySecurityServerPhysicalName + "].", new List<LogTag>() { LogTag.Security }, "system");
                        return AuthenticationCode.PasswordIncorrect;
                    }
                    catch (Exceptions.AuthenticatorUserDeletedException)
                    {
                        Logger.Report(LogType.Info, "A user deleted error occurred while trying to retrieve " + username + " from the remote Primary Security Server [" + PrimarySecurityServerPhysicalName + "].", new List<LogTag>() { LogTag.Security }, "system");
                        return AuthenticationCode.UserDeleted;
                    }
                    catch (Exception)
                    {
                        Logger.Report(LogType.Info, "A network error occurred while trying to retrieve " + username + " from the remote Primary Security Server [" + PrimarySecurityServerPhysicalName + "].", new List<LogTag>() { LogTag.Security }, "system");
                        return AuthenticationCode.NetworkError;
                    }


                    #endregion
                }
                // Success of either the local or the remote lookup. The user itself is returned
                // through the out parameter.
                return AuthenticationCode.OK;
            }                      
        }
        /// <summary>
        /// Public face of GetUserData. It returns the user when the code is OK and otherwise throws
        /// a FaultException whose code names the failure (LoginError, AuthorizationError and so
        /// on), so proxy clients on other servers can tell the cases apart.
        /// </summary>
        public UserData GetUser(Credentials userCredentials)
        {
            UserData User = null;
            AuthenticationCode code;
            if ((code = GetUserData(userCredentials, out User)) == AuthenticationCode.OK)
                return User;
            else
            {
                switch (code)
                {
                    case AuthenticationCode.LoginError:
                        Logger.Report(LogType.Info, "Login failed.", SolsaVelLog.TagList(LogTag.Security), userCredentials.Username);
                        throw new FaultException("LoginError", new FaultCode("LoginError"));
                    case AuthenticationCode.AuthorizationError:
                        Logger.Report(LogType.Info, "Login failed for username: " + userCredentials.Username + ". This user is not authorized.", SolsaVelLog.TagList(LogTag.Security), userCredentials.Username);
                        throw new FaultException("AuthorizationError", new FaultCode("AuthorizationError"));
                    case AuthenticationCode.NetworkError:
                        Logger.Report(LogType.Info, "Login failed for username: " + userCredentials.Username + ", due to a network error.", SolsaVelLog.TagList(LogTag.Security), userCredentials.Username);
                        // A network failure empties the whole local cache, so every user is looked
                        // up again on their next request instead of relying on possibly outdated
                        // remote data.
                        ClearActiveUsersCache();
                        throw new FaultException("NetworkError", new FaultCode("NetworkError"));
                    case AuthenticationCode.DatabaseError:
                        Logger.Report(LogType.Info, "Login failed for username: " + userCredentials.Username + ", due to a database error.", SolsaVelLog.TagList(LogTag.Security), userCredentials.Username);
                        throw new FaultException("DatabaseError", new FaultCode("DatabaseError"));
                    case AuthenticationCode.UserNotExists:
                        Logger.Report(LogType.Info, "Login failed for username: " + userCredentials.Username + ". This user does not exist.", SolsaVelLog.TagList(LogTag.Security), "system");
                        throw new FaultException("UserNotExistsError", new FaultCode("UserNotExistsError"));
                    case AuthenticationCode.PasswordIncorrect:
                        Logger.Report(LogType.Info, "Login failed for username: " + userCredentials.Username + ", due to an incorrect password entered.", SolsaVelLog.TagList(LogTag.Security), "system");
                        throw new FaultException("PasswordIncorrectError", new FaultCode("PasswordIncorrectError"));
                    case AuthenticationCode.UserDeleted:
                        Logger.Report(LogType.Info, "Login failed for username: " + userCredentials.Username + ". This user is deleted.", SolsaVelLog.TagList(LogTag.Security), userCredentials.Username);
                        throw new FaultException("UserDeletedError", new FaultCode("UserDeletedError"));
                    // Codes without a case, including OK if it ever reached here, fall through and
                    // return User as it stands.
                    default:
                        break;
                }
            }
            return User;
        }

        /// <summary>
        /// Returns the cached entry only while ValidateActiveUser accepts it. An expired or deleted
        /// entry is evicted, and null is returned for it just as for an unknown ID.
        /// </summary>
        public UserData GetActiveUserData(int userID)
        {
            UserData user;
            if (_ActiveUsersCache.TryGetValue(userID, out user))
            {
                if (ValidateActiveUser(user))
                {
                    return user;
                }
                ClearActiveUserCache(user);
            }
            return null;
        }

        /// <summary>
        /// Checks only that an ID is present. It does not check expiry or status.
        /// </summary>
        public bool HasUserData(int userID)
        {
            if (_ActiveUsersCache == null)
                return false;
            return _ActiveUsersCache.ContainsKey(userID);
        }

        /// <summary>
        /// Returns true for any cached entry matching both values, whatever its age. The final
        /// comparison repeats FindUser's own match, so a non-null result gives true.
        /// </summary>
        public bool HasUserData(string username, string password)
        {
            UserData user = FindUser(username, password);
            if (user == null)
                return false;
            return user.UserName == username && user.Password == password;
        }

        /// <summary>
        /// Returns OK or a failure code, and gives the cached user through userData. It checks, in
        /// order: security enabled; login; admin type; that the credentials still match the cached
        /// entry; a direct component grant; a backslash-separated batch of components; and finally
        /// inheritance through the component tree.
        /// </summary>
        public AuthenticationCode AuthorizeAction(Credentials userCredentials, string componentPhysicalName, ServerOperation ActionID, out UserData userData)
        {
            userData = null;
            //default
            AuthenticationCode code = AuthenticationCode.OK;

            //No Security Return
            if (IsSecurityActivated == false)
            {
                return code;
            }

            //Find if the user is logged in
            int? UserID = null;
            AuthenticationCode code2;
            // On success, ValidateUser has set UserID and, when the credentials name this server,
            // written the user to the cache.
            if ((code2 = ValidateUser(userCredentials, out UserID)) != AuthenticationCode.OK)
            {
                return code2;
            }
            // Indexes the cache directly, so a user whose credentials name a different server, and
            // who therefore was not cached by ValidateUser, throws KeyNotFoundException here.
            userData = _ActiveUsersCache[UserID.Value];
            // Deny by default: any path below that does not explicitly set OK ends as
            // AuthorizationError.
            code = AuthenticationCode.AuthorizationError;
            
            //At this point the login is correct, ACTIONS AUTHORIZATION!
            lock (_ActiveUsersLock)
            {
                //The user is not logged in. This function will fail. [PERFORMANCE HIT - DOUBLE CHECK, already checked in first function return call]
                if (!_ActiveUsersCache.ContainsKey(UserID.Value))
                {
                    return code;
                }
                
                //Is the user the SUPER_USER?
                if (_ActiveUsersCache[UserID.Value].Type == UserTypes.Admin)
                {
                    return AuthenticationCode.OK;
                }
                
                //Check the password again (maybe reloaded?)
                if (_ActiveUsersCache[UserID.Value].UserName == userCredentials.Username && _ActiveUsersCache[UserID.Value].Password == userCredentials.Password)
                {
                    //Check if the component is part of users ComponentList
                    int componentID;
                    // AuthorizedComponents maps a physical name to a component ID. For a direct
                    // grant, AuthorizedActions must also hold an entry under the same name, or its
                    // indexer throws.
                    if (_ActiveUsersCache[UserID.Value].AuthorizedComponents.TryGetValue(componentPhysicalName, out componentID))
                    {
                        //It is a component under the user component list

                        //Check if action is allowed
                        if (_ActiveUsersCache[UserID.Value].AuthorizedActions[componentPhysicalName].Contains(ActionID))
                        {
                            code = AuthenticationCode.OK;
                        }
                        else
                        {
                            code = AuthenticationCode.AuthorizationError;
                        }
                        
                    }
                    else
                    {
                        #region Batch Actions Check
                        //Is a BATCH action, the component physical name should be something like this: CPE\TAG01\TAG02\TAG03
                        string[] components = componentPhysicalName.Split('\\');

                        if (components.Length > 1)
                        {
                            // Every name in the batch must exist in the component collection, be
                            // among the user's authorized components, and allow the action. The
                            // first failure returns AuthorizationError at once. Example: with CPE
                            // and TAG01 both authorized and allowing the action, "CPE\TAG01" is
                            // OK; if TAG01 is not authorized, it is denied. If none of the user's
                            // authorized components exists in the collection, no check runs and
                            // the default denial stands.
                            for (int i = 0; i < components.Length; i++)
                            {
                                string currentComponentPhysicalName = components[i];
                                foreach (string cName in _ActiveUsersCache[UserID.Value].AuthorizedComponents.Keys)
                                {
                                    SolsaVelBase n_MasterComponent = null;
                                    //master component must be an authorized component, it must exist
                                    if (_Components.TryGetComponent(cName, out n_MasterComponent))
                                    {
                                        SolsaVelBase n_CurrentComponent = null;
                                        if (!_Components.TryGetComponent(currentComponentPhysicalName, out n_CurrentComponent))
                                        {
                                            code = AuthenticationCode.AuthorizationError;
                                            return code;
                                        }
                                        //child must also be included in authorized components
                                        else if (!_ActiveUsersCache[UserID.Value].AuthorizedComponents.Keys.Contains<string>(currentComponentPhysicalName))
                                        {
                                            code = AuthenticationCode.AuthorizationError;
                                            return code;
                                        }
                                        //and the action must be allowed on it
                                        else if (!_ActiveUsersCache[UserID.Value].AuthorizedActions[currentComponentPhysicalName].Contains(ActionID))
                                        {
                                            code = AuthenticationCode.AuthorizationError;
                                            return code;
                                        }
                                        else //AUTHORIZED
                                        {
                                            code = AuthenticationCode.OK;
                                        }
                                    }
                                }
                            }
                        }
                        #endregion
                        else //Not a Batch Action
                        {
                            #region Normal Components Check
                            //Authorized Component List doesnt contain this component, checking further

                                //User is Authorized to do Action on a parent component, check if the parent covers this child
                            if (_ComponentsTree == null)
                            {
                                throw new NullReferenceException("The components tree cannot be null!");
                            }
                            if (_Components == null)
                            {
                                throw new NullReferenceException("The components collection cannot be null!");
                            }
                            //Go through all of users authorized components
                            //see if the value component exist
                            //if(component exist) check if its children
                            foreach (string cName in _ActiveUsersCache[UserID.Value].AuthorizedComponents.Keys)
                            {
                                SolsaVelBase n_MasterComponent = null;
                                TreeNode<ISolsaVelBase> myNode = null;
                                //master component must be an authorized component, it must exist
                                if (_Components.TryGetComponent(cName, out n_MasterComponent))
                                {
                                    SolsaVelBase n_CurrentComponent = null;
                                    if (!_Components.TryGetComponent(componentPhysicalName, out n_CurrentComponent))
                                    {
                                        // The server itself is not in the component collection, so
                                        // a request naming this server's physical name is mapped
                                        // to the tree root.
                                        if (_ServerPhysicalName == componentPhysicalName)
                                        {
                                            myNode = _ComponentsTree.Root;
                                        }
                                        else
                                        {
                                            code = AuthenticationCode.AuthorizationError;
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        myNode = _ComponentsTree.GetNodeByValue(n_CurrentComponent);
                                    }

                                    //now check if the Master Is a ParentNode of current Component
                                    TreeNode<ISolsaVelBase> masterNode = _ComponentsTree.GetNodeByValue(n_MasterComponent);

                                    // If the collection holds a component that the tree does not,
                                    // the mismatch is reported through the event and the request
                                    // is denied.
                                    if (myNode == null || masterNode == null)
                                    {
                                        NotifyComponentsCollectionAndTreeNotSynchronized();
                                        code = AuthenticationCode.AuthorizationError;
                                        break;
                                    }
                                    // A grant on an ancestor covers its descendants, but the
                                    // action is checked against the ancestor's action set, not the
                                    // child's.
                                    if (myNode.HasAsParent(n_MasterComponent))
                                    {
                                        if (_ActiveUsersCache[UserID.Value].AuthorizedActions[n_MasterComponent.PhysicalName].Contains(ActionID))
                                        {
                                            code = AuthenticationCode.OK;
                                            break;
                                        }
                                        else
                                        {
                                            code = AuthenticationCode.AuthorizationError;
                                            break;
                                        }
                                    }
                                    else if (myNode.HasChild(n_MasterComponent) && !(_ActiveUsersCache[UserID.Value].AuthorizedComponents.ContainsKey(componentPhysicalName)))
                                    {
                                        //Check for PseudoViewer Sequence permissions
                                        #region Client Viewer Authorization
                                        if (CheckPseudoViewerAction(ActionID))
                                        {
                                            code = AuthenticationCode.OK;
                                        }
                                        else
                                        {
                                            code = AuthenticationCode.AuthorizationError;
                                        }
                                        #endregion
                                    }
                                }
                            }
                            #endregion
                        }
                    }
                }     
            }            
            return code;
        }
        /// <summary>
        /// The set of actions a user may perform on a parent of an authorized component. At present
        /// only NotificationsUpdateAck returns true.
        /// </summary>
        private bool CheckPseudoViewerAction(ServerOperation action)
        {
            bool bOk = false;
            switch (action)
            {
                case ServerOperation.NotificationsUpdateAck:
                    bOk = true;
                    break;
            }
            return bOk;
        }
        /// <summary>
        /// Removes component grants from the user who matches the given credentials. The active
        /// security server does this through the DAL; any other server forwards the request to the
        /// primary.
        /// </summary>
        public void DeleteUserComponents(Credentials userCredentials, List<string> componentsToRemove)
        {
            string username = userCredentials.Username;
            string password = userCredentials.Password;
            string serverPhysicalName = userCredentials.ServerPhysicalName;

            if (IsActiveSecurityServer)
            {
                if (_DAL == null)
                {
                    throw new NullReferenceException("DAL cannot be null.");
                }
                else
                {
                    // The user is found by username and password in the database, not in the
                    // cache, so the change does not depend on a current login.
                    UserData User = _DAL.Security.GetUserData(username, password);
                    _DAL.Security.DeleteUserComponents(User, componentsToRemove);
                    Logger.Report(LogType.Info, ServerPhysicalName + " deleted components from " + username + " [ID: " + User.UserID.ToString() + "]", SolsaVelLog.TagList(LogTag.Security), "system");
                }
            }
            else //Remote Option
            {
                //perform remote login
                try
                {
                    FENROBEXServerProxy proxy = GetProxy();
                    Logger.Report(LogType.Info, "Forwarded request for deleting components from " + username + " to server " + PrimarySecurityServerPhysicalName, SolsaVelLog.TagList(LogTag.Security), "system");
                    proxy.DeleteUserComponents(userCredentials, componentsToRemove);
                }
                catch (NullReferenceException)
                {
                    Logger.Report(LogType.Error, this.ServerPhysicalName + " failed to delete components from user " + username, SolsaVelLog.TagList(LogTag.Security), "system");
                    throw new Exceptions.AuthenticatorNetworkException();
                }
            }
        }
        /// <summary>
        /// Adds grants as physical name to component ID pairs, following the same local or
        /// forwarded split as DeleteUserComponents. It does not touch the local cache.
        /// </summary>
        public void AddUserComponents(Credentials userCredentials, Dictionary<string, int> components)
        {
            string username = userCredentials.Username;
            string password = userCredentials.Password;
            string serverPhysicalName = userCredentials.ServerPhysicalName;

            if (IsActiveSecurityServer)
            {
                if (_DAL == null)
                {
                    throw new NullReferenceException("DAL cannot be null.");
                }
                else
                {
                    UserData User = _DAL.Security.GetUserData(username, password);
                    _DAL.Security.AddUserComponents(User, components);
                    if (User != null)
                        Logger.Report(LogType.Info, this.ServerPhysicalName + " added new components to " + username + " [ID: " + User.UserID.ToString() + "]", SolsaVelLog.TagList(LogTag.Security), "system");
                }
            }
            else //Remote Option
            {
                //perform remote login
                try
                {
                    FENROBEXServerProxy proxy = GetProxy();
                    Logger.Report(LogType.Info, "Forwarded request for adding components to " + username + " to server " + PrimarySecurityServerPhysicalName, SolsaVelLog.TagList(LogTag.Security), "system");
                    proxy.AddUserComponents(userCredentials, components);
                }
                catch (NullReferenceException)
                {
                    Logger.Report(LogType.Error, this.ServerPhysicalName + " failed to add new components to user " + username, SolsaVelLog.TagList(LogTag.Security), "system");
                    throw new Exceptions.AuthenticatorNetworkException();
                }
            }
        }

        /// <summary>
        /// This function will adduser in PRIMARY SERVER OR REMOTE SERVER
        /// </summary>
        /// <param name="userData"></param>
        public void AddUserData(UserData userData)
        {
            // Refused so that no stored user can carry the reserved name, which GetUserData always
            // resolves against configuration first.
            if (userData.UserName == Authenticator.DEFAULT_ADMIN_USERNAME)
            {
                throw new Exceptions.AuthenticatorInvalidUsernameException();
            }

            if (IsActiveSecurityServer)
            {
                //Here we do main adding

                try
                {
                    _DAL.SecurityAddUserData(userData);
                    Logger.Report(LogType.Info, this.ServerPhysicalName + " added new user " + userData.UserName + " [ID: " + userData.UserID.ToString() + "]", SolsaVelLog.TagList(LogTag.Security), "system");
                }
                catch(Server.DAL.DalComponents.Shared.Security.PasswordNotStrongEnoughException)
                {
                    throw new FaultException("WeakPassword", new FaultCode("WeakPassword"));
                }
                
            }
            else //Remote Option
            {
                try
                {
                    FENROBEXServerProxy proxy = GetProxy();
                    Logger.Report(LogType.Info, "Forwarded request for adding new user " + userData.UserName + " to server " + PrimarySecurityServerPhysicalName, SolsaVelLog.TagList(LogTag.Security), "system");

                    proxy.AddUserData(userData);
                }
                catch (NullReferenceException)
                {
                    Logger.Report(LogType.Error, this.ServerPhysicalName + " failed to add new user " + userData.UserName + " [ID: " + userData.UserID.ToString() + "]", SolsaVelLog.TagList(LogTag.Security), "system");
                    throw new Exceptions.AuthenticatorNetworkException();
                }
            }
        }
        /// <summary>
        /// Writes the modified user's data through the DAL or the primary server. ModifierUserData
        /// is used only for logging.
        /// </summary>
        public AuthenticationCode ModifyUserData(UserData ModifierUserData, UserData ModifiedUserData)
        {
            if (IsActiveSecurityServer)
            {
                #region Local Handling
               
                try
                {
                    AuthenticationCode code = _DAL.SecurityModifyUserData(ModifiedUserData);

                    // Evicts the old cached copy so the user's next request loads the new data. On
                    // the forwarded path no local eviction happens, so the local entry lasts until
                    // it expires.
                    ClearActiveUserCache(ModifiedUserData);

                    Logger.Report(LogType.Info, this.ServerPhysicalName + " modified data of user " + ModifiedUserData.UserName, SolsaVelLog.TagList(LogTag.Security), ModifierUserData.UserName);

                    return code;
                }
                catch (Server.DAL.DalComponents.Shared.Security.PasswordNotStrongEnoughException)
                {
                    throw new FaultException("WeakPassword", new FaultCode("WeakPassword"));
                }

                #endregion
            }
            else //Remote Handling
            {
                try
                {
                    FENROBEXServerProxy proxy = GetProxy();
                    Logger.Report(LogType.Info, "Forwarded request for modifying the data of user " + ModifiedUserData.UserName + " to server " + PrimarySecurityServerPhysicalName, SolsaVelLog.TagList(LogTag.Security), ModifierUserData.UserName);

                    return proxy.ModifyUserData(ModifierUserData, ModifiedUserData);
                }
                catch (NullReferenceException)
                {
                    Logger.Report(LogType.Error, this.ServerPhysicalName + " failed to modify the data of user " + ModifiedUserData.UserName, SolsaVelLog.TagList(LogTag.Security), ModifierUserData.UserName);
                    throw new Exceptions.AuthenticatorNetworkException();
                }
            }
        }
        /// <summary>
        /// Stores the new password as plain text under the admin password setting, which
        /// GetUserData's plain comparison then matches. The local cache is left unchanged.
        /// </summary>
        public void UpdateAdminPassword(string username, string password)
        {
            if (username != Authenticator.DEFAULT_ADMIN_USERNAME)
            {
                throw new ArgumentException("The provided admin username is not valid");
            }

            ((FENROBEX.DAL.IConfiguration)_DAL.Configuration).SetConfiguration<string>("SECURITY_ADMIN_PASSWORD", password);
        }

        /// <summary>
        /// Marks a user as deleted by ID. The caller's credentials are used to block deleting their
        /// own cached login, and they supply the name written to the log.
        /// </summary>
        public void VoidUser(Credentials userCredentials, int userID)
        {


            string username = userCredentials.Username;
            string password = userCredentials.Password;
            string serverPhysicalName = userCredentials.ServerPhysicalName;

            if (IsActiveSecurityServer)
            {

                UserData currentUser = FindUser(username, password);
                // Blocks the case where the caller's cached entry has the ID being deleted. A
                // caller who is not cached can delete any ID, including their own.
                if (currentUser != null && currentUser.UserName == username && currentUser.Password == password && currentUser.UserID == userID)
                {
                    throw new InvalidOperationException("Cannot delete a currently logged in user");
                }

                _DAL.Security.VoidUser(userID);
                Logger.Report(LogType.Info, this.ServerPhysicalName + " deleted user " + username + " [ID: " + userID.ToString() + "]", SolsaVelLog.TagList(LogTag.Security), "system");

                // Evicts the deleted user from this server's cache after the DAL call. If the DAL
                // throws, the entry stays.
                ClearActiveUserCache(userID);
            }
            else //Remote Option
            {
                //perform remote login
                try
                {
                    FENROBEXServerProxy proxy = GetProxy();
                    Logger.Report(LogType.Info, "Forwarded request for deleting user " + username + " to server " + PrimarySecurityServerPhysicalName, SolsaVelLog.TagList(LogTag.Security), "system");
                    proxy.VoidUser(userCredentials, userID);
                }
                catch (NullReferenceException)
                {
                    Logger.Report(LogType.Error, this.ServerPhysicalName + " failed to delete user " + username, SolsaVelLog.TagList(LogTag.Security), "system");
                    throw new Exceptions.AuthenticatorNetworkException();
                }
            }
        }
        
        /// <summary>
        /// Creates a user group in the local DAL, or forwards the request when this is not the
        /// active security server.
        /// </summary>
        public void AddUserGroup(string userGroupName, string userGroupDesc)
        {
            if (IsActiveSecurityServer)
            {
                _DAL.Security.AddUserGroup(userGroupName, userGroupDesc);
                Logger.Report(LogType.Info, this.ServerPhysicalName + " added new UserGroup, " + userGroupName, new List<LogTag>() { LogTag.Security }, "system");
            }
            else //Remote Option
            {
                try
                {
                    FENROBEXServerProxy proxy = GetProxy();
                    Logger.Report(LogType.Info, "Forwarded request for adding UserGroup " + userGroupName + " to server " + PrimarySecurityServerPhysicalName, SolsaVelLog.TagList(LogTag.Security), "system");
                    proxy.AddUserGroup(userGroupName, userGroupDesc);
                }
                catch (NullReferenceException)
                {
                    Logger.Report(LogType.Error, this.ServerPhysicalName + " failed to add new UserGroup due to network error.", new List<LogTag>() { LogTag.Security }, "system");
                    throw new Exceptions.AuthenticatorNetworkException();
                }
            }
        }

        /// <summary>
        /// Read from the local DAL on every server, with no forwarding to the primary.
        /// </summary>
        public Dictionary<int, string> GetUserGroups()
        {
            return this.DAL.Security.GetUserGroups();
        }

        public List<UserData> GetUsers(Credentials userCredentials)
        {
            // The credentials argument is not passed on; the DAL receives null.
            return this.DAL.Security.GetUsers(null);
        }

        /// <summary>
        /// Grants a list of server operations to a group, locally or through the primary server.
        /// </summary>
        public void AddAction(List<ServerOperation> actionsIDs, int groupID)
        {
            if (IsActiveSecurityServer)
            {
                _DAL.Security.AddAction(actionsIDs, groupID);
                Logger.Report(LogType.Info, this.ServerPhysicalName + " added actions to group #" + groupID.ToString(), new List<LogTag>() { LogTag.Security }, "system");
            }
            else //Remote Option
            {
                try
                {
                    FENROBEXServerProxy proxy = GetProxy();
                    Logger.Report(LogType.Info, "Forwarded request for adding new actions to group " + groupID.ToString() + " to server " + PrimarySecurityServerPhysicalName, SolsaVelLog.TagList(LogTag.Security), "system");
                    proxy.AddAction(actionsIDs, groupID);
                }
                catch (NullReferenceException)
                {
                    Logger.Report(LogType.Error, this.ServerPhysicalName + " failed to add new actions to group #" + groupID.ToString() + " due to network error.", new List<LogTag>() { LogTag.Security }, "system");
                    throw new Exceptions.AuthenticatorNetworkException();
                }
            }
        }
        /// <summary>
        /// Forces a fresh load: the cached entry matching the credentials is removed (nothing
        /// happens if none matches), then GetUser reloads and recaches it. If the reload fails, its
        /// FaultException propagates and the user stays uncached.
        /// </summary>
        public void InitiateUserReload(Credentials userCredentials)
        {
           //First find user in cache
            UserData user = FindUser(userCredentials.Username, userCredentials.Password);

            //remove him from cache
            ClearActiveUserCache(user);

            //force load
            GetUser(userCredentials);
        }
        /// <summary>
        /// Empties both maps together under the lock, so no half-cleared state is visible to other
        /// threads.
        /// </summary>
        public void ClearActiveUsersCache()
        {
            lock (_ActiveUsersLock)
            {
                _ActiveUsersCache.Clear();
                _ActiveUsersLoadTime.Clear();
                Logger.Report(LogType.Info, this.ServerPhysicalName + " clearing local cache.", new List<LogTag>() { LogTag.Security }, "system");
            }
        }
        /// <summary>
        /// Removes one user's entry from both maps by ID. A null user is ignored, which lets
        /// callers pass FindUser results directly.
        /// </summary>
        private void ClearActiveUserCache(UserData user)
        {
            if (user == null) return;

            lock (_ActiveUsersLock)
            {
                if (_ActiveUsersCache.ContainsKey(user.UserID))
                {
                    _ActiveUsersCache.Remove(user.UserID);
                }
                if (_ActiveUsersLoadTime.ContainsKey(user.UserID))
                {
                    _ActiveUsersLoadTime.Remove(user.UserID);
                }
                Logger.Report(LogType.Info, "Clearing user " + user.UserName + ", from local cache.", new List<LogTag>() { LogTag.Security }, "system");
            }
        }
        /// <summary>
        /// Same eviction by bare ID, for callers such as VoidUser that have no UserData object.
        /// </summary>
        private void ClearActiveUserCache(int userID)
        {
            lock (_ActiveUsersLock)
            {
                if (_ActiveUsersCache.ContainsKey(userID))
                {
                    _ActiveUsersCache.Remove(userID);
                }
                if (_ActiveUsersLoadTime.ContainsKey(userID))
                {
                    _ActiveUsersLoadTime.Remove(userID);
                }
                Logger.Report(LogType.Info, "Clearing user with userID " + userID + ", from local cache.", new List<LogTag>() { LogTag.Security }, "system");
            }
        }
        /// <summary>
        /// A cached ID means no login is required. Otherwise the active server answers from its own
        /// cache, while any other server asks the primary.
        /// </summary>
        public bool IsLoginRequired(int userID)
        {
            //default
            bool retBool = true;

            if (_ActiveUsersCache.ContainsKey(userID))
            {
                retBool = false;
            }
            else if (IsActiveSecurityServer)
            {
                //This is the ActiveSecurityServer trying to check is someone is logged in, (doesnt make sense, but just in case)
                lock (_ActiveUsersLock)
                {
                    // This branch is reached only when the ID is not cached, so on the active
                    // server the answer is false.
                    if (!_ActiveUsersCache.ContainsKey(userID))
                        retBool = false;
                }
            }
            else
            {
                try
                {
                    FENROBEXServerProxy proxy = GetProxy();
                    retBool = proxy.IsLoginRequired(userID);
                }
                catch (NullReferenceException)
                {
                    throw new Exceptions.AuthenticatorNetworkException();
                }
            }
            return retBool;
        }
        /// <summary>
        /// Stores whether this server is the primary. A non-null URL is always saved, even when
        /// isActive is true. The stored URL is deleted only when serverURL is null.
        /// </summary>
        public void SetAsActiveSecurityServer(bool isActive, Uri serverURL)
        {
            _DAL.Configuration.SetConfiguration(
                ConfigParams.SECURITY_IS_PRIMARY_SECURITY_SERVER, isActive);
            if (serverURL != null)
            {
                _DAL.Configuration.SetConfiguration(
                    ConfigParams.SECURITY_PRIMARY_SECURITY_SERVER_URL, serverURL);
            }
            else if (serverURL == null || isActive == true)
            {
                //this should be disabled when not needed or when it is the active security server
                _DAL.Configuration.DeleteConfiguration(
                    ConfigParams.SECURITY_PRIMARY_SECURITY_SERVER_URL);
            }
        }

        /// <summary>
        /// Reports true when security is off. The active server reports the status of its own tree
        /// root, and any other server asks the primary, treating any failure as offline.
        /// </summary>
        public bool CheckIfPrimarySecurityServerIsOnline()
        {
            if (IsSecurityActivated)
            {
                if (IsActiveSecurityServer)
                {
                    TreeNode<ISolsaVelBase> myNode = _ComponentsTree.Root;
                    SolsaVelStatus myStatus = myNode.Value.GetStatus();
                    return myStatus == SolsaVelStatus.Running;
                }
                else
                {
                    try
                    {
                        FENROBEXServerProxy proxy = GetProxy();
                        return proxy.GetStatus() == SolsaVelStatus.Running;
                    }
                    catch
                    {
                        return false;
                    }
                }
            }
            else //No security, online
            {
                return true;
            }
        }

        /// <summary>
        /// Keeps the caller's tree object rather than a copy, so later changes to the tree are seen
        /// by AuthorizeAction.
        /// </summary>
        public void SetComponentsTree(ref GenericTree<ISolsaVelBase> tree)
        {
            _ComponentsTree = tree;
        }

        /// <summary>
        /// Keeps the caller's collection object. AuthorizeAction looks components up in it by
        /// physical name.
        /// </summary>
        public void SetComponentsCollection(ref SolsaVelCollection components)
        {
            _Components = components;
        }

        /// <summary>
        /// Saves the primary server's physical name in configuration: this server's own name when
        /// it is the primary, otherwise the name the primary reports. Any exception is swallowed so
        /// that configuration can continue.
        /// </summary>
        public void UpdatePrimaryServerPhysicalName()
        {
            try
            {
                #region
                if (IsSecurityActivated)
                {
                    if (IsActiveSecurityServer)
                    {
                        _DAL.Configuration.SetConfiguration<string>(ConfigParams.SECURITY_PRIMARY_SECURITY_SERVER_PHYSICALNAME, ServerPhysicalName);
                    }
                    else
                    {
                        FENROBEXServerProxy proxy = GetProxy();
                        string realPhysicalName = proxy.GetPhysicalName();
                        _DAL.Configuration.SetConfiguration<string>(ConfigParams.SECURITY_PRIMARY_SECURITY_SERVER_PHYSICALNAME, realPhysicalName);
                    }
                }
                #endregion
            }
            catch (NullReferenceException){ } //To continue normal config execution
            catch (Exception) { }          //To continue normal config execution
        }

        /// <summary>
        /// Only non-primary servers query the primary's status. The primary itself returns the enum
        /// default, and a missing URL throws NullReferenceException to the caller.
        /// </summary>
        public SolsaVelStatus GetPrimarySecurityServerStatus()
        {
            if (IsActiveSecurityServer == false)
            {
                FENROBEXServerProxy proxy = GetProxy();
                return proxy.GetStatus();
            }
            else
            {
                return default(SolsaVelStatus);
            }
        }

        /// <summary>
        /// Scans all cached users under the lock and returns the first whose username and password
        /// both match. Expiry is not checked.
        /// </summary>
        private UserData FindUser(string username, string password)
        {
            lock (_ActiveUsersLock)
            {
                foreach (UserData User in _ActiveUsersCache.Values)
                {
                    if (User.UserName == username && User.Password == password)
                    {
                        return User;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// An entry counts as active only if its ID is in both maps, it was loaded no more than
        /// three minutes ago, and it is not marked deleted.
        /// </summary>
        private bool ValidateActiveUser(UserData user)
        {
            if (user == null)
                return false;
            //Find user by its ID, this check should be faster
            //Have any UserDatas been loaded for this userID?
            if (!_ActiveUsersCache.ContainsKey(user.UserID))
                return false;

            //Did we have any previous activities and this information has not yet expired yet -> Active User
            if (!_ActiveUsersLoadTime.ContainsKey(user.UserID))
                return false;

            //General Check on Data, is in in cache or not
            //Username check not needed
            //Password check not needed

            //Load time check
            DateTime active_user_start_time = _ActiveUsersLoadTime[user.UserID];
            DateTime current_time = DateTime.UtcNow;
            TimeSpan time_elapsed = current_time - active_user_start_time;
            // Strictly greater-than, so an entry loaded at time T is still valid at exactly T+3m
            // and stale at T+3m1s. Example: loaded at T and checked at T+2m59s gives 2:59, which
            // is valid.
            if (time_elapsed > MAX_VALID_TIME_OF_ACTIVE_USER)
                return false;

            //Already delete user status check
            if (user.Status == UserData.UserStatus.Deleted)
                return false;

            //Authenticated - Active User

            return true;
        }

        private bool IsActionAuthorized(Guid userID, int actionID)
        {
            return true;
        }
        /// <summary>
        /// Builds the configuration from the DAL and loads it. It is called by the DAL setter and
        /// does nothing when the DAL is null.
        /// </summary>
        private void LoadConfiguration()
        {
            if (_DAL == null) return;
            _Configuration = new AuthenticatorConfiguration(_DAL);
            _Configuration.Load();
        }
        /// <summary>
        /// Creates a new proxy for each call to the configured primary URL over the HTTPS binding.
        /// When no URL is set, it throws NullReferenceException, which callers translate into
        /// network errors.
        /// </summary>
        private FENROBEXServerProxy GetProxy()
        {
            if (this.PrimarySecurityServerURL != null)
            {
                return new FENROBEXServerProxy(this.PrimarySecurityServerURL, FENROBEXProxyFactory.Bindings.Https, Server.Common.Security.SecurityMode.Low, false);
            }
            throw new NullReferenceException();
        }




        public static Authenticator Instance
        {
            get 
            { 
                return instance; 
            }
        }
        public SolsaVelLog Logger
        {
            get { return _Logger; }
            set { _Logger = value; }
        }
        /// <summary>
        /// Read from configuration on every access, so changes from SetAsActiveSecurityServer apply
        /// to the very next call. It requires a non-null DAL.
        /// </summary>
        public bool IsActiveSecurityServer
        {
            get
            {
                return _DAL.Configuration.GetConfiguration<bool>(ConfigParams.SECURITY_IS_PRIMARY_SECURITY_SERVER);
            }
        }
        /// <summary>
        /// Both directions go straight to the stored setting, with no local copy, so every server
        /// using the same configuration sees the change.
        /// </summary>
        public bool IsSecurityActivated
        {
            get
            {
                return _DAL.Configuration.GetConfiguration<bool>(ConfigParams.SECURITY_IS_SECURITY_ENABLED);
            }
            set
            {
                _DAL.Configuration.SetConfiguration(ConfigParams.SECURITY_IS_SECURITY_ENABLED, value);
            }
        }
        /// <summary>
        /// An empty or missing setting gives null, which GetProxy treats as "no primary". A
        /// non-empty string that is not a valid URI makes the Uri constructor throw.
        /// </summary>
        public Uri PrimarySecurityServerURL
        {
            get
            {
                string uri = _DAL.Configuration.GetConfiguration<string>(ConfigParams.SECURITY_PRIMARY_SECURITY_SERVER_URL);
                if (!string.IsNullOrEmpty(uri))
                    return new Uri(uri);
                return null;
            }
        }
        /// <summary>
        /// This server's admin password. It is checked against the RemoteAdminPassword that
        /// forwarding servers send.
        /// </summary>
        public string AdminPassword
        {
            get
            {
                string uri = _DAL.Configuration.GetConfiguration<string>(ConfigParams.SECURITY_ADMIN_PASSWORD);
                return uri;
            }
        }
        /// <summary>
        /// The value this server sends as RemoteAdminPassword when it forwards a login to the
        /// primary.
        /// </summary>
        public string RemoteAdminPassword
        {
            get
            {
                string uri = _DAL.Configuration.GetConfiguration<string>(ConfigParams.SECURITY_REMOTE_ADMIN_PASSWORD);
                return uri;
            }
        }
        /// <summary>
        /// With security off, or when this server is the primary, this is this server's own name.
        /// Otherwise the stored name is used. If nothing is stored, the primary is asked once and
        /// its answer saved; if that fails, the empty or null stored value is returned.
        /// </summary>
        public string PrimarySecurityServerPhysicalName
        {
            get
            {
                //is security activated
                if (this.IsSecurityActivated == true)
                {
                    //is this the active security Server
                    if (this.IsActiveSecurityServer == true)
                    {
                        //return This Server's PhysicalName
                        return _ServerPhysicalName;
                    }
                    else
                    {
                        //load from database
                        string realPhysicalName = _DAL.Configuration.GetConfiguration<string>(ConfigParams.SECURITY_PRIMARY_SECURITY_SERVER_PHYSICALNAME);

                        if (string.IsNullOrEmpty(realPhysicalName))
                        {
                            //Due to some previous reasons, parameter wasnt stored.
                            try
                            {
                                FENROBEXServerProxy proxy = GetProxy();
                                realPhysicalName = proxy.GetPhysicalName();
                                _DAL.Configuration.SetConfiguration<string>(ConfigParams.SECURITY_PRIMARY_SECURITY_SERVER_PHYSICALNAME, realPhysicalName);
                            }
                            catch { }
                        }

                        return realPhysicalName;
                    }
                }
                else //NO Security
                {
                    return _ServerPhysicalName;
                }
            }
        }
        public IServerDAL DAL
        {
            get 
            { 
                return _DAL; 
            }
            // Assigning the DAL is what creates and loads Configuration, so it must happen before
            // anything reads Configuration.
            set 
            { _DAL = value;
            LoadConfiguration();
            }
        }

        /// <summary>
        /// Stays null until a non-null DAL has been assigned.
        /// </summary>
        public AuthenticatorConfiguration Configuration
        {
            get { return _Configuration; }
        }

        /// <summary>
        /// Compared with Credentials.ServerPhysicalName to decide whether to cache a login, and
        /// with component names to map requests for the server itself to the tree root.
        /// </summary>
        public string ServerPhysicalName
        {
            get { return _ServerPhysicalName; }
            set { _ServerPhysicalName = value; }
        }
        public delegate void NotifyComponentsCollectionAndTreeNotSynchronized__delegate();
        /// <summary>
        /// Raised by AuthorizeAction when a component found in the collection has no node in the
        /// tree.
        /// </summary>
        public event NotifyComponentsCollectionAndTreeNotSynchronized__delegate eComponentsCollectionAndTreeNotSynchronized;
        void NotifyComponentsCollectionAndTreeNotSynchronized()
        {
            // Copying the handler before the null check keeps a subscriber removed on another
            // thread from causing a null call between the check and the invocation.
            NotifyComponentsCollectionAndTreeNotSynchronized__delegate handler = eComponentsCollectionAndTreeNotSynchronized;
            if (handler != null)
            {
                handler();
            }
        }

        #region Private Members
        /// <summary>
        /// Guards both cache maps. Every multi-step read or write of them that needs consistency
        /// takes this lock.
        /// </summary>
        private object _ActiveUsersLock = new object();
        /// <summary>
        /// Keyed by UserID. It holds the user data, including the password that FindUser and
        /// AuthorizeAction compare against.
        /// </summary>
        private Dictionary<int, UserData> _ActiveUsersCache;
        /// <summary>
        /// Load time per UserID, in UTC. It is compared with MAX_VALID_TIME_OF_ACTIVE_USER to
        /// expire entries.
        /// </summary>
        private Dictionary<int, DateTime> _ActiveUsersLoadTime;
        private IServerDAL _DAL;
        private AuthenticatorConfiguration _Configuration;
        private string _ServerPhysicalName;
        /// <summary>
        /// Used by AuthorizeAction for parent and child tests, and its root status by
        /// CheckIfPrimarySecurityServerIsOnline.
        /// </summary>
        private GenericTree<ISolsaVelBase> _ComponentsTree;
        /// <summary>
        /// Resolves physical names to components before their tree nodes are looked up.
        /// </summary>
        private SolsaVelCollection _Components;
        private SolsaVelLog _Logger;
        #endregion
    }
}
