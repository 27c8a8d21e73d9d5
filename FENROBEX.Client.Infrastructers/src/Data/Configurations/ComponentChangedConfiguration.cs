/*
 * Describes a configuration change for a set of components: the target component IDs, the group,
 * the recalculation options and time range, and the device request flags. The constructor creates
 * TimeConfigurations. AdditionalConfigurations and ChangedConfigurationsOnly start null, and their
 * setters are internal, so only this assembly can fill them.
 */
using System;
using System.Collections.Generic;
using FENROBEX.CommonTask;
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.Configurations;

namespace FENROBEX.Client.Infrastructers.Data.Configurations
{
  public class ComponentChangedConfiguration : ChangedConfigurationsBase
  {
    public ComponentChangedConfiguration()
    {
      
      TimeConfigurations = new ConfigurationParameterAndValueContainer();
    }

    #region Properties

    public bool ClearOLdRecordsOnRecalc { get; set; }

    public IEnumerable<Guid> Components { get; set; }

    public string Group { get; set; }

    public CommonUI.Data.PQZDateTimeRange RecalcTimeRange { get; set; }

    public bool Recalculate { get; set; }
    public bool IgnoreFetchFromDevice { get; set; }

    public ConfigurationParameterAndValueContainer TimeConfigurations { get; internal set; }

    public bool SyncWithRequestToDevice { get; set; }


    public ConfigurationParameterAndValueContainer AdditionalConfigurations { get; internal set; }

    public ConfigurationParameterAndValueContainer ChangedConfigurationsOnly { get; internal set; }

    #endregion
  }
}
