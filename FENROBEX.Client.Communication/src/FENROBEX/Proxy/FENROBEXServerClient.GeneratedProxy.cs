using FENROBEX.Data.RecordsContainer;
using System.CodeDom.Compiler;
using System.IO;
using System.ServiceModel;
using System.Threading.Tasks;

namespace FENROBEX.Client.Communication.FENROBEX.Proxy
{
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class FENROBEXServerClient : ClientBase<IPQSServer>, IPQSServer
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
            return this.Channel.IdentifyRequestXML();
        }

        public System.Threading.Tasks.Task<string> IdentifyRequestXMLAsync()
        {
            return this.Channel.IdentifyRequestXMLAsync();
        }

        public string RequestXML(string request)
        {
            return this.Channel.RequestXML(request);
        }

        public System.Threading.Tasks.Task<string> RequestXMLAsync(string request)
        {
            return this.Channel.RequestXMLAsync(request);
        }

        public Stream RequestBinary(Stream request)
        {
            return this.Channel.RequestBinary(request);
        }

        public Task<Stream> RequestBinaryAsync(Stream request)
        {
            return this.Channel.RequestBinaryAsync(request);
        }


        public string TaskRequestXML(string request)
        {
            return this.Channel.TaskRequestXML(request);
        }

        public System.Threading.Tasks.Task<string> TaskRequestXMLAsync(string request)
        {
            return this.Channel.TaskRequestXMLAsync(request);
        }

        public Stream TaskRequestBinary(Stream request)
        {
            return this.Channel.TaskRequestBinary(request);
        }

        public Task<Stream> TaskRequestBinaryAsync(Stream request)
        {
            return this.Channel.TaskRequestBinaryAsync(request);
        }
    }
}
