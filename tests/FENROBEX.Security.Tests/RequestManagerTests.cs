using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Logger;
using FENROBEX.Server.Common.RequestManager;
using FENROBEX.Server.Common.RequestResponse.Common;
using FENROBEX.Server.Common.RequestResponse.FENROBEXRequestGroup;
using FENROBEX.Server.Common.RequestResponse.FENROBEXResponseGroup;
using Xunit;

namespace FENROBEX.Security.Tests
{
    public class RequestManagerTests
    {
        /// <summary>A component's request manager: one context per target, answered by its handler.</summary>
        class ComponentRequestManager : RequestManager
        {
            public readonly List<string> Handled = new List<string>();
            public FENROBEXRequest TrackedDuringHandling;

            public ComponentRequestManager() : base("ELSSRVR01", SolsaVelLog.GetDummyLogInstance()) { }

            protected override List<RequestEvaluationContext> CreateEvaluationContext(FENROBEXRequest Request)
            {
                return Request.RequestItems.SelectMany(item => item.TargetComponents
                    .Select(target => new RequestEvaluationContext(Request, item, target))).ToList();
            }

            protected override void OnEvaluateRequest(RequestEvaluationContext Context)
            {
                if (Context.TargetComponentFullPath == "BROKEN")
                    throw new InvalidOperationException("component is down");
                TrackedDuringHandling = GetRequest(Context.Request.ID);
                lock (Handled) Handled.Add(Context.TargetComponentFullPath);
                Context.Responses.Add(Context.NewResponseItem(Context.TargetComponentFullPath));
            }
        }

        static FENROBEXRequest Request(string tag, params string[] targets)
        {
            var request = new FENROBEXRequest { RequestTag = tag };
            var item = new RequestItem { RequestItemIndex = 4, RequestItemTag = "item" };
            item.TargetComponents.AddRange(targets);
            request.RequestItems.Add(item);
            return request;
        }

        [Fact]
        public void ARequestReachesTheHandlerOfEachTargetAndTheAnswersAreMergedInOrder()
        {
            var manager = new ComponentRequestManager();
            var request = Request("graph-1", "NODE1", "NODE2");

            FENROBEXResponse response = manager.HandleRequest(request);

            Assert.Equal(new[] { "NODE1", "NODE2" }, manager.Handled.OrderBy(t => t));
            Assert.Same(request, manager.TrackedDuringHandling);
            Assert.Null(manager.GetRequest("graph-1"));
            Assert.Null(manager.GetRequest(request.ID));
            Assert.Equal(request.ID, response.RequestID);
            Assert.Equal(new[] { "NODE1", "NODE2" }, response.ResponseItems.Select(r => r.Component));
            Assert.All(response.ResponseItems, r => Assert.Equal(4, r.RequestItemIndex));
        }

        [Fact]
        public void AFailingHandlerBecomesAnErrorItemAndARequestWithoutItemsIsAnswered()
        {
            var manager = new ComponentRequestManager();

            var response = manager.HandleRequest(Request(null, "BROKEN", "NODE1"));
            var error = Assert.IsType<ErrorResponse>(response.ResponseItems[0].ResponseData);
            Assert.Equal("Exception", error.ErrorType);
            Assert.Equal("component is down", error.ErrorMessage);
            Assert.Equal("NODE1", response.ResponseItems[1].Component);

            var empty = manager.HandleRequest(new FENROBEXRequest());
            Assert.Equal("NoRequestItemsSpecified", ((ErrorResponse)empty.ResponseItems.Single().ResponseData).ErrorType);
        }
    }
}
