/*
 * Keeps the client-side view of one manager site: it polls the manager service for status flags
 * and sends it administrative requests. Each operation opens a short-lived manager proxy from
 * GetProxy and disposes it. RefreshStatus reuses one cached status proxy, guarded by a lock and
 * rebuilt only after a communication failure. Both kinds of proxy use the address from ManagerURL
 * and the transport from Binding, and Binding follows the related server's binding whenever it
 * changes. Every proxy routes SSL policy reports through Proxy_eSslPolicyErrors, which updates
 * Globals.IsCertificateValid and re-raises the report to this record's subscribers.
 */
using System.Collections.Generic;
using FENROBEX.Server.Common.SolsaVel;
using FENROBEX.Server.Common.Proxy;
using System;
using FENROBEX.DBFramework;
using FENROBEX.Server.Common;

namespace FENROBEX.Client.Winform.Utils
{
    /// <summary>
    /// The manager component of a FENROBEX server record
    /// </summary>
    public class SolsaVelManagerRecord : SolsaVelRecord
    {
        #region Delegate Functions

        /// <summary>
        /// Handler shape for the event raised during a status refresh when the manager reports that
        /// the local machine IP differs from the primary security server IP; it receives the
        /// related server's physical name.
        /// </summary>
        public delegate void NotifyLocalMachineIPAndServerIPAreDifferent__delegate(
            string serverPhysicalName);

        /// <summary>
        /// Handler shape for SSL policy results forwarded from any manager proxy this record
        /// creates.
        /// </summary>
        public delegate void NotifySslPolicyErrors__delegate(Uri serverUri, System.Net.Security.SslPolicyErrors policyErrors);

        #endregion

        #region Fields

        private Dictionary<FENROBEX.Server.Common.Manager.ManagerParameter, object> _Statuses = null;

        private HashSet<FENROBEX.Server.Common.Manager.ManagerParameter> _GeneralStatusesParameterCollection = null;


        // Query Status

        bool _IsLocalServerHasDatabase = false;


        bool _IsServerRunning = false;

        bool _IsManagerRunning = false;

        /// <summary>
        /// Starts true so that, until a refresh succeeds in reading the loading flags, the server
        /// is treated as still loading.
        /// </summary>
        bool _IsServerLoading = true;

        bool _IsLocalMachineIPDifferentFromPrimarySecurityServerIP = false;

        bool _DoesServerNeedUpgrade = false;

        /// <summary>
        /// Starts true for the same reason as _IsServerLoading and is cleared only by a refresh
        /// that reads the flag or falls back to defaults.
        /// </summary>
        bool _IsManagerLoading = true;

        bool _IsVersionNewer = false;

        string _LocalServerPhysicalName = string.Empty;

        private object _ProxyCacheSync = new object();
        private FENROBEXManagerProxy _ProxyCache = null;

        /// <summary>
        /// Guards _GeneralStatusProxyCache, which is both built in GetStatusProxy and cleared by
        /// RefreshStatus after a communication failure.
        /// </summary>
        private object _GeneralStatusProxySync = new object();
        private FENROBEXManagerProxy _GeneralStatusProxyCache = null;

        /// <summary>
        /// Null means the binding has not been resolved yet; the Binding property fills it lazily
        /// and then keeps it in step with the server's binding.
        /// </summary>
        private FENROBEXProxyFactory.Bindings? _Binding = null;



        #endregion

        #region Events

        /// <summary>
        /// Raised from RefreshStatus on every refresh in which its conditions hold, so subscribers
        /// can be notified repeatedly.
        /// </summary>
        public event NotifyLocalMachineIPAndServerIPAreDifferent__delegate eLocalMachineIPAndServerIPAreDifferent;
        private void NotifyLocalMachineIPAndServerIPAreDifferent(string serverPhysicalName)
        {
            if (eLocalMachineIPAndServerIPAreDifferent != null)
                eLocalMachineIPAndServerIPAreDifferent(serverPhysicalName);
        }

        /// <summary>
        /// Subscribers get every SSL policy result from this record's proxies, including
        /// SslPolicyErrors.None.
        /// </summary>
        public event NotifySslPolicyErrors__delegate eSslPolicyErrors;
        protected void NotifySslPolicyErrors(Uri serverUri, System.Net.Security.SslPolicyErrors policyErrors)
        {
            if (eSslPolicyErrors != null)
                eSslPolicyErrors(serverUri, policyErrors);
        }

        #endregion

        #region Properties

        public Uri ManagerURL
        {
            get
            {
                if (_ServerURL == null)
                {
                    return null;
                }
                string LocalHostUrl = string.Empty;
                // "https" has to be tested before "http" because every https URL also starts with
                // "http"; with the order reversed, 7 characters would be removed and an "s" would
                // be left behind.
                if (_ServerURL.ToString().ToLower().StartsWith("https"))
                {
                    LocalHostUrl = _ServerURL.ToString().ToLower().Remove(0, 8);
                }
                else if (_ServerURL.ToString().ToLower().StartsWith("http"))
                {
                    LocalHostUrl = _ServerURL.ToString().ToLower().Remove(0, 7);
                }
                else if (_ServerURL.ToString().ToLower().StartsWith("net.pipe"))
                {
                    LocalHostUrl = _ServerURL.ToString().ToLower().Remove(0, 11);
                }
                // The outgoing scheme comes from Binding rather than from the incoming URL, so an
                // https server URL can yield an http or named-pipe manager address.
                switch (Binding)
                {
                    case FENROBEXProxyFactory.Bindings.Https:
                        LocalHostUrl = "https://" + LocalHostUrl + "Manager";
                        break;
                    case FENROBEXProxyFactory.Bindings.BasicHttp:
                        LocalHostUrl = "http://" + LocalHostUrl + "Manager";
                        break;
                    case FENROBEXProxyFactory.Bindings.NamedPipes:
                        LocalHostUrl = "net.pipe://" + LocalHostUrl + "Manager";
                        break;
                }

                // If the binding matches none of the cases, the string has no scheme, and the
                // result depends on how Uri parses it.
                return new Uri(LocalHostUrl);
            }
        }

        /// <summary>
        /// Resolves lazily to BasicHttp when there is no server URL, and otherwise to the server's
        /// binding. Later reads copy the server's binding again whenever it differs from the cached
        /// value.
        /// </summary>
        public FENROBEXProxyFactory.Bindings Binding
        {
            get
            {
                if (_Binding == null)
                {
                    if (_ServerURL == null)
                    {
                        _Binding = FENROBEXProxyFactory.Bindings.BasicHttp;
                    }
                    else
                    {
                        _Binding = _Server.Binding;
                    }
                }
                else if (_Server.Binding != _Binding)
                {
                    _Binding = _Server.Binding;
                }
                return _Binding.Value;

            }
        }

        /// <summary>
        /// Set by RefreshStatus and DeleteServer from the manager's IsDatabaseNeeded answer,
        /// inverted, or forced true while the server is running.
        /// </summary>
        public bool IsLocalServerHasDatabase
        {
            get
            {
                return _IsLocalServerHasDatabase;
            }
        }

        public bool IsServerRunning
        {
            get
            {
                return _IsServerRunning;
            }
        }

        public bool IsServerLoading
        {
            get
            {
                return _IsServerLoading;
            }
        }

        /// <summary>
        /// Refreshed on each successful status poll; RefreshStatus uses it to decide whether to
        /// raise eLocalMachineIPAndServerIPAreDifferent.
        /// </summary>
        public bool IsLocalMachineIPDifferentFromPrimarySecurityServerIP
        {
            get
            {
                return _IsLocalMachineIPDifferentFromPrimarySecurityServerIP;
            }
        }

        public bool IsManagerRunning
        {
            get
            {
                return _IsManagerRunning;
            }
        }

        public bool IsManagerLoading
        {
            get
            {
                return _IsManagerLoading;
            }
        }

        public bool DoesServerNeedUpgrade
        {
            get
            {
                return _DoesServerNeedUpgrade;
            }
        }

        public string LocalServerPhysicalName
        {
            get
            {
                return _LocalServerPhysicalName;
            }
        }

        public bool IsVersionNewer
        {
            get
            {
                return _IsVersionNewer;
            }
        }
        #endregion

        /// <summary>
        /// Creates a record for a manager site
        /// </summary>
        /// <param name="compDesc"></param>
        public SolsaVelManagerRecord(SolsaVelDescriptor compDesc)
            : base(compDesc)
        {
            // Puts the status flags back to their "unknown, still loading" defaults and leaves the
            // binding unresolved until Binding is first read.
            _IsLocalServerHasDatabase = false;
            _IsServerRunning = false;
            _IsManagerLoading = true;
            _IsServerLoading = true;
            _DoesServerNeedUpgrade = false;
            _LocalServerPhysicalName = string.Empty;
            _IsLocalMachineIPDifferentFromPrimarySecurityServerIP = false;
            _Binding = null;
            // Gives the status collections fresh empty instances for this record.
            InitializeStatusParameters();
        }

        #region Operation Requests

        /// <summary>
        /// Downs and Deletes remote server certificates and configuration
        /// </summary>
        /// <returns></returns>
        public bool DeleteServer(bool DeleteDatabase, bool DeleteBaseDirectory)
        {
            // Asks the manager to remove the server, then records whether a database still exists,
            // which is the inverse of IsDatabaseNeeded. Communication and server errors are logged
            // and turn into false. Any other exception propagates, including the
            // NullReferenceException from GetProxy when there is no manager URL.
            try
            {
                using (FENROBEXManagerProxy p = GetProxy())
                {
                    if (p != null)
                    {
                        ((IPQSManager)p).RemoveServer(DeleteDatabase, DeleteBaseDirectory);
                        // A second call on the same proxy, made after the removal, so the cached
                        // database flag reflects the state after the deletion.
                        _IsLocalServerHasDatabase = !(((IPQSManager)p).IsDatabaseNeeded);
                        return true;
                    }
                    return false;
                }
            }
            catch (Server.Common.CommunicationException)
            {
                Globals.Log.Report(Logger.LogType.Error, "A server communication error occurred while trying to remove Server " + PhysicalName, "system");
                return false;
            }
            catch (Server.Common.ServerException)
            {
                Globals.Log.Report(Logger.LogType.Error, "A server error occurred while trying to remove Server " + PhysicalName, "system");
                return false;
            }
        }

        /// <summary>
        /// Same pattern as DeleteServer: true once the manager accepts the call, false with a log
        /// entry on communication or server errors.
        /// </summary>
        public bool DeleteManagerConfigurationFile()
        {
            try
            {
                using (FENROBEXManagerProxy p = GetProxy())
                {
                    if (p != null)
                    {
                        ((IPQSManager)p).DeleteConfigurationFile();
                        return true;
                    }
                    return false;
                }
            }
            catch (Server.Common.CommunicationException)
            {
                Globals.Log.Report(Logger.LogType.Error, "A server communication error occurred while trying to delete manager configuration file.", "system");
                return false;
            }
            catch (Server.Common.ServerException)
            {
                Globals.Log.Report(Logger.LogType.Error, "A server communication error occurred while trying to delete manager configuration file.", "system");
                return false;
            }
        }

        /// <summary>
        /// Only reports whether the restart request was accepted; the new running state appears
        /// after a later RefreshStatus.
        /// </summary>
        public bool RestartServer()
        {
            try
            {
                using (FENROBEXManagerProxy p = GetProxy())
                {
                    if (p != null)
                    {
                        ((IPQSManager)p).RestartServer();
                        return true;
                    }
                    return false;
                }
            }
            catch (Server.Common.CommunicationException)
            {
                Globals.Log.Report(Logger.LogType.Error, "A server communication error occurred while trying to restart server.", "system");
                return false;
            }
            catch (Server.Common.ServerException)
            {
                Globals.Log.Report(Logger.LogType.Error, "A server communication error occurred while trying to restart server.", "system");
                return false;
            }
        }

        /// <summary>
        /// Returns the manager's list of databases on the given SQL server. Null means the call
        /// failed and was logged, which callers can tell apart from an empty collection.
        /// </summary>
        public ICollection<DatabaseInfo> FindSQLServerDatabaseList(string DatabaseServerName,
            string DatabaseUserName, string DatabasePassword)
        {
            try
            {
                using (FENROBEXManagerProxy p = new FENROBEXManagerProxy(ManagerURL, Binding, Globals.SecurityMode,
                    Globals.IgnoreSSLErrors))
                {
                    // Builds the proxy inline instead of through GetProxy, so the null-URL check
                    // in GetProxy does not apply here, but it still hooks the shared SSL handler.
                    p.eSslPolicyErrors += new FENROBEXManagerProxy.NotifySslPolicyErrors__delegate(Proxy_eSslPolicyErrors);
                        return p.FindSQLServerDatabaseList(DatabaseServerName, DatabaseUserName, DatabasePassword);
                }
            }
            catch (Server.Common.CommunicationException)
            {
                Globals.Log.Report(Logger.LogType.Error, "A server communication error occurred while trying to retrieve SQL Server database list.", "system");
                return null;
            }
            catch (Server.Common.ServerException)
            {
                Globals.Log.Report(Logger.LogType.Error, "A server error occurred while trying to retrieve SQL Server database list.", "system");
                return null;
            }
        }


        /// <summary>
        /// Checks database connection to the specified database
        /// </summary>
        /// <param name="DatabaseServerName"></param>
        /// <param name="DatabaseName"></param>
        /// <param name="DatabaseUsername"></param>
        /// <param name="DatabasePassword"></param>
        /// <returns></returns>
        public bool CheckSQLDatabaseConnection(string DatabaseServerName, string DatabaseName,
            string DatabaseUsername, string DatabasePassword)
        {
            // Returns the manager's verdict on the connection. False covers both a failed check
            // and a failed call; only the call failures are logged.
            try
            {
                using (FENROBEXManagerProxy p = new FENROBEXManagerProxy(ManagerURL, Binding, Globals.SecurityMode,
                    Globals.IgnoreSSLErrors))
                {
                    p.eSslPolicyErrors += new FENROBEXManagerProxy.NotifySslPolicyErrors__delegate(Proxy_eSslPolicyErrors);
                        return p.CheckSQLDatabaseConnection(DatabaseServerName, DatabaseName,
                            DatabaseUsername, DatabasePassword);
                }

            }
            catch (Server.Common.CommunicationException)
            {
                Globals.Log.Report(Logger.LogType.Error, "A server communication error occurred while trying to check database connectivity.", "system");
                return false;
            }
            catch (Server.Common.ServerException)
            {
                Globals.Log.Report(Logger.LogType.Error, "A server error occurred while trying to check database connectivity.", "system");
                return false;
            }
        }

        /// <summary>
        /// Updates the information on how to access the database
        /// </summary>
        /// <param name="DatabaseServerName"></param>
        /// <param name="DatabaseName"></param>
        /// <param name="UserName"></param>
        /// <param name="Password"></param>
        /// <returns></returns>
        public bool UpdateServerConnectionString(string DatabaseServerName,
            string DatabaseName, DataSourceType DataSourceType,
            string UserName, string Password)
        {
            try
            {
                using (FENROBEXManagerProxy p = GetProxy())
                {
                    // GetProxy never returns null, so there is no null check here; a missing URL
                    // surfaces as an uncaught NullReferenceException.
                    bool Result = p.UpdateServerConnectionString(DatabaseServerName, DatabaseName,
                        DataSourceType, UserName, Password);
                    if (!Result)
                        return false;
                    return true;
                }
            }
            catch (Server.Common.CommunicationException)
            {
                Globals.Log.Report(Logger.LogType.Error, "A server communication error occurred while trying to update component " + PhysicalName + " connection string.", "system");
                return false;
            }
            catch (Server.Common.ServerException)
            {
                Globals.Log.Report(Logger.LogType.Error, "A server error occurred while trying to update component " + PhysicalName + " connection string.", "system");
                return false;
            }
        }

        /// <summary>
        /// Request an operation on the manager level. This acts as a proxy for various misc tasks
        /// not handled by proxy functions
        /// </summary>
        /// <param name="OperationType"></param>
        /// <param name="Arguments"></param>
        /// <param name="Timeout"></param>
        /// <returns></returns>
        public object RequestOperation(Server.Common.Manager.OperationRequestType OperationType,
            Dictionary<string, object> Arguments, int Timeout)
        {
            // Relies on the last RefreshStatus: while the manager is marked down, null is returned
            // without contacting it.
            if (!_IsManagerRunning)
                return null;
            if ((!typeof(Server.Common.Manager.OperationRequestType).IsEnum))
                throw new InvalidOperationException("The type specified for the OperationType is not an enum");
            // The caller's Arguments are copied here and the server physical name is added to
            // them for the operation.
            Arguments = Arguments == null ? new Dictionary<string, object>() : new Dictionary<string, object>(Arguments);
            // Any caller-supplied value under this key is overwritten by the related server's
            // physical name.
            Arguments["ServerPhysicalName"] = RelatedServer.PhysicalName;
            // Wraps one operation in a manager operation request, places that in a request item
            // addressed to this record's PhysicalName, and adds the item to a request group.
            FENROBEX.Server.Common.RequestResponse.Manager.ManagerOperationRequest opRequest =
                new Server.Common.RequestResponse.Manager.ManagerOperationRequest(Guid.Empty);
            Server.Common.RequestResponse.Common.OperationRequest<FENROBEX.Server.Common.Manager.OperationRequestType>.Operation opReq =
                new Server.Common.RequestResponse.Common.OperationRequest<FENROBEX.Server.Common.Manager.OperationRequestType>.Operation(
                OperationType, Arguments);
            opRequest.Operations.Add(opReq);
            FENROBEX.Server.Common.RequestResponse.FENROBEXRequestGroup.FENROBEXRequest finalRequest =
                new Server.Common.RequestResponse.FENROBEXRequestGroup.FENROBEXRequest();
            FENROBEX.Server.Common.RequestResponse.FENROBEXRequestGroup.RequestItem requestItem =
                new Server.Common.RequestResponse.FENROBEXRequestGroup.RequestItem();
            requestItem.RequestData = opRequest;
            requestItem.TargetComponents.Add(PhysicalName);
            finalRequest.RequestItems.Add(requestItem);
            FENROBEX.Server.Common.RequestResponse.FENROBEXResponseGroup.FENROBEXResponse response = null;
            try
            {
                // Communication failures turn into a null result, but server errors are logged and
                // rethrown, so callers have to handle ServerException themselves.
                using (FENROBEXManagerProxy p = GetProxy())
                {
                    if (p != null)
                        response = p.FENROBEXRequest(finalRequest);
                }
            }
            catch (Server.Common.CommunicationException)
            {
                string LogMessage = string.Format(
                    "A server communication error occurred while trying to execute site {0} operation {1}.", _PhysicalName,
                    OperationType.ToString());
                Globals.Log.Report(Logger.LogType.Error, LogMessage, "system");
                return null;
            }
            catch (Server.Common.ServerException)
            {
                string LogMessage = string.Format(
                    "A server error occurred while trying to execute site {0} operation {1}.", _PhysicalName, OperationType.ToString());
                Globals.Log.Report(Logger.LogType.Error, LogMessage, "system");
                throw;
            }
            FENROBEX.Server.Common.RequestResponse.Manager.ManagerOperationResponse opResponse = null;
            // An empty response, or a first item that is an ErrorResponse, is replaced below by a
            // synthetic single-result response built with "Error", so callers receive that
            // result's Response value instead of null.
            if (response.ResponseItems.Count > 0 && !(response.ResponseItems[0].ResponseData is Server.Common.RequestResponse.Common.ErrorResponse))
                opResponse = response.ResponseItems[0].ResponseData as Server.Common.RequestResponse.Manager.ManagerOperationResponse;
            else
            {
                // The synthetic result carries the requested OperationType, so it has the same
                // shape as a real answer.
                opResponse = new Server.Common.RequestResponse.Manager.ManagerOperationResponse();
                opResponse.OperationsResults.Add(new Server.Common.RequestResponse.Common.OperationResponse<FENROBEX.Server.Common.Manager.OperationRequestType>.Operation(OperationType, "Error"));
            }
            // Null here means the first item held data that was not a ManagerOperationResponse, so
            // the "as" cast failed.
            if (opResponse == null)
                return null;
            if (opResponse.OperationsResults.Count == 0)
                return null;
            if (opResponse.OperationsResults[0] == null)
                return null;
            // Only the first operation result is returned; each request built above carries
            // exactly one operation.
            return opResponse.OperationsResults[0].Response;
        }
        #endregion

        #region Private Methods

        protected Server.Common.RequestResponse.FENROBEXRequestGroup.FENROBEXRequest
            GetGeneralStatusRequest(HashSet<Server.Common.Manager.ManagerParameter> ParamsList)
        {
            // The request built first is cached and returned on every later call, whatever
            // ParamsList is passed then.
            if (_GeneralStatusRequestCache == null)
                _GeneralStatusRequestCache = BuildStatusRequest(ParamsList);
            return _GeneralStatusRequestCache;
        }

        /// <summary>
        /// Build a FENROBEX request that requests the statuses of the specified parameters
        /// </summary>
        /// <param name="ParamsList"></param>
        /// <returns></returns>
        protected Server.Common.RequestResponse.FENROBEXRequestGroup.FENROBEXRequest BuildStatusRequest(HashSet<Server.Common.Manager.ManagerParameter> ParamsList)
        {
            // ParamsList is a HashSet, so each parameter is requested at most once.
            Server.Common.RequestResponse.Manager.ManagerGetParametersRequest opRequest =
                       new Server.Common.RequestResponse.Manager.ManagerGetParametersRequest(Guid.Empty);
            foreach (Server.Common.Manager.ManagerParameter p in ParamsList)
                opRequest.Parameters.Add(p);
            FENROBEX.Server.Common.RequestResponse.FENROBEXRequestGroup.FENROBEXRequest finalRequest =
                new Server.Common.RequestResponse.FENROBEXRequestGroup.FENROBEXRequest();
            FENROBEX.Server.Common.RequestResponse.FENROBEXRequestGroup.RequestItem requestItem =
                new Server.Common.RequestResponse.FENROBEXRequestGroup.RequestItem();
            // The request is addressed to this record's physical name and is not filled in per
            // parameter.
            requestItem.TargetComponents.Add(_PhysicalName);
            requestItem.RequestData = opRequest;
            finalRequest.RequestItems.Add(requestItem);
            return finalRequest;
        }

        /// <summary>
        /// Polls the manager through the cached status proxy and updates the status flags. A
        /// successful pass restarts the success stopwatch and marks the status valid. Every pass,
        /// successful or not, restarts the attempt stopwatch and clears the refreshing flag in the
        /// finally block. Failures mark the status invalid, and only communication and endpoint
        /// failures also mark the manager as down.
        /// </summary>
        protected override void RefreshStatus(object Obj)
        {
            IPQSProxyBase p = null;
            // Attempt to refresh
            try
            {
                p = GetStatusProxy();
                // Acturally not ideal, since proxies were designated as one proxy per hosting component
                // Instead of being used accross the sites
                if (p is IPQSManager)
                {
                    // An empty or null ping reply counts as "manager down". The early return skips
                    // the success bookkeeping, so _IsStatusValid and the success stopwatch stay as
                    // they were, while the finally block still runs.
                    string LocalIPMessage = ((FENROBEXManagerProxy)p).Ping();

                    if (string.IsNullOrEmpty(LocalIPMessage))
                    {
                        _IsManagerRunning = false;
                        return;
                    }
                    else
                        _IsManagerRunning = true;

                    try
                    {
                        // These reads are separate calls on the same proxy; an
                        // ActionNotSupportedException from any of them sends control to the
                        // fallback defaults below, and flags read before it keep their new values.
                        _IsServerLoading = ((FENROBEXManagerProxy)p).IsServerLoading;
                        _IsManagerLoading = ((FENROBEXManagerProxy)p).IsManagerLoading;
                        _DoesServerNeedUpgrade = ((FENROBEXManagerProxy)p).IsUpgradeNeeded;
                        _IsServerRunning = ((FENROBEXManagerProxy)p).IsServerRunning;
                        _IsVersionNewer = ((FENROBEXManagerProxy)p).IsVersionNewer;


                        _IsLocalMachineIPDifferentFromPrimarySecurityServerIP = ((FENROBEXManagerProxy)p).IsLocalMachineIPDifferentFromSecurityServerIP;
                        // Raised only when the related server already has statuses, its last
                        // connection succeeded, it is the primary security server, and the manager
                        // reports the IP mismatch.
                        if (!RelatedServer.StatusesAreEmpty && RelatedServer.IsLastConnectionSuccessful &&
                                            RelatedServer.IsPrimarySecurityServer && _IsLocalMachineIPDifferentFromPrimarySecurityServerIP)
                            NotifyLocalMachineIPAndServerIPAreDifferent(_Server.PhysicalName);
                    }
                    catch (System.ServiceModel.ActionNotSupportedException)
                    {
                        // Older server versions don't support this new addition
                        _IsServerLoading = false;
                        _IsManagerLoading = false;
                        _IsServerRunning = true; // Assume it true, because there is no server reference
                    }

                    // IsDatabaseNeeded is asked only while the server is not running; a running
                    // server is taken to have its database.
                    if (!_IsServerRunning)
                        _IsLocalServerHasDatabase = !(((FENROBEXManagerProxy)p).IsDatabaseNeeded);
                    else
                        _IsLocalServerHasDatabase = true;
                }
                else
                    _IsManagerRunning = true; // Since we successfully opened the connection
                // Restarting the stopwatch measures time since this successful refresh.
                LastSuccessfulRefreshSW.Reset();
                LastSuccessfulRefreshSW.Start();
                _IsStatusValid = true;
            }

            catch (Server.Common.CommunicationException)
            {
                // After a communication failure the next refresh can use a changed binding. The
                // cached status proxy is dropped so the next refresh builds a new one.
                _IsStatusValid = false;
                _IsManagerRunning = false;
                lock (_GeneralStatusProxySync)
                {
                    _GeneralStatusProxyCache = null;
                }
                // In the case of a communication faiure, 
                // this is perfect opportunity to renew the binding type
                if (RelatedServer.Binding != _Binding)
                    _Binding = RelatedServer.Binding;
            }
            catch (ArgumentException)
            {
                // Argument and invalid-operation failures invalidate the status but keep the
                // cached proxy and the last known running state.
                _IsStatusValid = false;
            }
            catch (InvalidOperationException)
            {
                _IsStatusValid = false;
            }
            catch (System.ServiceModel.EndpointNotFoundException)
            {
                // An unreachable endpoint marks the manager as down but, unlike
                // CommunicationException, keeps the cached status proxy.
                _IsStatusValid = false;
                _IsManagerRunning = false;
            }
            catch (Exception)
            {
                // Also catches the NullReferenceException that GetStatusProxy throws when there is
                // no manager URL.
                _IsStatusValid = false;
            }
            finally
            {
                // Restarted on every attempt, so it tracks the most recent try whatever its
                // outcome.
                _LastRefreshAttemptSW.Reset();
                _LastRefreshAttemptSW.Start();
                // Cleared in finally so a failed or early-returning refresh does not leave the
                // record flagged as busy.
                _IsDataBeingRefreshed = false;
            }
        }
        #region Proxy Adminstration

        /// <summary>
        /// Builds a new proxy on every call, and callers own and dispose it. The address and
        /// transport are read from ManagerURL and Binding at that moment.
        /// </summary>
        FENROBEXManagerProxy GetProxy()
        {
            if (this.ManagerURL == null)
                throw new NullReferenceException("Manager url is null");
            // ManagerURL is evaluated again here; the check above guarantees it is not null at
            // this point.
            FENROBEXManagerProxy proxy = new Server.Common.Proxy.FENROBEXManagerProxy(ManagerURL, Binding, Globals.SecurityMode,
                Globals.IgnoreSSLErrors);
            proxy.eSslPolicyErrors += new FENROBEXManagerProxy.NotifySslPolicyErrors__delegate(Proxy_eSslPolicyErrors);
            return proxy;
        }

        /// <summary>
        /// Unlike GetProxy, the proxy returned here is shared and is not disposed by RefreshStatus.
        /// </summary>
        FENROBEXManagerProxy GetStatusProxy()
        {
            // The lock keeps concurrent refreshes from each building their own status proxy. Once
            // created, it is rebuilt only after a communication failure clears the cache.
            lock (_GeneralStatusProxySync)
            {
                // The binding is fixed when the proxy is built, so a binding change reaches status
                // polling only after RefreshStatus clears this cache.
                if (_GeneralStatusProxyCache == null)
                {
                    if (this.ManagerURL == null)
                        throw new NullReferenceException("Manager url is null");
                    _GeneralStatusProxyCache = new Server.Common.Proxy.FENROBEXManagerProxy(ManagerURL, Binding, Globals.SecurityMode,
                        Globals.IgnoreSSLErrors);
                    _GeneralStatusProxyCache.eSslPolicyErrors += new FENROBEXManagerProxy.NotifySslPolicyErrors__delegate(Proxy_eSslPolicyErrors);
                }
                return _GeneralStatusProxyCache;
            }
        }

        /// <summary>
        /// Called from the constructor so that both collections exist before any other member runs.
        /// </summary>
        private void InitializeStatusParameters()
        {
            _Statuses = new Dictionary<Server.Common.Manager.ManagerParameter, object>();
            _GeneralStatusesParameterCollection = new HashSet<Server.Common.Manager.ManagerParameter>();
        }

        /// <summary>
        /// The certificate flag is global, so with several records or proxies the most recent
        /// report wins.
        /// </summary>
        void Proxy_eSslPolicyErrors(Uri serverUri, System.Net.Security.SslPolicyErrors policyErrors)
        {
            if (policyErrors == System.Net.Security.SslPolicyErrors.None)
                Globals.IsCertificateValid = true;
            else
                Globals.IsCertificateValid = false;
            // Forwarding happens for every result, so subscribers also see SslPolicyErrors.None.
            NotifySslPolicyErrors(serverUri, policyErrors);
        }
        #endregion

        #endregion
    }
}
