/*
 * A plain Exception subclass with no message or data, so only its type carries meaning.
 */
using System;

namespace FENROBEX.Server.Common.RequestResponse
{
    public class RequestCancledException : Exception
    {
        public RequestCancledException()
            : base()
        {
        }
    }
}
