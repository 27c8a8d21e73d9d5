/*
 * Carries the user name and password supplied with a request as two data members; both are plain
 * settable strings with no checks, and both are serialized with the contract.
 */
using System.Runtime.Serialization;
using System.ServiceModel;

namespace FENROBEX.Server.Common.RequestResponse.FENROBEXRequestGroup
{
    [DataContract]
    public class RequestUserInfo
    {
        #region Private Fields

        private string _UserName;
        private string _Password;

        #endregion

        [DataMember]
        public string UserName
        {
            get { return _UserName; }
            set { _UserName = value; }
        }

        [DataMember]
        public string Password
        {
            get { return _Password; }
            set { _Password = value; }
        }
    }
}
