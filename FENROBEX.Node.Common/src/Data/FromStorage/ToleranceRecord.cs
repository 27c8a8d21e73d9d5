using System;
using System.Collections.Generic;

using FENROBEX.Server.Common.Data;
using ENUM = FENROBEX.Server.Common.Data.Enums;

namespace FENROBEX.Node.Common.Data.FromStorage
{
    /// <summary>
    /// Data record that holds a vector of tolerance data from the DAL
    /// </summary>
    public class ToleranceRecord : FENROBEX.Server.Common.Data.DataRecord, IDALToleranceRecord
    {
        private Dictionary<ENUM.BinaryParameter, List<float>> _ToleranceData;
        private Dictionary<FENROBEX.Server.Common.Data.Enums.BinaryParameter, List<float>> _FactorData;

        private List<long> _StartTime;
        private List<long> _EndTime;
        private List<int> _NumberOfCycles;

        public ToleranceRecord()
            : base()
        {
            _StartTime = new List<long>(0);
            _EndTime = new List<long>(0);
            _NumberOfCycles = new List<int>(0);

            _ToleranceData = new Dictionary<ENUM.BinaryParameter, List<float>>(8);
            _FactorData = new Dictionary<ENUM.BinaryParameter, List<float>>(8);
        }

        /// <summary>
        /// Checks if a tolerance parameter code is contained in this record
        /// </summary>
        /// <param name="prmParameter">The parameter code</param>
        /// <returns><b>true</b> if this record contain the parameter, otherwise <b>false</b></returns>
        public bool Contains(FENROBEX.Server.Common.Data.Enums.BinaryParameter prmParameter)
        {
            // This checks only the tolerance dictionary. A parameter can still be missing from the
            // factor data.
            return _ToleranceData.ContainsKey(prmParameter);
        }

        /// <summary>
        /// Start time vector
        /// </summary>
        public List<long> StartTime
        {
            get { return _StartTime; }
        }
        /// <summary>
        /// End time vector
        /// </summary>
        public List<long> EndTime
        {
            get { return _EndTime; }
        }
        /// <summary>
        /// Time in number of cycles vector
        /// </summary>
        public List<int> NumberOfCycles
        {
            get { return _NumberOfCycles; }
        }

        /// <summary>
        /// No of time vector items
        /// </summary>
        public int Count
        {
            get { return _StartTime.Count; }
        }

        /// <summary>
        /// Returns the tolerance vector for a given parameter
        /// </summary>
        /// <param name="prmParam">The parameter code</param>
        /// <returns>A vector that has the each element correspoding to time vector</returns>
        public List<float> GetParamToleranceVector(ENUM.BinaryParameter prmParam)
        {
            // Throws KeyNotFoundException for a parameter that was never set, so call Contains
            // first.
            return _ToleranceData[prmParam];
        }

        /// <summary>
        /// Returns that factor vector for a given parameter
        /// </summary>
        /// <param name="prmParam">The parameter code</param>
        /// <returns>A vector that has the each element correspoding to time vector</returns>
        public List<float> GetParamFactorVector(ENUM.BinaryParameter prmParam)
        {
            return _FactorData[prmParam];
        }

        /// <summary>
        /// Extract the parameters in the dictionary of tolerance values
        /// </summary>
        /// <returns></returns>
        public System.Collections.Generic.ICollection<ENUM.BinaryParameter> GetCodes()
        {
            return _ToleranceData.Keys;
        }

        #region IDALToleranceRecord Members

        /// <summary>
        /// The time vector has to be set before this call, because the length check compares
        /// against StartTime. Adding the same parameter twice throws, since Dictionary.Add rejects
        /// duplicate keys.
        /// </summary>
        void IDALToleranceRecord.SetToleranceValues(FENROBEX.Server.Common.Data.Enums.BinaryParameter prmParameter, List<float> prmData)
        {
            if (prmData == null)
                throw new ArgumentNullException("prmData");
            if (_StartTime.Count != prmData.Count)
                throw new ArgumentException("The Data vector length is different then the time vector", "prmData");

            _ToleranceData.Add(prmParameter, prmData);
        }

        void IDALToleranceRecord.SetFactorValues(FENROBEX.Server.Common.Data.Enums.BinaryParameter prmParameter, List<float> prmData)
        {
            if (prmData == null)
                throw new ArgumentNullException("prmData");
            if (_StartTime.Count != prmData.Count)
                throw new ArgumentException("The Data vector length is different then the time vector", "prmData");

            _FactorData.Add(prmParameter, prmData);
        }

        /// <summary>
        /// The caller's lists are stored by reference. The cycle count vector is not checked
        /// against the time length, and vectors added earlier are not checked again.
        /// </summary>
        void IDALToleranceRecord.SetTimeVector(List<long> prmStartTime, List<long> prmEndTime, List<int> prmNumberOfCycles)
        {
            if (prmStartTime == null)
                throw new ArgumentNullException("prmStartTime");
            if (prmEndTime == null)
                throw new ArgumentNullException("prmEndTime");
            if (prmNumberOfCycles == null)
                throw new ArgumentNullException("prmNumberOfCycles");

            if (prmStartTime.Count != prmEndTime.Count)
                throw new ArgumentException("The start and end time vectors are not of the same size");

            _StartTime = prmStartTime;
            _EndTime = prmEndTime;
            _NumberOfCycles = prmNumberOfCycles;
        }

        #endregion
    }
}
