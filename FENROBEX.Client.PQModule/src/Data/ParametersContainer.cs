/*
 * Groups configuration parameters and their values under one compliance code, keyed by string. The
 * dictionary is created empty and its reference can't be replaced from outside, though entries can
 * still be added.
 */
using System.Collections.Generic;
using FENROBEX.Data.Configurations;
using FENROBEX.PowerQuality.Results;

namespace FENROBEX.Client.PQModule.Data
{
    public class ParametersContainer
    {
        public ParametersContainer(string complianceCode)
        {
            ComplianceCode = complianceCode;
            ParametersPerComplianceParameters = new Dictionary<string, ConfigurationParameterAndValueContainer>();
        }

        public string ComplianceCode { get; private set; }

        public Dictionary<string, ConfigurationParameterAndValueContainer> ParametersPerComplianceParameters { get; private set; }
    }
}
