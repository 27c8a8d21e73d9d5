/*
 * Carries a PQZStatus as event data; the status is set once in the constructor and can only be
 * read afterwards through StatusMessage.
 */
using FENROBEX.Data.Common;
using System;

namespace FENROBEX.Mobile.Core
{
    public class StatusMsgEventArgs : EventArgs
    {
        private readonly PQZStatus _statusMessage;

        public StatusMsgEventArgs(PQZStatus statusMessage)
        {
            _statusMessage = statusMessage;
        }

        public PQZStatus StatusMessage
        {
            get { return _statusMessage; }
        }
    }
}
