/*
 * Extension methods that create an element, with an optional text child, and append it straight to
 * the document so that it becomes the root element.
 */
using System.Xml;

namespace FENROBEX.Common.Xml
{
	public static class XmlDocumentExtender
	{
		public static XmlElement AddElement( this XmlDocument XDoc, string Name )
		{
			XmlElement Element = XDoc.CreateElement( Name );
			XDoc.AppendChild( Element );
			return Element;
		}

		public static XmlElement AddElement( this XmlDocument XDoc, string Name, string Value )
		{
			XmlElement Element = AddElement( XDoc, Name );
			Element.AppendChild( XDoc.CreateTextNode( Value ) );
			return Element;
		}
	}
}
