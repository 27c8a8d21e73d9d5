/*
 * Extension helpers that use an XmlReader to read element content as plain text or as markup, and
 * to step past whole elements. Each helper first skips whitespace and other non-content nodes with
 * MoveToContent. ReadElement builds on ReadStringOrXml and ReadEndElement to read one named
 * element from its start tag to its end tag.
 */
namespace FENROBEX.Server.Common.Xml
{
    using System.Xml;


    public static class XmlReaderHelper
    {
        /// <summary>
        /// Consumes the end tag only when the name matches; otherwise the reader stays where it is
        /// and the method returns false.
        /// </summary>
        public static bool ReadEndElement(this XmlReader Reader, string ElementName)
        {
            XmlNodeType q = Reader.MoveToContent();
            if (XmlNodeType.EndElement != q || Reader.Name != ElementName)
            {
                return false;
            }
            Reader.ReadEndElement();
            return true;
        }

        public static bool MoveToNextElement(this XmlReader Reader)
        {
            XmlNodeType q = Reader.MoveToContent();
            return XmlNodeType.Element == q;
        }

        static public string ReadStringOrXml(this XmlReader Reader)
        {
            string result;
            XmlNodeType tp = Reader.MoveToContent();
            if (XmlNodeType.Element == tp)
            {
                bool isEmptyElement = Reader.IsEmptyElement;
                // The subtree reader yields the element's outer markup. Closing it leaves the
                // parent reader on the element's end tag, or on the element itself when the
                // element is empty, which is why emptiness is recorded first.
                using (XmlReader sub = Reader.ReadSubtree())
                {
                    try
                    {
                        sub.MoveToContent();
                        result = sub.ReadOuterXml();
                    }
                    finally
                    {
                        sub.Close();
                    }
                }
                if (isEmptyElement)
                {
                    Reader.ReadElementString();
                }
                else
                {
                    Reader.ReadEndElement();
                }
            }
            else if (Reader.HasValue)
            {
                result = Reader.ReadContentAsString(); // "#NULL#"
                if (result == "#NULL#") result = null;
            }
            else
            {
                // Anything else, such as an end tag met straight away, gives an empty string.
                result = string.Empty;
            }
            return result;
        }

        /// <summary>
        /// Reads the element.
        /// !!! Don't forget to skip the unwanted elements by using skip element
        /// </summary>
        /// <param name="Reader">The reader.</param>
        /// <param name="Name">The name.</param>
        /// <returns></returns>
        public static string ReadElement(this XmlReader Reader, string Name)
        {
            XmlNodeType tp = Reader.MoveToContent();
            if (XmlNodeType.Element != tp)
            {
                throw new XmlException("ReadElementContent only works on an Element node");
            }
            bool isEmpty = Reader.IsEmptyElement;
            // Throws XmlException when the element has a different name. An empty element gives an
            // empty string, while one holding #NULL# gives null.
            Reader.ReadStartElement(Name);
            if (isEmpty) return string.Empty;
            string result = Reader.ReadStringOrXml();
            // The content must be text or a single child element; a second child leaves the reader
            // away from the end tag, and this throws.
            if (!Reader.ReadEndElement(Name))
            {
                throw new XmlException(string.Format("No closing tag exists for the '{0}' tag", Name));
            }
            return result;
        }

        /// <summary>
        /// Skips the element.
        /// </summary>
        /// <param name="Reader">The reader.</param>
        public static void SkipElement(this XmlReader Reader)
        {
            XmlNodeType tp = Reader.MoveToContent();
            // When the reader is not on an element, nothing is consumed.
            if (XmlNodeType.Element == tp)
            {
                bool isEmpty = Reader.IsEmptyElement;
                using (XmlReader sub = Reader.ReadSubtree())
                {
                    sub.Close(); // this will skip after closing pointer
                }
                if (isEmpty)
                {
                    Reader.ReadElementString();
                }
                else
                {
                    Reader.ReadEndElement();
                }
            }
        }
    }
}
