/*
 * Builds the general configuration group of a component from the server's parameter/value pairs,
 * placing each parameter once and in a fixed order. Modbus transmit, Modbus receive and altitude
 * come first. Next comes one paired view model joining the use-server-time-zone flag with the
 * component time zone, then coordinates when the security service allows them, then every
 * remaining parameter and finally a reboot command for two unit types. Each placed parameter is
 * removed from a working dictionary, which keeps the final sweep from adding duplicates. All
 * additions to Parameters run through Dispatcher.Invoke. IsConfigurationChanged and
 * GetUpdatedValues walk Parameters and treat paired view models as one entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Component.Enum;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Translator;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
    public class ComponentGeneralConfigurationGroupViewModel : ListConfigurationViewModel
    {
        /// <summary>
        /// Shared mapping singleton used to turn StandardConfigurationEnum values into the
        /// parameter keys of the working dictionary.
        /// </summary>
        private static StandardConfigurationMapping _mapper = StandardConfigurationMapping.Instance;

        private static ConfigurationParameterBase _useServerTimeZoneParameter = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.UseServerTimeZone);
        private static ConfigurationParameterBase _componentTimeZone = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_COMPONENT_TIME_ZONE);
        
	    private Services.ISecurityService _securityService;

        public ComponentGeneralConfigurationGroupViewModel(BaseDataSourceConfiguration configuration, String groupName, Dispatcher dispatcher)
            : base(configuration, groupName, dispatcher)
        {
	        // Resolved once per instance from the service locator, which must be configured before
	        // this view model is created.
	        _securityService = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<Services.ISecurityService>();
        }

        protected override void BuildParameters(IEnumerable<IClientConfigurationParameterAndValue> responce)
        {
            try
            {
                // Keyed by parameter; if the response holds the same parameter twice, the later
                // entry overwrites the earlier one.
                Dictionary<ConfigurationParameterBase, IClientConfigurationParameterAndValue> configurationsMap = new Dictionary<ConfigurationParameterBase, IClientConfigurationParameterAndValue>();
                //create parameters dictionary
                foreach (var paramValue in responce)
                {
                    configurationsMap[paramValue.ConfigurationParameter] = paramValue;
                }

                // The parameter is matched by its code string; when its value is NoValue it is
                // dropped so the final sweep never shows it, otherwise it stays and is added
                // there.
                var canShowModbus = responce.FirstOrDefault(x => x.ConfigurationParameter.ParameterCode.Equals(StandardConfigurationEnum.CanShowModbusCommandSectionInAddOn.ToString()));
                
                if (canShowModbus != null)
                {
                    if (canShowModbus.ConfigurationValue is NoValue)
                    {
                        try
                        {
                            configurationsMap.Remove(canShowModbus.ConfigurationParameter);
                        }
                        catch
                        {

                        }
                    }
                }
                
                //Add Modbus Transmit config
                AddSingleConfiguration(false, configurationsMap, StandardConfigurationEnum.ModbusTransmitConfiguration);

                //Add Modbus Receive config
                AddSingleConfiguration(false, configurationsMap, StandardConfigurationEnum.ModbusMasterReceiveConfiguration);

                //Add Altitude param
                AddSingleConfiguration(false, configurationsMap, StandardConfigurationEnum.Altitude);

                // These keys are looked up here, after the first three fixed parameters, so the
                // time zone pair lands right after altitude in Parameters.
                ConfigurationParameterBase useServerTimeZone = _mapper.GetParameterBase(StandardConfigurationEnum.UseServerTimeZone);
                ConfigurationParameterBase componentTimeZone = _mapper.GetParameterBase(StandardConfigurationEnum.STD_COMPONENT_TIME_ZONE);

                //Add custom time zone config
                IClientConfigurationParameterAndValue useServerTimeZoneParam, componentTimeZoneParam;
                // Both parameters must be present; if only one exists no pair is built, and that
                // one is added later by the final sweep as an ordinary parameter.
                if (configurationsMap.TryGetValue(useServerTimeZone, out useServerTimeZoneParam)
                    && configurationsMap.TryGetValue(componentTimeZone, out componentTimeZoneParam))
                {
                    var vm = new PairedEnabledConfigurationViewModel(useServerTimeZoneParam, componentTimeZoneParam, null, false, this.IsEditable, true);
                    // Removing both keys keeps the final sweep from adding them again as separate
                    // parameters.
                    configurationsMap.Remove(useServerTimeZone);
                    configurationsMap.Remove(componentTimeZone);
                    vm.DisplayName = TranslationManager.Instance.TranslateOrSetDefault("Setup_Configurations_UseCustomTimeZone_Message", "Use custom time zone");
                    // Invoke blocks until the add runs on the dispatcher thread, which keeps
                    // Parameters in the order this method builds it.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        this.Parameters.Add(vm);
                    }));
                }

                if(_securityService.CanShowGeoCoordinates(this.Configuration.ServerKey))
                {
                    AddSingleConfiguration(false, configurationsMap, StandardConfigurationEnum.Coordinates);
                }
                else
                {
                    // When coordinates may not be shown, the key is removed so the final sweep
                    // cannot add it either.
                    configurationsMap.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.Coordinates));
                }

                // The keys are copied first because AddSingleConfiguration removes entries, and
                // removing from a dictionary while enumerating its Keys throws.
                List<ConfigurationParameterBase> cgfKeys = new List<ConfigurationParameterBase>(configurationsMap.Keys);
                foreach (ConfigurationParameterBase key in cgfKeys)
                {
                    AddSingleConfiguration(false, configurationsMap, key);
                }

                // The reboot command is checked last so it always follows all parameters.
                if (ShouldAddRebootButton())
                {
                    AddRebootButton();
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed; parameters already added stay in the
                // list.
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Clears the list, then builds only from the common-configurations entry: its values are
        /// wrapped as client pairs and passed to the list overload above. That entry is then
        /// removed and the remaining headers go to the base implementation. Without that entry the
        /// list is only cleared.
        /// </summary>
        protected override void BuildParameters(Dictionary<String, ConfigurationParameterAndValueContainer> headerResponce)
        {
            try
            {
                this.ClearParameters();
                // ToList takes a snapshot, so removing the common entry inside the loop does not
                // disturb enumeration.
                foreach (var item in headerResponce.ToList())
                {
                    if (item.Key == ConfigurationParametersUtils.COMMON_CONFIGURATIONS)
                    {
                        List<IClientConfigurationParameterAndValue> commonValues = new List<IClientConfigurationParameterAndValue>();
                        foreach (ConfigurationParameterAndValue tagsAndValues in item.Value.GetAllConfigurationsParameterAndValues())
                        {
                            commonValues.Add(new ClientConfigurationParameterAndValue(tagsAndValues, false, true));
                        }

                        this.BuildParameters(commonValues);

                        headerResponce.Remove(ConfigurationParametersUtils.COMMON_CONFIGURATIONS);
                        base.BuildParameters(headerResponce);
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        private void AddRebootButton()
        {
            // The delegate is only run when the command executes; it reboots the first component
            // of the configuration by sending an empty value container with REBOOT_DEVICE.
            Func<System.Threading.Tasks.Task<PQZStatus>> send = async () =>
                {
                    Guid componentGuid = (this.Configuration as ComponentDataSourceConfiguration).Components.First();
                    return await this.ConfigurationService.SendOperationAsync(this.Configuration.ServerKey, componentGuid, new ConfigurationParameterAndValueContainer(), OperationType.REBOOT_DEVICE);
                };
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.Parameters.Add(new CommandButtonViewModel(send, TranslationManager.Instance.TranslateOrSetDefault("Inf_Configuration_RebootDevice", "Reboot the device")));
            }));
        }

        /// <summary>
        /// Returns true only when the group is editable, the server is known, the first component
        /// is found on it and its unit type resolves to one of the two listed types.
        /// </summary>
        private bool ShouldAddRebootButton()
        {
            if (!this.IsEditable)
            {
                return false;
            }
            // The configuration is assumed to be a component configuration; an empty component
            // list makes First throw, and the exception reaches the catch in BuildParameters.
            ComponentDataSourceConfiguration conf = this.Configuration as ComponentDataSourceConfiguration;
            Server server = ConfigurationService.GetServer(this.Configuration.ServerKey);

            Component comp;
            ComponentUnitTypeEnum type;
            if (server != null && server.TryGetComponent(conf.Components.First(), out comp) && comp.TryGetUnitType(out type))
            {
                if (type == ComponentUnitTypeEnum.PQZ4200A || type == ComponentUnitTypeEnum.PQZ3200A)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Maps the enum value to its parameter key and delegates to the key overload.
        /// </summary>
        private ConfigurationParameterViewModel AddSingleConfiguration(bool shouldChangesBeIgnored, Dictionary<ConfigurationParameterBase, IClientConfigurationParameterAndValue> configurationsMap, StandardConfigurationEnum type)
        {
            ConfigurationParameterBase key = _mapper.GetParameterBase(type);

            return AddSingleConfiguration(shouldChangesBeIgnored, configurationsMap, key);
        }

        /// <summary>
        /// A plain parameter counts as changed by its own flag. A paired entry counts when its
        /// enable flag changed, or when it is checked and its inner configuration changed. Any
        /// other element type is ignored.
        /// </summary>
        public override bool IsConfigurationChanged()
        {
            //NOTE: paired configuration, considered as one configuration parameter
            foreach (IConfigurationElement iConfigurationElement in this.Parameters)
            {
                if (iConfigurationElement is ConfigurationParameterViewModel)
                {
                    if ((iConfigurationElement as ConfigurationParameterViewModel).IsChanged)
                        return true;
                    else
                        continue;
                }
                else if (iConfigurationElement is PairedEnabledConfigurationViewModel)
                {
                    PairedEnabledConfigurationViewModel vm = iConfigurationElement as PairedEnabledConfigurationViewModel;
                    if (vm.EnableConfiguration.IsChanged)
                        return true;

                    // A changed inner value on an unchecked pair is not reported as a change.
                    if (vm.IsChecked && vm.Configuration.IsChanged)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Collects changed values into one container and wraps it with the server key, group code
        /// and component list. For a pair, the enable value and the inner value are each sent when
        /// their own flag says changed, whether or not the pair is checked.
        /// </summary>
        public override ChangedConfigurationsBase GetUpdatedValues()
        {
            ConfigurationParameterAndValueContainer parametersToSend = new ConfigurationParameterAndValueContainer();
            foreach (IConfigurationElement iConfigurationElement in this.Parameters)
            {
                if (iConfigurationElement is ConfigurationParameterViewModel)
                {
                    ConfigurationParameterViewModel configurationParameterViewModel = iConfigurationElement as ConfigurationParameterViewModel;
                    if (configurationParameterViewModel.IsChanged)
                        parametersToSend.Add(configurationParameterViewModel.Parameter, configurationParameterViewModel.Value);
                }
                else if (iConfigurationElement is PairedEnabledConfigurationViewModel)
                {
                    PairedEnabledConfigurationViewModel vm = iConfigurationElement as PairedEnabledConfigurationViewModel;
                    if (vm.EnableConfiguration.IsChanged)
                        parametersToSend.Add(vm.EnableConfiguration.Parameter, vm.EnableConfiguration.Value);

                    if (vm.Configuration.IsChanged)
                        parametersToSend.Add(vm.Configuration.Parameter, vm.Configuration.Value);
                }
            }
            ComponentChangedConfiguration resultConfigurations = new ComponentChangedConfiguration();
            ComponentDataSourceConfiguration conf = this.Configuration as ComponentDataSourceConfiguration;
            resultConfigurations.ServerKey = this.Configuration.ServerKey;
            resultConfigurations.Group = this.Configuration.GroupCode;
            resultConfigurations.UpdatedValues = parametersToSend;
            // A new list is built so the result does not share the configuration's component
            // collection.
            resultConfigurations.Components = new List<Guid>(conf.Components);

            return resultConfigurations;
        }

        /// <summary>
        /// When the key is present, creates the view model through the factory, makes it editable
        /// only if both the group and the parameter are, adds it on the dispatcher thread and
        /// removes the key. An absent key adds nothing and returns null.
        /// </summary>
        private ConfigurationParameterViewModel AddSingleConfiguration(bool shouldChangesBeIgnored, Dictionary<ConfigurationParameterBase, IClientConfigurationParameterAndValue> configurationsMap, ConfigurationParameterBase key)
        {
            ConfigurationParameterViewModel result = null;
            IClientConfigurationParameterAndValue paramValue;
            if (configurationsMap.TryGetValue(key, out paramValue))
            {
                ConfigurationParameterViewModel cfgParamVM = ConfigurationParameterFactory.CreateParameter(paramValue, false, null, null);
                cfgParamVM.IsEditable = this.IsEditable && paramValue.IsEditable;
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.Parameters.Add(cfgParamVM);
                }));
                configurationsMap.Remove(key);
                result = cfgParamVM;
            }
            return result;
        }
    }
}
