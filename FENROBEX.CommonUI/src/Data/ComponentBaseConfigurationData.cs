/*
 * Component data that holds configuration parameter containers keyed by time, as a bare public
 * field.
 */
using FENROBEX.Data.Configurations;
using TelroLor;
using System.Collections.Generic;

namespace FENROBEX.CommonUI.Data
{
    public class ComponentBaseConfigurationData : IComponentData
    {
        public Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer> TimeToConfigurationContainerDictionary;
    }
}
