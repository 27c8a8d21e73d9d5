/*
 * Presents a remote node through the node interface by turning each parameter, setting and
 * operation call into a single-item request addressed to the node's full path. GetParameters,
 * SetParameters and RequestOperation each build a typed request and hand it to the private Request
 * helper. That helper wraps the request, stamps the client software ID, sends it through the
 * server proxy and hands back the first response item. Status is queried separately by physical
 * name, and the server proxy lives from the constructor until Dispose.
 */
using System;

using System.Collections.Generic;

using FENROBEX.Server.Common.SolsaVel;
using FENROBEX.Logger;
using FENROBEX.Server.Common.Node;
using FENROBEX.Server.Common.RequestResponse.Node;
using FENROBEX.Server.Common.RequestResponse;
using FENROBEX.Server.Common.RequestResponse.Common;
using FENROBEX.Server.Common.RequestResponse.FENROBEXRequestGroup;
using FENROBEX.Server.Common.RequestResponse.FENROBEXResponseGroup;
using FENROBEX.Server.Common.Data.Event;
using FENROBEX.Server.Common.Security;


namespace FENROBEX.Server.Common.Proxy
{
    /// <summary>
    /// Implements a node by forwarding calls to a server over a FENROBEXServerProxy, targeting the node
    /// by its full path. Members that throw NotImplementedException cannot be called on this proxy.
    /// </summary>
    public class FENROBEXNodeRemoteProxy : IPQSNode, IDisposable
    {
        /// <summary>
        /// Identifies the node for status queries and is returned by GetPhysicalName without a
        /// server call.
        /// </summary>
        private string _PhysicalName;
        /// <summary>
        /// Used as the single target component of every request built by the private Request
        /// helper.
        /// </summary>
        private string _FullPath;
        private string _ServerURL;

        private FENROBEXServerProxy _ServerProxy;

        private Version _ServerVersion;

        /// <summary>
        /// Only ServerURL is checked: null or empty throws ArgumentNullException, and text that is
        /// not a valid absolute URI fails in the Uri constructor. The remaining arguments are
        /// stored or passed to the server proxy as given, and that proxy is created immediately and
        /// owned by this instance.
        /// </summary>
        public FENROBEXNodeRemoteProxy(string PhysicalName, string FullPath, string ServerURL, FENROBEXProxyFactory.Bindings Binding, SecurityMode SMode, bool IgnoreSSLErrors)
        {
            if (string.IsNullOrEmpty(ServerURL))
            {
                throw new ArgumentNullException("ServerURL");
            }

            _PhysicalName = PhysicalName;
            _FullPath = FullPath;
            _ServerURL = ServerURL;

            _ServerProxy = new FENROBEXServerProxy(new Uri(_ServerURL), Binding, SMode, IgnoreSSLErrors);

        }

        #region IPQSNode Members

        public double CheckDataConsistency(DateTime StartTime, DateTime EndTime)
        {
            throw new NotImplementedException();
        }

        public long CheckRecalcDuraion(DateTime StartTime, DateTime EndTime)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region ISolsaVelBase Members

        /// <summary>
        /// Returns a fixed type without contacting the server.
        /// </summary>
        public SolsaVelType GetObjectType()
        {
            return SolsaVelType.PNode;
        }

        /// <summary>
        /// Unlike parameter and operation calls, status is looked up by physical name rather than
        /// by full path.
        /// </summary>
        public SolsaVelStatus GetStatus()
        {
            return _ServerProxy.GetComponentStatus(_PhysicalName);
        }

        public string Ping()
        {
            throw new NotImplementedException();
        }

        public void Start()
        {
            throw new NotImplementedException();
        }

        public bool StartSync(TimeSpan Timeout)
        {
            throw new NotImplementedException();
        }

        public bool WaitForAllServicesRunning(TimeSpan Timeout)
        {
            throw new NotImplementedException();
        }

        public void Stop()
        {
            throw new NotImplementedException();
        }

        public bool StopSync(TimeSpan Timeout)
        {
            throw new NotImplementedException();
        }

        public bool WaitForAllServicesStopped(TimeSpan Timeout)
        {
            throw new NotImplementedException();
        }

        public Version GetVersion()
        {
            throw new NotImplementedException();
        }

        public Version GetDatabaseVersion()
        {
            throw new NotImplementedException();
        }

        public SolsaVelDescriptor GetComponentDescriptor()
        {
            List<NodeParameter> NodeParameters = new List<NodeParameter>();
            NodeParameters.Add(NodeParameter.Gen_Status);
            NodeParameters.Add(NodeParameter.Gen_VirtualName);
            NodeParameters.Add(NodeParameter.Gen_Version);
            NodeParameters.Add(NodeParameter.Gen_Description);

            Dictionary<NodeParameter, object> Parameters = GetParameters(NodeParameters);

            SolsaVelDescriptor ND = new SolsaVelDescriptor();
            ND.PhysicalName = _PhysicalName;
            ND.ComponentType = SolsaVelType.PNode;
            ND.VirtualName = (string)Parameters[NodeParameter.Gen_VirtualName];
            ND.Version = (Version)Parameters[NodeParameter.Gen_Version];
            ND.Description = (string)Parameters[NodeParameter.Gen_Description];
            throw new NotImplementedException();
        }

        public string GetPhysicalName()
        {
            return _PhysicalName;
        }

        public string GetVirtualName()
        {
            throw new NotImplementedException();
        }

        #endregion

        #region IPQSRequestable Members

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

        public EventBase GetEvent(int EventID)
        {
            throw new NotImplementedException();
        }

        public List<EventBase> GetEvents(EventRequest Request)
        {
            throw new NotImplementedException();
        }

        public void Refresh()
        {
            throw new NotImplementedException();
        }

        #endregion

        #region IPQSRequestable2 Members

        /// <summary>
        /// Sets the software ID on the caller's request object itself before sending, so ClientInfo
        /// must already be non-null. Target components are left as the caller set them, and the
        /// server's response is returned whole.
        /// </summary>
        public FENROBEXResponse FENROBEXRequest(FENROBEXRequest Request)
        {
            Request.ClientInfo.SoftwareID = "PQSCADA";
            return _ServerProxy.FENROBEXRequest(Request);
        }

        /// <summary>
        /// Wraps one typed request in a RequestItem aimed only at _FullPath and returns the data of
        /// the first response item, or null when the server returns no items. Further response
        /// items are ignored. Callers cast the result with as, so a response of an unexpected type
        /// also ends up as null for them.
        /// </summary>
        private IResponse Request(BaseRequest Request)
        {
            FENROBEXRequest FENROBEXReq = new FENROBEXRequest();
            FENROBEXReq.ClientInfo.SoftwareID = "PQSCADA";
            RequestItem ReqItem = new RequestItem();
            ReqItem.RequestData = Request;
            ReqItem.TargetComponents.Add(_FullPath);
            FENROBEXReq.RequestItems.Add(ReqItem);

            FENROBEXResponse Response = FENROBEXRequest(FENROBEXReq);
            if (Response.ResponseItems.Count == 0)
            {
                return null;
            }
            else
            {
                ResponseItem RItem = Response.ResponseItems[0];
                return RItem.ResponseData;
            }
        }

        public string Request(string Request)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region IPQSNode Members


        /// <summary>
        /// Goes through GetParameters with a one-item list. A null result from there makes the
        /// indexer throw NullReferenceException, and a reply lacking the parameter throws
        /// KeyNotFoundException.
        /// </summary>
        public object GetParameter(NodeParameter Parameter)
        {
            List<NodeParameter> Parameters = new List<NodeParameter>(1);
            Parameters.Add(Parameter);
            Dictionary<NodeParameter, object> Response = GetParameters(Parameters);
            return Response[Parameter];
        }

        /// <summary>
        /// All requested parameters go out in one request, so asking for several costs a single
        /// round trip. Returns the response's Parameters dictionary, or null when no response of
        /// the expected type came back.
        /// </summary>
        public Dictionary<NodeParameter, object> GetParameters(List<NodeParameter> Parameters)
        {
            NodeGetParametersRequest Request = new NodeGetParametersRequest(Guid.Empty);

            foreach (NodeParameter NP in Parameters)
            {
                Request.AddParameter(NP);
            }

            NodeGetParametersResponse Response = this.Request(Request) as NodeGetParametersResponse;
            if (Response == null)
            {
                return null;
            }
            else
            {
                return Response.Parameters;
            }
        }

        /// <summary>
        /// Works like GetParameter: sends one entry through SetParameters and returns whatever
        /// value the reply maps to that parameter. It throws the same exceptions when the reply is
        /// null or lacks the key.
        /// </summary>
        public object SetParameter(NodeParameter Parameter, object Value)
        {
            Dictionary<NodeParameter, object> Parameters = new Dictionary<NodeParameter, object>(1);
            Parameters.Add(Parameter, Value);
            Dictionary<NodeParameter, object> Response = SetParameters(Parameters);
            return Response[Parameter];            
        }

        public Dictionary<NodeParameter, object> SetParameters(Dictionary<NodeParameter, object> Parameters)
        {
            NodeSetParametersRequest Request = new NodeSetParametersRequest(Guid.Empty);

            // Entries are copied one by one into the request's own Parameters collection.
            foreach (KeyValuePair<NodeParameter, object> kvp in Parameters)
            {
                Request.Parameters.Add(kvp.Key, kvp.Value);
            }

            NodeSetParametersResponse Response = this.Request(Request) as NodeSetParametersResponse;
            if (Response == null)
            {
                return null;
            }
            else
            {
                return Response.Parameters;
            }
        }

        /// <summary>
        /// Sends exactly one operation and returns the Response of the first result. Null comes
        /// back when there is no response of the expected type or it holds no results.
        /// </summary>
        public object RequestOperation(OperationRequestType OperationType, Dictionary<string, object> Parameters)
        {
            NodeOperationRequest Request = new NodeOperationRequest(Guid.Empty);
            Request.Operations.Add(new OperationRequest<OperationRequestType>.Operation(OperationType, Parameters));
            NodeOperationResponse Response = this.Request(Request) as NodeOperationResponse;
            if (Response == null || Response.OperationsResults.Count == 0)
            {
                return null;
            }
            return Response.OperationsResults[0].Response;

        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Disposes the server proxy created in the constructor; no other member releases it, so
        /// callers should dispose this instance when done.
        /// </summary>
        public void Dispose()
        {
            _ServerProxy.Dispose();
        }

        #endregion
    }
}
