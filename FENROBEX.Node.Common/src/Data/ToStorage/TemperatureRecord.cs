/*
 * Carries one set of three temperature readings plus an event time as a DataRecord. Each reading
 * is set either directly as a float or from a raw 16-bit value through the conversion setters.
 */
using System;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Data;

namespace FENROBEX.Node.Common.Data.ToStorage
{
    public class TemperatureRecord:DataRecord
    {
        /// <summary>
        /// Raw long value; no unit or conversion is applied to it here.
        /// </summary>
        private long _EventTime;
        private float _InternalTempratureDSP;
        private float _InternalTempraturePSU;
        private float _ExternalTemprature;

        /// <summary>
        /// Setting this property stores the float as is, with none of the NaN mapping or scaling
        /// the raw setters apply.
        /// </summary>
        public float InternalTempratureDSP
        {
            get { return _InternalTempratureDSP; }
            set { _InternalTempratureDSP = value; }
        }

        public float InternalTempraturePSU
        {
            get { return _InternalTempraturePSU; }
            set { _InternalTempraturePSU = value; }
        }

        public float ExternalTemprature
        {
            get { return _ExternalTemprature; }
            set { _ExternalTemprature = value; }
        }

        /// <summary>
        /// A raw value of 65535 marks a missing reading and becomes NaN. Any other value goes
        /// through Convert511ToFloat and is multiplied by 100.
        /// </summary>
        public void SetInternalTemperatureDSP511(UInt16 Value)
        {
            if (Value==ushort.MaxValue)
            {
                _InternalTempratureDSP = float.NaN;
            }
            else
            {
                _InternalTempratureDSP= FENROBEXConverters.Convert511ToFloat(Value)*100;
            }
        }

        /// <summary>
        /// Same rule as the DSP setter: 65535 becomes NaN, and any other value is converted and
        /// scaled by 100.
        /// </summary>
        public void SetInternalTemperaturePSU511(UInt16 Value)
        {
            if (Value == ushort.MaxValue)
            {
                _InternalTempraturePSU = float.NaN;
            }
            else
            {
                _InternalTempraturePSU = FENROBEXConverters.Convert511ToFloat(Value)*100;
            }
        }

        /// <summary>
        /// Same mapping again, applied to the external reading.
        /// </summary>
        public void SetExternalTemperature511(UInt16 Value)
        {
            if (Value == ushort.MaxValue)
            {
                _ExternalTemprature = float.NaN;
            }
            else
            {
                _ExternalTemprature = FENROBEXConverters.Convert511ToFloat(Value)*100;
            }
        }

        public long EventTime
        {
            get { return _EventTime; }
            set { _EventTime = value; }
        }

        public TemperatureRecord()
        {
        }
    }
}
