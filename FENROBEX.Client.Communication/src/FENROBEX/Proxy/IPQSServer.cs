using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.ServiceModel;
using System.ServiceModel.Description;
using FENROBEX.Client.Communication.FENROBEX.Proxy;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.CommonUI.Data;
using System.IO;
using System.Threading.Tasks;

namespace FENROBEX.Client.Communication.FENROBEX.Proxy {
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [ServiceContractAttribute(ConfigurationName="FENROBEX.Proxy.IPQSServer")]
    public interface IPQSServer
    {
        [OperationContractAttribute(Action="http://tempuri.org/IPQSServer/IdentifyRequestXML", ReplyAction="http://tempuri.org/IPQSServer/IdentifyRequestXMLResponse")]
        string IdentifyRequestXML();
        
        [OperationContractAttribute(Action="http://tempuri.org/IPQSServer/IdentifyRequestXML", ReplyAction="http://tempuri.org/IPQSServer/IdentifyRequestXMLResponse")]
        System.Threading.Tasks.Task<string> IdentifyRequestXMLAsync();

        [OperationContractAttribute(Action="http://tempuri.org/IPQSServer/RequestXML", ReplyAction="http://tempuri.org/IPQSServer/RequestXMLResponse")]
        string RequestXML(string request);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPQSServer/RequestXML", ReplyAction="http://tempuri.org/IPQSServer/RequestXMLResponse")]
        System.Threading.Tasks.Task<string> RequestXMLAsync(string request);

        [OperationContractAttribute(Action = "http://tempuri.org/IPQSServer/RequestBinary", ReplyAction = "http://tempuri.org/IPQSServer/RequestBinaryResponse")]
        Stream RequestBinary(Stream request);

        [OperationContractAttribute(Action = "http://tempuri.org/IPQSServer/RequestBinary", ReplyAction = "http://tempuri.org/IPQSServer/RequestBinaryResponse")]
        System.Threading.Tasks.Task<Stream> RequestBinaryAsync(Stream request);

        [OperationContractAttribute(Action="http://tempuri.org/IPQSServer/TaskRequestXML", ReplyAction="http://tempuri.org/IPQSServer/TaskRequestXMLResponse")]
        string TaskRequestXML(string request);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPQSServer/TaskRequestXML", ReplyAction="http://tempuri.org/IPQSServer/TaskRequestXMLResponse")]
        System.Threading.Tasks.Task<string> TaskRequestXMLAsync(string request);

        [OperationContractAttribute(Action = "http://tempuri.org/IPQSServer/TaskRequestBinary", ReplyAction = "http://tempuri.org/IPQSServer/TaskRequestBinaryResponse")]
        Stream TaskRequestBinary(Stream request);

        [OperationContractAttribute(Action = "http://tempuri.org/IPQSServer/TaskRequestBinary", ReplyAction = "http://tempuri.org/IPQSServer/TaskRequestBinaryResponse")]
        System.Threading.Tasks.Task<Stream> TaskRequestBinaryAsync(Stream request);
    }
}
