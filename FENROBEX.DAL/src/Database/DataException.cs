/*
 * Defines a data-access exception hierarchy: a base DataException with a message and optional
 * inner exception, plus read and write subclasses whose only constructors also take an inner
 * exception.
 */
using System;

namespace FENROBEX.DAL.Database
{
    public class DataException : Exception
    {
        /// <summary>
        /// Passes null so InnerException stays unset when no underlying cause exists.
        /// </summary>
        public DataException(string Message) : base(Message, null) { }
        public DataException(string Message, Exception InnerException) : base(Message, InnerException) { }
    }

    public class ReadDataException : DataException
    {
        public ReadDataException(string prmMessage, Exception prmInnerException) : base(prmMessage, prmInnerException) { }
    }
    public class WriteDataException : DataException
    {
        public WriteDataException(string prmMessage, Exception prmInnerException) : base(prmMessage, prmInnerException) { }
    }
} // end DAL.Database
