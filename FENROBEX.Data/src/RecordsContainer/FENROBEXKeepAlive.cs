/*
 * Holds a keep-alive request's timeout in milliseconds and its sender Guid. The constructor sets
 * both once, and other classes can only read them.
 */
using System;

namespace FENROBEX.Data.RecordsContainer
{
    public class FENROBEXKeepAlive:FENROBEXRequest
    {
        public int TimeOutInMilliseconds { get; private set; }
        public Guid SenderID { get; private set; }

        public FENROBEXKeepAlive(int timeOutInMillisec, Guid senderID)
        {
            TimeOutInMilliseconds = timeOutInMillisec;
            SenderID = senderID;
        }
    }
}
