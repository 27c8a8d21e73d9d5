/*
 * Exception type for parsing failures. Its constructors pass through to Exception, and two of them
 * first build the message with string.Format.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace FENROBEX.PQDIFEngine
{
    [Serializable]
    public class ParsingException : Exception
    {

        public ParsingException() : base()
        {
        }

        public ParsingException(string message)  : base(message)
        {
        }

        /// <summary>
        /// The message is formatted before the base constructor runs. A format string whose
        /// placeholders outnumber args therefore throws FormatException instead of creating this
        /// exception.
        /// </summary>
        public ParsingException(string format, params object[] args)  : base(string.Format(format, args))
        {
        }

        public ParsingException(string message, Exception innerException)  : base(message, innerException)
        {
        }

        public ParsingException(string format, Exception innerException, params object[] args)  : base(string.Format(format, args), innerException)
        {
        }

        /// <summary>
        /// Deserialization constructor that pairs with the Serializable attribute.
        /// </summary>
        protected ParsingException(SerializationInfo info, StreamingContext context)  : base(info, context)
        {
        }

    }
}
