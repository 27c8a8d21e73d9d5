/*
 * Routes node requests: each request item aimed at this node gets an evaluation context, is
 * evaluated, and yields a response item named after the node. CreateEvaluationContext picks the
 * items, OnEvaluateRequest wraps each in a new response item, and EvaluateRequest dispatches on
 * the runtime type of the request data to the graph, event, parameter, real-time, operation or
 * PQZIP file handlers. The node is held in a WeakReference wrapper and read through its Target for
 * its physical name and DAL.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Server.Common.RequestResponse;
using FENROBEX.Server.Common.RequestResponse.Node;
using FENROBEX.Server.Common.Node;
using FENROBEX.Server.Common.RequestResponse.Node.Graph;
using FENROBEX.Logger;
using FENROBEX.Server.Common.RequestResponse.Common;
using FENROBEX.DAL;
using FENROBEX.Server.Common;
using FENROBEX.SolsaVel;
using FENROBEX.Node.DataComposers;
using FENROBEX.Server.Common.RequestResponse.FENROBEXRequestGroup;
using FENROBEX.Server.Common.RequestResponse.FENROBEXResponseGroup;
using FENROBEX.Node.DataComposers.GraphComposer;
using FENROBEX.Server.Common.RequestManager;

namespace FENROBEX.Node
{
	public class NodeRequestManager : FENROBEX.Server.Common.RequestManager.RequestManager
	{
		FENROBEX.Server.Common.WeakReference<FENROBEXNode> _Node;

		public NodeRequestManager(FENROBEXNode Node, SolsaVelLog Logger)
			: base(Node.PhysicalName, Logger)
		{
			// The FENROBEXNode is assigned straight to the wrapper field, which compiles only
			// through a conversion the wrapper type supplies.
			_Node = Node;
		}

        private FENROBEXNode Node
        {
            get { return _Node.Target; }
        }

        /// <summary>
        /// Returns one context per request item that either names no target components or lists
        /// this node's physical name, and items aimed only at other nodes get no context and so no
        /// response from here. Example: for node "B", targets [] or ["A","B"] are kept and ["A"] is
        /// dropped.
        /// </summary>
        protected override List<RequestEvaluationContext> CreateEvaluationContext(FENROBEXRequest Request)
        {
            List<RequestEvaluationContext> Contexts = new List<RequestEvaluationContext>();
            bool ToProcess = false;

            foreach (RequestItem RequestItem in Request.RequestItems)
            {
                // Reset for each item so that a match on an earlier item does not carry over to
                // the next one.
                ToProcess = false;
                if (RequestItem.TargetComponents.Count == 0)
                {
                    ToProcess = true;
                }
                else
                {
                    foreach (string TargetName in RequestItem.TargetComponents)
                    {
                        // An exact, case-sensitive string comparison, and the first match is
                        // enough to stop the search.
                        if (TargetName == _Node.Target.PhysicalName)
                        {
                            ToProcess = true;
                            break;
                        }
                    }
                }

                if (ToProcess)
                {
                    RequestEvaluationContext EvaluationContext = new RequestEvaluationContext(Request, RequestItem, _PhysicalName);
                    Contexts.Add(EvaluationContext);
                }
            }
            return Contexts;
        }

        /// <summary>
        /// The response item is added only after EvaluateRequest returns, so a handler that throws
        /// leaves no partial response in Context.Responses.
        /// </summary>
        protected override void OnEvaluateRequest(RequestEvaluationContext Context)
        {
            ResponseItem ResponseItem = Context.NewResponseItem(_Node.Target.PhysicalName);

            EvaluateRequest(Context.RequestItem, ResponseItem, Context);
            Context.Responses.Add(ResponseItem);
        }

        private void EvaluateRequest(RequestItem RequestItem, ResponseItem ResponseItem, RequestEvaluationContext Context)
        {
            // Checked first so that a missing payload fails with a clear message instead of
            // failing every type test and then throwing on GetType() at the end.
            if (RequestItem.RequestData == null)
                throw new NullReferenceException("RequestData is null");

            // The type tests run in order and the first match returns, so a payload whose type
            // derives from a checked type is handled by the earliest branch it matches.
            if (RequestItem.RequestData is GraphRequest)
            {
                GraphRequest GraphRequest = RequestItem.RequestData as GraphRequest;

                // The graph handler reads its data through the node's DAL, and its Response
                // becomes the response payload unchanged.
                GraphComposerHandler GraphComposerHandler = new GraphComposerHandler(GraphRequest, Node.DAL, _PhysicalName, _Logger);
                GraphComposerHandler.CompileResponse();

                ResponseItem.ResponseData = GraphComposerHandler.Response;
                return;
            }

            if (RequestItem.RequestData is EventRequest)
            {
                EventRequest EventRequest = RequestItem.RequestData as EventRequest;

                FENROBEX.Common.DataComposers.EventComposer EventComposer = new FENROBEX.Common.DataComposers.EventComposer(EventRequest, Node.DAL, _Logger, Node);

                EventComposer.CompileResponse();

                EventResponse EventResponse = new EventResponse();
                // The composer's events are copied into the new response's own Events list, so the
                // list itself is not shared with the composer.
                EventResponse.Events.AddRange(EventComposer.Result);
                EventResponse.Nominals = EventComposer.Nominals;
                ResponseItem.ResponseData = EventResponse;
                return;
            }

            // get FENROBEX parameters
            if (RequestItem.RequestData is GetParametersRequest)
            {
                // convert common types to node specific
                GetParametersRequest GetParameterRequest = RequestItem.RequestData as GetParametersRequest;
                // The generic parameter names are translated into a node-specific request, so both
                // request kinds go through the same ParametersRequestHandler.GetParameters path.
                NodeGetParametersRequest NodeGetParametersRequest = new NodeGetParametersRequest(Guid.Empty);

                foreach (string ParameterName in GetParameterRequest.Parameters)
                {
                    // Names not defined in NodeParameter are skipped silently, and the check is
                    // case-sensitive, which also keeps Enum.Parse from throwing. Example: ["X",
                    // "unknown"] with only X defined yields a request for X alone.
                    if (Enum.IsDefined(typeof(NodeParameter), ParameterName))
                    {
                        NodeParameter Parameter = (NodeParameter)Enum.Parse(typeof(NodeParameter), ParameterName);
                        NodeGetParametersRequest.AddParameter(Parameter);
                    }
                }

                ResponseItem.ResponseData = FENROBEX.Node.DataComposers.ParametersRequestHandler.GetParameters(NodeGetParametersRequest, _Node);
                return;
            }

            // get Node parameters
            if (RequestItem.RequestData is NodeGetParametersRequest)
            {
                NodeGetParametersRequest NodeGetParametersRequest = RequestItem.RequestData as NodeGetParametersRequest;
                ResponseItem.ResponseData = FENROBEX.Node.DataComposers.ParametersRequestHandler.GetParameters(NodeGetParametersRequest, _Node);
                return;
            }

            // set parameters
            if (RequestItem.RequestData is NodeSetParametersRequest)
            {
                NodeSetParametersRequest SetParamsRequest = RequestItem.RequestData as NodeSetParametersRequest;
                ResponseItem.ResponseData = FENROBEX.Node.DataComposers.ParametersRequestHandler.SetParameters(SetParamsRequest, _Node);
                return;
            }

            //// get realtime data
            if (RequestItem.RequestData is NodeGetRealTimeParametersRequest)
            {
                NodeGetRealTimeParametersRequest GetRealTimeParamsRequest = RequestItem.RequestData as NodeGetRealTimeParametersRequest;
                ResponseItem.ResponseData = FENROBEX.Node.DataComposers.ParametersRequestHandler.GetRealTimeData(GetRealTimeParamsRequest, _Node);
                return;
            }

            //// preform operation
            if (RequestItem.RequestData is NodeOperationRequest)
            {
                NodeOperationRequest NodeOperationRequest = RequestItem.RequestData as NodeOperationRequest;
                ResponseItem.ResponseData = FENROBEX.Node.DataComposers.OperationRequestHandler.DoOperation(NodeOperationRequest, _Node);
                return;
            }

            //// get PQZIP file
            if (RequestItem.RequestData is PQZIPGetFileRequest)
            {
                PQZIPGetFileRequest PQZIPGetFileRequest = RequestItem.RequestData as PQZIPGetFileRequest;
                ResponseItem.ResponseData = FENROBEX.Node.DataComposers.PQZIPFileRequestHandler.GetPQZIPFilesInfo(PQZIPGetFileRequest, _Node);
                return;
            }

            // Any payload type not matched by a branch above ends here, with its type name in the
            // message.
            throw new NotSupportedException("Request of type '" + RequestItem.RequestData.GetType().Name + "' is not supported");
        }
	}
}
