using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Measurements;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Data.RecordsContainer.Records
{
    /// <summary>
    /// Request base data from DB - request for aggregated or waveform data
    /// </summary>
    public class GetBaseDataRecord : FENROBEXRecordBase
    {
        #region Properties

        /// <summary>
        /// Start DataTime of request
        /// </summary>
        public long StartTime { get; private set; }
        
        /// <summary>
        /// End DataTime of request
        /// </summary>
        public long EndTime { get; private set; }
        
        /// <summary>
        /// Types of requested measureents
        /// </summary>
        public List<MeasurementParameterBase> Parameters { get; private set; }
        
        /// <summary>
        /// Type of calculation used - 10/12 cycles or 150/180 cycles (RMS)
        /// </summary>
        public CalculationTypeEnum CalculationType { get; private set; }

        /// <summary>
        /// Flag that indicates if we request RTA
        /// </summary>
        public bool IsRTA { get; set; } //Real Time Aggregate

        /// <summary>
        /// Requested number of points
        /// </summary>
        public int WhishedPoints { get; set; }

        /// <summary>
        /// UTC offset of the Source
        /// </summary>
        public long UTCOffset { get; private set; }

        /// <summary>
        /// Time zone ID
        /// </summary>
        public uint? TimeZoneID { get; private set; }

        /// <summary>
        /// Filter the requested data
        /// </summary>
        public FiltersGroup Filter { get; private set; }

        /// <summary>
        /// Indicates the source supports filters group feature
        /// i.e if the request received from FENROBEX -> true
        /// else if the request received from REST-WCF -> false
        /// </summary>
        public bool SupportGroupFilters { get; private set; }

        /// <summary>
        /// indicates the start point of the query - Monday/Sunday
        /// </summary>
        public bool IsMondayStartOfWeek { get; private set; }

        /// <summary>
        /// indicates the max number of data point will be taken
        /// </summary>
        public bool IsMaxNumOfPoints { get; private set; }
        /// <summary>
        /// Defaults to PolyPhase through the constructor. It is not part of Equals.
        /// </summary>
        public FlaggingApproachEnum FlaggingApproach { get; private set; }

        #endregion //Properties

        #region Constructors

        /// <summary>
        /// Constructor for RequestFilterBaseData (record)
        /// </summary>
        /// <param name="objectID"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="parameters"></param>
        /// <param name="calculationType"></param>
        /// <param name="whishedPoints"></param>
        /// <param name="utcOffset">Number of hours UTC plus. (minus should be negative)</param>
        /// <param name="classFilter"></param>
        /// <param name="isRTA"></param>
        /// <param name="timeZoneID"></param>
        /// <param name="isMaxNumOfPoints"></param>
        /// <param name="isMondayStartOfWeek"></param>
        /// <param name="flaggingApproach"></param>
        /// <param name="supportGroupFilter"></param>
        public GetBaseDataRecord(Guid? objectID, long startTime, long endTime,
            List<MeasurementParameterBase> parameters, CalculationTypeEnum calculationType, int whishedPoints = 0,
            long utcOffset = long.MinValue, FiltersGroup classFilter = null, bool isRTA = false,uint? timeZoneID = null, bool isMaxNumOfPoints = false, bool isMondayStartOfWeek = false, FlaggingApproachEnum flaggingApproach = FlaggingApproachEnum.PolyPhase,bool supportGroupFilter = true)
          :base(objectID, RecordType.GetBaseData)
        {
            this.StartTime = startTime;
            this.EndTime = endTime;
            this.Parameters = parameters;
            this.CalculationType = calculationType;
            this.WhishedPoints = whishedPoints;
            this.UTCOffset = utcOffset;
            this.Filter = classFilter;
            this.IsRTA = isRTA;
            this.TimeZoneID = timeZoneID;
            this.IsMaxNumOfPoints = isMaxNumOfPoints;
            this.IsMondayStartOfWeek = isMondayStartOfWeek;
            this.FlaggingApproach = flaggingApproach;
            this.SupportGroupFilters = supportGroupFilter;
        }

        #endregion //Constructors

        #region Methods

        /// <summary>
        /// Filter, IsRTA, FlaggingApproach and SupportGroupFilters are not compared, so two
        /// requests that differ only in these count as equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            GetBaseDataRecord other = obj as GetBaseDataRecord;
            if (other == null)
                return false;

            if (!this.StartTime.Equals(other.StartTime))
                return false;

            if (!this.EndTime.Equals(other.EndTime))
                return false;

            if (!this.CalculationType.Equals(other.CalculationType))
                return false;

            if (!this.WhishedPoints.Equals(other.WhishedPoints))
                return false;

            if (!this.UTCOffset.Equals(other.UTCOffset))
                return false;

            if (!this.IsMondayStartOfWeek.Equals(other.IsMondayStartOfWeek))
                return false;

            if (!this.IsMaxNumOfPoints.Equals(other.IsMaxNumOfPoints))
                return false;

            if (!this.TimeZoneID.Equals(other.TimeZoneID))
                return false;

            // Only checks that other's parameters are a subset of this one's; a request with extra
            // parameters still equals a narrower one.
            foreach (MeasurementParameterBase param in other.Parameters)
            {
                if (!Parameters.Contains(param))
                    return false;
            }

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #endregion Methods
    }
}
