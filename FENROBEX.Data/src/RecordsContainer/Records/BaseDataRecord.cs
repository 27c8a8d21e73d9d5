using FENROBEX.Data.Common;
using FENROBEX.Data.Measurements;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Data.RecordsContainer.Records
{
    /// <summary>
    /// Base Data record contain base data and special data, set flag if available
    /// </summary>
    public class BaseDataRecord : FENROBEXRecordBase
    {
        #region Properties

        /// <summary>
        /// COmmand status, Timeout of any other parameter that has to do with command status
        /// </summary>
        public PQZStatus Status { get; private set; }
        
        /// <summary>
        /// Start time of requested data
        /// </summary>
        public PQZDateTime StartTime { get; set; }
        
        /// <summary>
        /// End time of requested data
        /// </summary>
        public PQZDateTime EndTime { get; set; }
        
        /// <summary>
        /// Start time of the data - may be differnt that start time if first Time stamp  in DataTime will result in early time
        /// </summary>
        public PQZDateTime DBStartTime { get; private set; }
        
        /// <summary>
        /// End time of the data - may be differnt that start time if first Time stamp  in DataTime will result in later time
        /// </summary>
        public PQZDateTime DBEndTime { get; private set; }
        
        /// <summary>
        /// List of all time stamps 
        /// </summary>
        public List<PQZDateTime> DataTimeStamps { get; private set; }
        
        /// <summary>
        /// container for all the measurement parameters and values (This object contains all the Data values and special flags for events)
        /// </summary>
        public MeasurementParameterAndValuesContainer MeasurementContainer{ get; private set; }

        #endregion //Properties

        #region Constructor

        /// <summary>
        /// Stores the given list and container by reference, so later changes by the caller show
        /// through this record.
        /// </summary>
        public BaseDataRecord(Guid? objectID, PQZStatus status, PQZDateTime startTime, PQZDateTime endTime,
            PQZDateTime dbStartTime, PQZDateTime dBEndTime, List<PQZDateTime> dataTimeStamps, MeasurementParameterAndValuesContainer measurementContainer) : base(objectID, RecordType.BaseData)
        {
            this.Status = status;
            this.StartTime = startTime;
            this.EndTime = endTime;
            this.DBStartTime = dbStartTime;
            this.DBEndTime = dBEndTime;
            this.DataTimeStamps = dataTimeStamps;
            this.MeasurementContainer = measurementContainer;
        }
        /// <summary>
        /// Empty result: DB times are set to PQZDateTime(0) and the list and container start empty,
        /// so AddMeasurementsToContainer and GetSizeInBytes work without null checks.
        /// </summary>
        public BaseDataRecord(Guid? objectID, PQZStatus status, PQZDateTime startTime, PQZDateTime endTime) : base(objectID, RecordType.BaseData)
        {
            this.Status = status;
            this.StartTime = startTime;
            this.EndTime = endTime;
            this.DBStartTime = new PQZDateTime(0);
            this.DBEndTime = new PQZDateTime(0);
            this.DataTimeStamps = new List<PQZDateTime>();
            this.MeasurementContainer = new MeasurementParameterAndValuesContainer();
        }

        #endregion Constructor

        /// <summary>
        /// Estimate of 8 bytes per time stamp, 10 per parameter and 4 per value cell. Example: 100
        /// stamps and 3 parameters give 800 + 30 + 1200 = 2030.
        /// </summary>
        public override long GetSizeInBytes()
        {
            return DataTimeStamps.Count * 8 + MeasurementContainer.Count * 10 + DataTimeStamps.Count * MeasurementContainer.Count * 4;
        }

        public override bool Equals(object obj)
        {
            BaseDataRecord other = obj as BaseDataRecord;

            if (other == null)
                return false;

            if (!this.StartTime.Equals(other.StartTime))
                return false;

            if (!this.EndTime.Equals(other.EndTime))
                return false;

            if (!this.DBStartTime.Equals(other.DBStartTime))
                return false;

            if (!this.DBEndTime.Equals(other.DBEndTime))
                return false;

            if (this.Status != other.Status)
                return false;

            // Two-way check: every stamp of each list must be in the other list, and each Contains
            // scans the list, so cost grows with the product of both counts.
            foreach (PQZDateTime time in other.DataTimeStamps)
            {
                if (!this.DataTimeStamps.Contains(time))
                    return false;
            }

            foreach (PQZDateTime time in this.DataTimeStamps)
            {
                if (!other.DataTimeStamps.Contains(time))
                    return false;
            }

            if (!this.MeasurementContainer.Equals(other.MeasurementContainer))
                return false;

            return base.Equals(obj);
        }

        /// <summary>
        /// Hash comes only from the base, so records that differ only in times, status or data
        /// share a hash; Equals still tells them apart.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Merges without overwriting: a parameter already present keeps its values and status, and
        /// a parameter whose lookup returns null is skipped.
        /// </summary>
        public void AddMeasurementsToContainer(MeasurementParameterAndValuesContainer additionalMeasurementContainer)
        {
            foreach (MeasurementParameterBase param in additionalMeasurementContainer.GetAllMeasurementsParameter())
            {
                if (!MeasurementContainer.IsParameterExist(param))
                {
                    MeasurementParameterAndValues paramAndValues = additionalMeasurementContainer.GetMeasurementValue(param);
                    if (paramAndValues != null)
                        MeasurementContainer.Add(param, paramAndValues.MeasurementValues, paramAndValues.Status);
                }
            }
        }
    }
}
