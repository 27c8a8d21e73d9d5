/*
 * Authenticates users and controls what their sessions may do, through a singleton created lazily
 * by Instance. Logins are checked against the master admin values in configuration, against stored
 * local users (salted key, then encrypted), or against domain and machine accounts through
 * System.DirectoryServices.AccountManagement. OpenSession then caches the User and opens a
 * session, enforcing the concurrent-user license by dropping a lower-priority session if one
 * qualifies. Permission queries resolve a session ID to its cached User, so stored changes reach
 * them only after RefreshSessionUsers. User and group changes are saved through the server DAL and
 * reported as system events. Init must run before logins, since it subscribes the cache handlers
 * and creates the master admin.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.Permissions;
using FENROBEX.Data.Permissions.Enums;
using FENROBEX.PQZxml;
using FENROBEX.Security;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Comunication;
using FENROBEX.Server.Common.Events;
using FENROBEX.Server.Common.GlobalConfigurations;
using FENROBEX.Server.Common.Utils;
using FENROBEX.Server.Components;
using FENROBEX.Server.DataBase.ServerDAL;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Managers.Configurations;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Server.Managers.License;
using FENROBEX.Server.Managers.Security.Data.Groups;
using FENROBEX.Server.Managers.Security.Data.Users;
using FENROBEX.Service;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Numerics;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Net.Http;

namespace FENROBEX.Server.Managers.Security
{
    /// <summary>
    /// FENROBEX Security manager
    /// </summary>
    public partial class FENROBEXSecurityManager : FENROBEXService
    {
        #region Members

        /// <summary>
        /// The backslash between domain and account name; names are split on it and only the first
        /// two parts are used.
        /// </summary>
        private const string SPLIT_BETWEEN_DOMAIN_AND_USERNAME = "\\";
        internal const string MASTERADMIN_NAME = "admin";
        /// <summary>
        /// Depth bound for GetGroupsRecursively, which starts at 1 on the user's direct groups and
        /// stops past 3. A chain user in G0 in G1 in G2 in G3 in G4 yields G0 to G3 but not G4. The
        /// bound also ends cyclic nesting.
        /// </summary>
        private const int MAX_GROUPS_LEVEL = 3;

        #endregion

        #region Singleton

        /// <summary>
        /// Volatile so the double-checked lock in Instance hands other threads a fully built
        /// manager.
        /// </summary>
        private static volatile FENROBEXSecurityManager _Instance = null;
        private static readonly object _Lock = new object();

        /// <summary>
        /// Return instance of manager.
        /// </summary>
        public static FENROBEXSecurityManager Instance
        {
            get
            {
                // The second null check inside the lock stops two threads that both saw null from
                // building two managers.
                if (_Instance == null)
                    lock (_Lock)
                        if (_Instance == null)
                            _Instance = new FENROBEXSecurityManager();
                return _Instance;
            }
        }

        #endregion

        #region Init

        /// <summary>
        /// Init default group of manager.
        /// </summary>
        public override void Init()
        {
            // Subscriptions route permission changes, component deletion and tag removal to the
            // cache handlers. The master admin ID and user are created only on the first Init, and
            // CreateMasterAdminUser reads _masterAdminID, so the ID is assigned first.
            FENROBEXEventManager.Instance.SubscribeEventClassHandler(EventClass.ComponentPermissionBulkChanged, RefreshSessionUsersComponentsPermissionLevel);
            FENROBEXEventManager.Instance.SubscribeEventClassHandler(EventClass.ComponentDeleted, RemoveComponentFromAllUsersAndGroupsExceptions);
            FENROBEXEventManager.Instance.SubscribeEventClassHandler(EventClass.TagRemovedFromUsersPermissions, RemoveTagsFromAllUsersAndGroupsExceptions);
            FENROBEXEventManager.Instance.SubscribeEventClassHandler(EventClass.ComponentPermissionBulkChangedUpdated, RefreshComponentsPermissionEvent);
            FENROBEXEventManager.Instance.SubscribeEventClassHandler(EventClass.OpeationsPermissionChanged, RefreshComponentsPermissionEvent);
            FENROBEXEventManager.Instance.SubscribeEventClassHandler(EventClass.OpeationsPermissionChangedUpdated, RefreshComponentsPermissionEvent);

            if (_masterAdminID == Guid.Empty)
            {
                _masterAdminID = Guid.NewGuid();
                _masterAdminUser = CreateMasterAdminUser();
            }
        }

        public override bool IsManagerCanRunWithoutLicense => false;

        #endregion

        #region masterAdmin

        /// <summary>
        /// Defaults apply whenever the DAL is absent or a master admin value is empty in
        /// configuration; the user name default is MASTERADMIN_NAME, encrypted.
        /// </summary>
        private readonly string DEFAULT_MASTERADMIN_PASSWORD = "<default-masteradmin-password>";
        private readonly string DEFAULT_MASTERADMIN_USER_NAME_HASHED = Encryption.EncryptWithTripleDES(FENROBEXSecurityManager.MASTERADMIN_NAME);
        private readonly string DEFAULT_MASTERADMIN_SALT = "<default-masteradmin-salt>";

        /// <summary>
        /// A blank user name or an empty password throws an ErrorException instead of returning
        /// false, so callers such as OpenSession see these cases as exceptions.
        /// </summary>
        public bool IsUserValid(Credentials userCredentials)
        {
            if (string.IsNullOrWhiteSpace(userCredentials.UserName))
                throw new ErrorException(PQZStatus.EmptyResult, "");

            if (string.IsNullOrEmpty(userCredentials.Password))
                throw new ErrorException(PQZStatus.UserPasswordWasEmpty, "");

            return ValidateUser(userCredentials.UserName, userCredentials.Password);
        }

        /// <summary>
        /// Return true if admin user name and password are equal to what we have in DB 
        /// </summary>
        /// <param name="userName">The password is not hashed and not encrpted</param>
        /// <param name="password">The password is not hashed and not encrpted</param>
        /// <returns>true if admin user name and password are equal to DB</returns>
        public bool IsMasterAdminUserAndPassword(string userName, string password)
        {
            string masterAdminPass, masterAdminuser, masterAdminSalt;
            // The given name is encrypted and compared with the stored name. The given password
            // becomes a key with the stored salt and is encrypted before comparing with the stored
            // password. Both must match.
            GetMasterAdminUserNameAndPassword(out masterAdminPass, out masterAdminuser, out masterAdminSalt);

            //hash the user name
            string userNameHashed = Encryption.EncryptWithTripleDES(userName);

            //hash the pass word
            string calculatedPasswordHashed = Encryption.EncryptConstWithTripleDESWithKey(Encryption.GenerateKey(password, masterAdminSalt));

            return String.Equals(userNameHashed, masterAdminuser) && String.Equals(calculatedPasswordHashed, masterAdminPass);
        }


        /// <summary>
        /// Returns the name in its encrypted form; callers decrypt it before use.
        /// </summary>
        public string GetMasterAdminUserName()
        {
            string masterAdminPass, masterAdminuser, masterAdminSalt;
            this.GetMasterAdminUserNameAndPassword(out masterAdminPass, out masterAdminuser, out masterAdminSalt);
            return masterAdminuser;
        }


        /// <summary>
        /// With no server DAL every value is a default. With a DAL, each of the three values falls
        /// back separately, so a stored password with an empty stored salt is paired with the
        /// default salt.
        /// </summary>
        private void GetMasterAdminUserNameAndPassword(out string masterAdminPass, out string masterAdminuser, out string masterAdminSalt)
        {
            //Client to server does not have server DAL managers
            if (SolsaVelsManager.Instance.ServerDAL == null)
            {
                masterAdminPass = this.GetDefaultMasterAdminPasswordHashed();
                masterAdminuser = this.GetDefaultMasterAdminUserNameHashed();
                masterAdminSalt = DEFAULT_MASTERADMIN_SALT;
            }
            else
            {
                //get masteradmin password was set in DB
                masterAdminPass = SolsaVelsManager.Instance.ServerDAL.GetLastConfiguration<string>(StandardConfigurationEnum.MasterAdminPassword);
                masterAdminuser = SolsaVelsManager.Instance.ServerDAL.GetLastConfiguration<string>(StandardConfigurationEnum.MasterAdminUserName);
                masterAdminSalt = SolsaVelsManager.Instance.ServerDAL.GetLastConfiguration<string>(StandardConfigurationEnum.MasterAdminSalt);

                // if the password is empty or in the DB set it to the default, the user will be able to change it. 
                if (string.IsNullOrEmpty(masterAdminPass))
                {
                    masterAdminPass = this.GetDefaultMasterAdminPasswordHashed();
                }
                if (string.IsNullOrEmpty(masterAdminuser))
                {
                    masterAdminuser = this.GetDefaultMasterAdminUserNameHashed();
                }
                if (string.IsNullOrEmpty(masterAdminSalt))
                {
                    masterAdminSalt = DEFAULT_MASTERADMIN_SALT;
                }
            }

        }

        /// <summary>
        /// Return the password hash default masterAdmin. Because this function was design to work not only on the server we need to cover that in the server the password might have been change
        /// </summary>
        /// <returns></returns>
        public string GetDefaultMasterAdminPasswordHashed()
        {
            string password = DEFAULT_MASTERADMIN_PASSWORD;
            string salt = DEFAULT_MASTERADMIN_SALT;
            // Built like stored passwords (key from password and salt, then encrypted), so it is
            // comparable with what IsMasterAdminUserAndPassword computes.
            return Encryption.EncryptConstWithTripleDESWithKey(Encryption.GenerateKey(password, salt));
        }

        public string GetDefaultMasterAdminUserNameHashed()
        {
            return DEFAULT_MASTERADMIN_USER_NAME_HASHED;
        }

        /// <summary>
        /// The session must exist, since GetSession returns null for unknown IDs and the result is
        /// used directly. The AddOnSession has a random user ID, so it never counts as the master
        /// admin here.
        /// </summary>
        public bool IsSessionIsMatserAdmin(Guid sessionID)
        {
            return GetSession(sessionID).UserID == _masterAdminUser.ID;
        }

        /// <summary>
        /// update the maste admin user name
        /// </summary>
        /// <param name="adminUserName"></param>
        public void UpdateMastAdminUserName(string adminUserName)
        {
            // Changes only the in-memory master admin user; UpdateMasterAdminUser writes
            // configuration separately.
            _masterAdminUser.Credentials.UserName = adminUserName;
        }
        #endregion
        #region Validate User

        /// <summary>
        /// Checks credentials in a fixed order: strip an optional domain prefix, try the master
        /// admin with the bare name, then a stored user for unprefixed names, else the directory.
        /// Because the prefix goes first, 'corp\admin' with the master admin password validates as
        /// the master admin. A failed directory check is retried against the machine store when the
        /// prefix equals the machine name, ignoring case.
        /// </summary>
        private bool ValidateUser(string userName, string password)
        {
            bool validCredentials = false;
            string domain = String.Empty;
            bool isLocalUser = true;
            ContextType contextType = System.DirectoryServices.AccountManagement.ContextType.Domain;
            // SSL for directory binding defaults to on; it is turned off only when the setting
            // reads OK and is false.
            ConfigurationParameterAndValue authenticationSlService = SolsaVelsManager.Instance.ServerDAL.GetLastConfiguration(new StandardConfiguration(StandardConfigurationEnum.UseADAuthenticationSsl, FENROBEXType.BOOL));
            bool isAuthenticationSlEnabled = true;
            if (authenticationSlService.Status == PQZStatus.OK)
            {
                isAuthenticationSlEnabled = (authenticationSlService.ConfigurationValue as FENROBEXValue<bool>).Value;
            }
            ContextOptions contextOptions = ContextOptions.Negotiate | ContextOptions.SecureSocketLayer;

            if (isAuthenticationSlEnabled == false)
                contextOptions = ContextOptions.Negotiate;
            if (PermissionUtils.IsDomainUserGroup(userName))
            {
                var splitRes = userName.Split(SPLIT_BETWEEN_DOMAIN_AND_USERNAME.ToCharArray());
                domain = splitRes[0];
                userName = splitRes[1];
                isLocalUser = false;
            }
            // try master admin login 
            if (IsMasterAdmin(userName, password))
            {
                validCredentials = true;
            }
            else if (isLocalUser)
            {
                var db = SolsaVelsManager.Instance.ServerDAL;
                if (db == null)
                    return false;

                // A stored user passes when the key built from the typed password and that user's
                // own salt, once encrypted, equals the stored password. No DAL or an unknown name
                // returns false.
                User user = db.GetUser(userName, false, false, false);
                if (user == null)
                    return false;

                string password_hashed = Encryption.EncryptConstWithTripleDESWithKey(Encryption.GenerateKey(password, user.Credentials.Salt));
                if (user.Credentials.Password == password_hashed)
                {
                    validCredentials = true;
                }

            }
            else
            {
                validCredentials = ValidateCredentials(contextType, contextOptions, domain, userName, password);
                if (validCredentials == false)
                {
                    if (domain.ToLower() == Environment.MachineName.ToLower()) // local user
                    {
                        contextType = System.DirectoryServices.AccountManagement.ContextType.Machine;
                        validCredentials = ValidateCredentials(contextType, contextOptions, domain, userName, password);
                    }
                }
            }

            return validCredentials;
        }

        private bool IsMasterAdmin(string userName, string password)
        {
            return IsMasterAdminUserAndPassword(userName, password);
        }

        internal bool IsMasterAdmin(Guid id)
        {
            return _masterAdminID == id;
        }

        /// <summary>
        /// Domain binding uses the service account from configuration; the machine store binds to
        /// the local computer and ignores domain. Any exception, such as an unreachable controller,
        /// gives false, the same as a wrong password. The context is disposed in finally.
        /// </summary>
        private bool ValidateCredentials(ContextType contextType, ContextOptions contextOptions, string domain, string userName, string password)
        {
            bool validCredentials = false;
            PrincipalContext pc = null;
            ConfigurationParameterAndValue authenticationSlService = SolsaVelsManager.Instance.ServerDAL.GetLastConfiguration(new StandardConfiguration(StandardConfigurationEnum.UseADAuthenticationSsl, FENROBEXType.BOOL));
            bool isAuthenticationSlEnabled = true;
            if (authenticationSlService.Status == PQZStatus.OK)
            {
                isAuthenticationSlEnabled = (authenticationSlService.ConfigurationValue as FENROBEXValue<bool>).Value;
            }
            ContextOptions contextOptionsSsl = ContextOptions.Negotiate | ContextOptions.SecureSocketLayer;

            if (isAuthenticationSlEnabled == false)
                contextOptionsSsl = ContextOptions.Negotiate;
            try
            {
                if (contextType == ContextType.Domain)
                {
                    var credentials = GetActiveDirectoryCredentials();
                    pc = new PrincipalContext(contextType, domain, null, contextOptionsSsl, credentials.UserName, credentials.Password);
                }
                else if (contextType == ContextType.Machine)
                    pc = new PrincipalContext(ContextType.Machine);

                validCredentials = pc.ValidateCredentials(userName, password, ContextOptions.Negotiate);

            }
            catch
            {
            }
            finally
            {
                if (pc != null)
                {
                    pc.Dispose();
                }
            }

            return validCredentials;
        }

        /// <summary>
        /// Lists all security groups of the domain, searched under GroupsBaseDN unless that is
        /// empty or the literal 'NoValue', or all groups of the machine. Directory errors become
        /// ErrorExceptions: server down gives CantConnectAd, an authentication failure BadFormat,
        /// two COM extended errors UserIsLocked, and anything else is logged as GENERAL_ERROR. A
        /// context type other than domain or machine returns null.
        /// </summary>
        private IEnumerable<string> GetActiveDirectoryGroups(string domain, ContextType contextType)
        {
            var groups = new List<string>();
            PrincipalContext pc = null;

            try
            {
                if (contextType == ContextType.Domain)
                {
                    var credentials = GetActiveDirectoryCredentials();
                    var configuration = SolsaVelsManager.Instance.ServerDAL.GetLastConfiguration(new StandardConfiguration(StandardConfigurationEnum.UseADAuthenticationSsl, FENROBEXType.BOOL));
                    bool enableSsl = true;
                    if (configuration.Status == PQZStatus.OK)
                    {
                        enableSsl = (configuration.ConfigurationValue as FENROBEXValue<bool>).Value;
                    }
                    ContextOptions contextOptions = ContextOptions.Negotiate | ContextOptions.SecureSocketLayer;
                    if (!enableSsl)
                        contextOptions = ContextOptions.Negotiate;
                    var groupsBaseDN = GetGroupsBaseDN();
                    if (string.IsNullOrEmpty(groupsBaseDN) || groupsBaseDN == "NoValue")
                        pc = new PrincipalContext(contextType, domain, null, contextOptions, credentials.UserName, credentials.Password);
                    else
                        pc = new PrincipalContext(contextType, domain, groupsBaseDN, contextOptions, credentials.UserName, credentials.Password);
                }
                else if (contextType == ContextType.Machine)
                    pc = new PrincipalContext(contextType, domain);

                if (pc == null)
                    return null;

                // PrincipalSearcher searches by example: an empty group with IsSecurityGroup set
                // matches only security groups in the domain.
                var gp = new GroupPrincipal(pc);

                if (contextType == ContextType.Domain)
                    gp.IsSecurityGroup = true;

                using (PrincipalSearcher ps = new PrincipalSearcher(gp))
                {
                    // A nonzero PageSize makes the domain search page through results instead of
                    // stopping at the server's size limit; it is set only for the domain store.
                    if (contextType != ContextType.Machine)
                        ((DirectorySearcher)ps.GetUnderlyingSearcher()).PageSize = 500;

                    foreach (var group in ps.FindAll())
                    {
                        var groupP = group as GroupPrincipal;
                        if (groupP != null)
                        {
                            groups.Add(groupP.Name);
                        }
                    }
                }
            }
            catch (PrincipalServerDownException e)
            {
                WriteMessageLog(e.Message, EventLogEntryType.Error);
                throw new ErrorException(PQZStatus.CantConnectAd, "");
            }
            catch (AuthenticationException)
            {
                throw new ErrorException(PQZStatus.BadFormat, "");
            }
            catch (DirectoryServicesCOMException e)
            {
                // These two extended error codes are reported as a locked account rather than a
                // general failure.
                if (e.ExtendedError == -2146893052 || e.ExtendedError == -2146893044)
                    throw new ErrorException(PQZStatus.UserIsLocked, "");

                WriteMessageLog(e.ToString(), EventLogEntryType.Error);
                throw new ErrorException(PQZStatus.GENERAL_ERROR, "");
            }
            catch (Exception e)
            {
                WriteMessageLog(e.ToString(), EventLogEntryType.Error);
                throw new ErrorException(PQZStatus.GENERAL_ERROR, "");
            }
            finally
            {
                if (pc != null)
                {
                    pc.Dispose();
                }
            }
            return groups;
        }


        /// <summary>
        /// Lists a user's groups, binding to the domain with that user's own name and password.
        /// Direct groups come first, then up to three further levels of their parent groups, and
        /// the HashSet removes repeats. Any failure is swallowed and whatever was collected,
        /// possibly nothing, is returned.
        /// </summary>
        private IEnumerable<string> GetUserActiveDirectoryGroups(string domain, ContextType contextType, string userName, string password)
        {
            HashSet<string> groups = new HashSet<string>();
            PrincipalContext pc = null;
            try
            {
                if (contextType == ContextType.Domain)
                {
                    GetActiveDirectoryCredentials();
                    ConfigurationParameterAndValue authenticationSlService = SolsaVelsManager.Instance.ServerDAL.GetLastConfiguration(new StandardConfiguration(StandardConfigurationEnum.UseADAuthenticationSsl, FENROBEXType.BOOL));
                    bool isAuthenticationSlEnabled = true;
                    if (authenticationSlService.Status == PQZStatus.OK)
                    {
                        isAuthenticationSlEnabled = (authenticationSlService.ConfigurationValue as FENROBEXValue<bool>).Value;
                    }
                    ContextOptions contextOptions = ContextOptions.Negotiate | ContextOptions.SecureSocketLayer;

                    if (isAuthenticationSlEnabled == false)
                        contextOptions = ContextOptions.Negotiate;
                    pc = new PrincipalContext(contextType, domain, null, contextOptions, userName, password);
                }
                else if (contextType == ContextType.Machine)
                    pc = new PrincipalContext(contextType, domain);

                if (pc == null)
                    return null;

                // An account that cannot be found gives an empty set without error.
                UserPrincipal user = UserPrincipal.FindByIdentity(pc, userName);
                if (user != null)
                {
                    List<GroupPrincipal> currGroups = new List<GroupPrincipal>();
                    PrincipalSearchResult<Principal> res = user.GetGroups();
                    foreach (Principal principal in res)
                    {
                        if (principal is GroupPrincipal)
                        {
                            groups.Add(principal.Name);
                            currGroups.Add((GroupPrincipal)principal);
                        }
                    }

                    //levels
                    foreach (GroupPrincipal gp in currGroups)
                    {
                        groups.Add(gp.Name);
                        foreach (Principal p in GetGroupsRecursively(gp, 1))
                        {
                            groups.Add(p.Name);
                        }
                    }
                }
            }
            catch
            {
            }
            finally
            {
                if (pc != null)
                {
                    pc.Dispose();
                }
            }
            return groups;
        }

        /// <summary>
        /// Returns each parent group of principal and, recursively, their parents while level is at
        /// most MAX_GROUPS_LEVEL; the caller starts at level 1.
        /// </summary>
        private HashSet<Principal> GetGroupsRecursively(Principal principal, int level)
        {
            HashSet<Principal> ret = new HashSet<Principal>();
            if (level > MAX_GROUPS_LEVEL)
                return ret;
            foreach (Principal p in principal.GetGroups())
            {
                ret.Add(p);
                var rec = GetGroupsRecursively(p, level + 1);
                if (rec != null)
                    foreach (Principal recP in rec)
                    {
                        ret.Add(recP);
                    }
            }
            return ret;
        }


        /// <summary>
        /// Lists the SamAccountName of every user in the domain, under UsersBaseDN unless that is
        /// empty or 'NoValue', or on the machine. Errors map as in GetActiveDirectoryGroups, except
        /// that an authentication failure here becomes UserIsLocked.
        /// </summary>
        private IEnumerable<string> GetActiveDirectoryUsers(string domain, ContextType contextType)
        {
            var users = new List<string>();
            PrincipalContext pc = null;

            try
            {
                if (contextType == ContextType.Domain)
                {
                    var credentials = GetActiveDirectoryCredentials();

                    var configurationService = SolsaVelsManager.Instance.ServerDAL.GetLastConfiguration(new StandardConfiguration(StandardConfigurationEnum.UseADAuthenticationSsl, FENROBEXType.BOOL));
                    bool enableSsl = true;
                    if (configurationService.Status == PQZStatus.OK)
                    {
                        enableSsl = (configurationService.ConfigurationValue as FENROBEXValue<bool>).Value;
                    }
                    ContextOptions contextOptions = ContextOptions.Negotiate | ContextOptions.SecureSocketLayer;
                    if (!enableSsl)
                        contextOptions = ContextOptions.Negotiate;
                    var usersBaseDN = GetUsersBaseDN();
                    if (string.IsNullOrEmpty(usersBaseDN) || usersBaseDN == "NoValue")
                        pc = new PrincipalContext(contextType, domain, null, contextOptions, credentials.UserName, credentials.Password);
                    else
                        pc = new PrincipalContext(contextType,domain, usersBaseDN, contextOptions, credentials.UserName, credentials.Password);
                }
                else if (contextType == ContextType.Machine)
                    pc = new PrincipalContext(contextType, domain);

                if (pc == null)
                    return null;

                UserPrincipal user = new UserPrincipal(pc);
                if (user != null)
                {
                    PrincipalSearcher ps = new PrincipalSearcher(user);
                    if (contextType != ContextType.Machine)
                        ((DirectorySearcher)ps.GetUnderlyingSearcher()).PageSize = 500;

                    PrincipalSearchResult<Principal> res = ps.FindAll();

                    if (res != null)
                    {

                        foreach (Principal principal in res)
                        {
                            users.Add(principal.SamAccountName);
                        }
                    }
                }
            }
            catch (PrincipalServerDownException e)
            {
                WriteMessageLog(e.Message, EventLogEntryType.Error);
                throw new ErrorException(PQZStatus.CantConnectAd, "");
            }
            catch (AuthenticationException)
            {
                throw new ErrorException(PQZStatus.UserIsLocked, "");
            }
            catch (DirectoryServicesCOMException e)
            {
                if (e.ExtendedError == -2146893052 || e.ExtendedError == -2146893044)
                    throw new ErrorException(PQZStatus.UserIsLocked, "");

                WriteMessageLog(e.ToString(), EventLogEntryType.Error);
                throw new ErrorException(PQZStatus.GENERAL_ERROR, "");
            }
            catch (Exception e)
            {
                WriteMessageLog(e.ToString(), EventLogEntryType.Error);
                throw new ErrorException(PQZStatus.GENERAL_ERROR, "");
            }
            finally
            {
                if (pc != null)
                {
                    pc.Dispose();
                }
            }
            return users;
        }

        /// <summary>
        /// Returns the account names of a group's users. GetMembers(true) expands nested groups and
        /// only user principals are kept. An unknown group gives an empty set; any exception is
        /// swallowed and the partial set is returned.
        /// </summary>
        private IEnumerable<string> GetGroupActiveDirectoryUsers(string domain, ContextType contextType, string groupName)
        {
            HashSet<string> users = new HashSet<string>();
            PrincipalContext pc = null;

            try
            {
                if (contextType == ContextType.Domain)
                {
                    var credentials = GetActiveDirectoryCredentials();
                    var configurationService = SolsaVelsManager.Instance.ServerDAL.GetLastConfiguration(new StandardConfiguration(StandardConfigurationEnum.UseADAuthenticationSsl, FENROBEXType.BOOL));
                    bool enableSsl = true;
                    if (configurationService.Status == PQZStatus.OK)
                    {
                        enableSsl = (configurationService.ConfigurationValue as FENROBEXValue<bool>).Value;
                    }
                    ContextOptions contextOptions = ContextOptions.Negotiate | ContextOptions.SecureSocketLayer;
                    if (!enableSsl)
                        contextOptions = ContextOptions.Negotiate;
                    pc = new PrincipalContext(contextType, domain, null, contextOptions, credentials.UserName,
                        credentials.Password);
                }
                else if (contextType == ContextType.Machine)
                    pc = new PrincipalContext(contextType, domain);

                if (pc == null)
                    return null;

                GroupPrincipal group = GroupPrincipal.FindByIdentity(pc, groupName);
                if (group != null)
                {
                    foreach (var principal in group.GetMembers(true))
                    {
                        if (principal is UserPrincipal)
                            users.Add(principal.SamAccountName);
                    }
                }
            }
            catch
            {
            }
            finally
            {
                if (pc != null)
                {
                    pc.Dispose();
                }
            }
            return users;
        }

        /// <summary>
        /// The service account for domain searches is kept encrypted in configuration and decrypted
        /// on every call.
        /// </summary>
        private Credentials GetActiveDirectoryCredentials()
        {
            var userName =
                Encryption.DecryptWithTripleDES(
                    FENROBEXConfigurationManager.Instance.GetLastConfiguration<string>(
                        StandardConfigurationEnum.AdUserNameHashed));
            var password =
                Encryption.DecryptWithTripleDES(
                    FENROBEXConfigurationManager.Instance.GetLastConfiguration<string>(
                        StandardConfigurationEnum.AdPasswordHashed));

            var credentials = new Credentials(userName, password);
            return credentials;
        }

        private string GetUsersBaseDN()
        {
            var usersBaseDN =
                    FENROBEXConfigurationManager.Instance.GetLastConfiguration<string>(
                        StandardConfigurationEnum.UsersBaseDN);

            return usersBaseDN;
        }

        private string GetGroupsBaseDN()
        {
            var groupsBaseDN =
                    FENROBEXConfigurationManager.Instance.GetLastConfiguration<string>(
                        StandardConfigurationEnum.GroupsBaseDN);

            return groupsBaseDN;
        }

        /// <summary>
        /// Handler for ComponentDeleted. It removes the component from every non-admin user and
        /// from the exceptions of every non-admin group, saving each, then reloads the session
        /// cache. Only the first ComponentID in the event is used. Any exception, such as a missing
        /// or malformed ID, ends the handler silently, and users or groups already saved stay
        /// changed.
        /// </summary>
        private void RemoveComponentFromAllUsersAndGroupsExceptions(EventBase eventBase)
        {
            try
            {
                var sr = eventBase as SystemEvent;
                if (sr == null)
                    return;

                ListValuesContainer<string> componentIDToRemove;
                sr.ConfigurationArgs.TryGetConfigurationValue(StandardConfigurationEnum.ComponentID, out componentIDToRemove);
                string componentIDToRemoveString = componentIDToRemove.First();
                var guid = new Guid(componentIDToRemoveString);
                foreach (User fenrobexUser in Instance.GetUsers(true, true, true))
                {
                    fenrobexUser.RemoveComponentFromUser(guid);
                    SolsaVelsManager.Instance.ServerDAL.InsertUser(fenrobexUser);
                }

                foreach (Group group in Instance.GetGroups(true, true))
                {
                    // we should not remove light group permissions for deleted component, because we can lose light group permissions
                    if (!group.Permissions.IsAdmin)
                    {
                        // remove lego permissions for deleted component
                        group.Permissions.Exceptions.RemoveException(guid);

                        SolsaVelsManager.Instance.ServerDAL.InsertGroup(group);
                    }
                }

                Instance.RefreshSessionUsers();
            }
            catch { }
        }

        /// <summary>
        /// Handler for TagRemovedFromUsersPermissions, with the same pattern. The tag list is
        /// parsed from the event's STD_TAGS_LIST value and removed from non-admin users and
        /// non-admin groups, each saved, then the cache is reloaded. Failures are swallowed.
        /// </summary>
        private void RemoveTagsFromAllUsersAndGroupsExceptions(EventBase eventBase)
        {
            try
            {
                var sr = eventBase as SystemEvent;
                if (sr == null)
                    return;

                var tagsToRemove = PQZxmlReader.ReadConfigurationList(sr.ConfigurationArgs.GetConfigurationValue<string>(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_TAGS_LIST)), false);
                foreach (User fenrobexUser in Instance.GetUsers(true, true, true))
                {
                    fenrobexUser.RemoveTags(tagsToRemove);
                    SolsaVelsManager.Instance.ServerDAL.InsertUser(fenrobexUser);
                }

                foreach (Group group in Instance.GetGroups(true, true))
                {
                    if (!group.Permissions.IsAdmin)
                    {
                        group.Permissions.RemoveTags(tagsToRemove);
                        SolsaVelsManager.Instance.ServerDAL.InsertGroup(group);
                    }
                }

                Instance.RefreshSessionUsers();
            }
            catch { }
        }

        internal string GetUserActiveDirectoryUserEmail(User user)
        {
            string[] userNameParts = user.Credentials.UserName.Split(SPLIT_BETWEEN_DOMAIN_AND_USERNAME.ToCharArray());
            if (userNameParts.Length != 2)
                return string.Empty;

            var domainName = userNameParts[0];
            var userName = userNameParts[1];

            var configurationService =
                SolsaVelsManager.Instance.ServerDAL.GetLastConfiguration(new StandardConfiguration(StandardConfigurationEnum.UseADAuthenticationSsl, FENROBEXType.BOOL));
            bool enableSsl = true;
            if (configurationService.Status == PQZStatus.OK)
            {
                enableSsl = (configurationService.ConfigurationValue as FENROBEXValue<bool>).Value;
            }
            return CommonNetworkUtils.GetAciveDirectoryUserEmail(userName, domainName, enableSsl);
        }

        #endregion

        #region Components Permission

        /// <summary>
        /// Add-on and admin sessions (Advance or Master) always get Write. Others read the level
        /// cached on the session's user, computed by RefreshComponentsPermissionLevel. An unknown
        /// session, or a component with no entry, returns false.
        /// </summary>
        public bool TryGetComponentPermissionLevel(Guid sessionID, Guid componentID, out PermissionLevel compPermissionLevel)
        {
            if (sessionID == AddOnSession.SessionID || IsSessionOpenedByAdmin(sessionID))
            {
                compPermissionLevel = PermissionLevel.Write;
                return true;
            }

            compPermissionLevel = PermissionLevel.None;
            User user;
            if (!TryGetUserFromSessionID(sessionID, out user))
                return false;

            return user.ComponentsWithPermissionLevel.TryGetValue(componentID, out compPermissionLevel);
        }

        /// <summary>
        /// Checks run in order: add-on session, unknown session (GENERAL_ERROR), admin user, no
        /// values (OperationIsNotAllowed), then Write on the given tags from the user's or a
        /// group's rules. Failing the tag check also returns GENERAL_ERROR.
        /// </summary>
        public PQZStatus CanAddComponent(Guid sessionID, ConfigurationParameterAndValueContainer values)
        {
            if (sessionID == AddOnSession.SessionID)
                return PQZStatus.OK;

            PQZStatus status;
            User user;
            if (!TryGetUserFromSessionID(sessionID, out user))
                status = PQZStatus.GENERAL_ERROR;
            else if (user.IsAdminOrBelongsToAdminGroup())
                status = PQZStatus.OK;
            else if (values == null)
                status = PQZStatus.OperationIsNotAllowed;
            else if (DoTagsHaveWritePermissions(values, sessionID))
                status = PQZStatus.OK;
            else
                status = PQZStatus.GENERAL_ERROR;

            return status;
        }

        /// <summary>
        /// No cached level gives PermissionNotFound unless the session is an admin one; a cached
        /// level below Write gives OperationIsNotAllowed.
        /// </summary>
        public PQZStatus CanDeleteComponent(Guid sessionID, Guid componentID)
        {
            PermissionLevel permissionLevel;
            if (!TryGetComponentPermissionLevel(sessionID, componentID, out permissionLevel))
            {
                if (GetSession(sessionID) != null && IsSessionOpenedByAdmin(sessionID))
                    return PQZStatus.OK;

                return PQZStatus.PermissionNotFound;
            }

            if (permissionLevel != PermissionLevel.Write)
                return PQZStatus.OperationIsNotAllowed;

            return PQZStatus.OK;
        }

        /// <summary>
        /// Groups the values of the user's own Write rules by parameter; group rules are not
        /// included. Two Write rules on parameter P with values 1 and 2 give {P: [1, 2]}, and
        /// repeats are kept. An unknown session returns an empty dictionary.
        /// </summary>
        public Dictionary<ConfigurationParameterBase, List<BaseValue>> GetTagsAndValuesWithWritePermissions(Guid sessionID)
        {
            User user;
            var tagsAndValues = new Dictionary<ConfigurationParameterBase, List<BaseValue>>();
            if (!TryGetUserFromSessionID(sessionID, out user))
                return tagsAndValues;

            if (user.Permissions != null)
            {
                foreach (PermissionRule rule in user.Permissions.Rules)
                {
                    if (rule.Permission != PermissionLevel.Write)
                        continue;

                    foreach (ConfigurationParameterAndValue part in rule.GetRuleParts())
                    {
                        List<BaseValue> values;
                        if (!tagsAndValues.TryGetValue(part.ConfigurationParameter, out values))
                        {
                            values = new List<BaseValue>();
                            tagsAndValues[part.ConfigurationParameter] = values;
                        }
                        values.Add(part.ConfigurationValue);
                    }
                }
            }
            return tagsAndValues;
        }

        /// <summary>
        /// Write from the user's own rules wins first; otherwise the first group whose rules give
        /// Write.
        /// </summary>
        private bool DoTagsHaveWritePermissions(ConfigurationParameterAndValueContainer values, Guid sessionID)
        {
            User user;
            if (!TryGetUserFromSessionID(sessionID, out user))
                return false;

            if (user.GetRullPermission(values) == PermissionLevel.Write)
                return true;

            if (user.Groups != null)
            {
                foreach (var group in user.Groups)
                {
                    if (group.Permissions.GetRullPermission(values) == PermissionLevel.Write)
                        return true;
                }
            }
            return false;
        }

        #endregion

        #region Operation Permission

        /// <summary>
        /// An unknown session gets every requested operation as false, and an admin user gets every
        /// one as true, plus the license flag. Anyone else is decided per operation from the user's
        /// and groups' permissions.
        /// </summary>
        internal ConfigurationParameterAndValueContainer GetUserPermissions(Guid sessionID, ConfigurationParameterAndValueContainer operationConfiguration)
        {
            var returnVal = new ConfigurationParameterAndValueContainer();
            User user = null;
            if (!this.TryGetUserFromSessionID(sessionID, out user))
                return SetUserAuthorizedOperations(operationConfiguration, false);
            if (user.IsAdminOrBelongsToAdminGroup())
                returnVal = SetUserAuthorizedOperations(operationConfiguration, true);
            else
                returnVal = SetUserAuthorizedOperations(operationConfiguration, user);

            return returnVal;
        }

        /// <summary>
        /// An operation is allowed if the user's permissions or any single group's permissions
        /// allow it. Requested parameters that are not operation flags are left out of the answer.
        /// </summary>
        private ConfigurationParameterAndValueContainer SetUserAuthorizedOperations(ConfigurationParameterAndValueContainer operationConfiguration, User user)
        {
            ConfigurationParameterAndValueContainer permission = new ConfigurationParameterAndValueContainer();
            foreach (var parameter in operationConfiguration.GetAllConfigurationsParameter())
            {
                if (IsValidOperationParameter(parameter))
                {
                    bool permissionFlag = user.Permissions.IsOperationAuthorized(parameter as StandardConfiguration);
                    //go over groups permission
                    if (!permissionFlag && user.Groups != null)
                        foreach (var group in user.Groups)
                        {
                            if (permissionFlag == false)
                                permissionFlag = group.Permissions.IsOperationAuthorized(parameter as StandardConfiguration);
                        }
                    var val = new ConfigurationParameterAndValue(parameter, new FENROBEXValue<bool>(permissionFlag, FENROBEXType.BOOL));
                    permission.Add(val);
                }
            }
            return permission;
        }

        /// <summary>
        /// Gives every requested operation the same flag. When granting all and the license does
        /// not allow user management, UsersLicenseAllowed is also added as false.
        /// </summary>
        private ConfigurationParameterAndValueContainer SetUserAuthorizedOperations(ConfigurationParameterAndValueContainer requestedOperation, bool permissionFlag)
        {
            ConfigurationParameterAndValueContainer permission = new ConfigurationParameterAndValueContainer();
            foreach (var parameter in requestedOperation.GetAllConfigurationsParameter())
            {
                if (IsValidOperationParameter(parameter))
                {
                    var val = new ConfigurationParameterAndValue(parameter, new FENROBEXValue<bool>(permissionFlag, FENROBEXType.BOOL));
                    permission.Add(val);
                }
            }


            if (permissionFlag && !FENROBEXLicenseManager.Instance.UserManagementAllowed)
            {
                permission.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.OPEATIONaCTION_UsersLicenseAllowed), new FENROBEXValue<bool>(false, FENROBEXType.BOOL));
            }

            return permission;
        }

        /// <summary>
        /// Eight operation parameters are recognized. Every parameter must be a
        /// StandardConfiguration: otherwise the cast yields null and reading ParameterEnum throws.
        /// </summary>
        private bool IsValidOperationParameter(ConfigurationParameterBase permissionParam)
        {
            StandardConfigurationEnum val = (permissionParam as StandardConfiguration).ParameterEnum;
            switch (val)
            {
                // Manager operations
                case StandardConfigurationEnum.OPEATIONaCTION_CloseOtherUsersAllowed:
                case StandardConfigurationEnum.OPEATIONaCTION_EventsDBSchemaAndDataEditingAllowed:
                case StandardConfigurationEnum.OPEATIONaCTION_DataBaseSchemaAndDataEditingAllowed:
                case StandardConfigurationEnum.OPEATIONaCTION_ApplyFullDownSamplingAllowed:
                case StandardConfigurationEnum.OPEATIONaCTION_ClearAllTablesInDataBase:
                case StandardConfigurationEnum.OPEATIONaCTION_ComponentsUserUpdateExceptionAllowed:
                case StandardConfigurationEnum.OPEATIONaCTION_UsersLicenseAllowed:
                case StandardConfigurationEnum.OPEATIONaCTION_ConfigurationChangesAllowed:
                    return true;
                default:
                    return false;
            }
        }

        public AuthenticationProviderType GetUserGroupAuthenticationProviderType(string userOrGroupName)
        {
            string domain = string.Empty;
            var type = AuthenticationProviderType.LocalProvider;
            if (PermissionUtils.IsDomainUserGroup(userOrGroupName))
            {
                domain = userOrGroupName.Split(SPLIT_BETWEEN_DOMAIN_AND_USERNAME.ToCharArray())[0];
                domain = domain.ToLower();
            }
            string domainName =
                FENROBEXConfigurationManager.Instance.GetLastConfiguration<string>(
                    StandardConfigurationEnum.CurrentActiveDirectoryDomainName);
            domainName = domainName.ToLower();

            if (domain == String.Empty)
                type = AuthenticationProviderType.MasterAdmin;
            else if (domain == domainName)
                type = AuthenticationProviderType.ActiveDirectoryProvider;
            else if (domain.ToLower() == FENROBEXGlobalConfigurations.Instance.LocalMachineName.ToLower())
                type = AuthenticationProviderType.LocalMachineProvider;

            return type;
        }



        #endregion

        # region Managers Operations

        /// <summary>
        /// Returns list of all users with zero or greater permission level, without license limitation
        /// </summary>
        public List<User> GetUsers(bool isUserPermissionsNeeded, bool isUserGroupsNeeded, bool excludeAdmins)
        {
            // excludeAdmins filters on each user's own IsAdmin flag; membership in an admin group
            // does not exclude a user.
            var usersListNoPermissions = SolsaVelsManager.Instance.ServerDAL.GetUsers(isUserPermissionsNeeded, isUserGroupsNeeded);
            var usersList = new List<User>();

            foreach (var user in usersListNoPermissions)
            {
                if (excludeAdmins)
                {
                    if (!user.Permissions.IsAdmin)
                    {
                        usersList.Add(user);
                    }
                }
                else
                {
                    usersList.Add(user);
                }
            }
            return usersList;
        }

        /// <summary>
        /// get user if user alredy exists in dB or from active directory
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <param name="isUserPermissionsNeeded"></param>
        /// <param name="isUserGroupsNeeded"></param>
        /// <param name="isGroupPermissionsNeeded"></param>
        /// <returns></returns>
        public User GetUser(string userName, string password, bool isUserPermissionsNeeded, bool isUserGroupsNeeded, bool isGroupPermissionsNeeded)
        {
            // Loads the stored user by trimmed name, then adds every stored group whose name is
            // among the user's directory groups, found with the given password. A user absent from
            // storage who matches a group gets an in-memory User with a fresh ID, cached by name
            // and ID so later logins reuse it. No stored user and no matching group returns null.
            // Unprefixed names have no directory groups and come back as stored.
            var user = SolsaVelsManager.Instance.ServerDAL.GetUser(userName.Trim(), isUserPermissionsNeeded, isUserGroupsNeeded, isGroupPermissionsNeeded);

            var adUserGroups = GetUserActiveDirectoryGroups(userName, password);
            var allGroups = GetGroups(true, false);
            foreach (var adGroup in allGroups)
            {
                if (adUserGroups.Contains(adGroup.Name))
                {
                    if (user == null)
                    {
                        // Keyed by trimmed name, so ' u1' and 'u1' reach the same directory-only
                        // user.
                        if (!_userOnlyWithGroupToUser.TryGetValue(userName.Trim(), out user))
                        {
                            user = new User();
                            user.ID = Guid.NewGuid();
                            _userOnlyWithGroupToUser[userName.Trim()] = user;
                            _userOnlyWithGroupIDToUser[user.ID] = user;
                        }
                    }
                    if (user.Groups == null)
                        user.Groups = new List<Group>();
                    if (user.Permissions == null)
                        user.Permissions = new Permission();

                    user.Groups.Add(adGroup);
                }
            }

            return user;
        }
        /// <summary>
        /// Admin users and unknown sessions are always allowed. Otherwise the limits, in hours,
        /// from the user and from each group are gathered and the smallest applies: with user 48
        /// and group 24, a 30-hour query fails and a 20-hour one passes. No limits means unlimited.
        /// Negative periods and limits count by absolute value; an exception is logged and the
        /// query allowed.
        /// </summary>
        internal bool IsQueryPeriodAllowed(Guid session, long queryPeriodInPQZTicks)
        {
            bool retVal = true;
            try
            {
                User user;
                if (this.TryGetUserFromSessionID(session, out user))
                {
                    if (user.IsAdminOrBelongsToAdminGroup())
                        return true;
                    var timeDuration = TelroLor.PQZTimeSpan.FromPQZTicks(Math.Abs(queryPeriodInPQZTicks)).TimeSpanDateTimeFormat;

                    List<double> dutationToCheckAgainst = new List<double>();

                    if (user.Permissions.ServerActions.QueryPeriod != null)
                    {
                        dutationToCheckAgainst.Add(user.Permissions.ServerActions.QueryPeriod.Value);
                    }

                    if (user.Groups?.Count > 0)
                    {
                        foreach (var group in user.Groups)
                        {
                            if (group.Permissions.ServerActions.QueryPeriod != null)
                                dutationToCheckAgainst.Add(group.Permissions.ServerActions.QueryPeriod.Value);
                        }
                    }

                    if (dutationToCheckAgainst.Count == 0) // No limitation
                        retVal = true;
                    else
                        retVal = TimeSpan.FromHours(Math.Abs(dutationToCheckAgainst.Min())) >= timeDuration;
                }
            }
            catch (Exception e)
            {
                this.WriteMessageLog(e.ToString(), EventLogEntryType.Error);
            }
            return retVal;
        }

        /// <summary>
        /// get user if alredy exists in dB or from active directory
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="isUserPermissionsNeeded"></param>
        /// <param name="isUserGroupsNeeded"></param>
        /// <param name="isGroupPermissionsNeeded"></param>
        /// <returns></returns>
        public User GetUser(Guid userID, bool isUserPermissionsNeeded, bool isUserGroupsNeeded, bool isGroupPermissionsNeeded)
        {
            // Storage first; on a miss, the in-memory users known only through directory groups.
            var user = SolsaVelsManager.Instance.ServerDAL.GetUser(userID, isUserPermissionsNeeded, isUserGroupsNeeded, isGroupPermissionsNeeded);
            if (user == null)
            {
                _userOnlyWithGroupIDToUser.TryGetValue(userID, out user);
            }

            return user;
        }

        /// <summary>
        /// Add the user to pqz
        /// </summary>
        public Guid AddUser(ConfigurationParameterAndValueContainer configurations, Guid sessionID)
        {
            //Create the user
            var newUser = new User();

            // Creates a user from configuration. The name is trimmed, lowercased and rejected if
            // already stored; then come groups by ID, a permission string or empty permissions,
            // optional mail, and priority defaulting to 1. The user is saved before the UserAdded
            // event, which names the session's user as the one who acted.
            newUser.ID = Guid.NewGuid();

            string userName = configurations.GetConfigurationValue<string>(StandardConfigurationEnum.NewUserName);
            if (string.IsNullOrWhiteSpace(userName))
                throw new ErrorException(PQZStatus.ItemIsMissing, "user name");

            userName = userName.Trim();
            userName = userName.ToLower();
            
            var existsUsers = GetUsersNames();
            if (existsUsers != null && existsUsers.Contains(userName))
                throw new ErrorException(PQZStatus.CantSaveduplicateKey, "user with same name alredy exists");
            
            string password_hashed = string.Empty;
            string salt = string.Empty;
            string password = configurations.GetConfigurationValue<string>(StandardConfigurationEnum.NewUserPassword);
            string calculatedPasswordString = String.Empty;
            bool isLocalProvider = false;
            // A name with a backslash is a directory account: no password is read or stored, and
            // the credentials keep an empty password and salt.
            if (!string.IsNullOrEmpty(userName) && userName.Contains('\\'))
                isLocalProvider = true;

            if(!isLocalProvider)
            {
                // if the user is defined with password then we will use it
                if (!string.IsNullOrEmpty(password))// it is a local user
                {

                    calculatedPasswordString = Encryption.DecryptWithTripleDES(password);

                    // we need to create the password for new users
                    Encryption.GenerateKeyAndSalt(calculatedPasswordString, out string hash, out salt);
                    password_hashed = Encryption.EncryptConstWithTripleDESWithKey(hash);
                }

                // A non-directory name with no password throws PasswordOrUserNameNotValid.
                if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password_hashed))
                    throw new ErrorException(PQZStatus.PasswordOrUserNameNotValid, "User name or ppassword is empty");

                bool isPasswordStrong = false;
                string validateMessage = null;
                // A password containing the name, ignoring case, is refused: name 'ops' with
                // password 'xOPSx' fails.
                if (calculatedPasswordString != string.Empty &&
                    calculatedPasswordString.ToLower().Contains(userName.ToLower()))
                    throw new ErrorException(PQZStatus.PasswordIsStillTooWeak, "Password is too weak");
                // When ValidatePassword fails, its strong flag picks the error: true gives
                // PASSWORD_TOO_SHORT, false gives PasswordIsTooWeak.
                if (!ValidateUtils.ValidatePassword(password_hashed, out isPasswordStrong, out validateMessage))
                {
                    if (isPasswordStrong)
                        throw new ErrorException(PQZStatus.PASSWORD_TOO_SHORT, "The length of the password will be at least eight (8) characters.");
                    else
                        throw new ErrorException(PQZStatus.PasswordIsTooWeak, "Password is too weak");
                }
            }
            Credentials credentials = new Credentials(userName, password_hashed, salt);
            //Set user credentials
            newUser.Credentials = credentials;


            //Set user groups
            newUser.Groups = new List<Group>();
            ListValuesContainer<string> groupsIDsStrings = configurations.GetConfigurationValue<ListValuesContainer<string>>(StandardConfigurationEnum.NewUserGroupsIDs);
            if (groupsIDsStrings != null)
            {
                foreach (string guidString in groupsIDsStrings)
                {
                    // Guid.Parse throws on a malformed ID; whatever GetGroup returns is added as
                    // is.
                    var group = GetGroup(Guid.Parse(guidString), false, false);
                    newUser.Groups.Add(group);
                }
            }

            //Set user permission
            string permissionString = configurations.GetConfigurationValue<string>(StandardConfigurationEnum.NewUserPermission);
            if (!string.IsNullOrEmpty(permissionString))
            {
                newUser.Permissions = new Permission(permissionString);
            }
            else
            {
                newUser.Permissions = new Permission();
            }

            //Check if there is mail in the configurations
            string mail = String.Empty;
            if (configurations.TryGetConfigurationValue<string>(StandardConfigurationEnum.NewUserMail, out mail))
            {
                newUser.Mail = mail;
            }

            int priority;
            if (!configurations.TryGetConfigurationValue<int>(StandardConfigurationEnum.NewUserPriority, out priority))
            {
                // Users default to priority 1 and groups to 0; OpenSession compares these to pick
                // a session to drop when the concurrent-user limit is hit.
                priority = 1;
            }
            newUser.Priority = priority;

            SolsaVelsManager.Instance.ServerDAL.InsertUser(newUser);
            var userName_moderator = this.GetUserNameFromSessionID(sessionID);
            var eventUser = new SystemEvent(FENROBEXGlobalConfigurations.Instance.ServerGuid, EventClass.UserAdded, TelroLor.PQZDateTime.UtcNowTelroLor,
                new List<string>() { userName }, (byte)EventSeverity.Info, string.Empty, userName_moderator, "", "");

            FENROBEXEventManager.Instance.RaiseAndStoreEvent(eventUser);

            return newUser.ID;

        }

        /// <summary>
        /// Update the user to pqz
        /// </summary>
        public void UpdateUser(ConfigurationParameterAndValueContainer configurations, Guid sessionID)
        {

            //get user
            string userIDString = configurations.GetConfigurationValue<string>(StandardConfigurationEnum.UserID);

            // Updates a stored user. A missing or malformed UserID returns silently; the master
            // admin goes through UpdateMasterAdminUser after proving the old password. Each change
            // is applied to a fresh stored copy and queued as an event. A rename, a password
            // change or a supplied group list closes all the user's sessions. Saving, session
            // removal and cache refresh all finish before any event is raised.
            if (string.IsNullOrEmpty(userIDString))
                return;

            bool isCurrentUserLoggedOut = false;

            //parse user ID
            Guid userID;
            if (!Guid.TryParse(userIDString, out userID))
                return;

            if (Instance.IsMasterAdmin(userID))
            {
                if (!this.IsSessionIsMatserAdmin(sessionID))
                    throw new ErrorException(PQZStatus.OperationIsNotAllowed, "");

                string masterAdminOldPassword_hashed = string.Empty; ;
                if (!configurations.TryGetConfigurationValue<string>(StandardConfigurationEnum.UserOldPassword, out masterAdminOldPassword_hashed))
                    throw new ErrorException(PQZStatus.UserPasswordWasEmpty, "");
                string masterAdminOldPassword = string.Empty;
                try
                {
                    masterAdminOldPassword = Encryption.DecryptWithTripleDES(masterAdminOldPassword_hashed);
                }
                catch (Exception) { }
                if (this.IsMasterAdmin(Encryption.DecryptWithTripleDES(this.GetMasterAdminUserName()), masterAdminOldPassword))
                {
                    UpdateMasterAdminUser(configurations);
                    return;
                }
                else
                    throw new ErrorException(PQZStatus.WrongUserNameOrPassword, "");
            }

            //prepare for update events
            var userEvents = new List<SystemEvent>();

            //get old user
            User userOld = SolsaVelsManager.Instance.ServerDAL.GetUser(userID, true, true, false);
            string userNameOld = userOld.Credentials.UserName;
            string userName_moderator = GetUserNameFromSessionID(sessionID);
            // When the stored name equals the caller's session name, callers are changing
            // themselves and must supply the old password for a password change.
            bool isCurrentUser = userName_moderator.Equals(userNameOld);

            string userName = configurations.GetConfigurationValue<string>(StandardConfigurationEnum.NewUserName);
            if (!string.IsNullOrWhiteSpace(userName))
            {
                // New names are lowercased, checked against stored names, then trimmed before
                // saving.
                userName = userName.ToLower();
                var existsUsers = GetUsersNames();
                if (existsUsers != null && existsUsers.Contains(userName))
                    throw new ErrorException(PQZStatus.CantSaveduplicateKey, "user with same name alredy exists");

                userOld.Credentials.UserName = userName.Trim();
                isCurrentUserLoggedOut = true;
                var newUserNameList = new List<string>();
                newUserNameList.Add(userNameOld);
                var userNameEvent = new SystemEvent(SolsaVelsManager.Instance.ServerDAL.ServerGuid, EventClass.ModifyUserName,
                    TelroLor.PQZDateTime.UtcNowTelroLor,
                    newUserNameList, (byte)EventSeverity.Info, string.Empty, userName_moderator, "", "");

                userEvents.Add(userNameEvent);
            }

            //get if password was changed
            string newUserPassword = configurations.GetConfigurationValue<string>(StandardConfigurationEnum.NewUserPassword);
            if (!string.IsNullOrEmpty(newUserPassword))
            {
                //set password
                string calculatedPasswordString = Encryption.DecryptWithTripleDES(newUserPassword);

                // The same old-password rule as in UpdateUserPassword: the decrypted old value
                // must equal the password the session logged in with.
                if (isCurrentUser)
                {
                    var curentSessionUserPassword = GetUserPasswordFromSessionID(sessionID);
                    string userOldPassword = string.Empty;
                    if (!configurations.TryGetConfigurationValue<string>(StandardConfigurationEnum.UserOldPassword, out userOldPassword))
                        throw new ErrorException(PQZStatus.UserPasswordWasEmpty, "");
                    string userCalculatedOldPasswordString = string.Empty;
                    try
                    {
                        userCalculatedOldPasswordString = Encryption.DecryptWithTripleDES(userOldPassword);
                    }
                    catch (Exception) { }

                    if (!userCalculatedOldPasswordString.Equals(curentSessionUserPassword))
                        throw new ErrorException(PQZStatus.WrongUserNameOrPassword, "");
                }

                // we need to create the password for new users
                Encryption.GenerateKeyAndSalt(calculatedPasswordString, out string hash, out string salt);
                string password_hashed = Encryption.EncryptConstWithTripleDESWithKey(hash);

                userOld.Credentials.Password = password_hashed;
                userOld.Credentials.Salt = salt;

                isCurrentUserLoggedOut = true;
                var userPasswordList = new List<string>();
                userPasswordList.Add(userNameOld);// the current name userName
                var userPasswordEvent = new SystemEvent(SolsaVelsManager.Instance.ServerDAL.ServerGuid, EventClass.UserPasswordChanged,
                    TelroLor.PQZDateTime.UtcNowTelroLor,
                    userPasswordList, (byte)EventSeverity.Info, string.Empty, userName_moderator, "", "");

                userEvents.Add(userPasswordEvent);
            }

            //Set user groups
            if (userOld.Groups == null)
                userOld.Groups = new List<Group>();
            else
                userOld.Groups.Clear();

            // Groups are cleared on every update, so a request without NewUserGroupsIDs saves the
            // user with no groups. When IDs are given, the event lists them comma-joined: IDs a
            // and b give 'a,b' once the trailing comma is cut.
            ListValuesContainer<string> groupsIDsStrings = configurations.GetConfigurationValue<ListValuesContainer<string>>(StandardConfigurationEnum.NewUserGroupsIDs);
            if (groupsIDsStrings != null)
            {
                String addedGroupsString = String.Empty;
                foreach (string guidString in groupsIDsStrings)
                {
                    var group = GetGroup(Guid.Parse(guidString), false, false);
                    userOld.Groups.Add(group);
                    addedGroupsString += guidString + ",";
                }
                isCurrentUserLoggedOut = true;
                if (addedGroupsString.Length > 1)
                    addedGroupsString = addedGroupsString.Remove(addedGroupsString.Length - 1, 1);
                var lResult = new List<string>();
                lResult.Add(userNameOld);// the current name userName
                lResult.Add(addedGroupsString);
                if (!String.IsNullOrEmpty(addedGroupsString))
                {
                    var groupEvent = new SystemEvent(SolsaVelsManager.Instance.ServerDAL.ServerGuid, EventClass.ModifyGroupName,
                        TelroLor.PQZDateTime.UtcNowTelroLor,
                        lResult, (byte)EventSeverity.Info, string.Empty, userName_moderator, "", "");
                    userEvents.Add(groupEvent);
                }
            }

            string newMail = string.Empty;
            // Mail is set and logged whenever the key is present, even if unchanged, while
            // priority below is logged only on change. Neither closes sessions.
            if (configurations.TryGetConfigurationValue<string>(StandardConfigurationEnum.NewUserMail, out newMail))
            {
                userOld.Mail = newMail;
                var lResult = new List<string>();
                lResult.Add(userNameOld);// the current name userName
                lResult.Add(newMail);
                var mailEvent = new SystemEvent(SolsaVelsManager.Instance.ServerDAL.ServerGuid, EventClass.ChangeUserMail,
                    TelroLor.PQZDateTime.UtcNowTelroLor,
                    lResult, (byte)EventSeverity.Info, string.Empty, userName_moderator, "", "");

                userEvents.Add(mailEvent);
            }

            //Set user permissions
            string permissionString = configurations.GetConfigurationValue<string>(StandardConfigurationEnum.NewUserPermission);
            // Permissions are replaced only by a non-empty string; sessions pick them up through
            // RefreshSessionUsers below.
            if (!string.IsNullOrEmpty(permissionString))
            {
                userOld.Permissions = new Permission(permissionString);
                var lResult = new List<string>();
                lResult.Add(userNameOld);// the current name userName
                lResult.Add(permissionString);
                var permissionsEvent = new SystemEvent(SolsaVelsManager.Instance.ServerDAL.ServerGuid, EventClass.ChangeUserPermissions,
                    TelroLor.PQZDateTime.UtcNowTelroLor,
                    lResult, (byte)EventSeverity.Info, string.Empty, userName_moderator, "", "");
                userEvents.Add(permissionsEvent);
            }

            int priority;
            if (configurations.TryGetConfigurationValue<int>(StandardConfigurationEnum.NewUserPriority, out priority))
            {
                if (userOld.Priority != priority)
                {
                    userOld.Priority = priority;
                    var lResult = new List<String>();
                    lResult.Add(userNameOld);// the current name userName
                    lResult.Add(priority.ToString());
                    var permissionsEvent = new SystemEvent(SolsaVelsManager.Instance.ServerDAL.ServerGuid, EventClass.ChangeUserPriority,
                        TelroLor.PQZDateTime.UtcNowTelroLor,
                        lResult, (byte)EventSeverity.Info, string.Empty, userName_moderator, "", "");
                    userEvents.Add(permissionsEvent);
                }
            }

            //save user
            SolsaVelsManager.Instance.ServerDAL.InsertUser(userOld);

            //remove users sessions
            if (isCurrentUserLoggedOut)
                RemoveSessionsOfUser(userID);

            //update users
            RefreshSessionUsers();

            foreach (var se in userEvents)
                FENROBEXEventManager.Instance.RaiseAndStoreEvent(se);
        }

        private void UpdateMasterAdminUser(ConfigurationParameterAndValueContainer configurations)
        {
            // Master admin changes go to instance configuration, with mail stored separately. The
            // new name is stored exactly as received and set on the in-memory user. A new password
            // is salted, hashed and stored together with its salt in two writes. A changed name or
            // password closes every master admin session; a mail-only change does not.
            string newUserName = configurations.GetConfigurationValue<string>(StandardConfigurationEnum.NewUserName);

            string userPasswordString = configurations.GetConfigurationValue<string>(StandardConfigurationEnum.NewUserPassword);

            string mail = string.Empty;
            if (configurations.TryGetConfigurationValue<string>(StandardConfigurationEnum.NewUserMail, out mail))
            {
                FENROBEXConfigurationManager.Instance.SetInstanceConfigurationInDataBase(new ConfigurationParameterAndValue(StandardConfigurationEnum.MasterAdminMail, new FENROBEXValue<string>(mail, FENROBEXType.STRING)));
            }


            bool invalidateSessions = false;
            if (!string.IsNullOrEmpty(newUserName))
            {
                var userName_hashed = newUserName;
                FENROBEXConfigurationManager.Instance.SetInstanceConfigurationInDataBase(new ConfigurationParameterAndValue(StandardConfigurationEnum.MasterAdminUserName, new FENROBEXValue<string>(userName_hashed, FENROBEXType.STRING)));
                this.UpdateMastAdminUserName(newUserName);
                invalidateSessions = true;
            }

            if (!string.IsNullOrEmpty(userPasswordString))
            {
                string calculatedPasswordString = Encryption.DecryptWithTripleDES(userPasswordString);
                // we need to create the password for new users
                string salt, hash;
                Encryption.GenerateKeyAndSalt(calculatedPasswordString, out hash, out salt);
                string password_hashed = Encryption.EncryptConstWithTripleDESWithKey(hash);

                FENROBEXConfigurationManager.Instance.SetInstanceConfigurationInDataBase(new ConfigurationParameterAndValue(StandardConfigurationEnum.MasterAdminPassword, new FENROBEXValue<string>(password_hashed, FENROBEXType.STRING)));
                FENROBEXConfigurationManager.Instance.SetInstanceConfigurationInDataBase(new ConfigurationParameterAndValue(StandardConfigurationEnum.MasterAdminSalt, new FENROBEXValue<string>(salt, FENROBEXType.STRING)));
                invalidateSessions = true;
            }

            if (invalidateSessions)
                RemoveSessionsOfUser(_masterAdminID);
        }

        /// <summary>
        /// remove the user from pqz
        /// </summary>
        public void RemoveUser(Guid userID, Guid sessionID)
        {
            // The user is read before deletion so its name can go into the event, and that name is
            // read unconditionally, so the ID must exist. Open sessions are not closed here;
            // RefreshSessionUsers closes them once the user can no longer be loaded.
            var user = SolsaVelsManager.Instance.ServerDAL.GetUser(userID, false, false, false);
            SolsaVelsManager.Instance.ServerDAL.DeleteUser(userID);
            var userName = this.GetUserNameFromSessionID(sessionID);

            var eventUser = new SystemEvent(FENROBEXGlobalConfigurations.Instance.ServerGuid, EventClass.UserRemoved, TelroLor.PQZDateTime.UtcNowTelroLor,
                new List<string>() { user.Credentials.UserName }, (byte)EventSeverity.Info, string.Empty, userName, "", "");

            FENROBEXEventManager.Instance.RaiseAndStoreEvent(eventUser);

        }

        /// <summary>
        /// returns a list of all the local machine users
        /// </summary>
        public IEnumerable<string> GetLocalMachineUsers()
        {
            var retVal = new List<string>();

            // Directory errors arrive as ErrorExceptions from GetActiveDirectoryUsers.
            retVal = new List<string>(GetActiveDirectoryUsers(FENROBEXGlobalConfigurations.Instance.LocalMachineName, System.DirectoryServices.AccountManagement.ContextType.Machine));
            return retVal;
        }

        /// <summary>
        /// returns a list of all the domain users
        /// </summary>
        public IEnumerable<string> GetDomainUsers()
        {
            var retVal = new List<string>();


            var domainName = FENROBEXConfigurationManager.Instance.GetLastConfiguration<string>(StandardConfigurationEnum.CurrentActiveDirectoryDomainName);

            retVal = new List<string>(GetActiveDirectoryUsers(domainName, System.DirectoryServices.AccountManagement.ContextType.Domain));
            return retVal;
        }


        /// <summary>
        /// returns a list of all the domain users
        /// </summary>
        public IEnumerable<string> GetGroupActiveDirectoryUsers(string groupName)
        {

            // Resolves a 'domain\group' name. A prefix equal to the configured AD domain (exact,
            // case-sensitive) is searched in the domain; anything else, including no prefix, in
            // the local machine store. Members are prefixed with that domain or machine name and
            // kept only if they equal a stored user name exactly.
            var domainName = FENROBEXConfigurationManager.Instance.GetLastConfiguration<string>(StandardConfigurationEnum.CurrentActiveDirectoryDomainName);
            var lMachine = FENROBEXGlobalConfigurations.Instance.LocalMachineName;
            var groupDomainName = string.Empty;

            List<string> domainRetVal = new List<string>();
            List<string> lMachineRetVal = new List<string>();
            List<string> rVal;
            //get the domain name
            if (PermissionUtils.IsDomainUserGroup(groupName))
            {
                var splitRes = groupName.Split(SPLIT_BETWEEN_DOMAIN_AND_USERNAME.ToCharArray());
                groupDomainName = splitRes[0];
                groupName = splitRes[1];
            }

            if (groupDomainName == domainName)
            {
                domainRetVal = new List<string>(GetGroupActiveDirectoryUsers(domainName, System.DirectoryServices.AccountManagement.ContextType.Domain, groupName));
                for (int i = 0; i < domainRetVal.Count; i++)
                {
                    domainRetVal[i] = domainName + '\\' + domainRetVal[i];
                }
            }
            else// get groups for local machine
            {
                lMachineRetVal = new List<string>(GetGroupActiveDirectoryUsers(lMachine, System.DirectoryServices.AccountManagement.ContextType.Machine, groupName));
                for (int i = 0; i < lMachineRetVal.Count; i++)
                {
                    lMachineRetVal[i] = lMachine + @"\" + lMachineRetVal[i];
                }

                domainRetVal.AddRange(lMachineRetVal);
            }
            var existsUsers = GetUsersNames();
            rVal = domainRetVal.Intersect(existsUsers).ToList();
            return rVal;
        }

        /// <summary>
        /// return a luist of all the users name which are existsin the DB
        /// </summary>
        /// <returns></returns>

        public IEnumerable<string> GetUsersNames()
        {
            List<string> names = new List<string>();

            // Loads every stored user without permissions or groups just for the names; AddUser,
            // UpdateUser and GetGroupActiveDirectoryUsers compare against this list.
            var users = SolsaVelsManager.Instance.ServerDAL.GetUsers(false, false);
            foreach (var item in users)
            {
                string name = item.Credentials.UserName;
                names.Add(name);
            }
            return names;
        }

        /// <summary>
        /// Returns list of all groups.
        /// </summary>
        public List<Group> GetGroups(bool isGroupPermissionsNeeded, bool isGroupUsersNeeded)
        {
            var gr = SolsaVelsManager.Instance.ServerDAL.GetGroups(isGroupPermissionsNeeded, isGroupUsersNeeded);
            return gr;
        }

        /// <summary>
        /// Returns list of all groups names.
        /// </summary>
        public IEnumerable<string> GetGroupsNames()
        {
            List<string> names = new List<string>();

            var groups = SolsaVelsManager.Instance.ServerDAL.GetGroups(false, false);
            foreach (var item in groups)
            {
                string name = item.Name;
                names.Add(name);
            }
            return names;
        }

        /// <summary>
        /// get the group from pqz
        /// </summary>
        /// <param name="groupID"></param>
        /// <param name="isGroupUsersNeeded"></param>
        /// <param name="isGroupPermissionsNeeded"></param>
        /// <returns></returns>
        public Group GetGroup(Guid groupID, bool isGroupPermissionsNeeded, bool isGroupUsersNeeded)
        {
            var g = SolsaVelsManager.Instance.ServerDAL.GetGroup(groupID, isGroupPermissionsNeeded, isGroupUsersNeeded);
            return g;
        }

        /// <summary>
        /// Add the group to pqz
        /// </summary>
        /// <param name="configurations"></param>
        /// <param name="sessionID"></param>
        public Guid AddGroup(ConfigurationParameterAndValueContainer configurations, Guid sessionID)
        {
            //create the group
            var newGroup = new Group();
            // Group names are trimmed and lowercased, so 'Ops ' and 'ops' count as the same name.
            // Members are looked up through GetUser, so directory-only users from the in-memory
            // cache can be added. Permissions come from the NewUserPermission key, the same key
            // users use, and priority defaults to 0.
            newGroup.ID = Guid.NewGuid();

            var groupName = configurations.GetConfigurationValue<string>(StandardConfigurationEnum.NewGroupName);
            if (string.IsNullOrWhiteSpace(groupName))
                throw new ErrorException(PQZStatus.ItemIsMissing, "group name");

            groupName = groupName.Trim();
            groupName = groupName.ToLower();
            var existingGroups = GetGroupsNames();
            if (existingGroups != null && existingGroups.Contains(groupName))
                throw new ErrorException(PQZStatus.GroupAlreadyExists, "group with same name alredy exists");

            newGroup.Name = groupName;

            newGroup.Users = new List<User>();
            ListValuesContainer<string> usersIDsStrings = configurations.GetConfigurationValue<ListValuesContainer<string>>(StandardConfigurationEnum.NewGroupUsersIDs);
            if (usersIDsStrings != null)
            {
                foreach (string guidString in usersIDsStrings)
                {
                    User user = GetUser(Guid.Parse(guidString), false, false, false);
                    newGroup.Users.Add(user);
                }
            }

            string permissions = configurations.GetConfigurationValue<string>(StandardConfigurationEnum.NewUserPermission);
            if (!string.IsNullOrEmpty(permissions))
            {
                newGroup.Permissions = new Permission(permissions);
            }
            else
            {
                newGroup.Permissions = new Permission();
            }

            int priority;
            if (!configurations.TryGetConfigurationValue<int>(StandardConfigurationEnum.NewGroupPriority, out priority))
            {
                priority = 0;
            }
            newGroup.Priority = priority;
            SolsaVelsManager.Instance.ServerDAL.InsertGroup(newGroup);
            var userName = GetUserNameFromSessionID(sessionID);
            var eventUser = new SystemEvent(FENROBEXGlobalConfigurations.Instance.ServerGuid, EventClass.GroupAdded, TelroLor.PQZDateTime.UtcNowTelroLor,
               new List<string>() { groupName }, (byte)EventSeverity.Info, string.Empty, userName, "", "");

            FENROBEXEventManager.Instance.RaiseAndStoreEvent(eventUser);

            return newGroup.ID;
        }

        /// <summary>
        /// UPDATE the group to pqz
        /// </summary>
        /// <param name="configurations"></param>
        /// <param name="sessionID"></param>
        public void UpdateGroup(ConfigurationParameterAndValueContainer configurations, Guid sessionID)
        {
            //get group
            string groupIDString = configurations.GetConfigurationValue<string>(StandardConfigurationEnum.UserID);

            // The group ID is read from the UserID key. Members are always cleared and replaced by
            // the supplied list, none if absent; permissions and priority change only when
            // supplied. The GroupNameChanged event is raised for every update.
            if (string.IsNullOrEmpty(groupIDString))
                return;

            Guid groupID;
            if (!Guid.TryParse(groupIDString, out groupID))
                return;

            var group = SolsaVelsManager.Instance.ServerDAL.GetGroup(groupID, true, true);

            var groupName = configurations.GetConfigurationValue<string>(StandardConfigurationEnum.NewGroupName);
            if (!string.IsNullOrWhiteSpace(groupName))
            {
                groupName = groupName.ToLower();
                group.Name = groupName.Trim();
            }

            if (group.Users == null)
                group.Users = new List<User>();
            else
                group.Users.Clear();
            ListValuesContainer<string> usersIDsStrings = configurations.GetConfigurationValue<ListValuesContainer<string>>(StandardConfigurationEnum.NewGroupUsersIDs);
            if (usersIDsStrings != null)
            {
                group.Users.Clear();
                foreach (object guidString in usersIDsStrings)
                {

                    Guid guid = Guid.Parse((string)guidString);
                    User user = GetUser(guid, false, false, false);
                    group.Users.Add(user);
                }
            }

            string permissions = configurations.GetConfigurationValue<string>(StandardConfigurationEnum.NewUserPermission);
            if (!string.IsNullOrEmpty(permissions))
            {
                group.Permissions = new Permission(permissions);
            }
            int priority = 0;
            if (configurations.TryGetConfigurationValue<int>(StandardConfigurationEnum.NewGroupPriority, out priority))
            {
                group.Priority = priority;
            }

            SolsaVelsManager.Instance.ServerDAL.InsertGroup(group);

            //update idToGroups
            if (this._userIDToUsers.Values != null)
            {
                // After saving, cached users holding the old Group object get the updated one so
                // checks see it at once; RefreshSessionUsers then reloads everything. ToList
                // copies allow removing and adding on user.Groups while iterating.
                foreach (User user in this._userIDToUsers.Values.ToList())
                {
                    if (user.Groups != null)
                        foreach (Group grr in user.Groups.ToList())
                        {
                            if (grr.ID == groupID)
                            {
                                user.Groups.Remove(grr); user.Groups.Add(group);

                            }
                        }

                }
            }
            RefreshSessionUsers();
            var userName = GetUserNameFromSessionID(sessionID);
            var eventUser = new SystemEvent(FENROBEXGlobalConfigurations.Instance.ServerGuid, EventClass.GroupNameChanged, TelroLor.PQZDateTime.UtcNowTelroLor,
                new List<string>() { group.Name}, (byte)EventSeverity.Info, string.Empty, userName, "", "");
            FENROBEXEventManager.Instance.RaiseAndStoreEvent(eventUser);
        }

        /// <summary>
        /// remove the group from pqz
        /// </summary>
        /// <param name="groupID"></param>
        public void RemoveGroup(Guid groupID, Guid sessionID)
        {
            // The group is read before deletion for its name. Directory-only users lose it in
            // memory. One left with no groups is dropped from both caches, so GetUser(Guid) stops
            // finding it and RefreshSessionUsers then closes its sessions.
            var group = SolsaVelsManager.Instance.ServerDAL.GetGroup(groupID, false, false);
            SolsaVelsManager.Instance.ServerDAL.DeleteGroup(groupID);

            //update all users name in cache
            foreach (var user in _userOnlyWithGroupIDToUser.Values.ToList())
            {
                foreach (var g in user.Groups.ToList())
                {
                    if (g.ID == groupID)
                    {
                        user.Groups.Remove(g);
                        if (user.Groups.Count == 0) // in this case remove user
                        {
                            _userOnlyWithGroupIDToUser.Remove(user.ID);
                            _userOnlyWithGroupToUser.Remove(user.Credentials.UserName.Trim());
                        }
                    }
                }
            }
            var userName = GetUserNameFromSessionID(sessionID);
            var eventUser = new SystemEvent(FENROBEXGlobalConfigurations.Instance.ServerGuid, EventClass.GroupRemoved, TelroLor.PQZDateTime.UtcNowTelroLor,
                 new List<string>() { group.Name }, (byte)EventSeverity.Info, string.Empty, userName, "", "");
            FENROBEXEventManager.Instance.RaiseAndStoreEvent(eventUser);
        }

        /// <summary>
        /// returns a list of all the user active directory group
        /// </summary>
        public IEnumerable<string> GetUserActiveDirectoryGroups(string userName, string password)
        {
            var domainName = FENROBEXConfigurationManager.Instance.GetLastConfiguration<string>(StandardConfigurationEnum.CurrentActiveDirectoryDomainName).ToLower();
            var lMachine = FENROBEXGlobalConfigurations.Instance.LocalMachineName.ToLower();
            var groupDomainName = string.Empty;

            List<string> domainRetVal = new List<string>();
            List<string> lMachineRetVal = new List<string>();
            userName = userName.ToLower();
            IEnumerable<string> groupsName = new List<string>();

            //the user is not from active directory
            if (PermissionUtils.IsDomainUserGroup(userName))
            {
                var splitRes = userName.Split(SPLIT_BETWEEN_DOMAIN_AND_USERNAME.ToCharArray());
                groupDomainName = splitRes[0];
                userName = splitRes[1];
            }
            else
            {
                return groupsName;
            }

            //get the domain name
            if (groupDomainName == domainName)
            {
                domainRetVal = new List<string>(GetUserActiveDirectoryGroups(domainName, System.DirectoryServices.AccountManagement.ContextType.Domain, userName, password));
                for (int i = 0; i < domainRetVal.Count; i++)
                {
                    domainRetVal[i] = domainName + '\\' + domainRetVal[i];
                    domainRetVal[i] = domainRetVal[i].ToLower();
                }
            }
            else// get groups for local machine
            {
                lMachineRetVal = new List<string>(GetUserActiveDirectoryGroups(lMachine, System.DirectoryServices.AccountManagement.ContextType.Machine, userName, password));
                for (int i = 0; i < lMachineRetVal.Count; i++)
                {
                    lMachineRetVal[i] = lMachine + @"\" + lMachineRetVal[i];
                    lMachineRetVal[i] = lMachineRetVal[i].ToLower();
                }

                domainRetVal.AddRange(lMachineRetVal);
            }

            var existsGroups = GetGroupsNames();
            groupsName = domainRetVal.Intersect(existsGroups).ToList();

            return groupsName;

        }

        /// <summary>
        /// returns a list of all the local  machines Group
        /// </summary>
        public IEnumerable<string> GetLocalMachineGroups()
        {
            var retVal = new List<string>();
            retVal = new List<string>(GetActiveDirectoryGroups(FENROBEXGlobalConfigurations.Instance.LocalMachineName, System.DirectoryServices.AccountManagement.ContextType.Machine));
            return retVal;
        }

        /// <summary>
        /// returns a list of all the domain machines Groups
        /// </summary>
        public IEnumerable<string> GetDomainGroups()
        {
            var retVal = new List<string>();
            var domainName = FENROBEXConfigurationManager.Instance.GetLastConfiguration<string>(StandardConfigurationEnum.CurrentActiveDirectoryDomainName);
            retVal = new List<string>(GetActiveDirectoryGroups(domainName, System.DirectoryServices.AccountManagement.ContextType.Domain));
            return retVal;
        }

        internal string GetMasterAdminMail()
        {
            // Any configuration failure gives an empty string.
            var mail = string.Empty;
            try
            {
                mail = FENROBEXConfigurationManager.Instance.GetLastConfiguration<string>(StandardConfigurationEnum.MasterAdminMail);
            }
            catch (Exception) { }
            return mail;
        }
        #endregion

        #region Sessions

        /// <summary>
        /// Returns instance of session from sessionID.
        /// </summary>
        /// <param name="sessionID">The source machine name.</param>
        public Session GetSession(Guid sessionID)
        {
            // The add-on session is returned without a lookup; unknown IDs give null.
            if (sessionID.Equals(AddOnSession.SessionID))
                return AddOnSession;

            Session session = null;
            _sessionsLock.EnterReadLock();
            try
            {
                _sessionIDToSessions.TryGetValue(sessionID, out session);
            }
            finally
            {
                _sessionsLock.ExitReadLock();
            }
            return session;
        }

        public IEnumerable<LoggedUser> GetLoggedUsers(Guid sessionID)
        {
            // A local-machine server reports no logged users. Sessions are copied under the
            // session lock and users under the user lock. A session whose user is not cached shows
            // as 'Unknown', and IsMe marks the caller's own session.
            if (FENROBEXGlobalConfigurations.Instance.IsLocalMachineServer)
                return new List<LoggedUser>();

            List<Session> sessions;
            _sessionsLock.EnterReadLock();
            try
            {
                sessions = _sessionIDToSessions.Values.ToList();
            }
            finally
            {
                _sessionsLock.ExitReadLock();
            }
            List<LoggedUser> lus = new List<LoggedUser>();
            Dictionary<Guid, User> mapOfUsers = this.GetMapOfUsersThreadSafe();
            foreach (var session in sessions)
            {
                string userName = "Unknown";
                User user;
                if (mapOfUsers.TryGetValue(session.UserID, out user))
                {
                    userName = user.Credentials.UserName;
                }
                var lu = new LoggedUser()
                {
                    UserName = userName,
                    UTCLoggedFrom = session.StartTime,
                    Source = session.MachineName,
                    URL = session.URL,
                    IsMe = session.SessionID == sessionID,
                    SourceType = session.SourceType,
                };
                lus.Add(lu);
            }
            return lus;
        }

        private Dictionary<Guid, User> GetMapOfUsersThreadSafe()
        {
            // Copies the cached users under the read lock into a separate dictionary, so callers
            // read it with no lock held while RefreshSessionUsers may swap the original.
            List<User> users = new List<User>();
            Dictionary<Guid, User> retVal = new Dictionary<Guid, User>();
            try
            {
                _sessionsUsersLock.EnterReadLock();
                users.AddRange(_userIDToUsers.Values);
            }
            catch (Exception)
            {
            }
            finally
            {
                _sessionsUsersLock.ExitReadLock();
            }

            foreach (var user in users)
            {
                retVal[user.ID] = user;
            }
            return retVal;
        }

        /// <summary>
        /// Receives reuqest from the user to log in and returns a different answer if the user can log in or not.
        /// </summary>
        public PQZStatus OpenSession(string userName, string password, string URL, string machineName, LoggedUserSourceType st, out Guid sessionID)
        {
            // Logs a user in and returns a new session ID. On a local-machine server everyone is
            // the master admin and earlier sessions are cleared. Otherwise master admin
            // credentials are tried, then IsUserValid, which throws on a blank name or empty
            // password. A valid login with no stored user and no matching group still ends in
            // PasswordOrUserNameNotValid. The user is cached before the license check, so a
            // refused login stays cached until a RefreshSessionUsers finds it with no session.
            User user = null;
            if (FENROBEXGlobalConfigurations.Instance.IsLocalMachineServer)
            {
                user = _masterAdminUser;
            }
            else if (this.IsMasterAdmin(userName, password))
            {
                user = _masterAdminUser;
            }
            else if (IsUserValid(new Credentials(userName, password)))
            {
                user = GetUser(userName, password, true, true, true);
            }

            if (user != null)
            {
                // Credentials become the name and clear password as typed;
                // GetUserPasswordFromSessionID and GetOpenSessionByUser compare against these. For
                // the master admin this rewrites the shared _masterAdminUser.
                user.Credentials = new Credentials(userName, password);
                // the user name might have been change, for validation we will always use the guid that is unchanged
                //for caching sessions we will always use new information so now the user is the master
                AddSessionUser(user);
                SecurityLevelType userSeccurityType;

                // Non-admin users are Device or Basic by their IsDevice flag. Admins are Master on
                // a local-machine server or with master admin credentials, else Advance, as for a
                // domain user in an admin group.
                if (!user.IsAdminOrBelongsToAdminGroup())
                {
                    if (user.Permissions.IsDevice)
                    {
                        userSeccurityType = SecurityLevelType.Device;
                    }
                    else
                    {
                        userSeccurityType = SecurityLevelType.Basic;
                    }
                }
                else if (FENROBEXGlobalConfigurations.Instance.IsLocalMachineServer || this.IsMasterAdmin(user.Credentials.UserName, user.Credentials.Password))
                {
                    userSeccurityType = SecurityLevelType.Master;
                }
                else
                {
                    userSeccurityType = SecurityLevelType.Advance;
                }

                // StartTime is UTC; RefreshSessions and CloseSessionByAdmin compare against it.
                Session session = new Session(user.ID, userSeccurityType, DateTime.Now.ToUniversalTime(), URL, machineName, st, userName);
                if (userSeccurityType == SecurityLevelType.Device)
                {
                    session.SourceType = LoggedUserSourceType.Device;
                    _sessionIDToSessions.Add(session.SessionID, session); // no need to synchronize, further actions from the device will be from WCF task (synchronized), so its thread safe
                    sessionID = session.SessionID;
                    return PQZStatus.OK;
                }

                // validate sessions
                _sessionsLock.EnterWriteLock();
                try
                {
                    if (FENROBEXGlobalConfigurations.Instance.IsLocalMachineServer)
                    {
                        _sessionIDToSessions.Clear();
                    }
                    else if (!FENROBEXLicenseManager.Instance.ValidateNumberOfConcurrentUsers(_sessionIDToSessions.Values, st, userSeccurityType == SecurityLevelType.Master))
                    {
                        // When the license refuses another session, one lower-priority session may
                        // be dropped. The login's priority is the highest of the user's and its
                        // groups'. Sessions are scanned in table order, skipping Master ones, and
                        // the first whose user has lower priority and no group at or above the
                        // login's is dropped. Example: login priority 5; a user at 2 with groups
                        // at 3 is dropped, one with a group at 5 is kept. If none qualifies, the
                        // result is ConcurrentUserMaximumExceeded.
                        bool sessionDroped = false;
                        Guid sessionToDrop = Guid.Empty;
                        int priorityOfLogin = user.Priority;
                        if (user.Groups != null && user.Groups.Count > 0)
                        {
                            foreach (var group in user.Groups)
                            {
                                if (priorityOfLogin < group.Priority)
                                    priorityOfLogin = group.Priority;
                            }
                        }
                        foreach (var session2del in _sessionIDToSessions.Values)
                        {
                            if (session2del.UserType != SecurityLevelType.Master)
                            {
                                // Loaded with groups but without permissions, only to compare
                                // priorities.
                                var candidateToDrop = this.GetUser(session2del.UserID, false, true, false);
                                if (candidateToDrop != null && candidateToDrop.Priority < priorityOfLogin)
                                {
                                    bool canDrop = false;
                                    foreach (var group in candidateToDrop.Groups)
                                    {
                                        if (group.Priority >= priorityOfLogin)
                                        {
                                            canDrop = true;
                                            break;
                                        }
                                    }
                                    if (!canDrop)
                                    {
                                        sessionToDrop = session2del.SessionID;
                                        sessionDroped = true;
                                        break;
                                    }
                                }
                            }
                        }
                        if (!sessionDroped)
                        {
                            sessionID = Guid.Empty;
                            return PQZStatus.ConcurrentUserMaximumExceeded;
                        }

                        this.WriteMessageLog("Session :" + sessionToDrop.ToString() + " Was Closed", EventLogEntryType.Warning);
                        _sessionIDToSessions.Remove(sessionToDrop);
                    }

                    _sessionIDToSessions.Add(session.SessionID, session);


                    this.WriteMessageLog("Number of sessions" + this._sessionIDToSessions.Count, EventLogEntryType.Information);
                }
                finally
                {
                    _sessionsLock.ExitWriteLock();
                }
                sessionID = session.SessionID;
                return PQZStatus.OK;
            }

            sessionID = Guid.Empty;
            return PQZStatus.PasswordOrUserNameNotValid;
        }

        /// <summary>
        /// Closes session when it is closed or when it is timed out.
        /// </summary>
        public bool CloseSession(Guid sessionID)
        {
            // Logs the closing even for an unknown ID; the result tells whether a session was
            // actually removed.
            var res = false;
            _sessionsLock.EnterWriteLock();
            try
            {
                this.WriteMessageLog("Session :" + sessionID.ToString() + " Was Closed", EventLogEntryType.Warning);

                res = _sessionIDToSessions.Remove(sessionID);
            }
            finally
            {
                _sessionsLock.ExitWriteLock();
            }
            return res;
        }

        /// <summary>
        /// close the user session if the admin wants
        /// </summary>
        public void CloseSessionByAdmin(string userName, string machineName, string url, long startTime)
        {
            // Matches on user name, machine, URL and start time as DateTime ticks of the UTC
            // start. Null machine and URL are written back as empty strings, so callers pass empty
            // strings for them. Matches are closed after the read lock is released, because
            // entering the write lock while holding the read lock throws on a non-recursive
            // ReaderWriterLockSlim.
            List<Session> sessions;
            _sessionsLock.EnterReadLock();
            try
            {
                sessions = _sessionIDToSessions.Values.ToList();
            }
            finally
            {
                _sessionsLock.ExitReadLock();
            }

            foreach (var session in sessions)
            {
                if (session.MachineName == null)
                {
                    session.MachineName = string.Empty;
                }
                if (session.URL == null)
                {
                    session.URL = string.Empty;
                }
                if (session.UserName == userName && session.MachineName == machineName && session.URL == url)
                {
                    if (session.StartTime.Ticks == startTime)
                    {
                        CloseSession(session.SessionID);
                    }
                }
            }
        }

        /// <summary>
        /// Return true if user known to session.
        /// </summary>
        /// <param name="sessionID"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        public bool TryGetUserFromSessionID(Guid sessionID, out User user)
        {
            // The session is found under one lock and its user under the other, never both at
            // once. Returns false if either is missing, including for the AddOnSession, which is
            // not in the table.
            user = null;
            Session session;
            _sessionsLock.EnterReadLock();
            try
            {
                if (!_sessionIDToSessions.TryGetValue(sessionID, out session))
                {
                    return false;
                }
            }
            finally
            {
                _sessionsLock.ExitReadLock();
            }

            _sessionsUsersLock.EnterReadLock();
            try
            {
                if (_userIDToUsers.TryGetValue(session.UserID, out user))
                {
                    return true;
                }
            }
            finally
            {
                _sessionsUsersLock.ExitReadLock();
            }
            return false;
        }

        public string GetUserNameFromSessionID(Guid sessionID)
        {
            // Empty string for an unknown session or an uncached user; the events of this manager
            // use it as the name of the acting user.
            string userName = String.Empty;

            User user;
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
                    if (_userIDToUsers.TryGetValue(session.UserID, out user))
                    {
                        userName = user.Credentials.UserName;
                    }
                }
                finally
                {
                    _sessionsUsersLock.ExitReadLock();
                }
            }
            return userName;
        }

        public string GetUserPasswordFromSessionID(Guid sessionID)
        {
            // Returns the password OpenSession stored at login, not a stored hash; the
            // old-password checks rely on this.
            string userPassword = String.Empty;

            User user;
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
                    if (_userIDToUsers.TryGetValue(session.UserID, out user))
                    {
                        userPassword = user.Credentials.Password;
                    }
                }
                finally
                {
                    _sessionsUsersLock.ExitReadLock();
                }
            }
            return userPassword;
        }

        /// <summary>
        /// Returns true if session started by Admin.
        /// </summary>
        /// <param name="sessionID"></param>
        /// <returns></returns>
        public bool IsSessionOpenedByAdmin(Guid sessionID)
        {

            // Admin means Advance or Master level; the add-on session counts as admin.
            if (AddOnSession.SessionID == sessionID)
                return true;

            Session session;
            if (!_sessionIDToSessions.TryGetValue(sessionID, out session))
            {
                return false;
            }
            if (session.UserType == SecurityLevelType.Advance || session.UserType == SecurityLevelType.Master)
            {
                return true;
            }
            return false;
        }

        internal bool IsSessionOpendByMasterAdmin(Guid sessionID)
        {
            // Decided by user ID through the cache; false for unknown sessions or uncached users.
            User user;
            if (!this.TryGetUserFromSessionID(sessionID, out user))
                return false;

            return this._masterAdminID == user.ID;
        }

        /// <summary>
        ///Returns true if session is opened by device
        /// </summary>
        public bool IsSessionOpenedByDevice(Guid sessionID)
        {
            // The add-on session also counts as a device session.
            if (AddOnSession.SessionID == sessionID)
                return true;

            Session session;
            if (!_sessionIDToSessions.TryGetValue(sessionID, out session))
            {
                return false;
            }
            if (session.UserType == SecurityLevelType.Device)
            {
                return true;
            }
            return false;
        }

        public void AddComponentToUsers(Server.Components.SolsaVel comp)
        {
            // Recomputes one component's level on every cached user, working on a copy of the user
            // list outside the lock.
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

            foreach (User u in users)
            {
                u.RefreshComponentPermissionLevel(comp);
            }
        }
        #endregion

        #region privet methods

        #region Masteradmin

        /// <summary>
        /// Create New user from configuration.
        /// </summary>
        /// <returns></returns>
        private User CreateMasterAdminUser()
        {
            // Built from the stored or default master admin name with an empty password and
            // IsAdmin set. Its ID is _masterAdminID, so that must be assigned first, as Init does.
            string userName_hashed, password_hashed, salt;
            this.GetMasterAdminUserNameAndPassword(out password_hashed, out userName_hashed, out salt);
            var userName = Encryption.DecryptWithTripleDES(userName_hashed);
            var password = "";

            User user = new User();
            user.ID = _masterAdminID;
            user.Credentials = new Credentials(userName, password);
            user.Permissions = new Permission();
            user.Permissions.IsAdmin = true;
            return user;
        }
        #endregion

        #region operation Permssions
        /// <summary>
        /// Returns dictionary that key is permission and value is the data. 
        /// </summary>
        /// <param name="sessionID"></param>
        /// <param name="permission"></param>
        /// <returns></returns>
        public Dictionary<ConfigurationParameterBase, List<BaseValue>> GetRulsOfPermission(Guid sessionID, PermissionLevel permission)
        {
            // Throws PasswordOrUserNameNotValid when the session or its cached user is missing.
            // Rule values for the given level are grouped by parameter, one list per parameter in
            // rule order.
            Session session;
            _sessionsLock.EnterReadLock();
            try
            {
                if (!_sessionIDToSessions.TryGetValue(sessionID, out session))
                {
                    throw new ErrorException(PQZStatus.PasswordOrUserNameNotValid, "Fail to find user");
                }
            }
            finally
            {
                _sessionsLock.ExitReadLock();
            }

            User user;
            _sessionsUsersLock.EnterReadLock();
            try
            {
                if (!_userIDToUsers.TryGetValue(session.UserID, out user))
                {
                    throw new ErrorException(PQZStatus.PasswordOrUserNameNotValid, "Fail to find user");
                }
            }
            finally
            {
                _sessionsUsersLock.ExitReadLock();
            }

            var rules = user.GetRulsOfPermission(permission);
            Dictionary<ConfigurationParameterBase, List<BaseValue>> rulesAndvalues = new Dictionary<ConfigurationParameterBase, List<BaseValue>>();
            foreach (var ps in rules)
            {
                foreach (var ar in ps.GetAllConfigurationsParameterAndValues())
                {
                    List<BaseValue> values;
                    if (!rulesAndvalues.TryGetValue(ar.ConfigurationParameter, out values))
                    {
                        values = new List<BaseValue>();
                        rulesAndvalues.Add(ar.ConfigurationParameter, values);
                    }
                    values.Add(ar.ConfigurationValue);
                }
            }
            return rulesAndvalues;
        }

        #endregion


        /// <summary>
        /// Return the open session with user and password
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public List<Guid> GetOpenSessionByUser(string userName, string password)
        {
            // Compares with the cached credentials set at login, so the password is the clear one.
            // The sessions read lock is held while the users read lock is taken for each entry,
            // sessions first and users second. Every session of a matching user is returned.
            List<Guid> retVal = new List<Guid>();
            _sessionsLock.EnterReadLock();
            try
            {
                foreach (var item in _sessionIDToSessions)
                {
                    _sessionsUsersLock.EnterReadLock();
                    try
                    {
                        User user;
                        if (_userIDToUsers.TryGetValue(item.Value.UserID, out user))
                        {
                            if (user.Credentials.UserName == userName && user.Credentials.Password == password)
                            {
                                retVal.Add(item.Key);
                            }
                        }
                    }
                    finally
                    {
                        _sessionsUsersLock.ExitReadLock();
                    }
                }
            }
            finally
            {
                _sessionsLock.ExitReadLock();
            }
            return retVal;
        }


        #endregion

        #region memebers
        public Session AddOnSession { get; private set; }
        /// <summary>
        /// Users known only through directory group membership, keyed by trimmed login name and by
        /// generated ID. Filled by GetUser(name, ...) and pruned by RemoveGroup. They live only in
        /// memory, so such users get new IDs after a restart.
        /// </summary>
        private Dictionary<string, FENROBEX.Server.Managers.Security.Data.Users.User> _userOnlyWithGroupToUser = new Dictionary<string, FENROBEX.Server.Managers.Security.Data.Users.User>();
        private Dictionary<Guid, FENROBEX.Server.Managers.Security.Data.Users.User> _userOnlyWithGroupIDToUser = new Dictionary<Guid, FENROBEX.Server.Managers.Security.Data.Users.User>();
        #endregion
    }
}
