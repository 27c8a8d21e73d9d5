/*
 * Represents one remote node component on the client: it keeps a cached snapshot of node status
 * parameters and makes direct remote calls to read and set configuration, run operations and list
 * PQZIP files. RefreshStatus fetches the general parameter set through a long-lived shared proxy,
 * replaces the whole snapshot, then CheckHasError turns that snapshot into the set of service
 * modules currently in error. The other remote calls build their own short-lived proxy from
 * GetProxy and dispose it after one request. Every request is wrapped in an envelope that carries
 * the server credentials and one item aimed at this component, and only the first response item is
 * read. Failures are handled per method: some return an empty result or null, others log and
 * rethrow.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Node;
using FENROBEX.Server.Common.Node.PQZIP;
using FENROBEX.Server.Common.SolsaVel;
using FENROBEX.Server.Common.RequestResponse.Common;
using FENROBEX.Server.Common.RequestResponse.Node;
using FENROBEX.Server.Common.RequestResponse.FENROBEXRequestGroup;
using FENROBEX.Server.Common.Proxy;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Server.Common.RequestResponse.FENROBEXResponseGroup;
using FENROBEX.Server.Common.RequestResponse.Utils;
using FENROBEXRequestGroup = FENROBEX.Server.Common.RequestResponse.FENROBEXRequestGroup;


namespace FENROBEX.Client.Winform.Utils
{
    /// <summary>
    /// Contains all information of a Node component.
    /// </summary>
    public class SolsaVelNodeRecord : SolsaVelRecord
    {
        #region Fields (6)

        /// <summary>
        /// Latest status snapshot keyed by parameter. RefreshStatus replaces the whole dictionary
        /// rather than editing it, so a reader holding the old reference never sees a half-updated
        /// set.
        /// </summary>
        private Dictionary<NodeParameter, object> _Statuses;
        /// <summary>
        /// Parameters requested on every general refresh; filled once by InitializeStatusParameters
        /// and exposed read-only by reference through GeneralStatusesParameterCollection.
        /// </summary>
        private HashSet<NodeParameter> _GeneralStatusesParameterCollection;
        /// <summary>
        /// Guards creation and use of _GeneralStatusProxy, and also the removal of entries from
        /// _Statuses when the node is not running.
        /// </summary>
        private object _GeneralStatusProxySync = new object();
        /// <summary>
        /// Cached proxy reused across general refreshes; set to null after any failed request so
        /// the next GetStatusProxy call builds a new one.
        /// </summary>
        private FENROBEXNodeRemoteProxy _GeneralStatusProxy;
        /// <summary>
        /// Cached proxy handed out by GetComponentStatusProxy, created lazily under
        /// _ComponentStatusLock and separate from the general status proxy.
        /// </summary>
        private FENROBEXNodeRemoteProxy _ComponentStatusProxy;
        private object _ComponentStatusLock = new object();

        #endregion Fields

        #region Constructors (2)

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="ComponentDescriptor">The component descriptor.</param>
        public SolsaVelNodeRecord(SolsaVelDescriptor ComponentDescriptor)
            : base(ComponentDescriptor)
        {
            // Must run before anything reads _Statuses, since the indexer, TryGetStatus and
            // GetNodeStatus dereference it without a null check.
            InitializeStatusParameters();

            // Starts with no modules in error; CheckHasError adds and removes FTPFetcher,
            // DataCoordinator and Database entries as status changes.
            _Errors = new HashSet<SolsaVelRepository.ServiceModules>();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="ComponentInfo">The component information.</param>
        public SolsaVelNodeRecord(RequestComponentInfo ComponentInfo)
            : base(ComponentInfo)
        {
            // Same setup as the descriptor constructor so both paths leave the record in the same
            // initial state.
            InitializeStatusParameters();
            
            _Errors = new HashSet<SolsaVelRepository.ServiceModules>();
        }

        #endregion Constructors

        #region Properties (3)

        /// <summary>
        /// Indexes the status with the given parameter.
        /// </summary>
        /// <param name="Status">The status.</param>
        /// <returns>Index object.</returns>
        public object this[NodeParameter Status]
        {
            // Reads only the cached snapshot and makes no remote call.
            get
            {
                object Value;
                if (_Statuses.TryGetValue(Status, out Value))
                {
                    return Value;
                }

                // A missing parameter and a stored null value both come back as null here; use
                // TryGetStatus to tell them apart.
                return null;
            }
        }

        /// <summary>
        /// Gets the general statuses parameter collection.
        /// </summary>
        public HashSet<NodeParameter> GeneralStatusesParameterCollection
        {
            // Returns the live set, so changes made by a caller alter what later refreshes
            // request; a cached request is only rebuilt when the cache is rebuilt or invalidated.
            get { return _GeneralStatusesParameterCollection; }
        }

        /// <summary>
        /// Gets the component's virtual name (if any) or physical name if no virtual name found.
        /// </summary>
        public string VirtualName
        {
            // Example: if the last refresh returned Name = "North" this gives "North"; before any
            // refresh, or if the node did not report Name, it falls back to _PhysicalName.
            get
            {
                object o;
                if (TryGetStatus(NodeParameter.Name, out o))
                {
                    // Direct cast, so the Name status is expected to be a string.
                    return (string)o;
                }
                return _PhysicalName;
            }
        }

        #endregion Properties

        #region Methods (11)

        /// <summary>
        /// Gets the general status at once.
        /// </summary>
        /// <param name="Timeout">The timeout.</param>
        /// <returns>A dictionary of current statuses.</returns>
        private Dictionary<NodeParameter, object> GetGeneralStatus(int Timeout)
        {
            // Builds or reuses the cached request for the general parameter set; the Timeout
            // argument is not passed to the request or the proxy here.
            FENROBEXRequest Req = GetGeneralStatusRequest(_GeneralStatusesParameterCollection);
            FENROBEXResponse Res;
            try
            {
                // Makes sure the shared proxy exists before the lock below is entered.
                GetStatusProxy();
                lock (_GeneralStatusProxySync)
                {
                    // GetStatusProxy takes the same lock again; Monitor locks are reentrant for
                    // the same thread, so this nested call does not block, and it returns the
                    // cached proxy.
                    _GeneralStatusProxy = (FENROBEXNodeRemoteProxy)GetStatusProxy();
                    // The send happens inside the lock, so two refreshes cannot use the shared
                    // proxy at the same time.
                    Res = _GeneralStatusProxy.FENROBEXRequest(Req);
                }
            }
            catch (NullReferenceException)
            {
                // On a null reference or invalid operation the broken proxy is dropped and an
                // empty snapshot is returned without logging, so the caller stores an empty status
                // set and treats the refresh as completed.
                if (_GeneralStatusProxy != null)
                    _GeneralStatusProxy.Dispose();
                _GeneralStatusProxy = null;
                return new Dictionary<NodeParameter, object>();
            }
            catch (InvalidOperationException)
            {
                if (_GeneralStatusProxy != null)
                    _GeneralStatusProxy.Dispose();
                _GeneralStatusProxy = null;
                return new Dictionary<NodeParameter, object>();
            }
            catch (CommunicationException)
            {
                // Communication, server and any other failures are logged with the node's physical
                // name, the proxy is discarded, and the exception is rethrown so RefreshStatus
                // marks the status invalid.
                Globals.Log.Report(Logger.LogType.Error, "A communication error occurred while trying to retrieve status of node " + _PhysicalName, "system");
                if (_GeneralStatusProxy != null)
                    _GeneralStatusProxy.Dispose();
                _GeneralStatusProxy = null;
                throw;
            }
            catch (ServerException)
            {
                if (_GeneralStatusProxy != null)
                    _GeneralStatusProxy.Dispose();
                _GeneralStatusProxy = null;
                Globals.Log.Report(Logger.LogType.Error, "A server error occurred while trying to retrieve status of node " + _PhysicalName, "system");
                throw;
            }
            catch
            {
                Globals.Log.Report(Logger.LogType.Error, "An unknown error occurred while trying to retrieve status of node " + _PhysicalName, "system");
                if (_GeneralStatusProxy != null)
                    _GeneralStatusProxy.Dispose();
                _GeneralStatusProxy = null;
                throw;
            }

            // Only the first response item is read, matching the single request item built for
            // this component.
            if (Res.ResponseItems.Count > 0)
            {
                // An error reply from the node is reduced to an empty result instead of an
                // exception.
                if (Res.ResponseItems[0].ResponseData is ErrorResponse)
                {
                    return new Dictionary<NodeParameter, object>();
                }

                // The parameter dictionary from the response is returned as is and becomes the new
                // _Statuses.
                GetParametersResponse<NodeParameter> Data = Res.ResponseItems[0].ResponseData as GetParametersResponse<NodeParameter>;
                return Data.Parameters;
            }
            else
            {
                return new Dictionary<NodeParameter, object>();
            }
        }

        /// <summary>
        /// Tries to get a specific status.
        /// </summary>
        /// <param name="Status">The status.</param>
        /// <param name="Value">The found value.</param>
        /// <returns>True if the status exists; false otherwise.</returns>
        public bool TryGetStatus(NodeParameter Status, out object Value)
        {
            // Cache-only lookup; returns false for any parameter not in the last successful
            // refresh.
            return _Statuses.TryGetValue(Status, out Value);
        }

        /// <summary>
        /// Gets the node status from the dictionary cache and not make a remote call.
        /// </summary>
        /// <returns>A dictionary with the retrieved status.</returns>
        public Dictionary<NodeParameter, object> GetNodeStatus(HashSet<NodeParameter> ParamsList)
        {
            // Copies only the requested parameters that are in the cache. Example: asking for
            // {Status, Location} when the cache holds only Status returns one entry, and an empty
            // request set gives an empty dictionary.
            Dictionary<NodeParameter, object> Parameters = new Dictionary<NodeParameter, object>();

            foreach (NodeParameter Param in ParamsList)
            {
                if (_Statuses.ContainsKey(Param)) 
                    Parameters.Add(Param, _Statuses[Param]);
            }

            return Parameters;
        }

        /// <summary>
        /// Gets the node status from the remote component.
        /// </summary>
        /// <param name="Param">The parameter.</param>
        /// <param name="Timeout">The timeout (Seconds).</param>
        /// <returns>A dictionary with the retrieved status.</returns>
        public Dictionary<NodeParameter, object> GetNodeStatus(NodeParameter Param, int Timeout)
        {
            // Single-parameter remote read: builds a fresh request each time instead of using the
            // cached general request.
            HashSet<NodeParameter> ParamsList = new HashSet<NodeParameter>();
            ParamsList.Add(Param);
            // Timeout is not used when building or sending this request.
            FENROBEXRequest Req = BuildStatusRequest(ParamsList);
            FENROBEXResponse Res;
            try
            {
                // A new proxy per call, disposed as soon as the response arrives, so this does not
                // touch the shared status proxy.
                using (FENROBEXNodeRemoteProxy proxy = (FENROBEXNodeRemoteProxy)GetProxy())
                {
                    Res = proxy.FENROBEXRequest(Req);
                }
            }
            catch (NullReferenceException)
            {
                // Null reference and invalid operation failures give an empty dictionary;
                // communication and server errors reach the caller.
                return new Dictionary<NodeParameter, object>();
            }
            catch (InvalidOperationException)
            {
                return new Dictionary<NodeParameter, object>();
            }
            catch (CommunicationException)
            {
                throw;
            }
            catch (ServerException)
            {
                throw;
            }

            // Same reply handling as GetGeneralStatus: no items or an ErrorResponse give an empty
            // dictionary, otherwise the node's parameter dictionary is returned.
            if (Res.ResponseItems.Count > 0)
            {
                if (Res.ResponseItems[0].ResponseData is ErrorResponse)
                {
                    return new Dictionary<NodeParameter, object>();
                }

                GetParametersResponse<NodeParameter> Data = Res.ResponseItems[0].ResponseData as GetParametersResponse<NodeParameter>;
                return Data.Parameters;
            }
            else
            {
                return new Dictionary<NodeParameter, object>();
            }
        }

        /// <summary>
        /// Gets the node config from the remote component.
        /// </summary>
        /// <param name="ParamsList">The parameters list.</param>
        /// <param name="Timeout">The timeout.</param>
        /// <returns>A dictionary with the retrieved config.</returns>
        public Dictionary<NodeParameter, object> GetNodeConfig(List<NodeParameter> ParamsList, TimeSpan Timeout)
        {
            // An empty parameter list returns at once without contacting the node.
            if (ParamsList.Count == 0)
            {
                return new Dictionary<NodeParameter,object>();
            }

            // When the component is not running the call returns an empty dictionary instead of
            // throwing, unlike SetNodeConfig.
            if (Status != SolsaVelStatus.Running)
            {
                return new Dictionary<NodeParameter, object>();
            }

            // Each requested parameter is copied into one get-parameters request.
            NodeGetParametersRequest Req = new NodeGetParametersRequest(Guid.Empty);
            foreach (var Param in ParamsList)
            {
                Req.Parameters.Add(Param);
            }

            // The braces below only scope local variables; the envelope and the inner request both
            // carry the same username and password.
            FENROBEXRequestGroup.FENROBEXRequest FENROBEXServerRequest = new FENROBEXRequest();
            {
                string username;
                string password;
                // Credentials are looked up by the related server's physical name, not by this
                // node's name.
                FENROBEXRepository.Instance.GetUserCredentialsForServer(RelatedServer.PhysicalName, out username, out password);
                FENROBEXServerRequest.UserInfo.UserName = username;
                FENROBEXServerRequest.UserInfo.Password = password;
                Req.UserName = username;
                Req.Password = password;                

                FENROBEXRequestGroup.RequestItem item = new RequestItem();
                item.RequestData = Req;
                // The item targets this node by physical name so the server routes the request to
                // it.
                item.TargetComponents.Add(this.PhysicalName);
                FENROBEXServerRequest.RequestItems.Add(item);

                FENROBEXResponse FENROBEXResponse = null;
                try
                {
                    using (FENROBEXNodeRemoteProxy proxy = (FENROBEXNodeRemoteProxy)GetProxy())
                    {
                        FENROBEXResponse = proxy.FENROBEXRequest(FENROBEXServerRequest);
                    }
                }
                catch (CommunicationException)
                {
                    // A communication failure yields an empty dictionary; a server exception is
                    // rethrown.
                    return new Dictionary<NodeParameter, object>();
                }
                catch (ServerException)
                {
                    throw;
                }

                Dictionary<NodeParameter, object> Ret = new Dictionary<NodeParameter, object>();
                if (FENROBEXResponse.ResponseItems.Count > 0)
                {
                    // Any reply that is not a get-parameters response, such as an ErrorResponse,
                    // makes the 'as' cast give null and the method returns an empty dictionary.
                    NodeGetParametersResponse Client_Res = FENROBEXResponse.ResponseItems[0].ResponseData 
                        as NodeGetParametersResponse;
                    if (Client_Res == null)
                    {
                        return new Dictionary<NodeParameter, object>();
                    }

                    Ret = Client_Res.Parameters;
                }
                else
                {
                    Ret = new Dictionary<NodeParameter, object>();
                }
                return Ret;
            }
        }

        /// <summary>
        /// Sets the node config.
        /// </summary>
        /// <param name="ParamsList">The parameters list.</param>
        /// <param name="Timeout">The timeout.</param>
        /// <returns>A dictionary with the current configuration.</returns>
        /// <exception cref="System.InvalidOperationException">Thrown in the node component is not running.</exception>
        public Dictionary<NodeParameter, object> SetNodeConfig(Dictionary<NodeParameter, object> ParamsList, TimeSpan Timeout)
        {
            // Writing configuration requires a running node; the caller gets an
            // InvalidOperationException otherwise.
            if (Status != SolsaVelStatus.Running)
            {
                throw new InvalidOperationException("Node is not running");
            }

            // Every key and value pair from the argument is copied into the set request; a
            // duplicate key cannot occur because the source is itself a dictionary.
            NodeSetParametersRequest Req = new NodeSetParametersRequest(Guid.Empty);
            foreach (KeyValuePair<NodeParameter, object> item in ParamsList)
            {
                Req.Parameters.Add(item.Key, item.Value);
            }

            FENROBEXRequestGroup.FENROBEXRequest FENROBEXServerRequest = new FENROBEXRequest();
            {
                string username;
                string password;
                // Same credential lookup and envelope shape as GetNodeConfig.
                FENROBEXRepository.Instance.GetUserCredentialsForServer(RelatedServer.PhysicalName, out username, out password);
                FENROBEXServerRequest.UserInfo.UserName = username;
                FENROBEXServerRequest.UserInfo.Password = password;
                Req.UserName = username;
                Req.Password = password;            

                FENROBEXRequestGroup.RequestItem item = new RequestItem();
                item.RequestData = Req;
                item.TargetComponents.Add(this.PhysicalName);
                FENROBEXServerRequest.RequestItems.Add(item);

                FENROBEXResponse FENROBEXResponse = null;

                try
                {
                    // A short-lived proxy that is disposed after the single request.
                    using (FENROBEXNodeRemoteProxy proxy = (FENROBEXNodeRemoteProxy)GetProxy())
                    {
                        FENROBEXResponse = proxy.FENROBEXRequest(FENROBEXServerRequest);
                    }
                }
                catch (CommunicationException)
                {
                    // A communication failure returns an empty dictionary, so callers cannot tell
                    // it from a reply with no items.
                    return new Dictionary<NodeParameter, object>();
                }
                catch (ServerException)
                {
                    throw;
                }

                Dictionary<NodeParameter, object> Ret = new Dictionary<NodeParameter, object>();
                // Returns the parameters the node reports in its set response; a reply of any
                // other type gives an empty dictionary.
                if (FENROBEXResponse != null)
                {
                    if (FENROBEXResponse.ResponseItems.Count > 0)
                    {
                        NodeSetParametersResponse Client_Res = FENROBEXResponse.ResponseItems[0].ResponseData as NodeSetParametersResponse;
                        if (Client_Res == null)
                        {
                            return new Dictionary<NodeParameter,object>();
                        }

                        Ret = Client_Res.Parameters;
                    }
                    else
                    {
                        Ret = new Dictionary<NodeParameter, object>();
                    }
                }
                return Ret;
            }
        }

        /// <summary>
        /// Requests an operation to the remote component.
        /// </summary>
        /// <param name="OperationType">Type of the operation.</param>
        /// <param name="Arguments">The arguments for the operation.</param>
        /// <param name="Timeout">The timeout.</param>
        /// <returns>The action result. If invalid on null, it could by the result of a communication error.</returns>
        /// <exception cref="System.InvalidOperationException">The type specified for the OperationType is not an enum</exception>
        public object RequestOperation(OperationRequestType OperationType, Dictionary<string, object> Arguments, int Timeout)
        {
            // This checks the declared OperationRequestType type, not the argument value, so it
            // gives the same answer on every call.
            if (!typeof(OperationRequestType).IsEnum)
            {
                throw new InvalidOperationException("The type specified for the OperationType is not an enum");
            }

            // One operation with its argument dictionary is wrapped in a node operation request;
            // Arguments may be null, as GetDatabaseStatistics passes.
            NodeOperationRequest Req = new NodeOperationRequest(Guid.Empty);
            NodeOperationRequest.Operation Operation = new NodeOperationRequest.Operation(OperationType, Arguments);
            Req.Operations.Add(Operation);

            FENROBEXRequestGroup.FENROBEXRequest FENROBEXServerRequest = new FENROBEXRequest();
            {
                string username;
                string password;
                // Same credential and single-target envelope as the other remote calls.
                FENROBEXRepository.Instance.GetUserCredentialsForServer(RelatedServer.PhysicalName, out username, out password);
                FENROBEXServerRequest.UserInfo.UserName = username;
                FENROBEXServerRequest.UserInfo.Password = password;
                Req.UserName = username;
                Req.Password = password;  
                
                FENROBEXRequestGroup.RequestItem item = new RequestItem();
                item.RequestData = Req;
                item.TargetComponents.Add(this.PhysicalName);
                FENROBEXServerRequest.RequestItems.Add(item);

                FENROBEXResponse FENROBEXResponse = null;
                try
                {
                    // Timeout is not passed to the proxy; a new proxy is created and disposed for
                    // this one request.
                    using (FENROBEXNodeRemoteProxy proxy = (FENROBEXNodeRemoteProxy)GetProxy())
                    {
                        FENROBEXResponse = proxy.FENROBEXRequest(FENROBEXServerRequest);
                    }
                }
                catch (CommunicationException)
                {
                    // A communication failure returns null, which callers treat as no result.
                    return null;
                }
                catch (ServerException)
                {
                    throw;
                }

                NodeOperationResponse Response = null;
                // With no reply items or an ErrorResponse, a local response is built whose only
                // result is the string "Error", so the caller gets "Error" rather than null.
                if (FENROBEXResponse.ResponseItems.Count > 0 && !(FENROBEXResponse.ResponseItems[0].ResponseData is ErrorResponse))
                {
                    Response = FENROBEXResponse.ResponseItems[0].ResponseData as NodeOperationResponse;
                }
                else
                {
                    Response = new NodeOperationResponse();
                    Response.OperationsResults.Add(new NodeOperationResponse.Operation(OperationType, "Error"));
                }

                // A first item of any other type makes the 'as' cast null, and the method returns
                // null.
                if (Response == null)
                {
                    return null;
                }

                if (Response.OperationsResults.Count == 0)
                {
                    return null;
                }

                if (Response.OperationsResults[0] == null)
                {
                    return null;
                }

                // Only the first operation result is returned, matching the single operation sent.
                return Response.OperationsResults[0].Response;
            }
        }

        /// <summary>
        /// Fetches PQZIP file records from the node; the two flags and the optional result count
        /// are passed through unchanged in the request.
        /// </summary>
        public List<PQZIPFileInfo> GetPQZIPFilesInfo(bool InsertedSuccessfully, bool NotInsertedSuccessfully, int? TotalResults)
        {
            FENROBEXRequestGroup.FENROBEXRequest FENROBEXServerRequest = BuildPQZIPFileInfoRequest(InsertedSuccessfully, NotInsertedSuccessfully, TotalResults);
            FENROBEXResponse FENROBEXResponse = null;
            try
            {
                // A new proxy is built and disposed for each call.
                using (FENROBEXNodeRemoteProxy proxy = (FENROBEXNodeRemoteProxy)GetProxy())
                {
                    FENROBEXResponse = proxy.FENROBEXRequest(FENROBEXServerRequest);
                }
            }
            catch (CommunicationException)
            {
                // A communication failure returns an empty list; a server exception is rethrown.
                return new List<PQZIPFileInfo>();
            }
            catch (ServerException)
            {
                throw;
            }

            if (FENROBEXResponse.ResponseItems.Count > 0)
            {
                // A reply of any other type, including an error reply, gives an empty list rather
                // than null.
                var Client_Res = FENROBEXResponse.ResponseItems[0].ResponseData as PQZIPGetFileResponse;
                if (Client_Res == null)
                {
                    return new List<PQZIPFileInfo>();
                }
                List<PQZIPFileInfo> Files = Client_Res.PQZIPFilesInfo;
                return Files;
            }
            else
            {
                return new List<PQZIPFileInfo>();
            }
        }

        public void SwapParametersData(DateTime Start, DateTime End, BinaryParameter SourceParam, BinaryParameter DestParam)
        {
            // When the node is not running nothing is sent and nothing is logged.
            if (!IsRunning)
            {
                return;
            }

            // Argument keys are the names the node reads for the SwapPhases operation.
            Dictionary<string, object> Arguments = new Dictionary<string,object>();
            Arguments.Clear();
            Arguments.Add("StartTime", Start);
            Arguments.Add("EndTime", End);
            Arguments.Add("SourceParam", SourceParam);
            Arguments.Add("DestParam", DestParam);
            // The operation result is ignored, and the log entry below is written whether the node
            // returned a result, "Error" or null.
            RequestOperation(OperationRequestType.SwapPhases, Arguments, 30);

            Globals.Log.Report(Logger.LogType.Information,
                "Switched phases from " + SourceParam.ToString() +
                " to " + DestParam.ToString() + " between " +
                Start.ToShortDateString() + " " + Start.ToShortTimeString() +
                " and " + End.ToShortDateString() + " " + End.ToShortTimeString(), "system");
        }

        public bool AddFactorToParameters(DateTime Start, DateTime End, Dictionary<BinaryParameter, float> binaryValues)
        {
            // Returns false without contacting the node when it is not running.
            if (!IsRunning) 
                return false;

            Dictionary<string, object> Arguments = new Dictionary<string, object>();
            Arguments.Clear();
            Arguments.Add("StartTime", Start);
            Arguments.Add("EndTime", End);
            Arguments.Add("FactorValues", binaryValues);
            // The factor dictionary is sent as one argument and covers every listed parameter in
            // the time range.
            object Value = RequestOperation(OperationRequestType.AddFactorToBinaries, Arguments, 30);

            Globals.Log.Report(Logger.LogType.Information,
                "Added factor to binaries between " + Start.ToShortDateString() + " " + Start.ToShortTimeString() +
                " and " + End.ToShortDateString() + " " + End.ToShortTimeString(), "system");

            bool Result;
            // Example: a reply of "True" gives true; the synthesized "Error" string or a null
            // result from a communication failure both make TryParse leave Result false.
            bool.TryParse((string)Value, out Result);
            return Result;
        }

        public override DatabaseDataStatisticBase GetDatabaseStatistics()
        {
            // Null is returned when the node is not running, when any exception is thrown, or when
            // the result is not a statistics object.
            if (!IsRunning)
                return null;

            try
            {
                // No arguments are needed for this operation, so null is sent in their place.
                object Value = RequestOperation(OperationRequestType.GetDatabaseStatistics, null, 30);
                return Value as DatabaseDataStatisticBase;
            }
            catch
            {
                // Every failure, server exceptions included, is reduced to null.
                return null;
            }
        }
        #endregion Methods

        #region Private Methods (10)

        /// <summary>
        /// Builds a status retrieval request.
        /// </summary>
        /// <returns>A Request Group for the component.</returns>
        protected FENROBEXRequestGroup.FENROBEXRequest BuildStatusRequest(HashSet<NodeParameter> ParamsList)
        {
            // Shared by the general refresh and the single-parameter read; each parameter in the
            // set is added once to the request.
            NodeGetParametersRequest Req = new NodeGetParametersRequest(Guid.Empty);
            foreach (NodeParameter Param in ParamsList)
            {
                Req.Parameters.Add(Param);
            }

            // The braces only scope local variables; the envelope and inner request both carry the
            // credentials for the related server.
            FENROBEXRequestGroup.FENROBEXRequest FENROBEXServerRequest = new FENROBEXRequest();
            {
                string username;
                string password;
                FENROBEXRepository.Instance.GetUserCredentialsForServer(RelatedServer.PhysicalName, out username, out password);
                FENROBEXServerRequest.UserInfo.UserName = username;
                FENROBEXServerRequest.UserInfo.Password = password;
                Req.UserName = username;
                Req.Password = password;    

                FENROBEXRequestGroup.RequestItem item = new RequestItem();
                // Targets this node by its physical name so the server forwards the request to it.
                item.TargetComponents.Add(this._PhysicalName);
                item.RequestData = Req;
                FENROBEXServerRequest.RequestItems.Add(item);

                return FENROBEXServerRequest;
            }
        }

        /// <summary>
        /// Gets the "general status" retrieval request.
        /// </summary>
        /// <returns>A Request Group for the component.</returns>
        protected FENROBEXRequestGroup.FENROBEXRequest GetGeneralStatusRequest(HashSet<NodeParameter> ParamsList)
        {
            // Returns the cached general request when it is still usable and builds a new one
            // otherwise.
            string u, p;
            // Credentials are looked up by this component's own physical name for the comparison
            // below.
            FENROBEXRepository.Instance.GetUserCredentialsForServer(this.PhysicalName, out u, out p);
            // The cache is rebuilt when it is missing, holds no username, or holds a username
            // different from the current one. Example: after credentials change from user A to
            // user B, the next refresh builds a new request carrying B.
            if ((_GeneralStatusRequestCache == null) || 
                String.IsNullOrEmpty(_GeneralStatusRequestCache.UserInfo.UserName) ||
                (u != _GeneralStatusRequestCache.UserInfo.UserName))
            {
                // The cache key is only the username, so a changed parameter set or password is
                // not picked up until InvalidateStatusRequestCache is called.
                _GeneralStatusRequestCache = BuildStatusRequest(ParamsList);
            }
            return _GeneralStatusRequestCache;
        }

        /// <summary>
        /// Forces the cached status request to be invalidated.
        /// </summary>
        protected void InvalidateStatusRequestCache()
        {
            // The next GetGeneralStatusRequest call builds a new request from the current
            // parameter set and credentials.
            _GeneralStatusRequestCache = null;
        }

        /// <summary>
        /// Refreshes the information contained in this component record if able.
        /// </summary>
        /// <param name="Obj">The object passed as thread data.</param>
        protected override void RefreshStatus(object Obj)
        {
            // For a node that is not running, no remote call is made; only the Enabled and Status
            // entries are dropped from the cache and the rest stays as last read.
            if (!IsRunning)
            {
                try
                {
                    // The same lock as the shared proxy keeps this edit from overlapping a general
                    // status request.
                    lock (_GeneralStatusProxySync)
                    {
                        // The status is marked invalid while entries are removed and valid again
                        // afterwards.
                        _IsStatusValid = false;
                        if (_Statuses.ContainsKey(NodeParameter.Enabled))
                        {
                            _Statuses.Remove(NodeParameter.Enabled);
                        }
                        if (_Statuses.ContainsKey(NodeParameter.Status))
                        {
                            _Statuses.Remove(NodeParameter.Status);
                        }
                        _IsStatusValid = true;
                    }
                    // The finally block still runs before this return, so the attempt stopwatch
                    // restarts and the refreshing flag is cleared on this path too.
                    return;
                }
                catch
                {
                    // If the cleanup throws, the flag stays false and, after the finally, control
                    // falls through to the remote fetch below.
                    _IsStatusValid = false;
                }
                finally
                {
                    _LastRefreshAttemptSW.Reset();
                    _LastRefreshAttemptSW.Start();
                    _IsDataBeingRefreshed = false;
                }
            }

            // Running path: fetches the full general status set and recomputes module errors from
            // it.
            try
            {
                // The fixed argument of 5 is passed as the timeout, and the returned dictionary
                // replaces the cache even when it is empty.
                _Statuses = GetGeneralStatus(5);
                // The success stopwatch is reset before error evaluation and restarted after it,
                // so it measures time since this refresh finished.
                LastSuccessfulRefreshSW.Reset();
                // CheckHasError reads the new _Statuses, so it has to run after the assignment
                // above.
                CheckHasError();
                LastSuccessfulRefreshSW.Start();
                // Reached only when the fetch and error check both finish without throwing.
                _IsStatusValid = true;
            }
            catch (CommunicationException ex)
            {
                // Every exception type leads to the same result: the status is marked invalid and
                // the previous module errors are kept.
                _IsStatusValid = false;
            }
            catch (ArgumentException ex)
            {
                _IsStatusValid = false;
            }
            catch (InvalidOperationException ex)
            {
                _IsStatusValid = false;
            }
            catch (Exception ex)
            {
                _IsStatusValid = false;
            }
            finally
            {
                // Runs on every outcome, so the time of the last attempt and the refreshing flag
                // are updated even after a failure.
                _LastRefreshAttemptSW.Reset();
                _LastRefreshAttemptSW.Start();
                _IsDataBeingRefreshed = false;
            }
        }

        /// <summary>
        /// Gets the remote component's proxy.
        /// </summary>
        /// <returns>The remote component object.</returns>
        protected override ISolsaVelBase GetProxy()
        {
            // Builds a new proxy on every call from the node path, server URL, the related
            // server's binding and the global security settings; the caller owns it and has to
            // dispose it.
            FENROBEXNodeRemoteProxy proxy = new FENROBEXNodeRemoteProxy(PhysicalName, FullAccessPath, _ServerURL.ToString(), RelatedServer.Binding, Globals.SecurityMode, Globals.IgnoreSSLErrors);

            return proxy;
        }

        /// <summary>
        /// Lazily creates the shared general status proxy under its lock and returns the cached
        /// instance afterwards.
        /// </summary>
        protected override ISolsaVelBase GetStatusProxy()
        {
            lock (_GeneralStatusProxySync)
            {
                if (_GeneralStatusProxy == null)
                {
                    _GeneralStatusProxy = (FENROBEXNodeRemoteProxy)GetProxy();
                }
            }
            // The field is read after the lock is released, so another thread may have cleared it
            // in the meantime.
            return _GeneralStatusProxy;
        }

        /// <summary>
        /// Same lazy pattern as GetStatusProxy, with its own lock and cached proxy so the two never
        /// share an instance.
        /// </summary>
        protected override ISolsaVelBase GetComponentStatusProxy()
        {
            lock (_ComponentStatusLock)
            {
                if (_ComponentStatusProxy == null)
                {
                    _ComponentStatusProxy = (FENROBEXNodeRemoteProxy)GetProxy();
                }
            }
            return _ComponentStatusProxy;
        }

        /// <summary>
        /// Checks if the node component currently has an issue.
        /// </summary>
        protected override void CheckHasError()
        {
            // With an empty snapshot, for example after a failed or error reply, the existing
            // error set is left unchanged.
            if (_Statuses.Count == 0)
                return;

            //FTP Check
            if (_Statuses.ContainsKey(NodeParameter.FTPFetcher_Status))
            {
                // Status values are compared by their string form, so enum and string values are
                // treated alike.
                string FTP_Status = _Statuses[NodeParameter.FTPFetcher_Status].ToString();
                // A paused, pausing, stopping or stopped fetcher is never flagged, whatever its
                // error fields say.
                if (FTP_Status == "Pausing" || FTP_Status == "Paused"
                    || FTP_Status == "Stopping" || FTP_Status == "Stopped")
                {
                    _Errors.Remove(SolsaVelRepository.ServiceModules.FTPFetcher);
                }
                else
                {
                    // Either of the two error fields is enough to flag the fetcher; with neither
                    // matching, the flag is cleared.
                    bool FTPError = false;
                    if (_Statuses.ContainsKey(NodeParameter.FTPFetcher_Error_Description))
                    {
                        string strError = _Statuses[NodeParameter.FTPFetcher_Error_Description].ToString();
                        // Example: FTPFetcher_Status "Running" with Error_Description "Error_NoIP"
                        // adds FTPFetcher to _Errors even if LastError holds no listed value.
                        switch (strError)
                        {
                            case "Error_NoIP":
                            case "Error_IncomingDirectoryNotExist":
                            case "Error_IncomingDirectoryIsFull":
                            case "Error_NotEnoughDiskSpace":
                            case "Error_DatabaseError":
                                FTPError = true;
                                break;
                            default:
                                break;
                        }
                    }

                    // LastError is checked independently of the description field and can only set
                    // the flag, never clear it.
                    if (_Statuses.ContainsKey(NodeParameter.FTPFetcher_LastError))
                    {
                        var str = _Statuses[NodeParameter.FTPFetcher_LastError].ToString();
                        switch (str)
                        {
                            case "Error_InvalidIP":
                            case "Error_DownloadFailed":
                            case "Error_ListDirectoryFailed":
                            case "Error_CantWriteFile":
                            case "Error_NoConnection":
                            case "Error_InvalidLogin":
                            case "Error_NoDirectoriesOnDevice":
                            case "Error_UnknownError":
                                FTPError = true;
                                break;
                        }
                    }

                    // HashSet Add and Remove ignore duplicates and missing entries, so repeating
                    // the same state on later refreshes is harmless.
                    if (FTPError)
                    {
                        _Errors.Add(SolsaVelRepository.ServiceModules.FTPFetcher);
                    }
                    else
                    {
                        _Errors.Remove(SolsaVelRepository.ServiceModules.FTPFetcher);
                    }
                }
            }

            //Data Coordinator Check
            if (_Statuses.ContainsKey(NodeParameter.DataCoordinator_Status))
            {
                string DC_Status = _Statuses[NodeParameter.DataCoordinator_Status].ToString();
                // Same rule as the FTP check: an idle-by-request coordinator is not treated as
                // failing.
                if (DC_Status == "Pausing" || DC_Status == "Paused"
                    || DC_Status == "Stopping" || DC_Status == "Stopped")
                {
                    _Errors.Remove(SolsaVelRepository.ServiceModules.DataCoordinator);
                }
                else
                {
                    // If SubStatus is absent, the DataCoordinator entry keeps whatever value the
                    // previous refresh left.
                    if (_Statuses.ContainsKey(NodeParameter.DataCoordinator_SubStatus))
                    {
                        var str = _Statuses[NodeParameter.DataCoordinator_SubStatus].ToString();
                        // Example: SubStatus "Idle_Databasefull" adds DataCoordinator; any other
                        // value such as "Processing" removes it.
                        switch (str)
                        {
                            case "Idle_Databasefull":
                            case "Idle_NotEnoughDatabseFreeDiskSpace":
                            case "Idle_DatabaseError":
                            case "Idle_BadFilesFolderIsFull":
                                _Errors.Add(SolsaVelRepository.ServiceModules.DataCoordinator);
                                break;
                            default:
                                _Errors.Remove(SolsaVelRepository.ServiceModules.DataCoordinator);
                                break;
                        }
                    }
                }
            }

            //Database Check
            if (_Statuses.ContainsKey(NodeParameter.DatabaseServer_ConnectionStatus))
            {
                string DB_Status = _Statuses[NodeParameter.DatabaseServer_ConnectionStatus].ToString();
                // The paused and stopped states clear the flag here, and the connection status
                // test below then decides again.
                if (DB_Status == "Pausing" || DB_Status == "Paused"
                    || DB_Status == "Stopping" || DB_Status == "Stopped")
                {
                    _Errors.Remove(SolsaVelRepository.ServiceModules.Database);
                }

                var str = _Statuses[NodeParameter.DatabaseServer_ConnectionStatus].ToString();
                // Only the listed connection states count as database errors; any other value
                // removes the Database flag.
                if (str == "Unknown"
                    || str == "DatabaseNotExists"
                    || str == "ServiceNotRunning"
                    || str == "ServiceNotAvailable"
                    || str == "BadConnectionString"
                    || str == "ErrorLoggingIn"
                    || str == "IncompatibleVersion"
                    || str == "CorruptDatabase")
                {
                    _Errors.Add(SolsaVelRepository.ServiceModules.Database);
                }
                else
                {
                    _Errors.Remove(SolsaVelRepository.ServiceModules.Database);
                }

                // The indexer is used directly, so this step expects DatabaseServer_Status to be
                // present whenever the connection status is; both are in the general parameter
                // set.
                str = _Statuses[NodeParameter.DatabaseServer_Status].ToString();
                // An offline database adds the flag; any other value leaves the result of the
                // connection check in place.
                if (str == "DatabaseOffline")
                {
                    _Errors.Add(SolsaVelRepository.ServiceModules.Database);
                }
            }
        }

        /// <summary>
        /// Initializes the status parameters retrieval.
        /// </summary>
        private void InitializeStatusParameters()
        {
            //Build the list here
            _Statuses = new Dictionary<NodeParameter, object>();
            // Parameters requested by every general refresh; CheckHasError and VirtualName rely on
            // the Name, FTPFetcher, DataCoordinator and DatabaseServer entries listed here.
            _GeneralStatusesParameterCollection = new HashSet<NodeParameter>() {
                    NodeParameter.Status,
                    NodeParameter.Name,
                    NodeParameter.Description,
                    NodeParameter.Location,
                    NodeParameter.FTPFetcher_Status,
                    NodeParameter.FTPFetcher_LastError,
                    NodeParameter.FTPFetcher_LastErrorMessage,                                        
                    NodeParameter.FTPFetcher_Error_Description,
                    NodeParameter.FTPFetcher_Averagespeed,                                        
                    NodeParameter.FTPFetcher_LastDownload,
                    NodeParameter.FTPFetcher_LastDownloadFileName,
                    NodeParameter.FTPFetcher_NumDownloadedFiles,
                    NodeParameter.FTPFetcher_QueuedFiles,
                    NodeParameter.FTPFetcher_DownloadingFiles,
                    NodeParameter.FTPFetcher_DownloadedFiles,                                       
                    NodeParameter.FTPFetcher_DownloadedBytes,
                    NodeParameter.FTPFetcher_LastDownloadState,
                    NodeParameter.FTPFetcher_LastConnectionTime,
                    NodeParameter.DataCoordinator_Status,
                    NodeParameter.DataCoordinator_ServerID,                                        
                    NodeParameter.DataCoordinator_FilesInQueue,
                    NodeParameter.DataCoordinator_FilesInProcessing,
                    NodeParameter.DataCoordinator_FilesProcessed,
                    NodeParameter.DataCoordinator_FilesInBadFilesFolder,                    
                    NodeParameter.DataCoordinator_LastRemoteFile,
                    NodeParameter.DataCoordinator_LastProcessedFile,
                    NodeParameter.DataCoordinator_SubStatus,
                    NodeParameter.DataCoordinator_AverageProcessingSpeed,
                    NodeParameter.DataCoordinator_Error_ConnectionToRemoteServer,
                    NodeParameter.DataCoordinator_Error_IncomingDirectoryIsFull,
                    NodeParameter.DataCoordinator_Error_NotEnoughDiskSpace,
                    NodeParameter.DataCoordinator_Error_DatabaseError,
                    NodeParameter.DataProcessor_AvailableThreads,                                        
                    NodeParameter.DataProcessor_MaxThreads,                                        
                    NodeParameter.DataProcessor_ReceivedData,
                    NodeParameter.DataProcessor_DataInqueue,
                    NodeParameter.DatabaseServer_ConnectionStatus,
                    NodeParameter.DatabaseServer_ConnectionString,                    
                    NodeParameter.DatabaseServer_LocalConnectionString,
                    NodeParameter.DatabaseServer_MaxDatabaseSize,                                        
                    NodeParameter.DatabaseServer_MaxAllowedDatabaseSize,                                        
                    NodeParameter.DatabaseServer_FreeDiskSpace,                    
                    NodeParameter.DatabaseServer_Statuses_Bitmap,
                    NodeParameter.DatabaseServer_DatabaseSize,
                    NodeParameter.DatabaseServer_UsedDiskSpace,
                    NodeParameter.DatabaseServer_Status,
                    NodeParameter.DatabaseServer_Version,
                    NodeParameter.DatabaseServer_ServerName,
            };
        }

        /// <summary>
        /// Builds the PQZIP file-info request in the same single-target envelope as the other
        /// remote calls.
        /// </summary>
        private FENROBEXRequestGroup.FENROBEXRequest BuildPQZIPFileInfoRequest(bool InsertedSuccessfully, bool NotInsertedSuccessfully, int? TotalResults)
        {
            // The two insertion flags and the optional total are passed to the request unchanged;
            // a null TotalResults is sent as null.
            PQZIPGetFileRequest Req = new PQZIPGetFileRequest(Guid.Empty, InsertedSuccessfully, NotInsertedSuccessfully, TotalResults);
            FENROBEXRequestGroup.FENROBEXRequest FENROBEXServerRequest = new FENROBEXRequest();
            string username;
            string password;
            // Credentials are looked up by the related server's physical name and copied into both
            // the envelope and the inner request.
            FENROBEXRepository.Instance.GetUserCredentialsForServer(RelatedServer.PhysicalName, out username, out password);
            FENROBEXServerRequest.UserInfo.UserName = username;
            FENROBEXServerRequest.UserInfo.Password = password;
            Req.UserName = username;
            Req.Password = password;

            // One item targets this node by physical name, so the reply is read from
            // ResponseItems[0].
            FENROBEXRequestGroup.RequestItem item = new RequestItem();
            item.TargetComponents.Add(this._PhysicalName);
            item.RequestData = Req;
            FENROBEXServerRequest.RequestItems.Add(item);

            return FENROBEXServerRequest;
        }

        #endregion Private Methods
    }
}
