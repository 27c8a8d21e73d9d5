/*
 * Converts a map from line-diagram IDs to X/Y coordinate pairs into an XML string and back. The
 * XML has a ComponentLocations root holding ComponentLocation entries, each with LineDiagramID,
 * LocationX and LocationY child elements. Element names are the ToString values of the Attributes
 * enum. The reader depends on the child order that the writer emits.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace FENROBEX.Data.LineDiagram.Utils
{
    public class ComponentLineDiagramXMLUtility
    {
        /// <summary>
        /// Returns an empty dictionary when the root is not ComponentLocations or when its first
        /// child is not a ComponentLocation entry.
        /// </summary>
        public static Dictionary<Guid, Tuple<double, double>> ReadComponentLocations(string componentLocations)
        {
            Dictionary<Guid, Tuple<double, double>> compLocations = new Dictionary<Guid, Tuple<double, double>>();
            using (XmlReader reader = XmlReader.Create(new StringReader(componentLocations)))
            {
                bool isCompLocation = reader.IsStartElement(Attributes.ComponentLocations.ToString());
                if (isCompLocation == true)
                {
                    reader.ReadStartElement(Attributes.ComponentLocations.ToString());
                    reader.MoveToContent();
                    bool HasBasicElement = reader.IsStartElement(Attributes.ComponentLocation.ToString());
                    if (HasBasicElement == true)
                    {
                        // Loops while the next element is another ComponentLocation.
                        // ReadElementString with a name throws an XmlException if the next element
                        // has a different name, so the children must come in the order ID, X, Y.
                        while (reader.IsStartElement(Attributes.ComponentLocation.ToString()) == true)
                        {
                            reader.ReadStartElement(Attributes.ComponentLocation.ToString());
                            reader.MoveToContent();

                            var componentlineDiagramId = reader.ReadElementString(Attributes.LineDiagramID.ToString());
                            reader.MoveToContent();
                            Guid componentLineDiagramId;

                            // An ID that cannot be parsed becomes Guid.Empty. A second entry with
                            // the same key makes the Add below throw an ArgumentException.
                            Guid.TryParse(componentlineDiagramId, out componentLineDiagramId);

                            var componentPositionX = reader.ReadElementString(Attributes.LocationX.ToString());
                            reader.MoveToContent();
                            double compPosX;
                            // Parsing uses the invariant culture, then the current culture, and an unparsable value becomes 0.
                            if (!double.TryParse(componentPositionX, NumberStyles.Float, CultureInfo.InvariantCulture, out compPosX))
                                double.TryParse(componentPositionX, out compPosX);

                            var componentPositionY = reader.ReadElementString(Attributes.LocationY.ToString());
                            reader.MoveToContent();
                            Double compPosY;
                            if (!Double.TryParse(componentPositionY, NumberStyles.Float, CultureInfo.InvariantCulture, out compPosY))
                                Double.TryParse(componentPositionY, out compPosY);

                            compLocations.Add(componentLineDiagramId, new Tuple<double, double>(compPosX, compPosY));//add the data to the dictionary

                            // Consumes the closing ComponentLocation tag so that the loop test
                            // sees the next sibling.
                            reader.ReadEndElement();
                            reader.MoveToContent();

                        }
                    }
                }
            }
            return compLocations;
        }

        /// <summary>
        /// Writes the map as ComponentLocations XML with UTF-8 or UTF-16 encoding. Coordinates are
        /// written with the invariant culture, which matches how ReadComponentLocations parses them.
        /// </summary>
        public static string WriteComponentLocations(Dictionary<Guid, Tuple<double, double>> compLocations, bool isUTF8)
        {
            Encoding encoding;
            MemoryStream memoryStream = new MemoryStream();

            //Initialize xmlwriter
            if (isUTF8 == true)
            {
                encoding = new UTF8Encoding();
            }
            else
            {
                encoding = new UnicodeEncoding();
            }

            // No WriteStartDocument call is made, so the output has no XML declaration. The
            // encoding affects only the bytes written to the memory stream.
            using (XmlTextWriter writer = new XmlTextWriter(memoryStream, encoding))
            {
                writer.WriteStartElement(Attributes.ComponentLocations.ToString());

                foreach (var compLocation in compLocations)
                {
                    writer.WriteStartElement(Attributes.ComponentLocation.ToString());

                    writer.WriteElementString(Attributes.LineDiagramID.ToString(), compLocation.Key.ToString());
                    // The round-trip "R" format keeps enough digits for a parsed value to equal
                    // the written double.
                    writer.WriteElementString(Attributes.LocationX.ToString(), compLocation.Value.Item1.ToString("R", CultureInfo.InvariantCulture));
                    writer.WriteElementString(Attributes.LocationY.ToString(), compLocation.Value.Item2.ToString("R", CultureInfo.InvariantCulture));

                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            // ToArray still works after the writer has closed the stream. StreamReader decodes the
            // bytes as UTF-8 unless a byte order mark says otherwise, and UnicodeEncoding's
            // default preamble lets it read the UTF-16 case.
            return new StreamReader(new MemoryStream(memoryStream.ToArray())).ReadToEnd();
        }
    }
}
