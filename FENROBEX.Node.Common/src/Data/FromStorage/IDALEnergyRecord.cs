using System;
using System.Collections.Generic;
using FENROBEX.Server.Common.Data.Enums;

namespace FENROBEX.Node.Common.Data.FromStorage
{
    /// <summary>
    /// Represents an energy data record
    /// </summary>
    public interface IDALEnergyRecord : FENROBEX.Server.Common.Data.IDALDataRecord
    {
        /// <summary>
        /// Returns the record's start time vector
        /// </summary>
        List<long> StartTime { get;}
        /// <summary>
        /// Returns the record's end time vector
        /// </summary>
        List<long> EndTime { get;}
        /// <summary>
        /// Returns the record's values by the requested parameter
        /// </summary>
        /// <param name="prmParamater"></param>
        /// <returns></returns>
        List<float> GetValues(FENROBEX.Server.Common.Data.Enums.EnergyType prmParamater);
        
        /// <summary>
        /// Whether the parameter is contained in the record
        /// </summary>
        /// <param name="prmParamater"></param>
        /// <returns></returns>
        bool Contains(FENROBEX.Server.Common.Data.Enums.EnergyType prmParamater);

        /// <summary>
        /// Sets the appropriate parameter's values
        /// </summary>
        /// <remarks>The length of the values array should be the same as the time vector
        /// An ArgumentException is thrown if not equal</remarks>
        /// <param name="prmParamater"></param>
        /// <param name="prmValues"></param>
        void SetEnergyValues(FENROBEX.Server.Common.Data.Enums.EnergyType prmParamater, List<float> prmValues);

        /// <summary>
        /// Sets the record's time vector
        /// </summary>
        /// <remarks>
        ///  This should be called prior to <see cref="IDALEnergyRecord.SetEnergyValues"/>
        ///  or an ArgumentException will be thrown</remarks>
        /// <param name="prmStartTime"></param>
        /// <param name="prmEndTime"></param>
        void SetTimeVector(List<long> prmStartTime, List<long> prmEndTime);
    }

}
