/*
 * Service behavior that, when the host applies dispatch behaviors, attaches a separate
 * RemoveHeaderMessageInspector to the dispatch runtime of every endpoint on every channel
 * dispatcher. Each reply then passes through BeforeSendReply and gets an empty Server header when
 * a web operation context exists. Its other members do nothing.
 */
using System.Collections.ObjectModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace FENROBEX.Server.Service.Security
{
    internal class AddDispatcherBahivior : IServiceBehavior
    {

        public void AddBindingParameters(ServiceDescription serviceDescription, System.ServiceModel.ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, System.ServiceModel.ServiceHostBase serviceHostBase)
        {
            foreach (ChannelDispatcher channelDispatcher in serviceHostBase.ChannelDispatchers)
            {
                foreach (EndpointDispatcher ej in channelDispatcher.Endpoints)
                {
                    // Each endpoint gets its own inspector instance, appended after any inspectors
                    // already on that runtime.
                    ej.DispatchRuntime.MessageInspectors.Add(new RemoveHeaderMessageInspector());
                }
            }
        }

        public void Validate(ServiceDescription serviceDescription, System.ServiceModel.ServiceHostBase serviceHostBase)
        {

        }
    }
}
