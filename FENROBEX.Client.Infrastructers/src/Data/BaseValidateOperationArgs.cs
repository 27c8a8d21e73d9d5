/*
 * Holds a ServerCompositeKey given at construction; the private setter keeps it from being changed
 * outside the class afterwards.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Attributes;
using FENROBEX.Translator;

namespace FENROBEX.Client.Infrastructers.Data
{ 
    public class BaseValidateOperationArgs
    {
        public BaseValidateOperationArgs(ServerCompositeKey serverKey)
        {
            ServerKey = serverKey;
        }

        public ServerCompositeKey ServerKey { get; private set; }
        
    }
}
