/*
 * Request that extends DALRequest with a time range and three flags, one each for DSP, PSU and
 * external temperature. Callers set the times and flags through plain properties that store and
 * return the values unchanged, with no checks.
 */
#region Imports
using FENROBEX.DAL.Request;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Codes;
using System;
#endregion

namespace FENROBEX.Node.DAL.Request
{
    public class TemperatureRequest : DALRequest
    {
        /// <summary>
        /// Both times start at DateTime.MinValue until they are set. The three temperature flags
        /// start false, the default for bool fields.
        /// </summary>
        public TemperatureRequest()
        {
            _StartTime = DateTime.MinValue;
            _EndTime = DateTime.MinValue;
        }
        DateTime _StartTime;
        public DateTime StartTime
        {
            get
            {
                return _StartTime;
            }
            set
            {
                _StartTime = value;
            }
        }

        DateTime _EndTime;
        public DateTime EndTime
        {
            get
            {
                return _EndTime;
            }
            set
            {
                _EndTime = value;
            }
        }

        #region Temperature Types
        /// <summary>
        /// Each flag is independent, so any combination of the three temperature kinds can be set
        /// together.
        /// </summary>
        bool _DSPTemperature;
        public bool DSPTemperature
        {
            get
            {
                return _DSPTemperature;
            }
            set
            {
                _DSPTemperature = value;
            }
        }

        bool _PSUTemperature;
        public bool PSUTemperature
        {
            get
            {
                return _PSUTemperature;
            }
            set
            {
                _PSUTemperature = value;
            }
        }

        bool _ExternalTemperature;
        public bool ExternalTemperature
        {
            get
            {
                return _ExternalTemperature;
            }
            set
            {
                _ExternalTemperature = value;
            }
        }
        #endregion
    }
}
