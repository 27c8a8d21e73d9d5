/*
 * Extension methods that create an element under any node and append it to that node, so callers
 * can build a tree by chaining calls. The list overloads create one parent element and then add
 * one "d" child per item to it. Float values go through a conversion first: infinities become NaN,
 * and every number is formatted with the invariant culture. Attributes are set on an existing node
 * through AddAtribute.
 */
using System.Collections.Generic;
using System.Xml;
using System.Globalization;

namespace FENROBEX.Common.Xml
{
	public static class XmlNodeExtender
	{
		public static XmlElement AddElement( this XmlNode XNode, string Name )
		{
			XmlElement Element;
			// A document has no OwnerDocument, so it must create the element itself; any other
			// node creates it through its owner document.
			if( XNode is XmlDocument )
				Element = ((XmlDocument)XNode).CreateElement( Name );
			else
				Element = XNode.OwnerDocument.CreateElement( Name );
			XNode.AppendChild( Element );
			return Element;
		}

		public static XmlElement AddElement( this XmlNode XNode, string Name, string Value )
		{
			XmlElement Element = AddElement( XNode, Name );
			Element.AppendChild( Element.OwnerDocument.CreateTextNode( Value ) );
			return Element;
		}

		public static XmlElement AddElement( this XmlNode XNode, string Name, List<long> Data )
		{
			XmlElement XEle = AddElement( XNode, Name );

			for( int i = 0; i < Data.Count; i++ )
				AddElement( XEle, "d", Data[i].ToString( CultureInfo.InvariantCulture ) );

			return XEle;
		}

		public static XmlElement AddElement( this XmlNode XNode, string Name, List<float> Data )
		{
			XmlElement XEle = AddElement( XNode, Name );

			for( int i = 0; i < Data.Count; i++ )
			{
				float val = Data[i];
				// Both infinities are written as "NaN". Finite values and NaN pass through
				// unchanged, written with '.' as the decimal separator.
				if( float.IsInfinity( val ) )
					val = float.NaN;

				string sVal = val.ToString( CultureInfo.InvariantCulture );
				AddElement( XEle, "d", sVal );
			}

			return XEle;
		}

		public static void AddAtribute( this XmlNode XNode, string AttributeName, string AttributeValue )
		{
			XmlAttribute XAtt = XNode.OwnerDocument.CreateAttribute( AttributeName );
			XAtt.Value = AttributeValue;
			XNode.Attributes.Append( XAtt );
		}
	}
}
