/*
 * Records one temperature sample as a metering event with code 1003, holding the DSP, PSU and
 * external readings. Values come either from one index of a stored TemperatureRecord or from raw
 * 16-bit readings set through the three 511 setters. Start and end time are both the sample time.
 */
using System;
using System.Linq;

using FENROBEX.Server.Common.Data.Event;
using FENROBEX.Node.Common.Data.FromStorage;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Server.Common;

namespace FENROBEX.PQZIP.Records
{
    /// <summary>
    /// This class records a temperature event in the 
    /// PQZIP format.
    /// </summary>
    public class TemperatureEventRecord : MeteringEventRecord
    {
        #region Constants
        public const ushort EVENT_CODE = 1003;
        public const int TEMPERATURE_EVENT_DATA_LENGTH = 6;
        #endregion
        #region Private Members
        private float _DSP;
        private float _PSU;
        private float _ExternalTemperature;
        #endregion

        #region Properties
        public float DSP
        {
            get { return _DSP; }
            set { _DSP = value; }
        }

        public float PSU
        {
            get { return _PSU; }
            set { _PSU = value; }
        }

        public float ExternalTemperature
        {
            get { return _ExternalTemperature; }
            set { _ExternalTemperature = value; }
        }
        #endregion

        #region Constructors
        public TemperatureEventRecord()
        {
        }

        public TemperatureEventRecord(TemperatureRecord tempRec, int index)
            : base(TemperatureEventRecord.EVENT_CODE)
        {
            _StartTime = tempRec.Time[index];
            _EndTime = tempRec.Time[index];
            // A parameter missing from the stored record leaves its field at 0, not NaN, so an
            // absent reading and a zero reading look the same.
            if (tempRec.Contains(TemperatureParameter.InternalDSP))
            {
                _DSP = tempRec.GetValues(TemperatureParameter.InternalDSP)[index];
            }
            if (tempRec.Contains(TemperatureParameter.InternalPSU))
            {
                _PSU = tempRec.GetValues(TemperatureParameter.InternalPSU)[index];
            }
            if (tempRec.Contains(TemperatureParameter.External))
            {
                _ExternalTemperature = tempRec.GetValues(TemperatureParameter.External)[index];
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// The raw value 0xFFFF is taken as no reading and stored as NaN. Any other value is
        /// converted by Convert511ToFloat and scaled by 100, so a converted 0.25 is stored as 25.
        /// </summary>
        public void SetInternalTemperatureDSP511(ushort Value)
        {
            if (Value == 0xFFFF)
            {
                _DSP = float.NaN;
                return;
            }
            _DSP = (FENROBEXConverters.Convert511ToFloat(Value) * 100.0f);
        }

        /// <summary>
        /// The same rule as the DSP setter applies here: 0xFFFF gives NaN, and other values are
        /// converted and multiplied by 100.
        /// </summary>
        public void SetInternalTemperaturePSU511(ushort Value)
        {
            if (Value == 0xFFFF)
            {
                _PSU = float.NaN;
                return;
            }
            _PSU = (FENROBEXConverters.Convert511ToFloat(Value) * 100.0f);
        }

        /// <summary>
        /// The same rule applies to the external sensor, so all three readings share one scale and
        /// one no-reading marker.
        /// </summary>
        public void SetExternalTemperature511(ushort Value)
        {
            if (Value == 0xFFFF)
            {
                _ExternalTemperature = float.NaN;
                return;
            }
            _ExternalTemperature = (FENROBEXConverters.Convert511ToFloat(Value) * 100.0f);
        }
        #endregion
    }

}
