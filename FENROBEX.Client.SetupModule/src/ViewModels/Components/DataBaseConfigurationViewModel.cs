/*
 * Drives the database settings page of the setup wizard: the chosen database type, parsed from the
 * type row's value, decides which rows are shown, which can be edited and what the test command
 * requires. SetInitialDBType reads the starting type during construction, and OnUpdateValue
 * re-reads it whenever the type row changes; both then call UpdateDBSettingsFields to re-apply
 * visibility. ValidateDBSettings is shared by the test command's can-execute check and by IsValid.
 * Saved per-type settings from the client workspace fill the credential rows through
 * SetDBDefaultsCommand and decide whether the default buttons show. Server address scanning is
 * handed to the setup dialog controller, using the current type and server key.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Data.Workspace;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration.ConfigurationGroup.Configurations;
using FENROBEX.CommonUI.Commands;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;

namespace FENROBEX.Client.SetupModule.ViewModels.Components
{
    /// <summary>
    /// Data store page: the database type decides which settings are shown and checked, and the
    /// Windows sign-in row is moved to the bottom.
    /// </summary>
    public class DataBaseConfigurationViewModel : ComponentWizardPageViewModelBase
    {
        protected ISetupDialogController _setupDialogController;
        /// <summary>
        /// Current database type; every switch in this class branches on it, and only ParseDBType
        /// results are stored here.
        /// </summary>
        protected DataBaseType _dbType;

        private ServerCompositeKey _serverKey;
        private bool? _saveAsDefault;

        /// <summary>
        /// Parameter keys resolved once for the class; rows are matched against them with Equals.
        /// </summary>
        protected static ConfigurationParameterBase DB_TYPE = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DataBaseType);
        protected static ConfigurationParameterBase DB_USER_NAME = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DataBaseConnectionUserName);
        protected static ConfigurationParameterBase DB_PASSWORD = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DataBaseConnectionPassword);
        protected static ConfigurationParameterBase DB_USE_WINDOWS_AUTH = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DataBaseConnectionUseWindowsAuthentication);
        protected static ConfigurationParameterBase DB_URL = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DataBaseConnectionURL);
        protected static ConfigurationParameterBase SQLLITE_DB_URL = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SqlLiteDataBaseConnectionUrl);

        public DataBaseConfigurationViewModel(string wizardPageName, ServerCompositeKey serverKey, IConfigurationDataSource datasource, ISetupDialogController sdc)
            : base(wizardPageName, datasource)
        {
            // Runs before the dialog controller and server key are set, so anything it wires up
            // cannot rely on them yet.
            SetInitialDBType();
            _setupDialogController = sdc;
            _serverKey = serverKey;
            // Prism DelegateCommand; the handler copies the saved settings for the current type
            // into the credential rows.
            this.SetDBDefaultsCommand = new DelegateCommand(SetDefaultCredintials);
            // Assigns the stored server key to every select row once the key is in the field, so
            // select rows already in the list are bound to this server as well.
            foreach (var p in this.Parameters)
            {
                if(p is SelectParameterConfigurationViewModel)
                (p as SelectParameterConfigurationViewModel).Server = _serverKey;
            }

            // TestDBSettings is assigned from outside; until it is set the command does nothing.
            // ValidateDBSettings serves as the can-execute check, so the button is enabled only
            // while the settings pass.
            TestDBCommand = new RelayCommand(() =>
            {
                if (TestDBSettings != null)
                    TestDBSettings();
            }, ValidateDBSettings);

            try
            {
                // Matches on the parameter code text rather than by Equals; rows that are not
                // ConfigurationParameterViewModel give a null code and are skipped.
                var item = Parameters.FirstOrDefault(x => (x as ConfigurationParameterViewModel)?.Parameter?.ParameterCode == StandardConfigurationEnum.DataBaseConnectionUseWindowsAuthentication.ToString());
                // Puts the Windows sign-in option last among the rows.
                if (item != null) Parameters.Move(Parameters.IndexOf(item), Parameters.Count - 1);
            }
            catch(Exception ex) { UILoggerUtils.LogException(ex); }
        }

        /// <summary>
        /// Makes the type row editable, takes the starting type from its value and turns on input
        /// validation for the other rows.
        /// </summary>
        protected void SetInitialDBType()
        {
            // The order of rows matters: UpdateDBSettingsFields runs when the type row is reached,
            // and later rows in the list are then set below, after that call.
            foreach (ConfigurationParameterViewModel p in this.Parameters)
            {
                if (p.Parameter.Equals(DB_TYPE))
                {
                    p.IsEditable = true;
                    // The type row's stored value picks the starting type, with SQLite as the
                    // fallback for a missing or unparseable value.
                    _dbType = ParseDBType(p.Value);
                    UpdateDBSettingsFields();
                }
                else if (p is DBURLConfigurationViewModel)
                {
                    (p as DBURLConfigurationViewModel).ScanForDBServversDelegate = GetDBURL;
                    (p as DBURLConfigurationViewModel).IsEditable = true;
                    (p as DBURLConfigurationViewModel).ShowOptionToScanDBURLs = true;
                    (p as DBURLConfigurationViewModel).SupportInputValidation = true;
                }
                else
                {
                    p.SupportInputValidation = true;
                }
                
            }
        }

       

        /// <summary>
        /// Runs when a server address row asks to scan; the dialog controller gets the current type
        /// and this page's server key and returns the chosen address.
        /// </summary>
        private string GetDBURL()
        {
            return this._setupDialogController.ChooseDBURLCommand(_dbType, _serverKey);
        }
        
        /// <summary>
        /// True for the three server types (InTouch, OSIsoft, OpenHistorian) and false for SQLite,
        /// the online type and any other value.
        /// </summary>
        private bool HasToValidateDBSettings()
        {
            
            switch (_dbType)
            {
                case DataBaseType.InTouch:
                case DataBaseType.OSIsoft:
                case DataBaseType.OpenHistorian:
                    return true;    
                default:
                    return false;
            }
        }

        /// <summary>
        /// Anything that is not a parseable type name (null, non-string, unknown text) falls back
        /// to SQLite.
        /// </summary>
        protected static DataBaseType ParseDBType(BaseValue pvm)
        {

            if (pvm == null)
            {
                //No value
                return DataBaseType.SQLLite;
            }

            // Only string values are parsed; a value of any other type yields null here.
            var psv = pvm as FENROBEXValue<string>;
            if (psv == null)
            {
                //Not a string value => what is it?
                return DataBaseType.SQLLite;
            }

            DataBaseType dbType;
            // Enum.TryParse is case-sensitive by default, so "OSIsoft" gives OSIsoft while
            // "osisoft" fails and falls back to SQLite.
            if (!Enum.TryParse(psv.Value, out dbType))
            {
                //String could not be parsed => what is it?
                return DataBaseType.SQLLite;
            }
            return dbType;
        }

        protected override void OnUpdateValue(object sender, ConfigurationUpdateArgs e)
        {
            // The base handler runs first, and the type-specific handling follows.
            base.OnUpdateValue(sender, e);

            // A type change re-applies which rows are visible and editable.
            if (e.Parameter.Equals(DB_TYPE))
            {
                // A non-string type value leaves _dbType as it was, unlike ParseDBType, which
                // would turn it into SQLite.
                var pvm = e.Value as FENROBEXValue<string>;
                if (pvm != null)
                {
                    _dbType = ParseDBType(pvm);
                    UpdateDBSettingsFields();
                }
            }

            // Raised on every value change, since the Windows sign-in row may have changed.
            this.RaisePropertyChanged("ShowWindowsAuthMessage");
        }

        /// <summary>
        /// Copies the saved settings for the current type into user name, password, server address
        /// and Windows sign-in; with no saved settings they become empty strings and false.
        /// </summary>
        private void SetDefaultCredintials()
        {
            try
            {
                // Saved settings are looked up by the enum name, so the OSIsoft type reads the
                // "OSIsoft" entry.
                DBSettings dbConfig = FENROBEXClientWorkspace.Instance.GetDBSettings(_dbType.ToString());

                string username = string.Empty;
                string password = string.Empty;
                string url = string.Empty;
                bool useWindowsAuth = false;
                if (dbConfig != null)
                {
                    username = dbConfig.UserName;
                    password = dbConfig.Password;
                    url = dbConfig.ServerDBURL;
                    useWindowsAuth = dbConfig.UseWindowsAuth;
                }

                // Only the four credential rows are written; every other row keeps its value.
                for (int i = 0; i < Parameters.Count; i++)
                {
                    ConfigurationParameterViewModel cpvm = Parameters[i] as ConfigurationParameterViewModel;
                    if (cpvm != null)
                    {
                        if (cpvm.Parameter.Equals(DB_USER_NAME))
                        {
                            cpvm.SetNewValue(new FENROBEXValue<string>(username, FENROBEXType.NullableFENROBEXType));
                        }
                        else if (cpvm.Parameter.Equals(DB_PASSWORD))
                        {
                            cpvm.SetNewValue(new FENROBEXValue<string>(password, FENROBEXType.NullableFENROBEXType));
                        }
                        else if (cpvm.Parameter.Equals(DB_URL))
                        {
                            cpvm.SetNewValue(new FENROBEXValue<string>(url, FENROBEXType.NullableFENROBEXType));
                        }
                        else if (cpvm.Parameter.Equals(DB_USE_WINDOWS_AUTH))
                        {
                            // The Windows sign-in value is stored as a bool, unlike the three
                            // string rows above.
                            cpvm.SetNewValue(new FENROBEXValue<bool>(useWindowsAuth, FENROBEXType.BoolFENROBEXType));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Server types hide the SQLite row and show the server rows; SQLite does the opposite and
        /// clears the save-as-default flag. The online type leaves everything as it is.
        /// </summary>
        protected void UpdateDBSettingsFields()
        {

            // Types not listed here change nothing, but the notification below is still raised.
            switch (_dbType)
            {
                case DataBaseType.InTouch:
                case DataBaseType.OSIsoft:
                case DataBaseType.OpenHistorian:
                    ShowHideSQLLITESettings(false);
                    SetParametersToShow();
                    ShowDBServerSettings = true;
                    break;
                case DataBaseType.SQLLite:
                    ShowHideSQLLITESettings(true);
                    SaveAsDefault = false;
                    ShowDBServerSettings = false;
                    break;
                case DataBaseType.FENROBEXOnline:
                    break;
            }
            // ShowDBServerSettings is a plain auto property with no change notification, so the
            // change has to be announced here by name.
            RaisePropertyChanged("ShowDBServerSettings");
        }

        protected bool IsSQLLITEParameter(ConfigurationParameterBase cpb)
        {
            // Only the SQLite address parameter counts as a SQLite setting; everything else is
            // treated as a server setting.
            if (SQLLITE_DB_URL.Equals(cpb))
                return true;
            return false;
        }

        /// <summary>
        /// The type row itself is never hidden, so the type can always be changed back.
        /// </summary>
        protected virtual void ShowHideSQLLITESettings(bool show)
        {
            try
            {
                // With show true, the SQLite row is visible and editable while every other
                // non-type row is hidden and locked; with false, the reverse.
                foreach (ConfigurationParameterViewModel p in this.Parameters)
                {
                    if (!p.Parameter.Equals(DB_TYPE))
                    {
                        if (IsSQLLITEParameter(p.Parameter))
                        {
                            p.IsVisible = show;
                            p.IsEditable = show;
                        }
                        else
                        {
                            p.IsVisible = !show;
                            p.IsEditable = !show;
                        }
                    }
                }
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// A true flag shows and unlocks every row except the type row; false hides and locks them
        /// all.
        /// </summary>
        private void DisableEnableDBSettings(bool disableEnableFlag)
        {
            foreach (ConfigurationParameterViewModel p in this.Parameters)
            {
                if (!p.Parameter.Equals(DB_TYPE))
                {
                    p.IsEditable = disableEnableFlag;
                    p.IsVisible = disableEnableFlag;
                }
            }
        }
        protected override ConfigurationParameterViewModel CreateParameter(bool shouldChangesBeIgnored, IClientConfigurationParameterAndValue paramAndValue)
        {
            // The SQLite address gets a select row bound to this server; it is invalidated so it
            // shows its state straight away.
            if (IsSQLLITEParameter(paramAndValue.ConfigurationParameter))
            {
                // The shouldChangesBeIgnored argument is not passed on; the select row is built
                // with its own fixed flags and the stored server key.
                ConfigurationParameterViewModel vm = new SelectParameterConfigurationViewModel(_serverKey, paramAndValue, true, false);
                vm.Invalidate();
                return vm;
            }
            return base.CreateParameter(shouldChangesBeIgnored, paramAndValue);
        }
        /// <summary>
        /// Called only for the server types. OpenHistorian hides the scan button on server address
        /// rows, and every other type shows it.
        /// </summary>
        private void SetParametersToShow()
        {
            foreach (var p in this.Parameters)
            {
                DBURLConfigurationViewModel dburl = null;
                if (p is DBURLConfigurationViewModel)
                {
                    dburl = (p as DBURLConfigurationViewModel);
                }
                switch (_dbType)
                {
                    case DataBaseType.OpenHistorian:
                        if (dburl != null)
                        {
                            dburl.ShowOptionToScanDBURLs = false;
                        }
                        break;
                    case DataBaseType.OSIsoft:
                    case DataBaseType.InTouch:
                    default:
                        if (dburl != null)
                        {
                            dburl.ShowOptionToScanDBURLs = true;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Gates the test command. Server types need a non-empty server address, user name and
        /// password; SQLite needs an address only while its row is selected; the online type always
        /// passes.
        /// </summary>
        private bool ValidateDBSettings()
        {
            // hasError is never set to true in this method, so the check further down returns
            // false at the first empty user name or password.
            bool hasError = false; 

            foreach (var p in this.Parameters)
            {
                var cvm = p as ConfigurationParameterViewModel;

                if (cvm != null)
                {
                    // Only standard configuration rows are checked; custom rows never fail
                    // validation.
                    var atomicpv = cvm.Parameter as StandardConfiguration;

                    if (atomicpv != null)
                    {
                        // Null, NoValue and the empty string all count as empty.
                        var empty = new NoValue(FENROBEXType.NullableFENROBEXType);
                        var str = new FENROBEXValue<string>(string.Empty, FENROBEXType.NullableFENROBEXType);
                        // The online type accepts every row, so with that type the method always
                        // reaches the final true.
                        switch (_dbType)
                        {
                            case DataBaseType.FENROBEXOnline:
                                break;
                            case DataBaseType.InTouch:
                            case DataBaseType.OSIsoft:
                            case DataBaseType.OpenHistorian:
                                switch (atomicpv.ParameterEnum)
                                {
                                    case StandardConfigurationEnum.DataBaseConnectionURL:
                                        // A non-empty address only exits the inner switch; the
                                        // outer break then moves on to the next row. For example,
                                        // an address of "" returns false at once.
                                        if (cvm.Value != null && !empty.Equals(cvm.Value) && !cvm.Value.Equals(str))
                                            {
                                                break;
                                            }
                                        return false;
                                    case StandardConfigurationEnum.DataBaseConnectionUserName:
                                    case StandardConfigurationEnum.DataBaseConnectionPassword:
                                        // The Windows sign-in value does not change this check:
                                        // user name and password are required for the server types
                                        // whatever that option holds.
                                        if (cvm.Value == null || empty.Equals(cvm.Value) || cvm.Value.Equals(str))
                                        {
                                            if(!hasError)
                                                return false;
                                        }
                                        break;
                                    case StandardConfigurationEnum.DataBaseConnectionUseWindowsAuthentication:
                                        break;
                                }
                                break;
                            case DataBaseType.SQLLite:
                                if (atomicpv.ParameterEnum == StandardConfigurationEnum.SqlLiteDataBaseConnectionUrl)
                                {
                                    var ps = p as SelectParameterConfigurationViewModel;
                                    // An unselected select row, or a SQLite address row that is
                                    // not a select row, passes without checking its value.
                                    if (ps != null && ps.IsSelected)
                                    {
                                        if (cvm.Value == null || empty.Equals(cvm.Value) || cvm.Value.Equals(str))
                                        {
                                            return false;
                                        }
                                    }
                                }
                                break; 
                        }
                    }
                }
            }
            // Reached when no row failed, which also covers an empty parameter list.
            return true;
        }

        /// <summary>
        /// Returns the passed-in value when the option row or a bool value is missing, and false
        /// when the lookup throws.
        /// </summary>
        private bool CheckIfWindowsAuthIsChecked(bool useWindowsAuthValue)
        {
            try
            {
                // Finds the option row by its parameter code, the same way the constructor does.
                var dbWindowsAuthParam = this.Parameters?.FirstOrDefault(x => (x as ConfigurationParameterViewModel)?.Parameter?.ParameterCode == StandardConfigurationEnum.DataBaseConnectionUseWindowsAuthentication.ToString());
                if (dbWindowsAuthParam != null)
                {
                    var dbWindowsAuthPrmVM = dbWindowsAuthParam as ConfigurationParameterViewModel;
                    if (dbWindowsAuthPrmVM != null && dbWindowsAuthPrmVM.Value != null)
                    {
                        var dbWindowsAuthVal = dbWindowsAuthPrmVM.Value as FENROBEXValue<bool>;
                        if (dbWindowsAuthVal != null)
                        {
                            // A non-bool value leaves the passed-in value unchanged.
                            useWindowsAuthValue = dbWindowsAuthVal.Value;
                        }
                    }
                }
            }
            catch
            {
                useWindowsAuthValue = false;
            }
            return useWindowsAuthValue;
        }

        /// <summary>
        /// Callback run by TestDBCommand; the view that owns this page supplies it.
        /// </summary>
        public Action TestDBSettings { get; set; }

        /// <summary>
        /// Server types also force the server section and default buttons to refresh before
        /// validating.
        /// </summary>
        public override bool IsValid()
        {
            // SQLite and the online type go straight to validation without touching the server
            // section flag.
            switch (_dbType)
            {
                case DataBaseType.InTouch:
                case DataBaseType.OSIsoft:
                case DataBaseType.OpenHistorian:
                    ShowDBServerSettings = true;
                    // The default buttons depend on ShowDBServerSettings, so both names are raised
                    // together.
                    RaisePropertyChanged("ShowDBServerSettings", "ShowSetDefaultButtons");
                    break;
                case DataBaseType.FENROBEXOnline:
                    break;
            }

            return ValidateDBSettings();
        }
        /// <summary>
        /// Null counts as false; the value is also passed to the data source when it is an
        /// AddComponentDataSource.
        /// </summary>
        public bool SaveAsDefault
        {
            get
            {
                // A null flag reads as false, because null == true is false for a nullable bool.
                return _saveAsDefault == true;
            }
            set
            {
                _saveAsDefault = value;
                var configData = this._configurationsDataSource as AddComponentDataSource;
                // Only an AddComponentDataSource receives the flag; other data sources keep just
                // the local field.
                if (configData != null) configData.SaveDBSettingsAsDefault = _saveAsDefault == true;
            }
        }

        public ICommand TestDBCommand { get; set; }
        public ICommand SetDBDefaultsCommand { get; set; }
        /// <summary>
        /// Has no change notification of its own; UpdateDBSettingsFields and IsValid raise it after
        /// each assignment.
        /// </summary>
        public bool ShowDBServerSettings { get; set; }
        /// <summary>
        /// True only while the server section shows and the Windows sign-in row holds true.
        /// </summary>
        public bool ShowWindowsAuthMessage
        {
            get
            {
                bool showWindowsAuthMessageFlag = false;
                // The server section must be showing before the rows are searched at all.
                if (ShowDBServerSettings && (Parameters != null))
                {
                    try
                    {
                        var item = this.Parameters?.FirstOrDefault(x => {
                            var prm = x as ConfigurationParameterViewModel;
                            if (prm != null)
                            {
                                // The key is looked up again for each row checked, and matching is
                                // done on the parameter code.
                                ConfigurationParameterBase cpb = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DataBaseConnectionUseWindowsAuthentication);
                                {
                                    if (prm.Parameter.ParameterCode.Equals(cpb.ParameterCode))
                                    { 
                                        var val = prm.Value as FENROBEX.Data.Common.Values.FENROBEXValue<bool>;
                                        if (val != null)
                                        {
                                            // Only a bool value that is true counts; a missing or
                                            // non-bool value leaves the message hidden.
                                            if (val.Value == true)
                                            {
                                                return true;
                                            }
                                        }
                                    }
                                }
                            }
                            return false;
                        });
                        if (item != null)
                {
                            showWindowsAuthMessageFlag = true;
                        }
                    }
                    catch { }
                }
                return showWindowsAuthMessageFlag;
            }
        }

        /// <summary>
        /// The setter ignores its value; the result always follows the server section and saved
        /// settings.
        /// </summary>
        public bool ShowSetDefaultButtons
        {
            get
            {
                // Both parts must hold: the server section is showing and there are non-empty
                // saved settings for the current type.
                return ShowDBServerSettings && HasDefaultSettings();
            }
            set
            {
            }
        }
        private bool HasDefaultSettings()
        {
            // Uses the same enum-name key as SetDefaultCredintials, so the buttons show only when
            // that command has something to copy.
            DBSettings dbConfig = FENROBEXClientWorkspace.Instance.GetDBSettings(_dbType.ToString());
            // Needs saved settings for the current type that are not empty.
            return dbConfig != null && !dbConfig.IsEmpty;
        }
    }
}
