/*
 * Exception for a failed parameter lookup. The message names the parameter, and Data stores the
 * same name under "Paramater".
 */
using System;

namespace FENROBEX.Node.Common.Data
{
    [Serializable()]
    public class SignalNotFoundExcpetion : System.Exception
    {
        public SignalNotFoundExcpetion(string prmParamater) :
            base(String.Format("Parameter '{0}' does not exist", prmParamater))
        {
            base.Data.Add("Paramater", prmParamater);
        }
    }
}
