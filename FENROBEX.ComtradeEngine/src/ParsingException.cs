/*
 * Exception type that marks COMTRADE parsing failures, with the standard constructor set plus
 * format-string overloads.
 */
using System;
using System.Runtime.Serialization;

namespace FENROBEX.ComtradeEngine
{
    // This code is used to Convert from COMTRADE AND PQZ chunk
    [Serializable]
    public class ParsingException : Exception
    {
        public ParsingException() { }
        public ParsingException(string message) : base(message) { }
        /// <summary>
        /// Builds the message with string.Format, so a format string that does not match args
        /// throws FormatException instead of creating this exception.
        /// </summary>
        public ParsingException(string format, params object[] args) : base(string.Format(format, args)) { }
        public ParsingException(string message, Exception innerException) : base(message, innerException) { }
        public ParsingException(string format, Exception innerException, params object[] args) : base(string.Format(format, args), innerException) { }
        /// <summary>
        /// Deserialization constructor that goes with [Serializable].
        /// </summary>
        protected ParsingException(
            SerializationInfo info,
            StreamingContext context) : base(info, context) { }
    }
}
