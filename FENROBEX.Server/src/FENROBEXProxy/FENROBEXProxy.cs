namespace FENROBEX.Server.FENROBEXProxy {


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="FENROBEXProxy.IListenOnChanges", CallbackContract=typeof(IListenOnChangesCallback), SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IListenOnChanges {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IListenOnChanges/PushChanges", ReplyAction="http://tempuri.org/IListenOnChanges/PushChangesResponse")]
        byte[] PushChanges(byte[] request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IListenOnChanges/PushChanges", ReplyAction="http://tempuri.org/IListenOnChanges/PushChangesResponse")]
        System.Threading.Tasks.Task<byte[]> PushChangesAsync(byte[] request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IListenOnChanges/SubscribeToChanges", ReplyAction="http://tempuri.org/IListenOnChanges/SubscribeToChangesResponse")]
        byte[] SubscribeToChanges(byte[] request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IListenOnChanges/SubscribeToChanges", ReplyAction="http://tempuri.org/IListenOnChanges/SubscribeToChangesResponse")]
        System.Threading.Tasks.Task<byte[]> SubscribeToChangesAsync(byte[] request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IListenOnChanges/UnsSubscribeToChanges", ReplyAction="http://tempuri.org/IListenOnChanges/UnsSubscribeToChangesResponse")]
        byte[] UnsSubscribeToChanges(byte[] request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IListenOnChanges/UnsSubscribeToChanges", ReplyAction="http://tempuri.org/IListenOnChanges/UnsSubscribeToChangesResponse")]
        System.Threading.Tasks.Task<byte[]> UnsSubscribeToChangesAsync(byte[] request);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IListenOnChanges/Ping")]
        void Ping();
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IListenOnChanges/Ping")]
        System.Threading.Tasks.Task PingAsync();
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IListenOnChangesCallback {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IListenOnChanges/NotifyBinary", ReplyAction="http://tempuri.org/IListenOnChanges/NotifyBinaryResponse")]
        byte[] NotifyBinary(byte[] response);
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="FENROBEXProxy.IPQSServer")]
    public interface IPQSServer {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPQSServer/IdentifyRequestXML", ReplyAction="http://tempuri.org/IPQSServer/IdentifyRequestXMLResponse")]
        string IdentifyRequestXML();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPQSServer/IdentifyRequestXML", ReplyAction="http://tempuri.org/IPQSServer/IdentifyRequestXMLResponse")]
        System.Threading.Tasks.Task<string> IdentifyRequestXMLAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPQSServer/RequestXML", ReplyAction="http://tempuri.org/IPQSServer/RequestXMLResponse")]
        string RequestXML(string request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPQSServer/RequestXML", ReplyAction="http://tempuri.org/IPQSServer/RequestXMLResponse")]
        System.Threading.Tasks.Task<string> RequestXMLAsync(string request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPQSServer/RequestBinary", ReplyAction="http://tempuri.org/IPQSServer/RequestBinaryResponse")]
        System.IO.Stream RequestBinary(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPQSServer/RequestBinary", ReplyAction="http://tempuri.org/IPQSServer/RequestBinaryResponse")]
        System.Threading.Tasks.Task<System.IO.Stream> RequestBinaryAsync(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPQSServer/TaskRequestXML", ReplyAction="http://tempuri.org/IPQSServer/TaskRequestXMLResponse")]
        string TaskRequestXML(string request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPQSServer/TaskRequestXML", ReplyAction="http://tempuri.org/IPQSServer/TaskRequestXMLResponse")]
        System.Threading.Tasks.Task<string> TaskRequestXMLAsync(string request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPQSServer/TaskRequestBinary", ReplyAction="http://tempuri.org/IPQSServer/TaskRequestBinaryResponse")]
        System.IO.Stream TaskRequestBinary(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPQSServer/TaskRequestBinary", ReplyAction="http://tempuri.org/IPQSServer/TaskRequestBinaryResponse")]
        System.Threading.Tasks.Task<System.IO.Stream> TaskRequestBinaryAsync(System.IO.Stream request);
    }
}
