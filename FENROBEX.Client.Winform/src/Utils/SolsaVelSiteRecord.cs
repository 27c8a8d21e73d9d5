/*
 * Keeps the client-side copy of one site's state and sends that site's requests to the server
 * through FENROBEXSiteRemoteProxy. RefreshStatus polls a fixed parameter set through one
 * persistent status proxy, replaces the _Statuses cache with the reply, and then rebuilds the job
 * and template records from that cache. VirtualName, the indexer, TryGetStatus and GetSiteStatus
 * read only that cache. Configuration reads and writes, single-parameter reads and report queries
 * each open a short-lived proxy from GetProxy and dispose it after one call. Component, job and
 * template changes go through RequestOperation, which wraps one operation with the user
 * credentials and returns the first result; callers treat the string OK as success. A byte-array
 * map is cached apart from the statuses and left out of polling while it is held, so it is fetched
 * again only after ClearMap or a map upload clears the cache.
 */
namespace FENROBEX.Client.Winform.Utils
{
    using System;
    using System.Collections.Generic;
    using FENROBEX.Logger;
    using FENROBEX.Server.Common;
    using FENROBEX.Server.Common.Data.Event;
    using FENROBEX.Server.Common.Jobs.EventTriggeredJobs;
    using FENROBEX.Server.Common.Jobs.SchedulerTriggeredJobs;
    using FENROBEX.Server.Common.Node;
    using FENROBEX.Server.Common.SolsaVel;
    using FENROBEX.Server.Common.Proxy;
    using FENROBEX.Server.Common.RequestResponse.Common;
    using FENROBEX.Server.Common.RequestResponse.FENROBEXRequestGroup;
    using FENROBEX.Server.Common.RequestResponse.FENROBEXResponseGroup;
    using FENROBEX.Server.Common.RequestResponse.Site;
    using FENROBEX.Server.Common.RequestResponse.Utils;
    using FENROBEX.Server.Common.Site;
    using OperationRequestType = FENROBEX.Server.Common.Site.OperationRequestType;
    using System.Linq;
    using FENROBEX.Server.Common.Jobs;
    using FENROBEX.Server.Common.Data.Enums;
    using FENROBEX.Server.Common.Reports;
    using FENROBEX.Server.Common.Data.EventTemplates;
    using FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard;
    using System.Globalization;

    /// <summary>
    /// Class representing a site data in the client,
    /// receives its parameters from the server by the <see
    /// cref="FENROBEXSiteRemoteProxy" />
    /// </summary>
    public class SolsaVelSiteRecord : SolsaVelRecord
    {
        /// <summary>
        /// Server physical name
        /// </summary>
        private string _ServerPhysicalName;

        /// <summary>
        /// Generic site statuses
        /// </summary>
        private Dictionary<SiteParameter, object> _Statuses;

        /// <summary>
        /// Parameters collection for general proxy
        /// </summary>
        private HashSet<SiteParameter> _GeneralStatusesParameterCollection;

        /// <summary>
        /// Parameters collection for templates proxy
        /// </summary>
        private HashSet<SiteParameter> _TemplateParameterCollection;

        /// <summary>
        /// Jobs defined in this site
        /// </summary>
        private Dictionary<string, JobRecord> _Jobs;

        /// <summary>
        /// Templates defined in this site
        /// </summary>
        private Dictionary<int, TemplateRecord> _Templates;

        /// <summary>
        /// Sub compoenets of this site (nodes and sub sites)
        /// </summary>
        private Dictionary<string, RequestComponentInfo> _LocalComponents;

        /// <summary>
        /// Sites proxy for getting site status
        /// </summary>
        private object _GeneralStatusProxySync = new object();
        /// <summary>
        /// Created on demand by GetStatusProxy and reused for every status poll. GetGeneralStatus
        /// disposes it and sets it to null after any failed call, so the next poll opens a new one;
        /// in the success path it is read and written under _GeneralStatusProxySync.
        /// </summary>
        private FENROBEXSiteRemoteProxy _GeneralStatusProxy;

        /// <summary>
        /// Sites proxy for getting site status
        /// </summary>
        private object _ComponentStatusProxySync = new object();
        /// <summary>
        /// Second persistent proxy, handed out by GetComponentStatusProxy; it is created on first
        /// use under _ComponentStatusProxySync and that same instance is returned on every later
        /// call.
        /// </summary>
        private FENROBEXSiteRemoteProxy _ComponentStatusProxy;

        /// <summary>
        /// Guards _MapCache writes in GetSiteConfig, SetSiteConfig and RefreshStatus, and the check
        /// in GetGeneralStatus that adds or removes Map from the polled set depending on whether a
        /// map is cached.
        /// </summary>
        private object _MapCacheLock = new object();
        
        /// <summary>
        /// Map cache.
        /// </summary>
        private byte[] _MapCache;

        private object _UpdateLock = new object();
        
        /// <summary>
        /// Guards _LocalComponents in AddComponent, RemoveComponent, ClearComponents and both
        /// accessors of LocalComponents, so the copy made by the getter never sees a half-finished
        /// add or remove.
        /// </summary>
        private object _ComponentsLock = new object();

        /// <summary>
        /// True only when a map is cached and it holds at least one byte.
        /// </summary>
        public bool HasMap
        {
            // Example: a null cache and a zero-length array both give false, so a map reply of
            // zero bytes counts as no map here, although GetGeneralStatus still sees the non-null
            // cache and stops requesting Map.
            get
            {
                if (_MapCache != null
                    && _MapCache.Length > 0)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Returns the cached array itself rather than a copy, so a caller that changes its bytes
        /// changes the cache. It is null until a map has been fetched, and again after ClearMap or
        /// after a map upload through SetSiteConfig.
        /// </summary>
        public byte[] Map
        {
            get
            {
                return _MapCache;
            }
        }

        /// <summary>
        /// Gets the local components of this site.
        /// </summary>
        /// <value>The local components.</value>
        public Dictionary<string, RequestComponentInfo> LocalComponents
        {
            get
            {
                // This returns a snapshot copy taken under the lock, so callers can enumerate it
                // while components are added or removed.
                Dictionary<string, RequestComponentInfo> ret;
                lock (_ComponentsLock)
                {
                    ret = new Dictionary<string, RequestComponentInfo>();
                    foreach (KeyValuePair<string, RequestComponentInfo> ci in _LocalComponents)
                    {
                        ret.Add(ci.Key, ci.Value);
                    }
                }
                // The copy is handed back outside the lock; adding to it or removing from it does
                // not touch _LocalComponents.
                return ret;
            }
            // Replaces the whole collection under the same lock; snapshots already handed out keep
            // the entries they were built from.
            private set
            {
                lock (_ComponentsLock)
                {
                    _LocalComponents = value;
                }
            }
        }

        /// <summary>
        /// Returns the live dictionary that RefreshStatus replaces with a newly built one after
        /// each successful poll, so a reference kept across a refresh still holds the older job
        /// set.
        /// </summary>
        public Dictionary<string, JobRecord> Jobs
        {
            get { return _Jobs; }
        }

        /// <summary>
        /// Follows the same replacement rule as Jobs: GetAvailableTemplates builds a new dictionary
        /// on every successful refresh, and this property returns whichever one is current.
        /// </summary>
        public Dictionary<int, TemplateRecord> Templates
        {
            get { return _Templates; }
        }

        public string VirtualName
        {
            get
            {
                object obj;
                // Reads only the cache filled by RefreshStatus; no server call is made here.
                bool found = TryGetStatus(SiteParameter.VirtualName, out obj);

                if (found)
                {
                    // A stored value that is not a string makes this cast throw
                    // InvalidCastException, and a stored null is returned as null rather than
                    // falling back to the physical name.
                    return (string)obj;
                }
                else
                {
                    // Falls back to the physical name until a virtual name has been fetched.
                    return _PhysicalName;
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:SolsaVelSiteRecord"/> class.
        /// </summary>
        /// <param name="ComponentDescriptor">The component descriptor.</param>
        public SolsaVelSiteRecord(string ServerPhysicalName, SolsaVelDescriptor ComponentDescriptor)
            : base(ComponentDescriptor)
        {
            // The collections must exist before anything else touches the record, because the
            // indexer, TryGetStatus, the component methods and the first status poll all use them
            // without null checks. A null map cache also makes the first GetGeneralStatus keep Map
            // in the polled set.
            InitializesDataStructures();
            this._MapCache = null;
            // The server physical name is the first argument to FENROBEXRepository.TryGetComponent
            // when other records are looked up, as in AttachComponentToSite and
            // GetJobConfiguration.
            _ServerPhysicalName = ServerPhysicalName;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:SolsaVelSiteRecord"/> class.
        /// </summary>
        /// <param name="ComponentInfo">The component info.</param>
        public SolsaVelSiteRecord(string ServerPhysicalName, RequestComponentInfo ComponentInfo)
            : base(ComponentInfo)
        {
            // Same set-up as the descriptor constructor; only the argument handed to the base
            // class differs.
            InitializesDataStructures();
            this._MapCache = null;
            _ServerPhysicalName = ServerPhysicalName;
        }

        /// <summary>
        /// Adds the component.
        /// </summary>
        /// <param name="physicalName">Name of the physical.</param>
        /// <param name="info">The info.</param>
        public void AddComponent(string physicalName, RequestComponentInfo info)
        {
            // A null or empty name returns without adding anything and without an error.
            if (string.IsNullOrEmpty(physicalName))
            {
                return;
            }

            lock (_ComponentsLock)
            {
                // An existing entry for a physical name is kept; a later duplicate is ignored.
                if (_LocalComponents.ContainsKey(physicalName))
                {
                    return;
                }

                // The info object is stored under its physical name as given, with no check of its
                // contents.
                _LocalComponents.Add(physicalName, info);
            }
        }

        /// <summary>
        /// Clears the local components.
        /// </summary>
        public void ClearComponents()
        {
            lock (_ComponentsLock)
            {
                // Empties the collection in place under the lock; snapshots taken earlier from
                // LocalComponents are unaffected.
                _LocalComponents.Clear();
            }
        }

        /// <summary>
        /// Removes the component.
        /// </summary>
        /// <param name="physicalName">Name of the physical.</param>
        public void RemoveComponent(string physicalName)
        {
            if (string.IsNullOrEmpty(physicalName))
            {
                return;
            }

            lock (_ComponentsLock)
            {
                // A name that is not present falls through and the method ends with nothing
                // changed.
                if (_LocalComponents.ContainsKey(physicalName))
                {
                    _LocalComponents.Remove(physicalName);
                    return;
                }
            }
        }

        /// <summary>
        /// Gets the <see cref="System.Object"/> with the specified status.
        /// </summary>
        public object this[SiteParameter Status]
        {
            get
            {
                object ret;

                // Returns null both for a missing status and for a stored null value.
                if (_Statuses.TryGetValue(Status, out ret))
                {
                    return ret;
                }

                return null;
            }
        }

        /// <summary>
        /// Public entry point that passes the fixed value 30 to the private overload, which asks
        /// the server through GetSiteConfig and drops the site's own entry from the reply.
        /// </summary>
        public List<RequestComponentInfo> GetSiteComponents()
        {
            return GetSiteComponents(30);
        }
        /// <summary>
        /// Clears the map cache. clientside only.
        /// </summary>
        public void ClearMap()
        {
            // With the cache null, the next GetGeneralStatus puts Map back into the polled set and
            // resets the cached request, so the following refresh downloads the map again and
            // RefreshStatus stores it.
            _MapCache = null;
        }

        /// <summary>
        /// Gets the site status physical parameters.
        /// </summary>
        /// <param name="Timeout">The retrieval wait timeout.</param>
        /// <returns>Site status physical parameters.</returns>
        private Dictionary<SiteParameter, object> GetGeneralStatus(int Timeout)
        {
            // Example: on the first poll the cache is null, so Map stays in the set and the reply
            // fills the cache. On the second poll the cache is set and Map is still listed, so Map
            // is removed and the request is rebuilt without it.
            lock (_MapCacheLock)
            {
                // The map is large and rarely changes, so once a copy is cached it is dropped from
                // the polled parameter set, and it is added back once the cache is cleared. Both
                // branches reset the cached request, because that request was built from the old
                // parameter set and would still send it.
                if (_MapCache != null
                    && _GeneralStatusesParameterCollection.Contains(SiteParameter.Map))
                {
                    _GeneralStatusesParameterCollection.Remove(SiteParameter.Map);
                    InvalidateStatusRequestCache();
                }
                else if (_MapCache == null)
                {
                    _GeneralStatusesParameterCollection.Add(SiteParameter.Map);
                    InvalidateStatusRequestCache();
                }
            }
            // Returns the cached request object when one exists, so the same object is reused and
            // changed on every poll.
            FENROBEXRequest Request = GetGeneralStatusRequest(_GeneralStatusesParameterCollection);

            string UserName;
            string Password;

            FENROBEXRepository.Instance.GetUserCredentialsForServer(this.RelatedServer.PhysicalName,
                out UserName, out Password);

            // Credentials are written onto the request on every poll, including a cached one. This
            // is what carries a changed password, since GetGeneralStatusRequest rebuilds only on a
            // user-name change.
            Request.UserInfo.UserName = UserName;
            Request.UserInfo.Password = Password;

            FENROBEXResponse Response;
            try
            {
                // The shared status proxy is fetched and used under one lock, so a proxy disposed
                // on a failed call is never reused by a concurrent refresh. GetStatusProxy takes
                // the same lock again, which a Monitor allows on the same thread.
                lock (_GeneralStatusProxySync)
                {
                    _GeneralStatusProxy = (FENROBEXSiteRemoteProxy)this.GetStatusProxy();
                    Response = _GeneralStatusProxy.FENROBEXRequest(Request);
                }
            }
            catch (NullReferenceException)
            {
                // A NullReferenceException is not logged and yields an empty dictionary.
                // RefreshStatus then assigns that empty set to _Statuses and marks the status
                // valid, so the cached statuses, jobs and templates all become empty until the
                // next successful poll.
                if (_GeneralStatusProxy != null)
                    _GeneralStatusProxy.Dispose();
                _GeneralStatusProxy = null;
                return new Dictionary<SiteParameter, object>();
            }
            catch (InvalidOperationException)
            {
                // Handled the same way as the null-reference case above: the proxy is dropped so
                // the next poll builds a new one, and an empty dictionary is returned.
                if (_GeneralStatusProxy != null)
                    _GeneralStatusProxy.Dispose();
                _GeneralStatusProxy = null;
                return new Dictionary<SiteParameter, object>();
            }
            catch (CommunicationException)
            {
                // The failure is logged and the broken proxy dropped, and the exception continues
                // to RefreshStatus. There it is caught as a CommunicationException and marks the
                // status invalid, while the previous _Statuses stay in place because the
                // assignment never happened.
                Globals.Log.Report(LogType.Error, "A server communication error occurred while trying to retrieve status of site " + this._PhysicalName, "system");

                if (_GeneralStatusProxy != null)
                    _GeneralStatusProxy.Dispose();
                _GeneralStatusProxy = null;

                throw;
            }
            catch (ServerException)
            {
                // Logged and rethrown after the proxy is dropped; in RefreshStatus the exception
                // reaches one of its catch blocks before _Statuses is replaced, so the earlier
                // statuses stay cached.
                Globals.Log.Report(LogType.Error, "A server error occurred while trying to retrieve status of site " + this._PhysicalName, "system");

                if (_GeneralStatusProxy != null)
                    _GeneralStatusProxy.Dispose();
                _GeneralStatusProxy = null;

                throw;
            }
            catch
            {
                // Any other exception type is also logged, the proxy dropped, and the exception
                // rethrown by the bare throw, which keeps its original stack trace.
                Globals.Log.Report(LogType.Error, "An unknown server error occurred while trying to retrieve status of site " + this._PhysicalName, "system");

                if (_GeneralStatusProxy != null)
                    _GeneralStatusProxy.Dispose();
                _GeneralStatusProxy = null;

                throw;
            }


            // Only the first response item is read. An error reply becomes an empty dictionary,
            // which RefreshStatus stores like any other reply, so an error clears the cached
            // statuses in the same way as the null-reference case.
            if (Response.ResponseItems.Count > 0)
            {
                if (Response.ResponseItems[0].ResponseData is ErrorResponse)
                {
                    return new Dictionary<SiteParameter, object>();
                }
                else
                {
                    GetParametersResponse<SiteParameter> gpr = Response.ResponseItems[0].ResponseData as GetParametersResponse<SiteParameter>;
                    // The server's parameter dictionary is returned as is and becomes the new
                    // _Statuses in RefreshStatus. Keys the server left out are simply absent, so
                    // readers fall back to defaults such as the physical name in VirtualName.
                    return gpr.Parameters;
                }
            }

            // A reply with no items is also treated as no data and returns an empty dictionary.
            return new Dictionary<SiteParameter, object>();
        }

        /// <summary>
        /// Fetches the template detail parameter set with a freshly built request and a short-lived
        /// proxy, and returns the raw parameter dictionary without storing it in _Statuses. A site
        /// that is not running gives an empty dictionary with no request sent.
        /// </summary>
        public Dictionary<SiteParameter, object> GetTemplateParameters(int Timeout)
        {
            if (!this.IsRunning)
            {
                return new Dictionary<SiteParameter, object>();
            }

            // BuildStatusRequest runs on every call instead of the cached status request being
            // used, so this request carries only the template parameter set.
            FENROBEXRequest Request = BuildStatusRequest(_TemplateParameterCollection);

            string UserName;
            string Password;

            FENROBEXRepository.Instance.GetUserCredentialsForServer(this.RelatedServer.PhysicalName,
                out UserName, out Password);

            Request.UserInfo.UserName = UserName;
            Request.UserInfo.Password = Password;

            FENROBEXResponse Response;
            try
            {
                // The using block disposes the proxy after this single call, including when the
                // call throws.
                using (FENROBEXSiteRemoteProxy proxy = (FENROBEXSiteRemoteProxy)this.GetProxy())
                {
                    Response = proxy.FENROBEXRequest(Request);
                }
            }
            catch (NullReferenceException)
            {
                // Null-reference and invalid-operation failures give an empty dictionary without a
                // log entry. Communication and server failures are logged and rethrown, and any
                // other exception passes through unlogged.
                return new Dictionary<SiteParameter, object>();
            }
            catch (InvalidOperationException)
            {
                return new Dictionary<SiteParameter, object>();
            }
            catch (CommunicationException)
            {
                Globals.Log.Report(LogType.Error, "A server communication error occurred while trying to retrieve site " + this._PhysicalName + " available templates.", "system");
                throw;
            }
            catch (ServerException)
            {
                Globals.Log.Report(LogType.Error, "A server error occurred while trying to retrieve site " + this._PhysicalName + " available templates.", "system");
                throw;
            }

            // Reply handling matches GetGeneralStatus: only the first item is read, and an error
            // reply or a reply with no items gives an empty dictionary.
            if (Response.ResponseItems.Count > 0)
            {
                if (Response.ResponseItems[0].ResponseData is ErrorResponse)
                {
                    return new Dictionary<SiteParameter, object>();
                }
                else
                {
                    GetParametersResponse<SiteParameter> gpr = Response.ResponseItems[0].ResponseData as GetParametersResponse<SiteParameter>;
                    return gpr.Parameters;
                }
            }

            return new Dictionary<SiteParameter, object>();
        }

        /// <summary>
        /// Adds the parameter statuses.
        /// </summary>
        /// <param name="Status">The status.</param>
        public void AddParameterStatuses(SiteParameter Status)
        {
            // Adds to the set used by the status poll; HashSet ignores a parameter already
            // present. The cached request is not reset here. The new parameter is sent only once
            // GetGeneralStatusRequest rebuilds that request, which follows
            // InvalidateStatusRequestCache or a user-name change. GetGeneralStatus calls
            // InvalidateStatusRequestCache on every poll while no map is cached, and when it drops
            // Map from the set.
            this._GeneralStatusesParameterCollection.Add(Status);
        }

        /// <summary>
        /// Tries to get status.
        /// </summary>
        /// <param name="Status">The status.</param>
        /// <param name="Value">The value.</param>
        /// <returns>True if found the status inside the cache.</returns>
        public bool TryGetStatus(SiteParameter Status, out object Value)
        {
            // Looks only in the local cache. A status the last poll did not return gives false,
            // and Value is set to null, the default for object.
            return this._Statuses.TryGetValue(Status, out Value);
        }

        /// <summary>
        /// Returns a collection of statuses with its <see cref="SiteParameter"/> as keys.
        /// </summary>
        /// <param name="ParamsList">The parameters list.</param>
        /// <returns>Subset of site statuses.</returns>
        public Dictionary<SiteParameter, object> GetSiteStatus(HashSet<SiteParameter> ParamsList)
        {
            Dictionary<SiteParameter, object> ret = new Dictionary<SiteParameter, object>();

            // ParamsList must not be null, since foreach over null throws NullReferenceException.
            // Example: asking for VirtualName and Map when only VirtualName is cached returns a
            // dictionary with one entry, and nothing is requested from the server.
            foreach (SiteParameter s in ParamsList)
            {
                if (this._Statuses.ContainsKey(s))
                {
                    ret.Add(s, this._Statuses[s]);
                }
            }

            return ret;
        }

        public void RefreshStatuses()
        {
            // Runs a full status poll on the calling thread; RefreshStatus ignores its argument,
            // so null is passed.
            RefreshStatus(null);
        }

        /// <summary>
        /// Returns a collection of configurations with its <see cref="SiteParameter"/> as keys.
        /// </summary>
        /// <param name="ParamsList">The parameters list.</param>
        /// <param name="Timeout">Configuration retrieval wait timeout.</param>
        /// <returns>Subset of site configurations.</returns>
        public Dictionary<SiteParameter, object> GetSiteConfig(List<SiteParameter> ParamsList, TimeSpan Timeout)
        {
            // An empty list returns at once without a request. ParamsList itself must not be null,
            // since Count is read first.
            if (ParamsList.Count == 0)
            {
                return new Dictionary<SiteParameter, object>();
            }

            if (this.Status != SolsaVelStatus.Running)
            {
                return new Dictionary<SiteParameter, object>();
            }

            bool requestMap = false;

            SiteGetParametersRequest Request = new SiteGetParametersRequest(Guid.Empty);
            // Example: with a cached map and ParamsList holding Components and Map, only
            // Components is sent. requestMap becomes true, and the cached bytes are added to the
            // result under Map after the reply.
            foreach (SiteParameter s in ParamsList)
            {
                // A map that is already cached is not requested again. Instead, the cached bytes
                // are added to the result at the end, so callers still get a Map entry.
                if (s == SiteParameter.Map
                    && this._MapCache != null)
                {
                    requestMap = true;
                }
                else
                {
                    Request.Parameters.Add(s);
                }
            }

            // The envelope carries the credentials twice, on its own UserInfo and on the inner
            // parameter request, and holds one request item aimed at this site's physical name.
            // SetSiteConfig and RequestOperation build theirs the same way.
            FENROBEXRequest GeneralReq = new FENROBEXRequest();

            string UserName;
            string Password;

            FENROBEXRepository.Instance.GetUserCredentialsForServer(this.RelatedServer.PhysicalName,
                out UserName, out Password);

            GeneralReq.UserInfo.UserName = UserName;
            GeneralReq.UserInfo.Password = Password;
            Request.UserName = UserName;
            Request.Password = Password;

            RequestItem ri = new RequestItem();
            ri.RequestData = Request;
            ri.TargetComponents.Add(this.PhysicalName);

            GeneralReq.RequestItems.Add(ri);

            FENROBEXResponse Response = null;
            try
            {
                // A new proxy from GetProxy is used for this single call and disposed when the
                // using block ends.
                using (FENROBEXSiteRemoteProxy proxy = (FENROBEXSiteRemoteProxy)this.GetProxy())
                {
                    Response = proxy.FENROBEXRequest(GeneralReq);
                }
            }
            catch (CommunicationException)
            {
                // A communication failure is logged and gives an empty dictionary, so callers
                // cannot tell it from a site that returned nothing. A ServerException is logged
                // and rethrown.
                Globals.Log.Report(LogType.Error, "A server communication error occurred while trying to retrieve configuration of site " + this._PhysicalName, "system");
                return new Dictionary<SiteParameter, object>();
            }
            catch (ServerException)
            {
                Globals.Log.Report(LogType.Error, "A server error occurred while trying to retrieve configuration of site " + this._PhysicalName, "system");
                throw;
            }

            Dictionary<SiteParameter, object> ret;
            if (Response.ResponseItems.Count > 0)
            {
                // The as-cast yields null for an ErrorResponse or any other reply type, and both
                // fall back to an empty dictionary.
                SiteGetParametersResponse SiteSetResponse = Response.ResponseItems[0].ResponseData as SiteGetParametersResponse;
                if (SiteSetResponse != null)
                    ret = SiteSetResponse.Parameters;
                else
                    ret = new Dictionary<SiteParameter, object>();
            }
            else
            {
                ret = new Dictionary<SiteParameter, object>();
            }

            // A map that came back from the server replaces the cache. When the map was left out
            // of the request, the result holds no Map key, so the Add below cannot hit a
            // duplicate.
            if (ret.ContainsKey(SiteParameter.Map))
            {
                lock (_MapCacheLock)
                {
                    // The direct cast needs a byte array. Any other non-null value throws
                    // InvalidCastException out of this method, because the try block has already
                    // ended.
                    _MapCache = (byte[])ret[SiteParameter.Map];
                }
            }
            if (requestMap)
            {
                ret.Add(SiteParameter.Map, _MapCache);
            }

            return ret;
        }

        /// <summary>
        /// Sets the site configuration.
        /// </summary>
        /// <param name="ParamsList">The parameters list.</param>
        /// <param name="Timeout">Configuration change wait timeout.</param>
        /// <returns>Configurations which failed to change.</returns>
        public Dictionary<SiteParameter, object> SetSiteConfig(Dictionary<SiteParameter, object> ParamsList, TimeSpan Timeout)
        {
            // A site that is not running gets an empty dictionary back with no request sent. This
            // is the same value returned when the server reports nothing.
            if (!this.IsRunning)
            {
                return new Dictionary<SiteParameter, object>();
            }

            bool sendingNewMap = false;

            SiteSetParametersRequest Request = new SiteSetParametersRequest(Guid.Empty);
            // Every pair, Map included, is copied into the request; keys are unique because the
            // input is itself a dictionary.
            foreach (KeyValuePair<SiteParameter, object> item in ParamsList)
            {
                if (item.Key == SiteParameter.Map)
                {
                    sendingNewMap = true;
                }
                Request.Parameters.Add(item.Key, item.Value);
            }

            FENROBEXRequest GeneralReq = new FENROBEXRequest();

            string UserName;
            string Password;

            FENROBEXRepository.Instance.GetUserCredentialsForServer(this.RelatedServer.PhysicalName,
                out UserName, out Password);

            GeneralReq.UserInfo.UserName = UserName;
            GeneralReq.UserInfo.Password = Password;
            Request.UserName = UserName;
            Request.Password = Password;

            RequestItem ri = new RequestItem();
            ri.RequestData = Request;
            ri.TargetComponents.Add(this.PhysicalName);

            GeneralReq.RequestItems.Add(ri);

            FENROBEXResponse Response = null;
            try
            {
                using (FENROBEXSiteRemoteProxy proxy = (FENROBEXSiteRemoteProxy)this.GetProxy())
                {
                    // When GetProxy yields null the call is skipped, Response stays null, and the
                    // method returns an empty dictionary further down.
                    if (proxy != null)
                    {
                        Response = proxy.FENROBEXRequest(GeneralReq);

                        // After a new map is sent, the cache is cleared so that the next status
                        // poll adds Map back to the request and fetches the stored copy.
                        if (sendingNewMap)
                        {
                            lock (_MapCacheLock)
                            {
                                _MapCache = null;
                            }
                        }
                    }
                }
            }
            catch (CommunicationException)
            {
                Globals.Log.Report(LogType.Error, "A server communication error occurred while trying to set configuration of site " + this._PhysicalName, "system");
                return new Dictionary<SiteParameter, object>();
            }
            catch (ServerException)
            {
                Globals.Log.Report(LogType.Error, "A server error occurred while trying to set configuration of site " + this._PhysicalName, "system");
                throw;
            }

            // The result is the Parameters dictionary of the server's set reply. Any other reply
            // type, a reply with no items or a skipped call gives an empty dictionary.
            Dictionary<SiteParameter, object> ret = new Dictionary<SiteParameter, object>();
            if (Response != null)
            {
                if (Response.ResponseItems.Count > 0)
                {
                    SiteSetParametersResponse SiteSetResponse = Response.ResponseItems[0].ResponseData as SiteSetParametersResponse;
                    if (SiteSetResponse != null)
                        ret = SiteSetResponse.Parameters;
                    else
                        ret = new Dictionary<SiteParameter, object>();
                }
                else
                {
                    ret = new Dictionary<SiteParameter, object>();
                }
            }

            return ret;
        }

        /// <summary>
        /// Requests an operation on this site.
        /// </summary>
        /// <param name="OperationType">Type of the operation.</param>
        /// <param name="Arguments">The arguments.</param>
        /// <param name="Timeout">Operation wait timeout.</param>
        /// <returns>Operation response.</returns>
        public object RequestOperation(OperationRequestType OperationType, Dictionary<string, object> Arguments, int Timeout)
        {
            // Every component, job, template and statistics operation in this class goes through
            // here. It sends one operation with its arguments and returns the first result's
            // Response object. It returns the string Error when the server answered with an error
            // or with no items.
            if (!this.IsRunning)
            {
                return null;
            }

            // typeof(OperationRequestType).IsEnum is fixed at compile time, so this check only
            // matters if the type stops being an enum.
            if (!typeof(OperationRequestType).IsEnum)
            {
                throw new InvalidOperationException("The type specified for the OperationType is not an enum");
            }

            SiteOperationRequest Request = new SiteOperationRequest(Guid.Empty);
            // Each request holds exactly one operation, built from the type and the argument
            // dictionary as given. The dictionary may be null, as GetDatabaseStatistics passes.
            OperationRequest<OperationRequestType>.Operation op = new OperationRequest<OperationRequestType>.Operation(OperationType, Arguments);
            Request.Operations.Add(op);

            FENROBEXRequest GeneralReq = new FENROBEXRequest();

            string UserName;
            string Password;

            FENROBEXRepository.Instance.GetUserCredentialsForServer(this.RelatedServer.PhysicalName,
                out UserName, out Password);

            GeneralReq.UserInfo.UserName = UserName;
            GeneralReq.UserInfo.Password = Password;
            Request.UserName = UserName;
            Request.Password = Password;

            RequestItem ri = new RequestItem();
            ri.RequestData = Request;
            ri.TargetComponents.Add(this.PhysicalName);

            GeneralReq.RequestItems.Add(ri);

            FENROBEXResponse Response = null;
            try
            {
                using (FENROBEXSiteRemoteProxy proxy = (FENROBEXSiteRemoteProxy)this.GetProxy())
                {
                    if (proxy != null)
                    {
                        Response = proxy.FENROBEXRequest(GeneralReq);
                    }
                }
            }
            catch (CommunicationException)
            {
                // A communication failure is logged with the site and operation names and gives
                // null. The string-comparing callers turn that into false, because a null string
                // is not equal to OK.
                string ErrMsg = String.Format("A server communication error occurred while trying to execute site {0} operation {1}.", this._PhysicalName, OperationType.ToString());

                Globals.Log.Report(LogType.Error, ErrMsg, "system");
                return null;
            }
            catch (ServerException)
            {
                // A ServerException is logged here and rethrown. The bool-returning callers catch
                // it with their bare catch, log again and return false.
                string ErrMsg = String.Format("A server error occurred while trying to execute site {0} operation {1}.", this._PhysicalName, OperationType.ToString());

                Globals.Log.Report(LogType.Error, ErrMsg, "system");
                throw;
            }

            SiteOperationResponse srp = null;
            // An error response or an empty response is turned into a single "Error" result.
            // Callers that compare against "OK" then return false.
            if (Response.ResponseItems.Count > 0)
            {
                if (Response.ResponseItems[0].ResponseData is ErrorResponse)
                {
                    srp = new SiteOperationResponse();
                    srp.OperationsResults.Add(new OperationResponse<OperationRequestType>.Operation(OperationType, "Error"));
                }
                else
                {
                    // Any reply type other than SiteOperationResponse makes this null, and the
                    // method then returns null.
                    srp = Response.ResponseItems[0].ResponseData as SiteOperationResponse;
                }
            }
            else
            {
                srp = new SiteOperationResponse();
                srp.OperationsResults.Add(new OperationResponse<OperationRequestType>.Operation(OperationType, "Error"));
            }

            // Returns null when the site is not running, on a communication failure, or when no
            // first operation result exists. A ServerException is logged and rethrown.
            if (srp == null)
            {
                return null;
            }

            if (srp.OperationsResults.Count == 0)
            {
                return null;
            }

            if (srp.OperationsResults[0] == null)
            {
                return null;
            }

            // Example: a reply whose first result carries OK makes the string-comparing callers
            // return true, while the Error result built above makes them return false.
            return srp.OperationsResults[0].Response;
        }

        /// <summary>
        /// Gets the site parameter.
        /// </summary>
        /// <param name="Param">The site parameter.</param>
        /// <param name="Timeout">Parameter regrieval wait timeout.</param>
        /// <returns>Parameter request.</returns>
        public Dictionary<SiteParameter, object> GetSiteParameter(SiteParameter Param, int Timeout)
        {
            // Reads one parameter straight from the server with a new request each time; nothing
            // is stored in _Statuses. GetJobAvailableEvents and GetAvailableReports read through
            // it.
            if (!this.IsRunning)
            {
                return new Dictionary<SiteParameter, object>();
            }

            HashSet<SiteParameter> parameterBag = new HashSet<SiteParameter>() { Param };
            FENROBEXRequest Request = BuildStatusRequest(parameterBag);

            FENROBEXResponse Response = null;
            try
            {
                using (FENROBEXSiteRemoteProxy proxy = (FENROBEXSiteRemoteProxy)this.GetProxy())
                {
                    Response = proxy.FENROBEXRequest(Request);
                }
            }
            catch (NullReferenceException)
            {
                return new Dictionary<SiteParameter, object>();
            }
            catch (InvalidOperationException)
            {
                return new Dictionary<SiteParameter, object>();
            }
            catch (CommunicationException)
            {
                Globals.Log.Report(LogType.Error, "A server communication error occurred while trying to retrieve status of site " + this._PhysicalName, "system");
                throw;
            }
            catch (ServerException)
            {
                Globals.Log.Report(LogType.Error, "A server error occurred while trying to retrieve status of site " + this._PhysicalName, "system");
                throw;
            }

            // Reply handling matches GetGeneralStatus: only the first item is read, and an error
            // reply or a reply with no items gives an empty dictionary.
            if (Response.ResponseItems.Count > 0)
            {
                if (Response.ResponseItems[0].ResponseData is ErrorResponse)
                {
                    return new Dictionary<SiteParameter, object>();
                }
                else
                {
                    GetParametersResponse<SiteParameter> gpr = Response.ResponseItems[0].ResponseData as GetParametersResponse<SiteParameter>;
                    return gpr.Parameters;
                }
            }

            return new Dictionary<SiteParameter, object>();
        }

        /// <summary>
        /// Changes the component logical parent.
        /// </summary>
        /// <param name="ComponentToUpdate">The component to update.</param>
        /// <returns></returns>
        public bool ChangeComponentLogicalParent(FENROBEXSiteComponentData ComponentToUpdate)
        {
            // Sends the same UpdateComponent operation as UpdateSiteComponent, with the component
            // under the ComponentData key. The new parent is conveyed only through the data in
            // ComponentToUpdate, and this site is the one the request targets.
            if (!this.IsRunning)
            {
                return false;
            }

            Dictionary<string, object> ops = new Dictionary<string, object>(1);
            ops.Add("ComponentData", ComponentToUpdate);

            try
            {
                object Response = this.RequestOperation(OperationRequestType.UpdateComponent, ops, 90);

                // Operations report success only as the exact string "OK". A non-string reply
                // makes the cast throw, which lands in the catch and returns false.
                if ((string)Response == "OK")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                // The bare catch covers a rethrown ServerException, a failed string cast and any
                // other failure, and each of them ends as a logged false.
                string Msg = String.Format("An error occurred while trying to change component {0} logical parent to {1}", ComponentToUpdate.PhysicalName, this._PhysicalName);
                Globals.Log.Report(LogType.Error, Msg, "system");

                return false;
            }
        }

        /// <summary>
        /// Attaches the component to this site.
        /// </summary>
        /// <param name="ComponentToAttach">The component to attach.</param>
        /// <returns></returns>
        public bool AttachComponentToSite(string ParentPhysicalName, FENROBEXSiteComponentData ComponentToAttach)
        {
            // Returns false without any request when this site is not running.
            if (!this.IsRunning)
            {
                return false;
            }

            Dictionary<string, object> ops = new Dictionary<string, object>(1);
            ops.Add("ComponentData", ComponentToAttach);

            try
            {
                // Detach from old parent first:
                SolsaVelRecord parentFENROBEXRecord = null;
                // The old parent is looked up under this record's server. When it is not found or
                // is not a site record, no detach is sent and the attach still goes ahead. The
                // attach is sent whatever the detach returns.
                if (FENROBEXRepository.Instance.TryGetComponent(_ServerPhysicalName, ParentPhysicalName, out parentFENROBEXRecord))
                {
                    if (parentFENROBEXRecord is SolsaVelSiteRecord)
                    {
                        ((SolsaVelSiteRecord)parentFENROBEXRecord).DetachComponentFromSite(ComponentToAttach.PhysicalName);
                    }
                }
                
                // Sent only after the detach call has returned, so the server receives the detach
                // first.
                object Response = this.RequestOperation(OperationRequestType.AttachComponentToSite, ops, 90);

                if (((string)Response) == "OK")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                string Msg = String.Format("An error occurred while trying to attach component {0} to site {1}.", ComponentToAttach.PhysicalName, this._PhysicalName);
                Globals.Log.Report(LogType.Error, Msg, "system");

                return false;
            }
        }

        /// <summary>
        /// Same attach operation as the overload above, without looking up or detaching from an
        /// earlier parent.
        /// </summary>
        public bool AttachComponentToSite(FENROBEXSiteComponentData ComponentToAttach)
        {
            if (!this.IsRunning)
            {
                return false;
            }

            Dictionary<string, object> ops = new Dictionary<string, object>(1);
            ops.Add("ComponentData", ComponentToAttach);

            try
            {
                object Response = this.RequestOperation(OperationRequestType.AttachComponentToSite, ops, 90);

                if (((string)Response) == "OK")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                string Msg = String.Format("An error occurred while trying to attach component {0} to site {1}.", ComponentToAttach.PhysicalName, this._PhysicalName);
                Globals.Log.Report(LogType.Error, Msg, "system");

                return false;
            }
        }

        /// <summary>
        /// The parameters dictionary is passed straight through as the operation arguments, so its
        /// keys must be the ones the server reads for UpdateComponentCoordinates. Null or empty
        /// input returns false with no request.
        /// </summary>
        public bool UpdateComponentCoordinates(Dictionary<string, object> parameters)
        {
            if (!this.IsRunning)
            {
                return false;
            }

            if (parameters == null
                || parameters.Count == 0)
            {
                return false;
            }

            try
            {
                object Response = this.RequestOperation(OperationRequestType.UpdateComponentCoordinates, parameters, 90);

                if (((string)Response) == "OK")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                Globals.Log.Report(LogType.Error, "An error occurred while trying to update coordinates of component of site " + this._PhysicalName, "system");
                return false;
            }
        }

        /// <summary>
        /// Updates the site component.
        /// </summary>
        /// <param name="ComponentToUpdate">The component to update.</param>
        /// <returns></returns>
        public bool UpdateSiteComponent(FENROBEXSiteComponentData ComponentToUpdate)
        {
            // Sends UpdateComponent with the component under ComponentData and reports true only
            // for an exact OK reply.
            if (!this.IsRunning)
            {
                return false;
            }

            Dictionary<string, object> ops = new Dictionary<string, object>(1);
            ops.Add("ComponentData", ComponentToUpdate);

            try
            {
                object Response = this.RequestOperation(OperationRequestType.UpdateComponent, ops, 90);

                if ((string)Response == "OK")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                string Msg = String.Format("An error occurred while trying to update component {0} of site {1}.", ComponentToUpdate.PhysicalName, this._PhysicalName);
                Globals.Log.Report(LogType.Error, Msg, "system");

                return false;
            }
        }

        /// <summary>
        /// Detaches the component from site.
        /// </summary>
        /// <param name="ComponentToDetach_PhysicalName">Physical name of the component to detach.</param>
        /// <returns></returns>
        public bool DetachComponentFromSite(string ComponentToDetach_PhysicalName)
        {
            if (!this.IsRunning)
            {
                return false;
            }

            Dictionary<string, object> ops = new Dictionary<string, object>(1);
            // Unlike the attach and update operations, detach sends only the physical name, under
            // the PhysicalName key, rather than the whole component data.
            ops.Add("PhysicalName", ComponentToDetach_PhysicalName);

            try
            {
                object Response = this.RequestOperation(OperationRequestType.DetachComponentFromSite, ops, 90);

                if ((string)Response == "OK")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                string Msg = String.Format("An error occurred while trying to detach component {0} from site {1}.", ComponentToDetach_PhysicalName, this._PhysicalName);
                Globals.Log.Report(LogType.Error, Msg, "system");

                return false;
            }
        }

        /// <summary>
        /// Builds job records from the SiteJobs entry of the last poll without contacting the
        /// server. An absent entry, or a value that is not a List of JobStatus, gives an empty
        /// dictionary.
        /// </summary>
        private Dictionary<string, JobRecord> GetSiteJobs()
        {
            object val = null;
            if (!_Statuses.ContainsKey(SiteParameter.SiteJobs))
            {
                return new Dictionary<string, JobRecord>();
            }
            else
            {
                val = _Statuses[SiteParameter.SiteJobs];
            }

            List<JobStatus> jobsList = val as List<JobStatus>;
            if(jobsList == null)
            {
                return new Dictionary<string, JobRecord>();
            }

            Dictionary<string, JobRecord> ret = new Dictionary<string, JobRecord>();
            foreach (FENROBEX.Server.Common.Jobs.JobStatus js in jobsList)
            {
                // Trigger types other than Scheduled and EventTriggered default to Scheduled. An
                // unrecognised job type string leaves JobEnumType at its default.
                JobBase.TriggerType jbTriggerType = JobBase.TriggerType.Scheduled;
                if(js.TriggerType == TriggerTypeEnum.Scheduled)
                {
                    jbTriggerType = JobBase.TriggerType.Scheduled;
                }
                else if (js.TriggerType == TriggerTypeEnum.EventTriggered)
                {
                    jbTriggerType = JobBase.TriggerType.EventTriggered;
                }
                // Each record is created with this site as its parent. The server's Name becomes
                // JobID, which is the key in _Jobs and in later job operations, and Description
                // becomes the display name.
                JobRecord jr = new JobRecord(this, jbTriggerType);
                jr.Job.JobID = js.Name;
                jr.Job.JobName = js.Description;
                if(js.JobType == "SiteCOMTRADEGeneratorJob")
                {
                    jr.Job.JobEnumType = JobType.COMTRADE;
                }
                else if (js.JobType == "SitePQDIFGeneratorJob")
                {
                    jr.Job.JobEnumType = JobType.PQDIF;
                }
                else if (js.JobType == "SitePQZIPGeneratorJob")
                {
                    jr.Job.JobEnumType = JobType.PQZIP;
                }
                else if (js.JobType == "SiteNotificationGeneratorJob")
                {
                    jr.Job.JobEnumType = JobType.Notification;
                }
                else if (js.JobType == "SiteReportGeneratorJob")
                {
                    jr.Job.JobEnumType = JobType.Report;
                }
                else if (js.JobType == "SiteDeviceFirmwareAndConfigurationUpdateGeneratorJob")
                {
                    jr.Job.JobEnumType = JobType.DeviceFirmwareAndConfigurationUpdate;
                }
                else if (js.JobType == "SiteEnergyMeterJob")
                {
                    jr.Job.JobEnumType = JobType.Energy;
                }
                // Duplicate job names from the server would make Add throw ArgumentException;
                // RefreshStatus catches that and marks the status invalid.
                ret.Add(jr.Job.JobID, jr);
            }

            return ret;
        }

        /// <summary>
        /// Gets the job configuration from site.
        /// </summary>
        /// <param name="jobID">The unique job as identified in that site.</param>
        /// <returns>Job with updated configuration</returns>
        public JobRecord GetJobConfiguration(string jobID)
        {
            // Fetches one job's full definition from the server and writes it onto the job record
            // already held in Jobs, converting stored UTC schedule times into the local ticks kept
            // on the client. A stopped site or a null or empty ID gives null.
            if (!this.IsRunning)
            {
                return null;
            }

            if (string.IsNullOrEmpty(jobID))
            {
                return null;
            }

            // The indexer throws KeyNotFoundException when jobID is not among the jobs from the
            // last refresh.
            JobRecord existingJob = Jobs[jobID];
            JobInfo jobInfo;

            Dictionary<string, object> jobToGetDetails = new Dictionary<string, object>();
            // The request carries the ID read back from the cached record, and the fixed value 5
            // is passed as the timeout.
            jobToGetDetails.Add("JobID",existingJob.Job.JobID);
            // A null or non-JobInfo reply yields no job configuration.
            jobInfo = this.RequestOperation(OperationRequestType.GetJobDetails, jobToGetDetails, 5) as JobInfo;
            if (jobInfo == null)
            {
                return null;
            }

            // Scheduled jobs get their time frame rebuilt onto the schedule trigger. Every other
            // trigger type takes the else branch, where only the template list is updated.
            if (jobInfo.TriggerType == TriggerTypeEnum.Scheduled)
            {
                TimeFrameDefinition tmDef = jobInfo.JobParameters.TimeFrameDetails;
                JobScheduleTrigger schTrigger = existingJob.Job as JobScheduleTrigger;

                switch (tmDef.TimeFrameType)
	            {
                    // A fixed time frame is shown as a manual trigger on both the schedule trigger
                    // and the job record. The start and end are stored in UTC and turned into
                    // local ticks.
                    case TimeFrameDefinition.TimeFrameTypeEnum.Fixed:
                        {
                            schTrigger.SchType = JobScheduleTrigger.ScheduleType.Simple;
                            TimeFrameDefinition.FixedTimeFrameDetails fixedDetails = tmDef.Details as TimeFrameDefinition.FixedTimeFrameDetails;
                            schTrigger.EffectiveStartDateTime = Globals.FromUTCToLocalTime(fixedDetails.StartTimeUtc).Ticks;
                            schTrigger.EffectiveEndDateTime = Globals.FromUTCToLocalTime(fixedDetails.EndTimeUtc).Ticks;
                            schTrigger.EffectiveOccurenceType = ucRecurrenceBase.OccurrenceType.Fixed;
                            schTrigger.TrigType = JobBase.TriggerType.Manual;
                            existingJob.TriggerType = JobBase.TriggerType.Manual;
                        }
                        break;
                    case TimeFrameDefinition.TimeFrameTypeEnum.Daily:
                        {
                            // Daily frames keep a start and an end time of day. Each is converted
                            // from UTC on its own and stored as local ticks, with the schedule
                            // marked as starting today.
                            schTrigger.SchType = JobScheduleTrigger.ScheduleType.Daily;
                            TimeFrameDefinition.DailyTimeFrameDetails dailyDetails = tmDef.Details as TimeFrameDefinition.DailyTimeFrameDetails;
                            schTrigger.EffectSchedule = JobScheduleTrigger.EffectiveSchedule.Today;
                            schTrigger.EffectiveOccurenceType = ucRecurrenceBase.OccurrenceType.Daily;
                            schTrigger.EffectiveStartDateTime = Globals.FromUTCToLocalTime(dailyDetails.StartTimeOfDay).Ticks;
                            schTrigger.EffectiveEndDateTime = Globals.FromUTCToLocalTime(dailyDetails.EndTimeOfDay).Ticks;
                        }
                        break;
                    case TimeFrameDefinition.TimeFrameTypeEnum.Weekly:
                        {
                            schTrigger.SchType = JobScheduleTrigger.ScheduleType.Weekly;
                            TimeFrameDefinition.WeeklyTimeFrameDetails weeklyDetails = tmDef.Details as TimeFrameDefinition.WeeklyTimeFrameDetails;
                            
                            schTrigger.EffectSchedule = JobScheduleTrigger.EffectiveSchedule.ThisWeek;
                            
                            // Each weekly bound is converted to local time on its own, and then
                            // the pair is adjusted together, because a time shift can move a day
                            // across the week boundary.
                            TimeSpan weekTimeSpanToday = new TimeSpan(weeklyDetails.StartTimeOfDay.Ticks);
                            int weekDayToday = weeklyDetails.StartDay;
                            TimeSpan weekTimeSpanToLocal;
                            int weekCount;
                            schTrigger.ConvertEffectiveScheduleToLocal(weekTimeSpanToday, weekDayToday, out weekTimeSpanToLocal, out weekCount);

                            TimeSpan weekTimeSpanTomorrow = new TimeSpan(weeklyDetails.EndTimeOfDay.Ticks);
                            int weekDayTomorrow = weeklyDetails.EndDay;
                            TimeSpan weekTimeSpanTomorrowToLocal;
                            int weekCountTomorrow;
                            schTrigger.ConvertEffectiveScheduleToLocal(weekTimeSpanTomorrow, weekDayTomorrow, out weekTimeSpanTomorrowToLocal, out weekCountTomorrow);

                            // The converted day pair is passed in, and the results are written
                            // back into the same two variables. After this call weekCount and
                            // weekCountTomorrow hold the days stored on the trigger.
                            schTrigger.ConvertActualDaysToEffectiveDays(weekCount, weekCountTomorrow, weekTimeSpanToLocal, weekTimeSpanTomorrowToLocal,
                                out weekCount, out weekCountTomorrow);

                            schTrigger.EffectiveOccurenceType = ucRecurrenceBase.OccurrenceType.Weekly;
                            schTrigger.EffectiveStartDateTime = weekTimeSpanToLocal.Ticks;
                            schTrigger.EffectiveEndDateTime = weekTimeSpanTomorrowToLocal.Ticks;
                            schTrigger.EffectiveStartWeekDay = weekCount;
                            schTrigger.EffectiveEndWeekDay = weekCountTomorrow;
                        }
                        break;
                    case TimeFrameDefinition.TimeFrameTypeEnum.Monthly:
                        {
                            schTrigger.SchType = JobScheduleTrigger.ScheduleType.Monthly;
                            TimeFrameDefinition.MonthlyTimeFrameDetails monthlyDetails = tmDef.Details as TimeFrameDefinition.MonthlyTimeFrameDetails;
                            // Monthly frames carry a start day and time only. The time of day is
                            // rebuilt from its ticks and converted from UTC before the day check
                            // below.
                            TimeSpan timeOfDayOnDB = new TimeSpan(monthlyDetails.StartTimeOfDay.Ticks);
                            TimeSpan inLocalTimeZone = Globals.FromUTCToLocalTime(timeOfDayOnDB);
                            
                            int monthlyDay = monthlyDetails.StartDay;
                            // A UTC time of day moved into local time can fall below zero or reach
                            // 24 hours; in either case the local start is on the day before or the
                            // day after. Example: 23:00 UTC at UTC+2 gives 25:00, so the day goes
                            // up by one.
                            if (inLocalTimeZone.TotalSeconds < 0)
                            {
                                monthlyDay -= 1;
                            }
                            else if (inLocalTimeZone.TotalHours >= 24)
                            {
                                monthlyDay += 1;
                            }

                            // The shift above can push the day to 0 or 29; 0 wraps back to 28 and
                            // 29 wraps forward to 1, so the stored day stays in 1..28. Example:
                            // day 1 at 01:00 UTC that lands at 23:00 the previous local day gives
                            // day 0, which becomes 28.
                            if (monthlyDay == 0)
                            {
                                monthlyDay = 28;
                            }
                            else if (monthlyDay == 29)
                            {
                                monthlyDay = 1;
                            }
                            

                            schTrigger.EffectiveOccurenceType = ucRecurrenceBase.OccurrenceType.Monthly;
                            // Only the start time and the day are set; no end time is stored for
                            // monthly frames.
                            schTrigger.EffectiveStartDateTime = inLocalTimeZone.Ticks;
                            schTrigger.EffectiveMonthStartingDay = monthlyDay;
                        }
                        break;
	                default:
                        break;
	            }

                if (jobInfo.JobParameters is JobReportParameters)
                {
                    // Only report jobs carry the wait-for-data flag; other parameter types leave
                    // it as it was on the trigger.
                    schTrigger.WaitForData = ((JobReportParameters)jobInfo.JobParameters).DoWaitForData;
                }
            }
            else
            {
                // refresh triggered event data
                EventTrigger evTrigger = jobInfo.Triggers[0] as EventTrigger;

                // Only the first trigger is read. Template IDs already on the record are kept, new
                // ones are added with an empty name, and none are removed, so IDs no longer on the
                // server stay listed.
                if (evTrigger != null)
                {
                    foreach (int templateID in evTrigger.EventsTemplates)
                    {
                        if (!existingJob.Job.Templates.ContainsKey(templateID))
                        {
                            existingJob.Job.Templates.Add(templateID, string.Empty);
                        }
                    }
                }
            }

            object val;
            foreach (string comp in jobInfo.JobParameters.Components)
            {
                // Component entries are path strings, and the part after the last backslash is the
                // physical name. Example: Server\Site\Node1 gives Node1. A string with no
                // backslash gives LastIndexOf of -1, so Substring(0) keeps the whole string.
                int strFilter = comp.LastIndexOf('\\');
                string jobCompPhysicalName = comp.Substring(strFilter + 1);

                SolsaVelRecord cbRecord = null;
                // Only node components are added to the selection, each keyed by physical name and
                // valued by its virtual name when one is cached, otherwise by its physical name.
                if (FENROBEXRepository.Instance.TryGetComponent(this._ServerPhysicalName, jobCompPhysicalName, out cbRecord))
                {
                    if (cbRecord is SolsaVelNodeRecord)
                    {
                        if (((SolsaVelNodeRecord)cbRecord).TryGetStatus(NodeParameter.VirtualName, out val))
                        {
                            existingJob.Job.SelectedComponents[jobCompPhysicalName] = (string)val;
                        }
                        else
                        {
                            existingJob.Job.SelectedComponents[jobCompPhysicalName] = jobCompPhysicalName;
                        }
                    }
                }
            }

            // existingJob is the same object held in the Jobs dictionary, so these changes update
            // the cached record in place as well as the returned one.
            existingJob.Job.JobData = jobInfo.JobParameters;

            return existingJob;
        }

        public List<EventCode> GetJobAvailableEvents(int Timeout)
        {
            // Each call sends a fresh single-parameter request through GetSiteParameter rather
            // than reading the status cache.
            Dictionary<SiteParameter, object> jsonData = GetSiteParameter(SiteParameter.SiteJobAvailableEvents, Timeout);
            // The indexer throws when the site is not running or the reply held an error, because
            // the returned dictionary is empty.
            List<EventCode> events = jsonData[SiteParameter.SiteJobAvailableEvents] as List<EventCode>;

            // A reply value of another type gives null through the as-cast rather than an
            // exception.
            return events;
        }

        public List<JobTypeEnum> GetAvailableJobTypes(int Timeout)
        {
            // Read from the cache of the last poll. SiteJobAvailableTypes is not in the default
            // polled set, so it is requested only after AddParameterStatuses adds it.
            if (!_Statuses.ContainsKey(SiteParameter.SiteJobAvailableTypes))
            {
                return new List<JobTypeEnum>();
            }
            
            // A cached value of another type gives null here, not an empty list.
            List<JobTypeEnum> ret = _Statuses[SiteParameter.SiteJobAvailableTypes] as List<JobTypeEnum>;

            return ret;
        }

        /// <summary>
        /// Assigns the job.
        /// </summary>
        /// <param name="job">The job to assign.</param>
        /// <param name="Timeout">Job creation wait timeout.</param>
        /// <returns>The uinque job in the server in the scheduler</returns>
        public object AssignJob(JobBase job, int Timeout)
        {
            // Builds the CreateNewJob arguments from a job: its type, description, parameters with
            // a UTC time frame for scheduled jobs, and trigger details. Nothing is sent when the
            // site is not running.
            if (!this.IsRunning)
            {
                return null;
            }

            Dictionary<string, object> jobParameters = new Dictionary<string, object>();

            // Each wizard job type maps to the server JobTypeEnum name that GetSiteJobs matches in
            // the other direction; the two lists must stay in step. A type with no case here is
            // sent with no JobType entry.
            switch (job.JobEnumType)
            {
                case JobType.COMTRADE:
                    // Enum.Parse turns the name into a JobTypeEnum value and throws
                    // ArgumentException if the name is not a member, before any request is sent.
                    jobParameters.Add("JobType", Enum.Parse(typeof(JobTypeEnum), "SiteCOMTRADEGeneratorJob"));
                    break;
                case JobType.PQDIF:
                    jobParameters.Add("JobType", Enum.Parse(typeof(JobTypeEnum), "SitePQDIFGeneratorJob"));
                    break;
                case JobType.PQZIP:
                    jobParameters.Add("JobType", Enum.Parse(typeof(JobTypeEnum), "SitePQZIPGeneratorJob"));
                    break;
                case JobType.Notification:
                    jobParameters.Add("JobType", Enum.Parse(typeof(JobTypeEnum), "SiteNotificationGeneratorJob"));
                    break;
                case JobType.Report:
                    jobParameters.Add("JobType", Enum.Parse(typeof(JobTypeEnum), "SiteReportGeneratorJob"));
                    break;
                case JobType.DeviceFirmwareAndConfigurationUpdate:
                    jobParameters.Add("JobType", Enum.Parse(typeof(JobTypeEnum), "SiteDeviceFirmwareAndConfigurationUpdateGeneratorJob"));
                    break;
                case JobType.Energy:
                    jobParameters.Add("JobType", Enum.Parse(typeof(JobTypeEnum), "SiteEnergyMeterJob"));
                    break;
            }

            jobParameters.Add("JobDescription", job.JobName);
            jobParameters.Add("JobData", null);
            // Schedule times are kept in local ticks on the client and converted to UTC before
            // they are sent. The time frame is written into job.JobData, so JobData must be a
            // JobParametersBase for scheduled jobs.
            if ((job is JobScheduleTrigger))
            {

                TimeFrameDefinition tmF = new TimeFrameDefinition();

                switch (((JobScheduleTrigger)job).EffectiveOccurenceType)
                {
                    case ucRecurrenceBase.OccurrenceType.Fixed:
                        // Fixed frames: the stored local ticks are read as time spans and
                        // converted to UTC, and their ticks are used as absolute DateTime values
                        // for the start and end.
                        TimeSpan StartTime = new TimeSpan(((JobScheduleTrigger)job).EffectiveStartDateTime);
                        TimeSpan EndTime = new TimeSpan(((JobScheduleTrigger)job).EffectiveEndDateTime);

                        DateTime StartTimeOnDB = new DateTime(Globals.FromLocalTimeToUTC(StartTime).Ticks);
                        DateTime EndTimeOnDB = new DateTime(Globals.FromLocalTimeToUTC(EndTime).Ticks);

                        tmF.TimeFrameType = TimeFrameDefinition.TimeFrameTypeEnum.Fixed;
                        TimeFrameDefinition.FixedTimeFrameDetails fFrameDetails =
                            new TimeFrameDefinition.FixedTimeFrameDetails(StartTimeOnDB, EndTimeOnDB);
                        tmF.Details = fFrameDetails;

                        break;
                    case ucRecurrenceBase.OccurrenceType.Daily:
                        tmF.TimeFrameType = TimeFrameDefinition.TimeFrameTypeEnum.Daily;
                        TimeSpan startOfDayLocal = new TimeSpan(((JobScheduleTrigger)job).EffectiveStartDateTime);
                        TimeSpan endOfDayLocal = new TimeSpan(((JobScheduleTrigger)job).EffectiveEndDateTime);

                        // Both daily bounds are converted to UTC before the end is adjusted.
                        TimeSpan startOfDayUTC = Globals.FromLocalTimeToUTC(startOfDayLocal);
                        TimeSpan endOfDayUTC = Globals.FromLocalTimeToUTC(endOfDayLocal);

                        // The daily end is turned into the start of the next span before it is
                        // sent.
                        TimeSpan startOfNextDayUTC;

                        ((JobScheduleTrigger)job).ConvertEffectiveTimeToActualTime(startOfDayUTC, endOfDayUTC, out startOfNextDayUTC);

                        TimeFrameDefinition.DailyTimeFrameDetails dFrameDetails =
                            new TimeFrameDefinition.DailyTimeFrameDetails(startOfDayUTC, startOfNextDayUTC);
                        tmF.Details = dFrameDetails;

                        break;
                    case ucRecurrenceBase.OccurrenceType.Weekly:
                        tmF.TimeFrameType = TimeFrameDefinition.TimeFrameTypeEnum.Weekly;

                        // The weekly path runs GetJobConfiguration's conversion in the other
                        // direction. Effective days become actual days first, then each time and
                        // day is converted to UTC, with the day outputs written back into the same
                        // variables.
                        int effectiveStartDayOfWeek = ((JobScheduleTrigger)job).EffectiveStartWeekDay;
                        int effectiveEndDayOfWeek = ((JobScheduleTrigger)job).EffectiveEndWeekDay;

                        TimeSpan effectiveStartTimeLocal = new TimeSpan(((JobScheduleTrigger)job).EffectiveStartDateTime);
                        TimeSpan effectiveEndTimeLocal = new TimeSpan(((JobScheduleTrigger)job).EffectiveEndDateTime);

                        int actualStartDayOfWeek;
                        int actualEndDayOfWeek;

                        ((JobScheduleTrigger)job).ConvertEffectiveDaysToActualDays(effectiveStartDayOfWeek, effectiveEndDayOfWeek,
                                                        effectiveStartTimeLocal, effectiveEndTimeLocal,
                                                        out actualStartDayOfWeek, out actualEndDayOfWeek); 
                        TimeSpan actualStartTimeUTC;
                        TimeSpan actualEndTimeUTC;

                        ((JobScheduleTrigger)job).ConvertEffectiveScheduleToUTC(effectiveStartTimeLocal, actualStartDayOfWeek, 
                                                                out actualStartTimeUTC, out actualStartDayOfWeek);

                        ((JobScheduleTrigger)job).ConvertEffectiveScheduleToUTC(effectiveEndTimeLocal, actualEndDayOfWeek, 
                                                                out actualEndTimeUTC, out actualEndDayOfWeek);

                        TimeFrameDefinition.WeeklyTimeFrameDetails wFrameDetails =
                            new TimeFrameDefinition.WeeklyTimeFrameDetails(actualStartDayOfWeek, actualStartTimeUTC, actualEndDayOfWeek, actualEndTimeUTC);
                        tmF.Details = wFrameDetails;

                        break;
                    case ucRecurrenceBase.OccurrenceType.Monthly:
                        TimeSpan dailTime = new TimeSpan(((JobScheduleTrigger)job).EffectiveStartDateTime);

                        // Only the start time of day is converted to UTC;
                        // EffectiveMonthStartingDay is sent as it is stored on the trigger.
                        TimeSpan timeOfDayTOSaveOnDB = Globals.FromLocalTimeToUTC(dailTime);

                        tmF.TimeFrameType = TimeFrameDefinition.TimeFrameTypeEnum.Monthly;
                        TimeFrameDefinition.MonthlyTimeFrameDetails mFrameDetails =
                            new TimeFrameDefinition.MonthlyTimeFrameDetails(((JobScheduleTrigger)job).EffectiveMonthStartingDay,
                                                                            timeOfDayTOSaveOnDB);
                        tmF.Details = mFrameDetails;

                        break;
                    default:
                        break;
                }

                ((JobParametersBase)job.JobData).TimeFrameDetails = tmF;
            }


            // For scheduled jobs this is the same JobData object that has just received the time
            // frame, so the UTC frame travels with the parameters.
            jobParameters.Add("JobParameters", job.JobData);
            if (job is JobEventTrigger)
            {
                // Event-triggered jobs send only the template IDs; the names stored as values in
                // Templates are not sent.
                EventTrigger eTrigger = new EventTrigger(((JobEventTrigger)job).Templates.Keys.ToList<int>());

                jobParameters.Add("TriggerDetail", eTrigger);
            }
            else
            {
                // Any job that is not event-triggered is cast to JobScheduleTrigger, so other
                // JobBase types throw InvalidCastException here.
                JobScheduleTrigger schdTrigger = (JobScheduleTrigger)job;
                // Firing details come from the schedule trigger itself and go under the same
                // TriggerDetail key used for event triggers.
                SchedulerTrigger schTrigger = schdTrigger.GetTriggerFiringDetails();

                jobParameters.Add("TriggerDetail", schTrigger);
            }
            // The caller's timeout is handed on, and the raw operation result is what AssignJob
            // returns.
            object ret = this.RequestOperation(OperationRequestType.CreateNewJob, jobParameters, Timeout);
            // This is logged as a success whatever RequestOperation returned, including null.
            Globals.Log.Report(LogType.Information, "Created task " + job.JobName + " successfully.", "system");

            // Runs after every create attempt that reaches this point, whether or not the server
            // accepted the job.
            NotifyComponentDataChanged();

            return ret;
        }

        /// <summary>
        /// Deletes the jobs in this site.
        /// </summary>
        /// <param name="jobs">The jobs to delete.</param>
        /// <param name="Timeout">Job deletion wait timeout</param>
        public void DeleteJobs(List<JobRecord> jobs, int Timeout)
        {
            // Nothing is sent when the site is not running or the list is null or empty.
            if (!this.IsRunning)
            {
                return;
            }

            if (jobs == null || jobs.Count == 0)
            {
                return;
            }

            Dictionary<string, object> deleteJobParameters = new Dictionary<string, object>();
            // One dictionary is reused and cleared before each request, and each delete is sent
            // separately. The Timeout argument is not used; 30 is passed every time.
            foreach (JobRecord job in jobs)
            {
                // Clearing before each add keeps only the current JobID in the arguments, since
                // the same dictionary object is passed to every RequestOperation call.
                deleteJobParameters.Clear();
                deleteJobParameters.Add("JobID",job.Job.JobID);

                this.RequestOperation(OperationRequestType.DeleteJob, deleteJobParameters, 30);

                // A log line is written for each job after its request returns.
                Globals.Log.Report(LogType.Information, "Deleted task " + job.Job.JobName + " successfully.", "system");
            }

            // The change notification is raised once, after the whole batch.
            NotifyComponentDataChanged();
        }

        /// <summary>
        /// Deletes the job in this site.
        /// </summary>
        /// <param name="job">The job to delete.</param>
        /// <param name="Timeout">Job deletion wait timeout</param>
        public void DeleteJob(JobRecord job, int Timeout)
        {
            // Single-job form of DeleteJobs: a null job or a stopped site returns without a
            // request, and the notification is raised after the one delete.
            if (!this.IsRunning)
            {
                return;
            }

            if (job == null)
            {
                return;
            }

            Dictionary<string, object> deleteJobParameters = new Dictionary<string, object>();
                deleteJobParameters.Clear();
            deleteJobParameters.Add("JobID",job.Job.JobID);

            this.RequestOperation(OperationRequestType.DeleteJob, deleteJobParameters, 30);

            Globals.Log.Report(LogType.Information, "Deleted task " + job.Job.JobName, "system");

            NotifyComponentDataChanged();
        }

        /// <summary>
        /// Sends StopJob with the job's ID. Unlike the delete methods it raises no change
        /// notification, and the log line records only the attempt.
        /// </summary>
        public void StopJob(JobRecord job, int Timeout)
        {
            if (!this.IsRunning)
            {
                return;
            }

            if (job == null)
            {
                return;
            }

            Dictionary<string, object> deleteJobParameters = new Dictionary<string, object>();
            deleteJobParameters.Clear();
            deleteJobParameters.Add("JobID",job.Job.JobID);

            this.RequestOperation(OperationRequestType.StopJob, deleteJobParameters, 30);

            Globals.Log.Report(LogType.Information, "Attempting to stop task " + job.Job.JobName, "system");
        }

        /// <summary>
        /// Reruns the job.
        /// </summary>
        /// <param name="job">The job to rerun.</param>
        public void RerunJob(JobRecord job, int Timeout)
        {
            // Passes the argument dictionary to the job's GetTriggerDetails, then sends RerunJob
            // through the job's parent component cast to a site record rather than through this
            // record. The running check is made on this site.
            if (!this.IsRunning)
            {
                return;
            }
            if (job == null)
            {
                return;
            }

            Dictionary<string, object> jobParameters = new Dictionary<string, object>();
            jobParameters.Clear();
            jobParameters.Add("JobID",job.Job.JobID);
            job.Job.GetTriggerDetails(jobParameters);
            ((SolsaVelSiteRecord)job.ParentComponent).RequestOperation(OperationRequestType.RerunJob, jobParameters, Timeout);

            Globals.Log.Report(LogType.Information, "Rerunning task " + job.Job.JobName, "system");
        }

        public bool IsJobRunning(string jobID)
        {
            // Returns false for an unknown ID. Otherwise it refreshes that job and reports true
            // only when IsExecuting equals bool.TrueString.
            if (!_Jobs.ContainsKey(jobID))
            {
                return false;
            }
            JobRecord jr = _Jobs[jobID];
            
            jr.RefreshJobStatuses();

            string val;
            if (jr.TryGetJobStatus("IsExecuting", out val))
            {
                // Example: an IsExecuting value of True matches bool.TrueString, while a
                // lower-case true does not, because string equality here is ordinal and
                // case-sensitive.
                if (val == bool.TrueString)
                {
                    return true;
                }
            }

            return false;
        }

        private Dictionary<int, TemplateRecord> GetAvailableTemplates()
        {
            Dictionary<int, string> eventDict = new Dictionary<int, string>();

            // Template records are built from the cached SiteEventTemplates status, a map from
            // template ID to name. When the entry is missing or has the wrong type, the result is
            // an empty set.
            if (!_Statuses.ContainsKey(SiteParameter.SiteEventTemplates))
            {
                return new Dictionary<int, TemplateRecord>();
            }
            else
            {
                eventDict = _Statuses[SiteParameter.SiteEventTemplates] as Dictionary<int, string>;
                if (eventDict == null)
                {
                    return new Dictionary<int, TemplateRecord>();
                }
            }

            try
            {
                Dictionary<int, TemplateRecord> ret = new Dictionary<int, TemplateRecord>();
                foreach (KeyValuePair<int, string> kvp in eventDict)
                {
                    TemplateRecord tr = new TemplateRecord();
                    tr.TemplateId = kvp.Key;
                    tr.TemplateName = kvp.Value;
                    tr.Component = this;
                    // The source keys come from a dictionary, so the IDs are unique and Add cannot
                    // meet a duplicate. Each record points back to this site.
                    ret.Add(tr.TemplateId, tr);
                }
                
                return ret;
            }
            catch (ArgumentNullException)
            {
                return new Dictionary<int, TemplateRecord>();
            }
        }

        /// <summary>
        /// Asks the server for one template's data. A reply that is not an EventTemplate, the Error
        /// string included, gives null, and any exception is logged and also gives null.
        /// </summary>
        public EventTemplate GetEventsTemplate(int TemplateID, int Timeout)
        {
            if (!this.IsRunning)
            {
                return null;
            }

            Dictionary<string, object> operationParams = new Dictionary<string, object>();
            // Template IDs are sent as invariant-culture strings.
            operationParams.Add("TemplateID", TemplateID.ToString(CultureInfo.InvariantCulture));

            try
            {
                object response = this.RequestOperation(OperationRequestType.GetTemplateData, operationParams, Timeout);
                return response as EventTemplate;
            }
            catch
            {
                string Msg = String.Format("An error occurred while trying to retrieve events for template ID {0} of site {1}.", TemplateID,
                    this._PhysicalName);
                Globals.Log.Report(LogType.Error, Msg, "system");
                return null;
            }
        }

        /// <summary>
        /// Converts a template record into an EventTemplate and asks the server to add it; a
        /// stopped site gives null with no request.
        /// </summary>
        public object AddTemplate(TemplateRecord template, int Timeout)
        {
            if (!this.IsRunning)
            {
                return null;
            }

            EventTemplate et = new EventTemplate();
            et.Name = template.TemplateName;
            et.Parameters.AddRange(template.SelectedParameters);
            et.PreMargin = template.PreTriggerMargin;
            et.PostMargin = template.PostTriggerMargin;
            // OtherSamplesPerSecond fills LowResolution and WaveFormSamplesPerSecond fills
            // HighResolution.
            et.LowResolution = template.OtherSamplesPerSecond;
            et.HighResolution = template.WaveFormSamplesPerSecond;

            List<EventCode> ev = template.SelectedEvents.ConvertAll<EventCode>(delegate(string item)
            {
                // Event names must match EventCode member names exactly; Enum.Parse throws
                // otherwise, before any request is sent.
                return (EventCode)Enum.Parse(typeof(EventCode), item);
            });
            et.Events.AddRange(ev);

            Dictionary<string, object> operationParams = new Dictionary<string, object>();
            operationParams.Add("Template", et);

            try
            {
                object response = this.RequestOperation(OperationRequestType.AddTemplateData, operationParams, Timeout);
                // The success log and the change notification follow any reply that did not throw,
                // null or the Error string included. The raw reply is returned for the caller to
                // inspect.
                Globals.Log.Report(LogType.Information, "Created template " + template.TemplateName + " successfully.", "system");
                NotifyComponentDataChanged();
                return response;
            }
            catch
            {
                string Msg = String.Format("An error occurred while trying to add a template, {0}, to site {1}",
                    template.TemplateName, this._PhysicalName);
                Globals.Log.Report(LogType.Error, Msg, "system");

                return null;
            }
        }

        public bool DeleteTemplate(int TemplateID, int Timeout)
        {
            if (!this.IsRunning)
            {
                return false;
            }

            Dictionary<string, object> operationParams = new Dictionary<string, object>();
            operationParams.Add("TemplateID", TemplateID.ToString(CultureInfo.InvariantCulture));

            try
            {
                object response = this.RequestOperation(OperationRequestType.DeleteTemplateData, operationParams, Timeout);

                // Only an exact OK reply counts as deleted and raises the change notification. A
                // null or other string reply is logged as a failure, and a non-string reply throws
                // in the cast and is caught below.
                if ((string)response == "OK")
                {
                    NotifyComponentDataChanged();

                    Globals.Log.Report(LogType.Information, "Deleted template with ID " + TemplateID, "system");
                    return true;
                }
                else
                {
                    Globals.Log.Report(LogType.Information, "Failed to delete template with ID" + TemplateID, "system");
                    return false;
                }
            }
            catch
            {
                string Msg = String.Format("An error occurred while trying to delete template ID, {0}, from site {1}",
                    TemplateID, this._PhysicalName);
                Globals.Log.Report(LogType.Error, Msg, "system");

                return false;
            }
        }

        public ICollection<ReportInfo> GetAvailableReports()
        {
            // The report list is read through GetSiteParameter, so it comes from the server rather
            // than the status cache. A stopped site gives an empty dictionary and therefore null
            // here.
            Dictionary<SiteParameter, object> param = this.GetSiteParameter(SiteParameter.SiteReports, 5);

            // Returns null when no parameters came back.
            if (param.Count > 0)
            {
                // A value of another type gives null through the as-cast.
                ICollection<ReportInfo> pq = param[SiteParameter.SiteReports] as ICollection<ReportInfo>;

                return pq;
            }

            return null;
        }

        /// <summary>
        /// Calls the proxy's own report method, not the request envelope used elsewhere, passing
        /// this site's physical name. A null proxy, a communication failure or a server failure all
        /// give null.
        /// </summary>
        public ICollection<ReportParameter> GetReportParameters(ReportInfo report)
        {
            try
            {
                using (FENROBEXSiteRemoteProxy proxy = (FENROBEXSiteRemoteProxy)this.GetProxy())
                {
                    if (proxy == null)
                    {
                        return null;
                    }

                    ICollection<ReportParameter> ret = proxy.GetReportParameters(this._PhysicalName, report);

                    return ret;
                }
            }
            catch (CommunicationException)
            {
                Globals.Log.Report(LogType.Error, "A server communication error occurred while trying to retrieve parameters of report " + ReportInfo.FULL_NAME, "system");
                return null;
            }
            catch (ServerException)
            {
                Globals.Log.Report(LogType.Error, "A server error occurred while trying to retrieve parameters of report " + ReportInfo.FULL_NAME, "system");
                return null;
            }
        }

        /// <summary>
        /// Same pattern as GetReportParameters: a short-lived proxy receives the site's physical
        /// name and the report directly, and failures are logged and give null.
        /// </summary>
        public string GetDefaultOutputFormat(ReportInfo report)
        {
            try
            {
                using (FENROBEXSiteRemoteProxy proxy = (FENROBEXSiteRemoteProxy)this.GetProxy())
                {
                    if (proxy == null)
                    {
                        return null;
                    }

                    string ret = proxy.GetDefaultOutputFormat(this._PhysicalName, report);

                    return ret;
                }
            }
            catch (CommunicationException)
            {
                Globals.Log.Report(LogType.Error, "A server communication error occurred while trying to retrieve default output format of report " + report.Code, "system");
                return null;
            }
            catch (ServerException)
            {
                Globals.Log.Report(LogType.Error, "A server error occurred while trying to retrieve default output format of report " + report.Code, "system");
                return null;
            }
        }

        /// <summary>
        /// Same pattern again; the list returned by the proxy is passed back unchanged.
        /// </summary>
        public List<string> GetAllSupportedOutputFormats(ReportInfo report)
        {
            try
            {
                using (FENROBEXSiteRemoteProxy proxy = (FENROBEXSiteRemoteProxy)this.GetProxy())
                {
                    if (proxy == null)
                    {
                        return null;
                    }

                    List<string> ret = proxy.GetAllSupportedOutputFormats(this._PhysicalName, report);

                    return ret;
                }
            }
            catch (CommunicationException)
            {
                Globals.Log.Report(LogType.Error, "A server communication error occurred while trying to retrieve all output formats of report " + report.Code, "system");
                return null;
            }
            catch (ServerException)
            {
                Globals.Log.Report(LogType.Error, "A server error occurred while trying to retrieve all output formats of report " + report.Code, "system");
                return null;
            }
        }


        public override DatabaseDataStatisticBase GetDatabaseStatistics()
        {
            if (!this.IsRunning)
            {
                return null;
            }

            // The operation takes no arguments, so null is passed, with the fixed value 30 as the
            // timeout.
            object ret = this.RequestOperation(OperationRequestType.GetDatabaseOccupation, null, 30);

            // Because of the direct cast, an Error string from an error reply throws
            // InvalidCastException, while a null result stays null.
            return (DatabaseDataStatisticBase)ret;
        }


        /// <summary>
        /// Builds the status request.
        /// </summary>
        /// <param name="ParamsList"></param>
        /// <returns></returns>
        protected FENROBEXRequest BuildStatusRequest(HashSet<SiteParameter> ParamsList)
        {
            // Site status
            SiteGetParametersRequest SiteStatusRequest = new SiteGetParametersRequest(Guid.Empty);
            // Parameters are copied in the HashSet's enumeration order; the set's content, not its
            // order, decides what is requested.
            foreach (SiteParameter s in ParamsList)
            {
                SiteStatusRequest.Parameters.Add(s);
            }

            FENROBEXRequest GeneralReq = new FENROBEXRequest();

            string UserName;
            string Password;

            // Credentials are looked up for the related server and written both onto the
            // envelope's UserInfo and onto the inner request.
            FENROBEXRepository.Instance.GetUserCredentialsForServer(this.RelatedServer.PhysicalName,
                out UserName, out Password);

            GeneralReq.UserInfo.UserName = UserName;
            GeneralReq.UserInfo.Password = Password;
            SiteStatusRequest.UserName = UserName;
            SiteStatusRequest.Password = Password;

            RequestItem ri = new RequestItem();
            // The single request item targets this site by physical name.
            ri.TargetComponents.Add(this._PhysicalName);
            ri.RequestData = SiteStatusRequest;
            GeneralReq.RequestItems.Add(ri);

            return GeneralReq;
        }

        protected FENROBEXRequest GetGeneralStatusRequest(HashSet<SiteParameter> ParamsList)
        {
            string UserName;
            string Password;

            FENROBEXRepository.Instance.GetUserCredentialsForServer(this.RelatedServer.PhysicalName,
                out UserName, out Password);

            // The cached request keeps the credentials it was built with. It is rebuilt only when
            // there is none, it has no user name, or the stored user name has changed. A changed
            // password alone does not rebuild it, and neither does a changed parameter set unless
            // InvalidateStatusRequestCache was called first.
            if (this._GeneralStatusRequestCache == null
                || String.IsNullOrEmpty(this._GeneralStatusRequestCache.UserInfo.UserName)
                || UserName != this._GeneralStatusRequestCache.UserInfo.UserName)
            {
                // The new request is built from the set passed in, which for the status poll is
                // _GeneralStatusesParameterCollection as it stands at that moment.
                this._GeneralStatusRequestCache = BuildStatusRequest(ParamsList);
            }

            return this._GeneralStatusRequestCache;
        }

        protected void InvalidateStatusRequestCache()
        {
            // Makes the next GetGeneralStatusRequest call build a new request from the current
            // parameter set.
            _GeneralStatusRequestCache = null;
        }

        /// <summary>
        ///  Refreshes the <see cref="SolsaVelRecord"/> statuses.
        /// </summary>
        /// <param name="Obj">Not used.</param>
        protected override void RefreshStatus(object Obj)
        {
            // A site that is not running keeps its cached statuses except the physical name, the
            // app version and, once a map is cached, the Map entry. Its status is still flagged
            // valid, and the refresh stopwatch is restarted.
            if (!this.IsRunning)
            {
                try
                {
                    // Pruning takes the status proxy lock, which GetGeneralStatus also holds while
                    // a status request is in flight, so pruning waits for that request.
                    lock (_GeneralStatusProxySync)
                    {
                        // The flag is false while entries are removed and set back to true
                        // afterwards; if a removal throws, the catch leaves it false.
                        this._IsStatusValid = false;

                        if (this._Statuses.ContainsKey(SiteParameter.PhysicalName))
                        {
                            this._Statuses.Remove(SiteParameter.PhysicalName);
                        }

                        if (this._Statuses.ContainsKey(SiteParameter.ComponentAppVersion))
                        {
                            this._Statuses.Remove(SiteParameter.ComponentAppVersion);
                        }

                        if(_MapCache != null)
                        {
                            if(_Statuses.ContainsKey(SiteParameter.Map))
                            {
                                _Statuses.Remove(SiteParameter.Map);
                            }
                        }

                        this._IsStatusValid = true;

                        // This return ends the method before the polling code below is reached;
                        // the finally block still runs on the way out.
                        return;
                    }
                }
                catch { this._IsStatusValid = false; }
                finally
                {
                    this._LastRefreshAttemptSW.Reset();
                    this._LastRefreshAttemptSW.Start();

                    // flag data refresh for UI controls
                    this._IsDataBeingRefreshed = false;
                }
            }

            try
            {
                // Get data
                this._Statuses = GetGeneralStatus(5);
                // The poll replaces the whole dictionary, so keys not in the reply disappear. When
                // the map was left out of the request, the new statuses hold no Map entry and the
                // map stays only in _MapCache, where HasMap and Map still find it.
                if (_Statuses.ContainsKey(SiteParameter.Map))
                {
                    lock (_MapCacheLock)
                    {
                        // A Map value that is not a byte array throws InvalidCastException. That
                        // falls to the last catch, which logs it and leaves _IsStatusValid as it
                        // was, with _Statuses already replaced.
                        _MapCache = (byte[])_Statuses[SiteParameter.Map];
                    }
                }

                // Jobs and templates are rebuilt from the statuses just fetched, so they must run
                // after _Statuses is assigned.
                this._Jobs = GetSiteJobs();

                this._Templates = GetAvailableTemplates();

                // LastSuccessfulRefreshSW restarts only after a full successful poll, while
                // _LastRefreshAttemptSW in the finally block restarts after every attempt. The
                // first measures time since the last success, the second time since the last try.
                LastSuccessfulRefreshSW.Reset();
                LastSuccessfulRefreshSW.Start();

                this._IsStatusValid = true;
            }
            catch (CommunicationException)
            {
                // Communication, argument and invalid-operation failures mark the status invalid
                // without logging here; communication failures were already logged in
                // GetGeneralStatus.
                this._IsStatusValid = false;
            }
            catch (ArgumentException)
            {
                this._IsStatusValid = false;
            }
            catch (InvalidOperationException)
            {
                this._IsStatusValid = false;
            }
            catch
            {
                // Any other exception lands here, including a rethrown ServerException unless it
                // derives from one of the types above. It is logged, and _IsStatusValid is left
                // unchanged.
                Globals.Log.Report(LogType.Error, "An unknown error occurred while trying to retrieve statuses for site " + this._PhysicalName, "system");
            }
            finally
            {
                this._LastRefreshAttemptSW.Reset();
                this._LastRefreshAttemptSW.Start();

                // flag data refresh for UI controls
                this._IsDataBeingRefreshed = false;
            }
        }

        /// <summary>
        ///  Returns a temporary proxy found in this component.
        ///  Used commonly to request for data.
        /// </summary>
        /// <returns>Return </returns>
        protected override ISolsaVelBase GetProxy()
        {
            // Each call creates a new proxy; callers own it and dispose it.
            FENROBEXSiteRemoteProxy p = null;

            // The proxy is built from this record's physical name and access path, the related
            // server's URL and binding, and the global security and SSL-error settings.
            p = new FENROBEXSiteRemoteProxy(this.PhysicalName, this.FullAccessPath,
                this.RelatedServer.ServerURL.ToString(), this.RelatedServer.Binding,
                Globals.SecurityMode, Globals.IgnoreSSLErrors);

            return p;
        }

        /// <summary>
        /// Returns the persistant proxy reserved for status integrity.
        /// </summary>
        /// <returns></returns>
        protected override ISolsaVelBase GetStatusProxy()
        {
            // Creates the persistent status proxy lazily and reuses it until a failure disposes it
            // and sets it to null.
            lock (_GeneralStatusProxySync)
            {
                if (_GeneralStatusProxy == null)
                {
                    _GeneralStatusProxy = (FENROBEXSiteRemoteProxy)this.GetProxy();
                }
            }

            // The field is read after the lock is released. GetGeneralStatus calls this while
            // already holding the same lock, so in that path the read stays under the lock.
            return _GeneralStatusProxy;
        }

        protected override ISolsaVelBase GetComponentStatusProxy()
        {
            lock (_ComponentStatusProxySync)
            {
                if (this._ComponentStatusProxy == null)
                {
                    // Uses the _ServerURL field rather than RelatedServer.ServerURL as GetProxy
                    // does; the other constructor arguments match GetProxy.
                    _ComponentStatusProxy = new FENROBEXSiteRemoteProxy(this.PhysicalName, this.FullAccessPath,
                        this._ServerURL.ToString(), this.RelatedServer.Binding,
                        Globals.SecurityMode, Globals.IgnoreSSLErrors);
                }
            }

            return _ComponentStatusProxy;
        }

        /// <summary>
        /// Initializes the data structures.
        /// </summary>
        private void InitializesDataStructures()
        {
            // Because the cache starts empty, VirtualName falls back to the physical name and the
            // indexer returns null until the first successful poll.
            _Statuses = new Dictionary<SiteParameter, object>();

            // These are the parameters fetched on every status refresh. Map is added or removed at
            // runtime depending on whether a map is cached.
            _GeneralStatusesParameterCollection = new HashSet<SiteParameter>() 
            {
                SiteParameter.ComponentAppVersion,
                SiteParameter.VirtualName,
                SiteParameter.ComponentDescription,
                SiteParameter.Map,
                SiteParameter.AlarmState,
                SiteParameter.BackgroundForeground,
                SiteParameter.ComponentIcon,
                SiteParameter.ComponentOpenColor,
                SiteParameter.ComponentOpenChildrenColor,
                SiteParameter.ComponentClosedColor,
                SiteParameter.SiteJobs,
                SiteParameter.SiteEventTemplates,
                SiteParameter.ComponentIPAddress,
                SiteParameter.ComponentGPSLatitude,
                SiteParameter.ComponentGPSLongitude,
                SiteParameter.InternalPollsInMinutes,
                SiteParameter.TimeSyncError
            };


            // Requested only by GetTemplateParameters, apart from the regular status poll.
            this._TemplateParameterCollection = new HashSet<SiteParameter>() 
            {
                SiteParameter.SiteEventTemplatesDetails
            };

            // Jobs and templates start as empty dictionaries, so the public properties return
            // non-null collections before the first refresh.
            this._LocalComponents = new Dictionary<string, RequestComponentInfo>();
            this._Jobs = new Dictionary<string, JobRecord>();
            this._Templates = new Dictionary<int, TemplateRecord>();
        }

        /// <summary>
        /// Gets this site internal components.
        /// </summary>
        /// <param name="Timeout">Request wait timeout.</param>
        /// <returns>Internal components list.</returns>
        private List<RequestComponentInfo> GetSiteComponents(int Timeout)
        {
            // Returns the site's child components as reported by the server, without the site
            // itself. A stopped site, an empty reply or a reply of the wrong type gives an empty
            // list.
            List<RequestComponentInfo> ret = null;

            try
            {
                ret = null;
                List<SiteParameter> params_List = new List<SiteParameter>();
                params_List.Add(SiteParameter.Components);

                // The Timeout argument is not used; a fixed 30 seconds is passed.
                Dictionary<SiteParameter, object> dict = this.GetSiteConfig(params_List, TimeSpan.FromSeconds(30));

                if (dict != null && dict.ContainsKey(SiteParameter.Components))
                {
                    // A value of another type gives null through the as-cast and is treated as no
                    // components.
                    List<RequestComponentInfo> tmpRet = dict[SiteParameter.Components] as List<RequestComponentInfo>;
                    if (tmpRet != null)
                    {
                        ret = new List<RequestComponentInfo>();
                        foreach (RequestComponentInfo ri in tmpRet)
                        {
                            // The site itself is left out of its own component list.
                            if (ri.PhysicalName == PhysicalName)
                            {
                                // Example: a reply listing the site and two nodes returns only the
                                // two nodes.
                                continue;
                            }
                            ret.Add(ri);
                        }
                    }
                    else
                    {
                        ret = new List<RequestComponentInfo>();
                    }
                }
                else
                {
                    ret = new List<RequestComponentInfo>();
                }

                return ret;
            }
            catch (CommunicationException)
            {
                // A communication failure gives an empty list after logging. A server failure,
                // already logged in GetSiteConfig, is logged again here and rethrown.
                Globals.Log.Report(LogType.Error, "A server communication error occurred while trying tor retrieve components of site " + this._PhysicalName, "system");
                return new List<RequestComponentInfo>();
            }
            catch (ServerException)
            {
                Globals.Log.Report(LogType.Error, "A server error occurred while trying tor retrieve components of site " + this._PhysicalName, "system");
                throw;
            }
        }
    }
}
