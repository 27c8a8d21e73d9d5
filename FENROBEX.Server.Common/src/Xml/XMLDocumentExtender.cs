/*
 * Adds a new element directly under an XmlDocument, optionally with a text child, and returns it.
 */
namespace FENROBEX.Server.Common.Xml
{
    using System.Xml;


    public static class XmlDocumentExtender
    {
        public static XmlElement AddElement(this XmlDocument XDoc, string Name)
        {
            XmlElement GetOne = XDoc.CreateElement(Name);
            // A document holds only one root element, so a second call on the same document
            // throws.
            XDoc.AppendChild(GetOne);
            return GetOne;
        }

        public static XmlElement AddElement(this XmlDocument XDoc, string Name, string Value)
        {
            XmlElement GetOne = XDoc.AddElement(Name);
            GetOne.AppendChild(XDoc.CreateTextNode(Value));
            return GetOne;
        }
    }
}
