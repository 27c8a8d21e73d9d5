using System.Threading.Tasks;
using FENROBEX.Server.FENROBEXProxy;

namespace FENROBEX.Server.FENROBEXProxy
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class FENROBEXServerClient : System.ServiceModel.ClientBase<FENROBEX.Server.FENROBEXProxy.IPQSServer>, FENROBEX.Server.FENROBEXProxy.IPQSServer
    {
        
        public FENROBEXServerClient()
        {
        }
        
        public FENROBEXServerClient(string endpointConfigurationName) : 
                base(endpointConfigurationName)
        {
        }
        
        public FENROBEXServerClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }
        
        public FENROBEXServerClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }
        
        public FENROBEXServerClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress)
        {
        }
        
        public string IdentifyRequestXML()
        {
            return base.Channel.IdentifyRequestXML();
        }
        
        public System.Threading.Tasks.Task<string> IdentifyRequestXMLAsync()
        {
            return base.Channel.IdentifyRequestXMLAsync();
        }
        
        public string RequestXML(string request)
        {
            return base.Channel.RequestXML(request);
        }
        
        public System.Threading.Tasks.Task<string> RequestXMLAsync(string request)
        {
            return base.Channel.RequestXMLAsync(request);
        }
        
        public System.IO.Stream RequestBinary(System.IO.Stream request)
        {
            return base.Channel.RequestBinary(request);
        }
        
        public System.Threading.Tasks.Task<System.IO.Stream> RequestBinaryAsync(System.IO.Stream request)
        {
            return base.Channel.RequestBinaryAsync(request);
        }
        
        public string TaskRequestXML(string request)
        {
            return base.Channel.TaskRequestXML(request);
        }
        
        public System.Threading.Tasks.Task<string> TaskRequestXMLAsync(string request)
        {
            return base.Channel.TaskRequestXMLAsync(request);
        }
        
        public System.IO.Stream TaskRequestBinary(System.IO.Stream request)
        {
            return base.Channel.TaskRequestBinary(request);
        }
        
        public System.Threading.Tasks.Task<System.IO.Stream> TaskRequestBinaryAsync(System.IO.Stream request)
        {
            return base.Channel.TaskRequestBinaryAsync(request);
        }
    }
}
