using FENROBEX.Data.Common.Units;

namespace FENROBEX.PDC.Models
{
    /// <summary>
    /// A PMU channel ("station.custom name") that the component records as a standard parameter, with the
    /// units and description of that parameter; a component's mappings are an XML list under "Parameters"
    /// (CollectionExtensions.SerializeCustomMappingToXml).
    /// </summary>
    public class CustomParameterMapping
    {
        public string StationName { get; set; }

        public string CustomName { get; set; }

        public string StandardName { get; set; }

        public UnitsEnum Units { get; set; }

        public string Description { get; set; }
    }
}
