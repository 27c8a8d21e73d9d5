using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements.Statistics;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Data.RecordsContainer.Records
{
    /// <summary>
    /// Request records from DB - applies to trend analysis i.e statistic data
    /// </summary>
    public class GetStatisticsRecord : FENROBEXRecordBase
    {
        #region Properties

        /// <summary>
        /// Start DataTime
        /// </summary>
        public PQZDateTime StartTime { get; private set; }
        
        /// <summary>
        /// End DataTime
        /// </summary>
        public PQZDateTime EndTime { get; private set; }
        
        /// <summary>
        /// List of measurements (which may include range) - The parameters to return trends for.
        /// </summary>
        public List<StatisticsMeasurementParameter> Parameters { get; private set; }
        
        /// <summary>
        /// Number of ranges to split high speed data into
        /// </summary>
        public uint NumOfRanges { get; private set; }
        
        /// <summary>
        /// Low percentage cutoff. For basic trends, this is the low percentage of normal range. For high speed
        /// data it is the percentage of each range. E.g. range 0-10 -> 0-1, 1-2 -> 0.1-0.2
        /// </summary>
        public float PercentageLow { get; private set; }
        
        /// <summary>
        /// High percentage cutoff. See PercentageLow description.
        /// </summary>
        public float PercentageHigh { get; private set; }
        
        /// <summary>
        /// Type of calculation (10/12 Cycels or 150/180 Cycels)
        /// </summary>
        public CalculationTypeEnum CalculationType { get; private set; }
        
        /// <summary>
        /// Indicates how to calculate the Statistic Data
        /// LINEAR - Defalut mode - regular Min/Max/Average algorithm
        /// EQUAL_RANGES - split the data into ranges according to range_split_seconds. and get same number of Events to each range
        /// </summary>
        public GetStatisticModeEnum StatisticMode { get; private set; }
        
        /// <summary>
        /// Flag for auto detect range and split
        /// </summary>
        public bool AutoDetectRange { get; private set; }
        
        /// <summary>
        /// Flag if to round range 
        /// </summary>
        public bool AutoRoundRange { get; private set; }
        
        /// <summary>
        /// Flag to include flagged data
        /// </summary>
        public bool IncludeFlaggedData { get; private set; }

        #endregion //Properties

        #region Constructors

        /// <summary>
        /// Build GetRangeData -> getStatistics request
        /// </summary>
        /// <param name="objectID"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="parameters"></param>
        /// <param name="numOfRange"></param>
        /// <param name="percentageLow"></param>
        /// <param name="percentageHigh"></param>
        /// <param name="calculationType"></param>
        /// <param name="statisticMode"></param>
        /// <param name="autoDetectRange"></param>
        /// <param name="autoRoundRange"></param>
        /// <param name="includeFlaggedData"></param>
        public GetStatisticsRecord(Guid? objectID, PQZDateTime startTime, PQZDateTime endTime, List<StatisticsMeasurementParameter> parameters,
            uint numOfRange, float percentageLow, float percentageHigh, CalculationTypeEnum calculationType, GetStatisticModeEnum statisticMode,
            bool autoDetectRange, bool autoRoundRange, bool includeFlaggedData)
            : base(objectID, RecordType.GetStatistics)
        {
            // NumOfRanges and the percentages are stored as given; no range or order check is made
            // between low and high.
            this.StartTime = startTime;
            this.EndTime = endTime;
            this.Parameters = parameters;
            this.CalculationType = calculationType;
            this.StatisticMode = statisticMode;
            this.AutoDetectRange = autoDetectRange;
            this.AutoRoundRange = autoRoundRange;
            this.IncludeFlaggedData = includeFlaggedData;
            this.NumOfRanges = numOfRange;
            this.PercentageLow = percentageLow;
            this.PercentageHigh = percentageHigh;
        }

        /// <summary>
        /// GetStatisticsRecord constructor
        /// </summary>
        /// <param name="objectID"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="parameters"></param>
        /// <param name="calculationType"></param>
        public GetStatisticsRecord(Guid? objectID, PQZDateTime startTime, PQZDateTime endTime, List< StatisticsMeasurementParameter> parameters, CalculationTypeEnum calculationType)
        : base(objectID, RecordType.GetStatistics)
        {
            this.StartTime = startTime;
            this.EndTime = endTime;
            this.Parameters = parameters;
            this.CalculationType = calculationType;
            this.StatisticMode = GetStatisticModeEnum.LINEAR;
            this.AutoDetectRange = false;
            this.AutoRoundRange = false;
            this.IncludeFlaggedData = true;
            this.NumOfRanges = 0;
            this.PercentageLow = 0;
            this.PercentageHigh = 0;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Compares all request fields, including IncludeFlaggedData and the parameter lists.
        /// </summary>
        public override bool Equals(object obj)
        {
            GetStatisticsRecord other = obj as GetStatisticsRecord;
            if (other == null)
                return false;

            if (!this.StartTime.Equals(other.StartTime))
                return false;

            if (!this.EndTime.Equals(other.EndTime))
                return false;

            if (this.NumOfRanges != other.NumOfRanges)
                return false;

            if(!this.CalculationType.Equals(other.CalculationType))
                return false;

            if (!this.StatisticMode.Equals(other.StatisticMode))
                return false;

            if (!this.AutoDetectRange.Equals(other.AutoDetectRange))
                return false;

            if (!this.AutoRoundRange.Equals(other.AutoRoundRange))
                return false;

            if (!this.IncludeFlaggedData.Equals(other.IncludeFlaggedData))
                return false;

            // float Equals is exact, so a value that is only close, such as 0.1 from a different
            // calculation, counts as different.
            if (!this.PercentageLow.Equals(other.PercentageLow))
                return false;

            if (!this.PercentageHigh.Equals(other.PercentageHigh))
                return false;

            // Parameter check is two-way: each side's parameters must all be found in the other.
            foreach (StatisticsMeasurementParameter param in other.Parameters)
            {
                if (!Parameters.Contains(param))
                    return false;
            }

            foreach (StatisticsMeasurementParameter param in Parameters)
            {
                if (!other.Parameters.Contains(param))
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
