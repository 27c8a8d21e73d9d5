/*
 * Holds the settings for one compliance parameter: the evaluation, observation and sliding-window
 * periods, the statistic and event rule lists, maps keyed by nominal ValRange, and options for how
 * results, summaries and charts are shown. The constructor fills the properties straight from its
 * arguments without checking any of them. Most setters are private, so after construction only the
 * four bool flags with public setters can be changed from outside. IsNeedToShowResult filters
 * results by ShowingResultSummaryCondition, and the two copy methods build variants that share
 * most collections with the source.
 */
using System.Collections.Generic;
using FENROBEX.Data.Events.Enums;
using FENROBEX.PowerQuality.Enums;
using TelroLor;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.PowerQuality.Results;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;

namespace FENROBEX.PowerQuality.Rules
{
    /// <summary>
    /// Rules and display settings for one compliance parameter. Its lists and maps are stored by
    /// reference.
    /// </summary>
    public class ComplianceParam
    {
        /// <summary>
        /// Taken as passed to the constructor; nothing here checks it against ObservationPeriod or
        /// SlidingWindow.
        /// </summary>
        public PQZTimeSpan EvaluationPeriod
        {
            get;
            private set;
        }
        public PQZTimeSpan ObservationPeriod
        {
            get;
            private set;
        }
        public PQZTimeSpan SlidingWindow
        {
            get;
            private set;
        }
        public PQZTimeSpan SyncByTimeSinceMidnight
        {
            get;
            private set;
        }
        public bool IsCanTakeOnlyPartialObservationPeriod
        {
            get;
            private set;
        }
        /// <summary>
        /// Its private setter is still used inside the class: ShallowCopyWithMsrPrmsChange swaps in
        /// a new list on the clone. That makes this the one collection a copy can hold separately
        /// from its source.
        /// </summary>
        public List<StatisticRuleAndParams> ListOfStatisticRuleAndParams
        {
            get;
            private set;
        }
        /// <summary>
        /// Neither copy method replaces this list, so every copy shares it with the source.
        /// </summary>
        public List<EventRuleAndEvents> ListOfEventRuleAndEvent
        {
            get;
            private set;
        }
        /// <summary>
        /// Keyed by ValRange, which compares by value. A lookup with an equal min, max and range
        /// type therefore finds the entry even from a different instance.
        /// </summary>
        public Dictionary<ValRange, int> NominalToTotalEventNumLimitInTimeRangeMap
        {
            get;
            private set;
        }
        public string ComplianceParamCode
        {
            get;
            private set;
        }
        public string ComplianceParamDisplayName
        {
            get;
            private set;
        }

        /// <summary>
        /// Uses the same ValRange key type as NominalToTotalEventNumLimitInTimeRangeMap, so one
        /// range can look up both its description info and its event limit.
        /// </summary>
        public Dictionary<ValRange, PrmDescriptionCodeInfo> NominalRangeToDescriptionInfoMap
        {
            get;
            private set;
        }

        public RuleLimitForPresentaionEnum RuleLimitTypeForStatisticPresentation
        {
            get;
            private set;
        }

        public RuleLimitForPresentaionEnum RuleLimitTypeForStatisticChart
        {
            get;
            private set;
        }

        public ShowingResultSummaryConditionEnum ShowingResultSummaryCondition
        {
            get;
            private set;
        }

        public List<UIElementInfo> ChartDataInfoList
        {
            get;
            private set;
        }

        public Dictionary<int, string> RuleIDToCodeMap
        {
            get;
            private set;
        }

        public bool IsShowSummaryTable
        {
            get;
            private set;
        }

        /// <summary>
        /// This flag and the three bool properties below it have public setters, unlike the rest. A
        /// bool is copied by value, so setting one on a copy made by either copy method leaves the
        /// source unchanged.
        /// </summary>
        public bool IsShowTrendForDailyFailedHarmonic
        {
            get;
            set;
        }
        public bool IsShowTrendForFailedHarmonicInFullTimeRange
        {
            get;
            set;
        }

        public bool IsTakePrmAsItDefined
        {
            get;
            set;
        }

        public bool IsUsedPrmForDataExistence
        {
            get;
            set;
        }

        /// <summary>
        /// complianceParamName is stored as ComplianceParamCode. IsShowTrendForDailyFailedHarmonic,
        /// IsShowTrendForFailedHarmonicInFullTimeRange and IsTakePrmAsItDefined are left false.
        /// </summary>
        public ComplianceParam(PQZTimeSpan evaluationPeriod, PQZTimeSpan observationPeriod, PQZTimeSpan slidingWindow, PQZTimeSpan syncByTimeSinceMidnight,
                                bool isCanTakeOnlyPartialObservationPeriod, List<StatisticRuleAndParams> listOfStatisticRuleAndParams,
                                List<EventRuleAndEvents> listOfEventRuleAndEvent, string complianceParamName, string complianceParamDisplayName,
                                Dictionary<ValRange, PrmDescriptionCodeInfo> nominalRangeToDescriptionInfoMap, List<UIElementInfo> chartDataInfoList,
                                Dictionary<ValRange, int> valRangeToEventTimeRangeLimitMap, bool isShowSummaryTable, ShowingResultSummaryConditionEnum showingResultSummaryCondition, 
                                bool isUsePrmToCheckDataExistence, RuleLimitForPresentaionEnum ruleLimitTypeForStatisticPresentation,
                                RuleLimitForPresentaionEnum ruleLimitTypeForStatisticChart)
        {
            // No argument is checked, so a null list or map is stored as null and fails only when
            // a later member reads it.
            EvaluationPeriod = evaluationPeriod;
            ObservationPeriod = observationPeriod;
            SlidingWindow = slidingWindow;
            IsCanTakeOnlyPartialObservationPeriod = isCanTakeOnlyPartialObservationPeriod;
            ListOfStatisticRuleAndParams = listOfStatisticRuleAndParams;
            ListOfEventRuleAndEvent = listOfEventRuleAndEvent;
            ComplianceParamCode = complianceParamName;
            ComplianceParamDisplayName = complianceParamDisplayName;
            NominalRangeToDescriptionInfoMap = nominalRangeToDescriptionInfoMap;
            NominalToTotalEventNumLimitInTimeRangeMap = valRangeToEventTimeRangeLimitMap;
            SyncByTimeSinceMidnight = syncByTimeSinceMidnight;
            RuleLimitTypeForStatisticChart = ruleLimitTypeForStatisticChart;
            RuleLimitTypeForStatisticPresentation = ruleLimitTypeForStatisticPresentation;
            IsUsedPrmForDataExistence = isUsePrmToCheckDataExistence;
            ShowingResultSummaryCondition = showingResultSummaryCondition;
            ChartDataInfoList = chartDataInfoList;
            IsShowSummaryTable = isShowSummaryTable;
        }

        /// <summary>
        /// Decides whether a result is listed under ShowingResultSummaryCondition. Any condition
        /// value not handled here shows the result.
        /// </summary>
        public bool IsNeedToShowResult(ComplianceResultEnum resultType)
        {
            // For example, under ShowOnlyPass a Fail result returns false, while under
            // ShowAnythingButPass the same Fail returns true.
            switch (ShowingResultSummaryCondition)
            {
                case ShowingResultSummaryConditionEnum.ShowAlways:
                    {
                        return true;
                    }
                case ShowingResultSummaryConditionEnum.ShowOnlyPass:
                    {
                        // Only an exact Pass gets through this filter;
                        // ER_IMPACTED_BY_NEIGHBOR_FAULT and every other value return false.
                        if (resultType == ComplianceResultEnum.Pass)
                        {
                            return true;
                        }
                        return false;
                    }
                case ShowingResultSummaryConditionEnum.ShowOnlyFails:
                    {
                        // A result impacted by a neighbour fault counts as a fail for this filter.
                        if (resultType == ComplianceResultEnum.Fail || resultType == ComplianceResultEnum.ER_IMPACTED_BY_NEIGHBOR_FAULT)
                        {
                            return true;
                        }
                        return false;
                    }
                // Broader than ShowOnlyFails: every value other than Pass is shown, including ones
                // that are neither Pass nor Fail.
                case ShowingResultSummaryConditionEnum.ShowAnythingButPass:
                    {
                        if (resultType != ComplianceResultEnum.Pass)
                        {
                            return true;
                        }
                        return false;
                    }
                default:
                    return true;
            }
        }

        /// <summary>
        /// Every list and map is shared with the original. Changing a collection on the copy also
        /// changes it on the source.
        /// </summary>
        public ComplianceParam ShallowCopy()
        {
            // MemberwiseClone copies each field; for the lists and maps that means the reference,
            // not the collection.
            return (ComplianceParam)this.MemberwiseClone();
        }

        /// <summary>
        /// Gives the copy its own list holding copies of each statistic rule entry. That lets the
        /// copy reassign an entry's TopologyToParamListMap or SectionTag without touching the
        /// original. The inner dictionaries are still shared. A null ListOfStatisticRuleAndParams
        /// throws here.
        /// </summary>
        public ComplianceParam ShallowCopyWithMsrPrmsChange()
        {
            // At this point the clone still shares the statistic list with the source; the steps
            // below replace it.
            ComplianceParam newCompParam = (ComplianceParam)this.MemberwiseClone();
            List<StatisticRuleAndParams> newStatisticListOfRuleAndParams = new List<StatisticRuleAndParams>();
            foreach (StatisticRuleAndParams ruleParams in newCompParam.ListOfStatisticRuleAndParams)
            {
                // Entries are added in source order, so index i in the copy's list is the copy of
                // index i in the source's list.
                StatisticRuleAndParams newStatRuleAndParams = ruleParams.ShallowCopy();
                newStatisticListOfRuleAndParams.Add(newStatRuleAndParams);
            }
            // Reassigning the clone's property leaves the source's ListOfStatisticRuleAndParams
            // pointing at its original list.
            newCompParam.ListOfStatisticRuleAndParams = newStatisticListOfRuleAndParams;
            return newCompParam;
        }
    }
}
