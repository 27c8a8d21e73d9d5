using System;
using System.ServiceModel;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using FENROBEX.Server.Common.RequestResponse.Common;
using FENROBEX.Server.Common.Server;

namespace FENROBEX.Server.Common.RequestResponse.Server
{
    /// <summary>
    /// Server Parameter를 얻기 위한 Request Class
    /// </summary>
    [DataContract]
    public class ServerGetParametersRequest : GetParametersRequest<ServerParameter>
    {
        #region Constrcutor
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="ID">
        /// Request를 요청하는 Client의 ID.
        /// </param>
        public ServerGetParametersRequest(Guid ID) : base(ID)
        {           
        }
        #endregion
    }
}
