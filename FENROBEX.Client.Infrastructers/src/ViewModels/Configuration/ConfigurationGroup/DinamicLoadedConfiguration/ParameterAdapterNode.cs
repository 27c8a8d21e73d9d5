/*
 * Groups the configuration view models loaded under one header, keyed by their parameter, together
 * with an optional G3P measurement header and a list of names to ignore.
 */
using FENROBEX.Data.Configurations;
using System.Collections.Generic;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration.ConfigurationGroup.DinamicLoadedConfiguration
{
    public class ParameterAdapterNode
    {
        public List<string> IgnoredConfsList { get; set; } = new List<string>();

        public ParameterAdapterNode(ConfigurationHeaderViewModel header, G3PQMeasurementHeaderViewModel pqMeasurementHeader = null)
        {
            this.Header = header;
            Configurations = new Dictionary<ConfigurationParameterBase, ConfigurationParameterViewModel>();
            this.PQMeasurementHeader = pqMeasurementHeader;
        }
        
        public ConfigurationHeaderViewModel Header { get; set; }

        public G3PQMeasurementHeaderViewModel PQMeasurementHeader { get; set; }
        public Dictionary<ConfigurationParameterBase, ConfigurationParameterViewModel> Configurations { get; set; }

        /// <summary>
        /// Index of the last item when the header is counted as the first entry. With 3
        /// configurations it is 2 without a header and 3 with one.
        /// </summary>
        public int LastIndex
        {
            get
            {
                if (Header == null)
                {
                    return Configurations.Count - 1;
                }
                else
                {
                    return Configurations.Count;
                }
            }
        }

        /// <summary>
        /// Looks up the view model for a parameter; on a miss it returns false and el is null.
        /// </summary>
        internal bool HasConfiguration(ConfigurationParameterBase configurationParameter, out ConfigurationParameterViewModel el)
        {
            return this.Configurations.TryGetValue(configurationParameter, out el);
        }
    }
}
