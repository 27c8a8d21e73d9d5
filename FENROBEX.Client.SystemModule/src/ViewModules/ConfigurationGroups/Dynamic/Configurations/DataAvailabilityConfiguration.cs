/*
 * A SimpleConfiguration for data availability whose IsOperation always returns true; construction
 * and all other behaviour come unchanged from the base class.
 */
using FENROBEX.Data.Configurations;

namespace FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups.Dynamic.Configurations
{
    public class DataAvailabilityConfiguration : SimpleConfiguration
    {
        public DataAvailabilityConfiguration(FENROBEX.Data.Configurations.ConfigurationParameterBase config, bool canBeRemoved) : base(config, canBeRemoved)
        {
        }

        public override bool IsOperation
        {
            get
            {
                return true;
            }
        }
    }
}
