/*
 * Routes incoming FENROBEX requests either to this server or to one of its components.
 * CreateEvaluationContext expands each request item into one context per target path. It keeps
 * only well-formed paths that start with the server prefix or whose first segment names a
 * component in the server's collection. OnEvaluateRequest answers server-prefixed targets locally
 * through EvaluateRequest, which dispatches on the runtime type of the request data to static
 * request handlers. Every other target is forwarded to its component as a new single-item request.
 * Rejected targets are logged as warnings and produce no response item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.RequestManager;
using FENROBEX.Logger;
using FENROBEX.Server.Common.RequestResponse.FENROBEXRequestGroup;
using FENROBEX.Server.Common.RequestResponse.FENROBEXResponseGroup;
using System.Text.RegularExpressions;
using FENROBEX.SolsaVel;
using FENROBEX.Server.Common.RequestResponse.Common;
using FENROBEX.Server.Common.RequestResponse;
using FENROBEX.Server.DataComposers;
using FENROBEX.Server.Common.RequestResponse.Server;

namespace FENROBEX.Server.Requests
{
    public class ServerRequestManager : RequestManager
    {
        /// <summary>
        /// Any target path that starts with this text, compared case-sensitively, is treated as
        /// addressed to the server itself rather than to a component.
        /// </summary>
        private const string SERVER_PHYSICAL_NAME_PREFIX = "ELSSRVR";

        /// <summary>
        /// Weak reference to the owning server; every server lookup goes through the Server
        /// property.
        /// </summary>
        private FENROBEX.Server.Common.WeakReference<FENROBEXServer> _Server;

        public ServerRequestManager(FENROBEXServer Server, SolsaVelLog Logger)
            :base(Server.PhysicalName, Logger)
        {
            _Server = Server;
        }

        private FENROBEXServer Server { get { return _Server; } }

        protected override List<RequestEvaluationContext> CreateEvaluationContext(FENROBEXRequest Request)
        {
            List<RequestEvaluationContext> Result = new List<RequestEvaluationContext>();

            foreach (RequestItem Item in Request.RequestItems)
            {
                // An item with no targets is given the base class's _PhysicalName as its single
                // target.
                if ((Item.TargetComponents == null) || (Item.TargetComponents.Count == 0))
                {
                    Item.TargetComponents.Add(_PhysicalName);
                }

                foreach (String TargetComponentFullPath in Item.TargetComponents)
                {
                    // Accepts word segments joined by single backslashes. "NODE1\Sub\Item"
                    // matches, while "NODE1\\Item", a leading or trailing backslash, or a space
                    // fails and is logged as invalid.
                    string Pattern = @"^\w+(\\\w+)*$";

                    Match m = Regex.Match(TargetComponentFullPath, Pattern, RegexOptions.IgnoreCase);

                    if ((m != null) && (m.Success))
                    {
                        bool IsRequestToThisServer = false;

                        // Only the path prefix is checked here; a server-prefixed path is accepted
                        // without being looked up in the component collection.
                        if (TargetComponentFullPath.StartsWith(SERVER_PHYSICAL_NAME_PREFIX))
                        {
                            IsRequestToThisServer = true;
                        }
                        else
                        {
                            // For a component path, the first segment is the component name, for
                            // example "NODE1" from "NODE1\Sub\Item"; later segments are not
                            // checked here.
                            string[] PathElements = TargetComponentFullPath.Split('\\');
                            string TargetName = PathElements[0];

                            if (Server.Components.Contains(TargetName))
                            {
                                IsRequestToThisServer = true;
                            }
                        }

                        if (IsRequestToThisServer)
                        {
                            // One context is created per accepted target, so an item with three
                            // valid targets is evaluated three times.
                            RequestEvaluationContext Context = new RequestEvaluationContext(Request, Item, TargetComponentFullPath);
                            Result.Add(Context);
                        }
                        else
                        {
                            _Logger.Report(LogType.Warning, "Invalid target path in request : " + TargetComponentFullPath,
                                SolsaVelLog.TagList(LogTag.Communication), "system");
                        }
                    }
                    else
                    {
                        _Logger.Report(LogType.Warning, "Invalid target path in request : " + TargetComponentFullPath,
                            SolsaVelLog.TagList(LogTag.Communication), "system");
                    }
                }
            }

            return Result;
        }

        protected override void OnEvaluateRequest(RequestEvaluationContext Context)
        {
            // Uses the same prefix test as CreateEvaluationContext, so server-prefixed contexts
            // never reach the component lookup.
            if (Context.TargetComponentFullPath.StartsWith(SERVER_PHYSICAL_NAME_PREFIX))
            {
                // The response item is created before evaluation but added only after
                // EvaluateRequest returns, so an exception thrown there adds nothing to
                // Context.Responses.
                ResponseItem RI = Context.NewResponseItem("Server");
                EvaluateRequest(Context.RequestItem, RI, Context);
                Context.Responses.Add(RI);
            }
            else
            {
                string TargetComponentFullPath = Context.TargetComponentFullPath;
                // Splitting into at most two parts separates only the first segment; the full
                // path, not the remainder, is forwarded.
                string[] PathElements = TargetComponentFullPath.Split(new char[] { '\\' }, 2);

                string TargetName = PathElements[0];
                SolsaVelBase TargetComponent;
                // A component that is not found at this point is logged as invalid, like an
                // unknown target during context creation.
                if (Server.Components.TryGetComponent(TargetName, out TargetComponent))
                {
                    // The forwarded request copies only the user credentials and the client
                    // identity fields; no other part of the original request is copied.
                    FENROBEXRequest sRequest = new FENROBEXRequest();
                    sRequest.UserInfo.UserName = Context.Request.UserInfo.UserName;
                    sRequest.UserInfo.Password = Context.Request.UserInfo.Password;
                    sRequest.ClientInfo.SoftwareID = Context.Request.ClientInfo.SoftwareID;
                    sRequest.ClientInfo.SoftwareVersion = Context.Request.ClientInfo.SoftwareVersion;
                    sRequest.ClientInfo.Culture = Context.Request.ClientInfo.Culture;

                    RequestItem nRequestItem = new RequestItem();
                    nRequestItem.TargetComponents.Add(TargetComponentFullPath);
                    // The forwarded request holds a single item at index 0, with the original tag
                    // and data, aimed at the full path.
                    nRequestItem.RequestItemIndex = 0;
                    nRequestItem.RequestItemTag = Context.RequestItem.RequestItemTag;
                    nRequestItem.RequestData = Context.RequestItem.RequestData;

                    sRequest.RequestItems.Add(nRequestItem);

                    FENROBEXResponse Response = TargetComponent.FENROBEXRequest(sRequest);

                    foreach (ResponseItem Item in Response.ResponseItems)
                    {
                        // Each returned item gets the original item's index back, so the client
                        // can match it to the item it sent rather than to index 0.
                        Item.RequestItemIndex = Context.RequestItem.RequestItemIndex;
                        Context.Responses.Add(Item);
                    }
                }
                else
                {
                    _Logger.Report(LogType.Warning, "Invalid target path in request : " + TargetComponentFullPath,
                        SolsaVelLog.TagList(LogTag.Communication), "system");
                }
            }
        }

        private void EvaluateRequest(RequestItem RequestItem, ResponseItem ResponseItem, RequestEvaluationContext Context)
        {
            // attempt to handle requests that derive from baserequest and type points services, currently handle requests of the following types:
            // paramater request
            if (RequestItem.RequestData is GetParametersRequest)
            {
                GetParametersRequest GP = RequestItem.RequestData as GetParametersRequest;
                // A generic parameter request is translated into a server parameter request that
                // carries the same user name and password.
                ServerGetParametersRequest sGP = new ServerGetParametersRequest(Guid.Empty);
                sGP.UserName = RequestItem.RequestData.UserName;
                sGP.Password = RequestItem.RequestData.Password;
                foreach (string param in GP.Parameters)
                {
                    // Names are matched case-sensitively against the ServerParameter enum; a name
                    // with no exact match is skipped without error.
                    if (Enum.IsDefined(typeof(Common.Server.ServerParameter), param))
                    {
                        Common.Server.ServerParameter serverParam = (Common.Server.ServerParameter)Enum.Parse(typeof(Common.Server.ServerParameter), param);
                        sGP.AddParameter(serverParam);
                    }
                }
                ServerGetParametersResponse sGPResponse = ParametersRequestHandler.GetParameters(sGP, Server);
                ResponseItem.ResponseData = sGPResponse;
            }
            else if (RequestItem.RequestData is ServerGetParametersRequest)
            {
                ServerGetParametersRequest spRequest = RequestItem.RequestData as ServerGetParametersRequest;
                ServerGetParametersResponse spResponse = ParametersRequestHandler.GetParameters(spRequest, Server);
                ResponseItem.ResponseData = spResponse;
            }
            else if (RequestItem.RequestData is ServerSetParametersRequest)
            {
                ServerSetParametersRequest setRequest = RequestItem.RequestData as ServerSetParametersRequest;
                ServerSetParametersResponse setResponse = ParametersRequestHandler.SetParameters(setRequest, Server);
                ResponseItem.ResponseData = setResponse;
            }
            else if (RequestItem.RequestData is ServerOperationRequest)
            {
                ServerOperationRequest opRequest = RequestItem.RequestData as ServerOperationRequest;
                ServerOperationResponse opResponse = OperationRequestHandler.DoOperation(opRequest, Server);
                ResponseItem.ResponseData = opResponse;
            }
            else if (RequestItem.RequestData is ServerGetNotificationRequest)
            {
                ServerGetNotificationRequest nRequest = RequestItem.RequestData as ServerGetNotificationRequest;
                ServerGetNotificationResponse nResponse = NotificationsRequestHandler.GetMessages(nRequest, Server);
                ResponseItem.ResponseData = nResponse;
            }
            else if (RequestItem.RequestData is ServerGetLogRequest)
            {
                ServerGetLogRequest lRequest = RequestItem.RequestData as ServerGetLogRequest;
                ServerGetLogResponse lResponse = LogRequestHandler.GetLogEntries(lRequest, Server);
                ResponseItem.ResponseData = lResponse;
            }
            else if (RequestItem.RequestData is ServerGetDefaultParametersRequest)
            {
                ServerGetDefaultParametersRequest dpRequest = RequestItem.RequestData as ServerGetDefaultParametersRequest;
                // The default-parameters request goes through GetParameters and the result is
                // cast; the cast throws InvalidCastException if the returned object is not a
                // ServerGetDefaultParametersResponse.
                ServerGetDefaultParametersResponse dpResponse = (ServerGetDefaultParametersResponse)ParametersRequestHandler.GetParameters(dpRequest, Server);
                ResponseItem.ResponseData = dpResponse; 
            }
            else
            {
                throw new NotSupportedException("Request of type '" + RequestItem.RequestData.GetType().Name + "' is not supported");
            }
        }
    }
}
