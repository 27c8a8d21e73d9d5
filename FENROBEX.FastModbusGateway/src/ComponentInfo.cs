/*
 * Holds one component's fetch settings: a rate in seconds, a Modbus map name, and two parameter
 * sets, one copied from the constructor argument and one that starts empty.
 */
using FENROBEX.Data.Measurements;
using System.Collections.Generic;

namespace FENROBEX.FastModbusGateway
{
    public class ComponentInfo
    {
        public ComponentInfo(double fetchRate, IEnumerable<MeasurementParameterBase> parameters, string modbusMapName)
        {
            FetchRate = fetchRate;
            // Copying into a HashSet drops duplicate parameters, and a null sequence throws here.
            Parameters = new HashSet<MeasurementParameterBase>(parameters);
            FetchInstanceParameters = new HashSet<MeasurementParameterBase>();
            ModbusMapName = modbusMapName;
        }

        /// <summary>
        /// Rate in seconds
        /// </summary>
        public double FetchRate { get; set; }
        public HashSet<MeasurementParameterBase> Parameters { get; set; }
        public HashSet<MeasurementParameterBase> FetchInstanceParameters { get; set; }
        public string ModbusMapName { get; set; }
    }
}
