/*
 * Result types for the Priredor compliance. ComplianceSummaryPriredor adds a second, Prod-prefixed
 * set of time range, nominal, network, feeder, source and topology, alongside the preProd values
 * it passes to ComplianceSummary. PriredorSummary adds alfa factor and farm contribution to a
 * statistic summary whose rule type is fixed to the Priredor probability rule.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Results;
using FENROBEX.PowerQuality.Rules;
using FENROBEX.PowerQuality.Priredor.Rules;
using TelroLor;
using System;
using System.Collections.Generic;

namespace FENROBEX.PowerQuality.Priredor.Results
{
    /// <summary>
    /// The inherited header properties hold the preProd values, and the Prod-prefixed properties
    /// here hold the second set. Both sets are fixed at construction.
    /// </summary>
    public class ComplianceSummaryPriredor : ComplianceSummary
    {
        public PQZDateTime ProdStartComplianceTime
        {
            get;
            private set;
        }

        public PQZDateTime ProdEndComplianceTime
        {
            get;
            private set;
        }

        public float ProdNetworkNominal
        {
            get;
            private set;
        }

        public uint ProdNetwork
        {
            get;
            private set;
        }

        public uint ProdFeeder
        {
            get;
            private set;
        }

        public uint ProdSource
        {
            get;
            private set;
        }

        public TopologyEnum ProdComplianceTopology
        {
            get;
            private set;
        }

        /// <summary>
        /// Many parameters share a type, so mixing up a preProd value and a Prod value of the same
        /// type compiles without error. The defaults of 600 detail events and true for the nominal
        /// flag match what the chapter parser passes to the base class.
        /// </summary>
        public ComplianceSummaryPriredor(string complianceName, ComplianceResultEnum result, float dataAvailablePercent, string reportImagePath,
        PQZTimeSpan complianceEvaluationPeriod, Version complianceVersion, PQZDateTime preProdStartComplianceTime, PQZDateTime preProdEndComplianceTime, float preProdNetworkNominal,
        uint preProdNetwork, uint preProdFeeder, uint preProdSource, TopologyEnum preProdComplianceTopologyEnum,
        PQZDateTime prodStartComplianceTime, PQZDateTime prodEndComplianceTime, float prodNetworkNominal, uint prodNetwork, uint prodFeeder, uint prodSource,
        TopologyEnum prodComplianceTopologyEnum,
        PQZTimeSpan slidingWindow,
        bool isNeedTotalEventsTableSummary, Dictionary<TimeRangeInTicks, ComplianceResultEnum> intervalResultBasedOnDataExistance,
        List<ComplianceBaseParamSummary> paramSummaryList,
        ConfigurationParameterAndValueContainer complianceAdditionalData,
        int maxNumOfDetailsEvents = 600, bool isComplianceRunOnRightNetworkNominal = true)
            : base(complianceName, result, dataAvailablePercent, reportImagePath,
        complianceEvaluationPeriod, complianceVersion, preProdStartComplianceTime, preProdEndComplianceTime, preProdNetworkNominal,
        preProdNetwork, preProdFeeder, preProdSource, preProdComplianceTopologyEnum, 
        slidingWindow,
        isNeedTotalEventsTableSummary, intervalResultBasedOnDataExistance,
        paramSummaryList, complianceAdditionalData, maxNumOfDetailsEvents, isComplianceRunOnRightNetworkNominal)
        {
            this.ProdStartComplianceTime = prodStartComplianceTime;
            this.ProdEndComplianceTime = prodEndComplianceTime;
            this.ProdNetworkNominal = prodNetworkNominal;
            this.ProdNetwork = prodNetwork;
            this.ProdFeeder = prodFeeder;
            this.ProdSource = prodSource;
            this.ProdComplianceTopology = prodComplianceTopologyEnum;
        }
    }

    /// <summary>
    /// Statistic summary for the Priredor probability rule, adding the alpha factor and farm
    /// contribution used for the wind-farm report.
    /// </summary>
    public class PriredorSummary : StatisticSummary
    {
        public float AlfaFactor
        {
            get;
            private set;
        }

        public float FarmContribution
        {
            get;
            private set;
        }

        /// <summary>
        /// Unlike the other properties, this one has a public setter and is not set by the
        /// constructor, so it stays null until a caller assigns it.
        /// </summary>
        public MeasurementParameterBase ProdMeasurementPrm
        {
            get;
            set;
        }

        /// <summary>
        /// The arguments are reordered for the base class: nominalOrAvg, the probability status and
        /// the probability values go after the limits. The rule type is fixed to
        /// COMP_RULE_PRIREDOR_PROB and the last two base arguments are zero.
        /// </summary>
        public PriredorSummary(ComplianceResultEnum result, float dataAvailablePercent, float nonFlagedDataAvailablePercent, float minVal, float maxVal,
            ComplianceResultEnum probLowHighStatus, float probLowVal, float probHighVal, int numOfIntervalsInFullDataCase, int availableDataIntervalsNum, int availableNotFluggedNum,
           float nominalOrAvg, int validNum, float validDataPercent,
            RuleLimit lowLimit, RuleLimit highLimit, float alfaFactor, float farmContribution)
            : base(result, dataAvailablePercent, nonFlagedDataAvailablePercent, minVal, maxVal, numOfIntervalsInFullDataCase, availableDataIntervalsNum, availableNotFluggedNum,
            validNum, validDataPercent, lowLimit, highLimit, nominalOrAvg, probLowHighStatus, probLowVal, probHighVal, StatisticRuleEnum.COMP_RULE_PRIREDOR_PROB, 0, 0)
        {
            this.AlfaFactor = alfaFactor;
            this.FarmContribution = farmContribution;
        }
    }
}
