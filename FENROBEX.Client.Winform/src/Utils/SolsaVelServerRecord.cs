/*
 * Represents one remote server on the client side: it keeps a cached dictionary of the server's
 * status parameters and the client's login state for that server, and it wraps the server's remote
 * calls. Most methods follow one path. They look up credentials in FENROBEXRepository, build a
 * FENROBEXRequest holding a RequestItem that targets this server, send it through a
 * FENROBEXServerProxy built from _ServerURL and _Binding, and unwrap ResponseItems[0].
 * RefreshStatus ties the cached state together: it pings the server, refreshes the upgrade queue,
 * replaces _Statuses, and then reads the change-detecting properties, which update their own
 * snapshots and raise events. Properties such as IsSecurityEnabled, VirtualName and
 * IsNewNotificationsAvailable read only the cached dictionary, so they return their defaults until
 * a refresh has stored values. Many calls also set the shared _IsLastConnectionSuccessful flag,
 * which GetGeneralStatus() checks before it uses or refreshes its cached status text.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

using FENROBEX.Server.Common;
using FENROBEX.DBFramework;
using FENROBEX.Server.Common.Network.Device;
using FENROBEX.Server.Common.Server;
using FENROBEX.Server.Common.Security;
using FENROBEX.Server.Common.NotificationService;
using FENROBEX.Server.Common.NotificationMessages;
using FENROBEX.Server.Common.Server.Log;
using FENROBEX.Server.Common.Node;
using FENROBEX.Server.Common.IO;
using FENROBEX.Server.Common.SolsaVel;
using LogType = FENROBEX.Logger.LogType;
using OperationRequestType = FENROBEX.Server.Common.Server.OperationRequestType;
using System.Diagnostics;
using FENROBEX.Server.Common.RequestResponse.Node;
using FENROBEX.Server.Common.RequestResponse.Server;
using FENROBEX.Server.Common.RequestResponse.FENROBEXRequestGroup;
using FENROBEX.Server.Common.RequestResponse.FENROBEXResponseGroup;
using FENROBEX.Server.Common.Proxy;
using FENROBEX.Server.Common.Security.Exceptions;
using FENROBEX.Server.Common.RequestResponse.Common;

namespace FENROBEX.Client.Winform.Utils
{
    /// <summary>
    /// Extends SolsaVelRecord with the server-specific pieces: several lazily created proxies, each
    /// guarded by its own lock object; the status cache that RefreshStatus replaces; login and
    /// admin state; notification storage; and a set of events that tell subscribers about login,
    /// security, upgrade and SSL changes. Other members that this class uses, such as _ServerURL,
    /// _PhysicalName and _IsStatusValid, and the refresh stopwatches, come from the base record.
    /// </summary>
    public class SolsaVelServerRecord : SolsaVelRecord
    {
        /// <summary>
        /// These delegates are the signatures of the public events declared near the end of the
        /// class; each private or protected Notify method raises its event only when at least one
        /// handler is attached.
        /// </summary>
        public delegate void NotifyNoMoreUpgradedComponents__delegate (string serverPhysicalName);
        public delegate void NotifyRemoveRepository__delegate ();
        public delegate void NotifyLoginRequired__delegate (string serverPhysicalName);
        public delegate void NotifyLoggedIn__delegate(string serverPhysicalName, string username, string password);
        public delegate void NotifyStatusChanged__delegate(string serverPhysicalName);
        public delegate void NotifyURLAndBindingChanged__delegate(string serverPhysicalName, FENROBEXProxyFactory.Bindings binding , Uri url);
        public delegate void NotifySslPolicyErrors__delegate(Uri serverUri, System.Net.Security.SslPolicyErrors policyErrors);
        public delegate void NotifyClearUserCredentials__delegate(string serverPhysicalName);
        #region Initializations
        /// <summary>
        /// Object that lock the methods that access the child components of the server represented by this server record
        /// </summary>
        object _ComponentStatusLock = new object();
        /// <summary>
        /// Guards the lazy creation of _ComponentsProxyCache in GetComponentsProxy, so concurrent
        /// callers share one proxy instead of each creating their own.
        /// </summary>
        object _ComponentsLock = new object();
        /// <summary>
        /// Guards every read and write of _LocalComponents: AddComponent, RemoveComponent,
        /// ClearComponents and both accessors of LocalComponents take this lock before touching the
        /// list.
        /// </summary>
        object _ComponentLock = new object();
        /// <summary>
        /// Serializes the creation of _ProxyCache and the Ping sent through it in
        /// CheckServerConnectionWithCachedProxy, and also the disposal of that proxy in
        /// RefreshStatus after a failed ping.
        /// </summary>
        object _ProxyCacheSync = new object();
        /// <summary>
        /// Guards _GeneralStatusProxyCache in GetStatusProxy, GetGeneralStatus(int) and
        /// RefreshUpgradeStatus, and also serializes the fresh-proxy GetStatus call in
        /// GetGeneralStatus(). A .NET monitor is reentrant, so GetGeneralStatus(int) can call
        /// GetStatusProxy while it already holds this lock.
        /// </summary>
        object _GeneralStatusProxySync = new object();
        #region Statuses variables

        /// <summary>
        /// Last status dictionary returned by GetGeneralStatus(int). RefreshStatus replaces it as a
        /// whole rather than editing it, so a reader that already took the old reference keeps a
        /// complete set. It starts empty in InitializeStatusParameters and also becomes empty
        /// whenever a refresh gets no data.
        /// </summary>
        Dictionary<ServerParameter, object> _Statuses;
        /// <summary>
        /// The parameters requested on each status refresh. GetGeneralStatus(int) adds or removes
        /// SERVER_OPERATIONS depending on whether Operations is already known, and properties such
        /// as IsSecurityEnabled and VirtualName depend on the other entries being present.
        /// </summary>
        HashSet<ServerParameter> _GeneralStatusesParameterCollection;
        //Holds a list of all the notifications the component recieved
        List<NotifyMessage> _NotificationMessages;
        //Holds a list of server operation that may be called on the server.
        List<ServerOperation> _ServerOperations;
        /// <summary>
        /// Hold the GUID of the last notification requested by the component. Used to know if a new notification is available
        /// </summary>
        string _LastNotificationGUID;

        /// <summary>
        /// Physical names of child components known locally. AddComponent rejects null, empty and
        /// duplicate names, so the list behaves as an ordered set. Access it only under
        /// _ComponentLock.
        /// </summary>
        List<string> _LocalComponents;

        //Holds the physical name of the component that is being upgraded or empty if there is nee component beign upgraded
        volatile string _ComponentBeingUpgraded;

        //Holds a list of the children components waiting to be upgraded.
        List<string> _ComponentsUpgradeQueue;

        //bool to hold the value of any components trying to be upgraded.
        bool _AreComponentsBeingUpgraded;
        #endregion

        //Holds the last dateTime the server responded to a request for status.
        DateTime _LastGoodConnection;

        //Holds the status of the last connection to server.
        volatile bool _IsLastConnectionSuccessful;

        #region Cache Proxy Objects
        /// <summary>
        /// Created lazily by GetComponentStatusProxy, and only after the base record's _Version is
        /// non-null. It is kept and reused once created.
        /// </summary>
        FENROBEXServerProxy _ComponentStatusProxyCache;

        /// <summary>
        /// Long-lived proxy used for status polling. Any failure inside GetGeneralStatus(int)
        /// disposes it and sets it to null, so the next GetStatusProxy call builds a new one
        /// against the current URL and binding.
        /// </summary>
        FENROBEXServerProxy _GeneralStatusProxyCache;

        /// <summary>
        /// Proxy used only for the connectivity ping in CheckServerConnectionWithCachedProxy.
        /// RefreshStatus disposes it and clears it when that ping fails.
        /// </summary>
        FENROBEXServerProxy _ProxyCache;

        /// <summary>
        /// Proxy reused by GetLocalComponents. It is set to null without disposal when that call
        /// throws, so the next call builds a new one through GetComponentsProxy.
        /// </summary>
        FENROBEXServerProxy _ComponentsProxyCache;

        /// <summary>
        /// Text of the last GetStatus result. A null or empty value makes GetGeneralStatus()
        /// contact the server again. InvalidateGeneralStatusCache clears it, and so does any
        /// GetGeneralStatus() call made while the last connection is marked failed.
        /// </summary>
        string _GeneralStatusCache;
        #endregion

        #region Server URL Variables

        #region It is used for the communication to server
        /// <summary>
        /// Set by the constructors from Globals.ExtractBindingFromUrl. If no binding can be
        /// extracted, it keeps the enum's default value. Every proxy this class builds pairs it
        /// with _ServerURL, except GetProxy(binding) and CheckConnectionToRemoteServer.
        /// </summary>
        FENROBEXProxyFactory.Bindings _Binding;

        // It is used to check if the server contain security enable or not.
        bool _IsPrimarySecurityServer;
        #endregion

        // To store the current user logged in into the server
        bool? _IsLoginRequired;
        /// <summary>
        /// Any non-null value makes IsLoginRequired report false; a non-empty value makes
        /// IsAdminLoggedIn true. It is set through SetAdminPassword, which AuthenticateUser calls
        /// for the admin user name. LogOut clears it, and so does IsSecurityModified when it sees
        /// security turned off.
        /// </summary>
        string _AdminPassword;
        /// <summary>
        /// Server-side user ID returned by ValidateUser in AuthenticateUser; null means no
        /// authenticated user. When it is null, GetAuthorizedComponents returns an empty list,
        /// GetUserLoggedInData returns null, and GetLocalComponents sends 0.
        /// </summary>
        int? _UserID;
        /// <summary>
        /// Credentials from the last successful AuthenticateUser. GetUserLoggedInData passes them
        /// to GetUser when the server has no active session data for _UserID.
        /// </summary>
        Credentials _LoggedInUserCredentials;

        /// <summary>
        /// Snapshot of _IsStatusValid for IsStatusChanged. Null means no comparison has been made
        /// yet, so the first read reports a change.
        /// </summary>
        bool? _LastStatus;
        /// <summary>
        /// Snapshot of IsSecurityEnabled kept by IsSecurityModified. Null makes the first read
        /// count as a change, which runs the credential-clearing branch if security is already off.
        /// </summary>
        bool? _LastSecurityStatus;
        /// <summary>
        /// Snapshot of IsLoginRequired kept by IsLogInModified. Because the comparison there is
        /// lifted over nullables, null against null counts as unchanged.
        /// </summary>
        bool? _LastLogInStatus;
        #endregion
        
        #endregion
       
        #region Get/Set Variables
        /// <summary>
        /// This method return a conpy instead of the actual collection.
        /// This avoid the methods to modify the order of the collection
        /// </summary>
        /// <value>The copy of the list of local components.</value>
        public List<string> LocalComponents
        {
            // Returns a new list filled under the lock, so callers can enumerate it while other
            // threads add or remove names. Changes to the returned list do not affect the record.
            get
            {
                lock (_ComponentLock)
                {
                    List<string> localComponents = new List<string>();
                    localComponents.AddRange(_LocalComponents);
                    // A file log entry is written for every read of this property, so reading it
                    // in a loop fills the log.
                    Globals.Log.Report(LogType.FILE, "Creating a copy to the LocalComponents collection.", "system");
                    return localComponents;
                }
            }
            // Replaces the list reference under the same lock that readers use, so a reader copies
            // either the whole old list or the whole new one.
            private set
            {
                lock (_ComponentLock)
                {
                    _LocalComponents = value;
                }
            }
        }

        /// <summary>
        /// returns the operations enums of the server's operations.
        /// </summary>
        public List<ServerOperation> Operations 
        {
            // Fetches the operations lazily. Because GetServerOperations returns an empty list on
            // any failure, an empty result is cached too, and every later read sends the request
            // again until the server returns a non-empty list. No lock is taken here.
            get 
            {
                if (_ServerOperations.Count > 0)
                    return _ServerOperations;
                else
                {
                    // The fetched list is stored even when empty; see the retry behaviour
                    // described above.
                    _ServerOperations = this.GetServerOperations();
                    return _ServerOperations;
                }
            }
        }

        /// <summary>
        /// Return the current binding the client is using to connect to server.
        /// </summary>
        public FENROBEXProxyFactory.Bindings Binding
        {
            get { return _Binding; }
            // Changing the binding alone leaves _ServerURL as it is, so proxies created afterwards
            // combine the new binding with the old URL. ChangeServerURLAndBinding changes the two
            // together.
            set { _Binding = value; }
        }

        /// <summary>
        /// This method returns the current status value for the server.
        /// It is thread-safe.
        /// WARNING: this property does not access the server but get values from a locally cached collection
        /// </summary>
        /// <param name="Status">Status value</param>
        /// <returns>Current status value for the server</returns>
        public object this[ServerParameter Status]
        {
            // Reads only the cached dictionary and never contacts the server. A missing parameter
            // and a parameter stored with a null value both return null.
            get
            {
                object statusValue;
                if (this._Statuses.TryGetValue(Status, out statusValue))
                    return statusValue;
                else
                    return null;
            }
        }
       
        /// <summary>
        /// Returns true if the status collection is empty
        /// </summary>
        public bool StatusesAreEmpty
        {
            // True before the first successful refresh, and after any refresh whose
            // GetGeneralStatus(int) returned an empty dictionary. That happens when there is no
            // manager, the server is not running, or the server answers with an ErrorResponse.
            get { return this._Statuses.Count == 0 ? true : false; }
        }

        /// <summary>
        /// Returns true if the last connection is sucessful.
        /// Thsi flag is set to false ifn any errors are found.
        /// It can be used to determine if server server in Bad_Comm quality.
        /// </summary> 
        public bool IsLastConnectionSuccessful
        {
            // The field is volatile, so a thread reading this property sees the latest write made
            // by refresh or request methods on other threads. Many methods here set it, each with
            // its own rules for success and failure.
            get
            {
                return _IsLastConnectionSuccessful;
            }
        }

        /// <summary>
        /// Returns the last dateTime the server responded to a request for status.
        /// If the data recptions failes this dateTime is not update.
        /// </summary> 
        public DateTime LastGoodServerConnection
        {
            // DateTime.MinValue until the first successful CheckServerConnection, which is the
            // only method that updates it, and then a UTC timestamp taken from DateTime.UtcNow.
            get
            {
                return _LastGoodConnection;
            }
        }

        public string VirtualName
        {
            // Prefers the virtual name from the last status refresh and falls back to the
            // _PhysicalName field. A stored value that is not a string makes the cast throw.
            get
            {
                object virtualName;
                if (TryGetStatus(ServerParameter.NODE_STATUS_VIRTUAL_NAME, out virtualName))
                    return (string)virtualName;
                else
                    return _PhysicalName;
            }
        }

        public string ComponentBeingUpgraded
        {
            // Empty string when no component is being upgraded. RefreshUpgradeStatus updates it
            // from the status proxy.
            get { return this._ComponentBeingUpgraded; }
        }

        public List<string> ComponentsUpgradeQueue
        {
            // Returns the live list reference, not a copy; it is replaced as a whole on each
            // RefreshUpgradeStatus.
            get { return this._ComponentsUpgradeQueue; }
            // Besides storing the list, this setter keeps _AreComponentsBeingUpgraded in step with
            // it and raises eNoMoreUpgradedComponents once on the change from non-empty to empty.
            // For example, with successive queues [A, B], then [], then [], the flag goes true,
            // then false with one event, then stays false with no event.
            private set
            {
                this._ComponentsUpgradeQueue = value;
                if (this._ComponentsUpgradeQueue.Count > 0)
                    this._AreComponentsBeingUpgraded = true;
                else
                {
                    // Checking the flag first means an empty queue raises the event only when the
                    // previous queue was non-empty, not on every refresh.
                    if (this._AreComponentsBeingUpgraded)
                    {
                        this._AreComponentsBeingUpgraded = false;
                        NotifyNoMoreUpgradedComponentes(_PhysicalName);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the last status has changed, that means now I am connected but a moment ago a was disconnected
        /// </summary>
        public bool IsStatusChanged
        {
            // Reading this property has a side effect: it stores the current _IsStatusValid as the
            // new snapshot. A second read right after a change therefore returns false. For
            // example, with snapshot null and valid true, the first read returns true and the
            // second returns false.
            get
            {
                if (!_LastStatus.HasValue || _LastStatus != this._IsStatusValid)
                {
                    _LastStatus = this._IsStatusValid;
                    return true;
                }
                else
                    return false;
            }
        }

        /// <summary>
        /// Returns true if the serveris in running in the local machine.
        /// </summary>
        public bool IsServerLocalHost
        {
            get
            {
                if (this.ServerURL == null)
                    return false;
                string serverurl = ServerURL.ToString().ToLowerInvariant();

                if (serverurl.Contains("localhost") || serverurl.Contains("127.0.0.1"))
                    return true;
                else
                    return false;
                
            }
        }

        /// <summary>
        /// Returns the IP or DNS name of the server machine.
        /// </summary>
        public string ServerIPOrDNSAddress
        {
            get
            {
                if (ServerURL == null)
                    return null;
                string dNSorIP = string.Empty;
                // "https" must be tested before "http", because every https URL also starts with
                // "http" and would otherwise lose only 7 characters.
                if (_ServerURL.ToString().ToLower().StartsWith("https"))
                {
                    dNSorIP = _ServerURL.ToString().ToLower().Remove(0, 8);
                } 
                else if (this._ServerURL.ToString().ToLower().StartsWith("http"))
                {
                    dNSorIP = _ServerURL.ToString().ToLower().Remove(0, 7);
                }
                else if (this._ServerURL.ToString().ToLower().StartsWith("net.pipe"))
                {
                    dNSorIP = _ServerURL.ToString().ToLower().Remove(0, 11);
                }
                
                // Debug.Assert runs only in debug builds; release builds go straight on to the
                // IndexOf search.
                System.Diagnostics.Debug.Assert(dNSorIP != string.Empty);
                System.Diagnostics.Debug.Assert(dNSorIP.Contains("fenrobex"));

                int index = dNSorIP.IndexOf("fenrobex");
                // The minus one drops the "/" in front of "fenrobex".
                dNSorIP = dNSorIP.Substring(0, index - 1);
                return dNSorIP;
            }         
        }

        /// <summary>
        /// Returns true if the _IsSecurityEnabled or _IsLoginRequired changed.
        /// this is only applicable when the server is disconnected. This is because we need a valid Security status to know if
        /// the server is security enabled or not.
        /// </summary>
        /// <returns></returns>
        public bool IsSecurityModified
        {
            get
            {
                // Reading this property updates the snapshot. When the first read, or any flip,
                // finds security disabled, it also drops the admin password and user ID, marks
                // login as required and raises eClearUserCredentials. It still returns true for a
                // flip to enabled, but clears nothing.
                if (!this._LastSecurityStatus.HasValue || _LastSecurityStatus != this.IsSecurityEnabled)
                {
                    this._LastSecurityStatus = this.IsSecurityEnabled;
                    if (!IsSecurityEnabled)
                    {
                        _AdminPassword = null;
                        _UserID = null;
                        _IsLoginRequired = true;
                        // Raised with the _PhysicalName field, while some other events in this
                        // class are raised with the PhysicalName property; for a record built from
                        // a URL only, those two values differ.
                        NotifyClearUserCredentials(_PhysicalName);
                    }
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Returns true if the user Log on status is modified
        /// </summary>
        /// <returns></returns>
        public bool IsLogInModified
        {
            get
            {
                // No HasValue check is needed here. The lifted != on two nullables treats null and
                // null as equal, so the first read reports a change only when IsLoginRequired
                // already has a value.
                if (_LastLogInStatus != this.IsLoginRequired)
                {
                    _LastLogInStatus = this.IsLoginRequired;
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Returns true if the server has the security option enable.
        /// There are some server status in the enum ServerParameters that cannot be accessed when the security is enable.
        /// In order to request a server status, the user need to have permission to execute that server.
        /// </summary>
        public bool IsSecurityEnabled
        {
            // A missing SERVER_SECURITY entry counts as enabled, so until the first successful
            // refresh every security-dependent path assumes security is on.
            get 
            {
                object isSecurityEnabled;
                if (!_Statuses.TryGetValue(ServerParameter.SERVER_SECURITY, out isSecurityEnabled))
                    return true;
                else
                    return (bool)isSecurityEnabled;
            }
        }

        /// <summary>
        /// returns the name of the Server.
        /// If the server has not been initialize then the name comes from the Physical Name.
        /// </summary>
        public string PhysicalName
        {
            // For a record built by the URL-only constructor, _PhysicalName equals
            // Globals.Default_Server, and the URL text is returned in its place. A URL matching
            // Globals.ServerHttpURL, compared case-insensitively, returns the global's own
            // spelling. A null URL also returns that global.
            get
            {
                if (_PhysicalName == Globals.Default_Server)
                {
                    if (_ServerURL != null && _ServerURL.ToString().ToUpper() == Globals.ServerHttpURL.ToUpper())
                    {
                        return Globals.ServerHttpURL;
                    }

                    if (_ServerURL == null)
                        return Globals.ServerHttpURL;

                    return _ServerURL.ToString();
                }
                else
                    return _PhysicalName;
            }
        }

        /// <summary>
        /// Returns true if the server is the server that manages the security for all.
        /// The server knows this value and trasfer this info from the server to the client.
        /// </summary>
        public bool IsPrimarySecurityServer
        {
            // Like IsSecurityEnabled, a missing PRIMARY_SECURITY_SERVER entry counts as true. The
            // getter reads only the status cache.
            get
            {
                object isSecurityEnabled;
                if (!_Statuses.TryGetValue(ServerParameter.PRIMARY_SECURITY_SERVER, out isSecurityEnabled))
                    return true;
                else
                    return (bool)isSecurityEnabled;
            }
            set { _IsPrimarySecurityServer = value; }
        }

        /// <summary>
        /// Return true if the admin loged in.
        /// It is used to determine if the user can change the server using the Config/Setup options.
        /// </summary>
        public bool IsAdminLoggedIn
        {
            get
            {
                // Only a non-empty admin password counts as an admin login; the empty string does
                // not.
                return !string.IsNullOrEmpty(_AdminPassword);
            }
        }

        /// <summary>
        /// Return true if any user loged in.
        /// It is used to determine if the user will have any kind of restriction.
        /// </summary>
        public bool? IsLoginRequired
        {
            // A stored admin password takes precedence and reports that no login is required.
            // Otherwise this returns the last value worked out by GetGeneralStatus(int),
            // AuthenticateUser, LogOut or IsSecurityModified, and null if none of them has run
            // yet.
            get
            {
                if (_AdminPassword != null)
                    return false;
                else
                    return _IsLoginRequired;
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// The string is parsed by new Uri, which throws UriFormatException for a malformed URL
        /// before any other field is set from it. The three constructors run the same
        /// initialisation; only the URL-only one also sets _PhysicalName.
        /// </summary>
        public SolsaVelServerRecord(SolsaVelDescriptor ComponentDescriptor, string Url)
            : base(ComponentDescriptor)
        {
            this._LocalComponents = new List<string>();
            this._ServerOperations = new List<ServerOperation>();
            this._ComponentsUpgradeQueue = new List<string>();
            this._ComponentBeingUpgraded = string.Empty;
            this._AreComponentsBeingUpgraded = false;
            this._LastGoodConnection = DateTime.MinValue;
            this._IsLastConnectionSuccessful = false;

            // Convert strings into object as soon as posible
            this._ServerURL = new Uri(Url);
            string tempUrl;
            // The URL passed back out of ExtractBindingFromUrl is not used. Only the binding is
            // kept, and only when one was found.
            FENROBEXProxyFactory.Bindings? bind = Globals.ExtractBindingFromUrl(this._ServerURL, out tempUrl);
            if (bind.HasValue)
                this._Binding = bind.Value;

            // Initialize value of the current user credentials loged in into this server.
            this._UserID = null;
            this._AdminPassword = null;

            this._LastStatus = null;
            this._LastSecurityStatus = null;
            this._LastLogInStatus = null;
            this._IsLoginRequired = null;
            // Must run in every constructor, because the indexer, IsSecurityEnabled and the other
            // status readers dereference _Statuses without a null check.
            InitializeStatusParameters();
        }

        /// <summary>
        /// Same initialisation as the string overload, minus the parsing; the Uri instance is
        /// stored as given.
        /// </summary>
        public SolsaVelServerRecord(SolsaVelDescriptor ComponentDescriptor, Uri Url)
            : base(ComponentDescriptor)
        {
            this._LocalComponents = new List<string>();
            this._ServerOperations = new List<ServerOperation>();
            this._ComponentsUpgradeQueue = new List<string>();
            this._ComponentBeingUpgraded = string.Empty;
            this._AreComponentsBeingUpgraded = false;
            this._LastGoodConnection = DateTime.MinValue;
            this._IsLastConnectionSuccessful = false;

            // Convert strings into object as soon as posible
            this._ServerURL = Url;
            string tempUrl;
            FENROBEXProxyFactory.Bindings? bind = Globals.ExtractBindingFromUrl(Url, out tempUrl);
            if (bind.HasValue)
                this._Binding = bind.Value;

            // Initialize value of the current user credentials loged in into this server.
            this._UserID = null;
            this._AdminPassword = null;

            this._LastStatus = null;
            this._LastSecurityStatus = null;
            this._LastLogInStatus = null;
            this._IsLoginRequired = null;
            InitializeStatusParameters();
        }

        /// <summary>
        /// Used when only a URL is known. _PhysicalName is set to Globals.Default_Server, which
        /// makes PhysicalName report the URL instead.
        /// </summary>
        public SolsaVelServerRecord(Uri url)
            : base(url)
        {
            this._PhysicalName = Globals.Default_Server;
            this._LocalComponents = new List<string>();
            this._ServerOperations = new List<ServerOperation>();
            this._ComponentsUpgradeQueue = new List<string>();
            this._ComponentBeingUpgraded = string.Empty;
            this._AreComponentsBeingUpgraded = false;
            this._LastGoodConnection = DateTime.MinValue;
            this._IsLastConnectionSuccessful = false;

            // Convert strings into object as soon as posible
            this._ServerURL = url;
            string tempUrl;
            FENROBEXProxyFactory.Bindings? bind = Globals.ExtractBindingFromUrl(url, out tempUrl);
            if (bind.HasValue)
                this._Binding = bind.Value;

            // Initialize value of the current user credentials loged in into this server.
            this._UserID = null;
            this._AdminPassword = null;

            this._LastStatus = null;
            this._LastSecurityStatus = null;
            this._LastLogInStatus = null;
            this._IsLoginRequired = null;
            InitializeStatusParameters();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Gets SERVER_OPERATIONS through GetServerParameter and casts the stored value. Every
        /// exception is swallowed, including the communication and server errors that
        /// GetServerParameter rethrows and a failed cast, so callers see only an empty list.
        /// Operations then retries on its next read.
        /// </summary>
        private List<ServerOperation> GetServerOperations()
        {
            try
            {
                Dictionary<ServerParameter, object> operations = this.GetServerParameter(ServerParameter.SERVER_OPERATIONS, 15);
                object opers;
                if (operations.TryGetValue(ServerParameter.SERVER_OPERATIONS, out opers))
                {
                    // The value stored under this key must be a List<ServerOperation>; any other
                    // type throws here, and the catch below turns that into an empty list.
                    return (List<ServerOperation>)opers;
                }
                return new List<ServerOperation>();
            }
            catch 
            {
            }
            return new List<ServerOperation>();          
        }

        /// <summary>
        /// Null or empty names and names already present are ignored, so repeated registration of
        /// the same component is harmless.
        /// </summary>
        public void AddComponent(string physicalName)
        {
            if (string.IsNullOrEmpty(physicalName))
                return;

            lock (_ComponentLock)
            {
                // The duplicate check and the add happen under one lock, so two threads adding the
                // same name cannot both insert it.
                if (_LocalComponents.Contains(physicalName))
                    return;
                _LocalComponents.Add(physicalName);
            }
        }

        /// <summary>
        /// Empties the list in place under the lock; copies handed out earlier by LocalComponents
        /// are not affected.
        /// </summary>
        public void ClearComponents()
        {
            lock (_ComponentLock)
            {
                _LocalComponents.Clear();
            }
        }

        /// <summary>
        /// A null, empty or unknown name is a silent no-op.
        /// </summary>
        public void RemoveComponent(string physicalName)
        {
            if (String.IsNullOrEmpty(physicalName))
                return;

            lock (_ComponentLock)
            {
                if (_LocalComponents.Contains(physicalName))
                {
                    _LocalComponents.Remove(physicalName);
                    return;
                }
            }
        }

        /// <summary>
        /// Local login state is cleared only after the server's LogOut call returns. If the proxy
        /// call throws, the user ID, admin password and credentials are all kept and the method
        /// returns false.
        /// </summary>
        public bool LogOut(string username)
        {
            bool result = true;
            try
            {
                using (FENROBEXServerProxy _Proxy = (FENROBEXServerProxy)GetProxy())
                {
                    _Proxy.LogOut(username);
                } 
                // Clearing the admin password makes IsLoginRequired fall back to _IsLoginRequired,
                // which is set to true two lines below.
                _AdminPassword = null;
                _UserID = null;
                _LoggedInUserCredentials = null;
                _IsLoginRequired = true;
                // Raised with the PhysicalName property, which for a URL-only record is the URL
                // text.
                NotifyLoginRequired(PhysicalName);
            }
            catch
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Contacts the server only when security is enabled, login is not known to be unnecessary,
        /// and a user ID is stored. An empty list is returned in every other case, and also when
        /// the server has no active data for the user or any call fails.
        /// </summary>
        public System.Collections.Generic.List<string> GetAuthorizedComponents()
        {
            if (IsSecurityEnabled && (this.IsLoginRequired == null || this.IsLoginRequired == true)) // == true for clarity
            {
                UserData userData = null;
                if (!_UserID.HasValue)
                    return new List<string>();
                try
                {
                    using (FENROBEXServerProxy _Proxy = (FENROBEXServerProxy)GetProxy())
                    {
                        userData = _Proxy.GetActiveUserData(_UserID.Value);
                    } 
                    if (userData == null)
                        return new List<string>();
                    else
                    {
                        // The result is the list of keys of the user's AuthorizedComponents
                        // dictionary, in the dictionary's enumeration order.
                        IEnumerable<System.String> authorizedComp = userData.AuthorizedComponents.Keys;
                        List<string> authorizedComponents = new List<string>(authorizedComp);
                        return authorizedComponents;
                    }
                       
                }
                catch
                {
                    return new List<string>();
                }            
            }
            return new List<string>();
        }

        /// <summary>
        /// Returns null at once when no user ID is stored. GetProxy runs outside the try, so an
        /// exception while building the proxy propagates to the caller; errors from the remote
        /// calls return null.
        /// </summary>
        public UserData GetUserLoggedInData()
        {
            if (!_UserID.HasValue)
                return null;
            using (FENROBEXServerProxy _proxy = (FENROBEXServerProxy)GetProxy())
            {
                try
                {
                    var userData = _proxy.GetActiveUserData(_UserID.Value);
                    // When the server has no active session data for the ID, the stored login
                    // credentials are sent to GetUser as a second lookup.
                    if (userData == null)
                        return _proxy.GetUser(_LoggedInUserCredentials);
                    return userData;
                }
                catch
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Any exception, from the user lookup, the configuration read or the authorization call,
        /// becomes AuthorizationError. The credentials sent are built with the serverPhysicalName
        /// argument, not with this record's name.
        /// </summary>
        public AuthenticationCode AuthorizeAction(string serverPhysicalName, string componentPhysicalName, ServerOperation actionID)
        {
            AuthenticationCode result = AuthenticationCode.NoError;
            try
            {
                string user;
                string pass;

                // First choice: the name and password of the user currently logged in on this
                // server.
                var userData = GetUserLoggedInData();
                if (userData != null)
                {
                    user = userData.UserName;
                    pass = userData.Password;
                }
                else
                {
                    // Second choice: credentials stored in the client configuration for the given
                    // server name.
                    FENROBEXRepository.Instance.GetUserCredentialsFromConfiguration(serverPhysicalName, out user, out pass);

                    // Set Default user from configuration
                    if (string.IsNullOrEmpty(user) ||
                           string.IsNullOrEmpty(pass))
                    {
                        userData = GetUserLoggedInData();
                    
                        if (userData != null)
                        {
                            user = userData.UserName;
                            pass = userData.Password;
                            if (userData.Type == UserTypes.SOURCE)
                                user = "admin";
                        }
                    }
                }                

                // The proxy is null-checked, so a null proxy leaves the result at NoError.
                using (FENROBEXServerProxy _proxy = (FENROBEXServerProxy)GetProxy())
                {
                    if (_proxy != null)
                    {
                        var creds = new Credentials(serverPhysicalName, user, pass);
                        result = _proxy.AuthorizeAction(creds, componentPhysicalName, actionID);
                    }
                }
            }
            catch
            {
                result = AuthenticationCode.AuthorizationError;
            }

            return result;
        }

        /// <summary>
        /// The connection flag is set to true before the call, so afterwards it records only
        /// whether this particular call threw. Any exception returns false.
        /// </summary>
        public bool CheckIfServerAndClientOnSameMachine(List<System.Net.IPAddress> clientAddresses)
        {            
            try
            {
                _IsLastConnectionSuccessful = true;
                using (var _Proxy = new FENROBEXServerProxy(this._ServerURL, this._Binding, Globals.SecurityMode, Globals.IgnoreSSLErrors))
                {
                    _Proxy.eSslPolicyErrors +=
                        new FENROBEXServerProxy.NotifySslPolicyErrorsHandler(Proxy_eSslPolicyErrors);
                    // The proxy's result is returned directly, and the using block disposes the
                    // proxy on the way out.
                    return _Proxy.CheckIfServerAndClientOnSameMachine(clientAddresses);
                }
            }
            catch
            {
                Globals.Log.Report(LogType.REPOSITORY, "An error occurred while trying to check if client and server " + this._PhysicalName + " on the same machine.", "system");
                _IsLastConnectionSuccessful = false;
                return false;
            }
        }

        /// <summary>
        /// Uses the cached components proxy instead of a fresh one. The current user ID is sent, or
        /// 0 when no user is logged in. On an exception the cache is dropped, the error is logged
        /// and the connection flag is cleared.
        /// </summary>
        public List<SolsaVelDescriptor> GetLocalComponents(out Dictionary<string, string> parentComponents)
        {
            // Assigned first so the out argument is always defined even if the proxy cannot be
            // obtained; a successful call replaces it with the server's dictionary.
            parentComponents = new Dictionary<string, string>();
            try
            {
                _IsLastConnectionSuccessful = true;
                this._ComponentsProxyCache = (FENROBEXServerProxy)GetComponentsProxy();
                _ComponentsProxyCache.eSslPolicyErrors +=
                    new FENROBEXServerProxy.NotifySslPolicyErrorsHandler(Proxy_eSslPolicyErrors);

                if (_UserID.HasValue)
                    return this._ComponentsProxyCache.GetLocalComponents(_UserID.Value, out parentComponents);
                else
                    return this._ComponentsProxyCache.GetLocalComponents(0, out parentComponents);
            }
            catch (Exception e)
            {
                // Two log entries are written: a general one, and one with the exception message.
                Globals.Log.Report(LogType.REPOSITORY,
                    "An error occurred while trying to retrieve available local components of server " +
                    this._PhysicalName, "system");
                Globals.Log.Report(LogType.REPOSITORY,
                    "The following exception occurred while trying to retrieve local components of server " +
                    this._PhysicalName + ": " + e.Message, "system");
                _IsLastConnectionSuccessful = false;
                // Set to null without Dispose, so the next call to GetComponentsProxy builds a new
                // proxy.
                _ComponentsProxyCache = null;
                if (_Binding == FENROBEXProxyFactory.Bindings.NamedPipes)
                {
                    return GetLocalComponents(out parentComponents);
                }
                else
                {
                    return null;
                }
            }
            catch
            {
                Globals.Log.Report(LogType.REPOSITORY,
                    "An error occurred while trying to retrieve available local components of server " +
                    this._PhysicalName, "system");
                _IsLastConnectionSuccessful = false;
                _ComponentsProxyCache = null;
                return null;
            }           
        }

        /// <summary>
        /// Método para obtener el virtual Name a partir del physical name
        /// </summary>
        /// <param name="physicalName"></param>
        /// <returns></returns>
        public string GetComponentVirtualName(string physicalName)
        {
            // Null or empty input returns null without contacting the server, while a failed call
            // returns an empty string, so callers can tell the two apart.
            if (string.IsNullOrEmpty(physicalName))
                return null;

            try
            {
                // A fresh proxy per call, disposed by the using block. A successful call does not
                // set the connection flag; only the failures below change it.
                using (var _Proxy = new FENROBEXServerProxy(this._ServerURL, this._Binding, Globals.SecurityMode, Globals.IgnoreSSLErrors))
                {
                    _Proxy.eSslPolicyErrors +=
                        new FENROBEXServerProxy.NotifySslPolicyErrorsHandler(Proxy_eSslPolicyErrors);
                    string componentName = _Proxy.GetComponentName(physicalName);
                    return componentName;
                }
            }
            catch (FENROBEX.Server.Common.CommunicationException)
            {
                Globals.Log.Report(LogType.REPOSITORY,
                    "A server communication error occurred while trying to get component virtual name.", "system");
                _IsLastConnectionSuccessful = false;
            }
            catch (FENROBEX.Server.Common.ServerException)
            {
                Globals.Log.Report(LogType.REPOSITORY,
                    "A server error occurred while trying to get component virtual name.", "system");
                _IsLastConnectionSuccessful = false;
            }
            // Reached only after a CommunicationException or ServerException; any other exception
            // type propagates to the caller.
            return string.Empty;
        }

        /// <summary>
        /// Asks this server's manager, not the server itself, to search for devices. The manager is
        /// looked up first by physical name and then by URL text. No manager gives an empty list,
        /// and any exception gives null and clears the connection flag.
        /// </summary>
        public List<DeviceInfo> FindDevices(TimeSpan Timeout)
        {
            try
            {
                List<DeviceInfo> devicesInfo;
                SolsaVelManagerRecord manager = null;

                // Get the manager that is connected to this component.
                manager = FENROBEXRepository.Instance.GetManager(this.PhysicalName);
                if (manager == null)
                {
                    // Try to get the manager using the URL.
                    manager = FENROBEXRepository.Instance.GetManager(this.ServerURL.ToString());
                    // Both lookups failed, so there is no manager to ask and an empty list is
                    // returned.
                    if (manager == null)
                        return new List<DeviceInfo>();
                }

                // The proxy is built from the manager's own URL and binding, not from this
                // server's.
                using (var _Proxy = new FENROBEXManagerProxy(manager.ManagerURL, manager.Binding,
                    Globals.SecurityMode, Globals.IgnoreSSLErrors))
                {
                    _Proxy.eSslPolicyErrors +=
                        new FENROBEXManagerProxy.NotifySslPolicyErrors__delegate(Proxy_eSslPolicyErrors);
                    devicesInfo = _Proxy.FindDevices(TimeSpan.FromSeconds(5));
                    return devicesInfo;
                }
            }
            catch
            {
                Globals.Log.Report(LogType.REPOSITORY, "Error while searching for available devices.", "system");
                _IsLastConnectionSuccessful = false;
                return null;
            }
        }

        /// <summary>
        /// The passed eventRequest is the object sent to the server. A CommunicationException
        /// clears the connection flag, while a ServerException leaves it alone, because the server
        /// did answer; both return an empty list.
        /// </summary>
        public List<FENROBEX.Server.Common.Data.Event.EventBase> GetEvents(EventRequest eventRequest)
        {
            try
            {
                string userName, password;
                FENROBEXRepository.Instance.GetUserCredentialsForServer(this.PhysicalName, out userName, out password);

                EventRequest request = new EventRequest(Guid.Empty);
                request.UserName = userName;
                request.Password = password;

                using (var _Proxy = new FENROBEXServerProxy(this._ServerURL, this._Binding, Globals.SecurityMode, Globals.IgnoreSSLErrors))
                {
                    _Proxy.eSslPolicyErrors +=
                        new FENROBEXServerProxy.NotifySslPolicyErrorsHandler(Proxy_eSslPolicyErrors);
                    List<FENROBEX.Server.Common.Data.Event.EventBase> events = _Proxy.GetEvents(eventRequest);
                    // Set only after the events arrive, so a failed call never marks the
                    // connection as good.
                    _IsLastConnectionSuccessful = true;
                    return events;
                }
            }
            catch (FENROBEX.Server.Common.CommunicationException)
            {
                // Communication failures mark the connection bad because the server could not be
                // reached.
                Globals.Log.Report(LogType.REPOSITORY,
                    "A server communication error occurred while trying to retrieve available events of site " + this._PhysicalName, "system");
                _IsLastConnectionSuccessful = false;
                return new List<FENROBEX.Server.Common.Data.Event.EventBase>();
            }
            catch (FENROBEX.Server.Common.ServerException)
            {
                // A ServerException means the server answered with an error, so the connection
                // flag is left as it was.
                Globals.Log.Report(LogType.REPOSITORY,
                    "A server error occurred while trying to retrieve available events of site " + this._PhysicalName, "system");
                return new List<FENROBEX.Server.Common.Data.Event.EventBase>();
            }
        }

        /// <summary>
        /// The same flow as GetEvents, asking for one component's events; here credentials are
        /// looked up under the component's physical name rather than the server's.
        /// </summary>
        public List<FENROBEX.Server.Common.Data.Event.EventBase> GetComponentEvents(string PhysicalName, EventRequest eventRequest)
        {
            try
            {
                string userName, password;
                FENROBEXRepository.Instance.GetUserCredentialsForServer(PhysicalName, out userName, out password);

                EventRequest request = new EventRequest(Guid.Empty);
                request.UserName = userName;
                request.Password = password;

                using (var _Proxy = new FENROBEXServerProxy(this._ServerURL, this._Binding, Globals.SecurityMode, Globals.IgnoreSSLErrors))
                {
                    _Proxy.eSslPolicyErrors +=
                        new FENROBEXServerProxy.NotifySslPolicyErrorsHandler(Proxy_eSslPolicyErrors);
                    List<FENROBEX.Server.Common.Data.Event.EventBase> events = _Proxy.GetComponentEvents(PhysicalName, eventRequest);
                    _IsLastConnectionSuccessful = true;
                    return events;
                }
            }
            catch (FENROBEX.Server.Common.CommunicationException)
            {
                Globals.Log.Report(LogType.REPOSITORY,
                    "A server communication error occurred while trying to retrieve available events for component " + PhysicalName, "system");
                _IsLastConnectionSuccessful = false;
                return new List<FENROBEX.Server.Common.Data.Event.EventBase>();
            }
            catch (FENROBEX.Server.Common.ServerException)
            {
                Globals.Log.Report(LogType.REPOSITORY,
                    "A server  error occurred while trying to retrieve available events for component " + PhysicalName, "system");
                return new List<FENROBEX.Server.Common.Data.Event.EventBase>();
            }
        }

        /// <summary>
        /// this method sends a message trough the "main" pipe to see if the server is responding.
        /// this is the default mothod that is call to determine if the server is connected.
        /// </summary>
        /// <returns>False is would be my last response  due to a connection issue.</returns>
        public bool CheckServerConnection()
        {			
            // The only method that updates _LastGoodConnection. Communication and server errors
            // clear the flag and return false; other exception types propagate without changing
            // it.
            try
            {
                using (var _Proxy = new FENROBEXServerProxy(this._ServerURL, this._Binding, Globals.SecurityMode, Globals.IgnoreSSLErrors))
                {
                    _Proxy.eSslPolicyErrors +=
                        new FENROBEXServerProxy.NotifySslPolicyErrorsHandler(Proxy_eSslPolicyErrors);
                    // A ping that returns without throwing counts as proof that the server is
                    // reachable.
                    _Proxy.Ping();
                    this._IsLastConnectionSuccessful = true;
                    // Stored in UTC; LastGoodServerConnection returns it as it is.
                    this._LastGoodConnection = DateTime.UtcNow;
                }
            }
            catch (FENROBEX.Server.Common.CommunicationException)
            {
                Globals.Log.Report(LogType.REPOSITORY,
                    "A server communication error occurred while trying to check if server is connected.", "system");
                this._IsLastConnectionSuccessful = false;
            }
            catch (FENROBEX.Server.Common.ServerException)
            {
                Globals.Log.Report(LogType.REPOSITORY, "A server error occurred while trying to check if server is connected.", "system");
                this._IsLastConnectionSuccessful = false;
            }            
            // Returns the shared flag, which by now holds the outcome of this ping.
            return this._IsLastConnectionSuccessful;
        }

        /// <summary>
        /// this method sends a message trough the "main" pipe to see if the server is responding.
        /// this is the default mothod that is call to determine if the server is connected.
        /// </summary>
        /// <returns>False is would be my last response  due to a connection issue.</returns>
        public bool CheckConnectionToRemoteServer(string url)
        { 
			// Checks an arbitrary URL and touches none of this record's connection state. It
			// returns false when no binding can be taken from the URL, and also on communication
			// or server errors. A malformed URL makes new Uri throw UriFormatException, which is
			// not caught here.
			bool result = false;
            try
            {
                Uri URL = new Uri(url);
                string tempUrl;
                FENROBEXProxyFactory.Bindings? bind = Globals.ExtractBindingFromUrl(URL, out tempUrl);
                if (bind.HasValue)
                {
                    // The ignore-SSL-errors argument is false here, while most calls in this class
                    // pass Globals.IgnoreSSLErrors.
                    using (var _Proxy = new FENROBEXServerProxy(URL, bind.Value, Globals.SecurityMode, false))
                    {
                        _Proxy.eSslPolicyErrors +=
                            new FENROBEXServerProxy.NotifySslPolicyErrorsHandler(Proxy_eSslPolicyErrors);
                        _Proxy.Ping();
                        result = true;
                    }
                }
            }
            catch (FENROBEX.Server.Common.CommunicationException)
            {
                Globals.Log.Report(LogType.REPOSITORY, "A server communication error occurred while trying to check if server at address " + url +" is connected.", "system");
            }
            catch (FENROBEX.Server.Common.ServerException)
            {
                Globals.Log.Report(LogType.REPOSITORY,  "A server error occurred while trying to check if server is connected at address " + url +" is connected.", "system");
            }
			// True only if the ping returned.
			return result;
        }

        /// <summary>
        /// Remove the server or child component specified by Physical Name
        /// </summary>
        /// <param name="PhysicalName"></param>
        /// <returns></returns>
        public bool RemoveComponent(string PhysicalName, bool DeleteDatabase,
        bool DeleteBaseDirectory)
        {
            // Asks the server to remove a child component, optionally deleting its database and
            // base directory. True means the call returned. Communication errors clear the
            // connection flag; server errors leave it.
            try
            {
                using (var _Proxy = new FENROBEXServerProxy(this._ServerURL, this._Binding, Globals.SecurityMode, Globals.IgnoreSSLErrors))
                {
                    _Proxy.eSslPolicyErrors +=
                        new FENROBEXServerProxy.NotifySslPolicyErrorsHandler(Proxy_eSslPolicyErrors);
                    _Proxy.RemoveComponent(PhysicalName, DeleteDatabase, DeleteBaseDirectory);
                    // Marked good only after the remote removal has returned.
                    this._IsLastConnectionSuccessful = true;
                    Globals.Log.Report(LogType.FILE,
                        "Deleted component " + PhysicalName + " from server " + this._PhysicalName, "system");
                    return true;
                }
            }
            catch (FENROBEX.Server.Common.CommunicationException)
            {
                Globals.Log.Report(LogType.REPOSITORY,
                    "A server communication error occurred while trying to remove component " + PhysicalName, "system");
                this._IsLastConnectionSuccessful = false;
                return false;
            }
            catch (FENROBEX.Server.Common.ServerException)
            {
                Globals.Log.Report(LogType.REPOSITORY,
                    "A server error occurred while trying to remove component " + PhysicalName, "system");
                return false;
            }
        }

        /// <summary>
        /// Update the database information for the component specified by Physical Name
        /// </summary>
        /// <param name="PhysicalName"></param>
        /// <param name="DatabaseServerName"></param>
        /// <param name="DatabaseName"></param>
        /// <param name="DataSourceType"></param>
        /// <param name="UserName"></param>
        /// <param name="Password"></param>
        /// <returns></returns>
        public bool UpdateComponentConnectionString(string PhysicalName, string DatabaseServerName,
            string DatabaseName, DataSourceType DataSourceType, string UserName, string Password)
        {
            // When the name is this server's own, the work goes to its manager record instead of
            // the server proxy. For a child component, the server updates the connection string
            // and returns a descriptor; a null descriptor raises eRemoveRepository but still
            // counts as success.
            try
            {
                using (var _Proxy = new FENROBEXServerProxy(this._ServerURL, this._Binding, Globals.SecurityMode, Globals.IgnoreSSLErrors))
                {
                    _Proxy.eSslPolicyErrors +=
                        new FENROBEXServerProxy.NotifySslPolicyErrorsHandler(Proxy_eSslPolicyErrors);
                    // Compared with the _PhysicalName field, so a URL-only record compares against
                    // Globals.Default_Server.
                    if (PhysicalName == this._PhysicalName)
                    {
                        // No manager means the server's own connection string cannot be changed,
                        // so the method returns false.
                        var serverManager = FENROBEXRepository.Instance.GetManager(this._PhysicalName);
                        if (serverManager == null)
                            return false;

                        bool result = serverManager.UpdateServerConnectionString(DatabaseServerName, DatabaseName, DataSourceType,
                            UserName, Password);
                        return result;
                    }
                    else
                    {
                        var componentDesc = _Proxy.UpdateComponentConnectionString(PhysicalName, DatabaseServerName,
                            DatabaseName, DataSourceType, UserName, Password);
                        // A null descriptor raises eRemoveRepository, so subscribers can drop this
                        // server's configuration.
                        if (componentDesc == null)
                        {
                            this.NotifyRemoveRepository();
                            return true;
                        }
                        return true;
                    }
                }
            }
            catch (FENROBEX.Server.Common.CommunicationException)
            {
                Globals.Log.Report(LogType.REPOSITORY,
                    "A server communication error occurred while trying to update component " + PhysicalName +
                    " connection string.", "system");
                return false;
            }
            catch (FENROBEX.Server.Common.ServerException)
            {
                Globals.Log.Report(LogType.REPOSITORY,
                    "A server error occurred while trying to update component " + PhysicalName + " connection string.", "system");
                return false;
            }
        }

        public bool AttachComponentToServer(string ParentPhysicalName , string ComponentPhysicalNameToAttach)
        {
            // Starts true, so a parent that is not found, or is not a site record, returns true
            // without any remote call.
            bool detached = true;
            try
            {
                SolsaVelRecord csr = null;
                if (FENROBEXRepository.Instance.TryGetComponent(this._PhysicalName, ParentPhysicalName, out csr) && csr is SolsaVelSiteRecord)
                {
                    // Invoke the server to attach the device to the site
                    // This is not done in the FENROBEXRepository or FENROBEXComponenetSiteRecord due to 
                    // the way objects work it the server and on the client
                    detached = ((SolsaVelSiteRecord)csr).DetachComponentFromSite(ComponentPhysicalNameToAttach);
                }
                return detached;
            }
            catch
            {
                Globals.Log.Report(LogType.REPOSITORY,
                    "A server communication error occurred while trying to attach component " +
                    ComponentPhysicalNameToAttach + " to server.", "system");
                return false;
            }
        }

        /// <summary>
        /// Send the Dictionary containing the data to create a component object (node, site)
        /// and add the object to the server collection.
        /// </summary>
        /// <param name="data">Dictionaru containing the data for the child.</param>
        /// <returns>True if successfull.</returns>
        public bool AddComponentToServer(Dictionary<string, string> data)
        {
            // The result becomes false only when an exception escapes. InitComponent catches its
            // own errors, so a failure there does not reach this catch.
            bool result = true;
            try
            {
                using (var _Proxy = (FENROBEXServerProxy)GetProxy())
                {
                    _Proxy.eSslPolicyErrors +=
                        new FENROBEXServerProxy.NotifySslPolicyErrorsHandler(Proxy_eSslPolicyErrors);
                    // The server builds the component from the key/value data and returns its
                    // descriptor, which is passed on to InitComponent.
                    var descriptor = _Proxy.AddComponentData(data);
                    // Runs while the outer proxy is still open; InitComponent opens a second proxy
                    // of its own.
                    InitComponent(descriptor);
                    
                }
            }
            catch 
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Not sure if this method is finally used.
        /// This method is used to initialize the compoennt.dll after it has been created.
        /// </summary>
        /// <param name="component">Component data</param>
        /// <returns></returns>
        public bool InitComponent(SolsaVelDescriptor component)
        {
            bool result = false;
            try
            {
                // Opens its own proxy so that it can also be called on its own, outside
                // AddComponentToServer.
                using (var _Proxy = (FENROBEXServerProxy)GetProxy())
                {
                    _Proxy.eSslPolicyErrors +=
                        new FENROBEXServerProxy.NotifySslPolicyErrorsHandler(Proxy_eSslPolicyErrors);
                    _Proxy.InitComponent(component);
                }
            }
            catch
            {
                Globals.Log.Report(LogType.REPOSITORY,
                    "An error occurred while trying to initialize component " + component.PhysicalName +
                    " of server " + _PhysicalName, "system");
                result = false;
            }
            return result;
        }

        public Dictionary<string, string> GetComponentData(string physicalName)
        {
            // Communication errors clear the connection flag; both communication and server errors
            // return an empty dictionary rather than null.
            try
            {
                using (var _Proxy = new FENROBEXServerProxy(this._ServerURL, this._Binding, Globals.SecurityMode, Globals.IgnoreSSLErrors))
                {
                    _Proxy.eSslPolicyErrors +=
                        new FENROBEXServerProxy.NotifySslPolicyErrorsHandler(Proxy_eSslPolicyErrors);
                    // Returned as received; a successful call does not set the connection flag.
                    Dictionary<string, string> result = _Proxy.GetComponentData(physicalName);
                    return result;
                }
            }
            catch (FENROBEX.Server.Common.CommunicationException)
            {
                Globals.Log.Report(LogType.REPOSITORY,
                    "A server communication error occurred while trying to retrieve component's data " +
                    this._PhysicalName, "system");
                this._IsLastConnectionSuccessful = false;
                return new Dictionary<string, string>();
            }
            catch (FENROBEX.Server.Common.ServerException)
            {
                Globals.Log.Report(LogType.REPOSITORY,
                    "A server error occurred while trying to retrieve component's data " + this._PhysicalName, "system");
                return new Dictionary<string, string>();
            }
        }

        /// <summary>
        /// Upgrade the database associated with the specified component
        /// </summary>
        public void UpgradeDatabase(string PhysicalName)
        {
            // Unlike most methods here, failures are not turned into a default value: any
            // exception is logged and rethrown after ClientExceptions.TranslateException.
            try
            {
                using (var _Proxy = new FENROBEXServerProxy(this._ServerURL, this._Binding, Globals.SecurityMode, Globals.IgnoreSSLErrors))
                { 
                    _Proxy.eSslPolicyErrors +=
                        new FENROBEXServerProxy.NotifySslPolicyErrorsHandler(Proxy_eSslPolicyErrors);
                    _Proxy.Upgrade(PhysicalName);
                }
            }
            catch (Exception e)
            {
                Globals.Log.Report(LogType.REPOSITORY,
                    "The following exception occurred while trying to upgrade component " + PhysicalName +
                    " database", e, "system");
                throw ClientExceptions.TranslateException(e);
            }
        }

        /// <summary>
        /// Same error contract as UpgradeDatabase, for every component of the server.
        /// </summary>
        public void UpgradeAllComponents()
        {
            try
            {
                using (var _Proxy = new FENROBEXServerProxy(this._ServerURL, this._Binding, Globals.SecurityMode, Globals.IgnoreSSLErrors))
                {
                    _Proxy.eSslPolicyErrors +=
                        new FENROBEXServerProxy.NotifySslPolicyErrorsHandler(Proxy_eSslPolicyErrors);
                    _Proxy.UpgradeAllComponents();
                }
            }
            catch (Exception e)
            {
                Globals.Log.Report(LogType.REPOSITORY,
                    "The following exception occurred while trying to upgrade all components of server " + this.PhysicalName, e, "system");
                throw ClientExceptions.TranslateException(e);
            }
        }

        /// <summary>
        /// Returns the status of the server.
        /// This methods updates the _status array and returns a reference to the array
        /// This method always communicates with the server.
        /// This method is thread safe
        /// </summary>
        /// <param name="Timeout">Timeout to wait for a reply, in milliseconds</param>
        /// <returns>A reference to the internal watch status array</returns>
        public Dictionary<ServerParameter, object> GetServerParameter(ServerParameter Param, int Timeout)
        {
            // Returns an empty dictionary without any network traffic when there is no manager or
            // the manager reports the server stopped. The Timeout argument is not passed on.
            var manager = FENROBEXRepository.Instance.GetManager(this.PhysicalName);
            if (manager == null)
                return new Dictionary<ServerParameter, object>();

            if (!manager.IsServerRunning)
                return new Dictionary<ServerParameter, object>();

            // Builds a one-parameter set, so a new request is built each time instead of using the
            // cached general status request.
            var paramList = new HashSet<ServerParameter>();
            paramList.Add(Param);

            FENROBEXRequest request = this.BuildStatusRequest(paramList);

            FENROBEXResponse response;
            try
            {
                // GetProxy subscribes the SSL handler itself, so this path adds no handler of its
                // own.
                using (var _Proxy = (FENROBEXServerProxy)GetProxy())
                {
                    response = _Proxy.FENROBEXRequest(request);                  
                }
            }
            catch (System.NullReferenceException)
            {
                // NullReferenceException and InvalidOperationException give an empty result, while
                // communication and server errors are logged and rethrown to the caller.
                return new Dictionary<ServerParameter, object>();
            }
            catch (System.InvalidOperationException)
            {
                return new Dictionary<ServerParameter, object>();
            }
            catch (FENROBEX.Server.Common.CommunicationException)
            {
                Globals.Log.Report(LogType.REPOSITORY,
                    "A communication error occurred while trying to retrieve parameter from server " + this._PhysicalName, "system");
                throw;
            }
            catch (FENROBEX.Server.Common.ServerException)
            {
                Globals.Log.Report(LogType.REPOSITORY,
                    "A server error occurred while trying to retrieve parameter from server " + this._PhysicalName, "system");
                throw;
            }

            // Only the first response item is read, matching the single RequestItem that was sent.
            if (response.ResponseItems.Count > 0)
            {
                // An error reply from the server is treated like having no data.
                if (response.ResponseItems[0].ResponseData is ErrorResponse)
                    return new Dictionary<ServerParameter, object>();

                GetParametersResponse<ServerParameter> parameterResponse = response.ResponseItems[0].ResponseData 
                    as GetParametersResponse<ServerParameter>;
                return parameterResponse.Parameters;
            }
            else
                return new Dictionary<ServerParameter, object>();
        }

        /// <summary>
        /// No try/catch: proxy and server exceptions propagate to the caller.
        /// </summary>
        public string GetRemoteFileHashByNotification(int NotificationID, string FileName)
        {
            using (var _Proxy = (FENROBEXServerProxy)GetProxy())
            {
                _Proxy.eSslPolicyErrors +=
                    new FENROBEXServerProxy.NotifySslPolicyErrorsHandler(Proxy_eSslPolicyErrors);
                string filehash = _Proxy.CheckRemoteFileHashByNotification(NotificationID, FileName);
                return filehash;
            }
        }

        /// <summary>
        /// Same shape as GetRemoteFileHashByNotification, keyed by event ID; exceptions propagate.
        /// </summary>
        public string GetRemoteFileHashByEventID(int EventID, string FileName)
        {
            using (var _Proxy = (FENROBEXServerProxy)GetProxy())
            {
                _Proxy.eSslPolicyErrors +=
                    new FENROBEXServerProxy.NotifySslPolicyErrorsHandler(Proxy_eSslPolicyErrors);
                string filehash = _Proxy.CheckRemoteFileHashByEventID(EventID, FileName);
                return filehash;
            }
        }

        /// <summary>
        /// Returns null when no proxy is available. Any exception is logged and rethrown
        /// translated. UpdateAdminPassword treats a null or empty name as a failure.
        /// </summary>
        public string GetDatabaseEngineName()
        {
            try
            {
                using (var _Proxy = (FENROBEXServerProxy)GetProxy())
                {
                    if (_Proxy == null)
                        return null;
                    string ret = _Proxy.GetDatabaseEngineName();
                    return ret;
                }
            }
            catch (Exception error)
            {
                Globals.Log.Report(LogType.REPOSITORY, "The following exception occurred while trying to retrieve database engine name.", error, "system");
                throw ClientExceptions.TranslateException(error);
            }
        }

        /// <summary>
        /// The value -1, cast to DataSourceType, marks the no-proxy case. UpdateAdminPassword
        /// checks for that value before going on.
        /// </summary>
        public DataSourceType GetDataSourceType()
        {
            try
            {
                using (var _Proxy = (FENROBEXServerProxy)GetProxy())
                {
                    if (_Proxy == null)
                        return (DataSourceType)(-1);
                    DataSourceType ret = _Proxy.GetDataSourceType();
                    return ret;
                }
            }
            catch (Exception error)
            {
                Globals.Log.Report(LogType.REPOSITORY, "The following exception occurred while trying to retrieve data source type.", error, "system");
                throw ClientExceptions.TranslateException(error);
            }

        }

        /// <summary>
        /// Retuns a collection of the non-null status values associated with the list of parameters passed
        /// This method is thread safe
        /// </summary>
        /// <param name="ParamsList"></param>
        /// <returns>The requested server status</returns>
        public Dictionary<ServerParameter, object> GetServerStatus(HashSet<ServerParameter> ParamsList)
        {
            // Reads only the cache. Parameters missing from _Statuses are left out, so the result
            // can have fewer entries than ParamsList; an entry stored with a null value is still
            // copied.
            var returnedStatus = new Dictionary<ServerParameter, object>();
            foreach (var param in ParamsList)
            {
                if (this._Statuses.ContainsKey(param))
                    returnedStatus.Add(param, this._Statuses[param]);
            }
            return returnedStatus;
        }

        /// <summary>
        /// Try to get the value associated with the status type for the current server
        /// This method is thread safe
        /// </summary>
        /// <param name="Status"></param>
        /// <param name="Value"></param>
        /// <returns></returns>
        public bool TryGetStatus(ServerParameter Status, out object Value)
        {
            // Reads the cache only; returns false for any parameter the last refresh did not
            // return.
            return _Statuses.TryGetValue(Status, out Value);
        }

        public string GetGeneralStatus()
        {
            // Three outcomes: an empty string without any network call when the last connection is
            // marked failed (the cache is cleared too), null after a communication or server
            // error, and otherwise the cached or freshly fetched status text.
            string status = String.Empty;
            try
            {
                // Check if server still invalid
                if(!_IsLastConnectionSuccessful)
                {
                    // Invalidate the cached general status
                    InvalidateGeneralStatusCache();
                    return status;
                }

                // A non-empty cached value is returned as it is, with no server call.
                status = _GeneralStatusCache;

                if (String.IsNullOrEmpty(_GeneralStatusCache))
                {
                    // Especialized Proxy to get all the server status at once
                    lock (this._GeneralStatusProxySync)
                    {
                        // A fresh proxy is used for this call rather than
                        // _GeneralStatusProxyCache, even though the status lock is held.
                        using (FENROBEXServerProxy _Proxy = new FENROBEXServerProxy(this._ServerURL, this._Binding,
                            Globals.SecurityMode, Globals.IgnoreSSLErrors))
                        {
                            // Subscribing to the event of SSL/TLS policy error
                            _Proxy.eSslPolicyErrors +=
                                new FENROBEXServerProxy.NotifySslPolicyErrorsHandler(Proxy_eSslPolicyErrors);

                            // Stored as the ToString() of the server's status value.
                            status = _Proxy.GetStatus().ToString();
                            // Cached only after a successful call, so a failure leaves the next
                            // call to try again.
                            _GeneralStatusCache = status;
                        }
                    }
                }
            }
            catch (FENROBEX.Server.Common.CommunicationException)
            {
                Globals.Log.Report(LogType.REPOSITORY,
                    "A server communication error occurred while trying to get statuses of server " + _PhysicalName, "system");
                return null;
            }
            catch (FENROBEX.Server.Common.ServerException)
            {
                Globals.Log.Report(LogType.REPOSITORY,
                    "A server error occurred while trying to get statuses of server " + _PhysicalName, "system");
                return null;
            }
            
            // Either the cached text or the value just stored.
            return status;
        }

        public void InvalidateGeneralStatusCache()
        {
            // The next GetGeneralStatus() call will then ask the server again, provided the last
            // connection is still marked successful.
            _GeneralStatusCache = null;
        }
        #region Server Status and Configuration

        /// <summary>
        /// Retrieves the server parameters specified as a request collection in ConfigParams argument
        /// This method always communicates with the server
        /// </summary>
        /// <param name="ParamsList">Dictionary of server parameters to retrieve</param>
        /// <param name="Timeout">CurrentTimeout(milliseconds) to wait for server reply</param>
        /// <returns>Dictionary of server parameters retrieved</returns>
        public Dictionary<ServerParameter, Object> GetServerConfig(List<ServerParameter> ParamsList, TimeSpan Timeout)
        {
            // Returns an empty dictionary when there is no manager, the server is stopped, or no
            // parameters are asked for. Communication errors also give an empty dictionary, while
            // server errors are rethrown. The Timeout argument is not used.
            var manager = FENROBEXRepository.Instance.GetManager(this.PhysicalName);
            if (manager == null)
                return new Dictionary<ServerParameter, object>();
            if (!manager.IsServerRunning)
                return new Dictionary<ServerParameter, object>();
            if (ParamsList.Count == 0)
                return new Dictionary<ServerParameter, object>();

            // Credentials are set both on the outer request's UserInfo and on the inner parameter
            // request.
            ServerGetParametersRequest request = new ServerGetParametersRequest(System.Guid.Empty);
            foreach (var param in ParamsList)
            {
                request.Parameters.Add(param);
            }

            // Construct the request object to send via the communication objects
            FENROBEXRequest par = new FENROBEXRequest();
            // Credentials come from the repository under PhysicalName, so for a URL-only record
            // they are looked up under the URL text.
            string userName, password;
            FENROBEXRepository.Instance.GetUserCredentialsForServer(this.PhysicalName, out userName, out password);
            par.UserInfo.UserName = userName;
            par.UserInfo.Password = password;
            request.UserName = userName;
            request.Password = password;

            var requestItem = new RequestItem();
            requestItem.RequestData = request;
            // Targets the server itself, by the PhysicalName property.
            requestItem.TargetComponents.Add(this.PhysicalName);
            par.RequestItems.Add(requestItem);


            // res will contain a collection of FENROBEXResponses from server and/or any servers its contacted
            FENROBEXResponse res = null;
            try
            {
                using (FENROBEXServerProxy _Proxy = new FENROBEXServerProxy(this._ServerURL, this._Binding,
                    Globals.SecurityMode, Globals.IgnoreSSLErrors))
                {
                    // Subscribing to the event of SSL/TLS policy error
                    _Proxy.eSslPolicyErrors +=
                        new FENROBEXServerProxy.NotifySslPolicyErrorsHandler(Proxy_eSslPolicyErrors);
                    if (_Proxy != null)
                        res = _Proxy.FENROBEXRequest(par);
                }
            }
            catch (FENROBEX.Server.Common.CommunicationException)
            {
                // A communication failure gives an empty result; unlike several other methods, it
                // does not clear _IsLastConnectionSuccessful.
                return new Dictionary<ServerParameter, object>();
            }

            catch (FENROBEX.Server.Common.ServerException)
            {
                throw;
            }

            // res can not be null, check for ResponseItems
            var retDictionary = new Dictionary<ServerParameter, object>();
            // Reached only after a successful request, so res is set here.
            if (res.ResponseItems.Count > 0)
            {
                // A reply of any other type, for example an ErrorResponse, gives an empty
                // dictionary.
                ServerGetParametersResponse parameterResponse = res.ResponseItems[0].ResponseData as ServerGetParametersResponse;
                if (parameterResponse == null)
                    return new Dictionary<ServerParameter, object>();
                retDictionary = parameterResponse.Parameters;
            }
            else
                retDictionary = new Dictionary<ServerParameter, object>();
            return retDictionary;
        }

        /// <summary>
        /// sets the specified server parameters to the values specified in the method argument
        /// </summary>
        /// <param name="ParamsList">Parameters to request from server</param>
        /// <param name="Timeout">Timeout (milliseconds) to wait for server reply</param>
        /// <returns>
        ///     FENROBEXStatus of the Parameter if successfull, or
        ///     NotAvailable status for invalid parameters
        /// </returns>
        public Dictionary<ServerParameter, object> SetServerConfig(Dictionary<ServerParameter, object> ParamsList, TimeSpan Timeout)
        {
            // Gated on the base record's IsRunning rather than on the manager lookup that the
            // sibling methods use. A stopped server gets an empty dictionary.
            if (!this.IsRunning)
                return new Dictionary<ServerParameter, object>();

            ServerSetParametersRequest request = new ServerSetParametersRequest(System.Guid.Empty);

            // Copies every key/value pair into the request; the source dictionary already
            // guarantees unique keys.
            foreach (var param in ParamsList)
            {
                request.Parameters.Add(param.Key, param.Value);
            }
            // Construct the request object to send via the communication objects
            FENROBEXRequest par = new FENROBEXRequest();
            string userName, password;
            FENROBEXRepository.Instance.GetUserCredentialsForServer(this.PhysicalName, out userName, out password);
            par.UserInfo.UserName = userName;
            par.UserInfo.Password = password;
            request.UserName = userName;
            request.Password = password;

            var requestItem = new RequestItem();
            requestItem.RequestData = request;
            requestItem.TargetComponents.Add(this.PhysicalName);
            par.RequestItems.Add(requestItem);


            // res will contain a collection of FENROBEXResponses from server and/or any servers its contacted
            FENROBEXResponse res = null;

            try
            {
                using (FENROBEXServerProxy _Proxy = new FENROBEXServerProxy(this._ServerURL, this._Binding,
                    Globals.SecurityMode, Globals.IgnoreSSLErrors))
                {
                    // Subscribing to the event of SSL/TLS policy error
                    _Proxy.eSslPolicyErrors +=
                        new FENROBEXServerProxy.NotifySslPolicyErrorsHandler(Proxy_eSslPolicyErrors);
                    res = _Proxy.FENROBEXRequest(par);
                }
            }
            catch (FENROBEX.Server.Common.CommunicationException)
            {
                // A communication failure returns an empty dictionary; a server error is rethrown
                // below.
                return new Dictionary<ServerParameter, object>();
            }

            catch (FENROBEX.Server.Common.ServerException)
            {
                throw;
            }


            // Parse the _respayload.ResponseItems[0].ResponseData;
            var retDictionary = new Dictionary<ServerParameter, object>();
            // res is null-checked here, and a reply of an unexpected type leaves the empty
            // dictionary.
            if (res != null)
            {
                if (res.ResponseItems.Count > 0)
                {
                    ServerSetParametersResponse parameterResponse = res.ResponseItems[0].ResponseData as ServerSetParametersResponse;
                    if (parameterResponse != null)
                        retDictionary = parameterResponse.Parameters;
                }
                else
                    retDictionary = new Dictionary<ServerParameter, object>();
            }
            return retDictionary;
        }

        /// <summary>
        /// gets the default values of the given configuration parameters for the current server
        /// </summary>
        /// <param name="ParamsList"></param>
        /// <param name="Timeout"></param>
        /// <returns></returns>
        public Dictionary<ServerParameter, object> GetServerDefaultConfig(List<ServerParameter> ParamsList, TimeSpan Timeout)
        {
            // Same gating and error rules as GetServerConfig, but it sends a
            // ServerGetDefaultParametersRequest so the server answers with default values instead
            // of current ones.
            var manager = FENROBEXRepository.Instance.GetManager(this.PhysicalName);
            if (manager == null)
                return new Dictionary<ServerParameter, object>();
            if (!manager.IsServerRunning)
                return new Dictionary<ServerParameter, object>();
            if (ParamsList.Count == 0)
                return new Dictionary<ServerParameter, object>();

            // Credentials are read before the request is built and applied to both levels of the
            // request below.
            string userName, password;
            FENROBEXRepository.Instance.GetUserCredentialsForServer(this.PhysicalName, out userName, out password);
            var request = new ServerGetDefaultParametersRequest(System.Guid.Empty);

            foreach (var param in ParamsList)
            {
                request.Parameters.Add(param);
            }

            // Construct the request object to send via the communication objects
            FENROBEXRequest par = new FENROBEXRequest();
            par.UserInfo.UserName = userName;
            par.UserInfo.Password = password;
            request.UserName = userName;
            request.Password = password;

            var requestItem = new RequestItem();
            requestItem.RequestData = request;
            requestItem.TargetComponents.Add(this.PhysicalName);
            par.RequestItems.Add(requestItem);


            // res will contain a collection of FENROBEXResponses from server and/or any servers its contacted
            FENROBEXResponse res = null;



            try
            {
                using (FENROBEXServerProxy _Proxy = new FENROBEXServerProxy(this._ServerURL, this._Binding, Globals.SecurityMode, Globals.IgnoreSSLErrors))
                {
                    // Subscribing to the event of SSL/TLS policy error
                    _Proxy.eSslPolicyErrors +=
                        new FENROBEXServerProxy.NotifySslPolicyErrorsHandler(Proxy_eSslPolicyErrors);
                    if (_Proxy != null)
                        res = _Proxy.FENROBEXRequest(par);
                }
            }
            catch (FENROBEX.Server.Common.CommunicationException)
            {
                return new Dictionary<ServerParameter, object>();
            }

            catch (FENROBEX.Server.Common.ServerException)
            {
                throw;
            }

            // Parse the _respayload.ResponseItems[0].ResponseData;
            var retDictionary = new Dictionary<ServerParameter, object>();
            if (res.ResponseItems.Count > 0)
            {
                // The reply type is not checked before its Parameters are read.
                ServerGetDefaultParametersResponse parameterResponse = res.ResponseItems[0].ResponseData as ServerGetDefaultParametersResponse;
                retDictionary = parameterResponse.Parameters;
            }
            else
                retDictionary = new Dictionary<ServerParameter, object>();
            return retDictionary;
        }

        #endregion

        /// <summary>
        /// Request an operation to the FENROBEX server.
        /// </summary>
        /// <param name="OperationType">OperationType enumaration specifying the operation to request. This enumeration is specific for each type 
        /// of server.</param>
        /// <param name="Arguments">List of arguments needed for the specific operations. Can be passed as null</param>
        /// <param name="Timeout">Timeout for the operation. If timeout expire the function will return an error</param>
        /// <returns>For ClearDataBaseLog operation it returns an OperationResponse. Next revisions wil return tipicar boolean operations.
        /// null or in case of error</returns>
        public object RequestOperation(OperationRequestType OperationType, Dictionary<string, object> Arguments, int Timeout)
        {
            // Sends one operation of the given type with its argument dictionary. It returns null
            // when there is no manager, the server is stopped, the server cannot be reached, or
            // the reply is not a ServerOperationResponse with at least one non-null result. A
            // ServerException is rethrown for the caller to handle. The Timeout argument is not
            // passed on.
            var manager = FENROBEXRepository.Instance.GetManager(this.PhysicalName);
            if (manager == null)
                return null;

            if (!manager.IsServerRunning)
                return null;


            if (!typeof(FENROBEX.Server.Common.Node.OperationRequestType).IsEnum)
                throw new InvalidOperationException("The type specified for the OperationType is not an enum");

            // Create the Operation request object
            var opReq = new ServerOperationRequest(System.Guid.Empty);
            // Exactly one operation per request, so only OperationsResults[0] is read from the
            // reply.
            opReq.Operations.Add(new OperationRequest<OperationRequestType>.Operation(OperationType, Arguments));

            // Construct the request object to send via the communication objects
            var request = new FENROBEXRequest();
            // Credentials go on both the outer request and the operation request.
            string userName, password;
            FENROBEXRepository.Instance.GetUserCredentialsForServer(this.PhysicalName, out userName, out password);
            request.UserInfo.UserName = userName;
            request.UserInfo.Password = password;
            opReq.UserName = userName;
            opReq.Password = password;

            var requestItem = new RequestItem();
            requestItem.RequestData = opReq;
            requestItem.TargetComponents.Add(this.PhysicalName);
            request.RequestItems.Add(requestItem);


            // res will contain a collection of FENROBEXResponses from server and/or any servers its contacted
            FENROBEXResponse res = null;
            try
            {
                // Uses GetProxy, which already subscribes the SSL handler.
                using (FENROBEXServerProxy _Proxy = (FENROBEXServerProxy)GetProxy())
                {
                    if (_Proxy != null)
                        res = _Proxy.FENROBEXRequest(request);
                }
            }
            catch (FENROBEX.Server.Common.CommunicationException)
            {
                // A communication failure returns null rather than the synthesized error result
                // built below.
                return null;
            }

            catch (FENROBEX.Server.Common.ServerException)
            {
                throw;
            }
            ServerOperationResponse sRes = null;
            // A reply with no items, or an ErrorResponse, is turned into a synthesized result
            // carrying "Error", which some callers compare against.
            if (res.ResponseItems.Count > 0 && !(res.ResponseItems[0].ResponseData is ErrorResponse))
                sRes = res.ResponseItems[0].ResponseData as ServerOperationResponse;
            else
            {
                // The synthesized response keeps the requested operation type, and "Error" as its
                // response value.
                sRes = new ServerOperationResponse();
                sRes.OperationsResults.Add(new OperationResponse<OperationRequestType>.Operation
                (OperationType, "Error"));
            }
            // The reply was of another response type, so the `as` cast gave null.
            if (sRes == null)
                return null;
            if (sRes.OperationsResults.Count == 0)
                return null;
            if (sRes.OperationsResults[0] == null)
                return null;
            // The operation-specific payload: callers cast it to bool, to
            // DatabaseDataStatisticBase, or compare it with "Error".
            return sRes.OperationsResults[0].Response;
        }

        /// <summary>
        /// Opens the utility port of a remote server
        /// </summary>
        /// <returns></returns>
        public bool OpenUtilityPort()
        {
            // True only if the remote call returned. Communication and server errors give false;
            // other exceptions propagate.
            try
            {
                using (var _Proxy = new FENROBEXServerProxy(this._ServerURL, this._Binding, Globals.SecurityMode, Globals.IgnoreSSLErrors))
                {
                    _Proxy.eSslPolicyErrors +=
                        new FENROBEXServerProxy.NotifySslPolicyErrorsHandler(Proxy_eSslPolicyErrors);
                    _Proxy.OpenUtilityPort();
                    return true;
                }
            }
            catch (FENROBEX.Server.Common.CommunicationException)
            {
                return false;
            }
            catch (FENROBEX.Server.Common.ServerException)
            {
                return false;
            }
        }

        /// <summary>
        /// Closes the utility port of a remote server
        /// </summary>
        /// <returns></returns>
        public bool CloseUtilityPort()
        {
            try
            {
                using (var _Proxy = new FENROBEXServerProxy(this._ServerURL, this._Binding, Globals.SecurityMode, Globals.IgnoreSSLErrors))
                {
                    _Proxy.eSslPolicyErrors +=
                        new FENROBEXServerProxy.NotifySslPolicyErrorsHandler(Proxy_eSslPolicyErrors);
                    _Proxy.CloseUtilityPort();
                    return true;
                }
            }
            catch (FENROBEX.Server.Common.CommunicationException)
            {
                return false;
            }
            catch (FENROBEX.Server.Common.ServerException)
            {
                return false;
            }
        }

        /// <summary>
        /// Checks if the utility port is open
        /// </summary>
        /// <returns></returns>
        public bool? CheckIsUtilityPortOpen()
        {
            // Three-valued: true or false from the server, and null when it could not be asked
            // because of a communication or server error.
            try
            {
                using (var _Proxy = new FENROBEXServerProxy(this._ServerURL, this._Binding, Globals.SecurityMode, Globals.IgnoreSSLErrors))
                {
                    _Proxy.eSslPolicyErrors +=
                        new FENROBEXServerProxy.NotifySslPolicyErrorsHandler(Proxy_eSslPolicyErrors);
                    return _Proxy.IsUtilityPortOpen();
                }
            }
            catch (FENROBEX.Server.Common.CommunicationException)
            {
                return null;
            }
            catch (FENROBEX.Server.Common.ServerException)
            {
                return null;
            }
        }

        /// <summary>
        /// Checks the flag of NOTIFICATION_AVAILABLE and see if the GUID has a new value
        /// when compare it with the LastNotificationGUID if there is a difference and the flag is true
        /// means new notiifications are available.
        /// </summary>
        /// <returns></returns>
        public bool IsNewNotificationsAvailable()
        {
            // Defaults to true, so a server that has not reported NOTIFICATIONS_AVAILABLE always
            // counts as having new notifications. Otherwise it compares the reported GUID with the
            // one stored by the last RefreshNotifications. For example, cached "g2" against stored
            // "g1" gives true; after a refresh stores "g2", it gives false until the server
            // reports a new GUID.
            bool result = true;
            object notificationsFlag;
            if (this._Statuses.TryGetValue(ServerParameter.NOTIFICATIONS_AVAILABLE, out notificationsFlag))
            {
                // The flag's value is a GUID string; the cast throws if another type was stored.
                var guid = (string)notificationsFlag;
                if (guid == this._LastNotificationGUID)
                    result = false;
            }
            return result;
        }

        /// <summary>
        /// Requests the notifications for the  server according to some filters options
        /// This method updates the Notifications array internal to this component
        /// Use GetNotification() to retrieve the resulting notificaiton array
        /// This method is thread safe
        /// </summary>
        /// <param name="NotificationID">Optional, ignore if null</param>
        /// <param name="Status">Optional, ignore if null</param>
        /// <param name="Type">Optional, ignore if null</param>
        /// <param name="IncludeAttachment">True update attachment info, False Does not include attachment info</param>
        public void RefreshNotifications(int? NotificationID, NotifyMessage.NotificationStatus? Status, NotifyMessage.MessageType? Type,
            bool IncludeAttachment)
        {
            // Replaces _NotificationMessages with the server's filtered list. A missing manager or
            // a stopped server returns early and leaves the previous list in place.
            // NullReferenceException and InvalidOperationException give an empty list, and every
            // other exception is logged and rethrown.
            var manager = FENROBEXRepository.Instance.GetManager(this.PhysicalName);
            if (manager == null)
                return;

            if (!manager.IsServerRunning)
                return;

            // Build the Request for the server
            FENROBEXRequest request = BuildNotificationRequest(NotificationID, Status, Type, IncludeAttachment);
            string userName, password;
            FENROBEXRepository.Instance.GetUserCredentialsForServer(this.PhysicalName, out userName, out password);
            request.UserInfo.UserName = userName;
            request.UserInfo.Password = password;

            // Create the communication objects

            FENROBEXResponse res = null;
            try
            {
                // The ignore-SSL-errors argument is false here, as in GetNotifications.
                using (FENROBEXServerProxy _Proxy = new FENROBEXServerProxy(this._ServerURL, this._Binding, Globals.SecurityMode, false))
                {
                    _Proxy.eSslPolicyErrors +=
                        new FENROBEXServerProxy.NotifySslPolicyErrorsHandler(Proxy_eSslPolicyErrors);
                    res = _Proxy.FENROBEXRequest(request);
                }
            }
            catch (System.NullReferenceException)
            {
                // These two exception types give an empty list instead of propagating.
                this._NotificationMessages = new List<NotifyMessage>();
            }
            catch (System.InvalidOperationException)
            {
                this._NotificationMessages = new List<NotifyMessage>();
            }
            catch (FENROBEX.Server.Common.CommunicationException)
            {
                Globals.Log.Report(LogType.REPOSITORY,
                    "A server communication error occurred while trying to retrieve notifications.", "system");
                throw;
            }
            catch (FENROBEX.Server.Common.ServerException)
            {
                Globals.Log.Report(LogType.REPOSITORY,
                    "A server error occurred while trying to retrieve notifications.", "system");
                throw;
            }
            catch
            {
                Globals.Log.Report(LogType.REPOSITORY,
                    "An unknown server error occurred while trying to retrieve notifications.", "system");
                // The bare catch also rethrows, so only the two exception types above are
                // absorbed.
                throw;
            }
            // notificationMessages can not be null, check for ResponseItems
            if (res != null && res.ResponseItems.Count > 0)
            {
                // An ErrorResponse first sets an empty list; the `as` cast below then returns null
                // and the method exits with that empty list.
                if (res.ResponseItems[0].ResponseData is ErrorResponse)
                    this._NotificationMessages = new List<NotifyMessage>();

                ServerGetNotificationResponse notificationResponse = res.ResponseItems[0].ResponseData as ServerGetNotificationResponse;
                if (notificationResponse == null)
                    return;
                // The server's list is stored as received, not copied.
                var notificationMessages = notificationResponse.Messages;
                Globals.Log.Report(LogType.FILE, "Received " + notificationMessages.Count +
                    " notification(s) from server " + this._PhysicalName, "system");
                // Only after this point is the new list visible through Notifications.
                this._NotificationMessages = notificationMessages;

                // Records the GUID that the cached status reports at this moment, so
                // IsNewNotificationsAvailable stays false until a later status refresh brings a
                // different GUID.
                object notificationsFlag = null;
                if (this._Statuses.TryGetValue(ServerParameter.NOTIFICATIONS_AVAILABLE, out notificationsFlag))
                {
                    this._LastNotificationGUID = (string)notificationsFlag;
                }
               
            }
            else
                this._NotificationMessages = new List<NotifyMessage>();
        }

        public List<NotifyMessage> Notifications
        {
            // Returns the live list. RefreshNotifications replaces the reference and
            // ClearLocalNotifications empties it in place.
            get { return this._NotificationMessages; }
        }

        /// <summary>
        /// This method is used by the AckNotification Devexpress.
        /// It return all the notifications even when several calls to the notification comes from several threads.
        /// If any of the new calls comes from the NotificationStatus timer then the Ack notification grid may come empty.
        /// This method guaranty that the notifications will come always.
        /// </summary>
        public List<NotifyMessage> GetAllNotifications()
        {
            // Makes three refreshes, one for each message type (ALARM, INFO, WARNING), and copies
            // each result at once, before the next refresh replaces the stored list. Exceptions
            // from RefreshNotifications propagate.
            List<NotifyMessage> notifications = new List<NotifyMessage>();

            // All three calls pass null for the ID and status, so only the type filter applies,
            // and attachments are left out.
            this.RefreshNotifications(null, null, NotifyMessage.MessageType.ALARM, false);
            notifications.AddRange(this._NotificationMessages);

            this.RefreshNotifications(null, null, NotifyMessage.MessageType.INFO, false);
            notifications.AddRange(this._NotificationMessages);

            this.RefreshNotifications(null, null, NotifyMessage.MessageType.WARNING, false);
            notifications.AddRange(this._NotificationMessages);

            return notifications;
        }

        /// <summary>
        /// Requests the notifications for the current server according to some filters options
        /// This always communicates with the server
        /// This method is thread safe
        /// </summary>
        /// <param name="Type">Optional, ignore if null</param>
        /// <param name="IncludeAttachment">True update attachment info, False Does not include attachment info</param>
        /// <returns>Notification array</returns>
        public List<NotifyMessage> GetNotifications(DateTime StartDate, DateTime EndDate,
            List<string> Components, NotifyMessage.MessageType? Type,
            bool IncludeAttachment, bool IncludeFilePath, int MaxRecords)
        {
            // Queries notifications by date range, component and type without touching
            // _NotificationMessages. Most failures return an empty list, while communication,
            // server and other unknown errors are logged and rethrown.
            var manager = FENROBEXRepository.Instance.GetManager(this.PhysicalName);
            if (manager == null)
                return new List<NotifyMessage>();

            if (!manager.IsServerRunning)
                return new List<NotifyMessage>();

            // Build the Request for the server
            FENROBEXRequest request = this.BuildNotificationRequest(StartDate, EndDate, Components, Type,
                IncludeAttachment, IncludeFilePath, MaxRecords);
            string userName, password;
            FENROBEXRepository.Instance.GetUserCredentialsForServer(this.PhysicalName, out userName, out password);
            request.UserInfo.UserName = userName;
            request.UserInfo.Password = password;


            // Create the communication objects
            FENROBEXResponse res = null;
            try
            {
                // The ignore-SSL-errors argument is false here, as in RefreshNotifications.
                using (FENROBEXServerProxy _Proxy = new FENROBEXServerProxy(this._ServerURL, this._Binding,
                    Globals.SecurityMode, false))
                {
                    _Proxy.eSslPolicyErrors +=
                        new FENROBEXServerProxy.NotifySslPolicyErrorsHandler(Proxy_eSslPolicyErrors);
                    res = _Proxy.FENROBEXRequest(request);
                }
            }
            catch (System.NullReferenceException)
            {
                // These two exception types give an empty list; every other exception is rethrown
                // after logging.
                return new List<NotifyMessage>();
            }
            catch (System.InvalidOperationException)
            {
                return new List<NotifyMessage>();
            }
            catch (FENROBEX.Server.Common.CommunicationException)
            {
                Globals.Log.Report(LogType.REPOSITORY,
                    "A server communication error occurred while trying to retrieve notifications.", "system");
                throw;
            }
            catch (FENROBEX.Server.Common.ServerException)
            {
                Globals.Log.Report(LogType.REPOSITORY,
                    "A server error occurred while trying to retrieve notifications.", "system");
                throw;
            }
            catch
            {
                Globals.Log.Report(LogType.REPOSITORY,
                    "An unknown server error occurred while trying to retrieve notifications.", "system");
                throw;
            }

            // notificationMessages can not be null, check for ResponseItems
            var notificationMessages = new List<NotifyMessage>();
            // No reply, no items, an ErrorResponse or a reply of another type each give an empty
            // list.
            if (res != null && res.ResponseItems.Count > 0)
            {
                if (res.ResponseItems[0].ResponseData is ErrorResponse)
                    return new List<NotifyMessage>();

                ServerGetNotificationResponse notificationResponse = res.ResponseItems[0].ResponseData 
                    as ServerGetNotificationResponse;
                if (notificationResponse == null)
                    return new List<NotifyMessage>();
                notificationMessages = notificationResponse.Messages;
            }
            else
                return notificationMessages;

            return notificationMessages;
        }

        /// <summary>
        /// Requests the attachments of the specified notification from the server.
        /// This always communicates with the server
        /// This method is thread safe
        /// </summary>
        /// <param name="NotificationID">Notification unique id</param>
        /// <param name="IncludeAttachment">True update attachment info, False Does not include attachment info</param>
        /// <returns>Attachment array</returns>
        public void GetNotificationAttachments(int NotificationID, bool IncludeAttachment, bool IncludePath,
            out ICollection<Attachment> Attachments)
        {
           // Build the Request for the server
            Attachments = new List<Attachment>();

			// Attachments starts as an empty list, so it is non-null when the proxy call throws
			// before assigning it. Communication and server errors are logged and swallowed; other
			// exceptions propagate.
			try
			{
            using (FENROBEXServerProxy _Proxy = (FENROBEXServerProxy)this.GetProxy())
            {
                // The proxy writes the out parameter directly into the caller's Attachments.
                _Proxy.GetNotificationAttachments(NotificationID, IncludeAttachment, IncludePath, out Attachments);
            }
			}
            catch (FENROBEX.Server.Common.CommunicationException)
            {
				Globals.Log.Report(LogType.REPOSITORY, "A server communication error occurred while trying to receive message Recipients and Attachments", "system");
				return;
            }
            catch (FENROBEX.Server.Common.ServerException)
            {
				Globals.Log.Report(LogType.REPOSITORY, "A server error occurred while trying to receive message Recipients and Attachments", "system");
				return;		
            }

        }       

        /// <summary>
        /// This method communicates with the server and acknowledge the specified notification
        /// This is a syncronous operation
        /// This method is thread safe
        /// </summary>
        /// <param name="NotificationID">Notification unique id</param>
        /// <param name="RecipientID">Recipient that acknowledges the notification</param>
        /// <param name="TimeOfAck">Time of the acknowledge</param>
        /// <returns>True if acknoledgment was succesfull, false otherwise</returns>
        public bool UpdateRecipientAck(int NotificationID, int RecipientID, DateTime TimeOfAck)
        {
            // Sent as an ACKNOWLEDGE_NOTIFICATION operation through RequestOperation. False when
            // there is no manager, the server is stopped, the result is the "Error" literal, or a
            // communication or server error is caught; any other result, including null, counts as
            // success.
            var manager = FENROBEXRepository.Instance.GetManager(this.PhysicalName);
            if (manager == null)
                return false;

            if (!manager.IsServerRunning)
                return false;
            try
            {
                // Creating the parameters of the operation and adding them
                var parameters = new Dictionary<string, object>();
                // The key names in this dictionary are the argument names of the operation
                // request.
                parameters.Add("NotificationID", NotificationID);
                // This is changed to recipiend ID due to a change in the data architecture
                parameters.Add("RecipientID", RecipientID);
                parameters.Add("TimeOfAck", TimeOfAck);

                // Requesting the operation fom the server
                object opResult = this.RequestOperation(
                    OperationRequestType.ACKNOWLEDGE_NOTIFICATION, parameters, 120);
                // A reference comparison with the "Error" string literal, the same literal
                // RequestOperation uses for a synthesized error result.
                if (opResult == (object)"Error")
                    return false;
                else
                    return true;
            }
            catch (FENROBEX.Server.Common.CommunicationException)
            {
                Globals.Log.Report(LogType.REPOSITORY, "A server communication error occurred while trying to acknowledge notification.", "system");
                return false;
            }
            catch (FENROBEX.Server.Common.ServerException)
            {
                Globals.Log.Report(LogType.REPOSITORY,
                    "A server error occurred while trying to acknowledge notification.", "system");
                return false;
            }
        }

        /// <summary>
        /// Returns the boolean false on the gates and on caught errors; otherwise it returns
        /// whatever RequestOperation produced, which can be null or the "Error" string, so callers
        /// must check the type.
        /// </summary>
        public object DisableNotification(NotifyMessage notification)
        {
            var manager = FENROBEXRepository.Instance.GetManager(this.PhysicalName);
            if (manager == null)
                return false;

            if (!manager.IsServerRunning)
                return false;
            try
            {
                // Creating the parameters of the operation and adding them
                var parameters = new Dictionary<string, object>();
                parameters.Add("Notification", notification);

                // Requesting the operation fom the server
                object opResult = this.RequestOperation(OperationRequestType.DisableNotification,
                    parameters, 120);
                // Passed back unchanged; nothing in this method interprets it.
                return opResult;
            }
            catch (FENROBEX.Server.Common.CommunicationException)
            {
                Globals.Log.Report(LogType.REPOSITORY,
                    "A server communication error occurred while trying to disable selected notifications", "system");
                return false;
            }
            catch (FENROBEX.Server.Common.ServerException)
            {
                Globals.Log.Report(LogType.REPOSITORY,
                    "A server error occurred while trying to disable selected notifications", "system");
                return false;
            }

        }

        public void ClearLocalNotifications()
        {
            // Clears in place, so a list reference obtained earlier from Notifications becomes
            // empty as well.
            this._NotificationMessages.Clear();
        }

        /// <summary>
        /// Gets the log records filtered by the parameters noted.
        /// One of the parameters to pass into this function is a `LogRecordRequest` derived type object, 
        /// an object that the current server implementation will be able to identify (and therefore forward it to the 
        /// right ( Server, Site, or Component) which the client will also associate with the parent component in the ServiceObject.
        /// It is important to note that the Client must explicitly specify the type of object in ParentComponent argument.
        /// </summary>
        /// <returns></returns>
        public List<LogRecord> GetLogRecords(SolsaVelRecord ParentComponent, List<string> Components, DateTime? Start, DateTime? End,
            int? MaxResults, LogType MinimumSeverity, List<string> Keywords)
        {
            // Guarded three times before any request is built: the manager must exist, the server
            // must be running, and a ping through the cached proxy must succeed. Each failed guard
            // returns an empty list.
            var manager = FENROBEXRepository.Instance.GetManager(this.PhysicalName);
            if (manager == null)
                return new List<LogRecord>();

            if (!manager.IsServerRunning)
                return new List<LogRecord>();

            // The ping also updates _IsLastConnectionSuccessful as a side effect.
            if (!CheckServerConnectionWithCachedProxy())
                return new List<LogRecord>();

            // Build the request object to send via the communication objects
            FENROBEXRequest request = this.BuildLogRequest(ParentComponent, Components, Start, End, MaxResults, MinimumSeverity, Keywords);
            // BuildLogRequest already sets these credentials; this sets the same values again on
            // the envelope.
            string userName, password;
            FENROBEXRepository.Instance.GetUserCredentialsForServer(this.PhysicalName, out userName, out password);
            request.UserInfo.UserName = userName;
            request.UserInfo.Password = password;

            FENROBEXResponse response = null;
            try
            {
                // A null proxy gives an empty response object, which then takes the empty-items
                // branch below.
                using (FENROBEXServerProxy _Proxy = (FENROBEXServerProxy)this.GetProxy())
                {
                    if (_Proxy != null)
                        response = _Proxy.FENROBEXRequest(request);
                    else
                        response = new FENROBEXResponse();
                }
            }
            catch (System.NullReferenceException)
            {
                // NullReferenceException and InvalidOperationException give an empty list; every
                // other exception is logged and rethrown.
                return new List<LogRecord>();
            }

            catch (System.InvalidOperationException)
            {
                return new List<LogRecord>();
            }

            catch (FENROBEX.Server.Common.CommunicationException)
            {
                Globals.Log.Report(LogType.REPOSITORY, "A server communication error occurred while trying to retrieve log records.", "system");
                throw;
            }

            catch (FENROBEX.Server.Common.ServerException)
            {
                Globals.Log.Report(LogType.REPOSITORY, "A server error occurred while trying to retrieve log records.", "system");
                throw;
            }
            catch
            {
                Globals.Log.Report(LogType.REPOSITORY, "An unknown server error occurred while trying to retrieve log records.", "system");
                throw;
            }


            // Logrecords can be null, check for ResponseItems
            List<LogRecord> logRecords = null;

            // An ErrorResponse or a missing item gives an empty list; otherwise the server's list
            // is returned, and it can be null.
            if (response.ResponseItems.Count > 0)
            {
                if (response.ResponseItems[0].ResponseData is ErrorResponse)
                    return new List<LogRecord>();
                // The reply is expected to be a ServerGetLogResponse; its type is not checked
                // before LogRecords is read.
                ServerGetLogResponse logResponse = response.ResponseItems[0].ResponseData as ServerGetLogResponse;
                logRecords = logResponse.LogRecords;
            }
            else
                return new List<LogRecord>();
            return logRecords;
        }

        /// <summary>
        /// Fetched through GetServerParameter, so its communication and server errors propagate,
        /// while a missing manager or a stopped server gives an empty list.
        /// </summary>
        public List<string> GetAllLogKeywords()
        {
            Dictionary<ServerParameter, object> parameters = GetServerParameter(ServerParameter.LOG_OTHERKEYWORDS, 
                15);
            object _Keywords;
            if (parameters.TryGetValue(ServerParameter.LOG_OTHERKEYWORDS, out _Keywords))
            {
                // The stored value must be a List<string>; any other type makes the cast throw.
                return (List<string>)_Keywords;
            }
            return new List<string>();
        }

        /// <summary>
        /// Asks for deletion through RequestOperation and discards its result. Exceptions rethrown
        /// by RequestOperation propagate to the caller.
        /// </summary>
        public void DeleteLogRecords(DateTime? Start, DateTime? End, LogType ? Type)
        {
            var manager = FENROBEXRepository.Instance.GetManager(this.PhysicalName);
            if (manager == null)
                return;

            if (!manager.IsServerRunning)
                return;

            var paramsDictionary = new Dictionary<string, object>();
            DateTime? startDateTemp = null; // if not modified, dont pass this parameter over the network as it contains a large structure
            DateTime? endDatetemp = null;
            // Local times are converted to UTC before being sent; a null bound stays null.
            if (Start.HasValue)
                startDateTemp = Globals.FromLocalTimeToUTC(Start.Value);
            if (End.HasValue)
                endDatetemp = Globals.FromLocalTimeToUTC(End.Value);

            // Every key is added even when its value is null, so the operation always receives the
            // same three entries.
            paramsDictionary.Add("StartDate", startDateTemp);
            paramsDictionary.Add("EndDate", endDatetemp);
            paramsDictionary.Add("LogType", Type);
            // The result is ignored, so the caller cannot tell success from an "Error" result.
            this.RequestOperation(OperationRequestType.DELETE_LOG_RECORDS, paramsDictionary, 120);
        }

        /// <summary>
        /// Request the server to enable or disable server security
        /// </summary>
        /// <param name="enableSecurity">False to disable, true to enable security</param>
        /// <returns></returns>
        public bool SetSecurity(bool enableSecurity)
        {
            // Sent as a SetSecurity operation. Communication and server errors give false; the
            // operation's result is cast to bool.
            var manager = FENROBEXRepository.Instance.GetManager(this.PhysicalName);
            if (manager == null)
                return false;

            if (!manager.IsServerRunning)
                return false;
            try
            {
                var parameters = new Dictionary<string, object>();
                // The single argument the operation reads.
                parameters.Add("EnableSecurity", enableSecurity);

                object opResult = this.RequestOperation(OperationRequestType.SetSecurity, parameters, 120);
                return (bool)opResult;
            }
            catch (FENROBEX.Server.Common.CommunicationException)
            {
                Globals.Log.Report(LogType.REPOSITORY, "A server communication error occurred while trying to set security.", "system");
                return false;
            }
            catch (FENROBEX.Server.Common.ServerException)
            {
                Globals.Log.Report(LogType.REPOSITORY, "A server error occurred while trying to set security", "system");
                return false;
            }
        }

        /// <summary>
        /// Any exception, whatever its cause, gives false after being logged as a communication
        /// error.
        /// </summary>
        public bool CheckPasswordSecurity(string password)
        {
            try
            {
                using (var proxy = (FENROBEXServerProxy)this.GetProxy())
                {
                    var res = proxy.CheckPasswordSecurity(password);
                    return res;
                }
            }
            catch
            {
                Globals.Log.Report(LogType.REPOSITORY, "A server communication error occurred while trying to check password strength.", "system");
                return false;
            }
        }

        /// <summary>
        /// Both the flag and the primary server's URL travel as operation arguments; the result is
        /// cast to bool.
        /// </summary>
        public bool SetAsPrimarySecurityServer(bool isPrimaryServer, Uri primaryServerURL)
        {
            var manager = FENROBEXRepository.Instance.GetManager(this.PhysicalName);
            if (manager == null)
                return false;

            if (!manager.IsServerRunning)
                return false;
            try
            {
                var parameters = new Dictionary<string, object>();
                parameters.Add("SetAsPrimarySecurityServer", isPrimaryServer);
                parameters.Add("PrimaryServerURL", primaryServerURL);

                object opResult = this.RequestOperation(OperationRequestType.SET_PRIMARY_SECURITY_SERVER,
                    parameters, 120);
                return (bool)opResult;
            }
            catch (FENROBEX.Server.Common.CommunicationException)
            {
                Globals.Log.Report(LogType.REPOSITORY,
                    "A server communication error occurred while trying to set server as primary security server.", "system");
                return false;
            }
            catch (FENROBEX.Server.Common.ServerException)
            {
                Globals.Log.Report(LogType.REPOSITORY,
                    "A server error occurred while trying to set server as primary security server.", "system");
                return false;
            }
        }

        /// <summary>
        /// Sends the user name and password to the server to see if that user is authorized or not to get log in.
        /// If the password is correct, returns a list of all authorized components to get an enumeration and a bool variable
        /// that specify if there are any component authorized of not.
        /// If security is not enable, all components will be authorized.
        /// </summary>
        /// <param name="serverPhysicalName"></param>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public AuthenticationCode AuthenticateUser(string serverPhysicalName, string username, string password)
        {
            // Validates the credentials through the server. On success it stores the user ID and
            // credentials, marks login as not required, stores the admin password when the user
            // name is "admin" (compared case-insensitively), and raises eLoggedIn. Each
            // authenticator exception maps to its own AuthenticationCode; communication and server
            // errors map to OtherLoginAttemptWrong.
            int? _userID = null;
            try
            {
                // Stays NoError when no proxy is obtained, so the success branch below still runs.
                AuthenticationCode res = AuthenticationCode.NoError;
                using (FENROBEXServerProxy _Proxy = (FENROBEXServerProxy)this.GetProxy())
                {
                    var cre = new Credentials(serverPhysicalName, username, password);
                    if (_Proxy != null)
                        res = _Proxy.ValidateUser(cre, out _userID);
                    // Local state changes only on NoError, so a failed attempt leaves any earlier
                    // login in place.
                    if (res == AuthenticationCode.NoError)
                    {
                        this._UserID = _userID;
                        _LoggedInUserCredentials = cre;
                        // This value is what IsLoginRequired reports until another refresh or
                        // logout changes it.
                        this._IsLoginRequired = false;
                        // ToLowerInvariant makes "Admin" and "ADMIN" match as well.
                        if (username.ToLowerInvariant() == "admin")
                        {
                            SetAdminPassword(password);
                        }
                        // Subscribers receive the plain user name and password given to this
                        // method.
                        NotifyLoggedIn(serverPhysicalName, username, password);
                    }
                    return res;
                }
            }
            catch (FENROBEX.Server.Common.Security.Exceptions.AuthenticatorLoginException)
            {
                // The authenticator exceptions below each return their own specific code.
                return AuthenticationCode.OtherLoginAttemptWrong;
            }
            catch (FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException)
            {
                return AuthenticationCode.AuthorizationError;
            }
            catch (FENROBEX.Server.Common.Security.Exceptions.AuthenticatorNetworkException)
            {
                return AuthenticationCode.CommunicationError;
            }
            catch (FENROBEX.Server.Common.Security.Exceptions.AuthenticatorDatabaseException)
            {
                return AuthenticationCode.DatabaseError;
            }
            catch (FENROBEX.Server.Common.Security.Exceptions.AuthenticatorUserNotExistException)
            {
                return AuthenticationCode.UserNotExist;
            }
            catch (FENROBEX.Server.Common.Security.Exceptions.AuthenticatorPasswordIncorrectException)
            {
                return AuthenticationCode.PasswordWrong;
            }
            catch (FENROBEX.Server.Common.Security.Exceptions.AuthenticatorUserDeletedException)
            {
                return AuthenticationCode.UserDeleted;
            }
            catch (FENROBEX.Server.Common.CommunicationException)
            {
                Globals.Log.Report(LogType.REPOSITORY, "A server communication error occurred while trying to receive message Recipients and Attachments", "system");
                return AuthenticationCode.OtherLoginAttemptWrong;
            }
            catch (FENROBEX.Server.Common.ServerException)
            {
                Globals.Log.Report(LogType.REPOSITORY, "A server error occurred while trying to receive message Recipients and Attachments", "system");				
                return AuthenticationCode.OtherLoginAttemptWrong;
            }
        }

        /// <summary>
        /// Read through GetServerParameter under the SERVER_SECURITY_GROUPS key; the stored value
        /// must be a Dictionary&lt;int, string&gt;.
        /// </summary>
        public Dictionary<int, string> GetUserGroups()
        {
            var manager = FENROBEXRepository.Instance.GetManager(this.PhysicalName);
            if (manager == null)
                return new Dictionary<int, string>();

            if (!manager.IsServerRunning)
                return new Dictionary<int, string>();

            Dictionary<ServerParameter, object> parameters = GetServerParameter(ServerParameter.SERVER_SECURITY_GROUPS, 
                15);
            object res;
            if (parameters.TryGetValue(ServerParameter.SERVER_SECURITY_GROUPS, out res))
            {
                return (Dictionary<int, string>)res;
            }
            return new Dictionary<int, string>();
        }

        /// <summary>
        /// Fetched as the SERVER_USERS parameter, with the same gates as GetUserGroups; the stored
        /// value must be a List&lt;UserData&gt;.
        /// </summary>
        public List<UserData> GetUsers(string serverPhysicalName, string username, string password)
        {
            var manager = FENROBEXRepository.Instance.GetManager(this.PhysicalName);
            if (manager == null)
                return new List<UserData>();

            if (!manager.IsServerRunning)
                return new List<UserData>();

            Dictionary<ServerParameter, object> parameters = this.GetServerParameter(ServerParameter.SERVER_USERS, 
                15);
            object res;
            if (parameters.TryGetValue(ServerParameter.SERVER_USERS, out res))
            {
                return (List<UserData>)res;
            }
            return new List<UserData>();
        }

        /// <summary>
        /// Same pattern as the other user-management calls: manager and running checks, a ping
        /// through the cached proxy, then one call on a fresh proxy. True means the call returned;
        /// communication and server errors are logged and give false.
        /// </summary>
        public bool AddNewUser(UserData userData)
        {
            var manager = FENROBEXRepository.Instance.GetManager(this.PhysicalName);
            if (manager == null)
                return false;

            if (!manager.IsServerRunning)
                return false;

            // The ping also refreshes _IsLastConnectionSuccessful before the actual call.
            if (!CheckServerConnectionWithCachedProxy())
                return false;
            try
            {
                using (var _proxy = (FENROBEXServerProxy)this.GetProxy())
                {
                    if (_proxy == null)
                        return false;

                    _proxy.AddUserData(userData);

                    return true;
                }
            }
            catch (CommunicationException)
            {
                string msg = String.Format("A server communication error occurred while trying to add a new user.");
                Globals.Log.Report(LogType.REPOSITORY, msg, "system");
                return false;
            }

            catch (ServerException)
            {
                string msg = String.Format("A server error occurred while trying to add a new user.");
                Globals.Log.Report(LogType.REPOSITORY, msg, "system");
                return false;
            }
        }

        /// <summary>
        /// Same gates and error handling as AddNewUser; sends a group name and description.
        /// </summary>
        public bool AddUserGroup(string userGroupName, string userGroupDesc)
        {
            var manager = FENROBEXRepository.Instance.GetManager(this.PhysicalName);
            if (manager == null)
                return false;

            if (!manager.IsServerRunning)
                return false;

            if (!CheckServerConnectionWithCachedProxy())
                return false;
            
            try
            {
                using (var _proxy = (FENROBEXServerProxy)this.GetProxy())
                {
                    if (_proxy != null)
                        _proxy.AddUserGroup(userGroupName, userGroupDesc);

                    return true;
                }
            }
            catch (CommunicationException)
            {
                string msg = String.Format("A server communication error occurred while trying to add a new UserGroup.");
                Globals.Log.Report(LogType.REPOSITORY, msg, "system");
                return false;
            }

            catch (ServerException)
            {
                string msg = String.Format("A server error occurred while trying to add a UserGroup.");
                Globals.Log.Report(LogType.REPOSITORY, msg, "system");
                return false;
            }
        }

        /// <summary>
        /// Sends the operations to allow for a group ID, after the same checks as AddNewUser.
        /// </summary>
        public bool AddAction(List<ServerOperation> actionIDs, int groupID)
        {
            var manager = FENROBEXRepository.Instance.GetManager(this.PhysicalName);
            if (manager == null)
                return false;

            if (!manager.IsServerRunning)
                return false;

            if (!CheckServerConnectionWithCachedProxy())
                return false;

            try
            {
                using (var _proxy = (FENROBEXServerProxy)this.GetProxy())
                {
                    if (_proxy == null)
                        return false;

                    _proxy.AddAction(actionIDs , groupID);

                    return true;
                }
            }
            catch (CommunicationException)
            {
                string msg = String.Format("A server communication error occurred while trying to add a new action.");
                Globals.Log.Report(LogType.REPOSITORY, msg, "system");
                return false;
            }

            catch (ServerException)
            {
                string msg = String.Format("A server error occurred while trying to add a action.");
                Globals.Log.Report(LogType.REPOSITORY, msg, "system");
                return false;
            }
        }

        /// <summary>
        /// Stores the value without validation; a null clears the admin override in IsLoginRequired
        /// and IsAdminLoggedIn.
        /// </summary>
        public void SetAdminPassword(string password)
        {
            this._AdminPassword = password;
        }

        /// <summary>
        /// Deletes the components from the user specified
        /// </summary>
        /// <param name="serverPhysicalName"></param>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="componentsToRemove"></param>
        /// <returns></returns>
        public bool DeleteUserComponents(string serverPhysicalName, string username, string password, List<string> componentsToRemove)
        {
            // Same gates as AddNewUser. The credentials sent are built from the arguments, not
            // from the logged-in user.
            var manager = FENROBEXRepository.Instance.GetManager(this.PhysicalName);
            if (manager == null)
                return false;

            if (!manager.IsServerRunning)
                return false;

            if (!CheckServerConnectionWithCachedProxy())
                return false;
            try
            {
                using (var _proxy = (FENROBEXServerProxy)this.GetProxy())
                {
                    if (_proxy == null)
                        return false;

                    var cre = new Credentials(serverPhysicalName, username, password);
                    _proxy.DeleteUserComponents(cre, componentsToRemove);
                 
                    return true;
                }
            }
            catch (CommunicationException)
            {
                string msg = String.Format("A server communication error occurred while trying to remove components of user.");
                Globals.Log.Report(LogType.REPOSITORY, msg, "system");
                return false;
            }

            catch (ServerException)
            {
                string msg = String.Format("A server error occurred while trying to remove components of user.");
                Globals.Log.Report(LogType.REPOSITORY, msg, "system");
                return false;
            }
        }

        /// <summary>
        /// Deletes the user specified
        /// </summary>
        /// <param name="serverPhysicalName"></param>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="userID"></param>
        /// <returns></returns>
        public bool DeleteUser(string serverPhysicalName, string username, string password, int userID)
        {
            // Same pattern as DeleteUserComponents; the server call made is VoidUser for the given
            // ID.
            var manager = FENROBEXRepository.Instance.GetManager(this.PhysicalName);
            if (manager == null)
                return false;

            if (!manager.IsServerRunning)
                return false;

            if (!CheckServerConnectionWithCachedProxy())
                return false;
            try
            {
                using (var _proxy = (FENROBEXServerProxy)this.GetProxy())
                {
                    if (_proxy == null)
                        return false;

                    var cre = new Credentials(serverPhysicalName, username, password);
                    _proxy.VoidUser(cre, userID);

                    return true;
                }
            }
            catch (CommunicationException)
            {
                string msg = String.Format("A server communication error occurred while trying to remove components of user.");
                Globals.Log.Report(LogType.REPOSITORY, msg, "system");
                return false;
            }

            catch (ServerException)
            {
                string msg = String.Format("A server error occurred while trying to remove components of user.");
                Globals.Log.Report(LogType.REPOSITORY, msg, "system");
                return false;
            }
        }

        /// <summary>
        /// Updates the Authorities of the User specified
        /// </summary>
        /// <param name="serverPhysicalName"></param>
        /// <param name="ModifierUserData"></param>
        /// <param name="ModifiedUserData"></param>
        /// <returns></returns>
        public bool UpdateUserData(string serverPhysicalName, 
            UserData ModifierUserData, UserData ModifiedUserData)
        {
            // Sends both the modifying and the modified user's data in one call, after the
            // standard gates.
            var manager = FENROBEXRepository.Instance.GetManager(this.PhysicalName);
            if (manager == null)
                return false;

            if (!manager.IsServerRunning)
                return false;

            if (!CheckServerConnectionWithCachedProxy    ())
                return false;
            try
            {
                using (var _proxy = (FENROBEXServerProxy)this.GetProxy())
                {
                    if (_proxy == null)
                        return false;

                    _proxy.ModifyUserData(ModifierUserData, ModifiedUserData);

                    return true;
                }
            }
            catch (CommunicationException)
            {
                string msg = String.Format("A server communication error occurred while trying to update user data.");
                Globals.Log.Report(LogType.REPOSITORY, msg, "system");
                return false;
            }

            catch (ServerException)
            {
                string msg = String.Format("A server error occurred while trying to update user data.");
                Globals.Log.Report(LogType.REPOSITORY, msg, "system");
                return false;
            }
        }

        /// <summary>
        /// Updates the password of the ADMIN
        /// </summary>
        /// <param name="serverPhysicalName"></param>
        /// <param name="username"></param>
        /// <returns></returns>
        public bool UpdateAdminPassword(string serverPhysicalName, string engineUsername, string enginePassword,
            string username, string password)
        {
            // Requires a manager but does not check that the server is running. It reads the
            // engine name and data source type, asks the repository whether the SQL engine is up
            // through the manager's URL on a fixed BasicHttp binding, and only then sends the new
            // password. Any exception, including the translated ones rethrown by the two getters,
            // gives false.
            var manager = FENROBEXRepository.Instance.GetManager(this.PhysicalName);
            if (manager == null)
                return false;

            bool result = true;
            try
            {
                // Check database engine is running
                string engineName = this.GetDatabaseEngineName();
                // A null or empty engine name stops the update before any engine check.
                if (string.IsNullOrEmpty(engineName))
                    return false;
                var dataSource = this.GetDataSourceType();
                // -1 is the value GetDataSourceType returns when it has no proxy.
                if((int)dataSource == -1)
                    return false;
                // The engine check always uses BasicHttp, whatever binding this server record has.
                result = FENROBEXRepository.Instance.CheckSQLEngineRunning(manager.ManagerURL, FENROBEXProxyFactory.Bindings.BasicHttp, engineName,
                    DataSourceType, engineUsername, enginePassword);

                if (result)
                {
                    using (var _proxy = (FENROBEXServerProxy)this.GetProxy())
                    {
                        // Reached only when the engine check passed.
                        _proxy.UpdateAdminPassword(username, password);
                    }
                }
                else
                    result = false;
            }
            catch
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Updates the Authorities of the User specified
        /// </summary>
        /// <param name="serverPhysicalName"></param>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="components"></param>
        /// <returns></returns>
        public bool AddUserComponents(string serverPhysicalName, string username, string password, 
            Dictionary<string, int> components)
        {
            // Same gates as AddNewUser; each name in the dictionary is paired with an int value
            // that is sent along unchanged.
            var manager = FENROBEXRepository.Instance.GetManager(this.PhysicalName);
            if (manager == null)
                return false;

            if (!manager.IsServerRunning)
                return false;

            if (!CheckServerConnectionWithCachedProxy())
                return false;
            try
            {
                using (var _proxy = (FENROBEXServerProxy)this.GetProxy())
                {
                    if (_proxy == null)
                        return false;

                    var cre = new Credentials(serverPhysicalName, username, password);
                    _proxy.AddUserComponents(cre, components);
                 
                    return true;
                }
            }
            catch (CommunicationException)
            {
                string msg = String.Format("A server communication error occurred while trying to add components of user.");
                Globals.Log.Report(LogType.REPOSITORY, msg, "system");
                return false;
            }

            catch (ServerException)
            {
                string msg = String.Format("A server error occurred while trying to add components of user.");
                Globals.Log.Report(LogType.REPOSITORY, msg, "system");
                return false;
            }
        }

        /// <summary>
        /// Null means the status could not be obtained because of a communication or server error;
        /// other exceptions propagate.
        /// </summary>
        public SolsaVelStatus? GetPrimarySercurityServerStatus()
        {
            try
            {
                using (var _proxy = (FENROBEXServerProxy)this.GetProxy())
                {
                    return _proxy.GetPrimarySecurityServerStatus();
                }
            }
            catch (CommunicationException)
            {
                string msg = String.Format("A server communication error occurred while trying to retrieve the Primary Security Server's status");
                Globals.Log.Report(LogType.REPOSITORY, msg, "system");
                return null;
            }

            catch (ServerException)
            {
                string msg = String.Format("A server error occurred while trying to retrieve the Primary Security Server's status");
                Globals.Log.Report(LogType.REPOSITORY, msg, "system");
                return null;
            }
        }

        public bool CheckIfCertificatesInstalledOnServerMachine()
        {
            // Tries a plain HTTP proxy first and then an HTTPS proxy, each built from the URL's
            // host and path only. Errors in each attempt are swallowed, and true is returned if
            // either server reply says the certificates are installed.
            try
            {
                // Use default bindings first
                bool found = false;
                // Any exception from this first attempt leaves found false and moves on to the
                // HTTPS attempt.
                using (var _proxy = (FENROBEXServerProxy)this.GetProxy(FENROBEXProxyFactory.Bindings.BasicHttp))
                {
                    try
                    {
                        found = _proxy.CheckIfCertificatesInstalledOnServerMachine();
                    }
                    catch
                    {
                    }
                }
                if (!found)
                {
                    using (var _proxy = (FENROBEXServerProxy)this.GetProxy(FENROBEXProxyFactory.Bindings.Https))
                    {
                        try
                        {
                            found = _proxy.CheckIfCertificatesInstalledOnServerMachine();
                        }
                        catch { }
                    }
                }
                // True as soon as either attempt reported the certificates as installed.
                return found;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Sent as the INSTALL_SECURITY_CERTIFICATE operation with no arguments; the result is cast
        /// to bool.
        /// </summary>
        public bool InstallDefaultCertificates()
        {
            var manager = FENROBEXRepository.Instance.GetManager(this.PhysicalName);
            if (manager == null)
                return false;

            if (!manager.IsServerRunning)
                return false;
            try
            {

                var result = this.RequestOperation(OperationRequestType.INSTALL_SECURITY_CERTIFICATE, null,
                    30);
                return (bool)result;
            }
            catch (FENROBEX.Server.Common.CommunicationException)
            {
                Globals.Log.Report(LogType.REPOSITORY, "A server communication error occurred while trying to install default certificates on server.", "system");
                return false;
            }
            catch (FENROBEX.Server.Common.ServerException)
            {
                Globals.Log.Report(LogType.REPOSITORY, "A server error occurred while trying to install default certificates on server.", "system");
                return false;
            }
        }

        /// <summary>
        /// Returns null when there is no manager, the server is stopped, or the operation returned
        /// a string such as the synthesized "Error". A null result also casts to null.
        /// </summary>
        public override DatabaseDataStatisticBase GetDatabaseStatistics()
        {
            var manager = FENROBEXRepository.Instance.GetManager(this.PhysicalName);
            if (manager == null)
                return null;

            if (!manager.IsServerRunning)
                return null;            

            var results = this.RequestOperation(OperationRequestType.DATABASE_STATISTICS, null, 30);
            if (results is string)
                return null;
            return (DatabaseDataStatisticBase)results;
        }

        /// <summary>
        /// Unlike IsSecurityEnabled, which treats a missing entry as enabled, this reports false
        /// when the status cache is empty.
        /// </summary>
        public void GetServerSecurityFlagAndURLAndBinding(out bool securityEnabled, out string url, out FENROBEXProxyFactory.Bindings binding)
        {
            url = this._ServerURL.ToString();
            binding = this._Binding;
            if (this._Statuses.Count > 0)
            {
                securityEnabled = this.IsSecurityEnabled;
            }
            else
            securityEnabled = false;
        }

        /// <summary>
        /// Requests the component tree parameter from the server.
        /// </summary>
        /// <returns>Dictionary of server parameters retrieved</returns>
        public Dictionary<ServerParameter, object> ___GetTree()
        {
            // Same request and response flow as GetServerConfig, for the single
            // SERVER_COMPONENTS_TREE parameter, but without the manager or running checks.
            ServerGetParametersRequest request = new ServerGetParametersRequest(System.Guid.Empty);
            request.Parameters.Add(ServerParameter.SERVER_COMPONENTS_TREE);

            FENROBEXRequest par = new FENROBEXRequest();
            string userName, password;
            FENROBEXRepository.Instance.GetUserCredentialsForServer(this.PhysicalName, out userName, out password);
            request.UserName = userName;
            request.Password = password;
            par.UserInfo.UserName = userName;
            par.UserInfo.Password = password;

            var requestItem = new RequestItem();
            requestItem.RequestData = request;
            requestItem.TargetComponents.Add(this.PhysicalName);
            par.RequestItems.Add(requestItem);

            FENROBEXResponse res = null;
            try
            {
                using (FENROBEXServerProxy _Proxy = new FENROBEXServerProxy(this._ServerURL, this._Binding,
                    Globals.SecurityMode, Globals.IgnoreSSLErrors))
                {
                    // Subscribing to the event of SSL/TLS policy error
                    _Proxy.eSslPolicyErrors +=
                        new FENROBEXServerProxy.NotifySslPolicyErrorsHandler(Proxy_eSslPolicyErrors);
                    if (_Proxy != null)
                        res = _Proxy.FENROBEXRequest(par);
                }
            }
            catch (FENROBEX.Server.Common.CommunicationException)
            {
                // A communication failure gives an empty result; a server error is rethrown.
                return new Dictionary<ServerParameter, object>();
            }

            catch (FENROBEX.Server.Common.ServerException)
            {
                throw;
            }

            var retDictionary = new Dictionary<ServerParameter, object>();
            if (res.ResponseItems.Count > 0)
            {
                ServerGetParametersResponse parameterResponse = res.ResponseItems[0].ResponseData as ServerGetParametersResponse;
                if (parameterResponse == null)
                    return new Dictionary<ServerParameter, object>();
                retDictionary = parameterResponse.Parameters;
            }
            else
                retDictionary = new Dictionary<ServerParameter, object>();
            return retDictionary;
        }

        /// <summary>
        /// Switches to the next binding (HTTP, HTTPS, NETPIPE) and updates the server URL accordingly.
        /// </summary>
        private void ChangeServerURLAndBinding()
        {
            string url = this._ServerURL.ToString();
            if (this.Binding == FENROBEXProxyFactory.Bindings.BasicHttp)
            {
                this.Binding = FENROBEXProxyFactory.Bindings.Https;
                url = this._ServerURL.ToString().Replace("http", "https");
                this.ServerURL = new Uri(url);
            }
            else if (this.Binding == FENROBEXProxyFactory.Bindings.Https)
            {
                this.Binding = FENROBEXProxyFactory.Bindings.NamedPipes;
                url = this._ServerURL.ToString().Replace("https", "net.pipe");
                this.ServerURL = new Uri(url);
            }
            else if (this.Binding == FENROBEXProxyFactory.Bindings.NamedPipes)
            {
                this.Binding = FENROBEXProxyFactory.Bindings.BasicHttp;
                url = this._ServerURL.ToString().Replace("net.pipe", "http");
                this.ServerURL = new Uri(url);
            }
        }

        /// <summary>
        /// When the server is running all this components will be ignore. For this reason we remove them.
        /// </summary>
        private void InitializeStatusParameters()
        {
            // Creates the empty status cache and the default set of parameters requested on each
            // refresh. Remove nothing that a property reads: SERVER_SECURITY,
            // PRIMARY_SECURITY_SERVER, NODE_STATUS_VIRTUAL_NAME and NOTIFICATIONS_AVAILABLE feed
            // IsSecurityEnabled, IsPrimarySecurityServer, VirtualName and
            // IsNewNotificationsAvailable.
            this._Statuses = new Dictionary<ServerParameter, object>();
            this._GeneralStatusesParameterCollection = new HashSet<ServerParameter>()
                {
                    ServerParameter.NODE_STATUS_CHILD_COMPONENTS, ServerParameter.NODE_STATUS_VIRTUAL_NAME,
                    ServerParameter.NODE_STATUS_VALID, ServerParameter.NOTIFICATIONS_AVAILABLE, ServerParameter.NODE_STATUS_CPU_LOAD,
                    ServerParameter.NODE_STATUS_MEMORY, ServerParameter.NODE_STATUS_THRESHOLDDETECTION, ServerParameter.NODE_STATUS_SCANNERSTATUS,
                    ServerParameter.NODE_STATUS_SITESELECTION, ServerParameter.NODE_STATUS_LONGTERMRECORDING, ServerParameter.NODE_STATUS_NETWORK,
                    ServerParameter.NODE_STATUS_ERROR, ServerParameter.SERVER_SECURITY, ServerParameter.PRIMARY_SECURITY_SERVER,
                    ServerParameter.SERVER_SECURITY_VERSION, ServerParameter.SERVER_DATABASEENGINENAME, ServerParameter.SERVER_IS_UPGRADING, 
                    ServerParameter.SERVER_REQUIRES_UPGRADE, ServerParameter.SERVER_UPGRADE_STATUS_REPORT, ServerParameter.SERVER_UPTIME,
                    ServerParameter.SERVER_OPERATIONS, ServerParameter.SITE_STATUS_EVENT_EPISODE, ServerParameter.SITE_STATUS_TIMEOFLASTEVENT
                };
        }

      

        /// <summary>
        /// Pings the server with the cached proxy and returns whether the connection succeeded.
        /// </summary>
        /// <returns></returns>
        private bool CheckServerConnectionWithCachedProxy()
        {
            // Creates _ProxyCache on first use and pings through it under _ProxyCacheSync.
            // Communication, server and argument errors set the connection flag to false; other
            // exception types propagate without changing it.
            try
            {
                lock (this._ProxyCacheSync)
                {
                    // Created lazily and kept between calls; RefreshStatus is where it is disposed
                    // after a failure.
                    if (this._ProxyCache == null)
                        this._ProxyCache = (FENROBEXServerProxy)this.GetProxy();
                    if(this._ProxyCache != null)
                        this._ProxyCache.Ping();
                }
                // Reached only when the ping did not throw.
                _IsLastConnectionSuccessful = true;
            }

            catch (FENROBEX.Server.Common.CommunicationException)
            {
                _IsLastConnectionSuccessful = false;
            }

            catch (FENROBEX.Server.Common.ServerException)
            {
                _IsLastConnectionSuccessful = false;
            }

            catch (ArgumentException)
            {
                _IsLastConnectionSuccessful = false;
            }
            // The same shared flag that IsLastConnectionSuccessful exposes.
            return _IsLastConnectionSuccessful;
        }

        /// <summary>
        /// Retrieves the general status parameters specified as a request collection in ConfigParams argument
        /// This method always communicates with the server
        /// </summary>
        /// <param name="Timeout">CurrentTimeout(milliseconds) to wait for server reply</param>
        /// <returns>Dictionary of server parameters retrieved</returns>
        private Dictionary<ServerParameter, Object> GetGeneralStatus(int Timeout)
        {
            // Fetches the whole general status set and also works out whether login is required. A
            // missing manager, a stopped server, a null proxy, an ErrorResponse, a
            // NullReferenceException or an InvalidOperationException each give an empty
            // dictionary. Communication, server and unknown errors are rethrown for RefreshStatus
            // to catch, and every error path disposes the cached status proxy first.
            var manager = FENROBEXRepository.Instance.GetManager(this.PhysicalName);
            if (manager == null)
                return new Dictionary<ServerParameter, object>();

            if (!manager.IsServerRunning)
                return new Dictionary<ServerParameter, object>();

            // Reading Operations here can itself send a SERVER_OPERATIONS request when none are
            // cached yet.
            if (this.Operations.Count == 0)
            {
                // Keeps SERVER_OPERATIONS in the set while the operations are unknown, and drops
                // it once they are known.
                if (!this._GeneralStatusesParameterCollection.Contains(ServerParameter.SERVER_OPERATIONS))
                    this._GeneralStatusesParameterCollection.Add(ServerParameter.SERVER_OPERATIONS); 
            }
            else
            {
                if (this._GeneralStatusesParameterCollection.Contains(ServerParameter.SERVER_OPERATIONS))
                    this._GeneralStatusesParameterCollection.Remove(ServerParameter.SERVER_OPERATIONS);
            }

            // Construct the request object to send via the communication objects
            FENROBEXRequest par = this.GetGeneralStatusRequest(this._GeneralStatusesParameterCollection);
            // GetGeneralStatusRequest already fills these credentials; this writes the current
            // values onto the cached request again.
            string userName, password;
            FENROBEXRepository.Instance.GetUserCredentialsForServer(this.PhysicalName, out userName, out password);
            par.UserInfo.UserName = userName;
            par.UserInfo.Password = password;

            // res will contain a collection of FENROBEXResponses from server and/or any servers its contacted
            FENROBEXResponse res;

            try
            {
                // The cached proxy is fetched and used under the same lock, so two refreshes
                // cannot share it at the same time.
                lock (this._GeneralStatusProxySync)
                {
                    this._GeneralStatusProxyCache = (FENROBEXServerProxy)this.GetStatusProxy();
                    if (this._GeneralStatusProxyCache == null)
                        return new Dictionary<ServerParameter, object>();

                    // Sends the request and, while the same lock is held, works out whether login
                    // is still required.
                    res = _GeneralStatusProxyCache.FENROBEXRequest(par);
                    // With a known user ID, the server decides whether that session still needs a
                    // login.
                    if (_UserID.HasValue)
                        _IsLoginRequired = this._GeneralStatusProxyCache.IsLoginRequired(_UserID.Value);
                    else
                    {
                        // Without a user ID, the stored configuration credentials are tried
                        // through AuthenticateUser. A success also stores the user ID and raises
                        // eLoggedIn. AuthenticateUser uses its own proxy, so it does not compete
                        // for the cached one.
                        if (!string.IsNullOrEmpty(userName) && !string.IsNullOrEmpty(password))
                        {
                            var credential = new Credentials(this.PhysicalName, userName, password);
                            if (this.AuthenticateUser(this.PhysicalName, userName, password) == AuthenticationCode.NoError)
                                _IsLoginRequired = false;
                            else
                                _IsLoginRequired = true;
                        }
                        else
                            _IsLoginRequired = true;
                    }
                }
            }
            catch (System.NullReferenceException)
            {
                // Each error path disposes the cached proxy and sets it to null under the lock, so
                // the next refresh starts with a new connection.
                lock (this._GeneralStatusProxySync)
                {
                    if (this._GeneralStatusProxyCache != null)
                        this._GeneralStatusProxyCache.Dispose();
                    this._GeneralStatusProxyCache = null;
                }
                return new Dictionary<ServerParameter, object>();
            }
            catch (System.InvalidOperationException)
            {
                lock (this._GeneralStatusProxySync)
                {
                    if (this._GeneralStatusProxyCache != null)
                        this._GeneralStatusProxyCache.Dispose();
                    this._GeneralStatusProxyCache = null;
                }
                return new Dictionary<ServerParameter, object>();
            }
            catch (FENROBEX.Server.Common.CommunicationException)
            {
                Globals.Log.Report(LogType.REPOSITORY,
                    "A server communication error occurred while trying to retrieve server status.", "system");
                lock (this._GeneralStatusProxySync)
                {
                    if (this._GeneralStatusProxyCache != null)
                        this._GeneralStatusProxyCache.Dispose();
                    this._GeneralStatusProxyCache = null;
                }
                // Rethrown so RefreshStatus can mark the status as invalid.
                throw;
            }
            catch (FENROBEX.Server.Common.ServerException)
            {
                Globals.Log.Report(LogType.REPOSITORY,
                    "A server error occurred while trying to retrieve server status.", "system");
                lock (this._GeneralStatusProxySync)
                {
                    if (this._GeneralStatusProxyCache != null)
                        this._GeneralStatusProxyCache.Dispose();
                    this._GeneralStatusProxyCache = null;
                }
                throw;
            }
            catch
            {
                Globals.Log.Report(LogType.REPOSITORY,
                    "An unknown server error occurred while trying to retrieve server status.", "system");
                lock (this._GeneralStatusProxySync)
                {
                    if (this._GeneralStatusProxyCache != null)
                        this._GeneralStatusProxyCache.Dispose();
                    this._GeneralStatusProxyCache = null;
                }
                throw;
            }

            // Only the first item is read, since the general request carries one RequestItem.
            if (res.ResponseItems.Count > 0)
            {
                if (res.ResponseItems[0].ResponseData is ErrorResponse)
                    return new Dictionary<ServerParameter, object>();

                GetParametersResponse<ServerParameter> parameterResponse = res.ResponseItems[0].ResponseData 
                    as GetParametersResponse<ServerParameter>;
                // This dictionary becomes the new _Statuses in RefreshStatus.
                return parameterResponse.Parameters;
            }
            else
                return new Dictionary<ServerParameter, object>();
        }

        /// <summary>
        /// Builds a request `Notification` object suited to a str currently observed by this component
        /// </summary>
        /// <param name="NotificationID"></param>
        /// <param name="Status"></param>
        /// <param name="Type"></param>
        /// <param name="IncludeAttachment"></param>
        /// <returns></returns>
        private FENROBEXRequest BuildNotificationRequest(int? NotificationID, NotifyMessage.NotificationStatus? Status,
            NotifyMessage.MessageType? Type, bool IncludeAttachment)
        {
            // Create the request object to be sent to the server
            var getNotification = new ServerGetNotificationRequest(System.Guid.Empty,
                NotificationID, Status, Type, IncludeAttachment);

            // Construct the request object to send via the communication objects
            FENROBEXRequest payload = new FENROBEXRequest();
            // Credentials are looked up under the PhysicalName property, but the request targets
            // the _PhysicalName field; the two differ only for a URL-only record.
            string userName, password;
            FENROBEXRepository.Instance.GetUserCredentialsForServer(this.PhysicalName, out userName, out password);
            payload.UserInfo.UserName = userName;
            payload.UserInfo.Password = password;
            getNotification.UserName = userName;
            getNotification.Password = password;

            var requestItem = new RequestItem();
            // The target is this server itself, by its stored physical name.
            requestItem.TargetComponents.Add(this._PhysicalName);
            requestItem.RequestData = getNotification;
            payload.RequestItems.Add(requestItem);

            // The caller sets the envelope's UserInfo again before sending.
            return payload;
        }

        /// <summary> 
        /// Builds a request `Notification` object suited to a str currently observed by this component
        /// </summary>
        /// <param name="Type"></param>
        /// <param name="IncludeAttachment"></param>
        /// <returns></returns>
        private FENROBEXRequest BuildNotificationRequest(DateTime StartDate, DateTime EndDate, List<string> Components,
            NotifyMessage.MessageType? Type, bool IncludeAttachment, bool IncludeFilePath, int MaxRecords)
        {
            // Create the request object to be sent to the server
            var getNotification = new ServerGetNotificationRequest(System.Guid.Empty,
                StartDate, EndDate, Components, Type, IncludeAttachment, IncludeFilePath, MaxRecords);

            // Construct the request object to send via the communication objects
            FENROBEXRequest payload = new FENROBEXRequest();
            // Same credential lookup as the other overload; this one filters by date range,
            // components, type and record count.
            string userName, password;
            FENROBEXRepository.Instance.GetUserCredentialsForServer(this.PhysicalName, out userName, out password);
            payload.UserInfo.UserName = userName;
            payload.UserInfo.Password = password;
            getNotification.UserName = userName;
            getNotification.Password = password;

            var requestItem = new RequestItem();
            // Targets this server, so the server forwards the request to the listed components.
            requestItem.TargetComponents.Add(this._PhysicalName);
            requestItem.RequestData = getNotification;
            payload.RequestItems.Add(requestItem);

            return payload;
        }

        /// <summary>
        /// Builds up a request object from the parameters. This is used to simplify the code that retrives log records. 
        /// </summary>
        /// <returns></returns>
        private FENROBEXRequest BuildLogRequest(SolsaVelRecord ParentComponent, List<string> Components, DateTime? Start, DateTime? End,
            int? MaxResults, LogType MinimumSeverity, List<string> Keywords)
        {
			// The log request type follows the runtime type of ParentComponent: a server, site or
			// node record each get their own request class, so the server can route the query.
			string userName, password;
            FENROBEXRepository.Instance.GetUserCredentialsForServer(this.PhysicalName, out userName, out password);
            FENROBEXRequest par = new FENROBEXRequest();
			par.UserInfo.UserName = userName;
			par.UserInfo.Password = password;
			ServerGetLogRequest request = null;

            // Tested in the order server, site, node; the first type that matches decides the
            // request class.
            if (ParentComponent is SolsaVelServerRecord)
            {

                request = new ServerGetLogRequest(System.Guid.Empty,
                     Components, Start, End, MaxResults, MinimumSeverity, Keywords);
            }
            else if (ParentComponent is SolsaVelSiteRecord)
            {

                request = new ServerSiteGetLogRequest(System.Guid.Empty,
                     Components, Start, End, MaxResults, MinimumSeverity, Keywords);
            }
            else if (ParentComponent is SolsaVelNodeRecord)
            {

                request = new ServerNodeGetLogRequest(System.Guid.Empty,
                     Components, Start, End, MaxResults, MinimumSeverity, Keywords);
            }
            
            // Records which parent the log query belongs to, by that parent's PhysicalName.
            request.ParentPhysicalName = ParentComponent.PhysicalName;

            request.UserName = userName;
			request.Password = password;
            var requestItem = new RequestItem();
            requestItem.TargetComponents.Add(this._PhysicalName);
            requestItem.RequestData = request;
            par.RequestItems.Add(requestItem);

            return par; 
        }

        /// <summary>
        /// Helper function to get a proxy object. Even if some objects does not results necesssary this method
        /// can be used stand alone.
        /// </summary>
        /// <returns></returns>
        protected override ISolsaVelBase GetProxy()
        {
            // Returns a new proxy on every call, with the SSL handler already attached; the caller
            // owns it and disposes it, usually with a using block.
            FENROBEXServerProxy _Proxy = new FENROBEXServerProxy(this._ServerURL, this._Binding,
                Globals.SecurityMode, Globals.IgnoreSSLErrors);
            // Subscribing to the event of SSL/TLS policy error
            _Proxy.eSslPolicyErrors +=
                new FENROBEXServerProxy.NotifySslPolicyErrorsHandler(Proxy_eSslPolicyErrors);
            return _Proxy;
        }

        /// <summary>
        /// Helper function to get a proxy object for testing the server capabilities. This method is 
        /// used when connecting with HTTP and then with TCP (in case the HTTP does not work) and vice versa.
        /// </summary>
        /// <param name="binding">The desired binding over which to create the proxy.</param>
        /// <returns></returns>
        protected ISolsaVelBase GetProxy(FENROBEXProxyFactory.Bindings binding)
        {
            // Builds the URL from the scheme, host and absolute path only, so any port and query
            // in _ServerURL are dropped and the scheme's default port is used.
            Uri uri = null;
            if (binding == FENROBEXProxyFactory.Bindings.Https)
            {
                uri = new Uri("HTTPS://" + this._ServerURL.Host + this._ServerURL.AbsolutePath) ;
            }
            else if (binding == FENROBEXProxyFactory.Bindings.BasicHttp)
            {
                uri = new Uri("HTTP://" + this._ServerURL.Host + this._ServerURL.AbsolutePath);
            }
            FENROBEXServerProxy _Proxy = new FENROBEXServerProxy(uri, binding,
                Globals.SecurityMode, Globals.IgnoreSSLErrors);
            // Subscribing to the event of SSL/TLS policy error

            _Proxy.eSslPolicyErrors +=
                new FENROBEXServerProxy.NotifySslPolicyErrorsHandler(Proxy_eSslPolicyErrors);
            return _Proxy;
        }

        protected override ISolsaVelBase GetStatusProxy()
        {
            // Returns the shared status proxy and creates it on first use. Callers must not
            // dispose it; GetGeneralStatus(int) disposes it and sets it to null only on failure.
            lock (this._GeneralStatusProxySync)
            {
                // The lock stops two threads from each creating and subscribing a proxy at the
                // same time.
                if (_GeneralStatusProxyCache == null)
                {
                    this._GeneralStatusProxyCache = new FENROBEXServerProxy(this._ServerURL, this._Binding,
                        Globals.SecurityMode, Globals.IgnoreSSLErrors);
                    // Subscribing to the event of SSL/TLS policy error

                    _GeneralStatusProxyCache.eSslPolicyErrors +=
                        new FENROBEXServerProxy.NotifySslPolicyErrorsHandler(Proxy_eSslPolicyErrors);
                }
            }
            return this._GeneralStatusProxyCache;
        }

        protected override ISolsaVelBase GetComponentStatusProxy()
        {
            // Creates the shared component-status proxy once _Version is set; until then, with
            // nothing cached, it returns null.
            lock (this._ComponentStatusLock)
            {
                if (this._ComponentStatusProxyCache == null && this._Version != null)
                {
                    this._ComponentStatusProxyCache = new FENROBEXServerProxy(this._ServerURL, this._Binding,
                        Globals.SecurityMode, Globals.IgnoreSSLErrors);
                    // Subscribing to the event of SSL/TLS policy error

                    _ComponentStatusProxyCache.eSslPolicyErrors +=
                        new FENROBEXServerProxy.NotifySslPolicyErrorsHandler(Proxy_eSslPolicyErrors);
                }
            }
            return this._ComponentStatusProxyCache;
        }

        private ISolsaVelBase GetComponentsProxy()
        {
            // Lazily creates the shared components proxy under _ComponentsLock and returns it;
            // GetLocalComponents drops it after a failure.
            lock (this._ComponentsLock)
            {
                if (this._ComponentsProxyCache == null)
                {
                    this._ComponentsProxyCache = new FENROBEXServerProxy(this._ServerURL, this._Binding,
                        Globals.SecurityMode, Globals.IgnoreSSLErrors);
                    // Subscribing to the event of SSL/TLS policy error

                    _ComponentsProxyCache.eSslPolicyErrors +=
                        new FENROBEXServerProxy.NotifySslPolicyErrorsHandler(Proxy_eSslPolicyErrors);
                }
            }
            return this._ComponentsProxyCache;
        }

        private void RefreshUpgradeStatus()
        {
            // Copies the server's upgrade state into _ComponentBeingUpgraded and
            // ComponentsUpgradeQueue under the status lock. A null proxy resets both to empty. Any
            // exception is logged and leaves the previous values in place.
            try
            {
                lock (this._GeneralStatusProxySync)
                {
                    this._GeneralStatusProxyCache = (FENROBEXServerProxy)this.GetStatusProxy();
                    if (this._GeneralStatusProxyCache != null)
                    {
                        this._ComponentBeingUpgraded = this._GeneralStatusProxyCache.GetComponentBeingUpgraded();
                        // Assigned through the property setter, so eNoMoreUpgradedComponents
                        // handlers run on this thread while _GeneralStatusProxySync is still held.
                        this.ComponentsUpgradeQueue = this._GeneralStatusProxyCache.GetComponentsToBeUpgraded();
                    }
                    else
                    {
                        // Without a proxy, the upgrade state is reset to nothing in progress,
                        // which can itself raise the queue-drained event.
                        this._ComponentBeingUpgraded = string.Empty;
                        this.ComponentsUpgradeQueue = new List<string>();
                    }
                }
            }
            catch(Exception)
            {
                Globals.Log.Report(LogType.REPOSITORY,
                    "An error occurred while trying to retrieve upgraded components information.", "system");
            }
        }

        /// <summary>
        /// Update the data this component must contain and notify to other channels that this data
        /// has changed.
        /// </summary>
        /// <param name="Obj"></param>
        protected override void RefreshStatus(object Obj)
        {
            // Runs one refresh cycle. It skips the refresh when there is no manager, the manager
            // has no local database, or an upgrade is required. Otherwise it pings, and on failure
            // drops the ping proxy and clears the repository's components for this server. On
            // success it refreshes the upgrade state, replaces _Statuses, raises change events and
            // applies the automatic logout rules. _Statuses is replaced only after a successful
            // fetch.
            SolsaVelManagerRecord manager;
            try
            {
                manager = FENROBEXRepository.Instance.GetManager(_PhysicalName);
                // The upgrade check is made here, before any status is fetched.
                if (manager == null || (manager != null && !manager.IsLocalServerHasDatabase) || this.IsUpgradeRequired)
                    return;
            }
            catch(CommunicationException)
            {
                Globals.Log.Report(LogType.REPOSITORY , 
                    "A server communication error occurred checking if server has either a database or needs upgrade.", "system");
                return;
            }
            finally
            {
                // This finally runs even on the early returns above, so the attempt stopwatch
                // restarts and _IsDataBeingRefreshed is cleared on every path.
                this._LastRefreshAttemptSW.Reset();
                this._LastRefreshAttemptSW.Start();
                this._IsDataBeingRefreshed = false;
            }
            // Updates _IsLastConnectionSuccessful, which the next line checks.
            CheckServerConnectionWithCachedProxy();

            if (!_IsLastConnectionSuccessful)
            {
                // The ping proxy is disposed so the next cycle builds a new one; the cached
                // _Statuses are left as they were.
                lock (this._ProxyCacheSync)
                {
                    if (this._ProxyCache != null)
                        this._ProxyCache.Dispose();
                    this._ProxyCache = null;
                }
                // Removes this server's child components from the repository while the server
                // cannot be reached.
                FENROBEXRepository.Instance.ClearServerComponents(this._PhysicalName);
                return;
            }

            // Refreshed before the status fetch; its own failures are logged and do not stop the
            // refresh.
            this.RefreshUpgradeStatus();
            try
            {

                // Replaced as a whole; on an exception the assignment does not happen, and the
                // previous dictionary stays.
                _Statuses = GetGeneralStatus(10);
                // Restarted only after a fetch that did not throw.
                this.LastSuccessfulRefreshSW.Reset();
                this.LastSuccessfulRefreshSW.Start();
                // Set before the change checks, so IsStatusChanged compares true against its
                // previous snapshot.
                _IsStatusValid = true;

                // check for status change
                if (this.IsStatusChanged)
                {
                    this.NotifyStatusChanged(this.PhysicalName);
                }
                // Each check is a separate if, so all three snapshots are updated on every
                // successful refresh, and eStatusChanged can fire up to three times in one cycle.
                if (this.IsSecurityModified)
                {
                    this.NotifyStatusChanged(this.PhysicalName);
                }
                if (this.IsLogInModified)
                {
                    this.NotifyStatusChanged(this.PhysicalName);
                }
                // With security on, no admin password and a stored user ID, a user ID equal to 1
                // is logged out.
                if (this.IsSecurityEnabled && !this.IsAdminLoggedIn && _UserID != null)                     
                {
                    if (_UserID.GetValueOrDefault() == 1 && _UserID != null)
                    {
                        this.LogOut(String.Empty);
                    }
                }
                // Applies only when statuses were received and security is on.
                if (this._Statuses.Count > 0 && IsSecurityEnabled)
                {
                    if (this.IsLoginRequired != null)
                    {
                        // Login reported as not required while no user ID is stored happens when
                        // an admin password was set without AuthenticateUser; that state is logged
                        // out here.
                        if (IsLoginRequired == false && _UserID == null)
                        {
                            LogOut(String.Empty);
                        }
                    }
                }
            }

            // CommunicationException can come from GetServerSatus()
            catch (FENROBEX.Server.Common.CommunicationException)
            {
                _IsStatusValid = false;
            }
            catch (ArgumentException)
            {
                _IsStatusValid = false;
            }
            catch (InvalidOperationException)
            {
                _IsStatusValid = false;
            }
            catch (Exception)
            {
                // Every exception type ends the same way, with the status marked invalid;
                // IsStatusChanged is read only on the success path above.
                _IsStatusValid = false;
            }
            finally
            {
                this._LastRefreshAttemptSW.Reset();
                this._LastRefreshAttemptSW.Start();
                this._IsDataBeingRefreshed = false;
            }
        }

        /// <summary>
        /// This method builds the list of requests to send to the server to get the Status.
        /// In ordet to optimize the code, this method return a cache request. 
        /// Only if needed it does build a new one.
        /// The idea is that the list of parameters werer send never change for the same server.
        /// </summary>
        /// <returns></returns>
        protected FENROBEXRequest GetGeneralStatusRequest(HashSet<ServerParameter> ParamsList)
        {
            // Returns the cached request and rebuilds it only when there is none, when its stored
            // user name is empty, or when the current user name differs. A password change alone,
            // or a change to ParamsList alone, keeps the old request. For example, switching the
            // user from "op" to "admin" rebuilds it, while a new password for "op" does not.
            string userName, password;
            FENROBEXRepository.Instance.GetUserCredentialsForServer(this.PhysicalName, out userName, out password);
            if (this._GeneralStatusRequestCache == null || 
                string.IsNullOrEmpty(this._GeneralStatusRequestCache.UserInfo.UserName) ||
                userName != this._GeneralStatusRequestCache.UserInfo.UserName)
            {
                // The rebuild picks up both the current parameter set and the current credentials.
                _GeneralStatusRequestCache = this.BuildStatusRequest(ParamsList);
            }

            return _GeneralStatusRequestCache;
        }

        /// <summary>
        /// Build the request from the list of parameters.
        /// </summary>
        /// <param name="ParamsList"></param>
        /// <returns></returns>
        protected FENROBEXRequest BuildStatusRequest(HashSet<ServerParameter> ParamsList)
        {
            // Builds a new single-item request from the given parameters, with credentials taken
            // from the repository for this server's PhysicalName.
            ServerGetParametersRequest request = new ServerGetParametersRequest(System.Guid.Empty);
            foreach (var param in ParamsList)
            {
                request.Parameters.Add(param);
            }

            FENROBEXRequest par = new FENROBEXRequest();
            string userName, password;
            // Credentials are put on both the outer request and the parameter request.
            FENROBEXRepository.Instance.GetUserCredentialsForServer(this.PhysicalName, out userName, out password);
            par.UserInfo.UserName = userName;
            par.UserInfo.Password = password;
            request.UserName = userName;
            request.Password = password;

            var requestItem = new RequestItem();
            // The target uses the _PhysicalName field, while the credentials were looked up by the
            // PhysicalName property.
            requestItem.TargetComponents.Add(this._PhysicalName);
            requestItem.RequestData = request;
            par.RequestItems.Add(requestItem);

            return par;
        }

        /// <summary>
        /// Shared handler attached to every proxy this class creates. It stores whether the last
        /// certificate check passed in the process-wide Globals.IsCertificateValid, so the latest
        /// check from any record wins, and then forwards the details to this record's
        /// eSslPolicyErrors subscribers.
        /// </summary>
        private void Proxy_eSslPolicyErrors(Uri serverUri, System.Net.Security.SslPolicyErrors policyErrors)
        {
            // Only SslPolicyErrors.None counts as a valid certificate; any other flag combination
            // sets the global to false.
            if (policyErrors == System.Net.Security.SslPolicyErrors.None)
                Globals.IsCertificateValid = true;
            else
                Globals.IsCertificateValid = false;
            // Forwarded with the URI of the server whose certificate was checked.
            this.NotifySslPolicyErrors(serverUri, policyErrors);
        }
        #region Events
        /// <summary>
        /// Notify when the las upgraded component has been upgraded.
        /// This is a delegated event and the method that triggers it has a default implementation that does nothing.
        /// </summary>
        public event NotifyNoMoreUpgradedComponents__delegate eNoMoreUpgradedComponents;

        /// <summary>
        /// Notify to the  SolsaVelManagerRecord to remvoe th econfiture for a server.
        /// This methdo was created that the knowlegde of the logic of how during the upgrade process (In the Remove repository window) to all it more generic.
        /// </summary>
        public event NotifyRemoveRepository__delegate eRemoveRepository;

        /// <summary>
        /// Notify when the user has not login yet or when the session ha expired.
        /// </summary>
        public event NotifyLoginRequired__delegate eLoginRequired;

        /// <summary>
        /// Notify when the user has login in the first time.
        /// </summary>
        public event NotifyLoggedIn__delegate eLoggedIn;

        /// <summary>
        /// Notify when the server status has changed.
        /// Wnet from disconnected to connected or from upgrade in progress to upgrade completed, for example.
        /// </summary>
        public event NotifyStatusChanged__delegate eStatusChanged;

        /// <summary>
        /// Notify when the url or the binding has been changed.
        /// </summary>
        public event NotifyURLAndBindingChanged__delegate eURLAndBindingChanged;

        /// <summary>
        /// Notify when the URL of the remote server does not match with the SSL/TLS certificate of the remote server.
        /// </summary>
        public event NotifySslPolicyErrors__delegate eSslPolicyErrors;

        /// <summary>
        /// Notify when the user credentails has been deleted. This is not for log out but for situation where the 
        /// user thinks that the log in is change but the backend does not.
        /// </summary>
        public event NotifyClearUserCredentials__delegate eClearUserCredentials;

        /// <summary>
        /// Raised from the ComponentsUpgradeQueue setter when the queue changes from non-empty to
        /// empty.
        /// </summary>
        private void NotifyNoMoreUpgradedComponentes(string serverPhysicalName)
        {
            if (this.eNoMoreUpgradedComponents != null)
                this.eNoMoreUpgradedComponents(serverPhysicalName);
        }

        /// <summary>
        /// Raised by UpdateComponentConnectionString when the server returns no descriptor for a
        /// child component.
        /// </summary>
        private void NotifyRemoveRepository()
        {
            if (this.eRemoveRepository != null)
                this.eRemoveRepository();
        }

        /// <summary>
        /// Raised by LogOut after the local login state has been cleared.
        /// </summary>
        private void NotifyLoginRequired(string serverPhysicalName)
        {
            if (this.eLoginRequired != null)
                this.eLoginRequired(serverPhysicalName);
        }

        /// <summary>
        /// Raised by AuthenticateUser after a successful validation, with the plain credentials
        /// that were used.
        /// </summary>
        private void NotifyLoggedIn(string serverPhysicalName, string username, string password)
        {
            if (this.eLoggedIn != null)
                this.eLoggedIn(serverPhysicalName, username, password);
        }

        /// <summary>
        /// Raised by RefreshStatus for each detected change in status validity, security state or
        /// login state.
        /// </summary>
        private void NotifyStatusChanged(string serverPhysicalName)
        {
            if (this.eStatusChanged != null)
                this.eStatusChanged(serverPhysicalName);
        }

        /// <summary>
        /// Raises eURLAndBindingChanged only when handlers are attached.
        /// </summary>
        private void NotifyURLAndBindingChanged(string serverPhysicalName, 
            FENROBEXProxyFactory.Bindings binding , Uri url)
        {
            if (this.eURLAndBindingChanged != null)
                this.eURLAndBindingChanged(serverPhysicalName , binding , url);
        }

        /// <summary>
        /// Protected, so derived records can raise the SSL event through the same path.
        /// </summary>
        protected void NotifySslPolicyErrors(Uri serverUri, System.Net.Security.SslPolicyErrors policyErrors)
        {
            if (this.eSslPolicyErrors != null)
                this.eSslPolicyErrors(serverUri, policyErrors);
        }


        /// <summary>
        /// Raised by IsSecurityModified when it finds security disabled.
        /// </summary>
        protected void NotifyClearUserCredentials(string serverPhysicalName)
        {
            if (this.eClearUserCredentials != null)
                this.eClearUserCredentials(serverPhysicalName);
        }
        #endregion
        #endregion
    }
}
