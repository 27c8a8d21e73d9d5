using System.Xml.Serialization;

namespace FENROBEX.Jalrino.Gateway.Models
{
    /// <summary>
    /// Model of a parameter definition in a proto map
    /// </summary>
    [XmlRoot("Parameters", Namespace = "")]
    [XmlType(TypeName = "Item")]
    public class JalrinoArchiveParameter
    {
        /// <summary>
        /// Name of parameter
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Standard name of the parameter.
        /// </summary>
        public string StandardName { get; set; }
        /// <summary>
        /// Internal index id of parameter
        /// </summary>
        public int Index { get; set; }
        /// <summary>
        /// Flag to indicate whether the parameter is mapped.
        /// </summary>
        public bool IsMapped { get; set; }
        /// <summary>
        /// Index of phase in meas parameter
        /// </summary>
        [XmlElement(IsNullable = false)]
        public int Phase { get; set; } = int.MinValue;
    }
}
