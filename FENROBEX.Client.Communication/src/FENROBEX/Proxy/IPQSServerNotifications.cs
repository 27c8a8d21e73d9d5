using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.ServiceModel;
using System.Threading.Tasks;


namespace FENROBEX.Client.Communication.FENROBEX.Proxy
{
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [ServiceContract(CallbackContract = typeof(IListenOnChangesCallback), ConfigurationName = "FENROBEX.Proxy.IListenOnChanges", SessionMode = SessionMode.Required)]
    public interface IListenOnChanges
    {
        [OperationContract(Action = "http://tempuri.org/IListenOnChanges/PushChanges", ReplyAction = "http://tempuri.org/IListenOnChanges/PushChangesResponse")]
        byte[] PushChanges(byte[] request);

        [OperationContract(Action = "http://tempuri.org/IListenOnChanges/PushChanges", ReplyAction = "http://tempuri.org/IListenOnChanges/PushChangesResponse")]
        Task<byte[]> PushChangesAsync(byte[] request);

        [OperationContract(Action = "http://tempuri.org/IListenOnChanges/SubscribeToChanges", ReplyAction = "http://tempuri.org/IListenOnChanges/SubscribeToChangesResponse")]
        byte[] SubscribeToChanges(byte[] request);

        [OperationContract(Action = "http://tempuri.org/IListenOnChanges/SubscribeToChanges", ReplyAction = "http://tempuri.org/IListenOnChanges/SubscribeToChangesResponse")]
        Task<byte[]> SubscribeToChangesAsync(byte[] request);

        [OperationContract(Action = "http://tempuri.org/IListenOnChanges/UnsSubscribeToChanges", ReplyAction = "http://tempuri.org/IListenOnChanges/UnsSubscribeToChangesResponse")]
        byte[] UnsSubscribeToChanges(byte[] request);

        [OperationContract(Action = "http://tempuri.org/IListenOnChanges/UnsSubscribeToChanges", ReplyAction = "http://tempuri.org/IListenOnChanges/UnsSubscribeToChangesResponse")]
        Task<byte[]> UnsSubscribeToChangesAsync(byte[] request);

        [OperationContract(IsOneWay = true, Action = "http://tempuri.org/IListenOnChanges/Ping")]
        void Ping();

        [OperationContract(IsOneWay = true, Action = "http://tempuri.org/IListenOnChanges/Ping")]
        Task PingAsync();
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IListenOnChangesCallback
    {
        [OperationContract(Action = "http://tempuri.org/IListenOnChanges/NotifyBinary", ReplyAction = "http://tempuri.org/IListenOnChanges/NotifyBinaryResponse")]
        byte[] NotifyBinary(byte[] response);
    }
}
