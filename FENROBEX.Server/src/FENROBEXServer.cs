/*
 * Runs the server as one WCF service object that owns the attached node and site components,
 * exposes its contract over HTTPS, HTTP and named-pipe endpoints, and forwards configuration,
 * security, notification and log calls to the DAL, the Authenticator singleton and several
 * managers. The constructor wires those managers and shares _Components and _ComponentsTree with
 * the Authenticator. OnStarting then builds and opens the host, attaches every component recorded
 * in the DAL, starts nodes before sites, builds the tree and starts the managers; OnStopping
 * reverses this. _Components also serves as the lock for concurrent calls, and most changes to it
 * end by rebuilding the tree.
 */
extern alias DBScripts;
#region Using directives

using System;
using System.IO;
using System.Xml.Linq;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Runtime;
using System.Reflection;
using System.Diagnostics;
using System.Configuration;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Configuration;
using System.Net.NetworkInformation;
using System.Threading;
using System.Collections.Generic;
using System.ServiceModel.Description;

using FENROBEX.Server.Common.SolsaVel;
using FENROBEX.Server.Common.Exceptions;
using FENROBEX.Server.Common.Configuration;
using FENROBEX.Server.Common.Server;
using FENROBEX.Server.Common.Network;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Network.Device;
using FENROBEX.Server.Common.Network.Database;
using FENROBEX.Server.Common.Network.Database.SQL;
using FENROBEX.Server.Common.Security;
using FENROBEX.Server.Common.RequestResponse;
using FENROBEXRequestGroup = FENROBEX.Server.Common.RequestResponse.FENROBEXRequestGroup;
using FENROBEXResponseGroup = FENROBEX.Server.Common.RequestResponse.FENROBEXResponseGroup;
using FENROBEX.Server.Common.Jobs;


using FENROBEX.Server.DAL;
using FENROBEX.Server.DAL.Database;
using FENROBEX.Server.DAL.DalComponents.Shared;
using FENROBEX.Server.DAL.DalComponents.Interfaces;

using FENROBEX.Security;
using FENROBEX.DBFramework;
using DatabaseUtilities = DBScripts::FENROBEX.Server.DBScripts.DatabaseUtilities;
using FENROBEX.SolsaVel;
using FENROBEX.Logger;
using FENROBEX.Site;
using FENROBEX.Node;

using FENROBEX.Server.Requests;

using FENROBEX.Server.Common.DataStructures;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Event;
using FENROBEX.Server.Common.RequestResponse.Common;

using FENROBEX.Server.Common.Threading;
using FENROBEX.Server.Common.NotificationService;

#endregion

namespace FENROBEX.Server
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single,
                     ConcurrencyMode = ConcurrencyMode.Multiple,
                     UseSynchronizationContext=false,
                     Namespace="FENROBEXServer")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces", MessageId = "FENROBEX.Server")]
    public partial class FENROBEXServer : SolsaVelBase, IPQSServer
    {
        #region Constants

        /// <summary>
        /// GeneratePhysicalName puts this in front of a GUID with its dashes removed, so a node
        /// name is 8 + 32 = 40 characters: ELSNODE_ followed by 32 hex digits. CreateNode also uses
        /// that name as the new database name, which is why FindSQLServerDatabaseList can hide
        /// databases by comparing their names with component names.
        /// </summary>
        private const string NODE_PHYSICAL_NAME_PREFIX = "ELSNODE_";
        /// <summary>
        /// Same scheme for sites: ELSSITE_ plus 32 hex digits, 40 characters in all. The result is
        /// both the key in _Components and the database name that CreateSite builds into the
        /// connection string.
        /// </summary>
        private const string SITE_PHYSICAL_NAME_PREFIX = "ELSSITE_";
        /// <summary>
        /// MoveComponent puts this in front of the component's current VirtualName, so a component
        /// named Feeder 1 becomes MOVING_Feeder 1 once it is marked as moving.
        /// </summary>
        private const string COMPONENT_MOVING_PREFIX = "MOVING_";
        /// <summary>
        /// UDP port that IsUtilityPortOpen, OpenUtilityPort and CloseUtilityPort always handle
        /// together with the incoming port below; the firewall rule for this one is registered
        /// under the name FENROBEX_Brodcast_Port.
        /// </summary>
        private const int DEVICE_DETECTION_OUTGOING_PORT = 885;
        /// <summary>
        /// Paired with the outgoing port. IsUtilityPortOpen reports true only when both UDP ports
        /// are open, and the rule created for this one is named FENROBEX_Listening_Port.
        /// </summary>
        private const int DEVICE_DETECTION_INCOMING_PORT = 886;
        /// <summary>
        /// Read buffer, in bytes, for the FileStream that feeds the MD5 hash in both
        /// CheckRemoteFileHash methods; the file is streamed through the hash in 4096-byte chunks
        /// rather than loaded whole.
        /// </summary>
        private const int DEFAULT_BUFFER_SIZE = 4096;
        /// <summary>
        /// Folder name joined to the directory of the executing assembly, not the process working
        /// directory, when InstallDefaultCertificates looks for certificate files.
        /// </summary>
        private const string CERTIFICATES_FOLDER = "Certificates";
        /// <summary>
        /// The two authority .cer files go to the Root store of LocalMachine, while the two .pfx
        /// files below go to the My store of LocalMachine, both when removing and when installing.
        /// </summary>
        private const string SERVER_AUTHORITY_CERT = "DevServerAuthority.cer";
        private const string CLIENT_AUTHORITY_CERT = "DevClientAuthority.cer";
        /// <summary>
        /// The only certificate whose file path is kept after installing.
        /// InstallDefaultCertificates loads it again to bind its hash to port 443, so without this
        /// file in the folder the binding step fails.
        /// </summary>
        private const string SERVER_CERT = "serverCert.pfx";
        private const string CLIENT_CERT = "clientCert.pfx";
        /// <summary>
        /// Passed to every remove and install call for all four certificate files, and to the
        /// X509Certificate2 constructor that loads the server .pfx before binding.
        /// </summary>
        private const string CERTIFICATE_PASSWORD = "<certificate-password>";

        #endregion

        #region Fields

        /// <summary>
        /// Built in InitServiceHost around this very instance, opened by OpenServiceHost and closed
        /// by CloseServiceHost or Dispose. It stays null until InitServiceHost runs, which is why
        /// both close paths check for null.
        /// </summary>
        private ServiceHost _ServiceHost;
        /// <summary>
        /// Every attached node and site, keyed by physical name. The same instance is handed to the
        /// Authenticator, the upgrade, notification and maintenance managers and each site, and it
        /// is also the lock object: the single service instance serves concurrent calls, so writers
        /// and most readers lock on it.
        /// </summary>
        private SolsaVelCollection _Components;
        /// <summary>
        /// Hierarchy of the server, its sites and their child components. BuildComponentsTree
        /// clears and refills this same instance rather than replacing it, so the object passed by
        /// reference to the Authenticator remains the one in use.
        /// </summary>
        private GenericTree<ISolsaVelBase> _ComponentsTree;
        /// <summary>
        /// Started in OnStarting only when the EnableComponentPublicize configuration record is
        /// true; OnStopping waits up to three minutes for it to stop, and Dispose releases it.
        /// </summary>
        private ServerPublicizeHandler _ServerPublicizeHandler;
        /// <summary>
        /// Shares _Components so upgrades act on the same live components; the upgrade methods
        /// further down only delegate to it.
        /// </summary>
        private DatabaseUpgradeManager _DatabaseUpgradeManager;
        private NotificationManager _NotificationManager;
        /// <summary>
        /// Started after all components in OnStarting and stopped before them, together with the
        /// other managers, at the start of OnStopping.
        /// </summary>
        private DatabaseMaintenanceManager _DatabaseMaintenanceManager;
        /// <summary>
        /// Executes requests addressed to the server itself; both request entry points reach
        /// HandleRequest on it only after AuthorizeFENROBEXRequest has passed.
        /// </summary>
        private ServerRequestManager _RequestManager;
        /// <summary>
        /// True from construction until the last step of OnStarting. While it is true
        /// AttachNodeToDB skips its own tree rebuild, because InitComponents rebuilds the tree once
        /// after all records are attached. If OnStarting throws part way, it stays true.
        /// </summary>
        private bool _IsServerInitializing;
        /// <summary>
        /// Set in InitServiceHost from configuration records. Request(string) compares the endpoint
        /// a call arrived on with these three URIs to tell a call to the server itself from one
        /// sent to a component endpoint; the HTTP URI is also the base cut off to find the
        /// component path, and the WSDL address.
        /// </summary>
        private Uri _BasicHttpUri;
        private Uri _BasicHttpsUri;
        private Uri _NamedPipeUri;

        #endregion

        /// <summary>
        /// Overall budget for the node wait loop in OnStarting. Each node still Starting gets up to
        /// 3 seconds, and the budget is tested before each node: with five slow nodes the checks
        /// see 0, 3, 6 and 9 seconds, then 12 seconds before the fifth, so only four waits happen
        /// and the loop can overrun 10 seconds by up to one wait.
        /// </summary>
        readonly TimeSpan TIME_TO_WAIT_FOR_ALL_NODES_TO_START = TimeSpan.FromSeconds(10);
        /// <summary>
        /// Same budget and the same 3-second-per-site rule for the site wait loop, which runs only
        /// after every node has been started and waited for.
        /// </summary>
        readonly TimeSpan TIME_TO_WAIT_FOR_ALL_SITES_TO_START = TimeSpan.FromSeconds(10);

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="BaseDataDirectory">Physical path for Components</param>
        /// <param name="LocalServerPhysicalName">Local server physical name</param>
        /// <param name="LocalServerConnectionString">Connection string for server's database</param>
        public FENROBEXServer(string BaseDataDirectory, string LocalServerPhysicalName, string LocalServerConnectionString) :
                    base(new SolsaVelArguments() { 
                        PhysicalName = LocalServerPhysicalName, 
                        DataRootDirectory = BaseDataDirectory, 
                        DatabaseSourceType = DataSourceType.SqlServer, 
                        DatabaseConnectionString = LocalServerConnectionString })
        {
            // The logger is created first because the publicize handler, the Authenticator and the
            // managers below are all given it or base.Logger.
            _Logger = new SolsaVelLog(base.PhysicalName);

            // Created here but not started; only OnStarting starts it, and only when publicizing
            // is enabled in configuration.
            _ServerPublicizeHandler = new ServerPublicizeHandler(this, base.Logger);
            _ServerPublicizeHandler.ThreadPriority = ThreadPriority.AboveNormal;

            // The Authenticator is a process-wide singleton, so these assignments replace whatever
            // DAL, server name and logger it held before. The event hook lets it make this server
            // rebuild the component tree whenever it finds the collection and the tree out of
            // step.
            Authenticator.Instance.DAL = this.DAL;
            Authenticator.Instance.ServerPhysicalName = base.PhysicalName;
            Authenticator.Instance.eComponentsCollectionAndTreeNotSynchronized += new Authenticator.NotifyComponentsCollectionAndTreeNotSynchronized__delegate(Instance_eComponentsCollectionAndTreeNotSynchronized);
            Authenticator.Instance.Logger = _Logger;

            _IsServerInitializing = true;

            // The collection and tree are created before any manager so that the Authenticator,
            // the managers and later every site all receive these same two instances.
            _Components = new SolsaVelCollection();
            _ComponentsTree = new GenericTree<ISolsaVelBase>();
            Authenticator.Instance.SetComponentsTree(ref _ComponentsTree);
            Authenticator.Instance.SetComponentsCollection(ref _Components);

            _DatabaseUpgradeManager = new DatabaseUpgradeManager(_Components, base.Logger, false);
            _RequestManager = new ServerRequestManager(this, base.Logger);


            // AddNewNotificationMsg, hooked to every node and site as it is attached, feeds this
            // manager either synchronously or through its asynchronous queue.
            NotificationManager.NotificationManagerArguments args = new NotificationManager.NotificationManagerArguments(DAL, PhysicalName, _Components, _Logger);
            _NotificationManager = new NotificationManager(args);

            // The event manager receives WeakReference entries, which do not keep their targets
            // alive, and it is registered with _ServiceManager as a background service rather than
            // started directly here.
            Dictionary<string, WeakReference> globalObjects = GetGlobalObjectsForEventManager();
            _EventManager = new ServerEventManager(this, _Logger, DAL, DataRootDirectory, globalObjects);
            _ServiceManager.AddService(new BackgroundServiceData(_EventManager));

            _DatabaseMaintenanceManager = new DatabaseMaintenanceManager(this, base.Logger, _Components);

            // The server keeps no jobs manager of its own; job output is read through each site's
            // Jobs object in GetJobOutputFile.
            _JobsManager = null;
        }
        #endregion

        #region IPQSServer Members

        public SolsaVelType GetObjectType()
        {
            return SolsaVelType.Server;
        }

        public Version GetDatabaseVersion()
        {
            throw new NotImplementedException();
        }

        public string GetPhysicalName()
        {
            return base.PhysicalName;
        }

        /// <summary>
        /// Return the name of the server
        /// </summary>
        /// <returns></returns>
        public string GetVirtualName()
        {
        

            // Always returns the fixed text Server; the VirtualName property instead reads the
            // ServerName configuration record, so the two names can differ.
            return "Server";
        }

        public int GetLastEventID()
        {
            throw new NotImplementedException();
        }

        public int GetLastPQEventID()
        {
            throw new NotImplementedException();
        }

        public int GetLastSystemEventID()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Every DAL call in this class goes through this property, which narrows the base DAL with
        /// as. If the base object were not an IServerDAL the result would be null and the first
        /// member access would throw NullReferenceException.
        /// </summary>
        public IServerDAL DAL
        {
            get
            {
                return base.DAL as IServerDAL;
            }
        }

        public string GetBaseDataDirectory()
        {
            // FullComponentsDirectory reads the ComponentsDir configuration on every call, so a
            // changed record takes effect on the next call without a restart.
            return FullComponentsDirectory;
        }

        public string GetDatabaseEngineName()
        {
            return _DAL.DataSourceName;
        }

        public DataSourceType GetDataSourceType()
        {
            return _DAL.DataSourceType;
        }

        /// <summary>
        /// Gets the value of a configuration record
        /// </summary>
        /// <typeparam name="T">Expected type of the configuration record</typeparam>
        /// <param name="Param">type dentification</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public T GetConfiguration<T>(ConfigParams Param)
        {
            // Forwards straight to DAL.Configuration; nothing is cached in this class, so each
            // call asks the DAL again.
            return DAL.Configuration.GetConfiguration<T>(Param);
        }

        /// <summary>
        /// Gets the value of a configuration record default valuew
        /// </summary>
        /// <typeparam name="T">Expected type of the configuration record</typeparam>
        /// <param name="Param">type dentification</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public T GetDefaultConfiguration<T>(ConfigParams Param)
        {
            return DAL.Configuration.GetDefaultConfiguration<T>(Param);
        }

        /// <summary>
        /// Sets the value of a configuration record
        /// </summary>
        /// <typeparam name="T">Expected type of the configuration record</typeparam>
        /// <param name="Param">type dentification</param>
        /// <param name="Value">a new value to be set</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public bool SetConfiguration<T>(ConfigParams Param, T Value)
        {
            // Returns whatever DAL.Configuration reports for the write. No field here holds the
            // value, so readers such as FullComponentsDirectory and VirtualName see it on their
            // next read.
            return DAL.Configuration.SetConfiguration<T>(Param, Value);
        }

        /// <summary>
        /// Deletes a configuration record, next time the server will need the default value of the configuration.
        /// </summary>
        /// <param name="Param">type dentification</param>
        public void DeleteConfiguration(ConfigParams Param)
        {
            DAL.Configuration.DeleteConfiguration(Param);
        }

        public void GetNotificationAttachments(int notificationID, Boolean includeAttachment,Boolean includePath, out ICollection<Attachment> attachments)
        {
            DAL.Notifications.GetNotificationAttachments(notificationID, includeAttachment, includePath, out attachments);
        }

        public List<FENROBEX.Server.Common.NotificationMessages.NotifyMessage> GetNotifications(FENROBEX.Server.Common.NotificationMessages.NotifyMessage.MessageType type)
        {
            // Only the three listed message types are fetched from the notification manager; any
            // other MessageType value yields a new empty list without a query.
            switch (type)
            {
                case FENROBEX.Server.Common.NotificationMessages.NotifyMessage.MessageType.SMTPMail:
                    return _NotificationManager.GetNotifications(FENROBEX.Server.Common.NotificationMessages.NotifyMessage.MessageType.SMTPMail);

                case FENROBEX.Server.Common.NotificationMessages.NotifyMessage.MessageType.SNMP:
                    return _NotificationManager.GetNotifications(FENROBEX.Server.Common.NotificationMessages.NotifyMessage.MessageType.SNMP);

                case FENROBEX.Server.Common.NotificationMessages.NotifyMessage.MessageType.SMS:
                    return _NotificationManager.GetNotifications(FENROBEX.Server.Common.NotificationMessages.NotifyMessage.MessageType.SMS);

                default:
                    return new List<FENROBEX.Server.Common.NotificationMessages.NotifyMessage>();
            }
        }

        public List<FENROBEX.Server.Common.NotificationMessages.NotifyMessage> GetNotifications(
            DateTime StartDate,
            DateTime EndDate,
            string ComponentPhysicalName,
            FENROBEX.Server.Common.NotificationMessages.NotifyMessage.MessageType? Type,
            bool IncludeAttachment,
            bool IncludeFilePath,
            Int32 MaxRecords)
        {
            // All filters, including a null Type, are handed unchanged to the notification
            // manager, which does the filtering.
            return _NotificationManager.GetNotifications(StartDate, EndDate, ComponentPhysicalName, Type, IncludeAttachment, IncludeFilePath, MaxRecords);
        }

        public bool UpdateRecipientAck(int NotificationID, int RecipientID, DateTime TimeOfAck)
        {
            // Always returns true once the DAL call returns; a failed update surfaces only as an
            // exception from DAL.Notifications.
            DAL.Notifications.UpdateRecipientAck(NotificationID, RecipientID, TimeOfAck);
            return true;
        }

        public bool DisbleNotification(FENROBEX.Server.Common.NotificationMessages.NotifyMessage notification)
        {
            // Collects the ID of every recipient on the message so the single DAL update below
            // applies to all of them; a message with no recipients passes an empty ID list.
            List<int> recipientsIDs = new List<int>();
            foreach (Recipient rec in notification.Recipients)
                recipientsIDs.Add(rec.RecipientID);

            // Writes the status CancelledSixTimes into both status arguments and null into the
            // remaining optional ones, then reports true; failures come back only as exceptions.
            DAL.Notifications.UpdateNotification(notification.NotifyMessageID, recipientsIDs, null, null, FENROBEX.Server.DAL.DalComponents.Shared.NotificationMessage.NotificationStatus.CancelledSixTimes, FENROBEX.Server.DAL.DalComponents.Shared.NotificationMessage.NotificationStatus.CancelledSixTimes, null);
            return true;
        }

        /// <summary>
        /// Checks whether the certificates are installed on the server machine.
        /// </summary>
        public bool CheckIfCertificatesInstalledOnServerMachine()
        {
            // Two nested try blocks, both with empty catches: any failure, from a missing
            // FENROBEXServerServiceBehavior entry to a missing serviceCredentials element, ends in
            // a false result rather than an exception.
            try
            {
                // Reads the executable's own configuration file, the same source InitServiceHost
                // uses to attach the service certificate to the HTTPS endpoint.
                var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                var appSection = ServiceModelSectionGroup.GetSectionGroup(config);

                try
                {
                    ServiceBehaviorElement behavior = appSection.Behaviors.ServiceBehaviors["FENROBEXServerServiceBehavior"];
                    System.Configuration.PropertyInformation pi = behavior.ElementInformation.Properties["serviceCredentials"];
                    ServiceCredentialsElement credentials = pi.Value as ServiceCredentialsElement;

                    X509FindType findType = credentials.ServiceCertificate.X509FindType;
                    StoreLocation storeLocation = credentials.ServiceCertificate.StoreLocation;
                    StoreName storeName = credentials.ServiceCertificate.StoreName;
                    string findValue = credentials.ServiceCertificate.FindValue;

                    // True only when the configured find value is non-empty and
                    // SSLCertificate.IsCertificateInstalled finds it in the configured store
                    // location; an empty find value counts as not installed.
                    if (!string.IsNullOrEmpty(findValue) && Common.Security.SSLCertificate.IsCertificateInstalled(findValue, storeLocation))
                        return true;
                }
                catch { }
            }
            catch { }

            return false;
        }
        
        /// <summary>
        /// Gets the physical name of the primary security server
        /// </summary>
        public string PrimarySecurityServerPhysicalName
        {
            // Asked of the Authenticator on every read; this class keeps no copy of the primary
            // server name.
            get { return FENROBEX.Security.Authenticator.Instance.PrimarySecurityServerPhysicalName; }
        }

        public void UpdatePrimarySecurityServerPhysicalName()
        {
            FENROBEX.Security.Authenticator.Instance.UpdatePrimaryServerPhysicalName();
        }

        public bool IsSecurityEnabled
        {
            get
            {
                return FENROBEX.Security.Authenticator.Instance.IsSecurityActivated;
            }
            set
            {
                FENROBEX.Security.Authenticator.Instance.IsSecurityActivated = value;
            }
        }

        public void SetAsPrimarySecurityServer(bool isPrimary, Uri primaryServerURL)
        {
            FENROBEX.Security.Authenticator.Instance.SetAsActiveSecurityServer(isPrimary, primaryServerURL);
        }

        public SolsaVelStatus GetPrimarySecurityServerStatus()
        {
            SolsaVelStatus status;
            // When this server is itself the active security server, its own Status is the answer;
            // otherwise the Authenticator is asked for the primary server's status.
            if (FENROBEX.Security.Authenticator.Instance.IsActiveSecurityServer)
                status = Status;
            else
                status = FENROBEX.Security.Authenticator.Instance.GetPrimarySecurityServerStatus();

            return status;
        }

        /// <summary>
        /// The user and permission members from here to GetUsers only forward to the Authenticator
        /// singleton, so any lookup, caching or validation of users happens there.
        /// </summary>
        public UserData GetActiveUserData(int userID)
        {
            return FENROBEX.Security.Authenticator.Instance.GetActiveUserData(userID);
        }

        public UserData GetUser(Credentials userCredentials)
        {
            return FENROBEX.Security.Authenticator.Instance.GetUser(userCredentials);
        }

        public void DeleteUserComponents(Credentials userCredentials, List<string> componentsToRemove)
        {
            FENROBEX.Security.Authenticator.Instance.DeleteUserComponents(userCredentials, componentsToRemove);
        }

        public void AddUserComponents(Credentials userCredentials, Dictionary<string, int> components)
        {
            FENROBEX.Security.Authenticator.Instance.AddUserComponents(userCredentials, components);
        }

        public void VoidUser(Credentials userCredentials, int userID)
        {
            FENROBEX.Security.Authenticator.Instance.VoidUser(userCredentials, userID);
        }

        public void AddUserData(UserData userData)
        {
            FENROBEX.Security.Authenticator.Instance.AddUserData(userData);
        }
        
        public AuthenticationCode ModifyUserData(UserData ModifierUserData, UserData ModifiedUserData)
        {
            return FENROBEX.Security.Authenticator.Instance.ModifyUserData(ModifierUserData, ModifiedUserData);
        }

        public AuthenticationCode ValidateUser(Credentials userCredentials, out int? userID)
        {
            return FENROBEX.Security.Authenticator.Instance.ValidateUser(userCredentials, out userID);
        }

        public Dictionary<int, string> GetUserGroups()
        {
            return FENROBEX.Security.Authenticator.Instance.GetUserGroups();
        }

        public List<UserData> GetUsers(Credentials userCredentials)
        {
            return FENROBEX.Security.Authenticator.Instance.GetUsers(userCredentials);
        }

        /// <summary>
        /// Unlike the members above, this and AddAction write straight to DAL.Security instead of
        /// going through the Authenticator.
        /// </summary>
        public void AddUserGroup(string userGroupName, string userGroupDesc)
        {
            DAL.Security.AddUserGroup(userGroupName, userGroupDesc);
        }

        public void AddAction(List<ServerOperation> actionIDs, int groupID)
        {
            DAL.Security.AddAction(actionIDs, groupID);
        }

        public AuthenticationCode AuthorizeAction(Credentials userCredentials, string componentPhysicalName, ServerOperation actionID)
        {
            // AuthorizeAction also hands back the user record; this wrapper drops it and returns
            // only the authentication code.
            UserData unreferencedUser;
            return FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, componentPhysicalName, actionID, out unreferencedUser);
        }

        public bool IsLoginRequired(int userID)
        {
            // With security disabled the result is false without asking the Authenticator;
            // otherwise the Authenticator decides for the given user.
            return IsSecurityEnabled && FENROBEX.Security.Authenticator.Instance.IsLoginRequired(userID);
        }

        public void LogOut(string username)
        {
            {
                // Clears the Authenticator's whole active-user cache, not only the named user, so
                // every cached user is looked up again on its next check. The username is used
                // only for the log text, and an empty one is logged as an automatic log out.
                FENROBEX.Security.Authenticator.Instance.ClearActiveUsersCache();
                if (!String.IsNullOrEmpty(username))
                    base.Logger.Report(LogType.Information, "Username " + username + " logged out from server " + base.PhysicalName, SolsaVelLog.TagList(LogTag.Security), "system");
                else
                    base.Logger.Report(LogType.Information, "An automatic log out was performed on server " + base.PhysicalName, SolsaVelLog.TagList(LogTag.Security), "system");
            }
         }

        public List<ServerOperation> GetAllOperations()
        {
            List<ServerOperation> allOperations = new List<ServerOperation>();

            // Action IDs come from the database as plain integers and are turned into
            // ServerOperation values one by one.
            List<int> op = DAL.Security.GetActions();

            ServerOperation oper;
            foreach (int i in op)
            {
                try
                {
                    // Enum.Parse accepts a numeric string, so an ID such as 42 becomes
                    // (ServerOperation)42 even when no named member has that value. An ID that
                    // fails to convert is dropped by the empty catch and the others are still
                    // returned.
                    oper =(ServerOperation) Enum.Parse(typeof(ServerOperation), i.ToString());
                    allOperations.Add(oper);
                }
                catch { }
            }

            return allOperations;
        }
        public bool IsPrimarySecurityServerOnline
        {
            get
            {
                // Checked live through the Authenticator on every read.
                return FENROBEX.Security.Authenticator.Instance.CheckIfPrimarySecurityServerIsOnline();
            }
        }
        public void UpdateAdminPassword(string username,string password)
        {
            try
            {
                // The failure is logged under the Security tag and then rethrown with throw;,
                // which keeps the original exception and its stack trace for the caller.
                FENROBEX.Security.Authenticator.Instance.UpdateAdminPassword(username, password);
            }
            catch (Exception ex)
            {
                base.Logger.Report(LogType.Error, "Failed to update admin password", SolsaVelLog.TagList(LogTag.Security), ex, "system");
                throw;
            }
        }

        public bool CheckPasswordSecurity(string password)
        {
            try
            {
                // Any exception from the password check is treated as an insecure password, so
                // callers only ever see true or false.
                return FENROBEX.Server.DAL.DalComponents.Shared.Security.CheckPasswordSecure(password);
            }
            catch
            {
                return false;
            }
        }

        public bool InstallDefaultCertificates()
        {
            // Stays true only if every matching certificate file installs and the server
            // certificate binds to port 443; a failure in either loop, or in reading the folder,
            // turns it false, and the method itself never throws.
            bool returnValue = true;
            string failedCertificates = string.Empty;

            try
            {
                // The Certificates folder is located beside the executing assembly, so the result
                // does not depend on the process working directory.
                System.Reflection.Assembly exe = System.Reflection.Assembly.GetExecutingAssembly();
                FileInfo fileInfo = new FileInfo(exe.Location);

                string certificatesFolder = Path.Combine(fileInfo.DirectoryName, CERTIFICATES_FOLDER);
                DirectoryInfo directoryInfo = new DirectoryInfo(certificatesFolder);

                // If the folder is missing, GetFiles throws and the outer catch logs it and
                // returns false before any certificate store is touched.
                FileInfo[] fileInfos = directoryInfo.GetFiles();

                // remove existing certificates
                base.Logger.Report(LogType.Information, "Removing existing default certificates...", SolsaVelLog.TagList(LogTag.Security), "system");
                // First pass removes any earlier copy of each known file from its store so the
                // second pass installs fresh copies; files with other names are ignored. A failing
                // remove has no catch of its own, so it ends the whole method through the outer
                // catch.
                for (int i = 0; i < fileInfos.Length; i++)
                {
                    switch (fileInfos[i].Name)
                    {
                        case CLIENT_AUTHORITY_CERT:
                        case SERVER_AUTHORITY_CERT:
                            Common.Security.SSLCertificate.RemoveCertificate(fileInfos[i].FullName, StoreName.Root, StoreLocation.LocalMachine, CERTIFICATE_PASSWORD);
                            break;
                        case CLIENT_CERT:
                        case SERVER_CERT:
                            Common.Security.SSLCertificate.RemoveCertificate(fileInfos[i].FullName, StoreName.My, StoreLocation.LocalMachine, CERTIFICATE_PASSWORD);
                            break;
                    }
                }
                base.Logger.Report(LogType.Information, "Finished removing existing default certificates.", SolsaVelLog.TagList(LogTag.Security), "system");

                string filePath = string.Empty;
                // Second pass installs each known file into the store it was removed from. Each
                // install has its own catch, so one failing file is recorded and logged while the
                // others are still tried.
                for (int i = 0; i < fileInfos.Length; i++)
                {
                    switch (fileInfos[i].Name)
                    {
                        case CLIENT_AUTHORITY_CERT:
                        case SERVER_AUTHORITY_CERT:
                            try
                            {
                                Common.Security.SSLCertificate.InstallCertificate(fileInfos[i].FullName, StoreName.Root, StoreLocation.LocalMachine, CERTIFICATE_PASSWORD);
                            }
                            catch(Exception ex)
                            {
                                // Failed names are appended with a leading comma; with two
                                // failures the text is ,clientCert.pfx,serverCert.pfx.
                                failedCertificates += "," + fileInfos[i].Name;
                                base.Logger.Report(LogType.Error, "Failed to install default certificate " + fileInfos[i].Name, SolsaVelLog.TagList(LogTag.Security), ex, "system");
                            }
                            break;
                        case SERVER_CERT:
                            try
                            {
                                Common.Security.SSLCertificate.InstallCertificate(fileInfos[i].FullName, StoreName.My, StoreLocation.LocalMachine, CERTIFICATE_PASSWORD);
                                // Recorded only after a successful install, so filePath stays
                                // empty when serverCert.pfx is not in the folder or fails to
                                // install.
                                filePath = fileInfos[i].FullName;
                            }
                            catch (Exception ex)
                            {
                                failedCertificates += "," + fileInfos[i].Name;
                                base.Logger.Report(LogType.Error, "Failed to install default certificate " + fileInfos[i].Name, SolsaVelLog.TagList(LogTag.Security), ex, "system");
                            }
                            break;
                        case CLIENT_CERT:
                            try
                            {
                                Common.Security.SSLCertificate.InstallCertificate(fileInfos[i].FullName, StoreName.My, StoreLocation.LocalMachine, CERTIFICATE_PASSWORD);
                            }
                            catch (Exception ex)
                            {
                                failedCertificates += "," + fileInfos[i].Name;
                                base.Logger.Report(LogType.Error, "Failed to install default certificate " + fileInfos[i].Name, SolsaVelLog.TagList(LogTag.Security), ex, "system");
                            }
                            break;
                    }
                }

                // Any failed install skips the binding step. The status line is then the fixed
                // sentence, a space, and the comma list, for example a list
                // ,DevClientAuthority.cer after a failed client authority install.
                if (!string.IsNullOrEmpty(failedCertificates))
                {
                    string status = "Failed to install the following certificates on the server: ";
                    status += " " + failedCertificates;

                    base.Logger.Report(LogType.Information, status, SolsaVelLog.TagList(LogTag.Security), "system");
                    returnValue = false;
                }
                else
                {
                    base.Logger.Report(LogType.Information, "Installed default certificates successfully.", SolsaVelLog.TagList(LogTag.Security), "system");

                    try
                    {
                       // Loads the installed server .pfx again to read its hash. If serverCert.pfx
                       // was never in the folder, filePath is still empty, this constructor
                       // throws, and the result turns false even though no install failed.
                       X509Certificate2 cert = new X509Certificate2(filePath, CERTIFICATE_PASSWORD);
                       Common.Security.SSLCertificate.BindCertificate("0.0.0.0", 443, cert.GetCertHash());
                       base.Logger.Report(LogType.Information, "Successfully binded server certificate to port 443.", SolsaVelLog.TagList(LogTag.Security), "system");

                    }catch (Exception ex)
                    {
                        base.Logger.Report(LogType.Error, "Failed to bind server certificate to port 443.", SolsaVelLog.TagList(LogTag.Security), ex, "system");
                        returnValue = false;
                    }
                }
            }
            catch (Exception ex)
            {
                base.Logger.Report(LogType.Error, "Failed to install one or more certificates.", SolsaVelLog.TagList(LogTag.Security), ex, "system");
                returnValue = false;
            }

            return returnValue;
        }

        public ICollection<Common.Reports.ReportParameter> GetReportParameters(string physicalName, Common.Reports.ReportInfo report)
        {
            // Only sites answer report questions; any other component type returns null. The cast
            // below throws InvalidCastException if a component reports the Site type but is not a
            // FENROBEXSite.
            if (_Components[physicalName].SolsaVelType != SolsaVelType.Site)
                return null;

            ICollection<Common.Reports.ReportParameter> parameters = ((FENROBEXSite)_Components[physicalName]).GetReportParameters(physicalName, report);
            return parameters;
        }

        public string GetDefaultOutputFormat(string physicalName, Common.Reports.ReportInfo report)
        {
            // Same site-only rule as GetReportParameters: non-site components give null.
            if (_Components[physicalName].SolsaVelType != SolsaVelType.Site)
                return null;
            
            string format = ((FENROBEXSite)_Components[physicalName]).GetDefaultOutputFormat(physicalName, report);
            return format;            
        }

        public List<string> GetAllSupportedOutputFormats(string physicalName, Common.Reports.ReportInfo report)
        {
            // Same site-only rule again; the list of formats comes entirely from the site.
            if (_Components[physicalName].SolsaVelType != SolsaVelType.Site)
                return null;

            List<string> formats = ((FENROBEXSite)_Components[physicalName]).GetAllSupportedOutputFormats(physicalName, report);
            return formats;
        }

        public List<Common.Server.Log.LogRecord> GetLogEntries(List<string> physicalNames, DateTime? start, DateTime? end, int? maxResults, LogType minimumSeverity, List<string> keywords)
        {
            // The DAL applies every filter; null start, end and maxResults are passed on
            // unchanged.
            List<FENROBEXLogEntry> logEntries = DAL.Logs.GetLogEntries(physicalNames, start, end, maxResults, minimumSeverity, keywords);

            List<FENROBEX.Server.Common.Server.Log.LogRecord> logRecords = new List<Common.Server.Log.LogRecord>();
            // Each DAL entry is copied field by field into the LogRecord type, keeping the DAL's
            // order; Component becomes ComponentPhysicalName and Type becomes Severity.
            foreach (FENROBEXLogEntry logEntry in logEntries)
            {
                FENROBEX.Server.Common.Server.Log.LogRecord record = new Common.Server.Log.LogRecord();
                record.ComponentPhysicalName = logEntry.Component;
                record.LogID = logEntry.LogID;
                record.Severity = logEntry.Type;
                record.LogMessage = logEntry.Message;
                record.LogDateTime = logEntry.Time;
                record.AdditionalData = logEntry.AdditionalData;
                record.UserName = logEntry.UserName;

                logRecords.Add(record);
            }
            return logRecords;
        }

        public List<string> GetLogTags(DateTime? start, DateTime? end)
        {
            List<string> list = DAL.Logs.GetLogTags(start, end);
            return list;
        }

        public void DeleteLogEntries(DateTime? start, DateTime? end, LogType? type)
        {
            // Null bounds and a null type are passed straight to DAL.Logs.DeleteLogs, which
            // decides what a null means.
            DAL.Logs.DeleteLogs(start, end, type);
        }

        /// <summary>
        /// Checks run in a fixed order: running status, then a null request, then authorization,
        /// then execution. A denied request, or one whose authorization throws, gets an empty
        /// FENROBEXResponse rather than a fault, while failures during execution become
        /// FaultException&lt;FENROBEXFault&gt; with a database or general fault code.
        /// </summary>
        public override FENROBEXResponseGroup.FENROBEXResponse FENROBEXRequest(FENROBEXRequestGroup.FENROBEXRequest Request)
        {
            // if not running, no request can be handeld
            if (Status != SolsaVelStatus.Running)
            {
                FENROBEXFault comFault = new FENROBEXFault("Can't execute a reuqest when the component in not running", FENROBEXFaultCode.ServerNotRunning);
                throw new System.ServiceModel.FaultException<FENROBEXFault>(comFault);
            }

            // if empty request, no request can be handeld
            if (Request == null)
            {
                FENROBEXFault comFault = new FENROBEXFault("Empty request", FENROBEXFaultCode.EmptyRequest);
                throw new System.ServiceModel.FaultException<FENROBEXFault>(comFault);
            }

            bool isOkToServeRequest;

            try
            {
                // AuthorizeFENROBEXRequest reports a denial either by returning false or by
                // throwing AuthenticatorAuthorizationException; both paths end in the same empty
                // response here.
                isOkToServeRequest = AuthorizeFENROBEXRequest(Request);
                if(!isOkToServeRequest)
                    return new FENROBEXResponseGroup.FENROBEXResponse();
            }
            catch(Exception)
            {
                return new FENROBEXResponseGroup.FENROBEXResponse();
            }

            try
            {
                // A DatabaseConnectionException is caught first so clients get the DatabaseError
                // code with the exception message in Details; every other exception keeps only its
                // message under GeneralFault.
                return _RequestManager.HandleRequest(Request);
            }
            catch (FENROBEX.DAL.Database.DbDAL.DatabaseConnectionException ex)
            {
                throw new System.ServiceModel.FaultException<FENROBEXFault>(
                    new FENROBEXFault("Error while request", FENROBEXFaultCode.DatabaseError) { Details = new FENROBEXFaultDatabaseDetails(FENROBEXFaultDatabaseCode.General, ex.Message) });
            }
            catch (Exception ex)
            {
                FENROBEXFault comFault = new FENROBEXFault(ex.Message, FENROBEXFaultCode.GeneralFault);
                throw new System.ServiceModel.FaultException<FENROBEXFault>(comFault);
            }
        }

        public override Common.Data.FromStorage.EventRecord GetTHDImpulseEvents(FENROBEX.DAL.Request.EventRequest Req)
        {
            throw new NotImplementedException();
        }

        public string Request(string Request)
        {
            FENROBEXResponseGroup.FENROBEXResponse Response = null;
            // XML parsing happens before the try, so a malformed request string surfaces as the
            // parser's own exception rather than as a FENROBEXFault.
            FENROBEXRequestGroup.FENROBEXRequest MyRequest = FENROBEXRequestGroup.FENROBEXRequest.FromXml(Request);

            // check if the request is authorized
            try
            {
                // Here a false result yields an empty string, and any exception from
                // authorization, including a denial thrown as AuthenticatorAuthorizationException,
                // becomes an AuthenticatorError fault carrying the exception message.
                bool isOkToServeRequest = AuthorizeFENROBEXRequest(MyRequest);
                if(!isOkToServeRequest)
                    return string.Empty;
            }
            catch (Exception ex)
            {
                throw new System.ServiceModel.FaultException<FENROBEXFault>(
                    new FENROBEXFault("Error while request", FENROBEXFaultCode.AuthenticatorError) { Details = new FENROBEXFaultAuthenticatorDetails(FENROBEXFaultAuthenticatorCode.General, ex.Message) });
            }

            // OperationContext.Current is null when this method is called in-process rather than
            // through a WCF endpoint; such calls go straight to the request manager.
            if (OperationContext.Current == null)
            {
                Response = _RequestManager.HandleRequest(MyRequest);
            }
            else
            {
                // A call that arrived on any endpoint other than the three base URIs is treated as
                // addressed to a component endpoint and routed to the two-argument Request
                // overload.
                if ((OperationContext.Current.EndpointDispatcher.EndpointAddress.Uri != _BasicHttpUri) &&
                   (OperationContext.Current.EndpointDispatcher.EndpointAddress.Uri != _NamedPipeUri) &&
                   (OperationContext.Current.EndpointDispatcher.EndpointAddress.Uri != _BasicHttpsUri))
                {
                    // The component path is whatever follows the HTTP base path and one separator
                    // character: with a base path /Server (7 characters) and an endpoint path
                    // /Server/Node1, Substring(8) gives Node1.
                    string ComponentPath = OperationContext.Current.EndpointDispatcher.EndpointAddress.Uri.AbsolutePath.Substring(_BasicHttpUri.AbsolutePath.Length+1);
                    Response = this.Request(MyRequest, ComponentPath);
                }
                else
                {
                    // this is the native server call
                    Response = _RequestManager.HandleRequest(MyRequest);
                }
            }
            // The response is serialized back to XML, so the string entry point answers in the
            // same form it received.
            string retVal = Response.ToXml();
            return retVal;            
        }

        public FENROBEXResponseGroup.FENROBEXResponse Request(FENROBEXRequestGroup.FENROBEXRequest Request, string Destination)
        {
            throw new NotImplementedException();
        }

        public bool AuthorizeFENROBEXRequest(FENROBEXRequestGroup.FENROBEXRequest Request)
        {
            // Starts as true: with security off every request is authorized, and with security on
            // it turns false only in the branches that set it without throwing.
            bool retVal = true; // defualt return value

            // if security is not enabled, all actions are authorized
            if (!IsSecurityEnabled)
                return retVal;

            // Get the user credentials
            string UserName = Request.UserInfo.UserName;
            string Password = Request.UserInfo.Password;

            // With security on, both the user name and the password must be non-empty; missing
            // either denies the request outright without asking the Authenticator.
            if (String.IsNullOrEmpty(UserName) || String.IsNullOrEmpty(Password))
                return false;

            //Request RemoteAdminPassword
            Credentials userCredentials = new Credentials(base.PhysicalName, UserName, Password);
            // Besides the caller's own credentials, each Credentials object carries the remote
            // admin user name admin and the Authenticator's RemoteAdminPassword, and the
            // Authenticator receives them on every AuthorizeAction call below.
            userCredentials.RemoteAdminUsername = "admin";
            userCredentials.RemoteAdminPassword = FENROBEX.Security.Authenticator.Instance.RemoteAdminPassword;

            UserData tmpUserData = null; // a temporary variable usded the for calls to AuthorizeAction

            // Loop over request items
            foreach (FENROBEXRequestGroup.RequestItem Item in Request.RequestItems)
            {
                // Items with target components are checked once per target against that target's
                // physical name; items with no targets are checked against this server's own
                // physical name in the else branch further down.
                if (Item.TargetComponents.Count > 0)
                {
                    foreach (string targetCompName in Item.TargetComponents)
                    {
                        // Any of the four parameter-reading request types needs the GetStatus
                        // operation on the target.
                        if (Item.RequestData is FENROBEX.Server.Common.RequestResponse.Server.ServerGetParametersRequest || Item.RequestData is FENROBEX.Server.Common.RequestResponse.Site.SiteGetParametersRequest || Item.RequestData is FENROBEX.Server.Common.RequestResponse.Node.NodeGetParametersRequest || Item.RequestData is FENROBEX.Server.Common.RequestResponse.Common.GetParametersRequest)
                        {
                            if (Item.RequestData is FENROBEX.Server.Common.RequestResponse.Server.ServerGetParametersRequest)
                            {
                                // One exception: a ServerGetParametersRequest asking for exactly
                                // one parameter, ServerStable, skips the check for this target. A
                                // request for ServerStable plus any other parameter, or for a
                                // different single parameter, still needs GetStatus; the
                                // untargeted branch has no such exception.
                                if (((FENROBEX.Server.Common.RequestResponse.Server.ServerGetParametersRequest)Item.RequestData).Parameters.Count == 1)
                                {
                                    if (((FENROBEX.Server.Common.RequestResponse.Server.ServerGetParametersRequest)Item.RequestData).Parameters.Contains(FENROBEX.Server.Common.Server.ServerParameter.ServerStable))
                                    {
                                        continue;
                                    }
                                }
                            }
                            // A denial throws, so no later item or target is examined; the caller
                            // decides what the exception becomes, an empty response in
                            // FENROBEXRequest or an AuthenticatorError fault in Request(string).
                            if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, targetCompName, FENROBEX.Server.Common.Server.ServerOperation.GetStatus, out tmpUserData) != FENROBEX.Server.Common.Security.AuthenticationCode.Success)
                            {
                                retVal = false;
                                throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException("User has no permissions to get status from component " + targetCompName);
                            }
                        }
                        else if (Item.RequestData is FENROBEX.Server.Common.RequestResponse.Server.ServerSetParametersRequest || Item.RequestData is FENROBEX.Server.Common.RequestResponse.Site.SiteSetParametersRequest || Item.RequestData is FENROBEX.Server.Common.RequestResponse.Node.NodeSetParametersRequest)
                        {
                            // Writing parameters on any of the three component kinds needs
                            // SetStatus on the target.
                            if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, targetCompName, FENROBEX.Server.Common.Server.ServerOperation.SetStatus, out tmpUserData) != FENROBEX.Server.Common.Security.AuthenticationCode.Success)
                            {
                                throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException("User has no permissions to set status from component " + targetCompName);
                            }
                        }
                        else if (Item.RequestData is FENROBEX.Server.Common.RequestResponse.Server.ServerGetDefaultParametersRequest)
                        {
                            // Reading default parameters is treated like reading parameters and
                            // needs GetStatus.
                            if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, targetCompName, FENROBEX.Server.Common.Server.ServerOperation.GetStatus, out tmpUserData) != FENROBEX.Server.Common.Security.AuthenticationCode.Success)
                            {
                                throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException("User has no permissions to get status from component " + targetCompName);
                            }
                        }
                        else if (Item.RequestData is FENROBEX.Server.Common.RequestResponse.Server.ServerGetLogRequest)
                        {
                            // The node and site log requests are reached only through the outer
                            // ServerGetLogRequest test, and they are checked against their
                            // ParentPhysicalName rather than the target name, while the exception
                            // text still names the target.
                            if (Item.RequestData is FENROBEX.Server.Common.RequestResponse.Server.ServerNodeGetLogRequest)
                            {
                                FENROBEX.Server.Common.RequestResponse.Server.ServerNodeGetLogRequest nodeGetLogRequest = (Item.RequestData) as FENROBEX.Server.Common.RequestResponse.Server.ServerNodeGetLogRequest;
                                if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, nodeGetLogRequest.ParentPhysicalName, FENROBEX.Server.Common.Server.ServerOperation.GetLog, out tmpUserData) != FENROBEX.Server.Common.Security.AuthenticationCode.Success)
                                {
                                    throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException("User has no permissions to send a log request for component " + targetCompName);
                                }
                            }
                            else if (Item.RequestData is FENROBEX.Server.Common.RequestResponse.Server.ServerSiteGetLogRequest)
                            {
                                FENROBEX.Server.Common.RequestResponse.Server.ServerSiteGetLogRequest siteGetLogRequest = (Item.RequestData) as FENROBEX.Server.Common.RequestResponse.Server.ServerSiteGetLogRequest;
                                if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, siteGetLogRequest.ParentPhysicalName, FENROBEX.Server.Common.Server.ServerOperation.GetLog, out tmpUserData) != FENROBEX.Server.Common.Security.AuthenticationCode.Success)
                                {
                                    throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException("User has no permissions to send a log request for component " + targetCompName);
                                }
                            }
                            else
                            {
                                // Any other ServerGetLogRequest is checked against the target
                                // itself.
                                if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, targetCompName, FENROBEX.Server.Common.Server.ServerOperation.GetLog, out tmpUserData) != FENROBEX.Server.Common.Security.AuthenticationCode.Success)
                                {
                                    throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException("User has no permissions to send a log request for component " + targetCompName);
                                }
                            }

                        }
                        else if (Item.RequestData is FENROBEX.Server.Common.RequestResponse.Server.ServerGetNotificationRequest)
                        {
                            // Receiving notifications for a target needs GetNotification on that
                            // target.
                            if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, targetCompName, FENROBEX.Server.Common.Server.ServerOperation.GetNotification, out tmpUserData) != FENROBEX.Server.Common.Security.AuthenticationCode.Success)
                            {
                                throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException("User has no permissions to receive notifications for component " + targetCompName);
                            }
                        }
                        else if (Item.RequestData is FENROBEX.Server.Common.RequestResponse.Server.ServerOperationRequest)
                        {
                            // Each operation is checked inside its own try, and the catch-all
                            // turns a denial into retVal = false and moves on, so a denied server
                            // operation never throws out of this method. Operation types without a
                            // case, such as UpdateDatabaseStatus, make no AuthorizeAction call.
                            FENROBEX.Server.Common.RequestResponse.Server.ServerOperationRequest myRequest = (Item.RequestData) as FENROBEX.Server.Common.RequestResponse.Server.ServerOperationRequest;
                            foreach (OperationRequest<FENROBEX.Server.Common.Server.OperationRequestType>.Operation operation in myRequest.Operations)
                            {
                                try
                                {
                                    switch (operation.OperationType)
                                    {
                                        case FENROBEX.Server.Common.Server.OperationRequestType.Import_Components:
                                            if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, targetCompName, FENROBEX.Server.Common.Server.ServerOperation.ImportComponents, out tmpUserData) != FENROBEX.Server.Common.Security.AuthenticationCode.Success)
                                            {
                                                throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException("User has no permissions to import components.");
                                            }
                                            break;

                                        case FENROBEX.Server.Common.Server.OperationRequestType.DisableNotification:
                                            if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, targetCompName, FENROBEX.Server.Common.Server.ServerOperation.DisableNotifications, out tmpUserData) != FENROBEX.Server.Common.Security.AuthenticationCode.Success)
                                            {
                                                throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException("User has no permissions to disable notifications.");
                                            }
                                            break;

                                        case FENROBEX.Server.Common.Server.OperationRequestType.RemoveLogEntry:
                                            if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, targetCompName, FENROBEX.Server.Common.Server.ServerOperation.RemoveLogEntries, out tmpUserData) != FENROBEX.Server.Common.Security.AuthenticationCode.Success)
                                            {
                                                throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException("User has no permissions to remove log entries.");
                                            }
                                            break;

                                        case FENROBEX.Server.Common.Server.OperationRequestType.SetSecurity:
                                            if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, targetCompName, FENROBEX.Server.Common.Server.ServerOperation.SetSecurity, out tmpUserData) != FENROBEX.Server.Common.Security.AuthenticationCode.Success)
                                            {
                                                throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException("User has no permissions to enable or disable security.");
                                            }
                                            break;

                                        case FENROBEX.Server.Common.Server.OperationRequestType.SetAsPrimarySecurityServer:
                                            if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, targetCompName, FENROBEX.Server.Common.Server.ServerOperation.SetAsPrimarySecurityServer, out tmpUserData) != FENROBEX.Server.Common.Security.AuthenticationCode.Success)
                                            {
                                                throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException("User has no permissions to set a server as a primary security server.");
                                            }
                                            break;

                                        // Viewing a database report needs ViewDBReport, the same
                                        // operation used for node and site report requests below.
                                        case FENROBEX.Server.Common.Server.OperationRequestType.GetDatabaseReport:
                                            if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, targetCompName, FENROBEX.Server.Common.Server.ServerOperation.ViewDBReport, out tmpUserData) != FENROBEX.Server.Common.Security.AuthenticationCode.Success)
                                            {
                                                throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException("User has no permissions to view the database report.");
                                            }
                                            break;

                                        // SendRecipientAck has a case only here, in the targeted
                                        // server branch.
                                        case FENROBEX.Server.Common.Server.OperationRequestType.SendRecipientAck:
                                            if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, targetCompName, FENROBEX.Server.Common.Server.ServerOperation.SendRecipientAck, out tmpUserData) != FENROBEX.Server.Common.Security.AuthenticationCode.Success)
                                            {
                                                throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException("User has no permissions to acknowledge recipient Ack.");
                                            }
                                            break;
                                    }
                                }
                                catch { retVal = false; }
                            }
                        }
                        else if (Item.RequestData is FENROBEX.Server.Common.RequestResponse.Node.NodeOperationRequest)
                        {
                            // Node operations map onto ServerOperation values below. The first
                            // catch clause records an AuthenticatorAuthorizationException as a
                            // denial; the second absorbs every other exception, including the
                            // NotSupportedException thrown for the missing-data types, without
                            // changing retVal.
                            FENROBEX.Server.Common.RequestResponse.Node.NodeOperationRequest myRequest = (Item.RequestData) as FENROBEX.Server.Common.RequestResponse.Node.NodeOperationRequest;
                            foreach (OperationRequest<FENROBEX.Server.Common.Node.OperationRequestType>.Operation operation in myRequest.Operations)
                            {
                                try
                                {
                                    switch (operation.OperationType)
                                    {
                                        // Rebuilding indexes is authorized as OptimizeDB.
                                        case FENROBEX.Server.Common.Node.OperationRequestType.RebuildDBIndexes:
                                            if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, targetCompName, FENROBEX.Server.Common.Server.ServerOperation.OptimizeDB, out tmpUserData) != FENROBEX.Server.Common.Security.AuthenticationCode.Success)
                                            {
                                                throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException("User has no permissions to rebuild database indexes for component " + targetCompName);
                                            }
                                            break;

                                        case FENROBEX.Server.Common.Node.OperationRequestType.RefreshEvents:
                                            // RefreshEvents, RefreshParseService,
                                            // RefreshEventManager and RefreshDownloadService all
                                            // need the same RefreshComponent operation.
                                            if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, targetCompName, FENROBEX.Server.Common.Server.ServerOperation.RefreshComponent, out tmpUserData) != FENROBEX.Server.Common.Security.AuthenticationCode.Success)
                                            {
                                                throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException("User has no permissions to refresh DAL on component " + targetCompName);
                                            }
                                            break;

                                        case FENROBEX.Server.Common.Node.OperationRequestType.DeleteData:
                                            if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, targetCompName, FENROBEX.Server.Common.Server.ServerOperation.DeleteData, out tmpUserData) != FENROBEX.Server.Common.Security.AuthenticationCode.Success)
                                            {
                                                throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException("User has no permissions to delete data from component " + targetCompName);
                                            }
                                            break;

                                        case FENROBEX.Server.Common.Node.OperationRequestType.RecalculateData:
                                            if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, targetCompName, FENROBEX.Server.Common.Server.ServerOperation.RecalculateData, out tmpUserData) != FENROBEX.Server.Common.Security.AuthenticationCode.Success)
                                            {
                                                throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException("User has no permissions to recalculate data on component " + targetCompName);
                                            }
                                            break;

                                        case FENROBEX.Server.Common.Node.OperationRequestType.ActivateParseAttempt:
                                            // ActivateParseAttempt and ActivateDownloadAttempt
                                            // need ActivateParse and ActivateDownload
                                            // respectively.
                                            if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, targetCompName, FENROBEX.Server.Common.Server.ServerOperation.ActivateParse, out tmpUserData) != FENROBEX.Server.Common.Security.AuthenticationCode.Success)
                                            {
                                                throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException("User has no permissions to activate parse attempt on component " + targetCompName);
                                            }
                                            break;

                                        case FENROBEX.Server.Common.Node.OperationRequestType.RefreshParseService:
                                            if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, targetCompName, FENROBEX.Server.Common.Server.ServerOperation.RefreshComponent, out tmpUserData) != FENROBEX.Server.Common.Security.AuthenticationCode.Success)
                                            {
                                                throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException("User has no permissions to refresh Data Processing on component " + targetCompName);
                                            }
                                            break;

                                        // All six start and stop requests share the single
                                        // StartStopServices operation, so permission to start one
                                        // service on a component also covers stopping any of them.
                                        case FENROBEX.Server.Common.Node.OperationRequestType.StartDownloadService:
                                        case FENROBEX.Server.Common.Node.OperationRequestType.StopDownloadService:
                                        case FENROBEX.Server.Common.Node.OperationRequestType.StartParseService:
                                        case FENROBEX.Server.Common.Node.OperationRequestType.StopParseService:
                                        case FENROBEX.Server.Common.Node.OperationRequestType.StartEventManager:
                                        case FENROBEX.Server.Common.Node.OperationRequestType.StopEventManager:
                                            if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, targetCompName, FENROBEX.Server.Common.Server.ServerOperation.StartStopServices, out tmpUserData) != FENROBEX.Server.Common.Security.AuthenticationCode.Success)
                                            {
                                                throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException("User has no permissions to start / stop service on component " + targetCompName);
                                            }
                                            break;

                                        case FENROBEX.Server.Common.Node.OperationRequestType.SwitchPhases:
                                            if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, targetCompName, FENROBEX.Server.Common.Server.ServerOperation.SwitchPhases, out tmpUserData) != FENROBEX.Server.Common.Security.AuthenticationCode.Success)
                                            {
                                                throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException("User has no permissions to switch phases on component " + targetCompName);
                                            }
                                            break;

                                        case FENROBEX.Server.Common.Node.OperationRequestType.RefreshEventManager:
                                            if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, targetCompName, FENROBEX.Server.Common.Server.ServerOperation.RefreshComponent, out tmpUserData) != FENROBEX.Server.Common.Security.AuthenticationCode.Success)
                                            {
                                                throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException("User has no permissions to refresh Event Manager on component " + targetCompName);
                                            }
                                            break;

                                        case FENROBEX.Server.Common.Node.OperationRequestType.ActivateDownloadAttempt:
                                            if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, targetCompName, FENROBEX.Server.Common.Server.ServerOperation.ActivateDownload, out tmpUserData) != FENROBEX.Server.Common.Security.AuthenticationCode.Success)
                                            {
                                                throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException("User has no permissions to attempt download on component " + targetCompName);
                                            }
                                            break;

                                        case FENROBEX.Server.Common.Node.OperationRequestType.RefreshDownloadService:
                                            if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, targetCompName, FENROBEX.Server.Common.Server.ServerOperation.RefreshComponent, out tmpUserData) != FENROBEX.Server.Common.Security.AuthenticationCode.Success)
                                            {
                                                throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException("User has no permissions to refresh downloading on component " + targetCompName);
                                            }
                                            break;

                                        // ResetPQZIPFolders is authorized as ResetFolders, while
                                        // ResetPQZIPFiles below has its own operation and
                                        // ExportPQZIPFilters needs ExportPQZIPData.
                                        case FENROBEX.Server.Common.Node.OperationRequestType.ResetPQZIPFolders:
                                            if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, targetCompName, FENROBEX.Server.Common.Server.ServerOperation.ResetFolders, out tmpUserData) != FENROBEX.Server.Common.Security.AuthenticationCode.Success)
                                            {
                                                throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException("User has no permissions to reset PQZIP folders on component " + targetCompName);
                                            }
                                            break;

                                        case FENROBEX.Server.Common.Node.OperationRequestType.ExportPQZIPFilters:
                                            if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, targetCompName, FENROBEX.Server.Common.Server.ServerOperation.ExportPQZIPData, out tmpUserData) != FENROBEX.Server.Common.Security.AuthenticationCode.Success)
                                            {
                                                throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException("User has no permissions to export PQZIP data from component " + targetCompName);
                                            }
                                            break;

                                        case FENROBEX.Server.Common.Node.OperationRequestType.ResetPQZIPFiles:
                                            if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, targetCompName, FENROBEX.Server.Common.Server.ServerOperation.ResetPQZIPFiles, out tmpUserData) != FENROBEX.Server.Common.Security.AuthenticationCode.Success)
                                            {
                                                throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException("User has no permissions to reset PQZIP files on component " + targetCompName);
                                            }
                                            break;

                                        case FENROBEX.Server.Common.Node.OperationRequestType.GetDatabaseReport:
                                            if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, targetCompName, FENROBEX.Server.Common.Server.ServerOperation.ViewDBReport, out tmpUserData) != FENROBEX.Server.Common.Security.AuthenticationCode.Success)
                                            {
                                                throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException("User has no permissions to view the database report.");
                                            }
                                            break;

                                        // These four types throw NotSupportedException inside the
                                        // try, and the generic catch below absorbs it with retVal
                                        // unchanged.
                                        case FENROBEX.Server.Common.Node.OperationRequestType.RecalculateMissingDataRecords:
                                        case FENROBEX.Server.Common.Node.OperationRequestType.ValidateMissingDataRecords:
                                        case FENROBEX.Server.Common.Node.OperationRequestType.UpdateParentMissingDataRecords:
                                        case FENROBEX.Server.Common.Node.OperationRequestType.DeleteDataFromTable:
                                            throw new NotSupportedException();
                                    }
                                }
                                catch (FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException) { retVal = false; }
                                catch { }
                            }
                        }
                        else if (Item.RequestData is FENROBEX.Server.Common.RequestResponse.Site.SiteOperationRequest)
                        {
                            // Site operations use a catch-all like the server branch: any
                            // exception inside the check, a denial or otherwise, sets retVal to
                            // false and the loop continues with the next operation.
                            FENROBEX.Server.Common.RequestResponse.Site.SiteOperationRequest myRequest = (Item.RequestData) as FENROBEX.Server.Common.RequestResponse.Site.SiteOperationRequest;
                            foreach (OperationRequest<FENROBEX.Server.Common.Site.OperationRequestType>.Operation operation in myRequest.Operations)
                            {
                                try
                                {
                                    switch (operation.OperationType)
                                    {
                                        case FENROBEX.Server.Common.Site.OperationRequestType.AddTemplate:
                                            if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, targetCompName, FENROBEX.Server.Common.Server.ServerOperation.AddTemplate, out tmpUserData) != FENROBEX.Server.Common.Security.AuthenticationCode.Success)
                                            {
                                                throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException("User has no permissions to add a template on component " + targetCompName);
                                            }
                                            break;

                                        case FENROBEX.Server.Common.Site.OperationRequestType.ModifyTemplate:
                                            if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, targetCompName, FENROBEX.Server.Common.Server.ServerOperation.ModifyTemplate, out tmpUserData) != FENROBEX.Server.Common.Security.AuthenticationCode.Success)
                                            {
                                                throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException("User has no permissions to modify a template on component " + targetCompName);
                                            }
                                            break;

                                        case FENROBEX.Server.Common.Site.OperationRequestType.DeleteTemplate:
                                            if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, targetCompName, FENROBEX.Server.Common.Server.ServerOperation.DeleteTemplate, out tmpUserData) != FENROBEX.Server.Common.Security.AuthenticationCode.Success)
                                            {
                                                throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException("User has no permissions to delete a template from component " + targetCompName);
                                            }
                                            break;

                                        case FENROBEX.Server.Common.Site.OperationRequestType.GetTemplate:
                                            if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, targetCompName, FENROBEX.Server.Common.Server.ServerOperation.GetTemplate, out tmpUserData) != FENROBEX.Server.Common.Security.AuthenticationCode.Success)
                                            {
                                                throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException("User has no permissions to get templates from component " + targetCompName);
                                            }
                                            break;

                                        // Tasks are authorized through job operations: AddTask
                                        // needs AddJob, DeleteTask needs DeleteJob, and pausing,
                                        // resuming or changing a task all need ModifyJob.
                                        case FENROBEX.Server.Common.Site.OperationRequestType.AddTask:
                                            if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, targetCompName, FENROBEX.Server.Common.Server.ServerOperation.AddJob, out tmpUserData) != FENROBEX.Server.Common.Security.AuthenticationCode.Success)
                                            {
                                                throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException("User has no permissions to add a task to component " + targetCompName);
                                            }
                                            break;

                                        case FENROBEX.Server.Common.Site.OperationRequestType.DeleteTask:
                                            if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, targetCompName, FENROBEX.Server.Common.Server.ServerOperation.DeleteJob, out tmpUserData) != FENROBEX.Server.Common.Security.AuthenticationCode.Success)
                                            {
                                                throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException("User has no permissions to delete a task on component " + targetCompName);
                                            }
                                            break;

                                        case FENROBEX.Server.Common.Site.OperationRequestType.PauseTask:
                                        case FENROBEX.Server.Common.Site.OperationRequestType.ResumeTask:
                                        case FENROBEX.Server.Common.Site.OperationRequestType.SetTaskData:
                                            if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, targetCompName, FENROBEX.Server.Common.Server.ServerOperation.ModifyJob, out tmpUserData) != FENROBEX.Server.Common.Security.AuthenticationCode.Success)
                                            {
                                                throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException("User has no permissions to update a task on component " + targetCompName);
                                            }
                                            break;

                                        // Attaching and detaching share AttachDetachComponents,
                                        // checked against the site the request targets.
                                        case FENROBEX.Server.Common.Site.OperationRequestType.AttachTo:
                                        case FENROBEX.Server.Common.Site.OperationRequestType.DetachFrom:
                                            if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, targetCompName, FENROBEX.Server.Common.Server.ServerOperation.AttachDetachComponents, out tmpUserData) != FENROBEX.Server.Common.Security.AuthenticationCode.Success)
                                            {
                                                throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException("User has no permissions to attach or detach a component from component " + targetCompName);
                                            }
                                            break;

                                        case FENROBEX.Server.Common.Site.OperationRequestType.SetProperties:
                                            if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, targetCompName, FENROBEX.Server.Common.Server.ServerOperation.SetComponentProperties, out tmpUserData) != FENROBEX.Server.Common.Security.AuthenticationCode.Success)
                                            {
                                                throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException("User has no permissions to update component " + targetCompName);
                                            }
                                            break;

                                        // Moving a component on the local map needs
                                        // SetLocationOfComponentOnLocalMap, an operation separate
                                        // from SetComponentProperties above.
                                        case FENROBEX.Server.Common.Site.OperationRequestType.SetMapLocation:
                                            if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, targetCompName, FENROBEX.Server.Common.Server.ServerOperation.SetLocationOfComponentOnLocalMap, out tmpUserData) != FENROBEX.Server.Common.Security.AuthenticationCode.Success)
                                            {
                                                throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException("User has no permissions to update location on map of component" + targetCompName);
                                            }
                                            break;

                                        case FENROBEX.Server.Common.Site.OperationRequestType.GetDatabaseReport:
                                            if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, targetCompName, FENROBEX.Server.Common.Server.ServerOperation.ViewDBReport, out tmpUserData) != FENROBEX.Server.Common.Security.AuthenticationCode.Success)
                                            {
                                                throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException("User has no permissions to view the database report.");
                                            }
                                            break;
                                    }
                                }
                                catch { retVal = false; }
                            }
                        }
                        else if (Item.RequestData is FENROBEX.Server.Common.RequestResponse.Node.Graph.GraphRequest)
                        {
                            if (Item.RequestData is FENROBEX.Server.Common.RequestResponse.Node.Graph.GraphRequest)
                            {
                                // Graph requests need GetGraphRequest on the target; a denial
                                // throws like the other non-operation branches.
                                if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, targetCompName, FENROBEX.Server.Common.Server.ServerOperation.GetGraphRequest, out tmpUserData) != FENROBEX.Server.Common.Security.AuthenticationCode.Success)
                                {
                                    retVal = false;
                                    throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException("User has no permissions to send a graph request for component " + targetCompName);
                                }
                            }
                           
                        }
                        else if (Item.RequestData is FENROBEX.Server.Common.RequestResponse.Common.EventRequest)
                        {
                            // Event requests need GetEventsRequest on the target and, like graph
                            // requests, a denial throws.
                            if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, targetCompName, FENROBEX.Server.Common.Server.ServerOperation.GetEventsRequest, out tmpUserData) != FENROBEX.Server.Common.Security.AuthenticationCode.Success)
                            {
                                retVal = false;
                                throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException("User has no permissions to get events request for component " + targetCompName);
                            }
                        }
                    }
                }
                else
                {
                    // Without targets a parameter read is checked against this server's name, and
                    // a denial only sets retVal to false, so the remaining items are still
                    // examined before the method returns false.
                    if (Item.RequestData is FENROBEX.Server.Common.RequestResponse.Server.ServerGetParametersRequest || Item.RequestData is FENROBEX.Server.Common.RequestResponse.Site.SiteGetParametersRequest || Item.RequestData is FENROBEX.Server.Common.RequestResponse.Node.NodeGetParametersRequest || Item.RequestData is FENROBEX.Server.Common.RequestResponse.Common.GetParametersRequest)
                    {
                        if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, base.PhysicalName, FENROBEX.Server.Common.Server.ServerOperation.GetStatus, out tmpUserData) != FENROBEX.Server.Common.Security.AuthenticationCode.Success)
                        {
                            retVal = false;
                        }
                    }
                    else if (Item.RequestData is FENROBEX.Server.Common.RequestResponse.Server.ServerSetParametersRequest || Item.RequestData is FENROBEX.Server.Common.RequestResponse.Site.SiteSetParametersRequest || Item.RequestData is FENROBEX.Server.Common.RequestResponse.Node.NodeSetParametersRequest)
                    {
                        // Writing parameters with no target needs SetStatus on the server itself;
                        // here a denial throws.
                        if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, base.PhysicalName, FENROBEX.Server.Common.Server.ServerOperation.SetStatus, out tmpUserData) != FENROBEX.Server.Common.Security.AuthenticationCode.Success)
                        {
                            throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException("User has no permissions to set status from component " + base.PhysicalName);
                        }
                    }
                    else if (Item.RequestData is FENROBEX.Server.Common.RequestResponse.Server.ServerGetDefaultParametersRequest)
                    {
                        if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, base.PhysicalName, FENROBEX.Server.Common.Server.ServerOperation.GetStatus, out tmpUserData) != FENROBEX.Server.Common.Security.AuthenticationCode.Success)
                        {
                            throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException("User has no permissions to get status from component " + base.PhysicalName);
                        }
                    }
                    else if (Item.RequestData is FENROBEX.Server.Common.RequestResponse.Server.ServerOperationRequest)
                    {
                        // The untargeted server-operation switch mirrors the targeted one against
                        // the server's own name but has no SendRecipientAck case; as there, the
                        // catch-all turns any exception into false and continues.
                        FENROBEX.Server.Common.RequestResponse.Server.ServerOperationRequest myRequest = (Item.RequestData) as FENROBEX.Server.Common.RequestResponse.Server.ServerOperationRequest;
                        foreach (OperationRequest<FENROBEX.Server.Common.Server.OperationRequestType>.Operation operation in myRequest.Operations)
                        {
                            try
                            {
                                switch (operation.OperationType)
                                {
                                    case FENROBEX.Server.Common.Server.OperationRequestType.Import_Components:
                                        if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, base.PhysicalName, FENROBEX.Server.Common.Server.ServerOperation.ImportComponents, out tmpUserData) != FENROBEX.Server.Common.Security.AuthenticationCode.Success)
                                        {
                                            throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException("User has no permissions to import components.");
                                        }
                                        break;

                                    case FENROBEX.Server.Common.Server.OperationRequestType.DisableNotification:
                                        if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, base.PhysicalName, FENROBEX.Server.Common.Server.ServerOperation.DisableNotifications, out tmpUserData) != FENROBEX.Server.Common.Security.AuthenticationCode.Success)
                                        {
                                            throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException("User has no permissions to disable notifications.");
                                        }
                                        break;

                                    case FENROBEX.Server.Common.Server.OperationRequestType.RemoveLogEntry:
                                        if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, base.PhysicalName, FENROBEX.Server.Common.Server.ServerOperation.RemoveLogEntries, out tmpUserData) != FENROBEX.Server.Common.Security.AuthenticationCode.Success)
                                        {
                                            throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException("User has no permissions to remove log entries.");
                                        }
                                        break;

                                    case FENROBEX.Server.Common.Server.OperationRequestType.SetSecurity:
                                        if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, base.PhysicalName, FENROBEX.Server.Common.Server.ServerOperation.SetSecurity, out tmpUserData) != FENROBEX.Server.Common.Security.AuthenticationCode.Success)
                                        {
                                            throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException("User has no permissions to enable or disable security.");
                                        }
                                        break;

                                    case FENROBEX.Server.Common.Server.OperationRequestType.SetAsPrimarySecurityServer:
                                        if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, base.PhysicalName, FENROBEX.Server.Common.Server.ServerOperation.SetAsPrimarySecurityServer, out tmpUserData) != FENROBEX.Server.Common.Security.AuthenticationCode.Success)
                                        {
                                            throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException("User has no permissions to set a server as a primary security server.");
                                        }
                                        break;

                                    case FENROBEX.Server.Common.Server.OperationRequestType.GetDatabaseReport:
                                        if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, base.PhysicalName, FENROBEX.Server.Common.Server.ServerOperation.ViewDBReport, out tmpUserData) != FENROBEX.Server.Common.Security.AuthenticationCode.Success)
                                        {
                                            throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException("User has no permissions to view the database report.");
                                        }
                                        break;
                                }
                            }
                            catch { retVal = false; }
                        }
                    }
                    else if (Item.RequestData is FENROBEX.Server.Common.RequestResponse.Server.ServerGetLogRequest)
                    {
                        // Without a target every ServerGetLogRequest, the node and site variants
                        // included, is checked against the server itself rather than against a
                        // parent component.
                        if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, base.PhysicalName, FENROBEX.Server.Common.Server.ServerOperation.GetLog, out tmpUserData) != FENROBEX.Server.Common.Security.AuthenticationCode.Success)
                        {
                            throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException("User has no permissions to send a log request for component " + base.PhysicalName);
                        }
                    }
                    else if (Item.RequestData is FENROBEX.Server.Common.RequestResponse.Server.ServerGetNotificationRequest)
                    {
                        if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, base.PhysicalName, FENROBEX.Server.Common.Server.ServerOperation.GetNotification, out tmpUserData) != FENROBEX.Server.Common.Security.AuthenticationCode.Success)
                        {
                            throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException("User has no permissions to receive notifications for component " + base.PhysicalName);
                        }
                    }
                    else if (Item.RequestData is FENROBEX.Server.Common.RequestResponse.Node.Graph.GraphRequest)
                    {
                        if (Item.RequestData is FENROBEX.Server.Common.RequestResponse.Node.Graph.GraphRequest)
                        {
                            // Graph requests without targets need GetGraphRequest on the server
                            // itself.
                            if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, base.PhysicalName, FENROBEX.Server.Common.Server.ServerOperation.GetGraphRequest, out tmpUserData) != FENROBEX.Server.Common.Security.AuthenticationCode.Success)
                            {
                                retVal = false;
                                throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException("User has no permissions to send a graph request for component " + base.PhysicalName);
                            }
                        }
                    }
                    else if (Item.RequestData is FENROBEX.Server.Common.RequestResponse.Common.EventRequest)
                    {
                        if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, base.PhysicalName, FENROBEX.Server.Common.Server.ServerOperation.GetEventsRequest, out tmpUserData) != FENROBEX.Server.Common.Security.AuthenticationCode.Success)
                        {
                            retVal = false;
                            throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException("User has no permissions to send a events request for component " + base.PhysicalName);
                        }
                    }
                    else
                    {
                        // Without targets, request data of any type not listed above is refused by
                        // throwing, so only the listed kinds can be sent to the server with no
                        // target.
                        retVal = false;
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException("User has no permissions to perform request");
                    }
                }
            }

            // False only when a branch set retVal without throwing; every thrown denial leaves
            // through the exception instead of this return.
            return retVal;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Opens the hosting
        /// </summary>
        public void OpenServiceHost()
        {
            try
            {
                // Requires InitServiceHost to have built the host first. Only
                // AddressAlreadyInUseException is logged here, with a note that no binding is
                // active, before being rethrown; OnStarting swallows whatever this throws, so the
                // server can keep running with no open endpoint.
                _ServiceHost.Open();
            }
            catch (AddressAlreadyInUseException ex)
            {
                string msg = "Failed to start server service host. Address is already in use.";
                base.Logger.Report(LogType.Error, msg, SolsaVelLog.TagList(LogTag.Server), ex, "system");

                msg = "Currently, all communication bindings are not active.";
                base.Logger.Report(LogType.Error, msg, SolsaVelLog.TagList(LogTag.Server), "system");

                throw;
            }
        }

        /// <summary>
        /// Closes the hosting
        /// </summary>
        public void CloseServiceHost()
        {
            try
            {
                // Null check lets this run even when InitServiceHost never did. A failure while
                // closing is logged and rethrown, and OnStopping calls this as its last step, so
                // the exception leaves OnStopping.
                if (_ServiceHost != null)
                    _ServiceHost.Close();
            }
            catch (Exception ex)
            {
                string msg = "Failed to stop server service host";
                base.Logger.Report(LogType.Error, msg, SolsaVelLog.TagList(LogTag.Server), ex, "system");
                throw;
            }
        }

        /// <summary>
        /// Preparation of the hosting.
        /// </summary>
        public void InitServiceHost()
        {
            // To get reqired data and to manipulate configuration
            string BasicHttpAddress = DAL.Configuration.GetConfiguration<string>(ConfigParams.ServerNodeURI_Http);
            // The three endpoint addresses come from configuration records in the database, not
            // from the app.config file; a missing or malformed value makes the Uri constructor
            // throw before the host exists, and OnStarting does not catch that.
            _BasicHttpUri = new Uri(BasicHttpAddress);

            string BasicHttpsAddress = DAL.Configuration.GetConfiguration<string>(ConfigParams.ServerNodeURI_Https);
            _BasicHttpsUri = new Uri(BasicHttpsAddress);

            string NamedPipeAddress = DAL.Configuration.GetConfiguration<string>(ConfigParams.ServerNodeURI_NetPipe);
            _NamedPipeUri = new Uri(NamedPipeAddress);

            DAL.Configuration.GetConfiguration<bool>(ConfigParams.ExposeOverMetadataEndPoint);
            WSHttpBinding BasicHttpsBinding = null;
            BasicHttpBinding BasicHttpBinding = null;
            NetNamedPipeBinding NamedPipeBinding;
            System.ServiceModel.Configuration.WSHttpBindingElement wsb;
            System.ServiceModel.Configuration.BasicHttpBindingElement bb;
            System.ServiceModel.Configuration.NetNamedPipeBindingElement nb;

            // paths of all components which needs to be registered
            List<string> components = new List<string>();

            // Building of the Service Host
            _ServiceHost = new ServiceHost(this);

            // Read configuration
            System.Configuration.Configuration config = System.Configuration.ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

            // The host created just above wraps this very object, which WCF allows only because
            // the class is marked InstanceContextMode.Single; one object serves every endpoint.
            bool IsHttpEnabled = true;
            bool IsHttpsEnabled = true;
            bool IsNetPipeEnabled = true;

            string httpEnabled;
            try
            {
                // Each transport defaults to enabled. A missing app setting makes Settings[...]
                // return null, the .Value access throws, the catch logs it and the flag stays
                // true; a present but unparsable value such as yes makes bool.TryParse set the
                // flag to false, which disables that transport.
                httpEnabled = config.AppSettings.Settings["IsHttpEnabled"].Value;
                bool.TryParse(httpEnabled, out IsHttpEnabled);
            }
            catch (Exception ex)
            {
                base.Logger.Report(LogType.Error, "Failed to parse Http enable string", SolsaVelLog.TagList(LogTag.Server), ex, "system");
            }

            string httpsEnabled;
            try
            {
                httpsEnabled = config.AppSettings.Settings["IsHttpsEnabled"].Value;
                bool.TryParse(httpsEnabled, out IsHttpsEnabled);
            }
            catch (Exception ex)
            {
                base.Logger.Report(LogType.Error, "Failed to parse Https enable string", SolsaVelLog.TagList(LogTag.Server), ex, "system");
            }

            string netPipeEnabled;
            try
            {
                netPipeEnabled = config.AppSettings.Settings["IsNetPipeEnabled"].Value;
                bool.TryParse(netPipeEnabled, out IsNetPipeEnabled);
            }
            catch (Exception ex)
            {
                base.Logger.Report(LogType.Error, "Failed to parse netpipe enable  string", SolsaVelLog.TagList(LogTag.Server), ex, "system");
            }

            // Read configuration for both http bindings.
            ServiceModelSectionGroup serviceModelSectionGroup = ServiceModelSectionGroup.GetSectionGroup(config);

            // With HTTPS enabled the binding is first built from the
            // FENROBEXServerSecureHttpBinding section and its limits, timeouts, security and
            // encoding are copied from that element; if the section lacks that binding,
            // constructing or copying throws and the catch builds one in code instead.
            if (IsHttpsEnabled)
            {
                try
                {

                    wsb = serviceModelSectionGroup.Bindings.WSHttpBinding.Bindings["FENROBEXServerSecureHttpBinding"];

                    // Creation of FENROBEXServerSecureHttpBinding
                    BasicHttpsBinding = new WSHttpBinding("FENROBEXServerSecureHttpBinding");//Own binding only for HTTPS.

                    BasicHttpsBinding.Namespace = "FENROBEXServer";
                    BasicHttpsBinding.Name = wsb.Name;
                    BasicHttpsBinding.MaxReceivedMessageSize = wsb.MaxReceivedMessageSize;
                    BasicHttpsBinding.MaxBufferPoolSize = wsb.MaxBufferPoolSize;
                    BasicHttpsBinding.HostNameComparisonMode = wsb.HostNameComparisonMode;
                    BasicHttpsBinding.SendTimeout = wsb.SendTimeout;
                    BasicHttpsBinding.ReceiveTimeout = wsb.ReceiveTimeout;
                    BasicHttpsBinding.Security.Mode = wsb.Security.Mode;
                    BasicHttpsBinding.Security.Transport.ClientCredentialType = wsb.Security.Transport.ClientCredentialType;
                    BasicHttpsBinding.ReaderQuotas.MaxStringContentLength = wsb.ReaderQuotas.MaxStringContentLength;
                    BasicHttpsBinding.ReaderQuotas.MaxArrayLength = wsb.ReaderQuotas.MaxArrayLength;
                    BasicHttpsBinding.MessageEncoding = wsb.MessageEncoding;
                }
                catch
                {
                    //Create Bindings from scratch
                    BasicHttpsBinding = new WSHttpBinding("FENROBEXServerSecureHttpBinding");
                    BasicHttpsBinding.Namespace = "FENROBEXServer";
                    BasicHttpsBinding.Name = "FENROBEXServerSecureHttpBinding";
                    // Fallback values: 16 MiB (1024 * 1024 * 16 = 16,777,216 bytes) for the
                    // message, buffer pool, string and array limits, 10-minute send and receive
                    // timeouts, and SecurityMode.None.
                    BasicHttpsBinding.MaxReceivedMessageSize = (long)1024 * 1024 * 16;
                    BasicHttpsBinding.MaxBufferPoolSize = (long)1024 * 1024 * 16;
                    BasicHttpsBinding.HostNameComparisonMode = HostNameComparisonMode.StrongWildcard;
                    BasicHttpsBinding.SendTimeout = TimeSpan.FromMinutes(10);
                    BasicHttpsBinding.ReceiveTimeout = TimeSpan.FromMinutes(10);
                    BasicHttpsBinding.Security.Mode = System.ServiceModel.SecurityMode.None;
                    BasicHttpsBinding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
                    BasicHttpsBinding.ReaderQuotas.MaxStringContentLength = 1024 * 1024 * 16;
                    BasicHttpsBinding.ReaderQuotas.MaxArrayLength = 1024 * 1024 * 16;
                }
                // The HTTPS endpoint is added whether the binding came from configuration or from
                // the fallback above.
                _ServiceHost.AddServiceEndpoint(typeof(FENROBEX.Server.Common.SolsaVel.IPQSServer), BasicHttpsBinding, _BasicHttpsUri);
                try
                {
                    //used to setup server certificate.
                    ServiceBehaviorElement behavior = serviceModelSectionGroup.Behaviors.ServiceBehaviors["FENROBEXServerServiceBehavior"];
                    PropertyInformation pi = behavior.ElementInformation.Properties["serviceCredentials"];
                    ServiceCredentialsElement credentials = pi.Value as ServiceCredentialsElement;

                    X509FindType findType = credentials.ServiceCertificate.X509FindType;
                    StoreLocation storeLocation = credentials.ServiceCertificate.StoreLocation;
                    StoreName storeName = credentials.ServiceCertificate.StoreName;
                    string findValue = credentials.ServiceCertificate.FindValue;

                    // The service certificate is set only when the behaviour names a find value;
                    // otherwise, or when reading the behaviour fails and is logged below, the host
                    // keeps the credentials it already has.
                    if (!string.IsNullOrEmpty(findValue))
                    {
                        _ServiceHost.Credentials.ServiceCertificate.SetCertificate(storeLocation, storeName, findType, findValue);
                        // Peer certificate validation mode is copied from the same configured
                        // credentials element as the certificate.
                        _ServiceHost.Credentials.Peer.PeerAuthentication.CertificateValidationMode = credentials.Peer.PeerAuthentication.CertificateValidationMode;
                    }

                }
                catch(Exception ex)
                {
                    base.Logger.Report(LogType.Error,"Failed retrieve Authentication Info for SSL",SolsaVelLog.TagList(LogTag.Server),ex,"system");
                }
            }

            // Plain HTTP follows the same pattern, reading FENROBEXServerBasicHttpBinding first
            // and falling back to code; unlike the HTTPS fallback, this failure is logged before
            // the default is built.
            if (IsHttpEnabled)
            {
                try
                {
                    // Read configuration for unsecured url
                    bb = serviceModelSectionGroup.Bindings.BasicHttpBinding.Bindings["FENROBEXServerBasicHttpBinding"];
                    // Creation of FENROBEXServerBasicHttpBinding.
                    BasicHttpBinding = new BasicHttpBinding("FENROBEXServerBasicHttpBinding");
                    BasicHttpBinding.Namespace = "FENROBEXServer";
                    BasicHttpBinding.Name = bb.Name;
                    BasicHttpBinding.MaxBufferSize = bb.MaxBufferSize;
                    BasicHttpBinding.MaxReceivedMessageSize = bb.MaxReceivedMessageSize;
                    BasicHttpBinding.MaxBufferPoolSize = bb.MaxBufferPoolSize;
                    BasicHttpBinding.BypassProxyOnLocal = bb.BypassProxyOnLocal;
                    BasicHttpBinding.UseDefaultWebProxy = bb.UseDefaultWebProxy;
                    BasicHttpBinding.HostNameComparisonMode = bb.HostNameComparisonMode;
                    BasicHttpBinding.SendTimeout = bb.SendTimeout;
                    BasicHttpBinding.ReceiveTimeout = bb.ReceiveTimeout;
                    BasicHttpBinding.ReaderQuotas.MaxStringContentLength = bb.ReaderQuotas.MaxStringContentLength;
                    BasicHttpBinding.ReaderQuotas.MaxArrayLength = bb.ReaderQuotas.MaxArrayLength;
                    BasicHttpBinding.Security.Mode = bb.Security.Mode;
                    BasicHttpBinding.MessageEncoding = bb.MessageEncoding;
                }
                catch (Exception ex)
                {
                    base.Logger.Report(LogType.Error, "Failed create http bonding, creating default", SolsaVelLog.TagList(LogTag.Server), ex, "system");
                    //Create Bindings from scratch
                    BasicHttpBinding = new BasicHttpBinding("FENROBEXServerBasicHttpBinding");
                    BasicHttpBinding.Namespace = "FENROBEXServer";
                    BasicHttpBinding.Name = "FENROBEXServerBasicHttpBinding";
                    // The HTTP fallback allows 32 MiB (33,554,432 bytes), twice the HTTPS and
                    // named-pipe fallbacks, bypasses the proxy for local addresses and uses
                    // BasicHttpSecurityMode.None.
                    BasicHttpBinding.MaxBufferSize = 1024 * 1024 * 32;
                    BasicHttpBinding.MaxReceivedMessageSize = (long)1024 * 1024 * 32;
                    BasicHttpBinding.MaxBufferPoolSize = (long)1024 * 1024 * 32;
                    BasicHttpBinding.BypassProxyOnLocal = true;
                    BasicHttpBinding.UseDefaultWebProxy = true;
                    BasicHttpBinding.HostNameComparisonMode = HostNameComparisonMode.StrongWildcard;
                    BasicHttpBinding.SendTimeout = TimeSpan.FromMinutes(10);
                    BasicHttpBinding.ReceiveTimeout = TimeSpan.FromMinutes(10);
                    BasicHttpBinding.ReaderQuotas.MaxStringContentLength = 1024 * 1024 * 32;
                    BasicHttpBinding.ReaderQuotas.MaxArrayLength = 1024 * 1024 * 32;
                    BasicHttpBinding.Security.Mode = BasicHttpSecurityMode.None;
                }
                _ServiceHost.AddServiceEndpoint(typeof(FENROBEX.Server.Common.SolsaVel.IPQSServer), BasicHttpBinding, _BasicHttpUri);
            }

            // Named pipe follows the same read-then-fallback pattern with
            // FENROBEXServerNamedPipeBinding; its fallback uses 16 MiB limits, 10-minute timeouts
            // and NetNamedPipeSecurityMode.None.
            if (IsNetPipeEnabled)
            {
                try
                {
                    // Read configuration for named pipe url
                    nb = serviceModelSectionGroup.Bindings.NetNamedPipeBinding.Bindings["FENROBEXServerNamedPipeBinding"];
                    // Creation of FENROBEXServerNamedPipeBinding
                    NamedPipeBinding = new NetNamedPipeBinding("FENROBEXServerNamedPipeBinding");
                    NamedPipeBinding.Namespace = "FENROBEXServer";
                    NamedPipeBinding.Name = nb.Name;
                    NamedPipeBinding.MaxBufferSize = nb.MaxBufferSize;
                    NamedPipeBinding.MaxReceivedMessageSize = nb.MaxReceivedMessageSize;
                    NamedPipeBinding.MaxBufferPoolSize = nb.MaxBufferPoolSize;
                    NamedPipeBinding.HostNameComparisonMode = nb.HostNameComparisonMode;
                    NamedPipeBinding.SendTimeout = nb.SendTimeout;
                    NamedPipeBinding.ReceiveTimeout = nb.ReceiveTimeout;
                    NamedPipeBinding.ReaderQuotas.MaxStringContentLength = nb.ReaderQuotas.MaxStringContentLength;
                    NamedPipeBinding.ReaderQuotas.MaxArrayLength = nb.ReaderQuotas.MaxArrayLength;
                    NamedPipeBinding.Security.Mode = nb.Security.Mode;
                }
                catch (Exception ex)
                {
                    base.Logger.Report(LogType.Error, "Failed create netpipe binding, creating default", SolsaVelLog.TagList(LogTag.Server), ex, "system");

                    //Create Bindings from scratch
                    NamedPipeBinding = new NetNamedPipeBinding("FENROBEXServerNamedPipeBinding");
                    NamedPipeBinding.Namespace = "FENROBEXServer";
                    NamedPipeBinding.Name = "FENROBEXServerNamedPipeBinding";
                    NamedPipeBinding.MaxBufferSize = 1024 * 1024 * 16;
                    NamedPipeBinding.MaxReceivedMessageSize = (long)1024 * 1024 * 16;
                    NamedPipeBinding.MaxBufferPoolSize = (long)1024 * 1024 * 16;
                    NamedPipeBinding.HostNameComparisonMode = HostNameComparisonMode.StrongWildcard;
                    NamedPipeBinding.SendTimeout = TimeSpan.FromMinutes(10);
                    NamedPipeBinding.ReceiveTimeout = TimeSpan.FromMinutes(10);
                    NamedPipeBinding.ReaderQuotas.MaxStringContentLength = 1024 * 1024 * 16;
                    NamedPipeBinding.ReaderQuotas.MaxArrayLength = 1024 * 1024 * 16;
                    NamedPipeBinding.Security.Mode = NetNamedPipeSecurityMode.None;
                }
                _ServiceHost.AddServiceEndpoint(typeof(FENROBEX.Server.Common.SolsaVel.IPQSServer), NamedPipeBinding, _NamedPipeUri);
            }

            // Adding the secured a non-secured url for all sites in the database.
            foreach (string path in components)
            {
                // For each listed path, extra endpoints are added under FENROBEX/ relative to the
                // HTTPS and HTTP base URIs, reusing the same binding objects and only for enabled
                // transports; empty paths are skipped.
                if (!string.IsNullOrEmpty(path))
                {
                    if (IsHttpsEnabled)
                    {
                        _ServiceHost.AddServiceEndpoint(typeof(FENROBEX.Server.Common.SolsaVel.IPQSServer), BasicHttpsBinding, new Uri(_BasicHttpsUri, "FENROBEX/" + path));
                    }
                    if (IsHttpEnabled)
                    {
                        _ServiceHost.AddServiceEndpoint(typeof(FENROBEX.Server.Common.SolsaVel.IPQSServer), BasicHttpBinding, new Uri(_BasicHttpUri, "FENROBEX/" + path));
                    }
                }
            }

            // Modification the "OperationDescription" so that it may accept huge request (not more than Int32 object)
            OperationDescription operationDescription = _ServiceHost.Description.Endpoints[0].Contract.Operations.Find("FENROBEXRequest");
            // find the serializer behaviour of operatuion "DataContractSerializerOperationBehavior" of type "Behaviors"
            DataContractSerializerOperationBehavior dataContractBehavior = operationDescription.Behaviors.Find<DataContractSerializerOperationBehavior>() as DataContractSerializerOperationBehavior;
            // set the max items size
            dataContractBehavior.MaxItemsInObjectGraph = Int32.MaxValue; // ~2,147,483,647

            // Exposing the WSDL using HTTP GET when enabled in the application configuration.
            try
            {
                // When the EnableWSDL setting parses as true, metadata is published over HTTP GET
                // at the HTTP base URI; false or an unparsable value leaves it off. A missing key
                // makes the .Value access throw, and the catch below then turns metadata on, so
                // WSDL is published by default.
                string enableWsdlValue = config.AppSettings.Settings["EnableWSDL"].Value;
                bool enableWSDL;
                if (bool.TryParse(enableWsdlValue, out enableWSDL))
                { 
                    if (enableWSDL)
                    {
                        ServiceMetadataBehavior metadataEnablerBehavior = _ServiceHost.Description.Behaviors.Find<ServiceMetadataBehavior>();
                        if (metadataEnablerBehavior == null)
                        {
                            metadataEnablerBehavior = new ServiceMetadataBehavior();
                        }
                        metadataEnablerBehavior.HttpGetEnabled = true;
                        metadataEnablerBehavior.HttpGetUrl = _BasicHttpUri;
                        _ServiceHost.Description.Behaviors.Add(metadataEnablerBehavior);
                    }
                }

            }
            catch
            {
                ServiceMetadataBehavior metadataEnablerBehavior = _ServiceHost.Description.Behaviors.Find<ServiceMetadataBehavior>();
                if (metadataEnablerBehavior == null)
                {
                    metadataEnablerBehavior = new ServiceMetadataBehavior();
                }
                metadataEnablerBehavior.HttpGetEnabled = true;
                metadataEnablerBehavior.HttpGetUrl = _BasicHttpUri;
                _ServiceHost.Description.Behaviors.Add(metadataEnablerBehavior);
            }
        }

        /// <summary>
        /// Cleaning all references.
        /// </summary>
        public override void Dispose()
        {
            // The base object is disposed first. Each later step has its own try, so a failing
            // host close, publicize handler or component does not stop the rest, and failures are
            // written only to Trace.
            base.Dispose();
            try
            {
                if (_ServiceHost != null)
                    _ServiceHost.Close();
            }
            catch
            {
                Trace.WriteLine("FENROBEX - Exception while closeing service host");
            }

            try
            {
                if (_ServerPublicizeHandler != null)
                    _ServerPublicizeHandler.Dispose();
            }
            catch
            {
                Trace.WriteLine("FENROBEX - Exception while disposing publicize handler");
            }

            try
            {
                // Components are disposed under the collection lock, each in its own try, but they
                // are not removed from _Components.
                lock (_Components)
                {
                    foreach (SolsaVelBase PQSnode in _Components.Components)
                    {
                        try { PQSnode.Dispose(); }
                        catch { Trace.WriteLine("FENROBEX - Exception while disposing component"); }
                    }
                }
            }
            catch
            {
                Trace.WriteLine("FENROBEX - Exception while disposing components");
            }
        }
        #endregion

        #region Internal properties

        /// <summary>
        /// Returns the live collection itself, the same object this class locks on, not a copy.
        /// </summary>
        internal SolsaVelCollection Components { get { return _Components; } }

        #endregion
        
        #region Indexer
        public SolsaVelBase this[string PhysicalName]
        {
            get
            {
                // The lock keeps this lookup from running while another thread adds or removes
                // components; what an unknown name yields depends on the SolsaVelCollection
                // indexer.
                lock(_Components)
                {
                    return _Components[PhysicalName];
                }
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Virtual name is not supported on server.
        /// </summary>
        public override string VirtualName
        {
            get
            {
                // Read from the ServerName configuration record on every access; setting the name
                // through this property always throws NotSupportedException.
                return DAL.Configuration.GetConfiguration<string>(ConfigParams.ServerName);
            }

            set
            {
                throw new NotSupportedException("Can't chnage server name");
            }
        }

        public Version GetVersion()
        {
            return FENROBEXGlobal.Version;
        }

        public override SolsaVelType SolsaVelType
        {
            get
            {
                return SolsaVelType.Server;
            }
        }
        #endregion

        #region Components Methods
        public void InitComponents()
        {
            // Requires the server database to be reachable; otherwise nothing is cleared and the
            // exception reaches OnStarting, which does not catch it.
            if (DAL.LastDatabaseStatus != DatabaseStatus.Exist)
                throw new Exception("Data Base is offline");

            // Both are emptied first, so calling this again builds the component set from the DAL
            // records instead of adding duplicates. Components are only attached here; OnStarting
            // starts them afterwards.
            _Components.Clear();
            _ComponentsTree.Clear();

            // Each record's DataSource is cast to DataSourceType by its numeric value, unlike
            // GetComponentData, which maps the record's values case by case. A record of any type
            // other than Node or Site throws NotSupportedException and stops the loop, leaving
            // later records unattached.
            ICollection<ComponentRecord> collection = DAL.Components.GetComponents();
            foreach (ComponentRecord compRec in collection)
            {
                switch (compRec.ComponentType)
                {
                    case SolsaVelType.Node:
                        AttachNodeToDB(compRec.PhysicalName, FullComponentsDirectory, (DataSourceType)compRec.DataSource, compRec.ConnectionString);
                        break;

                    case SolsaVelType.Site:
                        AttachSiteToDB(compRec.PhysicalName, FullComponentsDirectory, (DataSourceType)compRec.DataSource, compRec.ConnectionString);
                        break;

                    default:
                        throw new NotSupportedException();
                }
            }

            //Build component tree
            Instance_eComponentsCollectionAndTreeNotSynchronized();
        }

        public void InitComponent(SolsaVelDescriptor compDesc)
        {
            // A null descriptor is rejected first; a component already present under that physical
            // name returns silently without being started.
            if (compDesc == null)
                throw new System.ArgumentNullException("component descriptor");

            if (DAL.LastDatabaseStatus != DatabaseStatus.Exist)
                throw new Exception("Data Base is offline");

            if (_Components.Contains(compDesc.PhysicalName))
                return;

            SolsaVelBase comp = null;
            switch (compDesc.ComponentType)
            {
                case SolsaVelType.Node:
                    comp = AttachNodeToDB(compDesc.PhysicalName, FullComponentsDirectory, compDesc.DataSourceType, compDesc.DatabaseConnectionString);
                    break;

                case SolsaVelType.Site:
                    comp = AttachSiteToDB(compDesc.PhysicalName, FullComponentsDirectory, compDesc.DataSourceType, compDesc.DatabaseConnectionString);
                    break;

                default:
                    throw new NotSupportedException();
            }

            // The new component is started unless it is already running or starting; a start
            // failure is only logged, and the tree is still rebuilt so the component appears in
            // it.
            try
            {
                if (comp.Status != SolsaVelStatus.Running && comp.Status != SolsaVelStatus.Starting)
                    comp.Start();

            }catch
            { 
                base.Logger.Report(LogType.Error, "Failed to start component " + comp.PhysicalName, SolsaVelLog.TagList(LogTag.Server), "system"); 
            }

            //Build components tree
            Instance_eComponentsCollectionAndTreeNotSynchronized();
        }


        /// <summary>
        /// Rebuilds the whole tree from _Components in place, without taking the collection lock.
        /// Each site gets a node holding its direct children; a site found as another site's child
        /// replaces its placeholder there, carrying its own children; top-level sites, empty sites
        /// inside no other site, and nodes not yet placed are then added. Example: site A with
        /// Node1 and site B, and B with Node2, gives A over Node1 and B, B over Node2, and only A
        /// at top level.
        /// </summary>
        private void BuildComponentsTree()
        {
            _ComponentsTree.Clear();
            // The server itself goes in first, before any site or node.
            _ComponentsTree.AddNode(this);

            List<TreeNode<ISolsaVelBase>> emptySiteNodes = new List<TreeNode<ISolsaVelBase>>();
            List<TreeNode<ISolsaVelBase>> otherNodes = new List<TreeNode<ISolsaVelBase>>();
            List<TreeNode<ISolsaVelBase>> siteNodes = new List<TreeNode<ISolsaVelBase>>();

            //Create first part of tree (first level of site structure)
            foreach (ISolsaVelBase baseSite in _Components.Sites)
            {
                // A site whose cast or child lookup throws is skipped by the empty catch and is
                // left out of the tree entirely.
                try
                {
                    FENROBEXSite site = baseSite as FENROBEXSite;
                    List<ISolsaVelBase> childComponents = site.GetComponents();
                    TreeNode<ISolsaVelBase> siteNode = new TreeNode<ISolsaVelBase>(baseSite);
                    // Sites with no children go only to emptySiteNodes; they can still appear as a
                    // placeholder child inside another site.
                    if (childComponents.Count == 0)
                    {
                        emptySiteNodes.Add(siteNode);
                        continue;
                    }

                    foreach (ISolsaVelBase childComponent in childComponents)
                    {
                        // Each child starts as a plain placeholder node under its site; a child
                        // that is itself a site with children is swapped for that site's own node
                        // further down.
                        TreeNode<ISolsaVelBase> childNode = new TreeNode<ISolsaVelBase>(childComponent,siteNode);
                        siteNode.Children.Add(childNode);
                    }

                    siteNodes.Add(siteNode);
                }catch {}
            }

            // otherNodes starts as every empty site; the loop below drops those listed as a child
            // of some non-empty site, so only free-standing empty sites get their own entry.
            otherNodes.AddRange(emptySiteNodes);

            //Add rest of the components to tree
            foreach (TreeNode<ISolsaVelBase> node in siteNodes)
            {
                //look for children which will be new parents
                if ((emptySiteNodes.Count > 0) && (otherNodes.Count > 0))
                {
                    foreach (TreeNode<ISolsaVelBase> enode in emptySiteNodes)
                    {
                        if (node.HasChild(enode.Value))
                            otherNodes.Remove(enode);
                    }
                }
            
            }

            // Tracks sites already moved under a parent so each is placed only once, even when
            // more than one site lists it as a child.
            List<TreeNode<ISolsaVelBase>> foundParents = new List<TreeNode<ISolsaVelBase>>();

            foreach (TreeNode<ISolsaVelBase> siteNode in siteNodes)
            {
                foreach (TreeNode<ISolsaVelBase> siteNode2 in siteNodes)
                {
                    // A site is never compared with itself.
                    if (siteNode.Value.Equals(siteNode2.Value))
                        continue;

                    //look for children which are new parents in site collection
                    if ((siteNode.HasChild(siteNode2.Value)) && (!foundParents.Contains(siteNode2)))
                    {
                        TreeNode<ISolsaVelBase> childNode = siteNode.GetChildNode(siteNode2.Value);
                        TreeNode<ISolsaVelBase> parentNode = childNode.ParentNode;
                        parentNode.Children.Remove(childNode);
                        parentNode.Children.Add(siteNode2);
                        foundParents.Add(siteNode2);
                    }
                    else if ((siteNode2.HasChild(siteNode.Value)) && (!foundParents.Contains(siteNode)))
                    {
                        TreeNode<ISolsaVelBase> childNode = siteNode2.GetChildNode(siteNode.Value);
                        TreeNode<ISolsaVelBase> parentNode = childNode.ParentNode;
                        parentNode.Children.Remove(childNode);
                        parentNode.Children.Add(siteNode);
                        foundParents.Add(siteNode);
                    }
                }
            }

            // Free-standing empty sites are passed to AddNode with a null parent.
            foreach (TreeNode<ISolsaVelBase> node in otherNodes)
            {
                _ComponentsTree.AddNode(node, null);
            }

            emptySiteNodes.Clear();
            // Sites moved under another site are removed from siteNodes, so the next loop adds
            // only sites that are not a child of any other site.
            foreach (TreeNode<ISolsaVelBase> node in foundParents)
            {
                siteNodes.Remove(node);
            }
            foreach (TreeNode<ISolsaVelBase> node in siteNodes)
            {
                _ComponentsTree.AddNode(node, null);
            }
            // Any node still missing, such as one attached to no site, is added on its own so
            // every node appears somewhere in the tree.
            foreach (ISolsaVelBase comp in _Components.Nodes)
            {
                if (_ComponentsTree.GetNodeByValue(comp) == null)
                    _ComponentsTree.AddNode(comp);
            }
        }

        /// <summary>
        /// Builds a SQL connection string from the separate parts and forwards to the four-argument
        /// overload. Every part, the password included, must be non-empty, and the server database
        /// must be reachable.
        /// </summary>
        public FENROBEXNode AttachNodeToDB(string PhysicalName, string ComponentsBaseDirectory, DataSourceType DataSourceType, string DatabaseInstanceName, string DatabaseName, string UserName, string Password)
        {
            // argument checking
            if (string.IsNullOrEmpty(PhysicalName))
                throw new System.ArgumentNullException("PhysicalName");

            if (string.IsNullOrEmpty(ComponentsBaseDirectory))
                throw new System.ArgumentNullException("ComponentsBaseDirectory");

            if (string.IsNullOrEmpty(DatabaseInstanceName))
                throw new System.ArgumentNullException("DatabaseInstanceName");

            if (string.IsNullOrEmpty(DatabaseName))
                throw new System.ArgumentNullException("DatabaseName");

            if (string.IsNullOrEmpty(UserName))
                throw new System.ArgumentNullException("UserName");

            if (string.IsNullOrEmpty(Password))
                throw new System.ArgumentNullException("Password");

            if (DAL.LastDatabaseStatus != DatabaseStatus.Exist)
                throw new Exception("Data Base is offline");

            string connectionString = BuildConnectionString(DatabaseName, DatabaseInstanceName, DataSourceType, UserName, Password);

            return AttachNodeToDB(PhysicalName, ComponentsBaseDirectory, DataSourceType, connectionString);
        }

        /// <summary>
        /// Creates a node object on the given connection string, makes sure its folders exist and
        /// adds it to _Components; the node is not started, callers start it. Its directory is the
        /// base directory joined with the physical name, so C:\Data\Components and ELSNODE_1 give
        /// C:\Data\Components\ELSNODE_1.
        /// </summary>
        public FENROBEXNode AttachNodeToDB(string PhysicalName, string ComponentsBaseDirectory, DataSourceType DataSourceType, string ConnectionString)
        {
            if (string.IsNullOrEmpty(PhysicalName))
                throw new System.ArgumentNullException("PhysicalName");

            if (string.IsNullOrEmpty(ComponentsBaseDirectory))
                throw new System.ArgumentNullException("BaseDirectory");

            if (string.IsNullOrEmpty(ConnectionString))
                throw new System.ArgumentNullException("ConnectionString");

            if (DAL.LastDatabaseStatus != DatabaseStatus.Exist)
                throw new Exception("Data Base is offline");

            string baseDirectory = System.IO.Path.Combine(ComponentsBaseDirectory, PhysicalName);

            {
                FENROBEXNodeArguments args = new FENROBEXNodeArguments() { PhysicalName = PhysicalName, DataRootDirectory = baseDirectory, DatabaseSourceType = DataSourceType, DatabaseConnectionString = ConnectionString };
                FENROBEXNode node = new FENROBEXNode(args);
                // Hooks the node's notification event to AddNewNotificationMsg so its messages
                // reach the server's notification manager.
                node.eNewNotificationMsg += new SolsaVelBase.NotifyNewNotificationMsg__delegate(AddNewNotificationMsg);

                // The subfolders Data\Incoming, Data\BadFiles and Data\Backup are written with
                // backslashes, so they are created as nested Windows paths under the node
                // directory.
                if (!Directory.Exists(baseDirectory))
                    Directory.CreateDirectory(baseDirectory);

                if (!Directory.Exists(System.IO.Path.Combine(baseDirectory, "Data\\Incoming")))
                    Directory.CreateDirectory(System.IO.Path.Combine(baseDirectory, "Data\\Incoming"));

                if (!Directory.Exists(System.IO.Path.Combine(baseDirectory, "Data\\BadFiles")))
                    Directory.CreateDirectory(System.IO.Path.Combine(baseDirectory, "Data\\BadFiles"));

                if (!Directory.Exists(System.IO.Path.Combine(baseDirectory, "Data\\Backup")))
                    Directory.CreateDirectory(System.IO.Path.Combine(baseDirectory, "Data\\Backup"));

                lock (_Components)
                {
                    // Add fails when the physical name is already present, and that failure
                    // reaches WCF clients as a FaultException with code ComponentExists; the node
                    // object and folders created above remain.
                    try { _Components.Add(node); }
                    catch { throw new System.ServiceModel.FaultException("Node already exists.", new FaultCode("ComponentExists")); }
                }

                // During server start the tree is rebuilt once by InitComponents instead of after
                // every node.
                if (!_IsServerInitializing)
                    Instance_eComponentsCollectionAndTreeNotSynchronized();

                string msg = "A Node object was created for DB " + PhysicalName;
                base.Logger.Report(LogType.Information, msg, SolsaVelLog.TagList(LogTag.Server), "system");

                return node;
            }
        }


        /// <summary>
        /// Requires the server to be Running, unlike the node overload, which checks only the
        /// database. CreateSite and CreateSiteWithExistingDB come through here, while
        /// InitComponents uses the four-argument overload and so can attach sites while the server
        /// is still starting.
        /// </summary>
        public FENROBEXSite AttachSiteToDB(string PhysicalName, string ComponentsBaseDirectory, DataSourceType DataSourceType, string DatabaseInstanceName, string DatabaseName, string UserName, string Password)
        {
            if (string.IsNullOrEmpty(PhysicalName))
                throw new System.ArgumentNullException("PhysicalName");

            if (string.IsNullOrEmpty(ComponentsBaseDirectory))
                throw new System.ArgumentNullException("BaseDirectory");

            if (string.IsNullOrEmpty(DatabaseInstanceName))
                throw new System.ArgumentNullException("DatabaseInstanceName");

            if (string.IsNullOrEmpty(DatabaseName))
                throw new System.ArgumentNullException("DatabaseName");

            if (string.IsNullOrEmpty(UserName))
                throw new System.ArgumentNullException("UserName");

            if (string.IsNullOrEmpty(Password))
                throw new System.ArgumentNullException("Password");

            if (Status != SolsaVelStatus.Running)
                throw new Exception("Server is not running");

            string connectionString = BuildConnectionString(DatabaseName, DatabaseInstanceName, DataSourceType, UserName, Password);


            return AttachSiteToDB(PhysicalName, ComponentsBaseDirectory, DataSourceType, connectionString);
        }

        /// <summary>
        /// Creates a site object that receives _Components and the server version, makes sure its
        /// Data\Outgoing folder exists and adds it to the collection. It neither starts the site
        /// nor rebuilds the tree; callers do both.
        /// </summary>
        public FENROBEXSite AttachSiteToDB(string PhysicalName, string ComponentsBaseDirectory, DataSourceType DataSourceType, string ConnectionString)
        {
            if (string.IsNullOrEmpty(PhysicalName))
                throw new System.ArgumentNullException("PhysicalName");

            if (string.IsNullOrEmpty(ComponentsBaseDirectory))
                throw new System.ArgumentNullException("BaseDirectory");

            if (string.IsNullOrEmpty(ConnectionString))
                throw new System.ArgumentNullException("ConnectionString");

            if (DAL.LastDatabaseStatus != DatabaseStatus.Exist)
                throw new Exception("Data Base is offline");

            string baseDirectory = System.IO.Path.Combine(ComponentsBaseDirectory, PhysicalName);

            {
                FENROBEXSiteArguments args = new FENROBEXSiteArguments() { PhysicalName = PhysicalName, DataRootDirectory = baseDirectory, DatabaseSourceType = DataSourceType, DatabaseConnectionString = ConnectionString, Version = this.GetVersion() };
                FENROBEXSite site = new FENROBEXSite(args, _Components);
                site.eNewNotificationMsg += new SolsaVelBase.NotifyNewNotificationMsg__delegate(AddNewNotificationMsg);
                // A change in a site's local components rebuilds the whole server tree through
                // NewSite_eLocalComponentsChanged.
                site.eLocalComponentsChanged += new FENROBEXSite.NotifyLocalComponentsChanged__delegate(NewSite_eLocalComponentsChanged);

                if (!Directory.Exists(baseDirectory))
                    Directory.CreateDirectory(baseDirectory);

                if (!Directory.Exists(System.IO.Path.Combine(baseDirectory, "Data\\Outgoing")))
                    Directory.CreateDirectory(System.IO.Path.Combine(baseDirectory, "Data\\Outgoing"));

                lock (_Components)
                {
                    // A duplicate physical name becomes a FaultException with code
                    // ComponentExists, as for nodes.
                    try { _Components.Add(site); }
                    catch
                    {
                        throw new System.ServiceModel.FaultException("Site already exists.", new FaultCode("ComponentExists"));
                    }
                }

                string msg = "A Site object was created for DB " + PhysicalName;
                base.Logger.Report(LogType.Information, msg, SolsaVelLog.TagList(LogTag.Component), "system");

                

                return site;
            }
        }

        /// <summary>
        /// Removal runs in stages: stop the component, detach it from every site, stop it
        /// synchronously, dispose it, optionally drop its database and delete its folder, then
        /// delete its DAL record and collection entry and rebuild the tree. The DAL record is
        /// deleted even when no live component has that name.
        /// </summary>
        public void RemoveComponent(string PhysicalName, bool DeleteDatabase, bool DeleteBaseDirectory)
        {
            // Argument check
            if (string.IsNullOrEmpty(PhysicalName))
                throw new System.ArgumentNullException("PhysicalName");

            // The server must be running in order to execute such an operation.
            if (IsRunning == false)
                throw new Exception("Server is not running");

            string msg = "Removing Component " + PhysicalName;
            base.Logger.Report(LogType.Information, msg, SolsaVelLog.TagList(LogTag.Component), "system");

            // The previous priority is saved so the finally block restores it however the removal
            // ends.
            ThreadPriority prevpriority = Thread.CurrentThread.Priority;
            try
            {
                SolsaVelBase component = null;
                DataSourceType DataSourceType = DataSourceType.SqlServer;
                string ConnectionString = null;
                string BaseDirectory = null;

                Thread.CurrentThread.Priority = ThreadPriority.Highest;

                // First stop under the lock; a failure is logged and removal goes on.
                lock (_Components)
                {
                    // Searching the component by the key PhysicalName
                    if (_Components.TryGetComponent(PhysicalName, out component))
                    {
                        try
                        {
                            // stopping the component
                            component.Stop();
                        }
                        catch
                        {
                            msg = "Failed to stop component while trying to remove";
                            base.Logger.Report(LogType.Error, msg, SolsaVelLog.TagList(), "system");
                        }
                    }
                }

                //detach component from all sites
                lock (_Components)
                {
                    // Every site is asked to drop the name whether or not the component is
                    // attached to it; a site that fails is logged as a warning and skipped.
                    foreach (SolsaVelBase site in _Components.Sites)
                    {
                        try
                        {
                            ((FENROBEXSite)site).RemoveComponent(PhysicalName);
                        }
                        catch (Exception ex)
                        {
                            msg = "Failed to remove component attached to a site. skipping";
                            base.Logger.Report(LogType.Warning, msg, SolsaVelLog.TagList(), ex, "system");
                        }
                    }
                }


                lock (_Components)
                {
                    // Searching the component by the key PhysicalName
                    if (_Components.TryGetComponent(PhysicalName, out component))
                    {
                        try
                        {
                            // Stopping the syncronization for the lock operation
                            component.StopSync(TimeSpan.FromSeconds(10));

                            System.Threading.Thread.Sleep(1000);
                        }
                        catch
                        {
                            msg = "Failed to execute stop component while removing";
                            base.Logger.Report(LogType.Error, msg, SolsaVelLog.TagList(), "system");
                        }
                    }
                }

                // Executing only if the component was found.
                if (component != null)
                {
                    // The data source, connection string and folder are read before Dispose so the
                    // optional database and folder removal below still has them.
                    DataSourceType = component.DataSourceType;
                    ConnectionString = component.DatabaseConnectionString;
                    BaseDirectory = component.DataRootDirectory;
                    // Releasing all resource.
                    component.Dispose();

                    // Dropping the database and deleting the folder each have their own catch, so
                    // a failure is logged and the DAL record and collection entry are still
                    // removed afterwards.
                    if (DeleteDatabase)
                    {
                        msg = "Removing DB for Node\\Site " + PhysicalName;
                        base.Logger.Report(LogType.Verbose, msg, SolsaVelLog.TagList(LogTag.Component), "system");

                        try
                        {
                            // Removing the databse this componant was attached to 
                            RemoveDatabase(DataSourceType, ConnectionString);
                        }
                        catch (Exception ex)
                        {
                            msg = "Error removing DB for Node\\Site " + PhysicalName;
                            base.Logger.Report(LogType.Error, msg, SolsaVelLog.TagList(LogTag.Component), ex, "system");
                        }
                    }

                    // The folder is deleted with recursive set to true, so every data file and
                    // subfolder under it goes as well.
                    if (DeleteBaseDirectory)
                    {
                        base.Logger.Report(LogType.Information, "Deleting directory " + BaseDirectory, "system");

                        try
                        {
                            //Remove all the folder hierarchy of this Node/Site
                            Directory.Delete(BaseDirectory, true);
                        }
                        catch (Exception ex)
                        {
                            msg = "Error deleting directory " + BaseDirectory;
                            base.Logger.Report(LogType.Error, msg, SolsaVelLog.TagList(), ex, "system");
                        }
                    }
                }

                lock (_Components)
                {
                    // Removing the component from the internal data structure
                    DAL.Components.DeleteComponent(PhysicalName);

                    // The DAL record is deleted first; the collection entry is removed only if
                    // still present, so this also runs when TryGetComponent found nothing.
                    if (_Components.Contains(PhysicalName))
                        _Components.Remove(PhysicalName);
                }

                //Rebuild components tree
                Instance_eComponentsCollectionAndTreeNotSynchronized();

                msg = "Component " + PhysicalName + " was removed";
                base.Logger.Report(LogType.Information, msg, SolsaVelLog.TagList(LogTag.Component), "system");
            }
            finally
            {
                Thread.CurrentThread.Priority = prevpriority;
            }
        }

        /// <summary>
        /// Builds the connection string from the parts and drops that database; it does not touch
        /// _Components or the DAL component records.
        /// </summary>
        public void RemoveDatabase(DataSourceType DataSourceType, string DatabaseInstanceName, string DatabaseName, string UserName, string Password)
        {
            // Argument checking
            if (string.IsNullOrEmpty(DatabaseName))
                throw new System.ArgumentNullException("PhysicalName");

            if (string.IsNullOrEmpty(DatabaseInstanceName))
                throw new System.ArgumentNullException("DatabaseInstanceName");

            if (string.IsNullOrEmpty(UserName))
                throw new System.ArgumentNullException("UserName");

            if (string.IsNullOrEmpty(Password))
                throw new System.ArgumentNullException("Password");

            if (IsRunning == false)
                throw new Exception("Server is not running");

            string msg = "Removing Database " + DatabaseName;
            base.Logger.Report(LogType.Verbose, msg, SolsaVelLog.TagList(LogTag.Component), "system");

            // Calculating the connectino string
            string connectionString = BuildConnectionString(DatabaseName, DatabaseInstanceName, DataSourceType, UserName, Password);

            // Removing the database
            RemoveDatabase(DataSourceType, connectionString);

            msg = "Database " + DatabaseName + " removed successfully";
            base.Logger.Report(LogType.Information, msg, SolsaVelLog.TagList(LogTag.Component), "system");
        }

        /// <summary>
        /// This method sets the status on the master DB of the server on a component with PhysicalName. 
        /// </summary>
        /// <param name="PhysicalName"></param>
        /// <param name="Status"></param>
        public void SetComponentMovingStatus(string PhysicalName, SolsaVelStatus Status)
        {
            // Making sure the component exists
            if (_Components.Contains(PhysicalName) == false)
                return;

            // Updateing the component status in the database
            DAL.Components.UpdateComponentStatus(PhysicalName, Status);
        }

        /// <summary>
        /// Does nothing for an unknown name. Otherwise the component is stopped synchronously with
        /// a 15-second limit, its stored status becomes IsMoving and its VirtualName gains the
        /// MOVING_ prefix; it stays in _Components and in the tree.
        /// </summary>
        public void MoveComponent(string physicalName)
        {
            // Make sure the component exists and blocking it (for the infinate time - meaning do not expire the gurd automatically)
            if (_Components.Contains(physicalName) == false)
                return;

            SolsaVelBase Component = _Components[physicalName];
            Component.StopSync(TimeSpan.FromSeconds(15));


            // Setting the status to "moving".
            SetComponentMovingStatus(physicalName, SolsaVelStatus.IsMoving);

            // Set the VirtualName to contain "MOVING_" prefix.
            Component.VirtualName = COMPONENT_MOVING_PREFIX + Component.VirtualName;
        }

        /// <summary>
        /// Creates a new node database and its DAL record, then attaches a node object to it. The
        /// generated physical name also names the database, ELSNODE_ plus 32 hex digits. The node
        /// is not started here; CreateNodeWithNewDB starts it.
        /// </summary>
        public FENROBEXNode CreateNode(string BaseDirectory, DataSourceType DataSourceType, string DatabaseInstanceName, string UserName, string Password)
        {
            // Argument checking
            if (string.IsNullOrEmpty(BaseDirectory))
                throw new System.ArgumentNullException("BaseDirectory");

            if (string.IsNullOrEmpty(DatabaseInstanceName))
                throw new System.ArgumentNullException("DatabaseInstanceName");

            if (string.IsNullOrEmpty(UserName))
                throw new System.ArgumentNullException("UserName");

            if (string.IsNullOrEmpty(Password))
                throw new System.ArgumentNullException("Password");

            // The server must be running in order to do such an operation.
            if (IsRunning == false)
                throw new System.InvalidOperationException("Server is not running");

            // Set thread priority to highest so that operation can ended as soon as possible(not idled).

            ThreadPriority prevpriority = Thread.CurrentThread.Priority;
            try
            {
                Thread.CurrentThread.Priority = ThreadPriority.Highest;

                // generate unique physical name/dbname
                string PhysicalName = GeneratePhysicalName(SolsaVelType.Node);

                // generate connection string
                string ConnectionString = BuildConnectionString(PhysicalName, DatabaseInstanceName, DataSourceType, UserName, Password);

                // Only SQL Server is accepted, and the engine is probed with no database name
                // before anything is created, so an unreachable engine or another source type
                // throws without leaving a database or record behind.
                switch (DataSourceType)
                {
                    case DataSourceType.SqlServer:
                        if (SQLUtils.IsServiceRunning(DatabaseInstanceName, null, UserName, Password) == false)
                            throw new Exception("Database engine isn't available");

                        break;

                    default:
                        throw new System.NotSupportedException();
                }

                base.Logger.Report(LogType.Verbose, "Creating database for Node " + PhysicalName, SolsaVelLog.TagList(LogTag.Database, LogTag.Component), "system");

                // Craete the database
                switch (DataSourceType)
                {
                    case DataSourceType.SqlServer:
                        // The database is created at the running server version,
                        // FENROBEXGlobal.Version.
                        DatabaseUtilities.CreateNodeDB(ConnectionString, DataSourceType.SqlServer, FENROBEXGlobal.Version);
                        break;

                    default:
                        throw new System.NotSupportedException();
                }

                // Insert the record to the the data source
                DAL.Components.InsertComponent(PhysicalName, BaseDirectory, DataSourceType, SolsaVelType.Node, ConnectionString);

                // attach the component
                FENROBEXNode Node = AttachNodeToDB(PhysicalName, BaseDirectory, DataSourceType, DatabaseInstanceName, PhysicalName, UserName, Password);
                // At this point the record holds BaseDirectory and the node has been attached
                // through the seven-argument overload, which rebuilds the same connection string
                // from the same parts.
                base.Logger.Report(LogType.Information, "Node " + PhysicalName + " was created successfully", SolsaVelLog.TagList(LogTag.Database), "system");
                return Node;
            }
            finally
            {
                Thread.CurrentThread.Priority = prevpriority;
            }
        }

        /// <summary>
        /// Same sequence as CreateNode for a site database, with the running check done before the
        /// argument checks. The attach below goes through the overload that also requires the
        /// server to be Running.
        /// </summary>
        public FENROBEXSite CreateSite(string BaseDirectory, DataSourceType DataSourceType, string DatabaseInstanceName, string UserName, string Password)
        {
            // The server must be running in order to do such an operation.
            if (IsRunning == false)
                throw new System.InvalidOperationException("Server is not running");

            if (string.IsNullOrEmpty(BaseDirectory))
                throw new System.ArgumentNullException("BaseDirectory");

            if (string.IsNullOrEmpty(DatabaseInstanceName))
                throw new System.ArgumentNullException("DatabaseInstanceName");

            if (string.IsNullOrEmpty(UserName))
                throw new System.ArgumentNullException("UserName");

            // Set thread priority to highest so that operation can ended as soon as possible(not idled).
            ThreadPriority prevpriority = Thread.CurrentThread.Priority;
            try
            {
                Thread.CurrentThread.Priority = ThreadPriority.Highest;

                // generate unique physical name/dbname
                string PhysicalName = GeneratePhysicalName(SolsaVelType.Site);

                // generate connection string
                string ConnectionString = BuildConnectionString(PhysicalName, DatabaseInstanceName, DataSourceType, UserName, Password);

                // As in CreateNode, only SQL Server passes and the engine is probed before the
                // database is created.
                switch (DataSourceType)
                {
                    case DataSourceType.SqlServer:
                        if (SQLUtils.IsServiceRunning(DatabaseInstanceName, null, UserName, Password) == false)
                            throw new Exception("Database engine isn't available");
                        break;

                    default:
                        throw new System.NotSupportedException();
                }

                base.Logger.Report(LogType.Verbose, "Creating database for Site " + PhysicalName, SolsaVelLog.TagList(LogTag.Database), "system");

                // Craete the database
                switch (DataSourceType)
                {
                    case DataSourceType.SqlServer:
                        DatabaseUtilities.CreateSiteDB(ConnectionString, DataSourceType.SqlServer, FENROBEXGlobal.Version);
                        break;

                    default:
                        throw new System.NotSupportedException();
                }

                // Inser the record to the the data source
                DAL.Components.InsertComponent(PhysicalName, BaseDirectory, DataSourceType, SolsaVelType.Site, ConnectionString);

                // get the stie's full base directory
                string FullBaseDirectory = System.IO.Path.Combine(BaseDirectory, PhysicalName);
                // Creates BaseDirectory joined with PhysicalName, the same folder AttachSiteToDB
                // derives from these two values.
                System.IO.Directory.CreateDirectory(FullBaseDirectory);

                // attach to the newly created database
                FENROBEXSite Site = AttachSiteToDB(PhysicalName, BaseDirectory, DataSourceType, DatabaseInstanceName, PhysicalName, UserName, Password);
                base.Logger.Report(LogType.Information, "Site " + PhysicalName + " was created successfully", SolsaVelLog.TagList(LogTag.Database), "system");
                return Site;
            }
            finally
            {
                Thread.CurrentThread.Priority = prevpriority;
            }
        }

        /// <summary>
        /// Re-points an existing component at another database. Under the collection lock the old
        /// object is stopped and removed, the DAL record gets the new connection string, and a
        /// fresh object is attached in FullComponentsDirectory and started; its descriptor is
        /// returned, or null when the name is unknown.
        /// </summary>
        public SolsaVelDescriptor UpdateComponentConnectionString(string PhysicalName, string DatabaseServerName, string DatabaseName, DataSourceType DataSourceType, string UserName, string Password)
        {
            // The server must be running in order to do such an operation.
            if (IsRunning == false)
                throw new System.InvalidOperationException("Server is not running");

            // Argument checking
            if (string.IsNullOrEmpty(PhysicalName))
                throw new System.ArgumentNullException("PhysicalName");

            if (string.IsNullOrEmpty(DatabaseServerName))
                throw new System.ArgumentNullException("DatabaseServerName");

            if (string.IsNullOrEmpty(DatabaseName))
                throw new System.ArgumentNullException("DatabaseName");

            if (string.IsNullOrEmpty(DatabaseServerName))
                throw new System.ArgumentNullException("DatabaseServerName");

            if (string.IsNullOrEmpty(UserName))
                throw new System.ArgumentNullException("UserName");

            if (string.IsNullOrEmpty(Password))
                throw new System.ArgumentNullException("Password");

            base.Logger.Report(LogType.Verbose, "Updating Component, " + PhysicalName + ", connection string", SolsaVelLog.TagList(LogTag.Database), "system");

            SolsaVelDescriptor newComponentDesc = null;

            // The attach methods lock _Components again on this same thread; a C# lock is
            // re-entrant for its owning thread, so this nesting does not block.
            lock (_Components)
            {
                // Make sure the component exists
                SolsaVelBase component;
                if (_Components.TryGetComponent(PhysicalName, out component))
                {
                    // stop it
                    component.Stop();

                    // remove it from the components collection
                    _Components.Remove(PhysicalName);

                    // calculate connection string
                    string ConnectionString = BuildConnectionString(DatabaseName, DatabaseServerName, DataSourceType, UserName, Password);

                    DAL.Components.UpdateComponentConnectionString(PhysicalName, ConnectionString);

                    // re-attach the component with the new connection string
                    SolsaVelBase newComponent;
                    // The class of the old object decides which attach method builds the
                    // replacement; anything that is not a FENROBEXNode is re-attached as a site.
                    if (component is FENROBEXNode)
                        newComponent = AttachNodeToDB(PhysicalName, FullComponentsDirectory, DataSourceType, ConnectionString);
                    else
                        newComponent = AttachSiteToDB(PhysicalName, FullComponentsDirectory, DataSourceType, ConnectionString);
                    newComponent.Start();
                    newComponentDesc = newComponent.GetComponentDescriptor();
                    Instance_eComponentsCollectionAndTreeNotSynchronized();

                    base.Logger.Report(LogType.Information, "The Component's " + PhysicalName + " connection string was updated successfully", SolsaVelLog.TagList(LogTag.Database), "system");
                }
            }
            return newComponentDesc;
        }

        /// <summary>
        /// Imports components listed in a file inside FullComponentsDirectory whose name comes from
        /// the ComponentsFileDir record. All records are inserted into the DAL first, then each is
        /// attached and started, and finally the file is moved to a .bak name.
        /// </summary>
        public void ImportComponents()
        {
            if (IsRunning == false)
                throw new System.InvalidOperationException("Server is not running");
            if (System.IO.Directory.Exists(FullComponentsDirectory) == false)
                throw new System.Exception("Can't find components base directory");

            // Read the component file
            if (FullComponentsDirectory != null)
            {
                SolsaVelCollection.ComponentFileDescriptorCollection CmpFile = null;
                string CompFileName;
                CompFileName = GetConfiguration<string>(ConfigParams.ComponentsFileDir);
                CompFileName = System.IO.Path.Combine(FullComponentsDirectory, CompFileName);
                int i;
                string msg;

                try
                {

                    // A failure while loading or inserting is logged and rethrown as a plain
                    // exception holding only a message; records inserted before the failure stay
                    // in the DAL and nothing is attached.
                    CmpFile = SolsaVelCollection.LoadFromFile(CompFileName);
                    // Insert the new components into the server DAL
                    for (i = 0; i < CmpFile.Collection.Count; i++)
                    {
                        DAL.Components.InsertComponent(CmpFile.Collection[i].PhysicalName, CmpFile.Collection[i].BaseDirectory, CmpFile.Collection[i].DataSourceType, CmpFile.Collection[i].ComponentType, CmpFile.Collection[i].ConnectionString);
                    }
                }
                catch (Exception ex)
                {
                    msg = "Error loading component file " + FullComponentsDirectory;
                    base.Logger.Report(LogType.Error, msg, SolsaVelLog.TagList(LogTag.Database), ex, "system");
                    throw new System.Exception(msg);
                }

                for (i = 0; i < CmpFile.Collection.Count; i++)
                {
                    // Types other than Node and Site are logged and skipped; an exception while
                    // attaching or starting one component stops the loop, and the file is then not
                    // moved.
                    switch (CmpFile.Collection[i].ComponentType)
                    {
                        case SolsaVelType.Node:
                            msg = "Creating node object for Node " + CmpFile.Collection[i].PhysicalName;
                            base.Logger.Report(LogType.Verbose, msg, SolsaVelLog.TagList(LogTag.Database), "system");
                            FENROBEXNode Node = AttachNodeToDB(CmpFile.Collection[i].PhysicalName, FullComponentsDirectory, CmpFile.Collection[i].DataSourceType, CmpFile.Collection[i].ConnectionString);
                            base.Logger.Report(LogType.Information, "Node " + CmpFile.Collection[i].PhysicalName + " was created successfully", SolsaVelLog.TagList(LogTag.Database), "system");
                            Node.Start();
                            break;

                        case SolsaVelType.Site:
                            msg = "Creating site object for Site " + CmpFile.Collection[i].PhysicalName;
                            base.Logger.Report(LogType.Verbose, msg, SolsaVelLog.TagList(LogTag.Database), "system");
                            FENROBEXSite Site = AttachSiteToDB(CmpFile.Collection[i].PhysicalName, FullComponentsDirectory, CmpFile.Collection[i].DataSourceType, CmpFile.Collection[i].ConnectionString);
                            Site.eLocalComponentsChanged += new FENROBEXSite.NotifyLocalComponentsChanged__delegate(NewSite_eLocalComponentsChanged);
                            base.Logger.Report(LogType.Information, "Site " + CmpFile.Collection[i].PhysicalName + " was created successfully", SolsaVelLog.TagList(LogTag.Database), "system");
                            Site.Start();
                            break;

                        default:
                            msg = "Unsupported component type encountered while trying to import component " + CmpFile.Collection[i].PhysicalName;
                            base.Logger.Report(LogType.Error, msg, SolsaVelLog.TagList(LogTag.Database), "system");
                            break;
                    }
                }

                // Backup the file
                string NewCmpFileName = CompFileName + ".bak";
                try
                {
                    // The .bak name is passed through GetNextFileFullName before the move; any
                    // failure to move the file is ignored, so a finished import can leave the file
                    // where it was.
                    NewCmpFileName = FENROBEX.Server.Common.IO.File.GetNextFileFullName(NewCmpFileName);
                    System.IO.File.Move(CompFileName, NewCmpFileName);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Every table adds its sizes to the four totals, then to one bucket chosen by table name:
        /// the listed event tables, the four logger tables, or other tables. The explicit
        /// other-table list and the default case add to the same fields. Example: Log_Entries with
        /// used size 5 and index size 2 adds 5 to TotalUsedSize and LoggerSizeInMB and 2 to
        /// TotalIndexSize and LoggerIndexSizeInMB.
        /// </summary>
        public override DatabaseDataStatisticBase GetDatabaseDataStatistics()
        {
            List<Common.Data.TableDataInfo> tablesInformation = DAL.GetTableInfo();
            DatabaseDataStatisticsServer stats = new DatabaseDataStatisticsServer();
            foreach (Common.Data.TableDataInfo info in tablesInformation)
            {
                stats.TotalReservedSize += info.ReservedSize;
                stats.TotalUsedSize += info.UsedDataSize;
                stats.TotalUnusedSize += info.UnusedSize;
                stats.TotalIndexSize += info.IndexSize;

                switch (info.Name)
                {
                    
                    case "Ev_ComponentIDs":
                    case "Ev_EventParams" :   
                    case "Ev_EventParamValues":
                    case "Ev_Events" :
                    case "Ev_JobsEvents" :
                    case "Ev_PQEvents" :
                    case "Ev_SystemEvents" :
                    case "EvTemplate_Events" :
                    case "EvTemplate_Header" :
                    case "EvTemplate_Parameters" :
                    case "EvTrig_JobDetails" :
                    case "EvTrig_JobParameters" :
                    case "EvTrig_PendingEvents" :
                    case "EvTrig_TriggeredJobs" :
                    case "EvTrig_Triggers" :
                    case "Ev_EventsDefinitions":
                        stats.EventSizeInMB += info.UsedDataSize;
                        stats.EventIndexSizeInMB += info.IndexSize;
                        stats.EventUnusedInMB += info.UnusedSize;
                        stats.EventReservedInMB += info.ReservedSize;
                        break;
                    
                    case "Log_Entries" :
                    case "Log_Keywords" :
                    case "Log_Components" :
                    case "Log_Users" :
                        stats.LoggerSizeInMB += info.UsedDataSize;
                        stats.LoggerIndexSizeInMB += info.IndexSize;
                        stats.LoggerUnusedSizeInMB += info.UnusedSize;
                        stats.LoggerReservedSizeInMB += info.ReservedSize;
                        break;

                    case "Notify_Attachments" :
                    case "Comp_Components" :
                    case "SM_ActionOfGroup" :
                    case "Notify_Notifications":
                    case "Notify_Recipients" :
                    case "SM_Actions" :
                    case "Conf_Configurations" :
                    case "Conf_DatabaseInfo" :
                    case "SM_UserGroups" :
                    // Log_KeywordTranslation counts under other tables, not under the logger
                    // tables above.
                    case "Log_KeywordTranslation" :
                    case "Scd_Calendars" :
                    case "Scd_FiredTriggers" :
                    case "Scd_JobDetails" :
                    case "Scd_JobListeners" :
                    case "Scd_JobParameters" :
                    case "Scd_PausedTriggerGroups" :
                    case "Scd_TriggerListeners" :
                    case "Scd_Triggers" :
                    case "Scd_Triggers_Blob" :
                    case "Scd_Triggers_Cron" :
                    case "Scd_Triggers_Simple" :
                    case "SM_ComponentsOfUsers" :
                    case "SM_SecurityData" :
                    case "SM_Users" :
                        stats.OtherTablesSizeInMB += info.UsedDataSize;
                        stats.OtherTablesIndexSizeInMB += info.IndexSize;
                        stats.OtherTablesUnusedInMB += info.UnusedSize;
                        stats.OtherTablesReservedInMB += info.ReservedSize;
                        break;

                    default:
                        stats.OtherTablesSizeInMB += info.UsedDataSize;
                        stats.OtherTablesIndexSizeInMB += info.IndexSize;
                        stats.OtherTablesUnusedInMB += info.UnusedSize;
                        stats.OtherTablesReservedInMB += info.ReservedSize;
                        break;
                }
            }

            return stats;
        }

        /// <summary>
        /// Looks the name up through the Components property, without the lock, and returns that
        /// component's own statistics.
        /// </summary>
        public DatabaseDataStatisticBase _____GetDatabaseDataStatisticsByName(string Name)
        {
            SolsaVelBase solsaVel= Components[Name];
            return solsaVel.GetDatabaseDataStatistics();
        }
        #endregion

        #region IPQSServerMonitor Members

        public List<SolsaVelDescriptor> GetLocalComponents()
        {
            // A stopped server is reported to WCF clients as a ServerNotRunning fault; the typed
            // overload it calls throws InvalidOperationException instead.
            if (IsRunning == false)
            {
                FENROBEXFault comFault = new FENROBEXFault("Server is not running", FENROBEXFaultCode.ServerNotRunning);
                throw new System.ServiceModel.FaultException<FENROBEXFault>(comFault);
            }

            return GetLocalComponents(null);
        }

        public List<SolsaVelDescriptor> GetLocalComponents(SolsaVelType? ComponentType)
        {
            if (IsRunning == false)
                throw new System.InvalidOperationException("Server is not running");

            ICollection<string> physicalNames = null;
            //lock on all onbnent lists to get a consistent read out
            lock (_Components)
            {
                // Only the list of names is read under the lock; each component is then looked up
                // again outside it, so one removed in between is simply skipped.
                physicalNames = _Components.PhysicalNames;
            }

            List<SolsaVelDescriptor> desciptors = new List<SolsaVelDescriptor>();

            foreach (string phyName in physicalNames)
            {
                SolsaVelBase curComp = null;
                if (_Components.TryGetComponent(phyName, out curComp))
                {
                    // The type filter drops nodes unless Node is asked for and sites unless Site
                    // is asked for; a null type keeps all, and a component of neither class is
                    // always kept.
                    if (ComponentType != null)
                    {
                        if (curComp is FENROBEXNode)
                        {
                            if (ComponentType != SolsaVelType.Node)
                                continue;
                        }
                        if (curComp is FENROBEXSite)
                        {
                            if (ComponentType != SolsaVelType.Site)
                                continue;
                        }
                    }

                    SolsaVelDescriptor curDesc = curComp.GetComponentDescriptor();
                    desciptors.Add(curDesc);
                }
            }

            return desciptors;
        }

        public List<SolsaVelDescriptor> GetLocalComponents(string username, string password, out Dictionary<string, string> ParentComponents)
        {
            if (IsRunning == false)
            {
                FENROBEXFault comFault = new FENROBEXFault("Server is not running", FENROBEXFaultCode.ServerNotRunning);
                throw new System.ServiceModel.FaultException<FENROBEXFault>(comFault);
            }

            // The credentials are resolved to a user record through the Authenticator, and the
            // listing is then done by that user's ID.
            Credentials userCredentials = new Credentials(base.PhysicalName, username, password);

            UserData user = Authenticator.Instance.GetUser(userCredentials);

            return GetLocalComponents(user.UserID, null, out ParentComponents);
        }

        public List<SolsaVelDescriptor> GetLocalComponents(int userID, out Dictionary<string, string> ParentComponents)
        {
            if (IsRunning == false)
            {
                FENROBEXFault comFault = new FENROBEXFault("Server is not running", FENROBEXFaultCode.ServerNotRunning);
                throw new System.ServiceModel.FaultException<FENROBEXFault>(comFault);
            }

            return GetLocalComponents(userID, null, out ParentComponents);
            
        }

        public List<SolsaVelDescriptor> GetLocalComponents(int userID, SolsaVelType? ComponentType, out Dictionary<string, string> ParentComponents)
        {
            // ParentComponents maps a returned component's physical name to the name of the
            // ancestor it should be shown under; it is filled only for a non-admin user while
            // security is on.
            ParentComponents = new Dictionary<string, string>();

            if (IsRunning == false)
                throw new System.InvalidOperationException("Server is not running");

            ICollection<string> physicalNames = null;

            //lock on all onbnent lists to get a consistent read out
            lock (_Components)
            {
                physicalNames = _Components.PhysicalNames;
            }

            // Generate a list of FENROBEX components to return
            List<SolsaVelDescriptor> desciptors = new List<SolsaVelDescriptor>();

            HashSet<string> componentsInList = new HashSet<string>();
            ParentComponents = new Dictionary<string, string>();

            if (IsSecurityEnabled)
            {
                // Only active users count: with security on, a user the Authenticator has no
                // active data for gets an empty list.
                UserData user =  Authenticator.Instance.GetActiveUserData(userID);

                bool isUserDataValidated = (user != null);
                if (!isUserDataValidated)
                    return desciptors;

                Dictionary<string, int> authorizedComps = user.AuthorizedComponents;

                bool isAdmin = user.Type == UserTypes.Admin;

                // Administrators see every component, filtered only by type, with an empty parent
                // map.
                if (isAdmin)
                {
                    foreach (string phyName in physicalNames)
                    {
                        SolsaVelBase curComp = null;
                        if (_Components.TryGetComponent(phyName, out curComp))
                        {
                            if (ComponentType != null)
                            {
                                if (curComp is FENROBEXNode)
                                {
                                    if (ComponentType != SolsaVelType.Node)
                                        continue;
                                }
                                if (curComp is FENROBEXSite)
                                {
                                    if (ComponentType != SolsaVelType.Site)
                                        continue;
                                }
                            }

                            SolsaVelDescriptor curDesc = curComp.GetComponentDescriptor();
                            desciptors.Add(curDesc);
                        }
                    }
                }
                else
                {
                    // Other users get each authorized component that is still attached, plus its
                    // ancestors up to the top of the tree and any authorized descendants;
                    // componentsInList keeps a component from being added twice along these paths.
                    foreach (KeyValuePair<string, int> auth in authorizedComps)
                    {
                        SolsaVelBase curComp = null;
                        if (_Components.TryGetComponent(auth.Key, out curComp))
                        {
                            if (ComponentType != null)
                            {
                                if (curComp is FENROBEXNode)
                                {
                                    if (ComponentType != SolsaVelType.Node)
                                        continue;
                                }
                                if (curComp is FENROBEXSite)
                                {
                                    if (ComponentType != SolsaVelType.Site)
                                        continue;
                                }
                            }

                            SolsaVelDescriptor curDesc = curComp.GetComponentDescriptor();
                            if (!componentsInList.Contains(curDesc.PhysicalName))
                            {
                                desciptors.Add(curDesc);
                                componentsInList.Add(curDesc.PhysicalName);
                            }

                            //look in componentstree
                            ISolsaVelBase comp = _Components[auth.Key];
                            TreeNode<ISolsaVelBase> authNode = _ComponentsTree.GetNodeByValue(comp);

                            // A component missing from the tree means the tree is stale: it is
                            // rebuilt and the whole listing starts over, replacing anything
                            // gathered so far.
                            if (authNode == null)
                            {
                                Instance_eComponentsCollectionAndTreeNotSynchronized();
                                ParentComponents.Clear();
                                return GetLocalComponents(userID, ComponentType, out ParentComponents);
                            }

                            //get parent hierarchy if parent exists.
                            if (authNode.ParentNode != null)
                            {
                                // Example: with a chain T over A over N and N authorized, the walk
                                // adds A, records A under T and then adds T; when N hangs straight
                                // under T, N is recorded under T and T is added.
                                TreeNode<ISolsaVelBase> topParent = _ComponentsTree.GetNodeTopParentByValue(comp);
                            
                                if (topParent != authNode)
                                {
                                    if (authNode.ParentNode == topParent)
                                    {
                                        //add bot child and it's parent
                                        String tt1 = authNode.ParentNode.Value.GetPhysicalName();
                                        ISolsaVelBase parentComp = authNode.ParentNode.Value;
                                        SolsaVelDescriptor parentDesc = parentComp.GetComponentDescriptor();
                                        String topName = topParent.Value.GetPhysicalName();

                                        if (curDesc.PhysicalName != topName)
                                            ParentComponents[curDesc.PhysicalName] = topName;

                                        if (!componentsInList.Contains(parentDesc.PhysicalName))
                                        {
                                            desciptors.Add(parentDesc);
                                            componentsInList.Add(parentDesc.PhysicalName);
                                        }
                                    }
                                    else 
                                    {
                                        while (authNode.ParentNode != topParent)
                                        {
                                            //Add all parents up till to top parent
                        
                                            if (authNode.ParentNode == null)
                                                break;

                                            ISolsaVelBase parentComp = authNode.ParentNode.Value;
                                            SolsaVelDescriptor parentDesc = parentComp.GetComponentDescriptor();
                                            desciptors.Add(parentDesc);
                                            componentsInList.Add(parentDesc.PhysicalName);

                                            authNode = authNode.ParentNode;

                                            if (authNode.ParentNode != null)
                                                ParentComponents[parentDesc.PhysicalName] = authNode.ParentNode.Value.GetPhysicalName();
                                        }

                                        //Add Parent
                                        SolsaVelDescriptor parentDesccomp = authNode.ParentNode.Value.GetComponentDescriptor();
                                        desciptors.Add(parentDesccomp);
                                        componentsInList.Add(parentDesccomp.PhysicalName);
                                    }
                                }
                            }

                            //add all children of the current component
                            List<TreeNode<ISolsaVelBase>> compChildren = authNode.GetAllChildren();
                            // Only descendants that are themselves in the user's authorized
                            // components are added, so authorization on a site does not by itself
                            // expose its children.
                            foreach (TreeNode<ISolsaVelBase> child in compChildren)
                            {
                                if (authorizedComps.ContainsKey(child.Value.GetPhysicalName()))
                                {
                                    SolsaVelDescriptor childDesc = child.Value.GetComponentDescriptor();
                                    if (!componentsInList.Contains(childDesc.PhysicalName))
                                    {
                                        desciptors.Add(childDesc);
                                        componentsInList.Add(childDesc.PhysicalName);
                                    }
                                }
                            }

                        
                        }
                    }
                }
            }
            else if (!IsSecurityEnabled)
            {
                //get all components from repository.
                foreach (string phyName in physicalNames)
                {
                    // With security off the result matches the unsecured overload: every attached
                    // component, filtered only by type.
                    SolsaVelBase curComp = null;
                    if (_Components.TryGetComponent(phyName, out curComp))
                    {
                        if (ComponentType != null)
                        {
                            if (curComp is FENROBEXNode)
                            {
                                if (ComponentType != SolsaVelType.Node)
                                    continue;
                            }
                            if (curComp is FENROBEXSite)
                            {
                                if (ComponentType != SolsaVelType.Site)
                                    continue;
                            }
                        }

                        SolsaVelDescriptor curDesc = curComp.GetComponentDescriptor();
                        desciptors.Add(curDesc);
                    }
                }
            }

            return desciptors;
        }

        /// <summary>
        /// Runs the user-filtered listing and maps each returned descriptor back to the live
        /// component object; descriptors whose component has since been removed are skipped, and
        /// the parent map is dropped.
        /// </summary>
        public List<ISolsaVelBase> GetComponentsTreeFirstLevelWithChildrenHierarchy(string username, string password)
        {
            Dictionary<string, string> ParentComponents;
            List<SolsaVelDescriptor> descriptors = GetLocalComponents(username, password, out ParentComponents);
            List<ISolsaVelBase> cloneTree = new List<ISolsaVelBase>();

            foreach (SolsaVelDescriptor desc in descriptors)
            {
                SolsaVelBase comp = null;
                if (Components.TryGetComponent(desc.PhysicalName, out comp))
                    cloneTree.Add(comp);
            }

            return cloneTree;

        }

        /// <summary>
        /// Same mapping for the unfiltered listing, which faults when the server is not running.
        /// </summary>
        public List<ISolsaVelBase> GetComponentsTreeFirstLevelWithChildrenHierarchy()
        {
            List<SolsaVelDescriptor> descriptors = GetLocalComponents();
            List<ISolsaVelBase> cloneTree = new List<ISolsaVelBase>();

            foreach (SolsaVelDescriptor desc in descriptors)
            {
                SolsaVelBase comp = null;
                if (Components.TryGetComponent(desc.PhysicalName, out comp))
                    cloneTree.Add(comp);
            }

            return cloneTree;

        }

        public SolsaVelDescriptor GetLocalComponentDescriptor(string PhysicalName)
        {
            if (IsRunning == false)
                throw new System.InvalidOperationException("Server is not running");
            // An empty name throws NullReferenceException and an unknown one a general exception;
            // GetComponent, by contrast, returns null.
            if (string.IsNullOrEmpty(PhysicalName))
                throw new System.NullReferenceException("PhysicalName");

            SolsaVelBase Comp;
            lock(_Components)
            {
                if(_Components.TryGetComponent(PhysicalName, out Comp) == false)
                    throw new System.Exception("Component not found");
            }

            return Comp.GetComponentDescriptor();
        }

        public SolsaVelBase GetComponent(string PhysicalName)
        {
            if (IsRunning == false)
                throw new System.InvalidOperationException("Server is not running");

            // Unlike GetLocalComponentDescriptor, an unknown name gives null instead of an
            // exception.
            SolsaVelBase Comp;
            lock (_Components)
            {
                if (_Components.TryGetComponent(PhysicalName, out Comp) == false)
                    return null;
            }

            return Comp;
        }

        public Dictionary<string, string> GetComponentData(string PhysicalName)
        {
            if (IsRunning == false)
                throw new System.InvalidOperationException("Server is not running");

            // Describes the stored DAL record rather than the live object, so the connection
            // string and path come from the database.
            ComponentRecord compRec = DAL.Components.GetComponentData(PhysicalName);

            Dictionary<string, string> compData = new Dictionary<string, string>();

            compData.Add("PhysicalName", PhysicalName);
            compData.Add("ComponentType", compRec.ComponentType.ToString());

            // Each record data source is mapped case by case onto DataSourceType; a value with no
            // case adds no DataSource entry.
            switch (compRec.DataSource)
            {
                case ComponentRecord.DataSourceType.Empty:
                    compData.Add("DataSource", DataSourceType.Empty.ToString());
                    break;

                case ComponentRecord.DataSourceType.SqlServer:
                    compData.Add("DataSource", DataSourceType.SqlServer.ToString());
                    break;

                case ComponentRecord.DataSourceType.OleDB:
                    compData.Add("DataSource", DataSourceType.OleDb.ToString());
                    break;

                case ComponentRecord.DataSourceType.ODBC:
                    compData.Add("DataSource", DataSourceType.Odbc.ToString());
                    break;
            }

            compData.Add("ConnectionString", compRec.ConnectionString);
            compData.Add("Path", compRec.Path);

            return compData;
        }

        public string GetComponentName(string PhysicalName)
        {
            if (IsRunning == false)
                throw new System.InvalidOperationException("Server is not running");

            SolsaVelBase Comp;
            lock (_Components)
            {
                if (_Components.TryGetComponent(PhysicalName, out Comp) == false)
                    return null;

                return Comp.VirtualName;
            }

        }

        public List<Common.Network.Device.DeviceInfo> FindDevices(TimeSpan Timeout)
        {
            if (IsRunning == false)
                throw new System.InvalidOperationException("Server is not running");
            // The Timeout is handed to ScanNetwork, which returns the devices it found; the server
            // must be running.
            DeviceScanner Scanner = new DeviceScanner();
            var Devices = Scanner.ScanNetwork(Timeout);
            return Devices;
        }

        /// <summary>
        /// network scan can take a long time, so we change the priority of this thread.
        /// </summary>
        /// <returns></returns>
        public List<DatabaseServerInfo> FindSQLServerNetworkEngines()
        {
            ThreadPriority prevpriority = Thread.CurrentThread.Priority;
            try
            {
                Thread.CurrentThread.Priority = ThreadPriority.Highest;
                return SQLServerDiscovery.GetNetworkServers();
            }
            finally
            {
                Thread.CurrentThread.Priority = prevpriority;
            }
        }

        public List<DatabaseServerInfo> FindSQLServerLocalEngines()
        {
            return SQLServerDiscovery.GetLocalServers();
        }

        public List<DatabaseInfo> FindSQLServerDatabaseList(string ServerName, string UserName, string Password)
        {
            List<DatabaseInfo> Dbs = DatabaseUtilities.GetDatabaseList(ServerName, UserName, Password);
            List<DatabaseInfo> FilteredDbs = new List<DatabaseInfo>();
            // Databases whose names match an attached component's physical name are left out; this
            // works for created components because they use their physical name as the database
            // name.
            foreach (DatabaseInfo DbInfo in Dbs)
            {
                if (_Components.Contains(DbInfo.DatabaseName) == false)
                    FilteredDbs.Add(DbInfo);
            }
            return FilteredDbs;
        }

        public bool CheckSQLDatabaseConnection(string DatabaseInstanceName, string DatabaseName, string UserName, string Password)
        {
            // Test database connectivity on the available information an in case of a problem, with the Server default settings.
            return SQLUtils.IsServiceRunning(DatabaseInstanceName, DatabaseName, UserName, Password);
        }

        public bool IsUtilityPortOpen()
        {
            // True only when both UDP ports are open; either one closed gives false.
            if (FirewallManager.IsPortOpen(DEVICE_DETECTION_OUTGOING_PORT, FirewallManager.Protocol.UDP) && FirewallManager.IsPortOpen(DEVICE_DETECTION_INCOMING_PORT, FirewallManager.Protocol.UDP))
                return true;

            return false;
        }

        public void OpenUtilityPort()
        {
            FirewallManager.OpenPort(DEVICE_DETECTION_OUTGOING_PORT, FirewallManager.Protocol.UDP, "FENROBEX_Brodcast_Port");
            FirewallManager.OpenPort(DEVICE_DETECTION_INCOMING_PORT, FirewallManager.Protocol.UDP, "FENROBEX_Listening_Port");
        }

        public void CloseUtilityPort()
        {
            FirewallManager.ClosePort(DEVICE_DETECTION_OUTGOING_PORT, FirewallManager.Protocol.UDP);
            FirewallManager.ClosePort(DEVICE_DETECTION_INCOMING_PORT, FirewallManager.Protocol.UDP);
        }

        public void UpgradeDatabase(string PhysicalName)
        {
            _DatabaseUpgradeManager.Upgrade(PhysicalName);
        }

        public void UpgradeAllComponents()
        {
            _DatabaseUpgradeManager.Upgrade();
        }

        public string GetComponentBeingUpgraded()
        {
            return _DatabaseUpgradeManager.ComponentBeingUpgraded;
        }

        public List<string> GetComponentsToBeUpgraded()
        {
            return _DatabaseUpgradeManager.GetDatabaseToBeUpgradedQueue();
        }

        /// <summary>
        /// Only inserts a DAL record and returns a descriptor; nothing is attached or started. A
        /// missing dictionary key throws inside the try and the method returns null.
        /// </summary>
        public SolsaVelDescriptor AddComponentData(Dictionary<string, string> data)
        {
            SolsaVelDescriptor descriptor = null;
            try
            {
                string physicalName = data["PhysicalName"];
                string baseDirectory = GetBaseDataDirectory();

                DataSourceType dataSourceType;
                // Parsing is case-sensitive because ignoreCase is false, and a failed parse leaves
                // the enum's default value: sqlserver or an unknown name yields
                // default(DataSourceType), which is then stored in the record.
                Enum.TryParse<DataSourceType>(data["DataSource"], false, out dataSourceType);

                SolsaVelType componentType;
                Enum.TryParse<SolsaVelType>(data["ComponentType"], false, out componentType);

                string connectionString = data["ConnectionString"];

                DAL.Components.InsertComponent(physicalName, baseDirectory, dataSourceType, componentType, connectionString);

                Common.Network.SolsaVel.SolsaVelInfo info = new Common.Network.SolsaVel.SolsaVelInfo();
                info.DataSourceType = dataSourceType;
                info.PhysicalName = physicalName;
                // A component type other than Site or Node leaves info.Type at its default.
                switch (componentType)
                {
                    case SolsaVelType.Site:
                        info.Type = Common.Network.SolsaVel.SolsaVelInfo.ComponentType.Site;
                        break;

                    case SolsaVelType.Node:
                        info.Type = Common.Network.SolsaVel.SolsaVelInfo.ComponentType.Node;
                        break;
                }
                info.DatabaseConnectionString = connectionString;

                descriptor = new SolsaVelDescriptor(info);
            }
            catch { }

            return descriptor;
        }

        /// <summary>
        /// With security on, the caller must hold CreateNode on the parent component, or an
        /// AuthenticationException is thrown before anything is created. The node is then created,
        /// granted to the caller, started, and the tree is rebuilt.
        /// </summary>
        public SolsaVelDescriptor CreateNodeWithNewDB(string ParentPhysicalName, string SystemUsername, string SystemPassword, DataSourceType DataSourceType, string DatabaseInstanceName, string UserName, string Password)
        {
            Credentials userCredentials = null;
            UserData user = null;

            if (IsSecurityEnabled)
            {
                userCredentials = new Credentials(base.PhysicalName, SystemUsername, SystemPassword);
                if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, ParentPhysicalName, ServerOperation.CreateNode, out user) != AuthenticationCode.Success)
                    throw new AuthenticationException("Action " + ServerOperation.CreateNode.ToString() + " [" + ServerOperation.CreateNode.ToString() + "] failed authentication.");
            }

            FENROBEXNode node = CreateNode(FullComponentsDirectory, DataSourceType, DatabaseInstanceName, UserName, Password);
            // userCredentials is null when security is off, and AddComponentToUser returns before
            // reading it in that case.
            AddComponentToUser(userCredentials, ServerOperation.CreateNode, node.PhysicalName, ParentPhysicalName);
            node.Start();

            //Build components tree
            Instance_eComponentsCollectionAndTreeNotSynchronized();

            return node.GetComponentDescriptor();
        }

        public SolsaVelDescriptor CreateNodeWithExistingDB(string ParentPhysicalName, string SystemUsername, string SystemPassword, string PhysicalName, DataSourceType DataSourceType, string DatabaseInstanceName, string DatabaseName, string UserName, string Password)
        {
            Credentials userCredentials = null;
            UserData user = null;

            if (IsSecurityEnabled)
            {
                userCredentials = new Credentials(PhysicalName, SystemUsername, SystemPassword);
                if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, ParentPhysicalName, ServerOperation.CreateNode, out user) != AuthenticationCode.Success)
                    throw new AuthenticationException("Action " + ServerOperation.CreateNode.ToString() + " [" + ServerOperation.CreateNode.ToString() + "] failed authentication.");
            }

            // The existing database gets a DAL record first and is then attached through the
            // seven-argument overload, which checks the parts again and rebuilds the same
            // connection string.
            string connectionString = BuildConnectionString(DatabaseName, DatabaseInstanceName, DataSourceType, UserName, Password);
            DAL.Components.InsertComponent(PhysicalName, FullComponentsDirectory, DataSourceType, SolsaVelType.Node, connectionString);

            FENROBEXNode node = AttachNodeToDB(PhysicalName, FullComponentsDirectory, DataSourceType, DatabaseInstanceName, DatabaseName, UserName, Password);
            AddComponentToUser(userCredentials, ServerOperation.CreateNode, node.PhysicalName, ParentPhysicalName);
            node.Start();

            //Build components tree
            Instance_eComponentsCollectionAndTreeNotSynchronized();

            return node.GetComponentDescriptor();
        }

        /// <summary>
        /// Same flow as CreateNodeWithNewDB with the CreateSite operation; CreateSite requires the
        /// server to be Running.
        /// </summary>
        public SolsaVelDescriptor CreateSiteWithNewDB(string ParentPhysicalName, string SystemUsername, string SystemPassword, DataSourceType DataSourceType, string DatabaseInstanceName, string UserName, string Password)
        {
            Credentials userCredentials = null;
            UserData user = null;

            if (IsSecurityEnabled)
            {
                userCredentials = new Credentials(base.PhysicalName, SystemUsername, SystemPassword);
                if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, ParentPhysicalName, ServerOperation.CreateSite, out user) != AuthenticationCode.Success)
                    throw new AuthenticationException("Action " + ServerOperation.CreateSite.ToString() + " [" + ServerOperation.CreateSite.ToString() + "] failed authentication.");
            }

            FENROBEXSite site = CreateSite(FullComponentsDirectory, DataSourceType, DatabaseInstanceName, UserName, Password);
            AddComponentToUser(userCredentials, ServerOperation.CreateSite, site.PhysicalName, ParentPhysicalName);
            site.Start();

            //Build components tree
            Instance_eComponentsCollectionAndTreeNotSynchronized();

            return site.GetComponentDescriptor();
        }

        public SolsaVelDescriptor CreateSiteWithExistingDB(string ParentPhysicalName, string SystemUsername, string SystemPassword, string PhysicalName, DataSourceType DataSourceType, string DatabaseInstanceName, string DatabaseName, string UserName, string Password)
        {
            Credentials userCredentials = null;
            UserData user = null;

            if (IsSecurityEnabled)
            {
                userCredentials = new Credentials(PhysicalName, SystemUsername, SystemPassword);
                if (FENROBEX.Security.Authenticator.Instance.AuthorizeAction(userCredentials, ParentPhysicalName, ServerOperation.CreateSite, out user) != AuthenticationCode.Success)
                    throw new AuthenticationException("Action " + ServerOperation.CreateSite.ToString() + " [" + ServerOperation.CreateSite.ToString() + "] failed authentication.");
            }

            // Record first, then attach through the site overload that requires the server to be
            // Running.
            string connectionString = BuildConnectionString(DatabaseName, DatabaseInstanceName, DataSourceType, UserName, Password);
            DAL.Components.InsertComponent(PhysicalName, FullComponentsDirectory, DataSourceType, SolsaVelType.Site, connectionString);

            FENROBEXSite site = AttachSiteToDB(PhysicalName, FullComponentsDirectory, DataSourceType, DatabaseInstanceName, DatabaseName, UserName, Password);
            AddComponentToUser(userCredentials, ServerOperation.CreateSite, site.PhysicalName, ParentPhysicalName);
            site.Start();

            //Build components tree
            Instance_eComponentsCollectionAndTreeNotSynchronized();

            return site.GetComponentDescriptor();
        }

        public List<EventBase> GetComponentEvents(string PhysicalName, EventRequest EventRequest)
        {
            if (IsRunning == false)
                throw new System.InvalidOperationException("Server is not running");

            SolsaVelBase comp;
            // An unknown name yields an empty list rather than an error.
            if (_Components.TryGetComponent(PhysicalName, out comp))
            {
                List<EventBase> events = comp.GetEvents(EventRequest);
                return events;
            }

            return new List<EventBase>();
        }

        public SolsaVelStatus GetStatus()
        {
            return Status;
        }

        public SolsaVelStatus GetComponentStatus(string PhysicalName)
        {
            // default(SolsaVelStatus), the enum's zero value, is returned when the server is not
            // running or the name is unknown.
            SolsaVelStatus status = default(SolsaVelStatus);
            if (Status == SolsaVelStatus.Running)
            {
                SolsaVelBase comp = null;
                if (_Components.TryGetComponent(PhysicalName, out comp))
                    status = comp.Status;
            }
            return status;
        }

        /// <summary>
        /// Builds one request item targeted at the component with an UpdateDatabaseStatus operation
        /// of the matching kind and sends it through FENROBEXRequest. With security on it signs the
        /// request as admin with the Authenticator's AdminPassword so the credential check passes.
        /// Every exception, an unknown name included, is swallowed.
        /// </summary>
        public void UpdateComponentDatabaseStatus(string PhysicalName)
        {
            try
            {
                if (Status == SolsaVelStatus.Running)
                {
                    SolsaVelBase comp = null;
                    FENROBEXRequestGroup.FENROBEXRequest request = new FENROBEXRequestGroup.FENROBEXRequest();
                    FENROBEXRequestGroup.RequestItem item = new FENROBEXRequestGroup.RequestItem();

                    // The server's own name gets a server operation; nodes and sites get node or
                    // site operations.
                    if (PhysicalName == base.PhysicalName)
                    {
                        FENROBEX.Server.Common.RequestResponse.Server.ServerOperationRequest serverRequest = new FENROBEX.Server.Common.RequestResponse.Server.ServerOperationRequest(Guid.Empty);
                        if (FENROBEX.Security.Authenticator.Instance.IsSecurityActivated)
                        {
                            request.UserInfo.UserName = "admin";
                            request.UserInfo.Password = FENROBEX.Security.Authenticator.Instance.AdminPassword;
                        }
                        OperationRequest<FENROBEX.Server.Common.Server.OperationRequestType>.Operation operation = new OperationRequest<FENROBEX.Server.Common.Server.OperationRequestType>.Operation(FENROBEX.Server.Common.Server.OperationRequestType.UpdateDatabaseStatus, new Dictionary<string, object>());
                        serverRequest.Operations.Add(operation);
                        item.RequestData = serverRequest;
                    }
                    else if (_Components.TryGetComponent(PhysicalName, out comp))
                    {
                        if (comp.SolsaVelType == SolsaVelType.Node)
                        {
                            FENROBEX.Server.Common.RequestResponse.Node.NodeOperationRequest nodeRequest = new FENROBEX.Server.Common.RequestResponse.Node.NodeOperationRequest(Guid.Empty);
                            if (FENROBEX.Security.Authenticator.Instance.IsSecurityActivated)
                            {
                                request.UserInfo.UserName = "admin";
                                request.UserInfo.Password = FENROBEX.Security.Authenticator.Instance.AdminPassword;
                            }
                            OperationRequest<FENROBEX.Server.Common.Node.OperationRequestType>.Operation operation = new OperationRequest<FENROBEX.Server.Common.Node.OperationRequestType>.Operation(FENROBEX.Server.Common.Node.OperationRequestType.UpdateDatabaseStatus, new Dictionary<string, object>());
                            nodeRequest.Operations.Add(operation);
                            item.RequestData = nodeRequest;
                        }
                        else if (comp.SolsaVelType == SolsaVelType.Site)
                        {
                            FENROBEX.Server.Common.RequestResponse.Site.SiteOperationRequest siteRequest = new FENROBEX.Server.Common.RequestResponse.Site.SiteOperationRequest(Guid.Empty);
                            if (FENROBEX.Security.Authenticator.Instance.IsSecurityActivated)
                            {
                                request.UserInfo.UserName = "admin";
                                request.UserInfo.Password = FENROBEX.Security.Authenticator.Instance.AdminPassword;
                            }
                            OperationRequest<FENROBEX.Server.Common.Site.OperationRequestType>.Operation operation = new OperationRequest<FENROBEX.Server.Common.Site.OperationRequestType>.Operation(FENROBEX.Server.Common.Site.OperationRequestType.UpdateDatabaseStatus, new Dictionary<string, object>());
                            siteRequest.Operations.Add(operation);
                            item.RequestData = siteRequest;
                        }
                    }
                    else
                    {
                        throw new Exception("Component " + PhysicalName + " does not exist");
                    }

                    // The item targets the component by name, so AuthorizeFENROBEXRequest checks
                    // it in the targeted path.
                    item.TargetComponents.Add(PhysicalName);
                    request.RequestItems.Add(item);
                    FENROBEXRequest(request);
                }
            }
            catch { }
        }

        /// <summary>
        /// Offset and DataLength default to -1, and -1 in either one asks the site for the whole
        /// output file; otherwise both are passed to the site. A stopped server gives null; an
        /// unknown or non-site component throws.
        /// </summary>
        public OutputFileData GetJobOutputFile(int EventID, string SitePhysicalName, long Offset = -1, int DataLength = -1)
        {
            OutputFileData outputFile = null;
            if (Status == SolsaVelStatus.Running)
            {
                SolsaVelBase comp = null;
                if (_Components.TryGetComponent(SitePhysicalName, out comp))
                {
                    FENROBEXSite site = comp as FENROBEXSite;
                    if (site == null)
                        throw new Exception("Source Must Be Of Type Site.");

                    try
                    {
                        if (Offset == -1 || DataLength == -1)
                            outputFile = site.GetOutputFile(EventID);
                        else
                            outputFile = site.GetOutputFile(EventID, Offset, DataLength);
                    }
                    catch (Exception ex)
                    {
                        // Site errors are wrapped with the prefix Fail to get the Data : and keep
                        // the original as InnerException.
                        throw new Exception("Fail to get the Data : " + ex.Message, ex);
                    }
                }
                else
                {
                    throw new Exception("Component " + base.PhysicalName + " does not exist");
                }
            }
            return outputFile;
        }

        /// <summary>
        /// Each attachment of the notification must come from an attached site; its output file is
        /// fetched by attachment name from the site's Jobs object, cast to JobsManager. Any
        /// failure, a non-site source included, is rewrapped, giving for example Fail to get the
        /// Data : Source Must Be Of Type Site.
        /// </summary>
        public List<OutputFileData> GetJobOutputFile(int NotificationID, long Offset = -1, int DataLength = -1)
        {
            List<OutputFileData> outputFiles = new List<OutputFileData>();
            if (Status == SolsaVelStatus.Running)
            {
                try
                {
                    ICollection<Attachment> attachments = new List<Attachment>();
                    DAL.Notifications.GetNotificationAttachments(NotificationID, true, true, out attachments);

                    foreach (Attachment attachment in attachments)
                    {
                        SolsaVelBase comp = null;
                        if (_Components.TryGetComponent(attachment.SourceComponent, out comp))
                        {
                            FENROBEXSite site = comp as FENROBEXSite;
                            if (site == null)
                                throw new Exception("Source Must Be Of Type Site.");

                            OutputFileData outputFile = null;
                            if (Offset == -1 || DataLength == -1)
                                outputFile = ((FENROBEX.Site.JobsManager)site.Jobs).GetJobOutputFile(attachment.Name);
                            else
                                outputFile = ((FENROBEX.Site.JobsManager)site.Jobs).GetJobOutputFile(attachment.Name, Offset, DataLength);

                            outputFiles.Add(outputFile);
                        }
                        else
                        {
                            throw new Exception("Component " + base.PhysicalName + " does not exist");
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception("Fail to get the Data : " + ex.Message, ex);
                }
            }
            return outputFiles;
        }

        public OutputFileData GetJobOutputFileSize(int EventID, string SitePhysicalName)
        {
            OutputFileData outputFile = null;
            if (Status == SolsaVelStatus.Running)
            {
                SolsaVelBase comp = null;
                if (_Components.TryGetComponent(SitePhysicalName, out comp))
                {
                    FENROBEXSite site = comp as FENROBEXSite;
                    if (site == null)
                        throw new Exception("Source Must Be Of Type Site.");

                    try
                    {
                        outputFile = site.GetOutputFileSize(EventID);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Fail to get the Data : " + ex.Message, ex);
                    }
                }
                else
                {
                    throw new Exception("Component " + base.PhysicalName + " does not exist");
                }
            }
            return outputFile;
        }

        /// <summary>
        /// Sizes are read from the file system through FileInfo on each attachment's stored name,
        /// not from the site; a missing file makes the Length read throw, which is rewrapped like
        /// the other errors.
        /// </summary>
        public List<OutputFileData> GetJobOutputFileSize(int NotificationID)
        {
            List<OutputFileData> outputFiles = new List<OutputFileData>();
            if (Status == SolsaVelStatus.Running)
            {
                try
                {
                    ICollection<Attachment> attachments = new List<Attachment>();
                    DAL.Notifications.GetNotificationAttachments(NotificationID, true, true, out attachments);

                    foreach (Attachment attachment in attachments)
                    {
                        SolsaVelBase comp = null;
                        if (_Components.TryGetComponent(attachment.SourceComponent, out comp))
                        {
                            if (!(comp is FENROBEXSite))
                                throw new Exception("Source Must Be Of Type Site.");

                            FileInfo fileInfo = new FileInfo(attachment.Name);
                            string directoryName = fileInfo.DirectoryName;
                            string fileName = fileInfo.Name;
                            long fileLength = fileInfo.Length;

                            if (!Directory.Exists(directoryName))
                                return null;

                            OutputFileData outputFile = new OutputFileData(fileName, fileLength);
                            outputFiles.Add(outputFile);
                        }
                        else
                        {
                            throw new Exception("Component " + base.PhysicalName + " does not exist");
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception("Fail to get the Data : " + ex.Message, ex);
                }
            }
            return outputFiles;
        }

        public string CheckRemoteFileHashByNotification(int NotificationID, string FileName)
        {
            // The file lookup happens before the try, so its errors reach the caller; only opening
            // and hashing the file turn failures into an empty string.
            string fullName = GetFileFullNameByNotification(NotificationID, FileName);
            if (string.IsNullOrEmpty(fullName))
                return string.Empty;

            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            try
            {
                byte[] hash;
                using (FileStream stream = new FileStream(fullName, FileMode.Open, FileAccess.Read, FileShare.Read, DEFAULT_BUFFER_SIZE))
                {
                    hash = md5.ComputeHash(stream);
                }
                // BitConverter.ToString gives upper-case hex pairs joined by dashes, so a 16-byte
                // MD5 hash becomes 47 characters.
                return BitConverter.ToString(hash);
            }
            catch
            {
                return string.Empty;
            }
        }

        public string CheckRemoteFileHashByEventID(int EventID, string SitePhysicalName)
        {
            // Same hashing as the notification variant, with the path taken from the site's output
            // for EventID.
            string fullName = GetFileFullNameByEventID(EventID, SitePhysicalName);
            if (string.IsNullOrEmpty(fullName))
                return string.Empty;

            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            try
            {
                byte[] hash;
                using (FileStream stream = new FileStream(fullName, FileMode.Open, FileAccess.Read, FileShare.Read, DEFAULT_BUFFER_SIZE))
                {
                    hash = md5.ComputeHash(stream);
                }
                return BitConverter.ToString(hash);
            }
            catch
            {
                return string.Empty;
            }
        }

        public bool CheckIfServerAndClientOnSameMachine(List<IPAddress> clientIPs)
        {
            List<IPAddress> serverIPs = new List<IPAddress>();
            // The host's addresses come from resolving its own host name; each client address is
            // compared with them as text, and the first match returns true.
            serverIPs.AddRange(Dns.GetHostAddresses(Dns.GetHostName()));

            foreach (IPAddress address in clientIPs)
            {
                if (serverIPs.Exists(ip => ip.ToString() == address.ToString()))
                    return true;
            }

            return false;
        }

        #endregion

        #region Component life cycle

        /// <summary>
        /// Start order: service host, component records, nodes, sites, tree, publicize handler,
        /// managers, primary security server name, temporary database cleanup. An exception from
        /// InitServiceHost or InitComponents ends the start, a failure to open the host is
        /// swallowed, and a single component that fails to start is only logged.
        /// </summary>
        protected override void OnStarting()
        {
            Thread.CurrentThread.Priority = ThreadPriority.Highest;

            DatabaseLogListener.SetServerDAL(DAL);

            Trace.WriteLine("FENROBEX - Server: Initializing service host");
            InitServiceHost();

            Trace.WriteLine("FENROBEX - Server: Opening service host");
            try
            {
                OpenServiceHost();
            }
            catch { }

            Trace.WriteLine("FENROBEX - Server: Initializing components");
            InitComponents();

            base.Logger.Report(LogType.Verbose, "Starting all nodes", SolsaVelLog.TagList(LogTag.Server), "system");
            // Nodes are started and waited for before any site is started, so sites start only
            // after the nodes have had their chance to reach Running.
            lock (_Components)
            {
                foreach (SolsaVelBase comp in _Components.Components)
                {
                    if (comp is FENROBEXNode)
                    {
                        try
                        {
                            if (comp.Status != SolsaVelStatus.Running && comp.Status != SolsaVelStatus.Starting)
                                comp.Start();
                        }
                        catch
                        {
                            base.Logger.Report(LogType.Error, "Failed to start component " + comp.PhysicalName, SolsaVelLog.TagList(LogTag.Server), "system");
                        }
                    }
                }
            }

            lock (_Components)
            {
                Stopwatch nodesWatch = new Stopwatch();
                nodesWatch.Start();
                foreach (SolsaVelBase comp in _Components.Components)
                {
                    if (comp is FENROBEXNode)
                    {
                        if (nodesWatch.Elapsed > TIME_TO_WAIT_FOR_ALL_NODES_TO_START)
                            break;

                        // Only nodes still Starting are waited on, up to 3 seconds each, within
                        // the overall 10-second budget.
                        if (comp.Status == SolsaVelStatus.Starting)
                            comp.WaitForAllServicesRunning(TimeSpan.FromSeconds(3));
                    }
                }
            }

            base.Logger.Report(LogType.Verbose, "Starting all sites", SolsaVelLog.TagList(LogTag.Server), "system");
            lock (_Components)
            {
                foreach (SolsaVelBase comp in _Components.Components)
                {
                    if (comp is FENROBEXSite)
                    {
                        try
                        {
                            if (comp.Status != SolsaVelStatus.Running && comp.Status != SolsaVelStatus.Starting)
                                comp.Start();
                        }
                        catch
                        {
                            base.Logger.Report(LogType.Error, "Failed to start component " + comp.PhysicalName, SolsaVelLog.TagList(LogTag.Server), "system");
                        }
                    }
                }
            }

            lock (_Components)
            {
                Stopwatch sitesWatch = new Stopwatch();
                sitesWatch.Start();
                foreach (SolsaVelBase comp in _Components.Components)
                {
                    if (comp is FENROBEXSite)
                    {
                        if (sitesWatch.Elapsed > TIME_TO_WAIT_FOR_ALL_SITES_TO_START)
                            break;

                        if (comp.Status == SolsaVelStatus.Starting)
                            comp.WaitForAllServicesRunning(TimeSpan.FromSeconds(3));
                    }
                }
            }

            // The tree is built again once every component has been started.
            BuildComponentsTree();

            bool isPublicizeEnabled = DAL.Configuration.GetConfiguration<bool>(ConfigParams.EnableComponentPublicize);
            if (isPublicizeEnabled)
            {
                base.Logger.Report(LogType.Verbose, "Starting Component publicize service", SolsaVelLog.TagList(LogTag.Server), "system");
                _ServerPublicizeHandler.Start();
            }
            else
            {
                base.Logger.Report(LogType.Error, "Component publicize service is disabled", SolsaVelLog.TagList(LogTag.Server), "system");
            }

            base.Logger.Report(LogType.Verbose, "Starting upgrade manager", SolsaVelLog.TagList(LogTag.Server), "system");
            _DatabaseUpgradeManager.Start();

            base.Logger.Report(LogType.Verbose, "Starting maintenance manager", SolsaVelLog.TagList(LogTag.Server), "system");
            _DatabaseMaintenanceManager.Start();

            base.Logger.Report(LogType.Verbose, "Starting notification manager", SolsaVelLog.TagList(LogTag.Server), "system");
            _NotificationManager.Start();

            FENROBEX.Security.Authenticator.Instance.UpdatePrimaryServerPhysicalName();

            // Remove the temporary databases once for every database engine in use
            HashSet<string> cleanedDataSources = new HashSet<string>();
            // Temporary databases are removed once per SQL Server data source, with the user ID
            // and password of the first component found on that source. Example: three components
            // on (local) and one on DB2 give two RemoveAllTempDatabases calls.
            foreach (string physicalName in _Components.PhysicalNames)
            {
                SolsaVelBase comp;
                if (_Components.TryGetComponent(physicalName, out comp) && comp.DataSourceType == DataSourceType.SqlServer)
                {
                    SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(comp.DatabaseConnectionString);
                    if (!cleanedDataSources.Contains(builder.DataSource))
                    {
                        DatabaseUtilities.RemoveAllTempDatabases(builder.DataSource, builder.UserID, builder.Password, DataSourceType.SqlServer);
                        cleanedDataSources.Add(builder.DataSource);
                    }
                }
            }

            // Reached only if every step above succeeded; from now on AttachNodeToDB rebuilds the
            // tree itself.
            _IsServerInitializing = false;
        }

        /// <summary>
        /// Stop order: managers first, then each component's Stop, the publicize handler with a
        /// 3-minute limit, a wait of up to 10 seconds per component, and finally the service host.
        /// </summary>
        protected override void OnStopping()
        {
            _NotificationManager.Stop();
            _DatabaseUpgradeManager.Stop();
            _DatabaseMaintenanceManager.Stop();

            base.Logger.Report(LogType.Verbose, "Stopping Components", SolsaVelLog.TagList(LogTag.Database), "system");
            lock (_Components)
            {
                foreach (SolsaVelBase comp in _Components.Components)
                    comp.Stop();
            }

            base.Logger.Report(LogType.Verbose, "Stopping Component publishing service", SolsaVelLog.TagList(LogTag.Database), "system");
            if (_ServerPublicizeHandler.StopSync(TimeSpan.FromMinutes(3)))
                base.Logger.Report(LogType.Verbose, "Component publishing service had stopped", SolsaVelLog.TagList(LogTag.Database), "system");
            else
                base.Logger.Report(LogType.Warning, "Component publishing service did not fully stop", SolsaVelLog.TagList(LogTag.Database), "system");

            base.Logger.Report(LogType.Verbose, "Waiting for all components to stop", SolsaVelLog.TagList(LogTag.Database), "system");
            bool allStopped = true;
            lock (_Components)
            {
                // Components are waited on one at a time, so with N components this can take up to
                // 10 × N seconds; a timeout only produces a warning.
                foreach (SolsaVelBase comp in _Components.Components)
                {
                    if (!comp.WaitForAllServicesStopped(TimeSpan.FromSeconds(10)))
                        allStopped = false;
                }
            }

            if (!allStopped)
                base.Logger.Report(LogType.Warning, "Not all components have stopped", SolsaVelLog.TagList(LogTag.Database), "system");
            else
                base.Logger.Report(LogType.Verbose, "All components stopped", SolsaVelLog.TagList(LogTag.Database), "system");

            CloseServiceHost();
        }

        /// <summary>
        /// Only SqlServer produces a DAL, an SqlServerDAL on the given connection string; every
        /// other source type throws.
        /// </summary>
        protected override FENROBEX.DAL.IDAL GetDALObject(DataSourceType prmDataSourceType, string prmDataConnectionString)
        {
            FENROBEX.DAL.Database.DbDAL dal;
            switch (prmDataSourceType)
            {
                case DataSourceType.SqlServer:
                    dal = new FENROBEX.Server.DAL.Database.SqlServerDAL(prmDataConnectionString);
                    break;

                case DataSourceType.OleDb:
                    throw new NotImplementedException();

                default:
                    throw new NotSupportedException();
            }
            return dal;
        }

        /// <summary>
        /// The DAL is cast to IDatabaseMaintenance; a DAL that does not implement it makes the cast
        /// throw InvalidCastException.
        /// </summary>
        public override void ShrinkLogger()
        {
            ((IDatabaseMaintenance)DAL).ShrinkLogger();
        }

        public override void DeleteNullRows()
        {
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Grants a new component to the user who created it. Nothing happens with security off,
        /// for an unknown user, or for an administrator, who already covers every component. The
        /// user must hold the operation on the parent: parent level 1 gives the child level 1, any
        /// other level gives 2, so 3 becomes 2; the user is then reloaded.
        /// </summary>
        private void AddComponentToUser(Credentials userCredentials, ServerOperation operation, string physicalName, string parentPhysicalName)
        {
            if (!IsSecurityEnabled)
                return;

            UserData user = FENROBEX.Security.Authenticator.Instance.GetUser(userCredentials);
            if (user != null)
            {
                Dictionary<string, int> components = new Dictionary<string, int>();

                // administrators are authorized on all components
                if (user.Type == UserTypes.Admin)
                    return;

                if (user.AuthorizedActions.ContainsKey(parentPhysicalName) && user.AuthorizedActions[parentPhysicalName].Contains(operation))
                {
                    if (user.AuthorizedComponents[parentPhysicalName] == 1)
                        components.Add(physicalName, 1);
                    else
                        components.Add(physicalName, 2);

                    FENROBEX.Security.Authenticator.Instance.AddUserComponents(userCredentials, components);
                    FENROBEX.Security.Authenticator.Instance.InitiateUserReload(userCredentials);
                }
            }
        }

        /// <summary>
        /// Only SqlServer is supported. The instance name has localhost replaced by (local), so
        /// localhost\SQLEXPRESS becomes (local)\SQLEXPRESS; the match is case-sensitive.
        /// SqlConnectionStringBuilder then writes Data Source, Initial Catalog, User ID and
        /// Password entries with any quoting they need.
        /// </summary>
        private static string BuildConnectionString(string DatabaseName, string DatabaseInstanceName, DataSourceType DataSourceType, string UserName, string Password)
        {
            string connectionString = null;
            switch (DataSourceType)
            {
                case DataSourceType.SqlServer:
                    if (DatabaseInstanceName.Contains("localhost"))
                        DatabaseInstanceName = DatabaseInstanceName.Replace("localhost", "(local)");

                    SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder() { DataSource = DatabaseInstanceName, InitialCatalog = DatabaseName, UserID = UserName, Password = Password };
                    connectionString = builder.ToString();
                    break;

                default:
                    throw new NotSupportedException();
            }
            return connectionString;
        }

        /// <summary>
        /// A fresh GUID in its default 36-character form loses its four dashes, leaving 32 hex
        /// digits after the 8-character prefix; any type other than Node or Site throws.
        /// </summary>
        private static string GeneratePhysicalName(SolsaVelType Type)
        {
            string physicalName = string.Empty;
            switch (Type)
            {
                case SolsaVelType.Node:
                    physicalName = NODE_PHYSICAL_NAME_PREFIX + Guid.NewGuid().ToString().Replace("-", string.Empty);
                    break;

                case SolsaVelType.Site:
                    physicalName = SITE_PHYSICAL_NAME_PREFIX + Guid.NewGuid().ToString().Replace("-", string.Empty);
                    break;

                default:
                    throw new NotSupportedException("Type " + Type + " is not supported");
            }
            return physicalName;
        }

        /// <summary>
        /// Only SQL Server databases can be dropped; the connection string names the database to
        /// remove.
        /// </summary>
        private void RemoveDatabase(DataSourceType DataSourceType, string ConnectionString)
        {
            switch (DataSourceType)
            {
                case DataSourceType.SqlServer:
                    DatabaseUtilities.RemoveDB(ConnectionString, DataSourceType.SqlServer);
                    return;

                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Recomputed on every access from DataRootDirectory and the ComponentsDir record.
        /// Path.Combine keeps a rooted configured value whole: C:\FENROBEX with Components gives
        /// C:\FENROBEX\Components, but with D:\Comp it gives D:\Comp.
        /// </summary>
        private string FullComponentsDirectory
        {
            get
            {
                string componentsDirectory = DAL.Configuration.GetConfiguration<string>(ConfigParams.ComponentsDir);
                return System.IO.Path.Combine(DataRootDirectory, componentsDirectory);
            }
        }

        private void AddNewNotificationMsg(FENROBEX.Server.Common.NotificationMessages.NotifyMessage Message, bool IsSynchronize, bool InserAttachmentDataToDB)
        {
            // IsSynchronize chooses an immediate send; otherwise the message is queued on the
            // manager's asynchronous path. The attachment flag is passed through either way.
            if (IsSynchronize)
            {
                _NotificationManager.SendNotification(Message, InserAttachmentDataToDB);
                return;
            }

            _NotificationManager.AddAsyncNotification(Message, InserAttachmentDataToDB);
        }

        /// <summary>
        /// Returns the first attachment whose stored name ends with FileName, so report.pdf also
        /// matches myreport.pdf. The first attachment whose source component is not attached throws
        /// at once, even if a later one would match. A stopped server gives an empty string.
        /// </summary>
        private string GetFileFullNameByNotification(int NotificationID, string FileName)
        {
            string fullName = string.Empty;
            if (Status == SolsaVelStatus.Running)
            {
                try
                {
                    ICollection<Attachment> attachments = new List<Attachment>();
                    DAL.Notifications.GetNotificationAttachments(NotificationID, true, true, out attachments);

                    foreach (Attachment attachment in attachments)
                    {
                        SolsaVelBase comp = null;
                        if (_Components.TryGetComponent(attachment.SourceComponent, out comp))
                        {
                            if (!attachment.Name.EndsWith(FileName))
                                continue;

                            fullName = attachment.Name;
                            break;
                        }

                        throw new Exception("Component " + base.PhysicalName + " does not exist");
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception("Fail to get the Data : " + ex.Message, ex);
                }
            }
            return fullName;
        }

        /// <summary>
        /// Asks the site for the output file path of EventID; an unknown or non-site component
        /// throws, and a stopped server gives an empty string.
        /// </summary>
        private string GetFileFullNameByEventID(int EventID, string SitePhysicalName)
        {
            string fullName = string.Empty;
            if (Status == SolsaVelStatus.Running)
            {
                SolsaVelBase comp = null;
                if (_Components.TryGetComponent(SitePhysicalName, out comp))
                {
                    FENROBEXSite site = comp as FENROBEXSite;
                    if (site == null)
                        throw new Exception("Source Must Be Of Type Site.");

                    try
                    {
                        fullName = site.GetOutputFullName(EventID);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Fail to get the Data : " + ex.Message, ex);
                    }
                }
                else
                {
                    throw new Exception("Component " + base.PhysicalName + " does not exist");
                }
            }
            return fullName;
        }

        /// <summary>
        /// Called by the Authenticator's out-of-sync event and directly after components change; it
        /// rebuilds the whole tree.
        /// </summary>
        private void Instance_eComponentsCollectionAndTreeNotSynchronized()
        {
            BuildComponentsTree();
        }

        /// <summary>
        /// Runs on every site's local-components change event and rebuilds the whole tree.
        /// </summary>
        private void NewSite_eLocalComponentsChanged()
        {
            BuildComponentsTree();
        }

        public void __DebugInterupt()
        {
        }

        #endregion
    }
}
