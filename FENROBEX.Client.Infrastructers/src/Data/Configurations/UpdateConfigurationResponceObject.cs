/*
 * Gathers the results of a configuration update: several status codes, the parameters found
 * invalid, and a recalculation status per Guid.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using System;
using System.Collections.Generic;

namespace FENROBEX.Client.Infrastructers.Data.Configurations
{
    public class UpdateConfigurationResponceObject
    {
        /// <summary>
        /// A public field, unlike the other members, which are properties.
        /// </summary>
        public PQZStatus PQConfigurationStatus;
        public PQZStatus ConfigurationUpdateStatus { get; set; }
        public IEnumerable<ConfigurationParameterBase> InvalidUpdatedParametrs { get; set; }
        public PQZStatus UnitConfigurationStatus { get; set; }
        
        public Dictionary<Guid, PQZStatus> RecalcStatuses { get; set; }

        public PQZStatus DeleteOldRecordsSatus { get; set; }
    }
}
