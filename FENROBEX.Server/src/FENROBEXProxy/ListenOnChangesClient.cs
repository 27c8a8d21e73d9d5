using System.Threading.Tasks;
using FENROBEX.Server.FENROBEXProxy;

namespace FENROBEX.Server.FENROBEXProxy
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ListenOnChangesClient : System.ServiceModel.DuplexClientBase<FENROBEX.Server.FENROBEXProxy.IListenOnChanges>, FENROBEX.Server.FENROBEXProxy.IListenOnChanges
    {
        
        public ListenOnChangesClient(System.ServiceModel.InstanceContext callbackInstance) : 
                base(callbackInstance)
        {
        }
        
        public ListenOnChangesClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName) : 
                base(callbackInstance, endpointConfigurationName)
        {
        }
        
        public ListenOnChangesClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, string remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress)
        {
        }
        
        public ListenOnChangesClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress)
        {
        }
        
        public ListenOnChangesClient(System.ServiceModel.InstanceContext callbackInstance, System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, binding, remoteAddress)
        {
        }
        
        public byte[] PushChanges(byte[] request)
        {
            return base.Channel.PushChanges(request);
        }
        
        public System.Threading.Tasks.Task<byte[]> PushChangesAsync(byte[] request)
        {
            return base.Channel.PushChangesAsync(request);
        }
        
        public byte[] SubscribeToChanges(byte[] request)
        {
            return base.Channel.SubscribeToChanges(request);
        }
        
        public System.Threading.Tasks.Task<byte[]> SubscribeToChangesAsync(byte[] request)
        {
            return base.Channel.SubscribeToChangesAsync(request);
        }
        
        public byte[] UnsSubscribeToChanges(byte[] request)
        {
            return base.Channel.UnsSubscribeToChanges(request);
        }
        
        public System.Threading.Tasks.Task<byte[]> UnsSubscribeToChangesAsync(byte[] request)
        {
            return base.Channel.UnsSubscribeToChangesAsync(request);
        }
        
        public void Ping()
        {
            base.Channel.Ping();
        }
        
        public System.Threading.Tasks.Task PingAsync()
        {
            return base.Channel.PingAsync();
        }
    }
}
