using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Server.Common.Data.Enums;

namespace FENROBEX.Node.Common.Data.FromStorage
{
    /// <summary>
    /// A class holding all the data sent by the device.
    /// </summary>
    public class TemperatureRecord : DataRecord, IDALTemperatureRecord
    {
        /// <summary>
        /// The temperature signals
        /// </summary>
        Dictionary<TemperatureParameter, TemperatureRecordSignal> _Signals;
        /// <summary>
        /// The time stamp of each period
        /// </summary>
        List<long> _Time;
        /// <summary>
        /// Initializes a new instance of the <see cref="TemperatureRecord"/> class.
        /// </summary>
        public TemperatureRecord()
        {
            _Time = new List<long>(0);
            _Signals = new Dictionary<TemperatureParameter, TemperatureRecordSignal>(3);
        }
        /// <summary>
        /// Determines whether the record contains the specified parameter.
        /// </summary>
        /// <param name="prmParamater">The parameter.</param>
        /// <returns>
        ///   <c>true</c> if contains the specified parameter; otherwise, <c>false</c>.
        /// </returns>
        public bool Contains(TemperatureParameter prmParamater)
        {
            return _Signals.ContainsKey( prmParamater);
        }

        /// <summary>
        /// Gets the time stamps.
        /// </summary>
        /// <value>
        /// The time stamps.
        /// </value>
        public List<long> Time
        {
            get { return _Time; }
        }

        /// <summary>
        /// Gets the data for specified parameter
        /// </summary>
        /// <param name="prmParamater">The parameter.</param>
        /// <returns></returns>
        /// <exception cref="SignalNotFoundExcpetion"></exception>
        public List<float> GetValues(TemperatureParameter prmParamater)
        {
            if (!_Signals.ContainsKey(prmParamater))
            {
                throw new SignalNotFoundExcpetion(prmParamater.ToString());
            }
            return _Signals[prmParamater].Data;
        }

        void IDALTemperatureRecord.SetTemperatureValues(TemperatureParameter prmParamater, System.Collections.Generic.List<float> prmValues)
        {
            if (prmValues == null)
                throw new ArgumentNullException("prmValues");

            // The values must match the current time vector length, so set the time vector first.
            if (_Time.Count != prmValues.Count)
                throw new ArgumentException("The values vector length is different then the time vector", "prmValues");

            TemperatureRecordSignal signal = new TemperatureRecordSignal(prmParamater, prmValues);
            // A duplicate parameter throws.
            _Signals.Add(prmParamater, signal);
        }
        void IDALTemperatureRecord.SetTimeVector(List<long> prmTime)
        {
            if (prmTime == null) 
                throw new ArgumentNullException("prmTime");
            // There is no length check against existing signals, so set this before adding values.
            _Time = prmTime;
        }

        /// <summary>
        /// An internal helper class
        /// </summary>
        private class TemperatureRecordSignal
        {
            TemperatureParameter _Parameter;
            List<float> _Data;
            /// <summary>
            /// Initializes a new instance of the <see cref="TemperatureRecordSignal"/> class.
            /// </summary>
            /// <param name="prmParameter">The parameter.</param>
            /// <param name="prmData">The data.</param>
            /// <exception cref="System.ArgumentNullException">prmData</exception>
            internal TemperatureRecordSignal(TemperatureParameter prmParameter, List<float> prmData)
            {
                if (prmData == null) throw new ArgumentNullException("prmData");
                _Parameter = prmParameter;
                _Data = prmData;
            }
            /// <summary>
            /// Gets the parameter.
            /// </summary>
            /// <value>
            /// The parameter.
            /// </value>
            public TemperatureParameter Parameter
            {
                get
                {
                    return _Parameter;
                }
            }
            /// <summary>
            /// Gets the data.
            /// </summary>
            /// <value>
            /// The data.
            /// </value>
            public List<float> Data
            {
                get
                {
                    return _Data;
                }
            }

        }
    }
}
