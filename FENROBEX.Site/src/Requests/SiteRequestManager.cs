/*
 * Routes incoming site requests either to the site itself or on to one of its components.
 * CreateEvaluationContext checks each target path of each request item against a path pattern and
 * the site's component registry. It logs targets that fail and turns valid ones into evaluation
 * contexts. OnEvaluateRequest then runs a context locally when its path is the site's own name.
 * Otherwise it rebuilds a one-item request for the named component and copies that component's
 * responses back with the original item index. Local requests are dispatched by data type to the
 * event composer, the parameter handlers or the operation handler.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using FENROBEX.Server.Common;
using FENROBEX.Site.DataComposers;
using FENROBEX.Server.Common.RequestManager;
using FENROBEX.Server.Common.RequestResponse;
using FENROBEX.Server.Common.RequestResponse.Common;
using FENROBEX.Server.Common.RequestResponse.Node;
using FENROBEX.Server.Common.RequestResponse.Node.Graph;
using FENROBEX.Server.Common.RequestResponse.FENROBEXRequestGroup;
using FENROBEX.Server.Common.RequestResponse.FENROBEXResponseGroup;
using FENROBEX.Server.Common.RequestResponse.Site;
using FENROBEX.Server.Common.RequestResponse.Utils;
using FENROBEX.Server.Common.Site;
using FENROBEX.Logger;
using FENROBEX.Site.Requests.DataComposers;
using FENROBEX.Common.DataComposers;

namespace FENROBEX.Site.Requests
{
    public class SiteRequestManager : RequestManager
    {
        /// <summary>
        /// The site is held through a WeakReference wrapper and reached through Target wherever the
        /// component registry or the database layer is needed.
        /// </summary>
        private FENROBEX.Server.Common.WeakReference<FENROBEXSite> _Site;

        /// <summary>
        /// The site's physical name is passed to the base class, so it is the name this manager
        /// answers to in _PhysicalName.
        /// </summary>
        public SiteRequestManager(FENROBEXSite Site, SolsaVelLog Logger)
            : base(Site.PhysicalName, Logger)
        {
            this._Site = Site;
        }

        /// <summary>
        /// Builds one evaluation context per accepted target. A request item with no targets is
        /// aimed at the site, and rejected targets are logged as security errors and skipped.
        /// </summary>
        protected override List<RequestEvaluationContext> CreateEvaluationContext(FENROBEXRequest Request)
        {
            List<RequestEvaluationContext> result = new List<RequestEvaluationContext>();
            foreach (RequestItem requestItem in Request.RequestItems)
            {
                // An item that names no target is treated as addressed to this site.
                if (requestItem.TargetComponents.Count == 0)
                {
                    RequestEvaluationContext context = new RequestEvaluationContext(Request, requestItem, this._PhysicalName);
                    result.Add(context);
                }
                else
                {
                    foreach (var target in requestItem.TargetComponents)
                    {
                        // An exact match of the site's physical name is handled locally, with no
                        // path checks.
                        if (target == this._PhysicalName)
                        {
                            RequestEvaluationContext context = new RequestEvaluationContext(Request, requestItem, this._PhysicalName);
                            result.Add(context);
                        }
                        else
                        {
                            // Accepts word-character segments separated by single backslashes,
                            // such as "Comp1" or "SiteA\Comp1". Empty segments, other separators
                            // and other characters are rejected.
                            string pattern = @"^\w+(\\\w+)*$";
                            Match match = Regex.Match(target, pattern, RegexOptions.IgnoreCase);
                            if (match == null || !match.Success)
                            {
                                string message = "Invalid target path in request : " + target;
                                _Logger.Report(LogType.Error, message, SolsaVelLog.TagList(LogTag.Security), "system");
                                continue;
                            }

                            //Check if it start pointing to some component
                            var splitTarget = target.Split(new[] { '\\' });

                            var firstComponentInRequest = string.Empty;
                            var secondComponentInRequest = string.Empty;
                            // A one-segment target counts as both the first and the second name,
                            // so "Comp1" is checked as the component "Comp1".
                            if (splitTarget.Length == 1)
                            {
                                firstComponentInRequest = target;
                                secondComponentInRequest = target;
                            }
                            else
                            {
                                firstComponentInRequest = splitTarget[0];
                                secondComponentInRequest = splitTarget[1];
                            }

                            // With this site as "SiteA", "SiteA\Comp1" is accepted when Comp1
                            // exists and keeps its full path. A plain "Comp1" is accepted when it
                            // exists. Either way no later check runs, because of the continue.
                            var forwardTarget = target;

                            //The given target contains this site or (does not contains the site component and exits)
                            if ((splitTarget.Length == 2 && firstComponentInRequest == _PhysicalName) || (splitTarget.Length == 1 && this._Site.Target._Components.ComponentExists(firstComponentInRequest)))
                            {
                                if (!string.IsNullOrEmpty(secondComponentInRequest))
                                {
                                    if (this._Site.Target._Components.ComponentExists(secondComponentInRequest))
                                    {
                                        RequestEvaluationContext context = new RequestEvaluationContext(Request, requestItem, target);
                                        result.Add(context);
                                    }
                                    else
                                    {
                                        string message = "Invalid target component: Site " + _PhysicalName + " does not contain component " + secondComponentInRequest;
                                        _Logger.Report(LogType.Error, message, SolsaVelLog.TagList(LogTag.Security), "system");
                                    }
                                }
                                // Reached even when the component is missing, so a rejected target
                                // is only logged once.
                                continue;
                            }


                            //Components
                            if (firstComponentInRequest == _PhysicalName && splitTarget.Length > 1)
                            {
                                firstComponentInRequest = splitTarget[1];

                                var splitIndex = target.IndexOf('\\');
                                // For a deeper path such as "SiteA\Comp1\Sub", the site prefix is
                                // dropped and "Comp1\Sub" is forwarded.
                                forwardTarget = target.Substring(splitIndex + 1);
                            }

                            //if the first element of the split is a component, it must be forwared
                            if (this._Site.Target._Components.ComponentExists(secondComponentInRequest))
                            {
                                // Other paths are accepted only when the second segment names an
                                // existing component. "Other\Comp1" passes unchanged when Comp1
                                // exists.
                                RequestEvaluationContext context = new RequestEvaluationContext(Request, requestItem, forwardTarget);
                                result.Add(context);
                            }
                            else
                            {
                                string message = "Invalid target path in request : " + target;
                                _Logger.Report(LogType.Error, message, SolsaVelLog.TagList(LogTag.Security), "system");
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Every context yields at least one response item: a local answer, the forwarded
        /// component's items, or an error item.
        /// </summary>
        protected override void OnEvaluateRequest(RequestEvaluationContext Context)
        {
            if (Context.TargetComponentFullPath == this._PhysicalName)
            {
                var responseItem = Context.NewResponseItem(this._PhysicalName);
                EvaluateRequest(Context.RequestItem, responseItem, Context);
                Context.Responses.Add(responseItem);
            }
            else
            {
                var fullTarget = Context.TargetComponentFullPath;
                // Splits into at most three parts, so the first segment is stripped while anything
                // past the second is kept whole.
                var componentNames = fullTarget.Split(new []{ '\\' }, 3);
                string firstComponent;
                string forwardTarget;
                if (componentNames.Length == 1)
                {
                    firstComponent = fullTarget;
                    forwardTarget = fullTarget;
                }
                else
                {
                    // For "SiteA\Comp1" this sets firstComponent to "Comp1" and forwardTarget to
                    // "Comp1".
                    firstComponent = componentNames[1];
                    forwardTarget = fullTarget.Substring(componentNames[0].Length+1);
                }

                FENROBEX.Server.Common.SolsaVel.ISolsaVelBase processComponent;
                // A component that is missing when the request runs gets a "ComponentNotExist"
                // error item rather than an exception.
                if (!this._Site.Target._Components.TryGetComponentProxy(firstComponent, out processComponent))
                {
                    var error_ResponseItem = ResponseItem.MakeErrorResponseItem("ComponentNotExist", "Component does not exist", firstComponent, Context.RequestItem);
                    Context.Responses.Add(error_ResponseItem);
                    return;
                }

                //Forward Request
                FENROBEXRequest forwardRequest = new FENROBEXRequest();
                // The forwarded request carries the caller's credentials and client details, so
                // the component sees the same user and culture.
                forwardRequest.UserInfo.UserName = Context.Request.UserInfo.UserName;
                forwardRequest.UserInfo.Password = Context.Request.UserInfo.Password;
                forwardRequest.ClientInfo.SoftwareID = Context.Request.ClientInfo.SoftwareID;
                forwardRequest.ClientInfo.SoftwareVersion = Context.Request.ClientInfo.SoftwareVersion;
                forwardRequest.ClientInfo.Culture = Context.Request.ClientInfo.Culture;
                RequestItem forwardRequestItem = new RequestItem();
                forwardRequestItem.TargetComponents.Add(forwardTarget);
                // The forwarded request holds a single item, so its index is 0. The original index
                // is put back on the replies below.
                forwardRequestItem.RequestItemIndex = 0;
                forwardRequestItem.RequestItemTag = Context.RequestItem.RequestItemTag;
                forwardRequestItem.RequestData = Context.RequestItem.RequestData;
                forwardRequest.RequestItems.Add(forwardRequestItem);

                FENROBEXResponse forwardResponse;

                try
                {
                    // Every item the component returns is added, so one forwarded item can produce
                    // several responses.
                    forwardResponse = processComponent.FENROBEXRequest(forwardRequest);
                    foreach (var responseItem in forwardResponse.ResponseItems)
                    {
                        responseItem.RequestItemIndex = Context.RequestItem.RequestItemIndex;
                        Context.Responses.Add(responseItem);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while calling the component, including one thrown by its request
                    // handling, becomes a "ComunicationError" item carrying the exception message.
                    var error_ResponseItem = ResponseItem.MakeErrorResponseItem("ComunicationError", ex.Message, firstComponent, Context.RequestItem);
                    Context.Responses.Add(error_ResponseItem);
                }
            }
        }

        /// <summary>
        /// Picks a handler by the runtime type of the request data and stores the handler's result
        /// as the response data. Null or unsupported data throws to the caller.
        /// </summary>
        private void EvaluateRequest(RequestItem RequestItem, ResponseItem ResponseItem, RequestEvaluationContext Context)
        {
            if (RequestItem.RequestData == null)
            {
                throw new NullReferenceException("RequestData is null");
            }
            else if (RequestItem.RequestData is EventRequest)
            {
                EventRequest eventRequest = RequestItem.RequestData as EventRequest;

                EventComposer composer = new EventComposer(eventRequest, this._Site.Target.DAL, this._Logger, this._Site.Target);
                composer.CompileResponse();

                EventResponse eventResponse = new EventResponse();
                eventResponse.Events.AddRange(composer.Result);

                ResponseItem.ResponseData = eventResponse;
            }
            else if (RequestItem.RequestData is GetParametersRequest)
            {
                GetParametersRequest getParametersRequest = RequestItem.RequestData as GetParametersRequest;
                SiteGetParametersRequest getParametersRequest_Site = new SiteGetParametersRequest(Guid.Empty);

                // Parameter names are matched to SiteParameter names case-sensitively. Names that
                // match no member are dropped without an error, so they get no entry in the
                // response.
                foreach (string param in getParametersRequest.Parameters)
                {
                    if (Enum.IsDefined(typeof(SiteParameter), param))
                    {
                        SiteParameter param_Site = (SiteParameter)Enum.Parse(typeof(SiteParameter), param);
                        getParametersRequest_Site.AddParameter(param_Site);
                    }
                }

                // The generic request is converted into a site request with an empty id, so both
                // request forms are answered by the same GetParameters code.
                ResponseItem.ResponseData = ParametersRequestHandler.GetParameters(getParametersRequest_Site, this._Site);
            }
            else if (RequestItem.RequestData is SiteGetParametersRequest)
            {
                SiteGetParametersRequest getParametersRequest_Site = RequestItem.RequestData as SiteGetParametersRequest;
                ResponseItem.ResponseData = ParametersRequestHandler.GetParameters(getParametersRequest_Site, this._Site);
            }
            else if (RequestItem.RequestData is SiteSetParametersRequest)
            {
                SiteSetParametersRequest setParametersRequest_Site = RequestItem.RequestData as SiteSetParametersRequest;
                // The response echoes current values for every key sent, including keys that were
                // refused.
                ResponseItem.ResponseData = ParametersRequestHandler.SetParameters(setParametersRequest_Site, this._Site);
            }
            else if (RequestItem.RequestData is SiteOperationRequest)
            {
                SiteOperationRequest operationRequest_Site = RequestItem.RequestData as SiteOperationRequest;
                ResponseItem.ResponseData = OperationRequestHandler.DoOperation(operationRequest_Site, this._Site);
            }
            else
            {
                // Any other request data type is rejected by type name.
                throw new NotSupportedException("Request of type '" + RequestItem.RequestData.GetType().Name + "' is not supported");
            }
        }
    }
}
