/*
 * Service contract for identify, XML and binary requests; the first three map to REST routes:
 * identify by GET, xml and bin by POST.
 */
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Threading.Tasks;

namespace FENROBEX.Server.Service
{
    [ServiceContract]
    public interface IPQSServer
    {
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "identify")]
        string IdentifyRequestXML();

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "xml")]
        string RequestXML(string request);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "bin")]
        Stream RequestBinary(Stream request);

        /// <summary>
        /// The Name makes this a separate operation, TaskRequestXML, instead of the async form of
        /// RequestXML.
        /// </summary>
        [OperationContract(Name = "TaskRequestXML")]
        Task<string> RequestXMLAsync(string request);

        [OperationContract(Name = "TaskRequestBinary")]
        Task<Stream> RequestBinaryAsync(Stream request);
    }
}
