/*
 * Holds the live data for one measurement parameter of a component. Subclasses decide how values
 * are stored. The base class records when the parameter was last requested, when data last
 * arrived, and a status, and it works out the value type from the parameter itself.
 * RegularDataParameter instances have their timestamps read periodically by
 * BaseComponentInstantData.
 */
using System.Collections.Generic;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.CustomParameter;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Server.Components;
using TelroLor;

namespace FENROBEX.Server.Common.InstantData
{
    /// <summary>
    /// Base class for all data parameters. Used in InstantDataManager.
    /// </summary>
    public abstract class DataParameterBase
    {
        /// <summary>
        /// Measurement parameter
        /// </summary>
        public MeasurementParameterBase Parameter { get; private set; }
        /// <summary>
        /// Tick count of the last request. BaseComponentInstantData removes a RegularDataParameter
        /// whose value here is two minutes or more behind the current UTC ticks.
        /// </summary>
        public long LastTimeRequested { get; set; }

        public PQZStatus Status { get; set; }
        /// <summary>
        /// Tick count of the last data arrival, set only through UpdateTimeAndStatus. Ten seconds
        /// or more without an arrival makes BaseComponentInstantData replace the values with a
        /// single NoValue.
        /// </summary>
        public long LastTimeArrived { get; set; }

        /// <summary>
        /// CTOR
        /// </summary>
        public DataParameterBase(MeasurementParameterBase param)
        {
            Parameter = param;
            FENROBEXType type = this.GetType();

            // The status stays ErrorFromReader until the first subclass update calls
            // UpdateTimeAndStatus.
            Status = PQZStatus.ErrorFromReader;
        }

        public abstract void UpdateValues(List<BaseValue> newValues, int numOfNewTimeSamples, int numOfTotalTimeSamples, bool update);
        public abstract List<BaseValue> GetCopyValuesList();

        public abstract void Clear(int numOfPointsRoRemoveFromStart);

        public abstract void Clear();


        protected void UpdateTimeAndStatus()
        {
            LastTimeArrived = PQZDateTime.NowTelroLor.TicksTelroLor;
            Status = PQZStatus.Default;  
        }

        /// <summary>
        /// Standard parameters get their type from their group through the factory. Any parameter
        /// that is not a StandardMeasurementParameter is handled as a CustomMeasurementParameter.
        /// </summary>
        public FENROBEXType GetType()
        {
            FENROBEXType type;
            if (Parameter as StandardMeasurementParameter != null)
            {
                type = MeasurementParameterFactory.GetTypeFromGroup((Parameter as StandardMeasurementParameter).Group);
            }
            else //custom
            {
                type = (Parameter as CustomMeasurementParameter).Type;
            }
            return type;
        }
    }
}
