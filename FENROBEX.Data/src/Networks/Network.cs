/*
 * Holds a network's numeric ID, name and feeders; XmlSerializer writes the feeder list as one
 * Feeders element wrapping a Feeder element per item.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace FENROBEX.Data.Networks
{
    public class Network
    {
        [XmlElement("ID")]
        public uint ID { get; set; }

        [XmlElement("Name")]
        public string Name { get; set; }

        [XmlArray("Feeders")]
        [XmlArrayItem("Feeder")]
        public List<Feeder> Feeders { get; set; }
    }
}
