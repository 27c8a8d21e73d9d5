using System;

namespace FENROBEX.Node.Common.Data.FromStorage
{
    /// <summary>
    /// The exception that is thrown when trying to get signal values when the signal does not exist
    /// </summary>
    public class SignalNotFoundExcpetion : Exception
    {
        public SignalNotFoundExcpetion()
            : base()
        {
        }

        /// <summary>
        /// The description becomes part of the message, so callers get the name of the missing
        /// parameter.
        /// </summary>
        public SignalNotFoundExcpetion(string signalDescription)
            : base(string.Format("Signal {0} was not found", signalDescription))
        {

        }
    }
}
