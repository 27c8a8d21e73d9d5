using System.ServiceModel;
using System.ServiceModel.Description;

namespace FENROBEX.Client.Infrastructers.Communication
{
    /// <summary>
    /// Splash communication
    /// </summary>
    [ServiceContract]
    public interface ISplashCommunication
    {
        /// <summary>
        /// Send message
        /// </summary>
        /// <param name="message"></param>
        [OperationContract(IsOneWay = true)]
        void SendMessage(string message);
    }
}
