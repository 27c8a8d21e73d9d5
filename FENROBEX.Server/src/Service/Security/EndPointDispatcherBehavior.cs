/*
 * Endpoint behavior that adds RemoveHeaderMessageInspector on both sides. A client runtime gets
 * one inspector, whose BeforeSendRequest blanks the Server header when a web operation context
 * exists. On the service side, every endpoint that shares this endpoint's channel dispatcher gets
 * one.
 */
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;


namespace FENROBEX.Server.Service.Security
{
    public class EndPointDispatcherBehavior : IEndpointBehavior
    {
        public void AddBindingParameters(ServiceEndpoint endpoint, System.ServiceModel.Channels.BindingParameterCollection bindingParameters)
        {
            
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, System.ServiceModel.Dispatcher.ClientRuntime clientRuntime)
        {
            RemoveHeaderMessageInspector inspector = new RemoveHeaderMessageInspector();
            clientRuntime.MessageInspectors.Add(inspector);
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, System.ServiceModel.Dispatcher.EndpointDispatcher endpointDispatcher)
        {
            ChannelDispatcher channelDispatcher = endpointDispatcher.ChannelDispatcher;
            // The null check skips an endpoint with no channel dispatcher; otherwise all sibling
            // endpoints are covered, so with two endpoints carrying this behavior on one channel
            // dispatcher, each receives two inspectors.
            if (channelDispatcher != null)
            {
                foreach (EndpointDispatcher ej in channelDispatcher.Endpoints)
                {
                    RemoveHeaderMessageInspector inspector = new RemoveHeaderMessageInspector();
                    ej.DispatchRuntime.MessageInspectors.Add(inspector);
                }
            }
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }
    }
}
