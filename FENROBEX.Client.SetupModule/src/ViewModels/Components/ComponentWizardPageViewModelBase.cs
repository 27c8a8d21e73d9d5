/*
 * Backs one wizard page of configuration rows and exposes the page flags the wizard binds to. The
 * constructor sets a default of 230 on the nominal voltage row when that row has no value.
 * AddParameter keeps _configurationMap pointing at the current row for each parameter, so a
 * repeated parameter replaces its old row in place. Once a gateway row exists, AddParameters
 * inserts new rows directly after it and counts them, and ClearDynamiclyAddedParametersParameter
 * removes that counted block. _gatewayLocation and _gatewayParameterRange must stay in step with
 * Parameters for both to hit the right rows.
 */
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration.ConfigurationGroup.Configurations;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using System;
using System.Collections.Generic;

namespace FENROBEX.Client.SetupModule.ViewModels.Components
{
    public class ComponentWizardPageViewModelBase : ConfigurationGroupViewModel, IWizardPage, ISupportParameterAddingDynamicly
    {
        #region Private field Declartion

        private bool _isCurrentPage;
        private bool _isBeforeCurrentPage;
        private WizardPageLocation _pageLocation;
        private bool _isEnabled;
        /// <summary>
        /// Number of rows inserted after the gateway row. They sit at indices _gatewayLocation+1
        /// through _gatewayLocation+_gatewayParameterRange.
        /// </summary>
        private int _gatewayParameterRange;
        /// <summary>
        /// Stays -1 until a gateway row is added. While it is negative, AddParameters returns an
        /// empty list and clearing does nothing.
        /// </summary>
        protected int _gatewayLocation = -1;

        /// <summary>
        /// Maps each parameter to the row now shown for it. SetParameter, AddParameter and
        /// AddParameters use it for lookups; keys match by the parameter's Equals and GetHashCode.
        /// </summary>
        protected Dictionary<ConfigurationParameterBase, ConfigurationParameterViewModel> _configurationMap = new Dictionary<ConfigurationParameterBase, ConfigurationParameterViewModel>();

        #endregion Private field Declartion

        #region Constructor
        public ComponentWizardPageViewModelBase(string wizardPageName, IConfigurationDataSource datasource)
            : base(wizardPageName, datasource, true, true)
        {
            IsBeforeCurrentPage = false;
            PageType = PageStepType.SecondaryPage;
            _pageLocation = WizardPageLocation.Middle;
            _isEnabled = true;
            for (int i = 0; i < Parameters.Count; i++)
            {
                ConfigurationParameterViewModel cpvm = Parameters[i] as ConfigurationParameterViewModel;
                // Only the nominal voltage row is changed here.
                if (cpvm.Parameter.Equals(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ElectricDeviceNominalVoltageLevelInKV)))
                {
                    // Null, a NoValue of the row's type and a double 0 all count as empty; in each
                    // case the row's numeric text is set to "230".
                    if (cpvm.Value == null || cpvm.Value.Equals(new NoValue(cpvm.Parameter.ParameterType)) || cpvm.Value.Equals(new FENROBEXValue<double>(0, cpvm.Parameter.ParameterType)))
                        (cpvm as NumericConfigurationParameterViewModel).NumericValue = 230.ToString();
                }
            }
        }
        #endregion Constructor

        #region Public methods/properties
        /// <summary>
        /// A parameter with no mapped row on this page is ignored silently.
        /// </summary>
        public void SetParameter(ConfigurationParameterBase cp, BaseValue value)
        {
            
            ConfigurationParameterViewModel cpvm;
            if (_configurationMap.TryGetValue(cp, out cpvm))
            {
                cpvm.SetValue(value, true);
            }
        }

        protected override void AddParameter(ConfigurationParameterViewModel vm)
        {
            try
            {
                // Parameters.Count at this moment is stored as the gateway row's index, which
                // AddParameters and ClearLastGateWayConfiguration count from.
                if (vm.Parameter.Equals(new CustomConfiguration(CustomConfigurationEnum.StationToUtilityTagGateWay, FENROBEXType.NullableFENROBEXType)))
                    _gatewayLocation = Parameters.Count;

                ConfigurationParameterViewModel oldVm;
                // For a parameter already on the page, the new row takes the old row's index and
                // its value is pushed to the data source; the map then points at the new row.
                if (_configurationMap.TryGetValue(vm.Parameter, out oldVm))
                {
                    // An index below zero means the old row is no longer in Parameters. In that
                    // case only the map is repointed and nothing is pushed to the data source.
                    int index = Parameters.IndexOf(oldVm);
                    if (index >= 0)
                    {
                        Parameters.RemoveAt(index);
                        Parameters.Insert(index, vm);
                        _configurationsDataSource.UpdateConfigurationProperty("DataAcquisitionAndProcessing", vm.Value, vm.Parameter);
                    }
                    _configurationMap[vm.Parameter] = vm;
                }
                else
                {
                    _configurationMap[vm.Parameter] = vm;
                }
                // The base call runs in both branches, after the map already points at vm.
                base.AddParameter(vm);
            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed, so the caller gets no signal and the map
                // may be left partly updated.
                UILoggerUtils.LogException(ex);
            }
        }

        public bool IsCurrentPage
        {
            get { return _isCurrentPage; }
            set { _isCurrentPage = value; this.RaisePropertyChanged("IsCurrentPage"); }
        }

        public virtual void SaveData()
        {
        }

        public virtual bool IsValid()
        {
            return AreAllConfigurationsValid();
        }

        /// <summary>
        /// Base validation runs first. For the "Tags" group, every row must also pass TestValidity,
        /// and the first failing row returns false.
        /// </summary>
        public override bool AreAllConfigurationsValid()
        {
            if (!base.AreAllConfigurationsValid()) return false;

            if (Group == "Tags")
            {
                for (int i = 0; i < Parameters.Count; i++)
                {
                    if (!(Parameters[i] as ConfigurationParameterViewModel).TestValidity()) return false;
                }
            }
            return true;
        }

        public bool IsBeforeCurrentPage
        {
            get { return _isBeforeCurrentPage; }
            set { _isBeforeCurrentPage = value; this.RaisePropertyChanged("IsBeforeCurrentPage"); }
        }

        public PageStepType PageType { get; set; }

        public WizardPageLocation PageLocation
        {
            get { return _pageLocation; }
            set { _pageLocation = value; this.RaisePropertyChanged("PageLocation"); }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; this.RaisePropertyChanged("IsEnabled"); }
        }

        /// <summary>
        /// Adds configuration parameters dynamicall to the configuration list.
        /// </summary>
        public IEnumerable<ConfigurationParameterViewModel> AddParameters(ConfigurationParameterViewModel anchor, IEnumerable<IClientConfigurationParameterAndValue> parameters)
        {
            var vms = new List<ConfigurationParameterViewModel>();
            try
            {
                // The gateway row is the anchor point used here; the anchor argument does not
                // affect where rows go.
                if (_gatewayLocation < 0) return vms;

                var vm = Parameters[_gatewayLocation] as ConfigurationParameterViewModel;
                foreach (var parameter in parameters)
                {
                    // Each new row takes ShouldChangedBeIgnored from the gateway row.
                    var newVm = ConfigurationParameterFactory.CreateParameter(parameter, vm.ShouldChangedBeIgnored, _configurationsDataSource, this);
                    ConfigurationParameterViewModel oldVm;
                    // Parameters that already have a mapped row are skipped, so duplicates in the
                    // input add nothing.
                    if (!_configurationMap.TryGetValue(newVm.Parameter, out oldVm))
                    {
                        _configurationsDataSource.UpdateConfigurationProperty("DataAcquisitionAndProcessing", newVm.Value, newVm.Parameter);
                        vms.Add(newVm);
                        newVm.IsEditable = IsEditable;
                        newVm.UpdateValueEvent += OnUpdateValue;
                        // The counter is incremented before the insert, so the first new row lands
                        // right after the gateway row. For example, with the gateway at index 4
                        // and three new parameters, rows go to 5, 6 and 7 and the range becomes 3.
                        _gatewayParameterRange++;
                        Parameters.Insert(_gatewayLocation + _gatewayParameterRange, newVm);
                    }
                }
            }
            catch (Exception ex)
            {
                // Rows inserted before a failure stay in Parameters and are still returned.
                UILoggerUtils.LogException(ex);
            }
            return vms;
        }

        /// <summary>
        /// Removes the whole counted gateway block, whatever anchor is passed.
        /// </summary>
        public void ClearDynamiclyAddedParametersParameter(ConfigurationParameterViewModel anchor)
        {
            ClearLastGateWayConfiguration();
        }
        #endregion Public methods

        #region Private methods/properties

        private void ClearLastGateWayConfiguration()
        {
            if (_gatewayLocation < 0) return;

            if (_gatewayParameterRange <= 0) return;

            // Example with the gateway at 4 and a range of 3: at i=5 a row is removed, i drops
            // back to 4 and the range to 2. The next pass checks index 5 again against an upper
            // bound of 6. This repeats until the range reaches 0, so three rows are removed.
            for (int i = 0; i < Parameters.Count; i++)
            {
                if (i > _gatewayLocation && i <= _gatewayLocation + _gatewayParameterRange)
                {
                    ConfigurationParameterViewModel parameter = Parameters[i] as ConfigurationParameterViewModel;

                    if (parameter != null)
                    {
                        parameter.UpdateValueEvent -= OnUpdateValue;
                        Parameters.RemoveAt(i);
                        // Drops the pending data-source update that AddParameters recorded for
                        // this row.
                        _configurationsDataSource.RemoveUpdatedConfigurations(parameter.Parameter);
                        i--;
                        _gatewayParameterRange--;
                    }
                }
            }
        }
        #endregion Private methods/properties
    }
}
