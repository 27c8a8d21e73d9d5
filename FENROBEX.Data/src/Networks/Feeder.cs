/*
 * Holds one feeder's numeric ID, name and topology, each mapped by XmlSerializer to an XML element
 * of the same name.
 */
using FENROBEX.Data.Configurations.Enums;
using System.Xml.Serialization;

namespace FENROBEX.Data.Networks
{
    public class Feeder
    {
        [XmlElement("ID")]
        public uint ID { get; set; }

        [XmlElement("Name")]
        public string Name { get; set; }

        [XmlElement("Topology")]
        public TopologyEnum Topology { get; set; }
    }
}
