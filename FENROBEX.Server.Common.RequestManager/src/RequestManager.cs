/*
 * Serves a request by splitting it into evaluation contexts chosen by a derived class, evaluating
 * them concurrently, and merging their responses into one master response. HandleRequest registers
 * the request in a RequestsContainer for the length of the call, so GetRequest can find it by ID
 * or tag while it runs, and a finally block removes it. Derived classes implement
 * CreateEvaluationContext to pick the request items relevant to them and OnEvaluateRequest to fill
 * each context's Responses. Exceptions raised while evaluating a context become error response
 * items instead of propagating to the caller.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Microsoft.Win32;

using FENROBEX.Server.Common;
using FENROBEX.Server.Common.RequestResponse;
using FENROBEX.Server.Common.RequestResponse.FENROBEXResponseGroup;
using FENROBEX.Server.Common.RequestResponse.FENROBEXRequestGroup;

namespace FENROBEX.Server.Common.RequestManager
{
    public abstract class RequestManager
    {
        /// <summary>
        /// Holds only requests currently inside HandleRequest; it is shared by concurrent
        /// HandleRequest calls and relies on the container's own lock.
        /// </summary>
        private RequestsContainer _Requests;
        
        private readonly TimeSpan REQUEST_TIMEOUT = TimeSpan.FromMinutes(3);

        protected Logger.SolsaVelLog _Logger;
        /// <summary>
        /// Reported as the component in error responses; empty when the logger-only constructor is
        /// used.
        /// </summary>
        protected readonly string _PhysicalName;

        public RequestManager(string PhysicalName, Logger.SolsaVelLog Logger)
        {
            _PhysicalName = PhysicalName;

            _Logger = Logger;

            _Requests = new RequestsContainer();
        }

        public RequestManager(Logger.SolsaVelLog Logger)
        {
            _PhysicalName = string.Empty;

            _Logger = Logger;

            _Requests = new RequestsContainer();
        }

        /// <summary>
        /// Returns null for IDs not currently being handled, such as requests whose HandleRequest
        /// call has already finished.
        /// </summary>
        public FENROBEXRequest GetRequest(Guid RequestID)
        {
            if (_Requests.Contains(RequestID))
            {
                return _Requests.GetRequest(RequestID);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Requests registered without a tag are never in the tag index, so they are not found
        /// here.
        /// </summary>
        public FENROBEXRequest GetRequest(string RequestTag)
        {
            if (_Requests.Contains(RequestTag))
            {
                return _Requests.GetRequest(RequestTag);
            }
            else
            {
                return null;
            }
        }

        public FENROBEXResponse HandleRequest(FENROBEXRequest Request)
        {
            if (Request == null)
            {
                throw new ArgumentNullException("Request");
            }

            // Assign a request ID
            if (Request.ID == Guid.Empty)
            {
                // The ID is assigned before registration so the container key and the master
                // response carry the same ID; the caller's request object is modified.
                Request.ID = Guid.NewGuid();
            }

            FENROBEXResponse MasterResponse = new FENROBEXResponse();
            MasterResponse.RequestID = Request.ID;
            MasterResponse.RequestTag = Request.RequestTag;
            MasterResponse.ServerInfo.SoftwareID = "FENROBEXServer";
            MasterResponse.ServerInfo.SoftwareVersion = FENROBEXGlobal.Version;

            // Set only after AddRequest succeeds, so a duplicate ID or tag
            // (RequestAlreadyExistException, which propagates) does not remove the other call's
            // registration in finally.
            bool AddedRequestSucceeded = false;
            
            try
            {
                _Requests.AddRequest(Request);
                AddedRequestSucceeded = true;
            
                // This request has no items; should be caught by the parser, but let's catch it anyways.
                if (Request.RequestItems.Count == 0)
                {
                    // Returning here still runs the finally block, which unregisters the request.
                    ResponseItem ErrorResponse = ResponseItem.MakeErrorResponseItem(
                        "NoRequestItemsSpecified",
                        null,
                        _PhysicalName,
                        null
                        );

                    MasterResponse.ResponseItems.Add(ErrorResponse);
                    return MasterResponse;
                }

                // Create a list of evaluation contexts, which contain the request item and a response item to populate in every logical subcomponent.
                List<RequestEvaluationContext> EvaluationContexts = CreateEvaluationContext(Request);

                // An empty list means CreateEvaluationContext found no item for this component.
                if (EvaluationContexts.Count == 0)
                {
                    // No request applies to us
                    ResponseItem ErrorResponse = ResponseItem.MakeErrorResponseItem(
                        "NoRequestItemsRelevant",
                        null,
                        _PhysicalName,
                        null
                        );

                    MasterResponse.ResponseItems.Add(ErrorResponse);
                    return MasterResponse;
                }

                // Concurrently evaluate the request for each logical subcomponent.
                System.Threading.Tasks.Parallel.ForEach(
                    EvaluationContexts,
                    (RequestEvaluationContext EvaluationContext) =>
                    {
                        // Errors are caught per context so one failing item does not stop the
                        // others; Parallel.ForEach returns only after all contexts finish.
                        try
                        {
                            OnEvaluateRequest(EvaluationContext);
                        }
                        catch (InvalidXmlFormatException E)
                        {
                            // InvalidXmlFormatException becomes an "InvalidRequest" item carrying
                            // the exception message; any other exception becomes an "Exception"
                            // item.
                            ResponseItem ErrorResponse = ResponseItem.MakeErrorResponseItem(
                                "InvalidRequest",
                                E.Message,
                                _PhysicalName,
                                EvaluationContext.RequestItem
                                );

                            EvaluationContext.Responses.Add(ErrorResponse);
                        }
                        catch (Exception E)
                        {
                            ResponseItem ErrorResponse = ResponseItem.MakeErrorResponseItem(
                                "Exception",
                                E.Message,
                                _PhysicalName,
                                EvaluationContext.RequestItem
                                );

                            EvaluationContext.Responses.Add(ErrorResponse);
                        }
                    });

                // Responses are merged in the order CreateEvaluationContext returned the contexts,
                // not in completion order.
                foreach (RequestEvaluationContext EvaluationContext in EvaluationContexts)
                {
                    MasterResponse.ResponseItems.AddRange(EvaluationContext.Responses);
                }
                
                return MasterResponse;
            }
            finally
            {
                if (AddedRequestSucceeded)
                    _Requests.RemoveRequest(Request.ID);
            }
        }

        /// <summary>
        /// Returns one context per request item this component should evaluate; an empty list
        /// yields a NoRequestItemsRelevant error.
        /// </summary>
        protected abstract List<RequestEvaluationContext> CreateEvaluationContext(FENROBEXRequest Request);

        /// <summary>
        /// Runs concurrently with the other contexts of the same request, so any state shared
        /// between contexts must tolerate parallel access; results go into Context.Responses.
        /// </summary>
        protected abstract void OnEvaluateRequest(RequestEvaluationContext Context);
        
        /// <summary>
        /// Executes the derived class's OnEvaluateRequest method, with exception handling.
        /// </summary>
        private delegate void AsyncEvaluateRequestItem__delegate(RequestEvaluationContext Context);
        
        private void AsyncEvaluateRequestItem(RequestEvaluationContext Context)
        {
            // Records the running thread on the context before evaluation starts.
            Context.ExecutingThread = Thread.CurrentThread;

            try
            {
                OnEvaluateRequest(Context);
            }
            catch (InvalidXmlFormatException E)
            {
                ResponseItem ErrorResponse = ResponseItem.MakeErrorResponseItem(
                    "InvalidRequest",
                    E.Message,
                    _PhysicalName,
                    Context.RequestItem
                    );

                Context.Responses.Add(ErrorResponse);
            }
            catch (Exception E)
            {
                ResponseItem ErrorResponse = ResponseItem.MakeErrorResponseItem(
                    "Exception",
                    E.Message,
                    _PhysicalName,
                    Context.RequestItem
                    );

                Context.Responses.Add(ErrorResponse);
            }
        }
    }
}
