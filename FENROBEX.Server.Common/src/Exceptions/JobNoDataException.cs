/*
 * Exception type that only forwards a message, and optionally an inner cause, to the base
 * Exception constructors.
 */
using System;
namespace FENROBEX.Server.Common.Exceptions
{
    public class JobNoDataException : Exception
    {
        #region Public Constructors
        public JobNoDataException(string Message, Exception ex): base(Message, ex)
        {
               
        }

        public JobNoDataException(string Message): base(Message)
        {
        }
        #endregion

    }
}
