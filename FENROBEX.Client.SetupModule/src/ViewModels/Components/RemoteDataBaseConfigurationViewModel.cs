/*
 * Database settings page for a remote component that reuses the base database page. It copies the
 * database type, user name, password and URL into a local DBSettings, and it also writes them to
 * the data source under custom REMOTE_DB_* parameters. AddParameter does this when a view model
 * replaces one already shown for the same parameter, and OnUpdateValue does it on every valid
 * edit. The password is stored encrypted with EncryptWithTripleDES, while DBSettings keeps the
 * entered text. _configurationMap, Parameters, _group and _dbType come from the base page and are
 * shared with it.
 */
using Microsoft.Practices.Prism.Commands;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Data.Workspace;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Security;
using System;
using static FENROBEX.Client.SetupModule.ViewModels.Components.DataBaseConfigurationViewModel;

namespace FENROBEX.Client.SetupModule.ViewModels.Components
{
    public class RemoteDataBaseConfigurationViewModel : DataBaseConfigurationViewModel
    {
        /// <summary>
        /// Holds the values as the user entered them, filled while parameters are added or edited.
        /// </summary>
        public DBSettings DBSettings { get; set; } = new Infrastructers.Data.Workspace.DBSettings();

        private bool _saveAsDefault;

        public RemoteDataBaseConfigurationViewModel(string wizardPageName, ServerCompositeKey serverKey,  IConfigurationDataSource datasource, ISetupDialogController sdc) : base(wizardPageName, serverKey, datasource, sdc)
        {
        }

        /// <summary>
        /// The first view model for a parameter is only recorded in _configurationMap. A later one
        /// for the same parameter takes the earlier one's index in Parameters, and its value is
        /// then pushed to the data source. The base AddParameter runs afterwards in both cases, and
        /// exceptions from either step are logged and swallowed.
        /// </summary>
        protected override void AddParameter(ConfigurationParameterViewModel vm)
        {
            try
            {
                ConfigurationParameterViewModel prevVm;
                if (_configurationMap.TryGetValue(vm.Parameter, out prevVm))
                {
                    int index = Parameters.IndexOf(prevVm);
                    if (index >= 0)
                    {
                        Parameters.RemoveAt(index);
                        Parameters.Insert(index, vm);

                        CustomConfiguration configPatameter = null;

                        // Each matching parameter code selects a REMOTE_DB_* custom name and
                        // copies the entered string into DBSettings.
                        if (vm.Parameter.ParameterCode == DB_TYPE.ParameterCode)
                        {
                            configPatameter = new CustomConfiguration("REMOTE_DB_TYPE", FENROBEXType.STRING);
                            DBSettings.DBType = (vm.Value as FENROBEXValue<string>).Value;
                        }

                        if (vm.Parameter.ParameterCode == DB_USER_NAME.ParameterCode)
                        {
                            configPatameter = new CustomConfiguration("REMOTE_DB_USER_NAME", FENROBEXType.STRING);
                            DBSettings.UserName = (vm.Value as FENROBEXValue<string>).Value;
                        }

                        if (vm.Parameter.ParameterCode == DB_PASSWORD.ParameterCode)
                        {
                            configPatameter = new CustomConfiguration("REMOTE_DB_PASSWORD", FENROBEXType.STRING);
                            DBSettings.Password = (vm.Value as FENROBEXValue<string>).Value;
                        }

                        if (vm.Parameter.ParameterCode == DB_URL.ParameterCode)
                        {
                            configPatameter = new CustomConfiguration("REMOTE_DB_URL", FENROBEXType.STRING);
                            DBSettings.ServerDBURL = (vm.Value as FENROBEXValue<string>).Value;
                        }

                        var valToSet = vm.Value;

                        // The encryption reads DBSettings.Password, which was set just above, so
                        // it must run after that assignment. Only the stored copy is encrypted.
                        if (vm.Parameter.ParameterCode == DB_PASSWORD.ParameterCode)
                        {
                            valToSet = new FENROBEXValue<string>(Encryption.EncryptWithTripleDES(DBSettings.Password), FENROBEXType.STRING);
                        }

                        // Writes to the group named "DataBase", whereas OnUpdateValue writes to
                        // the page's _group.
                        _configurationsDataSource.UpdateConfigurationProperty("DataBase", valToSet, configPatameter);
                    }
                }
                else
                {
                    _configurationMap[vm.Parameter] = vm;
                }

                base.AddParameter(vm);
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
            }
        }

        /// <summary>
        /// An invalid value only marks the parameter invalid in the data source and stores nothing.
        /// A valid value clears that mark, updates DBSettings, and stores the value under the
        /// matching REMOTE_DB_* name in _group.
        /// </summary>
        protected override void OnUpdateValue(object sender, ConfigurationUpdateArgs e)
        {
            var vm = sender as ConfigurationParameterViewModel;
            if (vm != null)
            {
                if (vm.IsInvalid)
                {
                    _configurationsDataSource.AddInvalidParameter(vm.Parameter);
                }
                else
                {
                    _configurationsDataSource.RemoveInvalidParameter(vm.Parameter);

                    CustomConfiguration configPatameter = null;

                    if (vm.Parameter.ParameterCode == DB_TYPE.ParameterCode)
                    {
                        configPatameter = new CustomConfiguration("REMOTE_DB_TYPE", FENROBEXType.STRING);
                        DBSettings.DBType = (e.Value as FENROBEXValue<string>).Value;
                    }

                    if (vm.Parameter.ParameterCode == DB_USER_NAME.ParameterCode)
                    {
                        configPatameter = new CustomConfiguration("REMOTE_DB_USER_NAME", FENROBEXType.STRING);
                        DBSettings.UserName = (e.Value as FENROBEXValue<string>).Value;
                    }

                    if (vm.Parameter.ParameterCode == DB_PASSWORD.ParameterCode)
                    {
                        configPatameter = new CustomConfiguration("REMOTE_DB_PASSWORD", FENROBEXType.STRING);
                        DBSettings.Password = (e.Value as FENROBEXValue<string>).Value;
                    }

                    if (vm.Parameter.ParameterCode == DB_URL.ParameterCode)
                    {
                        configPatameter = new CustomConfiguration("REMOTE_DB_URL", FENROBEXType.STRING);
                        DBSettings.ServerDBURL = (e.Value as FENROBEXValue<string>).Value;
                    }

                    // Checks e.Parameter rather than vm.Parameter and only selects
                    // REMOTE_DB_DIRECTORY_PATH as the target; nothing is copied into DBSettings.
                    if (e.Parameter.ParameterCode == SQLLITE_DB_URL.ParameterCode)
                    {
                        configPatameter = new CustomConfiguration("REMOTE_DB_DIRECTORY_PATH", FENROBEXType.STRING);
                    }

                    var valToSet = e.Value;

                    if (vm.Parameter.ParameterCode == DB_PASSWORD.ParameterCode)
                    {
                        valToSet = new FENROBEXValue<string>(Encryption.EncryptWithTripleDES(DBSettings.Password), FENROBEXType.STRING);
                    }

                    _configurationsDataSource.UpdateConfigurationProperty(_group, valToSet, configPatameter);
                }
            }

            // Runs outside the valid branch, so a database type change reaches _dbType and
            // UpdateDBSettingsFields even when the view model reports it invalid or the sender is
            // not a parameter view model. A value that is not a string skips this step.
            if (e.Parameter.Equals(DB_TYPE) && e.Value is FENROBEXValue<string>)
            {
                _dbType = ParseDBType(e.Value as FENROBEXValue<string>);

                UpdateDBSettingsFields();
            }
        }
    }
}
