using System;

namespace FENROBEX.AddOn.HostView.Gateway
{
    /// <summary>
    /// IDisposable is already inherited through IAddOnBase. No IOperationStatus is declared in this
    /// namespace, so these methods return the parent HostView type with StatusCode values such as
    /// DeviceIsDisconnected and CertificateError. The lifecycle runs Open, then OpenConnection for
    /// each device. The connectionID returned there is the key for RequestDevice,
    /// RequestDeviceAsync and CloseConnection. Asynchronous replies do not come back from
    /// RequestDeviceAsync. They arrive through the callbacks registered in OpenConnection. The xml
    /// and binary callbacks take two Guids, while the burst callbacks take one. The caller chooses
    /// requestID, so it must keep that value to match a reply to its request. Each reply carries a
    /// status and an Exception, so a failure can surface in the callback rather than in the
    /// returned status.
    /// </summary>
    public interface IGateway:IDisposable,IAddOnBase
    {
        /// <summary>
        /// Open async connection between the gateway to the host
        /// </summary>
        /// <returns></returns>
        IOperationStatus Open();

        /// <summary>
        /// Close sync connection between the gateway to the host
        /// </summary>
        /// <returns></returns>
        IOperationStatus Close();

        /// <summary>
        /// suspend the work of the gateway
        /// </summary>
        /// <returns></returns>
        IOperationStatus Suspend();

        /// <summary>
        /// resume the communication
        /// </summary>
        /// <returns></returns>
        IOperationStatus Resume();

        /// <summary>
        /// Open a communication with a device identified by its ID
        /// </summary>
        /// <param name="componentID"></param>
        /// <param name="xmlCallback"></param>
        /// <param name="binaryCallback"></param>
        /// <param name="xmlBurstCallback"></param>
        /// <param name="binaryBurstCallback"></param>
        /// <param name="connectionID"></param>
        /// <returns></returns>
        IOperationStatus OpenConnection(Guid componentID, Action<Guid, Guid, string, IOperationStatus, Exception> xmlCallback, Action<Guid, Guid, byte[], IOperationStatus, Exception> binaryCallback, Action<Guid, string, IOperationStatus, Exception> xmlBurstCallback, Action<Guid, byte[], IOperationStatus, Exception> binaryBurstCallback, out Guid connectionID);

        /// <summary>
        /// Close a connection between a gateway and a device
        /// </summary>
        /// <param name="connectionID"></param>
        /// <returns></returns>
        IOperationStatus CloseConnection(Guid connectionID);
        
        /// <summary>
        /// Request a binary asynchronously from a device
        /// </summary>
        /// <param name="ConnectionID"></param>
        /// <param name="requestID"></param>
        /// <param name="request"></param>
        /// <returns></returns>
        IOperationStatus RequestDeviceAsync(Guid ConnectionID, Guid requestID, byte[] request);

        /// <summary>
        /// Request an xml asynchronously from a device
        /// </summary>
        /// <param name="ConnectionID"></param>
        /// <param name="requestID"></param>
        /// <param name="request"></param>
        /// <returns></returns>
        IOperationStatus RequestDeviceAsync(Guid ConnectionID, Guid requestID, string request);
        
        /// <summary>
        /// Request an xml synchronously from a device 
        /// </summary>
        /// <param name="ConnectionID"></param>
        /// <param name="requestID"></param>
        /// <param name="request"></param>
        /// <param name="response"></param>
        /// <returns></returns>
        IOperationStatus RequestDevice(Guid ConnectionID, Guid requestID, string request, out string response);

        /// <summary>
        /// Request a binary synchronously from a device
        /// </summary>
        /// <param name="ConnectionID"></param>
        /// <param name="requestID"></param>
        /// <param name="request"></param>
        /// <param name="response"></param>
        /// <returns></returns>
        IOperationStatus RequestDevice(Guid ConnectionID, Guid requestID, byte[] request, out byte[] response);
    }
}
