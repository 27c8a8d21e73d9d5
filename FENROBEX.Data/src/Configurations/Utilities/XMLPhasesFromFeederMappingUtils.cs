using FENROBEX.Data.Configurations.Enums;
using System;
using System.Linq;
using System.Xml.Linq;

namespace FENROBEX.Data.Configurations.Utilities
{
    /// <summary>
    /// A feeder's phases mapping as a component's configuration holds it (Mā_phases_from_feeder_mapping): the
    /// feeder's topology.
    /// </summary>
    public class PhasesFromFeederMapping
    {
        public TopologyEnum Topology { get; set; }
    }

    /// <summary>
    /// Reads the phases mapping XML: the topology is the first Topology element, by name or by number.
    /// </summary>
    public static class XMLPhasesFromFeederMappingUtils
    {
        public static PhasesFromFeederMapping ReadPhasesFromFeederMappingMessage(string xml)
        {
            PhasesFromFeederMapping mapping = new PhasesFromFeederMapping { Topology = TopologyEnum.Unknown };
            XElement topology = XDocument.Parse(xml).Descendants().FirstOrDefault(e => e.Name.LocalName == "Topology");
            TopologyEnum value;
            if (topology != null && Enum.TryParse(topology.Value.Trim(), true, out value))
            {
                mapping.Topology = value;
            }
            return mapping;
        }
    }
}
