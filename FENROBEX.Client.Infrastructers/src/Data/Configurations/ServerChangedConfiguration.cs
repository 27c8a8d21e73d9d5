using FENROBEX.Client.Infrastructers.Enums;

namespace FENROBEX.Client.Infrastructers.Data.Configurations
{
  /// <summary>
  /// Adds the server configuration group that the changed values belong to.
  /// </summary>
  public class ServerChangedConfiguration : ChangedConfigurationsBase
  {
    public ServerConfigurationGroup Group { get; set; }
  }
}
