/*
 * Keeps an in-memory picture of one server for the client: a dictionary of server, site and node
 * records keyed by physical name, plus a separate manager record, refreshed by periodic background
 * operations. The constructor registers one period per ComponentsRepositoryOperations value, and
 * the public Refresh methods pass the same ids to Run. The private Do methods do the work: the
 * manager first, then the server record through LoadServer, then the server's and the sites'
 * components. Create, attach, upgrade and remove methods call the server or manager proxies and
 * then adjust the dictionary. eRepositoryChanged and eItemRepositoryChanged stay silent while
 * _SuppressNotifyRepositoryChangedEvent is set.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Net.Security;

using FENROBEX.Logger;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Exceptions;
using FENROBEX.Server.Common.SolsaVel;
using FENROBEX.Server.Common.Proxy;
using FENROBEX.Server.Common.Network.SolsaVel;
using FENROBEX.Server.Common.NotificationMessages;
using FENROBEX.Server.Common.Server;
using FENROBEX.Server.Common.Node;
using FENROBEX.Server.Common.Site;
using FENROBEX.Server.Common.Threading;
using FENROBEX.Server.Common.RequestResponse.Utils;

using FENROBEX.DBFramework;

namespace FENROBEX.Client.Winform.Utils
{
    /// <summary>
    /// Runs as a background service. The base class drives the operations registered in the
    /// constructor by their ComponentsRepositoryOperations ids. OnThreadStarting rebuilds the
    /// dictionary from empty, and OnStopping empties it again.
    /// </summary>
    public class SolsaVelRepository : BackgroundServiceHandler
    {
        private const string SERVERS_CONFIGURATION_FILE_NAME = "Servers.config";

        #region Private Members

        // the periodic operations' delays
        private readonly TimeSpan DEFAULT_DELAY_BETWEEN_GENERAL_COMPONENT_STATUS_REFRESH = TimeSpan.FromSeconds(5);
        /// <summary>
        /// Besides being the period of RefreshComponentsStatus, this 4-second value is the age at
        /// which DoRefreshComponentsStatus treats a record's last successful refresh as stale. For
        /// example, a valid record refreshed 3 seconds ago is skipped, and one refreshed 4 seconds
        /// ago is refreshed again.
        /// </summary>
        private readonly TimeSpan DEFAULT_DELAY_BETWEEN_COMPONENT_STATUS_REFRESH = TimeSpan.FromSeconds(4);
        /// <summary>
        /// Period of RefreshManagerStatus, which also keeps trying to fetch the manager's version
        /// until one has been obtained.
        /// </summary>
        private readonly TimeSpan DEFAULT_DELAY_BETWEEN_MANAGER_STATUS_REFRESH = TimeSpan.FromSeconds(6);
        /// <summary>
        /// Period of RefreshServerStatus, which refreshes only the data of the current server
        /// record.
        /// </summary>
        private readonly TimeSpan DEFAULT_DELAY_BETWEEN_SERVER_STATUS_REFRESH = TimeSpan.FromSeconds(10);
        /// <summary>
        /// Period of RefreshSpecificComponent; AddComponentToRefreshQueue also runs that operation
        /// at once for each entry it queues.
        /// </summary>
        private readonly TimeSpan DEFAULT_DELAY_BETWEEN_SPECIFIC_COMPONENT_REFRESH = TimeSpan.FromSeconds(5);
        /// <summary>
        /// Period of RefreshServer, which reruns LoadServer and so may rename or re-add the server
        /// record.
        /// </summary>
        private readonly TimeSpan DEFAULT_DELAY_BETWEEN_SERVER_REFRESH = TimeSpan.FromSeconds(30);
        /// <summary>
        /// Period of the full RefreshComponents reload, which drops and reloads every component of
        /// the current server and every site's list, hence the much longer interval.
        /// </summary>
        private readonly TimeSpan DEFAULT_DELAY_BETWEEN_COMPONENTS_REFRESH = TimeSpan.FromMinutes(15);
        /// <summary>
        /// Period of GetNotifications, which asks the server for notifications only when it reports
        /// new ones.
        /// </summary>
        private readonly TimeSpan DEFAULT_DELAY_BETWEEN_NOTIFICATIONS_REFRESH = TimeSpan.FromSeconds(30);
        /// <summary>
        /// Period of LoginAttempt, which reauthenticates with the stored credentials only when the
        /// server reports that a login is required.
        /// </summary>
        private readonly TimeSpan DEFAULT_LOGIN_ATTEMPT = TimeSpan.FromSeconds(10);

        // did we suppress the repository changed event?
        private bool _SuppressNotifyRepositoryChangedEvent;

        // did we suppress the binding check?
        private bool _SuppressBindingCheckup;

        // the collection of components
        private Dictionary<string, SolsaVelRecord> _Components;

        /// <summary>
        /// Key of the current server's record in _Components. LoadServer may replace it with the
        /// name the manager reports, or with the URL for the default server. CreateServer and
        /// CreateServerWithExistingDB set it, and RemoveComponentFromRepository empties it when
        /// that record is removed.
        /// </summary>
        private string _ServerPhysicalName;

        // the server's URL
        private string _ServerURL;

        // the server's binding
        private FENROBEXProxyFactory.Bindings _ManagerBinding;
        /// <summary>
        /// Binding given to server records created by LoadServer; ChangeServerURLAndBinding and the
        /// URL-and-binding handler update it together with _ServerURL. The manager binding above
        /// only picks the scheme of ManagerURL.
        /// </summary>
        private FENROBEXProxyFactory.Bindings _ServerBinding;

        // the manager component
        private SolsaVelManagerRecord _Manager;

        #region General Component Status Refresh

        private object _RefreshLock = new object();

        #endregion

        #region In-Page Components Refresh

        /// <summary>
        /// FIFO of single components waiting for a targeted refresh; AddComponentToRefreshQueue
        /// enqueues, and DoRefreshSpecificComponent drains it with one entry per recursive call.
        /// </summary>
        private Queue<ComponentToBeRefreshData> _ComponentsToBeRefreshed;
        /// <summary>
        /// True only while DoRefreshSpecificComponent is working through the queue; exposed
        /// read-only through IsRefreshInProgress.
        /// </summary>
        private bool _IsRefreshInProgress;

        #endregion

        #region Login

        /// <summary>
        /// Record count last seen by DoRefreshManagerStatus while the manager was running and the
        /// dictionary held exactly one record, so it only ever holds 0 or 1.
        /// </summary>
        private int _PrevNumberOfComponents;

        /// <summary>
        /// The credentials captured from the server record's logged-in event and replayed by
        /// DoLoginAttempt. The login-required and clear-credentials events reset both to empty,
        /// which stops the replay.
        /// </summary>
        private string _Username;
        private string _Password;

        #endregion

        #region Parent Components

        /// <summary>
        /// Filled by the current server record's GetLocalComponents during
        /// LoadComponentsFromServer; the out argument swaps in a new dictionary on every load.
        /// </summary>
        private Dictionary<string, string> _ParentComponents;

        #endregion

        #endregion

        #region Public Members

        /// <summary>
        /// Returns the dictionary's live Values view, not a snapshot. Enumerating it while a
        /// background operation adds or removes records throws InvalidOperationException; Sites
        /// shows the locked-copy alternative.
        /// </summary>
        public ICollection<SolsaVelRecord> Components
        {
            get { return _Components.Values; }
        }

        /// <summary>
        /// Returns whatever dictionary the last LoadComponentsFromServer stored, so a reference
        /// held across a components reload no longer matches the field.
        /// </summary>
        public Dictionary<string, string> ParentComponents
        {
            get
            {
                return this._ParentComponents;
            }
        }

        /// <summary>
        /// The manager record is built once in the constructor and never replaced in this class,
        /// unlike the server record, which lives in _Components.
        /// </summary>
        public SolsaVelManagerRecord Manager
        {
            get
            {
                return _Manager;
            }
        }

        /// <summary>
        /// Builds a new list on each read by filtering the records by type under the dictionary
        /// lock, so callers can iterate it while the background operations keep changing the
        /// dictionary; each read costs a pass over every record.
        /// </summary>
        public List<SolsaVelSiteRecord> Sites
        {
            get
            {
                List<SolsaVelSiteRecord> _Sites = new List<SolsaVelSiteRecord>();

                lock (_Components)
                {
                    foreach (SolsaVelRecord info in _Components.Values)
                    {
                        if (info is SolsaVelSiteRecord)
                            _Sites.Add((SolsaVelSiteRecord)info);
                    }
                }

                return _Sites;
            }
        }

        /// <summary>
        /// Unlocked direct lookup: an unknown name throws KeyNotFoundException, unlike GetComponent
        /// and TryGetComponent, which return null or false instead.
        /// </summary>
        public SolsaVelRecord this[string PhysicalName]
        {
            get
            {
                return this._Components[PhysicalName];
            }
        }

        /// <summary>
        /// Setting this only changes which key later lookups use; it neither moves nor creates a
        /// record.
        /// </summary>
        public string ServerPhysicalName
        {
            get { return _ServerPhysicalName; }
            set { this._ServerPhysicalName = value; }
        }

        public bool IsRefreshInProgress
        {
            get { return _IsRefreshInProgress; }
        }

        /// <summary>
        /// Resolves the current server through TryGetComponent and returns null when the name is
        /// empty or absent; a record under that key that is not a server record makes the cast
        /// throw InvalidCastException.
        /// </summary>
        public SolsaVelServerRecord Server
        {
            get
            {
                SolsaVelRecord component;

                if (this.TryGetComponent(this._ServerPhysicalName, out component))
                    return (SolsaVelServerRecord)component;

                return null;
            }
        }

        /// <summary>
        /// Stored as given; ManagerURL and LoadServer derive everything from this string, and
        /// LoadServer does nothing while it is null or empty.
        /// </summary>
        public string ServerURL
        {
            get { return this._ServerURL; }
            set { this._ServerURL = value; }
        }

        public string ManagerURL
        {
            get
            {
                if (this._ServerURL == null)
                    return null;

                string url = string.Empty;

                if (_ServerURL.ToLower().StartsWith("https"))
                {
                    url = this._ServerURL.ToLower().Remove(0, 8);
                }
                else if (_ServerURL.ToLower().StartsWith("http"))
                {
                    url = this._ServerURL.ToLower().Remove(0, 7);
                }
                else if (_ServerURL.ToLower().StartsWith("net.pipe"))
                {
                    url = this._ServerURL.ToLower().Remove(0, 11);
                }

                // A binding not listed here leaves url without any scheme.
                switch (this._ManagerBinding)
                {
                    case FENROBEXProxyFactory.Bindings.BasicHttp:
                        url = "http://" + url + "Manager";
                        break;
                    case FENROBEXProxyFactory.Bindings.NamedPipes:
                        url = "net.pipe://" + url + "Manager";
                        break;
                    case FENROBEXProxyFactory.Bindings.Https:
                        url = "https://" + url + "Manager";
                        break;
                }

                return url;
            }
        }

        /// <summary>
        /// Chooses only the scheme of ManagerURL; the host part always comes from ServerURL.
        /// </summary>
        public FENROBEXProxyFactory.Bindings ManagerBinding
        {
            get { return this._ManagerBinding; }
            set { this._ManagerBinding = value; }
        }

        public FENROBEXProxyFactory.Bindings ServerBinding
        {
            get { return this._ServerBinding; }
            set { this._ServerBinding = value; }
        }

        /// <summary>
        /// Returns whether the manager reports that an upgrade is needed;
        /// false when the manager cannot be reached
        /// </summary>
        public bool IsServerNeedsUpgrade
        {
            get 
            {
                try
                {
                    // Each read builds its own manager proxy and disposes it before returning;
                    // exception types other than the two caught below propagate to the caller.
                    using (FENROBEXManagerProxy proxy = new FENROBEXManagerProxy(new Uri(this.ManagerURL),
                                                        this.ManagerBinding, Globals.SecurityMode, Globals.IgnoreSSLErrors))
                    {
                        bool result = proxy.IsUpgradeNeeded;
                        return result;
                    }
                }
                catch (CommunicationException)
                {
                    return false;
                }
                catch (ServerException)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Read by DoLoginAttempt on each LoginAttempt tick; an empty name or password makes that
        /// operation do nothing.
        /// </summary>
        public string UserName
        {
            get { return this._Username; }
            set { this._Username = value; }
        }

        public string Password
        {
            get { return this._Password; }
            set { this._Password = value; }
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Integer ids shared by SetPeriodicOperation, Run and GetHandlers. Each member name
        /// matches a private method named Do plus that name, and GetHandlers builds the handlers
        /// from this enum type.
        /// </summary>
        public enum ComponentsRepositoryOperations
        {
            RefreshComponents = 0,
            RefreshManagerStatus = 1,
            RefreshServerStatus = 2,
            RefreshSpecificComponent = 3,
            RefreshServer = 4,
            RefreshComponentsStatus = 5,
            GetNotifications = 6,
            LoginAttempt = 7,
            RefreshGeneralComponentStatus = 8
        }

        /// <summary>
        /// Registers the nine periodic operations, all with false as third argument, then creates
        /// the queue, the manager record and empty credentials. The dictionary is only filled when
        /// the background thread starts and OnThreadStarting runs CleanAndRefreshAll.
        /// </summary>
        public SolsaVelRepository()
            : base("Components Repository", SERVICE_RESOLUTION)
        {
            _SuppressNotifyRepositoryChangedEvent = false;
            _SuppressBindingCheckup = false;

            // components
            this._Components = new Dictionary<string, SolsaVelRecord>();
            this._ParentComponents = new Dictionary<string, string>();

            SetPeriodicOperation((int)ComponentsRepositoryOperations.RefreshManagerStatus,
                                 this.DEFAULT_DELAY_BETWEEN_MANAGER_STATUS_REFRESH, false);
            SetPeriodicOperation((int)ComponentsRepositoryOperations.RefreshServerStatus,
                                 this.DEFAULT_DELAY_BETWEEN_SERVER_STATUS_REFRESH, false);
            SetPeriodicOperation((int)ComponentsRepositoryOperations.RefreshServer,
                                 this.DEFAULT_DELAY_BETWEEN_SERVER_REFRESH, false);
            SetPeriodicOperation((int)ComponentsRepositoryOperations.RefreshComponentsStatus,
                                 this.DEFAULT_DELAY_BETWEEN_COMPONENT_STATUS_REFRESH, false);
            SetPeriodicOperation((int)ComponentsRepositoryOperations.RefreshComponents,
                                 this.DEFAULT_DELAY_BETWEEN_COMPONENTS_REFRESH, false);
            SetPeriodicOperation((int)ComponentsRepositoryOperations.GetNotifications,
                                 this.DEFAULT_DELAY_BETWEEN_NOTIFICATIONS_REFRESH, false);
            SetPeriodicOperation((int)ComponentsRepositoryOperations.RefreshSpecificComponent,
                                 this.DEFAULT_DELAY_BETWEEN_SPECIFIC_COMPONENT_REFRESH, false);
            SetPeriodicOperation((int)ComponentsRepositoryOperations.RefreshGeneralComponentStatus,
                                 this.DEFAULT_DELAY_BETWEEN_GENERAL_COMPONENT_STATUS_REFRESH, false);
            SetPeriodicOperation((int)ComponentsRepositoryOperations.LoginAttempt,
                                 this.DEFAULT_LOGIN_ATTEMPT, false);

            // The manager gets a descriptor with only its type set; it is never stored in
            // _Components.
            SolsaVelDescriptor descriptor = new SolsaVelDescriptor();
            descriptor.ComponentType = SolsaVelType.Manager;

            this._IsRefreshInProgress = false;
            this._ComponentsToBeRefreshed = new Queue<ComponentToBeRefreshData>();
            this._Manager = new SolsaVelManagerRecord(descriptor);
            // The manager's IP-mismatch and SSL events are forwarded unchanged to this
            // repository's events of the same names.
            this._Manager.eLocalMachineIPAndServerIPAreDifferent += new SolsaVelManagerRecord.NotifyLocalMachineIPAndServerIPAreDifferent__delegate(_Manager_eLocalMachineIPAndServerIPAreDifferent);
            this._Manager.eSslPolicyErrors += new SolsaVelManagerRecord.NotifySslPolicyErrors__delegate(Manager_eSslPolicyErrors);

            // Starting at 0 lets the first manager refresh that sees a running manager and exactly
            // one record raise eRepositoryChanged.
            this._PrevNumberOfComponents = 0;
            this._Username = string.Empty;
            this._Password = string.Empty;

            Globals.Log.Report(LogType.FILE, "FENROBEX Repository initialized.", "system");
        }

        /// <summary>
        /// Empties the dictionary under the lock and then does a full reload; the dictionary stays
        /// empty between the two steps, and readers may see that.
        /// </summary>
        public void CleanAndRefreshAll()
        {
            lock (_Components)
            {
                _Components.Clear();
            }

            RefreshAll();
        }

        #endregion

        #region Refresh

        /// <summary>
        /// Wraps InitializeOnStartup in the suppression flag so that the reload ends with one
        /// eRepositoryChanged, even when it throws. The flag is a single bool rather than a count:
        /// DoRefreshServer and DoRefreshComponents, called inside, set it back to false in their
        /// own finally blocks and raise the event there as well.
        /// </summary>
        public void RefreshAll()
        {
            try
            {
                // suppress the repository changed event handling while creating new repository
                _SuppressNotifyRepositoryChangedEvent = true;

                Globals.Log.Report(LogType.FILE, "Repository for server " + _ServerPhysicalName + "Refresh All has been initiated.", "system");

                this.InitializeOnStartup();
            }
            finally
            {
                _SuppressNotifyRepositoryChangedEvent = false;

                // raise the RepositoryChanged event
                NotifyRepositoryChanged();
            }
        }

        /// <summary>
        /// Order matters. The manager refresh fetches the version that LoadServer copies onto a new
        /// server record, and the server record must exist before components are loaded from it.
        /// Statuses are refreshed only after the records exist, and notifications and the binding
        /// check also need the server record, returning early without it.
        /// </summary>
        public void InitializeOnStartup()
        {

            this.DoRefreshManagerStatus();

            if (this._Manager == null) return;

            this.DoRefreshServer();
            this.DoRefreshComponents();
            this.DoRefreshComponentsStatus();

            this.DoGetNotifications();

            // Once the check has raised eSecurityEnabledWithoutSSL, _SuppressBindingCheckup stays
            // true and nothing in this class resets it, so later full refreshes skip the check.
            if (_SuppressBindingCheckup == false)
                if (this.CheckServerURLAndBinding())
                    _SuppressBindingCheckup = true;
        }


        #endregion

        #region Refresh Interval Methods

        #region Sites

        /// <summary>
        /// Reloads a site's component list and then its statuses; names that are empty, absent or
        /// not sites are ignored. LoadSiteComponents calls back into this method for each nested
        /// site, so one refresh walks the whole site tree below the given site.
        /// </summary>
        private void RefreshSite(string PhysicalName)
        {
            if (string.IsNullOrEmpty(PhysicalName)) return;

            if (!this._Components.ContainsKey(PhysicalName))
                return;

            SolsaVelSiteRecord siteComponent = this._Components[PhysicalName] as SolsaVelSiteRecord;

            if (siteComponent == null)
                return;

            this.LoadSiteComponents(PhysicalName);

            siteComponent.RefreshStatuses();
        }

        #endregion

        #region Nodes

        /// <summary>
        /// Refreshes one node's data; names that are empty, absent or not nodes are ignored.
        /// </summary>
        private void RefreshNode(string PhysicalName)
        {
            if (string.IsNullOrEmpty(PhysicalName)) return;

            if (!this._Components.ContainsKey(PhysicalName))
                return;

            SolsaVelNodeRecord node = this._Components[PhysicalName] as SolsaVelNodeRecord;

            if (node == null)
                return;

            node.RefreshData();
        }

        #endregion

        #region Servers

        /// <summary>
        /// Like the other public Refresh methods below, this only hands the operation id to the
        /// base class's Run instead of calling the Do method directly.
        /// </summary>
        public void RefreshServer()
        {
            this.Run((int)ComponentsRepositoryOperations.RefreshServer);
        }

        #endregion

        #region Components

        /// <summary>
        /// Requests the full DoRefreshComponents reload; the status-changed handler calls this when
        /// the server switches to Running.
        /// </summary>
        public void RefreshComponents()
        {
            this.Run((int)ComponentsRepositoryOperations.RefreshComponents);
        }

        #endregion

        #region Components Status

        public void RefreshStatuses()
        {
            this.Run((int)ComponentsRepositoryOperations.RefreshComponentsStatus);
        }

        #endregion

        #region Servers Status

        public void RefreshServersStatus()
        {
            this.Run((int)ComponentsRepositoryOperations.RefreshServerStatus);
        }

        #endregion

        #region Notifications

        public void RefreshNotifications()
        {
            this.Run((int)ComponentsRepositoryOperations.GetNotifications);
        }

        #endregion

        #region Specific Component

        /// <summary>
        /// Runs DoRefreshSpecificComponent, which returns at once while the queue is empty.
        /// </summary>
        public void RefreshSpecificComponent()
        {
            this.Run((int)ComponentsRepositoryOperations.RefreshSpecificComponent);
        }

        #endregion

        #region Manager

        public void RefreshManagerStatus()
        {
            this.Run((int)ComponentsRepositoryOperations.RefreshManagerStatus);
        }

        #endregion

        #region Login

        /// <summary>
        /// Runs DoLoginAttempt, which does nothing until credentials have been stored.
        /// </summary>
        public void LoginAttempt()
        {
            this.Run((int)ComponentsRepositoryOperations.LoginAttempt);
        }

        #endregion

        #endregion

        #region Supplemental Methods

        /// <summary>
        /// Queue the specified component's PhysicalName to be refreshed in the next pass
        /// </summary>
        /// <param name="physicalName"></param>
        /// <param name="type"></param>
        public void AddComponentToRefreshQueue(string physicalName, SolsaVelInfo.ComponentType type)
        {
            // Duplicates are not filtered, so queuing the same name twice refreshes it twice.
            // CreateComponent calls this while holding the dictionary lock.
            ComponentToBeRefreshData data = new ComponentToBeRefreshData()
            {
                PhysicalName = physicalName,
                ComponentType = type
            };

            this._ComponentsToBeRefreshed.Enqueue(data);

            Globals.Log.Report(LogType.FILE, "Component " + physicalName + " has been marked for refresh.", "system");

            // Running the operation right away means a queued entry does not wait for the 5-second
            // period, and DoRefreshSpecificComponent drains every queued entry in one pass.
            this.Run((int)ComponentsRepositoryOperations.RefreshSpecificComponent);
        }

        /// <summary>
        /// Removes the current server's child records from the dictionary and calls the server
        /// record's ClearComponents. It returns without an event when the server record is missing
        /// or lists no children.
        /// </summary>
        public void CleanServerComponents()
        {
            if (!_Components.ContainsKey(this._ServerPhysicalName))
                return;

            SolsaVelServerRecord server = this._Components[this._ServerPhysicalName] as SolsaVelServerRecord;

            // The child names are read before the lock is taken, and the removal works on that
            // list.
            List<string> children = server.LocalComponents;

            if (children.Count == 0) return;

            Globals.Log.Report(LogType.FILE, "Clearing server's " + this._ServerPhysicalName + " components.", "system");

            lock (_Components)
            {
                foreach (string child in children)
                    _Components.Remove(child);

                server.ClearComponents();
            }

            server.ClearComponents();

            // Raised outside the lock; while DoRefreshComponents runs, the suppression flag
            // swallows it.
            NotifyRepositoryChanged();
        }

        #endregion

        #region Component Management

        // -------------------------------------------------------------------
        // Load new servers (should become obsaolete when manager is implemented on LIS servers)
        // -------------------------------------------------------------------
        private void LoadServersFromConfig()
        {
            this.LoadServer();
        }

        /// <summary>
        /// Loads the local server record through the manager
        /// </summary>
        private void LoadServer()
        {
            // With a null URL, ManagerURL would return null and new Uri would throw
            // ArgumentNullException, so nothing is attempted.
            if (string.IsNullOrEmpty(_ServerURL)) return;

            bool changed = false;
            bool serverNotRunning = false;

            SolsaVelServerRecord _ServerRecord = null;
            Uri URL = new Uri(this.ManagerURL);
            string LocalPhysicalName = string.Empty;

            // A short-lived manager proxy asks only for the physical name the manager uses for its
            // local server; the proxy is disposed before the dictionary is touched.
            using (FENROBEXManagerProxy proxy = new FENROBEXManagerProxy(URL, this._ManagerBinding, Globals.SecurityMode, Globals.IgnoreSSLErrors))
            {
                proxy.eSslPolicyErrors += new FENROBEXManagerProxy.NotifySslPolicyErrors__delegate(Proxy_eSslPolicyErrors);

                try
                {
                    // A CommunicationException means the manager could not be reached and marks
                    // the server as not running; a ServerException leaves LocalPhysicalName empty,
                    // so the current name is kept.
                    LocalPhysicalName = proxy.LocalServerPhysicalName;
                }
                catch (CommunicationException)
                {
                    serverNotRunning = true;
                }
                catch (ServerException)
                {
                    // For the new connection process this exeption must be ignored.
                }
            }

            Globals.Log.Report(LogType.FILE, "Server " + this._ServerPhysicalName + " loaded.", "system");

            // When the manager was unreachable, every record is dropped, and a fresh server record
            // under the current name is built below.
            lock (_Components)
            {
                if (serverNotRunning)
                {
                    _Components.Clear();
                }

                if (!this._Components.ContainsKey(this.ServerPhysicalName))
                {
                    SolsaVelDescriptor descriptor = new SolsaVelDescriptor();
                    // Chooses the new record's key. It is the current name when the manager gave
                    // none, the server URL when the manager reports Globals.Default_Server, and
                    // otherwise the manager's name. For example, with ServerPhysicalName S1 and a
                    // manager reporting S2, the record is stored under S2 and S1 is renamed below.
                    if (string.IsNullOrEmpty(LocalPhysicalName))
                        descriptor.PhysicalName = this.ServerPhysicalName;
                    else if (LocalPhysicalName == Globals.Default_Server)
                        descriptor.PhysicalName = this._ServerURL;
                    else
                        descriptor.PhysicalName = LocalPhysicalName;

                    _ServerRecord = new SolsaVelServerRecord(descriptor, this._ServerURL);

                    // The first check used the current name and this one uses the chosen key. If a
                    // record already exists under the chosen key, the method returns from inside
                    // the lock. That skips the manager update, the rename, eServerLoaded and
                    // eRepositoryChanged.
                    if (this._Components.ContainsKey(_ServerRecord.PhysicalName))
                        return;

                    // The version comes from DoRefreshManagerStatus, which InitializeOnStartup
                    // runs before this.
                    if (this.Manager.Version != null)
                        _ServerRecord.Version = this.Manager.Version;

                    _ServerRecord.Binding = this._ServerBinding;

                    // All nine server-record events are wired here; CreateServerWithExistingDB and
                    // the private CreateServer wire different, smaller sets.
                    _ServerRecord.eComponentStatusChanged += new SolsaVelRecord.NotifyComponentStatusChanged__delegate(serverRecord_eComponentStatusChanged);
                    _ServerRecord.eRemoveRepository += new SolsaVelServerRecord.NotifyRemoveRepository__delegate(serverRecord_eRemoveRepository);
                    _ServerRecord.eLoginRequired += new SolsaVelServerRecord.NotifyLoginRequired__delegate(serverRecord_eLoginRequired);
                    _ServerRecord.eLoggedIn += new SolsaVelServerRecord.NotifyLoggedIn__delegate(serverRecord_eLoggedIn);
                    _ServerRecord.eStatusChanged += new SolsaVelServerRecord.NotifyStatusChanged__delegate(serverRecord_eStatusChanged);
                    _ServerRecord.eNoMoreUpgradedComponents += new SolsaVelServerRecord.NotifyNoMoreUpgradedComponents__delegate(SolsaVelRepository_eNoMoreUpgradedComponents);
                    _ServerRecord.eURLAndBindingChanged += new SolsaVelServerRecord.NotifyURLAndBindingChanged__delegate(serverRecord_eURLAndBindingChanged);
                    _ServerRecord.eSslPolicyErrors += new SolsaVelServerRecord.NotifySslPolicyErrors__delegate(component_eSslPolicyErrors);
                    _ServerRecord.eClearUserCredentials += new SolsaVelServerRecord.NotifyClearUserCredentials__delegate(serverRecord_eClearUserCredentials);

                    this._Components.Add(_ServerRecord.PhysicalName, _ServerRecord);

                    changed = true;
                }

                // The manager is pointed at the server URL on every pass that gets this far, even
                // when no record was added. It is linked to a server record only when one was
                // created in this pass.
                this._Manager.ServerURL = new Uri(this._ServerURL);

                if (_ServerRecord != null)
                    this._Manager.RelatedServer = _ServerRecord;

                // eServerPhysicalNameChanged is raised before ServerPhysicalName changes. It
                // passes the server URI just given to the manager, the new key, the server
                // binding, the old name and the manager's reported name. For the default server
                // the new key is the URL, so the URL becomes the physical name.
                if (LocalPhysicalName == Globals.Default_Server)
                {
                    if (this.ServerPhysicalName != _ServerURL)
                    {
                        NotifyServerPhysicalNameChanged(this._Manager.ServerURL, _ServerURL, this._ServerBinding, this.ServerPhysicalName, LocalPhysicalName);
                        this.ServerPhysicalName = _ServerURL;
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(LocalPhysicalName) == false &&
                        this.ServerPhysicalName != LocalPhysicalName)
                    {
                        NotifyServerPhysicalNameChanged(this._Manager.ServerURL, LocalPhysicalName, this._ServerBinding, this.ServerPhysicalName, LocalPhysicalName);
                        this.ServerPhysicalName = LocalPhysicalName;
                    }
                }

                // Raised while the lock is held on every pass that reaches this point, even when
                // the record already existed; the suppression flag does not cover it.
                NotifyServerLoaded(this, new RepositoryItemEventArgs(this._ServerPhysicalName, true, false));
            }

            // eRepositoryChanged follows after the lock is released, and only when a record was
            // added.
            if (changed)
                NotifyRepositoryChanged();
        }

        /// <summary>
        /// Empties the stored credentials so DoLoginAttempt stops replaying them; the server name
        /// argument is not used.
        /// </summary>
        private void serverRecord_eClearUserCredentials(string serverPhysicalName)
        {
            this._Username = string.Empty;
            this._Password = string.Empty;
        }

        /// <summary>
        /// Applies a new URL and binding only for the current server, and only when that record's
        /// connection check succeeds; otherwise nothing changes. After adopting them, it asks the
        /// server record for a LocalServerOperation.
        /// </summary>
        private void serverRecord_eURLAndBindingChanged(string serverPhysicalName, FENROBEXProxyFactory.Bindings binding, Uri url)
        {
            if (this.Server.PhysicalName != serverPhysicalName)
                return;

            if (this.Server.CheckServerConnection())
            {
                this._ServerBinding = binding;
                this._ServerURL = url.ToString();

                this.Server.RequestOperation(FENROBEX.Server.Common.Server.OperationRequestType.LocalServerOperation,
                                                       null,
                                                       15);

                return;
            }
        }

        private void ChangeServerURLAndBinding(SolsaVelServerRecord serverRecord)
        {
            string newURL = this._ServerURL;

            if (serverRecord.Binding == FENROBEXProxyFactory.Bindings.BasicHttp)
            {
                serverRecord.Binding = FENROBEXProxyFactory.Bindings.Https;
                newURL = _ServerURL.ToString().Replace("http", "https");
                serverRecord.ServerURL = new Uri(newURL);

                this._ServerBinding = FENROBEXProxyFactory.Bindings.Https;
                this._ServerURL = newURL;
            }
            else if (serverRecord.Binding == FENROBEXProxyFactory.Bindings.Https)
            {
                serverRecord.Binding = FENROBEXProxyFactory.Bindings.BasicHttp;
                newURL = _ServerURL.ToString().Replace("https", "http");
                serverRecord.ServerURL = new Uri(newURL);

                this._ServerBinding = FENROBEXProxyFactory.Bindings.BasicHttp;
                this._ServerURL = newURL;
            }
            else if (serverRecord.Binding == FENROBEXProxyFactory.Bindings.NamedPipes)
            {
                serverRecord.Binding = FENROBEXProxyFactory.Bindings.BasicHttp;
                newURL = _ServerURL.ToString().Replace("net.pipe", "http");
                serverRecord.ServerURL = new Uri(newURL);

                this._ServerBinding = FENROBEXProxyFactory.Bindings.BasicHttp;
                this._ServerURL = newURL;
            }
        }

        /// <summary>
        /// Forwards the manager record's IP-mismatch event unchanged.
        /// </summary>
        void _Manager_eLocalMachineIPAndServerIPAreDifferent(string serverPhysicalName)
        {
            this.NotifyLocalMachineIPAndServerIPAreDifferent(serverPhysicalName);
        }

        /// <summary>
        /// A server status change is not handled inline: the server is queued, and
        /// DoRefreshSpecificComponent turns the entry into a RefreshServer run.
        /// </summary>
        void serverRecord_eStatusChanged(string serverPhysicalName)
        {
            this.AddComponentToRefreshQueue(serverPhysicalName, SolsaVelInfo.ComponentType.Server);
        }

        /// <summary>
        /// Keeps the credentials that just succeeded so DoLoginAttempt can replay them while the
        /// server reports that a login is required.
        /// </summary>
        void serverRecord_eLoggedIn(string serverPhysicalName, string username, string password)
        {
            this._Username = username;
            this._Password = password;

            this.NotifyLoggedIn(serverPhysicalName);
        }

        /// <summary>
        /// Clears the credentials before raising eLoginRequired, so DoLoginAttempt stops retrying
        /// the old ones.
        /// </summary>
        void serverRecord_eLoginRequired(string serverPhysicalName)
        {
            this._Username = string.Empty;
            this._Password = string.Empty;

            this.NotifyLoginRequired(serverPhysicalName);
        }

        /// <summary>
        /// Forwards with the current server name, since the record's event carries no argument.
        /// </summary>
        void serverRecord_eRemoveRepository()
        {
            this.NotifyRemoveRepository(this._ServerPhysicalName);
        }

        void SolsaVelRepository_eNoMoreUpgradedComponents(string serverPhysicalName)
        {
            this.NotifyNoMoreUpgradedComponentes(serverPhysicalName);
        }

        // -------------------------------------------------------------------
        // Obtain the components of the specified configured server
        // -------------------------------------------------------------------
        private void LoadComponentsFromServer(string physicalName)
        {
            // Creates a record for each descriptor the server reports. Nothing happens when the
            // name is not a server record or when the manager says the server is not running.
            // Records that already exist are not replaced; CreateComponent queues them for a
            // refresh instead.
            if (string.IsNullOrEmpty(physicalName)) return;

            if (!this._Components.ContainsKey(physicalName))
                return;

            SolsaVelServerRecord _serverComponent = this._Components[physicalName] as SolsaVelServerRecord;

            if (_serverComponent == null)
                return;

            if (this._Manager == null)
                return;

            if (!this.Manager.IsServerRunning)
                return;

            // The field is cleared and then replaced through the out argument, so the Clear
            // empties the dictionary that earlier ParentComponents callers still hold.
            this._ParentComponents.Clear();
            List<SolsaVelDescriptor> components = _serverComponent.GetLocalComponents(out this._ParentComponents);

            // A null list leaves _ParentComponents as the server returned it and adds no records.
            if (components == null)
                return;

            Globals.Log.Report(LogType.FILE, "Loading components of server " + physicalName + "...", "system");

            foreach (SolsaVelDescriptor descriptor in components)
            {
                // SuppressEvent is false, but while DoRefreshComponents runs, the repository-wide
                // flag still silences each eRepositoryChanged.
                this.CreateComponent(_serverComponent, descriptor, false);
            }
        }

        /// <summary>
        /// Loads components from all of the configured sites
        /// </summary>
        private void LoadComponentsFromSites()
        {
            // Uses the Sites snapshot, so sites added during the loop are not visited; nested
            // sites are still reached through LoadSiteComponents calling RefreshSite.
            List<SolsaVelSiteRecord> _Sites = this.Sites;

            _Sites.ForEach(delegate(SolsaVelSiteRecord Site)
            {
                this.LoadSiteComponents(Site.PhysicalName);
            });
        }

        /// <summary>
        /// Loads components from the sites that belong to 
        /// the specified configured server
        /// </summary>
        /// <param name="physicalName">The physical name of the configured server</param>
        private void LoadComponentsFromSitesOfServer(string physicalName)
        {
            if (string.IsNullOrEmpty(physicalName)) return;

            if (!this._Components.ContainsKey(physicalName))
                return;

            // The direct cast throws InvalidCastException if the name belongs to a non-server
            // record. Each child name is then tried as a site, and LoadSiteComponents ignores
            // names that are not sites.
            SolsaVelServerRecord _ServerRecord = (SolsaVelServerRecord)this._Components[physicalName];

            List<string> _Sites = _ServerRecord.LocalComponents;

            foreach (string site in _Sites)
            {
                this.LoadSiteComponents(site);
            }
        }

        /// <summary>
        /// Loads the components of the specified configured site
        /// </summary>
        /// <param name="physicalName">The physical name of the configured site</param>
        private void LoadSiteComponents(string physicalName)
        {
            // Empty or unknown names are ignored. Any exception inside, from the remote call or
            // from a nested site, is swallowed by the empty catch. That can leave the site with a
            // partly rebuilt list and no event.
            if (string.IsNullOrEmpty(physicalName)) return;

            if (!this._Components.ContainsKey(physicalName))
                return;

            bool Changed = false;
            try
            {
                SolsaVelSiteRecord Site = this._Components[physicalName] as SolsaVelSiteRecord;

                if (Site != null)
                {
                    Site.ClearComponents();

                    Globals.Log.Report(LogType.FILE, "Loading components of site " + physicalName + "...", "system");

                    List<RequestComponentInfo> SiteComponents = Site.GetSiteComponents();

                    SiteComponents.ForEach(delegate(RequestComponentInfo siteComponent)
                    {
                        // The LocalComponents check keeps a name already present from being added
                        // again.
                        if (!Site.LocalComponents.ContainsKey(siteComponent.PhysicalName))
                        {
                            Site.AddComponent(siteComponent.PhysicalName, siteComponent);

                            Changed = true;
                        }

                        // Nested sites are refreshed recursively, depth first, while the outer
                        // list is still being walked.
                        if (siteComponent.ComponentType == SolsaVelType.Site)
                        {
                            this.RefreshSite(siteComponent.PhysicalName);
                        }

                        Globals.Log.Report(LogType.FILE, "Loaded component " + siteComponent.PhysicalName + " for site " + physicalName, "system");
                    });

                    if (SiteComponents.Count >= 0)
                        Changed = true;

                    if (Site.Jobs.Count >= 0 || Site.Templates.Count >= 0)
                        Changed = true;

                    // The item event names the site itself, not the children that were added.
                    if (Changed)
                        NotifyItemRepositoryChanged(this, new RepositoryItemEventArgs(Site.PhysicalName, true, false));
                }
            }
            catch { }
        }

        /// <summary>
        /// Context: This method is used by those who have a site either physically or configured. The 
        /// get the component info that this site has ("components") regardless of whether or not it is 
        /// configured in the LISSystemsConfiguration and available in their FENROBEX program.
        /// </summary>
        /// <param name="sitePhysicalName"></param>
        /// <returns></returns>
        public List<RequestComponentInfo> GetSiteComponentInfoList(string sitePhysicalName)
        {
            // Asks the site record for a fresh list on every call instead of reading its cached
            // dictionary. An unknown name yields an empty list, a record that is not a site makes
            // the cast throw InvalidCastException, and a null name makes TryGetValue throw
            // ArgumentNullException.
            SolsaVelRecord got;
            if (this._Components.TryGetValue(sitePhysicalName, out got))
            {
                return ((SolsaVelSiteRecord)got).GetSiteComponents();
            }

            return new List<RequestComponentInfo>();
        }

        /// <summary>
        /// Context: This method is used by those who have a site either physically or configured. The 
        /// get the list of physical names (keys) of the RequestComponentInfo objects that this site has ("components")
        /// regardless of whether or not it is configured in the LISSystemsConfiguration and available in their FENROBEX program.
        /// </summary>
        /// <param name="sitePhysicalName"></param>
        /// <returns></returns>
        public Dictionary<string, RequestComponentInfo> GetPhysicalNamesOfSiteComponents(string sitePhysicalName)
        {
            // Returns the site record's LocalComponents; empty names and non-site records give a
            // new empty dictionary, but an unknown non-empty name makes the indexer throw
            // KeyNotFoundException.
            if (string.IsNullOrEmpty(sitePhysicalName))
                return new Dictionary<string, RequestComponentInfo>();

            SolsaVelSiteRecord site = this._Components[sitePhysicalName] as SolsaVelSiteRecord;

            if (site == null)
                return new Dictionary<string, RequestComponentInfo>();

            return site.LocalComponents;
        }

        /// <summary>
        /// Locked lookup that returns null for empty or unknown names; the catch also turns any
        /// failure into null.
        /// </summary>
        public SolsaVelRecord GetComponent(string physicalName)
        {
            if (string.IsNullOrEmpty(physicalName))
                return null;

            try
            {
                lock (_Components)
                {
                    if (!this._Components.ContainsKey(physicalName))
                        return null;
                    else
                        return this._Components[physicalName];
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Locks even when the caller already holds the lock: a C# lock is reentrant for the same
        /// thread, so ResetLocalServer can call this inside its own lock.
        /// </summary>
        public bool TryGetComponent(string physicalName, out SolsaVelRecord Component)
        {
            Component = null;

            if(string.IsNullOrEmpty(physicalName))
                return false;

            lock (_Components)
            {
                return this._Components.TryGetValue(physicalName, out Component);
            }
        }

        /// <summary>
        /// Gives the same result as Contains.
        /// </summary>
        public bool IsComponentAccessible(string physicalName)
        {
            if (!this.Contains(physicalName))
                return false;

            return true;
        }

        /// <summary>
        /// Retrieves the physical name of the related site if exists, 
        /// otherwise, null is returned
        /// </summary>
        /// <param name="physicalName"></param>
        /// <returns></returns>
        public string GetComponentSiteRelation(string physicalName)
        {
            // Returns the first site whose LocalComponents lists the name, in the order Sites
            // yields them. LocalComponents is a Dictionary, so a null name throws
            // ArgumentNullException.
            foreach (SolsaVelSiteRecord site in this.Sites)
            {
                if (site.LocalComponents.ContainsKey(physicalName))
                    return site.PhysicalName;
            }

            return null;
        }

        public bool Contains(string PhysicalName)
        {
            if(string.IsNullOrEmpty(PhysicalName))
                return false;
            
            lock (_Components)
            {
                return this._Components.ContainsKey(PhysicalName);
            }
        }

        /// <summary>
        /// Returns false without a current server record. Otherwise every record in the dictionary
        /// counts, including the server and the sites, and the first one with HasError set makes
        /// the result true.
        /// </summary>
        public bool ServerHasComponentsWithErrors()
        {
            if (this.Server == null)
                return false;

            lock (_Components)
            {
                foreach (KeyValuePair<string, SolsaVelRecord> component in _Components)
                {
                    if (component.Value.HasError)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Creates the node remotely through the server proxy and attaches it to the parent site
        /// when that site is known here. It then adds the local record and pushes name, device IP
        /// and GMT offset to the node with a 30-second timeout. Remote failures arrive as
        /// ComponentCreationFailedException from CreateNodeWithNewDB.
        /// </summary>
        public void CreateNode(string Username, string Password, DataSourceType DatabaseType, string ServerPhysicalName, NodeCreationData CreationData)
        {
            // An unknown server name makes the indexer throw KeyNotFoundException, and a
            // non-server record makes the cast throw InvalidCastException.
            SolsaVelServerRecord serverRecord = (SolsaVelServerRecord)this._Components[ServerPhysicalName];
            SolsaVelSiteRecord parentSiteRecord = null;

            if (serverRecord == null)
                throw new InvalidOperationException("Server not found");

            SolsaVelDescriptor NodeDescriptor = this.CreateNodeWithNewDB(CreationData.ParentPhysicalName, Username,
                                                                Password, DatabaseType,
                                                                serverRecord, CreationData.DatabaseServerName,
                                                                CreationData.DatabaseUserID,
                                                                CreationData.DatabasePassword);
            // The parent is attached before the local record exists, so RefreshSite reloads the
            // site from the server rather than from this dictionary; a parent that is not a site
            // record makes the cast throw.
            if (!string.IsNullOrEmpty(CreationData.ParentPhysicalName) && this.Contains(CreationData.ParentPhysicalName))
            {
                parentSiteRecord = (SolsaVelSiteRecord)this._Components[CreationData.ParentPhysicalName];

                FENROBEXSiteComponentData compData = new FENROBEXSiteComponentData();
                compData.ComponentType = NodeDescriptor.ComponentType;
                compData.PhysicalName = NodeDescriptor.PhysicalName;

                if (parentSiteRecord.AttachComponentToSite(CreationData.ParentPhysicalName, compData))
                    this.RefreshSite(CreationData.ParentPhysicalName);
            }

            // SuppressEvent is true because the item event at the end reports the change; if the
            // name already existed, the existing record is returned and queued for refresh.
            SolsaVelNodeRecord node = (SolsaVelNodeRecord)this.CreateComponent(serverRecord, NodeDescriptor, true);
            Dictionary<NodeParameter, object> config = new Dictionary<NodeParameter, object>();

            if (!string.IsNullOrEmpty(CreationData.NodeName))
                config.Add(NodeParameter.NodeName, CreationData.NodeName);
            if (!string.IsNullOrEmpty(CreationData.DeviceIP))
                config.Add(NodeParameter.DeviceIP, CreationData.DeviceIP);

            // The GMT offset is always sent, while the name and device IP are sent only when
            // non-empty.
            config.Add(NodeParameter.GMT_Offset, CreationData.GMTOffset);

            node.SetNodeConfig(config, TimeSpan.FromSeconds(30.0));

            Globals.Log.Report(LogType.Info, "Created node " + NodeDescriptor.PhysicalName + " successfully.", "system");

            // The item event names the parent site when one was attached, and otherwise the
            // server.
            if (parentSiteRecord != null)
                NotifyItemRepositoryChanged(this, new RepositoryItemEventArgs(parentSiteRecord.PhysicalName, true, false));
            else
                NotifyItemRepositoryChanged(this, new RepositoryItemEventArgs(ServerPhysicalName, true, false));
        }

        /// <summary>
        /// Registers an existing node database through the server proxy, attaches the node to its
        /// parent site if that site is known, and adds the local record with the repository event
        /// enabled; no item event is raised here.
        /// </summary>
        public void CreateNodeWithExistingDB(string SystemUserName, string SystemPassword, DataSourceType DatabaseType, string ServerPhysicalName, NodeCreationData CreationData)
        {
            SolsaVelServerRecord serverRecord = (SolsaVelServerRecord)this._Components[ServerPhysicalName];

            if (serverRecord == null)
                throw new InvalidOperationException("Server not found");

            SolsaVelDescriptor NodeDescriptor = this.CreateNodeWithExistingDB(CreationData.ParentPhysicalName, SystemUserName,
                                                                                     SystemPassword, DatabaseType, serverRecord,
                                                                                     CreationData.PhysicalName,
                                                                                     CreationData.DatabaseServerName,
                                                                                     CreationData.DatabaseName,
                                                                                     CreationData.DatabaseUserID,
                                                                                     CreationData.DatabasePassword);
            SolsaVelSiteRecord siteRecord;

            if (!string.IsNullOrEmpty(CreationData.ParentPhysicalName) && this.Contains(CreationData.ParentPhysicalName))
            {
                siteRecord = (SolsaVelSiteRecord)this._Components[CreationData.ParentPhysicalName];

                FENROBEXSiteComponentData compData = new FENROBEXSiteComponentData();
                compData.ComponentType = NodeDescriptor.ComponentType;
                compData.PhysicalName = NodeDescriptor.PhysicalName;

                if (siteRecord.AttachComponentToSite(CreationData.ParentPhysicalName, compData))
                    this.RefreshSite(CreationData.ParentPhysicalName);
            }

            // CreateComponent runs before the status check, so a node that needs an upgrade is
            // already in the dictionary when OlderComponentException is thrown.
            SolsaVelNodeRecord node = (SolsaVelNodeRecord)this.CreateComponent(serverRecord, NodeDescriptor, false);

            if (node.Status != SolsaVelStatus.UpgradeRequired)
            {
                Dictionary<NodeParameter, object> config = new Dictionary<NodeParameter, object>();
                config.Add(NodeParameter.GMT_Offset, CreationData.GMTOffset);

                node.SetNodeConfig(config, TimeSpan.FromSeconds(30.0));
            }
            else
            {
                throw new OlderComponentException("The component needs upgrade");
            }

            Globals.Log.Report(LogType.Info, "Created node " + NodeDescriptor.PhysicalName + " successfully.", "system");
        }

        /// <summary>
        /// Does nothing while the dictionary is empty. Otherwise it creates the site remotely and
        /// links it under its parent only when that parent is a known non-server record. It then
        /// adds the local record and sets the site name with a 30-second timeout.
        /// </summary>
        public void CreateSite(string SystemUserName, string SystemPassword, ServerOperation ActionID, DataSourceType DatabaseType, string ServerPhysicalName, NodeCreationData CreationData)
        {
            if (this._Components.Count == 0)
                return;

            SolsaVelServerRecord serverRecord = (SolsaVelServerRecord)this._Components[ServerPhysicalName];

            if (serverRecord == null)
                throw new InvalidOperationException("Server not found");

            SolsaVelDescriptor descriptor = this.CreateSiteWithNewDB(CreationData.ParentPhysicalName,
                                                              SystemUserName,
                                                              SystemPassword,
                                                              DatabaseType,
                                                              serverRecord,
                                                              CreationData.DatabaseServerName,
                                                              CreationData.DatabaseUserID,
                                                              CreationData.DatabasePassword);

            SolsaVelRecord parentRecord = null;

            SolsaVelSiteRecord siteRecord;

            // A parent that is the server record is left alone; any other known parent is cast to
            // a site record, which throws for a node.
            if (this.TryGetComponent(CreationData.ParentPhysicalName, out parentRecord))
            {
                if (!(parentRecord is SolsaVelServerRecord))
                {
                    if (this.Contains(CreationData.ParentPhysicalName))
                    {
                        siteRecord = (SolsaVelSiteRecord)this._Components[CreationData.ParentPhysicalName];

                        FENROBEXSiteComponentData compData = new FENROBEXSiteComponentData();
                        compData.ComponentType = descriptor.ComponentType;
                        compData.PhysicalName = descriptor.PhysicalName;

                        if (siteRecord.AttachComponentToSite(CreationData.ParentPhysicalName, compData))
                            this.RefreshSite(CreationData.ParentPhysicalName);
                    }
                }
            }

            // The record is added without eRepositoryChanged; the item event below, naming the
            // server, reports the change.
            SolsaVelSiteRecord node = (SolsaVelSiteRecord)this.CreateComponent(serverRecord, descriptor, true);

            if (!string.IsNullOrEmpty(CreationData.NodeName))
            {
                Dictionary<SiteParameter, object> config = new Dictionary<SiteParameter, object>();
                config.Add(SiteParameter.SiteName, CreationData.NodeName);
                node.SetSiteConfig(config, TimeSpan.FromSeconds(30.0));
            }

            Globals.Log.Report(LogType.Info, "Created site " + descriptor.PhysicalName + " successfully.", "system");

            //Notify the site managers of the creation of a site to restart.
            NotifyItemRepositoryChanged(this, new RepositoryItemEventArgs(ServerPhysicalName, true, false));
        }

        /// <summary>
        /// Unlike CreateSite, a server parent is handled too: the server attaches the site, and a
        /// RefreshServer run is requested. An unknown server name throws KeyNotFoundException from
        /// the indexer.
        /// </summary>
        public void CreateSiteWithExistingDB(string SystemUserName, string SystemPassword, ServerOperation ActionID, DataSourceType DatabaseType, string ServerPhysicalName, NodeCreationData CreationData)
        {
            SolsaVelServerRecord serverRecord = (SolsaVelServerRecord)this._Components[ServerPhysicalName];

            if (serverRecord == null)
                throw new InvalidOperationException("Server not found");

            SolsaVelDescriptor descriptor = this.CreateSiteWithExistingDB(CreationData.ParentPhysicalName,
                                                              SystemUserName,
                                                              SystemPassword,
                                                              DatabaseType,
                                                              serverRecord,
                                                              CreationData.PhysicalName,
                                                              CreationData.DatabaseServerName,
                                                              CreationData.DatabaseName,
                                                              CreationData.DatabaseUserID,
                                                              CreationData.DatabasePassword);

            SolsaVelRecord parentRecord;

            if (!string.IsNullOrEmpty(CreationData.ParentPhysicalName) && this.Contains(CreationData.ParentPhysicalName))
            {
                parentRecord = this._Components[CreationData.ParentPhysicalName];

                if (parentRecord is SolsaVelSiteRecord)
                {
                    SolsaVelSiteRecord siteRecord = (SolsaVelSiteRecord)this._Components[CreationData.ParentPhysicalName];

                    FENROBEXSiteComponentData compData = new FENROBEXSiteComponentData();
                    compData.ComponentType = descriptor.ComponentType;
                    compData.PhysicalName = descriptor.PhysicalName;

                    if (siteRecord.AttachComponentToSite(CreationData.ParentPhysicalName, compData))
                        this.RefreshSite(CreationData.ParentPhysicalName);
                }
                else if (parentRecord is SolsaVelServerRecord)
                {
                    SolsaVelServerRecord ServerRecord = (SolsaVelServerRecord)this._Components[CreationData.ParentPhysicalName];

                    if (ServerRecord.AttachComponentToServer(CreationData.ParentPhysicalName, descriptor.PhysicalName))
                        this.RefreshServer();
                }
            }

            SolsaVelSiteRecord node = (SolsaVelSiteRecord)this.CreateComponent(serverRecord, descriptor, true);

            if (!string.IsNullOrEmpty(CreationData.NodeName))
            {
                Dictionary<SiteParameter, object> config = new Dictionary<SiteParameter, object>();
                config.Add(SiteParameter.SiteName, CreationData.NodeName);
                node.SetSiteConfig(config, TimeSpan.FromSeconds(30.0));
            }
          

            Globals.Log.Report(LogType.Info, "Created site " + descriptor.PhysicalName + " successfully.", "system");

            NotifyItemRepositoryChanged(this, new RepositoryItemEventArgs(ServerPhysicalName, true, false));
        }

        /// <summary>
        /// When the URL text differs from the given physical name, that name must already be a
        /// server record here: a missing name returns an empty string, and a non-server record
        /// throws. When the two are equal, as for a server keyed by its URL, the check is skipped.
        /// The manager then creates the server database.
        /// </summary>
        public string CreateServer(Uri URL, DataSourceType DatabaseType, string ServerPhysicalName, NodeCreationData CreationData)
        {
            if (URL.ToString() != ServerPhysicalName)
            {
                SolsaVelRecord recordt = null;
                if (!this._Components.TryGetValue(ServerPhysicalName, out recordt))
                    return string.Empty;

                SolsaVelServerRecord serverRecord = recordt as SolsaVelServerRecord;

                if (serverRecord == null)
                    throw new InvalidOperationException("Server not found");
            }

            // Any CommunicationException or ServerException arrives wrapped in
            // ComponentCreationFailedException.
            SolsaVelDescriptor descriptor = this.CreateServerWithNewDB(DatabaseType,
                                                                           CreationData.DatabaseServerName,
                                                                           CreationData.DatabaseUserID,
                                                                           CreationData.DatabasePassword);

            if (descriptor == null)
                throw new NullReferenceException("new server is null");

            // The private CreateServer clears every record, including the old server and its
            // components, before adding the new one; SuppressEvent is false, so eRepositoryChanged
            // fires unless the flag is set.
            SolsaVelServerRecord node = this.CreateServer(URL, descriptor, false);

            // The current server name switches to the manager-assigned name, while the log line
            // below still prints the name passed in.
            this._ServerPhysicalName = node.PhysicalName;

            if (!string.IsNullOrEmpty(CreationData.NodeName))
            {
                Dictionary<ServerParameter, object> config = new Dictionary<ServerParameter, object>();
                config.Add(ServerParameter.ServerName, CreationData.NodeName);
                node.SetServerConfig(config, TimeSpan.FromSeconds(30.0));
            }

            Globals.Log.Report(LogType.Info, "Created server " + ServerPhysicalName + " successfully.", "system");

            NotifyItemRepositoryChanged(this, new RepositoryItemEventArgs(node.PhysicalName, true, false));

            // Returns the physical name the manager assigned to the new server.
            return descriptor.PhysicalName  ;
        }

        /// <summary>
        /// Finds the current server record under the given name or, failing that, under the URL
        /// text, and remembers which key held it; a name found under neither key returns without
        /// doing anything. After the manager registers the existing database, that entry is
        /// replaced by a new server record under the given name, and child records stay.
        /// </summary>
        public void CreateServerWithExistingDB(Uri URL, DataSourceType DatabaseType, string ServerPhysicalName, NodeCreationData CreationData)
        {
            string keyToRemove = ServerPhysicalName;

            SolsaVelRecord recordT = null;
            if (!this._Components.TryGetValue(ServerPhysicalName, out recordT))
            {
                if (!this._Components.TryGetValue(URL.ToString(), out recordT))
                    return;

                keyToRemove = URL.ToString();
            }

            SolsaVelServerRecord serverRecord = recordT as SolsaVelServerRecord;

            if (serverRecord == null)
                throw new InvalidOperationException("Server not found");

            this.CreateServerWithExistingDB(DatabaseType, serverRecord, CreationData.PhysicalName, CreationData.DatabaseServerName,
                                            CreationData.DatabaseName, CreationData.DatabaseUserID, CreationData.DatabasePassword);

            SolsaVelServerRecord node;

            lock (_Components)
            {
                _Components.Remove(keyToRemove);

                this._ServerPhysicalName = ServerPhysicalName;
                // The new record is built from a descriptor holding only a physical name, inside
                // the lock, so locked readers never see the dictionary between the removal and the
                // insert.
                node = new SolsaVelServerRecord(new SolsaVelDescriptor { PhysicalName = this._ServerPhysicalName }, URL);

                // Only three handlers are attached here. Login, credential, status,
                // URL-and-binding and removal events from this record do not reach the repository,
                // unlike for a record built by LoadServer.
                node.eComponentStatusChanged += new SolsaVelRecord.NotifyComponentStatusChanged__delegate(serverRecord_eComponentStatusChanged);
                node.eNoMoreUpgradedComponents += new SolsaVelServerRecord.NotifyNoMoreUpgradedComponents__delegate(SolsaVelRepository_eNoMoreUpgradedComponents);
                node.eSslPolicyErrors += new SolsaVelServerRecord.NotifySslPolicyErrors__delegate(component_eSslPolicyErrors);

                this._Components[this._ServerPhysicalName] = node;
            }

            Globals.Log.Report(LogType.Info, "Created server " + ServerPhysicalName + " successfully.", "system");

            NotifyItemRepositoryChanged(this, new RepositoryItemEventArgs(this._ServerPhysicalName, true, false));
        }





        /// <summary>
        /// Attaches a component under a site or server and reloads the affected site from the
        /// server. A site target with no source parent is attached directly and reloaded itself;
        /// with a source parent, the two-argument attach is used and the source parent's site is
        /// reloaded instead. For a server target the source parent's site is reloaded.
        /// </summary>
        public bool AttachComponent(string TargetPhysicalName, string SourceParentPhysicalName, FENROBEXSiteComponentData ComponentToAttach)
        {
            if (!this.Contains(TargetPhysicalName))
                return false;

            if (ComponentToAttach == null)
                return false;

            bool Result = true;

            SolsaVelRecord TargetRecord = this._Components[TargetPhysicalName];

            if (TargetRecord is SolsaVelSiteRecord)
            {
                if (string.IsNullOrEmpty(SourceParentPhysicalName))
                {
                    Result = ((SolsaVelSiteRecord)TargetRecord).AttachComponentToSite(ComponentToAttach);
                    this.LoadSiteComponents(TargetPhysicalName);
                }
                else
                {
                    Result = ((SolsaVelSiteRecord)TargetRecord).AttachComponentToSite(SourceParentPhysicalName, ComponentToAttach);
                    this.LoadSiteComponents(SourceParentPhysicalName);
                }
            }
            else if (TargetRecord is SolsaVelServerRecord)
            {
                Result = ((SolsaVelServerRecord)TargetRecord).AttachComponentToServer(SourceParentPhysicalName, ComponentToAttach.PhysicalName);
                this.LoadSiteComponents(SourceParentPhysicalName);
            }
            else
                Globals.Log.Report(LogType.Warning, "The component " + TargetPhysicalName +
                                                  " cannot be attached because its type is not supported.", "system");

            return Result;
        }

        /// <summary>
        /// Picks the site that performs the change: for a node target it is the site named by
        /// SiteTargetPhysicalName, which must be non-empty, and for any other target it is the
        /// target itself. If that name is not a site record, including when it is unknown, a
        /// warning is logged and false is returned.
        /// </summary>
        public bool ChangeComponentLogicalParent(string TargetPhysicalName, string SiteTargetPhysicalName, FENROBEXSiteComponentData ComponentToAttach)
        {
            if (!this.Contains(TargetPhysicalName))
                return false;

            if (ComponentToAttach == null)
                return false;

            SolsaVelRecord TargetRecord = this._Components[TargetPhysicalName];
            string nameToSearchOn = string.Empty;

            if (TargetRecord is SolsaVelNodeRecord)
            {
                nameToSearchOn = SiteTargetPhysicalName;

                if (string.IsNullOrEmpty(SiteTargetPhysicalName))
                    return false;
            }
            else nameToSearchOn = TargetPhysicalName;

            SolsaVelRecord componentRecord;
            // The result is not checked: an unknown name leaves componentRecord null, which fails
            // the site test below.
            this.TryGetComponent(nameToSearchOn, out componentRecord);

            if (componentRecord is SolsaVelSiteRecord)
            {
                return ((SolsaVelSiteRecord)componentRecord).ChangeComponentLogicalParent(ComponentToAttach);
            }
            else
                Globals.Log.Report(LogType.Warning, "The logical parent of component " + ComponentToAttach.PhysicalName +
                                                  " cannot be changed because its type is not supported.", "system");

            return false;
        }

        /// <summary>
        /// Removes only the named record, and its children stay in the dictionary. Removing the
        /// current server also empties ServerPhysicalName, which makes notifications and login
        /// attempts return early until a name is set again.
        /// </summary>
        public void RemoveComponentFromRepository(string ComponentToRemove)
        {
            SolsaVelRecord Component;

            if (this.TryGetComponent(ComponentToRemove, out Component))
            {
                lock (this._Components)
                {
                    this._Components.Remove(ComponentToRemove);
                }

                if (ComponentToRemove == this._ServerPhysicalName)
                    this._ServerPhysicalName = string.Empty;

                // The flags false, true are passed only for removals, here and in
                // ResetLocalServer; the other item events pass true, false or false, false.
                NotifyItemRepositoryChanged(this, new RepositoryItemEventArgs(ComponentToRemove, false, true));
            }
        }

        /// <summary>
        /// A server target is upgraded through the manager URL held by FENROBEXRepository. Any other
        /// target goes through the current server record. The last branch is reached only when the
        /// target is a server, so the first branch already handles that case.
        /// </summary>
        public bool UpgradeDatabase(string TargetPhysicalName)
        {
            if (string.IsNullOrEmpty(TargetPhysicalName)) return false;

            if (!this.Contains(TargetPhysicalName))
                return false;

            // The target is a server, and should upgrade its manager
            if (this._Components[TargetPhysicalName] is SolsaVelServerRecord)
            {
                // Uses the server record's binding rather than ManagerBinding. The item event
                // below is raised only after UpgradeServer returns without a caught exception.
                try
                {
                    SolsaVelServerRecord server = this._Components[TargetPhysicalName] as SolsaVelServerRecord;
                    string managerURL = FENROBEXRepository.Instance.GetManagerURL(server.PhysicalName);

                    using (FENROBEXManagerProxy proxy = new FENROBEXManagerProxy(new Uri(managerURL), server.Binding, Globals.SecurityMode, Globals.IgnoreSSLErrors))
                    {
                        proxy.UpgradeServer(TargetPhysicalName);

                        Globals.Log.Report(LogType.Info, "Server " + TargetPhysicalName + " has been upgraded successfully.", "system");
                    }
                }
                catch (CommunicationException)
                {
                    // Failures are logged and reported as false with no item event; other
                    // exception types propagate to the caller.
                    Globals.Log.Report(LogType.Error, "Failed to upgrade server " + TargetPhysicalName + " due to communication error.", "system");
                    return false;
                }
                catch (ServerException x)
                {
                    Globals.Log.Report(LogType.Error, "Failed to upgrade server " + TargetPhysicalName + " due to an unexpected error.", x, "system");
                    return false;
                }

                NotifyItemRepositoryChanged(this, new RepositoryItemEventArgs(TargetPhysicalName, false, false));

                return true;
            }
            // The target is a component, upgrade it using its server's manager using
            // the specified login credentials
            else if (!string.IsNullOrEmpty(this.ServerPhysicalName))
            {
                ((SolsaVelServerRecord)this._Components[ServerPhysicalName]).UpgradeDatabase(TargetPhysicalName);
                // Reached only after the server record's UpgradeDatabase returned; an exception
                // from it is not caught here and propagates without this log line or the item
                // event.
                Globals.Log.Report(LogType.Info, "Component " + TargetPhysicalName + " has been upgraded successfully.", "system");
                NotifyItemRepositoryChanged(this, new RepositoryItemEventArgs(TargetPhysicalName, false, false));

                return true;
            }
            else if (this._Components[TargetPhysicalName] is SolsaVelServerRecord)
            {

                try
                {
                    using (FENROBEXManagerProxy proxy = new FENROBEXManagerProxy(new Uri(this.ManagerURL), this.ManagerBinding, Globals.SecurityMode, Globals.IgnoreSSLErrors))
                    {
                        proxy.UpgradeServer(TargetPhysicalName);

                        Globals.Log.Report(LogType.Info, "Server " + TargetPhysicalName + " has been upgraded successfully.", "system");
                        NotifyItemRepositoryChanged(this, new RepositoryItemEventArgs(TargetPhysicalName, false, false));
                    }
                }
                catch (CommunicationException)
                {
                    Globals.Log.Report(LogType.Error, "Failed to upgrade server " + TargetPhysicalName + " due to communication error.", "system");
                }
                catch (ServerException)
                {
                    Globals.Log.Report(LogType.Error, "Failed to upgrade server " + TargetPhysicalName + " due to communication error.", "system");
                }
            }

            return false;
        }

        /// <summary>
        /// For a server name, upgrades the server through ManagerURL and raises an item event. It
        /// then asks the current Server record, not necessarily the named one, to upgrade all
        /// components, returning false if anything in that step throws. A name that exists but is
        /// not a server skips both steps and still gets the final item event and true.
        /// </summary>
        public bool UpgradeAllComponents(string serverPhysicalName)
        {
            if (string.IsNullOrEmpty(serverPhysicalName)) return false;

            if (!this.Contains(serverPhysicalName))
                return false;

            // The target is a server, and should upgrade its manager
            if (this._Components[serverPhysicalName] is SolsaVelServerRecord)
            {
                try
                {
                    using (FENROBEXManagerProxy proxy = new FENROBEXManagerProxy(new Uri(this.ManagerURL), this.ManagerBinding, Globals.SecurityMode, Globals.IgnoreSSLErrors))
                    {
                        proxy.UpgradeServer(serverPhysicalName);

                        Globals.Log.Report(LogType.Info, "Server " + serverPhysicalName + " has been upgraded successfully.", "system");
                    }
                }
                catch (CommunicationException)
                {
                    Globals.Log.Report(LogType.Error, "Failed to upgrade server " + serverPhysicalName + " due to communication error.", "system");
                    return false;
                }
                catch (ServerException x)
                {
                    Globals.Log.Report(LogType.Error, "Failed to upgrade server " + serverPhysicalName + " due to an unexpected error.", x, "system");
                    return false;
                }

                NotifyItemRepositoryChanged(this, new RepositoryItemEventArgs(serverPhysicalName, false, false));

                try
                {
                    this.Server.UpgradeAllComponents();
                }
                catch
                {
                    return false;
                }
            }

            // After a server upgrade this is the second item event, with true, false following the
            // earlier false, false.
            NotifyItemRepositoryChanged(this, new RepositoryItemEventArgs(serverPhysicalName, true, false));

            return true;
        }

        /// <summary>
        /// Replaces a component's record: the old record is removed, and CreateComponent builds a
        /// fresh one under the given server, so no refresh is queued. If the server name is not in
        /// the dictionary, the record is only removed. eRepositoryChanged from CreateComponent
        /// fires while this method still holds the lock, so its handlers run under it.
        /// </summary>
        public void UpdateRepositoryComponent(string ServerPhysicalName, SolsaVelDescriptor newCompDesc)
        {

            if (string.IsNullOrEmpty(ServerPhysicalName))
                throw new NullReferenceException("Server cannot be null");

            if (newCompDesc == null)
                throw new NullReferenceException("newCompDesc cannot be null");

            SolsaVelRecord prevServer;

            lock (_Components)
            {
                if (this._Components.ContainsKey(newCompDesc.PhysicalName))
                    this._Components.Remove(newCompDesc.PhysicalName);

                if (_Components.TryGetValue(ServerPhysicalName, out prevServer))
                {
                    this.CreateComponent((SolsaVelServerRecord)prevServer, newCompDesc, false);
                }
            }

        }

        /// <summary>
        /// Drops the current server record but keeps ServerPhysicalName, so the next LoadServer
        /// pass builds a new record for it; the removal event is raised even when no record was
        /// found.
        /// </summary>
        public void ResetLocalServer()
        {
            lock (_Components)
            {
                SolsaVelRecord prevServer;
                if (TryGetComponent(this._ServerPhysicalName, out prevServer))
                {
                    this._Components.Remove(this._ServerPhysicalName);
                    Globals.Log.Report(LogType.Info, "Reseting local server " + this._ServerPhysicalName, "system");
                }
            }

            NotifyItemRepositoryChanged(this, new RepositoryItemEventArgs(this._ServerPhysicalName, false, true));
        }

        /// <summary>
        /// Checks whether security is enabled on the running server while its 
        /// binding is not HTTPS; in that case the SecurityEnabledWithoutSSL 
        /// event is raised and true is returned.
        /// </summary>
        public bool CheckServerURLAndBinding()
        {
            // Returns false while repository updates or server status refresh are disabled, or
            // when there is no server record.
            if (Globals.ActivateRepositoryUpdate == false)
                return false;

            if (!Globals.AllowServerStatusRefresh)
                return false;

            if (this.Server == null)
                return false;

            if (this._Manager == null)
                return false;

            bool isSecured = false;
            string url;
            FENROBEXProxyFactory.Bindings binding;

            // The security flag and binding reported by the server record decide the result.
            this.Server.GetServerSecurityFlagAndURLAndBinding(out isSecured, out url, out binding);

            // Checked only while the manager reports the server running. For example, a secured
            // server with a BasicHttp binding raises eSecurityEnabledWithoutSSL with BasicHttp and
            // returns true, while the same server over Https returns false.
            if (this._Manager.IsServerRunning)
            {
                if (isSecured)
                {
                    if (binding != FENROBEXProxyFactory.Bindings.Https)
                    {
                        this.NotifySecurityEnabledWithoutSSL(this.Server.PhysicalName, binding);
                        return true;
                    }
                }
            }

            return false;
        }

        #endregion

        #region Creation

        /// <summary>
        /// Adds a node or site record for the descriptor under the given server, or queues a
        /// refresh when the name already exists. Either way it registers the name with the server
        /// record. Null arguments and server descriptors return null, since servers come from
        /// LoadServer and the CreateServer methods. eRepositoryChanged fires after the lock is
        /// released, only for a new record and only when SuppressEvent is false.
        /// </summary>
        private SolsaVelRecord CreateComponent(SolsaVelServerRecord Server, SolsaVelDescriptor Descriptor, bool SuppressEvent)
        {
            if (Server == null || Descriptor == null)
                return null;

            if (Descriptor.ComponentType == SolsaVelType.Server)
                return null;

            SolsaVelRecord Node = null;
            bool Changed = false;

            lock (_Components)
            {
                // Existing records are refreshed through the queue rather than replaced, so their
                // event subscriptions and state survive.
                if (this._Components.TryGetValue(Descriptor.PhysicalName, out Node))
                {
                    if (Node is SolsaVelNodeRecord)
                        this.AddComponentToRefreshQueue(Descriptor.PhysicalName, SolsaVelInfo.ComponentType.Node);
                    else if (Node is SolsaVelSiteRecord)
                        this.AddComponentToRefreshQueue(Descriptor.PhysicalName, SolsaVelInfo.ComponentType.Site);
                }

                // With the lock held, this lookup gives the same answer as the one above; when the
                // name exists, Node keeps the existing record for the AddComponent call below.
                if (!this._Components.TryGetValue(Descriptor.PhysicalName, out Node))
                {
                    if (Descriptor.ComponentType == SolsaVelType.Node)
                    {
                        SolsaVelNodeRecord node = new SolsaVelNodeRecord(Descriptor);

                        node.ServerURL = Server.ServerURL;
                        Node = node;
                    }
                    else if (Descriptor.ComponentType == SolsaVelType.Site)
                    {
                        // A site record is given the repository's current server name, not
                        // Server.PhysicalName, together with the given server's URL.
                        SolsaVelSiteRecord site = new SolsaVelSiteRecord(this._ServerPhysicalName, Descriptor);

                        // Site should build its server's URL (for sites with nodes context port)
                        site.ServerURL = Server.ServerURL;
                        Node = site;
                    }

                    Node.RelatedServer = Server;
                    // Only component data changes are wired, and they surface as item events for
                    // running components.
                    Node.eComponentDataChanged += new SolsaVelRecord.NotifyComponentDataChanged__delegate(component_eComponentDataChanged);

                    this._Components.Add(Node.PhysicalName, Node);
                    Changed = true;

                    Globals.Log.Report(LogType.FILE, "Added component " + Node.PhysicalName + " to repository", "system");
                }

                // AddComponent is called for new and existing records alike, on every reload.
                Server.AddComponent(Node.PhysicalName);
            }

            if (Changed && !SuppressEvent)
                NotifyRepositoryChanged();

            return Node;
        }

        /// <summary>
        /// Any transition into Running, such as Stopped to Running, triggers a full components
        /// reload through RefreshComponents; other transitions are ignored.
        /// </summary>
        void serverRecord_eComponentStatusChanged(string physicalName, SolsaVelStatus oldStatus, SolsaVelStatus newStatus)
        {
            if (oldStatus != newStatus)
            {
                if (newStatus == SolsaVelStatus.Running)
                {
                    this.RefreshComponents();

                    Globals.Log.Report(LogType.FILE, "Status of server " + physicalName + " has changed from " +
                                                    oldStatus.ToString() + " to " + newStatus.ToString() +
                                                    ". Refreshing components.", "system");
                }
            }
        }

        /// <summary>
        /// Item events are raised only for records that are running; names no longer in the
        /// dictionary are ignored.
        /// </summary>
        private void component_eComponentDataChanged(string physicalName)
        {
            SolsaVelRecord Component;

            if (this._Components.TryGetValue(physicalName, out Component))
            {
                if (Component.IsRunning)
                    NotifyItemRepositoryChanged(this, new RepositoryItemEventArgs(physicalName, false, false));
            }
        }

        /// <summary>
        /// Empties the entire dictionary and adds the single new server record, so every site and
        /// node record is gone until the next components reload. It wires only data-change and SSL
        /// events, not the login, status or URL events that LoadServer attaches.
        /// </summary>
        private SolsaVelServerRecord CreateServer(Uri URL, SolsaVelDescriptor Descriptor, bool SuppressEvent)
        {
            if (Descriptor == null)
                return null;

            this._Components.Clear();

            SolsaVelServerRecord Node = null;

            bool Changed = false;

            if (Descriptor.ComponentType == SolsaVelType.Server)
            {
                Node = new SolsaVelServerRecord(Descriptor, URL);
            }

            Node.eComponentDataChanged += new SolsaVelRecord.NotifyComponentDataChanged__delegate(component_eComponentDataChanged);
            Node.eSslPolicyErrors += new SolsaVelServerRecord.NotifySslPolicyErrors__delegate(component_eSslPolicyErrors);

            this._Components.Add(Node.PhysicalName, Node);
            Changed = true;

            Globals.Log.Report(LogType.FILE, "Added component " + Node.PhysicalName + " to repository", "system");

            if (Changed && !SuppressEvent)
                NotifyRepositoryChanged();

            return Node;
        }

        #endregion

        #region Refreshes

        /// <summary>
        /// Copies the keys under the lock and walks the copy without it, so slow refresh calls do
        /// not hold the lock and records removed meanwhile are skipped by TryGetValue. Non-server
        /// records refresh their general status only while running, and the server record only
        /// while the manager says the server is running.
        /// </summary>
        private void DoRefreshGeneralComponentStatus()
        {
            if (Globals.ActivateRepositoryUpdate == false)
                return;

            if (!Globals.AllowComponentsStatusRefresh)
                return;

            try
            {
                List<string> physicalNames;

                lock (this._Components)
                {
                    physicalNames = new List<string>(this._Components.Keys);
                }

                foreach (string physicalName in physicalNames)
                {
                    SolsaVelRecord Record;

                    if (this._Components.TryGetValue(physicalName, out Record))
                    {
                        if (!(Record is SolsaVelServerRecord) && Record.IsRunning)
                            Record.RefreshGeneralStatus();
                        else if (Record is SolsaVelServerRecord && this._Manager != null && this._Manager.IsServerRunning)
                            Record.RefreshGeneralStatus();
                    }
                }
            }
            catch (InvalidOperationException x)
            {
                // Only these two exception types are logged here; any other propagates out of this
                // method.
                Globals.Log.Report(LogType.Error, "Error occurred while trying to refresh components' general statuses.", x, "system");
            }
            catch(ArgumentNullException a)
            {
                Globals.Log.Report(LogType.Error, "Error occurred while trying to refresh components' general statuses.", a, "system");
            }
        }

        /// <summary>
        /// Refreshes the full data of each record that is due: a running non-server record, any
        /// record that needs an upgrade, or the server while the manager says it is running. A
        /// record is due when its status is invalid, its last successful refresh is at least 4
        /// seconds old, or a refresh is already in progress.
        /// </summary>
        private void DoRefreshComponentsStatus()
        {
            if (Globals.ActivateRepositoryUpdate == false)
                return;

            if (!Globals.AllowComponentsStatusRefresh)
                return;

            try
            {
                List<string> physicalNames;

                lock (this._Components)
                {
                    physicalNames = new List<string>(this._Components.Keys);
                }

                foreach (string physicalName in physicalNames)
                {
                    SolsaVelRecord Record;

                    if (this._Components.TryGetValue(physicalName, out Record))
                    {
                        // Because of the IsUpgradeRequired test, a server record that needs an
                        // upgrade takes this branch and is refreshed without the manager check
                        // below.
                        if ((!(Record is SolsaVelServerRecord) && Record.IsRunning) || Record.IsUpgradeRequired)
                        {
                            if (!Record.IsStatusValid || Record.LastSuccessfulRefreshSW.Elapsed >= this.DEFAULT_DELAY_BETWEEN_COMPONENT_STATUS_REFRESH ||
                                     Record.IsDataBeingRefreshed)

                                Record.RefreshData();
                        }
                        else if (Record is SolsaVelServerRecord)
                        {
                            if (this._Manager != null)
                            {
                                if (this._Manager.IsServerRunning)
                                {
                                    if (!Record.IsStatusValid || Record.LastSuccessfulRefreshSW.Elapsed >= this.DEFAULT_DELAY_BETWEEN_COMPONENT_STATUS_REFRESH ||
                                     Record.IsDataBeingRefreshed)

                                        Record.RefreshData();
                                }
                                else
                                {
                                    // When the manager reports the server down, every record is
                                    // dropped and DoRefreshServer rebuilds the server record; the
                                    // remaining names in the copied key list then fail TryGetValue
                                    // and are skipped.
                                    lock (this._Components)
                                    {
                                        this._Components.Clear();
                                    }

                                    this.DoRefreshServer();
                                }
                            }

                        }
                    }
                }
            }
            catch (InvalidOperationException x)
            {
                Globals.Log.Report(LogType.Error, "Error occurred while trying to refresh components' general statuses.", x, "system");
            }
            catch (ArgumentNullException a)
            {
                Globals.Log.Report(LogType.Error, "Error occurred while trying to refresh components' general statuses.", a, "system");
            }
        }


        /// <summary>
        /// Guarded by the global switches and the manager record. It reruns LoadServer with both
        /// repository events suppressed, then raises one eRepositoryChanged in the finally block,
        /// even if LoadServer throws. eServerLoaded is not covered by the flag.
        /// </summary>
        private void DoRefreshServer()
        {
            if (Globals.ActivateRepositoryUpdate == false)
                return;

            if (!Globals.AllowServerRefresh)
                return;

            if (this._Manager == null)
                return;

            try
            {
                //suppress the repository changed event handling while creating new repository
                this._SuppressNotifyRepositoryChangedEvent = true;

                Globals.Log.Report(LogType.FILE, "Refresh of server has been initiated.", "system");

                this.LoadServer();
            }
            finally
            {
                this._SuppressNotifyRepositoryChangedEvent = false;

                this.NotifyRepositoryChanged();
            }
        }

        /// <summary>
        /// Full reload. It drops the current server's child records, loads them again from the
        /// server, then reloads every site's component list. The repository events stay suppressed
        /// until the finally block raises one eRepositoryChanged.
        /// </summary>
        private void DoRefreshComponents()
        {
            if (Globals.ActivateRepositoryUpdate == false)
                return;

            if (!Globals.AllowComponentsRefresh)
                return;

            try
            {
                // suppress the repository changed event handling while creating 
                //new repository
                this._SuppressNotifyRepositoryChangedEvent = true;

                Globals.Log.Report(LogType.FILE, "Refresh of components has been initiated.", "system");

                SolsaVelRecord prevServer = null;

                // A stopped or stopping server skips the reload; the return still runs the finally
                // block, so eRepositoryChanged is raised anyway.
                if (this._Components.TryGetValue(this._ServerPhysicalName, out prevServer))
                {
                    if (prevServer.Status == SolsaVelStatus.Stopped ||
                        prevServer.Status == SolsaVelStatus.Stopping)
                        return;
                }

                // Children are removed first so records for components the server no longer
                // reports disappear; CreateComponent then adds fresh records for the rest.
                this.CleanServerComponents();
                LoadComponentsFromServer(_ServerPhysicalName);
                LoadComponentsFromSites();
            }
            finally
            {
                this._SuppressNotifyRepositoryChangedEvent = false;
                NotifyRepositoryChanged();
            }
        }

        /// <summary>
        /// Takes one queued entry and refreshes a node or site directly, or requests a
        /// RefreshServer run for a server. It recurses while entries remain, so one call drains the
        /// queue with recursion as deep as its length.
        /// </summary>
        private void DoRefreshSpecificComponent()
        {
            if (Globals.ActivateRepositoryUpdate == false)
                return;

            if (!Globals.AllowComponentsRefresh)
                return;

            if (this._ComponentsToBeRefreshed.Count == 0)
                return;

            ComponentToBeRefreshData info = this._ComponentsToBeRefreshed.Dequeue();

            if (info == null)
                return;

            this._IsRefreshInProgress = true;

            switch (info.ComponentType)
            {
                case SolsaVelInfo.ComponentType.Node:
                    this.RefreshNode(info.PhysicalName);
                    break;
                case SolsaVelInfo.ComponentType.Site:
                    this.RefreshSite(info.PhysicalName);
                    break;
                case SolsaVelInfo.ComponentType.Server:
                    this.RefreshServer();
                    break;
            }

            if (this._ComponentsToBeRefreshed.Count > 0)
                this.DoRefreshSpecificComponent();

            this._IsRefreshInProgress = false;
        }

        /// <summary>
        /// Refreshes only the current server record's data; does nothing without a server record or
        /// while server status refresh is disabled.
        /// </summary>
        private void DoRefreshServerStatus()
        {
            if (Globals.ActivateRepositoryUpdate == false)
                return;

            if (!Globals.AllowServerStatusRefresh)
                return;

            if (this.Server == null)
                return;

            this.Server.RefreshData();
        }

        /// <summary>
        /// Fetches the manager's version once, through a version proxy that updates the certificate
        /// flag on SSL results, then refreshes the manager record on every tick.
        /// </summary>
        private void DoRefreshManagerStatus()
        {
            if (Globals.ActivateRepositoryUpdate == false)
                return;

            if (!Globals.AllowManagerStatusRefresh)
                return;

            SolsaVelManagerRecord manager = this._Manager;

            if (manager.Version == null)
            {
                using (FENROBEXProxyVersion verProxy = new FENROBEXProxyVersion(new System.Uri(this.ManagerURL), this._ManagerBinding, Globals.SecurityMode, Globals.IgnoreSSLErrors))
                {
                    verProxy.eSslPolicyErrors += new FENROBEXProxyVersion.NotifySslPolicyErrors__delegate(ProxyVer_eSslPolicyErrors);
                    try
                    {
                        Version Version = verProxy.GetVersion();
                        manager.Version = Version;
                    }
                    catch
                    {
                        // Any failure while fetching the version ends this tick before
                        // RefreshData, so the fetch is retried on the next one.
                        return;
                    }
                }
            }

            manager.RefreshData();

            // Raises eRepositoryChanged the first time a running manager is seen with exactly one
            // record. _PrevNumberOfComponents changes only in this branch, so it goes from 0 to 1
            // once and stays there: counts of 1, 3, then 1 again raise the event only on the first
            // 1.
            if (manager.IsManagerRunning && this._Components.Count == 1)
            {
                if (this._PrevNumberOfComponents != this._Components.Count)
                {
                    this.NotifyRepositoryChanged();
                }

                this._PrevNumberOfComponents = this._Components.Count;
            }
        }

        /// <summary>
        /// Fetches real-time notifications for the current server while holding the dictionary
        /// lock. It does so only when the last connection succeeded and the server reports new
        /// notifications, and errors from the fetch itself are swallowed.
        /// </summary>
        private void DoGetNotifications()
        {
            if (Globals.ActivateRepositoryUpdate == false)
                return;

            if (string.IsNullOrEmpty(this._ServerPhysicalName))
                return;

            lock (this._Components)
            {
                if (!this._Components.ContainsKey(this._ServerPhysicalName))
                    return;
                else
                {
                    Globals.Log.Report(LogType.FILE, "Getting notifications for server " + this._ServerPhysicalName, "system");

                    SolsaVelRecord Component = this._Components[this._ServerPhysicalName];
                    SolsaVelServerRecord ServerRecord = Component as SolsaVelServerRecord;

                    if (ServerRecord.IsLastConnectionSuccessful &&
                        ServerRecord.IsNewNotificationsAvailable())
                    {
                        try
                        {
                            ServerRecord.RefreshNotifications(null, null,
                                                              NotifyMessage.MessageType.REAL_TIME, false);
                        }
                        catch { }
                    }
                }
            }
        }

        /// <summary>
        /// Reauthenticates with the stored credentials only when a server record exists, both
        /// credentials are set, security is enabled and IsLoginRequired is known and true; a null
        /// IsLoginRequired counts as not required.
        /// </summary>
        private void DoLoginAttempt()
        {
            if (Globals.ActivateRepositoryUpdate == false)
                return;

            if (this.Server == null)
                return;

            if (string.IsNullOrEmpty(this._Username) || string.IsNullOrEmpty(this._Password))
                return;

            if (this.Server.IsSecurityEnabled)
            {
                if (this.Server.IsLoginRequired != null)
                {
                    if (this.Server.IsLoginRequired.Value == true)
                        this.Server.AuthenticateUser(this.Server.PhysicalName, this._Username, this._Password);
                }
            }
        }

        #endregion

        #region Background service overrides

        /// <summary>
        /// The base class builds its handler table from the same enum whose ids the constructor
        /// registered.
        /// </summary>
        protected override BackgroundServiceHandler.HandlersCollection GetHandlers()
        {
            return AutoGenerateHandlers(typeof(ComponentsRepositoryOperations));
        }

        /// <summary>
        /// Every failure is logged with the same message; the operation id is not included.
        /// </summary>
        protected override void OnException(int Op, Exception ex)
        {
            Globals.Log.Report(LogType.Error, "Error in Components Repository", ex, "system");
        }

        /// <summary>
        /// Each start of the background thread begins from an empty dictionary and a full reload.
        /// </summary>
        protected override void OnThreadStarting()
        {
            this.CleanAndRefreshAll();
        }

        /// <summary>
        /// Only the dictionary is emptied; the manager record, queue, credentials and server name
        /// are kept.
        /// </summary>
        protected override void OnStopping()
        {
            lock (_Components)
            {
                _Components.Clear();
            }
        }

        /// <summary>
        /// Asks the server, at the server record's URL and binding, to create a node with a new
        /// database, and returns the descriptor it sends back. SSL results update
        /// Globals.IsCertificateValid through Proxy_eSslPolicyErrors. Communication and server
        /// errors are logged and rethrown as ComponentCreationFailedException built from the
        /// original exception.
        /// </summary>
        private SolsaVelDescriptor CreateNodeWithNewDB(string ParentPhysicalName, string Username, string Password, 
                                    DataSourceType DatabaseType, SolsaVelServerRecord Server, 
                                    string DatabaseServerName, string DatabaseUserID, 
                                    string DatabasePassword)
        {
            try
            {
                using (FENROBEXServerProxy proxy = new FENROBEXServerProxy(Server.ServerURL, Server.Binding, Globals.SecurityMode, Globals.IgnoreSSLErrors))
                {
                    proxy.eSslPolicyErrors += new FENROBEXServerProxy.NotifySslPolicyErrorsHandler(Proxy_eSslPolicyErrors);

                    SolsaVelDescriptor descriptor = proxy.CreateNodeWithNewDB(ParentPhysicalName, Username, Password, 
                                                                                  DatabaseType, DatabaseServerName, 
                                                                                  DatabaseUserID, DatabasePassword);

                    return descriptor;
                }
            }
            catch (CommunicationException x)
            {
                Globals.Log.Report(LogType.Error, "A server communication error occurred while trying to create node with new database.", x, "system");

                throw new ComponentCreationFailedException(x);
            }
            catch (ServerException x)
            {
                Globals.Log.Report(LogType.Error, "A server error occurred while trying to create node with new database.", x, "system");

                throw new ComponentCreationFailedException(x);
            }
        }

        /// <summary>
        /// Same pattern as the node creator above, for a node that reuses an existing database
        /// identified by physical name and database name.
        /// </summary>
        private SolsaVelDescriptor CreateNodeWithExistingDB(string ParentPhysicalName, string SystemUsername, 
                                        string SystemPassword, DataSourceType DatabaseType, 
                                        SolsaVelServerRecord Server, string PhysicalName, 
                                        string DatabaseServerName, string DatabaseName, 
                                        string DatabaseUserID, string DatabasePassword)
        {
            try
            {
                using (FENROBEXServerProxy proxy = new FENROBEXServerProxy(Server.ServerURL, Server.Binding, Globals.SecurityMode, Globals.IgnoreSSLErrors))
                {
                    proxy.eSslPolicyErrors += new FENROBEXServerProxy.NotifySslPolicyErrorsHandler(Proxy_eSslPolicyErrors);

                    SolsaVelDescriptor descriptor = proxy.CreateNodeWithExistingDB(ParentPhysicalName, SystemUsername, SystemPassword, PhysicalName,
                                                                                        DatabaseType, DatabaseServerName, DatabaseName,
                                                                                        DatabaseUserID, DatabasePassword);

                    return descriptor;
                }
            }
            catch (ComponentExistsException x)
            {
                Globals.Log.Report(LogType.Error, "Couldn't add node with existing database because it already exists.", x, "system");
                // throw; keeps the original stack trace, and because this clause comes first, a
                // ComponentExistsException reaches the caller unwrapped, unlike the two cases
                // below.
                throw;
            }
            catch (CommunicationException x)
            {
                Globals.Log.Report(LogType.Error, "A server communication error occurred while trying to create node with existing database.", x, "system");

                throw new ComponentCreationFailedException(x);
            }
            catch (ServerException x)
            {
                Globals.Log.Report(LogType.Error, "A server error occurred while trying to create node with existing database.", x, "system");

                throw new ComponentCreationFailedException(x);
            }
        }

        /// <summary>
        /// Same pattern for a site with a new database.
        /// </summary>
        private SolsaVelDescriptor CreateSiteWithNewDB(string ParentPhysicalName, string SystemUsername, string SystemPassword,
                                        DataSourceType DatabaseType, SolsaVelServerRecord Server,
                                        string DatabaseServerName, string DatabaseUserID,
                                        string DatabasePassword)
        {
            try
            {
                using (FENROBEXServerProxy proxy = new FENROBEXServerProxy(Server.ServerURL, Server.Binding, Globals.SecurityMode, Globals.IgnoreSSLErrors))
                {
                    proxy.eSslPolicyErrors += new FENROBEXServerProxy.NotifySslPolicyErrorsHandler(Proxy_eSslPolicyErrors);

                    SolsaVelDescriptor descriptor = proxy.CreateSiteWithNewDB(ParentPhysicalName, SystemUsername, SystemPassword,
                                                                                  DatabaseType, DatabaseServerName, DatabaseUserID, DatabasePassword);

                    return descriptor;
                }
            }
            catch (CommunicationException x)
            {
                Globals.Log.Report(LogType.Error, "A server communication error occurred while trying to create site with new database.", x, "system");

                throw new ComponentCreationFailedException(x);
            }
            catch (ServerException x)
            {
                Globals.Log.Report(LogType.Error, "A server error occurred while trying to create site with new database.", x, "system");

                throw new ComponentCreationFailedException(x);
            }
        }

        /// <summary>
        /// Same pattern for a site with an existing database; here, unlike the node variant,
        /// ComponentExistsException has no clause of its own.
        /// </summary>
        private SolsaVelDescriptor CreateSiteWithExistingDB(string ParentPhysicalName, string SystemUsername, 
                                            string SystemPassword, DataSourceType DatabaseType, 
                                            SolsaVelServerRecord Server, string PhysicalName,
                                            string DatabaseServerName, string DatabaseName,
                                            string DatabaseUserID, string DatabasePassword)
        {
            try
            {
                using (FENROBEXServerProxy proxy = new FENROBEXServerProxy(Server.ServerURL, Server.Binding, Globals.SecurityMode, Globals.IgnoreSSLErrors))
                {
                    proxy.eSslPolicyErrors += new FENROBEXServerProxy.NotifySslPolicyErrorsHandler(Proxy_eSslPolicyErrors);

                    SolsaVelDescriptor descriptor = proxy.CreateSiteWithExistingDB(ParentPhysicalName, SystemUsername, SystemPassword, PhysicalName, 
                                                                                       DatabaseType, DatabaseServerName, DatabaseName, 
                                                                                       DatabaseUserID, DatabasePassword);

                    return descriptor;
                }
            }
            catch (CommunicationException x)
            {
                Globals.Log.Report(LogType.Error, "A server communication error occurred while trying to create site with existing database.", x, "system");

                throw new ComponentCreationFailedException(x);
            }
            catch (ServerException x)
            {
                Globals.Log.Report(LogType.Error, "A server error occurred while trying to create site with existing database.", x, "system");

                throw new ComponentCreationFailedException(x);
            }
        }

        /// <summary>
        /// Goes through the manager rather than a server proxy, and pings it first; a failing ping
        /// passes through the same catch blocks and is wrapped like a failing create.
        /// </summary>
        private SolsaVelDescriptor CreateServerWithNewDB(DataSourceType DatabaseType, 
                                            string DatabaseServerName, string DatabaseUserID, 
                                            string DatabasePassword)
        {
            try
            {
                using (FENROBEXManagerProxy proxy = new FENROBEXManagerProxy(new Uri(this.ManagerURL), this._ManagerBinding, Globals.SecurityMode, Globals.IgnoreSSLErrors))
                {
                    proxy.Ping();
                    
                    SolsaVelDescriptor descriptor = proxy.CreateServerWithNewDB(DatabaseType, DatabaseServerName,
                                                                                    DatabaseUserID, DatabasePassword);

                    return descriptor;
                }
            }
            catch (CommunicationException x)
            {
                Globals.Log.Report(LogType.Error, "A communication error occurred while trying to create server with new database.", x, "system");

                throw new ComponentCreationFailedException(x);
            }
            catch (ServerException x)
            {
                Globals.Log.Report(LogType.Error, "An error occurred while trying to create server with new database.", x, "system");

                throw new ComponentCreationFailedException(x);
            }
        }

        /// <summary>
        /// Manager-side registration of an existing server database; unlike the other creators, it
        /// attaches no SSL handler to its proxy.
        /// </summary>
        private SolsaVelDescriptor CreateServerWithExistingDB(DataSourceType DatabaseType, SolsaVelServerRecord Server,
                                            string PhysicalName, string DatabaseServerName, string DatabaseName,
                                            string DatabaseUserID, string DatabasePassword)
        {
            try
            {
                using (FENROBEXManagerProxy proxy = new FENROBEXManagerProxy(new Uri(this.ManagerURL), this._ManagerBinding, Globals.SecurityMode, Globals.IgnoreSSLErrors))
                {
                    SolsaVelDescriptor descriptor = proxy.CreateServerWithExistingDB(DatabaseType, PhysicalName,
                                                                                         DatabaseServerName, DatabaseName, DatabaseUserID,
                                                                                         DatabasePassword);

                    return descriptor;
                }
            }
            catch (CommunicationException x)
            {
                Globals.Log.Report(LogType.Error, "A communication error occurred while trying to create server with existing database.", x, "system");

                throw new ComponentCreationFailedException(x);
            }
            catch (ServerException x)
            {
                Globals.Log.Report(LogType.Error, "An error occurred while trying to create server with existing database.", x, "system");

                throw new ComponentCreationFailedException(x);
            }
        }

        /// <summary>
        /// Records in Globals.IsCertificateValid whether the version-proxy handshake had no SSL
        /// policy errors, then forwards to eSslPolicyErrors.
        /// </summary>
        void ProxyVer_eSslPolicyErrors(Uri serverUri, SslPolicyErrors policyErrors)
        {
            if (policyErrors == SslPolicyErrors.None)
            {
                Globals.IsCertificateValid = true;
            }
            else
            {
                Globals.IsCertificateValid = false;
            }

            this.NotifySslPolicyErrors(serverUri, policyErrors);
        }

        /// <summary>
        /// Same as the version-proxy handler, for the manager and server proxies created in this
        /// class; any error value, even a name mismatch alone, marks the certificate invalid.
        /// </summary>
        void Proxy_eSslPolicyErrors(Uri serverUri, SslPolicyErrors policyErrors)
        {
            if (policyErrors == SslPolicyErrors.None)
            {
                Globals.IsCertificateValid = true;
            }
            else
            {
                Globals.IsCertificateValid = false;
            }

            this.NotifySslPolicyErrors(serverUri, policyErrors);
        }

        /// <summary>
        /// Record-level SSL events are forwarded without touching Globals.IsCertificateValid.
        /// </summary>
        void component_eSslPolicyErrors(Uri serverUri, SslPolicyErrors policyErrors)
        {
            this.NotifySslPolicyErrors(serverUri, policyErrors);
        }

        /// <summary>
        /// The manager record's SSL events are forwarded the same way, also leaving
        /// Globals.IsCertificateValid as it is.
        /// </summary>
        void Manager_eSslPolicyErrors(Uri serverUri, SslPolicyErrors policyErrors)
        {
            this.NotifySslPolicyErrors(serverUri, policyErrors);
        }

        #endregion

        #region Events

        // -------------------------------------------------------------------
        // The Repository Changed event
        // -------------------------------------------------------------------


        private class ComponentToBeRefreshData
        {
            /// <summary>
            /// Queue entry whose type decides whether DoRefreshSpecificComponent refreshes a node,
            /// a site or the server.
            /// </summary>
            public string PhysicalName;
            public SolsaVelInfo.ComponentType ComponentType;
        }


        //this handler will get invoked on repository changed, it will uipdate the gui
        public event NotifyRepositoryChanged__delegate eRepositoryChanged;
        public delegate void NotifyRepositoryChanged__delegate();
        /// <summary>
        /// This and NotifyItemRepositoryChanged share the suppression flag. Events raised while it
        /// is set are dropped, not replayed, and the other Notify methods below ignore the flag.
        /// </summary>
        private void NotifyRepositoryChanged()
        {
            if (_SuppressNotifyRepositoryChangedEvent == true)
                return;

            if (this.eRepositoryChanged != null)
                this.eRepositoryChanged();
        }

        // -------------------------------------------------------------------
        // The Item Repository Changed event
        // -------------------------------------------------------------------
        public delegate void NotifyItemRepositoryChanged__delegate(object sender, RepositoryItemEventArgs e);

        public event NotifyItemRepositoryChanged__delegate eItemRepositoryChanged;
        private void NotifyItemRepositoryChanged(object sender, RepositoryItemEventArgs e)
        {
            if (_SuppressNotifyRepositoryChangedEvent == true)
                return;

            if (this.eItemRepositoryChanged != null)
                this.eItemRepositoryChanged(sender, e);
        }

        // -------------------------------------------------------------------
        // The Server created event
        // -------------------------------------------------------------------
        public delegate void NotifyServerLoaded__delegate(object sender,RepositoryItemEventArgs e);

        public event NotifyServerLoaded__delegate eServerLoaded;
        /// <summary>
        /// Not suppressed, so LoadServer raises it even during RefreshAll.
        /// </summary>
        private void NotifyServerLoaded(object sender, RepositoryItemEventArgs e)
        {
            if (this.eServerLoaded != null)
                this.eServerLoaded(sender, e);
        }

        // -------------------------------------------------------------------
        // The Login Required event
        // -------------------------------------------------------------------
        public delegate void NotifyLoginRequired__delegate(string serverPhysicalName);

        public event NotifyLoginRequired__delegate eLoginRequired;
        private void NotifyLoginRequired(string serverPhysicalName)
        {
            if (this.eLoginRequired != null)
                this.eLoginRequired(serverPhysicalName);
        }

        // -------------------------------------------------------------------
        // The Logged In event
        // -------------------------------------------------------------------
        public delegate void NotifyLoggedIn__delegate(string serverPhysicalName);

        public event NotifyLoggedIn__delegate eLoggedIn;
        private void NotifyLoggedIn(string serverPhysicalName)
        {
            if (this.eLoggedIn != null)
                this.eLoggedIn(serverPhysicalName);
        }

        // -------------------------------------------------------------------
        // On no more current system were foind that needed to be updated
        // -------------------------------------------------------------------
        public delegate void NotifyNoMoreUpgradedComponents__delegate(string serverPhysicalName);

        public event NotifyNoMoreUpgradedComponents__delegate eNoMoreUpgradedComponents;
        private void NotifyNoMoreUpgradedComponentes(string serverPhysicalName)
        {
            if (this.eNoMoreUpgradedComponents != null)
                this.eNoMoreUpgradedComponents(serverPhysicalName);
        }

        // -------------------------------------------------------------------
        // The Remove Repository event
        // -------------------------------------------------------------------
        public delegate void NotifyRemoveRepository__delegate(string serverPhysicalName);

        public event NotifyRemoveRepository__delegate eRemoveRepository;
        private void NotifyRemoveRepository(string serverPhysicalName)
        {
            if (this.eRemoveRepository != null)
                this.eRemoveRepository(serverPhysicalName);
        }

        // -------------------------------------------------------------------
        // Local machine IP and the Server IP are Different
        // -------------------------------------------------------------------
        public delegate void NotifyLocalMachineIPAndServerIPAreDifferent__delegate(string serverPhysicalName);

        public event NotifyLocalMachineIPAndServerIPAreDifferent__delegate eLocalMachineIPAndServerIPAreDifferent;
        private void NotifyLocalMachineIPAndServerIPAreDifferent(string serverPhysicalName)
        {
            if (this.eLocalMachineIPAndServerIPAreDifferent != null)
                this.eLocalMachineIPAndServerIPAreDifferent(serverPhysicalName);
        }

        // -------------------------------------------------------------------
        // The security is enabled with HTTP only event
        // -------------------------------------------------------------------
        public delegate void NotifySecurityEnabledWithoutSSL__delegate(string serverPhysicalName, FENROBEXProxyFactory.Bindings binding);

        public event NotifySecurityEnabledWithoutSSL__delegate eSecurityEnabledWithoutSSL;
        private void NotifySecurityEnabledWithoutSSL(string serverPhysicalName, FENROBEXProxyFactory.Bindings binding)
        {
            if (this.eSecurityEnabledWithoutSSL != null)
                this.eSecurityEnabledWithoutSSL(serverPhysicalName, binding);
        }

        // -------------------------------------------------------------------
        // The SslPolicyErrors event
        // -------------------------------------------------------------------
        public delegate void NotifySslPolicyErrors__delegate(Uri serverUri, SslPolicyErrors policyErrors);

        public event NotifySslPolicyErrors__delegate eSslPolicyErrors;
        private void NotifySslPolicyErrors(Uri serverUri, SslPolicyErrors policyErrors)
        {
            if (this.eSslPolicyErrors != null)
                this.eSslPolicyErrors(serverUri, policyErrors);
        }

        // -------------------------------------------------------------------
        // The ServerPhysicalNameChanged event
        // -------------------------------------------------------------------
        public delegate void NotifyServerPhysicalNameChanged__delegate(Uri serverUri, string physicalName, 
                                                                       FENROBEXProxyFactory.Bindings binding, 
                                                                       string oldName, string newName);

        public event NotifyServerPhysicalNameChanged__delegate eServerPhysicalNameChanged;
        private void NotifyServerPhysicalNameChanged(Uri serverUri, string physicalName, 
                                                     FENROBEXProxyFactory.Bindings binding, 
                                                     string oldName, string newName)
        {
            if (this.eServerPhysicalNameChanged != null)
                this.eServerPhysicalNameChanged(serverUri, physicalName, binding, oldName, newName);
        }

        #endregion

        // -------------------------------------------------------------------
        // The service singleton
        // -------------------------------------------------------------------
        private static readonly TimeSpan SERVICE_RESOLUTION = TimeSpan.FromMilliseconds(500.0);
        /// <summary>
        /// Static initializers run in textual order, so SERVICE_RESOLUTION already holds 500 ms
        /// when this constructor passes it to the base class; placing this line above it would pass
        /// TimeSpan.Zero.
        /// </summary>
        private static readonly SolsaVelRepository _Instance = new SolsaVelRepository();

        public enum ServiceModules
        {
            FTPFetcher = 0,
            DataCoordinator = 1,
            Database = 2,
            Notification = 3
        }
    }
}
