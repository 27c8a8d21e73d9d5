using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.ServiceModel;
using System.ServiceModel.Description;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.CommonUI.Data;

namespace FENROBEX.Client.Communication.FENROBEX.LicenseProxy {
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [ServiceContractAttribute(ConfigurationName="FENROBEX.LicenseProxy.IPQSLicenseServer")]
    public interface IPQSLicenseServer
    {
        
        [OperationContractAttribute(Action="http://tempuri.org/IPQSLicenseServer/RequestXML", ReplyAction="http://tempuri.org/IPQSLicenseServer/RequestXMLResponse")]
        string RequestXML(string request);
        
        [OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IPQSLicenseServer/RequestXML", ReplyAction="http://tempuri.org/IPQSLicenseServer/RequestXMLResponse")]
        System.IAsyncResult BeginRequestXML(string request, System.AsyncCallback callback, object asyncState);
        
        string EndRequestXML(System.IAsyncResult result);
        
        [OperationContractAttribute(Action="http://tempuri.org/IPQSLicenseServer/RequestBinary", ReplyAction="http://tempuri.org/IPQSLicenseServer/RequestBinaryResponse")]
        byte[] RequestBinary(byte[] request);
        
        [OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IPQSLicenseServer/RequestBinary", ReplyAction="http://tempuri.org/IPQSLicenseServer/RequestBinaryResponse")]
        System.IAsyncResult BeginRequestBinary(byte[] request, System.AsyncCallback callback, object asyncState);
        
        byte[] EndRequestBinary(System.IAsyncResult result);
    }
}
