/*
 * Request for site parameters built on the generic GetParametersRequest with SiteParameter;
 * FromXmlNode creates an instance and lets the base load its content from XML.
 */
using System;
using System.Runtime.Serialization;
using System.Xml;
using FENROBEX.Server.Common.Site;
using FENROBEX.Server.Common.Xml;
using FENROBEX.Server.Common.RequestResponse.Common;

namespace FENROBEX.Server.Common.RequestResponse.Site
{
    [DataContract()]
    public class SiteGetParametersRequest : GetParametersRequest<SiteParameter>
    {
        public SiteGetParametersRequest(Guid ID)
            : base(ID)
        { }

        public static SiteGetParametersRequest FromXmlNode(XmlNode xmlNode)
        {
            // The instance starts with Guid.Empty as its ID, which stays unless LoadFromXmlNode
            // replaces it.
            SiteGetParametersRequest r = new SiteGetParametersRequest(Guid.Empty);
            r.LoadFromXmlNode(xmlNode);
            return r;
        }


    }
}
