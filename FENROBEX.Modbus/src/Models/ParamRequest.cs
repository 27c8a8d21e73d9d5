/*
 * Describes one register read by its start address, register count, value type, bytes per answer,
 * factor and SCADA type. It also holds the set of measurement parameters served by that read.
 */
using FENROBEX.Data.Measurements.Enums;
using System.Collections.Generic;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Configurations.Enums;

namespace FENROBEX.Modbus.Models
{
    public class ParamRequest
    {
        public long StartAddress { get; set; }
        public HashSet<MeasurementParameterBase> Parameters { get; set; }
        public int NumOfRegistersToRead { get; set; }
        /// <summary>
        /// Not set by the constructor, so it stays false until assigned.
        /// </summary>
        public bool IsReverseValue { get; set; }
        public FENROBEXType ParamType { get; set; }
        public int NumberOfBytesInOneParamAnswer { get; set; }
        public float Factor { get; set; }

        public FENROBEXType TypeInScada { get; set; }

        public ParamRequest(long startAddress, MeasurementParameterBase param, int numOfRegistersToRead, FENROBEXType type, int numOfBytesInOneParamAnswer, float factor, FENROBEXType typeInScada)
        {

            StartAddress = startAddress;
            NumOfRegistersToRead = numOfRegistersToRead;
            ParamType = type;
            NumberOfBytesInOneParamAnswer = numOfBytesInOneParamAnswer;
            Parameters = new HashSet<MeasurementParameterBase>() { param };
            this.Factor = factor;
            TypeInScada = typeInScada;
        }

        /// <summary>
        /// Adds another parameter served by the same read; a parameter already present by HashSet
        /// equality is ignored.
        /// </summary>
        public void AddParam(MeasurementParameterBase newParam)
        {

            Parameters.Add(newParam);

        }
    }
}
