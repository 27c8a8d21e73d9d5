using System;
using System.ServiceModel;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using FENROBEX.Server.Common.RequestResponse.Common;
using FENROBEX.Server.Common.Server;

namespace FENROBEX.Server.Common.RequestResponse.Server
{
    /// <summary>
    /// Server Parameter 설정을 요청하기 위한 Class.
    /// </summary>
    [DataContract]
    public class ServerSetParametersRequest : SetParametersRequest<ServerParameter>
    {
        #region Constrcutor
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="ID">
        /// Request를 요청하는 Client의 ID.
        /// </param>
        public ServerSetParametersRequest(Guid ID) : base(ID)
        {
        }
        #endregion
    }
}
