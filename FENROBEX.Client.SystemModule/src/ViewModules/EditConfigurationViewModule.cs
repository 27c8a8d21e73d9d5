/*
 * Builds the edit dialog for one component. The constructor turns each value from
 * DynamicComponentStatusViewModel.GetUpdatableConfigurations into an editable parameter view
 * model. IsInvalid and IsChanged summarize the state of those parameters, and GetUpdatedValus
 * packages only the changed values into a change request for that component. The cancel action
 * passed in is wrapped as CancelCommand.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using System;
using System.Collections.Generic;

namespace FENROBEX.Client.SystemModule.ViewModules
{
    public class EditConfigurationViewModule : NotificationObject
    {
        private DynamicComponentStatusViewModel _dvm;

        public EditConfigurationViewModule(DynamicComponentStatusViewModel dvm, Action cancel)
        {
            _dvm = dvm;
            CancelCommand = new DelegateCommand(cancel);
            Parameters = new List<ConfigurationParameterViewModel>();

            BuildConfigurations(dvm);
        }


        public bool IsInvalid()
        {
            bool result = false;

            foreach (var param in Parameters)
            {
                // Stops at the first invalid parameter; an empty Parameters list is never invalid.
                if (param.IsInvalid)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        public bool IsChanged()
        {
            bool hasChanges = false;
            bool isInvalid = false;

            // Scans every parameter without stopping early, so a single invalid one blocks the
            // result even if others changed. An empty list returns false.
            foreach (var param in Parameters)
            {
                if (param.IsChanged)
                {
                    hasChanges = true;
                }

                if (param.IsInvalid)
                {
                    isInvalid = true;
                }
            }

            return (!isInvalid) && hasChanges;
        }

        private void BuildConfigurations(DynamicComponentStatusViewModel dvm)
        {
            // Because the values come from GetUpdatableConfigurations, a hidden device IP never
            // appears as an editable parameter.
            IEnumerable<ConfigurationParameterAndValue> configurations = dvm.GetUpdatableConfigurations();

            foreach (var ca in configurations)
            {
                var cvm = ConfigurationParameterFactory.CreateParameter(new ClientConfigurationParameterAndValue(ca, false, true));

                Parameters.Add(cvm);
            }
        }

        #region Properties

        public List<ConfigurationParameterViewModel> Parameters { get; set; }

        public DelegateCommand CancelCommand { get; set; }

        #endregion

        /// <summary>
        /// Validity is not checked here. Unchanged parameters are skipped, so with no changes the
        /// container is empty. The request targets only this component, under its server key and
        /// the group Statuses.
        /// </summary>
        public ChangedConfigurationsBase GetUpdatedValus()
        {
            ComponentChangedConfiguration config = new ComponentChangedConfiguration();
            config.ServerKey = _dvm.ServerKey;
            config.Group = "Statuses";
            ConfigurationParameterAndValueContainer container = new ConfigurationParameterAndValueContainer();

            foreach (var param in Parameters)
            {
                if (param.IsChanged)
                {
                    container.Add(param.Parameter, param.Value);
                }

            }

            config.UpdatedValues = container;
            config.Components = new List<Guid>() { _dvm.ComponentID };

            return config;
        }
    }
}
