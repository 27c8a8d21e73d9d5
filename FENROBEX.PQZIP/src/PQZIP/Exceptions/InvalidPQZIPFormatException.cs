using System;
using System.Security.Permissions;

namespace FENROBEX.PQZIP.Exceptions
{
    /// <summary>
    /// Represents exception that is thrown by PQZIPStreamReader
    /// when the PQZIP stream is in invalid format
    /// </summary>
    [Serializable]
    public class InvalidPQZIPFormatException : PQZIPStreamReaderException
    {
        #region CONSTRUCTORS

        /// <summary>
        /// Every constructor takes a message, so each throw has to describe the format problem.
        /// </summary>
        public InvalidPQZIPFormatException(string Message)
            : base(Message)
        {
        }

        public InvalidPQZIPFormatException(string Message, Exception Inner)
            : base(Message, Inner)
        {
        }

        #endregion CONSTRUCTORS
    }
}
