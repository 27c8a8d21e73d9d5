using System;
using System.Linq;
using System.ServiceModel;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Exceptions;
using System.ServiceModel.Configuration;
using FENROBEX.Server.Common.RequestResponse;
using FENROBEX.Server.Common.Xml;
using FENROBEX.DBFramework;

namespace FENROBEX.Server.Common.Proxy
{
    /// <summary>
    /// This class represent an object of FENROBEX Proxy base that every Proxy Object inherited from.
    /// This class provides the basic implementation of IPQSProxyBase
    /// </summary>
    public class FENROBEXProxyBase : IPQSProxyBase
    {
        /// <summary>
        /// This Ctor initialize an object instance of FENROBEXProxy base.
        /// </summary>
        public FENROBEXProxyBase()
        {
        }
    }
}
