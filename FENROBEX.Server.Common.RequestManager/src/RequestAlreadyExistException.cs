/*
 * Signals a duplicate request ID or tag when registering a request.
 */
using System;

namespace FENROBEX.Server.Common.RequestManager
{
    public class RequestAlreadyExistException : Exception
    {
        public RequestAlreadyExistException()
            : base()
        { }
    }
}
