using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.ServiceModel;
using System.ServiceModel.Description;
using FENROBEX.Client.Communication.FENROBEX.Proxy;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.CommonUI.Data;

namespace FENROBEX.Client.Communication.FENROBEX.Proxy {
    [DebuggerStepThroughAttribute()]
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [SuppressMessageAttribute("Microsoft.Usage", "CA1811:AvoidUncalledPrivateCode")]
    public class ListenOnChangesClient : DuplexClientBase<IListenOnChanges>, IListenOnChanges {
        
        public ListenOnChangesClient(InstanceContext callbackInstance) : 
                base(callbackInstance) {
        }
        
        public ListenOnChangesClient(InstanceContext callbackInstance, string endpointConfigurationName) : 
                base(callbackInstance, endpointConfigurationName) {
        }
        
        public ListenOnChangesClient(InstanceContext callbackInstance, string endpointConfigurationName, string remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }
        
        public ListenOnChangesClient(InstanceContext callbackInstance, string endpointConfigurationName, EndpointAddress remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }
        
        public ListenOnChangesClient(InstanceContext callbackInstance, System.ServiceModel.Channels.Binding binding, EndpointAddress remoteAddress) : 
                base(callbackInstance, binding, remoteAddress) {
        }


        public byte[] PushChanges(byte[] request) {
            return base.Channel.PushChanges(request);
        }


        public System.Threading.Tasks.Task<byte[]> PushChangesAsync(byte[] request) {
            return base.Channel.PushChangesAsync(request);
        }

        public byte[] SubscribeToChanges(byte[] request) {
            return base.Channel.SubscribeToChanges(request);
        }

        public System.Threading.Tasks.Task<byte[]> SubscribeToChangesAsync(byte[] request) {
            return base.Channel.SubscribeToChangesAsync(request);
        }

        public byte[] UnsSubscribeToChanges(byte[] request) {
            return base.Channel.UnsSubscribeToChanges(request);
        }

        public System.Threading.Tasks.Task<byte[]> UnsSubscribeToChangesAsync(byte[] request) {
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
