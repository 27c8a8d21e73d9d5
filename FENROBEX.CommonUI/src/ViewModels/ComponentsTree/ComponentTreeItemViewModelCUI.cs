/*
 * Base view model for a component node in a tree, built from a component id, its parent and root
 * server keys and the component's configuration parameter values. The constructor stores the keys,
 * then reads the unit type and display name out of the configuration list. Only after that does it
 * build the context menu items, so the name and unit type are already set when that step runs.
 * Subclasses supply the component measurement point key.
 */
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Tasks.ExportDataTask;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;

namespace FENROBEX.CommonUI.ViewModels.ComponentsTree
{
    public abstract class ComponentTreeItemViewModelCUI : TreeItemViewModelCUI
    {
        public ServerCompositeKeyCUI ParentServerKey { get; private set; }
        public Guid ComponentKey { get; private set; }

        public string UnitType { get; set; }

        #region constructor
        public abstract FENROBEX.Data.Tasks.ExportDataTask.ComponentMeasurementPoint GetComponentCompositeKey();

        public ComponentTreeItemViewModelCUI(Guid guid, ServerCompositeKeyCUI parentServerKey, ServerCompositeKeyCUI rootServerKey, IEnumerable<ConfigurationParameterAndValue> configurations)
        {
            this.ComponentKey = guid;
            RootServerKey = rootServerKey;
            this.ParentServerKey = parentServerKey;

            if (configurations != null)
            {
                foreach (ConfigurationParameterAndValue paramandvalue in configurations)
                {
                    // Parameter codes are compared by their string form. If several entries match,
                    // the last one wins, and UnitType stays null when none does.
                    if (paramandvalue.ConfigurationParameter.ParameterCode.ToString() == "STD_COMPONENT_UNIT_TYPE")
                    {
                        UnitType = paramandvalue.ConfigurationValue.ToString();
                    }
                }
            }

            UpdateConfigurations(configurations);
            

            this.CreateContextMenuItems();
        }

        /// <summary>
        /// The name entry is found by Equals against a fresh STD_NAME string parameter. A missing
        /// entry, or a value that is not a string FENROBEXValue, leaves DisplayName unchanged; only
        /// a null list sets the error text.
        /// </summary>
        private void UpdateConfigurations(IEnumerable<ConfigurationParameterAndValue> configurations)
        {
            if (configurations != null)
            {

                StandardConfiguration nameParm = new StandardConfiguration(StandardConfigurationEnum.STD_NAME, FENROBEXType.STRING);
                ConfigurationParameterAndValue nameParamValue = configurations.FirstOrDefault(p => p.ConfigurationParameter.Equals(nameParm));

                if (nameParamValue != null)
                {
                    FENROBEX.Data.Common.Values.FENROBEXValue<string> value = nameParamValue.ConfigurationValue as FENROBEX.Data.Common.Values.FENROBEXValue<string>;
                    if (value != null)
                    {
                        this.DisplayName = value.Value;
                    }
                }
            }
            else
            {
                DisplayName = "Error finding display name";
            }
        }
        #endregion

        #region Properties

        public BitmapImage ImageSource { get; set; }

        #endregion

        internal void UpdateConfiguration(List<ConfigurationParameterAndValue> values)
        {
        }
    }
}
