/*
 * Builds a client request from XML, which carries a header with optional user info, client info
 * and priority, plus a list of request items. FromXml parses the text and passes the root element
 * to FromXmlNode. That method checks the root name and version, then reads the header and each
 * RequestItem. Every item receives the header's user name and password and a running index. A
 * missing or malformed required part raises InvalidXmlFormatException. A new instance gets a fresh
 * Guid, empty child objects and Normal priority.
 */
using System;
using System.Xml;
using FENROBEX.Server.Common.Xml;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace FENROBEX.Server.Common.RequestResponse.FENROBEXRequestGroup
{
    [DataContract]
    public sealed class FENROBEXRequest
    {
        /// <summary>
        /// The ID has no DataMember attribute, so it is not part of the data contract that the
        /// other properties form.
        /// </summary>
        private Guid _ID;

        private string _RequestTag;
        private List<RequestItem> _RequestItems;
        private RequestUserInfo _UserInfo;
        private RequestClientInfo _ClientInfo;
        private RequestPriority _Priority;

        #region Priority

        [DataContract()]
        public enum RequestPriority
        {
            [EnumMember]
            High = 0,
            [EnumMember]
            Normal = 1,
            [EnumMember]
            Low = 2,
        }
        #endregion Priority

        #region Constructors

        public FENROBEXRequest()
        {
            // Each request gets its own Guid at construction, and the public setter can replace
            // it.
            this._ID = Guid.NewGuid();
            _RequestItems = new List<RequestItem>();
            _UserInfo = new RequestUserInfo();
            _ClientInfo = new RequestClientInfo();
            _Priority = RequestPriority.Normal;
        }

        #endregion

        public Guid ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        #region Properties

        [DataMember]
        public string RequestTag
        {
            get { return _RequestTag; }
            set { _RequestTag = value; }
        }

        [DataMember]
        public List<RequestItem> RequestItems
        {
            get { return _RequestItems; }
            // The private setters let the data-contract serializer populate these members while
            // callers outside the class can only mutate the returned objects.
            private set { _RequestItems = value; }
        }

        [DataMember]
        public RequestUserInfo UserInfo
        {
            get { return _UserInfo; }
            private set { _UserInfo = value; }
        }

        [DataMember]
        public RequestClientInfo ClientInfo
        {
            get { return _ClientInfo; }
            private set { _ClientInfo = value; }
        }

        [DataMember]
        public RequestPriority Priority
        {
            get { return _Priority; }
            set { _Priority = value; }
        }
        #endregion Properties

        public static FENROBEXRequest FromXml(string XML)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, LoadXml does not fetch external DTDs or entities that the request
            // text refers to.
            doc.XmlResolver = null;
            try
            {
                doc.LoadXml(XML);
            }
            catch (XmlException ex)
            {
                // Malformed XML is rewrapped so that callers see only InvalidXmlFormatException,
                // with the parser error as the inner exception.
                throw new InvalidXmlFormatException("Error parsing xml request", ex);
            }
            XmlNode xmlNode = doc.DocumentElement;

            return FromXmlNode(xmlNode);
        }

        public static FENROBEXRequest FromXmlNode(XmlNode xmlRootNode)
        {
            FENROBEXRequest retFENROBEXRequest = new FENROBEXRequest();

            if (xmlRootNode.Name != "FENROBEXRequest")
            {
                throw new InvalidXmlFormatException("The name of the request is invalid. The root item in the xml should be 'FENROBEXRequest'");
            }

            //get the version
            //-----------------
            string strVersion = xmlRootNode.GetAttribute("Version");
            if (String.IsNullOrEmpty(strVersion))
            {
                throw new InvalidXmlFormatException("Version attribute missing");
            }

            try
            {
                Version requestVersion = new Version(strVersion);

                if (requestVersion != new Version(1, 0, 0, 0))
                {
                    throw new InvalidXmlFormatException("Version not supported");
                }
            }
            catch (Exception ex)
            {
                throw new InvalidXmlFormatException("Invalid syntax in Version attribute", ex);
            }
            //-----------------

            //get the request tag if exists
            //-----------------
            retFENROBEXRequest.RequestTag = xmlRootNode.GetAttribute("RequestTag");
            //-----------------

            XmlNode xmlHeaderNode = xmlRootNode.GetFirstNode("Header");
            // Header is required even though everything read from it is optional; a request
            // without it is rejected before any items are parsed.
            if (xmlHeaderNode == null)
            {
                throw new InvalidXmlFormatException("Header tag missing");
            }

            //-------------
            // Get the user info if exists.
            //-------------
            XmlNode xmlUserInfoNode = xmlHeaderNode.GetFirstNode("UserInfo");
            if (xmlUserInfoNode != null)
            {
                retFENROBEXRequest.UserInfo.UserName = xmlUserInfoNode.GetElementValue("UserName");
                retFENROBEXRequest.UserInfo.Password = xmlUserInfoNode.GetElementValue("Password");
            }
            //-------------

            //-------------
            // Get the client info if exists.
            //-------------
            XmlNode xmlClientInfoNode = xmlHeaderNode.GetFirstNode("ClientInfo");
            if (xmlClientInfoNode != null)
            {
                retFENROBEXRequest.ClientInfo.SoftwareID = xmlClientInfoNode.GetElementValue("SoftwareID");

                string softwareVersion = xmlClientInfoNode.GetElementValue("SoftwareVersion");
                if (!String.IsNullOrEmpty(softwareVersion))
                {
                    try
                    {
                        // An empty or absent SoftwareVersion leaves the client info's version
                        // untouched, and only a present but unparsable value raises an error.
                        retFENROBEXRequest.ClientInfo.SoftwareVersion = new Version(softwareVersion);
                    }
                    catch (Exception ex)
                    {
                        throw new InvalidXmlFormatException("Invalid syntax in SoftwareVersion tag", ex);
                    }
                }

                retFENROBEXRequest.ClientInfo.Culture = xmlClientInfoNode.GetElementValue("Culture");
            }

            //-------------
            // Get Priority if exists
            //-------------
            string strPriority = xmlHeaderNode.GetElementValue("Priority");
            // Enum.IsDefined with a string matches exact member names only, so "High" is accepted
            // while "high" or "0" is rejected; an absent priority keeps the Normal default.
            if (!String.IsNullOrEmpty(strPriority) && !Enum.IsDefined(typeof(RequestPriority), strPriority))
            {
                throw new InvalidXmlFormatException("Invalid value for Priority tag");
            }

            if (!String.IsNullOrEmpty(strPriority))
                retFENROBEXRequest.Priority = (RequestPriority)Enum.Parse(typeof(RequestPriority), strPriority);
            //-------------

            XmlNode xmlRequestItemsNode = xmlRootNode.GetFirstNode("RequestItems");
            if (xmlRequestItemsNode == null)
            {
                throw new InvalidXmlFormatException("RequestItems tag missing");
            }

            int requestItemIndex = 0;
            // Items are taken in document order, so RequestItemIndex reflects their position: the
            // first RequestItem gets 0, the next 1, and so on.
            foreach (XmlNode xmlNodeRequestItem in xmlRequestItemsNode.GetNodes("RequestItem"))
            {
                RequestItem requestItem = RequestItem.FromXmlNode(xmlNodeRequestItem);

                // The header credentials are copied onto every item even when UserInfo was absent,
                // in which case the items get whatever the default RequestUserInfo holds.
                requestItem.RequestData.Password = retFENROBEXRequest.UserInfo.Password;
                requestItem.RequestData.UserName = retFENROBEXRequest.UserInfo.UserName;

                requestItem.RequestItemIndex = requestItemIndex;
                requestItemIndex++;
                retFENROBEXRequest.RequestItems.Add(requestItem);
            }

            return retFENROBEXRequest;
        }

    }
}
