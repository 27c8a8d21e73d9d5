/*
 * Exception that carries a PQZStatus code, fixed at construction, along with optional URI and
 * SFTPFingerPrint values that callers may set afterwards.
 */
using System;
using FENROBEX.Data.Common;

namespace FENROBEX.Data.Exceptions
{
    public class ErrorException : Exception
    {
        private PQZStatus _error;

        public ErrorException(PQZStatus error, string message = "") : base(message)
        {
            _error = error;
        }

        public string URI { get; set; }
        public string SFTPFingerPrint { get; set; }

        public PQZStatus ErrorStatus
        {
            get { return _error; }
        }
    }
}
