/*
 * Holds energy readings read back from storage as parallel vectors. A start-time list and an
 * end-time list have equal length, and each EnergyType present has a float list with one value per
 * time slot. The loader fills the record through the explicitly implemented IDALEnergyRecord
 * setters, which are reachable only through an interface reference. SetTimeVector has to come
 * first, because SetEnergyValues rejects any values list whose length differs from the current
 * start-time count. Readers test for a parameter with Contains or ValueExists before calling
 * GetValues.
 */
using System;
using System.Collections.Generic;

namespace FENROBEX.Node.Common.Data.FromStorage
{
    public class EnergyRecord : FENROBEX.Server.Common.Data.DataRecord, FENROBEX.Node.Common.Data.FromStorage.IDALEnergyRecord
    {

        /// <summary>
        /// Pairs one parameter with its value list. The constructor stores the caller's list
        /// reference itself.
        /// </summary>
        private class EnergyRecordSignal
        {
            private FENROBEX.Server.Common.Data.Enums.EnergyType _Parameter;
            private List<float> _Data;

            internal EnergyRecordSignal(FENROBEX.Server.Common.Data.Enums.EnergyType prmParameter, List<float> prmData)
            {
                if (prmData == null)
                {
                    throw new ArgumentNullException("prmData");
                }

                _Parameter = prmParameter;
                _Data = prmData;
            }

            public FENROBEX.Server.Common.Data.Enums.EnergyType Parameter
            {
                get { return _Parameter; }
            }

            public List<float> Data
            {
                get { return _Data;}
            }

        }

        /// <summary>
        /// Holds at most one signal per parameter. SetEnergyValues uses Dictionary.Add, so setting
        /// the same parameter twice throws ArgumentException.
        /// </summary>
        private Dictionary<FENROBEX.Server.Common.Data.Enums.EnergyType, EnergyRecordSignal> _Signals;
        private List<long> _StartTime;
        private List<long> _EndTime;


        #region Constructor

        public EnergyRecord()
        : base()
        {
            // Both time vectors start empty and stay so until SetTimeVector replaces them. Any
            // SetEnergyValues call before then succeeds only with an empty values list.
            _StartTime = new List<long>(0);
            _EndTime = new List<long>(0);
            _Signals = new Dictionary<FENROBEX.Server.Common.Data.Enums.EnergyType, EnergyRecordSignal>(3);
        }
  
        #endregion Constructor

        #region IDALEnergyRecord Members
        
        /// <summary>
        /// Whether the parameter is contained in the binary file
        /// </summary>
        /// <param name="prmParamater"></param>
        /// <returns></returns>
        public bool Contains(FENROBEX.Server.Common.Data.Enums.EnergyType prmParamater)
        {
            return _Signals.ContainsKey(prmParamater);
        }

        /// <summary>
        /// Returns the record's start time vector
        /// </summary>
        public List<long> StartTime
        {
            get { return _StartTime;}
        }

        /// <summary>
        /// Returns the record's end time vector
        /// </summary>
        public List<long> EndTime
        {
            get { return _EndTime;}
        }

        /// <summary>
        /// Returns the record's values by the requested parameter.
        /// SignalNotFoundExcpetion is thrown if the parameters doesn't exist in the record
        /// </summary>
        /// <param name="prmParamater"></param>
        /// <returns></returns>
        public List<float> GetValues(FENROBEX.Server.Common.Data.Enums.EnergyType prmParamater)
        {
            if (!_Signals.ContainsKey(prmParamater))
            {
                // The exception message carries the parameter's ToString text.
                throw new SignalNotFoundExcpetion(prmParamater.ToString());
            }

            // Returns the stored list itself, so changes a caller makes to it show up in later
            // GetValues calls.
            return _Signals[prmParamater].Data;
        }

        /// <summary>
        /// Whether the requested parameter exists
        /// </summary>
        /// <param name="prmParamater"></param>
        /// <returns></returns>
        public bool ValueExists(FENROBEX.Server.Common.Data.Enums.EnergyType prmParamater)
        {
            // Gives the same answer as Contains.
            if (_Signals.ContainsKey(prmParamater))
            {
                return true;
            }

            return false;
        }

        #endregion IDALEnergyRecord Members

        #region IDALEnergyRecord Members

        void FENROBEX.Node.Common.Data.FromStorage.IDALEnergyRecord.SetEnergyValues(FENROBEX.Server.Common.Data.Enums.EnergyType prmParamater, List<float> prmValues)
        {
            if (prmValues == null)
            {
                throw new ArgumentNullException("prmValues");
            }

            // Values are checked against the start-time count only. For example, with 96 time
            // slots, a list of 96 values is stored and a list of 95 throws.
            if (_StartTime.Count != prmValues.Count)
            {
                throw new ArgumentException("The values vector length is different then the time vector", "prmValues");
            }

            EnergyRecordSignal EnergySignal = new EnergyRecordSignal(prmParamater, prmValues);
            _Signals.Add(prmParamater, EnergySignal);
        }

        /// <summary>
        /// Replaces both vectors by reference once they pass the null and equal-length checks.
        /// Signals already stored are not checked again against the new length.
        /// </summary>
        void FENROBEX.Node.Common.Data.FromStorage.IDALEnergyRecord.SetTimeVector(List<long> prmStartTime, List<long> prmEndTime)
        {
            if (prmStartTime == null)
            {
                throw new ArgumentNullException("prmStartTime");
            }

            if (prmEndTime == null)
            {
                throw new ArgumentNullException("prmEndTime");
            }

            if (prmStartTime.Count != prmEndTime.Count)
            {
                throw new ArgumentException("The start and end time vectors are not of the same size");
            }

            _StartTime = prmStartTime;
            _EndTime = prmEndTime;
        }

        #endregion
    }
}
