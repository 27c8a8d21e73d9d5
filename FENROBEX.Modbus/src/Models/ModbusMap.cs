/*
 * XML root of a register map: a ranges string and the list of parameter entries.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace FENROBEX.Modbus.Models
{
    [XmlRoot(Namespace = "")]
    public class ModbusMap
    {
        public string ParametersRange { get; set; }
        public List<ModbusParameter> Parameters { get; set; }
    }
}
