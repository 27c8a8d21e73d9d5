using System;
using System.Collections.Generic;
using FENROBEX.Logger;
using FENROBEX.Server.Common.RequestManager;
using FENROBEX.Server.Common.RequestResponse;
using FENROBEX.Server.Common.RequestResponse.Manager;
using FENROBEX.Server.Common.RequestResponse.FENROBEXRequestGroup;
using FENROBEX.Server.Common.RequestResponse.FENROBEXResponseGroup;
using FENROBEX.Server.Common;
using FENROBEX.Manager.Requests.DataComposers;
using FENROBEX.Server.Common.RequestResponse.Common;
using FENROBEX.Server.Common.Manager;

namespace FENROBEX.Manager.Requests
{
    public class ManagerRequestManager : RequestManager
    {
        private const string MANAGER_NAME = "Manager";
        private FENROBEX.Server.Common.WeakReference<FENROBEXManager> _Manager;

        public ManagerRequestManager(FENROBEXManager Manager, SolsaVelLog Logger) :
            base(MANAGER_NAME, Logger) 
        {
            // A strong reference to the manager is implicitly converted to a weak one, so this
            // request manager does not keep the manager alive by itself.
            _Manager = Manager;
        }

        private FENROBEXManager Manager
        {
            // The weak reference is implicitly converted back to the manager here.
            get { return _Manager; }
        }



        /// <summary>
        /// Builds one evaluation context for each pair of request item and target component. An
        /// item with three targets yields three contexts.
        /// </summary>
        protected override List<RequestEvaluationContext> CreateEvaluationContext(FENROBEXRequest Request)
        {
            List<RequestEvaluationContext> evaluationContext = new List<RequestEvaluationContext>();//aca lo creo
            RequestEvaluationContext REC;

            foreach (RequestItem RI in Request.RequestItems)
            {//aca lo completo
                // Items without targets are sent to this manager by its own name. For an empty
                // list this step changes the caller's request item.
                if (RI.TargetComponents != null && RI.TargetComponents.Count == 0)//TargetComponents es una lista
                {
                    // A null TargetComponents is handled by the loop below instead.
                    RI.TargetComponents.Add(MANAGER_NAME);//si no pusieron a quien va lo manejo yo
                }
                //creo un context para cada componente targeted
                foreach (string strTargetComponentID in (IEnumerable<string>)RI.TargetComponents ?? new[] { MANAGER_NAME })
                {
                    REC = new RequestEvaluationContext(Request, RI, strTargetComponentID);
                    evaluationContext.Add(REC);//y lo agrego a la lista
                }
            }

            return evaluationContext;
        }

        protected override void OnEvaluateRequest(RequestEvaluationContext Context)
        {
            // Each context gets one response item tagged with this manager's name, added only
            // after evaluation completes. If evaluation throws, nothing is added for that context.
            ResponseItem ServerResponseItem = Context.NewResponseItem(MANAGER_NAME);

            EvaluateRequest(Context.RequestItem, ServerResponseItem, Context);

            Context.Responses.Add(ServerResponseItem);
        }

        private void EvaluateRequest(RequestItem RequestItem, ResponseItem ResponseItem, RequestEvaluationContext Context)
        {

            if (RequestItem.RequestData is ManagerGetParametersRequest)
            {
                // The as-cast assumes ManagerGetParametersRequest derives from
                // GetParametersRequest<string>. Otherwise this is null and the loop below throws.
                GetParametersRequest<string> Generic_ManagerGetParametersReq =
                    RequestItem.RequestData as GetParametersRequest<string>;

                ManagerGetParametersRequest ManagerGetParametersReq =
                    new ManagerGetParametersRequest(Guid.Empty);

                ManagerParameter converted;
                foreach (string paramater in Generic_ManagerGetParametersReq.Parameters)//tengo una lista de strings que queria de parametro
                {
                    // Names that are not defined in ManagerParameter are dropped silently, so the
                    // response covers only the recognised parameters. Enum.IsDefined is
                    // case-sensitive.
                    if (Enum.IsDefined(typeof(ManagerParameter), paramater))//chequeo que que me pidieron en el request sea una opcion valida
                    {
                        converted = (ManagerParameter)Enum.Parse(typeof(ManagerParameter), paramater);
                        //y lo convierto en un valor del enum para mandar la request no generica
                        ManagerGetParametersReq.AddParameter(converted);//los agrego a la request, para poder resolverla
                    }
                }

                ManagerGetParametersResponse ManagerParametersResponse = ParametersRequestHandler.GetParameters(ManagerGetParametersReq, Manager);
                //aca lo resuelvo
                ResponseItem.ResponseData = ManagerParametersResponse;
                //dentro de este ResponseItem va la respuesta
            }
            else
            {
                if (RequestItem.RequestData is ManagerOperationRequest)
                {
                    ManagerOperationRequest ManagerOpReq = RequestItem.RequestData as ManagerOperationRequest;
                    ManagerOperationResponse Manager_OpResponse =
                    OperationRequestHandler.DoOperation(ManagerOpReq, Manager);

                    ResponseItem.ResponseData = Manager_OpResponse;
                }
                else
                {
                    // Any other request data type ends the evaluation with an exception instead of
                    // an empty response. When RequestData is null, the GetType call here throws
                    // instead.
                    throw new NotSupportedException("Request of type '" + RequestItem.RequestData.GetType().Name + "' is not supported");
                }
            }
        }
    }
}
