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
    public class EnergyRecord : DataRecord, IDALEnergyRecord
    {
        /// <summary>
        /// The energy signals
        /// </summary>
        Dictionary<EnergyType, EnergyRecordSignal> _Signals;
        /// <summary>
        /// The start time stamp of each period
        /// </summary>
        List<long> _StartTime;

        /// <summary>
        /// The end time stamp of each period
        /// </summary>
        List<long> _EndTime;
        /// <summary>
        /// Initializes a new instance of the <see cref="EnergyRecord"/> class.
        /// </summary>
        public EnergyRecord()
        {
            _StartTime = new List<long>(0);
            _EndTime = new List<long>(0);
            _Signals = new Dictionary<EnergyType, EnergyRecordSignal>(3);
        }
        /// <summary>
        /// Determines whether this record contains a signal fot the specified <paramref name="prmParamater"/>.
        /// </summary>
        /// <param name="prmParamater">The parameter.</param>
        /// <returns>
        ///   <c>true</c> if the record contains the specified parameter; otherwise, <c>false</c>.
        /// </returns>
        public bool Contains(EnergyType prmParamater)
        {
            return _Signals.ContainsKey(prmParamater);
        }
        /// <summary>
        /// Gets the start time vector.
        /// </summary>
        /// <value>
        /// The start time.
        /// </value>
        public List<long> StartTime
        {
            get
            {
                return _StartTime;
            }
        }
        /// <summary>
        /// Gets the end time vector.
        /// </summary>
        /// <value>
        /// The end time.
        /// </value>
        public List<long> EndTime
        {
            get
            {
                return _EndTime;
            }
        }
        /// <summary>
        /// Gets the values for specified type.
        /// </summary>
        /// <param name="prmParamater">Parameter.</param>
        /// <returns>
        /// The values for specified type
        /// </returns>
        /// <exception cref="SignalNotFoundExcpetion"></exception>
        public List<float> GetValues(EnergyType prmParamater)
        {
            if (!_Signals.ContainsKey(prmParamater))
            {
                throw new SignalNotFoundExcpetion(prmParamater.ToString());
            }
            return _Signals[prmParamater].Data;
        }
        /// <summary>
        /// Determines whether specified value exists.
        /// </summary>
        /// <param name="prmParamater">The parameter.</param>
        /// <returns>
        ///   <c>true</c> if exists, otherwise, <c>false</c>.
        /// </returns>
        public bool ValueExists(EnergyType prmParamater)
        {
            return _Signals.ContainsKey(prmParamater);
        }

        void IDALEnergyRecord.SetEnergyValues(EnergyType prmParamater, System.Collections.Generic.List<float> prmValues)
        {
            if (prmValues == null)
                throw new ArgumentNullException("prmValues");

            // The time vector has to be set before any values, because each signal must have one
            // value per period.
            if (_StartTime.Count != prmValues.Count)
                throw new ArgumentException("The values vector length is different then the time vector", "prmValues");

            EnergyRecordSignal signal = new EnergyRecordSignal(prmParamater, prmValues);
            // Throws if this energy type has already been set.
            _Signals.Add(prmParamater, signal);
        }
        void IDALEnergyRecord.SetTimeVector(System.Collections.Generic.List<long> prmStartTime, System.Collections.Generic.List<long> prmEndTime)
        {
            if (prmStartTime == null)
                throw new ArgumentNullException("prmStartTime");

            if (prmEndTime == null)
                throw new ArgumentNullException("prmEndTime");

            // The start and end times are paired by index, so both vectors must have the same
            // length.
            if (prmStartTime.Count != prmEndTime.Count)
                throw new ArgumentException("The start and end time vectors are not of the same size");

            _StartTime = prmStartTime;
            _EndTime = prmEndTime;
        }

        /// <summary>
        /// A helper clsss
        /// </summary>
        private class EnergyRecordSignal
        {
            EnergyType _Parameter;
            List<float> _Data;
            /// <summary>
            /// Initializes a new instance of the <see cref="EnergyRecordSignal"/> class.
            /// </summary>
            /// <param name="prmParameter">The parameter.</param>
            /// <param name="prmData">The data.</param>
            /// <exception cref="System.ArgumentNullException">prmData</exception>
            internal EnergyRecordSignal(EnergyType prmParameter, List<float> prmData)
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
            public EnergyType Parameter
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
