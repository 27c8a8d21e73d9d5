/*
 * Turns a request element into its typed request by matching the element's name exactly and
 * case-sensitively against five names and calling that type's FromXmlNode; any other name, such as
 * graphrequest in lower case, throws NotSupportedException with no message.
 */
using System;
using System.Xml;

namespace FENROBEX.Server.Common.RequestResponse
{
    public static class RequestFactory
    {
        public static BaseRequest XmlNodeToRequest(XmlNode xmlNode)
        {
            switch (xmlNode.Name)
            {
                case "GraphRequest":
                    return Node.Graph.GraphRequest.FromXmlNode(xmlNode);
                case "EventRequest":
                    return Common.EventRequest.FromXmlNode(xmlNode);
                case "GetParametersRequest":
                    return Common.GetParametersRequest.FromXmlNode(xmlNode);
                case "NodeGetParametersRequest":
                    return Node.NodeGetParametersRequest.FromXmlNode(xmlNode);
                case "SiteGetParametersRequest":
                    return Site.SiteGetParametersRequest.FromXmlNode(xmlNode);
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
