/*
 * Builds XmlElements for callers that work with a document or with any node. AddElement creates an
 * element and appends it to the given document or node. CreateElementValue creates a text-bearing
 * element and leaves it unattached, and one overload of it also adds attributes through
 * AddAtributeToElement. The array builders wrap a list in a new parent element that holds one "d"
 * child per item. New nodes are always created through the owning document.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Globalization;

namespace FENROBEX.Common.Xml
{
	public static class XmlHelpers
	{
		public static XmlElement AddElement( XmlDocument XDoc, string Name )
		{
			XmlElement Element = XDoc.CreateElement( Name );
			XDoc.AppendChild( Element );
			return Element;
		}

		public static XmlElement AddElement( XmlNode XNode, string Name )
		{
			XmlElement Element;
			// A document's own OwnerDocument is null, so a document must create the element
			// itself; any other node creates it through its owner.
			if( XNode is XmlDocument )
				Element = ((XmlDocument)XNode).CreateElement( Name );
			else
				Element = XNode.OwnerDocument.CreateElement( Name );
			XNode.AppendChild( Element );
			return Element;
		}

		public static XmlElement AddElement( XmlDocument XDoc, string Name, string Value )
		{
			XmlElement Element = AddElement( XDoc, Name );
			Element.AppendChild( XDoc.CreateTextNode( Value ) );
			return Element;
		}

		public static XmlElement AddElement( XmlNode XNode, string Name, string Value )
		{
			XmlElement Element = AddElement( XNode, Name );
			// The new element's OwnerDocument is used here, so this works whether XNode is the
			// document or a child node.
			Element.AppendChild( Element.OwnerDocument.CreateTextNode( Value ) );
			return Element;
		}

		/// <summary>
		/// The element is returned unattached, so the caller must append it somewhere.
		/// </summary>
		public static XmlElement CreateElementValue( XmlDocument XDoc, string Name, string Value )
		{
			XmlElement XEle = XDoc.CreateElement( Name );
			XmlText XText = XDoc.CreateTextNode( Value );
			XEle.AppendChild( XText );
			return XEle;
		}

		public static XmlElement CreateElementValue( XmlNode XNode, string Name, string Value )
		{
			// The same document choice is made as in AddElement: the node itself if it is a
			// document, and otherwise its owner.
			XmlDocument XDoc = XNode as XmlDocument ?? XNode.OwnerDocument;
			XmlElement XEle = XDoc.CreateElement( Name );
			XmlText XText = XDoc.CreateTextNode( Value );
			XEle.AppendChild( XText );
			return XEle;
		}

		public static XmlElement CreateElementValue( XmlNode XNode, string Name, string Value, params string[] Attributes )
		{
			if( Attributes == null )
				throw new ArgumentNullException( "Attributes" );
			// Attributes are read as ordered name/value pairs; for example, ("id","7","unit","m")
			// gives id="7" unit="m". An odd count, such as three strings, throws before any
			// element is created.
			if( Attributes.Length % 2 != 0 )
				throw new ArgumentOutOfRangeException( "Attributes must be of an even length" );

			XmlElement XEle = CreateElementValue( XNode, Name, Value );
			for( int i = 0; i < Attributes.Length; i += 2 )
				AddAtributeToElement( XEle, Attributes[i], Attributes[i + 1] );
			return XEle;
		}

		public static XmlElement CreateDataArray( XmlDocument XDoc, string Name, List<float> Data )
		{
			XmlElement XEle = XDoc.CreateElement( Name );

			for( int i = 0; i < Data.Count; i++ )
			{
				float val = Data[i];
				// Both infinities become NaN, so PositiveInfinity is written as "NaN". Invariant
				// culture keeps '.' as the decimal separator, so 1.5 is written as "1.5" and never
				// as "1,5".
				if( float.IsInfinity( val ) )
					val = float.NaN;

				string sVal = val.ToString( CultureInfo.InvariantCulture );
				XmlElement XData = CreateElementValue( XDoc, "d", sVal );
				XEle.AppendChild( XData );
			}

			return XEle;
		}

		public static XmlElement CreateDataArray( XmlDocument XDoc, string Name, List<long> Data )
		{
			XmlElement XEle = XDoc.CreateElement( Name );

			for( int i = 0; i < Data.Count; i++ )
			{
				XmlElement XData = CreateElementValue( XDoc, "d", Data[i].ToString( CultureInfo.InvariantCulture ) );
				XEle.AppendChild( XData );
			}

			return XEle;
		}

		public static XmlElement CreateDateTimeArray( XmlDocument XDoc, string Name, List<DateTime> Data )
		{
			XmlElement XEle = XDoc.CreateElement( Name );

			for( int i = 0; i < Data.Count; i++ )
			{
				// Each date is written as its raw tick count, which is the number of
				// 100-nanosecond intervals since DateTime.MinValue. Its DateTimeKind is not
				// written.
				XmlElement XData = CreateElementValue( XDoc, "d", Data[i].Ticks.ToString() );
				XEle.AppendChild( XData );
			}

			return XEle;
		}

		public static void AddAtributeToElement( XmlElement XEle, string AttributeName, string AttributeValue )
		{
			// XmlAttributeCollection.Append replaces any attribute that already has the same name,
			// so repeated names keep only the last value.
			XmlAttribute XAtt = XEle.OwnerDocument.CreateAttribute( AttributeName );
			XAtt.Value = AttributeValue;
			XEle.Attributes.Append( XAtt );
		}

		public static void AddAtributeToElement( XmlNode XNode, string AttributeName, string AttributeValue )
		{
			XmlAttribute XAtt = XNode.OwnerDocument.CreateAttribute( AttributeName );
			XAtt.Value = AttributeValue;
			XNode.Attributes.Append( XAtt );
		}
	}
}
