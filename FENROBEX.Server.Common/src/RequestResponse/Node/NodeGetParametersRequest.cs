/*
 * Closes the generic get-parameters request over node parameters. FromXmlNode starts from a
 * request with an empty Guid and lets the inherited LoadFromXmlNode fill it in from the XML
 * element.
 */
namespace FENROBEX.Server.Common.RequestResponse.Node
{
    using System;
    using System.Runtime.Serialization;
    using System.Xml;

    using FENROBEX.Server.Common.RequestResponse.Common;
    using FENROBEX.Server.Common.Node;

    [DataContract]
    public class NodeGetParametersRequest : GetParametersRequest<NodeParameter>
    {
        public NodeGetParametersRequest(Guid ID)
            : base(ID)
        { }

        public static NodeGetParametersRequest FromXmlNode(XmlNode xmlNode)
        {
            NodeGetParametersRequest request = new NodeGetParametersRequest(Guid.Empty);

            request.LoadFromXmlNode(xmlNode);

            return request;
        }
    }
}
