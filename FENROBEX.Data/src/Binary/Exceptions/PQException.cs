/*
 * Defines exceptions that share an abstract base deriving from Exception, so callers can catch
 * both subtypes through that one base type. One subtype records a stream position taken with the
 * message. The other carries two settable strings that no constructor fills, so they stay null
 * unless the thrower assigns them.
 */
using System;

namespace FENROBEX.Data.Binary.Exceptions
{
    public abstract class PQZException : Exception
    {
        public PQZException() : base() { }

        public PQZException(string Message)
            : base(Message)
        { }

        public PQZException(string Message, Exception Inner)
            : base(Message, Inner)
        { }
    }

    public class PQZInvalidFormatException : PQZException
    {
        /// <summary>
        /// Set only by the constructors, to whatever position the thrower passes in. Nothing here
        /// checks it against an actual stream.
        /// </summary>
        public long StreamPosition { get; private set; }

        public PQZInvalidFormatException(string Message, long Position)
            : base(Message)
        {
            StreamPosition = Position;
        }

        public PQZInvalidFormatException(string Message, Exception Inner, long Position)
            : base(Message, Inner)
        {
            StreamPosition = Position;
        }
    }

    public class PQZInvalidDataException : PQZException
    {
        public string StreamData { get; set; }
        
        public string DataLimitation { get; set; }

        public PQZInvalidDataException(string Message)
            : base(Message)
        { }

        public PQZInvalidDataException(string Message, Exception Inner)
            : base(Message, Inner)
        { }
    }
}
