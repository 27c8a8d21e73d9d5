/*
 * Signals a lookup of an unregistered request ID or tag.
 */
using System;

namespace FENROBEX.Server.Common.RequestManager
{
    public class RequestDoesNotExistException : Exception
    {
        public RequestDoesNotExistException() 
            : base()
        { }
    }
}
