/*
 * Collects the chart data for one compliance parameter. It holds the parameter summary together
 * with the time range, server URL and component id it was requested for. It also holds the
 * single-source data sources added through AddParameter. The summary is required and null throws.
 * The compliance, state and chart summary are assigned later by the caller.
 */
using System;
using System.Collections.Generic;
using FENROBEX.CommonUI.Data;
using FENROBEX.Client.PQModule.Enums;
using FENROBEX.PowerQuality.Results;
using TelroLor;
using FENROBEX.Data.Configurations;

namespace FENROBEX.Client.PQModule.Data
{
    public class ComplianceParameterDatasource
    {
        private readonly List<SingleSourceDataSourceBase> _parameters;

        public ComplianceParameterDatasource(ComplianceBaseParamSummary parameterSummary, PQZDateTime start, PQZDateTime end, string url, Guid compID)
        {
            if (parameterSummary == null)
                throw new ArgumentNullException("parameterSummary");

            ComplianceParameter = parameterSummary;

            StartTime = start;
            EndTime = end;
            URL = url;
            ComponentID = compID;

            _parameters = new List<SingleSourceDataSourceBase>();
        }

        public ComplianceSummary Compliance { get; set; }

        public ComplianceDataSourceState State { get; set; }

        public ComplianceBaseParamSummary ComplianceParameter { get; set; }

        /// <summary>
        /// Exposes the internal list as IEnumerable; new entries come in through AddParameter.
        /// </summary>
        public IEnumerable<SingleSourceDataSourceBase> Parameters { get { return _parameters; } }

        public ChartSummaryInfo ChartSummary { get; set; }

        public PQZDateTime StartTime { get; private set; }

        public PQZDateTime EndTime { get; private set; }

        /// <summary>
        /// No null or duplicate check, so the same source can be added twice.
        /// </summary>
        public void AddParameter(SingleSourceDataSourceBase prm)
        {
            _parameters.Add(prm);
        }

        /// <summary>
        /// Fixed at 300 points per chart, the same number ComplianceRequestParametersObject sets by
        /// default.
        /// </summary>
        public int NumberOfRequestedPoints { get { return 300; } }

        public String URL { get; internal set; }

        public Guid ComponentID { get; internal set; }
    }
}
