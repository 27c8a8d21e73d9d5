/*
 * Adds a bulk add for hash sets and a range copy for sequences, and converts a set of
 * CustomParameterMapping to and from XML. Both XML methods use the same "Parameters" root, so text
 * written by the serializer can be read back by the deserializer.
 */
using FENROBEX.PDC.Models;
using FENROBEX.PDC.Utilities;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace FENROBEX.PDC.Extensions
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Duplicates are skipped, since HashSet.Add ignores items already present.
        /// </summary>
        public static void AddRange<T>(this HashSet<T> set, IEnumerable<T> items)
        {
            foreach (var item in items)
                set.Add(item);
        }

        /// <summary>
        /// The whole sequence is copied first, so index plus length must not exceed its count or
        /// GetRange throws; e.g. {a,b,c,d} with index 1, length 2 gives {b,c}.
        /// </summary>
        public static IEnumerable<T> SubArray<T>(this IEnumerable<T> arr, int index, int length)
        {
            var list = new List<T>(arr);

            list = list.GetRange(index, length);

            return list.ToArray();
        }

        public static string SerializeCustomMappingToXml(this HashSet<CustomParameterMapping> e)
        {
            var ws = new XmlWriterSettings()
            {
                OmitXmlDeclaration = true,
                Indent = true
            };

            var xs = new XmlSerializer(typeof(HashSet<CustomParameterMapping>), new XmlRootAttribute("Parameters"));

            using (var sw = new StringWriter())
            using (var w = XmlWriter.Create(sw, ws))
            {
                var xsn = new XmlSerializerNamespaces();
                // The empty prefix and namespace pair keeps the xsi and xsd declarations off the
                // root element.
                xsn.Add(string.Empty, string.Empty);

                xs.Serialize(w, e, xsn);
                return sw.ToString();
            }
        }

        public static void DeserializeCustomMappingFromXml(this HashSet<CustomParameterMapping> e, string xml)
        {
            var xs = new XmlSerializer(typeof(HashSet<CustomParameterMapping>), new XmlRootAttribute("Parameters"));

            using (var sr = new StringReader(xml))
            {
                var map = (HashSet<CustomParameterMapping>)xs.Deserialize(sr);
                // Parsed entries are merged into the existing set, not swapped in for it.
                e.AddRange(map);
            }
        }
    }
}
