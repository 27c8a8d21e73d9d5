using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Web;

namespace FENROBEX.Server.Service
{
    /// <summary>
    /// Class designed to remove the Server Header
    /// we need this way because the other options causes that the
    /// response header retains server name.
    /// </summary>
    public class RemoveHeaderMessageInspector : IDispatchMessageInspector, IClientMessageInspector
    {

        public RemoveHeaderMessageInspector()
        {
        }

        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
           
        }

        /// <summary>
        /// Returns null because BeforeSendReply needs no correlation state from the request.
        /// </summary>
        public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
        {
            return null;
        }

        /// <summary>
        /// Runs just before a service reply is written. WebOperationContext.Current is null outside
        /// a web operation, so the header is only set when one exists.
        /// </summary>
        public void BeforeSendReply(ref Message reply, object correlationState)
        {
            WebOperationContext ctx = WebOperationContext.Current;
            if (ctx != null)
            {
                //Adding an empty header to replace the Server microsoft-httpapi httpapi header
                ctx.OutgoingResponse.Headers.Add("Server", string.Empty);
            }
        }

        /// <summary>
        /// Client-side path applying the same empty Server header. Returning null gives
        /// AfterReceiveReply no correlation state.
        /// </summary>
        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            WebOperationContext ctx = WebOperationContext.Current;
            if (ctx != null)
            {
                //Adding an empty header to replace the Server microsoft-httpapi httpapi header
                ctx.OutgoingResponse.Headers.Add("Server", string.Empty);
            }
            return null;
        }
    }
}
