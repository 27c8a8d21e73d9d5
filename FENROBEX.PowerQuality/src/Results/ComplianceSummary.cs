/*
 * Holds the outcome of one compliance run: its name and version, overall result, data
 * availability, evaluation window, network location, topology and the per-parameter summaries. The
 * constructor sets almost every value once. The flagged event IDs, the additional report and
 * client info, and the nominal/topology flag keep public setters, so callers can fill or change
 * them afterwards. The constructor also indexes the parameter summaries by ParamCode, so
 * TryGetParameter can find a parameter without scanning ParamsSummaryList.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.PowerQuality.Enums;
using TelroLor;
using System;
using System.Collections.Generic;

namespace FENROBEX.PowerQuality.Results
{
    public class ComplianceSummary
    {
        public string ComplianceName { get; private set; }
        public Version ComplianceVersion { get; private set; }
        public string ReportImagePath { get; private set; }
        public ComplianceResultEnum Result { get; private set; }
        public float DataAvailablePercent { get; private set; }

        public PQZTimeSpan ComplianceEvaluationPeriod { get; private set; }
        public PQZDateTime StartComplianceTime { get; private set; }
        public PQZDateTime EndComplianceTime { get; private set; }
        public float NetworkNominal { get; private set; }
        public uint Network { get; private set; }
        public uint Feeder { get; private set; }
        public uint Source { get; private set; }
        public PQZTimeSpan SlidingWindow { get; private set; }
        public int MaxNumOfDetailsEvents { get; private set; }
        public Dictionary<TimeRangeInTicks, ComplianceResultEnum> IntervalResultBasedOnDataExistance { get; private set; }

        public TopologyEnum ComplianceTopology { get; private set; }
        public bool IsNeedTotalEventsTableSummary { get; private set; }
        public List<ComplianceBaseParamSummary> ParamsSummaryList { get; private set; }
        public bool IsComplianceRunOnRightNetworkNominalAndTopology { get; set; }
        public ConfigurationParameterAndValueContainer ComplianceAdditionalData { get; private set; }

        public List<uint> FlaggedEventsIDs { get; set; }
        /// <summary>
        /// The map is filled only in the constructor, from the list passed in at that time.
        /// Summaries added to ParamsSummaryList later are not found by TryGetParameter.
        /// </summary>
        private Dictionary<string, ComplianceBaseParamSummary> _parametersMap; // all params by param code 
        public AdditionalReportInfo AdditionalReportInfo { get; set; }
        public AdditionalClientInfo AdditionalClientInfo { get; set; }

        /// <summary>
        /// When the last two arguments are left out, maxNumOfDetailsEvents is 600 and the
        /// nominal/topology flag starts as true.
        /// </summary>
        public ComplianceSummary(string complianceName, ComplianceResultEnum result, float dataAvailablePercent, string reportImagePath,
                                PQZTimeSpan complianceEvaluationPeriod, Version complianceVersion, PQZDateTime startComplianceTime, PQZDateTime endComplianceTime,
                                float networkNominal, uint network, uint feeder, uint source, TopologyEnum complianceTopologyEnum, PQZTimeSpan slidingWindow, bool isNeedTotalEventsTableSummary,
                                Dictionary<TimeRangeInTicks, ComplianceResultEnum> intervalResultBasedOnDataExistance,
                                List<ComplianceBaseParamSummary> paramSummaryList, ConfigurationParameterAndValueContainer complianceAdditionalData,
                                int maxNumOfDetailsEvents = 600, bool isComplianceRunOnRightNetworkNominal = true)
        {
            this.ComplianceName = complianceName;
            this.Result = result;
            this.DataAvailablePercent = dataAvailablePercent;
            this.ComplianceVersion = complianceVersion;

            this.ComplianceEvaluationPeriod = complianceEvaluationPeriod;
            this.StartComplianceTime = startComplianceTime;
            this.EndComplianceTime = endComplianceTime;
            this.NetworkNominal = networkNominal;
            this.Source = source;
            this.Feeder = feeder;
            this.Network = network;
            this.SlidingWindow = slidingWindow;
            this.MaxNumOfDetailsEvents = maxNumOfDetailsEvents;

            this.ComplianceTopology = complianceTopologyEnum;
            this.ParamsSummaryList = paramSummaryList;
            this.IsNeedTotalEventsTableSummary = isNeedTotalEventsTableSummary;
            this.IsComplianceRunOnRightNetworkNominalAndTopology = isComplianceRunOnRightNetworkNominal;
            this.ReportImagePath = reportImagePath;
            this.IntervalResultBasedOnDataExistance = intervalResultBasedOnDataExistance;
            this.ComplianceAdditionalData = complianceAdditionalData;

            // create params map:
            _parametersMap = new Dictionary<string, ComplianceBaseParamSummary>();
            // A null list leaves the map empty, so every TryGetParameter call returns false and
            // sets parameter to null.
            if (ParamsSummaryList != null)
            {
                foreach (ComplianceBaseParamSummary param in ParamsSummaryList)
                {
                    // The indexer overwrites, so when two summaries share a ParamCode the later
                    // one in the list is the one found. A null ParamCode makes Dictionary throw
                    // ArgumentNullException here.
                    _parametersMap[param.ParamCode] = param;
                }
            }
        }
        /// <summary>
        /// This is a plain dictionary lookup, so matching is exact and case-sensitive. A null code
        /// makes TryGetValue throw ArgumentNullException instead of returning false.
        /// </summary>
        public bool TryGetParameter(string code, out ComplianceBaseParamSummary parameter)
        {
            return _parametersMap.TryGetValue(code, out parameter);
        }
    }
}
