using System;

namespace FENROBEX.Node.Common.Data {
    /// <summary>
    /// Represents an exception that happes when we dont have a 
    /// specific signal that was requested.
    /// </summary>
    public class SignalNotFoundExcpetion : Exception {
        public SignalNotFoundExcpetion(String prmParamater)
            : base(String.Format("Parameter '{0}' does not exist",
                prmParamater)) {
            // The key is spelled "Paramater". Handlers must look it up with exactly that spelling.
            Data.Add("Paramater", prmParamater);
        }
    }
}
