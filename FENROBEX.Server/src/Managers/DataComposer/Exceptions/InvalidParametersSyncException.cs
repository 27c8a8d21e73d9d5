/*
 * Exception type whose constructors pass the message and inner exception straight to Exception.
 * The constructor that takes only an inner exception supplies a fixed message text.
 */
using System;

namespace FENROBEX.Server.Managers.DataComposer.Exceptions {
    public class InvalidParametersSyncException : Exception {
        public InvalidParametersSyncException() { }

        public InvalidParametersSyncException(Exception prmInnerException)
            : base("InvalidParametersSyncFormat", prmInnerException) { }

        public InvalidParametersSyncException(string prmMessage)
            : base(prmMessage) { }

        public InvalidParametersSyncException(string prmMessage, Exception prmInnerException)
            : base(prmMessage, prmInnerException) { }
    }
}
