using System.Collections.Generic;
using FENROBEX.Data.Configurations;

namespace FENROBEX.Client.Infrastructers.Data.Configurations
{
  /// <summary>
  /// Server change description that also carries tag configuration containers keyed by parameter.
  /// The dictionary stays null until it is assigned.
  /// </summary>
  public class ServerTagsChangedConfigurations : ServerChangedConfiguration
  {
    public Dictionary<ConfigurationParameterBase, TagConfigurationContainer> TagConfiguration { get; set; }
  }
}
