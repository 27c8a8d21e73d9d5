/*
 * Loads a device's Modbus register map from an XML stream and keeps it as a lookup from parameter
 * name to ModbusParameter. It also keeps the set of calculation bases the map covers.
 * ParseConfigMapping deserializes a ModbusMap, indexes its parameters by name and parses the range
 * string into numeric pairs. The constructor then takes those outputs together with a device type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Schema;
using System.Xml.Serialization;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements;

namespace FENROBEX.Modbus.Models
{
    public class ModbusMapping
    {
        public Dictionary<string, ModbusParameter> _parametersMapping;
        public string _deviceType;
        public HashSet<CalculationBase> OptionalCalcBase { get; private set; }
        
        public ModbusMapping(Dictionary<string, ModbusParameter> map, HashSet<CalculationBase> optionalCalcBase, string deviceType)
        {
            _parametersMapping = map;
            OptionalCalcBase = optionalCalcBase;
            _deviceType = deviceType;
        }

        /// <summary>
        /// Uses the dictionary's default string comparer, so the name must match in case as well as
        /// spelling.
        /// </summary>
        public bool TryGetValue(string paramPQZ, out ModbusParameter param)
        {
            return _parametersMapping.TryGetValue(paramPQZ, out param);
        }

        /// <summary>
        /// Outputs start empty, so a null deserialization result leaves empty collections; the
        /// using block disposes the StreamReader and with it the stream. Duplicate ParameterName
        /// entries make ToDictionary throw ArgumentException. ParametersRange holds comma-separated
        /// start-end pairs, so "0-99,200-299" gives (0,99) and (200,299). An absent range gives an
        /// empty list, and a non-numeric bound throws FormatException.
        /// </summary>
        public static void ParseConfigMapping(Stream stream, out Dictionary<string, ModbusParameter> paramsMap, out HashSet<CalculationBase> optionalCalcBase, out List<Tuple<int,int>> ranges)
        {
            paramsMap = new Dictionary<string, ModbusParameter>();
            optionalCalcBase = new HashSet<CalculationBase>();
            ranges = new List<Tuple<int, int>>();

            using (StreamReader sr = new StreamReader(stream))
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(ModbusMap));
                var modbusMap = xmlSerializer.Deserialize(sr) as ModbusMap;

                if (modbusMap == null)
                    return;

                paramsMap = modbusMap.Parameters.ToDictionary(p => p.ParameterName, p => p);
                ranges = modbusMap.ParametersRange?.Split(',').Select(r =>
                {
                    var tmp = r.Split('-');
                    return new Tuple<int, int>(int.Parse(tmp[0]), int.Parse(tmp[1]));
                }).ToList() ?? new List<Tuple<int, int>>();
                
                // The HashSet keeps one entry per distinct calculation base, even when many
                // parameters share it.
                optionalCalcBase.UnionWith(paramsMap.Values.Select(p => p.CalculationBase));
            }
        }
    }
}
