/*
 * Contract for responses that write themselves to a caller-supplied XmlWriter.
 */
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace FENROBEX.Server.Common.RequestResponse
{
    public interface IXmlResponse
    {
        void ToXml(XmlWriter Writer);
    }
}
