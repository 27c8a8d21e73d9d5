/*
 * Base shape of a configuration change sent for a server: the server key, the updated values, and
 * the configurations that were not updated. That last list starts empty; the other properties stay
 * null until set.
 */
using System.Collections.Generic;
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.Configurations;

namespace FENROBEX.Client.Infrastructers.Data.Configurations
{
  public class ChangedConfigurationsBase
  {
    public ChangedConfigurationsBase()
    {
      NotUpdatedConfigurations = new List<ConfigurationParameterBase>();
    }

    public ServerCompositeKey ServerKey { get; set; }

  
    public ConfigurationParameterAndValueContainer UpdatedValues { get; set; }
   
    
    public List<ConfigurationParameterBase> NotUpdatedConfigurations { get; set; }
  }
}
