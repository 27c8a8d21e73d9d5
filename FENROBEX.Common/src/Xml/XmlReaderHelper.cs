/*
 * Extension methods for forward-only XmlReader parsing. Each method first calls MoveToContent,
 * which skips whitespace, comments and processing instructions. ReadElement enters a named element
 * and reads its content through ReadStringOrXml, which returns either text or nested markup. It
 * then requires the matching end tag through ReadEndElement. SkipElement consumes one whole
 * element and discards it.
 */
using System.Xml;
using FENROBEX.Common;

namespace FENROBEX.Common.Xml
{
	public static class XmlReaderHelper
	{
		public static bool ReadEndElement( this XmlReader Reader, string ElementName )
		{
			XmlNodeType XType = Reader.MoveToContent();
			if( XType == XmlNodeType.EndElement && Reader.Name == ElementName )
			{
				Reader.ReadEndElement();
				return true;
			}

			return false;
		}

		public static bool MoveToNextElement( this XmlReader Reader )
		{
			XmlNodeType XType = Reader.MoveToContent();
			return XType == XmlNodeType.Element;
		}

		public static string ReadStringOrXml( this XmlReader Reader )
		{
			string retval;
			XmlNodeType XType = Reader.MoveToContent();
			if( XType == XmlNodeType.Element )
			{
				// IsEmptyElement is captured before ReadSubtree. After the subtree reader closes,
				// the outer reader sits on the end tag of a normal element but still on the
				// element itself for <x/>, which needs ReadElementString to move past it.
				bool isEmpty = Reader.IsEmptyElement;

				using( XmlReader xReader = Reader.ReadSubtree() )
				{
					try
					{
						xReader.MoveToContent();
						retval = xReader.ReadOuterXml();
					}
					finally
					{
						xReader.Close();
					}
				}

				if( isEmpty )
					Reader.ReadElementString();
				else
					Reader.ReadEndElement();
			}
			else if( Reader.HasValue )
			{
				retval = Reader.ReadContentAsString();
				// The text marker "#NULL#" is returned as null instead of as a string.
				if( retval == "#NULL#" )
					retval = null;
			}
			else
			{
				retval = string.Empty;
			}

			return retval;
		}

		public static string ReadElement( this XmlReader Reader, string Name )
		{
			XmlNodeType XType = Reader.MoveToContent();
			if( XType != XmlNodeType.Element )
			{
				throw new XmlException( "ReadElementContent only works on an Element node" );
			}

			bool isEmpty = Reader.IsEmptyElement;
			// ReadStartElement throws if the current element's name is not Name.
			Reader.ReadStartElement( Name );

			// An empty element such as <x/> gives "" and never null, and it has no end tag to
			// check.
			if( isEmpty )
				return string.Empty;

			string val = Reader.ReadStringOrXml();
			if( !Reader.ReadEndElement( Name ) )
				throw new XmlException( string.Format( "No closing tag exists for the '{0}' tag", Name ) );

			return val;
		}

		public static void SkipElement( this XmlReader Reader )
		{
			XmlNodeType XType = Reader.MoveToContent();
			if( XType == XmlNodeType.Element )
			{
				bool isEmpty = Reader.IsEmptyElement;

				using( XmlReader xReader = Reader.ReadSubtree() )
				{
					// Closing the subtree reader moves the outer reader past all of the element's
					// content.
					xReader.Close();
				}

				if( isEmpty )
					Reader.ReadElementString();
				else
					Reader.ReadEndElement();
			}
		}
	}
}
