using FENROBEX.Client.Infrastructers.Enums;

namespace FENROBEX.Client.Infrastructers.Data.Configurations
{
  /// <summary>
  /// Data source settings for one server. The constructor stores its key, and ServerGroup keeps its
  /// default until set.
  /// </summary>
  public class ServerDataSourceConfiguration : BaseDataSourceConfiguration
  {
    public ServerDataSourceConfiguration(ServerCompositeKey serverKey)
    {
      ServerKey = serverKey;
    }

    public ServerConfigurationGroup ServerGroup { get; set; }
  }
}
