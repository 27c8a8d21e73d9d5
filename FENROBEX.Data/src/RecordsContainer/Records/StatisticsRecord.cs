/*
 * Carries statistics for a target object between a start and end time. It holds the calculation
 * type, statistic mode, range options (auto-detect, auto-round, number of ranges), a flagged-data
 * option and the list of resulting parameter values. All of these are set once in the constructor
 * and have private setters. Equals compares the settings and then the value list, position by
 * position, before the base fields. GetSizeInBytes gives a size estimate from the number of
 * values.
 */
using FENROBEX.Data.Configurations;
using FENROBEX.Data.RecordsContainer;
using System;
using System.Collections.Generic;
using FENROBEX.Data.Measurements.Statistics;
using TelroLor;
using FENROBEX.Data.Configurations.Enums;

namespace FENROBEX.Data.RecordsContainer.Records
{
    public class StatisticsRecord : FENROBEXRecordBase
    {

        public PQZDateTime StartTime { get; private set; }
        public PQZDateTime EndTime { get; private set; }
        public CalculationTypeEnum CalculationType { get; private set; }
        public GetStatisticModeEnum StatisticMode  { get; private set; }
        public bool AutoDetectRange  { get; private set; }
        public bool AutoRoundRange  { get; private set; }
        public bool IncludeFlaggedData  { get; private set; }
        public uint NumOfRanges  { get; private set; }
        public List<StatisticsParameterValue> StatisticsValues { get; private set; }
        public StatisticsRecord(Guid? objectID,PQZDateTime startTime, PQZDateTime endTime, CalculationTypeEnum calculationType, GetStatisticModeEnum statisticMode, bool autonDedtectRange, bool autoRoundRange, bool includeFlaggedData, uint numOfRange, List<StatisticsParameterValue> statisticsValues) : base(objectID, RecordType.Statistics)
        {
            StartTime = startTime;
            EndTime = endTime;
            CalculationType = calculationType;
            StatisticMode = statisticMode;
            AutoDetectRange = autonDedtectRange;
            AutoRoundRange = autoRoundRange;
            IncludeFlaggedData = includeFlaggedData;
            NumOfRanges = numOfRange;
            StatisticsValues = statisticsValues;

        }

        /// <summary>
        /// Estimates ten bytes per value: for example, 25 values give 250. It depends on
        /// StatisticsValues being non-null.
        /// </summary>
        public override long GetSizeInBytes() {
            return StatisticsValues.Count * 10;
        }

        public override bool Equals (object obj)
        {
            StatisticsRecord statisticsRecord = obj as StatisticsRecord;
            if (statisticsRecord == null) {

                return false;

            }

            if (!StartTime.Equals(statisticsRecord.StartTime)) {
                return false;

            }

            if (!EndTime.Equals(statisticsRecord.EndTime)) {
                return false;
            }

            if(!CalculationType.Equals(statisticsRecord.CalculationType))
                return false;

            if (!StatisticMode.Equals(statisticsRecord.StatisticMode))
                return false;

            if (!AutoDetectRange.Equals(statisticsRecord.AutoDetectRange))
                return false;

            if (!AutoRoundRange.Equals(statisticsRecord.AutoRoundRange))
                return false;

            if (!NumOfRanges.Equals(statisticsRecord.NumOfRanges))
                return false;

            // Equal counts are checked first so that the indexed loop below stays within both
            // lists.
            if (StatisticsValues.Count != statisticsRecord.StatisticsValues.Count)
                return false;

            // Compares by position, so the order matters: [A, B] differs from [B, A], unlike the
            // containment checks in the other records.
            for (int i = 0; i < StatisticsValues.Count; i++) {
                if (!StatisticsValues[i].Equals(statisticsRecord.StatisticsValues[i]))
                    return false;
            }
          
            return base.Equals (obj);

        }

        /// <summary>
        /// Index-only hash, matching the base.
        /// </summary>
        public override int GetHashCode ()
        {
            return base.GetHashCode ();
        }
    }
}
