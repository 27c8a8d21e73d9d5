/*
 * Bundles the settings of one compliance evaluation into a single object that the constructor
 * fills and other code then reads. Identity, version, task and report-image fields, the parameter
 * list, the event IDs and the configuration containers have private setters, so only the
 * constructor assigns them. The time spans, availability threshold, report limits and several
 * flags stay writable afterwards. Every collection is kept as the reference passed in, so the
 * caller and this object share the same lists and maps.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Data.Configurations;
using TelroLor;
using FENROBEX.PowerQuality.Enums;

namespace FENROBEX.PowerQuality.Rules
{
    public class ComplianceData
    {
        public const int CUSTOM_RESULT_START_NUM = 1000;

        public string ComplianceCode
        {
            get;
            set;
        }

        public string ComplianceName
        {
            get;
            set;
        }

        public Version ComplianceVersion
        {
            get;
            private set;
        }

        public PQZTimeSpan EvaluationPeriod
        {
            get;
            set;
        }

        public PQZTimeSpan ClientRequestSlidingWindow
        {
            get;
            set;
        }

        public PQZTimeSpan SlidingWindow
        {
            get;
            set;
        }

        public PQZTimeSpan SyncByTimeSinceMidnight
        {
            get;
            set;
        }

        public float MinDataAvailability
        {
            get;
            set;
        }

        public bool IsStoreComplianceIfBelowMinDataAvailability
        {
            get;
            set;
        }

        public List<ComplianceParam> ComplianceParamList
        {
            get;
            private set;
        }

        /// <summary>
        /// The constructor does not assign this, so it stays false until a caller sets it. The same
        /// holds for IsNeedToIgnoreExistanceOfLessThan60SecPrm and SyncToFirstDayOfTheWeek.
        /// </summary>
        public bool IsAllPrmsFlagEventsTheSame
        {
            get;
            set;
        }

        public bool IsEventCountLimitIsConstant
        {
            get;
            private set;
        }

        public bool IsNeedToShowDataAvailabilityInReport
        {
            get;
            private set;
        }

        public bool IsNeedTotalEventsTableSummary
        {
            get;
            private set;
        }

       /// <summary>
       /// Is 10 when the constructor's last, optional argument is omitted.
       /// </summary>
       public Int16 NumOfMinToCalcAvg
        {
            get;
            set;
        }

        public string TaskCode
        {
            get;
            private set;
        }

        public Version TaskVersion
        {
            get;
            private set;
        }

        public string ReportImagePath
        {
            get;
            private set;
        }
        public int MaxNumOfEventsInReportSummary
        {
            get;
            set;
        }
        public PQZTimeSpan EventsAggDuration
        {
            get;
            set;
        }
        public bool IsFastModeForLessThan60SecPrmsEnabled
        {
            get;
            private set;
        }
        public bool IsNeedToIgnoreExistanceOfLessThan60SecPrm
        {
            get;
            set;
        }
        public bool SyncToFirstDayOfTheWeek
        {
            get;
            set;
        }
        public AdditionalReportInfo AdditionalReportInfo
        {
            get;
            set;
        }
        public AdditionalClientInfo AdditionalClientInfo
        {
            get;
            set;
        }
        /// <summary>
        /// The private setter only fixes which list is held; callers can still change its contents
        /// through the getter.
        /// </summary>
        public List<uint> EventsIDForCompliance
        {
            get;
            private set;
        }
        public ConfigurationParameterAndValueContainer ConfigurationsForCompliance
        {
            get;
            private set;
        }
        public Dictionary<string, float> ConfigToValForReportMap
        {
            get;
            private set;
        }
        public List<string> MsrPrmNotInRules
        {
            get;
            set;
        }

        /// <summary>
        /// Each argument is stored in its matching property without checks, so null lists, maps or
        /// spans are kept as given. Several neighbouring parameters share a type: evaluationPeriod,
        /// slidingWindow, clientReqSlidingWindow and syncByTimeSinceMidnight are all PQZTimeSpan,
        /// and four bools follow complianceParamList. Passing them in the wrong order therefore
        /// compiles without error.
        /// </summary>
        public ComplianceData(string complianceCode, string complianceName, Version complianceVersion, string taskCode, Version taskVersion, PQZTimeSpan evaluationPeriod, PQZTimeSpan slidingWindow, 
                                PQZTimeSpan clientReqSlidingWindow, PQZTimeSpan syncByTimeSinceMidnight, float minDataAvailability, List<ComplianceParam> complianceParamList, 
                                bool isFastModeForLessThan60SecPrmsEnabled, bool isNeedTotalEventsTableSummary, bool isNeedToShowDataAvailabilityInReport,
                                bool isEventCountLimitIsConstant,List<uint> eventsForCompliance, ConfigurationParameterAndValueContainer configurationsForCompliance,
                                Dictionary<string, float> configToValForReport, PQZTimeSpan eventsAggDuration , int maxNumOfEventsInReportSummary, List<string> msrPrmNotInRules, 
                                string reportImagePath, AdditionalReportInfo additionalReportInfo, AdditionalClientInfo additionalClientInfo, Int16 numOfMinToCalcAvg = 10)
        {
            ComplianceCode = complianceCode;
            ComplianceName = complianceName;
            EvaluationPeriod = evaluationPeriod;
            SlidingWindow = slidingWindow;
            ComplianceVersion = complianceVersion;
            ClientRequestSlidingWindow = clientReqSlidingWindow;
            MaxNumOfEventsInReportSummary = maxNumOfEventsInReportSummary;
            EventsAggDuration = eventsAggDuration;
            SyncByTimeSinceMidnight = syncByTimeSinceMidnight; 
            MinDataAvailability = minDataAvailability;
            NumOfMinToCalcAvg = numOfMinToCalcAvg;
            IsNeedTotalEventsTableSummary = isNeedTotalEventsTableSummary;
            IsEventCountLimitIsConstant = isEventCountLimitIsConstant;
            IsNeedToShowDataAvailabilityInReport = isNeedToShowDataAvailabilityInReport;
            // Keeps the caller's list reference rather than a copy, so later edits to its contents
            // by either side are seen by both. The same applies to the lists and maps assigned
            // below.
            ComplianceParamList = complianceParamList;
            EventsIDForCompliance = eventsForCompliance;
            TaskCode = taskCode;
            TaskVersion = taskVersion;
            ReportImagePath = reportImagePath;
            ConfigToValForReportMap = configToValForReport;
            ConfigurationsForCompliance = configurationsForCompliance;
            MsrPrmNotInRules = msrPrmNotInRules;
            IsFastModeForLessThan60SecPrmsEnabled = isFastModeForLessThan60SecPrmsEnabled;
            // The this. prefix marks the property, which shares its name with its type.
            this.AdditionalReportInfo = additionalReportInfo;
            this.AdditionalClientInfo = additionalClientInfo;
        }
    }
}
