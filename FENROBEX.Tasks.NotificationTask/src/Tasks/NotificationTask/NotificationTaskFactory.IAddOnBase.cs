using System;

namespace FENROBEX.Tasks.NotificationTask
{
    /// <summary>
    /// The IAddOnBase members of the factory (written here: the part of the partial class that held them is
    /// missing); as in the other task factories, the factory serves no direct requests and has no status.
    /// </summary>
    public partial class NotificationTaskFactory
    {
        public string Status
        {
            get { throw new NotImplementedException(); }
        }

        public string Request(string request)
        {
            throw new NotImplementedException();
        }

        public byte[] Request(byte[] request)
        {
            throw new NotImplementedException();
        }
    }
}
