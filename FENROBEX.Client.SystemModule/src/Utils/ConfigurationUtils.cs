/*
 * Decides how a changed component configuration is saved, based on its Group string and on what
 * changed. AdvancedComponentConfiguration with at least one updated value saves as
 * UnitConfiguration. PowerQuality saves as PQConfiguration when any of its three recalculation
 * flags is set. Every other case, including an unknown group, falls back to CommonConfiguration.
 */
using FENROBEX.Client.Infrastructers.Data.Configurations.DataSourceConfiguation;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.SystemModule.Enums;

namespace FENROBEX.Client.SystemModule.Utils
{
    public static class ConfigurationUtils
    {
        public static SaveComponentConfigurationMode GetSaveComponentConfigurationMode(ComponentChangedConfiguration ds)
        {
            SaveComponentConfigurationMode mode = SaveComponentConfigurationMode.CommonConfiguration;
            switch (ds.Group)
            {
                case "AdvancedComponentConfiguration":
                    if (ds.UpdatedValues != null && ds.UpdatedValues.Count > 0)
                        mode = SaveComponentConfigurationMode.UnitConfiguration;
                    else
                        mode = SaveComponentConfigurationMode.CommonConfiguration;
                    break;

                case "PowerQuality":
                    // This branch expects ds to be a PQComponentConfigurations. Example: only
                    // RecalulateEvents true gives PQConfiguration, while all three flags false
                    // gives CommonConfiguration.
                    PQComponentConfigurations PQconfi = ds as PQComponentConfigurations;
                    if (PQconfi.RecalculateCompliance || PQconfi.RecalulateEvents || PQconfi.RecalculateParameters)
                        mode = SaveComponentConfigurationMode.PQConfiguration;
                    else
                        mode = SaveComponentConfigurationMode.CommonConfiguration;
                    break;

                default:
                    mode = SaveComponentConfigurationMode.CommonConfiguration;
                    break;
            }

            return mode;
        }
    }
}
