/*
 * Builds the value view model for one dynamic configuration and one unit's set of configuration
 * values. Simple configurations get their single value looked up in the container, while composite
 * ones get the whole container. Callers only see IConfigurationViewModel, whichever concrete type
 * is picked.
 */
using FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups.Dynamic.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;

namespace FENROBEX.Client.SystemModule.ViewModules
{
    public static class ConfigurationValueFactory
    {
        /// <summary>
        /// Simple configurations map to dedicated view models for device IP, DB size and data
        /// availability, and to a generic one otherwise. A missing value defaults to Circuit_Normal
        /// with a null value. Composite types map by ConfigurationType, and any other type throws
        /// NotSupportedException.
        /// </summary>
        public static IConfigurationViewModel CreateValueViewModel(Data.IDynamicConfiguration conf, ConfigurationParameterAndValueContainer configurations)
        {
            var simple = conf as ViewModules.SimpleConfiguration;
            if (simple != null)
            {
              

                ConfigurationParameterAndValue val;
                // The fallback value means every simple configuration gets a view model, even when
                // the unit reported nothing for that parameter.
                if (!configurations.TryGetValue(simple.Configuration, out val))
                {
                    val = new ConfigurationParameterAndValue(simple.Configuration, FENROBEX.Data.Common.PQZStatus.Circuit_Normal, null);
                }

                // The three special parameters are checked in this order by Equals against the
                // standard mapping's parameter base, and the first match wins.
                if (simple.Configuration.Equals(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_DEVICE_IP)))
                {
                    return new DeviceIPValueViewModel(val);
                }

                if(simple.Configuration.Equals(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DBSize)))
                {
                    return new DBSizeValueViewModel(val);
                }

                if (simple.Configuration.Equals(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DataAvailability)))
                {
                    return new DataAvailabilityValueViewModel(val);
                }
                return new SimpleConfigurationValueViewModel(val);
            }

            CompositeDynamicConfiguration composite = conf as ViewModules.CompositeDynamicConfiguration;
            if (composite != null)
            {
                switch (composite.ConfigurationType)
                {
                    case ViewModules.ConfigurationType.DataAcqusition:
                        return new DataAcquisitionConfigurationViewModel(configurations);

                    case ViewModules.ConfigurationType.FileProcess:
                        // File processing also needs the client's application type, which is read
                        // from the client globals at creation time.
                        return new FileProcessValueViewModel(configurations, Client.Infrastructers.Globals.FENROBEXClientGlobals.ApplicationType);

                    case ViewModules.ConfigurationType.HistoricalDataCalculation:
                        return new HistoricalDataValueViewModel(configurations);

                    // The exception message is the name of the unhandled ConfigurationType value.
                    default:
                        throw new System.NotSupportedException(composite.ConfigurationType.ToString());
                }
            }

            // A null conf also ends here, because both casts yield null. The message is the
            // literal text "conf", not the actual runtime type.
            throw new System.NotSupportedException(nameof(conf));
        }
    }
}
