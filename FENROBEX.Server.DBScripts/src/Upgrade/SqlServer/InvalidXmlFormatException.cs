/*
 * Exception subclass with four constructors that pass their message and inner exception to the
 * base Exception and add no state of their own.
 */
using System;

namespace FENROBEX.Server.DBScripts.Upgrade.SqlServer
{
    public class InvalidXmlFormatException : Exception
    {
        public InvalidXmlFormatException()
        {
        }

        /// <summary>
        /// Wraps a caught exception under the fixed message "InvalidXmlFormat", so callers need
        /// supply no text.
        /// </summary>
        public InvalidXmlFormatException(Exception prmInnerException)
            : base("InvalidXmlFormat", prmInnerException)
        {
        }

        public InvalidXmlFormatException(string prmMessage)
            : base(prmMessage)
        {
        }

        public InvalidXmlFormatException(string prmMessage, Exception prmInnerException)
            : base(prmMessage, prmInnerException)
        {
        }
    }
}
