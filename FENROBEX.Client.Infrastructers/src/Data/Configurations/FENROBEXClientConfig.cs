/*
 * Defines the XML-serializable client settings: a root holding one optional inner server and a
 * list of servers, each with URL, user name and password stored as XML attributes. The inner
 * server's three-argument constructor passes the user name and password through
 * Encryption.EncryptWithTripleDES before storing them, while the base server type stores them as
 * given.
 */
using FENROBEX.Security;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace FENROBEX.Client.Infrastructers.Data.Configurations
{
    [Serializable]
    [XmlRoot]
    public class FENROBEXClientConfig
    {
        public FENROBEXClientConfig()
        {
            this.ServersContainer = new ServersConfig();

        }
        [XmlElement("Servers")]
        public ServersConfig ServersContainer { get; set; }
    }
    [Serializable]
    [XmlType]
    [XmlInclude(typeof(InnerServerConfig))]
    public class ServerConfig
    {
        [XmlAttribute]
        public String URL { get; set; }
        [XmlAttribute]
        public String UserName { get; set; }
        [XmlAttribute]
        public String Password { get; set; }
        /// <summary>
        /// XmlSerializer needs a parameterless constructor to create the object before filling its
        /// attributes.
        /// </summary>
        public ServerConfig()
        {

        }
        public ServerConfig(String url, String userName, String password)
        {
          this.URL = url;
          this.UserName= userName;
          this.Password = password;
        }
    }
    [Serializable]
    [XmlType]
    public class InnerServerConfig : ServerConfig
    {
        /// <summary>
        /// Deserialization goes through this constructor, so values read from XML are set as they
        /// appear in the file, without the step applied by the other constructor.
        /// </summary>
        public InnerServerConfig():base()
        {

        }
        public InnerServerConfig(String url, String userName, String password) : base(url, Encryption.EncryptWithTripleDES(userName), Encryption.EncryptWithTripleDES(password))
        {
            
        }
    }
    [Serializable]
    [XmlType]
    public class ServersConfig
    { 
        public ServersConfig()
        {
            this.Servers= new List<ServerConfig> ();
        }
        /// <summary>
        /// InnerServer is null unless set, while Servers starts as an empty list.
        /// </summary>
        [XmlElement("InnerServer")]
        public InnerServerConfig InnerServer { get; set; }
        [XmlElement("Server")]
        public List<ServerConfig> Servers { get; set; }
    }
}
