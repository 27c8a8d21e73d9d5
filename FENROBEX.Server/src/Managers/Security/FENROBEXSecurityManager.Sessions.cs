/*
 * Keeps the live session table and the cache of User objects that sessions resolve to, and keeps
 * both current. The constructor registers RefreshSessions and RefreshSessionUsers as periodic
 * operations of the base service. The first drops idle or overlong sessions. The second reloads
 * each session's user from storage, closes sessions whose user is gone and swaps in a rebuilt user
 * dictionary. _sessionIDToSessions is guarded by _sessionsLock and _userIDToUsers by
 * _sessionsUsersLock; in this part the two are taken one after the other, never held together.
 * UpdateUserPassword saves new credentials, then closes the user's sessions and refreshes the
 * cache before raising its event.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.Threading;
using System.Security.Authentication;
using System.Diagnostics;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations;
using FENROBEX.Server.Managers.Configurations;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Common;
using FENROBEX.Server.Common.GlobalConfigurations;
using FENROBEX.Data.Exceptions;
using FENROBEX.Server.Managers.License;
using FENROBEX.Data.Permissions;
using FENROBEX.Server.Managers.Security.Data.Users;
using FENROBEX.Server.Managers.Security.Data.Groups;
using FENROBEX.Server.Common.Comunication;
using FENROBEX.Security;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Common;
using FENROBEX.Data.Permissions.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Server.Managers.Events;
using FENROBEX.PQZxml;
using FENROBEX.Server.Common.Events;
using FENROBEX.Server.Common.Utils;
using FENROBEX.Server.Components;
using FENROBEX.Service;
using TelroLor;

namespace FENROBEX.Server.Managers.Security
{
    using SolsaVel = FENROBEX.Server.Components.SolsaVel;
    /// <summary>
    /// FENROBEX Security manager
    /// </summary>
    public partial class FENROBEXSecurityManager : FENROBEXService
    {
        #region Const

        /// <summary>
        /// Period of the RefreshSessions sweep. With the 15-minute idle limit below, a silent
        /// session is removed between 15 and about 25 minutes after its last request, depending on
        /// where the sweep falls.
        /// </summary>
        private readonly PQZTimeSpan PERIODIC_TIME_FOR_REFRESH_SESSIONS = PQZTimeSpan.FromMinutes(10);
        /// <summary>
        /// Idle limit, measured from LastRequestTimeStamp; it is separate from the
        /// MaxSessionOpenHours limit, which counts from StartTime.
        /// </summary>
        private readonly PQZTimeSpan MAX_TIME_FOR_SESSION = PQZTimeSpan.FromMinutes(15);
        private readonly PQZTimeSpan PERIODIC_TIME_FOR_REFRESH_COMPONENTS_PERMISSION_LEVEL = PQZTimeSpan.FromMinutes(10);
        #endregion

        #region Members

        /// <summary>
        /// Identity of the built-in master admin, assigned once in Init. It never comes from
        /// storage, so RefreshSessionUsers carries its cache entry over instead of reloading it.
        /// </summary>
        private Guid _masterAdminID;
        /// <summary>
        /// The single master admin User instance; OpenSession hands this same object to every
        /// master admin login and overwrites its Credentials each time.
        /// </summary>
        private User _masterAdminUser;
        /// <summary>
        /// Open sessions by session ID. AddOnSession is not stored here, so the sweeps never expire
        /// it and lookups that use only this dictionary do not find it.
        /// </summary>
        private Dictionary<Guid, Session> _sessionIDToSessions;
        private System.Threading.ReaderWriterLockSlim _sessionsLock;
        /// <summary>
        /// Users that open sessions point to, with a permission level precomputed per component.
        /// RefreshSessionUsers replaces the whole dictionary, so readers take _sessionsUsersLock
        /// and copy what they need instead of keeping the reference.
        /// </summary>
        private Dictionary<Guid, User> _userIDToUsers;
        private System.Threading.ReaderWriterLockSlim _sessionsUsersLock;

        /// <summary>
        /// Cast to int and used as operation IDs when registering with AddOperation.
        /// </summary>
        private enum FENROBEXSecurityManagerOperation { RefreshSessions, RefreshSessionsUsers }

        #endregion

        #region ctor
        private FENROBEXSecurityManager()
            : base(FENROBEXServiceType.SecurityManager.ToString())
        {
            _sessionIDToSessions = new Dictionary<Guid, Session>();
            _sessionsLock = new ReaderWriterLockSlim();
            _userIDToUsers = new Dictionary<Guid, User>();
            _sessionsUsersLock = new ReaderWriterLockSlim();

            base.AddOperation((int)FENROBEXSecurityManagerOperation.RefreshSessions, RefreshSessions, PERIODIC_TIME_FOR_REFRESH_SESSIONS);
            // Internal session for add-ons: Master level, random IDs, never added to the session
            // table. GetSession, IsSessionOpenedByAdmin, IsSessionOpenedByDevice and the component
            // permission checks compare against its ID directly and grant it full rights.
            this.AddOnSession = new Session(Guid.NewGuid(), SecurityLevelType.Master, DateTime.Now.ToUniversalTime(), string.Empty, string.Empty, LoggedUserSourceType.Addon, string.Empty);
            base.AddOperation((int)FENROBEXSecurityManagerOperation.RefreshSessionsUsers, RefreshSessionUsers, PERIODIC_TIME_FOR_REFRESH_COMPONENTS_PERMISSION_LEVEL);

        }
        #endregion

        #region Sessions maintenance

        /// <summary>
        /// Runs only when the license supports session management. Holds the write lock for the
        /// whole sweep and collects IDs before removing, because removing from a Dictionary while
        /// enumerating its Values throws.
        /// </summary>
        private void RefreshSessions()
        {
            if (!FENROBEXLicenseManager.Instance.SupportSessionManagement())
                return;

            _sessionsLock.EnterWriteLock();
            try
            {
                List<Guid> sessionsToRemove = new List<Guid>();
                int maxSessionHours = 0;
                // 0 means no open-hours limit. With no server DAL the value stays 0; if reading
                // the setting throws, the setting is written back as 0 and the sweep continues
                // with no limit.
                try
                {
                    if (SolsaVelsManager.Instance.ServerDAL != null)
                        maxSessionHours = SolsaVelsManager.Instance.ServerDAL.GetLastConfiguration<int>(StandardConfigurationEnum.MaxSessionOpenHours);
                }
                catch
                {
                    SolsaVelsManager.Instance.ServerDAL.SetConfiguration(new ConfigurationParameterAndValue(StandardConfigurationEnum.MaxSessionOpenHours, new FENROBEXValue<int>(0, FENROBEXType.INT4)));
                    maxSessionHours = 0;
                }

                foreach (var session in _sessionIDToSessions.Values)
                {
                    // Idle test in PQZ ticks: a session whose last request came 16 minutes ago
                    // exceeds the 15-minute limit and is listed for removal.
                    if (PQZTimeSpan.FromPQZTicks(PQZDateTime.UtcNowTelroLor.TicksTelroLor - session.LastRequestTimeStamp) > MAX_TIME_FOR_SESSION)
                    {
                        sessionsToRemove.Add(session.SessionID);
                        WriteMessageLog("Session :" + session.SessionID.ToString() + " Was Closed while refreshing sessions", EventLogEntryType.Information);
                    }

                    // Age test from StartTime: with maxSessionHours 8, a session opened 9 hours
                    // ago is removed even if still active. A session failing both tests is listed
                    // twice; the second Remove just returns false.
                    TimeSpan openDuration = DateTime.Now.ToUniversalTime() - session.StartTime;
                    if (maxSessionHours > 0 && openDuration.TotalHours > maxSessionHours)
                    {
                        sessionsToRemove.Add(session.SessionID);
                        WriteMessageLog("Session :" + session.SessionID.ToString() + " Was Closed while refreshing sessions - Was open more than " + maxSessionHours.ToString() + " hours", EventLogEntryType.Information);
                    }
                }

                foreach (var sessionID in sessionsToRemove)
                    _sessionIDToSessions.Remove(sessionID);
            }
            finally
            {
                _sessionsLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Computes the user's component levels before taking the lock, so the component fetch runs
        /// unlocked. If the ID is already cached, the existing object stays and this one is dropped
        /// until RefreshSessionUsers rebuilds the dictionary.
        /// </summary>
        private void AddSessionUser(User user)
        {
            List<SolsaVel> components = SolsaVelsManager.Instance.GetAllComponents();
            user.RefreshComponentsPermissionLevel(components);

            _sessionsUsersLock.EnterWriteLock();
            try
            {
                if (!_userIDToUsers.ContainsKey(user.ID))
                    _userIDToUsers.Add(user.ID, user);
            }
            finally
            {
                _sessionsUsersLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Rebuilds the user cache from the current sessions: snapshot cached IDs, group session
        /// IDs by user ID, reload each user with no lock held, close sessions of users that no
        /// longer load, then swap in the new dictionary. Users with no session are dropped, except
        /// ones cached after the snapshot, which keeps a login that has cached its user but not yet
        /// added its session.
        /// </summary>
        private void RefreshSessionUsers()
        {
            var userIDToSessionIDs = new Dictionary<Guid, List<Guid>>();
            HashSet<Guid> knownUserIDs;
            _sessionsUsersLock.EnterReadLock();
            try
            {
                knownUserIDs = new HashSet<Guid>(_userIDToUsers.Keys);
            }
            finally
            {
                _sessionsUsersLock.ExitReadLock();
            }
            _sessionsLock.EnterReadLock();
            try
            {
                foreach (var session in _sessionIDToSessions.Values)
                {
                    List<Guid> sessionIDs;
                    if (!userIDToSessionIDs.TryGetValue(session.UserID, out sessionIDs))
                    {
                        sessionIDs = new List<Guid>();
                        userIDToSessionIDs.Add(session.UserID, sessionIDs);
                    }
                    sessionIDs.Add(session.SessionID);
                }
            }
            finally
            {
                _sessionsLock.ExitReadLock();
            }

            var refreshedUsers = new Dictionary<Guid, User>();
            var sessionsToRemove = new HashSet<Guid>();
            foreach (var item in userIDToSessionIDs)
            {
                // The master admin is not in storage, so its current cache entry is reused; if it
                // has none, its sessions stay open but resolve to no user.
                if (item.Key == _masterAdminID)
                {
                    User masterAdmin;
                    if (_userIDToUsers.TryGetValue(item.Key, out masterAdmin))
                        refreshedUsers.Add(item.Key, masterAdmin);
                }
                else
                {
                    // Full reload with permissions and groups; GetUser falls back to the in-memory
                    // users known only through directory groups. A null result means the user is
                    // gone, and all of that user's sessions are closed below.
                    User user = GetUser(item.Key, true, true, true);
                    if (user != null)
                    {
                        List<SolsaVel> components = SolsaVelsManager.Instance.GetAllComponents();
                        user.RefreshComponentsPermissionLevel(components);
                        refreshedUsers.Add(user.ID, user);
                    }
                    else
                    {
                        foreach (var sessionID in item.Value)
                            sessionsToRemove.Add(sessionID);
                    }
                }
            }

            // The write lock is taken only when there is something to close.
            if (sessionsToRemove.Count > 0)
            {
                _sessionsLock.EnterWriteLock();
                try
                {
                    foreach (var sessionID in sessionsToRemove)
                    {
                        _sessionIDToSessions.Remove(sessionID);
                        WriteMessageLog("Session :" + sessionID.ToString() + " was closed because the user no longer exists", EventLogEntryType.Warning);
                    }
                }
                finally
                {
                    _sessionsLock.ExitWriteLock();
                }
            }

            _sessionsUsersLock.EnterWriteLock();
            try
            {
                foreach (var pair in _userIDToUsers)
                {
                    // Keeps entries that were not in the snapshot and have no session yet.
                    // Example: the cache held A with no session, and after the snapshot a login
                    // cached B; A is dropped and B kept.
                    if (!knownUserIDs.Contains(pair.Key) && !userIDToSessionIDs.ContainsKey(pair.Key) && !refreshedUsers.ContainsKey(pair.Key))
                        refreshedUsers.Add(pair.Key, pair.Value);
                }
                _userIDToUsers = refreshedUsers;
            }
            finally
            {
                _sessionsUsersLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Closes every session of one user, forcing a new login; used after name, password or
        /// group changes and for the master admin. IDs are collected first for the same enumeration
        /// reason as in RefreshSessions.
        /// </summary>
        private void RemoveSessionsOfUser(Guid userID)
        {
            _sessionsLock.EnterWriteLock();
            try
            {
                List<Guid> sessionsToRemove = new List<Guid>();
                foreach (var session in _sessionIDToSessions.Values)
                {
                    if (session.UserID == userID)
                        sessionsToRemove.Add(session.SessionID);
                }

                foreach (var sessionID in sessionsToRemove)
                    _sessionIDToSessions.Remove(sessionID);
            }
            finally
            {
                _sessionsLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Handler for ComponentPermissionBulkChanged. An event naming a component refreshes just
        /// that component on each cached user, and does nothing if the component is no longer
        /// found. An empty ObjectID recomputes every component for every cached user. The user list
        /// is copied under the read lock and the users are updated without it.
        /// </summary>
        private void RefreshSessionUsersComponentsPermissionLevel(EventBase ev)
        {
            if (ev.ObjectID != Guid.Empty)
            {
                SolsaVel component = SolsaVelsManager.Instance.GetComponent(ev.ObjectID);
                if (component != null)
                    AddComponentToUsers(component);
            }
            else
            {
                IEnumerable<User> users;
                _sessionsUsersLock.EnterReadLock();
                try
                {
                    users = new List<User>(_userIDToUsers.Values);
                }
                finally
                {
                    _sessionsUsersLock.ExitReadLock();
                }

                List<SolsaVel> components = SolsaVelsManager.Instance.GetAllComponents();
                foreach (User user in users)
                    user.RefreshComponentsPermissionLevel(components);
            }
        }

        /// <summary>
        /// The event itself is not read; any permission-change event triggers a full cache reload.
        /// </summary>
        private void RefreshComponentsPermissionEvent(EventBase ev)
        {
            RefreshSessionUsers();
        }

        /// <summary>
        /// Changes the password of the user who owns sessionID. The master admin goes through
        /// UpdateMasterAdminUser after proving the old password. Other users need the
        /// ChangePassword action in their own permissions. When the stored name matches the
        /// session's name, the old password must match the one the session logged in with. The new
        /// password is then salted, hashed and saved, all the user's sessions are closed, the cache
        /// is refreshed, and only then is the event raised. An empty new password returns with
        /// nothing changed.
        /// </summary>
        internal void UpdateUserPassword(ConfigurationParameterAndValueContainer operationConfiguration, Guid sessionID)
        {
            // An unknown session or an uncached user returns without error.
            User sessionUser = Instance.GetUserIDBySession(sessionID);
            if (sessionUser == null)
                return;

            bool isCurrentUserLoggedOut = false;

            if (Instance.IsMasterAdmin(sessionUser.ID))
            {
                // A master admin change needs a session opened as the master admin plus the old
                // password; each failure throws rather than returning.
                if (!IsSessionIsMatserAdmin(sessionID))
                    throw new ErrorException(PQZStatus.OperationIsNotAllowed, "");

                string masterAdminOldPassword_hashed = string.Empty;
                if (!operationConfiguration.TryGetConfigurationValue<string>(StandardConfigurationEnum.UserOldPassword, out masterAdminOldPassword_hashed))
                    throw new ErrorException(PQZStatus.UserPasswordWasEmpty, "");
                string masterAdminOldPassword = string.Empty;
                // An old password that cannot be decrypted stays an empty string and is then
                // checked like any other value.
                try
                {
                    masterAdminOldPassword = Encryption.DecryptWithTripleDES(masterAdminOldPassword_hashed);
                }
                catch (Exception) { }
                if (IsMasterAdmin(Encryption.DecryptWithTripleDES(GetMasterAdminUserName()), masterAdminOldPassword))
                {
                    UpdateMasterAdminUser(operationConfiguration);
                    return;
                }
                throw new ErrorException(PQZStatus.WrongUserNameOrPassword, "");
            }

            // Only the user's own server actions count here; group permissions are not consulted.
            if (!sessionUser.Permissions.ServerActions.IsActionExists(ServerActionsEnum.ChangePassword))
                throw new ErrorException(PQZStatus.OperationIsNotAllowed, "");

            var userEvents = new List<SystemEvent>();
            // A fresh stored copy (permissions and groups, no group permissions) is what gets
            // modified and saved, not the cached session object.
            User userOld = SolsaVelsManager.Instance.ServerDAL.GetUser(sessionUser.ID, true, true, false);
            string userNameOld = userOld.Credentials.UserName;
            string userName_moderator = GetUserNameFromSessionID(sessionID);
            // The old password is demanded only when this is true, i.e. the stored name equals the
            // name cached for the session.
            bool isCurrentUser = userName_moderator.Equals(userNameOld);

            string newUserPassword = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.NewUserPassword);
            if (string.IsNullOrEmpty(newUserPassword))
                return;

            string calculatedPasswordString = Encryption.DecryptWithTripleDES(newUserPassword);

            if (isCurrentUser)
            {
                var curentSessionUserPassword = GetUserPasswordFromSessionID(sessionID);
                string userOldPassword = string.Empty;
                if (!operationConfiguration.TryGetConfigurationValue<string>(StandardConfigurationEnum.UserOldPassword, out userOldPassword))
                    throw new ErrorException(PQZStatus.UserPasswordWasEmpty, "");
                string userCalculatedOldPasswordString = string.Empty;
                try
                {
                    userCalculatedOldPasswordString = Encryption.DecryptWithTripleDES(userOldPassword);
                }
                catch (Exception) { }

                // GetUserPasswordFromSessionID returns the password OpenSession kept at login, so
                // the decrypted old value must equal what the user typed then.
                if (!userCalculatedOldPasswordString.Equals(curentSessionUserPassword))
                    throw new ErrorException(PQZStatus.WrongUserNameOrPassword, "");
            }

            // A new salt is made on each change; ValidateUser later rebuilds the same value with
            // GenerateKey(password, salt) and the same encryption before comparing.
            Encryption.GenerateKeyAndSalt(calculatedPasswordString, out string hash, out string salt);
            string password_hashed = Encryption.EncryptConstWithTripleDESWithKey(hash);

            userOld.Credentials.Password = password_hashed;
            userOld.Credentials.Salt = salt;

            // Always set on this path, so a password change always closes the user's sessions, the
            // caller's own included.
            isCurrentUserLoggedOut = true;
            var userPasswordList = new List<string>();
            userPasswordList.Add(userNameOld);
            var userPasswordEvent = new SystemEvent(SolsaVelsManager.Instance.ServerDAL.ServerGuid, EventClass.UserPasswordChanged,
                PQZDateTime.UtcNowTelroLor,
                userPasswordList, (byte)EventSeverity.Info, string.Empty, userName_moderator, "", "");
            userEvents.Add(userPasswordEvent);

            SolsaVelsManager.Instance.ServerDAL.InsertUser(userOld);

            if (isCurrentUserLoggedOut)
                RemoveSessionsOfUser(sessionUser.ID);

            // Runs after the sessions are gone, so the refresh drops the stale cached user along
            // with them.
            RefreshSessionUsers();

            foreach (var se in userEvents)
                FENROBEXEventManager.Instance.RaiseAndStoreEvent(se);
        }

        /// <summary>
        /// Returns the cached User, not an ID. Null when the session is unknown, is the
        /// AddOnSession, or its user is not cached.
        /// </summary>
        private User GetUserIDBySession(Guid sessionID)
        {
            User user = null;
            Session session;
            _sessionsLock.EnterReadLock();
            try
            {
                _sessionIDToSessions.TryGetValue(sessionID, out session);
            }
            finally
            {
                _sessionsLock.ExitReadLock();
            }

            if (session != null)
            {
                _sessionsUsersLock.EnterReadLock();
                try
                {
                    _userIDToUsers.TryGetValue(session.UserID, out user);
                }
                finally
                {
                    _sessionsUsersLock.ExitReadLock();
                }
            }
            return user;
        }

        #endregion
    }
}
