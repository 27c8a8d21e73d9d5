/*
 * WCF contract that needs a session; it pushes changes, subscribes and unsubscribes as byte
 * arrays, sends a one-way Ping, and calls the client back through INotifyCallback.
 */
using System.ServiceModel;

namespace FENROBEX.Server.Service
{
    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(INotifyCallback))]
    public interface IListenOnChanges
    {
        [OperationContract]
        byte[] PushChanges(byte[] request);

        [OperationContract]
        byte[] SubscribeToChanges(byte[] request);

        [OperationContract]
        byte[] UnsSubscribeToChanges(byte[] request);

        [OperationContract(IsOneWay = true)]
        void Ping();
    }

    public interface INotifyCallback
    {
        /// <summary>
        /// IsOneWay is false, so the service waits for the client to send back a byte reply.
        /// </summary>
        [OperationContract(IsOneWay = false)]
        byte[] NotifyBinary(byte[] response);
    }
}
