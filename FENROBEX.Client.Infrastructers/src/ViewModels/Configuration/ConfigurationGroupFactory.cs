/*
 * Maps configuration group names to group view models and provides ordering comparers for some
 * groups. "DataFetcher" gets its own view model type. "Tags" gets the generic
 * ConfigurationGroupViewModel and, when editable, a tag-permission check. Every other name,
 * unknown ones included, also gets the generic view model. GetComparer returns a comparer for
 * "General" or "DataBase" and null for any other group. The nested comparers pin chosen parameters
 * to the top or the bottom. A nested selector assigns a fixed list of standard parameters to
 * "DataFetcher" and everything else to "NoGroup".
 */
using System;
using System.Windows;
using System.Collections.Generic;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
    public static class ConfigurationGroupFactory
    {
        public static IConfigurationGroup CreateGroup(string group, IConfigurationDataSource configurations, bool isGroupEditable, bool shouldChangesBeIgnored = false)
        {
            IConfigurationGroup viewModel = null;
            // Matching is exact and case-sensitive, so a name differing only in case falls to the
            // default branch.
            switch (group)
            {
                case "DataFetcher":
                    viewModel = new DataFetcherConfigurationGroupViewModel(group, configurations, shouldChangesBeIgnored, isGroupEditable);
                    break;
                case "Tags":
                    {
                       var tagsGroupViewModel = new ConfigurationGroupViewModel(group, configurations, shouldChangesBeIgnored, isGroupEditable);

                        // Tag permissions are checked only for editable groups.
                        if(isGroupEditable)
                        {
                            tagsGroupViewModel.ValidateTagsPermissions(configurations);
                        }

                        viewModel = tagsGroupViewModel;
                    }
                    break;
                case "QuerySettings":
                    viewModel = new ConfigurationGroupViewModel(group, configurations, shouldChangesBeIgnored, isGroupEditable);
                    break;
                case "General":
                    viewModel = new ConfigurationGroupViewModel(group, configurations, shouldChangesBeIgnored, isGroupEditable);
                    break;
                case "DataBase":
                    viewModel = new ConfigurationGroupViewModel(group, configurations, shouldChangesBeIgnored, isGroupEditable);
                    break;
                case "ExternalDataBase":
                    viewModel = new ConfigurationGroupViewModel(group, configurations, shouldChangesBeIgnored, isGroupEditable);
                    break;
                case "PowerQuality":
                    viewModel = new ConfigurationGroupViewModel(group, configurations, shouldChangesBeIgnored, isGroupEditable);
                    break;
                case "AdvancedComponentConfiguration":
                    viewModel = new ConfigurationGroupViewModel(group, configurations, shouldChangesBeIgnored, isGroupEditable);
                    break;
                case "DataAcquisitionAndProcessing":
                default:
                    viewModel = new ConfigurationGroupViewModel(group, configurations, shouldChangesBeIgnored, isGroupEditable);
                    break;
            }
            // Applied after construction, so this value wins over anything the constructor set.
            viewModel.IsEditable = isGroupEditable;
            return viewModel;
        }

        

        /// <summary>
        /// Returns null for every group except "General" and "DataBase", so callers must cope with
        /// having no comparer.
        /// </summary>
        public static System.Collections.Generic.IComparer<ConfigurationParameterViewModel> GetComparer(String _group)
        {
            switch (_group)
            {
                case "General":
                    return new GeneralParamComparer();
                case "DataBase":
                    return new DataBaseParamComparer();
                default:
                    return null;
            }
        }

        

        class GeneralParamComparer : System.Collections.Generic.IComparer<ConfigurationParameterViewModel>
        {
            /// <summary>
            /// Ranks of the parameters pinned to the top: Modbus transmit 0, Modbus receive 1,
            /// altitude 2.
            /// </summary>
            private Dictionary<ConfigurationParameterBase, int> _orderDictionary;
            public GeneralParamComparer()
            {
                this._orderDictionary = new Dictionary<ConfigurationParameterBase, int>();
                ConfigurationParameterBase modbusTransmit = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ModbusTransmitConfiguration);
                _orderDictionary[modbusTransmit] = 0;
                ConfigurationParameterBase modbusReceive = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ModbusMasterReceiveConfiguration);
                _orderDictionary[modbusReceive] = 1;
                ConfigurationParameterBase altitude = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.Altitude);
                _orderDictionary[altitude] = 2;
            }
            /// <summary>
            /// Ranked parameters sort first by rank; unranked ones (rank -1) come after them and
            /// compare equal to each other. For example, altitude (2) against Modbus transmit (0)
            /// gives a positive result, so transmit comes first. Altitude against any unranked
            /// parameter gives -1.
            /// </summary>
            public int Compare(ConfigurationParameterViewModel x, ConfigurationParameterViewModel y)
            {
                int xOrder;
                int yOrder;

                if (x == null && y == null)
                {
                    xOrder = -1;
                    yOrder = -1;
                }
                else if (x != null && y != null)
                {
                    if(!_orderDictionary.TryGetValue(x.Parameter, out xOrder)){
                        xOrder = -1;
                    }
                    if (!_orderDictionary.TryGetValue(y.Parameter, out yOrder))
                    {
                        yOrder = -1;
                    }
                }
                else if (x != null)
                {
                    yOrder = -1;
                    if (!_orderDictionary.TryGetValue(x.Parameter, out xOrder))
                    {
                        // A non-null unranked item gets rank 1 against a null, so any non-null
                        // item sorts ahead of null.
                        xOrder = 1;
                    }
                }
                else
                {
                    xOrder = -1;
                    if (!_orderDictionary.TryGetValue(y.Parameter, out yOrder))
                    {
                        yOrder = 1;
                    }
                }



                if (xOrder < 0 && yOrder < 0)
                {
                    return 0;
                }
                else if(xOrder>=0 && yOrder>=0)
                {
                    return xOrder.CompareTo(yOrder);
                }
                else if(xOrder>=0 && yOrder<0)
                {
                    return -1;
                }
                else if(xOrder<0 && yOrder>=0)
                {
                    return 1;
                }

                // The four branches above cover every sign combination, so this return is only a
                // fallback.
                return 0;
            }
        }

        /// <summary>
        /// Pushes storage days and storage behavior to the bottom. Two bottom parameters, or two
        /// others, compare as 0, so their order among themselves is left to the sort algorithm.
        /// </summary>
        class DataBaseParamComparer : System.Collections.Generic.IComparer<ConfigurationParameterViewModel>
        {
            private List<ConfigurationParameterBase> _bottomConfigs;
            
            public DataBaseParamComparer()
            {
                this._bottomConfigs = new List<ConfigurationParameterBase>();
                this._bottomConfigs.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DBStorageDays));
                this._bottomConfigs.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DBDataStorageBehavior));
            }

            public int Compare(ConfigurationParameterViewModel x, ConfigurationParameterViewModel y)
            {
                if (this._bottomConfigs.Contains(x.Parameter) && !this._bottomConfigs.Contains(y.Parameter))
                {
                    return 1;
                }
                if (!this._bottomConfigs.Contains(x.Parameter) && this._bottomConfigs.Contains(y.Parameter))
                {
                    return -1;
                }
                return 0;
            }
        }

        /// <summary>
        /// Assigns a parameter to a sub-group by its StandardConfigurationEnum value.
        /// </summary>
        class DataAcquisitionGroupSelector : ISubGroupSelector
        {
            #region IGroupSelector Members

            public string GetGroup(ConfigurationParameterBase prm)
            {
                // A parameter that is not a StandardConfiguration always goes to "NoGroup".
                if (prm is StandardConfiguration)
                {
                    switch ((prm as StandardConfiguration).ParameterEnum)
                    {
                        //Direct Access Configuration
                        case StandardConfigurationEnum.SourceType:
                        case StandardConfigurationEnum.ItemID:
                        case StandardConfigurationEnum.UnitID:

                        //MODBUS Master Configuration
                        case StandardConfigurationEnum.ModbusMasterTransmitConfiguration:
                        case StandardConfigurationEnum.ModbusBaudRate:
                        case StandardConfigurationEnum.ModbusDatabit:
                        case StandardConfigurationEnum.ModbusStopBit:
                        case StandardConfigurationEnum.ModbusParity:
                        case StandardConfigurationEnum.ModbusPowerCalculationType:
                        case StandardConfigurationEnum.ModbusMasterUnitType:

                        case StandardConfigurationEnum.ModbusMasterCommunication:
                        case StandardConfigurationEnum.ModbusMasterCommunicationBaudRate:
                        case StandardConfigurationEnum.ModbusMasterCommunicationDatabit:
                        case StandardConfigurationEnum.ModbusMasterCommunicationStopBit:
                        case StandardConfigurationEnum.ModbusMasterCommunicationParity:
                        case StandardConfigurationEnum.ModbusMasterCommunicationUnitType:
                            // All the cases above fall through to this return, so every listed
                            // direct-access and Modbus parameter belongs to "DataFetcher".
                            return "DataFetcher";
                    }
                }

                return "NoGroup";
            }

            #endregion
        }
    }
}
