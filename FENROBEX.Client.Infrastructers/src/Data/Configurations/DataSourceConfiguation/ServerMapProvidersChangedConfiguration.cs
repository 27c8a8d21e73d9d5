/*
 * Carries the map providers affected by a server-side configuration change; the list is null until
 * a caller sets it.
 */
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Map;
using System.Collections.Generic;

namespace FENROBEX.Client.Infrastructers.Data.Configurations.DataSourceConfiguation
{
    public class ServerMapProvidersChangedConfiguration : ServerChangedConfiguration
    {
        public List<MapProvider> ChangedMapProviders { get; set; }
    }
}
