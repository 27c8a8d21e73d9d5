/*
 * Declares an exception type with no members of its own; each constructor passes its arguments to
 * the matching base Exception constructor.
 */
using System;

namespace FENROBEX.Server.Common.Exceptions
{
    public class OlderComponentException : Exception
    {
        public OlderComponentException() : base()
        { }

        public OlderComponentException(string msg) : base(msg)
        { }

        /// <summary>
        /// Keeps the causing exception as InnerException, so its details stay reachable from this
        /// one.
        /// </summary>
        public OlderComponentException(string msg, Exception innerException) : base(msg, innerException)
        { }

    }
}
