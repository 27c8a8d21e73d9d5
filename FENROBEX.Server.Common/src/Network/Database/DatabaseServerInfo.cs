/*
 * Carries one SQL Server's name, user name and password as public data-contract fields; the empty
 * constructor leaves all three unset.
 */
namespace FENROBEX.Server.Common.Network.Database
{
    using System.Xml.Serialization;
    using System.Runtime.Serialization;
    /// <summary>
    /// DB Server개별정보  (server name, login id, password)
    /// </summary>
    [DataContract()]
    public class DatabaseServerInfo
    {
        [DataMember()]
        public string ServerName;
        [DataMember()]
        public string UserName;
        [DataMember()]
        public string Password;


        public DatabaseServerInfo()
        {
        }
    }
}
