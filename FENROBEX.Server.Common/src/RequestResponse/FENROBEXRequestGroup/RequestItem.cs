/*
 * Holds one request of a request group and builds it from XML. FromXmlNode checks that the element
 * is named RequestItem, copies its RequestItemTag attribute, collects the text of each Component
 * under TargetComponents, and hands the first child of the required Data element to
 * RequestFactory.XmlNodeToRequest to get the typed payload. The KnownType list lets the
 * data-contract serializer carry the concrete request subclasses that the BaseRequest-typed
 * RequestData may hold.
 */
using System.Xml;
using System.Collections.Generic;
using System.Runtime.Serialization;
using FENROBEX.Server.Common.Xml;

using FENROBEX.Server.Common.RequestResponse.Common;

namespace FENROBEX.Server.Common.RequestResponse.FENROBEXRequestGroup
{
    [DataContract]
    [KnownType(typeof(Node.NodeGetParametersRequest))]
    [KnownType(typeof(Site.SiteOperationRequest))]
    [KnownType(typeof(Server.ServerOperationRequest))]
    [KnownType(typeof(Manager.ManagerOperationRequest))]
    [KnownType(typeof(Site.SiteGetParametersRequest))]
    [KnownType(typeof(Server.ServerGetParametersRequest))]
    [KnownType(typeof(Node.NodeSetParametersRequest))]
    [KnownType(typeof(Site.SiteSetParametersRequest))]
    [KnownType(typeof(Server.ServerSetParametersRequest))]
    [KnownType(typeof(Node.NodeOperationRequest))]
    [KnownType(typeof(Node.PQZIPGetFileRequest))]
    [KnownType(typeof(Server.ServerGetNotificationRequest))]
    [KnownType(typeof(Server.ServerGetLogRequest))]
    [KnownType(typeof(Server.ServerNodeGetLogRequest))]
    [KnownType(typeof(Server.ServerSiteGetLogRequest))]
    [KnownType(typeof(Manager.ManagerGetParametersRequest))]

    public sealed class RequestItem
    {
        /// <summary>
        /// FromXmlNode does not set the index, so a parsed item keeps 0 until a caller assigns one.
        /// </summary>
        private int _RequestItemIndex;
        private string _RequestItemTag;
        private List<string> _TargetComponents;
        private BaseRequest _RequestData;

        public RequestItem()
        {
            // The list is created up front so FromXmlNode can add to it directly; data-contract
            // deserialization does not run this constructor and fills the list through the private
            // setter instead.
            _TargetComponents = new List<string>();
        }

        [DataMember]
        public int RequestItemIndex
        {
            get { return _RequestItemIndex; }
            set { _RequestItemIndex = value; }
        }

        [DataMember]
        public string RequestItemTag
        {
            get { return _RequestItemTag; }
            set { _RequestItemTag = value; }
        }

        [DataMember]
        public List<string> TargetComponents
        {
            get { return _TargetComponents; }
            private set { _TargetComponents = value; }
        }

        [DataMember]
        public BaseRequest RequestData
        {
            get { return _RequestData; }
            set { _RequestData = value; }
        }

        public static RequestItem FromXmlNode(XmlNode xmlNode)
        {
            if (xmlNode.Name != "RequestItem")
            {
                throw new InvalidXmlFormatException("The name of the request is invalid. The root item in the xml should be 'RequestItem'");
            }

            RequestItem theRequest = new RequestItem();

            theRequest.RequestItemTag = xmlNode.GetAttribute("RequestItemTag");

            XmlNode targetComponents = xmlNode.GetFirstNode("TargetComponents");

            if (targetComponents != null)
            {
                foreach (XmlNode TargetComponent in targetComponents.GetNodes("Component"))
                {
                    string component = TargetComponent.InnerText;

                    // An empty Component element throws rather than being skipped, and this check
                    // runs before the Server filter.
                    if (string.IsNullOrEmpty(component))
                    {
                        throw new InvalidXmlFormatException("Component tag cannot have null value");
                    }

                    // Components named exactly Server are dropped, so Server, NodeA yields a list
                    // holding only NodeA, and a request aimed only at Server ends with an empty
                    // list.
                    if (component != "Server")
                    {
                        theRequest.TargetComponents.Add(component);
                    }
                }
            }

            XmlNode RequestData = xmlNode.GetFirstNode("Data");

            if (RequestData == null)
            {
                throw new InvalidXmlFormatException("Data tag missing");
            }

            if (RequestData.ChildNodes.Count == 0)
            {
                throw new InvalidXmlFormatException("Data tag is empty");
            }

            // Only the first child node of Data is parsed and later siblings are ignored; if that
            // child is an XML comment, its name matches nothing in RequestFactory and a
            // NotSupportedException follows.
            theRequest.RequestData = RequestFactory.XmlNodeToRequest(RequestData.ChildNodes[0]);

            return theRequest;
        }
    }
}
