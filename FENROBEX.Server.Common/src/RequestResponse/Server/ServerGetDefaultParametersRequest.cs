using System;
using System.ServiceModel;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace FENROBEX.Server.Common.RequestResponse.Server
{
    /// <summary>
    /// Default Server Parameter를 얻기 위한 Request Class
    /// </summary>
    [DataContract]
    public class ServerGetDefaultParametersRequest : ServerGetParametersRequest
    {
        #region Constrcutor
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="ID">
        /// Request를 요청하는 Client의 ID.
        /// </param>
        public ServerGetDefaultParametersRequest(Guid ID)
            : base(ID)
        {
        }
        #endregion
    }
}
