/*
 * Wraps XmlSerializer so any type can be turned into an XML string and back. The serializer is
 * built from the generic type T, not from the object's runtime type.
 */
using FENROBEX.Data.Common.Extensions;
using System.IO;
using System.Xml.Serialization;

namespace FENROBEX.Data.DataFetcher.Utilities
{
    public class XmlSerializerUtility
    {
        public static string SerializeXml<T>(T toSerialize)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));

            using (StringWriter textWriter = new StringWriter())
            {
                xmlSerializer.Serialize(textWriter, toSerialize);
                return textWriter.ToString();
            }
        }


        public static T DeserializeXml<T>(string toDeserialize) where T : class
        {
            // Returns null without creating a serializer when IsNullOrEmpty reports true.
            if (toDeserialize.IsNullOrEmpty())
            {
                return null;
            }

            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));

            using (StringReader textReader = new StringReader(toDeserialize))
            {
                // Malformed XML makes Deserialize throw InvalidOperationException rather than
                // return null.
                return (T)xmlSerializer.Deserialize(textReader);
            }
        }

    }
}
