/*
 * Builds the view model that shows one configuration group of a component, chosen by the group's
 * code in the given ComponentDataSourceConfiguration. Most branches also pass a display name,
 * looked up through TranslationManager with the raw code as fallback. Some branches mark the group
 * to reload each time it is selected. Every non-null result takes its editability from the
 * configuration.
 */
using System.Linq;
using System.Windows.Threading;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration.ConfigurationGroup.QuerySettings;
using FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups;
using FENROBEX.Translator;

namespace FENROBEX.Client.SystemModule.ViewModules.MainViewModel
{
    public static class ComponentConfigurationFactory
    {
        #region Private Fields

        /// <summary>
        /// Prefix of the translation key for a group's display name; the group code is appended, so
        /// "Energy" looks up "Inf_ConfigurationSectonName_Energy" and falls back to "Energy" when
        /// no translation exists.
        /// </summary>
        private const string GROUP_NAME_PATTERN = @"Inf_ConfigurationSectonName_";

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns null for the "EvbelorDB" code, so callers must handle a missing group; a null
        /// cnfg throws at the switch.
        /// </summary>
        public static DynamicLoadedConfigurationGroupBase CreateServerConfigurationGroup(ComponentDataSourceConfiguration cnfg, Dispatcher dispatcher)
        {
            DynamicLoadedConfigurationGroupBase res = null;
            // Matching is exact and case-sensitive, and several codes contain spaces; a code that
            // differs in any character, or a null code, goes to the default branch.
            switch (cnfg.GroupCode)
            {
                case "PushRemoteComponent":// PushRemoteComponent
                    // This branch and the Energy, Log and Tags branches give the view model the
                    // dispatcher of the calling thread, not the dispatcher parameter, so the
                    // thread that calls this method decides which dispatcher they get.
                    res = new RemoteComponentConfiguration(cnfg, TranslationManager.Instance.TranslateOrSetDefault(GROUP_NAME_PATTERN + cnfg.GroupCode, cnfg.GroupCode),
                        Dispatcher.CurrentDispatcher);
                    break;
                case "Energy":// Energy
                    res = new EnergyConfigurationViewModel(cnfg, TranslationManager.Instance.TranslateOrSetDefault(GROUP_NAME_PATTERN + cnfg.GroupCode, cnfg.GroupCode),
                        Dispatcher.CurrentDispatcher);
                    break;
                case "Log": //Log
                    // No translated name is passed here, nor for PowerQuality,
                    // AdvancedComponentConfiguration and RemoteInterface, so these view models get
                    // their titles some other way.
                    res = new EventsLogViewModel(cnfg, Dispatcher.CurrentDispatcher);
                    break;
                case "Tags": //Tags
                    res = new TagsConfigurationGroupViewModel(cnfg, TranslationManager.Instance.TranslateOrSetDefault(GROUP_NAME_PATTERN + cnfg.GroupCode, cnfg.GroupCode),
                        Dispatcher.CurrentDispatcher);
                    // Groups built with this flag set reload their data each time they are
                    // selected in the UI, instead of keeping what was loaded first.
                    res.AlwaysReloadOnSelection = true;
                    break;
                case "QuerySettings": //QuerySettings
                    res = new QuerySettingsConfigurationGroup(cnfg, TranslationManager.Instance.TranslateOrSetDefault(GROUP_NAME_PATTERN + cnfg.GroupCode, cnfg.GroupCode), dispatcher);
                    res.AlwaysReloadOnSelection = true;
                    break;
                case "General": //General
                    res = new ComponentGeneralConfigurationGroupViewModel(cnfg, TranslationManager.Instance.TranslateOrSetDefault(GROUP_NAME_PATTERN + cnfg.GroupCode, cnfg.GroupCode), dispatcher);
                    res.AlwaysReloadOnSelection = true;
                    break;
                case "DataBase": // DataBase
                // Both database codes share one view model type; the translated name still uses
                // the actual code, so each gets its own title key.
                case "ExternalDataBase": // ExternalDataBase
                    res = new DBConfigurationGroupViewModel(cnfg, TranslationManager.Instance.TranslateOrSetDefault(GROUP_NAME_PATTERN + cnfg.GroupCode, cnfg.GroupCode), dispatcher);
                    res.AlwaysReloadOnSelection = true;
                    break;
                case "Device configurations": //Device configurations
                    res = new G3DeviceConfigurationViewModel(cnfg, TranslationManager.Instance.TranslateOrSetDefault(GROUP_NAME_PATTERN + cnfg.GroupCode, cnfg.GroupCode), dispatcher);
                    break;
                case "Power quality measurements": //Power quality measurements
                    res = new G3PQMeasurementsViewModel(cnfg, TranslationManager.Instance.TranslateOrSetDefault(GROUP_NAME_PATTERN + cnfg.GroupCode, cnfg.GroupCode), dispatcher);
                    break;
                case "PowerQuality": // PowerQuality
                    res = new PQGroupViewModel(cnfg, dispatcher);
                    break;
                case "AdvancedComponentConfiguration": // AdvancedComponentConfiguration
                    res = new UnitConfigurationsGroupViewModel(cnfg, dispatcher);
                    break;
                case "RemoteInterface": // RemoteInterface
                    // Takes the first entry of cnfg.Components; First throws
                    // InvalidOperationException if that collection is empty.
                    res = new G3RemoteInterfaceViewModule(cnfg, cnfg.Components.First(), dispatcher);
                    break;
                case "Groups configuration": // Groups configuration
                    res = new G3OverviewConfigurationViewModel(cnfg, TranslationManager.Instance.TranslateOrSetDefault(GROUP_NAME_PATTERN + cnfg.GroupCode, cnfg.GroupCode), dispatcher);
                    break;
                case "DataAcquisitionAndProcessing": // DataAcquisitionAndProcessing
                    res = new DataAcquisitionConfigurationGroup(cnfg, TranslationManager.Instance.TranslateOrSetDefault(GROUP_NAME_PATTERN + cnfg.GroupCode, cnfg.GroupCode),
                        dispatcher);
                    res.AlwaysReloadOnSelection = true;
                    break;
                // Leaves res null, so no view model is built and IsEditable is not set.
                case "EvbelorDB":
                    break;
                // Any unrecognised code gets a generic list view that reloads each time it is
                // selected.
                default:
                    res = new ListConfigurationViewModel(cnfg, TranslationManager.Instance.TranslateOrSetDefault(GROUP_NAME_PATTERN + cnfg.GroupCode, cnfg.GroupCode), dispatcher);
                    res.AlwaysReloadOnSelection = true;
                    break;
            }

            // The null check matters only for the "EvbelorDB" branch, the one branch that builds
            // nothing.
            if (res != null)
            {
                res.IsEditable = cnfg.IsEditable;
            }

            return res;
        }

        #endregion
    }
}
