// Written from its callers (SolsaVelRepository's component creation; the original file is not in the sources):
// a server, site or node could not be created; the communication or server error is the inner exception.
using System;

namespace FENROBEX.Client.Winform.Utils
{
    public class ComponentCreationFailedException : Exception
    {
        public ComponentCreationFailedException(Exception innerException)
            : base(innerException.Message, innerException)
        {
        }
    }
}
