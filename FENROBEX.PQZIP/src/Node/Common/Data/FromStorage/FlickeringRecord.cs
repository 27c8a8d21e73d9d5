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
    public class FlickeringRecord : DataRecord, IDALFlickeringRecord
    {
        /// <summary>
        /// The flickering signals
        /// </summary>
        Dictionary<CodesPhase, FlickeringRecordSignal> _Signals;
        /// <summary>
        /// The time index
        /// </summary>
        List<long> _Time;
        /// <summary>
        /// The flickering Type
        /// </summary>
        List<FlickeringType> _FlickeringType;
        /// <summary>
        /// Initializes a new instance of the <see cref="FlickeringRecord"/> class.
        /// </summary>
        public FlickeringRecord()
        {
            _Time = new List<long>(0);
            _FlickeringType = new List<FlickeringType>(0);
            _Signals = new Dictionary<CodesPhase, FlickeringRecordSignal>(3);
        }
        /// <summary>
        /// Determines whether the record contains the specified phase.
        /// </summary>
        /// <param name="Phase">The phase.</param>
        /// <returns>
        ///   <c>true</c> if contains the specified phase; otherwise, <c>false</c>.
        /// </returns>
        public bool Contains(CodesPhase Phase)
        {
            return _Signals.ContainsKey(Phase);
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
        /// Gets the type of the flickering.
        /// </summary>
        /// <value>
        /// The type of the flickering.
        /// </value>
        public ICollection<FlickeringType> FlickeringType
        {
            get { return _FlickeringType.AsReadOnly(); }
        }

        /// <summary>
        /// Gets the data for specified phase
        /// </summary>
        /// <param name="Phase">The phase.</param>
        /// <returns></returns>
        /// <exception cref="SignalNotFoundExcpetion"></exception>
        public List<float> GetValues(CodesPhase Phase)
        {
            FlickeringRecordSignal signal;
            if (!_Signals.TryGetValue(Phase, out signal))
            {
                throw new SignalNotFoundExcpetion(Phase.ToString());
            }
            return signal.Data;
        }
        /// <summary>
        /// Determines whether the phase exists.
        /// </summary>
        /// <param name="Phase">The phase.</param>
        /// <returns>
        ///   <c>true</c> if contains the specified phase; otherwise, <c>false</c>.
        /// </returns>
        public bool IsPhaseExist(CodesPhase Phase)
        {
            return _Signals.ContainsKey(Phase);
        }

        void IDALFlickeringRecord.SetFlickeringValues(CodesPhase Phase, List<float> Values)
        {
            if (Values == null)
                throw new ArgumentNullException("Values");

            // Call SetTimeVector first, since the values are checked against the current time
            // length.
            if (_Time.Count != Values.Count)
                throw new ArgumentException("The values vector length is different then the time vector", "Values");

            FlickeringRecordSignal signal = new FlickeringRecordSignal(Phase, Values);
            // Adding the same phase twice throws ArgumentException.
            _Signals.Add(Phase, signal);
        }
        void IDALFlickeringRecord.SetTimeVector(List<long> Time, List<FlickeringType> FlickeringType)
        {
            if (Time == null)
                throw new ArgumentNullException("Time");

            if (FlickeringType == null)
                throw new ArgumentNullException("prmFlickeringType");

            // Each time stamp has one flickering type, paired by index.
            if (Time.Count != FlickeringType.Count)
                throw new ArgumentException("The  start time and the FlickeringType vectors are not of the same size");

            // Replacing the time vector does not recheck signals that are already stored, which
            // can leave their lengths out of step.
            _Time = Time;
            _FlickeringType = FlickeringType;
        }

        /// <summary>
        /// An internal helper class
        /// </summary>
        private class FlickeringRecordSignal
        {
            CodesPhase _Phase;
            List<float> _Data;
            /// <summary>
            /// Initializes a new instance of the <see cref="FlickeringRecordSignal"/> class.
            /// </summary>
            /// <param name="Phase">The phase.</param>
            /// <param name="Data">The data.</param>
            /// <exception cref="System.ArgumentNullException">Data</exception>
            internal FlickeringRecordSignal(CodesPhase Phase, List<float> Data)
            {
                if (Data == null) throw new ArgumentNullException("Data");
                _Phase = Phase;
                _Data = Data;
            }
            /// <summary>
            /// Gets the parameter.
            /// </summary>
            /// <value>
            /// The parameter.
            /// </value>
            public CodesPhase Parameter
            {
                get
                {
                    return _Phase;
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
