/*
 * Wizard page that collects connection details for an external database and asks the configuration
 * service which database names exist on that server. Once a name is set, it loads that database's
 * device-to-feeder map, so the user can pick one device and one feeder. Selections cascade:
 * setting DBType clears the URLs, names and devices; a non-empty DBName starts an asynchronous
 * device load; and choosing a device fills ExternalFeeders from a dictionary keyed by device ID.
 * Progress and errors go to the host wizard through NotifyWizard. IsValid requires both a device
 * and a feeder, and SaveData writes every choice to the "ExternalDataBase" group.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.SetupModule.ViewModels.Components.Configurations.Component_configuration.AddComponent_wizard.Pages;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.GatewayUtilities.Belnorel;
using FENROBEX.Translator;

namespace FENROBEX.Client.SetupModule.ViewModels.Components
{
    /// <summary>
    /// This wizard page is used to establish connection to an external DB.
    /// Then, the user can configure one additional Belnorel component connected to the retrieved device and feeder.
    /// This component takes its datasource from the external DB
    /// </summary>
    public class ExternalDBConnectionPageViewModel: BaseNamedViewModel,  IWizardPage
    {
        private DataBaseType _selectedDBType;
        /// <summary>
        /// Parameter key used to find the allowed database types and, in SaveData, to store the
        /// chosen one.
        /// </summary>
        private ConfigurationParameterBase dbType = StandardConfigurationMapping.Instance.GetParameterBase(
            StandardConfigurationEnum.ExternalDatabaseType);
        private IConfigurationDataSource _datasource;
        private IConfigurationService _service;
        private WizardPageLocation _pageLocation;
        private bool _isEnabled;
        private ServerCompositeKey _serverKey;
        protected ISetupDialogController _setupDialogController;
        private string _dbName;

        /// <summary>
        /// Feeder lists per device ID, filled by LoadDevices and read by the SelectedDevice setter.
        /// </summary>
        private Dictionary<int, List<ExternalFeeder>> _deviceFeederMap;
        private ExternalDevice _selectedDevice;

        public ExternalDBConnectionPageViewModel(ServerCompositeKey serverKey, IConfigurationDataSource datasource, ISetupDialogController sdc, IConfigurationService service)
            :base(TranslationManager.Instance.TranslateOrSetDefault("", "External DB Connection"))
        {
            this._serverKey = serverKey;
            this._datasource = datasource;
            this.PageType = PageStepType.FunctionalPage;
            this._pageLocation = WizardPageLocation.Last;
            this._isEnabled = true;
            this._service = service;
            // The collections must exist before SetDBType runs, because setting DBType clears all
            // of them.
            this.AvailableDBTypes = new ObservableCollection<DataBaseType>();
            this.AvailableDBURLs = new ObservableCollection<string>();
            this.AvailableDBNames = new ObservableCollection<string>();
            this.ExternalDevices = new ObservableCollection<ExternalDevice>();
            this.ExternalFeeders = new ObservableCollection<ExternalFeeder>();
            this._deviceFeederMap = new Dictionary<int, List<ExternalFeeder>>();
            this.SetDBType();
            // Commands are created last; they capture sdc rather than storing it in a field.
            InitCommands(sdc);
        }

        #region Commands init
        private void InitCommands(ISetupDialogController sdc)
        {
            // The async lambda runs as a fire-and-forget handler, so every exception has to be
            // caught inside it and reported to the wizard.
            this.ConnectToDBCommand = new DelegateCommand(async () =>
            {
                try
                {
                    NotifyWizard?.Invoke(WizardVisualState.Waiting, TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server..."));
                    // Old names and devices are cleared before the request, so a failed request
                    // leaves the page with empty lists rather than stale ones.
                    ClearOldDeviceConfigurations();
                    // The current type, URL and credentials are read at click time, so the user
                    // can edit them and retry.
                    FENROBEXResultStatusPair<System.Collections.Generic.IEnumerable<string>> result = await this._service
                        .GetDBNamesOfServer(_serverKey, DBType, SelectedDBURL, UserName, Password, this._datasource.GetDeviceType());
                    if (result.ResponseStatus == PQZStatus.OK)
                    {
                        foreach (string name in result.Response)
                        {
                            this.AvailableDBNames.Add(name);
                        }
                        NotifyWizard?.Invoke(WizardVisualState.Succeeded, "");
                    }
                    else
                    {
                        // On a non-OK status, the wizard shows that status's description and no
                        // names are added.
                        NotifyWizard?.Invoke(WizardVisualState.Failed, result.ResponseStatus.Description());
                    }
                }
                catch (Exception e)
                {
                    NotifyWizard?.Invoke(WizardVisualState.Failed, e.Message);
                }
            }); 
            this.GetDBServerURLSCommand = new DelegateCommand(() =>
            {
                try
                {
                    // The dialog controller picks the URL for the current type. A null or empty
                    // result keeps the previous selection, and exceptions from the dialog are
                    // ignored.
                    string url = sdc.ChooseDBURLCommand.Invoke(DBType, _serverKey);
                    if (string.IsNullOrEmpty(url) == false)
                    {
                        SelectedDBURL = url;
                        // SelectedDBURL is an auto-property with no notification of its own, so
                        // the change is raised here for the view.
                        this.RaisePropertyChanged("SelectedDBURL");
                    }
                }
                catch (Exception)
                {
                }
            });
        }
        #endregion

        #region Get datasources
        /// <summary>
        /// Keeps each "ExternalDataBase" entry whose parameter is the external-database-type key
        /// and whose string parses as a DataBaseType. For example, "Oracle" adds
        /// DataBaseType.Oracle, while "oracle" is skipped, because TryParse is called without
        /// ignoring case.
        /// </summary>
        private void SetDBType()
        {
            foreach (IClientConfigurationParameterAndValue configContainer in this._datasource.GetConfigurationPropertiesByGroup("ExternalDataBase"))
            {
                if (configContainer.ConfigurationParameter.Equals(this.dbType) &&
                     configContainer.ConfigurationValue is FENROBEXValue<string> value &&
                     Enum.TryParse(value.Value, out DataBaseType parsed))
                {
                    AvailableDBTypes.Add(parsed);
                }
            }
            // The first parsed type becomes the default. With no entries, the setter never runs
            // and the type keeps the enum's default value.
            if (AvailableDBTypes.Count > 0)
                this.DBType = this.AvailableDBTypes[0];
        }
        #endregion

        #region Methods
        private void ClearOldDeviceConfigurations()
        {
            this.AvailableDBNames.Clear();
            // Setting an empty name does not start a device load, because the DBName setter only
            // loads for non-empty names.
            this.DBName = string.Empty;
            this.ClearDevices();
        }
        #endregion

        #region Properties
        public DataBaseType DBType
        {
            get
            {
                return this._selectedDBType;
            }
            // There is no equality check, so assigning even the same type clears the URL, names
            // and devices.
            set
            {
                this._selectedDBType = value;
                ClearPreviousSelections();
            }
        }

        /// <summary>
        /// Resets everything that depends on the database type. The URL change is announced to the
        /// view; the list contents update through their own collections.
        /// </summary>
        private void ClearPreviousSelections()
        {
            this.AvailableDBURLs.Clear();
            this.AvailableDBNames.Clear();
            this.SelectedDBURL = string.Empty;
            this.RaisePropertyChanged(nameof(SelectedDBURL));
            this.ClearOldDeviceConfigurations();
        }
        public ObservableCollection<DataBaseType> AvailableDBTypes
        {
            get;
            set;
        }

        public ICommand ConnectToDBCommand
        {
            get;
            set;
        }
        
        public ObservableCollection<string> AvailableDBURLs
        {
            get;
            set;
        }

        public string SelectedDBURL
        {
            get;
            set;
        }

        public string DBName
        {
            get
            {
                return this._dbName;
            }
            // Each non-empty assignment, including the same name again, starts a new device load.
            // The setter raises no property-change notification.
            set
            {
                this._dbName = value;
                if (string.IsNullOrEmpty(this._dbName) == false)
                {
                    this.LoadDevices();
                }
            }
        }

        /// <summary>
        /// Runs as a fire-and-forget task after the setter returns. It clears first, so devices
        /// from an earlier name never mix with the new ones.
        /// </summary>
        private async void LoadDevices()
        {
            ClearDevices();
            NotifyWizard?.Invoke(WizardVisualState.Waiting, TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server..."));
            FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> getResult;
            try
            {
                getResult = await this._service
                 .GetDeviceAndFeederMapFromExternalDB(_serverKey, DBType, SelectedDBURL, UserName, Password, this._datasource.GetDeviceType(), DBName);
            }
            catch (Exception e)
            {
                // A thrown request is reported as a failure, and the lists stay empty.
                NotifyWizard?.Invoke(WizardVisualState.Failed, e.Message);
                return;
            }
            if (getResult.ResponseStatus == PQZStatus.OK)
            {
                // A missing map value still ends in Succeeded, with no devices listed.
                if (getResult.Response.TryGetConfigurationValue(StandardConfigurationEnum.ExternalDatabaseDeviceFeederMap, out string map))
                {
                    BelnorelDevicesAndFeeders deviceMap = BelnorelDeviceMapUtility.ParseBelnorelDeviceMapString(map);
                    foreach (KeyValuePair<BelnorelDevice, List<BelnorelFeeder>> deviceFeederMap in deviceMap.BelnorelDeviceToFeedersMap)
                    {
                        ExternalDevice device = new ExternalDevice(deviceFeederMap.Key.DeviceID, deviceFeederMap.Key.DeviceName);
                        this.ExternalDevices.Add(device);
                        List<ExternalFeeder> feeders = new List<ExternalFeeder>();
                        foreach (BelnorelFeeder feeder in deviceFeederMap.Value)
                        {
                            // The ExternalFeeder constructor takes the name first and the ID
                            // second, the reverse order of ExternalDevice.
                            feeders.Add(new ExternalFeeder(feeder.FeederName, feeder.FeederID));
                        }
                        // If two devices share an ID, both appear in ExternalDevices, but the
                        // later feeder list replaces the earlier one here.
                        this._deviceFeederMap[device.DeviceID] = feeders;
                    }
                }
                NotifyWizard?.Invoke(WizardVisualState.Succeeded, "");
            }
            else
            {
                NotifyWizard?.Invoke(WizardVisualState.Failed, getResult.ResponseStatus.Description());
            }
        }

        private void ClearDevices()
        {
            this.ExternalDevices.Clear();
            this.ExternalFeeders.Clear();
            this._deviceFeederMap.Clear();
            // Setting SelectedDevice to null also clears ExternalFeeders through its setter.
            this.SelectedDevice = null;
            this.SelectedFeeder = null;
        }

        public ObservableCollection<string> AvailableDBNames
        {
            get;
            set;
        }

        public string UserName
        {
            get;
            set;
        }

        public string Password
        {
            get;
            set;
        }

        public ObservableCollection<ExternalDevice> ExternalDevices
        {
            get;
            set;
        }

        public ObservableCollection<ExternalFeeder> ExternalFeeders
        {
            get;
            set;
        }
        public ExternalDevice SelectedDevice
        {
            get
            {
                return this._selectedDevice;
            }
            set
            {
                // Feeders are rebuilt on every assignment. A null device, or an ID missing from
                // the map, leaves the feeder list empty.
                this._selectedDevice = value;
                this.ExternalFeeders.Clear();
                if (this._selectedDevice != null && this._deviceFeederMap.TryGetValue(value.DeviceID, out List<ExternalFeeder> deviceFeeders))
                {
                    foreach (ExternalFeeder feeder in deviceFeeders)
                    {
                        this.ExternalFeeders.Add(feeder);
                    }
                }
            }
        }

        public ExternalFeeder SelectedFeeder
        {
            get;
            set;
        }

        public ICommand GetDBServerURLSCommand
        {
            get;
            set;
        }
        #endregion

        #region IWizardPage implementation
        public bool IsValid()
        {
            // Both a device and a feeder must be chosen; SaveData reads from both.
            return this.SelectedDevice != null && this.SelectedFeeder != null;
        }

        public PageStepType PageType
        {
            get;
            set;
        }

        public WizardPageLocation PageLocation
        {
            get
            {
                return this._pageLocation;
            }
            set
            {
                this._pageLocation = value;
                this.RaisePropertyChanged(nameof(PageLocation));
            }
        }

        /// <summary>
        /// Public field set by the host wizard; it may be null, so every call site uses a
        /// null-conditional invoke.
        /// </summary>
        public Action<WizardVisualState, string> NotifyWizard;

        /// <summary>
        /// Writes seven values to "ExternalDataBase". The device ID is stored as INT4, and the
        /// feeder ID is cast to ulong and stored as ULInt. The method dereferences SelectedDevice
        /// and SelectedFeeder, so it depends on IsValid having been true.
        /// </summary>
        public void SaveData()
        {
            this._datasource.UpdateConfigurationProperty("ExternalDataBase",
                                                                new FENROBEXValue<string>(this._selectedDBType.ToString(), FENROBEXType.STRING),
                                                                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ExternalDatabaseType));
            this._datasource.UpdateConfigurationProperty("ExternalDataBase",
                                                                new FENROBEXValue<string>(this.SelectedDBURL, FENROBEXType.STRING),
                                                                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ExternalDatabaseServerUrl));
            this._datasource.UpdateConfigurationProperty("ExternalDataBase",
                                                                new FENROBEXValue<string>(this.UserName, FENROBEXType.STRING),
                                                                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ExternalDatabaseUserName));
            this._datasource.UpdateConfigurationProperty("ExternalDataBase",
                                                                new FENROBEXValue<string>(this.Password, FENROBEXType.STRING),
                                                                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ExternalDatabasePassword));
            this._datasource.UpdateConfigurationProperty("ExternalDataBase",
                                                                new FENROBEXValue<string>(this.DBName, FENROBEXType.STRING),
                                                                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ExternalDatabaseName));
            this._datasource.UpdateConfigurationProperty("ExternalDataBase",
                                                                new FENROBEXValue<int>(this.SelectedDevice.DeviceID, FENROBEXType.INT4),
                                                                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ExternalDatabaseDeviceID));
            this._datasource.UpdateConfigurationProperty("ExternalDataBase",
                                                                new FENROBEXValue<ulong>((ulong)this.SelectedFeeder.ID, FENROBEXType.ULInt),
                                                                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ExternalDatabaseFeederID));
        }
        /// <summary>
        /// Nothing to release; the page keeps no subscriptions or resources of its own.
        /// </summary>
        public void CleanUp() { }

        public bool IsEnabled
        {
            get
            {
                return this._isEnabled;
            }
            set
            {
                this._isEnabled = value;
                this.RaisePropertyChanged(nameof(IsEnabled));
            }
        }
        #endregion
    }
}
