/*
 * Holds the state for evaluating one request item: the whole request, the item itself, the
 * component path it targets, and the response items produced for it. RequestManager.HandleRequest
 * passes each context to OnEvaluateRequest in parallel, then appends each context's Responses to
 * the master response. Each context owns its own response list, so concurrent evaluations of the
 * same request never add to a shared list.
 */
using System.Collections.Generic;
using System.Threading;

namespace FENROBEX.Server.Common.RequestManager
{
    using FENROBEX.Server.Common;
    using FENROBEX.Server.Common.RequestResponse.FENROBEXResponseGroup;
    using FENROBEX.Server.Common.RequestResponse.FENROBEXRequestGroup;

    public class RequestEvaluationContext
    {
        private FENROBEXRequest _Request;
        private string _TargetComponentFullPath;
        private RequestItem _RequestItem;
        private List<ResponseItem> _Responses;
        private Thread _ExecutingThread;

        public RequestEvaluationContext(FENROBEXRequest Request, RequestItem RequestItem, string TargetComponentFullPath)
        {
            _Request = Request;
            _RequestItem = RequestItem;
            _TargetComponentFullPath = TargetComponentFullPath;
            // Starts empty and is filled by OnEvaluateRequest or by RequestManager's error
            // handlers.
            _Responses = new List<ResponseItem>();
        }

        /// <summary>
        /// Stamps the item's index and tag and the global version on a new response, but does not
        /// add it to Responses; the caller must add it for it to reach the master response.
        /// </summary>
        public ResponseItem NewResponseItem(string Component)
        {
            ResponseItem NewResponseItem = new ResponseItem();
            NewResponseItem.Component = Component;
            NewResponseItem.ComponentVersion = FENROBEXGlobal.Version;
            NewResponseItem.RequestItemIndex = _RequestItem.RequestItemIndex;
            NewResponseItem.RequestItemTag = _RequestItem.RequestItemTag;

            return NewResponseItem;
        }

        public FENROBEXRequest Request
        {
            get
            {
                return _Request;
            }
        }

        public string TargetComponentFullPath
        {
            get
            {
                return _TargetComponentFullPath;
            }
        }

        public RequestItem RequestItem
        {
            get
            {
                return _RequestItem;
            }
        }

        public List<ResponseItem> Responses
        {
            get
            {
                return _Responses;
            }
        }

        /// <summary>
        /// Set by AsyncEvaluateRequestItem to the thread running the evaluation; the
        /// Parallel.ForEach path in HandleRequest does not set it.
        /// </summary>
        public Thread ExecutingThread
        {
            get
            {
                return _ExecutingThread;
            }
            set
            {
                _ExecutingThread = value;
            }
        }
    }
}
