/*
 * Summarises a parameter judged by both statistic and event rules, tagged
 * ComplianceParameterEnum.Merged for the base class. It adds the parameter's start and end times,
 * data availability percent, both rule summary lists and a sections flag. All of these are set
 * once by the constructor and read-only afterwards. The shared fields and the showing condition
 * are handled by ComplianceBaseParamSummary.
 */
namespace FENROBEX.PowerQuality.Results
{
    using System.Collections.Generic;
    using FENROBEX.Data.PowerQuality.Enums;
    using FENROBEX.PowerQuality.Enums;
    using FENROBEX.PowerQuality.Rules;
    using TelroLor;
    using FENROBEX.Data.Common;

    public class ComplianceStatisticAndEventParamSummary : ComplianceBaseParamSummary
    {
        #region properties

        public long ParamStartTime { get; private set; }

        public long ParamEndTime { get; private set; }
        public float DataAvailablePercent { get; private set; }
        //chart results should be returned here - to be converted in the upper layer (created as it is)
        public List<EventBaseSummary> EventRulesSummaryList { get; private set; }

        public List<ComplianceStatisticRuleSummary> StatisticRulesSummaryList { get; private set; }

        public bool IsSectionsExist { get; private set; } 

        #endregion

        /// <summary>
        /// The two lists are stored as references, so changes the caller makes to them later show
        /// here too. Null lists are stored as null. Nothing checks that the start time precedes the
        /// end time.
        /// </summary>
        public ComplianceStatisticAndEventParamSummary(
            long prmStartTime,
            long prmEndTime,
            ComplianceResultEnum complianceResultType,
            float dataAvailablePercent,
            string paramCode,
            string paramDisplayName,
            List<ComplianceStatisticRuleSummary> statisticRulesSummaryList,
            List<EventBaseSummary> eventRulesSummaryList,
            bool isObservationPeriodExist,
            PQZTimeSpan observationPeriod,
            ShowingResultSummaryConditionEnum showingResultCondition,
            bool isSectionsExist):
            base(complianceResultType, paramCode, paramDisplayName, isObservationPeriodExist, observationPeriod, showingResultCondition, ComplianceParameterEnum.Merged)
        {
            ParamStartTime = prmStartTime;
            ParamEndTime = prmEndTime;

            DataAvailablePercent = dataAvailablePercent;
            EventRulesSummaryList = eventRulesSummaryList;
            StatisticRulesSummaryList = statisticRulesSummaryList;
            IsSectionsExist = isSectionsExist;
        }


    }
}
