using System.Collections.Generic;
using System.Xml.Serialization;

namespace FENROBEX.Jalrino.Gateway.Models
{
    /// <summary>
    /// Helper model for proto map XML
    /// </summary>
    [XmlRoot(Namespace = "")]
    public class JalrinoProtoMap
    {
        /// <summary>
        /// A list of parameter definitions
        /// </summary>
        public List<JalrinoArchiveParameter> Parameters { get; set; }
    }
}
