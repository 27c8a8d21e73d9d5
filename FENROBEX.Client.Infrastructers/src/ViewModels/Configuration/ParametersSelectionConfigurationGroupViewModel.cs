/*
 * Shows the parameter-selection configuration as group view models built from an XML string, and
 * writes the edited selection back as XML. The XML comes from the first parameter's value at
 * construction, or from the StandStationRandomSelectionConf entry in AssignDataSource.
 * CreateGroups turns it into ParametersGroupContainer. Each group's UpdateGroupValueEvent leads to
 * group_UpdateParameterValueEvent, which rebuilds the data from the whole tree, serializes it and
 * reports it as the first parameter's new value.
 */
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Data.Configurations.MultipleComponentConfiguration;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration.ConfigurationGroup.ParametersSelection;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ConfigurationGroups;
using FENROBEX.Data.Configurations.ConfigurationGroups.ParametersSelection;
using FENROBEX.Data.Configurations.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
    public class ParametersSelectionConfigurationGroupViewModel : ConfigurationGroupViewModel
    {
        private const string PARAMETERS_SELECTION = "ParametersSelection";

        #region Data Srouce

        private List<ParametersGroupData> _parametersGroupsdataSource;

        #endregion

        #region Parameter Groups View Model Container

        public ObservableCollection<ParametersGroupViewModel> ParametersGroupContainer
        {
            get;
            private set;
        }

        #endregion

        #region Constructors

        public ParametersSelectionConfigurationGroupViewModel(string groupName, IConfigurationDataSource configurations, bool shouldChangesBeIgnored = false, bool isEditable = true)
            : base(groupName,configurations, shouldChangesBeIgnored, isEditable)
        {
            // Assumes the base built at least one entry in Parameters. The first entry's value, as
            // text, is the XML that CreateGroups reads; a missing value gives an empty container.
            ConfigurationParameterViewModel confParameter = Parameters[0] as ConfigurationParameterViewModel;

            if (confParameter != null && confParameter.Value != null)
            {
                CreateGroups(confParameter.Value.ToString());
            }
            else
            {
                CreateGroups(null);
            }
        }

        /// <summary>
        /// For a non-null string, reuses the existing container if there is one, clears it, refills
        /// it and subscribes each new group. For null, replaces the container with a new empty one.
        /// Unsubscribing the old groups is left to ClearGroups, which AssignDataSource calls first.
        /// </summary>
        private void CreateGroups(string conf)
        {
            if (conf != null)
            {
                _parametersGroupsdataSource = new List<ParametersGroupData>(ParametersSelectionUtils.ReadGroupsFromXML(conf));

                if (this.ParametersGroupContainer == null)
                {
                    ParametersGroupContainer = new ObservableCollection<ParametersGroupViewModel>();
                }

                this.ParametersGroupContainer.Clear();

                foreach (var paramGroup in ParametersSelectionViewModelUtils.BuildParametersTreeFromDataSource(_parametersGroupsdataSource))
                {
                    this.ParametersGroupContainer.Add(paramGroup);
                }
                foreach (var paramGroup in this.ParametersGroupContainer)
                {
                    paramGroup.UpdateGroupValueEvent += group_UpdateParameterValueEvent;
                }
            }
            else
            {
                this.ParametersGroupContainer = new ObservableCollection<ParametersGroupViewModel>();
            }
        }

        #endregion

        #region Event Methods

        private void group_UpdateParameterValueEvent()
        {
            // Rebuilds the data source from every group, so one changed check box writes the whole
            // selection, not only the change.
            _parametersGroupsdataSource = ParametersSelectionViewModelUtils.BuildDataSourceFromParametersTree(this.ParametersGroupContainer) as List<ParametersGroupData>;

            FENROBEXValue<string> value = new FENROBEXValue<string>(ParametersSelectionUtils.WriteGroupsToXML(_parametersGroupsdataSource, true), FENROBEXType.STRING);
            ConfigurationParameterViewModel vm = this.Parameters[0] as ConfigurationParameterViewModel;
            if (vm != null)
            {
                ConfigurationUpdateArgs e = new ConfigurationUpdateArgs(vm.Parameter, value);
                // Reports through the base using the first parameter, the same one the constructor
                // read the XML from.
                base.OnUpdateValue(this, e);
            }
        }

        private void ClearGroups()
        {
            foreach (var paramGroup in this.ParametersGroupContainer)
            {
                paramGroup.UpdateGroupValueEvent -= group_UpdateParameterValueEvent;
            }
            this.ParametersGroupContainer.Clear();
        }

        protected override void OnUpdateValue(object sender, ConfigurationUpdateArgs e)
        {
            base.OnUpdateValue(sender, e);
        }

        #endregion

        /// <summary>
        /// Always clears the current groups first. Only the first entry of the ParametersSelection
        /// group is used, and only when it is a MultipleConfigurationParameterAndValue for
        /// StandStationRandomSelectionConf with a string value. In every other case the container
        /// stays empty.
        /// </summary>
        public override void AssignDataSource(string groupName, IConfigurationDataSource dataSource)
        {
            ClearGroups();

            var parameters = dataSource.GetConfigurationPropertiesByGroup(PARAMETERS_SELECTION);

            if (parameters != null && parameters.Count() > 0)
            {
                MultipleConfigurationParameterAndValue param = parameters.First() as MultipleConfigurationParameterAndValue;

                if (param != null)
                {
                    StandardConfiguration stdParam = new StandardConfiguration(StandardConfigurationEnum.StandStationRandomSelectionConf, FENROBEXType.STRING);
                    if (param.ConfigurationParameter.Equals(stdParam))
                    {
                        FENROBEXValue<string> configuraion = param.ConfigurationValue as FENROBEXValue<string>;
                        if (configuraion != null)
                        {
                            CreateGroups(configuraion.Value);
                        }
                    }
                }
            }
        }
    }
}
