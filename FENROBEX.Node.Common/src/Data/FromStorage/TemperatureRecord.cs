/*
 * Holds temperature readings read back from storage. A single Time vector is shared by every
 * TemperatureParameter, and each parameter maps to a float list with one value per time entry. The
 * IDALTemperatureRecord setters are explicit interface members, so a loader must call
 * SetTimeVector first and then SetTemperatureValues, which rejects any list whose length differs
 * from the current Time count. Readers test with Contains and fetch with GetValues, which throws
 * SignalNotFoundExcpetion for an absent parameter.
 */
using System;
using System.Collections.Generic;

namespace FENROBEX.Node.Common.Data.FromStorage
{
    public class TemperatureRecord:FENROBEX.Server.Common.Data.DataRecord,FENROBEX.Node.Common.Data.FromStorage.IDALTemperatureRecord
    {
        /// <summary>
        /// Pairs one parameter with its value list, keeping the caller's list reference.
        /// </summary>
        private class TemperatureRecordSignal
        {
            private FENROBEX.Server.Common.Data.Enums.TemperatureParameter _Parameter;
            private List<float> _Data;

            internal TemperatureRecordSignal(FENROBEX.Server.Common.Data.Enums.TemperatureParameter prmParameter, List<float> prmData)
            {
                if (prmData == null)
                {
                    throw new ArgumentNullException("prmData");
                }

                _Parameter = prmParameter;
                _Data = prmData;
            }

            public FENROBEX.Server.Common.Data.Enums.TemperatureParameter Parameter
            {
                get { return _Parameter; }
            }

            public List<float> Data
            {
                get { return _Data;}
            }

        }

        /// <summary>
        /// Holds one signal per parameter. A second SetTemperatureValues call for the same
        /// parameter throws ArgumentException from Dictionary.Add.
        /// </summary>
        private Dictionary<FENROBEX.Server.Common.Data.Enums.TemperatureParameter, TemperatureRecordSignal> _Signals;
        private List<long> _Time;


        #region Constructor

        public TemperatureRecord()
        : base()
        {
            // Time stays empty until SetTimeVector runs, so only an empty values list can be
            // stored before then.
            _Time = new List<long>(0);
            _Signals = new Dictionary<FENROBEX.Server.Common.Data.Enums.TemperatureParameter, TemperatureRecordSignal>(3);
        }
  
        #endregion Constructor

        #region IDALTemperatureRecord Members
        
        /// <summary>
        /// Whether the parameter is contained in the binary file
        /// </summary>
        /// <param name="prmParamater"></param>
        /// <returns></returns>
        public bool Contains(FENROBEX.Server.Common.Data.Enums.TemperatureParameter prmParamater)
        {
            return _Signals.ContainsKey(prmParamater);
        }

        /// <summary>
        /// Returns the record's values by the requested parameter.
        /// SignalNotFoundExcpetion is thrown if the parameters doesn't exist in the record
        /// </summary>
        /// <param name="prmParamater"></param>
        /// <returns></returns>
        public List<float> GetValues(FENROBEX.Server.Common.Data.Enums.TemperatureParameter prmParamater)
        {
            if (!_Signals.ContainsKey(prmParamater))
            {
                throw new SignalNotFoundExcpetion(prmParamater.ToString());
            }

            // Returns the stored list itself, not a copy.
            return _Signals[prmParamater].Data;
        }

        #endregion IDALTemperatureRecord Members

        #region IDALTemperatureRecord Members

        public List<long> Time
        {
            get { return _Time; }
        }

        void FENROBEX.Node.Common.Data.FromStorage.IDALTemperatureRecord.SetTemperatureValues(FENROBEX.Server.Common.Data.Enums.TemperatureParameter prmParamater, List<float> prmValues)
        {
            if (prmValues == null)
            {
                throw new ArgumentNullException("prmValues");
            }

            // For example, with 144 time entries, 144 values are accepted and 143 throw.
            if (_Time.Count != prmValues.Count)
            {
                throw new ArgumentException("The values vector length is different then the time vector", "prmValues");
            }

            TemperatureRecordSignal TempSignal = new TemperatureRecordSignal(prmParamater, prmValues);
            _Signals.Add(prmParamater, TempSignal);
        }

        /// <summary>
        /// Any non-null list is accepted, including an empty one, and it is kept by reference.
        /// Existing signals are not checked against the new length.
        /// </summary>
        void FENROBEX.Node.Common.Data.FromStorage.IDALTemperatureRecord.SetTimeVector(List<long> prmTime)
        {
            if (prmTime == null)
            {
                throw new ArgumentNullException("prmTime");
            }
            
            _Time = prmTime;
        }

        #endregion
    }
}
