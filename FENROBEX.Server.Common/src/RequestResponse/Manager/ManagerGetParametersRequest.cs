using System;
using System.Runtime.Serialization;
using FENROBEX.Server.Common.RequestResponse.Common;
using FENROBEX.Server.Common.Manager;

namespace FENROBEX.Server.Common.RequestResponse.Manager
{
    [DataContract]
    public class ManagerGetParametersRequest : GetParametersRequest<ManagerParameter>
    {
        public ManagerGetParametersRequest(Guid ID)
            : base(ID)
        { }
    }
}
