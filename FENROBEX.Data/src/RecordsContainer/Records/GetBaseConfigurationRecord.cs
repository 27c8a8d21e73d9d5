/*
 * Describes a request for base configuration over a start-to-end time window. It names the
 * parameters wanted and carries two flags for whether all configuration or only changes are
 * needed.
 */
using FENROBEX.Data.Configurations;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Data.RecordsContainer.Records
{
    /// <summary>
    /// Request base configuration from DB
    /// </summary>
    public class GetBaseConfigurationRecord : FENROBEXRecordBase
    {
        #region Properties

        public PQZDateTime StartTime { get; private set; }
        public PQZDateTime EndTime { get; private set; }
        public bool IsAllConfigurationNeeded { get; private set; }
        public bool IsOnlyChangesNeeded { get; private set; }
        public List<ConfigurationParameterBase> Parameters { get; private set; }
        #endregion //Properties

        #region Constructors

        /// <summary>
        /// Both flags default to false, and no value can be reassigned after construction. The
        /// parameter list is kept as the same List object the caller passed, so later edits to that
        /// list show here.
        /// </summary>
        public GetBaseConfigurationRecord(Guid? objectID, PQZDateTime startTime, PQZDateTime endTime, List<ConfigurationParameterBase> parameters, bool isAllConfiguration = false, bool isOnlyChangesNeeded = false)
            : base(objectID, RecordType.GetBaseConfiguration)
        {
            this.StartTime = startTime;
            this.EndTime = endTime;
            this.Parameters = parameters;
            this.IsAllConfigurationNeeded = isAllConfiguration;
            this.IsOnlyChangesNeeded = isOnlyChangesNeeded;
        }

        #endregion Constructors
    }
}
