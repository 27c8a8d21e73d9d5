/*
 * Keeps a tree node for one component in step with its configuration: its display name, database
 * status and icon. The constructor and UpdateConfiguration both lead into UpdateConfigurations.
 * That method reads the DisplayName and ComponentDBStatus entries and compares the new status with
 * the one stored on the item. When an icon is needed, LoadIcon walks up the Parent chain to the
 * nearest ServerTreeItemViewModel and passes this item to it so the server item can set the icon.
 */
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common.Statuses;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree
{
    public class ComponentTreeItemViewModel : TreeItemViewModel
    {
        /// <summary>
        /// Used only to look up the root server when a status change calls for the component's
        /// virtual name. LoadIcon gets its own IDataService from the service locator instead.
        /// </summary>
        protected IDataService _dataservice;
        private BitmapImage _imageSource = null;

        /// <summary>
        /// The keys and the data service are assigned before UpdateConfigurations runs, because it
        /// reads ComponentKey, RootServerKey, ParentServerKey and _dataservice.
        /// </summary>
        public ComponentTreeItemViewModel(System.Guid guid, ServerCompositeKey parentServerKey, ServerCompositeKey rootServerKey, IEnumerable<ConfigurationParameterAndValue> configurations, IDataService dataservice)
        {
            ComponentKey = guid;
            RootServerKey = rootServerKey;
            ParentServerKey = parentServerKey;
            _dataservice = dataservice;
            UpdateConfigurations(configurations);
            CreateContextMenuItems();
        }

        private void UpdateConfigurations(IEnumerable<ConfigurationParameterAndValue> configurations)
        {
            try
            {
                // Records whether the configurations held a DisplayName entry. The GUID fallback
                // at the end applies only when none arrived and no name is already set.
                bool haveName = false;
                ConfigurationParameterAndValueContainer container = new ConfigurationParameterAndValueContainer();
                foreach (var cparam in configurations)
                {
                    container.Add(cparam);
                }

                string displayName;
                if (container.TryGetConfigurationValue(StandardConfigurationEnum.DisplayName, out displayName))
                {
                    DisplayName = displayName;
                    haveName = true;
                }

                byte value;
                if (container.TryGetConfigurationValue(StandardConfigurationEnum.ComponentDBStatus, out value))
                {
                    try
                    {


                        // The byte is cast without a range check. ComponentDBStatus still holds
                        // the previous status here, so the comparisons below are old status
                        // against new.
                        DataBaseStatus newDbStatus = (DataBaseStatus)value;
                        bool shouldResetComponentIcon = false;
                        if (ComponentDBStatus != newDbStatus)
                        {
                            shouldResetComponentIcon = true;
                        }

                        // An icon is loaded on a change into NotAssigned from DatabaseNotCreated
                        // or NotConnected. It is also loaded on a change from Connected when no
                        // image has been set yet.
                        if ((ComponentDBStatus == DataBaseStatus.DatabaseNotCreated || ComponentDBStatus == DataBaseStatus.NotConnected) 
                            && newDbStatus == DataBaseStatus.NotAssigned)
                        {
                            LoadIcon(ParentServerKey, ComponentKey);
                        }
                        else if(ComponentDBStatus == DataBaseStatus.Connected 
                            && newDbStatus == DataBaseStatus.NotAssigned 
                            && _imageSource == null)
                        {
                            LoadIcon(ParentServerKey, ComponentKey);
                        }

                        ComponentDBStatus = newDbStatus;
                        if (shouldResetComponentIcon)
                        {
                            // The suffix is added to whatever name is current, including one set
                            // from these same configurations. For example, "Pump" with a change
                            // into NotConnected becomes "Pump[" followed by the GUID and "]".
                            if (ComponentDBStatus == DataBaseStatus.DatabaseNotCreated
                                || ComponentDBStatus == DataBaseStatus.NotConnected
                                || ComponentDBStatus == DataBaseStatus.UpgradeNeeded)
                            {
                                DisplayName = DisplayName + "[" + ComponentKey.ToString() + "]";
                            }
                            else
                            {
                                // Any other new status replaces the name with the component's
                                // virtual name, found through RootServerKey. If the server or the
                                // component isn't found, the name stays as it is.
                                var server = _dataservice.GetServer(RootServerKey);
                                Component comp = null;
                                if ((server != null) && (server.TryGetComponent(ComponentKey, out comp)))
                                {
                                    DisplayName = comp.GetVirtualName();
                                }
                            }
                        }
                        RaisePropertyChanged("ComponentDBStatus");
                    }
                    catch (Exception ex)
                    {
                        // A failure while applying the status is logged and not rethrown, so the
                        // DisplayName notification and the fallback below still run.
                        UILoggerUtils.LogException(ex, false);
                    }
                }
                RaisePropertyChanged("DisplayName");
                // With no DisplayName entry and no earlier name, the GUID string becomes the name.
                // This happens, for example, on a first configuration set that holds only a
                // status.
                if (!haveName && string.IsNullOrEmpty(DisplayName))
                {
                    DisplayName = ComponentKey.ToString();
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        private void LoadIcon(ServerCompositeKey serverCompositeKey, Guid guid)
        {
            var dataService = ServiceLocator.Current.GetInstance<IDataService>();
            var parent = this.Parent;
            // The loop moves up one parent at a time until it reaches a server or runs out of
            // parents.
            while (parent != null)
            {
                // The server receives this item as the last argument so it can set ImageSource. If
                // no ancestor is a server, nothing is loaded.
                if (parent is ServerTreeItemViewModel)
                {
                    (parent as ServerTreeItemViewModel).TryToSetComponentIcon(guid, serverCompositeKey, dataService, this);
                    break;
                }
                parent = parent.Parent;
            }
        }

        


        /// <summary>
        /// This key of server which will be the parent node of this component item View view!!!
        /// </summary>
        public ServerCompositeKey ParentServerKey { get; private set; }
        public System.Guid ComponentKey { get; private set; }
        public BitmapImage ImageSource
        {
            get
            {
                return _imageSource;
            }
            set
            {
                _imageSource = value;
                RaisePropertyChanged("ImageSource");
            }
        }

        /// <summary>
        /// The setter raises no change notification; UpdateConfigurations raises
        /// "ComponentDBStatus" itself after assigning a status.
        /// </summary>
        public DataBaseStatus ComponentDBStatus { get; set; }

        /// <summary>
        /// Applies the DisplayName entry only when its status is Updated and it holds a string
        /// value. It then passes every parameter on to UpdateConfigurations, whatever its status.
        /// </summary>
        public virtual void UpdateConfiguration(List<Tuple<ConfigurationParameterAndValue, DataUpdatedStatus>> values)
        {
            var nameParm = new StandardConfiguration(StandardConfigurationEnum.DisplayName, FENROBEXType.STRING);
            var t = values.Find(p => p.Item1.ConfigurationParameter.Equals(nameParm));
            if (t != null && t.Item2 == DataUpdatedStatus.Updated)
            {
                var value = t.Item1.ConfigurationValue as FENROBEXValue<string>;
                if (value != null)
                {
                    DisplayName = value.Value;
                }
            }
            List<ConfigurationParameterAndValue> ltemp = new List<ConfigurationParameterAndValue>();
            foreach (var item in values)
            {
                ltemp.Add(item.Item1);
            }
           
            UpdateConfigurations(ltemp);
        }
    }
}
