/*
 * Loads the "DataBase" configuration group into parameter view models, locks the database-type and
 * connection-string entries, and removes the Oracle option when the server reports a version below
 * 1.0.5.0. LoadParameters builds and sorts the whole list first, then passes each entry to
 * AddParameter. AddParameter and OnUpdateValue then copy the type, user name, password and URL
 * into DBSettings. Both also write them to the data source under an "EVBELOR_"-prefixed key, with
 * the password TripleDES-encrypted before it is written. _configurationMap carries across reloads,
 * while Parameters is rebuilt each time.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Common.Values;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Security;

namespace FENROBEX.Client.SetupModule.ViewModels.Components
{
     public class EvbelorDataBaseConfigurationViewModel : DataBaseConfigurationViewModel
    {
        #region Ctors
        private bool _saveAsDefault;
        public EvbelorDataBaseConfigurationViewModel(string wizardPageName, ServerCompositeKey serverKey, IConfigurationDataSource datasource, Client.Infrastructers.Services.ISetupDialogController sdc)
            :base(wizardPageName, serverKey, datasource, sdc)
        {
            this.SaveAsDefault = false;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Holds the latest database type, user name, password and URL seen by AddParameter or
        /// OnUpdateValue. The password is kept here as entered; only the copy written to the data
        /// source is encrypted. It starts as a fresh instance, so readers get an empty settings
        /// object rather than null.
        /// </summary>
        public Infrastructers.Data.Workspace.DBSettings DBSettings
        {
            get;
            set;
        } = new Infrastructers.Data.Workspace.DBSettings();
        #endregion

        #region Methods
        protected override void LoadParameters(bool shouldChangesBeIgnored)
        {
            // Parameters is emptied on each load, but _configurationMap is not, so keys from an
            // earlier load are still found in the map later.
            this.Parameters.Clear();
            List<ConfigurationParameterViewModel> newlyAdded = new List<ConfigurationParameterViewModel>();

            foreach (IClientConfigurationParameterAndValue configContainer in this._configurationsDataSource.GetConfigurationPropertiesByGroup("DataBase"))
            {
                ConfigurationParameterViewModel configVM = this.CreateParameter(shouldChangesBeIgnored, configContainer);
                // Starts from the page-wide flag; the checks below can only lower it.
                configVM.IsEditable = IsEditable;
                if (configVM.Parameter.Equals(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DataBaseTypeDam)))
                {
                    configVM.IsEditable = false;
                    // Any failure while reaching the server or reading its version is swallowed,
                    // and Oracle then stays in the list of choices.
                    try
                    {
                        if(this._configurationsDataSource != null &&
                            string.IsNullOrEmpty(this._configurationsDataSource.ServerKey.RootURL) == false &&
                            this._service.GetServer(this._configurationsDataSource.ServerKey).GetVersion() < new Version(1, 0, 5, 0)
                          )
                        {
                            // A new value is built for the lookup, so Contains and Remove depend
                            // on the value type's equality, not on reference identity.
                            FENROBEXValue<string> oracleDBType = new FENROBEXValue<string>(DataBaseType.Oracle.ToString(), FENROBEXType.STRING);
                            if (configVM.OptionalValues != null && configVM.OptionalValues.Contains(oracleDBType))
                            {
                                configVM.OptionalValues.Remove(oracleDBType);
                            }
                        }
                    }
                    catch { }
                } 
                if (configVM.Parameter.Equals(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DataBaseConnectionString)))
                {
                    configVM.IsEditable = false;
                }
                // Subscribed before the entry is added, so any later edit reaches OnUpdateValue.
                configVM.UpdateValueEvent += OnUpdateValue;
                // The data source's own flag can only narrow editability. An entry locked above,
                // or on a page that is not editable, stays locked whatever the container says.
                if (configVM.IsEditable)
                {
                    configVM.IsEditable = configContainer.IsEditable;
                }
                newlyAdded.Add(configVM);
            }

            // Sorting happens before any AddParameter call, so positions in Parameters, including
            // _gatewayLocation, follow the sorted order. A null comparer keeps the data source's
            // order.
            IComparer<ConfigurationParameterViewModel> comparer = ConfigurationGroupFactory.GetComparer(this._group);
            if (comparer != null)
            {
                newlyAdded.Sort(comparer);
            }

            foreach (ConfigurationParameterViewModel configVM in newlyAdded)
            {
                AddParameter(configVM);
            }
        }
        protected override void AddParameter(ConfigurationParameterViewModel vm)
        {
            try
            {
                if (vm.Parameter.Equals(new CustomConfiguration(CustomConfigurationEnum.GatewayLocation, FENROBEXType.STRING)))
                {
                    // Records Parameters.Count before this entry is handed to the base class.
                    this._gatewayLocation = this.Parameters.Count;
                }

                ConfigurationParameterViewModel matchedVM;
                // A parameter already in the map is replaced in place only while its earlier view
                // model is still in Parameters. If the earlier view model was cleared out, IndexOf
                // gives -1 and nothing is replaced or written. The map entry itself is not updated
                // on this path.
                if (this._configurationMap.TryGetValue(vm.Parameter, out matchedVM))
                {
                    int index = this.Parameters.IndexOf(matchedVM);
                    if (index >= 0)
                    {
                        this.Parameters.RemoveAt(index);
                        this.Parameters.Insert(index, vm);
                        CustomConfiguration keyToOverwrite = null;
                        // Only these four codes get an override key and a DBSettings field. Any
                        // other parameter is written with a null key.
                        if (vm.Parameter.ParameterCode == DB_TYPE.ParameterCode)
                        {
                            keyToOverwrite = new CustomConfiguration("EVBELOR_DB_TYPE", FENROBEXType.STRING);
                            // The "as" cast yields null for a non-string value, and reading .Value
                            // then throws. The catch below logs it, and the entry is not passed to
                            // the base class.
                            this.DBSettings.DBType = (vm.Value as FENROBEXValue<string>).Value;
                        }
                        else if (vm.Parameter.ParameterCode == DB_USER_NAME.ParameterCode)
                        {
                            keyToOverwrite = new CustomConfiguration("EVBELOR_DB_USER_NAME", FENROBEXType.STRING);
                            this.DBSettings.UserName = (vm.Value as FENROBEXValue<string>).Value;
                        }
                        else if (vm.Parameter.ParameterCode == DB_PASSWORD.ParameterCode)
                        {
                            keyToOverwrite = new CustomConfiguration("EVBELOR_DB_PASSWORD", FENROBEXType.STRING);
                            this.DBSettings.Password = (vm.Value as FENROBEXValue<string>).Value;
                        }
                        else if (vm.Parameter.ParameterCode == DB_URL.ParameterCode)
                        {
                            keyToOverwrite = new CustomConfiguration("EVBELOR_DB_URL", FENROBEXType.STRING);
                            this.DBSettings.ServerDBURL = (vm.Value as FENROBEXValue<string>).Value;
                        }
                        BaseValue value = vm.Value;
                        if (vm.Parameter.ParameterCode == DB_PASSWORD.ParameterCode)
                        {
                            // Encrypts from DBSettings.Password, which was set just above, so the
                            // stored value is ciphertext while DBSettings keeps the plain text.
                            value = new FENROBEXValue<string>(Encryption.EncryptWithTripleDES(this.DBSettings.Password), FENROBEXType.STRING);
                        }
                        // This path writes to the "DataAcquisitionAndProcessing" group, whereas
                        // OnUpdateValue writes to this page's own group.
                        this._configurationsDataSource.UpdateConfigurationProperty("DataAcquisitionAndProcessing", value, keyToOverwrite);
                        
                    }
                }
                else
                {
                    this._configurationMap[vm.Parameter] = vm;
                }

                // Runs for new entries and for replacing ones alike.
                base.AddParameter(vm);
            }
            catch (Exception e)
            {
                // Exceptions are logged and not rethrown, so one bad parameter does not stop the
                // rest of the load.
                UILoggerUtils.LogException(e, false);
            }
        }
        protected override void OnUpdateValue(object sender, ConfigurationUpdateArgs e)
        {
            ConfigurationParameterViewModel configVM = sender as ConfigurationParameterViewModel;
            if (configVM != null)
            {
                // An invalid value is only registered with the data source. It is not written, and
                // DBSettings is left unchanged.
                if (configVM.IsInvalid)
                {
                    this._configurationsDataSource.AddInvalidParameter(configVM.Parameter);
                }
                else
                {
                    this._configurationsDataSource.RemoveInvalidParameter(configVM.Parameter);

                    CustomConfiguration keyToOverwrite = null;
                    // These checks use the sender's parameter, but the SQLite branch below checks
                    // the event's parameter instead.
                    if (configVM.Parameter.ParameterCode == DB_TYPE.ParameterCode)
                    {
                        keyToOverwrite = new CustomConfiguration("EVBELOR_DB_TYPE", FENROBEXType.STRING);
                        this.DBSettings.DBType = (e.Value as FENROBEXValue<string>).Value;
                    }
                    else if (configVM.Parameter.ParameterCode == DB_USER_NAME.ParameterCode)
                    {
                        keyToOverwrite = new CustomConfiguration("EVBELOR_DB_USER_NAME", FENROBEXType.STRING);
                        this.DBSettings.UserName = (e.Value as FENROBEXValue<string>).Value;
                    }
                    else if (configVM.Parameter.ParameterCode == DB_PASSWORD.ParameterCode)
                    {
                        keyToOverwrite = new CustomConfiguration("EVBELOR_DB_PASSWORD", FENROBEXType.STRING);
                        this.DBSettings.Password = (e.Value as FENROBEXValue<string>).Value;
                    }
                    else if (configVM.Parameter.ParameterCode == DB_URL.ParameterCode)
                    {
                        keyToOverwrite = new CustomConfiguration("EVBELOR_DB_URL", FENROBEXType.STRING);
                        this.DBSettings.ServerDBURL = (e.Value as FENROBEXValue<string>).Value;
                    }
                    else if (e.Parameter.ParameterCode == SQLLITE_DB_URL.ParameterCode)
                    {
                        // The SQLite path only sets the override key; DBSettings has no field for
                        // it.
                        keyToOverwrite = new CustomConfiguration("EVBELOR_DB_DIRECTORY_PATH", FENROBEXType.STRING);
                    }
                    BaseValue value = e.Value;
                    if (configVM.Parameter.ParameterCode == DB_PASSWORD.ParameterCode)
                    {
                        value = new FENROBEXValue<string>(Encryption.EncryptWithTripleDES(this.DBSettings.Password), FENROBEXType.STRING);
                    }
                    // Parameters matching none of the branches are still written, with a null key.
                    this._configurationsDataSource.UpdateConfigurationProperty(_group, value, keyToOverwrite);
                }
            }
            // Runs whether or not the sender was a parameter view model or the value was valid. A
            // string value is parsed into _dbType, and the dependent fields are then refreshed.
            if (e.Parameter.Equals(DB_TYPE))
            {
                FENROBEXValue<string> value = e.Value as FENROBEXValue<string>;
                if (value != null)
                {
                    this._dbType = ParseDBType(value);
                    this.UpdateDBSettingsFields();
                }
            }
        }
        #endregion
    }
}
