/*
 * A WCF service object that passes each incoming splash message to one injected receiver and
 * discards any exception the receiver throws. The attribute makes one instance serve all calls,
 * possibly concurrently and off the UI thread, so the receiver must marshal its own updates.
 */
using FENROBEX.Client.Infrastructers.Communication;
using System;
using System.ServiceModel;


namespace FENROBEX.Client.Splash.Communication
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false, AddressFilterMode = AddressFilterMode.Any)]
    public class MessageServer : ISplashCommunication
    {
        private IMessageReciever _reciever;

        public MessageServer(IMessageReciever reciever)
        {
            this._reciever = reciever;
        }

        public void SendMessage(string message)
        {
            try
            {
                this._reciever.WriteMessage(message);
            }
            catch (Exception)
            {
            }
        }
    }
}
